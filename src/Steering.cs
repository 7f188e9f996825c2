using UnityEngine;

public class Steering : MonoBehaviour
{
	float angle;

	public float GetAngle()
	{
		return angle;
	}
}
