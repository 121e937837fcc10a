/*
 * Drives a super ability that alternates between an idle phase and a dash. While the super is
 * active and not dashing, Tick keeps the follow effect in step with movement and damages monsters
 * in contact. A touch sets _activatedSuper and chains a start effect, a projectile and an end
 * effect through StartAnimationFinished, ProjectileDestroyed and EndAnimationFinished. The last of
 * these clears the flag, then either deactivates when charge is spent or restores the idle
 * visuals. The flag also blocks damage to the player and postpones SuperDeactivated while the
 * player lives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public class AdventurerSuperAbility : BattleSuperAbility
	{
		private Projectile _projectile;
		private GenEffect _movingEffect;
		/// <summary>
		/// True from a touch until the end effect finishes, so only one dash runs at a time.
		/// </summary>
		private bool _activatedSuper;
		private List<Monster> _nearbyMonsters;
		/// <summary>
		/// Starts at zero, so the first active tick deals damage at once. With dt 0.1, later hits
		/// come every third tick (0.25, 0.15, 0.05, -0.05).
		/// </summary>
		private float _damageTimer;
		
		public bool IsIdle => !_activatedSuper;
		
		public AdventurerSuperAbility(Player player) : base(player, Game.Def.superAbilityDefs.adventureSuperData)
		{
			this._nearbyMonsters = new List<Monster>();
		}

		protected override void SuperIntroEffectFinished()
		{
			base.SuperIntroEffectFinished();
			
			SpawnMovingEffect();
		}
		
		private bool CanDamageNearbyEnemy(Monster monster)
		{
			// Tests the monster against the player's circle given by CenterPos and Radius.
			var hitMonster = monster.IsAlive() && monster.CollidedWithMonster(this._player.CenterPos, this._player.Radius);
			return hitMonster;
		}
		
		public override void Tick(float dt)
		{
			base.Tick(dt);
			
			// lets do damage!
			if (_currentState == SuperAbilityState.Active && !this._activatedSuper)
			{
				// update the moving animation speed
				if (this._movingEffect != null)
				{
					var movingEffectType = (_player.finalVelocity != 0) ? GenEffectType.AdventurerSuperDashMovingEnemy : GenEffectType.AdventurerSuperDashIdleEnemy;
					// Init runs only when the movement state changes, not on every tick.
					if (this._movingEffect.currentDef.type != movingEffectType)
					{
						this._movingEffect.Init(movingEffectType, -1, this._player.transform);
					}
				}
				
				this._damageTimer -= dt;
				if (this._damageTimer <= 0f)
				{
					this._damageTimer = 0.25f;

					// The list is allocated once and refilled here with the monsters that pass
					// CanDamageNearbyEnemy.
					bool anythingHit = ActorFactory.TryGetActiveMonsterCollection(ref this._nearbyMonsters, this.CanDamageNearbyEnemy);
					if (anythingHit)
					{
						var projectileDef = Game.def.projectileDefs.GetDef(ProjectileType.AdventurerSuper);
						var projectileLevel = this.GetDamageLevel();
						var damageData = projectileDef.GetDamageData(projectileLevel);
						// Contact damage is 5 percent of the dash projectile's damage at the
						// player's level, applied once per 0.25 seconds.
						damageData.amount *= 0.05f;

						for (var i = 0; i < this._nearbyMonsters.Count; i++)
						{
							var monster = this._nearbyMonsters[i];
							monster.TakeDamage(damageData);
						}
					}
				}
			}
		}
		
		private void SpawnMovingEffect()
		{
			var movingEffectType = (_player.finalVelocity != 0) ? GenEffectType.AdventurerSuperDashMovingEnemy : GenEffectType.AdventurerSuperDashIdleEnemy;
			this._movingEffect = Game.CreateGenEffect(_player.transform.position, movingEffectType, -1, _player.transform);
		}

		protected override void SuperActivated()
		{
			base.SuperActivated();
			
			Audio.PlaySound(SoundFXType.AbilityAdventurerSuperActivated);
			Audio.PlaySound(SoundFXType.BattleSpecialAttackRelease, 0, 0, 0.25f);
		}

		public override void HandleTouch(Vector3 position)
		{
			if (this._activatedSuper || !this._player.IsAlive()) return;

			this._activatedSuper = true;
			Audio.PlaySound(SoundFXType.AbilityAdventurerSuperProjectile);
			
			this._movingEffect.Init(GenEffectType.AdventurerSuperDashStart, -1, this._player.transform);
			this._movingEffect.finishedCallback = this.StartAnimationFinished;

			_player.ShowShadow(false);
			this.ShowSuperSprite(false);

			base.HandleTouch(position);
		}
		
		protected void StartAnimationFinished()
		{
			this._movingEffect.finishedCallback = null;
			this.CleanupMovingEffect();

			// If the player died during the start effect, no projectile is made.
			if (this._player.IsAlive())
			{
				var projectileLevel = GetDamageLevel();
				this._projectile = ProjectileManager.CreateProjectile(ProjectileType.AdventurerSuper, projectileLevel, this._player.transform.position, this._player, Vector2.zero, 0);
				this._projectile.destroyedCallback = this.ProjectileDestroyed;
				
				CameraController.MediumScreenShake();
			}
		}
		
		private int GetDamageLevel()
		{
			var level = this._player.GetLevel();
			return level;
		}
		
		private void ProjectileDestroyed()
		{
			this._projectile = null;
			this._movingEffect = Game.CreateGenEffect(_player.transform.position, GenEffectType.AdventurerSuperDashEnd, -1, _player.transform);
			this._movingEffect.finishedCallback = this.EndAnimationFinished;
		}
		
		private void EndAnimationFinished()
		{
			this._movingEffect.finishedCallback = null;
			this.CleanupMovingEffect();
			this._activatedSuper = false;

			// With charge spent, the super ends here; the dash flag is already clear, so
			// SuperDeactivated will not return early.
			if (_currentCharge <= 0)
			{
				SuperDeactivated();
				return;
			}
			_player.ShowShadow(true);

			if (this._currentState == SuperAbilityState.Active)
			{
				this.SpawnMovingEffect();
				this.ShowSuperSprite(true);
			}
		}
		
		public override void SuperDeactivated()
		{
			bool isDead = !this._player.IsAlive();
			// Deactivation is ignored while a living player dashes, and EndAnimationFinished calls
			// it again once charge runs out. A dead player forces cleanup.
			if (this._activatedSuper && !isDead)
			{
				return;
			}

			if (this._projectile != null)
			{
				this._projectile.dead = true;
				this._projectile = null;
			}
			this.CleanupMovingEffect();
			this.ShowSuperSprite(true);

			base.SuperDeactivated();
		}
		
		protected override void PlayExtraOutroBeginEffects()
		{
			base.PlayExtraOutroBeginEffects();

			Game.CreateGenEffect(_player.transform.position, GenEffectType.AdventurerSuperBurstFg, -1, _player.transform);
			Game.CreateGenEffect(_player.transform.position, GenEffectType.GroundStrike, -1, _player.transform);
			
			_player.ShowShadow(true);
			
			// The shake comes 0.4 seconds after the outro effects start.
			Game.DelayedFunction(() =>
			{
				CameraController.MediumScreenShake();
			}, 0.4f);
		}
		
		private void ShowSuperSprite(bool show)
		{
			var color = this._superSpriteRenderer.color;
			// Only alpha changes, so the sprite keeps its colour.
			color.a = show ? 1f : 0f;
			this._superSpriteRenderer.color = color;
		}
		
		public override bool CanTakeDamage()
		{
			// cannot take damage while dashing
			var canTakeDamage = !this._activatedSuper;
			return canTakeDamage;
		}
		
		private void CleanupMovingEffect()
		{
			GenEffect.IfNotNullKill(ref this._movingEffect);
		}
	}
}
