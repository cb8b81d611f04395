/*
 * Shows the game's event log as a scrollable list of 20-pixel rows, filtered by a checklist of
 * event types and by a character dropdown. RefreshFilteredList rebuilds filteredList from
 * GameStatePlayGame.log.LogEntries whenever a filter, the loaded log file or the log contents
 * change, and then clamps the scroll position FirstLogLine. Draw lays out rows from FirstLogLine
 * and records the row under the mouse in mouseOnLine. The next Update reads that value, so a click
 * acts on the row found in the previous frame. Left-clicking a row that has a location moves the
 * player there, and right-clicking a row hides every entry of its type.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using System.IO;

namespace TopDownEditor
{
    internal class UI_Log : UI_ScreenBase
    {
        private GUIControlChecklist filterChecklist;
        private GUIControlDropdown logFileDropdown;
        private GUIControlDropdown characterFilterDropdown;
        internal GUIControlCheckbox logAutosaveToggleCheckbox = new GUIControlCheckbox(new Rectangle(BaseGame.GameWindowWidth - 300, 2, 140, 22), "Autosave log?", true);
        private GUIControlButton saveLogButton = new GUIControlButton(new Rectangle(100, 0, 80, 30), "Save", TextAlignment.CENTER);
        private GUIControlButton clearLogButton = new GUIControlButton(new Rectangle(200, 0, 80, 30), "Clear", TextAlignment.CENTER);

        private List<GUIControlBase> controls;

        /// <summary>
        /// Top offset of the log area in pixels. Rows begin at LOG_START + 5, and the list's left
        /// edge is LOG_START + 275, which is 300, just right of the 300-wide checklist.
        /// </summary>
        private const int LOG_START = 25;

        /// <summary>
        /// Index into filteredList of the topmost drawn row. AdjustLogLine clamps it to 0..Count-1,
        /// or to 0 when the list is empty.
        /// </summary>
        private int FirstLogLine;

        /// <summary>
        /// Holds the entries that passed IsFilteredLine at the last refresh. Row indices and
        /// mouseOnLine refer to this list, not to the full log.
        /// </summary>
        private List<LogEntry> filteredList = new List<LogEntry>();

        /// <summary>
        /// Index in filteredList of the row under the mouse as found by the last Draw, or -1 when
        /// there is none.
        /// </summary>
        private int mouseOnLine = -1;

        /// <summary>
        /// Wires the buttons and filters to their handlers and builds the list of controls that
        /// Update and Draw iterate over. The character options are read once here.
        /// </summary>
        public UI_Log(PlayerEntity parent) : base(parent)
        {
            saveLogButton.Clicked += new GUIControlButton.EventHandler(SaveLogButton_Clicked);
            clearLogButton.LeftClicked = ClearLog;
            // The checklist offers every LogEntryType value.
            filterChecklist = new GUIControlChecklist(new Rectangle(0, LOG_START + 5, 300, BaseGame.GameWindowHeight), "Choose Filtered Events", UtilityFunctions.GetEnumValues(typeof(LogEntryType)));
            filterChecklist.ChangedCheckOnList = RefreshFilteredList;
            characterFilterDropdown = new GUIControlDropdown(new Rectangle(600, 0, 200, 30), "Character Filter", GetCharacterFilterList(), 0, -1, false);
            characterFilterDropdown.ChangedIndex = ChangedCharacter;
            
            controls = new List<GUIControlBase>{clearLogButton, saveLogButton, logAutosaveToggleCheckbox, filterChecklist, characterFilterDropdown};

            // The log file dropdown is created only when the log folder exists. Otherwise
            // logFileDropdown stays null, which Update checks before reading it.
            if (Directory.Exists(BaseGame.LogPath))
            {
                string[] logFiles = Directory.GetFiles(BaseGame.LogPath, "*.txt");
                List<String> logFilesToSelect = new List<string>();
                for (int i = 0; i < logFiles.Length; i++)
                {
                    // Options are bare file names without folder or .txt extension, and
                    // SelectedLogFile passes the chosen name to LoadLog.
                    logFilesToSelect.Add (Path.GetFileNameWithoutExtension(logFiles[i]));
                }
                logFileDropdown = new GUIControlDropdown(new Rectangle(300, 0, 200, 30), "Name", logFilesToSelect.ToArray(), 0, -1, false);
                logFileDropdown.ChangedIndex = SelectedLogFile;
                controls.Add (logFileDropdown);
            }
        }

        /// <summary>
        /// Option 0 is the literal "Any", which IsFilteredLine treats as no character filter. The
        /// other options are permanent sim names, which are resolved back to an ID by name when
        /// filtering.
        /// </summary>
        private String[] GetCharacterFilterList()
        {
            List<String> names = new List<string>();
            names.Add("Any");
            for (int i = 0; i < SimManager.PermanentSims.Count; i++)
                names.Add (SimManager.PermanentSims[i].Name);
            return names.ToArray();
        }

        private void ChangedCharacter(int obj)
        {
            RefreshFilteredList();
        }

        private void SelectedLogFile(int obj)
        {
            // Loading replaces the log contents, so the filtered list must be rebuilt afterwards.
            GameStatePlayGame.log.LoadLog(logFileDropdown.CurrentOption);
            RefreshFilteredList();
        }

        private void ClearLog()
        {
            GameStatePlayGame.log.LogEntries.Clear();
            RefreshFilteredList();
        }

        public override bool InitForUse()
        {
            // Refreshing on every opening makes entries logged since the last visit appear.
            RefreshFilteredList ();
            return base.InitForUse();
        }

        private void SaveLogButton_Clicked(object sender)
        {
            GameStatePlayGame.log.Save();
            BaseGame.AddBanner("Saved log");
        }

        internal override void Update()
        {
            if (IsExitKeyPressed())
            {
                Finished = true;
                return;
            }

            for (int i = 0; i < controls.Count; i++)
                controls[i].Update();

            // The log does not scroll with the wheel while the mouse is over the checklist. Wheel
            // up moves five entries toward the start, and wheel down moves five toward the end.
            if (!filterChecklist.mouseover)
            {
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    AdjustLogLine(-5);
                else
                    if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                        AdjustLogLine(5);
            }

            if (BaseGame.WasKeyPressed(Keys.Home))
            {
                FirstLogLine = 0;
            }

            if (BaseGame.WasKeyPressed(Keys.End))
            {
                // Jumps so the last 20 entries start the view. For example, 75 entries gives 55,
                // and fewer than 20 entries gives 0.
                FirstLogLine = Math.Max(filteredList.Count - 20, 0);
            }

            if (BaseGame.WasKeyPressed(Keys.PageUp))
            {
                FirstLogLine = (int)MathHelper.Clamp (FirstLogLine - 20, 0, filteredList.Count - 20);
            }

            if (BaseGame.WasKeyPressed(Keys.PageDown))
            {
                FirstLogLine = (int)MathHelper.Clamp(FirstLogLine + 20, 0, filteredList.Count - 20);
            }



            // Clicks made over any of these controls do not act on the log row underneath them.
            bool mouseOverControl = filterChecklist.mouseover || characterFilterDropdown.mouseover ||
                (logFileDropdown != null && logFileDropdown.mouseover);
            if (mouseOnLine != -1 && mouseOnLine < filteredList.Count && !mouseOverControl)
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    // Only entries that carry a location move the player.
                    if (filteredList[mouseOnLine].ContainsLocation())
                        GameStatePlayGame.player.MovementComp.SetPosition(filteredList[mouseOnLine].GetXPos(),
                        filteredList[mouseOnLine].GetYPos(), false, true, false);
                }

                if (BaseGame.mouseInput.mouseRightClickedOnScreen)
                {
                    // Unchecking the clicked entry's type in the checklist hides every entry of
                    // that type once the list is refreshed.
                    filterChecklist.SetIDChecked(filteredList[mouseOnLine].typeLog, false);
                    RefreshFilteredList();
                    
                }
            }
        }

        internal override void ResolutionChange()
        {
        }

        /// <summary>
        /// Clamps the upper bound first and the lower bound second, so an empty list ends at 0:
        /// Count 0 gives -1, which becomes 0. RefreshFilteredList calls this with 0 only to clamp.
        /// </summary>
        private void AdjustLogLine(int change)
        {
            FirstLogLine += change;
            if (FirstLogLine > filteredList.Count - 1)
                FirstLogLine = filteredList.Count - 1;
            if (FirstLogLine < 0)
                FirstLogLine = 0;
        }

        internal override void Draw(BaseGame game)
        {
            game.DrawStyledString(filteredList.Count + " lines", new Vector2 (BaseGame.GameWindowWidth - 300, 2), TextStyleEnum.PLAIN_BLACK, TextAlignment.RIGHT, null);
            int yPosition = LOG_START + 5;
            int xPosition = LOG_START + 275;
            // Reset every frame so Update sees -1 when the mouse is over no row.
            mouseOnLine = -1;
            for (int i = FirstLogLine; i < filteredList.Count; i++)
            {
                // Rows are checked against the current filters again, and an entry that fails
                // takes no row space.
                if (IsFilteredLine(filteredList[i]))
                {
                    // Shading alternates by the entry's index in filteredList, not by its screen
                    // row.
                    game.DrawColoredRectangle(new Rectangle(xPosition, yPosition, BaseGame.GameWindowWidth, 20), i % 2 == 0 ? Color.DarkSlateGray : Color.LightSlateGray);
                    game.DrawString(filteredList[i].GetReadableString(), new Vector2(xPosition + 10, yPosition + 2), Color.White, GlobalFonts.GUIFontSmall);

                    // X counts from the list's left edge. Y must be strictly inside the row, so
                    // the boundary pixel between two rows matches neither.
                    if (BaseGame.mouseInput.MousePosition.X >= xPosition &&
                        BaseGame.mouseInput.MousePosition.Y > yPosition &&
                        BaseGame.mouseInput.MousePosition.Y < yPosition + 20)
                    {
                        mouseOnLine = i;
                        if (filteredList[i].ContainsLocation())
                            game.DrawStyledString("GO here", new Vector2(BaseGame.GameWindowWidth - 20, yPosition), TextStyleEnum.PLAIN_BLACK, TextAlignment.RIGHT, null);
                    }
                    yPosition += 20;
                    // Stops once the next row would start below the window bottom.
                    if (yPosition > BaseGame.GameWindowHeight)
                        break;
                }
            }

            // Controls are drawn after the rows so they appear on top of the list.
            for (int i = 0; i < controls.Count; i++)
                controls[i].Draw(game, TextStyleEnum.STANDARD);
            
        }

        /// <summary>
        /// Both filters must pass. A character other than "Any" requires the entry to reference
        /// that character's ID, and the entry's type must also be checked.
        /// </summary>
        private bool IsFilteredLine(LogEntry logEntry)
        {
           if (characterFilterDropdown.CurrentOption != "Any")
           {
               int charID = SimManager.GetCharacterID(characterFilterDropdown.CurrentOption);
               if (!logEntry.ReferencesCharacterID(charID))
                   return false;
           }
           return filterChecklist.IsIDChecked(logEntry.typeLog);
        }

        private void RefreshFilteredList()
        {
            // Rebuilds from scratch in log order, so the order of filteredList matches LogEntries.
            filteredList.Clear();
            for (int i = 0; i < GameStatePlayGame.log.LogEntries.Count; i++)
            {
                if (IsFilteredLine(GameStatePlayGame.log.LogEntries[i]))
                {
                    filteredList.Add(GameStatePlayGame.log.LogEntries[i]);
                }
            }
            AdjustLogLine(0);
        }
    }
}
