using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	[Collection("Game")]
	public class HostTests
	{
		// the host's `tap` takes only what is on top: the battle page's Adventure, not under the "Leaving?" popup of the
		// back button, whose own buttons are taken
		[Fact]
		public void ATapUnderAStandingPopupIsRefused()
		{
			ProgressRun.ToGameScreenClear();
			GameObject adventure = InnerScreenBattle.instance.Adventure_T.gameObject;
			Input.PressKey(KeyCode.Escape);
			Assert.True(GameRun.Until(() => Host.TakesClicks(adventure)));
			GameRun.Frames(1f);
			Input.PressKey(KeyCode.Escape);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupConfirm && UI.activePopup.state == UIBase.State.Active));
			Assert.False(Host.TakesClicks(adventure));
			Assert.True(Host.TakesClicks(((PopupConfirm)UI.activePopup).NoButton_TinyButton.gameObject));
		}

		// `tap ButtonChestsIcon` takes the shop's shortcuts on the shop page, not the battle page: slid off the screen
		[Fact]
		public void TheShopsShortcutsAreTakenOnTheShopPage()
		{
			ProgressRun.ToGameScreenClear();
			GameObject chests = CmpTopInfo.instance.ButtonChestsIcon_T.gameObject;
			Assert.False(Host.TakesClicks(chests));
			Assert.True(GameRun.Tap("ShopTab"));
			Assert.True(GameRun.Until(() => Host.TakesClicks(chests)));
		}
	}
}
