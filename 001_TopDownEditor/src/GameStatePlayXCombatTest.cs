/*
 * Runs a combat test mode on top of the normal play state, in which enemy waves spawn on a timer
 * whenever no enemies are near the player. Update first gates everything behind any open yes/no
 * question, then starts the game from the intro screen, then handles restart, the end screen or
 * ordinary gameplay. The wave fields are shared between Update, SpawnNewEnemies, ClearScreen and
 * DrawOverlay. deathTally drives difficulty: a wave cleared with no deaths adds an enemy to the
 * next one, while more than three deaths removes one. DrawOverlay shows the counters, the
 * countdown and the key hints.
 */
using System;using System.Linq;using System.Collections.Generic;using Microsoft.Xna.Framework;using Microsoft.Xna.Framework.Audio;using Microsoft.Xna.Framework.Input;using Newtonsoft.Json;using Newtonsoft.Json.Serialization;using System.Collections;using MonoProtoFramework;using MonoProtoFramework.GUI;
using System.Diagnostics;namespace TopDownEditor{
    class GameStatePlayXCombatTest : GameStatePlayGame
    {
        /// <summary>
        /// Runs the base setup and then stops the title sound if one is loaded, so it does not
        /// carry over into the test.
        /// </summary>
        internal override void SetupForGame(BaseGame game)
        {
            base.SetupForGame(game);
            if (GameStatePlayGame.TitleSound != null)
            {
                GameStatePlayGame.TitleSound.Stop();
            }
        }

        /// <summary>
        /// Toggled by F2 in Update; while false, the countdown, the death counting and the spawning
        /// all stop.
        /// </summary>
        private bool WaveSequenceActive;
        /// <summary>
        /// Updates left before WaveCountdown drops by one; the starting 10 is replaced by
        /// TICK_PER_COUNTDOWN when a countdown is armed.
        /// </summary>
        private int WaveTick = 10;
        private int TICK_PER_COUNTDOWN = 30;
        /// <summary>
        /// Countdown steps left before the next wave; 0 means no countdown is running, and the next
        /// quiet update arms a new one at 5.
        /// </summary>
        private int WaveCountdown;
        /// <summary>
        /// Size of the next wave, adjusted in SpawnNewEnemies by deathTally, and lowered in
        /// ClearScreen when there were no deaths.
        /// </summary>
        private int EnemyCount = 1;
        /// <summary>
        /// Counts player deaths during the current wave; it resets to 0 when a new wave spawns.
        /// </summary>
        private int deathTally;

        /// <summary>
        /// Runs one frame. While a yes/no question is open, only that question updates and the
        /// whole game is frozen. Otherwise the shared managers update, and then either the intro
        /// start input is handled or, once the intro is past, exactly one of restart, end screen or
        /// gameplay runs.
        /// </summary>
        public override void Update(GameTime gameTime, BaseGame game)
        {
            // Shared frame counter that wraps within 0 to 99.
            GameStatePlayGame.Counter++;
            if (GameStatePlayGame.Counter >= 100)
            {
                GameStatePlayGame.Counter = 0;
            }
            if (AskYesNoQuestion.HasQuestion())
            {
                AskYesNoQuestion.Update();
            }
            else
            {
                AStar.Update();
                ScreenBannerManager.Update();
                GameStatePlayGame.scriptManager.Update();
                SoundManager.Update();
                ShopUpdate.Update();
                if (GameStatePlayGame.EnableWind)
                {
                    GameStateGameModeEditor.SimulateWind();
                }
                // A non-zero intro screen means the game has already been started from the intro;
                // the else branch further down waits for the start input instead.
                if (GameStatePlayGame.currentIntroScreen != 0)
                {
                    if (BaseGame.WasKeyPressed(Keys.F1))
                    {
                        SetupCombatTest();
                    }
                    // F5 regenerates a procedural map only when the Windows user name matches this
                    // exact string; for any other user the key does nothing.
                    if (BaseGame.WasKeyPressed(Keys.F5) && Environment.UserName == "devuser")
                    {
                        SetupProcGenMap();
                    }
                    // Restart takes priority over the end screen, and the end screen takes
                    // priority over gameplay, so at most one of them runs per frame.
                    if (GameStatePlayGame.GameRestart)
                    {
                        SetupForGame(game);
                        GameStatePlayGame.GameRestart = false;
                    }
                    else if (GameStatePlayGame.EndScreen)
                    {
                        // Back, B or the quit button quits the game; Start, Enter, a right click
                        // or the restart button asks the restart question instead.
                        if (BaseGame.WasButtonPressed(Buttons.Back) || BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.B) || GameStatePlayGame.HasClickedInRectangle(GameStatePlayGame.quitBtn))
                        {
                            GameStatePlayGame.QuitGame();
                        }
                        if (BaseGame.WasButtonPressed(Buttons.Start) || BaseGame.WasKeyPressed(Keys.Enter) || BaseGame.mouseInput.mouseRightClicked || GameStatePlayGame.HasClickedInRectangle(GameStatePlayGame.restartBtn))
                        {
                            GameStatePlayGame.SetupRestartQuestion();
                        }
                        // Each of these buttons opens an external web page through Process.Start,
                        // which hands the address to the operating system.
                        if (GameStatePlayGame.HasClickedInRectangle(GameStatePlayGame.twitter))
                        {
                            Process.Start("https://twitter.com/example_game");
                        }
                        if (GameStatePlayGame.HasClickedInRectangle(GameStatePlayGame.facebook))
                        {
                            Process.Start("https://www.facebook.com/example_game/");
                        }
                        if (GameStatePlayGame.HasClickedInRectangle(GameStatePlayGame.kickstarter))
                        {
                            Process.Start("https://www.studio.example/forums/forum.php");
                        }
                        if (GameStatePlayGame.HasClickedInRectangle(GameStatePlayGame.email))
                        {
                            Process.Start("https://studio.example/contact-us/");
                        }
                    }
                    else
                    {
                        // Times only the gameplay path; PlayGameUpdateTime is set further down
                        // only when the options screen is not showing and no transition is
                        // running.
                        Stopwatch stopwatch = new Stopwatch();
                        stopwatch.Start();
                        GameStatePlayGame.pengine.Update(gameTime);
                        // During a level transition only the map loading and the screen extents
                        // update, so game objects and the player stay frozen until the transition
                        // ends.
                        if (GameStatePlayGame.levelTransitioning)
                        {
                            LoadMapUpdate();
                            GetOnscreenExtents();
                        }
                        else
                        {
                            if (BaseGame.WasButtonPressed(Buttons.Start))
                            {
                                PressEscape();
                            }
                            if (GameStatePlayGame.ShowingOptions)
                            {
                                GameStatePlayGame.optionsScreen.Update(game);
                            }
                            else
                            {
                                // The player's position info is cleared before the objects update,
                                // and the events are cleared after the scripted sequences, so each
                                // frame starts fresh.
                                GameStatePlayGame.player.ResetPositionAffectedInfo();
                                UpdateGameObjects();
                                ScriptedSequenceManager.Update();
                                GameStatePlayGame.player.eventsController.ClearEvents();
                                // levelTransitioning is checked again because the steps just
                                // before it in this same frame can start a transition; once one
                                // has started, the player and the simulation skip the rest of the
                                // frame.
                                if (!GameStatePlayGame.levelTransitioning)
                                {
                                    GameStatePlayGame.player.Update();
                                    if (!GameStatePlayGame.levelTransitioning)
                                    {
                                        SimManager.SimUpdate();
                                        GameStatePlayGame.player.ptm.Update(GameStatePlayGame.player.eventsController);
                                        GameStatePlayGame.Weather.Update();
                                        GameStatePlayGame.worldEventSystem.Update();
                                    }
                                }
                                // F2 only toggles the waves; the running countdown and tally are
                                // kept, so a paused wave resumes where it stopped.
                                if (BaseGame.WasKeyPressed(Keys.F2))
                                {
                                    WaveSequenceActive = !WaveSequenceActive;
                                    BaseGame.AddBanner("Wave sequence " + (WaveSequenceActive ? "Started" : "Paused"));
                                }
                                if (WaveSequenceActive)
                                {
                                    // A death is counted only at exactly 0 health; the player is
                                    // refilled right away instead of dying.
                                    if(GameStatePlayGame.player.health == 0)
                                    {
                                        GameStatePlayGame.player.health = GameStatePlayGame.player.MAX_HEALTH;
                                        deathTally++;
                                    }
                                    // The countdown advances only while no enemies are nearby. For
                                    // example, on the first quiet frame WaveCountdown goes from 0
                                    // to 5 with WaveTick at 30. Every 30 more quiet frames it
                                    // drops by one, so the wave spawns after 150 more frames, with
                                    // full health and the tally reset.
                                    if (!AreEnemiesNearby())
                                    {
                                        if (WaveCountdown == 0)
                                        {
                                            WaveCountdown = 5;
                                            WaveTick = TICK_PER_COUNTDOWN;
                                        }
                                        else
                                        {
                                            WaveTick--;
                                            if(WaveTick <= 0)
                                            {
                                                WaveTick = TICK_PER_COUNTDOWN;
                                                WaveCountdown--;
                                                if(WaveCountdown <= 0)
                                                {
                                                    SpawnNewEnemies();
                                                    GameStatePlayGame.player.health = GameStatePlayGame.player.MAX_HEALTH;
                                                    deathTally = 0;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Camera zoom controls apply only while the AI overview exists and
                                // is in focus mode.
                                if (SimManager.aiOverview != null && SimManager.aiOverview.FocusMode)
                                {
                                    BaseGame.CheckCameraZoomControls();
                                    BaseGame.CheckMouseWheelZoom();
                                }
                                AnimateTiles();
                                // Controls update after all game logic and before sorting, so the
                                // draw order and the on-screen extents reflect this frame's
                                // positions.
                                base.UpdateControls();
                                GameStatePlayGame.colorGradingManager.Update();
                                SortDrawnObjects();
                                GetOnscreenExtents();
                                stopwatch.Stop();
                                PlayGameUpdateTime = stopwatch.Elapsed.TotalMilliseconds;
                            }
                        }
                    }
                }
                else if (BaseGame.WasKeyPressed(Keys.E) || BaseGame.mouseInput.mouseLeftClicked || BaseGame.WasButtonPressed(Buttons.A))
                {
                    // Start input from the intro: this one user name gets a procedural map, and
                    // anyone else loads the fixed "Daydream" map at a set point. Either way, the
                    // flags below switch the game into combat test mode.
                    if (Environment.UserName == "devuser")
                    {
                        SetupProcGenMap();
                    }
                    else
                    {
                        GameStatePlayGame.PrepareToLoadMap("Daydream", "", new Point(1844, 1313), false, false, Renderer.Transitions.CheckerboardCircle);
                    }
                    // Marking the intro FINISHED makes the next frames take the gameplay branch
                    // above instead of waiting on the start input again.
                    GameStatePlayGame.currentIntroScreen = GameStatePlayGame.ScreensForIntro.FINISHED;
                    GameStatePlayGame.GameScreenEntry = false;
                    AdjustSimsToLevelLoad = false;
                    GameStateGameModeEditor.ShowDebugGameInfoStuff = false;
                    GameStatePlayGame.saveData.PlayerData.CalendarTutorialCompleted = true;
                    GameStatePlayGame.SpecialCombatTest = true;
                    GameStatePlayGame.FullGameMode = false;
                    // Sets up the player's button slots for the combat test and wakes the player
                    // if they are sleeping.
                    GameStatePlayGame.player.buttonSlots.CombatTestSetup();
                    GameStatePlayGame.player.StopSleeping();
                }
            }
        }

        /// <summary>
        /// Builds a new map with ProcGenManager and starts a checkerboard transition into it. If
        /// CreateMap returns null, only the activity label is set and the AStar queues are cleared;
        /// no transition starts.
        /// </summary>
        private static void SetupProcGenMap()
        {
            BaseGame.LevelLog.SetCurrentActivity("Procedural Gen");
            AStar.ClearQueues();
            GameStatePlayGame.newmap = ProcGenManager.CreateMap();
            if (GameStatePlayGame.newmap != null)
            {
                // Iterates from the end so that RemoveAt does not shift unvisited items and skip
                // any fish.
                for(int i = GameStatePlayGame.newmap.DynamicGameObjects.Count - 1; i >= 0; i--)
                {
                    if(GameStatePlayGame.newmap.DynamicGameObjects[i] is GameObject_Fish)
                    {
                        GameStatePlayGame.newmap.DynamicGameObjects.RemoveAt(i);
                    }
                }
                GameStatePlayGame.DestinationMarker = "";
                GameStatePlayGame.ShowLevelNameOnEntry = false;
                // Setting levelTransitioning makes Update route frames through LoadMapUpdate, with
                // newmapswitched false, until the map switch finishes.
                GameStatePlayGame.levelTransitioning = true;
                Program.ActiveGame.renderer.Transition(Renderer.Transitions.CheckerboardCircle, Renderer.Easings.None);
                GameStatePlayGame.newmapswitched = false;
                // Starts the player at the map centre; for example, a 1600 by 1200 pixel map gives
                // (800, 600).
                GameStatePlayGame.gamemarker = new Point(GameStatePlayGame.newmap.PixelWidth / 2, GameStatePlayGame.newmap.PixelHeight / 2);
            }
        }

        /// <summary>
        /// Sets the wave size from how the last wave went: no deaths adds one, more than three
        /// deaths removes one (never going below 1), and one to three deaths keep it the same. Then
        /// it replaces the current temporary sims with a new split of melee and ranged enemies.
        /// </summary>
        private void SpawnNewEnemies()
        {
            if (deathTally == 0)
            {
                EnemyCount++;
            } else if(deathTally > 3)
            {
                EnemyCount--;
                if (EnemyCount < 1)
                {
                    EnemyCount = 1;
                }
            }
            SimManager.TemporarySims.Clear();
            // ranged is the remainder, so the total is EnemyCount; for example, 4 enemies with 1
            // melee gives 3 ranged.
            int melees = BaseGame.randgenerator.Next(0, EnemyCount);
            int ranged = EnemyCount - melees;
            for(int i = 0; i < melees; i++)
            {
                CreateHobMelee();
            }
            for (int i = 0; i < ranged; i++)
            {
                CreateHobRanged();
            }
        }

        /// <summary>
        /// After the base clear, a death-free state lowers EnemyCount by one, down to no less than
        /// 0.
        /// </summary>
        protected override void ClearScreen()
        {
            base.ClearScreen();
            if(deathTally == 0){
                EnemyCount--;
                if (EnemyCount < 0)
                {
                    EnemyCount = 0;
                }
            }
        }

        /// <summary>
        /// Draws the base overlay and controls. Once the game is past the intro and not
        /// transitioning, it also draws the test HUD. The mouse cursor is drawn last, so it sits on
        /// top.
        /// </summary>
        public override void DrawOverlay(BaseGame game)
        {
            base.DrawOverlay(game);
            base.DrawControls(game);
            if (GameStatePlayGame.currentIntroScreen == GameStatePlayGame.ScreensForIntro.FINISHED && !GameStatePlayGame.levelTransitioning)
            {
                // A non-empty controls list means the debug controls are shown, so the F2 hint
                // replaces the F1 hint.
                if (controls.Count > 0)
                {
                    game.DrawStyledString("F2 to " + (WaveSequenceActive ? "Pause" : "Start") + " wave sequence", new Vector2(300, 10), TextStyleEnum.WHITE, TextAlignment.Top_Left);
                } else
                {
                    game.DrawStyledString("F1 to access debug controls", new Vector2(300, 10), TextStyleEnum.WHITE, TextAlignment.Top_Left);
                }
                game.DrawStyledString("Death tally " + deathTally, new Vector2(10, 120), TextStyleEnum.WHITE, TextAlignment.Top_Left);
                game.DrawStyledString("Enemy count " + EnemyCount, new Vector2(10, 160), TextStyleEnum.WHITE, TextAlignment.Top_Left);
                // The countdown is drawn centred 100 pixels above the window centre, only while
                // waves are on and a countdown is running.
                if (WaveSequenceActive && WaveCountdown > 0)
                {
                    game.DrawStyledString("New wave in " + WaveCountdown, BaseGame.GameWindowRect.Center.ToVector2() - new Vector2(0, 100), TextStyleEnum.WHITE, TextAlignment.Center);
                }
            }
            if (GameStatePlayGame.DrawUI)
            {
                GameStatePlayGame.player.DrawMouseCursor(game);
            }
        }

        /// <summary>
        /// Reports whether the mouse is over the debug controls, using the base class check.
        /// </summary>
        internal override bool IsMouseInDebugControls()
        {
            return CheckForMouseOverControls();
        }
    }
}
