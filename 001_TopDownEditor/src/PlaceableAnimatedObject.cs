/*
 * A placed prop that animates by stepping through a run of consecutive sprite indexes. Update
 * counts down AnimSpeed calls and then moves CurrentSprite to the next frame, wrapping from
 * SpriteIdx + Frames - 1 back to SpriteIdx. In the map editor Draw calls Update itself, so the
 * animation runs while editing. A water component can draw ripples over the prop, and a height
 * cutoff can crop the drawn sprite from the bottom.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// A prop that loops through Frames consecutive sprites starting at SpriteIdx in
    /// expandedSprites, or in the plain sprites when IsExpanded is off.
    /// </summary>
    public class PlaceableAnimatedObject : ScriptableGameObject
    {
        public int SpriteIdx;
        /// <summary>
        /// Starts at 0 unless set, and is pulled up to SpriteIdx at the first frame change when
        /// below it.
        /// </summary>
        private int CurrentSprite;
        public int AnimSpeed = 10;
        public int Frames = 5;
        /// <summary>
        /// Counts down once per Update; at 0 the frame advances and it resets to AnimSpeed.
        /// </summary>
        private int CountTillNextFrame = 10;
        /// <summary>
        /// How opaque the object is drawn, 1 for fully.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public float Alpha = 1f;
        /// <summary>
        /// The frames come from the expanded sprite list rather than the plain one.
        /// </summary>
        public bool IsExpanded = true;
        /// <summary>
        /// Water ripples drawn over the object, for animated water.
        /// </summary>
        public Component_Water waterComp;
        /// <summary>
        /// Only this many pixels from the top are drawn, -1 for all.
        /// </summary>
        private int heightCutoff = -1;

        public bool IsWater
        {
            get { return waterComp != null; }
        }

        internal void SetHeightCutoff(int height)
        {
            heightCutoff = height;
        }

        public PlaceableAnimatedObject()
        {
            Drawable = true;
            Updateable = true;
        }

        public PlaceableAnimatedObject(PlaceableAnimatedObject existing)
        {
            Copy(existing);
            SpriteIdx = existing.SpriteIdx;
            // A copy starts on its first frame; Alpha and the height cutoff are not copied.
            CurrentSprite = SpriteIdx;
            AnimSpeed = existing.AnimSpeed;
            Frames = existing.Frames;
            IsExpanded = existing.IsExpanded;
            if (existing.waterComp != null)
            {
                // The copy gets its own water component, set up for the new object.
                waterComp = new Component_Water();
                waterComp.Init(this, SpriteIdx);
            }
        }

        public override bool EquivalentTo(object obj)
        {
            PlaceableAnimatedObject targ = obj as PlaceableAnimatedObject;
            if(targ != null && base.EquivalentTo(obj))
            {
                // IsExpanded and water are not compared.
                return SpriteIdx == targ.SpriteIdx && AnimSpeed == targ.AnimSpeed && Frames == targ.Frames;
            }
            return false;
        }

        internal override void UpdateSize(int width, int height)
        {
            base.UpdateSize(width, height);
            if (collisionComp != null)
            {
                // The expected size is twice the expanded sprite's source, read even when
                // IsExpanded is off: a 16 x 16 source is 32 x 32, so resizing to 64 x 32 scales
                // collision by 2 and 1.
                Point currentsize = new Point(BaseGame.allSprites.expandedSprites[SpriteIdx].sourcerect.Width * 2, BaseGame.allSprites.expandedSprites[SpriteIdx].sourcerect.Height * 2);
                if (currentsize.X != width || currentsize.Y != height)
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
            
            // The range check uses whichever sprite list IsExpanded picks.
            if (CurrentSprite >= 0 && CurrentSprite < (IsExpanded ? BaseGame.allSprites.expandedSprites.Count : BaseGame.allSprites.sprites.Count))
            {
                // Only in the editor with a map loaded and no movement preview does Draw advance
                // the animation.
                if (!GameStateGameModeEditor.PreviewingPlayerMovement && GameStateGameModeEditor.currentMap != null)
                {
                    Update();
                }


                Sprite sprite = IsExpanded ? BaseGame.allSprites.GetExpandedSprite(CurrentSprite) : BaseGame.allSprites.sprites[CurrentSprite];
                Rectangle destination = Location;
                // E.g. a cutoff of 20 on a 40 px tall object keeps 8 rows of a 16 px source, using
                // integer division.
                if (heightCutoff >= 0 && heightCutoff < Location.Height)
                {
                    // The same share of the source is cut as of the drawn height
                    Sprite cut = new Sprite(new Rectangle(sprite.sourcerect.X, sprite.sourcerect.Y, sprite.sourcerect.Width, sprite.sourcerect.Height * heightCutoff / Location.Height), sprite.SourceImageIndex) { OverallImageIndex = sprite.OverallImageIndex };
                    sprite = cut;
                    destination.Height = heightCutoff;
                }
                game.DrawSprite(sprite, destination, Color.White * Alpha, HorizontalFlip);
            }
            // Water is drawn even when the frame index is out of range.
            waterComp?.Draw(game);
        }

        public override void Update()
        {
            waterComp?.Update();
            CountTillNextFrame--;
            if(CountTillNextFrame <= 0)
            {
                // With AnimSpeed 10, SpriteIdx 20 and Frames 5, the frame changes every 10th
                // Update and runs 20 to 24, then back to 20.
                CountTillNextFrame = AnimSpeed;
                CurrentSprite++;
                if (CurrentSprite >= SpriteIdx + Frames)
                {
                    CurrentSprite = SpriteIdx;
                }
                else if(CurrentSprite < SpriteIdx)
                {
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

        internal void SetNewSprite(int newIdx)
        {
            // Changing the sprite restarts the animation at the new first frame.
            SpriteIdx = newIdx;
            CurrentSprite = SpriteIdx;
        }
    }
}
