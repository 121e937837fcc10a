using UnityEngine;

namespace CALNEVEL
{
	// The naga's fangs strike ahead of the player: after a short wind-up they bite every monster in reach.
	public class NagaCurse : BattleEffect
	{
		NagaCurseData _data;
		GenEffect _fangEffect;
		Vector3 _position;
		float _damageTimer;

		public NagaCurse(Player playerSource, int level, Vector3 position, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			_data = Game.Def.battleEffectDefs.nagaCurseData;
			_position = position.AddOffset(_data.effectPos);
			_damageTimer = _data.damageTime;

			_fangEffect = Game.CreateGenEffect(_position, GenEffectType.NagaFangChargeAttack);
			_fangEffect.finishedCallback = CurseFinished;
			Audio.PlaySequence(_data.soundSequence);
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			if (_damageTimer <= 0)
			{
				dead = _fangEffect == null;
				return;
			}

			_damageTimer -= dt;
			if (_damageTimer <= 0)
			{
				DamageData curseDamage = _data.damageData.GetGrowthClone(level);
				float radiusOffset = (level - 1) * _data.radiusGrowth;
				curseDamage.minimumRadius += radiusOffset;
				curseDamage.maximumRadius += radiusOffset;
				curseDamage.source = playerSource;
				curseDamage.isWeaponSpecial = fromWeaponSpecial;

				Game.DamageMonstersInRadius(_position, curseDamage, 1f, monster =>
				{
					monster.tinySprite.Highlight(_data.highlight);
				});
				CameraController.TinyScreenShake();
			}
		}

		void CurseFinished()
		{
			GenEffect.IfNotNullKill(ref _fangEffect);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _fangEffect);
		}
	}
}
