/*
 * Fills a premium research widget from a static model and an amount. It builds the amount label,
 * the localized title and the description, and loads the icon by name through the injected asset
 * provider.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.PremiumResearch;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class EpicResearchView : MonoBehaviour
    {
        [Inject] private IAssetProvider _assetProvider;

        [SerializeField]
        private TextMeshProUGUI _amountLabel;

        [SerializeField] 
        private Image _icon;

        [SerializeField]
        private TextMeshProUGUI _titleLabel;

        [SerializeField]
        private TextMeshProUGUI _descLabel;

        public void RefreshData(PremiumResearchStaticModel staticModel, int amount)
        {
            // A null model leaves every label and the icon showing whatever they held before.
            if (staticModel != null)
            {
                _amountLabel.text = "+" + amount;
                var titleKey = staticModel.id.ToUpper();
                _titleLabel.text = Language.Get(titleKey, "RESEARCHES");
                var descKey = staticModel.type.ToString() + "_DESC";
                var descFormatText = Language.Get(descKey, "RESEARCHES");
                var target = "";
                // A shop of "none" leaves the target empty, so the description's second format
                // argument is an empty string.
                if (staticModel.shop != "none")
                {
                    target = Language.Get(staticModel.shop, "SHOPS").ToLower();
                }
                // The per-level bonus is scaled by 100 for display, so 0.25 is passed to the
                // format as 25.
                _descLabel.text = string.Format(descFormatText, staticModel.bonus_per_level * 100f, target);
                _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(staticModel.icon);
            }
        }
        
    }
}
