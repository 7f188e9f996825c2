/*
 * Simulates one car wheel attached to a parent Rigidbody. Each physics step it casts a ray down
 * from where the wheel will be one step later, turns the hit distance into suspension compression
 * and a spring-damper force, computes a tyre force from a Pacejka-style curve of slip ratio and
 * slip angle, integrates the wheel's spin, and applies both forces to the body at the wheel
 * position. When the ray misses, the wheel only spins up from drive torque and slows from brake
 * and friction torque. Start must run before FixedUpdate: it finds the body, reads tuning from its
 * TorqueCurve, selects ASPHALT1 as mParams and sets SpringForce before Reinit copies it.
 * steeringAngle, driveTorque, brake and handbrake are public inputs read every step; Update
 * derives display slip and a water flag from the same shared state.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Car/WheelPhysics")]
public class WheelPhysics : MonoBehaviour
{
	public bool Right { get; set; }

	public bool DriveWheel;

	/// <summary>
	/// Selects DrivetrainFraction: 1.4 for steering wheels, 0.6 for the rest.
	/// </summary>
	public bool SteerWheel;

	public WheelPhysics Pair;

	[HideInInspector]
	public float torqueRateForCentering = 1f;

	/// <summary>
	/// Wheel radius in metres. It lengthens the suspension ray, offsets the compression formula and
	/// turns angularVelocity into tyre surface speed.
	/// </summary>
	public float radius = 0.5f;

	/// <summary>
	/// Ray reach below the wheel is radius + suspensionTravel. Compression is 1 - (hitDistance -
	/// radius) / suspensionTravel, so with 0.5 and 0.2 a hit at 0.6 gives 0.5.
	/// </summary>
	public float suspensionTravel = 0.2f;

	/// <summary>
	/// Damper force per unit of velocity along the ground normal. Start overwrites it from the
	/// body's TorqueCurve.
	/// </summary>
	public float damping = 5000f;

	/// <summary>
	/// Wheel rotational inertia. Start overwrites it from TorqueCurve, and every spin delta divides
	/// by it.
	/// </summary>
	public float inertia = 2.2f;

	/// <summary>
	/// Passed to PacFc as extra friction, scaled there by mParams[2], so it raises the peak tyre
	/// force.
	/// </summary>
	public float grip = 1f;

	/// <summary>
	/// Grip that updateHandbrakeGrip blends between grip and gripOnHandbrake; exposed through
	/// ActGrip.
	/// </summary>
	private float actGrip;

	/// <summary>
	/// Multiplied by brake and summed with the other friction torques, both on the ground and in
	/// the air.
	/// </summary>
	public float brakeFrictionTorque = 4000f;

	private float fakeBrakeFrictionTorque = 100f;

	public float handbrakeFrictionTorque = 8000f;

	/// <summary>
	/// setGrip sets this equal to grip, and updateHandbrakeGrip does nothing while the two are
	/// equal.
	/// </summary>
	private float gripOnHandbrake = 1f;

	/// <summary>
	/// Constant friction torque that is always part of the total slowing torque.
	/// </summary>
	public float frictionTorque = 10f;

	/// <summary>
	/// Share of body mass this wheel carries when Start sizes SpringForce.
	/// </summary>
	public float massFraction = 0.25f;

	/// <summary>
	/// Display slip from Update: the average of longitudinal slip (0..1) and clamped lateral speed.
	/// </summary>
	public float slip;

	public float longslip;

	public float lateralslip;

	/// <summary>
	/// 0.25 while the last ground hit is at or below GameLogic's water level, otherwise 0.
	/// </summary>
	public float water;

	/// <summary>
	/// Indexed coefficients for CalcLateralForce and CalcLateralForce0. InitSlipMaxima finds the
	/// peak of that curve at 2750 N and stores it as maxAngle.
	/// </summary>
	public float[] LateralCoefficients = new float[]
	{
		1f,
		-106f,
		1629f,
		1843f,
		9.4f,
		0.013f,
		0.336f,
		1.14f,
		0.019f,
		-0.019f,
		-0.18f,
		-20.7f,
		-0.021f,
		0.48f,
		12.2f
	};

	/// <summary>
	/// Indexed coefficients for CalcLongitudinalForce and CalcLongitudinalForce0. InitSlipMaxima
	/// takes maxSlip from the peak of this curve.
	/// </summary>
	private float[] longitudinalCoefficients = new float[]
	{
		1.7f,
		-80f,
		1571f,
		23.3f,
		300f,
		0f,
		0.0068f,
		0.055f,
		-0.024f,
		0.014f,
		0.26f,
		-86f,
		350f
	};

	/// <summary>
	/// Steering yaw in degrees. FixedUpdate applies it as the wheel's local rotation, so
	/// transform.forward and right already include steering.
	/// </summary>
	public float steeringAngle;

	/// <summary>
	/// Optional visual wheel. FixedUpdate lowers it by unused travel and spins it by the
	/// accumulated rotation.
	/// </summary>
	public GameObject model;

	public float driveTorque;

	public float driveFrictionTorque;

	public float brake;

	public float handbrake;

	public float fakeBrake;

	/// <summary>
	/// Added to inertia for friction deltas and for airborne drive spin. On the ground the drive
	/// delta divides by inertia alone.
	/// </summary>
	public float drivetrainInertia;

	private int lastSkid = -1;

	private int lastRut = -1;

	/// <summary>
	/// Extra force added to spring minus damper before it is applied along body up.
	/// </summary>
	public float suspensionForceInput;

	/// <summary>
	/// Wheel spin in radians per second. Surface speed is angularVelocity * radius.
	/// </summary>
	public float angularVelocity;

	/// <summary>
	/// Set by calcSlip as (vhub - surfaceSpeed) / |vhub|. It is 0 in the air or when forward speed
	/// is exactly 0.
	/// </summary>
	public float slipRatio;

	public float slipVelo;

	public float compression;

	/// <summary>
	/// Change in compression since the last step, taken before clamping, so it can reflect values
	/// outside 0..1.
	/// </summary>
	public float deltacompression;

	private float suspCompress = 0.5f;

	private float maxOverCompressForce = 0.2f;

	/// <summary>
	/// Spring force at compression 1, copied from SpringForce by Reinit. Compression above 1 scales
	/// past it.
	/// </summary>
	private float fullCompressionSpringForce;

	public Vector3 wheelVelo;

	/// <summary>
	/// Wheel point velocity projected onto the wheel's right, up and forward axes: x lateral, y
	/// vertical, z forward.
	/// </summary>
	private Vector3 localVelo;

	/// <summary>
	/// Hit normal expressed in the same wheel-local axes as localVelo; the damper uses velocity
	/// along it.
	/// </summary>
	private Vector3 groundNormal;

	/// <summary>
	/// Accumulated spin angle in radians, used only to rotate the model.
	/// </summary>
	private float rotation;

	private Ray ray = default(Ray);

	/// <summary>
	/// Equals pi/2. PacEffectiveLoad uses it so atan(x·pi/2)/(pi/2) tends to 1 as x grows.
	/// </summary>
	private const float PI2 = 1.57079637f;

	private float normalForce;

	public float slipAngle;

	/// <summary>
	/// Found in Start by walking up from this object to the nearest Rigidbody. Every force goes
	/// into it.
	/// </summary>
	public Rigidbody body;

	public CarControl carControl;

	/// <summary>
	/// Slip where the longitudinal curve peaks at 2750 N. CombinedForce divides by it to normalise
	/// slip.
	/// </summary>
	private float maxSlip;

	private float maxAngle;

	private float oldAngle;

	private Rut rut;

	private float camber;

	public bool onGround;

	/// <summary>
	/// Shadows the inherited Component.transform, so every transform read here, including
	/// this.transform in Start, uses this cache. Awake must fill it first.
	/// </summary>
	private Transform transform;

	private float bodyMassInverse;

	/// <summary>
	/// Kept between steps. The next FixedUpdate first re-tests only this hit's collider before
	/// falling back to a scene raycast.
	/// </summary>
	private RaycastHit hit;

	private WheelCollider wc;

	private WheelFrictionCurve wfc;

	private SphereCollider sc;

	/// <summary>
	/// All layers except "Wheel", so the ray ignores wheel colliders.
	/// </summary>
	private int layerMask;

	/// <summary>
	/// While true and grounded, FixedUpdate forces driveTorque to 0 and brake to 1 every step.
	/// </summary>
	private bool startMode;

	/// <summary>
	/// Handbrake blend factor from 0 to 1. It moves by 4 per second, so a full ramp takes 0.25 s.
	/// </summary>
	private float handbrakeTime;

	private float mAct_stiffness;

	private float mSlip;

	private float rollres;

	private float rollres2;

	/// <summary>
	/// Forward (z) and lateral (x) components of localVelo, copied at the start of CalcRoadForce2.
	/// </summary>
	private float vhub;

	private float vhub_x;

	/// <summary>
	/// Despite the letters, Fy holds the vertical load (suspension force magnitude), while Fx and
	/// Fz hold the lateral and longitudinal tyre forces built in calcPacejka.
	/// </summary>
	private float Fy;

	private float Fx;

	private float Fz;

	private float Load;

	private float F;

	/// <summary>
	/// 0 for lateral-only slip, 1 for combined slip, 2 when slip ratio is about 1 and (1 - s)/s
	/// can't be used.
	/// </summary>
	private int slip_case;

	public float frictionAngularDelta;

	public float driveAngularDelta;

	public float totalFrictionTorque;

	/// <summary>
	/// Tyre table read by PacFc and calcPacejka. Start replaces it with ASPHALT1 and writes
	/// TorqueCurve stiffness into indices 22 (longitudinal) and 23 (lateral). Index 11 with 14 caps
	/// load, 15 and 16 scale stiffness with load, 33 fades friction with speed, 13, 17 and 36 give
	/// rolling resistance.
	/// </summary>
	private float[] mParams = new float[]
	{
		1.425f,
		0f,
		2.3f,
		0.0008f,
		23.35f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		6684.358f,
		1.001f,
		0.0009f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		2000f,
		0f,
		0f,
		0f
	};

	private float[] defaultParams = new float[]
	{
		1.4f,
		0f,
		1.49f,
		-0.0005f,
		15.2f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		8000f,
		1f,
		0.0015f,
		0.4f,
		3000f,
		1000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	/// <summary>
	/// Same layout as mParams. Arrays are references, so once Start assigns mParams = ASPHALT1, the
	/// writes to indices 22 and 23 and calcPacejka's temporary change to index 4 land in this
	/// array.
	/// </summary>
	private float[] ASPHALT1 = new float[]
	{
		1.3f,
		0f,
		1.7f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRASS1 = new float[]
	{
		1.3f,
		0f,
		1.275f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRAVEL1 = new float[]
	{
		1.3f,
		0f,
		1.7f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] HARDSAND1 = new float[]
	{
		1.3f,
		0f,
		1.7f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] PEBBLEBED1 = new float[]
	{
		1.315f,
		0f,
		1.275f,
		0f,
		18f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0.3f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0.0018f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0.0005f
	};

	private float[] ASPHALT2 = new float[]
	{
		1.3f,
		0f,
		1.7f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRASS2 = new float[]
	{
		1.3f,
		0f,
		1.53f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRAVEL2 = new float[]
	{
		1.3f,
		0f,
		1.7f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] HARDSAND2 = new float[]
	{
		1.3f,
		0f,
		1.7f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] PEBBLEBED2 = new float[]
	{
		1.315f,
		0f,
		0.935f,
		0f,
		18f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0.0018f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0.0003f
	};

	private float[] ASPHALT3 = new float[]
	{
		1.3f,
		0f,
		1.7f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRASS3 = new float[]
	{
		1.3f,
		0f,
		1.275f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRAVEL3 = new float[]
	{
		1.3f,
		0f,
		1.7f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] HARDSAND3 = new float[]
	{
		1.3f,
		0f,
		1.7f,
		0f,
		18.5f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] PEBBLEBED3 = new float[]
	{
		1.315f,
		0f,
		1.275f,
		0f,
		18f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0.3f,
		12500f,
		1.001f,
		0.0008f,
		1f,
		2300f,
		7000f,
		0f,
		0f,
		0.0018f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0.0005f
	};

	private float[] ASPHALT4 = new float[]
	{
		1.425f,
		0f,
		1.3f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRASS4 = new float[]
	{
		1.425f,
		0f,
		0.975f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRAVEL4 = new float[]
	{
		1.425f,
		0f,
		1.3f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] HARDSAND4 = new float[]
	{
		1.425f,
		0f,
		1.3f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] PEBBLEBED4 = new float[]
	{
		1.315f,
		0f,
		0.975f,
		0f,
		18f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0.3f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0.0018f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0.00144f
	};

	private float[] SLIPPERYWALL4 = new float[]
	{
		1.315f,
		0f,
		0.4f,
		0f,
		18f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0.0018f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] ASPHALT5 = new float[]
	{
		1.425f,
		0f,
		1.3f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRASS5 = new float[]
	{
		1.425f,
		0f,
		1.17f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRAVEL5 = new float[]
	{
		1.425f,
		0f,
		1.3f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] HARDSAND5 = new float[]
	{
		1.425f,
		0f,
		1.3f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] PEBBLEBED5 = new float[]
	{
		1.315f,
		0f,
		0.715f,
		0f,
		18f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0.3f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0.0018f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0.00144f
	};

	private float[] SLIPPERYWALL5 = new float[]
	{
		1.315f,
		0f,
		0.4f,
		0f,
		18f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0.0018f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] ASPHALT6 = new float[]
	{
		1.425f,
		0f,
		1.3f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRASS6 = new float[]
	{
		1.425f,
		0f,
		0.975f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] GRAVEL6 = new float[]
	{
		1.425f,
		0f,
		1.3f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] HARDSAND6 = new float[]
	{
		1.425f,
		0f,
		1.3f,
		0f,
		20.6f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	private float[] PEBBLEBED6 = new float[]
	{
		1.315f,
		0f,
		0.975f,
		0f,
		18f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0.3f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0.0018f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0.00144f
	};

	private float[] SLIPPERYWALL6 = new float[]
	{
		1.315f,
		0f,
		0.4f,
		0f,
		18f,
		0f,
		0f,
		0f,
		0f,
		0f,
		0f,
		10000f,
		1.001f,
		0.0008f,
		1f,
		2063f,
		3763.8f,
		0f,
		0f,
		0.0018f,
		0f,
		1f,
		1f,
		1f,
		0f,
		0f,
		10f,
		0f,
		0.1f,
		0f,
		0.5f,
		0f,
		0f,
		1000f,
		0f,
		0f,
		0f
	};

	/// <summary>
	/// Load cap that PacEffectiveLoad uses when calcPacejka softens the slip-ratio bonus.
	/// </summary>
	private float KX_MAX_SLIP_RATIO = 1f;

	/// <summary>
	/// Multiplies grip before it reaches PacFc.
	/// </summary>
	private float mArcadeExtraGrip = 1f;

	public float DrivetrainFraction
	{
		get
		{
			if (SteerWheel)
			{
				return 1.4f;
			}
			return 0.6f;
		}
	}

	public float ActGrip
	{
		get
		{
			return actGrip;
		}
	}

	public Vector3 SuspensionForce { get; private set; }

	public Vector3 RoadForce { get; private set; }

	public Vector3 CurrentPos { get; private set; }

	public RaycastHit HitPoint
	{
		get
		{
			return hit;
		}
	}

	/// <summary>
	/// Magic-formula curve D·sin(C·atan(Bx + E(atan(Bx) - Bx))). Load is converted from N to kN and
	/// slip is scaled by 100. D = (c1·Fz + c2)·Fz, and num4 shifts the slip horizontally.
	/// </summary>
	private float CalcLongitudinalForce0(float Fz, float slip)
	{
		Fz *= 0.001f;
		slip *= 100f;
		float num = longitudinalCoefficients[1] * Fz + longitudinalCoefficients[2];
		float num2 = num * Fz;
		float num3 = (longitudinalCoefficients[3] * Fz + longitudinalCoefficients[4]) * Mathf.Exp(-longitudinalCoefficients[5] * Fz) / (longitudinalCoefficients[0] * num);
		float num4 = slip + longitudinalCoefficients[9] * Fz + longitudinalCoefficients[10];
		float num5 = longitudinalCoefficients[6] * Fz * Fz + longitudinalCoefficients[7] * Fz + longitudinalCoefficients[8];
		return num2 * Mathf.Sin(longitudinalCoefficients[0] * Mathf.Atan(num4 * num3 + num5 * (Mathf.Atan(num4 * num3) - num4 * num3)));
	}

	/// <summary>
	/// Same curve written as B(1 - E)x + E·atan(Bx), which is algebraically equal. It adds a
	/// horizontal shift (num4) and a vertical offset num5 to the result.
	/// </summary>
	private float CalcLongitudinalForce(float Fz, float slip)
	{
		Fz *= 0.001f;
		slip *= 100f;
		float num = longitudinalCoefficients[1] * Fz + longitudinalCoefficients[2];
		float num2 = num * Fz;
		float num3 = (longitudinalCoefficients[3] * Fz + longitudinalCoefficients[4]) * Mathf.Exp(-longitudinalCoefficients[5] * Fz) / (longitudinalCoefficients[0] * num);
		float num4 = longitudinalCoefficients[9] * Fz + longitudinalCoefficients[10];
		float num5 = longitudinalCoefficients[11] * Fz + longitudinalCoefficients[12];
		float num6 = longitudinalCoefficients[6] * Fz * Fz + longitudinalCoefficients[7] * Fz + longitudinalCoefficients[8];
		return num2 * (float)Math.Sin(longitudinalCoefficients[0] * Math.Atan(num3 * (1f - num6) * (slip + num4) + num6 * Math.Atan(num3 * (slip + num4)))) + num5;
	}

	/// <summary>
	/// Lateral magic formula. The slip angle is converted from radians to degrees and load to kN;
	/// the stiffness term follows sin(2·atan(Fz/c4)) and num6 adds a vertical offset.
	/// </summary>
	private float CalcLateralForce0(float Fz, float slipAngle)
	{
		Fz *= 0.001f;
		slipAngle *= 57.295776f;
		float num = LateralCoefficients[1] * Fz + LateralCoefficients[2];
		float num2 = num * Fz;
		float num3 = LateralCoefficients[3] * Mathf.Sin(2f * Mathf.Atan(Fz / LateralCoefficients[4])) / (LateralCoefficients[0] * num * Fz);
		float num4 = slipAngle + LateralCoefficients[9] * Fz + LateralCoefficients[10];
		float num5 = LateralCoefficients[6] * Fz + LateralCoefficients[7];
		float num6 = LateralCoefficients[12] * Fz + LateralCoefficients[13];
		return num2 * Mathf.Sin(LateralCoefficients[0] * Mathf.Atan(num4 * num3 + num5 * (Mathf.Atan(num4 * num3) - num4 * num3))) + num6;
	}

	/// <summary>
	/// If the peak D is within Epsilon of zero, B is set to 99999 instead of dividing by D. Camber
	/// lowers stiffness by (1 - c5·|camber|) and shifts the curve by c8·camber.
	/// </summary>
	private float CalcLateralForce(float Fz, float slipAngle)
	{
		Fz *= 0.001f;
		slipAngle *= Mathf.Rad2Deg;
		float num = LateralCoefficients[1] * Fz + LateralCoefficients[2];
		float num2 = num * Fz;
		float num3 = LateralCoefficients[6] * Fz + LateralCoefficients[7];
		float num4;
		if (num2 <= -Mathf.Epsilon || num2 >= Mathf.Epsilon)
		{
			float num5 = LateralCoefficients[3] * (float)Math.Sin(2.0 * Math.Atan(Fz / LateralCoefficients[4])) * (1f - LateralCoefficients[5] * Math.Abs(camber));
			num4 = num5 / (LateralCoefficients[0] * num2);
		}
		else
		{
			num4 = 99999f;
		}
		float num6 = LateralCoefficients[8] * camber + LateralCoefficients[9] * Fz + LateralCoefficients[10];
		float num7 = LateralCoefficients[12] * Fz + LateralCoefficients[13];
		return num2 * (float)Math.Sin(LateralCoefficients[0] * Math.Atan(num4 * (1f - num3) * (slipAngle + num6) + num3 * Math.Atan(num4 * (slipAngle + num6)))) + num7;
	}

	/// <summary>
	/// Input 1 means the peak slip: for example, 0.5 evaluates the curve at half of maxSlip.
	/// </summary>
	private float CalcLongitudinalForceUnit(float Fz, float slip)
	{
		return CalcLongitudinalForce(Fz, slip * maxSlip);
	}

	private float CalcLateralForceUnit(float Fz, float slipAngle)
	{
		return CalcLateralForce(Fz, slipAngle * maxAngle);
	}

	/// <summary>
	/// Normalises slip by maxSlip and angle by maxAngle, takes their combined length r, and splits
	/// the curve value at r between the two directions by their shares. Example: slip = maxSlip and
	/// angle 0 give r = 1, so all of the peak longitudinal force is returned.
	/// </summary>
	private Vector3 CombinedForce(float Fz, float slip, float slipAngle)
	{
		float num = slip / maxSlip;
		float num2 = slipAngle / maxAngle;
		float num3 = Mathf.Sqrt(num * num + num2 * num2);
		if (num3 <= Mathf.Epsilon)
		{
			return Vector3.zero;
		}
		// Below slip -0.8 the two magnitudes are summed and applied straight against the local
		// velocity direction.
		if (slip < -0.8f)
		{
			return -localVelo.normalized * (Mathf.Abs(num2 / num3 * CalcLateralForceUnit(Fz, num3)) + Mathf.Abs(num / num3 * CalcLongitudinalForceUnit(Fz, num3)));
		}
		// (0, -n.z, n.y) lies along the ground in the wheel's up-forward plane. On flat ground, n
		// = (0,1,0) gives (0,0,1), plain forward.
		Vector3 vector = new Vector3(0f, -groundNormal.z, groundNormal.y);
		return Vector3.right * num2 / num3 * CalcLateralForceUnit(Fz, num3) + vector * num / num3 * CalcLongitudinalForceUnit(Fz, num3);
	}

	/// <summary>
	/// Steps the input by 0.001 at a fixed 2750 N load while each sample still exceeds the previous
	/// one. The result is the last rising sample. Longitudinal steps are 0.1 percent slip after the
	/// ×100 inside; lateral steps are about 0.057 degrees.
	/// </summary>
	private void InitSlipMaxima()
	{
		float lastForce = 0f;
		float slipInput = 0.001f;
		for (; (!(lastForce >= CalcLongitudinalForce(2750f, slipInput))); slipInput += 0.001f)
		{
			lastForce = CalcLongitudinalForce(2750f, slipInput);
		}
		maxSlip = slipInput - 0.001f;
		lastForce = 0f;
		float angleInput = 0.001f;
		while (!(lastForce >= CalcLateralForce(2750f, angleInput)))
		{
			lastForce = CalcLateralForce(2750f, angleInput);
			angleInput += 0.001f;
		}
		maxAngle = angleInput - 0.001f;
	}

	/// <summary>
	/// Caches the transform before anything reads it and sets the grip state so ActGrip is valid
	/// from the start.
	/// </summary>
	private void Awake()
	{
		transform = gameObject.transform;
		setGrip();
	}

	/// <summary>
	/// Both grips become equal, so the handbrake grip blend stays inactive until gripOnHandbrake
	/// differs from grip.
	/// </summary>
	private void setGrip()
	{
		gripOnHandbrake = grip;
		actGrip = grip;
	}

	public void ChangeGrip(float value)
	{
		grip = value;
		setGrip();
	}

	public float SpringForce { get; set; }

	/// <summary>
	/// Needs a Rigidbody on this object or a parent, plus a TorqueCurve on that body. Otherwise
	/// body is null or GetComponent returns null and the following lines fail.
	/// </summary>
	private void Start()
	{
		mParams = ASPHALT1;
		Transform transform = this.transform;
		while (transform != null && transform.GetComponent<Rigidbody>() == null)
		{
			transform = transform.parent;
		}
		if (transform != null)
		{
			body = transform.GetComponent<Rigidbody>();
			carControl = transform.GetComponent<CarControl>();
		}
		InitSlipMaxima();
		rut = null;
		layerMask = ~(1 << LayerMask.NameToLayer("Wheel"));
		// Static share of weight times 1.5, as a positive force. Example: 1200 kg, 0.25, gravity
		// -9.81 gives 4414.5 N before the TorqueCurve multiplier.
		SpringForce = (0f - body.mass) * massFraction * 1.5f * Physics.gravity.y;
		SpringForce *= body.transform.GetComponent<TorqueCurve>().springForceMultiplier;
		damping = body.transform.GetComponent<TorqueCurve>().damping;
		inertia = body.transform.GetComponent<TorqueCurve>().wheelInertia;
		mParams[22] = body.transform.GetComponent<TorqueCurve>().LongitudinalStiffness;
		mParams[23] = body.transform.GetComponent<TorqueCurve>().LateralStiffness;
		// Must come after SpringForce is final, because Reinit copies it into
		// fullCompressionSpringForce.
		Reinit();
	}

	/// <summary>
	/// Resets the inputs and slip state and refreshes the cached spring force and inverse mass.
	/// Call it again after SpringForce or the body's mass changes.
	/// </summary>
	public void Reinit()
	{
		fullCompressionSpringForce = SpringForce;
		bodyMassInverse = 1f / body.mass;
		RoadForce = Vector3.zero;
		slipAngle = 0f;
		slipRatio = 0f;
		slipVelo = 0f;
		driveTorque = 0f;
		driveFrictionTorque = 0f;
		brake = 0f;
		handbrake = 0f;
		fakeBrake = 0f;
	}

	public bool SleepPhysics { get; set; }

	public void StartMode(bool enable)
	{
		startMode = enable;
	}

	/// <summary>
	/// Spring force grows linearly with compression, which is not clamped yet here, so a hit closer
	/// than radius pushes harder than full force. The damper subtracts velocity along the ground
	/// normal times damping, and the sum acts along body up. Also stores the spring part as
	/// normalForce.
	/// </summary>
	private Vector3 CalcSuspensionForce()
	{
		float springForce = compression * fullCompressionSpringForce;
		normalForce = springForce;
		float damperForce = Vector3.Dot(localVelo, groundNormal) * damping;
		return (springForce - damperForce + suspensionForceInput) * body.transform.up;
	}

	/// <summary>
	/// Angle from the horizontal local velocity, scaled by (speed/2)² capped at 1, so it fades in
	/// below 2 m/s. Example: 1 m/s gives 0.25 of the angle. Returns 0 when there is no horizontal
	/// speed.
	/// </summary>
	private float SlipAngle()
	{
		Vector3 vector = localVelo;
		vector.y = 0f;
		if (vector.sqrMagnitude < Mathf.Epsilon)
		{
			return 0f;
		}
		float x = vector.normalized.x;
		x = Mathf.Clamp(x, -1f, 1f);
		float num = Mathf.Clamp01(localVelo.magnitude / 2f);
		return (0f - Mathf.Asin(x)) * num * num;
	}

	private void FixedUpdate()
	{
		if (SleepPhysics)
		{
			return;
		}
		transform.localRotation = Quaternion.Euler(0f, steeringAngle, 0f);
		CurrentPos = transform.position;
		Vector3 up = transform.up;
		Vector3 pointVelocity = body.GetPointVelocity(CurrentPos);
		// Casting from one step ahead makes the ray follow where the wheel is moving, not where it
		// was.
		Vector3 origin = CurrentPos + pointVelocity * Time.deltaTime;
		float rayLength = suspensionTravel + radius;
		if (hit.collider != null)
		{
			ray.origin = origin;
			ray.direction = -up;
			// Collider.Raycast tests only that one collider, which is cheaper than a scene query.
			// A miss falls back to the masked scene raycast.
			onGround = hit.collider.Raycast(ray, out hit, rayLength);
			if (!onGround)
			{
				onGround = Physics.Raycast(origin, -up, out hit, rayLength, layerMask);
			}
		}
		else
		{
			onGround = Physics.Raycast(origin, -up, out hit, rayLength, layerMask);
		}
		// A trigger is not ground. Re-casts from the current position, not the advanced origin.
		// Because rayLength shrinks with each accepted hit, the nearest non-trigger hit within range is
		// the one kept.
		if (onGround && hit.collider.isTrigger)
		{
			onGround = false;
			RaycastHit[] hits = Physics.RaycastAll(CurrentPos, -up, rayLength, layerMask);
			for (int i = 0; i < hits.Length; i++)
			{
				if (!hits[i].collider.isTrigger && hits[i].distance <= rayLength)
				{
					hit = hits[i];
					onGround = true;
					rayLength = hit.distance;
				}
			}
		}
		// Saved before the new compression is computed so deltacompression reflects this step's
		// change.
		float lastCompression = compression;
		if (onGround)
		{
			rayLength = hit.distance;
			groundNormal = new Vector3(Vector3.Dot(transform.right, hit.normal), Vector3.Dot(transform.up, hit.normal), Vector3.Dot(transform.forward, hit.normal));
			compression = 1f - (hit.distance - radius) / suspensionTravel;
			wheelVelo = pointVelocity;
			localVelo = new Vector3(Vector3.Dot(transform.right, wheelVelo), Vector3.Dot(transform.up, wheelVelo), Vector3.Dot(transform.forward, wheelVelo));
			// Must run before CalcRoadForce2, which reads SuspensionForce.magnitude as the tyre
			// load.
			SuspensionForce = CalcSuspensionForce();
			if (startMode)
			{
				driveTorque = 0f;
				brake = 1f;
			}
			RoadForce = CalcRoadForce2();
			body.AddForceAtPosition(SuspensionForce + RoadForce, CurrentPos);
		}
		else
		{
			compression = 0f;
			SuspensionForce = Vector3.zero;
			RoadForce = Vector3.zero;
			// Free spin: drive adds torque·dt/I. Friction then removes up to its own delta but
			// never reverses direction; if friction exceeds the speed, the wheel stops at 0.
			float totalInertia = inertia + drivetrainInertia;
			float driveDelta = driveTorque * Time.deltaTime / totalInertia;
			float airFrictionTorque = brakeFrictionTorque * brake + handbrakeFrictionTorque * handbrake + frictionTorque + driveFrictionTorque;
			float frictionDelta = airFrictionTorque * Time.deltaTime / totalInertia;
			angularVelocity += driveDelta;
			if (Mathf.Abs(angularVelocity) > frictionDelta)
			{
				angularVelocity -= frictionDelta * Mathf.Sign(angularVelocity);
			}
			else
			{
				angularVelocity = 0f;
			}
			slipRatio = 0f;
			slipVelo = 0f;
		}
		deltacompression = compression - lastCompression;
		// Clamped only after the force and delta are computed, so those saw the raw value.
		compression = Mathf.Clamp01(compression);
		rotation += angularVelocity * Time.deltaTime;
		if (model != null)
		{
			// At compression 1 the model sits at the wheel origin; at 0 it hangs a full
			// suspensionTravel lower.
			model.transform.localPosition = Vector3.up * (compression - 1f) * suspensionTravel;
			model.transform.localRotation = Quaternion.Euler(Mathf.Rad2Deg * rotation, steeringAngle, 0f);
		}
		// Runs every physics step, grounded or not, so the grip blend keeps moving while airborne.
		updateHandbrakeGrip();
	}

	/// <summary>
	/// Per-frame display values only; nothing here feeds back into the forces. Each division
	/// happens only when its divisor is the larger speed, so it is never zero.
	/// </summary>
	private void Update()
	{
		slip = 0f;
		Vector3 pointVelocity = body.GetPointVelocity(transform.position);
		float groundSpeed = Mathf.Abs(Vector3.Dot(transform.forward, pointVelocity));
		// Lateral speed is clamped to ±1 m/s, so the lateral share of slip saturates at 1.
		float lateralSpeed = Mathf.Clamp(Vector3.Dot(transform.right, pointVelocity), -1f, 1f);
		float surfaceSpeed = Mathf.Abs(radius * angularVelocity);
		if (surfaceSpeed > groundSpeed)
		{
			// Example: ground 10 m/s and surface 12 m/s give 1 - 10/12 = 0.167. Adding lateral 0.5
			// gives slip = (0.167 + 0.5)/2 = 0.333.
			slip = Mathf.Max(0f, 1f - groundSpeed / surfaceSpeed);
		}
		if (surfaceSpeed < groundSpeed)
		{
			slip = Mathf.Max(0f, 1f - surfaceSpeed / groundSpeed);
		}
		longslip = slip;
		slip += (lateralslip = Mathf.Max(0f, Mathf.Abs(lateralSpeed)));
		slip *= 0.5f;
		if (GameLogic.Instance != null && carControl.checkWater)
		{
			// Uses the last stored hit point, which stays unchanged while the wheel is airborne.
			water = ((!(hit.point.y > GameLogic.Instance.WaterLevel)) ? 0.25f : 0f);
		}
		else
		{
			water = 0f;
		}
	}

	/// <summary>
	/// When handbrake is released, the blend factor falls at 4 per second toward 0. While handbrake
	/// is above 0 it rises toward 1. Once it reaches 1 with handbrake held, the early return leaves
	/// actGrip at its last value.
	/// </summary>
	private void updateHandbrakeGrip()
	{
		if (!(grip != gripOnHandbrake))
		{
			return;
		}
		if (handbrake == 0f && handbrakeTime > 0f)
		{
			handbrakeTime -= Time.deltaTime * 4f;
			if (handbrakeTime < 0f)
			{
				handbrakeTime = 0f;
			}
		}
		else
		{
			if (!(handbrake > 0f) || !(handbrakeTime < 1f))
			{
				return;
			}
			handbrakeTime += Time.deltaTime * 4f;
			if (handbrakeTime > 1f)
			{
				handbrakeTime = 1f;
			}
		}
		actGrip = Mathf.Lerp(grip, gripOnHandbrake, handbrakeTime);
	}

	/// <summary>
	/// Slip angle is atan2(-lateral, |forward|). Slip ratio is (vhub - ωr)/|vhub|. Example: vhub 10
	/// with surface 12 gives -0.2, and a locked wheel gives 1.
	/// </summary>
	private void calcSlip(float vhub, Vector3 relgvel, out float slip_angle, out float slip_ratio)
	{
		float surfaceSpeed = angularVelocity * radius;
		float slipSpeed = vhub - surfaceSpeed;
		slip_angle = Mathf.Atan2(relgvel.x, Mathf.Abs(relgvel.z));
		slip_ratio = ((vhub == 0f) ? 0f : (slipSpeed / Mathf.Abs(vhub)));
	}

	/// <summary>
	/// fade 1 gives a smooth atan saturation toward the cap, fade 0 a hard min. Example: Fy equal
	/// to the cap gives about 0.639 of the cap at fade 1, and 0.82 of it at fade 0.5.
	/// </summary>
	private float PacEffectiveLoad(float Fy, float LoadCapacity, float fade)
	{
		return Mathf.Atan(Fy * PI2 / LoadCapacity) / PI2 * LoadCapacity * fade + Mathf.Min(Fy, LoadCapacity) * (1f - fade);
	}

	/// <summary>
	/// Returns only the magnitude of the combined tyre force, never negative; calcPacejka applies
	/// the direction. A non-zero mParams[27] replaces slip by sqrt(slip² + p27²) and rescales by
	/// slip/that, which smooths the curve near zero.
	/// </summary>
	private float PacFc(float slip, float Fy, float extra_friction, float vhub, float angvel, float st_mul)
	{
		float result = 1f;
		if (mParams[27] != 0f)
		{
			float num = Mathf.Sqrt(slip * slip + mParams[27] * mParams[27]);
			result = slip / num;
			slip = num;
		}
		// Speed fade p33/(p33 + |v|). Example: 1000 and 10 m/s give about 0.99.
		float num2 = mParams[33] / (mParams[33] + Mathf.Abs(vhub));
		float num3 = (mParams[1] * Fy + mParams[2] * extra_friction) * num2;
		float num4 = mParams[0] + mParams[18] * Fy;
		// A non-positive product of shape and friction would make B divide by zero or flip sign,
		// so the force is 0.
		if (num4 * num3 <= 0f)
		{
			return 0f;
		}
		float num5 = num3 * Fy;
		float num6 = (mParams[3] * Fy + mParams[4] + mParams[31] * Mathf.Abs(vhub) + mParams[32] * Mathf.Abs(angvel)) * st_mul;
		float num7 = num6 / (num4 * num3);
		float num8 = mParams[6] * Fy * Fy + mParams[7] * Fy + mParams[8];
		float num9 = slip + mParams[9] * Fy + mParams[10];
		float num10 = num5 * Mathf.Sin(num4 * Mathf.Atan(num9 * num7 + num8 * (Mathf.Atan(num9 * num7) - num9 * num7)));
		if (num10 < 0f)
		{
			num10 = 0f;
		}
		return num10 * result;
	}

	/// <summary>
	/// Builds one combined slip value, gets its force magnitude from PacFc, then splits that force
	/// into lateral x and longitudinal z with stiffness-weighted directions and subtracts rolling
	/// resistance. Returns zero when the combined slip is at most 0.0001.
	/// </summary>
	private Vector3 calcPacejka(Vector3 ground_vel, float Fy, float vhub, float vhub_x, float slip_angle, float slip_ratio)
	{
		Vector3 result = Vector3.zero;
		float num = mParams[22];
		float num2 = mParams[23];
		float num3 = mParams[28];
		slip_case = 0;
		float num4 = Mathf.Sin(slip_angle);
		float num5 = num2 * num4;
		num5 *= num5;
		float num6;
		if (Mathf.Abs(slip_ratio) > 0.0001f)
		{
			slip_case = 1;
			float num7 = (1f - slip_ratio) / slip_ratio;
			if (Mathf.Abs(num7) < 0.0001f)
			{
				slip_case = 2;
				num6 = Mathf.Abs(slip_ratio);
			}
			else
			{
				// Combined slip sqrt((k_lat·sinα)² + (k_long·s/(1 - s))²). Example: s = 0.2, α =
				// 0, stiffness 1 gives 0.25. Then adding 0.1 × PacEffectiveLoad(0.2, 1, 0.5),
				// about 0.0197, gives roughly 0.27.
				num6 = Mathf.Sqrt(num5 + Mathf.Pow(num / num7, 2f));
				float num8 = Mathf.Abs(slip_ratio);
				float num9 = Mathf.Sign(slip_ratio) * PacEffectiveLoad(num8, KX_MAX_SLIP_RATIO, 0.5f);
				// The bonus can lower the slip by at most 90 percent, so it stays positive.
				num6 += Mathf.Max(num6 * -0.9f, num3 * num9);
			}
		}
		else
		{
			num6 = Mathf.Abs(slip_angle);
		}
		Load = PacEffectiveLoad(Fy, mParams[11], mParams[14]);
		if (num6 > 0.0001f)
		{
			// Above load p15, stiffness shrinks. Example: Fy 4000, p15 2300, p16 7000 gives
			// 9300/11000, about 0.845.
			float num10 = ((!(mParams[16] > 0f)) ? 1f : Mathf.Min((mParams[15] + mParams[16]) / (Fy + mParams[16]), 1f));
			float num11 = ((!(slip_angle * mParams[34] > 0f)) ? 1f : Mathf.Abs(mParams[34]));
			if (Mathf.Abs(slip_angle) < mParams[35])
			{
				num11 = 1f + (num11 - 1f) * Mathf.Abs(slip_angle) / mParams[35];
			}
			float num12 = mParams[4];
			// mParams[4] is scaled and floored only for this call and restored before the branch
			// ends; without the restore, the scaling would compound every step.
			mParams[4] *= num10;
			if (mParams[4] < (0f - mParams[3]) * Load + mParams[21])
			{
				mParams[4] = (0f - mParams[3]) * Load + mParams[21];
			}
			mAct_stiffness = mParams[3] * Load + mParams[4];
			F = PacFc(num6, Load, grip * mArcadeExtraGrip, vhub, angularVelocity, num11);
			float num13 = 0f;
			float num14 = 0f;
			switch (slip_case)
			{
			case 0:
				num13 = Mathf.Sign(slip_angle);
				num14 = 0f;
				break;
			case 1:
				{
					// Direction is proportional to (k_lat·sinα, -k_long·s). When that vector is
					// nearly zero, the code falls back to the raw angle and the sign of the ratio.
					float num15 = Mathf.Pow(num2 * num4, 2f) + Mathf.Pow(num * slip_ratio, 2f);
					if (num15 > 1E-06f)
					{
						float num16 = Mathf.Sqrt(num15);
						num13 = num2 * num4 / num16;
						num14 = (0f - num) * slip_ratio / num16;
					}
					else
					{
						num13 = Mathf.Sin(slip_angle);
						num14 = Mathf.Cos(slip_angle) * (0f - Mathf.Sign(slip_ratio));
					}
					break;
				}
			case 2:
				num13 = Mathf.Sin(slip_angle);
				num14 = Mathf.Cos(slip_angle) * (0f - Mathf.Sign(slip_ratio));
				break;
			}
			Fx = F * num13;
			Fz = F * num14 * 1f;
			mSlip = num6;
			float num17 = Mathf.Sqrt(vhub * vhub + vhub_x * vhub_x);
			rollres = Load * vhub * mParams[13];
			// Unity's Mathf.Sign returns 1 for 0, and num17 is never negative, so this term is
			// Load·p17 + Load·speed²·p36.
			rollres2 = Load * Mathf.Sign(num17) * mParams[17] + Load * (num17 * num17) * mParams[36];
			Vector3 vector = new Vector3(Fx, 0f, Fz - rollres);
			// The second resistance acts against the horizontal velocity direction, and only above
			// 0.1 m/s.
			if (num17 > 0.1f && rollres2 > 0.1f)
			{
				vector.x -= rollres2 * vhub_x / num17;
				vector.z -= rollres2 * vhub / num17;
			}
			result = vector;
			mParams[4] = num12;
		}
		else
		{
			mSlip = num6;
		}
		return result;
	}

	private Vector3 CalcRoadForce2()
	{
		float angle = steeringAngle;
		Vector3 force = Vector3.zero;
		float totalInertia = inertia + drivetrainInertia;
		totalFrictionTorque = brakeFrictionTorque * brake + handbrakeFrictionTorque * handbrake + driveFrictionTorque + frictionTorque;
		frictionAngularDelta = totalFrictionTorque * Time.deltaTime / totalInertia;
		// Divides by inertia alone, while the friction delta above uses inertia plus
		// drivetrainInertia.
		driveAngularDelta = driveTorque * Time.deltaTime / inertia;
		vhub = localVelo.z;
		vhub_x = localVelo.x;
		Vector3 relgvel = new Vector3(0f - vhub_x, 0f, 0f - vhub);
		calcSlip(vhub, relgvel, out slipAngle, out slipRatio);
		Fy = SuspensionForce.magnitude;
		Vector3 tyreForce = calcPacejka(wheelVelo, Fy, vhub, vhub_x, slipAngle, slipRatio);
		// The tyre's reaction torque is applied to the spin only above 5 m/s forward or under
		// significant drive. Otherwise drive and friction alone set the spin.
		if (Mathf.Abs(vhub) > 5f || Mathf.Abs(driveAngularDelta) > 0.1f)
		{
			float tyreAngularDelta = tyreForce.z * radius * Time.deltaTime / inertia;
			angularVelocity -= tyreAngularDelta;
		}
		angularVelocity += driveAngularDelta;
		float slowedAngularVelocity = angularVelocity - frictionAngularDelta * Mathf.Sign(angularVelocity);
		// If friction would flip the spin direction, the wheel stops. Because Sign(0) is 1, a
		// wheel at rest stays at 0.
		angularVelocity = ((Mathf.Sign(angularVelocity) == Mathf.Sign(slowedAngularVelocity)) ? slowedAngularVelocity : 0f);
		Vector3 forward = transform.forward;
		Vector3 right = transform.right;
		// The wheel's axes already include steering, so this turns the local tyre force into world
		// space for AddForceAtPosition.
		Vector3 worldTyreForce = forward * tyreForce.z + right * tyreForce.x;
		force += worldTyreForce;
		oldAngle = angle;
		return force;
	}
}
