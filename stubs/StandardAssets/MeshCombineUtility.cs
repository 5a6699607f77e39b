// Stand-in for Unity's Standard Assets MeshCombineUtility, as CombineChildren uses it: merges meshes into one.
// It leaves out triangle strips (generateStrips is ignored) and takes each mesh as one sub-mesh.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Merges several meshes, each placed by its own matrix, into one mesh.
/// </summary>
public static class MeshCombineUtility
{
	/// <summary>
	/// One mesh to merge and where it goes.
	/// </summary>
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	/// <summary>
	/// A new mesh with the vertices of all the meshes (moved by their matrices), their uvs, and their triangles.
	/// </summary>
	public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		foreach (MeshInstance combine in combines)
		{
			if (combine.mesh == null)
			{
				continue;
			}
			int first = vertices.Count;
			foreach (Vector3 v in combine.mesh.vertices)
			{
				vertices.Add(combine.transform.MultiplyPoint3x4(v));
			}
			uv.AddRange(combine.mesh.uv);
			foreach (int i in combine.mesh.triangles)
			{
				triangles.Add(first + i);
			}
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.ToArray();
		mesh.triangles = triangles.ToArray();
		return mesh;
	}
}
