/*
 * Computes the live store figures on each Refresh call and writes them to the summary labels:
 * total shop income, clients buying, clients served per minute, parking occupancy, average
 * checkout queue and average checkout wait. The last three also pick a normal, warning or critical
 * background from fixed thresholds. Only built zones count. Shop zones feed the income and client
 * figures, and checkout zones feed the queue and wait figures.
 */
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.OfficeManager
{
	public class OfficeManagerStatsSummary : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _clientBenefitLabel;
		[SerializeField] private TextMeshProUGUI _clientsPurchasingLabel;
		[SerializeField] private TextMeshProUGUI _clientAttendedLabel;
		[SerializeField] private TextMeshProUGUI _parkingUsageLabel;
		[SerializeField] private Image _parkingUsageBackground;
		[SerializeField] private TextMeshProUGUI _cashierQueueLabel;
		[SerializeField] private Image _cashierQueueBackground;
		[SerializeField] private TextMeshProUGUI _cashierWaitTimeLabel;
		[SerializeField] private Image _cashierWaitTimeBackground;
		[Header("Resources")]
		[SerializeField] private Sprite _normalBackground;
		[SerializeField] private Sprite _warningBackground;
		[SerializeField] private Sprite _criticalBackground;

		
		[Inject] protected MarketSystem MarketSystem { get; private set; }

	
		public void Refresh()
		{
			double clientBenefit = CalculateClientBenefit();
			int clientsPurchasing = CalculateClientsPurchasing();
			float clientsAttendedByMinute = CalculateClientsAttendedByMinute();
			float parkingUsage = CalculateParkingUsage();
			float cashierQueueLength = CalculateCashierQueueLength();
			float waitTimeInCashier = CalculateWaitTimeInCashier();
			
			_clientBenefitLabel.text = clientBenefit.NumToUnitStr();
			_clientsPurchasingLabel.text = clientsPurchasing.ToString();
			string perMinuteTerm = Language.Get("CM_PER_MIN");
			_clientAttendedLabel.text = string.Format(perMinuteTerm, clientsAttendedByMinute.ToString("N0"));
			_parkingUsageLabel.text = parkingUsage.ToString("P0");
			// Occupancy is a 0 to 1 rate shown as a percent. Below 0.75 is normal, 0.75 up to 0.9
			// is warning, and 0.9 or more is critical, so 0.8 shows as 80 percent on a warning
			// background.
			if (parkingUsage < 0.75f)
			{
				_parkingUsageBackground.sprite = _normalBackground;
			}
			else if (parkingUsage < 0.9f)
			{
				_parkingUsageBackground.sprite = _warningBackground;
			}
			else
			{
				_parkingUsageBackground.sprite = _criticalBackground;
			}
			_cashierQueueLabel.text = cashierQueueLength.ToString("0.##");
			// Queue length is people per built checkout, so 7 people over 2 checkouts gives 3.5,
			// shown as "3.5" on a warning background, since warning runs from 3 up to 4.
			if (cashierQueueLength < 3f)
			{
				_cashierQueueBackground.sprite = _normalBackground;
			}
			else if (cashierQueueLength < 4f)
			{
				_cashierQueueBackground.sprite = _warningBackground;
			}
			else
			{
				_cashierQueueBackground.sprite = _criticalBackground;
			}
			// The plural short-seconds term is used only above 1, so 1 and any value under it take
			// the singular term.
			string timeLabel = waitTimeInCashier > 1 ? Language.Get("CM_SECONDS_SHORT") : Language.Get("CM_SECOND_SHORT");
			_cashierWaitTimeLabel.text = string.Format("{0:0.##} {1}", waitTimeInCashier, timeLabel);
			if (waitTimeInCashier < 3f)
			{
				_cashierWaitTimeBackground.sprite = _normalBackground;
			}
			else if (waitTimeInCashier < 5f)
			{
				_cashierWaitTimeBackground.sprite = _warningBackground;
			}
			else
			{
				_cashierWaitTimeBackground.sprite = _criticalBackground;
			}
		}

		private double CalculateClientBenefit()
		{
			MarketModel marketModel = MarketSystem.GetModel();

			double clientBenefit = 0;
			foreach (GeneratorModel zone in marketModel.zones.Values)
			{
				if (zone.isShop && zone.IsBuilt)
				{
					clientBenefit += zone.GetCurrentProduction();
				}
			}

			return clientBenefit;
		}

		private int CalculateClientsPurchasing()
		{
			return MarketSystem.PeoplePurchasingInMarketCount;
		}
		
		private float CalculateClientsAttendedByMinute()
		{
			MarketModel marketModel = MarketSystem.GetModel();

			float clientsAttendedByMinute = 0;
			foreach (GeneratorModel zone in marketModel.zones.Values)
			{
				if (zone.isShop && zone.IsBuilt)
				{
					clientsAttendedByMinute += zone.ClientsPerMinute;
				}
			}
			
			return clientsAttendedByMinute;
		}

		private float CalculateParkingUsage()
		{
			return MarketSystem.parkingController.OccupancyRate;
		}
		
		private float CalculateCashierQueueLength()
		{
			MarketModel marketModel = MarketSystem.GetModel();

			int peopleInQueue = 0;
			int cashiers = 0;
			foreach (GeneratorModel zone in marketModel.zones.Values)
			{
				if (zone.isCheckout && zone.IsBuilt)
				{
					peopleInQueue += zone.queueCheckout.Count;
					cashiers++;
				}
			}
			
			// With no built checkout the average is 0 rather than a division by zero.
			return cashiers == 0 ? 0 : (float)peopleInQueue / cashiers;
		}

		private float CalculateWaitTimeInCashier()
		{
			MarketModel marketModel = MarketSystem.GetModel();

			float waitTime = 0;
			int cashiers = 0;
			foreach (GeneratorModel zone in marketModel.zones.Values)
			{
				if (zone.isCheckout && zone.IsBuilt)
				{
					// Each checkout adds 60 over its current production, so a production of 20
					// adds 3. The sum is averaged over the built checkouts, and the label shows it
					// as seconds.
					waitTime += 1f / (float)zone.GetCurrentProduction() * 60f;
					cashiers++;
				}
			}

			return cashiers == 0 ? 0 : waitTime / cashiers;
		}
	}
}
