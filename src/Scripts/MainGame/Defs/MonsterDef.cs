using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "MonsterDef", menuName = "DQ2/Defs/MonsterDef")]
    public class MonsterDef : ScriptableObject
    {
        public int id;
        public int sortOrder;
        public bool hideInBeastiary;

        [Header("Type")]
        public MonsterTier tier;
        public MonsterRarity rarity;
        public MonsterType type;
        public MonsterSubType subtype;
        public MonsterAIType aiType;
        public MonsterStateDef monsterStateDef;
        public BossDef bossDef;
        public BossDef alternateBossDef;
        public MusicType bossMusic = MusicType.NONE;

        [Header("Stats")]
        public float hp;
        public float hpGrowth;
        public float ap;
        public float apGrowth;
        public float apRegenRate;
        public float damage;
        public float damageGrowth;
        public DamageType damageType = DamageType.Physical;
        public float defenseBase;
        public float defenseGrowth;
        public float magicDefenseBase;
        public float magicDefenseGrowth;
        public float dodgeChance;
        public float knockbackMultiplier = 1f;
        public bool immortal;
        public MonsterDamageModifier[] damageModifiers = new MonsterDamageModifier[0];

        [Header("Movement")]
        public bool isFlying;
        public float moveSpeed;
        public float moveSpeedRandOffset;
        public float moveSpeedOnDmgBonus;
        public float catchUpSpeedBonus;
        public float catchUpSpeedTimeSeconds = 1f;
        public Vector2 wanderBox;
        public Vector2 wanderBoxOffset;
        public float wanderMinTime;
        public float wanderMaxTime;

        [Header("Engagement")]
        public bool useEngagementZone;
        public float engageZoneYOffset;
        public float engageZoneSlowdown;
        public float innocentTriggerRadius;
        public float playerSlowdownAmount;
        public float slowdownRadius;
        public float slowdownTickAmount;

        [Header("Attacks")]
        public float meleeAttackDist;
        public float meleeAttackRate;
        public StatusEffectType meleeAttack1StatusEffect = StatusEffectType.None;
        public float statusEffect1Chance;
        public float statusEffect1LevelMod = 1f;
        public StatusEffectType meleeAttack2StatusEffect = StatusEffectType.None;
        public float statusEffect2Chance;
        public float statusEffect2LevelMod = 1f;
        public MonsterSpecialData specialData;
        public MonsterSummon summonCycle = MonsterSummon.None;
        public float summonCooldown;
        public MonsterBuddyData monsterBuddy;

        [Header("Loot")]
        public int dropletRolls = 1;
        public List<QuestStepSpawnables> questItemDrops = new List<QuestStepSpawnables>();

        [Header("Visual")]
        [ResPath]
        public string animsPath;
        public Sprite paletteSprite;
        public int paletteVariation;
        public MonsterOffsets offsets;
        public ParticleTrail trailData;
        public SoundFXType idleLoopSound = SoundFXType.None;
        public List<int> screenSplatterVariants = new List<int>();
        public int splatCountMin;
        public int splatCountMax;
        public float splatRadius;

        [System.NonSerialized]
        private MonsterAnimations _anims;

        public string Name { get { return LocalizationManager.GetText("monster_name_" + id); } }
        public string SubTitle { get { return LocalizationManager.GetText("monster_subtitle_" + id); } }
        public string Description { get { return LocalizationManager.GetText("monster_desc_" + id); } }
        public string FoundIn { get { return LocalizationManager.GetText("monster_found_in_" + id); } }
        public string IconLarge { get { return "monster_icon_large_" + id; } }

        public int DropletRolls { get { return dropletRolls; } }

        // monsters with a trigger radius stay harmless until the player comes close
        public bool InnocentUntilAwaken { get { return innocentTriggerRadius > 0f; } }

        public MonsterAnimations GetAnims()
        {
            if (_anims == null)
            {
                _anims = Game.LoadRes<MonsterAnimations>(animsPath);
            }
            return _anims;
        }

        public float GetDamageModifier(DamageType damageType)
        {
            float modifier = 0f;
            for (int i = 0; i < damageModifiers.Length; i++)
            {
                if (damageModifiers[i].damageType == damageType)
                {
                    modifier += damageModifiers[i].amount;
                }
            }
            return modifier;
        }
    }
}
