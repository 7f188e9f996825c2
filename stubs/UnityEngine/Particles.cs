// Stand-in for the Unity engine's particles (UnityEngine): particle systems and legacy emitters hold their settings and count what they emit; nothing is drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public Color startColor = Color.white;
	}

	public class ParticleEmitter : Component
	{
		static readonly System.Random random = new System.Random(1);
		public float minEmission = 50f;
		public float maxEmission = 50f;
		int emitted;

		public void Emit()
		{
			emitted += (int)(minEmission + (maxEmission - minEmission) * random.NextDouble());
		}
	}
}
