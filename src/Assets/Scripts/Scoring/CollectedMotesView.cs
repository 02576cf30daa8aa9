/*
 * Builds one pooled MoteView per MoteData, then plays them behind a shared fader: Show fades the
 * panel in and awaits each mote view in list order, while Skip finishes the fade and every view at
 * once. Each view's mote-count events are forwarded through this view's own event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Resources;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    public class MoteData
    {
        public Resource startMoteCount;
        public int addedMoteCount;
        public Resource sparkCount;
    }

    public class CollectedMotesView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private PrefabPool moteViewPool;
        [SerializeField] private CanvasGroupFader fader;

        public event Action<MoteData> onMoteCountIncrease;

        private List<MoteView> views = new();

        public void SetData(IEnumerable<MoteData> moteData)
        {
            // Views are appended, not replaced, so a second call adds to the views already listed.
            foreach (var mote in moteData)
            {
                var moteView = moteViewPool.Spawn<MoteView>();
                moteView.SetData(mote);
                moteView.onMoteCountIncrease += OnMoteCountIncrease;
                views.Add(moteView);
            }
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            await fader.Show(cancellationToken);

            foreach (var view in views)
                await view.Show(cancellationToken);
        }

        public void Skip()
        {
            fader.Skip();

            foreach (var motesView in views)
                motesView.Skip();
        }

        private void OnMoteCountIncrease(MoteData moteData)
        {
            // Relays a child's increase so listeners subscribe here rather than to each pooled
            // view.
            onMoteCountIncrease?.Invoke(moteData);
        }
    }
}
