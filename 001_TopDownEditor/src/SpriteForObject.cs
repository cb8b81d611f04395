/*
 * Pairs a name with a sprite index and resolves that index against the game's sprite collection,
 * either as an expanded sprite or from the plain sprite list.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Linq;

namespace TopDownEditor
{
    public class SpriteForObject
    {
        public string Name;
        public int SpriteIdx;

        public SpriteForObject()
        {

        }

        public SpriteForObject(SpriteForObject existing)
        {
            Name = existing.Name;
            SpriteIdx = existing.SpriteIdx;
        }

        internal Sprite GetSprite(bool ExpandedSprite)
        {
            if (ExpandedSprite)
            {
                return BaseGame.allSprites.GetExpandedSprite(SpriteIdx);
            }
            // An index at or past the end of the plain list gives null instead of throwing; the
            // expanded path has no such check here.
            if (BaseGame.allSprites.sprites.Count <= SpriteIdx)
            {
                return null;
            }
            return BaseGame.allSprites.sprites[SpriteIdx];
        }
    }
}
