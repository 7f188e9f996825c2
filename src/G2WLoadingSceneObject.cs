using UnityEngine;

public class G2WLoadingSceneObject : MonoBehaviour {

  // Use this for initialization
  void Start () {
    
  }
  
  // Update is called once per frame
  void Update () {
  }
}
