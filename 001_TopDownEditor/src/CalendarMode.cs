/*
 * Lists three calendar modes, with MAX as their count.
 */
namespace TopDownEditor
{
    public enum CalendarMode
    {
        TASK,
        DATE,
        REMINDERS,
        MAX
    }
}
