/*
 * Shows the permanent sims from SimManager as rows of editable fields and sends edits of the
 * chosen sim to one picker or editor at a time. DrawOverlay both paints the rows and records which
 * row and field the mouse is over, in selectedSimForEdit and mouseOverMode. A click in the next
 * Update acts on what that draw recorded. Some targets act at once: gender, go to level, and the
 * add-sim buttons. Other targets switch mode, and from then on Update and DrawOverlay drive only
 * that picker until its Finished flag sets the mode back to VIEW. Sim indices always refer to
 * FilteredSimList, a filtered and optionally sorted copy that Setup rebuilds, not to
 * SimManager.PermanentSims.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    /// <summary>
    /// Runs as an editor mode that hides the main view, and it ends by setting Finished from Escape
    /// or the close button while in VIEW.
    /// </summary>
    class SimManagerEditorMode : EditorMode
    {
        /// <summary>
        /// The current screen: VIEW shows the list, and any other value used here gives Update and
        /// DrawOverlay over to a single picker.
        /// </summary>
        SimEditMode mode = SimEditMode.VIEW;

        /// <summary>
        /// Serves both as the hover target in mouseOverMode and as the screen in mode. Only
        /// ENTER_NAME, EDIT_LOCATION, EDIT_TYPE, EDIT_ANIM, EDIT_AGE, EDIT_INFO, EDIT_ROUTINE and
        /// BROWSE_ROUTINES ever become the mode from a click. EDIT_GENDER, OPEN_LEVEL and the ADD
        /// values act in one click. NONE means nothing is hovered.
        /// </summary>
        enum SimEditMode
        {
            VIEW,
            ENTER_NAME,
            EDIT_LOCATION,
            EDIT_TYPE,
            EDIT_ANIM,
            EDIT_AGE,
            EDIT_INFO,
            EDIT_ROUTINE,
            BROWSE_ROUTINES,
            EDIT_GENDER,
            OPEN_LEVEL,
            ADD_ANIMAL,
            ADD_CREATURE,
            ADD_NPC,
            NONE
        }

        /// <summary>
        /// The F key steps through these in declaration order and wraps from NAME back to AGE.
        /// </summary>
        enum SimSortType
        {
            AGE,
            HAVEN,
            HOME,
            NAME
        }

        /// <summary>
        /// Holds the target under the mouse during the latest DrawOverlay, which resets it to NONE
        /// first, so a click over empty space does nothing.
        /// </summary>
        SimEditMode mouseOverMode = SimEditMode.NONE;

        SimSortType sort = SimSortType.NAME;

        GameStateEnterName enterName = new GameStateEnterName(null);

        /// <summary>
        /// Each picker is created once and reused; Reset or SetRoutine loads the selected sim into
        /// it just before its mode is entered.
        /// </summary>
        AILocationPicker locPicker = new AILocationPicker();
        AITypePicker typePicker = new AITypePicker();
        CharAnimPicker charAnimPicker = new CharAnimPicker();
        AIInfoPicker infoPicker = new AIInfoPicker();
        SimRoutineEditor routineEditor = new SimRoutineEditor();
        SimRoutineBrowser routineBrowser = new SimRoutineBrowser();

        /// <summary>
        /// Index into FilteredSimList, not PermanentSims. It starts at -1 until a row is hovered or
        /// a sim is added. DrawOverlay changes it only while mode is VIEW, so it stays fixed for as
        /// long as a picker is open.
        /// </summary>
        int selectedSimForEdit = -1;

        /// <summary>
        /// Top of the list area in pixels; the title and the Add buttons are drawn above it.
        /// </summary>
        int startYpos = 50;
        /// <summary>
        /// Row height in pixels. It is also the side of the square animation thumbnail, and so the
        /// x where the name column starts.
        /// </summary>
        int lineHeightpersim = 64;

        GUIControlScrollBar scrollBar;

        List<ScriptSimBase> FilteredSimList = new List<ScriptSimBase>();

        /// <summary>
        /// Valid only while selectedSimForEdit is a live index into FilteredSimList; at -1 the list
        /// indexer throws.
        /// </summary>
        ScriptSimBase selectedSim { get { return FilteredSimList[selectedSimForEdit]; } }

        /// <summary>
        /// When true, Setup keeps only ScriptSim_NPC entries; H toggles it and SetEditNewSimName
        /// clears it.
        /// </summary>
        bool onlyNPCs = false;

        public SimManagerEditorMode()
        {
            this.AllowFurtherOverlayDrawing = false;
            this.IsMainViewVisible = false;

            // The bar is 20 pixels wide, placed just past the rows' hit boxes, which stop 40
            // pixels short of the right edge, and runs from startYpos to the bottom of the window.
            this.scrollBar = new GUIControlScrollBar(new Rectangle(BaseGame.GameWindowWidth - 40, this.startYpos, 20, BaseGame.GameWindowHeight - this.startYpos), 1000, 20);
            // Fills the list once here; after that it only changes when Setup runs again, so sims
            // added by other code are not shown until then.
            this.Setup(true);
        }

        /// <summary>
        /// Rebuilds FilteredSimList from SimManager.PermanentSims. Passing order false keeps
        /// PermanentSims order, which SetEditNewSimName needs in order to select the last sim.
        /// </summary>
        public void Setup(bool order)
        {
            FilteredSimList.Clear();

            foreach (ScriptSimBase sim in SimManager.PermanentSims)
            {
                if (!onlyNPCs || sim is ScriptSim_NPC)
                {
                    FilteredSimList.Add(sim);
                }
            }

            // List.Sort is not stable, so sims with equal keys, such as two sims both aged 30, may
            // swap places between rebuilds.
            if (order)
            {
                switch (sort)
                {
                    case SimSortType.AGE:
                        FilteredSimList.Sort((setA, setB) => { return setA.Age.CompareTo(setB.Age); });
                        break;
                    case SimSortType.HAVEN:
                        // HAVEN compares the region that the current overview maps each sim's
                        // level to, not the level id itself.
                        FilteredSimList.Sort((setA, setB) => { return GameStateGameModeEditor.currentOverview.GetRegionForLevel(setA.AssociatedLevel).CompareTo(GameStateGameModeEditor.currentOverview.GetRegionForLevel(setB.AssociatedLevel)); });
                        break;
                    case SimSortType.HOME:
                        FilteredSimList.Sort((setA, setB) => { return setA.AssociatedHome.CompareTo(setB.AssociatedHome); });
                        break;
                    case SimSortType.NAME:
                        FilteredSimList.Sort((setA, setB) => { return setA.Name.CompareTo(setB.Name); });
                        break;
                }
            }
        }

        public override void Update()
        {
            // This is recomputed every frame, so text input switches off as soon as the mode
            // leaves ENTER_NAME.
            BaseGame.IsInputtingText = mode == SimEditMode.ENTER_NAME;

            switch (mode)
            {
                case SimEditMode.VIEW:
                    // Content height is Count × 64, so 12 sims give 768 pixels, which is measured
                    // against the visible height below startYpos.
                    this.scrollBar.Update(FilteredSimList.Count * this.lineHeightpersim, BaseGame.GameWindowHeight - this.startYpos);


                    // Escape in VIEW leaves the whole mode, whereas in EDIT_AGE it only returns to
                    // VIEW.
                    if (BaseGame.WasKeyPressed_Old(Keys.Escape, false))
                    {
                        this.Finished = true;
                    }

                    if (BaseGame.WasKeyPressed_Old(Keys.S, false) && BaseGame.IsCtrlDown(false))
                    {
                        SimManager.SaveSims();
                        BaseGame.AddBanner("Saving sims");
                    }

                    // A, C and N do the same as the Add animal, Add creature and Add NPC buttons,
                    // and each new sim goes straight into name entry.
                    if (BaseGame.WasKeyPressed_Old(Keys.A, false))
                    {
                        SimManager.AddPermanentSimInEditor(new ScriptSim_Animal(CharacterManager.GetCharacter("Cat_Orange"), new SimRoutine()));
                        SetEditNewSimName();
                    }

                    if (BaseGame.WasKeyPressed_Old(Keys.C, false))
                    {
                        SimManager.AddPermanentSimInEditor(new ScriptSim_Creature(CharacterManager.GetCharacter("Placeholder"), new SimRoutine()));
                        SetEditNewSimName();
                    }

                    if (BaseGame.WasKeyPressed_Old(Keys.N, false))
                    {
                        SimManager.AddPermanentSimInEditor(new ScriptSim_NPC(CharacterManager.GetCharacter("Placeholder"), new SimRoutine()));
                        SetEditNewSimName();
                    }

                    if (BaseGame.WasKeyPressed_Old(Keys.H, false))
                    {
                        // The filter flips and the list is rebuilt with the current sort kept.
                        this.onlyNPCs = !this.onlyNPCs;
                        Setup(true);
                    }

                    if (BaseGame.WasKeyPressed_Old(Keys.F, false))
                    {
                        switch (sort)
                        {
                            case SimSortType.AGE:
                                sort = SimSortType.HAVEN;
                                break;
                            case SimSortType.HAVEN:
                                sort = SimSortType.HOME;
                                break;
                            case SimSortType.HOME:
                                sort = SimSortType.NAME;
                                break;
                            case SimSortType.NAME:
                                sort = SimSortType.AGE;
                                break;
                        }
                        // The list is re-sorted at once so it shows the new order.
                        Setup(true);
                    }

                    // For NPC-type sims younger than ScriptSim_NPC.ElderChange that have no aging
                    // character and are not in SpecialSecretCharacter, F7 prints which aging
                    // stages they lack.
                    if (BaseGame.WasKeyPressed_Old(Keys.F7, false))
                    {
                        for (int i = 0; i < FilteredSimList.Count; i++)
                        {
                            if (CharacterManager.GetAgingCharacter(FilteredSimList[i].AnimComp.GetFirstCharacterInfo()) == null &&
                                !UI_NPCOverview.SpecialSecretCharacter.Contains(FilteredSimList[i].UniqueID) &&
                                FilteredSimList[i].Age < ScriptSim_NPC.ElderChange &&
                                FilteredSimList[i].GetTypeName() == "NPC")
                            {
                                // These are separate ifs, not else-ifs, so a sim below both
                                // KidChange and AdultChange prints all three lines, and every
                                // matching sim prints the Adult line.
                                if (FilteredSimList[i].Age < ScriptSim_NPC.KidChange)
                                {
                                    Command.Print("Baby not aging " + FilteredSimList[i].Name);
                                }

                                if (FilteredSimList[i].Age < ScriptSim_NPC.AdultChange)
                                {
                                    Command.Print("Kid not aging " + FilteredSimList[i].Name);
                                }

                                Command.Print("Adult not aging " + FilteredSimList[i].Name);
                            }
                        }
                    }

                    // Row targets also moved selectedSimForEdit to their row during that draw, so
                    // the sim acted on is the one under the mouse.
                    if (GameStatePlayGame.IsPrimaryMouseButtonJustPressed() && mouseOverMode != SimEditMode.NONE)
                    {
                        switch (mouseOverMode)
                        {
                            case SimEditMode.VIEW:
                                break;
                            case SimEditMode.ENTER_NAME:
                                this.mode = mouseOverMode;
                                // Name entry starts from the sim's current name, and the new name
                                // is written back only once it reports ReadyToGo.
                                this.enterName.Reset(FilteredSimList[this.selectedSimForEdit].Name);
                                break;
                            case SimEditMode.EDIT_LOCATION:
                                this.mode = mouseOverMode;
                                this.locPicker.Reset(FilteredSimList[this.selectedSimForEdit]);
                                break;
                            case SimEditMode.EDIT_TYPE:
                                this.mode = mouseOverMode;
                                this.typePicker.Reset(FilteredSimList[this.selectedSimForEdit]);
                                break;
                            case SimEditMode.EDIT_ANIM:
                                this.mode = mouseOverMode;
                                this.charAnimPicker.Reset(FilteredSimList[this.selectedSimForEdit]);
                                break;
                            // EDIT_AGE has no picker; Update changes Age directly on the sim until
                            // Escape or Enter is pressed.
                            case SimEditMode.EDIT_AGE:
                                this.mode = mouseOverMode;
                                break;
                            case SimEditMode.EDIT_INFO:
                                this.mode = mouseOverMode;
                                this.infoPicker.Reset(FilteredSimList[this.selectedSimForEdit]);
                                break;
                            case SimEditMode.EDIT_ROUTINE:
                                this.mode = mouseOverMode;
                                this.routineEditor.SetRoutine(FilteredSimList[this.selectedSimForEdit].routine, FilteredSimList[this.selectedSimForEdit].UniqueID, FilteredSimList[this.selectedSimForEdit].Name);
                                break;
                            case SimEditMode.EDIT_GENDER:
                                // Gender is flipped in place with no mode change, and any value
                                // other than Male becomes Male.
                                this.FilteredSimList[this.selectedSimForEdit].SimGender = this.FilteredSimList[this.selectedSimForEdit].SimGender == Gender.Male ? Gender.Female : Gender.Male;
                                break;
                            case SimEditMode.BROWSE_ROUTINES:
                                this.mode = mouseOverMode;
                                this.routineBrowser.Init();
                                break;
                            case SimEditMode.OPEN_LEVEL:
                                // Opens the sim's level by name at the sim's location; a level id
                                // missing from MapLookup is passed as "NOT SET".
                                GameStateGameModeEditor.currentOverview.OpenLevel(GetMapName(this.FilteredSimList[this.selectedSimForEdit].AssociatedLevel), this.FilteredSimList[this.selectedSimForEdit].moveComp.Location.Location);
                                break;
                            // These are the same three adds as the A, C and N keys.
                            case SimEditMode.ADD_ANIMAL:
                                SimManager.AddPermanentSimInEditor(new ScriptSim_Animal(CharacterManager.GetCharacter("Cat_Orange"), new SimRoutine()));
                                SetEditNewSimName();
                                break;
                            case SimEditMode.ADD_CREATURE:
                                SimManager.AddPermanentSimInEditor(new ScriptSim_Creature(CharacterManager.GetCharacter("Placeholder"), new SimRoutine()));
                                SetEditNewSimName();
                                break;
                            case SimEditMode.ADD_NPC:
                                SimManager.AddPermanentSimInEditor(new ScriptSim_NPC(CharacterManager.GetCharacter("Placeholder"), new SimRoutine()));
                                SetEditNewSimName();
                                break;
                        }
                    }

                    break;
                case SimEditMode.ENTER_NAME:
                    this.enterName.Update();

                    if (this.enterName.ReadyToGo)
                    {
                        // selectedSimForEdit has not changed since the click, because DrawOverlay
                        // leaves it alone outside VIEW.
                        this.selectedSim.Name = this.enterName.currentName;

                        this.mode = SimEditMode.VIEW;
                    }
                    break;
                case SimEditMode.EDIT_LOCATION:
                    this.locPicker.Update();

                    if (this.locPicker.Finished)
                    {
                        this.mode = SimEditMode.VIEW;
                    }
                    break;
                case SimEditMode.EDIT_TYPE:
                    this.typePicker.Update();

                    if (this.typePicker.Finished)
                    {
                        this.mode = SimEditMode.VIEW;
                    }
                    break;
                case SimEditMode.EDIT_ANIM:
                    this.charAnimPicker.Update();

                    if (this.charAnimPicker.Finished)
                    {
                        this.mode = SimEditMode.VIEW;
                    }
                    break;
                case SimEditMode.EDIT_AGE:
                    // The wheel difference is read twice, which gives at most one year per frame
                    // in either direction, however far the wheel turned.
                    if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        ChangeAge(1);
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        ChangeAge(-1);
                    }

                    if (BaseGame.WasKeyPressed_Old(Keys.Down, false))
                    {
                        // Holding Shift makes an arrow step ten years instead of one.
                        ChangeAge(BaseGame.IsShiftDown(false) ? (-10) : (-1));
                    }

                    if (BaseGame.WasKeyPressed_Old(Keys.Up, false))
                    {
                        ChangeAge(BaseGame.IsShiftDown(false) ? 10 : 1);
                    }

                    if (BaseGame.WasKeyPressed_Old(Keys.Escape, false) || BaseGame.WasKeyPressed_Old(Keys.Enter, false))
                    {
                        this.mode = SimEditMode.VIEW;
                    }
                    break;
                case SimEditMode.EDIT_INFO:
                    this.infoPicker.Update();

                    if (this.infoPicker.Finished)
                    {
                        this.mode = SimEditMode.VIEW;
                    }
                    break;
                case SimEditMode.EDIT_ROUTINE:
                    this.routineEditor.Update();

                    if (this.routineEditor.Finished)
                    {
                        this.mode = SimEditMode.VIEW;
                    }
                    break;
                case SimEditMode.BROWSE_ROUTINES:
                    this.routineBrowser.Update();

                    if (this.routineBrowser.Finished)
                    {
                        this.mode = SimEditMode.VIEW;
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the step and then clamps to 1..100. For example, age 95 with Shift+Up gives 105,
        /// which clamps to 100, and age 4 with Shift+Down gives -6, which clamps to 1.
        /// </summary>
        void ChangeAge(int changeamount)
        {
            this.selectedSim.Age += changeamount;

            if (this.selectedSim.Age > 100)
            {
                this.selectedSim.Age = 100;
            }

            if (this.selectedSim.Age < 1)
            {
                this.selectedSim.Age = 1;
            }
        }

        /// <summary>
        /// Draws the rows and records hover state, then draws the active picker over them. Within a
        /// row the column boxes are tested from left to right, so if boxes overlap the last match
        /// wins.
        /// </summary>
        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.CornflowerBlue);

            game.DrawString("Sim Manager", new Vector2(10, 10), Color.White);
            game.DrawString("Sorting by " + sort, new Vector2(1200, 10), Color.White);

            int ypos = this.startYpos;

            // Only when the rows overflow the visible height does the scroll offset move them;
            // otherwise they start at startYpos.
            if (IsScrollBarNeeded())
            {
                ypos += this.scrollBar.OffsetPixels;
                this.scrollBar.UpdateLocation(BaseGame.GameWindowWidth - 20, this.startYpos);
            }

            // Cleared before any test, so a target left over from the previous frame can't be
            // clicked.
            this.mouseOverMode = SimEditMode.NONE;

            for (int i = 0; i < FilteredSimList.Count; i++)
            {
                // Stops at the first row that would cross the bottom of the window, so a partly
                // visible row is not drawn.
                if (ypos + lineHeightpersim > BaseGame.GameWindowHeight)
                {
                    break;
                }

                // Rows scrolled above startYpos are skipped but still advance ypos, so the rows
                // after them keep their positions.
                if (ypos < this.startYpos)
                {
                    ypos += lineHeightpersim;
                    continue;
                }

                Rectangle colorRect = new Rectangle(0, ypos, BaseGame.GameWindowWidth - 40, lineHeightpersim);

                // Selecting by hover only in VIEW keeps the index fixed while a picker is editing
                // that sim.
                if (colorRect.Intersects(BaseGame.mouseInput.MousePosition) && this.mode == SimEditMode.VIEW)
                {
                    this.selectedSimForEdit = i;
                    game.DrawRectOutline(Color.Gold, colorRect, 2f);
                }

                Rectangle animDisplay = new Rectangle(0, ypos, lineHeightpersim, lineHeightpersim);

                FilteredSimList[i].AnimComp.EditorDraw(game, animDisplay, FilteredSimList[i].UniqueID, false);

                // colorRect is reused as each column's hit box; only X and Width change, while Y
                // and Height stay those of the row.
                colorRect.Width = animDisplay.Width;

                if (colorRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    mouseOverMode = SimEditMode.EDIT_ANIM;
                }

                // Columns from the left: thumbnail 0-64, name 64-264, type 264-424, and the
                // location box 424-884 with the home text at 664 inside it. These are followed by
                // gender at 884, age at 964, Info at 1044, Routine at 1124, GO TO at 1224 and the
                // aging note at 1429.
                int xpos = lineHeightpersim;

                int middle = ypos + lineHeightpersim / 2 - 10;

                colorRect.X = xpos;
                colorRect.Y = ypos;
                colorRect.Width = 200;

                if (colorRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    mouseOverMode = SimEditMode.ENTER_NAME;
                }

                game.DrawString(FilteredSimList[i].Name + "[" + FilteredSimList[i].UniqueID + "]", new Vector2(xpos, middle), Color.White);

                xpos += 200;
                colorRect.X = xpos;
                colorRect.Width = 160;
                game.DrawColoredRectangle(colorRect, Color.Gray * 0.5f);

                // The type box is drawn for every sim, but NPCs can't open the type picker.
                if (colorRect.Intersects(BaseGame.mouseInput.MousePosition) && !(FilteredSimList[i] is ScriptSim_NPC))
                {
                    mouseOverMode = SimEditMode.EDIT_TYPE;
                }

                game.DrawString(FilteredSimList[i].GetTypeName(), new Vector2(xpos + 5, middle), Color.White);

                xpos += 160;
                colorRect.X = xpos;
                colorRect.Width = 460;
                game.DrawColoredRectangle(colorRect, Color.Gray * 0.5f);

                if (colorRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    mouseOverMode = SimEditMode.EDIT_LOCATION;
                }

                game.DrawString(this.GetMapName(FilteredSimList[i].AssociatedLevel), new Vector2(xpos + 5, middle), Color.White);

                // The home text lies at 664, inside the 460-wide location box, so hovering it
                // targets the location picker.
                xpos += 240;
                game.DrawString(FilteredSimList[i].GetHome(GameStateGameModeEditor.currentOverview) != null ? FilteredSimList[i].GetHome(GameStateGameModeEditor.currentOverview).ToString() : "", new Vector2(xpos, middle), Color.White);

                xpos += 220;

                // A true result from DrawStringInBox makes this field the hover target.
                if (game.DrawStringInBox(FilteredSimList[i].SimGender.ToString(), new Vector2(xpos, middle), Color.White))
                {
                    mouseOverMode = SimEditMode.EDIT_GENDER;
                }

                xpos += 80;

                if (game.DrawStringInBox(FilteredSimList[i].Age.ToString(), new Vector2(xpos, middle), Color.White))
                {
                    mouseOverMode = SimEditMode.EDIT_AGE;
                }

                xpos += 80;

                // Because of the &&, DrawStringInBox is never called for non-NPCs, so Info,
                // Routine and GO TO are not drawn for them at all.
                if (FilteredSimList[i] is ScriptSim_NPC && game.DrawStringInBox("Info", new Vector2(xpos, middle), Color.White))
                {
                    mouseOverMode = SimEditMode.EDIT_INFO;
                }

                xpos += 80;

                if (FilteredSimList[i] is ScriptSim_NPC && game.DrawStringInBox("Routine", new Vector2(xpos, middle), Color.White))
                {
                    mouseOverMode = SimEditMode.EDIT_ROUTINE;
                }

                xpos += 100;

                if (FilteredSimList[i] is ScriptSim_NPC && game.DrawStringInBox("GO TO", new Vector2(xpos, middle), Color.White))
                {
                    mouseOverMode = SimEditMode.OPEN_LEVEL;
                }

                xpos += 200;
                // The age limit for the red note is the fixed 56, while F7 uses
                // ScriptSim_NPC.ElderChange, so changing one does not change the other.
                if (CharacterManager.GetAgingCharacter(FilteredSimList[i].AnimComp.GetFirstCharacterInfo()) != null)
                {
                    game.DrawString("SOME AGING SETUP", new Vector2(xpos + 5, middle), Color.White);
                }
                else if (FilteredSimList[i].Age < 56 && 
                    FilteredSimList[i].GetTypeName() == "NPC" && 
                    !UI_NPCOverview.SpecialSecretCharacter.Contains(FilteredSimList[i].UniqueID))
                {
                    game.DrawString("NOT AGING YET", new Vector2(xpos + 5, middle), Color.Red);
                }

                ypos += lineHeightpersim;
            }

            //draw picker
            switch (mode)
            {
                // The header buttons don't read selectedSimForEdit, so adding and browsing work
                // whichever row was hovered last.
                case SimEditMode.VIEW:
                    //close box
                    if (CameraPlaybackManager.DrawCloseButton(game, new Point(BaseGame.GameWindowWidth - 50, 20)))
                    {
                        this.Finished = true;
                    }

                    if (game.DrawStringInBox("Add animal", new Vector2(250, 15), Color.White))
                    {
                        mouseOverMode = SimEditMode.ADD_ANIMAL;
                    }

                    if (game.DrawStringInBox("Add creature", new Vector2(400, 15), Color.White))
                    {
                        mouseOverMode = SimEditMode.ADD_CREATURE;
                    }

                    if (game.DrawStringInBox("Add NPC", new Vector2(600, 15), Color.White))
                    {
                        mouseOverMode = SimEditMode.ADD_NPC;
                    }

                    if (game.DrawStringInBox("Browse Routines", new Vector2(800, 15), Color.White))
                    {
                        mouseOverMode = SimEditMode.BROWSE_ROUTINES;
                    }

                    if (IsScrollBarNeeded())
                    {
                        scrollBar.Draw(game);
                    }

                    break;
                case SimEditMode.ENTER_NAME:
                    // Each picker mode covers the list with 90% gray before drawing the picker on
                    // top.
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Gray * 0.9f);
                    this.enterName.Draw(game);
                    break;
                case SimEditMode.EDIT_LOCATION:
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Gray * 0.9f);
                    this.locPicker.Draw(game);
                    break;
                case SimEditMode.EDIT_TYPE:
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Gray * 0.9f);
                    this.typePicker.Draw(game);
                    break;
                case SimEditMode.EDIT_ANIM:
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Gray * 0.9f);
                    this.charAnimPicker.Draw(game);
                    break;
                case SimEditMode.EDIT_AGE:
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Gray * 0.9f);
                    // The age is already stored on the sim, so leaving with Escape keeps the
                    // change just like Enter does.
                    game.DrawStyledString(this.selectedSim.Age.ToString(), BaseGame.GameWindowRect.Center.ToVector2(), TextStyleEnum.FANCY_MEDIUM, TextAlignment.MIDDLE, null);
                    break;
                case SimEditMode.EDIT_INFO:
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Gray * 0.9f);
                    this.infoPicker.Draw(game);
                    break;
                case SimEditMode.EDIT_ROUTINE:
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Gray * 0.9f);
                    this.routineEditor.Draw(game);
                    break;
                case SimEditMode.BROWSE_ROUTINES:
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Gray * 0.9f);
                    this.routineBrowser.Draw(game);
                    break;
            }
        }

        /// <summary>
        /// True once the rows need more than the space below startYpos. With a 720-pixel window
        /// that space is 670 pixels, so 11 rows of 64 (704) need the bar and 10 rows (640) do not.
        /// </summary>
        bool IsScrollBarNeeded()
        {
            return BaseGame.GameWindowHeight - this.startYpos < FilteredSimList.Count * this.lineHeightpersim;
        }

        /// <summary>
        /// Clears the NPC filter so that a new animal or creature is listed, then rebuilds without
        /// sorting. It points selectedSimForEdit at the last entry, so the typed name goes to
        /// whichever sim PermanentSims holds last.
        /// </summary>
        void SetEditNewSimName()
        {
            this.onlyNPCs = false;
            this.Setup(false);
            mode = SimEditMode.ENTER_NAME;
            this.enterName.Reset("");

            this.selectedSimForEdit = FilteredSimList.Count - 1;
        }

        /// <summary>
        /// Resolves a level id to its name through the current overview's MapLookup and falls back
        /// to "NOT SET" for an id it doesn't hold.
        /// </summary>
        string GetMapName(int associatedLevel)
        {
            if (GameStateGameModeEditor.currentOverview.MapLookup.ContainsKey(associatedLevel))
            {
                return GameStateGameModeEditor.currentOverview.MapLookup[associatedLevel].LevelName;
            }

            return "NOT SET";
        }
    }
}
