/*
 * Holds a reference to a reward Text, and its enable and disable handlers do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardDoubler : MonoBehaviour {
	
	public Text txtReward;

	void OnEnable()
	{
	}
	
	void OnDisable()
	{

	}
}
