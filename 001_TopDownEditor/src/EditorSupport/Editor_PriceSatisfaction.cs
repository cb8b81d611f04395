using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// How customers feel about a price: each mood up to Very Unhappy has an upper limit, as a
    /// percentage of the item's base cost, and a price above the last limit leaves them Fuming.
    /// The editor mode changes the limits; Ctrl+S writes them to PriceSatisfaction.txt.
    /// </summary>
    class Editor_PriceSatisfaction : EditorMode
    {
        /// <summary>
        /// Indexed by SatisfactionColumn, Ecstatic to VeryUnhappy. With the defaults a price of 80
        /// on a base cost of 100 is Pleased, 100 is Base and 130 is Unhappy.
        /// </summary>
        static int[] upperPercent = LoadLimits();

        int currentRow = -1;

        public Editor_PriceSatisfaction()
        {
            IsMainViewVisible = false;
        }

        static string GetFileName()
        {
            return Path.Combine(BaseGame.DataPath, "PriceSatisfaction.txt");
        }

        /// <summary>
        /// Defaults stand for any value the file does not hold.
        /// </summary>
        static int[] LoadLimits()
        {
            int[] limits = new int[] { 50, 70, 90, 99, 100, 120, 150, 200 };
            if (File.Exists(GetFileName()))
            {
                string[] split = File.ReadAllText(GetFileName()).Trim().Split(',');
                for (int i = 0; i < limits.Length && i < split.Length; i++)
                {
                    limits[i] = UtilityFunctions.ParseInt(split[i]);
                }
            }
            return limits;
        }

        static void SaveLimits()
        {
            File.WriteAllText(GetFileName(), string.Join(",", upperPercent));
            BaseGame.AddBanner("Saved price satisfaction");
        }

        /// <summary>
        /// The first mood whose limit the price is within. Compared in whole numbers, so a free item
        /// with no base cost is Ecstatic and a priced one is Fuming.
        /// </summary>
        internal static SatisfactionColumn GetSatisfactionForPrice(int baseCost, int price)
        {
            for (int i = 0; i < upperPercent.Length; i++)
            {
                if ((long)price * 100 <= (long)upperPercent[i] * baseCost)
                {
                    return (SatisfactionColumn)i;
                }
            }
            return SatisfactionColumn.Fuming;
        }

        /// <summary>
        /// Customers buy at any price short of Fuming.
        /// </summary>
        internal static bool WouldBuyItem(int baseCost, int price)
        {
            return GetSatisfactionForPrice(baseCost, price) != SatisfactionColumn.Fuming;
        }

        /// <summary>
        /// The shop balance's rep for the mood the price gives, scaled by the item's star rating and
        /// the service.
        /// </summary>
        internal static int GetReputationForPrice(int baseCost, int price, int itemRating, ShopStat shop, int serviceEffect, bool preferredType)
        {
            return GameStatePlayGame.shopBalance.GetRep(GetSatisfactionForPrice(baseCost, price), itemRating, shop, serviceEffect, preferredType);
        }

        /// <summary>
        /// Up and Down, or Shift and the scroll wheel, move the hovered limit by 5 percent.
        /// </summary>
        public override void Update()
        {
            ExitModeCheck();

            if (currentRow >= 0 && currentRow < upperPercent.Length)
            {
                if (BaseGame.WasKeyPressed_Old(Keys.Up) || (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && BaseGame.IsShiftDown()))
                {
                    upperPercent[currentRow] += 5;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.Down) || (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && BaseGame.IsShiftDown()))
                {
                    upperPercent[currentRow] -= 5;
                }
            }

            if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
            {
                SaveLimits();
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.BlanchedAlmond);
            game.DrawString("Price limits as % of base cost. Up/Down changes the hovered row, Ctrl+S saves", new Vector2(50, 40), Color.Black);

            // One 40 high row per mood from y = 100; the hovered row is set here for Update.
            currentRow = -1;
            Rectangle currentRect = new Rectangle(50, 100, BaseGame.GameWindowWidth - 110, 40);
            for (int i = 0; i <= upperPercent.Length; i++)
            {
                bool hovered = currentRect.Intersects(BaseGame.mouseInput.MousePosition);
                if (hovered && i < upperPercent.Length)
                {
                    currentRow = i;
                }
                game.DrawColoredRectangle(currentRect, hovered ? Color.SlateGray : Color.Black);

                string limit = i < upperPercent.Length ? "up to " + upperPercent[i] + "%" : "above " + upperPercent[upperPercent.Length - 1] + "%";
                game.DrawString(((SatisfactionColumn)i).ToString(), new Vector2(currentRect.X + 10, currentRect.Y + 12), Color.White);
                game.DrawString(limit, new Vector2(currentRect.X + 300, currentRect.Y + 12), Color.White);
                game.DrawString(GameStatePlayGame.shopBalance.GetBaseRep((SatisfactionColumn)i) + " rep", new Vector2(currentRect.X + 600, currentRect.Y + 12), Color.White);

                currentRect.Y += currentRect.Height;
            }
        }
    }
}
