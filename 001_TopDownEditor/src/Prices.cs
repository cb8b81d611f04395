/*
 * Keeps ten percentage modifiers per item ID, loaded from and saved to PriceData.txt. Indices 0..3
 * are for the four seasons and 4..9 for regions, and GetPriceForItem applies them to an item's
 * base cost. The Editor_Price screen lists all items, narrowed by a typed name fragment, and shows
 * each item's base cost, star rating and adjusted price per column. It edits either the base cost
 * or one percentage. DrawOverlay records the hovered row and column, and the next Update applies
 * edits to them; Ctrl+S saves both the item files and this table.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TopDownEditor
{
    class PriceData
    {
        /// <summary>
        /// Null until LoadPriceData runs; the editor's new entries stay in memory until
        /// SavePriceData.
        /// </summary>
        public static Dictionary<int, PriceValue> PriceLookups;

        public static void LoadPriceData()
        {
            // Always rebuilt from empty, so reloading discards unsaved edits; if there is no file,
            // the table stays empty.
            PriceLookups = new Dictionary<int, PriceValue>();

            string path = Path.Combine(BaseGame.DataPath, "PriceData.txt");

            if (File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    string readline;

                    while ((readline = sr.ReadLine()) != null)
                    {
                        string[] split = readline.Split(',');

                        // The first field is the item ID; a repeated ID in the file makes
                        // Dictionary.Add throw.
                        PriceLookups.Add(UtilityFunctions.ParseInt(split[0]), new PriceValue(split));
                    }
                }
            }

        }

        public static void SavePriceData()
        {
            string path = Path.Combine(BaseGame.DataPath, "PriceData.txt");

            // Overwrites the file with one line per entry; unlike the offering save, no banner is
            // shown.
            using (StreamWriter textWriter = new StreamWriter(path))
            {
                foreach (KeyValuePair<int, PriceValue> kvp in PriceLookups)
                {
                    textWriter.WriteLine(kvp.Key + "," + kvp.Value.GetStringToSave());
                }
            }
        }
    }

    class PriceValue
    {
        /// <summary>
        /// Static and mutable; each array takes its length from this value when the object is
        /// created, and GetPriceForItem and the editor index up to 9.
        /// </summary>
        public static int PRICE_POINTS = 10;
        public int[] prices = new int[PRICE_POINTS];

        /// <summary>
        /// 100 means 100%, which leaves the base cost unchanged in every season and region.
        /// </summary>
        public PriceValue()
        {
            for (int i = 0; i < prices.Length; i++)
            {
                prices[i] = 100;
            }
        }

        public PriceValue(string[] split)
        {
            // Reads the fields after the ID in order; missing trailing fields become 100, so a
            // line with only four values leaves every region at 100%.
            for (int i = 0; i < prices.Length; i++)
            {
                if (split.Length > i + 1)
                {
                    prices[i] = UtilityFunctions.ParseInt(split[i + 1]);
                }
                else
                {
                    prices[i] = 100;
                }
            }
        }

        /// <summary>
        /// Writes the values only, comma separated; SavePriceData puts the ID in front.
        /// </summary>
        internal StringBuilder GetStringToSave()
        {
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < prices.Length; i++)
            {
                builder.Append(prices[i]);
                if (i < prices.Length - 1)
                {
                    builder.Append(",");
                }
            }
            return builder;
        }

        /// <summary>
        /// Red marks a value below 100%, green one above it, and white no change.
        /// </summary>
        internal Color GetColorForSetting(int setting)
        {
            if (prices[setting] == 100)
            {
                return Color.White;
            }
            else if (prices[setting] < 100)
            {
                return Color.Red;
            }
            else
            {
                return Color.Green;
            }
        }

        /// <summary>
        /// The season and region percentages stack. Example: a cost of 40 with a season of 50%
        /// gives 20, then a region of 150% gives 30. Integer division truncates after each step.
        /// </summary>
        internal int GetPriceForItem(int defaultPrice, int currentRegion)
        {
            int finaleValue = defaultPrice;

            // CURRENT_SEASON values 1..4 map to indices 0..3; any other value skips the season
            // step and keeps the base cost.
            if (SeasonSpriteManager.CURRENT_SEASON > 0 && SeasonSpriteManager.CURRENT_SEASON < 5)
            {
                finaleValue = defaultPrice * prices[SeasonSpriteManager.CURRENT_SEASON - 1] / 100;
            }
            // Region 0 reads index 4, the editor's Vale column, up to region 5 at index 9. A
            // larger region fails this check, and the season result is returned unchanged.
            if (prices.Length > currentRegion + 4)
            {
                finaleValue = finaleValue * prices[currentRegion + 4] / 100;
            }

            return finaleValue;
        }
    }

    /// <summary>
    /// Typing without Ctrl always goes into the name filter, so every shortcut here uses Ctrl,
    /// NumPad keys or the mouse wheel.
    /// </summary>
    class Editor_Price : EditorMode
    {
        private int itemOffset;
        private int itemIDAtMouse = -1;
        /// <summary>
        /// Set each DrawOverlay from the heading under the mouse, falling back to Default, whose
        /// edits change the item's base Cost.
        /// </summary>
        private PriceColumn currentColumn = PriceColumn.Default;
        private PriceColumn mouseOverColumn = PriceColumn.Default;
        /// <summary>
        /// Unfiltered copy of EAItems taken when the editor is created; filteredList is rebuilt
        /// from it.
        /// </summary>
        List<PickupableObject> orderedList = new List<PickupableObject>();
        List<PickupableObject> filteredList = new List<PickupableObject>();
        private bool oncolumnheading = false;
        private string textFilter = "";
        /// <summary>
        /// Percentage step per edit, so a modifier moves 100, 125, 150 and so on.
        /// </summary>
        private int percentInterval = 25;

        public Editor_Price()
        {
            IsMainViewVisible = false;
            for (int i = 0; i < LootManager.EAItems.Count; i++)
            {
                orderedList.Add(LootManager.EAItems[i]);
            }
            RefreshFilteredList();
        }


        private void RefreshFilteredList()
        {
            filteredList.Clear();
            // Rebuilding returns to the top, since the old offset may exceed the new count.
            itemOffset = 0;
            for (int i = 0; i < orderedList.Count; i++)
            {
                // An empty filter matches everything; otherwise the name must contain the text,
                // ignoring case, so "ber" matches "Blueberry".
                if (textFilter == "" || orderedList[i].Name.IndexOf(textFilter, System.StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    filteredList.Add(orderedList[i]);
                }
            }

            filteredList.Sort((setA, setB) => setA.Name.CompareTo(setB.Name));
        }

        public override void Update()
        {
            // The filter takes typing all the time, so Escape is read here: ExitModeCheck ignores
            // it while text is being input.
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                Finished = true;
            }

            // With Ctrl held, keys go to shortcuts and the filter ignores typing that frame.
            if (BaseGame.IsCtrlDown())
            {
                if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.S))
                {
                    // Base Cost edits live in the item data, so the item files are saved along
                    // with the percentage table.
                    LootManager.SaveItemFiles();
                    PriceData.SavePriceData();
                }
            }
            else
            {
                // Text input is turned on again every frame it is needed; Cleanup turns it off
                // when the mode ends.
                BaseGame.IsInputtingText = true;
                bool changed;
                textFilter = BaseGame.CheckForTextInput(textFilter, out changed);
                if (changed)
                {
                    RefreshFilteredList();
                }
            }
            // The plain wheel scrolls five rows. Scrolling down moves only while the offset is
            // below Count - 6, and scrolling up snaps to 0 from 5 or below.
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && !BaseGame.IsShiftDown() && itemOffset < filteredList.Count - 6)
            {
                itemOffset += 5;
            }

            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && !BaseGame.IsShiftDown())
            {
                if (itemOffset > 5)
                {
                    itemOffset -= 5;
                }
                else
                {
                    itemOffset = 0;
                }
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Home))
            {
                itemOffset = 0;
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.End))
            {
                // Clamped at 0 so an empty list does not make the offset negative.
                itemOffset = System.Math.Max(0, filteredList.Count - 1);
            }

            if (itemIDAtMouse != -1)
            {
                if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.NumPad8)
                    || (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && BaseGame.IsShiftDown()))
                {
                    // The Default column changes the base Cost by 1. Every other column maps to
                    // prices index column minus 1, so Spring is 0 and Pinehaven is 9.
                    switch (currentColumn)
                    {
                        case PriceColumn.Default:
                            LootManager.FullItemLookup[itemIDAtMouse].Cost++;
                            break;
                        case PriceColumn.Spring:
                        case PriceColumn.Summer:
                        case PriceColumn.Autumn:
                        case PriceColumn.Winter:
                        case PriceColumn.Vale:
                        case PriceColumn.Summerdown:
                        case PriceColumn.Mellowfields:
                        case PriceColumn.Woemarsh:
                        case PriceColumn.Deepstone:
                        case PriceColumn.Pinehaven:
                            ValueChange(itemIDAtMouse, (int)currentColumn - 1, percentInterval);
                            break;
                    }
                }

                if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.NumPad2)
                    || (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && BaseGame.IsShiftDown()))
                {
                    switch (currentColumn)
                    {
                        case PriceColumn.Default:
                            // The base cost stops at 0.
                            if (LootManager.FullItemLookup[itemIDAtMouse].Cost > 0)
                            {
                                LootManager.FullItemLookup[itemIDAtMouse].Cost--;
                            }
                            break;
                        case PriceColumn.Spring:
                        case PriceColumn.Summer:
                        case PriceColumn.Autumn:
                        case PriceColumn.Winter:
                        case PriceColumn.Vale:
                        case PriceColumn.Summerdown:
                        case PriceColumn.Mellowfields:
                        case PriceColumn.Woemarsh:
                        case PriceColumn.Deepstone:
                        case PriceColumn.Pinehaven:
                            ValueChange(itemIDAtMouse, (int)currentColumn - 1, -percentInterval);
                            break;
                    }
                }
            }
        }

        private void ValueChange(int ID, int setting, int change)
        {
            if (!PriceData.PriceLookups.ContainsKey(ID))
            {
                // An item with no entry first gets all-100 values, so its first step gives 125 or
                // 75.
                PriceData.PriceLookups.Add(ID, new PriceValue());
            }

            PriceData.PriceLookups[ID].prices[setting] += change;
            // Only a lower bound is kept: 25 minus 25 gives 0, a further step stays at 0, and
            // increases have no limit.
            if (PriceData.PriceLookups[ID].prices[setting] < 0)
            {
                PriceData.PriceLookups[ID].prices[setting] = 0;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.BlanchedAlmond);

            itemIDAtMouse = -1;
            int headingY = 30;
            int columnX = 400;
            int columnOffset = 150;

            // Each frame starts from Default and no hovered row; DrawHeading and the row loop
            // below set the current values.
            currentColumn = PriceColumn.Default;
            oncolumnheading = false;

            game.DrawStyledString("Filter:" + textFilter, new Vector2(10), TextStyleEnum.PROMPT_STYLE);
            // Draws one heading per PriceColumn value 0..10, using the enum name as its text, 150
            // pixels apart from x 400, so Default covers 400 to 550 and Pinehaven 1900 to 2050.
            for (int i = 0; i <= (int)PriceColumn.Pinehaven; i++)
            {
                DrawHeading(game, ((PriceColumn)i).ToString(), columnX, columnX + columnOffset, headingY, (PriceColumn)i);
                columnX += columnOffset;
            }

            Rectangle itemRectangle = new Rectangle(50, 100, BaseGame.GameWindowWidth - 110, 40);

            for (int i = itemOffset; i < filteredList.Count; i++)
            {
                game.DrawColoredRectangle(itemRectangle, itemRectangle.Intersects(BaseGame.mouseInput.MousePosition) ? Color.SlateGray : Color.Black);
                if (itemRectangle.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    itemIDAtMouse = filteredList[i].UniqueID;
                }
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, itemRectangle.Location - new Point(0, 4), itemRectangle.Width);
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(itemRectangle.X, itemRectangle.Bottom - 4), itemRectangle.Width);
                game.DrawString(filteredList[i].Name, new Vector2(itemRectangle.X + 55, itemRectangle.Y + 10), Color.White);
                // Base cost and star rating sit under the Default heading. The ten adjusted prices
                // start at 650, inside the Spring heading, and step by 150 so each stays under its
                // column.
                game.DrawString(filteredList[i].Cost + "b", new Vector2(500, itemRectangle.Y + 14), Color.White);
                game.DrawString(filteredList[i].StarRating + "*", new Vector2(560, itemRectangle.Y + 14), Color.White);

                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(filteredList[i].spriteIdx), new Vector2(itemRectangle.X + 10, itemRectangle.Y + 10), Color.White);

                for (int k = 0; k < PriceValue.PRICE_POINTS; k++)
                {
                    DrawPriceLookup(game, new Vector2(650 + (k * 150), itemRectangle.Y + 14), filteredList[i].UniqueID, k, filteredList[i].Cost);
                }

                itemRectangle.Y += itemRectangle.Height;
                // Stops once the next row would pass the bottom edge of the window.
                if (itemRectangle.Bottom > BaseGame.GameWindowHeight)
                {
                    break;
                }
            }

        }

        internal override void Cleanup()
        {
            base.Cleanup();
            // Text input is switched off on exit, since Update turns it on each frame.
            BaseGame.IsInputtingText = false;
        }

        private void DrawPriceLookup(BaseGame game, Vector2 startpos, int itemID, int setting, int defaultPrice)
        {
            int priceValue = defaultPrice;

            if (PriceData.PriceLookups.ContainsKey(itemID))
            {
                // The stored percentage is drawn in small text above the price, colored by
                // GetColorForSetting.
                game.DrawSmallString(PriceData.PriceLookups[itemID].prices[setting] + "%", new Vector2(startpos.X, startpos.Y - 10), PriceData.PriceLookups[itemID].GetColorForSetting(setting));
                // Computed as cost / 100 × percent, truncated: a cost of 7 at 75% gives 5.25 and
                // shows 5b. Items without an entry show the base cost and no percentage.
                priceValue = (int)((defaultPrice / 100.0) * PriceData.PriceLookups[itemID].prices[setting]);
            }

            game.DrawString(priceValue.ToString() + "b", startpos, Color.White);
        }

        private void DrawHeading(BaseGame game, string text, int startx, int endx, int starty, PriceColumn column)
        {
            // Only X is tested, with strict bounds, so a mouse exactly on a boundary selects no
            // heading and the column stays Default.
            if (BaseGame.mouseInput.MousePosition.X > startx && BaseGame.mouseInput.MousePosition.X < endx)
            {
                currentColumn = column;
                UI_Helpers.DrawHighlightedHeading(game, text, new Point(startx, starty));
                // oncolumnheading is set only when the mouse is also within the 55 pixels below
                // the heading's top.
                if (BaseGame.mouseInput.MousePosition.Y > starty && BaseGame.mouseInput.MousePosition.Y < starty + 55)
                {
                    oncolumnheading = true;
                }
            }
            else
            {
                UI_Helpers.DrawHeading(game, text, new Point(startx, starty));
            }

        }

        /// <summary>
        /// Values 1..10 correspond to prices indices 0..9, and the heading loop relies on Pinehaven
        /// being the last value.
        /// </summary>
        private enum PriceColumn
        {
            Default,
            Spring,
            Summer,
            Autumn,
            Winter,
            Vale,
            Summerdown,
            Mellowfields,
            Woemarsh,
            Deepstone,
            Pinehaven
        }
    }
}
