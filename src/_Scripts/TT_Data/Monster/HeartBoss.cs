/*
 * Runs a boss fight as a phase machine that switches between spawning root obstacles near the
 * player's lanes and spawning monster waves. OnInit resets the phase and loads the wave data from
 * bossDef, so it has to run before Tick. After the intro, each Tick moves to the next phase once
 * the current roots are dead or the current wave is fully killed. Hitting a root damages the boss.
 * On death the boss enters its DEATH state, and a coroutine clears the field, plays the death
 * effects and only then calls the base death handling.
 */
using UnityEngine;
using System.Collections;
using CALNEVEL.Utils;

namespace CALNEVEL
{
	public class HeartBoss : BossHandler
	{
		#region Fields
		private const int IDLE_ID = 0;
		private const int DEATH_ID = 99;

		private const string		IDLE = "idle";
		private const string		SUMMON = "summon";
		private const string		SPROUT = "sprout";
		private const string		SLEEP = "sleep";
		private const string		WAKE = "wake";
		private const string		DEATH = "death";
		private const string		DAMAGE = "damage";
		/// <summary>
		/// Clip names registered with the tiny animator in LoadInTinyAnimatorClips, looked up in
		/// bossDef's clip holder.
		/// </summary>
		private readonly string[]	CLIP_NAMES = { IDLE, SUMMON, SPROUT, SLEEP, WAKE, DEATH, DAMAGE };
		private readonly string[]	PREVIEW_SEQUENCE = { IDLE, SPROUT, IDLE, WAKE, IDLE, SUMMON };

		/// <summary>
		/// Summon then back to idle, played whenever a phase spawns roots or a wave.
		/// </summary>
		private readonly string[] CAST_SEQUENCE = { SUMMON, IDLE };
        private readonly string[] DAMAGE_SEQUENCE = { DAMAGE, IDLE };

        public HeartBossData 		data;
        public LifeCycle			lifeCycle;
		/// <summary>
		/// Replaced by CreateRoot; each phase checks their dead flags to decide when to advance.
		/// </summary>
		public Obstacle				root1;
		public Obstacle				root2;
		#endregion

		#region Properties
		/// <summary>
		/// True once the HP ratio is at or below ONE_THIRDS_HP_RATIO; false while monster is null.
		/// </summary>
		private bool				IsMad				=> monster != null && monster.CurrentHPRatio <= ONE_THIRDS_HP_RATIO;
		private string				IdleAnim			=> IDLE;
		#endregion

		#region Types
		/// <summary>
		/// Phases only move forward: START spawns one root, PHASE_1 waits for it, PHASE_1_POST
		/// waits for the mandoras wave, PHASE_2 waits for two roots, PHASE_2_POST waits for the
		/// treant wave, and PHASE_3 keeps respawning roots.
		/// </summary>
		public enum LifeCycle
		{
			START,
			PHASE_1,
			PHASE_1_POST,
			PHASE_2,
			PHASE_2_POST,
			PHASE_3
		}
		#endregion

		#region Overrides
		public override void Awake()
		{
			base.Awake();
		}
		public override void OnInit() 
		{
			base.OnInit();
			lifeCycle = LifeCycle.START;
			// additionalBossData must be a HeartBossData; otherwise the as cast yields null and
			// data.Init() throws.
			data = bossDef.additionalBossData as HeartBossData;
			data.Init();
			// The boss sleeps until IntroCR plays the wake sequence.
			PlayAnim(SLEEP);
		}
		public override void OnTakeDamage(DamageData damageData)
		{
			base.OnTakeDamage(damageData);
			PlaySequence(DAMAGE_SEQUENCE);
		}
		public override void OnBlockedPlayerAttack() 
		{ 
			base.OnBlockedPlayerAttack();
		}
		public override void OnPlayerRevive()		{}
		public override void OnPlayerDeath()
		{
			EndCurrentState();
			StopCoroutines();
		}
		public override void OnHitInvincible() 
		{
			base.OnHitInvincible();
		}
		public override void OnDeath(Monster monster)
		{
			// Goes through the DEATH state instead of base.OnDeath; base.OnDeath runs at the very
			// end of DeathSequenceCR.
			SetStateToSpecific(DEATH_ID);
		}
		public override void OnPathStarted() 
		{
			if (died) { return; }
        }
		public override void LoadInTinyAnimatorClips()
		{
			base.LoadInTinyAnimatorClips();
			monster.tinyAnimator.AddClipsIfNotNull(CLIP_NAMES, bossDef.tinyAnimationClipHolder.clips);
		}
		public override void PlayLoopingPreviewSequence()
        {
			PlayLoopingSequence(PREVIEW_SEQUENCE);
        }
		public override IEnumerator IntroCR()
		{
			yield return PlaySequence(new[] { WAKE, IDLE });
			// Player input is enabled only after the wake animation finishes.
			Game.playerCanUseInput = true;
		}
		public override void EnteredState(BossState state)
		{
			base.EnteredState(state);
			switch (state.name)
			{
				case "IDLE":
					PlayAnim(IdleAnim);
					break;

                case "SUMMON":
                    PlayAnim(SUMMON);
					break;
				
				case "DEATH":	
					DeathSequence();
					break;
            }
		}
		public override void EndedState(BossState state)
		{
        }
		public override void Tick(float dt) 
		{
			base.Tick(dt);
			if (monster.IsAlive() && playedIntro && !died)
            {
				switch (lifeCycle)
                {
					case LifeCycle.START:

						// Runs on the first eligible tick only, because the phase advances on the
						// next line.
						CreateRoot(ref root1);
						lifeCycle = LifeCycle.PHASE_1;
						PlaySequence(CAST_SEQUENCE);

						break;
					case LifeCycle.PHASE_1:
                        if (root1.dead)
                        {
							PlaySequence(CAST_SEQUENCE);
							lifeCycle = LifeCycle.PHASE_1_POST;
							data.mandorasSpawnWave.Spawn(monster.level, CameraController.mainCam.TopMiddle());
						}
						break;
					case LifeCycle.PHASE_1_POST:
						if (data.mandorasSpawnWave.killedAll)
                        {
							PlaySequence(CAST_SEQUENCE);
							lifeCycle = LifeCycle.PHASE_2;

							CreateRoot(ref root1);
							CreateRoot(ref root2);
						}
						break;
					case LifeCycle.PHASE_2:
						if (root1.dead && root2.dead)
						{
							PlaySequence(CAST_SEQUENCE);
							lifeCycle = LifeCycle.PHASE_2_POST;
							data.treantSpawnWave.Spawn(monster.level, CameraController.mainCam.TopMiddle());
						}
						break;
					case LifeCycle.PHASE_2_POST:
						if (data.treantSpawnWave.killedAll)
						{
							PlaySequence(CAST_SEQUENCE);
							lifeCycle = LifeCycle.PHASE_3;
							data.parasitePlantSpawnWave.Spawn(monster.level, CameraController.mainCam.TopMiddle());

							CreateRoot(ref root1);
							CreateRoot(ref root2);
						}
						break;
					case LifeCycle.PHASE_3:
						// Each root is recreated as soon as it dies, so this phase has no exit and
						// lasts until the boss dies.
						if (root1.dead)
                        {
							PlaySequence(CAST_SEQUENCE);
							CreateRoot(ref root1);
						}
						if (root2.dead)
						{
							PlaySequence(CAST_SEQUENCE);
							CreateRoot(ref root2);
						}
						break;
				}
			}
		}
		#endregion

		#region Public
		void CreateRoot(ref Obstacle obstacle)
        {
			// The position is a random player lane shifted by rootSpawnOffset from the data asset.
			obstacle = Game.CreateObstacle(Game.player.RandomPlayerLanePos().AddOffset(data.rootSpawnOffset), ObstacleType.HeartRoot);
			// Every hit on a root is passed on as player damage to the boss.
			obstacle.onTakeDamage = OnRootTakeDamage;
			obstacle.SetRandomAppearSpots(currentPlayerPositions);
		}

		void OnRootTakeDamage()
        {
			Game.player.DamageMonster(monster);
		}
		void GoToIdleState()
		{
			SetStateToSpecific(IDLE_ID);
		}
		void PlayIdleAnim()
		{
			PlayAnim(IdleAnim);
		}
		void DeathSequence()
		{
			stateChangingActive = false;
			PlayAnim(DEATH);

			StartCoroutine(DeathSequenceCR());
		}
		IEnumerator DeathSequenceCR()
		{
			// A root can still be null if the boss dies before it was first created, for example
			// root2 before PHASE_2.
			if (root1 != null && !root1.dead)
            {
				root1.Die();
			}
			if (root2 != null && !root2.dead)
			{
				root2.Die();
			}

			data.mandorasSpawnWave.InstaKill();
			data.parasitePlantSpawnWave.InstaKill();
			data.treantSpawnWave.InstaKill();

			Game.playerCanUseInput = false;

			// Kills every other living monster, while the instanceId check keeps the boss itself
			// out.
			ActorFactory.KillAllActiveMonsters(otherMonster => otherMonster.IsAlive() && otherMonster.instanceId != monster.instanceId);
			Game.player.CleanupSuperAbility();
			monster.PlayPaletteAnim(Game.Def.animPaletteDefs.redYellowAnim);
			yield return new WaitUntil(0.2f, Game.NotPaused);
			Game.StartCR(Game.SpawnGeneffectsInRadiusCR(GenEffectType.PerkExplosion, monster.BodyPos, 3.2f, 4.0f, 0.2f, 0.2f, MediumScreenShake));
			yield return new WaitUntil(0.4f, Game.NotPaused);
			yield return Utils.Coroutines.Fade(monster.spriteRenderer, 1f, 0f, 4f);
			Game.player.PlayAnimForTime(Game.def.bossKillPlayerCheerTime, "cheer");

			monster.paletteRenderer.StopPaletteAnim();
			yield return new WaitUntil(1f, Game.NotPaused);
			MediumScreenShake();
			// The fade has dropped the sprite to zero alpha, so the colour is reset to make the
			// sprout animation visible.
			monster.spriteRenderer.color = Color.white;
			yield return PlayAnim(SPROUT);
			monster.tinyAnimator.Stop();
			// Restores the input that was disabled at the start of the sequence.
			Game.playerCanUseInput = true;
			yield return null;
			base.OnDeath(monster);
		}
		public void DoDamage()
		{
			Game.DamagePlayersInRadius(monster.AttackPos, monster.monsterDef.offsets.attackRadius, monster, GetDamageData(false));
		}
		#endregion
	}

}
