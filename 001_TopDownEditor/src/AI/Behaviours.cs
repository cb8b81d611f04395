/*
 * Defines the behaviour-tree node types used by the AI: conditions that test game state and
 * flow-control nodes that start or drive child nodes. Most node classes nest a BehaviourData
 * class. It holds the editor-set fields and passes the node's BehaviourType to BaseBehaviourData.
 * The constructor hands that same data object to the Behaviour base. Conditions read static game
 * state (GameStatePlayGame, ScriptedSequenceManager, SimManager) or the tree's own Sim and return
 * Success or Failure. Some conditions also write what they found into tree variables for later
 * nodes to read. Flow-control nodes either run children inline and use their result, or call Start
 * on them and may return InProgress to stay active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using TopDownEditor.Editor;
using TopDownEditor.AIEditor;
using NewSprites = MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;

namespace TopDownEditor.AI
{
    #region Are Conditionals

    /// <summary>
    /// Condition node. Succeeds when the player's inventory holds at least Quantity items with
    /// ItemID.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class PlayerHasItem : Behaviour, IConditional
    {
        public BehaviourData Data;

        public PlayerHasItem(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.PlayerHasItem, data)
        {
            Data = data;
        }
        /// <summary>
        /// Uses a strict less-than, so the count must reach Quantity. With Quantity 3, a count of 3
        /// gives Success and a count of 2 gives Failure. A Quantity of 0 or less always succeeds.
        /// </summary>
        public override BehaviourStatus Run()
        {
            if (GameStatePlayGame.player.Inventory.GetItemIDCount(Data.ItemID) < Data.Quantity)
                return BehaviourStatus.Failure;
            else
                return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            [ItemAttribute]
            public int ItemID;
            [EditorTooltip("MISSING.")]
            public int Quantity;

            public BehaviourData() : base(BehaviourType.PlayerHasItem) { }
        }
    }

    /// <summary>
    /// Action node that removes one chat line from an NPC's save data. It reports Success whether
    /// or not the NPC was found.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class RemoveSimLineToSay : Behaviour
    {
        public BehaviourData Data;

        public RemoveSimLineToSay(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RemoveSimLineToSay, data)
        {
            Data = data;
        }
        /// <summary>
        /// The NPC is resolved either from a tree variable or by its SimID. LineID is then passed
        /// to the NPC's simChatData.RemoveLine.
        /// </summary>
        public override BehaviourStatus Run()
        {
            ScriptSim_NPC toBeUpdated;
            // A non-empty VariableName takes precedence, and SimID is ignored in that case. SimID
            // is only used when VariableName is null or empty.
            if (!string.IsNullOrEmpty(Data.VariableName))
                toBeUpdated = TreeVariableManager.GetVariable<ScriptSim_NPC>(Tree, Data.VariableName, Data.SharedVariable, false, false);
            else
                toBeUpdated = SimManager.TryGettingNPC(Data.SimID);

            // If neither lookup yields an NPC, nothing is removed.
            if(toBeUpdated != null)
                toBeUpdated.saveData.simChatData.RemoveLine(Data.LineID);
            // Success is returned even when no NPC was found, so following nodes run regardless.
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;
            [EditorTooltip("MISSING.")]
            public bool SharedVariable;
            [EditorTooltip("NPC ID.")]
            [NPCAttribute]
            public int SimID;
            [EditorTooltip("Text line to remove.")]
            [TextAttribute]
            public string LineID;
            

            public BehaviourData() : base(BehaviourType.RemoveSimLineToSay) { }
        }
    }

    /// <summary>
    /// Condition node. Succeeds if any temporary sim's Name contains NameContains.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class TempSimExists : Behaviour, IConditional
    {
        public BehaviourData Data;

        public TempSimExists(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.TempSimExists, data)
        {
            Data = data;
        }
        /// <summary>
        /// Scans SimManager.TemporarySims in order and stops at the first match. An empty
        /// collection gives Failure.
        /// </summary>
        public override BehaviourStatus Run()
        {
            foreach (ScriptSimBase temp in SimManager.TemporarySims)
            {
                // string.Contains is case-sensitive and ordinal. An empty NameContains matches
                // every sim, so any temporary sim at all yields Success.
                if (temp.Name.Contains(Data.NameContains))
                    return BehaviourStatus.Success;
            }

            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string NameContains;

            public BehaviourData() : base(BehaviourType.TempSimExists) { }
        }
    }

    /// <summary>
    /// Condition node. Succeeds once LetterID appears in the player's saved MailsOpened collection.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class WasLetterRead : Behaviour, IConditional
    {
        public BehaviourData Data;

        public WasLetterRead(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.WasLetterRead, data)
        {
            Data = data;
        }
        /// <summary>
        /// Reads the save data directly, so the result reflects every letter opened so far, not
        /// just the current session's events.
        /// </summary>
        public override BehaviourStatus Run()
        {
            if (!GameStatePlayGame.saveData.PlayerData.MailsOpened.Contains(Data.LetterID))
                return BehaviourStatus.Failure;
            else
                return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            [LetterAttribute]
            public int LetterID;

            public BehaviourData() : base(BehaviourType.WasLetterRead) { }
        }
    }

    /// <summary>
    /// Condition node. Checks whether the most recent gift recorded by ScriptedSequenceManager
    /// matches this node's sim and item. It also publishes or clears the "waiting for gift" tree
    /// variables.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class WasSimGifted : Behaviour, IConditional
    {
        public BehaviourData Data;

        public WasSimGifted(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.WasSimGifted, data)
        {
            Data = data;
        }
        /// <summary>
        /// Computes a single match flag and uses it twice. The first use sets or removes the two
        /// variables, and the second picks the return status.
        /// </summary>
        public override BehaviourStatus Run()
        {
            // Both the character and the item ID must match. A StarRating of 0 skips the rating
            // check. With StarRating 2, a gift rated 3 does not count, while a gift rated 2 does.
            bool given = (ScriptedSequenceManager.characterID == Data.SimID && ScriptedSequenceManager.GiftRecievedID == Data.ItemID) &&
                    (Data.StarRating == 0 || Data.StarRating == ScriptedSequenceManager.GiftRecievedStarRating);

            // While the gift is still outstanding, the expected sim and item are stored under
            // fixed variable names so other nodes can read what is awaited.
            if (!given)
            {
                TreeVariableManager.SetVariable<int>(Data.SimID, Tree, "SimWaitingForGift_Sim", false);
                TreeVariableManager.SetVariable<int>(Data.ItemID, Tree, "SimWaitingForGift_Item", false);
            }
            else
            {
                // Once the gift matches, both variables are removed so stale "waiting" values do
                // not linger in the tree.
                TreeVariableManager.RemoveVariable(Tree, "SimWaitingForGift_Sim", false);
                TreeVariableManager.RemoveVariable(Tree, "SimWaitingForGift_Item", false);
            }

            if (!given)
                return BehaviourStatus.Failure;
            else
                return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            [NPCAttribute]
            public int SimID;
            [EditorTooltip("MISSING.")]
            public int ItemID;
            /// <summary>
            /// Zero acts as a wildcard here, so a rating of exactly 0 can never be required.
            /// </summary>
            [EditorTooltip("If this is not zero, the star rating will also be checked.")]
            public int StarRating;

            public BehaviourData() : base(BehaviourType.WasSimGifted) { }
        }
    }

    /// <summary>
    /// Condition node for a calendar date. It tests either for an exact day (with optional season
    /// and year) or for a date that has already passed.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsDate : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsDate(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsDate, data)
        {
            Data = data;
        }
        /// <summary>
        /// Two modes. The "passed" mode needs TrueAfter plus a nonzero Season and Year. Every other
        /// combination falls through to the exact-day check.
        /// </summary>
        public override BehaviourStatus Run()
        {
            // If TrueAfter is set but Season or Year is 0, this branch is skipped and the
            // exact-match test below is used instead.
            if (Data.TrueAfter && Data.Season != 0 && Data.Year != 0)
            {
                // Builds an IngameTime from the configured fields and lets HasTimePassed compare
                // it with the current game time.
                IngameTime time = new IngameTime();
                time.Day = Data.Day;
                time.Season = Data.Season;
                time.Year = Data.Year;
                if (!time.HasTimePassed())
                    return BehaviourStatus.Failure;
                else
                    return BehaviourStatus.Success;
            }

            // Day must always match exactly. Season and Year are checked only when nonzero. The
            // current TimeOfDay must also be at or past PLAYER_DAY_START. For example, Day 5,
            // Season 2, Year 0 succeeds on day 5 of season 2 in any year, but only once the
            // player's day has started.
            if (GameStatePlayGame.CURRENT_DAY != Data.Day || GameStatePlayGame.TimeOfDay < GameStatePlayGame.PLAYER_DAY_START ||
                (Data.Season != 0 && GameStatePlayGame.CURRENT_SEASON != Data.Season) || (Data.Year != 0 && GameStatePlayGame.CURRENT_YEAR != Data.Year))
                return BehaviourStatus.Failure;
            else
                return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public int Day;
            [EditorTooltip("MISSING.")]
            public int Season;
            [EditorTooltip("MISSING.")]
            public int Year;
            [EditorTooltip("MISSING.")]
            public bool TrueAfter;

            public BehaviourData() : base(BehaviourType.IsDate) { }
        }
    }

    /// <summary>
    /// Condition node on the day number, either as an exact match or as a reached-or-passed test.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsDay : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsDay(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsDay, data)
        {
            Data = data;
        }
        /// <summary>
        /// TrueAfter switches from an equality test to a greater-or-equal test against CURRENT_DAY.
        /// </summary>
        public override BehaviourStatus Run()
        {
            if (!Data.TrueAfter)
            {
                if (GameStatePlayGame.CURRENT_DAY != Data.Day)
                    return BehaviourStatus.Failure;
                else
                    return BehaviourStatus.Success;
            }
            else
            {
                // With Day 10, days 10, 11 and later succeed and day 9 fails. This compares only
                // the day number, not season or year.
                if (GameStatePlayGame.CURRENT_DAY < Data.Day)
                    return BehaviourStatus.Failure;
                else
                    return BehaviourStatus.Success;
            }
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public int Day;
            [EditorTooltip("MISSING.")]
            public bool TrueAfter;

            public BehaviourData() : base(BehaviourType.IsDay) { }
        }
    }

    /// <summary>
    /// Condition node on GameStatePlayGame.TimeOfDay, either as an exact hour or as the configured
    /// hour or later.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsHour : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsHour(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsHour, data)
        {
            Data = data;
        }
        /// <summary>
        /// With TrueAfter, Hour 14 succeeds at TimeOfDay 14 or 16 and fails at 13. Without it, only
        /// TimeOfDay equal to 14 succeeds.
        /// </summary>
        public override BehaviourStatus Run()
        {
            if (Data.TrueAfter)
            {
                if (GameStatePlayGame.TimeOfDay < Data.Hour)
                    return BehaviourStatus.Failure;
                else
                    return BehaviourStatus.Success;
            }
            else
            {
                // The exact test uses equality on TimeOfDay, so it only holds while TimeOfDay
                // equals Hour.
                if (GameStatePlayGame.TimeOfDay != Data.Hour)
                    return BehaviourStatus.Failure;
                else
                    return BehaviourStatus.Success;
            }
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public int Hour;
            [EditorTooltip("MISSING.")]
            public bool TrueAfter;

            public BehaviourData() : base(BehaviourType.IsHour) { }
        }
    }

    /// <summary>
    /// Condition node with no settings. It reflects the owning sim's Hungry flag.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsHungry : Behaviour, IConditional
    {
        public IsHungry(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsHungry, data) { }
        /// <summary>
        /// Reads Tree.Sim, so the node relies on the tree having a sim attached.
        /// </summary>
        public override BehaviourStatus Run()
        {
            if (this.Tree.Sim.Hungry)
                return BehaviourStatus.Success;
            else
                return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.IsHungry) { }
        }
    }

    /// <summary>
    /// Condition node. Finds a level marker on the current map within Distance of the tree's sim
    /// and stores it in a tree state variable.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsLevelMarkerWithinDistance : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsLevelMarkerWithinDistance(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsLevelMarkerWithinDistance, data)
        {
            Data = data;
        }
        /// <summary>
        /// Fetches candidate markers, walks them in order, and keeps the first one within range.
        /// The pooled list is handed back on every exit path.
        /// </summary>
        public override BehaviourStatus Run()
        {
            // The list comes from GlobalObjectPool via the utility, filtered by MarkerType and the
            // IsActive flag.
            List<ScriptObject_LevelMarker> markers = BehaviourTreeUtility.GetLevelMarkersOnCurrentMap(Data.MarkerType, Data.IsActive);
            // Returns the empty list to the pool before leaving early, so the early exit does not
            // skip the hand-back.
            if (markers.Count == 0)
            {
                GlobalObjectPool.Return<List<ScriptObject_LevelMarker>>(markers);
                return BehaviourStatus.Failure;
            }

            bool found = false;
            foreach (ScriptObject_LevelMarker marker in markers)
            { 
                // Distance is measured between the centres of the marker's and the sim's location
                // rectangles.
                float dist = Vector2.Distance(marker.Location.Center.ToVector2(), Tree.Sim.moveComp.Location.Center.ToVector2());
                // The comparison is inclusive. With Distance 64, a marker exactly 64 units away
                // counts as in range.
                if (dist <= Data.Distance)
                {
                    // Writes directly into Tree.State.Variables under VariableName, overwriting
                    // any earlier value there. Later nodes read the marker from this entry.
                    Tree.State.Variables[Data.VariableName] = marker;
                    found = true;
                    break;
                }
            }

            // The list is returned only after the loop, because the loop still iterates it. The
            // stored marker itself is an element, not the list.
            GlobalObjectPool.Return<List<ScriptObject_LevelMarker>>(markers);
            if (!found)
                return BehaviourStatus.Failure;
            else
                return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public float Distance;
            [EditorTooltip("MISSING.")]
            public MarkerType MarkerType;
            [EditorTooltip("MISSING.")]
            public bool IsActive;
            [EditorTooltip("MISSING.")]
            public string VariableName;

            public BehaviourData() : base(BehaviourType.IsLevelMarkerWithinDistance) { }
        }
    }

    /// <summary>
    /// Condition node. Looks for a pickupable object on the current map whose occupied state
    /// matches IsOccupied and which lies within Distance. The first match is stored in a tree state
    /// variable. Its Run override replaces BehaviourRunner's delegation to Target.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsPickupableObjectWithinDistance : BehaviourRunner, IConditional
    {
        public BehaviourData Data;

        public IsPickupableObjectWithinDistance(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsPickupableObjectWithinDistance, data)
        {
            Data = data;
        }
        /// <summary>
        /// Chooses the lookup by Mode, filters by occupancy and then by distance, and keeps the
        /// first object that passes both.
        /// </summary>
        public override BehaviourStatus Run()
        {
            List<PickupableObject> objects = null;
            // Each mode uses a different overload of the same utility call. A Mode that matches
            // neither case leaves objects null.
            switch (Data.Mode)
            {
                case PickupableObjectMode.ObjectLookup:
                    objects = BehaviourTreeUtility.GetPickupableObjectsOnCurrentMap(Data.ObjectLookup);
                    break;
                case PickupableObjectMode.FilterForItems:
                    objects = BehaviourTreeUtility.GetPickupableObjectsOnCurrentMap(Data.FilterForItems);
                    break;
            }

            // A null result and an empty list both end in Failure. The list is passed back to the
            // pool before returning.
            if (objects == null || objects.Count == 0)
            {
                GlobalObjectPool.Return<List<PickupableObject>>(objects);
                return BehaviourStatus.Failure;
            }

            bool found = false;
            foreach (PickupableObject pickup in objects)
            { 
                // Occupancy is matched exactly. IsOccupied false selects only free objects, and
                // true selects only occupied ones.
                if (pickup.IsOccupied() == Data.IsOccupied)
                {
                    // Uses the same centre-to-centre, inclusive distance test as the level-marker
                    // condition.
                    float dist = Vector2.Distance(pickup.Location.Center.ToVector2(), Tree.Sim.moveComp.Location.Center.ToVector2());
                    if (dist <= Data.Distance)
                    {
                        // Overwrites any earlier value under VariableName with the chosen object.
                        Tree.State.Variables[Data.VariableName] = pickup;
                        found = true;
                        break;
                    }
                }
            }

            // Returned after the loop ends, because the loop iterates over this list.
            GlobalObjectPool.Return<List<PickupableObject>>(objects);
            if (!found)
                return BehaviourStatus.Failure;
            else
                return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public float Distance;
            [EditorTooltip("MISSING.")]
            public PickupableObjectMode Mode;
            [EditorTooltip("MISSING.")]
            public ItemLookup ObjectLookup;
            [EditorTooltip("MISSING.")]
            public FilterForItems FilterForItems;
            [EditorTooltip("MISSING.")]
            public bool IsOccupied;
            [EditorTooltip("MISSING.")]
            public string VariableName;

            public BehaviourData() : base(BehaviourType.IsPickupableObjectWithinDistance) { }
        }
    }

    /// <summary>
    /// Condition node. Succeeds when the player's centre lies within Distance of the tree sim's
    /// centre.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsPlayerWithinDistance : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsPlayerWithinDistance(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsPlayerWithinDistance, data)
        {
            Data = data;
        }
        public override BehaviourStatus Run()
        {
            // Compares the player's MovementComp location with the sim's moveComp location, centre
            // to centre. The test is inclusive at exactly Distance.
            float dist = Vector2.Distance(GameStatePlayGame.player.MovementComp.Location.Center.ToVector2(), Tree.Sim.moveComp.Location.Center.ToVector2());
            if (dist <= Data.Distance)
                return BehaviourStatus.Success;
            else
                return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public float Distance;

            public BehaviourData() : base(BehaviourType.IsPlayerWithinDistance) { }
        }
    }

    /// <summary>
    /// Condition node on the current season, either as an exact match or as the configured season
    /// or later.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsSeason : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsSeason(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsSeason, data)
        {
            Data = data;
        }
        public override BehaviourStatus Run()
        {
            // The Seasons enum is cast to int to compare it with CURRENT_SEASON, so the enum's
            // numeric values must line up with the game's season numbering.
            if (!Data.TrueAfter)
            {
                if (GameStatePlayGame.CURRENT_SEASON != (int)Data.Season)
                    return BehaviourStatus.Failure;
                else
                    return BehaviourStatus.Success;
            }
            else
            {
                // With TrueAfter, a season whose number is at or above the configured one
                // succeeds. This ignores the year.
                if (GameStatePlayGame.CURRENT_SEASON < (int)Data.Season)
                    return BehaviourStatus.Failure;
                else
                    return BehaviourStatus.Success;
            }
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public NewSprites.Seasons Season;
            [EditorTooltip("MISSING.")]
            public bool TrueAfter;

            public BehaviourData() : base(BehaviourType.IsSeason) { }
        }
    }

    /// <summary>
    /// Condition node with no settings. Succeeds while the time of day is still before the sim's
    /// RiseTime.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsSleepy : Behaviour, IConditional
    {
        public IsSleepy(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsSleepy, data) { }
        /// <summary>
        /// With RiseTime 6, TimeOfDay 4 gives Success and TimeOfDay 6 gives Failure. Hours after
        /// midnight therefore count as sleepy until the sim rises.
        /// </summary>
        public override BehaviourStatus Run()
        {
            if (GameStatePlayGame.TimeOfDay < Tree.Sim.RiseTime)
                return BehaviourStatus.Success;
            else
                return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.IsSleepy) { }
        }
    }

    /// <summary>
    /// Condition node on CURRENT_YEAR, either as an exact match or as the configured year or later.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsYear : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsYear(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsYear, data)
        {
            Data = data;
        }
        /// <summary>
        /// With Year 2 and TrueAfter set, years 2 and up succeed. Without TrueAfter, only year 2
        /// succeeds.
        /// </summary>
        public override BehaviourStatus Run()
        {
            if (!Data.TrueAfter)
            {
                if (GameStatePlayGame.CURRENT_YEAR != Data.Year)
                    return BehaviourStatus.Failure;
                else
                    return BehaviourStatus.Success;
            }
            else
            {
                if (GameStatePlayGame.CURRENT_YEAR < Data.Year)
                    return BehaviourStatus.Failure;
                else
                    return BehaviourStatus.Success;
            }
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public int Year;
            [EditorTooltip("MISSING.")]
            public bool TrueAfter;

            public BehaviourData() : base(BehaviourType.IsYear) { }
        }
    }

    /// <summary>
    /// Condition node that inverts its children. It succeeds only if none of them succeeds.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class Not : Behaviour, IConditional
    {
        public Not(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.Not, data) { }
        /// <summary>
        /// Runs each child inline, in order, and stops at the first Success. A child returning
        /// InProgress or Failure counts the same as failing.
        /// </summary>
        public override BehaviourStatus Run()
        {
            foreach(Behaviour child in Children)
            {
                if (child.Run() == BehaviourStatus.Success)
                    return BehaviourStatus.Failure;
            }

            // With no children, the loop does nothing and the node succeeds.
            return BehaviourStatus.Success;
        }

        /// <summary>
        /// IEditorChildren marks this node as one that takes child nodes in the editor.
        /// </summary>
        public class BehaviourData : BaseBehaviourData, IEditorChildren
        {
            public BehaviourData() : base(BehaviourType.Not) { }
        }
    }

    /// <summary>
    /// Condition node. Succeeds when ScriptedSequenceManager's current talking character and
    /// context match a given sim and line.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class SimJustTalked : Behaviour, IConditional
    {
        public BehaviourData Data;

        public SimJustTalked(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SimJustTalked, data)
        {
            Data = data;
        }
        /// <summary>
        /// The sim ID to check defaults to SimID. A tree variable overrides it when VariableName is
        /// set.
        /// </summary>
        public override BehaviourStatus Run()
        {
            int CheckingSimID = Data.SimID;
            // When a variable name is given but resolves to no sim, the node fails right away
            // rather than falling back to SimID.
            if (!string.IsNullOrEmpty(Data.VariableName))
            {
                ScriptSimBase variable = TreeVariableManager.GetVariable<ScriptSimBase>(Tree, Data.VariableName, Data.SharedVariable, true, false);
                if(variable != null)
                    CheckingSimID = variable.UniqueID;
                else
                    return BehaviourStatus.Failure;
            }
            
            // Both the character ID and the context string must equal this node's values, so
            // talking to the right sim about another line still fails.
            if (ScriptedSequenceManager.characterID != CheckingSimID || ScriptedSequenceManager.context != Data.LineID)
                return BehaviourStatus.Failure;
            else
                return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;
            [EditorTooltip("MISSING.")]
            public bool SharedVariable;
            [EditorTooltip("MISSING.")]
            [NPCAttribute]
            public int SimID;
            [EditorTooltip("MISSING.")]
            [TextAttribute]
            public string LineID;

            public BehaviourData() : base(BehaviourType.SimJustTalked) { }
        }
    }
    #endregion

    #region Are Flow Control
    /// <summary>
    /// Flow-control node that marks where an AI event enters the tree. Run simply succeeds.
    /// TriggeredBy copies the incoming event's payload into a tree variable.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.FlowControl)]
    [EditorTooltip("MISSING.")]
    public class EventListener : BehaviourRunner
    {
        public BehaviourData Data;
        /// <summary>
        /// Set in the constructor by event type. RouteFailed uses the tree's sim, and OnEventBegin
        /// and OnTreeBegin use the tree itself. Any other type leaves it null.
        /// </summary>
        public object EventData;

        public EventListener(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.EventListener, data)
        {
            Data = data;
            // OnEventBegin and OnTreeBegin share one case through fall-through labels.
            switch (Data.EventType)
            {
                case AIEventType.RouteFailed:
                    EventData = Tree.Sim;
                    break;
                case AIEventType.OnEventBegin:
                case AIEventType.OnTreeBegin:
                    EventData = Tree;
                    break;
            }
        }
        /// <summary>
        /// Stores ev.Data, not EventData, under VariableName. With an empty name, nothing is
        /// stored.
        /// </summary>
        public void TriggeredBy(AIEvent ev)
        {
            if (!string.IsNullOrEmpty(Data.VariableName))
                TreeVariableManager.SetVariable<object>(ev.Data, Tree, Data.VariableName, Data.SharedVariable);
        }
        /// <summary>
        /// Overrides BehaviourRunner.Run, so Target is not run from here.
        /// </summary>
        public override BehaviourStatus Run()
        {
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The type of event that will trigger this node.")]
            public AIEventType EventType;
            [EditorTooltip("If not empty, store the event data in this variable.")]
            public string VariableName;
            [EditorTooltip("If storing the data, should it be a shared variable?")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.EventListener) { }
        }
    }

    /// <summary>
    /// Base for nodes that forward Run to another behaviour held in Target.
    /// </summary>
    public abstract class BehaviourRunner : Behaviour
    {
        public Behaviour Target;

        public BehaviourRunner(BehaviourTree tree, BehaviourType type, BaseBehaviourData baseData) : base(tree, type, baseData) { }

        /// <summary>
        /// Target must be assigned before Run is called, otherwise dereferencing it throws
        /// NullReferenceException. The result of Target.Run is passed back unchanged.
        /// </summary>
        public override BehaviourStatus Run()
        {
            return Target.Run();
        }
    }

    /// <summary>
    /// Flow-control node that ends the scripted event this tree belongs to, then succeeds.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.FlowControl)]
    [EditorTooltip("MISSING.")]
    public class EndScriptedEvent : Behaviour
    {
        public BehaviourData Data;

        public EndScriptedEvent(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.EndScriptedEvent, data)
        {
            Data = data;
        }
        public override BehaviourStatus Run()
        {
            // The as-cast gives null when the tree is not a ScriptedEventTree, and that null is
            // what EndEvent receives.
            ScriptedEventManager.EndEvent(Tree as ScriptedEventTree);
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.EndScriptedEvent) { }
        }
    }

    /// <summary>
    /// Named function node. RunFunction finds it in Tree.Functions by Data.Name and starts it.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.FlowControl)]
    [EditorTooltip("A function that can be run from anywhere to avoid duplicated logic.")]
    public class Function : BehaviourRunner
    {
        public BehaviourData Data;

        public Function(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.Function, data)
        {
            Data = data;
        }
        /// <summary>
        /// Overrides BehaviourRunner.Run with a plain Success, so Target is not run here.
        /// </summary>
        public override BehaviourStatus Run()
        {
            return BehaviourStatus.Success;
        }

        /// <summary>
        /// Takes children in the editor. Name is the key that RunFunction matches against.
        /// </summary>
        public class BehaviourData : BaseBehaviourData, IEditorChildren
        {
            [EditorTooltip("The name of the function.")]
            public string Name;

            public BehaviourData() : base(BehaviourType.Function) { }
        }
    }

    /// <summary>
    /// Flow-control node that restarts its children a set number of times. The count comes from
    /// Value or from a tree variable.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.FlowControl)]
    [EditorTooltip("MISSING.")]
    public class LoopXTimes : Behaviour
    {
        public BehaviourData Data;

        /// <summary>
        /// Remaining iterations. It is only set in Load, so Load must run before Run. Otherwise it
        /// stays 0 and Run succeeds at once.
        /// </summary>
        public int LoopCount;

        public LoopXTimes(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.LoopXTimes, data)
        {
            Data = data;
        }
        /// <summary>
        /// Starts from Value, then replaces it with the variable's value when VariableName is set
        /// and the variable exists. A missing variable keeps Value.
        /// </summary>
        public override BehaviourStatus Load()
        {
            LoopCount = Data.Value;
            if (!string.IsNullOrEmpty(Data.VariableName) && TreeVariableManager.HasVariable(Tree, Data.VariableName, Data.SharedVariable))
                LoopCount = TreeVariableManager.GetVariable<int>(Tree, Data.VariableName, Data.SharedVariable, false, false);
            return BehaviourStatus.Success;
        }
        /// <summary>
        /// For Value 3, the count goes 3 to 2 to 1 to 0 over three passes that each start at least
        /// one idle child. The next Run then returns Success.
        /// </summary>
        public override BehaviourStatus Run()
        {
            // Zero, including a configured Value of 0, ends the loop with Success without starting
            // any child.
            if (LoopCount == 0)
                return BehaviourStatus.Success;

            bool looped = false;
            // Only children that are not already running are started, so a child still in progress
            // is not restarted on top of itself.
            foreach (Behaviour child in Children)
            {
                if (!Tree.IsBehaviourRunning(child))
                {
                    child.Start();
                    looped = true;
                }
            }

            // The count drops once per pass that started anything, not once per child started. A
            // pass where every child is still running costs no iteration.
            if(looped)
                LoopCount--;

            // Stays InProgress so the node keeps being run until the count reaches zero.
            return BehaviourStatus.InProgress;
        }

        public class BehaviourData : BaseBehaviourData, IEditorChildren
        {
            [EditorTooltip("If not using a variable, loop this many times.")]
            public int Value;
            [EditorTooltip("MISSING.")]
            public string VariableName;
            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.LoopXTimes) { }
        }
    }

    /// <summary>
    /// Flow-control node that repeats until one of its children succeeds. Each time none does, it
    /// starts the next node itself.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.FlowControl)]
    [EditorTooltip("MISSING.")]
    public class LoopUntil : Behaviour
    {
        public LoopUntil(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.LoopUntil, data) 
        {
            // Set at construction, because Run starts Next itself while the loop is unfinished.
            SuppressRunNext = true;
        }
        /// <summary>
        /// Children are run inline. The first Success ends the loop with Success.
        /// </summary>
        public override BehaviourStatus Run()
        {
            foreach (Behaviour child in Children)
            {
                if (child.Run() == BehaviourStatus.Success)
                    return BehaviourStatus.Success;
            }

            // Next is started only if it is non-null, is not already running, and is not in
            // ActiveBehaviours, so repeated passes do not start it twice.
            if (!Tree.IsBehaviourRunning(Next) && Next != null && !Tree.ActiveBehaviours.Contains(Next))
            {
                Next.Start();
            }

            // Stays active so the children are checked again on later runs.
            return BehaviourStatus.InProgress;
        }

        public class BehaviourData : BaseBehaviourData, IEditorChildren
        {
            public BehaviourData() : base(BehaviourType.LoopUntil) { }
        }
    }

    /// <summary>
    /// Flow-control node that starts every child and succeeds straight away.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.FlowControl)]
    [EditorTooltip("MISSING.")]
    public class Parallel : Behaviour
    {
        public BehaviourData Data;

        public Parallel(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.Parallel, data)
        {
            Data = data;
        }
        /// <summary>
        /// Calls Start on each child instead of Run, so the children go on independently and their
        /// results do not affect this node.
        /// </summary>
        public override BehaviourStatus Run()
        {
            foreach (Behaviour child in Children)
            {
                child.Start();
            }

            // Returns Success at once, even with no children.
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData, IEditorChildren
        {
            public BehaviourData() : base(BehaviourType.Parallel) { }
        }
    }

    /// <summary>
    /// Flow-control node that starts one child chosen at random.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.FlowControl)]
    [EditorTooltip("Chooses a random child.")]
    public class RandomBranch : Behaviour
    {
        public RandomBranch(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RandomBranch, data) { }
        public override BehaviourStatus Run()
        {
            // With no children there is nothing to pick, so the node fails.
            if (Children.Count == 0)
                return BehaviourStatus.Failure;

            // Uses the shared BaseGame.randgenerator. The chosen child is started, not run inline,
            // and this node succeeds without waiting for it.
            Behaviour behaviour = Children.GetRandomItem(BaseGame.randgenerator);
            behaviour.Start();
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData, IEditorChildren
        {
            public BehaviourData() : base(BehaviourType.RandomBranch) { }
        }
    }

    /// <summary>
    /// Flow-control node that starts the Function node in this tree whose Name equals Data.Name.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.FlowControl)]
    [EditorTooltip("Run a specified function.")]
    public class RunFunction : Behaviour
    {
        public BehaviourData Data;

        public RunFunction(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RunFunction, data)
        {
            Data = data;
        }
        /// <summary>
        /// Searches Tree.Functions in order. A missing name gives Failure, and a match is started
        /// and then reported as Success.
        /// </summary>
        public override BehaviourStatus Run()
        {
            Function function = null;
            foreach (Function func in Tree.Functions)
            {
                // Uses exact, case-sensitive string equality. When several functions share a name,
                // the first in Tree.Functions wins.
                if (func.Data.Name == Data.Name)
                {
                    function = func;
                    break;
                }
            }

            // Failure here lets the calling branch react to an unknown function name.
            if (function == null)
                return BehaviourStatus.Failure;

            function.Start();
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The name of the function.")]
            public string Name;

            public BehaviourData() : base(BehaviourType.RunFunction) { }
        }
    }

    /// <summary>
    /// Flow-control node that waits until any child succeeds. Unlike LoopUntil, it never starts
    /// Next itself.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.FlowControl)]
    [EditorTooltip("MISSING.")]
    public class WaitUntil : Behaviour
    {
        public WaitUntil(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.WaitUntil, data) { }
        /// <summary>
        /// Runs each child inline on every pass and stops at the first Success.
        /// </summary>
        public override BehaviourStatus Run()
        {
            foreach (Behaviour child in Children)
            {
                if (child.Run() == BehaviourStatus.Success)
                    return BehaviourStatus.Success;
            }
            // With no children, or none succeeding, the node stays InProgress and is run again
            // later.
            return BehaviourStatus.InProgress;
        }

        public class BehaviourData : BaseBehaviourData, IEditorChildren
        {
            public BehaviourData() : base(BehaviourType.WaitUntil) { }
        }
    }
    #endregion
}
