/*
 * Handles the player's perk and weapon-hit logic when an attack happens. Perk hooks on equipped
 * gear run first, followed by a long series of independent random rolls driven by attribute values
 * that spawn bombs, projectiles and battle effects. Some of these rolls are gated by counters or
 * cooldown timers kept in fields. The weapon hit box is loaded from per-frame collider data for
 * weapon, ability or super animations, and clearing it resets the per-swing hit tracking. Static
 * helpers equip or remove gear by setting a gear def, and the dodge chance is built by summing
 * several attribute bonuses.
 */
using System;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
    public partial class Player : Actor
    {
        /// <summary>
        /// Applies passive gear perks specific to an attack that just happened.
        /// </summary>
        private void CheckAttackEffects()
        {
            // The class instance is fetched once so every gear item is judged as equipped or not
            // for the same current class.
            CharacterClassInst classInst = PlayerManager.CurrentClassInst;
            //Check all equipped gear to see if any of them have gear perks that active on attack
            for (int i = 0; i < Game.instance.currentGear.Count; i++)
            {
                GearInstance inst = Game.instance.currentGear[i];
                if (inst.IsEquipped(classInst))
                {
                    for (int j = 0; j < inst.perkDefs.Count; j++)
                    {
                        GearPerkDef perk = inst.perkDefs[j];
                        // Every perk on each equipped item receives the call, and the perk itself
                        // decides whether it reacts.
                        perk.HandleTimedAttackExecution(inst);
                    }
                }
            }

            //Check autobomb
            int bombChance = (int)GetAttributeValue(Attrib.AutoBombOnAttackChance);
            // The chance attribute is truncated to int before the roll, so 12.7 becomes 12. The
            // meteor, ragnarok, quake, solar flare and free-ability rolls below pass the float
            // value without truncation.
            if (Utils.Random.PassesRandomRoll(bombChance))
            {
                int bombDefId = (int)GetAttributeValue(Attrib.AutoBombOnAttackDefId);
                // The debug string is only logged if a battle item exists for the bomb def id.
                ThrowBomb(bombDefId, "AutoBombOnAttackChance");
            }


            //BOMBOLD ASSULT
            if (HasStatusEffect(StatusEffectType.BomboldAssault))
            {
                // Fuse time is a random float between 2 and 4 seconds.
                float time = UnityEngine.Random.Range(2f, 4f);
                // The bomb spawns at the player's head, and its explosion callback plays the perk
                // explosion effect at the blast point.
                BattleItemBomb bomb = BattleItem.SpawnBomb(Game.player, BattleItem.GetBattleItemPrefab(BattleItemType.BomboldBomb),
                    BattleItemType.BomboldBomb,Game.player.HeadPos,time,(Vector3 explosionPosition) =>
                    {
                        Game.CreateGenEffect(explosionPosition, GenEffectType.PerkExplosion);
                    },
                    (Monster monster) =>
                    {
                        if(!monster.IsAlive())
                        {
                            return;
                        }
                    });
                BomboldAssaultData values = Game.Def.battleEffectDefs.bomboldAssaultData;
                StatusEffect ste = Game.player.GetFirstStatusEffectOfType(StatusEffectType.BomboldAssault);
                // Damage is scaled by the level of the first BomboldAssault effect; the
                // HasStatusEffect check above is what makes that lookup return an effect.
                DamageData dmgData = values.damageData.GetGrowthClone(ste.level);
                bomb.SetDamageDataAndRadiusIncrease(dmgData, values.radiusIncrease);
            }

            //A chance to spawn a fireball 
            int fireballChance = (int)GetAttributeValue(Attrib.FireballOnMeleeAttackChance);
            if (Utils.Random.PassesRandomRoll(fireballChance))
            {
                // The projectile level comes from the attribute effect, separately from the chance
                // value that was just rolled.
                int fireballLevel = GetLevelForAttribEffect(Attrib.FireballOnMeleeAttackChance);
                ProjectileManager.CreateFireballProjectile(fireballLevel, transform.position, this);
            }

            //A chance to spawn a magic javelin above the player
            int javelinChance = (int)GetAttributeValue(Attrib.MagicJavelinOnMeleeAttackChance);
            if (Utils.Random.PassesRandomRoll(javelinChance))
            {
                int javelinLevel = GetLevelForAttribEffect(Attrib.MagicJavelinOnMeleeAttackChance);
                // The javelin is launched upward from the player's position.
                ProjectileManager.CreateProjectile(ProjectileType.MagicJavelin,javelinLevel, transform.position, this, Vector2.up);
            }


            //A Chance to spawn a meteor above the player
            float meteorChance = GetAttributeValue(Attrib.MeteorOnAttackChance);
            if (Utils.Random.PassesRandomRoll(meteorChance))
            {
                // Meteors spawn at a position computed relative to the player rather than at a
                // target.
                Vector3 pos = BattleEffect.GetSpawnPosRelativeToPlayer(this);
                int meteorLevel = GetLevelForAttribEffect(Attrib.MeteorOnAttackChance);
                Game.SpawnBattleEffect(BattleEffectType.Meteor, this, meteorLevel, pos);
            }

            //A chance to summon (like the spell above) lava geysers that travel in a half moon around you infronont of the player.
            float ragnarokChance = GetAttributeValue(Attrib.RagnarokOnAttackChance);
            if(Utils.Random.PassesRandomRoll(ragnarokChance))
            {
                Audio.PlaySound(SoundFXType.BattleEffectRagnarok);
                int ragnarokLevel = GetLevelForAttribEffect(Attrib.RagnarokOnAttackChance);
                // A spawn count of zero or less spawns no geysers, even though the sound above has
                // already played.
                int  spawnCount= (int)GetAttributeValue(Attrib.RagnarokSpawnCount);
                for (int i = 0; i < spawnCount; i++)
                {
                    // Geysers are staggered 0.2 seconds apart; with 3 spawns the delays are 0, 0.2
                    // and 0.4. Each position is computed when its delay fires, so later geysers
                    // follow where the player is at that time.
                    Game.DelayedFunction(() =>
                        {
                            Vector3 pos = BattleEffect.GetSpawnPosRelativeToPlayer(this);
                            Game.SpawnBattleEffect(BattleEffectType.LavaGeyser, this, ragnarokLevel, pos);
                        }
                        , i * 0.2f);
                }
            }

            //A chance to  spawn a flamewave that travels straight forward
            int flameWaveChance = (int)GetAttributeValue(Attrib.FlameWaveOnMeleeAttackChance);
            if (Utils.Random.PassesRandomRoll(flameWaveChance))
            {
                int flameWaveLevel = GetLevelForAttribEffect(Attrib.FlameWaveOnMeleeAttackChance);
                // The flame wave is created with an upward direction, like the other projectiles
                // here.
                ProjectileManager.CreateProjectile(ProjectileType.FlameWave, flameWaveLevel, transform.position, this, 
                    Vector2.up);
            }

            //A chance to spawn a ball of lava above the player
            int lavaBallChance = (int)GetAttributeValue(Attrib.LavaBallOnMeleeAttackChance);
            if (Utils.Random.PassesRandomRoll(lavaBallChance))
            {
                int lavaBallLevel = GetLevelForAttribEffect(Attrib.LavaBallOnMeleeAttackChance);
                // The lava ball uses its own level lookup, so its strength is independent of the
                // other perks.
                ProjectileManager.CreateProjectile(ProjectileType.LavaBall, lavaBallLevel, transform.position, this, Vector2.up);
            }

            //A chance to spawn the projectile Doom
            int doomChance = (int)GetAttributeValue(Attrib.DoomOnMeleeAttackChance);
            if (Utils.Random.PassesRandomRoll(doomChance))
            {
                int doomLevel = GetLevelForAttribEffect(Attrib.DoomOnMeleeAttackChance);
                // Doom follows the same pattern: an independent roll, then a level lookup, then an
                // upward projectile.
                ProjectileManager.CreateProjectile(ProjectileType.Doom,doomLevel, transform.position, this, Vector2.up);
            }

            //A Chance to spawn a lightningbolt on top of a monster above you
            int lightningBoltChance = (int)GetAttributeValue(Attrib.LightningBoltOnMeleeAttackChance);
            if (Utils.Random.PassesRandomRoll(lightningBoltChance))
            {
                Vector3 pos = Vector3.zero;

                // The bolt strikes a random on-screen monster if there is one; otherwise it lands
                // 6 units above the player.
                if (ActorFactory.currentOnScreenMonsters.Count > 0)
                {
                    // The integer overload of Random.Range excludes the upper bound, so the index
                    // is always within the list.
                    int randIndex = UnityEngine.Random.Range(0, ActorFactory.currentOnScreenMonsters.Count);
                    Monster monster = ActorFactory.currentOnScreenMonsters[randIndex];
                    pos = monster.transform.position;
                }
                else
                {
                    pos = transform.position.AddOffset(new Vector2(0f,6f));
                }
                int lightningBoltLevel = GetLevelForAttribEffect(Attrib.LightningBoltOnMeleeAttackChance);
                Game.SpawnBattleEffect(BattleEffectType.LightningBolt, this, lightningBoltLevel, pos);
            }

            //So there is a percentage chance that the player will cast a random ability (that they have prepared) for free!
            if (Utils.Random.PassesRandomRoll(GetAttributeValue(Attrib.FreeAbilityOnAttackChance)))
            {
                // The free cast is handled entirely by CastRandomAbilityForFree.
                CastRandomAbilityForFree();
            }

            //STATIC SHOCK
            if (GetAttributeValue(Attrib.StaticShockOnAttack) > 0f)
            {
                // The counter increases on every attack while the perk is active, including during
                // cooldown. Once the threshold has been reached, the shock fires on the first
                // attack after the timer reaches zero.
                _staticShockAttackCounter++;
                if(_staticShockAttackCounter >= Game.Def.gearPerkTimers.staticShockAttackCounter && _staticShockAttackTimer <= 0f)
                {
                    _staticShockAttackCounter = 0;
                    _staticShockAttackTimer = Game.Def.gearPerkTimers.staticShockAttackCooldown;
                    int equipLevel = GetLevelForAttribEffect(Attrib.StaticShockOnAttack);

                    // Shock strength follows the equip level of the attribute effect.
                    Game.SpawnStaticShock(this, equipLevel);    
                }
            }

            //QUAKE ON ATTACK
            if(_quakeOnAttackTimer <= 0f)
            {
                // While the quake timer is positive, the roll is skipped entirely.
                float quakeChange = GetAttributeValue(Attrib.QuakeOnAttackChance);
                if (Utils.Random.PassesRandomRoll(quakeChange))
                {
                    int equipLevel = GetLevelForAttribEffect(Attrib.QuakeOnAttackChance);
                    QuakeData data = Game.Def.battleEffectDefs.quakeData;
                    // Ruptures equal base + (level - 1) * growth, truncated to an int. For
                    // example, base 3, growth 0.5 and level 4 give 4.5, which becomes 4 ruptures.
                    int numRuptures = (int)(data.numRupturesBase + (equipLevel - 1) * data.numRupturesGrowth);
                    Game.SpawnQuake(this, equipLevel, numRuptures);
                    // The cooldown is set only when a quake actually spawns.
                    _quakeOnAttackTimer = Game.Def.gearPerkTimers.quakeOnAttackCooldown;
                }
            }

            //SOLAR FLARE ON ATTACK CHANCE
            if(_solarFlareAttackTimer <= 0f)
            {
                if(Utils.Random.PassesRandomRoll(GetAttributeValue(Attrib.SolarFlareOnAttackChance)))
                {
                    GearPerkTimers gearPerkTimerValues = Game.Def.gearPerkTimers;
                    // The hit area is a circle at an offset from the player, both taken from the
                    // perk timer defs.
                    Vector3 pos = transform.position.AddOffset(gearPerkTimerValues.solarFlareCollisionOffset);
                    List<Monster> monsters = ActorFactory.GetMonstersInRadius(pos, gearPerkTimerValues.solarFlareCollisionRadius);
                    if (monsters.Count > 0)
                    {
                        int equipLevel = GetLevelForAttribEffect(Attrib.SolarFlareOnAttackChance);
                        for (int i = 0; i < monsters.Count; i++)
                        {
                            Monster monster = monsters[i];
                            // Each monster inside the radius receives its own solar flare at the
                            // same level.
                            Game.SpawnSolarFlare(this, monster, equipLevel);
                        }
                        // The cooldown starts only if at least one monster was hit. A passing roll
                        // with no monsters in range leaves the timer at zero, so the next attack
                        // can roll again.
                        _solarFlareAttackTimer = gearPerkTimerValues.solarFlareCooldown;
                    }
                }
            }

            //true attack
            if (HasStatusEffect(StatusEffectType.TrueAttack))
            {
                // The counter persists across attacks, so every fifth attack made while TrueAttack
                // is active fires a projectile at the player's level.
                this.trueAttackCounter++;
                if (this.trueAttackCounter >= 5)
                {
                    this.trueAttackCounter = 0;
                    ProjectileManager.CreateProjectile(ProjectileType.TrueAttack, this.GetLevel(), transform.position, this, Vector2.up);
                }
            }
        }

        public void ThrowBomb(int bombDefId, string debugMessage)
        {
            // A single-count item instance is built from the def id only so that PlayerManager can
            // look up the matching battle item.
            ItemInst bombInst = new ItemInst()
            {
                itemDefId = bombDefId,
                count = 1
            };
            BattleItem bomb = PlayerManager.GetBattleItem(bombInst);
            // If no battle item matches the def, nothing is thrown and no message is logged.
            if (bomb != null)
            {
                bomb.SetPlayer(this);
                bomb.UseItem(true);
                Game.AddDebugMessage(debugMessage);
            }
        }

        public void SetSuperAbilityColliderInfo(PlayerSuperAnimations animation, Func<Monster, bool> collisionCallback)
        {
            // Super ability animations take their frames from the global gear values, not from the
            // weapon's own collider data.
            SuperAbilityColliderInfo data = DefManager.GetGlobalGearValues().GetSuperAbilityColliderData(animation);

            _weaponColliderFrames = data.frames;

            _weaponCollisionCallback = collisionCallback;
            // The first frame is applied immediately, so the frame list must hold at least one
            // entry.
            SetColliderFromFrame(_weaponColliderFrames[0]);
        }

        public void SetAbilityColliderInfo(PlayerAnimations animation, Func<Monster, bool> collisionCallback)
        {
            // Ability collider frames also come from the global gear values, keyed by the player
            // animation.
            AbilityColliderInfo data = DefManager.GetGlobalGearValues().GetAbilityColliderData(animation);

            _weaponColliderFrames = data.frames;

            _weaponCollisionCallback = collisionCallback;
            SetColliderFromFrame(_weaponColliderFrames[0]);
        }


        public void SetWeaponColliderInfo(string animationName, Func<Monster, bool> collisionCallback)
        {
            // Weapon animations are looked up by name in this player's own weapon collider data.
            WeaponColliderAnimation weaponData = _weaponColliderData.GetAnimation(animationName);
            _weaponColliderFrames = weaponData.frames;
            _weaponCollisionCallback = collisionCallback;
            // As with the other setters, the frames and callback are stored before the first frame
            // activates the collider.
            SetColliderFromFrame(_weaponColliderFrames[0]);
        }

        /// <summary>
        /// Copies one frame's size, offset and Z rotation onto the box collider, then enables the
        /// weapon object so the collider can register hits.
        /// </summary>
        private void SetColliderFromFrame(WeaponColliderFrame frame)
        {
            _weaponBoxCollider.size = new Vector2(frame.width, frame.height);
            _weaponBoxCollider.offset = new Vector2(frame.offsetX, frame.offsetY);
            _weaponBoxCollider.transform.rotation = Quaternion.Euler(0, 0, frame.angle);
            _weaponGameObject.SetActive(true);
        }

        public void ClearWeaponColliderInfo()
        {
            // Null frames mean no weapon collider is active, so calling this again does nothing.
            if (_weaponColliderFrames != null)
            {
                // When a normal attack ends with CompoundEffect active, every monster that was not
                // hit during this swing loses Amplify. Hits are keyed by GameObject instance id.
                if (_isNormalAttack && GetAttributeValue(Attrib.CompoundEffect) > 0f)
                {
                    List<Monster> monsters = ActorFactory.activeMonsterList;
                    for (int i = 0; i < monsters.Count; i++)
                    {
                        Monster monster = monsters[i];
                        int monId = monster.gameObject.GetInstanceID();
                        if (_hitMonsters.ContainsKey(monId) == false)
                        {
                            monster.RemoveStatusEffectType(StatusEffectType.Amplify);
                        }
                    }
                }
                // The attack flag, frames, callback, hit list and frame index are all reset
                // together, so the next setter call starts a fresh swing.
                _isNormalAttack = false;
                _weaponColliderFrames = null;
                _weaponCollisionCallback = null;
                _weaponGameObject.SetActive(false);
                _hitMonsters.Clear();
                // A frame index of -1 marks that no collider frame is currently applied.
                _currentWeaponFrame = -1;
            }
        }

        //HELMET
        public static void RemoveHelmet(GearHelmet helmet)
        {
            // Passing a null def is what empties the slot; the remove helpers differ from the
            // equip helpers only in this argument.
            helmet.SetGearDef(null);
        }
        //ARMOR
        public static void RemoveArmor(GearArmor armor)
        {
            armor.SetGearDef(null);
        }
        //WEAPON
        public static void RemoveWeapon(GearWeapon weapon)
        {
            weapon.SetGearDef(null);
        }
        ///HELMET
        public static void EquipHelmet(GearHelmet gearHelmet, GearDef gearDef)
        {
            // Equipping only sets the def on the given slot component.
            gearHelmet.SetGearDef(gearDef);
        }
        //ARMOR
        public static void EquipArmor(GearArmor gearArmor, GearDef gearDef)
        {
            gearArmor.SetGearDef(gearDef);
        }
        //WEAPON
        public static void EquipWeapon(GearWeapon gearWeapon, GearDef gearDef)
        {
            gearWeapon.SetGearDef(gearDef);
        }

        public bool IsAlive()
        {
            // Health must be strictly above zero, so exactly 0 counts as dead.
            return GetAttributeValue(Attrib.CurrentHealth) > 0;
        }

        public bool InBossRange()
        {
            BossHandler boss = Game.currentBoss;
            // The current boss is dereferenced directly, so this should only be called while a
            // boss exists.
            return boss.bounds.Contains(transform.position);
        }

        public bool IsFinishedDeathAnimation()
        {
            // Returns true only once the state has reached Dead, which this method treats as the
            // death animation having finished.
            return state == PlayerState.Dead;
        }

        public int GetDodgeChance()
        {
            float retVal = GetAttributeValue(Attrib.DodgeChance);
            // Agility is capped before it is scaled. For example, agility 150 with a cap of 100
            // and a factor of 0.1 adds 10.
            float agi = Mathf.Min(GetAttributeValue(Attrib.Agility), Game.Def.agilityMaxAttributeAmount);
            float agiPercent = agi * Game.Def.agilityDodgeFactor;
            retVal += agiPercent;

            //Daggers?
            GearInstance weaponInst = WeaponInst;
            if(weaponInst != null)
            {
                // The dagger bonus applies only when a weapon is equipped and its subtype is
                // Dagger.
                if(weaponInst.GearDef.subtype == GearSubtype.Dagger)
                {
                    float daggerValue = GetAttributeValue(Attrib.DaggerEquippedDodgeChanceIncrease);
                    retVal += daggerValue;
                }
            }

            //Less than 10% check
            if (_hpRatio < 0.1f)
            {
                // The low-health bonus needs the health ratio to be strictly below 0.1.
                float lessThan10Percent = GetAttributeValue(Attrib.DodgeChanceIncreaseLessThan10PercentHealth);
                retVal += lessThan10Percent;
            }

            //MindMoves
            if(isLowAP)
            {
                // The MindMoves bonus applies while the player is flagged as low on AP.
                float mindMovesVal = GetAttributeValue(Attrib.MindMovesDodgePercent);
                retVal += mindMovesVal;
            }

            //Switching Lanes
            if(state == PlayerState.SwitchingLanes)
            {
                // The lane-change multiplier scales the sum of all bonuses before it, so it must
                // stay last. For example, 20 with an increase of 0.5 becomes 30.
                retVal *= 1f + Game.Def.laneChangeDodgeIncrease;
            }

            // The total is rounded to the nearest int, and Mathf.RoundToInt rounds exact halves to
            // the even neighbour.
            return Mathf.RoundToInt(retVal);
        }
    }
}
