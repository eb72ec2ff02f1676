// Stand-in for UnityEngine.Camera (rendering is NOT rebuilt: nothing is drawn). It keeps the values
// the code sets; Camera.main is the first enabled camera on an active object tagged "MainCamera".
using System;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView = 60f;
        public DepthTextureMode depthTextureMode;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }
    }
}
