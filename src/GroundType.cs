using UnityEngine;

public class GroundType : MonoBehaviour
{
    public GameObject groundPrefab;
    public int[] Textures;

    private GroundData groundData;
    private void Awake()
    {
        GameObject obj = Instantiate(groundPrefab);

        groundData = obj.GetComponent<GroundData>();
    }

    public GroundData getGroundData()
    {
        return groundData;
    }
}
