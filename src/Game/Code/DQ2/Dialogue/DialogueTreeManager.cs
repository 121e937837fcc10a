using System;
using System.Collections;
using System.Collections.Generic;

namespace CALNEVEL
{
	// Plays a dialogue tree in the dialog popup: starting from a top node, each node's line is shown, and the player's
	// choice (or the tap that ends a line without choices) leads on to one of the node's sub nodes whose conditions
	// hold, the ones of highest priority first, picked by weight. The tree ends at a node with nowhere to go.
	public static class DialogueTreeManager
	{
		public static bool dialogueActive;

		static DialogueTree _tree;
		static Action _onEnd;

		public static void BeginNewDialogueTree(DialogueTree tree, Action onEnd = null)
		{
			_tree = tree;
			_onEnd = onEnd;
			dialogueActive = true;
			DialogueNode first = null;
			if (tree != null)
			{
				tree.Init();
				first = PickNode(tree.topNodes, DialogChoice.NoChoice, true);
			}
			if (first == null)
			{
				EndTree();
				return;
			}
			ShowNode(first);
		}

		public static IEnumerator BeginNewDialogueTreeCR(DialogueTree tree)
		{
			BeginNewDialogueTree(tree);
			while (dialogueActive)
			{
				yield return null;
			}
		}

		static void ShowNode(DialogueNode node)
		{
			List<DialogChoice> choiceIds = new List<DialogChoice>();
			for (int i = 0; i < node.subNodes.Count; i++)
			{
				DialogChoice choice = node.subNodes[i].choiceId;
				if (choice != DialogChoice.NoChoice && !choiceIds.Contains(choice))
				{
					choiceIds.Add(choice);
				}
			}
			choiceIds.Sort();
			List<DialogueChoice> choices = new List<DialogueChoice>();
			for (int i = 0; i < choiceIds.Count; i++)
			{
				choices.Add(new DialogueChoice { localizationToken = ChoiceToken(node, choiceIds[i]), buttonColor = ChoiceColor(node, choiceIds[i]) });
			}

			if (node.dialogFlag >= 0)
			{
				QuestManager.AddQuestProgress(TaskType.TalkToNPC, node.dialogFlag, 1);
			}
			if (node.turnInDefId >= 0)
			{
				QuestManager.TurnInQuestItems(node.turnInDefId);
			}
			if (node.actId >= 0 && CutSceneManager.cutSceneActiveOrSuspended)
			{
				CutSceneManager.GotoAct(node.actId);
			}

			DialogueData data = new DialogueData
			{
				speaker = node.speaker,
				mood = node.mood,
				preLocalizedText = LocalizationManager.GetText(node.token),
				startDelay = node.startDelay,
				dialogFlag = node.dialogFlag,
				itemTurnInFlag = node.turnInDefId,
				oneShot = node.subNodes.Count == 0,
				choices = choices,
				choiceCallback = picked => NodeEnded(node, choiceIds.Count > 0 ? choiceIds[Math.Max(0, Math.Min(picked, choiceIds.Count - 1))] : DialogChoice.NoChoice)
			};
			if (PopupDialog.Instance == null || !PopupDialog.Instance.PopupDialog_T.gameObject.activeSelf)
			{
				UI.ShowDialogPopup(data);
			}
			else
			{
				PopupDialog.Instance.ShowDialogue(data);
			}
		}

		static void NodeEnded(DialogueNode node, DialogChoice picked)
		{
			DialogueNode next = PickNode(node.subNodes, picked, false);
			if (next != null)
			{
				ShowNode(next);
				return;
			}
			if (node.subNodes.Count > 0 && PopupDialog.Instance != null)
			{
				PopupDialog.Instance.Close();
			}
			EndTree();
		}

		static void EndTree()
		{
			dialogueActive = false;
			_tree = null;
			Action onEnd = _onEnd;
			_onEnd = null;
			if (onEnd != null)
			{
				onEnd();
			}
		}

		// among the sub nodes for the choice whose conditions hold, one of the highest priority, picked by weight
		static DialogueNode PickNode(List<DialogueSubNode> subNodes, DialogChoice choice, bool anyChoice)
		{
			List<DialogueSubNode> candidates = new List<DialogueSubNode>();
			int bestPriority = int.MinValue;
			for (int i = 0; i < subNodes.Count; i++)
			{
				DialogueSubNode sub = subNodes[i];
				DialogueNode node = _tree.GetNodeById(sub.nodeId);
				if (node == null || node.disabled || (!anyChoice && sub.choiceId != choice))
				{
					continue;
				}
				if (sub.conditions != null && !sub.EvaluateConditions())
				{
					continue;
				}
				if (sub.priority > bestPriority)
				{
					bestPriority = sub.priority;
					candidates.Clear();
				}
				if (sub.priority == bestPriority)
				{
					candidates.Add(sub);
				}
			}
			if (candidates.Count == 0)
			{
				return null;
			}
			int[] weights = new int[candidates.Count];
			for (int i = 0; i < weights.Length; i++)
			{
				weights[i] = candidates[i].weight;
			}
			return _tree.GetNodeById(candidates[Utils.Array.Weights(weights)].nodeId);
		}

		static string ChoiceToken(DialogueNode node, DialogChoice choice)
		{
			switch (choice)
			{
				case DialogChoice.Two:
					return node.choiceToken2;
				case DialogChoice.Three:
					return node.choiceToken3;
				default:
					return node.choiceToken1;
			}
		}

		static ChoiceButtonColor ChoiceColor(DialogueNode node, DialogChoice choice)
		{
			switch (choice)
			{
				case DialogChoice.Two:
					return node.choiceColor2;
				case DialogChoice.Three:
					return node.choiceColor3;
				default:
					return node.choiceColor1;
			}
		}
	}
}
