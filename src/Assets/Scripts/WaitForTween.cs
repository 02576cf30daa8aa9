/*
 * An await instruction that counts as complete once its tween is no longer active.
 */
using DG.Tweening;
using UnityAsync;

namespace BeastBreaker
{
    public class WaitForTween : IAwaitInstruction
    {
        private readonly Tween tween;

        public WaitForTween(Tween tween)
        {
            this.tween = tween;
        }

        public bool IsCompleted() => !tween.IsActive();
    }
}
