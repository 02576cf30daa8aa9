/*
 * Animates one mote counter: after fading in, Show spends each added mote by spawning a ping,
 * raising onMoteCountIncrease and tweening the fill. Skip raises the event for every unspent mote
 * and snaps the fill, so listeners get the same count of increases either way.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Resources;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Scoring
{
    public class MoteView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private CanvasGroupFader fader;
        [SerializeField] private ResourceLabelView sparkCount;
        [SerializeField] private Image moteCountFill;
        [SerializeField] private float delayBetweenMoteCount = 0.05f;

        [SerializeField] private PrefabPool pingsPool;

        public event Action<MoteData> onMoteCountIncrease;

        private MoteData moteData;
        /// <summary>
        /// Motes not yet reported; Show and Skip both drain it, so no increase is raised twice.
        /// </summary>
        private int remainingMotes;

        public void SetData(MoteData moteData)
        {
            this.moteData = moteData;
            sparkCount.SetResource(moteData.sparkCount);
            moteCountFill.fillAmount = moteData.startMoteCount.percent;
            remainingMotes = moteData.addedMoteCount;
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            await fader.Show(cancellationToken);

            while (remainingMotes > 0)
            {
                var ping = pingsPool.Spawn<PingView>();
                ping.Animate();
                
                remainingMotes--;
                onMoteCountIncrease?.Invoke(moteData);
                // Percent is read after the event fires, so a listener's change to startMoteCount
                // is what the fill moves to; e.g. with delayBetweenMoteCount 0.05, ten motes take
                // about half a second.
                await new WaitForTween(moteCountFill.DOFillAmount(moteData.startMoteCount.percent,
                    delayBetweenMoteCount)).ConfigureAwait(cancellationToken);

                if (moteData.startMoteCount.isAtMax)
                    moteCountFill.fillAmount = 0f;
            }
        }

        public void Skip()
        {
            fader.Skip();
            moteCountFill.DOKill(true);

            for (var i = 0; i < remainingMotes; i++)
                onMoteCountIncrease?.Invoke(moteData);
            remainingMotes = 0;
            moteCountFill.fillAmount = moteData.startMoteCount.percent;
        }
    }
}
