using UnityEngine;

public class WindTurbine : MonoBehaviour {
    
    // Use this for initialization
    void Start () {
        GetComponent<Animation>()["Take 001_d201"].time = Random.Range(0f,1.5f);
    }
}
