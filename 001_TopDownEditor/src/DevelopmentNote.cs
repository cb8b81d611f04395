using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class DevelopmentNote
    {
        public DateTime createdDate;
        public string Details;
        public Rectangle Location;

        public DevelopmentNote()
        {
            // The creation time is the local time at construction.
            createdDate = DateTime.Now;
            Details = "";
        }

        internal void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(Location, Color.YellowGreen);
        }

        internal string GetShortString()
        {
            if(Details.Length <= 30)
            {
                return Details;
            }

            // Example: a 45-character note returns its first 30 characters; a note of 30 or fewer
            // characters is returned whole.
            return Details.Substring(0, 30);
        }

        internal void AdjustLocation(int xChange, int yChange)
        {
            Location.X += xChange;
            Location.Y += yChange;
        }
    }

    public class ToDoNote : DevelopmentNote
    {
        public DateTime endDate;

        public int Priority;

        public ToDoNote() : base()
        {

        }
    }


}
