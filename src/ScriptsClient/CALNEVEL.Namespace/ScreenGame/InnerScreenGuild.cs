using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The guild screen, held by the game screen: the members of the player's guild, each a button that opens their
	// details; a notice when the player has no guild. It follows the player's guild as it is joined (an invite accepted)
	// or left. Children: "MembersGrid" (UIGrid) holding copies (named "Member") of its inactive child "MemberTemplate"
	// (UILabel, TinyButton, BoxCollider2D), and "NoGuild" (shown without a guild).
	public class InnerScreenGuild : UIInnerScreen
	{
		public static InnerScreenGuild instance;

		[NonSerialized] public UIGrid MembersGrid_UIGrid;
		[NonSerialized] public Transform MemberTemplate_T;
		[NonSerialized] public Transform NoGuild_T;

		List<GameObject> _memberEntries = new List<GameObject>();
		GuildData _shownGuild;

		void Awake()
		{
			instance = this;
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			MembersGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenGuild", "MembersGrid_UIGrid", d);
			MemberTemplate_T = InstaFinderUtils.SetField<Transform>("InnerScreenGuild", "MemberTemplate_T", d);
			NoGuild_T = InstaFinderUtils.SetField<Transform>("InnerScreenGuild", "NoGuild_T", d);
			MemberTemplate_T.gameObject.SetActive(false);
			RefreshMainContent();
		}

		void Update()
		{
			if (PlayerManager.GuildData != _shownGuild)
			{
				RefreshMainContent();
			}
		}

		public override void Init()
		{
			base.Init();
			RefreshMainContent();
		}

		public void RefreshMainContent()
		{
			for (int i = 0; i < _memberEntries.Count; i++)
			{
				_memberEntries[i].transform.SetParent(null);
				Destroy(_memberEntries[i]);
			}
			_memberEntries.Clear();
			GuildData guild = PlayerManager.GuildData;
			_shownGuild = guild;
			bool hasGuild = guild != null && guild.members != null;
			NoGuild_T.gameObject.SetActive(!hasGuild);
			if (!hasGuild)
			{
				return;
			}
			for (int i = 0; i < guild.members.Length; i++)
			{
				GuildMemberData member = guild.members[i];
				GameObject entry = Instantiate(MemberTemplate_T.gameObject, MembersGrid_UIGrid.transform);
				entry.name = "Member";
				entry.SetActive(true);
				entry.GetComponent<UILabel>().text = member.displayData.name + "  " + member.rank.Localized();
				entry.GetComponent<TinyButton>().clickCallback = () => UI.ShowMemberDetailsPopup(member, null);
				_memberEntries.Add(entry);
			}
			MembersGrid_UIGrid.Reposition();
		}

		public void RemovedFromGuild()
		{
			RefreshMainContent();
			ScreenGame.instance.CenterTo(InnerScreenType.InnerScreenInventory);
		}
	}
}
