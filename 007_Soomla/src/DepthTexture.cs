/*
 * Makes the attached camera render a depth texture, including while in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DepthTexture : MonoBehaviour {

	Camera cam;

	void Start () {
		cam = GetComponent<Camera>();
		cam.depthTextureMode = DepthTextureMode.Depth;
	}
}
