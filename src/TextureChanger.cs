using UnityEngine;

public class TextureChanger : MonoBehaviour
{
	public Renderer[] renderers;

	public void ChangeTexture(VehiclePaintInfo paint)
	{
		Texture2D texture = Resources.Load<Texture2D>(paint.Paint);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].material.mainTexture = texture;
		}
	}
}
