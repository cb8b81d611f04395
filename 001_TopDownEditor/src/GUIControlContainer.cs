/*
 * Places GUI controls in a flowing layout and runs them each frame. The Create methods build
 * controls at (0,0) with a fixed or measured size. One of the AddControl methods then places each
 * control relative to the last one added, and that control becomes the anchor for the next call.
 * Every add rebuilds a copy of the controls sorted by Y, and Update and Draw walk that copy. The
 * list builders combine these steps and bind textboxes or buttons straight to the caller's list or
 * array, writing edits back in place.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class GUIControlContainer
    {
        /// <summary>
        /// Copy of Controls ordered by descending Y, rebuilt on every add; Update and Draw iterate
        /// this, so a control added straight to Controls is skipped.
        /// </summary>
        private List<GUIControlBase> _sortedControlList = new List<GUIControlBase>();

        /// <summary>
        /// Position of the first control, and the X every new line returns to.
        /// </summary>
        public Point ControlStartPosition;
        /// <summary>
        /// Anchor for the next layout call; when null, the next control is placed at
        /// ControlStartPosition.
        /// </summary>
        public GUIControlBase PrevControl;

        public int ControlPaddingX = 15;
        public int ControlPaddingY = 15;

        public List<GUIControlBase> Controls = new List<GUIControlBase>();

        public GUIControlContainer(Point controlStartPosition)
        {
            ControlStartPosition = controlStartPosition;
        }

        public void ClearControls()
        {
            Controls.Clear();
            _sortedControlList.Clear();
            // The start is reset to (25,75) regardless of the value given to the constructor, so
            // layout after a clear begins there.
            ControlStartPosition = new Point(25, 75);
            PrevControl = null;
        }

        /// <summary>
        /// Does not move the control; it keeps whatever location it has, becomes the new anchor and
        /// triggers a full re-sort.
        /// </summary>
        public void AddControl(GUIControlBase control)
        {
            PrevControl = control;
            Controls.Add(control);
            UpdateSortedControlList();
        }

        public void AddControlNewLine(GUIControlBase control, Point? offset = null)
        {
            Point loc;

            if (PrevControl != null)
                loc = PrevControl.Location.Location;
            else
                loc = ControlStartPosition;

            // Example: previous control at (140,25), 30 high, start (25,25) and padding 15 give a
            // new control at (25,70).
            loc.X = ControlStartPosition.X;

            if (PrevControl != null)
                loc.Y += PrevControl.Location.Height + ControlPaddingY;

            // The offset is applied after layout, and since this control becomes the anchor, the
            // shift carries into the next placement.
            loc += offset ?? Point.Zero;

            control.UpdateLocation(loc.X, loc.Y);

            AddControl(control);
        }

        public void AddControlSameLine(GUIControlBase control, Point? offset = null)
        {
            Point loc;

            if (PrevControl != null)
                loc = PrevControl.Location.Location;
            else
                loc = ControlStartPosition;

            // Example: previous control at (25,25), 80 wide, with padding 15 puts the new control
            // at (120,25).
            if (PrevControl != null)
                loc.X += PrevControl.Location.Width + ControlPaddingX;

            loc += offset ?? Point.Zero;

            control.UpdateLocation(loc.X, loc.Y);

            AddControl(control);
        }

        /// <summary>
        /// Stacks the control on the anchor's top-left corner, plus any offset.
        /// </summary>
        public void AddControlSamePosition(GUIControlBase control, Point? offset = null)
        {
            Point loc;

            if (PrevControl != null)
                loc = PrevControl.Location.Location;
            else
                loc = ControlStartPosition;

            loc += offset ?? Point.Zero;

            control.UpdateLocation(loc.X, loc.Y);

            AddControl(control);
        }

        private void UpdateSortedControlList()
        {
            _sortedControlList.Clear();
            _sortedControlList.AddRange(Controls);
            // Comparing y against x sorts from largest Y to smallest, so lower controls update and
            // draw first and higher ones draw last. List.Sort is not stable, so controls sharing a
            // Y have no fixed order.
            _sortedControlList.Sort(new Comparison<GUIControlBase>((x, y) => y.Location.Y.CompareTo(x.Location.Y)));
        }

        public GUIControlLabel CreateLabel(string text, int width = 200)
        {
            // Controls are created at (0,0); the AddControl methods give them their position.
            return new GUIControlLabel(new Rectangle(0, 0, width, 25), text, TextStyleEnum.GUI_SMALLTEXT);
        }

        public GUIControlTextBox CreateStatTextbox(string value)
        {
            // Narrow 75-pixel box for a single number.
            return CreateTextbox(value, 75);
        }

        public GUIControlTextBox CreateTextbox(string value, int width = 200)
        {
            return new GUIControlTextBox(new Rectangle(0, 0, width, 30), value);
        }

        public GUIControlCheckbox CreateCheckbox(string label, bool value, int width = 200)
        {
            return new GUIControlCheckbox(new Rectangle(0, 0, width, 25), label, value, false, Color.DarkGray);
        }

        public GUIControlButton CreateButton(string label, Point? size = null, Point? padding = null)
        {
            // The padding applies only when size is not given; it is added on each side of the
            // measured label.
            if (!padding.HasValue) padding = new Point(5, 5);

            Point s = default(Point);

            if (!size.HasValue)
            {
                s = GlobalFonts.GUIFontSmall.MeasureString(label).ToPoint();
                // Example: a label measuring 40x14 with the default padding of 5 gives a 50x24
                // button.
                s.X += padding.Value.X * 2;
                s.Y += padding.Value.Y * 2;
            }
            else
            {
                s = size.Value;
            }

            var b = new GUIControlButton(new Rectangle(0, 0, s.X, s.Y), label);

            return b;
        }

        /// <summary>
        /// A null value gives no initial choice, so the dropdown starts at its first name.
        /// </summary>
        public GUIControlDropdown CreateEnumDropdown<T>(string name, T? value = null, int width = 250) where T : struct, IConvertible
        {
            var values = Enum.GetNames(typeof(T));
            return CreateDropdown(name, values, value?.ToString(), width);
        }

        public GUIControlDropdown CreateEnumDropdown<T>(string name, T value, int width = 250) where T : struct, IConvertible
        {
            // Casting to T? makes this call the nullable overload rather than itself.
            return CreateEnumDropdown<T>(name, (T?)value, width);
        }

        public GUIControlDropdown CreateDropdown(string name, string[] values, string initialChoice = null, int width = 250)
        {
            int initialChoiceIndex = 0;

            if (!string.IsNullOrEmpty(initialChoice))
            {
                // The match is exact and case-sensitive; an unknown or empty choice falls back to
                // index 0.
                int idx = System.Array.IndexOf(values, initialChoice);
                if (idx != -1)
                {
                    initialChoiceIndex = idx;
                }
            }

            return new GUIControlDropdown(new Rectangle(0, 0, width, 25), name, values, initialChoiceIndex);
        }

        /// <summary>
        /// Builds a dropdown and add button on a new line, then one button per item already in the
        /// list. Adding parses the chosen name, ignores duplicates, appends it and calls
        /// refreshFunction. Right-clicking an item button removes that item and also calls
        /// refreshFunction. Neither handler changes the controls, so refreshFunction is what makes
        /// the change show.
        /// </summary>
        public void CreateEnumListControls<T>(string dropdownName, string buttonName, ICollection<T> list, Action refreshFunction) where T : struct, IConvertible
        {
            var dropdowns = CreateEnumDropdown<T>(dropdownName);
            var button = CreateButton(buttonName);

            button.Clicked += (object sender) =>
            {
                T choice = (T)Enum.Parse(typeof(T), dropdowns.CurrentOption);

                if (list == null) list = new List<T>();

                if (list.Contains(choice)) return;

                list.Add(choice);

                refreshFunction();
            };

            AddControlNewLine(dropdowns);
            AddControlSameLine(button);

            bool first = true;

            // The item buttons reflect the list only as it is at build time.
            foreach (var item in list)
            {
                var itemButton = CreateButton(item.ToString());

                itemButton.RightClicked += () =>
                {
                    list.Remove(item);

                    refreshFunction();
                };

                // The first item starts a new row; later items flow to its right.
                if (first)
                {
                    first = false;
                    AddControlNewLine(itemButton);
                }
                else
                {
                    AddControlSameLine(itemButton);
                }
            }
        }

        /// <summary>
        /// Puts a label on a new line, then one textbox per entry on the same row. An edit that
        /// parses as an int is written back by index, so the caller's list changes in place. Text
        /// that does not parse leaves the old value. In tooltips, each "{i}" becomes the 1-based
        /// position, for example "Level {i}" gives "Level 2" for index 1.
        /// </summary>
        public void CreateStatsListControls(string name, List<int> list, string tooltips = null)
        {
            var label = CreateLabel(name);

            AddControlNewLine(label);

            for (int i = 0; i < list.Count; i++)
            {
                // The for-loop variable is shared by all iterations, so the handler needs its own
                // copy of the index.
                int statIndex = i;
                var txt = CreateStatTextbox(list[i].ToString());

                if (!string.IsNullOrEmpty(tooltips))
                {
                    txt.SetTooltip(tooltips.Replace("{i}", (i + 1).ToString()));
                }

                txt.NameChanged = (text) =>
                {
                    int result;
                    if (int.TryParse(text, out result))
                    {
                        list[statIndex] = result;
                    }
                };
                AddControlSameLine(txt);
            }
        }

        /// <summary>
        /// Float version of the list builder; float.TryParse reads the text with the current
        /// culture's number format.
        /// </summary>
        public void CreateStatsListControls(string name, List<float> list, string tooltips = null)
        {
            var label = CreateLabel(name);

            AddControlNewLine(label);

            for (int i = 0; i < list.Count; i++)
            {
                int statIndex = i;
                var txt = CreateStatTextbox(list[i].ToString());

                if (!string.IsNullOrEmpty(tooltips))
                {
                    txt.SetTooltip(tooltips.Replace("{i}", (i + 1).ToString()));
                }

                txt.NameChanged = (text) =>
                {
                    float result;
                    if (float.TryParse(text, out result))
                    {
                        list[statIndex] = result;
                    }
                };
                AddControlSameLine(txt);
            }
        }

        /// <summary>
        /// Array version; the array's length is fixed, so edits only replace existing values.
        /// </summary>
        public void CreateStatsListControls(string name, float[] array, string tooltips = null)
        {
            var label = CreateLabel(name);

            AddControlNewLine(label);

            for (int i = 0; i < array.Length; i++)
            {
                int statIndex = i;
                var txt = CreateStatTextbox(array[i].ToString());

                if (!string.IsNullOrEmpty(tooltips))
                {
                    txt.SetTooltip(tooltips.Replace("{i}", (i + 1).ToString()));
                }

                txt.NameChanged = (text) =>
                {
                    float result;
                    if (float.TryParse(text, out result))
                    {
                        array[statIndex] = result;
                    }
                };
                AddControlSameLine(txt);
            }
        }

        public void Update()
        {
            foreach (var control in _sortedControlList)
            {
                control.Update();
            }
        }

        public void Draw(BaseGame game)
        {
            foreach (var control in _sortedControlList)
            {
                control.Draw(game, TextStyleEnum.LootBoxes_SubText);
            }
        }
    }
}
