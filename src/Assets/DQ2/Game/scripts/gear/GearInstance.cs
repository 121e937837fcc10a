/*
 * Holds one owned piece of gear as a serialized record of definition id, rarity, level, upgrade
 * count, random roll and up to three perk ids, and computes stats, prices and UI text from it on
 * demand. The first read of GearDef loads the definition and runs InitializePerks, which rebuilds
 * the perk lists and then the whole Attributes set through SetAttributes. Base stats come from
 * DoAttributeCalculation for each gear type, with perk bonuses added on top. All shop prices start
 * from the level-and-roll formula in GetMerchantBuyCost, and the remaining members answer the
 * inventory and loot-drop interfaces.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CALNEVEL {
  [Serializable]
  public class GearInstance : IInventoryItem, ILootDrop {
    /// <summary>
    /// Upper bound used by CanEquip: a legendary set exception stops applying once this many
    /// legendaries are already equipped.
    /// </summary>
    public const int MAX_LEGENDARY_SET_SIZE = 5;
    //----------------------------------------------------------------
    // pub fields
    //----------------------------------------------------------------
    public long id;
    /// <summary>
    /// Lazily resolves the definition from gearDefId and builds perks and attributes on the first
    /// access. _gearDef is assigned before InitializePerks runs, so the GearDef reads inside
    /// SetAttributes get the cached value instead of re-entering this branch.
    /// </summary>
    public GearDef GearDef {
      get {
        if (_gearDef == null) {
          _gearDef = DefManager.GetGearDef(gearDefId);
          InitializePerks();
        }
        return _gearDef;
      }
    }
    public int gearDefId;
    public Rarity rarity;
    public int level;
    public int upgradeLevel;
    /// <summary>
    /// Used as a percentage: divided by 100 to pick a point between the minimum and maximum stat,
    /// and to scale the random part of the price.
    /// </summary>
    public int randomRoll;
    /// <summary>
    /// Perk ids of -1 mark an empty perk slot; AddGearPerkAttributes skips them, and
    /// GetPerkRerollGemCost skips any negative id.
    /// </summary>
    public int perk1DefId;
    public int perk2DefId;
    public int perk3DefId;
    public int createdAtUnixTime;
    /// <summary>
    /// Maps each attribute to the levelModifier values of every perk touching it, one entry per
    /// perk attribute; InitializePerks rebuilds it.
    /// </summary>
    public Dictionary<Attrib, List<float>> gearPerkAttributeModifiers;
    public bool savedToInventory;

    //----------------------------------------------------------------
    // NON-serialized pub fields
    //----------------------------------------------------------------
    [NonSerialized]
    public bool fromLevelUp; //This flag, when set to True, will cause ScreenGearReward to sent its server request to add this gear.
    [NonSerialized]
    public bool activeServerRequest; //this flag gets set to True when we're waiting for a server response (prevents extra requests from being sent).
    [NonSerialized]
    public CmpInventoryItem cmpInventoryItem;
    [NonSerialized]
    private GearDef _gearDef;
    [NonSerialized]
    public List<GearPerkDef> perkDefs;
    [NonSerialized]
    public Attributes attributes;
    [NonSerialized]
    public bool isNew;

    /// <summary>
    /// Serialized, unlike the flags above, so a shop listing stays marked after saving.
    /// </summary>
    public bool inMerchantShop;

    /// <summary>
    /// Missing perk definitions are skipped rather than stored as nulls. When two perks touch the
    /// same attribute, their modifiers are appended to one shared list; for example, Defense on
    /// both perk 1 and perk 3 gives a two-element list. The attributes are then recomputed so the
    /// perk bonuses take effect.
    /// </summary>
    public void InitializePerks() {
      //setup large perks
      GearPerkDef perk1 = DefManager.GetGearPerkDef(perk1DefId);
      GearPerkDef perk2 = DefManager.GetGearPerkDef(perk2DefId);
      GearPerkDef perk3 = DefManager.GetGearPerkDef(perk3DefId);
      perkDefs = new List<GearPerkDef>();
      if (perk1 != null) {perkDefs.Add(perk1);}
      if (perk2 != null) {perkDefs.Add(perk2);}
      if (perk3 != null) {perkDefs.Add(perk3);}
      gearPerkAttributeModifiers = new Dictionary<Attrib, List<float>>();
      for(var i=0; i<perkDefs.Count; ++i) {
        for(var j=0; j<perkDefs[i].attributes.Length; ++j) {
          GearPerkAttributeDef attDef = perkDefs[i].attributes[j];
          List<float> floatModifiers = null;
          if(!gearPerkAttributeModifiers.TryGetValue(attDef.attribute, out floatModifiers)) {
            floatModifiers = new List<float>();
            gearPerkAttributeModifiers.Add(attDef.attribute, floatModifiers);
          }
          floatModifiers.Add(attDef.levelModifier);
        }
      }
      RefreshAttribs();
    }

    public void RefreshAttribs() {
      SetAttributes( DefManager.GetGlobalGearValues() );
    }

    public bool InMerchantShop() {
     return inMerchantShop;
    }

    public Sprite ExtractSpriteInst() {
      return UI.ExtractSpriteFromAtlas(Game.Def.uiAtlas, GetIconSpriteName());
    }

    public void SetFromMerchantShop() {
      inMerchantShop = true;
    }

    public MerchantItemType GetMerchantType() {
      return MerchantItemType.Gear;
    }

    public string RarityString {
      get {
        return RarityExtensions.LocalizedName(rarity); 
      }
    }

    public bool IsAccessory {
      get {
        return this.GearDef.type == GearType.Accessory;
      }
    }

    /// <summary>
    /// Fills a gear details panel: name, frame and description first, then the type-specific
    /// primary stat, then, only on panels that have comparison arrows, the up or down arrows
    /// against the gear the class currently has equipped.
    /// </summary>
    public void SetUIInfoDetails(UIDetailsRefs refs, CharacterClassInst classInst) {
      refs.attackTypeIcon.alpha = 1;
      this.SetNameFrameIconDesc(refs);

      if (refs.upgradeVal != null) {
        GlobalGearValues globalGearValues = DefManager.GetGlobalGearValues();
        // Example: upgradeLevel 3 with a maximum of 5 shows "3/5" and a fill of 0.6.
        refs.upgradeVal.text = upgradeLevel.ToString() + "/" + globalGearValues.maxGearUpgradeCount.ToString();
        refs.upgradeFill.fillAmount = upgradeLevel / (float)globalGearValues.maxGearUpgradeCount;
      }

      if (this.GearDef.type == GearType.Weapon) {
        this.SetWeaponAtkDpsAndType(refs);
      } else if (this.GearDef.type == GearType.Armor || this.GearDef.type == GearType.Helmet) {
        //get attribute
        this.HideElementalIcon(refs);
        int attrVal = Mathf.RoundToInt( attributes.GetAttributeValue(Attrib.Defense) );
        refs.atkAmount.text = attrVal.ToString();
        refs.atkLabel.text = LocalizationManager.GetText("ui_common_def");
        refs.dpsAmount.text = string.Empty;
        refs.dpsLabel.text = string.Empty;
      } else if (this.GearDef.type == GearType.Accessory) {
        this.HideElementalIcon(refs);
        if (this.GearDef.displayAttrib != GearPrimaryDisplayAttrib.None) {
          Attrib accessoryAttrib = (Attrib)this.GearDef.displayAttrib;
          int attrVal = Mathf.RoundToInt( attributes.GetAttributeValue(accessoryAttrib) );
          refs.atkAmount.text = attrVal.ToString();
          refs.atkLabel.text = LocalizationManager.GetText("ui_common_" + this.GearDef.displayAttrib.ToString().ToLower());
        } else {
          refs.atkAmount.text = string.Empty;
          refs.atkLabel.text = string.Empty;
        }
        refs.dpsAmount.text = string.Empty;
        refs.dpsLabel.text = string.Empty;
      } else {
         this.HideElementalIcon(refs);
         refs.atkAmount.text = string.Empty;
         refs.atkLabel.text = string.Empty;
         refs.dpsAmount.text = string.Empty;
         refs.dpsLabel.text = string.Empty;
      }

      // Panels without comparison arrows stop here, after the stat text is set.
      if (refs.attackArrowSprite == null)
      {
        return;
      }

      // Each arrow is active only when its stat text was filled in above; armor, helmets and
      // accessories leave the DPS text empty.
      refs.attackArrowSprite.gameObject.SetActive(!string.IsNullOrEmpty(refs.atkAmount.text));
      refs.dpsArrowSprite.gameObject.SetActive(!string.IsNullOrEmpty(refs.dpsAmount.text));

      // Armor and helmets compare DEF against the matching equipped piece; every other type,
      // accessories included, compares ATK against the equipped weapon. The enum cast below
      // converts by numeric value.
      DisplayAttrib relevantAttrib = DisplayAttrib.ATK;
      GearInstance relevantGear = classInst.GetWeapon();
      if (this.GearDef.type == GearType.Armor)
      {
        relevantAttrib = DisplayAttrib.DEF;
        relevantGear = classInst.GetArmor();
      }
      else if (this.GearDef.type == GearType.Helmet)
      {
        relevantAttrib = DisplayAttrib.DEF;
        relevantGear = classInst.GetHelmet();
      }
      Attrib specificAttrib = (Attrib)relevantAttrib;

      // Stores in each gear's own DPS attribute the player's DPS as it would be with that gear, so
      // this gear and the equipped one are compared on equal terms.
      Attributes playerAttribsWithNewGear = Game.player.GetPlayerAttributesWithOtherGear(this);
      attributes.SetBaseValue(Attrib.DPS, playerAttribsWithNewGear.GetAttributeValue(Attrib.DPS));
      if(relevantGear != null)
      {
        Attributes playerAttribsWithRelevantGear = Game.player.GetPlayerAttributesWithOtherGear(relevantGear);
        relevantGear.attributes.SetBaseValue(Attrib.DPS, playerAttribsWithRelevantGear.GetAttributeValue(Attrib.DPS));
      }
      float newAttackValue = attributes.GetAttributeValue(specificAttrib);
      float comparisonAttackVal = (relevantGear != null) ? relevantGear.attributes.GetAttributeValue(specificAttrib) : 0;
      float newDpsValue = attributes.GetAttributeValue(Attrib.DPS);
      float comparisonDpsVal = (relevantGear != null) ? relevantGear.attributes.GetAttributeValue(Attrib.DPS) : 0;
      bool isAttackHigher = newAttackValue > comparisonAttackVal;
      bool isDpsHigher = newDpsValue > comparisonDpsVal;
      // Lower shows the decrease icon, higher shows the increase icon, and an exact tie leaves the
      // sprite name empty, which hides the attack arrow through alpha 0.
      string currentAtkArrowName = (newAttackValue < comparisonAttackVal)
        ? "icon_attr_decrease"
        : (isAttackHigher) ? "icon_attr_increase" : string.Empty;
      string currentDpsArrowName = (newDpsValue < comparisonDpsVal)
        ? "icon_attr_decrease"
        : (isDpsHigher) ? "icon_attr_increase" : string.Empty;

      refs.attackArrowSprite.spriteName = currentAtkArrowName;
      refs.attackArrowSprite.alpha = string.IsNullOrEmpty(refs.attackArrowSprite.spriteName) ? 0 : 1f;
      refs.dpsArrowSprite.spriteName = currentDpsArrowName;

      float arrowXBuffer = 3f;
      float arrowYAdjust = 1.5f;
      bool hasAttributeIcon = !string.IsNullOrEmpty(refs.attackTypeIcon.spriteName);
      // The resting arrow position sits past the amount label's width, or past the attack-type
      // icon when one is shown, and each tween moves from there by +arrowYAdjust when the stat is
      // higher or -arrowYAdjust otherwise.
      Vector3 hiddenAtkArrowPosition = refs.atkAmount.transform.localPosition.ModXY(
        refs.atkAmount.width + arrowXBuffer + 2.0f,
        -arrowYAdjust 
      );
      if (hasAttributeIcon)
      {
        refs.attackTypeIcon.alpha = 1f;
        hiddenAtkArrowPosition = refs.attackTypeIcon.transform.localPosition.ModXY(
          refs.attackTypeIcon.width + arrowXBuffer,
          0
        );
      }
      else
      {
        refs.attackTypeIcon.alpha = 0f;
      }
      Vector3 shownAtkArrowPosition = refs.atkAmount.transform.localPosition;
      shownAtkArrowPosition = isAttackHigher
        ? hiddenAtkArrowPosition.ModY(arrowYAdjust)
        : hiddenAtkArrowPosition.ModY(-arrowYAdjust);


      // The DPS arrow starts from a fixed x of 75 rather than from the label width.
      Vector3 hiddenDpsArrowPosition = refs.dpsAmount.transform.localPosition.SetX(75);
      Vector3 shownDpsArrowPosition = refs.dpsAmount.transform.localPosition;
      shownDpsArrowPosition = isDpsHigher
        ? hiddenDpsArrowPosition.ModY(arrowYAdjust)
        : hiddenDpsArrowPosition.ModY(-arrowYAdjust);


      refs.attackArrowTween.animationCurve = Game.Def.curves.playerStatArrow;
      refs.dpsArrowTween.animationCurve = Game.Def.curves.playerStatArrow;

      refs.attackArrowTween.from = hiddenAtkArrowPosition;
      refs.attackArrowTween.to = shownAtkArrowPosition;
      refs.dpsArrowTween.from = hiddenDpsArrowPosition;
      refs.dpsArrowTween.to = shownDpsArrowPosition;

      // Rewinds both tweens so the arrows replay from their starting positions each time the panel
      // is refilled.
      refs.attackArrowTween.ResetToBeginning();
      refs.dpsArrowTween.ResetToBeginning();
    }

    private void HideElementalIcon(UIDetailsRefs refs) {
      refs.attackTypeIcon.spriteName = string.Empty;
      refs.attackTypeIcon.alpha = 0;
    }

    /// <summary>
    /// Fills the localized description template's {RARITY}, {LEVEL} and {GEARTYPE} placeholders.
    /// The subtype name is wrapped in color markup when the current player class cannot equip that
    /// subtype.
    /// </summary>
    public void SetNameFrameIconDesc(UIDetailsRefs refs) {
      refs.nameLabel.text = GetLootDropName();
      refs.nameTinyLabel.Color = RarityExtensions.GetRarityColorType(rarity);
      refs.nameTinyLabel.Stroke = RarityExtensions.GetRarityStrokeType(rarity);
      refs.icon.spriteName = this.GetIconSpriteName();
      refs.frame.spriteName = this.GetFrameIconSpriteName();

      string localizedText = LocalizationManager.GetText("ui_gear_details_gear_description");
      localizedText = localizedText.Replace("{RARITY}", this.RarityString);
      localizedText = localizedText.Replace("{LEVEL}", this.level.ToString());
      bool canEquipGear = Game.player.ClassInst.CanEquipGearSubtype(this.GearDef.subtype); 
      string subTypeColorStart = canEquipGear ? string.Empty : "[EC5555]";
      string subTypeColorLast = canEquipGear ? string.Empty : "[-]";
      localizedText = localizedText.Replace("{GEARTYPE}", subTypeColorStart + this.GearDef.SubtypeString + subTypeColorLast);
                                      
      refs.descLineOne.text = localizedText;
      if (refs.descLineTwo != null) {
        refs.descLineTwo.text = string.Empty;
      }
      refs.icon.MakePixelPerfect();
    }

    /// <summary>
    /// Shows the rounded Damage value as ATK, places the damage-type icon just after the printed
    /// width of that number, and derives DPS from the rounded ATK.
    /// </summary>
    public void SetWeaponAtkDpsAndType(UIDetailsRefs refs) {
      refs.atkLabel.text = LocalizationManager.GetText("ui_common_atk");
      int atkInt = Mathf.RoundToInt( attributes.GetAttributeValue(Attrib.Damage) );
      refs.atkAmount.text = atkInt.ToString();

      Vector2 attkValuePrintedSize = refs.atkAmount.printedSize;
      refs.attackTypeIcon.spriteName = (this.GearDef.damageSubtype != DamageSubtype.None)
          ? this.GearDef.DamageSubtypeIcon : string.Empty;
      if (string.IsNullOrEmpty(refs.attackTypeIcon.spriteName)) {
        refs.attackTypeIcon.alpha = 0;
      }
      Vector3 tempTypeIconPos = refs.attackTypeIcon.transform.localPosition;
      tempTypeIconPos.x = refs.atkAmount.transform.localPosition.x + attkValuePrintedSize.x;
      refs.attackTypeIcon.transform.localPosition = tempTypeIconPos;

      refs.dpsLabel.text = LocalizationManager.GetText("ui_common_dps");
      WeaponBaseStats stats = DefManager.GetGlobalGearValues().GetWeaponSubtypeStats(this.GearDef.subtype);
      // DPS is the rounded attack divided by the subtype's attackRate, rounded again; for example,
      // ATK 120 with attackRate 2 shows 60.
      float dpsVal = Mathf.RoundToInt(atkInt /stats.attackRate);
      refs.dpsAmount.text = dpsVal.ToString();
    }

    /// <summary>
    /// Flags the gear as new when local data holds a gear notification for this instance id.
    /// </summary>
    public void Initialize() {
      if (this.GearDef == null) return;
      if (Game.localDataInstance.CheckForNotification(id, NotificationType.Gear)) {
        isNew = true;
      }
    }

    public bool HasPerkId(int id) {
      return (perk1DefId == id || perk2DefId == id || perk3DefId == id);
    }

    /// <summary>
    /// Price = baseCost + (level-1) * gearLvGrowth * rarity multiplier, plus a random share of that
    /// level part. Example: baseCost 100, level 11, growth 5, multiplier 2 gives 100; with
    /// gearCostRandMod 20 and randomRoll 50, the extra is 100*0.2*0.5 = 10, so 210 after
    /// truncation. A level-1 item costs only its baseCost.
    /// </summary>
    public virtual int GetMerchantBuyCost() {
      //scale based on level 
      GearShopCostValues costVals = DefManager.GetGlobalGearValues().costValues;
      float currentLevelVal = (level - 1) * costVals.gearLvGrowth * costVals.GetRarityMult(GetRarity());
      float extraAddRandomness = currentLevelVal * (costVals.gearCostRandMod / 100f * (randomRoll / 100f));
      return (int)(GearDef.baseCost + currentLevelVal + extraAddRandomness);
    }

    public virtual bool CostsGemsForMerchant() {
      return this.GearDef.costsGems;
    }

    /// <summary>
    /// Converts the gold price to gems, rounding up: 210 gold at 50 gold per gem costs 5 gems.
    /// </summary>
    public virtual int GetMerchantGemBuyCost() {
      int goldCost = GetMerchantBuyCost();
      GearShopCostValues costVals = DefManager.GetGlobalGearValues().costValues;
      int gemCost = Mathf.CeilToInt((float)goldCost / (float)costVals.goldPerGem);
      return gemCost;
    }

    /// <summary>
    /// Returns -1 when no merchant screen content is loaded. Otherwise the price is sellRate
    /// percent of the buy price, truncated and never below 1; for example, 25 percent of 210 gives
    /// 52.
    /// </summary>
    public int GetMerchantSellCost() {
      if (ScreenShop.content == null || ScreenShop.content.merchantDef == null)
        return -1;
      float buyForCost = GetMerchantBuyCost();
      GearShopCostValues costVals = DefManager.GetGlobalGearValues().costValues;
      int sellCost = (int)(costVals.sellRate/100f * buyForCost);
      return Mathf.Max(1, sellCost);
    }
    
    /// <summary>
    /// Adds every attribute value below Attrib.Size except Damage into the given set, so a weapon's
    /// damage is not merged into the target's totals.
    /// </summary>
    public void ApplyAttributes(Attributes otherAttributes) {
      for (var i=0; i<(int)Attrib.Size; ++i) {
        Attrib attrib = (Attrib)i;
        if (attrib == Attrib.Damage)
          continue;
        float val = attributes.GetAttributeValue(attrib);
        otherAttributes.AddToAttribute(attrib, val);
      }
    }
    
    /// <summary>
    /// Starts from a new Attributes object, so repeated calls rebuild the stats instead of stacking
    /// perk bonuses. The type-specific base stat is set first and the three perk slots are applied
    /// after it.
    /// </summary>
    public void SetAttributes(GlobalGearValues gearValues) {

      attributes = new Attributes();
      if (this.GearDef.type == GearType.Armor) {
        this.SetArmorAttributes(gearValues);
      } else if (this.GearDef.type == GearType.Weapon) {
        this.SetWeaponAttributes(gearValues);
      } else if (this.GearDef.type == GearType.Helmet) {
        this.SetHelmetAttributes(gearValues);
      } else if (this.GearDef.type == GearType.Accessory) {
        this.SetAccessoryAttribues(this.GearDef, gearValues);
      }
	    
	    this.AddGearPerkAttributes(perk1DefId);
	    this.AddGearPerkAttributes(perk2DefId);
	    this.AddGearPerkAttributes(perk3DefId);
	    
    }
    
    /// <summary>
    /// Each perk attribute grows linearly with gear level: base 5, growth 0.5 at level 11 gives 10.
    /// Multiplier-style perk attributes go in as final bonuses and the rest as raw bonuses.
    /// </summary>
    private void AddGearPerkAttributes(int perkDefId) {
      if (perkDefId == -1) {return;}
      
      GearPerkDef perkDef = DefManager.GetGearPerkDef(perkDefId);
      if (perkDef == null) {return;}
      
      for (int i = 0; i < perkDef.attributes.Length; i++) {
        GearPerkAttributeDef gearPerkAttribute = perkDef.attributes[i];
        
        //pass all clamping to GetAttributeValue()
        float val = gearPerkAttribute.baseValue + (gearPerkAttribute.growthValue * (this.level - 1));
        if (gearPerkAttribute.applyToGearAsMultiplier) {
          FinalAttributeBonus bonus = new FinalAttributeBonus(gearPerkAttribute.attribute,
            0f, val, float.MinValue, false);
          attributes.AddFinalBonus(bonus);
        } else {
          RawAttributeBonus bonus = new RawAttributeBonus(gearPerkAttribute.attribute, val, 0f, false);
          attributes.AddRawBonus(bonus);
        }
      }
    }
    
    private void SetWeaponAttributes(GlobalGearValues gearValues) {
      WeaponBaseStats stats = gearValues.GetWeaponSubtypeStats(this.GearDef.subtype);
      
      this.DoAttributeCalculation(
        Attrib.Damage, stats.baseValue, gearValues.baseWeaponGrowth,
        gearValues.damageRangeMultiplier, gearValues.rarityGrowth);
    }
    
    private void SetArmorAttributes(GlobalGearValues gearValues) {
      ArmorBaseStats stats = gearValues.GetArmorSubtypeStats(this.GearDef.subtype);
      this.DoAttributeCalculation(
        Attrib.Defense, stats.baseValue, gearValues.baseArmorGrowth,
        gearValues.armorDefenseRangeMultiplier, gearValues.rarityGrowth);
    }
    
    private void SetHelmetAttributes(GlobalGearValues gearValues) {
      HelmetBaseStats stats = gearValues.GetHelmetSubtypeStats(this.GearDef.subtype);
      
      this.DoAttributeCalculation(
        Attrib.Defense, stats.baseValue, gearValues.baseHelmetGrowth, 
        gearValues.helmetDefenseRangeMultiplier, gearValues.rarityGrowth);
    }
    
    /// <summary>
    /// Accessories get a base stat only when their definition names a display attribute and stats
    /// exist for it; otherwise only perk bonuses apply.
    /// </summary>
    private void SetAccessoryAttribues(GearDef gearDef, GlobalGearValues gearValues) {
      if (gearDef.displayAttrib != GearPrimaryDisplayAttrib.None) {
        AccessoryBaseStats stats = gearValues.GetAccessoryStats(gearDef.displayAttrib);
        if (stats != null) {
          Attrib accessoryAttrib = (Attrib)gearDef.displayAttrib;
          this.DoAttributeCalculation(accessoryAttrib, stats.baseValue, gearValues.baseAccessoryGrowth,
            gearValues.accessoryRangeMultiplier, gearValues.rarityGrowth);
        }
      }
    }
    
    /// <summary>
    /// Computes a stat as a point within a range that scales with rarity and the clamped power
    /// level. Example: base 10, rarityGrowth 0.25, rarity index 2 gives a multiplier of 1.5 and a
    /// minimum base of 15; growth 0.1 adds 1.5 per level, so a clamped level of 5 gives a maximum
    /// of 21. A range multiplier of 0.2 sets the minimum to 16.8, and randomRoll 50 yields 18.9.
    /// </summary>
    private void DoAttributeCalculation(Attrib attribute, float gearBaseValue, float gearGrowthValue, 
    float minRangeMultiplier, float rarityGrowth) {
        
      //Legendary shares the same id as epic (makes dropping more legendary items simpler).
      //That being said, we need to lower the indexing by 1 when using legendary rarity.
      int rarityIndex = (int)rarity;
      if (rarity == Rarity.Legendary) {
        rarityIndex--;
      }
        
      float rarityMult = 1.0f + (rarityGrowth * rarityIndex);
      float gearBaseMin = gearBaseValue * rarityMult;

      float growthAmount = gearBaseValue * gearGrowthValue * rarityMult;
      // Uses the player's clamping of this gear's level, not the raw level, so the stat depends on
      // current player state.
      int playerLevel = Game.player.ClampedPowerLevelVal(level);
      float gearGrowthMax = gearBaseMin + (growthAmount * (playerLevel - 1));
      float gearGrowthMin = gearGrowthMax * (1.0f - minRangeMultiplier);
      float percentOfRange = (randomRoll / 100.0f);
      float val = Mathf.Lerp(gearGrowthMin, gearGrowthMax, percentOfRange);
      
      attributes.SetBaseValue(attribute, val);
    }

    /// <summary>
    /// Uses the same formula as GetMerchantBuyCost with no merchant-screen check. The buy price is
    /// truncated to an int before the sell rate is applied.
    /// </summary>
    public int GetGoldSellCost() {
      GearShopCostValues costVals = DefManager.GetGlobalGearValues().costValues;
      float currentLevelVal = (level - 1) * costVals.gearLvGrowth * costVals.GetRarityMult(GetRarity());
      float extraAddRandomness = currentLevelVal * (costVals.gearCostRandMod / 100f * (randomRoll / 100f));
      int buyForCost = (int)(GearDef.baseCost + currentLevelVal + extraAddRandomness);
      int sellCost = (int)(costVals.sellRate/100f * buyForCost);
      return Mathf.Max(1, sellCost);      
    }

    /// <summary>
    /// Charges only for perks that differ from the definition's three base perk types, adding the
    /// reroll cost for each such perk's rarity. Negative or unresolved ids cost nothing, and the
    /// same custom id held in two slots is counted twice.
    /// </summary>
    public int GetPerkRerollGemCost() {      
      var gemCost = 0;
      GlobalGearValues globalGearValues = DefManager.GetGlobalGearValues();
      int[] perkDefIds = new int[] {perk1DefId, perk2DefId, perk3DefId};
      List<int> basePerkIds = new List<int>(){GearDef.perkType1, GearDef.perkType2, GearDef.perkType3};
      for (int i = 0; i < perkDefIds.Length; ++i) {
        int perkDefId = perkDefIds[i]; 
        GearPerkDef def = DefManager.GetGearPerkDef(perkDefId);
        if (perkDefId < 0 || def == null) {
          continue;
        }
        bool isCustomPerk = basePerkIds.IndexOf(perkDefId) == -1;
        if (!isCustomPerk) {
          continue;
        }
        gemCost += globalGearValues.GetPerkRerollGemCost(def.rarity);
      }
      return gemCost;
    }

    /// <summary>
    /// Example: a buy price of 210 with a multiplier of 0.5 gives 105, rounded down and never below
    /// 1.
    /// </summary>
    public int GetUpgradeGoldCost() {
      float cost = GetMerchantBuyCost();
      var value = DefManager.GetGlobalGearValues().gearUpgradeCostMult;
      int convertedVal = Mathf.FloorToInt(cost * value);
      return Mathf.Max(1, convertedVal);
    }

    /// <summary>
    /// Both limits must still have room: level below the upgrade table's maximum level and upgrade
    /// count below the maximum upgrade count.
    /// </summary>
    public bool CanUpgrade() {
      GlobalGearValues values = DefManager.GetGlobalGearValues();
      return this.level < values.gearUpgradeDefs.maxLevel && this.upgradeLevel < values.maxGearUpgradeCount;
    }

    //---------------------------------------------------------------- 
    // IInventoryItem
    //----------------------------------------------------------------
    public string GetFrameIconSpriteName() {
      return this.GearDef.FrameSpriteName;
    }
    
    public string GetIconSpriteName() {
      if (this.GearDef == null) {
        this.Initialize();
      }
      return this.GearDef.IconSpriteName;
    }

    public bool IsEquipped(CharacterClassInst character) {
      return character.IsGearCurrentlyEquipped(this);
    }

    public void Equip(CharacterClassInst character, EquipSlotType equipSlotType, int slotIndex) {
      character.Equip(equipSlotType, slotIndex, this.id);
    }

    /// <summary>
    /// Searches only the slots of this gear's own type and clears the first slot holding this
    /// instance id.
    /// </summary>
    public void Unequip(CharacterClassInst character) {
      var equipSlots = character.GetEquipSlotsOfType(this.GetEquipSlotType());
      for (var i=0; i<equipSlots.Length; ++i) {
        var equipSlot = equipSlots[i];
        if (character.IsEquipped(equipSlot.slotType, equipSlot.slotIndex, this.id)) {
          character.Unequip(equipSlot.slotType, equipSlot.slotIndex);
          break;
        }
      }
    }

    public int GetOwnedCount() {
      return 1;
    }

    public int GetBaseLevel(CharacterClassInst character) {
      return level;
    }

    public int GetModifiedLevel(CharacterClassInst character) {
      return GetBaseLevel(character);
    }

    /// <summary>
    /// The returned flag depends only on whether the class can use the subtype and whether the gear
    /// is already equipped. The legendary limit reaches the caller only through
    /// equipRuleViolationText.
    /// </summary>
    public bool CanEquip(CharacterClassInst character, out string equipRuleViolationText) {
      var allowEquipping = false;
      equipRuleViolationText = string.Empty;
      if (this.rarity == Rarity.Legendary) {
        List<GearInstance> allLegendariesEquipped = new List<GearInstance>();
        List<int> gearSetIdsEquipped = new List<int>();
        List<GearInstance> equippedGear = character.GetEquippedGear();
        for (var i=0; i<equippedGear.Count; ++i) {
          GearInstance gear = equippedGear[i];
          if (gear == null) {continue;}
          if (gear.rarity != Rarity.Legendary) {continue;}
          if (!gearSetIdsEquipped.Contains(gear.GearDef.gearSetId)) {
            gearSetIdsEquipped.Add(gear.GearDef.gearSetId);
          }
          allLegendariesEquipped.Add(gear);
        }
        // The set exception holds only when every equipped legendary shares one non-negative set
        // id that matches this gear's. For example, with a limit of 2, two equipped set-7
        // legendaries still allow a third set-7 piece, while legendaries from mixed sets produce
        // the rule text.
        var weAreOnlySetEquipped = gearSetIdsEquipped.Count == 1 
          && gearSetIdsEquipped[0] >= 0
          && this.GearDef.gearSetId == gearSetIdsEquipped[0];
        if (allLegendariesEquipped.Count >= Game.def.maxLegendaryEquipment) {
          if (!weAreOnlySetEquipped || allLegendariesEquipped.Count >= MAX_LEGENDARY_SET_SIZE) {
            equipRuleViolationText = LocalizationManager.GetText("ui_legendary_rule")
              .Replace("{LEGENDARY_LIMIT}", Game.def.maxLegendaryEquipment.ToString());
          }
        }
      }

      bool canEquipForSubtype = character.CanEquipGearSubtype(GearDef.subtype);
      if(canEquipForSubtype) {
          allowEquipping = !this.IsEquipped(character);
      }
      return allowEquipping;
    }

    /// <summary>
    /// Only the four gear types map to slots; every other type yields None, so Item, Ability and
    /// Tool are never returned.
    /// </summary>
    public EquipSlotType GetEquipSlotType() {
      if (this.GearDef.type == GearType.Weapon) {
        return EquipSlotType.Weapon;
      } else if (this.GearDef.type == GearType.Armor) {
        return EquipSlotType.Armor;
      } else if (this.GearDef.type == GearType.Helmet) {
        return EquipSlotType.Helmet;
      } else if (this.GearDef.type == GearType.Accessory) {
        return EquipSlotType.Accessory;
      }
      return EquipSlotType.None;
    }

    public Rarity GetRarity() {
      return this.rarity;
    }

    public bool IsNew(CharacterClassInst character) {
      return isNew;
    }

    public void ClearNewFlag(CharacterClassInst character) {
      isNew = false;
    }

    public bool HasEquipMode() {
      return IsAccessory; //the 1 accessory rule will auto -switch between equipped states
    }

    public int GetCreationUnixTime() {
      return createdAtUnixTime;
    }
	
	  public bool ShowTrashIcon() {
	    return true;
	  }
	  
	  public bool ShowDetailsIcon() {
  	  return true;
	  }

	  public UIAnimationType GetOverlayAnimation() {
	    //example, if gear has a timer on it, return Timer!
	    return UIAnimationType.NONE;
	  }

	  public string GetCountdownTimeLeft() {
	    return string.Empty;
	  }

	  public float GetCountdownPercentLeft() {
	    return 0f;
	  }
	  
	  public bool HasUITick() {
	    return false;
	  }

    /// <summary>
    /// Builds text such as "ATK: 120" from the localized stat name and the rounded value. An
    /// accessory without a display attribute shows its name instead, and any other type returns an
    /// empty string.
    /// </summary>
    public string GetItemName() {
      string text = string.Empty;
      DisplayAttrib statDisplayAttrib = DisplayAttrib.NONE;
      if (this.GearDef.type == GearType.Weapon) {
        statDisplayAttrib = DisplayAttrib.ATK;
      } else if (this.GearDef.type == GearType.Armor) {
        statDisplayAttrib = DisplayAttrib.DEF;
      } else if (this.GearDef.type == GearType.Helmet) {
        statDisplayAttrib = DisplayAttrib.DEF;
      } else if (this.GearDef.type == GearType.Accessory) {
        if (this.GearDef.displayAttrib != GearPrimaryDisplayAttrib.None) {
          statDisplayAttrib = (DisplayAttrib)this.GearDef.displayAttrib;
        } else {
          text = this.GearDef.Name;
        }
      }

      if (statDisplayAttrib != DisplayAttrib.NONE) {
        string statName = LocalizationManager.GetText("ui_common_" + statDisplayAttrib.ToString().ToLower());
        int atkOrDefVal = Mathf.RoundToInt( attributes.GetAttributeValue((Attrib)statDisplayAttrib) );
        text = statName + ": " + atkOrDefVal;
      }
      return text;
    }

    //---------------------------------------------------------------- 
    // ILootDrop
    //----------------------------------------------------------------
    public long GetEquipInstanceId() {
      return this.id;
    }

    public LootDropType GetLootDropType() {
      return LootDropType.Gear;
    }

    public string GetLootDropName() {
      return this.GearDef.Name;
    }

    /// <summary>
    /// A gear set id other than -1 overrides the rarity colors with the GearSetGreen style; the
    /// three methods below follow the same rule.
    /// </summary>
    public Color GetLootDropNameColor() {
      return (this.GearDef.gearSetId != -1)
        ? UI.Style.GetLabelColor(UILabelColorType.GearSetGreen).color
        : RarityExtensions.GetRarityColor(this.rarity);
    }

    public UILabelColorType GetLootDropNameColorType() {
      return (this.GearDef.gearSetId != -1)
        ? UILabelColorType.GearSetGreen
        : RarityExtensions.GetRarityColorType(this.rarity);
    }

    public Color GetLootDropNameEffectColor() {
      return (this.GearDef.gearSetId != -1)
      ? UI.Style.GetLabelStrokeColor(UILabelStrokeType.GearSetGreen).color
      : RarityExtensions.GetRarityStrokeColor(this.rarity);
    }

    public UILabelStrokeType GetLootDropNameStrokeType() {
      return (this.GearDef.gearSetId != -1)
      ? UILabelStrokeType.GearSetGreen
      : RarityExtensions.GetRarityStrokeType(this.rarity);
    }

    public string GetLootDropIconSpriteName() {
      return this.GearDef.LootIconSpriteName;
    }

    /// <summary>
    /// Appends the localized level text with {LEVEL} filled in, separated from the name by " - ".
    /// </summary>
    public string GetLootDropMiniLootName() {
        return this.GearDef.Name + " - " + LocalizationManager.GetText("ui_common_level")
        .Replace("{LEVEL}", this.level.ToString());
    }

    public int GetMerchantDefId() {
      return this.gearDefId;
    }

    public Rarity GetLootDropRarity() {
      return this.GetRarity();
    }

    public UIAtlas GetLootDropBigIconAtlas() {
      return Game.Def.uiAtlas; 
    }

    public string GetLootDropBigIconSpriteName() {
      return this.GetIconSpriteName(); 
    }
  }
}
