/*
 * Plays one FMOD music event chosen at random from musicPool at a time, stopping and releasing the
 * previous one first. Update keeps the event's volume equal to the profile's MusicVolume every
 * frame.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;

	public string[] musicPool;

	private EventInstance music;

	void Awake()
	{
		Instance = this;
	}

	public EventInstance GetEvent(string path)
	{
		return RuntimeManager.CreateInstance(path);
	}

	public void PlayRandomMusicFromPool()
	{
		// An empty pool returns here, before Random.Range(0, 0) would be reached.
		if (musicPool.Length == 0)
			return;
		if (music.isValid())
		{
			music.stop(STOP_MODE.ALLOWFADEOUT);
			music.release();
		}
		// The integer Random.Range excludes its maximum, so the index runs from 0 to Length - 1.
		music = GetEvent(musicPool[Random.Range(0, musicPool.Length)]);
		music.setVolume(PlayerProfile.Instance.MusicVolume);
		music.start();
	}

	void Update()
	{
		if (music.isValid())
			music.setVolume(PlayerProfile.Instance.MusicVolume);
	}

	void OnDestroy()
	{
		if (music.isValid())
		{
			music.stop(STOP_MODE.ALLOWFADEOUT);
			music.release();
		}
	}
}
