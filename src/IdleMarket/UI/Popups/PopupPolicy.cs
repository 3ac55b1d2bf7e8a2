/*
 * Shows the policy consent screen. Agreeing hands control to SplashScreen.OnUserAgree, cancelling
 * activates the mPopupIsOK object, and the two link buttons activate the privacy or user-agreement
 * popup. Every listener is added once in Awake and never removed. The popup does not close itself
 * on agree; what happens next is up to the splash screen.
 */
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Utilities;
using zaltanix.video;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix;
using zaltanix.game.ui;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.SceneManagement;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Quests;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.calls.quests;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Systems.Localization;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class PopupPolicy : MarketPopup
    {
        public Button privacyPolicyButton;
        public Button userAgreementButton;
        public Button agreeButton;
        public Button cancelButton;
        public SplashScreen mSplashScreen;
        public GameObject mPopupIsOK;
        public GameObject userPopup;
        public GameObject privacyPopup;
        public void Awake()
        {
            agreeButton.onClick.AddListener(OnAgreeButtonClick);
            cancelButton.onClick.AddListener(OnCancelButtonClick);
            privacyPolicyButton.onClick.AddListener(OnPrivacyPolicyButtonClick);
            userAgreementButton.onClick.AddListener(OnUserAgreementButtonClick);
        }
        public void OnAgreeButtonClick()
        {
            mSplashScreen.OnUserAgree();
        }
        /// <summary>
        /// Cancel only opens the mPopupIsOK object; no choice is recorded here.
        /// </summary>
        public void OnCancelButtonClick()
        {
            mPopupIsOK.SetActive(true);
        }
        public void OnPrivacyPolicyButtonClick()
        {
            privacyPopup.SetActive(true);
        }
        public void OnUserAgreementButtonClick()
        {
            userPopup.SetActive(true);
        }
        
    }
}
