/*
 * Shows or hides a node's active marker by tweening its scale to 1 or 0, and returns the DOTween
 * sequence tagged with the "UI" id so callers can chain or wait on it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Pagination
{
    public class PaginationIndicatorNode : MonoBehaviour
    {
        [SerializeField] private Image _activeIndicator;

        #region Events
        public Sequence AsActive(float duration = 0.4f)
        {
            Sequence sequence = DOTween.Sequence().SetId("UI");
            // OutBack briefly overshoots past scale 1 before settling.
            sequence.Append(_activeIndicator.transform.DOScale(1f, duration).SetEase(Ease.OutBack));
            return sequence;
        }

        public Sequence AsInactive(float duration = 0.4f)
        {
            Sequence sequence = DOTween.Sequence().SetId("UI");
            sequence.Append(_activeIndicator.transform.DOScale(0, duration));
            return sequence;
        }
        #endregion
    }
}
