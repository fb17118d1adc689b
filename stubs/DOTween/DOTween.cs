// Stand-in for DOTween and DOTween Pro (DG.Tweening): tweens that run each frame of the host's loop.
// Not DOTween's code: written from the game's calls. Every ease runs linear.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public enum Ease { Linear, InExpo }

    public enum LoopType { Restart, Yoyo }

    public delegate void TweenCallback();

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal bool relative, speedBased, playing = true, killed, yoyo;
        internal int loops = 1, loopsDone;
        internal TweenCallback onComplete;
        /// <summary>Called once when the tween starts after its delay (reads the start value).</summary>
        internal Action begin;
        /// <summary>Applies progress 0..1 (backwards on every other loop of a yoyo).</summary>
        internal Action<float> apply;
        internal Func<float> speedDistance;
        bool begun;

        internal Tween() { DOTween.tweens.Add(this); }

        internal void Tick(float dt)
        {
            if (!playing || killed) return;
            elapsed += dt;
            if (elapsed < delay) return;
            if (!begun)
            {
                begun = true;
                begin?.Invoke();
                if (speedBased && speedDistance != null) duration = duration > 0f ? speedDistance() / duration : 0f;
            }
            float t = duration <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / duration);
            apply?.Invoke(yoyo && loopsDone % 2 == 1 ? 1f - t : t);
            if (t < 1f) return;
            loopsDone++;
            if (loops < 0 || loopsDone < loops) { elapsed = delay; return; }
            playing = false;
            DOTween.tweens.Remove(this);
            onComplete?.Invoke();
        }

        internal void Restart()
        {
            elapsed = 0f;
            loopsDone = 0;
            begun = false;
            killed = false;
            playing = true;
            if (!DOTween.tweens.Contains(this)) DOTween.tweens.Add(this);
        }

        public void Kill()
        {
            killed = true;
            playing = false;
            DOTween.tweens.Remove(this);
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.frameHooks.Add(() => { foreach (var t in tweens.ToList()) t.Tick(Time.deltaTime); });
            Engine.resetHooks.Add(() => tweens.Clear());
        }

        internal static void Init() { }

        public static int Kill(object target)
        {
            var mine = tweens.Where(t => t.target == target).ToList();
            foreach (var t in mine) t.Kill();
            return mine.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetSpeedBased<T>(this T t) where T : Tween { t.speedBased = true; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t) => t != null && t.playing && !t.killed;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            DOTween.Init();
            var tw = new Tweener { target = target, duration = duration };
            float from = 0f, to = 0f;
            tw.begin = () => { from = target.localPosition.y; to = tw.relative ? from + endValue : endValue; };
            tw.apply = p => { var l = target.localPosition; l.y = from + (to - from) * p; target.localPosition = l; };
            return tw;
        }

        /// <summary>Moves by a vector; with SetSpeedBased the duration is read as units a second.</summary>
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            DOTween.Init();
            var tw = new Tweener { target = target, duration = duration, speedDistance = () => byValue.magnitude };
            float done = 0f;
            tw.apply = p => { target.position = target.position + byValue * (p - done); done = p; };
            return tw;
        }

        /// <summary>
        /// The complete argument is ignored, so the tweens are only stopped; in DOTween, passing
        /// true first jumps each tween to its end before killing it.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
    }

    /// <summary>DOTween Pro's animation component: plays a tween of duration and loops. Of its animation
    /// types only Move is here, which moves a RectTransform's anchoredPosition to endValueV3.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public Vector3 endValueV3;
        public float duration = 1f;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay;
        [NonSerialized] public UnityEvent onComplete = new UnityEvent();
        [NonSerialized] public Tween tween;

        void Awake() => CreateTween();

        void CreateTween()
        {
            DOTween.Init();
            tween = new Tween { target = this, duration = duration, loops = loops, yoyo = loopType == LoopType.Yoyo, playing = autoPlay, onComplete = () => onComplete.Invoke() };
            if (animationType != DOTweenAnimationType.Move) return;
            var rect = (RectTransform)transform;
            Vector3 from = rect.anchoredPosition, to = endValueV3;
            tween.apply = p => rect.anchoredPosition = from + (to - from) * p;
        }

        public void DOPlay()
        {
            if (tween == null || tween.killed) CreateTween();
            tween.playing = true;
            if (!DOTween.tweens.Contains(tween)) tween.Restart();
        }

        public void DORestart()
        {
            if (tween == null) CreateTween();
            tween.Restart();
            tween.apply?.Invoke(0f);
        }

        public void DOPause()
        {
            if (tween != null) tween.playing = false;
        }
    }
}

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType { None, Move }
}
