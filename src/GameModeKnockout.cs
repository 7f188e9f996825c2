/*
 * Runs a lap race over an ordered checkpoint list in which the last-placed driver can be knocked
 * out. OnVehicleHitCheckPointTrigger accepts only the next checkpoint in order, wrapping from the
 * last to index 0, then updates the driver's targets, score and lap. Each crossing of index 0
 * counts a lap, calls Knockout and may finish the driver. Update publishes each vehicle's
 * DistanceTraveled to GameLogic.Positions every frame outside Paused and Ended. For the player,
 * checkpoint particles are switched so the next two checkpoints are lit. A Starting state change
 * calls Reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameModeKnockout : MonoBehaviour {

    private CatchUp catchUp;
    /// <summary>
    /// Set once the player's race is over, by knockout or by finishing. It keeps the game-over
    /// sound from repeating and stops the player's lap announcements.
    /// </summary>
    private bool win;
    public List<CheckPoint> Checkpoints = new List<CheckPoint>();

    /// <summary>
    /// Next finishing place to hand out, starting at 1 and rising by one per finisher.
    /// </summary>
    private int RacePositions = 1;

    private List<KeyValuePair<Driver, float>> kvp = new List<KeyValuePair<Driver, float>>();

    void Start () {
        // Sum of straight-line gaps between consecutive checkpoints, without the closing gap back
        // to the first; for example, gaps of 50 and 30 give 80.
        float trackLength = 0.0f;
        for (int i = 0; i < Checkpoints.Count; i++)
        {
            Checkpoints[i].pushToGround();
            Checkpoints[i].ParticlesEnabled(false);
            // Only checkpoints 0 and 1, the first two to reach, start with particles on.
            if (i == 0)
                Checkpoints[i].ParticlesEnabled(true);
            if (i == 1)
                Checkpoints[i].ParticlesEnabled(true);

            Checkpoints[i].checkpointHandler += OnVehicleHitCheckPointTrigger;
            if (i != 0)
                trackLength += Vector3.Distance(Checkpoints[i].transform.position, Checkpoints[i - 1].transform.position);
        }

        SetDriversTargetToFirstCheckpoint();
        Debug.Log("Knockout Race start!");

        catchUp = gameObject.AddComponent<CatchUp>();
        // The target is one checkpoint per lap; for example, 3 laps over 8 checkpoints gives 24.
        catchUp.TargetScore = GameSettings.Instance.laps * Checkpoints.Count;
        catchUp.trackLength = trackLength;
        catchUp.GatherAIs();
    }

    void Update()
    {
		if(GameLogic.Instance.GameState != GameState.Paused && GameLogic.Instance.GameState != GameState.Ended)
		{
	        kvp.Clear();
	        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
	        {
	            kvp.Add(new KeyValuePair<Driver, float>(GameLogic.Instance.vehicles[i], GameLogic.Instance.vehicles[i].DistanceTraveled));
	        }
	        GameLogic.Instance.Positions = kvp;
		}
    }


    void Reset()
    {
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
        {
            GameLogic.Instance.vehicles[i].Score = 0;
            GameLogic.Instance.vehicles[i].currentLap = 0;
            GameLogic.Instance.vehicles[i].RacePosition = 0;
            GameLogic.Instance.vehicles[i].KnockedOut = false;
        }
        RacePositions = 1;
        SetDriversTargetToFirstCheckpoint();
        for (int i = 0; i < Checkpoints.Count; i++)
        {
            Checkpoints[i].ParticlesEnabled(false);
            if (i == 0)
                Checkpoints[i].ParticlesEnabled(true);
            if (i == 1)
                Checkpoints[i].ParticlesEnabled(true);
        }
        if (catchUp != null)
            catchUp.Refresh();
    }

    /// <summary>
    /// Takes the driver with the fewest laps among those still in. position counts the remaining
    /// drivers with strictly more laps, but only while that driver's own lap is above 0. The driver
    /// is knocked out when position equals Count - 1. Example: laps 3, 2, 2, 1 give position 3 out
    /// of 4, so the driver on lap 1 is out. At least one driver must still be in, or kvp[Count - 1]
    /// throws.
    /// </summary>
    public void Knockout()
    {
        List<KeyValuePair<Driver, int>> kvp = new List<KeyValuePair<Driver, int>>();
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
        {
            if (!GameLogic.Instance.vehicles[i].KnockedOut)
                kvp.Add(new KeyValuePair<Driver, int>(GameLogic.Instance.vehicles[i], GameLogic.Instance.vehicles[i].currentLap));
        }
        // Sorts descending by lap, so the last entry has the fewest. List.Sort is not stable, but
        // any tie at the bottom keeps position below Count - 1, so nobody is knocked out then.
        kvp.Sort((firstPair, nextPair) =>
        {
            return nextPair.Value.CompareTo(firstPair.Value);
        });

        KeyValuePair<Driver, int> item = kvp[kvp.Count - 1];
        int position = 0;
        for (int i = 0; i < kvp.Count; i++)
        {
            if (item.Key.currentLap < kvp[i].Key.currentLap && item.Key.currentLap > 0)
                position++;
        }

        if (position == kvp.Count - 1)
        {
            item.Key.HandBrake(1f);
            item.Key.ForceStop();
            item.Key.KnockedOut = true;
            // A knocked-out human ends the game. A computer driver is moved far off to (10000, 0,
            // 10000) and reported with position + 1, which equals the number of drivers that were
            // still in.
            if (item.Key.getType() == DriverType.Human)
            {
                GameLogic.Instance.GameOver();
                win = true;
                GameLogic.Instance.Voices.PlayEvent(eVoices.Game_Over, 0);
            }
            else
            {
                item.Key.transform.position = new Vector3(10000.0f, 0.0f, 10000.0f);
                Debug.Log(string.Format("Driver {0} was knocked out", position + 1));
                GameLogic.Instance.OpponentKnockedOut(position + 1);
            }
            GameLogic.Instance.GUISounds.PlayEvent(GUISound.Notification4);
        }
    }

    public void OnVehicleHitCheckPointTrigger(CheckPoint checkpoint, Driver driver)
    {
        int currentCheckIndex = Checkpoints.IndexOf(checkpoint);
        // Accepts only the checkpoint after LastCheckpointIndex, or index 0 after the last one.
        // After Reset, LastCheckpointIndex is -1, so index 0 is the first checkpoint accepted.
        if (driver.LastCheckpointIndex + 1 == currentCheckIndex || (driver.LastCheckpointIndex == Checkpoints.Count - 1 && currentCheckIndex == 0))
        {
            currentCheckIndex = driver.LastCheckpointIndex == Checkpoints.Count - 1 ? 0 : currentCheckIndex;

			driver.prevTarget = driver.Target;
			// Target becomes the following checkpoint and nextTarget the one after, both wrapping;
			// with 5 checkpoints, crossing 3 gives Target 4 and nextTarget 0.
			driver.Target = Checkpoints[currentCheckIndex + 1 == Checkpoints.Count ? 0 : currentCheckIndex + 1].transform;
            driver.nextTarget = Checkpoints[(currentCheckIndex + 2) % Checkpoints.Count].transform;

            if (driver.getType() == DriverType.Computer)
                driver.need_path = true;
            driver.LastCheckpointIndex = currentCheckIndex;
            // Knocked-out drivers keep advancing but earn no score.
            if (!driver.KnockedOut)
                driver.Score += GameSettings.Instance.checkpointScore;
            // Crossing index 0 counts a lap, including the first crossing from the start. With
            // laps = 2, the third crossing makes currentLap 3 and finishes the driver.
            if (currentCheckIndex == 0)
            {
                driver.currentLap++;

                Knockout();
                // RacePosition 0 means not yet placed, so each driver is added to finished once.
                if (driver.currentLap > GameSettings.Instance.laps && driver.RacePosition == 0)
                {
                    GameLogic.Instance.finished.Add(driver);
                    driver.RacePosition = RacePositions++;
                }
                if (driver == GameLogic.Instance.PlayerVehicle && driver.currentLap > GameSettings.Instance.laps)
                {
                    GameLogic.Instance.GameOver();
                    if (win == false)
                    {
						GameLogic.Instance.GUISounds.PlayEvent(GUISound.Wasted);
                        GameLogic.Instance.Voices.PlayEvent(eVoices.Game_Over, 0);
                    }
                    win = true;
                }
                else if (driver.currentLap > GameSettings.Instance.laps)
                {
                    driver.isRacing = false;
                }

                if (driver == GameLogic.Instance.PlayerVehicle && win == false)
                {
                    // Here currentLap is at most laps, so this fires when currentLap equals laps.
                    // Lap_Complete waits until lap 2, so the start crossing is not announced.
                    if (driver.currentLap + 1 > GameSettings.Instance.laps)
                    {
                        GameLogic.Instance.Voices.PlayEvent(eVoices.Final_Lap, 0.1f);
                        StartCoroutine(GameLogic.Instance.IngameTextShow("FINAL LAP"));
                    }
                    else if (driver.currentLap > 1)
                    {
                        GameLogic.Instance.Voices.PlayEvent(eVoices.Lap_Complete, 0.1f);
                    }
                }
            }
            // Show only if player just hit checkpoint
            if (driver == GameLogic.Instance.PlayerVehicle)
            {
				GameLogic.Instance.GUISounds.PlayEvent(GUISound.Activate);
                // Turns off the crossed checkpoint and lights the next two, except that on the
                // final lap the one after index 0 stays dark. Example: with 5 checkpoints and laps
                // = 2, crossing 4 on lap 2 lights 0 but not 1.
                int nextCheckPoint = currentCheckIndex + 1 == Checkpoints.Count ? 0 : currentCheckIndex + 1;
                if (driver.currentLap <= GameSettings.Instance.laps)
                {
                    checkpoint.ParticlesEnabled(false);
                    Checkpoints[nextCheckPoint].ParticlesEnabled(true);
                    nextCheckPoint = nextCheckPoint + 1 == Checkpoints.Count ? 0 : nextCheckPoint + 1;
                    if (nextCheckPoint != 1)
                        Checkpoints[nextCheckPoint].ParticlesEnabled(true);
                    else
                        if (driver.currentLap != GameSettings.Instance.laps)
                        Checkpoints[nextCheckPoint].ParticlesEnabled(true);
                }
                else//finish
                {
                    // After finishing, particles change only when the next checkpoint is index 0.
                    if (nextCheckPoint == 0)
                    {
                        checkpoint.ParticlesEnabled(false);
                        Checkpoints[nextCheckPoint].ParticlesEnabled(true);
                    }
                }
            }
        }
        else if (driver == GameLogic.Instance.PlayerVehicle && driver.LastCheckpointIndex != currentCheckIndex)
        {
            Debug.Log("Wrooong checkpoint!");
            GameLogic.Instance.Voices.PlayEvent(eVoices.Wrong_Checkpoint, 0.1f);
            StartCoroutine(GameLogic.Instance.WrongcheckpointShow());
        }
        // CatchUp refreshes on every trigger, whether accepted or not.
        catchUp.Refresh();
    }

    public void OnGameStateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.Starting:
                Reset();
                break;
        }
    }

    private void SetDriversTargetToFirstCheckpoint()
    {
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
        {
            // Target ends as Checkpoints[0]. With LastCheckpointIndex at -1, index 0 is the only
            // checkpoint accepted next.
            GameLogic.Instance.vehicles[i].Target = Checkpoints[Checkpoints.Count - 1].transform;
            GameLogic.Instance.vehicles[i].Target = Checkpoints[0].transform;
            GameLogic.Instance.vehicles[i].LastCheckpointIndex = -1;
        }
    }
}
