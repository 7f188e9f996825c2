/*
 * Awake copies the assigned mesh into a new mesh on this object's MeshFilter, which must exist. It
 * copies the submesh count, vertices, UVs, and each submesh's indices with their topology.
 */
using UnityEngine;

public class MeshInstance : MonoBehaviour
{
    public Mesh InstancedMesh;
    public int InstanceCount=1;

    // Use this for initialization
    void Awake()
    {
        if (InstancedMesh != null)
        {
            Mesh mesh = new Mesh();
            // The submesh count and vertices are set before SetIndices, which needs both the
            // submesh slot and the vertices the indices refer to.
            mesh.subMeshCount = InstancedMesh.subMeshCount;
            mesh.vertices = InstancedMesh.vertices;
            mesh.uv = InstancedMesh.uv;

            for (int i = 0; i < InstancedMesh.subMeshCount; i++)
            {
                mesh.SetIndices(InstancedMesh.GetIndices(i), InstancedMesh.GetTopology(i), i);
            }

            GetComponent<MeshFilter>().mesh = mesh;
        }
    }

    // Update is called once per frame
    void Update () {

    }

    void Start()
    {

    }
}
