/*
 * Loads the Texture2D at paint.Paint from Resources into this renderer's own material instance.
 */
using UnityEngine;

public class TextureChanger : MonoBehaviour
{
	public void ChangeTexture(VehiclePaintInfo paint)
	{
		GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>(paint.Paint);
	}
}
