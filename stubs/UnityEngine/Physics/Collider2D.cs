// Stand-in for UnityEngine.Collider2D and BoxCollider2D (2D physics is NOT rebuilt): the shape is
// kept for bounds, raycasts and trigger overlaps (see PhysicsWorld); nothing collides or pushes.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        protected Collider2D() { PhysicsWorld.Register(this); }

        /// <summary>The world axis-aligned box around the shape (z: the object's depth, no thickness).</summary>
        public abstract Bounds bounds { get; }

        /// <summary>The body it moves with: a Rigidbody2D on its object or a parent.</summary>
        internal Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>Ray (unit direction) against the shape: distance along it and surface normal.</summary>
        internal abstract bool Raycast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal);
    }

    /// <summary>A box of size around offset, placed by the transform's position, rotation and scale.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        // The box as a corner and its two edges in the world plane.
        void Corners(out Vector2 p0, out Vector2 ax, out Vector2 ay)
        {
            Vector2 h = size * 0.5f;
            p0 = transform.TransformPoint(new Vector3(offset.x - h.x, offset.y - h.y, 0f));
            ax = (Vector2)transform.TransformPoint(new Vector3(offset.x + h.x, offset.y - h.y, 0f)) - p0;
            ay = (Vector2)transform.TransformPoint(new Vector3(offset.x - h.x, offset.y + h.y, 0f)) - p0;
        }

        public override Bounds bounds
        {
            get
            {
                Vector2 p0, ax, ay;
                Corners(out p0, out ax, out ay);
                float z = transform.position.z;
                Bounds b = new Bounds(new Vector3(p0.x, p0.y, z), Vector3.zero);
                b.Encapsulate(new Vector3(p0.x + ax.x, p0.y + ax.y, z));
                b.Encapsulate(new Vector3(p0.x + ay.x, p0.y + ay.y, z));
                b.Encapsulate(new Vector3(p0.x + ax.x + ay.x, p0.y + ax.y + ay.y, z));
                return b;
            }
        }

        // Slabs in the box's own coordinates (corner 0, edges 1): the map is linear, so the ray's
        // parameter stays its world distance.
        internal override bool Raycast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = Vector2.zero;
            Vector2 p0, ax, ay;
            Corners(out p0, out ax, out ay);
            double det = (double)ax.x * ay.y - (double)ax.y * ay.x;
            if (Math.Abs(det) < 1e-12)
                return false;
            Vector2 o = origin - p0;
            double[] start = { (o.x * ay.y - o.y * ay.x) / det, (ax.x * o.y - ax.y * o.x) / det };
            double[] step = { (direction.x * ay.y - direction.y * ay.x) / det, (ax.x * direction.y - ax.y * direction.x) / det };
            double near = double.NegativeInfinity, far = double.PositiveInfinity;
            int face = -1;
            bool lowSide = false;
            for (int axis = 0; axis < 2; axis++)
            {
                if (Math.Abs(step[axis]) < 1e-12)
                {
                    if (start[axis] < 0 || start[axis] > 1)
                        return false;
                    continue;
                }
                double t0 = -start[axis] / step[axis], t1 = (1 - start[axis]) / step[axis];
                bool low = t0 < t1;
                if (!low)
                {
                    double swap = t0; t0 = t1; t1 = swap;
                }
                if (t0 > near)
                {
                    near = t0;
                    face = axis;
                    lowSide = low;
                }
                far = Math.Min(far, t1);
            }
            if (near > far || far < 0 || near > maxDistance)
                return false;
            if (near <= 0)
            {
                normal = -direction;
                return true;
            }
            distance = (float)near;
            // The entered face lies along the other edge; its outward normal points away from the box.
            Vector2 along = face == 0 ? ay : ax, across = face == 0 ? ax : ay;
            normal = new Vector2(along.y, -along.x).normalized;
            if (Vector2.Dot(normal, across) > 0f == lowSide)
                normal = -normal;
            return true;
        }
    }
}
