/*
 * Draws a profit-and-loss table with income, outgoings and profit columns under header labels.
 * Rows cover either recent years or days. Each Row places its values at the same top-center x
 * offsets (-46, 24, 92) as the headers, so the columns line up.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;


namespace TopDownEditor.NewUI.Screens.Ledger
{
    class ProfitLoss : UIElementBase
    {
        bool years;
        List<Row> rows;

        /// <summary>
        /// The height of 2 + 18 per row is set here; rows themselves are stacked 17 pixels apart
        /// from y 16.
        /// </summary>
        public ProfitLoss(UIElementBase parent, Point offset, int rows, bool years, Shop shop) : base(parent, new Rectangle(offset.X, offset.Y, 252, 2 + (18*rows)))
        {
            this.years = years;
            new UILabel(this, TextManager.Get("UI_Table_Income"), new Point(-46, 0), UILabel.TextHAlignments.Center).Align(Aligns.TopCenter);
            new UILabel(this, TextManager.Get("UI_Table_Outgoings"), new Point(24, 0), UILabel.TextHAlignments.Center).Align(Aligns.TopCenter);
            new UILabel(this, TextManager.Get("UI_Table_Profit"), new Point(92, 0), UILabel.TextHAlignments.Center).Align(Aligns.TopCenter);

            this.rows = new List<Row>(rows);

            int rowId = 0;

            if (years)
            {
                // Starts rows years back, clamped at 0: with CURRENT_YEAR 5 and 3 rows the years
                // are 2, 3, 4, labelled Year 3, 4, 5 and read through GetYearBalance(3), (4), (5).
                int year = Math.Max(0, GameStatePlayGame.CURRENT_YEAR - rows);
                while (rowId < rows)
                {
                    this.rows.Add(new Row(this, year, rowId, shop.GetYearBalance(year+1)));
                    rowId++;
                    year++;
                }
            } else
            {
                // Day mode: row i shows GetDayBalance(i) and is labelled Day i+1.
                for (int i = 0; i < rows; i++)
                {
                    this.rows.Add(new Row(this, i, rowId, shop.GetDayBalance(i)));
                    rowId++;
                }
            }
        }

        private class Row : UIElementBase
        {
            UILabel income, outgoing, profit;

            /// <summary>
            /// rowId is only the number shown in the label; y sets the vertical slot.
            /// </summary>
            public Row(ProfitLoss parent, int rowId, int y, AccountBalance balance) : base(parent, new Rectangle(0, 16 + (y * 17), parent.Offset.Width, 17))
            {
                // The first row gets the top sprite, rows 1 to 5 the middle one, and row 6 onward
                // the bottom one, so tables with six rows or fewer show no bottom sprite.
                UISprite back = new UISprite(this, "UI/Ledger", y == 0 ? "profitloss_top" : y < 6 ? "profitloss_middle" : "profitloss_bottom", Point.Zero);
                new UILabel(back, parent.years ? $"{TextManager.Get("UI_Year")} {rowId + 1}" : $"{TextManager.Get("UI_Day")} {rowId+1}", new Point(23, 1), UILabel.TextHAlignments.Center);
                income = new UILabel(this, StringCache.Get(balance.income), new Point(-46, 1), UILabel.TextHAlignments.Center).Align(Aligns.TopCenter) as UILabel;
                outgoing = new UILabel(this, StringCache.Get(balance.outgoings), new Point(24, 1), UILabel.TextHAlignments.Center).Align(Aligns.TopCenter) as UILabel;
                profit = new UILabel(this, StringCache.Get(balance.GetProfitLoss()), new Point(92, 1), UILabel.TextHAlignments.Center).Align(Aligns.TopCenter) as UILabel;
            }
        }
    }
}
