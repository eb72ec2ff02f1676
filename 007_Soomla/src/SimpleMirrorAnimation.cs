/*
 * Mirrors a rigged character's animated pose each frame, for a skeleton with a board bone. In
 * LateUpdate it reads every assigned bone's local rotation, adds that bone's Euler offset and
 * stores the result. Only after all bones are read does it write the stored rotations back, with
 * chosen quaternion components negated and left and right limbs swapped. Update keeps the per-bone
 * XY flags in step with mirrorXY. Mirroring runs only while at least one of the five global mirror
 * flags is on.
 */
using UnityEngine;

public class SimpleMirrorAnimation : MonoBehaviour 
{
	/// <summary>
	/// Per-bone offsets in degrees, passed to Quaternion.Euler and composed onto the animated
	/// rotation every frame. Each defaults to 1, so an untouched bone still gains a 1-degree turn
	/// about each of its three axes.
	/// </summary>
	public float headXOffset = 1f,
					headYOffset = 1f,
					headZOffset = 1f,
					
					neckXOffset = 1f,
					neckYOffset = 1f,
					neckZOffset = 1f,
					
					spine2XOffset = 1f,
					spine2YOffset = 1f,
					spine2ZOffset = 1f,
					
					spine1XOffset = 1f,
					spine1YOffset = 1f,
					spine1ZOffset = 1f,
					
					spineXOffset = 1f,
					spineYOffset = 1f,
					spineZOffset = 1f,
					
					hipsXOffset = 1f,
					hipsYOffset = 1f,
					hipsZOffset = 1f,
					
					leftShoulderXOffset = 1f,
					leftShoulderYOffset = 1f,
					leftShoulderZOffset = 1f,
					
					leftArmXOffset = 1f,
					leftArmYOffset = 1f,
					leftArmZOffset = 1f,
					
					leftForeArmXOffset = 1f,
					leftForeArmYOffset = 1f,
					leftForeArmZOffset = 1f,
					
					leftHandXOffset = 1f,
					leftHandYOffset = 1f,
					leftHandZOffset = 1f,
					
					leftThighXOffset = 1f,
					leftThighYOffset = 1f,
					leftThighZOffset = 1f,
					
					leftShinXOffset = 1f,
					leftShinYOffset = 1f,
					leftShinZOffset = 1f,
					
					leftFootXOffset = 1f,
					leftFootYOffset = 1f,
					leftFootZOffset = 1f,
					
					leftToeXOffset = 1f,
					leftToeYOffset = 1f,
					leftToeZOffset = 1f,
					
					leftToeEndXOffset = 1f,
					leftToeEndYOffset = 1f,
					leftToeEndZOffset = 1f,


					rightShoulderXOffset = 1f,
					rightShoulderYOffset = 1f,
					rightShoulderZOffset = 1f,
					
					rightArmXOffset = 1f,
					rightArmYOffset = 1f,
					rightArmZOffset = 1f,
					
					rightForeArmXOffset = 1f,
					rightForeArmYOffset = 1f,
					rightForeArmZOffset = 1f,
					
					rightHandXOffset = 1f,
					rightHandYOffset = 1f,
					rightHandZOffset = 1f,
					
					rightThighXOffset = 1f,
					rightThighYOffset = 1f,
					rightThighZOffset = 1f,
					
					rightShinXOffset = 1f,
					rightShinYOffset = 1f,
					rightShinZOffset = 1f,
					
					rightFootXOffset = 1f,
					rightFootYOffset = 1f,
					rightFootZOffset = 1f,
					
					rightToeXOffset = 1f,
					rightToeYOffset = 1f,
					rightToeZOffset = 1f,
					
					rightToeEndXOffset = 1f,
					rightToeEndYOffset = 1f,
					rightToeEndZOffset = 1f,

					boardXOffset = 1f,
					boardYOffset = 1f,
					boardZOffset = 1f;

	/// <summary>
	/// These three flags pick which quaternion components Mirror negates. Example: a 90-degree turn
	/// about Y is (0, 0.7071, 0, 0.7071); with only mirrorY on it becomes (0, -0.7071, 0, 0.7071),
	/// a 90-degree turn the other way.
	/// </summary>
	public bool mirrorX;
	public bool mirrorY;
	public bool mirrorZ;
	/// <summary>
	/// mirrorYZ and mirrorXY can switch the mirroring pass on, but they never choose components;
	/// only mirrorX, mirrorY and mirrorZ reach Mirror. mirrorXY also drives the per-bone XY flags
	/// in Update.
	/// </summary>
	public bool mirrorYZ;
	public bool mirrorXY;

	/// <summary>
	/// Set after mirrorXY has pushed every per-bone flag to true once, so later frames leave those
	/// flags free to be changed in the Inspector.
	/// </summary>
	bool alreadySet;

	/// <summary>
	/// Each bone has the same three members: its transform (may be left unassigned), a per-bone XY
	/// flag written by Update, and a private rotation filled in by LateUpdate.
	/// </summary>
	public Transform head;
	public bool mirrorHeadXY;
	/// <summary>
	/// Written only while its bone is assigned; otherwise it keeps its last value, or the default
	/// quaternion if it was never written.
	/// </summary>
	private Quaternion headRotation;
	
	public Transform neck;
	public bool mirrorNeckXY;
	private Quaternion neckRotation;
	
	public Transform spine2;
	public bool mirrorSpine2XY;
	private Quaternion spine2Rotation;
	
	public Transform spine1;
	public bool mirrorSpine1XY;
	private Quaternion spine1Rotation;
	
	public Transform spine;
	public bool mirrorSpineXY;

	

	private Quaternion spineRotation;
	
	public Transform hips;
	public bool mirrorHipsXY;
	private Quaternion hipsRotation;
	
	public Transform leftShoulder;
	public bool mirrorLeftShoulderXY;
	private Quaternion leftShoulderRotation;
	
	public Transform leftArm;
	public bool mirrorLeftArmXY;
	private Quaternion leftArmRotation;
	
	public Transform leftForeArm;
	public bool mirrorLeftForearmXY;
	private Quaternion leftForeArmRotation;
	
	public Transform leftHand;
	public bool mirrorLeftHandXY;
	private Quaternion leftHandRotation;
	
	public Transform leftThigh;
	public bool mirrorLeftThighXY;
	private Quaternion leftThighRotation;
	
	public Transform leftShin;
	public bool mirrorLeftShinXY;
	private Quaternion leftShinRotation;
	
	public Transform leftFoot;
	public bool mirrorLeftFootXY;
	private Quaternion leftFootRotation;
	
	public Transform leftToe;
	public bool mirrorLeftToeXY;
	private Quaternion leftToeRotation;
	
	public Transform leftToeEnd;
	public bool mirrorLeftToeEndXY;
	private Quaternion leftToeEndRotation;


	public Transform rightShoulder;
	public bool mirrorRightShoulderXY;
	private Quaternion rightShoulderRotation;
	
	public Transform rightArm;
	public bool mirrorRightArmXY;
	private Quaternion rightArmRotation;
	
	public Transform rightForeArm;
	public bool mirrorRightForearmXY;
	private Quaternion rightForeArmRotation;
	
	public Transform rightHand;
	public bool mirrorRightHandXY;
	private Quaternion rightHandRotation;
	
	public Transform rightThigh;
	public bool mirrorRightThighXY;
	private Quaternion rightThighRotation;
	
	public Transform rightShin;
	public bool mirrorRightShinXY;
	private Quaternion rightShinRotation;
	
	public Transform rightFoot;
	public bool mirrorRightFootXY;
	private Quaternion rightFootRotation;
	
	public Transform rightToe;
	public bool mirrorRightToeXY;
	private Quaternion rightToeRotation;
	
	public Transform rightToeEnd;
	public bool mirrorRightToeEndXY;
	private Quaternion rightToeEndRotation;

	/// <summary>
	/// The board is mirrored in place rather than swapped, and LateUpdate also negates its local x
	/// position.
	/// </summary>
	public Transform board;
	public bool mirrorBoardXY;
	private Quaternion boardRotation;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		// Runs once each time mirrorXY turns on: all per-bone XY flags become true, and alreadySet
		// blocks repeats until mirrorXY goes off.
		if(mirrorXY && !alreadySet) {
			mirrorHeadXY = true;
			mirrorNeckXY = true;
			mirrorHipsXY = true;
			
			mirrorLeftArmXY = true;
			mirrorLeftFootXY = true;
			mirrorLeftForearmXY = true;
			mirrorLeftHandXY = true;
			mirrorLeftShinXY = true;
			mirrorLeftShoulderXY = true;
			mirrorLeftThighXY = true;
			mirrorLeftToeEndXY = true;
			mirrorLeftToeXY = true;
			
			mirrorRightArmXY = true;
			mirrorRightFootXY = true;
			mirrorRightForearmXY = true;
			mirrorRightHandXY = true;
			mirrorRightShinXY = true;
			mirrorRightShoulderXY = true;
			mirrorRightThighXY = true;
			mirrorRightToeEndXY = true;
			mirrorRightToeXY = true;
			
			mirrorSpine1XY = true;
			mirrorSpine2XY = true;
			mirrorSpineXY = true;
			mirrorBoardXY = true;
			alreadySet = true;
		} else if(!mirrorXY) {

			// While mirrorXY is off, this branch runs every frame. It forces every per-bone flag
			// false and clears alreadySet, so the next switch-on sets them all again.
			mirrorHeadXY = false;
			mirrorNeckXY = false;
			mirrorHipsXY = false;
			
			mirrorLeftArmXY = false;
			mirrorLeftFootXY = false;
			mirrorLeftForearmXY = false;
			mirrorLeftHandXY = false;
			mirrorLeftShinXY = false;
			mirrorLeftShoulderXY = false;
			mirrorLeftThighXY = false;
			mirrorLeftToeEndXY = false;
			mirrorLeftToeXY = false;
			
			mirrorRightArmXY = false;
			mirrorRightFootXY = false;
			mirrorRightForearmXY = false;
			mirrorRightHandXY = false;
			mirrorRightShinXY = false;
			mirrorRightShoulderXY = false;
			mirrorRightThighXY = false;
			mirrorRightToeEndXY = false;
			mirrorRightToeXY = false;
			
			mirrorSpine1XY = false;
			mirrorSpine2XY = false;
			mirrorSpineXY = false;
			mirrorBoardXY = false;
			alreadySet = false;
		}
	}

	/// <summary>
	/// Unity evaluates animation between Update and LateUpdate, so the local rotations read here
	/// are this frame's animated pose.
	/// </summary>
	void LateUpdate()
	{
		if(head != null)
		{
			// The offset is multiplied on the right, so it turns the bone about its own local axes
			// after the animated rotation. With offsets (0, 90, 0), the bone ends up at its
			// animated pose plus a quarter turn about its own Y.
			headRotation = head.transform.localRotation *  Quaternion.Euler(headXOffset, headYOffset, headZOffset);
		} 

		if(neck != null)
		{
			neckRotation = neck.transform.localRotation * Quaternion.Euler(neckXOffset, neckYOffset, neckZOffset);
		}
		
		if(spine2 != null)
		{
			spine2Rotation = spine2.transform.localRotation  * Quaternion.Euler(spine2XOffset, spine2YOffset, spine2ZOffset);
		}
		
		if(spine1 != null)
		{
			spine1Rotation = spine1.transform.localRotation * Quaternion.Euler(spine1XOffset, spine1YOffset, spine1ZOffset);
		}
		
		if(spine != null)
		{
			spineRotation = spine.transform.localRotation * Quaternion.Euler(spineXOffset, spineYOffset, spineZOffset);
		} 

		if(hips != null)
		{
			hipsRotation = hips.transform.localRotation * Quaternion.Euler(hipsXOffset, hipsYOffset, hipsZOffset);
		}
		
		// Left-side bones are captured the same way; their values will be written onto the
		// right-side bones.
		if(leftShoulder != null)
		{
			leftShoulderRotation = leftShoulder.transform.localRotation * Quaternion.Euler(leftShoulderXOffset, leftShoulderYOffset, leftShoulderZOffset);
		}
		
		if(leftArm != null)
		{
			leftArmRotation = leftArm.transform.localRotation * Quaternion.Euler(leftArmXOffset, leftArmYOffset, leftArmZOffset);
		}
		
		if(leftForeArm != null)
		{
			leftForeArmRotation = leftForeArm.transform.localRotation * Quaternion.Euler(leftForeArmXOffset, leftForeArmYOffset, leftForeArmZOffset);
		}
		
		if(leftHand != null)
		{
			leftHandRotation = leftHand.transform.localRotation * Quaternion.Euler(leftHandXOffset, leftHandYOffset, leftHandZOffset);
		}
		
		if(leftThigh != null)
		{
			leftThighRotation = leftThigh.transform.localRotation * Quaternion.Euler(leftThighXOffset, leftThighYOffset, leftThighZOffset);
		}
		
		if(leftShin != null)
		{
			leftShinRotation = leftShin.transform.localRotation * Quaternion.Euler(leftShinXOffset, leftShinYOffset, leftShinZOffset);
		}
		
		if(leftFoot != null)
		{
			leftFootRotation = leftFoot.transform.localRotation * Quaternion.Euler(leftFootXOffset, leftFootYOffset, leftFootZOffset);
		}
		
		if(leftToe != null)
		{
			leftToeRotation = leftToe.transform.localRotation * Quaternion.Euler(leftToeXOffset, leftToeYOffset, leftToeZOffset);
		}
		
		if(leftToeEnd != null)
		{
			leftToeEndRotation = leftToeEnd.transform.localRotation * Quaternion.Euler(leftToeEndXOffset, leftToeEndYOffset, leftToeEndZOffset);
		}



		if(rightShoulder != null)
		{
			rightShoulderRotation = rightShoulder.transform.localRotation * Quaternion.Euler(rightShoulderXOffset, rightShoulderYOffset, rightShoulderZOffset);
		}
		
		if(rightArm != null)
		{
			rightArmRotation = rightArm.transform.localRotation  * Quaternion.Euler(rightArmXOffset, rightArmYOffset, rightArmZOffset);
		}

		if(rightForeArm != null)
		{
			rightForeArmRotation = rightForeArm.transform.localRotation * Quaternion.Euler(rightForeArmXOffset, rightForeArmYOffset, rightForeArmZOffset);
		}
		
		if(rightHand != null)
		{
			rightHandRotation = rightHand.transform.localRotation * Quaternion.Euler(rightHandXOffset, rightHandYOffset, rightHandZOffset);
		}
		
		if(rightThigh != null)
		{
			rightThighRotation = rightThigh.transform.localRotation * Quaternion.Euler(rightThighXOffset, rightThighYOffset, rightThighZOffset);
		}
		
		if(rightShin != null)
		{
			rightShinRotation = rightShin.transform.localRotation * Quaternion.Euler(rightShinXOffset, rightShinYOffset, rightShinZOffset);
		}
		
		if(rightFoot != null)
		{
			rightFootRotation = rightFoot.transform.localRotation * Quaternion.Euler(rightFootXOffset, rightFootYOffset, rightFootZOffset);
		}
		
		if(rightToe != null)
		{
			rightToeRotation = rightToe.transform.localRotation * Quaternion.Euler(rightToeXOffset, rightToeYOffset, rightToeZOffset);
		}
		
		if(rightToeEnd != null)
		{
			rightToeEndRotation = rightToeEnd.transform.localRotation * Quaternion.Euler(rightToeEndXOffset, rightToeEndYOffset, rightToeEndZOffset);
		}

		if(board != null)
		{
			boardRotation = board.transform.localRotation * Quaternion.Euler(boardXOffset, boardYOffset, boardZOffset);
		}

		// Every rotation must be captured before any Mirror call, because left and right bones
		// read each other's values. Writing one side first would feed that already-mirrored pose
		// to the other side.
		if(mirrorYZ || mirrorXY || mirrorX || mirrorY || mirrorZ) {

			Mirror(head, headRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(neck, neckRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(spine2, spine2Rotation, mirrorX, mirrorY, mirrorZ);
			Mirror(spine1, spine1Rotation, mirrorX, mirrorY, mirrorZ);
			Mirror(spine, spineRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(hips, hipsRotation, mirrorX, mirrorY, mirrorZ);

			// Right bones receive the left bones' captured rotations. Each pair needs both bones
			// assigned for the swap to use a value captured this frame.
			Mirror(rightShoulder, leftShoulderRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(rightArm, leftArmRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(rightForeArm, leftForeArmRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(rightHand, leftHandRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(rightThigh, leftThighRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(rightShin, leftShinRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(rightFoot, leftFootRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(rightToe, leftToeRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(rightToeEnd, leftToeEndRotation, mirrorX, mirrorY, mirrorZ);

			// The opposite swap: left bones take the rotations captured from their right-hand
			// partners.
			Mirror(leftShoulder, rightShoulderRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(leftArm, rightArmRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(leftForeArm, rightForeArmRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(leftHand, rightHandRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(leftThigh, rightThighRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(leftShin, rightShinRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(leftFoot, rightFootRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(leftToe, rightToeRotation, mirrorX, mirrorY, mirrorZ);
			Mirror(leftToeEnd, rightToeEndRotation, mirrorX, mirrorY, mirrorZ);


			Mirror(board, boardRotation, mirrorX, mirrorY, mirrorZ);
			// The board's local x position is negated each time this block runs, on top of its
			// rotation.
			if(board != null)
			{
				board.transform.localPosition = new Vector3(board.transform.localPosition.x * -1f, board.transform.localPosition.y, board.transform.localPosition.z);
			}
        }
	}

	/// <summary>
	/// Overwrites the transform's local rotation with the given rotation, then negates the selected
	/// x, y and z components while keeping w. Does nothing for a null transform.
	/// </summary>
	public void Mirror(Transform _gameObject, Quaternion _originalRotation, bool _mirrorX, bool _mirrorY, bool _mirrorZ)
	{
		if(_gameObject != null)
		{
			// The given rotation is assigned first so that the component read-back below works
			// from it, not from the animated value.
			_gameObject.transform.localRotation = _originalRotation;
			_gameObject.transform.localRotation = new Quaternion(
				_gameObject.transform.localRotation.x * (_mirrorX ? -1 : 1),
				_gameObject.transform.localRotation.y * (_mirrorY ? -1 : 1),
				_gameObject.transform.localRotation.z * (_mirrorZ ? -1 : 1),
				_gameObject.transform.localRotation.w);
		}
	}
}
