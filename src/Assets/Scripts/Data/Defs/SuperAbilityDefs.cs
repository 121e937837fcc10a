/*
 * Holds designer-tuned values for the Adventurer, Warrior, Rogue and Mage super abilities, plus
 * settings shared by all of them. It is a ScriptableObject asset created from the editor menu. It
 * has only serialized fields and no logic, so other code reads these values straight from the
 * asset.
 */
using UnityEngine;

namespace CALNEVEL
{
	[CreateAssetMenu( fileName="SuperAbilityDefs", menuName="DQ2/Defs/SuperAbilityDefs" )]
	public class SuperAbilityDefs : ScriptableObject
	{
		[Header( "Adventurer" )]
		public SuperAbilityData adventureSuperData;
		
		[Header( "Warrior" )]
		public SuperAbilityData warriorSuperData;
		public float warriorAttackDamageBase;
		public float warriorAttackDamageGrowth;
		public float warriorAttackAnimationTime;
		public DamageData warriorAttackDamageData;
		public float warriorDefenseBaseBonus;
		public float warriorDefenseGrowthBonus;
		public float warriorSmashDamageBase;
		public float warriorSmashDamageGrowth;
		public DamageData warriorSmashDamageData;
		
		[Header( "Rogue" )]
		public SuperAbilityData rogueSuperData;
		public float rogueAgilityBaseIncrease;
		public float rogueAgilityGrowthIncrease;
		public float rogueSuperFinishedCameraShakeDelay;
		
		[Header( "Mage" )]
		public SuperAbilityData mageSuperData;
		public float rotationSpeed;
		public float expandingCircleSpeed;
		public float minCircleRadius;
		public Vector2 circlePositionOffset;
		
		[Header( "Global" )]
		public float maxCharge = 300;
		[Tooltip("Bonus charge that is added on top of the max based on the players level")]
		public float bonusChargePerLvl = 1;
		[Tooltip("charges per second")]
		public float chargeRate = 0.1f;
		[Tooltip("depletes this many charges per second")]
		public float depleteRate = 60;
		/// <summary>
		/// The mage AP gain values follow the Global header, so the Inspector shows them under
		/// Global rather than under Mage.
		/// </summary>
		public float mageApGainBase = 100;
		public float mageApGainGrowth = 2;
	}
}
