/*
 * Shows one of two objects to reflect a boolean. SetOn stores the value and swaps ImageOn and
 * ImageOff, and Start applies the inspector value once.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

public class UIToggle : MonoBehaviour {

    public bool isOn;

    public GameObject ImageOn;
    public GameObject ImageOff;
    // Use this for initialization
    void Start () {
        UpdateState();
	}
	
	// Update is called once per frame
	void Update () {
        
    }

    public void SetOn(bool _on){
        isOn = _on;
        UpdateState();
    }
    /// <summary>
    /// Exactly one of the two objects is active after each call.
    /// </summary>
    void UpdateState(){
        if(isOn){
            ImageOn.SetActive(true);
            ImageOff.SetActive(false);
        }else{
            ImageOn.SetActive(false);
            ImageOff.SetActive(true);
        }
    }
}
