/*
 * On hard hits, plays a fall impact sound and a hurt cry chosen by the selected character's
 * gender.
 */
using UnityEngine;

public class CharacterStandalone : MonoBehaviour
{
	AudioSource hurtSfx;
	
	void OnCollisionEnter(Collision col)
	{			
		Vector3 impulseVelocity = col.impulse/Time.fixedDeltaTime;
		
		if (impulseVelocity.magnitude > 100f) { 
			
			// Magnitude 500 gives volume 0.5; 1000 and above clamp to 1.
			float volume = Mathf.Clamp01(impulseVelocity.magnitude / 1000f);
			
			Data.Character ch = GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId);
			
			if (ch != null) {
				// Female characters add 0.5 to a random 0.9–1.1 pitch.
				SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_humanFall_contact, transform.position, Random.Range(0.9f, 1.1f) + (ch.female ? 0.5f : 0), volume*0.75f);	
				
				//make sure we don't layer sounds too much
				if (hurtSfx == null || (hurtSfx != null && !hurtSfx.isPlaying)) {
					// Keeps the returned source so no new cry starts until it finishes.
					hurtSfx = SoundManager.Instance.PlayClipAtPoint(ch.female ? SoundManager.Instance.sfx_hurt_female : SoundManager.Instance.sfx_hurt_male, transform.position, pitchVariance.None, volume);
				}
			}
		} 
	}
}
