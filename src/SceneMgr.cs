/*
 * Each Awake overwrites the static instance, so the SceneMgr that awoke last is the one reached
 * through it.
 */
using UnityEngine;

public class SceneMgr : MonoBehaviour
{
	public static SceneMgr instance;

	public GameObject prefab;

	public GameObject particObj;

	private void Awake()
	{
		instance = this;
	}
}
