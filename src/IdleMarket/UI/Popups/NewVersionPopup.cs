/*
 * Announces a newer version. Version sets the label text, and the show and hide sequences animate
 * a background fade and a vertical content slide. The download button opens the store URL held in
 * GameSettings, and its listener is added and removed through the subscribe overrides.
 */
using zaltanix.corebase;
using Zaltanix.IdleMarket.UI.Buttons;
using zaltanix.video;
using DG.Tweening;
using Zaltanix.IdleMarket.Utils;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class NewVersionPopup : MarketPopup
    {
        [SerializeField]
        private CanvasGroup _background;

        [SerializeField]
        private CanvasGroup _content;

        [SerializeField]
        private TextMeshProUGUI _versionLabel;

        [SerializeField]
        private MarketButton _downloadButton;

        [Inject]
        private GameSettings _gameSettings;

        public string Version
        {
            // Prefixes "v", so a value of 1.4.2 shows as v1.4.2.
            set => _versionLabel.text = "v" + value;
        }

        /// <summary>
        /// The duration is split in half. With the default 0.4 s, the background fades in over 0.2
        /// s, then the content slides in from a -100 offset over the next 0.2 s. The object is
        /// activated first so both tweens play on a visible object.
        /// </summary>
        protected override Sequence ShowInternal(float duration = 0.4f)
        {
            var show = DOTween.Sequence();
            show.AppendCallback(() =>
            {
                gameObject.SetActive(true);
            });
            show.Append(_background.DOFade(1, duration * 0.5f));

            show.Append(UIAnimations.ShowVerticalIn(_content, duration * 0.5f, -100f));
            return show;
        }

        /// <summary>
        /// Runs the show steps in reverse and deactivates the object only after both tweens end, so
        /// the fade-out stays visible.
        /// </summary>
        protected override Sequence HideInternal(float duration = 0.4f)
        {
            Sequence hide = DOTween.Sequence();
            hide.Append(UIAnimations.HideVerticalOut(_content, duration * 0.5f, -100f));
            hide.Append(_background.DOFade(0, duration * 0.5f));
            hide.AppendCallback(() =>
            {
                gameObject.SetActive(false);
            });
            return hide;
        }

        protected override void SubscribeToEventsInternal()
        {
            _downloadButton.onClick.AddListener(OnDownloadButtonClicked);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _downloadButton.onClick.RemoveListener(OnDownloadButtonClicked);
        }

        private void OnDownloadButtonClicked()
        {
            Application.OpenURL(_gameSettings.URL_GOOGLE_PLAY);
        }
    }
}
