using UnityEngine;

public class TerrainManager : MonoBehaviour
{
	public static TerrainManager Instance;
	GameObject playerArea;

	public Vector2 TerrainSize
	{
		get { return Vector2.zero; }
	}

	public Texture2D LightmapTexture
	{
		get { return null; }
	}

	public void CreateTerrain(GameObject reference, string[] modeNames, TerrainMeshResolution resolution)
	{
		Instance = this;
		playerArea = reference;
	}

	public GameObject GetPlayerArea()
	{
		return playerArea;
	}

	public float GetHeight(float x, float z)
	{
		return 0f;
	}

	public Vector3 GetNormal(float x, float z)
	{
		return Vector3.up;
	}

	public bool CheckWater()
	{
		return false;
	}

	public Vector2 GetLightMapuv(float x, float z)
	{
		return Vector2.zero;
	}
}
