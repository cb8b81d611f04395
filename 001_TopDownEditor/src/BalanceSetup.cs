/*
 * Holds the game's tunable balance values and the weighting rules used to choose ailments and
 * blacksmith orders. AilmentBalance and BSOrderBalance each turn three inputs into one integer
 * weight: the shop's specialisation, any active trend event in the shop's region, and the current
 * season. AilmentRepBalance and BlacksmithOrderBalance group those entries by reputation level,
 * and RepUpgrade describes what one reputation level grants and formats it as text. BalanceSetup
 * is the root object: Load reads it from Balance.xml through one shared static XmlSerializer, or
 * returns defaults when the file is absent, and Save writes it back. The weight and wealth methods
 * read global state from GameStatePlayGame, so that state must be loaded before they are called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using MonoProtoFramework;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    /// <summary>
    /// Seasonal frequencies for one ailment, plus the rules that turn them into a selection weight
    /// for a given shop.
    /// </summary>
    public class AilmentBalance
    {
        /// <summary>
        /// Each seasonal value multiplies the specialisation weight in GetWeighting. A zero here
        /// makes the weight zero for that season, unless an epidemic is active in the shop's
        /// region.
        /// </summary>
        public int Freq_In_Spring;
        public int Freq_In_Summer;
        public int Freq_In_Autumn;
        public int Freq_In_Winter;

        /// <summary>
        /// Stays -1 until set. GetWeighting looks up the ailment by this ID and reads its
        /// correctCureType, and it compares this ID with the epidemic event's ID.
        /// </summary>
        public int AilmentID = -1;

        /// <summary>
        /// Maps CURRENT_SEASON 1 to 4 onto spring, summer, autumn and winter. Any other value,
        /// including 0, falls back to the spring frequency.
        /// </summary>
        int GetCurrentFrequency()
        {
            switch (GameStatePlayGame.CURRENT_SEASON)
            {
                case 1:
                    return Freq_In_Spring;
                case 2:
                    return Freq_In_Summer;
                case 3:
                    return Freq_In_Autumn;
                case 4:
                    return Freq_In_Winter;
                default:
                    return Freq_In_Spring;
            }
        }

        /// <summary>
        /// Weight starts at 10 and rises to 40 when the shop's specialisation matches the ailment's
        /// cure type: Herbalist with Pill, ExoticCures with Cream, PotionShop with Potion. Example:
        /// a Herbalist, a pill-cured ailment, summer frequency 3 and no epidemic give 40 * 3 = 120.
        /// </summary>
        internal int GetWeighting(Shop shop)
        {
            int weighting = 10;

            var spec = shop.GetSpecialisation();
            // Specialisations not listed here keep the base weight of 10, and so do matching
            // specialisations whose ailment needs a different cure type.
            switch(spec)
            {
                case ShopSpecialisation.Herbalist:
                    if (GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(AilmentID).correctCureType == CureType.Pill)
                        weighting = 40;
                    break;
                case ShopSpecialisation.ExoticCures:
                    if (GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(AilmentID).correctCureType == CureType.Cream)
                        weighting = 40;
                    break;
                case ShopSpecialisation.PotionShop:
                    if (GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(AilmentID).correctCureType == CureType.Potion)
                        weighting = 40;
                    break;
            }

            //increase liklihood based on epidemic
            var epidemic = GameStatePlayGame.saveData.ActiveEventList.GetTrendEventForHaven(shop.GetRegionRep(), TrendType.Epidemic);
            // Only one epidemic per region is fetched. When its ID equals this ailment's ID, 80 is
            // added, for example 40 + 80 = 120.
            if (epidemic != null)
            {
                if (epidemic.ID == AilmentID)
                {
                    weighting += 80;
                }
            }

            // Any active epidemic in the region replaces the seasonal frequency with a flat
            // multiplier of 5, even an epidemic for another ailment. A matching Herbalist pill
            // ailment gives (40 + 80) * 5 = 600. An unrelated ailment in a plain shop gives 10 * 5
            // = 50.
            if(epidemic != null)
                return weighting * 5;
            return weighting * GetCurrentFrequency();
        }
    }

    /// <summary>
    /// The ailments offered at one reputation level, each with its own seasonal weighting.
    /// </summary>
    public class AilmentRepBalance
    {
        public List<AilmentBalance> ailments = new List<AilmentBalance>();

        public int RepLevel = 1;
    }

    /// <summary>
    /// Shows the item ID as its ItemLookup enum name in the debugger.
    /// </summary>
    [DebuggerDisplay("{(ItemLookup)ItemID}")]
    public class BSOrderBalance
    {
        [Item]
        public int ItemID;

        /// <summary>
        /// Each seasonal frequency is limited to 0 to 10 in the editor and multiplies the weight in
        /// GetWeighting.
        /// </summary>
        [MonoProtoFramework.CounterAttribute(0, 10)]
        public int Freq_In_Spring;
        [MonoProtoFramework.CounterAttribute(0, 10)]
        public int Freq_In_Summer;
        [MonoProtoFramework.CounterAttribute(0, 10)]
        public int Freq_In_Autumn;
        [MonoProtoFramework.CounterAttribute(0, 10)]
        public int Freq_In_Winter;

        /// <summary>
        /// Uses the same season mapping as AilmentBalance: values outside 1 to 4 fall back to
        /// spring.
        /// </summary>
        internal int GetSeasonFrequency()
        {
            switch (GameStatePlayGame.CURRENT_SEASON)
            {
                case 1:
                    return Freq_In_Spring;
                case 2:
                    return Freq_In_Summer;
                case 3:
                    return Freq_In_Autumn;
                case 4:
                    return Freq_In_Winter;
                default:
                    return Freq_In_Spring;
            }
        }

        /// <summary>
        /// Weight starts at 5 and rises to 40 when ItemID is in the hard-coded list for the shop's
        /// specialisation. An ID may appear in more than one list. Example: a ToolShop, a listed
        /// item, autumn frequency 2 and no fad give 40 * 2 = 80.
        /// </summary>
        internal int GetWeighting(Shop shop)
        {
            int weighting = 5;

            var spec = shop.GetSpecialisation();
            switch (spec)
            {
                case ShopSpecialisation.WeaponsStore:
                    if (ItemID == 171 || ItemID == 177 || ItemID == 913 || ItemID == 999 || ItemID == 172)
                        weighting = 40;
                    break;
                case ShopSpecialisation.ToolShop:
                    if (ItemID == 441 || ItemID == 179 || ItemID == 180 || ItemID == 178)
                        weighting = 40;
                    break;
                case ShopSpecialisation.JewelryStore:
                    if (ItemID == 174 || ItemID == 913 || ItemID == 176)
                        weighting = 40;
                    break;
            }
            // Only one fad per region is fetched. It adds 40 when its ID equals this order's
            // ItemID.
            var fad = GameStatePlayGame.saveData.ActiveEventList.GetTrendEventForHaven(shop.GetRegionRep(), TrendType.Fad);
            if(fad != null)
            {
                if(fad.ID == ItemID)
                {
                    weighting += 40;
                }
            }
            // Any active fad swaps the seasonal frequency for a flat 5, whether or not it matches.
            // A listed, matching item gives (40 + 40) * 5 = 400. An unlisted, unrelated item gives
            // 5 * 5 = 25.
            if (fad != null)
                return weighting * 5;
            return weighting * GetSeasonFrequency();

        }

        /// <summary>
        /// True only when all four seasonal frequencies are zero. Such an entry still gets a
        /// nonzero weight from GetWeighting while a fad is active, because that path ignores the
        /// frequencies.
        /// </summary>
        internal bool HasNoFrequency()
        {
            return Freq_In_Spring == 0 &&
                Freq_In_Summer == 0 &&
                Freq_In_Autumn == 0 &&
                Freq_In_Winter == 0;
        }
    }

    /// <summary>
    /// The blacksmith order choices offered at one reputation level.
    /// </summary>
    public class BlacksmithOrderBalance
    {
        public List<BSOrderBalance> orderChoices = new List<BSOrderBalance>();

        public int RepLevel = 1;
    }

    /// <summary>
    /// One reputation level: the rep needed to pass it and up to two upgrades it grants.
    /// </summary>
    public class RepUpgrade
    {
        [MonoProtoFramework.TooltipAttribute("Rep to reach next level")]
        [MonoProtoFramework.CounterAttribute(0, 10000)]
        public int RepCap;

        /// <summary>
        /// NONE marks an empty slot. The slots are always read first, then second.
        /// </summary>
        public RepUpgradeType firstUpgrade = RepUpgradeType.NONE;
        //might be multiple upgrades per level
        public RepUpgradeType secondUpgrade = RepUpgradeType.NONE;

        /// <summary>
        /// Set by the spawner constructor; the parameterless constructor leaves it null.
        /// </summary>
        public ShopSpawner shopSpawner;

        /// <summary>
        /// The upgrades this level gives (first, then second), leaving out NONE.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<RepUpgradeType> repUpgradeEffects
        {
            get
            {
                // Builds a new list on every read, so changes to the returned list do not affect
                // the upgrade slots.
                List<RepUpgradeType> effects = new List<RepUpgradeType>();
                if (firstUpgrade != RepUpgradeType.NONE)
                    effects.Add(firstUpgrade);
                if (secondUpgrade != RepUpgradeType.NONE)
                    effects.Add(secondUpgrade);
                return effects;
            }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public RepUpgrade() { }

        public RepUpgrade(ShopSpawner spawner)
        {
            shopSpawner = spawner;
        }

        /// <summary>
        /// Builds the full description, one line per non-NONE slot. PERK_UNLOCKED becomes fixed
        /// perk text. Any other upgrade becomes its enum name with underscores turned to spaces,
        /// followed by a line from GetInfo. Example: REGION_UNLOCK gives "REGION UNLOCK\nNext
        /// region unlocked\n". The result is empty when both slots are NONE.
        /// </summary>
        internal StringBuilder GetLevelBonusDetails()
        {
            StringBuilder builddy = new StringBuilder();

            if(firstUpgrade != RepUpgradeType.NONE)
            {
                if(firstUpgrade == RepUpgradeType.PERK_UNLOCKED)
                {
                    builddy.Append("Gain one perk point\n");
                }
                else
                {
                    builddy.Append(firstUpgrade.ToString().Replace("_", " ") + "\n");
                    builddy.Append(GetInfo(firstUpgrade) + "\n");
                }
            }

            if (secondUpgrade != RepUpgradeType.NONE)
            {
                if (secondUpgrade == RepUpgradeType.PERK_UNLOCKED)
                {
                    builddy.Append("Gain one perk point\n");
                }
                else
                {
                    builddy.Append(secondUpgrade.ToString().Replace("_", " ") + "\n");
                    builddy.Append(GetInfo(secondUpgrade) + "\n");
                }
            }

            return builddy;
        }

        /// <summary>
        /// Only REGION_UNLOCK has a description; every other type gets the fallback text.
        /// </summary>
        internal string GetInfo(RepUpgradeType type)
        {
            switch (type)
            {
                case RepUpgradeType.REGION_UNLOCK:
                    return "Next region unlocked";
            }

            return "Undefined rep upgrade type";
        }

        /// <summary>
        /// The same layout as GetLevelBonusDetails, but with names only and no GetInfo lines.
        /// </summary>
        internal StringBuilder GetLevelBonusHeader()
        {
            StringBuilder builddy = new StringBuilder();

            if (firstUpgrade != RepUpgradeType.NONE)
            {
                if (firstUpgrade == RepUpgradeType.PERK_UNLOCKED)
                {
                    builddy.Append("Gain one perk point\n");
                }
                else
                {
                    builddy.Append(firstUpgrade.ToString().Replace("_", " ") + "\n");
                }
            }

            if (secondUpgrade != RepUpgradeType.NONE)
            {
                if (secondUpgrade == RepUpgradeType.PERK_UNLOCKED)
                {
                    builddy.Append("Gain one perk point\n");
                }
                else
                {
                    builddy.Append(secondUpgrade.ToString().Replace("_", " ") + "\n");
                }
            }

            return builddy;
        }
    }

    /// <summary>
    /// Root balance object. Its public fields and properties are written to and read from
    /// Balance.xml. Members missing from the file keep their initializer values, because the
    /// serializer constructs the object before filling in what it finds.
    /// </summary>
    public class BalanceSetup
    {
        /// <summary>
        /// The Counter and Tooltip attributes give the editor its range and help text. The
        /// initializers after the property bodies are the defaults.
        /// </summary>
        [TooltipAttribute("This is how long it takes before any sim can say a dialogue line after a previous sim has spoken.")]
        [MonoProtoFramework.CounterAttribute(1000, 10000)]
        public float BaseDialogueCooldownTimer
        {
            get;
            set;
        } = 2000;

        [TooltipAttribute("This is how long it takes before a sim can say another dialogue line.")]
        [MonoProtoFramework.CounterAttribute(1000, 60000)]
        public float BaseSimCooldownTimer
        {
            get;
            set;
        } = 30000;

        [TooltipAttribute("This is how long it takes before a sim can say another dialogue line from a given context after another sim has said one from the same context.")]
        [MonoProtoFramework.CounterAttribute(1000, 120000)]
        public float BaseContextCooldownTimer
        {
            get;
            set;
        } = 60000;

        [TooltipAttribute("This is how long it takes before a sim can say another greeting line when walking around another sim, after another sim has said one from the same context.")]
        [MonoProtoFramework.CounterAttribute(1000, 120000)]
        public float GreetingContextCooldownTimer
        {
            get;
            set;
        } = 15000;


        [TooltipAttribute("How many followers do you need before sims comment on your army?")]
        [MonoProtoFramework.CounterAttribute(1, 10)]
        public int FollowerArmyCount
        {
            get;
            set;
        } = 3;

        /// <summary>
        /// A chance out of 1000, so the default of 3 means a 0.3% chance.
        /// </summary>
        [TooltipAttribute("The chance out of 1000 that an NPC conversation will happen.")]
        [MonoProtoFramework.CounterAttribute(1, 1000)]
        public int NPCConversationChance
        {
            get;
            set;
        } = 3;

        [TooltipAttribute("The delay between each NPC conversation reply.")]
        [MonoProtoFramework.CounterAttribute(1, 60000)]
        public int NPCConversationLineTimer
        {
            get;
            set;
        } = 1000;

        /// <summary>
        /// These nested objects are serialized as child elements. The CharacterStatBalance
        /// constructor fills every level slot.
        /// </summary>
        public CharacterStatBalance characterStatBalance = new CharacterStatBalance();

        public GatherBalance gatherBalance = new GatherBalance();


        [DoubleCounterAttribute(0.1, 2.0)]
        public double NonWorkEnergyRecoveryRate = 0.8;

        [DoubleCounterAttribute(0.1, 2.0)]
        public double SleepEnergyRecoveryRate = 1.6;

        [CounterAttribute(1, 24)]
        public int OreRushRefresh = 6;

        [TooltipAttribute("Lowest rotation speed for the wheel")]
        [FloatCounterAttribute(1f, 10f)]
        public float MinBarterWheelSpeed = 1;

        [TooltipAttribute("Highest rotation speed for the wheel")]
        [FloatCounterAttribute(1f, 10f)]
        public float MaxBarterWheelSpeed = 10;

        /// <summary>
        /// Experience per gather location star rating, from two stars up to five.
        /// </summary>
        [CounterAttribute(5, 1000)]
        public int GatherLocation5StarXP = 300;

        [CounterAttribute(5, 1000)]
        public int GatherLocation4StarXP = 150;

        [CounterAttribute(5, 1000)]
        public int GatherLocation3StarXP = 100;

        [CounterAttribute(5, 1000)]
        public int GatherLocation2StarXP = 50;

        [TooltipAttribute("Apprentice cost")]
        [FloatCounterAttribute(-100f, 0f)]
        public int ApprenticeCost = -5;

        /// <summary>
        /// The four tiers returned by GetPointGainAmount, selected by how many points are already
        /// gained.
        /// </summary>
        [CounterAttribute(0, 1000)]
        public int InitialPointGainAmount = 500;

        [CounterAttribute(0, 10000)]
        public int SecondPointGainAmount = 1500;

        [CounterAttribute(0, 10000)]
        public int ThirdTierPointGainAmount = 3000;

        [CounterAttribute(0, 10000)]
        public int FinalTierPointGainAmount = 6000;


        [CounterAttribute(0, 1000)]
        public int MissingChickensTaskRep = 25;

        [CounterAttribute(0, 1000)]
        public int Missing1TaskRep = 30;

        [CounterAttribute(0, 1000)]
        public int UnwellTaskRep = 50;

        [CounterAttribute(0, 1000)]
        public int EncounterTaskRep = 20;

        [CounterAttribute(0, 1000)]
        public int Missing2TaskRep = 40;

        [CounterAttribute(0, 1000)]
        public int BuriedPastTaskRep = 30;

        [CounterAttribute(0, 1000)]
        public int Missing3TaskRep = 50;

        [CounterAttribute(0, 1000)]
        public int WyrmTaskRep = 100;

        [TooltipAttribute("Extra")]
        [FloatCounterAttribute(0.1f, 1f)]
        public float AuroreWeatherOpinionModifier = 0.25f;

        [TooltipAttribute("Chance of ore having one extra rating from Aurore Boon 1")]
        [CounterAttribute(0, 100)]
        public int AuroreOreRatingUpChance = 25;

        [TooltipAttribute("Rep los for not having customer order ready at the blacksmith")]
        [CounterAttribute(0, -100)]
        public int DefaultRepLossForNoCustomerOrderBlacksmith = -10;

        [TooltipAttribute("Closeness to the edge of the map before autoscrolling kicks in")]
        [CounterAttribute(0, 150)]
        public int MapEdgeThresholds = 50;

        [TooltipAttribute("Closeness to poop to trigger npc reaction")]
        [MonoProtoFramework.CounterAttribute(100, 500)]
        public int PoopTriggerRange = 200;

        [CounterAttribute(0, 100)]
        public int WitchHunterRep = 10;

        [CounterAttribute(0, 100)]
        public int NPCStoryRep = 20;

        [CounterAttribute(0, 100)]
        public int NoticeboardRep = 5;

        [TooltipAttribute("How much rep getting an NPC to like gives")]
        [CounterAttribute(0, 100)]
        public int GM_NPCLikeRep = 2;

        [TooltipAttribute("How much rep getting an NPC to love gives")]
        [CounterAttribute(0, 100)]
        public int GM_NPCLoveRep = 5;

        [TooltipAttribute("How much rep for competing in a competition")]
        [CounterAttribute(0, 100)]
        public int GM_Competition = 5;

        [TooltipAttribute("How much rep for winning a competition")]
        [CounterAttribute(0, 100)]
        public int GM_CompetitionWin = 20;

        [TooltipAttribute("Cost for a placebo")]
        [MonoProtoFramework.CounterAttribute(1, 500)]
        public int ApothPlaceboCost = 5;
        [TooltipAttribute("Cost for a placebo blacksmith shelf")]
        [MonoProtoFramework.CounterAttribute(1, 500)]
        public int BSPlaceboCost = 2;

        [TooltipAttribute("Rep for a placebo cure")]
        [MonoProtoFramework.CounterAttribute(1, 50)]
        public int ApothPlaceboRep = 1;
        [TooltipAttribute("Rep for a placebo blacksmith shelf item")]
        [MonoProtoFramework.CounterAttribute(1, 50)]
        public int BSPlaceboRep = 1;

        [TooltipAttribute("Rep for apoth brand cure which cures all symptoms with no sideeffects")]
        [MonoProtoFramework.CounterAttribute(1, 50)]
        public int ApothBrandCure = 15;

        [TooltipAttribute("Rep for apoth brand cure which cures all symptoms with no sideeffects")]
        [MonoProtoFramework.CounterAttribute(1, 50)]
        public int ApothBrandCureWithSideEffect = 12;

        [TooltipAttribute("Rep retained with specialisation perk on sideeffect cures")]
        [MonoProtoFramework.CounterAttribute(1, 50)]
        public int ApothSpecialisationRepRetainedFromSideEffectCures = 2;

        [TooltipAttribute("Rep for apoth off-brand cure which cures all symptoms with sideeffects")]
        [MonoProtoFramework.CounterAttribute(1, 50)]
        public int ApothOffBrandCure = 10;

        [TooltipAttribute("Rep for apoth off-brand cure which cures all symptoms with sideeffects")]
        [MonoProtoFramework.CounterAttribute(1, 50)]
        public int ApothOffBrandCureWithSideEffect = 7;

        [TooltipAttribute("Rep for apoth partial cure which cures all symptoms with sideeffects")]
        [MonoProtoFramework.CounterAttribute(1, 50)]
        public int ApothPartialCure = 5;

        [TooltipAttribute("Base Rep for a failed apoth cure")]
        [MonoProtoFramework.CounterAttribute(1, 50)]
        public int ApothFailedCure;

        [TooltipAttribute("Closeness to poop to trigger npc reaction")]
        [MonoProtoFramework.CounterAttribute(100, 500)]
        public int TalkPulseRange = 380;

        /// <summary>
        /// GetPlayerWealthLevel compares the player's brass against this threshold and
        /// GettingByWealth.
        /// </summary>
        [TooltipAttribute("Less than this brass is considered poor")]
        [MonoProtoFramework.CounterAttribute(100, 500)]
        public int PoorWealth = 100;

        [TooltipAttribute("Less than this brass and greater than poorwealth is considered getting by, greater than is wealthy")]
        [MonoProtoFramework.CounterAttribute(100, 500)]
        public int GettingByWealth = 1000;

        /// <summary>
        /// This value and AdultAnimalChange are only fallbacks. GetElderAnimalChange and
        /// GetAdultAnimalChange return fixed ages for Cat, Dog, Pig, Sheep and Chicken.
        /// </summary>
        [TooltipAttribute("Age for animals to change to old version, has to be higher than adult change")]
        [MonoProtoFramework.CounterAttribute(1, 100)]
        public int ElderAnimalChange = 30;
        [TooltipAttribute("Age for animals to change to old version, has to be higher than adult change")]
        [MonoProtoFramework.CounterAttribute(1, 100)]
        public int AdultAnimalChange = 3;


        [TooltipAttribute("Bonus to charm stat from mirror mirror activation")]
        [MonoProtoFramework.CounterAttribute(1, 20)]
        public int MirrorVirilityBonus = 3;

        [CounterAttribute(0, 100)]
        public int NPC_BirthdayGift = 5;

        [CounterAttribute(0, 100)]
        public int NPC_BirthdayGiftLiked = 10;

        [CounterAttribute(0, 100)]
        public int NPC_DailyGift = 1;

        [CounterAttribute(0, 100)]
        public int NPC_TraitGifting = 5;

        [CounterAttribute(0, 100)]
        public int ToolShopBuffCount = 10;

        [CounterAttribute(0, 100)]
        public int BaseGiftAmount = 10;

        [CounterAttribute(0, 100)]
        public int BirthdayGiftAmount = 35;

        [CounterAttribute(0, 100)]
        public int LikedBirthdayGiftAmount = 50;

        [CounterAttribute(-100, 0)]
        public int DislikedBirthdayGiftAmount = -75;

        [CounterAttribute(0, 100)]
        public int LikedGiftFirstTimeAmount = 35;

        [CounterAttribute(0, 100)]
        public int LikedGiftAmount =20;

        [CounterAttribute(0, 100)]
        public int DislikedGiftAmount = -50;

        [CounterAttribute(-100, 0)]
        public int BadMoodDailyRelationshipLost = -10;

        [TooltipAttribute("Charm to get gossip cost in brass")]
        [MonoProtoFramework.CounterAttribute(1, 1000)]
        public int GossipCharmCost = 50;

        /// <summary>
        /// A static serializer created once for the type and shared by Load and Save.
        /// </summary>
        private static XmlSerializer deserializer = new XmlSerializer(typeof(BalanceSetup));

        public BalanceSetup() { }

        /// <summary>
        /// Both bounds are exclusive upper limits. With the defaults of 100 and 1000: 99 brass is
        /// POOR, 100 and 999 are GETTINGBY, and 1000 is WEALTHY.
        /// </summary>
        public WealthLevel GetPlayerWealthLevel()
        {
            int brass = GameStatePlayGame.player.BrassCount;
            if (brass < PoorWealth)
                return WealthLevel.POOR;
            else if (brass < GettingByWealth)
                return WealthLevel.GETTINGBY;
            else return WealthLevel.WEALTHY;
        }

        /// <summary>
        /// Gives the amount needed for the next point, based on how many points are already gained.
        /// With the defaults: 0 gives 500, 1 gives 1500, 2 to 6 give 3000, and 7 or more give 6000.
        /// A negative count falls into the third-tier branch.
        /// </summary>
        internal decimal GetPointGainAmount(int pointsGained)
        {
            if (pointsGained == 0)
                return InitialPointGainAmount;
            if (pointsGained == 1)
                return SecondPointGainAmount;
            else if(pointsGained < 7)
                return ThirdTierPointGainAmount;
            else return FinalTierPointGainAmount;
        }

        /// <summary>
        /// Fixed elder ages per animal type take priority over the configurable ElderAnimalChange.
        /// Only other types use the field.
        /// </summary>
        internal int GetElderAnimalChange(AnimalType animalType)
        {
            switch(animalType)
            {
                case AnimalType.Cat:
                case AnimalType.Dog:
                case AnimalType.Pig:
                    return 15;
                case AnimalType.Sheep:
                    return 13;
                case AnimalType.Chicken:
                    return 11;
            }

            return ElderAnimalChange;
        }

        /// <summary>
        /// Cat, Dog, Pig and Sheep become adults at 4 and Chicken at 3. Other types use
        /// AdultAnimalChange.
        /// </summary>
        internal int GetAdultAnimalChange(AnimalType animalType)
        {
            switch (animalType)
            {
                case AnimalType.Cat:
                case AnimalType.Dog:
                case AnimalType.Pig:
                case AnimalType.Sheep:
                    return 4;
                case AnimalType.Chicken:
                    return 3;
            }

            return AdultAnimalChange;
        }

        /// <summary>
        /// A per-level bonus of 3, 6 or 9 for Simplewood, Midwood or Toughwood, multiplied by
        /// currentLevel. Example: Midwood at level 4 gives 6 * 4 = 24. Other dungeon types give 0.
        /// </summary>
        internal int GetCombatRunCompletedBonus(CombatDungeonType dungeonType, int currentLevel)
        {
            int bonus = 0;
            switch(dungeonType)
            {
                case CombatDungeonType.Simplewood:
                    bonus = 3;
                    break;
                case CombatDungeonType.Midwood:
                    bonus = 6;
                    break;
                case CombatDungeonType.Toughwood:
                    bonus = 9;
                    break;
            }
            return bonus * currentLevel;
        }

        /// <summary>
        /// When Balance.xml is absent, this returns a default object and writes nothing to disk.
        /// Read or parse errors from the reader or serializer are not caught and pass to the
        /// caller.
        /// </summary>
        public static BalanceSetup Load()
        {
            BalanceSetup setup = null;
            if (!System.IO.File.Exists(GetFileName()))
            {
                setup = new BalanceSetup();
            }
            else
            {
                XmlReaderSettings settings = new XmlReaderSettings();

                using (XmlReader sr = XmlReader.Create(GetFileName(), settings))
                {
                    setup = (BalanceSetup)deserializer.Deserialize(sr);
                }
            }
            return setup;
        }

        /// <summary>
        /// The file sits directly under BaseGame.DataPath, and Load and Save both use it.
        /// </summary>
        private static string GetFileName()
        {
            return System.IO.Path.Combine(BaseGame.DataPath, "Balance.xml");
        }

        /// <summary>
        /// Overwrites Balance.xml with indented XML. The banner shows only after the writer is
        /// disposed without an exception.
        /// </summary>
        public void Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true
            };

            using (XmlWriter writer = XmlWriter.Create(GetFileName(), settings))
            {
                deserializer.Serialize(writer, this);
            }

            BaseGame.AddBanner("Saved balance data");
        }
    }
}
