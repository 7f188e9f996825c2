using UnityEngine;

/// <summary>
/// Prefab to link car info to a prefab of car.
/// This will be used for placing cars into games, in menus, and for generating AI data.
/// </summary>
public class CarData : MonoBehaviour {
	public enum CarID {
		None,
		Beetle,
		CustomPickup
	}
	public GameObject carPrefab;
	public string carScene;
	public string carName;
	public CarID ID;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
