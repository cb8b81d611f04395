/*
 * Holds the static list of task triggers, loaded from and saved to TaskTriggers.xml in the data
 * folder, and picks triggers from it to create noticeboard tasks. GetTriggers filters the list and
 * repeats each trigger by its weighting into a pooled list. GetTask then samples that list at
 * random until a trigger's conditions pass and it produces a task. A second group of methods
 * tracks NPC stories: the friendship dialogues seen per rating, and whether a story may start, may
 * end, or has a relationship check pending. LoadTriggers must run before the trigger queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Schema;
using MonoProtoFramework;
namespace TopDownEditor
{
    public class NoticeboardTaskManager
    {
        public static List<NoticeboardTaskTrigger> taskTriggers;
        /// <summary>
        /// Used for both loading and saving, so both read and write the same XML layout of
        /// List&lt;NoticeboardTaskTrigger&gt;.
        /// </summary>
        static XmlSerializer deserializer = new XmlSerializer(typeof(List<NoticeboardTaskTrigger>));
        public static void LoadTriggers()
        {
            string file = GetFileName();
            // With no file, four default repeatable triggers with UIDs 0 to 3 are built in memory
            // only; nothing is written until SaveTriggers runs.
            if (!File.Exists(file))
            {
                taskTriggers = new List<NoticeboardTaskTrigger>();
                taskTriggers.Add(new NoticeboardTaskTrigger() { Name = "LostItemBasic", taskType = TriggerTaskType.Lost_Item, frequency = TriggerFrequency.Trigger_Can_Repeat, UID = 0 });
                taskTriggers.Add(new NoticeboardTaskTrigger() { Name = "CookWantedBasic", taskType = TriggerTaskType.Cook_Wanted, frequency = TriggerFrequency.Trigger_Can_Repeat, UID = 1 });
                taskTriggers.Add(new NoticeboardTaskTrigger() { Name = "ItemWantedBasic", taskType = TriggerTaskType.Item_Wanted, frequency = TriggerFrequency.Trigger_Can_Repeat, UID = 2 });
                taskTriggers.Add(new NoticeboardTaskTrigger() { Name = "BigRequestBasic", taskType = TriggerTaskType.Big_Request, frequency = TriggerFrequency.Trigger_Can_Repeat, UID = 3 });      
		        return;
          	}
            var settings = new XmlReaderSettings();
			using (XmlReader reader = XmlReader.Create(file, settings))
			{
				taskTriggers = (List<NoticeboardTaskTrigger>)deserializer.Deserialize(reader);
			}
            
        }
		internal static void AddNewTaskTrigger()
		{
			taskTriggers.Add(new NoticeboardTaskTrigger() { Name = "NewTrigger", frequency = TriggerFrequency.Trigger_Can_Repeat, UID = GetNewTriggerUID() });
		}
		/// <summary>
		/// One past the highest UID in use, so it stays unique after deletions.
		/// </summary>
		internal static int GetNewTriggerUID()
		{
			// For example, UIDs 0, 1 and 5 give 6, and an empty list gives 0.
			return taskTriggers.Count == 0 ? 0 : taskTriggers.Max(t => t.UID) + 1;
		}
        public static void SaveTriggers()
        {
            var settings = new XmlWriterSettings();
            settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(GetFileName(), settings))
			{
				deserializer.Serialize(writer, taskTriggers);
			}
			BaseGame.AddBanner("Saved triggers");
        }
        static string GetFileName()
        {
			return Path.Combine(BaseGame.DataPath, "TaskTriggers.xml");
        }

        internal static List<NoticeboardTaskTrigger> GetFavourTriggers(int npcID)
        {
            return GetTriggers(false, false, favour: true, checkConditions: true, npcID: npcID);
        }

        internal static List<NoticeboardTaskTrigger> GetTriggers(bool isNPCStory, bool isWitchHunterTask, bool favour = false, bool checkConditions = false, int npcID = -1)
        {
            // The list comes from a shared pool and may still hold old entries, hence the Clear;
            // GetTask and GetNPCStoryTrigger hand it back with GlobalObjectPool.Return.
            List<NoticeboardTaskTrigger> triggers = GlobalObjectPool<List<NoticeboardTaskTrigger>>.Rent();
            triggers.Clear();
            foreach (var t in taskTriggers)
            {
                // A Weighting of 0 or below removes a trigger from every query.
                if (t.Weighting <= 0)
                {
                    continue;
                }
                // AfterPrologue triggers are skipped only while save data exists and the player
                // has not entered sandbox; with no save data they pass.
                if (t.AfterPrologue &&
                    GameStatePlayGame.saveData != null &&
                    GameStatePlayGame.saveData.PlayerData != null &&
                    !GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
                {
                    continue;
                }
                if (checkConditions)
                {
                    // Conditions are checked against the current region, with a set holding only
                    // npcID as the characters argument.
                    if (!t.AreConditionsMet(GameStatePlayGame.GetCurrentRegion(), new HashSet<int>{ npcID }))
                    {
                        continue;
                    }
                }
                // The NPC-story and witch-hunter flags must match the query exactly.
                if (t.IsNPCStory != isNPCStory)
                {
                    continue;
                }
                if (t.IsWitchHunterTask != isWitchHunterTask)
                {
                    continue;
                }
                // A favour query keeps only triggers with Favour set; a normal query drops
                // OnlyFavour triggers but keeps other Favour ones.
                if (favour == true && t.Favour == false)
                {
                    continue;
                }
                if (t.OnlyFavour == true && favour == false)
                {                    
                    continue;
                }

                // Each trigger is added Weighting times, so random picks by index favour it in
                // proportion; for example, weights 3 and 1 give the first trigger 3 in 4 odds.
                for (int i = 0; i < t.Weighting; i++)
                {
                    triggers.Add(t);
                }
            }
            return triggers;
        }

        public static ScriptSim_NPC GetNPCStoryNPC(NoticeboardTaskTrigger trigger)
        {
            // The first TaskGiver condition names the NPC; returns null when there is none or when
            // that sim is not an NPC.
            foreach (var condition in trigger.conditions)
            {
                if (condition is TriggerConditionTaskGiver tg)
                {
                    return SimManager.GetSimFromPermOrTempLists(tg.NPCID) as ScriptSim_NPC;
                }
            }
            return null;
        }

        public static NoticeboardTaskTrigger GetNPCStoryTrigger(int npcID)
        {
            // Searches only NPC-story triggers that are not witch-hunter tasks, without checking
            // conditions.
            var triggers = GetTriggers(true, false);
            foreach (var t in triggers)
            {
                foreach (var condition in t.conditions)
                {
                    if (condition is TriggerConditionTaskGiver taskGiverCondition &&
                        taskGiverCondition.NPCID == npcID)
                    {
                        // The pooled list goes back to the pool on both the found and the
                        // not-found path.
                        GlobalObjectPool.Return(triggers);
                        return t;
                    }
                }
            }
            GlobalObjectPool.Return(triggers);
            return null;
        }

        public static bool WasNPCStoryDialogueTriggered(ScriptSim_NPC npc, FriendshipRating relationship)
        {
            // A rating with no list yet means no dialogue was recorded for it.
            if (!GameStatePlayGame.saveData.NPCStoryDialogueTriggered.TryGetValue(relationship, out List<int> triggerList))
            {
                return false;
            }
            return triggerList.Contains(npc.UniqueID);
        }
        /// <summary>
        /// The in-game NPC would have triggered a dialogue from TalkComponent that fired an event to call this method
        /// </summary>
        public static void SetNPCStoryDialogueTriggered(ScriptSim_NPC npc, FriendshipRating relationship)
        {
            // Creates the list for a rating on first use and adds each NPC at most once.
            if (!GameStatePlayGame.saveData.NPCStoryDialogueTriggered.TryGetValue(relationship, out List<int> triggerList))
            {
                triggerList = new List<int>();
                GameStatePlayGame.saveData.NPCStoryDialogueTriggered.Add(relationship, triggerList);
            }
            if (triggerList.Contains(npc.UniqueID))
            {
                return;
            }
            triggerList.Add(npc.UniqueID);
        }


        public static bool IsNPCStoryRelationshipConditionMet(NoticeboardTaskTrigger trigger, ScriptSim_NPC npc, ValueComparison comparison, FriendshipRating relationship)
        {
            if (trigger == null)
            {
                return false;
            }
            if (npc == null)
            {
                return false;
            }
            // Returns false once the player holds a task for this trigger or once the story can
            // already start; only then is the NPC's current rating compared with relationship.
            GameTask task = GameStatePlayGame.player.ptm.GetTask(trigger);
            if (task != null)
            {
                return false;
            }
            if(IsNPCStoryStartConditionMet(trigger, npc))
            {
                return false;
            }

            return TriggerConditionBase.ComparisonCheck(comparison, (int)relationship, (int)npc.Opinion.CurrentRating);
        }

        public static bool IsNPCStoryStartConditionMet(NoticeboardTaskTrigger trigger, ScriptSim_NPC npc)
        {
            if (trigger == null)
            {
                return false;
            }
            if (npc == null)
            {
                return false;
            }
            // Starting needs, in order: the story not completed, both the Friendly and the Like
            // dialogue seen, no task yet for the trigger, and the trigger's NPC-story conditions
            // met.
            if (GameStatePlayGame.saveData.NPCStoriesCompleted.Contains(npc.UniqueID))
            {
                return false;
            }
            if (!WasNPCStoryDialogueTriggered(npc, FriendshipRating.Friendly))
            {
                return false;
            }
            if (!WasNPCStoryDialogueTriggered(npc, FriendshipRating.Like))
            {
                return false;
            }
            GameTask task = GameStatePlayGame.player.ptm.GetTask(trigger);
            if (task != null)
            {
                //Player has already taken this quest
                return false;
            }
            if (!trigger.AreNPCStoryConditionsMet(npc))
            {
                return false;
            }

            return true;
        }

        public static bool IsNPCStoryEndConditionMet(NoticeboardTaskTrigger trigger, ScriptSim_NPC npc)
        {
            if (trigger == null)
            {
                return false;
            }
            // Ending needs a held task that is not yet marked story-complete and whose noticeboard
            // task has Completed set.
            GameTask task = GameStatePlayGame.player.ptm.GetTask(trigger);
            if (task == null)
            {
                return false;
            }
            if (task.IsNPCStoryCompleted)
            {
                //We've done this one already
                return false;
            }
            if (task.noticeboardTask == null ||
                !task.noticeboardTask.Completed)
            {
                //It aint over till it's over
                return false;
            }
            return true;
        }



        internal static NoticeboardTask GetTask(int region, HashSet<int> charactersUsed, HashSet<int> triggersUsed)
        {
			List<NoticeboardTaskTrigger> triggers = GetTriggers(false, false);
			// Draws random entries until one gives a task; each failed draw removes only that
			// copy, so other copies of a weighted trigger can still be drawn.
			while (triggers.Count > 0)
            {
                int index = BaseGame.randgenerator.Next(triggers.Count);
				if (triggers[index].AreConditionsMet(region, charactersUsed))
                {
                    // A trigger whose UID is already in triggersUsed is rejected unless
                    // DuplicatesAllowed is set; otherwise the UID is recorded before creation and
                    // stays recorded even if CreateTask returns null.
                    if (triggers[index].DuplicatesAllowed || !triggersUsed.Contains(triggers[index].UID))
					{
                        triggersUsed.Add(triggers[index].UID);
                        NoticeboardTask task = triggers[index].CreateTask(region);
                        if (task != null)
                        {
                            GlobalObjectPool.Return(triggers);
                            return task;
                        }
                        //If task wasn't created try another
                        triggers.RemoveAt(index);
                        continue;
					}
                }
				triggers.RemoveAt(index);
            }
            // Returns null when no trigger yields a task.
            GlobalObjectPool.Return(triggers);
            return null;
        }

        internal static NoticeboardTask GetSpecificTriggerTask(int triggerID, int region, HashSet<int> charactersUsed, HashSet<int> triggersUsed)
        {
            // Finds the trigger by UID without the weighting and filter checks of GetTriggers;
            // returns null if the UID is absent, its conditions fail or it creates no task.
            for (int i = 0; i < taskTriggers.Count; i++)
            {
                if (taskTriggers[i].UID == triggerID)
                {
                    if (taskTriggers[i].AreConditionsMet(region, charactersUsed))
                    {
                        return taskTriggers[i].CreateTask(region);
                    }
                }
            }
            return null;
        }
        #region TextReplace

        /// <summary>
        /// Replaces the {ITEMNAME} and {ITEMTAG} tags in text.
        /// </summary>
        /// <param name="text">The text with tags to replace.</param>
        /// <param name="itemID">Uses 0 to not replace the tags.</param>
        /// <param name="index">If the tags have a number after like {ITEMNAME_1}</param>
        public static string ItemTextReplace(string text, int itemID, int index = -1)
        {
            // An ID of 0 leaves the text as it is, as does an ID missing from the item lookup.
            if (itemID == 0)
            {
                return text;
            }

            if (!LootManager.FullItemLookup.TryGetValue(itemID, out PickupableObject po))
            {
                return text;
            }
            // Only positive IDs get {ITEMTAG} replaced, while any found ID gets {ITEMNAME}
            // replaced.
            if (itemID > 0)
            {
                string itemTag = StringCache.GetItemTag(itemID);
                // Index 2 targets {ITEMTAG_2} and {ITEMNAME_2}; index -1 targets the bare tags.
                text = text.Replace("{ITEMTAG"+(index == -1 ? "" : $"_{index}")+"}", itemTag);
            }
            return text.Replace("{ITEMNAME" + (index == -1 ? "" : $"_{index}") + "}", po.Name);
        }
        #endregion TextReplace
    }
}
