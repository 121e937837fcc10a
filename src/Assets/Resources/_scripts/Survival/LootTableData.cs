/*
 * Holds the loot tables loaded from JSON and rolls them when a monster is defeated. Load
 * deserializes the saved lists, then Init must run to build the id and name lookups, the per
 * enemy, level and area table lists, the per monster rarity tables, the tier drop tables and the
 * static caches keyed by LootItemTypes that the roll and modifier methods read. A roll gates each
 * table on level, tier and rule checks, copies its items, reshapes the copy's weights from the
 * player's attributes and picks one Item by weight. Monster tier tables blend per-rarity gear
 * weights between level rows into a temporary gear table. The remaining members edit tables, rules
 * and items in the same serialized data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CALNEVEL {

    /// <summary>
    /// One weighted entry of a loot table: either a specific type, id and count, or a LootItemTypes
    /// value. itemPercent, rolledAmount and color are NonSerialized, so they live only in memory.
    /// </summary>
    [System.Serializable]
    public class Item : System.ICloneable {
        public bool useSpecificType = false;
        public LootItemSpecificType specificType;
        public int specificId;
        public int specificCount = 1;
        public LootItemTypes type;
        /// <summary>
        /// Relative weight used when the table is rolled; the player modifiers change it on a copy,
        /// and a copied entry left at zero or below is removed before the pick.
        /// </summary>
        public int itemWeight = 0;
        [System.NonSerialized] public float itemPercent = 0;
        [System.NonSerialized] public int rolledAmount = 0;
        [System.NonSerialized] public Color color;

        public Item() {}

        /// <summary>
        /// Copies every field; all fields are value types, so changing the copy's weight leaves the
        /// source entry unchanged.
        /// </summary>
        public Item CloneIt() {
            return this.Clone() as Item;
        }

        public object Clone() {
            return this.MemberwiseClone();
        }
    }

    [System.Serializable]
    public class LootTableRule {
        public LootTableRuleType type;
        public List<float> values;
        [System.NonSerialized] public bool foldout;

        public LootTableRule() {
            values = new List<float>();
        }

        public void AddValue() {
            values.Add(0);
        }

        /// <summary>
        /// Drops the last value; does nothing when the list is empty.
        /// </summary>
        public void RemoveValue() {
            if (values.Count > 0) {
                values.RemoveAt(values.Count - 1);
            }
        }
    }

    [System.Serializable]
    public class MonsterTierRandomDropRow {
        public int level = 0;
        public int basicWeight = 0;
        public int magicalWeight = 0;
        public int rareWeight = 0;
        public int mythicWeight = 0;
        public int legendaryWeight = 0;

        public MonsterTierRandomDropRow() {}

        public string ToCSV() {
            // Tab-separated fields in the order level, basic, magical, rare, mythic, legendary,
            // ending with CRLF, so rows can be concatenated into one table.
            string row = level + "\t" + basicWeight + "\t" + magicalWeight + "\t" + rareWeight + "\t" + mythicWeight + "\t" + legendaryWeight + "\r\n";
            return row;
        }
    }
    
    [System.Serializable]
    public class MonsterTierRandomDropTable {
        public MonsterTier monsterTier;        
        public MonsterTierRandomDropRow[] rows;

        public MonsterTierRandomDropTable() {}

        /// <summary>
        /// Builds a new row for playerLevel by blending linearly between the last row at or below
        /// that level and the next row. Rows must be sorted by ascending level, and rows[0].level
        /// must not exceed playerLevel. Example: a level 1 row with rare weight 10 and a level 11
        /// row with rare weight 30; playerLevel 6 gives progress 5/10 = 0.5 and rare weight
        /// round(10 + 20 × 0.5) = 20.
        /// </summary>
        public MonsterTierRandomDropRow GetDropRowForLevel(int playerLevel) {            
            int row1Index = -1;
            // Scans upward and stops at the first row above the player level, so row1Index ends on
            // the highest row whose level is not above it.
            for (int i = 0; i < rows.Length; i++) {
                MonsterTierRandomDropRow row = rows[i];
                if (playerLevel >= row.level) {
                    row1Index = i;
                } else {
                    break;
                }
            }

            var startRow = rows[row1Index];
            MonsterTierRandomDropRow endRow = null;
            float progressIntoEnd = 0.0f;

            // Past the last row there is nothing to blend toward, so the last row's weights are
            // used as they are.
            if (row1Index < (rows.Length - 1)) {
                endRow = rows[row1Index + 1];
                progressIntoEnd = (float)(playerLevel - startRow.level) / (float)(endRow.level - startRow.level);
            } else {
                endRow = startRow;
                progressIntoEnd = 1.0f;
            }

            // Each blended weight is rounded by Mathf.RoundToInt, which sends halves to the even
            // neighbor: 12.5 becomes 12 and 13.5 becomes 14.
            int basicWeightForLevel = Mathf.RoundToInt(startRow.basicWeight + ((endRow.basicWeight - startRow.basicWeight) * progressIntoEnd));
            int magicalWeightForLevel = Mathf.RoundToInt(startRow.magicalWeight + ((endRow.magicalWeight - startRow.magicalWeight) * progressIntoEnd));
            int rareWeightForLevel = Mathf.RoundToInt(startRow.rareWeight + ((endRow.rareWeight - startRow.rareWeight) * progressIntoEnd));
            int mythicWeightForLevel = Mathf.RoundToInt(startRow.mythicWeight + ((endRow.mythicWeight - startRow.mythicWeight) * progressIntoEnd));
            int legendaryWeightForLevel = Mathf.RoundToInt(startRow.legendaryWeight + ((endRow.legendaryWeight - startRow.legendaryWeight) * progressIntoEnd));

            // The result is a new row, so callers can keep it without touching the table's rows.
            // Its level is the requested player level, not the level of a stored row.
            MonsterTierRandomDropRow newRow = new MonsterTierRandomDropRow() {
                level = playerLevel,                
                basicWeight = basicWeightForLevel,
                magicalWeight = magicalWeightForLevel,
                rareWeight = rareWeightForLevel,
                mythicWeight = mythicWeightForLevel,
                legendaryWeight = legendaryWeightForLevel,
            };            

            return newRow;
        }

        /// <summary>
        /// Writes the blended rows for player levels 1 to 99 by calling GetDropRowForLevel for each
        /// level, so the first row's level must be 1 or less.
        /// </summary>
        public string ToCSV() {
            string csv = string.Empty;
            for (int i = 1; i < 100; i++) {
                MonsterTierRandomDropRow row = GetDropRowForLevel(i);
                csv += row.ToCSV();
            }

            return csv;
        }
    }

    [System.Serializable]
    public class LootTable {        
        public int id;
        public string name;
        public LootTableType type;        
        public List<LootTableRule> rules;
        public List<Item> items;
        public bool reqMonsterLevel = true;
        public bool reqRandomTierRoll = true;

        /// <summary>
        /// Totals filled by CalculateTotals and kept only in memory.
        /// </summary>
        [System.NonSerialized] public int totalRange = 0;
        [System.NonSerialized] public float totalPercent = 0.0f;
        [System.NonSerialized] public int maxHeight = 0;
        [System.NonSerialized] public bool percentMode = false;
        [System.NonSerialized] public bool selected;
        /// <summary>
        /// Set on copies made by Clone; calling Clone on a copy returns the same object.
        /// </summary>
        [System.NonSerialized] public bool isCloned = false;

        public LootTable() {
            items = new List<Item>();
            rules = new List<LootTableRule>();
        }

        /// <summary>
        /// Picks one entry by weight, or returns null for an empty table. The index from
        /// CALNEVEL.Utils.Array.Weights is clamped into range, so an out-of-range result still maps
        /// to the first or last item.
        /// </summary>
        public Item TableRoll() {
            
            if (items.Count == 0) {
                return null;
            }

            var weights = new int[items.Count];
            for (int i = 0; i < items.Count; i++) {
                weights[i] = items[i].itemWeight;
            }

            int rolledIndex = CALNEVEL.Utils.Array.Weights(weights);
            return items[ Mathf.Clamp(rolledIndex, 0, (weights.Length - 1)) ];

        }
        
        /// <summary>
        /// Example: weights 10, 30 and 60 give totalRange 100 and maxHeight 60; totalPercent sums
        /// the in-memory percents the same way.
        /// </summary>
        public void CalculateTotals() {
            totalRange = 0;
            totalPercent = 0;
            maxHeight = 0;

            for (int i = 0; i < items.Count; i++) {

                if (items[i].itemWeight > maxHeight) {
                    maxHeight = items[i].itemWeight;
                }

                totalRange += items[i].itemWeight;
                totalPercent += items[i].itemPercent;
            }
        }

        public void AddItem() {
            Item newItem = new Item();
            // A new entry gets a random opaque color and the None type, so until it is edited
            // LootTableData.TableRoll discards it even when it is picked.
            newItem.color = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), 1);
            newItem.type = LootItemTypes.None;
            items.Add(newItem);
        }

        public void RemoveItem(int i) {
            items.RemoveAt(i);
        }

        public void AddRule() {
            rules.Add(new LootTableRule());
        }

        /// <summary>
        /// Copies only the items, each through Item.CloneIt; the copy keeps default id, name, type
        /// and flags and has empty rules. LootTableData rolls the copy so one player's weight
        /// changes never alter the loaded table.
        /// </summary>
        public LootTable Clone() {
            // A copy is already private to one roll, so it is reused instead of copied again.
            if (isCloned) {
                return this;
            }
            List<Item> cloneItems = new List<Item>();
            for (int i = 0; i < items.Count; i++) {
                cloneItems.Add(items[i].CloneIt());
            }
            LootTable cloneTable = new LootTable() {
                items = cloneItems,
                isCloned = true
            };
            return cloneTable;
        }

		/// <summary>
		/// Rules combine with AND: the loop stops after the first failing rule, and a table with no
		/// rules passes. Rule types without a case here leave the result unchanged.
		/// </summary>
		public bool DoesTablePass(MonsterDef monsterDef) {
			bool passed = true;

			for (int i = 0; i < rules.Count; i++) {
				LootTableRule rule = rules[i];
				if (passed == false) {
					break;
				}

                switch (rule.type) {
                    case LootTableRuleType.SpecificMonsterIds:
                    int monsterId = monsterDef.id;
                    passed = false;
                    // Passes only when the monster id equals one of the listed values; an empty
                    // value list fails.
                    for (int j = 0; j < rule.values.Count; j++) {
                        int id = (int)rule.values[j];
                        if (monsterId == id) {
                            passed = true;
                            break;
                        }
                    }
                    break;

                    case LootTableRuleType.OnlyBosses:
                    passed = (monsterDef.rarity == MonsterRarity.Boss);
                    break;
                }
            }
            return passed;
        }

        public void RemoveLastRule() {
            if (rules.Count > 0) {
                rules.RemoveAt(rules.Count - 1);
            }
        }

    }

    [System.Serializable]
    public class AppliedTables {
        public int defId;
        public List<int> tableIds = new List<int>();

        public AppliedTables() {

        }
    }

	[System.Serializable]
	public class LootTableData {
        /// <summary>
        /// Prefixes of LootItemTypes names that stand for one specific gear or item def; Init
        /// parses the digits after the prefix as the def id.
        /// </summary>
        public const string SPECIFIC_GEAR_ID_DROP = "gearID_";
        public const string SPECIFIC_ITEM_ID_DROP = "itemID_";
        public const string FILE_NAME = "LootTableData";

		/// <summary>
		/// Only the fields without NonSerialized are read from the JSON file by Load.
		/// </summary>
		public int version;
		public List<LootTable> tables;

        public List<AppliedTables> enemyTables;
        public List<AppliedTables> levelTables;
        public List<AppliedTables> areaTables;
        public List<MonsterTierRandomDropTable> monsterTierRandomDropTables;

		/// <summary>
		/// Lookups built by Init and not serialized, so they stay unset after Load until Init runs.
		/// </summary>
		[System.NonSerialized] public Dictionary<int, LootTable> lootTablesById;
        [System.NonSerialized] public Dictionary<string, LootTable> lootTablesByName;
        
        /// <summary>
        /// Def id to its tables, built from the matching AppliedTables list; table ids with no
        /// table hold null entries, which the roll methods skip.
        /// </summary>
        [System.NonSerialized] public Dictionary<int, List<LootTable>> enemyTablesById;
        [System.NonSerialized] public Dictionary<int, List<LootTable>> levelTablesById;
        [System.NonSerialized] public Dictionary<int, List<LootTable>> areaTablesById;
        
        /// <summary>
        /// One table per MonsterRarity except Other, looked up by the rarity's name plus "Gear",
        /// "Droplet" or "Items".
        /// </summary>
        [System.NonSerialized] public Dictionary<MonsterRarity, LootTable> gearTablesOfMonsterRarity;
        [System.NonSerialized] public Dictionary<MonsterRarity, LootTable> dropletTablesOfMonsterRarity;
        [System.NonSerialized] public Dictionary<MonsterRarity, LootTable> itemTablesOfMonsterRarity;

        [System.NonSerialized] 
        private Dictionary<MonsterTier, MonsterTierRandomDropTable> _monsterRandomDropsByTier;

        /// <summary>
        /// Static caches rebuilt by every Init and shared by all instances, so the most recently
        /// initialized data feeds the static rarity lookups and the weight modifiers.
        /// </summary>
        [System.NonSerialized]
        private static Dictionary<LootItemTypes, Rarity> _lootGearItemTypeToGearRarityMap;
        [System.NonSerialized]
        private static Dictionary<LootItemTypes, Rarity> _lootItemTypeToItemTierMap;
        [System.NonSerialized]
        private static Dictionary<LootItemTypes, string> _lootItemTypeStringsCache;
        [System.NonSerialized]
        private static Dictionary<LootItemTypes, GearDef> _lootItemTypeToGearDefCache;
        [System.NonSerialized]
        private static Dictionary<LootItemTypes, ItemDef> _lootItemTypeToItemDefCache;
        
        public LootTableData() {
			tables = new List<LootTable>();
        }

		/// <summary>
		/// Builds every lookup from the deserialized lists and must run after Load and before any
		/// lookup or roll. The id and name dictionaries are filled first because AddRefsToDic and
		/// GetTableOfName read them below. enemyTables, levelTables, areaTables and
		/// monsterTierRandomDropTables must be non-null.
		/// </summary>
		public void Init() {
			lootTablesById = new Dictionary<int, LootTable>();
            lootTablesByName = new Dictionary<string, LootTable>();

			for (int i = 0; i < tables.Count; i++) {
				var table = tables[i];
				// When ids or names repeat, the first table in list order wins, and later
				// duplicates are reachable only through the tables list.
				if (!lootTablesById.TryGetValue(table.id, out _)) {
					lootTablesById.Add(table.id, table);
				}

                if (!lootTablesByName.TryGetValue(table.name, out _)) {
                    lootTablesByName.Add(table.name, table);

                }
            }

            enemyTablesById = new Dictionary<int, List<LootTable>>();
            levelTablesById = new Dictionary<int, List<LootTable>>();
            areaTablesById = new Dictionary<int, List<LootTable>>();


            AddRefsToDic(enemyTables, enemyTablesById);
            AddRefsToDic(levelTables, levelTablesById);
            AddRefsToDic(areaTables, areaTablesById);

            gearTablesOfMonsterRarity = new Dictionary<MonsterRarity, LootTable>(new MonsterRarityComparer());
            dropletTablesOfMonsterRarity = new Dictionary<MonsterRarity, LootTable>(new MonsterRarityComparer());
            itemTablesOfMonsterRarity = new Dictionary<MonsterRarity, LootTable>(new MonsterRarityComparer());

            // Enum names are paired with values by position, which assumes MonsterRarity values
            // run 0, 1, 2 and so on in declaration order. For Boss this looks up "BossGear",
            // "BossItems" and "BossDroplet"; a missing name stores null.
            string[] monsterRarityTypeNames = System.Enum.GetNames(typeof(MonsterRarity));
            for (int i = 0; i < monsterRarityTypeNames.Length; i++) {
                MonsterRarity rarity = (MonsterRarity)i;
                if (rarity == MonsterRarity.Other) {
                    continue; //skip
                }
                gearTablesOfMonsterRarity.Add(rarity, GetTableOfName(monsterRarityTypeNames[i] + "Gear"));
                itemTablesOfMonsterRarity.Add(rarity, GetTableOfName(monsterRarityTypeNames[i] + "Items"));
                dropletTablesOfMonsterRarity.Add(rarity, GetTableOfName(monsterRarityTypeNames[i] + "Droplet"));
            }

            _monsterRandomDropsByTier = new Dictionary<MonsterTier, MonsterTierRandomDropTable>(new MonsterTierComparer());
            for (int i = 0; i < monsterTierRandomDropTables.Count; i++) {
                var monsterTierRandomDropTable = monsterTierRandomDropTables[i]; 	
                // Dictionary.Add throws when two drop tables share a MonsterTier, so each tier may
                // appear once.
                _monsterRandomDropsByTier.Add( monsterTierRandomDropTable.monsterTier, monsterTierRandomDropTable );
            }
            
            // Generic gear types map to the gear rarity they drop; read through
            // GetGearRarityForLootItemType.
            _lootGearItemTypeToGearRarityMap = new Dictionary<LootItemTypes, Rarity>(new LootItemTypesComparer());
            _lootGearItemTypeToGearRarityMap.Add(LootItemTypes.gearCommon, Rarity.Basic);
            _lootGearItemTypeToGearRarityMap.Add(LootItemTypes.gearMagic, Rarity.Magical);
            _lootGearItemTypeToGearRarityMap.Add(LootItemTypes.gearRare, Rarity.Rare);
            _lootGearItemTypeToGearRarityMap.Add(LootItemTypes.gearMythic, Rarity.Mythic);
            _lootGearItemTypeToGearRarityMap.Add(LootItemTypes.gearLegendary, Rarity.Legendary);

            // Random item types map to their item rarity; read through GetRarityForLootItemType.
            _lootItemTypeToItemTierMap = new Dictionary<LootItemTypes, Rarity>(new LootItemTypesComparer());
            _lootItemTypeToItemTierMap.Add(LootItemTypes.randomCommonItem, Rarity.Basic);
            _lootItemTypeToItemTierMap.Add(LootItemTypes.randomMagicalItem, Rarity.Magical);
            _lootItemTypeToItemTierMap.Add(LootItemTypes.randomRareItem, Rarity.Rare);
            _lootItemTypeToItemTierMap.Add(LootItemTypes.randomMythicItem, Rarity.Mythic);
            _lootItemTypeToItemTierMap.Add(LootItemTypes.randomLegendaryItem, Rarity.Legendary);

            _lootItemTypeStringsCache = new Dictionary<LootItemTypes, string>(new LootItemTypesComparer());
            _lootItemTypeToGearDefCache = new Dictionary<LootItemTypes, GearDef>(new LootItemTypesComparer());
            _lootItemTypeToItemDefCache = new Dictionary<LootItemTypes, ItemDef>(new LootItemTypesComparer());
            // Caches the name of every LootItemTypes value so the weight modifiers can test
            // prefixes without a ToString per item on each roll. The cast to int[] needs an
            // int-based enum.
            int[] lootIds = (int[])System.Enum.GetValues(typeof(LootItemTypes));
            for (int i = 0; i < lootIds.Length; i++) {                
                LootItemTypes lootItemType = (LootItemTypes)lootIds[i];
                string lootTypeString = lootItemType.ToString();
                _lootItemTypeStringsCache.Add(lootItemType, lootTypeString);

                // A name starting with the gear prefix carries a gear def id; when the rest parses
                // as an integer, the DefManager.GetGearDef result is cached, otherwise the type is
                // left out of the cache.
                if (lootTypeString.IndexOf(SPECIFIC_GEAR_ID_DROP) == 0) {
                    int gearDefId = 0;
                    if (int.TryParse(lootTypeString.Substring(SPECIFIC_GEAR_ID_DROP.Length), out gearDefId)) {
                        GearDef gearDef = DefManager.GetGearDef(gearDefId);
                        _lootItemTypeToGearDefCache.Add(lootItemType, gearDef);
                    }                    
                } else if (lootTypeString.IndexOf(SPECIFIC_ITEM_ID_DROP) == 0) {
                    int itemDefId = 0;
                    if (int.TryParse(lootTypeString.Substring(SPECIFIC_GEAR_ID_DROP.Length), out itemDefId)) {
                        ItemDef itemDef = DefManager.GetItemDef(itemDefId);
                        _lootItemTypeToItemDefCache.Add(lootItemType, itemDef);
                    }                    
                }
                
            }

        }

        /// <summary>
        /// Returns Rarity.None for any type outside the five generic gear types. The map is only
        /// set once Init has run.
        /// </summary>
        public static Rarity GetGearRarityForLootItemType(LootItemTypes lootType) {
            if (_lootGearItemTypeToGearRarityMap.ContainsKey(lootType)) {
                return _lootGearItemTypeToGearRarityMap[lootType];
            }
            return Rarity.None;
        }

        public static Rarity GetRarityForLootItemType(LootItemTypes lootType) {
            if (_lootItemTypeToItemTierMap.ContainsKey(lootType)) {
                return _lootItemTypeToItemTierMap[lootType];
            }

            return Rarity.None;

        }

        public static string GetFilePath() {
			string path = Game.GetDefFilePath(FILE_NAME + ".json");
            return path;
        }

        /// <summary>
        /// Reads the whole JSON file and deserializes it with JsonUtility. NonSerialized lookups
        /// are not restored, so Init must follow. File and parse errors reach the caller.
        /// </summary>
        public static void Load(out LootTableData data) {
			string path = GetFilePath();
			string jsonString = System.IO.File.ReadAllText(path);
			data = JsonUtility.FromJson<LootTableData>(jsonString);
		}

        /// <summary>
        /// For each entry with table ids, appends the tables for those ids to the list under its
        /// defId, creating the list on first use. Entries sharing a defId add to one list, and
        /// entries without ids are skipped. Example: defId 7 with tableIds 2 and 5 puts tables 2
        /// and 5 under key 7.
        /// </summary>
        public void AddRefsToDic(List<AppliedTables> inTables, Dictionary<int, List<LootTable>> inDic) {
            for (int i = 0; i < inTables.Count; i++) {
				var appliedTable = inTables[i];
                var refs = appliedTable.tableIds;
				if (refs == null || refs.Count <= 0) {
					continue;
				}
                List<LootTable> tableRefs;
                if (!inDic.TryGetValue(appliedTable.defId, out tableRefs)) {
                    tableRefs = new List<LootTable>();
                    inDic.Add(appliedTable.defId, tableRefs);
                }
                for (int t = 0; t < refs.Count; t++) {
                    tableRefs.Add( GetTableOfId(refs[t]) );
                }
			}
        }

		/// <summary>
		/// The output array has the input's length and order; ids with no table leave null in their
		/// slot.
		/// </summary>
		public void GetTablesOfIds(int[] tableIds, out LootTable[] outTables) {
			outTables = new LootTable[tableIds.Length];
			for (int i = 0; i < tableIds.Length; i++) {
				LootTable spawnGroup = GetTableOfId(tableIds[i]);
				if (spawnGroup != null) {
					outTables[i] = spawnGroup;
				}
			}
		}

		/// <summary>
		/// Null when the id is unknown; needs the lookup built by Init.
		/// </summary>
		public LootTable GetTableOfId(int id) {
			LootTable lootTable = null;
			lootTablesById.TryGetValue(id, out lootTable);
			return lootTable;
		}

        public LootTable GetTableOfName(string name) {
			LootTable lootTable = null;
			lootTablesByName.TryGetValue(name, out lootTable);
			return lootTable;
        }

		/// <summary>
		/// Rolls each non-null table on its own, so one defeat can add up to one Item per table to
		/// itemsList.
		/// </summary>
		public void TablesRoll(List<LootTable> theTables, ref List<Item> itemsList, Player player, MonsterDef def, DamageData damageCausingDeath, bool passMonsterLevelThreshhold, bool randomTierRoll) {
			for (int i = 0; i < theTables.Count; i++) {
				LootTable theTable = theTables[i];
				if (theTable == null) {
					continue;
				}
				TableRoll(theTable, ref itemsList, player, def, damageCausingDeath, passMonsterLevelThreshhold, randomTierRoll);
			}
		}

        /// <summary>
        /// Adds at most one Item to itemsList. The table rolls only when it passes its rules for
        /// def and both the tier-roll gate and the level gate allow it.
        /// </summary>
        public void TableRoll(LootTable theTable, ref List<Item> itemsList, Player player, MonsterDef def, DamageData damageCausingDeath, bool passMonsterLevelThreshhold, bool randomTierRoll) {         
            if (theTable == null) {
                return;
            }
            // A gate applies only when the table requires it; otherwise it is open regardless of
            // the caller's flag.
            bool levelTableCanRoll = theTable.reqMonsterLevel ? passMonsterLevelThreshhold : true;
            bool tableCanRoll = theTable.reqRandomTierRoll ? randomTierRoll : true;
            bool tablePassRules = theTable.DoesTablePass(def);
			// A table that needs the monster-level threshold still gets a second chance through
			// PassesRandomRoll(50) when the threshold was missed.
			if (theTable.reqMonsterLevel == true && passMonsterLevelThreshhold == false) {
				if (CALNEVEL.Utils.Random.PassesRandomRoll(50)) {
					levelTableCanRoll = true;
				}
			}

            if (levelTableCanRoll && tableCanRoll && tablePassRules) {
                // The copy takes the player-specific weight changes, so the shared table keeps its
                // authored weights.
                LootTable cloneTable = theTable.Clone();
                
                ModifyLootTableForPlayer(cloneTable, player, damageCausingDeath);

                var rolledItem = cloneTable.TableRoll();
                // A picked entry that is neither specific nor of a type other than None counts as
                // no drop.
                if (rolledItem != null && (rolledItem.useSpecificType || rolledItem.type != LootItemTypes.None)) {
                    itemsList.Add(rolledItem);
                }
            }
        }

        /// <summary>
        /// The order matters. The boosts run first. Super droplets are zeroed after the droplet
        /// boosts, so those boosts cannot bring them back. Entries at zero or below are stripped
        /// last, so they can't be picked.
        /// </summary>
        private void ModifyLootTableForPlayer(LootTable cloneTable, Player player, DamageData damageCausingDeath) {
            ModifyLootTableForBetterRareItems(cloneTable, player);
            ModifyLootTableForMoreDroplets(cloneTable, player, damageCausingDeath);
            
            if (player.superAbility == null) {
                DropSuperDropletWeightsToZero(cloneTable);
            }
            RemoveInvalidWeightItems(cloneTable);
        }

        private void DropSuperDropletWeightsToZero(LootTable table) {
            for(int i = 0; i < table.items.Count; i++) {
                if (table.items[i].type == LootItemTypes.lgDropletSuper || table.items[i].type == LootItemTypes.smDropletSuper) {
                    table.items[i].itemWeight = 0;
                }
            }
        }

        /// <summary>
        /// Walks backward so removals don't shift entries that are still to be checked.
        /// </summary>
        private void RemoveInvalidWeightItems(LootTable table) {
            for(int i = table.items.Count - 1; i >= 0; i--) {
                if (table.items[i].itemWeight <= 0) {
                    table.items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Scales rare, mythic and legendary entries by 1 plus the matching attribute and adds the
        /// loot score to magical entries; basic entries are untouched. Specific gear or item
        /// entries use their def's rarity, generic ones their type. Example: a rare entry of weight
        /// 40 with a bonus of 0.25 becomes floor(40 × 1.25) = 50, and a magical entry of weight 10
        /// with a loot score of 3 becomes 13.
        /// </summary>
        private void ModifyLootTableForBetterRareItems(LootTable clonedTable, Player player) {
            int lootScore = (int)player.GetAttributeValue(Attrib.LootScore);
            float betterQualityRarePercentChance = player.GetAttributeValue(Attrib.BetterQualityRareLoot);
            float betterQualityMythicalPercentChance = player.GetAttributeValue(Attrib.BetterQualityMythicalLoot);
            float betterQualityLegendaryPercentChance = player.GetAttributeValue(Attrib.BetterQualityLegendaryLoot);
            
            int flatIncreaseChance = lootScore;
            
            // With every bonus at zero nothing would change, so the loop is skipped.
            if (flatIncreaseChance == 0 && betterQualityRarePercentChance == 0 && betterQualityMythicalPercentChance == 0 && betterQualityLegendaryPercentChance == 0) {
                return;
            }

            for (int i = 0; i < clonedTable.items.Count; i++) {
                var item = clonedTable.items[i];

                // After Init every LootItemTypes value is in this cache, so the lookup cannot
                // miss.
                string lootTypeString = _lootItemTypeStringsCache[item.type];
                if (lootTypeString.IndexOf(SPECIFIC_GEAR_ID_DROP) == 0) {

                    GearDef gearDef = null;
                     // Specific types that Init left out of the def cache keep their weight.
                     if (_lootItemTypeToGearDefCache.TryGetValue(item.type, out gearDef)) {
                         if (gearDef.rarity == Rarity.Rare) {
                             item.itemWeight = Mathf.FloorToInt(item.itemWeight * (1.0f + betterQualityRarePercentChance));
                         } else if (gearDef.rarity == Rarity.Mythic) {
                             item.itemWeight = Mathf.FloorToInt(item.itemWeight * (1.0f + betterQualityMythicalPercentChance));
                         } else if (gearDef.rarity == Rarity.Legendary) {
                             item.itemWeight = Mathf.FloorToInt(item.itemWeight * (1.0f + betterQualityLegendaryPercentChance));
                         } else if (gearDef.rarity == Rarity.Magical) {
                             item.itemWeight += flatIncreaseChance;
                         }
                     }
                } else if (lootTypeString.IndexOf(SPECIFIC_ITEM_ID_DROP) == 0) {
                    ItemDef itemDef = null;
                    if (_lootItemTypeToItemDefCache.TryGetValue(item.type, out itemDef)) {
                        if (itemDef.rarity == Rarity.Rare) {                            
                            item.itemWeight = Mathf.FloorToInt(item.itemWeight * (1.0f + betterQualityRarePercentChance));
                        } else if (itemDef.rarity == Rarity.Mythic) {                            
                            item.itemWeight = Mathf.FloorToInt(item.itemWeight * (1.0f + betterQualityMythicalPercentChance));
                        } else if (itemDef.rarity == Rarity.Legendary) {                            
                            item.itemWeight = Mathf.FloorToInt(item.itemWeight * (1.0f + betterQualityLegendaryPercentChance));
                        } else if (itemDef.rarity == Rarity.Magical) {                            
                            item.itemWeight += flatIncreaseChance;
                        }
                    }
                } else if (item.type == LootItemTypes.gearRare || item.type == LootItemTypes.randomRareItem) {                    
                    item.itemWeight = Mathf.FloorToInt(item.itemWeight * (1.0f + betterQualityRarePercentChance));
                } else if (item.type == LootItemTypes.gearMythic || item.type == LootItemTypes.randomMythicItem) {
                    item.itemWeight = Mathf.FloorToInt(item.itemWeight * (1.0f + betterQualityMythicalPercentChance));
                } else if (item.type == LootItemTypes.gearLegendary || item.type == LootItemTypes.randomLegendaryItem) {
                    item.itemWeight = Mathf.FloorToInt(item.itemWeight * (1.0f + betterQualityLegendaryPercentChance));
                } else if (item.type == LootItemTypes.gearMagic || item.type == LootItemTypes.randomMagicalItem) {
                    item.itemWeight += flatIncreaseChance;
                }
            }
        }

        /// <summary>
        /// Adds flat attribute bonuses to AP, HP and super droplets. Every droplet then gets the
        /// all-droplet bonus and is scaled by the percentage increase. Example: an HP droplet of
        /// weight 20 with +5 HP, +5 all and a 20 percent increase becomes (20 + 5 + 5) × 1.2 = 36.
        /// </summary>
        private void ModifyLootTableForMoreDroplets(LootTable clonedTable, Player player, DamageData damageCausingDeath) {
            int apDropletWeightIncrease = (int)player.GetAttributeValue(Attrib.APDropletWeightIncrease);
            // A defeat caused by Light damage adds a further AP droplet bonus.
            if (damageCausingDeath != null && damageCausingDeath.damageType == DamageType.Light) {
                apDropletWeightIncrease += (int)player.GetAttributeValue(Attrib.ApDropletIncreaseEnemyKOByLightDamage);
            }

            int hpDropletWeightIncrease = (int)player.GetAttributeValue(Attrib.HPDropletWeightIncrease);
            int superDropletWeightIncrease = (int)player.GetAttributeValue(Attrib.SuperChargeDropletWeightIncrease);
            int allDropletWeightIncrease = (int)player.GetAttributeValue(Attrib.AllDropletWeightIncrease);

            for (int i = 0; i < clonedTable.items.Count; i++) {
                var item = clonedTable.items[i];
                string lootTypeString = _lootItemTypeStringsCache[item.type];
                if (item.type == LootItemTypes.lgDropletAP || item.type == LootItemTypes.smDropletAP) {
                    item.itemWeight += apDropletWeightIncrease;
                } else if (item.type == LootItemTypes.lgDropletHP || item.type == LootItemTypes.smDropletHP) {
                    item.itemWeight += hpDropletWeightIncrease;
                } else if (item.type == LootItemTypes.lgDropletSuper || item.type == LootItemTypes.smDropletSuper) {
                    item.itemWeight += superDropletWeightIncrease;
                }
                
                // The droplet test is a range over the enum, so droplet values must stay declared
                // from smDropletHP up to just before gearCommon.
                if (item.type >= LootItemTypes.smDropletHP && item.type < LootItemTypes.gearCommon) {//is a droplet
                    item.itemWeight += allDropletWeightIncrease;

                    // The percentage attribute is read from Game.player and divided by 100, so 20
                    // means 1.2 times; the product is rounded to the nearest int.
                    float weightMultiplierFromPercent = 1 + (Game.player.GetAttributeValue(Attrib.DropletDropChanceInc) / 100);
                    item.itemWeight = Mathf.RoundToInt(item.itemWeight * weightMultiplierFromPercent);
                }
            }
        }

        /// <summary>
        /// Null when no drop table exists for the tier.
        /// </summary>
        public LootTable GenerateLootTableForMonsterTierAndPlayerLevel(MonsterTier tier, int playerLevel) {
            return GenerateLootTableFromMonsterTierTableAndPlayerLevel(GetMonsterTierRandomDropTable(tier), playerLevel);
        }

        /// <summary>
        /// Builds a temporary gear table with id -1 and no rules, with totals calculated. It holds
        /// one generic gear entry per rarity whose blended weight is above zero. Null when table is
        /// null; reqMonsterLevel and reqRandomTierRoll keep their default of true.
        /// </summary>
        public static LootTable GenerateLootTableFromMonsterTierTableAndPlayerLevel(MonsterTierRandomDropTable table, int playerLevel) {
            if (table == null) {
                return null;
            }

            LootTable groupLootDropsTable = new LootTable();
            groupLootDropsTable.id = -1;
            groupLootDropsTable.name = "MonsterTierRandomGearDrop";
            
            groupLootDropsTable.type = LootTableType.MonsterTierRandomGearDrop;
            groupLootDropsTable.rules = new List<LootTableRule>();

            MonsterTierRandomDropRow row = table.GetDropRowForLevel(playerLevel);
            groupLootDropsTable.items = new List<Item>();
            AddItemIfNonZero(groupLootDropsTable, row.basicWeight, LootItemTypes.gearCommon);
            AddItemIfNonZero(groupLootDropsTable, row.magicalWeight, LootItemTypes.gearMagic);
            AddItemIfNonZero(groupLootDropsTable, row.rareWeight, LootItemTypes.gearRare);
            AddItemIfNonZero(groupLootDropsTable, row.mythicWeight, LootItemTypes.gearMythic);
            AddItemIfNonZero(groupLootDropsTable, row.legendaryWeight, LootItemTypes.gearLegendary);
                            
            groupLootDropsTable.CalculateTotals();

            return groupLootDropsTable;
        }

        /// <summary>
        /// Weights of zero or below are left out, so the table never carries entries that can't be
        /// picked.
        /// </summary>
        private static void AddItemIfNonZero(LootTable table, int weight, LootItemTypes type) {
            if (weight > 0) {
                table.items.Add( new Item() {
                    type = type, 
                    itemWeight = weight,
                });
            }
        }

        public MonsterTierRandomDropTable GetMonsterTierRandomDropTable(MonsterTier tier) {
            MonsterTierRandomDropTable row = null;
            if (_monsterRandomDropsByTier.TryGetValue(tier, out row)) {
                return row;
            }
            return null;
        }

        /// <summary>
        /// Gives the new table the lowest id not in use by counting up through tables sorted by id.
        /// Example: with ids 0, 1 and 3 the counter reaches 2, which is below the next id 3, so the
        /// new table gets 2. The Init lookups don't include it until Init runs again.
        /// </summary>
        public LootTable AddTable(int type) {
			LootTable newTable = new LootTable();
			int tableId = 0;
			for(int i = 0; i < tables.Count; i++) {
				LootTable table = tables[i];
				if (tableId < table.id) {
					break;
				}
				tableId++;
			}
			newTable.id = tableId;
			newTable.type = (LootTableType)type;
			tables.Add(newTable);

			// Keeping the list sorted by id is what lets the next AddTable find gaps by counting
			// upward; this replaces the list object.
			tables = tables.OrderBy(x => x.id).ToList();

			return newTable;
		}

		/// <summary>
		/// Changes only the tables list; the Init lookups keep the table until they are rebuilt.
		/// </summary>
		public void RemoveTable(int id) {
			for(int i = 0; i < tables.Count; i++) {
				if (tables[i].id == id) {
					tables.RemoveAt(i);
				}
			}
		}
	}

    [System.Serializable]
    public class RetrieveMailRewardsRequest : AuthenticatedServerRequest {
        public long mailId;
    }
}
