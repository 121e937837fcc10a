/*
 * Runs a melee thrust that may chain into one extra free thrust. Use plays the effects, parents
 * the shadow to the body and builds the damage that the collider callback applies to each monster
 * hit. The background effect then calls ThrustComplete, which either calls Use again or restores
 * the shadow and calls AbilityDone.
 */
using System;
using UnityEngine;
using CALNEVEL;

namespace CALNEVEL
{
	public class BattleAbility_0 : BattleAbility
	{
		/// <summary>
		/// Set only while the extra thrust runs, so the roll happens once and the chain stops at
		/// two thrusts.
		/// </summary>
		bool _didDoubleThrust;
		DamageData _thrustDamage;
		Transform _shadowOriginalParent;
		Vector2 _shadowOriginalOffset;
		
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			
			_player.PlayAnimation("Thrust", true, 1f);
			EffectManager.PlayFgEffect(EffectType.Thrust, _player.transform.position, _player.transform, false, null, 0f, _player);
			EffectManager.PlayBgEffect(EffectType.ThrustBg, _player.transform.position, _player.transform, false, ThrustComplete, 0f, _player);
			
			// shadow stuff - a bit of a hack
			if (!_didDoubleThrust)
			{
				// Skipped on the repeat thrust, where the shadow already sits under Body_T and
				// saving again would lose its real parent and offset.
				_shadowOriginalOffset = _player.Shadow_T.localPosition;
				_shadowOriginalParent = _player.Shadow_T.parent;
			}
			_player.Shadow_T.SetParent(_player.Body_T);
			
			// damage
			float damage = GetValue(0);
			_thrustDamage = new DamageData
			{
				attackType = AttackType.Melee,
				damageType = DamageType.Physical,
				amount = damage,
				source = _player,
				knockbackY = _player.GetModifiedKnockbackForce(0.2f)
			};
			
			_player.SetAbilityColliderInfo(PlayerAnimations.Thrust, monster => {
				var hit = ThrustMonsterCollision(monster);
				return hit;
			});
		}
		
		bool ThrustMonsterCollision(Monster m)
		{
			return m.TakeDamage(_thrustDamage);
		}
		
		public void ThrustComplete()
		{
			bool do_double_thrust = false;
			if (!_didDoubleThrust)
			{
				float chance = _player.GetAttributeValue(Attrib.AdditionalThrustChance);
				// The chance is truncated, so an attribute of 37.9 rolls against 37.
				do_double_thrust = Utils.Random.PassesRandomRoll((int)chance);
			}

			if (do_double_thrust)
			{
				Game.AddDebugMessage("AdditionalThrustChance");
				_didDoubleThrust = true;
				Use(true);
			}
			else
			{
				_didDoubleThrust = false;
				AbilityDone();
				
				_player.Shadow_T.SetParent(_shadowOriginalParent);
				_player.Shadow_T.localPosition = _shadowOriginalOffset;
			}
		}
	}
}
