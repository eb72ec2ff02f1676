// Stand-in for UnityEngine's 3D physics components (3D physics is NOT rebuilt): Rigidbody, the
// Box/Sphere/Capsule colliders and Collision. Rigidbodies do not move (forces are ignored: ragdolls
// and thrown boards stay where they are) and OnCollisionEnter is never sent, so no Collision is ever
// made. Colliders keep their shape for trigger overlaps: when a trigger's bounds overlap another
// collider's and one of the two has a Rigidbody, OnTriggerEnter/Stay/Exit(Collider) are sent (see
// PhysicsWorld).
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public bool isKinematic;

        /// <summary>Not simulated: the body keeps its place.</summary>
        public void AddForce(Vector3 force, ForceMode mode) { }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        protected Collider() { PhysicsWorld.Register(this); }

        /// <summary>The world axis-aligned box around the shape.</summary>
        public abstract Bounds bounds { get; }

        internal Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        // The world box around a local box, through the transform.
        internal Bounds WorldBounds(Vector3 center, Vector3 size)
        {
            Vector3 h = size * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(center - h), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return WorldBounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    /// <summary>Upright (along the local y axis).</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        public override Bounds bounds { get { return WorldBounds(center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius)); } }
    }

    /// <summary>A contact report; never made, since collisions are not simulated.</summary>
    public class Collision
    {
        public Vector3 impulse { get; internal set; }
    }
}
