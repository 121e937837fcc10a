using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A line of the HUD telling of a loot just picked up: it slides in from the side in its row, stays a moment,
	/// slides out and reports it finished. Prefab Resources/UI/Components/CmpLootSlideout: children "Icon" (UISprite)
	/// and "Name" (UILabel, TinyLabel).
	/// </summary>
	public class CmpLootSlideout : TinyCmp
	{
		public enum SlideoutState
		{
			SlidingIn,
			Showing,
			SlidingOut
		}

		const string CMP_NAME = "CmpLootSlideout";
		public const float ROW_HEIGHT = 16f;
		public const float SLIDE_DISTANCE = 160f;
		public const float SLIDE_TIME = 0.2f;
		public const float SHOW_TIME = 2f;
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public TinyLabel Name_TinyLabel;
		[NonSerialized] public SlideoutState currentState;

		Action<CmpLootSlideout> _onFinished;
		Coroutine _routine;

		public static CmpLootSlideout Spawn(Transform parent, string name)
		{
			CmpLootSlideout cmp = UIComponents.ObjFromPrefab<CmpLootSlideout>(ref prefab, CMP_NAME, parent) as CmpLootSlideout;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", dic);
				cmp.Name_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Name_UILabel", dic);
				cmp.Name_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Name_TinyLabel", dic);
			}
			cmp.gameObject.name = name;
			return cmp;
		}

		static Vector3 RowPos(int index)
		{
			return new Vector3(0f, -ROW_HEIGHT * index, 0f);
		}

		public void SetContent(ILootDrop lootDrop, int index, Action<CmpLootSlideout> onFinished)
		{
			_onFinished = onFinished;
			Icon_UISprite.atlas = lootDrop.GetLootDropBigIconAtlas();
			Icon_UISprite.spriteName = lootDrop.GetLootDropIconSpriteName();
			Name_UILabel.text = lootDrop.GetLootDropName();
			Name_TinyLabel.SetColorAndStroke(lootDrop.GetLootDropNameColorType(), lootDrop.GetLootDropNameStrokeType());
			_routine = Game.StartCR(ShowCR(index));
		}

		IEnumerator ShowCR(int index)
		{
			currentState = SlideoutState.SlidingIn;
			Vector3 row = RowPos(index);
			yield return Coroutines.Move(transform, row + new Vector3(SLIDE_DISTANCE, 0f, 0f), row, SLIDE_TIME);
			currentState = SlideoutState.Showing;
			yield return new WaitForSeconds(SHOW_TIME);
			SlideOut();
		}

		public void SlideOut()
		{
			if (currentState == SlideoutState.SlidingOut)
			{
				return;
			}
			currentState = SlideoutState.SlidingOut;
			Game.StopCR(_routine);
			_routine = Game.StartCR(SlideOutCR());
		}

		IEnumerator SlideOutCR()
		{
			yield return Coroutines.Move(transform, transform.localPosition, transform.localPosition + new Vector3(SLIDE_DISTANCE, 0f, 0f), SLIDE_TIME);
			Action<CmpLootSlideout> onFinished = _onFinished;
			_onFinished = null;
			if (onFinished != null)
			{
				onFinished(this);
			}
			Destroy();
		}

		// moves to a row higher up when a line above has gone
		public void MoveUp(int index)
		{
			if (currentState == SlideoutState.Showing)
			{
				Game.StartCR(Coroutines.Move(transform, transform.localPosition, RowPos(index), SLIDE_TIME));
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
