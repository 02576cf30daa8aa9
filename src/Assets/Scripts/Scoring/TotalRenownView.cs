/*
 * Groups the renown total and next-level labels with the level bar. Show fades all of its faders
 * in at the same time, and SetResources binds the displays to resource objects that the controller
 * keeps updating afterwards.
 */
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    public class TotalRenownView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private CanvasGroupFader[] faders = default;
        [SerializeField] private ResourceLabelView totalRenownView = default;
        [SerializeField] private ResourceLabelView nextLevelView = default;
        [SerializeField] private ResourceBarView renownBarView = default;

        public async Task Show(CancellationToken cancellationToken)
        {
            // All fades start at once; Show completes when the last one finishes, and at once if
            // the array is empty.
            var tasks = new Task[faders.Length];
            for (int i = 0; i < faders.Length; i++)
            {
                tasks[i] = faders[i].Show(cancellationToken);
            }
            await Task.WhenAll(tasks);
        }

        public void Skip()
        {
            foreach (var fader in faders)
            {
                fader.Skip();
            }
        }

        /// <summary>
        /// Binds the displays to the passed objects, so later gains and SetAmount calls on them
        /// drive the labels and bar.
        /// </summary>
        public void SetResources(Resource totalRenown, Resource nextLevel, Resource actualRenown)
        {
            totalRenownView.SetResource(totalRenown);
            nextLevelView.SetResource(nextLevel);
            renownBarView.SetResource(actualRenown);
        }
    }
}
