/*
 * Rubber-bands AI drivers toward the player. GatherAIs collects every vehicle except the player's.
 * Each Refresh sets every AI's level from its base level plus an offset proportional to how far it
 * trails the player. The offset uses score, or distance per lap when trackLength is non-zero.
 */
using UnityEngine;

public class CatchUp : MonoBehaviour {

    public int TargetScore;
    public float trackLength;

    private float catchupFactor = 12;

    System.Collections.Generic.List<DriverAI> AIs = new System.Collections.Generic.List<DriverAI>();

    void Awake() {
    }

    private void Start() {
        catchupFactor = GameLogic.Instance.GetCatchupFactor();
    }

    public void GatherAIs() {
        AIs.Clear();
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++) {
            if (GameLogic.Instance.vehicles[i] != GameLogic.Instance.PlayerVehicle) {
                AIs.Add(GameLogic.Instance.vehicles[i] as DriverAI);
            }
        }
    }

    public void Refresh() {
        if (AIs.Count == 0) return;
        float targetA = GameLogic.Instance.PlayerVehicle.Score;
        float targetB = TargetScore;
        if (trackLength != 0){
            targetA = GameLogic.Instance.PlayerVehicle.DistanceTraveled - 0.1f;
            targetB = GameSettings.Instance.laps;
        }

        for (int i = 0; i < AIs.Count; i++) {
            float ai_level = AIs[i].baseLevel;
            float ai_score = AIs[i].Score;
            if (trackLength != 0) {
                ai_score = AIs[i].DistanceTraveled;
            }
            // Example in distance mode: player at 2.5, AI at 2.0, factor 12 and 3 laps give (2.4 -
            // 2.0) * 12 / 3 = 1.6; an AI that leads gets a negative offset.
            float new_level = (targetA - ai_score) * catchupFactor / targetB;
            ai_level = Mathf.Clamp(new_level + AIs[i].baseLevel, 0f, 6f);
            AIs[i].SetLevel(ai_level);
        }
    }

}
