/*
 * Keeps a ring buffer of skid mark sections and rebuilds one mesh from them. Each section stores
 * its left and right edge points, normal, tangent and a texture V value, and it links to an
 * earlier section through lastIndex. LateUpdate runs only when updated is set, and it turns each
 * linked pair into a quad. Awake sizes every buffer from maxMarks and records each material's
 * starting color.
 */
using UnityEngine;

[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]

public class Rut : MonoBehaviour {
		
		public int maxMarks           = 1024;			//MAX Number of marks created at a single moment
		public float markWidth        = 0.275f;	//marks width
		public float groundOffset     = 0.020f;	//offset from the ground plane
		public float MIN_LENGTH 	  = 0.5f;
		public float MAX_LENGTH 	  = 1.0f;
		public float MAX_ANGLE		  = 10.0f;	
		public float scale		      = 1.0f;
		
		private int indexShift = 0;
		/// <summary>
		/// This is the total count of sections recorded. LateUpdate compares it with maxMarks to
		/// tell which slots are still live.
		/// </summary>
		private int numMarks   = 0;
	
	public int DEBUG_MARKS = 0;

		private markSection[] skidmarks = null;
		private bool updated            = false;
		private Color[] materialColors;

		private Mesh mesh;
		private Vector3[] vertices;
		private Vector3[] normals;
		private Vector4[] tangents;
		private Color[] colors;
		private Vector2[] uvs;
		private int[] triangles;


		private class markSection {
			
			public Vector3 pos          = Vector3.zero;
			public Vector3 normal       = Vector3.zero;
			public Vector4 tangent      = Vector4.zero;
			public Vector3 posl         = Vector3.zero;
			public Vector3 posr         = Vector3.zero;
			public float intensity      = 0.0f;	//color opacity
			public float UV             = 0.0f;	//texture stretch
			public float dir            = 1.0f;
			/// <summary>
			/// LateUpdate skips any section whose lastIndex is -1, so such a section produces no
			/// quad.
			/// </summary>
			public int lastIndex        = 0;
			public int materialIndex    = 0;
			
			
		}

		void Awake()
		{

		// This overrides the serialized value, so every buffer below holds 2048 sections whatever
		// the inspector says.
		maxMarks = 2048;


			skidmarks = new markSection[maxMarks];
		
			for (int i = 0; i < maxMarks; i++) {
				skidmarks [i] = new markSection ();
			}

			if (GetComponent<MeshFilter>().mesh == null) {
				GetComponent<MeshFilter>().mesh = new Mesh();
			}

		mesh = GetComponent<MeshFilter>().mesh;
			// Each drawn section becomes one quad, which needs four vertices and six indices. For
			// 2048 sections that gives 8192 vertices and 12288 triangle indices.
			vertices  = new Vector3[maxMarks * 4];
		normals   = new Vector3[maxMarks * 4];
		tangents  = new Vector4[maxMarks * 4];
		colors    = new Color[maxMarks * 4];
		uvs       = new Vector2[maxMarks * 4];
		triangles = new int[maxMarks * 6];	
		
		materialColors = new Color[GetComponent<Renderer>().materials.Length];


		for (int i = 0; i < GetComponent<Renderer>().materials.Length; i++) {
				materialColors [i] = GetComponent<Renderer>().materials [i].color;
		}
		}

	
	void LateUpdate() {
			// Skips the rebuild when nothing has been flagged, so the mesh is not uploaded again
			// on idle frames.
			if (!updated) {	 return;	}
			updated = false;
			
			DEBUG_MARKS = numMarks;

			int c          = 0;
			// c counts the quads emitted and packs them from slot 0 onward, separate from the
			// section index i.
			for (int i=0; i < numMarks && (i < maxMarks); i++) {	
				// Draws a section only if its predecessor is still in the buffer. With numMarks =
				// 3000 and maxMarks = 2048, a lastIndex of 952 or lower is skipped.
				if (skidmarks[i].lastIndex != -1 && (skidmarks[i].lastIndex > numMarks - maxMarks)) {
					
					markSection segment = skidmarks[i];		//Current
					// The modulo maps a growing lastIndex onto its ring slot, so 2050 maps to slot
					// 2.
					markSection otherEnd = skidmarks[segment.lastIndex % maxMarks];		//Previous
					
					// Vertices 0 and 1 are the previous section's left and right edges, and
					// vertices 2 and 3 are the current section's.
					vertices[c * 4] = otherEnd.posl;
					vertices[c * 4+1] = otherEnd.posr;
					vertices[c * 4+2] = segment.posl;
					vertices[c * 4+3] = segment.posr;
					
					normals[c * 4] = otherEnd.normal;
					normals[c * 4+1] = otherEnd.normal;
					normals[c * 4+2] = segment.normal;
					normals[c * 4+3] = segment.normal;
					
					tangents[c * 4] = otherEnd.tangent;
					tangents[c * 4+1] = otherEnd.tangent;
					tangents[c * 4+2] = segment.tangent;
					tangents[c * 4+3] = segment.tangent;				

					// U runs from 0 at the left edge to 1 at the right edge. V comes from each
					// section's UV value, which stretches the texture along the mark.
					uvs[c*4] = new Vector2 (0,otherEnd.UV);
					uvs[c*4+1] = new Vector2 (1,otherEnd.UV);
					uvs[c*4+2] = new Vector2 (0,segment.UV);
					uvs[c*4+3] = new Vector2 (1, segment.UV);
					
					// The indices are stored out of slot order so the two triangles wind as 0-2-1
					// and 2-3-1.
					triangles[c*6+0] = c*4;
					triangles[c*6+2] = c*4+1;
					triangles[c*6+1] = c*4+2;
					
					triangles[c*6+3] = c*4+2;
					triangles[c*6+5] = c*4+1;
					triangles[c*6+4] = c*4+3;
					
					c++;
				}
			}
		
			// Vertices are assigned before triangles because Unity rejects triangle indices that
			// point past the current vertex count.
			mesh.vertices  = vertices;
			mesh.normals   = normals;
			mesh.tangents  = tangents;
			mesh.triangles = triangles;
			mesh.uv        = uvs;
	}
}
