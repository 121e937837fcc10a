/*
 * Holds the editable data for one dialogue line: speaker, mood, text token, three choice labels
 * with button colours, and links onward to other nodes. Links are DialogueSubNode entries that
 * store only a target node id; a DialogueTree resolves those ids back to nodes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL {
	[Serializable]
	public class DialogueNode {
	
		[ReadonlyAttribute]
		public int id;
		public Character speaker;
		public DialogMood mood;
		public string token;
		public float startDelay;
		public string niceName = string.Empty;
		public string choiceToken1 = "Choice Token One Here";
		public ChoiceButtonColor choiceColor1 = ChoiceButtonColor.Green;
		public string choiceToken2 = "Choice Token Two Here";
		public ChoiceButtonColor choiceColor2 = ChoiceButtonColor.Green;
		public string choiceToken3 = "Choice Token Three Here";
		public ChoiceButtonColor choiceColor3 = ChoiceButtonColor.Green;
		[Hide]
		public List<DialogueSubNode> subNodes = new List<DialogueSubNode>();

		/// <summary>
		/// These three ids start at -1 rather than 0, so a node built in code begins with all three
		/// unset.
		/// </summary>
		public int dialogFlag = -1;
		public int actId = -1;
		public int turnInDefId = -1;
		public bool disabled;
		/// <summary>
		/// Neither flag is saved by Unity serialization, so both reset on reload.
		/// </summary>
		[NonSerialized]
		public bool deleted;
		[NonSerialized]
		public bool expand = false;

		/// <summary>
		/// The display name is built once, here. Changing id or token later leaves niceName
		/// unchanged.
		/// </summary>
		public DialogueNode(int nId, string tkn) {
			id = nId;
			token = tkn;
			niceName = "Node: " + id + " - " + token;
			subNodes = new List<DialogueSubNode> ();
		}

		/// <summary>
		/// Returns localized text rather than the raw token. Any DialogChoice other than One, Two
		/// or Three gives an empty string.
		/// </summary>
		public string GetChoiceTokenForIndex(DialogChoice choice) {
			switch (choice) {
			case DialogChoice.One:
				return LocalizationManager.GetText (choiceToken1);
			case DialogChoice.Two:
				return LocalizationManager.GetText (choiceToken2);
			case DialogChoice.Three:
				return LocalizationManager.GetText (choiceToken3);
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// The new link gets the sub-node defaults: priority 0, weight 1, no conditions.
		/// </summary>
		public void AddNodeReference(DialogueNode node) {
			subNodes.Add(new DialogueSubNode(node.id));
		}

		/// <summary>
		/// For id 4, priority 2 and weight 10 the text begins "4-[2 ,10]-", then the speaker, mood
		/// and localized line. An empty token leaves the text ending in ": ".
		/// </summary>
		public string NodeIdentifier(int priority, int weight) {
			string str = id.ToString() + "-[" + priority.ToString() + " ," + weight.ToString() + "]-";

			str += speaker.ToString() + ", " + mood.ToString() + ": ";
			if (token.IsNullOrEmpty() == false) {
				str += LocalizationManager.GetText (token);
			}

			return str;
		}
	}
}
