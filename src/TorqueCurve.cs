/*
 * Holds a torque-by-RPM table and wheel tuning values as plain data, without methods.
 */
using UnityEngine;

[System.Serializable]
public class TorqueRPMPair
{
	public float RPM;
	public float Torque;
}

public class TorqueCurve : MonoBehaviour
{
	public TorqueRPMPair[] torques;
	public float springForceMultiplier = 1f;
	public float damping = 5000f;
	public float wheelInertia = 2.2f;
	public float LongitudinalStiffness = 1f;
	public float LateralStiffness = 1f;
}
