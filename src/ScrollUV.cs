/*
 * Scrolls this renderer's main texture offset every frame as elapsed game time times the per-axis
 * speed, 0.5 by default.
 */
using UnityEngine;

[System.Serializable]
public class ScrollUV : MonoBehaviour {
	public float scrollSpeed_X;
	public float scrollSpeed_Y;
	
	public ScrollUV ()
	{
		scrollSpeed_X = 0.5f;
		scrollSpeed_Y = 0.5f;
	}
	
	public virtual void Update ()
	{
		float y;
		float x = Time.time * scrollSpeed_X;
		y = Time.time * scrollSpeed_Y;
		GetComponent<Renderer>().material.mainTextureOffset = new Vector2(x, y);
	}
	
	public virtual void Main ()
	{
	}
}
