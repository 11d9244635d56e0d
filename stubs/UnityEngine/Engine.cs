// Stand-in for the Unity player loop: the scene build list, frames, the script lifecycle by
// reflection, deferred Destroy, Instantiate and scene loads. The host (the example or a test)
// registers scenes and runs frames through Engine; src/ never calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        internal static Scene activeScene = new Scene("", -1);
        internal static int pendingLoad = -1;
        internal static bool quitRequested;
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int holdBack;

        /// <summary>False once Application.Quit has been carried out.</summary>
        public static bool Running { get; private set; } = true;

        public static void RegisterScene(string name, Action build) => buildList.Add((name, build));

        /// <summary>Runs one frame: input, Start, Update, triggers, deferred destroys, a requested load, a quit.</summary>
        public static void Frame(float deltaTime = 0.02f)
        {
            Time.Advance(deltaTime);
            Keyboard.current.Advance();
            Mouse.current.Advance();
            // Only Start and Update run as per-frame callbacks here. Unity also calls FixedUpdate
            // and LateUpdate each frame, and this stub never calls them.
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.live)
                {
                    Call(b, "Update");
                }
            }
            // Triggers are updated after Update. In Unity, physics and its trigger messages run
            // before Update within a frame.
            Physics.UpdateTriggers();
            FlushDestroy();
            if (pendingLoad >= 0)
            {
                Load(pendingLoad);
            }
            if (quitRequested)
            {
                quitRequested = false;
                foreach (MonoBehaviour b in Behaviours().Where(b => b.awoken && b.gameObject.activeInHierarchy))
                {
                    Call(b, "OnApplicationQuit");
                }
                // A quit only sets Running to false: the objects stay and get no OnDisable or
                // OnDestroy. Unity's player tears the scene down on quit and calls both.
                Running = false;
            }
        }

        /// <summary>Destroys every object, kept ones too, and sets time, input and the build list back.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            pendingDestroy.Clear();
            buildList.Clear();
            activeScene = new Scene("", -1);
            pendingLoad = -1;
            quitRequested = false;
            Running = true;
            Time.Reset();
            Keyboard.Reset();
            Mouse.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        /// <summary>Makes a hierarchy an asset (a prefab): it stays out of the scene until instantiated.</summary>
        public static T Asset<T>(T obj) where T : Object
        {
            foreach (Transform t in Tree((obj as Component)?.transform ?? ((GameObject)(Object)obj).transform))
            {
                objects.Remove(t.gameObject);
                t.gameObject.asset = true;
            }
            return obj;
        }

        public static IEnumerable<GameObject> Objects => objects.ToList();

        internal static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.ToList().SelectMany(o => o.components.ToList()).OfType<MonoBehaviour>();

        internal static IEnumerable<Transform> Tree(Transform root) => new[] { root }.Concat(root.children.ToList().SelectMany(Tree));

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour b)
            {
                Sync(b);
            }
        }

        /// <summary>Brings a behaviour's lifecycle up to date: Awake once active, then OnEnable or OnDisable.</summary>
        internal static void Sync(Behaviour behaviour)
        {
            if (behaviour is not MonoBehaviour b || holdBack > 0 || b.destroyed || b.gameObject.asset)
            {
                return;
            }
            if (!b.awoken)
            {
                if (!b.gameObject.activeInHierarchy)
                {
                    return;
                }
                b.awoken = true;
                Call(b, "Awake");
            }
            bool want = b.enabled && b.gameObject.activeInHierarchy && !b.destroyed;
            if (want != b.live)
            {
                b.live = want;
                Call(b, want ? "OnEnable" : "OnDisable");
            }
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (Transform t in Tree(go.transform))
            {
                foreach (Behaviour b in t.gameObject.components.OfType<Behaviour>().ToList())
                {
                    Sync(b);
                }
            }
        }

        internal static void Call(MonoBehaviour b, string method, params object[] args)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                }
                methods[(type, method)] = info;
            }
            try
            {
                info?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                // As in the player, an exception in one script is logged and the frame goes on.
                Debug.LogError($"{e.InnerException.GetType().Name}: {e.InnerException.Message} ({type.Name}.{method})");
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        private static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                List<Object> batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                batch.ForEach(DestroyNow);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            List<Component> gone = obj is GameObject go
                ? Tree(go.transform).SelectMany(t => t.gameObject.components).ToList()
                : new List<Component>();
            foreach (MonoBehaviour b in gone.OfType<MonoBehaviour>().Where(b => b.live))
            {
                b.live = false;
                Call(b, "OnDisable");
            }
            foreach (MonoBehaviour b in gone.OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                Call(b, "OnDestroy");
            }
            obj.destroyed = true;
            if (obj is GameObject root)
            {
                foreach (Transform t in Tree(root.transform))
                {
                    t.gameObject.destroyed = true;
                    t.gameObject.components.ForEach(k => k.destroyed = true);
                    objects.Remove(t.gameObject);
                }
                root.transform.parent?.children.Remove(root.transform);
            }
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            holdBack++;
            GameObject clone;
            try
            {
                clone = Clone(source, map);
                clone.name = source.name + "(Clone)";
                clone.transform.SetParent(parent, false);
                foreach (Component c in map.Values.OfType<Component>())
                {
                    foreach (FieldInfo field in Fields(c.GetType()))
                    {
                        if (field.GetValue(c) is Object value && map.TryGetValue(value, out Object mapped))
                        {
                            field.SetValue(c, mapped);
                        }
                    }
                }
            }
            finally
            {
                holdBack--;
            }
            SyncTree(clone);
            return (T)map[original];
        }

        private static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.SetActive(source.activeSelf);
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components.Where(c => c is not Transform))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                foreach (FieldInfo field in Fields(c.GetType()))
                {
                    // Every instance field is copied as it stands, unserialized private ones too.
                    // Arrays, lists and other references stay shared with the source unless they
                    // point inside the copied hierarchy. Unity's Instantiate copies only
                    // serialized fields and gives the clone its own arrays and lists.
                    field.SetValue(copy, field.GetValue(c));
                }
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, map).transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        /// <summary>The serialized state of a component: its fields, without the engine's own bookkeeping.</summary>
        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return f;
                }
            }
        }

        internal static T Find<T>() where T : Object =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();

        internal static void Keep(Object target)
        {
            ((GameObject)target).transform.root.gameObject.kept = true;
        }

        internal static int SceneIndex(string name) => buildList.FindIndex(s => s.name == name);

        private static void Load(int index)
        {
            pendingLoad = -1;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.kept).ToList())
            {
                DestroyNow(go);
            }
            Physics.touching.Clear();
            activeScene = new Scene(buildList[index].name, index);
            holdBack++;
            try
            {
                buildList[index].build();
            }
            finally
            {
                holdBack--;
            }
            foreach (GameObject go in objects.ToList())
            {
                foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
                {
                    Sync(b);
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
        }
    }

    public static class Application
    {
        private static string dataPath;

        /// <summary>As the Linux player has it; the host may point it elsewhere (tests use a temporary folder).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                    if (string.IsNullOrEmpty(config))
                    {
                        config = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
                    }
                    dataPath = System.IO.Path.Combine(config, "unity3d", "DefaultCompany", "Game");
                }
                System.IO.Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set => dataPath = value;
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.SceneIndex(levelName) >= 0;

        public static void Quit() => Engine.quitRequested = true;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null) => Console.WriteLine(message);

        public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Built on System.Text.Json, which writes and reads public properties and, with
        /// IncludeFields, public fields, but never private fields. Unity's JsonUtility handles
        /// public and [SerializeField] private fields and ignores properties.
        /// </summary>
        private static readonly System.Text.Json.JsonSerializerOptions Compact = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
        private static readonly System.Text.Json.JsonSerializerOptions Pretty = new System.Text.Json.JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public static string ToJson(object obj, bool prettyPrint = false) =>
            System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Compact);

        public static T FromJson<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, Compact);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.activeScene;

        public static void LoadScene(string sceneName) => LoadScene(Engine.SceneIndex(sceneName), sceneName);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, "#" + sceneBuildIndex);

        private static void LoadScene(int index, string label)
        {
            if (index < 0 || index >= Engine.buildList.Count)
            {
                Debug.LogError($"Scene '{label}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            // Carried out at the end of the frame, as in the player.
            Engine.pendingLoad = index;
        }
    }
}
