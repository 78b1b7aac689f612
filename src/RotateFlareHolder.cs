using UnityEngine;


public class RotateFlareHolder : MonoBehaviour {

	// Update is called once per frame
	void Update () {
	    // Angles are degrees per second (60, 30, 12) scaled by deltaTime, so speed does not depend
	    // on frame rate.
	    transform.Rotate(Vector3.down * Time.deltaTime * 60);
	    transform.Rotate(Vector3.left * Time.deltaTime * 30);
	    transform.Rotate(Vector3.back * Time.deltaTime * 12);
    }
}
