using UnityEngine;

namespace CALNEVEL
{
	// The dungeon being played: its def and the player's record of it, and the time run so far (the game's tick
	// adds to it). In a dungeon the player's power is held to the level of the dungeon area being crossed.
	public class Dungeon
	{
		public DungeonDef def;
		public DungeonInst inst;
		public float currentDungeonTime;

		public Dungeon(DungeonDef def, DungeonInst inst)
		{
			this.def = def;
			this.inst = inst;
			currentDungeonTime = 0f;
		}

		public void SetPowerLevelStatusEffect(Player player)
		{
			int powerLevel = def.requiredPlayerLevel;
			if (player.currentArea != null && player.currentArea.areaType == MapAreaType.Dungeon)
			{
				powerLevel = Mathf.Max(powerLevel, player.currentArea.difficultyLevel);
			}
			player.RemoveStatusEffectType(StatusEffectType.PowerLevel);
			StatusEffect powerEffect = new StatusEffect(StatusEffectType.PowerLevel, this, powerLevel);
			powerEffect.indefiniteDuration = true;
			player.AddStatusEffect(powerEffect);
			player.RefreshAttributes();
		}
	}
}
