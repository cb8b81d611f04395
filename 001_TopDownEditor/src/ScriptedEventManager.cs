/*
 * Loads scripted event definitions as behaviour trees from JSON, decides each frame which events
 * begin, ticks the running ones and writes their EventStep back into the save's progress records.
 * All state is static: LoadData runs once from the static constructor, Load builds trees from that
 * data, LoadedSaveGame binds each tree to the current save, and Update runs every frame. The same
 * class tracks the Blood Moon flag through hour messages and sets the Hookfingers spawn window on
 * year changes. It also answers gift-request queries by reading tree variables that name a waiting
 * NPC and the item that NPC wants.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TopDownEditor.AI;

namespace TopDownEditor
{
    public static class ScriptedEventManager
    {
        /// <summary>
        /// Serves only as the subscriber identity passed to GlobalMessageService for both
        /// subscriptions.
        /// </summary>
        private static object _subscriber = new object();
        /// <summary>
        /// Definitions keyed by their Name, filled by LoadData. Load builds runtime trees from
        /// these entries.
        /// </summary>
        public static Dictionary<string, BehaviourTreeData> ScriptedEventTreeData = new Dictionary<string, BehaviourTreeData>();
        public static List<ScriptedEventTree> ScriptedEventTrees = new List<ScriptedEventTree>();

        /// <summary>
        /// Trees whose event has begun but not ended. EndEvent removes a tree from this list.
        /// </summary>
        public static List<ScriptedEventTree> EventsInProgress = new List<ScriptedEventTree>();
        /// <summary>
        /// Trees ticked by the second loop of Update. BeginEvent and RemoveActive are the only
        /// places in this class that change it.
        /// </summary>
        public static List<ScriptedEventTree> ActiveEvents = new List<ScriptedEventTree>();

        /// <summary>
        /// A type with no entry counts as inactive in IsScriptedEventActive.
        /// </summary>
        public static Dictionary<ScriptedEventType, bool> ScriptedEventsActive = new Dictionary<ScriptedEventType, bool>();
        public static int BloodMoonStartDay = 0;

        /// <summary>
        /// A static constructor runs on the first use of the class, so the event folder is read
        /// before any member is reached.
        /// </summary>
        static ScriptedEventManager()
        {
            LoadData();
            GlobalMessageService.Subscribe<YearChangedMessage>(_subscriber, OnYearChanged);
            GlobalMessageService.Subscribe<HourChangedMessage>(_subscriber, OnHourChanged);
        }

        /// <summary>
        /// Blood Moon lifecycle. On a day where IsEveryXWeeks(3) holds, the first hour message at
        /// 21 or later activates it and records that day. On any later day, the first message at
        /// hour 5 or later ends it. On the start day itself the second check fails, because
        /// BloodMoonStartDay equals CURRENT_DAY.
        /// </summary>
        private static void OnHourChanged(HourChangedMessage message)
        {
            // Check to see if it is 21:00 in the evening.
            if (GameStatePlayGame.IsEveryXWeeks(3) && message.Hour >= 21)
            {
                // The guard keeps later hours (22, 23) from calling the setter again and
                // overwriting BloodMoonStartDay.
                if (!IsScriptedEventActive(ScriptedEventType.BloodMoon))
                {
                    SetScriptedEventActive(ScriptedEventType.BloodMoon, true);
                }
            }

            if (IsScriptedEventActive(ScriptedEventType.BloodMoon) && BloodMoonStartDay != GameStatePlayGame.CURRENT_DAY && message.Hour >= 5)
            {
                SetScriptedEventActive(ScriptedEventType.BloodMoon, false);
            }
        }

        public static void OnYearChanged(YearChangedMessage message)
        {
            SetHookfingersNextSpawn();
        }

        /// <summary>
        /// Picks a three-day spawn window within a season. Next(1, DAYS_IN_SEASON + 1 - 3) returns
        /// 1 to DAYS_IN_SEASON - 3. With 28 days, the start falls in 1..25 and the end in 4..28, so
        /// the window never runs past the season. Without save data it does nothing.
        /// </summary>
        public static void SetHookfingersNextSpawn()
        {
            if (GameStatePlayGame.saveData == null)
            {
                return;
            }

            const int LENGTH_DAYS_TO_SPAWN = 3; // the length in days that the sim will spawn for.

            GameStatePlayGame.saveData.HookfingersSpawnDay = 0;
            GameStatePlayGame.saveData.HookfingersSpawnStart = MonoProtoFramework.BaseGame.randgenerator.Next(1, GameStatePlayGame.DAYS_IN_SEASON + 1 - LENGTH_DAYS_TO_SPAWN); // the first day that the sim will spawn on
            GameStatePlayGame.saveData.HookfingersSpawnEnd = GameStatePlayGame.saveData.HookfingersSpawnStart + LENGTH_DAYS_TO_SPAWN; // the last day that the sim will spawn on
        }

        public static bool IsScriptedEventActive(ScriptedEventType type)
        {
            if (!ScriptedEventsActive.TryGetValue(type, out bool active))
            {
                return false;
            }
            return active;
        }

        /// <summary>
        /// The flag is stored for both values. Only activating Blood Moon records a start day;
        /// deactivating leaves BloodMoonStartDay as it was.
        /// </summary>
        public static void SetScriptedEventActive(ScriptedEventType type, bool active)
        {
            ScriptedEventsActive[type] = active;

            if (active)
            {
                switch (type)
                {
                    case ScriptedEventType.BloodMoon:
                        BloodMoonStartDay = GameStatePlayGame.CURRENT_DAY;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads every file in ScriptedEventsFolder whose extension is .json in any letter case.
        /// TypeNameHandling.Auto lets each file carry type names for derived behaviour data, which
        /// are resolved through BehaviourTreeSerializationBinder.
        /// </summary>
        public static void LoadData()
        {
            ScriptedEventTreeData.Clear();

            var bts = new JsonSerializer
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new BehaviourTreeSerializationBinder()
            };

            DirectoryInfo directory = new DirectoryInfo(BehaviourTreeUtility.ScriptedEventsFolder);
            FileInfo[] files = directory.GetFiles();
            List<FileInfo> sortedFileList = new List<FileInfo>();
            foreach (FileInfo file in files)
            {
                if (file.Extension.ToUpper() == ".JSON")
                {
                    sortedFileList.Add(file);
                }
            }

            foreach (FileInfo file in sortedFileList)
            {
                using (var fileStream = file.OpenRead())
                using (var readStream = new StreamReader(fileStream))
                using (var reader = new JsonTextReader(readStream))
                {
                    var def = bts.Deserialize<BehaviourTreeData>(reader);

                    // Dictionary.Add throws on a duplicate Name, which stops the files after it
                    // from loading.
                    ScriptedEventTreeData.Add(def.Name, def);
                }
            }
        }


        /// <summary>
        /// Rebuilds all runtime event state from the loaded definitions and clears the
        /// scripted-event flags, including Blood Moon. GetEventProgress is called for each built
        /// tree and reads GameStatePlayGame.saveData, so save data must exist before this runs.
        /// </summary>
        public static void Load()
        {
            ScriptedEventTrees.Clear();
            ActiveEvents.Clear();
            EventsInProgress.Clear();
            ScriptedEventsActive.Clear();

            foreach (var data in ScriptedEventTreeData)
            {
                if (data.Value.IsEnabled)
                {
                    var tree = BehaviourTreeBuilder.BuildScriptedEvent(data.Value);
                    foreach (var kvp in data.Value.InitialVariables)
                    {
                        // Of the initial variables, only "EventStep" is copied into the tree,
                        // stored as a string. Every other key is ignored.
                        switch (kvp.Key)
                        {
                            case "EventStep":
                                tree.State.Variables.Add(kvp.Key, kvp.Value.ToString());
                                break;
                        }
                    }
                    ScriptedEventTrees.Add(tree);

                    ScriptedEventProgress progress = tree.GetEventProgress();
                    // A tree whose saved step differs from its default and is not completed counts
                    // as started, so it goes back into EventsInProgress.
                    if (progress.CurrentStep != tree.DefaultEventStep && !progress.IsCompleted)
                    {
                        EventsInProgress.Add(tree);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the execution of an event and robustly handles the management of
        /// whether the event is already running. This prevents double-adding (a fatal bug).
        /// </summary>
        public static void BeginEvent(ScriptedEventTree tree, bool reset = true)
        {
            // Without this check, a tree could appear twice in ActiveEvents and be ticked twice
            // per Update.
            if (ActiveEvents.Contains(tree))
            {
                return;
            }

            // Update passes reset = false after listener processing, so the state that processing
            // built is kept.
            if (reset)
            {
                tree.Reset();
            }

            ActiveEvents.Add(tree);
            // Reapplies the saved step after any reset, so the event resumes where its progress
            // record says rather than at its default.
            tree.UpdateEventStepFromProgress();

            BehaviourTreeManager.TriggerEvent(AIEventType.OnEventBegin, tree);

            if (!EventsInProgress.Contains(tree))
            {
                EventsInProgress.Add(tree);
            }
        }

        /// <summary>
        /// Ends the execution of an event
        /// </summary>
        public static void EndEvent(ScriptedEventTree tree)
        {
            // Marks the progress completed and not running, so the first loop of Update skips this
            // tree from now on.
            RemoveActive(tree);

            var progress = tree.GetEventProgress();
            progress.IsRunning = false;
            progress.IsCompleted = true;

            EventsInProgress.Remove(tree);
        }

        /// <summary>
        /// Removes an event from the tickable state.
        /// This is not save-friendly since it can cause unintended behaviour.
        /// </summary>
        private static void RemoveActive(ScriptedEventTree tree)
        {
            ActiveEvents.Remove(tree);
        }

        /// <summary>
        /// Linear search that returns the first tree with a matching LegacyMappingID, or null.
        /// </summary>
        public static ScriptedEventTree GetScriptedEventTreeByLegacyID(int uid)
        {
            foreach (var tree in ScriptedEventTrees)
            {
                if (tree.BaseData.LegacyMappingID == uid)
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search that returns the first tree with a matching Name, or null.
        /// </summary>
        public static ScriptedEventTree GetScriptedEventTreeByName(string name)
        {
            foreach (var tree in ScriptedEventTrees)
            {
                if (tree.BaseData.Name == name)
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// Transfers event progress from the legacy system to the new system of tracking it.
        /// </summary>
        public static void TransferLegacyEventProgress()
        {
            // Adds a progress record for each legacy sequence that maps to a tree and has no
            // record with that tree's GUID yet. Sequences with no mapped tree are skipped.
            void CopyLegacyEventProgressFromList(List<MiniScriptedSequence> sequences, bool complete)
            {
                foreach (MiniScriptedSequence seq in sequences)
                {
                    ScriptedEventTree mappedTree = GetScriptedEventTreeByLegacyID(seq.UID);

                    if (mappedTree is not null)
                    {
                        if (GameStatePlayGame.saveData.PlayerData.EventProgress.Where(p => p.GUID == mappedTree.BaseData.GUID).Count() <= 0)
                        {
                            var progress = new ScriptedEventProgress(mappedTree)
                            {
                                IsCompleted = complete,
                                CurrentStep = seq.CurrentStep.ToString()
                            };
                            GameStatePlayGame.saveData.PlayerData.EventProgress.Add(progress);
                        }
                    }
                }
            }


            // Completed sequences are copied first. A sequence in both lists therefore keeps
            // IsCompleted = true, because the second pass finds its record and skips it.
            CopyLegacyEventProgressFromList(GameStatePlayGame.saveData.PlayerData.CompletedOrRemovedSequences, true);
            CopyLegacyEventProgressFromList(GameStatePlayGame.saveData.PlayerData.ActiveSequences, false);

            // Setting this flag makes LoadedSaveGame skip the transfer for this save from now on.
            GameStatePlayGame.saveData.PlayerData.IsLegacyEventProgressTransferred = true;
        }

        /// <summary>
        /// Runs the legacy transfer once per save, then rebinds each tree's cached progress to the
        /// newly loaded save data. Missing records are created during the rebind.
        /// </summary>
        public static void LoadedSaveGame()
        {
            if (!GameStatePlayGame.saveData.PlayerData.IsLegacyEventProgressTransferred)
            {
                TransferLegacyEventProgress();
            }

            foreach (var tree in ScriptedEventTrees)
            {
                tree.LoadEventProgress();
            }
        }

        public static void Update()
        {
            // Iterate all of the trees and check to see if they should be activated.
            foreach (ScriptedEventTree tree in ScriptedEventTrees)
            {
                var progress = tree.GetEventProgress();
                if (!progress.IsCompleted && !ActiveEvents.Contains(tree))
                {
                    // Loads the saved step into the tree before any checks run, so conditions
                    // compare against the stored step.
                    tree.UpdateEventStepFromProgress();

                    // Some event types (such as NPC Gift Request) need to go through the normal update.
                    // This allows the done status to be returned without executing the whole tree.
                    if (tree.InactiveScriptedEventProcessEventListeners())
                    {
                        BeginEvent(tree, false);
                        continue;
                    }

                    // For a listener root, a matching queued event triggers the listener and
                    // begins the event with a reset. The queued events are cleared every frame
                    // whether or not one matched, so an event not consumed this frame is dropped.
                    if (tree.Root is EventListener listener)
                    {
                        AIEvent AIEvent;
                        if (tree.State.TryFindEvent(listener.Data.EventType, out AIEvent, listener.EventData))
                        {
                            if (!ActiveEvents.Contains(tree))
                            {
                                listener.TriggeredBy(AIEvent);
                                BeginEvent(tree);
                            }
                        }

                        tree.State.Events.Clear();
                    }
                    else if (tree.Root is IConditional)
                    {
                        // A conditional root is run as a plain condition, and only Success begins
                        // the event.
                        if (tree.Root.Run() == BehaviourStatus.Success)
                        {
                            if (!ActiveEvents.Contains(tree))
                            {
                                BeginEvent(tree);
                            }
                        }
                    }
                }
            }

            // Iterate all of the active trees and tick them.
            for (int i = ActiveEvents.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards because RemoveActive can drop the current entry, and
                // doing so leaves the entries not yet visited at their indices.
                var tree = ActiveEvents[i];
                tree.Update();

                ScriptedEventProgress progress = tree.GetEventProgress();
                // Copies the tree's EventStep variable into the progress record each tick, so the
                // saved step follows the running tree.
                progress.CurrentStep = BehaviourTreeUtility.GetTreeVariable<string>("EventStep", tree);
                progress.IsRunning = true;

                // With no active behaviours and nothing queued to add, this run is over. The tree
                // is reset and removed, but its progress is not marked completed, so the first
                // loop can begin it again later.
                if (tree.ActiveBehaviours.Count == 0 && tree.AddActiveQueue.Count == 0)
                {
                    tree.Reset();
                    if (ActiveEvents.Contains(tree))
                    {
                        RemoveActive(tree);
                    }
                }
            }
        }

        /// <summary>
        /// True as soon as any incomplete tree has this NPC waiting for a gift. The item ID it
        /// finds is not used.
        /// </summary>
        public static bool IsCharacterWaitingForGift(ScriptSim_NPC npc, bool checkPlayerHasItem = true)
        {
            foreach (ScriptedEventTree tree in ScriptedEventTrees)
            {
                ScriptedEventProgress progress = tree.GetEventProgress();

                if (!progress.IsCompleted)
                {
                    if (IsNPCWaitingForGift(tree, npc, checkPlayerHasItem, out int unused))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Passes checkPlayerHasItem = false, so wanted items are listed whether or not the player
        /// holds them. Only trees with a sequence task for their LegacyMappingID contribute. Each
        /// adds one ItemRequest with Count 1, which is also linked to that task in
        /// optionalDictionary.
        /// </summary>
        public static void GetItemsWantedByCharacter(ScriptSim_NPC npc, List<ItemRequest> items, Dictionary<GameTask, List<ItemRequest>> optionalDictionary)
        {
            foreach (ScriptedEventTree tree in ScriptedEventManager.ScriptedEventTrees)
            {
                ScriptedEventProgress progress = tree.GetEventProgress();

                if (!progress.IsCompleted)
                {
                    if (IsNPCWaitingForGift(tree, npc, false, out int wantedItemID))
                    {
                        var task = GameStatePlayGame.player.ptm.GetSequenceTask(tree.BaseData.LegacyMappingID);

                        if (task is not null)
                        {
                            items.Add(new ItemRequest
                            {
                                Count = 1,
                                UID = wantedItemID
                            });
                            npc.AddItemToDictionary(optionalDictionary, task, items.Last());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the item ID from the first matching tree, or -1 when no tree matches.
        /// </summary>
        internal static int GetItemToGiftCharacter(ScriptSim_NPC npc, bool checkPlayerHasItem = true)
        {
            foreach (ScriptedEventTree tree in ScriptedEventTrees)
            {
                ScriptedEventProgress progress = tree.GetEventProgress();

                if (!progress.IsCompleted)
                {
                    if (IsNPCWaitingForGift(tree, npc, checkPlayerHasItem, out int wantedItemID))
                    {
                        return wantedItemID;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// A null itemID matches any tree where the NPC waits, without checking the player's
        /// inventory. A given ID also requires the player to hold the item and the wanted ID to
        /// match. Returns the task's display text, or "" when nothing matches.
        /// </summary>
        internal static string GetSequenceNameForGift(ScriptSim_NPC npc, int? itemID)
        {
            foreach (ScriptedEventTree tree in ScriptedEventTrees)
            {
                ScriptedEventProgress progress = tree.GetEventProgress();

                if (!progress.IsCompleted)
                {
                    if (IsNPCWaitingForGift(tree, npc, itemID != null, out int wantedItemID))
                    {
                        if (itemID == null || wantedItemID == itemID)
                        {
                            var task = GameStatePlayGame.player.ptm.GetSequenceTask(tree.BaseData.LegacyMappingID);

                            if (task is not null)
                            {
                                return task.GetFormattedDisplayText();
                            }
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// The checks run in order: the NPC must exist, the tree must hold SimWaitingForGift_Sim,
        /// its progress must be incomplete, and the stored Sim ID must equal npc.UniqueID. With
        /// checkPlayerHasItem false, the method returns true once these pass, and itemID stays -1
        /// if the tree has no item variable.
        /// </summary>
        public static bool IsNPCWaitingForGift(ScriptedEventTree tree, ScriptSim_NPC npc, bool checkPlayerHasItem, out int itemID)
        {
            itemID = -1;

            if (npc is null)
            {
                return false;
            }

            // Does this tree have variables that indicate waiting for a Sim gift?
            if (!tree.State.Variables.ContainsKey("SimWaitingForGift_Sim"))
            {
                return false;
            }

            // Is the tree complete?
            ScriptedEventProgress progress = tree.GetEventProgress();
            if (progress.IsCompleted)
            {
                return false;
            }

            // Does the SimWaitingForGift_Sim variable match the one we're looking for?
            var simUniqueID = TreeVariableManager.GetVariable<int>(tree, "SimWaitingForGift_Sim", false, false, false);
            if (simUniqueID != npc.UniqueID)
            {
                return false;
            }

            if (checkPlayerHasItem)
            {
                // Does the tree have a remaining SimWaitingForGift_Item variable?
                if (!tree.State.Variables.ContainsKey("SimWaitingForGift_Item"))
                {
                    return false;
                }
            }

            if (tree.State.Variables.ContainsKey("SimWaitingForGift_Item"))
            {
                // Does the the player have the item that the character is waiting for?
                itemID = TreeVariableManager.GetVariable<int>(tree, "SimWaitingForGift_Item", false, false, false);
            }


            // When the player's inventory matters, a missing or -1 item fails the check.
            if (checkPlayerHasItem)
            {
                if (itemID == -1)
                {
                    return false;
                }
            }

            if (checkPlayerHasItem)
            {
                // The item counts if it is held directly or inside a container whose contents
                // match the ID, read as an ItemLookup.
                if (!GameStatePlayGame.player.Inventory.ContainsItemOfID(itemID) && !GameStatePlayGame.player.Inventory.ContainsContainerWithContents((ItemLookup)itemID))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// A behaviour tree for one scripted event. It adds a default EventStep and a progress record
    /// cached from the save data.
    /// </summary>
    [DebuggerDisplay("ScriptedEventTree: {BaseData.Name}")]
    public class ScriptedEventTree : BehaviourTree
    {
        /// <summary>
        /// Stays null until the first GetEventProgress call. LoadEventProgress clears it.
        /// </summary>
        protected ScriptedEventProgress _progress;

        public bool PendingEventStepReset;

        /// <summary>
        /// Kept as "0" unless the constructor finds an EventStep comparison in the tree data.
        /// </summary>
        public string DefaultEventStep = "0";

        /// <summary>
        /// Depth-first search: a node first, then each child in order, then its Next chain. The
        /// first CompareVariableString on "EventStep" wins. For example, if the root's first child
        /// compares EventStep to "1", DefaultEventStep becomes "1".
        /// </summary>
        public ScriptedEventTree(BehaviourTreeData baseData) : base(baseData, null)
        {
            // NOTE: Finds the first EventStep and sets the default EventStep to its value.
            CompareVariableString.BehaviourData FindFirstEventStep(BaseBehaviourData behaviour)
            {
                if (behaviour is not null)
                {
                    if (behaviour is CompareVariableString.BehaviourData data)
                    {
                        if (data.VariableName == "EventStep")
                        {
                            return data;
                        }
                    }

                    foreach (var node in behaviour.Children)
                    {
                        var result = FindFirstEventStep(node);
                        if (result is not null)
                        {
                            return result;
                        }
                    }

                    var nextResult = FindFirstEventStep(behaviour.Next);
                    if (nextResult is not null)
                    {
                        return nextResult;
                    }
                }
                return null;
            }

            var stepNode = FindFirstEventStep(baseData.Root);
            if (stepNode is not null)
            {
                DefaultEventStep = stepNode.Value;
            }
        }

        public void UpdateEventStepFromProgress()
        {
            SetEventStep(GetEventProgress().CurrentStep);
        }

        public void ResetEventStep()
        {
            SetEventStep(DefaultEventStep);
        }

        /// <summary>
        /// Creates or overwrites the "EventStep" variable with the given string.
        /// </summary>
        public void SetEventStep(string value)
        {
            State.Variables["EventStep"] = value;
        }

        /// <summary>
        /// Returns the cached record, or else the save's record with this tree's GUID. If neither
        /// exists, it creates a record and adds it to the save, so later lookups and saves find the
        /// same object. It needs GameStatePlayGame.saveData to be non-null.
        /// </summary>
        public ScriptedEventProgress GetEventProgress()
        {
            if (_progress is not null) return _progress;

            foreach (var progress in GameStatePlayGame.saveData.PlayerData.EventProgress)
            {
                if (progress.GUID == BaseData.GUID)
                {
                    _progress = progress;
                    return progress;
                }
            }

            // Create the progress data and return.
            var newProgress = new ScriptedEventProgress(this);
            GameStatePlayGame.saveData.PlayerData.EventProgress.Add(newProgress);
            _progress = newProgress;
            return newProgress;
        }

        /// <summary>
        /// Clearing the cache makes the lookup bind to the currently loaded save instead of a
        /// record from an earlier save.
        /// </summary>
        internal void LoadEventProgress()
        {
            _progress = null;
            GetEventProgress();
        }
    }
}
