// Library replacement (working): DOTween shortcut extensions (transform, UI, sprite) that the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- target control

        /// <summary>Kills every running tween of the target without OnComplete (or completes them).</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            var tweens = TweenManager.OfTarget(target);
            foreach (var t in tweens) t.Kill(complete);
            return tweens.Count;
        }

        /// <summary>Jumps every running tween of the target to its end and fires OnComplete.</summary>
        public static int DOComplete(this Component target)
        {
            var tweens = TweenManager.OfTarget(target);
            foreach (var t in tweens) t.Complete();
            return tweens.Count;
        }

        // ---- Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localPosition.x,
                x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z),
                endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z),
                endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localScale.x,
                x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z),
                endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localScale.y,
                y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z),
                endValue, duration);

        /// <summary>Tweens the local Euler angles (the stand-in Quaternion keeps them as set).</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);

        /// <summary>Swings the scale by up to punch and back, ending at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1f) =>
            Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);

        /// <summary>Swings the local Euler angles by up to punch and back, ending at the start rotation.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1f) =>
            Punch(target, () => target.localEulerAngles, v => target.localEulerAngles = v, punch, duration, vibrato,
                elasticity);

        /// <summary>Jolts the local position in x/y by up to strength, fading out, ending at the start position.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f,
            int vibrato = 10)
        {
            var count = Math.Max(1, (int)(vibrato * duration));
            // Seeded by the target's instance id, so every shake of one target takes the same
            // directions, unlike DOTween, whose shake directions are random on each call.
            var random = new System.Random(target.GetInstanceID());
            var directions = new Vector3[count];
            for (var i = 0; i < count; i++)
            {
                var angle = (float)(random.NextDouble() * Math.PI * 2);
                directions[i] = new Vector3(MathF.Cos(angle), MathF.Sin(angle), 0);
            }

            return new ValueTweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v,
                Vector3.one * strength, duration, (start, s, f) =>
                    f >= 1 ? start : start + directions[Math.Min((int)(f * count), count - 1)] * (s.x * (1 - f)))
            {
                EaseKind = Ease.Linear,
            };
        }

        // ---- UI and sprites

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            Float(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Float(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            new ValueTweener<Color>(target, () => target.color, c => target.color = c, endValue, duration,
                Color.LerpUnclamped);

        /// <summary>The slider clamps what is set to its range.</summary>
        public static Tweener DOValue(this Slider target, float endValue, float duration) =>
            Float(target, () => target.value, v => target.value = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            Float(target, () => target.anchoredPosition.x,
                x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Float(target, () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);

        // ---- helpers

        private static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float end,
            float duration) =>
            new ValueTweener<float>(target, getter, setter, end, duration, Mathf.LerpUnclamped);

        private static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end,
            float duration) =>
            new ValueTweener<Vector3>(target, getter, setter, end, duration, Vector3.LerpUnclamped);

        private static Tweener Punch(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 punch, float duration, int vibrato, float elasticity)
        {
            // vibrato swings over the whole duration, shrinking to nothing; swings back past the start are
            // scaled by elasticity.
            var halfSwings = Math.Max(1, vibrato);
            return new ValueTweener<Vector3>(target, getter, setter, punch, duration, (start, p, f) =>
            {
                if (f >= 1) return start;
                var wave = MathF.Sin(f * MathF.PI * halfSwings) * (1 - f);
                if (wave < 0) wave *= Mathf.Clamp01(elasticity);
                return start + p * wave;
            })
            {
                EaseKind = Ease.Linear,
            };
        }

        private static Color WithAlpha(Color c, float a) => new(c.r, c.g, c.b, a);
    }
}
