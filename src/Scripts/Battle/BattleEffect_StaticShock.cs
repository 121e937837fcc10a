using UnityEngine;

namespace CALNEVEL
{
	// A burst of static around the player that shocks every monster close by.
	public class StaticShock : BattleEffect
	{
		GenEffect _shockEffect;

		public StaticShock(Player playerSource, int level, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectShock)
		{
			StaticShockData data = Game.Def.battleEffectDefs.staticShockData;
			DamageData shockDamage = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);
			float radiusOffset = (this.level - 1) * data.radiusGrowth;
			shockDamage.minimumRadius += radiusOffset;
			shockDamage.maximumRadius += radiusOffset;

			Vector3 position = playerSource.CenterPos;
			Game.DamageMonstersInRadius(position, shockDamage, 1f, monster =>
			{
				monster.PlayPaletteAnim(Game.Def.animPaletteDefs.shockAnim);
			});

			_shockEffect = Game.CreateGenEffect(position, GenEffectType.StaticShock, -1, playerSource.transform);
			_shockEffect.finishedCallback = ShockFinished;
			Audio.PlaySequence(data.soundSequence);
		}

		void ShockFinished()
		{
			GenEffect.IfNotNullKill(ref _shockEffect);
			dead = true;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _shockEffect);
		}
	}
}
