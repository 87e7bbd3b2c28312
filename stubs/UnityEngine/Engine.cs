// A plain stand-in for the Unity engine (not Unity's code): the frame loop and lifecycle messages,
// coroutines, Invoke, scene loading by registered builders, quitting, and the host's input calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>> invokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, int> sceneIndex = new Dictionary<string, int>();
        static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static object pendingLevel;
        static bool quitRequested;

        internal static int frameCount;
        internal static string loadedName = "";
        internal static int loadedIndex;

        public static bool HasQuit { get; private set; }
        public static List<string> SoundsStarted { get; } = new List<string>();

        public static void RegisterScene(string name, int index, Action build) {
            sceneIndex[name] = index;
            scenes[index] = new KeyValuePair<string, Action>(name, build);
        }

        public static void Start(int index) {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            SoundsStarted.Clear();
            pendingLevel = null;
            quitRequested = false;
            HasQuit = false;
            Time.timeScale = 1f;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Input.Reset();
            Screen.lockCursor = false;
            QualitySettings.SetQualityLevel(QualitySettings.defaultLevel, true);
            Random.seed = 0;
            PlayerPrefs.Load();
            Physics.Reset();
            LoadScene(index);
        }

        public static void SetAxis(string name, float value) { Input.axes[name] = value; }

        public static void SetHeld(string name, bool held) {
            if (held) Input.held.Add(name);
            else Input.held.Remove(name);
        }

        public static void Run(float seconds) {
            int frames = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < frames && !HasQuit; i++) Frame();
        }

        public static void Frame() {
            if (HasQuit) return;
            frameCount++;
            // Every frame here lasts exactly 1/60 s times timeScale, whatever the real time. Unity
            // measures the real frame time.
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            RunStarts();
            if (Time.timeScale > 0f) {
                // Here FixedUpdate and the physics step run once per frame with the frame's delta,
                // and are skipped at timeScale 0. Unity runs them at a fixed step, zero or more
                // times per frame.
                Broadcast("FixedUpdate");
                Physics.Step(Time.deltaTime);
            }
            Broadcast("Update");
            ResumeCoroutines(false);
            RunInvokes();
            Broadcast("LateUpdate");
            ResumeCoroutines(true);
            foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.EndFrame();
            if (pendingLevel != null) {
                object level = pendingLevel;
                pendingLevel = null;
                foreach (GameObject go in objects.ToArray())
                    if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
                LoadScene(level is string ? sceneIndex[(string)level] : (int)level);
                foreach (MonoBehaviour b in Behaviours()) Send(b, "OnLevelWasLoaded", loadedIndex);
            }
            if (quitRequested) {
                foreach (MonoBehaviour b in Behaviours()) Send(b, "OnApplicationQuit");
                foreach (GameObject go in objects.ToArray())
                    if (go.transform.parent == null) DestroyNow(go);
                PlayerPrefs.Save();
                HasQuit = true;
            }
        }

        internal static void RequestLoad(object level) { pendingLevel = level; }

        internal static void RequestQuit() { quitRequested = true; }

        static void LoadScene(int index) {
            KeyValuePair<string, Action> scene = scenes[index];
            loadedIndex = index;
            loadedName = scene.Key;
            int first = objects.Count;
            building = true;
            try {
                scene.Value();
            } finally {
                building = false;
            }
            GameObject[] created = objects.GetRange(first, objects.Count - first).ToArray();
            foreach (GameObject go in created)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) Wake(c);
            foreach (GameObject go in created)
                if (go.activeInHierarchy) BecameVisible(go);
        }

        static IEnumerable<MonoBehaviour> Behaviours() {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) list.Add((MonoBehaviour)c);
            return list;
        }

        static void Broadcast(string message) {
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.isEnabled && !b.destroyed && b.go.activeInHierarchy) Send(b, message);
        }

        static void RunStarts() {
            for (int pass = 0; pass < 10 && pendingStart.Count > 0; pass++) {
                foreach (MonoBehaviour b in pendingStart.ToArray()) {
                    if (b.destroyed) {
                        pendingStart.Remove(b);
                    } else if (b.isEnabled && b.go.activeInHierarchy) {
                        pendingStart.Remove(b);
                        b.started = true;
                        Send(b, "Start");
                    }
                }
            }
        }

        // Sends a message to a script by name, with or without its one parameter; an exception is
        // logged and the frame goes on, as in Unity.
        internal static void Send(MonoBehaviour b, string message, object arg = null) {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m == null) return;
            try {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException);
            }
        }

        static MethodInfo FindMethod(Type type, string name) {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (messages.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) {
                        found = m;
                        break;
                    }
            messages[key] = found;
            return found;
        }

        internal static void SendToObject(GameObject go, string message, object arg) {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && ((MonoBehaviour)c).awoken && !c.destroyed) Send((MonoBehaviour)c, message, arg);
        }

        internal static void Wake(Component c) {
            var b = c as MonoBehaviour;
            if (b != null && !b.awoken && !b.destroyed) {
                b.awoken = true;
                Send(b, "Awake");
                if (b.isEnabled && !b.destroyed && b.go.activeInHierarchy) Send(b, "OnEnable");
                if (!b.started) pendingStart.Add(b);
            } else if (b != null && b.isEnabled) {
                Send(b, "OnEnable");
            }
            var source = c as AudioSource;
            if (source != null && source.playOnAwake && source.clip != null) source.Play();
        }

        static void BecameVisible(GameObject go) {
            if (go.GetComponent<Renderer>() != null) SendToObject(go, "OnBecameVisible", null);
        }

        // Called after a SetActive or SetParent that may have changed whether go is active in the
        // hierarchy: wakes or disables every object below it whose state changed.
        internal static void ActivationChanged(GameObject go, bool wasActive) {
            if (building || wasActive == go.activeInHierarchy) return;
            var list = new List<GameObject> { go };
            foreach (Transform child in go.transform.children) Gather(child, list);
            foreach (GameObject g in list) {
                foreach (Component c in g.components.ToArray()) {
                    if (wasActive) Disable(c);
                    else Wake(c);
                }
                if (!wasActive) BecameVisible(g);
            }
        }

        static void Gather(Transform t, List<GameObject> list) {
            if (!t.gameObject.active) return;
            list.Add(t.gameObject);
            foreach (Transform child in t.children) Gather(child, list);
        }

        static void Disable(Component c) {
            var b = c as MonoBehaviour;
            if (b == null || !b.awoken) return;
            if (b.isEnabled) Send(b, "OnDisable");
            StopCoroutines(b);
        }

        internal static void Destroy(Object obj, bool immediate) {
            if (obj == null) return;
            if (immediate) DestroyNow(obj);
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj) {
            if (obj == null) return;
            var go = obj as GameObject;
            var c = obj as Component;
            if (c is Transform) go = c.gameObject;
            if (go != null) {
                if (go.activeInHierarchy)
                    foreach (Component comp in go.components.ToArray()) Disable(comp);
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                go.transform.parentTransform = null;
                foreach (Component comp in go.components) Forget(comp);
                go.destroyed = true;
                objects.Remove(go);
            } else if (c != null) {
                if (c.go.activeInHierarchy) Disable(c);
                c.go.components.Remove(c);
                Forget(c);
            } else {
                obj.destroyed = true;
            }
        }

        static void Forget(Component c) {
            c.destroyed = true;
            var b = c as MonoBehaviour;
            if ((object)b == null) return;
            StopCoroutines(b);
            invokes.RemoveAll(i => i.Key == b);
            pendingStart.Remove(b);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            if (!owner.go.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co) {
            try {
                if (!co.routine.MoveNext()) {
                    co.done = true;
                } else {
                    // Only WaitForEndOfFrame is examined. Any other yielded value, a
                    // WaitForSeconds or a nested routine included, resumes in the next frame after
                    // Update, whereas Unity waits the given time or first runs the nested routine
                    // to its end.
                    co.atEndOfFrame = co.routine.Current is WaitForEndOfFrame;
                    co.yieldedFrame = frameCount;
                }
            } catch (Exception e) {
                co.done = true;
                Debug.LogError(e);
            }
            if (co.done) coroutines.Remove(co);
        }

        static void ResumeCoroutines(bool endOfFrame) {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.atEndOfFrame == endOfFrame && (endOfFrame || co.yieldedFrame < frameCount)) Step(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner) {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner) co.done = true;
            coroutines.RemoveAll(co => co.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay) {
            invokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>(owner, new KeyValuePair<string, float>(method, Time.time + delay)));
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method) {
            invokes.RemoveAll(invoke => invoke.Key == (object)owner && invoke.Value.Key == method);
        }

        static void RunInvokes() {
            foreach (var invoke in invokes.ToArray()) {
                if (invoke.Value.Value > Time.time || !invokes.Remove(invoke)) continue;
                MethodInfo m = invoke.Key.GetType().GetMethod(invoke.Value.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                try {
                    m.Invoke(invoke.Key, null);
                } catch (TargetInvocationException e) {
                    Debug.LogError(e.InnerException);
                }
            }
        }

        internal static Object Clone(Object original) {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool wasBuilding = building;
            building = true;
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform.localPos = source.transform.position;
            clone.transform.localRot = source.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    Serialization.CopyFields(pair.Key, pair.Value, map);
            building = wasBuilding;
            if (!building && clone.activeInHierarchy) ActivationChanged(clone, false);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map) {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.active = source.active;
            map[source] = go;
            if (source.transform is RectTransform) go.AddComponentRaw(typeof(RectTransform));
            map[source.transform] = go.transform;
            go.transform.localPos = source.transform.localPos;
            go.transform.localRot = source.transform.localRot;
            go.transform.localScl = source.transform.localScl;
            go.transform.parentTransform = parent;
            if (parent != null) parent.children.Add(go.transform);
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = go.AddComponentRaw(c.GetType());
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }
    }

    public static class Time {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public enum KeyCode { Escape }

    public static class Input {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> before = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();

        internal static void Reset() {
            axes.Clear();
            held.Clear();
            before.Clear();
            down.Clear();
        }

        internal static void BeginFrame() {
            down.Clear();
            foreach (string name in held)
                if (!before.Contains(name)) down.Add(name);
        }

        internal static void EndFrame() {
            before.Clear();
            before.UnionWith(held);
        }

        /// <summary>
        /// Returns the last value the host set, held until it is set again. Unity smooths key axes
        /// and reports mouse axes as this frame's movement.
        /// </summary>
        public static float GetAxis(string axisName) {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
        public static bool GetMouseButton(int button) { return held.Contains("Mouse" + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains("Mouse" + button); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
    }

    public static class Application {
        /// <summary>
        /// Fixed at false here, while Unity gives true when running in the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isWebPlayer { get { return false; } }
        public static int loadedLevel { get { return Engine.loadedIndex; } }
        public static string loadedLevelName { get { return Engine.loadedName; } }

        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static void Quit() { Engine.RequestQuit(); }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 1280 by 720 here, while Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static bool lockCursor { get; set; }
        public static bool fullScreen { get; set; } = true;
    }

    public static class PlayerPrefs {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedPath;

        // The file lies where PLAYERPREFS_PATH points, else in the user's application data folder.
        static string path {
            get {
                string p = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
                if (string.IsNullOrEmpty(p))
                    p = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity-standin", "PlayerPrefs.txt");
                return p;
            }
        }

        /// <summary>
        /// Here prefs live in a tab-separated text file, read at Start and written on Save and on
        /// quit. Unity keeps them in a platform store such as the registry or a plist.
        /// </summary>
        internal static void Load() {
            values.Clear();
            loadedPath = path;
            if (!System.IO.File.Exists(loadedPath)) return;
            foreach (string line in System.IO.File.ReadAllLines(loadedPath)) {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                values[parts[0]] = parts[1] == "i" ? (object)int.Parse(parts[2], inv) : float.Parse(parts[2], inv);
            }
        }

        public static void Save() {
            var lines = new List<string>();
            foreach (var pair in values)
                lines.Add(pair.Key + "\t" + (pair.Value is int ? "i" : "f") + "\t" + Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture));
            if (loadedPath == null) loadedPath = path;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(loadedPath)));
            System.IO.File.WriteAllLines(loadedPath, lines);
        }

        public static int GetInt(string key, int defaultValue) {
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue) {
            object v;
            return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
    }

    public static class QualitySettings {
        internal const int defaultLevel = 3;
        static int level = defaultLevel;

        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }

        public static int GetQualityLevel() { return level; }

        /// <summary>
        /// Only stores the clamped index and ignores applyExpensiveChanges. Unity applies the
        /// level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, 5); }
    }

    public static class Debug {
        /// <summary>
        /// Writes to standard error, which keeps standard output for the host's replies. Unity
        /// writes to its console and log.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class Resources {
        /// <summary>
        /// Empty here, so nothing is unloaded, while Unity frees assets that are no longer
        /// referenced.
        /// </summary>
        public static void UnloadUnusedAssets() {
        }
    }
}
