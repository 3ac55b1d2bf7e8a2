// Stand-in for the rest of the Unity runtime the game touches: yield instructions, attributes,
// PlayerPrefs (kept in a file under Application.persistentDataPath), Application, Resources
// (reading the game's Resources folder beside the program), components that only keep their state
// (Camera, Animator, ParticleSystem, CanvasGroup, SpriteRenderer), IMGUI recording what is drawn
// and answering the taps queued by Engine.Tap, and the editor-only helpers that do nothing here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal object waitingFor;
        internal double waitLeft;
        internal bool stopped;
        internal bool finished;
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }

        public bool isDone { get; internal set; }

        internal void Complete()
        {
            progress = 1;
            isDone = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) => this.type = type;

        public Type type { get; }
    }

    /// <summary>Lower orders are woken first when a scene is loaded.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) => this.order = order;

        public int order { get; }
    }

    /// <summary>Int, float and string settings, saved to a file at each change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _loadedFrom;

        static PlayerPrefs() => Engine.Resetting += () => _values = null;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) _values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                    }
                }
                return _values;
            }
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        private static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");

        private static void Set(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value.ToString());

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value) => Set(key, value);

    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Settable here: the host chooses where saves and settings go.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "IdleMarket");

        /// <summary>The URLs opened, in order (no browser here).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Engine.Log(LogType.Log, "#Application# OpenURL " + url);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Keeps the names of the clips it played (no sound device here).</summary>
    public class AudioSource : Behaviour
    {
        public readonly List<string> Played = new List<string>();

        public void PlayOneShot(AudioClip clip) => Played.Add(clip.name);
    }

    /// <summary>
    /// Loads from the Resources folder copied beside the program: a .prefab file is an empty
    /// GameObject asset, an image a Sprite, a sound an AudioClip, any other file a TextAsset.
    /// Assets the host adds in code (Add) come first. Each path is loaded once and shared, as in
    /// Unity.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _added = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        static Resources() => Engine.Resetting += () =>
        {
            _added.Clear();
            _loaded.Clear();
        };

        private static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>A prefab built in code: it leaves the scene and is only ever cloned.</summary>
        public static void Add(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                go.isAsset = true;
                Engine.RemoveRoot(go);
            }
            _added[path] = asset;
        }

        public static Object Load(string path)
        {
            if (_added.TryGetValue(path, out Object added)) return added;
            if (_loaded.TryGetValue(path, out Object loaded)) return loaded;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            if (file == null) return null;
            string name = Path.GetFileName(path);
            Object asset = Path.GetExtension(file) switch
            {
                ".prefab" => new GameObject(name, true),
                ".png" or ".jpg" => new Sprite { name = name },
                ".wav" or ".ogg" => new AudioClip { name = name },
                _ => new TextAsset { name = name, text = File.ReadAllText(file) },
            };
            _loaded[path] = asset;
            return asset;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;

        /// <summary>The first active, enabled camera, or null.</summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        public Ray ViewportPointToRay(Vector3 position)
        {
            float h = (float)Math.Tan(fieldOfView * Math.PI / 360);
            Vector3 direction = transform.forward + transform.right * ((position.x - 0.5f) * 2 * h) + transform.up * ((position.y - 0.5f) * 2 * h);
            return new Ray(transform.position, direction);
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void Play(string stateName, int layer, float normalizedTime)
        {
        }

        public void SetBool(string name, bool value) => _bools[name] = value;

        public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;

        public void SetTrigger(string name)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public static class StaticBatchingUtility
    {
        /// <summary>Batching is a renderer matter: nothing to do here.</summary>
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }

    /// <summary>Editor drawing: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public sealed class GUILayoutOption
    {
    }

    /// <summary>Immediate-mode GUI: each call records what it draws; Button answers a tap of its label.</summary>
    public static class GUILayout
    {
        private static void Draw(string line) => Engine.GuiLines.Add(line);

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static GUILayoutOption Height(float height) => new GUILayoutOption();

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(string style)
        {
        }

        public static void EndVertical()
        {
        }

        public static bool Button(string text)
        {
            Draw($"[{text}]");
            if (Engine.GuiClick != text) return false;
            Engine.GuiClick = null;
            return true;
        }

        public static void Label(string text) => Draw(text);

        /// <summary>Returns the text typed into it (Engine.TypeText with its control name), else the text given.</summary>
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            string name = GUI.NextControlName;
            GUI.NextControlName = null;
            if (name != null && Engine.GuiTypedName == name)
            {
                Engine.GuiTypedName = null;
                text = Engine.GuiTypedText;
            }
            Draw($"{name}: [{text}]");
            return text;
        }

        /// <summary>A tap on its label flips it.</summary>
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            if (Engine.GuiClick == text)
            {
                Engine.GuiClick = null;
                value = !value;
            }
            Draw($"[{(value ? "x" : " ")}] {text}");
            return value;
        }

        public static void Box(string text) => Draw($"|{text}|");
    }

    public static class GUI
    {
        internal static string NextControlName;

        /// <summary>Names the next control drawn, so the player can type into it by that name.</summary>
        public static void SetNextControlName(string name) => NextControlName = name;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }
}
