using UnityEngine;

/// <summary>
/// Manages controls of a car (from keyboard).
/// </summary>
[AddComponentMenu("Scripts/Car/CarControlLocal")]
[RequireComponent(typeof (CarControl))]
public class CarControlLocal : MonoBehaviour
{
	private	CarControl car;
	public bool UserInputEnabled = true;
	float throttleTime = 0.2f;
	float throttleReleaseTime = 0.2f;

	float throttle; // internal throttle setting
	float brake; // internal brake setting
	float steer;
	float handbrakeSpeed = 1f;
	bool steerHelp;
	public float targetSteerAngle;
	float steerHelpOff;
	
	// Use this for initialization
	private void Start ()
	{
		// get the car controller
		car = GetComponent<CarControl> ();
	}


	private void Update ()
	{
		// nb: could change this to FixedUpdate rather than depending on framerate of game for physics
		// but on slower PCs might get into inconsistent state

		if (UserInputEnabled)
		{
			// read input from the input manager
			GetInput ();

			// pass the input to the car!
			UpdateDigitalSteering ();
		}
	}


	private void GetInput ()
	{
		// read the player input and pass it into the standard car script
		// Should really get this from an 'input' class/object than direct from Input, to make
		// mobile/different control method easier to add in.

		// Handbrake
		if (Input.GetKey (KeyCode.Space))
		{
			car.Handbrake += ( Time.deltaTime * handbrakeSpeed );
			car.Handbrake = Mathf.Clamp01( car.Handbrake );
		}
		else
		{
			car.Handbrake = 0;
		}

		// Steering
		steer = ( Input.GetKey( KeyCode.LeftArrow ) ? (-1) : 0) + ( Input.GetKey( KeyCode.RightArrow ) ? 1 : 0 );
	
		// Throttle & Brake
		car.FlyControl = false;

		bool accelKey = Input.GetKey( KeyCode.UpArrow );
		bool invKey = Input.GetKey(KeyCode.DownArrow);
		float throttleS = 0.0f;
		if ( accelKey )
		{
			throttleS = 1.0f;
		}
		else if ( invKey )
		{
			throttleS += -1.0f;
		}

		if ( car.powertrain.automatic && car.powertrain.gear == 0 )
		{
			// has been put into reverse gear
			accelKey = Input.GetKey(KeyCode.DownArrow);
			invKey = Input.GetKey( KeyCode.UpArrow );
		}

		if ( accelKey )
		{
			throttle += ( Time.deltaTime / throttleTime );
		}
		else
		{
			throttle -= ( Time.deltaTime / throttleReleaseTime );
		}
		throttle = Mathf.Clamp01(throttle);

		if ( invKey )
		{
			brake += ( Time.deltaTime / throttleTime );
			throttle = 0f; // turn off throttle to keep revs/wheelspin low, better for use with traction control system.
		}
		else if ( throttle == 0f && car.Handbrake == 0 && car.GetSpeedMPS() < 1.4f )
		{
			// if not accel or brake, wind off the brake, and if completely stopped then add a little extra brake to keep it there nicely.
			// without this the car creeps on hills, and children on their pocket bikes run away.
			brake += ( Time.deltaTime );
		}
		else
		{
			brake -= ( Time.deltaTime / throttleReleaseTime );
		}
		brake = Mathf.Clamp01(brake);

		car.Throttle = throttle;
		car.ThrottleSign = throttleS; // hacky for negative throttle setting
		car.Brake = brake;

		if ( !car.powertrain.automatic )
		{
			// manual shift
			if ( Input.GetKeyDown( KeyCode.A ) )
			{
				car.ShiftUp();
			}

			if ( Input.GetKeyDown( KeyCode.Y ) )
			{
				car.ShiftDown();
			}
		}
	}


	private void UpdateDigitalSteering( )
	{
		float speed = car.GetSpeedMPS();

		if ( steer == 0 )
		{
			steerHelp = false;
			targetSteerAngle = 0;

			Vector3 localVelocity = transform.InverseTransformDirection( GetComponent<Rigidbody>().velocity );
			if ( localVelocity.z > 5.0f && Mathf.Abs( localVelocity.x ) > Mathf.Abs( localVelocity.z * 0.2f ) )
			{
				localVelocity.y = 0;
				float angle = Vector3.Angle( Vector3.forward, localVelocity );
				if ( angle > 10.0f )
				{
					// left or right?
					if ( localVelocity.x < 0 )
					{
						angle *= (-1);
					}

					targetSteerAngle = angle * 0.5f;
					steerHelp = true;
				}
			}

			int sign = (targetSteerAngle >= car.ActualSteerAngle) ? 1 : (-1);

			float steerSpeed = car.SteerSpeed;

			if (targetSteerAngle == 0.0f)
			{
				// when returning the wheel to straight, wind it back "more" at higher speed,
				// this improves stability.
				steerSpeed *=  Mathf.Min( speed / 12.0f, 1.5f );
			}
			float newSteerAngle = car.ActualSteerAngle + ( sign * Time.deltaTime * steerSpeed * car.MaximumSteerAngle);

			// check if we've gone far enough and clamp to the target if so
			if ( ( sign > 0 && newSteerAngle > targetSteerAngle ) ||
			     ( sign < 0 && newSteerAngle < targetSteerAngle ) )
			{
				car.ActualSteerAngle = targetSteerAngle;
			}
			else
			{
				car.ActualSteerAngle = newSteerAngle;
			}
		}
		else
		{
			car.ActualSteerRatio += ( Time.deltaTime * car.SteerSpeed * Mathf.Sign( steer ) );
		}
	}
}
