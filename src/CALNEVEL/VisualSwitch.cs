/*
 * Drives the visuals of one lane's switch: the constructor stores its transform and renderers, and
 * Init binds a definition, clip set and node component, then shows the switch and plays the active
 * clip. SteppedOnSwitch checks whether this lane is marked correct on the node component, plays
 * the positive or negative sound unless the node is silent, records the choice on the node
 * component and plays the matching press clip. Tick only updates sorting while the renderer is
 * active in the hierarchy.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;
using CALNEVEL.Utils;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
	public class VisualSwitch
	{
		public LanePosition lanePosition;

		public Transform transform;

		public SwitchDef currentDef;

		public SwitchClips switchClips;

		public SpriteRenderer renderer;

		public TinyAnimator animator;

		public PaletteRenderer paletteRenderer;

		public SwitchNC nodeCmp;

		public bool canPress;

		public bool hidden;

		public VisualSwitch(LanePosition lane, Transform transform, SpriteRenderer renderer, TinyAnimator animator, PaletteRenderer paletteRenderer)
		{
			this.lanePosition = lane;
			this.transform = transform;
			this.renderer = renderer;
			this.animator = animator;
			this.paletteRenderer = paletteRenderer;
		}

		/// <summary>
		/// The clip order passed here must match Switch.animationKeys.
		/// </summary>
		public void Init(SwitchDef def, SwitchClips switchClips, SwitchNC nodeComponent)
		{
			this.nodeCmp = nodeComponent;
			this.currentDef = def;
			this.canPress = true;
			this.switchClips = switchClips;
			this.renderer.sprite = null;
			this.paletteRenderer.paletteSprite = null;
			SetActive(true);
			this.animator.ClearClips();
			this.animator.AddClipsIfNotNull(Switch.animationKeys, switchClips.activeClip, switchClips.disabledClip, switchClips.pressCorrectClip, switchClips.pressWrongClip);
			this.paletteRenderer.SetPalette(this.currentDef.normalPalette, this.currentDef.palleteVariation);
			Activate();
		}

		/// <summary>
		/// Reads this lane's flag from the node component; any other lane value gives false.
		/// </summary>
		public bool IsCorrectLane()
		{
			bool result = false;
			switch (this.lanePosition)
			{
			case LanePosition.LeftLane:
				result = this.nodeCmp.leftLaneCorrect;
				break;
			case LanePosition.CenterLane:
				result = this.nodeCmp.centerLaneCorrect;
				break;
			case LanePosition.RightLane:
				result = this.nodeCmp.rightLaneCorrect;
				break;
			}
			return result;
		}

		/// <summary>
		/// hidden always holds the opposite of the active state set here.
		/// </summary>
		public void SetActive(bool active)
		{
			this.transform.gameObject.SetActive(active);
			this.hidden = !active;
		}

		public void Tick(float dt)
		{
			if (this.renderer.gameObject.activeInHierarchy)
			{
				Game.SetSortOrderDepending(this.renderer, this.transform, this.currentDef.sortOrderOffset);
			}
		}

		public void Activate()
		{
			if ((UnityEngine.Object)this.switchClips.activeClip != (UnityEngine.Object)null)
			{
				// The name must be one of the Switch.animationKeys entries that Init registered.
				this.animator.PlayAnimationName("ANIM_ACTIVE");
			}
		}

		public void Disable()
		{
			if ((UnityEngine.Object)this.switchClips.disabledClip != (UnityEngine.Object)null)
			{
				this.animator.PlayAnimationName("ANIM_DISABLED");
			}
		}

		public void SteppedOnSwitch()
		{
			bool flag = this.IsCorrectLane();
			// isSilent mutes only the sounds; choice flags, animations and secrets still apply.
			if (!this.nodeCmp.isSilent)
			{
				if (flag)
				{
					// A positiveSoundOverride of None falls back to the default positive sound.
					SoundFXType soundFX = (this.nodeCmp.positiveSoundOverride == SoundFXType.None) ? SoundFXType.PuzzleSwitchPositive2 : this.nodeCmp.positiveSoundOverride;
					Audio.PlaySound(soundFX, 0f, 0f, 0f, null, null, null, null);
				}
				else
				{
					Audio.PlaySound(SoundFXType.BattleSwitchNegative, 0f, 0f, 0f, null, null, null, null);
				}
			}
			if (flag)
			{
				// correctChoice and wrongChoice are set only when the matching press clip exists.
				if ((UnityEngine.Object)this.switchClips.pressCorrectClip != (UnityEngine.Object)null)
				{
					this.nodeCmp.correctChoice = true;
					this.animator.PlayAnimationName("ANIM_PRESS_CORRECT");
				}
				// Only a correct lane with a non-zero secretType adds to the session secret, shown
				// at the switch with sessUIOffset.
				if (this.nodeCmp.secretType != 0)
				{
					SessionSecretDefs.IncrementType(this.nodeCmp.secretType, this.transform, this.currentDef.sessUIOffset);
				}
			}
			else if ((UnityEngine.Object)this.switchClips.pressWrongClip != (UnityEngine.Object)null)
			{
				this.nodeCmp.wrongChoice = true;
				this.animator.PlayAnimationName("ANIM_PRESS_WRONG");
			}
		}
	}
}
