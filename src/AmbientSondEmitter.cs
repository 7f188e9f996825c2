/*
 * Plays one FMOD event for as long as this component exists. The event is fetched from
 * SoundManager and started in Start, and it is stopped and released in OnDestroy. Each frame,
 * Update fades a volume value toward the profile's SFX volume. UpdateSounds then pushes that
 * volume, the parameter value and a 3D position to the event.
 */
using UnityEngine;
using System;
using FMOD.Studio;
using FMOD;

public class AmbientSondEmitter : MonoBehaviour {

    public bool Static = false;

    public string FMOD_event = string.Empty,
        FMOD_event_parameter = string.Empty;
    public float FMOD_event_parameter_value = 1;

    public FMOD.Studio.EventInstance AmbientEvent;

    FMOD.Studio.ParameterInstance eventParameter;

    float volume = 1f;

	void Start () {
        volume = PlayerProfile.Instance.SFXVolume;

        InitSounds();
    }
	
	void Update () {
        // The volume rises by half of deltaTime while the game is running and falls by half of
        // unscaledDeltaTime when paused or ended. It is clamped to 0..SFXVolume, so at 0.016 s per
        // frame it moves by 0.008 per frame.
        volume = Mathf.Clamp(volume + (GameLogic.Instance.GameState != GameState.Paused && GameLogic.Instance.GameState != GameState.Ended ? Time.deltaTime : -Time.unscaledDeltaTime) / 2, 0, PlayerProfile.Instance.SFXVolume);

        UpdateSounds();
	}

    void OnDestroy() {
        DestroySounds();
    }

    void InitSounds() {
        // Both names must be set; if either is empty, no event is created and UpdateSounds does
        // nothing.
        if (FMOD_event != String.Empty && FMOD_event_parameter != String.Empty) {
            if (!AmbientEvent.isValid()) {
                AmbientEvent = SoundManager.Instance.GetEvent(FMOD_event);
                }

            AmbientEvent = SoundManager.Instance.GetEvent(FMOD_event);

            if (AmbientEvent.isValid()) {
                AmbientEvent.start();

                if (FMOD_event_parameter != String.Empty)
                    AmbientEvent.getParameter(FMOD_event_parameter, out eventParameter);
            }
        }
    }

    void DestroySounds() {
        if (AmbientEvent.isValid()) {
            AmbientEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            AmbientEvent.release();
        }
    }

    void UpdateSounds() {
        if (AmbientEvent.isValid()) {
            if (eventParameter.isValid())
                eventParameter.setValue(FMOD_event_parameter_value);

            // A non-static emitter is placed on the main camera, so it is heard at the listener.
            var _3dAttributes = FMOD.Studio.UnityUtil.to3DAttributes(!Static ? Camera.main.gameObject : gameObject);
            AmbientEvent.set3DAttributes(_3dAttributes);

            AmbientEvent.setVolume(volume);
        }
    }

}
