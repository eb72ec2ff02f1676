/*
 * Each frame matches the object's rotation to the camera and sets it 0.5 units along -Z from its
 * parent.
 */
using UnityEngine;
public class CameraFacingBillboard : MonoBehaviour
{
	public Camera m_Camera;
	void Update()
	{
		transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward,
			m_Camera.transform.rotation * Vector3.up);
		transform.position = transform.parent.transform.position - Vector3.forward*0.5f;
	}
}
