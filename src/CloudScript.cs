/*
 * Moves a cloud leftward at a random constant speed and, once it passes x = -15, asks the Env
 * object to spawn a new cloud before destroying itself.
 */
using UnityEngine;

public class CloudScript : MonoBehaviour {

	float velocityValue;

    // Use this for initialization
    void Start()
    {
        velocityValue = Random.Range(-3f, 0f);
    }

    void FixedUpdate () {
		// Velocity is set again on every physics step, so the drift stays fixed and the vertical
		// speed stays zero.
		this.GetComponent<Rigidbody2D> ().velocity = new Vector3 (velocityValue, 0, 0);

		if (this.transform.localPosition.x <= -15)
		{
			GameObject.Find("Env").GetComponent<EnvironmentScript>().CreateClouds();
			Destroy (this.gameObject);
		}
	}


}
