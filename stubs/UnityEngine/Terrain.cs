// Stand-in for the Unity engine's terrain (UnityEngine): a heightfield with bilinear heights and normals, and its collider; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// TerrainData keeps a square grid of heights in 0..1, scaled by size, and its Sample method
	/// interpolates height and normal bilinearly. Terrain and TerrainCollider both read that grid.
	/// The collider marches a ray or swept sphere across it in half-cell steps. At the first step
	/// that crosses below the surface, it bisects 24 times.
	/// </summary>
	public sealed class TerrainData : Object
	{
		int m_Resolution = 33;
		Vector3 m_Scale = Vector3.one;
		float[,] m_Heights = new float[33, 33];

		public int heightmapResolution
		{
			get { return m_Resolution; }
			set
			{
				m_Resolution = Mathf.Clamp(Mathf.ClosestPowerOfTwo(Mathf.Max(1, value - 1)), 32, 4096) + 1;
				m_Heights = new float[m_Resolution, m_Resolution];
			}
		}

		public Vector3 size
		{
			get { return new Vector3(m_Scale.x * (m_Resolution - 1), m_Scale.y, m_Scale.z * (m_Resolution - 1)); }
			set { m_Scale = new Vector3(value.x / (m_Resolution - 1), value.y, value.z / (m_Resolution - 1)); }
		}

		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			float[,] h = new float[height, width];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					h[y, x] = m_Heights[yBase + y, xBase + x];
			return h;
		}

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			for (int y = 0; y < heights.GetLength(0); y++)
				for (int x = 0; x < heights.GetLength(1); x++)
					m_Heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
		}

		public float GetHeight(int x, int y)
		{
			return m_Heights[Mathf.Clamp(y, 0, m_Resolution - 1), Mathf.Clamp(x, 0, m_Resolution - 1)] * m_Scale.y;
		}

		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			Sample(x, y, out Vector3 normal);
			return normal;
		}

		internal float Sample(float u, float v, out Vector3 normal)
		{
			int n = m_Resolution - 1;
			float fx = Mathf.Clamp01(u) * n, fy = Mathf.Clamp01(v) * n;
			int i = Mathf.Min((int)fx, n - 1), j = Mathf.Min((int)fy, n - 1);
			float a = fx - i, b = fy - j;
			float h00 = m_Heights[j, i], h10 = m_Heights[j, i + 1], h01 = m_Heights[j + 1, i], h11 = m_Heights[j + 1, i + 1];
			float dha = (h10 - h00) * (1f - b) + (h11 - h01) * b;
			float dhb = (h01 - h00) * (1f - a) + (h11 - h10) * a;
			normal = new Vector3(-dha * m_Scale.y / m_Scale.x, 1f, -dhb * m_Scale.y / m_Scale.z).normalized;
			return (h00 * (1f - a) * (1f - b) + h10 * a * (1f - b) + h01 * (1f - a) * b + h11 * a * b) * m_Scale.y;
		}

		internal float CellSize()
		{
			return Mathf.Min(m_Scale.x, m_Scale.z);
		}
	}

	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; }

		public static GameObject CreateTerrainGameObject(TerrainData assignTerrain)
		{
			GameObject go = new GameObject("Terrain", typeof(Terrain), typeof(TerrainCollider));
			go.GetComponent<Terrain>().terrainData = assignTerrain;
			go.GetComponent<TerrainCollider>().terrainData = assignTerrain;
			return go;
		}

		public Vector3 GetPosition()
		{
			return transform.position;
		}

		public float SampleHeight(Vector3 worldPosition)
		{
			if (terrainData == null)
				return 0f;
			Vector3 p = worldPosition - GetPosition(), s = terrainData.size;
			return terrainData.Sample(p.x / s.x, p.z / s.z, out _);
		}
	}

	public class TerrainCollider : Collider
	{
		public TerrainData terrainData { get; set; }

		float Above(Vector3 p, float radius, out Vector3 normal)
		{
			Vector3 o = transform.position, s = terrainData.size;
			return p.y - o.y - radius - terrainData.Sample((p.x - o.x) / s.x, (p.z - o.z) / s.z, out normal);
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float maxDistance, float radius, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			if (terrainData == null)
				return false;
			Bounds b = WorldBounds();
			b.Expand(new Vector3(0f, 2f * radius + 0.02f, 0f));
			if (!b.IntersectRay(new Ray(origin, direction), out float t0))
				return false;
			float t1 = maxDistance;
			for (int i = 0; i < 3; i++)
				if (Mathf.Abs(direction[i]) > 1e-12f)
					t1 = Mathf.Min(t1, Mathf.Max((b.min[i] - origin[i]) / direction[i], (b.max[i] - origin[i]) / direction[i]));
			if (t0 > t1)
				return false;
			float flat = new Vector2(direction.x, direction.z).magnitude;
			float step = Mathf.Max(flat > 1e-6f ? 0.5f * terrainData.CellSize() / flat : t1 - t0, (t1 - t0) / 100000f);
			float lo = t0, fLo = Above(origin + direction * lo, radius, out normal);
			while (lo < t1)
			{
				float hi = Mathf.Min(lo + step, t1), fHi = Above(origin + direction * hi, radius, out normal);
				if (fLo >= 0f && fHi < 0f)
				{
					for (int k = 0; k < 24; k++)
					{
						float mid = 0.5f * (lo + hi), fMid = Above(origin + direction * mid, radius, out normal);
						if (fMid >= 0f)
						{
							lo = mid;
							fLo = fMid;
						}
						else
						{
							hi = mid;
							fHi = fMid;
						}
					}
					distance = lo + (hi - lo) * fLo / (fLo - fHi);
					Above(origin + direction * distance, radius, out normal);
					return true;
				}
				lo = hi;
				fLo = fHi;
			}
			return false;
		}

		internal override Bounds WorldBounds()
		{
			Vector3 s = terrainData != null ? terrainData.size : Vector3.zero;
			return new Bounds(transform.position + s * 0.5f, s);
		}

		internal bool Overlaps(Collider other)
		{
			if (terrainData == null)
				return false;
			if (other is SphereCollider sphere)
				return Above(sphere.WorldCenter(), sphere.WorldRadius(), out _) <= 0f;
			if (other is BoxCollider box)
			{
				Vector3 c = box.WorldCenter(), e = box.HalfExtents();
				Quaternion q = box.transform.rotation;
				for (int i = 0; i < 8; i++)
					if (Above(c + q * new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z), 0f, out _) <= 0f)
						return true;
				return Above(c, 0f, out _) <= 0f;
			}
			return Above(other.transform.position, 0f, out _) <= 0f;
		}
	}
}
