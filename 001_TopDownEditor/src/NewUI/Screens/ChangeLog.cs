/*
 * Reads a changelog text file once, when the class is first used, into numbered entries and shows
 * one entry at a time in a centered window. Open creates a new UI root with a close hint and
 * places the view inside it. The side list of entry numbers and horizontal scrolling through
 * IUIScrollable both go through SetLog, which sets the shared index, the text label and the
 * "n/total" counter. The parsed entries live in a static list, so every window reads the same
 * data.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TopDownEditor.NewUI.Screens
{
    class ChangeLog : UIElementBase, IUIScrollable
    {
        /// <summary>
        /// One version block: its header line, its body lines, and those body lines joined for
        /// display.
        /// </summary>
        internal class Changelog
        {
            public string ChangelogNumber;
            public List<string> ChangelogList = new List<string>();
            public string AllText;
        }

        static List<Changelog> changeLogs = new List<Changelog>();

        /// <summary>
        /// Runs once per process; the file name is relative, so it resolves against the working
        /// directory, and a missing file leaves changeLogs empty.
        /// </summary>
        static ChangeLog()
        {
            string file = "Changelog.txt";

            if (File.Exists(file))
            {
                using (StreamReader reader = new StreamReader(file))
                {
                    Changelog currentChangelog = null;

                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int periodCount = 0;
                        foreach (char c in line)
                        {
                            if (c == '.') periodCount++;
                        }
                        if (periodCount == 3 && line.IndexOf('.') == 1 && line.Length < 32)
                        {
                            currentChangelog = new Changelog();
                            currentChangelog.ChangelogNumber = line;
                            changeLogs.Add(currentChangelog);
                        }
                        else
                        {
                            // Lines before the first header have no entry to belong to and are
                            // dropped.
                            if (currentChangelog != null)
                            {
                                // Tabs are stored as three spaces each.
                                currentChangelog.ChangelogList.Add(line.Replace("\t", "   "));
                            }
                        }
                    }
                }
            }

            // Each entry's lines are joined with line breaks into AllText here, once, so SetLog
            // only hands a ready string to the label; the builder is cleared between entries so
            // texts do not accumulate.
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < changeLogs.Count; i++)
            {
                foreach (string entry in changeLogs[i].ChangelogList)
                {
                    stringBuilder.AppendLine(entry);
                }
                changeLogs[i].AllText = stringBuilder.ToString();
                stringBuilder.Clear();
            }
        }
        
        #region Open
        public new static void Open()
        {
            UIRoot rootScreen = UIManager.Instance.AddNewRoot(false, true, true);

            new UI_ControlHint(rootScreen, UIRoot.Corners.BottomCenter, "UI_Close", MonoProtoFramework.NewUI.UIManagerBase.Actions.Back).Activated += rootScreen.Manager.RequestCloseRoot;

            new ChangeLog(rootScreen).Align(Aligns.Center);
        }
        #endregion

        UILabel label;
        UILabel numberLabel;

        /// <summary>
        /// The width reports the last valid index and the viewport is one wide, so the scroll range
        /// covers indices 0 to Count-1, with ScrollPosition reporting the current index as x.
        /// </summary>
        public Point ContentSize { get { return new Point(changeLogs.Count - 1, 1); } }

        public Vector2 ScrollPosition { get { return new Vector2(index, 0); } }

        public Point ViewPortSize { get { return new Point(1, 1); } }

        int index = 0;
        public void Scroll(Vector2 amount, bool snap = false)
        {
            // The horizontal amount is rounded to whole entries, e.g. 0.6 moves one entry forward
            // and -1.4 one back.
            SetLog(index + (int)Math.Round(amount.X));
        }

        public void SetScroll(Vector2 amount, bool snap = false)
        {
        }

        public ChangeLog(UIElementBase parent)
            : base(parent, new Rectangle(0, 0, 400, 300))
        {
            UIElementBase windowed = (new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 0, Offset.Width, Offset.Height), UINineSlice.Modes.Shadow, true, ScrollBar.Styles.Inventory)).Align(Aligns.Center);
            List<string> options = new List<string>(changeLogs.Count);
            foreach (Changelog entry in changeLogs)
            {
                options.Add(entry.ChangelogNumber);
            }
            // The side list shows the entry numbers in file order, starts on the last one and
            // calls SetLog with the chosen index.
            new UISideList(windowed, TextManager.Get("UI_ChangeLog_Log"), options, new Point(16, 8), 310, options.Count - 1, SetLog, UISideList.Styles.Default);
            UIScrollableBox scrollableBox = new UIScrollableBox(windowed, new Rectangle(8, 32, Offset.Width - 16, Offset.Height - 48), UINineSlice.Types.TextBox, true, true);
            scrollableBox.Content.ScissorShrink = new Point(0, 3);
            label = new UILabel(scrollableBox, "", new Rectangle(0, 0, scrollableBox.Content.WidthSubPadding, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.PixelFontWhiteWrap) { SpaceParagraphs = false };
            numberLabel = (new UILabel(windowed, "", new Point(-16, 8), UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.PixelFontOutline)).Align(Aligns.TopRight) as UILabel;
            // The window opens on the last entry in the file.
            SetLog(options.Count - 1);
        }

        private void SetLog(int index)
        {
            this.index = index;
            label.SetText(changeLogs[index].AllText, false);
            // The counter is 1-based: index 0 of 5 entries reads "1/5".
            numberLabel.SetText(string.Format("{0}/{1}", index + 1, changeLogs.Count), false);
        }
    }
}
