/*
 * Runs a boss fight on top of a Monster: Init resets per-fight data from a BossDef, clears the
 * HUD, scares off other monsters and hooks monster and player events. PlayIntro, raised by the
 * player's boss-arrival event, runs the intro coroutine, which restores the HUD and sets
 * playedIntro. From then on an external Tick counts down cooldowns and state time and calls
 * SetCurrentPhaseAndState, which picks a phase from lost HP and a weighted state. EndCurrentState
 * applies cooldowns before every switch. Movement helpers funnel through TryGoToPos and
 * finishedPathCallback, and a killing blow in OnTakeDamage ends in FinalBossEndingCR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL {

    public class BossHandler : MonoBehaviour {

        public const float TWO_THIRDS_HP_RATIO = 0.6666f;
        public const float ONE_THIRDS_HP_RATIO = 0.3333f;
        public const float THREE_QUARTER_HP_RATIO = 0.75f;
        public const float HALF_HP_RATIO = 0.5f;
        public const float QUARTER_HP_RATIO = 0.25f;

        /// <summary>
        /// Keyed by stateId and refilled in Init; with duplicate ids only the first state is kept.
        /// SetCurrentPhaseAndState indexes it directly, so every id named in a phase's choices must
        /// appear in bossDef.states.
        /// </summary>
        public Dictionary<int, BossState> totalStates = new Dictionary<int, BossState>();

        public bool Invincible {
            get {
                // && binds tighter than ||, so this reads (state exists and is invincible) or
                // _invincible; setting the property to false does not override an invincible
                // state.
                return this.currentState != null && this.currentState.invincible || _invincible;
            }
            set {
                _invincible = value;
            }
        }

        /// <summary>
        /// Parallel arrays rebuilt on every phase and state roll; index i of one matches index i of
        /// the other and of currentPhase.stateChoices.
        /// </summary>
        private BossState[] currentStateChoices;
        private int[] currentStateChoiceWeights;

        /// <summary>
        /// Init nulls this, so listeners have to subscribe after Init; it fires from
        /// FinalBossEndingCR.
        /// </summary>
        public event Action OnBossDeath;

        public BossPhase currentPhase;

        public int currentPhaseIndex;
        public BossState currentState;

        [NonSerialized]
        public new Transform transform;
        public MonsterDef monsterDef;
        [NonSerialized]
        public Monster monster;
        public BossDef bossDef;
        public BossState[] currentBossStates;
        public BossPhase[] currentBossPhases;
        /// <summary>
        /// Init calls Clear on this list, so it must already exist; TryParry draws from it.
        /// </summary>
        public List<BossState> parryStates;
        /// <summary>
        /// Latches to true once any hit comes from a player weapon; the ending uses it to decide
        /// the achievement progress.
        /// </summary>
        private bool meleeDamageReceived;

        public string currentStateName;
        /// <summary>
        /// Holds the fraction of HP lost, not HP left, because phase selection counts upward as
        /// damage accumulates.
        /// </summary>
        public float hpRatio;

        [NonSerialized]
        public Bounds bounds;

        // positions
        public Vector3 homePosition;
        /// <summary>
        /// Walkable grid nodes in a block of 4 around the home position that are no higher than it;
        /// null outside play mode, where the random-home helpers fall back to homePosition.
        /// </summary>
        private List<Vector3> otherHomePositions;

        public bool playedIntro;
        public bool playerSeen;
        public Animator animator;
        public SpriteRenderer spriteRenderer;
        /// <summary>
        /// Set by TryGoToPos, cleared by SetStateToSpecific, and invoked by OnPathFinished; only
        /// the latest path request's callback is kept.
        /// </summary>
        public Action finishedPathCallback;

        private bool _invincible;
        public bool blocking;
        /// <summary>
        /// Added on top of the phase and state modifiers in EnteredState.
        /// </summary>
        public float speedModifier;
        /// <summary>
        /// Left, middle and right lane positions captured in PlayIntro.
        /// </summary>
        public List<Vector2> currentPlayerPositions;

        public GenEffect stunEffect;

        virtual public void Awake() {
            if (transform == null) {
                transform = GetComponent<Transform>();
            }
        }

        /// <summary>
        /// Tells the ActorFactory the boss is gone, counts a rush kill when in a rush, restores the
        /// gameplay HUD elements and unsubscribes the player events.
        /// </summary>
        public void OnDisable() {
            ActorFactory.KilledBoss(this);
            Game.currentBoss = null;
            if (Game.InRush) {
                Rushes.playerRushInstance.bossKills++;
            }
            if (ScreenHUD.instance != null) {
                ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.AbilityButtons | ScreenHUD.HUDElementType.ItemButtons | ScreenHUD.HUDElementType.HpContainer | ScreenHUD.HUDElementType.ApContainer | ScreenHUD.HUDElementType.SuperContainer | ScreenHUD.HUDElementType.ToolContainer | ScreenHUD.HUDElementType.MainTopElements | ScreenHUD.HUDElementType.MainTimeContainer | ScreenHUD.HUDElementType.ChestDistanceBarContainer | ScreenHUD.HUDElementType.CollectablesContainer);
            }
            Cleanup();
        }

        /// <summary>
        /// Must run before PlayIntro and Tick: it sets died to false and stateChangingActive to
        /// true, which both gate all later state handling.
        /// </summary>
        public void Init(Monster monster, MonsterDef monsterDef, BossDef bossDef) {
            this.playerSeen = false;
            Game.currentBoss = this;
            this.playedIntro = false;
            this.currentState = null;
            this.OnBossDeath = null;
            this.stateChangingActive = true;
            this.died = false;
            this.monsterDef = monsterDef;
            this.bossDef = bossDef;
            this.monster = monster;
            this.BossLevel = monster.level;
            this.currentPhaseIndex = 0;
            totalStates.Clear();
            parryStates.Clear();
            currentBossPhases = bossDef.bossPhases;
            currentBossStates = bossDef.states;
            // Stays invincible until PlayIntroCR clears the flag after the intro.
            Invincible = true;
            if (ScreenHUD.instance != null) {
                // Hides every HUD element during the intro; PlayIntroCR and OnDisable bring them
                // back.
                ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.None);
                if (Game.focus == GameFocus.AdventureMode && !this.bossDef.skipIntroFade) {
                    Audio.FadeOutMusic();
                    Game.player.playFootStepSFX = true;
                }
            }

            List<Monster> monsters = new List<Monster>();
            // Collects active monsters whose def id differs from the boss's own and switches them
            // into the surprised-runaway state.
            bool monstersActive = ActorFactory.TryGetActiveMonsterCollection(ref monsters, (Monster otherMonster) => otherMonster.monsterDef.id != monster.monsterDef.id);
            if (monstersActive && Application.isPlaying) {
                monsters.RunFuncOnAll(m => m.stateManager.Init(m, Game.def.suprisedRunawayStateDef));
            }

            // BossState objects are reference types owned by bossDef, so runtime fields left over
            // from an earlier fight are reset here.
            for (int i = 0; i < bossDef.states.Length; i++) {
                BossState state = bossDef.states[i];
                state.currentCoolDown = 0;
                state.curTimeLeft = 0f;
                state.oneShotFiredOff = false;
                if (state.isParryState) {
                    parryStates.Add(state);
                }
                if (!totalStates.ContainsKey(state.stateId)) {
                    totalStates.Add(state.stateId, state);
                }
            }

            monster.OnTakeDamage += OnTakeDamage;
            monster.OnBlockedPlayerAttack += OnBlockedPlayerAttack;
            monster.OnDeath += OnDeath;
            monster.OnStartedPath += OnPathStarted;
            monster.OnPathSuccess += OnPathSuccess;
            monster.OnFinishedPath += OnPathFinished;

            if (Game.player != null) {
                // Removing before adding keeps one subscription per handler even when Init runs
                // more than once against the same player.
                Game.player.OnDeath -= OnPlayerDeath;
                Game.player.OnBossArrival -= PlayIntro;
                Game.player.OnRevive -= OnPlayerRevive;
                Game.player.OnBossArrival += PlayIntro;
                Game.player.OnDeath += OnPlayerDeath;
                Game.player.OnRevive += OnPlayerRevive;
            }

            homePosition = monster.Position;
            if (Application.isPlaying) {
                otherHomePositions = MasterGrid.NodePositionsInBlock(homePosition, 4, (x) => x.walkable && x.worldPosition.y <= homePosition.y);
            }
            // Square trigger area centered on the home position shifted by the def's Y offset,
            // TriggerDiameter wide and tall.
            bounds = new Bounds(homePosition.ModY(bossDef.TiggerDiameterYOffset), new Vector2(bossDef.TriggerDiameter, bossDef.TriggerDiameter));
            // Tiny-animator bosses reload their clips through LoadInTinyAnimatorClips and start on
            // the first clip; other bosses reset their Animator with Rebind.
            if (bossDef.usesTinyAnimator) {
                LoadInTinyAnimatorClips();
                spriteRenderer = monster.spriteRenderer;
                if (bossDef.tinyAnimationClipHolder != null && bossDef.tinyAnimationClipHolder.clips != null) {
                    TinyAnimationClip clip = bossDef.tinyAnimationClipHolder.clips.ClampedElement(0);
                    if (clip != null) {
                        monster.TryPlayAnimation(clip.Name);
                    }
                }
            }
            else {
                animator.Rebind();
            }
            // The OnInit hook only runs in adventure mode.
            if (Game.focus == GameFocus.AdventureMode) {
                OnInit();
            }
        }

        // called on spawn in
        virtual public void OnInit() {
        }

        /// <summary>
        /// The base version stops the tiny animator, drops its finish callback and removes all
        /// clips.
        /// </summary>
        virtual public void LoadInTinyAnimatorClips() {
            monster.tinyAnimator.Stop();
            monster.tinyAnimator.onFinished = null;
            monster.tinyAnimator.ClearClips();
        }

        // called by player manager
        public void PlayIntro() {
            Game.player.playFootStepSFX = false;
            Vector3 leftLanePos, middleLanePos, rightLanePos;
            Game.player.GetPlayerLanePositions(out leftLanePos, out middleLanePos, out rightLanePos);
            currentPlayerPositions = new List<Vector2>() { leftLanePos, middleLanePos, rightLanePos };
            StartCoroutine(PlayIntroCR());

            int zombieId = 10;
            if (monsterDef.id == zombieId) {
                bool hasSeenMonsterBefore = PlayerManager.monsterMastery.HasSeenMonster(zombieId);
                if (!hasSeenMonsterBefore) {
                    MetricManager.Submit(MetricType.ProgressGoblinQueenMeet);
                }
            }
        }

        /// <summary>
        /// Reads CurHP after the hit has been applied. Precedence groups the first test as ((no
        /// state or invincible state) and hp above 0), so a killing blow still lands during an
        /// invincible state, but nothing lands before the intro, after death or while the player is
        /// dead. Example: hp 0 with no current state skips the early return and reaches the death
        /// branch.
        /// </summary>
        virtual public void OnTakeDamage(DamageData damageData) {
            float hp = monster.CurHP;
            if ((currentState == null || currentState.invincible) && hp > 0f || !playedIntro || died || !Game.player.IsAlive()) {
                OnHitInvincible();
                return;
            }

            if (!meleeDamageReceived) {
                meleeDamageReceived = damageData.fromPlayerWeapon;
            }

            // EndCurrentState and StopCoroutines run before stateChangingActive is set to false,
            // because both return early once it is false.
            if (hp <= 0f && !died) {
                Audio.FadeOutMusic();
                EndCurrentState();
                monster.Died();
                if (bossDef.onDeathHighlight != null) {
                    monster.tinySprite.Highlight(bossDef.onDeathHighlight);
                }

                Audio.PlaySequence(SoundSequenceType.BattleBossFinalHit);
                ScreenHUD.instance.ShowBossHPBar(false);
                ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.None);
                Game.player.PlayCheerAnimation();
                StopCoroutines();
                Invincible = true;
                monster.RemoveAllStatusEffects();
                OnDeath(monster);
                this.stateChangingActive = false;
                this.died = true;
            }
        }

        virtual public void OnBlockedPlayerAttack() {
        }

        virtual public void OnPlayerRevive() {
        }

        virtual public void OnPlayerDeath() {
        }

        /// <summary>
        /// Clears the player's facing-boss flag and starts the victory sequence through
        /// Game.StartCR.
        /// </summary>
        virtual public void OnDeath(Monster monster) {
            Game.player.encounteredAndFacingBoss = false;
            Game.StartCR(FinalBossEndingCR());
        }

        virtual public void OnHitInvincible() {
        }

        virtual public void OnPathStarted() {
        }

        /// <summary>
        /// A failed path ends the current state, which leaves currentState null so the next Tick
        /// rolls a new one.
        /// </summary>
        virtual public void OnPathSuccess(bool success) {
            if (!success) {
                if (this.stateChangingActive) {
                    EndCurrentState();
                }
            }
        }

        virtual public void OnPathFinished() {
            if (finishedPathCallback != null) {
                finishedPathCallback();
            }
        }

        /// <summary>
        /// Kills any stun effect still running, then sets move speed to phase + state + handler
        /// modifiers; currentPhase must already be set.
        /// </summary>
        virtual public void EnteredState(BossState state) {
            if (stunEffect != null && !stunEffect.dead) {
                GenEffect.IfNotNullKill(ref stunEffect);
            }
            currentStateName = currentState.name;
            monster.SetMoveSpeedModifier(currentPhase.speedModifier + currentState.speedModifier + speedModifier);
        }

        virtual public void EndedState(BossState state) {
        }

        virtual public void TickState(BossState state, float dt) {
        }

        /// <summary>
        /// Only while the current state allows parries: shuffles the parry states and switches to
        /// the first one off cooldown, so the pick is random among ready states. Returns true
        /// whenever such a state was found.
        /// </summary>
        virtual public bool TryParry(DamageData damageData) {
            bool success = false;
            if (currentState != null && parryStates.Count > 0 && currentState.canBeParried) {
                parryStates.Shuffle();
                BossState parryState = null;

                for (int i = 0; i < parryStates.Count; i++) {
                    BossState state = parryStates[i];
                    if (state.currentCoolDown <= 0) {
                        parryState = state;
                        break;
                    }
                }

                if (parryState != null) {
                    SetStateToSpecific(parryState.stateId);
                    success = true;
                }
            }
            return success;
        }

        public int BossLevel;
        public bool stateChangingActive = true;
        /// <summary>
        /// Starts true so a handler that has not been through Init treats every hit as invincible.
        /// </summary>
        public bool died = true;
        /// <summary>
        /// Not a Unity callback; it has to be called each frame from outside. Cooldowns of every
        /// state drain every tick, while the current state's time drains only when the monster is
        /// not on a path, so travel does not use up a state's duration.
        /// </summary>
        public virtual void Tick(float dt) {
            if (Game.IsPaused() || monster.CurHP <= 0 || !Game.player.IsAlive() || !stateChangingActive) {
                return;
            }

            for (int i = 0; i < currentBossStates.Length; i++) {
                Game.DecrementTimer(ref currentBossStates[i].currentCoolDown, dt);
            }

            // Before the intro finishes no state is chosen; afterwards a missing or expired state
            // triggers a new roll.
            if (playedIntro && currentState == null) {
                SetCurrentPhaseAndState();
            }
            else if (playedIntro) {
                if (!monster.onPath) {
                    currentState.curTimeLeft -= dt;
                }
                if (currentState.curTimeLeft <= 0) {
                    SetCurrentPhaseAndState();
                }
            }
        }

        virtual public void Cleanup() {
            Game.player.OnDeath -= OnPlayerDeath;
            Game.player.OnBossArrival -= PlayIntro;
            Game.player.OnRevive -= OnPlayerRevive;
        }

        /// <summary>
        /// Melee physical damage computed from the monster's output against the player, with this
        /// handler as the source.
        /// </summary>
        public virtual DamageData GetDamageData(bool breaksShield = false) {
            DamageData damageData = new DamageData() {
                amount = monster.GetDamageOutput(Game.player),
                attackType = AttackType.Melee,
                damageType = DamageType.Physical,
                source = this,
                willBreakBlock = breaksShield
            };
            return damageData;
        }

        /// <summary>
        /// Ignores unknown ids and states still on cooldown. The new duration is rolled, the old
        /// path callback and animation callback are cleared, and the old state is ended before the
        /// new one is entered.
        /// </summary>
        public void SetStateToSpecific(int id) {
            if (!Game.player.IsAlive() || !stateChangingActive) {
                return;
            }

            BossState pickedState = null;
            finishedPathCallback = null;
            if (totalStates.TryGetValue(id, out pickedState)) {
                if (pickedState.currentCoolDown <= 0) {
                    StopCoroutines();
                    if (bossDef.usesTinyAnimator) {
                        monster.tinyAnimator.onFinished = null;
                    }
                    pickedState.curTimeLeft = UnityEngine.Random.Range(pickedState.minTime, pickedState.maxTime);
                    EndCurrentState();
                    currentState = pickedState;
                    EnteredState(currentState);
                }
            }
        }

        /// <summary>
        /// Example with 4 phases at 40% HP: hpRatio 0.6, floor(0.6 * 4) = 2, so phase index 2; at 0
        /// HP, 1.0 * 4 = 4 is clamped to 3. Without canReversePhases the lower clamp is the current
        /// index, so regained HP cannot move the boss back a phase.
        /// </summary>
        public void SetCurrentPhaseAndState() {
            if (!Game.player.IsAlive() || !stateChangingActive) {
                return;
            }

            BossPhase oldPhase = currentPhase;
            hpRatio = (1f - monster.CurrentHPRatio);
            int newPhaseIndex = Mathf.FloorToInt(hpRatio * currentBossPhases.Length);
            int firstPhaseIndex = bossDef.canReversePhases ? 0 : currentPhaseIndex;
            currentPhaseIndex = Mathf.Clamp(newPhaseIndex, firstPhaseIndex, currentBossPhases.Length - 1);
            BossPhase newPhase = currentBossPhases[currentPhaseIndex];
            currentPhase = newPhase;

            currentStateChoices = new BossState[currentPhase.stateChoices.Length];
            currentStateChoiceWeights = new int[currentPhase.stateChoices.Length];
            for (int i = 0; i < currentPhase.stateChoices.Length; i++) {
                var stateChoice = currentPhase.stateChoices[i];
                // The dictionary indexer throws KeyNotFoundException if a phase names an id
                // missing from bossDef.states.
                currentStateChoices[i] = totalStates[stateChoice.stateId];
                currentStateChoiceWeights[i] = stateChoice.weight;
            }
            int chosenStateChoiceIndex;
            // The roll already sets the chosen state's curTimeLeft, even if the checks below
            // reject it.
            BossState newState = NewWeightedStateRoll(currentStateChoices, currentStateChoiceWeights, out chosenStateChoiceIndex);
            var newStateChoice = currentPhase.stateChoices[chosenStateChoiceIndex];
            float phaseCooldownAddition = newStateChoice.modifyCooldownSec;
            // Stored on the state and added to its base cooldown when EndCurrentState runs.
            newState.cooldownAddition = phaseCooldownAddition;
            // A roll is rejected while the state is on cooldown or is a spent one-shot. It is also
            // rejected when the current state is still running and the roll picks that same state.
            // After a rejection the current state stays, and Tick retries on the next tick as long
            // as it is missing or expired.
            if (newState.currentCoolDown <= 0) {
                if (!newState.oneShotState || !newState.oneShotFiredOff) {
                    if (currentState == null || currentState.curTimeLeft <= 0 || (newState.stateId != currentState.stateId && monster.IsAlive())) {
                        EndCurrentState();
                        currentState = newState;
                        EnteredState(currentState);
                    }
                }
            }
        }

        /// <summary>
        /// Uniform pick, since the integer Random.Range excludes its upper bound; an empty array
        /// makes states[0] throw.
        /// </summary>
        public BossState NewRandStateRoll(BossState[] states) {
            BossState newState = null;
            newState = states[UnityEngine.Random.Range(0, states.Length)];
            newState.curTimeLeft = UnityEngine.Random.Range(newState.minTime, newState.maxTime);
            return newState;
        }

        public BossState NewWeightedStateRoll(BossState[] states, int[] currentStateChoiceWeights, out int chosenIndex) {
            BossState newState = null;
            // The index comes from the weight array, so a state's chance follows its weight
            // relative to the total.
            chosenIndex = Utils.Array.Weights(currentStateChoiceWeights);
            newState = states[chosenIndex];
            newState.curTimeLeft = UnityEngine.Random.Range(newState.minTime, newState.maxTime);
            return newState;
        }

        /// <summary>
        /// Waits for the subclass intro, starts boss music unless it is NONE, shows the boss HP bar
        /// and HUD, then clears invincibility and sets playedIntro, which Tick needs before it
        /// rolls states.
        /// </summary>
        public IEnumerator PlayIntroCR() {
            yield return StartCoroutine(IntroCR());
            if (monster.monsterDef.bossMusic != MusicType.NONE) {
                Audio.PlayMusic(monster.monsterDef.bossMusic);
            }
            ScreenHUD.instance.ShowBossHPBar(true);
            ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.AbilityButtons | ScreenHUD.HUDElementType.ItemButtons | ScreenHUD.HUDElementType.HpContainer | ScreenHUD.HUDElementType.ApContainer | ScreenHUD.HUDElementType.SuperContainer | ScreenHUD.HUDElementType.ToolContainer | ScreenHUD.HUDElementType.MainTopElements | ScreenHUD.HUDElementType.MainTimeContainer | ScreenHUD.HUDElementType.ChestDistanceBarContainer | ScreenHUD.HUDElementType.CollectablesContainer);
            Invincible = false;
            playedIntro = true;
        }

        /// <summary>
        /// The base intro only waits one frame.
        /// </summary>
        virtual public IEnumerator IntroCR() {
            yield return null;
        }

        /// <summary>
        /// Returns early once stateChangingActive is false.
        /// </summary>
        public void EndCurrentState() {
            if (!stateChangingActive) {
                return;
            }

            if (currentState != null) {
                // Cooldown is applied only when the base cooldown is positive: coolDown 3 with
                // cooldownAddition 1.5 gives 4.5 seconds.
                if (currentState.coolDown > 0) {
                    currentState.currentCoolDown = currentState.coolDown + currentState.cooldownAddition;
                }
                if (currentState.oneShotState) {
                    currentState.oneShotFiredOff = true;
                }
                EndedState(currentState);
                currentState = null;
            }
            // Runs even with no current state, so invincibility and the speed modifier are always
            // reset.
            Invincible = false;
            monster.SetMoveSpeedModifier(0);
        }

        /// <summary>
        /// Player x, player y raised by half the boss sprite's height, and the boss's own z; needs
        /// spriteRenderer to be set.
        /// </summary>
        public Vector3 PlayerGoToPos() {
            Vector3 playerPos = Game.player.transform.position;
            return new Vector3(playerPos.x, playerPos.y + spriteRenderer.bounds.extents.y, monster.transform.position.z);
        }

        /// <summary>
        /// Within 0.2 units of home the callback runs immediately and no path is requested.
        /// </summary>
        public void GoToHomePos(Action pathFinished = null) {
            if (Vector3.Distance(monster.transform.position, homePosition) <= 0.2f) {
                if (pathFinished != null) {
                    pathFinished();
                }
            }
            else {
                TryGoToPos(homePosition, pathFinished);
            }
        }

        /// <summary>
        /// Turns the callback-based move into a coroutine by waiting on a flag the callback sets.
        /// </summary>
        public IEnumerator GoToHomePosCR() {
            bool atHome = false;
            GoToHomePos(() => atHome = true);
            yield return new WaitWhile(() => !atHome);
        }

        public IEnumerator GoToPlayerPosCR() {
            bool atPlayer = false;
            GoToPlayer(() => atPlayer = true);
            yield return new WaitWhile(() => !atPlayer);
        }

        public IEnumerator GoToCamCenterCR() {
            Vector3 centerPos = CameraController.worldBounds.center;
            yield return GoToPosCR(centerPos);
        }

        public IEnumerator GoToPosCR(Vector3 worldPos) {
            bool atPos = false;
            TryGoToPos(worldPos, () => atPos = true);
            yield return new WaitWhile(() => !atPos);
        }

        /// <summary>
        /// Uses the raw node position without randomHomePositionYOffset, unlike GetRandomHomePos.
        /// </summary>
        public IEnumerator GoToRandomHomePositionCR() {
            bool atPos = false;
            Vector3 newPos = homePosition;
            if (otherHomePositions != null && otherHomePositions.Count > 0) {
                newPos = otherHomePositions[UnityEngine.Random.Range(0, otherHomePositions.Count)];
            }
            if (Vector3.Distance(monster.transform.position, newPos) <= 0.2f) {
                yield return null;
            }
            else {
                TryGoToPos(newPos, () => atPos = true);
                yield return new WaitWhile(() => !atPos);
            }
        }

        /// <summary>
        /// Adds randomHomePositionYOffset to a random node; the result is a Vector2, so callers
        /// converting back to Vector3 get z = 0.
        /// </summary>
        public Vector2 GetRandomHomePos() {
            Vector2 homePos = homePosition;
            if (otherHomePositions != null && otherHomePositions.Count > 0) {
                homePos = otherHomePositions[UnityEngine.Random.Range(0, otherHomePositions.Count)].ModY(bossDef.randomHomePositionYOffset);
            }
            return homePos;
        }

        public void GoToRandomHomePosition(Action pathFinished = null) {
            Vector3 newPos = GetRandomHomePos();
            if (Vector3.Distance(monster.transform.position, newPos) <= 0.2f) {
                if (pathFinished != null) {
                    pathFinished();
                }
            }
            else {
                TryGoToPos(newPos, pathFinished);
            }
        }

        /// <summary>
        /// Only the x of the lane position at the player's section distance is used; y stays at
        /// PlayerGoToPos height.
        /// </summary>
        public void GoToPlayerLane(LanePosition lanePos, Action pathFinished = null, float xOffSet = 0, float yOffSet = 0) {
            Vector3 playerPosCenter = PlayerGoToPos();
            Vector3 newLanePos;
            float floorPos;
            Map.PlayerPathPosition(Game.player.onSection, lanePos, lanePos, Game.player.distanceOnSection, out floorPos, out newLanePos);
            playerPosCenter = playerPosCenter.SetX(newLanePos.x);
            SetCurrentStatePath(playerPosCenter, pathFinished, xOffSet, yOffSet);
        }

        public void GoToPlayer(Action pathFinished = null, float xOffSet = 0, float yOffSet = 0) {
            Vector3 playerPosCenter = PlayerGoToPos();
            SetCurrentStatePath(playerPosCenter, pathFinished, xOffSet, yOffSet);
        }

        /// <summary>
        /// Adds the caller's offsets to the current state's attackOffset: xOffSet 1 with
        /// attackOffset (0.5, -0.2) moves the target by (+1.5, -0.2). Within 0.2 units the callback
        /// runs immediately.
        /// </summary>
        private void SetCurrentStatePath(Vector3 playerGoToPos, Action pathFinished, float xOffSet, float yOffSet) {
            Vector3 goTo;
            if (currentState != null) {
                goTo = playerGoToPos.ModXY(xOffSet + currentState.attackOffset.x, yOffSet + currentState.attackOffset.y);
            }
            else {
                goTo = playerGoToPos.ModXY(xOffSet, yOffSet);
            }
            if (Vector3.Distance(monster.Position, goTo) <= 0.2f) {
                if (pathFinished != null) {
                    pathFinished();
                }
            }
            else {
                TryGoToPos(goTo, pathFinished);
            }
        }

        /// <summary>
        /// Overwrites any earlier callback, so a callback from an earlier request will not fire.
        /// </summary>
        public void TryGoToPos(Vector3 worldPos, Action pathFinished = null) {
            finishedPathCallback = pathFinished;
            monster.GoTo(worldPos);
        }

        /// <summary>
        /// Only when no stun effect exists is one created, with a timer for the current state's
        /// remaining time that kills it and then calls onFinished; currentState must be set. The
        /// animation plays in both cases.
        /// </summary>
        public void StunBoss(string stunAnim, Action onFinished = null) {
            if (stunEffect == null) {
                stunEffect = Game.CreateGenEffect(monster.HeadPos, GenEffectType.StunEffect, -1, monster.transform, 1f);
                stunEffect.SetParentAndOffset(monster.transform, monster.HeadPos);
                Game.DelayedFunction(() => {
                    if (stunEffect != null && !stunEffect.dead) {
                        GenEffect.IfNotNullKill(ref stunEffect);
                    }
                    onFinished?.Invoke();
                }, currentState.curTimeLeft);
            }

            PlayAnim(stunAnim);
        }

        virtual public void PlayLoopingPreviewSequence() {
        }

        #region Play Animations or Sequences

        /// <summary>
        /// Enum values are converted with ToString, so their names must match animation names.
        /// </summary>
        public Coroutine PlaySequence(System.Enum[] anims, Action finishedSequence = null) {
            string[] animsAsStrings = new string[anims.Length];
            for (int i = 0; i < anims.Length; i++) {
                animsAsStrings[i] = anims[i].ToString();
            }
            return StartCoroutine(PlaySequenceCR(animsAsStrings, finishedSequence));
        }

        public Coroutine PlaySequence(string[] anims, Action finishedSequence = null) {
            return StartCoroutine(PlaySequenceCR(anims, finishedSequence));
        }

        public void PlayLoopingSequence(string[] anims) {
            StartCoroutine(PlayLoopingSequenceCR(anims));
        }

        /// <summary>
        /// Restarts itself after each full pass, so the loop runs until the coroutines are stopped.
        /// </summary>
        IEnumerator PlayLoopingSequenceCR(string[] anims) {
            yield return PlaySequence(anims);
            PlayLoopingSequence(anims);
        }

        /// <summary>
        /// flipOnX reaches only the tiny animator; the Animator path plays layer 0 from normalized
        /// time 0.
        /// </summary>
        public void PlayAnimationFromStart(string animationName, bool flipOnX = false) {
            if (bossDef.usesTinyAnimator) {
                monster.TryPlayAnimation(animationName, null, flipOnX);
            }
            else {
                animator.Play(animationName, 0, 0f);
            }
        }

        /// <summary>
        /// Roughly one third each: flipped right, unflipped right, center; for example 0.5 plays
        /// the right animation unflipped.
        /// </summary>
        public void PlayRandomFlipAnim(string centerAnimation, string rightAnimation, Action onFinished) {
            float randomNum = UnityEngine.Random.value;
            if (randomNum < 0.333f) {
                PlayAnim(rightAnimation, onFinished, true);
            }
            else if (randomNum < 0.666f) {
                PlayAnim(rightAnimation, onFinished);
            }
            else {
                PlayAnim(centerAnimation, onFinished);
            }
        }

        /// <summary>
        /// Returns the Coroutine so callers can yield on it.
        /// </summary>
        public Coroutine PlayAnim(string animationName, Action finishCallBack = null, bool flipOnX = false) {
            return StartCoroutine(PlayAnimationCR(animationName, finishCallBack, flipOnX));
        }

        #endregion Play Animations or Sequences

        /// <summary>
        /// Does nothing once stateChangingActive is false, so after death running coroutines are
        /// left alone.
        /// </summary>
        public void StopCoroutines() {
            if (stateChangingActive) {
                monster.StopCoroutines();
                StopAllCoroutines();
                StopCoroutine("PlayAnimationCR");
                StopCoroutine("PlaySequenceCR");
            }
        }

        #region Play Animations or Sequences Coroutines

        public IEnumerator PlayAnimationCR(string animationName, Action finishCallBack = null, bool flipOnX = false) {
            PlayAnimationFromStart(animationName, flipOnX);
            // Waits a frame so the clip length read below belongs to the newly started animation.
            yield return null; // wait one frame
            float animationWait = bossDef.usesTinyAnimator ? monster.tinyAnimator.CurrentClipTotalTime : animator.Length(0);
            yield return new WaitUntil(animationWait, Game.NotPaused);
            if (finishCallBack != null) {
                finishCallBack();
            }
        }

        public IEnumerator PlaySequenceCR(string[] anims, Action finishedSequence = null) {
            for (int i = 0; i < anims.Length; i++) {
                // Yielding each PlayAnim makes each animation start only after the previous one
                // has waited out its length.
                yield return PlayAnim(anims[i]);
            }
            if (finishedSequence != null) {
                finishedSequence();
            }
        }

        #endregion Play Animations or Sequences Coroutines

        /// <summary>
        /// Remembers the current music, plays the fanfare and cheer for the sound's length, then
        /// plays victory music. Only when OnBossDeath has listeners is currentBoss cleared,
        /// achievement progress given if no player-weapon damage was taken, and the event raised.
        /// After bossFanFairPlayingTime the previous music returns.
        /// </summary>
        public IEnumerator FinalBossEndingCR() {
            MusicType currentMusic = Game.player.GetCurrentMusic();
            float soundFxTime = Audio.PlaySound(SoundFXType.BattleVictoryFanfare);
            Game.player.PlayForwardCheer(soundFxTime);
            yield return new WaitUntil(soundFxTime, Game.NotPaused);
            Audio.PlayMusic(MusicType.VictoryFanfare);

            if (OnBossDeath != null) {
                Game.currentBoss = null;
                if (!meleeDamageReceived) {
                    PlayerManager.playerAchievements.ModProgress(Achieve.ItsJustforLooks, 1);
                }
                OnBossDeath();
            }

            yield return new WaitUntil(Game.def.bossFanFairPlayingTime, Game.NotPaused);
            Audio.PlayMusic(currentMusic, true);
        }

        public void TinyScreenShake() {
            CameraController.TinyScreenShake();
        }

        public void MediumScreenShake() {
            CameraController.MediumScreenShake();
        }
    }
}
