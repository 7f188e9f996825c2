/*
 * A Unity camera controller that follows a target vehicle each frame in LateUpdate. For the hood
 * and roof types it copies the pose of child transforms found in Awake. For the chase type it runs
 * FixedUpdate0, which either turns the stored offset camDir by mouse deltas or swings it behind
 * the car at a speed-scaled rate. It then sphere-casts from the last position so the camera slides
 * along obstacles. StartStuntMode freezes the camera at a point and only aims it until the car
 * lands or slows, while airtime in timeOnFly adds a roll about the view axis.
 */
using UnityEngine;

public class CarCamera : MonoBehaviour {
	
	public enum CameraType {Hood, Roof, Chase}
	public float height = 2f;
	public float distance = 4f;
	float minFov = 10f;
	public Vector3 targetOffset = Vector3.zero;
	
	float speedMul = 1f;
	float mouseLookTime = 1f;
	/// <summary>
	/// Airtime accumulator kept between -timeOnFlyEffectWait and flyFadeTime; the roll only shows
	/// while it is positive, so with the defaults a jump needs 0.8 s of flight before any roll
	/// appears.
	/// </summary>
	float timeOnFly = 0f;
	float timeOnFlyEffectWait = 0.8f;
	float flyFadeTime = 1.4f;
	/// <summary>
	/// Sign (+1 or -1) of the airborne roll, re-picked from the parity of whole seconds of
	/// Time.time whenever timeOnFly settles at its floor.
	/// </summary>
	int irany = 1;
	bool rollEffect = false;
	
	Transform hoodCam = null;
	Transform roofCam = null;
	Transform target = null;
	CameraType type = CameraType.Chase;

	LayerMask raycastLayers = -1;
	/// <summary>
	/// Offset from the target position to the camera without the height lift; it is rebuilt from
	/// the final camera position after the collision sweep each frame.
	/// </summary>
	Vector3 camDir = Vector3.zero;
	Vector3 currUp;
	Vector3 defaultTargetOffset;
	CarControl car = null;
	Vector3 extraVelo = Vector3.zero;
	Camera camera;
	float defaultFOV;
	Vector3 defaultROT;
	float currentCameraAngle = 0f;
	float flyingStartTime;

	public bool StuntMode {get; private set;}

	/// <summary>
	/// Ignored while already in stunt mode; setting stuntStartTime two seconds ahead stops
	/// LateUpdate from testing the end condition during that time.
	/// </summary>
	public void StartStuntMode(Vector3 pos) {
		if (!StuntMode) {
			stuntStartTime = Time.time+2f;
			stuntEndTime = 0f;
			StuntMode = true;
			camera.transform.position = pos;
		}
	}

	bool backlooking = false;
	bool lastBacklooking = false;
	bool reverse = false;
	bool mouseLooking = false;
	float mouseX = 0f;
	float mouseY = 0f;
	float lastDiffAngle = 0f;
	Vector3 targetPos;
	public Vector3 camPos;
	float aktDistance;
	float inCollTime;
	float speed;
	Vector3 velo;
	Vector3 bw;
	public Vector3 lastPos;
	Rigidbody targetBody;
	float stuntEndTime;
	float stuntStartTime;

	public CameraType Type {
		get {
			return type;
		} set {
			type = value;
			// Switching to chase restarts directly behind the target, so no stale offset from an
			// earlier mode is reused.
			if (type == CameraType.Chase && target) {
				camDir = -target.forward*distance;	
			}
			PlayerProfile.Instance.LastCamera = type;
		}
	}

	void Awake () {
		camera = Camera.main;
		hoodCam = transform.Find("hoodcam");
		roofCam = transform.Find("roofcam");
	}

	public Vector3 TargetVelocity { get; private set; }
	
	void Start () {
		if (GameLogic.Instance != null) {
			target = GameLogic.Instance.PlayerVehicle.transform;
		} else {
			var driverPlayer = FindObjectOfType<DriverPlayer>();
			if (driverPlayer != null) {
				target = driverPlayer.transform;
			}
		}
		SetTarget(target);
		defaultFOV = camera.fieldOfView;
		timeOnFly = -timeOnFlyEffectWait;
		raycastLayers = ~(1 << LayerMask.NameToLayer("Car") | 1 << LayerMask.NameToLayer("Wheel") | 1 << LayerMask.NameToLayer("CP") | 1 << LayerMask.NameToLayer("Terrain"));
		irany = 1;
		aktDistance = distance;
		currUp = Vector3.up;
		currentCameraAngle = 0f;
		defaultTargetOffset = targetOffset;
	}

	public void Reset() {
		timeOnFly = -timeOnFlyEffectWait;
		irany = 1;
		aktDistance = distance;
		currUp = Vector3.up;
		currentCameraAngle = 0f;
		if (target)
			camDir = -target.forward*distance;
		targetOffset = defaultTargetOffset;		
	}

	/// <summary>
	/// Unhooks the previous car's events before hooking the new one, so handlers never stack;
	/// camDir is only seeded on the first assignment, and t is expected to carry a CarControl.
	/// </summary>
	public void SetTarget(Transform t) {
		target = t;
		if (car != null) {
			car.CollisionEnter -= car_CollisionEnter;
			car.CollisionStay -= car_CollisionStay;
		}
		if (t != null) {
			if (car==null) {
				camDir = -target.forward*distance;
			}
			targetBody = target.GetComponent<Rigidbody>();
			car = target.GetComponent<CarControl>();
			car.CollisionEnter += car_CollisionEnter;
			car.CollisionStay += car_CollisionStay;
		}
	}

	void car_CollisionStay (Collision c)
	{
		// Clears the airborne start time on any contact where either collider is terrain.
		if (flyingStartTime!=0) {
			if (c.contacts[0].thisCollider is TerrainCollider || 
			    c.contacts[0].otherCollider is TerrainCollider) {
					flyingStartTime=0;
			    }
		}
	}


	void car_CollisionEnter (Collision c)
	{

	}

	void LateUpdate () {
		if (target==null) return;
		if (StuntMode) {
			camera.transform.LookAt(target);
			// After the two-second delay, landing or dropping below 2 speed schedules the end one
			// second later, and the zero check schedules it only once.
			if (stuntEndTime==0&&stuntStartTime<Time.time) {
				if (car.WheelOnGround()||car.GetSpeedMPS()<2) {
					stuntEndTime = Time.time+1f;
				}
			}
			if (stuntEndTime!=0 && Time.time>stuntEndTime) {
				StuntMode = false;
			}
			backlooking = false;
			mouseLooking = false;
		} else {
			

			backlooking = false;
			if (!reverse) {
				backlooking = Input.GetKey(KeyCode.Tab);
			}
			mouseLooking = false;
			if (!backlooking&&!lastBacklooking) {
					if (mouseY!=0 || mouseX!=0) {
						mouseLooking = true;
					}
			}
			if (car!=null) {
				// Airborne above 2 speed, timeOnFly grows and is capped at flyFadeTime; once
				// grounded it decays at 1.2 times real time, so from 1.4 it reaches 0 in about
				// 1.17 s.
				if(!car.WheelOnGround()&&car.GetSpeedMPS()>2f) {
					timeOnFly += Time.deltaTime;
					if (timeOnFly>flyFadeTime) {
						timeOnFly=flyFadeTime;
					}
					if (flyingStartTime==0) {
						flyingStartTime = Time.time;
					}
				} else
				if(timeOnFly>flyFadeTime) {
					timeOnFly=flyFadeTime;
				} else if (timeOnFly>-timeOnFlyEffectWait) {
					timeOnFly -= Time.deltaTime*1.2f;
					if (timeOnFly<-timeOnFlyEffectWait) {
						timeOnFly=-timeOnFlyEffectWait;
						irany = (((int)Time.time %2)*2)-1;
					}
				}
			}
		}
		
		// Hood and roof need both child transforms; if either is missing the chase logic runs
		// instead.
		if (type!=CameraType.Chase && hoodCam!=null && roofCam!=null) {
			Camera.main.transform.position = type==CameraType.Roof ? roofCam.position : hoodCam.position;
			Camera.main.transform.rotation = type==CameraType.Roof ? roofCam.rotation : hoodCam.rotation;
		} else {
			FixedUpdate0();
		}
		if (PlayerProfile.Instance.IsThisAuto(InputType.GyroTouchGas) || 
		    PlayerProfile.Instance.InputType == InputType.GyroTouchGas)
		if (PlayerProfile.Instance.ScreenTilt) {
			// Tilt angle in degrees shifted by 180 into (-180, 180]; an upright reading of (0, -1)
			// gives atan2 = 180, which becomes 0, so no roll is added.
			float angle = (180/Mathf.PI)*Mathf.Atan2(Input.acceleration.x,Input.acceleration.y);
			if (angle > 0){
				angle = angle - 180f;
			}
			else {
				angle = angle + 180f;
			}
			currentCameraAngle += (angle-currentCameraAngle)*Time.deltaTime*6f;
			Camera.main.transform.Rotate(Vector3.forward, currentCameraAngle);
		}
	}


	void FixedUpdate0 () {
		if (StuntMode) {
			return;
		}
		// The collision sweep starts from this pre-move position.
		lastPos = camera.transform.position;
		if (mouseLooking) {
			// Works in the target's local space unless rolled over, so the orbit turns with the
			// car.
			bool workOnTargetSpace = !car.IsRolledOver;
			Vector3 origCamDir;
			if (workOnTargetSpace) {
				origCamDir = target.InverseTransformDirection(camDir);
			} else {
				origCamDir = camDir;
			}
			Quaternion origDirQ = Quaternion.LookRotation(origCamDir);
			Quaternion neuDelta = Quaternion.Euler(mouseY*1f,mouseX*1f, 0f);

			Vector3 newDir = (origDirQ*neuDelta).eulerAngles;
			// Keeps the pitch between 350 and 25 degrees, that is -10 to +25.
			if (newDir.x>180f&&newDir.x<350f) {
				newDir.x = 350f;
			} else if (newDir.x <=180f && newDir.x>25f) {
				newDir.x = 25f;
			}
			Quaternion adjDir = Quaternion.Euler(newDir);
			origCamDir = adjDir * Vector3.forward * Mathf.Lerp(origCamDir.magnitude, distance, Time.deltaTime);
			if(workOnTargetSpace) {
				camDir = target.TransformDirection(origCamDir);
			} else {
				camDir = origCamDir;
			}
			targetOffset.x = Mathf.Lerp(targetOffset.x, 0f, Time.deltaTime);
			currUp = calcCurrUp();
			// Zeroing speedMul stops the chase swing from snapping back right after mouse look; it
			// recovers once the target has moved above 2 speed for more than a second.
			speedMul = 0f;
			mouseLookTime = 0f;
		} else {
			TargetVelocity = targetBody.velocity;
			// With speed capped at 25 and speedMul 1, the swing rate below is 6.25 times
			// deltaTime.
			speed = Mathf.Min(TargetVelocity.magnitude, 25f) * speedMul;
			float origY = camDir.y;
			camDir.y = 0f;
			bw = -TargetVelocity.normalized * aktDistance;
			// Vertical part of the velocity-based offset, which camDir.y eases toward below.
			float bwy = bw.y;
			bw.y = 0;
			float diffAngle = Vector3.Angle(camDir, bw);
			lastDiffAngle = diffAngle;
			
			// Moving against the facing direction; while true, Tab back-look is disabled.
			reverse = (Vector3.Dot(TargetVelocity, target.forward) < 0);
			bw = -target.forward*aktDistance;
			if (backlooking) {
				// Back-look puts the camera in front at 1.2 times the distance and applies it
				// without smoothing.
				bw = target.forward*aktDistance*1.2f;
				lastBacklooking = true;
			} else if (lastBacklooking) {
				bw = -target.forward*aktDistance;
			}

			camDir = (!backlooking && !lastBacklooking) ? Vector3.Slerp(camDir, bw, Time.deltaTime*(speed*0.25f)) : bw;
			// lastBacklooking is cleared one frame after release, so that frame snaps behind
			// before smoothing resumes.
			if (!backlooking && lastBacklooking) {
				lastBacklooking = false;
			}
			if (!backlooking) {
				camDir.y = Mathf.Lerp(origY, bwy, Time.deltaTime*(speed*0.1f));
			}
			if (speed>2) {
				// Steering shifts the look point sideways by up to 3 units; with a 15 degree angle
				// that is 1.5, and aktDistance becomes 4 + 1.05 = 5.05.
				targetOffset.x = Mathf.Lerp(targetOffset.x, Mathf.Clamp(car.ActualSteerAngle/30, -1,1)*3f, Time.deltaTime/2f);
				aktDistance = distance+(Mathf.Abs(targetOffset.x)*0.7f);
				
				currUp = calcCurrUp();
				camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, defaultFOV, Time.deltaTime*2);
			}
			if (TargetVelocity.magnitude>2f) {
				mouseLookTime += Time.deltaTime;
				if (mouseLookTime>1f) {
					speedMul = Mathf.Lerp(speedMul, 1, Time.deltaTime*0.25f);
				}
			}
		}
		targetPos = target.position + target.forward*targetOffset.z + target.right*targetOffset.x + currUp*targetOffset.y;
		camPos = target.position+camDir + currUp*height;
		
		Vector3 diffPos = camPos-targetPos;
		bool hitted = true;
		int collCount = 4;
		int collId = 0;
		// Up to four sweeps; each hit removes the part of the move along the hit normal, and moves
		// over 50 units skip the sweep.
		while(hitted && collId<collCount) {
			collId++;
			hitted=false;
			Vector3 walk = camPos-lastPos;
			if (walk.magnitude>50) break;
			RaycastHit[] hits = Physics.SphereCastAll(new Ray(lastPos, walk.normalized), 1f, walk.magnitude, raycastLayers);
			if (hits.Length>0 && hits[0].distance<Vector3.Distance(lastPos, camPos+walk.normalized)) {
				float dott = Vector3.Dot(walk, hits[0].normal);
				walk -=hits[0].normal*dott;
				camPos = lastPos + walk;
				hitted = true;
			}
		}
		camDir = (camPos-target.position - currUp*height);

		camera.transform.position = camPos; 
		camera.transform.LookAt(targetPos);
		
		if (rollEffect || timeOnFly>0) {
			Vector3 euler = camera.transform.localRotation.eulerAngles;
			// At the cap of 1.4 the roll is 14 degrees, and at 0.7 it is 3.5; once timeOnFly falls
			// to zero or below, one last pass resets the roll to 0 and clears rollEffect.
			euler.z = Mathf.Lerp(0f, timeOnFly*10f, timeOnFly/flyFadeTime) * irany;
			camera.transform.localRotation = Quaternion.Euler(euler);
			rollEffect = timeOnFly>0f;
		}
	}

	/// <summary>
	/// Eases the up vector toward the car's up, or world up when rolled over or airborne, and
	/// limits it to 60 degrees from world up.
	/// </summary>
	Vector3 calcCurrUp() {
		Vector3 origUp = target.up;
		if (car.IsRolledOver || !car.WheelOnGround()) {
			origUp = Vector3.up;
		}
		Vector3 adjustedUp = Vector3.Slerp(currUp, origUp, Time.deltaTime*0.25f);
		if (Vector3.Angle(Vector3.up, adjustedUp)>60f) {
			adjustedUp = Vector3.RotateTowards(Vector3.up, adjustedUp, Mathf.PI/3,float.MaxValue).normalized;
		}
		return adjustedUp;
	}
}
