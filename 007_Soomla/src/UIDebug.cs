using UnityEngine;

/// <summary>
/// Debug panel over the ride. UIGame.DebugButton opens it with the game frozen (timeScale 0).
/// </summary>
public class UIDebug : MonoBehaviour
{
    public void Close ()
    {
        gameObject.SetActive(false);
        Time.timeScale = 1;
    }
}
