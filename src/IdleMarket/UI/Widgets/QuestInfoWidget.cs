/*
 * Shows a short banner with text and icon that drops in and fades in, stays about 2 s, then moves
 * up, fades out and deactivates itself. ShowInfo is the entry point: it cancels any pending timer
 * and running hide, plays the show animation, and starts the timer coroutine that triggers Hide.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class QuestInfoWidget : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI label;
        public Image icon;
        public RectTransform rectTransform;

        private Coroutine _waitAndHideCoroutine;
        private Sequence _hideSequence;

        /// <summary>
        /// The banner rests at y -220 while shown; hiding moves it to -112 (that is -220 + 108).
        /// </summary>
        private const float DURATION = 0.2f;
        private const float POSITION_Y = -220f;
        private const float OFFSET_Y = 108f;
        
        public void ShowInfo(string text,Sprite sprite)
        {
            label.text = text;
            icon.sprite = sprite;
            // A new message restarts the 2 s timer, so rapid calls extend the display instead of
            // hiding it early; a hide still playing is stopped before it deactivates the banner.
            if (_waitAndHideCoroutine != null)
            {
                StopCoroutine(_waitAndHideCoroutine);
                _waitAndHideCoroutine = null;
            }
            _hideSequence?.Kill();
            Show();
            // StartCoroutine needs the object active in the hierarchy; under an inactive parent
            // the banner is hidden at once instead.
            if (gameObject.activeInHierarchy)
            {
                _waitAndHideCoroutine = StartCoroutine(WaitAndHide());
            }
            else
            {
                Hide();
            }
            
        }

        System.Collections.IEnumerator WaitAndHide()
        {
            yield return new WaitForSeconds(2f);
            Hide();
        }
        
        /// <summary>
        /// Snaps to y 0 fully transparent, waits 0.05 s, slides to -220 over 0.2 s, then fades in
        /// over 0.2 s, with each appended step running after the previous one.
        /// </summary>
        private void Show()
        {
            gameObject.SetActive(true);
            var seq = DOTween.Sequence();
            seq.SetId("UI");
            seq.Append(rectTransform.DOAnchorPosY(0,0));
            seq.Append(canvasGroup.DOFade(0, 0));
            seq.AppendInterval(0.05f);
            seq.Append(rectTransform.DOAnchorPosY(POSITION_Y, DURATION));
            seq.Append(canvasGroup.DOFade(1, DURATION));
            seq.SetEase(Ease.OutBack);
        }
        
        public void Hide()
        {
            var seq = DOTween.Sequence();
            seq.SetId("UI");
            seq.Append(rectTransform.DOAnchorPosY(POSITION_Y,0));
            seq.Append(canvasGroup.DOFade(1, 0));
            seq.AppendInterval(0.05f);
            seq.Append(rectTransform.DOAnchorPosY(POSITION_Y + OFFSET_Y,DURATION));
            seq.Append(canvasGroup.DOFade(0, DURATION));
            seq.SetEase(Ease.OutBack);
            seq.OnComplete(HideInmediatly);
            // Kept so ShowInfo can kill this sequence before its OnComplete deactivates a banner
            // that is being shown again.
            _hideSequence = seq;
        }

        public void HideInmediatly()
        {
            gameObject.SetActive(false);
        }
        
    }
}
