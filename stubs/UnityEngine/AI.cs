// Stand-in for the Unity engine's navigation (UnityEngine.AI): paths run straight from the agent to the target.
namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete, PathInvalid = 2 }

	public sealed class NavMeshPath
	{
		internal Vector3[] m_Corners = new Vector3[0];

		public Vector3[] corners
		{
			get { return m_Corners; }
		}

		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

		public void ClearCorners()
		{
			m_Corners = new Vector3[0];
			status = NavMeshPathStatus.PathInvalid;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		/// <summary>
		/// Here Warp always succeeds; Unity's Warp returns false when the position is not on the
		/// NavMesh.
		/// </summary>
		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			return true;
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			path.m_Corners = new[] { transform.position, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}
}
