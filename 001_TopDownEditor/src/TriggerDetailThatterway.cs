/*
 * Sets the task's Thatterway map override to the chosen level's underlying number; unlike the
 * other details it does no task type check.
 */
namespace TopDownEditor
{
    public class TriggerDetailThatterway : TriggerDetailBase
    {
        public LevelLookup Level;

        internal override string GetDisplayInfo()
        {
            return string.Format("Thatterway points to map {0}", Level);
        }

        internal override void AdjustTask(NoticeboardTask task)
        {
            task.ThatterwayMapIDOverride = (int)Level;
        }
    }
}
