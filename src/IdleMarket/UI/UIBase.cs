/*
 * Shared behaviour for the market UI. MarketWindow pairs showing with subscribing and hiding with
 * unsubscribing. MarketMenu adds one-time initialization and routes its close button to UISystem.
 * DisplayerBase ties a widget's subscriptions to Unity's enable and disable. UIAnimations builds
 * DOTween sequences tagged with the id "UI", and Language loads a strings table from a JSON text
 * resource once and caches it. ButtonPriceReactive polls the gem count every frame, and
 * TextLocalize pulls its text from Language when asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zaltanix.IdleMarket.UI.Buttons;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// What menus and popups share: the close button, listening to their events while shown, and
    /// deactivating once their hide animation is over (unless shown again meanwhile).
    /// </summary>
    public abstract class MarketWindow : MonoBehaviour
    {
        public MarketButton closeButton;

        /// <summary>
        /// Guards the internal subscribe and unsubscribe hooks, so a repeated Open or Close never
        /// adds or removes listeners twice.
        /// </summary>
        private bool _subscribed;

        /// <summary>
        /// Set before the hide animation starts, so the animation's completion callback can tell
        /// whether the window was shown again in the meantime.
        /// </summary>
        public bool IsShown { get; private set; }

        protected void Open(UnityEngine.Events.UnityAction onClose)
        {
            IsShown = true;
            gameObject.SetActive(true);
            // Windows without a close button skip this. Close must get the same delegate so that
            // RemoveListener finds it.
            closeButton?.onClick.AddListener(onClose);
            SubscribeToEvents();
        }

        protected void Close(UnityEngine.Events.UnityAction onClose, Func<Sequence> hideAnimation)
        {
            IsShown = false;
            closeButton?.onClick.RemoveListener(onClose);
            UnSubscribeToEvents();
            // The subclass starts its own hide animation; a null result means it has none, and the
            // window is switched off at once.
            Sequence hiding = hideAnimation();
            if (hiding == null)
            {
                gameObject.SetActive(false);
                return;
            }
            // Deactivates only if the window is still hidden when the animation ends; if Open ran
            // during the animation, IsShown is true and SetActive(true) keeps the window on.
            hiding.OnComplete(() => gameObject.SetActive(IsShown));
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

    /// <summary>
    /// Base of the full-screen menus: initialized once, shown with its animation (it then gets the
    /// focus and listens to its events), hidden with its animation.
    /// </summary>
    public abstract class MarketMenu : MarketWindow
    {
        /// <summary>
        /// Injected by Zenject; Show and Hide pass its HideCurrentMenu as the close-button action,
        /// so closing a menu always goes through UISystem.
        /// </summary>
        [Zenject.Inject] protected UISystem UiSystem { get; private set; }

        private bool _initialized;

        /// <summary>
        /// InitializeInternal runs only on the first call and always before Open subscribes to
        /// events; the sequence returned by ShowAnimatedInternal is not kept.
        /// </summary>
        public void Show()
        {
            if (!_initialized)
            {
                _initialized = true;
                InitializeInternal();
            }
            Open(UiSystem.HideCurrentMenu);
            GetFocus();
            ShowAnimatedInternal();
        }

        public void Hide()
        {
            // Passes the same HideCurrentMenu delegate that Open added, so the close button's
            // listener is removed; the lambda lets Close start the hide animation only after
            // unsubscribing.
            Close(UiSystem.HideCurrentMenu, () => HideAnimatedInternal());
        }

        public virtual void GetFocus()
        {
        }

        /// <summary>
        /// The default returns null, meaning no animation; for hiding, null makes Close deactivate
        /// the object immediately.
        /// </summary>
        protected virtual Sequence ShowAnimatedInternal(float duration = 0.2f)
        {
            return null;
        }

        protected virtual Sequence HideAnimatedInternal(float duration = 0.2f)
        {
            return null;
        }
    }

    /// <summary>A widget that shows one model: initialized at its first Show, refreshed at each.</summary>
    public abstract class DisplayerBase<T> : MonoBehaviour
    {
        private bool _initialized;
        private bool _subscribed;

        public T model { get; private set; }

        /// <summary>
        /// Stores the model before anything reads it. It then subscribes if the widget is already
        /// enabled, because OnEnable may have run before initialization and skipped subscribing.
        /// ShowInternal and then Refresh run at every call.
        /// </summary>
        public void Show(T element)
        {
            if (!_initialized)
            {
                _initialized = true;
                InitializeInternal();
            }
            model = element;
            if (isActiveAndEnabled && !_subscribed)
            {
                OnEnable();
            }
            ShowInternal(element);
            Refresh();
        }

        public virtual void Refresh()
        {
        }

        protected abstract void ShowInternal(T element);

        protected virtual void InitializeInternal()
        {
        }

        protected virtual void SubscribeToEventsInternal()
        {
        }

        protected virtual void UnSubscribeToEventsInternal()
        {
        }

        /// <summary>
        /// Unity calls this on enable; before the first Show it does nothing, so subscriptions
        /// never run ahead of InitializeInternal and a model.
        /// </summary>
        private void OnEnable()
        {
            if (_initialized && !_subscribed)
            {
                _subscribed = true;
                SubscribeToEventsInternal();
            }
        }

        /// <summary>
        /// A disabled widget holds no listeners; enabling it again resubscribes through OnEnable.
        /// </summary>
        private void OnDisable()
        {
            if (_subscribed)
            {
                _subscribed = false;
                UnSubscribeToEventsInternal();
            }
        }
    }

    /// <summary>Stock menu animations: fades, and a slide from or to a vertical offset.</summary>
    public static class UIAnimations
    {
        public static Sequence ShowMenu(CanvasGroup header, CanvasGroup[] bodies, float duration)
        {
            return Fade(header, bodies, 1, duration);
        }

        public static Sequence HideMenu(CanvasGroup header, CanvasGroup[] bodies, float duration)
        {
            return Fade(header, bodies, 0, duration);
        }

        /// <summary>
        /// For example, with offsetY 100 the target jumps to y 100 and moves to 0 while fading to
        /// alpha 1; HideVerticalOut goes from 0 to offsetY while fading to 0.
        /// </summary>
        public static Sequence ShowVerticalIn(CanvasGroup target, float duration, float offsetY)
        {
            return Slide(target, duration, offsetY, 0, 1);
        }

        public static Sequence HideVerticalOut(CanvasGroup target, float duration, float offsetY)
        {
            return Slide(target, duration, 0, offsetY, 0);
        }

        private static Sequence Fade(CanvasGroup header, CanvasGroup[] bodies, float alpha, float duration)
        {
            // Every tween is inserted at time 0, so the header and all bodies fade in parallel and
            // the whole sequence lasts duration.
            Sequence sequence = DOTween.Sequence().SetId("UI");
            sequence.Insert(0, header.DOFade(alpha, duration));
            foreach (CanvasGroup body in bodies)
            {
                sequence.Insert(0, body.DOFade(alpha, duration));
            }
            return sequence;
        }

        private static Sequence Slide(CanvasGroup target, float duration, float fromY, float toY, float alpha)
        {
            Sequence sequence = DOTween.Sequence().SetId("UI");
            var rect = target.GetComponent<RectTransform>();
            if (rect != null)
            {
                // A zero-length tween at time 0 snaps the anchor to fromY before the timed move,
                // so the slide starts there whatever the current position is; without a
                // RectTransform only the fade runs.
                sequence.Insert(0, rect.DOAnchorPosY(fromY, 0));
                sequence.Insert(0, rect.DOAnchorPosY(toY, duration));
            }
            sequence.Insert(0, target.DOFade(alpha, duration));
            return sequence;
        }
    }

    /// <summary>The game's texts by key and category, from the strings of the data file; a missing key reads as itself.</summary>
    public static class Language
    {
        /// <summary>
        /// Loaded on the first Get and kept afterwards; a data file without a "strings" entry
        /// caches an empty object, so the file is not parsed again.
        /// </summary>
        private static JObject _strings;

        public static string Get(string key, string category = "UI")
        {
            if (_strings == null)
            {
                TextAsset data = Resources.Load<TextAsset>(Zaltanix.Game.GameStaticModel.DATA_PATH);
                _strings = (JObject)JObject.Parse(data.text)["strings"] ?? new JObject();
            }
            // An unknown category or key falls back to the key itself; for example, Get("UI_OK")
            // with no such entry returns "UI_OK".
            return (string)_strings[category]?[key] ?? key;
        }
    }
}

namespace Zaltanix.IdleMarket.UI.Buttons
{
    public class MarketButton : UnityEngine.UI.Button
    {
    }

    /// <summary>A gem price: its button can be pressed while the player has the gems.</summary>
    public class ButtonPriceReactive : MonoBehaviour
    {
        [SerializeField] private MarketButton _button;
        [SerializeField] private TMPro.TextMeshProUGUI _priceLabel;

        [Zenject.Inject] private Zaltanix.IdleMarket.Market.MarketSystem _marketSystem;

        public double requiredPrice { get; set; }

        /// <summary>
        /// Recomputed on every read from the current gem count; for example, 40 gems against a
        /// price of 50 gives false.
        /// </summary>
        public bool interactable => _marketSystem.GetGems() >= requiredPrice;

        /// <summary>
        /// Polls every frame rather than listening for gem changes, so the button and the label
        /// follow the balance within one frame.
        /// </summary>
        private void Update()
        {
            _button.interactable = interactable;
            _priceLabel.text = requiredPrice.ToString();
        }
    }
}

namespace zaltanix.ui
{
    /// <summary>Writes the text of its key into the label on its object.</summary>
    [RequireComponent(typeof(TMPro.TextMeshProUGUI))]
    public class TextLocalize : MonoBehaviour
    {
        public string key;
        public string category = "UI";

        /// <summary>
        /// The class has no Unity message of its own, so the label changes only when something
        /// calls this; TMP_Text is the base type of the required TextMeshProUGUI.
        /// </summary>
        public void Localize()
        {
            GetComponent<TMPro.TMP_Text>().text = Zaltanix.IdleMarket.UI.Language.Get(key, category);
        }
    }
}
