using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A part of the HUD shown or hidden by ScreenHUD.ShowElementBits: it slides between its place and a place just
	/// off the nearest edge of the screen.
	/// </summary>
	public class HUDElement
	{
		public const float HIDE_DISTANCE = 200f;

		public ScreenHUD.HUDElementType type;
		public Transform transform;
		public Vector3 shownPos;
		public bool shown = true;

		public HUDElement(ScreenHUD.HUDElementType type, Transform transform)
		{
			this.type = type;
			this.transform = transform;
			shownPos = transform.localPosition;
		}

		public Vector3 HiddenPos()
		{
			Vector3 offset = transform.position - UI.main_T.position;
			Vector2 half = UI.cachedSize * 0.5f;
			Vector3 dir = Mathf.Abs(offset.x) / half.x > Mathf.Abs(offset.y) / half.y
				? new Vector3(Mathf.Sign(offset.x), 0f, 0f)
				: new Vector3(0f, Mathf.Sign(offset.y), 0f);
			return shownPos + dir * HIDE_DISTANCE;
		}

		// takes the current places of the elements of a type as the places they show at
		public static void UpdatePositionsOfType(ScreenHUD.HUDElementType type, Dictionary<ScreenHUD.HUDElementType, List<HUDElement>> elements)
		{
			List<HUDElement> ofType;
			if (elements.TryGetValue(type, out ofType))
			{
				for (int i = 0; i < ofType.Count; i++)
				{
					ofType[i].shownPos = ofType[i].transform.localPosition;
				}
			}
		}
	}
}
