/*
 * Drives the object's default clip to the time in AnimState, sampling one pose whenever that value
 * changes.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationControl : MonoBehaviour {
    public float AnimState;

    AnimationState state;

    /// <summary>
    /// Starts at -1 so that the default AnimState of 0 still triggers a sample.
    /// </summary>
    float lastState = -1;

    // Use this for initialization
    void Start () {
	    GetComponent<Animation>().enabled = false;

        state = GetComponent<Animation>()[GetComponent<Animation>().clip.name];

        Update();
    }
	
	// Update is called once per frame
	void Update () {
        if (AnimState != lastState) {
            lastState = AnimState;

            state.time = AnimState;
            state.enabled = true;

		    GetComponent<Animation>().Sample();
            
		    // Disabling the state keeps the sampled pose fixed until AnimState changes again.
		    state.enabled = false;
        }
	}
}
