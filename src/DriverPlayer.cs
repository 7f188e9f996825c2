/*
 * Human driver that updates race time, spline progress and distance while racing, and asks the
 * collector mode for its best collectible every half second. StartCamera is a coroutine that plays
 * a random start-camera animation, takes over the main camera for its length, then hands control
 * back to the car camera.
 */
using UnityEngine;
using System.Collections;

public class DriverPlayer : Driver {
	
	bool coroutinerunning = false;
	float collector_target_check_timer;
	
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start ();

		collector = GameLogic.Instance.transform.GetComponent<GameModeCollector>();
	}
	
	public IEnumerator StartCamera()
	{

		// The flag keeps overlapping starts of this coroutine from running a second animation at
		// the same time.
		if (!coroutinerunning) {

			coroutinerunning = true;

			CarCamera cam = gameObject.GetComponentInChildren<CarCamera>();
			if (cam != null) cam.gameObject.SetActive(false);
			
			GameObject startCam = Instantiate(GameLogic.Instance.StartCamera, transform.position, Quaternion.identity);
			startCam.transform.rotation = transform.rotation;
			// Random.Range with integers excludes the upper bound, so the trigger is one of
			// start01 to start04.
			string sctrigger = "start0" + Random.Range(1, 5);
			Debug.Log(sctrigger);
			Animator animator = startCam.GetComponent<Animator>();
			animator.SetTrigger(sctrigger);
			
			Transform camParent = startCam.transform.Find("CamRotCenter/Camera");
			Camera.main.transform.parent = camParent;
			Camera.main.transform.localPosition = Vector3.zero;
			Camera.main.transform.localRotation = Quaternion.identity;
			
			bool finished = false;
			Vector3 lastpos = Vector3.zero;
			
			while (!finished) {
				
				// Ends one frame before the animation's normalized time reaches 1, and keeps the
				// camera position reached by then.
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f - Time.deltaTime) {
					lastpos = Camera.main.transform.position;
					finished = true;
				} else {
					yield return new WaitForEndOfFrame();
				}
				
			}
			
			Camera.main.transform.parent = null;
			Destroy(startCam.gameObject);
			
			// The car camera starts from where the animation ended, which avoids a jump when it
			// takes over.
			if (cam != null) {
				cam.gameObject.SetActive(true);
				cam.lastPos = lastpos;
				cam.camPos = lastpos;
				cam.SetTarget(GameLogic.Instance.PlayerVehicle.transform);
				Camera.main.transform.LookAt(GameLogic.Instance.PlayerVehicle.transform);
			}

			coroutinerunning = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (GameLogic.Instance != null && GameLogic.Instance.GameState == GameState.Racing)
		{
			time += Time.deltaTime;
			
			if (GameLogic.Instance.GameMode == GameMode.Race || GameLogic.Instance.GameMode == GameMode.ABRace || GameLogic.Instance.GameMode == GameMode.Knockout)
			{
				// Spline progress is stepped every racing frame in these modes, also after a
				// knockout, while distance is only updated while racing and not knocked out.
				StepSplineTravel();
				
				if (isRacing && !KnockedOut)
				{
					CalculateDistaceTraveled();
				}
			}
		}

		// The search result is discarded here; the call is made every 0.5 s for whatever the
		// collector does with it.
		if (collector != null && collector_target_check_timer > 0.5f)
		{
			collector.FindBestCollectible(transform);
			collector_target_check_timer = 0;
		}
		collector_target_check_timer += Time.deltaTime;

	}
	
	public override DriverType getType()
	{
		return DriverType.Human;
	}
}
