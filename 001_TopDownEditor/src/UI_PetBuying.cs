/*
 * Lets the player pick one permanent sim of a given type that the save data does not list as
 * owned, and adopt it for 10 brass. Setup collects the candidate IDs and, when there is at least
 * one, registers left/right input actions under one shared ID, which Cleanup later removes in a
 * single call. Update handles buy and cancel input. Draw lays out the candidates, moves the
 * selection when the mouse hovers over one, and records whether the mouse is over the Buy and
 * Cancel indicators; Update reads those flags on the following frame. Buying deducts the brass,
 * places the sim beside the player, records it as owned and opens the rename prompt.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    class UI_PetBuying : UI_ScreenBase
    {
        /// <summary>
        /// Every key action this screen registers uses this ID, so ClearKeys can drop all of them
        /// with one call.
        /// </summary>
        private const int UIKeyPressID = 8;

        /// <summary>
        /// Index into availablePets of the highlighted candidate; PressLeft and PressRight clamp it
        /// to the list's bounds, and Draw may overwrite it on mouse hover.
        /// </summary>
        private int petToBuy = 0;
        private string petType;

        /// <summary>
        /// UniqueIDs of unowned permanent sims of petType, kept in PermanentSims order; Draw places
        /// them left to right in this same order.
        /// </summary>
        List<int> availablePets = new List<int>();

        /// <summary>
        /// These flags are set by Draw from the indicators' mouse-over results and read by the next
        /// Update, so a click is tested against the previous frame's layout.
        /// </summary>
        private bool mouseOverBuy = false;
        private bool mouseOverCancel = false;

        public UI_PetBuying(PlayerEntity parent) : base(parent) { }

        /// <summary>
        /// Returns false when there is no pet of this type left to buy, and in that case no key
        /// actions are registered.
        /// </summary>
        internal bool Setup(string _petType)
        {
            petType = _petType;
            SetupPetsToBuy(_petType);
            if(availablePets.Count > 0)
                SetupKeys();

            return availablePets.Count > 0;
        }

        private void SetupPetsToBuy(string petType)
        {
            // Clearing first keeps repeated Setup calls from stacking duplicate IDs; the selection
            // then restarts at the first candidate.
            availablePets.Clear();
            foreach (ScriptSimBase s in SimManager.PermanentSims)
            {
                if (s.IsType(petType) && !GameStatePlayGame.saveData.PlayerData.HasAnimalID(s.UniqueID))
                {
                    availablePets.Add(s.UniqueID);
                }
            }
            petToBuy = 0;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Removing by ID drops the d-pad, mapped-key and stick bindings that SetupKeys added.
            ClearKeys();
        }

        private void SetupKeys()
        {
            // The d-pad, the UI_LEFT/UI_RIGHT mappings and both sticks all call the same two
            // handlers; JUST_DOWN moves the selection one step per press.
            BaseGame.inputManager.AddKeyAction(new KeyBinding(UIKeyPressID, Microsoft.Xna.Framework.Input.Buttons.DPadLeft, KeyBindingType.JUST_DOWN), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(UIKeyPressID, Microsoft.Xna.Framework.Input.Buttons.DPadRight, KeyBindingType.JUST_DOWN), PressRight);

            GameStatePlayGame.keybindings.SetInputManagerAction(UIKeyPressID, MappingLookup.UI_LEFT, KeyBindingType.JUST_DOWN, PressLeft);
            GameStatePlayGame.keybindings.SetInputManagerAction(UIKeyPressID, MappingLookup.UI_RIGHT, KeyBindingType.JUST_DOWN, PressRight);

            BaseGame.inputManager.AddKeyAction(new KeyBinding(UIKeyPressID, StickDirection.LEFT_LEFT, KeyBindingType.JUST_DOWN), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(UIKeyPressID, StickDirection.LEFT_RIGHT, KeyBindingType.JUST_DOWN), PressRight);

            BaseGame.inputManager.AddKeyAction(new KeyBinding(UIKeyPressID, StickDirection.RIGHT_LEFT, KeyBindingType.JUST_DOWN), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(UIKeyPressID, StickDirection.RIGHT_RIGHT, KeyBindingType.JUST_DOWN), PressRight);
        }

        private void ClearKeys()
        {
            BaseGame.inputManager.RemoveAllKeyActionsForID(UIKeyPressID);
        }

        private void PressRight()
        {
            petToBuy++;
            // Clamps instead of wrapping: with 3 pets, pressing right at index 2 gives 3, which is
            // set back to 2.
            if (petToBuy > availablePets.Count - 1)
            {
                petToBuy = availablePets.Count - 1;
            }
        }

        private void PressLeft()
        {
            petToBuy--;
            // Pressing left at index 0 gives -1, which is set back to 0.
            if (petToBuy < 0)
            {
                petToBuy = 0;
            }
        }

        internal override void Update()
        {
            // Accept comes from the UI_ACCEPT mapping, the gamepad A button, or a click while the
            // mouse was over Buy; the screen stays open after a purchase.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.A) || (mouseOverBuy && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                BuyPet();
            }

            // Cancelling only sets Finished; the key bindings are removed later in Cleanup.
            if (IsExitKeyPressed() || (mouseOverCancel && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                Finished = true;
            }
        }

        private void BuyPet()
        {
            // The price is a fixed 10 brass, matching the prompt in Draw; when the player has
            // less, nothing happens.
            if(GameStatePlayGame.player.BrassCount >= 10)
            {
                GameStatePlayGame.player.ChangeBrass(-10);
                SetupPetForPlayer(availablePets[petToBuy]);
            }
        }

        private void SetupPetForPlayer(int petUID)
        {
            // Checks again that the ID is still in the lookup and still of petType before the sim
            // is moved.
            if (SimManager.PermanentSimLookup.ContainsKey(petUID) && SimManager.PermanentSimLookup[petUID].IsType(petType))
            {
                SimManager.SetSimToLevel(SimManager.PermanentSimLookup[petUID], GameStatePlayGame.GetCurrentMapID());
                // The target point is 100 pixels right of the player's location X, at the vertical
                // centre of the player's rectangle.
                SimManager.PermanentSimLookup[petUID].SetCurrentLocationAndDestination(new Point(GameStatePlayGame.player.MovementComp.Location.X + 100, GameStatePlayGame.player.MovementComp.Location.Center.Y));
                SimManager.PermanentSimLookup[petUID].SetupPlayerFarmStartLocation();
                SimManager.PermanentSimLookup[petUID].Personality.ToggleFollowOverride();
                GameStatePlayGame.saveData.PlayerData.SetOwnedAnimal(SimManager.PermanentSimLookup[petUID]);
                // Passes the last entry of the save's Animals list to the rename prompt, on the
                // expectation that it is the pet just recorded by SetOwnedAnimal.
                GameStatePlayGame.player.PrepForNameChange(GameStatePlayGame.saveData.PlayerData.Animals[GameStatePlayGame.saveData.PlayerData.Animals.Count-1], false);
            }
        }

        internal override void Draw(BaseGame game)
        {
            int count = 0;
            // Spreads 672 pixels across the candidates, starting 320 pixels left of the window
            // centre; with 3 pets they sit 224 pixels apart.
            int distanceApart = 672 / availablePets.Count;
            int startX = BaseGame.GameWindowWidth / 2 - 320;

            UI_TileBox tb = new UI_TileBox(new Rectangle(150, 80, BaseGame.GameWindowWidth - 300, 200), GameStatePlayGame.CompleteDarkTileBoxSource);
            tb.Draw(game);

            game.DrawStyledString("Buy " + petType + " for 10 brass?", new Vector2(BaseGame.GameWindowWidth / 2, 100), TextStyleEnum.WHITE, MonoProtoFramework.GUI.TextAlignment.CENTER);
            if (GameStatePlayGame.player.BrassCount < 10)
                game.DrawStyledString("Can't afford this pet", new Vector2(BaseGame.GameWindowWidth / 2, 120), TextStyleEnum.RED, MonoProtoFramework.GUI.TextAlignment.CENTER);

            foreach (int i in availablePets)
            {
                Rectangle charRect = new Rectangle(startX + (count * distanceApart), 130, 128, 128);
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(SimManager.PermanentSimLookup[i].AnimComp.GetDefaultSprite()), charRect, Color.White);
                if (!BaseGame.LastUsedController)
                {
                    // Hovering selects a pet only when the mouse was used last and has actually
                    // moved, so a cursor left in place does not override d-pad selection.
                    if(BaseGame.mouseInput.MousePosition.Intersects(charRect) && BaseGame.mouseInput.HasMouseLocationChanged(false))
                    {
                        petToBuy = count;
                    }
                }
                // Only the selected pet gets the highlight and has its name drawn above it.
                if (petToBuy == count)
                {
                    UI_Helpers.DrawItemSelectHighlight(game, charRect.Center, new Point(64), true);
                    game.DrawStyledString(SimManager.PermanentSimLookup[i].Name, new Vector2(charRect.Center.X, charRect.Y - 10), TextStyleEnum.WHITE, MonoProtoFramework.GUI.TextAlignment.CENTER);
                }
                count++;
            }

            // Shows "A" for a controller and otherwise the key bound to UI_ACCEPT; the returned
            // hover state feeds Update.
            mouseOverBuy = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Buy", new Point(BaseGame.GameWindowWidth/2 - 250, tb.Location.Bottom + 30));
            mouseOverCancel = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "B", "Cancel", new Point(BaseGame.GameWindowWidth / 2 + 150, tb.Location.Bottom + 30));

            UI_Helpers.DrawBrassCounter(game, Point.Zero, GameStatePlayGame.player.BrassCount);
        }

        /// <summary>
        /// Draw computes its layout from the window width every frame, so there is nothing to
        /// recompute here.
        /// </summary>
        internal override void ResolutionChange()
        {

        }
    }
}
