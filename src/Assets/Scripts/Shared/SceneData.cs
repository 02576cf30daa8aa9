/*
 * Carries mixed objects to the next scene; GetData<T> returns the first item of type T, or default
 * if there is none.
 */
using System.Linq;

namespace BeastBreaker.Shared
{
    public class SceneData
    {
        private readonly object[] data;

        public SceneData(params object[] data)
        {
            this.data = data;
        }

        public T GetData<T>() => data.OfType<T>().FirstOrDefault();
    }

    public interface ISceneDataReceiver
    {
        void OnReceivedData(SceneData data);
    }
}
