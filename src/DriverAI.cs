/*
 * Drives a computer-controlled car each frame in one of two modes: following the track spline
 * (driveMode 1) or steering along a NavMesh path of NavPoints (driveMode 0). Update waits for the
 * start delay, advances race time and distance, runs the active mode, then rebuilds the left and
 * right opponent lists that OpponentAction reads on the next frame. Spline mode drops to free mode
 * on a sudden slowdown or an overshoot and records the cause in ERROR. Free mode then plans a path
 * to a rejoin point and switches back within 3 units of it. The need_path flag links these steps:
 * any of them can set it, and DriveFree answers it through GetPath.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class DriverAI : Driver {

	NavMeshAgent agent;
	NavMeshPath path;

	// Setup Options
	public float timeDelay;
	
	/// <summary>
	/// Tuning values that SetLevel overwrites by linear interpolation, except kedvezmeny and
	/// radius. param2 is the free-drive throttle, param2_spline scales the spline throttle,
	/// speedlimit_level is a fraction of CarController.MAX_SPEED and collector_timing is the number
	/// of seconds between collectible searches.
	/// </summary>
	float param1 = 2;
	float param2 = 1;
	float param3 = 0.5f;
	float param4 = 0.5f;
	float param2_spline = 1;
	float kedvezmeny = 1;
	float collector_timing = 1;
	float speedlimit_level = 0.95f;
	/// <summary>
	/// Width of the side window, in world units, in which another vehicle counts as an opponent,
	/// and the distance scale for OpponentAction's range checks.
	/// </summary>
	float radius = 5;
	// End Setup Options

	int surrounding;

	/// <summary>
	/// Segments built by GetPath from NavMesh path corners; way_point_idx is the entry currently
	/// being steered towards.
	/// </summary>
	List<NavPoint> navpoints = new List<NavPoint>();
	/// <summary>
	/// stuck is set to suck_time when OpponentAction finds the car boxed in; stuck_dir keeps the
	/// last forced throttle, which is reapplied while stuck_by is set.
	/// </summary>
	float stuck;
	float stuck_dir; 
	float off_track;
	int way_point_idx;
	/// <summary>
	/// Seconds since the last slip check in DriveFree; it is reset every 0.5 s.
	/// </summary>
	float timer;

	Vector3 last_pos;
	Vector3 backward_from;
	/// <summary>
	/// Reversing mode, toggled by a slip and collision check; it ends once the car is 5 units from
	/// backward_from.
	/// </summary>
	bool backward;

	/// <summary>
	/// Every vehicle passed to AddOpponent; opp_left and opp_right are rebuilt from it on each
	/// frame and sorted with comp.
	/// </summary>
	List<Opponent> opponents = new List<Opponent>();
	List<Opponent> opp_left = new List<Opponent>();
	List<Opponent> opp_right = new List<Opponent>();
	OpponentComparer comp = new OpponentComparer();

	float suck_time = 2f;
	/// <summary>
	/// Opponent the car is backing away from; UpdateOpponents keeps it in the side lists even when
	/// the distance filters would drop it.
	/// </summary>
	Opponent stuck_by;

	bool avoid;

	float[] seg_lengths;

	List<NavPoint> racePoints;
	/// <summary>
	/// Point on or near the spline that free mode drives back to before it returns to spline mode.
	/// </summary>
	Vector3 backPoint;

	[HideInInspector]
	public byte driveMode = 0;

	/// <summary>
	/// Last throttle and steer; when DriveFree skips the waypoint logic, these values from the
	/// previous frame are applied again.
	/// </summary>
	float THR;
	float STR;

	/// <summary>
	/// Unsubscribes itself so it fires only once per collectible, then asks for a new path.
	/// </summary>
	public void OnVehicleHitCollectibleTrigger (Collectible m, Driver driver)
	{
		m.CollectibleHandler -= OnVehicleHitCollectibleTrigger;
		need_path = true;
	}

	/// <summary>
	/// The NavMeshAgent is a separate instance used only for planning, through Warp and
	/// CalculatePath; it does not move the car.
	/// </summary>
	protected override void Start()
	{
		base.Start ();

		agent = Instantiate(GameLogic.Instance.navMeshAgentPrefab).GetComponent<NavMeshAgent>();
		agent.transform.name = name + "'s navigator";

		collector = GameLogic.Instance.transform.GetComponent<GameModeCollector>();
		
		driveMode = 0;
		if (spline != null && spline != null)
			driveMode = 1;
	}

	/// <summary>
	/// Maps a level to tuning with t = diff / 6, without clamping. For diff 3, t = 0.5 gives param1
	/// 1.5, param2 0.75, param2_spline 0.8 and collector_timing 2 + (0.1 - 2) * 0.5 = 1.05 s.
	/// param3 and the timing have min above max, so higher levels get smaller values.
	/// </summary>
	public void SetLevel (float diff)
	{
		float min_param1 = 1f;
		float max_param1 = 2f;

		float min_param2 = 0.5f;
		float max_param2 = 1f;

		float min_param3 = 0.8f;
		float max_param3 = 0.5f;

		float min_param4 = 0.5f;
		float max_param4 = 0.7f;

		float min_param2_spline = 0.6f;
		float max_param2_spline = 1f;

		float min_timin = 2f;
		float max_timin = 0.1f;

		float min_speedcut = CareerSettings.Instance.min_speed_limit;
		float max_speedcut = CareerSettings.Instance.max_speed_limit;

		float max_level = 6f;
		float t = diff / max_level;

		param1 = min_param1 + (max_param1 - min_param1) * t;
		param2 = min_param2 + (max_param2 - min_param2) * t;
		param3 = min_param3 + (max_param3 - min_param3) * t;
		param4 = min_param4 + (max_param4 - min_param4) * t;
		param2_spline = min_param2_spline + (max_param2_spline - min_param2_spline) * t;
		
		speedlimit_level = min_speedcut + (max_speedcut - min_speedcut) * t;

		collector_timing = min_timin + (max_timin - min_timin) * t;
		
		currentLevel = diff;
		
		SetBoS(0.66f);
	}

	public void SetCollectible(Collectible c)
	{
	}

	public void AddOpponent(Transform vehicle)
	{
		opponents.Add(new Opponent(vehicle));
	}
	
	/// <summary>
	/// The NavMeshPath is created once and reused by every GetPath call; need_path makes the first
	/// free-drive frame plan a route.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		path = new NavMeshPath();

		last_pos = transform.position;

		need_path = true;
	}

	/// <summary>
	/// Clears the per-race state that the drive methods build up, then reapplies baseLevel so the
	/// tuning values match that level again.
	/// </summary>
	protected override void Reset()
	{

		last_pos = Vector3.zero;
		need_path = true;
		surrounding = 0;
		
		stuck = 0;
		stuck_dir = 0;
		timer = 0;
		backward = false;
		stuck_by = null;
		
		Throttle(0);
		HandBrake(0);
		
		Target = null;

		if (spline != null)
		{
			driveMode = 1;
		} else {
			driveMode = 0;
		}

		prevTarget = null;
		
		navigator_delay = 0;
		navigator_timer = 0;
		spline_travel = 0;
		prev_t = 0;
		prev_t2 = 0;
		save_time = 0;
		prev_vel = 0;
		prev_mt = 0;
		THR = 0;
		STR = 0;
		
		CarController.collide_sensor = false;

		race_initialized = false;
		
		hasCollectibleTarget = false;
		collector_search_timer = collector_timing;
		collector_item_search_attempt = 0;

		SetLevel (baseLevel);
	}

	/// <summary>
	/// Keeps opponents within radius sideways and at most max(speed, radius) ahead. One behind the
	/// car is kept only if it is stuck_by. One farther ahead than radius is kept only if the
	/// closing speed is at least a quarter of the distance or exceeds the car's own speed. For
	/// example, an opponent 10 units ahead closing at 3 is kept, because 3 &gt;= 2.5.
	/// </summary>
	void UpdateOpponents()
	{
		opp_left.Clear();
		opp_right.Clear();

		float vel = GetComponent<Rigidbody>().velocity.magnitude;
		Vector3 v = GetComponent<Rigidbody>().velocity / vel;
		for (int i = 0; i < opponents.Count; ++i)
		{
			Vector3 op_vec = opponents[i].vehicle.position - transform.position;
			float op_dist = op_vec.magnitude;
			float op_right = Vector3.Dot(transform.right, op_vec);
			
			if (Mathf.Abs(op_right) <= radius || opponents[i] == stuck_by)
			{
				float op_forward = Vector3.Dot(op_vec, transform.forward);
				if (op_forward <= vel || op_forward <= radius || opponents[i] == stuck_by) 
				{
					Vector3 op_rel_vel = GetComponent<Rigidbody>().velocity - opponents[i].vehicle.GetComponent<Rigidbody>().velocity;
					float op_rel_forward = Vector3.Dot(op_rel_vel, v);
					if (op_forward < 0 || (!(op_rel_forward >= op_dist * 0.25f) && op_forward > radius))
					{
						if (!(op_rel_forward > GetComponent<Rigidbody>().velocity.magnitude) && opponents[i] != stuck_by) continue;
					}
					
					if (op_forward < 0 && opponents[i] != stuck_by) continue;
					
					opponents[i].side = op_right;
					opponents[i].rel_vel = op_rel_vel;
					opponents[i].fwd = op_forward;
					
					if (op_right < 0)
					{
						opp_left.Add(opponents[i]);
						// Bit 0x1 marks an opponent alongside on the left and 0x2 one on the
						// right; the bits are cleared only in Reset.
						if (op_forward < 1 && op_forward > -3) surrounding |= 0x1;
					} else {
						opp_right.Add(opponents[i]);
						if (op_forward < 1 && op_forward > -3) surrounding |= 0x2;
					}
				}
			}
		}

		if (opp_left.Count > 0)
		{
			// After sorting, index 0 is the opponent that OpponentAction reacts to, in
			// OpponentComparer's order.
			opp_left.Sort(comp);
		}
		
		if (opp_right.Count > 0)
		{
			opp_right.Sort(comp);
		}
	}

	/// <summary>
	/// The left side wins when both lists are non-empty.
	/// </summary>
	bool OpponentActionOnSpline(out Transform v)
	{
		v = null;
		if (opp_left.Count > 0)
		{
			v = opp_left[0].vehicle;
			return true;
		} else if (opp_right.Count > 0) {
			v = opp_right[0].vehicle;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when the opponents should override driving. The throttle is changed by ref and
	/// the steer is returned through out. An active stuck_by is handled first and returns straight
	/// away: an opponent 2 to 10 units ahead gives a slow reverse of -0.1, one up to radius behind
	/// gives full forward, and any other position releases stuck_by.
	/// </summary>
	bool OpponentAction(ref float throotle, out float steer)
	{
		bool avoid = false;
		steer = 0;

		if (stuck_by != null)
		{
			throotle = stuck_dir;
			steer = 0;

			if (stuck_by.fwd > 2f && stuck_by.fwd < 2f * radius)
			{
				stuck_dir = throotle = -Mathf.Sign(stuck_by.fwd) * 0.1f;
			} else if (stuck_by.fwd > -radius && stuck_by.fwd < 0)
			{
				stuck_dir = throotle = -Mathf.Sign(stuck_by.fwd);
			} else {
				stuck_by = null;
			}

			return true;
		}

		// Boxed in: both nearest opponents are within 1.5 units sideways, one of them roughly
		// crosswise (|dot| < 0.25), and both are ahead within radius, so the car reverses fully.
		if (opp_left.Count > 0 && opp_right.Count > 0)
		{
			avoid = true;
			if (Mathf.Abs(opp_left[0].side) < 1.5f && Mathf.Abs(opp_right[0].side) < 1.5f)
			{
				if (Mathf.Abs(Vector3.Dot(transform.forward, opp_left[0].vehicle.forward)) < 0.25f || Mathf.Abs(Vector3.Dot(transform.forward, opp_right[0].vehicle.forward)) < 0.25f)
				{
					if (opp_left[0].fwd > 0 && opp_left[0].fwd < radius && opp_right[0].fwd > 0 && opp_right[0].fwd < radius)
					{
						throotle = -1f;
						stuck_dir = throotle;
						stuck = suck_time;
					}
				}
			}
		} else if (opp_left.Count > 0) {

			// Steers right harder the closer the left opponent is: side -2 gives 1 - 0.5 = 0.5,
			// and a side of -4 or beyond gives 0.
			steer = -(-1f - Mathf.Max(-1f, opp_left[0].side / 4f));

			float rel = Vector3.Dot(transform.forward, opp_left[0].rel_vel);
			
			avoid = true;
			if (opp_left[0].fwd > 0)
			{
				// An opponent ahead that closes faster than the car's own speed forces full lock
				// away from it.
				if (rel > GetComponent<Rigidbody>().velocity.magnitude) 
				{
					steer = 1f;
				}
			}
			
			float dot = Vector3.Dot(transform.forward, opp_left[0].vehicle.forward);
			// For a crossing opponent (|dot| < 0.5), one 2 to 10 units ahead makes the car reverse
			// and sets stuck_by. One just behind makes the car brake against its current forward
			// velocity, or coast below 1.
			if (Mathf.Abs(dot) < 0.5f)
			{
				if (opp_left[0].fwd > 2 && opp_left[0].fwd < 2 * radius)
				{
					stuck_dir = throotle = -Mathf.Sign(opp_left[0].fwd);
					stuck_by = opp_left[0];
				} else if (opp_left[0].fwd > -radius && opp_left[0].fwd < 0)
				{
					float vel = Vector3.Dot(GetComponent<Rigidbody>().velocity, transform.forward);
					if (vel > 1f)
					{
						throotle = -1f;
						stuck_dir = throotle;
					} else if (vel < -1f)
					{
						throotle = 1f;
						stuck_dir = throotle;
					} else {
						throotle = 0f;
						stuck_dir = throotle;
					}
					stuck_by = opp_left[0];
				}
			} else if (rel < 1f) {

				// When both cars are nearly stopped and not aligned, the car drives away from the
				// opponent's side.
				if (GetComponent<Rigidbody>().velocity.magnitude < 1f && dot < 0.5f)
				{
					stuck_dir = throotle = -Mathf.Sign(opp_left[0].fwd);
				}
			}
		} else if (opp_right.Count > 0) {
			
			// Mirror of the left case: side 2 gives -(1 - 0.5) = -0.5.
			steer = -(1f - Mathf.Min(1f, opp_right[0].side / 4f));

			float rel = Vector3.Dot(transform.forward, opp_right[0].rel_vel);
			
			avoid = true;
			if (opp_right[0].fwd > 0)
			{
				if (rel > GetComponent<Rigidbody>().velocity.magnitude) 
				{
					steer = -1f;
				}
			}
			
			float dot = Vector3.Dot(transform.forward, opp_right[0].vehicle.forward);
			if (Mathf.Abs(dot) < 0.5f)
			{
				if (opp_right[0].fwd > 2 && opp_right[0].fwd < 2 * radius)
				{
					stuck_dir = throotle = -Mathf.Sign(opp_right[0].fwd);
					stuck_by = opp_right[0];
				} else if (opp_right[0].fwd > -radius && opp_right[0].fwd < 0)
				{
					float vel = Vector3.Dot(GetComponent<Rigidbody>().velocity, transform.forward);
					if (vel > 1f)
					{
						throotle = -1f;
						stuck_dir = throotle;
					} else if (vel < -1f)
					{
						throotle = 1f;
						stuck_dir = throotle;
					} else {
						throotle = 0f;
						stuck_dir = throotle;
					}
					stuck_by = opp_right[0];
				}
			} else if (rel < 1f) {

				if (GetComponent<Rigidbody>().velocity.magnitude < 1f && dot < 0.5f)
				{
					stuck_dir = throotle = -Mathf.Sign(opp_right[0].fwd);
				}
			}
		}

		
		return avoid;
	}

	/// <summary>
	/// prev_t and prev_t2 stop the look-ahead spline positions from sliding back by less than 0.5,
	/// while a larger drop such as a wrap is accepted; prev_vel feeds the slowdown check.
	/// </summary>
	float prev_t;
	float prev_t2;
	float save_time;
	float prev_vel;
	float prev_mt;

	/// <summary>
	/// Aims at a point found by looking ahead along the spline twice. Throttle comes from how well
	/// three tangents line up and from speed, and steer from the side of the aim point. Both are
	/// then blended with OpponentAction.
	/// </summary>
	void DriveOnSpline()
	{
		Vector3 velocity = GetComponent<Rigidbody>().velocity;
		float vel = velocity.magnitude;
		
		// ERROR records why spline mode was left (1 for a sudden slowdown, 2 for an overshoot),
		// and DriveFree chooses backPoint from it.
		ERROR = 0;
		// túl nagy a lassulás
		if ((prev_vel - vel) > 0 && (((prev_vel - vel) / prev_vel) > 0.6f))
		{
			// For example, prev_vel 20 and vel 7 give a drop of 13 / 20 = 0.65, which is above
			// 0.6.
			driveMode = 0;
			ERROR = 1;
		}
		prev_vel = vel;

		if (prevTarget != null)
		{
			Vector3 last_dir = Target.position - prevTarget.position;
			float last_len = last_dir.magnitude;
			last_dir /= last_len;

			// Projects the car onto the segment from prevTarget to Target; more than 5 units past
			// Target counts as an overshoot.
			float time_elapsed = Vector3.Dot(transform.position - prevTarget.position, last_dir);

			// ha tulfutottunk
			if (time_elapsed - last_len > 5f)
			{
				driveMode = 0;
				ERROR = 2;
			}
		}

		float t = spline.GetNearestPointTF(transform.position);
		
		spline_travel = t;
		StepSplineTravel();

		Vector3 tangent = spline.GetTangentFast(t);
		
		Vector3 st_dir0 = tangent;
		
		// The look-ahead distance is 1.25 times the speed along the tangent, at least 1; at 20 it
		// is 25 units.
		float st_len = Mathf.Max(1f, (Vector3.Dot(velocity, tangent) * 1.25f));
		Vector3 st_vel = tangent * st_len;

		float nt = spline.GetNearestPointTF(transform.position + st_vel);
		if (nt < prev_t && (prev_t - nt < 0.5f))
		{
			nt = prev_t;
		} else {
			prev_t = nt;
		}
		Vector3 mtangent = spline.GetTangentFast(nt);
		Vector3 nearpos = spline.InterpolateFast(nt);
		
		float nt2 = spline.GetNearestPointTF(nearpos + mtangent * st_len);
		if (nt2 < prev_t2 && (prev_t2 - nt2 < 0.5f))
		{
			nt2 = prev_t2;
		} else {
			prev_t2 = nt2;
		}
		Vector3 mtangent2 = spline.GetTangentFast(nt2);

		st_dir0.y = 0;
		mtangent.y = 0;
		mtangent2.y = 0;
		// ret1 compares the current tangent with the first look-ahead tangent, and ret2 the first
		// with the second; their product is near 1 on straights and drops in bends.
		float ret1 = Vector3.Dot(st_dir0, mtangent);
		float ret2 = Vector3.Dot(mtangent2, mtangent);

		// steer func
		Vector3 right = Vector3.Cross(mtangent, Vector3.up);
		right.y = 0;
		// Moves the aim point sideways by 2.5 times the second tangent's horizontal perpendicular
		// component, so an upcoming bend shifts the aim.
		nearpos += right * Vector3.Dot(mtangent2, right) * 2.5f;

		Vector3 vnp = nearpos - transform.position;

		float retf = ret1 * ret2;
		// Below an offtrack ratio of 0.8 and above speed 15, THR = (retf * vMod - 0.5) * 2. At
		// speed 30, vMod is 0.75, so retf 1 gives 0.5, and retf below about 0.67 gives a negative
		// value, which brakes.
		float offtrack = vnp.magnitude / st_len;

		THR = 1f;
		if (offtrack < 0.8f)
		{
			if (vel > 15f)
			{
				float vMod = Mathf.Max(0f, 1f - (vel - 15f) / 60f);
				THR = (retf * vMod - 0.5f) * 2f;
			} else {
				THR = 1f;
			}
		}
		
		// Cuts the throttle when sideways speed exceeds 5% of the speed; at 20 with 1.5 sideways
		// the ratio is 0.075, so THR becomes 0.
		if (vel > 5f && THR > 0.25f)
		{
			float side_vel = Vector3.Dot(GetComponent<Rigidbody>().velocity, transform.right);
			if (Mathf.Abs(side_vel / vel) > 0.05f)
			{
				THR = 0f;
			}
		}
		
		// Steer is the sideways component of the unit direction to the aim point, in the range -1
		// to 1.
		STR = Vector3.Dot(vnp.normalized, transform.right);
		float temp_throotle = THR;
		float temp_steer = STR;
		// Because stuck_by is cleared, OpponentAction's early stuck branch does not run in spline
		// mode.
		stuck_by = null;
		if (OpponentAction(ref temp_throotle, out temp_steer))
		{
			THR = temp_throotle;
			// Opposite signs meet halfway, for example 0.4 and -0.6 give -0.1; the same sign keeps
			// the larger magnitude.
			if (Mathf.Sign (STR) != Mathf.Sign(temp_steer))
			{
				STR += (temp_steer - STR) * 0.5f;
			} else {
				if (temp_steer < 0f)
				{
					STR = Mathf.Min(STR, temp_steer);
				} else if (temp_steer > 0f) {
					STR = Mathf.Max(STR, temp_steer);
				}
			}
		}

		// Before racing the car crawls below speed 9; in ABRace the wheels stay straight.
		if (!isRacing)
		{
			if (GetComponent<Rigidbody>().velocity.magnitude > 9f)
			{
				Throttle(0);
			} else {
				Throttle(0.5f);
			}
			
			if (GameLogic.Instance.GameMode == GameMode.ABRace)
			{
				Steer (0);
			} else {
				Steer (STR);
			}
			return;
		}
		// A car ahead of the player loses throttle above MAX_SPEED * speedlimit_level.
		if (DistanceTraveled > GameLogic.Instance.PlayerVehicle.GetComponent<Driver>().DistanceTraveled)
		{
			if (GetComponent<Rigidbody>().velocity.magnitude > CarController.MAX_SPEED * speedlimit_level)
			{
				THR = 0;
			}
		}
		Throttle(THR * param2_spline);
		Steer(STR);
	}

	/// <summary>
	/// Follows navpoints with the throttle at param2, steering by the angle to the next waypoint.
	/// It reverses after slipping into a collision and replans when off track. With a spline it
	/// returns to spline mode near backPoint, and with a collector it keeps choosing a collectible
	/// Target.
	/// </summary>
	void DriveFree()
	{
		float lslip = CarController.avgLongSlip;
		
		if (!isRacing)
		{
			CarController.force_stop = true;
			return;
		}
		
		if (collector != null)
		{
			// Searches again every collector_timing seconds. After more than 20 searches without
			// finding a candidate, it falls back to the nearest item and restarts the count.
			if (!hasCollectibleTarget || collector_search_timer > collector_timing)
			{
				collector_item_search_attempt++;
				Transform candidate = collector.FindBestCollectible(transform);
				
				if (candidate != null && candidate != Target)
				{
					Target = candidate;
					
					need_path = true;
				}
				
				if (candidate == null)
				{
					if (collector_item_search_attempt > 20)
					{
						Target = collector.FindNearest(transform.position);
						need_path = true;
						
						collector_item_search_attempt = 0;
					}
				}

				collector_search_timer = 0;
			}
		}

		if (!hasCollectibleTarget)
			collector_search_timer += Time.deltaTime;
		
		
		off_track = 0f;
		
		// The off-track check runs only while a path exists; a sideways distance of more than 10
		// from the current segment triggers replanning.
		bool checkPos = !need_path;
		
		if (checkPos)
		{
			need_path = CheckOnTrack(out off_track);
		}
		
		// Holds the car still until the delay set by SetNavigatorDelay has passed.
		if (navigator_timer < navigator_delay)
		{
			navigator_timer += Time.deltaTime;
			
			Throttle(0);
			Steer(0);
			return;
		}
		
		if (navigator_delay >= 0)
		{
			navigator_delay = 0;
			navigator_timer = 0;
		}

		if (need_path)
		{
			if (spline == null)
			{
				if (Target != null)
				{
					GetPath (Target.position);
				}
			} else {
				// ERROR 1 rejoins 10 units ahead on the spline, since 10 / Length converts a
				// distance into the TF parameter; ERROR 2 rejoins at Target.
				if (ERROR == 1)
				{
					prev_t = spline.GetNearestPointTF(transform.position);
					backPoint = spline.InterpolateFast(prev_t + (10f / spline.Length));
				} else if (ERROR == 2)
				{
					backPoint = Target.position;
				}

				Vector3 vnp = backPoint - transform.position;
				vnp.y = 0;

				// Within 3 units (a squared distance of 9) no path is planned and spline mode
				// resumes at once.
				if (vnp.sqrMagnitude > 9f)
				{
					GetPath(backPoint);
				} else {
					driveMode = 1;
				}
			}
		} else {
			if (spline != null)
			{
				Vector3 vnp = backPoint - transform.position;
				vnp.y = 0;
				
				if (vnp.sqrMagnitude < 9f)
				{
					driveMode = 1;
					return;
				}
			}
		}

		
		if (!need_path && way_point_idx < navpoints.Count)
		{
			if (timer > 0.5f)
			{
				// Checked every 0.5 s: a long slip above 0.95 while the collision sensor is set
				// toggles reversing and replans.
				if (lslip > 0.95f && CarController.collide_sensor)
				{
					backward ^= true;
					backward_from = transform.position;
					need_path = true;
				}
				
				timer = 0;
				last_pos = transform.position;
			}
			
			Vector3 point;
			
			if (!backward) 
			{
				THR = param2;
			} else {
				THR = -param2;
				// Reversing stops after 5 units (a squared distance of 25) and a new path is
				// requested.
				if ((backward_from - transform.position).sqrMagnitude > 25f)
				{
					timer = 0;
					backward = false;
					last_pos = transform.position;
					need_path = true;
				}
			}
			
			timer += Time.deltaTime;
			
			float fwd = Vector3.Dot(transform.forward, transform.GetComponent<Rigidbody>().velocity);
			if (GetNextWaypoint(out point))
			{
				
				Vector3 vrel = point - transform.position;
				float fwd1 = Vector3.Dot(vrel, transform.forward);
				float right = Vector3.Dot(vrel, transform.right);
				
				// A waypoint behind the car gets full lock towards its side. The car brakes above
				// forward speed 20, coasts above 10 and drives on below that.
				if (fwd1 < 0 && !backward) 
				{
					STR = Mathf.Sign(right);
					
					if (fwd > 20f)
					{
						THR = -param2;
					} else if (fwd > 10f) {
						THR = 0;
					} else {
						THR = param2;
					}
				}
				
				if (fwd1 >= 0)
				{
					float rlen = (vrel).magnitude;
					// The angle to the waypoint is expressed as a fraction of 90 degrees: 45
					// degrees gives 0.5 and 90 degrees gives 1.
					float turnAngle = (Mathf.Acos(Mathf.Clamp(fwd1 / rlen, -1f, 1f)) / Mathf.PI) * 2f;
					
					if (!backward)
					{
						STR = turnAngle * Mathf.Sign(right);
					} else {
						STR = -Mathf.Sign(right);
					}
					
					// Runs only while THR is exactly 1, which requires param2 to be 1, that is
					// level 6 in SetLevel.
					if (fwd > 5f && THR == 1f)
					{
						float side_vel = Vector3.Dot(GetComponent<Rigidbody>().velocity, transform.right);
						if (Mathf.Abs(side_vel / fwd) > 0.1f)
						{
							THR = 0;
						}
					}
				}
				
				float temp_throotle = THR;
				float temp_steer = STR;
				if (OpponentAction(ref temp_throotle, out temp_steer))
				{
					THR = temp_throotle;
					if (Mathf.Sign (STR) != Mathf.Sign(temp_steer))
					{
						STR += (temp_steer - STR) * 0.5f;
					} else {
						if (temp_steer < 0f)
						{
							STR = Mathf.Min(STR, temp_steer);
						} else if (temp_steer > 0f) {
							STR = Mathf.Max(STR, temp_steer);
						}
					}
				}
			} else {
				// The path is used up, so a new one is planned from the start.
				need_path = true;
				way_point_idx = 0;
			}
		}
		Throttle(THR);
		Steer(STR);
		
		// Spline progress keeps being tracked in free mode so that distance stays current.
		if (spline != null)
		{
			float t = spline.GetNearestPointTF(transform.position);
			
			spline_travel = t;
			StepSplineTravel();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Each AI stays idle for timeDelay plus 4 seconds after the level loads.
		if (Time.timeSinceLevelLoad < timeDelay + 4f) {
			return;
		}

		if (GameLogic.Instance.GameState == GameState.Racing && isRacing == true)
		{
			time += Time.deltaTime;
			
			if (GameLogic.Instance.GameMode == GameMode.Race || GameLogic.Instance.GameMode == GameMode.ABRace || GameLogic.Instance.GameMode == GameMode.Knockout)
			{
				if (!KnockedOut && isRacing)
				{
					CalculateDistaceTraveled();
				}
			}
		}
		
		// While driving is disabled a replan is queued, so the car has a fresh path when it
		// resumes.
		if (drive == false)
		{
			need_path = true;
			return;
		}
		
		if (driveMode == 1)
		{
			DriveOnSpline();
		} else {
			DriveFree();
		}
		
		// The opponent lists are rebuilt after driving, so OpponentAction works from the previous
		// frame's data.
		UpdateOpponents();
		
		if (NeedRescue())
		{
			Rescue();
		}
	}
	
	/// <summary>
	/// Warps the agent to the car's position, clamped to ±240 on x and z, and plans a path. Success
	/// needs a complete path with corners. Each NavPoint joins a corner to the next one; the last
	/// joins to nextTarget, or else back to the first corner. way_point_idx starts at 1, so
	/// CheckOnTrack can read index - 1.
	/// </summary>
	void GetPath(Vector3 target)
	{
		if (spline == null || navigator_timer < navigator_delay)
		{
			// With no spline, or while the delay runs, the Target transform itself is moved to the
			// requested point.
			if (Target != null)
			{
				Target.position = target;
			}
		}
		
		path.ClearCorners();
		
		Vector3 warp_target = transform.position;
		warp_target.x = Mathf.Clamp(warp_target.x, -240, 240);
		warp_target.z = Mathf.Clamp(warp_target.z, -240, 240);
		
		agent.Warp(warp_target);
		
		need_path = !(agent.CalculatePath(target, path)
		              && path.status == NavMeshPathStatus.PathComplete
		              && path.corners.Length > 0);

		navpoints.Clear();
		if (!need_path)
		{
			for(int i=0; i < path.corners.Length - 1; i++)
			{
				navpoints.Add(new NavPoint(ref path.corners[i], ref path.corners[i + 1]));
			}

			if (nextTarget != null)
			{
				Vector3 last_target = nextTarget.position;
				navpoints.Add(new NavPoint(ref path.corners[path.corners.Length - 1], ref last_target));
			} else {
				navpoints.Add(new NavPoint(ref path.corners[path.corners.Length - 1], ref path.corners[0]));
			}
		}
		
		way_point_idx = 1;
	}
	
	/// <summary>
	/// Skips past waypoints within 5 units, or whose segment to the next point the car has already
	/// passed (positive projection). The final point is returned until the car is within 2 units of
	/// it; after that the method returns false.
	/// </summary>
	bool GetNextWaypoint(out Vector3 point)
	{
		point = Vector3.zero;
		
		int i = way_point_idx;
		
		if (way_point_idx <= navpoints.Count - 2)
		{
			float dt = 1f;
			// ha elhaladtuk melletuk, set next
			while(dt > 0 && i <= navpoints.Count - 2)
			{
				Vector3 p1 = navpoints[i].position;
				Vector3 p2 = navpoints[i + 1].position;
				
				Vector3 v4 = transform.position;
				
				float distot = (v4 - p1).magnitude;
				if (distot <= 5f)
				{
					i++;
					continue;
				}
				
				dt = Vector3.Dot(v4 - p1, p2 - p1);
				if (dt > 0) i++;
				
			}
			
			way_point_idx = i;
			point = navpoints[way_point_idx].position;
			
			return true;
			
		} else if (way_point_idx == navpoints.Count - 1) {
			Vector3 last_waypoint = navpoints[way_point_idx].position;
			Vector3 localpos = transform.position;
			
			if ((localpos - last_waypoint).magnitude > 2)
			{
				point = navpoints[way_point_idx].position;
				return true;
			}
		}

		
		return false;
		
	}
	
	/// <summary>
	/// True when the waypoint lies more than about 41 degrees above the car (dot with up greater
	/// than 0.75).
	/// </summary>
	bool CheckHeith()
	{
		Vector3 wp = (navpoints[way_point_idx].position - transform.position).normalized;
		float dotup = Vector3.Dot(wp, Vector3.up);
		
		return (dotup > 0.75f);
	}
	
	/// <summary>
	/// Returns true, meaning replan, when there are fewer than 2 navpoints or when the signed
	/// distance from the segment start, measured across the current point's tangent, is more than
	/// 10.
	/// </summary>
	bool CheckOnTrack(out float dist)
	{
		dist = 0;
		
		if (navpoints.Count <= 1)
		{
			return true;	
		}

		Vector3 p1 = navpoints[way_point_idx - 1].position;
		Vector3 p2 = navpoints[way_point_idx].position;
		
		Vector3 normal = (p2 - p1).normalized;
		
		normal = Vector3.Cross(navpoints[way_point_idx].tangent, Vector3.up);
		dist = Vector3.Dot(transform.position - p1, normal);
		
		return (Mathf.Abs(dist) > 10f);
	}
	
	public override DriverType getType()
	{
		return DriverType.Computer;
	}

	/// <summary>
	/// DriveFree holds the car still for this many seconds before it plans a path.
	/// </summary>
	public void SetNavigatorDelay(float sec)
	{
		navigator_delay = sec;
		navigator_timer = 0;
	}

    int ERROR;
	int collector_item_search_attempt;
	float navigator_delay;
	float navigator_timer;
}
