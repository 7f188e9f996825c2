/*
 * Tracks whether a pointer is held on this view by setting a flag on press and release, saving the
 * mouse position at each press, and resets the center object's rotation on start.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CarView : MonoBehaviour
{
	private bool touching = false;
	public GameObject center;
	private Vector3 lastPos;
	
	private float currSpeed;
	public float CameraRotationSpeed = 10.0f;
	// Use this for initialization
	void Start ()
	{
		center.transform.rotation = Quaternion.identity;
	}
	
	public void OnPointerDown (BaseEventData ev)
	{
		touching = true;
		lastPos = Input.mousePosition;
	}
	
	
	public void OnPointerUp (BaseEventData ev)
	{
		touching = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
