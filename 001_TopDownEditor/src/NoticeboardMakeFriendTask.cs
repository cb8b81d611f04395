namespace TopDownEditor;

/// <summary>
/// Noticeboard task that completes once the villager with SimID rates the player at LIKES or
/// better.
/// </summary>
public class NoticeboardMakeFriendTask : NoticeboardTask
{
    public int SimID;

    /// <summary>
    /// Implementing class should match the enum type it overrides
    /// </summary>
    internal override TriggerTaskType GetTaskType()
    {
        return TriggerTaskType.MakeFriend;
    }

    /// <summary>
    /// Called when the task is completed and the noticeboard player gets their reward. Usually used for logging
    /// </summary>
    internal override void LogTaskComplete()
    { 
    }

    public NoticeboardMakeFriendTask() 
    { 
    }

    public NoticeboardMakeFriendTask(int triggerUID) : base(triggerUID) 
    { 
    }

    internal override bool RequiresItemDelivery()
    {
        return false;
    }

    internal override void Update()
    {
        // A SimID missing from the permanent lookup leaves the task incomplete on every update
        // rather than failing.
        if (SimManager.PermanentSimLookup.TryGetValue(SimID, out ScriptSimBase sim))
        {
            if (sim.Opinion.CurrentRating >= FriendshipRating.Like)
            {
                Completed = true;
            }
        }
    }

    internal override bool RequiresItem(int itemID)
    {
        return false;
    }
}
