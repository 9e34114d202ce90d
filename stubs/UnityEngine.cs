// Stand-in for the Unity engine: the members that the project and the player call; no renderer, audio or browser.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using LitJson;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
    }

    public static class Application
    {
        /// <summary>
        /// Unity opens the URL in a browser; this only prints it, which lets tests look for
        /// "[OpenURL]" in the log.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonMapper.ToObject<T>(json); }
        public static string ToJson(object obj) { return JsonMapper.ToJson(obj); }
    }

    public class Object
    {
        /// <summary>
        /// Unlike Unity, the copy runs no Awake on its components. Each component is a shallow
        /// MemberwiseClone, so its reference fields still point at the original's objects.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject go = new GameObject(original.name);
            go.SetActive(original.activeSelf);
            foreach (Component c in original.mComponents)
            {
                go.Attach(c.Clone());
            }
            foreach (Transform child in original.transform.mChildren)
            {
                Instantiate(child.gameObject, go.transform);
            }
            go.transform.SetParent(parent);
            return go;
        }

        public static void Destroy(GameObject go)
        {
            // Unity defers destruction to the end of the frame; here the object leaves the
            // hierarchy and is marked destroyed at once.
            go.transform.SetParent(null);
            go.MarkDestroyed();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> mRoots = new List<GameObject>();
        /// <summary>
        /// The Transform is never put in this list, so GetComponent&lt;Transform&gt;() gives null
        /// here, while Unity returns the transform.
        /// </summary>
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mDestroyed;
        public string name;
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform;
        public GameObject gameObject { get { return this; } }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            mRoots.Add(this);
        }

        /// <summary>
        /// Unity calls OnEnable or OnDisable when this changes; the stub only sets the flag.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            // Unity also calls OnEnable, and calls Start before the first Update; this stub calls
            // only Awake.
            Call(c, "Awake");
            return c;
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            mComponents.Add(c);
            return c;
        }

        public T GetComponent<T>() { return mComponents.OfType<T>().FirstOrDefault(); }

        static void Call(Component c, string message)
        {
            MethodInfo method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) Player.Safe(() => method.Invoke(c, null));
        }

        internal void MarkDestroyed()
        {
            mDestroyed = true;
            foreach (Transform child in transform.mChildren) child.gameObject.MarkDestroyed();
        }

        internal void Tick()
        {
            if (!activeSelf) return;
            foreach (MonoBehaviour b in mComponents.OfType<MonoBehaviour>().ToArray())
            {
                if (b.enabled) Call(b, "Update");
            }
            foreach (Transform child in transform.mChildren.ToArray()) child.gameObject.Tick();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string name { get { return gameObject.name; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.mChildren)
            {
                if (found == null && (includeInactive || child.gameObject.activeSelf)) found = child.GetComponentInChildren<T>(includeInactive);
            }
            return found;
        }

        internal Component Clone() { return (Component)MemberwiseClone(); }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> mChildren = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }
        public int childCount { get { return mChildren.Count; } }

        public Transform GetChild(int index) { return mChildren[index]; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t?.mChildren.Find(c => c.name == part);
            }
            return t;
        }

        /// <summary>
        /// With a null parent the object is not put back among the roots, unlike Unity, so it is no
        /// longer ticked.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.mChildren.Remove(this);
            else GameObject.mRoots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.mChildren.Add(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Behaviour { }

    public class MonoBehaviour : Behaviour
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
        }
        static readonly List<Routine> mRoutines = new List<Routine>();

        public static void print(object message) { Debug.Log(message); }

        public void StartCoroutine(IEnumerator steps)
        {
            Routine r = new Routine { owner = this, steps = steps };
            if (Step(r)) mRoutines.Add(r);
        }

        static bool Step(Routine r)
        {
            object wait = r.steps.Current;
            // Unity also stops a coroutine when its object is deactivated; here only destruction
            // stops it. A yielded IEnumerator is not run as a nested coroutine; it just waits one
            // frame.
            if (r.owner.gameObject.mDestroyed) return false;
            if ((wait is WWW www && !www.isDone) || (wait is WaitForSeconds s && s.until > Time.time)) return true;
            bool more = false;
            Player.Safe(() => more = r.steps.MoveNext());
            return more;
        }

        internal static void RunFrame(float deltaTime)
        {
            Time.time += deltaTime;
            foreach (GameObject go in GameObject.mRoots.ToArray()) go.Tick();
            foreach (Routine r in mRoutines.ToArray())
            {
                if (!Step(r)) mRoutines.Remove(r);
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float until;
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        // A text file for TextAsset; for GameObject a layout: a line a node, "path/under/root Component… [inactive]".
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            // Unity's Load gives null for a missing asset; here a missing folder makes
            // Directory.GetFiles throw.
            string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file == null) return null;
            string text = File.ReadAllText(file);
            if (typeof(T) == typeof(TextAsset)) return new TextAsset { text = text } as T;
            // Unlike Unity, which returns the asset without placing it in the scene, this root is
            // a live scene object that gets ticked, and AddComponent runs Awake on each component.
            GameObject root = new GameObject(Path.GetFileName(path));
            foreach (string line in text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] words = line.Split(' ');
                Transform node = root.transform;
                foreach (string part in words[0].Split('/'))
                {
                    Transform child = node.Find(part);
                    if (child == null)
                    {
                        child = new GameObject(part).transform;
                        child.SetParent(node);
                    }
                    node = child;
                }
                foreach (string word in words.Skip(1))
                {
                    if (word == "inactive") node.gameObject.SetActive(false);
                    else node.gameObject.AddComponent(typeof(Resources).Assembly.GetTypes().First(t => t.Name == word && t.IsSubclassOf(typeof(Component))));
                }
            }
            return root as T;
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    // Posts the form at once; a coroutine that yields it resumes when the answer is in.
    public class WWW
    {
        static readonly HttpClient mClient = new HttpClient();
        public volatile bool isDone;
        public string text = "";
        public string error;

        public WWW(string url, WWWForm form)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await mClient.PostAsync(url, new FormUrlEncodedContent(form.mFields));
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = response.StatusCode.ToString();
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                isDone = true;
            });
        }
    }
}
