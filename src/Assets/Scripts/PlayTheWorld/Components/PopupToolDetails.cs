using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The details of a tool of the inventory: name, icon, description and level, with the modification it has on.
	/// </summary>
	public class PopupToolDetails : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public TinyLabel Name_TinyLabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite Frame_UISprite;
		[NonSerialized] public UILabel DescLineOne_UILabel;
		[NonSerialized] public UILabel DescLineTwo_UILabel;
		[NonSerialized] public UILabel ModName_UILabel;
		[NonSerialized] public UILabel Cooldown_UILabel;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		UIDetailsRefs _refs;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
			_refs = new UIDetailsRefs
			{
				nameLabel = Name_UILabel, nameTinyLabel = Name_TinyLabel, icon = Icon_UISprite, frame = Frame_UISprite,
				descLineOne = DescLineOne_UILabel, descLineTwo = DescLineTwo_UILabel
			};
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			ToolInst tool = (request as UIShowToolDetailsRequest).toolInst;
			tool.SetUIInfoDetails(_refs, PlayerManager.CurrentClassInst);
			ToolModDef mod = DefManager.GetToolModDef<ToolModDef>(tool.equippedModDefId);
			ModName_UILabel.text = mod != null ? mod.Name : string.Empty;
			Cooldown_UILabel.text = mod != null ? mod.cooldown.ToString() : string.Empty;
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
