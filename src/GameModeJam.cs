/*
 * Runs a gate-hunting mode with one spawned gate. Each accepted pass through it during Racing adds
 * gateScore to that driver and moves the gate to another checkpoint. Every frame outside Paused
 * and Ended, each vehicle paired with its score is published to GameLogic.Positions. The match
 * ends once any vehicle's score divided by gateScore reaches gateAmmount. Awake creates the gate
 * and Start adds the CatchUp helper. A Starting state change calls Reset, which zeroes scores,
 * places the gate and aims every driver at it, so Checkpoints must be assigned before then.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameModeJam : MonoBehaviour
{

    /// <summary>
    /// Counts accepted gate hits since Reset, which sets it to 0; each hit during Racing adds one.
    /// </summary>
    private int currentGate = -1;
    public Gate gate;

    /// <summary>
    /// Gates a vehicle needs to end the match; Start also passes it to CatchUp as its target score.
    /// </summary>
    public int gateAmmount;
    /// <summary>
    /// Points per gate. The win check divides by it, so it must be non-zero. Example: gateScore 2
    /// and gateAmmount 5 end the match when a score reaches 10, since 10 / 2 = 5.
    /// </summary>
    public int gateScore;

    Transform[] checkpoints;
    private CatchUp catchUp;
    private Transform currentCheckpoint;
    /// <summary>
    /// Summed lazily by GetDistanceFromCheckpoint; 0 means not yet computed.
    /// </summary>
    private float trackLength;

    public Transform[] Checkpoints
    {
        get { return checkpoints; }
        set { checkpoints = value; }
    }

    void Awake ()
    {
        // Loads and spawns the gate at (100, 100, 0), where it stays until TeleportGate moves it
        // onto a checkpoint. Awake runs before Start, so the gate and its hit subscription exist
        // before CatchUp is created.
        gate = (Instantiate(Resources.Load("Gate", typeof(GameObject)), new Vector3(100f, 100f, 0f), new Quaternion()) as GameObject).GetComponent<Gate>();
        gate.gateHandler += OnVehicleHitGateTrigger;
        GameLogic.Instance.CurrentCheckpoint = gate.gameObject;
        // currentCheckpoint starts as the gate itself, so the first TeleportGate excludes nothing
        // from the candidates unless the gate's transform is itself one of the checkpoints.
        currentCheckpoint = gate.transform;
    }

    void Start ()
    {
        catchUp = gameObject.AddComponent<CatchUp>();
        catchUp.TargetScore = gateAmmount;
        catchUp.GatherAIs();
    }

    /// <summary>
    /// Reused each frame. The same list object is handed to Positions, so Positions is cleared and
    /// refilled in place rather than replaced.
    /// </summary>
    List<KeyValuePair<Driver, float>> kvp = new List<KeyValuePair<Driver, float>>();

    void Update ()
    {
		if(GameLogic.Instance.GameState != GameState.Paused && GameLogic.Instance.GameState != GameState.Ended)
		{
	        kvp.Clear();
	        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
	        {
	            kvp.Add(new KeyValuePair<Driver, float>(GameLogic.Instance.vehicles[i], GameLogic.Instance.vehicles[i].Score));
	        }
	        GameLogic.Instance.Positions = kvp;
		}
    }

    public void Reset()
    {
        currentGate = 0;
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
        {
            GameLogic.Instance.vehicles[i].Score = 0;
        }
        TeleportGate();
        SetTargetToDrivers();

        // CatchUp is only added in Start, so it may not exist yet when a state change calls Reset.
        if (catchUp != null)
            catchUp.Refresh();
    }


    public void OnVehicleHitGateTrigger(Gate m, Driver driver)
    {

        // Hits outside Racing change nothing, not even CatchUp.
        if (GameLogic.Instance.GameState != GameState.Racing)
        {
            return;
        }
        driver.Score += gateScore;
        driver.lastPickupTime = Time.timeSinceLevelLoad;
		currentGate++;

        bool gameover = false;
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
        {
            // Every vehicle is checked, not only the one that hit. The loop does not stop at a
            // match, so every computer driver still gets the 0.5 navigator delay.
            if (GameLogic.Instance.vehicles[i].Score / gateScore >= gateAmmount)
            {
                GameLogic.Instance.GameOver();
				GameLogic.Instance.GUISounds.PlayEvent(GUISound.Wasted);
                GameLogic.Instance.Voices.PlayEvent(eVoices.Game_Over, 0.1f);
                gameover = true;
            }
            if (GameLogic.Instance.vehicles[i].getType() == DriverType.Computer)
                ((DriverAI) GameLogic.Instance.vehicles[i]).SetNavigatorDelay(0.5f);
        }

        if (gameover == false)
        {
            gate.GetComponent<Collider>().enabled = false;
            TeleportGate();
            gate.GetComponent<Collider>().enabled = true;

            if (GameLogic.Instance.PlayerVehicle == driver)
            {
                // Random.Range with ints excludes 6, giving 0 to 5. Value 0 falls to default, so
                // each of the six voice lines has a chance of 1/6.
                switch (Random.Range(0, 6))
                {
                case 1:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Great, 0.1f);
                    break;
                case 2:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Cool, 0.1f);
                    break;
                case 3:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Awesome, 0.1f);
                    break;
                case 4:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Waoh, 0.1f);
                    break;
                case 5:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Proceed_To_Another_Gate, 0.1f);
                    break;
                default:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Gate_Won, 0.1f);
                    break;
                }
				GameLogic.Instance.GUISounds.PlayEvent(GUISound.Activate);
            }
            else
            {
                // Computer hits return here, so CatchUp is refreshed only after player hits or at
                // game over.
                return;
            }
        }
        catchUp.Refresh();
    }

    List<Transform> front = new List<Transform>();
    List<Transform> behind = new List<Transform>();

    /// <summary>
    /// Chooses the next gate spot. front begins as every checkpoint except the current one and
    /// loses any that lie behind the player or within 75 units of any vehicle. behind gathers those
    /// behind the player at any range. front is preferred, then behind, then any checkpoint at all,
    /// which may be the current one again.
    /// </summary>
    public void TeleportGate()
    {
        front.Clear();
        behind.Clear();
        front.AddRange(checkpoints);
        front.Remove (currentCheckpoint);

        foreach (Transform t in checkpoints)
        {
            if (t.Equals(currentCheckpoint))
                continue;
            // A negative dot product with the player's forward means the point is behind the
            // player; for example, a point 10 units straight back gives -10.
            float distance = Vector3.Dot(GameLogic.Instance.PlayerVehicle.transform.forward, t.position - GameLogic.Instance.PlayerVehicle.transform.position);
            if (distance < 0)
                behind.Add(t);

            // With no vehicles this loop never runs, so nothing is dropped from front, even points
            // behind the player.
            for (int j = 0; j < GameLogic.Instance.vehicles.Count; j++)
            {
                if (distance < 0 || Vector3.Distance (t.position, GameLogic.Instance.vehicles[j].transform.position) < 75f)
                {
                    front.Remove(t);
                    break;
                }
            }
        }

        if (front.Count > 0)
        {
            currentCheckpoint = front[Random.Range(0, front.Count)];

            if (Debug.isDebugBuild)
                Debug.Log("Found a point UPFRONT (" + front.Count + ")");
        }
        else if (behind.Count > 0) {
            currentCheckpoint = behind[Random.Range(0, behind.Count)];
            if (Debug.isDebugBuild)
                Debug.Log("Found a point BEHIND (" + behind.Count + ")");
        }
        else {
            currentCheckpoint = checkpoints[Random.Range(0, checkpoints.Length)];
            if (Debug.isDebugBuild)
                Debug.Log("No point found, fallback");
        }

        gate.transform.position = currentCheckpoint.position;
        gate.transform.rotation = currentCheckpoint.rotation;
        // Grounding runs after position and rotation are set. SetTargetToDrivers then flags every
        // driver to replan toward the moved gate.
        gate.pushToGround();
		SetTargetToDrivers();
    }

    public void OnGameStateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.Starting:
                Reset();
                break;
            case GameState.Ending:
                for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
                {		
                    GameLogic.Instance.vehicles[i].isRacing = false;
                }
                break;
        }
    }

    /// <summary>
    /// Every vehicle, the player included, is aimed at the gate's transform, which TeleportGate
    /// moves, so the target object stays the same across gate moves.
    /// </summary>
    void SetTargetToDrivers()
    {
        // Set Waypoints To Drivers
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
        {
			GameLogic.Instance.vehicles[i].need_path = true;
            GameLogic.Instance.vehicles[i].Target = gate.transform;
        }
    }

    void SetDriversTargetToFirstCheckpoint()
    {
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
        {		
            GameLogic.Instance.vehicles[i].Target = Checkpoints[0].transform;
            GameLogic.Instance.vehicles[i].LastCheckpointIndex = -1;
        }
    }

    /// <summary>
    /// Returns the first vehicle with the highest score, since only a strictly greater score
    /// replaces the leader. score starts at -1, so index 0 wins when all scores are 0, and an empty
    /// list also yields 0.
    /// </summary>
    int getLeadingCarIndex()
    {
        int currentIndex = 0;
        int score = -1;

        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
        {
            if (GameLogic.Instance.vehicles[i].Score > score)
            {
                currentIndex = i;
                score = GameLogic.Instance.vehicles[i].Score;
            }
        }
        return currentIndex;
    }

    /// <summary>
    /// Adds whole laps for a driver who has started but trails the leader's lap count: currentLap
    /// times trackLength, then the straight distance to cp. Example: checkpoint gaps of 30 and 40
    /// give trackLength 70; a driver on lap 2 while the leader is on 3, standing 15 units from cp,
    /// gets 140 + 15 = 155.
    /// </summary>
    float GetDistanceFromCheckpoint(Transform cp, Driver driver, int leadingCarIndex)
    {
        float distance = 0.0f;
        //the player ,with lower score than driver in lead
        if (driver.currentLap > 0 && driver.currentLap < GameLogic.Instance.vehicles[leadingCarIndex].currentLap)
        {
            // The closing gap from the last checkpoint back to the first is not included. With
            // fewer than two checkpoints the sum stays 0 and is recomputed on each call.
            if (trackLength == 0.0f)
            {
                for (int i = 1; i < Checkpoints.Length; i++)
                {
                    float newLength = Vector3.Distance(Checkpoints[i].transform.position, Checkpoints[i - 1].transform.position);
                    trackLength += newLength;
                }
            }
            distance += driver.currentLap * trackLength;
        }
        return distance + Vector3.Distance(cp.position, driver.transform.position);
    }
}
