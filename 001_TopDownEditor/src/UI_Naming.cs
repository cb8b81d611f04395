/*
 * Shows a text-entry screen for renaming a pet and writes the accepted name into the save data by
 * the pet's unique ID. Setup must run first to bind the pet and seed the entry with its current
 * name. Update then watches for accept or cancel, and on cancel hands back the naming item when
 * the rename was paid for with one.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    class UI_Naming : UI_ScreenBase
    {
        GameStateEnterName enterName = new GameStateEnterName(null);
        SavedAnimalInfo petToChange;
        bool mouseOverAccept;
        bool mouseOverExit;
        /// <summary>
        /// True when the rename came from using a naming item, which is given back if the player
        /// cancels.
        /// </summary>
        bool canRefundNut;

        public UI_Naming(PlayerEntity parent) : base(parent)
        {

        }

        internal bool Setup(SavedAnimalInfo pet, bool usingNamingNut)
        {
            // A null pet returns false and leaves the previous pet and flags untouched.
            if (pet == null)
            {
                return false;
            }

            canRefundNut = usingNamingNut;
            petToChange = pet;
            enterName.EnterMode(pet.Name);
            return true;
        }

        internal override void Draw(BaseGame game)
        {
            enterName.Draw(game);
            UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Microsoft.Xna.Framework.Point(0, 266), BaseGame.GameWindowWidth);
            UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Microsoft.Xna.Framework.Point(0, 366), BaseGame.GameWindowWidth);

            mouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Enter", "Accept", new Microsoft.Xna.Framework.Point(BaseGame.GameWindowWidth - 500, BaseGame.GameWindowHeight / 2 + 20));
            mouseOverExit = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "Esc", "Cancel", new Microsoft.Xna.Framework.Point(BaseGame.GameWindowWidth - 260, BaseGame.GameWindowHeight / 2 + 20));
        }

        internal override void ResolutionChange()
        {

        }

        internal override void Update()
        {
            CommonUpdate();

            enterName.Update();

            // Accept comes from the text entry finishing, a primary click on the Accept hint, or
            // controller A while buttonDownOnUI is set.
            if (enterName.ReadyToGo || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept) || (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.A) && buttonDownOnUI))
            {
                // Text input mode is turned off on both the accept and the cancel path.
                BaseGame.IsInputtingText = false;
                GameStatePlayGame.saveData.PlayerData.SetAnimalName(petToChange.UniqueID, enterName.currentName);
                Finished = true;
            }

            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape, false) || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.B) || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.Back) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverExit))
            {
                if (canRefundNut)
                {
                    // Creates a new naming item pickup and gives it to the player through
                    // SilentPickup.
                    GameStatePlayGame.player.SilentPickup(LootManager.GetNewPickupableBasedOnID(UI_Gifting.NAMING_NUT));
                }

                BaseGame.IsInputtingText = false;
                Finished = true;
            }
        }
        
    }
}
