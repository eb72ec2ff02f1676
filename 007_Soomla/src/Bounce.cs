using UnityEngine;

public class Bounce : MonoBehaviour
{
	Vector3 originalScale = Vector3.one;
	public float amplitude = 0.1f;
	public float speed = 5f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
		Vector3 bounceVect = new Vector3(Mathf.Sin(Time.time * speed), Mathf.Cos(Time.time * speed), Mathf.Sin(Time.time * speed));
		// Sin and cos are out of phase, so y shrinks while x and z grow. Scale swings around one,
		// whatever scale the transform had.
		transform.localScale = originalScale + bounceVect*amplitude;
    }
}
