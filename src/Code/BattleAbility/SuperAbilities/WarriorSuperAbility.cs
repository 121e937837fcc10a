using UnityEngine;

namespace CALNEVEL
{
	// The warrior's super: tougher while it lasts, every touch swings at the monsters around him, and it ends in a smash.
	public class WarriorSuperAbility : BattleSuperAbility
	{
		RawAttributeBonus _defenseBonus;

		public WarriorSuperAbility(Player player) : base(player, Game.Def.superAbilityDefs.warriorSuperData)
		{
		}

		protected override void SuperActivated()
		{
			base.SuperActivated();

			SuperAbilityDefs defs = Game.Def.superAbilityDefs;
			float defense = defs.warriorDefenseBaseBonus + (_player.GetLevel() - 1) * defs.warriorDefenseGrowthBonus;
			_defenseBonus = new RawAttributeBonus(Attrib.Defense, defense);
			_player.attributes.AddRawBonus(_defenseBonus);
		}

		public override void HandleTouch(Vector3 position)
		{
			if (!_player.IsAlive())
			{
				return;
			}

			base.HandleTouch(position);

			SuperAbilityDefs defs = Game.Def.superAbilityDefs;
			DamageData damage = GetDamage(defs.warriorAttackDamageData, defs.warriorAttackDamageBase, defs.warriorAttackDamageGrowth);
			Game.DelayedFunction(() =>
			{
				if (_player.IsAlive())
				{
					Game.DamageMonstersInRadius(_player.CenterPos, damage);
				}
			}, defs.warriorAttackAnimationTime);
		}

		public override void SuperDeactivated()
		{
			if (_defenseBonus != null)
			{
				_player.attributes.RemoveRawBonus(_defenseBonus);
				_defenseBonus = null;
			}

			base.SuperDeactivated();
		}

		protected override void PlayExtraOutroBeginEffects()
		{
			base.PlayExtraOutroBeginEffects();

			SuperAbilityDefs defs = Game.Def.superAbilityDefs;
			DamageData smash = GetDamage(defs.warriorSmashDamageData, defs.warriorSmashDamageBase, defs.warriorSmashDamageGrowth);
			Game.DamageMonstersInRadius(_player.CenterPos, smash);
			Game.CreateGenEffect(_player.transform.position, GenEffectType.GroundStrike, -1, _player.transform);
			CameraController.MediumScreenShake();
		}

		DamageData GetDamage(DamageData data, float damageBase, float damageGrowth)
		{
			DamageData damage = data.Clone();
			damage.amount = damageBase + (_player.GetLevel() - 1) * damageGrowth;
			damage.source = _player;
			return damage;
		}
	}
}
