using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Glare: a terrible look that stuns the monsters close by.
	public class BattleAbility_23 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("shadow_touch", CastingAnimationType.Dark);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.CreateGenEffect(_player.transform.position, GenEffectType.TauntCast, -1, _player.transform);
			List<Monster> monsters = ActorFactory.GetMonstersInRadius(_player.CenterPos, GetValue(1));
			for (int i = 0; i < monsters.Count; i++)
			{
				Game.CreateGenEffect(monsters[i].HeadPos, GenEffectType.TauntTarget, -1, monsters[i].headTransform);
				monsters[i].AddStatusEffect(new StatusEffect(StatusEffectType.Stun, _player, StatusEffectLevel));
			}
			AbilityDone();
		}
	}
}
