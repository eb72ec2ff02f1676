// Stand-in for UnityEngine.UI.ScrollRect (engine UI; layout and scrolling are not rebuilt): keeps the
// scroll position the code sets.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        /// <summary>1 = top, 0 = bottom.</summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
