using UnityEngine;

public class EscapeKeyGate : MonoBehaviour
{
	public static bool ignoreEscape;
	public GameObject panelDR;
}
