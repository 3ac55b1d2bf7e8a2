/*
 * The HUD and the market's menus and popups. Each menu reads MarketSystem and the static data.
 * Several of them redraw labels and button states every frame in Update, and their clicks turn
 * into MarketSystem calls such as LevelUpGenerator, BuyEmployeeToGenerator, BuyEvolution or
 * LevelUpResearch. Listeners are added in SubscribeToEventsInternal and removed in
 * UnSubscribeToEventsInternal with the same method groups, which compare equal, so the removal
 * finds them. Row and card lists are built by cloning the container's first child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Evolution;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.UI.Widgets;
using zaltanix.coreserver.controllers;
using zaltanix.video;

namespace Zaltanix.IdleMarket.UI.Menus
{
    /// <summary>
    /// The HUD: money and gems, the buttons that open the menus, the turntable button (gone once
    /// today's spins are used) and the quest button (marked when the current quest is done, with a
    /// banner at the moment it gets done).
    /// </summary>
    public class MainMenu : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _moneyLabel;
        [SerializeField] private TextMeshProUGUI _gemsLabel;
        [SerializeField] private MarketButton _questsButton;
        [SerializeField] private GameObject _newQuestMark;
        [SerializeField] private MarketButton _officeButton;
        [SerializeField] private MarketButton _cashiersButton;
        [SerializeField] private MarketButton _parkingButton;
        [SerializeField] private MarketButton _evolutionButton;
        [SerializeField] private MarketButton _multiplierButton;
        [SerializeField] private MarketButton _researchesButton;
        [SerializeField] private MarketButton _managerButton;
        [SerializeField] private MarketButton _shopButton;
        [SerializeField] private MarketButton _turntableButton;
        [SerializeField] private QuestInfoWidget _questInfo;

        [Inject] private UISystem _ui;
        [Inject] private MarketSystem _marketSystem;
        [Inject] private QuestController _questController;
        [Inject] private Zaltanix.Core.Game.AssetsProviders.IAssetProvider _assetProvider;

        private void Start()
        {
            // Listeners are added once here and not removed.
            _questsButton.onClick.AddListener(_ui.ShowQuestsMenu);
            _officeButton.onClick.AddListener(() => _ui.ShowOfficeManagerMenu(OfficeManager.OfficeManagerMenu.Tab.Stats));
            _cashiersButton.onClick.AddListener(_ui.ShowCashiersMenu);
            // parkingController is read at click time, not at Start.
            _parkingButton.onClick.AddListener(() => _ui.ShowParkingMenu(_marketSystem.parkingController));
            _evolutionButton.onClick.AddListener(_ui.ShowEvolutionMenu);
            _multiplierButton.onClick.AddListener(_ui.ShowMultiplierMenu);
            // Null opens the research menu with no research selected, so its label stays empty.
            _researchesButton.onClick.AddListener(() => _ui.ShowPremiumResearchesMenu(null));
            _managerButton.onClick.AddListener(_ui.ShowGeneralManagerMenu);
            _shopButton.onClick.AddListener(_ui.ShowShopMenu);
            _turntableButton.onClick.AddListener(_ui.Popups.ShowTurntablePopup);
            _questController.SetListener(ShowCompletedQuest);
            RefreshTurnTable();
        }

        private void ShowCompletedQuest()
        {
            var quest = _questController.GetCurrentQuestModel();
            // The localized description is a format string filled with the target cut to an int: a
            // target of 1500.7 shows as 1500.
            string text = string.Format(Language.Get(quest.Template.description, "QUEST"), (int)quest.GetTargetValueDouble());
            _questInfo.ShowInfo(text, _assetProvider.ProvideResourceByName<Sprite>(quest.GetQuestIconStr()));
        }

        private void Update()
        {
            if (_marketSystem.GetModel() == null)
            {
                // Nothing is drawn until the market model exists.
                return;
            }
            _moneyLabel.text = _marketSystem.GetMoney().NumToUnitStr();
            _gemsLabel.text = _marketSystem.GetGems().ToString();
            RefreshNewQuestButton();
        }

        public void RefreshTurnTable()
        {
            // Counts as spun today only if the stored date parses and is today's local date; an
            // empty or unreadable value counts as not spun.
            bool spunToday = DateTime.TryParse(PlayerPrefs.GetString(TurntablePopup.SignDataPrefs, ""), out DateTime last) && last.Date == DateTime.Now.Date;
            // Hidden only when both hold: spun today and a stored count of 6 or more. A date from
            // yesterday shows the button whatever the count.
            _turntableButton.gameObject.SetActive(!spunToday || PlayerPrefs.GetInt(TurntablePopup.SignNumPrefs, 0) < 6);
        }

        public void RefreshNewQuestButton()
        {
            _newQuestMark.SetActive(_questController.IsCurrentQuestCompleted());
        }
    }

    /// <summary>A row for one zone: its name, level and price, and the button that builds or levels it.</summary>
    public class ZoneRow : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _label;
        [SerializeField] private MarketButton _button;

        public void Show(GeneratorModel zone, UnityEngine.Events.UnityAction onClick)
        {
            name = zone.id + " row";
            _button.name = "buy " + zone.id;
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(onClick);
            // The price is the one for the zone's current level, shown as the build price while
            // unbuilt and as the level-up price after.
            string price = zone.GetLevelUpPriceForLevel(zone.level).NumToUnitStr();
            _label.text = zone.IsBuilt ? $"{zone.id} lvl {zone.level}: level up {price}" : $"{zone.id}: build {price}";
        }

        /// <summary>Rows for the zones, cloned from the first child of the container as needed; the rest hidden.</summary>
        public static void Fill(DiContainer container, Transform rows, IList<GeneratorModel> zones, Action<GeneratorModel> onClick)
        {
            // The container needs at least one child carrying a ZoneRow, used as the template.
            ZoneRow template = rows.GetChild(0).GetComponent<ZoneRow>();
            while (rows.childCount < zones.Count)
            {
                // Clones are injected and added until there are as many rows as zones; surplus
                // rows are kept and hidden below.
                container.InjectGameObject(Instantiate(template, rows).gameObject);
            }
            for (int i = 0; i < rows.childCount; i++)
            {
                ZoneRow row = rows.GetChild(i).GetComponent<ZoneRow>();
                // With no zones even the template row is hidden.
                row.gameObject.SetActive(i < zones.Count);
                if (i < zones.Count)
                {
                    GeneratorModel zone = zones[i];
                    // zone is a fresh local on each pass, so each row's click passes its own zone,
                    // not the last one.
                    row.Show(zone, () => onClick(zone));
                }
            }
        }
    }

    /// <summary>A shop: build or level it, hire an employee, promote their salary; each with its price.</summary>
    public class SellingPointMenu : MarketMenu
    {
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _levelLabel;
        [SerializeField] private MarketButton _levelUpButton;
        [SerializeField] private TextMeshProUGUI _levelUpPrice;
        [SerializeField] private MarketButton _hireButton;
        [SerializeField] private TextMeshProUGUI _hirePrice;
        [SerializeField] private MarketButton _researchButton;
        [SerializeField] private TextMeshProUGUI _researchPrice;

        [Inject] private MarketSystem _marketSystem;

        /// <summary>
        /// Must be set before the menu's Update runs, since every frame reads it.
        /// </summary>
        public GeneratorModel Zone { get; set; }

        protected override void SubscribeToEventsInternal()
        {
            _levelUpButton.onClick.AddListener(LevelUp);
            _hireButton.onClick.AddListener(Hire);
            _researchButton.onClick.AddListener(Research);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _levelUpButton.onClick.RemoveListener(LevelUp);
            _hireButton.onClick.RemoveListener(Hire);
            _researchButton.onClick.RemoveListener(Research);
        }

        private void LevelUp()
        {
            _marketSystem.LevelUpGenerator(Zone.id);
        }

        private void Hire()
        {
            _marketSystem.BuyEmployeeToGenerator(Zone.id);
        }

        private void Research()
        {
            _marketSystem.LevelUpResearch(Zone.id);
        }

        private void Update()
        {
            bool locked = !_marketSystem.IsShopUnlocked(Zone.id);
            // A locked shop still shows its labels, marked as locked.
            _titleLabel.text = Language.Get(Zone.NameKey, "SHOPS") + (locked ? " (locked)" : "");
            _levelLabel.text = $"lvl {Zone.level}, {Zone.TotalEmployees} employees, salary {Zone.researchLevel}/{Zone.MaxResearchLevel}";
            // Enabled only when the shop is unlocked and the money covers the price for the
            // current level.
            _levelUpButton.interactable = !locked && _marketSystem.GetMoney() >= Zone.GetLevelUpPriceForLevel(Zone.level);
            _levelUpPrice.text = (Zone.IsBuilt ? "level up " : "build ") + Zone.GetLevelUpPriceForLevel(Zone.level).NumToUnitStr();
            // Hire shows only for a built shop below max_employees; research shows only for a
            // built shop below MaxResearchLevel.
            _hireButton.gameObject.SetActive(Zone.IsBuilt && Zone.TotalEmployees < Zone.max_employees);
            _hirePrice.text = "hire " + Zone.GetCostNextEmployee().NumToUnitStr();
            _researchButton.gameObject.SetActive(Zone.IsBuilt && Zone.researchLevel < Zone.MaxResearchLevel);
            // Price labels are written even while their buttons are hidden.
            _researchPrice.text = "salary " + Zone.NextLevelResearchCost.NumToUnitStr();
        }
    }

    /// <summary>The checkouts: hire the next one, level those hired.</summary>
    public class CashiersMenu : MarketMenu
    {
        [SerializeField] private Transform _rows;

        [Inject] private MarketSystem _marketSystem;
        [Inject] private DiContainer _container;

        private void Update()
        {
            // Rebuilt every frame, in the order the zone dictionary yields.
            List<GeneratorModel> checkouts = _marketSystem.GetModel().zones.Values.Where(z => z.isCheckout).ToList();
            // Shows every checkout up to and including the first unbuilt one: built, built,
            // unbuilt, unbuilt gives index 2 and three rows; with none unbuilt (-1) all of them
            // are shown.
            int firstUnbuilt = checkouts.FindIndex(z => !z.IsBuilt);
            // Every row, built or not, calls LevelUpGenerator with its own id.
            ZoneRow.Fill(_container, _rows, firstUnbuilt < 0 ? checkouts : checkouts.Take(firstUnbuilt + 1).ToList(), z => _marketSystem.LevelUpGenerator(z.id));
        }
    }

    /// <summary>The parking: level its marketing (more cars) or buy a slot.</summary>
    public class ParkingMenu : MarketMenu
    {
        [SerializeField] private TextMeshProUGUI _infoLabel;
        [SerializeField] private MarketButton _levelUpButton;
        [SerializeField] private TextMeshProUGUI _levelUpPrice;
        [SerializeField] private MarketButton _slotButton;
        [SerializeField] private TextMeshProUGUI _slotPrice;

        [Inject] private MarketSystem _marketSystem;

        /// <summary>
        /// Read fresh on each access, so the menu follows whatever parking model the market holds
        /// at the time.
        /// </summary>
        private GeneratorModel Parking => _marketSystem.GetParkingModel();

        protected override void SubscribeToEventsInternal()
        {
            _levelUpButton.onClick.AddListener(LevelUp);
            _slotButton.onClick.AddListener(BuySlot);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _levelUpButton.onClick.RemoveListener(LevelUp);
            _slotButton.onClick.RemoveListener(BuySlot);
        }

        private void LevelUp()
        {
            // The parking is addressed by the fixed id "PARKING".
            _marketSystem.LevelUpGenerator("PARKING");
        }

        private void BuySlot()
        {
            _marketSystem.BuyEmployeeToGenerator("PARKING");
        }

        private void Update()
        {
            // The 0.# format keeps at most one decimal: 12.34 shows as 12.3 and 12 as 12.
            _infoLabel.text = $"lvl {Parking.level}, {Parking.TotalEmployees} slots, {Parking.ClientsPerMinute:0.#} customers/min";
            _levelUpPrice.text = "level up " + Parking.GetLevelUpPriceForLevel(Parking.level).NumToUnitStr();
            _slotPrice.text = "slot " + Parking.GetCostNextEmployee().NumToUnitStr();
            // The slot button hides once slots reach max_employees; level-up has no such limit
            // here.
            _slotButton.gameObject.SetActive(Parking.TotalEmployees < Parking.max_employees);
        }
    }

    /// <summary>The evolutions: the list with the current one selected, the next one's cost, and evolve while affordable.</summary>
    public class EvolutionMenu : MarketMenu
    {
        [SerializeField] private EvolutionLevelsListDisplayer _levels;
        [SerializeField] private TextMeshProUGUI _costLabel;
        [SerializeField] private MarketButton _evolveButton;

        [Inject] private MarketSystem _marketSystem;

        public override void GetFocus()
        {
            // The list is refreshed from the model only on focus, not every frame.
            _levels.Show(_marketSystem.GetModel());
        }

        protected override void SubscribeToEventsInternal()
        {
            _evolveButton.onClick.AddListener(Evolve);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _evolveButton.onClick.RemoveListener(Evolve);
        }

        private void Evolve()
        {
            _marketSystem.BuyEvolution();
            // The menu closes right after the purchase call, whatever it did.
            UiSystem.HideCurrentMenu();
        }

        private void Update()
        {
            int next = _marketSystem.GetModel().evolution + 1;
            // The cost is for the level after the current one; once that passes MaxEvolutionLevel,
            // as when the current level equals the max, the label reads top evolution.
            _costLabel.text = next > _marketSystem.MaxEvolutionLevel ? "top evolution" : "evolve " + _marketSystem.GetEvolutionCost(next).NumToUnitStr();
            // Whether evolving is offered rests entirely on CanEvolveMarket.
            _evolveButton.gameObject.SetActive(_marketSystem.CanEvolveMarket);
        }
    }

    /// <summary>A video for the video power-up: each one adds its length (longer with the research), counted in REACH_AD.</summary>
    public class MultiplierMenu : MarketMenu
    {
        public const string PLACEMENT = "MULTIPLIER";

        [SerializeField] private TextMeshProUGUI _timeLeftLabel;
        [SerializeField] private MarketButton _watchVideoButton;

        [Inject] private MarketSystem _marketSystem;
        [Inject] private MarketGameStaticModel _data;
        [Inject] private PremiumResearchRuntimeModel _research;
        [Inject] private ServerTimeController _serverTime;
        [Inject] private VideoAdSystem _videoSystem;

        protected override void SubscribeToEventsInternal()
        {
            _watchVideoButton.onClick.AddListener(WatchVideo);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _watchVideoButton.onClick.RemoveListener(WatchVideo);
        }

        private void WatchVideo()
        {
            // The callback gets whether the video was watched; an unwatched video changes nothing.
            _videoSystem.ShowVideo(PLACEMENT, watched =>
            {
                if (!watched)
                {
                    return;
                }
                MarketModel model = _marketSystem.GetModel();
                int now = _serverTime.GetServerTimestamp();
                // Time stacks from the later of now and the current end: now 1000, end 1100, base
                // 300 and research 60 give 1460; an end already past, say 900, gives 1000 + 360 =
                // 1360.
                model.finishVideoPowerUpTimestamp = Math.Max(now, model.finishVideoPowerUpTimestamp) + _data.video_power_up_time + _research.maxVideoPowerUp;
                // The REACH_AD statistic counts watched videos only.
                _marketSystem.AddStatistic(QuestConstants.REACH_AD);
            });
        }

        private void Update()
        {
            // Seconds left on the server clock; zero or less shows no power-up.
            int left = _marketSystem.GetModel().finishVideoPowerUpTimestamp - _serverTime.GetServerTimestamp();
            _timeLeftLabel.text = left > 0 ? $"x{_data.video_multiplier} for {left}s" : "no power-up";
        }
    }

    /// <summary>One card a research of the data, the given one selected; each purchase refreshes them all.</summary>
    public class PremiumResearchesMenu : MarketMenu
    {
        [SerializeField] private Transform _cards;
        [SerializeField] private TextMeshProUGUI _selectedLabel;

        [Inject] private MarketGameStaticModel _data;
        [Inject] private DiContainer _container;

        private readonly List<EpicResearchWidget> _widgets = new List<EpicResearchWidget>();

        /// <summary>
        /// Research id whose localized name is shown on focus; null shows an empty label.
        /// </summary>
        public string SelectedResearch { get; set; }

        protected override void InitializeInternal()
        {
            var template = _cards.GetChild(0).GetComponent<EpicResearchWidget>();
            foreach (string id in _data.researches.Keys)
            {
                // The first child serves as the first card and is cloned for each further
                // research, in the key order of the data's dictionary.
                EpicResearchWidget widget = _widgets.Count == 0 ? template : Instantiate(template, _cards);
                _container.InjectGameObject(widget.gameObject);
                widget.name = id;
                widget.GetComponentInChildren<MarketButton>(true).name = "buy " + id;
                widget.SetResearch(id);
                // All cards are redrawn after a purchase on any one of them.
                widget.SetPurchaseCallback(RefreshAll);
                _widgets.Add(widget);
            }
        }

        public override void GetFocus()
        {
            _selectedLabel.text = SelectedResearch == null ? "" : Language.Get(SelectedResearch, "RESEARCHES");
            RefreshAll();
        }

        private void RefreshAll()
        {
            foreach (EpicResearchWidget widget in _widgets)
            {
                // Every card, the template included, is made active before its model and visuals
                // are refreshed.
                widget.gameObject.SetActive(true);
                widget.RefreshModels();
                widget.RefreshVisuals();
            }
        }
    }
}

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>The current quest; it can be received once finished.</summary>
    public class QuestsMenu : MarketMenu
    {
        [SerializeField] private QuestItemWidget _questItem;
        [SerializeField] private CanvasGroup _header;
        [SerializeField] private CanvasGroup _content;
        [SerializeField] private GameObject _noQuests;

        [Inject] private QuestController _questController;

        public override void GetFocus()
        {
            RefreshVisuals();
        }

        public void RefreshVisuals()
        {
            var quest = _questController.GetCurrentQuestModel();
            // With no current quest, only the empty-state object shows.
            _noQuests.SetActive(quest == null);
            _questItem.gameObject.SetActive(quest != null);
            if (quest != null)
            {
                _questItem.SetQuestID(quest.Id, this, _header, _content);
                // Receivable only once the current quest is completed; set after SetQuestID.
                _questItem.CanReceive = _questController.IsCurrentQuestCompleted();
            }
        }
    }
}

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>A yes/no question; yes runs its answer.</summary>
    public class ConfirmPopup : MarketPopup
    {
        [SerializeField] private zaltanix.ui.TextLocalize _questionLabel;
        [SerializeField] private MarketButton _yesButton;

        private Action _onYes;

        public void Ask(string questionKey, Action onYes)
        {
            // The key is set and localized at once, and the new answer replaces any earlier one.
            _questionLabel.key = questionKey;
            _questionLabel.Localize();
            _onYes = onYes;
        }

        protected override void SubscribeToEventsInternal()
        {
            _yesButton.onClick.AddListener(OnYes);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _yesButton.onClick.RemoveListener(OnYes);
        }

        private void OnYes()
        {
            // The popup is closed first and the answer runs after; with no answer set, yes only
            // closes it.
            FindObjectOfType<UISystem>().Popups.HideCurrentPopup();
            _onYes?.Invoke();
        }
    }
}
