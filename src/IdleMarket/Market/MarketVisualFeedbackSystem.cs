/*
 * Takes a feedback object from the gameplay pool by type name and plays its tween. When the tween
 * completes, it hands the object back to the pool for reuse.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.Utils;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>Money above a paying customer and the product jumping to a served one, from the gameplay pool.</summary>
    public class MarketVisualFeedbackSystem : MonoBehaviour
    {
        [Inject(Id = "gameplay")] private GameObjectPool _pool;

        public void ShowMoneyFeedback(double amount, Vector3 worldPosition)
        {
            var feedback = _pool.Provide<MoneyFeedback>(nameof(MoneyFeedback));
            feedback.ShowAndHide(amount, worldPosition).OnComplete(() => _pool.unloadObject(feedback.gameObject));
        }

        public void ShowProductFeedback(string product, Vector3 origin, Vector3 target)
        {
            var feedback = _pool.Provide<ProductPurchaseFeedback>(nameof(ProductPurchaseFeedback));
            feedback.Show(product, origin, target).OnComplete(() => _pool.unloadObject(feedback.gameObject));
        }
    }
}
