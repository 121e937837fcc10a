/*
 * Drives a monster's behaviour from an ordered list of state trees, each with enter conditions,
 * attribute bonuses, enter and exit actions and a list of decisions. Init binds the monster and
 * definition and runs a first Tick. Each later Tick either evaluates which tree should be active
 * or waits for the monster to finish an enter or exit action. Changing tree first ends the old
 * one, removing its bonuses and playing its exit action, and starts the new one only after that
 * action ends. While a tree stays active, MakeDecision keeps running the first decision whose
 * conditions pass, and a player noise event can force a jump straight to a noise-triggered tree.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    public class MonsterStateManager
    {
        public Monster curMonster;
        public MonsterStateDef curStateDef;
        public List<MonsterStateTree> curStateTrees;
        public List<MonsterStateTree> oneShotStateTrees = new List<MonsterStateTree>();
        public MonsterStateTree curStateTree;
        public MonsterDecisions curDecisions;

        public MonsterDecision curDecision;

        public StateManagerState state;

        public MonsterStateManager() { }

        public void Init(Monster monster, MonsterStateDef monsterStateDef)
        {
            // With no definition the monster is killed at once and nothing else is set up, so the
            // manager stays unbound.
            if (monsterStateDef == null)
            {
                monster.InstaKill();
                return;
            }
            state = StateManagerState.None;
            curMonster = monster;
            curStateDef = monsterStateDef;
            curStateTree = null;
            curDecision = null;
            curStateTrees = curStateDef.monsterStates;
            curMonster.DoingAction = false;
            // Removing before adding keeps a single death handler even when Init is called again
            // for the same monster.
            curMonster.OnDeath -= OnMonsterDeath;
            curMonster.OnDeath += OnMonsterDeath;
            oneShotStateTrees.Clear();
            // The state is None here, so this evaluates the trees. Because no tree is current yet,
            // the first passing tree is started at once.
            Tick(0, false);

            //Subscribe to event monitoring
            if (curMonster.targetPlayer != null)
            {
                // Unsubscribing first drops any handler left from an earlier Init. A handler is
                // then added for each tree whose enter condition is PlayerMadeNoise.
                curMonster.targetPlayer.OnNoiseMade -= PlayerMadeNoise;
                for (int i = 0; i < curStateTrees.Count; i++)
                {
                    var cur = curStateTrees[i];
                    if (cur.enterCondition.type == MonsterStateConditionType.PlayerMadeNoise)
                        curMonster.targetPlayer.OnNoiseMade += PlayerMadeNoise;
                }
            }
        }

        public void Tick(float dt, bool isAITick)
        {
            // if the last decision was finished, deselect the current decision - useful if a decision is set outside of the state machine eval
            if (isAITick && !curMonster.DoingAction)
                curDecision = null;

            // Handle transitions here
            switch (state)
            {
                case StateManagerState.None:
                    SetCurrentState(dt, isAITick);
                    break;
                // Evaluation resumes only once the monster reports no action in progress, which
                // gives the enter action time to play.
                case StateManagerState.StartTransition:
                    if (!curMonster.DoingAction)
                    {
                        state = StateManagerState.None;
                    }
                    break;
                // curStateTree already points at the new tree here. StartState therefore applies
                // the new tree's bonuses and enter action once the old tree's exit action has
                // finished.
                case StateManagerState.EndTransition:
                    if (!curMonster.DoingAction)
                    {
                        StartState(dt);
                    }
                    break;
            }
        }
        public void SetCurrentState(float dt, bool isAITick)
        {
            // When no tree passes, nothing changes and no decision is made this tick.
            var newState = EvaluateCurrentState();
            if (newState != null)
            {
                if (curStateTree != newState)
                {
                    // EndState must run while curStateTree is still the old tree, because it
                    // removes that tree's bonuses and plays its exit action.
                    if (curStateTree != null)
                    {
                        // A one-shot tree that has been left is skipped by EvaluateCurrentState
                        // until the next Init clears the list.
                        if (curStateTree.oneShotState)
                            oneShotStateTrees.Add(curStateTree);
                        EndState(dt);
                    }
                    var firstTimeTransition = curStateTree == null;
                    curStateTree = newState;
                    curDecisions = curStateTree.monsterDecisions;
                    // Only the very first tree starts at once. Later trees wait in EndTransition
                    // and are started by Tick.
                    if (firstTimeTransition)
                        StartState(dt);
                }
                else if (state == StateManagerState.None)
                {
                    MakeDecision(dt, isAITick);
                }
            }
        }

        private void StartState(float dt)
        {
            state = StateManagerState.StartTransition;
            SetAttribBonuses(curMonster.attributes.AddRawBonus, curMonster.attributes.AddFinalBonus);
            if (curStateTree.enterStateAction != MonsterActionType.None)
                curMonster.DoAction(curStateTree.enterStateAction, dt, false);
        }

        private void EndState(float dt)
        {
            curDecision = null;
            state = StateManagerState.EndTransition;
            SetAttribBonuses(curMonster.attributes.RemoveRawBonus, curMonster.attributes.RemoveFinalBonus);
            if (curStateTree.exitStateAction != MonsterActionType.None)
                curMonster.DoAction(curStateTree.exitStateAction, dt, false);
        }

        /// <summary>
        /// Here is where the main intelligence of the monster comes in play
        /// what should it do
        /// react to what situation
        /// </summary>
        public MonsterStateTree EvaluateCurrentState()
        {
            // Trees are checked in list order, and the first whose enter condition and additional
            // conditions all pass wins. Earlier trees therefore take priority: if trees A and B
            // both pass, A is returned.
            MonsterStateTree newState = null;
            for (int i = 0; i < curStateTrees.Count; i++)
            {
                var cur = curStateTrees[i];
                if (oneShotStateTrees.Contains(cur))
                    continue;
                if (ConditionPass(cur.enterCondition) && ConditionsPass(cur.additionalEnterConditions))
                {
                    newState = cur;
                    break;
                }
            }
            return newState;
        }

        /// <summary>
        /// The add or remove methods are passed in, so the same bonus arrays of curStateTree are
        /// applied on start and undone on end or death. Null arrays are skipped.
        /// </summary>
        public void SetAttribBonuses(System.Action<RawAttributeBonus> rawAttribFunc, System.Action<FinalAttributeBonus> finalAttribFunc)
        {
            if (curStateTree == null)
                return;
            if (curStateTree.rawAttribBonuses != null)
                for (int i = 0; i < curStateTree.rawAttribBonuses.Length; i++)
                    rawAttribFunc.Invoke(curStateTree.rawAttribBonuses[i]);
            if (curStateTree.finalAttribBonuses != null)
                for (int i = 0; i < curStateTree.finalAttribBonuses.Length; i++)
                    finalAttribFunc.Invoke(curStateTree.finalAttribBonuses[i]);
        }

        private void MakeDecision(float dt, bool isAITick)
        {
            // A chosen decision is kept until Tick clears it (monster idle on an AI tick) or
            // EndState does. Until then its action is repeated on every call.
            if (curDecision == null)
            {
                for (int i = 0; i < curDecisions.monsterDecisions.Count; i++)
                {
                    var cur = curDecisions.monsterDecisions[i];
                    // The first decision in list order that has no conditions, or whose conditions
                    // all pass, is chosen.
                    if (cur.conditions.Count == 0 || ConditionsPass(cur.conditions))
                    {
                        curDecision = cur;
                        break;
                    }
                }
            }
            if (curDecision != null)
                curMonster.DoAction(curDecision.action, dt, isAITick);
        }

        public bool ConditionsPass(List<MonsterCondition> conditions)
        {
            // Starts true, so an empty list passes, and checking stops at the first failing
            // condition.
            var conditionsMet = true;
            for (int i = 0; i < conditions.Count; i++)
            {
                var condition = conditions[i];
                conditionsMet = ConditionPass(condition);
                if (!conditionsMet)
                    break;
            }
            return conditionsMet;
        }

        public bool ConditionPass(MonsterCondition condition)
        {
            // Types that do not set this, such as PlayerVisible or PlayerMadeNoise, leave it
            // false.
            var conditionMet = false;
            switch (condition.type)
            {
                case MonsterStateConditionType.None:
                    conditionMet = true;
                    break;
                case MonsterStateConditionType.AttackReady:
                    conditionMet = !curMonster.DoingAction;
                    break;
                case MonsterStateConditionType.CanUseAbility:
                    conditionMet = curMonster.CanUseAbility();
                    break;
                case MonsterStateConditionType.CanRangeAttack:
                    conditionMet = curMonster.CanUseRangedAttack();
                    break;
                case MonsterStateConditionType.MonsterHealthPerc:
                    // Ratios become truncated whole percentages before CompareValue checks them
                    // against requiredValue; a ratio of 0.456 gives 45.
                    conditionMet = CompareValue(condition, (int)(curMonster.CurrentHPRatio * 100));
                    break;
                case MonsterStateConditionType.MonsterAp:
                    conditionMet = CompareValue(condition, (int)curMonster.CurAP);
                    break;
                case MonsterStateConditionType.MonsterApPerc:
                    conditionMet = CompareValue(condition, (int)(curMonster.CurrentAPRatio * 100));
                    break;
                case MonsterStateConditionType.PlayerAlive:
                    conditionMet = curMonster.targetPlayer.IsAlive();
                    break;
                case MonsterStateConditionType.InMeleeRange:
                    var dist = Vector2.Distance(curMonster.transform.position, curMonster.targetPlayer.transform.position);
                    // Melee range means within 0.2 units and not below the player on the y axis.
                    conditionMet = dist <= 0.2f && curMonster.transform.position.y >= curMonster.targetPlayer.transform.position.y;
                    break;
                case MonsterStateConditionType.PlayerDistance:
                    var distFromPlayer = Vector2.Distance(curMonster.targetPlayer.transform.position.Vec2(), curMonster.Position);
                    // The distance is truncated, so 3.9 units counts as 3.
                    conditionMet = CompareValue(condition, (int)distFromPlayer);
                    break;
                case MonsterStateConditionType.PlayerHealthPerc:
                    conditionMet = CompareValue(condition, (int)(curMonster.targetPlayer.GetHPRatio() * 100));
                    break;
                case MonsterStateConditionType.PlayerVisible:
                    break;
                case MonsterStateConditionType.RandomChance:
                    // The integer Random.Range excludes its maximum and gives 0 to 99. With
                    // LessThan and a requiredValue of 30, this passes about 30% of the time.
                    conditionMet = CompareValue(condition, Random.Range(0, 100));
                    break;
            }
            return conditionMet;
        }

        private bool CompareValue(MonsterCondition condition, int currentValue)
        {
            switch (condition.comparer)
            {
                case MonsterStateConditionComparison.Equalto:
                    return currentValue == condition.requiredValue;
                case MonsterStateConditionComparison.GreaterThan:
                    return currentValue > condition.requiredValue;
                case MonsterStateConditionComparison.GreaterThanOrEqualTo:
                    return currentValue >= condition.requiredValue;
                case MonsterStateConditionComparison.LessThan:
                    return currentValue < condition.requiredValue;
                case MonsterStateConditionComparison.LessThanOrEqualTo:
                    return currentValue <= condition.requiredValue;
            }
            return false;
        }

        private void OnMonsterDeath(Monster monster)
        {
            // Removes the active tree's bonuses so they are not left on the monster after death.
            SetAttribBonuses(curMonster.attributes.RemoveRawBonus, curMonster.attributes.RemoveFinalBonus);
        }

        /****** event callbacks ******/
        public void PlayerMadeNoise()
        {
            // Jumps straight to the first noise-triggered tree, skipping its additional conditions
            // and the usual wait in EndTransition. It unsubscribes, so only the first noise is
            // handled. StartState follows EndState directly, so the state ends as StartTransition.
            for (int i = 0; i < curStateTrees.Count; i++)
            {
                var cur = curStateTrees[i];
                if (cur.enterCondition.type == MonsterStateConditionType.PlayerMadeNoise)
                {
                    curMonster.targetPlayer.OnNoiseMade -= PlayerMadeNoise;
                    if (curStateTree != null)
                        EndState(Game.dt);
                    curStateTree = cur;
                    StartState(Game.dt);
                    break;
                }
            }
            
        }

    }

    public enum AIStateMachineType
    {
        None,
        PlayerApproach,
        PlayerParticipant,
        Platform
    }

    public enum AIStateEvalStatus
    {
        None,
        StateFailed,
        ConditionsNotMet,
        StateChanged
    }

    /// <summary>
    /// None means trees are evaluated each tick. StartTransition waits for the enter action before
    /// evaluating again, and EndTransition waits for the exit action before starting the next tree.
    /// </summary>
    public enum StateManagerState
    {
        None,
        StartTransition,
        EndTransition
    }
}
