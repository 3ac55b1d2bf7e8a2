/*
 * Central UI controller. UISystem holds scene references to the menus and popups, tracks the
 * single open menu, and creates two helpers on first use that share those references. UIPopups
 * keeps a stack of open popups and fills in a popup's fields before pushing it. UIEffects plays
 * particle effects and flies reward labels toward the effects layer, crediting money through
 * MarketSystem when a label lands. Menus call back into HideCurrentMenu from their close buttons,
 * and a popup closed by its own button reports to Popups.Closed so it leaves the stack.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Zenject;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.GeneralManager;
using Zaltanix.IdleMarket.UI.Menus;
using Zaltanix.IdleMarket.UI.OfficeManager;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.VIP;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// The market's menus, popups and reward effects. Opening a menu hides the one before; a jump
    /// opens its menu and then hides the current one in the same frame, which leaves the new one
    /// open.
    /// </summary>
    public class UISystem : MonoBehaviour
    {
        public MainMenu mainMenu;
        public SellingPointMenu sellingPointMenu;
        public CashiersMenu cashiersMenu;
        public ParkingMenu parkingMenu;
        public EvolutionMenu evolutionMenu;
        public MultiplierMenu multiplierMenu;
        public PremiumResearchesMenu premiumResearchesMenu;
        public OfficeManagerMenu officeManagerMenu;
        public GeneralManagerMenu generalManagerMenu;
        public QuestsMenu questsMenu;
        public Zaltanix.IdleMarket.Shop.ShopMenu shopMenu;

        public WaitingServerResponsePopup waitingServerResponsePopup;
        public PopupNotice noticePopup;
        public LabelPopup labelPopup;
        public ConfirmPopup confirmPopup;
        public ReceiveQuestPopup receiveQuestPopup;
        public WatchVIPVideoPopup vipPopup;
        public WatchVideoForBoosterPopup boosterPopup;
        public TurntablePopup turntablePopup;
        public NewVersionPopup newVersionPopup;
        public QuantitiesPopup quantitiesPopup;
        public ParticleSystem gemsExplosion;
        public ParticleSystem moneyExplosion;
        public RectTransform effectsLayer;

        [Inject] private MarketSystem _marketSystem;
        /// <summary>
        /// Internal so that UIPopups can reach the quest controller for the cancel confirmation.
        /// </summary>
        [Inject] internal QuestController questController;

        private UIPopups _popups;
        private UIEffects _effects;
        /// <summary>
        /// The one menu currently open, or null; ShowMenu replaces it, and HideCurrentMenu clears
        /// it.
        /// </summary>
        private MarketMenu _current;
        /// <summary>
        /// The frame in which the last menu was opened; -1 before any, so the first HideCurrentMenu
        /// call can never match.
        /// </summary>
        private int _openedFrame = -1;

        /// <summary>
        /// Created on first access with ??=, so no setup call or order is needed, and the stack
        /// then lives as long as this component.
        /// </summary>
        public UIPopups Popups => _popups ??= new UIPopups(this);

        public UIEffects Effects => _effects ??= new UIEffects(this, _marketSystem);

        public MainMenu GetMainMenu()
        {
            return mainMenu;
        }

        public void ShowMenu(MarketMenu menu)
        {
            // The previous menu is hidden only if it differs; showing the open menu again skips
            // Hide and just calls Show, which tolerates repeated subscription.
            if (_current != null && _current != menu)
            {
                _current.Hide();
            }
            _current = menu;
            // Recording the frame lets HideCurrentMenu ignore calls in this same frame; for
            // example, a handler that calls ShowMenu and then HideCurrentMenu in one frame leaves
            // the new menu open.
            _openedFrame = Time.frameCount;
            menu.Show();
        }

        public void HideCurrentMenu()
        {
            // Returns when nothing is open, or when the open menu was opened in this frame
            // (Time.frameCount equal).
            if (_current == null || _openedFrame == Time.frameCount)
            {
                return;
            }
            _current.Hide();
            _current = null;
        }

        public void ShowSellingPointMenu(GeneratorModel shop)
        {
            // A null shop opens nothing and leaves the current menu as it is.
            if (shop != null)
            {
                sellingPointMenu.Zone = shop;
                ShowMenu(sellingPointMenu);
            }
        }

        public void ShowCashiersMenu()
        {
            ShowMenu(cashiersMenu);
        }

        public void ShowParkingMenu(ParkingController parking)
        {
            ShowMenu(parkingMenu);
        }

        public void ShowEvolutionMenu()
        {
            ShowMenu(evolutionMenu);
        }

        public void ShowGeneralManagerMenu()
        {
            ShowMenu(generalManagerMenu);
        }

        public void ShowMultiplierMenu()
        {
            ShowMenu(multiplierMenu);
        }

        public void ShowOfficeManagerMenu(OfficeManagerMenu.Tab tab)
        {
            // Set before ShowMenu, so the requested tab is drawn on the menu's next Update.
            officeManagerMenu.CurrentTab = tab;
            ShowMenu(officeManagerMenu);
        }

        public void ShowPremiumResearchesMenu(string researchId)
        {
            premiumResearchesMenu.SelectedResearch = researchId;
            ShowMenu(premiumResearchesMenu);
        }

        public void ShowQuestsMenu()
        {
            ShowMenu(questsMenu);
        }

        public void ShowShopMenu()
        {
            ShowMenu(shopMenu);
        }
    }

    /// <summary>The popup stack: each Show puts a popup on top, HideCurrentPopup closes the top one.</summary>
    public class UIPopups
    {
        private const float NOTICE_TIME = 2f;

        private readonly UISystem _ui;
        /// <summary>
        /// The last element is the top of the stack; Current reads it, or null when the stack is
        /// empty.
        /// </summary>
        private readonly List<MarketPopup> _stack = new List<MarketPopup>();

        public UIPopups(UISystem ui)
        {
            _ui = ui;
        }

        public MarketPopup Current => _stack.Count > 0 ? _stack[_stack.Count - 1] : null;

        public void Show(MarketPopup popup)
        {
            // There is no duplicate check: showing a popup already on the stack adds it again, and
            // List.Remove in Closed drops only its first entry.
            _stack.Add(popup);
            popup.Show();
        }

        public void HideCurrentPopup()
        {
            MarketPopup popup = Current;
            if (popup != null)
            {
                // Removes the entry before hiding; on an empty stack the whole call does nothing.
                _stack.RemoveAt(_stack.Count - 1);
                popup.Hide();
            }
        }

        /// <summary>A popup closed by its own button leaves the stack.</summary>
        public void Closed(MarketPopup popup)
        {
            // Called from MarketPopup's close handler; a popup that is not on the stack leaves the
            // stack unchanged.
            _stack.Remove(popup);
        }

        public void ShowWaitingServerResponsePopup()
        {
            Show(_ui.waitingServerResponsePopup);
        }

        public void ShowErrorPopup()
        {
            ShowLabelPopup("UI_ERROR_TITLE", "UI_ERROR_DESCRIPTION", null);
        }

        public void ShowLabelPopup(string titleKey, string descriptionKey, Action onClose)
        {
            // The single label popup is reused, so its fields are overwritten before each push; a
            // null onClose is accepted, as ShowErrorPopup passes.
            _ui.labelPopup.TitleKey = titleKey;
            _ui.labelPopup.DescriptionKey = descriptionKey;
            _ui.labelPopup.OnClose = onClose;
            Show(_ui.labelPopup);
        }

        public void ShowReceiveQuestPopup(Quest quest, QuestsMenu menu)
        {
            _ui.receiveQuestPopup.SetQuestAndMenu(quest, menu);
            Show(_ui.receiveQuestPopup);
        }

        /// <summary>Asks before dropping the current quest; yes drops it and shows the next one.</summary>
        public void ShowCancelPopup()
        {
            // The menu refresh runs in the controller's callback, not right after DeleteCurQuest
            // is called.
            _ui.confirmPopup.Ask("UI_QUEST_DELETE", () =>
                _ui.questController.DeleteCurQuest(call => _ui.questsMenu.RefreshVisuals(), null));
            Show(_ui.confirmPopup);
        }

        /// <summary>The reward of the VIP waiting by its car, offered for a video.</summary>
        public void ShowVIPPopup(PeopleModel vip)
        {
            // Shown first, then given its reward: gems only when the reward type is Gems and the
            // amount is positive; for example, Gems with 0 gems falls back to the money
            // multiplier.
            Show(_ui.vipPopup);
            if (vip.reward == PeopleModel.RewardType.Gems && vip.rewardVIPGems > 0)
            {
                _ui.vipPopup.RewardGems(vip.rewardVIPGems);
            }
            else
            {
                _ui.vipPopup.RewardMoney(vip.rewardVIPMoneyMultiplier);
            }
        }

        public void ShowBoosterPopup(BoosterType type)
        {
            Show(_ui.boosterPopup);
            _ui.boosterPopup.SetBoosterType(type);
        }

        public void ShowTurntablePopup()
        {
            Show(_ui.turntablePopup);
        }

        public void ShowNewVersionPopup(string version)
        {
            _ui.newVersionPopup.Version = version;
            Show(_ui.newVersionPopup);
        }

        /// <summary>Once only: a popup already shown stays closed.</summary>
        public void ShowQuantitiesPopup()
        {
            // The flag lives on the popup object and is set before Show, so this popup instance is
            // pushed at most once.
            if (!_ui.quantitiesPopup.HasBeenShownBefore)
            {
                _ui.quantitiesPopup.HasBeenShownBefore = true;
                Show(_ui.quantitiesPopup);
            }
        }

        /// <summary>A notice with the text of that key, over everything, gone after a while.</summary>
        public void ShowNoticePopup(string messageKey)
        {
            PopupNotice notice = _ui.noticePopup;
            // The notice is never pushed, so HideCurrentPopup does not close it; a separate tween
            // switches it off after NOTICE_TIME seconds.
            notice.OnShow(Language.Get(messageKey));
            DOTween.Sequence().SetId("UI").AppendInterval(NOTICE_TIME).AppendCallback(() => notice.gameObject.SetActive(false));
        }
    }

    /// <summary>
    /// Reward feedback: explosions, and amounts flying to the counters; money is credited when it
    /// lands, gems only shown (their credit is the caller's).
    /// </summary>
    public class UIEffects
    {
        /// <summary>
        /// Seconds a reward label takes to move to the effects layer's position.
        /// </summary>
        private const float FLY_TIME = 0.6f;

        private readonly UISystem _ui;
        private readonly MarketSystem _marketSystem;

        public UIEffects(UISystem ui, MarketSystem marketSystem)
        {
            _ui = ui;
            _marketSystem = marketSystem;
        }

        public void ShowGemsExplosion()
        {
            _ui.gemsExplosion.Play();
        }

        public void ShowMoneyExplosion()
        {
            _ui.moneyExplosion.Play();
        }

        /// <summary>
        /// No landing callback is passed; for example, AddGemsAnimated(5, p) shows "+5 gems" and
        /// changes no balance.
        /// </summary>
        public void AddGemsAnimated(int amount, Vector3 from)
        {
            Fly($"+{amount} gems", from, null);
        }

        public void AddMoneyAnimated(double amount, Vector3 from)
        {
            // The amount is captured and credited only when the move completes; if the tween is
            // killed first, OnComplete does not run and no money is added.
            Fly("+" + amount.NumToUnitStr(), from, () => _marketSystem.AddMoneyAmount(amount));
        }

        private void Fly(string text, Vector3 from, TweenCallback landed)
        {
            var label = new GameObject("Reward").AddComponent<TextMeshProUGUI>();
            // With worldPositionStays false the label is parented without keeping its world
            // position; the world position is then set to the start point.
            label.transform.SetParent(_ui.effectsLayer, false);
            label.text = text;
            label.transform.position = from;
            // Moves in world space to the layer's own position, then runs the callback before
            // destroying the label, so each fly creates and removes one GameObject.
            label.transform.DOMove(_ui.effectsLayer.position, FLY_TIME).OnComplete(() =>
            {
                landed?.Invoke();
                UnityEngine.Object.Destroy(label.gameObject);
            });
        }
    }
}

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>Base popup: set up and shown with its animation at each showing; its close button closes it.</summary>
    public class MarketPopup : MarketWindow
    {
        public void Show()
        {
            // Unlike menus, popups run InitializeInternal at every showing, so their setup is
            // redone each time.
            InitializeInternal();
            Open(OnCloseButtonClicked);
            ShowInternal();
        }

        public void Hide()
        {
            Close(OnCloseButtonClicked, () => HideInternal());
        }

        /// <summary>
        /// Runs the subclass hook, then the stack removal, then Hide, which removes this same
        /// listener from the close button.
        /// </summary>
        private void OnCloseButtonClicked()
        {
            OnCloseButtonClickedInternal();
            // UISystem is found by a scene search rather than a held reference; if none exists,
            // the popup still hides.
            FindObjectOfType<UISystem>()?.Popups.Closed(this);
            Hide();
        }

        protected virtual void OnCloseButtonClickedInternal()
        {
        }

        protected virtual Sequence ShowInternal(float duration = 0.2f)
        {
            return null;
        }

        protected virtual Sequence HideInternal(float duration = 0.2f)
        {
            return null;
        }
    }
}
