/*
 * Four node positions named for directions, Top as 0 through Bottom as 3.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor.Combat
{
    public enum OpponentNodes
    {
        Top,
        Left,
        Right,
        Bottom
    }
}
