using UnityEngine;

public class iPhoneXAdjustment : MonoBehaviour {

    public float targetX;
    public float targetY;

    // Use this for initialization
    void Awake() {

        float aspectRatio = (float)Screen.width / Screen.height;

        // Only apply for iPhone X aspect ratio
        if (aspectRatio >= 2.16f) {
            var rect = gameObject.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(targetX, targetY);
        }
    }
}
