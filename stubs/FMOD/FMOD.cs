// Stand-in for the FMOD Studio API and its Unity integration (FMOD, FMOD.Studio, FMODUnity): event instances keep their path, parameters, volume, 3D attributes and play state; each started event and each playing event stopped is logged to the debug output; no sound.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FMOD
{
	public enum RESULT
	{
		OK,
		ERR_INVALID_HANDLE
	}

	public struct VECTOR
	{
		public float x;
		public float y;
		public float z;
	}

	public struct ATTRIBUTES_3D
	{
		public VECTOR position;
		public VECTOR velocity;
		public VECTOR forward;
		public VECTOR up;
	}
}

namespace FMOD.Studio
{
	public enum PLAYBACK_STATE
	{
		PLAYING,
		STOPPED = 2
	}

	public enum STOP_MODE
	{
		ALLOWFADEOUT,
		IMMEDIATE
	}

	static class Handles
	{
		static long next;
		static readonly Dictionary<IntPtr, object> table = new Dictionary<IntPtr, object>();

		public static IntPtr Add(object target)
		{
			IntPtr handle = new IntPtr(++next);
			table[handle] = target;
			return handle;
		}

		public static T Get<T>(IntPtr handle) where T : class
		{
			return table.TryGetValue(handle, out object target) ? target as T : null;
		}

		public static void Remove(IntPtr handle)
		{
			table.Remove(handle);
		}
	}

	class EventState
	{
		public string path;
		public float volume = 1f;
		public ATTRIBUTES_3D attributes;
		public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
		public readonly Dictionary<string, IntPtr> parameters = new Dictionary<string, IntPtr>();
	}

	class ParameterState
	{
		public float value;
	}

	public struct ParameterInstance
	{
		public IntPtr handle;

		public bool isValid()
		{
			return Handles.Get<ParameterState>(handle) != null;
		}

		public RESULT setValue(float value)
		{
			ParameterState p = Handles.Get<ParameterState>(handle);
			if (p == null)
				return RESULT.ERR_INVALID_HANDLE;
			p.value = value;
			return RESULT.OK;
		}
	}

	public struct EventInstance
	{
		public IntPtr handle;

		internal EventInstance(string path)
		{
			EventState e = new EventState { path = path };
			handle = Handles.Add(e);
		}

		EventState State
		{
			get { return Handles.Get<EventState>(handle); }
		}

		public bool isValid()
		{
			return State != null;
		}

		public RESULT start()
		{
			EventState e = State;
			if (e == null)
				return RESULT.ERR_INVALID_HANDLE;
			e.state = PLAYBACK_STATE.PLAYING;
			Debug.Log("fmod: start " + e.path + string.Concat(e.parameters.Select(p => " " + p.Key + "=" + Handles.Get<ParameterState>(p.Value).value.ToString(System.Globalization.CultureInfo.InvariantCulture))));
			return RESULT.OK;
		}

		/// <summary>
		/// The mode is ignored here: the state becomes STOPPED at once, whereas FMOD with
		/// ALLOWFADEOUT lets the event fade out through a stopping state first.
		/// </summary>
		public RESULT stop(STOP_MODE mode)
		{
			EventState e = State;
			if (e == null)
				return RESULT.ERR_INVALID_HANDLE;
			if (e.state == PLAYBACK_STATE.PLAYING)
				Debug.Log("fmod: stop " + e.path);
			e.state = PLAYBACK_STATE.STOPPED;
			return RESULT.OK;
		}

		/// <summary>
		/// Here the handle is freed at once, even while the event plays; FMOD waits until a playing
		/// instance has stopped before it releases it.
		/// </summary>
		public RESULT release()
		{
			EventState e = State;
			if (e == null)
				return RESULT.ERR_INVALID_HANDLE;
			foreach (IntPtr p in e.parameters.Values)
				Handles.Remove(p);
			Handles.Remove(handle);
			return RESULT.OK;
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			EventState e = State;
			state = e != null ? e.state : PLAYBACK_STATE.STOPPED;
			return e != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}

		public RESULT setVolume(float volume)
		{
			EventState e = State;
			if (e == null)
				return RESULT.ERR_INVALID_HANDLE;
			e.volume = volume;
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
		{
			EventState e = State;
			if (e == null)
				return RESULT.ERR_INVALID_HANDLE;
			e.attributes = attributes;
			return RESULT.OK;
		}

		/// <summary>
		/// Here any name gets a new parameter with value 0; FMOD fails for a name that the event
		/// does not define.
		/// </summary>
		public RESULT getParameter(string name, out ParameterInstance instance)
		{
			instance = default(ParameterInstance);
			EventState e = State;
			if (e == null)
				return RESULT.ERR_INVALID_HANDLE;
			if (!e.parameters.TryGetValue(name, out IntPtr p))
				e.parameters[name] = p = Handles.Add(new ParameterState());
			instance.handle = p;
			return RESULT.OK;
		}
	}

	public static class UnityUtil
	{
		static VECTOR toFMODVector(Vector3 v)
		{
			return new VECTOR { x = v.x, y = v.y, z = v.z };
		}

		public static ATTRIBUTES_3D to3DAttributes(GameObject go, Rigidbody rigidbody = null)
		{
			Transform t = go.transform;
			return new ATTRIBUTES_3D
			{
				position = toFMODVector(t.position),
				velocity = toFMODVector(rigidbody != null ? rigidbody.velocity : Vector3.zero),
				forward = toFMODVector(t.forward),
				up = toFMODVector(t.up)
			};
		}
	}
}

namespace FMODUnity
{
	public class EventNotFoundException : Exception
	{
		public EventNotFoundException(string path) : base("FMOD Studio event not found '" + path + "'")
		{
		}
	}

	/// <summary>The listener component: 3D sounds are heard from its object.</summary>
	public class StudioListener : UnityEngine.MonoBehaviour
	{
	}

	public static class RuntimeManager
	{
		/// <summary>
		/// Here any path that starts with event:/ is accepted without looking in any bank;
		/// FMODUnity throws for an event that is not in a loaded bank.
		/// </summary>
		public static FMOD.Studio.EventInstance CreateInstance(string path)
		{
			if (string.IsNullOrEmpty(path) || !path.StartsWith("event:/"))
				throw new EventNotFoundException(path);
			return new FMOD.Studio.EventInstance(path);
		}
	}
}
