/*
 * Extends a rotated rectangle with the index of a sprite and the sprite list that index refers to.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    public class RotatedSprite : RotatedRectangle
    {
        public int spriteIdx;

        public SpriteList associatedSpriteList;

        public RotatedSprite(Rectangle position, float initialRotation, int spriteindex, SpriteList assList) : base(position, initialRotation)
        {
            spriteIdx = spriteindex;
            associatedSpriteList = assList;
        }
    }
}
