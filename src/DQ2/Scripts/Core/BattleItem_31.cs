/*
 * After the shared use flow, plays a candy effect over the player and adds a Hyper status effect
 * sourced from this item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_31 : BattleItem
	{
		const float FADE_TIME = 0.2f;
		const float EFFECT_TOTAL_TIME = 2.0f;

		public BattleItem_31(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			Game.StartCR(ItemUseCR());
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.Hyper, this, 1, false));
		}

		/// <summary>
		/// Fades the candy effect in over FADE_TIME and turns its trail data on for 1.6 s. It then
		/// turns the trail data off and fades the effect out over FADE_TIME.
		/// </summary>
		private System.Collections.IEnumerator ItemUseCR()
		{
			var startingPosition = _player.transform.position;
			var leaf = Game.CreateGenEffect(startingPosition, GenEffectType.Candy, -1, _player.transform, 1.0f);
			leaf.instUseTrailData = false;

			float modTime = 1.6f;
			yield return CALNEVEL.Utils.Coroutines.Fade(leaf.Sprite_SpriteRenderer, 0, 1, FADE_TIME);
			leaf.instUseTrailData = true;

			yield return new WaitForSeconds(modTime);
			leaf.instUseTrailData = false;
			leaf.FadeKill(FADE_TIME);
		}
	}
}
