// Stand-in for the camera image effects of Unity's Standard Assets: components holding their settings; nothing is drawn.
using UnityEngine;

public class Bloom : MonoBehaviour
{
	public bool enableFlare;
}
