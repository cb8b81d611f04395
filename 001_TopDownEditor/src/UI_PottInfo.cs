/*
 * A screen that shows five randomly picked tips from BookManager.AllTips below a two-line rhyme,
 * with a close control. InitForUse creates a fresh date and picks new tips only when no date is
 * stored yet or the stored date fails its IsInGameDate check; otherwise reopening shows the same
 * five. Draw records whether the mouse is over the close indicator, and the next Update reads that
 * to close the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class UI_PottInfo : UI_ScreenBase
    {
        public UI_PottInfo(PlayerEntity parent) : base(parent)
        {
        }

        private bool mouseOverExit;
        /// <summary>
        /// Indices into BookManager.AllTips, shown in this order.
        /// </summary>
        List<int> suggestions = new List<int>();

        private IngameCalendarDate dateLookedAt;

        public override bool InitForUse()
        {
            // Tips are re-rolled only when this check fails, so they stay fixed while the stored
            // date passes it.
            if (dateLookedAt == null || !dateLookedAt.IsInGameDate())
            {
                dateLookedAt = new IngameCalendarDate();
                dateLookedAt.SetCurrentDate();
                RefreshSuggestions();
            }
            return base.InitForUse();
        }

        /// <summary>
        /// Picks five distinct tip indices by drawing from a pool of all indices and removing each
        /// pick. Needs at least five tips: with fewer, the pool runs empty and the indexing throws.
        /// </summary>
        private void RefreshSuggestions()
        {
            suggestions.Clear();
            List<int> options = new List<int>();
            for(int i = 0; i < BookManager.AllTips.Count; i++)
            {
                options.Add(i);
            }
            for(int i = 0; i < 5; i++)
            {
                int selection = BaseGame.randgenerator.Next(options.Count);
                suggestions.Add(options[selection]);
                options.RemoveAt(selection);
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        internal override void ResolutionChange()
        {
        }

        internal override void Update()
        {
            // Closes on the exit key, or on a primary press while the mouse was over the close
            // indicator in the last Draw.
            if(IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonJustPressed()))
            {
                Finished = true;
            }
        }

        internal override void Draw(BaseGame game)
        {
            // Captures the hover state for Update; the label follows the last used input device.
            mouseOverExit = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "Esc", "Close", new Point(BaseGame.CameraWindowRect.Width - 190, BaseGame.CameraWindowRect.Height - 60));
            UI_Helpers.DrawStretchedElement(game, 6601, new Point(400, 140), 478);
            game.DrawStyledString("If ya findin yer mind all dizzy", new Vector2(600, 180), TextStyleEnum.C3, TextAlignment.CENTER);
            game.DrawStyledString("Here's some wairk to keep ya busy", new Vector2(600, 200), TextStyleEnum.C3, TextAlignment.CENTER);

            int xpos = 320;
            int ypos = 250;
            // Tips are stacked 45 px apart starting at y 250.
            for(int i = 0; i < suggestions.Count; i++)
            {
                game.DrawStyledString(BookManager.AllTips[suggestions[i]], new Vector2(xpos, ypos), TextStyleEnum.C3, TextAlignment.MIDDLE, null, 700);
                ypos += 45;
            }
        }
    }
}
