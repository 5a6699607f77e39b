/*
 * On start, merges the meshes of enabled renderers on this object and its children into combined
 * meshes, one per shared material. Each mesh filter's mesh is filed under each of its materials,
 * with a matrix into this object's local space, and its renderer is disabled. Each group is then
 * built by MeshCombineUtility: onto this object itself when just one material exists, or else onto
 * a new child object per material.
 */
using UnityEngine;
using System.Collections;

[ AddComponentMenu("Mesh/Combine Children") ]
public class CombineChildren : MonoBehaviour {
	public bool generateTriangleStrips = true;

	// Use this for initialization
	void Start () {
		Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Hashtable materialToMeshCombiners = new Hashtable();
		foreach (MeshFilter filter in filters) {
			Renderer curRenderer = filter.renderer;
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance();
			instance.mesh = filter.sharedMesh;
			
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				// World-to-local times child-to-world maps the child's vertices into this object's
				// space, so the combined mesh lines up under this transform.
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
	
				Material[] materials = curRenderer.sharedMaterials;
				for (int m = 0; m < materials.Length; m++) {
					// Clamps the submesh index. For example, three materials on a two-submesh mesh
					// send material 2 to submesh 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
	
					ArrayList objects = materialToMeshCombiners[materials[m]] as ArrayList;
					if (objects != null) {
						objects.Add(instance);
					} else {
						objects = new ArrayList ();
						objects.Add(instance);
						materialToMeshCombiners.Add(materials[m], objects);
					}
				}
	
				// Disabled so the original geometry is not drawn alongside the combined mesh.
				curRenderer.enabled = false;
			}
		}

		foreach (DictionaryEntry de in materialToMeshCombiners) {
			ArrayList objects = de.Value as ArrayList;
			MeshCombineUtility.MeshInstance[] combines = objects.ToArray(typeof(MeshCombineUtility.MeshInstance)) as MeshCombineUtility.MeshInstance[];
			
			// Apply to us if there is only one renderer
			if (materialToMeshCombiners.Count == 1) {
				if (GetComponent(typeof(MeshFilter)) == null) {
					gameObject.AddComponent(typeof(MeshFilter));
				}
				if (!GetComponent("MeshRenderer")) {
					gameObject.AddComponent("MeshRenderer");
					}
				MeshFilter meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
				meshFilter.mesh = MeshCombineUtility.Combine(combines, generateTriangleStrips);
				renderer.material = (Material)de.Key;
				renderer.enabled = true;
			} else {
				// The reset local transform keeps the local-space vertices at their world
				// placement.
				GameObject go = new GameObject("Combined mesh");
				go.transform.parent = transform;
				
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent("MeshRenderer");	
				go.renderer.material = (Material)de.Key;
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(combines, generateTriangleStrips);
			}
		}
	}
}
