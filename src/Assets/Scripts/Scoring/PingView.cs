/*
 * Floats a pooled ping from its starting anchored position up to targetY, then returns it to its
 * pool.
 */
using DG.Tweening;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    public class PingView : MonoBehaviour
    {
        [SerializeField] private PrefabPool parentPool;
        [SerializeField] private float targetY = 50f;
        [SerializeField] private float duration = 0.2f;

        private Vector2 startPos;
        private RectTransform rectTransform;

        private void Awake()
        {
            rectTransform = transform as RectTransform;
            // Captured once, so every reuse from the pool restarts at the original spot.
            startPos = rectTransform.anchoredPosition;
        }

        /// <summary>
        /// async void: callers fire and forget, as MoteView does.
        /// </summary>
        public async void Animate()
        {
            rectTransform.anchoredPosition = startPos;
            await rectTransform.DOAnchorPosY(targetY, duration).WaitForCompletion();

            parentPool.Despawn(gameObject);
        }
    }
}
