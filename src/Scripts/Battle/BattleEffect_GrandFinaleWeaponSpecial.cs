using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The weapon special marks some of the monsters on screen for a grand finale.
	public class GrandFinaleWeaponSpecial : BattleEffect
	{
		public GrandFinaleWeaponSpecial(Player playerSource, int level, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectGrandFinale)
		{
			GrandFinaleWeaponSpecialData data = Game.Def.battleEffectDefs.grandFinaleWeaponSpecialData;
			int numEnemies = data.numEnemiesBase + Mathf.FloorToInt((this.level - 1) * data.numEnemiesGrowth);

			List<Monster> targets = GetRandomMonstersOnScreen(numEnemies);
			for (int i = 0; i < targets.Count; i++)
			{
				Game.SpawnGrandFinaleEnemyEffect(playerSource, this.level, targets[i], fromWeaponSpecial);
			}

			playerSource.PlayWeaponPaletteAnim(Game.Def.animPaletteDefs.yellowAnim);
			Audio.PlaySequence(data.soundSequence);
			dead = true;
		}
	}
}
