// Stand-in for Unity's Matrix4x4 (engine maths, real behaviour), as far as the code uses it: a
// transform's world-to-local matrix applied to points.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        /// <summary>The matrix times the point (w = 1), divided by the resulting w.</summary>
        public Vector3 MultiplyPoint(Vector3 p)
        {
            float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
            float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
            float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            return w == 0f ? new Vector3(x, y, z) : new Vector3(x / w, y / w, z / w);
        }

        // The affine map taking p to InverseTransformPoint(p): its columns are the images of the axes.
        internal static Matrix4x4 WorldToLocal(Transform t)
        {
            Vector3 o = t.InverseTransformPoint(Vector3.zero);
            Vector3 x = t.InverseTransformPoint(Vector3.right) - o;
            Vector3 y = t.InverseTransformPoint(Vector3.up) - o;
            Vector3 z = t.InverseTransformPoint(Vector3.forward) - o;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = x.x; m.m01 = y.x; m.m02 = z.x; m.m03 = o.x;
            m.m10 = x.y; m.m11 = y.y; m.m12 = z.y; m.m13 = o.y;
            m.m20 = x.z; m.m21 = y.z; m.m22 = z.z; m.m23 = o.z;
            m.m33 = 1f;
            return m;
        }
    }
}
