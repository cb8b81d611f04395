namespace MonoProtoFramework
{
    /// <summary>
    /// Where a tile box takes its art from: a background texture cut into a 3x3 grid of tiles
    /// (corners, edges, middle), and the smallest size a box of this art is drawn at.
    /// </summary>
    public class UI_BoxSourceData
    {
        public int TextureIndex;
        public int MINIMUM_WIDTH;
        public int MINIMUM_HEIGHT;
        /// <summary>
        /// Space kept between the box's edge and what is placed in it.
        /// </summary>
        public int Padding;

        /// <summary>
        /// The expanded sprite index of the art's top-left tile when its texture is also cut into
        /// tiles (the first expanded sprite taken from it), or -1; the tiles run on from it.
        /// </summary>
        public int TopLeft { get { return BaseGame.allSprites.expandedSprites.FindIndex(s => s.OverallImageIndex == TextureIndex); } }

        public UI_BoxSourceData(int textureIndex, int minimumWidth, int minimumHeight, int padding)
        {
            TextureIndex = textureIndex;
            MINIMUM_WIDTH = minimumWidth;
            MINIMUM_HEIGHT = minimumHeight;
            Padding = padding;
        }
    }
}
