/*
 * Shows a two-page help screen: gamepad controls on page 1, keyboard and mouse controls on page 2.
 * Setup picks the starting page from the last used input. Update sets Finished on Escape, Back, B
 * or a right click, and flips pages on X. Draw redraws the chosen page every frame from the
 * current window size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    class UI_Controls : UI_ScreenBase
    {
        int BoxIdx;
        /// <summary>
        /// Only ever 1 (gamepad) or 2 (keyboard and mouse).
        /// </summary>
        int Page = 1;

        public UI_Controls(PlayerEntity parent) : base(parent)
        {
            BoxIdx = BaseGame.GetBackgroundTextureIndex("Box02");
        }

        internal override void Update()
        {
            // Each of these keyboard, gamepad or mouse inputs only sets Finished; Update never
            // clears it.
            if (BaseGame.WasKeyPressed(Keys.Escape, false) || BaseGame.WasButtonPressed(Buttons.Back) || BaseGame.WasKeyPressed(Keys.B, false) || BaseGame.WasButtonPressed(Buttons.B) || BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                Finished = true;
            }

            if (BaseGame.WasKeyPressed(Keys.X, false) || BaseGame.WasButtonPressed(Buttons.X))
            {
                // Page toggling works from either device, so both lists can be viewed.
                Page = Page == 1 ? 2 : 1;
            }
        }

        internal override void Draw(BaseGame game)
        {
            UI_Border border = new UI_Border(new Rectangle(10, 10, BaseGame.GameWindowWidth - 20, BaseGame.GameWindowHeight - 20), Color.SaddleBrown);
            border.Draw(game);

            // Lines start at (100, 80) and step down 30 pixels. Each page lists thirteen lines, so
            // the last one sits at y = 80 + 12 * 30 = 440.
            Vector2 pos = new Vector2(100, 80);

            if (Page == 1)
            {
                game.DrawString("GAMEPAD CONTROLS", new Vector2(50, 40), Color.Gold, GlobalFonts.HeadingsFont);

                game.DrawString("Left Stick - Move", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Right Stick - Face Direction", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Left Trigger - Display Info", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Right Trigger - Use currently selected item (eg. Throw, Use Tool, etc)", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Right Bumper - Sprint OR Drop item held overhead", pos, Color.White);
                pos.Y += 30;
                game.DrawString("A - Use (hold to pickup or interact)", pos, Color.White);
                pos.Y += 30;
                game.DrawString("X - Assign this as Active Action (hold to bring up choice)", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Y - Assign this as Active Action (hold to bring up choice)", pos, Color.White);
                pos.Y += 30;
                game.DrawString("B - Assign this as Active Action (hold to bring up choice)", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Dpad Up - Inventory", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Dpad Left - Controls", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Dpad Down - Calendar", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Dpad Right - Map", pos, Color.White);


            }
            else
            {
                game.DrawString("KB & MOUSE CONTROLS", new Vector2(50, 40), Color.Gold, GlobalFonts.HeadingsFont);

                game.DrawString("WASD or Cursor Keys - Move", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Mouse Position - Face Direction", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Left or Right Control - Display Info", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Spacebar or Left Click - Use currently selected item (eg. Throw, Use Tool, etc)", pos, Color.White);
                pos.Y += 30;
                game.DrawString("Left or Right Shift - Sprint OR Drop item held overhead", pos, Color.White);
                pos.Y += 30;
                game.DrawString("E - Use (hold to pickup or interact)", pos, Color.White);
                pos.Y += 30;
                game.DrawString("1 - Assign this as Active Action (hold to bring up choice)", pos, Color.White);
                pos.Y += 30;
                game.DrawString("2 - Assign this as Active Action (hold to bring up choice)", pos, Color.White);
                pos.Y += 30;
                game.DrawString("3 - Assign this as Active Action (hold to bring up choice)", pos, Color.White);
                pos.Y += 30;
                game.DrawString("I - Inventory", pos, Color.White);
                pos.Y += 30;
                game.DrawString("K - Controls", pos, Color.White);
                pos.Y += 30;
                game.DrawString("C - Calendar", pos, Color.White);
                pos.Y += 30;
                game.DrawString("M - Map", pos, Color.White);

            }

            // The footer sits 70 pixels above the bottom of PixelWindowRect, while the border is
            // sized from GameWindowWidth and GameWindowHeight. The close hint names B or the right
            // mouse button by the same input test as Setup.
            game.DrawOutlinedString("X to Change Page", new Vector2(150, BaseGame.PixelWindowRect.Height-70), Color.Black, Color.White);
            game.DrawOutlinedString((BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride ? "B to Close" : "RMB to Close"), new Vector2(BaseGame.PixelWindowRect.Width - 150, BaseGame.PixelWindowRect.Height - 70), Color.Black, Color.White);
        }

        /// <summary>
        /// Empty because Draw reads the window size every frame.
        /// </summary>
        internal override void ResolutionChange()
        {
            
        }

        internal void Setup()
        {
            // A gamepad user sees page 1 unless MouseOverride is set; everyone else sees page 2.
            if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                Page = 1;
            else
                Page = 2;
        }
    }
}
