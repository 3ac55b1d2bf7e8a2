/*
 * Drives the office manager menu from its tab state. The two tab buttons only set CurrentTab, and
 * each frame Update shows the matching area and rebuilds its content from the market model. The
 * stats tab refreshes the summary and the product list. The buildings tab lists the shops that are
 * unlocked but not built, and each row's action levels up that zone's generator through the market
 * system. The button listeners are added and removed through the base window's subscribe pair, so
 * they are live only while the menu is shown.
 */
using System.Linq;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Menus;

namespace Zaltanix.IdleMarket.UI.OfficeManager
{
    /// <summary>The office manager: the market's stats, or the shops that can be built.</summary>
    public class OfficeManagerMenu : MarketMenu
    {
        public enum Tab
        {
            Stats,
            Buildings,
        }

        [SerializeField] private MarketButton _statsTab;
        [SerializeField] private MarketButton _buildingsTab;
        [SerializeField] private GameObject _statsArea;
        [SerializeField] private OfficeManagerStatsSummary _summary;
        [SerializeField] private OfficeManagerStatsProductsList _products;
        [SerializeField] private Transform _buildings;

        [Inject] private MarketSystem _marketSystem;
        [Inject] private DiContainer _container;

        /// <summary>
        /// Settable from outside, so UISystem.ShowOfficeManagerMenu can choose the tab before
        /// showing; the next Update applies it.
        /// </summary>
        public Tab CurrentTab { get; set; }

        protected override void SubscribeToEventsInternal()
        {
            _statsTab.onClick.AddListener(ShowStats);
            _buildingsTab.onClick.AddListener(ShowBuildings);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _statsTab.onClick.RemoveListener(ShowStats);
            _buildingsTab.onClick.RemoveListener(ShowBuildings);
        }

        private void ShowStats()
        {
            CurrentTab = Tab.Stats;
        }

        private void ShowBuildings()
        {
            CurrentTab = Tab.Buildings;
        }

        /// <summary>
        /// Runs every frame while the object is active, so the visible area follows CurrentTab
        /// without any extra call when a tab button is pressed.
        /// </summary>
        private void Update()
        {
            _statsArea.SetActive(CurrentTab == Tab.Stats);
            _buildings.gameObject.SetActive(CurrentTab == Tab.Buildings);
            MarketModel model = _marketSystem.GetModel();
            if (CurrentTab == Tab.Stats)
            {
                _summary.Refresh();
                _products.Show(model);
                return;
            }
            // Keeps a zone only if it is a shop, not yet built, and unlocked; for example, a built
            // shop or a locked one is left out.
            var unlocked = model.zones.Values.Where(z => z.isShop && !z.IsBuilt && _marketSystem.IsShopUnlocked(z.id)).ToList();
            ZoneRow.Fill(_container, _buildings, unlocked, zone => _marketSystem.LevelUpGenerator(zone.id));
        }
    }
}
