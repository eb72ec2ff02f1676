// Stand-in for UnityEngine.Rigidbody2D (2D physics is NOT rebuilt): on each fixed step a simulated
// Dynamic body on an active object gets velocity += (gravity * gravityScale + force / mass) * dt, and
// Dynamic and Kinematic bodies move their transform by velocity * dt and turn about z by
// angularVelocity * dt (see PhysicsWorld). Nothing stops a body: there is no collision response.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        const float mass = 1f;
        Vector2 force;
        bool moving;
        Vector2 target;

        public Vector2 velocity;
        /// <summary>Degrees per second about z.</summary>
        public float angularVelocity;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        /// <summary>When false the body and its colliders take no part in physics, raycasts included.</summary>
        public bool simulated = true;

        public Rigidbody2D() { PhysicsWorld.Register(this); }

        /// <summary>Force: applied over the next step; Impulse: a change of velocity now.</summary>
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
                return;
            if (mode == ForceMode2D.Impulse)
                velocity += f / mass;
            else
                force += f;
        }

        /// <summary>Puts the body at the position on the next step (in place of that step's move).</summary>
        public void MovePosition(Vector2 position)
        {
            moving = true;
            target = position;
        }

        internal void Integrate(float dt)
        {
            if (!simulated)
            {
                force = Vector2.zero;
                return;
            }
            if (bodyType == RigidbodyType2D.Dynamic)
                velocity += (PhysicsWorld.gravity2D * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            if (bodyType == RigidbodyType2D.Static)
            {
                moving = false;
                return;
            }
            Vector3 p = transform.position;
            Vector2 next = moving ? target : new Vector2(p.x, p.y) + velocity * dt;
            moving = false;
            transform.position = new Vector3(next.x, next.y, p.z);
            if (angularVelocity != 0f)
                transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
        }
    }
}
