// Stand-in for the Unity engine: renderers. They keep their materials and enabled flag and draw nothing.

namespace UnityEngine
{
	/// <summary>
	/// What draws an object; here it only holds its material and whether it is on.
	/// </summary>
	public class Renderer : Component
	{
		Material shared;

		public bool enabled { get; set; } = true;

		/// <summary>
		/// This renderer's own copy of its material, made on the first read (from a blank one if it has none).
		/// </summary>
		public Material material
		{
			get { return Material.Instance(ref shared, this); }
			set { shared = value; }
		}

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; }
		}

		public Material[] sharedMaterials
		{
			get { return shared == null ? new Material[0] : new Material[] { shared }; }
		}
	}

	/// <summary>
	/// The renderer of a mesh (the one MeshFilter holds).
	/// </summary>
	public class MeshRenderer : Renderer
	{
	}
}
