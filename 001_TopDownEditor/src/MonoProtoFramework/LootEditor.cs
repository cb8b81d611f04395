/*
 * Full-screen editor for the loot items in LootManager.FullItemList. lootIdx is both the selected
 * item and the first row of the drawn list; SetupValues copies that item into the detail controls,
 * and each control's change handler writes its value straight back to the item. Update routes
 * input three ways: it hands everything to the potion-making editor while that is open, browses
 * and edits in BROWSING mode, and otherwise feeds text entry and stores the result as Name or
 * Description. DrawOverlay follows the same split. Sprite picking hands off to the sprite list
 * editor and returns through GameStateGameModeEditor.returnFromSpriteEditorAction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using TopDownEditor;

namespace MonoProtoFramework
{
    public class LootEditor
    {
        public bool Finished = false;
        /// <summary>
        /// Index into FullItemList of the selected item; it is also the top row of the list,
        /// because DrawOverlay draws rows from lootIdx downward.
        /// </summary>
        int lootIdx = 0;

        /// <summary>
        /// List layout: rows start at y=100 and are 50 pixels apart, with 15 rows shown. The mouse
        /// list area therefore runs from y=100 to y=850.
        /// </summary>
        static int START_Y = 100;
        static int SPACE_PER_ITEM = 50;
        static int ITEMS_LISTED_ON_SCREEN = 15;

        /// <summary>
        /// Item index under the mouse in the list, or -1 when the mouse is outside the list area.
        /// </summary>
        int mouseHoverIdx = -1;

        GUIControlButton nameeditButton = new GUIControlButton(new Rectangle(350, 100, 40, 50), "Edit", TextLocation.MiddleMiddle);
        GUIControlButton descriptioneditButton = new GUIControlButton(new Rectangle(350, 200, 40, 50), "Edit", TextLocation.MiddleMiddle);
        GUIControlButton spriteeditButton = new GUIControlButton(new Rectangle(350, 400, 40, 50), "Edit", TextLocation.MiddleMiddle);
        GUIControlDropdown pickupTypeDropdown = new GUIControlDropdown(new Rectangle(350, 500, 200, 50), "Type", TopDownEditor.PickupableObject.GetTypes());
        GUIControlDropdown itemTraitTypeDropdown = new GUIControlDropdown(new Rectangle(580,500,200,50),"Trait", TopDownEditor.PickupableObject.GetItemTraitTypes());

        /// <summary>
        /// Its maximum is replaced in SetupValues with the last index of
        /// GrowablePresetManager.presets.
        /// </summary>
        GUIControlCounter growablePresetCounter = new GUIControlCounter(new Rectangle(350,600,250,50),"Growable Preset",0,0,3);
        GUIControlCounter traitProbabilityCounter = new GUIControlCounter(new Rectangle(750, 600, 250, 50), "Trait chance",100, 1, 100);

        GUIControlCheckbox carryCheckbox = new GUIControlCheckbox(new Rectangle(400, 700, 400, 50), "Carryable", true, false);

        GameStateEnterName enterName = new GameStateEnterName();

        GUIControlButton returntoeditorButton = new GUIControlButton(new Rectangle(100, 20, 100, 50), "Exit", TextLocation.MiddleMiddle);
        GUIControlButton createnewButton = new GUIControlButton(new Rectangle(360, 20, 100, 50), "Create New", TextLocation.MiddleMiddle);
        GUIControlButton copyIntoNewButton = new GUIControlButton(new Rectangle(480, 20, 100, 50), "Copy into New", TextLocation.MiddleMiddle);
        GUIControlButton saveButton = new GUIControlButton(new Rectangle(600, 20, 100, 50), "Save", TextLocation.MiddleMiddle);
        GUIControlButton goToOrCreateMixEffectButton = new GUIControlButton(new Rectangle(900, 20, 80, 50), "Go To Mix Effect", TextLocation.MiddleMiddle);
        /// <summary>
        /// Detail controls that are updated only in BROWSING mode but drawn in every mode except
        /// potion editing; the top-row buttons are handled separately.
        /// </summary>
        List<GUIControlBase> controls = new List<GUIControlBase>();

        int ITEM_WIDTH = 250;
        int START_X = 50;
        int DETAILS_START_X = 400;

        enum EditMode
        {
            BROWSING,
            EDIT_NAME,
            EDIT_DESCRIPTION,
            EDIT_SPRITE
        }

        EditMode editMode = EditMode.BROWSING;

        /// <summary>
        /// While true, Update and DrawOverlay pass everything to the potion-making editor and skip
        /// this editor.
        /// </summary>
        bool GoneToPotionMakingEditor = false;

        public LootEditor()
        {
            carryCheckbox.EnabledChanged += ChangedCarryable;
            nameeditButton.Clicked += NameeditButton_Clicked;
            descriptioneditButton.Clicked += DescriptioneditButton_Clicked;
            spriteeditButton.Clicked += SpriteeditButton_Clicked;
            // The dropdown's index argument is discarded because the handlers read the dropdown's
            // Index property instead.
            pickupTypeDropdown.ChangedIndex += i => PickupTypeDropdown_Changed();
            itemTraitTypeDropdown.ChangedIndex += i => ItemTraitTypeDropdown_Changed();
            growablePresetCounter.ChangedIndex += Growable_Changed;
            traitProbabilityCounter.ChangedIndex += TraitProbability_Changed;
            returntoeditorButton.Clicked += ReturnToEditorButton_Clicked;
            createnewButton.Clicked += CreateNewButton_Clicked;
            copyIntoNewButton.Clicked += CopyIntoNewButton_Clicked;
            saveButton.Clicked += SaveButton_Clicked;
            goToOrCreateMixEffectButton.Clicked += GoToOrCreateMixEffectButton_Clicked;
            controls.Add(nameeditButton);
            controls.Add(descriptioneditButton);
            controls.Add(spriteeditButton);
            controls.Add(carryCheckbox);
            controls.Add(growablePresetCounter);
            controls.Add(traitProbabilityCounter);

            controls.Add(pickupTypeDropdown);
            controls.Add(itemTraitTypeDropdown);
        }

        /// <summary>
        /// Called after every change of lootIdx so that the detail controls show the newly selected
        /// item.
        /// </summary>
        public void SetupValues()
        {
            var data = TopDownEditor.LootManager.FullItemList[lootIdx];
            if (data != null)
            {
                carryCheckbox.Checked = data.IsCarryable;
                pickupTypeDropdown.SetCurrentOption((int)data.pickupType);
                itemTraitTypeDropdown.SetCurrentOption((int)data.trait);
                growablePresetCounter.SetValue(data.GrowablePresetIdx);
                growablePresetCounter.SetMax(TopDownEditor.GrowablePresetManager.presets.Count - 1);
                traitProbabilityCounter.SetValue(data.TraitProbability);


                // The button label depends on whether a mixer effect is already keyed by this
                // item's UniqueID; the click handler is the same in both cases.
                if (TopDownEditor.PotionManager.mixerEffects.ContainsKey(data.UniqueID))
                {
                    goToOrCreateMixEffectButton.SetName("Go To Mix Effect");
                }
                else
                {
                    goToOrCreateMixEffectButton.SetName("Create Mix Effect");
                }
            }
        }

        private void Growable_Changed()
        {
            var data = TopDownEditor.LootManager.FullItemList[lootIdx];
            if (data != null)
            {
                data.GrowablePresetIdx = growablePresetCounter.CounterValue;
            }
        }

        private void TraitProbability_Changed()
        {
            var data = TopDownEditor.LootManager.FullItemList[lootIdx];
            if (data != null)
            {
                data.TraitProbability = traitProbabilityCounter.CounterValue;
            }
        }

        private void PickupTypeDropdown_Changed()
        {
            var data = TopDownEditor.LootManager.FullItemList[lootIdx];
            if (data != null)
            {
                data.pickupType = (TopDownEditor.PickupType)pickupTypeDropdown.Index;
            }
        }

        private void ItemTraitTypeDropdown_Changed()
        {
            TopDownEditor.LootManager.FullItemList[lootIdx].trait = (TopDownEditor.ItemTraitType)itemTraitTypeDropdown.Index;
        }

        private void GoToOrCreateMixEffectButton_Clicked(object sender)
        {
            // The flag makes Update and DrawOverlay hand off from the next frame until the potion
            // editor reports Finished.
            GameStateGameModeEditor.potionmakingEditor.SetMixEffect(lootIdx);
            GoneToPotionMakingEditor = true;
        }

        private void SaveButton_Clicked(object sender)
        {
            BaseGame.AddBanner("Saved all loot");
            TopDownEditor.LootManager.SaveCurrentList();
        }

        private void CopyIntoNewButton_Clicked(object sender)
        {
            TopDownEditor.LootManager.AddNewItem(lootIdx);
            // Selection moves to the last index, where the new entry is expected to be, and the
            // controls are reloaded to show it.
            lootIdx = TopDownEditor.LootManager.FullItemList.Count - 1;
            SetupValues();
        }

        private void CreateNewButton_Clicked(object sender)
        {
            TopDownEditor.LootManager.AddNewItem();
            lootIdx = TopDownEditor.LootManager.FullItemList.Count - 1;
            SetupValues();
        }

        private void ReturnToEditorButton_Clicked(object sender)
        {
            Finished = true;
        }

        private void SpriteeditButton_Clicked(object sender)
        {
            // The chosen index comes back later through ChosenSprite, which is subscribed below;
            // the sprite editor starts on the item's current sprite.
            BaseGame.ToggleSpriteListEditorMode();
            var item = TopDownEditor.LootManager.FullItemList[lootIdx];
            if (item != null)
            {
                BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED);
                BaseGame.spriteListEditor.SetSelectedSpriteIndex(item.spriteIdx);
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction += ChosenSprite;
        }

        private void ChosenSprite(int newIdx)
        {
            var item = TopDownEditor.LootManager.FullItemList[lootIdx];
            if (item != null)
            {
                item.spriteIdx = newIdx;
            }
            // Assigning null removes every subscriber, not only this one, so each click on the
            // sprite Edit button subscribes afresh.
            GameStateGameModeEditor.returnFromSpriteEditorAction = null;
        }

        private void DescriptioneditButton_Clicked(object sender)
        {
            editMode = EditMode.EDIT_DESCRIPTION;
            // The current description is passed in so that the text entry starts from the existing
            // value.
            enterName.EnterMode(TopDownEditor.LootManager.FullItemList[lootIdx].Description);
        }

        private void NameeditButton_Clicked(object sender)
        {
            editMode = EditMode.EDIT_NAME;
            enterName.EnterMode(TopDownEditor.LootManager.FullItemList[lootIdx].Name);
        }

        private void ChangedCarryable()
        {
            var item = TopDownEditor.LootManager.FullItemList[lootIdx];
            if (item != null)
            {
                item.IsCarryable = carryCheckbox.Checked;
            }
        }

        internal void Update()
        {
            if (GoneToPotionMakingEditor)
            {
                GameStateGameModeEditor.potionmakingEditor.Update();
                if (GameStateGameModeEditor.potionmakingEditor.Finished)
                {
                    // Clears the potion editor's flag so that it can be opened again later, then
                    // returns control to this editor.
                    GameStateGameModeEditor.potionmakingEditor.Finished = false;
                    GoneToPotionMakingEditor = false;
                }
                return;
            }

            // These five buttons keep working in both browsing and text-entry modes, but not while
            // the potion editor is open.
            returntoeditorButton.Update();
            createnewButton.Update();
            copyIntoNewButton.Update();
            saveButton.Update();
            goToOrCreateMixEffectButton.Update();

            if (editMode == EditMode.BROWSING)
            {

                // Down arrow, or scrolling down over the list, selects the next item and wraps
                // past the end: with 10 items, index 9 becomes 0.
                if (BaseGame.WasKeyPressed(Keys.Down) || (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && IsMouseInListArea()))
                {
                    lootIdx++;
                    if (lootIdx > TopDownEditor.LootManager.FullItemList.Count - 1)
                    {
                        lootIdx = 0;
                    }
                    SetupValues();
                }

                // Up arrow, or scrolling up over the list, wraps the other way: index 0 becomes
                // Count - 1.
                if (BaseGame.WasKeyPressed(Keys.Up) || (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && IsMouseInListArea()))
                {
                    lootIdx--;
                    if (lootIdx < 0)
                    {
                        lootIdx = TopDownEditor.LootManager.FullItemList.Count - 1;
                    }
                    SetupValues();
                }

                if (BaseGame.WasKeyPressed(Keys.Home))
                {
                    lootIdx = 0;
                    SetupValues();
                }

                if (BaseGame.WasKeyPressed(Keys.End))
                {
                    lootIdx = TopDownEditor.LootManager.FullItemList.Count - 1;
                    SetupValues();
                }

                // Escape or the gamepad Back button closes the editor, but only in BROWSING mode,
                // so these keys do not close it during text entry.
                if (BaseGame.WasKeyPressed(Keys.Escape) || BaseGame.WasButtonPressed(Buttons.Back))
                {
                    Finished = true;
                }

                for (int i = 0; i < controls.Count; i++)
                {
                    controls[i].Update();
                }

                MouseUpdate();
            }

            else if (editMode == EditMode.EDIT_NAME || editMode == EditMode.EDIT_DESCRIPTION)
            {
                // Passes 500 when editing a description and 50 when editing a name.
                enterName.Update(editMode == EditMode.EDIT_DESCRIPTION ? 500 : 50);
                if (enterName.ReadyToGo)
                {
                    if (editMode == EditMode.EDIT_NAME)
                    {
                        TopDownEditor.LootManager.FullItemList[lootIdx].Name = enterName.currentName;
                    }
                    else if (editMode == EditMode.EDIT_DESCRIPTION)
                    {
                        TopDownEditor.LootManager.FullItemList[lootIdx].Description = enterName.currentName;
                    }
                    // After ReadyToGo the text is stored and the editor goes back to browsing;
                    // nothing is stored until then.
                    editMode = EditMode.BROWSING;
                    return;
                }
            }
        }

        private void MouseUpdate()
        {
            if (IsMouseInListArea())
            {
                // Rows are counted from lootIdx because the list starts there. For example, with
                // lootIdx 4 and mouse Y 165, (165 - 100 + 10) / 50 = 1, giving item 5. The +10
                // makes each row's hover band start 10 pixels above its 30-pixel-high drawn box.
                mouseHoverIdx = lootIdx + (BaseGame.mouseInput.MousePosition.Y - START_Y + 10) / SPACE_PER_ITEM;
            }
            else
            {
                mouseHoverIdx = -1;
            }

            if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
            {
                // The Count check drops hovers over empty rows below the end of the list.
                if (mouseHoverIdx != -1 && mouseHoverIdx < TopDownEditor.LootManager.FullItemList.Count)
                {
                    lootIdx = mouseHoverIdx;
                    SetupValues();
                }
            }
        }

        private bool IsMouseInListArea()
        {
            // Y must be strictly between START_Y and the bottom of the 15th row, and X must be
            // left of the row's right edge at x=300; there is no left bound.
            return BaseGame.mouseInput.MousePosition.Y > START_Y &&
                BaseGame.mouseInput.MousePosition.Y < START_Y + (ITEMS_LISTED_ON_SCREEN * SPACE_PER_ITEM) &&
                BaseGame.mouseInput.MousePosition.X < START_X + ITEM_WIDTH;
        }

        internal void DrawOverlay(BaseGame game)
        {
            if (GoneToPotionMakingEditor)
            {
                GameStateGameModeEditor.potionmakingEditor.DrawOverlay(game);
                return;
            }
            // Covers the whole window so that the editor hides the map behind it.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);

            // Draws up to 15 rows starting at the selection and stops early at the end of the
            // list. Row 0 is the selected item and is drawn gold, and the hover outline is drawn
            // on top of it.
            for (int i = 0; i < ITEMS_LISTED_ON_SCREEN; i++)
            {
                int useIdx = lootIdx + i;
                if (useIdx >= TopDownEditor.LootManager.FullItemList.Count)
                {
                    break;
                }

                game.DrawColoredRectangle(new Rectangle(START_X, START_Y + (i * SPACE_PER_ITEM), ITEM_WIDTH, 30), (i == 0 ? Color.Gold : Color.Black));
                if (mouseHoverIdx == useIdx)
                {
                    game.DrawRectOutline(Color.Gold, new Rectangle(START_X, START_Y + (i * SPACE_PER_ITEM), ITEM_WIDTH, 30), 3);
                }
                game.DrawString(TopDownEditor.LootManager.FullItemList[useIdx].Name, new Vector2(START_X + 20, START_Y + (i * SPACE_PER_ITEM)), Color.White);

                var data = TopDownEditor.LootManager.FullItemList[useIdx];
                if (data != null)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(data.spriteIdx), new Vector2(START_X + ITEM_WIDTH - 50, START_Y + (i * SPACE_PER_ITEM)), Color.White);
                }
            }

            // The detail column at x=400 shows the selected item's name, UniqueID and wrapped
            // description above the controls.
            game.DrawString(TopDownEditor.LootManager.FullItemList[lootIdx].Name, new Vector2(DETAILS_START_X, 100),
                Color.Black);
            game.DrawString(TopDownEditor.LootManager.FullItemList[lootIdx].UniqueID.ToString(), new Vector2(DETAILS_START_X + 200, 100),
    Color.Black);
            game.DrawWrappedString(TopDownEditor.LootManager.FullItemList[lootIdx].Description, new Vector2(DETAILS_START_X, 200), Color.Black, 500);
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Draw(game, null);
            }

            var data2 = TopDownEditor.LootManager.FullItemList[lootIdx];
            if (data2 != null)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(data2.spriteIdx), new Vector2(DETAILS_START_X, 400), Color.White);
            }

            if (editMode == EditMode.EDIT_NAME || editMode == EditMode.EDIT_DESCRIPTION)
            {
                // The text entry is drawn after the detail controls so that it appears on top of
                // them while editing.
                enterName.Draw(game);
            }

            goToOrCreateMixEffectButton.Draw(game, null);

            returntoeditorButton.Draw(game, null);
            createnewButton.Draw(game, null);
            copyIntoNewButton.Draw(game, null);
            saveButton.Draw(game, null);
        }
    }
}
