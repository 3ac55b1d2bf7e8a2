/*
 * Offers a booster in exchange for watching a video ad. SetBoosterType must be called before the
 * popup is used: it rolls the reward amount, clears the watched flag and fills the title,
 * description and bonus text. Clicking the watch button reports the booster type and rolled amount
 * to BoostersSystem, hides the current popup, then shows the ad. Closing without watching calls
 * DismissBooster instead.
 */
using UnityEngine;
using Zaltanix.Core.Game.Managers;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Boosters;
using Zenject;
using TMPro;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Sirenix.OdinInspector;
using Zaltanix.IdleMarket.UI.Buttons;
using zaltanix.ui;

namespace Zaltanix.IdleMarket.UI.Popups
{
	public class WatchVideoForBoosterPopup : MarketPopup
	{
		[Inject] protected			zaltanix.video.VideoAdSystem	_videoSystem;
		[Inject] protected UISystem UISystem { get; private set; }
		[Inject] protected BoostersSystem BoostersSystem { get; private set; }
		[Inject] protected MarketGameStaticModel StaticModel { get; private set; }
		protected BoosterType BoosterType { get; private set; }
		
		[TabGroup("Buttons")] [SerializeField] private MarketButton			WatchVideoButton;
		[TabGroup("Labels")] [SerializeField] private TextLocalize			TitleLabel;
		[TabGroup("Labels")] [SerializeField] private TextLocalize			DescriptionLabel;
		[TabGroup("Labels")] [SerializeField] private TextMeshProUGUI		BonusDescriptionLabel;

		private int _rewardAmount;
		private bool _hasWatchedVideo;
		
		#region Events
		public void SetBoosterType(BoosterType boosterType)
		{
			// Looks up static data by the upper-cased enum name, so Shops becomes "SHOPS". Only
			// Shops and Checkouts read it.
			var boosterData = StaticModel.GetBooster(boosterType.ToString().ToUpper());
			BoosterType = boosterType;
			// The amount is rolled once here, so the displayed text and the later
			// WatchVideoForBooster call use the same number.
			_rewardAmount = BoostersSystem.CalculateRandomRewardAmount(boosterType);
			_hasWatchedVideo = false;
			string titleKey = string.Empty;
			string descriptionKey = string.Empty;
			string bonusDescription = string.Empty;
			
			// Any other booster type leaves both keys and the bonus text empty.
			switch (boosterType)
            {
				case BoosterType.Bus:
					titleKey = "BUS_BOOSTER_TITLE";
					descriptionKey = "BUS_BOOSTER_DESCRIPTION";
					// "N0" adds group separators with no decimals, so 12500 shows as "12,500"
					// under an English culture.
					bonusDescription = string.Format(Language.Get("BUS_BOOSTER_BONUS_DESCRIPTION","UI"), _rewardAmount.ToString("N0"));
					break;
				case BoosterType.Shops:
					titleKey = "SHOPS_BOOSTER_TITLE";
					descriptionKey = "SHOPS_BOOSTER_DESCRIPTION";
					// Shops and Checkouts show min_value as readable time rather than the rolled
					// amount.
					bonusDescription = string.Format(Language.Get("SHOPS_BOOSTER_BONUS_DESCRIPTION","UI"), boosterData.min_value.ToLongReadableTime());
					break;
				case BoosterType.Checkouts:
					titleKey = "CHECKOUTS_BOOSTER_TITLE";
					descriptionKey = "CHECKOUTS_BOOSTER_DESCRIPTION";
					bonusDescription = string.Format(Language.Get("CHECKOUTS_BOOSTER_BONUS_DESCRIPTION","UI"), boosterData.min_value.ToLongReadableTime());
					break;

			}

			TitleLabel.key = titleKey;
			DescriptionLabel.key = descriptionKey;
			BonusDescriptionLabel.text = bonusDescription;

			TitleLabel.Localize();
			DescriptionLabel.Localize();
		}
		#endregion

		#region Subscriptions
		protected override void SubscribeToEventsInternal()
		{
			WatchVideoButton.onClick.AddListener(OnWatchVideoButtonClicked);
		}

		protected override void UnSubscribeToEventsInternal()
        {
			WatchVideoButton.onClick.RemoveListener(OnWatchVideoButtonClicked);
		}

		protected override void OnCloseButtonClickedInternal()
		{
			// Only a popup whose video was not watched dismisses the booster.
			if(!_hasWatchedVideo)
            {
				BoostersSystem.DismissBooster(BoosterType);
			}
		}
		#endregion
		
		#region Button Actions
		private void OnWatchVideoButtonClicked()
        {
			// The flag is set first, so OnCloseButtonClickedInternal skips DismissBooster if it is
			// reached afterwards.
			_hasWatchedVideo = true;
			BoostersSystem.WatchVideoForBooster(BoosterType, _rewardAmount);
			UISystem.Popups.HideCurrentPopup();
			_videoSystem.ShowInsertVideo();
		}
		#endregion
	}
}
