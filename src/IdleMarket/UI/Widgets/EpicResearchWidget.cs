/*
 * Shows one premium research card (level, progress bar, localized title and description, icon and
 * price) and buys its next level with the premium resource through a server call. SetResearch must
 * run first: it reads the player's research record for the id, if one exists, and resolves the
 * static template from that record's templateId or from the id itself. RefreshVisuals then picks
 * one of three states (not owned, maxed, in progress), sets the matching objects and colors, and
 * calls RefreshData to fill text, slider and price. On a successful upgrade the controller and
 * this widget re-read their models, the registered callback runs, particles play, and statistics
 * and an analytics event are recorded.
 */
using System;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Core.UI.Services;
using Zaltanix.IdleMarket.Calls;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Model.Buildings;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Statistics;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.UI.Shop;
using Zaltanix.IdleMarket.UI.Utils;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.VipPass;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inapp;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.data;
using zaltanix.corebase;
using zaltanix.inapp;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets

{
    public class EpicResearchWidget : MonoBehaviour
    {
        [Inject] private IColorLibrary       _colorLibrary;
        [Inject] private IAssetProvider      _assetProvider;
        [Inject] private MarketGameStaticModel _marketGameStaticModel;
        /// <summary>
        /// The "localplayer" binding id selects the local player's dynamic model, whose
        /// premiumResearches dictionary is looked up by the id given to SetResearch.
        /// </summary>
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _marketGameDynamicModel;
        [Inject] private DiContainer _container;
        [Inject] private InAppSystem _inAppSystem;    
        [Inject] private ServerTimeController _serverTimeController;
        [Inject] private IAnalyticsProvider _analyticsProvider;
        [Inject] private PremiumResearchController _researchController;
        [Inject] private MarketSystem _marketSystem;
        [Inject] private NativeInAppSystem _nativeInAppSystem;
        [Inject] private UISystem _uiSystem;

        [SerializeField] private TextMeshProUGUI _levelLabel;
        [SerializeField] private Image           _levelBackground;
        [SerializeField] private TextMeshProUGUI _levelValueLabel;
        [SerializeField] private TextMeshProUGUI _progressLabel;
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _descLabel;
        [SerializeField] private Image           _icon;
        [SerializeField] private Slider          _slider;
        [SerializeField] private ParticleSystem  _sliderParticle;
        [SerializeField] private ParticleSystem  _completedParticle;
        [SerializeField] private ButtonPriceReactive _priceReactive;
        [SerializeField] private MarketButton _upgradeButton;
        [SerializeField] private TextMeshProUGUI _priceTitleLabel;
        [SerializeField] private TextMeshProUGUI _priceValueLabel;
        [SerializeField] private GameObject      _inGameInfo;
        [SerializeField] private GameObject      _inAppInfo;        
        [SerializeField] private TextMeshProUGUI _priceValueInAppLabel;
        [SerializeField] private GameObject      _completedObject;
        [SerializeField] private GameObject      _inProgressObject;

        /// <summary>
        /// Holds the id last passed to SetResearch, which can differ from _staticModel.id when a
        /// player record points to another template; statistics are keyed by this value.
        /// </summary>
        public string researchID = "";

        /// <summary>
        /// Null until SetResearch resolves a template; every public method does nothing while it is
        /// null.
        /// </summary>
        private PremiumResearchStaticModel  _staticModel;
        /// <summary>
        /// Null means the player has no record for this research and is treated as level 0; it is
        /// assigned only in SetResearch when the id is found.
        /// </summary>
        private PremiumResearchDynamicModel _dynamicModel;
        /// <summary>
        /// Invoked directly by the upgrade success handler, so SetPurchaseCallback must be called
        /// before an upgrade can succeed.
        /// </summary>
        private Action _onPurchaseCompleted;

        
        public void SetPurchaseCallback(Action callback)
        {
            _onPurchaseCompleted = callback;
        }
        /// <summary>
        /// If the player owns a record under this id, the template comes from the record's
        /// templateId; otherwise the id itself is used as the template id.
        /// </summary>
        public void SetResearch(string id)
        {
            researchID = id;
            if (_marketGameDynamicModel.premiumResearches.ContainsKey(id))
            {
                _dynamicModel = _marketGameDynamicModel.premiumResearches[id];
                SetStaticModel(_dynamicModel.templateId);
            }
            else
            {
                SetStaticModel(id);
            }
        }

        /// <summary>
        /// Re-runs SetResearch with the template id, so a player record that exists only after the
        /// first purchase is picked up.
        /// </summary>
        public void RefreshModels()
        {
            if (_staticModel != null)
            {
                SetResearch(_staticModel.id);
            }
        }

        public void RefreshVisuals()
        {
            if (_staticModel != null)
            {
                // "none" marks a research not tied to a shop; otherwise the card is hidden while
                // that shop is not built, though its contents are still refreshed below.
                if (_staticModel.shop != "none")
                {
                    gameObject.SetActive(_marketSystem.IsShopBuilt(_staticModel.shop));
                }
                // Example with max_level 5: no record gives grey "not purchased", level 5 gives
                // the completed look, level 3 gives gold "in progress".
                if (_dynamicModel == null)
                {
                    SetColorsAsNotPurchased();
                    SetAsInProgress();
                }else if (_dynamicModel.level >= _staticModel.max_level)
                {
                    SetAsCompleted();
                    SetColorsAsCompleted();
                }
                else
                {
                    SetAsInProgress();
                    SetColorsAsPurchased();
                }
                RefreshData();
            }
        }
            
        public void OnUpgradeButtonClick()
        {
            if (_staticModel != null)
            {
                Debug.Log("TRYING TO BUY id = " + _staticModel.id);
                BuyInGame();
            }
        }

        /// <summary>
        /// Takes the level from the record (0 when there is none), sends CallLevelUpPremium for the
        /// template with the server time and gem price, and does nothing once the level equals
        /// max_level.
        /// </summary>
        private void BuyInGame()
        {
            if (_staticModel != null)
            {
                var level = _dynamicModel != null ? _dynamicModel.level : 0;
                var call = _container.Resolve<CallLevelUpPremium>();
                call.templateId = _staticModel.id;
                call.time = _serverTimeController.Time;
                if (level != _staticModel.max_level)
                {
                    // Price row 0 is indexed by the current level, so going from level 2 to 3
                    // costs prices[0][2]; the cast to int drops any fraction.
                    var resourceAmount = (int)_staticModel.prices[0][level];
                    call.gems = resourceAmount;
                    // Used only to tag the analytics event sent after success.
                    var resourceId = _marketGameStaticModel.GetPremiumResourceId();
                    // Shown before the call; both callbacks hide it again.
                    _uiSystem.Popups.ShowWaitingServerResponsePopup();  
                    call.Call(a =>
                    {
                        _uiSystem.Popups.HideCurrentPopup();
                        _researchController.RefreshResearch(_staticModel.id);
                        // Re-reads the dynamic record so the level checks and statistics below see
                        // the new level.
                        SetResearch(_staticModel.id);
                        _onPurchaseCompleted();
                        _sliderParticle.Play();
                        // The completed effect plays only when this purchase reaches max_level.
                        if (_dynamicModel.level ==_staticModel.max_level)
                            _completedParticle.Play();                        
                        _marketSystem.AddToStatistic(researchID,_dynamicModel.level);
                        // The spent gem amount is reported as a resource transaction tagged
                        // "EPIC_CARDS" and the research template id.
                        _analyticsProvider.SendEvent(new ResourceEvent(ResourceEvent.EType.ResourceTransaction,"EPIC_CARDS",_staticModel.id,
                        resourceAmount, resourceId));
                    }, callObject =>
                    {
                        // On failure only the waiting popup is closed and the error code logged;
                        // nothing is shown to the player here.
                        _uiSystem.Popups.HideCurrentPopup();
                        Debug.LogError("ERROR LEVELING UP errorCode: " + callObject.errorCode);
                    });
                }
            }
        }
        
        /// <summary>
        /// Shows the waiting popup, resolves the in-app asset named by the template's in_app field
        /// and starts a purchase tagged "EPIC_CARDS", finishing in OnInAppPurchaseFinished.
        /// </summary>
        private void BuyInApp()
        {
            if (_staticModel != null)
            {
                _uiSystem.Popups.ShowWaitingServerResponsePopup();
                var inAsset = _marketGameStaticModel.GetInApp(_staticModel.in_app);
                _inAppSystem.Purchase(inAsset, "EPIC_CARDS", OnInAppPurchaseFinished);
            }
        }

        /// <summary>
        /// The waiting popup is hidden for every result; results other than OK and
        /// ERROR_IN_APP_PURCHASING cause nothing further.
        /// </summary>
        private void OnInAppPurchaseFinished(CallInApp call)
        {
            _uiSystem.Popups.HideCurrentPopup();
            switch (call.result)
            {
                case (int) CallInApp.CallResults.ERROR_IN_APP_PURCHASING:
                    OnPurchaseError();
                    break;
                case (int) CallInApp.CallResults.OK:
                    OnPurchaseSuccess();
                    break;
                default:
                    break;
            }
        }
        
        private void OnPurchaseSuccess()
        {
            _uiSystem.Popups.HideCurrentPopup();
            RefreshModels();
            RefreshVisuals();
            _researchController.RefreshResearch(_staticModel.id);
        }

        /// <summary>
        /// Runs on a DOTween sequence with the "UI" id: after 0.1 s the current popup is hidden,
        /// and 0.1 s later the error popup is shown, about 0.2 s in total.
        /// </summary>
        private void OnPurchaseError()
        {
            var seq = DOTween.Sequence();
            seq.SetId("UI");
            seq.AppendInterval(0.1f);
            seq.AppendCallback(() =>
            {
                _uiSystem.Popups.HideCurrentPopup();
            });
            seq.AppendInterval(0.1f);
            seq.AppendCallback(() =>
            {
                _uiSystem.Popups.ShowErrorPopup();
            });
            seq.Play();
        }
        
        private void SetStaticModel(string templateID)
        {
            _staticModel = _marketGameStaticModel.GetResearch(templateID);
            // A missing template leaves _staticModel null, which makes the widget inert until a
            // valid id is set.
            if (_staticModel == null)
            {
                Debug.LogError("Static research doesn't exist: " + templateID);
            }
        }
        
        private void RefreshData()
        {
            if (_staticModel != null)
            {
                if (_dynamicModel == null)
                {
                    _slider.value = 0;
                    _progressLabel.text = "";
                    _levelValueLabel.text = "0";
                }
                else
                {
                    // Fraction of max level reached, for example level 3 of max_level 5 gives 0.6.
                    _slider.value = (float)_dynamicModel.level / (float)_staticModel.max_level;
                    _progressLabel.text = GetProgressValue();
                    _levelValueLabel.text = _dynamicModel.level.ToString();
                }
                SetPrice();
                RefreshButtonColors();
                // The title key is the uppercased template id in the "RESEARCHES" table; the
                // description key is the research type plus "_DESC".
                var id = _staticModel.id.ToUpper();
                _titleLabel.text = Language.Get(id,"RESEARCHES");
                var descId = _staticModel.type + "_DESC";
                var desc = Language.Get(descId, "RESEARCHES");
                var shopName = "";
                if (_staticModel.shop != "none")
                {
                    shopName = Language.Get(_staticModel.shop,"SHOPS").ToLower();
                } 
                // The description format gets the per-level bonus as {0} and the lowercased shop
                // name, or an empty string for "none", as {1}.
                _descLabel.text = string.Format(desc,GetDescriptionValue(),shopName);
                _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(_staticModel.icon);
                
            }
        }

        /// <summary>
        /// Always shows the in-game price panel and hides the in-app one.
        /// </summary>
        private void SetPrice()
        {
            if (_staticModel != null)
            {
                _inGameInfo.SetActive(true);
                _inAppInfo.SetActive(false);
                SetInGamePrice();
            }
        }

        /// <summary>
        /// With no record the first price is shown; otherwise the level is clamped to the last
        /// index, so with 5 prices a maxed level 5 shows prices[0][4] rather than reading past the
        /// end.
        /// </summary>
        private void SetInGamePrice()
        {
            if (_dynamicModel == null)
            {
                _priceReactive.requiredPrice = _staticModel.prices[0][0];
            }
            else
            {
                var level = Mathf.Clamp(_dynamicModel.level,0,_staticModel.prices[0].Length-1);
                _priceReactive.requiredPrice = _staticModel.prices[0][level];
            }
            
        }

        /// <summary>
        /// Uses the store's price string when the native entry has a nonzero price, and the
        /// localized "free" text when the price is zero or the in-app id has no native entry.
        /// </summary>
        private void SetInAppPrice()
        {
            string priceText;
            NativeInApp nativeInApp = null;
            if (_nativeInAppSystem.nativeInApps.TryGetValue(_staticModel.in_app, out nativeInApp))        
            {
                priceText = nativeInApp.priceValue != 0 
                    ? nativeInApp.price 
                    : Language.Get("UI_SHOP_FREE", "UI");
            }
            else
            {
                var inAsset = _marketGameStaticModel.GetInApp(_staticModel.in_app);
                priceText = Language.Get("UI_SHOP_FREE", "UI");
            }
            
            _priceValueInAppLabel.text = priceText;
        }

        private void SetAsCompleted()
        {
            _completedObject.SetActive(true);
            _inProgressObject.SetActive(false);
        }

        private void SetAsInProgress()
        {
            _completedObject.SetActive(false);
            _inProgressObject.SetActive(true);
        }
        /// <summary>
        /// Not-owned look: grey labels on a black gradient.
        /// </summary>
        private void SetColorsAsNotPurchased()
        {
            var grey = _colorLibrary.GetAssociatedColor("researchGreyLabel");
            _levelLabel.color = grey;
            _levelValueLabel.color = grey;
            _titleLabel.color = grey;
            _levelBackground.sprite = _assetProvider.ProvideResourceByName<Sprite>("tab_gradient_black");
            _progressLabel.color = grey;
            _titleLabel.color = grey;
            _descLabel.color = grey;
            _levelValueLabel.color = grey;
        }
        
        /// <summary>
        /// Owned look: gold level, progress and title, grey description, brown level value, gold
        /// gradient.
        /// </summary>
        private void SetColorsAsPurchased()
        {
            var gold = _colorLibrary.GetAssociatedColor("researchGoldLabel");
            var grey = _colorLibrary.GetAssociatedColor("researchGreyLabel");
            _levelLabel.color = gold;
            _levelBackground.sprite = _assetProvider.ProvideResourceByName<Sprite>("tab_gradient_gold");
            var brown = _colorLibrary.GetAssociatedColor("researchBrownLabel");
            _progressLabel.color = gold;
            _titleLabel.color = gold;
            _descLabel.color = grey;
            _levelValueLabel.color = brown;
        }

        private void RefreshButtonColors()
        {
            var lightBrown = _colorLibrary.GetAssociatedColor("researchLightBrownLabel");
            var brown = _colorLibrary.GetAssociatedColor("researchBrownLabel");
            if (!_priceReactive.interactable)
            {
                _priceTitleLabel.color = Color.white;
                _priceValueLabel.color = Color.white;
            }
            else
            {
                _priceTitleLabel.color = Color.white;
                _priceValueLabel.color = Color.white;
            }
        }
        
        /// <summary>
        /// Maxed look: gold level label and gradient, brown for all other labels.
        /// </summary>
        private void SetColorsAsCompleted()
        {
            var gold = _colorLibrary.GetAssociatedColor("researchGoldLabel");
            var grey = _colorLibrary.GetAssociatedColor("researchGreyLabel");
            _levelLabel.color = gold;
            _levelBackground.sprite = _assetProvider.ProvideResourceByName<Sprite>("tab_gradient_gold");
            var brown = _colorLibrary.GetAssociatedColor("researchBrownLabel");
            _progressLabel.color = brown;
            _titleLabel.color = brown;
            _descLabel.color = brown;
            _levelValueLabel.color = brown;
        }
        
        /// <summary>
        /// Per-level bonus for the description: MAX_VIDEO_POWER_UP is stored in seconds and shown
        /// as whole minutes (300 gives "5", 90 gives "1"); multiplier types are shown as a
        /// percentage (0.25 gives "25").
        /// </summary>
        private string GetDescriptionValue()
        {
            switch (_staticModel.type)
            {
                case PremiumResearchStaticModel.eResearchType.MAX_VIDEO_POWER_UP:
                    return (Mathf.Floor(_staticModel.bonus_per_level / 60f)).ToString();
                case PremiumResearchStaticModel.eResearchType.CLIENTS_SPEED:
                case PremiumResearchStaticModel.eResearchType.SHOP_SPEED_MULT:
                case PremiumResearchStaticModel.eResearchType.CASHIER_SPEED_MULT:
                case PremiumResearchStaticModel.eResearchType.FAMILY_MULT:
                case PremiumResearchStaticModel.eResearchType.SALARY_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.CASHIER_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.EVOLUTION_MULT:
                case PremiumResearchStaticModel.eResearchType.SHOP_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.VIP_REWARD_BONUS_MULT:
                case PremiumResearchStaticModel.eResearchType.GENERAL_MANAGER:
                case PremiumResearchStaticModel.eResearchType.QUALITY_SEAL:
                case PremiumResearchStaticModel.eResearchType.MONEY_VAN_MULT:
                    return (_staticModel.bonus_per_level * 100).ToString();
       
                default:
                    // Unlisted types log an error and leave the placeholder empty.
                    Debug.LogError("GetDescriptionValue not defined for the type " + _staticModel.type);
                    return "";
            }
        }

        /// <summary>
        /// Cumulative bonus at the current level; called only from RefreshData when a record
        /// exists, so _dynamicModel is not null here.
        /// </summary>
        private string GetProgressValue()
        {
            var level = _dynamicModel.level;
            var baseAmount = _staticModel.bonus_per_level;
            var amount = level * baseAmount;
            switch (_staticModel.type)
            {
                case PremiumResearchStaticModel.eResearchType.MAX_VIDEO_POWER_UP:
                    var seconds = Math.Floor(amount);
                    // Example: level 3 with 60 seconds per level gives 180 seconds, formatted as
                    // readable time in units from seconds to minutes.
                    return  "+" + ((int) seconds).ToShortReadableTime(-1, TIME_UNIT.SE, TIME_UNIT.MI);
                case PremiumResearchStaticModel.eResearchType.CLIENTS_SPEED:
                case PremiumResearchStaticModel.eResearchType.SHOP_SPEED_MULT:
                case PremiumResearchStaticModel.eResearchType.CASHIER_SPEED_MULT:
                case PremiumResearchStaticModel.eResearchType.FAMILY_MULT:
                case PremiumResearchStaticModel.eResearchType.SALARY_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.CASHIER_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.EVOLUTION_MULT:
                case PremiumResearchStaticModel.eResearchType.SHOP_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.VIP_REWARD_BONUS_MULT:
                case PremiumResearchStaticModel.eResearchType.GENERAL_MANAGER:
                case PremiumResearchStaticModel.eResearchType.QUALITY_SEAL:
                case PremiumResearchStaticModel.eResearchType.MONEY_VAN_MULT:
                    // Example: level 3 with 0.05 per level gives 0.15, rounded to 15, so float
                    // error in the product cannot show as a fraction.
                    return  "+" + (Mathf.RoundToInt(amount * 100)).ToDotSeparated()+"%";
                default:
                    Debug.LogError("GetProgressValue not defined for the type " + _staticModel.type);
                    return "";
            }
        }
    }
}
