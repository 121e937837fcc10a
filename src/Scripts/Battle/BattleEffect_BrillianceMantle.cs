using UnityEngine;

namespace CALNEVEL
{
	// A flash of light around the player: hurts the monsters close by and gives the player back some AP.
	public class BrillianceMantle : BattleEffect
	{
		GenEffect _mantleEffect;

		public BrillianceMantle(Player playerSource, int level, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			BrillianceMantleData data = Game.Def.battleEffectDefs.brillianceMantleData;
			DamageData mantleDamage = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);
			float radiusOffset = (this.level - 1) * data.radiusGrowth;
			mantleDamage.minimumRadius += radiusOffset;
			mantleDamage.maximumRadius += radiusOffset;

			Vector3 position = playerSource.CenterPos;
			Game.DamageMonstersInRadius(position, mantleDamage, 1f, monster =>
			{
				monster.PlayPaletteAnim(Game.Def.animPaletteDefs.yellowAnim);
			});

			float apGain = playerSource.GetMaxAP() * data.apGainPercent / 100f;
			if (apGain > 0)
			{
				playerSource.ModifyAP(apGain);
			}

			_mantleEffect = Game.CreateGenEffect(position, GenEffectType.BrillianceMantle, -1, playerSource.transform);
			_mantleEffect.finishedCallback = MantleFinished;
			playerSource.PlayFullPaletteAnim(Game.Def.animPaletteDefs.yellowAnim, 1);
			Audio.PlaySequence(data.soundSequence);
		}

		void MantleFinished()
		{
			GenEffect.IfNotNullKill(ref _mantleEffect);
			dead = true;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _mantleEffect);
		}
	}
}
