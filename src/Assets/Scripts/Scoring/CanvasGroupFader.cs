/*
 * Fades the required CanvasGroup to full opacity over duration; Skip jumps there at once, Hide
 * drops alpha to 0, and autoHide hides it in Awake.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityAsync;
using DG.Tweening;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupFader : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private float duration = 1f;
        [SerializeField] private bool autoHide = true;
        private CanvasGroup canvasGroup;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();

            if (autoHide) Hide();
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            await new WaitForTween(canvasGroup.DOFade(1f, duration)).ConfigureAwait(cancellationToken);
        }

        public void Skip()
        {
            // Passing true completes any running fade before alpha is forced to 1.
            canvasGroup.DOKill(true);
            canvasGroup.alpha = 1f;
        }

        public void Hide()
        {
            canvasGroup.alpha = 0;
        }
    }
}
