// Stand-in for the Android display-metrics plug-in: the screen's pixels and density from UnityEngine.Screen.
using UnityEngine;

public static class DisplayMetricsAndroid
{
	public static int WidthPixels
	{
		get { return Screen.width; }
	}

	public static int HeightPixels
	{
		get { return Screen.height; }
	}

	public static float XDPI
	{
		get { return Screen.dpi; }
	}

	public static float YDPI
	{
		get { return Screen.dpi; }
	}
}
