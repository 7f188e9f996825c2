/*
 * Race gate trigger. On entry during racing, it parses the collider's name as an index into
 * GameLogic.vehicles and raises gateHandler for that Driver, skipping a repeat entry by the same
 * driver except in Jam mode. pushToGround snaps the gate and its particle systems to the terrain
 * height.
 */
using System;
using UnityEngine;

public class Gate : MonoBehaviour
{
    public ParticleSystem[] particles;
    private float radius;

    public Driver LastDriver;

    public event GateHitHandler gateHandler;

    public void pushToGround()
    {
        transform.position = new Vector3(transform.position.x, GameLogic.Instance.TerrainManager.GetHeight(transform.position.x, transform.position.z), transform.position.z);
        for (int i = 0; i < particles.Length; i++)
        {
            Vector3 pos = particles[i].transform.position;
            particles[i].transform.position = new Vector3(pos.x, GameLogic.Instance.TerrainManager.GetHeight(pos.x, pos.z), pos.z);
        }
    }

	void OnTriggerEnter(Collider other)
	{
        if (GameLogic.Instance.GameState != GameState.Racing)
        {
            return;
        }
        // Entering colliders have to be named with their vehicle index, such as "2"; any other
        // name makes Convert.ToInt32 throw.
        Driver driver = GameLogic.Instance.vehicles[Convert.ToInt32(other.name)];
        if (LastDriver != driver || GameLogic.Instance.GameMode == GameMode.Jam)
        {
            if (gateHandler != null)
            {
                gateHandler(this, driver);
            }
        }
        LastDriver = driver;
	}
}
