using UnityEngine;

/// <summary>
/// Manages controls of a car using passed-in values (e.g from a remote client)
/// </summary>
[AddComponentMenu("Scripts/Car/CarControlAI")]
[RequireComponent(typeof (CarControl))]
public class CarControlAI : MonoBehaviour
{
	private CarControl car;

	// Use this for initialization
	private void Awake ()
	{
		// get the car controller
		car = GetComponent<CarControl> ();
	}

	private void Start ()
	{
	}

	public void SetThrottle (float f)
	{
		car.ThrottleSign = f == 0f ? 0f : Mathf.Sign (f);
		car.Throttle = Mathf.Clamp01 (Mathf.Abs (f));
	}

	public void SetBrake (float f)
	{
		car.Brake = Mathf.Clamp01 (f);
	}

	public void SetSteering (float angle)
	{
		car.ActualSteerAngle = angle;
	}

	public float GetMaxSteerAngle ()
	{
		return car.MaximumSteerAngle;
	}

	public float GetActualSteerAngle ()
	{
		return car.ActualSteerAngle;
	}

	public float GetSpeedMPS ()
	{
		return car.GetSpeedMPS ();
	}

	public int GetGear ()
	{
		return car.powertrain.gear;
	}

	public Vector3 GetVelocity ()
	{
		return car.GetComponent<Rigidbody> ().velocity;
	}
}
