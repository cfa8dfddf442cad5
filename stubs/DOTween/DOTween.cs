// Stand-in for DG.Tweening (DOTween): colour/fade and shake tweens driven by the host's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal string kind;
        internal float duration;
        internal float elapsed;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        static readonly List<Tween> active = new List<Tween>();

        static Tween()
        {
            Host.Tick += Update;
            Host.Cleared += active.Clear;
        }

        internal static T Start<T>(T t) where T : Tween
        {
            // Unlike DOTween, which lets tweens on the same target run side by side, a new tween
            // here replaces any running one with the same target and kind, and the replaced tween
            // is not completed.
            active.RemoveAll(o => o.target == t.target && o.kind == t.kind);
            active.Add(t);
            if (t.duration <= 0f)
            {
                t.apply(1f);
            }
            return t;
        }

        internal static int Kill(object target, bool complete)
        {
            List<Tween> killed = active.FindAll(o => o.target == target);
            active.RemoveAll(o => o.target == target);
            if (complete)
            {
                foreach (Tween t in killed)
                {
                    t.Finish();
                }
            }
            return killed.Count;
        }

        static void Update()
        {
            foreach (Tween t in active.ToArray())
            {
                if (!active.Contains(t))
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && o == null)
                {
                    active.Remove(t);
                    continue;
                }
                t.elapsed += Time.deltaTime;
                if (t.elapsed < t.duration)
                {
                    // Progress is linear in elapsed time. DOTween's default ease is OutQuad, so
                    // fades and colour changes here run at an even pace instead of slowing toward
                    // the end.
                    t.Step(t.apply, t.elapsed / t.duration);
                }
                else
                {
                    active.Remove(t);
                    t.Finish();
                }
            }
        }

        void Finish()
        {
            Step(apply, 1f);
            if (onComplete != null)
            {
                Step(p => onComplete(), 1f);
            }
        }

        void Step(Action<float> a, float p)
        {
            try
            {
                a(p);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class Tweener : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static readonly System.Random shakeRandom = new System.Random();

        static Tweener Make(object target, string kind, float duration, Action<float> apply)
        {
            return Tween.Start(new Tweener { target = target, kind = kind, duration = duration, apply = apply });
        }

        static Action<float> Fade(Func<Color> get, Action<Color> set, float to)
        {
            float from = get().a;
            return p =>
            {
                Color c = get();
                c.a = Mathf.Lerp(from, to, p);
                set(c);
            };
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Make(target, "fade", duration, Fade(() => target.color, c => target.color = c, endValue));
        }

        public static Tweener DOFade(this UnityEngine.UI.Image target, float endValue, float duration)
        {
            return Make(target, "fade", duration, Fade(() => target.color, c => target.color = c, endValue));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color from = target.color;
            return Make(target, "color", duration, p => target.color = Color.Lerp(from, endValue, p));
        }

        static Action<float> Shake(Func<Vector3> get, Action<Vector3> set, float strength, bool snapping, bool fadeOut)
        {
            Vector3 origin = get();
            return p =>
            {
                if (p >= 1f)
                {
                    set(origin);
                    return;
                }
                float s = fadeOut ? strength * (1f - p) : strength;
                float x = (float)(shakeRandom.NextDouble() * 2 - 1) * s;
                float y = (float)(shakeRandom.NextDouble() * 2 - 1) * s;
                if (snapping)
                {
                    x = Mathf.RoundToInt(x);
                    y = Mathf.RoundToInt(y);
                }
                set(origin + new Vector3(x, y, 0f));
            };
        }

        /// <summary>
        /// vibrato and randomness are ignored. Each frame picks a fresh random offset in x and y,
        /// whereas DOTween uses these arguments to set the number and direction of the shakes.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return Make(target, "shakePosition", duration, Shake(() => target.localPosition, v => target.localPosition = v, strength, snapping, fadeOut));
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return Make(target, "shakeScale", duration, Shake(() => target.localScale, v => target.localScale = v, strength, false, fadeOut));
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return Tween.Kill(target, complete);
        }
    }
}
