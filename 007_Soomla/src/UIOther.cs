using UnityEngine;

/// <summary>
/// "Other" page under Settings. Its only way out is back to Settings.
/// </summary>
public class UIOther : MonoBehaviour
{
    void Update ()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonBack();
        }
    }

    /// <summary>
    /// Called by GameUI before the panel is activated, so nothing here may start a coroutine.
    /// </summary>
    public void Show ()
    {
    }

    public void ButtonBack ()
    {
        GameState.Instance.gameUI.ChangeState(gameState.Settings);
    }
}
