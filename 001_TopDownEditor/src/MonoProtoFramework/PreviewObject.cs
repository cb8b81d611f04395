/*
 * Holds one object preview's bounds, sprite index and validity flag.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    public class PreviewObject
    {
        public Rectangle position = new Rectangle();
        public int SpriteIdx;
        public bool Valid = true;
    }
}
