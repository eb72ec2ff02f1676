/*
 * Plays the button tap sound at this object's position whenever a pointer presses it, through a
 * PointerDown entry added to the object's EventTrigger.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonAddSfx : MonoBehaviour
{
	void Awake()
	{
	
		// Guarantees an EventTrigger exists before Start fetches it.
		if (!GetComponent<EventTrigger>()) {
			gameObject.AddComponent<EventTrigger>();
		}

		
	}
    // Start is called before the first frame update
    void Start()
	{
		EventTrigger trigger = GetComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerDown;
		// The PointerDown event passes PointerEventData, so the cast holds.
		entry.callback.AddListener((data) => { OnPointerDownDelegate((PointerEventData)data); });
		trigger.triggers.Add(entry);
    }

	
	
	
	public void OnPointerDownDelegate(PointerEventData data)
	{
		SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_tapButton, transform.position, pitchVariance.Mild, 1f);
	}
}
