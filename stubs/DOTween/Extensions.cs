// Stand-in for DOTween: the settings extensions (Append, SetId, SetEase, OnComplete, ...), Kill and
// the DO* shortcuts for the engine's components.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Adds the tween at the current end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            s?.AddTween(s.Duration, t);
            return s;
        }

        /// <summary>Runs the callback when playback reaches the current end of the sequence.</summary>
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s?.AddCallback(callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s?.AddInterval(interval);
            return s;
        }

        /// <summary>Adds the tween at an absolute time of the sequence, in parallel with the rest.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s?.AddTween(atPosition, t);
            return s;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null) t.Id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.Ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        /// <summary>Stored only: the engine has no time scale to be independent of.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>Tweens play from their creation, so this changes nothing.</summary>
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is; with complete, it first jumps to its end.</summary>
        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves to the absolute world Y; x and z stay as they are.</summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            Float(target, duration, () => target.position.y, y =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x, y, p.z);
            }, endValue);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, duration, () => target.position, v => target.position = v, endValue);

        /// <summary>Scales localScale to (endValue, endValue, endValue).</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            Vector(target, duration, () => target.localScale, v => target.localScale = v, Vector3.one * endValue);

        /// <summary>
        /// A sequence (whose target is the transform) moving the world position to endValue in
        /// a straight line, plus numJumps arcs of height jumpPower; it lands exactly on endValue.
        /// </summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            int jumps = Math.Max(1, numJumps);
            var arc = new PropertyTweener<Vector3>(target, duration, () => target.position, v => target.position = v, endValue, (a, b, f) =>
            {
                Vector3 v = Lerp(a, b, f);
                float u = f * jumps;
                u -= (float)Math.Floor(u);
                v.y += jumpPower * 4 * u * (1 - u);
                return v;
            });
            Sequence sequence = DOTween.Sequence();
            sequence.Target = target;
            sequence.Append(arc);
            return sequence;
        }

        /// <summary>Interpolates localEulerAngles linearly from their value at the start to endValue.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            Vector(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue);

        /// <summary>Kills the playing tweens whose target is this component (see DOTween.Kill).</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOFade(this TMP_Text target, float endValue, float duration) =>
            Float(target, duration, () => target.alpha, a => target.alpha = a, endValue);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Float(target, duration, () => target.alpha, a => target.alpha = a, endValue);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Float(target, duration, () => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                target.anchoredPosition = new Vector2(p.x, y);
            }, endValue);

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration) =>
            Float(target, duration, () => target.horizontalNormalizedPosition, x => target.horizontalNormalizedPosition = x, endValue);

        private static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float end) =>
            new PropertyTweener<float>(target, duration, get, set, end, Lerp);

        private static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end) =>
            new PropertyTweener<Vector3>(target, duration, get, set, end, Lerp);

        /// <summary>Written so that f = 1 gives exactly b.</summary>
        private static float Lerp(float a, float b, float f) => a * (1 - f) + b * f;

        private static Vector3 Lerp(Vector3 a, Vector3 b, float f) =>
            new Vector3(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f), Lerp(a.z, b.z, f));
    }
}
