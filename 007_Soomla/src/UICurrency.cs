using UnityEngine;
using TMPro;

/// <summary>
/// Coin and gem counters at the top of the menus.
/// </summary>
public class UICurrency : MonoBehaviour
{
    public TextMeshProUGUI coinsText;
    public TextMeshProUGUI gemsText;

    void OnEnable ()
    {
        Refresh();
    }

    /// <summary>
    /// Also called while the bar is hidden, so the next time it shows the counts are current.
    /// </summary>
    public void Refresh ()
    {
        coinsText.text = GameState.Instance.coinsCount.ToString();
        gemsText.text = GameState.Instance.goldCount.ToString();
    }
}
