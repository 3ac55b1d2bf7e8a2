// Stand-in for UnityEngine.Events and UnityEngine.UI: controls that hold their state (texts,
// sprites, slider value, listeners); Engine.Tap clicks a Button, Engine.Look prints what they show.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>Listeners added while a scene is built are the inspector's (persistent): a clone keeps them.</summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        private readonly List<UnityAction> _persistent = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
            if (Engine.IsBuildingScene) _persistent.Add(call);
        }

        internal void CopyPersistent(UnityEvent from, Func<object, object> remap)
        {
            foreach (UnityAction call in from._persistent)
            {
                object target = call.Target == null ? null : remap(call.Target);
                AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method));
            }
        }

        /// <summary>Delegates compare by method and target, so a new method-group delegate removes the old one.</summary>
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);

        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        /// <summary>No mesh is built here.</summary>
        public void Clear()
        {
        }
    }

    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;

        internal override string Describe() => $"\"{text}\"";

        internal override bool TakeText(string typed)
        {
            text = typed;
            return true;
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        internal override string Describe() => sprite == null ? null : $"<{sprite.name}>";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        internal override string Describe() => interactable ? "[button]" : "[button, disabled]";
    }

    public class Slider : Selectable
    {
        private float _value;

        /// <summary>Clamped to 0..1, the slider's default range.</summary>
        public float value
        {
            get => _value;
            set => _value = Mathf.Clamp(value, 0, 1);
        }

        internal override string Describe() => "slider=" + _value.ToString("0.00", CultureInfo.InvariantCulture);
    }

    public class Toggle : Selectable
    {
    }

    public class ScrollRect : MonoBehaviour
    {
        public float horizontalNormalizedPosition { get; set; }
    }
}
