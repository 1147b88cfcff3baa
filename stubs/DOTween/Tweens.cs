// Library replacement (working): DOTween tweens over engine frames — Tween, Tweener, Sequence, DOTween, DOVirtual, eases.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Holds only a few of DOTween's eases; DOTween also defines others, such as InCubic and
    /// OutBounce, which have no value here.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        OutCubic,
        OutQuint,
        InBack,
        OutBack,
    }

    /// <summary>
    /// Lacks DOTween's Incremental loop type; only Restart and Yoyo exist here.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    /// <summary>
    /// A tween: waits its delay, captures its start value, then plays its loops over frames. Ended once
    /// completed or killed; Kill/Complete on an ended tween do nothing.
    /// </summary>
    public abstract class Tween
    {
        internal object Target;
        internal float Duration;
        internal float Delay;
        internal int Loops = 1;
        internal LoopType LoopKind;
        internal Ease EaseKind = Ease.OutQuad;
        internal bool IgnoreTimeScale;
        internal TweenCallback Completed;
        internal Sequence Owner;
        internal bool Ended;
        private float _elapsed;
        private bool _started;

        /// <summary>Delay plus all loops; an endless tween counts one loop inside a sequence.</summary>
        internal float FullDuration => Delay + Duration * Math.Max(Loops, 1);

        internal bool TargetGone => Target is UnityEngine.Object o && o == null;

        /// <summary>Stops the tween without OnComplete (or completes it when complete is true).</summary>
        public void Kill(bool complete = false)
        {
            if (Ended || Owner != null) return;
            if (complete)
            {
                Complete();
                return;
            }

            Ended = true;
        }

        /// <summary>Jumps to the end value and fires OnComplete.</summary>
        public void Complete()
        {
            if (Ended || Owner != null) return;
            if (TargetGone)
            {
                Ended = true;
                return;
            }

            Finish();
        }

        internal void Step(float deltaTime)
        {
            if (Ended) return;
            if (TargetGone)
            {
                Ended = true;
                return;
            }

            Goto(_elapsed + (IgnoreTimeScale ? deltaTime : deltaTime * Time.timeScale));
        }

        /// <summary>Moves to a time counted from creation (delay included).</summary>
        internal void Goto(float time)
        {
            if (Ended) return;
            _elapsed = time;
            if (time < Delay) return;
            if (!_started)
            {
                _started = true;
                Startup();
            }

            var t = time - Delay;
            if (Duration <= 0 || (Loops >= 0 && t >= Duration * Loops))
            {
                Finish();
                return;
            }

            var loop = (int)(t / Duration);
            if (Loops > 0 && loop >= Loops) loop = Loops - 1;
            Render(loop, Mathf.Clamp(t - loop * Duration, 0, Duration));
        }

        private void Finish()
        {
            if (!_started)
            {
                _started = true;
                Startup();
            }

            Render(Math.Max(Loops, 1) - 1, Duration);
            if (Ended) return;
            Ended = true;
            Completed?.Invoke();
        }

        private void Render(int loop, float position)
        {
            if (LoopKind == LoopType.Yoyo && loop % 2 == 1) position = Duration - position;
            Apply(position);
        }

        /// <summary>Captures the start value.</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at a position within one loop (0..Duration).</summary>
        internal abstract void Apply(float position);
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A value tween: start read by the getter at start-up, eased, mixed by the mix function.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _mix;
        private readonly T _end;
        private T _start;

        public ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration,
            Func<T, T, float, T> mix)
        {
            Target = target;
            _getter = getter;
            _setter = setter;
            _end = end;
            _mix = mix;
            Duration = duration;
            TweenManager.Add(this);
        }

        internal override void Startup() => _start = _getter();

        internal override void Apply(float position)
        {
            var fraction = Duration > 0 ? position / Duration : 1f;
            _setter(_mix(_start, _end, EaseMath.Evaluate(EaseKind, fraction)));
        }
    }

    /// <summary>A timeline of tweens and callbacks; the nested tweens are played by the sequence.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float Start;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Fired;
        }

        private readonly List<Item> _items = new();
        private float _lastStart;

        internal Sequence()
        {
            EaseKind = Ease.Linear;
            TweenManager.Add(this);
        }

        public Sequence Append(Tween t)
        {
            _lastStart = Duration;
            return Insert(Duration, t);
        }

        /// <summary>Plays the tween alongside the last appended (or joined) one.</summary>
        public Sequence Join(Tween t) => Insert(_lastStart, t);

        public Sequence AppendCallback(TweenCallback callback)
        {
            _items.Add(new Item { Start = Duration, Callback = callback });
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            Duration += interval;
            return this;
        }

        private Sequence Insert(float start, Tween t)
        {
            if (t == null) return this;
            t.Owner = this;
            _items.Add(new Item { Start = start, Tween = t });
            Duration = Math.Max(Duration, start + t.FullDuration);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float position)
        {
            foreach (var item in _items.ToArray())
            {
                if (Ended) return;
                if (position < item.Start) continue;
                if (item.Tween != null)
                {
                    if (item.Tween.TargetGone) item.Tween.Ended = true;
                    else item.Tween.Goto(position - item.Start);
                }
                else if (!item.Fired)
                {
                    item.Fired = true;
                    item.Callback?.Invoke();
                }
            }
        }
    }

    /// <summary>A delay that fires a callback as its OnComplete.</summary>
    internal sealed class DelayTween : Tween
    {
        public DelayTween(float delay, TweenCallback callback, bool ignoreTimeScale)
        {
            Duration = delay;
            Completed = callback;
            IgnoreTimeScale = ignoreTimeScale;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float position)
        {
        }
    }

    /// <summary>Plays the top-level tweens in creation order once a frame, on EngineLoop.TweenStep.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new();

        static TweenManager()
        {
            EngineLoop.TweenStep += Update;
            EngineLoop.OnReset += () => _tweens.Clear();
        }

        internal static void Add(Tween t) => _tweens.Add(t);

        /// <summary>The running top-level tweens of a target (tweens inside sequences are not counted).</summary>
        internal static List<Tween> OfTarget(object target) =>
            _tweens.FindAll(t => !t.Ended && t.Owner == null && ReferenceEquals(t.Target, target));

        private static void Update(float deltaTime)
        {
            // Tweens created during this step start in the next frame.
            var count = _tweens.Count;
            for (var i = 0; i < count && i < _tweens.Count; i++)
            {
                var t = _tweens[i];
                if (t.Ended || t.Owner != null) continue;
                try
                {
                    t.Step(deltaTime);
                }
                catch (Exception e)
                {
                    t.Ended = true;
                    Debug.LogException(e);
                }
            }

            _tweens.RemoveAll(t => t.Ended || t.Owner != null);
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new();

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new ValueTweener<int>(null, getter, setter, endValue, duration,
                (a, b, f) => Mathf.RoundToInt(a + (b - a) * f));

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new ValueTweener<float>(null, getter, setter, endValue, duration, Mathf.LerpUnclamped);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            new DelayTween(delay, callback, ignoreTimeScale);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseKind = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        /// <summary>-1 loops until killed.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.Loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.LoopKind = loopType;
            return t.SetLoops(loops);
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.Completed = action;
            return t;
        }
    }

    /// <summary>The standard Penner easing curves over 0..1.</summary>
    internal static class EaseMath
    {
        private const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            const float halfPi = MathF.PI / 2;
            switch (ease)
            {
                case Ease.OutSine: return MathF.Sin(t * halfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.OutCubic: return 1 - MathF.Pow(1 - t, 3);
                case Ease.OutQuint: return 1 - MathF.Pow(1 - t, 5);
                case Ease.InBack: return t * t * ((Overshoot + 1) * t - Overshoot);
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((Overshoot + 1) * t + Overshoot) + 1;
                default: return t;
            }
        }
    }
}
