/*
 * Keeps a pool of product overview rows under a container. For a market model, it shows one row
 * per built shop zone and marks the shop with the highest production per minute as best and the
 * lowest as worst. Rows are matched to zones by their current model, so a zone keeps its row
 * across shows. Rows whose model is no longer among the market's zones are hidden. _products and
 * _usage are parallel lists, where each entry in _usage says whether the row at the same index is
 * in use.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Zaltanix.IdleMarket.UI.OfficeManager
{
	public class OfficeManagerStatsProductsList : DisplayerBase<MarketModel>
	{
		[SerializeField] private Transform _productsContainer;

		private List<OfficeManagerStatsProductOverview> _products;
		private List<bool> _usage;

		private OfficeManagerStatsProductOverview _prefab;
		
		
		[Inject] protected Zenject.DiContainer Container { get; private set; }

		
		/// <summary>
		/// Needs at least one row already under the container, since the first one found becomes
		/// the template for new rows. GetComponentsInChildren without the include-inactive flag
		/// finds only active rows. Every row found is registered and then hidden.
		/// </summary>
		protected override void InitializeInternal()
		{
			_products = new List<OfficeManagerStatsProductOverview>();
			_usage = new List<bool>();
			
			OfficeManagerStatsProductOverview[] products = _productsContainer.GetComponentsInChildren<OfficeManagerStatsProductOverview>();
			if (_prefab == null)
			{
				_prefab = products[0];
			}
			foreach (OfficeManagerStatsProductOverview product in products)
			{
				RegisterProductOverview(product);
				
				HideProductOverview(product);
			}
		}

		protected override void ShowInternal(MarketModel element)
		{
			OfficeManagerStatsProductOverview productOverviewWithLowestProduction = null;
			OfficeManagerStatsProductOverview productOverviewWithHighestProduction = null;

			// Rows bound to a zone of an earlier market, as before an evolution, are hidden.
			foreach (OfficeManagerStatsProductOverview product in _products)
			{
				if (product.model != null && !element.zones.ContainsValue(product.model))
				{
					HideProductOverview(product);
				}
			}
			
			// Rows are shown by activating their GameObject directly, and each starts as a normal
			// product before the best and worst marks are set. For example, productions of 10, 30
			// and 20 mark the 30 row best and the 10 row worst. Because the comparisons are
			// strict, a tie keeps the first row met.
			foreach (GeneratorModel zone in element.zones.Values)
			{
				if (zone.isShop && zone.IsBuilt)
				{
					OfficeManagerStatsProductOverview productOverview = FindProductOverview(zone);
					if (productOverview == null)
					{
						productOverview = ProvideProductOverview();
					}
					
					productOverview.Show(zone);
					productOverview.AsNormalProduct();

					productOverview.gameObject.SetActive(true);

					if (productOverviewWithLowestProduction == null ||
					    zone.TotalProductionPerMinute < productOverviewWithLowestProduction.model.TotalProductionPerMinute)
					{
						productOverviewWithLowestProduction = productOverview;
					}
					
					if (productOverviewWithHighestProduction == null || 
					    zone.TotalProductionPerMinute > productOverviewWithHighestProduction.model.TotalProductionPerMinute)
					{
						productOverviewWithHighestProduction = productOverview;
					}
				}
			}

			// If one row is both highest and lowest, as with a single built shop or all shops
			// equal, it gets no mark instead of two; with no built shop there is no row.
			if (productOverviewWithHighestProduction == productOverviewWithLowestProduction)
			{
				productOverviewWithHighestProduction?.AsNormalProduct();
			}
			else
			{
				productOverviewWithHighestProduction.AsBestProduct();
				productOverviewWithLowestProduction.AsWorstProduct();
			}
		}
		
		/// <summary>
		/// Adds to both lists together so their indices stay aligned, and the new row starts as
		/// unused.
		/// </summary>
		protected void RegisterProductOverview(OfficeManagerStatsProductOverview product)
		{
			_products.Add(product);
			_usage.Add(false);
		}
		
		protected OfficeManagerStatsProductOverview FindProductOverview(GeneratorModel zone)
		{
			for (int i = 0; i < _products.Count; i++)
			{
				if (_products[i].model == zone)
				{
					return _products[i];
				}
			}

			return null;
		}

		protected OfficeManagerStatsProductOverview ProvideProductOverview()
		{
			OfficeManagerStatsProductOverview productOverview = null;
			for (int i = 0; i < _usage.Count; i++)
			{
				if (productOverview != null)
				{
					break;
				}
				if (_usage[i] == false)
				{
					productOverview = _products[i];
				}
			}

			productOverview = CreateProductOverview();
			RegisterProductOverview(productOverview);
			return productOverview;
		}
		
		protected void UseProductOverview(OfficeManagerStatsProductOverview productOverview)
		{
			int index = _products.IndexOf(productOverview);
			_usage[index] = true;
		}
		
		protected void FreeProductOverview(OfficeManagerStatsProductOverview productOverview)
		{
			int index = _products.IndexOf(productOverview);
			_usage[index] = false;
		}

		/// <summary>
		/// Clones the template into the container and runs Zenject injection over the clone's
		/// GameObject, so its injected members, such as the asset provider, are filled.
		/// </summary>
		protected OfficeManagerStatsProductOverview CreateProductOverview()
		{
			OfficeManagerStatsProductOverview productOverview = Object.Instantiate(_prefab, _productsContainer);
			Container.InjectGameObject(productOverview.gameObject);
			return productOverview;
		}
		
		protected void ShowProductOverview(OfficeManagerStatsProductOverview productOverview)
		{
			productOverview.gameObject.SetActive(true);
			
			UseProductOverview(productOverview);
		}
		
		/// <summary>
		/// Hides the row and marks its entry in _usage as unused, found by the row's index in
		/// _products.
		/// </summary>
		protected void HideProductOverview(OfficeManagerStatsProductOverview productOverview)
		{
			productOverview.gameObject.SetActive(false);
			
			FreeProductOverview(productOverview);
		}
	}
}
