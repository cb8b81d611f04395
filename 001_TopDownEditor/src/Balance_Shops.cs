/*
 * Holds the shop balance values and saves them as XML: reputation rewards and penalties,
 * star-rating multipliers, perk numbers, per-level shopper spawn lists, and seasonal weight tables
 * for apothecary ailments and blacksmith ore and mould orders. Load reads the balance file. When
 * the file is missing, Load builds defaults through InitialData and the Setup methods, and Save
 * writes the values back to the same path. At play time GetRep and its helpers turn a satisfaction
 * result and a star rating into a reputation change by percentage scaling. GetRandomAilmentForShop
 * and GetAchievableBlacksmithResult pick the table for the shop's world reputation level and draw
 * a weighted random entry from it. ImportOreMouldBalance rebuilds the ore and mould tables from
 * pasted sheet text and saves at once.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// XmlSerializer writes and reads every public field that lacks XmlIgnore. Renaming a field
    /// renames its XML element, so a value saved under the old name is no longer read back and the
    /// field keeps its initializer.
    /// </summary>
    public class Balance_Shops
    {
        /// <summary>
        /// Reputation per satisfaction result, read by GetBaseRep and GetRep. neutralRep is also
        /// what both return for any SatisfactionColumn value their switches do not match.
        /// </summary>
        [Counter(0, 50)]
        public int neutralRep = 3;
        [Counter(0, 50)]
        public int ecstaticRep = 10;
        [Counter(0, 50)]
        public int veryPleasedRep = 8;
        [Counter(0, 50)]
        public int pleasedRep = 5;
        /// <summary>
        /// The three unhappy levels may go negative, down to -50. veryUnhappyRep has no
        /// initializer, so a fresh instance starts it at 0.
        /// </summary>
        [Counter(-50, 10)]
        public int unhappyRep = 1;
        [Counter(-50,10)]
        public int veryUnhappyRep;
        [Counter(-50, 10)]
        public int fumingRep = -3;

        [Counter(0, 100), Tooltip("Window shopper perk modifier chance out of 100 to go for window display item if available")]
        public int peoplePerson1WindowDisplayBuyer = 50;

        [Counter(0, 50)]
        public int peoplePerson2FriendlyBonusRep = 1;
        [Counter(0, 50)]
        public int peoplePerson2LikedBonusRep = 2;
        [Counter(0, 50)]
        public int peoplePerson2LovedBonusRep = 5;

        [Counter(0, 100), Tooltip("Percentage of order stock cost with discount")]
        public int merchantPerkOrderedStockDiscountPercent = 10;
        [Tooltip("Percentage stock quality box discount")]
        public int stockQuality3PerkOrderedStockDiscountPercent = 10;
        [Counter(1, 5), Tooltip("Lode 2 perk rating to up left item quality from Fae")]
        public int Lode2PerkRating = 5;
        /// <summary>
        /// Stamina change per hour, kept negative by the bounds: -1 to 0 for the three relationship
        /// variants and -2 to 0 for the default.
        /// </summary>
        [DoubleCounter(-1, 0), Tooltip("How much stamina per hour for friendly relationship with Morale 1 perk")]
        public double Morale1FriendlyStaminaPerHour = -0.9;
        [DoubleCounter(-1, 0), Tooltip("How much stamina per hour for friendly relationship with Morale 1 perk")]
        public double Morale1LikedStaminaPerHour = -0.8;
        [DoubleCounter(-1, 0), Tooltip("How much stamina per hour for friendly relationship with Morale 1 perk")]
        public double Morale1LovedStaminaPerHour = -0.7;
        [DoubleCounter(-2, 0), Tooltip("Default stamina per hour for workers")]
        public double DefaultStaminaPerHour = -1;

        /// <summary>
        /// One RepUpgrade per world reputation level for each shop type. GetWorldList chooses the
        /// list by shop type, and GetLevelBonusForShopLevel indexes it with the level minus two.
        /// CanRemoveFromList is set on these three lists and on no other field here.
        /// </summary>
        [CanRemoveFromList]
        public List<RepUpgrade> worldRepGoodStoreLevels = new List<RepUpgrade>();
        [CanRemoveFromList]
        public List<RepUpgrade> worldRepBlacksmithLevels = new List<RepUpgrade>();
        [CanRemoveFromList]
        public List<RepUpgrade> worldRepApothLevels = new List<RepUpgrade>();
        /// <summary>
        /// Ailment weight tables, one entry per reputation threshold. They must stay in ascending
        /// RepLevel order, because GetBalanceForShopLevel stops at the first entry whose successor
        /// lies above the shop's level.
        /// </summary>
        public List<AilmentRepBalance> ailmentBalance = new List<AilmentRepBalance>();
        /// <summary>
        /// Ore and mould order tables with the same threshold layout as ailmentBalance.
        /// ImportOreMouldBalance fills both in step, so entry i of each list belongs to the same
        /// rank.
        /// </summary>
        public List<BlacksmithOrderBalance> bsOreBalance = new List<BlacksmithOrderBalance>();
        public List<BlacksmithOrderBalance> bsMouldBalance = new List<BlacksmithOrderBalance>();

        /// <summary>
        /// Percentage multipliers for item star ratings 1 to 5, returned by GetRatingModifier. A
        /// value of 100 leaves a reputation value unchanged and 200 doubles it.
        /// </summary>
        [Counter(0,1000)]
        public int repAdjustFor1Star = 100;
        [Counter(0, 1000)]
        public int repAdjustFor2Star = 150;
        [Counter(0, 1000)]
        public int repAdjustFor3Star = 200;
        [Counter(0, 1000)]
        public int repAdjustFor4Star = 300;
        [Counter(0, 1000)]
        public int repAdjustFor5Star = 500;
        [Counter(0, 50)]
        public int tradeInRep = 2;

        /// <summary>
        /// Flat reputation penalties; the bounds keep them at or below zero.
        /// </summary>
        [Counter(-1000, 0)]
        public int RepForWorkerLeaving = -100;
        [Counter(-50, 0)]
        public int RepForBSMissingOrder = -5;
        [Counter(-50, 0)]
        public int RepForBSBrowserNoSale = -2;
        [Counter(-50, 0)]
        public int RepForBSDeclinedOrder = -1;
        [Counter(-50, 0)]
        public int RepForBSPatienceOut = -2;

        /// <summary>
        /// Flat reputation rewards for blacksmith customers; the bounds keep them at or above zero.
        /// </summary>
        [Counter(0, 50)]
        public int RepForBSBrowser = 5;
        [Counter(0, 50)]
        public int RepForBSOrder = 10;
        [Counter(0, 50)]
        public int RepForSelfServeBSOrder = 4;
        [Counter(0,50)]
        public int OreOrderAdjustment = 2;

        /// <summary>
        /// Left out of the XML, so after every Load it holds the initializer value, and changes
        /// made at run time are never written by Save.
        /// </summary>
        [XmlIgnore]
        public int PresenceTotal = 100000;
        /// <summary>
        /// Left out of the XML, and rebuilt by SetupRegionUnlockOrder on each Load. A Balance_Shops
        /// built with new and not through Load keeps this list empty.
        /// </summary>
        [XmlIgnore]
        public List<List<RegionRep>> regionUnlockOrder = new List<List<RegionRep>>();


        /// <summary>
        /// One serializer shared by Load and Save, so the type mapping for Balance_Shops is built
        /// once rather than on every call.
        /// </summary>
        private static XmlSerializer deserializer = new XmlSerializer(typeof(Balance_Shops));
        /// <summary>
        /// Returns a new instance on every call. Without a file, all defaults come from InitialData
        /// and the two Setup methods. With a file, the serialized values come from the file, and
        /// only an empty ailment table and the unsaved region order are filled in afterwards.
        /// </summary>
        public static Balance_Shops Load()
        {
            Balance_Shops newManager;
            if (System.IO.File.Exists(GetFileName()) == false)
            {
                newManager = new Balance_Shops();
                newManager.InitialData();
                newManager.SetupAilmentBalance();
                newManager.SetupRegionUnlockOrder();
            }
            else
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                using (XmlReader sr = XmlReader.Create(GetFileName(), settings))
                {
                    // The serializer runs the parameterless constructor first, so any field absent
                    // from the file keeps its initializer. For example, a file with no
                    // OreOrderAdjustment element still yields 2. Malformed XML makes Deserialize
                    // throw, and the exception leaves Load.
                    newManager = (Balance_Shops)deserializer.Deserialize(sr);
                }
                // Only ailmentBalance gets this fallback, and only when it is empty; a file with
                // any ailment entries is used as it stands. SetupAilmentBalance writes to indices
                // [0] to [4], which is only correct on an empty list.
                if ( newManager.ailmentBalance.Count == 0)
                {
                    newManager.SetupAilmentBalance();
                }
                // regionUnlockOrder is XmlIgnore, so it is not in the file and must be rebuilt on
                // every load. A fresh instance made when no file exists gets the same call above.
                newManager.SetupRegionUnlockOrder();
            }
            return newManager;
        }

        /// <summary>
        /// Appends four orderings of six regions each. It appends rather than replaces, so a second
        /// call on the same instance would leave eight lists. Load calls it once per new instance.
        /// </summary>
        private void SetupRegionUnlockOrder()
        {
            regionUnlockOrder.Add(new List<RegionRep>() { RegionRep.SUMMERDOWN, RegionRep.TIRNANOG, RegionRep.MELLOWFIELDS, RegionRep.WOEMARSH, RegionRep.EVERGREEN, RegionRep.VOIDE });
            regionUnlockOrder.Add(new List<RegionRep>() { RegionRep.MELLOWFIELDS, RegionRep.TIRNANOG, RegionRep.VALE, RegionRep.WOEMARSH, RegionRep.EVERGREEN, RegionRep.VOIDE});
            regionUnlockOrder.Add(new List<RegionRep>() { RegionRep.VALE, RegionRep.TIRNANOG, RegionRep.SUMMERDOWN, RegionRep.EVERGREEN, RegionRep.VOIDE, RegionRep.WOEMARSH});
            regionUnlockOrder.Add(new List<RegionRep>() { RegionRep.TIRNANOG, RegionRep.SUMMERDOWN, RegionRep.MELLOWFIELDS, RegionRep.EVERGREEN, RegionRep.VOIDE, RegionRep.VALE });
        }

        /// <summary>
        /// Adds one rank-0 level to bsOreBalance holding a single choice weighted 3 in every
        /// season. Writing through index 0 assumes the list was empty before the call.
        /// </summary>
        private void SetupBSOrderBalance()
        {
            bsOreBalance.Add(new BlacksmithOrderBalance() { RepLevel = 0 });
            bsOreBalance[0].orderChoices.Add(new BSOrderBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, ItemID = 180 });

        }

        /// <summary>
        /// Builds five levels at RepLevel 0, 2, 4, 6 and 8, in the ascending order the threshold
        /// search needs. Later levels repeat the earlier ailments, often with higher frequencies,
        /// and add new ones, so a higher-reputation shop draws from a wider pool. Level 0 has three
        /// ailments, while levels 6 and 8 have twenty-one.
        /// </summary>
        private void SetupAilmentBalance()
        {
            // Every later index refers to the level just appended. Adding a level in the middle
            // means shifting the indices of all the lines after it.
            ailmentBalance.Add(new AilmentRepBalance() { RepLevel = 0 });
            ailmentBalance[0].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 1 });
            ailmentBalance[0].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 3 });
            ailmentBalance[0].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 2 });


            ailmentBalance.Add(new AilmentRepBalance() { RepLevel = 2 });
            ailmentBalance[1].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 1 });
            ailmentBalance[1].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 3 });
            ailmentBalance[1].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 2 });
            ailmentBalance[1].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 1, Freq_In_Autumn = 1, Freq_In_Winter = 1, AilmentID = 7 });
            ailmentBalance[1].ailments.Add(new AilmentBalance() { Freq_In_Spring = 1, Freq_In_Summer = 2, Freq_In_Autumn = 1, Freq_In_Winter = 1, AilmentID = 6 });
            ailmentBalance[1].ailments.Add(new AilmentBalance() { Freq_In_Spring = 1, Freq_In_Summer = 1, Freq_In_Autumn = 2, Freq_In_Winter = 1, AilmentID = 4 });
            ailmentBalance[1].ailments.Add(new AilmentBalance() { Freq_In_Spring = 1, Freq_In_Summer = 1, Freq_In_Autumn = 1, Freq_In_Winter = 2, AilmentID = 5 });
            // Ailments 14 and 16 split the year: 14 has nonzero frequency only in spring and
            // winter, and 16 only in summer and autumn.
            ailmentBalance[1].ailments.Add(new AilmentBalance() { Freq_In_Spring = 1, Freq_In_Summer = 0, Freq_In_Autumn = 0, Freq_In_Winter = 1, AilmentID = 14 });
            ailmentBalance[1].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 1, Freq_In_Autumn = 1, Freq_In_Winter = 0, AilmentID = 16 });



            ailmentBalance.Add(new AilmentRepBalance() { RepLevel = 4 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 1 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 3 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 2 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 7 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 3, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 6 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 3, Freq_In_Winter = 2, AilmentID = 4 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 3, AilmentID = 5 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 10 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 1, Freq_In_Winter = 1, AilmentID = 8 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 1, Freq_In_Summer = 1, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 9 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 0, Freq_In_Autumn = 0, Freq_In_Winter = 2, AilmentID = 14 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 0, AilmentID = 16 });
            // Each of these four ailments has a nonzero frequency in exactly one season.
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 1, Freq_In_Summer = 0, Freq_In_Autumn = 0, Freq_In_Winter = 0, AilmentID = 15 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 1, Freq_In_Autumn = 0, Freq_In_Winter = 0, AilmentID = 17 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 0, Freq_In_Autumn = 1, Freq_In_Winter = 0, AilmentID = 18 });
            ailmentBalance[2].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 0, Freq_In_Autumn = 0, Freq_In_Winter = 1, AilmentID = 22 });


            ailmentBalance.Add(new AilmentRepBalance() { RepLevel = 6 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 1 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 3 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 2 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 7 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 3, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 6 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 3, Freq_In_Winter = 2, AilmentID = 4 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 3, AilmentID = 5 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 10 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 8 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 9 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 13 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 1, Freq_In_Winter = 1, AilmentID = 11 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 1, Freq_In_Summer = 1, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 12 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 0, Freq_In_Autumn = 0, Freq_In_Winter = 2, AilmentID = 14 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 0, AilmentID = 16 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 0, Freq_In_Autumn = 0, Freq_In_Winter = 0, AilmentID = 15 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 2, Freq_In_Autumn = 0, Freq_In_Winter = 0, AilmentID = 17 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 0, Freq_In_Autumn = 2, Freq_In_Winter = 0, AilmentID = 18 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 0, Freq_In_Autumn = 0, Freq_In_Winter = 2, AilmentID = 22 });
            // Ailments 20, 21 and 23 first appear at RepLevel 6, with frequency 1 in every season.
            // RepLevel 8 raises them to 2.
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 1, Freq_In_Summer = 1, Freq_In_Autumn = 1, Freq_In_Winter = 1, AilmentID = 20 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 1, Freq_In_Summer = 1, Freq_In_Autumn = 1, Freq_In_Winter = 1, AilmentID = 21 });
            ailmentBalance[3].ailments.Add(new AilmentBalance() { Freq_In_Spring = 1, Freq_In_Summer = 1, Freq_In_Autumn = 1, Freq_In_Winter = 1, AilmentID = 23 });



            ailmentBalance.Add(new AilmentRepBalance() { RepLevel = 8 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 1 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 3 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 2 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 7 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 3, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 6 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 3, Freq_In_Winter = 2, AilmentID = 4 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 3, AilmentID = 5 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 10 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 8 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 9 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 3, Freq_In_Winter = 3, AilmentID = 13 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 3, Freq_In_Summer = 3, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 11 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 3, AilmentID = 12 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 0, Freq_In_Autumn = 0, Freq_In_Winter = 2, AilmentID = 14 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 0, AilmentID = 16 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 0, Freq_In_Autumn = 0, Freq_In_Winter = 0, AilmentID = 15 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 2, Freq_In_Autumn = 0, Freq_In_Winter = 0, AilmentID = 17 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 0, Freq_In_Autumn = 2, Freq_In_Winter = 0, AilmentID = 18 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 0, Freq_In_Summer = 0, Freq_In_Autumn = 0, Freq_In_Winter = 2, AilmentID = 22 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 20 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 21 });
            ailmentBalance[4].ailments.Add(new AilmentBalance() { Freq_In_Spring = 2, Freq_In_Summer = 2, Freq_In_Autumn = 2, Freq_In_Winter = 2, AilmentID = 23 });

        }

        /// <summary>
        /// The balance file sits in the game's data folder. Load and Save both call this, so they
        /// read and write the same path as long as BaseGame.DataPath is unchanged between calls.
        /// </summary>
        private static string GetFileName()
        {
            return (System.IO.Path.Combine(BaseGame.DataPath, "BalanceShops.xml"));
        }
            /// <summary>
            /// Overwrites the file Load reads with indented XML of every serialized field, leaving
            /// out the XmlIgnore fields. The banner is shown after the writer is disposed, so it
            /// appears only when the write finished without an exception.
            /// </summary>
            public void Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter sw = XmlWriter.Create(GetFileName(), settings))
            {
                deserializer.Serialize(sw, this);
            }
            BaseGame.AddBanner("Saved balance shop data");
        }

        /// <summary>
        /// Fills each of the three per-level shop lists with twenty entries, pairing a RepCap with
        /// a new spawner for that shop type. Entry order matters: GetLevelBonusForShopLevel reads
        /// entry WorldRepLevel - 2, so the first entry serves levels 0 to 2.
        /// </summary>
        private void InitialData()
        {
            // Each entry gets its own SetupGoodStoreShopSpawn call, so no two levels are handed
            // the same ShopSpawner instance.
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 1000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 1000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 1000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 2000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 2000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 2000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 3000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 3000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 3000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 2000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 1000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 1000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 1000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 2000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 2000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 3000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 3000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 2000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 3000 });
            worldRepGoodStoreLevels.Add(new RepUpgrade(SetupGoodStoreShopSpawn()) { RepCap = 2000 });


            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 1000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 1000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 1000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });

            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });
            worldRepBlacksmithLevels.Add(new RepUpgrade(SetupBlacksmithShopSpawn()) { RepCap = 2000 });

            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 1000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 1000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 1000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
            worldRepApothLevels.Add(new RepUpgrade(SetupApothShopSpawn()) { RepCap = 2000 });
        }

        /// <summary>
        /// Candidate shoppers for a blacksmith level: the BlacksmithCustomer,
        /// BlacksmithCustomerBrowser and ShopTradeIn behaviours, each wrapped in its own
        /// ShopperSpawner.
        /// </summary>
        private ShopSpawner SetupBlacksmithShopSpawn()
        {
            ShopSpawner retVal = new ShopSpawner();
            retVal.potentialSpawnsWithinShop.Add(new ShopperSpawner(ScriptedBehaviours.BlacksmithCustomer));
            retVal.potentialSpawnsWithinShop.Add(new ShopperSpawner(ScriptedBehaviours.BlacksmithCustomerBrowser));
            retVal.potentialSpawnsWithinShop.Add(new ShopperSpawner(ScriptedBehaviours.ShopTradeIn));
            return retVal;
        }

        /// <summary>
        /// Apothecary levels get two candidates, ApothecaryPatient and the ShopTradeIn behaviour
        /// that all three shop types share.
        /// </summary>
        private ShopSpawner SetupApothShopSpawn()
        {
            ShopSpawner retVal = new ShopSpawner();
            retVal.potentialSpawnsWithinShop.Add(new ShopperSpawner(ScriptedBehaviours.ApothecaryPatient));
            retVal.potentialSpawnsWithinShop.Add(new ShopperSpawner(ScriptedBehaviours.ShopTradeIn));
            return retVal;
        }

        /// <summary>
        /// Goods-store levels get four candidates: customers, window shoppers, trade-ins and animal
        /// buyers, by their ScriptedBehaviours values.
        /// </summary>
        private ShopSpawner SetupGoodStoreShopSpawn()
        {
            ShopSpawner retVal = new ShopSpawner();
            retVal.potentialSpawnsWithinShop.Add(new ShopperSpawner(ScriptedBehaviours.GoodStoreCustomer));
            retVal.potentialSpawnsWithinShop.Add(new ShopperSpawner(ScriptedBehaviours.GoodStoreWindowShopper));
            retVal.potentialSpawnsWithinShop.Add(new ShopperSpawner(ScriptedBehaviours.ShopTradeIn));
            retVal.potentialSpawnsWithinShop.Add(new ShopperSpawner(ScriptedBehaviours.GoodStoreAnimalBuyer));
            return retVal;
        }


        /// <summary>
        /// Unscaled reputation for a satisfaction result; unlike GetRep, it ignores star rating and
        /// service. Any value without a case gets neutralRep.
        /// </summary>
        internal int GetBaseRep(SatisfactionColumn result)
        {
            switch(result)
            {
                case SatisfactionColumn.Ecstatic:
                    return ecstaticRep;
                case SatisfactionColumn.VeryPleased:
                    return veryPleasedRep;
                case SatisfactionColumn.Pleased:
                    return pleasedRep;
                case SatisfactionColumn.Unhappy:
                    return unhappyRep;
                case SatisfactionColumn.VeryUnhappy:
                    return veryUnhappyRep;
                case SatisfactionColumn.Fuming:
                    return fumingRep;

            }
            return neutralRep;
        }

        /// <summary>
        /// Scales four of the six results by a percentage made of the star-rating multiplier plus
        /// serviceeffect. Pleased and Unhappy return their flat values, and unmatched results
        /// return neutralRep. Example: itemrating 3 gives 200, and serviceeffect 20 makes 220.
        /// Ecstatic then yields 10/100*220 = 22, and Fuming yields -3/100*220 = -6.6, truncated to
        /// -6.
        /// </summary>
        internal int GetRep(SatisfactionColumn result, int itemrating, ShopStat shop, int serviceeffect, bool preferredtype)
        {
            int ratingModifier = GetRatingModifier(itemrating) + serviceeffect;
            switch (result)
            {
                case SatisfactionColumn.Ecstatic:
                    // The better the rating and the servicing, the greater the bonus
                    return GetModifiedValue(ecstaticRep, ratingModifier);
                case SatisfactionColumn.VeryPleased:
                    return GetModifiedValue(veryPleasedRep, ratingModifier);
                case SatisfactionColumn.Pleased:
                    return pleasedRep;
                case SatisfactionColumn.Unhappy:
                    return unhappyRep;
                case SatisfactionColumn.VeryUnhappy:
                    // The same percentage scales the penalties up too. A better rating or better
                    // service makes a VeryUnhappy or Fuming result cost more reputation, not less.
                    return GetModifiedValue(veryUnhappyRep, ratingModifier);
                case SatisfactionColumn.Fuming:
                    return GetModifiedValue(fumingRep, ratingModifier);
            }
            return neutralRep;
        }

        /// <summary>
        /// Same scaling as GetRep, applied to a base value the caller supplies instead of one
        /// chosen by satisfaction result. If a negative serviceeffect outweighs the rating
        /// multiplier, the percentage turns negative and the result changes sign.
        /// </summary>
        internal int GetRep(int repToModify, int itemrating, ShopStat shop, int serviceeffect, bool preferredtype)
        {
            int ratingModifier = GetRatingModifier(itemrating) + serviceeffect;
            return GetModifiedValue(repToModify, ratingModifier);
        }

        /// <summary>
        /// Star-rating scaling with no service effect: rating 5 turns rep 10 into 10/100*500 = 50.
        /// A rating outside 1 to 5 keeps 100 percent.
        /// </summary>
        internal int GetModifiedRepForStarRating(int rep, int rating)
        {
            return GetModifiedValue(rep, GetRatingModifier(rating));
        }

        /// <summary>
        /// Treats modifier as a percentage. The division is done in double, so small reps are not
        /// zeroed by integer division: rep 3 at 150 gives 4.5, then 4. The int cast truncates
        /// toward zero, so -4.5 becomes -4.
        /// </summary>
        internal int GetModifiedValue(int rep, int modifier)
        {
            return ((int)((double)rep/100*modifier));
        }

        /// <summary>
        /// Any shop type other than the three listed falls back to the goods-store list.
        /// </summary>
        internal List<RepUpgrade> GetWorldList(ShopType typeOfShop)
        {
            switch (typeOfShop)
            {
                case (ShopType.Blacksmith):
                    return worldRepBlacksmithLevels;
                case (ShopType.GoodsStore):
                    return worldRepGoodStoreLevels;
                case (ShopType.Apothecary):
                    return worldRepApothLevels;
            }
            return worldRepGoodStoreLevels;
        }

        /// <summary>
        /// Maps a star rating to its percentage multiplier. Ratings outside 1 to 5, including 0 and
        /// negatives, keep 100, so the value passes through unchanged.
        /// </summary>
        private int GetRatingModifier(int itemrating)
        {
            int ratingModifier = 100;
            switch (itemrating)
            {
                case 1:
                    ratingModifier = repAdjustFor1Star;
                    break;
                case 2:
                    ratingModifier = repAdjustFor2Star;
                    break;
                case 3:
                    ratingModifier = repAdjustFor3Star;
                    break;
                case 4:
                    ratingModifier = repAdjustFor4Star;
                    break;
                case 5:
                    ratingModifier = repAdjustFor5Star;
                    break;
            }

            return ratingModifier;
        }

        /// <summary>
        /// Reads the bonus details from the entry at WorldRepLevel - 2, clamped at 0: levels 0, 1
        /// and 2 read entry 0, and level 5 reads entry 3. The index must stay below the list's
        /// count, so WorldRepLevel may be at most Count + 1.
        /// </summary>
        internal StringBuilder GetLevelBonusForShopLevel(Shop currentShop)
        {
            List<RepUpgrade> list = GetWorldList(currentShop.typeOfShop);
            return list[Math.Max(0,currentShop.shopStats.WorldRepLevel - 2)].GetLevelBonusDetails();
        }

        /// <summary>
        /// Fixed base prices per animal type; any type without a case costs 25. A dog costs 35, or
        /// 30 when its aging setup exists and HasID(1) is true.
        /// </summary>
        internal int GetBaseCostForAnimal(ScriptSim_Animal animal)
        {
            AnimalType type = animal.animalType;
            
            switch (type)
            {
                case AnimalType.Cat:
                    return 20;
                case AnimalType.Dog:
                    AgingSetup age = CharacterManager.GetAgingCharacter(animal.AnimComp.GetFirstCharacterInfo());
                    if (age != null && age.HasID(1))
                    {
                        return 30;
                    }
                    return 35;
                case AnimalType.Pig:
                    return 40;
                case AnimalType.Chicken:
                    return 10;
            }

            return 25;
        }

        /// <summary>
        /// Picks one ailment by weight from the table for the shop's reputation level and writes
        /// its ID and patient type into myOrder. Ailments whose GetWeighting for this shop is 0 or
        /// less are left out. If none remain, myOrder is left unchanged.
        /// </summary>
        internal void GetRandomAilmentForShop(Shop shop, CustomerOrder myOrder)
        {
            AilmentRepBalance ailmentsForShop = GetBalanceForShopLevel(shop.shopStats.WorldRepLevel);
            List<AilmentBalance> availableItems = new List<AilmentBalance>();
            int totalWeighting = 0;
            for (int i = 0; i < ailmentsForShop.ailments.Count; i++)
            {
                if (ailmentsForShop.ailments[i].GetWeighting(shop) > 0)
                {
                    availableItems.Add(ailmentsForShop.ailments[i]);
                    totalWeighting += ailmentsForShop.ailments[i].GetWeighting(shop);
                }
            }

            // Weighted draw: index is uniform in [0, total). Candidates are visited in random
            // order, and each one claims the index when it is below that candidate's weight;
            // otherwise the candidate subtracts its weight and drops out. The remaining weights
            // always sum to more than index, so the last survivor is chosen. Example: weights 3,
            // 1, 2 and index 4. Visiting the 1 leaves 3, visiting the 3 leaves 0, and the 2 wins.
            int index = BaseGame.randgenerator.Next(totalWeighting);
            // GetWeighting is called again at each step, so it must return the same value for an
            // item throughout one draw, or the sums stop matching. With no candidates, Next(0)
            // returns 0 and the loop never runs.
            while (availableItems.Count > 1)
            {
                int nextItemToCheck = BaseGame.randgenerator.Next(availableItems.Count);
                if (index < availableItems[nextItemToCheck].GetWeighting(shop))
                {
                    AilmentBalance bs = availableItems[nextItemToCheck];
                    availableItems.Clear();
                    availableItems.Add(bs);
                    break;
                }
                index -= availableItems[nextItemToCheck].GetWeighting(shop);
                availableItems.RemoveAt(nextItemToCheck);
            }

            if (availableItems.Count == 1)
            {
                myOrder.AilmentID = availableItems[0].AilmentID;
                // AilmentLookup must contain the chosen ID. The ailment's IsMalady flag selects
                // MALADY; otherwise SYMPTOM is used.
                myOrder.patientType = GameStatePlayGame.ApothAilmentManager.AilmentLookup[myOrder.AilmentID].IsMalady ? PatientType.MALADY : PatientType.SYMPTOM;
            }
        }

        /// <summary>
        /// Given ascending RepLevel order, returns the highest threshold not above worldRepLevel.
        /// Any level below the second entry's threshold gets entry 0, even when it is below entry
        /// 0's own RepLevel. With thresholds 0, 2, 4, 6, 8, level 5 stops at i = 2 because entry 3
        /// has 6 &gt; 5, giving the RepLevel 4 table. Level 9 passes every check and gets the last
        /// entry. An empty list makes the final index -1, which throws.
        /// </summary>
        private AilmentRepBalance GetBalanceForShopLevel(int worldRepLevel)
        {
            for (int i = 0; i < ailmentBalance.Count; i++)
            {
                if (ailmentBalance.Count > i + 1)
                {
                    if (ailmentBalance[i + 1].RepLevel > worldRepLevel)
                    {
                        return ailmentBalance[i];
                    }
                }
            }
            return ailmentBalance[ailmentBalance.Count - 1];
        }


        /// <summary>
        /// Same threshold search as GetBalanceForShopLevel, run over whichever blacksmith table is
        /// passed in. The table needs at least one level.
        /// </summary>
        private BlacksmithOrderBalance GetBSBalanceForShopLevel(List<BlacksmithOrderBalance> balance, int worldRepLevel)
        {
            for (int i = 0; i < balance.Count; i++)
            {
                if (balance.Count > i + 1)
                {
                    if (balance[i + 1].RepLevel > worldRepLevel)
                    {
                        return balance[i];
                    }
                }
            }
            return balance[balance.Count - 1];
        }

        /// <summary>
        /// Draws a mould and an ore for the shop's level, then asks RecipeManager whether that pair
        /// mixes into an item, and returns the item's UniqueID. Only the mould draw is limited to
        /// what the player carries. When either draw finds nothing or the pair has no recipe, item
        /// ID 237 is returned instead.
        /// </summary>
        internal int GetAchievableBlacksmithResult(Shop shop)
        {
            BSOrderBalance mould = GetWeightedItem(shop, GetBSBalanceForShopLevel(bsMouldBalance, shop.shopStats.WorldRepLevel), true);
            BSOrderBalance ore = GetWeightedItem(shop, GetBSBalanceForShopLevel(bsOreBalance, shop.shopStats.WorldRepLevel), false);

            if (mould != null && ore != null)
            {
                PickupableObject result = RecipeManager.CheckForMix(new List<int>() { mould.ItemID, ore.ItemID });
                if (result != null)
                {
                    return result.UniqueID;
                }
            }

            return 237;

        }


        /// <summary>
        /// Same weighted draw as GetRandomAilmentForShop, over one blacksmith level. It returns the
        /// chosen choice, or null when no choice passes the filters with a positive weight.
        /// </summary>
        private static BSOrderBalance GetWeightedItem(Shop shop, BlacksmithOrderBalance balanceforLevel, bool playerMustHave)
        {
            List<BSOrderBalance> availableItems = new List<BSOrderBalance>();
            int totalWeighting = 0;
            for (int i = 0; i < balanceforLevel.orderChoices.Count; i++)
            {
                // The two ifs nest, so an item has to pass both. The first lets every item through
                // unless the shop is player-owned and playerMustHave is set; in that case only
                // items found in the player's inventory qualify.
                if ( shop.IsPlayerOwned() == false || playerMustHave == false || GameStatePlayGame.player.Inventory.ContainsItemOfID(balanceforLevel.orderChoices[i].ItemID))
                if (balanceforLevel.orderChoices[i].GetWeighting(shop) > 0)
                {
                    availableItems.Add(balanceforLevel.orderChoices[i]);
                    totalWeighting += balanceforLevel.orderChoices[i].GetWeighting(shop);
                }
            }

            int index = BaseGame.randgenerator.Next(totalWeighting);
            while (availableItems.Count > 1)
            {
                int nextItemToCheck = BaseGame.randgenerator.Next(availableItems.Count);
                if (index < availableItems[nextItemToCheck].GetWeighting(shop))
                {
                    BSOrderBalance bs = availableItems[nextItemToCheck];
                    availableItems.Clear();
                    availableItems.Add(bs);
                    break;
                }
                index -= availableItems[nextItemToCheck].GetWeighting(shop);
                availableItems.RemoveAt(nextItemToCheck);
            }

            if (availableItems.Count == 1)
            {
                return availableItems[0];
            }
            return null;
        }

        /// <summary>
        /// Replaces both blacksmith tables with the clipboard sheet's contents and saves at once.
        /// The previous tables are lost in memory and on disk, even if the sheet yields no levels.
        /// </summary>
        internal void ImportOreMouldBalance()
        {
            // Turns the pasted sheet into a flat list of cells by treating line breaks and tabs
            // alike. Parsing then depends only on cell order. A "Rank N" cell opens a level, an
            // ore or mould name opens a row, and the next four cells are the spring, summer,
            // autumn and winter frequencies. Carriage returns from Windows clipboards are
            // stripped first.
            string[] choices = GameStateEnterName.clipboardThing.GetClipboardContents().Replace("\r", "").Replace('\n','\t').Split('\t');
            // Both tables are cleared before parsing so that ranks are appended from index 0 and
            // the two lists stay aligned.
            bsOreBalance.Clear();
            bsMouldBalance.Clear();
            int currentLevel = 0;
            int currentListItem = 0;
            bool isMould = false;
            bool isOre = false;
            int column = 0;
            for (int i = 0; i < choices.Length; i++)
            {
                // Each Rank cell adds a level to both tables, taking the number after its first
                // space as RepLevel; "Rank 4" gives 4. currentLevel then points at the new level
                // in both lists. A name cell that comes before any Rank cell has no level to go
                // into, and indexing the empty list throws.
                if (choices[i].StartsWith("Rank"))
                {
                    bsOreBalance.Add(new BlacksmithOrderBalance() { RepLevel = UtilityFunctions.ParseInt(choices[i].Substring(choices[i].IndexOf(' ') + 1)) });
                    currentLevel = bsOreBalance.Count - 1;
                    bsOreBalance[currentLevel].orderChoices = new List<BSOrderBalance>();
                    bsMouldBalance.Add(new BlacksmithOrderBalance() { RepLevel = UtilityFunctions.ParseInt(choices[i].Substring(choices[i].IndexOf(' ') + 1)) });
                    bsMouldBalance[currentLevel].orderChoices = new List<BSOrderBalance>();
                }
                else if (IsMould(choices[i]))
                {
                    bsMouldBalance[currentLevel].orderChoices.Add(new BSOrderBalance() { ItemID = GetMould(choices[i]) });
                    isMould = true;
                    isOre = false;
                    currentListItem = bsMouldBalance[currentLevel].orderChoices.Count - 1;
                    column = 1;
                }
                else if (IsOre(choices[i]))
                {
                    bsOreBalance[currentLevel].orderChoices.Add(new BSOrderBalance() {ItemID = GetOre(choices[i])});
                    currentListItem = bsOreBalance[currentLevel].orderChoices.Count - 1;
                    isMould = false;
                    isOre = true;
                    column = 1;
                }
                else if (isMould)
                {
                    switch (column)
                    {
                        case 1:
                            bsMouldBalance[currentLevel].orderChoices[currentListItem].Freq_In_Spring = GetFrequency(choices[i]);
                            break;
                        case 2:
                            bsMouldBalance[currentLevel].orderChoices[currentListItem].Freq_In_Summer = GetFrequency(choices[i]);
                            break;
                        case 3:
                            bsMouldBalance[currentLevel].orderChoices[currentListItem].Freq_In_Autumn = GetFrequency(choices[i]);
                            break;
                        case 4:
                            bsMouldBalance[currentLevel].orderChoices[currentListItem].Freq_In_Winter = GetFrequency(choices[i]);
                            break;
                    }
                    column++;

                    // Once all four seasons are read, a row for which HasNoFrequency reports true
                    // is removed. After removal currentListItem equals the count, so the count
                    // check stops later cells of that row from removing or indexing again.
                    if (column > 4 && bsMouldBalance[currentLevel].orderChoices.Count > currentListItem && bsMouldBalance[currentLevel].orderChoices[currentListItem].HasNoFrequency())
                    {
                        bsMouldBalance[currentLevel].orderChoices.RemoveAt(currentListItem);
                    }
                }
                else if (isOre)
                {
                    switch (column)
                    {
                        case 1:
                            bsOreBalance[currentLevel].orderChoices[currentListItem].Freq_In_Spring = GetFrequency(choices[i]);
                            break;
                        case 2:
                            bsOreBalance[currentLevel].orderChoices[currentListItem].Freq_In_Summer = GetFrequency(choices[i]);
                            break;
                        case 3:
                            bsOreBalance[currentLevel].orderChoices[currentListItem].Freq_In_Autumn = GetFrequency(choices[i]);
                            break;
                        case 4:
                            bsOreBalance[currentLevel].orderChoices[currentListItem].Freq_In_Winter = GetFrequency(choices[i]);
                            break;
                    }
                    column++;

                    // Same end-of-row pruning as for moulds, applied to the ore table.
                    if (column > 4 && bsOreBalance[currentLevel].orderChoices.Count > currentListItem && bsOreBalance[currentLevel].orderChoices[currentListItem].HasNoFrequency())
                    {
                        bsOreBalance[currentLevel].orderChoices.RemoveAt(currentListItem);
                    }
                }
            }
            // Saves straight away, which also shows the save banner.
            Save();
        }

        /// <summary>
        /// Maps a sheet label to a weight: "Very Rare" 1, "Rare" 3, "Common" 5. Matching is exact
        /// and case-sensitive, so a blank cell, a number or "common" gives 0.
        /// </summary>
        private int GetFrequency(string name)
        {
            switch(name)
            {
                case "Very Rare": return 1;
                case "Rare": return 3;
                case "Common": return 5;
            }
            return 0;
        }

        /// <summary>
        /// Maps sheet ore names to their item IDs. -1 marks a name that is not an ore, which IsOre
        /// relies on.
        /// </summary>
        private int GetOre(string name)
        {
            switch (name)
            {
                case "Tin": return 164;
                case "Copper": return 410;
                case "Zinc": return 161;
                case "Iron": return 159;
                case "Shadderwryth": return 165;
                case "Luminium": return 166;
                case "Hyalite": return 168;
            }
            return -1;
        }

        /// <summary>
        /// IsOre and IsMould decide what each cell means during import. A misspelt name does not
        /// start a row; it and its frequency cells count as extra columns of the previous row, and
        /// anything past column 4 is ignored.
        /// </summary>
        private bool IsOre(string name)
        {
            return GetOre(name) != -1;
        }


        /// <summary>
        /// Maps sheet mould names to their item IDs. -1 marks a name that is not a mould, which
        /// IsMould relies on.
        /// </summary>
        private int GetMould(string name)
        {
            switch (name)
            {
                case "Shovel": return 180;
                case "Bucket": return 441;
                case "Sickle": return 179;
                case "Sword": return 171;
                case "Utensil": return 178;
                case "Decoration": return 176;
                case "Ward": return 177;
                case "Hammer": return 172;
                case "Jewellery": return 174;
                case "Charm": return 913;
            }
            return -1;
        }

        private bool IsMould(string name)
        {
            return GetMould(name) != -1;
        }
    }
}
