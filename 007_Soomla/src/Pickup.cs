/*
 * A lane-bound coin that counts once when the player touches it, then plays a short fade-and-grow
 * effect and disables itself. Init readies it for reuse by showing the model and hiding the
 * effect. OnTriggerEnter checks layer, lane and the active flag before updating the counts in
 * GameState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pickup : MonoBehaviour
{
    public bool active;
    public int lane;
    public MeshRenderer particle;
    public GameObject model;

    bool pickingUp;
    /// <summary>
    /// Resets the visuals that PickupCoroutine changed, so it must be called before the coin is
    /// reused.
    /// </summary>
    public void Init(int _lane, bool _active)
    {
        lane = _lane;
        active = _active;

        pickingUp = false;
        model.SetActive(true);
        particle.gameObject.SetActive(false);
    }

    public void PickUp()
    {
        if (!pickingUp)
        {
            pickingUp = true;
            StartCoroutine(PickupCoroutine());
        }
        pickingUp = false;
    }
    IEnumerator PickupCoroutine()
    {
        float duration = .25f;
        // Uses unscaled time, so the 0.25 s effect runs regardless of the time scale. Example: at
        // 0.125 s perc is 0.5, giving alpha 0.5 and scale 3.
        float startTime = Time.unscaledTime;

        model.SetActive(false);
        particle.gameObject.SetActive(true);

        while (Time.unscaledTime - startTime < duration)
        {
            float perc = (Time.unscaledTime - startTime) / duration;

            Color oldColor = particle.material.GetColor("_TintColor");
            particle.material.SetColor("_TintColor", new Color(oldColor.r, oldColor.g, oldColor.b, Mathf.Clamp01(1 - perc)));

            particle.transform.localScale = new Vector3(perc, perc, perc)*6;
            yield return null;
        }

        // Disables the whole pickup object once the effect ends.
        transform.gameObject.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        // Layer test: the mask equals itself OR-ed with the layer bit only when that bit is
        // already set.
        if (GameState.Instance.playerMask == (GameState.Instance.playerMask.value | 1 << other.gameObject.layer))
        {
            // Lane matters only while the board is on a ramp; off the ramp a coin in any lane is
            // collected.
            if (!GameState.Instance.board.onRamp || lane == GameState.Instance.board.activeLane)
            {
                if (active)
                {
                    if (active)
                        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_coinPickup, transform.position, UnityEngine.Random.Range(0.6f, 0.8f), 1.0f);
                    // Clearing active first stops a second trigger from counting the same coin.
                    active = false;
                    PickUp();
                    GameState.Instance.board.pickups += 1;
                    GameState.Instance.coinsCount = (int)(GameState.Instance.coinsCount + 1);
                    GameState.Instance.data.AddChallengeValue(0, 1);
                }

            }
        }
    }
}
