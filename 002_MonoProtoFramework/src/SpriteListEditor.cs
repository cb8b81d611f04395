/*
 * Runs an interactive editor over one or more sprite lists. On each call, Update reads keyboard,
 * mouse and gamepad input and changes the selected sprite's rectangle, origin, image or tags, or
 * the list itself. Draw paints the source image and its sprites under the camera, and DrawOverlay
 * paints the text panels, sub-editors and the right-click menu on top. The open sub-mode (menu,
 * tags, tile rects, tile stamps) takes over Update by returning early, and Draw and DrawOverlay
 * test the same flags. The selection is held in two indices, one for hand-made sprites and one for
 * generated ones, which UpdateList mirrors into listForInfo and spriteInfoIdx, so it must run
 * after any change of index or selection mode. AddSpriteList has to be called before any editing
 * path, because nearly all of them read CurrentSpriteList.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using System.Collections.Generic;
using System.IO;

namespace MonoProtoFramework
{
    public class SpriteListEditor
    {
        /// <summary>
        /// Static, so the flag outlives any one editor. Mouse moves and resizes, new sprites,
        /// generated grids, new stamps, finished stamp edits and tile-rect removal set it.
        /// SaveSpriteList clears it, and DrawOverlay shows a red warning while it is set.
        /// </summary>
        public static bool UnsavedChanges = false;
        /// <summary>
        /// Locks a mouse drag into moving or resizing once it starts. This keeps a drag that slides
        /// off or onto the rectangle from switching between the two. EditModeMouseUpdate sets it
        /// back to NONE when the button is released.
        /// </summary>
        private LockMouseMode mouseMode;

        /// <summary>
        /// Chooses which handler runs at the end of Update: EDIT, GENERATE and GOTOSPRITE each have
        /// their own, and any other value goes to SelectModeUpdate. ToggleSelectMode,
        /// ToggleGenerate and the Ctrl+G key change it.
        /// </summary>
        private SpriteListEditMode editMode;

        /// <summary>
        /// The layout Draw uses for the texture and sprites, cycled with M and Shift+M. MAX only
        /// marks the end of the cycle; Update wraps past it back to WHOLE_TEXTURE.
        /// </summary>
        private SpriteListRenderMode mode = SpriteListRenderMode.WHOLE_TEXTURE_AND_ANY;

        /// <summary>
        /// Decides whether selection, navigation, drawing and the info panel work on the list's
        /// hand-made sprites or on its generated (expanded) sprites.
        /// </summary>
        private SpriteSelectionMode selectMode;

        /// <summary>
        /// Toggled with the Y key or gamepad Y. While it is set, Update runs only the menu buttons
        /// and DrawOverlay dims the screen behind them.
        /// </summary>
        private bool showingRightClickMenu;

        /// <summary>
        /// Every list the editor can switch between with the 9 and 0 keys, in the order
        /// AddSpriteList received them.
        /// </summary>
        private List<SpriteList> targetLists;

        /// <summary>
        /// Number entry used in GOTOSPRITE mode. GoToSpriteUpdate parses its text as the sprite
        /// index to jump to.
        /// </summary>
        private GameStateEnterNumber enterNumber = new GameStateEnterNumber();

        /// <summary>
        /// Shows the help panel in DrawOverlay. F1 toggles it.
        /// </summary>
        private bool help;

        /// <summary>
        /// Vertical scroll of the image-name list in DrawOverlay. It moves 40 pixels for each call
        /// that sees a scroll-wheel change.
        /// </summary>
        private int imagelistOffset;

        /// <summary>
        /// Toggled with D outside EDIT mode. While set, Draw spins the current sprite in the middle
        /// of the window instead of drawing the texture view.
        /// </summary>
        private bool rotateDemo;

        /// <summary>
        /// While set, Update hands all input to the tag editor, and Draw is skipped so that
        /// DrawOverlay shows only the tag editor.
        /// </summary>
        private bool tagMode;

        /// <summary>
        /// While set, Update hands input to TileRectModeUpdate and DrawOverlay draws the current
        /// tile rect. Only GoToTileRectMode and SwitchToEditBrush turn it on.
        /// </summary>
        private bool tileRectMode;

        /// <summary>
        /// While set, the tile stamp editor owns input and drawing, until it reports Finished.
        /// </summary>
        private bool tileStampMode;

        /// <summary>
        /// When set, Draw is skipped and DrawOverlay lists every background texture path with a
        /// scroll offset, instead of the normal panels.
        /// </summary>
        private bool imageListMode;

        // Internals for displaying rotating sprite
        private int currentRotation;

        /// <summary>
        /// -1 means no list has been added. In that state CurrentSpriteList cannot be read, and the
        /// guard in Update stops before the first read.
        /// </summary>
        private int currentSpriteListIdx = -1;

        /// <summary>
        /// Index into the current list's tileRects. Set back to -1 when the last tile rect is
        /// removed.
        /// </summary>
        private int currentTileRectIndex = -1;

        /// <summary>
        /// Index into the current list's TileStamps, -1 until one is created or opened by
        /// GoToTileStampMode.
        /// </summary>
        private int currentStampIdx = -1;

        /// <summary>
        /// Created once and reused. GoToTileStampMode calls Setup on it each time stamp mode is
        /// entered.
        /// </summary>
        private TileStampEditor tileStampEditor;

        /// <summary>
        /// Created by the first AddSpriteList, not by the constructor. SetCurrentSpriteIndex and
        /// tag mode need it, so they rely on a list having been added.
        /// </summary>
        private TagEditor tagEditor;

        #region info and display options

        /// <summary>
        /// Shows the info panel in DrawOverlay. F2 toggles it.
        /// </summary>
        private bool info = true;
        /// <summary>
        /// The three buttons for a non-empty selection share their rectangles with the three
        /// no-selection buttons below. They never overlap on screen because RightClickMenuUpdate
        /// and DrawRightClickMenuOptions show only one group at a time.
        /// </summary>
        private GUIControlButton ConvertBrushButton = new GUIControlButton(new Rectangle(80, 60, 300, 30), "Convert to Brush", TextLocation.MiddleMiddle);
        private GUIControlButton ConvertStampButton = new GUIControlButton(new Rectangle(80, 90, 300, 30), "Convert to Stamp", TextLocation.MiddleMiddle);
        private GUIControlButton ClearSelectedButton = new GUIControlButton(new Rectangle(80, 120, 300, 30), "Clear Selected", TextLocation.MiddleMiddle);
        private GUIControlButton TileRectModeButton = new GUIControlButton(new Rectangle(80, 60, 300, 30), "Enter Tilerect Mode", TextLocation.MiddleMiddle);
        private GUIControlButton TileStampModeButton = new GUIControlButton(new Rectangle(80, 90, 300, 30), "Enter Tilestamp Mode", TextLocation.MiddleMiddle);
        private GUIControlButton GenerateTilesButton = new GUIControlButton(new Rectangle(80, 120, 300, 30), "Generate Tiles", TextLocation.MiddleMiddle);
        private GUIControlButton ToggleHandGeneratedButton = new GUIControlButton(new Rectangle(80, 180, 300, 30), "Toggle Manual/Generated Sprites", TextLocation.MiddleMiddle);
        private GUIControlButton EditGenerateButton = new GUIControlButton(new Rectangle(80, 210, 300, 30), "Edit Generate Grid", TextLocation.MiddleMiddle);
        private GUIControlButton EditManualButton = new GUIControlButton(new Rectangle(80, 240, 300, 30), "Edit Manual Sprites", TextLocation.MiddleMiddle);
        /// <summary>
        /// Shown only while tile stamp mode is on, at the same places as the first two no-selection
        /// buttons.
        /// </summary>
        private GUIControlButton ConvertPaletteButton = new GUIControlButton(new Rectangle(80, 60, 300, 30), "Convert to Palette", TextLocation.MiddleMiddle);
        private GUIControlButton OutOfTileStampModeButton = new GUIControlButton(new Rectangle(80, 90, 300, 30), "Out of Tilestamp Mode", TextLocation.MiddleMiddle);
        /// <summary>
        /// Updated and drawn in every menu state, below the other buttons.
        /// </summary>
        private GUIControlButton SaveButton = new GUIControlButton(new Rectangle(80, 150, 300, 30), "Save Changes", TextLocation.MiddleMiddle);

        #endregion info and display options

        #region positions and sizes

        // Generate Sprites info
        private int GenerateWidth = 32;

        /// <summary>
        /// Cell size for grid generation, changed with the arrow keys in GENERATE mode.
        /// GenerateModeKeysUpdate keeps it and GenerateWidth at 1 or more, so Draw's grid divisor
        /// stays positive.
        /// </summary>
        private int GenerateHeight = 32;

        /// <summary>
        /// Holds the tags that every selected sprite shares, built when T opens tag mode with a
        /// selection.
        /// </summary>
        private List<int> tagListForSelectedSprites = new List<int>();

        #endregion positions and sizes

        #region keys

        /// <summary>
        /// Game time in seconds before which the held comma or period keys may not step again. The
        /// start value of -1 lets the first press step at once.
        /// </summary>
        private double heldDelay = -1.0;
        /// <summary>
        /// Repeat interval in seconds for held navigation. At 0.2 a held key steps about five times
        /// a second.
        /// </summary>
        private double HELD_TIME_TILL_MOVE = .2;

        #endregion keys

        /// <summary>
        /// Indices of the selected sprites in the list that listForInfo points at. A set, so
        /// dragging over the same sprite twice adds it only once.
        /// </summary>
        private HashSet<int> allSelectedSprites = new HashSet<int>();

        /// <summary>
        /// Decided when a press begins, so one drag either only adds or only removes sprites.
        /// </summary>
        private bool addingToSelection = true;

        /// <summary>
        /// Counts calls between numpad resize steps in EditModeKeysUpdate. It climbs from 0 to
        /// updateFrequency, then resets and lets one step through, so with 4 a held key resizes on
        /// every fifth call.
        /// </summary>
        private int updateCounter;

        private int updateFrequency = 4;

        /// <summary>
        /// Reused each Draw call in rotate demo to hold the destination rectangle centred in the
        /// window.
        /// </summary>
        private Rectangle centersprite = new Rectangle();

        /// <summary>
        /// The starting background colour. The C-key colour cycle returns to it, and DrawOverlay
        /// switches to black text when it is white.
        /// </summary>
        public Color Backcolor;

        /// <summary>
        /// Index into the current list's hand-made sprites, used in HAND_CREATED mode and by
        /// several paths that always act on hand-made sprites.
        /// </summary>
        public int CurrentSpriteIndex = -1;
        /// <summary>
        /// Set when Enter accepts the selected sprite and closes the editor; whoever opened the
        /// editor reads the choice and clears it.
        /// </summary>
        public bool AcceptedSprite;
        /// <summary>
        /// Added to the X of each sprite made from a selection, e.g. to cut the next frame along.
        /// </summary>
        public int NewSpriteXOffset;
        /// <summary>
        /// What the sprite is being chosen for, shown at the top while choosing.
        /// </summary>
        private string purpose;
        /// <summary>
        /// Index into the current list's expanded sprites, used in GENERATED mode. It is -1 when
        /// the first list has no expanded sprites.
        /// </summary>
        public int CurrentGeneratedSpriteIndex = -1;
        /// <summary>
        /// SelectModeUpdate sets this to the first live sprite on the shown image under the mouse,
        /// and leaves it unchanged when there is none. DrawAllSpritesForImage colours that sprite's
        /// outline.
        /// </summary>
        private int mouseOverSpriteIndex = -1;

        // Internals for getting the information to display
        private SpriteList CurrentSpriteList
        {
            // Indexes targetLists with currentSpriteListIdx. With no list added the index is -1,
            // and List's indexer throws ArgumentOutOfRangeException.
            get
            {
                return targetLists[currentSpriteListIdx];
            }
        }

        /// <summary>
        /// Whichever of the current list's two sprite lists the selection mode picks. Set only by
        /// UpdateList.
        /// </summary>
        private List<Sprite> listForInfo;
        /// <summary>
        /// The selected index into listForInfo, copied from CurrentGeneratedSpriteIndex or
        /// CurrentSpriteIndex by UpdateList.
        /// </summary>
        private int spriteInfoIdx;
        /// <summary>
        /// Pixels between generated cells, changed with K and L and kept at 0 or more.
        /// </summary>
        private int GenerateGap;
        /// <summary>
        /// The stamp most recently built from the selection by GoToTileStampMode, or null if that
        /// build returned nothing.
        /// </summary>
        public TileStamp newstamp;
        /// <summary>
        /// Bounding rectangle of the selection, kept from the last Shift+7 press.
        /// </summary>
        private Rectangle newSpriteSize;

        /// <summary>
        /// Starts with no lists, so the editor is not usable until AddSpriteList runs. It takes the
        /// game's current background as the colour the C cycle returns to.
        /// </summary>
        public SpriteListEditor()
        {
            this.targetLists = new List<SpriteList>();
            this.Backcolor = BaseGame.BackgroundColor;
            this.tileStampEditor = new TileStampEditor();
            SetupButtons();
        }

        /// <summary>
        /// Subscribes each menu button's handler once. The two subscription forms used here are
        /// equivalent in C#, and subscribing again would run a handler twice per click.
        /// </summary>
        private void SetupButtons()
        {
            ConvertBrushButton.Clicked += ConvertBrushButton_Clicked;
            ConvertStampButton.Clicked += ConvertStampButton_Clicked;
            ClearSelectedButton.Clicked += ClearSelectedButton_Clicked;
            TileRectModeButton.Clicked += TileRectModeButton_Clicked;
            TileStampModeButton.Clicked += TileStampModeButton_Clicked;
            ConvertPaletteButton.Clicked += ConvertPaletteButton_Clicked;
            OutOfTileStampModeButton.Clicked += OutOfTileStampModeButton_Clicked;
            SaveButton.Clicked += SaveButton_Clicked;
            GenerateTilesButton.Clicked += new GUIControlButton.EventHandler(GenerateTilesButton_Clicked);
            ToggleHandGeneratedButton.Clicked += new GUIControlButton.EventHandler(ToggleHandGeneratedButton_Clicked);
            EditGenerateButton.Clicked += new GUIControlButton.EventHandler(EditGenerateButton_Clicked);
            EditManualButton.Clicked += new GUIControlButton.EventHandler(EditManualButton_Clicked);
        }

        /// <summary>
        /// Switches between edit and select; see ToggleSelectMode. Unlike most handlers, this one
        /// and the next three leave the menu open.
        /// </summary>
        private void EditManualButton_Clicked(object sender)
        {
            ToggleSelectMode();
        }
        

        private void EditGenerateButton_Clicked(object sender)
        {
            ToggleGenerate();
        }

        private void ToggleHandGeneratedButton_Clicked(object sender)
        {
            ToggleHandGenerated();
        }

        private void GenerateTilesButton_Clicked(object sender)
        {
            GenerateSprites();
        }

        private void SaveButton_Clicked(object sender)
        {
            SaveSpriteList();
            showingRightClickMenu = false;
        }

        private void OutOfTileStampModeButton_Clicked(object sender)
        {
            tileStampMode = false;
            showingRightClickMenu = false;
        }

        /// <summary>
        /// Only reachable in tile stamp mode, which GoToTileStampMode enters only after giving
        /// currentStampIdx a valid value.
        /// </summary>
        private void ConvertPaletteButton_Clicked(object sender)
        {
            CurrentSpriteList.TileStamps[currentStampIdx].ConvertToPalette();
            showingRightClickMenu = false;
        }

        /// <summary>
        /// The mode is entered with the selection if there is one; otherwise it reopens an existing
        /// stamp.
        /// </summary>
        private void TileStampModeButton_Clicked(object sender)
        {
            GoToTileStampMode();
            showingRightClickMenu = false;
        }
        
        /// <summary>
        /// Tile-rect mode is entered from two to thirteen selected sprites, or otherwise reopens
        /// the last existing rect.
        /// </summary>
        private void TileRectModeButton_Clicked(object sender)
        {
            GoToTileRectMode();
            showingRightClickMenu = false;
        }

        /// <summary>
        /// Empties the selection. This swaps the menu to its no-selection buttons the next time it
        /// is drawn.
        /// </summary>
        private void ClearSelectedButton_Clicked(object sender)
        {
            this.allSelectedSprites.Clear();
            showingRightClickMenu = false;
        }

        /// <summary>
        /// Builds a stamp from the selection. It goes through the same path as the TileStampMode
        /// button, whose result depends only on whether sprites are selected.
        /// </summary>
        private void ConvertStampButton_Clicked(object sender)
        {
            GoToTileStampMode();
            showingRightClickMenu = false;
        }

        private void ConvertBrushButton_Clicked(object sender)
        {
            GoToTileRectMode();
            showingRightClickMenu = false;
        }
        

        /// <summary>
        /// Only the first list added sets up the editor's state. Later lists are just appended and
        /// reached with the 9 and 0 keys. An empty first list gets one blank sprite, so
        /// CurrentSpriteIndex starts at 0 rather than -1, and the last sprite of the list becomes
        /// the selection.
        /// </summary>
        public void AddSpriteList(SpriteList list)
        {
            targetLists.Add(list);
            if (targetLists.Count == 1)
            {
                currentSpriteListIdx = 0;
                if (list.sprites.Count == 0)
                {
                    list.sprites.Add(new Sprite());
                }
                this.CurrentSpriteIndex = list.sprites.Count - 1;
                this.CurrentGeneratedSpriteIndex = list.expandedSprites.Count - 1;
                // The tag editor starts on the selected (last) sprite's tags and the list's tag
                // names. SetCurrentSpriteIndex rebinds both later.
                this.tagEditor = new TagEditor(this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Tags, this.CurrentSpriteList.tagNames);
                UpdateList();
            }
        }

        /// <summary>
        /// Copies the mode-specific selection into the mirror fields that drawing and selection
        /// read. For example, in GENERATED mode with CurrentGeneratedSpriteIndex 7, listForInfo
        /// becomes expandedSprites and spriteInfoIdx becomes 7.
        /// </summary>
        private void UpdateList()
        {
            this.listForInfo = this.selectMode == SpriteSelectionMode.GENERATED ? this.CurrentSpriteList.expandedSprites : this.CurrentSpriteList.sprites;
            this.spriteInfoIdx = this.selectMode == SpriteSelectionMode.GENERATED ? this.CurrentGeneratedSpriteIndex : this.CurrentSpriteIndex;
        }

        /// <summary>
        /// Turns the render mode into the label shown on the info panel's last line.
        /// </summary>
        private string GetEditorMode()
        {
            switch (this.mode)
            {
                case SpriteListRenderMode.WHOLE_TEXTURE:
                    return "Whole Texture";
                case SpriteListRenderMode.WHOLE_TEXTURE_AND_ANY:
                    return "Whole Texture and any";
                case SpriteListRenderMode.JUST_CURRENT:
                    return "Just Current";
                case SpriteListRenderMode.ANY_ON_TEXTURE:
                    return "Any On Texture";
                case SpriteListRenderMode.MAX:
                    return "Shouldn't be in this mode...";
                default:
                    return "";
            }
        }

        public bool IsExpandedSpriteMode()
        {
            return this.selectMode == SpriteSelectionMode.GENERATED;
        }

        /// <summary>
        /// DrawOverlay shows a non-empty purpose at the top with an Enter hint. Accepting with
        /// Enter sets it back to null.
        /// </summary>
        public void SetPurpose(string newPurpose)
        {
            purpose = newPurpose;
        }

        /// <summary>
        /// Opens the editor's choice for a caller: the sprite kind, the sprite shown selected (the
        /// camera moved to it when moveCamera) and what it is being chosen for.
        /// </summary>
        public void Setup(SpriteSelectionMode newmode, bool moveCamera, int spriteIdx, string newPurpose)
        {
            // The mode is changed first so that SetSelectedSpriteIndex writes to the index of the
            // new mode.
            ChangeSelectMode(newmode);
            SetSelectedSpriteIndex(spriteIdx);
            SetPurpose(newPurpose);
            // MoveCameraToCurrentSprite centres on the hand-made sprite at CurrentSpriteIndex,
            // whatever the mode.
            if (moveCamera)
                MoveCameraToCurrentSprite();
        }

        /// <summary>
        /// Opens the image an expanded sprite is cut from in the system's image viewer.
        /// </summary>
        public static void OpenImageFile(int expandedSpriteIdx)
        {
            // The expanded sprite comes from BaseGame.allSprites, not from this editor's lists.
            // Its texture path is made absolute.
            string path = Path.GetFullPath(BaseGame.allSprites.GetExpandedSprite(expandedSpriteIdx).GetTexturePath());
            // UseShellExecute makes the operating system open the file with its associated
            // program, rather than try to run it as a program.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// Checks, on several threads, that every live sprite lies inside its image, then records
        /// an error for each that does not.
        /// </summary>
        public void ThreadedSpriteCheck()
        {
            // Copies both lists into one snapshot for the parallel loop. Hand-made sprites come
            // first and expanded ones after, so with 10 hand-made sprites, index 12 is expanded
            // sprite 2.
            List<Sprite> all = new List<Sprite>(BaseGame.allSprites.sprites);
            all.AddRange(BaseGame.allSprites.expandedSprites);
            // One slot per sprite, and each iteration writes only its own slot, so the threads
            // need no lock. A null slot means no problem was found.
            string[] problems = new string[all.Count];
            System.Threading.Tasks.Parallel.For(0, all.Count, i =>
            {
                Sprite sprite = all[i];
                // A sprite with OverallImageIndex -1 is checked against its SourceImageIndex
                // instead.
                int texture = sprite.OverallImageIndex == -1 ? sprite.SourceImageIndex : sprite.OverallImageIndex;
                // Dead sprites are skipped. A live sprite is reported when its texture index is
                // outside the loaded textures or its rectangle is not wholly inside the texture
                // bounds. The index check comes first, so GetBackgroundTexture is never called
                // with an out-of-range index.
                if (!sprite.Dead && (texture < 0 || texture >= BaseGame.BackgroundTextureCount
                    || !BaseGame.GetBackgroundTexture(texture).Bounds.Contains(sprite.sourcerect)))
                    problems[i] = (i < BaseGame.allSprites.sprites.Count ? "Sprite " + i : "Expanded sprite " + (i - BaseGame.allSprites.sprites.Count)) + " lies outside its image";
            });
            // Errors are recorded after the loop on the calling thread, in sprite order rather
            // than the order the threads finished.
            foreach (string problem in problems)
            {
                if (problem != null)
                    BaseGame.RecordError(problem);
            }
        }

        /// <summary>
        /// Handles one call's worth of input. Global keys come first: Enter, Y, F1, F2. Then an
        /// open sub-mode takes the rest of the call and returns. Next come render-mode and tagging
        /// keys, then the guard before the first index into a sprite list, then per-mode editing,
        /// navigation and outline keys.
        /// </summary>
        public void Update(GameTime gametime, BaseGame game)
        {
            BaseGame.CheckCameraZoomControls();
            // Skipped while text is being typed, so Enter inside a text field does not close the
            // editor.
            if (BaseGame.WasKeyPressed(Keys.Enter) && !BaseGame.IsInputtingText)
            {
                // Enter accepts the selected sprite for whatever opened the editor.
                AcceptedSprite = true;
                purpose = null;
                BaseGame.ToggleSpriteListEditorMode();
                return;
            }
            // This runs before the sub-mode checks, so Y opens or closes the menu from any
            // sub-mode. While the menu is open it takes the whole update.
            if (BaseGame.WasButtonPressed(Buttons.Y) || BaseGame.WasKeyPressed(Keys.Y))
            {
                this.showingRightClickMenu = !this.showingRightClickMenu;
            }
            if (BaseGame.WasKeyPressed(Keys.F1))
            {
                help = !help;
            }
            if (BaseGame.WasKeyPressed(Keys.F2))
            {
                info = !info;
            }
            // The sub-modes are tested in a fixed order (menu, tags, tile rects, tile stamps), and
            // the first one that is on consumes the call.
            if (showingRightClickMenu)
            {
                RightClickMenuUpdate();
                return;
            }
            if (tagMode)
            {
                TagModeUpdate();
                return;
            }
            if (tileRectMode)
            {
                TileRectModeUpdate();
                return;
            }
            // When the stamp editor finishes, its own unsaved flag is carried into the shared one.
            // The mode closes and the selection that built the stamp is cleared.
            if (tileStampMode)
            {
                tileStampEditor.Update();
                if (tileStampEditor.Finished)
                {
                    this.tileStampEditor.Finished = false;
                    if (tileStampEditor.UnsavedChanges)
                    {
                        UnsavedChanges = true;
                    }
                    this.tileStampMode = false;
                    this.allSelectedSprites.Clear();
                }
                return;
            }
            // Cycles the background: Backcolor, White, DeepPink, LightBlue, LemonChiffon,
            // DarkOrange, then Backcolor again. When Backcolor is white, the first branch is
            // skipped and White goes straight to DeepPink. A background outside this cycle is left
            // unchanged.
            if (BaseGame.WasKeyPressed(Keys.C))
            {
                if (BaseGame.BackgroundColor == Backcolor && BaseGame.BackgroundColor != Color.White)
                {
                    BaseGame.BackgroundColor = Color.White;
                }
                else if (BaseGame.BackgroundColor == Color.White)
                {
                    BaseGame.BackgroundColor = Color.DeepPink;
                }
                else if (BaseGame.BackgroundColor == Color.DeepPink)
                {
                    BaseGame.BackgroundColor = Color.LightBlue;
                }
                else if (BaseGame.BackgroundColor == Color.LightBlue)
                {
                    BaseGame.BackgroundColor = Color.LemonChiffon;
                }
                else if (BaseGame.BackgroundColor == Color.LemonChiffon)
                {
                    BaseGame.BackgroundColor = Color.DarkOrange;
                }
                else if (BaseGame.BackgroundColor == Color.DarkOrange)
                {
                    BaseGame.BackgroundColor = Backcolor;
                }
            }
            // Not offered for generated sprites, because TagModeUpdate writes tags into the
            // hand-made list. With a selection, the editor starts from the tags every selected
            // sprite has in common.
            if (BaseGame.WasKeyPressed(Keys.T) && this.selectMode != SpriteSelectionMode.GENERATED)
            {
                this.tagMode = !this.tagMode;
                if (allSelectedSprites.Count > 0)
                {
                    tagListForSelectedSprites.Clear();
                    bool first = true;
                    foreach(int s in allSelectedSprites)
                    {
                        if (first)
                        {
                            tagListForSelectedSprites.AddRange(this.CurrentSpriteList.sprites[s].Tags);
                            first = false;
                        }
                        else
                        {
                            // Walks backwards so RemoveAt does not skip the next entry. For
                            // example, tags {1,2,3} and then {2,3,4} leave {2,3}.
                            for (int i = tagListForSelectedSprites.Count - 1; i >= 0; i--)
                            {
                                if (!CurrentSpriteList.sprites[s].Tags.Contains(tagListForSelectedSprites[i]))
                                {
                                    tagListForSelectedSprites.RemoveAt(i);
                                }
                            }
                        }
                    }
                    // Without a selection, the tag editor keeps the current sprite's tags that
                    // SetCurrentSpriteIndex gave it.
                    tagEditor.AssignedTags = tagListForSelectedSprites;
                }
            }
            
            if (BaseGame.WasKeyPressed(Keys.Divide))
            {
                GoToTileStampMode();
            }
            // Only outside EDIT mode, where D instead moves the rectangle right.
            if (BaseGame.WasKeyPressed(Keys.D) && this.editMode != SpriteListEditMode.EDIT)
            {
                this.rotateDemo = !this.rotateDemo;
            }
            // Shift+M steps back, and WHOLE_TEXTURE wraps to JUST_CURRENT. M steps forward and
            // wraps from MAX to WHOLE_TEXTURE.
            if (BaseGame.WasKeyPressed(Keys.M))
            {
                if (BaseGame.IsShiftDown())
                {
                    if (this.mode == SpriteListRenderMode.WHOLE_TEXTURE)
                    {
                        this.mode = SpriteListRenderMode.JUST_CURRENT;
                    }
                    else
                    {
                        this.mode -= 1;
                    }
                }
                else
                {
                    this.mode += 1;
                    if (this.mode == SpriteListRenderMode.MAX)
                    {
                        this.mode = SpriteListRenderMode.WHOLE_TEXTURE;
                    }
                }
            }
            // Everything after this reads CurrentSpriteList and indexes the active list with the
            // current index. This guard returns when no list has been added yet, or when the index
            // for the active selection mode is outside its list. It must stay ahead of the
            // first such access.
            if (this.currentSpriteListIdx == -1 || (this.selectMode == SpriteSelectionMode.GENERATED && (this.CurrentGeneratedSpriteIndex < 0 || this.CurrentSpriteList.expandedSprites.Count <= this.CurrentGeneratedSpriteIndex)) || (this.selectMode == SpriteSelectionMode.HAND_CREATED && this.CurrentSpriteList.sprites.Count <= this.CurrentSpriteIndex))
            {
                return;
            }
            // Shift+7 (the & key) with two or more sprites selected adds one new sprite covering
            // their bounding rectangle.
            if (BaseGame.WasKeyPressed(Keys.D7) && BaseGame.IsShiftDown() && this.allSelectedSprites.Count > 1)
            {
                this.newSpriteSize = GetSelectedSpriteExtents();
                AddSpriteToList(this.newSpriteSize);
            }
            // Ctrl+G opens the go-to-sprite number entry. G alone generates a grid of sprites over
            // the current image.
            if (BaseGame.WasKeyPressed(Keys.G))
            {
                if (BaseGame.IsCtrlDown())
                {
                    this.editMode = SpriteListEditMode.GOTOSPRITE;
                }
                else
                {
                    this.GenerateSprites();
                }
            }
            // The origin, delete, add, remove, image and list-switch keys below only apply to
            // hand-made sprites.
            if (this.selectMode == SpriteSelectionMode.HAND_CREATED)
            {
                if (BaseGame.WasKeyPressed(Keys.O))
                {
                    // Centres the origin with integer division, so a 15 by 9 sprite gets origin
                    // (7, 4).
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Origin.X = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Width / 2;
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Origin.Y = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Height / 2;
                }
                // Q, A, W and E nudge the origin by one pixel. A and W are skipped in EDIT mode,
                // where they move the rectangle.
                if (BaseGame.WasKeyPressed(Keys.Q))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Origin.Y--;
                }
                if (BaseGame.WasKeyPressed(Keys.A) && this.editMode != SpriteListEditMode.EDIT)
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Origin.Y++;
                }
                if (BaseGame.WasKeyPressed(Keys.W) && this.editMode != SpriteListEditMode.EDIT)
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Origin.X--;
                }
                if (BaseGame.WasKeyPressed(Keys.E))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Origin.X++;
                }
                // Backspace marks the sprite dead instead of removing it, so later sprites keep
                // their indices. The selection then steps back to a live neighbour.
                if (BaseGame.WasKeyPressed(Keys.Back))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Dead = true;
                    MoveThroughSpriteIndexList(-1);
                }
                // Adds a sprite of the same size one width to the right. For example, X 32 and
                // width 16 gives X 48, plus NewSpriteXOffset. Ignored while Ctrl is down.
                if (BaseGame.WasKeyPressed(Keys.OemPlus) && !BaseGame.IsCtrlDown())
                {
                    Rectangle sourcerect = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect;
                    sourcerect.X += sourcerect.Width;
                    this.AddSpriteToList(sourcerect);
                }
                // Removes the current sprite outright, so every later sprite's index drops by one.
                // Ignored while Ctrl is down.
                if (BaseGame.WasKeyPressed(Keys.OemMinus) && !BaseGame.IsCtrlDown())
                {
                    if (this.CurrentSpriteIndex != -1)
                    {
                        this.CurrentSpriteList.sprites.RemoveAt(this.CurrentSpriteIndex);
                        // After removing a sprite, the index is clamped so it still points inside
                        // the list. Removing the last remaining sprite leaves one blank sprite at 0.
                        if (this.CurrentSpriteIndex >= this.CurrentSpriteList.sprites.Count)
                        {
                            this.CurrentSpriteIndex = this.CurrentSpriteList.sprites.Count - 1;
                        }
                        if (this.CurrentSpriteList.sprites.Count == 0)
                        {
                            this.CurrentSpriteList.sprites.Add(new Sprite());
                            this.CurrentSpriteIndex = 0;
                        }
                        SetCurrentSpriteIndex(this.CurrentSpriteIndex);
                    }
                }
                // Outside EDIT mode, [ and ] move the current sprite to the previous or next
                // background texture and wrap at the ends. With 3 textures, [ on 0 gives 2 and ]
                // on 2 gives 0.
                if (this.editMode != SpriteListEditMode.EDIT)
                {
                    if (BaseGame.WasButtonPressed(Buttons.DPadLeft) || BaseGame.WasKeyPressed(Keys.OemOpenBrackets))
                    {
                        if (this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex != 0)
                        {
                            this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex--;
                        }
                        else if (BaseGame.BackgroundTextureCount > 0)
                        {
                            this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex = BaseGame.BackgroundTextureCount - 1;
                        }
                    }
                    if (BaseGame.WasButtonPressed(Buttons.DPadRight) || BaseGame.WasKeyPressed(Keys.OemCloseBrackets))
                    {
                        if (this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex < BaseGame.BackgroundTextureCount - 1)
                        {
                            this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex++;
                        }
                        else
                        {
                            this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex = 0;
                        }
                    }
                }
                // Key 9 moves to the previous list. The hand-made index is kept when it fits
                // there, clamped to the last sprite when it does not, and a blank sprite is added
                // to an empty list.
                if (BaseGame.WasKeyPressed(Keys.D9) && this.currentSpriteListIdx != 0)
                {
                    this.currentSpriteListIdx--;
                    if (this.CurrentSpriteIndex > this.CurrentSpriteList.sprites.Count - 1)
                    {
                        if (this.CurrentSpriteList.sprites.Count == 0)
                        {
                            this.CurrentSpriteList.sprites.Add(new Sprite());
                            this.CurrentSpriteIndex = 0;
                        }
                        else
                        {
                            this.CurrentSpriteIndex = this.CurrentSpriteList.sprites.Count - 1;
                        }
                    }
                    SetCurrentSpriteIndex(this.CurrentSpriteIndex);
                }
                // Key 0 moves to the next list, clamping the index as with key 9. Ignored while
                // Ctrl is down.
                if (BaseGame.WasKeyPressed(Keys.D0) && !BaseGame.IsCtrlDown() && this.currentSpriteListIdx < this.targetLists.Count - 1)
                {
                    this.currentSpriteListIdx++;
                    if (this.CurrentSpriteIndex > this.CurrentSpriteList.sprites.Count - 1)
                    {
                        if (this.CurrentSpriteList.sprites.Count == 0)
                        {
                            this.CurrentSpriteList.sprites.Add(new Sprite());
                            this.CurrentSpriteIndex = 0;
                        }
                        else
                        {
                            this.CurrentSpriteIndex = this.CurrentSpriteList.sprites.Count - 1;
                        }
                    }
                    SetCurrentSpriteIndex(this.CurrentSpriteIndex);
                }
            }
            if (BaseGame.WasKeyPressed(Keys.S) && BaseGame.IsCtrlDown())
            {
                this.SaveSpriteList();
            }
            // Home puts the camera back at the fixed home point; see SetHomePoint.
            if (BaseGame.WasKeyPressed(Keys.Home))
            {
                SetHomePoint();
            }
            // The guard above has already checked this index against its list.
            Sprite currentSprite = (this.selectMode == SpriteSelectionMode.GENERATED) ? this.CurrentSpriteList.expandedSprites[this.CurrentGeneratedSpriteIndex] : this.CurrentSpriteList.sprites[this.CurrentSpriteIndex];
            // End sets the camera midpoint to the image's width and height, its bottom-right
            // corner.
            if (BaseGame.WasKeyPressed(Keys.End))
            {
                int newMidX = BaseGame.GetBackgroundTexture(currentSprite.OverallImageIndex).Width;
                int newMidY = BaseGame.GetBackgroundTexture(currentSprite.OverallImageIndex).Height;
                BaseGame.camera.SetNewMidPoint(newMidX, newMidY);
            }
            if (BaseGame.WasKeyPressed(Keys.F3))
            {
                this.ToggleSelectMode();
            }
            if (BaseGame.WasKeyPressed(Keys.F4))
            {
                ToggleGenerate();
            }
            // F5 swaps between hand-made and generated sprites.
            if (BaseGame.WasKeyPressed(Keys.F5))
            {
                ToggleHandGenerated();
                // The new mode's index may be outside its list (-1 with no generated sprites),
                // and only the guard above checks it, from the next frame.
                return;
            }
            // Camera panning runs after the mode keys and before the per-mode handler, so the
            // handlers see this call's camera position.
            BaseGame.CheckControllerCameraMove(false);
            BaseGame.CheckMouseCameraMove(BaseGame.GameWindowWidth);
            if (this.editMode == SpriteListEditMode.EDIT)
            {
                this.EditModeUpdate(game);
            }
            else if (this.editMode == SpriteListEditMode.GENERATE)
            {
                this.GenerateModeKeysUpdate();
            }
            else if (this.editMode == SpriteListEditMode.GOTOSPRITE)
            {
                GoToSpriteUpdate();
            }
            else
            {
                this.SelectModeUpdate();
            }
            // Comma and period (or the shoulder buttons) step through sprites while held, at most
            // once per HELD_TIME_TILL_MOVE.
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > this.heldDelay)
            {
                if (BaseGame.IsKeyDown(Keys.OemComma) || BaseGame.currentGamePadState.IsButtonDown(Buttons.LeftShoulder))
                {
                    int change;
                    // Right Control or a left trigger past 0.2 makes the step 100 sprites instead
                    // of 1. The right-shoulder branch below reads the same left trigger.
                    if (!BaseGame.IsKeyDown(Keys.RightControl) && !(BaseGame.currentGamePadState.Triggers.Left > .2))
                    {
                        change = -1;
                    }
                    else
                    {
                        change = -100;
                    }
                    this.MoveThroughSpriteIndexList(change);
                    this.heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_TIME_TILL_MOVE;
                }
                if (BaseGame.IsKeyDown(Keys.OemPeriod) || BaseGame.currentGamePadState.IsButtonDown(Buttons.RightShoulder))
                {
                    int change;
                    if (!BaseGame.IsKeyDown(Keys.RightControl) && !(BaseGame.currentGamePadState.Triggers.Left > .2))
                    {
                        change = 1;
                    }
                    else
                    {
                        change = 100;
                    }
                    this.MoveThroughSpriteIndexList(change);
                    this.heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_TIME_TILL_MOVE;
                }
            }
            // U toggles the sprite outlines drawn by Draw.
            if (BaseGame.WasKeyPressed(Keys.U))
            {
                showOutline = !showOutline;
            }
            if (BaseGame.WasKeyPressed(Keys.R))
            {
                this.GoToTileRectMode();
            }
        }

        /// <summary>
        /// Puts the camera midpoint half a window in, less 20 pixels. For an 800 by 600 pixel
        /// window that is (380, 280).
        /// </summary>
        private static void SetHomePoint()
        {
            BaseGame.camera.SetNewMidPoint(BaseGame.PixelWindowRect.Width / 2 - 20, BaseGame.PixelWindowRect.Height / 2 - 20);
        }

        /// <summary>
        /// EDIT goes to SELECT and resets the cursor to a pointer. Every other mode, including
        /// GENERATE and GOTOSPRITE, goes to EDIT.
        /// </summary>
        private void ToggleSelectMode()
        {
            if (this.editMode == SpriteListEditMode.EDIT)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Point);
                this.editMode = SpriteListEditMode.SELECT;
                BaseGame.AddBanner("SELECT MODE");
                return;
            }
            BaseGame.AddBanner("EDIT MODE");
            this.editMode = SpriteListEditMode.EDIT;
        }

        /// <summary>
        /// GENERATE goes back to SELECT. Every other mode goes to GENERATE.
        /// </summary>
        private void ToggleGenerate()
        {
            if (this.editMode != SpriteListEditMode.GENERATE)
            {
                BaseGame.AddBanner("GENERATE MODE");
                this.editMode = SpriteListEditMode.GENERATE;
                return;
            }
            BaseGame.AddBanner("SELECT MODE");
            this.editMode = SpriteListEditMode.SELECT;
        }

        /// <summary>
        /// ChangeSelectMode refreshes the mirror fields, but the new mode's index is not checked
        /// here.
        /// </summary>
        private void ToggleHandGenerated()
        {
            if (this.selectMode == SpriteSelectionMode.GENERATED)
            {
                BaseGame.AddBanner("HAND CREATED");
                this.ChangeSelectMode(SpriteSelectionMode.HAND_CREATED);
                return;
            }
            BaseGame.AddBanner("GENERATED");
            this.ChangeSelectMode(SpriteSelectionMode.GENERATED);
        }

        /// <summary>
        /// When the number entry finishes, non-empty text selects that index through
        /// SetSelectedSpriteIndex and is cleared. The mode returns to SELECT either way. int.Parse
        /// throws on text that is not a whole number.
        /// </summary>
        private void GoToSpriteUpdate()
        {
            enterNumber.Update();
            if (enterNumber.ReadyToGo)
            {
                if (!string.IsNullOrEmpty(enterNumber.currentName))
                {
                    SetSelectedSpriteIndex(int.Parse(enterNumber.currentName));
                    enterNumber.Reset("");
                }
                this.editMode = SpriteListEditMode.SELECT;
            }
        }

        /// <summary>
        /// Saves only the current list, yet clears the flag shared by all lists.
        /// </summary>
        private void SaveSpriteList()
        {
            CurrentSpriteList.SaveList();
            BaseGame.AddBanner("Saving Sprite List");
            UnsavedChanges = false;
        }

        /// <summary>
        /// With a selection, builds a new stamp from the selected sprites and makes it current; a
        /// null result adds nothing. With no selection, opens the first stamp if none is current.
        /// The editor opens only when a stamp index is set; otherwise a red banner reports there
        /// are none.
        /// </summary>
        private void GoToTileStampMode()
        {
            if (this.allSelectedSprites.Count > 0)
            {
                this.newstamp = TileStamp.CreateTileStampFromSingleSourceImage(this.allSelectedSprites);
                if (this.newstamp != null)
                {
                    this.CurrentSpriteList.AddTileStamp(this.newstamp);
                    currentStampIdx = this.CurrentSpriteList.TileStamps.Count - 1;
                    UnsavedChanges = true;
                }
            }
            else if (this.currentStampIdx == -1 && this.CurrentSpriteList.TileStamps.Count > 0)
            {
                this.currentStampIdx = 0;
            }
            if (this.currentStampIdx != -1)
            {
                this.tileStampEditor.Setup(this.CurrentSpriteList, this.currentStampIdx, UnsavedChanges);
                this.tileStampMode = true;
                return;
            }
            BaseGame.AddBanner("No tile stamps found", Color.Red);
        }

        /// <summary>
        /// Two to thirteen selected sprites add a tile rect, or find an equal existing one, and
        /// open it. Any other selection size opens the last existing rect when there is one. The
        /// camera resets to screen size only when the mode was entered.
        /// </summary>
        private void GoToTileRectMode()
        {
            if (allSelectedSprites.Count > 1 && this.allSelectedSprites.Count <= 13)
            {
                this.currentTileRectIndex = this.CurrentSpriteList.AddTileRectIfUniqueOrReturnIdx(this.allSelectedSprites);
                this.tileRectMode = true;
            }
            else if (this.CurrentSpriteList.tileRects.Count > 0)
            {
                this.currentTileRectIndex = this.CurrentSpriteList.tileRects.Count - 1;
                this.tileRectMode = true;
            }

            if (this.tileRectMode)
            {
                BaseGame.camera.ResetToScreenSize();
            }
        }

        /// <summary>
        /// Works out which buttons are live from the modes and the selection.
        /// DrawRightClickMenuOptions repeats the same choice, so the two must change together. In
        /// tile-rect mode only Save is live.
        /// </summary>
        private void RightClickMenuUpdate()
        {
            if (!this.tileRectMode && !this.tileStampMode)
            {
                if (allSelectedSprites.Count > 0)
                {
                    this.ConvertBrushButton.Update();
                    this.ConvertStampButton.Update();
                    this.ClearSelectedButton.Update();
                }
                else
                {
                    this.TileRectModeButton.Update();
                    this.TileStampModeButton.Update();
                    this.GenerateTilesButton.Update();
                    this.ToggleHandGeneratedButton.Update();
                    this.EditGenerateButton.Update();
                    if (this.selectMode == SpriteSelectionMode.HAND_CREATED)
                    {
                        this.EditManualButton.Update();
                    }
                }
            }
            else if (this.tileStampMode)
            {
                this.ConvertPaletteButton.Update();
                this.OutOfTileStampModeButton.Update();
            }
            this.SaveButton.Update();
        }

        /// <summary>
        /// Every mode change goes through here, so the mirror fields follow at once.
        /// </summary>
        public void ChangeSelectMode(SpriteSelectionMode newmode)
        {
            this.selectMode = newmode;
            UpdateList();
        }

        /// <summary>
        /// The form the game's later files call, with a flag (true throughout) whose meaning is not
        /// known; the mode changes as above.
        /// </summary>
        public void ChangeSelectMode(SpriteSelectionMode newmode, bool flag)
        {
            ChangeSelectMode(newmode);
        }

        /// <summary>
        /// A generated index is stored unchecked. A hand-made index past the end is clamped to the
        /// last sprite, so 9 with 5 sprites gives 4. Negative values are stored as they are.
        /// </summary>
        public void SetSelectedSpriteIndex(int idx)
        {
            if (this.selectMode == SpriteSelectionMode.GENERATED)
            {
                this.CurrentGeneratedSpriteIndex = idx;
            }
            else
            {
                if (idx < this.CurrentSpriteList.sprites.Count)
                {
                    this.CurrentSpriteIndex = idx;
                }
                else
                {
                    this.CurrentSpriteIndex = this.CurrentSpriteList.sprites.Count - 1;
                }
            }
            UpdateList();
        }

        /// <summary>
        /// Returns the index for the active selection mode, which may be -1 when that list is
        /// empty.
        /// </summary>
        public int GetSelectedSpriteIndex()
        {
            if (this.selectMode == SpriteSelectionMode.GENERATED)
            {
                return this.CurrentGeneratedSpriteIndex;
            }
            return this.CurrentSpriteIndex;
        }

        /// <summary>
        /// Hit-tests only live sprites on the same image as the selected sprite, taking the first
        /// match in list order, then applies the mouse or gamepad A selection drag and the
        /// right-click or B pick.
        /// </summary>
        private void SelectModeUpdate()
        {
            BaseGame.CheckKeyCameraMove();
            int currimage = this.listForInfo[spriteInfoIdx].OverallImageIndex;
            for (int i = 0; i < this.listForInfo.Count; i++)
            {
                if (!this.listForInfo[i].Dead && this.listForInfo[i].OverallImageIndex == currimage && this.listForInfo[i].sourcerect.Intersects(BaseGame.MouseRelativePosition))
                {
                    this.mouseOverSpriteIndex = i;
                    break;
                }
            }
            // At the start of a press the drag mode is fixed. Starting on a selected sprite
            // removes, starting on an unselected one adds. A drag over sprites 3, 4 and 5 that
            // begins on unselected 3 therefore selects all three.
            if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.IsButtonJustDown(Buttons.A))
            {
                if (this.mouseOverSpriteIndex != -1 && !BaseGame.mouseInput.mouseLeftPressedLastFrame)
                {
                    this.addingToSelection = !this.allSelectedSprites.Contains(mouseOverSpriteIndex);
                }
            }
            // While the button is held, each call adds or removes the sprite under the mouse.
            if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
            {
                if (this.mouseOverSpriteIndex != -1)
                {
                    if (addingToSelection)
                    {
                        this.allSelectedSprites.Add(mouseOverSpriteIndex);
                    }
                    else
                    {
                        allSelectedSprites.Remove(this.mouseOverSpriteIndex);
                    }
                }
            }
            // Right-click or B makes the sprite under the mouse current, centres the camera on it
            // and clears the selection.
            if (BaseGame.mouseInput.mouseRightClicked || BaseGame.WasButtonPressed(Buttons.B))
            {
                if (this.mouseOverSpriteIndex != -1)
                {
                    if (this.selectMode == SpriteSelectionMode.HAND_CREATED)
                    {
                        SetCurrentSpriteIndex(this.mouseOverSpriteIndex);
                    }
                    else
                    {
                        this.CurrentGeneratedSpriteIndex = this.mouseOverSpriteIndex;
                        SetGeneratedSpriteIndex();
                    }
                    this.allSelectedSprites.Clear();
                }
            }
            // In generated mode, [ and ] step until the image changes. With sprites 0–3 on image 0
            // and 4–9 on image 1, ] from 2 lands on 4 and [ from 5 lands on 3. Reaching either end
            // wraps once and stops.
            if (this.selectMode == SpriteSelectionMode.GENERATED)
            {
                if (BaseGame.WasButtonPressed(Buttons.DPadLeft) || BaseGame.WasKeyPressed(Keys.OemOpenBrackets))
                {
                    int startimage = this.listForInfo[CurrentGeneratedSpriteIndex].OverallImageIndex;
                    while (this.listForInfo[CurrentGeneratedSpriteIndex].OverallImageIndex == startimage)
                    {
                        this.CurrentGeneratedSpriteIndex--;
                        if (this.CurrentGeneratedSpriteIndex < 0)
                        {
                            this.CurrentGeneratedSpriteIndex = this.listForInfo.Count - 1;
                            break;
                        }
                    }
                    SetGeneratedSpriteIndex();
                    SetHomePoint();
                    // Returns so that ] is not also handled in the same call.
                    return;
                }
                if (BaseGame.WasButtonPressed(Buttons.DPadRight) || BaseGame.WasKeyPressed(Keys.OemCloseBrackets))
                {
                    int startimage = this.listForInfo[CurrentGeneratedSpriteIndex].OverallImageIndex;
                    while (this.listForInfo[CurrentGeneratedSpriteIndex].OverallImageIndex == startimage)
                    {
                        this.CurrentGeneratedSpriteIndex++;
                        if (this.CurrentGeneratedSpriteIndex > this.listForInfo.Count - 1)
                        {
                            this.CurrentGeneratedSpriteIndex = 0;
                            break;
                        }
                    }
                    SetGeneratedSpriteIndex();
                    SetHomePoint();
                }
            }
        }

        /// <summary>
        /// Refreshes the mirror fields, centres the camera on the generated sprite, and clears the
        /// selection.
        /// </summary>
        private void SetGeneratedSpriteIndex()
        {
            UpdateList();
            BaseGame.camera.SetNewMidPoint(this.listForInfo[CurrentGeneratedSpriteIndex].sourcerect.Center.X, this.listForInfo[CurrentGeneratedSpriteIndex].sourcerect.Center.Y);
            this.allSelectedSprites.Clear();
        }

        /// <summary>
        /// Keys run before the mouse, so a key move and a mouse drag in the same call both apply,
        /// in that order.
        /// </summary>
        private void EditModeUpdate(BaseGame game)
        {
            BaseGame.CheckKeyCameraMove();
            EditModeKeysUpdate(game);
            EditModeMouseUpdate();
        }

        /// <summary>
        /// Hand-made: Shift jumps until SourceImageIndex changes; otherwise steps by change and
        /// wraps to the other end when it would leave the list. With 10 sprites, 3 with -100 gives
        /// 9 and 9 with +1 gives 0. Generated: steps and wraps the same way, without the Shift or
        /// dead-sprite handling.
        /// </summary>
        private void MoveThroughSpriteIndexList(int change)
        {
            if (this.selectMode == SpriteSelectionMode.HAND_CREATED)
            {
                if (BaseGame.IsShiftDown())
                {
                    int SourceImage = CurrentSpriteList.sprites[CurrentSpriteIndex].SourceImageIndex;
                    while (SourceImage == this.CurrentSpriteList.sprites[CurrentSpriteIndex].SourceImageIndex)
                    {
                        if (change > 0)
                        {
                            this.CurrentSpriteIndex++;
                        }
                        else
                        {
                            this.CurrentSpriteIndex--;
                        }
                        if (CurrentSpriteIndex < 0)
                        {
                            this.CurrentSpriteIndex = this.CurrentSpriteList.sprites.Count - 1;
                            break;
                        }
                        else if (CurrentSpriteIndex > this.CurrentSpriteList.sprites.Count - 1)
                        {
                            this.CurrentSpriteIndex = 0;
                            break;
                        }
                    }
                }
                else
                {
                    if (this.CurrentSpriteIndex + change < 0)
                    {
                        this.CurrentSpriteIndex = this.CurrentSpriteList.sprites.Count - 1;
                    }
                    else if (this.CurrentSpriteIndex + change > this.CurrentSpriteList.sprites.Count - 1)
                    {
                        this.CurrentSpriteIndex = 0;
                    }
                    else
                    {
                        this.CurrentSpriteIndex += change;
                    }
                }
                // Landing on a dead sprite keeps moving in the same direction to the next live
                // one. It stops at the list's end without wrapping, so it can still rest on a dead
                // sprite.
                if (CurrentSpriteList.sprites[CurrentSpriteIndex].Dead)
                {
                    if (change > 0)
                    {
                        while (CurrentSpriteIndex < CurrentSpriteList.sprites.Count - 1)
                        {
                            CurrentSpriteIndex++;
                            if (!CurrentSpriteList.sprites[CurrentSpriteIndex].Dead)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        while (CurrentSpriteIndex > 0)
                        {
                            CurrentSpriteIndex--;
                            if (!CurrentSpriteList.sprites[CurrentSpriteIndex].Dead)
                            {
                                break;
                            }
                        }
                    }
                }
                SetCurrentSpriteIndex(this.CurrentSpriteIndex);
            }
            else
            {
                if (CurrentGeneratedSpriteIndex + change < 0)
                {
                    CurrentGeneratedSpriteIndex = CurrentSpriteList.expandedSprites.Count - 1;
                }
                else if (CurrentGeneratedSpriteIndex + change > CurrentSpriteList.expandedSprites.Count - 1)
                {
                    CurrentGeneratedSpriteIndex = 0;
                }
                else
                {
                    CurrentGeneratedSpriteIndex += change;
                }
                SetGeneratedSpriteIndex();
            }

            UpdateList();
        }

        /// <summary>
        /// The new sprite uses the shown sprite's image and a zero origin, shifted right by
        /// NewSpriteXOffset. Afterwards the last hand-made sprite becomes current.
        /// </summary>
        private void AddSpriteToList(Rectangle matchcurrentsize)
        {
            int imageidx = this.listForInfo[spriteInfoIdx].OverallImageIndex;
            UnsavedChanges = true;
            matchcurrentsize.X += NewSpriteXOffset;
            CurrentSpriteList.SetupNewSprite(new Sprite(matchcurrentsize, imageidx, Vector2.Zero));
            this.CurrentSpriteIndex = this.CurrentSpriteList.sprites.Count - 1;
            UpdateList();
        }

        /// <summary>
        /// Grows a bounding box over the selected indices, read from expandedSprites. X = -1 marks
        /// the box as unset. Rects (10,10,16,16) and (30,5,16,16) give (10,5,36,21).
        /// </summary>
        private Rectangle GetSelectedSpriteExtents()
        {
            Rectangle bounds = new Rectangle(-1, -1, 0, 0);
            foreach (int index in this.allSelectedSprites)
            {
                if (bounds.X == -1)
                {
                    bounds = new Rectangle(CurrentSpriteList.expandedSprites[index].sourcerect.X, CurrentSpriteList.expandedSprites[index].sourcerect.Y, CurrentSpriteList.expandedSprites[index].sourcerect.Width, CurrentSpriteList.expandedSprites[index].sourcerect.Height);
                }
                if (CurrentSpriteList.expandedSprites[index].sourcerect.X < bounds.X)
                {
                    bounds.Width += bounds.X - CurrentSpriteList.expandedSprites[index].sourcerect.X;
                    bounds.X = CurrentSpriteList.expandedSprites[index].sourcerect.X;
                }
                if (CurrentSpriteList.expandedSprites[index].sourcerect.Y < bounds.Y)
                {
                    bounds.Height += bounds.Y - CurrentSpriteList.expandedSprites[index].sourcerect.Y;
                    bounds.Y = CurrentSpriteList.expandedSprites[index].sourcerect.Y;
                }
                if (CurrentSpriteList.expandedSprites[index].sourcerect.X + CurrentSpriteList.expandedSprites[index].sourcerect.Width > bounds.X + bounds.Width)
                {
                    bounds.Width += (CurrentSpriteList.expandedSprites[index].sourcerect.X + CurrentSpriteList.expandedSprites[index].sourcerect.Width) - (bounds.X + bounds.Width);
                }
                if (CurrentSpriteList.expandedSprites[index].sourcerect.Y + CurrentSpriteList.expandedSprites[index].sourcerect.Height > bounds.Y + bounds.Height)
                {
                    bounds.Height += (CurrentSpriteList.expandedSprites[index].sourcerect.Y + CurrentSpriteList.expandedSprites[index].sourcerect.Height) - (bounds.Y + bounds.Height);
                }
            }
            return bounds;
        }

        /// <summary>
        /// When the tag editor finishes with a selection, each selected sprite's tags are replaced
        /// by the editor's assigned tags. A missing tag list is created first.
        /// </summary>
        private void TagModeUpdate()
        {
            tagEditor.Update();
            if (tagEditor.IsFinished)
            {
                this.tagMode = false;
                this.tagEditor.IsFinished = false;
                if (this.allSelectedSprites.Count > 0)
                {
                    foreach (int index in this.allSelectedSprites)
                    {
                        if (this.CurrentSpriteList.sprites[index].Tags == null)
                        {
                            this.CurrentSpriteList.sprites[index].Tags = new List<int>();
                        }
                        this.CurrentSpriteList.sprites[index].Tags.Clear();
                        this.CurrentSpriteList.sprites[index].Tags.AddRange(tagEditor.AssignedTags);
                    }
                }
            }
        }

        /// <summary>
        /// Centres on the current hand-made sprite through SetCurrentSpriteIndex, which also
        /// rebinds the tag editor.
        /// </summary>
        internal void MoveCameraToCurrentSprite()
        {
            // With no list added there is no sprite to move to.
            if (this.currentSpriteListIdx != -1)
            {
                SetCurrentSpriteIndex(this.CurrentSpriteIndex);
            }
        }

        /// <summary>
        /// R or Y leaves the mode and clears the selection. Comma and period cycle through the
        /// rects and wrap. Backspace removes the current rect, then clamps the index or leaves the
        /// mode when none remain. The remaining rect then gets its own update.
        /// </summary>
        private void TileRectModeUpdate()
        {
            if (BaseGame.WasKeyPressed(Keys.R) || BaseGame.WasButtonPressed(Buttons.Y))
            {
                this.allSelectedSprites.Clear();
                this.tileRectMode = false;
            }
            if (BaseGame.WasKeyPressed(Keys.OemComma))
            {
                this.currentTileRectIndex--;
                if (this.currentTileRectIndex < 0)
                {
                    this.currentTileRectIndex = this.CurrentSpriteList.tileRects.Count - 1;
                }
            }
            if (BaseGame.WasKeyPressed(Keys.OemPeriod))
            {
                this.currentTileRectIndex++;
                if (this.currentTileRectIndex >= this.CurrentSpriteList.tileRects.Count)
                {
                    this.currentTileRectIndex = 0;
                }
            }
            if (BaseGame.WasKeyPressed(Keys.Back) && this.CurrentSpriteList.tileRects.Count > 0)
            {
                this.CurrentSpriteList.tileRects.RemoveAt(this.currentTileRectIndex);
                if (this.CurrentSpriteList.tileRects.Count == 0)
                {
                    this.tileRectMode = false;
                    this.currentTileRectIndex = -1;
                }
                else if (currentTileRectIndex >= this.CurrentSpriteList.tileRects.Count)
                {
                    this.currentTileRectIndex = this.CurrentSpriteList.tileRects.Count - 1;
                }
                UnsavedChanges = true;
            }
            if (this.currentTileRectIndex != -1)
            {
                this.CurrentSpriteList.tileRects[this.currentTileRectIndex].Update();
            }
        }

        /// <summary>
        /// Shift multiplies each step by 8. Width and height stay at 1 or more and the gap at 0 or
        /// more; there is no upper limit.
        /// </summary>
        private void GenerateModeKeysUpdate()
        {
            int amt = BaseGame.IsShiftDown() ? 8 : 1;
		    if (BaseGame.WasKeyPressed(Keys.Up))
		    {
			    this.GenerateHeight += amt;
		    }
		    if (BaseGame.WasKeyPressed(Keys.Down))
		    {
			    this.GenerateHeight -= amt;
			    if (this.GenerateHeight <= 0)
			    {
				    this.GenerateHeight = 1;
			    }
		    }
		    if (BaseGame.WasKeyPressed(Keys.Right))
		    {
			    this.GenerateWidth += amt;
		    }
		    if (BaseGame.WasKeyPressed(Keys.Left))
		    {
			    this.GenerateWidth -= amt;
			    if (this.GenerateWidth <= 0)
			    {
				    this.GenerateWidth = 1;
			    }
		    }
            if (BaseGame.WasKeyPressed(Keys.K))
            {
                this.GenerateGap--;
			    if (this.GenerateGap < 0)
			    {
				    this.GenerateGap = 0;
			    }
            }
            if (BaseGame.WasKeyPressed(Keys.L))
            {
                this.GenerateGap++;
            }
        }

        /// <summary>
        /// Sets the index directly, without clamping or UpdateList, and leaves tile-rect mode.
        /// </summary>
        public void SwitchToSprite(int inNewSpriteIDx)
        {
            this.CurrentSpriteIndex = inNewSpriteIDx;
            this.tileRectMode = false;
        }

        /// <summary>
        /// Opens tile-rect mode on the given rect index without range checks.
        /// </summary>
        public void SwitchToEditBrush(int inSelectedBrushIdx)
        {
            this.currentTileRectIndex = inSelectedBrushIdx;
            this.tileRectMode = true;
        }

        /// <summary>
        /// Numpad keys work as compass points: 4 and 6 change width, 8 and 2 change height, and the
        /// corners change both. Right Control raises the step to 8. A and D, W and S move the
        /// rectangle by 1 pixel, or by its own width or height with Right Control. Position is then
        /// clamped to 0 through the image's size.
        /// </summary>
        private void EditModeKeysUpdate(BaseGame game)
        {
            int widthchange = 1;
            if (BaseGame.IsKeyDown(Keys.RightControl))
            {
                widthchange = 8;
            }
            // Resize steps are rate-limited, so a held numpad key changes the size once per
            // updateFrequency + 1 calls.
            if (this.updateCounter != this.updateFrequency)
            {
                this.updateCounter++;
            }
            else
            {
                this.updateCounter = 0;
                if (BaseGame.IsKeyDown(Keys.NumPad1))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Width -= widthchange;
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Height += widthchange;
                }
                if (BaseGame.IsKeyDown(Keys.NumPad4))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Width -= widthchange;
                }
                if (BaseGame.IsKeyDown(Keys.NumPad7))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Width -= widthchange;
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Height -= widthchange;
                }
                if (BaseGame.IsKeyDown(Keys.NumPad9))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Width += widthchange;
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Height -= widthchange;
                }
                if (BaseGame.IsKeyDown(Keys.NumPad6))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Width += widthchange;
                }
                if (BaseGame.IsKeyDown(Keys.NumPad3))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Width += widthchange;
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Height += widthchange;
                }
                if (BaseGame.IsKeyDown(Keys.NumPad8))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Height -= widthchange;
                }
                if (BaseGame.IsKeyDown(Keys.NumPad2))
                {
                    this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Height += widthchange;
                }
            }
            if (BaseGame.WasKeyPressed(Keys.NumPad5))
            {
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Origin.X = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Width / 2;
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Origin.Y = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Height / 2;
            }
            if (BaseGame.WasKeyPressed(Keys.NumPad0))
            {
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Origin = Vector2.Zero;
            }
            // With Right Control, a horizontal move steps one full sprite width, so width 16 moves
            // X from 32 to 48.
            if (BaseGame.IsKeyDown(Keys.RightControl))
            {
                widthchange = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Width;
            }
            if (BaseGame.WasKeyPressed(Keys.A) || BaseGame.WasButtonPressed(Buttons.DPadLeft))
            {
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.X = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.X - widthchange;
            }
            if (BaseGame.WasKeyPressed(Keys.D) || BaseGame.WasButtonPressed(Buttons.DPadRight))
            {
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.X = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.X + widthchange;
            }
            // The vertical move likewise steps one full sprite height.
            if (BaseGame.IsKeyDown(Keys.RightControl))
            {
                widthchange = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Height;
            }
            if (BaseGame.WasKeyPressed(Keys.W) || BaseGame.WasButtonPressed(Buttons.DPadUp))
            {
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Y = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Y - widthchange;
            }
            // S is ignored while Ctrl is down, so Ctrl+S saves without also moving the rectangle.
            if (((BaseGame.WasKeyPressed(Keys.S) && !BaseGame.IsCtrlDown())|| BaseGame.WasButtonPressed(Buttons.DPadDown)))
            {
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Y = this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Y + widthchange;
            }
            // Keeps X and Y between 0 and the image's width and height. X can equal the width,
            // which puts the rectangle just past the right edge.
            if (this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.X < 0)
            {
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.X = 0;
            }
            if (this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Y < 0)
            {
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Y = 0;
            }
            if (this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.X > BaseGame.GetBackgroundTexture(this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex).Width)
            {
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.X = BaseGame.GetBackgroundTexture(this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex).Width;
            }
            if (this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Y > BaseGame.GetBackgroundTexture(this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex).Height)
            {
                this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Y = BaseGame.GetBackgroundTexture(this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex).Height;
            }
        }

        /// <summary>
        /// Over the rectangle, a drag moves it by the mouse's position change. Elsewhere, a drag
        /// resizes it by that change. The mouseMode lock keeps a move going after the cursor leaves
        /// the rectangle, and a resize going after it enters. Releasing the button unlocks.
        /// </summary>
        private void EditModeMouseUpdate()
        {
            if ((this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Intersects(BaseGame.MouseRelativePosition) && this.mouseMode != LockMouseMode.RESIZE) || this.mouseMode == LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    this.mouseMode = LockMouseMode.MOVE;
                    Vector2 change = BaseGame.mouseInput.GetPositionChange();
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.X += (int)change.X;
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Y += (int)change.Y;
                    UnsavedChanges = true;
                }
                else
                {
                    this.mouseMode = LockMouseMode.NONE;
                    return;
                }
            }
            else if (this.mouseMode != LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Resize);
                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    this.mouseMode = LockMouseMode.RESIZE;
                    Vector2 change = BaseGame.mouseInput.GetPositionChange();
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Width += (int)change.X;
                    CurrentSpriteList.sprites[CurrentSpriteIndex].sourcerect.Height += (int)change.Y;
                    UnsavedChanges = true;
                }
                else
                {
                    this.mouseMode = LockMouseMode.NONE;
                }
            }
        }

        /// <summary>
        /// Wraps out-of-range values: with 6 sprites, -1 becomes 5 and 6 becomes 0. Then it
        /// refreshes the mirror fields, points the tag editor at this sprite's tags, and centres
        /// the camera on the sprite.
        /// </summary>
        private void SetCurrentSpriteIndex(int newindex)
        {
            if (newindex < 0)
            {
                newindex = CurrentSpriteList.sprites.Count - 1;
            }
            if (newindex > CurrentSpriteList.sprites.Count - 1)
            {
                newindex = 0;
            }
            this.CurrentSpriteIndex = newindex;
            UpdateList();
            this.tagEditor.AllTags = this.CurrentSpriteList.tagNames;
            this.tagEditor.AssignedTags = this.CurrentSpriteList.sprites[CurrentSpriteIndex].Tags;
            BaseGame.camera.SetNewMidPoint(this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Center.X, this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Center.Y);
        }



        /// <summary>
        /// Covers the whole image of the hand-made sprite at CurrentSpriteIndex, whatever the
        /// selection mode, with cells of the current width, height and gap, and adds the generator
        /// to the list.
        /// </summary>
        private void GenerateSprites()
        {
            int width = BaseGame.GetBackgroundTexture(this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex).Width;
            int height = BaseGame.GetBackgroundTexture(this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex).Height;
            CurrentSpriteList.AddCompactSprite(new CompactSpriteGenerator(0, 0, width, height, this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].OverallImageIndex, GenerateWidth, GenerateHeight, GenerateGap));
            UnsavedChanges = true;
        }

        /// <summary>
        /// Toggled with U. It controls the per-sprite outlines in Draw and DrawAllSpritesForImage.
        /// </summary>
        private bool showOutline = true;
        /// <summary>
        /// Draws a green border two pixels outside the shown image.
        /// </summary>
        private bool showSourceOutline = true;

        /// <summary>
        /// Skipped while a full-screen sub-mode is open, because DrawOverlay draws those. With no
        /// lists it shows a message. With the selected index outside its list it draws nothing.
        /// </summary>
        public void Draw(BaseGame game)
        {
            if (this.tagMode || this.tileRectMode || this.tileStampMode || this.imageListMode)
            {
                return;
            }
            if (targetLists.Count == 0)
            {
                game.DrawString("No sprite lists found!", new Vector2(BaseGame.GameWindowWidth / 2, 400), Color.Red, true);
                return;
            }
            if (this.spriteInfoIdx == -1 || this.listForInfo.Count <= this.spriteInfoIdx)
            {
                return;
            }
            // The size of the shown sprite's whole image, used by the generate grid and the green
            // border.
            int maximagewidth = BaseGame.GetBackgroundTexture(listForInfo[spriteInfoIdx].OverallImageIndex).Width;
            int maximageheight = BaseGame.GetBackgroundTexture(listForInfo[spriteInfoIdx].OverallImageIndex).Height;
            // Previews the generate grid: cells start at x*(W+G)+G. With W 32, G 2 and a
            // 100-pixel-wide image, 100/34 gives 2 columns, at x 2 and 36. The image is drawn over
            // the grid at 40% strength.
            if (this.editMode == SpriteListEditMode.GENERATE)
            {
                for (int x = 0; x < maximagewidth / (GenerateWidth + GenerateGap); x++)
                {
                    for (int y = 0; y < maximageheight / (GenerateHeight + GenerateGap); y++)
                    {
                        game.DrawRectOutline(Color.White, new Rectangle(x * (GenerateWidth + GenerateGap) + GenerateGap, y * (GenerateHeight + GenerateGap) + GenerateGap, GenerateWidth, GenerateHeight), 1);
                    }
                }
                game.DrawBackgroundTexture(listForInfo[spriteInfoIdx].OverallImageIndex, Vector2.Zero, Color.White * 0.4f);
            }
            // Advances the rotation by one each Draw call and wraps at 360. The destination
            // rectangle has the sprite's size and is centred in the window.
            if (this.rotateDemo)
            {
                this.currentRotation++;
                if (this.currentRotation >= 360)
                {
                    this.currentRotation = 0;
                }
                this.centersprite.X = BaseGame.GameWindowWidth / 2 - this.listForInfo[this.spriteInfoIdx].sourcerect.Width / 2;
                this.centersprite.Y = BaseGame.GameWindowHeight / 2 - this.listForInfo[this.spriteInfoIdx].sourcerect.Height / 2;
                this.centersprite.Width = this.listForInfo[this.spriteInfoIdx].sourcerect.Width;
                this.centersprite.Height = this.listForInfo[this.spriteInfoIdx].sourcerect.Height;
                game.DrawSprite(this.listForInfo[this.spriteInfoIdx], this.centersprite, Color.White, this.currentRotation);
            }
            else
            {
                int currimage = this.listForInfo[this.spriteInfoIdx].OverallImageIndex;
                // WHOLE_TEXTURE draws the faded image with only the current sprite at full
                // strength. WHOLE_TEXTURE_AND_ANY draws the faded image and every sprite on it.
                // JUST_CURRENT draws only the current sprite, faded. ANY_ON_TEXTURE draws every
                // sprite without the image. Outside EDIT mode, a white block marks the current
                // sprite first.
                switch (this.mode)
                {
                    case SpriteListRenderMode.WHOLE_TEXTURE:
                        if (this.editMode != SpriteListEditMode.EDIT)
                        {
                            game.DrawColoredRectangle(this.listForInfo[this.spriteInfoIdx].sourcerect, Color.White);
                        }
                        game.DrawBackgroundTexture(currimage, Vector2.Zero, Color.White * 0.4f);
                        game.DrawBackgroundTexture(currimage, this.listForInfo[this.spriteInfoIdx].sourcerect, this.listForInfo[this.spriteInfoIdx].sourcerect, Color.White);
                        if (showOutline)
                        {
                            game.DrawRectOutline(Color.Black, this.listForInfo[this.spriteInfoIdx].sourcerect, 1);
                        }
                        break;
                    case SpriteListRenderMode.WHOLE_TEXTURE_AND_ANY:
                        game.DrawBackgroundTexture(currimage, Vector2.Zero, Color.White * 0.4f);
                        if (this.editMode != SpriteListEditMode.EDIT)
                        {
                            game.DrawColoredRectangle(this.listForInfo[this.spriteInfoIdx].sourcerect, Color.White);
                        }
                        if (this.selectMode == SpriteSelectionMode.HAND_CREATED)
                        {
                            DrawAllSpritesForImage(game, currimage, this.CurrentSpriteList.sprites);
                        }
                        else
                        {
                            DrawAllSpritesForImage(game, currimage, this.CurrentSpriteList.expandedSprites);
                        }
                        break;
                    case SpriteListRenderMode.JUST_CURRENT:
                        game.DrawBackgroundTexture(currimage, this.listForInfo[this.spriteInfoIdx].sourcerect, this.listForInfo[this.spriteInfoIdx].sourcerect, Color.White * 0.4f);
                        break;
                    case SpriteListRenderMode.ANY_ON_TEXTURE:
                        {
                            if (this.editMode != SpriteListEditMode.EDIT)
                            {
                                game.DrawColoredRectangle(this.listForInfo[this.spriteInfoIdx].sourcerect, Color.White);
                            }
                            if (this.selectMode == SpriteSelectionMode.HAND_CREATED)
                            {
                                DrawAllSpritesForImage(game, currimage, this.CurrentSpriteList.sprites);
                            }
                            else
                            {
                                DrawAllSpritesForImage(game, currimage, this.CurrentSpriteList.expandedSprites);
                            }
                            break;
                        }
                }
            }
            if (showSourceOutline)
            {
                game.DrawRectOutline(Color.Green, new Rectangle(-2, -2, maximagewidth + 4, maximageheight + 4), 1);
            }
        }

        /// <summary>
        /// Must offer the same button groups as RightClickMenuUpdate, over a white backing
        /// rectangle.
        /// </summary>
        private void DrawRightClickMenuOptions(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(50, 50, 500, 100), Color.White);
            if (!this.tileRectMode && !this.tileStampMode)
            {
                if (allSelectedSprites.Count > 0)
                {
                    this.ConvertBrushButton.Draw(game);
                    this.ConvertStampButton.Draw(game);
                    this.ClearSelectedButton.Draw(game);
                }
                else
                {
                    this.TileRectModeButton.Draw(game);
                    this.TileStampModeButton.Draw(game);
                    this.GenerateTilesButton.Draw(game);
                    this.ToggleHandGeneratedButton.Draw(game);
                    this.EditGenerateButton.Draw(game);
                    if (this.selectMode == SpriteSelectionMode.HAND_CREATED)
                    {
                        this.EditManualButton.Draw(game);
                    }
                }
            }
            else if (this.tileStampMode)
            {
                this.ConvertPaletteButton.Draw(game);
                this.OutOfTileStampModeButton.Draw(game);
            }
            this.SaveButton.Draw(game);
        }

        /// <summary>
        /// Draws only live sprites on the given image that intersect the visible window. Outline
        /// colour priority: under the mouse (YellowGreen when adding, Red when removing), then
        /// selected (Turquoise, 2 pixels), then current (Yellow), then Black.
        /// </summary>
        private void DrawAllSpritesForImage(BaseGame game, int currentimage, List<Sprite> sprites)
        {
            for (int j = 0; j < sprites.Count; j++)
            {
                if (!sprites[j].Dead && sprites[j].OverallImageIndex == currentimage && sprites[j].sourcerect.Intersects(BaseGame.PixelWindowRect))
                {
                    game.DrawBackgroundTexture(currentimage, sprites[j].sourcerect, sprites[j].sourcerect, Color.White);
                    if (showOutline)
                    {
                        Color outlineColor = j == spriteInfoIdx ? Color.Yellow : Color.Black;
                        outlineColor = allSelectedSprites.Contains(j) ? Color.Turquoise : outlineColor;
                        outlineColor = j == mouseOverSpriteIndex ? (addingToSelection ? Color.YellowGreen : Color.Red) : outlineColor;
                        game.DrawRectOutline(outlineColor, sprites[j].sourcerect, this.allSelectedSprites.Contains(j) ? 2 : 1);
                    }
                }
            }
        }

        /// <summary>
        /// Top of the help text. Each help line sits 20 pixels below the one before.
        /// </summary>
        private static int HELPSTRING_START_Y = 250;

        /// <summary>
        /// Draws the unsaved and purpose lines first. Then either the image list, the go-to entry
        /// or the tag editor replaces everything else. Otherwise it draws the tile-rect or stamp
        /// view, the help and info panels for the active mode, and finally the menu.
        /// </summary>
        public void DrawOverlay(BaseGame game)
        {
            if (UnsavedChanges)
            {
                game.DrawString("UNSAVED CHANGES", new Vector2(10, 10), Color.Red);
            }
            if (!string.IsNullOrEmpty(purpose))
            {
                game.DrawOutlinedString(purpose + " (Enter to accept)", new Vector2(BaseGame.GameWindowWidth / 2, 20), Color.White, Color.Black, true);
            }
            // The scroll-wheel input for this list is read here rather than in Update. Gold marks
            // the paths that the current list uses as source images.
            if (imageListMode)
            {
                int yloc = 10 + imagelistOffset;
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    imagelistOffset += 40;
                }
                else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    imagelistOffset -= 40;
                }
                foreach (AutoReloadedTexture2D scaledtexture in BaseGame.backgroundtextures)
                {
                    game.DrawString(scaledtexture.FilePath, new Vector2(10, yloc),
                        CurrentSpriteList.sourceimages.Contains(scaledtexture.FilePath) ? Color.Gold : Color.White);
                    yloc += 20;
                }
                return;
            }
            if (editMode == SpriteListEditMode.GOTOSPRITE)
            {
                enterNumber.Draw(game);
                return;
            }
            if (this.tagMode)
            {
                this.tagEditor.Draw(game);
                return;
            }
            if (this.tileRectMode)
            {
                this.CurrentSpriteList.tileRects[this.currentTileRectIndex].DrawSpritesAndTest(game, this.CurrentSpriteList);
            }
            else if (this.tileStampMode)
            {
                this.tileStampEditor.Draw(game);
            }
            // Switches to black text when the starting background is white.
            Color fontcolor = Color.White;
            if (Backcolor == fontcolor)
            {
                fontcolor = Color.Black;
            }
            // Both panels are anchored to the right edge of the window, 430 and 340 pixels in.
            int info_x = BaseGame.GameWindowWidth - 430;
            int info2_x = BaseGame.GameWindowWidth - 340;
            // The rotate-demo panels read the hand-made sprite at CurrentSpriteIndex and show its
            // position as 1-based.
            if (this.rotateDemo)
            {
                if (this.help)
                {
                    game.DrawColoredRectangle(new Rectangle(info_x - 20, HELPSTRING_START_Y - 30, 450, 380), Color.Black);
                    game.DrawString("Help (F1)", new Vector2(info_x, HELPSTRING_START_Y - 20), fontcolor);
                    game.DrawString("< or > to change current sprite", new Vector2(info_x, HELPSTRING_START_Y + 40), fontcolor);
                    game.DrawString("{ or } to change source image for current sprite", new Vector2(info_x, HELPSTRING_START_Y + 60), fontcolor);
                    game.DrawString("+ or - to add a sprite or remove current sprite", new Vector2(info_x, HELPSTRING_START_Y + 80), fontcolor);
                    game.DrawString("( or ) to change sprite list", new Vector2(info_x, HELPSTRING_START_Y + 100), fontcolor);
                    game.DrawString("C to change the backcolor", new Vector2(info_x, HELPSTRING_START_Y + 140), fontcolor);
                }
                if (this.info)
                {
                    game.DrawString("(F2) Info", new Vector2(info2_x, 10), fontcolor);
                    game.DrawString("SpriteList: " + this.CurrentSpriteList.filename, new Vector2(info2_x, 30), fontcolor);
                    game.DrawString("Current sprite: " + (this.CurrentSpriteIndex + 1) + " of " + this.CurrentSpriteList.sprites.Count, new Vector2(info2_x, 50), fontcolor);
                    game.DrawString("Current sprite position: " + this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Location, new Vector2(info2_x, 90), fontcolor);
                    game.DrawString("Current sprite origin: " + this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].Origin, new Vector2(info2_x, 110), fontcolor);
                    game.DrawString("Current sprite size: " + this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Width + "," + this.CurrentSpriteList.sprites[this.CurrentSpriteIndex].sourcerect.Height, new Vector2(info2_x, 130), fontcolor);
                    game.DrawString("Current rotation " + this.currentRotation, new Vector2(info2_x, 150), fontcolor);
                }
            }
            else if (this.tileRectMode)
            {
                if (this.help)
                {
                    int info_start_x = info_x + 90;
                    game.DrawColoredRectangle(new Rectangle(info_start_x - 20, HELPSTRING_START_Y - 10, 400, 100), Color.Black);
                    game.DrawString("Help (F1)", new Vector2(info_start_x, HELPSTRING_START_Y), fontcolor);
                    game.DrawString("< or > to change brush", new Vector2(info_start_x, HELPSTRING_START_Y + 20), fontcolor);
                    game.DrawString("C to change the backcolor", new Vector2(info_start_x, HELPSTRING_START_Y + 40), fontcolor);
                    game.DrawString("Backspace to remove current brush", new Vector2(info_x, HELPSTRING_START_Y + 60), fontcolor);
                }
                if (this.info)
                {
                    game.DrawString("(F2) Info", new Vector2(info2_x, 10), fontcolor);
                    game.DrawString("SpriteList: " + this.CurrentSpriteList.filename, new Vector2(info2_x, 30), fontcolor);
                    // Shows a 1-based position, so the first of 3 rects reads "1 of 3". It then
                    // lists the images the rect uses.
                    game.DrawString("Current brush: " + (this.currentTileRectIndex + 1) + " of " + this.CurrentSpriteList.tileRects.Count, new Vector2(info2_x, 50), fontcolor);
                    int yloc = 70;
                    foreach(string img in this.CurrentSpriteList.tileRects[this.currentTileRectIndex].GetImages())
                    {
                        game.DrawString(img, new Vector2(info2_x, yloc), fontcolor);
                        yloc += 20;
                    }
                }
            }
            else if (this.tileStampMode)
            {
                if (this.help)
                {
                    int info_start_x = info_x + 90;
                    game.DrawColoredRectangle(new Rectangle(info_start_x - 20, HELPSTRING_START_Y - 10, 400, 100), Color.Black);
                    game.DrawString("Help (F1)", new Vector2(info_start_x, HELPSTRING_START_Y), fontcolor);
                    game.DrawString("< or > to change current stamp", new Vector2(info_start_x, HELPSTRING_START_Y + 20), fontcolor);
                    game.DrawString("C to change the backcolor", new Vector2(info_start_x, HELPSTRING_START_Y + 40), fontcolor);
                    game.DrawString("Backspace to remove current stamp", new Vector2(info_x, HELPSTRING_START_Y + 60), fontcolor);
                }
                if (this.info)
                {
                    game.DrawString("(F2) Info", new Vector2(info2_x, 10), fontcolor);
                    game.DrawString("SpriteList: " + this.CurrentSpriteList.filename, new Vector2(info2_x, 30), fontcolor);
                    game.DrawString("Current stamp: " + (this.currentStampIdx + 1) + " of " + this.CurrentSpriteList.TileStamps.Count, new Vector2(info2_x, 50), fontcolor);
                }
            }
            else
            {
                if (this.help)
                {
                    game.DrawColoredRectangle(new Rectangle(info_x - 20, HELPSTRING_START_Y - 30, 450, 380), Color.Black);
                    game.DrawString("Help (F1)", new Vector2(info_x, HELPSTRING_START_Y - 20), fontcolor);
                    game.DrawString("Change origin with arrow keys", new Vector2(info_x, HELPSTRING_START_Y), fontcolor);
                    game.DrawString("Change size with numpad", new Vector2(info_x, HELPSTRING_START_Y + 20), fontcolor);
                    game.DrawString("< or > to change current sprite", new Vector2(info_x, HELPSTRING_START_Y + 40), fontcolor);
                    game.DrawString("{ or } to change source image for current sprite", new Vector2(info_x, HELPSTRING_START_Y + 60), fontcolor);
                    game.DrawString("+ or - to add a sprite or remove current sprite", new Vector2(info_x, HELPSTRING_START_Y + 80), fontcolor);
                    game.DrawString("( or ) to change sprite list", new Vector2(info_x, HELPSTRING_START_Y + 100), fontcolor);
                    game.DrawString("S to save the sprite list", new Vector2(info_x, HELPSTRING_START_Y + 120), fontcolor);
                    game.DrawString("C to change the backcolor", new Vector2(info_x, HELPSTRING_START_Y + 140), fontcolor);
                    game.DrawString("M to change the sprite list mode", new Vector2(info_x, HELPSTRING_START_Y + 160), fontcolor);
                    game.DrawString("Y to toggle current sprite rotating midscreen", new Vector2(info_x, HELPSTRING_START_Y + 180), fontcolor);
                    game.DrawString("O to center current sprite origin", new Vector2(info_x, HELPSTRING_START_Y + 200), fontcolor);
                    game.DrawString("G to generate sprites to size of texture", new Vector2(info_x, HELPSTRING_START_Y + 220), fontcolor);
                    game.DrawString("L to show/hide outline around current sprite", new Vector2(info_x, HELPSTRING_START_Y + 240), fontcolor);
                    game.DrawString("T to tag the current sprite", new Vector2(info_x, HELPSTRING_START_Y + 260), fontcolor);
                    game.DrawString("R to create rect from current sprites", new Vector2(info_x, HELPSTRING_START_Y + 280), fontcolor);
                    game.DrawString("Backspace to remove current sprite", new Vector2(info_x, HELPSTRING_START_Y + 300), fontcolor);
                    game.DrawString("& to create a sprite from the selected ones (rectangle using extents)", new Vector2(info_x, HELPSTRING_START_Y + 320), fontcolor);
                }
                // Like Draw, shows nothing of a sprite with no list or with the index outside it.
                if (this.info && targetLists.Count > 0 && this.spriteInfoIdx != -1 && this.listForInfo.Count > this.spriteInfoIdx)
                {
                    game.DrawColoredRectangle(new Rectangle(info2_x - 10, 0, 350, 230), Color.Black);
                    game.DrawString("(F2) Info", new Vector2(info2_x, 10), fontcolor);
                    game.DrawString("SpriteList: " + this.CurrentSpriteList.filename, new Vector2(info2_x, 30), fontcolor);
                    // Shows a 0-based index and the last index, so sprite 3 of 10 reads "3 of 9".
                    game.DrawString("Current sprite: " + this.spriteInfoIdx + " of " + (this.listForInfo.Count - 1), new Vector2(info2_x, 50), fontcolor);
                    game.DrawString("Source image index: " + this.listForInfo[spriteInfoIdx].OverallImageIndex + " of " + BaseGame.BackgroundTextureCount, new Vector2(info2_x, 70), fontcolor);
                    game.DrawString("Current sprite position: " + this.listForInfo[spriteInfoIdx].sourcerect.Location, new Vector2(info2_x, 90), fontcolor);
                    game.DrawString("Current sprite origin: " + this.listForInfo[spriteInfoIdx].Origin, new Vector2(info2_x, 110), fontcolor);
                    game.DrawString("Current sprite size: " + this.listForInfo[spriteInfoIdx].sourcerect.Width + "," + this.listForInfo[spriteInfoIdx].sourcerect.Height, new Vector2(info2_x, 130), fontcolor);
                    int maximagewidth = BaseGame.GetBackgroundTexture(this.listForInfo[spriteInfoIdx].OverallImageIndex).Width;
                    int maximageheight = BaseGame.GetBackgroundTexture(this.listForInfo[spriteInfoIdx].OverallImageIndex).Height;
                    game.DrawString("Current image size: " + maximagewidth + "x" + maximageheight, new Vector2(info2_x, 150), fontcolor);
                    // Removes the "Graphics\" text from the file path shown.
                    game.DrawString("Image name: " + BaseGame.GetTexture(this.listForInfo[spriteInfoIdx].OverallImageIndex).FilePath.Replace("Graphics\\", ""), new Vector2(info2_x, 170), fontcolor);
                    game.DrawString("Selected count:" + allSelectedSprites.Count, new Vector2(info2_x, 190), fontcolor);
                    game.DrawString("Mode " + GetEditorMode(), new Vector2(info2_x, 210), fontcolor);
                    if (this.editMode == SpriteListEditMode.GENERATE)
                    {
                        game.DrawString(this.GenerateWidth + "," + this.GenerateHeight + " GAP:" + this.GenerateGap, new Vector2(info2_x, 230), fontcolor);
                    }
                }
            }
            // Dims the whole window to 40% black before drawing the menu buttons on top.
            if (showingRightClickMenu)
            {
                game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), Color.Black * .4f);
                DrawRightClickMenuOptions(game);
            }
        }
    }
}
