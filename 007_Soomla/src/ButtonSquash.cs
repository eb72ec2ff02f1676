using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonSquash : MonoBehaviour
{
	public bool keepStartingScale;
	public Vector3 startingScale = Vector3.one;
	public float duration = 0.5f;
	public float amplitude = .2f;
	public float frequency = 2f;
	
	private RectTransform rect;
	private bool animationRunning;
	private Coroutine coroutine;

	void Awake()
	{
	
		// Added in Awake so Start always finds a trigger to add its entries to.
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
		entry.callback.AddListener((data) => { OnPointerDownDelegate((PointerEventData)data); });
		trigger.triggers.Add(entry);
		
		EventTrigger.Entry entryup = new EventTrigger.Entry();
		entryup.eventID = EventTriggerType.PointerUp;
		entryup.callback.AddListener((data) => { OnPointerUpDelegate((PointerEventData)data); });
		trigger.triggers.Add(entryup);
		
		//get rect component
		rect = GetComponent<RectTransform>();
		
		//don't overwrite starting scale if prefab value is present
		if(!keepStartingScale)
			startingScale = rect.localScale;
    }
	
	void OnEnable()
	{
	}
	
	//NOTE: without this, the button won't stop scaling like it's supposed to
	void OnDisable()
	{
		if(coroutine != null){
			StopCoroutine(coroutine);
			rect.localScale = startingScale;
			animationRunning = false;
		}
	}
	
	public void OnPointerDownDelegate(PointerEventData data)
	{
		Squash();

	}
	
	public void Squash()
	{
		// Only one squash runs at a time. A coroutine cannot start on an inactive object.
		if (!animationRunning && gameObject.activeInHierarchy) {
			animationRunning = true;
			coroutine = StartCoroutine(SquashCoroutine());
		}
	}

	IEnumerator SquashCoroutine()
	{
		// Unscaled time lets the squash play even when the time scale is zero.
		float startTime = Time.unscaledTime;
		// Overrides the inspector duration on every run, so each squash lasts 0.2 seconds.
		duration=.2f;
		
		while((Time.unscaledTime - startTime) < duration){
			
			//function gets the oscillating values of the easing duration
            float val = GameState.BackEaseOut(Time.unscaledTime - startTime, 0, 1, duration, 5f);

            //applies that value to the actual scale of the transform
            rect.localScale = new Vector3(startingScale.x + val*0.1f, startingScale.y + val*0.1f, 1);
			yield return null;
		}
		
		// Clearing this lets the next press start a new squash. The last scale stays until pointer
		// up.
		animationRunning = false;
	}
	
	public void OnPointerUpDelegate(PointerEventData data)
	{
		UnSquash();
	}
	
	public void UnSquash()
	{
		if (coroutine != null) {
			StopCoroutine(coroutine);
			animationRunning = false;
		}
		// Resets the scale even if no squash ever ran.
		rect.localScale = startingScale;
	}
}
