// Part of the stand-in for the Unity engine: renderers (Renderer, SpriteRenderer, LineRenderer), materials and shaders, held as plain state.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

		public static int PropertyToID(string name)
		{
			int id;
			if (!_ids.TryGetValue(name, out id))
			{
				id = _ids.Count + 1;
				_ids[name] = id;
			}
			return id;
		}
	}

	public class Material : Object
	{
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, object> _values = new Dictionary<int, object>();

		public void Clear()
		{
			_values.Clear();
		}

		public void SetFloat(int nameID, float value)
		{
			_values[nameID] = value;
		}

		public void SetVector(int nameID, Vector4 value)
		{
			_values[nameID] = value;
		}

		public void SetTexture(int nameID, Texture value)
		{
			_values[nameID] = value;
		}
	}

	public class Renderer : Component
	{
		[SerializeField]
		internal bool m_Enabled = true;
		[SerializeField]
		internal int m_SortingOrder;
		[SerializeField]
		internal string m_SortingLayerName = "Default";
		[SerializeField]
		internal Material m_Material;
		private readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}

		public Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public void GetPropertyBlock(MaterialPropertyBlock properties)
		{
			properties._values.Clear();
			foreach (KeyValuePair<int, object> entry in _block._values)
			{
				properties._values[entry.Key] = entry.Value;
			}
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			_block._values.Clear();
			foreach (KeyValuePair<int, object> entry in properties._values)
			{
				_block._values[entry.Key] = entry.Value;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField]
		internal Sprite m_Sprite;
		[SerializeField]
		internal Color m_Color = Color.white;
		[SerializeField]
		internal bool m_FlipX;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public bool flipX
		{
			get { return m_FlipX; }
			set { m_FlipX = value; }
		}

		// World bounds of the drawn sprite; an empty box at the object's position without one.
		public Bounds bounds
		{
			get
			{
				if (m_Sprite == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = m_Sprite.bounds;
				Vector3 c = local.center;
				if (m_FlipX)
				{
					c.x = -c.x;
				}
				Transform t = transform;
				Bounds world = new Bounds(t.TransformPoint(c), Vector3.zero);
				Vector3 e = local.extents;
				for (int i = 0; i < 4; i++)
				{
					world.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, 0f)));
				}
				return world;
			}
		}
	}

	public class LineRenderer : Renderer
	{
		[SerializeField]
		internal Vector3[] m_Positions = new Vector3[0];

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { System.Array.Resize(ref m_Positions, value); }
		}

		public void SetPositions(Vector3[] positions)
		{
			System.Array.Copy(positions, m_Positions, System.Math.Min(positions.Length, m_Positions.Length));
		}
	}
}
