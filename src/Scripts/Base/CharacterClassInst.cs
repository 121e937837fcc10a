/*
 * Holds one character class's saved progress (level, XP, skill points, skills, abilities, equip
 * slots) and turns it into runtime lookups and attribute bonuses. Initialize must run once after
 * the serialized arrays are filled, because it builds the dictionaries that nearly every other
 * method reads: ability instances and inventory items, the per-type slot arrays plus the gear-slot
 * list, and the skill map. Equip and Unequip change a slot locally, send the change to the server,
 * and save display data to disk when the server reports success. AddXp and AddPossibleLevelUpData
 * apply level progress and the rewards that come with it, and they notify achievements, quests,
 * metrics and the HUD along the way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace CALNEVEL
{
	
	// ====================================================================================================================
	[Serializable]
	public class CharacterClassInst
	{
		
		/// <summary>
		/// Class identifier; it is used for definition lookups, quest progress, metrics and the
		/// server request.
		/// </summary>
		public CharacterClass classDefId;
		public int level;
		public int skillPoints;
		public float currentXp;
		public bool isNew;
		/// <summary>
		/// Serialized skill list; InitializeSkills copies it into _skillInstances, and later
		/// lookups use only the dictionary.
		/// </summary>
		public SkillInst[] skills;
		public const int STARTING_ITEM_SLOTS = 2;
		public const int STARTING_ABILITY_SLOTS = 2;
		/// <summary>
		/// Serialized abilities; InitializeAbilities copies those that are not disabled into
		/// abilityInstances.
		/// </summary>
		public AbilityInst[] abilities;
		/// <summary>
		/// Saved slot contents as a flat array; each entry names its own type and index and is
		/// written into _slots during InitializeEquipSlots.
		/// </summary>
		public EquipSlot[] equipSlots;
		Dictionary<Skill,SkillInst> _skillInstances;
		public bool processingUpgrade;
		/// <summary>
		/// Keyed by ability def id; ability equip slots store these same def ids as their instance
		/// ids.
		/// </summary>
		public Dictionary<int,AbilityInst> abilityInstances;
		Dictionary<int,AbilityInventoryItem> _abilityInventoryItems;
		/// <summary>
		/// One fixed-size array per slot type, created at full capacity whether or not the slots
		/// are unlocked.
		/// </summary>
		Dictionary<EquipSlotType,EquipSlot[]> _slots;
		/// <summary>
		/// Weapon, armor, helmet and accessory slots in that order, so gear loops need no per-type
		/// lookups.
		/// </summary>
		List<EquipSlot> _gearSlots;
		public bool invalidSkillsFlag;
		public Player currentPlayer;
		/// <summary>
		/// Raised once per level gained, with a delay, by AddXp when showEffect is set.
		/// </summary>
		public event Action<Player> OnLevelUp;

			// ================================================================================================================
		public CharacterClassInst()
		{
			// Empty arrays let Initialize loop safely when no saved data was deserialized into
			// them.
			skills = new SkillInst[0];
			abilities = new AbilityInst[0];
			equipSlots = new EquipSlot[0];
		}


		// ================================================================================================================
		public void Initialize()
		{
			// Cached before the other steps because later calls such as
			// ApplyGearSetAttributeModifiers and PotionCapacity read currentPlayer.
			currentPlayer = Game.player;
			InitializeAbilities();
			InitializeEquipSlots();
			InitializeSkills();
		}

		// ================================================================================================================
		public void ApplyClassAttributes(Attributes attributes, int level)
		{
			// Each attribute grows linearly with level: baseValue 10, growthValue 2 and level 5
			// give 10 + 2 × 4 = 18, which is added to the existing value.
			CharacterClassDef characterDef = DefManager.GetCharacterDefForClass(classDefId);
			for (int i = 0; i < characterDef.attributes.Length; i++)
			{
				CharacterAttributeDef characterAttribDef = characterDef.attributes[i];
				float val = characterAttribDef.baseValue + (characterAttribDef.growthValue * (level - 1));
				attributes.AddToAttribute(characterAttribDef.attribute, val);
			}
		}

		/// <summary>
		/// Groups equipped gear by set, averages the clamped power level of each set's pieces, and
		/// adds the bonus perks for the piece count, scaled by that average.
		/// </summary>
		public void ApplyGearSetAttributeModifiers(Attributes ret, List<GearInstance> equippedGear)
		{
            // Parallel maps keyed by set id: one counts equipped pieces and the other sums each
            // piece's clamped power level.
            Dictionary<int, int> numGearInSetPerSetID = new Dictionary<int, int>();
            Dictionary<int, int> totalPowerPerSetID = new Dictionary<int, int>();

            for(int i = 0; i < equippedGear.Count; i++)
            {
                GearInstance gear = equippedGear[i];
                int gearSetID = gear.GearDef.gearSetId;

                // A set id of -1 marks gear that belongs to no set; it adds nothing to the counts.
                if (gearSetID == -1)
                {
                    continue;
                }

                if (!numGearInSetPerSetID.ContainsKey(gearSetID))
                {
                    numGearInSetPerSetID.Add(gearSetID, 1);
                    totalPowerPerSetID.Add(gearSetID, currentPlayer.ClampedPowerLevelVal(gear.level));
                }
                else
                {
                    numGearInSetPerSetID[gearSetID]++;
                    totalPowerPerSetID[gearSetID] += currentPlayer.ClampedPowerLevelVal(gear.level);
                }
            }

            // Keys are copied into a list so the loop can index them.
            List<int> keys = new List<int>(numGearInSetPerSetID.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                int setID = keys[i];
                int numEquippedInSet = numGearInSetPerSetID[setID];

                GearSetDef setDef = DefManager.GetGearSetDef(setID);
                // Bonuses depend only on how many pieces of the set are equipped; when none apply
                // to that count, the set contributes nothing.
                List<GearSetBonusDef> bonus = setDef.GetBonusesForGearCount(numEquippedInSet);
                if (bonus.Count == 0)
                {
                    continue;
                }

                int totalPower = totalPowerPerSetID[setID];
                // Average power is floored: pieces at power 4, 5 and 5 total 14, and 14 / 3 rounds
                // down to 4.
                int avgPower = Mathf.FloorToInt((float)totalPower / (float)numEquippedInSet);

                // Bonuses are first collected in a separate Attributes object for this set, so raw
                // and final bonuses combine there before the resolved values are copied into ret.
                Attributes setAttrib = new Attributes();

                for(int j = 0; j < bonus.Count; j++)
                {
                    GearSetBonusDef bonusDef = bonus[j];
                    GearPerkDef perkDef = DefManager.GetGearPerkDef(bonusDef.gearPerkDefId);

                    for(int k = 0; k < perkDef.attributes.Length; k++)
                    {
                        GearPerkAttributeDef attDef = perkDef.attributes[k];
                        // Same linear formula as class attributes, with average set power in place
                        // of level: base 5, growth 1 and avgPower 4 give 5 + 3 = 8.
                        float val = (attDef.baseValue) + (attDef.growthValue * (avgPower - 1));
                        if (attDef.applyToGearAsMultiplier)
                        {
                            // Multiplier-style perks go in as final bonuses, with val as the third
                            // argument and 0 as the second.
                            FinalAttributeBonus bonusAdd = new FinalAttributeBonus(
                                attDef.attribute,
                                0.0f,
                                val
                            );
                            setAttrib.AddFinalBonus(bonusAdd);
                        }
                        else
                        {
                            RawAttributeBonus bonusAdd = new RawAttributeBonus(
                                attDef.attribute,
                                val
                            );
                            setAttrib.AddRawBonus(bonusAdd);
                        }
                    }
                }

                // Walks attribute enum values 0 to 374 in turn and copies each resolved value from
                // the set's Attributes into ret.
                for(int j = 0; j < 375; j++)
                {
                    Attrib type = (Attrib)j;

                    // Damage is never copied across from set bonuses.
                    if(type == Attrib.Damage)
                    {
                        continue;
                    }

                    float val = setAttrib.GetAttributeValue(type);
                    ret.AddToAttribute(type, val);
                }
            }
		}

		// ================================================================================================================
		void InitializeAbilities()
		{
			// Rebuilt from scratch on each call, so calling Initialize again does not duplicate
			// entries.
			abilityInstances = new Dictionary<int, AbilityInst>();
			for(int i = 0; i < abilities.Length; i++)
			{
				AbilityInst ability = abilities[i];
				// Don't add abilities marked as disabled.
				if(!DefManager.IsAbilityDisabled(ability.abilityDefId))
				{
					// showNewThing is false, so loading saved abilities queues no popups.
					AddAbilityInst(ability, false);
				}
			}

			// Inventory items cover every ability the class can have, whether or not the player
			// owns an instance of it.
			_abilityInventoryItems = new Dictionary<int, AbilityInventoryItem>();

			// Now create ability inventory items for each available ability in the class.
			List<AvailableAbilityDef> abilityDefs = DefManager.GetAbilitiesForClass(classDefId);
			for(int i = 0; i < abilityDefs.Count; i++)
			{
				AvailableAbilityDef availableAbilityDef = abilityDefs[i];
				AbilityDef def = DefManager.GetAbilityDef(availableAbilityDef.abilityDefId);
				AbilityInventoryItem inv = new AbilityInventoryItem(def, availableAbilityDef);
				// Keyed by ability def id; Dictionary.Add throws if two available-ability entries
				// share a def id.
				_abilityInventoryItems.Add(inv.def.id, inv); 
			}
		}

		// ================================================================================================================
		public AbilityInst GetAbilityInstance(int defId)
		{
			AbilityInst ret = null;
			if(abilityInstances.TryGetValue(defId, out ret))
			{
				return ret;
			}
			return null;
		}
		
		// ================================================================================================================
		public void AddAbilityInst(AbilityInst ability, bool showNewThing = true)
		{
			// A duplicate def id is ignored before Initialize runs, so the instance already stored
			// keeps its state.
			if(abilityInstances.ContainsKey(ability.abilityDefId))
			{
				// Ability already exists!
				return;
			}

			// The instance is bound to this class before it is stored, so anything found in the
			// dictionary is already initialized.
			ability.Initialize(this);
			abilityInstances.Add(ability.abilityDefId, ability);

			if(showNewThing)
			{
				AbilityDef abilityDef = DefManager.GetAbilityDef(ability.abilityDefId);
				// The popup is skipped when the ability has no definition.
				if (abilityDef != null)
				{
					UI.QueueNewThingPopup(new PopupNewThingRequest(abilityDef), UISubType.ScreenGame);
				}
			}
		}

		// ================================================================================================================
		public List<AbilityInst> GetAllAbilityInstances()
		{
			// Returns a new list, so callers can change it without touching the dictionary.
			return new List<AbilityInst>(abilityInstances.Values);
		}

		// ================================================================================================================
		public List<AbilityInventoryItem> GetAllAbilityInventoryItems()
		{
			return new List<AbilityInventoryItem>(_abilityInventoryItems.Values);
		}

		// ================================================================================================================
		public List<IInventoryItem> GetAllAbilityInventoryIItems()
		{
			// Copies each item into a list typed by the interface, for callers that take general
			// inventory items.
			List<AbilityInventoryItem> abItems = GetAllAbilityInventoryItems();
			List<IInventoryItem> items = new List<IInventoryItem>();
			for(int i = 0; i < abItems.Count; i++)
			{
				items.Add(abItems[i]);
			}
			return items;
		}

		// ================================================================================================================
		public AbilityInventoryItem GetAbilityInventoryItem(int abilityDefId)
		{
			// The dictionary indexer throws KeyNotFoundException for a def id the class does not
			// offer.
			return _abilityInventoryItems[abilityDefId];
		}

		// ================================================================================================================
		public void CreateBattleAbilities()
		{
			// Only unlocked slots get a battle ability; with 3 unlocked slots, index 3 is never
			// processed even though the array holds 4.
			int numAbilitySlots = GetNumberOfEquipSlots(EquipSlotType.Ability);
			for (int i = 0; i < numAbilitySlots; i++)
			{
				CreateBattleAbility(i);
			}

			// Runs after every slot has been set, so the check sees the full set of battle
			// abilities.
			currentPlayer.CheckElementalExclusivity();
		}

		// ================================================================================================================
		public void CreateBattleAbility(int slotIndex)
		{
			// Ability slots hold an ability def id, or -1 when empty.
			long instanceId = GetInstanceIdForSlot(EquipSlotType.Ability, slotIndex);
			BattleAbility battleAbility = null;
			if (instanceId != -1)
			{
				AbilityInst instance = GetAbilityInstance((int)instanceId);
				// When the slot is empty, the class has no such instance, or the switch has no
				// case for the id, battleAbility stays null, and passing null clears the player's
				// slot.
				battleAbility = instance != null ? CreateBattleAbility(instance) : null;
				if (battleAbility != null)
				{
					battleAbility.SetAbilityInst(instance);
				}
			}

			Game.player.SetBattleAbility(slotIndex, battleAbility);
		}

		// ================================================================================================================
		private BattleAbility CreateBattleAbility(AbilityInst inst)
		{
			// Instantiates a derived class of BattleAbility based on the ability instance id.
			switch (inst.abilityDefId)
			{
				case (int)AbilityId.ChargingStrike:		return new BattleAbility_0();
				case (int)AbilityId.WheelOfFortune:		return new BattleAbility_1();
				case (int)AbilityId.Sweep:				return new BattleAbility_2();
				case (int)AbilityId.Provoke:			return new BattleAbility_3();
				case (int)AbilityId.FlashFire:			return new BattleAbility_4();
				case (int)AbilityId.Fend:				return new BattleAbility_5();
				case (int)AbilityId.PowerPinata:		return new BattleAbility_6();
				case (int)AbilityId.PureStrength:		return new BattleAbility_7();
				case (int)AbilityId.MagicalMending:		return new BattleAbility_8();
				case (int)AbilityId.MortalDraw:			return new BattleAbility_9();
				case (int)AbilityId.CleansingLight:		return new BattleAbility_10();
				case (int)AbilityId.ConfiningDark:		return new BattleAbility_11();
				case (int)AbilityId.TranscendingTime:	return new BattleAbility_12();
				case (int)AbilityId.Volcanis:			return new BattleAbility_13();
				case (int)AbilityId.Tsunamika:			return new BattleAbility_14();
				case (int)AbilityId.Typhoonia:			return new BattleAbility_15();
				case (int)AbilityId.Diamondoss:			return new BattleAbility_16();
				case (int)AbilityId.LightningLordes:	return new BattleAbility_17();
				case (int)AbilityId.ChillHand:			return new BattleAbility_18();
				case (int)AbilityId.PrescientStrike:	return new BattleAbility_19();
				case (int)AbilityId.Rend:				return new BattleAbility_20();
				case (int)AbilityId.Preempt:			return new BattleAbility_21();
				case (int)AbilityId.Restoration:		return new BattleAbility_22();
				case (int)AbilityId.Glare:				return new BattleAbility_23();
				case (int)AbilityId.DarkPulse:			return new BattleAbility_24();
				case (int)AbilityId.TemporalFlux:		return new BattleAbility_25();
				case (int)AbilityId.Purification:		return new BattleAbility_26();
				case (int)AbilityId.CurseSeal:			return new BattleAbility_27();
				case (int)AbilityId.GreenGenius:		return new BattleAbility_28();
				case (int)AbilityId.ForcedEvolution:	return new BattleAbility_29();
				case (int)AbilityId.AnimalInstinct:		return new BattleAbility_30();
				case (int)AbilityId.Repent:				return new BattleAbility_31();
				case (int)AbilityId.PrideGuard:			return new BattleAbility_32();
				case (int)AbilityId.MultiTargeting:		return new BattleAbility_33();
				case (int)AbilityId.WorldShaper:		return new BattleAbility_34();
				case (int)AbilityId.BerserkerRage:		return new BattleAbility_35();
				case (int)AbilityId.Hegemony:			return new BattleAbility_36();
				case (int)AbilityId.RegalStrut:			return new BattleAbility_37();
				case (int)AbilityId.Atrophy:			return new BattleAbility_38();
				case (int)AbilityId.Greed:				return new BattleAbility_39();
				case (int)AbilityId.Puppeteer:			return new BattleAbility_40();
			}

			return null;
		}

		// ================================================================================================================
		public EquipSlot[] GetEquipSlotsOfType(EquipSlotType slotType)
		{
			// Requires InitializeEquipSlots to have run; an unregistered type makes the dictionary
			// indexer throw.
			return _slots[slotType];
		}

		// ================================================================================================================
		public List<EquipSlot> GetGearSlots()
		{
			// Returns the internal list itself, not a copy.
			return _gearSlots;
		}

		// ================================================================================================================
		public List<GearInstance> GetEquippedGear()
		{
			// The result follows gear-slot order and skips empty slots and ids that PlayerManager
			// cannot resolve.
			List<GearInstance> gear = new List<GearInstance>();
			for (int i = 0; i < _gearSlots.Count; i++)
			{
				EquipSlot slot = _gearSlots[i];
				long instanceId = slot.instanceId;
				if (instanceId != -1)
				{
					GearInstance inst = PlayerManager.GetGearById(instanceId);
					if (inst != null)
					{
						gear.Add(inst);
					}
				}
			}

			return gear;
		}

		// ================================================================================================================
		public bool IsGearCurrentlyEquipped(GearInstance gear)
		{
			// Matches by gear id and looks only at gear slots, not at tool, item or ability slots.
			for (int i = 0; i < _gearSlots.Count; i++)
			{
				EquipSlot slot = _gearSlots[i];
				if (slot.instanceId == gear.id)
				{
					return true;
				}
			}
			return false;
		}

		// ================================================================================================================
		public bool HasOpenEquipSlot(EquipSlotType type, out int openSlotIndex)
		{
			// Finds the lowest-index empty slot among the unlocked ones; slots past the unlocked
			// count never count as open, even when empty.
			bool ret = false;
			openSlotIndex = -1;
			EquipSlot[] slots = GetEquipSlotsOfType(type);
			int numSlots = GetNumberOfEquipSlots(type);
			for (int i = 0; i < slots.Length; i++)
			{
				EquipSlot slot = slots[i];
				if (slot.instanceId == -1 && i < numSlots)
				{
					openSlotIndex = i;
					return true;
				}
			}
			return ret;
		}
		
		// ================================================================================================================
		public bool IsItemCurrentlyEquipped(ItemInst item)
		{
			// Item slots store the item def id rather than a per-instance id, so the comparison
			// uses itemDefId.
			EquipSlot[] slots = GetEquipSlotsOfType(EquipSlotType.Item);
			foreach (EquipSlot slot in slots)
			{
				if (slot.instanceId == item.itemDefId)
				{
					return true;
				}
			}
			return false;
		}

		// ================================================================================================================
		public bool IsItemCurrentlyEquippedInSlotIndex(int index)
		{
			bool ret = false;
			EquipSlot[] slots = GetEquipSlotsOfType(EquipSlotType.Item);
			// The index is not bounds-checked here; anything outside the array's four slots
			// throws.
			ret = (slots[index].instanceId != -1);
			return ret;
		}
		
		// ================================================================================================================
		public int GetNumberOfEquipSlots(EquipSlotType slotType)
		{
			// Fixed counts for gear and tool types; item and ability counts grow with permanent
			// attributes and are capped at 4, the size of their arrays.
			switch (slotType)
			{
				case EquipSlotType.Weapon:
					return 1;
				case EquipSlotType.Armor:
					return 1;
				case EquipSlotType.Helmet:
					return 1;
				case EquipSlotType.Accessory:
					return 2;
				case EquipSlotType.Tool:
					return 1;
				case EquipSlotType.Ability:
				{
					// 2 starting ability slots, plus any from permanent attribute bonus from the Gauntlet.
					int ret = STARTING_ABILITY_SLOTS;
					// The attribute value is truncated to an int, so one bonus slot gives 2 + 1 =
					// 3 ability slots.
					int numPermAbilitySlots = (int)Game.player.GetAttributeValue(Attrib.AddAbilitySlot);
					ret += numPermAbilitySlots;

					return Math.Min(ret, 4);
				}
				case EquipSlotType.Item:
				{
					// 2 starting item slots, plus any from permanent attribute bonus from the Gauntlet.
					int ret = STARTING_ITEM_SLOTS;
					int numPermItemSlots = (int)Game.player.GetAttributeValue(Attrib.AddItemSlot);
					ret += numPermItemSlots;
					return Math.Min(ret, 4);
				}
				default:
					// -1 marks a type this method has no count for.
					return -1;
			}
		}

		// ================================================================================================================
		public int GetNumberOfLockedSlots(EquipSlotType slotType)
		{
			switch (slotType)
			{
				case EquipSlotType.Ability:
				{
					int numPermAbilitySlots = (int)Game.player.GetAttributeValue(Attrib.AddAbilitySlot);
					// Slots out of the maximum of four still to be unlocked: with one bonus slot,
					// 4 − (2 + 1) = 1 is locked.
					return 4 - (STARTING_ABILITY_SLOTS + numPermAbilitySlots);
				}
				case EquipSlotType.Item:
				{
					int numPermItemSlots = (int)Game.player.GetAttributeValue(Attrib.AddItemSlot);
					return 4 - (STARTING_ITEM_SLOTS + numPermItemSlots);
				}
				default:
					// Other slot types have no locked slots.
					return 0;
			}
		}

		// ================================================================================================================
		void CreateEquipSlots(EquipSlotType type, int count)
		{
			EquipSlot[] slots = new EquipSlot[count];
			for (int i = 0; i < count; i++)
			{
				slots[i] = new EquipSlot();
			}

			// Dictionary.Add throws if the type is already present, so each type is created once
			// per fresh _slots.
			_slots.Add(type, slots);
		}

		// ================================================================================================================
		void AddEquipSlotsOfTypeToList(List<EquipSlot> equipSlotList, EquipSlotType slotType)
		{
			EquipSlot[] typeSlots = GetEquipSlotsOfType(slotType);
			foreach (EquipSlot slot in typeSlots)
			{
				// Slots are added in index order, which keeps the gear-slot list in a stable
				// order.
				equipSlotList.Add(slot);
			}
		}
		
		// ================================================================================================================
		void InitializeEquipSlots()
		{
			// Initialize the slots array.
			_slots = new Dictionary<EquipSlotType, EquipSlot[]>(new EquipSlotTypeComparer());

			// Create a new array instance for each slot type, with the correct size.
			CreateEquipSlots(EquipSlotType.Weapon, 1);
			CreateEquipSlots(EquipSlotType.Armor, 1);
			CreateEquipSlots(EquipSlotType.Helmet, 1);
			CreateEquipSlots(EquipSlotType.Accessory, 2);
			// Item and ability arrays hold the maximum of four; GetNumberOfEquipSlots decides how
			// many are usable.
			CreateEquipSlots(EquipSlotType.Item, 4);
			CreateEquipSlots(EquipSlotType.Ability, 4);
			CreateEquipSlots(EquipSlotType.Tool, 1);

			// Now, combine our gear slots into their own list for quicker iteration.
			_gearSlots = new List<EquipSlot>();
			AddEquipSlotsOfTypeToList(_gearSlots, EquipSlotType.Weapon);
			AddEquipSlotsOfTypeToList(_gearSlots, EquipSlotType.Armor);
			AddEquipSlotsOfTypeToList(_gearSlots, EquipSlotType.Helmet);
			AddEquipSlotsOfTypeToList(_gearSlots, EquipSlotType.Accessory);

			// Initialize the instanceId for every equip slot.  This will then be overwritten by actual saved state after.
			for (int i = 0; i < 7; i++)
			{
				EquipSlotType slotType = (EquipSlotType)i;
				EquipSlot[] slots = GetEquipSlotsOfType(slotType);
				for (int j = 0; j < slots.Length; j++)
				{
					EquipSlot slot = slots[j];
					slot.slotType = slotType;
					slot.slotIndex = j;
					// -1 is the empty-slot marker that every equip check in this class tests for.
					slot.instanceId = -1;
				}
			}

			// Now, apply all saved slot state.
			for (int i = 0; i < equipSlots.Length; i++)
			{
				EquipSlot slot = equipSlots[i];
				EquipSlot[] slotArray = GetEquipSlotsOfType(slot.slotType);
				EquipSlot lookupSlot = slotArray[slot.slotIndex];
				lookupSlot.instanceId = slot.instanceId;
			}
		}

		// ================================================================================================================
		public long GetInstanceIdForSlot(EquipSlotType slotType, int slotIndex)
		{
			EquipSlot[] slotArr = GetEquipSlotsOfType(slotType);
			// Unlike IsEquipped and Equip, this lookup goes through ClampedElement rather than the
			// array indexer.
			EquipSlot slot = slotArr.ClampedElement(slotIndex);
			return slot.instanceId;
		}

		// ================================================================================================================
		public bool IsEquipped(EquipSlotType slotType, int slotIndex, long instanceId)
		{
			EquipSlot[] slotArr = GetEquipSlotsOfType(slotType);
			EquipSlot slot = slotArr[slotIndex];
			// Passing -1 returns false even for an empty slot, so the result means a real instance
			// is in the slot.
			return slot.instanceId != -1 && slot.instanceId == instanceId;
		}

		// ================================================================================================================
		public int TryEquip(EquipSlotType slotType, long instanceId)
		{
			int slotIndex;
			// Returns the slot index that was filled, or -1 when no unlocked slot is empty; an
			// occupied slot is never replaced.
			if (HasOpenEquipSlot(slotType, out slotIndex))
			{
				Equip(slotType, slotIndex, instanceId);
			}
			else
			{
				slotIndex = -1;
			}
			return slotIndex;
		}

		// ================================================================================================================
		public void Equip(EquipSlotType slotType, int slotIndex, long instanceId)
		{
			EquipSlot[] slotArr = GetEquipSlotsOfType(slotType);
			EquipSlot slot = slotArr[slotIndex];
			// The server is told only when the slot's value actually changes; re-equipping the
			// same instance sends nothing.
			if (slot.instanceId != instanceId)
			{
				slot.instanceId = instanceId;

				// Update the server.
				UpdateEquipSlotOnServer(slotType, slotIndex, instanceId);
			}

			// Display data is refreshed even when nothing changed.
			PlayerManager.RefreshDisplayData();

			// The displayed player model is rebuilt here only while the game is on the login
			// screen.
			if(Game.focus == GameFocus.Login)
			{
				Game.UpdateDisplayPlayer();
			}
		}
		
		// ================================================================================================================
		public void Unequip(EquipSlotType slotType, int slotIndex, bool updateServer = true, bool refreshUI = true)
		{
			EquipSlot[] slotArr = GetEquipSlotsOfType(slotType);
			EquipSlot slot = slotArr[slotIndex];
			// Clearing an already-empty slot sends nothing to the server.
			if (slot.instanceId != -1)
			{
				slot.instanceId = -1;
				if (updateServer)
				{
					// Update the server.
					UpdateEquipSlotOnServer(slotType, slotIndex, -1);
				}		
			}
			PlayerManager.RefreshDisplayData();

			if(refreshUI)
			{
				// Unlike Equip, this rebuilds the displayed player whatever the current game
				// focus.
				Game.UpdateDisplayPlayer();
			}
		}

		// ================================================================================================================
		private void UpdateEquipSlotOnServer(EquipSlotType slotType, int slotIndex, long instanceId)
		{
			// The request carries the class, slot type, slot index and new instance id, with -1
			// meaning empty.
			UpdateEquipSlotRequest request = new UpdateEquipSlotRequest();
			request.function = "PlayerService.UpdateEquipment";
			request.classDefId = (int)classDefId;
			request.slotType = (int)slotType;
			request.slotIndex = slotIndex;
			request.instanceId = instanceId;

			// The reply is handled asynchronously by the static UpdateEquipSlotResponse method.
			ServerManager.SendRequest(request, UpdateEquipSlotResponse);
		}

		// ================================================================================================================
		static void UpdateEquipSlotResponse(string responseJson)
		{
			// On failure it returns early; the local slot change made before the request is left
			// as it is.
			UpdateEquipSlotResponse response = JsonUtility.FromJson<UpdateEquipSlotResponse>(responseJson);
			if (!response.success)
			{
				return;
			}
			else
			{
				// Save the data.
				Game.SaveCharacterDisplayDataToDisk(PlayerManager.displayData);
			}
		}

		// ================================================================================================================
		public int GetEquipSlotIndex(IInventoryItem item)
		{
			// Searches slots of the item's own equip type for the first one holding its equip
			// instance id; the result is -1 when none does.
			int ret = -1;

			EquipSlot[] slotArr = GetEquipSlotsOfType(item.GetEquipSlotType());
			for (int i = 0; i < slotArr.Length; i++)
			{
				EquipSlot slot = slotArr[i];
				if (slot.instanceId == item.GetEquipInstanceId())
				{
					ret = i;
					break;
				}
			}
			return ret;
		}

		// ================================================================================================================
		public IInventoryItem GetInventoryItemForEquipSlot(EquipSlotType slotType, int slotIndex)
		{
			// Each slot type stores a different kind of id, so each branch resolves it with its
			// own lookup.
			switch (slotType)
			{
				case EquipSlotType.Weapon:
				case EquipSlotType.Armor:
				case EquipSlotType.Helmet:
				case EquipSlotType.Accessory:
				{
					long instanceId = GetInstanceIdForSlot(slotType, slotIndex);
					return PlayerManager.GetGearById(instanceId);
				}
				case EquipSlotType.Item:
				{
					// Item slots store item def ids, so the value is cast to int and looked up by
					// definition.
					int defId = (int)GetInstanceIdForSlot(slotType, slotIndex);
					return PlayerManager.GetItemInstance(defId);
				}
				case EquipSlotType.Ability:
				{
					EquipSlot[] slotArr = GetEquipSlotsOfType(EquipSlotType.Ability);
					EquipSlot abSlot = slotArr[slotIndex];
					int definstanceId = (int)abSlot.instanceId;

					// The inventory item is returned only when the class owns an instance of the
					// ability; otherwise the result is null.
					AbilityInst inst = GetAbilityInstance(definstanceId);
					if (inst != null)
					{
						return GetAbilityInventoryItem(definstanceId);
					}
					return null;
				}
				case EquipSlotType.Tool:
				{
					// Tool ids are cast to int before lookup.
					int instanceId = (int)GetInstanceIdForSlot(slotType, slotIndex);
					return PlayerManager.GetToolInst(instanceId);
				}
				default:
					return null;
			}
		}

		// ================================================================================================================
		public GearInstance GetWeapon()
		{
			// An empty or unresolved weapon slot falls back to what GetUnarmedGearInst returns.
			GearInstance gear = GetGearForInstanceId(GetInstanceIdForSlot(EquipSlotType.Weapon, 0));
			if (gear != null)
			{
				return gear;
			}

			return PlayerManager.GetUnarmedGearInst();
		}

		// ================================================================================================================
		public GearInstance GetArmor()
		{
			// Unlike GetWeapon, this has no fallback and returns null when the slot is empty.
			return GetGearForInstanceId(GetInstanceIdForSlot(EquipSlotType.Armor, 0));
		}

		// ================================================================================================================
		public GearInstance GetHelmet()
		{
			return GetGearForInstanceId(GetInstanceIdForSlot(EquipSlotType.Helmet, 0));
		}

		// ================================================================================================================
		GearInstance GetGearForInstanceId(long instanceId)
		{
			// -1 marks an empty slot, so it is returned as null without a lookup.
			if (instanceId != -1)
			{
				GearInstance gear = PlayerManager.GetGearById(instanceId);
				if (gear != null)
				{
					return gear;
				}
			}
			return null;
		}

		// ================================================================================================================
		public void DeleteItemsWithZeroQuantity()
		{
			EquipSlot[] slots = GetEquipSlotsOfType(EquipSlotType.Item);
			for (int i = 0; i < slots.Length; i++)
			{
				ItemInst itemInst = GetInventoryItemForEquipSlot(EquipSlotType.Item, i) as ItemInst;
				// Only items whose count is exactly zero are deleted; other counts and empty slots
				// are left alone.
				if (itemInst != null && itemInst.count == 0)
				{
					PlayerManager.DeleteItem(itemInst);
				}
			}
		}

		// ================================================================================================================
		public void UnequipGearInstance(GearInstance gear)
		{
			// Clears every gear slot holding this gear id, locally only: no server call and no
			// display update.
			for (int i = 0; i < _gearSlots.Count; i++)
			{
				EquipSlot slot = _gearSlots[i];
				if (slot.instanceId == gear.id)
				{
					Unequip(slot.slotType, slot.slotIndex, false, false);
				}
			}
		}

		// ================================================================================================================
		public void UnequipItem(ItemInst item)
		{
			EquipSlot[] slots = GetEquipSlotsOfType(EquipSlotType.Item);
			foreach (EquipSlot slot in slots)
			{
				// Every item slot holding this def id is cleared, not just the first.
				if (slot.instanceId == item.itemDefId)
				{
					Unequip(slot.slotType, slot.slotIndex, false, false);
				}
			}
		}

		// ================================================================================================================
		public ToolInst GetEquippedTool()
		{
			// The cast yields null when the slot is empty or holds no ToolInst.
			return GetInventoryItemForEquipSlot(EquipSlotType.Tool, 0) as ToolInst;
		}
	
		// ================================================================================================================
		void InitializeSkills()
		{

			// Rebuilt from the serialized skills; AddSkillInstance uses Dictionary.Add, so two
			// entries for the same skill throw.
			_skillInstances = new Dictionary<Skill, SkillInst>(new SkillComparer());
			for (int i = 0; i < skills.Length; i++)
			{
				SkillInst inst = skills[i];
				AddSkillInstance(inst);
			}
		}





		// ================================================================================================================
		public void ApplySkillAttributeModifiers(Attributes attributes)
		{
			// Values are copied into a list, and each skill then adds its own modifiers to the
			// shared Attributes.
			List<SkillInst> insts = new List<SkillInst>(_skillInstances.Values);
			for (int i = 0; i < insts.Count; i++)
			{
				SkillInst inst = insts[i];
				inst.ApplyAttributeModifiers(attributes);
			}
		}

		// ================================================================================================================
		public void ApplyPerkAttributeModifiers(Attributes attributes)
		{
			List<PlayerPerkInst> perks = PlayerManager.PlayerPerks();

			for(int i = 0; i < perks.Count; i++)
			{
				PlayerPerkInst perk = perks[i];
				// Inactive perks still call AddToAttribute, but with a strength of 0.
				float strength = perk.active? perk.perkDef.effectAmount : 0.0f;
				
				attributes.AddToAttribute(perk.perkDef.effectAttribute, strength);
			}
		}
		
		// ================================================================================================================
		public bool Locked(Skill skill) 
		{ 
			// True when the class has an instance of the skill.
			return GetSkillInstance(skill) != null;
		}

		// ================================================================================================================
		public SkillInst GetSkillInstance(Skill skill)
		{
			SkillInst ret = null;
			if (_skillInstances.TryGetValue(skill, out ret))
			{
				return ret;
			}
			return null;
		}

		// ================================================================================================================
		public List<SkillInst> GetAllSkillInstances()
		{
			return new List<SkillInst>(_skillInstances.Values);
		}

		// ================================================================================================================
		public int GetAllSkillPoints()
		{
			int points = 0;
			List<SkillInst> skills = GetAllSkillInstances();
			for (int i = 0; i < skills.Count; i++)
			{
				// Sums level times cost for each skill: level 3 at cost 2 plus level 1 at cost 5
				// gives 6 + 5 = 11.
				points += skills[i].level * skills[i].skillDef.costPerLevel;
			}
			return points;
		}

		// ================================================================================================================
		public bool CanEquipGearSubtype(GearSubtype subtype)
		{
			// Generic and unarmed subtypes and accessories can always be equipped, with no
			// attribute check.
			if (subtype == GearSubtype.Accessory ||
				subtype == GearSubtype.Unarmed ||
				subtype == GearSubtype.GenericArmour ||
				subtype == GearSubtype.GenericHelmet ||
				subtype == GearSubtype.GenericWeapon)
			{
				return true;
			}

			// Other subtypes need a positive value in their mapped attribute; a subtype mapped to
			// None can never be equipped.
			Attrib attribute = DefManager.GetEquipAttributeForGearSubtype(subtype);
			if (attribute == Attrib.None)
			{
				return false;
			}

			float val = Game.player.GetAttributeValue(attribute);
			return (val > 0);
		}

		// ================================================================================================================
		public void AddSkillInstance(SkillInst inst)
		{	
			// Initialized before it is stored; the cast turns skillDefId into the dictionary key.
			inst.Initialize();
			_skillInstances.Add((Skill)inst.skillDefId, inst);
		}

		// ================================================================================================================
		public void ResetSkills(SkillInst[] newSkills)
		{
			// Replaces the skill dictionary with a fresh one; the serialized skills array is not
			// changed.
			_skillInstances = new Dictionary<Skill, SkillInst>(new SkillComparer());
			for (int i = 0; i < newSkills.Length; i++)
			{
				SkillInst inst = newSkills[i];
				AddSkillInstance(inst);
			}
		}

		// ================================================================================================================
		public void DEBUG_DeleteAllGear()
		{
			// Empties gear slots locally only, with no server call and no display refresh.
			for (int i = 0; i < _gearSlots.Count; i++)
			{
				EquipSlot slot = _gearSlots[i];
				slot.instanceId = -1;
			}
		}
		
		// ================================================================================================================
		// XpProgress
		public float XpProgress
		{
			get
			{
				CharacterLevelDef levelDef = DefManager.GetLevelDef(level);
				// Fraction of the current level's requirement already earned, clamped to 0..1: 50
				// XP of 200 gives 0.25.
				return Mathf.Clamp01(currentXp / (float)levelDef.xp);
			}
		}

		// ================================================================================================================
		public float GetXpToNextLevel()
		{
			CharacterLevelDef levelDef = DefManager.GetLevelDef(level);
			// Returns the requirement of the current level minus the XP already earned.
			return levelDef.xp - currentXp;
		}


		// ================================================================================================================
		public bool AddPossibleLevelUpData(CharacterLevelUpData levelUpData)
		{
			bool didUpdate = false;
			bool needsUIUpdate = false;

			// Save this here so we don't have to carry around with function.
			skillPoints += levelUpData.skillPoints;
			
			if (!levelUpData.newSkills.IsNullOrEmpty())
			{
				for (int i = 0; i < levelUpData.newSkills.Length; i++)
				{
					SkillInst skill = levelUpData.newSkills[i];
					// Each new skill is flagged new before being stored, and attributes and the
					// super button are rebuilt once after the whole batch.
					skill.isNew = true;
					AddSkillInstance(skill);
					didUpdate = true;
				}

				Game.player.RefreshAttributes();
				Game.player.CreateSuperButton(true);
				
				if (ScreenHUD.instance)
				{
					ScreenHUD.instance.InitSuperButton();
					// A HUD refresh is requested only when the HUD exists.
					needsUIUpdate = true;
				}
			}			

			if (!levelUpData.newAbilities.IsNullOrEmpty())
			{
				for (int i = 0; i < levelUpData.newAbilities.Length; i++)
				{
					AbilityInst ab = levelUpData.newAbilities[i];
					ab.isNew = true;
					// AddAbilityInst is called with the default showNewThing, so each new ability
					// queues a popup.
					AddAbilityInst(ab);
					didUpdate = true;
				}
			}

			if (!levelUpData.newEquipSlots.IsNullOrEmpty())
			{
				bool isAdventureMode = Game.focus == GameFocus.AdventureMode;
				for (int i = 0; i < levelUpData.newEquipSlots.Length; i++)
				{
					EquipSlot edata = levelUpData.newEquipSlots[i];
					EquipSlot[] slotArr = GetEquipSlotsOfType(edata.slotType);
					EquipSlot slot = slotArr[edata.slotIndex];
					// New slot contents are written straight into the slot, without Equip, so no
					// server request is sent from here.
					slot.instanceId = edata.instanceId;

					if (edata.slotType == EquipSlotType.Ability && ScreenHUD.instance && isAdventureMode)
					{
						ScreenHUD.instance.NewAbilityReady(edata.slotIndex);
						// When a new ability slot is announced through NewAbilityReady, the full
						// HUD re-show below is skipped.
						needsUIUpdate = false;
					}
				}
			}

			if (!levelUpData.specialGearData.IsNullOrEmpty())
			{
				// Special gear data replaces the shop's list, which is then refreshed.
				InnerScreenShop.instance.totalSpecialGear = levelUpData.specialGearData;
				InnerScreenShop.instance.RefreshSpecialGearToShow();
			}

			// If needed, show new things.
			if(needsUIUpdate && ScreenHUD.instance && ScreenHUD.currentMask == (ScreenHUD.HUDElementType.AbilityButtons |
																		  ScreenHUD.HUDElementType.ItemButtons |
																		  ScreenHUD.HUDElementType.HpContainer |
																		  ScreenHUD.HUDElementType.ApContainer |
																		  ScreenHUD.HUDElementType.SuperContainer |
																		  ScreenHUD.HUDElementType.ToolContainer |
																		  ScreenHUD.HUDElementType.MainTopElements |
																		  ScreenHUD.HUDElementType.MainTimeContainer |
																		  ScreenHUD.HUDElementType.ChestDistanceBarContainer |
																		  ScreenHUD.HUDElementType.CollectablesContainer))
			{
				ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.AbilityButtons |
																	ScreenHUD.HUDElementType.ItemButtons |
																	ScreenHUD.HUDElementType.HpContainer |
																	ScreenHUD.HUDElementType.ApContainer |
																	ScreenHUD.HUDElementType.SuperContainer |
																	ScreenHUD.HUDElementType.ToolContainer |
																	ScreenHUD.HUDElementType.MainTopElements |
																	ScreenHUD.HUDElementType.MainTimeContainer |
																	ScreenHUD.HUDElementType.ChestDistanceBarContainer |
																	ScreenHUD.HUDElementType.CollectablesContainer);
			}
			
			// True only when new skills or abilities were added; equip slots and special gear
			// alone leave it false.
			return didUpdate;
		}

		// ================================================================================================================
		public bool AddXp(float xp, Vector3 spawnPosition, int areaId, bool showEffect = true, bool doLootChecks = true)
		{
			bool leveled = false;
			// No XP is added at max level, but the loop below still runs on the stored value.
			if(level < DefManager.MaxLevel)
			{
				currentXp += xp;
			}

			CharacterLevelDef levelDef = DefManager.GetLevelDef(level);
			// Starts at -1 so the first level-up in a call gets delay 0, the second 3 seconds, the
			// third 6 seconds, and so on.
			int numIter = -1;
			const float POPUP_BUFFER_TIME = 3.0f;
			int levelBefore = level;
			// One pass per level gained: at 90 of 100 XP, gaining 250 makes 340; the first pass
			// leaves 240 and level +1, and later passes use each new level's requirement.
			while (currentXp >= levelDef.xp && level < DefManager.MaxLevel)
			{
				currentXp -= levelDef.xp;
				level++;

				numIter++;

				PlayerManager.EvaluateLevelUpAchievement(this);
				QuestManager.AddQuestProgress(TaskType.LevelInClass, (int)classDefId, level, false);


				if (showEffect && OnLevelUp != null)
				{
					int numDelayed = numIter;
					// Chain these out in to the future because they're in quick succession,
					// annoying to look at and importantly give battle triggers a beat to pass, otherwise
					// state becomes confused and the player might die to a trigger upon first level up.
					Game.DelayedFunction(() =>
					{
						OnLevelUp(currentPlayer);
					},
					numDelayed * POPUP_BUFFER_TIME);
				}

				// Re-fetched so the next check compares against the new level's requirement.
				levelDef = DefManager.GetLevelDef(level);

				leveled = true;

				PlayerManager.playerBanners.TrackClassUnlock(PlayerManager.CurrentCharacterClass, PlayerManager.CurrentClassInst.level);
			}

			// Metrics are sent once per call with the final level, not once per level gained.
			if (level > levelBefore)
			{
				MetricManager.SubmitClassLevel(classDefId, level);
			}

			// At or past max level, the level is pinned to the maximum and leftover XP is dropped.
			if (level >= DefManager.MaxLevel)
			{
				currentXp = 0;
				level = DefManager.MaxLevel;
			}
			PlayerManager.RefreshDisplayData();
			return leveled;
		}

		// ================================================================================================================
		public void OnGearPerkUnlocked(Player player, GearInstance gear, GearPerkDef perkDef)
		{
			BattleTriggers.RegisterGearPerkEffect(player, gear, perkDef);
		}

		// ================================================================================================================
		// XpToNextLevelString
		public string XpToNextLevelString
		{
			// The remaining XP is truncated toward zero before it is formatted.
			get { return ((int)GetXpToNextLevel()).ToString(); }
		}

		// ================================================================================================================
		// PotionCapacity
		public int PotionCapacity
		{
			// The base capacity from the game definition plus the truncated IncreasePotionCapacity
			// attribute of the current player.
			get { return Game.def.potionCapacity + (int)(currentPlayer.GetAttributeValue(Attrib.IncreasePotionCapacity)); }
		}
	}
}
