using UnityEngine;

namespace CALNEVEL
{
	// Strikes the target monster again and again until the time runs out or it falls.
	public class EndlessStrike : BattleEffect
	{
		EndlessStrikeData _data;
		Monster _target;
		DamageData _damageData;
		float _currentDuration;
		float _strikeTimer;

		public EndlessStrike(Player playerSource, int level, Monster targetMonster, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			_data = Game.Def.battleEffectDefs.endlessStrikeData;
			_target = targetMonster;
			_currentDuration = _data.duration;

			_damageData = _data.damageData.GetGrowthClone(this.level);
			_damageData.source = playerSource;
			_damageData.isWeaponSpecial = fromWeaponSpecial;

			Audio.PlaySequence(_data.soundSequence);
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			if (_target == null || !_target.IsAlive())
			{
				dead = true;
				return;
			}

			_strikeTimer -= dt;
			if (_strikeTimer <= 0)
			{
				_target.TakeDamage(_damageData.Clone());
				_strikeTimer = _data.damageInterval;
			}

			_currentDuration -= dt;
			if (_currentDuration <= 0)
			{
				dead = true;
			}
		}

		public override void Cleanup()
		{
			base.Cleanup();
			_target = null;
		}
	}
}
