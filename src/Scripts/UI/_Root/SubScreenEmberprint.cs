using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The emberprint bonuses sub screen of an outpost: the bonuses rolled at this station (one, or two by the defs'
	/// twoBonusChance; at a looping station a looping and a dragon bonus) are shown, and the player gets them on
	/// continuing; onClosed then runs once. Children: "BGDim" (UISprite), "Main" holding "BonusGrid" (UIGrid) with
	/// "BonusTemplate" (UISprite), copied per bonus (named "Bonus"), and "ContinueButton" (TinyButton).
	/// </summary>
	public class SubScreenEmberprint : UIBase
	{
		public static Action onClosed;

		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Main_T;
		[NonSerialized] public UIGrid BonusGrid_UIGrid;
		[NonSerialized] public Transform BonusTemplate_T;
		[NonSerialized] public TinyButton ContinueButton_TinyButton;

		List<EmberBonusDef> _bonuses = new List<EmberBonusDef>();
		List<GameObject> _icons = new List<GameObject>();

		void Awake()
		{
			InstaFindFields();
			BonusTemplate_T.gameObject.SetActive(false);
			ContinueButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			EmberprintBonusDefs defs = Game.emberBonuses;
			_bonuses.Clear();
			if (Emberprint.instance != null && Emberprint.instance.currentNodeCmp != null && Emberprint.instance.currentNodeCmp.loopBonusPrint)
			{
				_bonuses.AddRange(defs.Roll(EmberBonusType.Loop, 1));
				_bonuses.AddRange(defs.Roll(EmberBonusType.Dragon, 1));
			}
			else
			{
				_bonuses.AddRange(defs.Roll(EmberBonusType.Normal, UnityEngine.Random.Range(0f, 100f) < defs.twoBonusChance ? 2 : 1));
			}
			for (int i = 0; i < _icons.Count; i++)
			{
				_icons[i].transform.SetParent(null);
				Destroy(_icons[i]);
			}
			_icons.Clear();
			for (int i = 0; i < _bonuses.Count; i++)
			{
				GameObject icon = Instantiate(BonusTemplate_T.gameObject, BonusGrid_UIGrid.transform);
				icon.name = "Bonus";
				icon.SetActive(true);
				icon.GetComponent<UISprite>().spriteName = _bonuses[i].iconString;
				_icons.Add(icon);
			}
			BonusGrid_UIGrid.Reposition();
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			yield return MoveInCR(Main_T);
		}

		public override IEnumerator TransOutCR()
		{
			StartCoroutine(FadeOutDimCR(BGDim_UISprite));
			yield return MoveOutCR(Main_T);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			Game.emberBonuses.ApplyToPlayer(_bonuses);
			_bonuses.Clear();
			Action closed = onClosed;
			onClosed = null;
			if (closed != null)
			{
				closed();
			}
		}
	}
}
