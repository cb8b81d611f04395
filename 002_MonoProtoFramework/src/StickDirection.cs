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
        LEFT, RIGHT, UP, DOWN, NONE
    }
}
