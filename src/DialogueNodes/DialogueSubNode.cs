/*
 * Holds one weighted, conditional link from a node to a target node id.
 */
using System;
using UnityEngine;

namespace CALNEVEL {
	[Serializable]
	public class DialogueSubNode {
		public DialogChoice choiceId;
		[Hide]
		public int nodeId = -1;
		[Range(0,99)]
		public int priority; 
		[Range(1,100)]
		public int weight = 1;
		public DialogueCondition[] conditions;

		public DialogueSubNode(int id) {
			this.nodeId = id;
		}

		/// <summary>
		/// Returns true only when every condition passes and stops at the first failure. An empty
		/// array gives true.
		/// </summary>
		public bool EvaluateConditions() {
			bool meetCondition = true;
			for (int i = 0; i < conditions.Length; i++) {
				if (conditions[i].Evaluate ()) {
					continue;
				}
				else {
					meetCondition = false;
					break;
				};
			}
			return meetCondition;
		}
	}
}
