using UnityEngine;

public class LinkButton : MonoBehaviour
{
	public int num;
	public string URL;
	public string ANDROID_URL;

	public void OnClick()
	{
		Application.OpenURL(URL);
	}
}
