/*
 * Keeps every sim in two static lists: permanent sims, read from the map's sim file and kept
 * across level changes, and temporary ones, such as the ambient day and night creatures, which are
 * dropped whenever the level changes. The game calls into it each frame to update and draw the
 * sims, and for proximity searches that pick the first or last matching sim rather than the
 * nearest. A single flag, set by Startup from the current darkness, decides whether SpawnDayStuff
 * or SpawnNightStuff actually does anything when called without force, so the two methods swap
 * creature sets once per day and night change. On a level change, ActivateSimBasedOnLevel decides
 * which permanent sims run and empties the temporary list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TopDownEditor
{
    /// <summary>
    /// Holds the simulations and defines how there are handled
    /// </summary>
    public partial class SimManager
    {
        #region Sims in the world
        /// <summary>
        /// Sims kept across level changes; only those whose Active flag is set are updated.
        /// </summary>
        public static List<ScriptSimBase> PermanentSims = new List<ScriptSimBase>();
        /// <summary>
        /// Short-lived sims such as butterflies, moths, fireflies and wisps;
        /// ActivateSimBasedOnLevel and ClearSims empty this list.
        /// </summary>
        public static List<ScriptSimBase> TemporarySims = new List<ScriptSimBase>();

        /// <summary>
        /// Yields lazily, permanent sims first and then temporary ones; adding or removing sims
        /// from either list while the result is being enumerated makes the List enumerator throw.
        /// </summary>
        public static IEnumerable<ScriptSimBase> GetAllSims()
        {
            foreach (var sim in PermanentSims)
                yield return sim;
            foreach (var sim in TemporarySims)
                yield return sim;
        }

        /// <summary>
        /// Reads one sim definition per line from "&lt;MapName&gt;_SIM.txt" in the map folder (the
        /// editor's map when no level is being played). If the file is missing, nothing is loaded
        /// and no error is raised.
        /// </summary>
        public static void LoadSims()
        {
            string filePath = Path.Combine(OverviewMapSelector.MapPath, (GameStatePlayGame.currentMap ?? GameStateGameModeEditor.currentMap).MapName + "_SIM" + ".txt");

            if (File.Exists(filePath))
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // CreateSim may return null for a line it cannot turn into a sim, and such
                        // lines are skipped.
                        ScriptSimBase sim = ScriptSimBase.CreateSim(line);
                        if (sim != null)
                        {
                            bool found = false;
                            foreach (ScriptSimBase simToFind in PermanentSims)
                            {
                                // A sim already present with the same name and a home level
                                // matching the current map ID counts as a duplicate, so loading
                                // the same map twice does not add the same sims again.
                                if (simToFind.Name == sim.Name && simToFind.Home.HomeLevel == GameStatePlayGame.GetCurrentMapID())
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                                PermanentSims.Add(sim);
                        }
                    }
                }
            }
        }
        #endregion

        #region Add/Remove sims
        internal static void AddTemporarySim(ScriptSimBase sim)
        {
            TemporarySims.Add(sim);
        }

        internal static void RemoveTemporarySim(ScriptSimBase sim)
        {
            TemporarySims.Remove(sim);
        }

        internal static void SimTalkEvent(Vector2 centre, string eventType)
        {
            foreach (var sims in PermanentSims)
            {
                // Reacts only for living sims within 400 pixels of centre; NPCs and pigs get
                // different lines, shown through AddDialogue with the value 2, and other sims
                // within range say nothing.
                if (!sims.Dead && (Vector2.Distance(sims.moveComp.Centre, centre)) < 400)
                {
                    if (sims is ScriptSim_NPC)
                    {
                        sims.talkComponent.AddDialogue("You don't see exploding pigs everyday!", 2);
                    }
                    else if (sims is ScriptSim_Animal && sims.IsType("Pig"))
                    {
                        sims.talkComponent.AddDialogue("Squeal!", 2);
                    }
                }
            }
        }

        /// <summary>
        /// Converts the pixel position of the first NPC named "Father" to tile coordinates, using
        /// its left edge and its bottom (its feet). For example, X = 96 and Bottom = 130 with a
        /// tile size of 32 give the tile (3, 4).
        /// </summary>
        public static Point GetFathersTileLocation()
        {
            for (int c = 0; c < PermanentSims.Count; c++)
            {
                if (PermanentSims[c] is ScriptSim_NPC && PermanentSims[c].Name == "Father")
                    return new Point(PermanentSims[c].moveComp.Location.Location.X / GameStatePlayGame.currentMap.actualTileSize,
                        PermanentSims[c].moveComp.Location.Bottom / GameStatePlayGame.currentMap.actualTileSize);
            }

            // Callers must be sure the NPC exists, because a missing NPC ends in an exception, not
            // a default point.
            throw new Exception("Not found father");
        }
        #endregion

        #region Find Sims

        /// <summary>
        /// Returns the first living, rideable permanent sim within 100 pixels in list order, not
        /// the closest one; temporary sims are never checked.
        /// </summary>
        internal ScriptSimBase FindRideableNearby(Vector2 centre)
        {
            foreach (ScriptSimBase sim in PermanentSims)
            {
                if ((Vector2.Distance(sim.moveComp.Position, centre)) < 100 && sim.IsRideable && !sim.Dead)
                    return sim;
            }

            return null;
        }

        /// <summary>
        /// Permanent sims are searched before temporary ones, within 200 pixels, and the first sim
        /// that CanPutInBottle accepts wins.
        /// </summary>
        public static ScriptSimBase FindBottleableSimNearby(Vector2 centre, bool enclosedBottle)
        {
            foreach (ScriptSimBase sim in PermanentSims)
            {
                if (sim.CanPutInBottle(enclosedBottle) && (Vector2.Distance(sim.moveComp.Position, centre)) < 200)
                    return sim;
            }

            foreach (ScriptSimBase sim in TemporarySims)
            {
                if (sim.CanPutInBottle(enclosedBottle) && (Vector2.Distance(sim.moveComp.Position, centre)) < 200)
                    return sim;
            }

            return null;
        }

        /// <summary>
        /// Half-widths of the facing cone in degrees; sims that follow the player get the wider
        /// cone of 100 degrees.
        /// </summary>
        static float FACING_ANGLE_RANGE = 40;
        static float FOLLOW_FACING_ANGLE_RANGE = 100;

        public static ScriptSimBase FindInteractableSimNearFacingAngle(Vector2 centre, float facingangle)
        {
            ScriptSimBase bestSim = null;

            foreach (ScriptSimBase sim in PermanentSims)
            {
                if (!sim.Dead && sim.Active && sim.CanInteract && (Vector2.Distance(sim.moveComp.Centre, centre)) < 100)
                {
                    float angle = VectorMath.GetAngleForVectorInDegrees(sim.moveComp.Centre - centre, false);

                    // The raw difference is not wrapped, so both ends of the range are tested:
                    // facing 350 with the sim at 10 gives 340, which is at least 360 - 40 = 320
                    // and so counts as within 40 degrees.
                    float actualangle = Math.Abs(facingangle - angle);

                    // The wider cone applies to a following sim only while nothing has been picked
                    // yet; once bestSim is set, a follower has to fall within the narrow cone.
                    if (GameStatePlayGame.player.IsSimFollowing(sim) && bestSim == null)
                    {
                        if (actualangle <= FOLLOW_FACING_ANGLE_RANGE || actualangle >= 360 - FOLLOW_FACING_ANGLE_RANGE)
                            bestSim = sim;
                    }
                    else
                    {
                        // Each later match overwrites bestSim, so among the sims within 100 pixels
                        // the last one in list order that is inside its cone is returned.
                        if (actualangle <= FACING_ANGLE_RANGE || actualangle >= 360 - FACING_ANGLE_RANGE)
                            bestSim = sim;
                    }
                }
            }

            return bestSim;
        }
        #endregion

        #region Sim Updates

        internal static void SimUpdate()
        {
            // Count is read again on each pass, so sims that an Update call adds to the end are
            // updated in the same frame.
            for (int c = 0; c < PermanentSims.Count; c++)
            {
                if (PermanentSims[c].Active)
                    PermanentSims[c].Update();
            }

            for (int c = 0; c < TemporarySims.Count; c++)
            {
                if (TemporarySims[c].Active)
                    TemporarySims[c].Update();
            }
        }

        static bool SpawnedNightStuff = false;

        /// <summary>
        /// Moths, fireflies and wisps are the creatures that SpawnDayStuff removes.
        /// </summary>
        static bool IsNightCreature(ScriptSim_Creature creatureToCheck)
        {
            return creatureToCheck.typeOfCreature == CreatureType.Moth ||
                creatureToCheck.typeOfCreature == CreatureType.Firefly ||
                creatureToCheck.typeOfCreature == CreatureType.Wisp;
        }

        /// <summary>
        /// Butterflies are the only creatures that SpawnNightStuff removes.
        /// </summary>
        static bool IsDayCreature(ScriptSim_Creature creatureToCheck)
        {
            return creatureToCheck.typeOfCreature == CreatureType.Butterfly;
        }

        public static void SpawnDayStuff(bool force)
        {
            // Runs only on a change from night to day, unless forced, so calling it every frame
            // does not keep adding butterflies.
            if (!SpawnedNightStuff && !force)
                return;

            // Runs backwards so that RemoveAt does not shift an unchecked creature into the index
            // just visited.
            for (int i = TemporarySims.Count - 1; i >= 0; i--)
            {
                ScriptSim_Creature creature = TemporarySims[i] as ScriptSim_Creature;
                if (creature != null)
                {
                    if(IsNightCreature(creature))
                        TemporarySims.RemoveAt(i);
                }
            }

            SpawnedNightStuff = false;

            // The spawn point is one window width to the left of and one window height above the
            // player's location. For example, a player at (1000, 800) with a 640 by 360 window
            // spawns at (360, 440).
            Point spawnPosition = new Point(GameStatePlayGame.player.MovementComp.Location.X - BaseGame.PixelWindowRect.Width, GameStatePlayGame.player.MovementComp.Location.Y - BaseGame.PixelWindowRect.Height);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Butterfly Name:Butterfly|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
            // Next(40) gives 0 to 39, and the offsets add up, so each butterfly lands right of or
            // below the previous one.
            spawnPosition.X += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Butterfly Name:Butterfly|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
            spawnPosition.X += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Butterfly Name:Butterfly|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
            spawnPosition.Y += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Butterfly Name:Butterfly|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
        }

        public static void SpawnNightStuff(bool force)
        {
            // Mirror of the day guard: without force, it runs only while the night set is not yet
            // spawned.
            if (SpawnedNightStuff && !force)
                return;

            for (int i = TemporarySims.Count - 1; i >= 0; i--)
            {
                ScriptSim_Creature creature = TemporarySims[i] as ScriptSim_Creature;
                if (creature != null)
                {
                    if(IsDayCreature(creature))
                        TemporarySims.RemoveAt(i);
                }
            }

            // Same placement as the day set, but the spawn point drifts further over nine
            // creatures: four moths, four fireflies and one wisp.
            Point spawnPosition = new Point(GameStatePlayGame.player.MovementComp.Location.X - BaseGame.PixelWindowRect.Width, GameStatePlayGame.player.MovementComp.Location.Y - BaseGame.PixelWindowRect.Height);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Moth Name:Moth|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
            spawnPosition.X += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Moth Name:Moth|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
            spawnPosition.X += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Moth Name:Moth|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
            spawnPosition.Y += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Moth Name:Moth|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));


            spawnPosition.X += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Firefly Name:Firefly|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
            spawnPosition.X += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Firefly Name:Firefly|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
            spawnPosition.Y += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Firefly Name:Firefly|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
            spawnPosition.X += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Firefly Name:Firefly|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));
            spawnPosition.Y += BaseGame.randgenerator.Next(40);
            TemporarySims.Add(ScriptSimBase.CreateSim("C Wisp Name:Wisp|" + spawnPosition.X + "," + spawnPosition.Y + "|None"));

            // Set only after spawning, which lets SpawnDayStuff(false) replace this set at the
            // next day change.
            SpawnedNightStuff = true;
        }

        internal static void Startup()
        {
            // Sets the flag opposite to the current light, so whichever spawn method matches it
            // runs on its first unforced call. In daylight the flag becomes true, so
            // SpawnDayStuff(false) spawns butterflies.
            SpawnedNightStuff = !GameStatePlayGame.IsDark();
        }
        #endregion

        #region Level changes
        public static void HandleLevelFollowingSim()
        {
            foreach (ScriptSimBase sim in PermanentSims)
            {
                // Ridden sims are moved with the player through UpdateRidden, not placed here.
                if (sim.IsBeingRidden)
                {
                    GameStatePlayGame.player.UpdateRidden();
                }
                else if (sim.Personality.ToldToFollow)
                {
                    // Followers are placed 40 pixels below the player's centre on the new level,
                    // and that spot becomes their start position before their running order is
                    // told about the level change.
                    sim.SetLocation((int)GameStatePlayGame.player.MovementComp.Centre.X, (int)GameStatePlayGame.player.MovementComp.Centre.Y + 40);
                    sim.UseStartPosition();
                    sim.BrainOrders.HandleLevelChange();
                }
            }
        }

        public static void ActivateSimBasedOnLevel()
        {
            foreach (ScriptSimBase sim in PermanentSims)
            {
                // Followed or ridden sims stay active on every level, and their position is left
                // as HandleLevelFollowingSim set it.
                if (sim.Personality.ToldToFollow || sim.IsBeingRidden)
                {
                    GameStatePlayGame.player.IsSimFollowing(sim);
                    sim.Active = true;

                }
                else
                {
                    // Every other sim runs only on its home level and is reset to its home
                    // position there; sims on other levels are switched off, not removed.
                    sim.Active = (sim.Home.HomeLevel == GameStatePlayGame.GetCurrentMapID());

                    if (sim.Active)
                    {
                        sim.UseHomePosition();
                    }
                }
            }

            // Temporary creatures from the previous level are dropped, but the day and night flag
            // is left as it was.
            TemporarySims.Clear();
        }
        #endregion 

        #region UI and Debug
        internal static void DrawUIAndDebug(BaseGame game)
        {
            // UI is drawn for every sim, active or not; debug output is added per sim only when
            // the global debug flag is set.
            for (int c = 0; c < PermanentSims.Count; c++)
            {
                PermanentSims[c].DrawUI(game);

                if (GameStatePlayGame.DrawDebug)
                    PermanentSims[c].DrawDebug(game);
            }

            for (int c = 0; c < TemporarySims.Count; c++)
            {
                TemporarySims[c].DrawUI(game);

                if (GameStatePlayGame.DrawDebug)
                    TemporarySims[c].DrawDebug(game);
            }
        }
        #endregion

        internal static void Shear()
        {
            foreach (ScriptSimBase sim in PermanentSims)
            {
                // Shears every permanent sim visible to the player within 50 that IsShearable
                // accepts, not just the first one.
                if (sim.IsPlayerVisible(50) && sim.IsShearable())
                {
                    sim.Shear();
                }
            }
        }

        /// <summary>
        /// Counts active sims in both lists, whether or not the overview is showing temporary ones.
        /// </summary>
        internal static int GetActiveSimCount()
        {
            int activeCount = 0;

            for (int c = 0; c < PermanentSims.Count; c++)
            {
                if (PermanentSims[c].Active)
                    activeCount++;
            }

            for (int c = 0; c < TemporarySims.Count; c++)
            {
                if (TemporarySims[c].Active)
                    activeCount++;
            }

            return activeCount;
        }

        /// <summary>
        /// Toggled by the button drawn at the end of DrawAIOverview; it lasts for the whole
        /// session.
        /// </summary>
        static bool ShowTemporaryInOverview = false;

        public static void DrawAIOverview(BaseGame game)
        {
            // Draws a translucent panel with one 20-pixel row per sim, starting at Y = 50: active
            // permanent sims first, then active temporary ones if shown, then an inactive count
            // and the inactive rows.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.4f);
            game.DrawString("AI Overview", new Vector2(20, 10), Color.White, GlobalFonts.HeadingsFont);
            game.DrawString("Active " + GetActiveSimCount(), new Vector2(20, 35), Color.Gold);

            int textPosX = 40;
            int textPosY = 50;

            for (int c = 0; c < PermanentSims.Count; c++)
            {
                if (PermanentSims[c].Active)
                {
                    Rectangle homeRect = new Rectangle(5, textPosY, 15, 20);
                    Rectangle locationRect = new Rectangle(22, textPosY, 15, 20);

                    game.DrawColoredRectangle(homeRect, Color.White);
                    game.DrawColoredRectangle(locationRect, Color.White);

                    game.DrawString("H", new Vector2(7, textPosY), homeRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.Black);
                    game.DrawString("L", new Vector2(24, textPosY), locationRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.Black);

                    // The H button moves the player to the sim's home position, and the L button
                    // moves the player to the sim's current location.
                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen && homeRect.Intersects(BaseGame.mouseInput.MousePosition))
                        GameStatePlayGame.player.MovementComp.SetPosition(PermanentSims[c].Home.Position.X, PermanentSims[c].Home.Position.Y, false);

                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen && locationRect.Intersects(BaseGame.mouseInput.MousePosition))
                        GameStatePlayGame.player.MovementComp.SetPosition(PermanentSims[c].moveComp.Location.X, PermanentSims[c].moveComp.Location.Y, false);

                    game.DrawString(PermanentSims[c].OverviewInfo(), new Vector2(textPosX, textPosY), Color.White);
                    textPosY += 20;
                }
            }

            if (ShowTemporaryInOverview)
            {
                for (int c = 0; c < TemporarySims.Count; c++)
                {
                    if (TemporarySims[c].Active)
                    {
                        game.DrawString("TEMP " + TemporarySims[c].OverviewInfo(), new Vector2(textPosX, textPosY), Color.White);
                        textPosY += 20;
                    }
                }
            }

            // Counts temporary sims even when their rows are hidden. For example, 12 permanent and
            // 5 temporary sims with 9 active shows "NOT Active 8".
            game.DrawString("NOT Active " + ((TemporarySims.Count + PermanentSims.Count) - GetActiveSimCount()), new Vector2(20, textPosY), Color.Gold);
            textPosY += 20;

            
            for (int c = 0; c < PermanentSims.Count; c++)
            {
                if (!PermanentSims[c].Active)
                {
                    game.DrawString(PermanentSims[c].OverviewInfo(), new Vector2(textPosX, textPosY), Color.DarkGray);
                    textPosY += 20;
                }
            }

            if (ShowTemporaryInOverview)
            {
                for (int c = 0; c < TemporarySims.Count; c++)
                {
                    if (!TemporarySims[c].Active)
                    {
                        game.DrawString("TEMP " + TemporarySims[c].OverviewInfo(), new Vector2(textPosX, textPosY), Color.DarkGray);
                        textPosY += 20;
                    }
                }
            }


            Rectangle temporaryOverviewShow = new Rectangle(400, 10, 150, 20);

            game.DrawColoredRectangle(temporaryOverviewShow, Color.Black);
            game.DrawOutlinedString("Temporary " + (ShowTemporaryInOverview ? "Hide" : "Show"), new Vector2(405, 10), Color.White, Color.Black);

            // The toggle checks mouseLeftClicked, while the teleport buttons above check
            // mouseLeftClickedOnScreen.
            if (BaseGame.mouseInput.mouseLeftClicked && temporaryOverviewShow.Intersects(BaseGame.mouseInput.MousePosition))
                ShowTemporaryInOverview = !ShowTemporaryInOverview;
        }

        /// <summary>
        /// Empties both lists; the day and night flag is not reset, so Startup or a forced spawn is
        /// needed to bring it back in line with the light.
        /// </summary>
        internal static void ClearSims()
        {
            PermanentSims.Clear();
            TemporarySims.Clear();
        }
    }
}
