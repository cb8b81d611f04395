/*
 * Keeps six small point values per item ID, loaded from and saved to OfferingData.txt in the data
 * folder, and provides an editor screen for the goddess-food items. Each file line holds the item
 * ID followed by its values, comma separated. The editor's DrawOverlay records which row and
 * heading column the mouse is over, and the next Update uses those to raise or lower that one
 * value, kept within -3..3. Ctrl+S writes the whole table back, and the background color shows
 * whether edits are unsaved.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TopDownEditor
{
    class OfferingData
    {
        /// <summary>
        /// Null until LoadOfferingData runs; entries the editor adds stay only in memory until
        /// SaveOfferingData.
        /// </summary>
        public static Dictionary<int, OfferingValue> OfferingLookups;

        public static void LoadOfferingData()
        {
            // Loading always starts from an empty table, so a second call discards unsaved edits;
            // a missing file leaves the table empty.
            OfferingLookups = new Dictionary<int, OfferingValue>();

            string path = Path.Combine(BaseGame.DataPath, "OfferingData.txt");

            if (File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    string readline;

                    while ((readline = sr.ReadLine()) != null)
                    {
                        string[] split = readline.Split(',');

                        // The first field is the key, and Dictionary.Add throws if the file holds
                        // the same ID twice. The whole split array, key included, goes to the
                        // constructor, which skips index 0.
                        OfferingLookups.Add(UtilityFunctions.ParseInt(split[0]), new OfferingValue(split));
                    }
                }
            }

        }

        public static void SaveOfferingData()
        {
            string path = Path.Combine(BaseGame.DataPath, "OfferingData.txt");

            // Overwrites the file with one line per entry, in the dictionary's enumeration order.
            using (StreamWriter textWriter = new StreamWriter(path))
            {
                foreach (KeyValuePair<int, OfferingValue> kvp in OfferingLookups)
                {
                    textWriter.WriteLine(kvp.Key + "," + kvp.Value.GetStringToSave());
                }
            }

            BaseGame.AddBanner("Saved offering data");
        }
    }

    class OfferingValue
    {
        /// <summary>
        /// Static and mutable: each goddess array takes its length from this value when the object
        /// is created, and the editor's separate GODDESS_COUNT also expects six.
        /// </summary>
        public static int PRICE_POINTS = 6;
        public int[] goddess = new int[PRICE_POINTS];

        /// <summary>
        /// A fresh entry gives 1 point for every goddess, the same value the editor shows for items
        /// that have no entry.
        /// </summary>
        public OfferingValue()
        {
            for (int i = 0; i < goddess.Length; i++)
            {
                goddess[i] = 1;
            }
        }

        public OfferingValue(string[] split)
        {
            for (int i = 0; i < goddess.Length; i++)
            {
                // Fields after the key fill the array in order, and missing ones default to 1. The
                // line "12,3,-1" gives 3, -1, 1, 1, 1, 1; fields past the sixth value are ignored.
                if (split.Length > i + 1)
                {
                    goddess[i] = UtilityFunctions.ParseInt(split[i + 1]);
                }
                else
                {
                    goddess[i] = 1;
                }

            }
        }

        /// <summary>
        /// Joins only the values, with no trailing comma; the caller writes the key in front so the
        /// line reads back through the string[] constructor.
        /// </summary>
        internal StringBuilder GetStringToSave()
        {
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < goddess.Length; i++)
            {
                builder.Append(goddess[i]);
                if (i < goddess.Length - 1)
                {
                    builder.Append(",");
                }
            }
            return builder;
        }

        /// <summary>
        /// Colors a value by its sign: zero is white, negative red, positive green. setting must be
        /// within 0..5.
        /// </summary>
        internal Color GetColorForSetting(int setting)
        {
            if (goddess[setting] == 0)
            {
                return Color.White;
            }
            else if (goddess[setting] < 0)
            {
                return Color.Red;
            }
            else
            {
                return Color.Green;
            }
        }
    }

    /// <summary>
    /// Edits happen in Update but act on the row and column that the previous DrawOverlay found
    /// under the mouse.
    /// </summary>
    class Editor_OfferingWorth : EditorMode
    {
        private int itemOffset;
        /// <summary>
        /// -1 means no row is under the mouse; DrawOverlay resets it every frame, and Update edits
        /// only when it holds an item ID.
        /// </summary>
        private int itemIDAtMouse = -1;
        /// <summary>
        /// Reset to Druida at the start of every DrawOverlay and then replaced by the heading the
        /// mouse is horizontally over. With the mouse outside all headings, edits go to Druida.
        /// </summary>
        private Goddess currentColumn = Goddess.Druida;
        private const int GODDESS_COUNT = 6;
        private List<PickupableObject> filteredList = new List<PickupableObject>();
        private int percentInterval = 1;
        private bool saved = true;

        public Editor_OfferingWorth()
        {
            IsMainViewVisible = false;

            for (int i = 0; i < LootManager.EAItems.Count; i++)
            {
                // The list is built once from the items passing the GODDESS_FOOD filter and is
                // sorted by name.
                if (Component_Inventory.MatchesFilter(LootManager.EAItems[i], FilterForItems.GODDESS_FOOD, false))
                {
                    filteredList.Add(LootManager.EAItems[i]);
                }
            }

            filteredList.Sort((setA, setB) => setA.Name.CompareTo(setB.Name));
        }

        public override void Update()
        {
            ExitModeCheck();

            // The plain wheel scrolls five rows at a time. Scrolling down moves only while the
            // offset is below Count - 6: with 20 items it goes 0, 5, 10, 15 and then stops,
            // because 15 is not below 14.
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && !BaseGame.IsShiftDown() && itemOffset < filteredList.Count - GODDESS_COUNT)
            {
                itemOffset += GODDESS_COUNT - 1;
            }

            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && !BaseGame.IsShiftDown())
            {
                // Scrolling up subtracts five while the offset is above five and otherwise snaps
                // to the top, so the offset never goes negative.
                if (itemOffset > GODDESS_COUNT - 1)
                {
                    itemOffset -= GODDESS_COUNT - 1;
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
                itemOffset = filteredList.Count - 1;
            }

            if (itemIDAtMouse != -1)
            {
                // Shift with the wheel, or NumPad 8 and 2, changes the hovered item's value in the
                // current column. Shift is what separates this from the plain scrolling above.
                if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.NumPad8)
                    || (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && BaseGame.IsShiftDown()))
                {
                    ValueChange(itemIDAtMouse, (int)currentColumn, percentInterval);
                }

                if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.NumPad2)
                    || (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && BaseGame.IsShiftDown()))
                {
                    ValueChange(itemIDAtMouse, (int)currentColumn, -percentInterval);
                }
            }


            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.S) && BaseGame.IsCtrlDown())
            {
                // Saves every entry in the table, including default entries created just by
                // hovering over rows.
                OfferingData.SaveOfferingData();
                saved = true;
            }
        }

        private void ValueChange(int ID, int setting, int change)
        {
            // A default entry is created first, so the change applies to 1, the value shown for
            // items without an entry.
            if (!OfferingData.OfferingLookups.ContainsKey(ID))
            {
                OfferingData.OfferingLookups.Add(ID, new OfferingValue());
            }

            OfferingData.OfferingLookups[ID].goddess[setting] += change;
            // Marked unsaved even when the clamp below undoes the change.
            saved = false;

            // At 3, a further +1 makes 4, which is clamped back to 3.
            if (OfferingData.OfferingLookups[ID].goddess[setting] < -3)
            {
                OfferingData.OfferingLookups[ID].goddess[setting] = -3;
            }

            if (OfferingData.OfferingLookups[ID].goddess[setting] > 3)
            {
                OfferingData.OfferingLookups[ID].goddess[setting] = 3;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            // BlanchedAlmond while saved, PaleVioletRed after any edit.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, saved ? Color.BlanchedAlmond : Color.PaleVioletRed);

            itemIDAtMouse = -1;
            int headingY = 30;
            int columnX = 400;
            int columnOffset = 150;

            currentColumn = Goddess.Druida;

            // Headings start at x 400 and are 150 wide, so Naida covers 400 to 550 and Druida 550
            // to 700, up to Morvenna at 1150 to 1300. Each row's points are drawn at 500 + k *
            // 150, where k is the array index.
            DrawHeading(game, "Naida", columnX, columnX + columnOffset, headingY, Goddess.Naida);
            columnX += columnOffset;
            DrawHeading(game, "Druida", columnX, columnX + columnOffset, headingY, Goddess.Druida);
            columnX += columnOffset;
            DrawHeading(game, "Freyl", columnX, columnX + columnOffset, headingY, Goddess.Freyl);
            columnX += columnOffset;
            DrawHeading(game, "Hyalis", columnX, columnX + columnOffset, headingY, Goddess.Hyalis);
            columnX += columnOffset;
            DrawHeading(game, "Aurore", columnX, columnX + columnOffset, headingY, Goddess.Aurore);
            columnX += columnOffset;
            DrawHeading(game, "Morvenna", columnX, columnX + columnOffset, headingY, Goddess.Morvenna);


            Rectangle itemRectangle = new Rectangle(50, 100, BaseGame.GameWindowWidth - 110, 40);

            for (int i = itemOffset; i < filteredList.Count; i++)
            {
                game.DrawColoredRectangle(itemRectangle, itemRectangle.Intersects(BaseGame.mouseInput.MousePosition) ? Color.SlateGray : Color.Black);
                if (itemRectangle.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    itemIDAtMouse = filteredList[i].UniqueID;

                    // Hovering a row adds a default entry for that item, so the next save writes
                    // it even if it was never edited.
                    if (!OfferingData.OfferingLookups.ContainsKey(itemIDAtMouse))
                    {
                        OfferingData.OfferingLookups.Add(itemIDAtMouse, new OfferingValue());
                    }
                }
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, itemRectangle.Location - new Point(0, 4), itemRectangle.Width);
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(itemRectangle.X, itemRectangle.Bottom - 4), itemRectangle.Width);
                game.DrawString(filteredList[i].Name, new Vector2(itemRectangle.X + 55, itemRectangle.Y + 10), Color.White);

                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(filteredList[i].spriteIdx), new Vector2(itemRectangle.X + 10, itemRectangle.Y + 10), Color.White);

                for (int k = 0; k < GODDESS_COUNT; k++)
                {
                    DrawPointsLookup(game, new Vector2(500 + (k * 150), itemRectangle.Y + 14), filteredList[i].UniqueID, k, 1);
                }

                // Drawing stops before a row would pass the window bottom. With a 720-pixel
                // window, the rows at y 100 to 660 are drawn (15 rows), and the row at 700 is not.
                itemRectangle.Y += itemRectangle.Height;
                if (itemRectangle.Bottom > BaseGame.GameWindowHeight)
                {
                    break;
                }
            }

        }

        private void DrawPointsLookup(BaseGame game, Vector2 startpos, int itemID, int setting, int defaultPrice)
        {
            // Items with no entry show defaultPrice, which the caller passes as 1 to match
            // OfferingValue's default.
            int priceValue = defaultPrice;

            if (OfferingData.OfferingLookups.ContainsKey(itemID))
            {
                priceValue = OfferingData.OfferingLookups[itemID].goddess[setting];
            }


            game.DrawString(priceValue.ToString() + "pts", startpos, Color.White);
        }

        private void DrawHeading(BaseGame game, string text, int startx, int endx, int starty, Goddess column)
        {
            // Only X is tested, with strict bounds. The column is therefore selected anywhere down
            // the screen, and a mouse exactly on a boundary such as x 550 selects neither
            // neighbor.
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
