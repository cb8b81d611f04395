/*
 * Runs a full-screen editor for the global list of growable presets, with a name-sorted list on
 * the left and the selected preset's settings on the right. DrawOverlay both draws and detects
 * hovering: it stores which list row, condition row or highlight row is under the mouse, and
 * Update acts on that stored state on its next call, so the two must run in alternation.
 * Scroll-wheel edits to numeric and boolean fields are applied directly inside DrawOverlay. While
 * an item is being chosen, an embedded ItemPicker takes over both methods. Pressing Alt over the
 * condition row opens an enum picker whose choice is committed when Alt is released.
 */
namespace TopDownEditor
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using MonoProtoFramework;
    using MonoProtoFramework.GUI;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Enter saves the presets and reports the selection through the callback; Escape leaves
    /// without saving.
    /// </summary>
    internal class GrowableEditorMode : EditorMode
    {
        private Color MainTextColor = Color.PapayaWhip;
        /// <summary>
        /// True while the embedded ItemPicker owns input and drawing; both Update and DrawOverlay
        /// check it first.
        /// </summary>
        private bool selectingPickup;
        /// <summary>
        /// Decides where the picker's accepted item goes: true links that item to the preset as its
        /// seed, false makes it the preset's result loot.
        /// </summary>
        private bool selectingPickupForSeed;
        private ItemPicker pickupPicker = new ItemPicker(0, null, PickupType.MAX);
        /// <summary>
        /// Index into GrowablePresetManager.presets, not into orderedlist; -1 or any out-of-range
        /// value means nothing is selected, which IsValidPreset checks.
        /// </summary>
        private int SelectedPreset = -1;
        /// <summary>
        /// Receives the selected preset index when Enter closes the editor.
        /// </summary>
        private Action<int> onSelectedGrowable;
        /// <summary>
        /// Presets sorted by ResultName, each paired with its index in the global list, so the
        /// selection is kept by global index while navigation follows the sorted order.
        /// </summary>
        private List<GrowablePresetContainer> orderedlist = new List<GrowablePresetContainer>();
        /// <summary>
        /// Set during DrawOverlay when the mouse is over the condition row; Update reads it to
        /// decide whether an Alt press opens the enum picker.
        /// </summary>
        private GrowableEditorMode.ConditionToSet mouseoverCondition;
        /// <summary>
        /// Non-None from an Alt press over the condition row until Alt is released; while set,
        /// Update returns early and DrawOverlay draws the enum choices.
        /// </summary>
        private GrowableEditorMode.ConditionToSet settingCondition;
        /// <summary>
        /// Index of the enum entry under the mouse, recomputed on each draw while the picker is
        /// open; -1 means none, and releasing Alt at -1 changes nothing.
        /// </summary>
        private int altValue = -1;
        /// <summary>
        /// Reset at the start of each full draw and set while the highlight row is hovered, so a
        /// click opens the sprite editor only if that row was under the mouse on the last draw.
        /// </summary>
        private bool selectHighlightedSprite;
        /// <summary>
        /// Index of the first orderedlist entry drawn; the scroll wheel over the list column moves
        /// it in steps of 5.
        /// </summary>
        private int listoffset;
        /// <summary>
        /// Global index of the list row under the mouse on the last draw, or -1.
        /// </summary>
        private int mouseOverPreset = -1;

        public GrowableEditorMode(int selected, Action<int> onSelectedGrowable)
        {
            this.onSelectedGrowable = onSelectedGrowable;
            this.AllowFurtherOverlayDrawing = false;
            this.IsMainViewVisible = false;
            this.SelectedPreset = selected;
            // Builds the sorted list at once, because drawing and navigation read orderedlist from
            // the first frame.
            this.RefreshOrderedList();
        }

        /// <summary>
        /// Rebuilds orderedlist from scratch, so presets added later, or names changed later, only
        /// show in the right order after another call.
        /// </summary>
        private void RefreshOrderedList()
        {
            orderedlist.Clear();
            for(int i = 0; i < GrowablePresetManager.presets.Count; i++)
            {
                orderedlist.Add(new GrowablePresetContainer(GrowablePresetManager.presets[i], i));
            }

            // string.CompareTo compares with the current culture, and List.Sort is unstable, so
            // presets with equal names have no fixed relative order.
            orderedlist.Sort(delegate (GrowablePresetContainer a, GrowablePresetContainer b)
            {
                return a.preset.ResultName.CompareTo(b.preset.ResultName);
            });
        }

        public override void Update()
        {
            // Alt is handled first because everything below is skipped while Alt is held. A fresh
            // Alt press starts condition picking only if the last draw found the mouse over the
            // condition row.
            if (BaseGame.IsKeyJustDown_Old(Keys.LeftAlt) || BaseGame.IsKeyJustDown_Old(Keys.RightAlt))
            {
                if(mouseoverCondition != ConditionToSet.None)
                {
                    settingCondition = mouseoverCondition;
                    // Cleared so that a stale hover cannot be committed before the next draw
                    // recomputes it.
                    altValue = -1;
                }
            }
            else
                if (BaseGame.IsAltDown() == false && settingCondition != ConditionToSet.None)
            {
                // Reached once Alt has been released while picking: the entry hovered on the last
                // draw, if any, is cast straight to SimpleConditionType and stored on the preset,
                // and picking ends in either case.
                if (altValue != -1)
                {
                    if (settingCondition == ConditionToSet.First)
                    {
                        GrowablePresetManager.presets[SelectedPreset].activateCondition = (SimpleConditionType)altValue;
                    }
                }
                settingCondition = ConditionToSet.None;
            }

            // Holding Alt freezes all other editing, including the item picker.
            if (BaseGame.IsAltDown()) return;
            // Escape first backs out of the item picker and only closes the editor when no picker
            // is open; closing this way saves nothing.
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                if (selectingPickup)
                {
                    selectingPickup = false;
                }
                else
                {
                    this.Finished = true;
                }
            }

            // Enter is ignored while picking. Otherwise it reports the current selection (which
            // can be -1), closes the editor and saves the preset list; item files are saved only
            // by Ctrl+S.
            if(BaseGame.WasKeyPressed_Old(Keys.Enter) && selectingPickup == false)
            {
                onSelectedGrowable?.Invoke(SelectedPreset);
                this.Finished = true;
                GrowablePresetManager.SavePresets();
            }

            // While picking, only the picker gets input. When it finishes, the accepted item is
            // applied (-1 means nothing was accepted), the picker is cleaned up, and the rest of
            // Update is skipped for this frame.
            if (selectingPickup)
            {
                pickupPicker.Update();
                if(pickupPicker.Finished)
                {
                    if(pickupPicker.AcceptedLootIdx != -1)
                    {
                        if(IsValidPreset(SelectedPreset))
                        {
                            if(selectingPickupForSeed)
                            {
                                // The seed link is stored on the item, so an accepted id that is
                                // not in FullItemLookup changes nothing.
                                if(LootManager.FullItemLookup.ContainsKey(pickupPicker.AcceptedLootIdx))
                                {
                                    LootManager.FullItemLookup[pickupPicker.AcceptedLootIdx].GrowablePresetIdx = SelectedPreset;
                                }
                            }
                            else
                            {
                                // In result mode the accepted id is written directly onto the
                                // preset.
                                GrowablePresetManager.presets[SelectedPreset].ResultLootID = pickupPicker.AcceptedLootIdx;
                            }
                        }
                    }

                    pickupPicker.Cleanup();
                    selectingPickup = false;
                    return;
                }
            }
            else
            {
                // selectHighlightedSprite comes from the last DrawOverlay, so this branch runs for
                // a click on the highlight row. It switches to the sprite list editor, preselects
                // the current highlight sprite or a fixed fallback index when none is set (-1),
                // and subscribes ChosenHighlightSprite to receive the pick.
                if (selectHighlightedSprite == true && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    BaseGame.ToggleSpriteListEditorMode();
                    if (IsValidPreset(SelectedPreset))
                    {
                        BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED);
                        BaseGame.spriteListEditor.SetSelectedSpriteIndex(GrowablePresetManager.presets[SelectedPreset].HighlightSprite != -1 ? GrowablePresetManager.presets[SelectedPreset].HighlightSprite : 14632);
                    }
                    BaseGame.spriteListEditor.SetPurpose("Set ingame sprite for " + GrowablePresetManager.presets[SelectedPreset].ResultName);
                    GameStateGameModeEditor.returnFromSpriteEditorAction += new Action<int>(ChosenHighlightSprite);
                }

                if (BaseGame.WasKeyPressed_Old(Keys.OemPlus))
                {
                    // The plus key appends a preset with fixed defaults, using the first EAItems
                    // entry as its result. It selects the preset by its new global index and
                    // rebuilds the sorted list so the preset appears in name order.
                    GrowablePresetManager.presets.Add(new GrowablePreset(3, 0, LootManager.EAItems[0].UniqueID, true, true, 0, 25));
                    SelectedPreset = GrowablePresetManager.presets.Count - 1;
                    RefreshOrderedList();
                }

                // Next and previous follow the sorted order and wrap around. Example: with sorted
                // listIDs [2, 0, 1] and 0 selected, 0 is found at i = 1, so 1 becomes selected;
                // from 1 (i = 2, the last entry) the selection wraps to 2. If the selection is not
                // in the list, nothing changes.
                if (BaseGame.WasKeyPressed_Old(Keys.OemPeriod) || BaseGame.WasKeyPressed_Old(Keys.Down))
                {
                    for(int i = 0; i < orderedlist.Count; i++)
                    {
                        if(orderedlist[i].listID == SelectedPreset)
                        {
                            SelectedPreset = i == orderedlist.Count - 1 ? orderedlist[0].listID : orderedlist[i + 1].listID;
                            break;
                        }
                    }
                }

                // The wheel scrolls the list only while the mouse is left of x = 280, the list
                // column; elsewhere DrawOverlay uses it to edit detail fields. Example with 12
                // presets: scrolling down from offset 10 gives 15, which is clamped to 11, so at
                // least one row stays visible.
                if(BaseGame.mouseInput.MousePosition.X < 280)
                {
                    if(BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        listoffset += 5;
                        if(listoffset > orderedlist.Count - 1)
                        {
                            listoffset = orderedlist.Count - 1;
                        }
                    }
                    else
                        if(BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        listoffset -= 5;
                        if(listoffset < 0)
                        {
                            listoffset = 0;
                        }
                    }
                }

                // Same as the next-preset step, but going backwards and wrapping from the first
                // entry to the last.
                if (BaseGame.WasKeyPressed_Old(Keys.OemComma) || BaseGame.WasKeyPressed_Old(Keys.Up))
                {
                    for (int i = 0; i < orderedlist.Count; i++)
                    {
                        if (orderedlist[i].listID == SelectedPreset)
                        {
                            SelectedPreset = i == 0 ? orderedlist[orderedlist.Count - 1].listID : orderedlist[i - 1].listID;
                            break;
                        }
                    }
                }

                // Ctrl+S saves both the presets and the item files, so seed links, which are
                // stored on items, persist as well.
                if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
                {
                    GrowablePresetManager.SavePresets();
                    // also save items
                    LootManager.SaveItemFiles();
                }

                // mouseOverPreset was set by the last draw, so clicking a list row selects that
                // row's global index.
                if(mouseOverPreset != -1)
                {
                    if(BaseGame.mouseInput.mouseLeftClickedOnScreen)
                    {
                        SelectedPreset = mouseOverPreset;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the sprite chosen in the sprite list editor to whichever preset is selected when
        /// the callback runs, and ignores it if no valid preset is selected.
        /// </summary>
        private void ChosenHighlightSprite(int sprite)
        {
            if (IsValidPreset(SelectedPreset))
            {
                GrowablePresetManager.presets[SelectedPreset].HighlightSprite = sprite;
            }
        }

        /// <summary>
        /// Besides drawing, this updates the hover state that Update reads and applies scroll-wheel
        /// edits to the selected preset. Each row tests the mouse against its own rectangle, so
        /// only the hovered row responds to the wheel.
        /// </summary>
        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.DarkSlateGray);
            game.DrawStyledString("Growable Editor", new Vector2(10, 10), TextStyleEnum.TOP_DOWN_EDITOR_HEADER, TextAlignment.LEFT_ALIGN);
            // The picker draws over the background and header; hover state keeps its last values,
            // but Update does not read it while picking.
            if (selectingPickup)
            {
                pickupPicker.DrawOverlay(game);
                return;
            }

            // Reset before recomputing, so a row that is no longer hovered loses its effect.
            this.selectHighlightedSprite = false;
            mouseOverPreset = -1;
            // List rows are 20 px high, and ypos is advanced before it is used, so the row at
            // listoffset sits at y = 30, the next at y = 50, and so on.
            int ypos = 10;
            for(int i = listoffset; i < orderedlist.Count; i++)
            {
                Rectangle drawrect = new Rectangle(0, ypos += 20, 250, 20);
                game.DrawString( orderedlist[i].listID + " | " + orderedlist[i].preset.ResultName, new Vector2(10, ypos), orderedlist[i].listID == SelectedPreset ? Color.Gold : Color.White);
                if(drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                    mouseOverPreset = orderedlist[i].listID;
                }
            }

            // Detail rows are 30 px high, starting at (280, 30). drawrect.Y is advanced after each
            // row, so each row's hit rectangle matches the place where its text is drawn.
            if (IsValidPreset(SelectedPreset))
            {
                Rectangle drawrect = new Rectangle(280, 30, 250, 30);
                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                    if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        // Wheel down decrements and wheel up increments, clamped to
                        // 0..DAYS_IN_SEASON.
                        GrowablePresetManager.presets[SelectedPreset].MaxGrowingStage = Math.Max(0, GrowablePresetManager.presets[SelectedPreset].MaxGrowingStage - 1);
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        GrowablePresetManager.presets[SelectedPreset].MaxGrowingStage = Math.Min(GameStatePlayGame.DAYS_IN_SEASON, GrowablePresetManager.presets[SelectedPreset].MaxGrowingStage + 1);
                    }
                }
                game.DrawString(GrowablePresetManager.presets[SelectedPreset].MaxGrowingStage + " stages (or days)", new Vector2(drawrect.X + 5, drawrect.Y), Color.White);
                drawrect.Y += drawrect.Height;

                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                    if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        // Water moves in steps of 5, clamped to 0..WATER_REQUIRED_CAP; for
                        // example, 3 scrolled down becomes max(0, -2) = 0.
                        GrowablePresetManager.presets[SelectedPreset].WaterRequiredToGrow = Math.Max(0, GrowablePresetManager.presets[SelectedPreset].WaterRequiredToGrow - 5);
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        GrowablePresetManager.presets[SelectedPreset].WaterRequiredToGrow = Math.Min(Component_Growable.WATER_REQUIRED_CAP, GrowablePresetManager.presets[SelectedPreset].WaterRequiredToGrow + 5);
                    }
                }
                game.DrawString(GrowablePresetManager.presets[SelectedPreset].WaterRequiredToGrow + " water to grow", new Vector2(drawrect.X + 5, drawrect.Y), Color.White);
                drawrect.Y += drawrect.Height;

                // Clicking the result row opens the picker in result mode on the current result
                // id; Update applies the choice.
                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                    if(BaseGame.mouseInput.mouseLeftClickedOnScreen)
                    {
                        this.selectingPickup = true;
                        this.selectingPickupForSeed = false;
                        this.pickupPicker.Init(GrowablePresetManager.presets[SelectedPreset].ResultLootID, PickupType.MAX);
                    }
                }
                game.DrawString(GrowablePresetManager.presets[SelectedPreset].ResultLootID + " : " + GrowablePresetManager.presets[SelectedPreset].ResultName, new Vector2(drawrect.X + 5, drawrect.Y), Color.White);
                drawrect.Y += drawrect.Height;

                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                    {
                        this.selectingPickup = true;
                        this.selectingPickupForSeed = true;
                        // Seed mode preselects the first linked seed found, or -1 if there is
                        // none.
                        this.pickupPicker.Init(GetSeedForSelected(), PickupType.MAX);
                    }
                }
                string name = "No Seed Set";
                // GetAllSeedsForSelected is reached only when at least one linked seed exists, so
                // the string it trims is never empty.
                if (GetSeedForSelected() != -1)
                    name = "Seed is " + GetAllSeedsForSelected();
                game.DrawString(name, new Vector2(drawrect.X + 5, drawrect.Y), Color.White);
                drawrect.Y += drawrect.Height;

                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                    if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        GrowablePresetManager.presets[SelectedPreset].StartRipe = false;
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        GrowablePresetManager.presets[SelectedPreset].StartRipe = true;
                    }
                }
                game.DrawString(GrowablePresetManager.presets[SelectedPreset].StartRipe ? "Starts ripe" : "Not ripe to start", new Vector2(drawrect.X + 5, drawrect.Y), Color.White);
                drawrect.Y += drawrect.Height;

                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                    if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        // Start and end times are each clamped to 0..25 separately.
                        GrowablePresetManager.presets[SelectedPreset].StartTimeOfDay = Math.Max(0, GrowablePresetManager.presets[SelectedPreset].StartTimeOfDay - 1);
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        GrowablePresetManager.presets[SelectedPreset].StartTimeOfDay = Math.Min(25, GrowablePresetManager.presets[SelectedPreset].StartTimeOfDay + 1);
                    }
                }
                game.DrawString("Start time is " + GrowablePresetManager.presets[SelectedPreset].StartTimeOfDay, new Vector2(drawrect.X + 5, drawrect.Y), Color.White);
                drawrect.Y += drawrect.Height;

                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                    if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        GrowablePresetManager.presets[SelectedPreset].EndTimeOfDay = Math.Max(0, GrowablePresetManager.presets[SelectedPreset].EndTimeOfDay - 1);
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        GrowablePresetManager.presets[SelectedPreset].EndTimeOfDay = Math.Min(25, GrowablePresetManager.presets[SelectedPreset].EndTimeOfDay + 1);
                    }
                }
                game.DrawString("End time is " + GrowablePresetManager.presets[SelectedPreset].EndTimeOfDay, new Vector2(drawrect.X + 5, drawrect.Y), Color.White);
                drawrect.Y += drawrect.Height;

                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                    if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        // Clamped to 0..7.
                        GrowablePresetManager.presets[SelectedPreset].SpecificDayPresent = Math.Max(0, GrowablePresetManager.presets[SelectedPreset].SpecificDayPresent - 1);
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        GrowablePresetManager.presets[SelectedPreset].SpecificDayPresent = Math.Min(7, GrowablePresetManager.presets[SelectedPreset].SpecificDayPresent + 1);
                    }
                }
                game.DrawString("Day present is " + GrowablePresetManager.presets[SelectedPreset].SpecificDayPresent, new Vector2(drawrect.X + 5, drawrect.Y), Color.White);
                drawrect.Y += drawrect.Height;

                // The season boxes take up one row slot.
                DrawSeasonFlags(game, drawrect.X, drawrect.Y);
                drawrect.Y += drawrect.Height;

                // When UseLootPic is on, the result item's picture is drawn at a fixed spot,
                // looked up by ResultLootID.
                if (GrowablePresetManager.presets[SelectedPreset].UseLootPic)
                {
                    LootManager.FullItemLookup[GrowablePresetManager.presets[SelectedPreset].ResultLootID].Draw(game, new Rectangle(500, 100, 64, 64));
                }

                // Recomputed on every draw; Update's Alt check reads it.
                this.mouseoverCondition = ConditionToSet.None;
                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    mouseoverCondition = ConditionToSet.First;
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                }
                game.DrawString("Active Condition is " + GrowablePresetManager.presets[SelectedPreset].activateCondition, new Vector2(drawrect.X + 5, drawrect.Y), Color.White);
                drawrect.Y += drawrect.Height;

                // While a condition is being picked, the screen is dimmed and every
                // SimpleConditionType name is drawn as a box. altValue ends as the index of the
                // last hovered box, and Update commits it when Alt is released.
                if (this.settingCondition != ConditionToSet.None)
                {
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.7f);
                    
                    Point drawHere = new Point(10, 10);
                    this.altValue = -1;
                    List<string> wut = UtilityFunctions.GetEnumValueList(typeof(SimpleConditionType));
                    for(int i = 0; i < wut.Count; i++)
                    {
                        if(UI_Helpers.DrawMiniBoxIsMouseOver(game, wut[i].ToString(), drawHere))
                        {
                            this.altValue = i;
                        }
                        drawHere.Y += 50;
                        // Boxes step down 50 px from y = 10. When the next box would pass the
                        // window bottom, the column moves 200 px right and starts again at y = 10.
                        if(drawHere.Y + 50 > BaseGame.GameWindowHeight)
                        {
                            drawHere.X += 200;
                            drawHere.Y = 10;
                        }
                    }
                }

                // Two row slots are left empty between the condition row and the loot-picture
                // toggle.
                drawrect.Y += drawrect.Height;

                drawrect.Y += drawrect.Height;

                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                    if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        GrowablePresetManager.presets[SelectedPreset].UseLootPic = false;
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        GrowablePresetManager.presets[SelectedPreset].UseLootPic = true;
                    }
                }
                game.DrawString(GrowablePresetManager.presets[SelectedPreset].UseLootPic ? "Use loot pic" : "No loot pic", new Vector2(drawrect.X + 5, drawrect.Y), Color.White);

                drawrect.Y += drawrect.Height;

                // Hovering only sets the flag; Update handles the click on its next call.
                if (drawrect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    selectHighlightedSprite = true;
                    game.DrawRectOutline(Color.Gold, drawrect, 1);
                }

                game.DrawString("Highlight is " + GrowablePresetManager.presets[SelectedPreset].HighlightSprite, new Vector2(drawrect.X + 5, drawrect.Y), Color.White);

                // A preview of the highlight sprite is drawn 300 px to the right, but only when
                // one is set.
                if (GrowablePresetManager.presets[SelectedPreset].HighlightSprite != -1)
                {
                    UI_Helpers.DrawExpandedSprite(game, GrowablePresetManager.presets[SelectedPreset].HighlightSprite, new Point(drawrect.X + 300, drawrect.Y), Color.White);
                }

                drawrect.Y += drawrect.Height;

                // These info panels sit at fixed positions to the right of the detail rows.
                DrawProverbInfoForPreset(game);
                DrawInWorldUses(game, SelectedPreset);
            }
        }

        /// <summary>
        /// Joins the names of every seed item linked to the selected preset with commas, then
        /// removes the trailing comma, so "A,B," becomes "A,B". Each call scans the whole item
        /// table.
        /// </summary>
        private string GetAllSeedsForSelected()
        {
            string result = "";
            foreach(var loot in LootManager.FullItemLookup)
            {
                if(loot.Value.typeOfPickup == PickupType.SEED && loot.Value.GrowablePresetIdx == SelectedPreset)
                {
                    result += loot.Value.Name + ",";
                }
            }
            return result.Remove(result.Length - 1, 1);
        }

        /// <summary>
        /// Returns the UniqueID of the first linked seed in the dictionary's enumeration order, or
        /// -1 when there is none; a preset can have several seeds.
        /// </summary>
        private int GetSeedForSelected()
        {
            foreach (var loot in LootManager.FullItemLookup)
            {
                if (loot.Value.typeOfPickup == PickupType.SEED && loot.Value.GrowablePresetIdx == SelectedPreset)
                {
                    return loot.Value.UniqueID;
                }
            }

            return -1;
        }

        /// <summary>
        /// For each level in the current overview's checklist, counts the AutoGrower interactables
        /// that use this preset. Only levels with a nonzero count are listed, 30 px apart starting
        /// at (720, 100).
        /// </summary>
        private void DrawInWorldUses(BaseGame game, int selectedPreset)
        {
            Vector2 drawPoint = new Vector2(720, 100);
            foreach(var obs in GameStateGameModeEditor.currentOverview.eAItemChecklist.EAItemsPerLevel)
            {
                int count = 0;
                foreach(var p in obs.Value)
                {
                    if(p.GetGameObject() is InteractableObject interact && interact.type == InteractType.AutoGrower && interact.GrowingPreset == selectedPreset)
                    {
                        count++;
                    }
                }
                if(count > 0)
                {
                    game.DrawStyledString("Spawn in " + obs.Key + " x " + count, drawPoint, TextStyleEnum.EA_LEVEL_STRING, TextAlignment.LEFT_ALIGN);
                    drawPoint.Y += 30;
                }
            }
        }

        /// <summary>
        /// Shows the three proverb texts of the preset's result item, wrapped to 400 px and spaced
        /// 110 px apart from (1100, 100); nothing is drawn if the item has no proverb entry.
        /// </summary>
        private void DrawProverbInfoForPreset(BaseGame game)
        {
            int Width = 400;
            int ID = GrowablePresetManager.presets[SelectedPreset].ResultLootID;
            int lineAdvanceAmount = 110;
            Vector2 where = new Vector2(1100, 100);
            if (LootManager.ItemProverbs.ContainsKey(ID) == false) return;
            game.DrawStyledString(LootManager.ItemProverbs[ID].GetLocationProverb1(), where, TextStyleEnum.LOOT_PROVERB, TextAlignment.LEFT_ALIGN, null, Width);
            where.Y += lineAdvanceAmount;
            game.DrawStyledString(LootManager.ItemProverbs[ID].GetLocationProverb2(), where, TextStyleEnum.LOOT_PROVERB, TextAlignment.LEFT_ALIGN, null, Width);
            where.Y += lineAdvanceAmount;
            game.DrawStyledString(LootManager.ItemProverbs[ID].GetUseProverb(), where, TextStyleEnum.LOOT_PROVERB, TextAlignment.LEFT_ALIGN, null, Width);
            where.Y += lineAdvanceAmount;
        }

        /// <summary>
        /// Draws four season boxes, 110 px apart on one line.
        /// </summary>
        private void DrawSeasonFlags(BaseGame game, int xpos, int ypos)
        {
            Rectangle drawHere = new Rectangle(xpos, ypos, 20, 20);
            drawHere = this.DrawSeasonFlag(game, drawHere, SeasonValidity.SPRING, Color.Green);
            drawHere.X += 110;
            drawHere = this.DrawSeasonFlag(game, drawHere, SeasonValidity.SUMMER, Color.Yellow);
            drawHere.X += 110;
            drawHere = this.DrawSeasonFlag(game, drawHere, SeasonValidity.AUTUMN, Color.RosyBrown);
            drawHere.X += 110;
            drawHere = this.DrawSeasonFlag(game, drawHere, SeasonValidity.WINTER, Color.PowderBlue);
        }

        /// <summary>
        /// Draws a season box bright when its flag is in the preset's seasonUse mask, and faint
        /// (10% tint with black text) when it is not. A click is taken only while DrawStringInBox
        /// returns true, and it passes the current membership to AdjustSeasonMask, which changes
        /// the mask in place through ref. The rectangle comes back unchanged, so callers do the
        /// stepping.
        /// </summary>
        private Rectangle DrawSeasonFlag(BaseGame game, Rectangle drawhere, SeasonValidity inSeason, Color seasonColor)
        {
            bool isInMask = ((SeasonValidity)GrowablePresetManager.presets[SelectedPreset].seasonUse).HasFlag(inSeason) == true;
            if(game.DrawStringInBox(inSeason.ToString(), drawhere.Location.ToVector2(), isInMask ? Color.White : Color.Black, seasonColor * (isInMask ? 1 : 0.1f), 5, null))
            {
                if(BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    SeasonSpriteManager.AdjustSeasonMask(ref GrowablePresetManager.presets[SelectedPreset].seasonUse, inSeason, isInMask);
                }
            }
            return drawhere;
        }

        /// <summary>
        /// True only for an index inside the global preset list; -1 fails.
        /// </summary>
        private bool IsValidPreset(int selectedPreset)
        {
            return selectedPreset >= 0 && selectedPreset < GrowablePresetManager.presets.Count;
        }

        /// <summary>
        /// Names the condition row that is hovered or being set; there is a single such row.
        /// </summary>
        private enum ConditionToSet
        {
            None,
            First
        }
    }
}
