// Stands in for DOTween (DG.Tweening): the DO* shortcuts the game calls, Tween/Tweener, Ease, SetEase, OnComplete, Kill.
// A hidden runner object (kept across scenes) advances every live tween each frame by Time.deltaTime;
// at the end the value is set exactly, OnComplete fires once and the tween dies. Kill stops it without OnComplete.
// A tween whose target has been destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutBack }

    public abstract class Tween
    {
        readonly UnityEngine.Object target;
        readonly float duration;
        readonly Func<Action<float>> start;
        Action<float> apply;
        float elapsed;
        /// <summary>
        /// Tweens start with Linear here, whereas DOTween's default ease is OutQuad unless it is
        /// changed.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;
        internal bool done;

        // start reads the from-value when the tween first runs and returns the setter for an eased fraction.
        internal Tween(UnityEngine.Object target, float duration, Func<Action<float>> start)
        {
            this.target = target; this.duration = duration; this.start = start;
            TweenRunner.Add(this);
        }

        // Advances by dt; false once the tween is over (finished, killed or its target destroyed).
        internal bool Step(float dt)
        {
            if (done || target == null) return false;
            apply ??= start();
            elapsed += dt;
            float t = duration > 0 ? Math.Min(1f, elapsed / duration) : 1f;
            apply(Eased(t));
            if (t < 1f) return true;
            done = true;
            onComplete?.Invoke();
            return false;
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutBack: t -= 1f; return t * t * (2.70158f * t + 1.70158f) + 1f;
                default: return t;
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> start) : base(target, duration, start) { }
    }

    class TweenRunner : MonoBehaviour
    {
        static TweenRunner runner;
        readonly List<Tween> live = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            runner.live.Add(t);
        }

        void Update()
        {
            foreach (var t in live.ToArray())
                if (!t.Step(Time.deltaTime)) live.Remove(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete && !t.done) t.Step(float.PositiveInfinity);
            t.done = true;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform tr, Vector3 to, float duration) =>
            new Tweener(tr, duration, () => { var a = tr.localScale; return k => tr.localScale = a + (to - a) * k; });

        public static Tweener DOMoveY(this Transform tr, float to, float duration) =>
            new Tweener(tr, duration, () => { float a = tr.position.y; return k => { var p = tr.position; p.y = a + (to - a) * k; tr.position = p; }; });

        public static Tweener DOLocalMoveX(this Transform tr, float to, float duration) =>
            new Tweener(tr, duration, () => { float a = tr.localPosition.x; return k => { var p = tr.localPosition; p.x = a + (to - a) * k; tr.localPosition = p; }; });

        public static Tweener DOLocalMoveY(this Transform tr, float to, float duration) =>
            new Tweener(tr, duration, () => { float a = tr.localPosition.y; return k => { var p = tr.localPosition; p.y = a + (to - a) * k; tr.localPosition = p; }; });
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform rt, Vector2 to, float duration) =>
            new Tweener(rt, duration, () => { var a = rt.anchoredPosition; return k => rt.anchoredPosition = a + (to - a) * k; });

        public static Tweener DOAnchorPosX(this RectTransform rt, float to, float duration) =>
            new Tweener(rt, duration, () => { float a = rt.anchoredPosition.x; return k => { var p = rt.anchoredPosition; p.x = a + (to - a) * k; rt.anchoredPosition = p; }; });

        public static Tweener DOAnchorPosY(this RectTransform rt, float to, float duration) =>
            new Tweener(rt, duration, () => { float a = rt.anchoredPosition.y; return k => { var p = rt.anchoredPosition; p.y = a + (to - a) * k; rt.anchoredPosition = p; }; });

        public static Tweener DOFillAmount(this Image img, float to, float duration) =>
            new Tweener(img, duration, () => { float a = img.fillAmount; return k => img.fillAmount = a + (to - a) * k; });
    }
}
