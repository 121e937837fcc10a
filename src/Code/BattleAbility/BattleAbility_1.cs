/*
 * Heals the caster by the ability's base value scaled up by the IncreaseFieldMedic percentage and
 * plays its effects. It counts a stat only when the caster is Game.player and the party has more
 * than one player.
 */
using UnityEngine;
using CALNEVEL;

namespace CALNEVEL
{
	public class BattleAbility_1 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			
			float val1 = GetValue(0);
			float extraPercent = _player.GetAttributeValue(Attrib.IncreaseFieldMedic);
			// A base of 50 with 20 percent extra heals 50 * 1.2 = 60.
			float newVal = val1 * (1 + (extraPercent / 100));
			
			_player.HealHP(newVal);
			_player.PlayAnimation("field_medic", false, 1f);
			Vector3 position = _player.transform.position;
			EffectManager.PlayFgEffect(EffectType.FieldMedic, position, _player.transform, false, null, 0f, _player);
			EffectManager.PlayBgEffect(EffectType.FieldMedicBg, position, _player.transform, false, null, 0f, _player);

			if ((_player == Game.player) && (Game.GetNumberOfPlayers() > 1))
			{
				PlayerStatManager.IncrementStat(PlayerStat.UseAbilityFieldMedicWithAllies, 1);
			}
		}

		public override void DisableAbility()
		{
			AbilityDone();
		}
	}
}
