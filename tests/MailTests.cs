using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CALNEVEL;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public static class Mailbox
	{
		// The book's mail tab opened from the game screen and the mail's line tapped.
		public static void Open(MailInstance mail)
		{
			Assert.True(GameRun.Until(() => GameRun.Tap("HandbookTab")));
			Assert.True(GameRun.Until(() => GameRun.Tap("TabMail")));
			List<CmpMailItem> items = (List<CmpMailItem>)typeof(InnerScreenBook).GetField("_mailItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(InnerScreenBook.instance);
			GameRun.Tap(items.Single(i => i.mailItem == mail).BG_TinyButton.gameObject);
		}
	}

	// The mailbox in the book: MailDefs' welcome mail, delivered at sign-in, and its rewards retrieved once.
	[Collection("Game")]
	public class MailTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		static MailInstance Welcome()
		{
			return PlayerManager.MailBox.Single(m => m.defId == 1);
		}

		static int ItemCount(int itemDefId)
		{
			ItemInst item = PlayerManager.GetItemInstance(itemDefId);
			return item != null ? item.count : 0;
		}

		[Fact]
		public void WelcomeMailsRewardIsCollectedFromTheMailbox()
		{
			GameRun.ToGameScreen();
			long gems = PlayerManager.Gems;
			int items = ItemCount(0);
			Assert.True(Welcome().isNew && Welcome().HasAction);

			Mailbox.Open(Welcome());
			Assert.False(Welcome().isNew);
			// the mail's text is shown in the book's message label
			Assert.Equal(Welcome().Body, InnerScreenBook.instance.MessageBodyLabel_UILabel.text);
			Assert.NotEmpty(Welcome().Body);
			Assert.True(GameRun.Tap("Action1Button"));
			Assert.True(GameRun.Until(() => Welcome().dataManaged));

			// MailDefs' mail 1: 10 gems and 3 of item 0
			Assert.Equal(gems + 10, PlayerManager.Gems);
			Assert.Equal(items + 3, ItemCount(0));
			// once: the collect button and the loot's text are gone
			Assert.False(Welcome().HasAction);
			Assert.False(InnerScreenBook.instance.ActionDescriptionLabel_T.gameObject.activeInHierarchy);
			Assert.False(GameRun.Tap("Action1Button"));
			Rules.Settle();
			Assert.Equal(gems + 10, PlayerManager.Gems);
		}

		[Fact]
		public void WelcomeMailArrivesOnceAndIsGoneAfterTheRetentionDays()
		{
			GameRun.ToGameScreen();
			GameRun.Relaunch();
			Assert.Single(PlayerManager.MailBox, m => m.defId == 1);

			// MailDefs keeps mail 30 days
			JObject stored = ProgressRun.ServerPlayer();
			JObject welcome = stored["playerData"]["mailData"].Children<JObject>().Single(m => (int)m["defId"] == 1);
			welcome["createdAtUnixTimestamp"] = (int)welcome["createdAtUnixTimestamp"] - 31 * 86400;
			GameRun.Relaunch();
			Assert.DoesNotContain(PlayerManager.MailBox, m => m.defId == 1);
		}
	}
}
