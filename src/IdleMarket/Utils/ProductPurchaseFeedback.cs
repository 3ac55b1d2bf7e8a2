/*
 * Animates a product icon that jumps from an origin point to a target and then shrinks away, as
 * one DOTween sequence tagged "Gameplay".
 */
using Zaltanix.Core.Game.AssetsProviders;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Utils
{
    public class ProductPurchaseFeedback : MonoBehaviour
    {
        [SerializeField] private   SpriteRenderer        _icon;
        [SerializeField] private   float                 _scale = 0.25f;
        [Inject] protected         IAssetProvider AssetProvider { get; private set; }

        public Sequence Show(string product, Vector3 origin, Vector3 target, float duration = 1f)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("Gameplay");
            // The sprite is looked up by product name through the injected asset provider when the
            // sequence reaches this callback. Scale is reset here so that an earlier shrink to
            // zero does not carry over.
            sequence.AppendCallback(() =>
            {
                Sprite sprite =AssetProvider.ProvideResourceByName<Sprite>(product);
                _icon.sprite               = sprite;
                _icon.transform.position   = origin;
                _icon.transform.localScale = Vector3.one * _scale;
                Camera   cam       = Camera.main;
                Vector3 direction = (_icon.transform.position - cam.transform.position).normalized;
                _icon.transform.rotation = Quaternion.LookRotation(direction);
            });
            // With a duration of 1, the single jump of height 2 takes 0.9 and the shrink to zero
            // takes the last 0.1.
            sequence.Append(_icon.transform.DOJump(target, 2, 1, duration * 0.9f));
            sequence.Append(_icon.transform.DOScale(0, duration * 0.1f));

            return sequence;
        }
    }
}
