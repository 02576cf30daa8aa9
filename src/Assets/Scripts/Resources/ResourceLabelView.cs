/*
 * Shows a Resource's amount on a TMP_Text, written at once by SetResource and rewritten on each
 * onChange.
 */
using TMPro;
using UnityEngine;

namespace BeastBreaker.Resources
{
    public class ResourceLabelView : MonoBehaviour
    {
        [SerializeField] private TMP_Text label = default;

        public void SetResource(Resource resource)
        {
            resource.onChange += () => label.text = resource.amount.ToString();
            label.text = resource.amount.ToString();
        }
    }
}
