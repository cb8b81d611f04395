/*
 * Computes combat numbers for characters in the combat held in CurrentCombat. These cover
 * effective stats, stamina recharge time, crit rolls, damage or effects from the player's sword,
 * bow and items, and experience and reputation on a kill. Effective stats flow from
 * GetCharacterBaseStats through CombatBuffManager's buff totals and then Clamp, and the damage
 * methods build on them. CurrentCombat is shared static state: enemy base stats, ability
 * application and the player-specific methods read its level, player, room and log, so it must be
 * set before they run.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;

namespace TopDownEditor.Combat
{
    static class CombatStatsManager
    {
        /// <summary>
        /// Multiplier for sword and bow critical hits, applied before truncation to int, so 15
        /// damage becomes 22.
        /// </summary>
        public const float CRIT_MULTIPLIER = 1.5f;
        /// <summary>
        /// Bounds of the stamina recharge time: StaminaRechargeRate 20 gives the minimum and 0
        /// gives the maximum.
        /// </summary>
        public const float MIN_STAMINA_RECHARGE = 2f;
        public const float MAX_STAMINA_RECHARGE = 4f;

        /// <summary>
        /// No sword can have a level higher than 10
        /// </summary>
        public const int MAX_WEAPON_LEVEL = 10;

        /// <summary>
        /// The combat that is currently playing
        /// </summary>
        public static Combat CurrentCombat;

        /// <summary>
        /// Factor applied to the recharge time while the BloodMoon scripted event is active; being
        /// below 1, it shortens the wait.
        /// </summary>
        public static float BloodMoonStaminaRechargeModifier = 0.33f;

        #region STATS
        /// <summary>
        /// Interpolates linearly between the bounds using the clamped StaminaRechargeRate. Rate 10
        /// gives 10 / 20 = 0.5 and 4 - 2 * 0.5 = 3; during BloodMoon that becomes 3 * 0.33 = 0.99.
        /// </summary>
        public static float GetCharacterStaminaRechargeTime(Character character)
        {
            CombatStats stats = GetCharacterStats(character);
            float percentEffective = stats.StaminaRechargeRate / (float)CombatStats.STAT_MAX;
            float reworkedTimer = (MAX_STAMINA_RECHARGE) - (MAX_STAMINA_RECHARGE - MIN_STAMINA_RECHARGE) * percentEffective;

            if (ScriptedEventManager.IsScriptedEventActive(ScriptedEventType.BloodMoon))
            {
                reworkedTimer *= BloodMoonStaminaRechargeModifier;
            }
            
            return reworkedTimer;
            
        }

        /// <summary>
        /// Null yields all-zero stats. The player gets a fixed Health of 50 plus save-data stats,
        /// with no sandbox modifiers. Any other entity reads its type's tables at
        /// CurrentCombat.CurrentLevel - 1, so the level must be at least 1 and every table long
        /// enough, and then gets sandbox modifiers.
        /// </summary>
        public static CombatStats GetCharacterBaseStats(Character character)
        {
            if (character == null)
            {
                return default(CombatStats);
            }

            CombatStats baseStats;
            
            if (character.EntityType == CombatEntityType.Player)
            {
                baseStats = new CombatStats
                {
                    Health = 50,
                    Strength = GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerStrength(),
                    Speed = GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerSpeed(),
                    Toughness = GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerToughness(),
                    Constitution = GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerConstitution(),
                    Intelligence = GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerIntelligence(),
                    Accuracy = GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerAccuracy(),
                    StaminaRechargeRate = GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerStamina()
                };
            }
            else
            {
                BaseCombatStats baseCombatStats = CombatData.EntityStatsData[character.EntityType].BaseStats;
                int index = CurrentCombat.CurrentLevel - 1;

                baseStats = new CombatStats
                {
                    Health = baseCombatStats.Health[index],
                    Strength = baseCombatStats.Strength[index],
                    Speed = baseCombatStats.Speed[index],
                    Toughness = baseCombatStats.Toughness[index],
                    Constitution = baseCombatStats.Constitution[index],
                    Intelligence = baseCombatStats.Intelligence[index],
                    Accuracy = baseCombatStats.Accuracy[index],
                    StaminaRechargeRate = baseCombatStats.StaminaRechargeRate[index]
                };

                baseStats.CheckSandboxModifiers();
            }
            
            return baseStats;
        }

        /// <summary>
        /// Buffs are added before Clamp, so the sum is bounded rather than each part. Strength 18
        /// with a +5 buff gives 23, clamped to 20; a -25 debuff on 18 gives 0 instead of -7.
        /// </summary>
        public static CombatStats GetCharacterStats(Character character)
        {
            CombatStats result = GetCharacterBaseStats(character);
            result += CombatBuffManager.GetCharacterBuffStats(character);
            result.Clamp();

            return result;
        }

        /// <summary>
        /// Same pipeline as the one-argument overload, except the buff total comes from
        /// GetCharacterBuffStatsVsEnemy for this opponent.
        /// </summary>
        public static CombatStats GetCharacterStats(Character character, Character enemy)
        {
            CombatStats result = GetCharacterBaseStats(character);
            result += CombatBuffManager.GetCharacterBuffStatsVsEnemy(character, enemy);
            result.Clamp();

            return result;
        }
        #endregion

        #region ABILITIES
        /// <summary>
        /// Next(1, 101) yields 1 to 100, so chance 25 succeeds on 25 of 100 rolls. Zero or less
        /// never succeeds, and 100 or more always does.
        /// </summary>
        public static bool RollPercentChance(int chance)
        {
            int roll = BaseGame.randgenerator.Next(1, 101);
            return roll <= chance;
        }

        /// <summary>
        /// Only counters can crit from the sword itself: 25% for any sword other than
        /// Legendary_Sword_2. Non-counters return false without consuming a random number.
        /// </summary>
        public static bool CheckSwordCrit(PickupableObject sword, bool isCounter)
        {
            ItemLookup swordLookup = sword.GetItemLookup();

            //Special case: Legendary sword 2 gets no counter crit chance
            return isCounter
                && swordLookup != ItemLookup.Legendary_Sword_2
                && RollPercentChance(25);
        }

        /// <summary>
        /// Uses the attacker's clamped Accuracy (0 to 20) as a percent chance. A null move skips
        /// the CanCrit check, which is how the sword path calls it.
        /// </summary>
        public static bool CheckCrit(Character target, CombatStats stats, CombatMoveData move)
        {
            if (move != null && move.CanCrit == false)
            {
                return false;
            }

            int accuracyChance = stats.Accuracy;

            // if the target has an acc down buff, lower our chance to hit them
            CombatBuffLowerEnemyCritChance buff = CombatBuffManager.GetBuff<CombatBuffLowerEnemyCritChance>(target);
            if (buff != null)
            {
                // Accuracy 15 against a buff Amount of 20 gives -5, floored to 0, so no crit is
                // possible.
                accuracyChance -= buff.Amount;
                if (accuracyChance < 0) { accuracyChance = 0; }
            }

            return RollPercentChance(accuracyChance);
        }

        /// <summary>
        /// Runs every effect of the move in list order against one results value passed by ref.
        /// Later effects therefore see, and can change, what earlier ones wrote. Each effect
        /// receives the current combat level.
        /// </summary>
        public static CombatAbilityResults ApplyAbility(CombatMoveData move, Character source, CharacterNode targetNode)
        {
            var results = new CombatAbilityResults();

            foreach (CombatAbilityEffect abilityEffect in move.AbilityEffects)
            {
                abilityEffect.Apply(ref results, move, source, targetNode, CurrentCombat.CurrentLevel);
            }

            return results;
        }

        /// <summary>
        /// Computes the damage done by player sword and checks for counters.
        /// </summary>
        /// <param name="targetNode"></param>
        /// <param name="sword"></param>
        /// <param name="comboNumber"></param>
        /// <param name="isCounter"></param>
        /// <returns></returns>
        public static CombatAbilityResults GetPlayerSwordDamage(CharacterNode targetNode, PickupableObject sword, int comboNumber, bool isCounter = false)
        {
            // If the node's main occupant is the player, the character visiting that node becomes
            // the target instead.
            var ts = targetNode.GetCharacterAtNode(true);
            if (ts != null && ts.EntityType == CombatEntityType.Player)
            {
                ts = targetNode.GetVisitingCharactertAtNode(true);
            }

            // With no target, a default result with zero damage is returned and nothing is logged.
            if (ts == null) { return default(CombatAbilityResults); }

            CombatSwordBaseStats swordStats;
            // A sword with no data falls back to the Vorpal_Sword table and shows a red banner, so
            // combat continues.
            if (!CombatData.SwordData.TryGetValue(sword.GetItemLookup(), out swordStats))
            {
                swordStats = CombatData.SwordData[ItemLookup.Vorpal_Sword];
                BaseGame.AddBanner(string.Format("Can't find sword data for {0}", sword.GetItemLookup()), Color.Red);
            }
            
            // The player's stats come from the plain overload and the target's from the opponent
            // overload against the player. Only the target's Toughness is read, in the blocking
            // branch.
            CombatStats toStats = GetCharacterStats((Character)CurrentCombat.Player);
            CombatStats tsStats = GetCharacterStats(ts, (Character)CurrentCombat.Player);

            //default to player output combat stats 
            var results = new CombatAbilityResults();

            //Get the sword lvl and clamp it to 1-10, some items have greater levels than 10, but thats only there to make swords look fancy
            int swordLvl = MathHelper.Clamp(sword.GetItemLevel(), 1, MAX_WEAPON_LEVEL);

            //Buffs affect SWORD LEVELS, not player toStats
            if (swordLvl < MAX_WEAPON_LEVEL && CombatBuffManager.HasBuff((Character)CurrentCombat.Player, CombatBuffType.TempSwordLevel))
            {
                // The temporary sword-level buff adds one level only below the cap, so level 10
                // stays 10.
                swordLvl++;
            }
            
            //Base damage
            int baseDamage = swordStats.DamagePerLevel[swordLvl - 1];
            // Stays 0 in this method and is passed only to the log calls.
            int levelDamage = 0;

            //Bonus damage vs enemy type
            float bonus;
            int bonusDamage = 0;
            if (swordStats.BonusVsEnemy != null && swordStats.BonusVsEnemy.TryGetValue(ts.EntityType, out bonus))
            {
                // The bonus is a fraction of base damage, truncated: base 10 with bonus 0.5 adds
                // 5.
                bonusDamage = (int)(baseDamage * bonus);
                results.PlayerSwordDidBonusDamage = true;
            }

            // Base 10, bonus 5 and player Strength 6 give 21.
            int totalDamage = baseDamage + bonusDamage + levelDamage + toStats.Strength;

            //Special buff - double damage
            int doubleDamageBonus = 0;
            if (CombatBuffManager.HasBuff((Character)CurrentCombat.Player, CombatBuffType.TempDoubleDamage))
            {
                // Double damage copies the running total, so 21 becomes 42. The later combo and
                // undead bonuses build on the doubled value.
                doubleDamageBonus = totalDamage;
            }

            totalDamage += doubleDamageBonus;

            //Consecutive hits increase damage
            float comboDamage = totalDamage;
            // Hit two multiplies by 1.2, and hit three onward multiplies by 1.2 again. At combo 3,
            // 20 becomes 28.8, truncated to 28, and the 8.8 difference is logged as 8.
            if (comboNumber >= 2)
            {
                comboDamage *= 1.2f;
            }

            if (comboNumber >= 3)
            {
                comboDamage *= 1.2f;
            }
            
            float comboBonusDamage = comboDamage - totalDamage;

            totalDamage = (int)comboDamage;

            // lal undead bonus (+25%)
            if (sword.GetItemLookup() == ItemLookup.Legendary_Sword_5 && CombatData.EntityTypeHasTag(ts.EntityType, CombatEntityTagType.Undead))
            {
                // Legendary_Sword_5 adds a truncated quarter against Undead-tagged targets: 28
                // gains 7 for 35.
                int lalBonus = (int)(totalDamage * 0.25);

                totalDamage += lalBonus;                
            }

            if (isCounter)
            {
                // Buff counter damage is added after all multipliers, so it is never combo-scaled
                // or doubled.
                totalDamage += CombatBuffManager.CheckAddCounterDamage(CurrentCombat.Player);
            }

            //Clamp to 0 because we don't want anyone to heal when attacking
            if (totalDamage < 0) { totalDamage = 0; }

            // A Jabberwocky takes no damage from any sword other than Vorpal_Sword, and a crit on
            // 0 still gives 0.
            if (ts.EntityType == CombatEntityType.Jabberwocky && sword.GetItemLookup() != ItemLookup.Vorpal_Sword)
            {
                totalDamage = 0;
            }
            
            //Check blocking
            if (!ts.IsBlocking)
            {
                //Entity is not currently blocking, do damage
                results.Damage = totalDamage;

                //Crit handling
                if (CheckSwordCrit(sword, isCounter) || CheckCrit(ts, toStats, null))
                {
                    // A crit scales the final total, so 35 becomes 52 after truncation. Either the
                    // counter roll or the accuracy roll is enough, and the accuracy roll is
                    // skipped when the counter roll already hits.
                    results.Damage = (int)(totalDamage * CRIT_MULTIPLIER);
                    results.WasCriticalHit = true;
                }                

                CurrentCombat.CombatLog.LogPlayerSwordDamage(results, sword.GetItemLookup(), baseDamage, levelDamage, bonusDamage, swordLvl, toStats.Strength, (int)comboBonusDamage, doubleDamageBonus);
            }
            else
            {
                // A block replaces all computed damage with Strength minus the target's Toughness,
                // kept between 0 and the unblocked total. Strength 12 against Toughness 5 deals 7,
                // or less if totalDamage is lower. Blocked hits never crit.
                results.Damage = toStats.Strength - tsStats.Toughness;
                results.WasBlocked = true;
                if (results.Damage < 0) { results.Damage = 0; }
                if (results.Damage > totalDamage) { results.Damage = totalDamage; }

                CurrentCombat.CombatLog.LogPlayerSwordDamageBlocked(results, sword.GetItemLookup(), baseDamage, levelDamage, bonusDamage, swordLvl, toStats.Strength, toStats.Strength, tsStats.Toughness, (int)comboBonusDamage, doubleDamageBonus);
            }

            return results;
        }        

        public static CombatAbilityResults GetPlayerBowDamage(CharacterNode targetNode, bool canCrit = true)
        {
            // Unlike the sword path, this always targets the node's main occupant, with no player
            // check.
            Character ts = targetNode.GetCharacterAtNode(true);            
            if (ts == null) { return default(CombatAbilityResults); }
            
            CombatStats toStats = GetCharacterStats((Character)CurrentCombat.Player);
            CombatStats tsStats = GetCharacterStats(ts);

            //Get the bow lvl and clamp it to 1-10
            int bowLvl = MathHelper.Clamp(GameStatePlayGame.player.GetToolLevel(ToolLevellingType.Bow), 1, MAX_WEAPON_LEVEL);

            //Buffs affect BOW LEVELS, not player toStats
            if (bowLvl < MAX_WEAPON_LEVEL && CombatBuffManager.HasBuff((Character)CurrentCombat.Player, CombatBuffType.TempBowLevel))
            {
                // The same capped one-level buff as for swords, keyed on TempBowLevel.
                bowLvl++;
            }

            #region BOW STATS
            //Damage is based on the bow level, direct damage
            int baseDamage = bowLvl + 5;
            #endregion

            //Special buff - double damage
            int doubleDamageBonus = 0;
            if (CombatBuffManager.HasBuff((Character)CurrentCombat.Player, CombatBuffType.TempDoubleDamage))
            {
                // Doubling works on the level-based damage only: level 4 gives 9, doubled to 18.
                doubleDamageBonus = baseDamage;
            }

            baseDamage += doubleDamageBonus;

            // Stun grows by half a unit per bow level, so level 4 stuns for 2.
            float timeFromBowLevel = bowLvl * 0.5f;

            // Finisher sets damage to the target's remaining HP once HP is at most an eighth of
            // its Health stat, such as 5 or less out of 40. It also turns off crits, so the
            // finishing damage stays exact.
            if (GameStatePlayGame.player.HasSkill(SkillID.Finisher) && ts.HP <= (ts.Stats.Health * 0.125))
            {
                baseDamage = ts.HP;
                canCrit = false;
            }
            
            var results = new CombatAbilityResults
            {               
                //Direct damage, can be blocked but not proned or self blocked
                Damage = baseDamage,
                BreakBlock = true,

                //Bow SHOULD stun
                StunDuration = timeFromBowLevel
            };

            //Check crits based on accuracy
            if (canCrit && CheckCrit(ts, toStats, null))
            {
                // A base of 9 crits to 13; with Headshot, 13 * 1.25 = 16.25 truncates to 16.
                results.Damage = (int)(baseDamage * CRIT_MULTIPLIER);

                if (GameStatePlayGame.player.HasSkill(SkillID.Headshot))
                {
                    results.Damage = (int)(results.Damage * 1.25f);
                }

                results.WasCriticalHit = true;
            }

            return results;
        }

        /// <summary>
        /// Catch all funciton for player items gained in combat
        /// </summary>
        /// <param name="targetNode"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static CombatAbilityResults? ApplyPlayerItem(CharacterNode targetNode, PickupableObject item)
        {
            // A null target returns null before any item effect or Goddess roll happens.
            Character ts = targetNode.GetCharacterAtNode(true);
            if (ts == null) { return default(CombatAbilityResults?); }

            CombatStats tsStats = GetCharacterStats(ts);

            //Get the combat item data for this item
            CombatItemData itemData;

            if (!CombatData.ItemData.TryGetValue(item.GetItemLookup(), out itemData))
            {
                // An item with no combat data stops the use with an exception rather than silently
                // doing nothing.
                throw new Exception(string.Format("Couldn't find item data for {0}", item));
            }

            //Goddess Recover used item chance at the end of combat, not here
            CombatBuffGoddessRecoverUsedItem goddessBonusBuff = CombatBuffManager.GetBuff<CombatBuffGoddessRecoverUsedItem>(CurrentCombat.Player);
            // Next(0, 100) gives 0 to 99, so Chance 30 succeeds on 30 of 100 rolls. The bonus drop
            // is added before the item's effect, whatever that effect is.
            if (goddessBonusBuff != null && BaseGame.randgenerator.Next(0, 100) < goddessBonusBuff.Chance)
            {
                CurrentCombat.CurrentRoom.BonusDrops.Add(new CombatLootDrop
                {
                    ItemType = item.GetItemLookup(),
                    StarRating = item.StarRating,
                    Quantity = 1
                });
            }

            //Make some logic on what kind of item this is
            if (itemData.StatsBuff != null)
            {
                // Only the first populated field takes effect, in the order stats buff, damage,
                // healing, debuff removal. A stats buff also needs its duration and type set, or
                // Value throws InvalidOperationException.
                CombatBuffManager.AddBuffToCharacter(
                    new CombatBuffStats(ts, 
                                        itemData.StatsBuffDuration.Value, 
                                        itemData.StatsBuff.Value,
                                        itemData.StatsBuffType.Value
                                       ),
                    false
                    );
            }
            else
            {
                if (itemData.Damage != null)
                {
                    // Damage items are the only case that returns a result; every other branch
                    // acts directly and returns null.
                    return new CombatAbilityResults
                    {
                        Damage = itemData.Damage.Value
                    };
                }
                else if(itemData.HealingPercentage != null)
                {
                    // Heals a fraction of the target's effective Health stat, scales it by the
                    // healing modifier, then truncates. Health 50 at 0.3 gives 15, and a modifier
                    // of 1.2 makes it 18.
                    float healAmount = tsStats.Health * itemData.HealingPercentage.Value;

                    float bonus = CombatBuffManager.GetCharacterBuffHealingModifier(ts);
                    healAmount = healAmount * bonus;

                    ts.Heal((int)healAmount);
                }
                else if(itemData.RemoveDebuffs)
                {
                    CombatBuffManager.RemoveAllDebuffs(ts);
                }
            }

            return default(CombatAbilityResults?);
        }
        #endregion

        /// <summary>
        /// Gets how much exp and rep the player should gain when a enemy dies
        /// </summary>
        /// <param name="combat"></param>
        /// <param name="enemy"></param>
        /// <param name="weapon"></param>
        /// <param name="exp"></param>
        /// <param name="rep"></param>
        public static void GetEnemyDiedPlayerExpRepGain(Combat combat, Character enemy, PickupableObject weapon, out int exp, out int rep)
        {
            // Reputation starts equal to exp, and Legendary_Sword_1 adds half of exp, truncated,
            // so exp 10 gives rep 15. A null weapon gets no bonus through the null-conditional
            // lookup.
            exp = CombatData.EntityStatsData[enemy.EntityType].ExpOnDeath;

            rep = exp;

            // Legendary Sword 1 gives 50% more rep on kill
            if (weapon?.GetItemLookup() == ItemLookup.Legendary_Sword_1)
            {
                rep += (int)(exp * 0.5);
            }
        }
    }
}
