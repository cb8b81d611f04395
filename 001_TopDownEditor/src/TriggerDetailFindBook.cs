/*
 * Copies the book ID and the read flag onto a find-book task; any other task type throws a bare
 * Exception.
 */
using System;

namespace TopDownEditor
{
    public class TriggerDetailFindBook : TriggerDetailBase
    {
        public int BookID = 0;
        /// <summary>
        /// Passed to the task but left out of GetDisplayInfo, which shows only the book ID.
        /// </summary>
        public bool CanRead = false;

        internal override string GetDisplayInfo()
        {
            return string.Format("Player needs to find book ID {0}", BookID);
        }

        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardFindBookTask)
            {
                NoticeboardFindBookTask newTask = (NoticeboardFindBookTask)task;
                newTask.BookID = BookID;
                newTask.CanRead = CanRead;
            }
            else
            {
                throw new Exception();
            }
        }
    }
}
