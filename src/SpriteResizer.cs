/*
 * Stretches the sprite once at start to fill the main orthographic camera's view, scaling x and y
 * independently. For example, orthographic size 5 on a 1920x1080 screen gives a 17.78 by 10 unit
 * view, so a 2x2 sprite scales to 8.89 by 5.
 */
using UnityEngine;

public class SpriteResizer : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Resize();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void Resize () {
		SpriteRenderer sr = GetComponent<SpriteRenderer>();

		if (sr == null)
			return;

		transform.localScale = new Vector3(1f, 1f, 1f);

		float cellWidth = sr.sprite.bounds.size.x;
		float cellHeight = sr.sprite.bounds.size.y;

		float camHeight = Camera.main.orthographicSize * 2;
		float camWidth = camHeight / Screen.height * Screen.width;

		Vector3 scale = transform.localScale;
		scale.x = camWidth / cellWidth;
		transform.localScale = scale;

		scale = transform.localScale;
		scale.y = camHeight / cellHeight;
		transform.localScale = scale;
	}
}
