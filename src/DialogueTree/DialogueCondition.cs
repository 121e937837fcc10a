/*
 * Tests one condition on the player or game state. It reads the player's tools, key items, kills,
 * class and level, quest progress, visited nodes and seen dialogue. Evaluate dispatches on the
 * condition type to one check method. Checks that give yes or no read defId and are inverted when
 * comparison is NotEqualTo. Count checks pass the actual value, the configured number and the
 * comparison to ConditionalEvaluator.OperatorEvaluate.
 */
using System;
using UnityEngine;

namespace CALNEVEL {
	[Serializable]
	public class DialogueCondition {

		/// <summary>
		/// Its meaning depends on the condition type: a tool, item, monster, class, quest or node
		/// id, or a node id within the selected tree.
		/// </summary>
		public int defId;
		[ConditionalDefField(variableToCheck = "condition", watchValue = "MonsterKills", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
		[ConditionalDefField(variableToCheck = "condition", watchValue = "KilledByMonster", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
		[ConditionalDefField(variableToCheck = "condition", watchValue = "PlayerLevel", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
		[ConditionalDefField(variableToCheck = "condition", watchValue = "QuestStep", underCondition = ConditionComparison.Equalto, appendedBy = ConditionAppending.OR)]
		public int number;
		public DialogConditionType condition;
		public ConditionComparison comparison;
		[ConditionalDefField(variableToCheck = "condition", watchValue = "DialogueSeen", underCondition = ConditionComparison.Equalto)]
		public DialogueTreeId tree;
		
		/// <summary>
		/// Any condition type without a case here evaluates to false.
		/// </summary>
		public bool Evaluate() {
			switch (condition) {
			case DialogConditionType.HasTool:
				return HasTool();
			case DialogConditionType.HasTurnInItems:
				return HasTurnInItems ();
			case DialogConditionType.KeyItem: 
				return HasKeyItem();
			case DialogConditionType.MonsterKills:
				return HasMonsterKills();
			case DialogConditionType.KilledByMonster: 
				return MonsterHasKilledPlayer ();
			case DialogConditionType.PlayerClass:
				return IsPlayerClass();
			case DialogConditionType.PlayerLevel:
				return PlayerLevel();
			case DialogConditionType.QuestComplete:
				return QuestComplete();
			case DialogConditionType.QuestStep:
				return QuestStep();
			case DialogConditionType.TraveledToNode:
				return TraveledToNode ();
			case DialogConditionType.DialogueSeen:
				return DialogueSeen ();
            default:
                    return false;
			}
		}

		/// <summary>
		/// Only NotEqualTo changes the result. Every other comparison value counts as "has".
		/// </summary>
		public bool HasTool() {
			bool hasTool = false;
			hasTool = !(PlayerManager.GetToolInst (defId) == null);
			if (comparison == ConditionComparison.NotEqualTo) {
				hasTool = !hasTool;
			}
			return hasTool;
		}

		public bool HasTurnInItems() {
			bool hasItems = false;
			hasItems = QuestManager.HasTurnInItems(defId);
			if (comparison == ConditionComparison.NotEqualTo) {
				hasItems = !hasItems;
			}
			return hasItems;
		}

		public bool HasKeyItem() {
			bool hasKeyItem = false;
			hasKeyItem = !(PlayerManager.keyItems.GetInst(defId) == null);
			if (comparison == ConditionComparison.NotEqualTo) {
				hasKeyItem = !hasKeyItem;
			}
			return hasKeyItem;
		}

		/// <summary>
		/// The long kill count is cast to int before comparing. For example, 12 kills with number
		/// 10 and a greater-than style comparison passes.
		/// </summary>
		public bool HasMonsterKills() {
			long killCount = PlayerManager.monsterMastery.GetKillCount(defId);
			bool evalResult = ConditionalEvaluator.OperatorEvaluate((int)killCount, number, comparison);
			return evalResult;
		}

		public bool MonsterHasKilledPlayer() {
            long killCount = PlayerManager.monsterMastery.GetKilledByCount(defId);
			bool evalResult = ConditionalEvaluator.OperatorEvaluate((int)killCount, number, comparison);
			return evalResult;
		}

		/// <summary>
		/// Compares the current class's id to defId. With NotEqualTo, any other class passes.
		/// </summary>
		public bool IsPlayerClass() {
			bool evalResult = false;
			evalResult = ((int)PlayerManager.CurrentClassInst.classDefId) == defId;
			if (comparison == ConditionComparison.NotEqualTo) {
				evalResult = !evalResult;
			}
			return evalResult;
		}

		/// <summary>
		/// A negative defId selects the current class. Otherwise defId is read as a CharacterClass,
		/// and a class the player lacks leaves the level at 0.
		/// </summary>
		public bool PlayerLevel() {
			bool evalResult = false;
			int playerLevel = default(int);
			if (defId < 0) {
				playerLevel = PlayerManager.CurrentClassInst.level;
			}
			else {
				CharacterClassInst cInst = PlayerManager.GetClassInstance((CharacterClass)defId);
				if (cInst != null) {
					playerLevel = cInst.level;
				}
			}
			// A level of 0 fails regardless of the comparison, so NotEqualTo cannot pass for a
			// missing class.
			if (playerLevel > 0) {
				evalResult = ConditionalEvaluator.OperatorEvaluate(playerLevel, number, comparison);
			}
			return evalResult;
		}

		/// <summary>
		/// A quest with no instance counts as not complete, so NotEqualTo returns true for it.
		/// </summary>
		public bool QuestComplete() {
			bool evalResult = false;
			QuestInstance questInst = QuestManager.GetQuestInstanceById(defId);
			if (questInst != null) {
				evalResult = questInst.completeCount > 0;
			}
			if (comparison == ConditionComparison.NotEqualTo) {
				evalResult = !evalResult;
			}
			return evalResult;
		}

		/// <summary>
		/// A missing quest or a negative step index gives false before any comparison is made.
		/// </summary>
		public bool QuestStep() {
			bool evalResult = false;
			QuestInstance questInst = QuestManager.GetQuestInstanceById(defId);
			if (questInst != null) {
				int questStep = questInst.StepIndex ();
				if (questStep >= 0) {
					evalResult = ConditionalEvaluator.OperatorEvaluate (questStep, number, comparison);
				}
			}
			return evalResult;
		}

		public bool TraveledToNode() {
			bool evalResult = false;
			// defId is widened to long to match the stored node event ids.
			evalResult = Game.localDataInstance.seenNodeEventIds.Contains((long)defId);
			if (comparison == ConditionComparison.NotEqualTo) {
				evalResult = !evalResult;
			}
			return evalResult;
		}

		public bool DialogueSeen() {
			bool evalResult = false;
			// Uses both the tree field and defId. tree is only shown in the editor for
			// DialogueSeen conditions.
			evalResult = Game.localDataInstance.HasDialogueBeenSeen (tree, defId);
			if (comparison == ConditionComparison.NotEqualTo) {
				evalResult = !evalResult;
			}
			return evalResult;
		}
	}
}
