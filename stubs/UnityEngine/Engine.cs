// Stand-in for the Unity player loop: sends the script messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnGUI, OnDisable, OnDestroy) by reflection, runs coroutines, clones hierarchies for
// Instantiate and destroys at frame end. Not part of Unity's API: the host (example/, tests) calls
// RunFrame to run a frame, Look to describe what is on screen, Tap/TypeText for the player's
// hands, and Reset between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert, between Error and Warning, so Warning, Log and Exception
    /// carry numbers one lower here than in Unity.
    /// </summary>
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception,
    }

    public static class Time
    {
        /// <summary>
        /// Set only from the argument the host passes to RunFrame, so it is whatever step the host
        /// chooses rather than measured time as in Unity; Reset puts it back to zero.
        /// </summary>
        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    public static class Engine
    {
        private static readonly List<GameObject> _roots = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly List<MonoBehaviour> _pendingAwake = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static string _buildingScene;
        internal static readonly List<string> GuiLines = new List<string>();
        internal static string GuiClick;
        internal static string GuiTypedName;
        internal static string GuiTypedText;

        /// <summary>Everything logged, in order: "[Warning] text".</summary>
        public static readonly List<string> Logs = new List<string>();

        public static bool LogToConsole { get; set; } = true;

        /// <summary>Runs after Update and the coroutines each frame, with the frame's delta time (tweens hook here).</summary>
        public static event Action<float> FrameUpdate;

        /// <summary>Raised by Reset, so the other stand-ins clear their state too.</summary>
        public static event Action Resetting;

        internal static string SceneForNewObjects => _buildingScene ?? SceneManager.GetActiveScene().name ?? string.Empty;

        public static void Log(LogType type, string message)
        {
            string line = type == LogType.Log ? message : $"[{type}] {message}";
            Logs.Add(line);
            if (LogToConsole)
            {
                Console.Error.WriteLine(line);
            }
        }

        /// <summary>One frame: scene loads, Start, Update, coroutines, tweens, LateUpdate, OnGUI, destroys.</summary>
        public static void RunFrame(float deltaTime)
        {
            // No FixedUpdate is ever sent here, and OnGUI goes out once per frame, plus once for
            // each Tap or TypeText that reaches the IMGUI pass. Unity sends FixedUpdate on its own
            // timestep and OnGUI once per GUI event.
            Time.deltaTime = deltaTime;
            Time.frameCount++;
            SceneManager.Progress();

            foreach (MonoBehaviour mb in RunningBehaviours())
            {
                if (!mb.started && IsRunning(mb))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            SendToRunning("Update");
            AdvanceCoroutines(deltaTime);
            FrameUpdate?.Invoke(deltaTime);
            SendToRunning("LateUpdate");
            RunGui();
            DestroyPending();
        }

        /// <summary>Runs frames of the given step until the seconds have passed.</summary>
        public static void Wait(float seconds, float step = 0.1f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += step)
            {
                RunFrame(Math.Min(step, seconds - t));
            }
        }

        /// <summary>
        /// Clicks the active button of that name (the one drawn last, on top, when there are
        /// several), else an IMGUI button with that label. A handler's exception is logged, as Unity does.
        /// </summary>
        public static bool Tap(string name)
        {
            UnityEngine.UI.Button button = LiveObjects(false)
                .Where(go => go.name == name && go.activeInHierarchy)
                .Select(go => go.GetComponent<UnityEngine.UI.Button>())
                .LastOrDefault(b => b != null && b.isActiveAndEnabled && b.interactable);
            if (button != null)
            {
                try
                {
                    button.onClick.Invoke();
                }
                catch (Exception e)
                {
                    Log(LogType.Exception, $"{name}.onClick: {e}");
                }
                return true;
            }
            GuiClick = name;
            RunGui();
            bool clicked = GuiClick == null;
            GuiClick = null;
            return clicked;
        }

        /// <summary>Types into the active text label of that name, else into the IMGUI text field of that control name.</summary>
        public static bool TypeText(string name, string text)
        {
            foreach (GameObject go in LiveObjects(false))
            {
                if (go.name == name && go.components.Any(c => c.TakeText(text)))
                {
                    return true;
                }
            }
            GuiTypedName = name;
            GuiTypedText = text;
            RunGui();
            bool typed = GuiTypedName == null;
            GuiTypedName = null;
            return typed;
        }

        /// <summary>The renderer's stand-in: each active object, indented under its parent, with its texts.</summary>
        public static string Look()
        {
            var sb = new StringBuilder();
            foreach (IGrouping<string, GameObject> scene in _roots.ToList().GroupBy(r => r.sceneName))
            {
                sb.AppendLine($"[{scene.Key}]");
                foreach (GameObject root in scene)
                {
                    Describe(root, 1, sb);
                }
            }
            if (GuiLines.Count > 0)
            {
                sb.AppendLine("[IMGUI]");
                foreach (string line in GuiLines)
                {
                    sb.AppendLine("  " + line);
                }
            }
            return sb.ToString();
        }

        private static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.components)
            {
                string text = c.Describe();
                if (text != null) sb.Append("  ").Append(text);
            }
            sb.AppendLine();
            foreach (Transform child in go.transform.children.ToList())
            {
                Describe(child.gameObject, depth + 1, sb);
            }
        }

        /// <summary>The application quits: OnApplicationQuit to what runs, then every object is destroyed.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in RunningBehaviours())
            {
                Send(mb, "OnApplicationQuit");
            }
            DestroyNow(_roots.ToList());
        }

        /// <summary>Destroys every object, scene, coroutine and tween of the run; settings are read again from their file.</summary>
        public static void Reset()
        {
            foreach (GameObject root in _roots.ToList())
            {
                MarkDestroyed(root);
            }
            _roots.Clear();
            _coroutines.Clear();
            _toDestroy.Clear();
            _pendingAwake.Clear();
            _buildingScene = null;
            GuiLines.Clear();
            GuiClick = null;
            GuiTypedName = null;
            Logs.Clear();
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Resetting?.Invoke();
        }

        internal static IEnumerable<GameObject> LiveObjects(bool includeInactive)
        {
            var result = new List<GameObject>();
            foreach (GameObject root in _roots.ToList())
            {
                Collect(root, includeInactive, result);
            }
            return result;
        }

        private static void Collect(GameObject go, bool includeInactive, List<GameObject> result)
        {
            if (go.destroyed || (!includeInactive && !go.activeSelf)) return;
            result.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        internal static void AddRoot(GameObject go)
        {
            if (!go.isAsset && !_roots.Contains(go)) _roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) => _roots.Remove(go);

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.Root.sceneName = SceneManager.DontDestroyOnLoadScene;
        }

        internal static IEnumerable<GameObject> RootsOfScene(string scene) => _roots.Where(r => r.sceneName == scene).ToList();

        // ---- messages ----

        private static bool IsRunning(MonoBehaviour mb) =>
            mb.enabled && mb.awoken && mb.gameObject.IsLive && mb.gameObject.activeInHierarchy;

        private static List<MonoBehaviour> RunningBehaviours()
        {
            var result = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects(false))
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList())
                {
                    if (c is MonoBehaviour mb && mb.awoken && mb.enabled) result.Add(mb);
                }
            }
            return result;
        }

        private static void SendToRunning(string message)
        {
            foreach (MonoBehaviour mb in RunningBehaviours())
            {
                if (mb.started && IsRunning(mb)) Send(mb, message);
            }
        }

        private static void RunGui()
        {
            GuiLines.Clear();
            GUI.NextControlName = null;
            foreach (MonoBehaviour mb in RunningBehaviours())
            {
                if (IsRunning(mb)) Send(mb, "OnGUI");
            }
        }

        /// <summary>Calls the parameterless method of that name, declared at any level; an exception is logged, as Unity does.</summary>
        internal static bool Send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!_messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _messages[(type, message)] = method;
            }
            if (method == null) return false;
            try
            {
                // A message method that returns IEnumerator, such as a Start written as a
                // coroutine, is only called here, so its body never runs. Unity would start it as
                // a coroutine.
                method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Log(LogType.Exception, $"{mb.GetType().Name}.{message}: {e.InnerException}");
            }
            return true;
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
        }

        /// <summary>A behaviour added to a live object: woken now, or when the scene being built is complete.</summary>
        internal static void Created(MonoBehaviour mb)
        {
            if (_buildingScene != null)
            {
                _pendingAwake.Add(mb);
                return;
            }
            if (mb.gameObject.activeInHierarchy)
            {
                Wake(mb);
                if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
            }
        }

        internal static void BeginSceneBuild(string scene) => _buildingScene = scene;

        internal static bool IsBuildingScene => _buildingScene != null;

        /// <summary>Wakes what the scene's builder created, lowest [DefaultExecutionOrder] first.</summary>
        internal static void EndSceneBuild()
        {
            _buildingScene = null;
            List<MonoBehaviour> pending = _pendingAwake.OrderBy(ExecutionOrder).ToList();
            _pendingAwake.Clear();
            foreach (MonoBehaviour mb in pending)
            {
                if (mb.gameObject.IsLive && mb.gameObject.activeInHierarchy && !mb.awoken)
                {
                    Wake(mb);
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
                }
            }
        }

        private static int ExecutionOrder(MonoBehaviour mb) =>
            mb.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        /// <summary>Behaviours of this object and its descendants that follow its activation.</summary>
        private static List<MonoBehaviour> Subtree(GameObject go)
        {
            var result = new List<MonoBehaviour>();
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb) result.Add(mb);
            }
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.activeSelf) result.AddRange(Subtree(child.gameObject));
            }
            return result;
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (MonoBehaviour mb in Subtree(go))
            {
                if (active)
                {
                    if (!mb.awoken && _buildingScene != null) continue;
                    Wake(mb);
                    if (mb.enabled) Send(mb, "OnEnable");
                }
                else if (mb.awoken)
                {
                    StopCoroutines(mb);
                    if (mb.enabled) Send(mb, "OnDisable");
                }
            }
        }

        internal static void HierarchyChanged(GameObject go, bool wasLive, bool wasActive)
        {
            bool was = wasLive && wasActive;
            bool now = go.IsLive && go.activeInHierarchy;
            if (was != now) ActivationChanged(go, now);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Log(LogType.Error, $"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines)
            {
                if (co.owner == owner) co.stopped = true;
            }
        }

        private static void Step(Coroutine co)
        {
            co.waitingFor = null;
            co.waitLeft = 0;
            while (co.stack.Count > 0 && !co.stopped)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Log(LogType.Exception, $"{co.owner.GetType().Name} coroutine: {e}");
                    co.stack.Clear();
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        co.waitLeft = wait.seconds;
                        return;
                    // Any other yielded value, null or WaitForEndOfFrame alike, resumes on the
                    // next frame's coroutine pass after Update. Unity resumes WaitForEndOfFrame at
                    // the end of the same frame.
                    default:
                        co.waitingFor = top.Current;
                        return;
                }
            }
            co.finished = true;
        }

        private static void AdvanceCoroutines(float deltaTime)
        {
            foreach (Coroutine co in _coroutines.ToList())
            {
                if (co.stopped || co.finished || co.owner.gameObject.destroyed)
                {
                    _coroutines.Remove(co);
                    continue;
                }
                if (co.waitLeft > 0)
                {
                    co.waitLeft -= deltaTime;
                    if (co.waitLeft > 1e-5) continue;
                }
                if (co.waitingFor is Coroutine other && !other.finished && !other.stopped) continue;
                if (co.waitingFor is AsyncOperation op && !op.isDone) continue;
                Step(co);
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj != null && !_toDestroy.Contains(obj)) _toDestroy.Add(obj);
        }

        internal static void DestroyNow(IEnumerable<GameObject> objects)
        {
            foreach (GameObject go in objects) Destroy(go);
            DestroyPending();
        }

        private static void DestroyPending()
        {
            foreach (Object obj in _toDestroy.ToList())
            {
                if (obj is GameObject go && !go.destroyed)
                {
                    if (go.IsLive && go.activeInHierarchy) ActivationChanged(go, false);
                    foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
                    {
                        if (mb.awoken) Send(mb, "OnDestroy");
                    }
                    if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                    MarkDestroyed(go);
                }
                else if (obj is MonoBehaviour mb && mb.gameObject.components.Contains(mb))
                {
                    StopCoroutines(mb);
                    if (IsRunning(mb)) Send(mb, "OnDisable");
                    if (mb.awoken) Send(mb, "OnDestroy");
                    mb.gameObject.components.Remove(mb);
                }
                else if (obj is Component c && c is not Transform)
                {
                    c.gameObject.components.Remove(c);
                }
            }
            _toDestroy.Clear();
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            _roots.Remove(go);
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneObjects(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }

            clone.transform._parent = parent;
            if (parent != null)
            {
                parent.children.Add(clone.transform);
                if (worldPositionStays) clone.transform.position = source.transform.position;
            }
            clone.isAsset = false;
            clone.sceneName = SceneForNewObjects;
            if (parent == null) AddRoot(clone);

            foreach (MonoBehaviour mb in clone.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (clone.IsLive) Created(mb);
            }
            return map[original];
        }

        private static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true);
            go.SetActive(source.activeSelf);
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component copy;
                if (c is Transform)
                {
                    copy = c is RectTransform ? go.AddComponent<RectTransform>() : go.transform;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType());
                    copy.gameObject = go;
                    go.components.Add(copy);
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneObjects(child.gameObject, map);
                childCopy.isAsset = false;
                childCopy.transform._parent = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        /// <summary>
        /// Copies what Unity would serialize: for scripts their public and [SerializeField] fields,
        /// for engine components their plain values and object references. References into the
        /// cloned hierarchy point at the copies.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) && from is MonoBehaviour) continue;
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    // For scripts, every public field is copied whatever its type. Values that are
                    // neither objects, arrays nor generic lists, such as a Dictionary, a delegate
                    // or a plain class instance, end up shared by reference between original and
                    // clone. Unity deep-copies serializable class instances and leaves
                    // unserializable fields at the values the new instance starts with.
                    bool copy = engineType
                        ? f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType)
                        : f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (!copy) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            if (from is Behaviour b) ((Behaviour)to).SetEnabledSilently(b.enabled);
            if (from is UnityEngine.UI.Button button) ((UnityEngine.UI.Button)to).onClick.CopyPersistent(button.onClick, target => Remap(target, map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
                default:
                    return value;
            }
        }
    }
}
