/*
 * Tells whether a sprite was generated or made by hand. GENERATED is zero, so it is the default.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;


namespace MonoProtoFramework
{
    public enum SpriteSelectionMode
    {
        GENERATED,
        HAND_CREATED
    }
}
