using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MonoProtoFramework
{
    public enum StickDirection
    {
        /// <summary>
        /// NONE comes after the four directions, so LEFT is the default value, not NONE.
        /// </summary>
        LEFT, RIGHT, UP, DOWN, NONE,
        /// <summary>
        /// A direction of one stick: the first word names the stick (left or right), the second the
        /// direction it is pushed.
        /// </summary>
        LEFT_LEFT, LEFT_RIGHT, LEFT_UP, LEFT_DOWN, RIGHT_LEFT, RIGHT_RIGHT, RIGHT_UP, RIGHT_DOWN
    }
}
