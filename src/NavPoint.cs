/*
 * A point with the unit direction toward the next point; equal points give a zero tangent.
 */
using UnityEngine;

public class NavPoint
{
	public Vector3 position;
	public Vector3 tangent;

	public NavPoint(ref Vector3 point, ref Vector3 next)
	{
		position = point;
		tangent = (next - point).normalized;
	}
}
