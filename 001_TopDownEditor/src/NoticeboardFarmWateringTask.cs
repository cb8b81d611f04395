/*
 * Sets up and tracks a noticeboard task in which the player waters the farm plots of the task
 * giver's home. SetupTask copies the giver's home, collects the remembered farmable-area objects
 * for that home on the giver's level, and stores how many there are in QuantityToGrow. It then
 * resets each plot and gives it the first seed whose growable preset needs water. Update adds the
 * watering events reported for HomeID to CurrentGrownCount and sets Completed once that total
 * reaches QuantityToGrow. If SetupTask has not run, QuantityToGrow stays 0, so the first Update
 * can complete the task.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class NoticeboardFarmWateringTask : NoticeboardTask
    {
        /// <summary>
        /// Stays -1 until SetupTask copies the giver's AssociatedHome into it. Update and the
        /// completion log entry both use it.
        /// </summary>
        public int HomeID = -1;
        public int CurrentGrownCount;
        /// <summary>
        /// Set by SetupTask to the number of matching plots. It is the target that
        /// CurrentGrownCount must reach.
        /// </summary>
        public int QuantityToGrow;
        /// <summary>
        /// Chooses which event type Update counts, and appends " till fully grown" to the progress
        /// text.
        /// </summary>
        public bool WaterTillGrown;

        public NoticeboardFarmWateringTask() : base() { }
        public NoticeboardFarmWateringTask(int triggerUID) : base(triggerUID) { }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.Farm_Watering;
        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        internal override void LogTaskComplete()
        {
            GameStatePlayGame.log.AddEntry(LogEntryType.FARMWATERING_COMPLETE, TaskGiverID, HomeID);
        }

        internal void SetupTask(int taskGiverFromConditions)
        {
            TaskGiverID = taskGiverFromConditions;
            HomeID = SimManager.PermanentSimLookup[TaskGiverID].AssociatedHome;

            // When the giver's level has no remembered objects, QuantityToGrow keeps its previous
            // value and no plot is replanted.
            if (GameStatePlayGame.saveData.RememberedGameObjectsPerLevel.Count > 0 && GameStatePlayGame.saveData.RememberedGameObjectsPerLevel.ContainsKey(SimManager.PermanentSimLookup[TaskGiverID].AssociatedLevel))
            {
                List<InteractableObject> list = new List<InteractableObject>();

                for (int i = 0; i < GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[SimManager.PermanentSimLookup[TaskGiverID].AssociatedLevel].Count; i++)
                {
                    // Only objects whose HomeID matches the giver's home are considered. The cast
                    // then drops anything that is not an InteractableObject of FarmableArea type.
                    if (GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[SimManager.PermanentSimLookup[TaskGiverID].AssociatedLevel][i].HomeID == SimManager.PermanentSimLookup[TaskGiverID].AssociatedHome)
                    {
                        InteractableObject io = GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[SimManager.PermanentSimLookup[TaskGiverID].AssociatedLevel][i] as InteractableObject;

                        if (io != null && io.type == InteractType.FarmableArea)
                        {
                            list.Add(io);
                        }
                    }
                }

                // For example, three matching plots give QuantityToGrow 3, so three watering
                // events are needed.
                QuantityToGrow = list.Count;

                PickupableObject po = GetSeedRequiringWater();

                for (int i = 0; i < list.Count; i++)
                {
                    // Each plot's growable is reset first, so it starts empty before it receives
                    // the pickup from GetSeedRequiringWater.
                    list[i].growable.Reset();
                    list[i].growable.GiveItem(po, -1);
                }
            }
        }

        /// <summary>
        /// Walks LootManager.EAItems in order and returns a new pickup for the first seed whose
        /// preset has WaterRequiredToGrow above zero. It returns null when no entry matches, so the
        /// order of EAItems decides which seed every plot gets.
        /// </summary>
        private PickupableObject GetSeedRequiringWater()
        {
            for (int i = 0; i < LootManager.EAItems.Count; i++)
            {
                if (LootManager.EAItems[i].typeOfPickup == PickupType.SEED && GrowablePresetManager.presets[LootManager.EAItems[i].GrowablePresetIdx].WaterRequiredToGrow > 0)
                {
                    return LootManager.GetNewPickupableBasedOnID(LootManager.EAItems[i].UniqueID);
                }
            }
            return null;
        }

        internal override int GetMapID()
        {
            // Returns -1 when the task giver is not in PermanentSimLookup.
            if (SimManager.PermanentSimLookup.ContainsKey(TaskGiverID))
                return SimManager.PermanentSimLookup[TaskGiverID].AssociatedLevel;

            return -1;
        }

        protected override string InternalGetDisplayDescription()
        {
            // The text variant is picked at random only once and kept in TextID, so later calls
            // show the same wording.
            if (TextID == -1)
                TextID = BaseGame.randgenerator.Next(TextManager.GetGroupCount("FARM_WATERING_TASK"));

            return string.Format(TextManager.GiveMeSpecificTextFromGroup("FARM_WATERING_TASK", TextID, null, true), SimManager.PermanentSimLookup[TaskGiverID].Name) + "\n\n" + GetProgressText();
        }

        protected override string InternalGetPinnedTaskText()
        {
            return GetTaskDisplayText() + "\n" + GetProgressText();
        }

        private string GetProgressText()
        {
            // For example, 2 of 5 with WaterTillGrown set reads "Watered 2 of 5 farm plots till
            // fully grown".
            return string.Format("Watered {0} of {1} farm plots", CurrentGrownCount, QuantityToGrow) + (WaterTillGrown ? " till fully grown" : "");
        }

        internal override void Update()
        {
            // The event count is added rather than assigned, so the total builds up across Update
            // calls.
            CurrentGrownCount += GameStatePlayGame.player.eventsController.GetEventCount(WaterTillGrown ? EventType.FarmWatering_WaterTillMatured : EventType.FarmWatering, HomeID);

            if (CurrentGrownCount >= QuantityToGrow)
                Completed = true;
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
