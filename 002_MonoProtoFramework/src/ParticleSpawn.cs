/*
 * Direction enums for playing something forward or backward and for moving text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;


namespace MonoProtoFramework
{
    public enum PlaybackDirection
    {
        FORWARD, 
        REVERSE
    }

    public enum TextDirection
    {
        DOWN, UP, LEFT, RIGHT, DOWNLEFT, DOWNRIGHT, UPLEFT, UPRIGHT, NONE
    }
}
