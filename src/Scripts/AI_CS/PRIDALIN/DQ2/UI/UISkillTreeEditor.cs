using UnityEngine;

namespace CALNEVEL {
	#region Enums Consts Statics Delegates
		// Enumeration of the two user interface modes in the Skill Tree Editor screen:
		// - PlayMode is the normal part of the game where the player navigates their skill tree to complete their skilling.
		// - Edit is the designer mode here for customizing, organizing, editing, and saving the tree.
		public enum UISkillTreeEditorMode {
			// Mode the user navigates the tree and can see skill costs and details.
			PlayMode,

			// Mode used to visualize the tree objects in edit mode.
			Edit,
		}


		// What kind of thing an unlock grants.
		public enum UnlockType {
			/// <summary>
			/// Values are implicit, so Skill is 0 and the default. Reordering changes any stored
			/// numbers.
			/// </summary>
			Skill, AbilityBookItem, SkillTree
		}
	#endregion
}
