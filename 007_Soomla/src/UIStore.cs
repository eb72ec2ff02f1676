/*
 * Runs the currency store screen. While the store stays untouched, each frame scrolls it to the
 * coins (top) or gems (bottom) section chosen by productType. Prices are filled in from the
 * localized price list each time the store is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UIStore : MonoBehaviour {

	/// <summary>
	/// Index i here must match priceText[i], because RefreshPrices pairs the two arrays by
	/// position.
	/// </summary>
	string[] iapIds = new string[]{
        "flipskater.iap.coins01",
        "flipskater.iap.coins02",
        "flipskater.iap.coins03",
        "flipskater.iap.coins04",
        "flipskater.iap.gems01",
        "flipskater.iap.gems02",
        "flipskater.iap.gems03",
        "flipskater.iap.gems04"
    };
	
	public   ScrollRect scrollbar;
	/// <summary>
	/// Refresh handles only 0 and 1; any other value leaves the scroll position where it is.
	/// </summary>
	public   int		productType;	// 0 = coins; 1 = gems;
	public   TextMeshProUGUI[] priceText;

    private bool keepRefreshing = true;

	void Start () {
        Refresh();
    }
	void Update () {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
             ButtonBack();
        }
		
		// The first press anywhere stops the per-frame Refresh, so after that the user can scroll
		// freely. Until then, the scroll stays pinned to the chosen section.
		if(Input.GetMouseButtonDown(0)) {
            keepRefreshing = false;
        }

        if (keepRefreshing) { Refresh(); }
    }

	public void ButtonBack(){
        GameState.Instance.gameUI.ChangeState(GameState.previousGameState);
    }
	
	public void ButtonBuy(string _iap_id){
        GameState.Instance.PurchaseItem( _iap_id );
	}

    public void RefreshPrices()
    {
        for (int i = 0; i < iapIds.Length; i++)
        {
            // The first price whose inapp_id matches wins. If no entry matches, the label keeps
            // its previous text.
            foreach (Data.LocalizedPrice lp in GameState.Instance.data.localisedPrices)
            {
                if (iapIds[i].Equals(lp.inapp_id))
                {
                    priceText[i].text = lp.price;
                    break;
                }
            }
        }
    }

	public void SetStorePosition(int _type){
		productType = _type;
		Refresh();
	}

    private void OnEnable()
    {
        // Re-arms the pinning each time the store opens, so the store again lands on the current
        // productType section.
        keepRefreshing = true;
        RefreshPrices();
    }

    private void Refresh()
    {
        if(productType == 0) {
            scrollbar.verticalNormalizedPosition = 1f;
        }else if(productType == 1) {
            scrollbar.verticalNormalizedPosition = 0f;
        }

        // Forces the layout to rebuild now, so the new scroll position is applied within this
        // frame.
        Canvas.ForceUpdateCanvases();
    }
}
