/*
 * Shows one ad-based shop offer with its amount and icon. After a successful rewarded video it
 * grants the offer's gems, updates the shop's gem total, plays the gem effects and stores the next
 * offer index. SetInApp must be called before BuyInApp, which does nothing while no offer is set.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Zenject;
using zaltanix.corebase;
using zaltanix.video;
using DG.Tweening;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.Shop;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI;

namespace Zaltanix.IdleMarket.UI.Widgets {
public class ShopAdWidget : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _amountLabel;
    [SerializeField] private Image _icon;
    
    [Inject] protected MarketSystem _marketSystem { get; private set; }
    [Inject] protected UISystem _uiSystem;
    [Inject] private IColorLibrary _colorLibrary;
    [Inject] private IAssetProvider _assetProvider;

    [Inject] protected VideoAdSystem _videoSystem;

    public CanvasGroup Content;
    public Image _grayImage;

    private ShopMenu _shopMenu;
    private InAppStaticModel _inAppStaticModel;
    /// <summary>
    /// Position of this offer when it was set; BuyInApp derives the next stored index from it.
    /// </summary>
    private int _curIndex;

    /// <summary>
    /// Toggles the Button on this same GameObject and shows the gray overlay exactly while the
    /// button is disabled.
    /// </summary>
    public void OnSetEnable(bool isEnable)
    {
        if (isEnable) {
            GetComponent<Button>().interactable = true;
            _grayImage.gameObject.SetActive(false);
        }else {
            GetComponent<Button>().interactable = false;
            _grayImage.gameObject.SetActive(true);
        }
    }

    public void SetInApp(ShopMenu shopMenu, InAppStaticModel inApp, int curIndex)
    {
        _shopMenu = shopMenu;
        _inAppStaticModel = inApp;
        _curIndex = curIndex;

        _amountLabel.text = _inAppStaticModel.amount.ToDotSeparated();
        _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(_inAppStaticModel.icon);
    }

    public void BuyInApp()
    {
        if(_inAppStaticModel != null) {
            // Everything below runs only inside the video callback and only when it reports
            // success; an unsuccessful video grants nothing.
            _videoSystem.ShowVideo(VideoAdSystem.SHOP, (success) => {
                if (!success) {
                    return;
                }
                Debug.Log("看广告结束，添加钻石");
                _uiSystem.Popups.HideCurrentPopup();

                var resourceAmount = _inAppStaticModel.GetResourceAmount();
                _marketSystem.AddGems(resourceAmount);
                _shopMenu.UpdateUser(_marketSystem.GetGems());
                ShowFlyingGems(resourceAmount);

                // Indexes wrap after 5: index 5 gives 6, which resets to 0, while index 2 stores
                // 3. RefreshElements runs after the new index is saved.
                int nextIndex = _curIndex + 1;
                if (nextIndex >= 6) {
                    nextIndex = 0;
                }
                PlayerPrefs.SetInt("curshopindex", nextIndex);
                _shopMenu.RefreshElements();

            });
        }
    }

    private void ShowFlyingGems(int gemsAmount) {

        _uiSystem.Effects.ShowGemsExplosion();

        // Gems always fly from Vector2.zero, the same start point on every purchase.
        var initialPosition = Vector2.zero;
        _uiSystem.Effects.AddGemsAnimated(gemsAmount, initialPosition);
    }
}
}
