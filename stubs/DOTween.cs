// Stand-in for DOTween (DG.Tweening): the tweens and shortcuts this game calls, moved by the frames of
// UnityEngine.Host.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public enum Ease { OutQuad, Linear, InQuad, InOutQuad, OutExpo, InBack, OutBack }

    public enum RotateMode { Fast }

    public class Tweener
    {
        static readonly List<Tweener> running = new List<Tweener>();
        readonly UnityEngine.Object _target;
        readonly float _duration;
        readonly Action<float> _apply;
        float _elapsed;
        Ease _ease = Ease.OutQuad;
        Action _onComplete;

        internal Tweener(UnityEngine.Object target, float duration, Action<float> apply)
        {
            _target = target;
            _duration = duration;
            _apply = apply;
            running.Add(this);
        }

        public Tweener SetEase(Ease ease) { _ease = ease; return this; }

        public Tweener OnComplete(Action action) { _onComplete = action; return this; }

        // Jumps to the end value and runs OnComplete, once.
        public void Complete()
        {
            if (running.Remove(this))
            {
                _apply(1f);
                _onComplete?.Invoke();
            }
        }

        internal static void Tick(float deltaTime)
        {
            foreach (Tweener tween in running.ToArray())
            {
                if (!running.Contains(tween))
                    continue;
                if (tween._target == null)
                {
                    running.Remove(tween);
                    continue;
                }
                tween._elapsed += deltaTime;
                if (tween._elapsed >= tween._duration)
                    tween.Complete();
                else
                    tween._apply(Evaluate(tween._ease, tween._elapsed / tween._duration));
            }
        }

        static float Evaluate(Ease ease, float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((back + 1f) * t - back);
                case Ease.OutBack: t -= 1f; return t * t * ((back + 1f) * t + back) + 1f;
                default: return t * (2f - t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 from, Vector3 to, float t) { return from + (to - from) * t; }

        // Random offsets that die out over the duration, back to the start at the end.
        static Vector3 Shake(float strength)
        {
            return new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), Random.Range(-strength, strength));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return new Tweener(target, duration, t => target.localScale = Lerp(start, endValue, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            Vector3 start = target.position;
            return new Tweener(target, duration, t => target.position = new Vector3(start.x, start.y + (endValue - start.y) * t, start.z));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            Vector3 start = target.localPosition;
            return new Tweener(target, duration, t => target.localPosition = new Vector3(start.x + (endValue - start.x) * t, start.y, start.z));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // mode is ignored here, and the Euler angles are interpolated one by one, whereas
            // DOTween's RotateMode.Fast turns the shortest way round.
            Vector3 start = target.localEulerAngles;
            return new Tweener(target, duration, t => target.localEulerAngles = Lerp(start, endValue, t));
        }

        /// <summary>
        /// vibrato is ignored in this stub; DOTween uses it to set how much the shake vibrates.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato)
        {
            Vector3 start = target.localPosition;
            return new Tweener(target, duration, t => target.localPosition = start + Shake(strength * (1f - t))).SetEase(Ease.Linear);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato)
        {
            Vector3 start = target.localEulerAngles;
            return new Tweener(target, duration, t => target.localEulerAngles = start + Shake(strength * (1f - t))).SetEase(Ease.Linear);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color start = target.color;
            return new Tweener(target, duration, t => target.color = Color.Lerp(start, endValue, t));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            Color start = target.color;
            return new Tweener(target, duration, t => target.color = new Color(start.r, start.g, start.b, start.a + (endValue - start.a) * t));
        }
    }
}
