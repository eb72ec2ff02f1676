// Stand-in for UnityEngine.EventSystems.EventSystem, BaseEventData, PointerEventData and RaycastResult
// (engine UI; input modules are not rebuilt, so no pointer event is sent from input). RaycastAll does
// the UI raycast for real over a screen-space canvas whose world units are pixels, with no layout
// pass: a graphic's screen rectangle is its RectTransform's world position (x, y) +/- sizeDelta *
// lossyScale / 2 (centred pivot, no rotation).
using System.Collections.Generic;
using Stubs;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        static EventSystem() { Engine.OnReset += enabledSystems.Clear; }

        /// <summary>The most recently enabled event system; null when none is enabled.</summary>
        public static EventSystem current
        {
            get { return enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null; }
        }

        void OnEnable()
        {
            enabledSystems.Remove(this);
            enabledSystems.Add(this);
        }

        void OnDisable() { enabledSystems.Remove(this); }

        /// <summary>Clears the list, then adds every active, enabled graphic with raycastTarget on whose
        /// screen rectangle holds the pointer position, topmost first (last drawn: children over their
        /// parents, later siblings over earlier ones).</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<Graphic> hits = new List<Graphic>();
            foreach (GameObject go in Engine.SceneObjects())
                if (go.transform.parent == null)
                    Collect(go.transform, eventData.position, hits);
            for (int i = hits.Count - 1; i >= 0; i--)
                raycastResults.Add(new RaycastResult { gameObject = hits[i].gameObject });
        }

        /// <summary>Graphics in drawing order: the object's own, then its children's in sibling order.</summary>
        static void Collect(Transform t, Vector2 point, List<Graphic> hits)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            foreach (Component c in t.gameObject.components)
                if (c is Graphic g && !g.destroyed && g.enabled && g.raycastTarget && Contains(t as RectTransform, point))
                    hits.Add(g);
            foreach (Transform child in t.children)
                Collect(child, point, hits);
        }

        static bool Contains(RectTransform rect, Vector2 point)
        {
            if (rect == null)
                return false;
            Vector3 centre = rect.position;
            Vector3 scale = rect.lossyScale;
            float halfWidth = Mathf.Abs(rect.sizeDelta.x * scale.x) / 2f;
            float halfHeight = Mathf.Abs(rect.sizeDelta.y * scale.y) / 2f;
            return halfWidth > 0f && halfHeight > 0f
                && Mathf.Abs(point.x - centre.x) <= halfWidth && Mathf.Abs(point.y - centre.y) <= halfHeight;
        }
    }

    public class BaseEventData
    {
        /// <summary>No caller reads the event system back, so it is not kept.</summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Screen position of the pointer, in pixels.</summary>
        public Vector2 position { get; set; }
    }

    /// <summary>One UI object under the pointer.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
