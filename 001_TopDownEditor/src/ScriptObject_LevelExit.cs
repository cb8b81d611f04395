using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;

namespace TopDownEditor
{   
    /// <summary>
    /// A level exit is a rectangle at Location plus a separate StartPoint marker that can be moved
    /// on its own as the second thing.
    /// </summary>
    [Serializable]
    public class ScriptObject_LevelExit : ScriptableGameObject
    {
        /// <summary>
        /// Returning false means this object never asks to be saved through ShouldSave.
        /// </summary>
        internal override bool ShouldSave()
        {
            return false;
        }
        
        public string StartLevel{get; set;}
        public string DestinationLevel {get; set;}
        public string DestinationMarker {get; set;}

        public Point StartPoint { get; set; }

        internal override bool HasSecondThing()
        {
            return true;
        }

        internal override string GetObjectInfo()
        {
            return "LevelExit";
        }

        /// <summary>
        /// Shifts only StartPoint by the given offset, leaving Location where it is.
        /// </summary>
        internal override void MoveSecondThing(int x, int y)
        {
            StartPoint = new Point(StartPoint.X + x, StartPoint.Y + y);
        }

        /// <summary>
        /// Moving the whole exit carries StartPoint along, so the marker keeps its offset from the
        /// rectangle.
        /// </summary>
        internal override void AdjustLocation(int x, int y)        
        {
            base.AdjustLocation(x, y);
            StartPoint += new Point(x, y);
        }

        public ScriptObject_LevelExit()
        {
            
        }

        /// <summary>
        /// The Location argument is not used here, and StartLevel is not copied by these lines.
        /// </summary>
        public ScriptObject_LevelExit(ScriptObject_LevelExit existing, Point Location) 
        {            
            DestinationLevel = existing.DestinationLevel;
            DestinationMarker = existing.DestinationMarker;
            StartPoint = existing.StartPoint;
            Copy(existing);
        }

        public override bool EquivalentTo(object obj)
        {
            ScriptObject_LevelExit exitTo = obj as ScriptObject_LevelExit;

            // StartLevel is left out of the comparison, so exits that differ only in StartLevel
            // count as equivalent.
            return exitTo != null && base.EquivalentTo(obj) && 
                DestinationLevel == exitTo.DestinationLevel && DestinationMarker == exitTo.DestinationMarker &&
                StartPoint == exitTo.StartPoint;
        }

        /// <summary>
        /// Uses only the base hash, so objects that are equivalent here can still hash alike as
        /// long as the base hash ignores these fields.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal override void DrawDebug(BaseGame game)
        {
            base.DrawDebug(game);
            game.DrawColoredRectangle(Location, GetDebugColor());
        }

        public override void Draw(BaseGame game)
        {
            if (GameStateGameModeEditor.ShowGameObjectDetails || GameStatePlayGame.DrawDebug)
            {
                game.DrawColoredRectangle(Location, GetDebugColor());
                // Draws StartPoint as a 10 by 10 square centred on it, for example (100,40) gives
                // the rectangle from (95,35) to (105,45), yellow while the second thing is being
                // moved.
                game.DrawColoredRectangle(new Rectangle(StartPoint.X - 5, StartPoint.Y - 5, 10, 10), GameStateGameModeEditor.moveSecondThing ? Color.Yellow : (Color.Black * .5f));
            }
        }
        public static Color GetDebugColor()
        {
            return Color.Purple * .5f;
        }
    }
}
