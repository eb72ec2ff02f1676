/*
 * A floating bonus that bobs up and down around the spot recorded by Init. It is collected on
 * player contact while GameState.pickedUpPinata is false, and each contact then sets that flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pinata : MonoBehaviour
{
    public GameObject model;
    Vector3 startingPos;

    public float speed = 3;
    public float amplitude = .1f;

    public void Init()
    {
        // Until Init runs, startingPos is the zero vector, so Update would bob the object around
        // the world origin.
        startingPos = transform.position;
    }

    private void Update()
    {
        // Bobs by plus or minus amplitude at speed radians per second; the defaults give ±0.1
        // units about every 2.1 s.
        transform.position = startingPos + new Vector3(0, Mathf.Sin(Time.time * speed) * amplitude, 0);
    }

    bool pickingUp;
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
        model.SetActive(false);
        // The model hides at once, and the object itself is disabled one frame later.
        yield return null;

        transform.gameObject.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        if (GameState.Instance.playerMask == (GameState.Instance.playerMask.value | 1 << other.gameObject.layer))
        {
            if (!GameState.Instance.pickedUpPinata)
            {
                GameState.Instance.pinataCount = (int)(GameState.Instance.pinataCount + 1);
                PickUp();
                SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_pinata_hit_3rd, transform.position, pitchVariance.None, 1.0f);


                GameState.Instance.gameUI.ShowPinataNotification();
                GameState.Instance.data.AddChallengeValue(5, 1);
            }
            // Set on every player contact, so later contacts add nothing until the flag is
            // cleared.
            GameState.Instance.pickedUpPinata = true;

        }
    }
}
