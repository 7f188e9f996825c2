/*
 * Runs a lap race around a closed loop of checkpoints, with checkpoint 0 as the start and finish
 * line. Start wires every checkpoint trigger to OnVehicleHitCheckPointTrigger and measures the
 * track as the sum of distances between consecutive checkpoints. It then sets up a CatchUp
 * component whose target is laps times checkpoint count. An accepted hit must be the driver's next
 * checkpoint in order; it moves the driver's targets on, adds score and, on checkpoint 0, counts a
 * lap and decides whether the driver has finished. Update publishes distance traveled as race
 * positions, and a Starting state change resets all drivers and particle markers.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameModeCircuitRace : MonoBehaviour
{
    private CatchUp catchUp;
    public List<CheckPoint> Checkpoints = new List<CheckPoint>();

    /// <summary>
    /// Next finishing place to assign, starting at 1 and set back to 1 by Reset.
    /// </summary>
    private int RacePosition = 1;

    /// <summary>
    /// Reused every frame; GameLogic.Instance.Positions receives this same list instance.
    /// </summary>
    List<KeyValuePair<Driver, float>> kvp = new List<KeyValuePair<Driver, float>>();

    void Start()
    {
        float trackLength = 0F;
        for (int i = 0; i < Checkpoints.Count; i++)
        {
            Checkpoints[i].pushToGround();
            Checkpoints[i].ParticlesEnabled(false);
            if (i == 0) Checkpoints[i].ParticlesEnabled(true);
            if (i == 1) Checkpoints[i].ParticlesEnabled(true);
            Checkpoints[i].checkpointHandler += OnVehicleHitCheckPointTrigger;
            if (i != 0)
            {
                trackLength += Vector3.Distance(Checkpoints[i].transform.position, Checkpoints[i - 1].transform.position);
            }
        }
        SetDriversTargetToFirstCheckpoint();
        catchUp = gameObject.AddComponent<CatchUp>();
        // For example, 3 laps over 8 checkpoints gives a target score of 24.
        catchUp.TargetScore = GameSettings.Instance.laps * Checkpoints.Count;
        catchUp.trackLength = trackLength;
        catchUp.GatherAIs();
    }

    void Update()
    {
        if (GameLogic.Instance.GameState != GameState.Paused && GameLogic.Instance.GameState != GameState.Ended)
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
            // Reset puts every driver back in the race and clears score, lap and place.
            GameLogic.Instance.vehicles[i].isRacing = true;
        }
        RacePosition = 1;
        SetDriversTargetToFirstCheckpoint();

        for (int i = 0; i < Checkpoints.Count; i++)
        {
            Checkpoints[i].ParticlesEnabled(false);
            if (i == 0) Checkpoints[i].ParticlesEnabled(true);
            if (i == 1) Checkpoints[i].ParticlesEnabled(true);
        }

        if (catchUp != null)
        {
            catchUp.Refresh();
        }

    }

    public void OnVehicleHitCheckPointTrigger(CheckPoint checkpoint, Driver driver)
    {
        int currentCheckpointIndex = Checkpoints.IndexOf(checkpoint);

        // Accepted hits are the checkpoint after the last one, or 0 after the final one; the -1
        // set by Reset makes 0 the first valid hit.
        if (driver.LastCheckpointIndex + 1 == currentCheckpointIndex || (driver.LastCheckpointIndex == Checkpoints.Count - 1 && currentCheckpointIndex == 0))
        {
            currentCheckpointIndex = driver.LastCheckpointIndex != Checkpoints.Count - 1 ? currentCheckpointIndex : 0;
            driver.prevTarget = driver.Target;
            driver.Target = Checkpoints[currentCheckpointIndex + 1 == Checkpoints.Count ? 0 : currentCheckpointIndex + 1].transform;
            // With 4 checkpoints, a hit on index 2 sets Target to 3 and nextTarget to 0.
            driver.nextTarget = Checkpoints[(currentCheckpointIndex + 2) % Checkpoints.Count].transform;

            if (driver.getType() == DriverType.Computer)
            {
                driver.need_path = true;
            }
            driver.LastCheckpointIndex = currentCheckpointIndex;
            driver.Score += GameSettings.Instance.checkpointScore;

            bool finished = false;
            if (currentCheckpointIndex == 0)
            {
                // The first pass over checkpoint 0 at the start makes the lap 1, so a driver
                // finishes on the pass that lifts the lap above the laps setting; with 3 laps that
                // is the fourth pass.
                driver.currentLap++;
                // RacePosition 0 means not yet placed, so each driver enters the finished list
                // once.
                if(driver.currentLap > GameSettings.Instance.laps && driver.RacePosition == 0)
                {
                    GameLogic.Instance.finished.Add(driver);
                    driver.RacePosition = RacePosition++;
                }

                if (driver == GameLogic.Instance.PlayerVehicle && driver.currentLap > GameSettings.Instance.laps)
                {
                    GameLogic.Instance.GameOver();
                    GameLogic.Instance.GUISounds.PlayEvent(GUISound.Wasted);
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Game_Over, 0.1f);
                    finished = true;
                }
                else if (driver.currentLap > GameSettings.Instance.laps)
                {
                    driver.isRacing = false;
                }

                // The finished flag keeps lap announcements from playing on the same hit that ends
                // the game.
                if (driver == GameLogic.Instance.PlayerVehicle && !finished)
                {
                    // Because the driver has not finished here, this fires when the lap reaches
                    // the laps setting, such as entering lap 3 of 3, and is skipped in one-lap
                    // races.
                    if (driver.currentLap + 1 > GameSettings.Instance.laps && GameSettings.Instance.laps != 1)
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

            if (driver == GameLogic.Instance.PlayerVehicle)
            {
                GameLogic.Instance.GUISounds.PlayEvent(GUISound.Activate);

                int nextCheckpointIndex = currentCheckpointIndex + 1 == Checkpoints.Count ? 0 : currentCheckpointIndex + 1;
                // While still racing, the hit checkpoint goes dark and the next two light;
                // checkpoint 1 stays dark when it would follow the finish line on the final lap.
                if (driver.currentLap <= GameSettings.Instance.laps)
                {
                    checkpoint.ParticlesEnabled(false);

                    Checkpoints[nextCheckpointIndex].ParticlesEnabled(true);

                    //particles on the following checkpoint
                    nextCheckpointIndex = nextCheckpointIndex + 1 == Checkpoints.Count ? 0 : nextCheckpointIndex + 1;
                    if (nextCheckpointIndex != 1)
                        Checkpoints[nextCheckpointIndex].ParticlesEnabled(true);
                    else if (driver.currentLap != GameSettings.Instance.laps)
                        Checkpoints[nextCheckpointIndex].ParticlesEnabled(true);
                }
                else if (nextCheckpointIndex == 0)
                {
                    // Once past the last lap, the hit checkpoint goes dark and only checkpoint 0
                    // is lit, and only when it is the next one.
                    checkpoint.ParticlesEnabled(false);

                    Checkpoints[nextCheckpointIndex].ParticlesEnabled(true);
                }
            }
        }
        // wrong checkpoint
        else if (driver == GameLogic.Instance.PlayerVehicle && driver.LastCheckpointIndex != currentCheckpointIndex)
        {
            // Only the player is warned, and not for re-hitting the checkpoint just passed.
            Debug.Log("Wrooong checkpoint!");
            GameLogic.Instance.Voices.PlayEvent(eVoices.Wrong_Checkpoint, 0.1f);
            StartCoroutine(GameLogic.Instance.WrongcheckpointShow());
        }
        // Refreshed after every hit, accepted or not.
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
            GameLogic.Instance.vehicles[i].Target = Checkpoints[Checkpoints.Count - 1].transform;
            // Drivers aim at checkpoint 0 with no checkpoint yet passed.
            GameLogic.Instance.vehicles[i].Target = Checkpoints[0].transform;
            GameLogic.Instance.vehicles[i].LastCheckpointIndex = -1;
        }
    }
}
