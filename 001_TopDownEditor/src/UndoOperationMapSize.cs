/*
 * Holds the map's width and height from before a resize.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class UndoOperationMapSize : UndoOperationBase
    {
        public int previouswidth;
        public int previousheight;

        /// <summary>
        /// The stored width and height as a Point, with width as X and height as Y.
        /// </summary>
        public Point Size { get => new Point(previouswidth, previousheight); }
        
        public UndoOperationMapSize(int prior_width, int prior_height)
        {
            this.previouswidth = prior_width;
            this.previousheight = prior_height;
        }
    }
}
