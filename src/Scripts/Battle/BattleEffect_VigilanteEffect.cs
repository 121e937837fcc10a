using UnityEngine;

namespace CALNEVEL
{
	// A skull marks the monster, then a phantom sword cuts it down with the player's weapon damage.
	public class VigilanteEffect : BattleEffect
	{
		Monster _target;
		GenEffect _skullEffect;
		GenEffect _swordEffect;

		public VigilanteEffect(Player playerSource, int level, Monster targetMonster, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			_target = targetMonster;
			if (_target == null || !_target.IsAlive())
			{
				dead = true;
				return;
			}

			_skullEffect = Game.CreateGenEffect(_target.HeadPos, GenEffectType.VigilanteSkull, -1, _target.headTransform);
			_skullEffect.finishedCallback = SkullFinished;
			Audio.PlaySequence(Game.Def.battleEffectDefs.vigilanteData.soundSequence);
		}

		void SkullFinished()
		{
			GenEffect.IfNotNullKill(ref _skullEffect);
			if (_target == null || !_target.IsAlive())
			{
				dead = true;
				return;
			}

			_swordEffect = Game.CreateGenEffect(_target.hitEffectTransform.position, GenEffectType.VigilanteSwordOverlay, -1, _target.hitEffectTransform);
			_swordEffect.finishedCallback = SwordFinished;
		}

		void SwordFinished()
		{
			GenEffect.IfNotNullKill(ref _swordEffect);
			if (_target != null && _target.IsAlive())
			{
				DamageData damage = new DamageData
				{
					amount = playerSource.GetFinalWeaponDamage(_target),
					damageType = DamageType.Physical,
					attackType = AttackType.Melee,
					source = playerSource,
					isWeaponSpecial = fromWeaponSpecial,
					canBeBlocked = false,
					shouldPauseFrame = true,
				};
				_target.TakeDamage(damage);
			}
			dead = true;
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			if (_target == null || !_target.IsAlive())
			{
				dead = true;
			}
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _skullEffect);
			GenEffect.IfNotNullKill(ref _swordEffect);
			_target = null;
		}
	}
}
