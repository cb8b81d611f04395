/*
 * A mode-driven harness for picking, editing, naming, saving and running navigation test
 * scenarios, where each scenario is a list of actor descriptions that become temporary sims on the
 * current map. NavTestManager keeps every scenario in memory and reads or writes them as one XML
 * file under the save path. The indexes activeScenario and currentSim are shared by every mode to
 * address a scenario and the actor within it. Update and Draw both branch on currentMode, and both
 * hand over entirely to helperEditor while a character picker is open. Running a scenario builds
 * one sim per actor, in list order, and each actor type then places its sim and sets its goal
 * through SetupSimForScenario.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// Most paths index sims[0] or sims[currentSim] directly, so every scenario is expected to hold
    /// at least one actor; TestData seeds one and Delete refuses to remove the last.
    /// </summary>
    class NavTestManager
    {
        enum NavTestMode
        {
            RunningScenario,
            PickingScenario,
            EditingScenario,
            EditName
        }
        /// <summary>
        /// Starts in scenario selection, so nothing is spawned until the user presses Enter.
        /// </summary>
        NavTestMode currentMode = NavTestMode.PickingScenario;
        List<NavScenario> allScenarios;
        EditorMode helperEditor;
        GameStateEnterName enterName = new GameStateEnterName();

        /// <summary>
        /// One static serializer for List&lt;NavScenario&gt; handles both SaveScenarios and
        /// LoadScenarios.
        /// </summary>
        private static XmlSerializer deserializer = new XmlSerializer(typeof(List<NavScenario>));
        /// <summary>
        /// Index into allScenarios; it wraps in both directions when stepping with W/S.
        /// </summary>
        private int activeScenario;
        /// <summary>
        /// Parallel to the active scenario's sims: currentSims[i] is built from sims[i], and Draw
        /// and SetupActiveScenario rely on that pairing.
        /// </summary>
        List<ScriptSimBase> currentSims = new List<ScriptSimBase>();
        /// <summary>
        /// In edit mode this selects an actor in sims; in run mode it selects a sim in currentSims.
        /// </summary>
        private int currentSim;
        /// <summary>
        /// While non-null, this sim is steered by player input instead of its AI.
        /// </summary>
        private ScriptSimBase possessedSim;
        /// <summary>
        /// Game time in seconds before which held W/S keys are ignored; -1 lets the first press act
        /// at once.
        /// </summary>
        internal double heldDelay = -1;

        public NavTestManager()
        {
            // Loading in the constructor guarantees allScenarios is populated before the first
            // Update or Draw.
            LoadScenarios();
        }

        private void SaveScenarios()
        {
            string filename = GetFilename();
            // Indented output keeps the scenario file readable and diffable by hand.
            XmlWriterSettings writerSettings = new XmlWriterSettings
            {
                Indent = true
            };
            // The whole list is rewritten to the file, and disposing the writer flushes it to
            // disk.
            using (XmlWriter xmlWriter = XmlWriter.Create(filename, writerSettings))
            {
                deserializer.Serialize(xmlWriter, allScenarios);
            }
            BaseGame.AddBanner("Saving Nav Test Scenarios!");
        }

        private void LoadScenarios()
        {
            // The indexes are reset because the reloaded list may be shorter than the one it
            // replaces.
            activeScenario = 0;
            currentSim = 0;
            string filename = GetFilename();

            // With no saved file, two sample scenarios are created so that index 0 is valid
            // straight away.
            if (System.IO.File.Exists(filename))
            {
                using (XmlReader xmlReader = XmlReader.Create(filename, new XmlReaderSettings()))
                {
                    allScenarios = (List<NavScenario>)deserializer.Deserialize(xmlReader);
                }
            }
            else
            {
                allScenarios = new List<NavScenario>();
                allScenarios.Add(new NavScenario());
                allScenarios[0].TestData();

                // add another to show my test data works
                allScenarios.Add(new NavScenario());
                allScenarios[1].TestData();
                allScenarios[1].Name = "Test2";
            }
        }

        private string GetFilename()
        {
            return System.IO.Path.Combine(BaseGame.SavePath, "NavTestScenarios.xml");
        }

        public void Update()
        {
            // The picker is modal: it receives every Update until it reports Finished, and is then
            // cleaned up and dropped so the next frame resumes normal handling.
            if (helperEditor != null)
            {
                helperEditor.Update();

                if (helperEditor.Finished)
                {
                    helperEditor.Cleanup();
                    helperEditor = null;
                }

                return;
            }

            // Camera panning and zoom work in all modes except while the picker is open.
            BaseGame.CheckCameraAndZoomInput(Rectangle.Empty);
            // F2 from run or pick mode enters editing and tears down the live sims. The early
            // return stops the same keypress from also reaching the F2 check in
            // EditingScenarioUpdate, which would open name entry in the same frame.
            if (BaseGame.WasKeyPressed_Old(Keys.F2) && currentMode != NavTestMode.EditingScenario)
            {
                currentMode = NavTestMode.EditingScenario;
                ClearCurrentSims();
                return;
            }

            switch (currentMode)
            {
                case NavTestMode.RunningScenario:
                    RunningScenarioUpdate();
                    break;
                case NavTestMode.PickingScenario:
                    PickingScenarioUpdate();
                    break;
                case NavTestMode.EditingScenario:
                    EditingScenarioUpdate();
                    break;
                case NavTestMode.EditName:
                    // The name entry screen owns input; the return below also skips the Escape
                    // check while naming.
                    enterName.Update();
                    if (enterName.ReadyToGo)
                    {
                        // The typed name is committed only once the entry reports ReadyToGo.
                        allScenarios[activeScenario].Name = enterName.currentName;
                        currentMode = NavTestMode.EditingScenario;
                    }
                    return;
                default:
                    break;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                // Clearing this flag on the play state leaves navigation test mode.
                GameStatePlayGame.NavTestMode = false;
            }
        }

        private void EditingScenarioUpdate()
        {
            // The selected actor handles its own input first (handle dragging, B and E keys); the
            // manager's keys are processed afterwards in the same frame.
            allScenarios[activeScenario].sims[currentSim].EditUpdate();

            if (BaseGame.WasKeyPressed_Old(Keys.N))
            {
                // N appends a scenario seeded with one sample actor, selects it, and opens name
                // entry with an empty name.
                allScenarios.Add(new NavScenario());
                activeScenario = allScenarios.Count - 1;
                allScenarios[activeScenario].TestData();
                currentSim = 0;
                enterName.EnterMode("");
                currentMode = NavTestMode.EditName;
            }

            // Close bracket steps backwards with wraparound; for example, with 3 actors and
            // currentSim 0 it moves to 2. The camera then centres on that actor's start.
            if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
            {
                currentSim--;
                if (currentSim < 0)
                {
                    currentSim = allScenarios[activeScenario].sims.Count - 1;
                }
                BaseGame.camera.SetNewMidPoint(allScenarios[activeScenario].sims[currentSim].StartLoc.X, allScenarios[activeScenario].sims[currentSim].StartLoc.Y);
            }

            if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
            {
                currentSim++;
                if (currentSim >= allScenarios[activeScenario].sims.Count)
                {
                    currentSim = 0;
                }
                BaseGame.camera.SetNewMidPoint(allScenarios[activeScenario].sims[currentSim].StartLoc.X, allScenarios[activeScenario].sims[currentSim].StartLoc.Y);
            }

            // The new actor is selected before the picker opens, so the PickedCharacter callback
            // writes into it.
            if (BaseGame.WasKeyPressed_Old(Keys.OemPlus))
            {
                allScenarios[activeScenario].sims.Add(new NavTestActorReachDestination());
                currentSim = allScenarios[activeScenario].sims.Count - 1;

                helperEditor = new CharacterPicker(-1, PickedCharacter);
                ((CharacterPicker)helperEditor).includeAllSims = true;
            }

            // Deletion is refused when only one actor remains. After removal the index is clamped:
            // deleting index 2 of 3 leaves 2 actors, so currentSim becomes 1.
            if (BaseGame.WasKeyPressed_Old(Keys.Delete) && allScenarios[activeScenario].sims.Count > 1)
            {
                allScenarios[activeScenario].sims.RemoveAt(currentSim);
                if (currentSim >= allScenarios[activeScenario].sims.Count)
                {
                    currentSim = allScenarios[activeScenario].sims.Count - 1;
                }
            }

            // Either key toggles the actor between the two types, carrying over CreationString and
            // StartLoc only. EndLoc is lost, and a re-created reach actor gets the default (0,0).
            if (BaseGame.WasKeyPressed_Old(Keys.OemComma) || BaseGame.WasKeyPressed_Old(Keys.OemPeriod))
            {
                if (allScenarios[activeScenario].sims[currentSim] is NavTestActorReachDestination)
                {
                    allScenarios[activeScenario].sims[currentSim] = new NavTestActorFollow() { CreationString = allScenarios[activeScenario].sims[currentSim].CreationString, StartLoc = allScenarios[activeScenario].sims[currentSim].StartLoc };
                }
                else if (allScenarios[activeScenario].sims[currentSim] is NavTestActorFollow)
                {
                    allScenarios[activeScenario].sims[currentSim] = new NavTestActorReachDestination() { CreationString = allScenarios[activeScenario].sims[currentSim].CreationString, StartLoc = allScenarios[activeScenario].sims[currentSim].StartLoc }; ;
                }
            }

            if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown(false))
            {
                SaveScenarios();
            }

            // This check is reached only in edit mode, because the F2 check in Update excludes
            // that mode; it reopens name entry seeded with the current name.
            if (BaseGame.WasKeyPressed_Old(Keys.F2))
            {
                enterName.EnterMode(allScenarios[activeScenario].Name);
                currentMode = NavTestMode.EditName;
            }

            // F3 swaps the character of the selected actor through the same picker callback.
            if (BaseGame.WasKeyPressed_Old(Keys.F3))
            {
                helperEditor = new CharacterPicker(-1, PickedCharacter);
                ((CharacterPicker)helperEditor).includeAllSims = true;
            }

            // Reloading discards unsaved edits and resets both indexes; the mode stays on editing.
            if (BaseGame.WasKeyPressed_Old(Keys.F5))
            {
                LoadScenarios();
            }

            // Leaving for selection keeps edits in memory, but they are not written to disk.
            if (BaseGame.WasKeyPressed_Old(Keys.C))
            {
                currentMode = NavTestMode.PickingScenario;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.Enter))
            {
                SetupActiveScenario();
                currentMode = NavTestMode.RunningScenario;
            }
        }

        /// <summary>
        /// Callback for the picker; SetCharacter ignores ids that are not in the permanent sim
        /// lookup.
        /// </summary>
        private void PickedCharacter(int permsimID)
        {
            allScenarios[activeScenario].sims[currentSim].SetCharacter(permsimID);
        }

        private void PickingScenarioUpdate()
        {
            // W/S use IsKeyDown, so holding a key repeats the step every 0.2 s. For example, a
            // press at 10.0 s sets heldDelay to 10.2, and the next step waits until game time
            // passes 10.2.
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
            {
                if (BaseGame.IsKeyDown_Old(Keys.S))
                {
                    activeScenario++;
                    if (activeScenario >= allScenarios.Count)
                    {
                        activeScenario = 0;
                    }
                    // The preview camera jumps to the first actor's start position.
                    BaseGame.camera.SetNewMidPoint(allScenarios[activeScenario].sims[0].StartLoc.X, allScenarios[activeScenario].sims[0].StartLoc.Y);
                    heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + 0.2;
                }

                if (BaseGame.IsKeyDown_Old(Keys.W))
                {
                    activeScenario--;
                    if (activeScenario < 0)
                    {
                        activeScenario = allScenarios.Count - 1;
                    }
                    BaseGame.camera.SetNewMidPoint(allScenarios[activeScenario].sims[0].StartLoc.X, allScenarios[activeScenario].sims[0].StartLoc.Y);
                    heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + 0.2;
                }
            }

            if (BaseGame.WasKeyPressed_Old(Keys.Enter))
            {
                SetupActiveScenario();
                currentMode = NavTestMode.RunningScenario;
            }
        }

        /// <summary>
        /// Two passes are used so that every sim exists before any actor's setup runs; each actor
        /// then receives the full currentSims list, including sims created after its own.
        /// </summary>
        private void SetupActiveScenario()
        {
            ClearCurrentSims();

            for (int i = 0; i < allScenarios[activeScenario].sims.Count; i++)
            {
                currentSims.Add(SimManager.CreateSim(allScenarios[activeScenario].sims[i].CreationString));
                // Each sim is registered as temporary and placed on the map currently being
                // played.
                SimManager.AddTemporarySim(currentSims[i]);
                SimManager.SetSimToLevel(currentSims[i], GameStatePlayGame.GetCurrentMapID());
            }

            for (int i = 0; i < allScenarios[activeScenario].sims.Count; i++)
            {
                allScenarios[activeScenario].sims[i].SetupSimForScenario(currentSims[i], currentSims);
            }

            // The camera centres on the first sim.
            BaseGame.camera.SetNewMidPoint(currentSims[0].moveComp.Location.X, currentSims[0].moveComp.Location.Y);
        }

        private void ClearCurrentSims()
        {
            for (int i = 0; i < currentSims.Count; i++)
            {
                // Removing the sims from TemporarySims detaches them; possession and the selected
                // index are reset with them.
                SimManager.TemporarySims.Remove(currentSims[i]);
            }
            possessedSim = null;
            currentSim = 0;
            currentSims.Clear();
        }

        private void RunningScenarioUpdate()
        {
            // Each sim updates its own logic, and the spatial world is then told about its new
            // position.
            for (int i = 0; i < currentSims.Count; i++)
            {
                currentSims[i].Update();
                SpatialWorld.UpdateSim(currentSims[i]);
            }

            // The possessed sim has its AI disabled and its destination cleared every frame, so
            // only player movement drives it, and the camera follows its centre.
            if (possessedSim != null)
            {
                possessedSim.DisableAI = true;
                possessedSim.moveComp.Update();
                possessedSim.moveComp.PlayerMoveUpdate();
                possessedSim.ClearDestination();
                BaseGame.camera.SetNewMidPoint((int)possessedSim.moveComp.Centre.X, (int)possessedSim.moveComp.Centre.Y);
            }

            if (BaseGame.WasKeyPressed_Old(Keys.T))
            {
                // Nothing in run mode changes currentSim after setup resets it to 0, so T, and the
                // clicks below, act on the first sim.
                possessedSim = currentSims[currentSim];
            }

            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                currentSims[currentSim].GoToLocation(BaseGame.MouseRelativePosition.Location);
            }

            // Middle click teleports the sim and clears its route, so the route is planned again
            // from the new spot.
            if (BaseGame.mouseInput.mouseMiddleClicked)
            {
                currentSims[currentSim].SetCurrentLocation(BaseGame.MouseRelativePosition.Location);
                currentSims[currentSim].moveComp.ClearRoute();
            }

            if (BaseGame.WasKeyPressed_Old(Keys.C))
            {
                currentMode = NavTestMode.PickingScenario;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.R))
            {
                // Restart rebuilds the sims from the in-memory scenario, including any possessed
                // one.
                SetupActiveScenario();
            }
        }

        public void Draw(BaseGame game)
        {
            // While the picker is open, only its overlay is drawn.
            if (helperEditor != null)
            {
                helperEditor.DrawOverlay(game);
                return;
            }

            // Help lines are stacked 30 pixels apart, starting 10 pixels from the top.
            int yPos = 10;

            switch (currentMode)
            {
                case NavTestMode.RunningScenario:

                    game.DrawStyledString("Active Scenario " + allScenarios[activeScenario].Name, new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("Press C to choose a scenario", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("Press T to possess sim", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("Press R to restart the scenario", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("Press F2 to edit the scenario", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("Left click to set a new destination for the sim", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("Middle click to set the sim position and recalculate route", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);

                    for (int i = 0; i < currentSims.Count; i++)
                    {
                        // Green and red 8-pixel squares are centred on each sim's position and its
                        // destination; the line between them turns red when movement reports the
                        // sim as stuck.
                        game.DrawColoredRectangleScreenRelative(new Rectangle(currentSims[i].moveComp.Location.Center - new Point(4), new Point(8)), Color.Green);
                        game.DrawColoredRectangleScreenRelative(new Rectangle(currentSims[i].Destination - new Point(4), new Point(8)), Color.Red);

                        game.DrawLine(currentSims[i].moveComp.IsStuck() ? Color.Red : Color.White, game.ConvertToScreenSpace(currentSims[i].moveComp.Location.Center.ToVector2()), game.ConvertToScreenSpace(currentSims[i].Destination.ToVector2()), 2);
                        // The actor type is read from sims[i], which depends on currentSims
                        // staying parallel to it.
                        if (allScenarios[activeScenario].sims[i] is NavTestActorFollow)
                        {
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25084), game.ConvertToScreenSpace(currentSims[i].moveComp.Location.Center.ToVector2()), Color.White);
                        }
                    }
                    break;
                case NavTestMode.PickingScenario:
                    game.DrawStyledString("Current Scenario " + allScenarios[activeScenario].Name, new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("Press Enter to start the scenario", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("W/S to pick scenario", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    break;
                case NavTestMode.EditingScenario:
                    game.DrawStyledString("Editing Scenario " + allScenarios[activeScenario].Name, new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    // The index is shown 1-based, so the first actor reads "1 of N".
                    game.DrawStyledString(string.Format("Current sim {0} of {1} use [ and ] to change", currentSim + 1, allScenarios[activeScenario].sims.Count), new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString(allScenarios[activeScenario].sims[currentSim].GetDescription() + " use < and > to change", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("N to add a new scenario", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;

                    if (allScenarios[activeScenario].sims.Count > 1)
                    {
                        game.DrawStyledString("Delete to remove current sim", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                        yPos += 30;
                    }

                    game.DrawStyledString("+/= to add a new sim", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("F2 to name the scenario", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("F3 to pick the sim", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("F5 to reload the scenario", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("Ctrl+S to save all the scenarios", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;

                    game.DrawStyledString("Press C to choose a scenario", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("B to set start position", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("E to set end position if appropriate", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);
                    yPos += 30;
                    game.DrawStyledString("Press Enter to start the scenario", new Vector2(10, yPos), TextStyleEnum.BodyWhiteStyle, TextAlignment.Left);

                    // Every actor is drawn as a ghost with its edit handles, and the selected one
                    // is highlighted.
                    for (int i = 0; i < allScenarios[activeScenario].sims.Count; i++)
                    {
                        allScenarios[activeScenario].sims[i].DrawGhostlySim(game, currentSim == i);
                        allScenarios[activeScenario].sims[i].DrawEditInfo(game, currentSim == i);
                    }

                    break;
                case NavTestMode.EditName:
                    enterName.Draw(game);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Public fields and a parameterless constructor let XmlSerializer round-trip each scenario.
    /// </summary>
    public class NavScenario
    {
        public string Name;
        public List<NavTestActorBase> sims = new List<NavTestActorBase>();

        public NavScenario()
        {
        }

        public void TestData()
        {
            // One sample reach-destination actor is appended; Point(100) sets X and Y to 100, so
            // the actor runs from (100,100) to (200,200).
            sims.Add(new NavTestActorReachDestination() { CreationString = "N Name:Father|4978,2227|None|0|0|6|55|M|0|5", StartLoc = new Point(100), EndLoc = new Point(200) });
        }
    }

    /// <summary>
    /// These attributes let the serializer write and read the derived actor types through the
    /// abstract base; a new actor type must be added here to survive saving.
    /// </summary>
    [XmlInclude(typeof(NavTestActorReachDestination))]
    [XmlInclude(typeof(NavTestActorFollow))]
    public abstract class NavTestActorBase
    {
        public string CreationString;
        public Point StartLoc;

        /// <summary>
        /// Being protected, these drag-state fields are not serialized by XmlSerializer, so drag
        /// state is never saved.
        /// </summary>
        protected NavTestActorEdit edit;
        protected Point mouseStart;

        public NavTestActorBase()
        {
        }

        internal abstract void DrawEditInfo(BaseGame game, bool selected);

        public void DrawGhostlySim(BaseGame game, bool selected)
        {
            // A sim is built from CreationString to borrow its animation and size, then drawn at
            // StartLoc, more opaque (0.9) when selected than otherwise (0.6).
            ScriptSimBase sim = SimManager.CreateSim(CreationString);
            sim.AnimComp.EditorDraw(game, game.ConvertToScreenSpace(new Rectangle(StartLoc, sim.moveComp.Location.Size)), Color.White * (selected ? 0.9f : 0.6f), 0);
        }

        internal void SetCharacter(int permsimID)
        {
            if (SimManager.PermanentSimLookup.ContainsKey(permsimID))
            {
                // The actor stores the permanent sim's string form, which is later fed back to
                // SimManager.CreateSim.
                CreationString = SimManager.PermanentSimLookup[permsimID].ToString();
            }
        }

        internal abstract void EditUpdate();

        protected void CommonEditUpdate()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.B))
            {
                StartLoc = BaseGame.MouseRelativePosition.Location;
            }
        }

        internal virtual void SetupSimForScenario(ScriptSimBase sim, List<ScriptSimBase> sims)
        {
            // StartLoc marks where the collision box should sit, so the box's offset from the sim
            // location is subtracted first. For example, with the location at (0,0) and the
            // collision box at (10,20), StartLoc (100,100) passes (90,80).
            sim.SetAndUseStartLocation(StartLoc - (sim.moveComp.ActualCollision.Location - sim.moveComp.Location.Location));
        }

        internal abstract string GetDescription();
    }

    public class NavTestActorReachDestination : NavTestActorBase
    {
        /// <summary>
        /// Handles are 16-pixel squares centred on their point; EndLoc (200,200) gives the
        /// rectangle (192,192,16,16).
        /// </summary>
        static int HandleSize = 16;
        public Point EndLoc;

        public NavTestActorReachDestination()
        {
        }

        internal override void DrawEditInfo(BaseGame game, bool selected)
        {
            // A handle turns white only when its actor is selected and the mouse is over it.
            game.DrawColoredRectangleScreenRelative(GetStartRect(), (selected && GetStartRect().Intersects(BaseGame.MouseRelativePosition)) ? Color.White : Color.Green);
            game.DrawColoredRectangleScreenRelative(GetEndRect(), (selected && GetEndRect().Intersects(BaseGame.MouseRelativePosition)) ? Color.White : Color.Red);

            game.DrawLine(Color.White, game.ConvertToScreenSpace(StartLoc.ToVector2()), game.ConvertToScreenSpace(EndLoc.ToVector2()), 2);
        }

        private Rectangle GetEndRect()
        {
            return new Rectangle(EndLoc - new Point(HandleSize / 2), new Point(HandleSize));
        }

        private Rectangle GetStartRect()
        {
            return new Rectangle(StartLoc - new Point(HandleSize / 2), new Point(HandleSize));
        }

        internal override void EditUpdate()
        {
            // On press, the start handle is tested first, so where the two handles overlap the
            // start handle is the one dragged.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                if (GetStartRect().Intersects(BaseGame.MouseRelativePosition))
                {
                    edit = NavTestActorEdit.StartLoc;
                    mouseStart = BaseGame.MouseRelativePosition.Location;
                }
                else if (GetEndRect().Intersects(BaseGame.MouseRelativePosition))
                {
                    edit = NavTestActorEdit.EndLoc;
                    mouseStart = BaseGame.MouseRelativePosition.Location;
                }
            }
            else if (BaseGame.mouseInput.mouseLeftPressed)
            {
                switch (edit)
                {
                    case NavTestActorEdit.StartLoc:
                        // The point moves by the mouse delta since the last frame, and mouseStart
                        // is then rebased. For example, from (50,50) to (53,48) adds (3,-2).
                        StartLoc += BaseGame.MouseRelativePosition.Location - mouseStart;
                        mouseStart = BaseGame.MouseRelativePosition.Location;
                        break;
                    case NavTestActorEdit.EndLoc:
                        EndLoc += BaseGame.MouseRelativePosition.Location - mouseStart;
                        mouseStart = BaseGame.MouseRelativePosition.Location;
                        break;
                }
            }
            else
            {
                // Releasing the button ends any drag, so the next press must hit a handle again.
                edit = NavTestActorEdit.None;
            }

            // B and E keys work alongside dragging as direct placement at the mouse position.
            CommonEditUpdate();
            if (BaseGame.WasKeyPressed_Old(Keys.E))
            {
                EndLoc = BaseGame.MouseRelativePosition.Location;
            }
        }

        internal override void SetupSimForScenario(ScriptSimBase sim, List<ScriptSimBase> sims)
        {
            base.SetupSimForScenario(sim, sims);
            // After the base class places the sim, it is sent towards EndLoc.
            sim.GoToLocation(EndLoc.X, EndLoc.Y);
        }
        internal override string GetDescription()
        {
            return "Move To Destination";
        }
    }
}
