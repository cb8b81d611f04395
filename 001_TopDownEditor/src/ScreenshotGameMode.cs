/*
 * Runs a scene-staging mode that poses frozen characters for screenshots, edits a cutscene
 * timeline, or plays a cutscene back. Each frame, Update takes one of three paths: playback
 * (special sequences, then the TimelineView), a modal character picker, or editing input for
 * posing, selecting and dragging. The TimelineView calls AdjustSceneToEvents to rebuild the
 * characters, props, text and screen effect for a frame, and calls LoopCurrentFrame to animate
 * that frame in place. DrawOverlay records the hovered character and the hovered hide/show box,
 * and the next Update acts on them. Init must run before anything that touches the timeline or the
 * XML serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Screens;
using TopDownEditor.NewUI;


namespace TopDownEditor
{
    /// <summary>
    /// Holds both the screenshot posing state and the cutscene editing and playback state;
    /// CutsceneMode and PlayingCutscene select which of them Update and DrawOverlay act on.
    /// </summary>
    public class ScreenshotGameMode
    {
        /// <summary>
        /// Static toggles shared by every instance; EditingUpdate flips DRAW_SHADOWS with R and
        /// PLAY_ANIMATIONS with Y, and PLAY_ANIMATIONS gates per-frame animation of posed
        /// characters outside cutscene mode.
        /// </summary>
        public static bool DRAW_SHADOWS = true;
        public static bool PLAY_ANIMATIONS = true;
        /// <summary>
        /// Toggled with T in EditingUpdate and reported in the keybinding list.
        /// </summary>
        public bool LetTilesAnimate = true;
        /// <summary>
        /// Static, so the debug state carries across instances; SetDebugInfo keeps the mouse cursor
        /// visibility in step with it, and InitCutscene turns it off for playback.
        /// </summary>
        public static bool ShowDebugInfo = true;
        public static bool ShowKeybindings = false;
        /// <summary>
        /// Written by AdjustSceneToEvents with the camera row's position before any window-size
        /// offset is added, so it stays in cutscene coordinates.
        /// </summary>
        public static Point LastCutsceneCameraPosition { get; private set; }
        /// <summary>
        /// Maps text tag keys to replacement names; AddTagSubstitute writes to it.
        /// </summary>
        public Dictionary<string, string> TextTagSubstitutes = new Dictionary<string, string>();

        public bool LetUIDraw = false;

        /// <summary>
        /// Reset to false by InitCutscene at the start of every playback.
        /// </summary>
        public bool persistentDialogueBox = false;

        /// <summary>
        /// Cleared when the played cutscene completes.
        /// </summary>
        public DialogueBox dialogueBox;

        /// <summary>
        /// Created by InitCutscene and removed from its manager when playback completes, after
        /// which it is null again.
        /// </summary>
        public UIRoot overlayRoot;
        /// <summary>
        /// The loaded cutscene's LUT value; null until Init has created the timeline view.
        /// </summary>
        public string LUT
        {
            get
            {
                if (timelineView != null)
                {
                    return timelineView.cutsceneData.LUT;
                }
                return null;
            }
        }

        /// <summary>
        /// Animation state picker for the selected character; SetSelectedCharacter replaces its
        /// choices, and Init wires its change event.
        /// </summary>
        GUIControlDropdown animState = new GUIControlDropdown(new Rectangle(10, 200, 300, 30), "Anim", new string[] { "" },0,-1,false);
        /// <summary>
        /// Holds the character that a Ctrl+click spawns; right-clicking it opens the character
        /// picker through PickCharacter.
        /// </summary>
        GUIControlDropdown characterToAdd = new GUIControlDropdown(new Rectangle(550, 10, 200, 30), "NewCharacter", new string[] { "" }, 0, -1, false);
        /// <summary>
        /// Props and extra drawables for the current cutscene frame; AdjustSceneToEvents clears and
        /// refills both lists every time it runs.
        /// </summary>
        private List<PlaceableAnimatedObject> ThingsToDraw = new List<PlaceableAnimatedObject>();
        private List<IDraw> IDrawsToDraw = new List<IDraw>();

        /// <summary>
        /// Inserts or replaces, so a repeated key keeps the most recent name.
        /// </summary>
        internal void AddTagSubstitute(string key, string name)
        {
            if(!TextTagSubstitutes.ContainsKey(key))
            {
                TextTagSubstitutes.Add(key, name);
            }
            else
            {
                TextTagSubstitutes[key] = name;
            }
        }

        /// <summary>
        /// Posed characters; after Init, index 0 is the player, and AdjustSceneToEvents replaces
        /// the contents with the characters of the current cutscene frame.
        /// </summary>
        private List<ScreenshotFrozenCharacter> CharactersToDraw = new List<ScreenshotFrozenCharacter>();
        /// <summary>
        /// Index into CharactersToDraw, with -1 meaning none; every use checks it against Count
        /// because the list can shrink or be replaced under it.
        /// </summary>
        private int selectedCharacter = -1;
        /// <summary>
        /// Set during DrawOverlay to the hovered character and read by the next Update to select on
        /// click; -1 when nothing is hovered.
        /// </summary>
        private int mouseOnCharacter = -1;
        public bool PauseForPickup = false;
        /// <summary>
        /// Set when a played cutscene reaches its end; InitCutscene and SetCutsceneMode clear it.
        /// </summary>
        public bool Finished = false;
        /// <summary>
        /// Stored by OverrideText and cleared by InitCutscene.
        /// </summary>
        public string TextOverrideContext = null;
        /// <summary>
        /// When true, the player also updates during editing; E toggles it outside cutscene mode.
        /// </summary>
        public bool AllowPlayerMove = false;
        /// <summary>
        /// Switches mouse editing from the character rectangle to its shadow rectangle; U toggles
        /// it.
        /// </summary>
        private bool EditShadow=false;
        /// <summary>
        /// Special sequences that take over Update during playback; the marriage sequence is
        /// checked before the other one.
        /// </summary>
        private MarriageSpecialSequence marriageSequence = null;
        private SpecialSequence specialSequence = null;
        private TimelineView timelineView;
        /// <summary>
        /// Tracks the current drag: MOVE keeps a shadow drag from turning into a resize when the
        /// pointer leaves the shadow rectangle, and a click only selects a character while this is
        /// NONE.
        /// </summary>
        private LockMouseMode mouseMode;
        /// <summary>
        /// Maps AnimationState names back to their values so the dropdown's text can be turned into
        /// a state.
        /// </summary>
        private Dictionary<string, int> AnimationStateLookup;
        /// <summary>
        /// Set by DrawOverlay when the hide/show box is hovered and consumed by the next Update.
        /// </summary>
        private bool InHideShowBox;
        /// <summary>
        /// True while a cutscene timeline is being edited rather than a screenshot posed.
        /// </summary>
        private bool CutsceneMode;
        /// <summary>
        /// Text events visible at the current frame, rebuilt by AdjustSceneToEvents and drawn by
        /// DrawOverlay.
        /// </summary>
        private List<TextDynamicKeyEvent> TextToDraw = new List<TextDynamicKeyEvent>();
        /// <summary>
        /// True from InitCutscene onward, when the timeline is being played rather than edited.
        /// </summary>
        private bool PlayingCutscene;
        /// <summary>
        /// While true during playback, Update runs only the special sequence and the timeline is
        /// held.
        /// </summary>
        private bool SpecialSequenceActive;
        /// <summary>
        /// Screen effect active at the current frame, or null.
        /// </summary>
        private ScreenEffect screenEffect = null;
       
        /// <summary>
        /// While non-null, the picker is modal: Update only updates it, and DrawOverlay cuts the
        /// non-cutscene debug HUD short to draw it.
        /// </summary>
        private CharacterAnimPicker characterAnimPicker;
        /// <summary>
        /// Decides where the picker's result goes: true fills the add-character dropdown, false
        /// replaces the selected character.
        /// </summary>
        private bool selectNextCharacter;
        /// <summary>
        /// Shared by all instances and created once by Init; Save and Load depend on it.
        /// </summary>
        static XmlSerializer deserializer;
        /// <summary>
        /// Centre of the character tagged "Player" at the current frame, or Point.Zero if that
        /// frame has none.
        /// </summary>
        public Point playerPosition;

        /// <summary>
        /// Derives the lookup from a live sim: the position of its character in
        /// CharacterManager.Characters, its palette, its active head and its unique ID.
        /// </summary>
        public void SetupCharacterTagLookup(string name, ScriptSimBase sim)
        {
            SetupCharacterTagLookup(name, CharacterManager.Characters.IndexOf(sim.AnimComp.GetFirstCharacterInfo()), sim.AnimComp.PaletteSwap, (int)sim.AnimComp.activeAnim.head, sim.UniqueID);

        }
        /// <summary>
        /// Adds or replaces the tag's entry in the loaded cutscene data, so the timeline view must
        /// exist; omitted head and sim arguments are stored as -1.
        /// </summary>
        public void SetupCharacterTagLookup(string name, int characterID, PaletteSwapInstance inPalette, int headID = -1, int simID = -1)
        {
            if (!this.timelineView.cutsceneData.CharacterTagLookup.ContainsKey(name))
            {
                this.timelineView.cutsceneData.CharacterTagLookup.Add(name, new CharacterLookup() { CharacterAnimsID = characterID, palette = inPalette, head = headID, SimID = simID});
            }
            else
            {
                this.timelineView.cutsceneData.CharacterTagLookup[name] = new CharacterLookup() { CharacterAnimsID = characterID, palette = inPalette, head = headID, SimID = simID };
            }
            
        }
        /// <summary>
        /// Follows the same add-or-replace rule for prop tags, mapping a tag to a sprite ID.
        /// </summary>
        public void SetPropTagLookup(string name, int spriteid)
        {
            if (!this.timelineView.cutsceneData.PropTagLookup.ContainsKey(name))
            {
                this.timelineView.cutsceneData.PropTagLookup.Add(name, spriteid);
            }
            else
            {
                this.timelineView.cutsceneData.PropTagLookup[name] = spriteid;
            }

        }

        /// <summary>
        /// Creates a fresh TimelineView wired to this class's scene callbacks, reseeds the posed
        /// characters from the player and all active sims, and clears any selection.
        /// </summary>
        public void Init()
        {
            if (deserializer == null)
            {
                // The serializer is built once per process and reused by Save and Load.
                deserializer = new XmlSerializer(typeof(SavedScreenshot));
            }
            // The view calls AdjustSceneToEvents to rebuild the scene for a frame and
            // LoopCurrentFrame to animate the frame that is showing.
            timelineView = new TimelineView(AdjustSceneToEvents,LoopCurrentFrame);
            selectedCharacter = -1;
            
            CharactersToDraw.Clear();
            CharactersToDraw.Add(new ScreenshotFrozenCharacter( GameStatePlayGame.player));
            foreach(ScriptSimBase sim in SimManager.GetAllActiveSims())
            {
                CharactersToDraw.Add(new ScreenshotFrozenCharacter(sim));
            }
            


            animState.SetChoices(new string[] { "" });
            animState.ChangedIndex += ChangedAnimState;

            AnimationStateLookup = new Dictionary<string, int>();
            // Registers the names of AnimationState values 0 through 95; ChangedAnimState can only
            // resolve names in this range.
            for (int i = 0; i < 96; i++)
            {
                AnimationStateLookup.Add(((AnimationState)i).ToString(), i);
            }

            // Fills the dropdown with the sorted character names and routes right clicks on it to
            // the picker.
            characterToAdd.SetChoices(CharacterManager.GetSortedCharacterNameArray(true));
            characterToAdd.RightClicked = PickCharacter;
        }

        /// <summary>
        /// Opens the picker in the mode that fills the add-character dropdown.
        /// </summary>
        private void PickCharacter()
        {
            characterAnimPicker = new CharacterAnimPicker("", PickedCharacter);
            selectNextCharacter = true;
        }

        /// <summary>
        /// Picker callback; in replace mode it also reselects the character so the animation
        /// dropdown shows the new character's choices.
        /// </summary>
        private void PickedCharacter(string newcharacter)
        {
            if (selectNextCharacter)
            {
                characterToAdd.SetCurrentOption(newcharacter);
            }
            else
            {
                if (selectedCharacter != -1 && CharactersToDraw.Count > selectedCharacter)
                {
                    CharactersToDraw[selectedCharacter].ChangeCharacter(newcharacter);
                    SetSelectedCharacter(selectedCharacter);
                }
            }
        }

        

        /// <summary>
        /// Converts the dropdown's current text through AnimationStateLookup; the text must be a
        /// registered name, because the Dictionary indexer throws KeyNotFoundException for any
        /// other key.
        /// </summary>
        private void ChangedAnimState(int newvalue)
        {
            if (selectedCharacter != -1 && CharactersToDraw.Count > selectedCharacter)
            {
                CharactersToDraw[selectedCharacter].SetAnimState( (AnimationState)AnimationStateLookup[animState.CurrentOption]);
            }
        }

        /// <summary>
        /// Only applies while editing a cutscene, never during playback.
        /// </summary>
        internal void ScaleCutscene(int percentScale)
        {
            if(CutsceneMode && !PlayingCutscene)
            timelineView.edit.ScaleCutscene(percentScale);
        }
        /// <summary>
        /// Per-frame entry point. During playback it runs special sequences or the timeline.
        /// Otherwise it handles the picker, editing keys, mouse dragging, spawning and selection.
        /// </summary>
        internal void Update()
        {
            if (PlayingCutscene)
            {

                // A running special sequence takes over the whole frame; the timeline does not
                // advance until the sequence reports Finished.
                if (SpecialSequenceActive)
                {
                    if (marriageSequence != null)
                    {
                        marriageSequence.Update();
                        if (marriageSequence.Finished)
                        {
                            SpecialSequenceActive = false;
                        }
                    }
                    else if(specialSequence != null)
                    {
                        specialSequence.Update();
                        if (specialSequence.Finished)
                        {
                            SpecialSequenceActive = false;
                        }
                    }
                    return;
                }
                
                // Playback passes Point.Zero as the focus point.
                timelineView.Update(Point.Zero);
                // On completion this tears down the overlay root created by InitCutscene and
                // raises Finished; overlayRoot must be non-null here, so InitCutscene has to run
                // first.
                if (timelineView.CompletedCutscene)
                {
                    dialogueBox = null;
                    overlayRoot.Manager.RemoveOverlayRoot(overlayRoot);
                    overlayRoot = null;
                    Finished = true;
                }
            }
            else
            {
                
                // The picker is modal, so no editing input is processed while it is open.
                if (characterAnimPicker != null)
                {
                    characterAnimPicker.Update();
                    if (characterAnimPicker.Finished)
                    {
                        characterAnimPicker = null;
                    }
                    return;
                }
                EditingUpdate();
                // In cutscene editing, the timeline gets the selected character's position as its
                // focus point, falling back to the camera midpoint.
                if (CutsceneMode)
                {
                    if(selectedCharacter != -1 && CharactersToDraw.Count>selectedCharacter)
                        timelineView.Update(CharactersToDraw[selectedCharacter].Location.Location);
                    else
                        timelineView.Update(BaseGame.camera.MidPoint.ToPoint());
                }
                else
                {
                    // Outside cutscene mode, posed characters animate on their own when
                    // PLAY_ANIMATIONS is on.
                    if (PLAY_ANIMATIONS)
                    {
                        foreach (ScreenshotFrozenCharacter character in CharactersToDraw)
                        {
                            character.UpdateAnims();
                        }
                    }
                }
                if (ShowDebugInfo)
                {
                    if (!CutsceneMode)
                    {
                        characterToAdd.Update();
                    }
                    if (selectedCharacter != -1 && CharactersToDraw.Count > selectedCharacter)
                    {
                        
                        if (!CutsceneMode)
                        {
                            animState.Update();
                        }
                        // In shadow editing, the shadow rectangle is stored relative to the
                        // character's location, so the hit test adds the two.
                        if (EditShadow)
                        {
                            if (BaseGame.MouseRelativePosition.Intersects(new Rectangle(CharactersToDraw[selectedCharacter].Location.Location + CharactersToDraw[selectedCharacter].Shadow.Location, CharactersToDraw[selectedCharacter].Shadow.Size)))
                            {
                                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                                {

                                    // Dragging inside the shadow moves it by this frame's mouse
                                    // delta.
                                    mouseMode = LockMouseMode.MOVE;
                                    Vector2 positionChange = BaseGame.mouseInput.GetPositionChange();
                                    CharactersToDraw[selectedCharacter].Shadow.Location += positionChange.ToPoint();

                                }
                                else
                                {
                                    mouseMode = LockMouseMode.NONE;
                                }

                            }
                            else
                            {
                                // Outside the shadow rectangle, unless a move drag is in progress,
                                // a drag resizes the shadow symmetrically.
                                if (mouseMode != LockMouseMode.MOVE) { 

                                    BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Resize);
                                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                                {

                                    // Location moves back by the delta while size grows by twice
                                    // the delta, keeping the centre still; a drag of (3, 1) shifts
                                    // the shadow by (-3, -1) and grows it by (6, 2).
                                    mouseMode = LockMouseMode.RESIZE;
                                    Vector2 positionChange = BaseGame.mouseInput.GetPositionChange();
                                    CharactersToDraw[selectedCharacter].Shadow.Location -= positionChange.ToPoint();
                                    CharactersToDraw[selectedCharacter].Shadow.Size += positionChange.ToPoint() * new Point(2);

                                    }
                                    else
                                    {
                                        mouseMode = LockMouseMode.NONE;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In normal editing, a middle click on the selected character opens
                            // the picker to swap its character, and a left drag moves it.
                            if (BaseGame.MouseRelativePosition.Intersects(CharactersToDraw[selectedCharacter].Location))
                            {
                                if (BaseGame.mouseInput.mouseMiddleClicked)
                                {
                                    characterAnimPicker = new CharacterAnimPicker("", PickedCharacter);
                                    selectNextCharacter = false;
                                }
                                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                                if (BaseGame.mouseInput.mouseLeftPressed|| BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                                {
                                    
                                    mouseMode = LockMouseMode.MOVE;
                                    Vector2 positionChange = BaseGame.mouseInput.GetPositionChange();
                                    CharactersToDraw[selectedCharacter].Location.Location += positionChange.ToPoint();

                                }
                                else
                                {
                                    mouseMode = LockMouseMode.NONE;
                                }

                            }
                            else
                            {
                                // Leaving the character ends any drag.
                                BaseGame.mouseInput.ResetMouseCursorState();
                                mouseMode = LockMouseMode.NONE;
                            }
                        }
                        if (!CutsceneMode)
                        {
                            // Frame stepping and deletion are ignored while either dropdown is
                            // using the mouse.
                            if (!animState.IsMouseInUse() && !characterToAdd.IsMouseInUse())
                            {
                                if (BaseGame.WasKeyPressed(Keys.OemComma))
                                {
                                    CharactersToDraw[selectedCharacter].AnimFrameChange(-1);
                                }
                                if (BaseGame.WasKeyPressed(Keys.OemPeriod ))
                                {
                                    CharactersToDraw[selectedCharacter].AnimFrameChange(1);
                                }
                                // Deleting clears the selection, because the old index would now
                                // point at a different character or past the end.
                                if (BaseGame.WasKeyPressed(Keys.Delete))
                                {
                                    CharactersToDraw.RemoveAt(selectedCharacter);

                                    selectedCharacter = -1;
                                }
                            }
                        }
                        // InHideShowBox comes from the previous DrawOverlay, so a click on the box
                        // toggles whether the selected character appears in the shot.
                        if (InHideShowBox)
                        {
                            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                            {
                                CharactersToDraw[selectedCharacter].ShouldDraw = !(CharactersToDraw[selectedCharacter].ShouldDraw);
                            }
                        }
                    }

                    

                    // Ctrl+click spawns the dropdown's character at the mouse in DOWN_IDLE, sized
                    // at twice the sprite size (a 16x24 sprite gets a 32x48 rectangle), and
                    // selects it; in cutscene editing it is also added to the timeline.
                    if (BaseGame.IsCtrlDown(true))
                    {
                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                        {
                            if (!CutsceneMode || !timelineView.edit.UsingMouse)
                            {
                                CharactersToDraw.Add(new ScreenshotFrozenCharacter(AnimationState.DOWN_IDLE, characterToAdd.CurrentOption, new Rectangle(BaseGame.MouseRelativePosition.Location, CharacterManager.GetCharacter(characterToAdd.CurrentOption).GetSize() * new Point(2))));
                                // Setup runs before the character is selected, as Load and
                                // AddButterflies also do for new characters.
                                CharactersToDraw[CharactersToDraw.Count - 1].Setup();
                                SetSelectedCharacter(CharactersToDraw.Count - 1);
                                if (CutsceneMode)
                                {
                                    timelineView.edit.AddCharacter(CharacterManager.GetCharacterID(characterToAdd.CurrentOption), BaseGame.MouseRelativePosition.Location);
                                }
                            }
                        }
                    }
                    // Click selection uses the hover index from the last DrawOverlay. It needs no
                    // drag in progress and no Ctrl held, since Ctrl spawns instead, and in
                    // cutscene editing it also needs Shift.
                    if (!timelineView.edit.UsingMouse)
                    {
                        if (mouseOnCharacter != -1)
                        {
                            if (BaseGame.mouseInput.mouseLeftClickedOnScreen && mouseMode == LockMouseMode.NONE && !BaseGame.IsCtrlDown(true) )
                            {
                                if (!CutsceneMode || BaseGame.IsShiftDown(true))
                                {
                                    SetSelectedCharacter(mouseOnCharacter);
                                }
                            }
                        }
                    }
                }
                // Player movement runs after the editing input while AllowPlayerMove is on.
                if (AllowPlayerMove)
                {
                    GameStatePlayGame.player.Update();
                }

            }
        }

        /// <summary>
        /// Only cutscene editing needs to rebuild the current frame and relayout the timeline
        /// editor.
        /// </summary>
        internal void ResolutionChange()
        {
            if (CutsceneMode)
            {
                timelineView.RefreshSceneToCurrentFrame();
                timelineView.edit.ResolutionChange();
            }
        }

        internal void RefreshSceneToCurrentFrame()
        {
            timelineView.RefreshSceneToCurrentFrame();
        }

        /// <summary>
        /// Animates the characters and props already built for the current frame without rebuilding
        /// them from the timeline.
        /// </summary>
        private void LoopCurrentFrame()
        {
           

            for (int i = 0; i < CharactersToDraw.Count; i++)
            {
                CharactersToDraw[i].UpdateAnims();
            }
            for (int i = 0; i < ThingsToDraw.Count; i++)
            {
                ThingsToDraw[i].Update();
            }
        }

        /// <summary>
        /// Returns CutsceneID.InvalidCutscene until Init has run or while no cutscene data is
        /// loaded.
        /// </summary>
        internal CutsceneID GetCutsceneID()
        {
            if (timelineView != null && timelineView.cutsceneData != null)
            {
                return (CutsceneID)timelineView.cutsceneData.UID;
            }
            else
            {
                return CutsceneID.InvalidCutscene;
            }
        }

        /// <summary>
        /// Rebuilds the scene for frame time from scratch. The four draw lists, the screen effect
        /// and playerPosition are cleared, then each timeline row is dispatched on the type of its
        /// associated data. timepassed is the number of frames moved since the last call and is
        /// used to find special keys that were stepped over.
        /// </summary>
        internal void AdjustSceneToEvents(int time, int timepassed, CutsceneData data, bool ignoreCamera)
        {
            CharactersToDraw.Clear();
            TextToDraw.Clear();
            ThingsToDraw.Clear();
            IDrawsToDraw.Clear();
            screenEffect = null;
            playerPosition = Point.Zero;
            foreach (TimelineRow row in data.rows)
            {
                TimelineCameraData cameradata;
                if ((cameradata = (row.associatedData as TimelineCameraData)) != null )
                {
                    if (!ignoreCamera) { 
                        // Unless ignoreCamera is set, the camera row is advanced to this frame.
                        cameradata.Update(time);
                        Point midpoint = cameradata.GetCameraPosition(time);
                        // Recorded before the window offset below, so it stays in cutscene
                        // coordinates.
                        ScreenshotGameMode.LastCutsceneCameraPosition = midpoint;
                        // When previewing player movement while editing in a window other than
                        // 1280 wide, the point is shifted by half the size difference; a 1920x1080
                        // window adds (320, 180).
                        if (GameStateGameModeEditor.PreviewingPlayerMovement && !PlayingCutscene && BaseGame.GameWindowWidth != 1280)
                        {
                            midpoint += new Point((BaseGame.GameWindowWidth - 1280) / 2, (BaseGame.GameWindowHeight - 720) / 2);
                        }
                        // The camera only cuts to the point when the row has an event found at
                        // this frame.
                        if(cameradata.CheckForExisting(time) != null)
                        {
                            GameStatePlayGame.player.cameraAdjust.CutToSource(midpoint);
                        }
                    }
                }
                else
                {
                    TimelineCharacterData characterdata;
                    if ((characterdata = (row.associatedData as TimelineCharacterData)) != null)
                    {
                        if(characterdata.HasCharacterToDraw(time)){
                            // GetCharacter is called twice: once to test for null and once to add
                            // the result.
                            if (characterdata.GetCharacter( time, data) != null)
                            {
                                CharactersToDraw.Add(characterdata.GetCharacter( time, data));
                                // The character tagged "Player" sets playerPosition to its
                                // rectangle centre.
                                if(characterdata.CharacterTag == "Player")
                                {
                                    playerPosition = CharactersToDraw[CharactersToDraw.Count - 1].Location.Center;
                                }
                            }
                        }
                    }
                    else
                    {
                        TimelineTextDynamicData textdata;
                        if ((textdata = (row.associatedData as TimelineTextDynamicData)) != null)
                        {
                            // Ordinary text is queued for drawing; while the editor is not
                            // playing, the wait flag passed is true.
                            if (!textdata.HasSpecialKey(time, timepassed))
                            {
                                textdata.AddAnyTextToDraw(time, TextToDraw, timelineView.edit.Playing? timelineView.WaitingForAcceptOnTextOrUI:true, timelineView,row);

                            }
                            else
                            {
                                // The flag is raised first so Update hands the next frames to the
                                // sequence; the keys that open a UI or add an object lower it
                                // again at once so the timeline keeps running.
                                SpecialSequenceActive = true;
                                SpecialKeyEvent specialevent = null;

                                // Scans every frame passed since the last call, oldest first, and
                                // takes the first special event; with time 10 and timepassed 3 it
                                // checks frames 8, 9 and 10.
                                for (int t = time - timepassed+1; t <= time; t++)
                                {
                                    specialevent = textdata.CheckForExisting(t) as SpecialKeyEvent;
                                    if(specialevent != null)
                                    {
                                        break;
                                    }
                                }

                                // Each named key starts its own sequence, UI or action; any other
                                // special event starts the marriage sequence, which is handed the
                                // live character and prop lists.
                                if (specialevent != null && specialevent.TextKey == "PickupEvent")
                                {
                                    specialSequence = new IntroSpecialSequence();
                                }
                                else if (specialevent != null && specialevent.TextKey == "SummertideChoice")
                                {
                                    SummertideChoose.Open();
                                    SpecialSequenceActive = false;
                                }
                                else if (specialevent != null && specialevent.TextKey == "SummertideBlow")
                                {
                                    GameStatePlayGame.currentMap.AddDynamicGameObject(new SummertideBlow());
                                    SpecialSequenceActive = false;
                                }
                                else if (specialevent != null && specialevent.TextKey == "Competition6to4")
                                {
                                    
                                    // The competition keys make the timeline wait for acceptance
                                    // and act on the active competition's results.
                                    timelineView.WaitingForAcceptOnTextOrUI = true;
                                    SpecialSequenceActive = false;
                                    AnnualCompetition contest = AnnualCompetitionManager.GetActiveCompetition();
                                    CompetitionWinners.OpenBakeOff(contest.Results, 5, 3);
                                }
                                else if (specialevent != null && specialevent.TextKey == "Competition3to1")
                                {
                                    
                                    timelineView.WaitingForAcceptOnTextOrUI = true;
                                    SpecialSequenceActive = false;
                                    AnnualCompetition contest = AnnualCompetitionManager.GetActiveCompetition();
                                    CompetitionWinners.OpenBakeOff(contest.Results, 2, 3);
                                }
                                else if (specialevent != null && specialevent.TextKey == "CompetitionReward")
                                {
                                    timelineView.WaitingForAcceptOnTextOrUI = true;
                                    SpecialSequenceActive = false;
                                    AnnualCompetition contest = AnnualCompetitionManager.GetActiveCompetition();
                                    contest.GivePlayerPrizesAsLoot();
                                   
                                }
                                else if (specialevent != null && specialevent.TextKey == "GrandmasterChat")
                                {
                                    timelineView.WaitingForAcceptOnTextOrUI = true;
                                    SpecialSequenceActive = false;
                                    DialogueConversation.Begin(SimManager.PermanentSimLookup[117], DialogueConversation.Modes.WholeGroup);
                                }
                                else if (specialevent != null)
                                {
                                    marriageSequence = new MarriageSpecialSequence(ThingsToDraw, CharactersToDraw);
                                }
                            }
                        }
                        else
                        {
                            TimelineScreenEffectData screeneffects;
                            if((screeneffects = (row.associatedData as TimelineScreenEffectData)) != null)
                            {
                                // Assigned for each effect row, so when there are several effect
                                // rows the last one wins.
                                screenEffect = screeneffects.GetScreenEffectAtFrame(time);
                            }
                            else
                            {
                                TimelineSFXData sounddata;
                                if((sounddata = (row.associatedData as TimelineSFXData)) != null)
                                {
                                    sounddata.Update(time);
                                }
                                else
                                {

                                    TimelineSpriteAnimData spritedata;
                                    if ((spritedata = (row.associatedData as TimelineSpriteAnimData)) != null)
                                    {
                                        // The combat character updates on every call, whether or
                                        // not the row has a sprite to draw.
                                        spritedata.UpdateCombatCharacter(time);
                                        if (spritedata.HasCharacterToDraw(time))
                                        {
                                            PlaceableAnimatedObject obj = spritedata.GetSprite(time, data.PropTagLookup);
                                            ThingsToDraw.Add(obj);
                                            // After the marriage sequence finishes, rebuilt props
                                            // take their alpha from it.
                                            if (marriageSequence != null && marriageSequence.Finished)
                                            {
                                                ThingsToDraw[ThingsToDraw.Count - 1].Alpha = marriageSequence.ThingsToDrawAlpha;
                                            }
                                        }
                                        else
                                        {
                                            // Rows without a sprite to draw can still supply IDraw
                                            // items.
                                            spritedata.AddIdraws(IDrawsToDraw);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

       
        /// <summary>
        /// Handles keyboard editing for the frame; it is skipped entirely while text is being
        /// typed, so typed letters are not taken as commands.
        /// </summary>
        private void EditingUpdate()
        {
            if (BaseGame.IsInputtingText)
            {
                return;
            }
            // Outside cutscene editing, the camera follows right-mouse and key movement, with
            // Rectangle.Empty passed to both checks.
            if (!CutsceneMode)
            {
                BaseGame.CheckRightMouseCameraMove(Rectangle.Empty);
                BaseGame.CheckKeyCameraMove(Rectangle.Empty);
            }
            if (BaseGame.WasKeyPressed(Keys.H))
            {
                SetDebugInfo(!ShowDebugInfo);
            }
            // The Alt checks run after the H toggle, so they override it in the same frame, with
            // the held-Alt branch taking priority.
            if (BaseGame.IsAltDown(true))
            {
                SetDebugInfo(false);
            }else if(BaseGame.WasKeyPressed(Keys.LeftAlt) || BaseGame.WasKeyPressed(Keys.RightAlt))
            {
                SetDebugInfo(true);
            }
            if (!CutsceneMode)
            {
                if (BaseGame.WasKeyPressed(Keys.E))
                {
                    AllowPlayerMove = !AllowPlayerMove;
                }
            }
            if (BaseGame.WasKeyPressed(Keys.T))
            {
                LetTilesAnimate = !LetTilesAnimate;
            }
            if (BaseGame.WasKeyPressed(Keys.R))
            {
                DRAW_SHADOWS = !DRAW_SHADOWS;
            }
            if (BaseGame.WasKeyPressed(Keys.Y))
            {
                PLAY_ANIMATIONS = !PLAY_ANIMATIONS;
            }
            if (BaseGame.WasKeyPressed(Keys.K))
            {
                ShowKeybindings = !ShowKeybindings;
            }
            if (BaseGame.WasKeyPressed(Keys.U))
            {
                EditShadow = !EditShadow;
            }
            // WASD moves the selected character 2 pixels per press, or every frame while Shift is
            // held, then snaps both coordinates to even values; from (5, 7), S gives (5, 9) and
            // the snap gives (4, 8).
            if (!CutsceneMode)
            {
                if (selectedCharacter != -1 && CharactersToDraw.Count > selectedCharacter)
                {
                    if (BaseGame.WasKeyPressed(Keys.S) || (BaseGame.IsKeyDown(Keys.S) && BaseGame.IsShiftDown(false)))
                    {
                        CharactersToDraw[selectedCharacter].Location.Location += new Point(0, 2);
                        // The C# remainder keeps the sign, so an odd negative coordinate such as
                        // -5 has -1 subtracted and becomes -4, which is still even.
                        CharactersToDraw[selectedCharacter].Location.Location -= new Point(CharactersToDraw[selectedCharacter].Location.Location.X % 2, CharactersToDraw[selectedCharacter].Location.Location.Y % 2);
                    }
                    if (BaseGame.WasKeyPressed(Keys.A) || (BaseGame.IsKeyDown(Keys.A) && BaseGame.IsShiftDown(false)))
                    {
                        CharactersToDraw[selectedCharacter].Location.Location += new Point(-2, 0);
                        CharactersToDraw[selectedCharacter].Location.Location -= new Point(CharactersToDraw[selectedCharacter].Location.Location.X % 2, CharactersToDraw[selectedCharacter].Location.Location.Y % 2);
                    }
                    if (BaseGame.WasKeyPressed(Keys.D) || (BaseGame.IsKeyDown(Keys.D) && BaseGame.IsShiftDown(false)))
                    {
                        CharactersToDraw[selectedCharacter].Location.Location += new Point(2, 0);
                        CharactersToDraw[selectedCharacter].Location.Location -= new Point(CharactersToDraw[selectedCharacter].Location.Location.X % 2, CharactersToDraw[selectedCharacter].Location.Location.Y % 2);
                    }
                    if (BaseGame.WasKeyPressed(Keys.W) || (BaseGame.IsKeyDown(Keys.W) && BaseGame.IsShiftDown(false)))
                    {
                        CharactersToDraw[selectedCharacter].Location.Location += new Point(0,-2);
                        CharactersToDraw[selectedCharacter].Location.Location -= new Point(CharactersToDraw[selectedCharacter].Location.Location.X % 2, CharactersToDraw[selectedCharacter].Location.Location.Y % 2);
                    }
                    // NumPad0 to NumPad3 set the selected character's draw layer.
                    if (BaseGame.WasKeyPressed(Keys.NumPad0))
                    {
                        CharactersToDraw[selectedCharacter].Layer = 0;
                    }
                    if (BaseGame.WasKeyPressed(Keys.NumPad1))
                    {
                        CharactersToDraw[selectedCharacter].Layer = 1;
                    }
                    if (BaseGame.WasKeyPressed(Keys.NumPad2))
                    {
                        CharactersToDraw[selectedCharacter].Layer = 2;
                    }
                    if (BaseGame.WasKeyPressed(Keys.NumPad3))
                    {
                        CharactersToDraw[selectedCharacter].Layer = 3;
                    }
                }
            }

            // Plus and minus step the time of day by 2 minutes per frame while held; plus is
            // ignored while the timeline is playing.
            if (BaseGame.IsKeyDown(Keys.OemPlus) && !this.timelineView.edit.Playing)
            {
                GameStatePlayGame.SetDayTimeInMinutes( GameStatePlayGame.GetDayTimeInMinutes() + 2);
            }
            if (BaseGame.IsKeyDown(Keys.OemMinus))
            {
                GameStatePlayGame.SetDayTimeInMinutes(GameStatePlayGame.GetDayTimeInMinutes() - 2);
            }

            // Weather keeps updating while editing.
            GameStatePlayGame.Weather.Update();
        }

        /// <summary>
        /// Static because ShowDebugInfo is static; the mouse cursor is shown exactly when the debug
        /// info is.
        /// </summary>
        private static void SetDebugInfo(bool showDebug)
        {
            ShowDebugInfo = showDebug;
            BaseGame.ShowMouseCursor = ShowDebugInfo;
        }

        /// <summary>
        /// Returns the live list, so callers share it and see later changes to it.
        /// </summary>
        internal List<ScreenshotFrozenCharacter> GetExtraCharactersToDraw()
        {
            return CharactersToDraw;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it.
        /// </summary>
        internal void GetExtraThingsToDraw(List<IDraw> list)
        {
            list.AddRange(ThingsToDraw);
            list.AddRange(IDrawsToDraw);
        }

        /// <summary>
        /// Draws cutscene text, special sequences, the screen effect and the timeline, then the
        /// editing HUD in debug mode. This pass also sets mouseOnCharacter and InHideShowBox for
        /// the next Update.
        /// </summary>
        internal void DrawOverlay(BaseGame game)
        {
            if (this.timelineView.edit.IsCutsceneVisible())
            {
                for (int i = 0; i < TextToDraw.Count; i++)
                {
                    // Text positions are in world space, so the camera origin is subtracted to
                    // draw them on screen.
                    game.DrawStyledString(TextToDraw[i].GetText(), (TextToDraw[i].OnscreenPosition-BaseGame.CameraWindowRect.Location).ToVector2(),TextStyleEnum.SPEAKER_HEADER, TextAlignment.top_left, null, 1000);
                }
            }
            if (SpecialSequenceActive)
            {
                if (marriageSequence != null && !marriageSequence.Finished)
                {
                    marriageSequence.DrawOverlay(game);
                }
                else if(specialSequence != null && !specialSequence.Finished)
                {
                    specialSequence.DrawOverlay(game);
                }
            }

            // The screen effect is skipped only when screenshot dev mode is on and the editor has
            // effects turned off.
            if ( ! (GameStatePlayGame.ScreenshotDevMode && !timelineView.edit.ShowEffects))
            {
                if (screenEffect != null)
                {
                    screenEffect.Draw(game);
                }
            }

            
            if (CutsceneMode)
            {

                timelineView.DrawCutsceneOverlay(game);
                
            }
            if (ShowDebugInfo)
            {

                if (CutsceneMode)
                {
                    
                        timelineView.DrawOverlay(game);
                    
                }
                else
                {
                    // An open picker replaces the rest of the debug HUD for this frame, so the
                    // hover and hide/show state are not refreshed.
                    if (characterAnimPicker != null)
                    {
                        characterAnimPicker.DrawOverlay(game);
                        return;
                    }
                    // Starting at -10 with a 20-pixel step puts the first line at y=10.
                    int y = -10;
                    if (ShowKeybindings)
                    {
                        game.DrawStyledString("Press H to toggle screenshot debug info", new Vector2(10, y += 20), TextStyleEnum.STYLED_TEXT_GRAY, TextAlignment.top_left );
                        if (selectedCharacter != -1)
                        {
                            game.DrawStyledString("Press WASD to move character", new Vector2(10, y += 20), TextStyleEnum.STYLED_TEXT_GRAY, TextAlignment.top_left );
                        }
                        game.DrawStyledString("Press E to toggle player move " + (AllowPlayerMove ? "ON" : "OFF"), new Vector2(10, y += 20), TextStyleEnum.STYLED_TEXT_GRAY, TextAlignment.top_left );
                        game.DrawStyledString("Press R to toggle shadows " + (DRAW_SHADOWS ? "ON" : "OFF"), new Vector2(10, y += 20), TextStyleEnum.STYLED_TEXT_GRAY, TextAlignment.top_left );
                        game.DrawStyledString("Press T to toggle animated tiles " + (LetTilesAnimate ? "ON" : "OFF"), new Vector2(10, y += 20), TextStyleEnum.STYLED_TEXT_GRAY, TextAlignment.top_left );
                        game.DrawStyledString("Press Y to toggle animations " + (PLAY_ANIMATIONS ? "ON" : "OFF"), new Vector2(10, y += 20), TextStyleEnum.STYLED_TEXT_GRAY, TextAlignment.top_left);
                        game.DrawStyledString("Press U to toggle shadow editing, currently " + (EditShadow ? "ON" : "OFF"), new Vector2(10, y += 20), TextStyleEnum.STYLED_TEXT_GRAY, TextAlignment.top_left);
                    }
                    game.DrawStyledString("Press K to toggle keybindings showing", new Vector2(10, y += 20), TextStyleEnum.STYLED_TEXT_GRAY, TextAlignment.top_left );

                    // Minutes are shown as the day time modulo 60 with two digits, so 125 minutes
                    // shows ":05".
                    game.DrawStyledString("Current time of day " + GameStatePlayGame.TimeOfDay+":" +(GameStatePlayGame.GetDayTimeInMinutes()%60).ToString("D2"), new Vector2(10, y += 20), TextStyleEnum.STYLED_TEXT_GRAY, TextAlignment.top_left );

                }
                // Hover is recomputed every frame; only on-camera characters are tested, and the
                // last one under the mouse in list order wins.
                mouseOnCharacter = -1;
                for (int i = 0; i < CharactersToDraw.Count; i++)
                {
                    if (!timelineView.edit.UsingMouse)
                    {
                        if (CharactersToDraw[i].Location.Intersects(BaseGame.CameraWindowRect))
                        {
                            if (BaseGame.MouseRelativePosition.Intersects(CharactersToDraw[i].Location))
                            {
                                game.DrawRectOutline(Color.White, new Rectangle(CharactersToDraw[i].Location.Location - BaseGame.CameraWindowRect.Location, CharactersToDraw[i].Location.Size));
                                mouseOnCharacter = i;
                            }
                        }
                    }
                }
                // Reset each frame so a stale hover never toggles visibility.
                InHideShowBox = false;
                if (selectedCharacter != -1 && CharactersToDraw.Count>selectedCharacter )
                {
                    if (timelineView.edit.IsCutsceneVisible())
                    {
                        // The selected outline turns gold when it is also hovered and shadow
                        // editing is off.
                        game.DrawRectOutline((!EditShadow && mouseOnCharacter == selectedCharacter) ? Color.Gold : Color.White, new Rectangle(CharactersToDraw[selectedCharacter].Location.Location - BaseGame.CameraWindowRect.Location, CharactersToDraw[selectedCharacter].Location.Size));
                        if (EditShadow)
                        {
                            game.DrawRectOutline(Color.Gold, new Rectangle(CharactersToDraw[selectedCharacter].Location.Location + CharactersToDraw[selectedCharacter].Shadow.Location - BaseGame.CameraWindowRect.Location, CharactersToDraw[selectedCharacter].Shadow.Size));
                        }
                        if (!CutsceneMode)
                        {
                            animState.Draw(game, TextStyleEnum.CHOOSE_SUBTLE);
                            // AnimFrameToHold is zero-based, so one is added for display.
                            game.DrawString("Frame " + (CharactersToDraw[selectedCharacter].AnimFrameToHold+1) + " of " + CharactersToDraw[selectedCharacter].GetTotalFrameCountForCurrentAnimState() , new Vector2(10, animState.Location.Bottom + 5), Color.White);
                        }
                        if (!CutsceneMode)
                        {
                            InHideShowBox = game.DrawStringInBox((CharactersToDraw[selectedCharacter].ShouldDraw ? "Hide" : "Show") + " for shot", new Vector2(10, 400), Color.White, Color.Black);
                        }
                    }
                }

                // Holding Ctrl previews the character a click would spawn at the mouse, unless the
                // quote key is also down; a temporary animation component is built each frame for
                // the preview.
                if (BaseGame.IsCtrlDown(true) && !BaseGame.IsKeyDown(Keys.OemQuotes))
                {
                    if (!CutsceneMode || !timelineView.edit.UsingMouse)
                    {
                        Component_Animation tempComp = new Component_Animation(CharacterManager.GetCharacter(  characterToAdd.CurrentOption));
                        tempComp.Draw(game, new Rectangle(BaseGame.mouseInput.MousePosition.Location, tempComp.GetFirstCharacterInfo().GetSize() * new Point(2)), Color.White);
                    }
                }
                if (!CutsceneMode)
                {
                    characterToAdd.Draw(game, TextStyleEnum.CHOOSE_SUBTLE);
                }

                // Debug mode leaves the cursor visible whatever earlier steps set.
                BaseGame.ShowMouseCursor = true;

               

            }
        }


        /// <summary>
        /// Expects a valid index into CharactersToDraw. Outside cutscene mode it refills the
        /// animation dropdown for that character; in cutscene editing it selects the character's
        /// linked timeline event if it has one.
        /// </summary>
        private void SetSelectedCharacter(int charIndex)
        {
            if (!CutsceneMode)
            {
                selectedCharacter = charIndex;
                animState.SetChoices(CharactersToDraw[selectedCharacter].GetAnimChoices());
                animState.SetCurrentOption(CharactersToDraw[selectedCharacter].GetAnimState());
            }
            else
            {
                selectedCharacter = charIndex;
                if (CharactersToDraw[selectedCharacter].associatedEvent != null)
                {
                    timelineView.edit.SelectEvent(CharactersToDraw[selectedCharacter].associatedEvent);
                }
            }
        }

        /// <summary>
        /// Writes the posed characters and the camera midpoint as indented XML to Filename.xml, one
        /// directory above the working directory, using the serializer Init creates.
        /// </summary>
        internal void Save(string Filename)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            SavedScreenshot screenshotToSave = new SavedScreenshot();
            screenshotToSave.CharactersToDraw = CharactersToDraw;
            screenshotToSave.MidCameraPosition = BaseGame.camera.MidPoint.ToPoint();
            
            using (XmlWriter writer = XmlWriter.Create(@"..\"+Filename + ".xml", settings))
            {
                deserializer.Serialize(writer, screenshotToSave);
            }
            BaseGame.AddBanner("Saving Cameras!");
        }

        /// <summary>
        /// Reads the same file back, replaces the character list, runs Setup on each loaded
        /// character, restores the camera and clears the selection.
        /// </summary>
        internal void Load(string Filename)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            
            using (XmlReader reader = XmlReader.Create(@"..\" + Filename + ".xml", settings))
            {
                SavedScreenshot savedScreenshot = (SavedScreenshot)deserializer.Deserialize(reader);
                CharactersToDraw = savedScreenshot.CharactersToDraw;
                for (int i = 0; i < CharactersToDraw.Count; i++)
                {
                    CharactersToDraw[i].Setup();
                    
                }
                BaseGame.camera.SetNewMidPoint(savedScreenshot.MidCameraPosition.X, savedScreenshot.MidCameraPosition.Y);
                selectedCharacter = -1;
                
            }
        }

        /// <summary>
        /// Adds five butterflies at random points inside the camera window, each sized at twice its
        /// sprite size.
        /// </summary>
        internal void AddButterflies()
        {
            for (int i = 0; i < 5; i++)
            {
                string blueButterfly = GetButterflyName();
                CharactersToDraw.Add(new ScreenshotFrozenCharacter()
                {
                    animstate = AnimationState.DOWN_IDLE,
                    CharacterName = blueButterfly,
                    Location = (new Rectangle(new Point(BaseGame.randgenerator.Next(BaseGame.CameraWindowRect.X, BaseGame.CameraWindowRect.Right), BaseGame.randgenerator.Next(BaseGame.CameraWindowRect.Y, BaseGame.CameraWindowRect.Bottom)), CharacterManager.GetCharacter(blueButterfly).GetSize() * new Point(2)))
                });
                CharactersToDraw[CharactersToDraw.Count - 1].Setup();
            }
        }

        private string GetButterflyName()
        {
            // Next(2) returns 0 or 1, so each colour is picked half the time.
            if (BaseGame.randgenerator.Next(2) == 1)
            {
                return "BlueButterfly";
            }
            else
            {
                return "RedButterfly";
            }
        }

        /// <summary>
        /// Switches to cutscene editing: characters touching the camera window are added to the
        /// timeline, and the rest are dropped from the list.
        /// </summary>
        internal void SetCutsceneMode()
        {
            CutsceneMode = true;
            PlayingCutscene = false;
            ShowDebugInfo = true;
            Finished = false;
            for (int i = 0; i < CharactersToDraw.Count; i++)
            {
                if (CharactersToDraw[i].Location.Intersects(BaseGame.CameraWindowRect))
                {
                    timelineView.edit.AddCharacter(CharacterManager.GetCharacterID(CharactersToDraw[i].CharacterName), CharactersToDraw[i].Location.Location);
                }
                else
                {
                    CharactersToDraw.RemoveAt(i);
                    // Steps back after RemoveAt so the element that slid into slot i is not
                    // skipped.
                    i--;
                }
            }
            selectedCharacter = -1;
        }

        /// <summary>
        /// Order matters: Init builds a new TimelineView, the playback state is reset, and the
        /// overlay root is created so it can update even under modal UI. Only then is the named
        /// cutscene set up.
        /// </summary>
        internal void InitCutscene(string cutscene_name)
        {
            Init();
            ShowDebugInfo = false;
            PlayingCutscene = true;
            SpecialSequenceActive = false;
            marriageSequence = null;
            TextOverrideContext = null;
            persistentDialogueBox = false;
            Finished = false;
            overlayRoot = UIManagerBase.Instance.AddNewOverlayRoot(UIRoot.OverlayLayers.Standard);
            overlayRoot.UpdateOverlayEvenDuringModal = true;
            timelineView.SetupCutsceneToPlay(cutscene_name);
        }

        internal void OverrideText(string textContext)
        {
            TextOverrideContext = textContext;
        }

        /// <summary>
        /// These members pass straight through to the timeline view or its editor, so Init must
        /// have run first.
        /// </summary>
        internal void DrawCutsceneDebug(BaseGame game)
        {
            timelineView.DrawDebug(game);
        }

        internal void SaveCutscene(string cutsceneName)
        {
            timelineView.edit.SaveCutscene(cutsceneName);
        }

        internal void LoadCutscene(string cutsceneName)
        {
            timelineView.LoadCutscene(cutsceneName);
        }

        internal void InsertFrames(int framecount)
        {
            timelineView.edit.InsertBeginningFrames(framecount);
        }

        internal void OffsetAll(int xoffset, int yoffset)
        {
            timelineView.edit.OffsetAll(xoffset,yoffset);
        }

        /// <summary>
        /// In cutscene mode the timeline gets the first chance at Escape. If it does not take it
        /// and the sprite editor is not active, screenshot dev mode ends, the cursor is hidden and
        /// a previewed resolution is restored.
        /// </summary>
        internal void HandleEscapeKey()
        {
            bool escapeHandled = false;
            if (CutsceneMode)
            {
                escapeHandled = timelineView.IsEscapeKeyHandled();
            }
            if(!escapeHandled)
            {
                if (!BaseGame.IsInSpriteEditorMode())
                {
                    BaseGame.ShowMouseCursor = false;
                    GameStatePlayGame.ScreenshotDevMode = false;
                    if (GameStateGameModeEditor.PreviewingPlayerMovement)
                    {
                        Program.ActiveGame.SetResolution(ResolutionPresets.MATCH_DEFAULT, false, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Only leaves cutscene editing; other flags such as PlayingCutscene stay as they are.
        /// </summary>
        internal void SetScreenshotMode()
        {
            CutsceneMode = false;
        }
    }
}
