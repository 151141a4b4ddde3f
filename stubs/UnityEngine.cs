// Stand-in for the Unity engine: not the engine, only the members that src/ and example/ call.
// It tracks live objects, copies GameObjects, runs frames (Awake, Start, Update, coroutines with
// WaitUntil, delayed Destroy), raises scene loads and serves asset bundles that the editor's part
// built in memory under a name. Host-facing: AssetBundle.Build, MonoBehaviour.RunFrame and
// SceneManager.LoadScene. A namespace that src/ only names in a using holds one internal Marker
// class, since an empty namespace is not seen from another assembly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        internal static readonly List<(Object obj, float due)> Doomed = new List<(Object, float)>();
        internal static float time;
        bool destroyed;
        public string name { get; set; }
        public HideFlags hideFlags;

        public Object() => Live.Add(this);
        public static implicit operator bool(Object o) => o != null && !o.destroyed;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T FindObjectOfType<T>() where T : Object => Live.OfType<T>().FirstOrDefault();

        public static void Destroy(Object obj, float t) => Doomed.Add((obj, time + t));
        /// <summary>
        /// Destroys at once, children and components included, whereas Unity's Destroy defers the
        /// actual destruction until after the current frame's updates.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g)
            {
                g.transform.children.ToList().ForEach(child => Destroy(child.gameObject));
                g.transform.parent = null;
                g.components.ToList().ForEach(Destroy);
            }
            else if (obj is Component c) c.gameObject.components.Remove(c);
            Live.Remove(obj);
            obj.destroyed = true;
        }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            // A non-GameObject is copied field by field, a shallow copy. For a component, Unity
            // clones its whole GameObject; here the copy stays on the original's object without
            // being in its component list.
            if (!(original is GameObject g))
            {
                var copy = (T)original.MemberwiseClone();
                Live.Add(copy);
                return copy;
            }
            // Unlike Unity, the clone keeps the original's name without a "(Clone)" suffix, and
            // its MonoBehaviours get no Awake call, only a fresh Start on a later frame.
            var clone = new GameObject(g.name);
            clone.transform.position = g.transform.position;
            clone.transform.rotation = g.transform.rotation;
            clone.transform.parent = parent;
            foreach (var component in g.components.Where(k => !(k is Transform)))
            {
                var k = (Component)component.MemberwiseClone();
                k.gameObject = clone;
                clone.components.Add(k);
                Live.Add(k);
                if (k is MonoBehaviour m) m.started = false;
            }
            foreach (var child in g.transform.children) Instantiate(child.gameObject, clone.transform);
            return (T)(Object)clone;
        }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var clone = Instantiate(original, parent);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => components.OfType<T>()
            .Concat(transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).Where(c => c != null)).FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation;
        public Transform parent
        {
            get => parentTransform;
            set { parentTransform?.children.Remove(this); (parentTransform = value)?.children.Add(this); }
        }
        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly List<(MonoBehaviour owner, IEnumerator routine)> Routines = new List<(MonoBehaviour, IEnumerator)>();
        internal bool started;

        internal object Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Call(methodName));
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) Routines.Add((this, routine));
        }

        /// <summary>Host-facing: one frame of deltaTime seconds.</summary>
        public static void RunFrame(float deltaTime)
        {
            time += deltaTime;
            foreach (var doomed in Doomed.Where(d => d.due <= time).ToList())
            {
                Doomed.Remove(doomed);
                if (doomed.obj) Destroy(doomed.obj);
            }
            foreach (var behaviour in Live.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour || !behaviour.enabled) continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                behaviour.Call("Update");
            }
            foreach (var r in Routines.ToList())
            {
                if (r.owner && r.routine.Current is WaitUntil wait && !wait.predicate()) continue;
                if (!r.owner || !r.routine.MoveNext()) Routines.Remove(r);
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion { }

    public class Collision { }

    public class Sprite : Object { }

    public class TextMesh : Component
    {
        public string text;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> Built = new Dictionary<string, AssetBundle>();
        Object[] assets;

        /// <summary>Host-facing: the editor's part, a bundle built in memory under a name.</summary>
        public static AssetBundle Build(string name, params Object[] assets) =>
            Built[name] = new AssetBundle { name = name, assets = assets };
        /// <summary>
        /// Unity reads bundle data from the stream. This stub reads the stream's text as the name
        /// given to Build and gives null for an unknown name.
        /// </summary>
        public static AssetBundle LoadFromStream(Stream stream) =>
            Built.GetValueOrDefault(new StreamReader(stream).ReadToEnd().Trim());
        public T[] LoadAllAssets<T>() where T : Object =>
            assets.Select(a => a as T ?? (a as GameObject)?.GetComponent<T>()).Where(a => a != null).ToArray();
        public T LoadAsset<T>(string name) where T : Object => LoadAllAssets<T>().FirstOrDefault(a => a.name == name);
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
    }

    public enum HideFlags { None, DontSave }

    public static class Random { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name;
        internal GameObject[] roots;
        public GameObject[] GetRootGameObjects() => roots;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host-facing: loads a scene whose root objects are the ones given.</summary>
        public static void LoadScene(string name, params GameObject[] roots) =>
            sceneLoaded?.Invoke(new Scene { name = name, roots = roots }, LoadSceneMode.Single);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.UI
{
    public class Button : Behaviour { }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.Networking { class Marker { } }

namespace UnityEngine.EventSystems { class Marker { } }
