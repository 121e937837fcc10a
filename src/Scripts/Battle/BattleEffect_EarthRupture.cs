using UnityEngine;

namespace CALNEVEL
{
	public class EarthRupture : BattleEffect
	{
		GenEffect _boulderEffect;

		public EarthRupture(Player playerSource, int level, Vector3 position, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			EarthRuptureData data = Game.Def.battleEffectDefs.earthRuptureData;
			DamageData ruptureDamage = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);
			float radiusOffset = (this.level - 1) * data.radiusGrowth;
			ruptureDamage.minimumRadius += radiusOffset;
			ruptureDamage.maximumRadius += radiusOffset;
			Game.DamageMonstersInRadius(position.AddOffset(data.damagePositionOffset), ruptureDamage);

			_boulderEffect = Game.CreateGenEffect(position, GenEffectType.EarthRuptureBoulder);
			_boulderEffect.finishedCallback = RuptureFinished;

			Game.CreateRandomPebble(position, 4);
			CameraController.MediumScreenShake();
			Audio.PlaySequence(data.soundSequence);
		}

		void RuptureFinished()
		{
			GenEffect.IfNotNullKill(ref _boulderEffect);
			dead = true;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _boulderEffect);
		}
	}
}
