/*
 * Drives a hold-to-charge weapon special and caches loaded sprite sheets. Awake registers the
 * phase clips on a foreground and a background animator, Init picks a def and sums its charge
 * time, StartHoldingSpecial begins charging, Tick moves through the def's phases by scaled hold
 * time, and EndHoldingSpecial releases whatever the current phase grants. The flags active and
 * stoppedSpecial are shared by these calls and block a new charge until the background end
 * animation of the last release finishes. SpriteSheetCache loads the sprites at a resource path
 * once and returns the same SpriteSheet on later requests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using PRIDALIN;
using PRIDALIN.DQ2;


namespace CALNEVEL
{
    public class SpecialAttack : MonoBehaviour
    {
        /// <summary>
        /// These component references are not serialized; Awake fills them by name from a
        /// dictionary, and a missing key makes the Dictionary indexer throw there.
        /// </summary>
        [NonSerialized]public PaletteRenderer SpecialAttackFG_PaletteRenderer;
        [NonSerialized]public PaletteRenderer SpecialAttackBG_PaletteRenderer;
        [NonSerialized]public SpecialAttack SpecialAttack_SpecialAttack;
        [NonSerialized]public SpriteRenderer SpecialAttackFG_SpriteRenderer;
        [NonSerialized]public SpriteRenderer SpecialAttackBG_SpriteRenderer;
        [NonSerialized]public TinyAnimator SpecialAttackFG_TinyAnimator;
        [NonSerialized]public TinyAnimator SpecialAttackBG_TinyAnimator;
        [NonSerialized]public Transform SpecialAttack_T;
        [NonSerialized]public Transform SpecialAttackFG_T;
        [NonSerialized]public Transform SpecialAttackBG_T;
        /// <summary>
        /// The def id that also gets the soul-release coroutine and the extra background effect in
        /// EndHoldingSpecial.
        /// </summary>
        public const int SOULKEEPER_DEF_ID = 8;

        public SpecialAttackDef currentDef;
        public Player _player;
        /// <summary>
        /// Set by StartHoldingSpecial and cleared only when a release finishes (at once for Anim1,
        /// otherwise when END ends) or by ResetSpecial.
        /// </summary>
        public bool active;
        /// <summary>
        /// True only while the button is held. It is cleared at release even though active can stay
        /// true during the END animation.
        /// </summary>
        public bool inAction;
        /// <summary>
        /// Time spent in the current phase only. Tick resets it to 0 whenever a phase advances.
        /// </summary>
        public float holdTime;
        public SpecialAttackPhase currentSpecialAttackPhase;
        public int currentPhaseIndex;
        /// <summary>
        /// Set at release. It stops Tick from charging and StartHoldingSpecial from restarting
        /// until the release has finished.
        /// </summary>
        public bool stoppedSpecial;
        /// <summary>
        /// The sum of phaseTime over every phase except the last, computed in Init.
        /// </summary>
        public float totalChargeUpTime;
        /// <summary>
        /// Scaled hold time added up across all phases since the charge started. It is never reset
        /// on a phase change.
        /// </summary>
        public float currentTotalHoldTime;

        /// <summary>
        /// For example, with phase times 1, 2 and 4, totalChargeUpTime is 3, so 1.5 s of scaled
        /// hold gives 0.5, and anything past 3 s clamps to 1.
        /// </summary>
        public float ChargeRatio
        {
            get { return Mathf.Clamp01(currentTotalHoldTime / totalChargeUpTime); }
        }
        public event System.Action onChargeStarted;
        public event System.Action onChargeEnded;

        /// <summary>
        /// The FG and BG clip lists are filled phase by phase with the same AddClipsToList calls,
        /// so the same clipNames list is used to name both.
        /// </summary>
        public void Awake()
        {
            var dict = new Dictionary<string,Component>();
            InstaFinderUtils.DicAll(gameObject, out dict);
            SpecialAttackFG_PaletteRenderer = dict["SpecialAttackFG_PaletteRenderer"] as PaletteRenderer;
            SpecialAttackBG_PaletteRenderer = dict["SpecialAttackBG_PaletteRenderer"] as PaletteRenderer;
            SpecialAttack_SpecialAttack = dict["SpecialAttack_SpecialAttack"] as SpecialAttack;

            SpecialAttackFG_SpriteRenderer = dict["SpecialAttackFG_SpriteRenderer"] as SpriteRenderer;
            SpecialAttackBG_SpriteRenderer = dict["SpecialAttackBG_SpriteRenderer"] as SpriteRenderer;
            SpecialAttackFG_TinyAnimator = dict["SpecialAttackFG_TinyAnimator"] as TinyAnimator;
            SpecialAttackBG_TinyAnimator = dict["SpecialAttackBG_TinyAnimator"] as TinyAnimator;

            SpecialAttack_T = dict["SpecialAttack_T"] as Transform;
            SpecialAttackFG_T = dict["SpecialAttackFG_T"] as Transform;
            SpecialAttackBG_T = dict["SpecialAttackBG_T"] as Transform;

            var clipNames = new List<string> { SpecialAttackAnimRefs.AnimIntroName(1), SpecialAttackAnimRefs.AnimLoopName(1),
                                               SpecialAttackAnimRefs.AnimIntroName(2), SpecialAttackAnimRefs.AnimLoopName(2),
                                               SpecialAttackAnimRefs.AnimIntroName(3), SpecialAttackAnimRefs.AnimLoopName(3),
                                               SpecialAttackAnimRefs.AnimIntroName(4), SpecialAttackAnimRefs.AnimLoopName(4) };

            var animRefs =  Game.Def.specialAttackDefs.animRefs;
            var FGclips = new List<TinyAnimationClip>();
            var BGclips = new List<TinyAnimationClip>();

            animRefs.phase1.AddClipsToList(FGclips, BGclips);
            animRefs.phase2.AddClipsToList(FGclips, BGclips);
            animRefs.phase3.AddClipsToList(FGclips, BGclips);
            animRefs.phase4.AddClipsToList(FGclips, BGclips);
            // The end clip is added to the background list only, which is why "END" is appended to
            // clipNames after the foreground call and before the background call.
            BGclips.Add(animRefs.specialAttackEnd);

            SpecialAttackFG_TinyAnimator.AddClipsIfNotNull(clipNames.ToArray(),FGclips.ToArray());
            clipNames.Add("END");
            SpecialAttackBG_TinyAnimator.AddClipsIfNotNull(clipNames.ToArray(),BGclips.ToArray());
        }

        /// <summary>
        /// Init clears leftover sprites and charge timing, but it leaves active and stoppedSpecial
        /// unchanged.
        /// </summary>
        public void Init(SpecialAttackDef def, Player player)
        {
            SpecialAttackFG_SpriteRenderer.sprite = null;
            SpecialAttackBG_SpriteRenderer.sprite = null;

            _player = player;
            totalChargeUpTime = 0f;
            currentTotalHoldTime = 0f;
            inAction = false;
            currentDef = def;
            if (currentDef == null)
            {
                // With no def there is nothing to show, so both layers are hidden.
                SpecialAttackFG_T.gameObject.SetActive(false);
                SpecialAttackBG_T.gameObject.SetActive(false);
            }
            else
            {
                // The last phase is the maxed state that Tick never advances out of, so its time
                // is excluded. For example, phase times 0.5, 1 and 2 give 1.5.
                for (var i = 0; i < currentDef.phases.Length - 1; i++)
                {
                    totalChargeUpTime += currentDef.phases[i].phaseTime;
                }

                var animRefs = Game.Def.specialAttackDefs.animRefs;
                SpecialAttackFG_PaletteRenderer.SetPalette(animRefs.paletteSprite, 0);
                SpecialAttackBG_PaletteRenderer.SetPalette(animRefs.paletteSprite, 0);
            }
        }

        public void StartHoldingSpecial()
        {
            // The request is ignored while a charge or release is in progress, when there is no
            // def or the def has no phases, or while a previous END animation has not finished.
            if (active == false && currentDef != null && currentDef.phases.Length > 0 && !stoppedSpecial)
            {
                // Callbacks are cleared before Stop, so an intro-to-loop callback from an earlier
                // charge cannot replace the animation that starts below.
                SpecialAttackFG_TinyAnimator.onFinished = null;
                SpecialAttackBG_TinyAnimator.onFinished = null;
                SpecialAttackFG_T.gameObject.SetActive(true);
                SpecialAttackBG_T.gameObject.SetActive(true);

                active = true;
                inAction = true;
                holdTime = 0.0f;
                currentPhaseIndex = 0;
                currentTotalHoldTime = 0f;

                SpecialAttackFG_TinyAnimator.Stop();
                SpecialAttackBG_TinyAnimator.Stop();

                currentSpecialAttackPhase = currentDef.phases[currentPhaseIndex];
                PlayAnimation(currentSpecialAttackPhase.animationLvl);

                // IsActivelyCharging is passed as the last argument. It returns false once the
                // last phase is reached or the special is released.
                Audio.PlaySound(SoundFXType.BattleSpecialAttackCharge,0,Game.def.chargeSoundPitchDelta,0,IsActivelyCharging);

                if (onChargeStarted != null)
                {
                    onChargeStarted();
                }
            }
        }

        /// <summary>
        /// EndHoldingSpecial hides the visuals, then applies the effects of the phase held at
        /// release. The level used for those effects scales with how far the charge got and with
        /// the weapon's level.
        /// </summary>
        public void EndHoldingSpecial()
        {
            inAction = false;
            stoppedSpecial = true;
            int level = 1;
            // The foreground hides at once. The background stays visible to play the END clip
            // unless the charge never left the first animation level.
            SpecialAttackFG_T.gameObject.SetActive(false);


            if (currentSpecialAttackPhase.animationLvl != SpecialAttackAnim.Anim1)
            {
                // This callback is the only place a non-Anim1 release clears active and
                // stoppedSpecial, so a new charge cannot start until END finishes. The release
                // sound plays only on this path.
                SpecialAttackBG_TinyAnimator.onFinished = () =>
                {
                    SpecialAttackBG_T.gameObject.SetActive(false);
                    active = false;
                    stoppedSpecial = false;
                    Audio.PlaySound(SoundFXType.BattleSpecialAttackRelease);
                        
                };
                TinyAnimationClip outClip;
                SpecialAttackBG_TinyAnimator.PlayAnimationName("END",
                    out outClip, false);
            }
            else
            {

                // An Anim1 release finishes at once and plays no release sound.
                SpecialAttackBG_T.gameObject.SetActive(false);
                active = false;
                stoppedSpecial = false;
            }

            //You can't use the weapon specials on the node. So it doesn't make sense to proceed past this check.
            if (_player.OnSpecialNode)
            {
                return;
            }
            
            if (_player.WeaponInst != null)
            {
                // Phase progress is multiplied by the weapon level. For example, with 4 phases, a
                // release in phase index 1 and weapon level 10, the result is (2/4)*10 = 5. The
                // Max keeps it at least 1. Without a weapon, level stays 1.
                var levelFromPhase = ((float) currentPhaseIndex + 1) / (float) currentDef.phases.Length*_player.WeaponInst.level;
                level = Mathf.Max(1, (int)levelFromPhase);

            }

            // For example, level 5 with a levelModifier of 1.5 gives floor(7.5) = 7. The result is
            // never below 1.
            int modLevel = Mathf.Max(1, Mathf.FloorToInt(level * currentDef.levelModifier));

            if (currentSpecialAttackPhase.projectile != ProjectileType.None)
            {
                Projectile createdProj = null;
                if (currentSpecialAttackPhase.projectile == ProjectileType.MagicOrbs)
                {
                    // The loop spawns currentPhaseIndex orbs, so a release in phase 0 spawns none.
                    // The orbs are staggered 0.2 s apart. Each delayed call reads
                    // currentSpecialAttackPhase and the player position when it runs.
                    for (int i = 0; i < currentPhaseIndex; i++)
                    {
                        Game.DelayedFunction(() =>
                        {
                            createdProj = ProjectileManager.CreateProjectile(currentSpecialAttackPhase.projectile, modLevel, _player.transform.position, _player, Vector2.up);
                            createdProj.FindRandomTarget();
                            createdProj.damageData.isWeaponSpecial = true;
                            createdProj.SetFromWeaponSpecial(currentSpecialAttackPhase.paletteType);
                        }, 0.2f * i);

                    }
                }
                else
                {
                    // The start offset centres the row on the player. For example, 3 projectiles
                    // with a spread of 0.5 give x offsets of -0.5, 0 and 0.5. A single projectile
                    // gets 0.
                    var spread = (currentSpecialAttackPhase.projectileCount - 1) * -0.5f * currentDef.projectileSpread;
                    for (int i = 0; i < currentSpecialAttackPhase.projectileCount; i++)
                    {
                        createdProj = ProjectileManager.CreateProjectile(currentSpecialAttackPhase.projectile, modLevel, _player.transform.position.ModX(spread), _player, Vector2.up);
                        createdProj.SetFromWeaponSpecial(currentSpecialAttackPhase.paletteType);
                        spread += currentDef.projectileSpread;
                    }
                }

                if (currentDef.id == SOULKEEPER_DEF_ID)
                {
                    // The soul release runs as a coroutine on top of the projectiles launched
                    // above.
                    Game.StartCR(ReleaseSoulsCR(modLevel));
                }
            }

            if (currentSpecialAttackPhase.statusEffect != StatusEffectType.None)
            {
                // The final argument marks the status effect as coming from a weapon special.
                _player.AddStatusEffect(new StatusEffect(currentSpecialAttackPhase.statusEffect, null, modLevel, true));
            }

            if (currentSpecialAttackPhase.battleEffect != BattleEffectType.None)
            {
                HandleBattleEffectLaunch(currentSpecialAttackPhase.battleEffect, modLevel);
            }

            if (currentSpecialAttackPhase.genEffect != GenEffectType.None)
            {
                var genEffect = Game.CreateGenEffect(_player.HeadPos, currentSpecialAttackPhase.genEffect, -1, _player.transform);
                if (genEffect.currentDef.HasDirectionalClips())
                {
                    // The player's current animation name picks the direction: "Attack" gives
                    // Left, "attack_2" gives Right, and any other name leaves the default.
                    var playerAttack = _player.CurrentAnimation;

                    if (playerAttack == "Attack")
                    {
                        genEffect.SetDirection(GenEffectDirection.Left);
                    }
                    else if (playerAttack == "attack_2")
                    {
                        genEffect.SetDirection(GenEffectDirection.Right);
                    }
                }

                if (currentDef.id == SOULKEEPER_DEF_ID)
                {
                    // This background effect is created only when the phase also has a general
                    // effect.
                    Game.CreateGenEffect(_player.transform.position, GenEffectType.SoulKeeperBg, -1, _player.transform);
                }
            }

            if (currentSpecialAttackPhase.playWeaponSpecialAnimation)
            {
                _player.PlayAnimation("weapon_special");
            }

            // The heal happens only when the special is released in its last phase.
            if (currentDef.id == HARVESTOR_DEF_ID && currentPhaseIndex == (currentDef.phases.Length-1))
            {
                var stacks = Game.player.HarvesterStacks;
                if (stacks > 0)
                {
                    float baseValue = currentDef.value1;
                    float growthValue = currentDef.value2;
                    // For example, value1 10, value2 5, modLevel 20 and 3 stacks give (10 +
                    // 1.2*5)*3 = 48. The Harvester status is then removed.
                    float healValue = (baseValue + (1+ (modLevel/100f)) * growthValue) * stacks;
                    Game.player.HealHP(healValue, true);
                    Game.player.RemoveStatusEffectType(StatusEffectType.Harvester);
                }
            }

            if (onChargeEnded != null)
            {
                onChargeEnded();
            }
        }

        /// <summary>
        /// The coroutine fires one projectile per soul stack, removing one stack each time, and
        /// waits 0.1 to 0.2 s between shots. The loop ends only when SoulStacks reaches 0.
        /// </summary>
        public IEnumerator ReleaseSoulsCR(int modLevel)
        {
            // The monster list is a copy made at release, so each monster is targeted at most
            // once. Once the copy runs out, further projectiles are created without a set target.
            List<Monster> onScreenMonsters = new List<Monster>(ActorFactory.currentOnScreenMonsters);
            Game.player.PlayFullPaletteAnim(Game.def.animPaletteDefs.iceAnim);
            while (Game.player.SoulStacks > 0)
            {
                var createdProj = ProjectileManager.CreateProjectile(currentSpecialAttackPhase.projectile, modLevel, _player.transform.position, _player, Vector2.up);
                if (onScreenMonsters.Count > 0)
                {
                    var randIndex = UnityEngine.Random.Range(0, onScreenMonsters.Count);
                    var monster = onScreenMonsters[randIndex];
                    createdProj.SetTarget(monster);
                    onScreenMonsters.RemoveAt(randIndex);
                }
                Game.player.RemoveStatusEffectType(StatusEffectType.Souls, 1);
                yield return new WaitUntil(UnityEngine.Random.Range(0.1f, 0.2f), Game.NotPaused);
            }
        }

        /// <summary>
        /// The dt argument is unused. The method returns true only before the last phase while a
        /// charge is active and not yet released.
        /// </summary>
        public bool IsActivelyCharging(float dt)
        {
            return currentPhaseIndex < currentDef.phases.Length - 1 && active && !stoppedSpecial;
        }

        /// <summary>
        /// ResetSpecial clears all charge state and hides both layers. It restores phase 0 so that
        /// currentSpecialAttackPhase is valid for a later EndHoldingSpecial.
        /// </summary>
        public void ResetSpecial()
        {
            active = false;
            inAction = false;
            stoppedSpecial = false;
            holdTime = 0f;
            currentPhaseIndex = 0;
            currentTotalHoldTime = 0f;
            SpecialAttackFG_TinyAnimator.Stop();
            SpecialAttackBG_TinyAnimator.Stop();
            SpecialAttackBG_T.gameObject.SetActive(false);
            SpecialAttackFG_T.gameObject.SetActive(false);
            if (currentDef != null)
            {
                currentSpecialAttackPhase = currentDef.phases[currentPhaseIndex];
            }
        }

        public void Tick(float dt)
        {
            if (active && !stoppedSpecial)
            {
                // ChargeSpecialIncrease is a percentage. For example, a value of 50 makes each
                // tick count as dt*1.5 toward both timers.
                float dtModifier = dt * (1f + _player.GetAttributeValue(Attrib.ChargeSpecialIncrease) / 100f);

                holdTime += dtModifier;
                currentTotalHoldTime += dtModifier;
                // At most one phase advances per tick, and the time beyond phaseTime is discarded
                // when holdTime resets to 0.
                if (holdTime > currentSpecialAttackPhase.phaseTime && currentPhaseIndex != currentDef.phases.Length - 1)
                {
                    holdTime = 0;
                    currentPhaseIndex++;
                    if (currentPhaseIndex == currentDef.phases.Length -1)
                    {
                        Audio.PlaySound(SoundFXType.BattleSpecialAttackMaxed);
                    }
                    else
                    {
                        Audio.PlaySound(SoundFXType.BattleSpecialAttackSegmentFull);
                    }
                    currentSpecialAttackPhase = currentDef.phases[currentPhaseIndex];
                    PlayAnimation(currentSpecialAttackPhase.animationLvl);
                }
                else if (holdTime >= 25f && PlayerManager.playerAchievements.achieveDic.ContainsKey(Achieve.Patience) == false)
                {
                    PlayerManager.playerAchievements.ModProgress(Achieve.Supercharged, 1, false);
                }
                
            }
            // Sorting is updated every tick, even when the special is inactive, so the foreground
            // stays 5 above the player and the background 3 below.
            SpecialAttackFG_SpriteRenderer.sortingOrder = _player.playerSortOrder + 5;
            SpecialAttackBG_SpriteRenderer.sortingOrder = _player.playerSortOrder + -3;
        }

        public void PlayAnimation(SpecialAttackAnim anim)
        {
            // Callbacks are cleared so the loop callback of the previous phase cannot fire over
            // the new phase's intro.
            SpecialAttackFG_TinyAnimator.onFinished = null;
            SpecialAttackBG_TinyAnimator.onFinished = null;
            PlayAnimationPhase((int)anim+1); //+1 due to the first phase

        }

        public void PlayAnimationPhase(int phase)
        {
            PlayPhaseAnim(SpecialAttackFG_TinyAnimator, SpecialAttackFG_SpriteRenderer,phase);
            PlayPhaseAnim(SpecialAttackBG_TinyAnimator, SpecialAttackBG_SpriteRenderer,phase);
        }

        /// <summary>
        /// The intro clip plays if one exists and chains into the loop when it finishes. Otherwise
        /// the loop plays directly. If neither name has a clip, the clip and sprite are cleared so
        /// no stale frame stays on screen.
        /// </summary>
        public void PlayPhaseAnim(TinyAnimator animator, SpriteRenderer renderer,int phase)
        {
            TinyAnimationClip clip;
            if (animator.PlayAnimationName(SpecialAttackAnimRefs.AnimIntroName(phase), out clip, forcePlay: true))
            {
                animator.onFinished = () => { animator.PlayAnimationName(SpecialAttackAnimRefs.AnimLoopName(phase), out clip, forcePlay: true); };
            }
            else if (!animator.PlayAnimationName(SpecialAttackAnimRefs.AnimLoopName(phase), out clip, forcePlay: true))
            {
                animator.clip = null;
                renderer.sprite = null;
            }
        }

        /// <summary>
        /// Each battle effect type spawns at the given level. Types not listed here do nothing.
        /// </summary>
        public void HandleBattleEffectLaunch(BattleEffectType type, int level)
        {
            switch (type)
            {
                case BattleEffectType.EarthSpike:
                    {
                        Game.SpawnEarthSpikes(_player, level, currentPhaseIndex + 1, true);
                        break;
                    }
                case BattleEffectType.Dark:
                    {
                        
                        // The Dark and LunarBeam cases do nothing when no living monster is on
                        // screen.
                        Monster monster = ActorFactory.RandomActiveMonsterOnScreen(m => m.IsAlive());
                        if (monster != null)
                        {
                            Game.SpawnBattleEffect(BattleEffectType.Dark, _player, level, monster.HeadPos, true);
                        }
                        break;
                    }
                case BattleEffectType.LunarBeam:
                    {

                        Monster monster = ActorFactory.RandomActiveMonsterOnScreen(m => m.IsAlive());
                        if (monster != null)
                        {
                            Game.SpawnLunarBeam(_player, level, monster.BodyPos, monster, true);
                        }
                        break;
                    }
                case BattleEffectType.DivinerAura:
                    {   
                        const float angularSpeed = 25f;
                        const int amount = 2;
                        // The slot passed as slotIgnored grows with the phase reached: phase index
                        // 0 passes 1.
                        var slotIgnored = currentPhaseIndex + 1;
                        const float startRadius = 0.25f;
                        const float radiusToAdd = 1f;
                        _player.AddOrbitingArmor(OrbitingArmorType.RadianceArmor, level, GenEffectType.RadianceCrystal, 
                            angularSpeed,amount, true, slotIgnored, startRadius,radiusToAdd);
                        break;
                    }
                case BattleEffectType.GrandFinaleWeaponSpecial:
                    {
                        Game.SpawnGrandFinaleWeaponSpecial(_player,level,true);
                        break;
                    }
                case BattleEffectType.WildGrowth:
                    {
                        Game.SpawnWildGrowthWeaponSpecial(_player, level, true);
                        break;
                    }
                case BattleEffectType.LightningBolt:
                    {
                        var boltPos = _player.HeadPos;
                        // The bolt spawns 2 units above the player's head.
                        boltPos.y += 2;
                        Game.SpawnBattleEffect(BattleEffectType.LightningBolt,_player,level, boltPos, true);
                        break;
                    }
                case BattleEffectType.Vigilante:
                    {
                        var maxVigilantes = 5;
                        var listOfMonsters = new List<Monster>(ActorFactory.currentOnScreenMonsters);
                        // The effect picks up to 5 distinct random monsters. With 3 on screen, it
                        // spawns 3 vigilantes, and with none, it spawns nothing.
                        maxVigilantes = Mathf.Min(maxVigilantes, listOfMonsters.Count);
                        for (int i = 0; i < maxVigilantes; i++)
                        {
                            var randomIndex = UnityEngine.Random.Range(0, listOfMonsters.Count);
                            var randomMonster = listOfMonsters[randomIndex];
                            listOfMonsters.RemoveAt(randomIndex);
                            Game.SpawnVigilanteBattleEffect(_player, level, randomMonster, true);
                        }
                        break;
                    }
                case BattleEffectType.NagaCurse:
                    {
                        Game.SpawnBattleEffect(BattleEffectType.NagaCurse, _player, level, _player.HeadPos, true);
                        break;
                    }
            }
        }

        /// <summary>
        /// The def id for the last-phase heal in EndHoldingSpecial.
        /// </summary>
        public const int HARVESTOR_DEF_ID = 27;
       
    }

    // Holds every single spritesheet so we don't have multiple copies of the same spritesheet

    public static class SpriteSheetCache
    {
        /// <summary>
        /// Keyed by resource path. Entries are only ever added, never removed.
        /// </summary>
        private static Dictionary<string, SpriteSheet> _spriteSheets = new Dictionary<string, SpriteSheet>();

        /// <summary>
        /// Initialize only recreates the dictionary when it is null. It does not clear cached
        /// sheets.
        /// </summary>
        public static void Initialize()
        {
            if (_spriteSheets == null)
            {
                _spriteSheets = new Dictionary<string, SpriteSheet>();
            }
        }

        // Gets the spritesheet needed from GearDef
        public static SpriteSheet GetSpriteSheetForGearDef(GearDef def)
        {
            // For example, a def of type Sword with id 12 loads "Sprites/Gear/Sword/12_alpha8".
            return GetSpriteSheet("Sprites/Gear/" + def.type + "/" + def.id + "_alpha8");
        }

        public static SpriteSheet GetCharacterSpriteSheet()
        {
            return GetSpriteSheet("Sprites/character/base_alpha8");
        }

        public static SpriteSheet GetCharacterSpriteSheetForEditor()
        {
            // This path differs from the one in GetCharacterSpriteSheet, so it is cached as a
            // separate sheet.
            return GetSpriteSheet("Sprites/character/base");
        }

        // Gets a sprite sheet from the name. Since the array of Sprites is very time consuming, once loaded they are placed in the dictionary
        private static SpriteSheet GetSpriteSheet(string name)
        {
            SpriteSheet sheet = null;
            
            // The first request for a name loads and caches its sprites. Every later request
            // returns that same instance without reloading.
            if (!_spriteSheets.TryGetValue(name, out sheet))
            {
                Sprite[] sprites = Game.LoadResAll<Sprite>(name);
                sheet = new SpriteSheet(name, sprites);
                _spriteSheets.Add(name, sheet);
            }

            return sheet;
        }
    }


    /// <summary>
    /// SpriteSheet pairs a resource name with the sprite array loaded for it.
    /// </summary>
    public class SpriteSheet
    {
        private Sprite[] _sprites; // The array of sprites
        private string _name; // Name of the sheet

        public SpriteSheet (string name, Sprite[] sprites)
        {
            _name = name;
            _sprites = sprites;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// An index outside the array returns null instead of throwing. For example, with 3
        /// sprites, indices -1 and 3 both give null.
        /// </summary>
        public Sprite GetFrameIndex (int index)
        {
            if (0 <= index && index < _sprites.Length)
                return _sprites [index];
            else
                return null;
        }
    }

}
