/*
 * Holds another vehicle's transform with side, forward and relative-velocity values;
 * OpponentComparer sorts opponents by fwd, smallest first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Opponent
{
	public Transform vehicle;
	public float side;
	public float fwd;
	public Vector3 rel_vel;

	public Opponent(Transform vehicle)
	{
		this.vehicle = vehicle;
	}
}

public class OpponentComparer : IComparer<Opponent>
{
	public int Compare(Opponent a, Opponent b)
	{
		return a.fwd.CompareTo(b.fwd);
	}
}
