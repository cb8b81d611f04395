/*
 * Builds a scrolling table with a row of clickable column headings and rows of typed cells that
 * can be re-sorted by any column. DataTable sets up the columns: it turns heading ratios into
 * pixel widths and creates the header cells and a scroll box. AddRow then creates a DataRow inside
 * that scroll box and one Data cell per column type. Each Data cell reads the table's column
 * widths to place itself and builds its own labels or item image from its type and the row's
 * override. Clicking a heading calls Sort, which merge-sorts the row list using each row's
 * SortValue or SortString for that column index and then restacks the rows every 18 pixels.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using static MonoProtoFramework.Sort;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI
{
    internal class DataTable : UIElementBase
    {
        /// <summary>
        /// The column kind decides what a cell draws and whether sorting compares its text
        /// (PickupableObject, String) or its numeric Value (all others).
        /// </summary>
        public enum DataType
        {
            PickupableObject,
            Number,
            NumberChange,
            Brass,
            String
        }

        /// <summary>
        /// Lets a whole row swap the normal item-name lookup in PickupableObject cells for fixed or
        /// sim-based text.
        /// </summary>
        public enum RowOverrides
        {
            None,
            Salary,
            WorkerLeft,
            AnimalSale,
            Ailment,
            Tips
        }

        /// <summary>
        /// A row is created inside the table's scroll box, and its Data cells hang off its offseter
        /// child so they can be nudged together.
        /// </summary>
        internal class DataRow : UIElementBase
        {
            /// <summary>
            /// Parent of every cell in the row; Update moves it down by one pixel while the row is
            /// held down, which shifts all the cells at once.
            /// </summary>
            public UIElementBase offseter;
            /// <summary>
            /// Indexed by column, because each Data cell adds itself in creation order and takes
            /// its column from the count at that moment.
            /// </summary>
            public List<Data> data { get; private set; }

            private int targetOffset;
            private float offset;
            public RowOverrides RowOverride { get; private set; }


            private UIFeature_Pressable pressable;

            /// <summary>
            /// The Y position uses the row count before this row is added, so the nth row lands at
            /// n*18. Width is the table width minus 16, the same base the column widths are
            /// computed from. The table's scroll box must already exist, which Init guarantees
            /// before any AddRow.
            /// </summary>
            public DataRow(DataTable parent, bool selectable, Action clicked, RowOverrides rowOverride)  : base(parent.scrollable, new Rectangle(0, parent.rows.Count * 18, parent.Offset.Width - 16, 18), selectable)
            {
                RowOverride = rowOverride;
                parent.rows.Add(this);
                data = new List<Data>(parent.dataTypes.Count);
                offset = Offset.Y;
                targetOffset = (int)offset;
                if (clicked != null)
                {
                    pressable = AddFeature(new UIFeature_Pressable(this)) as UIFeature_Pressable;
                    pressable.Clicked += clicked;
                }

                offseter = new UIEmpty(this, new Rectangle(0, 0, Offset.Width, Offset.Height));
            }

            /// <summary>
            /// The key is the sort column index as a string, as ApplySort passes it. A column the
            /// row lacks sorts as 0; for example, a fake row has one cell, so sorting by column 2
            /// gives it 0.
            /// </summary>
            public override float SortValue(string key)
            {
                int x = key.ParseInt();
                return x < data.Count ? data[x].Value : 0;
            }

            /// <summary>
            /// Same key rule as SortValue, but a missing column yields null instead of 0.
            /// </summary>
            public override string SortString(string key)
            {
                int x = key.ParseInt();
                return x < data.Count ? data[x].StringValue : null;
            }

            public void SetTargetOffset(int targetOffset)
            {
                this.targetOffset = targetOffset;
            }

            /// <summary>
            /// Rebuilds the cell in place with new text and keeps its original column type; column
            /// must be an existing index in data.
            /// </summary>
            public void SetData(int column, string stringData, UILabel.TextHAlignments align = UILabel.TextHAlignments.Left)
            {
                data[column].SetData(stringData, align);
            }

            /// <summary>
            /// The row only has a pressable when a click action was given, so non-clickable rows
            /// never shift.
            /// </summary>
            protected override void Update()
            {
                if (pressable?.State == UIFeature_Pressable.States.LeftDown)
                {
                    offseter.Offset.Y = 1;
                }
                else
                {
                    offseter.Offset.Y = 0;
                }
            }
        }

        /// <summary>
        /// One table cell whose position, width and contents are all derived in Init from the
        /// table's column widths and the cell's type.
        /// </summary>
        internal class Data : UIElementBase
        {
            private DataTable table;
            private DataRow row;
            private DataType type;
            private int column;
            /// <summary>
            /// The numeric sort key; it is only assigned when a number is supplied, so a rebuild
            /// through SetData leaves it unchanged.
            /// </summary>
            public int Value { get; private set; }
            /// <summary>
            /// The text sort key, replaced by the shown name for item and override cells.
            /// </summary>
            public string StringValue { get; private set; }

            /// <summary>
            /// The column is taken before Init adds this cell to the row, so cells must be created
            /// in column order. The width starts at 0 and is set in Init.
            /// </summary>
            public Data(DataTable table, DataRow row, DataType type, int? number) : base(row.offseter, new Rectangle(0, 0, 0, 18))
            {
                column = row.data.Count;
                Init(table, row, type, number);
            }

            public Data(DataTable table, DataRow row, DataType type, string str) : base(row.offseter, new Rectangle(0, 0, 0, 18))
            {
                column = row.data.Count;
                Init(table, row, type, str: str);
            }

            /// <summary>
            /// Destroys the current labels and images and reruns Init without a number, so the
            /// previous Value stays as the sort key.
            /// </summary>
            public void SetData(string stringData, UILabel.TextHAlignments? align)
            {
                foreach (var element in children.ToArray())
                {
                    element.Destroy();
                }
                Init(table, row, type, str: stringData, align: align);
            }

            /// <summary>
            /// Shared by both constructors and by SetData.
            /// </summary>
            private void Init(DataTable table, DataRow row, DataType type, int? number = null, string str = null, UILabel.TextHAlignments? align = null)
            {
                this.table = table;
                this.row = row;
                this.type = type;
                // The X position is the sum of the widths of all earlier columns; with widths 100,
                // 50 and 50, column 2 sits at X 150 and is 50 wide.
                int x = 0;
                for (int i = 0; i < column; ++i)
                {
                    x += table.actualColumnWidths[i];
                }
                Offset.X = x;
                Offset.Width = table.actualColumnWidths[column];

                if (number != null)
                {
                    Value = (int)number;
                }
                StringValue = str;
                // Prevents a rebuild from SetData from adding the same cell to the row a second
                // time.
                if (!row.data.Contains(this))
                {
                    row.data.Add(this);
                }

                switch (type)
                {
                    case DataType.PickupableObject:
                        {
                            // Starts 16 pixels in, leaving room for the item image added below
                            // when one is found.
                            var name = new UILabel(this, "", new Rectangle(16, 0, Offset.Width, 16)) { TruncateWithEllipsis = true };
                            switch (row.RowOverride)
                            {
                                case RowOverrides.Salary:
                                    name.SetText(TextManager.Get("UI_Table_Salary"));
                                    StringValue = name.RawText;
                                    break;
                                case RowOverrides.Tips:
                                    name.SetText(TextManager.Get("UI_Table_Tips"));
                                    StringValue = name.RawText;
                                    break;
                                // This case and the next two read number.Value, so they need a
                                // non-null number, which holds for rows added through AddRow with
                                // a value in this column.
                                case RowOverrides.WorkerLeft:
                                    SimManager.PermanentSimLookup.TryGetValue(number.Value, out var sim);
                                    name.SetText(TextManager.Get("UI_Table_Quit") + (sim == null ? TextManager.Get("Unknown") : sim.Name));
                                    StringValue = name.RawText;
                                    break;
                                case RowOverrides.AnimalSale:
                                    SimManager.PermanentSimLookup.TryGetValue(number.Value, out var sim2);
                                    name.SetText(sim2 == null ? TextManager.Get("UI_Table_AnimalSale") : sim2.Name);
                                    StringValue = name.RawText;
                                    break;
                                // Tries an ailment id first and falls back to an item id. If
                                // neither matches, the name stays empty and StringValue keeps the
                                // passed string.
                                case RowOverrides.Ailment:
                                    if (GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(number.Value) != null)
                                    {
                                        name.SetText(GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(number.Value).GetName());
                                        StringValue = name.RawText;
                                    }
                                    else if (LootManager.FullItemLookup.ContainsKey(number.Value))
                                    {
                                        var item2 = LootManager.FullItemLookup[number.Value];

                                        var image2 = new UIPickupableObject(this, item2);
                                        image2.DrawStars = false;
                                        image2.DrawQuantity = UIPickupableObject.NumberModes.None;
                                        name.SetText(LootManager.FullItemLookup[number.Value].Name);
                                        StringValue = item2.Name;
                                    }
                                    break;
                                default:
                                    // These negative values are matched before the item lookup and
                                    // each shows a fixed text key instead of an item.
                                    switch (number)
                                    {
                                        case -8:
                                            name.SetText(TextManager.Get("UI_Table_Patient"));
                                            StringValue = name.RawText;
                                            break;
                                        case -9:
                                            name.SetText(TextManager.Get("UI_Table_Placebo"));
                                            StringValue = name.RawText;
                                            break;
                                        case -3:
                                            name.SetText(TextManager.Get("UI_Table_MissingOrder"));
                                            StringValue = name.RawText;
                                            break;
                                        case -5:
                                            name.SetText(TextManager.Get("UI_Table_NoSale"));
                                            StringValue = name.RawText;
                                            break;
                                        case -7:
                                            name.SetText(TextManager.Get("UI_Table_NoService"));
                                            StringValue = name.RawText;
                                            break;
                                        case -6:
                                            name.SetText(TextManager.Get("UI_Table_Decline"));
                                            StringValue = name.RawText;
                                            break;
                                        default:
                                            // Any other number that is not a known item id leaves
                                            // an empty name, and StringValue stays as passed, null
                                            // for numeric cells.
                                            if (number != null && LootManager.FullItemLookup.ContainsKey(number.Value))
                                            {
                                                var item = LootManager.FullItemLookup[number.Value];

                                                var image = new UIPickupableObject(this, item);
                                                image.DrawStars = false;
                                                image.DrawQuantity = UIPickupableObject.NumberModes.None;
                                                name.SetText(LootManager.FullItemLookup[number.Value].Name);
                                                StringValue = item.Name;
                                            }
                                            break;
                                    }
                                    break;
                            }
                        }
                        break;
                    case DataType.String:
                        {
                            // A centered label is anchored at the cell's midpoint; any other
                            // alignment starts at the left edge.
                            new UILabel(this,
                            str,
                            new Point(align == UILabel.TextHAlignments.Center ? Offset.Width / 2 : 0, 0),
                            align: align ?? UILabel.TextHAlignments.Left);
                        }
                        break;
                    case DataType.Number:
                    case DataType.NumberChange:
                    case DataType.Brass:
                        {
                            string text;
                            switch (type)
                            {
                                case DataType.NumberChange:
                                    // Positive changes get a leading "+"; zero and negatives use
                                    // the plain number, and a missing number shows nothing. For
                                    // example, 5 shows as "+5" and -5 as "-5".
                                    text = number != null
                                        ? ((int)number > 0
                                            ? StringCache.GetPrepend("+", number.Value)
                                            : StringCache.Get((int)number))
                                        : "";
                                    break;
                                case DataType.Brass:
                                    // Brass cells read number.Value, so they require a number.
                                    text = StringCache.GetPrepend(LabelHelper.BRASS, number.Value);
                                    break;
                                default:
                                    text = number != null ? StringCache.Get(number.Value) : "";
                                    break;
                            }
                            
                            Color? color = null;
                            // Only a nonzero change gets a color: one color for positive values
                            // and another for negative ones.
                            if (type == DataType.NumberChange)
                            {
                                if (number != 0)
                                {
                                    color = number > 0
                                        ? new Color(34, 177, 76)
                                        : new Color(237, 28, 36);
                                }
                            }

                            // Colored labels use the Header2 style, whose color is then locked to
                            // the chosen one; all other labels use Header2_Floyd.
                            var label = new UILabel(this, text, Point.Zero,
                                style: color != null ? TextStyleEnum.Header2 : TextStyleEnum.Header2_Floyd,
                                align: align ?? UILabel.TextHAlignments.Center)
                                .Align(Aligns.Right);

                            if (color != null)
                                label.LockCustomColor = color;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// True means ascending. It resets to false (descending) whenever a different column is
        /// chosen.
        /// </summary>
        private bool sortDirection;
        private int sortColumn;
        private List<DataType> dataTypes;
        private List<DataRow> rows;
        private List<UILabel> topLabels;
        private List<UIFeature_Pressable> topPressables;
        public int RowCount => rows.Count;
        /// <summary>
        /// Pixel width of each column, filled in Init and read by every Data cell to find its X and
        /// width.
        /// </summary>
        private int[] actualColumnWidths;
        private UIScrollableBox scrollable;
        private bool selectableRows;

        /// <summary>
        /// Gives every heading the same weight of 1, so the columns share the width equally.
        /// </summary>
        public DataTable(UIElementBase parent, Rectangle rect, List<string> headings, List<DataType> columns, bool selectableRows) : base(parent, rect, false)
        {
            var ratios = new List<KeyValuePair<string, float>>(headings.Count);
            foreach (var heading in headings)
            {
                ratios.Add(new KeyValuePair<string, float>(heading, 1));
            }

            Init(rect, ratios, columns, selectableRows);
        }

        public DataTable(UIElementBase parent, Rectangle rect, List<KeyValuePair<string, float>> headingsRatio, List<DataType> columns, bool selectableRows) : base(parent, rect, false)
        {
            Init(rect, headingsRatio, columns, selectableRows);
        }

        /// <summary>
        /// The headings list and the column types are expected to have the same length, since cells
        /// index actualColumnWidths by their column.
        /// </summary>
        private void Init(Rectangle rect, List<KeyValuePair<string, float>> headingsRatio, List<DataType> columns, bool selectableRows)
        {
            this.selectableRows = selectableRows;
            dataTypes = new List<DataType>(columns.Count);
            dataTypes.AddRange(columns);
            topLabels = new List<UILabel>(columns.Count);
            topPressables = new List<UIFeature_Pressable>(columns.Count);

            actualColumnWidths = new int[headingsRatio.Count];
            float sum = 0;
            foreach (var column in headingsRatio)
            {
                sum += column.Value;
            }

            int offsetX = 0;
            for (int i = 0; i < headingsRatio.Count; ++i)
            {
                // Widths are truncated to whole pixels. With a table 316 wide and ratios 2, 1 and
                // 1, the 300 usable pixels split into 150, 75 and 75.
                float ratio = headingsRatio[i].Value / sum;
                int width = (int)((Offset.Width - 16) * ratio);
                actualColumnWidths[i] = width;
                var td = new UIEmpty(this, new Rectangle(offsetX, 0, width, 18)) { Selectable = true };
                var label = new UILabel(td, "", new Rectangle(0, 0, td.Offset.Width, td.Offset.Height),
                                UILabel.TextHAlignments.Center,
                                style: TextStyleEnum.Header2_Floyd,
                                bold: true) { TruncateWithEllipsis = true };
                label.SetText(headingsRatio[i].Key);
                var pressable = td.AddFeature(new UIFeature_Pressable(td)) as UIFeature_Pressable;
                // Copying the loop index gives each heading's click handler its own column instead
                // of the final value of i.
                int column = i;
                pressable.Clicked += delegate { Sort(column); };
                topLabels.Add(label);
                topPressables.Add(pressable);

                offsetX += width;
            }

            rows = new List<DataRow>(32);
            // Placed under the 18-pixel heading row and filling the rest of the table's height;
            // all rows are parented to it.
            scrollable = new UIScrollableBox(this, new Rectangle(0, 18, rect.Width, rect.Height - 18), UINineSlice.Types.Invisible, true, true, 18, true, ScrollBar.Styles.Paper);
        }

        public DataRow GetRow(int index)
        {
            return rows[index];
        }

        /// <summary>
        /// Header cells are plain UIEmpty elements with a pressable, so the 1-pixel press offset of
        /// their label is applied here each update.
        /// </summary>
        protected override void Update()
        {
            // custom push since a button isn't holding it
            for (int i = 0; i < topPressables.Count; i++)
            {
                if (topPressables[i].State == UIFeature_Pressable.States.LeftDown)
                {
                    topLabels[i].Offset.Y = topLabels[i].OriginalOffset.Y + 1;
                }
                else
                {
                    topLabels[i].Offset.Y = topLabels[i].OriginalOffset.Y;
                }
            }
        }

        /// <summary>
        /// Choosing a new column always starts descending and ignores the passed direction. On the
        /// current column, a given direction is applied and otherwise the direction toggles.
        /// Clicking column 1 twice gives descending and then ascending.
        /// </summary>
        public void Sort(int column, bool? sortDirection = null)
        {
            if (sortColumn != column)
            {
                sortColumn = column;
                this.sortDirection = false;
            }
            else if (sortDirection != null)
            {
                this.sortDirection = (bool)sortDirection;
            }
            else
            {
                this.sortDirection = !this.sortDirection;
            }

            ApplySort();
        }

        public void ApplySort()
        {
            OrderBy orderBy = sortDirection ? OrderBy.Ascending : OrderBy.Descending;
            // Item and String columns sort by their text. All other columns sort by their numeric
            // Value.
            SortType type = dataTypes[sortColumn] == DataType.PickupableObject || dataTypes[sortColumn] == DataType.String ? SortType.String : SortType.Standard;
            // The column index is passed as the string key that each row's SortValue and
            // SortString parse back.
            rows.MergeSort(orderBy, StringCache.Get(sortColumn), type);

            // Sorting only reorders the list, so rows are restacked 18 pixels apart to match the
            // new order.
            for (int i = 0; i < rows.Count; ++i)
            {
                rows[i].Offset.Y = i * 18;
            }
        }

        /// <summary>
        /// Emptying the list also resets placement, since new rows take their Y position from the
        /// row count.
        /// </summary>
        public void Clear()
        {
            foreach (var row in rows)
            {
                row.Destroy();
            }
            rows.Clear();
        }

        /// <summary>
        /// data needs at least one entry per column; a null entry makes a blank cell for Number and
        /// NumberChange columns.
        /// </summary>
        public DataRow AddRow(int?[] data, Action action = null, RowOverrides rowOverride = RowOverrides.None)
        {
            var row = new DataRow(this, selectableRows, action, rowOverride);

            for (int i = 0; i < dataTypes.Count; ++i)
            {
                new Data(this, row, dataTypes[i], data[i]);
            }

            return row;
        }

        /// <summary>
        /// Holds a single String cell in column 0, is not clickable, and is counted and sorted like
        /// any other row.
        /// </summary>
        public void AddFakeRow(string str)
        {
            var row = new DataRow(this, false, null, RowOverrides.None);
            new Data(this, row, DataType.String, str);
        }
    }
}
