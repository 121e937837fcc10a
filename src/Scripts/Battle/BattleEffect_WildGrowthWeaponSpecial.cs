using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The weapon special grows wild vines under some of the monsters on screen.
	public class WildGrowthWeaponSpecial : BattleEffect
	{
		public WildGrowthWeaponSpecial(Player playerSource, int level, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			WildGrowthWeaponSpecialData data = Game.Def.battleEffectDefs.wildGrowthWeaponSpecialData;
			int numEnemies = data.numEnemiesBase + Mathf.FloorToInt((this.level - 1) * data.numEnemiesGrowth);

			List<Monster> targets = GetRandomMonstersOnScreen(numEnemies);
			for (int i = 0; i < targets.Count; i++)
			{
				Game.SpawnWildGrowthEnemyEffect(playerSource, this.level, targets[i], fromWeaponSpecial);
			}

			playerSource.PlayWeaponPaletteAnim(Game.Def.animPaletteDefs.greenAnim);
			Audio.PlaySequence(data.soundSequence);
			dead = true;
		}
	}
}
