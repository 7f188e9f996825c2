/*
 * Instantiates groundPrefab on Awake and returns that copy's GroundData from getGroundData;
 * Textures holds integer texture indices.
 */
using UnityEngine;

public class GroundType : MonoBehaviour
{
    public GameObject groundPrefab;
    public int[] Textures;

    private GroundData groundData;
    private void Awake()
    {
        groundData = Instantiate(groundPrefab).GetComponent<GroundData>();
    }

    public GroundData getGroundData()
    {
        return groundData;
    }
}
