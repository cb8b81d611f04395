/*
 * Covers the screen in white in place of the main view and draws a fixed group of sprites there.
 * Two of the sprites step through four animation frames, driven by countdown counters that Update
 * advances.
 */
using Microsoft.Xna.Framework;

using MonoProtoFramework;

namespace TopDownEditor
{
    class Editor_NPCSleep : EditorMode
    {
        private int animframe;
        private int zanimframe = 0;
        /// <summary>
        /// Both counters start at 10 and reload to 30, so the first frame change comes after 10
        /// Update calls and later ones every 30. Because both use the same numbers, the two
        /// animations always change frame on the same call.
        /// </summary>
        private int animcount = 10;
        private int zanimcount = 10;

        public Editor_NPCSleep()
        {
            IsMainViewVisible = false;
        }

        public override void Update()
        {
            ExitModeCheck();

            animcount--;
            if (animcount <= 0)
            {
                animcount = 30;
                animframe++;
                if (animframe > 3)
                {
                    animframe = 0;
                }
            }

            zanimcount--;
            if (zanimcount <= 0)
            {
                zanimcount = 30;
                zanimframe++;
                if (zanimframe > 3)
                {
                    zanimframe = 0;
                }
            }
        }
        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);

            UI_Helpers.DrawSprite(game, 287, new Point(100), Color.White);
            // Adding the current frame (0 to 3) to a base sprite index makes each animated sprite
            // cycle through four consecutive sprite indices.
            UI_Helpers.DrawExpandedSprite(game, 29213 + animframe, new Point(102, 100), Color.White);
            UI_Helpers.DrawExpandedSprite(game, 25071, new Point(104, 100), Color.White);
            UI_Helpers.DrawExpandedSprite(game, 29708 + zanimframe, new Point(110, 70), Color.White);
        }
    }
}
