using UnityEngine;

namespace CALNEVEL
{
	// Vines grow around the monster, hold it in place and keep hurting everything around them until they wither.
	public class WildGrowthEnemyEffect : BattleEffect
	{
		WildGrowthData _data;
		Monster _target;
		GenEffect _vinesEffect;
		DamageData _damageData;
		float _damageTimer;

		public WildGrowthEnemyEffect(Player playerSource, int level, Monster targetMonster, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			_target = targetMonster;
			if (_target == null || !_target.IsAlive())
			{
				dead = true;
				return;
			}

			_data = Game.Def.battleEffectDefs.wildGrowthData;
			_damageData = _data.damageData.GetGrowthClone(this.level);
			_damageData.source = playerSource;
			_damageData.isWeaponSpecial = fromWeaponSpecial;
			_damageTimer = _data.dmgDealingTime;

			_vinesEffect = Game.CreateGenEffect(_target.Position.AddOffset(_data.spawnPosOffset), GenEffectType.WildGrowth);
			_vinesEffect.finishedCallback = VinesFinished;

			if (!_target.IsBoss)
			{
				_target.positionContrained = true;
			}
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			if (_vinesEffect == null)
			{
				return;
			}

			_damageTimer -= dt;
			if (_damageTimer <= 0)
			{
				_damageTimer = _data.dmgDealingTime;

				Vector2 pos = _vinesEffect.transform.position.AddOffset(_data.damageOffset);
				Game.DamageMonstersInRadius(pos, _damageData, 1);
				_vinesEffect.tinySpriteMain.Highlight(_data.onDamageHighlight);
			}

			if (_target == null || !_target.IsAlive())
			{
				VinesFinished();
			}
		}

		void VinesFinished()
		{
			GenEffect.IfNotNullKill(ref _vinesEffect);
			ReleaseTarget();
			dead = true;
		}

		void ReleaseTarget()
		{
			if (_target != null)
			{
				_target.positionContrained = false;
				_target = null;
			}
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _vinesEffect);
			ReleaseTarget();
		}
	}
}
