/*
 * A task that sends the player through a list of named level regions and completes once every one
 * has been reached. GetMapID, ShouldOnlyLeadToRegion and GetExactThatterwayTarget look only at the
 * head of Regions, so guidance points to the first remaining entry. Each Update removes each
 * active entry whose region the player is standing in, and the following sim too when SimFollow is
 * set, and whose trigger condition is met. Reaching an entry can make the follower speak and
 * pause. The shared _stopFollowerDelay then holds the task still until the dialogue time has run
 * out, after which the follower is released and the task completes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Designed to be used for task that take place in one level.
    /// </summary>
    public class GoToRegionsTaskItem
    {
        /// <summary>
        /// Level that holds the region; Update only checks this entry while the current map matches
        /// this ID.
        /// </summary>
        public int LevelID;
        /// <summary>
        /// Region name, looked up together with LevelID through LevelRegionManager.GetRegion.
        /// </summary>
        public string Name;
        public string TriggerFollowerDialogue;//only if simfollow
        public RegionActiveConditionType RegionActiveConditionType;
        public RegionTriggerConditionType RegionTriggerConditionType;
        /// <summary>
        /// Must be true before the entry is removed. Update sets it for the ride-laxative-sheep and
        /// pig conditions; for other condition types it has to be true already when the region is
        /// reached.
        /// </summary>
        public bool HasMetTriggerCondition;
        public bool SendTaskGiverHere = false;
        /// <summary>
        /// Only active once the previous LevelName in the list has been reached
        /// </summary>
        public bool OnlyActiveWhenNextRegion = false;
        /// <summary>
        /// When true, the whole region will be active regardless of where the player is
        /// </summary>
        public bool IgnorePlayerLocation = false;
        /// <summary>
        /// Item like paint (Also for: fish, ingredients)
        /// </summary>
        public CheckItemType ItemThrownInWaterCheckItemType;
        /// <summary>
        /// Like tea spoon.
        /// </summary>
        public int ItemThrownInWaterID;
        public FilterForItems ItemThrownInWaterItemFilter;
        public int ItemThrownInWaterStarRating;
        public RegionThrowItemInWaterSpecialCondition ItemThrownInWaterSpecialCondition;
    }
    public class NoticeboardGoToRegionsTask : NoticeboardTask
    {
        /// <summary>
        /// Entries are removed from this list as they are reached, and an empty list is the
        /// completion state.
        /// </summary>
        public List<GoToRegionsTaskItem> Regions = new List<GoToRegionsTaskItem>();
        public NoticeboardGoToRegionsTask()
        {
        }
        public NoticeboardGoToRegionsTask(int triggerUID) : base(triggerUID) {}
        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.GoToRegions;
        }
        internal override void LogTaskComplete()
        {
        }
        internal override bool RequiresItemDelivery()
        {
            return false;
        }
        /// <summary>
        /// Map of the next region to reach, or -1 once the list is empty.
        /// </summary>
        internal override int GetMapID()
        {
            if (Regions != null && Regions.Count > 0)
            {
                return Regions[0].LevelID;
            }
            return -1;
        }
        /// <summary>
        /// False only while the player is already on the first remaining region's map; an empty
        /// list gives true.
        /// </summary>
        internal override bool ShouldOnlyLeadToRegion()
        {
            return Regions == null || Regions.Count <= 0 || GameStatePlayGame.GetCurrentMapID() != Regions[0].LevelID;
        }
        /// <summary>
        /// Centre of the first remaining region's bounds, or Vector2.Zero (no exact target) when
        /// the list is empty or the region is not found.
        /// </summary>
        internal override Vector2 GetExactThatterwayTarget()
        {
            if (Regions != null && Regions.Count > 0)
            {
                var toGoTo = Regions[0];
                var region = LevelRegionManager.GetRegion(toGoTo.LevelID, toGoTo.Name);
                if (region == null)
                {
                    return Vector2.Zero;
                }
                return region.Bounds.Center.ToVector2();
            }
            return Vector2.Zero;
        }
        /// <summary>
        /// Determines if the player has reached the regions in the list in order.
        /// It has the option to allow regions in only a specific order via OnlyActiveWhenNextRegion bool.
        /// Supports a sim following along with the player so long as they're listed as SimFollow in the trigger properties.
        /// </summary>
        internal override void Update()
        {
            int curLevelIndex = GameStatePlayGame.GetCurrentMapID();
            var followingSim = SimManager.GetSimFromPermOrTempLists(SimFollowID);
            // With SimFollow set, nothing advances while the follower has stopped following the
            // player.
            if (SimFollow && !GameStatePlayGame.player.IsSimFollowing(followingSim))
            {
                return;
            }
            // Counts the follower's dialogue pause down by elapsed seconds and skips the region
            // checks until it runs out; for example, a 5.5 s delay with 0.1 s ticks takes 55
            // updates.
            if (SimFollow && _stopFollowerDelay > 0)
            {
                _stopFollowerDelay -= GameStatePlayGame.GameTime.ElapsedGameTime.TotalSeconds;
                return;
            }
            if (SimFollow)
            {
                // Releases the pause set below exactly once, after the delay has expired.
                if (_wasFollowerPaused)
                {
                    _wasFollowerPaused = false;
                    followingSim.moveComp.IsMovementPaused = false;
                }
            }
            // Walks backwards so that RemoveAt(i) only shifts entries that were already visited.
            for (int i = Regions.Count - 1; i >= 0; i--)
            {
                var item = Regions[i];
                // The second argument is true only for the head of the list.
                if (LevelRegionManager.RegionTaskItemIsActive(item, i == 0))
                {
                    if (item.LevelID == curLevelIndex)
                    {
                        // The follower must also be on the same level as the region.
                        if (!SimFollow || item.LevelID == followingSim.CurrentLevel)
                        {
                            var region = LevelRegionManager.GetRegion(item.LevelID, item.Name);
                            if (region != null)
                            {
                                // The player is tested against the region's bounding rectangle,
                                // while the follower below is tested against its polygon, which is
                                // stricter for non-rectangular regions.
                                if (item.IgnorePlayerLocation || region.Bounds.Contains(GameStatePlayGame.player.MovementComp.Location.Center))
                                {
                                    if (!SimFollow || region.Polygon.PointInside(followingSim.moveComp.Location.Center))
                                    {
                                        // Only a ridden sheep under laxative effect meets this
                                        // condition; a missing Personality counts as not met.
                                        if (item.RegionTriggerConditionType == RegionTriggerConditionType.RideLaxativeSheep)
                                        {
                                            if (GameStatePlayGame.player.IsRiding())
                                            {
                                                if (GameStatePlayGame.player.RidingThis is ScriptSim_Animal animal &&
                                                    animal.animalType == AnimalType.Sheep)
                                                {
                                                    if (animal.Personality != null)
                                                    {
                                                        if (animal.Personality.UnderLaxativeEffect)
                                                        {
                                                            item.HasMetTriggerCondition = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Met either by riding a pig or by having a pig follow the
                                        // player.
                                        if(item.RegionTriggerConditionType == RegionTriggerConditionType.PigRiderOrFollower)
                                        {
                                            if (GameStatePlayGame.player.IsRiding() && GameStatePlayGame.player.RidingThis is ScriptSim_Animal animal && animal.animalType == AnimalType.Pig)
                                            {
                                                item.HasMetTriggerCondition = true;
                                            }
                                            else if (GameStatePlayGame.player.IsAnimalTypeFollowing(AnimalType.Pig))
                                            {
                                                item.HasMetTriggerCondition = true;
                                            }
                                        }
                                        if (item.HasMetTriggerCondition)
                                        {
                                            Regions.RemoveAt(i);
                                            if (SimFollow && !string.IsNullOrEmpty(item.TriggerFollowerDialogue))
                                            {
                                                var lines = TextManager.GetLinesByKey(item.TriggerFollowerDialogue);
                                                if (lines != null && lines.Count > 0)
                                                {
                                                    followingSim.talkComponent.ClearDialogue();
                                                    foreach (var line in lines)
                                                    {
                                                        // Each line's returned display time is added to the
                                                        // pause; for example, lines returning 2.5 and 3 give
                                                        // 5.5 seconds during which the follower stands
                                                        // still.
                                                        var delay = followingSim.talkComponent.AddDialogue((string)line, 2);
                                                        TextManager.AddRecentLookup(item.TriggerFollowerDialogue, (string)line);
                                                        _stopFollowerDelay += delay;
                                                    }
                                                    // The follower is paused only when the lines add up
                                                    // to some time.
                                                    if (_stopFollowerDelay > 0)
                                                    {
                                                        _wasFollowerPaused = true;
                                                        followingSim.moveComp.IsMovementPaused = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            // Completion waits for any pending follower dialogue, so the follower is released only
            // after its pause has run out.
            if (Regions.Count == 0)
            {
                if (SimFollow && _stopFollowerDelay > 0)
                {
                    return;
                }
                if (SimFollow)
                {
                    // Ends the follow and clears the follower's queued brain orders before the
                    // task is marked done.
                    followingSim.Personality.StopFollowing();
                    followingSim.BrainOrders.ClearAndCleanup();
                }
                Completed = true;
            }
        }
        private double _stopFollowerDelay;
        private bool _wasFollowerPaused = false;
        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
