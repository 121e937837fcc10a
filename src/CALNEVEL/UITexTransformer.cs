using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Zooms the texture of the UITexture on its GameObject around a point: scale 1 shows the whole texture,
	/// a smaller scale shows a larger area (its edges clamped), e.g. to close the hole of the HUD's circle wipe.
	/// </summary>
	public class UITexTransformer : MonoBehaviour
	{
		public float scale = 1f;
		public Vector2 center = new Vector2(0.5f, 0.5f); // in texture coordinates

		UITexture _texture;

		void LateUpdate()
		{
			if (_texture == null)
			{
				_texture = GetComponent<UITexture>();
			}
			float size = 1f / Mathf.Max(scale, 0.001f);
			_texture.uvRect = new Rect(center.x - size * 0.5f, center.y - size * 0.5f, size, size);
		}
	}
}
