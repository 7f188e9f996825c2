/*
 * Example controls that add one point, read from two Text fields, to a UILineRenderer, or clear
 * all its points.
 */
using UnityEngine.UI;
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions.Examples
{
	public class TestAddingPoints : MonoBehaviour
	{

		public UILineRenderer LineRenderer;
		public Text XValue;
		public Text YValue;

		public void AddNewPoint()
		{
			// float.Parse throws if either field's text is not a number.
			Vector2 newPoint = new Vector2() { x = float.Parse(XValue.text), y = float.Parse(YValue.text) };
			// The Points property is replaced with a whole new array rather than changed in place.
			var updatedPoints = new List<Vector2>(LineRenderer.Points);
			updatedPoints.Add(newPoint);
			LineRenderer.Points = updatedPoints.ToArray();
		}

		public void ClearPoints()
		{
			LineRenderer.Points = new Vector2[0];
		}
	}
}
