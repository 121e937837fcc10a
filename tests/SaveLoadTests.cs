using System;
using System.IO;
using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Game's local save files: the platform data (the device's account guid) and the local data kept between starts.
	[Collection("Game")]
	public class SaveLoadTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		[Fact]
		public void PlatformDataKeepsTheAccountButNotTheNewFlag()
		{
			Rules.NewGame();
			Game.SavePlatformData(new PlatformSaveData { guid = "a-guid", linked = true, isNew = true });
			PlatformSaveData read = Game.LoadDataFile<PlatformSaveData>(Path.Combine(Application.persistentDataPath, "save.dat"), true);
			Assert.Equal("a-guid", read.guid);
			Assert.True(read.linked);
			Assert.False(read.isNew);
		}

		[Fact]
		public void LosingFocusSavesTheLocalDataForTheNextStart()
		{
			Game game = Rules.NewGame();
			Game.localDataInstance.seenNewsIds.Add(12);
			Game.localDataInstance.closedNamePopup = true;
			game.gameObject.SendMessage("OnApplicationFocus", false, SendMessageOptions.RequireReceiver);
			LocalData read = Game.LoadNotificationDataFromDisk();
			Assert.Contains(12, read.seenNewsIds);
			Assert.True(read.closedNamePopup);
		}
	}
}
