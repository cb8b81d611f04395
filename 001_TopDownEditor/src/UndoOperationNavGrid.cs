/*
 * Holds a copy of a navigation grid layer from before an edit, along with the layer's index.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class UndoOperationNavGrid : UndoOperationBase
    {
        public int[,] undogrid;
        public int Layer;

        /// <summary>
        /// Note the order is height then width, and the grid is indexed [row, column].
        /// </summary>
        public UndoOperationNavGrid(int height, int width)
            : base()
        {
            undogrid = new int[height, width];

            for (int i = 0; i < undogrid.GetLength(0); i++)
            {
                for (int j = 0; j < undogrid.GetLength(1); j++)
                {
                    // Every cell starts at -1, and Layer also starts at -1 until the caller fills
                    // them in.
                    undogrid[i, j] = -1;
                }
            }

            Layer = -1;
        }

        public override string ToString()
        {
            // Until Layer is set this reads "Change to Nav Layer -1".
            return "Change to Nav Layer " + Layer;
        }
    }
}
