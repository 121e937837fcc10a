using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// A guild the game knows (the player's own, or the one the player applied to): its members with their rank,
	// level and class. A tap on a member shows their details, and this popup again after.
	// Children: "MembersGrid" (UIGrid) holding "MemberTemplate" (UILabel, TinyButton), a row copied per member
	// (named "Member").
	public class PopupGuildDetails : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel MemberCount_UILabel;
		[NonSerialized] public UIGrid MembersGrid_UIGrid;
		[NonSerialized] public Transform MemberTemplate_T;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		List<GameObject> _rows = new List<GameObject>();

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
			MemberTemplate_T.gameObject.SetActive(false);
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			int guildId = (request as UIGuildDetailsPopupRequest).guildId;
			GuildData pending = PlayerManager.PendingApplicationGuildData;
			GuildData guild = PlayerManager.IsInGuild() && PlayerManager.GuildData.id == guildId ? PlayerManager.GuildData
				: pending != null && pending.id == guildId ? pending : null;
			for (int i = 0; i < _rows.Count; i++)
			{
				_rows[i].transform.SetParent(null);
				Destroy(_rows[i]);
			}
			_rows.Clear();
			GuildMemberData[] members = guild != null && guild.members != null ? guild.members : new GuildMemberData[0];
			MemberCount_UILabel.text = members.Length.ToString();
			for (int i = 0; i < members.Length; i++)
			{
				GuildMemberData member = members[i];
				GameObject row = Instantiate(MemberTemplate_T.gameObject, MembersGrid_UIGrid.transform);
				row.name = "Member";
				row.SetActive(true);
				row.GetComponent<UILabel>().text = member.displayData.name + "  " + member.rank.Localized() + "  "
					+ LocalizationManager.GetLevelAndClassString(member.displayData.level, member.displayData.classDefId);
				row.GetComponent<TinyButton>().clickCallback = () => UI.ShowMemberDetailsPopup(member, request);
				_rows.Add(row);
			}
			MembersGrid_UIGrid.Reposition();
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
