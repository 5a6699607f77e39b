// Stand-in for the Unity engine: meshes and mesh filters. They keep their vertex arrays; nothing is drawn.

namespace UnityEngine
{
	/// <summary>
	/// Vertices, texture coordinates and triangles (one sub-mesh). The arrays are copied in and out, as in Unity.
	/// </summary>
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];

		/// <summary>
		/// The filter whose own copy this is (see MeshFilter.mesh).
		/// </summary>
		internal MeshFilter owner;

		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set { verts = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uvs.Clone(); }
			set { uvs = (Vector2[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set { tris = (int[])value.Clone(); }
		}

		public int subMeshCount
		{
			get { return 1; }
		}

		/// <summary>
		/// The blank mesh of a MeshFilter that has none: a unit quad in the xy plane.
		/// </summary>
		internal static Mesh Quad()
		{
			Mesh m = new Mesh();
			m.verts = new Vector3[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
			m.uvs = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
			m.tris = new int[] { 0, 2, 1, 2, 3, 1 };
			return m;
		}
	}

	/// <summary>
	/// Holds the mesh a MeshRenderer would draw.
	/// </summary>
	public class MeshFilter : Component
	{
		Mesh shared;

		/// <summary>
		/// This filter's own copy of its mesh, made on the first read (a quad if it has none).
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (shared == null || !ReferenceEquals(shared.owner, this))
				{
					shared = shared == null ? Mesh.Quad() : new Mesh { vertices = shared.vertices, uv = shared.uv, triangles = shared.triangles };
					shared.owner = this;
				}
				return shared;
			}
			set { shared = value; }
		}

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; }
		}
	}
}
