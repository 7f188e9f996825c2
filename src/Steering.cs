/*
 * Adds each frame's change in pointer angle around the wheel's screen position to a clamped angle,
 * and eases the angle back to zero at a fixed rate once released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The on-screen steering wheel: turned by dragging around its centre, it springs back when let go.
/// </summary>
public class Steering : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public float maximumSteeringAngle = 200f;
	public float wheelReleasedSpeed = 350f;

	float angle;
	float lastPointerAngle;
	bool held;

	public void OnPointerDown(PointerEventData eventData)
	{
		held = true;
		lastPointerAngle = PointerAngle(eventData.position);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		held = false;
	}

	void OnDisable()
	{
		held = false;
		angle = 0;
		transform.localRotation = Quaternion.identity;
	}

	void Update()
	{
		if (held)
		{
			float pointerAngle = PointerAngle(Input.mousePosition);
			// DeltaAngle gives the shortest signed difference, so crossing the ±180 boundary does
			// not jump: a last angle of 170 and a new one of -170 add +20.
			angle = Mathf.Clamp(angle + Mathf.DeltaAngle(lastPointerAngle, pointerAngle), -maximumSteeringAngle, maximumSteeringAngle);
			lastPointerAngle = pointerAngle;
		}
		else
		{
			// At 350 degrees per second and a 0.02 s frame, the wheel turns back 7 degrees per
			// frame.
			angle = Mathf.MoveTowards(angle, 0, wheelReleasedSpeed * Time.deltaTime);
		}
		transform.localRotation = Quaternion.Euler(0, 0, -angle);
	}

	float PointerAngle(Vector2 pointer)
	{
		Vector2 dir = pointer - (Vector2)transform.position;
		// Atan2(x, y) measures from straight up, with clockwise positive, so a pointer directly
		// right of the centre gives 90.
		return Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg;
	}

	public float GetAngle()
	{
		// The result runs from -1 to 1; for example, an angle of 100 with a maximum of 200 gives
		// 0.5.
		return angle / maximumSteeringAngle;
	}
}
