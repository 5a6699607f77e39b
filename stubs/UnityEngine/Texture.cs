// Stand-in for the Unity engine: textures. A Texture2D keeps its pixels in memory; a MovieTexture only keeps time; nothing is shown.

namespace UnityEngine
{
	/// <summary>
	/// Base of the image assets.
	/// </summary>
	public class Texture : Object
	{
	}

	/// <summary>
	/// A readable image of width x height pixels, row by row from the bottom; blank ones are transparent.
	/// </summary>
	public class Texture2D : Texture
	{
		Color[] pixels;

		public int width { get; private set; }

		public int height { get; private set; }

		/// <summary>
		/// A blank 64 x 64 texture (what a placeholder asset is).
		/// </summary>
		public Texture2D() : this(64, 64)
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		/// <summary>
		/// Writes the block of w x h colors at (x, y); the parts outside the texture are dropped.
		/// </summary>
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					if (x + i >= 0 && x + i < width && y + j >= 0 && y + j < height)
					{
						pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
					}
				}
			}
		}

		/// <summary>
		/// Would upload the pixels to the graphics card; there is none.
		/// </summary>
		public void Apply()
		{
		}
	}

	/// <summary>
	/// A movie that shows nothing: once played, it runs for a few seconds of game time and then stops by itself.
	/// </summary>
	public class MovieTexture : Texture
	{
		const float Duration = 3f;

		float startedAt = float.NegativeInfinity;

		public void Play()
		{
			startedAt = Time.time;
		}

		public bool isPlaying
		{
			get { return Time.time - startedAt < Duration; }
		}
	}
}
