/*
 * Holds one editor-placed date location: a level, a rectangle, an oval polygon derived from that
 * rectangle, a hint tag and a UID, all loaded and saved by DatePlaceManager.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    internal class DatePlace
    {
        public int Level;
        public Rectangle Location;

        public Polygon polygon;

        public Polygon Polygon 
        { 
            // Creates the oval on the first read and resets it to Location on every later read, so
            // edits to Location show up without rebuilding the polygon.
            get
            {
                if (polygon == null)
                {
                    polygon = Polygon.CreateForOval(Location);
                }
                else
                {
                    polygon.SetOval(Location);
                }

                return polygon;
            } 
        }

        public string HintTag = "";
        public int UID = -1;
        public int SectionAffect = -1; // if sim needs going to a location, set this to where they're trying to take you
        public int AffectAmount = 0; // how much this better/worse this location affects their opinion

        public DatePlace() 
        {
            // Only this constructor draws a fresh UID. The level constructor leaves UID at -1
            // until the loader reads one or SaveDatePlaces assigns one.
            UID = DatePlaceManager.GetNewUID();
        }

        public DatePlace(int level)
        {
            this.Level = level;
        }

        internal void Draw(BaseGame game, bool selected)
        {
            // Fills green when the map reports the rectangle's centre as navigable and red
            // otherwise; a white outline marks the selected place.
            game.DrawColoredRectangle(Location, (IsNavigable() ? Color.Green : Color.Red) * 0.4f);
            game.DrawRectOutline(selected ? Color.White : Color.Green, Location, 3);
            Polygon.Draw(game);
        }

        internal bool IsNavigable()
        {
            return GameStateGameModeEditor.currentMap.IsNavigable(Location.Center);
        }
    }
}
