using UnityEngine;

namespace CALNEVEL
{
	// A beam of moonlight falls on the target and bursts, hurting every monster around it.
	public class LunarBeam : BattleEffect
	{
		GenEffect _beamEffect;

		public LunarBeam(Player playerSource, int level, Vector3 position, Monster targetMonster, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			LunarBeamData data = Game.Def.battleEffectDefs.lunarBeamData;
			DamageData beamDamage = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);
			float radiusOffset = (this.level - 1) * data.radiusGrowth;
			beamDamage.minimumRadius += radiusOffset;
			beamDamage.maximumRadius += radiusOffset;

			Transform follow = targetMonster != null ? targetMonster.hitEffectTransform : null;
			_beamEffect = Game.CreateGenEffect(position, GenEffectType.LunarBeam, -1, follow);
			_beamEffect.finishedCallback = BeamFinished;

			Game.DamageMonstersInRadius(position, beamDamage, 1f, monster =>
			{
				monster.PlayPaletteAnim(Game.Def.animPaletteDefs.iceAnim);
			});
			Game.CreateGenEffect(position, GenEffectType.LunarBurst);
			Game.CreateGenEffect(position, GenEffectType.LunarSparkle);

			Audio.PlaySequence(data.soundSequence);
		}

		void BeamFinished()
		{
			GenEffect.IfNotNullKill(ref _beamEffect);
			dead = true;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _beamEffect);
		}
	}
}
