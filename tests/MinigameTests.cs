using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Archery's scoring: what a hit on a target is worth (scores: basic 10, rare 25, mythic 50, legendary 100).
	[Collection("Game")]
	public class MinigameTests
	{
		static void NewArchery()
		{
			Archery.curDataFile = ScriptableObject.CreateInstance<ArcheryDefs>();
			Archery.archeryDef = new ArcheryDef();
			Archery.info = new Archery.Info();
		}

		[Fact]
		public void HitIsWorthTheTargetScoreTimesTheRowAndHowNearTheCenter()
		{
			NewArchery();
			Assert.Equal(25f, Archery.GetHitWorth(0.5f, 2f, ArcheryTargetRarity.Rare));
			Assert.Equal(1, Archery.info.hitStreak);
		}

		[Fact]
		public void BullseyesInARowRaiseEachHitsWorthUntilOneMisses()
		{
			NewArchery();
			Assert.Equal(30f, Archery.GetHitWorth(1f, 1f, ArcheryTargetRarity.Basic, true));
			Assert.Equal(40f, Archery.GetHitWorth(1f, 1f, ArcheryTargetRarity.Basic, true));
			Assert.Equal(10f, Archery.GetHitWorth(1f, 1f, ArcheryTargetRarity.Basic, false));
			Assert.Equal(30f, Archery.GetHitWorth(1f, 1f, ArcheryTargetRarity.Basic, true));
			Assert.Equal(3, Archery.info.totalBullseyes);
		}
	}
}
