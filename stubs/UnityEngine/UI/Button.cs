// Stand-in for UnityEngine.UI.Selectable and Button (engine UI; rendering and input are not rebuilt):
// clicks are not simulated from pointer input (the host calls the handlers), but onClick.Invoke()
// calls the listeners added with onClick.AddListener.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        Graphic targetGraphic;

        /// <summary>The Image the selectable tints: the graphic on its own object, as the scene sets it
        /// (a blank placeholder's art carried an Image).</summary>
        public Image image
        {
            get
            {
                if (targetGraphic == null)
                    targetGraphic = GetComponent<Graphic>() ?? GetComponent<Image>();
                return targetGraphic as Image;
            }
        }
    }

    public class Button : Selectable
    {
        UnityEvent clickEvent;
        int clickEventOwner;

        /// <summary>Instantiate copies fields; a copy gets its own event, because listeners added at run
        /// time are not copied.</summary>
        public UnityEvent onClick
        {
            get
            {
                if (clickEvent == null || clickEventOwner != GetInstanceID())
                {
                    clickEvent = new UnityEvent();
                    clickEventOwner = GetInstanceID();
                }
                return clickEvent;
            }
        }
    }
}
