using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A bigger look at a monster of the bestiary: its large portrait, name, subtitle and description.
	/// </summary>
	public class PopupMonsterPrev : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UISprite MonsterIcon_UISprite;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public UILabel Subtitle_UILabel;
		[NonSerialized] public UILabel Description_UILabel;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			MonsterDef def = (request as PopupMonsterRequest).monsterDef;
			MonsterIcon_UISprite.spriteName = def.IconLarge;
			MonsterIcon_UISprite.MakePixelPerfect();
			Name_UILabel.text = def.Name;
			Subtitle_UILabel.text = def.SubTitle;
			Description_UILabel.text = def.Description;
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
