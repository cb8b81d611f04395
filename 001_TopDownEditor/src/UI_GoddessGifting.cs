/*
 * Keeps a goddess's offering modifier, a signed count of boons (positive) or jinxes (negative),
 * and animates it on screen when it changes. AdjustValue sets a target and turns the gap into
 * tick-based animation state. Update must then be called once per tick to move that state one unit
 * at a time and commit the target when the gap is covered. Draw and GetCurrentAmount read the
 * in-progress animation state to choose the backplate frame, the number of symbols and their frame
 * offsets. GetSFXForValue picks a sound name from the target value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Linq;
using static MonoProtoFramework.GUI.UIPositionManager;

namespace TopDownEditor
{
    class GoddessEffect
    {

        public string Text;
        public GoddessEffectType goddessEffect;




        /// <summary>
        /// Maps the effect kind to a sprite id; any value outside the four listed kinds falls back
        /// to the same sprite as Jinx.
        /// </summary>
        internal int GetSprite()
        {
            switch (goddessEffect)
            {
                case GoddessEffectType.Boon:
                    return 7550;
                case GoddessEffectType.Jinx:
                    return 7552;
                case GoddessEffectType.Curse:
                    return 7551;
                case GoddessEffectType.Blessing:
                    return 7549;
                default:
                    break;
            }

            return 7552;
        }
    }

    class OfferingModifier
    {
        /// <summary>
        /// The committed value; it only changes in UpdateValue, once an animation has finished.
        /// </summary>
        int currentModifier = 0;
        int endModifier = 0;

        /// <summary>
        /// The target is measured from the committed value, not from a pending target, so two calls
        /// before Update finishes keep only the second delta. With timePerStep 10, current 1 and
        /// delta +2, the animation value runs from 10 to 30 over 20 ticks.
        /// </summary>
        internal void AdjustValue( int delta )
        {
            endModifier = currentModifier + delta;
            currentAnimValue = currentModifier * timePerStep;
            endAnimValue = endModifier * timePerStep;
            timeToChange = Math.Abs( endAnimValue - currentAnimValue);
        }

        void UpdateValue()
        {
            currentModifier = endModifier;
        }

        /// <summary>
        /// Ticks elapsed in the running transition; AdjustValue does not reset it, only the end of
        /// a transition in Update does.
        /// </summary>
        int currenttime = 0;
        int timeToChange = 0;
        /// <summary>
        /// Scales one modifier step into animation ticks; Draw overwrites it with 12, so
        /// AdjustValue uses 10 only until the first Draw.
        /// </summary>
        int timePerStep = 10;
        int currentAnimValue = 0;
        int endAnimValue = 0;
        
        /// <summary>
        /// Moves the animation value one unit toward the target per call. When the elapsed ticks
        /// reach timeToChange it clears the timers and commits the target.
        /// </summary>
        internal void Update()
        {
            if (timeToChange == 0) return;

            if (currentAnimValue > endAnimValue)
                currentAnimValue--;
            else if (currentAnimValue < endAnimValue)
                currentAnimValue++;


            currenttime++;
            if (timeToChange <= currenttime)
            {
                this.timeToChange = 0;
                this.currenttime = 0;
                UpdateValue();
            }
        }

        internal void Draw(BaseGame game, Point circlepos, int animprogress, int goddess, ref int mouseover)
        {
            timePerStep = 12;
            // Position within the current step, from 0 to timePerStep-1; it drives every frame
            // offset below.
            var animatedStep = currenttime % timePerStep;


            int amountToDraw = GetCurrentAmount();
            int modifier = UI_GoddessGiftingSecondEdition.GetSymbolCorrection( goddess );

            // draw back plate
            int backplateSprite = 7643;
            // Beyond three in either direction a larger backplate is used. Its variant is offset
            // in multiples of 6: (int)(step/12*3)*6 gives 0, 6 or 12, so step 8 gives 12. The
            // check on currentAnimValue versus endAnimValue and its sign detects movement toward
            // zero, which plays the frames in reverse as 18 minus that. At rest the offset is 18,
            // the settled frame.
            if (amountToDraw < -3)
            {
                backplateSprite = 7673;

                if (timeToChange != 0 && amountToDraw > -5 && currenttime < timePerStep*4)
                {
                    if ((currentAnimValue > endAnimValue && currentAnimValue > 0) ||
                        (currentAnimValue < endAnimValue && currentAnimValue < 0))
                    {

                        modifier += 18 - (int) ((animatedStep * (1f / timePerStep)) * 3)*6;
                    }
                    else
                    {
                        modifier += (int) ((animatedStep * (1f / timePerStep)) * 3 ) * 6;
                    }
                }             
                else
                {
                    modifier += 18;
                }
            }
            else if (amountToDraw > 3)
            {
                backplateSprite = 7649;

                if (timeToChange != 0 && currenttime < timePerStep*4)
                {
                    if ((currentAnimValue > endAnimValue && currentAnimValue > 0) ||
                        (currentAnimValue < endAnimValue && currentAnimValue < 0))
                    {

                        modifier += 18 - (int) ((animatedStep * (1f / timePerStep)) * 3)*6;
                    }
                    else
                    {
                        modifier += (int) ((animatedStep * (1f / timePerStep)) * 3 ) * 6;
                    }
                }             
                else
                {
                    modifier += 18;
                }
            }




            // check mouse overs

            if (UI_Helpers.DrawSpriteIsMouseOver( game, backplateSprite + modifier, circlepos))
                mouseover = goddess;

            // draw boons/jinxes
            for (int i = 0; i < Math.Min(3, Math.Abs(amountToDraw)); i++)
            {
                var drawcolor = Color.White;

                // 6 is the settled frame. Only the outermost symbol animates while the value is
                // under three steps: frames 0..5 when moving away from zero and 7..12 when moving
                // toward it. With timePerStep 12 and step 6 these are 3 and 10.
                int steppedOut = 6;
                if (timeToChange != 0 && animatedStep > 0)
                {
                    if (i == Math.Min(3, Math.Abs(amountToDraw)) - 1)
                    {
                        if (Math.Abs(currentAnimValue) < (timePerStep * 3))
                        {
                            if ((currentAnimValue > endAnimValue && currentAnimValue > 0) ||
                                (currentAnimValue < endAnimValue && currentAnimValue < 0))
                            {
                                steppedOut = 7 + (int) ((animatedStep * (1f / timePerStep)) * 6);
                            }
                            else
                            {
                                steppedOut = (int) ((animatedStep * (1f / timePerStep)) * 6);
                            }
                        }
                    }
                }

                int sprite = GetSprite(amountToDraw > 0, i) + steppedOut;
                // The sign picks both the sprite set and the layout points: jinx positions for
                // negatives, boon positions otherwise.
                UI_Helpers.DrawExpandedSprite(game, sprite, amountToDraw < 0 ? GetJinxPosition(circlepos, i) : GetPosition(circlepos, i), drawcolor);
            }

            if (GameStatePlayGame.DrawDebug)
                game.DrawStyledString(this.currentModifier + " -> " + this.endModifier + ": AMOUNT DISPLAYED" + amountToDraw + " | ANIMVAL"+currentAnimValue + " | STEPS" +animatedStep, circlepos.ToVector2() + new Vector2(0,20) , TextStyleEnum.UILabelMedDarkBrown, TextAlignment.Middle, null, 0, 1);
        }

        /// <summary>
        /// Returns the committed value only, not the value being animated.
        /// </summary>
        public int CurrentValue { get { return currentModifier; } }


        /// <summary>
        /// While a transition is running, the shown amount is the animation value divided by
        /// timePerStep, which truncates toward zero. It is pushed one further from zero when the
        /// elapsed-tick count is mid-step, and it is never shown as zero while the animation value
        /// is non-zero. Example with timePerStep 12, going from 1 to 3: after 5 ticks the value is
        /// 17, 17/12 gives 1, step 5 is non-zero, so 2 is shown.
        /// </summary>
        public int GetCurrentAmount()
        {
            var animatedStep = currenttime % timePerStep;

            int amountToDraw = currentModifier;

            // we're transitioning and once we have started going
            if (timeToChange != 0 && currenttime > 0) // > 0 because the current timer is at 0 when we just start transitioning
            {
                amountToDraw = currentAnimValue / timePerStep;
                if (currentAnimValue > 0 && animatedStep != 0)
                    amountToDraw += 1;
                else if (currentAnimValue < 0 && animatedStep != 0)
                    amountToDraw -= 1;

                if (amountToDraw == 0 && currentAnimValue > 0)
                    amountToDraw = 1;
                else if (amountToDraw == 0 && currentAnimValue < 0)
                    amountToDraw = -1;
            }
            return amountToDraw;
        }

        /// <summary>
        /// Base sprite for each of the three symbol slots, with separate sets for positive and
        /// negative. The frame offset from Draw is added to the result.
        /// </summary>
        private int GetSprite( bool positive, int pointidx)
        {
            switch (pointidx)
            {
                case 0:
                    return positive? 23201: 23243;                    
                case 1:
                    return positive? 23187: 23229;
                case 2:
                    return positive ? 23215 : 23257 ;
                default:
                    break;
            }

            return 23187;
        }

        /// <summary>
        /// Layout positions are offset from the circle centre, minus 300 on both axes. An index
        /// outside 0..2 returns the centre unchanged.
        /// </summary>
        private Point GetPosition(Point circlepos, int pointidx)
        {
            switch (pointidx)
            {
                case 0:
                    return (circlepos + Goddess_BoonPos1.OnScreenPosition) - new Point(300);
                case 1:
                    return (circlepos + Goddess_BoonPos2.OnScreenPosition) - new Point(300);
                case 2:
                    return (circlepos + Goddess_BoonPos3.OnScreenPosition) - new Point(300);
                default:
                    break;
            }
            return circlepos;
        }

        private Point GetJinxPosition(Point circlepos, int pointidx)
        {
            switch (pointidx)
            {
                case 0:
                    return (circlepos + Goddess_JinxPos1.OnScreenPosition) - new Point(300);
                case 1:
                    return (circlepos + Goddess_JinxPos2.OnScreenPosition) - new Point(300);
                case 2:
                    return (circlepos + Goddess_JinxPos3.OnScreenPosition) - new Point(300);
                default:
                    break;
            }
            return circlepos;
        }

        /// <summary>
        /// True when no change is pending, meaning the target equals the committed value.
        /// </summary>
        internal bool HasAdjusted()
        {
            return endModifier == currentModifier;
        }

        /// <summary>
        /// Sounds for targets of ±1..±4 are named by value, and anything beyond ±4 reuses Blessing
        /// or Curse. A target of zero plays a rising or lowering sound depending on direction. A
        /// target of zero with nothing to change falls through to UITick.
        /// </summary>
        internal string GetSFXForValue()
        {
            switch (endModifier)
            {
                case 1: 
                    return "Boon1";
                case 2: 
                    return "Boon2";
                case 3: 
                    return "Boon3";
                case 4: 
                    return "Blessing";
                case -1: 
                    return "Jinx1";
                case -2: 
                    return "Jinx2";
                case -3: 
                    return "Jinx3";
                case -4:
                    return "Curse";                    

                default:
                    if (endModifier == 0)
                    {
                        if (endModifier > currentModifier)
                            return "BoonBarRising";
                        else if (endModifier < currentModifier)
                            return "BoonBarLowering";
                    }
                    else
                    {
                        if (endModifier > 4)
                            return "Blessing";
                        else if (endModifier < -4)
                            return "Curse";
                    }
                    break;
            }

            return "UITick";
        }

    }

}
