using UnityEngine;
using UnityEngine.UI;

public class ClickButtonOnBack : MonoBehaviour {

	public Button btn;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// GetKeyUp fires once per release, so one Back or Escape press clicks the button once.
		if (this.gameObject.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape)){
			btn.onClick.Invoke();
		}

	}
}
