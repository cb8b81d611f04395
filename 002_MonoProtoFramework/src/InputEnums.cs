using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MonoProtoFramework
{
    public enum KeyBindingType
    {
        /// <summary>
        /// Each member selects a different key check; what each one tests depends on the code that
        /// consumes the binding.
        /// </summary>
        JUST_DOWN,
        DOWN,
        PRESSED
    }

    public enum MouseButton
    {
        LEFT,
        MIDDLE,
        RIGHT,
        /// <summary>
        /// NONE follows the three real buttons, so the button values keep ordinals 0 to 2.
        /// </summary>
        NONE
    }

    public enum LockMouseMode
    {
        NONE, RESIZE, MOVE
    }

    public enum MouseCursorState
    {
        Point, Move, Resize, Busy,
        /// <summary>
        /// Editor cursors: copying a held object, picking an object on the map, and using one.
        /// </summary>
        Clone, FindObject, Use
    }
}
