using UnityEngine;

namespace CALNEVEL
{
	// scrolls the texture of the UITexture on its GameObject (a moving background), speed in texture widths a second
	public class UITextureMover : MonoBehaviour
	{
		public Vector2 speed = new Vector2(0.02f, 0f);

		UITexture _texture;

		void LateUpdate()
		{
			if (_texture == null)
			{
				_texture = GetComponent<UITexture>();
			}
			Rect uv = _texture.uvRect;
			uv.x += speed.x * Time.unscaledDeltaTime;
			uv.y += speed.y * Time.unscaledDeltaTime;
			uv.x -= Mathf.Floor(uv.x);
			uv.y -= Mathf.Floor(uv.y);
			_texture.uvRect = uv;
		}
	}
}
