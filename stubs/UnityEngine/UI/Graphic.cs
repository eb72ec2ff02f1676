// Stand-in for UnityEngine.UI.Graphic and VertexHelper (engine UI; rendering is not rebuilt): a UI
// element keeps the colour and raycast switch the code sets; no mesh or material is ever built, so
// the dirty marks do nothing and OnPopulateMesh is never called. EventSystem.RaycastAll hits graphics.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial = new Material { name = "Default UI Material" };

        static Graphic() { Stubs.Engine.OnReset += () => defaultMaterial = new Material { name = "Default UI Material" }; }

        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        /// <summary>No material is assigned in the blank scene: every graphic shares the engine's
        /// default UI material, as one without its own material does.</summary>
        public virtual Material material { get { return defaultMaterial; } }

        public virtual void SetMaterialDirty() { }

        public virtual void SetVerticesDirty() { }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    /// <summary>The mesh a graphic would fill; nothing is drawn here.</summary>
    public class VertexHelper
    {
        public void Clear() { }
    }
}
