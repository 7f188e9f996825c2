// Stand-in for the Unity engine's particles (UnityEngine): particle systems and legacy emitters hold their settings; nothing is emitted or drawn.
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
		public float minEmission = 50f;
		public float maxEmission = 50f;

		public void Emit()
		{
		}
	}
}
