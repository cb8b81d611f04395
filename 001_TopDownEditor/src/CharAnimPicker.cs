/*
 * A full-screen picker that lets the user choose which character's animation set a script sim
 * uses. Reset must be called first to set the target sim. Draw lays out every character's
 * DOWN_IDLE start frame in a wrapping grid and records the tile under the mouse. Update reads that
 * hover result, so a click acts on whatever the previous Draw found. On a pick, the sim gets a new
 * animation component built from that character and is reconfigured, and the picker sets Finished.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class CharAnimPicker
    {
        /// <summary>
        /// Set by Escape, by a pick, or by the close button; the caller reads it to leave the
        /// picker, and Reset clears it.
        /// </summary>
        public bool Finished = false;

        /// <summary>
        /// Target sim; Draw dereferences it, so Reset must run before the first Draw.
        /// </summary>
        ScriptSimBase sim;

        /// <summary>
        /// Vertical scroll offset in pixels; it is always zero or negative because Update clamps
        /// scrolling up at 0.
        /// </summary>
        int yoffset = 0;

        /// <summary>
        /// Cleared by Reset and set only by a press seen here, so a click whose press began before
        /// the picker opened cannot select a tile.
        /// </summary>
        bool mousedownonscreen = false;

        /// <summary>
        /// Rebuilt on every Draw: null unless the mouse is over a tile that has a DOWN_IDLE
        /// animation.
        /// </summary>
        CharacterInfo mouseoverInfo = null;

        public CharAnimPicker()
        {
        }

        internal void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape, false))
            {
                Finished = true;
            }
            else if (mousedownonscreen && BaseGame.mouseInput.mouseLeftClickedOnScreen && mouseoverInfo != null)
            {
                sim.AnimComp = new Component_Animation(mouseoverInfo);
                sim.SetupBasedOnCharacterInfo();
                Finished = true;
            }

            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                mousedownonscreen = true;
            }

            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                yoffset += 20;
                // Each wheel notch moves 20 px, and scrolling up stops at 0. For example, -10 + 20
                // = 10 is clamped back to 0. Scrolling down has no lower bound.
                if (yoffset > 0)
                {
                    yoffset = 0;
                }
            }

            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                yoffset -= 20;
            }
        }

        public void Draw(BaseGame game)
        {
            game.DrawString("Select char anim for " + sim.Name, new Vector2(550, 10), Color.White, GlobalFonts.HeadingsFont);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sim.GetDefaultSprite()), new Vector2(450, 10), Color.White);

            int xOffset = 40;
            int yOffset = 50 + yoffset;

            mouseoverInfo = null;

            foreach (var animInfo in CharacterManager.Characters)
            {
                AnimationInfo animationInfo = animInfo.TryGettingState(AnimationState.DOWN_IDLE);
                // A 32x32 default size is used when a character has no DOWN_IDLE animation, so it
                // still takes a grid slot.
                Rectangle dRect = new Rectangle(new Point(xOffset, yOffset), new Point(32));
                if(animationInfo != null)
                {
                    // Tiles are drawn at twice the frame's source size; a 16x24 frame gives a
                    // 32x48 tile.
                    dRect.Size = BaseGame.allSprites.GetExpandedSprite(animationInfo.StartFrame).sourcerect.Size * new Point(2);
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(animationInfo.StartFrame), new Rectangle(xOffset, yOffset, dRect.Size.X, dRect.Size.Y), Color.White);
                    if (dRect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        game.DrawRectOutline(Color.Gold, dRect, 1);
                        game.DrawStyledString(animInfo.Name, new Vector2(dRect.Center.X, dRect.Bottom + 10), TextStyleEnum.TitleDisplayFont, TextAlignment.Middle, null, 0, 1f);
                        mouseoverInfo = animInfo;
                    }
                }
                else
                {
                    // Characters without DOWN_IDLE show as a red square and never become
                    // mouseoverInfo, so they cannot be picked.
                    game.DrawColoredRectangle(dRect, Color.Red);
                }

                xOffset += dRect.Width + 10;

                // Row height uses only the tile that caused the wrap, not the tallest tile in the
                // row.
                if (xOffset > BaseGame.GameWindowWidth - 50)
                {
                    yOffset += dRect.Height + 10;
                    xOffset = 40;
                }
            }

            if (CameraPlaybackManager.DrawCloseButton(game, new Point(BaseGame.GameWindowWidth - 50, 20)))
            {
                Finished = true;
            }
        }

        internal void Reset(ScriptSimBase inSim)
        {
            sim = inSim;
            mousedownonscreen = false;
            Finished = false;
        }
    }
}
