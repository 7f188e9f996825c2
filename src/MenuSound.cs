/*
 * Component holding a private FMOD Studio event instance and a PlayEvent method that takes a
 * float.
 */
using UnityEngine;
using FMOD.Studio;
using FMOD;
using FMODUnity;

public class MenuSound : MonoBehaviour
{
	private FMOD.Studio.EventInstance GUIEvent;
	public void PlayEvent(float value)
	{
	}
	private void Update()
	{
	}
}
