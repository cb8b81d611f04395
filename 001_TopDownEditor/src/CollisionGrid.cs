namespace TopDownEditor
{
    /// <summary>
    /// The values of a map's collision grid (TopDownMap.layerDepthCollision); -1 is a free cell.
    /// </summary>
    public static class CollisionGrid
    {
        /// <summary>
        /// The built-in cell types, 0 to AutoCollisionList.BASIC_COLLISION_TILE_COUNT; a higher
        /// value is a partial shape from AutoCollisionList. BLACK to WHITE is that built-in range.
        /// The corner types name the blocked half of the tile (their slopes push the mover away
        /// from it: see MovementComponent.GetCollisionNormalForTile).
        /// </summary>
        public enum Types
        {
            ALL_BLOCKED = 0,
            BLACK = ALL_BLOCKED,
            TOP_LEFT_BLOCKED = 1,
            TOP_RIGHT_BLOCKED = 2,
            BOTTOM_LEFT_BLOCKED = 3,
            BOTTOM_RIGHT_BLOCKED = 4,
            /// <summary>Blocks those who walk on the ground; thrown things pass over it.</summary>
            WATER = 5,
            WHITE = WATER
        }
    }
}
