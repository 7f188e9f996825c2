/*
 * Turns this object to face target each frame, after Update movement.
 */
using UnityEngine;

public class CameraLookAt : MonoBehaviour {

    public Transform target;

    void LateUpdate() {
        transform.LookAt(target);
    }
}
