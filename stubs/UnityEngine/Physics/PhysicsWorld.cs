// Stand-in for the engine's physics step (2D and 3D physics are NOT rebuilt): once per fixed step
// (Stubs.Engine.FixedStep, after FixedUpdate) every simulated Rigidbody2D on an active object moves:
// a Dynamic body gets gravity * gravityScale plus the forces added since the last step into its
// velocity, Dynamic and Kinematic bodies move their transform by velocity * dt and turn about z by
// angularVelocity * dt. There is no collision response (bodies pass through colliders) and collision
// messages (OnCollisionEnter...) are not sent; 3D rigidbodies do not move. After the step, triggers
// are found from the colliders' axis-aligned bounds: a pair overlaps when one of the two is a trigger
// and, in 2D, one has a non-static Rigidbody2D, in 3D, one has a Rigidbody (not the same body).
// OnTriggerEnter/Stay/Exit(2D) go to both objects, as the engine does; a pair that stops overlapping
// (also by a collider being disabled, deactivated or destroyed) gets Exit.
using System;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        internal static readonly Vector2 defaultGravity = new Vector2(0f, -9.81f);
        internal static Vector2 gravity2D = defaultGravity;

        static readonly List<Rigidbody2D> bodies2D = new List<Rigidbody2D>();
        static readonly List<Collider2D> colliders2D = new List<Collider2D>();
        static readonly List<Collider> colliders3D = new List<Collider>();
        static Dictionary<long, Component[]> touching2D = new Dictionary<long, Component[]>();
        static Dictionary<long, Component[]> touching3D = new Dictionary<long, Component[]>();

        static PhysicsWorld()
        {
            Engine.FixedStep += Step;
            Engine.OnReset += () =>
            {
                gravity2D = defaultGravity;
                bodies2D.Clear();
                colliders2D.Clear();
                colliders3D.Clear();
                touching2D.Clear();
                touching3D.Clear();
            };
        }

        internal static void Register(Rigidbody2D body) { bodies2D.Add(body); }

        internal static void Register(Collider2D collider) { colliders2D.Add(collider); }

        internal static void Register(Collider collider) { colliders3D.Add(collider); }

        static bool Alive(Component c)
        {
            return !c.destroyed && c.owner != null && !c.owner.destroyed && c.owner.activeInHierarchy;
        }

        /// <summary>The enabled 2D colliders on active objects that take part in physics (a collider on a
        /// body that is not simulated takes no part, as in the engine).</summary>
        internal static List<Collider2D> Colliders2D()
        {
            colliders2D.RemoveAll(c => c.destroyed);
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in colliders2D)
            {
                if (!c.enabled || !Alive(c))
                    continue;
                Rigidbody2D body = c.attachedRigidbody;
                if (body == null || body.simulated)
                    found.Add(c);
            }
            return found;
        }

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            bodies2D.RemoveAll(b => b.destroyed);
            foreach (Rigidbody2D body in bodies2D.ToArray())
                if (Alive(body))
                    body.Integrate(dt);
            Triggers2D();
            Triggers3D();
        }

        static void Triggers2D()
        {
            List<Collider2D> list = Colliders2D();
            Rigidbody2D[] body = list.ConvertAll(c => c.attachedRigidbody).ToArray();
            Bounds[] box = list.ConvertAll(c => c.bounds).ToArray();
            Dictionary<long, Component[]> now = new Dictionary<long, Component[]>();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                {
                    Collider2D a = list[i], b = list[j];
                    if (!a.isTrigger && !b.isTrigger)
                        continue;
                    if (body[i] == body[j] || !Moves(body[i]) && !Moves(body[j]))
                        continue;
                    Bounds ba = box[i], bb = box[j];
                    if (ba.min.x <= bb.max.x && bb.min.x <= ba.max.x && ba.min.y <= bb.max.y && bb.min.y <= ba.max.y)
                        now[Key(a, b)] = new Component[] { a, b };
                }
            Deliver(touching2D, now, "OnTriggerEnter2D", "OnTriggerStay2D", "OnTriggerExit2D");
            touching2D = now;
        }

        static bool Moves(Rigidbody2D body) { return body != null && body.bodyType != RigidbodyType2D.Static; }

        static void Triggers3D()
        {
            colliders3D.RemoveAll(c => c.destroyed);
            List<Collider> list = colliders3D.FindAll(Alive);
            Rigidbody[] body = list.ConvertAll(c => c.attachedRigidbody).ToArray();
            Bounds[] box = list.ConvertAll(c => c.bounds).ToArray();
            Dictionary<long, Component[]> now = new Dictionary<long, Component[]>();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                {
                    Collider a = list[i], b = list[j];
                    if (!a.isTrigger && !b.isTrigger)
                        continue;
                    if (body[i] == body[j])
                        continue;
                    Bounds ba = box[i], bb = box[j];
                    if (ba.min.x <= bb.max.x && bb.min.x <= ba.max.x && ba.min.y <= bb.max.y && bb.min.y <= ba.max.y &&
                        ba.min.z <= bb.max.z && bb.min.z <= ba.max.z)
                        now[Key(a, b)] = new Component[] { a, b };
                }
            Deliver(touching3D, now, "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit");
            touching3D = now;
        }

        static long Key(Object a, Object b)
        {
            int x = Math.Min(a.GetInstanceID(), b.GetInstanceID()), y = Math.Max(a.GetInstanceID(), b.GetInstanceID());
            return ((long)x << 32) | (uint)y;
        }

        // Exits first (a rider leaving one zone for the next ends up inside the next), then enters, then
        // stays for pairs that were already touching.
        static void Deliver(Dictionary<long, Component[]> before, Dictionary<long, Component[]> now, string enter, string stay, string exit)
        {
            foreach (KeyValuePair<long, Component[]> pair in before)
                if (!now.ContainsKey(pair.Key))
                    Send(pair.Value, exit);
            foreach (KeyValuePair<long, Component[]> pair in now)
                if (!before.ContainsKey(pair.Key))
                    Send(pair.Value, enter);
            foreach (KeyValuePair<long, Component[]> pair in now)
                if (before.ContainsKey(pair.Key))
                    Send(pair.Value, stay);
        }

        // To each collider's object, and to its rigidbody's object when that is another one; the argument
        // is the other collider.
        static void Send(Component[] pair, string message)
        {
            for (int k = 0; k < 2; k++)
            {
                Component self = pair[k], other = pair[1 - k];
                if (self.owner == null || self.owner.destroyed)
                    continue;
                Engine.SendMessage(self.owner, message, other);
                Component body = self is Collider2D c2 ? (Component)c2.attachedRigidbody : ((Collider)self).attachedRigidbody;
                if (body != null && body.owner != self.owner)
                    Engine.SendMessage(body.owner, message, other);
            }
        }
    }
}
