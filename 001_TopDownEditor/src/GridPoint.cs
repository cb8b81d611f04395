/*
 * A plain holder for an X, Y position and a layer number.
 */
namespace TopDownEditor
{
    public class GridPoint
    {
        public int X, Y, Layer;
        public GridPoint(int x, int y, int layer)
        {
            X = x;
            Y = y;
            Layer = layer;
        }
    }
}
