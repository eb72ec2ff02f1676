// Stand-in for UnityEngine.Canvas (engine UI; rendering and layout are not rebuilt): a screen-space
// canvas whose units are screen pixels, so its scale factor is 1.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get { return 1f; } }

        /// <summary>There is no layout pass to force: positions and sizes are kept as set.</summary>
        public static void ForceUpdateCanvases() { }
    }
}
