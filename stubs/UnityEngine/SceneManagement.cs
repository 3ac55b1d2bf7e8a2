// Stand-in for UnityEngine.SceneManagement: scenes are builders the host registers in build order
// (what a Unity scene file would hold); loading runs the builder, unloading destroys its objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        internal Scene(string name) => this.name = name;

        public string name { get; }

        public bool isLoaded => SceneManager.IsLoaded(name);

        public GameObject[] GetRootGameObjects() => Engine.RootsOfScene(name).ToArray();
    }

    public static class SceneManager
    {
        internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";
        private static readonly List<(string name, Action build)> _scenes = new List<(string, Action)>();
        private static readonly List<string> _loaded = new List<string>();
        private static readonly List<(AsyncOperation op, Action done)> _pending = new List<(AsyncOperation, Action)>();
        private static string _active;

        static SceneManager() => Engine.Resetting += () =>
        {
            _scenes.Clear();
            _loaded.Clear();
            _pending.Clear();
            _active = null;
        };

        /// <summary>The host's build list: the scene's index is its place in the order of registration.</summary>
        public static void Register(string name, Action build) => _scenes.Add((name, build));

        internal static int BuildIndexOf(string name) => _scenes.FindIndex(s => s.name == name);

        internal static bool IsLoaded(string name) => _loaded.Contains(name);

        public static Scene GetActiveScene() => new Scene(_active);

        public static Scene GetSceneByName(string name) => new Scene(name);

        public static bool SetActiveScene(Scene scene)
        {
            if (!_loaded.Contains(scene.name)) return false;
            _active = scene.name;
            return true;
        }

        /// <summary>
        /// The scene is built at once, inside this call, while Unity's LoadScene applies the load
        /// on the next frame.
        /// </summary>
        public static void LoadScene(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Load(_scenes[buildIndex].name, mode);

        public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            buildIndex >= 0 && buildIndex < _scenes.Count ? LoadSceneAsync(_scenes[buildIndex].name, mode) : Missing(buildIndex.ToString());

        /// <summary>Takes about a second of frames; the scene is built on the frame it completes.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (BuildIndexOf(sceneName) < 0) return Missing(sceneName);
            var op = new AsyncOperation();
            _pending.Add((op, () => Load(sceneName, mode)));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!_loaded.Contains(sceneName)) return Missing(sceneName);
            var op = new AsyncOperation();
            _pending.Add((op, () => Unload(sceneName)));
            return op;
        }

        private static AsyncOperation Missing(string scene)
        {
            Engine.Log(LogType.Error, $"Scene '{scene}' couldn't be loaded because it has not been added to the build settings");
            return null;
        }

        internal static void Progress()
        {
            foreach ((AsyncOperation op, Action done) in _pending.ToList())
            {
                // Progress grows by each frame's deltaTime, capped at 0.9, so the scene is built
                // after about 0.9 seconds of frame time, whatever its size; Unity's progress
                // follows the actual loading work.
                op.progress = Math.Min(op.progress + Time.deltaTime, 0.9f);
                if (op.progress < 0.9f) continue;
                if (op.isDone || !_pending.Remove((op, done))) continue;
                done();
                op.Complete();
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (string scene in _loaded.ToList()) Unload(scene);
            }
            _loaded.Add(name);
            _active ??= name;
            if (mode == LoadSceneMode.Single) _active = name;
            Engine.BeginSceneBuild(name);
            try
            {
                _scenes[BuildIndexOf(name)].build();
            }
            finally
            {
                Engine.EndSceneBuild();
            }
        }

        private static void Unload(string name)
        {
            Engine.DestroyNow(Engine.RootsOfScene(name));
            _loaded.Remove(name);
            if (_active == name) _active = _loaded.FirstOrDefault();
        }
    }
}
