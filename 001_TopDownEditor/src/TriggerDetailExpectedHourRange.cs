/*
 * Picks a cooking task's expected hour at random from a configured range and copies the hour
 * window. Any other task type throws.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailExpectedHourRange : TriggerDetailBase
    {
        [Counter(1, 23)]
        public int expectedHourMin = 16;

        [Counter(1, 23)]
        public int expectedHourMax = 16;

        [Counter(1, 24)]
        public int hourRange = 1;

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardCookingTask cookingTask = task as NoticeboardCookingTask;
            if (cookingTask != null)
            {
                // Next's upper bound is exclusive, so +1 makes the maximum reachable. For example,
                // 14–16 can give 14, 15 or 16. expectedHourMin must not exceed expectedHourMax.
                cookingTask.ExpectedHour = BaseGame.randgenerator.Next(expectedHourMin, expectedHourMax + 1);
                cookingTask.HourRange = hourRange;
            }
            else
            {
                throw new Exception();
            }
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Expected hour is {0}-{1} for {2} hours", expectedHourMin, expectedHourMax, hourRange);
        }
    }
}
