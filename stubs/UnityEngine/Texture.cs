// Part of the stand-in for the Unity engine: textures (Texture, Texture2D with real pixels, RenderTexture) and Sprite.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
		public int anisoLevel { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		private Color32[] _pixels;

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			_pixels = new Color32[width * height];
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])_pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != _pixels.Length)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			_pixels = (Color32[])colors.Clone();
		}

		// Uploads the pixels to the graphics card in the engine; there is none here, the pixels are already kept.
		public void Apply()
		{
		}
	}

	public class RenderTexture : Texture
	{
	}

	public sealed class Sprite : Object
	{
		private Texture2D _texture;
		private Rect _rect;
		private Vector2 _pivot;
		private float _pixelsPerUnit;

		private Sprite()
		{
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s._texture = texture;
			s._rect = rect;
			s._pivot = pivot;
			s._pixelsPerUnit = pixelsPerUnit;
			s.name = texture != null ? texture.name : "";
			return s;
		}

		public Texture2D texture { get { return _texture; } }

		// Local bounds in world units, around the pivot.
		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(_rect.width, _rect.height) / _pixelsPerUnit;
				Vector2 center = new Vector2((0.5f - _pivot.x) * size.x, (0.5f - _pivot.y) * size.y);
				return new Bounds(center, new Vector3(size.x, size.y, 0.2f));
			}
		}
	}
}
