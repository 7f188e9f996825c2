/*
 * Keeps a single frame-timing readout across scene loads: the first instance survives loads and
 * later ones destroy themselves. About once a second, it shows the average milliseconds per frame
 * and frames per second.
 */
using UnityEngine;
[RequireComponent(typeof(GUIText))]
// Simple FPS counter
// Attach it to a object-less empty GameObject

// To make it last between scenes
public class ShowFps : MonoBehaviour
{
	GUIText gui;
	static ShowFps Instance;
	float updateInterval = 1.0f;
	
	double lastInterval;
	int frames = 0;
	
	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;   
			DontDestroyOnLoad(gameObject);
			gui = gameObject.GetComponent<GUIText>();
			transform.position = new Vector3(0, 0, 0);
			gui.pixelOffset = new Vector2(5, 15);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void Start()
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0; 
	}
	
	void OnDisable()
	{
		
	}
	
	void Update()
	{
		++frames;
		
		double timeNow = Time.realtimeSinceStartup;
		
		if (timeNow > lastInterval + updateInterval)
		{
			// For example, 61 frames over 1.02 s gives 59.80FPS and 16.7ms; the counters then
			// restart from this frame.
			float fps = (float)(frames / (timeNow - lastInterval));
			float ms = 1000.0f / Mathf.Max(fps, 0.00001f);
			gui.text = ms.ToString("f1") + "ms " + fps.ToString("f2") + "FPS";
			frames = 0; 
			lastInterval = timeNow;
		}
	}
}
