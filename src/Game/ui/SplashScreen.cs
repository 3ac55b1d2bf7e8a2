/*
 * Runs the splash screen. It shows the version and load progress, reports problems in an error
 * popup, and gates entry to the scene with id 1 behind a policy popup and, on the "twottcommon"
 * channel only, an FCM popup. Two PlayerPrefs flags remember the answers: "display" for the policy
 * and "IDENTIFICATION" for the FCM popup. Example on a fresh install on that channel: both flags
 * are 0, so Awake does not enter the scene. OnUserAgree sets "display", finds the FCM popup still
 * pending and shows it, and OnPrivacySuc then sets "IDENTIFICATION" and enters the scene. On later
 * launches both flags are 1, and Awake enters at once.
 */
using System;
using Zaltanix.Authentication.Installers;
using Zaltanix.IdleMarket.Game.Services;
using Zaltanix.IdleMarket.Model;
using zaltanix.core;
using zaltanix.core.languageSystem;
using zaltanix.corebase;
using zaltanix.corebase.controllers;
using zaltanix.corebase.devcommand;
using zaltanix.corebase.user;
using zaltanix.corebase.services;
using zaltanix.kernel;
using zaltanix.loader;
using zaltanix.storemanager.scriptable;
using zaltanix.storemanager.server.store;
using zaltanix.storemanager.storeservice;
using zaltanix.twilightIdle.installer;
using DoozyUI;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;
using zaltanix.video;

namespace zaltanix.game.ui
{
    public class SplashScreen : LoadingScreen
    {
        public Slider progressBar;
        public GameObject popupError;
        public TextMeshProUGUI popupErrorText;


        public GameObject popupPolicy;
        public GameObject fcmPopup;

        public TextMeshProUGUI downloadingText;

        public GameObject UI;
        public CanvasGroup canvasGroup;

        [SerializeField]
        TextMeshProUGUI _versionLabel;

        [Inject]
        protected VideoAdSystem _videoSystem;

        zaltanix.corebase.GameSettings _gameSettings;
        MarketGameStaticModel _staticModel;
        SceneModel _sceneModel;

        public GameObject age;

        /// <summary>
        /// Read from the video ad system during injection; while it is still null, IsShowFCM
        /// returns false.
        /// </summary>
        string _channel;

        /// <summary>
        /// True until OnUserAgree stores the player's agreement under "display".
        /// </summary>
        public bool IsShowPrivacy()
        {
            return PlayerPrefs.GetInt("display", 0) == 0;
        }

        /// <summary>
        /// True only when the channel is "twottcommon" and "IDENTIFICATION" is still 0; on any
        /// other channel the FCM popup is never required.
        /// </summary>
        public bool IsShowFCM()
        {
            if(_channel != "twottcommon")
            {
                return false;
            }

            if(PlayerPrefs.GetInt("IDENTIFICATION", 0) == 0
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Besides storing the models, reads the channel and, when no popup is pending, prepares
        /// the scene model early through OnInAnimationStart; Awake and the popup handlers call it
        /// again later.
        /// </summary>
        [Inject]
        void OnInject(MarketGameStaticModel staticModel, corebase.GameSettings gameSettings)
        {
            _staticModel = staticModel;
            _gameSettings = gameSettings;

            _channel = _videoSystem.GetChannel();

            if (!IsShowPrivacy() && !IsShowFCM())
                OnInAnimationStart();
        }

        /// <summary>
        /// Uses _videoSystem and _gameSettings, which are both set by injection, so it relies on
        /// Zenject injecting before Awake.
        /// </summary>
        public void Awake()
        {
            // Awake enters the scene at once only when neither popup is still to be answered;
            // otherwise OnUserAgree or OnPrivacySuc enters it.
            _videoSystem.requestPermission();

            OnInAnimationStart();
            RefreshUserInfo();

            if (!IsShowPrivacy() && !IsShowFCM())
            {
                _kernel.MarksLoadingScreenAsShown();

                _kernel.EnterScene(_sceneModel, this);
            }

        }

        /// <summary>
        /// Re-checks both flags, so it does nothing while either popup is pending.
        /// </summary>
        public void OnEnterButtonClick()
        {
            if (!IsShowPrivacy() && !IsShowFCM())
            {
                _kernel.MarksLoadingScreenAsShown();
                _kernel.EnterScene(_sceneModel, this);
            }
        }

        /// <summary>
        /// Each call fetches the scene with id 1 into _sceneModel, which Update then polls, and
        /// hides the error popup, so an error shown earlier is cleared.
        /// </summary>
        public override void OnInAnimationStart()
        {
            base.OnInAnimationStart();

            _sceneModel = _kernel.settings.GetSceneById(1);
            popupError.SetActive(false);


        }

        public void RefreshUserInfo()
        {
            _versionLabel.text = "v" + _gameSettings.APP_VERSION;
        }


        public void OnOutAnimationFinish()
        {
            // Asynchronously unloads, by name, the scene that the kernel settings list as initial.
            SceneManager.UnloadSceneAsync(_kernel.settings.GetSceneById(_kernel.settings.initialSceneId).sceneName);
        }

        public void OnUserAgree()
        {
            // Stored under "display", which IsShowPrivacy reads on later launches.
            PlayerPrefs.SetInt("display", 1);

            // While the FCM popup is still due, shows it and stops here: the policy popup stays
            // active, the scene is not entered and SendUserAgree is not called on this path.
            if ( IsShowFCM())
            {
                fcmPopup.SetActive(true);
                return;
            }

            popupPolicy.SetActive(false);

            OnInAnimationStart();

            _kernel.MarksLoadingScreenAsShown();

            _kernel.EnterScene(_sceneModel, this);

            _videoSystem.SendUserAgree();

        }

        /// <summary>
        /// Does not check the "display" flag; it sets "IDENTIFICATION" and enters the scene
        /// unconditionally.
        /// </summary>
        public void OnPrivacySuc()
        {
            PlayerPrefs.SetInt("IDENTIFICATION", 1);

            OnInAnimationStart();

            _kernel.MarksLoadingScreenAsShown();

            _kernel.EnterScene(_sceneModel, this);

        }

        /// <summary>
        /// Copies the base class's progress value into the slider and writes a log line on each
        /// call.
        /// </summary>
        protected override void RefreshProgressUI()
        {
            global::Debug.Log("RefreshProgressUI");
            progressBar.value = progress;
        }

        void Update()
        {
            // Reports load progress every frame, but only once OnInAnimationStart has set the
            // scene model.
            if (_sceneModel != null) SetProgress(_sceneModel.loadProgress);
        }

        /// <summary>
        /// Same effect as ShowError: shows the error popup with the given text.
        /// </summary>
        public void Unlock(string text)
        {
            popupError.SetActive(true);
            popupErrorText.text = text;
        }

        public void ShowError(string text)
        {
            popupError.SetActive(true);
            popupErrorText.text = text;
        }
    
        /// <summary>
        /// Agebtn shows the age panel and Yesbtn hides it; neither one changes a stored flag.
        /// </summary>
        public void Agebtn()
        {
            age.SetActive(true);
        }

        public void Yesbtn()
        {
            age.SetActive(false);
        }
    }
}
