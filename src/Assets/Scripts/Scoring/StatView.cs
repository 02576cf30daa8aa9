/*
 * Shows one stat row, with its name, its amount and its renown bonus as a whole percentage, and
 * fades it in or completes the fade on skip.
 */
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Shared;
using BeastBreaker.Shared.StatTracking;
using TMPro;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    public class StatView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private CanvasGroupFader fader = default;
        [SerializeField] private TMP_Text nameText = default;
        [SerializeField] private TMP_Text renownText = default;
        
        public StatData statData { get; private set; }
        
        public void SetData(StatData statData)
        {
            this.statData = statData;

            nameText.text = $"{statData.name} - {statData.amount}";
            // Floors the percentage. Example: a value of 0.057 shows as "+5%".
            renownText.text = $"+{Mathf.FloorToInt(statData.CalculatePercentage() * 100)}%";
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            await fader.Show(cancellationToken);
        }

        public void Skip()
        {
            fader.Skip();
        }
    }
}
