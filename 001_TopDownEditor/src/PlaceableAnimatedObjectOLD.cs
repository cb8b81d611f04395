/*
 * Animates a placeable editor object by stepping through Frames consecutive expanded sprites
 * starting at SpriteIdx, showing each one for AnimSpeed ticks. Update moves the animation forward.
 * Draw calls Update itself when the editor has a current map and is not previewing player
 * movement, so in that state the animation advances once per draw. The copy constructor copies the
 * settings and restarts at the first frame. ShouldSave reports false.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using MonoProtoFramework;

namespace TopDownEditor
{    
    public class PlaceableAnimatedObjectOLD : ScriptableGameObject
    {
        public int SpriteIdx;
        /// <summary>
        /// Sprite index now shown. It stays 0 until SetNewSprite or the copy constructor sets it,
        /// and Update pulls it up to SpriteIdx if it is lower.
        /// </summary>
        int CurrentSprite;
        public int AnimSpeed = 10;
        public int Frames = 5;

        /// <summary>
        /// Ticks left before the next frame. It starts at 10 whatever AnimSpeed is, and each frame
        /// change reloads it from AnimSpeed.
        /// </summary>
        int CountTillNextFrame = 10;

        public PlaceableAnimatedObjectOLD()
        {
            Drawable = true;
            Updateable = true;
        }
        public PlaceableAnimatedObjectOLD(PlaceableAnimatedObjectOLD existing)
        {
            Copy(existing);
            SpriteIdx = existing.SpriteIdx;
            CurrentSprite = SpriteIdx;
            AnimSpeed = existing.AnimSpeed;
            Frames = existing.Frames;
        }
        /// <summary>
        /// CurrentSprite and the countdown are not compared, so two copies at different points in
        /// their animation still count as equivalent.
        /// </summary>
        public override bool EquivalentTo(object obj)
        {
            PlaceableAnimatedObjectOLD p = obj as PlaceableAnimatedObjectOLD;
            if (p != null && base.EquivalentTo(obj))
            {
                return (SpriteIdx == p.SpriteIdx && AnimSpeed == p.AnimSpeed && Frames == p.Frames);
            }
            return false;
        }

        internal override void UpdateSize(int width, int height)
        {
            base.UpdateSize(width, height);
            if (collisionComp != null)
            {
                // The natural size is twice the source rectangle. A 16x16 sprite is 32x32, so
                // resizing to 64x32 passes scale factors 2.0 and 1.0 to the collision component.
                Point size = new Point(BaseGame.allSprites.expandedSprites[SpriteIdx].sourcerect.Width * 2, BaseGame.allSprites.expandedSprites[SpriteIdx].sourcerect.Height * 2);
                if (size.X != width || size.Y != height)
                {

                    collisionComp.AdjustCollisionBasedOnSize(Location.Location, ((double)width / size.X), ((double)height / size.Y));
                }
            }
        }

        internal override bool ShouldSave()
        {
            return false;
        }

        public override void Draw(BaseGame game)
        {
            // This range check keeps GetExpandedSprite from receiving an index outside the sprite
            // list.
            if (CurrentSprite >= 0 && CurrentSprite < BaseGame.allSprites.expandedSprites.Count)
            {
                if (!GameStateGameModeEditor.PreviewingPlayerMovement && GameStateGameModeEditor.currentMap != null)
                {
                    Update();
                }
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(CurrentSprite), this.Location, Color.White, HorizontalFlip);
            }
        }

        public override void Update()
        {
            CountTillNextFrame--;
            if (CountTillNextFrame <= 0)
            {
                // With SpriteIdx 20, Frames 5 and AnimSpeed 10, sprites 20 to 24 each show for 10
                // ticks, then 24 wraps back to 20. If AnimSpeed is 0 or less, the frame changes on
                // every tick.
                CountTillNextFrame = AnimSpeed;
                CurrentSprite++;
                if (CurrentSprite >= SpriteIdx + Frames)
                {
                    CurrentSprite = SpriteIdx;
                }
                else if (CurrentSprite < SpriteIdx)
                {
                    // This catches a current sprite below the range. For example, with SpriteIdx 5
                    // and CurrentSprite 0, the increment gives 1, which resets to 5.
                    CurrentSprite = SpriteIdx;
                }
            }
        }

        internal override string GetObjectInfo()
        {
            return "AnimatedPlaceable-" + SpriteIdx;
        }

        internal override bool HasSecondThing()
        {
            return false;
        }

        /// <summary>
        /// Restarts the animation at the new first frame. The tick countdown is left as it is.
        /// </summary>
        internal void SetNewSprite(int newIdx)
        {
            SpriteIdx = newIdx;
            CurrentSprite = SpriteIdx;
        }
    }
}
