/*
 * Spawns six clouds at start and offers CreateClouds, which each cloud calls before it is
 * destroyed, so the cloud count stays at six.
 */
using UnityEngine;

public class EnvironmentScript : MonoBehaviour {

    public GameObject[] clouds;

	// Use this for initialization
	void Start () {

        for (int i = 0; i < 6; i++)
        {
            CreateClouds();
        }

	   	
	}

    public void CreateClouds()
    {
        // The integer Random.Range excludes its upper bound and gives indices 0 to 5, so clouds
        // must hold at least six prefabs.
        int rnd = Random.Range(0, 6);
   
        Instantiate(clouds[rnd], new Vector3(15f, Random.Range(2f,4f), 0), Quaternion.identity);
    }

}
