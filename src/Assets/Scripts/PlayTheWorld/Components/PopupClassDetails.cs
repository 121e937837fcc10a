using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The details of a character class of the inventory: name, icon and level, or what unlocks it if not owned yet.
	/// </summary>
	public class PopupClassDetails : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public TinyLabel Name_TinyLabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite Frame_UISprite;
		[NonSerialized] public UILabel DescLineOne_UILabel;
		[NonSerialized] public UILabel DescLineTwo_UILabel;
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
			CharacterClassDef def = (request as ClassDetailsRequest).item.characterClassDef;
			CharacterClassInst inst = PlayerManager.GetClassInstance(def.id);
			def.SetUIInfoDetails(_refs, inst);
			string unlockText;
			if (inst == null && !def.CanEquip(PlayerManager.CurrentClassInst, out unlockText))
			{
				DescLineTwo_UILabel.text = unlockText;
			}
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
