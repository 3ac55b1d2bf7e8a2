using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace zaltanix.kernel
{
    [Serializable]
    public class SceneModel
    {
        public int id;
        public string sceneName;
        public string sceneControllerName;

        [NonSerialized]
        public float loadProgress;
    }

    [Serializable]
    public class KernelSettings
    {
        public int initialSceneId;
        public List<SceneModel> scenes = new List<SceneModel>();

        public SceneModel GetSceneById(int id)
        {
            return scenes.Find(s => s.id == id);
        }
    }

    /// <summary>
    /// Knows the scenes and which one the player is in; EnterScene loads a scene beside the
    /// current ones, reporting its progress, then makes it the current scene and tells the loading
    /// screen that was shown for it.
    /// </summary>
    public class Kernel : MonoBehaviour
    {
        public KernelSettings settings = new KernelSettings();

        private bool _loadingScreenShown;
        private SceneModel _loading;

        public SceneModel currentScene { get; private set; }

        private void Awake()
        {
            currentScene = settings.GetSceneById(settings.initialSceneId);
        }

        public void MarksLoadingScreenAsShown()
        {
            _loadingScreenShown = true;
        }

        /// <summary>Entering the scene being loaded, or the current one, again does nothing.</summary>
        public void EnterScene(SceneModel scene, zaltanix.loader.LoadingScreen loadingScreen)
        {
            if (scene == null || scene == _loading || scene == currentScene)
            {
                return;
            }
            StartCoroutine(Enter(scene, loadingScreen));
        }

        private IEnumerator Enter(SceneModel scene, zaltanix.loader.LoadingScreen loadingScreen)
        {
            _loading = scene;
            scene.loadProgress = 0;
            AsyncOperation load = SceneManager.LoadSceneAsync(scene.sceneName, LoadSceneMode.Additive);
            while (!load.isDone)
            {
                scene.loadProgress = load.progress;
                yield return null;
            }
            scene.loadProgress = 1;
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene.sceneName));
            currentScene = scene;
            _loading = null;
            Debug.Log($"#Kernel# Entered scene {scene.sceneName}");

            if (_loadingScreenShown && loadingScreen != null)
            {
                _loadingScreenShown = false;
                loadingScreen.OnOutAnimationStart();
            }
        }
    }
}

namespace zaltanix.loader
{
    /// <summary>
    /// A screen shown while the kernel loads a scene: SetProgress stores the progress and redraws
    /// it; when the scene is in, the out animation runs and ends with OnOutAnimationFinish.
    /// </summary>
    public abstract class LoadingScreen : MonoBehaviour
    {
        [Inject]
        protected zaltanix.kernel.Kernel _kernel;

        protected float progress;

        public virtual void OnInAnimationStart()
        {
        }

        /// <summary>The out animation is the renderer's part; its end event fires at once here.</summary>
        public virtual void OnOutAnimationStart()
        {
            SendMessage("OnOutAnimationFinish", SendMessageOptions.DontRequireReceiver);
        }

        protected abstract void RefreshProgressUI();

        protected void SetProgress(float value)
        {
            progress = value;
            RefreshProgressUI();
        }
    }
}
