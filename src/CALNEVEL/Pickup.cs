/*
 * Runs one collectible: Init loads its definition by type, offsets its position and sets clips,
 * shadow and palette, and Tick must run each frame. When the grounded player overlaps the collider
 * circle, GetPickedUp gives the reward, spawns any onPickup spawnables, plays sounds and starts
 * the death effect, and meanwhile the pickup follows the player. isDead is set when the death clip
 * ends, or at once if there is none. Minigame coins that drop well below the player reset the
 * minecart combo once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using CALNEVEL.Utils;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
	public class Pickup : MonoBehaviour
	{
		[NonSerialized]
		public PaletteRenderer Renderer_PaletteRenderer;

		[NonSerialized]
		public Pickup Pickup_Pickup;

		[NonSerialized]
		public SpriteRenderer Renderer_SpriteRenderer;

		[NonSerialized]
		public SpriteRenderer Shadow_SpriteRenderer;

		[NonSerialized]
		public TinyAnimator Renderer_TinyAnimator;

		[NonSerialized]
		public Transform Pickup_T;

		[NonSerialized]
		public Transform Renderer_T;

		[NonSerialized]
		public Transform Shadow_T;

		public PickupType curType;

		[NonSerialized]
		public PickupDef curDef;

		[NonSerialized]
		private float _curSlashTimeout;

		[NonSerialized]
		public List<Node> unwalkableNodes;

		[NonSerialized]
		public Bounds unwalkableBounds;

		/// <summary>
		/// The order must match the clips passed to AddClipsIfNotNull in Init.
		/// </summary>
		public readonly string[] animationKeys = new string[2]
		{
			"idle",
			"death"
		};

		/// <summary>
		/// One-shot guard, so a minigame coin resets the combo at most once per Init.
		/// </summary>
		[NonSerialized]
		public bool resetCombo;

		[NonSerialized]
		public bool isDead;

		[NonSerialized]
		private float _slashTimeout = 1f;

		/// <summary>
		/// Once set, Tick stops checking for collection and keeps the pickup just under the player.
		/// </summary>
		[NonSerialized]
		public bool isPickedUp;

		/// <summary>
		/// Passed on to XP gains and onPickup spawnables.
		/// </summary>
		[NonSerialized]
		public int spawnedAreaId;

		public const string ANIM_IDLE = "idle";

		public const string ANIM_DEATH = "death";

		/// <summary>
		/// Resolves component references by key and clears both sprites, so nothing from an earlier
		/// use shows before Init.
		/// </summary>
		private void Awake()
		{
			Dictionary<string, Component> item = null;
			InstaFinderUtils.DicAll(base.gameObject, out item);
			this.Renderer_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>("Pickup", "Renderer_PaletteRenderer", item);
			this.Pickup_Pickup = InstaFinderUtils.SetField<Pickup>("Pickup", "Pickup_Pickup", item);
			this.Renderer_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("Pickup", "Renderer_SpriteRenderer", item);
			this.Shadow_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("Pickup", "Shadow_SpriteRenderer", item);
			this.Renderer_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("Pickup", "Renderer_TinyAnimator", item);
			this.Pickup_T = InstaFinderUtils.SetField<Transform>("Pickup", "Pickup_T", item);
			this.Renderer_T = InstaFinderUtils.SetField<Transform>("Pickup", "Renderer_T", item);
			this.Shadow_T = InstaFinderUtils.SetField<Transform>("Pickup", "Shadow_T", item);
			this.Renderer_SpriteRenderer.sprite = null;
			this.Renderer_PaletteRenderer.paletteSprite = null;
		}

		public void Init(PickupType type, int spawnedAreaId)
		{
			this.isDead = false;
			this.spawnedAreaId = spawnedAreaId;
			this.resetCombo = false;
			this.curDef = PickupDefs.GetDef(type);
			// An unknown type marks the pickup dead at once and leaves the rest unset.
			if (this.curDef == null)
			{
				this.isDead = true;
			}
			else
			{
				this.isPickedUp = false;
				// Covers an Init that arrives before Awake has filled the references.
				if (this.Pickup_T == null)
				{
					Awake();
				}
				// The offset is added to the current position on each Init, with z forced to 0.
				this.Pickup_T.position = new Vector3(this.Pickup_T.position.x + this.curDef.positionOffset.x, this.Pickup_T.position.y + this.curDef.positionOffset.y, 0f);
				this.Renderer_T.Reset();
				this.Renderer_SpriteRenderer.sprite = null;
				this.Renderer_PaletteRenderer.paletteSprite = null;
				this.Renderer_TinyAnimator.ClearClips();
				this.Renderer_TinyAnimator.AddClipsIfNotNull(this.animationKeys, this.curDef.idleClip, this.curDef.deathClip);
				this.Shadow_SpriteRenderer.sprite = null;
				// The shadow is shown only when the definition has a shadow sprite.
				if ((UnityEngine.Object)this.curDef.shadowSprite != (UnityEngine.Object)null)
				{
					this.Shadow_SpriteRenderer.sprite = this.curDef.shadowSprite;
					this.Shadow_T.localPosition = this.curDef.shadowOffset;
				}
				this.Renderer_PaletteRenderer.SetPalette(this.curDef.normalPalette, this.curDef.palleteVariation);
				if ((UnityEngine.Object)this.curDef.idleClip != (UnityEngine.Object)null)
				{
					TinyAnimationClip outClip = null;
					this.Renderer_TinyAnimator.PlayAnimationName("idle", out outClip);
				}
			}
		}

		public void Tick(float dt)
		{
			this._curSlashTimeout -= dt;
			// Falling more than 1 unit below the camera's world bottom marks the pickup dead.
			if (this.Pickup_T.position.y < CameraController.worldBounds.min.y - 1f)
			{
				this.isDead = true;
			}
			// Collection needs a grounded player whose overlap test hits the collider circle,
			// which is the offset from colliderOffset with colliderRadius.
			if (!this.isPickedUp && Game.player.OnGround && Game.PlayerOverlapCircle(this.Pickup_T.position.AddOffset(this.curDef.colliderOffset.ToVector2()), this.curDef.colliderRadius))
			{
				GetPickedUp();
			}
			else if (this.isPickedUp && !this.isDead)
			{
				// Follows 0.3 units below the player's center while the death clip plays.
				base.transform.position = Game.player.CenterPos + Vector2.down * 0.3f;
			}
			// Example: with the player at y 5, a minigame coin at y 3.7 or lower resets the combo
			// once.
			if (this.curDef.type == PickupType.MinigameCoin && !this.resetCombo && base.transform.position.y < Game.player.transform.position.y - 1.2f)
			{
				MinecartMadness.minecart.ResetCombo();
				this.resetCombo = true;
			}
			Game.SetSortOrderDepending(this.Renderer_SpriteRenderer, this.Pickup_T);
		}

		public void DeathCleanup()
		{
		}

		/// <summary>
		/// With a death clip, isDead waits for it to finish and the callback clears itself. Without
		/// one, isDead is set immediately.
		/// </summary>
		public void DoDeathEffect()
		{
			if ((UnityEngine.Object)this.curDef.deathClip != (UnityEngine.Object)null)
			{
				TinyAnimationClip outClip;
				this.Renderer_TinyAnimator.PlayAnimationName("death", out outClip);
				this.Renderer_TinyAnimator.onFinished = delegate
				{
					this.isDead = true;
					this.Renderer_TinyAnimator.onFinished = null;
				};
			}
			else
			{
				this.isDead = true;
			}
		}

		/// <summary>
		/// isPickedUp is set right after the player is told, so the next Tick cannot collect the
		/// pickup again.
		/// </summary>
		public void GetPickedUp()
		{
			Game.player.CollectedPickup(this);
			this.isPickedUp = true;
			OnPickedUp();
			DeathCleanup();
			Audio.PlaySound(this.curDef.pickupSound, 0f, 0f, 0f, null, null, null, null);
			DoDeathEffect();
		}

		/// <summary>
		/// Coins and coin bags add gold, gems add gems, and XP bags add XP only for a positive
		/// amount. Every type still spawns its onPickup spawnables.
		/// </summary>
		private void OnPickedUp()
		{
			switch (this.curDef.type)
			{
			case PickupType.Coin:
			case PickupType.LargeCoinBag:
				Audio.PlaySound(SoundFXType.BattleCoinCollect, 0f, 0f, 0f, null, null, null, null);
				PlayerManager.ModifyGold(this.curDef.pickupAmount);
				break;
			case PickupType.Gem:
				Audio.PlaySound(SoundFXType.BattleCoinCollect, 0f, 0f, 0f, null, null, null, null);
				PlayerManager.ModifyGems(this.curDef.pickupAmount);
				break;
			case PickupType.SmallXPBag:
			case PickupType.LargeXPBag:
			{
				float num = this.curDef.pickupAmount;
				if (num > 0f)
				{
					PlayerManager.AddXp(num, this.Pickup_T.position, this.spawnedAreaId);
				}
				break;
			}
			}
			if (this.curDef.onPickupSpawnables != null)
			{
				this.curDef.onPickupSpawnables.Spawn(this.Pickup_T.position, this.spawnedAreaId);
			}
		}

		/// <summary>
		/// True when a click lands inside the collider circle.
		/// </summary>
		private bool ClickedInPickup()
		{
			return Game.ClickingWithinRadius(this.Pickup_T.position.AddOffset(this.curDef.colliderOffset.ToVector2()), this.curDef.colliderRadius);
		}

		public void SetSpriteFromHealth()
		{
		}
	}
}
