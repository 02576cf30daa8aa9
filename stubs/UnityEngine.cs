// Stand-in for the Unity engine: the members the scoring screen calls, and a frame loop that does Unity's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public readonly Type requiredType;

        public RequireComponent(Type requiredType)
        {
            this.requiredType = requiredType;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at 1/60 s in this stub, so every frame advances Time.time by the same step; in
        /// Unity, deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public static class Input
    {
        /// <summary>
        /// A writable field in this stub that RunFrame clears after Update; in Unity,
        /// Input.anyKeyDown is a read-only property driven by real input.
        /// </summary>
        public static bool anyKeyDown;
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// In this stub the clone keeps the source's name, whereas Unity's Instantiate adds
        /// "(Clone)" to the cloned root. Arrays and other non-Object field values are also shared
        /// with the source here, rather than copied as Unity's serialization does.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            var copy = Copy(original, parent, copies);
            foreach (var pair in copies)
            {
                for (var type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                            continue;
                        var value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value is Object o && copies.TryGetValue(o, out var c) ? c : value);
                    }
                }
            }
            copy.Awaken();
            return copy;
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) { activeSelf = source.activeSelf };
            copy.transform.parent = parent;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
                copies[component] = copy.Add(component.GetType());
            foreach (var child in source.transform.children)
                Copy(child.gameObject, copy.transform, copies);
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.scene.Where(x => x.activeInHierarchy).SelectMany(x => x.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject in this stub gets a RectTransform; in Unity, a new GameObject gets
            // a plain Transform.
            transform = (Transform)Add(typeof(RectTransform));
            scene.Add(this);
        }

        /// <summary>
        /// Unlike Unity, no OnEnable or OnDisable is called here; activation only runs Awake on
        /// behaviours not yet awoken.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Awaken();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(required.requiredType.IsInstanceOfType))
                    AddComponent(required.requiredType);
            }
            return Add(type);
        }

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal void Awaken()
        {
            if (!activeInHierarchy)
                return;
            foreach (var behaviour in components.OfType<Behaviour>().Where(x => !x.awoken).ToArray())
            {
                behaviour.awoken = true;
                behaviour.Call("Awake");
            }
            foreach (var child in transform.children.ToArray())
                child.gameObject.Awaken();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken;

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public static class EngineLoop
    {
        private class LoopContext : SynchronizationContext
        {
            public readonly Queue<(SendOrPostCallback callback, object state)> posted = new();

            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
        }

        private static readonly LoopContext context = new LoopContext();

        public static void RunFrame() => Run(() =>
        {
            Time.time += Time.deltaTime;
            SceneManagement.SceneManager.FinishLoading();
            foreach (var gameObject in GameObject.scene.ToArray())
                gameObject.Awaken();
            foreach (var behaviour in Object.FindObjectsOfType<Behaviour>())
            {
                if (behaviour.enabled && behaviour.awoken && !behaviour.destroyed)
                    behaviour.Call("Update");
            }
            Input.anyKeyDown = false;
            DG.Tweening.Tween.Step(Time.deltaTime);
            UnityAsync.ConfiguredAwait.Step();
            while (context.posted.TryDequeue(out var post))
                post.callback(post.state);
        });

        public static void Run(Action action)
        {
            var hostContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(hostContext);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        private static Scene active;
        private static string loading;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => loading = sceneName;

        internal static void FinishLoading()
        {
            if (loading == null)
                return;
            foreach (var gameObject in GameObject.scene.ToArray())
            {
                foreach (var component in gameObject.components)
                {
                    if (component is Behaviour { awoken: true } behaviour)
                        behaviour.Call("OnDestroy");
                    component.destroyed = true;
                }
                gameObject.destroyed = true;
            }
            GameObject.scene.Clear();
            DG.Tweening.Tween.running.Clear();
            UnityAsync.ConfiguredAwait.waiting.Clear();
            active = new Scene { name = loading };
            loading = null;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action listeners;

        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public float fillAmount = 1f;
    }

    public class Button : Component
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
    }
}
