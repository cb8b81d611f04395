/*
 * Holds a placing and a year; placings 1, 2 and 3 become "1st", "2nd" and "3rd", and any other
 * value, 0 included, gives "Nth".
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class Award
    {
        public byte position;
        public int year;

        internal string GetPositionText()
        {
            if (position == 1)
                return "1st";
            if (position == 2)
                return "2nd";
            if (position == 3)
                return "3rd";
            return "Nth";
        }
    }
}
