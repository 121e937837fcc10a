/*
 * Runs a destructible scene object whose health, look, sounds and drops come from a BreakableDef
 * chosen by type in Init. An outside caller then drives it each frame through Tick. Tick collects
 * hits from clicks, player weapon slashes, player projectiles and an active
 * AdventurerSuperAbility, and sends each one through TakeDamage. TakeDamage lowers health, shows
 * damage feedback, drops debris for three types and calls CheckForDeath. At zero health the object
 * moves to Dying: grid nodes it blocked become walkable again, linked node components are marked
 * Dead, spawnables drop and the death animation plays. Init must run before Tick, because Tick
 * reads curDef and the cached child references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using PRIDALIN;
using PRIDALIN.DQ2;
// ReSharper disable once CheckNamespace - namespace intentionally doesn't match folder structure
namespace CALNEVEL {
	public class Breakable : MonoBehaviour {

		#region generated refs - do not modify or delete this region - InstaFinderUtils - put in Awake method instead of the start method!!
		[NonSerialized] public Breakable Breakable_Breakable;
		[NonSerialized] public PaletteRenderer Renderer_PaletteRenderer;
		[NonSerialized] public SpriteRenderer Renderer_SpriteRenderer;
		[NonSerialized] public TinyAnimator Renderer_TinyAnimator;
		[NonSerialized] public TrailEmitter ParticleEmitter_TrailEmitter;
		[NonSerialized] public Transform Breakable_T,Renderer_T,ParticleEmitter_T;
		#endregion

		public BreakableType curType;
		[NonSerialized] public float curHeath;
		[NonSerialized] public BreakableDef curDef;
		public enum State { Alive, Dying, Dead }
		private readonly string[] CLIPS = new string[] { ANIM_IDLE, ANIM_TAKE_DAMAGE, ANIM_DEATH };
		public const string ANIM_IDLE = "idle";
		public const string ANIM_TAKE_DAMAGE = "takeDamage";
		public const string ANIM_DEATH = "death";
		bool hasTrail;
		[NonSerialized] public State state;
		public int lastSlashId;
		[NonSerialized] public List<Node> unwalkableNodes;
		[NonSerialized] public Bounds unwalkableBounds;
		[NonSerialized] public BreakableNC nodeCmp;
		bool _notifiedPlayerOfCollision;

		public TinySprite tinySprite;

		/// <summary>
		/// Fills the cached child references, then clears both sprites and hides the particle
		/// emitter so nothing shows before Init assigns a definition.
		/// </summary>
		private void Awake() {
			InstaFinderUtils.DicAll(gameObject, out var all);
			Breakable_Breakable = InstaFinderUtils.SetField<Breakable>("Breakable", "Breakable_Breakable", all);
			Renderer_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>("Breakable", "Renderer_PaletteRenderer", all);
			Renderer_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("Breakable", "Renderer_SpriteRenderer", all);
			Renderer_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("Breakable", "Renderer_TinyAnimator", all);
			ParticleEmitter_TrailEmitter = InstaFinderUtils.SetField<TrailEmitter>("Breakable", "ParticleEmitter_TrailEmitter", all);
			Breakable_T = InstaFinderUtils.SetField<Transform>("Breakable", "Breakable_T", all);
			Renderer_T = InstaFinderUtils.SetField<Transform>("Breakable", "Renderer_T", all);
			ParticleEmitter_T = InstaFinderUtils.SetField<Transform>("Breakable", "ParticleEmitter_T", all);
			Renderer_SpriteRenderer.sprite = null;
			Renderer_PaletteRenderer.paletteSprite = null;
			ParticleEmitter_T.SetActive(false);
			tinySprite = new TinySprite(); //Provides custom highlight functionality
		}

		public void OnDisable() {
			Game.onGlobalColorChange -= ChangeBreakableColor;
		}

		/// <summary>
		/// Init can be called before Unity has run Awake, so it calls Awake itself when the cached
		/// references are still empty. With no definition for the type, the object is marked Dead
		/// at once and nothing else is set up.
		/// </summary>
		public void Init(BreakableType type, BreakableNC nodeCmp) {
			curDef = Game.def.breakableDefs.GetDef(type);
			state = State.Alive;
			_notifiedPlayerOfCollision = false;
			this.nodeCmp = nodeCmp;

			if(curDef == null) { state = State.Dead; return; }

			if(Breakable_T == null) Awake();

			curHeath = curDef.health;
			Breakable_T.position = new Vector3(Breakable_T.position.x + curDef.positionOffset.x, Breakable_T.position.y + curDef.positionOffset.y);
			tinySprite.Init(Renderer_SpriteRenderer);
			Renderer_SpriteRenderer.sprite = null;
			Renderer_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(curDef.sortingLayer);
			Renderer_PaletteRenderer.paletteSprite = null;

			Renderer_TinyAnimator.ClearClips();
			if(curDef.idleClip != null) {
				// The clip order must match CLIPS (idle, takeDamage, death), because the two
				// arrays are paired by index.
				TinyAnimationClip[] clips = { curDef.idleClip, curDef.damageClip, curDef.deathClip };
				Renderer_TinyAnimator.AddClipsIfNotNull(CLIPS, clips);
			} else if(curDef.lifeCycle != null && curDef.lifeCycle.Count > 0) {
				Renderer_SpriteRenderer.sprite = curDef.lifeCycle[0];
			}

			Renderer_PaletteRenderer.SetPalette(curDef.normalPalette, curDef.palleteVariation);
			if(curDef.idleClip != null) Renderer_TinyAnimator.PlayAnimationName(ANIM_IDLE, out _);

			if(curDef.unWalkable) {
				// The list is reused across Init calls. Grid nodes are only marked unwalkable when
				// makeAstarUnwalkable is set, but the bounds are stored in every case.
				// DeathCleanup restores the nodes in this list.
				if(unwalkableNodes != null) unwalkableNodes.Clear(); else unwalkableNodes = new List<Node>();
				if(curDef.makeAstarUnwalkable) {
					MasterGrid.NodesFromWorldPoint(transform.position.AddOffset(curDef.unWalkableOffset), curDef.unWalkableSize, unwalkableNodes);
					for(int i = 0; i < unwalkableNodes.Count; ++i) unwalkableNodes[i].walkable = false;
				}
				unwalkableBounds = new Bounds(transform.position.AddOffset(curDef.unWalkableOffset), curDef.unWalkableSize);
			}

			// The subscription is removed in OnDisable. The current global color is applied at
			// once so the sprite matches before the next change event.
			Game.onGlobalColorChange += ChangeBreakableColor;
			ChangeBreakableColor(Game.GlobalColor);

			if(curDef.idleTrail.useTrail) {
				hasTrail = true;
				ParticleEmitter_T.SetActive(true);
				ParticleEmitter_TrailEmitter.Init(curDef.idleTrail, null);
			} else {
				hasTrail = false;
				ParticleEmitter_T.SetActive(false);
			}
		}

		public void ChangeBreakableColor(Color c) {
			Renderer_SpriteRenderer.color = c;
		}

		public void Tick(float dt) {
			// Falling more than 2 units below the camera's world bounds sets Dead directly. This
			// skips Dying, so no drops, sounds or node restoration happen.
			if(Breakable_T.position.y < CameraController.worldBounds.min.y - 2f) { state = State.Dead; }
			if(state != State.Alive) return;
			if(hasTrail) ParticleEmitter_TrailEmitter.Tick(dt);

			// Each hit source checks state again because an earlier hit in the same frame may
			// already have killed the object.
			if(curDef.clickable && Game.state != GameState.CreditsRoll && ClickedInBreakable()) { TakeDamage(); }
			Vector2 pos = Breakable_T.position.AddOffset(curDef.colliderOffset);
			float r = curDef.colliderRadius;

			// The stored slash id is passed in and the returned id is kept in lastSlashId for the
			// next frame's check.
			if(state == State.Alive && curDef.slashable && Game.HitWithPlayerWeapon(pos, r, lastSlashId, out lastSlashId)) TakeDamage();
			if(state == State.Alive && curDef.projectilesCanHit) {
				List<Projectile> projs = Game.ActivePlayerProjectilesHit(pos, r);
				// Every projectile that passes its own collision check deals 1 damage. Once the
				// object dies, TakeDamage ignores the remaining hits.
				for(int i = 0; i < projs.Count; ++i) {
					Projectile p = projs[i];
					if(p.ObjectCollisionCheck(this, pos)) {
						TakeDamage();
					}
				}
				if(Game.player.superAbility != null) {
					AdventurerSuperAbility superAbility = Game.player.superAbility as AdventurerSuperAbility;
					if(superAbility != null) {
						if(superAbility.IsActive() && Game.PlayerWithinRadius(pos, r)) {
							TakeDamage();
						}
					}
				}
			}

			// Let the player know he's been blocked by a breakable object
			if(!_notifiedPlayerOfCollision && Game.CircleWithinCircle(pos, Game.player.CenterPos, r, Game.player.Player_CircleCollider2D.radius)) {
				// The player is told only once per Init, and only while on the ground. Contact
				// made in the air is checked again on later frames.
				if(Game.player.OnGround) {
					_notifiedPlayerOfCollision = true;
					Game.player.HitBreakable(this);
				}
			}

			tinySprite.Apply();

			Game.SetSortOrderDepending(Renderer_SpriteRenderer, Breakable_T, curDef.sortingYOffset);
		}

		/// <summary>
		/// With a damage clip, the damage animation plays first and the kill happens when it
		/// finishes. The damage dealt is the health remaining at that moment, which brings health
		/// to exactly 0. A breakable that is no longer Alive is left alone.
		/// </summary>
		public void InstaKill() {
			if(curDef.damageClip != null) {
				if(state == State.Alive){
					tinySprite.Highlight(curDef.onDamageHighlight, null);
					Renderer_TinyAnimator.onFinished = () => { Renderer_TinyAnimator.onFinished = null; TakeDamage(curHeath); };
					Renderer_TinyAnimator.PlayAnimationName(ANIM_TAKE_DAMAGE, out _, true);
				}
			} else {
				TakeDamage(curHeath);
			}
		}

		/// <summary>
		/// Health can go below zero. The use sound only plays while health stays positive, because
		/// the death sound comes from CheckForDeath instead.
		/// </summary>
		public void TakeDamage(float damageAmount = 1f) {
			if(state != State.Alive) return;
			curHeath -= damageAmount;
			if(curHeath > 0f) {
				Audio.PlaySound(curDef.onUseSoundEffect);
			}

			if(curDef.damageClip != null) {
				if(curHeath > 0f) {
					// After the damage animation ends, PlayIdleAnim clears this callback and
					// returns to the idle loop.
					Renderer_TinyAnimator.onFinished = PlayIdleAnim;
					Renderer_TinyAnimator.PlayAnimationName(ANIM_TAKE_DAMAGE, out _, true);
				}
			} else {
				SetSpriteFromHealth();
			}
			tinySprite.Highlight(curDef.onDamageHighlight, null);
			if (curDef.type == BreakableType.GoblinGate)
			{
				Game.CreateDropletsVariantRange(transform.position + Vector3.up, LootItemTypes.goblin_gate_debris, nodeCmp.AreaId, 0, 3);
			}
			if (curDef.type == BreakableType.QueenChair)
			{
				Game.CreateDropletsVariantRange(transform.position - Vector3.up, LootItemTypes.queenthrone_debris, nodeCmp.AreaId, 0, 2);
			}
			if(curDef.type == BreakableType.Sands_LargePot) 
			{
				Game.CreateDropletsVariantRange(transform.position - Vector3.up, LootItemTypes.shifting_pot_debris, nodeCmp.AreaId, 0, 2);
			}
			CheckForDeath();
		}

		/// <summary>
		/// The pending onFinished callback is cleared so a queued return to idle or a delayed
		/// InstaKill cannot override the death animation.
		/// </summary>
		void CheckForDeath() {
			if(curHeath <= 0f) {
				state = State.Dying;
				ParticleEmitter_T.SetActive(false);
				Renderer_TinyAnimator.onFinished = null;
				if(nodeCmp != null) {
					nodeCmp.broken = true;
					if(nodeCmp.secretType != SecretBreakableType.Unspecified) {
						SessionSecretDefs.IncrementType(nodeCmp.secretType, Breakable_T, curDef.sessUIOffset);
					}
				}

				MapNodesDef currentMap = Map.CurrentMap;
				if(nodeCmp.onBreakCmpsToDisable != null && nodeCmp.onBreakCmpsToDisable.Count > 0) {
					for(int i = 0; i < nodeCmp.onBreakCmpsToDisable.Count; i++) {
						int nodeId = nodeCmp.onBreakCmpsToDisable[i];

						NodeComponent comp = currentMap.GetNodeComponent(nodeId);
						if(comp != null && comp.state == NodeComponent.State.Active) {
							comp.state = NodeComponent.State.Dead;
						}
					}
				}
				
				curDef.spawnables.Spawn(Breakable_T.position, nodeCmp.AreaId);
				Audio.PlaySound(curDef.deathSoundEffect);
				DeathCleanup();
				Renderer_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(curDef.deathSortingLayer);
				// PlayAnimationName returns whether the clip played, and the death palette is
				// applied only in that case.
				if(curDef.deathClip != null && Renderer_TinyAnimator.PlayAnimationName(ANIM_DEATH, out _, true)) {
					Renderer_PaletteRenderer.SetPalette(curDef.deathPalette, curDef.deathPaletteVariation);
				}
				PlayerManager.playerAchievements.ModProgress(Achieve.CollateralDamage, 1, false);
			}
		}

		void PlayIdleAnim() {
			Renderer_TinyAnimator.onFinished = null;
			Renderer_TinyAnimator.PlayAnimationName(ANIM_IDLE, out _);
		}

		public void DeathCleanup() {
			if(curDef.unWalkable) {
				for(int i = 0; i < unwalkableNodes.Count; ++i)
					unwalkableNodes[i].walkable = true;
			}
		}

		bool ClickedInBreakable() {
			return Game.ClickingWithinRadius(Breakable_T.position.AddOffset(curDef.colliderOffset), curDef.colliderRadius);
		}

		/// <summary>
		/// Maps lost health onto the lifeCycle sprites. Example: health 3 with 4 sprites. At
		/// curHeath 1, (1 - 1/3) × 3 = 2, giving sprite 2. At curHeath 3 the result is sprite 0. At
		/// 0 or below, Clamp01 caps the ratio at 1, giving the last sprite (3).
		/// </summary>
		public void SetSpriteFromHealth() {
			if(curDef != null && curDef.lifeCycle != null && curDef.lifeCycle.Count > 0) {
				int index = Mathf.Clamp(Mathf.RoundToInt(Mathf.Clamp01(1f - curHeath / curDef.health) * (curDef.lifeCycle.Count-1)), 0, curDef.lifeCycle.Count - 1);
				Renderer_SpriteRenderer.sprite = curDef.lifeCycle[index];
			}
		}
	}
}
