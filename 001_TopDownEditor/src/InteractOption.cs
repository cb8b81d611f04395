/*
 * Animates and draws one option card. While Highlighted, each Update lifts the box 2 pixels above
 * base Y 200, up to 50, and lowers it again otherwise. Draw renders the box, a centered label
 * scaled by that lift, and a sprite whose drawn area is recorded.
 */
using System;
using System.Linq;

using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class InteractOption
    {
        public string Text;
        public int Sprite;
        public UI_TileBox surroundingBox;

        /// <summary>
        /// Lift in pixels, kept between 0 and 50. It is always even because it starts at 0.
        /// </summary>
        public int OptionState;
        static int START_Y = 200;
        public bool Highlighted;

        public Rectangle iconArea;

        public void Update()
        {
            if (Highlighted && OptionState < 50)
            {
                OptionState += 2;
                surroundingBox.AdjustLocation(surroundingBox.Location.X, START_Y - OptionState, surroundingBox.Location.Width, surroundingBox.Location.Height);
            }
            else if (!Highlighted && OptionState > 0)
            {
                OptionState -= 2;
                surroundingBox.AdjustLocation(surroundingBox.Location.X, START_Y - OptionState, surroundingBox.Location.Width, surroundingBox.Location.Height);
            }
        }

        public void Draw(MonoProtoFramework.BaseGame game)
        {
            surroundingBox.Draw(game);
            // Label scale is 0.5 + OptionState/50, capped at 1. For example, a lift of 10 gives
            // 0.7, and 25 or more gives 1.
            game.DrawStyledString(Text, new Vector2(surroundingBox.Location.Center.X, surroundingBox.Location.Center.Y) , MonoProtoFramework.TextStyleEnum.NoBorderOutline, TextAlignment.Middle, null, 0, Math.Min(1f, 0.5f + (OptionState/50f))) ;
           // Updated on every Draw, so it holds the sprite's area from the latest frame, 40 pixels
           // below the box center.
           iconArea = UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, Sprite, surroundingBox.Location.Center + new Point(0, 40));
        }
    }
}
