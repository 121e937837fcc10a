using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The guild icons and what unlocks each one; a tap shows an icon's requirement. Once closed, the popup it was
	/// opened from (returnRequest) comes back. Children: "IconsGrid" (UIGrid) holding "IconTemplate" (UISprite,
	/// TinyButton), a button copied per icon (named "GuildIcon").
	/// </summary>
	public class PopupGuildIconSelector : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UIGrid IconsGrid_UIGrid;
		[NonSerialized] public Transform IconTemplate_T;
		[NonSerialized] public UISprite Selected_UISprite;
		[NonSerialized] public UILabel Requirement_UILabel;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		List<GameObject> _rows = new List<GameObject>();
		UIRequest _returnRequest;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
			IconTemplate_T.gameObject.SetActive(false);
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_returnRequest = (request as UIGuildIconRequest).returnRequest;
			GuildIconDef[] icons = DefManager.GetGuildIcons();
			if (_rows.Count == 0)
			{
				for (int i = 0; i < icons.Length; i++)
				{
					GuildIconDef icon = icons[i];
					GameObject row = Instantiate(IconTemplate_T.gameObject, IconsGrid_UIGrid.transform);
					row.name = "GuildIcon";
					row.SetActive(true);
					row.GetComponent<UISprite>().spriteName = icon.IconName;
					row.GetComponent<TinyButton>().clickCallback = () => ShowIcon(icon);
					_rows.Add(row);
				}
				IconsGrid_UIGrid.Reposition();
			}
			if (icons.Length > 0)
			{
				ShowIcon(icons[0]);
			}
		}

		void ShowIcon(GuildIconDef icon)
		{
			Selected_UISprite.spriteName = icon.IconName;
			Requirement_UILabel.text = icon.LocalizedRequirementMessage;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			if (_returnRequest != null)
			{
				UI.PopupRequests.Enqueue(_returnRequest);
				_returnRequest = null;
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
