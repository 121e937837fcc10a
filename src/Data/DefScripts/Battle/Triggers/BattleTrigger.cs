/*
 * Serializable definitions for battle triggers: a starting event with its conditions, an ending
 * event with its conditions, and a list of actions. Conditions can nest through Container entries.
 * The ConditionalDefField attributes tie each condition field to the value of another field on the
 * same object.
 */
using System;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class BattleTriggerDef
    {
        public TriggerType initiatedOn;
        
        /// <summary>
        /// Tied to initiatedOn differing from None, matching concludeConditions below.
        /// </summary>
        [ConditionalDefField(variableToCheck = "initiatedOn", watchValue = "None", underCondition = ConditionComparison.NotEqualTo)]
        public BattleTriggerConditionDef[] initiateConditions;
            
        public TriggerType concludedOn;
        [ConditionalDefField(variableToCheck = "concludedOn", watchValue = "None", underCondition = ConditionComparison.NotEqualTo)]
        public BattleTriggerConditionDef[] concludeConditions;

        public TriggerActionDef[] actions;
    }

    [Serializable]
    public class BattleTriggerConditionDef
    {
        
        public ConditionAppending appending;
        
        public TriggerActionConditionType conditionType;
        
        /// <summary>
        /// Each nested entry is again a BattleTriggerConditionDef, so conditions can form a tree of
        /// any depth.
        /// </summary>
        [ConditionalDefField(variableToCheck = "conditionType", watchValue = "Container", underCondition = ConditionComparison.Equalto)]
        public BattleTriggerConditionDef[] appendedConditions;

        [ConditionalDefField(variableToCheck = "conditionType", watchValue = "Source", underCondition = ConditionComparison.Equalto)]
        public bool isSelf;

        /// <summary>
        /// The two attributes together tie number to conditionType being neither Source nor
        /// Container.
        /// </summary>
        [ConditionalDefField(variableToCheck = "conditionType", watchValue = "Source", underCondition = ConditionComparison.NotEqualTo)]
        [ConditionalDefField(variableToCheck = "conditionType", watchValue = "Container", underCondition = ConditionComparison.NotEqualTo)]
        
        public int number;

        [ConditionalDefField(variableToCheck = "conditionType", watchValue = "LimitedTimeInterval", underCondition = ConditionComparison.Equalto)]
        public bool timeStartsReady;

        [ConditionalDefField(variableToCheck = "conditionType", watchValue = "LimitedTimeInterval", underCondition = ConditionComparison.NotEqualTo)]
        [ConditionalDefField(variableToCheck = "conditionType", watchValue = "Source", underCondition = ConditionComparison.NotEqualTo)]
        public ConditionComparison comparisonType;
    }
}
