/*
 * Loads a scene by its SceneID name. Once the scene has loaded, it hands the given SceneData to
 * every active MonoBehaviour that implements ISceneDataReceiver.
 */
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
            void OnSceneLoaded(Scene scene, LoadSceneMode mode)
            {
                // The handler unsubscribes first, so it runs for this load only and later loads do
                // not receive this data.
                SceneManager.sceneLoaded -= OnSceneLoaded;
                foreach (var receiver in Object.FindObjectsOfType<MonoBehaviour>().OfType<ISceneDataReceiver>())
                    receiver.OnReceivedData(sceneData);
            }

            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.LoadScene(sceneID.ToString());
        }
    }
}
