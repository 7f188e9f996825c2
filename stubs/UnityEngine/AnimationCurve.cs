// Stand-in for the Unity engine's animation curves (UnityEngine): keys with smooth tangents, Hermite evaluation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's WrapMode also has Once, Loop, PingPong and Default; only the two clamping modes
	/// exist here, and Evaluate never reads the wrap-mode fields, so times outside the keys always
	/// hold the end values.
	/// </summary>
	public enum WrapMode { Clamp = 1, ClampForever = 8 }

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();
		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
		}

		public int AddKey(float time, float value)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < time)
				i++;
			if (i < m_Keys.Count && m_Keys[i].time == time)
				return -1;
			m_Keys.Insert(i, new Keyframe { time = time, value = value });
			for (int k = Math.Max(0, i - 1); k <= Math.Min(m_Keys.Count - 1, i + 1); k++)
				SmoothTangents(k);
			return i;
		}

		void SmoothTangents(int i)
		{
			Keyframe k = m_Keys[i];
			float slope = 0f;
			if (m_Keys.Count > 1)
			{
				if (i == 0)
					slope = Slope(m_Keys[0], m_Keys[1]);
				else if (i == m_Keys.Count - 1)
					slope = Slope(m_Keys[i - 1], m_Keys[i]);
				else
					slope = 0.5f * (Slope(m_Keys[i - 1], k) + Slope(k, m_Keys[i + 1]));
			}
			k.inTangent = slope;
			k.outTangent = slope;
			m_Keys[i] = k;
		}

		static float Slope(Keyframe a, Keyframe b)
		{
			float dt = b.time - a.time;
			return dt != 0f ? (b.value - a.value) / dt : 0f;
		}

		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0)
				return 0f;
			if (time <= m_Keys[0].time)
				return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time)
				return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time)
				i++;
			Keyframe a = m_Keys[i - 1], b = m_Keys[i];
			float dt = b.time - a.time;
			float s = (time - a.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}
