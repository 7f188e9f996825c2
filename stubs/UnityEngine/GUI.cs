// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine): buttons drawn in OnGUI are recorded and pressed by the host by label; the legacy GUIText holds its text; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly List<string> pressed = new List<string>();
		static readonly List<string> drawn = new List<string>();
		static int drawnFrame = -1;

		/// <summary>Labels of the buttons drawn in the last frame's OnGUI passes.</summary>
		public static List<string> Drawn
		{
			get
			{
				if (drawnFrame != Time.frameCount)
					drawn.Clear();
				return drawn;
			}
		}

		/// <summary>Presses the button with this label: the next GUI.Button drawn with it returns true once.</summary>
		public static void Press(string label)
		{
			pressed.Add(label);
		}

		public static bool Button(Rect position, string text)
		{
			if (drawnFrame != Time.frameCount)
			{
				drawn.Clear();
				drawnFrame = Time.frameCount;
			}
			drawn.Add(text);
			return pressed.Remove(text);
		}
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Vector2 pixelOffset;
	}
}
