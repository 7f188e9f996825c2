/*
 * Each time the object is enabled, it shows the next of three statically cached yoyo images on the
 * button, along with its number and click URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class YoyoCaching : MonoBehaviour {

    public LinkButton yoyo;

    public static Sprite[] yoyoImages = new Sprite[3];
    public static string[] clickURLs = new string[3];
    
    private static int currentYoYo;

    public void SetNextYoyo() {
        if (yoyoImages != null && clickURLs != null && yoyoImages[currentYoYo] != null && clickURLs[currentYoYo] != null) {
            yoyo.GetComponent<Image>().sprite = yoyoImages[currentYoYo];
            yoyo.num = currentYoYo + 1;
            yoyo.ANDROID_URL = clickURLs[currentYoYo];
            yoyo.URL = clickURLs[currentYoYo];
        }
        // The index advances even when the slot was empty and skipped, so the cycle runs 0, 1, 2,
        // 0 and is shared across instances.
        currentYoYo++;
        if (currentYoYo > 2) {
            currentYoYo = 0;
        }
    }

    private void OnEnable() {
        SetNextYoyo();
    }
}
