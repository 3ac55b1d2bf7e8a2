/*
 * Shows the general manager purchase menu: a price label, a progress slider, and either the buy
 * area or the obtained area, chosen from the manager level each time the menu gets focus. A buy
 * click plays a DOTween sequence that first shows the waiting popup. It then checks the gems
 * against sManagerPrice and, if there are enough, sends a premium level-up call for
 * "GENERAL_MANAGER". Success refreshes the research entry, hides the popup and redraws the market
 * and this menu. A server error hides the popup and logs the error code, and too few gems hides
 * the popup and shows a notice.
 */
using Zaltanix.IdleMarket.Calls;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Menus;
using zaltanix.coreserver.calls;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using CallLevelUpPremium = Zaltanix.IdleMarket.Calls.CallLevelUpPremium;

namespace Zaltanix.IdleMarket.UI.GeneralManager
{
	/// <summary>
	/// Buys the general manager with gems. The buy area shows until the level reaches
	/// sMaxManagerLevel, and then the obtained area replaces it.
	/// </summary>
	public class GeneralManagerMenu : MarketMenu
	{
		[Header("Parameters")]
		public string InAppSKU;

		private static int sManagerPrice = 100;
		public static int sMaxManagerLevel = 4;

		[Header("References")]
		[SerializeField] private CanvasGroup _headerArea;
		[SerializeField] private CanvasGroup _bodyArea;
		[SerializeField] private Slider _slider;

		[Header("Buy Area")]
		[SerializeField] private CanvasGroup _buyArea;
		[SerializeField] private MarketButton _buyButton;
		[SerializeField] private TextMeshProUGUI _priceLabel;
		
		[Header("Obtained Area")]
		[SerializeField] private CanvasGroup _obtainedArea;

		
		[Inject] protected MarketSystem _marketSystem { get; private set; }
		[Inject] private zaltanix.inapp.InAppSystem _inAppSystem;
		[Inject] protected zaltanix.inapp.NativeInAppSystem NativeInAppSystem { get; private set; }
		[Inject] protected zaltanix.corebase.IGameStaticModel GameStaticModel { get; private set; }
		[Inject] private MarketGameStaticModel _marketGameStaticModel;
		[Inject] protected MarketSystem MarketSystem { get; private set; }
		[Inject] private Zenject.DiContainer _container;
		
		[Inject] private PremiumResearchController _researchController;
		
		
		/// <summary>
		/// The label shows the store price when InAppSKU is found among the native in-apps, and
		/// otherwise shows the gem price. The gem check on buying always uses sManagerPrice.
		/// </summary>
		protected override void InitializeInternal()
		{
			//get price from regular source
			if (NativeInAppSystem.nativeInApps.TryGetValue(InAppSKU, out zaltanix.inapp.NativeInApp nativeInApp))
			{
				_priceLabel.text = nativeInApp.price;
			}
			else
			{
				_priceLabel.text = sManagerPrice.ToString();
			}
		}
		
		public override void GetFocus()
		{
			base.GetFocus();
			
			RefreshVisuals();
		}

		private void RefreshVisuals()
		{
			int managerLevel = MarketSystem.GetGeneralManagerLevel();
			
			if (managerLevel >= sMaxManagerLevel)
			{
				_buyArea.gameObject.SetActive(false);
				_obtainedArea.gameObject.SetActive(true);
			}
			else
			{
				_buyArea.gameObject.SetActive(true);
				_obtainedArea.gameObject.SetActive(false);
			}

			// Fills in steps of 0.2: level 0 gives 0.2, and level 4, the default maximum, gives 1.
			_slider.value = (managerLevel + 1) * 0.2f;
			
		}

		protected override Sequence HideAnimatedInternal(float duration = 0.2f)
		{
			return UIAnimations.HideMenu(_headerArea, new[] { _bodyArea }, duration);
		}

		protected override Sequence ShowAnimatedInternal(float duration = 0.2f)
		{
			return UIAnimations.ShowMenu(_headerArea, new[] { _bodyArea }, duration);
		}

		protected override void SubscribeToEventsInternal()
		{
			_buyButton.onClick.AddListener(OnBuyButtonClicked);
		}

		protected override void UnSubscribeToEventsInternal()
		{
			_buyButton.onClick.RemoveListener(OnBuyButtonClicked);
		}

		private void OnBuyButtonClicked()
		{
			// The "UI" id lets DOTween find or kill this sequence together with other UI tweens.
			// The gem check runs in a later callback, after the waiting popup has been shown.
			Sequence sequence = DOTween.Sequence().SetId("UI");

			sequence.AppendCallback(() => UiSystem.Popups.ShowWaitingServerResponsePopup());

			sequence.AppendCallback(() =>
			{
				if (_marketSystem.GetGems() >= sManagerPrice)
				{
					CallLevelUpPremium call = _container.Resolve<CallLevelUpPremium>();
					call.templateId = "GENERAL_MANAGER";
					call.time = 0;
					call.gems = sManagerPrice;
					string resourceId = _marketGameStaticModel.GetPremiumResourceId();

					call.Call(response =>
					{ 
						// Refreshes the "GENERAL_MANAGER" research entry before OnBuySuccess
						// redraws the market and reads the manager level again.
						_researchController.RefreshResearch("GENERAL_MANAGER"); 
						OnBuySuccess(); 
					}, callObject => 
					{
						UiSystem.Popups.HideCurrentPopup();
						Debug.LogError("ERROR LEVELING UP errorCode: " + callObject.errorCode);
					});
				}
				else
				{
					OnBuyFails();
				}
			});

			sequence.Play();
		}

		private void OnBuySuccess()
		{
			UiSystem.Popups.HideCurrentPopup();
			MarketSystem.RefreshMarketVisuals();
			RefreshVisuals();
		}
		
		private void OnBuyFails()
		{
			Sequence sequence = DOTween.Sequence().SetId("UI");
			
			sequence.AppendCallback(() => UiSystem.Popups.HideCurrentPopup());
			
			// Leaves 0.2 seconds between hiding the waiting popup and opening the
			// "DIAMOND_NOTENOUGH" notice.
			sequence.AppendInterval(0.2f);
			
			sequence.AppendCallback(() =>
			{
				UiSystem.Popups.ShowNoticePopup("DIAMOND_NOTENOUGH");
			});
			
			sequence.Play();
		}
	}
}
