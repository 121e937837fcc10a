using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The hand that points the player at a UI element in tips (UI.guideHand). PointAt shows it moving to the target,
	/// bobbing there and following it, until the player's touch reaches the element to pass (a tap on it, or any touch
	/// on it with EndOnHover).
	/// Prefab Resources/UI/Components/CmpGuideHand: children "Hand" (UISprite) and "Shield" (UISprite dimming the screen).
	/// </summary>
	public class UIGuideHand
	{
		public const float MOVE_TIME = 0.4f;
		public const float BOB_SPEED = 6f;
		public const float BOB_HEIGHT = 4f;

		Transform _root;
		Transform _hand;
		Transform _shield;
		float _bobTime;
		Vector3 _target;

		public bool IsActive { get { return _root != null && _root.gameObject.activeSelf; } }

		public void Init(Transform root)
		{
			_root = root;
			_root.name = "CmpGuideHand";
			_hand = root.Find("Hand");
			_shield = root.Find("Shield");
		}

		public void Hide()
		{
			_root.gameObject.SetActive(false);
		}

		public void Tick(float dt)
		{
			_bobTime += dt;
			_hand.position = _target;
			_hand.localPosition += new Vector3(0f, Mathf.Abs(Mathf.Sin(_bobTime * BOB_SPEED)) * BOB_HEIGHT, 0f);
		}

		public IEnumerator PointAt(Component target, GuideHandFlags flags)
		{
			return PointAt(target.transform, target.transform, flags);
		}

		public IEnumerator PointAt(Transform pointTarget, Transform passTarget, GuideHandFlags flags)
		{
			return PointAt(() => pointTarget != null ? (Vector3?)pointTarget.position : null, passTarget, flags);
		}

		// points at the position given each frame (null when the target is gone) until the pass target is tapped
		public IEnumerator PointAt(Func<Vector3?> targetPos, Transform passTarget, GuideHandFlags flags)
		{
			Vector3? first = targetPos();
			if (first == null)
			{
				yield break;
			}
			_root.gameObject.SetActive(true);
			_shield.gameObject.SetActive((flags & GuideHandFlags.HideShield) == 0);
			Vector3 start = (flags & GuideHandFlags.FromCenter) != 0 ? UI.camera.transform.position : first.Value;
			for (float t = 0f; t < MOVE_TIME; t += Time.unscaledDeltaTime)
			{
				Vector3? pos = targetPos();
				if (pos == null)
				{
					break;
				}
				_target = Vector3.Lerp(start, pos.Value, t / MOVE_TIME);
				yield return null;
			}
			while (passTarget != null)
			{
				Vector3? pos = targetPos();
				if (pos == null)
				{
					break;
				}
				_target = pos.Value;
				// a target only hidden (the credits over its screen) keeps the hand waiting, out of sight, until it shows again
				bool shown = passTarget.gameObject.activeInHierarchy;
				_root.gameObject.SetActive(shown);
				// a touch reaches the target when NGUI's touch is on it (or on the button it is drawn on), not on what lies
				// over it
				GameObject pressed = UICamera.hoveredObject;
				bool over = pressed != null && (pressed.transform.IsChildOf(passTarget) || passTarget.IsChildOf(pressed.transform));
				if (shown && over && ((flags & GuideHandFlags.EndOnHover) != 0 || Input.GetMouseButtonDown(0)))
				{
					// the finger lifted first, so that the tip goes on after the button's click (a tab's page filled)
					while (Input.GetMouseButton(0))
					{
						yield return null;
					}
					break;
				}
				yield return null;
			}
			Hide();
		}
	}
}
