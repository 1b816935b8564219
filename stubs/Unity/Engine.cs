// Stand-in for the Unity player loop. The host (example/ or a test) drives it: Step() runs one
// frame of simulated time, RunFor/RunUntil run many. Time, Debug, Application and PlayerPrefs
// live here too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Implemented by the stand-in's own components that move on every frame (audio, animator, agents, tweens).</summary>
    internal interface IEngineUpdate
    {
        void EngineUpdate();
    }

    public static class Engine
    {
        /// <summary>Simulated seconds per frame.</summary>
        public static float FrameTime = 0.02f;

        private static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<(float at, Action action)> scheduled = new List<(float, Action)>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        /// <summary>Other stand-ins' per-frame work (run after FixedUpdate, before Update).</summary>
        public static readonly List<Action> frameHooks = new List<Action>();

        /// <summary>True once Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float at;
            public float repeat;
        }

        // --- Host calls ----------------------------------------------------------------------

        /// <summary>Runs one frame: Start, FixedUpdate, triggers, Update, invokes, coroutines,
        /// engine components, LateUpdate, end of frame, deferred destroys and scene loads.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour mb in live)
            {
                if (mb.started || !mb.awoken || !Alive(mb)) continue;
                mb.started = true;
                if (Invoke(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }
            // FixedUpdate and the physics step run exactly once per frame here, whatever
            // fixedDeltaTime is, while Unity runs them zero or more times per frame to keep steps
            // of fixedDeltaTime.
            Send(live, "FixedUpdate");
            Physics.Simulate();
            foreach (Action hook in frameHooks.ToList()) hook();
            Send(live, "Update");
            RunDue();
            foreach (Coroutine co in coroutines.ToList())
                if (!co.waitsForEndOfFrame && co.Ready) co.Step();
            foreach (GameObject go in AllSceneObjects().ToList())
            {
                if (!go.activeInHierarchy) continue;
                foreach (IEngineUpdate u in go.Live.OfType<IEngineUpdate>().ToList())
                    if (!(u is Behaviour b) || b.enabled) u.EngineUpdate();
            }
            Send(live, "LateUpdate");
            foreach (Coroutine co in coroutines.Where(c => c.waitsForEndOfFrame).ToList()) co.Step();
            EndOfFrame();
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-5f && !QuitRequested) Step();
        }

        /// <summary>Runs frames until the condition holds; false if it did not within the limit.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 600)
        {
            float end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end || QuitRequested) return condition();
                Step();
            }
            return true;
        }

        /// <summary>Ends the run: every object goes, time and queues start again (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToList()) go.DestroyNow();
            roots.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            scheduled.Clear();
            invokes.Clear();
            Time.ResetClock();
            QuitRequested = false;
            Input.ResetState();
            Physics.ResetContacts();
            SceneManager.ResetScenes();
            foreach (Action a in resetHooks.ToList()) a();
        }

        /// <summary>Other stand-ins register what they must clear on Reset.</summary>
        public static readonly List<Action> resetHooks = new List<Action>();

        /// <summary>The folder of Application.persistentDataPath (PlayerPrefs and saved data).</summary>
        public static string PersistentDataPath =
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in");

        // --- Scene objects -------------------------------------------------------------------

        internal static void RegisterRoot(GameObject go)
        {
            if (go.transform.parent == null && !roots.Contains(go)) roots.Add(go);
        }

        internal static void UnregisterRoot(GameObject go) => roots.Remove(go);
        internal static int RootIndex(GameObject go) => roots.IndexOf(go);
        internal static IEnumerable<GameObject> Roots() => roots.Where(r => !r.destroyed).ToList();

        internal static IEnumerable<GameObject> AllSceneObjects()
            => Roots().SelectMany(r => r.transform.SelfAndDescendants()).Select(t => t.gameObject).Where(g => !g.destroyed);

        private static bool Alive(MonoBehaviour mb) => mb && mb.enabled && mb.gameObject.activeInHierarchy;

        private static List<MonoBehaviour> Behaviours()
            => AllSceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Live.OfType<MonoBehaviour>()).ToList();

        private static void Send(List<MonoBehaviour> live, string message)
        {
            foreach (MonoBehaviour mb in live)
                if (mb.started && Alive(mb)) Invoke(mb, message);
        }

        /// <summary>Awake and OnEnable for the scripts of an object that became active in the scene.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject.Live.ToList()) Wake(c);
            }
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Invoke(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable");
        }

        /// <summary>OnDisable for the scripts of an object (and its children active under it) that left the scene's active set.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.Live.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.awoken) continue;
                if (mb.enabled) Invoke(mb, "OnDisable");
                mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        private static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    o.destroyPending = false;
                    if (o) o.DestroyNow();
                }
            }
            SceneManager.LoadPending();
        }

        // --- Timed calls ---------------------------------------------------------------------

        internal static void Schedule(float at, Action action) => scheduled.Add((at, action));

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
            => invokes.Add(new Invocation { target = mb, method = method, at = Time.time + delay, repeat = repeat });

        internal static void CancelInvokes(MonoBehaviour mb, string method)
            => invokes.RemoveAll(i => i.target == mb && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour mb, string method)
            => invokes.Any(i => i.target == mb && (method == null || i.method == method));

        private static void RunDue()
        {
            foreach (var s in scheduled.Where(s => s.at <= Time.time + 1e-4f).ToList())
            {
                scheduled.Remove(s);
                s.action();
            }
            foreach (Invocation i in invokes.Where(i => i.at <= Time.time + 1e-4f).ToList())
            {
                if (!i.target) { invokes.Remove(i); continue; }
                if (i.repeat > 0) i.at += i.repeat;
                else invokes.Remove(i);
                if (Method(i.target.GetType(), i.method, 0) == null)
                    Debug.LogError($"Trying to Invoke method: {i.target.GetType().Name}.{i.method} couldn't be called.");
                else if (i.target.isActiveAndEnabled || i.repeat <= 0) Invoke(i.target, i.method);
            }
        }

        // --- Messages ------------------------------------------------------------------------

        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The instance method (public or private, own or inherited) of that name and parameter count.</summary>
        internal static MethodInfo Method(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
                methods[key] = m;
            }
            return m;
        }

        /// <summary>Calls a message method (public or private) by name, as the engine does; exceptions
        /// are logged and the loop goes on.</summary>
        internal static object Invoke(object target, string name, params object[] args)
        {
            MethodInfo m = Method(target.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Same as time here, because fixed steps are not separate from frames.
        /// </summary>
        public static float fixedTime => time;
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static float levelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Advances by simulated time, not by the wall clock as in Unity.
            realtimeSinceStartup += dt;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Always true here, whatever the build.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored here; in Unity it lets the editor point at the object the
        /// message is about.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void LogException(Exception e, Object context) => Write(LogType.Exception, e);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        /// <summary>
        /// Drawing calls do nothing here.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float duration = 0) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c = default, float duration = 0) { }
        public static void Assert(bool condition, object message = null) { if (!condition) Write(LogType.Assert, message ?? "Assertion failed"); }

        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Application.Raise(text, type == LogType.Exception ? message?.ToString() : "", type);
            if (!Application.printLogs) return;
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
        }
    }

    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, WindowsEditor, LinuxEditor }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>Whether Debug output goes to the console (the host may silence it).</summary>
        public static bool printLogs = true;

        internal static void Raise(string condition, string stack, LogType type) => logMessageReceived?.Invoke(condition, stack, type);

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.PersistentDataPath);
                return Engine.PersistentDataPath;
            }
        }

        /// <summary>
        /// Resolves to Assets under the current directory here, not to the player's data folder.
        /// </summary>
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static bool isPlaying => true;
        public static bool isEditor => false;
        /// <summary>
        /// Stored but never read, because frames run only when the host steps them.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// A fixed version string here, not the one from the player settings.
        /// </summary>
        public static string version => "1.0";
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Only logs the address here; Unity opens it in the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log($"OpenURL {url}");

        /// <summary>Ends the loop; scripts get OnApplicationQuit first.</summary>
        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>(true)) Engine.Invoke(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }

    /// <summary>Stand-in for PlayerPrefs: string, int and float values kept in a JSON file under the
    /// persistent data folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        /// <summary>
        /// Each change is written to disk at once, while Unity writes on Save or on quit.
        /// </summary>
        private static void Put(string key, object value) { Values[key] = value; Save(); }

        public static void SetString(string key, string value) => Put(key, value);
        public static void SetInt(string key, int value) => Put(key, (long)value);
        public static void SetFloat(string key, float value) => Put(key, (double)value);

        /// <summary>A value stored under another type reads as the default, as in the engine.</summary>
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is double d ? (float)d : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => name != null;
        public bool IsValid() => name != null;
    }

    /// <summary>Scenes are code that creates their objects, registered by the host by name and build index.</summary>
    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        private static Scene _active = new Scene { name = "", buildIndex = -1 };
        private static (int index, AsyncOperation op)? _pending;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings => scenes.Count;

        /// <summary>Host call: the scene at the next build index is made by the given code.</summary>
        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        internal static void ResetScenes()
        {
            scenes.Clear();
            _active = new Scene { name = "", buildIndex = -1 };
            _pending = null;
            sceneLoaded = null;
        }

        public static Scene GetActiveScene() => _active;
        /// <summary>
        /// Gives a named scene for any registered index, loaded or not, so isLoaded is true for it;
        /// Unity gives an invalid scene for one that is not loaded.
        /// </summary>
        public static Scene GetSceneByBuildIndex(int i) => new Scene { name = scenes[i].name, buildIndex = i };

        private static int IndexOf(string name)
        {
            int i = scenes.FindIndex(s => s.name == name || System.IO.Path.GetFileNameWithoutExtension(s.name) == name);
            if (i < 0) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        /// <summary>The load happens at the end of the current frame, as in the engine.</summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(IndexOf(name), mode);
        /// <summary>
        /// The mode is ignored, so every load replaces the scene as Single does, unlike Unity's
        /// Additive, which keeps the loaded scenes.
        /// </summary>
        public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(index, mode);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(IndexOf(name), mode);

        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException($"Scene with build index {index} couldn't be loaded");
            var op = new AsyncOperation();
            _pending = (index, op);
            return op;
        }

        /// <summary>Loads now: the scene's objects go (except DontDestroyOnLoad), the new ones are made.</summary>
        public static void LoadNow(int index)
        {
            foreach (GameObject root in Engine.Roots())
                if (!root.dontDestroyOnLoad) root.DestroyNow();
            _active = new Scene { name = scenes[index].name, buildIndex = index };
            Time.levelLoadTime = Time.time;
            scenes[index].build();
            // Always reports Single, even for a load requested as Additive.
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }

        public static void LoadNow(string name) => LoadNow(IndexOf(name));

        internal static void LoadPending()
        {
            if (_pending == null) return;
            var (index, op) = _pending.Value;
            _pending = null;
            LoadNow(index);
            op.Complete();
        }
    }
}
