/*
 * Forwards the hand-plant event to the shared game board and toggles a rim light by changing the
 * material's rim color.
 */
using UnityEngine;

public class GameCharacter : MonoBehaviour {

	public Transform target;
	public GameObject board;
	public GameObject boardSkeleton;

	public SkinnedMeshRenderer characterBase;
	public Color rimColor;
	public bool rimOn = true;

	public void HandPlantFinished () {
		GameState.Instance.board.HandPlantFinished ();
	}
	
	public void SetRimLight (bool _on)
	{
		rimOn = _on;
		if(rimOn) {
			characterBase.material.SetColor ("_RimColor", rimColor);
		} else {
			// Setting black turns the rim off.
			characterBase.material.SetColor ("_RimColor", Color.black);
		}
	}
}
