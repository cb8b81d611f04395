/*
 * A placed prop that shows one sprite from the plain sprite list. It copies itself, compares as
 * equal when the base fields and sprite index match, and scales its collision to a new size
 * relative to twice the sprite's source size.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class PlaceableObject : ScriptableGameObject
    {
        public int SpriteIdx;

        /// <summary>
        /// Leaves Drawable and Updateable at whatever the base sets, unlike the other placeable
        /// types.
        /// </summary>
        public PlaceableObject()
        {
        }

        public PlaceableObject(PlaceableObject existing)
        {
            Copy(existing);
            SpriteIdx = existing.SpriteIdx;
        }

        public override bool EquivalentTo(object obj)
        {
            PlaceableObject targ = obj as PlaceableObject;
            if (targ != null && base.EquivalentTo(obj))
            {
                return SpriteIdx == targ.SpriteIdx;
            }
            return false;
        }

        internal override void UpdateSize(int width, int height)
        {
            base.UpdateSize(width, height);
            if(collisionComp != null)
            {
                // Uses the plain sprite list and twice the source size as the size collision was
                // built for; SpriteIdx must be a valid index.
                Point currentsize = new Point(BaseGame.allSprites.sprites[SpriteIdx].sourcerect.Width * 2, BaseGame.allSprites.sprites[SpriteIdx].sourcerect.Height * 2);
                if(currentsize.X != width || currentsize.Y != height)
                {
                    collisionComp.AdjustCollisionBasedOnSize(Location.Location, (double)width / currentsize.X, (double)height / currentsize.Y);
                }
            }
        }

        internal override bool ShouldSave()
        {
            return false;
        }

        public override void Draw(BaseGame game)
        {
            // An index outside the sprite list draws nothing.
            if(SpriteIdx >= 0 && SpriteIdx < BaseGame.allSprites.sprites.Count)
            {
                game.DrawSprite(BaseGame.allSprites.sprites[SpriteIdx], Location, Color.White, HorizontalFlip);
            }
        }

        /// <summary>
        /// Nothing changes over time for a still prop.
        /// </summary>
        public override void Update()
        {
           
        }

        public override int GetSprite()
        {
            return SpriteIdx;
        }

        internal override string GetObjectInfo()
        {
            return "Placeable-" + SpriteIdx;
        }

        internal override bool HasSecondThing()
        {
            return false;
        }
    }
}
