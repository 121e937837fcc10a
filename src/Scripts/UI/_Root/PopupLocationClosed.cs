using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Tells the player that a place of the map (a map node) can't be entered now: its area's name and an Okay button.
	/// </summary>
	public class PopupLocationClosed : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Location_UILabel;
		[NonSerialized] public TinyButton OkButton_TinyButton;

		void Awake()
		{
			InstaFindFields();
			OkButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			MapNodeDef node = Map.CurrentMap.GetMapNode((request as PopupLocationClosedRequest).nodeDefId);
			MapAreaDef area = node != null ? Map.CurrentMap.GetMapArea(node.areaId) : null;
			Location_UILabel.text = area != null ? area.Name : string.Empty;
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			Window_T.Pop(0.15f, 0.15f);
			yield return new WaitForSeconds(windowTransSpeed);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutDimCR(BGDim_UISprite);
		}
	}
}
