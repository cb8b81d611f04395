/*
 * Defines a display-only noticeboard entry whose description, task text and noticeboard text are
 * plain fields set from outside. It reports itself as a Lost_Item task on map 0. Update is empty
 * and no item is required, so nothing in this class sets Completed.
 */
namespace TopDownEditor;

public class NoticeboardFakeTask : NoticeboardTask
{
    public string Description;
    public string Text;
    public string NoticeboardText;
    public WorldEventType worldEventType;

    public NoticeboardFakeTask()
        : base(-1)
    {

    }

    internal override TriggerTaskType GetTaskType()
    {
        return TriggerTaskType.Lost_Item;
    }

    protected override string InternalGetDisplayDescription()
    {
        return Description;
    }

    protected override string InternalGetTaskDisplayText()
    {
        return Text;
    }

    internal override bool RequiresItemDelivery()
    {
        return false;
    }

    protected override string InternalGetPinnedTaskText()
    {
        return GetTaskDisplayText();
    }

    internal override void LogTaskComplete()
    {

    }
    internal override int GetMapID()
    {
        return 0;
    }

    protected override string InternalGetNoticeboardText()
    {
        return NoticeboardText;
    }

    internal override bool RequiresItem(int itemID)
    {
        return false;
    }

    internal override void Update()
    {

    }
}
