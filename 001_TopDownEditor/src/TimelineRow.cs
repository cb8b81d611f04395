/*
 * Edits and draws one row of a timeline editor over a TimelineData that stores the row's key
 * events. EditUpdate turns mouse and keyboard input into selecting, adding, moving, resizing and
 * deleting events. Draw renders the label, the lock icon, the events and hover details. The two
 * share the selected event, the drag mode, the grab offset and the lock rectangle, which only Draw
 * sets, so EditUpdate hit-tests against the previous frame's layout. Shift-edits ripple through
 * neighbours in GetKeyEvents order. EditorConfig persists a few editor settings as key=value lines
 * in a text file.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;

namespace TopDownEditor
{
    public class TimelineRow
    {
        /// <summary>
        /// Fill for events containing the current scrub tick; locked and selected colors take
        /// priority over it.
        /// </summary>
        public static Color PLAYING_EVENT_COLOR = Color.BlanchedAlmond;
        /// <summary>
        /// Only the typed constructors assign this, and every method dereferences it, so a row
        /// built with the parameterless constructor needs it set before use.
        /// </summary>
        public TimelineData associatedData;

        /// <summary>
        /// The highlighted event, which is the target of drags, Delete and bracket navigation; it
        /// is not serialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public KeyEvent selected;

        /// <summary>
        /// Set on each fresh left press, so a drag that started in this row keeps editing even
        /// after the mouse leaves the row.
        /// </summary>
        private bool MousePressedInRow;

        /// <summary>
        /// Pixel x where the first visible tick begins; the label and lock icon sit to its left.
        /// </summary>
        private int labelWidth = 150;

        /// <summary>
        /// Tick distance from the pressed point to the event start, which keeps the grab point
        /// fixed while dragging: with start 10 and a press at 13 it is -3, so moving the mouse to
        /// 20 puts the start at 17.
        /// </summary>
        private int initialClickOffset;

        private SelectionAdjustment adjustment;

        private bool locked;
        /// <summary>
        /// Assigned in Draw and hit-tested in EditUpdate, so it is the rectangle from the last
        /// drawn frame.
        /// </summary>
        private Rectangle lockedrect;

        /// <summary>
        /// NONE means no drag, LOCATION moves the whole event, START_LENGTH moves the start edge
        /// and END_LENGTH moves the end edge.
        /// </summary>
        private enum SelectionAdjustment
        {
            NONE,
            LOCATION,
            START_LENGTH,
            END_LENGTH
        }

        public TimelineRow()
        {
        }

        /// <summary>
        /// Picks the data class for the row type; PROP rows use sprite-animation data, and a value
        /// not listed leaves associatedData null.
        /// </summary>
        public TimelineRow(TimelineRowType type)
        {
            switch (type)
            {
                case TimelineRowType.TEXT_PROMPT:
                    associatedData = new TimelineTextPromptData();
                    break;
                case TimelineRowType.TEXT_DYNAMIC:
                    associatedData = new TimelineTextDynamicData();
                    break;
                case TimelineRowType.CAMERA:
                    associatedData = new TimelineCameraData();
                    break;
                case TimelineRowType.WEATHER:
                    associatedData = new TimelineWeatherData();
                    break;
                case TimelineRowType.SFX:
                    associatedData = new TimelineSFXData();
                    break;
                case TimelineRowType.MUSIC:
                    associatedData = new TimelineMusicData();
                    break;
                case TimelineRowType.CHARACTER:
                    associatedData = new TimelineCharacterData();
                    break;
                case TimelineRowType.SCREEN_EFFECT:
                    associatedData = new TimelineScreenEffectData();
                    break;
                case TimelineRowType.PROP:
                    associatedData = new TimelineSpriteAnimData();
                    break;
            }
        }

        /// <summary>
        /// For CHARACTER rows, replaces the data made by this(type) with one holding a character
        /// added with 0 and 600, then selects whatever CheckForExisting finds at tick 0; other
        /// types ignore characterID and position.
        /// </summary>
        public TimelineRow(TimelineRowType type, int characterID, Point position) : this(type)
        {
            if (type == TimelineRowType.CHARACTER)
            {
                TimelineCharacterData data = new TimelineCharacterData();
                data.AddCharacter((int)0, (int)600, characterID, position);
                associatedData = data;
                selected = data.CheckForExisting((int)0);
            }
        }

        internal void OrderEventsByTime()
        {
            associatedData.OrderKeyEventsByTime();
        }

        /// <summary>
        /// If CheckForExisting finds an event at playingTime, that event grows by addedframes and
        /// every event after it in list order shifts. Otherwise every event starting strictly after
        /// playingTime shifts: inserting 5 at 30 moves a start of 40 to 45 but leaves a start of
        /// exactly 30 alone.
        /// </summary>
        internal void InsertFramesAtTime(int playingTime, int addedframes)
        {
            KeyEvent oldselected = selected;
            this.selected = associatedData.CheckForExisting(playingTime);
            if (selected != null)
            {
                selected.Duration += addedframes;
                AdjustInFront(addedframes);
            }
            else
            {
                foreach (KeyEvent ev in associatedData.GetKeyEvents())
                {
                    if (ev.StartTick > playingTime) ev.StartTick += addedframes;
                }
            }
            // AdjustInFront works relative to the selected field, so it was repointed above and is
            // restored here.
            this.selected = oldselected;
        }

        /// <summary>
        /// Returns true only when an event was deleted this frame.
        /// </summary>
        internal bool EditUpdate(int startHeight, int initialTime)
        {
            bool eventchanged = false;
            // Tick under the mouse, e.g. with 10-pixel ticks, initialTime 40 and X 183 the result
            // is 40 + 33 / 10 = 43; integer division truncates toward zero, so a few pixels left
            // of labelWidth still map to initialTime.
            int location = initialTime + (BaseGame.mouseInput.MousePosition.X - labelWidth) / TimelineEdit.SINGLE_TIME_WIDTH;

            // Kept so that a press on the already-selected event starts a drag, while a press on
            // any other event only selects it.
            KeyEvent oldSelected = selected;
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                if (lockedrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    locked = !locked;
                }

                // While locked, the row ignores every click, key and drag, including the press
                // that locked it.
                if (locked)
                {
                    return false;
                }

                // The press must fall strictly inside the row band; the selection check further
                // down accepts the top pixel as well.
                this.MousePressedInRow = BaseGame.mouseInput.MousePosition.Y > startHeight && BaseGame.mouseInput.MousePosition.Y < startHeight + TimelineEdit.ROW_HEIGHT;

                // A plain press in the panel clears the selection in every row, and the row under
                // the mouse may reselect further down; Shift keeps the selection so a Shift-drag
                // can act on it.
                if (!BaseGame.IsShiftDown(true) && BaseGame.mouseInput.MousePosition.Y > TimelineEdit.PANEL_START_Y)
                {
                    selected = null;
                }
            }
            // Blocks input on every frame while locked, not only on the frame of a press.
            if (locked)
            {
                return false;
            }
            if (MousePressedInRow)
            {
                // While the button is held, Shift picks the mode from the mouse position the first
                // time: past the end resizes the end, before the start resizes the start, and
                // inside moves the event. The chosen mode then sticks, and without Shift the held
                // drag just continues.
                if (BaseGame.mouseInput.mouseLeftPressed && (selected != null))
                {
                    if (BaseGame.IsShiftDown(true))
                    {
                        if (adjustment == SelectionAdjustment.START_LENGTH)
                        {
                            AdjustLengthFromStart(location);
                        }
                        else if (adjustment == SelectionAdjustment.END_LENGTH)
                        {
                            AdjustLengthFromEnd(location);
                        }
                        else if (selected.StartTick + selected.Duration < location)
                        {
                            AdjustLengthFromEnd(location);
                            adjustment = SelectionAdjustment.END_LENGTH;
                        }
                        else if (selected.StartTick > location)
                        {
                            AdjustLengthFromStart(location);
                            adjustment = SelectionAdjustment.START_LENGTH;
                        }
                        else
                        {
                            adjustment = SelectionAdjustment.LOCATION;
                            AdjustLocation(location);
                        }
                    }
                    else
                    {
                        switch (adjustment)
                        {
                            case SelectionAdjustment.LOCATION:
                                AdjustLocation(location);
                                break;
                            case SelectionAdjustment.START_LENGTH:
                                AdjustLengthFromStart(location);
                                break;
                            case SelectionAdjustment.END_LENGTH:
                                AdjustLengthFromEnd(location);
                                break;
                        }
                    }
                }
                else
                {
                    // Releasing the button, or having nothing selected, ends any drag.
                    adjustment = SelectionAdjustment.NONE;
                }
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen && BaseGame.IsCtrlDown(true))//ctrl-Click
                {
                    // Ctrl-click adds a one-tick event at the mouse tick and selects it.
                    selected = associatedData.AddEvent(location, 1);
                }
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed && !BaseGame.IsShiftDown(true) && (BaseGame.mouseInput.MousePosition.Y >= startHeight) && BaseGame.mouseInput.MousePosition.Y < startHeight + TimelineEdit.ROW_HEIGHT && BaseGame.mouseInput.MousePosition.X >= labelWidth)
                {
                    // A second press on the same event starts a drag, and the end edge is tested
                    // before the start, so a one-tick event where both are near is resized from
                    // the end.
                    selected = associatedData.CheckForExisting(location);
                    if (selected != null && oldSelected == selected)
                    {
                        initialClickOffset = selected.StartTick - location;
                        if (IsNearEnd(location))
                        {
                            adjustment = SelectionAdjustment.END_LENGTH;
                        }
                        else if (IsNearStart(location))
                        {
                            adjustment = SelectionAdjustment.START_LENGTH;
                        }
                        else adjustment = SelectionAdjustment.LOCATION;
                    }
                }
            }
            else if (BaseGame.mouseInput.mouseLeftClickedOnScreen && BaseGame.mouseInput.MousePosition.Y > TimelineEdit.PANEL_START_Y)
            {
                // A click in the panel outside this row's pressed band clears this row's
                // selection.
                selected = null;
            }
            // Deletion is skipped while text is being typed so Backspace still edits the text
            // field.
            if (!BaseGame.IsInputtingText && (BaseGame.WasKeyPressed(Keys.Back) || BaseGame.WasKeyPressed(Keys.Delete)))
            {
                if (selected != null)
                {
                    associatedData.RemoveEvent(selected);
                    eventchanged = true;
                    selected = null;
                }
            }
            // The bracket keys step the selection to the neighbouring event in list order; at
            // either end the selection stays put.
            if (BaseGame.WasKeyPressed(Keys.OemOpenBrackets) && selected != null)
            {
                KeyEvent prev = GetPreviousEventToSelected();
                if (prev != null)
                {
                    selected = prev;
                }
            }
            if (BaseGame.WasKeyPressed(Keys.OemCloseBrackets) && selected != null)
            {
                KeyEvent prev = GetNextEventToSelected();
                if (prev != null)
                {
                    selected = prev;
                }                
            }      

            return eventchanged;
        }

        /// <summary>
        /// Start is clamped at 0. With Shift, events after this one shift by the same delta and the
        /// previous event's duration grows by it, e.g. a move from 10 to 14 pushes later events 4
        /// ticks and stretches the previous event by 4.
        /// </summary>
        private void AdjustLocation(int location)
        {
            int oldStart = selected.StartTick;
            selected.StartTick = Math.Max(0, location + this.initialClickOffset);
            if (BaseGame.IsShiftDown(true))
            {
                AdjustInFront(selected.StartTick - oldStart);
                AdjustBehind(selected.StartTick - oldStart);
            }
        }

        /// <summary>
        /// Duration is at least 1; with Shift, later events shift by the change in duration so gaps
        /// stay the same.
        /// </summary>
        private void AdjustLengthFromEnd(int location)
        {
            int oldend = selected.Duration;
            selected.Duration = Math.Max(1, location - selected.StartTick);
            if (BaseGame.IsShiftDown(true))
            {
                AdjustInFront(selected.Duration - oldend);
            }
        }


        /// <summary>
        /// Moves every event after the selected one in GetKeyEvents order; if selected is not in
        /// the list, nothing moves.
        /// </summary>
        private void AdjustInFront(int amount)
        {
            bool selectedFound = false;
            foreach (KeyEvent e in associatedData.GetKeyEvents())
            {
                if (e == selected) selectedFound = true;
                else if (selectedFound)
                {
                    e.StartTick += amount;
                }
            }
        }

        /// <summary>
        /// Keeps the end fixed while the start moves: start 10 with duration 5 and a mouse tick of
        /// 8 gives start 8 and duration 7. Past the end the duration floors at 1 while the start
        /// still moves, so a mouse tick of 20 gives start 20 and duration 1. Negative ticks are
        /// ignored.
        /// </summary>
        private void AdjustLengthFromStart(int location)
        {
            if (location >= 0)
            {
                int oldstart = selected.StartTick;
                selected.Duration = Math.Max(1, (selected.Duration + (selected.StartTick - location)));
                selected.StartTick = location;
                if (BaseGame.IsShiftDown(true))
                {
                    AdjustBehind(selected.StartTick - oldstart);
                }
            }
        }

        /// <summary>
        /// Changes the previous event's duration by the amount, so its end follows the selected
        /// event's start.
        /// </summary>
        private void AdjustBehind(int amount)
        {
            KeyEvent prev = GetPreviousEventToSelected();
            if (prev != null)
            {
                prev.Duration += amount;
            }
        }

        /// <summary>
        /// Returns the event just before selected in list order, or null when selected comes first.
        /// If selected is null or absent, the loop never breaks and it returns the last event.
        /// </summary>
        public KeyEvent GetPreviousEventToSelected()
        {
            KeyEvent previous = null;
            foreach (KeyEvent k in associatedData.GetKeyEvents())
            {
                if (k == selected) break;
                else previous = k;
            }
            return previous;
        }

        /// <summary>
        /// Returns null when selected is last, absent or null.
        /// </summary>
        public KeyEvent GetNextEventToSelected()
        {
            bool foundSelected = false;
            foreach (KeyEvent k in associatedData.GetKeyEvents())
            {
                if (k == selected)
                {
                    foundSelected = true;
                }
                else if (foundSelected)
                {
                    return k;
                }
            }
            return null;
        }

        /// <summary>
        /// Besides drawing, this stores lockedrect for the next EditUpdate. It returns whether the
        /// mouse is over the row's strip, which includes the gap below the row.
        /// </summary>
        internal bool Draw(BaseGame game, int startHeight, int firstTimeOnscreen, int currentScrubPosition)
        {
            game.DrawSmallString(associatedData.GetName(), new Vector2(15, startHeight + 8), Color.Black);

            lockedrect = new Rectangle(labelWidth-30, startHeight, 26, 26);
            game.DrawGUITexture(locked ? GUIControlBase.LOCKED : GUIControlBase.UNLOCK, lockedrect, Color.White);

            Point StartRow = new Point(labelWidth, startHeight);
            Point location = StartRow;
            // The strip runs from labelWidth to END_ON_SCREEN_VIEW and is ROW_HEIGHT_WITH_GAP
            // tall.
            Rectangle word = new Rectangle(location, new Point(TimelineEdit.END_ON_SCREEN_VIEW - location.X, TimelineEdit.ROW_HEIGHT_WITH_GAP));
            if (BaseGame.mouseInput.MousePosition.Intersects(word))
            {
                game.DrawColoredRectangle(word, Color.White);
            }

            DrawEventsForRow(game, location, firstTimeOnscreen, selected, currentScrubPosition);

            if (BaseGame.mouseInput.MousePosition.Y >= location.Y && BaseGame.mouseInput.MousePosition.Y < location.Y + TimelineEdit.ROW_HEIGHT && BaseGame.mouseInput.MousePosition.X >= location.X)
            {//mouse is inside our row
                // Same pixel-to-tick conversion as in EditUpdate, so hover and click agree on the
                // tick.
                int mouseLeg = firstTimeOnscreen + (BaseGame.mouseInput.MousePosition.X - location.X) / TimelineEdit.SINGLE_TIME_WIDTH;
                KeyEvent ev = associatedData.CheckForExisting(mouseLeg);
                if (ev != null)
                {
                    // Clips the outline to the visible area: with start 5, duration 10 and first
                    // visible tick 8, x is the row start and the length becomes 7 ticks; the width
                    // is also capped at END_ON_SCREEN_VIEW.
                    int x = Math.Max(location.X, location.X + TimelineEdit.SINGLE_TIME_WIDTH * (ev.StartTick - firstTimeOnscreen));
                    int len = ev.Duration;
                    if (ev.StartTick < firstTimeOnscreen)
                        len = len + (ev.StartTick - firstTimeOnscreen);
                    game.DrawRectOutline(Color.Gold, new Rectangle(x, StartRow.Y + 2, Math.Min(TimelineEdit.END_ON_SCREEN_VIEW - x, TimelineEdit.SINGLE_TIME_WIDTH * len), TimelineEdit.ROW_HEIGHT), 5);
                    game.DrawStringInBox("Start " + ev.StartTick, new Vector2(BaseGame.mouseInput.MousePosition.X + 4, StartRow.Y - 30), Color.White, Color.Black, 4, null);
                    if (ev is CharacterKeyEvent ce)
                    {
                        // Preview sits 96 pixels left of the row start, in the label area, and is
                        // looked up by CharacterID.
                        CharacterManager.Characters[ce.CharacterID].Draw(game, new Rectangle(location.X - 96, StartRow.Y + -TimelineEdit.ROW_HEIGHT / 2, 64, 64));
                    }
                    else if (ev is SpriteAnimKeyEvent sak)
                    {
                        // StartSpriteID indexes the expanded sprite table when Expanded is set and
                        // the plain sprite list otherwise.
                        game.DrawSprite(sak.Expanded ? BaseGame.allSprites.GetExpandedSprite(sak.StartSpriteID) : BaseGame.allSprites.sprites[sak.StartSpriteID], new Rectangle(location.X - 96, StartRow.Y + -TimelineEdit.ROW_HEIGHT / 2, 40, 40), Color.White);
                    }
                }

                DrawSelectedIndicators(game, firstTimeOnscreen, StartRow, location, mouseLeg);
            }
            return BaseGame.mouseInput.MousePosition.Intersects(word);

        }

        /// <summary>
        /// Draws a 4-pixel black bar at the edge being dragged. With no edge drag, it draws the bar
        /// where a press at the hovered tick would grab, testing the end edge before the start edge
        /// as EditUpdate does.
        /// </summary>
        private void DrawSelectedIndicators(BaseGame game, int firstTimeOnscreen, Point startlocation, Point currentloc, int location)
        {
            if (selected != null)
            {
                int barwidth = 4;
                if (adjustment == SelectionAdjustment.START_LENGTH)
                {
                    int x = Math.Max(startlocation.X, startlocation.X + TimelineEdit.SINGLE_TIME_WIDTH * (selected.StartTick - firstTimeOnscreen));
                    game.DrawColoredRectangle(new Rectangle(x, currentloc.Y + 2, barwidth, TimelineEdit.ROW_HEIGHT), Color.Black); return;
                }
                else if (adjustment == SelectionAdjustment.END_LENGTH)
                {
                    int xEnd = Math.Max(startlocation.X, startlocation.X + TimelineEdit.SINGLE_TIME_WIDTH * (selected.StartTick + selected.Duration - firstTimeOnscreen));
                    game.DrawColoredRectangle(new Rectangle(xEnd - 1, currentloc.Y + 2, barwidth, TimelineEdit.ROW_HEIGHT), Color.Black); return;
                }
                else
                {//can't detect data yet so we use this floating in a variable and overwrite it each call
                    this.initialClickOffset = selected.StartTick - location;
                    if (IsNearEnd(location))
                    {
                        int xEnd = Math.Max(startlocation.X, startlocation.X + TimelineEdit.SINGLE_TIME_WIDTH * (selected.StartTick + selected.Duration - firstTimeOnscreen));
                        game.DrawColoredRectangle(new Rectangle(xEnd - 1, currentloc.Y + 2, barwidth, TimelineEdit.ROW_HEIGHT), Color.Black);
                        return;
                    }
                    else if (IsNearStart(location))
                    {
                        int x = Math.Max(startlocation.X, startlocation.X + TimelineEdit.SINGLE_TIME_WIDTH * (selected.StartTick - firstTimeOnscreen));
                        game.DrawColoredRectangle(new Rectangle(x, currentloc.Y + 2, barwidth, TimelineEdit.ROW_HEIGHT), Color.Black);
                    }
                }
            }
        }

        private bool IsNearStart(int location)
        {
            return Math.Abs(location - selected.StartTick) < GetNearWidth();
        }

        /// <summary>
        /// Grab tolerance in ticks shrinks as ticks get wider: under 10 pixels counts a distance up
        /// to 2 as near, 10 to 19 pixels up to 1, and 20 or more only an exact hit, since the test
        /// is Abs &lt; width.
        /// </summary>
        private int GetNearWidth()
        {
            if (TimelineEdit.SINGLE_TIME_WIDTH < 10) return 3;
            else if (TimelineEdit.SINGLE_TIME_WIDTH < 20) return 2;
            return 1;
        }

        private bool IsNearEnd(int location)
        {
            return Math.Abs(location - (selected.StartTick + selected.Duration)) < GetNearWidth();
        }

        /// <summary>
        /// The first pass draws, clipped at the row start, events that began before the first
        /// visible tick but still reach it. The second pass walks each visible tick column and
        /// draws events starting exactly there. Color priority is locked gray, then selected gold,
        /// then the playing color, then the event's own color if not White (second pass only), then
        /// the row color. The parameter selected hides the field.
        /// </summary>
        private void DrawEventsForRow(BaseGame game, Point startlocation, int firstTimeOnscreen, KeyEvent selected, int currentScrubPosition)
        {
            Point location = startlocation;
            int count = firstTimeOnscreen;
            foreach (KeyEvent e in associatedData.GetKeyEvents())
            {
                if (e.StartTick < firstTimeOnscreen && e.StartTick + e.Duration >= firstTimeOnscreen)
                {
                    Rectangle drawRect = new Rectangle(startlocation.X, startlocation.Y + 2, Math.Min(TimelineEdit.END_ON_SCREEN_VIEW - startlocation.X, TimelineEdit.SINGLE_TIME_WIDTH * (e.Duration + e.StartTick - firstTimeOnscreen)), TimelineEdit.ROW_HEIGHT);
                    game.DrawColoredRectangle(drawRect, locked ? Color.Gray : (selected == e) ? Color.Gold : (e.IsInTime(currentScrubPosition)) ? PLAYING_EVENT_COLOR : associatedData.GetColor());
                    game.DrawRectOutline(Color.Black, drawRect, 1f);
                }
            }

            // Each column scans every event, so the cost grows with visible columns times events.
            while (location.X < TimelineEdit.END_ON_SCREEN_VIEW)
            {
                foreach (KeyEvent e in associatedData.GetKeyEvents())
                {
                    if (e.StartTick == count)
                    {
                        Rectangle drawRect = new Rectangle(location.X, location.Y + 2, Math.Min(TimelineEdit.END_ON_SCREEN_VIEW - location.X, TimelineEdit.SINGLE_TIME_WIDTH * e.Duration), TimelineEdit.ROW_HEIGHT);
                        game.DrawColoredRectangle(drawRect, locked ? Color.Gray : (selected == e) ? Color.Gold : (e.IsInTime(currentScrubPosition)) ? PLAYING_EVENT_COLOR : (e.GetEventColor() != Color.White) ? e.GetEventColor() : associatedData.GetColor());
                        game.DrawRectOutline(Color.Black, drawRect, 1f);
                    }
                }
                location.X += TimelineEdit.SINGLE_TIME_WIDTH;
                count++;
            }
        }

        internal int GetFurthestKeyStart()
        {
            return associatedData.GetFurtherKeyStart();
        }

        /// <summary>
        /// Selects the event only if CheckForExisting at its start tick returns that same object;
        /// otherwise it clears the selection and returns false.
        /// </summary>
        internal bool SelectKeyEvent(KeyEvent associatedEvent)
        {
            KeyEvent existingEvent = this.associatedData.CheckForExisting(associatedEvent.StartTick);
            if (existingEvent != null && existingEvent == associatedEvent)
            {
                this.selected = existingEvent;
                return true;
            }
            else
            {
                this.selected = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Settings are saved as key=value lines rather than through XML.
    /// </summary>
    public class EditorConfig
    { 
        public TestModes START_TEST_MODE = TestModes.BUYING;

        public Point CameraPosition;
        public int LastLoadedMapID = -1;

        public int EditorResolution = 720;

		static System.Xml.Serialization.XmlSerializer deserializer = new System.Xml.Serialization.XmlSerializer(typeof(EditorConfig));

        public EditorConfig()
        {
        }

        /// <summary>
        /// Overwrites the file with four lines, writing the test mode as its integer value and the
        /// camera position as X,Y.
        /// </summary>
        public void SaveConfig()
        {
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(GetFilePath()))
            {
                writer.WriteLine("Testmode=" + ((int)START_TEST_MODE));
                writer.WriteLine("Camerapos=" + CameraPosition.X + "," + CameraPosition.Y);
                writer.WriteLine("LastMap=" + LastLoadedMapID);
                writer.WriteLine("EditorResolution=" + EditorResolution);
            }
        }

        private static string GetFilePath()
        {
            // Relative path, resolved against the process working directory.
            return System.IO.Path.Combine("..", "EditorConfig.ini");
        }

        /// <summary>
        /// A missing file gives the field defaults. Lines are matched by prefix and the value is
        /// read after the first '=', so line order does not matter, unknown lines are ignored and a
        /// repeated key keeps its last value.
        /// </summary>
        public static EditorConfig LoadConfig()
        {
            EditorConfig config = new EditorConfig();

            string fileName = GetFilePath();
            if (System.IO.File.Exists(fileName))
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(fileName))
                {
                    string line = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.StartsWith("Testmode"))
                        {
                            // Values above 49 are capped before the cast, e.g. Testmode=60 loads
                            // as 49; lower values pass through unchanged.
                            config.START_TEST_MODE = (TestModes)Math.Min(49, UtilityFunctions.ParseInt(line.Substring(line.IndexOf('=') + 1)));
                        }
                        else if (line.StartsWith("LastMap"))
                        {
                            config.LastLoadedMapID = UtilityFunctions.ParseInt(line.Substring(line.IndexOf('=') + 1)); 
                        }
                        else if (line.StartsWith("EditorResolution"))
                        {
                            config.EditorResolution = UtilityFunctions.ParseInt(line.Substring(line.IndexOf('=') + 1)); 
                        }
                        else if (line.StartsWith("Camerapos"))
                        {
                            config.CameraPosition = UtilityFunctions.ParsePoint(line.Substring(line.IndexOf('=') + 1), ',');
                        }
                    }
                }
            }
            return config;
        }
    }
}
