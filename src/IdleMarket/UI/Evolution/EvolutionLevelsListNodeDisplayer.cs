/*
 * Shows an evolution level as a 1-based label, so level 0 reads "Evolution 1". It returns scale
 * tweens to full size for the selected state and to 0.6 for the unselected state.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Evolution
{
    /// <summary>One evolution level of the list: grows when it is the selected one.</summary>
    public class EvolutionLevelsListNodeDisplayer : DisplayerBase<int>
    {
        [SerializeField] private TextMeshProUGUI _label;

        protected override void ShowInternal(int level)
        {
            _label.text = "Evolution " + (level + 1);
        }

        public Sequence AsActive(float duration)
        {
            // Sequences carry the id "UI" so DOTween can address them by that id.
            return DOTween.Sequence().SetId("UI").Append(transform.DOScale(1f, duration));
        }

        public Sequence AsInactive(float duration)
        {
            return DOTween.Sequence().SetId("UI").Append(transform.DOScale(0.6f, duration));
        }
    }
}
