using UnityEngine;

namespace CALNEVEL {
	#region Enums Consts Statics Delegates
		// Depicts what bar design to use on the panel. Eg. Green, Blue, Yellow, etc.
		public enum UpgradeBarType {
			Green, Blue, Orange, Yellow
		}


		// Signifies whether the upgrade is for a tool or an ability.
		public enum UpgradeType {
			/// <summary>
			/// Tool is 0, so an unset UpgradeType reads as Tool.
			/// </summary>
			Tool, Ability
		}


		// Determines whether we are showing the inventory for items, abilities, or weapons.
		public enum UsageType {
			Items, Abilities, Weapons
		}
	#endregion
}
