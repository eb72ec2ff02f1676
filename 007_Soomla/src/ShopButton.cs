using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of a shop list (BoardButton, CharacterButton, TrickButton prefabs). The screens fill it
/// from data and find the item again by iap_id.
/// </summary>
public class ShopButton : MonoBehaviour
{
    public string iap_id;
    public Image itemImage;
    public GameObject upgradeImage;
    public GameObject rareImage;
    public Image checkEnabledImage;
    public Image checkDisabledImage;
    // The 3D model is parented here as child 0.
    public GameObject itemModelHolder;
    public ParticleSystem particles;
}
