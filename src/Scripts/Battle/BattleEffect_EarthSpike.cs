using UnityEngine;

namespace CALNEVEL
{
	public class EarthSpike : BattleEffect
	{
		GenEffect _spikeEffect;

		public EarthSpike(Player playerSource, int level, Vector3 position, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			EarthSpikeData data = Game.Def.battleEffectDefs.earthSpikeData;
			DamageData spikeDamage = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);
			float radiusOffset = (this.level - 1) * data.radiusGrowth;
			spikeDamage.minimumRadius += radiusOffset;
			spikeDamage.maximumRadius += radiusOffset;
			Game.DamageMonstersInRadius(position, spikeDamage);

			_spikeEffect = Game.CreateGenEffect(position, GenEffectType.EarthSpike);
			_spikeEffect.finishedCallback = SpikeFinished;
			Audio.PlaySequence(data.soundSequence);
		}

		void SpikeFinished()
		{
			GenEffect.IfNotNullKill(ref _spikeEffect);
			dead = true;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _spikeEffect);
		}
	}
}
