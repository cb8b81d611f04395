/*
 * Holds the tile ID and tracking ID for one grid cell, starting as the invalid tile; ToString
 * writes them as "tileID|trackingID".
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class GridPosition
    {
        public GridPosition()
        {
            tileID = EditorTileState.INVALID_TILE;
            trackingID = 0;
        }
        /// <summary>
        /// Reads only the tile ID before the first '|'. trackingID is reset to 0 instead of being
        /// parsed, so "5|3" gives tileID 5 and trackingID 0.
        /// </summary>
        public GridPosition(string input)
        {
            string[] contents = input.Split('|');
            tileID = System.Int32.Parse(contents[0]);
            trackingID = 0;
        }
        public GridPosition(GridPosition inGridPos)
        {
            tileID = inGridPos.tileID;
            trackingID = inGridPos.trackingID;
        }
        public int tileID;
        public int trackingID;//used by main game objects to know if they are the "top" object on a tile...

        public override string ToString()
        {
            return string.Format("{0}|{1}", tileID, trackingID);
        }

        internal bool IsDefault()
        {
            return tileID == EditorTileState.INVALID_TILE;
        }

        internal void SetDefault()
        {
            tileID = EditorTileState.INVALID_TILE;
            trackingID = 0;
        }
    }
}
