/*
 * Turns an authored noticeboard trigger into a live task. A caller first tests the trigger with
 * AreConditionsMet or AreNPCStoryConditionsMet. AreConditionsMet also stores a randomly chosen
 * giver in taskGiverFromConditions, which CreateTask falls back on when no giver ID is passed.
 * CreateTask builds the task class that matches taskType and, for most types, lets each detail
 * write its settings onto the task in list order. It then builds the reward list and looks up text
 * keys when the description starts with '#'. Some details act on the request added by an earlier
 * detail, so the order of the details list matters.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    public class NoticeboardTaskTrigger
    {
        public int Weighting = 1;
        public int UID;
        public string Name;
        public string Description;
        public bool DuplicatesAllowed = false;
        public bool GiveRandomReward = true;
        /// <summary>
        /// When true, AreConditionsMet fails if no candidate giver remains and otherwise picks one
        /// at random. When false, it leaves taskGiverFromConditions as it was.
        /// </summary>
        public bool requiresCharacter = true;
        /// <summary>
        /// How often this details can get made
        /// </summary>
        public TriggerFrequency frequency;
        /// <summary>
        /// The type of task this is
        /// </summary>
        public TriggerTaskType taskType;
        /// <summary>
        /// A list of conditions that this trigger requires
        /// </summary>
        public List<TriggerConditionBase> conditions = new List<TriggerConditionBase>();
        /// <summary>
        /// A list of details about how the task should progress
        /// </summary>
        public List<TriggerDetailBase> details = new List<TriggerDetailBase>();
        /// <summary>
        /// A list of rewards for the task
        /// </summary>
        public List<TriggerRewardBase> rewards = new List<TriggerRewardBase>();

        /// <summary>
        /// if true will need to check for the npc story conditions
        /// </summary>
        public bool IsNPCStory;

        /// <summary>
        /// Only the StandardCreateTask path copies this flag onto the created task.
        /// </summary>
        public bool IsWitchHunterTask;
        public bool AfterPrologue;

        public NoticeboardTaskTrigger()
        {

        }
        /// <summary>
        /// Copies the name, description, flags, frequency and task type. The three lists are shared
        /// by reference with the source trigger, so adding to or removing from one trigger's lists
        /// changes the other's too.
        /// </summary>
        public NoticeboardTaskTrigger(NoticeboardTaskTrigger existing)
        {
            Name = existing.Name;
            Description = existing.Description;
            DuplicatesAllowed = existing.DuplicatesAllowed;
            GiveRandomReward = existing.GiveRandomReward;
            frequency = existing.frequency;
            taskType = existing.taskType;

            conditions = existing.conditions;
            details = existing.details;
            rewards = existing.rewards;
        }

        public bool Favour;
        public bool OnlyFavour;
        /// <summary>
        /// Giver chosen by the last AreConditionsMet call on this instance that had
        /// requiresCharacter set. CreateTask reads it, so run the condition check on the same
        /// instance before creating the task. A later check overwrites the value.
        /// </summary>
        int taskGiverFromConditions;
        /// <summary>
        /// Will create the notice board game object with the properties from this trigger
        /// The adjust will go ahead and pick the random values needed from the details
        /// </summary>
        internal NoticeboardTask CreateTask(int region, int taskGiverID = -1)
        {
            // -1 means the caller passed no giver, so the giver picked during the condition check
            // is used.
            if (taskGiverID == -1)
            {
                taskGiverID = taskGiverFromConditions;
            }
            // A taskType with no case here falls through to the final return null.
            switch (taskType)
            {
                case TriggerTaskType.Cook_Wanted:
                    {
                        NoticeboardCookingTask task = new NoticeboardCookingTask(UID);
                        // The giver is set before CreateRewardList runs because that method reads
                        // TaskGiverID to drop friendship rewards for a giver whose rating is Love.
                        task.TaskGiverID = taskGiverID;
                        for (int i = 0; i < details.Count; i++)
                        {
                            // Details run in list order, so a later detail can overwrite a field
                            // that an earlier one set.
                            details[i].AdjustTask(task);
                        }
                        CreateRewardList(task, (RegionRep)region);
                        SetTaskTextKeys(task);
                        return task;
                    }
                case TriggerTaskType.Lost_Item:
                    {
                        NoticeboardLostItemTask task = new NoticeboardLostItemTask(UID);
                        task.TaskGiverID = taskGiverID;
                        for (int i = 0; i < details.Count; i++)
                        {
                            details[i].AdjustTask(task);
                        }
                        // A LevelID still at -1 after every detail has run counts as unset, and a
                        // random level in the requested region is used instead. A
                        // TriggerDetailLevelRegion in the list prevents this.
                        if (task.LevelID == -1)
                        {
                            task.LevelID = GameStatePlayGame.GetRandomLevelInRegion(region);
                        }
                        CreateRewardList(task, (RegionRep)region);
                        SetTaskTextKeys(task);
                        return task;
                    }
                case TriggerTaskType.Item_Wanted:
                    {
                        NoticeboardItemWantedTask task = new NoticeboardItemWantedTask(UID);
                        task.TaskGiverID = taskGiverID;
                        for (int i = 0; i < details.Count; i++)
                        {
                            details[i].AdjustTask(task);
                        }
                        CreateRewardList(task, (RegionRep)region);
                        SetTaskTextKeys(task);
                        return task;
                    }
                case TriggerTaskType.Big_Request:
                    {
                        NoticeboardRequestTask task = new NoticeboardRequestTask(UID);
                        task.TaskGiverID = taskGiverID;
                        for (int i = 0; i < details.Count; i++)
                        {
                            details[i].AdjustTask(task);
                        }
                        // Returns no task when no detail added a request, for example when a
                        // filter detail found no matching item.
                        if (task.requests.Count == 0)
                        {
                            return null;
                        }
                        // Merges requests for the same item and drops empty ones. For example,
                        // [A×2, B×0, A×3]: at i=0 the later A is folded in to give A×5 and
                        // removed, and j-- re-checks the shifted slot; at i=1, B has Count 0 and
                        // is removed, leaving [A×5].
                        for (int i = 0; i < task.requests.Count; i++)
                        {
                            ItemRequest request = (task.requests[i] as ItemRequest);
                            // Every remaining request records the task's target sim as its
                            // requester.
                            request.Requester = task.TargetSimID;
                            for (int j = i + 1; j < task.requests.Count; j++)
                            {
                                ItemRequest other = (task.requests[j] as ItemRequest);
                                if (other.UID == request.UID)
                                {
                                    request.Count += other.Count;
                                    task.requests.RemoveAt(j);
                                    j--;
                                }
                            }
                            // i-- keeps the loop from skipping the entry that slides into the
                            // removed slot.
                            if (request.Count == 0)
                            {
                                task.requests.RemoveAt(i);
                                i--;
                            }
                        }
                        CreateRewardList(task, (RegionRep)region);
                        foreach(NoticeboardReward reward in task.rewards)
                        {
                            if(reward.rewardType == RewardType.MoneyScaledByUnknownGiftedItems)
                            {
                                // The reward's amount is read as a percentage of each item's
                                // reward price. For example, amount 50 gives a ratio of 0.5.
                                double halfRatio = ((double)reward.amount / 100);
                                reward.OneStarValue = 0;
                                reward.FiveStarValue = 0;
                                foreach(NoticeboardRequest request in task.requests)
                                {
                                    ItemRequest itemRequest = request as ItemRequest;
                                    // Requests whose item UID is 0 or less add nothing to the
                                    // money range.
                                    if(itemRequest != null && itemRequest.UID > 0)
                                    {
                                        PickupableObject obj = LootManager.FullItemLookup[itemRequest.UID];
                                        // Each item's share is truncated to int before it is
                                        // added. For example, a five-star price of 40 with Count 3
                                        // and amount 50 gives 40 × 3 × 0.5 = 60 added to
                                        // FiveStarValue.
                                        reward.OneStarValue += (int)(obj.GetRewardPriceBasedOnRating(1) * itemRequest.Count * halfRatio);
                                        reward.FiveStarValue += (int)(obj.GetRewardPriceBasedOnRating(5) * itemRequest.Count * halfRatio);
                                    }
                                }
                            }
                        }

                        // Only this task type copies the description into task.Key, and its text
                        // keys are looked up only in this branch.
                        if (Description != "")
                        {
                            task.Key = Description;
                            SetTaskTextKeys(task);
                        }
                        return task;
                    }
                case TriggerTaskType.Farm_Watering:
                    {
                        NoticeboardFarmWateringTask task = new NoticeboardFarmWateringTask(UID);
                        task.TaskGiverID = taskGiverID;
                        // Setup uses the giver from the condition check, not the taskGiverID
                        // argument, and runs before the details so that they can adjust what it
                        // set.
                        task.SetupTask(taskGiverFromConditions);
                        for (int i = 0; i < details.Count; i++)
                        {
                            details[i].AdjustTask(task);
                        }
                        CreateRewardList(task, (RegionRep)region);
                        SetTaskTextKeys(task);
                        return task;
                    }
                case TriggerTaskType.TinkererBlacksmith:
                    {
                        // No details are applied for this type; the task is set up from the
                        // condition-check giver and then given rewards and text keys.
                        NoticeboardTinkererBlacksmithTask task = new NoticeboardTinkererBlacksmithTask(UID);
                        task.TaskGiverID = taskGiverID;
                        task.SetupTask(taskGiverFromConditions);
                        CreateRewardList(task, (RegionRep)region);
                        SetTaskTextKeys(task);
                        return task;
                    }
                case TriggerTaskType.PrankFamily:
                    // The generic path builds the task with its parameterless constructor and
                    // passes RegionRep.NONE for the rewards, so the Woemarsh reward rules never
                    // apply here.
                    return StandardCreateTask<NoticeboardPrankFamilyTask>(this, taskGiverID);
                case TriggerTaskType.MakeFriend:
                    return StandardCreateTask<NoticeboardMakeFriendTask>(this, taskGiverID);
                case TriggerTaskType.BuyAllShopItems:
                    return StandardCreateTask<NoticeboardBuyAllShopItemsTask>(this, taskGiverID);
                case TriggerTaskType.GiveSimItemTrait:
                    return StandardCreateTask<NoticeboardGiveSimItemTraitTask>(this, taskGiverID);
                case TriggerTaskType.KillEnemies:
                    return StandardCreateTask<NoticeboardKillEnemiesTask>(this, taskGiverID);
                case TriggerTaskType.GoddessOffering:
                    return StandardCreateTask<NoticeboardGoddessOfferingTask>(this, taskGiverID);
                case TriggerTaskType.Mine:
                    return StandardCreateTask<NoticeboardMineTask>(this, taskGiverID);
                case TriggerTaskType.FarmGrowing:
                    {
                        NoticeboardFarmGrowingTask task = StandardCreateTask<NoticeboardFarmGrowingTask>(this, taskGiverID);
                        // Setup runs after the details and rewards have been applied by the
                        // generic path.
                        task.SetupTask();
                        return task;
                    }
                case TriggerTaskType.BuyShop:
                    return StandardCreateTask<NoticeboardBuyShopTask>(this, taskGiverID);
                case TriggerTaskType.HireSim:
                    return StandardCreateTask<NoticeboardHireSimTask>(this, taskGiverID);
                case TriggerTaskType.WinCompetition:
                    return StandardCreateTask<NoticeboardWinCompetitionTask>(this, taskGiverID);
                case TriggerTaskType.GoToRegions:
                    return StandardCreateTask<NoticeboardGoToRegionsTask>(this, taskGiverID);
                case TriggerTaskType.AutoComplete:
                    return StandardCreateTask<NoticeboardAutoCompleteTask>(this, taskGiverID);
                case TriggerTaskType.AnnualDance:
                    return StandardCreateTask<NoticeboardAnnualDanceTask>(this, taskGiverID);
                case TriggerTaskType.ClearWitchHunterTasks:
                    return StandardCreateTask<NoticeboardClearWitchHunterTask>(this, taskGiverID);
                case TriggerTaskType.EventParticipation:
                    return StandardCreateTask<NoticeboardEventParticipationTask>(this, taskGiverID);
                case TriggerTaskType.FindBook:
                    return StandardCreateTask<NoticeboardFindBookTask>(this, taskGiverID);
                case TriggerTaskType.ScriptedEvent:
                    return StandardCreateTask<NoticeboardScriptedEventTask>(this, taskGiverID);
                case TriggerTaskType.PlayGame:
                    return StandardCreateTask<NoticeboardPlayGameTask>(this, taskGiverID);
                case TriggerTaskType.Rescue:
                    return StandardCreateTask<NoticeboardRescueTask>(this, taskGiverID);
                case TriggerTaskType.Date:
                    return StandardCreateTask<NoticeboardDateTask>(this, taskGiverID);
                case TriggerTaskType.CombatCounters:
                    return StandardCreateTask<NoticeboardCombatCountersTask>(this, taskGiverID);
                case TriggerTaskType.CombatCombos:
                    return StandardCreateTask<NoticeboardCombatComboTask>(this, taskGiverID);
            }
            return null;
        }

        /// <summary>
        /// Works only for descriptions that start with '#'. Each of the four keys is assigned only
        /// if TextManager has it, so a missing key leaves that task field unchanged. Replace strips
        /// every '#', so "#Fish01" yields "Fish01_Name", "Fish01_Desc", "Fish01_ShortDesc" and
        /// "Fish01_Pinned".
        /// </summary>
        void SetTaskTextKeys(NoticeboardTask task)
        {
            if (!string.IsNullOrEmpty(Description) && Description.StartsWith("#"))
            {
                string nameKey = Description.Replace("#", "") + "_Name";
                if (TextManager.ContainsKey(nameKey))
                {
                    task.NameKey = nameKey;
                }

                string descKey = Description.Replace("#", "") + "_Desc";
                if (TextManager.ContainsKey(descKey))
                {
                    task.DescKey = descKey;
                }

                string shortDescKey = Description.Replace("#", "") + "_ShortDesc";
                if (TextManager.ContainsKey(shortDescKey))
                {
                    task.ShortDescKey = shortDescKey;
                }

                string pinKey = Description.Replace("#", "") + "_Pinned";
                if (TextManager.ContainsKey(pinKey))
                {
                    task.PinnedKey = pinKey;
                }
            }
        }

        /// <summary>
        /// Shared creation path for task types that need no special setup. It stamps the trigger
        /// UID, giver and witch hunter flag, runs every detail, then adds rewards and text keys.
        /// </summary>
        T StandardCreateTask<T>(NoticeboardTaskTrigger trigger, int taskGiverID) where T : NoticeboardTask, new()
        {
            T task = new T();
            task.TriggerUID = trigger.UID;
            task.TaskGiverID = taskGiverID;
            task.IsWitchHunterTask = trigger.IsWitchHunterTask;
            foreach (TriggerDetailBase detail in trigger.details)
            {
                detail.AdjustTask(task);
            }
            CreateRewardList(task, RegionRep.NONE);
            SetTaskTextKeys(task);
            return task;
        }

        /// <summary>
        /// Returns the first dungeon type any detail reports, in list order, or null when none
        /// reports one.
        /// </summary>
        public CombatDungeonType? GetDungeonType()
        {
            foreach (TriggerDetailBase det in details)
            {
                if (det.GetDungeonType().HasValue)
                {
                    return det.GetDungeonType().Value;
                }
            }
            return null;
        }



        /// <summary>
        /// Replaces task.rewards with a new list, which is empty when the trigger has no rewards.
        /// With GiveRandomReward set, the task gets exactly one reward; otherwise it gets one
        /// reward per entry, except friendship rewards in an unfriendly Woemarsh.
        /// </summary>
        private void CreateRewardList(NoticeboardTask task, RegionRep region)
        {
            List<NoticeboardReward> rewardList = new List<NoticeboardReward>();
            if (rewards.Count > 0)
            {
                if (GiveRandomReward)
                {
                    // In Woemarsh before it is friendly, the first non-friendship reward in list
                    // order is taken rather than a random one.
                    if (region == RegionRep.WOEMARSH && !GameStatePlayGame.saveData.WoemarshFriendly)
                    {
                        for (int i = 0; i < rewards.Count; i++)
                        {
                            if (!rewards[i].IsFriendshipReward())
                            {
                                rewardList.Add(rewards[i].CreateReward(task));
                                break;
                            }
                        }
                        // If every reward is a friendship reward, a default-constructed scaled
                        // money reward is given instead.
                        if (rewardList.Count == 0)
                        {
                            TriggerRewardScaledMoneyToItems money = new TriggerRewardScaledMoneyToItems();
                            rewardList.Add(money.CreateReward(task));
                        }
                    }
                    else
                    {
                        // The pooled list may still hold entries from an earlier use, so it is
                        // cleared before the rewards are copied in, and it is returned once the
                        // pick is made.
                        List<TriggerRewardBase> rewardPool = GlobalObjectPool<List<TriggerRewardBase>>.Rent();
                        rewardPool.Clear();
                        rewardPool.AddRange(rewards);
                        //Don't give out friendship rewards if the character is a love score
                        if (rewardPool.Count > 1)
                        {
                            // Walks backwards so that RemoveAt does not shift the entries still to
                            // be visited. The giver's sim is looked up for each friendship entry.
                            for (int i = rewardPool.Count - 1; i >= 0; i--)
                            {
                                // At least one reward always stays in the pool. For example,
                                // [Money, Friendship] for a giver at Love becomes [Money], but a
                                // pool holding only [Friendship] is kept as it is.
                                if (rewardPool.Count <= 1)
                                {
                                    break;
                                }
                                var reward = rewardPool[i];
                                if (reward.IsFriendshipReward())
                                {
                                    ScriptSimBase sim = SimManager.GetSimFromPermOrTempLists(task.TaskGiverID);
                                    if (sim != null && sim.Opinion != null && sim.Opinion.CurrentRating == FriendshipRating.Love)
                                    {
                                        rewardPool.RemoveAt(i);
                                    }
                                }
                            }
                        }
                        // Picks uniformly among the remaining rewards, since Next's upper bound is
                        // exclusive.
                        int randChoice = BaseGame.randgenerator.Next(rewardPool.Count);
                        rewardList.Add(rewardPool[randChoice].CreateReward(task));
                        GlobalObjectPool.Return(rewardPool);
                    }
                }
                else
                {
                    for (int i = 0; i < rewards.Count; i++)
                    {
                        if (rewards[i].IsFriendshipReward() && region == RegionRep.WOEMARSH && !GameStatePlayGame.saveData.WoemarshFriendly)
                        {
                            continue;
                        }
                        rewardList.Add(rewards[i].CreateReward(task));
                    }
                }
            }
            task.rewards = rewardList;
        }

        protected static StringBuilder _stringBuilder = new StringBuilder();

        /// <summary>
        /// Checks the story conditions against the NPC's own region, with the NPC already marked as
        /// a used character. The first failing condition returns false; an empty condition list
        /// returns true. The rented list goes back to the pool on both paths.
        /// </summary>
        internal bool AreNPCStoryConditionsMet(ScriptSim_NPC npc)
        {
            List<int> charactersUsed = GlobalObjectPool<List<int>>.Rent();
            charactersUsed.Clear();
            charactersUsed.Add(npc.UniqueID);
            for (int i = 0; i < conditions.Count; i++)
            {
                if (!conditions[i].IsConditionMet(npc.GetAssociatedRegion(), charactersUsed))
                {
                    GlobalObjectPool.Return(charactersUsed);
                    return false;
                }
            }
            GlobalObjectPool.Return(charactersUsed);
            return true;
        }

        /// <summary>
        /// Picks the task giver. Family members (this version has no separate father or grandfather
        /// characters) and the player's children are never offered as givers.
        /// </summary>
        internal bool AreConditionsMet(int region, HashSet<int> charactersUsed, bool failOnConditionNotMet = true)
        {
            // Candidate givers for the region, filtered below and then passed to each condition.
            List<int> grabbedCharacters = SimManager.GrabHavenCharacters(region);
            //Remove certain characters
            for (int i = grabbedCharacters.Count - 1; i >= 0; i--)
            {
                // Walks backwards so that RemoveAt leaves the unvisited indices unchanged. Sims
                // that cannot be found are kept.
                var sim = SimManager.GetSimFromPermOrTempLists(grabbedCharacters[i]);
                if (sim != null)
                {
                    if (sim.IsPlayerFamily())
                    {
                        grabbedCharacters.RemoveAt(i);
                    }
                    else if (sim.IsPlayerChild())
                    {
                        grabbedCharacters.RemoveAt(i);
                    }
                }
            }

            for (int i = 0; i < conditions.Count; i++)
            {
                // Every condition is still evaluated when failOnConditionNotMet is false, but a
                // failing one no longer stops the check.
                if (!conditions[i].IsConditionMet(region, grabbedCharacters) && failOnConditionNotMet)
                {
                    if (BaseGame.IsDebugEnabled)
                        Command.Print("Condition not met " + conditions[i].GetDisplayInfo());
                    return false;
                }
            }

            if (requiresCharacter)
            {
                if (grabbedCharacters.Count == 0)
                    return false;

                // Picks one remaining candidate at random and stores it for CreateTask.
                taskGiverFromConditions = grabbedCharacters[BaseGame.randgenerator.Next(grabbedCharacters.Count)];
            }

            return true;
        }
    }
}
