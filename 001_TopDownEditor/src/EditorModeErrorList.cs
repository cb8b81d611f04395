/*
 * Shows a list of error strings as a scrollable full-width overlay for the editor. Update first
 * checks whether the mode should exit, then moves the shared offset (the index of the first
 * visible entry) by six per scroll step and jumps it with Home and End. DrawOverlay reads that
 * offset and draws entries downward in alternating background colors, stopping once a row starts
 * below the window.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    internal class EditorModeErrorList : EditorMode
    {
        List<string> errors;
        private int offset;
        
        public EditorModeErrorList(List<string> errors)
        {
            this.errors = errors;
        }

        public override void Update()
        {
            this.ExitModeCheck();

            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                this.offset-=6;
                if (this.offset < 0) this.offset = 0;
            }
            else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                this.offset+=6;
                // Clamping to Count - 1 keeps at least one entry on screen when scrolling down;
                // the next line repairs the -1 this gives for an empty list.
                if (this.offset >= errors.Count) this.offset = errors.Count - 1;
                if (this.offset < 0) this.offset = 0;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.Home))
            {
                offset = 0;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.End))
            {
                // End shows the last 20 entries, e.g. 50 errors give offset 30, and lists shorter
                // than 20 clamp to 0.
                offset = MathHelper.Clamp(errors.Count - 20, 0, errors.Count);
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            Vector2 at = new Vector2(10, 10);
            for (int i = offset; i < errors.Count; i++)
            {
                game.DrawColoredRectangle(new Rectangle((int)at.X, (int)at.Y, BaseGame.GameWindowWidth, BaseGame.GetStringHeight(errors[i])), i % 2 == 0 ? Color.DarkGray : Color.MintCream);
                game.DrawStyledString(errors[i], new Vector2(at.X + 10, at.Y), TextStyleEnum.DISCLAIMER, TextAlignment.MIDDLE, null);
                at.Y += BaseGame.GetStringHeight(errors[i]);
                // Row heights come from each string's measured height, so the number of visible
                // rows varies with the text.
                if (at.Y > BaseGame.GameWindowHeight) break;
            }
        }        
    }
}
