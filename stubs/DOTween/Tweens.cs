// Stand-in for DOTween: tweens, tweeners and sequences that play on their own (autoplay) and are
// advanced by Engine's frame loop; Engine.Reset kills them all.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutBack,
    }

    /// <summary>Accepted and ignored: rotations interpolate their Euler angles linearly.</summary>
    public enum RotateMode
    {
        Fast,
    }

    public static class DOTween
    {
        private static readonly List<Tween> _playing = new List<Tween>();

        static DOTween()
        {
            Engine.FrameUpdate += Update;
            Engine.Resetting += KillAll;
        }

        public static Sequence Sequence() => new Sequence();

        /// <summary>
        /// Kills the playing top-level tweens whose id or target is the given object and returns
        /// how many. With complete, each first jumps to its end (running its callbacks and
        /// OnComplete); otherwise none of its callbacks run again.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween tween in _playing.ToArray())
            {
                if (tween.IsActive() && (Equals(tween.Id, targetOrId) || Equals(tween.Target, targetOrId)))
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static void Add(Tween tween) => _playing.Add(tween);

        internal static void Remove(Tween tween) => _playing.Remove(tween);

        private static void Update(float deltaTime)
        {
            foreach (Tween tween in _playing.ToArray())
            {
                if (tween.IsActive() && tween.Parent == null) tween.Advance(deltaTime);
            }
        }

        private static void KillAll()
        {
            foreach (Tween tween in _playing.ToArray()) tween.Kill(false);
            _playing.Clear();
        }
    }

    /// <summary>
    /// A tween plays from its creation; one appended or inserted into a sequence is played by that
    /// sequence only. Times are in seconds; Elapsed runs from 0 to Duration.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>Slack for float sums of frame times, so 10 × 0.1 reaches 1.</summary>
        internal const float Epsilon = 1e-4f;

        internal TweenCallback onComplete;
        internal bool isIndependentUpdate;
        private bool _complete;
        private bool _killed;

        internal Tween()
        {
            DOTween.Add(this);
        }

        public object Id { get; internal set; }

        public object Target { get; internal set; }

        public Ease Ease { get; internal set; } = Ease.Linear;

        public abstract float Duration { get; }

        public float Elapsed { get; private set; }

        internal Sequence Parent { get; set; }

        public bool IsComplete() => _complete;

        /// <summary>Neither complete nor killed.</summary>
        public bool IsActive() => !_complete && !_killed;

        internal bool Dead => _killed || (Parent != null && Parent.Dead);

        /// <summary>Sets the animated values for this time (in 0..Duration); false when the target is gone.</summary>
        internal abstract bool Render(float time);

        /// <summary>Moves to the time (clamped to 0..Duration); at the end runs OnComplete once. False when a target is gone.</summary>
        internal bool GoTo(float time)
        {
            float duration = Duration;
            bool atEnd = time >= duration - Epsilon;
            Elapsed = atEnd ? duration : Math.Max(0, time);
            if (TargetLost() || !Render(Elapsed)) return false;
            if (atEnd && !_complete && !Dead)
            {
                _complete = true;
                Invoke(onComplete);
            }
            return true;
        }

        internal void Advance(float deltaTime)
        {
            bool ok;
            try
            {
                ok = GoTo(Elapsed + deltaTime);
            }
            catch (Exception e)
            {
                Engine.Log(LogType.Exception, $"Tween: {e}");
                ok = false;
            }
            if (!ok)
            {
                Kill(false);
            }
            else if (_complete)
            {
                DOTween.Remove(this);
            }
        }

        internal void Kill(bool complete)
        {
            if (_killed) return;
            if (complete && !_complete)
            {
                try
                {
                    GoTo(Duration);
                }
                catch (Exception e)
                {
                    Engine.Log(LogType.Exception, $"Tween: {e}");
                }
            }
            _killed = true;
            DOTween.Remove(this);
        }

        private bool TargetLost()
        {
            switch (Target)
            {
                case Component c:
                    return c.gameObject == null || c.gameObject.destroyed || !c.gameObject.components.Contains(c);
                case GameObject go:
                    return go.destroyed;
                default:
                    return false;
            }
        }

        /// <summary>Runs a callback; an exception is logged and does not stop the tweens.</summary>
        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Engine.Log(LogType.Exception, $"Tween callback: {e}");
            }
        }

        /// <summary>The eased fraction for t in 0..1; every ease gives exactly 0 at 0 and 1 at 1.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutBack:
                    const float s = 1.70158f;
                    t -= 1;
                    return t * t * ((s + 1) * t + s) + 1;
                default:
                    return t;
            }
        }
    }

    /// <summary>Animates one value of its target; the start value is read when it first plays.</summary>
    public abstract class Tweener : Tween
    {
        private readonly float _duration;
        private bool _started;

        internal Tweener(object target, float duration)
        {
            Target = target;
            _duration = Math.Max(0, duration);
        }

        public override float Duration => _duration;

        internal override bool Render(float time)
        {
            if (!_started)
            {
                _started = true;
                Begin();
            }
            Apply(time >= _duration ? 1 : Evaluate(Ease, time / _duration));
            return true;
        }

        internal abstract void Begin();

        internal abstract void Apply(float fraction);
    }

    internal sealed class PropertyTweener<T> : Tweener
    {
        private readonly Func<T> _get;
        private readonly Action<T> _set;
        private readonly T _end;
        private readonly Func<T, T, float, T> _lerp;
        private T _start;

        public PropertyTweener(object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp)
            : base(target, duration)
        {
            _get = get;
            _set = set;
            _end = end;
            _lerp = lerp;
        }

        internal override void Begin() => _start = _get();

        internal override void Apply(float fraction) => _set(_lerp(_start, _end, fraction));
    }

    /// <summary>
    /// A timeline of tweens and callbacks. Append and AppendCallback go at the current end of the
    /// timeline, Insert at an absolute time; each update plays the steps in timeline order,
    /// stopping at each callback reached so the values it sees are those of its time. SetEase
    /// eases the sequence's own time.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private sealed class Step
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Fired;
        }

        private readonly List<Step> _steps = new List<Step>();
        private float _minLength;

        internal Sequence()
        {
        }

        public override float Duration
        {
            get
            {
                float duration = _minLength;
                foreach (Step step in _steps)
                {
                    if (step.Tween != null) duration = Math.Max(duration, step.At + step.Tween.Duration);
                }
                return duration;
            }
        }

        internal void AddTween(float at, Tween tween)
        {
            if (tween == null || tween == this || tween.Parent != null) return;
            DOTween.Remove(tween);
            tween.Parent = this;
            AddStep(new Step { At = Math.Max(0, at), Tween = tween });
        }

        internal void AddCallback(TweenCallback callback)
        {
            AddStep(new Step { At = Duration, Callback = callback });
        }

        internal void AddInterval(float interval)
        {
            _minLength = Duration + Math.Max(0, interval);
        }

        private void AddStep(Step step)
        {
            int index = _steps.FindIndex(s => s.At > step.At);
            _steps.Insert(index < 0 ? _steps.Count : index, step);
            _minLength = Math.Max(_minLength, step.At);
        }

        internal override bool Render(float time)
        {
            float duration = Duration;
            float t = time >= duration ? duration : Math.Max(0, duration * Evaluate(Ease, time / duration));
            while (true)
            {
                int next = _steps.FindIndex(s => s.Callback != null && !s.Fired && s.At <= t + Epsilon);
                float upTo = next < 0 ? t : _steps[next].At;
                int count = next < 0 ? _steps.Count : next;
                for (int i = 0; i < count; i++)
                {
                    Step step = _steps[i];
                    if (step.Tween == null || step.Tween.IsComplete() || step.At > upTo + Epsilon) continue;
                    if (!step.Tween.GoTo(upTo - step.At)) return false;
                    if (Dead) return true;
                }
                if (next < 0) return true;
                _steps[next].Fired = true;
                Invoke(_steps[next].Callback);
                if (Dead) return true;
            }
        }
    }
}
