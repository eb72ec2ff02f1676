/*
 * Hooks the Button on this object so that a click switches the game UI to the selected state.
 */
using UnityEngine;
using UnityEngine.UI;

public class StateTransition : MonoBehaviour 
{
    public gameState selection;

    UnityEngine.UI.Button btn;

    void Start()
    {
        btn = gameObject.GetComponent<UnityEngine.UI.Button>();

        btn.onClick.AddListener(delegate
        {
            GameState.Instance.gameUI.ChangeState(selection);
        });
    }
}
