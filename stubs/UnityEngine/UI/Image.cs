// Stand-in for UnityEngine.UI.Image (engine UI; rendering is not rebuilt): keeps the sprite and fill
// amount the code sets.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }

        /// <summary>0..1, clamped as the engine does.</summary>
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }

        /// <summary>The art is missing, so a sprite has no pixel size: the size stays as it is.</summary>
        public void SetNativeSize() { }
    }
}
