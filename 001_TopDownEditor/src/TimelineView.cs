/*
 * Runs cutscene playback and the timeline editor over one CutsceneData, tracking the play cursor
 * (playingTime) and the first time shown in the editor rows (timelineRowTime). Each Update steps
 * weather rows, then either plays the cutscene or hands control to TimelineEdit. Playback advances
 * one step per call, or five while OemPlus is held, and pauses at text events until accept or
 * until the UI closes. The scene state for the current time is applied through the
 * AdjustSceneToEvents callback. When time reaches Duration, EndOfCutscene places the player and,
 * for some cutscene IDs, NPCs at their final positions and closes the weather rows.
 * SetupCutsceneToPlay switches into in-game playback; LoadCutscene alone stays in editor mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using Steamworks;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    public class TimelineView
    {
        public CutsceneData cutsceneData;

        /// <summary>
        /// First time shown in the editor's visible rows; it jumps to playingTime once the playhead
        /// runs past the visible range.
        /// </summary>
        internal int timelineRowTime;
        internal int playingTime;
        internal string CutsceneName = "Test";

        private bool mouseOverNext;

        /// <summary>
        /// Starts with a fresh cutscene that already has the default rows from Init.
        /// </summary>
        public TimelineView(Action<int, int, CutsceneData, bool> AdjustToCurrentFrame, Action LoopCurrentFrame)
        {
            AdjustSceneToEvents = AdjustToCurrentFrame;
            this.LoopCurrentFrame = LoopCurrentFrame;
            cutsceneData = new CutsceneData();
            cutsceneData.Init();
            edit = new TimelineEdit(this);


        }


        public void LoadCutscene(string name)
        {
            XmlReaderSettings settings = new XmlReaderSettings();

            
            // Loads Cutscenes/<name>.xml; a missing file gives a new default cutscene. Time resets
            // to 0 and the scene is refreshed with rate 0, and the XML-ignored tag lookups are
            // empty afterwards.
            string filePath = Path.Combine(BaseGame.DataPath, "Cutscenes", name + ".xml");
            if (File.Exists(filePath))
            {
                using (XmlReader reader = XmlReader.Create(filePath, settings))
                {
                    cutsceneData = (CutsceneData)deserializer.Deserialize(reader);
                }
            }
            else
            {
                cutsceneData = new CutsceneData();
                cutsceneData.Init();
            }
            CutsceneName = name;
            playingTime = 0;
            RefreshSceneToCurrentFrame();
        }

        internal TimelineEdit edit;

        /// <summary>
        /// Shared with CutsceneData's static helpers, which read and rewrite cutscene files through
        /// it.
        /// </summary>
        internal static XmlSerializer deserializer = new XmlSerializer(typeof(CutsceneData));

        /// <summary>
        /// Called with the time, the rate (1 while playing, 0 for a refresh), the cutscene and
        /// whether to ignore the camera.
        /// </summary>
        private Action<int, int, CutsceneData, bool> AdjustSceneToEvents;
        private Action LoopCurrentFrame;

        /// <summary>
        /// The text event that last caused a pause; it is compared by reference to spot a new
        /// event.
        /// </summary>
        private KeyEvent lastTextKeyEvent;

        /// <summary>
        /// True only when playingTime equals Duration exactly; in-game playback clamps time to
        /// Duration at the end.
        /// </summary>
        public bool CompletedCutscene => playingTime == cutsceneData.Duration;

        internal void Update(Point inCurrentLocation)
        {
            // Weather rows are stepped in both play and edit mode.
            foreach (var row in cutsceneData.rows)
            {
                if (row.associatedData is TimelineWeatherData weatherRow)
                    weatherRow.Update(playingTime);
            }


            if (InGameCutscenePlaying)
            {
                HandleCutscenePlaying();
            }
            else
            {
                edit.Update();
            }
            
        }

        private bool InGameCutscenePlaying = false;

        /// <summary>
        /// Set when a pausing text event is reached and cleared by accept or, under
        /// Settings.General, by the UI closing.
        /// </summary>
        public bool WaitingForAcceptOnTextOrUI { get; set; }

        internal void HandleCutscenePlaying()
        {
            int runs = BaseGame.IsKeyDown(Keys.OemPlus) ? 5 : 1;
            for (int i = 0; i < runs; i++)
            {
                HandleCutscenePlayingOneFrame();
            }
        }

        private void HandleCutscenePlayingOneFrame()
        {
            if (WaitingForAcceptOnTextOrUI)
            {
                // Under Settings.General the wait ends once no UI root is current or pending,
                // rather than on a key press. Time then jumps to the event's end unless it is a
                // TextDynamicKeyEvent with PauseOnTextDoNotSkipForward.
                if (Settings.General)
                {
                    if(!BaseGame.uiManager.HasCurrentRootOrRootToAdd)
                    {
                        WaitingForAcceptOnTextOrUI = false;
                        if (!((lastTextKeyEvent as TextDynamicKeyEvent) is TextDynamicKeyEvent textdynk && textdynk.PauseOnTextDoNotSkipForward))
                        {
                            playingTime = lastTextKeyEvent.EndTime;
                        }
                    }

                    // If time sits on the event's last frame, LoopCurrentFrame runs and the step
                    // ends without advancing time.
                    if (lastTextKeyEvent.IsLastFrame(playingTime))
                    {
                        LoopCurrentFrame?.Invoke();
                        return;
                    }
                }
                else if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (mouseOverNext && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                {
                    // Without Settings.General, the wait ends on the accept key or a click on the
                    // "Next" prompt; mouseOverNext comes from DrawCutsceneOverlay.
                    WaitingForAcceptOnTextOrUI = false;
                    if (!((lastTextKeyEvent as TextDynamicKeyEvent) is TextDynamicKeyEvent textdynk && textdynk.PauseOnTextDoNotSkipForward))
                    {
                        playingTime = lastTextKeyEvent.EndTime;
                    }
                }
                
                if (lastTextKeyEvent.IsLastFrame(playingTime))
                {
                    LoopCurrentFrame?.Invoke();
                    return;

                }
            }
            // Passed as the rate; RefreshSceneToCurrentFrame passes 0 instead.
            int rate = 1;
            playingTime += 1;
            // Scrolls the editor rows. For example, with timelineRowTime 0 and 50 rows onscreen,
            // time 51 moves timelineRowTime to 51.
            if (playingTime > (timelineRowTime + edit.GetRowsOnscreen()))
            {
                timelineRowTime = playingTime;
            }
            // Past the end, editor playback loops to 0, while in-game playback clamps to Duration
            // and ends the cutscene.
            if (playingTime > (cutsceneData.Duration))
            {
                if (!InGameCutscenePlaying)
                {
                    timelineRowTime = 0;
                    playingTime = 0; // Loop
                }
                else
                {
                    playingTime = cutsceneData.Duration;
                    EndOfCutscene();
                }
            }
            else if (playingTime == cutsceneData.Duration)
            {
                EndOfCutscene();
            }
            // as we might go past the playtime, check for text each frame
            if (cutsceneData.GetTextAtPosition(playingTime) is KeyEvent newTextKeyEvent)
            {
                // Under Settings.General every new text event pauses. Otherwise a SpecialKeyEvent
                // never pauses, a TextDynamicKeyEvent pauses only with PauseOnText, and any other
                // text event always pauses.
                if (lastTextKeyEvent != newTextKeyEvent) // we've just hit a new key event
                {
                    if (Settings.General)
                    {
                        lastTextKeyEvent = newTextKeyEvent;
                        WaitingForAcceptOnTextOrUI = true;
                    }
                    else if(!(newTextKeyEvent is SpecialKeyEvent))
                    {
                        if(!(newTextKeyEvent is TextDynamicKeyEvent textdynk) || textdynk.PauseOnText)
                        {
                            lastTextKeyEvent = newTextKeyEvent;
                            WaitingForAcceptOnTextOrUI = true;
                        }
                        
                    }
                    
                }
            }

            // Debug-only restart from time 0.
            if (BaseGame.WasKeyPressed(Keys.Home) && BaseGame.IsDebugEnabled)
            {
                playingTime = 0;
            }
            AdjustSceneToEvents(playingTime, rate, cutsceneData, false);
        }

        public void RefreshSceneToCurrentFrame(bool ignoreCamera = false)
        {
            AdjustSceneToEvents(playingTime, 0, cutsceneData, ignoreCamera);
        }

        internal void DrawCutsceneOverlay(BaseGame game)
        {
            // The prompt shows only while waiting without Settings.General. mouseOverNext is
            // updated only in the keyboard branch, and an Escape binding is labelled "Esc".
            if (WaitingForAcceptOnTextOrUI && !Settings.General)
            {
                if (BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawNewControlIndicator(game, "Next", UI_SpecificHelp.GetButtonA(), new Point(BaseGame.GameWindowWidth - 200, BaseGame.GameWindowHeight - 60));
                }
                else
                {
                    this.mouseOverNext = UI_Helpers.DrawNewControlIndicatorIsMouseOver(game, "Next", GameStatePlayGame.keybindings.GetKey(MappingLookup.UI_ACCEPT) == Keys.Escape ? "Esc" : GameStatePlayGame.keybindings.GetKey(MappingLookup.UI_ACCEPT).ToString(), new Point(BaseGame.GameWindowWidth - 200, BaseGame.GameWindowHeight - 60));
                }
                
            }

        }
        private void EndOfCutscene()
        {
            // Set player to end position
            if (cutsceneData.LeavePlayerAtPositionAfter)
            {
                // Stays Point.Zero if no final position is found, and is applied only when one is.
                Point playerEndPosition= Point.Zero;
                if (cutsceneData.GetPlayerFinalPosition(ref playerEndPosition))
                {
                    GameStatePlayGame.player.MovementComp.PositionSetWithoutMoving(playerEndPosition.X, playerEndPosition.Y, true);

                    GameStatePlayGame.player.MovementComp.FacingDirection = cutsceneData.PlayerEndFacing;
                }
            }

            // Have a cutscene ID
            if (GameStatePlayGame.CutsceneThing.GetCutsceneID() != CutsceneID.Day1Pott)
            {
                // The camera cuts to the player's target for every cutscene except Day1Pott.
                GameStatePlayGame.player.cameraAdjust.CutToSource(GameStatePlayGame.player.MovementComp.GetCameraTargetPosition());
            }

            if(GameStatePlayGame.CutsceneThing.GetCutsceneID() == CutsceneID.AdoptionInFarm)
            {
                // After AdoptionInFarm, the latest child, if one exists, is placed at a fixed
                // point facing up and its moved-this-frame state is cleared.
                var sim = GameStatePlayGame.saveData.PlayerData.GetLatestChild();
                if(sim != null)
                {
                    sim.SetCurrentLocationAndDestination(new Point(5000, 2188));
                    sim.moveComp.SetFacing(new Vector2(0, -1));
                    sim.moveComp.ClearMovedThisFrame();
                }
                
            }

            if (GameStatePlayGame.CutsceneThing.GetCutsceneID() == CutsceneID.UnwellOutro)
            {
                // The sleep order is reset only when it is the sim's top order; the sim is then
                // placed and turned to face up.
                if (SimManager.PermanentSimLookup[129].BrainOrders.GetTop() is SimOrder_NPCSleep npcSleep)
                {
                    npcSleep.ResetSleepForCutscene();
                }
                SimManager.PermanentSimLookup[129].SetCurrentLocationAndDestination(new Point(3522, 1976));
                SimManager.PermanentSimLookup[129].moveComp.SetFacing(new Vector2(0, -1));

            }

            // Only for these cutscenes is each character row's event at Duration used to place its
            // sim. Tags that are null, "Sacrifice" or "Player", missing from the lookup, or mapped
            // to SimID -1 are skipped. A sim on another map is moved to the current map first.
            if (GameStatePlayGame.CutsceneThing.GetCutsceneID() == CutsceneID.JWWillowdown || IsFuneralCutscene() || GameStatePlayGame.CutsceneThing.GetCutsceneID() == CutsceneID.SummertideRepeat)
            {
                // Check all npc characters for end position
                foreach (TimelineRow row in cutsceneData.rows)
                {
                    if (row.associatedData.GetRowType() == TimelineRowType.CHARACTER)
                    {
                        if ((row.associatedData as TimelineCharacterData) is TimelineCharacterData tcd)
                        {
                            KeyEvent ke = row.associatedData.CheckForExisting(cutsceneData.Duration);
                            if (ke is CharacterKeyEvent cke)
                            {
                                // Find Sim
                                if (tcd.CharacterTag != null && tcd.CharacterTag != "Sacrifice" && cutsceneData.CharacterTagLookup.ContainsKey(tcd.CharacterTag) && tcd.CharacterTag != "Player" && cutsceneData.CharacterTagLookup[tcd.CharacterTag].SimID != -1)
                                {
                                    if (SimManager.PermanentSimLookup[cutsceneData.CharacterTagLookup[tcd.CharacterTag].SimID].CurrentLevel != GameStatePlayGame.GetCurrentMapID())
                                    {
                                        SimManager.SetSimToLevel(SimManager.PermanentSimLookup[cutsceneData.CharacterTagLookup[tcd.CharacterTag].SimID], GameStatePlayGame.GetCurrentMapID());
                                    }

                                    SimManager.PermanentSimLookup[cutsceneData.CharacterTagLookup[tcd.CharacterTag].SimID].SetCurrentLocationAndDestination(ke.GetEndPosition());

                                }
                                else if(string.IsNullOrEmpty(tcd.CharacterTag) && cke.GetCharacter() == "Pott")
                                {
                                    // Untagged rows are matched by character name: "Pott" moves
                                    // permanent sim 110.
                                    SimManager.PermanentSimLookup[110].SetCurrentLocationAndDestination(ke.GetEndPosition());
                                }
                                else if(string.IsNullOrEmpty(tcd.CharacterTag) && cke.GetCharacter() == "WeddingDruid")
                                {
                                    // "WeddingDruid" spawns a new scripted NPC at the end position
                                    // that cannot be interacted with or talked to and does not
                                    // move, added as a temporary sim.
                                    var druid = SimManager.CreateSpecificScriptedNPC(ke.GetEndPosition(), 85);
                                    druid.CanInteract = false;
                                    druid.CanTalk = false;
                                    druid.moveComp.IsMovementPaused = true;

                                    SimManager.AddTemporarySim(druid);
                                }
                            }
                        }
                    }
                }
            }
            // Every weather row gets the final time so it can finish its effect.
            foreach (var row in cutsceneData.rows)
            {
                if (row.associatedData is TimelineWeatherData td)
                    td.EndOfCutScene(playingTime);
            }

        }
        private static bool IsFuneralCutscene()
        {
            CutsceneID value = GameStatePlayGame.CutsceneThing.GetCutsceneID();
            // True for the three funeral cutscene IDs only.
            return value == CutsceneID.NPCFuneralOutlane
                || value == CutsceneID.NPCFuneralBurialGrounds
                || value == CutsceneID.NPCFuneralFestfield;
        }

        internal bool IsEscapeKeyHandled()
        {
            return edit.IsEscapeKeyHandled();
        }

        internal void DrawOverlay(BaseGame game)
        {
            edit.DrawOverlay(game);
        }

        internal void DrawDebug(BaseGame game)
        {
            // Shows "time of duration" at the top center of the screen.
            game.DrawStyledString($"{playingTime} of {cutsceneData.Duration}", new Vector2(BaseGame.GameWindowWidth / 2, 30), TextStyleEnum.BORDER_BLACK_THEME_REGULAR, TextAlignment.CENTER);
        }

        internal void SetupCutsceneToPlay(string cutscene_name)
        {
            // Both flags are set before loading, so the following Updates run playback instead of
            // the editor.
            edit.Playing = true;
            InGameCutscenePlaying = true;
            LoadCutscene(cutscene_name);
        }
    }
}
