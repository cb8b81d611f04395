/*
 * Lists the prefab review states held by the editor's asset state manager, with sprite, state,
 * object info and note, and lets the user edit the hovered entry. Selection is made in DrawOverlay
 * from the mouse position, and Update then acts on it: F2 opens note editing, scrolling over the
 * right panel steps the state, scrolling on the left moves the list, Enter or Delete asks to
 * remove the entry, and Ctrl+S saves. While a note is being edited, both Update and DrawOverlay
 * hand over to the text-entry screen and skip everything else.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    internal class AssetStateViewer : EditorMode
    {

        /// <summary>
        /// Entry shown in the right panel and target of edits; set from the hovered row in
        /// DrawOverlay and cleared when removed.
        /// </summary>
        AssetState selectedState;

        /// <summary>
        /// Text-entry screen reused for every note edit, capped at 100 characters.
        /// </summary>
        GameStateEnterName enterName = new GameStateEnterName() { MaxLength = 100 };
        bool editingNote = false;
        /// <summary>
        /// Vertical scroll of the list in pixels; it never rises above 0, so the first row can't
        /// move below y 40.
        /// </summary>
        int yOffset = 0;
        /// <summary>
        /// Screen x dividing the list on the left from the detail panel on the right; the mouse
        /// position against it decides what the scroll wheel does and whether rows can be hovered.
        /// </summary>
        int propertyBounds = 1100;

        public AssetStateViewer()
        {
            IsMainViewVisible = false;
            enterName.introString = "Asset Note: ";
        }

        public override void Update()
        {
            // While editing, only the text entry runs; the note is written back once it reports
            // ReadyToGo, and returning early keeps keys typed into the note from also firing the
            // shortcuts below.
            if (editingNote)
            {
                enterName.Update();
                if (enterName.ReadyToGo)
                {
                    selectedState.note = enterName.currentName;
                    editingNote = false;
                }
                return;
            }


            // When ConfirmUpdate returns true the rest of this frame's input is skipped.
            if (ConfirmUpdate())
            {
                return;
            }

            ExitModeCheck();

            if(BaseGame.WasKeyPressed_Old(Keys.F2) && selectedState != null)
            {
                //Fill in note.
                enterName.EnterMode(selectedState.note);
                editingNote = true;
            }

            // Enter and Delete both lead to ConfirmAccept removing the entry and differ only in
            // the prompt text; once removed, GetCurrentState reports the prefab as APPROVED.
            if (BaseGame.WasKeyPressed_Old(Keys.Enter))
            {
                confirmState = ConfirmState.ACTIVE_USE;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Delete))
            {
                confirmState = ConfirmState.ACTIVE_DISCARD;
            }

            if (BaseGame.IsCtrlDown(false) && BaseGame.WasKeyPressed_Old(Keys.S))
            {
                GameStateGameModeEditor.assetStateMgr.SaveData();
            }

            // Scroll over the detail panel steps the selected state one enum value up or down
            // through AdjustEnum; elsewhere it scrolls the list 40 pixels per step.
            if (BaseGame.mouseInput.MousePosition.X > propertyBounds)
            {
                //right hand space, used to change state on selection
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && selectedState != null)
                {
                    selectedState.spriteUseState = (SpriteUseState)UtilityFunctions.AdjustEnum<SpriteUseState>((int)selectedState.spriteUseState, 1);
                }
                else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && selectedState != null)
                {
                    selectedState.spriteUseState = (SpriteUseState)UtilityFunctions.AdjustEnum<SpriteUseState>((int)selectedState.spriteUseState, -1);
                }
            }
            else if(BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                // Scrolling up moves the content down, clamped at 0 so the list can't pass its
                // top; scrolling down has no lower limit.
                yOffset += 40;
                if (yOffset > 0)
                    yOffset = 0;
            }
            else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                yOffset -= 40;
            }

            if(BaseGame.WasKeyPressed_Old(Keys.Home))
            {
                yOffset = 0;
            }


        }

        /// <summary>
        /// Enter sets ACTIVE_USE, which gets the as-completed wording; any other state gets the
        /// plain prompt.
        /// </summary>
        protected override string GetTextForConfirm()
        {
            return confirmState == ConfirmState.ACTIVE_USE ? "Confirm removal as completed?" : "Confirm removal?";
        }

        /// <summary>
        /// Removing the entry from the shared list means it is no longer drawn or saved, and
        /// clearing the selection closes the detail panel.
        /// </summary>
        protected override void ConfirmAccept()
        {
            if (selectedState != null)
            {
                GameStateGameModeEditor.assetStateMgr.stateOfAssets.Remove(selectedState);
                selectedState = null;
            }
        }


        /// <summary>
        /// Also chooses the selection: the last row under the mouse this frame becomes selected
        /// unless a confirmation is open, so the entry awaiting confirmation can't change under the
        /// cursor.
        /// </summary>
        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);

            if (editingNote)
            {
                // In note mode only the selected sprite and the text entry are drawn.
                if(selectedState is PrefabState spr)
                    spr.Draw(game, new Microsoft.Xna.Framework.Point(10, 10));
                enterName.Draw(game);
                return;
            }

            // Rows start at y 40 shifted by the scroll offset, so rows scrolled above the screen
            // keep their positions.
            Microsoft.Xna.Framework.Point drawLoc = new Microsoft.Xna.Framework.Point(50, 40 + yOffset);

            AssetState NewSelectedState = null;


            for (var i = 0; i < GameStateGameModeEditor.assetStateMgr.stateOfAssets.Count; i++)
            {
                // Only PrefabState entries are drawn and take space. Each row is at least 30
                // pixels tall, otherwise the prefab's height plus 10: a 64-pixel sprite gives 74,
                // a 12-pixel sprite gives 30.
                if (GameStateGameModeEditor.assetStateMgr.stateOfAssets[i] is PrefabState prefabState)
                {

                    //Ideally this is per line.

                    int drawHeight = Math.Max(30, GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[prefabState.PrefabID].fabbedObject.Location.Height + 10);
                    bool mouseIsHoldingMe = false;
                    mouseIsHoldingMe = IsMouseInArea(drawLoc, drawHeight);

                    //top line
                    game.DrawLine(mouseIsHoldingMe || selectedState == prefabState ? Color.Gold : Color.Black, new Vector2(0,drawLoc.Y), new Vector2(BaseGame.GameWindowWidth,drawLoc.Y), 2f);

                    //bottom line
                    game.DrawLine(mouseIsHoldingMe || selectedState == prefabState ? Color.Gold : Color.Black, new Vector2(0, drawLoc.Y + drawHeight), new Vector2(BaseGame.GameWindowWidth,drawLoc.Y + drawHeight), 2f);

                    //using prefabdraw
                    prefabState.Draw(game, new Point(drawLoc.X, drawLoc.Y + 5));

                    // Neighbouring rows share a boundary line and the bounds check is inclusive,
                    // so a mouse on that line matches both rows and the later one wins.
                    if (mouseIsHoldingMe)
                    {
                        NewSelectedState = prefabState;
                    }

                    //Draw the thing in states
                    game.DrawStyledString(prefabState.spriteUseState.ToString(), new Vector2(600, drawLoc.Y + 5), TextStyleEnum.REGULAR, TextAlignment.CENTER);
                    game.DrawStyledString(GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[prefabState.PrefabID].fabbedObject.GetObjectInfo(), new Vector2(900, drawLoc.Y + 5), TextStyleEnum.REGULAR, TextAlignment.CENTER);
                    game.DrawStyledString(prefabState.note, new Vector2(600, drawLoc.Y + 35), TextStyleEnum.REGULAR, TextAlignment.CENTER, null, 400);
                    drawLoc.Y += drawHeight;
                }
                // Drawing stops after the first row that ends below the window; rows scrolled
                // above the top are still visited.
                if (drawLoc.Y > BaseGame.GameWindowHeight)
                    break;
            }
            if(NewSelectedState != null && confirmState == ConfirmState.INACTIVE)
            {
                selectedState = NewSelectedState;
            }

            if(selectedState != null)
            {
                // The detail panel fills the space right of propertyBounds, leaving 20 pixels top
                // and bottom.
                UI_TileBox spriteDetails = new UI_TileBox(new Rectangle(propertyBounds, 20, BaseGame.GameWindowWidth - propertyBounds, BaseGame.GameWindowHeight - 40), GameStatePlayGame.PaperTileBoxSource);
                spriteDetails.Draw(game);

                // writingSpace is the running text y; each writingSpace += 20 inside a call moves
                // down before that line is drawn.
                int writingSpace = spriteDetails.Location.Y + 30;
                if(selectedState is PrefabState selectedPrefabState)
                {
                    game.DrawStyledString("Filename: " + selectedPrefabState.GetSpriteFilename(), new Vector2(spriteDetails.Location.X + 30, writingSpace += 20), TextStyleEnum.SIDE_PANEL_INVENTORY, TextAlignment.CENTER);
                    writingSpace += 15;
                    if (selectedPrefabState.spriteUseState == SpriteUseState.SEASON)
                    {
                        if (selectedPrefabState.HasSeasonVariants())
                        {
                            game.DrawStyledString("Season variants", new Vector2(spriteDetails.Location.X + 30, writingSpace += 20), TextStyleEnum.SIDE_PANEL_INVENTORY, TextAlignment.CENTER);
                            writingSpace += 25;
                            int posx = spriteDetails.Location.X + 30;
                            // Draws variants 1 to 4 side by side, each one sprite width plus 5
                            // pixels apart, then moves below them by the sprite height.
                            for (var i = 1; i < 5; i++)
                            {
                                selectedPrefabState.Draw(game, new Point(posx, writingSpace), i);
                                posx += selectedPrefabState.GetWidth() + 5;
                            }
                            writingSpace += selectedPrefabState.GetHeight();
                            writingSpace += 15;
                        }
                        else
                        {
                            game.DrawStyledString("No season variants found", new Vector2(spriteDetails.Location.X + 30, writingSpace += 20), TextStyleEnum.SIDE_PANEL_INVENTORY, TextAlignment.CENTER);
                            writingSpace += 15;
                        }
                    }
                    else if (selectedPrefabState.spriteUseState == SpriteUseState.CATEGORY)
                    {
                        if (selectedPrefabState.HasCategories())
                        {
                            game.DrawStyledString("Assigned Categories", new Vector2(spriteDetails.Location.X + 30, writingSpace += 20), TextStyleEnum.SIDE_PANEL_INVENTORY, TextAlignment.CENTER);
                            var splitString = selectedPrefabState.GetCategories();
                            // Starting at index 1 leaves the element at index 0 of GetCategories
                            // unlisted.
                            for (var i = 1; i < splitString.Count; i++)
                            {
                                game.DrawStyledString(splitString[i], new Vector2(spriteDetails.Location.X + 30, writingSpace += 20), TextStyleEnum.SIDE_PANEL_INVENTORY, TextAlignment.CENTER);
                            }
                            writingSpace += 15;
                        }
                        else
                        {
                            game.DrawStyledString("No categories found", new Vector2(spriteDetails.Location.X + 30, writingSpace += 20), TextStyleEnum.SIDE_PANEL_INVENTORY, TextAlignment.CENTER);
                            writingSpace += 15;
                        }
                    }

                    // Per-map use counts are listed only for maps with at least one use, named
                    // through the current overview's map lookup, followed by the total.
                    if (GameStateGameModeEditor.EditorPrefabManager.PrefabUseCount.ContainsKey(selectedPrefabState.PrefabID))
                    {
                        foreach (var kvp in GameStateGameModeEditor.EditorPrefabManager.PrefabUseCount[selectedPrefabState.PrefabID])
                        {
                            if (kvp.Value > 0)
                            {
                                game.DrawStyledString(GameStateGameModeEditor.currentOverview.MapLookup[kvp.Key].LevelName + " has " + kvp.Value, new Vector2(spriteDetails.Location.X + 30, writingSpace += 20), TextStyleEnum.SIDE_PANEL_INVENTORY, TextAlignment.CENTER);
                            }
                        }
                        writingSpace += 5;
                        game.DrawStyledString($"Total uses: {GameStateGameModeEditor.EditorPrefabManager.GetAllUsesOfPrefab(selectedPrefabState.PrefabID)}", new Vector2(spriteDetails.Location.X + 30, writingSpace += 20), TextStyleEnum.SIDE_PANEL_INVENTORY, TextAlignment.CENTER);
                    }
                }
            }


            // Drawn last so the confirmation sits over the list and panel.
            DrawConfirm(game);
        }


        /// <summary>
        /// Both Y bounds are inclusive and the mouse must be at or left of propertyBounds, so
        /// hovering the detail panel never changes the selection.
        /// </summary>
        private bool IsMouseInArea(Point prefabdrawloc, int prefabheight)
        {
            return BaseGame.mouseInput.MousePosition.Y >= prefabdrawloc.Y && BaseGame.mouseInput.MousePosition.Y <= prefabdrawloc.Y + prefabheight && BaseGame.mouseInput.MousePosition.X <= propertyBounds;
        }

    }
}
