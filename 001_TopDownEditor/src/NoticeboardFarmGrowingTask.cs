/*
 * Defines a task that completes when enough of the task giver's home farm plots hold a grown crop
 * of one item type. SetupTask must run after TaskGiverID is set: it copies the giver's home and,
 * when Quantity is 0, sets Quantity to the number of plots. Update rescans the saved level objects
 * on every call and sets Completed once the count of matching grown plots reaches Quantity.
 */
using System.Collections.Generic;

namespace TopDownEditor;

public class NoticeboardFarmGrowingTask : NoticeboardTask
{
    public int Quantity;
    public int HomeID;
    public int ItemID = 1;

    public NoticeboardFarmGrowingTask() 
    { 
    }

    public NoticeboardFarmGrowingTask(int triggerUID) : base(triggerUID) 
    { 
    }

    /// <summary>
    /// With Quantity 0 and four plots, Quantity becomes 4, so every plot must grow the item.
    /// </summary>
    internal void SetupTask()
    {
        HomeID = SimManager.PermanentSimLookup[TaskGiverID].AssociatedHome;
        if(Quantity == 0)
        {
            List<InteractableObject> farmableAreas = GetFarmableAreas();
            Quantity = farmableAreas.Count;
        }
    }

    /// <summary>
    /// Reads the giver's AssociatedLevel and AssociatedHome afresh on each call, and returns an
    /// empty list when that level has no remembered objects.
    /// </summary>
    protected List<InteractableObject> GetFarmableAreas()
    {
        List<InteractableObject> farmableAreas = new List<InteractableObject>();
        if (GameStatePlayGame.saveData.RememberedGameObjectsPerLevel.Count == 0 ||
        !GameStatePlayGame.saveData.RememberedGameObjectsPerLevel.ContainsKey(SimManager.PermanentSimLookup[TaskGiverID].AssociatedLevel))
            return farmableAreas;

        for (int i = 0; i < GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[SimManager.PermanentSimLookup[TaskGiverID].AssociatedLevel].Count; i++)
        {
            if (GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[SimManager.PermanentSimLookup[TaskGiverID].AssociatedLevel][i].HomeID == SimManager.PermanentSimLookup[TaskGiverID].AssociatedHome)
            {
                InteractableObject toCheck = GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[SimManager.PermanentSimLookup[TaskGiverID].AssociatedLevel][i] as InteractableObject;
                if (toCheck != null)
                {
                    if (toCheck.type == InteractType.FarmableArea)
                    {
                        farmableAreas.Add(toCheck);
                    }
                }
            }
        }

        return farmableAreas;
    }

    /// <summary>
    /// Implementing class should match the enum type it overrides
    /// </summary>
    internal override TriggerTaskType GetTaskType()
    {
        return TriggerTaskType.FarmGrowing;
    }

    /// <summary>
    /// Called when the task is completed and the noticeboard player gets their reward. Usually used for logging
    /// </summary>
    internal override void LogTaskComplete()
    {

    }

    internal override bool RequiresItemDelivery()
    {
        return false;
    }

    internal override void Update()
    {
        int counter = 0;

        var farmableAreas = GetFarmableAreas();
        foreach (InteractableObject inter in farmableAreas)
        {
            if (inter.growable.IsGrown(0))
            {
                var preset = inter.growable.GetPreset();
                if (preset != null)
                {
                    if (LootManager.TryGetItemLookupFromLookID(preset.ResultLootID, out ItemLookup itemResult))
                    {
                        // A plot counts only when its preset's result loot maps to an ItemLookup
                        // equal to ItemID.
                        if ((int)itemResult == ItemID)
                        {
                            counter++;
                        }
                    }
                }
            }
        }

        // If Quantity is still 0, this holds at once and the task completes on its first Update.
        if(counter >= Quantity)
        {
            Completed = true;
        }
    }

    internal override bool RequiresItem(int itemID)
    {
        return false;
    }
}
