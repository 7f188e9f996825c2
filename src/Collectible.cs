/*
 * A spinning pickup that reports which driver touched it. The collider's name is parsed as a
 * vehicle index, and nearestAI is cleared just before any CollectibleHandler listeners are called.
 */
using UnityEngine;

public delegate void CollectibleHitHandler(Collectible sender, Driver hitter);

public class Collectible : MonoBehaviour {
    public GameObject token;
    public Driver nearestAI;

    void FixedUpdate() {
        token.transform.Rotate(Vector3.up * 180 * Time.deltaTime);
    }


    public event CollectibleHitHandler CollectibleHandler;
    void OnTriggerEnter(Collider other) {
        Driver curDriver = GameLogic.Instance.vehicles[System.Convert.ToInt32(other.name)];
                      
        if (CollectibleHandler != null) {
            nearestAI = null;
            CollectibleHandler(this, curDriver);
        }           
    }
}
