// Stand-in for the Unity engine's physics (UnityEngine): rigid bodies integrated each fixed step, ray and sphere casts against boxes, spheres and terrain, trigger messages; no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public struct LayerMask
	{
		// Layers 8-31 take the names the game asks for, in order of first use, as the project's layer list.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
		int m_Mask;

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			return new LayerMask { m_Mask = intVal };
		}

		/// <summary>
		/// Unity gives -1 for any name missing from the project's layer list; here a new name takes
		/// the next free layer from 8 up, and -1 comes only once all of them are used.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			int i = Array.IndexOf(names, layerName);
			if (i >= 0)
				return i;
			for (i = 8; i < names.Length; i++)
				if (names[i] == "")
				{
					names[i] = layerName;
					return i;
				}
			return -1;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	/// <summary>
	/// This stub never builds a Collision or sends OnCollision messages, whereas Unity reports
	/// solid contacts this way.
	/// </summary>
	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; internal set; }
		public Vector3 impactForceSum { get; internal set; }
	}

	/// <summary>
	/// Empty here, while Unity's WheelFrictionCurve carries the curve's slip and value fields.
	/// </summary>
	public struct WheelFrictionCurve
	{
	}

	public class Collider : Component
	{
		internal static readonly List<Collider> all = new List<Collider>();
		bool m_Enabled = true;
		public bool isTrigger;

		public Collider()
		{
			all.Add(this);
			Physics.Hook();
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				m_Enabled = value;
				if (!value)
					Physics.Forget(this);
			}
		}

		internal bool active
		{
			get { return m_Enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; }
		}

		internal Rigidbody body
		{
			get { return gameObject.GetComponentInParent<Rigidbody>(); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return active && Physics.Cast(this, ray.origin, ray.direction, maxDistance, 0f, ref hitInfo);
		}

		internal virtual bool Cast(Vector3 origin, Vector3 direction, float maxDistance, float radius, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		internal virtual float Volume()
		{
			return 0f;
		}

		internal virtual Vector3 UnitInertia()
		{
			return Vector3.zero;
		}

		internal virtual Vector3 WorldCenter()
		{
			return transform.position;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal Vector3 HalfExtents()
		{
			Vector3 s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
			return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
		}

		internal override Vector3 WorldCenter()
		{
			return transform.TransformPoint(center);
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float maxDistance, float radius, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			// Growing the box by the radius on every axis treats a sphere sweep as hitting a box
			// with square edges and corners, so hits near edges and corners are reported that a
			// Unity sphere cast would miss.
			Vector3 o = inv * (origin - WorldCenter()), d = inv * direction, e = HalfExtents() + Vector3.one * radius;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < -e[i] || o[i] > e[i])
						return false;
					continue;
				}
				float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
				if (t1 > t2)
					(t1, t2) = (t2, t1);
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
				}
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax)
					return false;
			}
			if (axis < 0 || tmin < 0f || tmin > maxDistance)
				return false;
			Vector3 n = Vector3.zero;
			n[axis] = -Mathf.Sign(d[axis]);
			distance = tmin;
			normal = transform.rotation * n;
			return true;
		}

		internal override Bounds WorldBounds()
		{
			Quaternion q = transform.rotation;
			Vector3 e = HalfExtents(), ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
			Vector3 w = new Vector3(
				Mathf.Abs(ax.x) * e.x + Mathf.Abs(ay.x) * e.y + Mathf.Abs(az.x) * e.z,
				Mathf.Abs(ax.y) * e.x + Mathf.Abs(ay.y) * e.y + Mathf.Abs(az.y) * e.z,
				Mathf.Abs(ax.z) * e.x + Mathf.Abs(ay.z) * e.y + Mathf.Abs(az.z) * e.z);
			return new Bounds(WorldCenter(), w * 2f);
		}

		internal override float Volume()
		{
			Vector3 e = HalfExtents();
			return 8f * e.x * e.y * e.z;
		}

		internal override Vector3 UnitInertia()
		{
			Vector3 s = HalfExtents() * 2f;
			return new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) / 12f;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal float WorldRadius()
		{
			Vector3 s = transform.lossyScale;
			return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
		}

		internal override Vector3 WorldCenter()
		{
			return transform.TransformPoint(center);
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float maxDistance, float radius, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c = WorldCenter(), m = origin - c;
			float r = WorldRadius() + radius;
			float b = Vector3.Dot(m, direction), cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0f || b > 0f)
				return false;
			float disc = b * b - cc;
			if (disc < 0f)
				return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t > maxDistance)
				return false;
			distance = t;
			normal = (origin + direction * t - c).normalized;
			return true;
		}

		internal override Bounds WorldBounds()
		{
			return new Bounds(WorldCenter(), Vector3.one * (2f * WorldRadius()));
		}

		internal override float Volume()
		{
			float r = WorldRadius();
			return 4f / 3f * Mathf.PI * r * r * r;
		}

		internal override Vector3 UnitInertia()
		{
			float r = WorldRadius();
			return Vector3.one * (0.4f * r * r);
		}
	}

	/// <summary>
	/// Has none of Unity's wheel members; as a plain Collider it is never hit by casts, and its
	/// bounds are a point at its position.
	/// </summary>
	public class WheelCollider : Collider
	{
	}

	public class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> all = new List<Rigidbody>();
		/// <summary>
		/// Unity's Rigidbody.maxAngularVelocity has this default but can be set, whereas here it is
		/// fixed.
		/// </summary>
		const float maxAngularVelocity = 7f;
		Vector3 m_Velocity, m_AngularVelocity;
		Vector3 m_Impulse, m_DeltaV, m_AngularImpulse, m_DeltaW;
		Vector3 m_CenterOfMass, m_InertiaTensor;
		bool m_CenterOfMassSet, m_InertiaTensorSet, m_Sleeping;
		public float mass = 1f;
		public float angularDrag = 0.05f;
		public bool isKinematic;

		public Rigidbody()
		{
			all.Add(this);
			Physics.Hook();
		}

		/// <summary>
		/// Read-only here, unlike Unity, where velocity and angularVelocity can also be set; they
		/// change only through the Add methods, Step or Sleep.
		/// </summary>
		public Vector3 velocity
		{
			get { return m_Velocity; }
		}

		public Vector3 angularVelocity
		{
			get { return m_AngularVelocity; }
		}

		public Vector3 centerOfMass
		{
			get { return m_CenterOfMassSet ? m_CenterOfMass : MassProperties(out _); }
			set
			{
				m_CenterOfMass = value;
				m_CenterOfMassSet = true;
			}
		}

		public Vector3 inertiaTensor
		{
			get
			{
				if (m_InertiaTensorSet)
					return m_InertiaTensor;
				MassProperties(out Vector3 tensor);
				return tensor;
			}
			set
			{
				m_InertiaTensor = value;
				m_InertiaTensorSet = true;
			}
		}

		Vector3 WorldCenterOfMass()
		{
			return transform.position + transform.rotation * centerOfMass;
		}

		Vector3 MassProperties(out Vector3 tensor)
		{
			List<Collider> shapes = new List<Collider>();
			float volume = 0f;
			foreach (Collider c in GetComponentsInChildren<Collider>())
				if (c.active && !c.isTrigger && c.body == this && c.Volume() > 0f)
				{
					shapes.Add(c);
					volume += c.Volume();
				}
			tensor = Vector3.one;
			if (volume <= 0f)
				return m_CenterOfMassSet ? m_CenterOfMass : Vector3.zero;
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 pos = transform.position, com = Vector3.zero;
			foreach (Collider c in shapes)
				com += inv * (c.WorldCenter() - pos) * (c.Volume() / volume);
			if (m_CenterOfMassSet)
				com = m_CenterOfMass;
			tensor = Vector3.zero;
			foreach (Collider c in shapes)
			{
				float m = mass * c.Volume() / volume;
				Quaternion r = inv * c.transform.rotation;
				Vector3 k = c.UnitInertia() * m, d = inv * (c.WorldCenter() - pos) - com;
				for (int j = 0; j < 3; j++)
				{
					Vector3 axis = Vector3.zero;
					axis[j] = 1f;
					Vector3 col = r * axis;
					tensor += Vector3.Scale(col, col) * k[j];
				}
				tensor += (Vector3.one * d.sqrMagnitude - Vector3.Scale(d, d)) * m;
			}
			return com;
		}

		void Add(Vector3 force, Vector3 torque, ForceMode mode)
		{
			if (isKinematic)
				return;
			if (force.sqrMagnitude > 0f || torque.sqrMagnitude > 0f)
				m_Sleeping = false;
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force:
					m_Impulse += force * dt;
					m_AngularImpulse += torque * dt;
					break;
				case ForceMode.Acceleration:
					m_DeltaV += force * dt;
					m_DeltaW += torque * dt;
					break;
				case ForceMode.Impulse:
					m_Impulse += force;
					m_AngularImpulse += torque;
					break;
				case ForceMode.VelocityChange:
					m_DeltaV += force;
					m_DeltaW += torque;
					break;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			Add(force, Vector3.zero, mode);
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			Add(transform.rotation * force, Vector3.zero, mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			Add(Vector3.zero, torque, mode);
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			Add(Vector3.zero, transform.rotation * torque, mode);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			Add(force, Vector3.Cross(position - WorldCenterOfMass(), force), mode);
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - WorldCenterOfMass());
		}

		/// <summary>
		/// Bodies sleep only when this is called; Unity also puts bodies to sleep by itself once
		/// they move slowly.
		/// </summary>
		public void Sleep()
		{
			m_Sleeping = true;
			m_Velocity = Vector3.zero;
			m_AngularVelocity = Vector3.zero;
			Clear();
		}

		public void WakeUp()
		{
			m_Sleeping = false;
		}

		void Clear()
		{
			m_Impulse = m_DeltaV = m_AngularImpulse = m_DeltaW = Vector3.zero;
		}

		internal void Step(float dt)
		{
			if (isKinematic || m_Sleeping || !gameObject.activeInHierarchy)
			{
				Clear();
				return;
			}
			Vector3 tensor = m_InertiaTensor;
			Vector3 com = m_CenterOfMassSet && m_InertiaTensorSet ? m_CenterOfMass : MassProperties(out tensor);
			if (m_InertiaTensorSet)
				tensor = m_InertiaTensor;
			Quaternion q = transform.rotation;
			Vector3 center = transform.position + q * com;
			// Gravity is added to each awake, non-kinematic body, as there is no useGravity
			// switch, and unlike Unity there is no linear drag.
			m_Velocity += m_Impulse / mass + m_DeltaV + Physics.gravity * dt;
			Vector3 l = Quaternion.Inverse(q) * m_AngularImpulse;
			Vector3 dw = new Vector3(tensor.x > 0f ? l.x / tensor.x : 0f, tensor.y > 0f ? l.y / tensor.y : 0f, tensor.z > 0f ? l.z / tensor.z : 0f);
			m_AngularVelocity += q * dw + m_DeltaW;
			m_AngularVelocity *= Mathf.Max(0f, 1f - angularDrag * dt);
			m_AngularVelocity = Vector3.ClampMagnitude(m_AngularVelocity, maxAngularVelocity);
			Clear();
			center += m_Velocity * dt;
			float w = m_AngularVelocity.magnitude;
			if (w > 0f)
				q = Quaternion.Normalize(Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity / w) * q);
			transform.rotation = q;
			transform.position = center - q * com;
		}
	}

	public static class Physics
	{
		static bool hooked;
		static Dictionary<(int, int), (Collider, Collider)> touching = new Dictionary<(int, int), (Collider, Collider)>();

		public static Vector3 gravity
		{
			// Fixed and read-only here; Unity's Physics.gravity has the same default but can be
			// set.
			get { return new Vector3(0f, -9.81f, 0f); }
		}

		internal static void Hook()
		{
			if (hooked)
				return;
			hooked = true;
			Engine.PhysicsStep += Step;
		}

		internal static void Forget(Collider c)
		{
			int id = c.GetInstanceID();
			foreach ((int, int) key in new List<(int, int)>(touching.Keys))
				if (key.Item1 == id || key.Item2 == id)
					touching.Remove(key);
		}

		internal static bool Cast(Collider c, Vector3 origin, Vector3 direction, float maxDistance, float radius, ref RaycastHit hit)
		{
			Vector3 d = direction.normalized;
			if (d == Vector3.zero || !c.Cast(origin, d, maxDistance, radius, out float t, out Vector3 n))
				return false;
			hit = new RaycastHit { point = origin + d * t - (c is TerrainCollider ? Vector3.up : n) * radius, normal = n, distance = t, collider = c };
			return true;
		}

		static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float maxDistance, float radius, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Collider.all)
			{
				RaycastHit hit = default(RaycastHit);
				if (c.active && (layerMask & (1 << c.gameObject.layer)) != 0 && Cast(c, origin, direction, maxDistance, radius, ref hit))
					hits.Add(hit);
			}
			return hits;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = ~(1 << 2))
		{
			hitInfo = default(RaycastHit);
			foreach (RaycastHit hit in CastAll(origin, direction, maxDistance, 0f, layerMask))
				if (hitInfo.collider == null || hit.distance < hitInfo.distance)
					hitInfo = hit;
			return hitInfo.collider != null;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return CastAll(origin, direction, maxDistance, 0f, layerMask).ToArray();
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
		{
			return CastAll(ray.origin, ray.direction, maxDistance, radius, layerMask).ToArray();
		}

		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			Rigidbody.all.RemoveAll(b => b.destroyed);
			Collider.all.RemoveAll(c => c.destroyed);
			foreach (Rigidbody b in Rigidbody.all.ToArray())
				b.Step(dt);
			Triggers();
		}

		static void Triggers()
		{
			List<Collider> cs = new List<Collider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<Bounds> bounds = new List<Bounds>();
			foreach (Collider c in Collider.all)
				if (c.active)
				{
					cs.Add(c);
					bodies.Add(c.body);
					bounds.Add(c.WorldBounds());
				}
			Dictionary<(int, int), (Collider, Collider)> now = new Dictionary<(int, int), (Collider, Collider)>();
			List<(string, Collider, Collider)> events = new List<(string, Collider, Collider)>();
			for (int i = 0; i < cs.Count; i++)
				for (int j = i + 1; j < cs.Count; j++)
				{
					Collider a = cs[i], b = cs[j];
					if (!a.isTrigger && !b.isTrigger || bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j])
						continue;
					if (!bounds[i].Intersects(bounds[j]) || !Overlap(a, b))
						continue;
					(int, int) key = a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID());
					now[key] = (a, b);
					events.Add((touching.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter", a, b));
				}
			foreach (KeyValuePair<(int, int), (Collider, Collider)> p in touching)
				if (!now.ContainsKey(p.Key) && p.Value.Item1.active && p.Value.Item2.active)
					events.Add(("OnTriggerExit", p.Value.Item1, p.Value.Item2));
			touching = now;
			foreach ((string message, Collider a, Collider b) in events)
			{
				Notify(a, message, b);
				Notify(b, message, a);
			}
		}

		static void Notify(Collider c, string message, Collider other)
		{
			if (c.destroyed)
				return;
			GameObject go = c.gameObject;
			Rigidbody rb = c.body;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				Engine.Send(mb, message, other);
			if (rb != null && rb.gameObject != go)
				foreach (MonoBehaviour mb in rb.gameObject.GetComponents<MonoBehaviour>())
					Engine.Send(mb, message, other);
		}

		struct Box
		{
			public Vector3 c, e;
			public Vector3[] u;
		}

		static Box ToBox(BoxCollider b)
		{
			Quaternion q = b.transform.rotation;
			return new Box { c = b.WorldCenter(), e = b.HalfExtents(), u = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward } };
		}

		static bool Overlap(Collider a, Collider b)
		{
			if (a is TerrainCollider ta)
				return ta.Overlaps(b);
			if (b is TerrainCollider tb)
				return tb.Overlaps(a);
			if (a is BoxCollider ba && b is BoxCollider bb)
				return BoxBox(ToBox(ba), ToBox(bb));
			if (a is SphereCollider sa && b is SphereCollider sb)
				return (sa.WorldCenter() - sb.WorldCenter()).magnitude <= sa.WorldRadius() + sb.WorldRadius();
			if (a is BoxCollider && b is SphereCollider || a is SphereCollider && b is BoxCollider)
			{
				BoxCollider box = a as BoxCollider ?? (BoxCollider)b;
				SphereCollider sphere = a as SphereCollider ?? (SphereCollider)b;
				Box o = ToBox(box);
				Vector3 d = sphere.WorldCenter() - o.c, closest = o.c;
				for (int i = 0; i < 3; i++)
					closest += o.u[i] * Mathf.Clamp(Vector3.Dot(d, o.u[i]), -o.e[i], o.e[i]);
				float r = sphere.WorldRadius();
				return (closest - sphere.WorldCenter()).sqrMagnitude <= r * r;
			}
			// Other shape pairs, such as a WheelCollider, count as overlapping whenever their
			// bounds meet, whereas Unity tests the real shapes.
			return true;
		}

		static bool BoxBox(Box a, Box b)
		{
			float[,] r = new float[3, 3], ar = new float[3, 3];
			Vector3 d = b.c - a.c, t = new Vector3(Vector3.Dot(d, a.u[0]), Vector3.Dot(d, a.u[1]), Vector3.Dot(d, a.u[2]));
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
				{
					r[i, j] = Vector3.Dot(a.u[i], b.u[j]);
					ar[i, j] = Mathf.Abs(r[i, j]) + 1e-6f;
				}
			for (int i = 0; i < 3; i++)
				if (Mathf.Abs(t[i]) > a.e[i] + b.e[0] * ar[i, 0] + b.e[1] * ar[i, 1] + b.e[2] * ar[i, 2])
					return false;
			for (int j = 0; j < 3; j++)
				if (Mathf.Abs(t[0] * r[0, j] + t[1] * r[1, j] + t[2] * r[2, j]) > b.e[j] + a.e[0] * ar[0, j] + a.e[1] * ar[1, j] + a.e[2] * ar[2, j])
					return false;
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
				{
					int i1 = (i + 1) % 3, i2 = (i + 2) % 3, j1 = (j + 1) % 3, j2 = (j + 2) % 3;
					float ra = a.e[i1] * ar[i2, j] + a.e[i2] * ar[i1, j];
					float rb = b.e[j1] * ar[i, j2] + b.e[j2] * ar[i, j1];
					if (Mathf.Abs(t[i2] * r[i1, j] - t[i1] * r[i2, j]) > ra + rb)
						return false;
				}
			return true;
		}
	}
}
