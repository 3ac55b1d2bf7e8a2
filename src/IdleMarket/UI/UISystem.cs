using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Popups;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>The market's menus, popups and reward effects.</summary>
    public class UISystem : MonoBehaviour
    {
        public WaitingServerResponsePopup waitingServerResponsePopup;
        public PopupNotice noticePopup;
        public ParticleSystem gemsExplosion;
        public ParticleSystem moneyExplosion;
        public RectTransform effectsLayer;

        [Inject] private MarketSystem _marketSystem;

        private UIPopups _popups;
        private UIEffects _effects;

        public UIPopups Popups => _popups ??= new UIPopups(this);

        public UIEffects Effects => _effects ??= new UIEffects(this, _marketSystem);
    }

    /// <summary>The popup stack: each Show puts a popup on top, HideCurrentPopup closes the top one.</summary>
    public class UIPopups
    {
        private const float NOTICE_TIME = 2f;

        private readonly UISystem _ui;
        private readonly List<MarketPopup> _stack = new List<MarketPopup>();

        public UIPopups(UISystem ui)
        {
            _ui = ui;
        }

        public MarketPopup Current => _stack.Count > 0 ? _stack[_stack.Count - 1] : null;

        public void Show(MarketPopup popup)
        {
            _stack.Add(popup);
            popup.Show();
        }

        public void HideCurrentPopup()
        {
            MarketPopup popup = Current;
            if (popup != null)
            {
                _stack.RemoveAt(_stack.Count - 1);
                popup.Hide();
            }
        }

        /// <summary>A popup closed by its own button leaves the stack.</summary>
        public void Closed(MarketPopup popup)
        {
            _stack.Remove(popup);
        }

        public void ShowWaitingServerResponsePopup()
        {
            Show(_ui.waitingServerResponsePopup);
        }

        /// <summary>A notice with the text of that key, over everything, gone after a while.</summary>
        public void ShowNoticePopup(string messageKey)
        {
            PopupNotice notice = _ui.noticePopup;
            notice.OnShow(Language.Get(messageKey));
            DOTween.Sequence().SetId("UI").AppendInterval(NOTICE_TIME).AppendCallback(() => notice.gameObject.SetActive(false));
        }
    }

    /// <summary>
    /// Reward feedback: explosions, and amounts flying to the counters; money is credited when it
    /// lands, gems only shown (their credit is the caller's).
    /// </summary>
    public class UIEffects
    {
        private const float FLY_TIME = 0.6f;

        private readonly UISystem _ui;
        private readonly MarketSystem _marketSystem;

        public UIEffects(UISystem ui, MarketSystem marketSystem)
        {
            _ui = ui;
            _marketSystem = marketSystem;
        }

        public void ShowGemsExplosion()
        {
            _ui.gemsExplosion.Play();
        }

        public void ShowMoneyExplosion()
        {
            _ui.moneyExplosion.Play();
        }

        public void AddGemsAnimated(int amount, Vector3 from)
        {
            Fly($"+{amount} gems", from, null);
        }

        public void AddMoneyAnimated(double amount, Vector3 from)
        {
            Fly("+" + amount.NumToUnitStr(), from, () => _marketSystem.AddMoneyAmount(amount));
        }

        private void Fly(string text, Vector3 from, TweenCallback landed)
        {
            var label = new GameObject("Reward").AddComponent<TextMeshProUGUI>();
            label.transform.SetParent(_ui.effectsLayer, false);
            label.text = text;
            label.transform.position = from;
            label.transform.DOMove(_ui.effectsLayer.position, FLY_TIME).OnComplete(() =>
            {
                landed?.Invoke();
                Object.Destroy(label.gameObject);
            });
        }
    }
}

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>Base popup: shown and hidden with its animation; its close button closes it.</summary>
    public class MarketPopup : MonoBehaviour
    {
        public MarketButton closeButton;

        private bool _initialized;
        private bool _subscribed;
        private bool _shown;

        public void Show()
        {
            if (!_initialized)
            {
                _initialized = true;
                InitializeInternal();
            }
            _shown = true;
            gameObject.SetActive(true);
            SubscribeToEvents();
            closeButton?.onClick.AddListener(OnCloseButtonClicked);
            ShowInternal();
        }

        public void Hide()
        {
            _shown = false;
            closeButton?.onClick.RemoveListener(OnCloseButtonClicked);
            UnSubscribeToEvents();
            Sequence hiding = HideInternal();
            if (hiding == null)
            {
                gameObject.SetActive(false);
                return;
            }
            hiding.OnComplete(() => gameObject.SetActive(_shown));
        }

        private void OnCloseButtonClicked()
        {
            OnCloseButtonClickedInternal();
            FindObjectOfType<UISystem>()?.Popups.Closed(this);
            Hide();
        }

        protected virtual void InitializeInternal()
        {
        }

        protected virtual void SubscribeToEventsInternal()
        {
        }

        protected virtual void UnSubscribeToEventsInternal()
        {
        }

        protected virtual void OnCloseButtonClickedInternal()
        {
        }

        protected virtual Sequence ShowInternal(float duration = 0.2f)
        {
            return null;
        }

        protected virtual Sequence HideInternal(float duration = 0.2f)
        {
            return null;
        }

        /// <summary>Listens once, however often it is called.</summary>
        protected void SubscribeToEvents()
        {
            if (!_subscribed)
            {
                _subscribed = true;
                SubscribeToEventsInternal();
            }
        }

        protected void UnSubscribeToEvents()
        {
            if (_subscribed)
            {
                _subscribed = false;
                UnSubscribeToEventsInternal();
            }
        }
    }
}
