using UnityEngine;

public class UILanguage : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Show()
    {
    }

    public void ButtonBack()
    {
        GameState.Instance.gameUI.ChangeState(gameState.Settings);
    }

    /// <summary>
    /// The language is changed only if the localization manager knows it; any other name is
    /// ignored.
    /// </summary>
    public void ButtonLaunguage(string _language)
    {
        if (I2.Loc.LocalizationManager.HasLanguage(_language, true, true, true))
        {
            I2.Loc.LocalizationManager.CurrentLanguage = _language;
        }
    }
}
