/*
 * Debug scene picker drawn with immediate-mode GUI: buttons load named track scenes or the editor
 * scene, and two toggles switch the renderers of objects tagged race1 or race2. Start hides both
 * tag groups, so both toggles begin off, and sets Jam mode with vehicle 0. Turning one toggle on
 * first turns the other off, so at most one group is visible at a time.
 */
using UnityEngine;

public class DebugTrackSelector : MonoBehaviour
{
	private bool race1 = false;
	private bool race2 = false;
	private int x;
	
	void Awake()
	{
		// Stops the device screen from dimming while this scene runs.
		Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
 
	}
	// Use this for initialization
	void Start ()
	{
		// Screen width is read once; OnGUI makes every button a fifth of it wide and steps columns
		// by width/4.5, e.g. 900 wide gives 180-wide buttons at x 10, 210, 410 and 610.
		x = Screen.width;
		GameObject[] race1Gratings = GameObject.FindGameObjectsWithTag("race1");
		foreach (GameObject r1g in race1Gratings) 
		{
			// Tagged objects without a Renderer are skipped.
			if(r1g.GetComponent<Renderer>())
			{
			r1g.GetComponent<Renderer>().enabled = false;
			}
		}
		
		GameObject[] race2Gratings = GameObject.FindGameObjectsWithTag("race2");
		foreach (GameObject r2g in race2Gratings) 
		{
			if(r2g.GetComponent<Renderer>())
			{
			r2g.GetComponent<Renderer>().enabled = false;
			}
		}

		GameSettings.Instance.GameMode = GameMode.Jam;
		PlayerProfile.Instance.PlayerVehicleIndex = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void OnGUI() {
		// Rows sit at y 10, 60, 110 and 160, each 40 high.
		if (GUI.Button(new Rect(10f + x/4.5f, 10F, x/5, 40), "Autumn")) {
			Application.LoadLevel("Autumn");
		}
		if (GUI.Button(new Rect(10+2*x/4.5f, 10F, x/5, 40), "Desert")) {
			Application.LoadLevel("Desert");
		}
		if (GUI.Button(new Rect(10+3*x/4.5f, 10F, x/5, 40), "Frozen"))
		{
			Application.LoadLevel("Frozen");
		}
		if (GUI.Button(new Rect(10+0*x/4.5f, 60F, x/5, 40), "GreenFields"))
		{
			Application.LoadLevel("GreenFields");
		}
		if (GUI.Button(new Rect(10f + x/4.5f, 60F, x/5, 40), "Hawaii"))
		{
			Application.LoadLevel("Hawaii");
		}
		if (GUI.Button(new Rect(10f + 2*x/4.5f, 60F, x/5, 40), "RedRock"))
		{
			Application.LoadLevel("RedRock");
		}
        
        // The Jam button loads GameMode_Editor rather than a scene called Jam.
        if(GUI.Button(new Rect(10f + 0*x/4.5f, 160F, x/5, 40), "Jam"))
		{
			Application.LoadLevel("GameMode_Editor");
		}

		// The label shows the current state, e.g. "race1False" before the first press.
		if (GUI.Button(new Rect(10f +2*x/4.5f, 110F, x/5, 40), "race1"+ race1.ToString()))
		{
			if(race1)
			{
				race1 = false;
				GameObject[] race1Gratings = GameObject.FindGameObjectsWithTag("race1");
				foreach (GameObject r1g in race1Gratings) 
				{
					if(r1g.GetComponent<Renderer>())
					{
						r1g.GetComponent<Renderer>().enabled = false;
					}
				}
			}
			else
			{
				if(race2)
				{
					race2 = false;
					GameObject[] race2Gratings = GameObject.FindGameObjectsWithTag("race2");
					foreach (GameObject r2g in race2Gratings) 
					{
						if(r2g.GetComponent<Renderer>())
						{
						r2g.GetComponent<Renderer>().enabled = false;
						}
					}
				}
				race1= true;
				GameObject[] race1Gratings = GameObject.FindGameObjectsWithTag("race1");
				foreach (GameObject r1g in race1Gratings) 
				{
					if(r1g.GetComponent<Renderer>())
					{
					r1g.GetComponent<Renderer>().enabled = true;
					}
				}
			}
		}
		if(GUI.Button(new Rect(10f +3*x/4.5f, 110F, x/5, 40), "race2" + race2.ToString()))
		{
			if(race2)
			{
				race2 = false;
				GameObject[] race2Gratings = GameObject.FindGameObjectsWithTag("race2");
				foreach (GameObject r2g in race2Gratings) 
				{
					if(r2g.GetComponent<Renderer>())
					{
					r2g.GetComponent<Renderer>().enabled = false;
					}
				}
			}
			else
			{
				// Mirrors the race1 branch with the two tags swapped.
				if(race1)
				{
					race1 = false;
					GameObject[] race1Gratings = GameObject.FindGameObjectsWithTag("race1");
					foreach (GameObject r1g in race1Gratings) 
					{
						if(r1g.GetComponent<Renderer>())
						{
						r1g.GetComponent<Renderer>().enabled = false;
						}
					}
				}
				race2 = true;
				GameObject[] race2Gratings = GameObject.FindGameObjectsWithTag("race2");
				foreach (GameObject r2g in race2Gratings) 
				{
					if(r2g.GetComponent<Renderer>())
					{
					r2g.GetComponent<Renderer>().enabled = true;
					}
				}
			}
		}
	}
}
