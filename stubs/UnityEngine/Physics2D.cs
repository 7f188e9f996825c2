// Stand-in for the Unity engine's 2D physics (UnityEngine): a Rigidbody2D moves its object by its
// velocity each fixed step; no gravity and no collisions.
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;

		static Rigidbody2D()
		{
			Engine.PhysicsStep += () =>
			{
				foreach (Rigidbody2D body in Engine.FindObjects(typeof(Rigidbody2D)).Cast<Rigidbody2D>().ToArray())
					body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
			};
		}
	}
}
