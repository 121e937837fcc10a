/*
 * Runs data-driven battle reactions: serializable definitions describe actions and attribute
 * changes, the static BattleTriggers class holds the registries for the current battle, and boss
 * and helper data assets sit alongside. InitializeForBattle must run first; it clears the static
 * lists and the shared tick clock. RegisterTrigger or RegisterGearEffects then turns each
 * definition into a BattleTriggerInst, whose Triggered and EndTriggered callbacks are filed under
 * the trigger types they listen for. When TriggerTripped is called, each callback checks its
 * condition objects. If they pass, a coroutine runs the instance's actions in order with start and
 * end delays, and a later passing conclude undoes them through EndAction.
 */
using System.Collections;
using System.Collections.Generic;
using CALNEVEL;
using UnityEngine;
using PRIDALIN;





namespace CALNEVEL {

    /// <summary>
    /// Serializable description of one action in a trigger; actionType picks which
    /// BattleTriggerAction subclass Spawn builds, and the ConditionalDefField tags tie the other
    /// fields to the action types that read them.
    /// </summary>
    [System.Serializable]
    public class TriggerActionDef {
        public TriggerAction actionType;

        /// <summary>
        /// Read only by BattleTriggerBattleEffectAction, which passes it to Game.SpawnBattleEffect.
        /// </summary>
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "BattleEffect", underCondition = ConditionComparison.Equalto)]
        public BattleEffectType battleEffectType; // only given if is battle effect
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "BattleEffect", underCondition = ConditionComparison.Equalto)]
        public bool followTarget; // only given if is battle effect

        [ConditionalDefField(variableToCheck = "actionType", watchValue = "GenEffect", underCondition = ConditionComparison.Equalto)]
        public GenEffectType genEffectType;
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "GenEffect", underCondition = ConditionComparison.Equalto)]
        public bool overrideSortOrderOffset;
        /// <summary>
        /// Tagged on both actionType and overrideSortOrderOffset; BattleTriggerGenEffectAction
        /// applies it only when overrideSortOrderOffset is true.
        /// </summary>
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "GenEffect", underCondition = ConditionComparison.Equalto)]
        [ConditionalDefField(variableToCheck = "overrideSortOrderOffset", watchValue = "True", underCondition = ConditionComparison.Equalto)]
        public int sortOrderOffset;

        [ConditionalDefField(variableToCheck = "actionType", watchValue = "AttributeChange", underCondition = ConditionComparison.Equalto)]
        public AttributeChangeDef attributeChange;

        /// <summary>
        /// Even for CameraShake, which this field is tagged against, PerformAction still runs
        /// FindTargets on its value, and the shake repeats once per target found.
        /// </summary>
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "CameraShake", underCondition = ConditionComparison.NotEqualTo)]
        public ActionTargetType target;
        /// <summary>
        /// Read by FindRandomMonsters: a negative value takes every on-screen monster, zero yields
        /// no targets, and a positive value caps how many living monsters are drawn.
        /// </summary>
        [ConditionalDefField(variableToCheck = "target", watchValue = "Self", underCondition = ConditionComparison.NotEqualTo)]
        public int targetCount;

        /// <summary>
        /// Added to each target's position in FindTargetPositions; the three action types tagged
        /// here are exactly those for which HasLocation is true.
        /// </summary>
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "GenEffect", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "BattleEffect", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "SpawnProjectile", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        public float targetOffsetX;
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "GenEffect", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "BattleEffect", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "SpawnProjectile", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        public float targetOffsetY;
        /// <summary>
        /// Passed to FindOffset once per target, so the random kinds give each target its own
        /// offset.
        /// </summary>
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "GenEffect", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "BattleEffect", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "SpawnProjectile", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        public TargetOffsetType offsetType;

        /// <summary>
        /// Wait after this action runs, before TriggeredCR moves on to the next action.
        /// </summary>
        public float actionEndDelay;
        /// <summary>
        /// Wait before this action runs; a passing conclude during this wait stops the action from
        /// running at all.
        /// </summary>
        public float actionStartDelay;

        /// <summary>
        /// CameraShake uses this as the shake duration and GlobalColorChange as the transition
        /// time.
        /// </summary>
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "CameraShake", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "GlobalColorChange", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
        public float duration;

        [ConditionalDefField(variableToCheck = "actionType", watchValue = "CameraShake", underCondition = ConditionComparison.Equalto)]
        public float amount;  // only given if is CameraShake
        /// <summary>
        /// Red, green and blue channels of the Color built by BattleTriggerGlobalColorAction; the
        /// three-argument Color constructor sets alpha to 1.
        /// </summary>
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "GlobalColorChange", underCondition = ConditionComparison.Equalto)]
        public float RedAmount;
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "GlobalColorChange", underCondition = ConditionComparison.Equalto)]
        public float GreenAmount;
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "GlobalColorChange", underCondition = ConditionComparison.Equalto)]
        public float BlueAmount;

        [ConditionalDefField(variableToCheck = "actionType", watchValue = "SpawnProjectile", underCondition = ConditionComparison.Equalto)]
        public ProjectileType projectileType;
        /// <summary>
        /// Together with movementNormalY this forms the projectile's direction vector, built once
        /// and passed through FindOffset with movementOffset on every spawn.
        /// </summary>
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "SpawnProjectile", underCondition = ConditionComparison.Equalto)]
        public float movementNormalX;
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "SpawnProjectile", underCondition = ConditionComparison.Equalto)]
        public float movementNormalY;
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "SpawnProjectile", underCondition = ConditionComparison.Equalto)]
        public TargetOffsetType movementOffset;

        [ConditionalDefField(variableToCheck = "actionType", watchValue = "PlaySound", underCondition = ConditionComparison.Equalto)]
        public SoundFXType sound;
        /// <summary>
        /// Passed straight to Audio.PlaySound.
        /// </summary>
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "PlaySound", underCondition = ConditionComparison.Equalto)]
        public float pitchOffset;

        /// <summary>
        /// Defaults to None; BattleTriggerStatusEffectAction builds one StatusEffect object from it
        /// at construction.
        /// </summary>
        [ConditionalDefField(variableToCheck = "actionType", watchValue = "StatusEffect", underCondition = ConditionComparison.Equalto)]
        public StatusEffectType StatusEffect = StatusEffectType.None;

        /// <summary>
        /// True for the three action types that place something in the world; PerformAction
        /// computes _targetPositions only when it is true, and every action that reads
        /// _targetPositions is one of these three.
        /// </summary>
        public bool HasLocation {
            get {
                return actionType == TriggerAction.GenEffect ||
                    actionType == TriggerAction.BattleEffect ||
                    actionType == TriggerAction.SpawnProjectile;
            }
        }
    }

    /// <summary>
    /// Settings for BattleTriggerAttributeAction: isRawBonus picks between a RawAttributeBonus
    /// built from baseIncrease and a FinalAttributeBonus that also uses multiplier and minimum.
    /// </summary>
    [System.Serializable]
    public class AttributeChangeDef {
        public Attrib affectedAttribute;
        public bool isRawBonus;
        public float baseIncrease;
        [ConditionalDefField(variableToCheck = "isRawBonus", watchValue = "False", underCondition = ConditionComparison.Equalto)]
        public float multiplier;
        [ConditionalDefField(variableToCheck = "isRawBonus", watchValue = "False", underCondition = ConditionComparison.Equalto)]
        public bool useMinimum;
        /// <summary>
        /// Tagged on useMinimum being true and isRawBonus being false, joined with AND; when
        /// useMinimum is off the action passes float.MinValue in its place.
        /// </summary>
        [ConditionalDefField(variableToCheck = "useMinimum", watchValue = "True", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.AND)]
        [ConditionalDefField(variableToCheck = "isRawBonus", watchValue = "False", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.AND)]
        public float minimum;
    }

/// <summary>
/// All state lives in static fields, so there is one set of triggers at a time, and
/// InitializeForBattle discards the previous set.
/// </summary>
public static class BattleTriggers {
    /// <summary>
    /// Maps each trigger type to callbacks (the Triggered or EndTriggered of some instance) that
    /// TriggerTripped invokes in registration order.
    /// </summary>
    private static Dictionary<TriggerType,List<System.Action<Actor>>> _triggeredActions;
    /// <summary>
    /// Every instance created by RegisterTrigger; it also serves as the readiness check, being null
    /// until InitializeForBattle runs.
    /// </summary>
    private static List<BattleTriggerInst> _triggers;
    /// <summary>
    /// Sum of every dt passed to Tick since InitializeForBattle; BattleTriggerTimeCondition
    /// measures its cooldowns against it.
    /// </summary>
    public static float tick;

    public static void InitializeForBattle() {
        _triggeredActions = new Dictionary<TriggerType, List<System.Action<Actor>>>();
        // Only the enum values 1 and 2 get a list, so those are the only non-None trigger types
        // that RegisterTrigger and TriggerTripped can look up; any other value finds no key in the
        // dictionary.
        for (int i = 1; i < 3; i++) {
            _triggeredActions.Add((TriggerType)i, new List<System.Action<Actor>>());
        }
        _triggers = new List<BattleTriggerInst>();
        tick = 0f;
    }

    /// <summary>
    /// Registers the perks of each piece that IsEquipped reports as equipped for the player's
    /// class; unequipped gear contributes nothing, and list order sets callback order within a
    /// shared trigger type.
    /// </summary>
    public static void RegisterGearEffects(List<GearInstance> gearList, Player player) {
        for (int i = 0; i < gearList.Count; i++) {
            GearInstance gear = gearList[i];
            bool isGearEquipped = gear.IsEquipped(player.ClassInst);
            if (isGearEquipped) {
                for (int j = 0; j < gear.perkDefs.Count; j++) {
                    GearPerkDef perk = gear.perkDefs[j];
                    RegisterGearPerkEffect(player, gear, perk);
                }
            }
        }
    }

    public static void RegisterGearPerkEffect(Player player, GearInstance gear, GearPerkDef perk) {
        if (perk.hasEffectTrigger) {
            // The gear level is clamped through the player before it becomes the trigger level,
            // which then reaches every action built for the perk, such as status effects,
            // projectiles and battle effects.
            int level = player.ClampedPowerLevelVal(gear.level);
            RegisterTrigger(perk.EffectTrigger, player, TriggerSource.GearPerk, level);
        }
    }

    /// <summary>
    /// Passes tripSource along so conditions can compare it; BattleTriggerSourceCondition returns
    /// false when given null, so trips without a source never satisfy it.
    /// </summary>
    public static void TriggerTripped(TriggerType trigger, Actor tripSource = null) {
        if (trigger == TriggerType.None) { return; }
        for (int i = 0; i < _triggeredActions[trigger].Count; i++) {
            _triggeredActions[trigger][i].Invoke(tripSource);
        }
    }

    /// <summary>
    /// Builds one BattleTriggerInst per call, even when the same definition is registered twice, so
    /// a duplicate registration fires its actions twice.
    /// </summary>
    public static void RegisterTrigger(BattleTriggerDef newTrigger, Actor source, TriggerSource sourceType, int level) {
        // where the trigger def are regiestered from
        if (Game.SanityCheck(_triggers != null, "_triggers should never be null, unless you're cheating!")) {
            BattleTriggerInst instTrigger = new BattleTriggerInst(newTrigger, source, sourceType, level);
            _triggers.Add(instTrigger);
            // Triggered is filed before EndTriggered, so when initiatedOn and concludedOn are the
            // same type, a single trip runs Triggered first and then EndTriggered on the same
            // instance.
            if (newTrigger.initiatedOn != TriggerType.None) {
                _triggeredActions[newTrigger.initiatedOn].Add(instTrigger.Triggered);
            }
            if (newTrigger.concludedOn != TriggerType.None) {
                _triggeredActions[newTrigger.concludedOn].Add(instTrigger.EndTriggered);
            }
        }
    }

    /// <summary>
    /// Time conditions see no progress unless this is called.
    /// </summary>
    public static void Tick(float dt) {
        tick += dt;
    }
}

/// <summary>
/// Live form of one BattleTriggerDef: it owns the condition objects for starting and concluding,
/// the spawned actions, and _activated, which links the running coroutine to EndTriggered.
/// </summary>
public class BattleTriggerInst {
    private BattleTriggerDef _definition;
    private List<ICondition> _initConditions;
    private List<ICondition> _concludeConditions;
    private BattleTriggerAction[] _actions;
    /// <summary>
    /// Set by Triggered and cleared by a passing conclude; TriggeredCR checks it before each action
    /// and after each start delay to stop early.
    /// </summary>
    private bool _activated;
    private int _initlastTrue;
    /// <summary>
    /// These four values are filled in by SetLastRequiredCheck in the constructor and handed to
    /// EvaluateConditions with the matching list on every evaluation.
    /// </summary>
    private int _initlastFalse;
    private int _concludelastTrue;
    private int _concludelastFalse;

    public BattleTriggerInst(BattleTriggerDef def, Actor source, TriggerSource sourceType, int level) {
        _definition = def;

        _initConditions = new List<ICondition>();
        for (int i = 0; i < def.initiateConditions.Length; i++) {
            // Conditions receive the trigger's source actor so that Source conditions can compare
            // trip sources against it.
            _initConditions.Add(BattleTriggerCondition.Spawn(def.initiateConditions[i], source));
        }

        _concludeConditions = new List<ICondition>();
        for (int i = 0; i < def.concludeConditions.Length; i++) {
            _concludeConditions.Add(BattleTriggerCondition.Spawn(def.concludeConditions[i], source));
        }

        // Computed once here because the condition lists are only filled in this constructor and
        // never change afterwards.
        ConditionalEvaluator.SetLastRequiredCheck(_initConditions).AssignValues(out _initlastTrue, out _initlastFalse);
        ConditionalEvaluator.SetLastRequiredCheck(_concludeConditions).AssignValues(out _concludelastTrue, out _concludelastFalse);

        _actions = new BattleTriggerAction[def.actions.Length];
        for (int i = 0; i < def.actions.Length; i++) {
            // Every action shares the same level, source and source type; Spawn picks the subclass
            // from each action definition's actionType.
            _actions[i] = BattleTriggerAction.Spawn(level, source, sourceType, def.actions[i]);
        }
    }

    /// <summary>
    /// Starts the action sequence only when the initiate conditions pass for this trip source; a
    /// failed check leaves _activated untouched.
    /// </summary>
    public void Triggered(Actor tripSource) {
        bool condition = ConditionalEvaluator.EvaluateConditions(_initConditions, _initlastFalse, _initlastTrue, tripSource);
        if (condition) {
            _activated = true;
            Game.StartCR(TriggeredCR(tripSource));
        }
    }


    /// <summary>
    /// Runs the actions one at a time: wait StartDelay, check _activated again, PerformAction, wait
    /// EndDelay. Example: with two actions whose start delays are 0 and 1 and whose end delays are
    /// 0.5 and 0, the first runs at once and the second runs after the first's end delay of 0.5
    /// plus its own start delay of 1.
    /// </summary>
    private IEnumerator TriggeredCR(Actor tripSource) {
        float timer = 0f;
        for (int i = 0; i < _actions.Length; i++) {
            // could expand to outside of battle, but for now only within battle
            if (_activated) {
                timer = _actions[i].StartDelay;
                yield return new WaitUntil(timer, Game.NotPaused);

                // this is a failsafe in case function stops running while within delay
                if (_activated == false) {
                    break;
                }
                _actions[i].PerformAction();

                timer = _actions[i].EndDelay;
                yield return new WaitUntil(timer, Game.NotPaused);
            } else {
                break;
            }

        }
        // Resets the initiate conditions once the sequence ends or breaks, which restarts any
        // BattleTriggerTimeCondition cooldown from this moment rather than from the trip. The cast
        // holds because Spawn only returns BattleTriggerCondition objects.
        for(int i = 0; i < _initConditions.Count; i++) {
            (_initConditions[i] as BattleTriggerCondition).Reset();
        }
        yield break;
    }

    /// <summary>
    /// Ignored unless the instance is active; when the conclude conditions pass it clears
    /// _activated, which stops the coroutine at its next check, and calls EndAction on every action
    /// so lasting effects such as status effects and attribute bonuses are removed.
    /// </summary>
    public void EndTriggered(Actor tripSource = null) {
        if (_activated) {
            bool condition = ConditionalEvaluator.EvaluateConditions(_concludeConditions, _concludelastFalse, _concludelastTrue,  tripSource);
            if (condition) {
                _activated = false;
                for (int i = 0; i < _actions.Length; i++) {
                    _actions[i].EndAction();
                }
            }
        }
    }
}

/// <summary>
/// On its own, as with Container, the result is that of its appended child conditions; subclasses
/// override Evaluate with a single test, and only the time condition gives Reset a body.
/// </summary>
public class BattleTriggerCondition : ICondition {
    protected BattleTriggerConditionDef _definition;
    private List<ICondition> _appendedConditions;
    private int _lastFalse;
    private int _lastTrue;


    protected BattleTriggerCondition(BattleTriggerConditionDef def, Actor triggerSource = null) {
        _definition = def;
        // Only a Container with at least one child builds children, each through Spawn so that
        // nested containers recurse; every other case gets an empty list, so AppendedConditions is
        // never null.
        if (def.conditionType == TriggerActionConditionType.Container && def.appendedConditions.Length > 0) {
            _appendedConditions = new List<ICondition>();
            for (int i = 0; i < def.appendedConditions.Length; i++) {
                _appendedConditions.Add(Spawn(def.appendedConditions[i],triggerSource));
            }
        } else {
            _appendedConditions = new List<ICondition>();
        }
    }

    public List<ICondition> AppendedConditions {
        get {
            return _appendedConditions;
        }
    }
    /// <summary>
    /// Set from outside through these properties; this class only reads the values, passing them to
    /// EvaluateConditions when it evaluates its children.
    /// </summary>
    public int LastTrue {
        get {
            return _lastTrue;
        }

        set {
            _lastTrue = value;
        }
    }
    public int LastFalse {
        get {
            return _lastFalse;
        }
        set {
            _lastFalse = value;
        }
    }
    /// <summary>
    /// True only for Container definitions.
    /// </summary>
    public bool CanAppend {
        get {
            return _definition.conditionType == TriggerActionConditionType.Container;
        }
    }

    public ConditionAppending Appending {
        get {
            return _definition.appending;
        }
    }


    public virtual bool Evaluate(object arg) {
        return ConditionalEvaluator.EvaluateConditions(_appendedConditions, _lastFalse, _lastTrue, arg);
    }

    public virtual void Reset() { }

    /// <summary>
    /// Any type not listed, Container included, falls to the base class, whose Evaluate defers to
    /// its children; of the cases here, only Source receives triggerSource.
    /// </summary>
    public static BattleTriggerCondition Spawn(BattleTriggerConditionDef def, Actor triggerSource) {
        switch (def.conditionType) {
            case TriggerActionConditionType.LimitedTimeInterval:
                return new BattleTriggerTimeCondition(def);
            case TriggerActionConditionType.EnemiesOnScreen:
                return new BattleTriggerEnemiesOnscreenCondition(def);
            case TriggerActionConditionType.Source:
                return new BattleTriggerSourceCondition(def, triggerSource);
            default:
                return new BattleTriggerCondition(def);
        }
    }
}

/// <summary>
/// Passes when the trip source is the registered actor (isSelf) or is some other actor (not
/// isSelf); a missing or non-Actor argument fails both ways.
/// </summary>
public class BattleTriggerSourceCondition : BattleTriggerCondition {
    private bool _isSelf;
    private Actor _source;
    public BattleTriggerSourceCondition(BattleTriggerConditionDef def, Actor triggerSource):base(def) {
        _isSelf = def.isSelf;
        _source = triggerSource;
    }

    public override bool Evaluate(object arg) {
        if (arg == null||(arg is Actor) == false) {
            return false;
        }

        Actor actor = arg as Actor;
        if (_isSelf) {
            return (actor == _source);
        } else {
            return (actor != _source);
        }
    }
}

/// <summary>
/// Cooldown gate: passes once more than number has elapsed on BattleTriggers.tick since
/// lastTriggeredTimestamp, which Reset moves to the current tick after each sequence.
/// </summary>
public class BattleTriggerTimeCondition : BattleTriggerCondition {
    public float lastTriggeredTimestamp;
    public BattleTriggerTimeCondition(BattleTriggerConditionDef def) : base(def) {
        // Example with number 5, created at tick 10: when ready, the stamp is 5, so Evaluate gives
        // false at tick 10 (5 is not greater than 5) and true as soon as tick passes 10; otherwise
        // the stamp is 10 and it stays false until tick passes 15.
        if (def.timeStartsReady) {
            lastTriggeredTimestamp = BattleTriggers.tick - def.number;
        } else {
            lastTriggeredTimestamp = BattleTriggers.tick;
        }
    }

    /// <summary>
    /// Evaluating does not move the timestamp; only Reset does, so trips during a running sequence
    /// still pass.
    /// </summary>
    public override bool Evaluate(object arg) {
        return (BattleTriggers.tick - lastTriggeredTimestamp) > _definition.number;
    }

    public override void Reset() {
        lastTriggeredTimestamp = BattleTriggers.tick;
    }
}

public class BattleTriggerEnemiesOnscreenCondition : BattleTriggerCondition {
    public BattleTriggerEnemiesOnscreenCondition(BattleTriggerConditionDef def) : base(def) { }

    /// <summary>
    /// Compares the current count of on-screen monsters against number using the definition's
    /// comparisonType; the trip argument is ignored.
    /// </summary>
    public override bool Evaluate(object arg) {
        int numMonsters = ActorFactory.currentOnScreenMonsters.Count;
        return ConditionalEvaluator.OperatorEvaluate(numMonsters, _definition.number, _definition.comparisonType);
    }
}

/// <summary>
/// PerformAction picks targets and, when needed, positions, then calls PerformActionOnTarget for
/// each target; the targets stay stored so that EndAction can undo the action on the same actors.
/// Subclasses override only the per-target steps.
/// </summary>
public class BattleTriggerAction {
    protected TriggerActionDef _definition;
    protected TriggerSource _sourceType;
    protected Actor _actorSource;
    /// <summary>
    /// Refilled on each PerformAction and cleared by EndAction; _targets and _targetPositions share
    /// indexes.
    /// </summary>
    protected Actor[] _targets;
    protected int _level;
    protected Vector2[] _targetPositions;
    protected Vector2 _offset;

    protected BattleTriggerAction(int level, Actor actorSource, TriggerSource sourceType, TriggerActionDef def) {
        _definition = def;
        _sourceType = sourceType;
        _actorSource = actorSource;
        _level = level;
        // Stored once; any per-target randomizing happens later in FindOffset.
        _offset = new Vector2(def.targetOffsetX, def.targetOffsetY);
    }

    public float EndDelay {
        get {
            return _definition.actionEndDelay;
        }
    }

    public float StartDelay {
        get {
            return _definition.actionStartDelay;
        }
    }

    public void PerformAction() {
        FindTargets();
        if (_definition.HasLocation) {
            FindTargetPositions();
        }
        for (int i = 0; i < _targets.Length; i++) {
            PerformActionOnTarget(i);
        }
    }

    /// <summary>
    /// The null check makes calls before any PerformAction, and repeated calls, do nothing, because
    /// the array is cleared after each undo.
    /// </summary>
    public void EndAction() {
        if (_targets == null) {
            return;
        }
        for (int i = 0; i < _targets.Length; i++) {
            EndActionOnTarget(i);
        }
        _targets = null;
    }

    /// <summary>
    /// Only Self and RandomMonsters assign _targets; any other target type leaves the previous
    /// array in place.
    /// </summary>
    public void FindTargets() {
        switch (_definition.target) {
            case ActionTargetType.Self:
                _targets = new Actor[] { _actorSource };
                break;
            case ActionTargetType.RandomMonsters:
                FindRandomMonsters();
                break;
        }
    }

    /// <summary>
    /// A negative targetCount takes the on-screen list whole, without the alive check. Otherwise it
    /// draws from a copy of Game.ActiveMonsters without replacement, dropping dead picks without
    /// counting them. Example: with targetCount 2 and monsters A (dead), B and C, drawing A only
    /// removes it, and the loop goes on until B and C are chosen; with just A and B, the result is
    /// only B.
    /// </summary>
    private void FindRandomMonsters() {
        if(_definition.targetCount < 0) {
            _targets = ActorFactory.currentOnScreenMonsters.ToArray();
        } else {
            List<Monster> monsters = new List<Monster>(Game.ActiveMonsters);
            List<Monster> finalMonsters = new List<Monster>();
            while(finalMonsters.Count < _definition.targetCount && monsters.Count > 0) {
                // The integer overload of Random.Range excludes its upper bound, so the index is
                // always inside the shrinking list.
                int randNum = Random.Range(0, monsters.Count);
                if (monsters[randNum].IsAlive() == false) {
                    monsters.RemoveAt(randNum);
                    continue;
                }
                finalMonsters.Add(monsters[randNum]);
                monsters.RemoveAt(randNum);
            }
            _targets = finalMonsters.ToArray();
        }
        
    }

    /// <summary>
    /// Each target gets its own FindOffset call, so the random offset types place each target's
    /// effect differently.
    /// </summary>
    public void FindTargetPositions() {
        _targetPositions = new Vector2[_targets.Length];
        for (int i = 0; i < _targets.Length; i++) {
            _targetPositions[i] = _targets[i].transform.position.AddOffset(FindOffset(_offset, _definition.offsetType));
        }
    }


    /// <summary>
    /// Basic returns the offset unchanged, the random kinds delegate to Vector2 extension methods,
    /// and an unmatched type also returns it unchanged; projectile directions go through this too.
    /// </summary>
    public static Vector2 FindOffset(Vector2 offset, TargetOffsetType offsetType) {
        switch (offsetType) {
            case TargetOffsetType.Basic:
                return offset;
            case TargetOffsetType.Random:
                return offset.Randomize();
            case TargetOffsetType.RandomX:
                return offset.RandomizeX();
            case TargetOffsetType.RandomY:
                return offset.RandomizeY();
            case TargetOffsetType.RandomFlipX:
                return offset.RandomFlipX();
            case TargetOffsetType.RandomFlipY:
                return offset.RandomFlipY();
            case TargetOffsetType.RandomFlip:
                return offset.RandomFlipXY();
        }
        return offset;
    }

    /// <summary>
    /// Empty defaults, so actions without lasting effects need not override EndActionOnTarget.
    /// </summary>
    public virtual void PerformActionOnTarget(int targetIndex) {
    }
    public virtual void EndActionOnTarget(int targetIndex) {
    }


    /// <summary>
    /// Returns null for any action type not listed here.
    /// </summary>
    public static BattleTriggerAction Spawn(int level, Actor actorSource, TriggerSource sourceType, TriggerActionDef def) {
        switch (def.actionType) {
            case TriggerAction.GenEffect:
                return new BattleTriggerGenEffectAction(level, actorSource, sourceType, def);
            case TriggerAction.StatusEffect:
                return new BattleTriggerStatusEffectAction(level, actorSource, sourceType, def);
            case TriggerAction.AttributeChange:
                return new BattleTriggerAttributeAction(level, actorSource, sourceType, def);
            case TriggerAction.BattleEffect:
                return new BattleTriggerBattleEffectAction(level, actorSource, sourceType, def);
            case TriggerAction.CameraShake:
                return new BattleTriggerCameraShakeAction(level, actorSource, sourceType, def);
            case TriggerAction.SpawnProjectile:
                return new BattleTriggerSpawnProjectileAction(level, actorSource, sourceType, def);
            case TriggerAction.GlobalColorChange:
                return new BattleTriggerGlobalColorAction(level, actorSource, sourceType, def);
            case TriggerAction.PlaySound:
                return new BattleTriggerActionPlaySound(level, actorSource, sourceType, def);
        }

        return null;
    }
}

/// <summary>
/// Creates one effect at each target position, tied to the source actor; the sort order offset is
/// overridden only when the definition asks for it.
/// </summary>
public class BattleTriggerGenEffectAction : BattleTriggerAction {
    public BattleTriggerGenEffectAction(int level, Actor actorSource, TriggerSource sourceType, TriggerActionDef def) : base(level, actorSource, sourceType, def) {
    }

    public override void PerformActionOnTarget(int targetIndex) {
        Vector2 targetPosition = _targetPositions[targetIndex];
        GenEffectType genEffectType = _definition.genEffectType;
        Actor source = _actorSource;

        GenEffect genEffect = Game.CreateGenEffect(targetPosition, genEffectType, -1, null, 1f, source);

        if (_definition.overrideSortOrderOffset) {
            genEffect.instSortOrderOffset = _definition.sortOrderOffset;
        }
    }
}

/// <summary>
/// The projectile definition is looked up once at construction. Each spawn starts at the target's
/// position, with a direction passed through FindOffset so random movement offsets vary per
/// projectile; the as cast gives null when the source is not a Player.
/// </summary>
public class BattleTriggerSpawnProjectileAction : BattleTriggerAction {
    private ProjectileDef _projectileDef;
    private Vector2 _vector;

    public BattleTriggerSpawnProjectileAction(int level, Actor actorSource, TriggerSource sourceType, TriggerActionDef def) : base(level, actorSource, sourceType, def) {
        _projectileDef = Game.def.projectileDefs.GetDef(def.projectileType);
        _vector = new Vector2(_definition.movementNormalX,_definition.movementNormalY);
    }

    public override void PerformActionOnTarget(int targetIndex) {
        ProjectileManager.CreateProjectile(_projectileDef.type, _level, _targetPositions[targetIndex], _actorSource as Player, FindOffset(_vector, _definition.movementOffset), 0f);
    }
}

/// <summary>
/// Spawns the effect at each target's position; the as casts give null for a non-Player source or a
/// non-Monster target.
/// </summary>
public class BattleTriggerBattleEffectAction : BattleTriggerAction {
    public BattleTriggerBattleEffectAction(int level, Actor actorSource, TriggerSource sourceType, TriggerActionDef def) : base(level, actorSource, sourceType, def) {
    }

    public override void PerformActionOnTarget(int targetIndex) {
        Game.SpawnBattleEffect(_definition.battleEffectType, _actorSource as Player, _level, _targetPositions[targetIndex], false, _targets[targetIndex] as Monster);
    }
}

/// <summary>
/// The shake ignores the target index, so it runs once per found target: Self gives one shake, and
/// RandomMonsters with three targets gives three.
/// </summary>
public class BattleTriggerCameraShakeAction : BattleTriggerAction {
    private float _amount;
    private float _duration;
    public BattleTriggerCameraShakeAction (int level, Actor actorSource, TriggerSource sourceType, TriggerActionDef def) : base(level, actorSource, sourceType, def) {
        _amount = def.amount;
        _duration = def.duration;
    }

    public override void PerformActionOnTarget(int targetIndex) {
        CameraController.CameraShake(_amount, _duration);
    }
}

/// <summary>
/// The color is fixed at construction, and, as with the shake, the change is repeated once per
/// target.
/// </summary>
public class BattleTriggerGlobalColorAction : BattleTriggerAction {
    private Color _toChange;
    private float _transitionTime;
    public BattleTriggerGlobalColorAction(int level, Actor actorSource, TriggerSource sourceType, TriggerActionDef def) : base(level, actorSource, sourceType, def) {
        _transitionTime = def.duration;
        _toChange = new Color(def.RedAmount, def.GreenAmount, def.BlueAmount);
    }

    public override void PerformActionOnTarget(int targetIndex) {
        Game.GlobalColorChange(_toChange, _transitionTime);
    }
}

/// <summary>
/// Plays the sound once per target with the configured pitch offset.
/// </summary>
public class BattleTriggerActionPlaySound : BattleTriggerAction {
    private SoundFXType _sound;
    private float _pitchOffset;
    public BattleTriggerActionPlaySound(int level, Actor actorSource, TriggerSource sourceType, TriggerActionDef def) : base(level, actorSource, sourceType, def) {
        _sound = def.sound;
        _pitchOffset = def.pitchOffset;
    }

    public override void PerformActionOnTarget(int targetIndex) {
        Audio.PlaySound(_sound, _pitchOffset, 0f);
    }
}

/// <summary>
/// A single StatusEffect object is built at construction and added to every target on every run;
/// removal goes by its type rather than by the object.
/// </summary>
public class BattleTriggerStatusEffectAction : BattleTriggerAction {
    private StatusEffect _statusEffect;

    public BattleTriggerStatusEffectAction(int level, Actor actorSource, TriggerSource sourceType, TriggerActionDef def) : base(level, actorSource, sourceType, def) {
        _statusEffect = new StatusEffect(_definition.StatusEffect, actorSource, _level);
    }

    public override void PerformActionOnTarget(int targetIndex) {
        _targets[targetIndex].AddStatusEffect(_statusEffect);
    }

    public override void EndActionOnTarget(int targetIndex) {
        _targets[targetIndex].RemoveStatusEffectType(_statusEffect.type);
    }
}

/// <summary>
/// One bonus object is created at construction, added to each target and later removed by the same
/// reference, so EndActionOnTarget takes off exactly what PerformActionOnTarget added to the
/// targets still stored in _targets.
/// </summary>
public class BattleTriggerAttributeAction : BattleTriggerAction {
    private RawAttributeBonus _rawBonus;
    private FinalAttributeBonus _finalBonus;
    private AttributeChangeDef _changeDef;
    public BattleTriggerAttributeAction(int level, Actor actorSource, TriggerSource sourceType, TriggerActionDef def) :base(level,actorSource,sourceType,def) {
        _changeDef = def.attributeChange;
        if (_changeDef.isRawBonus) {
            _rawBonus = new RawAttributeBonus(_changeDef.affectedAttribute, _changeDef.baseIncrease, 0f);
        }else {
            // With useMinimum off, float.MinValue, the lowest float, is passed as the minimum.
            _finalBonus = new FinalAttributeBonus(_changeDef.affectedAttribute, _changeDef.baseIncrease, _changeDef.multiplier, _changeDef.useMinimum ? _changeDef.minimum : float.MinValue);
        }
    }

    public override void PerformActionOnTarget(int targetIndex) {
        if (_changeDef.isRawBonus) {
            _targets[targetIndex].GetAttributes().AddRawBonus(_rawBonus);
        } else {
            _targets[targetIndex].GetAttributes().AddFinalBonus(_finalBonus);
        }
    }

    public override void EndActionOnTarget(int targetIndex) {
        if (_changeDef.isRawBonus) {
            _targets[targetIndex].GetAttributes().RemoveRawBonus(_rawBonus);
        } else {
            _targets[targetIndex].GetAttributes().RemoveFinalBonus(_finalBonus);
        }
    }
}

/// <summary>
/// Serialized entry in a phase's choice list, naming a boss state by stateId together with a weight
/// and a cooldown change.
/// </summary>
[System.Serializable]
public class BossStateChoice {
    public int stateId;
    public int weight;
    public int modifyCooldownSec;

}

/// <summary>
/// Serializable settings for one boss state, identified by stateId.
/// </summary>
[System.Serializable]
public class BossState {
    public string name;
    public int stateId;

    public bool invincible;
    public bool isParryState;
    public bool canBeBlocked;
    public bool canBeParried; // can only be set to true if isParryState is set to true

    [Tooltip("This is mainly used when the boss attacks , will add this vector to the destination")]
    public Vector2 attackOffset;
    [Tooltip("100 here is a 100% increase in speed")]
    public float speedModifier;
    [Header("State Timing")]
    [Tooltip("The Final State Time Is Randomly Rolled from this Min and Max")]
    public float minTime = 10.0f;
    public float maxTime = 10.0f;
    public float coolDown;
    public float currentCoolDown;
    /// <summary>
    /// NonSerialized keeps this field out of Unity serialization, so it holds its default rather
    /// than a saved value.
    /// </summary>
    [System.NonSerialized]
    public float cooldownAddition;
    public float curTimeLeft;
    public bool oneShotState;//the state will only play once , no matter how many times the cool down has happened or was added to.
    public bool oneShotFiredOff = false;//if the state has been used already what shouldn't be fired again, default false
}

/// <summary>
/// Speed modifier and weighted state choices for one boss phase.
/// </summary>
[System.Serializable]
public class BossPhase {
    [Tooltip("100 here is a 100% increase in speed")]
    public float speedModifier;

    public BossStateChoice[] stateChoices;
}
/// <summary>
/// Asset creatable from the Unity asset menu; it gathers the animation source, handler, trigger
/// distances, home area, dialogues, and the state and phase arrays for one boss.
/// </summary>
[CreateAssetMenu(fileName = "BossDef", menuName = "DQ2/Defs/BossDef")]
public class BossDef : ScriptableObject {
    [Header("If using tiny Animator all the animations will go in here")]
    public bool usesTinyAnimator = false;
    public TinyAnimationClipHolder tinyAnimationClipHolder;

    public TinyData additionalBossData;


    [Header(" ")]
    public BossHandler bossHandler;

    [Tooltip("Whether or not the phase choices can go back into previous phases via healing")]
    public bool canReversePhases;
    [Tooltip("The distance where the player will stop to fight the boss")]
    public float TriggerDiameter;
    public float TiggerDiameterYOffset;




    [Tooltip("Additional Offset to the Random Home Positions these are different from the main Home Position")]
    public float randomHomePositionYOffset;

    [Tooltip("width of the area the boss will move in (IN NODE COUNT FROM MASTER GRID)")]
    public int homeAreaWidth = 4;


    [Tooltip("Dialogs that can be used during the boss fight")]
    public DialogueTree introDialogue;
    public DialogueTree deathDialogue;
    public bool skipIntroFade;
   [Header("Effects")]
    public TinySprite.HighlightArgs onDeathHighlight;

    public BossState[] states;

    public BossPhase[] bossPhases;
}


/// <summary>
/// Clips, spawned item, offsets, collider and move speed for one helper.
/// </summary>
[System.Serializable]
public class BossHelperData {

    public const string WALK = "walk";
    public const string WALKEMPTY = "walkEmpty";
    public const string TOSS = "toss";
    /// <summary>
    /// Holds the same three names as the constants above, in the order walk, toss, walkEmpty.
    /// </summary>
    public static readonly string[] anims = new string[] {
        WALK,TOSS,WALKEMPTY
    };


    public TinyAnimationClip walkWithItem;
    public TinyAnimationClip walkEmpty;
    public TinyAnimationClip toss;

    public GenEffectType item;
  

    public Vector2 itemSpawnOffset;
    public Vector2 itemLandOffset;

    public Vector2 colliderOffset;
    [Header("Clicking on the helper / projectiles hitting the helper")]
    public float colliderRadius = 1f;
    [Tooltip("this is time per unit of distance;")]
    public float moveSpeed;



}

/// <summary>
/// Asset holding one BossHelperData for each of the three goblin helpers.
/// </summary>
[CreateAssetMenu(fileName = "BossHelperDefs", menuName = "DQ2/Defs/BossHelperDefs")]
public class BossHelperDefs : ScriptableObject {

    public BossHelperData grapeGoblin;
    public BossHelperData hamGoblin;
    public BossHelperData bombGoblin;
}


}
