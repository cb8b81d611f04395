/*
 * Gives the undo records a common base and defines the grid record, which holds a height by width
 * grid of ints indexed [y, x] plus the layer it belongs to.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public abstract class UndoOperationBase
    {
        protected UndoOperationBase()
        {
        }
    }

    public class UndoOperationGrid : UndoOperationBase
    {
        public int[,] undogrid;

        public int Layer;

        /// <summary>
        /// Restore the tiles whatever the editing mode at undo time.
        /// </summary>
        public bool Force;

        public UndoOperationGrid(int height, int width, bool force = false) : base()
        {
            Force = force;
            undogrid = new int[height, width];
            for (int y = 0; y < undogrid.GetLength(0); y++)
            {
                for (int x = 0; x < undogrid.GetLength(1); x ++)
                {
                    // Every cell starts at -1, and Layer starts at -1, until the caller fills
                    // them.
                    undogrid[y, x] = -1;
                }
            }

            Layer = -1;
        }
    }
}
