/*
 * Runs a boss built from many named child parts. Awake gathers those parts' components by name
 * into public fields, gives the body animator and renderer to the base handler, and sets up two
 * chains that start hidden. When the base handler enters a named state, EnteredState moves the
 * boss and then plays that state's animation. The state ends either through EndCurrentState or by
 * forcing state 0. Damage, falling rocks, dust and chain visibility are driven from animation
 * event methods. Tick advances both chains and re-sorts the whole sprite group each frame, and
 * death is delayed by a coroutine that walks home before base death handling runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using CALNEVEL.Utils;

namespace CALNEVEL {
    public class HulkBoss : BossHandler {
        /// <summary>
        /// NonSerialized, so Unity neither saves nor shows these fields in the inspector; they hold
        /// nothing until FillFields assigns them at runtime in Awake.
        /// </summary>
        [System.NonSerialized] public Animator Hulk_Animator;
        [System.NonSerialized] public CircleCollider2D goblin_mech_fist_R_CircleCollider2D;
        [System.NonSerialized] public CircleCollider2D goblin_mech_fist_L_CircleCollider2D;
        [System.NonSerialized] public HulkBoss Hulk_HulkBoss;
        [System.NonSerialized] public SortingGroup Hulk_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_base_arm_R_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_damage_arm_R_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_damage_arm_L_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_fist_R_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_base_arm_L_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_fist_L_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_pilot_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_walk_cannons_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_steam_R_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_steam_L_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_swish_R_SortingGroup;
        [System.NonSerialized] public SortingGroup goblin_mech_swish_L_SortingGroup;
        [System.NonSerialized] public SpriteRenderer Hulk_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_base_arm_R_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_damage_arm_R_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_damage_arm_L_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_fist_R_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_base_arm_L_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_fist_L_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_pilot_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_walk_cannons_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_steam_R_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_steam_L_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_swish_R_SpriteRenderer;
        [System.NonSerialized] public SpriteRenderer goblin_mech_swish_L_SpriteRenderer;
        [System.NonSerialized] public Transform Hulk_T;
        [System.NonSerialized] public Transform goblin_mech_base_arm_R_T;
        [System.NonSerialized] public Transform goblin_mech_damage_arm_R_T;
        [System.NonSerialized] public Transform ChainLink_Arm_R_T;
        [System.NonSerialized] public Transform goblin_mech_damage_arm_L_T;
        [System.NonSerialized] public Transform ChainLink_Arm_L_T;
        [System.NonSerialized] public Transform goblin_mech_fist_R_T;
        [System.NonSerialized] public Transform ChainLink_Fist_R_T;
        [System.NonSerialized] public Transform goblin_mech_base_arm_L_T;
        [System.NonSerialized] public Transform goblin_mech_fist_L_T;
        [System.NonSerialized] public Transform ChainLink_Fist_L_T;
        [System.NonSerialized] public Transform goblin_mech_pilot_T;
        [System.NonSerialized] public Transform goblin_mech_walk_cannons_T;
        [System.NonSerialized] public Transform goblin_mech_steam_R_T;
        [System.NonSerialized] public Transform goblin_mech_steam_L_T;
        [System.NonSerialized] public Transform goblin_mech_swish_R_T;
        [System.NonSerialized] public Transform goblin_mech_swish_L_T;

        /// <summary>
        /// Numeric state index that OnDeath passes to SetStateToSpecific; the string constants
        /// below are instead compared against state.name in EnteredState.
        /// </summary>
        public const int DEATH_ID     = 10;
        /// <summary>
        /// Each name serves both as a state name matched in EnteredState and EndedState and as the
        /// animation name passed to PlayAnim or PlaySequence, so renaming one changes both lookups.
        /// </summary>
        public const string IDLE            = "idle";
        public const string WALK            = "walk";
        public const string GROUND_POUND    = "ground_pound";
        public const string GROUND_SLAM     = "ground_slam";
        public const string PUNCH           = "punch";
        public const string FIST_SHOT       = "fist_shot";
        public const string PUNCH_COMBO     = "punch_combo";
        public const string FIST_SLAM       = "fist_slam";
        public const string DAMAGED         = "damaged";

        public const string DOUBLE_FIST_SHOT = "double_fist_shot";
        public const string DEATH            = "death";
        public const string HEAL             = "heal";

        /// <summary>
        /// Looped by PlayLoopingPreviewSequence; WALK appears twice, so the preview walks between
        /// the pound and the combo and again before the slam.
        /// </summary>
        readonly string[] PREVIEW_SEQUENCE = {
            IDLE, WALK, GROUND_POUND, PUNCH_COMBO, WALK, GROUND_SLAM
        };

        /// <summary>
        /// Link count handed to Init for both the left and the right chain.
        /// </summary>
        public const int NUM_CHAIN_LINKS = 5;
        /// <summary>
        /// Each chain is built in Awake, hidden on every state entry, shown or hidden by the
        /// AnimEventChain methods, and advanced once per Tick.
        /// </summary>
        public ChainLinks chainLinksLeft = new ChainLinks();
        public ChainLinks chainLinksRight = new ChainLinks();

        public Sprite chainSprite;
        /// <summary>
        /// Added to the pilot-based depth in Tick to shift the whole boss's draw order.
        /// </summary>
        public int sortOrderOffset;

        public SpriteRenderer[] spriteRenderers;

        public override void PlayLoopingPreviewSequence () {
            PlayLoopingSequence(PREVIEW_SEQUENCE);
        }

        /// <summary>
        /// Collects the components under this object into a name-keyed dictionary and then assigns
        /// each field by passing its own field name as the key, so a renamed field must keep its
        /// string in step.
        /// </summary>
        void FillFields () {
            Dictionary<string, Component> components;
            InstaFinderUtils.DicAll(gameObject, out components);

            Hulk_Animator = Find<Animator>("Hulk_Animator", components);
            goblin_mech_fist_R_CircleCollider2D = Find<CircleCollider2D>("goblin_mech_fist_R_CircleCollider2D", components);
            goblin_mech_fist_L_CircleCollider2D = Find<CircleCollider2D>("goblin_mech_fist_L_CircleCollider2D", components);
            Hulk_HulkBoss = Find<HulkBoss>("Hulk_HulkBoss", components);

            Hulk_SortingGroup = Find<SortingGroup>("Hulk_SortingGroup", components);
            goblin_mech_base_arm_R_SortingGroup = Find<SortingGroup>("goblin_mech_base_arm_R_SortingGroup", components);
            goblin_mech_damage_arm_R_SortingGroup = Find<SortingGroup>("goblin_mech_damage_arm_R_SortingGroup", components);
            goblin_mech_damage_arm_L_SortingGroup = Find<SortingGroup>("goblin_mech_damage_arm_L_SortingGroup", components);
            goblin_mech_fist_R_SortingGroup = Find<SortingGroup>("goblin_mech_fist_R_SortingGroup", components);
            goblin_mech_base_arm_L_SortingGroup = Find<SortingGroup>("goblin_mech_base_arm_L_SortingGroup", components);
            goblin_mech_fist_L_SortingGroup = Find<SortingGroup>("goblin_mech_fist_L_SortingGroup", components);
            goblin_mech_pilot_SortingGroup = Find<SortingGroup>("goblin_mech_pilot_SortingGroup", components);
            goblin_mech_walk_cannons_SortingGroup = Find<SortingGroup>("goblin_mech_walk_cannons_SortingGroup", components);
            goblin_mech_steam_R_SortingGroup = Find<SortingGroup>("goblin_mech_steam_R_SortingGroup", components);
            goblin_mech_steam_L_SortingGroup = Find<SortingGroup>("goblin_mech_steam_L_SortingGroup", components);
            goblin_mech_swish_R_SortingGroup = Find<SortingGroup>("goblin_mech_swish_R_SortingGroup", components);
            goblin_mech_swish_L_SortingGroup = Find<SortingGroup>("goblin_mech_swish_L_SortingGroup", components);

            Hulk_SpriteRenderer = Find<SpriteRenderer>("Hulk_SpriteRenderer", components);
            goblin_mech_base_arm_R_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_base_arm_R_SpriteRenderer", components);
            goblin_mech_damage_arm_R_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_damage_arm_R_SpriteRenderer", components);
            goblin_mech_damage_arm_L_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_damage_arm_L_SpriteRenderer", components);
            goblin_mech_fist_R_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_fist_R_SpriteRenderer", components);
            goblin_mech_base_arm_L_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_base_arm_L_SpriteRenderer", components);
            goblin_mech_fist_L_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_fist_L_SpriteRenderer", components);
            goblin_mech_pilot_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_pilot_SpriteRenderer", components);
            goblin_mech_walk_cannons_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_walk_cannons_SpriteRenderer", components);
            goblin_mech_steam_R_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_steam_R_SpriteRenderer", components);
            goblin_mech_steam_L_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_steam_L_SpriteRenderer", components);
            goblin_mech_swish_R_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_swish_R_SpriteRenderer", components);
            goblin_mech_swish_L_SpriteRenderer = Find<SpriteRenderer>("goblin_mech_swish_L_SpriteRenderer", components);

            Hulk_T = Find<Transform>("Hulk_T", components);
            goblin_mech_base_arm_R_T = Find<Transform>("goblin_mech_base_arm_R_T", components);
            goblin_mech_damage_arm_R_T = Find<Transform>("goblin_mech_damage_arm_R_T", components);
            ChainLink_Arm_R_T = Find<Transform>("ChainLink_Arm_R_T", components);
            goblin_mech_damage_arm_L_T = Find<Transform>("goblin_mech_damage_arm_L_T", components);
            ChainLink_Arm_L_T = Find<Transform>("ChainLink_Arm_L_T", components);
            goblin_mech_fist_R_T = Find<Transform>("goblin_mech_fist_R_T", components);
            ChainLink_Fist_R_T = Find<Transform>("ChainLink_Fist_R_T", components);
            goblin_mech_base_arm_L_T = Find<Transform>("goblin_mech_base_arm_L_T", components);
            goblin_mech_fist_L_T = Find<Transform>("goblin_mech_fist_L_T", components);
            ChainLink_Fist_L_T = Find<Transform>("ChainLink_Fist_L_T", components);
            goblin_mech_pilot_T = Find<Transform>("goblin_mech_pilot_T", components);
            goblin_mech_walk_cannons_T = Find<Transform>("goblin_mech_walk_cannons_T", components);
            goblin_mech_steam_R_T = Find<Transform>("goblin_mech_steam_R_T", components);
            goblin_mech_steam_L_T = Find<Transform>("goblin_mech_steam_L_T", components);
            goblin_mech_swish_R_T = Find<Transform>("goblin_mech_swish_R_T", components);
            goblin_mech_swish_L_T = Find<Transform>("goblin_mech_swish_L_T", components);
        }

        /// <summary>
        /// Forwards to SetField with the fixed "Hulk" argument plus the field name and dictionary,
        /// and returns the result typed as T.
        /// </summary>
        static T Find<T> (string fieldName, Dictionary<string, Component> components) where T : Component {
            return InstaFinderUtils.SetField<T>("Hulk", fieldName, components);
        }

        /// <summary>
        /// Fields are filled before base.Awake runs, and animator and spriteRenderer are assigned
        /// after it, so any values the base set for those two are replaced by the Hulk components.
        /// </summary>
        public override void Awake () {
            FillFields();
            base.Awake();
            animator = Hulk_Animator;
            spriteRenderer = Hulk_SpriteRenderer;

            // Each chain is rooted at the boss transform and spans from its arm link point to its
            // fist link point; it is disabled right away so no chain shows until an animation
            // event enables it.
            chainLinksLeft.Init(
                Hulk_T,
                ChainLink_Arm_L_T,
                ChainLink_Fist_L_T,
                chainSprite,
                NUM_CHAIN_LINKS
            );
            chainLinksLeft.Disable();

            chainLinksRight.Init(
                Hulk_T,
                ChainLink_Arm_R_T,
                ChainLink_Fist_R_T,
                chainSprite,
                NUM_CHAIN_LINKS
            );
            chainLinksRight.Disable();
        }

        /// <summary>
        /// Adds nothing to the base damage handling.
        /// </summary>
        public override void OnTakeDamage (DamageData damageData) {
            base.OnTakeDamage(damageData);
        }

        /// <summary>
        /// Shows a zero-amount label in the heal font at the monster's position before the base
        /// invincible-hit handling runs.
        /// </summary>
        public override void OnHitInvincible () {
            Game.CreateDamageLabel(
                monster.transform.position,
                0,
                DamageFontType.HealHP
            );
            base.OnHitInvincible();
        }

        /// <summary>
        /// Does not call base.OnDeath here; it switches to the DEATH_ID state instead, and
        /// base.OnDeath runs later from DeathSequenceCR with the monster field rather than this
        /// parameter.
        /// </summary>
        public override void OnDeath (Monster monster) {
            SetStateToSpecific(DEATH_ID);
        }

       
        /// <summary>
        /// Restarts the walk animation from its first frame each time a path begins.
        /// </summary>
        public override void OnPathStarted () {
            PlayAnimationFromStart(WALK, false);
        }

        /// <summary>
        /// Waits for two ground pounds and an idle to finish playing before the intro ends.
        /// </summary>
        public override IEnumerator IntroCR () {
            yield return PlaySequence(new string[] {
                GROUND_POUND, GROUND_POUND, IDLE}
            );
            yield break;
        }

        /// <summary>
        /// Jumps straight to state index 0 instead of ending the state through EndCurrentState, the
        /// way IDLE and HEAL do; attack states and animation events use it as their exit.
        /// </summary>
        void GoToIdleState () {
            SetStateToSpecific(0);
        }

        public override void EnteredState (BossState state) {
            base.EnteredState(state);

            // Both chains are hidden on every state entry, so a chain left enabled by an animation
            // that did not reach its OFF event does not carry over into the next state.
            chainLinksLeft.Disable();
            chainLinksRight.Disable();

            switch (state.name) {
                case IDLE:
                    // Coin flip: half the time the boss idles at a random home position, otherwise
                    // at the fixed home position.
                    if (Utils.Random.Bool()) {
                        GoToRandomHomePosition(() => {
                            PlayAnim(IDLE, EndCurrentState, false);
                        });
                    } else {
                        GoToHomePos(() => {
                            PlayAnim(IDLE, EndCurrentState, false);
                        });
                    }
                    break;

                // The PlaySequence result is not awaited here; the state's shown exit is
                // AnimEventGroundPound2, which returns to state 0 after its falling rocks finish.
                case GROUND_POUND:
                    GoToHomePos(() => {
                        PlaySequence(new string[] {GROUND_POUND, IDLE});
                    });
                    break;

                // As with the pound, the exit comes from AnimEventGroundSlam starting
                // GroundSlamCR, which returns to state 0 after the rocks.
                case GROUND_SLAM:
                    GoToHomePos(() => {
                        PlaySequence(new string[] {GROUND_SLAM, IDLE});
                    });
                    break;

                // Melee states first walk to the player, then play their animation with
                // GoToIdleState as the completion callback.
                case PUNCH:
                    GoToPlayer(() => {
                        PlayAnim(PUNCH, GoToIdleState, false);
                    });
                    break;

                case FIST_SHOT:
                    GoToPlayer(() => {
                        PlayAnim(FIST_SHOT, GoToIdleState, false);
                    });
                    break;

                case PUNCH_COMBO:
                    GoToPlayer(() => {
                        PlayAnim(PUNCH_COMBO, GoToIdleState, false);
                    });
                    break;

                case FIST_SLAM:
                    GoToPlayer(() => {
                        PlayAnim(FIST_SLAM, GoToIdleState, false);
                    });
                    break;

                case DOUBLE_FIST_SHOT:
                    GoToPlayer(() => {
                        PlayAnim(DOUBLE_FIST_SHOT, GoToIdleState, false);
                    });
                    break;

                // Plays the damaged animation at home rather than near the player, then returns to
                // state 0.
                case DAMAGED:
                    GoToHomePos(() => {
                        PlayAnim(DAMAGED, GoToIdleState, false);
                    });
                    break;

                // No movement happens here because DeathSequenceCR does the walk home itself.
                case DEATH:
                    StartCoroutine(DeathSequenceCR());
                    break;

                // The label sits above the monster by half the sprite bounds' height; for example,
                // with position y 2 and extents.y 1.5 it appears at y 3.5.
                case HEAL:
                    Game.CreateBuffLabel(
                        new Vector3(
                            monster.transform.position.x,
                            monster.transform.position.y + spriteRenderer.bounds.extents.y
                        ),
                        "+1",
                        UIInGameLabelType.HealHP
                    );
                    GoToHomePos(() => {
                        PlayAnim(IDLE, EndCurrentState, false);
                    });
                    break;
            }
        }

        /// <summary>
        /// No case does any exit work; the chain cleanup is done on entry in EnteredState instead.
        /// </summary>
        public override void EndedState (BossState state) {
            switch (state.name) {
                case IDLE:
                    break;

                case GROUND_POUND:
                    break;

                case GROUND_SLAM:
                    break;

                case PUNCH:
                    break;

                case FIST_SHOT:
                    break;

                case PUNCH_COMBO:
                    break;

                case FIST_SLAM:
                    break;

                case DAMAGED:
                    break;
            }
        }

        /// <summary>
        /// Nothing runs per state; per-frame work is done in Tick.
        /// </summary>
        public override void TickState (BossState state, float dt) {
        }

        /// <summary>
        /// Runs the base tick first, then advances both chains.
        /// </summary>
        public override void Tick (float dt) {
            base.Tick(dt);

            chainLinksLeft.Tick();
            chainLinksRight.Tick();

            // The depth comes from the pilot transform plus sortOrderOffset and is applied to the
            // root SortingGroup, so every part shifts together in draw order.
            int depth = Game.GetSortOrderDepending(goblin_mech_pilot_T, sortOrderOffset);
            Hulk_SortingGroup.sortingOrder = depth;
        }

        void OnPlayerBlocked () {
        }

        /// <summary>
        /// Builds a physical melee hit whose amount comes from the monster's damage output against
        /// the current player; canBlock defaults to true, so hits are blockable unless a caller
        /// says otherwise.
        /// </summary>
        DamageData GetDamage (bool canBlock = true)
        {
            Player player = Game.player;
            var damage = new DamageData
            {
                amount = monster.GetDamageOutput(player),
                attackType = AttackType.Melee,
                damageType = DamageType.Physical,
                source = this,
                canBeBlocked = canBlock
            };
            return damage;
        }

        /// <summary>
        /// Callback for the fist collision checks; each call builds a fresh blockable hit for the
        /// current player.
        /// </summary>
        void DealDamage () {
            Game.player.TakeDamage(GetDamage());
        }

        /// <summary>
        /// Waits for the falling rocks to finish, then forces state 0, ending the ground slam
        /// state.
        /// </summary>
        IEnumerator GroundSlamCR () {
            yield return Game.FallingRocksCR(GetDamage, false, monster);
            GoToIdleState();
        }

        /// <summary>
        /// Player input stays off while the boss walks home and is switched back on only once the
        /// walk completes, just before the base death handling runs.
        /// </summary>
        IEnumerator DeathSequenceCR () {
            Game.playerCanUseInput = false;
            yield return GoToHomePosCR();
            Game.playerCanUseInput = true;
            base.OnDeath(monster);
        }

        /// <summary>
        /// The collider check runs 0.04 seconds after the event, so it uses the fist's position
        /// slightly later in the animation than the frame that fired it.
        /// </summary>
        void AnimEventRightHandPunch () {
            Game.DelayedFunction(() => {
                Game.CheckCircleCollisionVsPlayer(
                    goblin_mech_fist_R_CircleCollider2D,
                    DealDamage);
            }, 0.04f);
        }

        void AnimEventLeftHandPunch () {
            Game.DelayedFunction(() => {
                Game.CheckCircleCollisionVsPlayer(
                    goblin_mech_fist_L_CircleCollider2D,
                    DealDamage);
            }, 0.04f);
        }

        /// <summary>
        /// Each fist gets its own delayed check, and each check can call DealDamage on its own. The
        /// dust calls add a tiny shake per fist on top of the medium shake, and the rocks coroutine
        /// ends the state.
        /// </summary>
        void AnimEventGroundSlam () {
            AnimEventRightHandPunch();
            AnimEventLeftHandPunch();
            AnimDustBothFists();
            MediumScreenShake();
            StartCoroutine(GroundSlamCR());
        }

        /// <summary>
        /// Checks only the right fist, and does so at once, unlike the punch events, which wait
        /// 0.04 seconds.
        /// </summary>
        void AnimEventFistShot () {
            /// one circle fist collider check
            Game.CheckCircleCollisionVsPlayer(
                goblin_mech_fist_R_CircleCollider2D,
                DealDamage);
        }

        /// <summary>
        /// Starts a rock fall with no callback, so this first pound event does not end the state.
        /// </summary>
        void AnimEventGroundPound1 () {
            Game.StartCR(Game.FallingRocksCR(
                GetDamage, false, monster));
        }

        /// <summary>
        /// Passes GoToIdleState as the callback, so the second pound event returns to state 0 once
        /// its rocks finish.
        /// </summary>
        void AnimEventGroundPound2 () {
            Game.StartCR(
                Game.FallingRocksCR(GetDamage, false, monster),
                GoToIdleState
            );
        }

        /// <summary>
        /// Reuses the left punch's delayed collider check.
        /// </summary>
        void AnimEventFistSlamLeft () {
            AnimEventLeftHandPunch();
        }

        /// <summary>
        /// Reuses the right punch's delayed collider check.
        /// </summary>
        void AnimEventFistSlamRight () {
            AnimEventRightHandPunch();
        }

        /// <summary>
        /// Unlike AnimEventFistShot, both fists are checked, each after the 0.04 second delay.
        /// </summary>
        void AnimEventDoubleFistShot () {
            AnimEventRightHandPunch();
            AnimEventLeftHandPunch();
        }

        void AnimEventHeal () {
        }

        /// <summary>
        /// Damages players within radius 1 of the monster's own position, not of either fist; a
        /// blocked hit calls OnPlayerBlocked, which does nothing.
        /// </summary>
        void AnimFistAreaDamage () {
            Game.DamagePlayersInRadius(
                monster.transform.position,
                radius: 1,
                monster: monster,
                damageData: GetDamageData(false),
                beforeDamage: null,
                playerBlocked: OnPlayerBlocked
            );
        }

        /// <summary>
        /// Each side also triggers its own tiny screen shake, so this gives two.
        /// </summary>
        void AnimDustBothFists () {
            AnimDustLeftFist();
            AnimDustRightFist();
        }

        /// <summary>
        /// Spawns 3 large dust particles from the left fist toward one unit above it and 3 pebbles
        /// at the fist, then a tiny shake.
        /// </summary>
        void AnimDustLeftFist () {
            Game.CreateLargeDustParticles(
                3,
                goblin_mech_fist_L_T.position,
                goblin_mech_fist_L_T.position + Vector3.up,
                0.5f, 30, 0.8f, true
            );
            Game.CreateRandomPebble( goblin_mech_fist_L_T.position, 3);
            TinyScreenShake();
        }

        /// <summary>
        /// Same effect at the right fist, with 3 dust particles aimed one unit up and 3 pebbles.
        /// </summary>
        void AnimDustRightFist () {
            Game.CreateLargeDustParticles(
                3,
                goblin_mech_fist_R_T.position,
                goblin_mech_fist_R_T.position + Vector3.up,
                0.5f, 30, 0.8f, true
            );
            Game.CreateRandomPebble( goblin_mech_fist_R_T.position, 3);
            TinyScreenShake();
        }

        /// <summary>
        /// Shows the left chain until AnimEventChainLeftOFF or the next state entry hides it.
        /// </summary>
        void AnimEventChainLeftON () {
            chainLinksLeft.Enable();
        }

        void AnimEventChainLeftOFF () {
            chainLinksLeft.Disable();
        }

        /// <summary>
        /// Shows the right chain until AnimEventChainRightOFF or the next state entry hides it.
        /// </summary>
        void AnimEventChainRightON () {
            chainLinksRight.Enable();
        }

        void AnimEventChainRightOFF () {
            chainLinksRight.Disable();
        }
    }
}
