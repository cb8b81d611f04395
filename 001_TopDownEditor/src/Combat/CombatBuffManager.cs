/*
 * Tracks buffs and debuffs on combatants and folds them into combat numbers. The query methods
 * walk a character's ActiveBuffs list and combine each buff's answer by multiplying, summing or
 * taking the first hit, while AddBuffToCharacter, Update and NextRoom add, tick and expire
 * entries. The setup methods turn ward and charm items, goddess offerings, player traits and pets
 * into buffs on the player or into tables keyed by enemy type. Everything is static and reads
 * CurrentCombat, so that field must point at the running combat before Update, NextRoom, the Apply
 * methods, HandlePet or any check that passes the combat on. This class only ever adds entries to
 * the two enemy-type dictionaries.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor;
using TopDownEditor.Combat;
namespace TopDownEditor.Combat
{
	internal static class CombatBuffManager
	{
		/// <summary>
		/// The combat whose Player, opponents and pets the setup and per-frame methods read; it is
		/// also handed to buffs for their situational checks.
		/// </summary>
		internal static Combat CurrentCombat;

		/// <summary>
		/// Scratch list reused by Update and NextRoom to hold the player followed by the opponents;
		/// each use clears it first.
		/// </summary>
		private static List<Character> _tempCharacters = new List<Character>();

		/// <summary>
		/// Scratch list for RemoveAllDebuffs, which cannot remove from ActiveBuffs while it is
		/// enumerating that list.
		/// </summary>
		private static List<CombatBuffEffect> _tempBuffs = new List<CombatBuffEffect>();

		/// <summary>
		/// Stat changes for enemies, keyed by entity type. GetCharacterBuffStats adds every entry
		/// under CombatEntityType.All plus every entry under the enemy's own type. The lists only
		/// grow, so the same change added twice is applied twice.
		/// </summary>
		public static Dictionary<CombatEntityType, List<CombatStats>> PermanentEnemyStatChanges = new Dictionary<CombatEntityType, List<CombatStats>>();

		/// <summary>
		/// Effects per enemy type, read by GetEnemyTypeBuffEffect. AddEnemyTypeBuffEffect keeps at
		/// most one effect per CombatBuffType for each entity type.
		/// </summary>
		public static Dictionary<CombatEntityType, List<CombatBuffEffect>> BuffEffectsByEnemyType = new Dictionary<CombatEntityType, List<CombatBuffEffect>>();

		/// <summary>
		/// Multiplies the healing modifiers of every buff in the list, active or not, starting from
		/// 1. Example: buffs returning 1.2 and 0.5 give 0.6. No buffs, or a null character, give 1.
		/// </summary>
		public static float GetCharacterBuffHealingModifier(Character character)
		{
			if (character == null)
			{
				return 1f;
			}
			float modifier;
			modifier = 1f;
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				modifier *= activeBuff.GetHealingModifier();
			}
			return modifier;
		}

		/// <summary>
		/// Sums the damage each buff reflects back at damageSource; if either argument is null the
		/// result is 0.
		/// </summary>
		public static int GetReflectedDamage(Character character, Character damageSource)
		{
			if (character == null || damageSource == null)
			{
				return 0;
			}
			int reflectedDamage;
			reflectedDamage = 0;
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				reflectedDamage += activeBuff.GetReflectedDamage(damageSource);
			}
			return reflectedDamage;
		}

		/// <summary>
		/// Returns true as soon as any buff stuns the attacker. IsActive is not checked, and once
		/// one buff answers true the later buffs are not asked.
		/// </summary>
		public static bool CheckStunAttacker(Character character, Character attacker)
		{
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				if (activeBuff.CheckStunAttacker(attacker))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds up the Effects of every buff in the list. For enemies it then adds the permanent
		/// changes stored under All and under the enemy's EntityType. Example: a buff giving
		/// Strength 1 on an enemy whose type has a stored Strength -2 entry gives Strength -1. A
		/// null character gets default stats.
		/// </summary>
		public static CombatStats GetCharacterBuffStats(Character character)
		{
			CombatStats result = default(CombatStats);
			if (character != null)
			{
				foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
				{
					result += activeBuff.Effects;
				}
				if (character.IsEnemy)
				{
					if (PermanentEnemyStatChanges.TryGetValue(CombatEntityType.All, out var allTypeChanges))
					{
						foreach (CombatStats statChange in allTypeChanges)
						{
							result += statChange;
						}
					}
					if (PermanentEnemyStatChanges.TryGetValue(character.EntityType, out var ownTypeChanges))
					{
						foreach (CombatStats statChange in ownTypeChanges)
						{
							result += statChange;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Starts from the general buff totals and adds each buff's bonus against this particular
		/// enemy in CurrentCombat; a buff that returns null adds nothing. character must not be
		/// null here, because its ActiveBuffs is read directly.
		/// </summary>
		public static CombatStats GetCharacterBuffStatsVsEnemy(Character character, Character enemy)
		{
			CombatStats characterBuffStats = GetCharacterBuffStats(character);
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				CombatStats? buffVsEnemy = activeBuff.GetBuffVsEnemy(CurrentCombat, enemy);
				if (buffVsEnemy.HasValue)
				{
					characterBuffStats += buffVsEnemy.Value;
				}
			}
			return characterBuffStats;
		}

		/// <summary>
		/// Unless duplicates are allowed, an already-active buff of the same Type is refreshed
		/// instead. It takes the new buff's Duration, its Frames restart at 0, and the new object
		/// is dropped without the debuff adjustments below. Inactive buffs of that type do not
		/// block the add.
		/// </summary>
		public static void AddBuffToCharacter(CombatBuffEffect buff, bool allowDuplicateType = false)
		{
			foreach (CombatBuffEffect activeBuff in buff.Character.ActiveBuffs)
			{
				if (!allowDuplicateType && activeBuff.IsActive && activeBuff.Type == buff.Type)
				{
					activeBuff.Duration = buff.Duration;
					activeBuff.Frames = 0;
					return;
				}
			}
			// The character's own buffs shorten or lengthen a timed debuff. The abysstone cut
			// comes first, then each duration modifier adds its seconds, and the result is floored
			// at 0. Example: 7 seconds plus a modifier of -2 gives 5; plus -9 gives -2, which is
			// clamped to 0.
			if (!buff.IsPermanent && buff.IsDebuff)
			{
				CombatBuffAbysstoneCharm abysstoneCharm = GetBuff<CombatBuffAbysstoneCharm>(buff.Character);
				if (abysstoneCharm != null)
				{
					// Abysstone charm: the new debuff's own duration is cut by the charm's
					// BuffAmount percent. Example: debuff Duration 10 and BuffAmount 30 gives
					// 10 - 10 * 0.3 = 7 seconds.
					buff.Duration = buff.Duration - buff.Duration * (abysstoneCharm.BuffAmount / 100f);
				}
				// GetAllBuffs rents this list from the object pool, and it is handed back once the
				// loop is done.
				List<CombatBuffModifyDebuffDuration> allBuffs = GetAllBuffs<CombatBuffModifyDebuffDuration>(buff.Character);
				foreach (CombatBuffModifyDebuffDuration durationBuff in allBuffs)
				{
					buff.Duration += durationBuff.BuffAmountSeconds;
				}
				if (buff.Duration <= 0f)
				{
					buff.Duration = 0f;
				}
				GlobalObjectPool.Return(allBuffs);
			}
			buff.Character.ActiveBuffs.Add(buff);
		}

		/// <summary>
		/// Returns the reduction from the first active buff, in ActiveBuffs order, that offers one;
		/// reductions from several buffs are not combined. Null means no buff applies to this
		/// source and move.
		/// </summary>
		public static float? CheckDamageReduction(Character character, Character damageSource, CombatMoveData move)
		{
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				if (activeBuff.IsActive)
				{
					float? reduction = activeBuff.CheckDamageReduction(CurrentCombat, damageSource, move);
					if (reduction.HasValue)
					{
						return reduction;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true if any active buff on the target makes a move of this type fail in the
		/// current combat.
		/// </summary>
		public static bool CheckMoveEffectFailed(Character targetCharacter, CombatMoveType moveType)
		{
			foreach (CombatBuffEffect activeBuff in targetCharacter.ActiveBuffs)
			{
				if (activeBuff.IsActive && activeBuff.CheckMoveEffectFailed(CurrentCombat, moveType))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true if any active buff on the target resists the status effect.
		/// ResistStatusEffect is called in list order until one succeeds, so the later buffs are
		/// not asked.
		/// </summary>
		public static bool CheckStatusEffectResisted(Character targetCharacter)
		{
			foreach (CombatBuffEffect activeBuff in targetCharacter.ActiveBuffs)
			{
				if (activeBuff.IsActive && activeBuff.ResistStatusEffect())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sums the extra parry frames from active buffs only; a null target gives 0.
		/// </summary>
		public static int CheckAddParryFrames(Character targetCharacter)
		{
			if (targetCharacter == null)
			{
				return 0;
			}
			int parryFrames;
			parryFrames = 0;
			foreach (CombatBuffEffect activeBuff in targetCharacter.ActiveBuffs)
			{
				if (activeBuff.IsActive)
				{
					parryFrames += activeBuff.AddParryFrames();
				}
			}
			return parryFrames;
		}

		/// <summary>
		/// Same summing over active buffs, here for extra counter damage; a null target gives 0.
		/// </summary>
		public static int CheckAddCounterDamage(Character targetCharacter)
		{
			if (targetCharacter == null)
			{
				return 0;
			}
			int counterDamage;
			counterDamage = 0;
			foreach (CombatBuffEffect activeBuff in targetCharacter.ActiveBuffs)
			{
				if (activeBuff.IsActive)
				{
					counterDamage += activeBuff.AddCounterDamage();
				}
			}
			return counterDamage;
		}

		/// <summary>
		/// Same summing over active buffs, here for the change to the effigy charge maximum.
		/// </summary>
		public static int CheckModifyEffigyChargeMax(Character targetCharacter)
		{
			if (targetCharacter == null)
			{
				return 0;
			}
			int chargeMaxChange;
			chargeMaxChange = 0;
			foreach (CombatBuffEffect activeBuff in targetCharacter.ActiveBuffs)
			{
				if (activeBuff.IsActive)
				{
					chargeMaxChange += activeBuff.ModifyEffigyChargeMax();
				}
			}
			return chargeMaxChange;
		}

		/// <summary>
		/// Collects every debuff first and removes them in a second pass, because removing from a
		/// List while a foreach walks it throws. IsActive is not checked, so inactive debuffs are
		/// removed as well.
		/// </summary>
		public static void RemoveAllDebuffs(Character character)
		{
			_tempBuffs.Clear();
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				if (activeBuff.IsDebuff)
				{
					_tempBuffs.Add(activeBuff);
				}
			}
			foreach (CombatBuffEffect tempBuff in _tempBuffs)
			{
				character.ActiveBuffs.Remove(tempBuff);
			}
		}

		/// <summary>
		/// The type test also matches subclasses of T, so asking for a base buff class finds any
		/// derived buff.
		/// </summary>
		public static bool HasBuff<T>(Character character) where T : CombatBuffEffect
		{
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				if (activeBuff is T)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first buff assignable to T, or null if there is none.
		/// </summary>
		public static T TryGetBuff<T>(Character character) where T : CombatBuffEffect
		{
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				T typedBuff = activeBuff as T;
				if (typedBuff != null)
				{
					return typedBuff;
				}
			}
			return null;
		}

		/// <summary>
		/// Rents a list from GlobalObjectPool and fills it with every buff assignable to T. The
		/// caller owns the list and should return it to the pool, as AddBuffToCharacter does.
		/// </summary>
		public static List<T> GetAllBuffs<T>(Character character) where T : CombatBuffEffect
		{
			List<T> list = GlobalObjectPool<List<T>>.Rent();
			list.Clear();
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				T typedBuff = activeBuff as T;
				if (typedBuff != null)
				{
					list.Add(typedBuff);
				}
			}
			return list;
		}

		/// <summary>
		/// Matches on CombatBuffType rather than on class, so a class used for several types, such
		/// as CombatBuffStatsPermanent, is told apart here.
		/// </summary>
		public static bool HasBuff(Character character, CombatBuffType type)
		{
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				if (activeBuff.Type == type)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes only the last matching buff in list order; any other buffs of type T stay.
		/// </summary>
		public static void RemoveBuff<T>(Character character) where T : CombatBuffEffect
		{
			CombatBuffEffect combatBuffEffect = null;
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				if (activeBuff is T)
				{
					combatBuffEffect = activeBuff;
				}
			}
			if (combatBuffEffect != null)
			{
				character.ActiveBuffs.Remove(combatBuffEffect);
			}
		}

		/// <summary>
		/// Removes only the last buff with this type, so CombatTrait buffs, which are added with
		/// duplicates allowed, lose one entry per call.
		/// </summary>
		public static void RemoveBuff(Character character, CombatBuffType type)
		{
			CombatBuffEffect combatBuffEffect = null;
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				if (activeBuff.Type == type)
				{
					combatBuffEffect = activeBuff;
				}
			}
			if (combatBuffEffect != null)
			{
				character.ActiveBuffs.Remove(combatBuffEffect);
			}
		}

		/// <summary>
		/// Same lookup as TryGetBuff: the first buff assignable to T, or null.
		/// </summary>
		public static T GetBuff<T>(Character character) where T : CombatBuffEffect
		{
			foreach (CombatBuffEffect activeBuff in character.ActiveBuffs)
			{
				T typedBuff = activeBuff as T;
				if (typedBuff != null)
				{
					return typedBuff;
				}
			}
			return null;
		}

		/// <summary>
		/// Ticks each buff of the player and the opponents by the frame's elapsed seconds, and
		/// drops any buff that is no longer active after its tick.
		/// </summary>
		public static void Update()
		{
			float elapsedGameTime = (float)GameStatePlayGame.GameTime.ElapsedGameTime.TotalSeconds;
			_tempCharacters.Clear();
			// The player goes first, then the opponents; pets are not ticked here.
			_tempCharacters.Add(CurrentCombat.Player);
			_tempCharacters.AddRange(CurrentCombat.opponents);
			foreach (Character tempCharacter in _tempCharacters)
			{
				if (tempCharacter.ActiveBuffs.Count == 0)
				{
					continue;
				}
				// Walking backwards keeps RemoveAt from shifting entries that have not been
				// visited yet.
				for (int index = tempCharacter.ActiveBuffs.Count - 1; index >= 0; index--)
				{
					CombatBuffEffect combatBuffEffect = tempCharacter.ActiveBuffs[index];
					combatBuffEffect.Update(elapsedGameTime);
					if (!combatBuffEffect.IsActive)
					{
						tempCharacter.ActiveBuffs.RemoveAt(index);
					}
				}
			}
		}

		/// <summary>
		/// Counts room-limited buffs down by one per room. A buff added during the room only loses
		/// its AddedThisRoom flag on the first call, so it lasts its full RoomsDuration of later
		/// rooms. Example: a buff with RoomsDuration 2 added this room survives this call, drops to
		/// 1 at the next, and is removed at the one after.
		/// </summary>
		public static void NextRoom()
		{
			_tempCharacters.Clear();
			_tempCharacters.Add(CurrentCombat.Player);
			_tempCharacters.AddRange(CurrentCombat.opponents);
			foreach (Character tempCharacter in _tempCharacters)
			{
				if (tempCharacter.ActiveBuffs.Count == 0)
				{
					continue;
				}
				for (int index = tempCharacter.ActiveBuffs.Count - 1; index >= 0; index--)
				{
					CombatBuffEffect combatBuffEffect = tempCharacter.ActiveBuffs[index];
					if (combatBuffEffect.AddedThisRoom)
					{
						combatBuffEffect.AddedThisRoom = false;
					}
					else
					{
						// A buff without RoomsDuration never expires by room.
						if (!combatBuffEffect.RoomsDuration.HasValue)
						{
							continue;
						}
						combatBuffEffect.RoomsDuration = combatBuffEffect.RoomsDuration - 1;
						if (combatBuffEffect.RoomsDuration.Value <= 0)
						{
							tempCharacter.ActiveBuffs.RemoveAt(index);
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks up the item's ward or charm data and turns its star rating into a buff value; an
		/// item with no entry does nothing.
		/// </summary>
		public static void ApplyWardCharm(PickupableObject item)
		{
			ItemLookup itemLookup = item.GetItemLookup();
			if (!CombatData.WardsCharmsData.TryGetValue(itemLookup, out var wardCharm))
			{
				return;
			}
			// StarRating is 1-based: rating 1 reads index 0, and rating 3 reads index 2.
			float buffValue = wardCharm.BuffValueByStarRating[item.StarRating - 1];
			switch (wardCharm.BuffType)
			{
			case CombatBuffType.TinWard:
				AddBuffToCharacter(new CombatBuffTinWard(CurrentCombat.Player, buffValue));
				break;
			case CombatBuffType.ZincWard:
				AddBuffToCharacter(new CombatBuffZincWard(CurrentCombat.Player, buffValue));
				break;
			case CombatBuffType.CopperWard:
				AddBuffToCharacter(new CombatBuffCopperWard(CurrentCombat.Player, buffValue));
				break;
			case CombatBuffType.IronWard:
				// Integer buffs truncate the table value, so 2.9 becomes 2.
				AddBuffToCharacter(new CombatBuffIronWard(CurrentCombat.Player, (int)buffValue));
				break;
			case CombatBuffType.LuminiumWard:
				AddBuffToCharacter(new CombatBuffLuminiumWard(CurrentCombat.Player, (int)buffValue));
				break;
			case CombatBuffType.AbysstoneWard:
				AddBuffToCharacter(new CombatBuffAbysstoneWard(CurrentCombat.Player, buffValue));
				break;
			case CombatBuffType.HyaliteWard:
				AddBuffToCharacter(new CombatBuffHyaliteWard(CurrentCombat.Player, buffValue));
				break;
			case CombatBuffType.TinCharm:
				AddBuffToCharacter(new CombatBuffTinCharm(CurrentCombat.Player, (int)buffValue));
				break;
			case CombatBuffType.ZincCharm:
				AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, new CombatStats
				{
					Speed = (int)buffValue
				}, CombatBuffType.ZincCharm));
				// FlashCharm(true) is called only for the zinc, copper and hyalite charms.
				CurrentCombat.FlashCharm(true);
				break;
			case CombatBuffType.CopperCharm:
				AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, new CombatStats
				{
					Constitution = (int)buffValue
				}, CombatBuffType.CopperCharm));
				CurrentCombat.FlashCharm(true);
				break;
			case CombatBuffType.IronCharm:
				AddBuffToCharacter(new CombatBuffIronCharm(CurrentCombat.Player, (int)buffValue));
				break;
			case CombatBuffType.LuminiumCharm:
				AddBuffToCharacter(new CombatBuffLuminiumCharm(CurrentCombat.Player, (int)buffValue));
				break;
			case CombatBuffType.ShadderwrythCharm:
				// This charm sets a static recovery modifier on Owl instead of adding a buff. The
				// value is a percentage, so 20 becomes 0.2, and repeated calls overwrite it rather
				// than stack.
				TopDownEditor.Combat.Pets.Owl.RecoveryTimeModifier = buffValue / 100f;
				break;
			case CombatBuffType.AbysstoneCharm:
				AddBuffToCharacter(new CombatBuffAbysstoneCharm(CurrentCombat.Player, buffValue));
				break;
			case CombatBuffType.HyaliteCharm:
				AddBuffToCharacter(new CombatBuffHyaliteCharm(CurrentCombat.Player, (int)buffValue));
				CurrentCombat.FlashCharm(true);
				break;
			}
		}

		/// <summary>
		/// Reads the saved goddess offerings and applies each active effect to the player or the
		/// pets. The checks are independent, so several effects can apply at once.
		/// </summary>
		public static void ApplyGoddessEffects()
		{
			if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Hyalis, GoddessOffering.GoddessEffect.BLESSING))
			{
				AddBuffToCharacter(new CombatBuffGoddessFreeResurrection(CurrentCombat.Player));
			}
			if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Hyalis, GoddessOffering.GoddessEffect.BOON2))
			{
				AddBuffToCharacter(new CombatBuffGoddessRecoverUsedItem(CurrentCombat.Player, 25));
			}
			if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Morvenna, GoddessOffering.GoddessEffect.BOON2))
			{
				AddBuffToCharacter(new CombatBuffLowerEnemyCritChance(CurrentCombat.Player, 10, CombatBuffType.GoddessLowerEnemyCrit));
			}
			if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Morvenna, GoddessOffering.GoddessEffect.BOON1))
			{
				AddBuffToCharacter(new CombatBuffGainArrowsPerRoom(CurrentCombat.Player));
			}
			if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Morvenna, GoddessOffering.GoddessEffect.JINX1))
			{
				AddBuffToCharacter(new CombatBuffGoddessChanceNoLoot(CurrentCombat.Player, 25));
			}
			if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Morvenna, GoddessOffering.GoddessEffect.JINX2))
			{
				// Changes each pet's configuration directly rather than adding a buff, setting its
				// StaminaMultiplier to 1.25.
				foreach (Character pet in CurrentCombat.pets)
				{
					pet.config.StaminaMultiplier = 1.25f;
				}
			}
			if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Morvenna, GoddessOffering.GoddessEffect.JINX3))
			{
				AddBuffToCharacter(new CombatBuffGoddessLootLoseStars(CurrentCombat.Player));
			}
			if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Morvenna, GoddessOffering.GoddessEffect.CURSE))
			{
				// Sets the player's MaxArrows to zero directly instead of adding a buff.
				CurrentCombat.Player.MaxArrows = 0;
			}
		}

		public static void ApplyTraitEffects()
		{
			// The trait buffs are permanent for this combat and end with it, as its player does.
			// Each stat above or below 10 gives a trait buff in proportion to the difference. A
			// stat of exactly 10 adds nothing.
			CombatStats stats = CurrentCombat.Player.Stats;
			if (stats.Constitution > 10)
			{
				// Five per point above 10: Constitution 14 gives 20, and Constitution 7 gives -15.
				// Every trait buff shares CombatBuffType.CombatTrait, so duplicates must be
				// allowed, or AddBuffToCharacter would refresh the first trait buff and drop the
				// rest.
				AddBuffToCharacter(new CombatBuffResistStatusEffect(CurrentCombat.Player, CombatBuffType.CombatTrait, (stats.Constitution - 10) * 5, true, 0f), allowDuplicateType: true);
			}
			else if (stats.Constitution < 10)
			{
				AddBuffToCharacter(new CombatBuffResistStatusEffect(CurrentCombat.Player, CombatBuffType.CombatTrait, (10 - stats.Constitution) * -5, true, 0f), allowDuplicateType: true);
			}
			if (stats.Speed > 10)
			{
				// Half a frame per point, truncated toward zero: Speed 15 gives 2, Speed 13 gives
				// 1, Speed 9 gives (int)-0.5 = 0, and Speed 8 gives -1.
				AddBuffToCharacter(new CombatBuffAddParryFrames(CurrentCombat.Player, CombatBuffType.CombatTrait, (int)((stats.Speed - 10f) * 0.5f), true, 0f), allowDuplicateType: true);
			}
			else if (stats.Speed < 10)
			{
				AddBuffToCharacter(new CombatBuffAddParryFrames(CurrentCombat.Player, CombatBuffType.CombatTrait, (int)((10f - stats.Speed) * -0.5f), true, 0f), allowDuplicateType: true);
			}
			// Each paired trait below picks one side. If the negative trait is active, its
			// intensity replaces the positive one and the factor flips sign, so the negative trait
			// wins when both are active. An intensity of 0 adds nothing. Example: Poisonous at
			// intensity 3 gives 3 * -5 = -15.
			if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Healing) || GameStatePlayGame.player.HasActiveTrait(ItemTrait.Poisonous))
			{
				int healingIntensity = GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Healing);
				int healingFactor = 5;
				if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Poisonous))
				{
					healingIntensity = GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Poisonous);
					healingFactor *= -1;
				}
				if (healingIntensity > 0)
				{
					AddBuffToCharacter(new CombatBuffHealingModifier(CurrentCombat.Player, CombatBuffType.CombatTrait, healingIntensity * healingFactor, true, 0f), allowDuplicateType: true);
				}
			}
			if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Bravery) || GameStatePlayGame.player.HasActiveTrait(ItemTrait.Cowardly))
			{
				// Bravery gives +1 per level and Cowardly -1, so Bravery at intensity 4 gives 4.
				int braveryIntensity = GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Bravery);
				int braveryFactor = 1;
				if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Cowardly))
				{
					braveryIntensity = GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Cowardly);
					braveryFactor *= -1;
				}
				if (braveryIntensity > 0)
				{
					AddBuffToCharacter(new CombatBuffAddCounterDamage(CurrentCombat.Player, CombatBuffType.CombatTrait, braveryIntensity * braveryFactor, true, 0f), allowDuplicateType: true);
				}
			}
			if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.AntiSickness) || GameStatePlayGame.player.HasActiveTrait(ItemTrait.Emetic))
			{
				// AntiSickness gives -0.5 per level and Emetic +0.5, so intensity 4 gives -2 or 2.
				int sicknessIntensity = GameStatePlayGame.player.GetTraitIntensity(ItemTrait.AntiSickness);
				float sicknessFactor = -0.5f;
				if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Emetic))
				{
					sicknessIntensity = GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Emetic);
					sicknessFactor *= -1f;
				}
				if (sicknessIntensity > 0)
				{
					AddBuffToCharacter(new CombatBuffModifyDebuffDuration(CurrentCombat.Player, CombatBuffType.CombatTrait, sicknessIntensity * sicknessFactor, true, 0f), allowDuplicateType: true);
				}
			}
			if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Blessed) || GameStatePlayGame.player.HasActiveTrait(ItemTrait.Cursed))
			{
				int blessingIntensity = GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Blessed);
				// Blessed gives -10 per level and Cursed +10.
				int blessingFactor = -10;
				if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Cursed))
				{
					blessingIntensity = GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Cursed);
					blessingFactor *= -1;
				}
				if (blessingIntensity > 0)
				{
					AddBuffToCharacter(new CombatBuffModifyEffigyChargeMax(CurrentCombat.Player, CombatBuffType.CombatTrait, blessingIntensity * blessingFactor, true, 0f), allowDuplicateType: true);
				}
			}
			// Returns early when neither proofing trait is active; nothing follows this block, so
			// any new trait handling must go above it.
			if (!GameStatePlayGame.player.HasActiveTrait(ItemTrait.Flameproof) && !GameStatePlayGame.player.HasActiveTrait(ItemTrait.Waterproof))
			{
				return;
			}
			int proofIntensity = GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Flameproof);
			CombatMoveTagType tag = CombatMoveTagType.Fire;
			float proofFactor = 5f;
			// Waterproof replaces Flameproof when both are active and switches the tag to Water.
			// Both use 5 per level, so intensity 2 gives 10 against moves with that tag.
			if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Waterproof))
			{
				proofIntensity = GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Waterproof);
				tag = CombatMoveTagType.Water;
			}
			if (proofIntensity > 0)
			{
				AddBuffToCharacter(new CombatBuffReduceDamageFromMoveWithTag(CurrentCombat.Player, CombatBuffType.CombatTrait, proofIntensity * proofFactor, tag, true, 0f), allowDuplicateType: true);
			}
		}

		/// <summary>
		/// Not a pure query: a true result uses up a resurrection. The goddess buff is consumed
		/// first; only without it is Second Wind spent, and UsedSecondWind limits that to once per
		/// player.
		/// </summary>
		public static bool HasFreeResurrection()
		{
			if (HasBuff(CurrentCombat.Player, CombatBuffType.GoddessFreeResurrection))
			{
				RemoveBuff(CurrentCombat.Player, CombatBuffType.GoddessFreeResurrection);
				return true;
			}
			if (!CurrentCombat.Player.UsedSecondWind && GameStatePlayGame.player.HasSkill(SkillID.Second_Wind))
			{
				CurrentCombat.Player.UsedSecondWind = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Creates the list for a new entity type on first use, then appends to it; the same change
		/// passed twice is stored and applied twice.
		/// </summary>
		public static void AddPermanentEnemyStatChanges(CombatEntityType entityType, CombatStats stats)
		{
			if (!PermanentEnemyStatChanges.TryGetValue(entityType, out var statList))
			{
				statList = new List<CombatStats>();
				PermanentEnemyStatChanges.Add(entityType, statList);
			}
			statList.Add(stats);
		}

		/// <summary>
		/// Returns the first effect of class T stored for this entity type, or null when the type
		/// has no entry or nothing matches.
		/// </summary>
		public static T GetEnemyTypeBuffEffect<T>(CombatEntityType entityType) where T : CombatBuffEffect
		{
			if (BuffEffectsByEnemyType.TryGetValue(entityType, out var effects))
			{
				foreach (CombatBuffEffect effect in effects)
				{
					T typedEffect = effect as T;
					if (typedEffect != null)
					{
						return typedEffect;
					}
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Returns the effect with this CombatBuffType for the entity type, or null.
		/// </summary>
		public static CombatBuffEffect GetEnemyTypeBuffEffect(CombatEntityType entityType, CombatBuffType buffType)
		{
			if (BuffEffectsByEnemyType.TryGetValue(entityType, out var effects))
			{
				foreach (CombatBuffEffect effect in effects)
				{
					if (effect.Type == buffType)
					{
						return effect;
					}
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Creates the type's list even when the effect is then skipped. An effect whose Type is
		/// already present for this entity type is ignored, so the first one stays.
		/// </summary>
		public static void AddEnemyTypeBuffEffect(CombatEntityType entityType, CombatBuffEffect buffEffect)
		{
			if (!BuffEffectsByEnemyType.TryGetValue(entityType, out var effects))
			{
				effects = new List<CombatBuffEffect>();
				BuffEffectsByEnemyType.Add(entityType, effects);
			}
			if (GetEnemyTypeBuffEffect(entityType, buffEffect.Type) == null)
			{
				effects.Add(buffEffect);
			}
		}

		/// <summary>
		/// Each pet except the sheep gives the player a permanent stat buff, and each pet marks
		/// enemy types with loot multipliers. The loot effects are created with a null character
		/// and live only in BuffEffectsByEnemyType. Handling the same pet again refreshes an active
		/// player buff of that type and skips the duplicate loot effects, but the cat's Hag stat
		/// changes are appended again.
		/// </summary>
		public static void HandlePet(ScriptSim_Animal pet)
		{
			switch (pet.animalType)
			{
			case AnimalType.Dog:
				AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, new CombatStats
				{
					Strength = 1
				}, CombatBuffType.DogPlayerBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.Hob, new CombatBuffLootMultiplier(null, CombatBuffType.DogLootBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.GreaterNob, new CombatBuffLootMultiplier(null, CombatBuffType.DogLootBuff));
				break;
			case AnimalType.Cat:
			{
				AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, new CombatStats
				{
					Intelligence = 1
				}, CombatBuffType.CatPlayerBuff));
				// Every entity type tagged Hag gets -2 Strength, Toughness and Constitution plus
				// the cat loot effect; three more types below get the loot effect only.
				List<CombatEntityType> allEntityTypesWithTag = CombatData.GetAllEntityTypesWithTag(CombatEntityTagType.Hag);
				foreach (CombatEntityType entityType in allEntityTypesWithTag)
				{
					AddPermanentEnemyStatChanges(entityType, new CombatStats
					{
						Strength = -2,
						Toughness = -2,
						Constitution = -2
					});
					AddEnemyTypeBuffEffect(entityType, new CombatBuffLootMultiplier(null, CombatBuffType.CatLootBuff));
				}
				AddEnemyTypeBuffEffect(CombatEntityType.Banshee, new CombatBuffLootMultiplier(null, CombatBuffType.CatLootBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.EliteBanshee, new CombatBuffLootMultiplier(null, CombatBuffType.CatLootBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.Remnant, new CombatBuffLootMultiplier(null, CombatBuffType.CatLootBuff));
				break;
			}
			case AnimalType.Pig:
				AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, new CombatStats
				{
					Toughness = 1
				}, CombatBuffType.PigPlayerBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.Barghest, new CombatBuffLootMultiplier(null, CombatBuffType.PigLootBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.Croaker, new CombatBuffLootMultiplier(null, CombatBuffType.PigLootBuff));
				break;
			case AnimalType.Owl:
				AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, new CombatStats
				{
					Constitution = 2
				}, CombatBuffType.OwlPlayerBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.Nymph, new CombatBuffLootMultiplier(null, CombatBuffType.OwlLootBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.Lob, new CombatBuffLootMultiplier(null, CombatBuffType.OwlLootBuff));
				break;
			case AnimalType.Bumpa:
			{
				AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, new CombatStats
				{
					Toughness = 2
				}, CombatBuffType.BumpaPlayerBuff));
				// Every entity type tagged Elite gets the Bumpa loot effect.
				List<CombatEntityType> allEntityTypesWithTag = CombatData.GetAllEntityTypesWithTag(CombatEntityTagType.Elite);
				foreach (CombatEntityType eliteType in allEntityTypesWithTag)
				{
					AddEnemyTypeBuffEffect(eliteType, new CombatBuffLootMultiplier(null, CombatBuffType.BumpaLootBuff));
				}
				break;
			}
			case AnimalType.Sheep:
				AddEnemyTypeBuffEffect(CombatEntityType.Fachen, new CombatBuffLootMultiplier(null, CombatBuffType.SheepLootBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.EliteFachen, new CombatBuffLootMultiplier(null, CombatBuffType.SheepLootBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.Ogyr, new CombatBuffLootMultiplier(null, CombatBuffType.SheepLootBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.EliteOgyr, new CombatBuffLootMultiplier(null, CombatBuffType.SheepLootBuff));
				AddEnemyTypeBuffEffect(CombatEntityType.Nob, new CombatBuffLootMultiplier(null, CombatBuffType.SheepLootBuff));
				break;
			}
		}
	}
}
