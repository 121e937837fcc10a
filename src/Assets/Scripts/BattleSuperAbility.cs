/*
 * Runs a player's super ability as a state machine whose charge builds up and is then spent. While
 * NotActive, Tick fills the charge. Activate needs full charge and moves the state to Intro. Intro
 * effects and then the super animator's ANIM_INTRO clip lead to Active. The state returns to
 * NotActive when Tick or UseSuperCharge drain the charge, or when DeactivateSuper is called. Intro
 * and looping GenEffects are kept in lists so they can be detached and killed, and handlers on the
 * animator's onFinishedPlayingClip event are added and removed in pairs. Virtual hooks let derived
 * supers add behaviour at activation, at the end of the intro and around the outro.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using CALNEVEL.Utils;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    public class BattleSuperAbility
    {
        protected Player _player;

        /// <summary>
        /// Kept between 0 and maxCharge while NotActive; during Intro and Active it can go above
        /// maxCharge because Activate adds bonus charge.
        /// </summary>
        protected float _currentCharge = 0;

        /// <summary>
        /// Denominator for ChargeRatio and GetChargePercent. Activate raises it to the charge it
        /// reached with bonuses, and SuperDeactivated puts it back to maxCharge.
        /// </summary>
        private float _calculatedMaxCharge = 0;


        protected SuperAbilityState _currentState = SuperAbilityState.NotActive;

        protected CmpHudButton _button;

        protected SuperAbilityData _superAbilityData;

        protected TinyAnimator _superAnimator;
        protected SpriteRenderer _superSpriteRenderer;

        /// <summary>
        /// Effects created for the intro and for the active loop; the matching lists are emptied
        /// and their effects killed when each phase ends.
        /// </summary>
        protected List<GenEffect> _introEffects;
        protected List<GenEffect> _loopingEffects;

        /// <summary>
        /// Replaces the shared super animator's clips with this super's clips. If both run and idle
        /// clips exist, the run clip switches to idle while the player's final velocity is zero or
        /// less.
        /// </summary>
        public BattleSuperAbility(Player player, SuperAbilityData superAbilityData)
        {
            _player = player;
            _superAbilityData = superAbilityData;

            _introEffects = new List<GenEffect>();
            _loopingEffects = new List<GenEffect>();

            _superAnimator = _player.Super_TinyAnimator;
            _superSpriteRenderer = _player.Super_SpriteRenderer;

            _superAnimator.ClearClips();

            _superAnimator.AddClipsIfNotNull(SuperAnimationRefs.ALL_ANIMS, _superAbilityData.animations.GetAnimationClips());

            TinyAnimationClip runClip;
            TinyAnimationClip idleClip;
            if (_superAnimator.clips.TryGetValue("ANIM_RUN", out runClip) && _superAnimator.clips.TryGetValue("ANIM_IDLE", out idleClip))
            {
                runClip.alternateAnimationCheck = () => { return _player.finalVelocity <= 0; };
                runClip.alternateAnimation = () => { return "ANIM_IDLE"; };
            }

            _calculatedMaxCharge = Game.Def.superAbilityDefs.maxCharge;
        }

        public float CurrentCharge
        {
            get { return _currentCharge; }
            // Clamps to 0..maxCharge, unlike ModifySuper and Tick, which write the field directly.
            set { _currentCharge = Mathf.Clamp(value, 0, Game.def.superAbilityDefs.maxCharge); }
        }

        public float ChargeRatio
        {
            get
            {
                // Relative to the raised maximum, e.g. with maxCharge 100 and a bonus reaching
                // 130, the ratio starts at 1 and reads 0.5 at 65.
                return _currentCharge / _calculatedMaxCharge;
            }
        }

        public SuperAbilityState CurrentState
        {
            get { return _currentState; }
        }

        public string GetIconName()
        {
            return "super_icon_" + _player.GetCharacterClass().ToString().ToLower();
        }

        public static string GetIconName(CharacterClass type)
        {
            return "super_icon_" + type.ToString().ToLower();
        }

        public static string GetNameToken(CharacterClass type)
        {
            // Uses the class enum's integer value, not its name.
            return "ui_super_name_" + ((int)type).ToString();
        }

        public bool CanUse()
        {
            return _currentCharge >= Game.Def.superAbilityDefs.maxCharge;
        }

        public bool IsInIntroState()
        {
            return _currentState == SuperAbilityState.Intro;
        }

        public bool IsActive()
        {
            return _currentState == SuperAbilityState.Active;
        }

        public bool IsNotActive()
        {
            return _currentState == SuperAbilityState.NotActive;
        }

        /// <summary>
        /// While Active, charge drains at SuperDepleateRate per second. While NotActive it fills at
        /// the base rate raised by percentage bonuses, e.g. a rate of 2 with an Intelligence bonus
        /// of 20 and a charge increase of 10 gives 2 × 1.3 = 2.6 per second. In the Intro state it
        /// neither drains nor fills.
        /// </summary>
        public virtual void Tick(float dt)
        {
            if (_currentState == SuperAbilityState.Active)
            {
                float attrRate = _player.GetAttributeValue(Attrib.SuperDepleateRate);

                _currentCharge -= attrRate * dt;
                if (_currentCharge <= 0)
                {
                    SuperDeactivated();
                }
            }
            else if (_currentState == SuperAbilityState.NotActive)
            {
                float totalChargeBonuses = 0.0f;

                float attr = _player.GetAttributeValue(Attrib.SuperChargeRate);
                if(Game.DebugMode && ScreenDebug.cooldownsOff)
                {
                    attr = Game.Def.superAbilityDefs.maxCharge;
                }

                // Intelligence above the configured cap adds no further charge speed.
                float intBonusAttribValue = Mathf.Min(_player.GetAttributeValue(Attrib.Intelligence), Game.Def.intelligenceMaxAttributeAmount);
                float intelligenceBonus = intBonusAttribValue * Game.Def.intelligenceSuperChargeFactor;
                totalChargeBonuses += intelligenceBonus;

                float superChargeIncreaseBonus = _player.GetAttributeValue(Attrib.SuperChargeIncrease);
                totalChargeBonuses += superChargeIncreaseBonus;

                float modifiedSuperChargeRate = attr * (1.0f + totalChargeBonuses / 100.0f);
                float abilityMaxCharge = Game.Def.superAbilityDefs.maxCharge;
                if (_currentCharge < abilityMaxCharge)
                {
                    // Charging pauses while the player is on a special node.
                    if (!_player.OnSpecialNode)
                    {
                        _currentCharge += modifiedSuperChargeRate * dt;

                        // The ready effect plays only on the tick that goes past maxCharge; an
                        // addition that lands exactly on maxCharge does not play it.
                        if (_currentCharge > abilityMaxCharge)
                        {
                            _currentCharge = abilityMaxCharge;

                            if (_button != null)
                            {
                                _button.PlaySuperReadyEffect();
                            }
                        }
                    }
                }
            }
        }

        public void SetHudButton(CmpHudButton button)
        {
            _button = button;
        }

        public float GetChargePercent()
        {
            return Mathf.Clamp01(_currentCharge / _calculatedMaxCharge);
        }

        /// <summary>
        /// Clamps only while NotActive, so during Intro and Active the charge can go above
        /// maxCharge; Activate relies on this for its bonus. The gain effect plays only on a net
        /// increase.
        /// </summary>
        public void ModifySuper(float amount)
        {
            float prevCharge = _currentCharge;

            _currentCharge += amount;
            if (this._currentState == SuperAbilityState.NotActive)
            {
                _currentCharge = Mathf.Clamp(_currentCharge, 0, Game.Def.superAbilityDefs.maxCharge);
            }

            if (_currentCharge > prevCharge && _button != null)
            {
                _button.PlaySuperGainEffect();
            }
        }

        /// <summary>
        /// Ends the super once the charge reaches zero or below, whatever the current state.
        /// </summary>
        public void UseSuperCharge(float chargeAmount)
        {
            _currentCharge -= chargeAmount;
            if (_currentCharge <= 0)
            {
                SuperDeactivated();
            }
        }

        [Show]
        public void Activate()
        {
            // The state is set to Intro before the intro effects are created, so
            // SetLastIntroEffectCallback sees Intro. With no intro effects, IntroEffectFinished
            // runs at once and starts the animation that leads to Active.
            if (_currentState == SuperAbilityState.NotActive && _currentCharge >= Game.Def.superAbilityDefs.maxCharge)
            {
                Vector3 playerPos = _player.transform.position;

                _currentState = SuperAbilityState.Intro;

                _player.PlayAnimation(_superAbilityData.animations.superActivated.name);

                if (_superAbilityData.animations.introEffects.Length > 0)
                {
                    CreateEffectList(_superAbilityData.animations.introEffects, _introEffects);
                }
                else
                {
                    IntroEffectFinished();
                }

                SuperActivated();
                
                if(ScreenHUD.instance != null)
                {
                    ScreenHUD.instance.InitiateScreenTransition(ScreenHUD.HUDScreenTransitions.SuperActive);
                }

                if (_player.GetAttributeValue(Attrib.UsingSuperResetsAllAbilCD) > 0)
                {
                    _player.ZeroAllAbilityCooldowns();
                }

                // The level and attribute bonus is added while the state is Intro, so ModifySuper
                // does not clamp it.
                float attrChargeAmount = _player.GetAttributeValue(Attrib.SuperActivationChargeIncrease);
                float lvlChargeAmount = _player.GetLevel() * Game.Def.superAbilityDefs.bonusChargePerLvl;
                ModifySuper(attrChargeAmount + lvlChargeAmount);
                // Taking the raised charge as the maximum makes ChargeRatio start at 1 and fall to
                // 0 as the charge drains.
                _calculatedMaxCharge = Mathf.Max(Game.Def.superAbilityDefs.maxCharge, _currentCharge);
            }
        }

        [Show]
        public void DeactivateSuper()
        {
            _currentCharge = 0;
            SuperDeactivated();
        }

        /// <summary>
        /// Effects with a delay are created later through Game.DelayedFunction. After the first
        /// intro effect is created, the last intro effect present at that moment gets
        /// IntroEffectFinished as its callback. Passing null as the list leaves the effects
        /// untracked, as the outro does.
        /// </summary>
        void CreateEffectList(SuperAnimationEffect[] effects, List<GenEffect> effectList)
        {
            for (int i = 0; i < effects.Length; i++)
            {
                SuperAnimationEffect effect = effects[i];
                bool isFirstIntro = i == 0 && effectList == _introEffects;
                if (effect.delay > 0)
                {
                    Game.DelayedFunction(() => { CreateEffect(effect, effectList); if (isFirstIntro) SetLastIntroEffectCallback(); }, effect.delay);
                }
                else
                {
                    CreateEffect(effect, effectList);
                    if (isFirstIntro) SetLastIntroEffectCallback();
                }
            }
        }

        /// <summary>
        /// Checked against Intro so that a delayed call arriving after deactivation does nothing.
        /// </summary>
        private void SetLastIntroEffectCallback()
        {
            if (_currentState == SuperAbilityState.Intro && _introEffects.Count > 0)
            {
                _introEffects[_introEffects.Count - 1].finishedCallback = IntroEffectFinished;
            }
        }

        /// <summary>
        /// Placed at the player's position plus the effect's offset, and parented to the player
        /// only when the effect follows the player.
        /// </summary>
        void CreateEffect(SuperAnimationEffect effect, List<GenEffect> effectList)
        {
            Transform parent = null;
            if(effect.followsPlayer)
            {
                parent = _player.transform;
            }
            Vector3 position = _player.transform.position;
            Vector2 startOffsetPosition = position.AddOffset(new Vector2(effect.startPositionOffsetX, effect.startPositionOffsetY));
            GenEffect genEffect = Game.CreateGenEffect(startOffsetPosition, effect.type, -1, parent);

            if (effectList != null)
            {
                effectList.Add(genEffect);
            }
        }

        /// <summary>
        /// Each callback is cleared before Kill so a killed intro effect does not call
        /// IntroEffectFinished.
        /// </summary>
        void CleanupEffectList(List<GenEffect> effects)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                GenEffect effect = effects[i];
                effect.finishedCallback = null;
                effect.Kill();
            }
            effects.Clear();
        }

        void IntroEffectFinished()
        {
            CleanupEffectList(_introEffects);

            // Subscribed before the clip starts, so the transition to Active cannot be missed.
            _superAnimator.onFinishedPlayingClip += IntroAnimationFinished;
            _player.PlaySuperAnimation("ANIM_INTRO");

            _player.ShowRegularCharacter(false);

            SuperIntroEffectFinished();

            CreateEffectList(_superAbilityData.animations.loopingEffects, _loopingEffects);

            _player.SetTrailType(_superAbilityData.footStepType, 0);
        }

        /// <summary>
        /// Unsubscribes itself and moves the state to Active; this is the only place the state
        /// becomes Active.
        /// </summary>
        void IntroAnimationFinished(string animationName, string animationKey)
        {
            _superAnimator.onFinishedPlayingClip -= IntroAnimationFinished;
            _currentState = SuperAbilityState.Active;
        }

        protected virtual void SuperIntroEffectFinished() { }

        protected virtual void SuperActivated() { }

        public virtual void SuperDeactivated()
        {
            // Leaving during the intro unhooks the pending Active transition and kills the intro
            // effects.
            if (_currentState == SuperAbilityState.Intro)
            {
                _superAnimator.onFinishedPlayingClip -= IntroAnimationFinished;
                CleanupEffectList(_introEffects);
            }
            _currentState = SuperAbilityState.NotActive;

            // Read before anything else is changed; a dead player skips the outro animation and
            // effects.
            var playerIsDead = !_player.IsAlive();

            _currentCharge = 0;
            _calculatedMaxCharge = Game.Def.superAbilityDefs.maxCharge;

            if (_button != null)
            {
                _button.StopSuperActiveEffect();
            }

            CleanupEffectList(_loopingEffects);

            if (!playerIsDead) // The character might already be dead at this point, and we should skip anything related to the animations or the super effects.
            {
                PlayExtraOutroBeginEffects();

                CreateEffectList(_superAbilityData.animations.outroEffects, null);

                _superAnimator.onFinishedPlayingClip += OnSuperOutroAnimationFinished;
                _player.PlaySuperAnimation("ANIM_OUTRO");

				Audio.PlaySound (SoundFXType.BattleSuperEnded);
            }
            else
            {
                // Removes any outro handler still attached and shows the normal character right
                // away, because no outro will run.
                _superAnimator.onFinishedPlayingClip -= OnSuperOutroAnimationFinished;
                _player.ShowRegularCharacter(true);
            }

            if(!playerIsDead && !_player.OnSpecialNode && ScreenHUD.instance != null)
            {
                ScreenHUD.instance.InitiateScreenTransition(ScreenHUD.HUDScreenTransitions.SuperEnd);
            }
        }

        /// <summary>
        /// Unsubscribes itself, runs the derived outro-end hook and brings back the normal
        /// character.
        /// </summary>
        void OnSuperOutroAnimationFinished(string animationName, string animationKey)
        {
            _superAnimator.onFinishedPlayingClip -= OnSuperOutroAnimationFinished;
            PlayExtraOutroEndEffects();
            _player.ShowRegularCharacter(true);
        }

        protected virtual void PlayExtraOutroBeginEffects() { }

        protected virtual void PlayExtraOutroEndEffects() { }

        public virtual bool CanTakeDamage()
        {
            return true;
        }

        /// <summary>
        /// True while the super animator's current clip key is either of the two attack keys.
        /// </summary>
        public bool IsAttacking()
        {
            var key = _superAnimator.CurrentAnimationKey;
            return key == "ANIM_ATTACK" || key == "ANIM_ATTACK_2";
        }

        /// <summary>
        /// Each touch plays the attack and spends chargePerUse, which can end the super through
        /// UseSuperCharge.
        /// </summary>
        public virtual void HandleTouch(Vector3 position)
        {
            _player.PlaySuperAnimation("ANIM_ATTACK");
            UseSuperCharge(_superAbilityData.chargePerUse);
        }
    }
}
