/*
 * Level marker that tells sims where to sleep, use the toilet and so on, by its MarkerType. It is
 * never saved with the level objects. It is drawn only while editor details or debug drawing are
 * on, as a tinted rectangle with the first letter of its type. One sim at a time holds it through
 * Occupy, and Occupied and IsSimOccupying read that holder back. GetTypes and SetType let a picker
 * list the types and choose one by enum index.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptObject_LevelMarker : ScriptableGameObject
    {
        public bool Active = true;
        public MarkerType typeOfMarker;

        /// <summary>
        /// A new marker starts with Drawable and Updateable off and the default MarkerType value,
        /// index 0.
        /// </summary>
        public ScriptObject_LevelMarker()
        {
            Drawable = false;
            Updateable = false;
        }

        /// <summary>
        /// Copies the marker's own fields first, then the base ones through Copy; Occupant is not
        /// copied, so the copy starts free.
        /// </summary>
        public ScriptObject_LevelMarker(ScriptObject_LevelMarker existing)
        {
            typeOfMarker = existing.typeOfMarker;
            Active = existing.Active;
            Copy(existing);
        }

        /// <summary>
        /// The sim using the marker, null when it is free.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ScriptSimBase Occupant;

        public bool Occupied
        {
            get { return Occupant != null; }
        }

        /// <summary>
        /// Takes the marker for the sim, or frees it with null.
        /// </summary>
        internal void Occupy(ScriptSimBase sim)
        {
            Occupant = sim;
        }

        internal bool IsSimOccupying(ScriptSimBase sim)
        {
            // A null sim never matches, even though a free marker's Occupant is also null.
            return sim != null && Occupant == sim;
        }

        /// <summary>
        /// Which way a sim at the marker faces: left when the marker is flipped, else right.
        /// </summary>
        internal Vector2 GetFacingDirection()
        {
            return HorizontalFlip ? new Vector2(-1, 0) : new Vector2(1, 0);
        }

        internal override bool ShouldSave()
        {
            // Markers are left out of saving whatever their type or state.
            return false;
        }

        internal override bool HasSecondThing()
        {
            return false;
        }

        internal override string GetObjectInfo()
        {
            return "Marker-" + typeOfMarker.ToString();
        }

        public override bool EquivalentTo(object obj)
        {
            ScriptObject_LevelMarker other = obj as ScriptObject_LevelMarker;

            // Two markers match only when the base fields, the type and Active all agree; Occupant
            // plays no part.
            return other != null && base.EquivalentTo(obj) &&
                this.typeOfMarker == other.typeOfMarker && Active == other.Active;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Draw(BaseGame game)
        {
            if (GameStateGameModeEditor.ShowGameObjectDetails || GameStatePlayGame.DrawDebug)
            {
                // Inactive markers draw at 0.2 alpha and active ones at 0.8, so both stay visible
                // while debugging.
                game.DrawColoredRectangle(Location, GetDebugColor() * (Active ? 0.8f : 0.2f));
                game.DrawString(typeOfMarker.ToString()[0].ToString(),
                    new Vector2(Location.X + 10, Location.Y + 10), Color.White);
            }
            
        }
        public static Color GetDebugColor()
        {
            return Color.Blue;
        }

        internal void SetType(int index)
        {
            // The index is cast straight to MarkerType with no range check, matching the order
            // GetTypes lists.
            this.typeOfMarker = (MarkerType)index;
        }

        internal static string[] GetTypes()
        {
            // Holds the names of enum values 0 to 8 in order, so a list position is the index
            // SetType takes.
            string[] ret = new string[9];

            for(int i =0; i < ret.Length; i++)
            {
                ret[i] = ((MarkerType)i).ToString();
            }

            return ret;
        }
    }
}
