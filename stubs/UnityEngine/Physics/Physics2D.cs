// Stand-in for UnityEngine.Physics2D and RaycastHit2D (2D physics is NOT rebuilt): gravity is kept
// for the Rigidbody2D step (PhysicsWorld), and raycasts hit the colliders that exist: the enabled
// 2D colliders on active objects whose layer is in the mask (triggers too, as the engine's default
// "queries hit triggers"). A ray that starts inside a collider hits it at its origin, distance 0,
// normal against the ray. The blank scene has no level geometry beyond what the code builds.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity { get { return PhysicsWorld.gravity2D; } set { PhysicsWorld.gravity2D = value; } }

        /// <summary>The nearest hit along the ray, or a hit whose collider is null.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        /// <summary>Every hit along the ray, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f)
                return hits.ToArray();
            foreach (Collider2D c in PhysicsWorld.Colliders2D())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                float t;
                Vector2 normal;
                if (c.Raycast(origin, dir, distance, out t, out normal))
                    hits.Add(new RaycastHit2D(origin + dir * t, normal, t, c));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    public struct RaycastHit2D
    {
        Vector2 hitPoint, hitNormal;
        float hitDistance;
        Collider2D hitCollider;

        internal RaycastHit2D(Vector2 point, Vector2 normal, float distance, Collider2D collider)
        {
            hitPoint = point;
            hitNormal = normal;
            hitDistance = distance;
            hitCollider = collider;
        }

        public Vector2 point { get { return hitPoint; } }
        public Vector2 normal { get { return hitNormal; } }
        public float distance { get { return hitDistance; } }
        public Collider2D collider { get { return hitCollider; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.hitCollider != null; }
    }
}
