/*
 * A gate that reports racers passing through it. While racing, the collider's name is read as an
 * index into GameLogic.vehicles. checkpointHandler fires only when that driver's last recorded
 * gate is a different one, so passing the same gate twice in a row raises nothing the second time.
 * Finish lines tint their particles at Start.
 */
using UnityEngine;

public delegate void CheckpointHitHandler(CheckPoint sender, Driver hitter);

public class CheckPoint : Gate {
    public bool isFinishLine;
    public Color color;

    public event CheckpointHitHandler checkpointHandler;

    void Start() {
        if (isFinishLine) {
            for (int i = 0; i < particles.Length; i++) {
                 particles[i].startColor = color;
            }
        }
    }


    void OnTriggerEnter(Collider other) {
        if (GameLogic.Instance.GameState != GameState.Racing) return;
        Driver curDriver = GameLogic.Instance.vehicles[System.Convert.ToInt32(other.name)];
        if (transform != curDriver.lastGate){
            if (checkpointHandler != null) checkpointHandler (this, curDriver);
            curDriver.lastGate = transform;
            LastDriver = curDriver;
        } else {
            Debug.Log(LastDriver.name + " hit the gate again");
        }
        LastDriver = curDriver;
    }

    public void ParticlesEnabled(bool state) {
        for (int i = 0; i < particles.Length; i++) {
            particles[i].emissionRate = state ? 10 : 0;
        }
    }
}
