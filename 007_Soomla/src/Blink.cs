using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blinks the graphic on its object while enabled. Runs on unscaled time, because the tutorial step
/// that uses it freezes the game; disabling it leaves the graphic visible.
/// </summary>
public class Blink : MonoBehaviour
{
    public float blinksPerSecond = 2.0f;

    Graphic graphic;

    void Awake ()
    {
        graphic = GetComponent<Graphic>();
    }

    void Update ()
    {
        if (graphic == null)
            return;

        // Shown for the first half of each blink, hidden for the second.
        graphic.enabled = Mathf.Repeat(Time.unscaledTime * blinksPerSecond, 1f) < 0.5f;
    }

    void OnDisable ()
    {
        if (graphic != null)
            graphic.enabled = true;
    }
}
