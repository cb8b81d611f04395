/*
 * Tracks the player's weekly standing with six goddesses, each kept between -POINT_CAP and
 * POINT_CAP, and turns that standing into gameplay effects and display text. GoddessDaySetup opens
 * a week: it saves the old standings into PreviousValues, zeroes them and empties the six offering
 * slots. Items placed in those slots become grace, which ApplyPointToGoddess spends to raise a
 * standing. PostGoddessDaySetup closes the week; if no offering was marked as made, it pushes
 * random goddesses to negative standings that grow with the missed-week count.
 * IsGoddessOfferingActive maps a standing to one effect, and the loot, star-rating and text
 * helpers all read it.
 */
namespace TopDownEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;
    using MonoProtoFramework.GUI;

    public class GoddessOffering
    {
        /// <summary>
        /// Bounds every standing in both directions. SetPoints clamps to [-POINT_CAP, POINT_CAP]
        /// and RemovePointToGoddess floors at -POINT_CAP. Both read the value at call time, since
        /// it is a mutable static rather than a const.
        /// </summary>
        public static int POINT_CAP = 4;

        /// <summary>
        /// The possible values are -1, -2, -3, -4, 0, 1, 2, 3 and 4.
        /// </summary>
        public int Segments_Aurore;
        /// <summary>
        /// Each Segments_ field holds one goddess's standing. GetGoddessSegmentCount, SetPoints,
        /// RemovePointToGoddess and IsGoddessOfferingActive each map a Goddess value to its field
        /// with their own switch, so adding a goddess needs a case in each of them.
        /// </summary>
        public int Segments_Hyalis;
        public int Segments_Druida;
        public int Segments_Naida;
        public int Segments_Freyl;
        public int Segments_Morvenna;

        public const int FIRST_EFFECT = 1;
        public const int SECOND_EFFECT = 2;
        public const int THIRD_EFFECT = 3;
        public const int FOURTH_EFFECT = 4;

        /// <summary>
        /// The six offering slots filled by GoddessDaySetup. A slot whose Stock UID is -1 is empty,
        /// and CurrentWeeklyPoints counts every other slot as one point of grace.
        /// </summary>
        public List<Stock> CurrentOfferings = new List<Stock>();

        /// <summary>
        /// Temporary fields to expose the goddess offering list entities to the new offering UI.
        /// </summary>
        public int[] NewUI_ItemsOffered = new int[3];
        /// <summary>
        /// GoddessDaySetup resets these three new-UI slots to item -1 and rating 0, independently
        /// of the six entries in CurrentOfferings.
        /// </summary>
        public int[] NewUI_ItemRatingsOffered = new int[3];

        /// <summary>
        /// Each effect matches one standing in IsGoddessOfferingActive. JINX1 to JINX3 match
        /// exactly -1 to -3, CURSE matches -4 or lower, BOON1 to BOON3 match exactly 1 to 3, and
        /// BLESSING matches 4 or higher. A standing of 0 matches none.
        /// </summary>
        public enum GoddessEffect
        {
            JINX1,
            JINX2,
            JINX3,
            CURSE,
            BOON1,
            BOON2,
            BOON3,
            BLESSING
        }

        /// <summary>
        /// Cleared both when a week opens in GoddessDaySetup and when it closes in
        /// PostGoddessDaySetup.
        /// </summary>
        public List<int> CurrentWeekGoddessesOffered = new List<int>();

        /// <summary>
        /// Closes a goddess week. When no offering was marked as made, it first sets MadeOffering,
        /// so a second call adds no further penalty. It then raises the missed-week count and sets
        /// random goddesses to fixed negative standings. Each SetPoints call replaces a standing
        /// rather than subtracting from it.
        /// </summary>
        internal void PostGoddessDaySetup()
        {
            if (GameStatePlayGame.saveData.PlayerData.MadeOffering == false)
            {
                GameStatePlayGame.saveData.PlayerData.MadeOffering = true;
                GameStatePlayGame.saveData.PlayerData.offeringWeeksMissed++;
                // Next(6) picks an index from 0 to 5, which SetPoints casts to Goddess. The nth
                // miss, up to four, sets n picks to -1 through -n, and five or more adds a second
                // -4. For three misses with picks 2, 5, 2, index 2 ends at -3 and index 5 at -2,
                // because a repeated pick keeps only its last value.
                if (GameStatePlayGame.saveData.PlayerData.offeringWeeksMissed == 1)
                {
                    SetPoints(BaseGame.randgenerator.Next(6), -1);
                }
                else if (GameStatePlayGame.saveData.PlayerData.offeringWeeksMissed == 2)
                {
                    SetPoints(BaseGame.randgenerator.Next(6), -1);
                    SetPoints(BaseGame.randgenerator.Next(6), -2);
                }
                else if (GameStatePlayGame.saveData.PlayerData.offeringWeeksMissed == 3)
                {
                    SetPoints(BaseGame.randgenerator.Next(6), -1);
                    SetPoints(BaseGame.randgenerator.Next(6), -2);
                    SetPoints(BaseGame.randgenerator.Next(6), -3);
                }
                else if (GameStatePlayGame.saveData.PlayerData.offeringWeeksMissed == 4)
                {
                    SetPoints(BaseGame.randgenerator.Next(6), -1);
                    SetPoints(BaseGame.randgenerator.Next(6), -2);
                    SetPoints(BaseGame.randgenerator.Next(6), -3);
                    SetPoints(BaseGame.randgenerator.Next(6), -4);
                }
                else if (GameStatePlayGame.saveData.PlayerData.offeringWeeksMissed >= 5)
                {
                    SetPoints(BaseGame.randgenerator.Next(6), -1);
                    SetPoints(BaseGame.randgenerator.Next(6), -2);
                    SetPoints(BaseGame.randgenerator.Next(6), -3);
                    SetPoints(BaseGame.randgenerator.Next(6), -4);
                    SetPoints(BaseGame.randgenerator.Next(6), -4);
                }
            }

            CurrentWeekGoddessesOffered.Clear();
        }

        /// <summary>
        /// Opens a goddess week. The old standings are copied into PreviousValues first, because
        /// the next steps zero all six Segments_ fields. After that, the grace spent, the offered
        /// goddesses, MadeOffering, the offering slots and the new-UI slots are all reset.
        /// </summary>
        internal void GoddessDaySetup()
        {
            for (int goddess = 0; goddess < PreviousValues.Length; goddess++)
            {
                // Casts each index 0 to 5 to Goddess. An index with no named Goddess case reads 0
                // through the default branch.
                PreviousValues[goddess] = GetGoddessSegmentCount((Goddess)goddess);
            }
            PointsSpentThisWeek = 0;
            CurrentWeekGoddessesOffered.Clear();
            Segments_Aurore = 0;
            Segments_Hyalis = 0;
            Segments_Druida = 0;
            Segments_Naida = 0;
            Segments_Freyl = 0;
            Segments_Morvenna = 0;
            GameStatePlayGame.saveData.PlayerData.MadeOffering = false;
            CurrentOfferings.Clear();
            // UID -1 marks an empty slot, so a fresh week starts with six empty slots and a
            // CurrentWeeklyPoints of 0.
            CurrentOfferings.Add(new Stock { UID = -1 });
            CurrentOfferings.Add(new Stock { UID = -1 });
            CurrentOfferings.Add(new Stock { UID = -1 });
            CurrentOfferings.Add(new Stock { UID = -1 });
            CurrentOfferings.Add(new Stock { UID = -1 });
            CurrentOfferings.Add(new Stock { UID = -1 });
            for (int x = 0; x < NewUI_ItemsOffered.Length; x++)
            {
                NewUI_ItemsOffered[x] = -1;
                NewUI_ItemRatingsOffered[x] = 0;
            }
        }

        /// <summary>
        /// Reads one goddess's standing. Any Goddess value outside the six named cases returns 0.
        /// </summary>
        internal int GetGoddessSegmentCount(Goddess GID)
        {
            switch (GID)
            {
                case Goddess.Druida:
                    return Segments_Druida;
                case Goddess.Aurore:
                    return Segments_Aurore;
                case Goddess.Hyalis:
                    return Segments_Hyalis;
                case Goddess.Morvenna:
                    return Segments_Morvenna;
                case Goddess.Freyl:
                    return Segments_Freyl;
                case Goddess.Naida:
                    return Segments_Naida;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Takes the goddess as an int so random indexes can be passed straight in. With POINT_CAP
        /// at 4, a newvalue of 6 stores 4 and -9 stores -4. The default case shares Druida's
        /// branch, so any int that matches no other named Goddess writes to Segments_Druida.
        /// </summary>
        internal void SetPoints(int goddess, int newvalue)
        {
            switch ((Goddess)goddess)
            {
                case Goddess.Druida:
                default:
                    Segments_Druida = MathHelper.Clamp(newvalue, -POINT_CAP, POINT_CAP);
                    return;
                case Goddess.Aurore:
                    Segments_Aurore = MathHelper.Clamp(newvalue, -POINT_CAP, POINT_CAP);
                    return;
                case Goddess.Hyalis:
                    Segments_Hyalis = MathHelper.Clamp(newvalue, -POINT_CAP, POINT_CAP);
                    return;
                case Goddess.Morvenna:
                    Segments_Morvenna = MathHelper.Clamp(newvalue, -POINT_CAP, POINT_CAP);
                    return;
                case Goddess.Freyl:
                    Segments_Freyl = MathHelper.Clamp(newvalue, -POINT_CAP, POINT_CAP);
                    return;
                case Goddess.Naida:
                    Segments_Naida = MathHelper.Clamp(newvalue, -POINT_CAP, POINT_CAP);
                    return;
            }
        }

        /// <summary>
        /// Lowers one standing by one, stopping at -POINT_CAP, so a standing of -4 stays -4. An
        /// unknown goddess changes nothing, and unlike ApplyPointToGoddess, no grace counter is
        /// touched.
        /// </summary>
        internal void RemovePointToGoddess(Goddess selectedGoddess)
        {
            int MIN_VALUE = -POINT_CAP;

            switch (selectedGoddess)
            {
                case Goddess.Druida:
                    Segments_Druida = Math.Max(MIN_VALUE, Segments_Druida - 1);
                    break;
                case Goddess.Aurore:
                    Segments_Aurore = Math.Max(MIN_VALUE, Segments_Aurore - 1);
                    break;
                case Goddess.Hyalis:
                    Segments_Hyalis = Math.Max(MIN_VALUE, Segments_Hyalis - 1);
                    break;
                case Goddess.Morvenna:
                    Segments_Morvenna = Math.Max(MIN_VALUE, Segments_Morvenna - 1);
                    break;
                case Goddess.Freyl:
                    Segments_Freyl = Math.Max(MIN_VALUE, Segments_Freyl - 1);
                    break;
                case Goddess.Naida:
                    Segments_Naida = Math.Max(MIN_VALUE, Segments_Naida - 1);
                    break;
            }
        }

        /// <summary>
        /// Returns a signed adjustment for a loot table, taken from the standing of the goddess
        /// tied to that table. Listed boons give 20, Druida's BOON3 gives 70 on berries and fruit,
        /// and JINX1 gives -70 on crops, fruit and monsters. Because standings match effects
        /// exactly, at most one branch of each chain can hold. Other tables, blessings and curses
        /// give 0. Example: Druida at 3 gives 70 for Berries and Fruit but 0 for Crop.
        /// </summary>
        internal int GetGoddessEffectOnLootQuantity(LootTableType lootTableType)
        {
            int extraLoot = 0;
            switch (lootTableType)
            {
                case LootTableType.Growable:
                    if (this.IsGoddessOfferingActive(Goddess.Freyl, GoddessEffect.BOON1)) extraLoot += 20;
                    break;
                case LootTableType.Crop:
                    if (this.IsGoddessOfferingActive(Goddess.Freyl, GoddessEffect.BOON2)) extraLoot += 20;
                    else if (this.IsGoddessOfferingActive(Goddess.Freyl, GoddessEffect.JINX1)) extraLoot = -70;
                    break;
                case LootTableType.Berries:
                    if (this.IsGoddessOfferingActive(Goddess.Druida, GoddessEffect.BOON3)) extraLoot = 70;
                    else if (this.IsGoddessOfferingActive(Goddess.Druida, GoddessEffect.BOON1)) extraLoot += 20;
                    break;
                case LootTableType.Fruit:
                    if (this.IsGoddessOfferingActive(Goddess.Druida, GoddessEffect.BOON3)) extraLoot = 70;
                    else if (this.IsGoddessOfferingActive(Goddess.Druida, GoddessEffect.BOON2)) extraLoot += 20;
                    else if (this.IsGoddessOfferingActive(Goddess.Druida, GoddessEffect.JINX1)) extraLoot = -70;
                    break;
                case LootTableType.Monster:
                    if (this.IsGoddessOfferingActive(Goddess.Morvenna, GoddessEffect.BOON2)) extraLoot += 20;
                    else if (this.IsGoddessOfferingActive(Goddess.Morvenna, GoddessEffect.JINX1)) extraLoot = -70;
                    break;
            }

            return extraLoot;
        }

        /// <summary>
        /// Returns the star rating a pickup should get. With Aurore's BOON1, ore has a chance out
        /// of 100, set by AuroreOreRatingUpChance, to gain one star capped at 5. A failed roll
        /// falls through to the Druida checks. For fruit, Druida's BLESSING adds two stars capped
        /// at 5, so 4 becomes 5, while JINX3 forces 1. Anything else keeps its own rating.
        /// </summary>
        internal int GetGoddessEffectOnStarRating(PickupableObject pickup)
        {
            if (this.IsGoddessOfferingActive(Goddess.Aurore, GoddessEffect.BOON1))
            {
                if (pickup.typeOfPickup == PickupType.ORE && BaseGame.randgenerator.Next(100) < GameStatePlayGame.balance.AuroreOreRatingUpChance)
                {
                    return Math.Min(pickup.StarRating + 1, 5);
                }
            }

            if (this.IsGoddessOfferingActive(Goddess.Druida, GoddessEffect.BLESSING))
            {
                if (pickup.typeOfPickup == PickupType.FRUIT)
                {
                    return Math.Min(pickup.StarRating + 2, 5);
                }
            }
            else if (this.IsGoddessOfferingActive(Goddess.Druida, GoddessEffect.JINX3))
            {
                if (pickup.typeOfPickup == PickupType.FRUIT)
                {
                    return 1;
                }
            }

            return pickup.StarRating;
        }

        /// <summary>
        /// Reads the goddess's standing, using 0 for an unknown goddess, then tests it against the
        /// effect's range. Since 0 matches no effect, an unknown goddess is never active.
        /// </summary>
        internal bool IsGoddessOfferingActive(Goddess goddess, GoddessEffect effect)
        {
            int goddess_offering = 0;
            switch (goddess)
            {
                case Goddess.Naida:
                    goddess_offering = Segments_Naida;
                    break;
                case Goddess.Druida:
                    goddess_offering = Segments_Druida;
                    break;
                case Goddess.Freyl:
                    goddess_offering = Segments_Freyl;
                    break;
                case Goddess.Hyalis:
                    goddess_offering = Segments_Hyalis;
                    break;
                case Goddess.Aurore:
                    goddess_offering = Segments_Aurore;
                    break;
                case Goddess.Morvenna:
                    goddess_offering = Segments_Morvenna;
                    break;
            }

            switch (effect)
            {
                case GoddessEffect.JINX1:
                    return goddess_offering == -1;
                case GoddessEffect.JINX2:
                    return goddess_offering == -2;
                case GoddessEffect.JINX3:
                    return goddess_offering == -3;
                case GoddessEffect.CURSE:
                    // Curse and blessing use <= and >= so they still hold if POINT_CAP is raised
                    // above 4. Jinxes and boons need the exact value.
                    return goddess_offering <= -4;
                case GoddessEffect.BOON1:
                    return goddess_offering == 1;
                case GoddessEffect.BOON2:
                    return goddess_offering == 2;
                case GoddessEffect.BOON3:
                    return goddess_offering == 3;
                case GoddessEffect.BLESSING:
                    return goddess_offering >= 4;
            }
            return false;
        }

        // Animals may also get ill this way, but our flowchart doesn't appear to discern
        // between the 3 and the 5.
        internal static int DAYS_TILL_ILL_STANDARD = 5;

        internal static int DAYS_TILL_ILL_HYALIS_CURSE = 2;

        internal static int DAYS_TILL_ILL_HYALIS_BOON = 10;

        /// <summary>
        /// Returns a fixed 3 regardless of any standing.
        /// </summary>
        internal int GetGoddessMinimumDaysTillIll()
        {
            return 3;
        }

        /// <summary>
        /// Builds a text key from the effect, using the Desc form when getDescription is true, and
        /// GetTagText then appends the goddess. For JINX2, Naida and true, it looks up
        /// GoddessOfferingDescJinx2Naida. An effect outside the eight cases returns UNKNOWN EFFECT.
        /// </summary>
        internal static string GetEffectText(Goddess goddess, GoddessEffect goddessEffect, bool getDescription)
        {
            switch (goddessEffect)
            {
                case GoddessEffect.JINX1:
                    return GetTagText(getDescription ? "GoddessOfferingDescJinx1" : "GoddessOfferingJinx1", goddess);
                case GoddessEffect.JINX2:
                    return GetTagText(getDescription ? "GoddessOfferingDescJinx2" : "GoddessOfferingJinx2", goddess);
                case GoddessEffect.JINX3:
                    return GetTagText(getDescription ? "GoddessOfferingDescJinx3" : "GoddessOfferingJinx3", goddess);
                case GoddessEffect.CURSE:
                    return GetTagText(getDescription ? "GoddessOfferingDescCurse" : "GoddessOfferingCurse", goddess);
                case GoddessEffect.BOON1:
                    return GetTagText(getDescription ? "GoddessOfferingDescBoon1" : "GoddessOfferingBoon1", goddess);
                case GoddessEffect.BOON2:
                    return GetTagText(getDescription ? "GoddessOfferingDescBoon2" : "GoddessOfferingBoon2", goddess);
                case GoddessEffect.BOON3:
                    return GetTagText(getDescription ? "GoddessOfferingDescBoon3" : "GoddessOfferingBoon3", goddess);
                case GoddessEffect.BLESSING:
                    return GetTagText(getDescription ? "GoddessOfferingDescBlessing" : "GoddessOfferingBlessing", goddess);
            }

            return "UNKNOWN EFFECT";
        }

        /// <summary>
        /// Appends the goddess's name to the tag and reads that line from TextManager. A Goddess
        /// value outside the six named cases returns TBI without any lookup.
        /// </summary>
        private static string GetTagText(string tag, Goddess goddess)
        {
            switch (goddess)
            {
                case Goddess.Druida:
                    return TextManager.GiveMeTextFromSingleLineGroup(tag + "Druida");
                case Goddess.Freyl:
                    return TextManager.GiveMeTextFromSingleLineGroup(tag + "Freyl");
                case Goddess.Naida:
                    return TextManager.GiveMeTextFromSingleLineGroup(tag + "Naida");
                case Goddess.Hyalis:
                    return TextManager.GiveMeTextFromSingleLineGroup(tag + "Hyalis");
                case Goddess.Aurore:
                    return TextManager.GiveMeTextFromSingleLineGroup(tag + "Aurore");
                case Goddess.Morvenna:
                    return TextManager.GiveMeTextFromSingleLineGroup(tag + "Morvenna");
                default:
                    return "TBI";
            }
        }

        /// <summary>
        /// Each goddess's standing before the last Goddess Day reset, by Goddess value.
        /// </summary>
        public int[] PreviousValues = new int[6];
        /// <summary>
        /// Grace spent since GoddessDaySetup last reset it to 0; ApplyPointToGoddess adds one per
        /// call.
        /// </summary>
        public int PointsSpentThisWeek;

        /// <summary>
        /// Grace left to spend: one for each item offered this week, less the points given.
        /// </summary>
        public int CurrentWeeklyPoints
        {
            // With three filled slots and one point spent, this gives 2. The floor at 0 keeps it
            // from going negative when more points were spent than there are filled slots.
            get { return Math.Max(0, CurrentOfferings.Count(offering => offering.UID != -1) - PointsSpentThisWeek); }
        }

        /// <summary>
        /// Spends a point of grace raising the goddess's standing by one, up to POINT_CAP.
        /// </summary>
        internal void ApplyPointToGoddess(Goddess goddess)
        {
            // Goes through SetPoints, so the clamp applies. The spent counter still rises when the
            // standing is already at POINT_CAP, so a point given at 4 uses grace without changing
            // the standing.
            SetPoints((int)goddess, GetGoddessSegmentCount(goddess) + 1);
            PointsSpentThisWeek++;
        }

        /// <summary>
        /// Short effect names; each passes false, so the title tag is looked up rather than the
        /// Desc tag.
        /// </summary>
        internal static string GetFirstBoonText(Goddess goddess) { return GetEffectText(goddess, GoddessEffect.BOON1, false); }
        internal static string GetSecondBoonText(Goddess goddess) { return GetEffectText(goddess, GoddessEffect.BOON2, false); }
        internal static string GetThirdBoonText(Goddess goddess) { return GetEffectText(goddess, GoddessEffect.BOON3, false); }
        internal static string GetBlessingText(Goddess goddess) { return GetEffectText(goddess, GoddessEffect.BLESSING, false); }
        internal static string GetFirstJinxText(Goddess goddess) { return GetEffectText(goddess, GoddessEffect.JINX1, false); }
        internal static string GetSecondJinxText(Goddess goddess) { return GetEffectText(goddess, GoddessEffect.JINX2, false); }
        internal static string GetThirdJinxText(Goddess goddess) { return GetEffectText(goddess, GoddessEffect.JINX3, false); }
        internal static string GetCurseText(Goddess goddess) { return GetEffectText(goddess, GoddessEffect.CURSE, false); }

        /// <summary>
        /// The goddess's name, from the "GoddessName" text for her when there is one.
        /// </summary>
        internal static string GetGoddess(Goddess goddess)
        {
            // The existence check uses the enum's own name, as in GoddessNameNaida, which is the
            // same key GetTagText builds for the six named goddesses. Without that text, the enum
            // name itself is shown.
            return TextManager.DoesTextExist("GoddessName" + goddess) ? GetTagText("GoddessName", goddess) : goddess.ToString();
        }

        internal static string GetGoddessDescription(Goddess goddess)
        {
            // Returns an empty string when no description text exists for the goddess.
            return TextManager.DoesTextExist("GoddessDescription" + goddess) ? GetTagText("GoddessDescription", goddess) : "";
        }

        /// <summary>
        /// True when any standing is -1, -2 or -3. A curse at -4 or below and any standing of 0 or
        /// more do not count.
        /// </summary>
        internal bool HasJinx()
        {
            if ((Segments_Aurore < 0 && Segments_Aurore > -4)
                || (Segments_Druida < 0 && Segments_Druida > -4)
                || (Segments_Freyl < 0 && Segments_Freyl > -4)
                || (Segments_Hyalis < 0 && Segments_Hyalis > -4)
                || (Segments_Morvenna < 0 && Segments_Morvenna > -4)
                || (Segments_Naida < 0 && Segments_Naida > -4))
            {
                return true;
            }

            return false;
        }
    }
}
