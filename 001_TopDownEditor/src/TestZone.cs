/*
 * Runs an in-editor workbench for character animations. A character is picked through a dropdown,
 * its animation states are listed, and the selected state plays through an ActiveAnimation. The
 * user can edit frames, speed, loop pauses, flips, offsets, anchors, hitboxes, sound key frames,
 * shadow and collision rectangles, names and aging links. Setup registers key bindings and builds
 * the GUI, then the owner calls Update, Draw and DrawOverlay each frame, and currentMode picks
 * which branch runs. PopulateCurrentCharacterAnims and UpdateCurrentAnim keep
 * currentCharacterAnims, animIdx and currentAnim in step, and hover values set while drawing feed
 * later input handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    /// <summary>
    /// Holds all editor state for one session; the selected character is never stored, only re-read
    /// from the dropdown, so everything that changes the selection goes through SetCharacter.
    /// </summary>
    public class TestZone
    {
        /// <summary>
        /// Resolves the character on every access by looking up the dropdown's current text, so it
        /// is only valid after LoadCharacterAnims has built characterDropdown, and after a rename
        /// the lookup must be rebuilt before this is read again.
        /// </summary>
        CharacterInfo currentCharacter { get { return CharacterManager.CharacterLookup[characterDropdown.CurrentOption]; } }
        /// <summary>
        /// Keys of the current character's animationStates in dictionary order; animIdx indexes
        /// this list and every list, preview and shortcut uses it.
        /// </summary>
        List<AnimationState> currentCharacterAnims = new List<AnimationState>();
        /// <summary>
        /// Position in currentCharacterAnims of the selected state; PopulateCurrentCharacterAnims
        /// clamps it to Count - 1, so it becomes -1 for a character with no states.
        /// </summary>
        int animIdx = 0;
        /// <summary>
        /// Playback wrapper for the selected state, rebuilt by UpdateCurrentAnim; null when animIdx
        /// is out of range, which is why most handlers check it first.
        /// </summary>
        ActiveAnimation currentAnim;

        //UI
        GUIControlDropdown characterDropdown, copyCharacterDropdown, bodyVariantDropdown, textureList;
        /// <summary>
        /// Buttons for the EditAnims toolbar; each is wired to its Clicked handler in
        /// LoadCharacterAnims.
        /// </summary>
        GUIControlButton newButton, saveButton, collisionButton, copyStateButton, shadowButton, hitboxButton, anchorButton, cloneButton;
        /// <summary>
        /// Scale factor for the frame preview strip, read as CounterValue in
        /// DrawPreviewOfCurrentAnimFrames.
        /// </summary>
        GUIControlCounter previewSizeButton;
        /// <summary>
        /// showHitbox makes hitboxes draw outside EditHitbox mode; CB_flipAnim mirrors and toggles
        /// the current animation's horizontal flip.
        /// </summary>
        GUIControlCheckbox showHitbox, CB_flipAnim;

        /// <summary>
        /// Backing value for the frame-count slider; RefreshSliders writes the animation's total
        /// frames into it and FramesChanged reads it back.
        /// </summary>
        IntVariable frameCount = new IntVariable(0, 0, 60, 1, "{0}");
        GUIControlSlider frameSlider;
        /// <summary>
        /// Backing value for the speed slider, filled from AnimSpeed by RefreshSliders and read by
        /// SpeedChanged.
        /// </summary>
        IntVariable speedCount = new IntVariable(10, 1, 60, 1, "{0}");
        GUIControlSlider speedSlider;
        /// <summary>
        /// Backing value for the loop slider, filled from PauseBetweenLoops and read by
        /// LoopChanged.
        /// </summary>
        IntVariable loopCount = new IntVariable(0, 0, 60, 1, "{0}");
        GUIControlSlider loopSlider;

        /// <summary>
        /// First AnimationState index shown in the state list; scrolling moves it by 5 and the
        /// bracket keys jump it to the newly selected state.
        /// </summary>
        int FirstAnimStateOffset = 0;

        /// <summary>
        /// Controls updated in EditAnims mode and drawn by DrawOverlay; textureList is kept out and
        /// handled only in the inline palette mode.
        /// </summary>
        List<GUIControlBase> uiControls = new List<GUIControlBase>();


        /// <summary>
        /// Text entry used both for naming new or cloned characters and for renaming with F2;
        /// Update reads its result once ReadyToGo is set.
        /// </summary>
        GameStateEnterName enterName = new GameStateEnterName() { MaxLength = 50 } ;

        //flow
        AnimPlayingState state = AnimPlayingState.PLAY;
        /// <summary>
        /// Toggled with F5; when false, HandleKeyFrame ignores the sound names the animation
        /// reports.
        /// </summary>
        bool PlaySFX = false;


        /// <summary>
        /// Selects the update and draw branch; Escape in most sub-modes returns to EditAnims.
        /// </summary>
        TestZoneMode currentMode = TestZoneMode.EditAnims;

        /// <summary>
        /// Exists only while in EditSFX mode; created from the preview strip and set back to null
        /// when it reports Finished.
        /// </summary>
        SoundPicker soundPicker;

        /// <summary>
        /// Latches MOVE or RESIZE while the mouse button is held, so a drag keeps its action even
        /// after the cursor leaves the rectangle being edited.
        /// </summary>
        LockMouseMode mouseMode = LockMouseMode.NONE;
        /// <summary>
        /// Whether Shift was held when the sprite editor was opened, read later by ChosenSprite to
        /// decide between shifting all start frames or setting one.
        /// </summary>
        bool convertAll;

        /// <summary>
        /// True while the prefab collision panel owns input for a single hitbox frame; Draw skips
        /// its own content and DrawOverlay delegates while it is set.
        /// </summary>
        bool HitboxEditMode = false;
        /// <summary>
        /// Image index that filters which expanded sprites DrawPalette shows; lastPaletteImage
        /// keeps the previous one so the L key can swap back.
        /// </summary>
        int paletteImage = 443, lastPaletteImage = 443;
        /// <summary>
        /// Temporary object handed to the collision panel so it can edit the hitbox of one
        /// animation frame.
        /// </summary>
        InteractableObject editingObject;

        /// <summary>
        /// Index into the expanded sprite list picked by clicking in the palette; Enter in inline
        /// mode makes it the current animation's start frame.
        /// </summary>
        int paletteSprite = 0;

        /// <summary>
        /// Set during Draw in shadow mode to the animation tile under the mouse, then used by the
        /// arrow-key handlers and right click to nudge or reset that animation's draw offset.
        /// </summary>
        AnimationInfo editShadowMouseOver;
        /// <summary>
        /// Set by DrawState to the state row under the mouse, MAX otherwise; DrawPalette previews
        /// that state's first frame instead of the current animation.
        /// </summary>
        AnimationState hoverstate;

        /// <summary>
        /// Key bindings are registered first, then the GUI and data are built; LoadCharacterAnims
        /// ends by selecting a character, which needs the controls it creates.
        /// </summary>
        internal void Setup()
        {
            InitKeys();
            LoadCharacterAnims();
        }

        /// <summary>
        /// Removes exactly the eight bindings InitKeys adds, so that the collision panel or sprite
        /// editor can use these keys without also triggering edits here.
        /// </summary>
        internal void CleanupKeys()
        {
            BaseGame.inputManager.RemoveKeyAction(0, Keys.I, AnimTimerUp);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.U, AnimTimerDown);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Up, PressUp);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Down, PressDown);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Left, PressLeft);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Right, PressRight);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.OemPeriod, AnimFrameCountUp);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.OemComma, AnimFrameCountDown);
        }

        /// <summary>
        /// Clears every binding before adding this editor's eight, so calling it again on return
        /// from a sub-editor does not leave duplicate handlers.
        /// </summary>
        internal void InitKeys()
        {
            BaseGame.inputManager.ClearAllKeys();
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.I, KeyBindingType.DOWN, .2f), AnimTimerUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.U, KeyBindingType.DOWN, .2f), AnimTimerDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Up, KeyBindingType.DOWN, .2f), PressUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Down, KeyBindingType.DOWN, .2f), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Left, KeyBindingType.DOWN, .2f), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Right, KeyBindingType.DOWN, .2f), PressRight);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.OemPeriod, KeyBindingType.DOWN, .2f), AnimFrameCountUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.OemComma, KeyBindingType.DOWN, .2f), AnimFrameCountDown);
        }

        /// <summary>
        /// In EditOffset the selected animation moves right by one pixel; in EditShadow the hovered
        /// tile's draw offset moves instead, and other modes ignore the key.
        /// </summary>
        private void PressRight()
        {
            if(currentMode == TestZoneMode.EditOffset && currentAnim != null)
            {
                currentAnim.AdjustOffset(1, 0);
            }
            else if(currentMode == TestZoneMode.EditShadow)
            {
                if(editShadowMouseOver != null)
                {
                    editShadowMouseOver.DrawOffset += new Point(1, 0);
                }
            }
        }

        /// <summary>
        /// Mirror of PressRight, moving one pixel left.
        /// </summary>
        private void PressLeft()
        {
            
            if (currentMode == TestZoneMode.EditOffset && currentAnim != null)
            {
                currentAnim.AdjustOffset(-1, 0);
            }
            else if (currentMode == TestZoneMode.EditShadow)
            {
                if (editShadowMouseOver != null)
                {
                    editShadowMouseOver.DrawOffset += new Point(-1, 0);
                }
            }
        }

        /// <summary>
        /// Down lowers the offset in EditOffset, nudges the hovered tile in EditShadow, and in
        /// every other mode slows the animation by one step and copies the new speed to the
        /// matching directional states.
        /// </summary>
        private void PressDown()
        {
            if(currentAnim != null)
            {
                if (currentMode == TestZoneMode.EditOffset)
                {
                    currentAnim.AdjustOffset(0, 1);
                }
                else if (currentMode == TestZoneMode.EditShadow)
                {
                    if (editShadowMouseOver != null)
                    {
                        editShadowMouseOver.DrawOffset += new Point(0, 1);
                    }
                }
                else
                {
                    currentAnim.SpeedChange(-1);
                    SetSpeedForMatchingAnims();
                    RefreshSliders();
                }
                
            }
        }

        /// <summary>
        /// Mirror of PressDown: moves up in the offset and shadow modes, otherwise raises the speed
        /// by one and spreads it to the sibling states.
        /// </summary>
        private void PressUp()
        {
            if(currentAnim != null)
            {
                if (currentMode == TestZoneMode.EditOffset)
                {
                    currentAnim.AdjustOffset(0, -1);
                }
                else if (currentMode == TestZoneMode.EditShadow)
                {
                    if (editShadowMouseOver != null)
                    {
                        editShadowMouseOver.DrawOffset += new Point(0, -1);
                    }
                }
                else
                {
                    currentAnim.SpeedChange(1);
                    SetSpeedForMatchingAnims();
                    RefreshSliders();
                }
                
            }
        }

        /// <summary>
        /// Copies the current animation's speed to all four directions of the same movement group,
        /// so editing LEFT_WALK at speed 8 also sets DOWN_WALK, UP_WALK and RIGHT_WALK to 8 where
        /// the character has them. States outside the idle, walk and run groups, and the MAX
        /// sentinel, change nothing else.
        /// </summary>
        private void SetSpeedForMatchingAnims()
        {
            AnimationState state = GetCurrentAnimState();
            if(IsIdleState(state))
            {
                if(GetCharacterState(AnimationState.DOWN_IDLE) != null) { GetCharacterState(AnimationState.DOWN_IDLE).AnimationSpeed = currentAnim.AnimSpeed; }
                if (GetCharacterState(AnimationState.UP_IDLE) != null) { GetCharacterState(AnimationState.UP_IDLE).AnimationSpeed = currentAnim.AnimSpeed; }
                if (GetCharacterState(AnimationState.LEFT_IDLE) != null) { GetCharacterState(AnimationState.LEFT_IDLE).AnimationSpeed = currentAnim.AnimSpeed; }
                if (GetCharacterState(AnimationState.RIGHT_IDLE) != null) { GetCharacterState(AnimationState.RIGHT_IDLE).AnimationSpeed = currentAnim.AnimSpeed; }
            }
            else if (IsWalkState(state))
            {
                if (GetCharacterState(AnimationState.DOWN_WALK) != null) { GetCharacterState(AnimationState.DOWN_WALK).AnimationSpeed = currentAnim.AnimSpeed; }
                if (GetCharacterState(AnimationState.UP_WALK) != null) { GetCharacterState(AnimationState.UP_WALK).AnimationSpeed = currentAnim.AnimSpeed; }
                if (GetCharacterState(AnimationState.LEFT_WALK) != null) { GetCharacterState(AnimationState.LEFT_WALK).AnimationSpeed = currentAnim.AnimSpeed; }
                if (GetCharacterState(AnimationState.RIGHT_WALK) != null) { GetCharacterState(AnimationState.RIGHT_WALK).AnimationSpeed = currentAnim.AnimSpeed; }
            }
            else if(IsRunState(state))
            {
                if (GetCharacterState(AnimationState.DOWN_RUN) != null) { GetCharacterState(AnimationState.DOWN_RUN).AnimationSpeed = currentAnim.AnimSpeed; }
                if (GetCharacterState(AnimationState.UP_RUN) != null) { GetCharacterState(AnimationState.UP_RUN).AnimationSpeed = currentAnim.AnimSpeed; }
                if (GetCharacterState(AnimationState.LEFT_RUN) != null) { GetCharacterState(AnimationState.LEFT_RUN).AnimationSpeed = currentAnim.AnimSpeed; }
                if (GetCharacterState(AnimationState.RIGHT_RUN) != null) { GetCharacterState(AnimationState.RIGHT_RUN).AnimationSpeed = currentAnim.AnimSpeed; }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the character lacks the state, so the callers can
        /// skip missing directions.
        /// </summary>
        private AnimationInfo GetCharacterState(AnimationState state)
        {
            if (currentCharacter.animationStates.ContainsKey(state))
            {
                return currentCharacter.animationStates[state];
            }
            return null;
        }

        /// <summary>
        /// MAX serves as a no-selection sentinel when animIdx is out of range; it belongs to none
        /// of the movement groups.
        /// </summary>
        private AnimationState GetCurrentAnimState()
        {
            if (animIdx >= 0 && animIdx < currentCharacterAnims.Count)
            {
                return currentCharacterAnims[animIdx];
            }
            return AnimationState.MAX;
        }

        /// <summary>
        /// Comma shrinks the frame count by one, except in EditShadow where it steps the character
        /// dropdown down instead.
        /// </summary>
        private void AnimFrameCountDown()
        {
            if (currentMode == TestZoneMode.EditShadow)
            {
                characterDropdown.DownList();
                return;
            }
            if (currentAnim != null)
            {
                currentAnim.TotalFrameChange(-1);
                RefreshSliders();
            }
        }

        /// <summary>
        /// Pushes the current animation's values into the slider variables and the flip checkbox;
        /// it reads currentAnim without a check, so it may only run after one has been set.
        /// </summary>
        private void RefreshSliders()
        {
            loopCount.Value = currentAnim.PauseBetweenLoops;
            speedCount.Value = currentAnim.AnimSpeed;
            frameCount.Value = currentAnim.TotalFrames;
            CB_flipAnim.SilentSet(currentAnim.HorizontalFlip);
        }

        /// <summary>
        /// Period grows the frame count by one, except in EditShadow where it steps the character
        /// dropdown up.
        /// </summary>
        private void AnimFrameCountUp()
        {
            if (currentMode == TestZoneMode.EditShadow)
            {
                characterDropdown.UpList();
                return;
            }
            if (currentAnim != null)
            {
                currentAnim.TotalFrameChange(1);
                RefreshSliders();
            }
        }

        /// <summary>
        /// U lowers the animation's timer value by one and refreshes the sliders to match.
        /// </summary>
        private void AnimTimerDown()
        {
            if (currentAnim != null)
            {
                currentAnim.AnimTimerChange(-1);
                RefreshSliders();
            }
        }

        private void AnimTimerUp()
        {
            if (currentAnim != null)
            {
                currentAnim.AnimTimerChange(1);
                RefreshSliders();
            }
        }

        /// <summary>
        /// Saves both the character animation data and the global frame hitbox table, since edits
        /// here change both; Ctrl+S in Update calls this with a null sender.
        /// </summary>
        private void SaveClicked(object sender)
        {
            BaseGame.AddBanner("Saved data");
            CharacterManager.SaveCharacterAnims();
            GameStatePlayGame.animationHitboxes.SaveData();
        }

        /// <summary>
        /// Adds a blank character under a temporary name, reloads the dropdown choices so that name
        /// can be selected, then opens the name entry with empty text; Update applies the entered
        /// name.
        /// </summary>
        private void NewClicked(object sender)
        {
            CharacterManager.AddNewCharacter(new CharacterInfo("NEW_CHARACTER"));
            characterDropdown.SetChoices(CharacterManager.GetSortedCharacterNameArray(false));
            SetCharacter("NEW_CHARACTER");
            enterName.EnterMode("");
            currentMode = TestZoneMode.EditName;
        }

        /// <summary>
        /// Loads the character data, then builds every control. characterDropdown and
        /// bodyVariantDropdown must exist before PopulateCurrentCharacterAnims at the end, because
        /// it reads the selected character and sets the body option.
        /// </summary>
        private void LoadCharacterAnims()
        {
            CharacterManager.LoadCharacterAnims();

            // Preview scale counter: starts at 2 and is limited to 1 through 4.
            previewSizeButton = new GUIControlCounter(new Rectangle(1506, 923, 150, 24), "Preview Size", 2, 1, 4);

            frameSlider = new GUIControlSlider(new Rectangle(900, 120, 600, 24), 20, "Frame count", frameCount);
            frameSlider.ValueChanged += FramesChanged;
            speedSlider = new GUIControlSlider(new Rectangle(900, 160, 600, 24), 20, "Speed", speedCount);
            speedSlider.ValueChanged += SpeedChanged;
            loopSlider = new GUIControlSlider(new Rectangle(900, 200, 600, 24), 20, "Loop", loopCount);
            loopSlider.ValueChanged += LoopChanged;

            // Lists characters by sorted name; ChangedCharacter then resolves the selection by
            // that text rather than by index.
            characterDropdown = new GUIControlDropdown(new Rectangle(180, 80, 180, 30), "Character ", CharacterManager.GetSortedCharacterNameArray(false), 0, BaseGame.GameWindowHeight - 100);
            characterDropdown.ChangedIndex += ChangedCharacter;
            copyCharacterDropdown = new GUIControlDropdown(new Rectangle(1500, 800, 180, 30), "Copy Character ", CharacterManager.GetSortedCharacterNameArray(false), 0, 300);
            // Offers the BodyVariant names; ChangedBody casts the chosen index straight to the
            // enum, so the option order has to match the enum's numeric values.
            bodyVariantDropdown = new GUIControlDropdown(new Rectangle(1700, 920, 180, 30), "Body ", UtilityFunctions.GetEnumValues(typeof(BodyVariant)), 0, BaseGame.GameWindowHeight - 100);
            bodyVariantDropdown.ChangedIndex = ChangedBody;
            // Placed 10 pixels right of the copy dropdown so the two read as one control.
            copyStateButton = new GUIControlButton(new Rectangle(copyCharacterDropdown.Location.Right + 10, 800, 100, 30), "Copy State", TextAlignment.CENTER);
            copyStateButton.Clicked += CopyStateClicked;
            newButton = new GUIControlButton(new Rectangle(380, 80, 100, 30), "New", TextAlignment.CENTER);
            newButton.Clicked += NewClicked;
            saveButton = new GUIControlButton(new Rectangle(600, 80, 100, 30), "Save", TextAlignment.CENTER);
            saveButton.Clicked += SaveClicked;
            cloneButton = new GUIControlButton(new Rectangle(490, 80, 100, 30), "Clone", TextAlignment.CENTER);
            cloneButton.Clicked += CloneClicked;
            collisionButton = new GUIControlButton(new Rectangle(750, 80, 100, 30), "Collision", TextAlignment.CENTER);
            collisionButton.Clicked += CollisionClicked;
            shadowButton = new GUIControlButton(new Rectangle(900, 80, 100, 30), "Shadow", TextAlignment.CENTER);
            shadowButton.Clicked += ShadowClicked;
            hitboxButton = new GUIControlButton(new Rectangle(1000, 80, 100, 30), "Hitbox", TextAlignment.CENTER);
            hitboxButton.Clicked += HitboxClicked;
            anchorButton = new GUIControlButton(new Rectangle(1100, 80, 100, 30), "Anchor", TextAlignment.CENTER);
            anchorButton.Clicked += AnchorClicked;
            showHitbox = new GUIControlCheckbox(new Rectangle(1500, BaseGame.GameWindowHeight - 50, 100, 30), "Show Hitbox");
            CB_flipAnim = new GUIControlCheckbox(new Rectangle(1500, BaseGame.GameWindowHeight - 100, 100, 30), "Flip anim");
            CB_flipAnim.EnabledChanged += FlipAnim;

            // Texture picker for the inline palette; its index is treated as a backgroundtextures
            // index both by the filter and by SetPaletteImage.
            textureList = new GUIControlDropdown(new Rectangle(1500, 100, 200, 30), "Textures", GetTextureList(), 0, -1);
            textureList.ChangedIndex = SetPaletteImage;
            // Only textures whose file path contains "/Raw" and that are used for compacted
            // sprites stay visible in the list.
            textureList.SetCustomFilter((int p) => { return BaseGame.backgroundtextures[p].FilePath.Contains("/Raw") && BaseGame.allSprites.IsUsedForCompactedSprites(p); });

            // Cleared first so a repeated call does not leave duplicate controls to update and
            // draw.
            uiControls.Clear();
            uiControls.AddRange(new List<GUIControlBase>() { newButton, saveButton, cloneButton, collisionButton, shadowButton, frameSlider, speedSlider, loopSlider, previewSizeButton,
                                    characterDropdown, copyCharacterDropdown, bodyVariantDropdown, copyStateButton, showHitbox, anchorButton, hitboxButton, CB_flipAnim});
            // Selects the first character's states before the data checks run, so currentAnim and
            // the sliders are ready.
            PopulateCurrentCharacterAnims();

            // Both checks run over all characters once at load, reporting counts through banners.
            TestCharacterAnimsForRunVersions();
            TestCharacterAnimsForFootsteps();
        }

        /// <summary>
        /// Does nothing until LoadCharacterAnims has built the dropdown; after that it resizes the
        /// open list to the new window height minus 130.
        /// </summary>
        internal void ChangedResolution()
        {
            if(characterDropdown != null) { characterDropdown.OverrideHeight = BaseGame.GameWindowHeight - 130; }
        }

        /// <summary>
        /// Writes the chosen body variant straight onto the current character, with no save until
        /// SaveClicked.
        /// </summary>
        private void ChangedBody(int newval)
        {
            currentCharacter.body = (BodyVariant)newval;
        }

        /// <summary>
        /// Builds names in backgroundtextures order, so entry i of the array describes texture i.
        /// </summary>
        private string[] GetTextureList()
        {
            List<string> nameList = new List<string>();

            for (int i = 0; i < BaseGame.backgroundtextures.Count; i++)
            {
                nameList.Add(BaseGame.backgroundtextures[i].FileName);
            }

            return nameList.ToArray();
        }

        /// <summary>
        /// Repairs characters that have walk states but lack run states and counts them, so one
        /// banner reports how many were changed.
        /// </summary>
        private void TestCharacterAnimsForRunVersions()
        {
            int count = 0;
            foreach (CharacterInfo character in CharacterManager.Characters)
            {
                if(character.HasWalkButNoRunAnims())
                {
                    count++;
                    character.FixNoRunAnims();
                }
            }
            if (count > 0) { BaseGame.AddBanner("There are " + count + " characters with walk but no run anims that have been corrected"); }
        }

        /// <summary>
        /// Only reports: each character missing footstep sounds is recorded as an error, and a
        /// banner gives the total.
        /// </summary>
        private void TestCharacterAnimsForFootsteps()
        {
            int count = 0;
            foreach (CharacterInfo character in CharacterManager.Characters)
            {
                if (character.HasAnimWithNoFootsteps())
                {
                    count++;
                    BaseGame.RecordError("Character " + character.Name + " without full footstep setup");
                }
            }
            if (count > 0) { BaseGame.AddBanner("There are " + count + " characters without full footstep sounds"); }
        }

        /// <summary>
        /// Handler for the flip checkbox, toggling the current animation's horizontal flip.
        /// </summary>
        private void FlipAnim()
        {
            if (currentAnim != null)
            {
                currentAnim.ToggleHorizontalFlip();
            }
        }

        /// <summary>
        /// Copies the selected state from the character in the copy dropdown onto the current one
        /// while keeping the current start frame, then copies per-frame hitboxes across. With a
        /// source starting at frame 100 with 3 frames and a current start of 500, hitboxes move
        /// from 100, 101, 102 to 500, 501, 502, skipping frames that have none.
        /// </summary>
        private void CopyStateClicked(object sender)
        {
            CharacterInfo copyCharacter = CharacterManager.GetCharacter(copyCharacterDropdown.CurrentOption);
            if (copyCharacter != null && animIdx >= 0 && animIdx < currentCharacterAnims.Count && copyCharacter.HasState(currentCharacterAnims[animIdx]))
            {
                AnimationInfo info = copyCharacter.TryGettingState(currentCharacterAnims[animIdx]);
                if (info != null)
                {
                    // SetInfoBasedOnState would take the source's start frame, so the current one
                    // is saved and put back to keep pointing at this character's sprites.
                    int oldStartFrame = currentAnim.StartFrame;
                    currentAnim.SetInfoBasedOnState(info);
                    currentAnim.SetStartFrame(oldStartFrame);

                    for (int i = 0; i < info.TotalFrameCount; i++)
                    {
                        int lookupIdx = info.StartFrame + i;
                        
                        // Only frames that have a hitbox are copied; target frames with no source
                        // hitbox keep whatever they already had.
                        if (GameStatePlayGame.animationHitboxes.Contains(lookupIdx))
                        {
                            GameStatePlayGame.animationHitboxes.SetCollision(currentAnim.StartFrame + i, new Component_Collision(GameStatePlayGame.animationHitboxes.GetCollision(lookupIdx)));
                        }
                    }

                    RefreshSliders();
                }
            }
            else if(copyCharacter != null)
            {
                BaseGame.AddBanner("No state to copy on character " + copyCharacter.Name, Color.Red);
            }
        }

        /// <summary>
        /// Same flow as NewClicked, but the new character is built from the current one, and the
        /// copy dropdown is also refreshed so the clone can be a copy source at once.
        /// </summary>
        private void CloneClicked(object sender)
        {
            CharacterManager.AddNewCharacter(new CharacterInfo("NEW_CHARACTER", currentCharacter));
            characterDropdown.SetChoices(CharacterManager.GetSortedCharacterNameArray(false));
            copyCharacterDropdown.SetChoices(CharacterManager.GetSortedCharacterNameArray(false));
            SetCharacter("NEW_CHARACTER");
            enterName.EnterMode("");
            currentMode = TestZoneMode.EditName;
        }

        /// <summary>
        /// Slider handler applying the loop pause from loopCount.
        /// </summary>
        private void LoopChanged()
        {
            if(currentAnim != null)
            {
                currentAnim.SetLoopPause(loopCount.Value);
            }
        }

        /// <summary>
        /// Slider handler applying the speed and spreading it to the same movement group's other
        /// directions.
        /// </summary>
        private void SpeedChanged()
        {
            if(currentAnim != null)
            {
                currentAnim.SetSpeed(speedCount.Value);
                SetSpeedForMatchingAnims();
            }
        }

        /// <summary>
        /// Slider handler applying the frame count from frameCount.
        /// </summary>
        private void FramesChanged()
        {
            if(currentAnim != null)
            {
                currentAnim.SetFrameCount(frameCount.Value);
            }
        }

        /// <summary>
        /// Shadow editing draws at fixed screen positions, so zoom is reset to 1 first.
        /// </summary>
        private void ShadowClicked(object sender)
        {
            BaseGame.camera.Zoom = 1;
            currentMode = TestZoneMode.EditShadow;
        }

        /// <summary>
        /// Hitbox editing needs a frame to work on, so nothing happens without a current animation.
        /// </summary>
        private void HitboxClicked(object sender)
        {
            if(currentAnim != null)
            {
                BaseGame.camera.Zoom = 1;
                currentMode = TestZoneMode.EditHitbox;
            }
        }

        /// <summary>
        /// Anchor editing also needs a current animation; zoom is reset so mouse positions match
        /// the 2x drawing.
        /// </summary>
        private void AnchorClicked(object sender)
        {
            if(currentAnim != null)
            {
                BaseGame.camera.Zoom = 1;
                currentMode = TestZoneMode.EditAnchor;
            }
        }

        /// <summary>
        /// Enters collision rectangle editing at zoom 1; the C key uses this too.
        /// </summary>
        private void CollisionClicked(object sender)
        {
            BaseGame.camera.Zoom = 1;
            currentMode = TestZoneMode.EditCollision;
        }

        /// <summary>
        /// Runs hitbox editing in two stages: while HitboxEditMode is set the prefab collision
        /// panel owns input, otherwise keys work on the current frame's entry in the hitbox table.
        /// Entries are keyed by sprite index, StartFrame + CurrentFrame, so start frame 200 on
        /// frame 3 edits entry 203.
        /// </summary>
        private void EditHitboxUpdate()
        {
            //draw over the collison UI
            if (HitboxEditMode)
            {
                GameStateGameModeEditor.editPrefabCollisionPanel.Update();
                if (GameStateGameModeEditor.editPrefabCollisionPanel.Finished)
                {
                    // Stores the panel's edited collision under the frame's sprite index, then
                    // restores this editor's key bindings that were removed when the panel opened.
                    GameStatePlayGame.animationHitboxes.SetCollision(editingObject.ObjectSprites[0].SpriteIdx, editingObject.collisionComp);
                    GameStateGameModeEditor.editPrefabCollisionPanel.Cleanup();
                    InitKeys();
                    HitboxEditMode = false;
                }
            }
            //edit the whole hitbox
            else
            {
                if (BaseGame.WasKeyPressed_Old(Keys.Escape))
                {
                    BaseGame.mouseInput.ResetMouseCursorState();
                    currentMode = TestZoneMode.EditAnims;
                }

                HandleCurrentAnimControls();

                if (BaseGame.WasKeyPressed_Old(Keys.Back))
                {
                    // Backspace deletes the hitbox stored for the frame currently shown.
                    GameStatePlayGame.animationHitboxes.RemoveCollision(currentAnim.StartFrame + currentAnim.CurrentFrame);
                }

                if (BaseGame.WasKeyPressed_Old(Keys.OemPlus))
                {
                    // Plus wraps the current frame in a throwaway InteractableObject so the prefab
                    // collision panel can edit it like an object's collision.
                    HitboxEditMode = true;
                    editingObject = new InteractableObject();
                    //set sprite
                    editingObject.ObjectSprites = new List<SpriteForObject>() { new SpriteForObject() { SpriteIdx = currentAnim.StartFrame + currentAnim.CurrentFrame } };
                    editingObject.ExpandedSprite = true;
                    editingObject.type = InteractType.Bed;
                    //set collision
                    editingObject.collisionComp = GameStatePlayGame.animationHitboxes.GetCollision(currentAnim.StartFrame + currentAnim.CurrentFrame);
                    // Sized at twice the sprite's source size, matching the 2x scale the frames
                    // are drawn at here.
                    editingObject.Location.Size = BaseGame.allSprites.GetExpandedSprite(currentAnim.StartFrame + currentAnim.CurrentFrame).sourceSize * new Point(2);
                    // Bindings are removed before the panel takes over so arrow and timer keys do
                    // not also edit the animation.
                    CleanupKeys();
                    GameStateGameModeEditor.editPrefabCollisionPanel.Setup(editingObject, false);
                }
            }
        }

        /// <summary>
        /// A left click inside the character area adds an anchor point on the current frame in
        /// unscaled sprite pixels. For a state size of 16 by 24 at position (960, 580) the area is
        /// (944, 556, 32, 48), and a click at (960, 580) gives (16, 24) / 2 = (8, 12).
        /// </summary>
        private void EditAnchorUpdate()
        {
            if (BaseGame.mouseInput.mouseLeftPressed)
            {
                // The area starts one state size above and left of characterAnimPosition and spans
                // twice that size, because the character is drawn at 2x centered there.
                Rectangle characterRectangle = new Rectangle(characterAnimPosition - currentCharacter.GetSizeForState(currentCharacterAnims[animIdx]), currentCharacter.GetSizeForState(currentCharacterAnims[animIdx]) * new Point(2));
                if (characterRectangle.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    currentAnim.AddAnchorPoint((BaseGame.mouseInput.MousePosition.Location - characterRectangle.Location) / new Point(2), currentAnim.CurrentFrame);
                }
            }

            HandleCurrentAnimControls();

            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                BaseGame.mouseInput.ResetMouseCursorState();
                currentMode = TestZoneMode.EditAnims;
            }
        }

        /// <summary>
        /// Offset mode reuses the playback controls and keeps the animation playing while the arrow
        /// bindings move it.
        /// </summary>
        private void EditOffsetUpdate()
        {
            HandleCurrentAnimControls();

            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                BaseGame.mouseInput.ResetMouseCursorState();
                currentMode = TestZoneMode.EditAnims;
            }

            if (currentAnim != null)
            {
                if (state == AnimPlayingState.PLAY) { currentAnim.Update(HandleKeyFrame); }
            }
        }

        /// <summary>
        /// Callback passed to ActiveAnimation.Update for frames that carry a sound name; it only
        /// plays when PlaySFX is on.
        /// </summary>
        internal void HandleKeyFrame(int frame, string soundname)
        {
            if (PlaySFX)
            {
                SoundManager.PlaySound(soundname);
            }
        }

        /// <summary>
        /// Drags or resizes the character's ShadowRect with the mouse or gamepad A button and
        /// nudges it with keys. characterSize is four times the character size, so for a 16 by 32
        /// character X is kept between -32 and 64 minus the width, and Y between -64 and 128 minus
        /// the height.
        /// </summary>
        private void EditShadowUpdate()
        {
            Point characterSize = currentCharacter.GetSize() * new Point(4);

            // The hit area is drawn from a fixed (150, 250) origin plus the shadow location, not
            // from the shadow tile grid in Draw.
            Rectangle characterRectangle = new Rectangle(new Point(150, 250) + currentCharacter.ShadowRect.Location, currentCharacter.ShadowRect.Size);

            // Moving wins when the cursor is over the shadow and no resize is latched, or when a
            // move is already latched; everywhere else the drag resizes.
            if ((characterRectangle.Intersects(BaseGame.mouseInput.MousePosition) && mouseMode != LockMouseMode.RESIZE) || mouseMode == LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);

                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    mouseMode = LockMouseMode.MOVE;
                    Vector2 posChange = BaseGame.mouseInput.GetPositionChange();
                    // The pointer's change since the last frame is added, then clamped: at least
                    // minus half the scaled size, at most the scaled size minus the width.
                    currentCharacter.ShadowRect.X = Math.Max(-characterSize.X / 2, Math.Min(currentCharacter.ShadowRect.X + (int)posChange.X, characterSize.X - currentCharacter.ShadowRect.Width));
                    currentCharacter.ShadowRect.Y = Math.Max(-characterSize.Y / 2, Math.Min(currentCharacter.ShadowRect.Y + (int)posChange.Y, characterSize.Y - currentCharacter.ShadowRect.Height));
                    
                }
                else
                {
                    mouseMode = LockMouseMode.NONE;
                }
            }
            else if(mouseMode != LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Resize);

                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    mouseMode = LockMouseMode.RESIZE;
                    Vector2 posChange = BaseGame.mouseInput.GetPositionChange();
                    // Width and height stay at least 1 and cannot reach past the scaled character
                    // size from the current position.
                    currentCharacter.ShadowRect.Width = Math.Max(Math.Min(currentCharacter.ShadowRect.Width + (int)posChange.X, characterSize.X - currentCharacter.ShadowRect.X),1);
                    currentCharacter.ShadowRect.Height = Math.Max(Math.Min(currentCharacter.ShadowRect.Height + (int)posChange.Y, characterSize.Y - currentCharacter.ShadowRect.Y),1);
                }
                else
                {
                    mouseMode = LockMouseMode.NONE;
                }
            }

            // Right click clears the draw offset of the tile under the mouse, which Draw found on
            // the previous frame.
            if(BaseGame.mouseInput.mouseRightClickedOnScreen && editShadowMouseOver != null)
            {
                editShadowMouseOver.DrawOffset = Point.Zero;
            }

            // Shift with the key held moves every frame; without Shift only the press frame moves
            // one pixel.
            if (BaseGame.IsShiftDown() && BaseGame.IsKeyDown_Old(Keys.D) || BaseGame.WasKeyPressed_Old(Keys.D)) { currentCharacter.ShadowRect.X += 1; }
            if (BaseGame.IsShiftDown() && BaseGame.IsKeyDown_Old(Keys.A) || BaseGame.WasKeyPressed_Old(Keys.A)) { currentCharacter.ShadowRect.X -= 1; }
            if (BaseGame.IsShiftDown() && BaseGame.IsKeyDown_Old(Keys.W) || BaseGame.WasKeyPressed_Old(Keys.W)) { currentCharacter.ShadowRect.Y -= 1; }
            if (BaseGame.IsShiftDown() && BaseGame.IsKeyDown_Old(Keys.S) || BaseGame.WasKeyPressed_Old(Keys.S)) { currentCharacter.ShadowRect.Y += 1; }

            // Numpad keys change size by one per press, and the else chain means only one of them
            // acts per frame.
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad6)) { currentCharacter.ShadowRect.Width += 1; }
            else if (BaseGame.WasKeyPressed_Old(Keys.NumPad4)) { currentCharacter.ShadowRect.Width -= 1; }
            else if (BaseGame.WasKeyPressed_Old(Keys.NumPad8)) { currentCharacter.ShadowRect.Height -= 1; }
            else if (BaseGame.WasKeyPressed_Old(Keys.NumPad2)) { currentCharacter.ShadowRect.Height += 1; }

            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                BaseGame.mouseInput.ResetMouseCursorState();
                currentMode = TestZoneMode.EditAnims;
            }

            // 1 and 2 step through characters so shadows can be compared without leaving the mode.
            if (BaseGame.WasKeyPressed_Old(Keys.D1))
            {
                characterDropdown.DownList();
            }
            if (BaseGame.WasKeyPressed_Old(Keys.D2))
            {
                characterDropdown.UpList();
            }
        }

        /// <summary>
        /// Screen point where the large character is drawn: window center shifted 40 pixels down.
        /// Collision and anchor hit tests use it without the camera offset that Draw adds.
        /// </summary>
        Point characterAnimPosition { get { return BaseGame.GameWindowRect.Center + new Point(0, 40); } }

        /// <summary>
        /// Same drag logic as the shadow editor, applied to CollisionRectangle with a 2x character
        /// size: for a 16 by 32 character X stays between 0 and 32 minus the width, and Y between 0
        /// and 64 minus the height. N and M then step to the next or previous character in list
        /// order.
        /// </summary>
        private void EditCollisionUpdate()
        {
            Point characterSize = currentCharacter.GetSize() * new Point(2);

            // Positioned relative to the top-left of the 2x character drawn around
            // characterAnimPosition, matching the red rectangle DrawOverlay draws.
            Rectangle characterRectangle = new Rectangle(characterAnimPosition - currentCharacter.GetSize() + currentCharacter.CollisionRectangle.Location, currentCharacter.CollisionRectangle.Size);

            if ((characterRectangle.Intersects(BaseGame.mouseInput.MousePosition) && mouseMode != LockMouseMode.RESIZE) || mouseMode == LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);

                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    mouseMode = LockMouseMode.MOVE;
                    Vector2 posChange = BaseGame.mouseInput.GetPositionChange();
                    currentCharacter.CollisionRectangle.X = Math.Max(0, Math.Min(currentCharacter.CollisionRectangle.X + (int)posChange.X, characterSize.X - currentCharacter.CollisionRectangle.Width));
                    currentCharacter.CollisionRectangle.Y = Math.Max(0, Math.Min(currentCharacter.CollisionRectangle.Y + (int)posChange.Y, characterSize.Y - currentCharacter.CollisionRectangle.Height));
                    
                }
                else
                {
                    mouseMode = LockMouseMode.NONE;
                }
            }
            else if(mouseMode != LockMouseMode.MOVE)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Resize);

                if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    mouseMode = LockMouseMode.RESIZE;
                    Vector2 posChange = BaseGame.mouseInput.GetPositionChange();
                    currentCharacter.CollisionRectangle.Width = Math.Max(Math.Min(currentCharacter.CollisionRectangle.Width + (int)posChange.X, characterSize.X - currentCharacter.CollisionRectangle.X),1);
                    currentCharacter.CollisionRectangle.Height = Math.Max(Math.Min(currentCharacter.CollisionRectangle.Height + (int)posChange.Y, characterSize.Y - currentCharacter.CollisionRectangle.Y),1);
                }
                else
                {
                    mouseMode = LockMouseMode.NONE;
                }
            }

            if (BaseGame.IsShiftDown() && BaseGame.IsKeyDown_Old(Keys.D) || BaseGame.WasKeyPressed_Old(Keys.D)) { currentCharacter.CollisionRectangle.X += 1; }
            if (BaseGame.IsShiftDown() && BaseGame.IsKeyDown_Old(Keys.A) || BaseGame.WasKeyPressed_Old(Keys.A)) { currentCharacter.CollisionRectangle.X -= 1; }
            if (BaseGame.IsShiftDown() && BaseGame.IsKeyDown_Old(Keys.W) || BaseGame.WasKeyPressed_Old(Keys.W)) { currentCharacter.CollisionRectangle.Y -= 1; }
            if (BaseGame.IsShiftDown() && BaseGame.IsKeyDown_Old(Keys.S) || BaseGame.WasKeyPressed_Old(Keys.S)) { currentCharacter.CollisionRectangle.Y += 1; }

            // Unlike the shadow editor these are separate ifs, so several numpad keys pressed in
            // the same frame all apply.
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad6)) { currentCharacter.CollisionRectangle.Width += 1; }
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad4)) { currentCharacter.CollisionRectangle.Width -= 1; }
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad8)) { currentCharacter.CollisionRectangle.Height -= 1; }
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad2)) { currentCharacter.CollisionRectangle.Height += 1; }

            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                BaseGame.mouseInput.ResetMouseCursorState();
                currentMode = TestZoneMode.EditAnims;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.N))
            {
                // The while with an immediate break moves at most one step and does nothing past
                // the last character.
                int idx = (CharacterManager.Characters.IndexOf(currentCharacter) + 1);
                
                while(idx < CharacterManager.Characters.Count)
                {
                    SetCharacter(CharacterManager.Characters[idx].Name);
                    break;
                }
            }

            if (BaseGame.WasKeyPressed_Old(Keys.M))
            {
                // Moves one character back and stops at index 0.
                int idx = (CharacterManager.Characters.IndexOf(currentCharacter) - 1);

                while (idx >= 0)
                {
                    SetCharacter(CharacterManager.Characters[idx].Name);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Replaces this character's states with copies of the aging setup's second character's
        /// states, then shifts each start frame back: 12 for idle states and 24 for the rest. A
        /// walk state starting at 1000 becomes 976. Only start frame, frame count, speed and flip
        /// are passed into each new AnimationInfo.
        /// </summary>
        private void ConvertCharacterForAging()
        {
            AgingSetup aging = CharacterManager.GetAgingCharacter(currentCharacter);
            if(aging != null && aging.GetSecondCharacter() != null)
            {
                currentCharacter.animationStates.Clear();
                foreach(KeyValuePair<AnimationState, AnimationInfo> kvp in aging.GetSecondCharacter().animationStates)
                {
                    currentCharacter.animationStates.Add(kvp.Key, new AnimationInfo(kvp.Value.StartFrame, kvp.Value.TotalFrameCount, kvp.Value.AnimationSpeed, kvp.Value.HorizontalFlip));
                    currentCharacter.animationStates[kvp.Key].StartFrame -= (IsIdleState(kvp.Key) ? 12 : 24);
                }
                PopulateCurrentCharacterAnims();
            }
        }

        /// <summary>
        /// The three group tests each check the four directional variants of one movement; they
        /// decide speed sharing and the footstep colour in DrawState.
        /// </summary>
        private bool IsIdleState(AnimationState state)
        {
            return (state == AnimationState.LEFT_IDLE || state == AnimationState.RIGHT_IDLE || state == AnimationState.DOWN_IDLE || state == AnimationState.UP_IDLE);
        }
        private bool IsWalkState(AnimationState state)
        {
            return (state == AnimationState.LEFT_WALK || state == AnimationState.RIGHT_WALK || state == AnimationState.DOWN_WALK || state == AnimationState.UP_WALK);
        }
        private bool IsRunState(AnimationState state)
        {
            return (state == AnimationState.LEFT_RUN || state == AnimationState.RIGHT_RUN || state == AnimationState.DOWN_RUN || state == AnimationState.UP_RUN);
        }

        /// <summary>
        /// Shared playback controls: Space toggles pause, Left and Right step one frame, and the
        /// scroll wheel moves the state list offset by 5, never below 0. Scrolling down, which
        /// gives a negative difference, moves the list further into the enum.
        /// </summary>
        private void HandleCurrentAnimControls()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Space))
            {
                state = state == AnimPlayingState.PAUSE ? AnimPlayingState.PLAY : AnimPlayingState.PAUSE;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Left) && currentAnim != null)
            {
                currentAnim.FrameChange(-1);
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Right) && currentAnim != null)
            {
                currentAnim.FrameChange(1);
            }
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                FirstAnimStateOffset += 5;
                if (FirstAnimStateOffset < 0)
                {
                    FirstAnimStateOffset = 0;
                }
            }
            else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                FirstAnimStateOffset -= 5;
                if (FirstAnimStateOffset < 0)
                {
                    FirstAnimStateOffset = 0;
                }
            }
        }

        /// <summary>
        /// Inline palette mode: Escape leaves, Enter sets the start frame to the picked palette
        /// sprite, L swaps to the previous palette image, and brackets step the image index by one.
        /// </summary>
        private void InlineEditUpdate()
        {
            if(BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                BaseGame.mouseInput.ResetMouseCursorState();
                currentMode = TestZoneMode.EditAnims;
            }

            if(BaseGame.WasKeyPressed_Old(Keys.Enter))
            {
                currentAnim.SetStartFrame(paletteSprite);
            }

            if (BaseGame.WasKeyPressed_Old(Keys.L))
            {
                // SetPaletteImage stores the current image as last before switching, so pressing L
                // again swaps back.
                SetPaletteImage(lastPaletteImage);
            }

            if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
            {
                paletteImage--;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
            {
                paletteImage++;
            }
            // Only scrolls when the mouse is over the left state list column, and here the offset
            // is clamped between 0 and MAX.
            if (BaseGame.mouseInput.MousePosition.X < 300)
            {
                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    FirstAnimStateOffset += 5;
                    if (FirstAnimStateOffset > (int)AnimationState.MAX)
                    {
                        FirstAnimStateOffset = (int)AnimationState.MAX;
                    }
                }
                else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    FirstAnimStateOffset -= 5;
                    if (FirstAnimStateOffset < 0)
                    {
                        FirstAnimStateOffset = 0;
                    }
                }
            }

            // The texture list is only updated here, since it is drawn only by DrawPalette.
            textureList.Update();
        }

        /// <summary>
        /// Per-frame entry point; exactly one branch runs, chosen by currentMode, and EditAnims is
        /// the fall-through branch holding the toolbar and keyboard shortcuts.
        /// </summary>
        public void Update()
        {
            if(currentMode == TestZoneMode.EditName)
            {
                enterName.Update();
                if (enterName.ReadyToGo)
                {
                    // The entered name is captured first; the name is set while the dropdown and
                    // lookup still resolve the old one, then the lookup and both dropdowns are
                    // rebuilt and the character is reselected by its new name.
                    string oldname = enterName.currentName;
                    currentCharacter.Name = enterName.currentName;
                    CharacterManager.UpdateLookup();
                    characterDropdown.SetChoices(CharacterManager.GetSortedCharacterNameArray(false));
                    copyCharacterDropdown.SetChoices(CharacterManager.GetSortedCharacterNameArray(false));
                    SetCharacter(oldname);
                    currentMode = TestZoneMode.EditAnims;
                }
            }
            else if (currentMode == TestZoneMode.EditCollision)
            {
                EditCollisionUpdate();
            }
            else if(currentMode == TestZoneMode.EditShadow)
            {
                EditShadowUpdate();
            }
            else if(currentMode == TestZoneMode.EditAnchor)
            {
                EditAnchorUpdate();
            }
            else if(currentMode == TestZoneMode.EditOffset)
            {
                EditOffsetUpdate();
            }
            else if(currentMode == TestZoneMode.EditHitbox)
            {
                EditHitboxUpdate();
            }
            else if(currentMode == TestZoneMode.InlineEdit)
            {
                InlineEditUpdate();
            }
            else if(currentMode == TestZoneMode.EditSFX)
            {
                soundPicker.Update();
                // Set every frame while the picker is open, so key bindings do not edit the
                // animation underneath it.
                BaseGame.inputManager.SuspendKeysForFrame = true;
                if (soundPicker.Finished)
                {
                    currentMode = TestZoneMode.EditAnims;
                    soundPicker = null;
                }
            }
            else
            {
                // Toolbar controls only react in this default mode; the sub-modes call their own
                // update instead.
                for (int i = 0; i < uiControls.Count; i++)
                {
                    uiControls[i].Update();
                }
                BaseGame.CheckCameraZoomControls();

                // Shortcuts are skipped while a text field has focus, so typing does not trigger
                // them.
                if (!BaseGame.IsInputtingText)
                {
                    // Ctrl+S saves, while plain S, tested further down, opens shadow mode; the
                    // Ctrl test keeps the two apart.
                    if(BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
                    {
                        SaveClicked(null);
                    }
                    if (BaseGame.WasKeyPressed_Old(Keys.Escape))
                    {
                        GameStateGameModeEditor.ToggleTestZone();
                    }
                    if(BaseGame.WasKeyPressed_Old(Keys.Delete))
                    {
                        // After deleting, the state list is rebuilt, which also clamps animIdx to
                        // the shorter list.
                        if (currentCharacterAnims.Count > 0 && animIdx < currentCharacterAnims.Count)
                        {
                            currentCharacter.DeleteAnimationState(currentCharacterAnims[animIdx]);
                            PopulateCurrentCharacterAnims();
                        }
                    }
                    if (BaseGame.WasKeyPressed_Old(Keys.H))
                    {
                        // H flips the checkbox value, the same control the flip handler is wired
                        // to.
                        CB_flipAnim.Checked = !CB_flipAnim.Checked;
                    }
                    if (BaseGame.WasKeyPressed_Old(Keys.C))
                    {
                        CollisionClicked(null);
                    }
                    if (BaseGame.WasKeyPressed_Old(Keys.A))
                    {
                        BaseGame.camera.Zoom = 1;
                        currentMode = TestZoneMode.EditAnchor;
                    }
                    if (BaseGame.WasKeyPressed_Old(Keys.O))
                    {
                        BaseGame.camera.Zoom = 1;
                        currentMode = TestZoneMode.EditOffset;
                    }
                    if(BaseGame.WasKeyPressed_Old(Keys.S) && !BaseGame.IsCtrlDown())
                    {
                        ShadowClicked(null);
                    }
                    if(BaseGame.WasKeyPressed_Old(Keys.F2))
                    {
                        enterName.EnterMode(currentCharacter.Name);
                        currentMode = TestZoneMode.EditName;
                    }
                    if(BaseGame.WasKeyPressed_Old(Keys.F3) && currentAnim != null)
                    {
                        ChooseSpriteFromEditor();
                    }
                    if(BaseGame.WasKeyPressed_Old(Keys.F4) && currentAnim != null)
                    {
                        SpriteListEditor.OpenImageFile(currentAnim.StartFrame);
                    }
                    if(BaseGame.WasKeyPressed_Old(Keys.F5))
                    {
                        PlaySFX = !PlaySFX;
                    }
                    if(BaseGame.WasKeyPressed_Old(Keys.F6))
                    {
                        currentMode = TestZoneMode.InlineEdit;
                    }
                    // The animation only advances in this mode while playing and no text input is
                    // active.
                    if (currentAnim != null)
                    {
                        if (state == AnimPlayingState.PLAY) { currentAnim.Update(HandleKeyFrame); }
                    }

                    if (BaseGame.WasKeyPressed_Old(Keys.D1))
                    {
                        characterDropdown.DownList();
                    }
                    if (BaseGame.WasKeyPressed_Old(Keys.D2))
                    {
                        characterDropdown.UpList();
                    }

                    // Middle click adds the sound key frames of the same state on the
                    // copy-dropdown character onto the current animation, frame by frame.
                    if(BaseGame.mouseInput.mouseMiddleClicked)
                    {
                        CharacterInfo copyCharacter = CharacterManager.GetCharacter(copyCharacterDropdown.CurrentOption);
                        if (copyCharacter != null && animIdx >= 0 && animIdx < currentCharacterAnims.Count && copyCharacter.HasState(currentCharacterAnims[animIdx]))
                        {
                            AnimationInfo info = copyCharacter.TryGettingState(currentCharacterAnims[animIdx]);

                            if (info != null)
                            {
                                if (info.AudioKeyFrames != null)
                                {
                                    foreach (KeyValuePair<int, string> kvp in info.AudioKeyFrames)
                                    {
                                        currentAnim.AddSFXOnFrame(kvp.Key, kvp.Value);
                                    }
                                }
                            }
                        }
                    }

                    HandleCurrentAnimControls();

                    // Selects the previous state the character has in enum order, wrapping from 0
                    // to MAX - 1. With states 2, 5 and 9 and current 5 it lands on 2; from 2 it
                    // wraps round to 9. It assumes animIdx points at an entry, and the search ends
                    // because the current state is in the list.
                    if(BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
                    {
                        int directionIdx = (int)currentCharacterAnims[animIdx] - 1;
                        if(directionIdx < 0) { directionIdx = (int)AnimationState.MAX - 1; }
                        while(!currentCharacterAnims.Contains((AnimationState)directionIdx))
                        {
                            directionIdx--;
                            if(directionIdx < 0){ directionIdx = (int)AnimationState.MAX - 1; }
                        }
                        // The list offset jumps to the new state so it shows at the top of the
                        // list.
                        FirstAnimStateOffset = directionIdx;
                        animIdx = currentCharacterAnims.IndexOf((AnimationState)directionIdx);
                        UpdateCurrentAnim();
                    }
                    // Next state in enum order, wrapping from MAX to 0; from 9 in the 2, 5, 9
                    // example it tries 10 up to MAX - 1, then 0 and 1, and stops at 2.
                    if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
                    {
                        int directionIdx = (int)currentCharacterAnims[animIdx] + 1;
                        if (directionIdx == (int)AnimationState.MAX) { directionIdx = 0; }
                        while (!currentCharacterAnims.Contains((AnimationState)directionIdx))
                        {
                            directionIdx++;
                            if (directionIdx == (int)AnimationState.MAX) { directionIdx = 0; }
                        }
                        FirstAnimStateOffset = directionIdx;
                        animIdx = currentCharacterAnims.IndexOf((AnimationState)directionIdx);
                        UpdateCurrentAnim();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the bindings, switches to the sprite list editor showing the current start
        /// frame, records whether Shift was held, and registers ChosenSprite to run when the editor
        /// returns.
        /// </summary>
        private void ChooseSpriteFromEditor()
        {
            CleanupKeys();
            BaseGame.ToggleSpriteListEditorMode();

            if (currentCharacterAnims.Count > 0 && animIdx > -1 && animIdx < currentCharacterAnims.Count)
            {
                BaseGame.spriteListEditor.SetPurpose("Choose " + characterDropdown.CurrentOption + "'s start frame for " + currentCharacterAnims[animIdx].ToString());
            }
            if (currentAnim != null)
            {
                BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED);
                BaseGame.spriteListEditor.SetSelectedSpriteIndex(currentAnim.StartFrame);
            }
            convertAll = BaseGame.IsShiftDown();
            // ChosenSprite clears this action again, so the handler fires for one return only.
            GameStateGameModeEditor.returnFromSpriteEditorAction += ChosenSprite;
        }

        /// <summary>
        /// Draws the world-space part: nothing while the hitbox panel is open, otherwise a white
        /// backdrop, then the palette, the shadow tile grid, or the large character with a strip of
        /// all states, depending on mode.
        /// </summary>
        public void Draw(BaseGame game)
        {
            if (currentMode == TestZoneMode.EditHitbox && HitboxEditMode)
            {
                return;
            }

            game.DrawColoredRectangle(BaseGame.CameraWindowRect, Color.White);

            if(currentMode == TestZoneMode.InlineEdit)
            {
                DrawPalette(game);
                return;
            }
            if(currentMode == TestZoneMode.EditSFX)
            {
                return;
            }

            if (currentMode == TestZoneMode.EditShadow)
            {
                // Reset every frame and set again only if a tile is under the mouse, so shadow
                // edits by key or right click affect only what is hovered.
                editShadowMouseOver = null;
                if (currentCharacter != null)
                {
                    // Tiles start at the top-left of the camera window plus (10, 50), each twice
                    // the character size, wrapping to a new row when the next tile would pass the
                    // window width.
                    Point offsetCharacterSprite = new Point(BaseGame.CameraWindowRect.X + 10, BaseGame.CameraWindowRect.Y + 50);
                    Point characterSize = currentCharacter.GetSize() * new Point(2);
                    //Draw the overlap line
                    game.DrawLine(Color.Purple * 0.2f, new Vector2(0, offsetCharacterSprite.Y + currentCharacter.ShadowRect.Location.Y + currentCharacter.ShadowRect.Size.Y / 2 + 20),
                        new Vector2(BaseGame.GameWindowWidth, offsetCharacterSprite.Y + currentCharacter.ShadowRect.Location.Y + currentCharacter.ShadowRect.Size.Y / 2 + 20), 2f);

                    // Every state is drawn with the same shadow rectangle so its placement can be
                    // checked against each pose.
                    foreach (KeyValuePair<AnimationState, AnimationInfo> kvp in currentCharacter.animationStates)
                    {
                        //draw offset indicator if there is an offset
                        if(kvp.Value.DrawOffset != Point.Zero)
                        {
                            // A dark overlay marks states whose draw offset is not zero.
                            game.DrawColoredRectangle(new Rectangle(offsetCharacterSprite, characterSize), Color.Black * 0.2f);
                        }

                        //Draw shadow
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(Component_Shadow.SHADOWS[0]), new Rectangle(offsetCharacterSprite + currentCharacter.ShadowRect.Location, currentCharacter.ShadowRect.Size), Color.White * 0.5f);

                        //Draw character animation
                        ActiveAnimation anim = new ActiveAnimation(kvp.Value, true);
                        
                        anim.Draw(game, new Rectangle(offsetCharacterSprite, characterSize), Color.White, null, true);

                        // Hover marks this state as the target for shadow offset keys and labels
                        // it above the tile.
                        if (BaseGame.MouseRelativePosition.Intersects(new Rectangle(offsetCharacterSprite, characterSize)))
                        {
                            editShadowMouseOver = kvp.Value;
                            game.DrawRectOutline(Color.Gold, new Rectangle(offsetCharacterSprite, characterSize), 1f);
                            game.DrawString(kvp.Key.ToString(), new Vector2(offsetCharacterSprite.X, offsetCharacterSprite.Y - 30), Color.Black);
                        }

                        //Draw the origin pointer
                        game.DrawFocusLine(offsetCharacterSprite.X + currentCharacter.ShadowRect.Location.X + currentCharacter.ShadowRect.Size.X / 2, offsetCharacterSprite.Y + currentCharacter.ShadowRect.Location.Y + currentCharacter.ShadowRect.Size.Y / 2, Color.Black*0.5f, 2);
                        offsetCharacterSprite.X += characterSize.X;
                        // With characters 32 pixels wide at 2x and the camera at x 0, tiles sit at
                        // 10, 42, 74 and so on until the next one would end past the window width.
                        if (offsetCharacterSprite.X + characterSize.X > BaseGame.GameWindowWidth)
                        {
                            offsetCharacterSprite.X = BaseGame.CameraWindowRect.X + 10;
                            offsetCharacterSprite.Y += characterSize.Y;
                        }
                    }
                }
            }
            else
            {
                //draw the big size character
                if (currentAnim != null)
                {
                    // The large character sits at characterAnimPosition shifted by the camera
                    // window location, so it follows the camera while hit tests in the edit modes
                    // do not.
                    Point baseSize = characterAnimPosition + BaseGame.CameraWindowRect.Location;

                    if (currentCharacter != null)
                    {
                        // The shadow is placed relative to the character's top-left, one character
                        // size above and left of the center point.
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(Component_Shadow.SHADOWS[0]), new Rectangle(baseSize - currentCharacter.GetSize() + currentCharacter.ShadowRect.Location, currentCharacter.ShadowRect.Size), Color.White * 0.5f);
                    }

                    currentAnim.EditorDraw(game, baseSize);
                    if (currentMode == TestZoneMode.EditHitbox || showHitbox.Checked)
                    {
                        // The hitbox for the shown frame's sprite index is drawn over the
                        // character's editor draw area, flipped with the animation.
                        GameStatePlayGame.animationHitboxes.Draw(game, currentAnim.StartFrame + currentAnim.CurrentFrame, currentAnim.GetEditorDrawLocation(baseSize), currentAnim.HorizontalFlip);
                    }
                }

                // Strip of every state's animation, each placed one sprite width times 2 plus 15
                // pixels to the right of the last and labelled below; it stops once it passes 50
                // pixels from the right edge.
                Point offset = new Point(250, 300) + BaseGame.CameraWindowRect.Location;
                foreach (KeyValuePair<AnimationState, AnimationInfo> kvp in currentCharacter.animationStates)
                {
                    ActiveAnimation activeAnim = new ActiveAnimation(kvp.Value, true);
                    activeAnim.EditorDraw(game, offset);
                    game.DrawStyledString(kvp.Key.ToString(), new Vector2(offset.X, offset.Y + BaseGame.allSprites.GetExpandedSprite(activeAnim.StartFrame).sourceSize.Y), TextStyleEnum.WORLD, TextAlignment.CENTER, GlobalFonts.GUIFontSmall);
                    offset.X += BaseGame.allSprites.GetExpandedSprite(activeAnim.StartFrame).sourceSize.X * 2 + 15;
                    if (offset.X > BaseGame.GameWindowWidth - 50)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws screen-space UI and also handles clicks on the aging buttons and close box, so
        /// those clicks only register when this method runs.
        /// </summary>
        internal void DrawOverlay(BaseGame game)
        {
            if(currentMode == TestZoneMode.EditSFX)
            {
                soundPicker.DrawOverlay(game);
                return;
            }

            if (currentMode == TestZoneMode.EditHitbox && HitboxEditMode)
            {
                GameStateGameModeEditor.editPrefabCollisionPanel.DrawOverlay(game);
                return;
            }

            // Header showing zoom, mode and the character's position in the character list.
            game.DrawStyledString("TEST ZONE (" + BaseGame.camera.Zoom + "x) : " + currentMode.ToString() + " CHAR ID: " + CharacterManager.Characters.IndexOf(currentCharacter).ToString(), new Vector2(50, 50), TextStyleEnum.HEADING, TextAlignment.LEFT);

            if (currentMode == TestZoneMode.InlineEdit)
            {
                DrawAnimList(game, currentCharacterAnims[animIdx]);
            }
            else
            {
                // If the character belongs to an aging setup, four stage buttons appear, white
                // when linked and red when the ID is -1.
                AgingSetup aging = CharacterManager.GetAgingCharacter(currentCharacter);
                if (aging != null)
                {
                    // When DrawStringInBox returns true, a linked stage jumps to that character,
                    // and a right click on an unlinked stage links the character chosen in the
                    // copy dropdown.
                    if (game.DrawStringInBox("Baby", new Vector2(1506, 843), aging.BabyID != -1 ? Color.White : Color.Red, Color.Black, 5))
                    {
                        if(aging.BabyID != -1)
                        {
                            SetCharacter(CharacterManager.Characters[aging.BabyID].Name);
                        }
                        if(aging.BabyID == -1 && BaseGame.mouseInput.mouseRightClickedOnScreen)
                        {
                            aging.BabyID = CharacterManager.GetCharacterID(copyCharacterDropdown.CurrentOption);
                        }
                    }
                    if (game.DrawStringInBox("Child", new Vector2(1576, 843), aging.ChildID != -1 ? Color.White : Color.Red, Color.Black, 5))
                    {
                        if (aging.ChildID != -1)
                        {
                            SetCharacter(CharacterManager.Characters[aging.ChildID].Name);
                        }
                        if (aging.ChildID == -1 && BaseGame.mouseInput.mouseRightClickedOnScreen)
                        {
                            aging.ChildID = CharacterManager.GetCharacterID(copyCharacterDropdown.CurrentOption);
                        }
                    }
                    if (game.DrawStringInBox("Adult", new Vector2(1646, 843), aging.AdultID != -1 ? Color.White : Color.Red, Color.Black, 5))
                    {
                        if (aging.AdultID != -1)
                        {
                            SetCharacter(CharacterManager.Characters[aging.AdultID].Name);
                        }
                        if (aging.AdultID == -1 && BaseGame.mouseInput.mouseRightClickedOnScreen)
                        {
                            aging.AdultID = CharacterManager.GetCharacterID(copyCharacterDropdown.CurrentOption);
                        }
                    }
                    if (game.DrawStringInBox("Elder", new Vector2(1716, 843), aging.ElderID != -1 ? Color.White : Color.Red, Color.Black, 5))
                    {
                        if (aging.ElderID != -1)
                        {
                            SetCharacter(CharacterManager.Characters[aging.ElderID].Name);
                        }
                        if (aging.ElderID == -1 && BaseGame.mouseInput.mouseRightClickedOnScreen)
                        {
                            aging.ElderID = CharacterManager.GetCharacterID(copyCharacterDropdown.CurrentOption);
                        }
                        // Only the Elder stage can be unlinked again, with a middle click.
                        if(aging.ElderID != -1 && BaseGame.mouseInput.mouseMiddleClicked)
                        {
                            aging.ElderID = -1;
                        }
                    }
                }
                else
                {
                    if (game.DrawStringInBox("Add Aging", new Vector2(1716, 843), Color.White, Color.Black, 5))
                    {
                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                        {
                            // A new aging setup starts with the current character as its elder.
                            CharacterManager.AgingCharacters.Add(new AgingSetup() { ElderID = CharacterManager.GetCharacterID(characterDropdown.CurrentOption) });
                        }
                    }
                }
                if (state == AnimPlayingState.PAUSE && currentMode != TestZoneMode.EditShadow)
                {
                    game.DrawStyledString("PAUSED", new Vector2(BaseGame.GameWindowWidth / 2, 290), TextStyleEnum.HEADING, TextAlignment.CENTER);
                }
                // Text labels only appear when the dropdown index is a valid character position.
                if (characterDropdown.CurrentIndex >= 0 && CharacterManager.Characters.Count > characterDropdown.CurrentIndex)
                {
                    int leftLabelHoriz = BaseGame.GameWindowWidth - 20;
                    string name = currentCharacter.Name;
                    if(aging != null)
                    {
                        if(SimManager.GetCharacterFromAnimInfo(aging) != null)
                        {
                            name += " - Age:" + SimManager.GetCharacterFromAnimInfo(aging).Age;
                        }
                    }
                    game.DrawStyledString(name, new Vector2(leftLabelHoriz, 60), TextStyleEnum.HEADING, TextAlignment.RIGHT);
                    game.DrawStyledString(currentCharacter.CollisionRectangle.Size.ToString(), new Vector2(leftLabelHoriz, 260), TextStyleEnum.HEADING, TextAlignment.RIGHT);
                    // This local state, not the play/pause field, is the one passed to
                    // DrawAnimList; it stays MAX when nothing is selected so no row is
                    // highlighted.
                    AnimationState state = AnimationState.MAX;
                    if (currentCharacterAnims.Count > 0 && animIdx < currentCharacterAnims.Count && animIdx > -1)
                    {
                        state = currentCharacterAnims[animIdx];
                        game.DrawString(CharacterManager.GetCharacterID(characterDropdown.CurrentOption) + ":" + currentCharacterAnims[animIdx].ToString(), new Vector2(leftLabelHoriz, 90), Color.Black, TextAlignment.RIGHT, GlobalFonts.HeadingsFont);
                        game.DrawStyledString("Current frame " + currentAnim.CurrentFrame + " of " + currentAnim.TotalFrames, new Vector2(leftLabelHoriz, 120), TextStyleEnum.HEADING, TextAlignment.RIGHT);
                        game.DrawStyledString("Speed " + currentAnim.AnimSpeed, new Vector2(leftLabelHoriz, 150), TextStyleEnum.HEADING, TextAlignment.RIGHT);
                        game.DrawStyledString("Loop Pause count " + currentAnim.PauseBetweenLoops, new Vector2(leftLabelHoriz, 180), TextStyleEnum.HEADING, TextAlignment.RIGHT);
                        // Total of frame counts plus one per state, computed by
                        // GetTotalFramesForCharacter.
                        game.DrawStyledString("All anim frames " + GetTotalFramesForCharacter(), new Vector2(leftLabelHoriz, 230), TextStyleEnum.HEADING, TextAlignment.RIGHT);
                        if (currentMode == TestZoneMode.EditOffset)
                        {
                            game.DrawStyledString("Offset " + currentAnim.GetDrawOffset(), new Vector2(leftLabelHoriz, 290), TextStyleEnum.HEADING, TextAlignment.RIGHT);
                        }
                        
                    }
                    if (currentMode != TestZoneMode.EditShadow)
                    {
                        // The state list also runs the row click handling, and the preview strip
                        // is skipped in collision mode.
                        DrawAnimList(game, state);
                        if (currentMode != TestZoneMode.EditCollision)
                        {
                            DrawPreviewOfCurrentAnimFrames(game);
                        }
                    }
                    
                }
                // Close box in the top-right corner, lit red under the mouse; clicking it leaves
                // the test zone like Escape does.
                Rectangle closerect = new Rectangle(BaseGame.GameWindowWidth - 30, 10, 25, 25);
                game.DrawColoredRectangle(closerect, BaseGame.mouseInput.MousePosition.Intersects(closerect) ? Color.Red : Color.DarkRed);
                if (BaseGame.mouseInput.mouseLeftClicked && closerect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    GameStateGameModeEditor.ToggleTestZone();
                }

                if (currentMode == TestZoneMode.EditName)
                {
                    enterName.Draw(game);
                }
                else if (currentMode == TestZoneMode.EditCollision)
                {
                    if (currentCharacter != null)
                    {
                        game.DrawColoredRectangle(new Rectangle(characterAnimPosition - currentCharacter.GetSize() + currentCharacter.CollisionRectangle.Location, currentCharacter.CollisionRectangle.Size), Color.Red * 0.4f);
                        game.DrawRectOutline(Color.Red, new Rectangle(characterAnimPosition - currentCharacter.GetSize() + currentCharacter.CollisionRectangle.Location, currentCharacter.CollisionRectangle.Size), 1f);
                    }
                }
                else if (currentMode == TestZoneMode.EditShadow || currentMode == TestZoneMode.EditAnchor || currentMode == TestZoneMode.EditOffset || currentMode == TestZoneMode.EditHitbox)
                {
                    // These modes return here, so the toolbar controls are not drawn while they
                    // are active.
                    return;
                }
                
                if (currentMode != TestZoneMode.EditName)
                {
                    for (int i = 0; i < uiControls.Count; i++)
                    {
                        uiControls[i].Draw(game);
                    }
                }
            }
        }

        /// <summary>
        /// Draws every live expanded sprite that belongs to paletteImage at its position in the
        /// source image shifted 500 pixels right, so the layout follows the sheet. Clicking one
        /// stores its expanded sprite index in paletteSprite, which Enter then applies as a start
        /// frame.
        /// </summary>
        public void DrawPalette(BaseGame game)
        {
            for (int i = 0; i < BaseGame.allSprites.expandedSprites.Count; i++)
            {
                Point offsetForPalette = new Point(500, 0);
                if (BaseGame.allSprites.expandedSprites[i].Dead == false && BaseGame.allSprites.expandedSprites[i].OverallImageIndex == paletteImage)
                {
                    Rectangle expandedRect = new Rectangle(BaseGame.allSprites.expandedSprites[i].sourcerect.Location + offsetForPalette, BaseGame.allSprites.expandedSprites[i].sourcerect.Size);
                    game.DrawSprite(BaseGame.allSprites.expandedSprites[i], expandedRect, Color.White);
                    // The picked sprite is outlined yellow, others black, and a hovered one other
                    // than the picked one gets a white outline.
                    Color selectedColor = i == paletteSprite ? Color.Yellow : Color.Black;
                    game.DrawRectOutline(selectedColor, expandedRect, 1f);
                    if (BaseGame.MouseRelativePosition.Intersects(expandedRect))
                    {
                        if (i != paletteSprite)
                        {
                            game.DrawRectOutline(Color.White, expandedRect, 1f);
                        }
                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                        {
                            paletteSprite = i;
                        }
                    }
                }
            }
            // The preview at (350, 100) shows the hovered list row's first frame if a row is
            // hovered, otherwise the current animation's first frame.
            if(hoverstate != AnimationState.MAX)
            {
                if(currentCharacterAnims.Contains(hoverstate))
                {
                    for (int j = 0; j < currentCharacterAnims.Count; j++)
                    {
                        if(currentCharacterAnims[j] == hoverstate)
                        {
                            UI_Helpers.DrawExpandedSprite(game, currentCharacter.animationStates[currentCharacterAnims[j]].StartFrame, new Point(350, 100));
                            break;
                        }
                    }
                }
            }
            else if(currentAnim != null)
            {
                UI_Helpers.DrawExpandedSprite(game, currentAnim.StartFrame, new Point(350, 100));
            }
            textureList.Draw(game);
        }

        /// <summary>
        /// Lists states starting at FirstAnimStateOffset in two passes, the character's own states
        /// first and then the missing ones, in 24-pixel rows from y 180. Both passes stop at a row
        /// ending past window height minus 180, so a 1080-high window fits 30 rows and the missing
        /// states only fill what remains.
        /// </summary>
        private void DrawAnimList(BaseGame game, AnimationState currentAnimState)
        {
            int offset = 180;

            // Cleared before the rows are drawn, so hoverstate ends as MAX unless a row is under
            // the mouse in this pass.
            hoverstate = AnimationState.MAX;

            for (int i = 0; i < ((int)AnimationState.MAX); i++)
            {
                int displayIdx = i + FirstAnimStateOffset;
                if(displayIdx >= 0 && displayIdx < (int)AnimationState.MAX)
                {
                    AnimationState stateToDraw = (AnimationState)displayIdx;
                    Rectangle origRect = new Rectangle(20, offset, 140, 24);
                    if (origRect.Bottom > BaseGame.GameWindowHeight - 180)
                    {
                        break;
                    }
                    if (currentCharacterAnims.Contains(stateToDraw))
                    {
                        //draw it first
                        DrawState(game, currentAnimState, displayIdx, stateToDraw, origRect);
                        offset += 24;
                    }
                }
            }
            for (int i = 0; i < ((int)AnimationState.MAX); i++)
            {
                int displayIdx = i + FirstAnimStateOffset;
                if (displayIdx >= 0 && displayIdx < (int)AnimationState.MAX)
                {
                    AnimationState stateToDraw = (AnimationState)displayIdx;
                    Rectangle origRect = new Rectangle(20, offset, 140, 24);
                    if (origRect.Bottom > BaseGame.GameWindowHeight - 180)
                    {
                        break;
                    }
                    if (!currentCharacterAnims.Contains(stateToDraw))
                    {
                        DrawState(game, currentAnimState, displayIdx, stateToDraw, origRect);
                        offset += 24;
                    }
                }
            }
            
        }

        /// <summary>
        /// Draws one row and handles clicks on it: existing states are white and missing ones pale
        /// violet red. Text is gold for the selected state, red for states with dead sprites, and
        /// purple for walk or run states without footsteps, which overrides red.
        /// </summary>
        private void DrawState(BaseGame game, AnimationState currentAnimState, int displayIdx, AnimationState stateToDraw, Rectangle box)
        {
            box.Width = Math.Max(box.Width, BaseGame.GetStringWidth(stateToDraw.ToString() + 8));
            game.DrawColoredRectangle(box, currentCharacterAnims.Contains(stateToDraw) ? Color.White : Color.PaleVioletRed);
            Color textColor = ((int)currentAnimState == displayIdx ? Color.Gold : Color.Black);
            if ((int)currentAnimState != displayIdx && currentCharacterAnims.Contains(stateToDraw) && currentCharacter.animationStates[stateToDraw].HasDeadSprites())
            {
                textColor = Color.Red;
            }
            if((int)currentAnimState != displayIdx && currentCharacterAnims.Contains(stateToDraw))
            {
                if((IsWalkState(stateToDraw) || IsRunState(stateToDraw)) && currentCharacter.DoesAnimHaveNoFootsteps(stateToDraw))
                {
                    textColor = Color.Purple;
                }
            }
            game.DrawString(stateToDraw.ToString(), new Vector2(box.X + 5, box.Y + 3), textColor);
            // For existing states with a start frame of 0 or more, the left margin shows the
            // overall image index of the first sprite.
            if (currentCharacterAnims.Contains(stateToDraw) && currentCharacter.animationStates[stateToDraw].StartFrame >= 0)
            {
                Sprite first = BaseGame.allSprites.expandedSprites[currentCharacter.animationStates[stateToDraw].StartFrame];
                game.DrawString(first.OverallImageIndex.ToString(), new Vector2(1f, box.Y + 3), textColor, GlobalFonts.GUIFontSmall);
            }
            if (box.Intersects(BaseGame.mouseInput.MousePosition))
            {
                hoverstate = stateToDraw;
                game.DrawRectOutline(Color.Gray, box, 1f);
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    // Clicking an existing state selects it, and in inline mode also switches the
                    // palette to that state's image.
                    if (currentCharacterAnims.Contains(stateToDraw))
                    {
                        SetAnimState(stateToDraw);
                        if (currentMode == TestZoneMode.InlineEdit)
                        {
                            SetPaletteImage(BaseGame.allSprites.expandedSprites[currentCharacter.animationStates[stateToDraw].StartFrame].OverallImageIndex);
                        }
                    }
                    else
                    {
                        // Clicking a missing state creates it from the current animation's start
                        // frame, or -1 without one, then rebuilds the list and selects it.
                        currentCharacter.AddNewState(stateToDraw, currentAnim != null ? currentAnim.StartFrame : -1);
                        PopulateCurrentCharacterAnims();
                        SetAnimState(stateToDraw);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the previous image in lastPaletteImage for the L key before switching.
        /// </summary>
        private void SetPaletteImage(int image)
        {
            lastPaletteImage = paletteImage;
            paletteImage = image;
        }

        /// <summary>
        /// Draws the current animation's frames as tiles sized to the sprite times the preview
        /// scale, starting at x 150 near the bottom. Hovering scrubs to that frame, right click
        /// toggles a Footstep sound, and middle click opens the sound picker for a frame that
        /// already has one.
        /// </summary>
        private void DrawPreviewOfCurrentAnimFrames(BaseGame game)
        {
            if (currentAnim != null)
            {
                if (currentAnim.TotalFrames > 0)
                {
                    Point animationframesize = BaseGame.allSprites.GetExpandedSprite(currentAnim.StartFrame).sourcerect.Size * new Point(previewSizeButton.CounterValue);
                    Rectangle previewAnimSmallRect = new Rectangle(150, BaseGame.GameWindowHeight - animationframesize.Y - 16, animationframesize.X, animationframesize.Y);
                    // With wide strips the start is raised by one row per overflow: a 16 by 24
                    // sprite at scale 4 gives 64 by 96 tiles, and 40 frames need 40 * 69 = 2760
                    // pixels against 1920 - 150 - 64 = 1706, so the strip starts 96 pixels higher.
                    if (currentAnim.TotalFrames * (animationframesize.X + 5) > BaseGame.GameWindowWidth - 150 - animationframesize.X)
                    {
                        previewAnimSmallRect.Y -= (animationframesize.Y * (currentAnim.TotalFrames * (animationframesize.X + 5) / (BaseGame.GameWindowWidth - 150 - animationframesize.X)));
                    }
                    // The bound is inclusive, so TotalFrames + 1 tiles are drawn, and drawing
                    // stops with a message at the first frame without a sprite.
                    for (int i = 0; i <= currentAnim.TotalFrames; i++)
                    {
                        if (BaseGame.allSprites.GetExpandedSprite(currentAnim.StartFrame + i) == null)
                        {
                            game.DrawStyledString("Null frame found", new Vector2(10), TextStyleEnum.DEBUG, TextAlignment.LEFT);
                            break;
                        }

                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(currentAnim.StartFrame + i), previewAnimSmallRect, Color.White, currentAnim.HorizontalFlip);
                        game.DrawRectOutline(i == currentAnim.CurrentFrame ? Color.Gold : Color.Black, previewAnimSmallRect, 1f);

                        if (GameStatePlayGame.animationHitboxes.Contains(currentAnim.StartFrame + i))
                        {
                            game.DrawStyledString("HB", new Vector2(previewAnimSmallRect.X, previewAnimSmallRect.Y +5), TextStyleEnum.MICRO, TextAlignment.LEFT);
                            if(currentMode == TestZoneMode.EditHitbox || showHitbox.Checked)
                            {
                                // Hitboxes are only drawn on preview tiles when the scale counter
                                // is 2.
                                if(previewSizeButton.CounterValue == 2)
                                {
                                    GameStatePlayGame.animationHitboxes.Draw(game, currentAnim.StartFrame + i, previewAnimSmallRect, currentAnim.HorizontalFlip);
                                }
                            }
                        }

                        if (currentAnim.HasSFXOnFrame(i))
                        {
                            game.DrawStyledString("S", new Vector2(previewAnimSmallRect.Center.X, previewAnimSmallRect.Y + 5), TextStyleEnum.MICRO, TextAlignment.LEFT);
                        }

                        if (currentAnim.AnchorPoints != null && currentAnim.AnchorPoints.ContainsKey(i))
                        {
                            game.DrawStyledString("A", new Vector2(previewAnimSmallRect.Center.X - 30, previewAnimSmallRect.Y + 5), TextStyleEnum.MICRO, TextAlignment.LEFT);
                        }

                        if (previewAnimSmallRect.Intersects(BaseGame.mouseInput.MousePosition))
                        {
                            game.DrawRectOutline(Color.Gold, previewAnimSmallRect, 1f);
                            game.DrawStyledString(i + "/" + currentAnim.TotalFrames + " Right Click to add/remove SFX", new Vector2(BaseGame.GameWindowWidth / 2, previewAnimSmallRect.Y - 20), TextStyleEnum.HEADING, TextAlignment.CENTER);
                            if (BaseGame.mouseInput.mouseRightClickedOnScreen)
                            {
                                if (currentAnim.HasSFXOnFrame(i))
                                {
                                    currentAnim.RemoveSFXOnFrame(i);
                                }
                                else
                                {
                                    currentAnim.AddSFXOnFrame(i, "Footstep");
                                }
                            }
                            if (BaseGame.mouseInput.mouseMiddleClicked)
                            {
                                if (currentAnim.HasSFXOnFrame(i))
                                {
                                    // Remembered so SelectedSFXForFrame knows which frame the
                                    // picker result belongs to.
                                    sfxFrame = i;
                                    soundPicker = new SoundPicker(currentAnim.GetSFXForFrame(i), SelectedSFXForFrame);
                                    currentMode = TestZoneMode.EditSFX;
                                }
                            }
                            // Hovering sets the animation to this frame, so moving across the
                            // strip scrubs it.
                            currentAnim.SetCurrentFrame(i);
                        }
                        previewAnimSmallRect.X += (animationframesize.X + 5);
                        // Wraps to a new row at x 150 once a tile passes the right edge of the
                        // window.
                        if (previewAnimSmallRect.Right > BaseGame.GameWindowWidth)
                        {
                            previewAnimSmallRect.X = 150;
                            previewAnimSmallRect.Y += (animationframesize.Y + 5);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frame whose sound is being replaced, set just before the SoundPicker opens.
        /// </summary>
        int sfxFrame = -1;

        /// <summary>
        /// Picker callback writing the chosen sound key onto the remembered frame.
        /// </summary>
        private void SelectedSFXForFrame(string sfxKey)
        {
            currentAnim.AddSFXOnFrame(sfxFrame, sfxKey);
        }

        /// <summary>
        /// Adds one to each state's frame count, so states with counts 3 and 5 give 4 + 6 = 10.
        /// </summary>
        private int GetTotalFramesForCharacter()
        {
            int total = 0;
            for(int i = 0; i < currentCharacterAnims.Count; i++)
            {
                total += currentCharacter.TryGettingState(currentCharacterAnims[i]).TotalFrameCount + 1;
            }
            return total;
        }
        /// <summary>
        /// Scans every character, printing each name with dead or placeholder sprites to the
        /// console and showing a red banner per kind with the count.
        /// </summary>
        internal void CheckCharactersForDeadSprites()
        {
            int count = 0;
            int placeHolderCount = 0;
            foreach (KeyValuePair<string, CharacterInfo> kvp in CharacterManager.CharacterLookup)
            {
                if (kvp.Value.HasDeadSpritesInAnimation())
                {
                    count++;
                    Command.Print("Found dead sprites for " + kvp.Key);
                }
                if(kvp.Value.HasPlaceholderSpritesInAnimation())
                {
                    placeHolderCount++;
                    Command.Print("Found placeholder sprites for " + kvp.Key);
                }
            }
            if(count > 0) { BaseGame.AddBanner("Found dead sprites for " + count + " characters, check console for more info", Color.Red); }
            if (placeHolderCount > 0) { BaseGame.AddBanner("Found placeholder sprites for " + placeHolderCount + " characters, check console for more info", Color.Red); }
        }

        /// <summary>
        /// The new index is ignored; the selection is resolved from the dropdown's current text.
        /// </summary>
        private void ChangedCharacter(int newvalue)
        {
            SetCharacter(characterDropdown.CurrentOption);
        }

        /// <summary>
        /// Rebuilds the state list from the current character and keeps the same state selected if
        /// it exists. Otherwise animIdx keeps its number clamped to the last entry: index 4 on a
        /// character with 3 states becomes 2, and an empty list gives -1 and a null currentAnim.
        /// </summary>
        private void PopulateCurrentCharacterAnims()
        {
            // The old state is read before the list is cleared; MAX stands for no valid previous
            // selection.
            AnimationState oldState = animIdx > currentCharacterAnims.Count - 1 || animIdx == -1 ? AnimationState.MAX : currentCharacterAnims[animIdx];
            currentCharacterAnims.Clear();
            foreach (KeyValuePair<AnimationState, AnimationInfo> kvp in currentCharacter.animationStates)
            {
                currentCharacterAnims.Add(kvp.Key);
                if (oldState == kvp.Key)
                {
                    animIdx = currentCharacterAnims.Count - 1;
                }
            }
            if(animIdx >= currentCharacterAnims.Count)
            {
                animIdx = currentCharacterAnims.Count - 1;
            }

            // Keeps the body dropdown showing the newly selected character's variant.
            bodyVariantDropdown.SetCurrentOption((int)currentCharacter.body);

            UpdateCurrentAnim();
        }

        /// <summary>
        /// Selects the given state if the character has it; if not, animIdx stays as it was but the
        /// animation is still rebuilt.
        /// </summary>
        private void SetAnimState(AnimationState newstate)
        {
            for(int i = 0; i < currentCharacterAnims.Count; i++)
            {
                if(currentCharacterAnims[i] == newstate)
                {
                    animIdx = i;
                    break;
                }
            }
            UpdateCurrentAnim();
        }
        
        /// <summary>
        /// The dropdown is set first because currentCharacter reads it, then the state list is
        /// rebuilt for the new character.
        /// </summary>
        internal void SetCharacter(string newChar)
        {
            characterDropdown.SetCurrentOption(newChar);
            PopulateCurrentCharacterAnims();
        }

        /// <summary>
        /// Return handler from the sprite list editor: bindings come back first, and the pick only
        /// applies in expanded sprite mode. With Shift held at opening, a start frame of 300 picked
        /// as 340 passes the old frame's image index and a shift of 40; otherwise only the current
        /// state's start frame is set.
        /// </summary>
        private void ChosenSprite(int newSpriteIdx)
        {
            InitKeys();
            if (BaseGame.spriteListEditor.IsExpandedSpriteMode())
            {
                if (convertAll)
                {
                    int oldImageIndex = BaseGame.allSprites.GetExpandedSprite(currentAnim.StartFrame).OverallImageIndex;
                    int shift = newSpriteIdx - currentAnim.StartFrame;
                    currentCharacter.ConvertAllStartFramesForImageByOffset(oldImageIndex, shift);
                }
                else
                {
                    currentCharacter.TryAssignInitialFrame(newSpriteIdx);
                    currentAnim.SetStartFrame(newSpriteIdx);
                }

            }
            // The camera is reset to the window area because the sprite editor moved it.
            BaseGame.camera.SetCameraPositionArea(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight, true);
            GameStateGameModeEditor.returnFromSpriteEditorAction = null;
        }

        /// <summary>
        /// Builds a fresh ActiveAnimation for the selected state and syncs the sliders, or clears
        /// currentAnim when animIdx is out of range.
        /// </summary>
        private void UpdateCurrentAnim()
        {
            if(animIdx >= 0 && animIdx < currentCharacterAnims.Count)
            {
                currentAnim = new ActiveAnimation(currentCharacter.animationStates[currentCharacterAnims[animIdx]], true);
                RefreshSliders();
            }
            else
            {
                currentAnim = null;
            }
        }

        /// <summary>
        /// Editor modes dispatched by Update, Draw and DrawOverlay; EditAnims is the default with
        /// the toolbar, and EditSFX and InlineEdit hand the screen to the sound picker and the
        /// sprite palette.
        /// </summary>
        private enum TestZoneMode
        {
            EditAnims,
            EditName,
            EditShadow,
            EditCollision,
            EditAnchor,
            EditOffset,
            EditHitbox,
            EditSFX,
            InlineEdit,
        }

    }
}
