using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BeastBreaker.Shared
{
    public class SceneTransitioner
    {
        public enum SceneID
        {
            MainMap
        }

        public static SceneTransitioner I { get; } = new SceneTransitioner();

        public void TransitionToScene(SceneID sceneID, SceneData sceneData)
        {
            SceneManager.LoadScene(sceneID.ToString());
            foreach (var receiver in Object.FindObjectsOfType<MonoBehaviour>().OfType<ISceneDataReceiver>())
                receiver.OnReceivedData(sceneData);
        }
    }
}
