using UnityEngine;

public class DisableOnStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Awake and OnEnable here have already run before this hides the object.
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
