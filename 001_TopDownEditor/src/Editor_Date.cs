/*
 * Lets the user add, place, size, label, select and delete rectangular date areas on the current
 * map, working on this level's share of the region list held by DatePlaceManager.
 * RefreshDatesForLevel copies the region entries whose Level is the current map into a saved
 * snapshot and a working list. Adds and deletions touch only the working list until Ctrl+S, when
 * SaveDatePlaceData swaps the snapshot entries in the region list for the working list, saves and
 * refreshes. currentDate indexes the working list, with -1 for no selection. DrawOverlay records
 * the overlay row under the mouse, which the next Update uses for click selection.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    class Editor_Date : EditorMode
    {
        /// <summary>
        /// Index into CurrentDatePlacesInLevel, -1 for none. The constructor leaves it at the int
        /// default 0, so the first place starts selected; with an empty list 0 selects nothing, yet
        /// the exit check stays off until Escape sets -1.
        /// </summary>
        int currentDate;

        /// <summary>
        /// Null for -1 or any index past the end, for example 0 on an empty list.
        /// </summary>
        DatePlace selectedDate
        {
            get
            {
                if (currentDate == -1 || currentDate >= CurrentDatePlacesInLevel.Count)
                {
                    return null;
                }
                return CurrentDatePlacesInLevel[currentDate];
            }
        }

        /// <summary>
        /// Snapshot of this level's places as last loaded or saved; on save its members, found with
        /// List.Contains, are the ones removed from the region list before the working list is
        /// added back.
        /// </summary>
        List<DatePlace> SavedDatePlacesInLevel = new List<DatePlace>();
        List<DatePlace> CurrentDatePlacesInLevel = new List<DatePlace>();

        DatePlace mouseOverSelectedPlace;

        /// <summary>
        /// Edits the selected place's HintTag; its NameChanged event writes the new text back
        /// through HintName_Changed.
        /// </summary>
        GUIControlTextBox hintName = new GUIControlTextBox(new Rectangle(20, 60, 200, 30), "", true, false, true);

        public Editor_Date()
        {
            IsMainViewVisible = true;
            DrawInWorld = true;
            hintName.NameChanged += HintName_Changed;
            // The places must be loaded before RefreshDatesForLevel reads
            // DatePlaceManager.placesForDates.
            DatePlaceManager.LoadDatePlaces(GameStateGameModeEditor.currentOverview);

            RefreshDatesForLevel();
        }

        /// <summary>
        /// Spaces become underscores, so "old mill" is stored as "old_mill"; with nothing selected
        /// the change is dropped.
        /// </summary>
        private void HintName_Changed(string newname)
        {
            if (selectedDate != null)
            {
                selectedDate.HintTag = newname.Replace(" ", "_");
            }
        }

        /// <summary>
        /// Both lists are cleared first and stay empty if the region has no entry. They are
        /// separate lists over the same DatePlace objects, which are reference types, so hint and
        /// rectangle edits change the manager's objects at once; only adds and deletions wait for a
        /// save.
        /// </summary>
        private void RefreshDatesForLevel()
        {
            SavedDatePlacesInLevel.Clear();
            CurrentDatePlacesInLevel.Clear();
            RegionRep region = GameStateGameModeEditor.GetRegionForCurrentMap();
            if (DatePlaceManager.placesForDates.ContainsKey(region))
            {
                for (int i = 0; i < DatePlaceManager.placesForDates[region].Count; i++)
                {
                    if (DatePlaceManager.placesForDates[region][i].Level == GameStateGameModeEditor.GetCurrentMapID())
                    {
                        SavedDatePlacesInLevel.Add(DatePlaceManager.placesForDates[region][i]);
                    }
                }
                CurrentDatePlacesInLevel.AddRange(SavedDatePlacesInLevel);
            }
        }

        /// <summary>
        /// A region with no list gets an empty one. Removing the snapshot and then appending the
        /// working list drops deleted places and adds new ones; the refresh afterwards makes the
        /// snapshot match what was written.
        /// </summary>
        private void SaveDatePlaceData()
        {
            RegionRep region = GameStateGameModeEditor.GetRegionForCurrentMap();
            if (DatePlaceManager.placesForDates.ContainsKey(region))
            {
                DatePlaceManager.placesForDates[region].RemoveAll(RemoveOldSavedPlaces);
            }
            else
            {
                DatePlaceManager.placesForDates.Add(region, new List<DatePlace>());
            }

            DatePlaceManager.placesForDates[region].AddRange(CurrentDatePlacesInLevel);

            DatePlaceManager.SaveDatePlaces();

            RefreshDatesForLevel();
        }

        /// <summary>
        /// Predicate for RemoveAll: true for the places that were part of this level at the last
        /// load or save.
        /// </summary>
        private bool RemoveOldSavedPlaces(DatePlace obj)
        {
            return SavedDatePlacesInLevel.Contains(obj);
        }

        /// <summary>
        /// Camera and zoom input runs every frame, even while typing; while the hint box is in edit
        /// mode it takes all other input.
        /// </summary>
        public override void Update()
        {
            BaseGame.CheckCameraAndZoomInput(Rectangle.Empty);

            if (hintName.EnterNameMode)
            {
                hintName.Update();
                return;
            }

            // With a selection Escape only clears it; ExitModeCheck runs only when nothing is
            // selected, so leaving takes a second Escape.
            if (currentDate == -1)
            {
                ExitModeCheck();
            }
            else if (BaseGame.WasKeyPressed_Old(Keys.Escape, false))
            {
                SetCurrentDate(-1);
            }
            UpdateGeneral();
        }

        /// <summary>
        /// The hint box is synced to the new selection, or emptied when there is none. The view
        /// jumps to the place's centre unless its rectangle's top-left is still at (0,0).
        /// </summary>
        private void SetCurrentDate(int id)
        {
            currentDate = id;        
            
            hintName.SetName(selectedDate != null ? selectedDate.HintTag : "");

            if (selectedDate != null && (selectedDate.Location.Location != Point.Zero))
            {
                GameStateGameModeEditor.GoToLevelCoords(selectedDate.Location.Center);
            }
        }

        private void UpdateGeneral()
        {
            // + appends a new place for this map and selects it, ready to be drawn with Shift or
            // Ctrl.
            if (BaseGame.WasKeyPressed_Old(Keys.OemPlus, false))
            {
                CurrentDatePlacesInLevel.Add(new DatePlace { Level = GameStateGameModeEditor.GetCurrentMapID() });
                SetCurrentDate(CurrentDatePlacesInLevel.Count - 1);
            }

            // ] steps forward and wraps from the last index to 0; from -1 it also goes to 0, which
            // selects nothing when the list is empty.
            if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets, false))
            {
                if (currentDate < CurrentDatePlacesInLevel.Count - 1)
                {
                    SetCurrentDate(currentDate + 1);
                }
                else
                {
                    SetCurrentDate(0);
                }
            }

            // [ steps back and wraps from 0 or -1 to the last entry; on an empty list it does
            // nothing.
            if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets, false))
            {
                if (currentDate > 0)
                {
                    SetCurrentDate(currentDate - 1);
                }
                else if (CurrentDatePlacesInLevel.Count > 0)
                {
                    SetCurrentDate(CurrentDatePlacesInLevel.Count - 1);
                }
            }

            if (BaseGame.IsCtrlDown(false) && BaseGame.WasKeyPressed_Old(Keys.S, false))
            {
                SaveDatePlaceData();
            }

            if (selectedDate != null && BaseGame.WasKeyPressed_Old(Keys.F2, false))
            {
                hintName.SetName(selectedDate.HintTag);
                hintName.EnterTextEditMode();
            }

            // Shift+click puts the selected place's top-left at the mouse with a 100x100 size;
            // holding the button resizes toward the mouse with at least 100 per axis. Example:
            // top-left (500,300) and mouse (550,700) give size (100,400).
            if (selectedDate != null && BaseGame.IsShiftDown(false))
            {
                if (GameStatePlayGame.IsPrimaryMouseButtonJustPressed())
                {
                    selectedDate.Location.Location = BaseGame.MouseRelativePosition.Location;
                    selectedDate.Location.Size = new Point(100);
                }
                else if (GameStatePlayGame.IsPrimaryMouseButtonPressed())
                {
                    selectedDate.Location.Size = new Point(
                        Math.Max(100, BaseGame.MouseRelativePosition.X - selectedDate.Location.Location.X), 
                        Math.Max(100, BaseGame.MouseRelativePosition.Y - selectedDate.Location.Location.Y));
                }
            }


            // Ctrl+click creates a new place at the mouse and selects it, so selectedDate is
            // non-null on the next line; holding the button sizes it as with Shift.
            if (BaseGame.IsCtrlDown(false))
            {
                if (GameStatePlayGame.IsPrimaryMouseButtonJustPressed())
                {
                    CurrentDatePlacesInLevel.Add(new DatePlace { Level = GameStateGameModeEditor.GetCurrentMapID() });
                    SetCurrentDate(CurrentDatePlacesInLevel.Count - 1);

                    selectedDate.Location.Location = BaseGame.MouseRelativePosition.Location;
                    selectedDate.Location.Size = new Point(100);
                }
                else if (GameStatePlayGame.IsPrimaryMouseButtonPressed())
                {
                    selectedDate.Location.Size = new Point(
                        Math.Max(100, BaseGame.MouseRelativePosition.X - selectedDate.Location.Location.X),
                        Math.Max(100, BaseGame.MouseRelativePosition.Y - selectedDate.Location.Location.Y));
                }
            }

            // A plain click selects the first place whose world rectangle holds the mouse.
            // Otherwise it takes the overlay row hovered during the last DrawOverlay, if that
            // place belongs to the current map.
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen && BaseGame.mouseInput.isOnscreen && !BaseGame.IsShiftDown(false) && !BaseGame.IsCtrlDown(false))
            {
                bool mouseOverSomething = false;
                for (int i = 0; i < CurrentDatePlacesInLevel.Count; i++)
                {
                    if (CurrentDatePlacesInLevel[i].Location.Intersects(BaseGame.MouseRelativePosition))
                    {
                        SetCurrentDate(i);
                        mouseOverSomething = true;
                        break;
                    }
                }

                if (!mouseOverSomething && mouseOverSelectedPlace != null && mouseOverSelectedPlace.Level == GameStateGameModeEditor.GetCurrentMapID())
                {
                    SetCurrentDate(CurrentDatePlacesInLevel.IndexOf(mouseOverSelectedPlace));
                }
            }

            // Deleting affects only the working list; the manager loses the place on the next
            // save.
            if (BaseGame.WasKeyPressed_Old(Keys.Delete, false) && (selectedDate != null))
            {
                CurrentDatePlacesInLevel.RemoveAt(currentDate);
                SetCurrentDate(-1);
            }
        }

        /// <summary>
        /// Only the place at currentDate is drawn as selected; with -1 none is.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            for (int i = 0; i < CurrentDatePlacesInLevel.Count; i++)
            {
                CurrentDatePlacesInLevel[i].Draw(game, i == currentDate);
            }
        }

        /// <summary>
        /// pos is the running y of the text; each place row sits 25 pixels below the previous line.
        /// mouseOverSelectedPlace is reset and recomputed here on every draw.
        /// </summary>
        internal override void DrawOverlay(BaseGame game)
        {
            int pos = 0;

            game.DrawStyledString("Editing mode", new Vector2(10, pos += 20), TextStyleEnum.MENU_TEXT);
            game.DrawStyledString("Press + to add a date area", new Vector2(10, pos += 20), TextStyleEnum.MENU_TEXT);

            mouseOverSelectedPlace = null;

            if (DatePlaceManager.placesForDates.ContainsKey(GameStateGameModeEditor.GetRegionForCurrentMap()))
            {
                List<DatePlace> datePlaces = DatePlaceManager.placesForDates[GameStateGameModeEditor.GetRegionForCurrentMap()];
                // This counts all of the region's places in the manager, not only this level's.
                game.DrawStyledString(string.Format("Total date spots for region {0}", datePlaces.Count), new Vector2(10, pos += 20), TextStyleEnum.INVALID_TEXT);
                
            }
            else
            {
                game.DrawStyledString(string.Format("No date spots for region {0}", GameStateGameModeEditor.GetRegionForCurrentMap()), new Vector2(10, pos += 20), TextStyleEnum.UNSELECTED_TEXT);
            }

            for (int i = 0; i < CurrentDatePlacesInLevel.Count; i++)
            {
                // The hover box is tested at pos+25 before pos is advanced, so it lines up with
                // the row drawn just below it; the screen mouse position is used, not the world
                // one.
                if (BaseGame.mouseInput.MousePosition.Intersects(new Rectangle(10, pos + 25, 500, 20)))
                {
                    mouseOverSelectedPlace = CurrentDatePlacesInLevel[i];
                }

                // A red bar marks places that are not navigable.
                if (!CurrentDatePlacesInLevel[i].IsNavigable())
                {
                    game.DrawColoredRectangle(new Rectangle(0, (pos + 25), 250, 20), Color.Red);
                }

                game.DrawStyledString("Date spot in " + GameStateGameModeEditor.currentOverview.MapLookup[CurrentDatePlacesInLevel[i].Level].LevelName, new Vector2(10, pos += 25),
                    mouseOverSelectedPlace == CurrentDatePlacesInLevel[i] ? TextStyleEnum.INVALID_TEXT : TextStyleEnum.MENU_TEXT);
                game.DrawStyledString("Hint:" + CurrentDatePlacesInLevel[i].HintTag, new Vector2(350, pos),
                    string.IsNullOrWhiteSpace(CurrentDatePlacesInLevel[i].HintTag) ? TextStyleEnum.UNSELECTED_TEXT : TextStyleEnum.INVALID_TEXT);
                game.DrawStyledString("Text:" + TextManager.GiveMeRandomTextFromGroup(CurrentDatePlacesInLevel[i].HintTag), new Vector2(700, pos),
                    string.IsNullOrWhiteSpace(TextManager.GiveMeRandomTextFromGroup(CurrentDatePlacesInLevel[i].HintTag)) ? TextStyleEnum.UNSELECTED_TEXT : TextStyleEnum.INVALID_TEXT);
            }

            // Always true when currentDate is -1, so the quit hint shows whenever nothing is
            // selected; with a selection it keeps the indexer within the list.
            if (CurrentDatePlacesInLevel.Count > currentDate)
            {
                if (currentDate == -1)
                {
                    game.DrawStyledString("Press escape to quit", new Vector2(10, pos += 20), TextStyleEnum.MENU_TEXT);
                }
                else
                {
                    game.DrawStyledString(string.Format("Selected date {0} of {1}", currentDate + 1, CurrentDatePlacesInLevel.Count), new Vector2(10, pos += 20), TextStyleEnum.MENU_TEXT);
                    game.DrawStyledString(string.Format("{0}", CurrentDatePlacesInLevel[currentDate].Location), new Vector2(10, pos += 20), TextStyleEnum.MENU_TEXT);
                }
            }
        }
    }
}
