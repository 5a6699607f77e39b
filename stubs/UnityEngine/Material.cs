// Stand-in for the Unity engine: materials. They keep the colors, textures and offsets set on them; no shader runs.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Named shader properties (colors, textures, texture offsets) and a render queue.
	/// </summary>
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		/// <summary>
		/// The renderer or GUIText whose own copy this is (see Instance).
		/// </summary>
		Object owner;

		public int renderQueue;

		public Material()
		{
		}

		public Material(Material source)
		{
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			renderQueue = source.renderQueue;
			name = source.name;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			colors.TryGetValue(propertyName, out c);
			return c;
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			textures.TryGetValue(propertyName, out t);
			return t;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			textures[propertyName] = texture;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			offsets[propertyName] = offset;
		}

		/// <summary>
		/// The material m as owner's own copy: m itself once it is, else a copy of m (or a blank material)
		/// that m is set to. A clone made by Instantiate still points at the original's copy, so it gets its own.
		/// </summary>
		internal static Material Instance(ref Material m, Object owner)
		{
			if (m == null || !ReferenceEquals(m.owner, owner))
			{
				m = m == null ? new Material() : new Material(m);
				m.owner = owner;
			}
			return m;
		}
	}
}
