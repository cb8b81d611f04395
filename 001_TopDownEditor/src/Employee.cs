/*
 * Holds a worker's progression and the shop-facing view of an employed sim. Worker is the record
 * stored in the sim's save data: XP, skill level, mood, stamina and per-shop stat counters.
 * Employee keeps only a UID and wage figures. Most of its getters resolve that UID through
 * SimManager.PermanentSimLookup and read or create the Worker there, falling back to fixed
 * defaults when the sim is missing. Work flows in through AdjustXP and AdjustEnergy, whose rates
 * depend on mood, stamina and the sim's stats. GetQuality, GetExpectedWage, GetServiceEffect and
 * GetBarteredPrice turn those stats into shop outcomes.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// A worker's mood, from exhausted up to normal; the number in each name is its value.
    /// </summary>
    public enum EmployeeMood
    {
        /// <summary>
        /// Worker.Mood, GetMood and SetMood store these as plain ints, so the code below compares
        /// against the cast values 0, 1 and 2.
        /// </summary>
        _0Exhausted,
        _1Tired,
        _2Normal
    }

    public class Worker
    {
        /// <summary>
        /// Starts at 1, which is Tired in EmployeeMood terms.
        /// </summary>
        public int Mood = 1;
        public double CurrentStamina = 20;
        /// <summary>
        /// Static, so one cap is shared by all workers. AdjustEnergy clamps to it, and
        /// Employee.GetStaminaModifier divides by it.
        /// </summary>
        public static double MaxStamina = 20;
        public int WorkerXP = 0;
        /// <summary>
        /// Highest level reached so far. Only AdjustWorkerXP raises it, and Employee.GetXPLevel
        /// reports this stored value rather than recomputing it from XP.
        /// </summary>
        public int ShopSkillLevel = 0;
        /// <summary>
        /// Per-shop counters. AdjustStatsForShopType raises one of them by one each time a level-up
        /// happens while working that shop type; Bcraft is the blacksmith counter used when
        /// crafting.
        /// </summary>
        public int Bmith;
        public int Bcraft;
        public int Goods;
        public int Inn;
        public int Apoth;

        /// <summary>
        /// Adds XP, and if the new level exceeds the stored one, records it and grants a single
        /// stat point. Going from 400 to 1200 XP crosses two thresholds but still grants one point,
        /// because the stored level jumps straight from 0 to 2.
        /// </summary>
        internal void AdjustWorkerXP(int xp, ShopType shoptype, bool crafting)
        {
            WorkerXP += xp;
            if (GetXPLevel() > ShopSkillLevel)
            {
                ShopSkillLevel = GetXPLevel();
                AdjustStatsForShopType(shoptype,crafting);
            }
        }

        private void AdjustStatsForShopType(ShopType shoptype, bool crafting)
        {
            // Shop types other than the four listed grant no counter.
            switch (shoptype)
            {
                case ShopType.Blacksmith:
                    if(crafting)
                        Bcraft++;
                    else
                        Bmith++;
                    break;
                case ShopType.Apothecary:
                    Apoth++;
                    break;
                case ShopType.Inn:
                    Inn++;
                    break;
                case ShopType.GoodsStore:
                    Goods++;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The thresholds 500, 1000, 2500, 5000 and 10000 map XP to levels 0 to 5. For example,
        /// 3000 XP is level 3.
        /// </summary>
        internal int GetXPLevel()
        {
            if (WorkerXP < 500)
                return 0;
            else if(WorkerXP<1000)
                return 1;
            else if(WorkerXP<2500)
                return 2;
            else if(WorkerXP<5000)
                return 3;
            else if(WorkerXP<10000)
                return 4;
            else
                return 5;
        }

        /// <summary>
        /// Clamps the result into 0..MaxStamina, so a large drain stops at exactly zero, which
        /// Employee.AdjustEnergy tests for.
        /// </summary>
        internal void AdjustEnergy(double amount)
        {
            CurrentStamina += amount;
            if(CurrentStamina<0)
                CurrentStamina = 0;
            else if(CurrentStamina > MaxStamina)
                CurrentStamina = MaxStamina;
        }

        /// <summary>
        /// Subtracts the current level's lower threshold, so 1200 XP gives 200 into level 2. At
        /// level 5 it returns the whole XP total. These thresholds must stay in step with
        /// GetXPLevel.
        /// </summary>
        internal int GetXPTowardsLevel()
        {
            if (WorkerXP < 500)
                return WorkerXP;
            else if (WorkerXP < 1000)
                return WorkerXP-500;
            else if (WorkerXP < 2500)
                return WorkerXP - 1000;
            else if (WorkerXP < 5000)
                return WorkerXP - 2500;
            else if (WorkerXP < 10000)
                return WorkerXP - 5000;
            else
                return WorkerXP;
        }

        /// <summary>
        /// Returns the width of the band that GetXPTowardsLevel counts within; for example, 1500
        /// for the 1000..2500 band. Level 5 has no next band and returns 100.
        /// </summary>
        internal int GetXPForNextLevelTotal()
        {
            if (WorkerXP < 500)
                return 500;
            else if (WorkerXP < 1000)
                return 500;
            else if (WorkerXP < 2500)
                return 1500;
            else if (WorkerXP < 5000)
                return 2500;
            else if (WorkerXP < 10000)
                return 5000;
            else
                return 100;
        }
    }

    /// <summary>
    /// Links a shop to a permanent sim by UID. Stats, mood and XP live on that sim, so this object
    /// carries only the link and the wage figures.
    /// </summary>
    public class Employee
    {
        /// <summary>
        /// Key into SimManager.PermanentSimLookup, -1 until assigned. Lookups on a missing key fall
        /// back to defaults such as "Unknown", mood 1 or a stat of 3.
        /// </summary>
        public int UID = -1;
        /// <summary>
        /// Excluded from XML serialization, unlike UID and the two wage fields.
        /// </summary>
        [XmlIgnore]
        public Shop LinkedShop;
        public int Wage;
        public int WageToPay;

        /// <summary>
        /// Both name properties read the linked sim on every call, so a renamed sim shows at once.
        /// "Unknown" covers an unassigned or removed UID.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (SimManager.PermanentSimLookup.ContainsKey(UID))
                {
                    return SimManager.PermanentSimLookup[UID].DisplayName;
                }
                return "Unknown";
            }
        }

        public string Name
        {
            get
            {
                if (SimManager.PermanentSimLookup.ContainsKey(UID))
                {
                    return SimManager.PermanentSimLookup[UID].Name;
                }
                return "Unknown";
            }
        }

        /// <summary>
        /// Null when the UID is unknown or the sim is not a ScriptSim_NPC. The Worker and
        /// CurrentStamina getters and IsInjured dereference it directly.
        /// </summary>
        public ScriptSim_NPC LinkedNPC
        {
            get
            {
                if (SimManager.PermanentSimLookup.ContainsKey(UID))
                {
                    return SimManager.PermanentSimLookup[UID] as ScriptSim_NPC;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// The Worker lives in the linked NPC's save data, so it is kept out of this object's XML.
        /// </summary>
        [XmlIgnore]
        public Worker Worker
        {
            get
            {
                return LinkedNPC.saveData.workerSetup;
            }
        }

        /// <summary>
        /// Setting it gives the NPC a Worker first if they have never worked.
        /// </summary>
        [XmlIgnore]
        public double CurrentStamina
        {
            // Reads straight from the Worker, without the null handling that the setter has.
            get
            {
                return LinkedNPC.saveData.workerSetup.CurrentStamina;
            }
            set
            {
                if (LinkedNPC == null)
                    return;
                if (LinkedNPC.saveData.workerSetup == null)
                    LinkedNPC.saveData.workerSetup = new Worker();
                LinkedNPC.saveData.workerSetup.CurrentStamina = value;
            }
        }

        /// <summary>
        /// The shared stamina cap of every worker.
        /// </summary>
        internal double GetMaxStamina()
        {
            return Worker.MaxStamina;
        }

        /// <summary>
        /// The name of the linked sim's body in CharacterManager.CharacterLookup, used to draw its
        /// portrait; empty when no sim is linked.
        /// </summary>
        [XmlIgnore]
        public string CharacterBody
        {
            get
            {
                ScriptSimBase sim;
                // Requires the sim to exist and to have at least one animation info; the name of
                // the first entry is used.
                if (SimManager.PermanentSimLookup.TryGetValue(UID, out sim) && sim.AnimComp != null && sim.AnimComp.CharInfoCount > 0)
                {
                    return sim.AnimComp.GetAnimInfo(0).Name;
                }
                return "";
            }
        }

        /// <summary>
        /// Creates the Worker the first time the sim works, then adds XP at GetXPRate. The crafting
        /// flag picks which blacksmith counter a level-up raises.
        /// </summary>
        internal void AdjustXP(ShopType shoptype, bool crafting)
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if(SimManager.PermanentSimLookup[UID].saveData.workerSetup == null)
                {
                    SimManager.PermanentSimLookup[UID].saveData.workerSetup = new Worker();
                }
                SimManager.PermanentSimLookup[UID].saveData.workerSetup.AdjustWorkerXP(GetXPRate(),shoptype, crafting);
            }
        }

        /// <summary>
        /// Returns the stored ShopSkillLevel that AdjustWorkerXP maintains, or 0 when the sim is
        /// missing.
        /// </summary>
        internal int GetXPLevel()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                return SimManager.PermanentSimLookup[UID].saveData.workerSetup.ShopSkillLevel;
            }
            return 0;
        }

        internal int GetXPTowardsLevel()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                return SimManager.PermanentSimLookup[UID].saveData.workerSetup.GetXPTowardsLevel();
            }
            return 0;
        }

        internal int GetXPForNextLevelTotal()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                return SimManager.PermanentSimLookup[UID].saveData.workerSetup.GetXPForNextLevelTotal();
            }
            // Falls back to 100 when the sim is missing, the same value the Worker returns at the
            // top level.
            return 100;
        }

        /// <summary>
        /// Zero stamina gives a rate of 0. Otherwise lower mood values give larger base rates:
        /// Normal 1, Tired 3, Exhausted 5. The base is then scaled by 1 plus
        /// GetIntelligenceXPModifier; at intelligence 10 the modifier is 1, so Tired yields 3 × 2 =
        /// 6 XP.
        /// </summary>
        private int GetXPRate()
        {
            int rate = 0;
            if(CurrentStamina==0)
            {
                rate = 0;
            }
            else if(GetMood()==(int)EmployeeMood._2Normal)
            {
                rate = 1;
            }
            else if (GetMood() == (int)EmployeeMood._1Tired)
            {
                rate = 3;
            }
            else if (GetMood() == (int)EmployeeMood._0Exhausted)
            {
                rate = 5;
            }
            else
                rate = 1;
            // The cast truncates. For example, a base of 1 at intelligence 4 gives 1 × 1.7, which
            // becomes 1.
            rate = (int)(rate * (1f + GetIntelligenceXPModifier()));
            return rate;
        }

        private float GetIntelligenceXPModifier()
        {
            float amm = 1;
            // Moves 0.05 per intelligence point away from 10, so intelligence 14 gives 1.2. The
            // fallback intelligence of 3 gives 0.65.
            amm += (GetIntelligence()-10)*0.05f;
            return amm;
        }

        /// <summary>
        /// Scales the change down by 5% per stamina stat point above 10, and up below 10; stamina
        /// 14 and an amount of -5 give -5 - (-1) = -4. After the Worker clamps the result, reaching
        /// exactly 0 stamina raises mood by one step, but only below Normal and only when the wage
        /// is under the expected one.
        /// </summary>
        internal void AdjustEnergy(double amount, Shop associatedShop)
        {
            float staminamod = (GetStamina() - 10) * 0.05f;
            Worker.AdjustEnergy(amount - (amount*staminamod));
            if (CurrentStamina == 0)
            {
                if (GetMood() < (int)EmployeeMood._2Normal)
                {
                    if (IsUnhappyWithPay(associatedShop))
                    {
                        SetMood((GetMood() + 1));
                    }
                }
            }
        }

        /// <summary>
        /// A game modifier can exempt the NPC. Otherwise the employee is unhappy when Wage is below
        /// GetExpectedWage for the given shop.
        /// </summary>
        private bool IsUnhappyWithPay(Shop associatedShop)
        {
            if (EventGameModifierManager.CheckNeverUnhappyWithPay(LinkedNPC))
                return false;
            return Wage < GetExpectedWage(associatedShop);
        }

        /// <summary>
        /// Counts 3 per quality point and 2 per skill level, then scales by one plus the world shop
        /// level over its maximum. Quality 2 and level 1 give 8 before that scaling.
        /// </summary>
        internal int GetExpectedWage(Shop associatedShop)
        {
            int qual = GetQuality(associatedShop.typeOfShop);
            return (int)((qual * 3 + GetXPLevel() * 2) * (1+(associatedShop.GetWorldShopLevel()/associatedShop.GetMaxWorldShopLevel())));
        }

        /// <summary>
        /// Falls back to 1 when the UID is missing or the sim is not an NPC; in those same cases
        /// SetMood does nothing.
        /// </summary>
        internal int GetMood()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).saveData.workerSetup.Mood;
                }
            }
            return 1;
        }

        internal void SetMood(int newval)
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).saveData.workerSetup.Mood = newval;
                }
            }
        }

        /// <summary>
        /// Each stat getter asks the NPC's stats using its current age. Intelligence, accuracy,
        /// barter and speed also pass that stat's spirit effect and GetStaminaModifier. Strength
        /// passes its spirit effect and 100. Constitution and charm pass only GetStaminaModifier,
        /// while stamina, toughness and virility pass only 100. A missing or non-NPC sim gives 3.
        /// </summary>
        internal int GetIntelligence()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).stats.GetIntelligence(((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetCurrentAge(),((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetSpiritEffect(StatType.INTELLIGENCE), GetStaminaModifier());
                }
            }
            return 3;
        }

        internal int GetAccuracy()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).stats.GetAccuracy(((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetCurrentAge(),((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetSpiritEffect(StatType.ACCURACY), GetStaminaModifier());
                }
            }
            return 3;
        }

        internal int GetStrength()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).stats.GetStrength(((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetCurrentAge(), ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetSpiritEffect(StatType.STRENGTH), 100);
                }
            }
            return 3;
        }

        internal int GetConstitution()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).stats.GetConstitution(((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetCurrentAge(), GetStaminaModifier());
                }
            }
            return 3;
        }

        internal int GetStamina()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).stats.GetStamina(((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetCurrentAge(), 100);
                }
            }
            return 3;
        }

        internal int GetToughness()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).stats.GetToughness(((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetCurrentAge(), 100);
                }
            }
            return 3;
        }

        internal int GetBarter()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).stats.GetBarter(((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetCurrentAge(), ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetSpiritEffect(StatType.BARTER), GetStaminaModifier());
                }
            }
            return 3;
        }

        internal int GetSpeed()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).stats.GetSpeed(((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetCurrentAge(), ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetSpiritEffect(StatType.SPEED), GetStaminaModifier());
                }
            }
            return 3;
        }
        internal int GetCharm()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if(SimManager.PermanentSimLookup[UID]is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).stats.GetCharm(((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetCurrentAge(), GetStaminaModifier());
                }
            }
            return 3;
        }

        /// <summary>
        /// Turns current stamina into a percentage of the shared cap, then steps it down: above 40
        /// gives 100, above 30 gives 80, above 20 gives 50, above 10 gives 40, and anything else
        /// gives 20. For example, 7 of 20 is 35, giving 80. It reads CurrentStamina, so it needs a
        /// linked NPC.
        /// </summary>
        internal int GetStaminaModifier()
        {
            int r = (int)((CurrentStamina / Worker.MaxStamina) * 100f);
            if (r > 40)
                return 100;
            else if (r > 30)
                return 80;
            else if (r > 20)
                return 50;
            else if (r > 10)
                return 40;
            else
                return 20;
        }

        internal int GetVirility()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).stats.GetVirility(((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetCurrentAge(), 100);
                }
            }
            return 3;
        }

        internal int GetXP()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).saveData.workerSetup.WorkerXP;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sums two stats chosen by shop type; other shop types keep 0. Below 16 the quality is 1.
        /// From 16 up it is 1 + (q - 10) / 6 with integer division, clamped to 1..5, so 22 gives 3
        /// and 34 or more gives 5.
        /// </summary>
        internal int GetQuality(ShopType typeOfShop)
        {
            int q = 0;

            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    q = GetCharm() + GetSpeed();
                    break;
                case ShopType.Apothecary:
                    q = GetConstitution() + GetIntelligence();
                    break;
                case ShopType.Inn:
                    q = GetCharm() + GetSpeed();
                    break;
                case ShopType.GoodsStore:
                    q = GetCharm() + GetBarter();
                    break;
                default:
                    break;
            }
            if (q < 16)
                return 1;
            else
                return MathHelper.Clamp(1 + (q - 10) / 6, 1, 5);
        }

        /// <summary>
        /// Combines the stats as charm + speed - 20. A negative total is multiplied by mood + 1, so
        /// it grows more negative as mood rises. A non-negative total is multiplied by 3 - mood;
        /// for example, charm 12, speed 12 and mood 0 give 4 × 3 = 12.
        /// </summary>
        internal int GetServiceEffect()
        {
            int statsagg = GetCharm() - (20 - GetSpeed());
            if (statsagg < 0)
            {
                return statsagg * (GetMood() + 1);
            }
            else
            {
                return statsagg * -(GetMood() - 3);
            }
        }

        /// <summary>
        /// Half of all calls return the set price before skill is considered. Otherwise: skill 1
        /// always gives 80%; skill 2 gives 80% 40% of the time; skill 3 rolls 10% for 80%, then 10%
        /// for 120%; skill 4 gives 120% 40% of the time; skill 5 always gives 120%; any other value
        /// keeps the price. Discounts floor at 1, so a price of 1 truncates to 0 and becomes 1.
        /// Markups truncate as well.
        /// </summary>
        internal int GetBarteredPrice(int setPrice, int workerBarterSkill, int customerBarterskill)
        {
            //base 50%
            if (BaseGame.randgenerator.Next(100) < 50)
                return setPrice;
            switch(workerBarterSkill)
            {
                case 1:
                    //unskilled
                    return Math.Max(1,(int)(setPrice * 0.8));
                case 2:
                    //bad
                    if (BaseGame.randgenerator.Next(100) < 40)
                        return Math.Max(1, (int)(setPrice*0.8));
                    break;
                case 3:
                    //skilled
                    if (BaseGame.randgenerator.Next(100) < 10)
                        return Math.Max(1,(int)(setPrice * 0.8));
                    if (BaseGame.randgenerator.Next(100) < 10)
                        return (int)(setPrice * 1.2);
                    break;
                case 4:
                    //expert
                    if (BaseGame.randgenerator.Next(100) < 40)
                        return (int)(setPrice * 1.2);
                    break;
                case 5:
                    //master
                    return (int)(setPrice * 1.2);
                default:
                    return setPrice;
            }
            // Reached when a skill 2, 3 or 4 roll fails, leaving the price unchanged.
            return setPrice;
        }

        /// <summary>
        /// Maps a raw barter stat to a 1..5 tier, one step per 4 points, matching the cases
        /// GetBarteredPrice switches on. For example, 9 gives 1 + 2 = 3, and 16 or more gives 5.
        /// </summary>
        internal static int GetBarterSkill(int skill)
        {
            return MathHelper.Clamp(1 + (skill) / 4, 1, 5);
        }

        internal int GetBarterSkill()
        {
            return GetBarterSkill(GetBarter());
        }

        /// <summary>
        /// True if the trait is active through an item or appears among the NPC's own traits,
        /// compared by the enum's int value.
        /// </summary>
        internal bool HasTrait(ItemTrait trait)
        {
            if (SimManager.PermanentSimLookup.ContainsKey(UID))
            {
                if (SimManager.PermanentSimLookup[UID] is ScriptSim_NPC)
                {
                    return ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).saveData.HasItemTraitActive(trait) || ((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).GetTraits().Contains((int)trait);
                }
            }
            return false;
        }

        /// <summary>
        /// Counts only injured sims in the player's family, and needs LinkedNPC to be non-null.
        /// </summary>
        internal bool IsInjured()
        {
            return LinkedNPC.saveData.InjuredState > 0 && LinkedNPC.IsPlayerFamily();
        }
    }
}
