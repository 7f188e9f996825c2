/*
 * Scales only the sprite's x axis once at start, so its width matches the main orthographic
 * camera's visible width. For example, a 17.78-unit view and a 2-unit sprite give x = 8.89.
 */
using UnityEngine;

public class WidthResize : MonoBehaviour {
	// Use this for initialization
	void Start () {
		ResizeWidth();
	}
	
	void ResizeWidth () {
		SpriteRenderer sr = GetComponent<SpriteRenderer>();

		if (sr == null)
			return;

		transform.localScale = new Vector3(1f, 1f, 1f);

		float cellWidth = sr.sprite.bounds.size.x;

		float camHeight = Camera.main.orthographicSize * 2;
		float camWidth = camHeight / Screen.height * Screen.width;

		Vector3 scale = transform.localScale;
		scale.x = camWidth / cellWidth;
		transform.localScale = scale;
	}
}
