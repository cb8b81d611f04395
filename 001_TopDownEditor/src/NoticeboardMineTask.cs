using System.Collections.Generic;

namespace TopDownEditor;

public class NoticeboardMineTask : NoticeboardTask
{
    public List<NoticeboardMineTaskItem> Items = new List<NoticeboardMineTaskItem>();

    /// <summary>
    /// Implementing class should match the enum type it overrides
    /// </summary>
    internal override TriggerTaskType GetTaskType()
    {
        return TriggerTaskType.Mine;
    }

    /// <summary>
    /// Called when the task is completed and the noticeboard player gets their reward. Usually used for logging
    /// </summary>
    internal override void LogTaskComplete()
    { 
    }

    public NoticeboardMineTask() 
    { 
    }

    public NoticeboardMineTask(int triggerUID) : base(triggerUID) 
    { 
    }

    internal override bool RequiresItemDelivery()
    {
        return false;
    }

    /// <summary>
    /// Counts down each matching item entry and, when a follower is set, queues that item's next
    /// dialogue lines on the follower.
    /// </summary>
    internal override void OnItemMined(ItemLookup itemLookup)
    {
        // With a follower required, mining while that villager is not following the player counts
        // for nothing.
        if (SimFollow)
        {
            ScriptSimBase target = SimManager.GetSimFromPermOrTempLists(SimFollowID);
            if (!GameStatePlayGame.player.IsSimFollowing(target))
                return;
        }

        foreach (var item in Items)
        {
            // Remaining stops at zero, so mining past the target does not offset other entries;
            // Update only checks the sum is at most zero.
            if (item.ItemType == itemLookup && item.Remaining > 0)
            {
                item.Remaining--;
            }

            // Dialogue advances for every entry with a key on every mined item, whether or not
            // that item matched.
            if (SimFollow && !string.IsNullOrEmpty(item.DialogueKey))
            {
                // Keys are numbered from 1, for example "Ore_1", then "Ore_2" on the next mined
                // item.
                string key = $"{item.DialogueKey}_{item.NextDialogueIndex}";

                var lines = TextManager.GetLinesByKey(key);
                ScriptSimBase target = SimManager.GetSimFromPermOrTempLists(SimFollowID);
                if(lines != null && lines.Count > 0)
                {
                    foreach (var line in lines)
                    {
                        target.talkComponent.AddDialogue(line);
                        TextManager.AddRecentLookup(key, line);
                    }
                }

                // The index advances even when no lines exist for the key, so a gap in numbering
                // skips later lines.
                item.NextDialogueIndex++;
            }
        }
    }

    internal override void Update()
    {
        // Completion uses the summed count across entries; an empty Items list completes on the
        // first update.
        int remaining = 0;
        foreach (var item in Items)
        {
            remaining += item.Remaining;
        }

        if (remaining <= 0)
        {
            Completed = true;

            // The follower is told to stop following on every update after completion, not once.
            if (SimFollow)
            {
                ScriptSimBase target = SimManager.GetSimFromPermOrTempLists(SimFollowID);
                target.Personality.StopFollowing();
            }
        }
    }

    internal override bool RequiresItem(int itemID)
    {
        return false;
    }
}

public class NoticeboardMineTaskItem
{
    public string DialogueKey = "";

    public ItemLookup ItemType;
    public int Remaining;
    public int NextDialogueIndex = 1;

    public NoticeboardMineTaskItem() { }
}
