/*
 * Provides the cutscene timeline editor: it draws a strip of event rows and a time ruler below a
 * 1280x720 game view, and turns mouse and keyboard input into edits of the cutscene held by the
 * parent TimelineView. Each update either runs a temporary editor mode, runs a name prompt, or
 * runs edit or playback handling. In edit handling, clicking an event in a row selects it.
 * SetEditPanel then fills a side panel with the controls for that row type. Those controls write
 * their values back to the selected event through small callbacks. The cutscene data, the playhead
 * (playingTime) and the left edge of the visible timeline (timelineRowTime) all live on the parent
 * and are only reached through proxy properties. DrawOverlay must run between updates, because it
 * sets mouseOverRow and the scrub marker position that the next update uses for hit tests.
 * Whole-cutscene edits (save, load, scale, insert frames, offset) also go through this class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TopDownEditor
{
    public class TimelineEdit
    {
        /// <summary>
        /// Prompt used by the Edit button to rename the cutscene; while editCutsceneName is set,
        /// Update feeds input only to this prompt until it reports ReadyToGo.
        /// </summary>
        private GameStateEnterName enterName = new GameStateEnterName(null);

        /// <summary>
        /// Clickable strip just above the rows. DrawOverlay moves its Y to sit on top of the rows
        /// and its X to follow the playhead, and both update paths hit-test the mouse against it to
        /// start scrubbing.
        /// </summary>
        private Rectangle scrubMarker = new Rectangle(32, 360, 32, 20);

        /// <summary>
        /// Horizontal pixels per timeline frame. It is static and changed by Shift plus the scroll
        /// wheel, so every conversion between mouse X and frame number must read it at the time of
        /// use.
        /// </summary>
        public static int SINGLE_TIME_WIDTH = 5;
        /// <summary>
        /// Top-left of the row area in screen pixels. It is static, and the constructor overwrites
        /// its Y with 770, so every instance shares the same layout.
        /// </summary>
        private static Point startloc = new Point(150, 400);
        /// <summary>
        /// Row height in pixels, changed by Ctrl plus the scroll wheel and never allowed below
        /// MIN_ROW_HEIGHT; rows are laid out ROW_HEIGHT_WITH_GAP apart.
        /// </summary>
        public static int ROW_HEIGHT = 20;
        private int MIN_ROW_HEIGHT = 8;
        private TimelineView parent;
        /// <summary>
        /// Index of the first row shown at the top of the timeline. Scrolling keeps it between 0
        /// and rows.Count minus ONSCREEN_ROWS.
        /// </summary>
        private int rowOffset;
        /// <summary>
        /// Number of rows that fit under startloc. TimelineEditUpdate recomputes it each edit frame
        /// from the window height, so this starting value only matters before the first edit
        /// update.
        /// </summary>
        private int ONSCREEN_ROWS = 10;


        //edit events
        private bool scrubbing;
        /// <summary>
        /// Event currently being edited. TimelineEditUpdate clears it at the start of each
        /// non-scrubbing frame and sets it again from whichever row still reports a selection, so
        /// it never outlives the row's own selection.
        /// </summary>
        private KeyEvent selectedEvent = null;
        private bool HideTimeline;
        private bool ShowHeightSettings;
        /// <summary>
        /// Index into cutsceneData.rows of the row that holds selectedEvent; SelectedRow turns it
        /// into the row, or null when it is out of range, for example after a row is deleted.
        /// </summary>
        private int selectedRow;
        /// <summary>
        /// Vertical step between rows. With the default ROW_HEIGHT of 20 this is 25 px.
        /// </summary>
        public static int ROW_HEIGHT_WITH_GAP => ROW_HEIGHT + 5;
        private TimelineRow SelectedRow
        {
            get
            {
                if (selectedRow >= 0 && selectedRow < cutsceneData.rows.Count)
                {
                    return cutsceneData.rows[selectedRow];
                }
                return null;
            }
        }

        /// <summary>
        /// Maps each AnimationState name to its numeric value, so the Anim dropdown's text option
        /// can be turned back into the AnimID stored on a character event.
        /// </summary>
        private Dictionary<string, int> AnimationStateLookup;


        /// <summary>
        /// Reads through to the parent on every access, so a load that replaces the parent's data
        /// is picked up without rebinding anything here.
        /// </summary>
        private CutsceneData cutsceneData
        {
            get
            {
                return parent.cutsceneData;
            }
        }

        private int playingTime
        {
            get
            {
                return parent.playingTime;
            }
            set
            {
                parent.playingTime = value;
            }
        }

        /// <summary>
        /// First frame shown at the left edge of the row area (the horizontal scroll position). It
        /// is stored on the parent, like playingTime.
        /// </summary>
        private int timelineRowTime
        {
            get
            {
                return parent.timelineRowTime;
            }
            set
            {
                parent.timelineRowTime = value;
            }
        }

        private GUIControlToggle textToggle;
        private GUIControlDropdown specialKeyDropdown;
        private GUIControlDropdown CharacterAnimDropdown;
        private GUIControlDropdown SimCharacterDropdown;
        private GUIControlDropdown AnimDropdown;
        private GUIControlDropdown FacingDropdown;
        private GUIControlTextBox NameEdit;
        private GUIControlPositionEdit StartPositionEdit;
        private GUIControlPositionEdit EndPositionEdit;
        private GUIControlTextBox HeightCutoff;

        private GUIControlSlider DurationSlider;
        private GUIControlSlider StartSlider;
        private GUIControlSlider EndSlider;
        private GUIControlSlider FrameCountSlider;
        private GUIControlSlider FrameRateSlider;
        private GUIControlSlider TimeOfDaySlider;
        private GUIControlSlider ScreenShakeSlider;
        private GUIControlSlider RainSlider;
        private GUIControlSlider SnowSlider;
        private GUIControlSlider WindSlider;
        private GUIControlSlider FogSlider;
        private GUIControlSlider SunSlider;
        private GUIControlSlider OvercastSlider;
        private GUIControlCheckbox WeatherSnapCheckBox;
        private GUIControlCheckbox WeatherRevertToDefaultOnEnd;
        private GUIControlCheckbox UseCameraPosition;
        private GUIControlCheckbox LastFrameHeld;
        private GUIControlCheckbox PauseOnText;
        private GUIControlCheckbox PauseOnTextDoNotSkipForward;
        private GUIControlCheckbox JoinDialogueBoxToNext;
        private GUIControlCheckbox AudioLoop;
        private GUIControlCheckbox StartAtLastEnd;
        private GUIControlCheckbox StartAtWorldPos;
        private GUIControlCheckbox EndAtWorldPos;
        private GUIControlCheckbox PlayerEntityPosition;
        private GUIControlCheckbox EndAtDefaultCamera;
        private GUIControlCheckbox StartAtDefaultCamera;
        private GUIControlSlider AudioFadeIn;
        private GUIControlSlider AudioFadeOut;

        private GUIControlButton SpriteChoiceButton;
        private GUIControlCounter counter;
        private GUIControlDropdown NameDropdown;
        private GUIControlDropdown FadeTypeDropdown;
        private GUIControlDropdown ScreenEffectModeDropdown;
        private GUIControlDropdown InterpolateDropDown;
        private GUIControlButton SaveButton;
        private GUIControlButton EditButton;
        private GUIControlButton LoadButton;
        private GUIControlCheckbox LeavePlayerBasedOnCutscene;
        private GUIControlCheckbox LeaveNPCsBasedOnCutscene;

        private GUIControlButton TextEditButton;
        private GUIControlButton HelpButton;
        private GUIControlSlider ScaleSlider;
        private GUIControlButton ScaleButton;
        /// <summary>
        /// Controls currently shown in the side panel for the selected event. SetEditPanel rebuilds
        /// this list; Update, Draw and ResolutionChange only walk it.
        /// </summary>
        List<GUIControlBase> EventEditControls = new List<GUIControlBase>();
        private GUIControlSlider EventDurationSlider;
        private GUIControlSlider InsertFrameSlider;
        private GUIControlButton InsertButton;
        private GUIControlButton MatchLastButton;
        private GUIControlButton MatchStartButton;
        private GUIControlButton AddPropRowButton;
        private GUIControlButton AddSFXRow;
        private GUIControlCheckbox UseEffects;
        private GUIControlCheckbox ShowCharacters;
        private GUIControlCheckbox ShowProps;
        private IntVariable ScaleVariable;
        private IntVariable InsertFrameVariable;
        /// <summary>
        /// When set, this editor mode takes over Update and DrawOverlay entirely until it reports
        /// Finished.
        /// </summary>
        private EditorMode tempEditorMode;
        /// <summary>
        /// World point at the centre of the game view, refreshed every update. The Set buttons of
        /// the start and end position widgets copy it into the selected event.
        /// </summary>
        public Point CurrentPositionToSet;
        /// <summary>
        /// True while the cutsceneData is being played back. Space toggles it, and while it is true
        /// the rows take no edit input and the side panels are not drawn.
        /// </summary>
        internal bool Playing;

        /// <summary>
        /// Row under the mouse, found by the last DrawOverlay call, or -1. Update uses it for
        /// whole-row nudging, Insert and Delete.
        /// </summary>
        private int mouseOverRow = -1;
        /// <summary>
        /// Builds every control once and wires each control to its callback. Many controls share
        /// the same rectangle because SetEditPanel repositions whichever ones it shows; only the
        /// fixed controls at x=1300 keep the spot given here.
        /// </summary>
        public TimelineEdit(TimelineView view)
        {
            parent = view;

            //edit events
            CharacterAnimDropdown = new GUIControlDropdown(new Rectangle(GetEditPanelX() + 5, 20, 200, 30), "Character", CharacterManager.GetSortedCharacterNameArray(true), 0, -1);
            CharacterAnimDropdown.ChangedIndex = ChangedCharacterAnim;
            CharacterAnimDropdown.RightClicked = PickCharacterAnim;

            FacingDropdown = new GUIControlDropdown(new Rectangle(1300, 490, 200, 30), "End Facing", GetFacingChoices(), 0, -1);
            FacingDropdown.ChangedIndex = ChangedFacing;

            SimCharacterDropdown = new GUIControlDropdown(new Rectangle(GetEditPanelX() + 5, 20, 200, 30), "Character", SimManager.GetPermanentNPCs(), 0, -1);
            SimCharacterDropdown.ChangedIndex = ChangedCharacter;
            SimCharacterDropdown.RightClicked = PickCharacter;

            specialKeyDropdown = new GUIControlDropdown(new Rectangle(GetEditPanelX() + 5, 20, 200, 30), "Special", GetSpecialKeyChoices(), 0, -1);
            specialKeyDropdown.ChangedIndex = ChangedSpecialKey;

            AnimDropdown = new GUIControlDropdown(new Rectangle(GetEditPanelX() + 5, 20, 200, 30), "Anim", new string[] { "" }, 0, -1);
            AnimDropdown.ChangedIndex = ChangedAnim;

            textToggle = new GUIControlToggle(new Rectangle(GetEditPanelX() + 5, 20, 200, 30), "", new List<string> { "Text", "Special" }, 100, true);
            textToggle.selectedChanged = ChangedTextType;

            NameEdit = new GUIControlTextBox(new Rectangle(GetEditPanelX() + 5, 20, 200, 30), "", false);
            NameEdit.NameChanged = ChangedName;
            NameEdit.TextLimit = 300;

            SaveButton = new GUIControlButton(new Rectangle(1300, 130, 100, 20), "Save", Save);
            EditButton = new GUIControlButton(new Rectangle(1300, 160, 100, 20), "Edit", EditName);

            // The Load dropdown lists the files in the Cutscenes data folder, without extensions,
            // as they are when the editor is built; a cutscene saved later does not appear in this
            // list until a new TimelineEdit is created.
            string[] filenames = Directory.GetFiles(Path.Combine(BaseGame.DataPath, "Cutscenes"));
            List<string> namelist = new List<string>();
            for (int i = 0; i < filenames.Length; i++)
            {
                namelist.Add(Path.GetFileNameWithoutExtension(filenames[i]));
            }
            NameDropdown = new GUIControlDropdown(new Rectangle(1300, 190, 200, 30), "Name", namelist.ToArray(), 0, -1);
            LoadButton = new GUIControlButton(new Rectangle(1510, 190, 100, 20), "Load", Load);
            MatchLastButton = new GUIControlButton(new Rectangle(GetEditPanelX() - 180, 220, 60, 20), "Match Last", MatchLast);
            MatchStartButton = new GUIControlButton(new Rectangle(GetEditPanelX() - 180, 220, 60, 20), "Match Start", MatchStart);
            // Scale percentage applied by the Apply button: default 100, range 10 to 1000, step
            // 10.
            ScaleVariable = new IntVariable(100, 10, 1000, 10, "{0}%");
            ScaleSlider = new GUIControlSlider(new Rectangle(1300, 220, 200, 25), 20, "Scale", ScaleVariable);
            ScaleButton = new GUIControlButton(new Rectangle(1550, 220, 50, 20), "Apply", Scale);

            // The checkbox starts from the current cutsceneData's flag; Load re-syncs it after a
            // different cutscene is loaded.
            LeavePlayerBasedOnCutscene = new GUIControlCheckbox(new Rectangle(1300, 280, 200, 25), "Adjust player to cutscene pos", cutsceneData.LeavePlayerAtPositionAfter, false, Color.White, SetLeavePlayerPosition);

            // Number of frames the Insert button pushes in at the playhead: 0 to 100, step 1.
            InsertFrameVariable = new IntVariable(0, 0, 100, 1);
            InsertFrameSlider = new GUIControlSlider(new Rectangle(1300, 315, 200, 25), 20, "Frames to Insert", InsertFrameVariable);
            InsertButton = new GUIControlButton(new Rectangle(1550, 315, 50, 20), "Apply", InsertFrames);

            UseCameraPosition = new GUIControlCheckbox(new Rectangle(1300, 340, 200, 25), "Camera", cutsceneData.LeavePlayerAtPositionAfter, false, Color.White);
            UseEffects = new GUIControlCheckbox(new Rectangle(1300, 365, 200, 25), "Effects", true, false, Color.White);
            ShowCharacters = new GUIControlCheckbox(new Rectangle(1300, 390, 200, 25), "Characters", true, false, Color.White);
            ShowProps = new GUIControlCheckbox(new Rectangle(1300, 415, 200, 25), "Props", true, false, Color.White);
            AddPropRowButton = new GUIControlButton(new Rectangle(1300, 440, 100, 20), "Add Prop Row", AddPropRow);
            AddSFXRow = new GUIControlButton(new Rectangle(1300, 465, 100, 20), "Add SFX Row", AddSoundRow);

            StartPositionEdit = new GUIControlPositionEdit(new Rectangle(1550, 315, 200, 20), "Start pos", SetPosition, UseWidgetPosition);
            EndPositionEdit = new GUIControlPositionEdit(new Rectangle(1550, 315, 200, 20), "End pos", SetPositionEnd, UseWidgetPositionEnd);
            HeightCutoff = new GUIControlTextBox(new Rectangle(1550, 315, 200, 20), "Height Cutoff", true, true);
            HeightCutoff.NameChanged = ChangedHeight;


            TextEditButton = new GUIControlButton(new Rectangle(GetEditPanelX() - 180, 20, 160, 20), "Edit Text", EditText);
            // Slider units are tens of minutes: SetTime multiplies by 10, so the maximum of 144
            // gives 1440 minutes, and a value of 90 sets the day time to 900 minutes. The minimum
            // of -1 is ignored by SetTime.
            TimeOfDaySlider = new GUIControlSlider(new Rectangle(1300, 250, 150, 25), 20, "Time", new IntVariable(GameStatePlayGame.TimeOfDay * (int)GameStatePlayGame.GetMinutesPassed(), -1, 144, 10), false, TextAlignment.LEFT, SetTime);

            // Total cutscene length in frames: 60 to 3000, step 10. InsertFrames and Load push the
            // data's duration back into this slider.
            DurationSlider = new GUIControlSlider(new Rectangle(1300, 20, 100, 25), 20, "Length", new IntVariable(100, 60, 3000, 10), false, TextAlignment.LEFT, SetDuration);


            FrameCountSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "FrameCount", new IntVariable(8, 0, 50, 1), false, TextAlignment.LEFT, SetFrameCount);


            FrameRateSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "FrameRate", new IntVariable(8, 0, 200, 1), false, TextAlignment.LEFT, SetFrameRate);

            ScreenShakeSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "Shake", new IntVariable(0, 0, 10, 1), false, TextAlignment.LEFT, SetScreenShake);

            AudioFadeIn = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "Fade In", new IntVariable(0, 0, 10, 1, "{0}s"), false, TextAlignment.LEFT, SetFadeIn);

            AudioFadeOut = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "Fade In", new IntVariable(0, 0, 10, 1, "{0}s"), false, TextAlignment.LEFT, SetFadeOut);

            AudioLoop = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Loop", false, false, Color.White, SetLooping);

            StartAtLastEnd = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Continue prev.", false, false, Color.White, SetOverrideStartToPrevEnd);

            EndAtDefaultCamera = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "End at default", false, false, Color.White, SetOverrideEndToDefault);

            StartAtDefaultCamera = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Start at default", false, false, Color.White, SetOverrideStartToDefault);

            StartAtWorldPos = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Start at world pos", false, false, Color.White, SetStartAtWorldPos);

            EndAtWorldPos = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "End at world pos", false, false, Color.White, SetEndAtWorldPos);

            PlayerEntityPosition = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Set player entity pos", false, false, Color.White, SetPlayerEntityPosition);

            WeatherSnapCheckBox = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Instant", false, false, Color.White, SetWeatherSnap);
            WeatherRevertToDefaultOnEnd = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Revert Afterwards", false, false, Color.White, SetWeatherRevertToDefaultOnEnd);
            RainSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "Rain", new IntVariable(0, 0, 100, 1, "{0}%"), false, TextAlignment.LEFT, SetRain);
            SnowSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "Snow", new IntVariable(0, 0, 100, 1, "{0}%"), false, TextAlignment.LEFT, SetSnow);
            FogSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "Fog", new IntVariable(0, 0, 100, 1, "{0}%"), false, TextAlignment.LEFT, SetFog);
            WindSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "Wind", new IntVariable(0, 0, 100, 1, "{0}%"), false, TextAlignment.LEFT, SetWind);
            SunSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "Sun", new IntVariable(0, 0, 100, 1, "{0}%"), false, TextAlignment.LEFT, SetSun);
            OvercastSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 100, 30), 20, "Cloud", new IntVariable(0, 0, 100, 1, "{0}%"), false, TextAlignment.LEFT, SetOvercast);

            LastFrameHeld = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Hold Last Frame", false, false, Color.White, SetLastHeld);

            PauseOnText = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Pause On Text", false, false, Color.White, SetPauseOnText);

            PauseOnTextDoNotSkipForward = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "PoT do not skip forwards", false, false, Color.White, SetPauseOnTextDoNotSkipForwards);

            JoinDialogueBoxToNext = new GUIControlCheckbox(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Join dialogue box to next", false, false, Color.White, SetJoinDialogueBoxToNext);

            SpriteChoiceButton = new GUIControlButton(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Set Sprite", SetSprite);

            counter = new GUIControlCounter(new Rectangle(GetEditPanelX() - 180, 20, 160, 30), "Layer", 1, 0, 4);
            counter.ChangedIndex = ChangedCounter;

            // Walks enum values 0 through 95 and keys each by its ToString name. A value with no
            // named member would be keyed by its number text, and two equal names would make Add
            // throw.
            AnimationStateLookup = new Dictionary<string, int>();
            for (int i = 0; i < 96; i++)
            {
                AnimationStateLookup.Add(((AnimationState)i).ToString(), i);
            }

            // Length of the selected event, 1 to 400 frames. It is always the first control in the
            // side panel.
            EventDurationSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 200, 30), 20, "Duration", new IntVariable(8, 1, 400, 1), false, TextAlignment.LEFT, SetEventDuration);
            // Start and end sliders hold alpha values from 0 to 1 for screen-effect events;
            // SetEditPanel writes the event's values straight into these variables.
            FloatVariable temp = new FloatVariable(1f, 0f, 1f, 1f, 2, "{0}");
            StartSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 200, 30), 20, "Start", temp, false, TextAlignment.LEFT, SetStartValue);
            FloatVariable temp1 = new FloatVariable(1f, 0f, 1f, 1f, 2, "{0}");
            EndSlider = new GUIControlSlider(new Rectangle(GetEditPanelX() - 180, 20, 200, 30), 20, "End", temp1, false, TextAlignment.LEFT, SetEndValue);
            FadeTypeDropdown = new GUIControlDropdown(new Rectangle(GetEditPanelX() - 180, 20, 200, 30), "Screen Effect", UtilityFunctions.GetEnumValues(typeof(CutsceneScreenEffect)), 0, -1);
            FadeTypeDropdown.ChangedIndex = ChangedFadeType;

            ScreenEffectModeDropdown = new GUIControlDropdown(new Rectangle(GetEditPanelX() - 180, 20, 200, 30), "Mode", UtilityFunctions.GetEnumValues(typeof(CutsceneScreenEffectMode)), 0, -1);
            ScreenEffectModeDropdown.ChangedIndex = ChangedScreenEffectMode;

            InterpolateDropDown = new GUIControlDropdown(new Rectangle(GetEditPanelX() - 180, 20, 200, 30), "Interpolate", UtilityFunctions.GetEnumValues(typeof(CutsceneData.Interpolates)), 0, -1);
            InterpolateDropDown.ChangedIndex = ChangedInterpolate;

            // Moves the row area down to y=770 for every instance, because startloc is static; the
            // scrub marker and the edit panel's tile box are derived from this value.
            startloc.Y = 770;
        }

        /// <summary>
        /// Dropdown index order matches GetFacingChoices: 0 Left (-1,0), 1 Right (1,0), 2 Up
        /// (0,-1), 3 Down (0,1). Y is negative for up, as in screen space. Any other index leaves
        /// the facing unchanged.
        /// </summary>
        private void ChangedFacing(int newfacing)
        {
            switch (newfacing)
            {
                case 0:
                    cutsceneData.PlayerEndFacing = new Vector2(-1, 0);
                    break;
                case 1:
                    cutsceneData.PlayerEndFacing = new Vector2(1, 0);
                    break;
                case 2:
                    cutsceneData.PlayerEndFacing = new Vector2(0, -1);
                    break;
                case 3:
                    cutsceneData.PlayerEndFacing = new Vector2(0, 1);
                    break;
            }
        }

        /// <summary>
        /// Inverse of ChangedFacing, used when a cutscene is loaded. A facing that is not one of
        /// the three exact unit vectors checked first, including (0,0), is reported as index 3
        /// (Down).
        /// </summary>
        private int GetFacing()
        {
            if (cutsceneData.PlayerEndFacing.X == -1 && cutsceneData.PlayerEndFacing.Y == 0)
            {
                return 0;
            }
            if (cutsceneData.PlayerEndFacing.X == 1 && cutsceneData.PlayerEndFacing.Y == 0)
            {
                return 1;
            }
            if (cutsceneData.PlayerEndFacing.X == 0 && cutsceneData.PlayerEndFacing.Y == -1)
            {
                return 2;
            }
            return 3;
        }

        private string[] GetFacingChoices()
        {
            return new string[] { "Left", "Right", "Up", "Down" };
        }

        private string[] GetSpecialKeyChoices()
        {
            return new string[] { "PickupEvent", "SummertideChoice", "Competition6to4", "Competition3to1", "CompetitionReward", "GrandmasterChat", "Wedding", "SummertideBlow" };
        }

        /// <summary>
        /// The dropdown's text, not its index, is stored as the special event's TextKey. A
        /// non-special event ignores the change.
        /// </summary>
        private void ChangedSpecialKey(int obj)
        {
            if (selectedEvent is SpecialKeyEvent sk)
            {
                sk.TextKey = specialKeyDropdown.CurrentOption;
            }
        }

        /// <summary>
        /// Rebuilds the side panel for the selected row's type. It reads rows[selectedRow]
        /// directly, so it expects selectedRow to be a valid index when the toggle fires.
        /// </summary>
        private void ChangedTextType()
        {
            SetEditPanel(cutsceneData.rows[selectedRow].associatedData.GetRowType());
        }

        /// <summary>
        /// Before writing, rows are ordered by time, the current map ID is stamped on the data, and
        /// a new UID is allocated only while the UID is still -1, so re-saving keeps the ID. The
        /// file is DataPath/Cutscenes/&lt;name&gt;.xml, written with indentation, and any existing
        /// file of that name is replaced.
        /// </summary>
        public void SaveCutscene(string name)
        {
            cutsceneData.OrderRowsByTime();
            cutsceneData.MapID = GameStatePlayGame.GetCurrentMapID();
            if (cutsceneData.UID == -1)
            {
                cutsceneData.UID = CutsceneData.GetNewCutsceneID();
            }
            parent.CutsceneName = name;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            string path = Path.Combine(BaseGame.DataPath, "Cutscenes", name + ".xml");
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                TimelineView.deserializer.Serialize(writer, cutsceneData);
            }

            BaseGame.AddBanner("Saving Cutscene " + name + "!");
        }

        /// <summary>
        /// Modes are tried in order, and each one that is active consumes the frame: a temporary
        /// editor, then cutscene renaming, then typing into NameEdit, and only then normal editing
        /// or playback. Because of the early returns, Space only toggles playback when none of the
        /// first three is active.
        /// </summary>
        internal void Update()
        {
            if (tempEditorMode != null)
            {
                tempEditorMode.Update();
                if (tempEditorMode.Finished)
                {
                    tempEditorMode.Cleanup();
                    // When a temporary editor such as the text editor closes, a text event that is
                    // currently drawn re-reads its text, so edits show up without reloading.
                    if (selectedEvent is TextDynamicKeyEvent td && td.ShouldDrawText(parent.WaitingForAcceptOnTextOrUI))
                    {
                        td.RefreshText();
                    }
                    tempEditorMode = null;
                }
                return;
            }

            if (editCutsceneName)
            {
                enterName.Update();
                if (enterName.ReadyToGo)
                {
                    parent.CutsceneName = enterName.currentName;
                    editCutsceneName = false;
                }
                return;
            }

            //update name editing
            if (NameEdit.EnterNameMode)
            {
                NameEdit.Update();
                return;
            }
            // Recomputed every frame so the position widgets can compare their stored values
            // against the current view centre.
            CurrentPositionToSet = GetMidPointOfGameResolutionForCamera();
            StartPositionEdit.CurrentPositionToCompare(CurrentPositionToSet);
            EndPositionEdit.CurrentPositionToCompare(CurrentPositionToSet);
            if (!Playing)
            {
                TimelineEditUpdate();
            }
            else
            {
                parent.HandleCutscenePlaying();
                // During playback, a single click on the scrub strip jumps the playhead to the
                // clicked frame (clamped at 0). Unlike edit mode, this does not start a drag.
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed && BaseGame.mouseInput.MousePosition.Y >= scrubMarker.Y && BaseGame.mouseInput.MousePosition.Y <= scrubMarker.Bottom && BaseGame.mouseInput.MousePosition.X >= Math.Min(startloc.X, scrubMarker.X))
                {
                    int time = GetTime();
                    playingTime = Math.Max(0, time);
                    RefreshScene();
                }
            }

            if (BaseGame.WasKeyPressed(Keys.Space))
            {
                Playing = !Playing;
            }
        }

        /// <summary>
        /// Rebuilds the scene at playingTime. The parent is told to drive the camera from the
        /// timeline unless the Camera checkbox is ticked.
        /// </summary>
        private void RefreshScene()
        {
            parent.RefreshSceneToCurrentFrame(!UseCameraPosition.Checked);
        }

        /// <summary>
        /// Handles one editing frame. It runs row hit-testing and selection, then the side panel
        /// and fixed controls, then mouse panning and zooming over the timeline, then keyboard
        /// edits of the selected event or hovered row, and last the global hotkeys. The hotkeys are
        /// skipped while text is being typed.
        /// </summary>
        private void TimelineEditUpdate()
        {
            Point pointstart = startloc;
            // Selection is not recomputed while the playhead is being dragged, so dragging across
            // rows does not change the selected event.
            if (!scrubbing)
            {
                KeyEvent prevevent = selectedEvent;
                selectedEvent = null;
                bool hasMoved = false;
                // Rows that fit between startloc.Y and the window bottom, minus one. For example,
                // a 1080 px window gives (1080 - 770) / 25 - 1 = 11.
                ONSCREEN_ROWS = (BaseGame.GameWindowHeight - startloc.Y) / ROW_HEIGHT_WITH_GAP - 1;
                // Hidden character and prop rows are skipped without advancing Y. DrawOverlay
                // skips the same rows the same way, so each row's hit area lines up with where it
                // is drawn.
                for (int i = rowOffset; i < cutsceneData.rows.Count; i++)
                {
                    if (cutsceneData.rows[i].associatedData.GetRowType() == TimelineRowType.CHARACTER && !ShowCharacters.Checked)
                    {
                        continue;
                    }
                    if (cutsceneData.rows[i].associatedData.GetRowType() == TimelineRowType.PROP && !ShowProps.Checked)
                    {
                        continue;
                    }
                    if (cutsceneData.rows[i].EditUpdate(pointstart.Y, timelineRowTime))
                    {
                        hasMoved = true;
                    }
                    if (cutsceneData.rows[i].selected != null)
                    {
                        // Passes the event from the previous frame so the panel is rebuilt and the
                        // playhead moved only when the selection actually changes.
                        SetSelectedEvent(prevevent, cutsceneData.rows[i].selected, i);
                    }
                    pointstart.Y += ROW_HEIGHT_WITH_GAP;
                }
                if (hasMoved)
                {
                    RefreshScene();
                }
                // Keeps the Duration slider in step with the event's length when the event is
                // resized by dragging or by keys.
                if (selectedEvent != null && selectedEvent.Duration != EventDurationSlider.GetVariableValue())
                {
                    EventDurationSlider.SetVariableValue(selectedEvent.Duration);
                }
            }
            if (selectedEvent != null)
            {
                for (int i = 0; i < EventEditControls.Count; i++)
                {
                    EventEditControls[i].Update();
                }
            }
            NameDropdown.Update();

            // While the Load dropdown has the mouse (for example when its list is open), the
            // controls underneath it get no input, so clicks on the list do not fall through to
            // them.
            if (!NameDropdown.IsMouseInUse())
            {
                TimeOfDaySlider.Update();
                DurationSlider.Update();
                SaveButton.Update();
                EditButton.Update();
                LoadButton.Update();
                LeavePlayerBasedOnCutscene.Update();
                ScaleButton.Update();
                ScaleSlider.Update();
                InsertFrameSlider.Update();
                InsertButton.Update();
                AddPropRowButton.Update();
                AddSFXRow.Update();
                UseEffects.Update();
                ShowCharacters.Update();
                ShowProps.Update();
                UseCameraPosition.Update();
                FacingDropdown.Update();
            }

            // The timeline is under the mouse when the pointer is below the 720 px game view or a
            // temporary editor is open. In that case the right button and the wheel act on the
            // timeline; otherwise they move the game camera.
            if (UsingMouse)
            {
                if (BaseGame.mouseInput.mouseRightPressed)
                {
                    // Dragging right moves the view to earlier frames. The pixel delta is divided
                    // by the frame width before it is applied, so with a width of 5 a 20 px drag
                    // shifts the view by 4 frames, and a drag of under 5 px in one frame shifts
                    // nothing. The view never goes below frame 0.
                    timelineRowTime -= (int)BaseGame.mouseInput.GetPositionChange().X / SINGLE_TIME_WIDTH;
                    if (timelineRowTime < 0)
                    {
                        timelineRowTime = 0;
                    }
                }
                // Wheel up: with Ctrl it makes rows taller (no upper limit), with Shift it widens
                // each frame (zoom in), and with no modifier it scrolls the rows up, stopping at
                // the first row.
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    if (BaseGame.IsCtrlDown())
                    {
                        ROW_HEIGHT += 1;
                    }
                    else if (BaseGame.IsShiftDown())
                    {
                        SINGLE_TIME_WIDTH++;
                    }
                    else
                    {
                        rowOffset -= 1;
                        if (rowOffset < 0)
                        {
                            rowOffset = 0;
                        }
                    }
                }
                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    if (BaseGame.IsCtrlDown())
                    {
                        ROW_HEIGHT -= 1;
                        if (ROW_HEIGHT < MIN_ROW_HEIGHT)
                        {
                            ROW_HEIGHT = MIN_ROW_HEIGHT;
                        }
                    }
                    else if (BaseGame.IsShiftDown())
                    {
                        SINGLE_TIME_WIDTH--;
                        if (SINGLE_TIME_WIDTH < 1)
                        {
                            SINGLE_TIME_WIDTH = 1;
                        }
                    }
                    else
                    {
                        // Scrolling down stops once the last row is at the bottom. For example, 15
                        // rows with 11 on screen cap rowOffset at 4. With fewer rows than fit, it
                        // stays at 0.
                        rowOffset += 1;
                        if (rowOffset > cutsceneData.rows.Count - ONSCREEN_ROWS)
                        {
                            rowOffset = Math.Max(0, cutsceneData.rows.Count - ONSCREEN_ROWS);
                        }
                    }
                }

                if (BaseGame.WasKeyPressed(Keys.Left))
                {
                    playingTime -= 1;
                    if (playingTime < 0)
                    {
                        playingTime = 0;
                    }
                    RefreshScene();
                }

                if (BaseGame.WasKeyPressed(Keys.Right))
                {
                    playingTime += 1;
                    RefreshScene();
                }

                if (BaseGame.WasKeyPressed(Keys.T))
                {
                    // T sets the cutscene length to the frame under the mouse, with a minimum of
                    // 1.
                    cutsceneData.Duration = Math.Max(1, GetTime());
                }
            }
            else
            {
                BaseGame.CheckRightMouseCameraMove(Rectangle.Empty);
                if (SelectedRow != null)
                {
                    // Arrow-key camera movement is only enabled while a camera row is selected, so
                    // the view can be framed for camera keys.
                    if (SelectedRow.associatedData.GetRowType() == TimelineRowType.CAMERA)
                    {
                        BaseGame.CheckKeyCameraMove(Rectangle.Empty);
                    }
                }
            }

            // Comma and period nudge the selected event by one frame: without Shift they move its
            // start, and with Shift they change its duration.
            if (selectedEvent != null && SelectedRow != null)
            {
                if (BaseGame.WasKeyPressed(Keys.OemComma))
                {
                    if (BaseGame.IsShiftDown())
                    {
                        selectedEvent.AdjustDuration(-1);
                    }
                    else
                    {
                        selectedEvent.AdjustStart(-1);
                    }
                }

                if (BaseGame.WasKeyPressed(Keys.OemPeriod))
                {
                    if (BaseGame.IsShiftDown())
                    {
                        selectedEvent.AdjustDuration(1);
                    }
                    else
                    {
                        selectedEvent.AdjustStart(1);
                    }
                }
            }

            if (selectedEvent != null && SelectedRow != null && SelectedRow.associatedData.GetRowType() != TimelineRowType.CAMERA)
            {
                // Step size for keyboard moves: 10 px with Shift, and 2 px otherwise, including
                // with Alt. UseWidgetPosition then rounds odd values up to even.
                int move = BaseGame.IsAltDown() ? 2 : BaseGame.IsShiftDown() ? 10 : 2;
                if (BaseGame.WasKeyPressed(Keys.W))
                {
                    UseWidgetPosition(selectedEvent.GetStartPosition() + new Point(0, -move));
                }
                if (BaseGame.WasKeyPressed(Keys.A))
                {
                    UseWidgetPosition(selectedEvent.GetStartPosition() + new Point(-move, 0));
                }
                if (BaseGame.WasKeyPressed(Keys.S) && !BaseGame.IsCtrlDown() && !BaseGame.IsAltDown())
                {
                    UseWidgetPosition(selectedEvent.GetStartPosition() + new Point(0, move));
                }
                if (BaseGame.WasKeyPressed(Keys.D))
                {
                    UseWidgetPosition(selectedEvent.GetStartPosition() + new Point(move, 0));
                }

                // O toggles whether the Height Cutoff box is added to the prop panel. The change
                // only shows the next time SetEditPanel runs.
                if (BaseGame.WasKeyPressed(Keys.O))
                {
                    ShowHeightSettings = !ShowHeightSettings;
                }

                // I, J, K and L move the end position the same way W, A, S and D move the start
                // position.
                if (BaseGame.WasKeyPressed(Keys.I))
                {
                    UseWidgetPositionEnd(selectedEvent.GetEndPosition() + new Point(0, -move));
                }
                if (BaseGame.WasKeyPressed(Keys.J))
                {
                    UseWidgetPositionEnd(selectedEvent.GetEndPosition() + new Point(-move, 0));
                }
                if (BaseGame.WasKeyPressed(Keys.K))
                {
                    UseWidgetPositionEnd(selectedEvent.GetEndPosition() + new Point(0, move));
                }
                if (BaseGame.WasKeyPressed(Keys.L))
                {
                    UseWidgetPositionEnd(selectedEvent.GetEndPosition() + new Point(move, 0));
                }

                // While the quote key is held, the start (or, with Shift, the end) follows the
                // mouse every frame. With Ctrl, the end is also snapped to the mouse, so start and
                // end land on the same spot.
                if (BaseGame.IsKeyDown(Keys.OemQuotes))
                {
                    if (BaseGame.IsShiftDown())
                    {
                        UseWidgetPositionEnd(BaseGame.MouseRelativePosition.Location);
                    }
                    else
                    {
                        UseWidgetPosition(BaseGame.MouseRelativePosition.Location);
                    }

                    if (BaseGame.IsCtrlDown())
                    {
                        UseWidgetPositionEnd(BaseGame.MouseRelativePosition.Location);
                    }
                }
            }
            else if (selectedEvent != null && SelectedRow != null &&
                     SelectedRow.associatedData.GetRowType() == TimelineRowType.CAMERA)
            {
                // Camera events take the view centre instead of the mouse. TopLeft plus (640, 360)
                // is the middle of the 1280x720 game view, so holding quote captures the current
                // framing.
                if (BaseGame.IsKeyDown(Keys.OemQuotes))
                {
                    if (BaseGame.IsShiftDown())
                    {
                        UseWidgetPositionEnd((BaseGame.camera.TopLeft + new Vector2(640f, 360f)).ToPoint());
                    }
                    else
                    {
                        UseWidgetPosition((BaseGame.camera.TopLeft + new Vector2(640f, 360f)).ToPoint());
                    }

                    if (BaseGame.IsCtrlDown())
                    {
                        UseWidgetPositionEnd((BaseGame.camera.TopLeft + new Vector2(640f, 360f)).ToPoint());
                    }
                }
            }
            else if (mouseOverRow != -1)
            {
                int move = BaseGame.IsAltDown() ? 1 : BaseGame.IsShiftDown() ? 10 : 2;
                if (BaseGame.WasKeyPressed(Keys.W))
                {
                    cutsceneData.rows[mouseOverRow].associatedData.AdjustAllKeyFramePositions(0, -move);
                    RefreshScene();
                }
                if (BaseGame.WasKeyPressed(Keys.A))
                {
                    cutsceneData.rows[mouseOverRow].associatedData.AdjustAllKeyFramePositions(-move, 0);
                    RefreshScene();
                }
                if (BaseGame.WasKeyPressed(Keys.S) && !BaseGame.IsCtrlDown() && !BaseGame.IsAltDown())
                {
                    cutsceneData.rows[mouseOverRow].associatedData.AdjustAllKeyFramePositions(0, move);
                    RefreshScene();
                }
                if (BaseGame.WasKeyPressed(Keys.D))
                {
                    cutsceneData.rows[mouseOverRow].associatedData.AdjustAllKeyFramePositions(move, 0);
                    RefreshScene();
                }
            }

            if (BaseGame.IsInputtingText)
            {
                return;
            }
            if (BaseGame.WasKeyPressed(Keys.V))
            {
                HideTimeline = !HideTimeline;
            }

            // F5 and Ctrl+L both reload the current cutscene from disk, discarding unsaved edits.
            if (BaseGame.WasKeyPressed(Keys.F5))
            {
                parent.LoadCutscene(parent.CutsceneName);
                BaseGame.AddBanner("Loaded cutscene " + parent.CutsceneName);
            }

            if (BaseGame.WasKeyPressed(Keys.S) && BaseGame.IsCtrlDown())
            {
                SaveCutscene(parent.CutsceneName);
            }

            if (BaseGame.WasKeyPressed(Keys.L) && BaseGame.IsCtrlDown())
            {
                parent.LoadCutscene(parent.CutsceneName);
                BaseGame.AddBanner("Loaded cutscene " + parent.CutsceneName);
            }

            // Ctrl+D passes the selected text event to every dynamic text row, including the row
            // it came from. It only applies to dynamic text events.
            if (BaseGame.WasKeyPressed(Keys.D) && BaseGame.IsCtrlDown() && selectedEvent != null)
            {
                if (selectedEvent is TextDynamicKeyEvent)
                {
                    for (int i = 0; i < cutsceneData.rows.Count; i++)
                    {
                        if (cutsceneData.rows[i].associatedData.GetRowType() == TimelineRowType.TEXT_DYNAMIC)
                        {
                            cutsceneData.rows[i].associatedData.DuplicateSelectedEvent(selectedEvent);
                        }
                    }
                }
            }

            if (BaseGame.WasKeyPressed(Keys.Insert) && mouseOverRow != -1)
            {
                cutsceneData.rows[mouseOverRow].associatedData.InsertEventAtRowEnd();
            }

            // M stretches the selected event to the cutscene's total duration. Its start is left
            // as it is.
            if (BaseGame.WasKeyPressed(Keys.M) && selectedEvent != null)
            {
                selectedEvent.Duration = cutsceneData.Duration;
            }

            if (BaseGame.WasKeyPressed(Keys.OemPlus))
            {
                AddPropRow();
            }

            // Alt+W and E add a weather row and a screen-effect row. Each add method refuses when
            // a row of that type already exists.
            if (BaseGame.WasKeyPressed(Keys.W) && BaseGame.IsAltDown())
            {
                AddWeatherRow();
            }

            if (BaseGame.WasKeyPressed(Keys.E))
            {
                AddScreenEffectRow();
            }

            if (BaseGame.WasKeyPressed(Keys.S) && BaseGame.IsAltDown() && !BaseGame.IsCtrlDown())
            {
                AddSoundRow();
            }

            if (BaseGame.WasKeyPressed(Keys.Home))
            {
                timelineRowTime = 0;
                playingTime = 0;
                RefreshScene();
            }

            // A click on the scrub strip starts a drag. While the left button stays down, the
            // playhead follows the mouse each frame, and releasing the button ends the drag.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed && BaseGame.mouseInput.MousePosition.Y >= scrubMarker.Y && BaseGame.mouseInput.MousePosition.Y <= scrubMarker.Bottom && BaseGame.mouseInput.MousePosition.X >= Math.Min(startloc.X, scrubMarker.X))
            {
                scrubbing = true;
            }

            if (scrubbing)
            {
                int time = GetTime();
                playingTime = Math.Max(0, time);
                RefreshScene();
            }

            if (!BaseGame.mouseInput.mouseLeftPressed)
            {
                scrubbing = false;
            }

            // End puts the playhead at the last frame and scrolls so that frame sits at the right
            // edge. For example, a duration of 600 with 346 visible frames gives a left edge of
            // 254, and a duration shorter than the visible span gives 0.
            if (BaseGame.WasKeyPressed(Keys.End))
            {
                timelineRowTime = Math.Max(0, cutsceneData.Duration - GetRowsOnscreen());
                playingTime = cutsceneData.Duration;
                RefreshScene();
            }

            // Delete only removes the hovered row when it has no events left, so its events must
            // be cleared first.
            if (BaseGame.WasKeyPressed(Keys.Delete) && mouseOverRow != -1 && mouseOverRow < cutsceneData.rows.Count && cutsceneData.rows[mouseOverRow].associatedData.HasNoEvents())
            {
                cutsceneData.rows.RemoveAt(mouseOverRow);
            }
        }

        /// <summary>
        /// Rebuilds the side panel for the selected event. The duration slider always comes first,
        /// followed by the controls for the row type, each filled from the event's current values.
        /// The controls are then stacked 40 px apart below y=40. The casts in each case rely on
        /// events in that row type being of the matching KeyEvent subclass. For example, a camera
        /// row must hold CameraKeyEvent and a prop row SpriteAnimKeyEvent.
        /// </summary>
        private void SetEditPanel(TimelineRowType rowtype)
        {
            EventEditControls.Clear();
            EventEditControls.Add(EventDurationSlider);
            EventDurationSlider.SetVariableValue(selectedEvent.Duration);
            switch (rowtype)
            {
                case TimelineRowType.TEXT_PROMPT:
                    EventEditControls.Add(CharacterAnimDropdown);
                    CharacterAnimDropdown.SetCurrentOption(selectedEvent.GetCharacter());
                    break;
                case TimelineRowType.TEXT_DYNAMIC:
                    // A special-key event in a dynamic text row only gets the special dropdown.
                    // The break leaves the switch early, but the shared camera, start-override and
                    // position setup after the switch still runs.
                    if (selectedEvent is SpecialKeyEvent se)
                    {
                        EventEditControls.Add(specialKeyDropdown);
                        specialKeyDropdown.SetCurrentOption(se.TextKey);
                        break;
                    }

                    EventEditControls.Add(SimCharacterDropdown);
                    EventEditControls.Add(NameEdit);
                    EventEditControls.Add(TextEditButton);
                    EventEditControls.Add(PauseOnText);
                    EventEditControls.Add(PauseOnTextDoNotSkipForward);
                    EventEditControls.Add(JoinDialogueBoxToNext);
                    TextDynamicKeyEvent dyans = selectedEvent as TextDynamicKeyEvent;
                    // Falls back to the first option when the event's character is not one of the
                    // permanent NPCs in the list.
                    if (!SimCharacterDropdown.SetCurrentOption(selectedEvent.GetCharacter()))
                    {
                        SimCharacterDropdown.SetCurrentOption(0);
                    }
                    NameEdit.SetName(dyans.OverrideCharacter);
                    PauseOnText.SilentSet(dyans.PauseOnText);
                    PauseOnTextDoNotSkipForward.SilentSet(dyans.PauseOnTextDoNotSkipForward);
                    JoinDialogueBoxToNext.SilentSet(dyans.JoinDialogueBoxToNext);
                    TextEditButton.SetName(dyans.TextKey);
                    break;
                case TimelineRowType.CAMERA:
                    EventEditControls.Add(StartAtLastEnd);
                    EventEditControls.Add(StartAtDefaultCamera);
                    EventEditControls.Add(EndAtDefaultCamera);
                    EventEditControls.Add(StartPositionEdit);
                    EventEditControls.Add(EndPositionEdit);
                    EventEditControls.Add(MatchLastButton);
                    EventEditControls.Add(MatchStartButton);
                    EventEditControls.Add(ScreenShakeSlider);
                    EventEditControls.Add(InterpolateDropDown);
                    CameraKeyEvent cameraevent = selectedEvent as CameraKeyEvent;
                    InterpolateDropDown.SetCurrentOption((int)cameraevent.Interpolate);
                    ScreenShakeSlider.SetVariableValue(cameraevent.Shake);

                    break;
                case TimelineRowType.WEATHER:
                    EventEditControls.Add(WeatherSnapCheckBox);
                    EventEditControls.Add(WeatherRevertToDefaultOnEnd);
                    EventEditControls.Add(RainSlider);
                    EventEditControls.Add(SnowSlider);
                    EventEditControls.Add(SunSlider);
                    EventEditControls.Add(OvercastSlider);
                    EventEditControls.Add(WindSlider);
                    EventEditControls.Add(FogSlider);
                    if (selectedEvent is WeatherKeyEvent weatherkeyevent)
                    {
                        WeatherSnapCheckBox.Checked = weatherkeyevent.Snap;
                        WeatherRevertToDefaultOnEnd.Checked = weatherkeyevent.RevertToDefaultOnEnd;
                        RainSlider.SetVariableValue(weatherkeyevent.Rain);
                        SnowSlider.SetVariableValue(weatherkeyevent.Snow);
                        SunSlider.SetVariableValue(weatherkeyevent.Sun);
                        OvercastSlider.SetVariableValue(weatherkeyevent.Overcast);
                        WindSlider.SetVariableValue(weatherkeyevent.Wind);
                        FogSlider.SetVariableValue(weatherkeyevent.Fog);
                    }
                    break;
                case TimelineRowType.SFX:
                    EventEditControls.Add(NameEdit);
                    EventEditControls.Add(AudioLoop);
                    EventEditControls.Add(AudioFadeIn);
                    EventEditControls.Add(AudioFadeOut);
                    if (selectedEvent is SFXKeyEvent soundkeyevent)
                    {
                        NameEdit.SetName(soundkeyevent.SFXKey);
                        AudioLoop.SilentSet(soundkeyevent.Loop);
                        AudioFadeIn.SetVariableValue(soundkeyevent.FadeIn);
                        AudioFadeOut.SetVariableValue(soundkeyevent.FadeOut);
                    }
                    break;
                case TimelineRowType.CHARACTER:
                    EventEditControls.Add(CharacterAnimDropdown);
                    EventEditControls.Add(AnimDropdown);
                    EventEditControls.Add(StartAtLastEnd);
                    EventEditControls.Add(StartAtWorldPos);
                    EventEditControls.Add(EndAtWorldPos);
                    EventEditControls.Add(PlayerEntityPosition);
                    EventEditControls.Add(StartPositionEdit);
                    EventEditControls.Add(EndPositionEdit);
                    EventEditControls.Add(MatchLastButton);
                    EventEditControls.Add(MatchStartButton);
                    EventEditControls.Add(NameEdit);
                    EventEditControls.Add(counter);
                    // The name box edits the row's character tag rather than a per-event value,
                    // which matches how ChangedName writes it back.
                    TimelineCharacterData data = cutsceneData.rows[selectedRow].associatedData as TimelineCharacterData;
                    if (data != null)
                    {
                        NameEdit.SetName(data.CharacterTag);
                    }

                    CharacterKeyEvent ckk = selectedEvent as CharacterKeyEvent;

                    counter.SetValue(ckk.Layer);
                    CharacterAnimDropdown.SetCurrentOption(selectedEvent.GetCharacter());
                    StartAtWorldPos.Checked = ckk.StartFromLastWorldPos;
                    PlayerEntityPosition.Checked = ckk.SetPlayerEntityPosition;
                    SetAnims();
                    break;
                case TimelineRowType.SCREEN_EFFECT:
                    EventEditControls.Add(StartSlider);
                    EventEditControls.Add(EndSlider);
                    EventEditControls.Add(FadeTypeDropdown);
                    EventEditControls.Add(ScreenEffectModeDropdown);

                    ScreenFadeKeyEvent sk = selectedEvent as ScreenFadeKeyEvent;
                    FloatVariable var = StartSlider.GetVariable() as FloatVariable;
                    var.Value = sk.StartAlpha;
                    var = EndSlider.GetVariable() as FloatVariable;
                    var.Value = sk.EndAlpha;
                    FadeTypeDropdown.SetCurrentOption((int)sk.screeneffect);
                    ScreenEffectModeDropdown.SetCurrentOption((int)sk.mode);
                    break;
                case TimelineRowType.PROP:
                    EventEditControls.Add(FrameCountSlider);
                    EventEditControls.Add(FrameRateSlider);
                    EventEditControls.Add(LastFrameHeld);
                    EventEditControls.Add(StartAtLastEnd);
                    EventEditControls.Add(SpriteChoiceButton);
                    EventEditControls.Add(counter);
                    EventEditControls.Add(InterpolateDropDown);

                    SpriteAnimKeyEvent key = selectedEvent as SpriteAnimKeyEvent;
                    FrameCountSlider.SetVariableValue(key.Frames);
                    FrameRateSlider.SetVariableValue(key.Framerate);
                    LastFrameHeld.SilentSet(key.HoldLastFrame);
                    counter.SetValue(key.Layer);
                    InterpolateDropDown.SetCurrentOption((int)key.Interpolate);
                    NameEdit.SetName(key.AnimTag);
                    // The height box is filled on every rebuild, but it is only shown while
                    // ShowHeightSettings (toggled by O) is on.
                    HeightCutoff.SetName(key.HeightCutoff.ToString());
                    EventEditControls.Add(NameEdit);
                    EventEditControls.Add(StartPositionEdit);
                    EventEditControls.Add(EndPositionEdit);
                    EventEditControls.Add(MatchLastButton);
                    EventEditControls.Add(MatchStartButton);
                    if (ShowHeightSettings)
                    {
                        EventEditControls.Add(HeightCutoff);
                    }
                    break;
            }

            // The default-camera checkboxes are cleared for other row types, so a state left over
            // from a camera event does not carry into the next panel.
            if (rowtype == TimelineRowType.CAMERA)
            {
                StartAtDefaultCamera.SilentSet((selectedEvent as CameraKeyEvent).OverrideStartToDefault, true);
                EndAtDefaultCamera.SilentSet((selectedEvent as CameraKeyEvent).OverrideEndToDefault, true);
            }
            else
            {
                StartAtDefaultCamera.SilentSet(false, true);
                EndAtDefaultCamera.SilentSet(false, true);
            }

            StartAtLastEnd.SilentSet(selectedEvent.OverrideStartToPrevEnd, true);

            // Both position widgets are loaded even when the panel does not contain them;
            // DrawOverlay only draws the start and end markers for widgets present in
            // EventEditControls.
            StartPositionEdit.SetPosition(selectedEvent.GetStartPosition());
            EndPositionEdit.SetPosition(selectedEvent.GetEndPosition());
            for (int i = 0; i < EventEditControls.Count; i++)
            {
                EventEditControls[i].UpdateLocation(GetEditPanelX() + 25, 40 + i * 40);
            }
        }

        /// <summary>
        /// Refuses to open a temporary editor while text is being typed, so the typing is not lost
        /// to a mode switch.
        /// </summary>
        private void SetTempEditorMode(EditorMode tempmode)
        {
            if (BaseGame.IsInputtingText)
            {
                return;
            }
            tempEditorMode = tempmode;
        }

        /// <summary>
        /// Number of frames visible across the row area. For example, a 1920 px window gives (1880
        /// - 150) / 5 = 346 at the default frame width.
        /// </summary>
        internal int GetRowsOnscreen()
        {
            return (END_ON_SCREEN_VIEW - startloc.X) / SINGLE_TIME_WIDTH;
        }

        public static int PANEL_START_Y => startloc.Y;

        /// <summary>
        /// Right edge of the row area, 40 px in from the window edge.
        /// </summary>
        public static int END_ON_SCREEN_VIEW => BaseGame.GameWindowWidth - 40;

        private static int GetEditPanelX()
        {
            return BaseGame.GameWindowWidth - 300;
        }

        /// <summary>
        /// Re-lays out the panel controls against the new window width without rebuilding them from
        /// the event.
        /// </summary>
        internal void ResolutionChange()
        {
            for (int i = 0; i < EventEditControls.Count; i++)
            {
                EventEditControls[i].UpdateLocation(GetEditPanelX() + 25, 40 + i * 40);
            }
        }

        /// <summary>
        /// Records the selection. On a real change it rebuilds the panel and, when the playhead is
        /// outside the event's StartTick to EndTime span, moves the playhead to the event's start
        /// and refreshes the scene so the event is visible.
        /// </summary>
        private void SetSelectedEvent(KeyEvent oldevent, KeyEvent newevent, int i)
        {
            selectedEvent = newevent;
            selectedRow = i;
            if (oldevent != newevent)
            {
                SetEditPanel(cutsceneData.rows[i].associatedData.GetRowType());
                if (playingTime < selectedEvent.StartTick || playingTime > selectedEvent.EndTime)
                {
                    playingTime = selectedEvent.StartTick;
                    RefreshScene();
                }
            }
        }

        /// <summary>
        /// Pushes every row's content back by the slider's frame count at the playhead and extends
        /// the total duration by the same amount. For example, inserting 30 frames into a 600-frame
        /// cutscene at frame 200 leaves a 630-frame cutscene.
        /// </summary>
        private void InsertFrames()
        {
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                cutsceneData.rows[i].InsertFramesAtTime(playingTime, InsertFrameVariable.Value);
            }
            cutsceneData.Duration += InsertFrameVariable.Value;
            DurationSlider.SetVariableValue(cutsceneData.Duration);
        }

        /// <summary>
        /// Moves every key frame in every row by the same offset, then rebuilds the scene once at
        /// the end.
        /// </summary>
        internal void OffsetAll(int xoffset, int yoffset)
        {
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                cutsceneData.rows[i].associatedData.AdjustAllKeyFramePositions(xoffset, yoffset);
            }
            RefreshScene();
        }

        /// <summary>
        /// Copies the event's start to its end, so the event stays in place.
        /// </summary>
        private void MatchStart()
        {
            if (selectedEvent != null)
            {
                UseWidgetPositionEnd(selectedEvent.GetStartPosition());
            }
        }

        /// <summary>
        /// Sets the start of the selected event to the end of the event before it in the same row.
        /// It does nothing when there is no earlier event.
        /// </summary>
        private void MatchLast()
        {


            if (selectedEvent != null && SelectedRow != null)
            {
                KeyEvent service = SelectedRow.GetPreviousEventToSelected();
                if (service != null)
                {
                    UseWidgetPosition(service.GetEndPosition());
                }
            }
        }

        private void SetPauseOnText(bool newval)
        {
            if (selectedEvent is TextDynamicKeyEvent t)
            {
                t.PauseOnText = newval;
            }
        }

        private void SetPauseOnTextDoNotSkipForwards(bool newval)
        {
            if (selectedEvent is TextDynamicKeyEvent t)
            {
                t.PauseOnTextDoNotSkipForward = newval;
            }
        }

        private void SetJoinDialogueBoxToNext(bool newval)
        {
            if (selectedEvent is TextDynamicKeyEvent t)
            {
                t.JoinDialogueBoxToNext = newval;
            }
        }

        /// <summary>
        /// Right-clicking the character dropdown opens a character picker in temporary editor mode.
        /// Only character events respond.
        /// </summary>
        private void PickCharacterAnim()
        {
            if (selectedEvent is CharacterKeyEvent ck)
            {
                tempEditorMode = new CharacterPicker(ck.CharacterID, PickCharacterAnim);
            }
        }

        /// <summary>
        /// The picker returns a permanent sim ID, which is converted to that sim's animation
        /// character ID before it is stored, so it must be a key present in PermanentSimLookup.
        /// </summary>
        private void PickCharacterAnim(int newcharid)
        {

            int animcharid = SimManager.PermanentSimLookup[newcharid].AnimComp.GetCharacterID();
            selectedEvent.SetCharacter(animcharid);
            CharacterAnimDropdown.SetCurrentOption(selectedEvent.GetCharacter());
            SetAnims();
            RefreshScene();
        }

        private void PickCharacter()
        {
            if (selectedEvent is TextDynamicKeyEvent ck)
            {
                tempEditorMode = new CharacterPicker(ck.CharacterID, PickedCharacter);
            }
        }

        /// <summary>
        /// Text events store the picked sim ID directly and show the sim's name in the dropdown.
        /// </summary>
        private void PickedCharacter(int newcharid)
        {
            if (selectedEvent is TextDynamicKeyEvent ck)
            {
                ck.CharacterID = newcharid;
                SimCharacterDropdown.SetCurrentOption(SimManager.PermanentSimLookup[newcharid].Name);
            }
        }

        private void SetLeavePlayerPosition(bool newvalue)
        {
            cutsceneData.LeavePlayerAtPositionAfter = newvalue;
        }

        private void SetTime(int time)
        {
            if (time >= 0)
            {
                GameStatePlayGame.SetDayTimeInMinutes(time * 10);
            }
        }


        /// <summary>
        /// Converts the mouse X position into a frame number. For example, with the view starting
        /// at frame 20, a frame width of 5 and the mouse at x=400, this gives 20 + 250 / 5 = 70.
        /// Left of startloc the result can be negative, and callers clamp it to 0.
        /// </summary>
        private int GetTime()
        {
            int moveover = BaseGame.mouseInput.MousePosition.X - startloc.X;
            return timelineRowTime + moveover / SINGLE_TIME_WIDTH;
        }

        private void Scale()
        {
            ScaleCutscene(ScaleVariable.Value);
        }

        /// <summary>
        /// The panel controls are drawn last to first, so those nearer the top of the panel are
        /// painted over the ones below them.
        /// </summary>
        private void DrawEventEditControls(BaseGame game)
        {
            UI_TileBox tb = new UI_TileBox(new Rectangle(GetEditPanelX(), 10, startloc.Y - 10, scrubMarker.Y - 35), GameStatePlayGame.HiYellowTileBoxSource);
            tb.Draw(game);
            for (int i = EventEditControls.Count - 1; i >= 0; i--)
            {
                EventEditControls[i].Draw(game);
            }
        }

        /// <summary>
        /// Adds a one-frame key at the playhead, at the given location, to every character row that
        /// contains the given character ID. The inner break only stops checking IDs within one row.
        /// </summary>
        internal void AddKeyFrameForCharacter(int selectedCharacter, Point location)
        {
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                TimelineCharacterData ccdata = cutsceneData.rows[i].associatedData as TimelineCharacterData;
                if (ccdata != null)
                {
                    foreach (int id in ccdata.GetCharacterID())
                    {
                        if (id == selectedCharacter)
                        {
                            ccdata.AddCharacter(playingTime, 1, selectedCharacter, location);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the percentage to each event's own Scale, then scales the total duration,
        /// truncating. For example, 600 frames at 150% gives 900, and 333 at 50% gives 166.
        /// </summary>
        internal void ScaleCutscene(int percentScale)
        {
            for (int rowID = 0; rowID < cutsceneData.rows.Count; rowID++)
            {
                IEnumerable<KeyEvent> events = cutsceneData.rows[rowID].associatedData.GetKeyEvents();
                foreach (KeyEvent key in events)
                {
                    key.Scale(percentScale);
                }
            }
            cutsceneData.Duration = (int)(cutsceneData.Duration * percentScale / 100f);
        }

        /// <summary>
        /// Opens a gap at the start by shifting every event's StartTick later and growing the
        /// duration by the same count.
        /// </summary>
        internal void InsertBeginningFrames(int framecount)
        {
            cutsceneData.Duration += framecount;
            for (int rowID = 0; rowID < cutsceneData.rows.Count; rowID++)
            {
                IEnumerable<KeyEvent> events = cutsceneData.rows[rowID].associatedData.GetKeyEvents();
                foreach (KeyEvent key in events)
                {
                    key.StartTick += framecount;
                }
            }
        }

        /// <summary>
        /// Loads the chosen file and then syncs the fixed controls from the new data. For the
        /// cutscene named CookingFayre, a competition with no competitors is started and the
        /// player's entry completed first.
        /// </summary>
        private void Load()
        {
            parent.LoadCutscene(NameDropdown.CurrentOption);
            if (NameDropdown.CurrentOption == "CookingFayre" && AnnualCompetitionManager.BakeOff.CurrentCompetitors.Count == 0)
            {
                AnnualCompetitionManager.BakeOff.Start(null);
                AnnualCompetitionManager.BakeOff.CompletePlayerEntry();
            }
            DurationSlider.SetVariableValue(cutsceneData.Duration);
            LeavePlayerBasedOnCutscene.SilentSet(cutsceneData.LeavePlayerAtPositionAfter);
            FacingDropdown.SetCurrentOption(GetFacing());
        }

        private void EditName()
        {
            enterName.EnterMode(parent.CutsceneName);
            editCutsceneName = true;
        }

        private void Save()
        {
            SaveCutscene(parent.CutsceneName);
        }

        /// <summary>
        /// Switches to the sprite list editor, opening it in the mode matching the event's Expanded
        /// flag and starting from its current sprite. The chosen sprite comes back through
        /// HandleReturnFromSpriteEditor.
        /// </summary>
        private void SetSprite()
        {
            if (selectedEvent is SpriteAnimKeyEvent sp)
            {
                BaseGame.ToggleSpriteListEditorMode();
                BaseGame.spriteListEditor.Setup(sp.Expanded ? SpriteSelectionMode.GENERATED : SpriteSelectionMode.HAND_CREATED, true, sp.StartSpriteID, "Set Sprite for key event");
                GameStateGameModeEditor.returnFromSpriteEditorAction += HandleReturnFromSpriteEditor;
            }
        }

        /// <summary>
        /// Only text events that draw text can be edited. A key is created first when needed, and
        /// the text editor then opens filtered to that key.
        /// </summary>
        private void EditText()
        {
            if (selectedEvent is TextDynamicKeyEvent t && t.ShouldDrawText(false))
            {
                TextEditor editor = new TextEditor();
                CheckTagForText(t);
                editor.SetFilter(t.TextKey);
                SetTempEditorMode(editor);
            }
        }

        private void SetEventDuration(int newvalue)
        {
            if (selectedEvent != null)
            {
                selectedEvent.Duration = newvalue;
            }
        }

        /// <summary>
        /// Gives an unkeyed text event the key cutscene name + "T" + its 1-based position. For
        /// example, the third event of cutscene Intro gets IntroT3. A missing key is then added as
        /// empty English cutscene text, so the text editor has an entry to open.
        /// </summary>
        private void CheckTagForText(TextDynamicKeyEvent dke)
        {
            if (string.IsNullOrEmpty(dke.TextKey))
            {
                dke.TextKey = parent.CutsceneName + "T" + GetIndexOfSelectedText(dke);
            }
            else if (!TextManager.DoesTextExist(dke.TextKey))
            {
                BaseGame.AddBanner("Text key (" + dke.TextKey + ") didn't exist and has been added");
            }
            if (!TextManager.DoesTextExist(dke.TextKey))
            {
                TextManager.AddText("Text_EN_Cutscene", dke.TextKey, "");
            }
        }

        /// <summary>
        /// Searches only the first dynamic text row and counts its events from 1. When the event is
        /// not in that row the result is 0.
        /// </summary>
        private int GetIndexOfSelectedText(TextDynamicKeyEvent dke)
        {
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                if (cutsceneData.rows[i].associatedData.GetRowType() == TimelineRowType.TEXT_DYNAMIC)
                {
                    int index = 1;
                    foreach (KeyEvent s in cutsceneData.rows[i].associatedData.GetKeyEvents())
                    {
                        if (s == dke)
                        {
                            return index;
                        }
                        index++;
                    }
                    return 0;
                }
            }
            return 0;
        }

        private void ChangedFadeType(int obj)
        {
            if (selectedEvent is ScreenFadeKeyEvent sk)
            {
                sk.screeneffect = (CutsceneScreenEffect)obj;
                RefreshScene();
            }
        }

        private void ChangedScreenEffectMode(int obj)
        {

            if (selectedEvent is ScreenFadeKeyEvent sk)
            {
                sk.mode = (CutsceneData.Interpolates)obj;
                RefreshScene();
            }
        }

        /// <summary>
        /// The same dropdown serves camera and prop panels, so it writes to whichever of the two
        /// event types is selected.
        /// </summary>
        private void ChangedInterpolate(int obj)
        {
            if (selectedEvent is CameraKeyEvent sk)
            {
                sk.Interpolate = (CutsceneData.Interpolates)obj;
            }
            if (selectedEvent is SpriteAnimKeyEvent selectedSprite)
            {
                selectedSprite.Interpolate = (CutsceneData.Interpolates)obj;
            }
            RefreshScene();
        }

        /// <summary>
        /// Called when the sprite editor returns. It stores the picked sprite and whether the
        /// editor was in expanded mode, matching the mode SetSprite opened it in.
        /// </summary>
        private void HandleReturnFromSpriteEditor(int sprite)
        {
            if (selectedEvent is SpriteAnimKeyEvent sk)
            {
                sk.StartSpriteID = sprite;
                sk.Expanded = BaseGame.spriteListEditor.IsExpandedSpriteMode();
                RefreshScene();
            }
        }

        private void SetLastHeld(bool obj)
        {
            if (selectedEvent is SpriteAnimKeyEvent sk)
            {
                sk.HoldLastFrame = obj;
            }
        }

        private void SetEndValue(float end)
        {
            if (selectedEvent is ScreenFadeKeyEvent sk)
            {
                sk.EndAlpha = end;
                RefreshScene();
            }
        }

        /// <summary>
        /// The layer counter is shared between prop and character panels and is written to
        /// whichever type is selected.
        /// </summary>
        private void ChangedCounter()
        {
            if (selectedEvent is SpriteAnimKeyEvent sp)
            {
                sp.Layer = counter.CounterValue;
                RefreshScene();
            }
            else if (selectedEvent is CharacterKeyEvent ch)
            {
                ch.Layer = counter.CounterValue;
                RefreshScene();
            }
        }

        internal bool IsCutsceneVisible()
        {
            return tempEditorMode == null;
        }

        private void SetStartValue(float obj)
        {
            if (selectedEvent is ScreenFadeKeyEvent sk)
            {
                sk.StartAlpha = obj;
                RefreshScene();
            }
        }

        /// <summary>
        /// The single name box is written to a different field depending on what is selected.
        /// Checks run in this order: an SFX key, then a prop's animation tag, then the character
        /// tag of the selected row, and last the speaker override of a text event. The row check
        /// comes before the text event check.
        /// </summary>
        private void ChangedName(string newname)
        {
            if (selectedEvent is SFXKeyEvent sfx)
            {
                sfx.SFXKey = newname;
                return;
            }
            if (selectedEvent is SpriteAnimKeyEvent sprite)
            {
                sprite.AnimTag = newname;
                return;
            }
            TimelineCharacterData data = cutsceneData.rows[selectedRow].associatedData as TimelineCharacterData;
            if (data != null)
            {
                data.CharacterTag = newname;
                return;
            }
            if (selectedEvent is TextDynamicKeyEvent nametext)
            {
                nametext.OverrideCharacter = newname;
                return;
            }
        }

        /// <summary>
        /// Text that does not parse as an integer is ignored, and the event keeps its previous
        /// cutoff.
        /// </summary>
        private void ChangedHeight(string newname)
        {
            if (selectedEvent is SpriteAnimKeyEvent sprite)
            {
                if (UtilityFunctions.TryParseInt(newname, out int result))
                {
                    sprite.HeightCutoff = result;
                }
            }
        }

        private void SetPosition()
        {
            UseWidgetPosition(CurrentPositionToSet);
        }

        private void SetPositionEnd()
        {
            UseWidgetPositionEnd(CurrentPositionToSet);
        }

        /// <summary>
        /// Rounds odd coordinates up to even. For example, (101, 50) becomes (102, 50). An odd
        /// negative value gives -1 under C#'s % operator and is left unchanged. Non-camera rows are
        /// redrawn with the timeline driving the camera; camera rows skip the refresh so the view
        /// the position was taken from is not moved.
        /// </summary>
        private void UseWidgetPositionEnd(Point obj)
        {
            if (selectedEvent != null)
            {
                if (obj.X % 2 == 1)
                {
                    obj.X += 1;
                }
                if (obj.Y % 2 == 1)
                {
                    obj.Y += 1;
                }
                selectedEvent.SetEndPosition(obj);
                EndPositionEdit.SetPosition(obj);
                if (SelectedRow.associatedData.GetRowType() != TimelineRowType.CAMERA)
                {
                    parent.RefreshSceneToCurrentFrame(true);
                }
            }
        }

        /// <summary>
        /// Start-position counterpart of UseWidgetPositionEnd, with the same rounding to even
        /// coordinates and the same camera-row exception.
        /// </summary>
        private void UseWidgetPosition(Point obj)
        {
            if (selectedEvent != null)
            {
                if (obj.X % 2 == 1)
                {
                    obj.X += 1;
                }
                if (obj.Y % 2 == 1)
                {
                    obj.Y += 1;
                }
                selectedEvent.SetStartPosition(obj);
                StartPositionEdit.SetPosition(obj);
                if (SelectedRow.associatedData.GetRowType() != TimelineRowType.CAMERA)
                {
                    parent.RefreshSceneToCurrentFrame(true);
                }
            }
        }

        /// <summary>
        /// Centres the game camera on the selected event's start position.
        /// </summary>
        private void GoToPosition()
        {
            if (selectedEvent != null)
            {
                BaseGame.camera.SetNewMidPoint(selectedEvent.GetStartPosition().X, selectedEvent.GetStartPosition().Y);
            }
        }

        private void GoToPositionEnd()
        {
            if (selectedEvent != null)
            {
                BaseGame.camera.SetNewMidPoint(selectedEvent.GetEndPosition().X, selectedEvent.GetEndPosition().Y);
            }
        }

        /// <summary>
        /// Looks up the numeric animation state for the chosen option name. An option missing from
        /// the lookup leaves AnimID unchanged.
        /// </summary>
        private void ChangedAnim(int newvalue)
        {
            if (selectedEvent != null)
            {
                //get animation state and change it here
                if (selectedEvent is CharacterKeyEvent chk)
                {
                    if (AnimationStateLookup.ContainsKey(AnimDropdown.CurrentOption))
                    {
                        chk.AnimID = AnimationStateLookup[AnimDropdown.CurrentOption];
                        RefreshScene();
                    }
                }
            }
        }

        /// <summary>
        /// Maps the dropdown's character name to an ID, stores it on the event, and reloads that
        /// character's animation choices.
        /// </summary>
        private void ChangedCharacterAnim(int newvalue)
        {
            if (selectedEvent != null)
            {
                int id = CharacterManager.GetCharacterID(CharacterAnimDropdown.CurrentOption);
                selectedEvent.SetCharacter(id);
                SetAnims();
                RefreshScene();
            }
        }

        private void ChangedCharacter(int newvalue)
        {
            if (selectedEvent != null)
            {
                int id = SimManager.GetCharacterID(SimCharacterDropdown.CurrentOption);
                selectedEvent.SetCharacter(id);
                SetAnims();
                RefreshScene();
            }
        }

        /// <summary>
        /// Selects the event in whichever row accepts it. A row above the visible range scrolls to
        /// the top, and one below is brought into view by making it the top row.
        /// </summary>
        internal void SelectEvent(KeyEvent associatedEvent)
        {
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                if (cutsceneData.rows[i].SelectKeyEvent(associatedEvent))
                {
                    SetSelectedEvent(selectedEvent, cutsceneData.rows[i].selected, i);
                    if (i < rowOffset)
                    {
                        rowOffset = i;
                    }
                    else if (i > rowOffset + ONSCREEN_ROWS)
                    {
                        rowOffset = i;
                    }
                }
            }
        }

        private void SetDuration(int newduration)
        {
            cutsceneData.Duration = newduration;
        }

        private void SetFrameRate(int obj)
        {
            if (selectedEvent is SpriteAnimKeyEvent sk)
            {
                sk.Framerate = obj;
            }
        }

        private void SetFrameCount(int obj)
        {
            if (selectedEvent is SpriteAnimKeyEvent sk)
            {
                sk.Frames = obj;
            }
        }

        private void SetFadeIn(int obj)
        {
            if (selectedEvent is SFXKeyEvent sk)
            {
               sk.FadeIn = obj;
            }
        }

        private void SetFadeOut(int obj)
        {
            if (selectedEvent is SFXKeyEvent sk)
            {
                sk.FadeOut = obj;
            }
        }
        
        private void SetLooping(bool loop)
        {
            if (selectedEvent is SFXKeyEvent sk)
            {
                sk.Loop = loop;
            }
        }

        /// <summary>
        /// Starting from the last world position excludes continuing from the previous event. While
        /// it is set, the start position widget, its Set button and Match Last are disabled. Other
        /// event types always leave them enabled.
        /// </summary>
        private void SetStartAtWorldPos(bool value)
        {
            if (selectedEvent is CharacterKeyEvent cke)
            {
                if (value)
                {
                    StartAtLastEnd.SilentSet(false, true);
                }
                cke.StartFromLastWorldPos = value;
            }
            else
            {
                value = false;
            }

            MatchLastButton.Active = !value;
            StartPositionEdit.Active = !value;
            StartPositionEdit.setButton.Active = !value;
        }

        /// <summary>
        /// While the event ends at the world position, the end position widget and its Set button
        /// are disabled.
        /// </summary>
        private void SetEndAtWorldPos(bool value)
        {
            if (selectedEvent is CharacterKeyEvent cke)
            {
                cke.EndAtLastWorldPos = value;
            }
            else
            {
                value = false;
            }

            EndPositionEdit.Active = !value;
            EndPositionEdit.setButton.Active = !value;
        }

        private void SetPlayerEntityPosition(bool value)
        {
            if (selectedEvent is CharacterKeyEvent cke)
            {
                cke.SetPlayerEntityPosition = value;
            }
            else
            {
                value = false;
            }
        }

        private void SetWeatherSnap(bool obj)
        {
            if (selectedEvent is WeatherKeyEvent wk)
            {
                wk.Snap = obj;
            }
        }

        private void SetWeatherRevertToDefaultOnEnd(bool obj)
        {

            if (selectedEvent is WeatherKeyEvent wk)
            {
                wk.RevertToDefaultOnEnd = obj;
            }
        }

        private void SetRain(int obj)
        {
            if (selectedEvent is WeatherKeyEvent wk)
            {
                wk.Rain = obj;
            }
        }

        private void SetSnow(int obj)
        {
            if (selectedEvent is WeatherKeyEvent wk)
            {
                wk.Snow = obj;
            }
        }

        private void SetFog(int obj)
        {
            if (selectedEvent is WeatherKeyEvent wk)
            {
                wk.Fog = obj;
            }
        }

        private void SetWind(int obj)
        {
            if (selectedEvent is WeatherKeyEvent wk)
            {
                wk.Wind = obj;
            }
        }

        private void SetSun(int obj)
        {
            if (selectedEvent is WeatherKeyEvent wk)
            {
                wk.Sun = obj;
            }
        }

        private void SetOvercast(int obj)
        {
            if (selectedEvent is WeatherKeyEvent wk)
            {
                wk.Overcast = obj;
            }
        }

        private void SetScreenShake(int obj)
        {
            if (selectedEvent is CameraKeyEvent ck)
            {
                ck.Shake = obj;
            }
        }

        /// <summary>
        /// Continuing from the previous event's end clears the conflicting start option for this
        /// event type: default camera for camera events, or world position for character events. It
        /// also disables start editing. Unlike the other setters, this one dereferences
        /// selectedEvent without a type check.
        /// </summary>
        private void SetOverrideStartToPrevEnd(bool cont)
        {
            if (cont)
            {
                if (selectedEvent is CameraKeyEvent cameraevent)
                {
                    StartAtDefaultCamera.SilentSet(false, true);
                }
            }
            if (cont)
            {
                if (selectedEvent is CharacterKeyEvent characterevent)
                {
                    StartAtWorldPos.SilentSet(false, true);
                }
            }
            selectedEvent.OverrideStartToPrevEnd = cont;
            MatchLastButton.Active = !cont;
            StartPositionEdit.Active = !cont;
            StartPositionEdit.setButton.Active = !cont;
        }

        /// <summary>
        /// Default-camera start and continue-previous are mutually exclusive for camera events.
        /// Both disable start editing, and for other events the controls are re-enabled.
        /// </summary>
        private void SetOverrideStartToDefault(bool startAtDefault)
        {
            if (selectedEvent is CameraKeyEvent ckf)
            {
                if (startAtDefault)
                {
                    StartAtLastEnd.SilentSet(false, true);
                }
                ckf.OverrideStartToDefault = startAtDefault;
            }
            else
            {
                startAtDefault = false;
            }
            MatchLastButton.Active = !startAtDefault;
            StartPositionEdit.Active = !startAtDefault;
            StartPositionEdit.setButton.Active = !startAtDefault;
        }

        /// <summary>
        /// End-side counterpart of SetOverrideStartToDefault; while it is set, the end position
        /// widget and Match Start are disabled.
        /// </summary>
        private void SetOverrideEndToDefault(bool endAtDefault)
        {
            if (selectedEvent is CameraKeyEvent ckf)
            {
                ckf.OverrideEndToDefault = endAtDefault;
            }
            else
            {
                endAtDefault = false;
            }
            MatchStartButton.Active = !endAtDefault;
            EndPositionEdit.Active = !endAtDefault;
            EndPositionEdit.setButton.Active = !endAtDefault;
        }

        /// <summary>
        /// Fills the Anim dropdown with the animations of the character this event would draw, and
        /// selects the one it currently uses.
        /// </summary>
        private void SetAnims()
        {
            if (selectedEvent is CharacterKeyEvent ckf)
            {
                ScreenshotFrozenCharacter screencharacter = ckf.GetCharacterToDraw();
                AnimDropdown.SetChoices(screencharacter.GetAnimChoices());
                AnimDropdown.SetCurrentOption(screencharacter.GetAnimState());
            }
        }

        /// <summary>
        /// Clears the selection in every row before appending, so the new row does not start
        /// alongside a stale selection elsewhere.
        /// </summary>
        internal void AddCharacter(int characterID, Point position)
        {
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                cutsceneData.rows[i].selected = null;
            }
            cutsceneData.rows.Add(new TimelineRow(TimelineRowType.CHARACTER, characterID, position));
        }

        internal void AddPropRow()
        {
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                cutsceneData.rows[i].selected = null;
            }
            cutsceneData.rows.Add(new TimelineRow(TimelineRowType.PROP));
        }

        internal void AddSoundRow()
        {
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                cutsceneData.rows[i].selected = null;
            }
            cutsceneData.rows.Add(new TimelineRow(TimelineRowType.SFX));
        }

        /// <summary>
        /// Allows only one screen-effect row per cutscene; when one exists, nothing changes.
        /// </summary>
        internal void AddScreenEffectRow()
        {
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                if (cutsceneData.rows[i].associatedData.GetRowType() == TimelineRowType.SCREEN_EFFECT)
                {
                    return;
                }
            }
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                cutsceneData.rows[i].selected = null;
            }
            cutsceneData.rows.Add(new TimelineRow(TimelineRowType.SCREEN_EFFECT));
        }

        /// <summary>
        /// Allows only one weather row per cutscene. Selections are cleared while the rows are
        /// scanned, so rows after an existing weather row keep theirs.
        /// </summary>
        internal void AddWeatherRow()
        {
            for (int i = 0; i < cutsceneData.rows.Count; i++)
            {
                cutsceneData.rows[i].selected = null;
                if (cutsceneData.rows[i].associatedData.GetRowType() == TimelineRowType.WEATHER)
                {
                    return;
                }
            }
            cutsceneData.rows.Add(new TimelineRow(TimelineRowType.WEATHER));
        }

        /// <summary>
        /// Draws the editor around the game view. Black masks cover everything right of x=1280 and
        /// below y=720, and the timeline box is drawn under the scrub strip. Then come the rows,
        /// the position markers for the selected event, the fixed controls and the time ruler. The
        /// row loop also records mouseOverRow, and the ruler moves scrubMarker to the playhead;
        /// both are used by the next Update.
        /// </summary>
        internal void DrawOverlay(BaseGame game)
        {
            if (tempEditorMode != null)
            {
                tempEditorMode.DrawOverlay(game);
                return;
            }
            game.DrawColoredRectangle(new Rectangle(1280, 0, BaseGame.GameWindowWidth - 1280, BaseGame.GameWindowHeight), Color.Black);
            game.DrawColoredRectangle(new Rectangle(0, 720, 1920, BaseGame.GameWindowHeight), Color.Black);
            Point pointstart = startloc;
            mouseOverRow = -1;
            // With startloc.Y at 770 and a 20 px marker, the scrub strip spans y=750 to 770, just
            // above the first row.
            scrubMarker.Y = startloc.Y - scrubMarker.Height;
            UI_TileBox tb = new UI_TileBox(new Rectangle(0, scrubMarker.Y - 15, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight - (scrubMarker.Y - 15)), GameStatePlayGame.HiYellowTileBoxSource);
            if (!HideTimeline)
            {
                tb.Draw(game);
                game.DrawRectOutline(Color.Black, new Rectangle(pointstart, new Point(END_ON_SCREEN_VIEW - pointstart.X, ROW_HEIGHT_WITH_GAP * GetOnscreenCount())));
                // Per-frame grid lines are only drawn when each frame is at least 3 px wide, so
                // zooming far out does not fill the area with lines.
                while (pointstart.X < END_ON_SCREEN_VIEW && SINGLE_TIME_WIDTH >= 3)
                {
                    game.DrawLine(Color.LightGray, new Vector2(pointstart.X, startloc.Y), new Vector2(pointstart.X, startloc.Y + GetOnscreenCount() * ROW_HEIGHT_WITH_GAP));
                    pointstart.X += SINGLE_TIME_WIDTH;
                }
                pointstart.X = startloc.X;
                for (int i = 0; i < cutsceneData.rows.Count; i++)
                {
                    // Rows are drawn starting at rowOffset. A row reports, through Draw's return
                    // value, that the mouse is over it, and the last such row drawn becomes
                    // mouseOverRow.
                    int rowtodisplay = i + rowOffset;
                    if (rowtodisplay >= cutsceneData.rows.Count)
                    {
                        break;
                    }
                    if (cutsceneData.rows[rowtodisplay].associatedData.GetRowType() == TimelineRowType.CHARACTER && !ShowCharacters.Checked)
                    {
                        continue;
                    }
                    if (cutsceneData.rows[rowtodisplay].associatedData.GetRowType() == TimelineRowType.PROP && !ShowProps.Checked)
                    {
                        continue;
                    }
                    game.DrawLine(Color.Black, new Vector2(pointstart.X, pointstart.Y), new Vector2(END_ON_SCREEN_VIEW, pointstart.Y));
                    if (cutsceneData.rows[rowtodisplay].Draw(game, pointstart.Y, timelineRowTime, playingTime))
                    {
                        mouseOverRow = rowtodisplay;
                    }
                    pointstart.Y += ROW_HEIGHT_WITH_GAP;
                }

                // Scroll indicators appear above when rows are hidden above, and below when more
                // rows exist than fit and the view is not at the bottom.
                if (rowOffset > 0)
                {
                    UI_Helpers.DrawSpriteIsMouseOver(game, 6205, new Point(80, tb.Location.Y + 10));
                }
                if (rowOffset < cutsceneData.rows.Count - ONSCREEN_ROWS && cutsceneData.rows.Count > ONSCREEN_ROWS)
                {
                    UI_Helpers.DrawSpriteIsMouseOver(game, 6206, new Point(80, tb.Location.Bottom - 40));
                }

                game.DrawLine(Color.Black, new Vector2(pointstart.X, pointstart.Y), new Vector2(END_ON_SCREEN_VIEW, pointstart.Y));
            }

            if (mouseOverRow != -1 && BaseGame.IsCtrlDown())
            {
                game.DrawStyledString("+", BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(0, -30f), TextStyleEnum.BIG_HI_BACK_WHITE, TextAlignment.LEFT);
            }
            game.DrawStyledString(string.Concat("Camera ", BaseGame.CameraWindowRect.Location), new Vector2(1300f, 60f), TextStyleEnum.MED_PLAIN, TextAlignment.LEFT, null);
            game.DrawStyledString("Cutscene: " + parent.CutsceneName, new Vector2(1300f, 90f), TextStyleEnum.MED_PLAIN, TextAlignment.LEFT, null);

            if (selectedEvent != null && !Playing)
            {
                // Start and end markers are drawn in world coordinates minus the camera's
                // top-left, with a gold line between them when they differ. The start marker and
                // line are hidden while the event continues from the previous end.
                if (EventEditControls.Contains(StartPositionEdit) && !StartAtLastEnd.Checked)
                {
                    game.DrawColoredRectangle(new Rectangle(StartPositionEdit.StoredValue - new Point(4) - BaseGame.CameraWindowRect.Location, new Point(8)), Color.Green);
                    game.DrawString("S", new Vector2(StartPositionEdit.StoredValue.X - BaseGame.CameraWindowRect.Location.X, StartPositionEdit.StoredValue.Y - BaseGame.CameraWindowRect.Location.Y - 26), Color.White);
                }

                if (EventEditControls.Contains(EndPositionEdit))
                {
                    game.DrawColoredRectangle(new Rectangle(EndPositionEdit.StoredValue - new Point(4) - BaseGame.CameraWindowRect.Location, new Point(8)), Color.Red);
                    game.DrawString("E", new Vector2(EndPositionEdit.StoredValue.X - BaseGame.CameraWindowRect.Location.X, EndPositionEdit.StoredValue.Y - BaseGame.CameraWindowRect.Location.Y - 26), Color.White);
                    if (EventEditControls.Contains(StartPositionEdit) && StartPositionEdit.StoredValue != EndPositionEdit.StoredValue && !StartAtLastEnd.Checked)
                    {
                        game.DrawLine(Color.Gold, StartPositionEdit.StoredValue.ToVector2() - BaseGame.CameraWindowRect.Location.ToVector2(), EndPositionEdit.StoredValue.ToVector2() - BaseGame.CameraWindowRect.Location.ToVector2(), 2);
                    }
                }
                DrawEventEditControls(game);
            }

            if (!Playing)
            {
                TimeOfDaySlider.Draw(game);
                DurationSlider.Draw(game);
                SaveButton.Draw(game);
                EditButton.Draw(game);
                LoadButton.Draw(game);
                ScaleButton.Draw(game);
                LeavePlayerBasedOnCutscene.Draw(game);
                ScaleSlider.Draw(game);
                InsertFrameSlider.Draw(game);
                InsertButton.Draw(game);
                AddPropRowButton.Draw(game);
                AddSFXRow.Draw(game);
                UseEffects.Draw(game);
                ShowCharacters.Draw(game);
                ShowProps.Draw(game);
                UseCameraPosition.Draw(game);
                FacingDropdown.Draw(game);
                NameDropdown.Draw(game);
            }

            if (editCutsceneName)
            {
                enterName.Draw(game);
            }

            // Walks the visible frames from the left edge. Every 60th frame gets a darker line and
            // a label of the frame divided by 60 (frame 120 is labelled 2). A red line marks the
            // duration, and the playhead line carries the scrub marker; the marker turns gold
            // while hovered or dragged.
            int framecounter = timelineRowTime;
            while (pointstart.X < END_ON_SCREEN_VIEW && !HideTimeline)
            {
                if (framecounter % 60 == 0)
                {
                    game.DrawString("" + framecounter / 60, new Vector2(pointstart.X, startloc.Y + GetOnscreenCount() * ROW_HEIGHT_WITH_GAP + 15), Color.Black, TextAlignment.CENTER);
                    game.DrawLine(Color.Black, new Vector2(pointstart.X, startloc.Y), new Vector2(pointstart.X, startloc.Y + GetOnscreenCount() * ROW_HEIGHT_WITH_GAP));
                }

                if (framecounter == cutsceneData.Duration)
                {
                    game.DrawLine(Color.Red, new Vector2(pointstart.X, startloc.Y), new Vector2(pointstart.X, startloc.Y + GetOnscreenCount() * ROW_HEIGHT_WITH_GAP), 2);
                }
                if (framecounter == playingTime)
                {
                    game.DrawLine(scrubbing ? Color.Black : Color.Pink, new Vector2(pointstart.X, startloc.Y), new Vector2(pointstart.X, startloc.Y + GetOnscreenCount() * ROW_HEIGHT_WITH_GAP), scrubbing ? 4 : 2);
                    scrubMarker.X = pointstart.X - scrubMarker.Width / 2;
                    game.DrawColoredRectangle(scrubMarker, scrubMarker.Intersects(BaseGame.mouseInput.MousePosition) || scrubbing ? Color.Gold : Color.Pink);
                }
                pointstart.X += SINGLE_TIME_WIDTH;
                framecounter++;
            }
            game.DrawStyledString(string.Format("Frame ({0}/{1})", playingTime, cutsceneData.Duration), new Vector2(BaseGame.GameWindowWidth / 2, scrubMarker.Y + 10), TextStyleEnum.MED_PLAIN_WHITE_CRISPBACK, TextAlignment.CENTER);
        }

        /// <summary>
        /// Rows used for drawing heights: the on-screen capacity, or fewer when the cutscene has
        /// fewer rows.
        /// </summary>
        private int GetOnscreenCount()
        {
            return Math.Min(ONSCREEN_ROWS, cutsceneData.rows.Count);
        }

        internal bool IsEscapeKeyHandled()
        {
            return tempEditorMode != null;
        }

        /// <summary>
        /// The mouse is treated as being over the timeline when it is below the 720 px game view,
        /// or whenever a temporary editor is open.
        /// </summary>
        public bool UsingMouse => BaseGame.mouseInput.MousePosition.Y > 720 || tempEditorMode != null;
        public bool ShowEffects => UseEffects.Checked;
        /// <summary>
        /// Converts the camera midpoint to a point relative to the 1280x720 game view by removing
        /// half of the window's extra size. For example, a 1920x1080 window subtracts (320, 180),
        /// so a midpoint of (1000, 600) gives (680, 420).
        /// </summary>
        public static Point GetMidPointOfGameResolutionForCamera()
        {
            return BaseGame.camera.MidPoint.ToPoint() - new Point((BaseGame.GameWindowWidth - 1280) / 2, (BaseGame.GameWindowHeight - 720) / 2);
        }
        /// <summary>
        /// Set by the Edit button and cleared by Update once the name prompt is confirmed; while it
        /// is set, Update only runs the prompt.
        /// </summary>
        private bool editCutsceneName;
    }
}
