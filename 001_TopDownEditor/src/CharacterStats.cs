/*
 * Holds a character's ten base stats and turns them into the effective values used in play. An
 * instance is either bound to an NPC through Init, or left unbound, in which case age, spirit
 * effects, buffs and intro answers are read from GameStatePlayGame's player state. GetStat adds
 * PermanentStat (base plus an age curve and spirit effect, clamped to 1..20) to TemporaryModifier
 * (buffs, intro answers, shop perks, worker setup and weather), then clamps the sum again through
 * GetCappedValue. GenerateRandomChildStats builds an unbound set from a fixed start, a random
 * spread of points and the player's recorded point gains.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class CharacterStats
	{
		/// <summary>
		/// The ten stats in alphabetical order; GenerateRandomChildStats walks indexes 0 to 9, so
		/// that loop assumes exactly this count.
		/// </summary>
		public static List<StatType> StatList = new List<StatType> { 
			StatType.ACCURACY,
			StatType.BARTER,
			StatType.CHARM,
			StatType.CONSTITUTION,
			StatType.INTELLIGENCE,
			StatType.SPEED,
			StatType.STAMINA,
			StatType.STRENGTH,
			StatType.TOUGHNESS,
			StatType.VIRILITY };

		/// <summary>
		/// Set only through Init; null for the player's own stats and for sets made by
		/// GenerateRandomChildStats, which routes every lookup below to the player.
		/// </summary>
		ScriptSim_NPC linkedSim = null;
		/// <summary>
		/// Null both when no sim is linked and when the linked sim has no saveData, so checks on it
		/// cover both cases.
		/// </summary>
		SimSaveData linkedSimData
		{
			get { if (linkedSim != null) { return linkedSim.saveData; } return null; }
		}

		/// <summary>
		/// Each base stat starts at 10, and the attribute marks it with a range of 1 to 20.
		/// </summary>
		[Counter(1,20)]
		public int BASE_INTELLIGENCE = 10;
		[Counter(1, 20)]
		public int BASE_STRENGTH = 10;
		[Counter(1, 20)]
		public int BASE_STAMINA = 10;
		[Counter(1, 20)]
		public int BASE_BARTER = 10;
		[Counter(1, 20)]
		public int BASE_CHARM = 10;
		[Counter(1, 20)]
		public int BASE_ACCURACY = 10;
		[Counter(1, 20)]
		public int BASE_CONSTITUTION = 10;
		[Counter(1, 20)]
		public int BASE_TOUGHNESS = 10;
		[Counter(1, 20)]
		public int BASE_SPEED = 10;
		[Counter(1, 20)]
		public int BASE_VIRILITY = 10;

		public CharacterStats() { }
		public CharacterStats(ScriptSim_NPC sim) { Init(sim); }
		/// <summary>
		/// Only binds the sim; no stat values are read from it here.
		/// </summary>
		internal void Init(ScriptSim_NPC sim)
		{
			this.linkedSim = sim;
		}

		/// <summary>
		/// Starting values sum to 53, so 75 - 53 = 22 points are handed out at random, each to a
		/// stat still below its GetMaxForStat cap. The caps sum to 113, so the loop always finds
		/// room for all 22.
		/// </summary>
		internal static CharacterStats GenerateRandomChildStats()
		{
			CharacterStats stats = new CharacterStats();

			// start with 10 set (5, 5, 5, 6, 3, 6, 7, 5, 5, 6)
			stats.SetStat(StatType.ACCURACY, 5);
			stats.SetStat(StatType.BARTER, 5);
			stats.SetStat(StatType.CHARM, 5);
			stats.SetStat(StatType.CONSTITUTION, 6);
			stats.SetStat(StatType.INTELLIGENCE, 3); 
			stats.SetStat(StatType.SPEED, 6);
			stats.SetStat(StatType.STAMINA, 7);
			stats.SetStat(StatType.STRENGTH, 5);
			stats.SetStat(StatType.TOUGHNESS, 5);
			stats.SetStat(StatType.VIRILITY, 6);

			int points = 75 - stats.GetBaseStatTotal();

			while (points > 0)
			{
				// A pick that lands on a stat already at its cap is simply redrawn, since points
				// only drops when a stat is raised.
				StatType stat = StatList.GetRandomItem(null);
				if(stats.GetRawBaseStat(stat) < GetMaxForStat(stat))
				{
					stats.SetStat(stat, stats.GetRawBaseStat(stat) + 1);
					points--;
				}
			}

			// Adds the player's gains for each stat on top of the random result, capped at 20. For
			// example, a strength of 9 with 14 gained becomes 20, not 23.
			for (int s = 0; s < 10; s++)
			{
				// add the player gains here! 
				int origstat = stats.GetRawBaseStat(StatList[s]);
				stats.SetStat(StatList[s], Math.Min(20, stats.GetRawBaseStat(StatList[s]) + GameStatePlayGame.saveData.PlayerData.PointsGained[(int)StatList[s]]));
				// The message is printed only when the value actually moved, so stats with no
				// gains, or already at 20, stay silent.
				if (origstat != stats.GetRawBaseStat(StatList[s]))
				{
					Command.Print(string.Format("Up to {0} Player Stat Point Gains Added, {1} changed from {2} to {3}", GameStatePlayGame.saveData.PlayerData.PointsGained[(int)StatList[s]], StatList[s], origstat, stats.GetRawBaseStat(StatList[s])));
				}
			}
			
			return stats;
		}

		/// <summary>
		/// Sums the raw fields, with no age, spirit or modifier applied.
		/// </summary>
		internal int GetBaseStatTotal()
		{
			return (BASE_ACCURACY +  BASE_BARTER + BASE_CHARM + BASE_CONSTITUTION + BASE_INTELLIGENCE + BASE_SPEED + 
				BASE_STAMINA + BASE_STRENGTH + BASE_TOUGHNESS + BASE_VIRILITY);
		}

		/// <summary>
		/// Upper bounds used only while spreading random child points; the trailing 12 covers any
		/// stat not listed.
		/// </summary>
		static int GetMaxForStat(StatType statType)
		{
			switch (statType)
			{
				case StatType.INTELLIGENCE:
					return 9;
				case StatType.STRENGTH:
					return 11;
				case StatType.STAMINA:
					return 13;
				case StatType.BARTER:
					return 11;
				case StatType.CHARM:
					return 11;
				case StatType.ACCURACY:
					return 11;
				case StatType.CONSTITUTION:
					return 12;
				case StatType.TOUGHNESS:
					return 11;
				case StatType.SPEED:
					return 12;
				case StatType.VIRILITY:
					return 12; 
			}
			return 12;
		}

		/// <summary>
		/// Hands off to the static overload, which reads sim.stats rather than this instance's
		/// fields directly.
		/// </summary>
		public int GetStat(StatType stat)
		{
			if (linkedSim != null) { return GetStat(linkedSim, stat); }
			else { throw new Exception(string.Format("Can't get NPC stats for a sim that isn't an NPC: {0}.", linkedSim.UniqueID)); }
		}
		
		/// <summary>
		/// Uses the sim's current age for every stat; only intelligence, strength, barter, accuracy
		/// and speed get the sim's spirit effect, while the other five getters pass a spirit effect
		/// of 0. An unlisted stat yields 0.
		/// </summary>
		public static int GetStat(ScriptSim_NPC sim, StatType stat)
		{
			switch (stat)
			{
				case StatType.INTELLIGENCE:
					return sim.stats.GetIntelligence(sim.GetCurrentAge(), sim.GetSpiritEffect(StatType.INTELLIGENCE), 100);
					
				case StatType.STRENGTH:
					return sim.stats.GetStrength(sim.GetCurrentAge(), sim.GetSpiritEffect(StatType.STRENGTH), 100);
					
				case StatType.STAMINA:
					return sim.stats.GetStamina(sim.GetCurrentAge(), 100);
					
				case StatType.BARTER:
					return sim.stats.GetBarter(sim.GetCurrentAge(), sim.GetSpiritEffect(StatType.BARTER), 100);
					
				case StatType.CHARM:
					return sim.stats.GetCharm(sim.GetCurrentAge(), 100);
					
				case StatType.ACCURACY:
					return sim.stats.GetAccuracy(sim.GetCurrentAge(), sim.GetSpiritEffect(StatType.ACCURACY), 100);
					
				case StatType.CONSTITUTION:
					return sim.stats.GetConstitution(sim.GetCurrentAge(), 100);
					
				case StatType.TOUGHNESS:
					return sim.stats.GetToughness(sim.GetCurrentAge(), 100);
					
				case StatType.SPEED:
					return sim.stats.GetSpeed(sim.GetCurrentAge(), sim.GetSpiritEffect(StatType.SPEED), 100);
					
				case StatType.VIRILITY:
					return sim.stats.GetVirility(sim.GetCurrentAge(), 100);
					
			}
			return 0;
		}

		/// <summary>
		/// Scales by modifier percent, truncates and clamps to 1..20. For example, 14 at 150 gives
		/// 21 and is clamped to 20; 13 at 50 gives 6.5, truncated to 6; 0 gives 1.
		/// </summary>
		public int GetCappedValue(int value, int modifier = 100)
		{
			return MathHelper.Clamp((int)(value/(100d)*modifier), 1, 20);
		}
        /// <summary>
        /// Passes the raw base fields, so traits come from the stats before any age curve, spirit
        /// effect or modifier.
        /// </summary>
        internal List<ItemTrait> GetTraitsFromStats(bool allowvirility)
        {
            return ScriptSim_NPC.GetTraitsFromStats(BASE_INTELLIGENCE, BASE_STRENGTH, BASE_STAMINA, BASE_BARTER, BASE_CHARM, BASE_ACCURACY, BASE_CONSTITUTION, BASE_TOUGHNESS, BASE_SPEED, BASE_VIRILITY, allowvirility);
        }

		/// <summary>
		/// The age and spirit effect resolved here feed nothing below; PermanentStat resolves its
		/// own from the same overrides.
		/// </summary>
		public int GetStat(StatType stat, int? overrideAge = null, int? overrideAncientSpiritEffect = null, int modifier = 100)
		{
			int age = overrideAge.HasValue ? overrideAge.Value : this.linkedSim == null ? GameStatePlayGame.player.Age : linkedSim.GetCurrentAge();
			int spiritEffect = overrideAncientSpiritEffect.HasValue ? overrideAncientSpiritEffect.Value : this.linkedSim == null ? GameStatePlayGame.saveData.PlayerData.GetSpiritEffect(stat) : linkedSim.GetSpiritEffect(stat);
			int base_value = PermanentStat(stat, overrideAge, overrideAncientSpiritEffect);
			// Called with the stat alone, so the temporary part always uses the linked sim's or
			// player's current age and spirit, not the overrides passed in.
			int temp =TemporaryModifier(stat);

			// PermanentStat is already clamped to 1..20 before temp is added, so the final clamp
			// bounds the sum again; 18 permanent plus 5 temporary gives 20.
			return GetCappedValue(base_value + temp, modifier);
		}

		/// <summary>
		/// Same mapping as GetRawStat, except an unlisted stat returns 0 here and -1 there.
		/// </summary>
		public int GetRawBaseStat(StatType stat)
		{
			switch (stat)
			{
				case StatType.ACCURACY:
					return BASE_ACCURACY;

				case StatType.BARTER:
					return BASE_BARTER;

				case StatType.CHARM:
					return BASE_CHARM;

				case StatType.CONSTITUTION:
					return BASE_CONSTITUTION;

				case StatType.INTELLIGENCE:
					return BASE_INTELLIGENCE;

				case StatType.SPEED:
					return BASE_SPEED;

				case StatType.STAMINA:
					return BASE_STAMINA;

				case StatType.STRENGTH:
					return BASE_STRENGTH;

				case StatType.TOUGHNESS:
					return BASE_TOUGHNESS;

				case StatType.VIRILITY:
					return BASE_VIRILITY;
			}
			return 0;
		}

		/// <summary>
		/// Age and spirit come from the overrides when given, otherwise from the linked sim,
		/// otherwise from the player. Each stat then gets its own age curve in whole decades,
		/// computed with integer division.
		/// </summary>
		public int PermanentStat(StatType stat, int? overrideAge = null, int? overrideAncientSpiritEffect = null)
		{
			
			int age = overrideAge.HasValue ? overrideAge.Value : this.linkedSim == null ? GameStatePlayGame.player.Age : linkedSim.GetCurrentAge();
			int spiritEffect = overrideAncientSpiritEffect.HasValue ? overrideAncientSpiritEffect.Value : this.linkedSim == null ? GameStatePlayGame.saveData.PlayerData.GetSpiritEffect(stat) : linkedSim.GetSpiritEffect(stat);
			int perm_value = 0;

			switch (stat)
			{
				case StatType.ACCURACY:
					// No change before 40; at 40 it is -1, at 55 -2, at 70 -4. Barter below
					// mirrors this as a gain.
					perm_value = BASE_ACCURACY - (age >= 40 ? (age - 30) / 10 : 0);
					break;

				case StatType.BARTER:
					perm_value = BASE_BARTER + (age >= 40 ? (age - 30) / 10 : 0);
					break;

				case StatType.CHARM:
					// Flat below 30, rising from 30 by decades counted from AdultChange, and from
					// 60 it steps down from +4; at 75 that is +4 - 1 = +3.
					if (age < 30)
					{
						perm_value = BASE_CHARM;
					}
					else if (age < 60)
					{
						perm_value = BASE_CHARM + (age - ScriptSim_NPC.AdultChange) / 10;
					}
					else
					{
						perm_value = BASE_CHARM + 4 - ((age - 60) / 10);
					}
						break;

				case StatType.CONSTITUTION:
					// No change before 50; at 50 it is -1, at 65 -2.
					perm_value = BASE_CONSTITUTION - (age >= 50 ? (age - 40) / 10 : 0);
					break;

				case StatType.INTELLIGENCE:
					// Grows from birth by a tenth of the age, up to +5; at 35 that is +3, and from
					// 50 on it stays +5.
					perm_value = BASE_INTELLIGENCE + Math.Min(5, (age / 10));
					break;

				case StatType.SPEED:
					// From 30 on, loses one per decade counted from AdultChange.
					perm_value = BASE_SPEED - (age >= 30 ? (age - ScriptSim_NPC.AdultChange) / 10 : 0);
					break;

				case StatType.STAMINA:
					if (age < ScriptSim_NPC.AdultChange)
					{
						perm_value = BASE_STAMINA;
					}
					else if (age < 30)
					{
						perm_value = BASE_STAMINA + 2;
					}
					else if (age < 50)
					{
						perm_value = BASE_STAMINA + 3;
					}
					else
					{
						// From 50 on, the +3 falls one per full decade past 40; at 50 it is +2, at
						// 70 0.
						perm_value = BASE_STAMINA + 3 - ((age - 40) / 10);
					}
					break;

				case StatType.STRENGTH:
					if (age < ScriptSim_NPC.AdultChange)
					{
						perm_value = BASE_STRENGTH;
					}
					else if (age < 60)
					{
						// Adds a tenth of the full age, not the years past adulthood; at 45 that
						// is +4.
						perm_value = BASE_STRENGTH + (age / 10);
					}
					else
					{
						// At 60 this is +4 - 1 = +3, and at 80 +4 - 3 = +1.
						perm_value = BASE_STRENGTH + 4 - ((age - 50) / 10);
					}
					break;

				case StatType.TOUGHNESS:
					if (age < ScriptSim_NPC.AdultChange)
					{
						perm_value = BASE_TOUGHNESS;
					}
					else if (age < 30)
					{
						perm_value = BASE_TOUGHNESS + 2;
					}
					else
					{
						// From 30 on, one per decade counted from AdultChange, capped at +3.
						perm_value = BASE_TOUGHNESS + Math.Min(3, (age - ScriptSim_NPC.AdultChange) / 10);
					}
					break;

				case StatType.VIRILITY:
					if (age < ScriptSim_NPC.AdultChange)
					{
						// Set to 0 outright rather than from the base, so before AdultChange only
						// the spirit effect lifts it, and the clamp below raises it to at least 1.
						perm_value = 0;
					}
					else if (age < 30)
					{
						perm_value = BASE_VIRILITY + 2;
					}
					else if (age < 40)
					{
						perm_value = BASE_VIRILITY + 3;
					}
					else
					{
						// Drops two per full decade past 30; at 40 it is +3 - 2 = +1, at 50 +3 - 4
						// = -1.
						perm_value = BASE_VIRILITY + 3 - ((age - 30) / 10 * 2);
					}
					break;
			}

			// The spirit effect is added after the age curve, and the clamp below bounds the
			// result to 1..20.
			perm_value += spiritEffect;

			return GetCappedValue(perm_value, 100);
		}

		/// <summary>
		/// No upper bound is applied, so repeated calls can push a base past 20; the effective
		/// value is still clamped by GetCappedValue.
		/// </summary>
		internal void IncreaseStatByOne(StatType stat)
		{
			switch (stat)
			{
				case StatType.INTELLIGENCE:
					BASE_INTELLIGENCE++;
					break;

				case StatType.STRENGTH:
					BASE_STRENGTH++;
					break;

				case StatType.STAMINA:
					BASE_STAMINA++;
					break;

				case StatType.BARTER:
					BASE_BARTER++;
					break;

				case StatType.CHARM:
					BASE_CHARM++;
					break;

				case StatType.ACCURACY:
					BASE_ACCURACY++;
					break;

				case StatType.CONSTITUTION:
					BASE_CONSTITUTION++;
					break;

				case StatType.TOUGHNESS:
					BASE_TOUGHNESS++;
					break;

				case StatType.SPEED:
					BASE_SPEED++;
					break;

				case StatType.VIRILITY:
					BASE_VIRILITY++;
					break;
			}
		}
		
		/// <summary>
		/// Writes the raw field as given with no clamping; an unlisted stat leaves every field
		/// unchanged.
		/// </summary>
		internal void SetStat(StatType stat, int value)
		{
			switch (stat)
			{
				case StatType.INTELLIGENCE:
					BASE_INTELLIGENCE = value;
					break;

				case StatType.STRENGTH:
					BASE_STRENGTH = value;
					break;

				case StatType.STAMINA:
					BASE_STAMINA = value;
					break;

				case StatType.BARTER:
					BASE_BARTER = value;
					break;

				case StatType.CHARM:
					BASE_CHARM = value;
					break;

				case StatType.ACCURACY:
					BASE_ACCURACY = value;
					break;

				case StatType.CONSTITUTION:
					BASE_CONSTITUTION = value;
					break;

				case StatType.TOUGHNESS:
					BASE_TOUGHNESS = value;
					break;

				case StatType.SPEED:
					BASE_SPEED = value;
					break;

				case StatType.VIRILITY:
					BASE_VIRILITY = value;
					break;
			}
		}

		internal int GetRawStat(StatType stat)
		{
			switch (stat)
			{
				case StatType.INTELLIGENCE:
					return BASE_INTELLIGENCE;

				case StatType.STRENGTH:
					return BASE_STRENGTH;

				case StatType.STAMINA:
					return BASE_STAMINA;

				case StatType.BARTER:
					return BASE_BARTER;

				case StatType.CHARM:
					return BASE_CHARM;

				case StatType.ACCURACY:
					return BASE_ACCURACY;

				case StatType.CONSTITUTION:
					return BASE_CONSTITUTION;

				case StatType.TOUGHNESS:
					return BASE_TOUGHNESS;

				case StatType.SPEED:
					return BASE_SPEED;

				case StatType.VIRILITY:
					return BASE_VIRILITY;

				default:
					return -1;
			}
		}

		/// <summary>
		/// Convenience overload that discards the ref total.
		/// </summary>
		public int TemporaryModifier(StatType stat, int? specificAge = null, int? overrideAncientSpiritEffect = null)
		{
			int amount = 0;
			return TemporaryModifier(stat, ref amount, specificAge, overrideAncientSpiritEffect);
		}

		/// <summary>
		/// Builds one total from several sources: the linked buff or intro answers, the player's
		/// active buff when unbound, shop perks, worker setup values, the mirror virility bonus and
		/// the weather shift. The same total goes into amount and is returned.
		/// </summary>
		public int TemporaryModifier(StatType stat, ref int amount, int? specificAge = null, int? overrideAncientSpiritEffect = null)
		{
			int age = specificAge.HasValue ? specificAge.Value : this.linkedSim == null ? GameStatePlayGame.player.Age : linkedSim.GetCurrentAge();
			amount = 0;// default to zero for the ref return


			// For a linked sim this is its current buff; when linkedSimData is null it is the
			// player's intro-answer bonuses.
			amount += GetLinkedCharacterStatAffect(stat);

			// The player's active buff counts only for an unbound instance, so NPC sets ignore it.
			if (linkedSim == null && GameStatePlayGame.player.activeBuff != null)
			{
				int val = GameStatePlayGame.player.activeBuff.GetStatEffect(stat);
				amount += val;
			}
			
			int perm = 0;
			// perm collects shop and worker-setup bonuses before being folded into amount.
			if (linkedSim != null)
			{
				perm += GetModifierForShopPerks(stat, linkedSim);
			}

			switch (stat)
			{
				case StatType.ACCURACY:
					// Each worker-setup value is added as it stands to the stats it is tied to
					// here; speed and charm each sum three of them.
					if(linkedSimData != null && linkedSimData.workerSetup != null) { perm += linkedSimData.workerSetup.Bcraft; }
					break;
				case StatType.CONSTITUTION:
					if(linkedSimData != null && linkedSimData.workerSetup != null) { perm += linkedSimData.workerSetup.Apoth; }
					break;
				case StatType.INTELLIGENCE:
					if(linkedSimData != null && linkedSimData.workerSetup != null) { perm += linkedSimData.workerSetup.Apoth; }
					break;
				case StatType.SPEED:
					if (linkedSimData != null && linkedSimData.workerSetup != null)
					{
						perm += linkedSimData.workerSetup.Bmith + linkedSimData.workerSetup.Bcraft + linkedSimData.workerSetup.Inn;
					}
					break;
				case StatType.CHARM:
					if (linkedSimData != null && linkedSimData.workerSetup != null)
					{
						perm += linkedSimData.workerSetup.Bmith + linkedSimData.workerSetup.Inn + linkedSimData.workerSetup.Goods;
					}
					break;
				case StatType.BARTER:
					if(linkedSimData != null && linkedSimData.workerSetup != null) { perm += linkedSimData.workerSetup.Goods; }
					break;
				case StatType.VIRILITY:
					if (linkedSimData == null)
					{
						// Assigns instead of adding, so whatever perm held is replaced by the
						// mirror bonus or by 0.
						perm = GameStatePlayGame.player.virilityEffectActive ? GameStatePlayGame.balance.MirrorVirilityBonus : 0;
					}
					break;
			}
			amount += perm;

			// The weather shift is the difference ModifyStat makes to the clamped permanent value.
			// If it turns a 12 into 14, amount gains 2.
			int base_value = PermanentStat(stat, specificAge, overrideAncientSpiritEffect);
			int eventmodified = EventWeatherManager.ModifyStat(base_value, stat);
			int weather_modifier = eventmodified - base_value;
			amount += weather_modifier;

			return amount;
		}

		/// <summary>
		/// Perks count only for a worker who is assigned to a shop and currently working there. The
		/// Training3 perk gives +5 and takes precedence over Training1 or Training2, which give +3.
		/// </summary>
		private int GetModifierForShopPerks(StatType stat, ScriptSim_NPC linkedSim)
		{
			int basemodifier = 0;
			Shop workerShop = GameStatePlayGame.saveData.GetShopForWorker(linkedSim.UniqueID);

			int chance = 3;
			int higher = 5;
			if (workerShop != null && workerShop.IsWorkerWorking(linkedSim.UniqueID))
			{
				switch (stat)
				{
					case StatType.VIRILITY:
						break;
					case StatType.INTELLIGENCE:
						if(workerShop.typeOfShop == ShopType.Apothecary)
						{
							if (workerShop.HasStaffTraining3Perk()) { basemodifier += higher; }
							else if (workerShop.HasStaffTraining1Perk()) { basemodifier += chance; }
						}
						break;
					case StatType.STRENGTH:
						if (workerShop.typeOfShop == ShopType.Blacksmith)
						{
							if (workerShop.HasStaffTraining3Perk()) { basemodifier += higher; }
							else if (workerShop.HasStaffTraining1Perk()) { basemodifier += chance; }
						}
						break;
					case StatType.STAMINA:
						if (workerShop.HasMorale1PerkForShopType())
						{
							// Adds half the worker's opinion rating, truncated by the integer
							// cast, so a rating of 7 gives +3.
							basemodifier += (int)linkedSim.Opinion.CurrentRating / 2;
						}
						break;
					case StatType.BARTER:
						if (workerShop.typeOfShop == ShopType.GoodsStore)
						{
							if (workerShop.HasStaffTraining3Perk()) { basemodifier += higher; }
							else if (workerShop.HasStaffTraining1Perk()) { basemodifier += chance; }
							// Applies on top of the training bonus, only for goods stores, when
							// the player's shop data has the barter perk for that shop's
							// specialisation.
							if (GameStatePlayGame.saveData.PlayerData.shopData.HasSpecialisationBarterPerkActive(workerShop.GetSpecialisation()))
							{
								basemodifier += 2;
							}
						}
						break;
					case StatType.ACCURACY:
						if (workerShop.typeOfShop == ShopType.Blacksmith)
						{
							if (workerShop.HasStaffTraining3Perk()) { basemodifier += higher; }
							else if (workerShop.HasStaffTraining2Perk()) { basemodifier += chance; }
						}
						break;
					case StatType.CONSTITUTION:
						if (workerShop.typeOfShop == ShopType.Apothecary)
						{
							if (workerShop.HasStaffTraining3Perk()) { basemodifier += higher; }
							else if (workerShop.HasStaffTraining2Perk()) { basemodifier += chance; }
						}
						break;
					case StatType.SPEED:
						if (workerShop.typeOfShop == ShopType.GoodsStore)
						{
							if (workerShop.HasStaffTraining3Perk()) { basemodifier += higher; }
							else if (workerShop.HasStaffTraining2Perk()) { basemodifier += chance; }
						}
						break;
				}
			}
			// Checked outside the working test, so a happy worker in a shop with the Morale2 perk
			// gets +2 on every stat, virility included, even when not currently working.
			if(workerShop != null && workerShop.HasMorale2PerkForShopType() && (linkedSim.saveData.workerSetup.Mood == Shop.CharacterMood.Happy))
			{
				basemodifier += 2;
			}

			return basemodifier;
		}

		/// <summary>
		/// A linked sim with data gives its current buff's effect, or 0 without a buff. With no
		/// linked sim data, the player's intro answers give +2 per match.
		/// </summary>
		private int GetLinkedCharacterStatAffect(StatType stat)
		{
			if (linkedSimData != null)
			{
				if (linkedSimData.CurrentBuff != null)
				{
					return linkedSimData.CurrentBuff.GetStatEffect(stat);
				}
			}
			else
			{
				// Each first-question answer grants +2 to one fixed stat: 1 barter, 2 virility, 3
				// toughness, 4 stamina.
				int amount = 0;
				if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q1A1) && (stat == StatType.BARTER))
				{
					amount += 2;
				}

				if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q1A2) && (stat == StatType.VIRILITY))
				{
					amount += 2;
				}

				if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q1A3) && (stat == StatType.TOUGHNESS))
				{
					amount += 2;
				}

				if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q1A4) && (stat == StatType.STAMINA))
				{
					amount += 2;
				}

				// Each first-question answer also grants +2 to a second stat that depends on the
				// second-question answer. For example, answers Q1A1 and Q2A1 give barter +2 and
				// speed +2.
				if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q1A1) && IsQuestionTwoStat(1,stat))
				{
					amount += 2;
				}

				if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q1A2) && IsQuestionTwoStat(2, stat))
				{
					amount += 2;
				}

				if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q1A3) && IsQuestionTwoStat(3,stat))
				{
					amount += 2;
				}

				if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q1A4) && IsQuestionTwoStat(4,stat))
				{
					amount += 2;
				}

				return amount;
			}
			return 0;
		}

		/// <summary>
		/// Maps a first-question answer number and the player's second-question answer to one stat.
		/// Second answers are tested in order A1 to A4 and the first one present decides; an
		/// unknown number or no second answer gives false.
		/// </summary>
		private bool IsQuestionTwoStat(int answernumber, StatType stat)
		{
			switch (answernumber)
			{
				case 1:
					if(GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A1))
					{
						return StatType.SPEED == stat;
					}
					else if(GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A2))
					{
						return StatType.CONSTITUTION == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A3))
					{
						return StatType.STAMINA == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A4))
					{
						return StatType.STRENGTH== stat;
					}
					break;
				case 2:
					if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A1))
					{
						return StatType.INTELLIGENCE == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A2))
					{
						return StatType.SPEED == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A3))
					{
						return StatType.TOUGHNESS == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A4))
					{
						return StatType.CHARM == stat;
					}
					break;
				case 3:
					if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A1))
					{
						return StatType.ACCURACY == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A2))
					{
						return StatType.INTELLIGENCE == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A3))
					{
						return StatType.VIRILITY == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A4))
					{
						return StatType.STRENGTH == stat;
					}
					break;
				case 4:
					if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A1))
					{
						return StatType.BARTER == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A2))
					{
						return StatType.INTELLIGENCE == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A3))
					{
						return StatType.CONSTITUTION == stat;
					}
					else if (GameStatePlayGame.saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q2A4))
					{
						return StatType.CHARM == stat;
					}
					break;
			}
			return false;
		}
		/// <summary>
		/// Uses the player's age and spirit effect even when this instance is linked to a sim; only
		/// the temporary part still follows the link.
		/// </summary>
		internal int GetPlayerStat(StatType stat)
		{
			return GetStat(stat, GameStatePlayGame.player.Age, GameStatePlayGame.saveData.PlayerData.GetSpiritEffect(stat), 100);
		}
		internal int GetAccuracy(int age, int spiritEffect, int modifier = 100)
		{
			return GetStat(StatType.ACCURACY, age, spiritEffect, modifier);
		}
		internal int GetBarter(int age, int spiritEffect, int modifier = 100)
		{
			return GetStat(StatType.BARTER, age, spiritEffect, modifier);
		}
		/// <summary>
		/// Charm, constitution, stamina, toughness and virility take no spirit argument and force a
		/// spirit effect of 0 into GetStat.
		/// </summary>
		internal int GetCharm(int age, int modifier = 100)
		{
			return GetStat(StatType.CHARM, age, 0, modifier);
		}
		internal int GetConstitution(int age, int modifier = 100)
		{
			return GetStat(StatType.CONSTITUTION, age, 0, modifier);
		}
		internal int GetIntelligence(int age, int spiritEffect, int modifier = 100)
		{
			return GetStat(StatType.INTELLIGENCE, age, spiritEffect, modifier);
		}
		internal int GetSpeed(int age, int spiritEffect, int modifier = 100)
		{
			return GetStat(StatType.SPEED, age, spiritEffect, modifier);
		}
		internal int GetStamina(int age, int modifier = 100)
		{
			return GetStat(StatType.STAMINA, age, 0, modifier);
		}
		internal int GetStrength(int age, int spiritEffect, int modifier = 100)
		{
			return GetStat(StatType.STRENGTH, age, spiritEffect, modifier);
		}
		internal int GetToughness(int age, int modifier = 100)
		{
			return GetStat(StatType.TOUGHNESS, age, 0, modifier);
		}
		internal int GetVirility(int age, int modifier = 100)
		{
			return GetStat(StatType.VIRILITY, age, 0, modifier);
		}

		/// <summary>
		/// The status screen's form: hasVirilityTrait tells whether the character carries the
		/// Virility trait, whose bonus TemporaryModifier already adds, so the stat is the same.
		/// </summary>
		internal int GetVirility(int age, bool hasVirilityTrait)
		{
			return GetVirility(age);
		}

		/// <summary>
		/// Passing null as spirit falls back to the linked sim's spirit effect when one is linked,
		/// otherwise the player's, while the age is always the player's.
		/// </summary>
		internal int GetPlayerAccuracy()
		{
			return GetStat(StatType.ACCURACY, GameStatePlayGame.player.Age, null, 100);
		}
		internal int GetPlayerBarter()
		{
			return GetStat(StatType.BARTER, GameStatePlayGame.player.Age, null, 100);
		}
		internal int GetPlayerCharm()
		{
			return GetStat(StatType.CHARM, GameStatePlayGame.player.Age, null, 100);
		}
		internal int GetPlayerConstitution()
		{
			return GetStat(StatType.CONSTITUTION, GameStatePlayGame.player.Age, null, 100);
		}
		internal int GetPlayerIntelligence()
		{
			return GetStat(StatType.INTELLIGENCE, GameStatePlayGame.player.Age, null, 100);
		}
		internal int GetPlayerSpeed()
		{
			return GetStat(StatType.SPEED, GameStatePlayGame.player.Age, null, 100);
		}
		internal int GetPlayerStamina()
		{
			return GetStat(StatType.STAMINA, GameStatePlayGame.player.Age, null, 100);
		}
		internal int GetPlayerStrength()
		{
			return GetStat(StatType.STRENGTH, GameStatePlayGame.player.Age, null, 100);
		}
		internal int GetPlayerToughness()
		{
			return GetStat(StatType.TOUGHNESS, GameStatePlayGame.player.Age, null, 100);
		}
		internal int GetPlayerVirility()
		{
			return GetStat(StatType.VIRILITY, GameStatePlayGame.player.Age, null, 100);
		}
	}
}
