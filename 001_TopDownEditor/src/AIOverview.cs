/*
 * Draws the AI debug overlay each frame and handles its clicks and keys. It has two modes. List
 * mode shows one row per living, active, unfiltered sim, with buttons to teleport the player,
 * follow with the camera or hide the sim. Focus mode draws each sim's line to its destination and
 * labels over on-screen NPCs. DrawAIOverview draws and handles most buttons in the same pass. The
 * NPC, Animal and Creature filter buttons only record hover flags there, and Update flips the
 * filters on a primary click. For the same reason Update acts on mouseoversim, so Update relies on
 * the state left by the most recent DrawAIOverview call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class AIOverview
    {
        /// <summary>
        /// Hour slider from 0 to 23, starting at 12, drawn only in focus mode. It hands
        /// GameStatePlayGame.DebugAdjustGameToTime to the slider as its callback.
        /// </summary>
        public GUIControlSlider TimeSlider = new GUIControlSlider(new Rectangle(370, 20, 160, 30), 20, "Time", new IntVariable(12, 0, 23), false, TextAlignment.CENTRE, GameStatePlayGame.DebugAdjustGameToTime);

        /// <summary>
        /// Scroll offset in pixels, kept between -(permanent sim count × 20) and 0. It is added to
        /// the list's starting y of 55.
        /// </summary>
        private int yoffset;
        /// <summary>
        /// Animal and creature rows start hidden, while NPC and temporary rows start shown.
        /// </summary>
        private bool ShowAnimalsInOverview;
        private bool ShowCreaturesInOverview;
        private bool ShowNPCsInOverview = true;
        private bool ShowTemporaryInOverview = true;

        /// <summary>
        /// Chooses between the destination and label view (true) and the row list (false). Toggled
        /// by the Focus Mode button.
        /// </summary>
        public bool FocusMode;
        /// <summary>
        /// Set by right-clicking a row. In focus mode, clicks on the map move this sim, and it is
        /// drawn in gold in the list.
        /// </summary>
        internal ScriptSimBase selectedSim;
        /// <summary>
        /// This class only clears it, through the Depossess button.
        /// </summary>
        internal ScriptSimBase possessedSim;
        private bool ShowInactive;
        /// <summary>
        /// Sims hidden with a row's hide button. IsInFilter drops them until Clear Exclusions
        /// empties the list.
        /// </summary>
        private List<ScriptSimBase> excludedList = new List<ScriptSimBase>();
        /// <summary>
        /// Hover flags written by DrawAIOverview and read by Update on the next primary click.
        /// </summary>
        private bool mouseOverNPCVisibility;
        private bool mouseOverAnimalVisibility;
        private bool mouseOverCreatureVisibility;
        /// <summary>
        /// Sim whose row was under the cursor during the last draw. It is reset to null at the
        /// start of every DrawAIOverview, and Update uses it for the O and U keys.
        /// </summary>
        private ScriptSimBase mouseoversim;

        private string GetActiveSimDetails()
        {
            // For example, "Active: 12 (3 temp)".
            return string.Format("Active: {0} ({1} temp)", SimManager.GetActiveSimCount(), GetActiveTempCount());
        }

        /// <summary>
        /// Counts temporary sims whose Active flag is set. Unlike the row list, it does not check
        /// Dead.
        /// </summary>
        private int GetActiveTempCount()
        {
            int activeCount = 0;
            for (int i = 0; i < SimManager.TemporarySims.Count; i++)
            {
                if (SimManager.TemporarySims[i].Active)
                {
                    activeCount++;
                }
            }
            return activeCount;
        }

        /// <summary>
        /// For every sim that is not dead and is active, draws a white line from its centre to its
        /// destination. Only on-screen NPCs get text labels. Permanent NPCs show three lines: focus
        /// info, top order and scripted behaviour. Temporary NPCs show only the first two. Focus
        /// info turns to the warning style when the sim is stuck.
        /// </summary>
        internal void FocusSimDraw(BaseGame game)
        {
            // Never changes here, so labels always show for on-screen permanent NPCs.
            bool showLabels = true;
            for (int i = 0; i < SimManager.PermanentSims.Count; i++)
            {
                ScriptSimBase scriptSimBase = SimManager.PermanentSims[i];
                if (!scriptSimBase.Dead && scriptSimBase.Active)
                {
                    game.DrawLine(Color.White, game.ConvertToScreenSpace(SimManager.PermanentSims[i].moveComp.Centre), game.ConvertToScreenSpace(SimManager.PermanentSims[i].Destination.ToVector2()), 2f);
                    if (scriptSimBase.IsOnScreen())
                    {
                        if (showLabels && scriptSimBase is ScriptSim_NPC)
                        {
                            Vector2 screenPosition = game.ConvertToScreenSpace(scriptSimBase.moveComp.Centre);
                            // The label lines sit at 0, 25 and 45 pixels below the sim's screen
                            // centre.
                            game.DrawStyledString(scriptSimBase.FocusInfo(), new Vector2(0f, 0f) + screenPosition, scriptSimBase.moveComp.IsStuck() ? TextStyleEnum.WARNING : TextStyleEnum.DEFAULT, TextAlignment.CENTRE_WITH_OUTLINE);
                            game.DrawStyledString(scriptSimBase.BrainOrders.GetTopOrderInfo(), new Vector2(0f, 25f) + screenPosition, TextStyleEnum.DEFAULT, TextAlignment.CENTRE_WITH_OUTLINE);
                            game.DrawStyledString(scriptSimBase.CurrentScriptedBehaviour.ToString(), new Vector2(0f, 45f) + screenPosition, TextStyleEnum.BLUE, TextAlignment.CENTRE_WITH_OUTLINE);
                        }
                    }
                }
            }
            for (int j = 0; j < SimManager.TemporarySims.Count; j++)
            {
                ScriptSimBase temporarySim = SimManager.TemporarySims[j];
                if (!temporarySim.Dead && temporarySim.Active)
                {
                    game.DrawLine(Color.White, game.ConvertToScreenSpace(SimManager.TemporarySims[j].moveComp.Centre), game.ConvertToScreenSpace(SimManager.TemporarySims[j].Destination.ToVector2()), 2f);
                    if (temporarySim.IsOnScreen() && temporarySim is ScriptSim_NPC)
                    {
                        Vector2 screenPosition = game.ConvertToScreenSpace(temporarySim.moveComp.Centre);
                        game.DrawStyledString(temporarySim.FocusInfo(), new Vector2(0f, 0f) + screenPosition, temporarySim.moveComp.IsStuck() ? TextStyleEnum.WARNING : TextStyleEnum.DEFAULT, TextAlignment.CENTRE_WITH_OUTLINE);
                        game.DrawStyledString(temporarySim.BrainOrders.GetTopOrderInfo(), new Vector2(0f, 25f) + screenPosition, TextStyleEnum.DEFAULT, TextAlignment.CENTRE_WITH_OUTLINE);
                    }
                }
            }
        }

        /// <summary>
        /// Draws nothing and returns ypos unchanged unless ShowInactive is set. Only inactive
        /// permanent sims are listed, each at 20 pixels further down.
        /// </summary>
        private int DrawInactiveSimList(BaseGame game, int xpos, int ypos)
        {
            if (ShowInactive)
            {
                List<string> list = new List<string>();
                for (int i = 0; i < SimManager.PermanentSims.Count; i++)
                {
                    if (!SimManager.PermanentSims[i].Active)
                    {
                        // Uses the level name when MapLookup knows the sim's CurrentLevel.
                        // Otherwise it shows "Unknown level id : N".
                        string arg = (!GameStatePlayGame.Overview.MapLookup.ContainsKey(SimManager.PermanentSims[i].CurrentLevel)) ? string.Format("Unknown level id : {0}", SimManager.PermanentSims[i].CurrentLevel) : GameStatePlayGame.Overview.MapLookup[SimManager.PermanentSims[i].CurrentLevel].LevelName;
                        list.Add(SimManager.PermanentSims[i].OverviewInfo() + string.Format(" Level:{0} Home:{1} Current:{2}         {3}", SimManager.PermanentSims[i].AssociatedLevel, SimManager.PermanentSims[i].AssociatedHome, arg, SimManager.PermanentSims[i].BrainOrders.GetTopOrderInfo()));
                    }
                }
                // Sorting the finished strings orders the rows by their text, and each row starts
                // with OverviewInfo.
                list.Sort();
                for (int j = 0; j < list.Count; j++)
                {
                    game.DrawString(list[j], new Vector2(xpos, ypos), Color.DarkGray);
                    ypos += 20;
                }
            }
            return ypos;
        }

        /// <summary>
        /// The column headers are drawn at a fixed y of 30, so they do not scroll. Permanent sims
        /// come first. When temporary sims are shown, they follow after a 30-pixel gap, and the
        /// returned ypos is where the next section starts.
        /// </summary>
        private int DrawSimList(BaseGame game, int xpos, int ypos)
        {
            game.DrawString("AI", new Vector2(BaseGame.GameWindowWidth - 180, 30f), Color.White);
            game.DrawString("Draw", new Vector2(BaseGame.GameWindowWidth - 130, 30f), Color.White);
            ypos = DrawListOfSims(game, SimManager.PermanentSims, xpos, ypos);
            if (ShowTemporaryInOverview)
            {
                ypos += 30;
                ypos = DrawListOfSims(game, SimManager.TemporarySims, xpos, ypos);
            }
            return ypos;
        }

        /// <summary>
        /// Every sim that passes the dead, active and filter checks moves ypos down by 20, even
        /// when it is off-screen. This keeps rows aligned while scrolling. Only rows whose top lies
        /// between 55 and the window height are drawn and respond to the mouse. For example, with
        /// yoffset -40 the first two rows fall at 15 and 35 and are skipped, and the third row
        /// draws at 55.
        /// </summary>
        private int DrawListOfSims(BaseGame game, List<ScriptSimBase> sims, int xpos, int ypos)
        {
            for (int i = 0; i < sims.Count; i++)
            {
                if (!sims[i].Dead && sims[i].Active && IsInFilter(sims[i]))
                {
                    if (ypos >= 55 && ypos < BaseGame.GameWindowHeight)
                    {
                        // The four 32-pixel icon buttons sit 38 pixels apart and start 6 pixels
                        // above the row's top.
                        Point homeButton = new Point(5, ypos - 6);
                        Point targetButton = new Point(43, ypos - 6);
                        Point followButton = new Point(81, ypos - 6);
                        Point hideButton = new Point(119, ypos - 6);
                        // Only its X is used: it positions the activity text and is the right-hand
                        // limit for right-click selection.
                        Rectangle activityColumn = new Rectangle(BaseGame.GameWindowWidth - 180, ypos, 35, 20);
                        Rectangle location6 = new Rectangle(BaseGame.GameWindowWidth - 130, ypos, 35, 20);
                        Rectangle location7 = new Rectangle(BaseGame.GameWindowWidth - 80, ypos, 35, 20);
                        // Hover is judged by the cursor's Y alone, so the whole 20-pixel strip
                        // across the window counts.
                        bool mouseOverRow = BaseGame.mouseInput.MousePosition.Y >= ypos && BaseGame.mouseInput.MousePosition.Y < ypos + 20;
                        // The red stuck highlight is drawn before the white hover highlight, so a
                        // hovered row shows white over red.
                        if (sims[i].moveComp.IsStuck())
                        {
                            game.DrawColoredRectangle(new Rectangle(0, ypos, BaseGame.GameWindowWidth, 20), Color.Red * 0.8f);
                        }
                        if (mouseOverRow)
                        {
                            mouseoversim = sims[i];
                            game.DrawColoredRectangle(new Rectangle(0, ypos, BaseGame.GameWindowWidth, 20), Color.White * 0.8f);
                            // Acts only when the sim has a home. The player is then moved to the
                            // home's position, after any camera follow is cleared.
                            if (DrawAndReturnIfClicked(game, homeButton, GUIControlBase.HOME) && sims[i].GetHome(GameStatePlayGame.Overview) != null)
                            {
                                // Camera follow is cleared first so the view goes with the
                                // teleported player.
                                if (GameStatePlayGame.cameraFollow != null)
                                {
                                    GameStatePlayGame.ClearAICameraFollow();
                                }
                                GameStatePlayGame.player.MovementComp.SetPosition(sims[i].GetHome(GameStatePlayGame.Overview).Position.X, sims[i].GetHome(GameStatePlayGame.Overview).Position.Y, false, true, false);
                            }
                            if (DrawAndReturnIfClicked(game, targetButton, GUIControlBase.TARGET))
                            {
                                if (GameStatePlayGame.cameraFollow != null)
                                {
                                    GameStatePlayGame.ClearAICameraFollow();
                                }
                                GameStatePlayGame.player.MovementComp.SetPosition(sims[i].moveComp.Location.X, sims[i].moveComp.Location.Y, false, true, false);
                            }
                            if (DrawAndReturnIfClicked(game, followButton, GUIControlBase.VISIBLE))
                            {
                                GameStatePlayGame.SetCameraFollow(sims[i]);
                            }
                            // After this the row disappears from the next frame on, because
                            // IsInFilter rejects the sim.
                            if (DrawAndReturnIfClicked(game, hideButton, GUIControlBase.NOT_VISIBLE))
                            {
                                excludedList.Add(sims[i]);
                            }
                            // Detailed debug drawing happens only for the row under the cursor.
                            sims[i].DrawDetailedDebug(game);
                        }
                        // The name is red when the sim's collision centre is not navigable on the
                        // current map, except during a level transition. Otherwise it is gold for
                        // the selected sim and white for the rest.
                        game.DrawString(sims[i].OverviewInfo(), new Vector2(xpos, ypos), (GameStatePlayGame.levelTransitioning || GameStatePlayGame.currentMap.IsNavigable(sims[i].moveComp.ActualCollision.Center)) ? ((selectedSim != sims[i]) ? Color.White : Color.Gold) : Color.Red);
                        // Order count turns red at zero.
                        game.DrawString(sims[i].BrainOrders.GetOrderCount() + " orders", new Vector2(xpos + 460, ypos), (sims[i].BrainOrders.GetOrderCount() <= 0) ? Color.Red : Color.White);
                        game.DrawString(sims[i].BrainOrders.GetTopOrderInfo(), new Vector2(xpos + 600, ypos), Color.White, GlobalFonts.GUIFontSmall);
                        // Activity column precedence: a player-family sim with a rota shows the
                        // rota's activity for the current hour. Otherwise an override routine is
                        // shown in blue when its activity is not NONE. Otherwise the base routine
                        // is shown.
                        if (sims[i].IsPlayerFamily() && sims[i].saveData.orderRota != null)
                        {
                            game.DrawStyledString(sims[i].saveData.orderRota.GetActivityForCurrentHour().ToString(), new Vector2(activityColumn.X - 10, ypos), TextStyleEnum.DEFAULT, TextAlignment.CENTRE);
                        }
                        else if (sims[i].OverrideRoutine != null && sims[i].OverrideRoutine.GetActivityForHour() != SimActivity.NONE)
                        {
                            game.DrawStyledString(sims[i].OverrideRoutine.GetActivityForHour().ToString(), new Vector2(activityColumn.X - 10, ypos), TextStyleEnum.BLUE, TextAlignment.CENTRE);
                        }
                        else
                        {
                            game.DrawStyledString(sims[i].routine.GetActivityForHour().ToString(), new Vector2(activityColumn.X - 10, ypos), TextStyleEnum.DEFAULT, TextAlignment.CENTRE);
                        }
                        // Red when the level tied to the sim's orders is not the current map.
                        game.DrawString(sims[i].BrainOrders.GetLevelAssociatedWithOrder().ToString(), new Vector2(xpos + 570, ypos), (sims[i].BrainOrders.GetLevelAssociatedWithOrder() != GameStatePlayGame.GetCurrentMapID()) ? Color.Red : Color.White);
                        if (mouseOverRow)
                        {
                            game.DrawLine(Color.White, new Vector2(0f, ypos + 19), new Vector2(BaseGame.GameWindowWidth, ypos + 19));
                            // Selection needs a right-click with X between the list's left edge
                            // and the activity column, so clicks on the right-hand columns do not
                            // select.
                            if (BaseGame.mouseInput.MouseRightButtonJustPressed && BaseGame.mouseInput.MousePosition.X > xpos && BaseGame.mouseInput.MousePosition.X < activityColumn.X)
                            {
                                selectedSim = sims[i];
                            }
                            if (sims[i].IsOnScreen())
                            {
                                // Subtracting the camera window's location converts the sim's
                                // world rectangle to screen space.
                                game.DrawRectOutline(Color.White, new Rectangle(sims[i].moveComp.Location.Location - BaseGame.CameraWindowRect.Location, sims[i].moveComp.Location.Size));
                            }
                        }
                    }
                    // Advances for every listed sim, including rows drawn off-screen.
                    ypos += 20;
                }
            }
            return ypos;
        }

        /// <summary>
        /// Applies the three type filters, then the exclusion list. A sim of none of the three
        /// types passes the type checks.
        /// </summary>
        private bool IsInFilter(ScriptSimBase sim)
        {
            ScriptSim_NPC scriptSim_NPC = sim as ScriptSim_NPC;
            if (!ShowNPCsInOverview && scriptSim_NPC != null)
            {
                return false;
            }
            if (!ShowAnimalsInOverview && sim is ScriptSim_Animal)
            {
                return false;
            }
            if (!ShowCreaturesInOverview && sim is ScriptSim_Creature)
            {
                return false;
            }
            if (excludedList.Contains(sim))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Text turns gold on hover. A click counts only while the game window is active and the
        /// cursor is inside the rectangle.
        /// </summary>
        private static bool DrawAndReturnIfClicked(BaseGame game, Rectangle location, string text)
        {
            game.DrawColoredRectangle(location, Color.White);
            game.DrawString(text, new Vector2(location.X + 2, location.Y), location.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.Black);
            return game.IsActive && BaseGame.mouseInput.mouseLeftClickedOnScreen && location.Intersects(BaseGame.mouseInput.MousePosition);
        }

        /// <summary>
        /// Draws a 32×32 icon at the given top-left point, at 40% alpha unless hovered. It needs
        /// the same active window and on-screen left click as the text version.
        /// </summary>
        private bool DrawAndReturnIfClicked(BaseGame game, Point location, Rectangle uiIcon)
        {
            Rectangle rectangle = new Rectangle(location, new Point(32));
            bool hovered = rectangle.Intersects(BaseGame.mouseInput.MousePosition);
            game.DrawGUITexture(uiIcon, rectangle, hovered ? Color.White : (Color.White * 0.4f));
            return game.IsActive && BaseGame.mouseInput.mouseLeftClickedOnScreen && hovered;
        }

        /// <summary>
        /// Per-frame entry point. mouseoversim is cleared first, so it keeps a value only when some
        /// row is hovered during this frame's list drawing.
        /// </summary>
        public void DrawAIOverview(BaseGame game)
        {
            mouseoversim = null;
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.4f);
            game.DrawString("AI Overview", new Vector2(20f, 10f), Color.White, GlobalFonts.HeadingsFont);
            if (FocusMode)
            {
                TimeSlider.Draw(game, TextStyleEnum.HEADING, null);
            }
            game.DrawString(GetActiveSimDetails(), new Vector2(20f, 35f), Color.Gold);
            int permanentCount = SimManager.PermanentSims.Count;
            // Each PageDown or downward wheel step scrolls 40 pixels. The limit is 20 pixels per
            // permanent sim, so with 50 permanent sims yoffset stops at -1000. Temporary and
            // inactive rows are not counted.
            if (BaseGame.WasKeyPressed(Keys.PageDown, false) || BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                yoffset -= 40;
                if (yoffset < -permanentCount * 20)
                {
                    yoffset = -permanentCount * 20;
                }
            }
            else if (BaseGame.WasKeyPressed(Keys.PageUp, false) || BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                // Scrolling up stops at 0, where the first row sits at y 55.
                yoffset += 40;
                if (yoffset > 0)
                {
                    yoffset = 0;
                }
            }
            if (!FocusMode)
            {
                int xpos = 150;
                int ypos = 55 + yoffset;
                ypos = DrawSimList(game, xpos, ypos);
                // The NOT Active count is all sims minus the active count. Inactive temporary sims
                // are counted here but are not listed below.
                game.DrawString("NOT Active " + (SimManager.TemporarySims.Count + SimManager.PermanentSims.Count - SimManager.GetActiveSimCount()), new Vector2(20f, ypos), Color.Gold);
                ypos += 20;
                ypos = DrawInactiveSimList(game, xpos, ypos);
                // The Temp and Inactive toggles flip here on an on-screen left click.
                if (game.DrawStringInBox("Temp:" + (ShowTemporaryInOverview ? "Hide" : "Show"), new Vector2(270f, 10f), Color.White) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    ShowTemporaryInOverview = !ShowTemporaryInOverview;
                }
                if (game.DrawStringInBox("Inactive:" + (ShowInactive ? "Hide" : "Show"), new Vector2(200f, BaseGame.GameWindowHeight - 130), Color.White) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    ShowInactive = !ShowInactive;
                }
                // These three only store hover state, and Update does the toggling.
                mouseOverNPCVisibility = game.DrawStringInBox("NPCs:" + (ShowNPCsInOverview ? "Hide" : "Show"), new Vector2(410f, 10f), Color.White);
                mouseOverAnimalVisibility = game.DrawStringInBox("Animals:" + (ShowAnimalsInOverview ? "Hide" : "Show"), new Vector2(610f, 10f), Color.White);
                mouseOverCreatureVisibility = game.DrawStringInBox("Creatures:" + (ShowCreaturesInOverview ? "Hide" : "Show"), new Vector2(810f, 10f), Color.White);
            }
            else
            {
                FocusSimDraw(game);
            }
            if (selectedSim != null && game.DrawStringInBox("Clear Selected", new Vector2(1000f, BaseGame.GameWindowHeight - 30), Color.White) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                selectedSim = null;
            }
            if (GameStatePlayGame.cameraFollow != null && game.DrawStringInBox("Clear camera focus", new Vector2(200f, BaseGame.GameWindowHeight - 30), Color.White) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                GameStatePlayGame.ClearAICameraFollow();
            }
            if (possessedSim != null && game.DrawStringInBox("Depossess", new Vector2(1000f, BaseGame.GameWindowHeight - 30), Color.White) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                possessedSim = null;
            }
            // In focus mode an active selected sim is driven by the mouse. A left click sends it
            // to the cursor's world position. A middle click places it there, with its
            // destination, and clears its route.
            if (selectedSim != null && selectedSim.Active && FocusMode)
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    selectedSim.GoToLocation(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y);
                }
                if (BaseGame.mouseInput.mouseMiddleClicked)
                {
                    selectedSim.SetCurrentLocationAndDestination(BaseGame.MouseRelativePosition.Location);
                    selectedSim.moveComp.ClearRoute();
                }
            }
            // Turning focus mode on moves the player to an active selected sim. Turning it off
            // resets the camera zoom to 1.
            if (game.DrawStringInBox("Focus Mode " + (FocusMode ? "On" : "Off"), new Vector2(400f, BaseGame.GameWindowHeight - 130), Color.White) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                FocusMode = !FocusMode;
                if (FocusMode && selectedSim != null && selectedSim.Active)
                {
                    GameStatePlayGame.player.MovementComp.SetPosition(selectedSim.moveComp.Location.X, selectedSim.moveComp.Location.Y, false, true, false);
                }
                if (!FocusMode)
                {
                    BaseGame.camera.Zoom = 1f;
                }
            }
            if (game.DrawStringInBox("Fast NPCs", new Vector2(600f, BaseGame.GameWindowHeight - 130), Color.White) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                SimManager.MakeNPCsFast();
            }
            // This button is shown only while some sim is hidden, and its label carries the count.
            if (excludedList.Count > 0 && game.DrawStringInBox("Clear Exclusions (" + excludedList.Count + ")", new Vector2(1000f, BaseGame.GameWindowHeight - 130), Color.White) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                excludedList.Clear();
            }
            game.DrawStringInBox(GameStatePlayGame.GetTimeOfDayString(GameStatePlayGame.TimeOfDay), new Vector2(BaseGame.GameWindowWidth - 200, 5f), Color.White, Color.Black, 2);
            // A 25-pixel close square in the top-right corner toggles the overlay off through
            // SimManager.
            Rectangle rectangle = new Rectangle(BaseGame.GameWindowWidth - 30, 10, 25, 25);
            game.DrawColoredRectangle(rectangle, (!BaseGame.mouseInput.MousePosition.Intersects(rectangle)) ? Color.DarkRed : Color.Red);
            if (BaseGame.mouseInput.mouseLeftClicked && rectangle.Intersects(BaseGame.mouseInput.MousePosition))
            {
                SimManager.ToggleAIOverview();
            }
        }

        /// <summary>
        /// Should run after DrawAIOverview, because the hover flags and mouseoversim come from the
        /// last draw. O sets the hovered sim's expected toilet hour to 0. U spawns a temporary
        /// scripted wanderer 128 pixels right of the hovered sim's centre and starts a Ramblings
        /// conversation with it. If the hovered sim cannot converse, a banner is shown instead.
        /// </summary>
        internal void Update()
        {
            if (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverNPCVisibility)
            {
                ShowNPCsInOverview = !ShowNPCsInOverview;
            }
            if (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAnimalVisibility)
            {
                ShowAnimalsInOverview = !ShowAnimalsInOverview;
            }
            if (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverCreatureVisibility)
            {
                ShowCreaturesInOverview = !ShowCreaturesInOverview;
            }
            if (mouseoversim != null && BaseGame.WasKeyPressed(Keys.O, false))
            {
                mouseoversim.SetExpectedToiletHour(0);
            }
            if (mouseoversim != null && BaseGame.WasKeyPressed(Keys.U, false))
            {
                if (mouseoversim.CanConverse)
                {
                    ScriptSim_NPC scriptSim_NPC = SimManager.CreateScriptedNPC(mouseoversim.moveComp.Location.Center + new Point(128, 0), ScriptedBehaviours.DruidaWanderer, Gender.Female, null);
                    SimManager.AddTemporarySim(scriptSim_NPC);
                    mouseoversim.moveComp.SetupConversation(scriptSim_NPC, new List<NPCConversationSubject>
				{
					NPCConversationSubject.Ramblings
				});
                }
                else
                {
                    BaseGame.AddBanner("This sim is set not to have conversations");
                }
            }
        }
    }
}
