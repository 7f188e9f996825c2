/*
 * Keeps the detected screen aspect and a phone-size test in static fields for other code to read;
 * the object survives scene loads.
 */
using UnityEngine;

public class DeviceSize : MonoBehaviour {

	public enum ScreenAspect{
		ASPECT_3_2,	//3:2
		ASPECT_4_3,	//4:3
		ASPECT_5_3,	//5:3
		ASPECT_16_9,	//16:9
		ASPECT_16_10,	//16:10
		ASPECT_80_47,	//80:47
		ASPECT_128_69,	//128:69
		ASPECT_128_75,	//128:75
		ASPECT_427_240	//427:240
	};
	
	/// <summary>
	/// Matches when W/H is within 0.02 of the main camera's aspect, e.g. 3:2 = 1.5 matches aspects
	/// from 1.48 to 1.52.
	/// </summary>
	static bool isAspectRatio(int W, int H) { return Mathf.Abs ((W - Camera.main.aspect * H) / H) <= 0.02f; }//3:2=1.5
	
	public static ScreenAspect m_curAspectRatio;
	
	void detectAspectRatio()
	{
		// Checks run in order and a later match overwrites an earlier one: a 1.7778 screen matches
		// 16:9 and then 427:240 (1.7792), ending as ASPECT_427_240. With no match the field keeps
		// its value, ASPECT_3_2 if never set.
		if (isAspectRatio(3,2)) m_curAspectRatio = ScreenAspect.ASPECT_3_2;
		if (isAspectRatio(4,3)) m_curAspectRatio = ScreenAspect.ASPECT_4_3;
		if (isAspectRatio(5,3)) m_curAspectRatio = ScreenAspect.ASPECT_5_3;
		if (isAspectRatio(16,9)) m_curAspectRatio = ScreenAspect.ASPECT_16_9;
		if (isAspectRatio(16,10)) m_curAspectRatio = ScreenAspect.ASPECT_16_10;
		if (isAspectRatio(80,47)) m_curAspectRatio = ScreenAspect.ASPECT_80_47;
		if (isAspectRatio(128,69)) m_curAspectRatio = ScreenAspect.ASPECT_128_69;
		if (isAspectRatio(128,75)) m_curAspectRatio = ScreenAspect.ASPECT_128_75;
		if (isAspectRatio(427,240)) m_curAspectRatio = ScreenAspect.ASPECT_427_240;
	}

	
	static float screenWidth;
	static float screenHeight;
	public static double devSize;
	
	public static bool isPhone()
	{
		// Divides width and height by XDPI and YDPI and takes the diagonal; e.g. 1080 by 1920 at
		// 400 gives 2.7 and 4.8, about 5.5, which counts as a phone.
		screenWidth = DisplayMetricsAndroid.WidthPixels / DisplayMetricsAndroid.XDPI;
		screenHeight = DisplayMetricsAndroid.HeightPixels / DisplayMetricsAndroid.YDPI;
		devSize = Mathf.Sqrt (Mathf.Pow (screenWidth, 2) + Mathf.Pow (screenHeight, 2));
		
		return (devSize <= 6.5) ? true : false;
	}
	
	void Awake()	{
		DontDestroyOnLoad(gameObject);
		detectAspectRatio();
	}
	
	void Start() {
		Debug.Log ("Aspect Ratio: " + m_curAspectRatio);
	}
}
