using UnityEngine;

/// <summary>
/// Banner that shows for a few seconds and hides itself (boost, training, pinata and challenge
/// notifications). The caller sets the texts before Show.
/// </summary>
public class UINotification : MonoBehaviour
{
    // Seconds on screen, real time, so a paused game does not keep it up.
    public float duration = 3.0f;

    float showTime;

    /// <summary>
    /// Showing it again while it is up restarts the time.
    /// </summary>
    public void Show ()
    {
        showTime = Time.unscaledTime;
        gameObject.SetActive(true);
    }

    void Update ()
    {
        if (Time.unscaledTime - showTime > duration)
        {
            gameObject.SetActive(false);
        }
    }
}
