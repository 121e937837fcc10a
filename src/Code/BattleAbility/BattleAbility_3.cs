/*
 * Enchants a player with a status effect. With one player, Use enchants the caster directly. With
 * more players, Use does nothing, IsTargetable turns true, and UseTargetted enchants the player
 * found under a world point instead. EnchantPlayer does the shared work and is where base.Use
 * runs, so it runs only when a player is actually enchanted.
 */
using UnityEngine;
using CALNEVEL;

namespace CALNEVEL
{
	public class BattleAbility_3 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			// automatically enchants the player if there is only 1 player in the party
			if (Game.GetNumberOfPlayers() == 1)
			{
				EnchantPlayer(_player, freeCast);
			}
		}
		
		public override void UseTargetted(Vector3 worldPosition)
		{
			// A ray with zero direction only tests colliders at the point itself.
			var hit = Physics2D.Raycast(worldPosition, Vector2.zero);
			if (hit.collider != null && hit.collider.CompareTag("player"))
			{
				var player = hit.collider.gameObject.GetComponent<Player>();
				EnchantPlayer(player);
			}
		}
		
		void EnchantPlayer(Player targetPlayer, bool freeCast = false)
		{
			base.Use(freeCast);
			ExitCastMode();
			
			EffectManager.PlayFgEffect(EffectType.Enchant, targetPlayer.transform.position, targetPlayer.transform, false, null, 0f, targetPlayer);
			EffectManager.PlayBgEffect(EffectType.EnchantBg, targetPlayer.transform.position, targetPlayer.transform, false, null, 0f, targetPlayer);
			
			// The animation plays on the caster, while the effects and the status go on the
			// target.
			_player.PlayAnimation("enchant", false, 1f);
			
			var effect = new StatusEffect(StatusEffectType.Enchant, this, this.StatusEffectLevel);
			targetPlayer.AddStatusEffect(effect);
		}

		public override void DisableAbility()
		{
			AbilityDone();
		}
		
		public override bool IsTargetable()
		{
			return (Game.GetNumberOfPlayers() > 1);
		}
		
		public override void HighlightTargets()
		{
			_player.HighlightTarget();
		}

		public override void UnhighlightTargets()
		{
			_player.UnhighlightTarget();
		}
	}
}
