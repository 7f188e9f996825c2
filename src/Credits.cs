/*
 * An auto-scrolling credits panel with a game-over overlay. The panel returns to startPosition on
 * Awake and on every enable. The overlay starts visible only when the last event was Credits, and
 * scrolling runs only while the overlay is hidden. OnContinue hides the overlay after half a
 * second, which lets scrolling start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class Credits : MonoBehaviour {

    public Image panel;
    public RectTransform startPosition;

    public Scrollbar scrollbar;

    public ScrollRect scrollrect;

    public GameObject GameOver;

    public GameObject Header;
    

    public PointerEventData drag;

    public float scrollspeed = 70;

    // Use this for initialization
    void Awake() {
        panel.rectTransform.localPosition = startPosition.transform.localPosition;
        if (GameSettings.Instance.lastEvent == GameSettings.LastEvent.Credits) {
            GameOver.SetActive(true);
        } else {
            GameOver.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update() {

        // Any active touch pauses auto-scroll for that frame.
        if (!GameOver.activeSelf && panel != null && Input.touchCount == 0) {
            Vector3 pos = panel.rectTransform.localPosition;

            pos.y += scrollspeed * Time.deltaTime;
            // Once the scrollbar value drops below 0.01, the panel jumps back to the start,
            // looping the credits. At 70 units per second and 60 frames per second, each frame
            // moves about 1.17 units.
            if (scrollbar.value < 0.01f) pos = startPosition.transform.localPosition;
            panel.rectTransform.localPosition = pos;            
        }
    }

    private void OnEnable() {
        panel.rectTransform.localPosition = startPosition.transform.localPosition;
        if(this.Header){
            this.Header.SetActive(false);
        }
    }

    private void OnDisable() {
         if(this.Header){
            this.Header.SetActive(true);
        }
    }

    public void OnContinue() {
        StartCoroutine(Continue());     
    }

    IEnumerator Continue() {
        yield return new WaitForSeconds(0.5f);
        GameOver.SetActive(false);

    }
}
