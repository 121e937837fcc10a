using PRIDALIN;
using PRIDALIN.DQ2;
using UnityEngine;

namespace CALNEVEL
{
	// a monster's animation clips by key (idle, walk, meleeattack, rangeattack, block, death, ...) and what its attacks and death do
	[CreateAssetMenu(fileName = "MonsterAnimations", menuName = "DQ2/Defs/MonsterAnimations")]
	public class MonsterAnimations : ScriptableObject
	{
		[Header("Clips")]
		public string[] clipKeys;
		public TinyAnimationClip[] clips;
		public TinyAnimationClip appear;
		public TinyAnimationClip meleeattack2;

		[Header("Block")]
		public bool hasBlock;
		public MonsterShieldStats blockStats;

		[Header("Ranged and abilities")]
		public MonsterRangeAttackData rangedData;
		public bool hasAbility;
		public int abilityCount;
		public string[] abilityChoices;
		public int[] abilityWeights;
		public MonsterAbilityData ability_0;
		public MonsterAbilityData ability_1;

		[Header("Death")]
		public bool hasDeath;
		public float deathClipWeight;
		public bool hasDeathFallback;
		public Sprite deathPalette;
		public int deathPalletteVariation;
		public Sprite fallbackDeathPalette;
		public int fallbackDeathPalletteVariation;

		public void SetMonsterAnimationClips(TinyAnimator animator)
		{
			if (clipKeys != null && clips != null)
			{
				animator.AddClipsIfNotNull(clipKeys, clips);
			}
			if (appear != null)
			{
				animator.AddClip("appear", appear);
			}
			if (meleeattack2 != null)
			{
				animator.AddClip("meleeattack2", meleeattack2);
			}
		}
	}
}
