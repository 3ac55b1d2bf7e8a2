/*
 * Shows the evolution levels as a strip of nodes with a pagination indicator and an "n/total"
 * label. Each time a model is shown, it moves the highlight and the scroll to the market's current
 * evolution. Initialization collects the child nodes, including inactive ones, and dims them all.
 * Select and DeselectCurrent then keep the lit node, the indicator and CurrentSelectedIndex in
 * step.
 */
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Pagination;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Evolution
{
	public class EvolutionLevelsListDisplayer : DisplayerBase<MarketModel>
	{
		[SerializeField] private PaginationIndicator _paginationIndicator;
		[SerializeField] private ScrollRect _scroll;
		[SerializeField] private TextMeshProUGUI _scrollIndexLabel;
		
		protected EvolutionLevelsListNodeDisplayer[] _nodes;

		public int CurrentSelectedIndex { get; private set; }
		
		[Inject] protected MarketSystem MarketSystem { get; private set; }


		protected override void InitializeInternal()
		{
			_paginationIndicator.Initialize();
			_nodes = GetComponentsInChildren<EvolutionLevelsListNodeDisplayer>(true);
			for (int i = 0; i < _nodes.Length; i++)
			{
				var node = _nodes[i];
				node.Show(i);
				node.AsInactive(0.4f);
			}

			// -1 means nothing is selected, so the first DeselectCurrent finds no node in range
			// and leaves the nodes alone.
			CurrentSelectedIndex = -1;
		}

		protected override void ShowInternal(MarketModel element)
		{
			DeselectCurrent(0.4f);
			Select(element.evolution, 0.4f);
		}

		/// <summary>
		/// evolutionLevel is used directly as a node index. The scroll goes to level over
		/// MaxEvolutionLevel, so level 2 of a maximum of 4 scrolls to 0.5 and the label reads 3/5.
		/// </summary>
		public void Select(int evolutionLevel, float duration = 0.4f)
		{
			_nodes[evolutionLevel].AsActive(duration);
			_paginationIndicator.ActivateNode(evolutionLevel, duration);
			float normalizedPosition = evolutionLevel / (float)MarketSystem.MaxEvolutionLevel;
			_scroll.DOHorizontalNormalizedPos(normalizedPosition, duration);
			
			CurrentSelectedIndex = evolutionLevel;

			RefreshIndexLabel();
		}

		public void DeselectCurrent(float duration = 0.4f)
		{
			_paginationIndicator.DeactivateCurrentNode(duration);
			DeselectNode(CurrentSelectedIndex, duration);
		}

		private void DeselectNode(int nodeIndex, float duration)
		{
			if (nodeIndex >= 0 && nodeIndex < _nodes.Length)
			{
				_nodes[nodeIndex].AsInactive(duration);
			}
		}
		
		private void RefreshIndexLabel()
		{
			_scrollIndexLabel.text = (CurrentSelectedIndex + 1) + "/" + (MarketSystem.MaxEvolutionLevel + 1);
		}
	}
}
