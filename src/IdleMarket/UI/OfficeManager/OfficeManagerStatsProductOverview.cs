/*
 * Fills one row of the office manager stats with a shop's data. ShowInternal sets the names, icon
 * and level once per model, and Refresh writes the production figures from the inherited model.
 * The three As methods toggle the best and worst markers.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Utils;
using zaltanix.ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.OfficeManager
{
	public class OfficeManagerStatsProductOverview : DisplayerBase<GeneratorModel>
	{
		[SerializeField] private TextLocalize _shopNameLabel;
		[SerializeField] private TextLocalize _productNameLabel;
		[SerializeField] private Image _icon;
		[SerializeField] private TextMeshProUGUI _levelLabel;
		[SerializeField] private TextMeshProUGUI _valueLabel;
		[SerializeField] private TextMeshProUGUI _profitsOverTimeLabel;
		[SerializeField] private TextMeshProUGUI _clientsCapacityLabel;
		[SerializeField] private GameObject _bestArea;
		[SerializeField] private GameObject _worstArea;

		
		[Inject] protected IAssetProvider AssetProvider { get; private set; }


		protected override void ShowInternal(GeneratorModel element)
		{
			_shopNameLabel.key = element.NameKey;
			_productNameLabel.key = element.ProductNameKey;
			_shopNameLabel.Localize();
			_productNameLabel.Localize();
			
			_icon.sprite = AssetProvider.ProvideResourceByName<Sprite>(element.ProductIconName);
			_levelLabel.text = element.level.ToString();
		}

		/// <summary>
		/// The "CM_PER_MIN" term is used as a format string whose {0} takes either the production
		/// per minute formatted by NumToUnitStr or the raw clients per minute.
		/// </summary>
		public override void Refresh()
		{
			_valueLabel.text = model.GetCurrentProduction().NumToUnitStr();
			
			string perMinuteTerm = Language.Get("CM_PER_MIN");
			_profitsOverTimeLabel.text = string.Format(perMinuteTerm, model.TotalProductionPerMinute.NumToUnitStr());
			_clientsCapacityLabel.text = string.Format(perMinuteTerm, model.ClientsPerMinute);
		}

		/// <summary>
		/// The best and worst areas are kept exclusive: each of these three methods sets both, so
		/// at most one is visible.
		/// </summary>
		public void AsBestProduct()
		{
			_bestArea.SetActive(true);
			_worstArea.SetActive(false);
		}
		
		public void AsWorstProduct()
		{
			_bestArea.SetActive(false);
			_worstArea.SetActive(true);
		}
		
		public void AsNormalProduct()
		{
			_bestArea.SetActive(false);
			_worstArea.SetActive(false);
		}
	}
}
