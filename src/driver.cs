using UnityEngine;
using System.Collections.Generic;

/*
 * This is the class for the driver, whether it be player or AI
 */

public class Driver : MonoBehaviour {

	/// <summary>
	/// Set by StepSplineTravel when the car is too far from the spline; the next in-range sample
	/// then accepts any jump in spline position and clears it.
	/// </summary>
	bool outside = false;
    /// <summary>
    /// StepSplineTravel compares this with the squared horizontal distance from the car to its
    /// nearest spline point.
    /// </summary>
    const float ROAD_RADIUS = 250f; 

    protected CarControl CarController;
    protected bool drive = false;

    private int score = 0;
    public int Score { get; set; }

    public int currentLap = 0;
    public bool isRacing = true;
    public int RacePosition = 0;
    public float time = 0f;
    public float lastPickupTime = -1f;
    public string identifier = "";
    public string carName = "Sports Car";
    public float baseLevel = 0f;
    public float currentLevel = 0f;

    public bool KnockedOut = false;

    private Transform target;
    /// <summary>
    /// Each assignment, including repeats or null, appends to targetHistory, which is cleared when
    /// the game enters Starting.
    /// </summary>
    public Transform Target {
        get {
            return target;
        }
        set {
            target = value;
            targetHistory.Add(target);
        }
    }

    public int LastCheckpointIndex = -1;

    public List<Transform> targetHistory = new List<Transform>();

    public float DistanceTraveled = 0f;
    private Transform nexttarget;
    public Transform nextTarget {
        get { return nexttarget;}
        set { nexttarget = value; }
    }
    
    private Transform prevtarget;
    public Transform prevTarget {
        get { return prevtarget; }
        set { prevtarget = value; }
    }

    private Transform lastgate;
    public Transform lastGate {
        get { return lastgate; }
        set { lastgate = value; }
    }

    public bool need_path = true;
    protected CurvySpline spline;
    float _brake_ = 0f;

    protected float spline_travel = 0f;

    /// <summary>
    /// Subclasses override this to report their kind of driver; the base returns Unknown.
    /// </summary>
    public virtual DriverType getType() {
        return DriverType.Unknown;
    }

    private float timer_for_rescue = 0f;
    private float time_limit_for_rescue = 1f;
    
    protected GameModeCollector collector = null;

    [HideInInspector]
    public bool hasCollectibleTarget;

    /// <summary>
    /// CarController is fetched first because the subscription and water setup below both touch it.
    /// </summary>
    protected virtual void Awake() {
        CarController = gameObject.GetComponent<CarControl>();
        waterLayerNum = LayerMask.NameToLayer("Water");
        
        if (GameLogic.Instance != null) {
            GameLogic.Instance.GameStateChangedHandler += new GameStateChangedHandler(OnGameStateChanged);
            CarController.checkWater = !TerrainManager.Instance.CheckWater();
        }
    }

    /// <summary>
    /// Clearing race_initialized makes the next StepSplineTravel call re-seed its starting offset.
    /// </summary>
    protected virtual void Reset()
    {
        race_initialized = false;
        outside = false;
    }

    protected virtual void Start() {
        spline = GameObject.FindObjectOfType<CurvySpline>();
        outside = false;
    }

    protected float collector_search_timer;

    /// <summary>
    /// Race time only accumulates while the game state is Racing, and the distance is only
    /// refreshed in the lap-based modes.
    /// </summary>
    void Update() {

        if (GameLogic.Instance != null && GameLogic.Instance.GameState == GameState.Racing) {

            time += Time.deltaTime;

            if (GameLogic.Instance.GameMode == GameMode.Race
                || GameLogic.Instance.GameMode == GameMode.ABRace
                || GameLogic.Instance.GameMode == GameMode.Knockout) {
                CalculateDistaceTraveled();
            }
        }
    }

    /// <summary>
    /// Negative input ramps the brake in by one unit per second until it reaches the requested
    /// value: with direction -1 and a 0.02 s frame it goes -0.02, -0.04, and reaches -1 after 50
    /// calls. Zero or positive input drops the ramp and applies directly.
    /// </summary>
    public void Throttle(float direction) {
        if (direction < 0.0f) {
           
            _brake_ -= Time.deltaTime;
            if (_brake_ < direction)
            {
                _brake_ = direction;
            }
            CarController.ActualThrottle = _brake_;
        } else {            
            _brake_ = 0f;
            CarController.ActualThrottle = direction;
        }
    }

    public void Steer(float direction) {
        CarController.SteerRatioGoal = direction;
    }

    public void Rescue(bool pressed) {
        Rescue();
    }

    public void HandBrake(float state) {
        CarController.Handbrake = state;
    }

    /// <summary>
    /// Starting clears the car and the race counters, Racing enables driving, and Ending stops the
    /// car.
    /// </summary>
    public void OnGameStateChanged(GameState state) {
        switch (state) {
            case GameState.Starting:
                CarController.reset();
                Reset();
                drive = false;
                time = 0f;
                DistanceTraveled = 0f;
                CarController.force_stop = false;
                targetHistory.Clear();
                break;
            case GameState.Racing:
                drive = true;
                break;
            case GameState.Ending:
                drive = false;
                CarController.force_stop = true;
                break;
        }
    }

    /// <summary>
    /// Whole laps plus the fraction along the spline, so lap 2 at spline position 0.3 gives 1.3.
    /// </summary>
    public float GetSplineTravel()
    {
        return (currentLap - 1) + spline_travel;
    }

    public void SetBoS(float value)
    {
        CarController.brakeOnSteer = value;
    }

    public void ForceStop() {
        drive = false;
        CarController.force_stop = true;
    }

    /// <summary>
    /// Copies the value kept by StepSplineTravel; once isRacing is false, DistanceTraveled stays
    /// frozen.
    /// </summary>
    public void CalculateDistaceTraveled() {
        if (isRacing) {
            DistanceTraveled = distancetraveled;
        }
    }

    /// <summary>
    /// Projects the car onto the segment from prevTarget to Target, faces it toward Target, and
    /// drops it 2 units above the terrain. With a 100-unit segment and a projection of 120, the car
    /// is placed at 80.
    /// </summary>
    protected void Rescue() {
        float height;
        if (prevTarget != null) {
            Vector3 vecroad = Target.position - prevTarget.position;
            Vector3 vecdir = vecroad.normalized;
            float lenndr = Vector3.Dot(vecdir, transform.position - prevTarget.position);
            if (lenndr > vecroad.magnitude) {
                lenndr = vecroad.magnitude * 0.8f;
            }
            transform.position = prevTarget.position + vecdir * lenndr;
            // Stand up the car
            height = GameLogic.Instance.TerrainManager.GetHeight(transform.position.x, transform.position.z);
            vecdir = (Target.position - transform.position).normalized;
            // Signed yaw: the angle from world forward, negated when the direction points to
            // negative x.
            float angle = Vector3.Angle(vecdir, Vector3.forward) * Mathf.Sign(Vector3.Dot(vecdir, Vector3.right));
            transform.rotation = Quaternion.Euler(0f, angle, 0f);
        } else {
            // Without a previous target the car keeps its heading plus a quarter turn.
            float angle = Vector3.Angle(transform.forward, Vector3.forward) * Mathf.Sign(Vector3.Dot(transform.forward, Vector3.right));
            transform.rotation = Quaternion.Euler(0f, angle + 90f, 0f);
            
            height = GameLogic.Instance.TerrainManager.GetHeight(transform.position.x, transform.position.z);
        }
        
        transform.position = new Vector3(transform.position.x, height + 2f, transform.position.z);
		
		CarController.reset ();
    }

    /// <summary>
    /// Reports true only after the car has been still (speed under 0.1) and tilted far from the
    /// terrain normal for one second; any movement or upright pose restarts the timer.
    /// </summary>
    protected bool NeedRescue() {
        if (GetComponent<Rigidbody>().velocity.sqrMagnitude > 0.01f) {
            timer_for_rescue = 0f;
            return false;
        }

        Vector3 normal = GameLogic.Instance.TerrainManager.GetNormal(transform.position.x, transform.position.z);

        if (Vector3.Dot(transform.up, normal) < 0.1f) {
            timer_for_rescue += Time.deltaTime;
        } else {
            timer_for_rescue = 0f;
        }

        return timer_for_rescue >= time_limit_for_rescue;
    }

    /// Water stuff
    private int waterLayerNum = -1;
    /// <summary>
    /// Overlapping water colliders; checkWater stays on until the last one is left, and the
    /// Contains check keeps one Remove enough per collider.
    /// </summary>
    List<Collider> watertriggers = new List<Collider>();
    void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == waterLayerNum) {
            if (!watertriggers.Contains(other)) watertriggers.Add(other);
            CarController.checkWater = true;
        }
    }

    void OnTriggerExit(Collider other) {
        if (other.gameObject.layer == waterLayerNum) {
            watertriggers.Remove(other);
            CarController.checkWater = watertriggers.Count > 0;
        }
    }

    /// <summary>
    /// Progress in spline parameter units, including the starting offset set on the first sample.
    /// </summary>
    protected float distancetraveled = 0f;
    protected float prev = 0f;
    protected bool race_initialized = false;
    
    /// <summary>
    /// The first call records the start offset as the car's spline position minus the target's. In
    /// ABRace this waits until the car sits within 0.1 of the spline start.
    /// </summary>
    protected void StepSplineTravel() {
        
        if (!race_initialized)
        {
            prev = spline.GetNearestPointTF(transform.position);

            if (GameLogic.Instance.GameMode == GameMode.ABRace && Mathf.Abs(prev) > 0.1f) return;

            float end = spline.GetNearestPointTF(Target.position);

            distancetraveled = prev - end;

            race_initialized = true;
        }
        else {

            float measured_tf = spline.GetNearestPointTF(transform.position);

            Vector3 compare = spline.InterpolateFast(measured_tf);

            float r2 = compare.x - transform.position.x;
            float d2 = compare.z - transform.position.z;

            float dist = r2 * r2 + d2 * d2;

            if (dist <= ROAD_RADIUS)
            {
                float p = measured_tf - prev;

                prev = measured_tf;

                // Steps of 0.25 or more are dropped unless the car has just come back onto the
                // road, so a wrap such as 0.98 to 0.02 (p = -0.96) adds nothing, while prev still
                // moves on.
                if (Mathf.Abs(p) < 0.25f || outside)
                {
                    spline_travel = measured_tf;
                    distancetraveled += p;
                    outside = false;
                }
            }
            else {
                outside = true;
            }
            
        }
    }
}
