/*
 * Builds one tile per in-app whose id starts with GEMS_VIDEO. The first child of the tile
 * container serves as the first tile and is cloned for the rest, and each tile gets its position
 * as an index. On focus the menu shows the gem count and enables only the tile whose position
 * equals the int stored under "curshopindex".
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Widgets;

namespace Zaltanix.IdleMarket.Shop
{
    /// <summary>
    /// The gem shop: a tile a video gem pack of the data; only the one at the saved index
    /// ("curshopindex") can be watched now.
    /// </summary>
    public class ShopMenu : MarketMenu
    {
        [SerializeField] private TextMeshProUGUI _gemsLabel;
        [SerializeField] private Transform _tiles;

        [Inject] private MarketGameStaticModel _data;
        [Inject] private Zaltanix.IdleMarket.Market.MarketSystem _marketSystem;
        [Inject] private DiContainer _container;

        private readonly List<ShopAdWidget> _widgets = new List<ShopAdWidget>();

        protected override void InitializeInternal()
        {
            var template = _tiles.GetChild(0).GetComponent<ShopAdWidget>();
            foreach (var inApp in _data.inapps.Values.Where(i => i.id.StartsWith("GEMS_VIDEO")))
            {
                // The template itself becomes the first tile; if no in-app matches, it is left as
                // it is.
                ShopAdWidget widget = _widgets.Count == 0 ? template : Instantiate(template, _tiles);
                _container.InjectGameObject(widget.gameObject);
                widget.name = inApp.id;
                widget.SetInApp(this, inApp, _widgets.Count);
                var button = widget.GetComponent<UnityEngine.UI.Button>();
                // Listeners are cleared before adding, so a click runs BuyInApp exactly once even
                // on a reused tile.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(widget.BuyInApp);
                _widgets.Add(widget);
            }
        }

        public override void GetFocus()
        {
            UpdateUser(_marketSystem.GetGems());
            RefreshElements();
        }

        public void UpdateUser(int gems)
        {
            _gemsLabel.text = gems.ToString();
        }

        public void RefreshElements()
        {
            // Defaults to 0, the first tile; an index beyond the tile count enables none, and
            // index 2 enables only the third.
            int index = PlayerPrefs.GetInt("curshopindex", 0);
            for (int i = 0; i < _widgets.Count; i++)
            {
                _widgets[i].OnSetEnable(i == index);
            }
        }
    }
}
