/*
 * A row or arc of five rating stars that appear one after another. The first `rating` stars are
 * unlocked, shrink in over 0.4 seconds and play a numbered chime. The rest are locked and take 0.2
 * seconds. Update adds the next star only when the last one has finished animating.
 * FillRemainingStars and ManualUpdate let callers skip ahead or drive the animations themselves.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class StarRatingWindow
    {
        /// <summary>
        /// Stars in display order, with never more than five added by Update or FillRemainingStars.
        /// </summary>
        List<AnimatedUI> animatedStars = new List<AnimatedUI>();
        List<AnimatedUI> other = new List<AnimatedUI>();

        /// <summary>
        /// The number of leading stars drawn as unlocked. At 0 or less all five are locked, and
        /// above 5 all five are unlocked.
        /// </summary>
        public int rating = 1;
        public bool PlaySound = true;

        private Point offset;
        public bool HalfCircleDisplay;

        /// <summary>
        /// Resets the stars so the sequence starts again on the next Update; the `other` list is
        /// not cleared here.
        /// </summary>
        public void Init(int stars, Point positionoffset, bool sound)
        {
            offset = positionoffset;
            rating = stars;

            animatedStars.Clear();

            PlaySound = sound;
        }

        /// <summary>
        /// Only the newest star is animated here. When it finishes and fewer than five exist, the
        /// next one is added, so the stars appear one at a time.
        /// </summary>
        public void Update()
        {
            if (animatedStars.Count == 0)
            {
                AddStar();
            }
            else if (!animatedStars[animatedStars.Count - 1].Finished)
            {

                animatedStars[animatedStars.Count - 1].Update();

                if (animatedStars[animatedStars.Count - 1].Finished && animatedStars.Count < 5)
                {
                    AddStar();
                }
            }

            for (int i = 0; i < other.Count; i++)
            {
                other[i].Update();
            }
        }
        /// <summary>
        /// Adds the next star at the next slot, as unlocked while the count is below rating and
        /// otherwise as locked.
        /// </summary>
        internal void AddStar(bool clearOther = true)
        {
            if (clearOther)
            {
                other.Clear();
            }

            // In a straight row the x offsets from screen centre are -80, -40, 0, 40 and 80 for
            // stars 0 to 4, so the row is centred and 40 apart.
            Point xycenter = new Point(BaseGame.GameWindowWidth / 2 - 20 * 4 + animatedStars.Count * 40 + offset.X, offset.Y);

            if (HalfCircleDisplay)
            {
                // The arc spans 220, so startAngle is -(220-180)/2-180 = -200. With a step of
                // 220/4 = 55, the stars sit at -200, -145, -90, -35 and 20 on a radius of 56.
                int length =  2 * 110 ;
                int startAngle = -(length - 180) / 2 - 180;

                xycenter.X = (int)VectorMath.GetPositionOnCircle(new Vector2(BaseGame.GameWindowWidth/2 + offset.X, offset.Y + 5), startAngle + animatedStars.Count * (length / 4), 56).X;
                xycenter.Y = (int)VectorMath.GetPositionOnCircle(new Vector2(BaseGame.GameWindowWidth/2  + offset.X, offset.Y +5), startAngle + animatedStars.Count * (length / 4), 56).Y;
            }

            // With rating 3, the first three stars are unlocked and play "1Star", "2Star" and
            // "3Star", and stars four and five are locked and silent.
            if (rating > animatedStars.Count)
            {
                animatedStars.Add(new AnimatedUISprite(4162, 0, 1, 3.5f, 2f, xycenter, 0.4));

                if (PlaySound)
                {
                    // The count includes the star just added, so the first unlocked star plays
                    // "1Star".
                    switch (animatedStars.Count)
                    {
                        case 1:
                            SoundManager.PlaySound("1Star");
                            break;
                        case 2:
                            SoundManager.PlaySound("2Star");
                            break;
                        case 3:
                            SoundManager.PlaySound("3Star");
                            break;
                        case 4:
                            SoundManager.PlaySound("4Star");
                            break;
                        case 5:
                            SoundManager.PlaySound("5Star");
                            break;
                        default:
                            break;
                    }
                }
            }
            else if (animatedStars.Count < 5)
            {
                animatedStars.Add(new AnimatedUISprite(4163, 0, 1, 3, 2f, xycenter, 0.2));
            }
        }

        public void Draw(BaseGame game)
        {
            for (int i = 0; i < animatedStars.Count; i++)
            {
                animatedStars[i].Draw(game);
            }

            for (int i = 0; i < other.Count; i++)
            {
                other[i].Draw(game);
            }
        }

        /// <summary>
        /// Adds every missing star and snaps each one straight to its end size and alpha. Chimes
        /// still play for unlocked stars when PlaySound is set.
        /// </summary>
        internal void FillRemainingStars(bool clearOther = true)
        {
            while (animatedStars.Count < 5)
            {
                AddStar(clearOther);
                animatedStars[animatedStars.Count - 1].Complete();
            }
        }

        /// <summary>
        /// Counts the stars shown so far, locked ones included.
        /// </summary>
        internal int GetCurrentStars()
        {
            return animatedStars.Count;
        }

        /// <summary>
        /// Unlike Update, this advances every unfinished star and never adds new ones.
        /// </summary>
        internal void ManualUpdate()
        {
            for (int i = 0; i < animatedStars.Count; i++)
            {
                if (!animatedStars[i].Finished)
                    animatedStars[i].Update();
            }

            for (int i = 0; i < other.Count; i++)
            {
                other[i].Update();
            }
        }

        internal static Sprite GetUnlockedStarSprite()
        {
            // These indices match the unlocked (4162) and locked (4163) sprites used by AddStar.
            return BaseGame.allSprites.sprites[4162];
        }
        internal static Sprite GetLockedStarSprite()
        {
            return BaseGame.allSprites.sprites[4163];
        }
        internal static Sprite GetMiniUnlockedStarSprite()
        {
            return BaseGame.allSprites.sprites[7101];
        }
        internal static Sprite GetMiniLockedStarSprite()
        {
            return BaseGame.allSprites.sprites[7525];
        }
    }
}
