/*
 * Shows a randomly chosen sprite from the array on this object's Image each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class CycleSprite : MonoBehaviour {
    public Sprite[] sprites;
    
    private Image img;
    
    private void Awake() {
        img = GetComponent<Image>();
    }
    
    private void OnEnable() {
        // The integer Random.Range excludes its maximum, so any index from 0 to Length-1 can be
        // picked; sprites needs at least one entry.
        img.sprite = sprites[Random.Range(0, sprites.Length)];
    }
}
