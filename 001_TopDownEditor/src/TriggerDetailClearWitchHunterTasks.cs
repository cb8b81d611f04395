/*
 * Copies the editor-set TaskCount onto a clear-witch-hunter task and describes it as text; any
 * other task type makes AdjustTask throw a bare Exception.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerDetailClearWitchHunterTasks : TriggerDetailBase
    {
        /// <summary>
        /// Copied as is; no range is checked here.
        /// </summary>
        public int TaskCount;

        internal override string GetDisplayInfo()
        {
            return string.Format("Task count {0}", TaskCount);
        }

        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardClearWitchHunterTask)
            {
                NoticeboardClearWitchHunterTask t = task as NoticeboardClearWitchHunterTask;
                t.TaskCount = TaskCount;
            }
            else
            {
                throw new Exception();
            }
        }
    }
}
