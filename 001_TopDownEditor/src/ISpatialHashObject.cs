/*
 * Lets an object expose the rectangle that a spatial hash uses to place it.
 */
namespace TopDownEditor
{
    public interface ISpatialHashObject
    {
        Microsoft.Xna.Framework.Rectangle SpatialHashRect { get; }
    }
}
