/*
 * Simulates an engine and gearbox and drives the powered wheels each frame. Awake builds a
 * torque-by-RPM curve from the TorqueCurve table or a default. Start precomputes the RPM drop for
 * each upshift from that curve. Update does nothing until SetPoweredWheels has run. Update turns
 * throttle into engine torque and splits it over the wheels through the overall ratio. It then
 * sets engine RPM from the fastest wheel, or integrates it freely while clutching, and finally
 * runs the automatic gear logic and the clutch timer, which share gear, rpm and clutchTime.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Car/Powertrain")]
public class Powertrain : MonoBehaviour {

	public float finalDriveRatio = 3.23f;
	private float minRPM = 1500;
	private float maxRPM = 4500;
	/// <summary>
	/// RPM of the torque peak, set by CreateTorqueCurve; checkGearDown uses it as the downshift
	/// threshold.
	/// </summary>
	private float maxTrqRpm = 4500;
	private float torqueRPM = 3500;
	
	public float engineInertia = 0.5f;
	/// <summary>
	/// Friction torque is engineBaseFriction + rpm * engineRPMFriction, e.g. 25 + 3000 * 0.02 = 85
	/// at 3000 rpm.
	/// </summary>
	public float engineBaseFriction = 25;
	public float engineRPMFriction = 0.02f;
	public Vector3 engineOrientation = Vector3.forward;
	
	private TorqueRPMPair[] torques;
	
	/// <summary>
	/// With four powered wheels (share .25), the defaults give each steering wheel .35 and each
	/// other wheel .15 of engine torque times ratio, summing to 1.
	/// </summary>
	public float frontDrivetrainFraction = 1.4f;
	public float rearDrivetrainFraction = .6f;
	
	public bool automatic = true;
	/// <summary>
	/// Index into gearRatios; the automatic logic picks 0 on negative throttle input, 1 on none,
	/// and 2 and up when driving forward.
	/// </summary>
	public int gear = 1;
	
	public float rpm = 1000;
	
	private WheelPhysics[] poweredWheels;
	
	private float drivetrainFraction = .5f;
	
    private float clutchTime = float.MaxValue;
    public float maxClutchTime = .4f;

    public bool Clutching { get; private set; }

	public bool shiftTriggered = false;
	
	public bool soundPlayed = false;
	
	public float[] gearRatios;
	
	private float maxangvel;

	public float differentialLockCoefficient = 1;
	
	public float Throttle {
		get {
			return throttle;
		}
		set {
			// Input set during a clutch is stored as 0 and is not restored when the clutch ends.
			throttle = Clutching ? 0 : value;
		}
	}
	
	public float ThrottleInput {
		get {
			return throttleInput;
		}
		set {
			throttleInput = Clutching ? 0 : value;
		}
	}
	
    public float MaxTorque { get; set; }
    public float throttle;
    private float throttleInput;
	
	public float slipRatio;
	
	private float engineAngularVelo = 0;
	
	public float MaxRPM {
		get {
			return maxRPM;
		}
	}
	
	public float MinRPM {
		get {
			return minRPM;
		}
	}
	
	AnimationCurve torqueCurve;
    public AnimationCurve torqueCurveNorm;
	
	public float[] speedLimitsInGears;
	
	SoundControl soundControl;
	
	void Awake() {
		torques = transform.GetComponent<TorqueCurve>().torques;

        CreateTorqueCurve(1, 1);
		soundControl = GetComponent<SoundControl>();
	}
	
	float [] rpm_diffs_for_shift;
	
	/// <summary>
	/// Entry i is the rpm drop for a shift from gear i to i+1, and the last entry stays 0; it is
	/// built from the curve and maxRPM that Awake set up.
	/// </summary>
	void Start() {
		rpm_diffs_for_shift = new float[gearRatios.Length];
		for(int i = 1; i < gearRatios.Length; i++) {
		    rpm_diffs_for_shift[i-1] = calcRPMDiff(i);
		}
	}
	
	
	public void  SetPoweredWheels ( WheelPhysics[] wps  ){
	    poweredWheels = wps;
	    CalculateSpeedLimits();
	    drivetrainFraction = 1.0f/poweredWheels.Length;
	    maxangvel = maxRPM * Mathf.PI / 30;
	}
	
	void CalculateSpeedLimits() {
		if(speedLimitsInGears.Length != gearRatios.Length) {
			speedLimitsInGears = new float[gearRatios.Length];
		}
		float wheelCirc = poweredWheels[0].radius * 2 * Mathf.PI;
		for(int i = 0; i < speedLimitsInGears.Length;i++) {
		    if (i < 2)
            {
		        speedLimitsInGears[i] = -1;
		    }
		    else
		    {
                // Gear i may reach maxRPM less 10% per gear above 1, turned into kph. Example:
                // maxRPM 8000, i = 2, ratio 3.0, final 3.23, radius 0.3 m gives 7200 / 9.69 = 743
                // wheel rpm, / 60 * 1.885 m = 23.3 m/s, * 3.6 = about 84 kph.
                speedLimitsInGears[i] = maxRPM * (1 - (i - 1) / 10f) / (gearRatios[i] * finalDriveRatio) / 60 * wheelCirc * 3.6f;
            }
		}
	}

	void CreateTorqueCurve(float rpmMul, float torqueMul)
	{
        torqueCurve = new AnimationCurve();
        torqueCurveNorm = new AnimationCurve();
        float maxTrq = 0;
        if (torques == null)
        {
            torqueCurve.AddKey(0, 0);
            torqueCurve.AddKey(1000 * rpmMul, 400 * torqueMul);
            torqueCurve.AddKey(2000 * rpmMul, 450 * torqueMul);
            torqueCurve.AddKey(3000 * rpmMul, 475 * torqueMul);
            torqueCurve.AddKey(4500 * rpmMul, 500 * torqueMul);
            torqueCurve.AddKey(6000 * rpmMul, 350 * torqueMul);
            torqueCurve.AddKey(8000 * rpmMul, 5 * torqueMul);
            maxTrqRpm = 4500;
            maxTrq = 500;
        }
        else
        {
            for (int i = 0; i < torques.Length; i++)
            {
                torqueCurve.AddKey(torques[i].RPM * rpmMul, torques[i].Torque * torqueMul);
                if (torques[i].Torque > maxTrq)
                {
                    maxTrq = torques[i].Torque;
                    maxTrqRpm = torques[i].RPM;
                }
            }
        }
        for (int i = 0; i < torqueCurve.keys.Length; i++)
        {
            torqueCurveNorm.AddKey(torqueCurve.keys[i].time, torqueCurve.keys[i].value / maxTrq * 10);
        }
        // ClampForever returns the end keys' torque outside the curve instead of extrapolating.
        torqueCurve.preWrapMode = WrapMode.ClampForever;
        torqueCurve.postWrapMode = WrapMode.ClampForever;
        torqueCurveNorm.preWrapMode = WrapMode.ClampForever;
        torqueCurveNorm.postWrapMode = WrapMode.ClampForever;

        maxRPM = 8000 * rpmMul;

        SetMaxTorque();
    }

    private void SetMaxTorque()
    {
        MaxTorque = 0;
        for (int i = 0; i < torqueCurve.keys.Length; i++)
        {
            if (torqueCurve.keys[i].value > MaxTorque)
            {
                MaxTorque = torqueCurve.keys[i].value;
            }
        }
    }

    public void SetFinalDriveRatio(float f)
    {
        finalDriveRatio = f;
        CalculateSpeedLimits();
    }

    /// <summary>
    /// Needs SetPoweredWheels to have run first, since CalculateSpeedLimits reads poweredWheels[0].
    /// </summary>
    public void changeTorqueCurve(float rpmMul, float torqueMul)
    {
        CreateTorqueCurve(rpmMul, torqueMul);
        CalculateSpeedLimits();
        maxangvel = maxRPM * Mathf.PI / 30;
    }

	float Sqr(float x) { return x * x; }
	
	/// <summary>
	/// Uses throttle magnitude, so its sign never flips engine torque; rpm below minRPM is raised
	/// in place before the lookup.
	/// </summary>
	float CalcEngineTorque(float engineFrictionTorque) {
		if(rpm < minRPM) 
			rpm = minRPM;
		
		return torqueCurve.Evaluate(rpm) * Mathf.Abs(throttle);
	}
	
	public float ratio;
	public float driveTorque;
	public float engineTorque;
	
	float lastGearTime;

    private void Update()
    {
        if (poweredWheels == null)
        {
            return;
        }
        // A ratio of 0 while clutching cuts drive torque, inertia and friction to the wheels and
        // lets the engine rev freely.
        ratio = Clutching ? 0 : gearRatios[gear] * finalDriveRatio;
		float engineBrake = engineInertia * Sqr(ratio);
		float engineFrictionTorque = engineBaseFriction + rpm * engineRPMFriction;

		
		engineTorque = CalcEngineTorque(engineFrictionTorque);
		slipRatio = 0;	
		if(ratio == 0) {
			float engineAccel = (engineTorque - engineFrictionTorque) / engineInertia;
			engineAngularVelo += engineAccel * Time.deltaTime;
		}
		
		float maxWheelAngVel = 0;
		
		
		foreach(WheelPhysics wp in poweredWheels) {
			
			if(Mathf.Abs(wp.angularVelocity) > Mathf.Abs(maxWheelAngVel))
				maxWheelAngVel = wp.angularVelocity;
		}
		float driveFrictionTorque = engineFrictionTorque * Mathf.Abs(ratio) * drivetrainFraction;
		driveTorque = engineTorque * ratio * drivetrainFraction;
		float drivetrainInertia = engineBrake * drivetrainFraction;
		foreach(WheelPhysics wp in poweredWheels) {

		    // A wheel slower than its pair gets extra torque and a faster one less, in proportion
		    // to the lock coefficient.
		    float diffLockTrq = (wp.Pair.angularVelocity - wp.angularVelocity) * differentialLockCoefficient;
			wp.driveTorque = driveTorque * (wp.SteerWheel ? frontDrivetrainFraction : rearDrivetrainFraction) + diffLockTrq;
		    
			wp.driveTorque *= wp.torqueRateForCentering;
			wp.drivetrainInertia = drivetrainInertia;
			wp.driveFrictionTorque = driveFrictionTorque;

			slipRatio += wp.slipRatio * drivetrainFraction;

		} 
		// In gear, the engine follows the fastest wheel (largest magnitude, sign kept) times the
		// overall ratio.
		if(ratio != 0) {
			engineAngularVelo = maxWheelAngVel * ratio;
		}
		
		slipRatio *= Mathf.Sign(ratio);
		engineAngularVelo = Mathf.Clamp(engineAngularVelo, -maxangvel, maxangvel);
        
		rpm = engineAngularVelo * 9.549296f;
		rpm = Mathf.Clamp(rpm, minRPM, maxRPM);

		if(automatic) {
			updateGears();
		}
		updateClutch();

        
	}
	
	void updateGears() {
		float kph = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity).z * 3.6f;
		
		// Below 20 kph, or in gear 1, the gear follows the sign of throttle input.
		if((kph < 20 || gear == 1)) {
			if(throttleInput > 0)
				shiftGear(2);
			else if(throttleInput < 0)
				shiftGear(0);
			else
				shiftGear(1);
		} else {
			// At most one automatic shift per second; downshifts happen only from gear 3 up.
			if(gear > 1 && Time.time - lastGearTime > 1f) {
				if((kph > speedLimitsInGears[gear] && gear < gearRatios.Length - 1) || checkGearUp()) {
					shiftGear(gear + 1);
					lastGearTime = Time.time;
				} else if(gear > 2 && checkGearDown()) {
					shiftGear(gear - 1);
					lastGearTime = Time.time;
				}
			}
		}
	}
	
	/// <summary>
	/// Steps down from maxRPM by 100 rpm until the next gear's normalized wheel torque reaches the
	/// lower gear's torque at maxRPM. It returns that drop: 0 if the next gear already reaches it,
	/// and at most 5000.
	/// </summary>
	float calcRPMDiff(int gear) {
	    float gr = gearRatios[gear - 1];
		float gr_up = gearRatios[gear];
	    float gr_up_now = gr_up;
	    float rpm_diff = 0;
	    float rpm_now = maxRPM;
	    gr *= torqueCurveNorm.Evaluate(rpm_now);
	    while (gr_up_now < gr && rpm_diff < 50)
	    {
	        gr_up_now =  gr_up * torqueCurveNorm.Evaluate(rpm_now - rpm_diff * 100);
	        rpm_diff ++;
	    }
	    return rpm_diff * 100;
	}
	
	bool checkGearUp() {
		float trq_norm;
		float wheel_trq;
	    if(gearRatios.Length-1 == gear) return false;
	    trq_norm = torqueCurveNorm.Evaluate(rpm);
	    // Final drive is common to both gears, so ratio times normalized torque is enough; shift
	    // up when the next gear, at rpm lowered by the precomputed drop, gives at least as much.
	    wheel_trq = trq_norm * gearRatios[gear];
		trq_norm = torqueCurveNorm.Evaluate(rpm - rpm_diffs_for_shift[gear]);
		float wheel_trq_now = trq_norm * gearRatios[gear+1];
	    return wheel_trq <= wheel_trq_now;
	}
	
	bool checkGearDown() {
		// E.g. with the peak at 4500 rpm: downshift below 3375, or below 4500 with no positive
		// throttle.
		if( gear > 1 && (rpm < maxTrqRpm * .75f || (Throttle <= 0 && rpm < maxTrqRpm))) {		   
			return true;
	   } else return false;
	}
	
	void shiftGear(int _gear) {
		// Refused for the same gear, while locked, or if any powered wheel is off the ground.
		if( _gear != gear && !transmissionLocked) {
			
			foreach(WheelPhysics wp in poweredWheels)
				if(!wp.onGround)
					return;
			
			shiftTriggered = true;
			DoClutching(gear, _gear);
			gear = _gear;	
		} 
		return;
	}
	
	private bool transmissionLocked = false;
	
	/// <summary>
	/// The lock is lifted first because shiftGear refuses while locked; disabling only unlocks.
	/// </summary>
	public void StartMode(bool enable) {
		if(enable) {
			transmissionLocked = false;
			shiftGear(1);
		}
		
		transmissionLocked = enable;
			
		
	}
	
	/// <summary>
	/// Leaving gear 1 sets clutchTime to its end, so no clutch follows; any other shift starts a
	/// full maxClutchTime of clutching.
	/// </summary>
	public void DoClutching(int currentGear, int nextGear) {
        if (currentGear == 1)
        {
            clutchTime = maxClutchTime;
        }
        else
        {
            clutchTime = 0;
        }
    }

    void updateClutch()
    {
        if (clutchTime < maxClutchTime)
        {
            clutchTime += Time.deltaTime;
        }
        Clutching = clutchTime < maxClutchTime ;
    }

    public void ShiftUp()
    {
        if (gear < gearRatios.Length - 1)
        {
            shiftGear(gear + 1);
        }
    }
    public void ShiftDown()
    {
        if (gear > 0)
        {
            shiftGear(gear - 1);
        }
    }
}
