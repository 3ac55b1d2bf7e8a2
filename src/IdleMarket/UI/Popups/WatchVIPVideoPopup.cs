/*
 * Offers a VIP car's reward in exchange for watching a video. RewardMoney or RewardGems chooses
 * which reward area and amount are shown, and the watch button saves, notes the server time and
 * starts the video. When the video ends, the reward is claimed for the newest VIP car unless the
 * video failed within 15 seconds. Closing without a claim sends that car out of the parking.
 * _hasWatchedVideo is reset on initialization and links the close path to the video outcome.
 */
using Zaltanix.Core.Game.Systems.Localization;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Utilities;
using zaltanix.video;
using DG.Tweening;
using Zaltanix.IdleMarket.Utils;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.VIP;
using zaltanix.coreserver.controllers;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.Assertion;
using zaltanix.ui;
using UnityEngine.SceneManagement;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class WatchVIPVideoPopup : MarketPopup
    {
        [Header("Money")]
        [SerializeField]
        private GameObject _moneyArea;

        [SerializeField]
        private TextMeshProUGUI _moneyLabel;

        [Header("Gems")]
        [SerializeField]
        private GameObject _gemsArea;

        [SerializeField]
        private TextMeshProUGUI _gemsLabel;

        [Header("Inputs")]
        [SerializeField]
        private MarketButton _watchVideoButton;

        [Inject]
        private SaveSystem _saveSystem;

        [Inject]
        protected VIPSystem VIPSystem { get; private set; }

        [Inject]
        protected VideoAdSystem VideoSystem { get; private set; }

        [Inject]
        protected UISystem UISystem { get; private set; }

        [Inject]
        protected IAssertionSystem Assert { get; private set; }

        [Inject]
        protected ServerTimeController _serverTimeController;

        private bool _hasWatchedVideo = false;
        private int _videoStartTimestamp = 0;

        protected override void InitializeInternal()
        {
            _hasWatchedVideo = false;
        }

        protected override void SubscribeToEventsInternal()
        {
            _watchVideoButton.onClick.AddListener(OnWatchVideoButtonClickedEvent);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _watchVideoButton.onClick.RemoveListener(OnWatchVideoButtonClickedEvent);
        }

        /// <summary>
        /// VIPSystem computes the money amount from the multiplier; it is only displayed here, and
        /// the claim happens in OnVideoFinished.
        /// </summary>
        public void RewardMoney(float multiplier)
        {
            _moneyArea.SetActive(true);
            _gemsArea.SetActive(false);

            var reward = VIPSystem.CalculateMoneyReward(multiplier);

            _moneyLabel.text = reward.NumToUnitStr();
        }

        public void RewardGems(int amount)
        {
            _moneyArea.SetActive(false);
            _gemsArea.SetActive(true);

            _gemsLabel.text = amount.ToString();
        }

        protected override void OnCloseButtonClickedInternal()
        {
            if (!_hasWatchedVideo)
            {
                MakeCarLeaveParking();
            }
        }

        private void MakeCarLeaveParking()
        {
            var vipCar = VIPSystem.FindCar(VIPSystem.NewestVIPCarId);
            // The assertion returns whether the car was found, so a missing car is reported and
            // nothing else happens.
            if (Assert.IsNotEqual(vipCar, null, "VIP car not found when making it leave the parking not watching video."))
            {
                vipCar.RemovePeopleInside();
                vipCar.ExitParking();
            }
        }

        private void OnWatchVideoButtonClickedEvent()
        {
            // The game is saved locally before the video starts, and the start time comes from
            // server time rather than the device clock.
            _saveSystem.LocalSave();
            _videoStartTimestamp = _serverTimeController.GetServerTimestamp();
            VideoSystem.ShowVideo(VideoAdSystem.VIP, OnVideoFinished);
        }

        private void OnVideoFinished(bool success)
        {
            // A failure counts as no view only if fewer than 15 server seconds have passed.
            // Example: a video started at 1000 that fails at 1010 gives 1015 > 1010, so no reward.
            // Failing at 1020 gives 1015 > 1020, which is false, so the reward is still claimed.
            if (!success && _videoStartTimestamp + 15 > _serverTimeController.GetServerTimestamp())
            {
                _hasWatchedVideo = false;
                UISystem.Popups.HideCurrentPopup();
                return;
            }

            // The flag stays true until the next initialization, so OnCloseButtonClickedInternal
            // leaves the car in place.
            _hasWatchedVideo = true;
            VIPSystem.ClaimCarReward(VIPSystem.NewestVIPCarId);
            UISystem.Popups.HideCurrentPopup();
        }
    }
}
