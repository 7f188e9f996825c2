/*
 * Runs a point-to-point race over an ordered list of checkpoints. Start hooks every checkpoint's
 * trigger event to OnVehicleHitCheckPointTrigger. It also sums the straight-line distances between
 * consecutive checkpoints into a track length and hands that, plus a target score, to an added
 * CatchUp component. A hit is accepted only if it is the driver's next checkpoint in order;
 * accepted hits advance the driver's targets, add score and, once the score reaches the checkpoint
 * count, record a finishing place. Update republishes every vehicle's distance traveled as the
 * race positions, and a Starting state change resets drivers, particles and CatchUp.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GameModeABRace : MonoBehaviour
{
    private CatchUp catchUp;

    public List<CheckPoint> Checkpoints = new List<CheckPoint>();

    /// <summary>
    /// Next finishing place to hand out, incremented after each finisher so the first one gets 1.
    /// </summary>
    private int RacePositions = 1;

    /// <summary>
    /// Reused each frame to hold vehicle and distance pairs; this same list instance is assigned to
    /// GameLogic.Instance.Positions.
    /// </summary>
    List<KeyValuePair<Driver, float>> kvp = new List<KeyValuePair<Driver, float>>();

    void Start()
    {
        float trackLength = 0F; ;
        for (int i = 0; i < Checkpoints.Count; i++)
        {
            Checkpoints[i].pushToGround();
            Checkpoints[i].ParticlesEnabled(false);
            // Only the first two checkpoints start with particles on, marking the current and
            // following targets.
            if (i == 0) Checkpoints[i].ParticlesEnabled(true);
            if (i == 1) Checkpoints[i].ParticlesEnabled(true);
            Checkpoints[i].checkpointHandler += OnVehicleHitCheckPointTrigger;
            if (i != 0)
            {
                // Track length is the sum of segment lengths, so checkpoints at x=0, 30 and 70
                // give 30 + 40 = 70.
                trackLength += Vector3.Distance(Checkpoints[i].transform.position, Checkpoints[i - 1].transform.position);
            }
        }
        SetDriversTargetToFirstCheckpoint();
        catchUp = gameObject.AddComponent<CatchUp>();
        // TargetScore uses the laps setting as it stands when Start runs.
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
        }
        RacePositions = 1;
        SetDriversTargetToFirstCheckpoint();
        // Reset forces the laps setting back to 1.
        GameSettings.Instance.laps = 1;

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

        // A hit counts only when it is the checkpoint right after the driver's last one, or
        // checkpoint 0 after the final one; with LastCheckpointIndex reset to -1, the first valid
        // hit is checkpoint 0.
        if (driver.LastCheckpointIndex + 1 == currentCheckpointIndex || (driver.LastCheckpointIndex == Checkpoints.Count - 1 && currentCheckpointIndex == 0))
        {
            if (currentCheckpointIndex == 0)
            {
                driver.currentLap++;
            }

            currentCheckpointIndex = driver.LastCheckpointIndex != Checkpoints.Count - 1 ? currentCheckpointIndex : 0;
            driver.prevTarget = driver.Target;
            // Target wraps to 0 after the last checkpoint and nextTarget looks two ahead, so with
            // 4 checkpoints a hit on index 3 gives Target 0 and nextTarget 1.
            driver.Target = Checkpoints[currentCheckpointIndex + 1 == Checkpoints.Count ? 0 : currentCheckpointIndex + 1].transform;
            driver.nextTarget = Checkpoints[(currentCheckpointIndex + 2) % Checkpoints.Count].transform;

            if (driver.getType() == DriverType.Computer)
            {
                driver.need_path = true;
            }
            driver.LastCheckpointIndex = currentCheckpointIndex;
            driver.Score += GameSettings.Instance.checkpointScore;

            // Finishing is detected by Score equal to the checkpoint count, and the RacePosition 0
            // test places each driver only once.
            if (driver.Score == Checkpoints.Count && driver.RacePosition == 0)
            {
                GameLogic.Instance.finished.Add(driver);
                driver.RacePosition = RacePositions++;
            }

            // We've completed the game!!
            if (driver == GameLogic.Instance.PlayerVehicle && driver.Score == Checkpoints.Count)
            {
                GameLogic.Instance.GameOver();
                GameLogic.Instance.GUISounds.PlayEvent(GUISound.Wasted);
                GameLogic.Instance.Voices.PlayEvent(eVoices.Game_Over, 0.1f);
            }
            // the driver completed the race
            else if (driver.Score == Checkpoints.Count)
            {
                driver.isRacing = false;
            }

            if (driver == GameLogic.Instance.PlayerVehicle)
            {
                GameLogic.Instance.GUISounds.PlayEvent(GUISound.Activate);
                //Particles on next next checkpoint
                if (currentCheckpointIndex + 1 != Checkpoints.Count)
                {
                    // Particles move forward only when the hit was not the last checkpoint: the
                    // hit one goes dark, the next lights, and the one after lights unless it wraps
                    // to 0, so with 4 checkpoints a hit on 2 lights only 3.
                    checkpoint.ParticlesEnabled(false);
                    int nextCheckpointIndex = currentCheckpointIndex + 1 == Checkpoints.Count ? 0 : currentCheckpointIndex + 1;
                    Checkpoints[nextCheckpointIndex].ParticlesEnabled(true);
                    //particles on the following checkpoint
                    nextCheckpointIndex = nextCheckpointIndex + 1 == Checkpoints.Count ? 0 : nextCheckpointIndex + 1;
                    if (nextCheckpointIndex != 0)
                        Checkpoints[nextCheckpointIndex].ParticlesEnabled(true);
                }
            }
        }
        // wrong checkpoint
        else if (driver == GameLogic.Instance.PlayerVehicle && driver.LastCheckpointIndex != currentCheckpointIndex)
        {
            // Re-hitting the checkpoint just passed is silent; only the player is warned about an
            // out-of-order hit.
            Debug.Log("Wrooong checkpoint!");
            GameLogic.Instance.Voices.PlayEvent(eVoices.Wrong_Checkpoint, 0.1f);
            StartCoroutine(GameLogic.Instance.WrongcheckpointShow());
        }
        // CatchUp is refreshed after every hit, accepted or not.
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
            // Drivers aim at checkpoint 0, and LastCheckpointIndex -1 makes that the only hit
            // accepted next.
            GameLogic.Instance.vehicles[i].Target = Checkpoints[0].transform;
            GameLogic.Instance.vehicles[i].LastCheckpointIndex = -1;
        }
    }
}
