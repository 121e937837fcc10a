/*
 * Serializable bundle of everything a destroyed or used object can produce at a position: weighted
 * loot drops, battle and general effects, status effects on the player, and delayed monster
 * spawns. It also covers a server-checked specific drop, an instantly added item, dust, pebbles,
 * screen shake and a sound. Spawn works through these in a fixed order and reads game-wide state
 * such as the player, the current rewards list and the defs. CloneIt makes an independent copy:
 * each list and array is rebuilt with copied elements, so a tweaked instance does not change the
 * shared asset data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;
using CALNEVEL.Utils;
namespace CALNEVEL
{
    [Serializable]
    public class Spawnables : ICloneable
    {
        /// <summary>
        /// This offset applies to the loot drop, the specific-item check, dust clouds and pebbles.
        /// Effects and monsters use their own offsets instead.
        /// </summary>
        public Vector2 spawnOffset;

        [Header("Droplets")]
        public LootItemChance [] lootItems = new LootItemChance[]{};

        [Header("Battle Effects")]
        public List<SpawnableBattleEffect> battleEffects = new List<SpawnableBattleEffect>();
        [Header("GenEffects")]
        public List<SpawnableGenEffect> genEffects = new List<SpawnableGenEffect>();
        [Header("StatusEffects")]
        public List<SpawnableStatusEffect> statusEffects = new List<SpawnableStatusEffect>();
        [Header("Monsters")]
        public bool disableMonsterRewards;
        public bool flashMonsterOnAppear;
        public int monsterLevelOffset;
        public List<MonsterSpawnParams> monsterSpawnIDs = new List<MonsterSpawnParams>();

        public int monsterMinLevel = 1;
        public int monsterMaxLevel = 5;
        public int monsterSpawnAmount = 1;
        public float monsterSpawnDelay;
        public float monsterSpawnRadius = 1;
        public Vector2 monsterSpawnOffset;
        public GenEffectPoofArgs monsterSpawnPoof;

        [Header("Insta Add Item")]
        public int instaAddItemId = -1;
        public int instaAddItemcount;

        [Header("SpawnSpecific")]
        public bool spawnSpecificItem = false;
        [SerializeField] private LootItemSpecificType specificItemType;
        public int specificCount;
        public int specificId;

        [Header("Other")]
        public int largeDustClouds;
        public int pebbles;
        public bool smallScreenShake;
        public bool medScreenShake;
        public bool lgScreenShake;
        public SoundFXType soundEffect;

        /// <summary>
        /// Each step only fires when its fields are set, except the final sound, which is always
        /// played. The areaId argument is passed through to loot processing and monster spawning.
        /// </summary>
        public void Spawn(Vector3 spawnPos, int areaId)
        {
            //battle droplets
            if (lootItems != null && lootItems.Length > 0)
            {
                //get weightings 
                int[] tempWeights = new int[lootItems.Length];
                // Each entry's weight is copied into a plain int array so that Weights can pick
                // among the entries.
                for (int i = 0; i < tempWeights.Length; i++)
                {
                    tempWeights[i] = lootItems[i].weight;
                }
                //get chance of falling
                int finalWeightChance = tempWeights.Weights();
                // The value returned by Weights is used directly as an index into lootItems. One
                // entry is chosen per Spawn call.
                LootItemChance tempItem = lootItems[finalWeightChance];
                LootItemTypes type = tempItem.type;

                // The chosen entry adds count identical Item records to the shared
                // Game.currentRewards list; a count of 0 adds none.
                for (int i = 0; i < tempItem.count; i++)
                {
                    Game.currentRewards.Add(new Item { type = type, specificType = tempItem.specificType 
                        , useSpecificType = tempItem.useSpecificItem, specificCount = tempItem.specificCount, specificId = tempItem.specificId });
                }

                // This check counts the shared reward list, not just the items added above. So
                // drops are also processed when the chosen entry added nothing but the list
                // already held items.
                if (Game.currentRewards.Count > 0)
                {
                    Game.ProcessLootDrops(spawnPos.AddOffset(spawnOffset), areaId);
                }
            }

            //Battle effects aka toxic cloud. and so on
            for (int i = 0; i < battleEffects.Count; i++)
            {
                SpawnableBattleEffect effect = battleEffects[i];
                // The player's level is used when playerLevel is set or the effect's level is 0.
                // For example, level 0 with playerLevel false still uses the player's level, while
                // level 3 with playerLevel false uses 3.
                int level = effect.playerLevel || effect.level == 0 ? Game.player.GetLevel() : effect.level;
                Vector2 pos = spawnPos.AddOffset(effect.positionOffset);
                // The player is passed as the source of each battle effect.
                Game.SpawnBattleEffect(effect.type, Game.player, level, pos);
            }

            //gen effects like particle 
            for (int i = 0; i < genEffects.Count; i++)
            {
                Game.CreateGenEffect(spawnPos.AddOffset(genEffects[i].positionOffset), genEffects[i].type);
            }

            for (int i = 0; i < statusEffects.Count; i++)
            {
                // Status effects go straight onto the player, whatever the spawn position is;
                // usePlayerLevel chooses between the player's level and the fixed level.
                Game.player.AddStatusEffect(new StatusEffect(statusEffects[i].type, null, statusEffects[i].usePlayerLevel ? Game.player.GetLevel() : statusEffects[i].level));
            }

            if (monsterSpawnIDs.Count > 0)
            {
                Vector2 pos = spawnPos.AddOffset(monsterSpawnOffset);
                // One spawn parameter set and one level are chosen for the whole batch, so all
                // monsterSpawnAmount monsters share the same monster, level, state and palette.
                MonsterSpawnParams spawnParams = MonsterSpawnParams.GetRandomSpawnParam(monsterSpawnIDs);
                int level = MonsterSpawnParams.GetMonsterSpawnLevel(monsterMinLevel, monsterMaxLevel, monsterLevelOffset);
                // A monster ID of -1 means no monster is spawned, although the random choice and
                // level roll still ran.
                if (spawnParams.monsterID != -1)
                {
                    MonsterDef monsterDef = Game.Def.MonsterDefs.GetDefOfId(spawnParams.monsterID);
                    // Spawning is deferred by monsterSpawnDelay, and the monster def, level and
                    // parameters are captured now. The lambda reassigns the captured pos, so with
                    // a radius above 0 each monster's random position is picked around the
                    // previous monster's position, not the original point.
                    Game.DelayedFunction(() =>
                    {
                        for (int i = 0; i < monsterSpawnAmount; i++)
                        {
                            if (monsterSpawnRadius > 0)
                                pos = MapSection.GetRandomSpawnPosition(pos, monsterSpawnRadius);
                                
                                Monster spawn = Game.SpawnEnemy(monsterDef, pos, level, areaId, spawnParams.alternateStateDef, true,
                                                    disableMonsterRewards,spawnParams.alternatePalette);

                            // The spawn call can return null. Highlighting and poof effects apply
                            // only to monsters that were actually created.
                            if (spawn != null)
                            {
                                if (flashMonsterOnAppear)
                                {
                                    spawn.tinySprite.Highlight(Game.def.onShowHighlight);
                                }

                                // The circle poof only appears when poof settings exist and allow
                                // at least one particle.
                                if (monsterSpawnPoof != null && monsterSpawnPoof.countMax > 0)
                                {
                                    Game.CreateGenEffectCirclePoof(spawn.Position, monsterSpawnPoof);
                                }
                            }
                        }
                    }, monsterSpawnDelay);
                }
            }

            if (spawnSpecificItem)
            {
                // The specific item is not granted locally; it is sent through the server check,
                // with the spawn offset as the drop position.
                Game.CheckServerForSpecificDrop(spawnPos.AddOffset(spawnOffset), new Item { useSpecificType = true, specificType = specificItemType, specificCount = specificCount, specificId = specificId });
            }

            // An instant add needs a positive count, an id other than -1, and an item def that
            // exists for that id.
            if (instaAddItemcount > 0 && instaAddItemId != -1)
            {
                ItemDef itemDef = CALNEVEL.DefManager.GetItemDef(instaAddItemId);
                if (itemDef != null)
                {
                    // The request is described by the player's current area, level and class,
                    // along with the item id and count to add.
                    CheckForSpecificDropRequest request = new CheckForSpecificDropRequest();
                    request.function = "BattleService.CheckForSpecificDrop";
                    request.specificType = LootItemSpecificType.Item;
                    request.areaId = Game.player.currentArea.id;
                    request.playerLevel = Game.player.GetLevel();
                    request.classDefId = Game.player.ClassInst.classDefId;
                    request.specificCount = instaAddItemcount;
                    request.specificId = instaAddItemId;

                    ServerManager.SendRequest(request, (jsonData) =>
                    {
                        CheckForSpecificDropResponse checkItemResp = JsonUtility.FromJson<CheckForSpecificDropResponse>(jsonData);

                        // Only a successful response of the Item type changes the inventory; other
                        // specific types and failures do nothing.
                        if (checkItemResp.success)
                        {
                            switch (checkItemResp.specificType)
                            {
                                case LootItemSpecificType.Item:
                                    Audio.PlaySound(SoundFXType.BattleItemCollected);

                                    ItemInst item = new ItemInst
                                    {
                                        itemDefId = checkItemResp.specificId,
                                        count = checkItemResp.specificCount,
                                        isNew = true
                                    };

                                    // A non-negative slot means the item got a slot, so a battle
                                    // item is created and that slot's button is reset. A negative
                                    // result leaves the existing button to be refreshed with the
                                    // item instead.
                                    int itemSlot = PlayerManager.AddItems(item);

                                    item.RefreshEquipCount(PlayerManager.CurrentClassInst);

                                    if (itemSlot >= 0)
                                    {
                                        PlayerManager.CreateBattleItem(itemSlot);
                                        ScreenHUD.instance.ResetItemButton(itemSlot);
                                    }
                                    else
                                    {
                                        ScreenHUD.instance.UpdateItemButton(item);
                                    }

                                    break;

                                default:
                                    break;
                            }
                        }
                    },

                        (error) => { });
                }
            }

            if (largeDustClouds > 0) {
                Vector2 pos = spawnPos.AddOffset(spawnOffset);
                // The dust cloud runs from the offset position to one unit below it.
                Game.CreateLargeDustParticles(largeDustClouds, pos, pos+Vector2.down);
            }

            if (pebbles > 0)
            {
                Vector2 pos = spawnPos.AddOffset(spawnOffset);
                Game.CreateRandomPebble(pos, pebbles);
            }

            // At most one screen shake plays: small takes precedence over medium, and medium over
            // large.
            if (smallScreenShake)
            {
                CameraController.TinyScreenShake();
            }
            else if (medScreenShake)
            {
                CameraController.MediumScreenShake();
            }
            else if (lgScreenShake)
            {
                CameraController.LargeScreenShake();
            }

            // This sound plays on every call, whatever the other settings are.
            Audio.PlaySound(soundEffect);
        }

        //properly clones ALL variables along with a manual list<> and array [] copy
        public Spawnables CloneIt()
        {

            // MemberwiseClone copies fields shallowly, so the new object would still share the
            // original's collections. Each array and list is therefore replaced below with a new
            // one holding per-element CloneIt copies. monsterSpawnPoof is a reference that is
            // compared to null in Spawn, and it stays shared with the original.
            Spawnables clone = this.Clone() as Spawnables;
            clone.lootItems = new LootItemChance[lootItems.Length];
            for (int i = 0; i < lootItems.Length; i++)
            {
                clone.lootItems[i] = lootItems[i].CloneIt();
            }


            clone.battleEffects = new List<SpawnableBattleEffect>();
            for (int i = 0; i < battleEffects.Count; i++)
            {
                clone.battleEffects.Add(battleEffects[i].CloneIt());
            }

            clone.genEffects = new List<SpawnableGenEffect>();
            for (int i = 0; i < genEffects.Count; i++)
            {
                clone.genEffects.Add(genEffects[i].CloneIt());
            }

            clone.statusEffects = new List<SpawnableStatusEffect>();
            for (int i = 0; i < statusEffects.Count; i++)
            {
                clone.statusEffects.Add(statusEffects[i].CloneIt());
            }

            clone.monsterSpawnIDs = new List<MonsterSpawnParams>();
            for (int i = 0; i < monsterSpawnIDs.Count; i++)
            {
                clone.monsterSpawnIDs.Add(monsterSpawnIDs[i].CloneIt());
            }

            return clone;
        }

        public object Clone()
        {
            // This is a shallow copy; reference fields point to the same objects as the source.
            return this.MemberwiseClone();
        }
    }
}
