/*
 * Builds a 3x3 grid of identical terrain tiles from a downsampled copy of a reference terrain and
 * names the centre tile PlayerArea. Height, normal and lightmap-uv queries wrap world positions
 * into that centre tile, so the ground repeats endlessly. CreateTerrain must run before any query
 * or TerrainSize, because terrain and playerArea are set only there. Instance is set in Awake and
 * again in CreateTerrain.
 */
using UnityEngine;

public class TerrainManager : MonoBehaviour
{
	public static TerrainManager Instance;

	private GameObject playerArea;

	private Terrain terrain;

	private Texture2D lightmapTexture;

	private void Awake()
	{
		Instance = this;
	}

	public Vector2 TerrainSize
	{
		get
		{
			Vector3 size = terrain.terrainData.size;
			return new Vector2(size.x, size.z);
		}
	}

	public Texture2D LightmapTexture
	{
		get { return lightmapTexture; }
	}

	public void CreateTerrain(GameObject reference, string[] modeNames, TerrainMeshResolution resolution)
	{
		Instance = this;
		TerrainData source = reference.GetComponent<Terrain>().terrainData;
		int step = (int)resolution;
		int sourceResolution = source.heightmapResolution;
		TerrainData data = new TerrainData();
		// Heightmap resolutions are 2^n + 1; for example, a 513 source with Half gives (512) / 2 +
		// 1 = 257.
		data.heightmapResolution = (sourceResolution - 1) / step + 1;
		data.size = source.size;
		int res = data.heightmapResolution;
		float[,] sourceHeights = source.GetHeights(0, 0, sourceResolution, sourceResolution);
		float[,] heights = new float[res, res];
		for (int y = 0; y < res; y++)
		{
			for (int x = 0; x < res; x++)
			{
				// The Min calls keep the sample index inside the source grid in case the step does
				// not divide it evenly.
				heights[y, x] = sourceHeights[Mathf.Min(y * step, sourceResolution - 1), Mathf.Min(x * step, sourceResolution - 1)] / source.size.y * data.size.y;
			}
		}
		data.SetHeights(0, 0, heights);
		for (int z = -1; z <= 1; z++)
		{
			for (int x = -1; x <= 1; x++)
			{
				GameObject tile = Terrain.CreateTerrainGameObject(data);
				// Tiles start at -1.5, -0.5 and 0.5 widths on each axis; with a width of 1000, the
				// centre tile spans -500 to 500 around the origin.
				tile.transform.position = new Vector3((x - 0.5f) * data.size.x, reference.transform.position.y, (z - 0.5f) * data.size.z);
				if (x == 0 && z == 0)
				{
					playerArea = tile;
					playerArea.name = "PlayerArea";
				}
			}
		}
		terrain = playerArea.GetComponent<Terrain>();
		// The reference terrain and its collider are disabled, and its named mode children hidden,
		// so only the new tiles remain active.
		reference.GetComponent<Terrain>().enabled = false;
		Collider referenceCollider = reference.GetComponent<Collider>();
		if (referenceCollider != null)
		{
			referenceCollider.enabled = false;
		}
		for (int i = 0; i < modeNames.Length; i++)
		{
			Transform mode = reference.transform.Find(modeNames[i]);
			if (mode != null)
			{
				mode.gameObject.SetActive(false);
			}
		}
		// The texture is only sized to the heightmap resolution here; its pixels are not filled.
		lightmapTexture = new Texture2D(res, res);
	}

	public GameObject GetPlayerArea()
	{
		return playerArea;
	}

	public float GetHeight(float x, float z)
	{
		return terrain.SampleHeight(Wrap(new Vector3(x, 0f, z))) + playerArea.transform.position.y;
	}

	public Vector3 GetNormal(float x, float z)
	{
		Vector2 uv = GetLightMapuv(x, z);
		return terrain.terrainData.GetInterpolatedNormal(uv.x, uv.y);
	}

	public bool CheckWater()
	{
		TerrainData data = terrain.terrainData;
		for (int y = 0; y < data.heightmapResolution; y++)
		{
			for (int x = 0; x < data.heightmapResolution; x++)
			{
				// Returns false as soon as any sample lies at or below the water level, and true
				// only if every sample is above it.
				if (data.GetHeight(x, y) + playerArea.transform.position.y <= GameLogic.Instance.WaterLevel)
				{
					return false;
				}
			}
		}
		return true;
	}

	public Vector2 GetLightMapuv(float x, float z)
	{
		Vector3 p = Wrap(new Vector3(x, 0f, z)) - playerArea.transform.position;
		Vector3 size = terrain.terrainData.size;
		// Gives 0 to 1 across the centre tile, the range GetInterpolatedNormal expects.
		return new Vector2(p.x / size.x, p.z / size.z);
	}

	private Vector3 Wrap(Vector3 p)
	{
		Vector3 origin = playerArea.transform.position;
		Vector3 size = terrain.terrainData.size;
		// Mathf.Repeat wraps into [0, size). For example, with origin -500 and size 1000, x = 700
		// gives -500 + Repeat(1200, 1000) = -300.
		return new Vector3(origin.x + Mathf.Repeat(p.x - origin.x, size.x), p.y, origin.z + Mathf.Repeat(p.z - origin.z, size.z));
	}
}
