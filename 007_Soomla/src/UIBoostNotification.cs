/*
 * Each frame, shows either a live performance-boost countdown or a finished message, based on the
 * boost timer held in GameState.
 */
using UnityEngine;
using System;
using TMPro;

public class UIBoostNotification : MonoBehaviour 
{
	public TextMeshProUGUI infoText;
    public TextMeshProUGUI boostTimerText;

	void Update()
    {
		DateTime currentTime = DateTime.UtcNow;

		// Adding the timer to the current time and then subtracting an earlier clock reading
		// leaves about performanceBoostTimer seconds, so 125 seconds shows 02 and 05.
		TimeSpan timeSpan = (DateTime.UtcNow).AddSeconds((float)GameState.Instance.performanceBoostTimer)-currentTime;

		if(timeSpan.TotalSeconds > 0)
		{
            infoText.GetComponent<I2.Loc.Localize>().SetTerm("Performance boosted +1 to ALL stats for the next");

            boostTimerText.enabled = true;

			GameState.SetLocalisedValue(boostTimerText,"MINUTES",timeSpan.Minutes.ToString("D2"),"SECONDS",timeSpan.Seconds.ToString("D2"));
		}
		else
		{
            infoText.GetComponent<I2.Loc.Localize>().SetTerm("Performance boost finished");

            boostTimerText.enabled = false;
		}
	}
}
