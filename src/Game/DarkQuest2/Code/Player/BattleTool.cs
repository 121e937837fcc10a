using UnityEngine;

namespace CALNEVEL
{
	// The tool the player has equipped (boomerang, bow, spellbook, urn, hammer): used from the HUD, then cools down.
	public class BattleTool
	{
		static readonly ProjectileType[] BOOMERANG_PROJECTILES = { ProjectileType.Boomerang, ProjectileType.BoomerangHeavy, ProjectileType.BoomerangSharp, ProjectileType.BoomerangLightning };
		static readonly ProjectileType[] BOW_PROJECTILES = { ProjectileType.MagicBowArrow, ProjectileType.MagicBowFireArrows, ProjectileType.MagicBowPoisonArrows, ProjectileType.MagicBowExplosiveArrows };
		static readonly ProjectileType[] SPELLBOOK_PROJECTILES = { ProjectileType.ArcaneSpellbook, ProjectileType.ArcaneSpellbookIceOrb, ProjectileType.ArcaneSpellbookmagicSpear, ProjectileType.ArcaneSpellbookStorm };
		static readonly ProjectileType[] URN_PROJECTILES = { ProjectileType.AncientUrn, ProjectileType.AncientUrnFireSpirits, ProjectileType.AncientUrnGhostlyArmor, ProjectileType.AncientUrnVengefulSpirits };
		static readonly GenEffectType[] HAMMER_FG_EFFECTS = { GenEffectType.MegaHammerFG, GenEffectType.MegaHammerFG_Stun, GenEffectType.MegaHammerFG_Breaker, GenEffectType.MegaHammerFG_Quake };
		static readonly GenEffectType[] HAMMER_BG_EFFECTS = { GenEffectType.MegaHammerBG, GenEffectType.MegaHammerBG_Stun, GenEffectType.MegaHammerBG_Breaker, GenEffectType.MegaHammerBG_Quake };

		const int HAMMER_STUN_MOD = 1;
		const int HAMMER_QUAKE_MOD = 3;
		const float HAMMER_STUN_RADIUS = 2f;
		const int HAMMER_QUAKE_RUPTURES = 3;

		public Player player;
		public ToolInst toolInst;
		public ToolModDef modDef;

		float _cooldown;
		float _currentCooldown;

		public void Init(Player player, ToolInst toolInst, ToolModDef modDef)
		{
			this.player = player;
			this.toolInst = toolInst;
			this.modDef = modDef;
			_cooldown = modDef != null ? modDef.cooldown : 0f;
			_currentCooldown = 0f;
		}

		public void Tick(float dt)
		{
			if (_currentCooldown > 0)
			{
				_currentCooldown = Mathf.Max(0f, _currentCooldown - dt);
			}
		}

		// 1 right after use, 0 when ready.
		public float GetCooldownPercent()
		{
			return _cooldown > 0 ? _currentCooldown / _cooldown : 0f;
		}

		public void ReduceCooldown(float seconds)
		{
			_currentCooldown = Mathf.Max(0f, _currentCooldown - seconds);
		}

		public void ReduceCooldownByPercent(float percent)
		{
			ReduceCooldown(_cooldown * percent);
		}

		public void Use()
		{
			if (toolInst == null || _currentCooldown > 0 || !player.IsAlive())
			{
				return;
			}

			ToolDef toolDef = toolInst.ToolDef;
			int modIndex = GetModIndex(toolDef);
			int level = toolInst.level;
			Vector3 position = player.transform.position;

			player.PlayAnimation(toolDef.onUseAnimation, true);
			Audio.PlaySounds(toolDef.useSounds);

			switch (toolDef.ToolType)
			{
				case BattleToolType.Boomerang:
					FireProjectile(BOOMERANG_PROJECTILES[modIndex], level, position);
					break;
				case BattleToolType.MagicBow:
					FireProjectile(BOW_PROJECTILES[modIndex], level, position);
					break;
				case BattleToolType.ArcaneSpellbook:
					Projectile book = FireProjectile(SPELLBOOK_PROJECTILES[modIndex], level, position);
					if (book != null)
					{
						book.FindRandomTarget();
					}
					break;
				case BattleToolType.AncientUrn:
					Projectile spirit = FireProjectile(URN_PROJECTILES[modIndex], level, position);
					if (spirit != null)
					{
						spirit.FindRandomTarget();
					}
					break;
				case BattleToolType.MegaHammer:
					SlamHammer(modIndex, level, position);
					break;
			}

			_currentCooldown = _cooldown;
			player.FlashForItemOrAbilityUse();
		}

		int GetModIndex(ToolDef toolDef)
		{
			if (modDef == null || toolDef.modificationDefIds == null)
			{
				return 0;
			}
			int index = System.Array.IndexOf(toolDef.modificationDefIds, modDef.id);
			return Mathf.Clamp(index, 0, BOOMERANG_PROJECTILES.Length - 1);
		}

		Projectile FireProjectile(ProjectileType type, int level, Vector3 position)
		{
			Projectile projectile = ProjectileManager.CreateProjectile(type, level, position, player, Vector2.up);
			if (projectile != null)
			{
				projectile.damageData.toolInst = toolInst;
			}
			return projectile;
		}

		void SlamHammer(int modIndex, int level, Vector3 position)
		{
			Game.CreateGenEffect(position, HAMMER_FG_EFFECTS[modIndex], -1, player.transform);
			Game.CreateGenEffect(position, HAMMER_BG_EFFECTS[modIndex], -1, player.transform);
			FireProjectile(ProjectileType.MegaHammerDebrisHit, level, position);
			CameraController.MediumScreenShake();

			if (modIndex == HAMMER_STUN_MOD)
			{
				ActorFactory.AddStatusEffectToMonstersInRange(new StatusEffect(StatusEffectType.Stun, toolInst, level), player.HeadPos, HAMMER_STUN_RADIUS);
			}
			else if (modIndex == HAMMER_QUAKE_MOD)
			{
				Game.SpawnQuake(player, level, HAMMER_QUAKE_RUPTURES, false);
			}
		}
	}
}
