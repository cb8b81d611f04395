/*
 * Holds one day's task ids; the constructor keeps the caller's list itself, not a copy.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    class TaskRotaDay
    {
        public List<int> taskIds = new List<int>();

        public TaskRotaDay(List<int> inIds)
        {
            taskIds = inIds;
        }
    }
}
