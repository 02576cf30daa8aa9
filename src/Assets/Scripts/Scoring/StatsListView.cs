/*
 * Lists stats as pooled rows and reveals them in order after a separator fill and a title fade. It
 * raises onStatShown for each row so the owner can add that stat's renown as it appears.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using BeastBreaker.Shared;
using BeastBreaker.Shared.StatTracking;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Scoring
{
    public class StatsListView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private PrefabPool statViewPool = default;
        [SerializeField] private CanvasGroupFader titleFader = default;
        [SerializeField] private Image separator = default;
        
        public event Action<StatData> onStatShown;

        private List<StatView> views = new List<StatView>();

        private void Awake()
        {
            separator.fillAmount = 0;
        }

        /// <summary>
        /// Appends to the views already listed; it does not clear earlier rows.
        /// </summary>
        public void SetData(IEnumerable<StatData> statData)
        {
            foreach (var stat in statData)
            {
                var statView = statViewPool.Spawn<StatView>();
                statView.SetData(stat);
                views.Add(statView);
            }
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            // The one-second fill runs alongside the title fade and is not awaited.
            separator.DOFillAmount(1f, 1f);
            
            await titleFader.Show(cancellationToken);
            
            foreach (var view in views)
            {
                // Raised before the row fades in, so renown is counted as the row starts
                // appearing.
                onStatShown?.Invoke(view.statData);
                
                await view.Show(cancellationToken);
            }
        }

        public void Skip()
        {
            // Killing with completion sets the separator fully filled at once.
            separator.DOKill(true);
            
            titleFader.Skip();
            
            foreach (var view in views)
            {
                // Raised for every row, including ones Show already reported, so the listener
                // receives each stat again.
                onStatShown?.Invoke(view.statData);

                view.Skip();
            }
        }
    }
}
