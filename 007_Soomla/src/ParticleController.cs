/*
 * Plays the particle system while the object rides on a ramp and stops it otherwise. Each
 * LateUpdate makes the same kind of ramp raycast the trail renderer uses.
 */
using UnityEngine;

public class ParticleController : MonoBehaviour
{
    public ParticleSystem particles;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void LateUpdate()
    {

        // While crashed or waiting the system is left as it is, neither started nor stopped.
        if (!GameState.Instance.board.crashed && !GameState.Instance.board.waiting)
        {

            bool onRamp = false;

            // The raycast starts one unit along local forward and looks back 10 units. No hit, or
            // a hit on a non-ramp layer, counts as off the ramp.
            Vector2 direction = transform.TransformDirection(Vector3.forward);

            RaycastHit2D groundHit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y) + direction, -direction, 10, GameState.Instance.board.collisionMask);
            if (groundHit.collider != null)
            {
                direction = groundHit.normal;
                if (GameState.Instance.board.rampMask == (GameState.Instance.board.rampMask.value | 1 << groundHit.collider.gameObject.layer))
                {
                    onRamp = true;

                }
                else
                {
                    onRamp = false;
                }
            }

            if (onRamp)
            {

                // Checking isPlaying means Play and Stop are called only on a change, not every
                // frame.
                if (!particles.isPlaying)
                {
                    particles.Play();
                }
            }
            else
            {
                if (particles.isPlaying)
                {
                    particles.Stop();
                }
            }


        }
    }
}
