/*
 * Lets the player pick one of their pets and command it: summon it to the player, or, if it is
 * already following, send it home or make it stay. InitForUse collects living animals tied to no
 * home and no level, and registers navigation inputs under action ID 15 only when at least one pet
 * exists; it returns false otherwise. selectedPet indexes the list, and petOffset is the first of
 * up to five visible rows, kept around the selection by AdjustOffset. Draw and DrawIndicators set
 * the mouse-hover flags that the next Update reads, and Cleanup removes the ID 15 input actions.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    internal class UI_PetWhistle : UI_ScreenBase
    {
        /// <summary>
        /// Number of pet rows drawn at once; AdjustOffset scrolls the window so the selection
        /// always falls inside it.
        /// </summary>
        private static int ONSCREEN_AT_ONCE = 5;

        /// <summary>
        /// Index into availablePets, not a sim UID; kept between 0 and Count - 1 by the press
        /// handlers and by the clamp in SetupPetsToControl.
        /// </summary>
        private int selectedPet;
        private List<int> availablePets = new List<int>();//UID to control.
        /// <summary>
        /// Index of the first visible row; visible rows are petOffset to petOffset +
        /// ONSCREEN_AT_ONCE - 1.
        /// </summary>
        private int petOffset;

        public override string ErrorTitle => "Can't whistle";
        public override string ErrorMessage => "No pets found";

        /// <summary>
        /// These hover flags are written during Draw and read in the following Update, so clicks
        /// act on the previous frame's layout.
        /// </summary>
        private bool mouseOverSendHome;
        private bool mouseOverStay;
        private bool mouseOverSummon;
        private bool mouseOverCancel;
        private bool mouseOverUp;
        private bool mouseOverDown;

        public UI_PetWhistle(PlayerEntity parent) : base(parent)
        {
        }

        /// <summary>
        /// Key actions are registered only when pets exist, and the return value tells the caller
        /// whether the screen has anything to show.
        /// </summary>
        public override bool InitForUse()
        {
            base.InitForUse();
            SetupPetsToControl();
            if (availablePets.Count > 0) {
                SetupKeys();
            }
            return availablePets.Count > 0;
        }

        /// <summary>
        /// Rebuilds the list in PermanentSims order; if the player's targeted sim is among the
        /// pets, it becomes the selection, and otherwise the previous selectedPet is kept and
        /// clamped.
        /// </summary>
        private void SetupPetsToControl()
        {
            availablePets.Clear();
            foreach (ScriptSimBase npc in SimManager.PermanentSims) {
                if (npc.AssociatedHome == 0 && npc.AssociatedLevel == 0 && npc is ScriptSim_Animal && !npc.Dead) {
                    availablePets.Add(npc.UniqueID);
                    if (GameStatePlayGame.player.TargetedSim == npc) {
                        selectedPet = availablePets.Count - 1;
                    }
                    // The pet stays in the list either way; the banner only reports that the
                    // lookup has no entry for its UID.
                    if (!SimManager.PermanentSimLookup.ContainsKey(npc.UniqueID)) {
                        BaseGame.AddBanner("Pet ID not found for " + npc.Name);
                    }
                }
            }

            // Clamps a stale selection; for example, a previous index of 6 with 4 pets becomes 3,
            // and with no pets it becomes 0.
            if (selectedPet > availablePets.Count - 1) {
                selectedPet = System.Math.Max(0, availablePets.Count - 1);
            }
            // A direction of 0 runs both checks in AdjustOffset, so the window moves up or down to
            // contain the selection.
            AdjustOffset(0);
        }


        public override void Cleanup()
        {
            base.Cleanup();
            // Removes the ID 15 actions added by SetupKeys.
            ClearKeys();
        }

        private void SetupKeys()
        {
            // Every binding shares ID 15, so ClearKeys can drop them with one call: keyboard
            // mappings go through keybindings, and the D-pad and both sticks go directly to
            // inputManager.
            GameStatePlayGame.keybindings.SetInputManagerAction(15, MappingLookup.UI_UP, KeyBindingType.DOWN, PressUp, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(15, MappingLookup.UI_DOWN, KeyBindingType.DOWN, PressDown, 0.2);

            BaseGame.inputManager.AddKeyAction(new KeyBinding(15, Buttons.DPadUp, KeyBindingType.DOWN, 0.2), PressUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(15, Buttons.DPadDown, KeyBindingType.DOWN, 0.2), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(15, StickDirection.LEFT_UP, KeyBindingType.DOWN, 0.2), PressUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(15, StickDirection.LEFT_DOWN, KeyBindingType.DOWN, 0.2), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(15, StickDirection.RIGHT_UP, KeyBindingType.DOWN, 0.2), PressUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(15, StickDirection.RIGHT_DOWN, KeyBindingType.DOWN, 0.2), PressDown);
        }

        private void ClearKeys()
        {
            BaseGame.inputManager.RemoveAllKeyActionsForID(15);
        }

        private void PressDown()
        {
            // Increments and clamps at the last entry; the switch sound plays only when the
            // selection actually moved.
            selectedPet++;
            if (selectedPet > availablePets.Count - 1) {
                selectedPet = availablePets.Count - 1;
            }
            else {
                SoundManager.PlaySound("switch");
            }
            AdjustOffset(1);
        }

        /// <summary>
        /// Scrolls the visible window. Moving down past the bottom puts the selection on the last
        /// visible row; for example, offset 0 and selection 5 give offset 1. Moving up above the
        /// top puts the selection on the first row.
        /// </summary>
        private void AdjustOffset(int changeDirection)
        {
            if (changeDirection >= 0 && selectedPet >= petOffset + ONSCREEN_AT_ONCE) {
                petOffset = selectedPet - ONSCREEN_AT_ONCE + 1;
            }
            if (changeDirection <= 0 && selectedPet < petOffset) {
                petOffset = selectedPet;
            }
        }

        private void PressUp()
        {
            // Decrements and clamps at 0; the sound plays only on a real move.
            selectedPet--;
            if (selectedPet < 0) {
                selectedPet = 0;
            }
            else {
                SoundManager.PlaySound("switch");
            }
            AdjustOffset(-1);
        }

        internal override void Update()
        {
            ScriptSimBase pet = SimManager.PermanentSimLookup[availablePets[selectedPet]];
            // Pets marked for sale get no commands, though scrolling and closing below still work.
            if (pet is ScriptSim_Animal anim && !anim.ForSale) {
                if (pet.Personality != null && pet.Personality.ToldToFollow) {
                    // The send-home and stay checks are independent, so both can fire in the same
                    // frame.
                    if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISCARD_NOT_USED) || BaseGame.WasButtonPressed(Buttons.X) || (mouseOverSendHome && GameStatePlayGame.IsPrimaryMouseButtonClicked())) {
                        pet.Personality.ToggleFollowOverride();
                        SoundManager.PlaySound("DogWhistleSendHome");
                    }

                    if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_ALT_USE) || BaseGame.WasButtonPressed(Buttons.Y) || (mouseOverStay && GameStatePlayGame.IsPrimaryMouseButtonClicked())) {
                        pet.Personality.ToggleFollowToStay();
                        SoundManager.PlaySound("DogWhistleStay");
                    }
                }
                else if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || BaseGame.WasButtonPressed(Buttons.A) || (mouseOverSummon && GameStatePlayGame.IsPrimaryMouseButtonClicked())) {
                    // An owl may have no personality yet; one is created here because the summon
                    // code below calls Personality.ToggleFollowOverride.
                    if (anim.animalType == AnimalType.Owl && anim.Personality == null) {
                        anim.Personality = new OwlPersonality();
                        anim.Personality.Init(anim);
                    }

                    // The pet appears on a random valid tile next to the player, or on the
                    // player's own collision location when no tile is free.
                    List<Point> validTiles = GameStatePlayGame.player.MovementComp.GetValidSurroundingTiles();
                    Point location = GameStatePlayGame.player.MovementComp.ActualCollision.Location;
                    if (validTiles.Count > 0) {
                        location = TopDownMap.ToWorldPoint(validTiles.GetRandomItem());
                    }

                    // Activates the pet, switches it to following, moves it onto the current map
                    // and places it there.
                    pet.Active = true;
                    pet.Personality.ToggleFollowOverride();
                    pet.CurrentLevel = GameStatePlayGame.GetCurrentMapID();
                    pet.SetCurrentLocationAndDestination(location);
                    SoundManager.PlaySound("DogWhistleSummon");
                }
            }

            if (mouseOverUp && GameStatePlayGame.IsPrimaryMouseButtonClicked()) {
                PressUp();
            }

            if (mouseOverDown && GameStatePlayGame.IsPrimaryMouseButtonClicked()) {
                PressDown();
            }

            // A positive wheel difference moves the selection up and a negative one moves it down,
            // through the same handlers as the keys.
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0) {
                PressUp();
            }

            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0) {
                PressDown();
            }

            // The screen closes on the exit key, a click on the close hint, the dismount mapping
            // or the left shoulder button.
            if (IsExitKeyPressed() || (mouseOverCancel && GameStatePlayGame.IsPrimaryMouseButtonClicked()) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISMOUNT) || BaseGame.WasButtonPressed(Buttons.LeftShoulder)) {
                Finished = true;
            }
        }

        internal override void Draw(BaseGame game)
        {
            UI_TileBox main = new UI_TileBox(UIPositionManager.PetWhistleBox.OnScreenRect, GameStatePlayGame.CompleteDarkTileBoxSource);
            // Rows are spaced 90 px apart, starting at y = 145 for the first visible row.
            int yIncrement = 90;
            int xPosition = main.Location.X + 60;

            for (int i = 0; i < ONSCREEN_AT_ONCE; i++) {
                int currentOption = i + petOffset;
                if (currentOption > availablePets.Count - 1) {
                    break;
                }

                // A UID missing from the lookup leaves an empty row rather than shifting the later
                // rows up.
                if (SimManager.PermanentSimLookup.ContainsKey(availablePets[currentOption])) {
                    Rectangle area = new Rectangle(xPosition, 145 + i * yIncrement, SimManager.PermanentSimLookup[availablePets[currentOption]].moveComp.Location.Width, SimManager.PermanentSimLookup[availablePets[currentOption]].moveComp.Location.Height);
                    // The drawn size of the row background, mod, places the second sprite and
                    // vertically centres the portrait.
                    Point mod = UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6569, area.Location);
                    UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6578, area.Location + new Point(mod.X - 4, 30));

                    // The portrait is centred on PetWhistlePic's x and on the background's
                    // vertical middle; for example, mod.Y 80 with a 64 px sprite gives area.Y + 40
                    // - 32.
                    area.X = UIPositionManager.PetWhistlePic.OnScreenPosition.X - SimManager.PermanentSimLookup[availablePets[currentOption]].moveComp.Location.Width / 2;
                    area.Y = area.Y + mod.Y / 2 - SimManager.PermanentSimLookup[availablePets[currentOption]].moveComp.Location.Height / 2;
                    SimManager.PermanentSimLookup[availablePets[currentOption]].AnimComp.Draw(game, area, Color.White);

                    game.DrawStyledString(SimManager.PermanentSimLookup[availablePets[currentOption]].Name, new Vector2(UIPositionManager.PetWhistleNameText.OnScreenPosition.X, UIPositionManager.PetWhistleNameText.OnScreenPosition.Y + i * yIncrement), TextStyleEnum.TITLE_LARGE, TextAlignment.CENTER);
                    game.DrawStyledString(SimManager.PermanentSimLookup[availablePets[currentOption]].GetStatus(), new Vector2(UIPositionManager.PetWhistleStatusText.OnScreenPosition.X, UIPositionManager.PetWhistleStatusText.OnScreenPosition.Y + i * yIncrement), TextStyleEnum.TITLE_LARGE, TextAlignment.CENTER);

                    // Hovering changes the selection only when the mouse was the last input and
                    // the cursor moved, so a still cursor does not override keyboard or pad
                    // selection.
                    if (!BaseGame.LastUsedController) {
                        if (BaseGame.mouseInput.MousePosition.Intersects(area) && BaseGame.mouseInput.HasMouseLocationChanged()) {
                            selectedPet = currentOption;
                        }
                    }

                    if (selectedPet == currentOption) {
                        UI_Helpers.DrawItemSelectHighlight(game, area.Center, new Point(48), true);
                    }
                }
            }

            DrawIndicators(game);
        }

        private void DrawIndicators(BaseGame game)
        {
            // The up arrow is drawn only when entries exist above the selection, and its hover
            // result feeds the click test in Update.
            if (selectedPet > 0) {
                if (BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP) ||
                    BaseGame.currentGamePadState.ThumbSticks.Left.Y > ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY ||
                    (mouseOverUp && GameStatePlayGame.IsPrimaryMouseButtonClicked())) {
                    mouseOverUp = UI_Helpers.DrawSpriteIsMouseOver(game, 6205, UIPositionManager.PetWhistleUpArrow.OnScreenPosition);
                }
                else {
                    mouseOverUp = UI_Helpers.DrawSpriteIsMouseOver(game, 6205, UIPositionManager.PetWhistleUpArrow.OnScreenPosition);
                }
            }
            
            // Likewise, the down arrow appears only when entries exist below the selection.
            if (selectedPet < availablePets.Count - 1) {
                if (BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN) ||
                    BaseGame.currentGamePadState.ThumbSticks.Left.Y < -ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY ||
                    (mouseOverDown && GameStatePlayGame.IsPrimaryMouseButtonClicked())) {
                    mouseOverDown = UI_Helpers.DrawSpriteIsMouseOver(game, 6206, UIPositionManager.PetWhistleDownArrow.OnScreenPosition);
                }
                else {
                    mouseOverDown = UI_Helpers.DrawSpriteIsMouseOver(game, 6206, UIPositionManager.PetWhistleDownArrow.OnScreenPosition);
                }
            }

            mouseOverCancel = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.PetWhistleClose, MappingLookup.UI_CANCEL);

            // The action flags are cleared on every draw, so only hints drawn this frame can be
            // clicked in the next Update.
            mouseOverSendHome = false;
            mouseOverStay = false;
            mouseOverSummon = false;
            ScriptSimBase pet = SimManager.PermanentSimLookup[availablePets[selectedPet]];
            // The hints follow the same branching as Update: send home and stay for a following
            // pet, summon otherwise.
            if (selectedPet >= 0 && selectedPet < availablePets.Count && pet is ScriptSim_Animal anim && !anim.ForSale) {
                if (pet.Personality != null && pet.Personality.ToldToFollow) {
                    mouseOverSendHome = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.PetWhistleSendHome, MappingLookup.GAME_DISCARD_NOT_USED);
                    mouseOverStay = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.PetWhistleStay, MappingLookup.GAME_ALT_USE);
                }
                else {
                    mouseOverSummon = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.PetWhistleSummon, MappingLookup.UI_ACCEPT);
                }
            }
        }
        internal override void ResolutionChange()
        {
        }
    }
}
