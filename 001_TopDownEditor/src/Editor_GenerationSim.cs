/*
 * Provides an editor mode for stepping the generations simulation through calendar days and
 * viewing the result. Update moves the camera and, on the plus or minus key, advances or rewinds
 * the shared day, season and year counters in GameStatePlayGame, with modifier keys choosing how
 * far. DrawOverlay rebuilds a text report every frame. It shows the date and the living sim count,
 * then one column per event type for the current year. DrawColumn places the columns side by side,
 * using NextColumnDrawPos and the reused StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor;

internal class Editor_GenerationSim : EditorMode
{
    /// <summary>
    /// World-space position of the next report column; DrawOverlay resets it and DrawColumn
    /// advances it.
    /// </summary>
    public Vector2 NextColumnDrawPos;
    public Color ClearColor = Color.BlanchedAlmond;
    #region Camera

    private EditorCamera _camera = new EditorCamera();
    private StringBuilder _stringBuilder = new StringBuilder();

    #endregion

    public override void Update()
    {
        if (IsInConfirmState())
        {
            ConfirmUpdate();
        }
        else
        {
            ExitModeCheck();

            if (Finished)
                return;

            Point mousePosition = BaseGame.mouseInput.MousePosition.Location;

            _camera.CheckDragging(mousePosition);
            _camera.CheckKeyCameraMove();

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemPlus))
            {
                if (BaseGame.IsShiftDown())
                {
                    // With Shift, the date advances to the last day of the last season. If the
                    // date is already there, one day is taken first, so the loop below runs to the
                    // end of the following year instead of stopping at once.
                    if (GameStatePlayGame.CURRENT_DAY == GameStatePlayGame.DAYS_IN_SEASON
                        && GameStatePlayGame.CURRENT_SEASON == GameStatePlayGame.SEASONS_IN_YEAR)
                    { 
                        GameStatePlayGame.NextDay();
                    }

                    int finalYear = GameStatePlayGame.CURRENT_YEAR;

                    // Ctrl with Shift targets the end of the year ten years later; for example,
                    // partway through year 3 the loop stops on the last day of year 13.
                    if (BaseGame.IsCtrlDown())
                        finalYear += 10;

                    while (true)
                    {
                        // Checked before each step, so the loop stops exactly on the last day of
                        // the last season of finalYear.
                        if (GameStatePlayGame.CURRENT_YEAR == finalYear
                        && GameStatePlayGame.CURRENT_DAY == GameStatePlayGame.DAYS_IN_SEASON
                        && GameStatePlayGame.CURRENT_SEASON == GameStatePlayGame.SEASONS_IN_YEAR)
                        {
                            break;
                        }


                        // if it's a recurring summertide year with a sacrifice pending, we need to handle the summertide event
                        // before moving on to the next day
                        if (SummertideEvent.IsRecurringSummertideYear() && SummertideEvent.IsPendingSummertideSacrifice())
                        {
                            SummertideEvent.HandleOffscreenSummertide();
                        }

                        GameStatePlayGame.NextDay();
                    }
                }
                else if (BaseGame.IsCtrlDown())
                {
                    // skip until next NPC dies
                    int numNPCsAlive = GetTotalNPCsAlive();

                    // Compares the count of sims not marked dead, so a change in either direction
                    // ends the loop.
                    while (GetTotalNPCsAlive() == numNPCsAlive)
                    {
                        GameStatePlayGame.NextDay();
                    }
                }
                else if (BaseGame.IsAltDown())
                {
                    // death window
                    do
                    {
                        // Advances at least one day, then stops once some living adult on the
                        // current map has a death date within 7 days.
                        GameStatePlayGame.NextDay();
                    }
                    while (!AreAnyNPCsDying());
                }
                else
                {
                    GameStatePlayGame.NextDay();

                }
            }
            else if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.OemMinus))
            {
                // Steps back until the year changes, which ends on the last day of the previous
                // year.
                if (BaseGame.IsShiftDown())
                {
                    int finalYear = GameStatePlayGame.CURRENT_YEAR;
                    while (GameStatePlayGame.CURRENT_YEAR == finalYear)
                    {
                        PrevDay();
                    }
                }
                else
                {
                    PrevDay();
                }
            }
        }
    }

    internal bool AreAnyNPCsDying()
    {
        // The list comes from an object pool and is returned below, so it must not be kept or used
        // after Return.
        List<GenerationsSimData> adults = GameStatePlayGame.GenerationsManager.GetLivingAdults();

        bool anyDying = false;
        foreach(GenerationsSimData simData in adults)
        {
            // Only adults whose NPC is on the map currently loaded are counted.
            if(simData.NPC.CurrentLevel == GameStatePlayGame.GetCurrentMapID() && simData.DeathDate.DayDiffCurrentDate() <= 7)
            {
                anyDying = true;
                break;
            }
        }

        GlobalObjectPool.Return(adults);

        return anyDying;
    }

    /// <summary>
    /// Steps the date counters back one day; day and season both run from 1 and wrap. For example,
    /// day 1, season 1, year 5 becomes the last day of the last season of year 4. Only the three
    /// counters change, and no simulation state is touched.
    /// </summary>
    internal static void PrevDay()
    {
        GameStatePlayGame.CURRENT_DAY--;
        if (GameStatePlayGame.CURRENT_DAY == 0)
        {
            GameStatePlayGame.CURRENT_DAY = GameStatePlayGame.DAYS_IN_SEASON;
            GameStatePlayGame.CURRENT_SEASON--;
            if (GameStatePlayGame.CURRENT_SEASON == 0)
            {
                GameStatePlayGame.CURRENT_SEASON = GameStatePlayGame.SEASONS_IN_YEAR;
                GameStatePlayGame.CURRENT_YEAR--;
            }
        }
    }

    /// <summary>
    /// Draws the builder's current text at NextColumnDrawPos through the camera, then shifts that
    /// position right by the text's measured width plus 25 pixels. The caller must fill the builder
    /// before each call.
    /// </summary>
    internal void DrawColumn(BaseGame game)
    {
        string toDraw = _stringBuilder.ToString();
        Vector2 columnSize = GlobalFonts.GUIFont.MeasureString(toDraw);
        game.DrawStyledString(toDraw, _camera.ToScreen(NextColumnDrawPos), TextStyleEnum.Default);
        NextColumnDrawPos.X += columnSize.X + 25;
    }

    internal int GetTotalNPCsAlive()
    {
        // Counts entries in the saved sim table that are not marked dead.
        return GameStatePlayGame.saveData.GenerationsSimSaveData.Where(kvp => !kvp.Value.IsDead).Count();
    }

    internal override void DrawOverlay(BaseGame game)
    {
        game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black);

        _stringBuilder.Clear();
        // The date reads as day / season / year.
        _stringBuilder.AppendLine(string.Format("Date: {0} / {1} / {2}", GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON, GameStatePlayGame.CURRENT_YEAR));
        _stringBuilder.AppendLine(string.Format("Total NPCs Alive: {0}", GetTotalNPCsAlive()));
        
        // Passed through the camera like the columns, so the whole report pans when the view is
        // dragged.
        Vector2 topLeft = _camera.ToScreen(new Vector2(10, 20));
        game.DrawStyledString(_stringBuilder.ToString(), topLeft, TextStyleEnum.Default);



        // A year with no event log shows only the header.
        if (!GameStatePlayGame.saveData.GenerationsEventsByYear.TryGetValue(GameStatePlayGame.CURRENT_YEAR, out GenerationsEventLog eventLog))
        {
            return;
        }

        // Reset every frame so the columns start from the same world position each draw.
        NextColumnDrawPos = new Vector2(10, 150);
        _stringBuilder.Clear();
        _stringBuilder.AppendLine("Sims died:");
        _stringBuilder.AppendLine();
        foreach (SimDiedEvent diedEvent in eventLog.SimsDied)
        {
            // Event sim IDs are looked up in the saved sim table to get names.
            GenerationsSimData simData = GameStatePlayGame.saveData.GenerationsSimSaveData[diedEvent.SimID];
            _stringBuilder.AppendLine(simData.Name);
        }
        DrawColumn(game);

        _stringBuilder.Clear();
        _stringBuilder.AppendLine("Sims born:");
        _stringBuilder.AppendLine();
        foreach (SimBornEvent bornEvent in eventLog.SimsBorn)
        {
            GenerationsSimData simData = GameStatePlayGame.saveData.GenerationsSimSaveData[bornEvent.SimID];
            _stringBuilder.AppendLine(simData.Name);
        }
        DrawColumn(game);

        _stringBuilder.Clear();
        _stringBuilder.AppendLine("Sims created:");
        _stringBuilder.AppendLine();
        foreach (NewSimCreatedEvent newSimEvent in eventLog.NewSimsCreated)
        {
            GenerationsSimData simData = GameStatePlayGame.saveData.GenerationsSimSaveData[newSimEvent.SimID];
            _stringBuilder.AppendLine(simData.Name);
        }
        DrawColumn(game);

        _stringBuilder.Clear();
        _stringBuilder.AppendLine("Sims moved into house:");
        _stringBuilder.AppendLine();
        foreach (SimMovedIntoHouseEvent movedInEvent in eventLog.SimsMovedIntoHouse)
        {
            GenerationsSimData simData = GameStatePlayGame.saveData.GenerationsSimSaveData[movedInEvent.SimID];
            // House names come from the saved house table, looked up by the event's house ID.
            GenerationsSimHouseData houseData = GameStatePlayGame.saveData.GenerationsHouseSaveData[movedInEvent.HouseID];
            _stringBuilder.AppendLine(simData.Name + " [" + houseData.Name + "]");
        }
        DrawColumn(game);

        _stringBuilder.Clear();
        _stringBuilder.AppendLine("Marriages:");
        _stringBuilder.AppendLine();
        foreach (SimMarriageEvent marriageEvent in eventLog.Marriages)
        {
            GenerationsSimData sim1 = GameStatePlayGame.saveData.GenerationsSimSaveData[marriageEvent.Sim1ID];
            GenerationsSimData sim2 = GameStatePlayGame.saveData.GenerationsSimSaveData[marriageEvent.Sim2ID];
            _stringBuilder.AppendLine(sim1.Name + " - " + sim2.Name);
        }
        DrawColumn(game);


    }

}
