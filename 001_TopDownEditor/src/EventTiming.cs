/*
 * Gates a linked WorldEvent by day range, time of day and current map. Each Update call activates
 * the event when its window opens, forwards Update to it while the window holds and it has not
 * ended, and returns whether the event ran this call.
 */
namespace TopDownEditor
{
    public class EventTiming
    {
        public int StartDate = 1;
        public int StartTime;
        public int EndTime;
        public int DayDuration;
        public WorldEvent LinkedEvent;

        public bool Activated;
        public bool ActiveForValidTime;

        internal bool Update(bool CanCleanup)
        {
            if (!Activated)
            {
                // ActiveForValidTime is cleared only below, while still activated, when the window
                // closes.
                if (!ActiveForValidTime && IsValidTime())
                {
                    ActiveForValidTime = true;
                    Activated = true;
                }
            }

            if (Activated)
            {
                if (!IsValidTime())
                {
                    ActiveForValidTime = false;
                    LinkedEvent.Cleanup();
                }

                if (IsValidTime() && !LinkedEvent.HasEnded)
                {
                    LinkedEvent.Update();
                    return true;
                }
                else
                {
                    // With CanCleanup false, an ended event stays activated and keeps returning
                    // false.
                    if (CanCleanup)
                    {
                        LinkedEvent.Cleanup();
                        Activated = false;
                    }

                    return false;
                }
            }

            return false;
        }

        private bool IsValidTime()
        {
            // The day range is inclusive: StartDate 1 with DayDuration 2 accepts days 1 to 3, and
            // DayDuration 0 accepts only day 1.
            return GameStatePlayGame.CURRENT_DAY >= StartDate && GameStatePlayGame.CURRENT_DAY <= (StartDate + DayDuration) && GameStatePlayGame.IsTimeBetween(StartTime, EndTime) && GameStatePlayGame.IsCurrentMap(LinkedEvent.LocationID);
        }
    }
}
