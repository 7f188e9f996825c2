/*
 * Serializable UnityEvent with three float arguments, so its listeners can be assigned in the
 * Inspector.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class HSVChangedEvent : UnityEvent<float, float, float>
{
}
