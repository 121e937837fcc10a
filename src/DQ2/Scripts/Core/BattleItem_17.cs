/*
 * After the shared use flow, starts a visual coroutine, clears all negative status effects and
 * calls the HUD's DeWebButtons when a HUD instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CALNEVEL.Utils;

namespace CALNEVEL
{
	public class BattleItem_17 : BattleItem
	{
		const float FADE_TIME = 0.2f;
		const float EFFECT_TOTAL_TIME = 2.0f;

		public BattleItem_17(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);

			Game.StartCR(ItemUseCR());
			_player.RemoveAllNegativeStatusEffects();

			if (ScreenHUD.instance != null)
				ScreenHUD.instance.DeWebButtons();
		}

		/// <summary>
		/// Fades a leaf effect in over FADE_TIME, and enables its trail data while the player plays
		/// the ice palette animation for 1.6 s. It then fades the leaf out over FADE_TIME, about 2
		/// s in all.
		/// </summary>
		private IEnumerator ItemUseCR()
		{
			var startingPosition = _player.transform.position;
			var leaf = Game.CreateGenEffect(startingPosition, GenEffectType.REMLeaf, -1, _player.transform, 1.0f);
			leaf.instUseTrailData = false;

			float modTime = 1.6f;
			yield return Coroutines.Fade(leaf.Sprite_SpriteRenderer, 0, 1, FADE_TIME);
			leaf.instUseTrailData = true;
			_player.PlayFullPaletteAnim(Game.Def.animPaletteDefs.iceAnim, modTime);

			yield return new WaitForSeconds(modTime);
			leaf.instUseTrailData = false;
			leaf.FadeKill(FADE_TIME);
		}
	}
}
