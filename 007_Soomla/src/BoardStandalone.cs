/*
 * Plays the board contact sound for hard enough collisions, with volume rising with hit strength.
 */
using UnityEngine;

public class BoardStandalone : MonoBehaviour
{
	void OnCollisionEnter(Collision col)
	{			
		Vector3 impulseVelocity = col.impulse/Time.fixedDeltaTime;
		
		if (impulseVelocity.magnitude > 20f) { 
			
			// Magnitude 200 gives volume 0.5; 400 and above clamp to 1.
			float volume = Mathf.Clamp01(impulseVelocity.magnitude / 400f);
			SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_boardFall_contact, transform.position, pitchVariance.Mild, volume);
		} 
	}
}
