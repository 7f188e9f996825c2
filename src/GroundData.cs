/*
 * Holds the assets for one ground surface: per-wheel velocity and spring objects, a rut material,
 * wheel sounds and a dirt factor.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class GroundData : MonoBehaviour
{
    public UnityEngine.Object WheelVeloFL;
    public UnityEngine.Object WheelVeloFR;
    public UnityEngine.Object WheelVeloRL;
    public UnityEngine.Object WheelVeloRR;
    public UnityEngine.Object SpringFL;
    public UnityEngine.Object SpringFR;
    public UnityEngine.Object SpringRL;
    public UnityEngine.Object SpringRR;
    public Material Rut;
    public AudioClip WheelSound;
    public AudioClip WheelBreakSound;
    public float DirtFactor;

    private void Awake()
    {
        // Values outside -1 to 1 are clamped on load, so 1.5 becomes 1 and -3 becomes -1.
        DirtFactor = Mathf.Clamp(DirtFactor, -1f, 1f);
    }
}
