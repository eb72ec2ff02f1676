/*
 * Shows a purchase message dialogue: Show translates the header and info terms, toggles the OK
 * button and opens the shared UIDialogue, and on the Windows player Escape closes it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class UIPurchase : MonoBehaviour
{

	public TextMeshProUGUI headerText;
	public TextMeshProUGUI infoText;
	public GameObject okButton;

	//------------------------------------------//

	public void Show(string _header, string _info, bool _okButton)
	{
		headerText.text = I2.Loc.LocalizationManager.GetTranslation(_header);
		infoText.text 	= I2.Loc.LocalizationManager.GetTranslation(_info);
		okButton.SetActive(_okButton);

		GetComponent<UIDialogue>().Show();
	}
	
	//------------------------------------------//

	void Update()
	{
		if (Application.platform == RuntimePlatform.WindowsPlayer &&
		    Input.GetKeyDown(KeyCode.Escape) == true)
		{
			GetComponent<UIDialogue>().Close();
		}
	}
}
