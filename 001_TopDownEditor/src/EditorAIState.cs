/*
 * Lets the level editor select, drag, place and browse AI sims on the map. Each frame AIModeUpdate
 * hit-tests the mouse against the filtered sims and stores the hovered one, and DrawAI reads it to
 * outline that sim in gold. A press on the already-selected sim starts a drag, which ends when the
 * left button is released. SetAILocationButton_Clicked turns on a separate placement mode. While
 * it is on, UpdateEditingAIPosition handles clicks and the Escape or Back exit, and
 * DrawOverlayEditingAIPosition draws the minimap and a sprite preview under the cursor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class EditorAIState
    {
        /// <summary>
        /// Recomputed at the start of every AIModeUpdate and read by DrawAI, so the gold hover
        /// outline lags input by at most one update.
        /// </summary>
        ScriptSimBase previewMouseHoverAI;
        public bool EditingAIPosition;
        public bool DraggingAI;
        /// <summary>
        /// Mouse position at the previous drag step, not at drag start, so each update moves the
        /// sim only by that frame's delta.
        /// </summary>
        Point mouseStart;

        public void AIModeUpdate()
        {
            previewMouseHoverAI = IsMouseInExistingSim();
            if (DraggingAI)
            {
                // Example: mouseStart (100,50) and mouse now at (104,47) moves the sim by (4,-3).
                // mouseStart is then reset so the same delta is not applied again next frame.
                GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.AdjustLocation(BaseGame.MouseRelativePosition.X - mouseStart.X,
                    BaseGame.MouseRelativePosition.Y - mouseStart.Y);
                mouseStart = BaseGame.MouseRelativePosition.Location;

                GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.UseStartPosition();
                if (BaseGame.mouseInput.mouseLeftPressed == false)
                {
                    DraggingAI = false;
                }
            }
            else
            {
                // A drag can only begin on the sim that is already selected: the first click
                // selects a sim, and a later press on it drags it.
                if (previewMouseHoverAI != null &&
                GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim == previewMouseHoverAI)
                {
                    BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Use);
                    if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                    {
                        mouseStart = BaseGame.MouseRelativePosition.Location;
                        DraggingAI = true;
                    }
                }
                else
                {
                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.A))
                    {
                        if (previewMouseHoverAI != null)
                        {
                            GameStateGameModeEditor.editingPanel.SelectedAIPanel.SetSelectedSim(previewMouseHoverAI);
                        }
                    }
                    BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Point);
                }
            }

            // Teleports the selected sim so its start position lands on the mouse. Example: start
            // (100,50) with the mouse at (130,80) gives an adjustment of (30,30).
            if (BaseGame.WasKeyPressed_Old(Keys.OemQuotes) && GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim != null)
            {
                var adjustment = BaseGame.MouseRelativePosition.Location - GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.StartPosition;
                GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.AdjustLocation(adjustment.X,adjustment.Y);
                GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.UseStartPosition();
            }
        }

        public void SetAILocationButton_Clicked(object sender)
        {
            EditingAIPosition = true;
            BaseGame.AddBanner("In AI Editing mode, press escape to exit mode");
            // A start position of exactly (0,0) skips the camera jump, so a sim placed at the
            // origin will not be scrolled to.
            if (GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.StartPosition != Point.Zero)
            {
                GameStateGameModeEditor.GoToLevelCoords(new Point(GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.StartPosition.X,
                    GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.StartPosition.Y));
            }
        }

        /// <summary>
        /// Returns the first sim in FilteredSims order whose moveComp.Location overlaps the mouse,
        /// so the earlier sim wins where sims overlap. Returns null when none match or the list is
        /// empty.
        /// </summary>
        ScriptSimBase IsMouseInExistingSim()
        {
            for (int i = 0; i < GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims.Count; i++)
            {
                if (GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i].moveComp.Location.Intersects(BaseGame.MouseRelativePosition))
                {
                    return GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Cycles the selection through FilteredSims with wraparound, using the D-pad or the
        /// bracket keys.
        /// </summary>
        public void AIKeyButtonCheck()
        {
            if (BaseGame.WasButtonPressed_Old(Buttons.DPadLeft) || BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
            {
                // IndexOf gives -1 when the selected sim is not in the filtered list or is null.
                // Left then goes to -2, which wraps to the last sim, and right goes to 0, the
                // first sim.
                var index = GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims.IndexOf(GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim);
                var decindex = index - 1;
                if (decindex < 0)
                {
                    decindex = GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims.Count - 1;
                }
                // With an empty list the wrap yields -1 here, or 0 on the right-hand branch. This
                // bounds check then skips the call.
                if (decindex >= 0 && decindex < GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims.Count)
                {
                    GameStateGameModeEditor.AIPanel_GoTo(GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[decindex]);
                }
            }

            if (BaseGame.WasButtonPressed_Old(Buttons.DPadRight) || BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
            {
                var index = GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims.IndexOf(GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim);
                var decindex = index + 1;
                if (decindex >= GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims.Count)
                {
                    decindex = 0;
                }

                if (decindex >= 0 && decindex < GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims.Count)
                {
                    GameStateGameModeEditor.AIPanel_GoTo(GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[decindex]);
                }
            }
        }

        public void DrawAI(BaseGame game)
        {
            for (int i = 0; i < GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims.Count; i++)
            {
                // The draw rectangle is placed at StartPosition with moveComp's size, while hit
                // testing uses moveComp.Location itself.
                var drawRect = new Rectangle(GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i].StartPosition,
                    new Point(
                        GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i].moveComp.Location.Width,
                        GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i].moveComp.Location.Height));
                // Sims outside the camera window are skipped entirely, including their names and
                // outlines.
                if (drawRect.Intersects(BaseGame.CameraWindowRect))
                {
                    if (GameStateGameModeEditor.ShowDebugGameInfoStuff &&
                        GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim != null &&
                        GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i] == GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim
                        && GameStateGameModeEditor.editMode == EditingMode.AI)
                    {
                        // The selected-sim fill is drawn before the shadow and sprite, so it shows
                        // behind them. It appears only with debug info on and in AI mode.
                        game.DrawColoredRectangle(drawRect, Color.Purple);
                        game.DrawRectOutline(Color.Pink, drawRect, 1f);
                    }
                    GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i].DrawShadow(game);
                    GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i].AnimComp.EditorDraw(game, drawRect,
                        GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i].UniqueID, true);

                    if (GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i] == previewMouseHoverAI)
                    {
                        game.DrawRectOutline(Color.Gold, drawRect, 1f);
                    }


                    if (GameStateGameModeEditor.ShowSimNames && GameStateGameModeEditor.editMode == EditingMode.AI)
                    {
                        // The name is centred horizontally on the bottom edge of the sim's
                        // rectangle.
                        game.DrawStyledString(GameStateGameModeEditor.editingPanel.AIPanel.FilteredSims[i].Name,
                         new Vector2(drawRect.Center.X, drawRect.Bottom), TextStyleEnum.PanelSubItemSelected, TextAlignment.Center);
                    }
                }
            }
        }

        internal void UpdateEditingAIPosition()
        {
            BaseGame.CheckCameraAndZoomInput(Rectangle.Empty);

            // Uses the same window-minus-200 origin as DrawOverlayEditingAIPosition, so maparea
            // matches where the minimap is drawn.
            GameStateGameModeEditor.editingPanel.miscPanel.map.Update(BaseGame.GameWindowWidth - 200, BaseGame.GameWindowHeight - 200);

            // Clicks over the minimap are ignored, so using it does not also drop the sim there.
            if (GameStateGameModeEditor.editingPanel.miscPanel.map.maparea.Intersects(BaseGame.mouseInput.MousePosition) == false)
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.A))
                {
                    // MouseRelativePosition is the space that sim locations are compared in. The
                    // start position is set directly here, unlike the delta-based AdjustLocation
                    // used when dragging.
                    GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.StartPosition =
                        new Point(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y);
                    GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.UseStartPosition();
                }
            }

            // This is the only exit from placement mode. EditingAIPosition stays true until Escape
            // or the Back button.
            if (BaseGame.WasKeyPressed_Old(Keys.Escape) || BaseGame.WasButtonPressed_Old(Buttons.Back))
            {
                EditingAIPosition = false;
            }
        }

        internal void DrawOverlayEditingAIPosition(BaseGame game)
        {
            GameStateGameModeEditor.editingPanel.miscPanel.map.Draw(game, BaseGame.GameWindowWidth - 200, BaseGame.GameWindowHeight - 200);

            // The preview is drawn at the raw screen MousePosition rather than the relative one,
            // because it is an overlay. It uses the sim's collision width and height.
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.GetDefaultSprite()),
                new Rectangle(BaseGame.mouseInput.MousePosition.X, BaseGame.mouseInput.MousePosition.Y,
                GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.moveComp.Location.Width,
                GameStateGameModeEditor.editingPanel.SelectedAIPanel.SelectedSim.moveComp.Location.Height), Color.White);

            game.DrawStyledString("In edit AI position, press escape to exit this mode",
                new Vector2(50, 20), TextStyleEnum.PanelSubItemSelected, TextAlignment.Left);
        }
    }
}
