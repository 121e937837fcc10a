using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Repent: holy light falls on every monster on screen; the undead suffer double.
	public class BattleAbility_31 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Light);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			List<Monster> monsters = new List<Monster>(ActorFactory.currentOnScreenMonsters);
			for (int i = 0; i < monsters.Count; i++)
			{
				Monster monster = monsters[i];
				if (!monster.IsAlive())
				{
					continue;
				}

				DamageData damage = new DamageData
				{
					amount = GetValue(0),
					damageType = DamageType.Light,
					attackType = AttackType.Other,
					source = _player
				};
				if (monster.monsterDef.type == MonsterType.Undead)
				{
					damage.amount *= 2f;
				}
				monster.TakeDamage(damage);
			}
			AbilityDone();
		}
	}
}
