// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine): buttons drawn in OnGUI are pressed by the host by label; the legacy GUIText holds its text; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly List<string> pressed = new List<string>();

		/// <summary>Presses the button with this label: the next GUI.Button drawn with it returns true once.</summary>
		public static void Press(string label)
		{
			pressed.Add(label);
		}

		public static bool Button(Rect position, string text)
		{
			return pressed.Remove(text);
		}
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Vector2 pixelOffset;
	}
}
