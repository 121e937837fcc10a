using System;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Base of the inventory slots: the item shown (data) for a character class, and the slot's button, whose clicks
	/// and long presses go to the callbacks the owner sets. Clicks closer than CLICK_COOLDOWN are ignored.
	/// </summary>
	public abstract class BaseSlot : TinyCmp
	{
		public const float CLICK_COOLDOWN = 0.2f;

		[NonSerialized] public IInventoryItem data;
		[NonSerialized] public CharacterClassInst classInst;

		protected float lastClick;

		TinyButton _button;
		Action _clickCallback;
		Action _longPressCallback;

		protected void SetButtonReference(TinyButton button)
		{
			_button = button;
			_button.clickCallback = OnClick;
			_button.longPressCallback = _longPressCallback != null ? new Action(OnLongPress) : null;
		}

		public virtual void SetContent(IInventoryItem data, CharacterClassInst character)
		{
			this.data = data;
			classInst = character;
		}

		public void SetClickCallback(Action callback)
		{
			_clickCallback = callback;
		}

		public void SetLongPressCallback(Action callback)
		{
			_longPressCallback = callback;
			if (_button != null)
			{
				_button.longPressCallback = callback != null ? new Action(OnLongPress) : null;
			}
		}

		void OnClick()
		{
			if (Time.unscaledTime - lastClick < CLICK_COOLDOWN)
			{
				return;
			}
			lastClick = Time.unscaledTime;
			if (_clickCallback != null)
			{
				_clickCallback();
			}
		}

		void OnLongPress()
		{
			if (_longPressCallback != null)
			{
				_longPressCallback();
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			data = null;
			classInst = null;
			_clickCallback = null;
			_longPressCallback = null;
		}
	}
}
