/*
 * Logs a numbered analytics event on click, then opens ANDROID_URL on Android and URL everywhere
 * else.
 */
using UnityEngine;

public class LinkButton : MonoBehaviour
{
	public int num;
	public string URL;
	public string ANDROID_URL;

	public void OnClick()
	{
		RALVENIXAnalyticsHelper.LogEvent("YoYo Click", "YoYo " + num);
		if (Application.platform == RuntimePlatform.Android)
			Application.OpenURL(ANDROID_URL);
		else
			Application.OpenURL(URL);
	}
}
