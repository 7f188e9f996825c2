/*
 * Keeps EscapeKeyGate.ignoreEscape set to true only while this popup is enabled.
 */
using UnityEngine;

public class ConfirmPopup : MonoBehaviour {
	
	void OnEnable(){
		EscapeKeyGate.ignoreEscape = true;
	}

	void OnDisable(){
		EscapeKeyGate.ignoreEscape = false;
	}


}
