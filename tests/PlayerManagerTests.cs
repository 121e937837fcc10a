using System;
using System.Collections.Generic;
using CALNEVEL;
using Xunit;

namespace Tests
{
	// PlayerManager's rules on a new player's data: gold and its wallet, gear space, items and what they are used for,
	// gear equipped or deleted. A new player has 100 gold, the first wallet (5000 gold), 4 free gear rows and a sword.
	[Collection("Game")]
	public class PlayerManagerTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		[Fact]
		public void GoldEarnedStopsAtTheWalletLimit()
		{
			Rules.NewPlayer();
			PlayerManager.ModifyGold(100000);
			Assert.Equal(5000, PlayerManager.Gold);
			Assert.Equal(4900, Game.currentStats.goldEarned);
			Assert.True(PlayerManager.IsGoldMaxed());
			Assert.True(PlayerManager.AddingAmountWillExceedWallet(1));
		}

		[Fact]
		public void GoldAboveTheWalletIsKeptWhenMoreComes()
		{
			Rules.NewPlayer();
			PlayerManager.SetGoldFromServer(6000, false);
			PlayerManager.ModifyGold(10);
			Assert.Equal(6000, PlayerManager.Gold);
			Assert.Equal(0, Game.currentStats.goldEarned);
		}

		[Fact]
		public void BestWalletOwnedSetsTheGoldLimit()
		{
			Rules.NewPlayer();
			PlayerManager.keyItems.AddKeyItem(new KeyItemInst { keyItemId = 2 });
			Assert.Equal(25000, PlayerManager.GetWalletSize());
			PlayerManager.ModifyGold(10000);
			Assert.Equal(10100, PlayerManager.Gold);
		}

		[Fact]
		public void GearSpaceIsFiveForEachRowPlusTheBestExpansion()
		{
			Rules.NewPlayer();
			Assert.Equal(20, PlayerManager.MaxGearInventorySpace());
			PlayerManager.keyItems.AddKeyItem(new KeyItemInst { keyItemId = 30 });
			PlayerManager.keyItems.AddKeyItem(new KeyItemInst { keyItemId = 31 });
			Assert.Equal(30, PlayerManager.MaxGearInventorySpace());
		}

		[Fact]
		public void GearRowsBeyondThoseDefinedDoNotCount()
		{
			Rules.NewPlayer();
			PlayerManager.SetGearInventoryRowCount(99);
			Assert.Equal(6, PlayerManager.NumGearInventoryRows);
		}

		[Fact]
		public void NewGearFitsOnlyInTheSpaceLeftByGearAndChests()
		{
			Rules.NewPlayer();
			int owned = PlayerManager.GetGearCount();
			Assert.True(PlayerManager.HasEnoughRoomForNewGear(20 - owned));
			PlayerManager.AddChestInstance(new ChestInst { id = 1 });
			Assert.False(PlayerManager.HasEnoughRoomForNewGear(20 - owned));
		}

		[Fact]
		public void ItemsAddUpToTheirMaxQuantity()
		{
			Rules.NewPlayer();
			PlayerManager.AddItems(new ItemInst { itemDefId = 90, count = 15 });
			PlayerManager.AddItems(new ItemInst { itemDefId = 90, count = 10 });
			Assert.Equal(20, PlayerManager.GetItemInstance(90).count);
			Assert.True(PlayerManager.HasItemCount(90, 20));
			Assert.False(PlayerManager.HasItemCount(90, 21));
		}

		[Fact]
		public void ItemUsedUpIsRemovedAndUnequipped()
		{
			Rules.NewPlayer();
			PlayerManager.AddItems(new ItemInst { itemDefId = 0, count = 2 }, false, true);
			ItemInst potion = PlayerManager.GetItemInstance(0);
			Assert.True(PlayerManager.IsItemCurrentlyEquipped(potion));
			PlayerManager.RemoveItemAmount(0, 2);
			Assert.Null(PlayerManager.GetItemInstance(0));
			Assert.False(PlayerManager.IsItemCurrentlyEquipped(potion));
		}

		[Fact]
		public void OnlyBattleItemsGoInTheItemSlots()
		{
			Rules.NewPlayer();
			Assert.Equal(-1, PlayerManager.AddItems(new ItemInst { itemDefId = 50, count = 2 }, false, true));
			Assert.Equal(0, PlayerManager.AddItems(new ItemInst { itemDefId = 1, count = 2 }, false, true));
		}

		[Fact]
		public void ConsumableUseTakesOneAndTheLastOneRemovesIt()
		{
			Rules.NewPlayer();
			PlayerManager.AddItems(new ItemInst { itemDefId = 18, count = 2 });
			PlayerManager.UseConsumable(PlayerManager.GetItemInstance(18));
			Assert.Equal(1, PlayerManager.GetItemInstance(18).count);
			PlayerManager.UseConsumable(PlayerManager.GetItemInstance(18));
			Assert.Null(PlayerManager.GetItemInstance(18));
		}

		[Fact]
		public void MaterialRequirementsListWhatIsMissing()
		{
			Rules.NewPlayer();
			PlayerManager.AddItems(new ItemInst { itemDefId = 50, count = 3 });
			List<ItemIdCountPair> missing;
			List<ItemIdCountPair> needs = new List<ItemIdCountPair> { new ItemIdCountPair { itemDefId = 50, count = 5 }, new ItemIdCountPair { itemDefId = 51, count = 2 } };
			Assert.False(PlayerManager.CanPassMaterialRequirements(needs, out missing));
			Assert.Equal(new[] { "50:2", "51:2" }, missing.ConvertAll(m => m.itemDefId + ":" + m.count));
			PlayerManager.AddItems(new ItemInst { itemDefId = 50, count = 2 });
			PlayerManager.AddItems(new ItemInst { itemDefId = 51, count = 2 });
			Assert.True(PlayerManager.CanPassMaterialRequirements(needs, out missing));
		}

		[Fact]
		public void DeletedWeaponLeavesThePlayerUnarmed()
		{
			Rules.NewPlayer();
			GearInstance sword = PlayerManager.CurrentClassInst.GetWeapon();
			Assert.True(PlayerManager.IsGearCurrentlyEquipped(sword));
			PlayerManager.DeleteGearInstance(sword, Player.ANIM_Idle);
			Assert.False(PlayerManager.IsGearCurrentlyEquipped(sword));
			Assert.Null(PlayerManager.GetGearById(sword.id));
			Assert.Equal(229, PlayerManager.CurrentClassInst.GetWeapon().gearDefId);
		}

		[Fact]
		public void BlessingRaisesAttributesUntilItExpires()
		{
			Rules.NewPlayer();
			int now = ServerManager.CurrentUnixTime;
			// blessing 0: +50 XP rate; 6: +25 fishing
			PlayerManager.UpdateBlessings(new[] { new BlessingInst { blessingDefId = 0, expirationUnixTimestamp = now + 600 }, new BlessingInst { blessingDefId = 6, expirationUnixTimestamp = now - 1 } });
			Attributes attributes = new Attributes();
			PlayerManager.AddBlessings(attributes);
			Assert.Equal(50f, attributes.GetAttributeValue(Attrib.XPRate));
			Assert.Equal(0f, attributes.GetAttributeValue((Attrib)318));
		}

		[Fact]
		public void ExpiryOfTheNextBlessingIsNoticedOnce()
		{
			Rules.NewPlayer();
			Rules.Settle();
			PlayerManager.UpdateBlessings(new[] { new BlessingInst { blessingDefId = 0, expirationUnixTimestamp = ServerManager.CurrentUnixTime + 2 } });
			Assert.False(PlayerManager.CheckBlessingExpired());
			GameRun.Frames(3f);
			Assert.True(PlayerManager.CheckBlessingExpired());
			Assert.False(PlayerManager.CheckBlessingExpired());
		}

		[Fact]
		public void FreeBlessingIsFreeAgainOnceItsWaitIsOver()
		{
			Rules.NewPlayer();
			BlessingDef wisdom = DefManager.GetBlessingByDefId(0);
			Assert.True(BlessingInst.HasFreeUse(null, wisdom));
			BlessingInst used = new BlessingInst { blessingDefId = 0, freeUseExpireUnixTimestamp = ServerManager.CurrentUnixTime + 60 };
			Assert.False(BlessingInst.HasFreeUse(used, wisdom));
			Assert.True(BlessingInst.IsFreeUseTicking(used));
			Assert.False(BlessingInst.HasFreeUse(null, DefManager.GetBlessingByDefId(6)));
		}
	}
}
