/*
 * Lets the player name a pet, either through a text-input pop-up from Open or through a screen
 * built by the private constructor, and gives a naming nut back in the refund cases. Open returns
 * the nut when there is no pet, and its cancel button returns it when refundNutIfCancelled is set;
 * accepting stores the name through SetAnimalName. In the screen, Update gates the accept button
 * each frame and Accept stores the name and clears the refund flag. Closed, hooked to AfterClose
 * only when renaming is required, refunds only if that flag is still set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
    class Rename : UIElementBase
    {
        SavedAnimalInfo pet;
        UITextInputFull nameEntry;
        UIButton nameEntryAccept;

        /// <summary>
        /// Accept clears it before closing, so Closed refunds only when no name was accepted.
        /// </summary>
        bool refundNutIfCancelled;
        /// <summary>
        /// Chooses the banner and button text and adds the cancel hint with the AfterClose refund
        /// hook. It also blocks accepting the unchanged name.
        /// </summary>
        bool mustRenameOrCancel;

        public static void Open(SavedAnimalInfo pet, ScriptSimBase sim, bool refundNutIfCancelled)
        {
            if (pet == null)
            {
                // With no pet the nut is returned whatever the refund flag says, and no input
                // pop-up opens.
                PopUpBoxPrefab.PopUpSimpleText("UI_Rename_NotYourPet");
                GameStatePlayGame.player.SilentPickup(LootManager.GetNewPickupableBasedOnID(ItemLookup.H_Pepper_s_Naming_Nut));
                return;
            }

            // The renaming title, with the old name, shows only when a refund is possible; the
            // accept callback stores the name under the pet's UniqueID.
            var pupBox = PopUpBoxPrefab.PopUpTextInput(refundNutIfCancelled ? TextManager.GetSub("UI_Rename_RenamePet", pet.Name) : TextManager.Get("UI_Rename_SetName"), pet.Name, sim, 128, "UI_Accept", (name) => GameStatePlayGame.saveData.PlayerData.SetAnimalName(pet.UniqueID, name), false);
            // Cancel returns the nut only when refundNutIfCancelled is set, then closes; it also
            // answers Escape and the UI_CANCEL binding.
            pupBox.AddButton("UI_Cancel", () => { if (refundNutIfCancelled) GameStatePlayGame.player.SilentPickup(LootManager.GetNewPickupableBasedOnID(ItemLookup.H_Pepper_s_Naming_Nut)); UIManagerBase.Instance.RequestCloseRoot(); }, UIManagerBase.Actions.None, 96, false, Keys.Escape, null, GameStatePlayGame.keybindings.GetButton(MappingLookup.UI_CANCEL));
        }

        private Rename(UIElementBase parent, SavedAnimalInfo pet, bool refundNutIfCancelled, bool mustRenameOrCancel) : base(parent, false) 
        {
            this.pet = pet;
            this.refundNutIfCancelled = refundNutIfCancelled;
            this.mustRenameOrCancel = mustRenameOrCancel;

            var view = new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 0, 192, 144), UINineSliceBase.Modes.CreateDefaultPlus, true, ScrollBar.Styles.Inventory).Align(Aligns.Center);

            var bannerBackdrop = new ThreeSlice(view, "UI/ThreeSlice", "banner_newcharacter", new Point(0, -16), view.Offset.Width + 64, mustRenameOrCancel ? TextManager.GetSub("UI_Rename_RenamePet", pet.Name) : TextManager.Get("UI_Rename_SetName"), 9, false, true, TextStyleEnum.costs_brass_font, true).Align(Aligns.TopCenter);
            bannerBackdrop.AnimateIn(AnimationTypes.Pop); 

            nameEntry = new UITextInputFull(view, null, pet.Name, 0, 48, 128, 1).Align(Aligns.TopCenter) as UITextInputFull;
            nameEntryAccept = new UIButton(view, 0, 96, 96, TextManager.Get(mustRenameOrCancel ? "UI_Rename_Rename" : "UI_Rename_SetName"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press).Align(Aligns.TopCenter) as UIButton;
            // Empty text is refused here as well as by Update's gating.
            nameEntryAccept.Activated += () => { if (nameEntry.Text.Length > 0) Accept(); };

            if (mustRenameOrCancel)
            {
                var cancelHint = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Cancel", UIManagerBase.Actions.Cancel);
                cancelHint.Activated += Manager.RequestCloseRoot;
                // The refund runs after any close without an accepted name while renaming is
                // required, so closing by the cancel hint refunds the nut when the refund flag is set.
                Root.AfterClose += Closed;
            }
        }

        protected override void Update()
        {
            // An unchanged name is rejected only while renaming is required; after that,
            // ValidInput decides.
            if (mustRenameOrCancel && nameEntry.Text == pet.Name)
            {
                nameEntryAccept.Disabled = DisabledValues.Disabled;
            }
            else if (!nameEntry.ValidInput())
            {
                nameEntryAccept.Disabled = DisabledValues.Disabled;
            }
            else
            {
                nameEntryAccept.Disabled = DisabledValues.Enabled;
            }
        }

        private void Accept()
        {
            // The refund flag is cleared before the close request, so the AfterClose handler sees
            // false and gives no nut back.
            GameStatePlayGame.saveData.PlayerData.SetAnimalName(pet.UniqueID, nameEntry.Text);
            refundNutIfCancelled = false;
            Manager.RequestCloseRoot();
        }

        private void Closed()
        {
            if (refundNutIfCancelled)
            {
                GameStatePlayGame.player.SilentPickup(LootManager.GetNewPickupableBasedOnID(ItemLookup.H_Pepper_s_Naming_Nut));
            }
        }
    }
}
