using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class contains additional car related stuff.
/// e.g. I use it for storing all the car's colliders for damage detection for AI drivers.
/// </summary>
public class CarUtility : MonoBehaviour {

	public List<Collider> colliders;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
