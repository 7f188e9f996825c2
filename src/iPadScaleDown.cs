/*
 * Scales the object uniformly once at start, picking one of three inspector values by the main
 * camera's aspect ratio.
 */
using UnityEngine;

public class iPadScaleDown : MonoBehaviour {

    public float scale = 0.85f;
    public float scale16_10 = 0.9f;
    public float scale16_9 = 1.0f;

    // Use this for initialization
    void Start()
    {
        // For example, 4:3 (1.33) takes scale, 16:10 (1.6) takes scale16_10, and 16:9 (1.78) falls
        // through to scale16_9.
        if (Camera.main.aspect <= 1.34f)
        {
            transform.localScale = Vector3.one * scale;
        }
        else if (Camera.main.aspect <= 1.61f)
        {
            transform.localScale = Vector3.one * scale16_10;
        }
        else
        {
            transform.localScale = Vector3.one * scale16_9;
        }
    }
}
