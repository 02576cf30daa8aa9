// Stand-in for DOTween: linear tweens of UI values that the engine stand-in's frame loop advances.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        private readonly Component target;
        private readonly float from;
        private readonly float to;
        private readonly float duration;
        private readonly Action<float> setter;
        private readonly TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
        private float elapsed;

        internal Tween(Component target, float from, float to, float duration, Action<float> setter)
        {
            this.target = target;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.setter = setter;
            running.Add(this);
        }

        public bool IsActive() => running.Contains(this);
        /// <summary>
        /// Returns a Task in this stub; in DOTween, WaitForCompletion gives a YieldInstruction and
        /// AsyncWaitForCompletion gives the Task.
        /// </summary>
        public Task WaitForCompletion() => completion.Task;

        internal static void Step(float deltaTime)
        {
            foreach (var tween in running.ToArray())
            {
                tween.elapsed += deltaTime;
                var t = Math.Min(tween.elapsed / tween.duration, 1f);
                // Values move linearly in this stub, whereas DOTween's default ease is OutQuad.
                tween.setter(tween.from + (tween.to - tween.from) * t);
                if (t >= 1f)
                    tween.Kill(false);
            }
        }

        internal static void Kill(Component target, bool complete)
        {
            foreach (var tween in running.FindAll(x => x.target == target))
                tween.Kill(complete);
        }

        private void Kill(bool complete)
        {
            if (complete)
                setter(to);
            running.Remove(this);
            completion.TrySetResult(true);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tween(target, target.alpha, endValue, duration, x => target.alpha = x);

        public static Tween DOFillAmount(this Image target, float endValue, float duration) =>
            new Tween(target, target.fillAmount, endValue, duration, x => target.fillAmount = x);

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            new Tween(target, target.anchoredPosition.y, endValue, duration,
                x => target.anchoredPosition = new Vector2(target.anchoredPosition.x, x));

        public static void DOKill(this Component target, bool complete = false) => Tween.Kill(target, complete);
    }
}
