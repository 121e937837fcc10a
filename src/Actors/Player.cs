/*
 * Forwards pickup collection to subscribers, picks a random parasite attach point in the body's
 * local space, and drives palette animations on the player's body, armor, helmet and weapon
 * renderers. Status effects map to a palette and a target set, and the effect's duration selects
 * the time-based overloads. The full-set methods call the armor and weapon methods, which forward
 * each request unchanged to their renderers, and StopPaletteAnim halts all four.
 */
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
	public partial class Player : Actor
	{
		#region CollectedPickup()
		//------------------------------------------------------------------------------
		public void CollectedPickup(Pickup pickup)
		{
			// The null check skips the call when nothing is subscribed, which would otherwise
			// throw a NullReferenceException.
			if (OnPickupCollected != null)
				OnPickupCollected(pickup);
		}
		#endregion

		#region GetRandomLocalParasiteStickLocation()
		//------------------------------------------------------------------------------
		public Vector2 GetRandomLocalParasiteStickLocation()
		{
			// Starts from the body's world position shifted by parasiteStickOffset, then applies
			// RandomXYOffset with parasiteStickSize to pick the world point.
			var pos = Body_T.transform.position.AddOffset(Game.Def.parasiteStickOffset);
			var wpos = pos.RandomXYOffset(Game.Def.parasiteStickSize);
			// Converting to the body's local space keeps the point attached as the body moves,
			// rotates or scales; the Vector2 cast drops z.
			var lpos = (Vector2)Body_T.transform.InverseTransformPoint(wpos);
			return lpos;
		}
		#endregion

		#region PlayStatusEffectPaletteAnim()
		//------------------------------------------------------------------------------
		public override void PlayStatusEffectPaletteAnim(StatusEffect statusEffect)
		{
			// currentDuration is a float, so each call below binds to the time-based overload
			// rather than the play-count one.
			var playTime = statusEffect.currentDuration;

			// Types without a case get no palette animation; Enchant tints only the weapon while
			// the other three tint every renderer.
			switch (statusEffect.type)
			{
				case StatusEffectType.Invulnverable: PlayFullPaletteAnim(Game.Def.animPaletteDefs.yellowAnim, playTime); break;
				case StatusEffectType.ShadowVeil: PlayFullPaletteAnim(Game.Def.animPaletteDefs.purpleAnim, playTime); break;
				case StatusEffectType.Berserk: PlayFullPaletteAnim(Game.Def.animPaletteDefs.redAnim, playTime); break;
				case StatusEffectType.Enchant: PlayWeaponPaletteAnim(Game.Def.animPaletteDefs.purpleAnim, playTime); break;
			}
		}
		#endregion

		#region PlayWeaponPaletteAnim()
		//------------------------------------------------------------------------------
		public void PlayWeaponPaletteAnim( AnimPaletteData data, int playCount )
		{
			// An int argument binds here; a float argument binds to the time-based overload below.
			Weapon_PaletteRenderer.PlayPaletteAnim( data, playCount );
		}
		//------------------------------------------------------------------------------
		public void PlayWeaponPaletteAnim( AnimPaletteData data, float playTime )
		{
			Weapon_PaletteRenderer.PlayPaletteAnim( data, playTime );
		}
		//------------------------------------------------------------------------------
		public void PlayWeaponPaletteAnim( AnimPaletteData data )
		{
			Weapon_PaletteRenderer.PlayPaletteAnim( data );
		}
		#endregion
		#region PlayArmorPaletteAnim()
		//------------------------------------------------------------------------------
		public void PlayArmorPaletteAnim( AnimPaletteData data, int playCount )
		{
			// The body, armor and helmet receive identical arguments so they animate in step; the
			// weapon is left unchanged.
			Body_PaletteRenderer.PlayPaletteAnim( data, playCount );
			Armor_PaletteRenderer.PlayPaletteAnim( data, playCount );
			Helmet_PaletteRenderer.PlayPaletteAnim( data, playCount );
		}
		//------------------------------------------------------------------------------
		public void PlayArmorPaletteAnim( AnimPaletteData data, float playTime )
		{
			Body_PaletteRenderer.PlayPaletteAnim( data, playTime );
			Armor_PaletteRenderer.PlayPaletteAnim( data, playTime );
			Helmet_PaletteRenderer.PlayPaletteAnim( data, playTime );
		}
		//------------------------------------------------------------------------------
		public void PlayArmorPaletteAnim( AnimPaletteData data )
		{
			Body_PaletteRenderer.PlayPaletteAnim( data );
			Armor_PaletteRenderer.PlayPaletteAnim( data );
			Helmet_PaletteRenderer.PlayPaletteAnim( data );
		}
		#endregion
		#region PlayFullPaletteAnim()
		//------------------------------------------------------------------------------
		public void PlayFullPaletteAnim( AnimPaletteData data, int playCount )
		{
			// Armor set first, then weapon, covering all four renderers with the same data and
			// argument.
			PlayArmorPaletteAnim( data, playCount );
			PlayWeaponPaletteAnim( data, playCount );
		}
		//------------------------------------------------------------------------------
		public void PlayFullPaletteAnim( AnimPaletteData data, float playTime )
		{
			PlayArmorPaletteAnim( data, playTime );
			PlayWeaponPaletteAnim( data, playTime );
		}
		//------------------------------------------------------------------------------
		public void PlayFullPaletteAnim( AnimPaletteData data )
		{
			PlayArmorPaletteAnim( data );
			PlayWeaponPaletteAnim( data );
		}
		#endregion
		#region StopPaletteAnim()
		//------------------------------------------------------------------------------
		public void StopPaletteAnim()
		{
			// Stops every renderer, whichever Play method started its animation.
			Body_PaletteRenderer.StopPaletteAnim();
			Armor_PaletteRenderer.StopPaletteAnim();
			Helmet_PaletteRenderer.StopPaletteAnim();
			Weapon_PaletteRenderer.StopPaletteAnim();
		}
		#endregion

		/// <summary>
		/// Static, so shared by all Player instances: 0.1 up for hp and 0.4 down for ap.
		/// </summary>
		static Vector2 _hpLabelOffset = new Vector2(0, 0.1f);
		static Vector2 _apLabelOffset = new Vector2(0, -0.4f);
	}
}
