using System;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A button on a GameObject with a BoxCollider2D and a UISprite: NGUI's UICamera sends it OnPress and OnClick.
	/// Calls clickCallback on a click, longPressCallback once the press has been held long enough, and counts holdTime
	/// while pressed. A disabled button shows grey (or its disabled sprite) and only plays the negative click.
	/// </summary>
	public class TinyButton : MonoBehaviour
	{
		public const float LONG_PRESS_TIME = 0.5f;

		public SoundFXType clickSound = SoundFXType.UiClickPositive;

		[NonSerialized] public Action clickCallback;
		[NonSerialized] public Action longPressCallback;
		[NonSerialized] public float holdTime;
		[NonSerialized] public bool isEnabled = true;

		UISprite _sprite;
		string _enabledSprite;
		string _disabledSprite;
		bool _pressed;
		bool _longPressed;
		bool _initialized;

		void Awake()
		{
			Initialize();
		}

		public void Initialize()
		{
			_sprite = GetComponent<UISprite>();
			if (_sprite != null)
			{
				_enabledSprite = _sprite.spriteName;
			}
			_pressed = false;
			holdTime = 0f;
			_initialized = true;
		}

		public void Subscribe(Action callback, SoundFXType sound = SoundFXType.UiClickPositive)
		{
			clickCallback = callback;
			clickSound = sound;
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		public void SetDisabledSprite(string spriteName)
		{
			_disabledSprite = spriteName;
		}

		public void EnableButton(bool enable)
		{
			if (!_initialized)
			{
				Initialize();
			}
			isEnabled = enable;
			if (_sprite != null)
			{
				if (!string.IsNullOrEmpty(_disabledSprite))
				{
					_sprite.spriteName = enable ? _enabledSprite : _disabledSprite;
				}
				_sprite.color = enable ? Colors.NORMAL_COLOR : Colors.DISABLED_COLOR;
			}
		}

		// shows a tab button as selected or not, by the given sprite changes
		public void Select(bool selected, Action<UISprite> onSelected, Action<UISprite> onUnselected)
		{
			if (!_initialized)
			{
				Initialize();
			}
			Action<UISprite> change = selected ? onSelected : onUnselected;
			if (change != null && _sprite != null)
			{
				change(_sprite);
			}
		}

		void OnPress(bool isPressed)
		{
			_pressed = isPressed && isEnabled;
			if (isPressed)
			{
				_longPressed = false;
			}
			holdTime = 0f;
		}

		void OnClick()
		{
			if (_longPressed)
			{
				_longPressed = false;
				return;
			}
			if (!isEnabled || clickCallback == null)
			{
				Audio.PlaySound(SoundFXType.UiClickNegative);
				return;
			}
			Audio.PlaySound(clickSound);
			clickCallback();
		}

		void Update()
		{
			if (!_pressed)
			{
				return;
			}
			holdTime += Time.unscaledDeltaTime;
			if (!_longPressed && longPressCallback != null && holdTime >= LONG_PRESS_TIME)
			{
				_longPressed = true;
				longPressCallback();
			}
		}

		void OnDisable()
		{
			_pressed = false;
			holdTime = 0f;
		}
	}
}
