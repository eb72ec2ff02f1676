/*
 * Plays one-shot sound effects through a fixed pool of silent GameObjects with AudioSources,
 * created in Awake under one container. A request takes the first inactive slot, places it at the
 * given point, sets clip, pitch and volume, and plays it. A coroutine then deactivates the slot,
 * which returns it to the pool. The array overloads choose one clip at random, and the
 * pitchVariance overloads pick a random pitch before handing off to the float-pitch version.
 */
using System;
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour {

	private static SoundManager instance;
	/// <summary>
	/// Sets the pool size in Awake and also bounds the slot search in PlayClipAtPoint.
	/// </summary>
	public static int sfxCount = 50;

	public AudioClip sfx_tapButton,
					sfx_tapButton_back,
					sfx_world_location_highlight,
					sfx_world_location_moveTo,
					sfx_vendingMachine_fall,
					sfx_vendingMachine_spin,
					sfx_vendingMachine_prize,
					sfx_upgrade_start,
					sfx_upgrade_complete,
					sfx_genericNotification,
					sfx_settingsSwitch_off,
					sfx_settingsSwitch_on,
					sfx_purchaseComplete,
					sfx_startPlay,
					sfx_buttonShowUp,
					sfx_popupShowUp,
					sfx_highlight,
					sfx_select,
					sfx_trickNameAppears,
					sfx_trickStreakBarAppears,
					sfx_grindTrick,
					sfx_coinPickup,
					sfx_pinata_hit_3rd,
					sfx_statBoost_engaged,
					sfx_statBoost_ended,
					sfx_newBest;

	public AudioClip[]  sfx_skating_rampUp,
		sfx_dropIn,
		sfx_landingSuccess,
		sfx_landingFail,
		sfx_humanFall_contact,
		sfx_boardFall_contact,
		sfx_hurt_male,
		sfx_hurt_female;
	public GameObject[] sfxs;

	
	// Use this for initialization
	void Awake () 
	{
		// The static accessor returns whichever instance last ran Awake, and null before any has.
		instance = this;

		sfxs = new GameObject[sfxCount];
        GameObject sfxContainer = new GameObject("SfxContainer");
		for (int i = 0; i < sfxCount; i++) {
			sfxs[i] = new GameObject ("TempAudio");
			sfxs[i].SetActive(false);
            sfxs[i].transform.parent = sfxContainer.transform;
            sfxs[i].transform.position = Vector3.zero;
			AudioSource sfxsAudio = sfxs[i].AddComponent<AudioSource> ();
			sfxsAudio.loop = false;
			sfxsAudio.pitch = 1f;
			sfxsAudio.volume = 1f;
		}
	}
	
	void Start () 
	{	
	}

	void Update ()
	{
		
	}

	public static SoundManager Instance
	{
		get
		{
			return instance ?? (instance = null);
		}
	}

	public AudioSource PlayClipAtPoint(AudioClip[] _clip, Vector3 _position, pitchVariance _pitchVariance, float _volume){
		// The integer Random.Range excludes its upper bound, so the index runs from 0 to Length -
		// 1; the array must be non-empty.
		int  rand = UnityEngine.Random.Range(0, _clip.Length);
		return PlayClipAtPoint(_clip[rand], _position, _pitchVariance, _volume);
	}

	public AudioSource PlayClipAtPoint(AudioClip[] _clip, Vector3 _position, float _pitch, float _volume){
		int  rand = UnityEngine.Random.Range(0, _clip.Length);
		return PlayClipAtPoint(_clip[rand], _position, _pitch, _volume);
	}

	public AudioSource PlayClipAtPoint (AudioClip _clip, Vector3 _position, pitchVariance _pitchVariance, float _volume = 1f){
		// Each variance level samples a pitch inside its range; for example, Mild gives anything
		// from 0.9 to 1.1. Any value not listed falls through to a pitch of 1.
		switch(_pitchVariance){
			case pitchVariance.None:    return PlayClipAtPoint(_clip, _position, 1f, _volume);
			case pitchVariance.Mild:    return PlayClipAtPoint(_clip, _position, UnityEngine.Random.Range(.9f, 1.1f), _volume);
			case pitchVariance.Medium:  return PlayClipAtPoint(_clip, _position, UnityEngine.Random.Range(.8f, 1.2f), _volume);
			case pitchVariance.Strong:  return PlayClipAtPoint(_clip, _position, UnityEngine.Random.Range(.7f, 1.3f), _volume);
		}
		return PlayClipAtPoint(_clip, _position, 1f, _volume);
	}

	public AudioSource PlayClipAtPoint (AudioClip _clip, Vector3 _position, float _pitch, float _volume){

		// Nothing plays while the global sound setting is off or the clip is null.
		if(GameState.Instance.soundOn && _clip != null){
			for (int i = 0; i < sfxCount; i++) {
				// The first inactive slot wins. An active slot is still playing or waiting for its
				// disable coroutine.
				if(!sfxs[i].gameObject.activeSelf){
					sfxs[i].SetActive(true);
					sfxs[i].transform.position  = _position;
					AudioSource sfxsAudio = sfxs[i].GetComponent<AudioSource> ();
					sfxsAudio.loop = false;
					sfxsAudio.clip = _clip;
					sfxsAudio.pitch = _pitch;
					sfxsAudio.volume = _volume;
					sfxsAudio.Play ();
                    // Unscaled time frees slots even while Time.timeScale is 0. The extra 0.1 s
                    // gives a margin past the clip's length at its pitch.
                    StartCoroutine(DisableInSeconds(sfxs[i], _clip.length / _pitch));
                    return sfxsAudio;
				}
			}
		}
		// Returned when sound is off, the clip is null, or all slots are busy, so callers must
		// allow for null.
		return null;
	}

    /// <summary>
    /// Waits in unscaled time, then deactivates the slot. Example: a 2 s clip at pitch 0.8 gives
    /// 2.5 s, so the slot is freed after 2.6 s.
    /// </summary>
    public IEnumerator DisableInSeconds( GameObject _go, float _seconds)
    {
        float startTime = Time.unscaledTime;
        while (Time.unscaledTime - startTime < _seconds + 0.1f)
        {
            yield return null;
        }
        _go.SetActive(false);
    }
}
