/*
 * A HUD button for an ability, a battle item or a key item, with overlay effects. Spawn looks up
 * the children on first use, then always resets the visuals. The SetContent overloads hand the
 * button to the item or ability. A single tinyAnimation plays every effect, so starting a new
 * effect replaces both the current animation and its finish callback. While webbed, the click is
 * redirected to WebTap until the taps are used up or the web animations end. The Web status is
 * removed from the player once no ability or item button has taps left. InRunUnlock runs a timed
 * coroutine that shows, waits, fades and hides.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpHudButton : TinyCmp
	{
		public UIWidget main;
		public UISprite shadow;
		public UISprite item;
		public UISprite cooldownSprite;
		public UISprite bg;
		public TinyButton button;
		public UISprite buttonSprite;
		public UILabel label;
		public TinyLabel tinyLabel;
		public UISprite cancel;
		public Transform animatedTransform;
		public Transform unlockedAnim_T;
		public UISprite unlockAnimBG_UISprite;
		public UITinyAnimator unlockAnimFG_UITinyAnim;
		public Transform unlockAnimFG_T;
		public int index;
		/// <summary>
		/// The total visible time of the unlock effect, counted from when it appears. The
		/// foreground clip time is taken out of this before the fade starts.
		/// </summary>
		private const float UNLOCKED_SHOW_TIME = 3.33f;
		private const float UNLOCKED_FADE_TIME = 1.66f;
		private const float UNLOCKED_WAIT_TIME = 1.25f;
		public UISprite animatedSprite;
		public TinyUIAnim tinyAnimation;
		public BattleAbility ability;
		public BattleItem battleItem;
		public BoxCollider2D collider;
		/// <summary>
		/// The taps still needed to break the web; WebTap treats zero as not webbed.
		/// </summary>
		public int webTapsLeft;
		public static GameObject prefab;
		public const string cmpName = "CmpHudButton";
		/// <summary>
		/// Holds the original click callback while the button is webbed; non-null means a web is
		/// active.
		/// </summary>
		private Action _webbedCallbackCache;

		public static CmpHudButton Spawn(Transform parent)
		{
			CmpHudButton cmpHudButton = UIComponents.ObjFromPrefab<CmpHudButton>(ref CmpHudButton.prefab, "CmpHudButton", parent) as CmpHudButton;
			// A null bg means this instance has not run its child lookups yet; later spawns from
			// the pool skip them.
			if (cmpHudButton.bg == null)
			{
				cmpHudButton.main = cmpHudButton.transform.GetComponent<UIWidget>();
				cmpHudButton.button = cmpHudButton.transform.Find("Button").GetComponent<TinyButton>();
				cmpHudButton.bg = cmpHudButton.button.transform.GetComponent<UISprite>();
				cmpHudButton.collider = cmpHudButton.button.transform.GetComponent<BoxCollider2D>();
				cmpHudButton.buttonSprite = cmpHudButton.button.transform.GetComponent<UISprite>();
				cmpHudButton.shadow = cmpHudButton.transform.Find("Shadow").GetComponent<UISprite>();
				cmpHudButton.item = cmpHudButton.transform.Find("Item").GetComponent<UISprite>();
				cmpHudButton.cooldownSprite = cmpHudButton.transform.Find("Cooldown").GetComponent<UISprite>();
				cmpHudButton.label = cmpHudButton.transform.Find("Label").GetComponent<UILabel>();
				cmpHudButton.tinyLabel = cmpHudButton.transform.Find("Label").GetComponent<TinyLabel>();
				cmpHudButton.cancel = cmpHudButton.transform.Find("Cancel").GetComponent<UISprite>();
				cmpHudButton.animatedSprite = cmpHudButton.transform.Find("AnimatedSprite").GetComponent<UISprite>();
				cmpHudButton.tinyAnimation = cmpHudButton.transform.Find("AnimatedSprite").GetComponent<TinyUIAnim>();
				cmpHudButton.animatedTransform = cmpHudButton.transform.Find("AnimatedSprite");
				cmpHudButton.unlockedAnim_T = cmpHudButton.transform.Find("unlockedAnim");
				cmpHudButton.unlockAnimFG_T = cmpHudButton.unlockedAnim_T.Find("unlocked_fg_anim");
				cmpHudButton.unlockAnimBG_UISprite = cmpHudButton.unlockedAnim_T.Find("unlocked_bg_anim").GetComponent<UISprite>();
				cmpHudButton.unlockAnimFG_UITinyAnim = cmpHudButton.unlockAnimFG_T.GetComponent<UITinyAnimator>();
			}
			// The disabled sprite is taken from the sprite the button shows when spawned.
			cmpHudButton.button.SetDisabledSprite(cmpHudButton.buttonSprite.spriteName);
			// Passing false resets the button without playing the unlock effect.
			cmpHudButton.ResetState(false);
			return cmpHudButton;
		}

		public void ResetState(bool playEquippedEffect = false)
		{
			this.tinyAnimation.gameObject.SetActive(false);
			this.shadow.gameObject.SetActive(false);
			this.item.spriteName = string.Empty;
			this.cooldownSprite.fillAmount = 0f;
			this.label.text = string.Empty;
			this.cancel.gameObject.SetActive(false);
			this.unlockedAnim_T.SetActive(false);
			// The unlock effect plays only when the caller asks for it and
			// ScreenHUD.InRunUnlockEnabled is true.
			if (ScreenHUD.InRunUnlockEnabled && playEquippedEffect)
			{
				this.InRunUnlock();
			}
		}

		public void SetContent(BattleItem item)
		{
			this.battleItem = item;
			if (item != null)
			{
				// The item gets a reference to this button; a null item only clears battleItem.
				item.SetHudButton(this);
			}
		}

		public void SetContent(BattleAbility ability)
		{
			this.ability = ability;
			if (ability != null)
			{
				ability.SetHudButton(this);
			}
		}

		public void SetContent(KeyItemDef keyItem)
		{
			if (keyItem != null)
			{
				this.item.spriteName = keyItem.Icon;
			}
		}

		public void PlayCooldownReduceEffect()
		{
			// One-shot effects hide the animation object when they finish.
			this.tinyAnimation.onAnimationFinished = new Action(this.AnimationFinished);
			this.tinyAnimation.PlayAnimation(UIAnimationType.CooldownReduce);
		}

		public void PlayButtonFlashEffect()
		{
			this.tinyAnimation.onAnimationFinished = new Action(this.AnimationFinished);
			this.tinyAnimation.PlayAnimation(UIAnimationType.ButtonFlash);
		}

		public void PlaySuperGainEffect()
		{
			this.tinyAnimation.onAnimationFinished = new Action(this.AnimationFinished);
			this.tinyAnimation.PlayAnimation(UIAnimationType.SuperGain);
		}

		private void AnimationFinished()
		{
			this.tinyAnimation.onAnimationFinished = new Action(this.AnimationFinished);
			this.tinyAnimation.gameObject.SetActive(false);
		}

		public void PlaySuperReadyLoop()
		{
			// Clearing the callback means nothing hides the animation when a play finishes;
			// StopSuperActiveEffect or a new effect ends it.
			this.tinyAnimation.onAnimationFinished = null;
			this.tinyAnimation.PlayAnimation(UIAnimationType.SuperReadyLoop);
		}

		public void PlaySuperReadyEffect()
		{
			this.tinyAnimation.onAnimationFinished = null;
			this.tinyAnimation.PlayAnimation(UIAnimationType.SuperReady);
			// The ready flash plays first, then the loop that has been queued.
			this.tinyAnimation.QueueAnimation(UIAnimationType.SuperReadyLoop);
		}

		public void PlaySuperActivateEffect()
		{
			this.tinyAnimation.onAnimationFinished = null;
			this.tinyAnimation.PlayAnimation(UIAnimationType.SuperActiveFlash);
			this.tinyAnimation.QueueAnimation(UIAnimationType.SuperActiveLoop);
		}

		public void StopSuperActiveEffect()
		{
			this.tinyAnimation.gameObject.SetActive(false);
		}

		public void InRunUnlock()
		{
			Game.StartCR(this.InRunUnlockCR());
		}

		private IEnumerator InRunUnlockCR()
		{
			// Each wait counts only unpaused time, so pausing stretches the whole sequence.
			yield return new WaitUntil(UNLOCKED_WAIT_TIME, Game.NotPaused);
			this.unlockAnimBG_UISprite.color = Color.white;
			this.unlockedAnim_T.SetActive(true);
			this.unlockAnimFG_T.SetActive(true);
			float clipWaitTime = this.unlockAnimFG_UITinyAnim.clip.TotalTime;
			yield return new WaitUntil(clipWaitTime, Game.NotPaused);
			this.unlockAnimFG_T.SetActive(false);
			// The rest of the show time: a 1 second clip leaves 3.33 − 1 = 2.33 seconds before a
			// 1.66 second fade to zero alpha.
			yield return new WaitUntil(3.33f - clipWaitTime, Game.NotPaused);
			yield return global::CALNEVEL.Utils.Coroutines.Fade(this.unlockAnimBG_UISprite, 1f, 0f, UNLOCKED_FADE_TIME, null, 0f, null);
			this.unlockedAnim_T.SetActive(false);
			yield break;
		}

		public void StartWebButton()
		{
			// The guard means webbing an already webbed button only replays the effect and keeps
			// the cached original callback and tap count.
			if (this._webbedCallbackCache == null)
			{
				this.webTapsLeft = Game.def.tapsToBreakHUDWeb;
				this._webbedCallbackCache = this.button.clickCallback;
				this.button.clickCallback = new Action(this.WebTap);
			}
			// Random.Range with ints excludes the maximum, so one of the first four Flip values is
			// chosen.
			this.animatedSprite.flip = (UIBasicSprite.Flip)UnityEngine.Random.Range(0, 4);
			// When the start animation finishes, WebButton plays an idle animation, and when that
			// finishes EndWebButton runs.
			this.tinyAnimation.onAnimationFinished = new Action(this.WebButton);
			this.tinyAnimation.PlayAnimation(UIAnimationType.HUDWebStart);
		}

		public void WebTap()
		{
			// Taps are ignored once the count is zero, including clicks during the end animation
			// before the original callback is back.
			if (this.webTapsLeft > 0)
			{
				this.webTapsLeft--;
				global::CALNEVEL.Utils.Coroutines.Pop(this.animatedTransform, 0.1f, 0.1f);
				if (this.webTapsLeft == 0)
				{
					Audio.PlaySound(SoundFXType.BattleAbilityWebbedBroken, 0f, 0f, 0f, null, null, null, null);
					this.EndWebButton();
				}
				else
				{
					Audio.PlaySound(SoundFXType.BattleAbilityWebbedDisabled, 0f, 0f, 0f, null, null, null, null);
				}
				// The status is removed only when every ability button and every item button has
				// zero taps left. With two webbed buttons, breaking the first keeps the status,
				// and breaking the second removes it.
				bool flag = false;
				for (int i = 0; i < ScreenHUD.instance.abilityButtons.Length; i++)
				{
					if (ScreenHUD.instance.abilityButtons[i].webTapsLeft > 0)
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					for (int j = 0; j < ScreenHUD.instance.itemButtons.Length; j++)
					{
						if (ScreenHUD.instance.itemButtons[j].webTapsLeft > 0)
						{
							flag = true;
							break;
						}
					}
				}
				if (!flag)
				{
					Game.player.RemoveStatusEffectType(StatusEffectType.Web);
				}
			}
		}

		private void WebButton()
		{
			this.tinyAnimation.onAnimationFinished = new Action(this.EndWebButton);
			// Chooses a left or right idle animation at random.
			this.tinyAnimation.PlayAnimation(((!global::CALNEVEL.Utils.Random.Bool()) ? UIAnimationType.HUDWebRightIdle : UIAnimationType.HUDWebLeftIdle));
		}

		public void EndWebButton()
		{
			// The original callback comes back, and the flip and counter are reset, only after the
			// end animation reports it has finished.
			this.tinyAnimation.onAnimationFinished = delegate
			{
				this.button.clickCallback = this._webbedCallbackCache;
				this._webbedCallbackCache = null;
				this.animatedSprite.flip = UIBasicSprite.Flip.Nothing;
				this.tinyAnimation.gameObject.SetActive(false);
				this.webTapsLeft = 0;
			};
			this.tinyAnimation.PlayAnimation(UIAnimationType.HUDWebEnd);
		}
	}
}
