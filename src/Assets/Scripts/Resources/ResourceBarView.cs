/*
 * Keeps an Image's fillAmount at a Resource's percent: SetResource writes it at once, then again
 * on each onChange.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Resources
{
    public class ResourceBarView : MonoBehaviour
    {
        [SerializeField] private Image fill = default;

        public void SetResource(Resource resource)
        {
            resource.onChange += () => fill.fillAmount = resource.percent;
            fill.fillAmount = resource.percent;
        }
    }
}
