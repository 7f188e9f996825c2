using UnityEngine;

public class G2WLSOBJ : MonoBehaviour {

  // Use this for initialization
  void Start () {
    
  }
  
  // Update is called once per frame
  void Update () {
  }
}
