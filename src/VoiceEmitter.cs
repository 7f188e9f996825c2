/*
 * Plays voice cues through FMOD Studio events taken from SoundManager and places them at the main
 * camera. PlayEvent waits lag seconds in a coroutine, fetches any of the three cue events that are
 * not yet valid, and starts the checkpoint or win cue when the value matches. It then releases the
 * previous VoiceOver instance and starts a new one whose Voice parameter picks the line. Update
 * keeps that instance at the camera each frame, and OnDestroy releases all four events.
 */
using UnityEngine;
using System.Collections;
using FMOD.Studio;
using FMOD;

public class VoiceEmitter : MonoBehaviour
{
	/// <summary>
	/// Only one VoiceOver instance is held at a time; each PlayEvent call replaces it.
	/// </summary>
	EventInstance GUIEvent;
	public EventInstance YouWin;              //["YOU WIN"]
	public EventInstance YouLose;             //["YOU LOST"]   
	public EventInstance checkPoint;          // CHECK POINT

	private void Start()
	{
		// Events already assigned to the public fields are kept; only invalid ones are fetched.
		if (!YouWin.isValid())
		{
			YouWin = SoundManager.Instance.GetEvent("event:/You_Win");
			Debug.Log("YouWinhand=" + YouWin.handle);
		}
		if (!YouLose.isValid())
		{
			YouLose = SoundManager.Instance.GetEvent("event:/You_Lost");
			Debug.Log("YouLosehand=" + YouLose.handle);
		}
		if (!checkPoint.isValid())
		{
			checkPoint = SoundManager.Instance.GetEvent("event:/CheckPoint");
			Debug.Log("hand=" + checkPoint.handle);

		}
	}
	public void PlayEvent(eVoices value, float lag = 0.1f)
	{
		StartCoroutine(Play(value, lag));
	}
	IEnumerator Play(eVoices value, float lag)
	{
		yield return new WaitForSeconds(lag);

		if (!YouWin.isValid())
		{
			YouWin = SoundManager.Instance.GetEvent("event:/You_Win");
		}
		if (!YouLose.isValid())
		{
			YouLose = SoundManager.Instance.GetEvent("event:/You_Lost");
		}
		if (!checkPoint.isValid())
		{
			checkPoint = SoundManager.Instance.GetEvent("event:/CheckPoint");
			Debug.Log("hand=" + checkPoint.handle);
		}
		if (value == eVoices.Wrong_Checkpoint)
		{
			checkPoint.setVolume(1f);
			checkPoint.start();
			FMOD.ATTRIBUTES_3D attributes1 = UnityUtil.to3DAttributes(Camera.main.gameObject);
			checkPoint.set3DAttributes(attributes1);
		}
		if (value == eVoices.You_Win)
		{
			YouWin.start();
			YouWin.setVolume(1f);
			FMOD.ATTRIBUTES_3D attributes = UnityUtil.to3DAttributes(Camera.main.gameObject);
			YouWin.set3DAttributes(attributes);
		}
		// The old instance is released before its handle is overwritten.
		if (GUIEvent.isValid()) GUIEvent.release();
		GUIEvent = SoundManager.Instance.GetEvent("event:/VoiceOver");
		if (GUIEvent.isValid())
		{
			FMOD.ATTRIBUTES_3D attributes = UnityUtil.to3DAttributes(Camera.main.gameObject);
			GUIEvent.set3DAttributes(attributes);
			ParameterInstance param;
			GUIEvent.getParameter("Voice", out param);
			// The enum value is offset by half, e.g. value 2 becomes 2.5.
			if (param.isValid()) param.setValue((int)value + 0.5f);
			// The volume comes from the player's voice setting, while the win and checkpoint cues
			// are set to 1.
			GUIEvent.setVolume(PlayerProfile.Instance.VoiceVolume);
			GUIEvent.start();
		}

	}
	void Update()
	{
		FMOD.ATTRIBUTES_3D attributes = UnityUtil.to3DAttributes(Camera.main.gameObject);
		GUIEvent.set3DAttributes(attributes);
	}

	void OnDestroy()
	{
		// Only events whose handle is still valid are released.
		foreach (EventInstance voice in new[] { GUIEvent, YouWin, YouLose, checkPoint })
			if (voice.isValid()) voice.release();
	}
}
