// Stand-in for the Unity engine's animation (UnityEngine): an Animator keeps its current state, which plays over game time from when it was entered; legacy Animation keeps its states; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime;
		public float length;
	}

	public class Animator : Behaviour
	{
		/// <summary>
		/// Each state here lasts a fixed second rather than the clip's own length as in Unity,
		/// layer arguments are ignored, and SetTrigger enters a state of the trigger's name at once
		/// instead of setting a controller parameter.
		/// </summary>
		const float StateLength = 1f;
		string state;
		float stateStart;
		int owner;

		void Enter(string stateName, float normalizedTime)
		{
			owner = GetInstanceID();
			state = stateName;
			stateStart = Time.time - normalizedTime * StateLength;
		}

		public void SetTrigger(string name)
		{
			Enter(name, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Enter(stateName, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (owner != GetInstanceID())
				Enter("Entry", 0f);
			return new AnimatorStateInfo { name = state, length = StateLength, normalizedTime = (Time.time - stateStart) / StateLength };
		}
	}

	public class AnimationClip : Object
	{
	}

	public class AnimationState
	{
		public float time;
		public bool enabled;
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states;
		int owner;
		public AnimationClip clip = new AnimationClip { name = "Take 001" };
		/// <summary>The enabled states' times as last sampled (the pose).</summary>
		public readonly Dictionary<string, float> sampled = new Dictionary<string, float>();

		public void Sample()
		{
			sampled.Clear();
			if (states != null)
				foreach (KeyValuePair<string, AnimationState> s in states)
					if (s.Value.enabled)
						sampled[s.Key] = s.Value.time;
		}

		public AnimationState this[string name]
		{
			get
			{
				if (owner != GetInstanceID())
				{
					owner = GetInstanceID();
					Dictionary<string, AnimationState> copied = new Dictionary<string, AnimationState>();
					if (states != null)
						foreach (KeyValuePair<string, AnimationState> s in states)
							copied[s.Key] = new AnimationState { time = s.Value.time };
					states = copied;
				}
				if (!states.TryGetValue(name, out AnimationState state))
					states[name] = state = new AnimationState();
				return state;
			}
		}
	}
}
