// Stand-in for the engine's asset types (engine host, not rebuilt): art and sound are missing here, so
// these are blank assets that keep what the code sets on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            colors = new Color[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Length in seconds; a blank clip is silent and short.</summary>
        public float length = 1f;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        /// <summary>Kept with the clip; animation is not played, so it never fires.</summary>
        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Vector2 mainTextureOffset;

        public Color GetColor(string name)
        {
            Color c;
            return colors.TryGetValue(name, out c) ? c : Color.white;
        }

        public void SetColor(string name, Color value) { colors[name] = value; }
    }
}
