// Stand-in for the Curvy spline package (CurvySpline): a Catmull-Rom spline in world space through the child transforms of its GameObject, in order.
using UnityEngine;

public class CurvySpline : MonoBehaviour
{
	/// <summary>
	/// The cache density is fixed here at ten cached points per segment, while the Curvy package
	/// lets the spline's cache density be set.
	/// </summary>
	const int CacheDensity = 10;

	public bool Closed;

	Vector3[] controlPoints = new Vector3[0];
	Vector3[] cache;
	float length;

	public float Length
	{
		get
		{
			Refresh();
			return length;
		}
	}

	int Segments
	{
		get { return controlPoints.Length < 2 ? 0 : Closed ? controlPoints.Length : controlPoints.Length - 1; }
	}

	void Refresh()
	{
		int n = transform.childCount;
		bool same = cache != null && n == controlPoints.Length;
		for (int i = 0; same && i < n; i++)
			same = transform.GetChild(i).position == controlPoints[i];
		if (same)
			return;
		controlPoints = new Vector3[n];
		for (int i = 0; i < n; i++)
			controlPoints[i] = transform.GetChild(i).position;
		int steps = Segments * CacheDensity;
		cache = new Vector3[steps + 1];
		length = 0f;
		for (int k = 0; k <= steps; k++)
		{
			cache[k] = steps == 0 ? Point(0f) : Point((float)k / steps);
			if (k > 0)
				length += Vector3.Distance(cache[k - 1], cache[k]);
		}
	}

	Vector3 ControlPoint(int i)
	{
		int n = controlPoints.Length;
		return Closed ? controlPoints[(i % n + n) % n] : controlPoints[Mathf.Clamp(i, 0, n - 1)];
	}

	void Segment(float tf, out int index, out float t)
	{
		float f = Mathf.Clamp01(tf) * Segments;
		index = Mathf.Min((int)f, Segments - 1);
		t = f - index;
	}

	Vector3 Point(float tf)
	{
		if (Segments == 0)
			return controlPoints.Length > 0 ? controlPoints[0] : transform.position;
		Segment(tf, out int i, out float t);
		Vector3 p0 = ControlPoint(i - 1), p1 = ControlPoint(i), p2 = ControlPoint(i + 1), p3 = ControlPoint(i + 2);
		// Interpolation here is always Catmull-Rom through plain child positions, while the Curvy
		// package also offers other interpolation types and takes its control points from
		// CurvySplineSegment children.
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
	}

	public Vector3 InterpolateFast(float tf)
	{
		Refresh();
		if (cache.Length == 1)
			return cache[0];
		float f = Mathf.Clamp01(tf) * (cache.Length - 1);
		int k = Mathf.Min((int)f, cache.Length - 2);
		return Vector3.Lerp(cache[k], cache[k + 1], f - k);
	}

	public Vector3 GetTangentFast(float tf)
	{
		Refresh();
		if (Segments == 0)
			return Vector3.zero;
		Segment(tf, out int i, out float t);
		Vector3 p0 = ControlPoint(i - 1), p1 = ControlPoint(i), p2 = ControlPoint(i + 1), p3 = ControlPoint(i + 2);
		Vector3 d = 0.5f * ((p2 - p0) + 2f * (2f * p0 - 5f * p1 + 4f * p2 - p3) * t + 3f * (3f * p1 - p0 - 3f * p2 + p3) * (t * t));
		return d.normalized;
	}

	public float GetNearestPointTF(Vector3 p)
	{
		Refresh();
		if (cache.Length < 2)
			return 0f;
		float best = float.MaxValue;
		float bestTF = 0f;
		for (int k = 0; k < cache.Length - 1; k++)
		{
			Vector3 a = cache[k];
			Vector3 ab = cache[k + 1] - a;
			float sq = ab.sqrMagnitude;
			float t = sq > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / sq) : 0f;
			float d = (a + ab * t - p).sqrMagnitude;
			if (d < best)
			{
				best = d;
				bestTF = (k + t) / (cache.Length - 1);
			}
		}
		return bestTF;
	}
}
