/*
 * Implements an editor screen for tuning the shop reputation values held in
 * GameStatePlayGame.shopBalance, with the main view hidden. DrawOverlay draws a grid of
 * satisfaction columns against rows: row 0 holds base reputation and rows 1 to 5 hold star
 * ratings. While drawing, it records the column heading and row under the mouse in currentColumn
 * and currentRow. On the next frame, Update reads those two fields: Up or Shift+scroll-up raises
 * the picked value, and Down or Shift+scroll-down lowers it. Ctrl+S calls the item and price save
 * routines.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class Editor_ShopRep : EditorMode
    {
        /// <summary>
        /// Views cycled by Tab; MAX only marks the wrap point and is never kept as the current
        /// view.
        /// </summary>
        enum ViewType
        {
            REPBALANCE,
            MAX
        }
        ViewType view;

        public Editor_ShopRep()
        {
            IsMainViewVisible = false;
        }

        /// <summary>
        /// Row under the mouse, set by DrawOverlay each frame: 0 is the base reputation row, 1 to 5
        /// the star rows. It starts at -1, which matches no case in Update, so no value changes
        /// before the first draw.
        /// </summary>
        int currentRow = -1;
        /// <summary>
        /// Column heading under the mouse, also set by DrawOverlay; it falls back to Base when no
        /// heading is hovered, so row 0 edits then change neutralRep.
        /// </summary>
        SatisfactionColumn currentColumn = SatisfactionColumn.Base;

        public override void Update()
        {
            ExitModeCheck();

            // Each Tab press steps to the next view and wraps at MAX; with REPBALANCE the only
            // value below MAX, it always lands back on it.
            if (BaseGame.WasKeyPressed_Old(Keys.Tab))
            {
                view++;

                if(view == ViewType.MAX)
                {
                    view = ViewType.REPBALANCE;
                }
            }

            if(view == ViewType.REPBALANCE)
            {
                // Row 0 edits a base reputation chosen by column; the star rows below ignore the
                // column and edit one percentage per star.
                if(currentRow == 0)
                {
                    // The scroll wheel only counts while Shift is held, and Up and Down are
                    // checked separately, so pressing both in one frame applies both steps and
                    // they cancel out.
                    if (BaseGame.WasKeyPressed_Old(Keys.Up) || ( BaseGame.mouseInput.GetScrollWheelDifference() > 0 && BaseGame.IsShiftDown() ) )
                    {
                        switch (currentColumn)
                        {
                            case SatisfactionColumn.Ecstatic:
                                GameStatePlayGame.shopBalance.ecstaticRep++;
                                break;
                            // Base, MaxNeutral and MinNeutral all share the single neutralRep
                            // value, so hovering any of the three neutral headings edits the same
                            // number.
                            case SatisfactionColumn.Base:
                            case SatisfactionColumn.MaxNeutral:
                            case SatisfactionColumn.MinNeutral:
                                GameStatePlayGame.shopBalance.neutralRep++;
                                break;
                            case SatisfactionColumn.Pleased:
                                GameStatePlayGame.shopBalance.pleasedRep++;
                                break;
                            case SatisfactionColumn.VeryPleased:
                                GameStatePlayGame.shopBalance.veryPleasedRep++;
                                break;
                            case SatisfactionColumn.Unhappy:
                                GameStatePlayGame.shopBalance.unhappyRep++;
                                break;
                            case SatisfactionColumn.VeryUnhappy:
                                GameStatePlayGame.shopBalance.veryUnhappyRep++;
                                break;
                            case SatisfactionColumn.Fuming:
                                GameStatePlayGame.shopBalance.fumingRep++;
                                break;
                        }
                    }

                    // Same column mapping as the block above, one step down; values are not
                    // clamped here, so they can go below zero.
                    if (BaseGame.WasKeyPressed_Old(Keys.Down) || (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && BaseGame.IsShiftDown()))
                    {
                        switch (currentColumn)
                        {
                            case SatisfactionColumn.Ecstatic:
                                GameStatePlayGame.shopBalance.ecstaticRep--;
                                break;
                            case SatisfactionColumn.Base:
                            case SatisfactionColumn.MaxNeutral:
                            case SatisfactionColumn.MinNeutral:
                                GameStatePlayGame.shopBalance.neutralRep--;
                                break;
                            case SatisfactionColumn.Pleased:
                                GameStatePlayGame.shopBalance.pleasedRep--;
                                break;
                            case SatisfactionColumn.VeryPleased:
                                GameStatePlayGame.shopBalance.veryPleasedRep--;
                                break;
                            case SatisfactionColumn.Unhappy:
                                GameStatePlayGame.shopBalance.unhappyRep--;
                                break;
                            case SatisfactionColumn.VeryUnhappy:
                                GameStatePlayGame.shopBalance.veryUnhappyRep--;
                                break;
                            case SatisfactionColumn.Fuming:
                                GameStatePlayGame.shopBalance.fumingRep--;
                                break;
                        }
                    }
                }
                else
                { 
                    // Star rows step by 10, shown as a percentage in DrawOverlay; for example,
                    // hovering row 3 and pressing Up twice takes repAdjustFor3Star from 0 to 20.
                    if (BaseGame.WasKeyPressed_Old(Keys.Up) || (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && BaseGame.IsShiftDown()))
                    {
                        switch (currentRow)
                        {
                            case 1:
                                GameStatePlayGame.shopBalance.repAdjustFor1Star += 10;
                                break;
                            case 2:
                                GameStatePlayGame.shopBalance.repAdjustFor2Star += 10;
                                break;
                            case 3:
                                GameStatePlayGame.shopBalance.repAdjustFor3Star += 10;
                                break;
                            case 4:
                                GameStatePlayGame.shopBalance.repAdjustFor4Star += 10;
                                break;
                            case 5:
                                GameStatePlayGame.shopBalance.repAdjustFor5Star += 10;
                                break;
                        }
                    }

                    if (BaseGame.WasKeyPressed_Old(Keys.Down) || (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && BaseGame.IsShiftDown()))
                    {
                        switch (currentRow)
                        {
                            case 1:
                                GameStatePlayGame.shopBalance.repAdjustFor1Star -= 10;
                                break;
                            case 2:
                                GameStatePlayGame.shopBalance.repAdjustFor2Star -= 10;
                                break;
                            case 3:
                                GameStatePlayGame.shopBalance.repAdjustFor3Star -= 10;
                                break;
                            case 4:
                                GameStatePlayGame.shopBalance.repAdjustFor4Star -= 10;
                                break;
                            case 5:
                                GameStatePlayGame.shopBalance.repAdjustFor5Star -= 10;
                                break;
                        }
                    }
                }

                // Ctrl+S is only checked while the REPBALANCE view is active.
                if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
                {
                    LootManager.SaveItemFiles();
                    PriceData.SavePriceData();
                }
            }
        }

        /// <summary>
        /// Adds change to one price slot of the PriceData entry for ID, first creating a new
        /// PriceValue when ID has none, then clamps the result at zero: a slot at 5 changed by -10
        /// ends at 0, not -5.
        /// </summary>
        private void ValueChange(int ID, int setting, int change)
        {
        if(!PriceData.PriceLookups.ContainsKey(ID))
            {
                PriceData.PriceLookups.Add(ID, new PriceValue());
            }

            PriceData.PriceLookups[ID].prices[setting] += change;

            if (PriceData.PriceLookups[ID].prices[setting] < 0)
            {
                PriceData.PriceLookups[ID].prices[setting] = 0;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            // Fills the whole window first so the grid is drawn over a plain background.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.BlanchedAlmond);

            if (view == ViewType.REPBALANCE)
            {
                // Reset each frame: if the mouse is over no row, row 0 stays selected, so Update
                // then edits base reputation.
                currentRow = 0;

                // Headings sit at y 30; columns begin at x 50 and are 200 wide, so Ecstatic spans
                // 50 to 250, V. Pleased 250 to 450 and Fuming 1650 to 1850.
                const int startY = 30;
                int Ystart = 50;
                const int increment = 200;

                // Reset before the headings so the last hovered column is not kept once the mouse
                // leaves them; DrawHeading overwrites it for the heading under the mouse.
                currentColumn = SatisfactionColumn.Base;

                DrawHeading(game, "Ecstatic", Ystart, Ystart + increment, startY, SatisfactionColumn.Ecstatic);
                Ystart += increment;
                DrawHeading(game, "V. Pleased", Ystart, Ystart + increment, startY, SatisfactionColumn.VeryPleased);
                Ystart += increment;
                DrawHeading(game, "Pleased", Ystart, Ystart + increment, startY, SatisfactionColumn.Pleased);
                Ystart += increment;
                DrawHeading(game, "Min Neutral", Ystart, Ystart + increment, startY, SatisfactionColumn.MinNeutral);
                Ystart += increment;
                DrawHeading(game, "Base Price", Ystart, Ystart + increment, startY, SatisfactionColumn.Base);
                Ystart += increment;
                DrawHeading(game, "Max Neutral", Ystart, Ystart + increment, startY, SatisfactionColumn.MaxNeutral);
                Ystart += increment;
                DrawHeading(game, "Unhappy", Ystart, Ystart + increment, startY, SatisfactionColumn.Unhappy);
                Ystart += increment;
                DrawHeading(game, "V. Unhappy", Ystart, Ystart + increment, startY, SatisfactionColumn.VeryUnhappy);
                Ystart += increment;
                DrawHeading(game, "Fuming", Ystart, Ystart + increment, startY, SatisfactionColumn.Fuming);

                // Row band starting at y 100, 40 high, hit-tested from x 50 to 60 pixels short of
                // the right edge. Row ii covers y 100+40*ii to 140+40*ii, so a mouse at y 150
                // selects row 1.
                Rectangle currentRect = new Rectangle(50, 100, BaseGame.GameWindowWidth - 110, 40);
                for (int ii = 0; ii <= 5; ii++)
                {
                    if (currentRect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        currentRow = ii;
                    }

                    // The coloured band spans the full window width, while selection uses only
                    // currentRect.
                    game.DrawColoredRectangle(new Rectangle(0, currentRect.Y, BaseGame.GameWindowWidth, 40), currentRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.SlateGray : Color.Black);

                    UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, currentRect.Location - new Point(0, 4), currentRect.Width);
                    UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(currentRect.X, currentRect.Bottom - 4), currentRect.Width);

                    

                    // Nine values per row, one per column index cast to SatisfactionColumn, placed
                    // 200 apart from x 150, the middle of the first heading's span.
                    for (int jj = 0; jj < 9; jj++)
                    {
                        if (ii > 0)
                        {
                            // Star rows show GetRep for that column with star count ii and the
                            // shared stats object; row 0 shows the plain value from GetBaseRep.
                            int repval = GameStatePlayGame.shopBalance.GetRep((SatisfactionColumn)jj, ii, stats, 0, false);
                            game.DrawString($"{repval} rep", new Vector2(150 + (jj * 200), currentRect.Y + 16), Color.White);
                        }
                        else
                        {
                            int repval = GameStatePlayGame.shopBalance.GetBaseRep((SatisfactionColumn)jj);
                            game.DrawString($"{repval} rep", new Vector2(150 + (jj * 200), currentRect.Y + 16), Color.White);
                        }

                    }

                    // Only star rows get a label, showing the adjustment that Update steps by 10;
                    // row 0 has none.
                    switch (ii)
                    {
                        case 1:
                            game.DrawString($"1 Star {GameStatePlayGame.shopBalance.repAdjustFor1Star}%", new Vector2(10, currentRect.Y + 16), Color.White);
                            break;
                        case 2:
                            game.DrawString($"2 Star {GameStatePlayGame.shopBalance.repAdjustFor2Star}%", new Vector2(10, currentRect.Y + 16), Color.White);
                            break;
                        case 3:
                            game.DrawString($"3 Star {GameStatePlayGame.shopBalance.repAdjustFor3Star}%", new Vector2(10, currentRect.Y + 16), Color.White);
                            break;
                        case 4:
                            game.DrawString($"4 Star {GameStatePlayGame.shopBalance.repAdjustFor4Star}%", new Vector2(10, currentRect.Y + 16), Color.White);
                            break;
                        case 5:
                            game.DrawString($"5 Star {GameStatePlayGame.shopBalance.repAdjustFor5Star}%", new Vector2(10, currentRect.Y + 16), Color.White);
                            break;
                    }

                    currentRect.Y += currentRect.Height;

                    // Stops before a row would extend past the window bottom, so on short windows
                    // fewer than six rows appear and only drawn rows can be selected.
                    if (currentRect.Bottom > BaseGame.GameWindowHeight)
                    {
                        break;
                    }
                }
            }
            else
            {
                game.DrawStyledString($"View of {view}", new Vector2(10, 10), TextStyleEnum.HEADER_1, TextAlignment.LEFT);
            }
        }

       /// <summary>
       /// ShopStat passed to every GetRep call in the grid; it is created once with the mode and
       /// not changed in this class.
       /// </summary>
       ShopStat stats = new ShopStat();

        /// <summary>
        /// Draws one column heading at (startx, starty). When the mouse X lies strictly between
        /// startx and endx, it highlights the heading and makes column the current one. Because
        /// both bounds are exclusive, a mouse exactly on a shared edge such as x 250 selects no
        /// column, leaving Base.
        /// </summary>
        private void DrawHeading(BaseGame game, string text, int startx, int endx, int starty, SatisfactionColumn column)
        {
            if (BaseGame.mouseInput.MousePosition.X > startx && BaseGame.mouseInput.MousePosition.X < endx)
            {
                currentColumn = column;
                UI_Helpers.DrawHighlightedHeading(game, text, new Point(startx, starty));
            }
            else
            {
                UI_Helpers.DrawHeading(game, text, new Point(startx, starty));
            }
        }
    }
}
