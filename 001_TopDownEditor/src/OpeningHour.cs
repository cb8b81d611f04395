/*
 * Describes one opening period in whole hours, with the start included and the end excluded, plus
 * two worker slots, and answers whether the game clock or a given hour falls inside it.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    public class OpeningHour
    {

        public int WorkerCounter;
        /// <summary>
        /// At -1 the second slot is unset, so IsWorking(i) for any i of 0 or more depends on
        /// WorkerCounter alone.
        /// </summary>
        public int WorkerAlt = -1;
        public int StartHour;
        public int EndHour;

        public OpeningHour()
        {

        }

        public OpeningHour(int start, int end)
        {
            StartHour = start;
            EndHour = end;
        }

        internal void ChangeStartHour(int change)
        {
            // The start clamps to 0..23 but the end clamps to 0..24, so an end of 24 keeps hour 23
            // open.
            StartHour += change;
            if (StartHour < 0)
                StartHour = 0;
            else if (StartHour > 23)
                StartHour = 23;
        }

        internal void ChangeEndHour(int change)
        {
            EndHour += change;
            if (EndHour < 0)
                EndHour = 0;
            else if (EndHour > 24)
                EndHour = 24;
        }

        internal bool IsOpen()
        {
            return IsOpen(GameStatePlayGame.TimeOfDay);
        }

        internal bool IsOpen(int hour)
        {
            // Example: start 9 and end 17 are open for hours 9 through 16; when the start is not
            // below the end, no hour is open.
            return hour >= StartHour && hour < EndHour;
        }

        internal bool IsClosed()
        {
            return IsClosed(GameStatePlayGame.TimeOfDay);
        }

        internal bool IsClosed(int hour)
        {
            // This is the exact negation of IsOpen(hour), so each hour is either open or closed.
            return hour >= EndHour || hour < StartHour;
        }

        internal bool IsWorking(int i)
        {
            return WorkerCounter == i || WorkerAlt == i;
        }
    }
}
