/*
 * Lets a user browse, filter and edit the pickup item entries held by LootManager, then save them
 * with their English name and description text. RefreshFilteredList builds filteredList, a sorted
 * list of item UIDs that pass the filter controls. filteredIdx picks a row in that list, lootIdx
 * turns the row into a UID, and SetupValues copies the chosen item into the detail controls.
 * Control events write changes straight back onto the item, and sprite picks return through a
 * one-shot callback on GameStateGameModeEditor.returnFromSpriteEditorAction. Update runs either
 * browsing input or the shared name and description text entry, depending on editMode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using TopDownEditor;
using MonoProtoFramework.GUI;
using Steamworks;

namespace MonoProtoFramework
{
    class PickupItemEditor : EditorMode
    {
        /// <summary>
        /// List layout in pixels. Rows start at START_Y and are HEIGHT_PER_ITEM tall, and each row
        /// is placed SPACE_PER_ITEM below the last, which leaves an 8 pixel gap between rows.
        /// </summary>
        static int BUTTON_HEIGHT = 30;
        static int START_Y = 100;
        /// <summary>
        /// Static, so every instance shares it. SetupValues recomputes it from the window height: a
        /// 1080 pixel window gives (1080 - 100) / 38 = 25 rows.
        /// </summary>
        static int ITEMS_LISTED_ON_SCREEN = 15;
        static int ITEM_WIDTH = 380;
        static int START_X = 30;
        /// <summary>
        /// DrawOverlay sets this to 500 on every frame before using it.
        /// </summary>
        static int DETAILS_START_X = 400;
        static int HEIGHT_PER_ITEM = 30;
        static int SPACE_PER_ITEM = 38;
        bool showItemPickup = false;
        /// <summary>
        /// Chooses which branch of Update runs. BROWSING handles list input, and EDIT_NAME or
        /// EDIT_DESCRIPTION route keys to enterName.
        /// </summary>
        PickupItemEditor.EditMode editMode = PickupItemEditor.EditMode.BROWSING;
        /// <summary>
        /// A position in filteredList, not an item UID. RefreshFilteredList resets it to 0, so any
        /// refresh selects the first row.
        /// </summary>
        int filteredIdx = 0;
        /// <summary>
        /// Maps the selected row to an item UID, or gives -1 when the list is empty or filteredIdx
        /// is out of range. For example, with filteredList [7, 3, 12] and filteredIdx 1 it returns
        /// 3. Every handler looks the item up through this value at the moment it runs.
        /// </summary>
        int lootIdx
        {
            get
            {
                if (filteredIdx >= 0 && filteredList.Count > filteredIdx)
                {
                    return filteredList[filteredIdx];
                }
                return -1;
            }
        }
        /// <summary>
        /// Row in filteredList under the mouse, or -1 when the pointer is outside the list.
        /// MouseUpdate sets it, and DrawOverlay outlines that row.
        /// </summary>
        int mouseHoverIdx = -1;
        GUIControlButton nameeditButton = new GUIControlButton(new Rectangle(450, 150, 40, 30), "Edit", TextAlignment.MID);
        GUIControlButton descriptioneditButton = new GUIControlButton(new Rectangle(450, 200, 40, 30), "Edit", TextAlignment.MID);
        GUIControlButton spriteeditButton = new GUIControlButton(new Rectangle(450, 300, 40, 30), "Edit Sprite", TextAlignment.MID);
        GUIControlButton inGameSpriteeditButton = new GUIControlButton(new Rectangle(800, 300, 40, 30), "Edit Ingame Sprite", TextAlignment.MID);
        GUIControlButton proverbSpriteeditButton = new GUIControlButton(new Rectangle(450, 600, 40, 30), "Edit Proverb Sprite", TextAlignment.MID);
        /// <summary>
        /// SetupValues passes the item's typeOfPickup to this dropdown as an int, and
        /// PickupTypeDropdown_Changed casts the chosen int back to PickupType.
        /// </summary>
        GUIControlDropdown pickupTypeDropdown = new GUIControlDropdown(new Rectangle(800, 400, 200, 30), "Type", PickupableObject.GetTypes(), 0, BaseGame.GameWindowHeight - 500 - 20);
        GUIControlCheckbox carryCheckbox = new GUIControlCheckbox(new Rectangle(450, 400, 200, 30), "Carryable", true, false, Color.DarkGray, null);
        /// <summary>
        /// Its upper bound is reset by SetupValues for each item, because recipes use this value as
        /// an item UID rather than a preset index.
        /// </summary>
        GUIControlCounter growablePresetCounter = new GUIControlCounter(new Rectangle(450, 500, 250, 30), "Growable Preset", 0, 0, 3);
        GUIControlCounter costCounter = new GUIControlCounter(new Rectangle(850, 500, 250, 30), "Cost", 1, 1, 1000);
        /// <summary>
        /// One text entry is shared by name and description editing, and editMode decides where its
        /// result is written.
        /// </summary>
        GameStateEnterName enterName = new GameStateEnterName(null);
        /// <summary>
        /// Its text is matched as a case-insensitive substring of each display name, so an empty
        /// box matches every item. Ctrl+F starts typing into it.
        /// </summary>
        GUIControlTextBox filter = new GUIControlTextBox(new Rectangle(20, 60, 270, 30), "", true, false, true);

        /// <summary>
        /// These three buttons are kept out of controls. Update runs them before checking editMode,
        /// so they stay active while a name or description is being typed.
        /// </summary>
        GUIControlButton createnewButton = new GUIControlButton(new Rectangle(360, 20, 100, 30), "Create New", TextAlignment.MID);
        GUIControlButton copyIntoNewButton = new GUIControlButton(new Rectangle(480, 20, 100, 30), "Copy into New", TextAlignment.MID);
        GUIControlButton saveButton = new GUIControlButton(new Rectangle(600, 20, 100, 30), "Save", TextAlignment.MID);
        /// <summary>
        /// Its label shows whether the selected item is in LootManager.EAItems, and it is reset in
        /// SetupValues and after each switch.
        /// </summary>
        GUIControlButton listSwitchButton = new GUIControlButton(new Rectangle(1000, 20, 100, 30), "Put in EA", TextAlignment.MID);
        /// <summary>
        /// An item is listed if it is in EAItems and Show EA is ticked, or is not in EAItems and
        /// Show Not EA is ticked. With both unticked the list is empty.
        /// </summary>
        GUIControlCheckbox showEACheckbox = new GUIControlCheckbox(new Rectangle(1110, 20, 150, 20), "Show EA", true, false, Color.DarkGray, null);
        GUIControlCheckbox showNotEACheckbox = new GUIControlCheckbox(new Rectangle(1110, 50, 150, 20), "Show Not EA");

        /// <summary>
        /// Applied only while useItemTypeFilter is ticked. RefreshFilteredList compares the item's
        /// typeOfPickup, as an int, with this dropdown's CurrentIndex.
        /// </summary>
        GUIControlDropdown itemTypeFilter = new GUIControlDropdown(new Rectangle(410, 60, 200, 30), "Item Type", PickupableObject.GetTypes(), 0, -1);
        GUIControlCheckbox useItemTypeFilter = new GUIControlCheckbox(new Rectangle(620, 60, 150, 30), "Use itemfilter", false, false, Color.DarkGray, null);

        /// <summary>
        /// Each ticked filter box below removes items in RefreshFilteredList before the EA, name,
        /// type and old icon tests run.
        /// </summary>
        GUIControlCheckbox oldIconFilter = new GUIControlCheckbox(new Rectangle(780, 15, 150, 15), "Filter old icons");
        GUIControlCheckbox newIconFilter = new GUIControlCheckbox(new Rectangle(780, 35, 150, 15), "Filter new icons");
        GUIControlCheckbox noGameIconFilter = new GUIControlCheckbox(new Rectangle(780, 55, 150, 15), "Filter no ingame icon");

        GUIControlCheckbox nodescriptionFilter = new GUIControlCheckbox(new Rectangle(780, 75, 150, 15), "Filter no description");
        GUIControlCheckbox proverbSpriteFilter = new GUIControlCheckbox(new Rectangle(780, 95, 150, 15), "Filter proverb sprite");

        GUIControlCheckbox carryableFilter = new GUIControlCheckbox(new Rectangle(780, 95, 150, 15), "Filter carryable");
        GUIControlCheckbox notcarryableFilter = new GUIControlCheckbox(new Rectangle(780, 115, 150, 15), "Filter not carryable");

        /// <summary>
        /// Update moves filteredIdx from this bar's percentage, and SetupValues moves the bar back
        /// to match keyboard and click selection.
        /// </summary>
        GUIControlScrollBar ScrollBar = new GUIControlScrollBar(new Rectangle(410, 100, 20, 850), 600, 20);

        /// <summary>
        /// F4 toggles this, choosing between display name order and UniqueID order.
        /// </summary>
        bool sortByName = true;

        /// <summary>
        /// Controls in this list are updated only in BROWSING mode but drawn every frame, in list
        /// order.
        /// </summary>
        List<GUIControlBase> controls = new List<GUIControlBase>();
        /// <summary>
        /// Holds keys of LootManager.FullItemLookup, kept in the order chosen by sortByName.
        /// </summary>
        List<int> filteredList = new List<int>();

        /// <summary>
        /// Wires each control to its handler. Every filter control leads to RefreshFilteredList, so
        /// changing any filter sends the selection back to the first row.
        /// </summary>
        public PickupItemEditor()
		{
            carryCheckbox.EnabledChanged += new Action(this.ChangedCarryable);
            nameeditButton.Clicked += new GUIControlButton.EventHandler(this.NameeditButton_Clicked);
            descriptioneditButton.Clicked += new GUIControlButton.EventHandler(this.DescriptioneditButton_Clicked);
            spriteeditButton.Clicked += new GUIControlButton.EventHandler(this.SpriteeditButton_Clicked);
            inGameSpriteeditButton.Clicked += new GUIControlButton.EventHandler(this.InGameSpriteeditButton_Clicked);
            proverbSpriteeditButton.Clicked += new GUIControlButton.EventHandler(this.ProverbSpriteeditButton_Clicked);
            proverbSpriteeditButton.RightClicked += new Action(this.ProverbSpriteRightClick);
            inGameSpriteeditButton.RightClicked += new Action(this.InGameSpriteeditButton_RightClicked);
            pickupTypeDropdown.SortAlphabetically();
            pickupTypeDropdown.ChangedIndex += new Action<int>(this.PickupTypeDropdown_Changed);
            growablePresetCounter.ChangedIndex += new Action(this.Growable_Changed);
            costCounter.ChangedIndex += new Action(this.Cost_Changed);
            listSwitchButton.Clicked += new GUIControlButton.EventHandler(this.ListSwitch_Clicked);
            createnewButton.Clicked += new GUIControlButton.EventHandler(this.CreateNewButton_Clicked);
            copyIntoNewButton.Clicked += new GUIControlButton.EventHandler(this.CopyIntoNewButton_Clicked);
            saveButton.Clicked += new GUIControlButton.EventHandler(this.SaveButton_Clicked);
            showEACheckbox.EnabledChanged += new Action(this.RefreshFilteredList);
            showNotEACheckbox.EnabledChanged += new Action(this.RefreshFilteredList);
            filter.NameChanged += new Action<string>(this.FilterName_Changed);
            // The lambda drops the new index, because RefreshFilteredList reads
            // itemTypeFilter.CurrentIndex itself.
            itemTypeFilter.ChangedIndex += delegate (int value)
            {
                this.RefreshFilteredList();
            };
            itemTypeFilter.SortAlphabetically();
            useItemTypeFilter.EnabledChanged += new Action(this.RefreshFilteredList);
            oldIconFilter.EnabledChanged += new Action(this.RefreshFilteredList);
            newIconFilter.EnabledChanged += new Action(this.RefreshFilteredList);
            noGameIconFilter.EnabledChanged += new Action(this.RefreshFilteredList);
            nodescriptionFilter.EnabledChanged += new Action(this.RefreshFilteredList);
            proverbSpriteFilter.EnabledChanged += new Action(this.RefreshFilteredList);
            carryableFilter.EnabledChanged += new Action(this.RefreshFilteredList);
            notcarryableFilter.EnabledChanged += new Action(this.RefreshFilteredList);
            // Update and DrawOverlay walk this list in the order added here, so controls added
            // later are drawn after earlier ones.
            controls.Add(noGameIconFilter);
            controls.Add(filter);
            controls.Add(useItemTypeFilter);
            controls.Add(oldIconFilter);
            controls.Add(newIconFilter);
            controls.Add(nameeditButton);
            controls.Add(descriptioneditButton);
            controls.Add(spriteeditButton);
            controls.Add(inGameSpriteeditButton);
            controls.Add(carryCheckbox);
            controls.Add(growablePresetCounter);
            controls.Add(costCounter);
            controls.Add(pickupTypeDropdown);
            controls.Add(listSwitchButton);
            controls.Add(showEACheckbox);
            controls.Add(showNotEACheckbox);
            controls.Add(itemTypeFilter);
            controls.Add(nodescriptionFilter);
            controls.Add(carryableFilter);
            controls.Add(notcarryableFilter);
        }

        /// <summary>
        /// Sets the proverb sprite back to -1, the value the proverb filter treats as having none
        /// and the proverb edit button replaces with the icon sprite.
        /// </summary>
        void ProverbSpriteRightClick()
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            masterItemEntryFromUID.proverbSprite = -1;
        }

        /// <summary>
        /// Sets the message box source used by GameStatePlayGame, builds the list and loads the
        /// first item's values, then scans for placeholder art. RefreshFilteredList calls
        /// SetupValues itself, so values are loaded twice.
        /// </summary>
        internal void Init()
        {
            GameStatePlayGame.messageBoxSource = new UI_BoxSourceData(BaseGame.GetBackgroundTextureIndex("MessageBox_Base", true, false), 96, 64, 0);
            RefreshFilteredList();
            SetupValues();
            CheckForPlaceholder();
        }

        /// <summary>
        /// Counts EA items whose icon sprite is dead or a placeholder. The in-game sprite is
        /// checked only when the icon passes and GetInGameSprite returns a different index. Each
        /// hit is printed to the console, and one red banner reports the count.
        /// </summary>
        void CheckForPlaceholder()
        {
            int count = 0;
            foreach (PickupableObject item in TopDownEditor.LootManager.EAItems)
            {
                var sprite = BaseGame.allSprites.GetExpandedSprite(item.spriteIdx);
                if (sprite.Dead)
                {
                    ++count;
                    Command.Print("Found placeholder sprites for " + item.DisplayName);
                }
                else if (sprite.IsPlaceholder())
                {
                    ++count;
                    Command.Print("Found placeholder sprites for " + item.DisplayName);
                }
                else if (item.GetInGameSprite() != item.spriteIdx)
                {
                    sprite = BaseGame.allSprites.GetExpandedSprite(item.GetInGameSprite());
                    if (sprite.Dead)
                    {
                        ++count;
                        Command.Print("Found placeholder ingame sprites for " + item.DisplayName);
                    }
                    if (sprite.IsPlaceholder())
                    {
                        ++count;
                        Command.Print("Found placeholder ingame sprites for " + item.DisplayName);
                    }
                }
            }
            if (count > 0)
                BaseGame.AddBanner("Found placeholder sprites for " + count + " items, check console for more info", Color.Red);
        }

        /// <summary>
        /// Loads the selected item into the detail controls and sizes the scroll bar. With no
        /// selection it returns at once, leaving the bar and ITEMS_LISTED_ON_SCREEN as they were.
        /// </summary>
        public void SetupValues()
        {
            if (lootIdx == -1)
            {
                return;
            }
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                carryCheckbox.Checked = masterItemEntryFromUID.IsCarryable;
                pickupTypeDropdown.ClearFilterText();
                pickupTypeDropdown.SetCurrentOption((int)masterItemEntryFromUID.typeOfPickup);
                // For recipes the counter picks an item UID rather than a growable preset, so its
                // range tracks the item count instead of the preset count. The range is set before
                // the value, so the value is not clamped to the previous item's range.
                if (masterItemEntryFromUID.typeOfPickup == PickupType.RECIPE)
                    growablePresetCounter.SetMax(LootManager.FullItemLookup.Count);
                else
                    growablePresetCounter.SetMax(GrowablePresetManager.presets.Count - 1);
                growablePresetCounter.SetValue(masterItemEntryFromUID.GrowablePresetIdx);
                costCounter.SetValue(masterItemEntryFromUID.Cost);
                // This sets the star rating of every item shown to 1. The item files do not write
                // star ratings and every catalogue entry holds 1, so nothing that is kept changes.
                masterItemEntryFromUID.StarRating = 1;
                // The label names the action a click will take, based on the item's current EA
                // membership.
                listSwitchButton.SetName((LootManager.EAItems.Contains(masterItemEntryFromUID) ? "Take Out of EA" : "Put in EA"));
            }

            // The share of the full list height that fits on screen. With a 1080 pixel window and
            // 200 items this is (1080 - 100) / (200 * 30), about 0.163.
            ScrollBar.SetMaxScrollPerWheel((float)(BaseGame.GameWindowHeight - 100) / (filteredList.Count * HEIGHT_PER_ITEM));
            // Puts the bar at the selected row's share of the list. Row 50 of 201 gives 50 / 200 =
            // 0.25.
            ScrollBar.SetPercentScrolled((float)filteredIdx / (filteredList.Count - 1));

            ITEMS_LISTED_ON_SCREEN = (BaseGame.GameWindowHeight - 100) / SPACE_PER_ITEM;
        }

        /// <summary>
        /// RefreshFilteredList rebuilds the list and calls SetupValues, and then SetupValues runs
        /// once more here.
        /// </summary>
        private void FilterName_Changed(string newFilter)
        {
            this.RefreshFilteredList();
            this.SetupValues();
        }

        /// <summary>
        /// Moves the selected item between the EA set and the other set. The list is not refreshed,
        /// so the item keeps its row even if its new group is hidden.
        /// </summary>
        private void ListSwitch_Clicked(object sender)
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                LootManager.SwitchLoottable(masterItemEntryFromUID);
                listSwitchButton.SetName((LootManager.EAItems.Contains(masterItemEntryFromUID) ? "Take Out of EA" : "Put in EA"));
            }
        }

        /// <summary>
        /// Stores the counter value unchanged. For recipes DrawOverlay reads it as a UID in
        /// FullItemLookup, and for other types as an index into GrowablePresetManager.presets.
        /// </summary>
        void Growable_Changed()
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                masterItemEntryFromUID.GrowablePresetIdx = growablePresetCounter.CounterValue;
            }
        }

        void Cost_Changed()
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                masterItemEntryFromUID.Cost = costCounter.CounterValue;
            }
        }

        /// <summary>
        /// Writes instancePickupType, while SetupValues, the type filter and DrawOverlay read
        /// typeOfPickup.
        /// </summary>
        void PickupTypeDropdown_Changed(int newvalue)
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                masterItemEntryFromUID.instancePickupType = (PickupType)newvalue;
            }
        }


        /// <summary>
        /// Also run by Ctrl+S while browsing. Names and descriptions live in TextManager, so both
        /// English pickup text tables are saved with the item files.
        /// </summary>
        private void SaveButton_Clicked(object sender)
        {
            LootManager.SaveItemFiles();
            TopDownEditor.TextManager.SaveText("Text_EN_Pickups");
            TopDownEditor.TextManager.SaveText("Text_EN_HiddenPickups");
        }

        /// <summary>
        /// Copies the selected item into a new entry, passing whether Show EA is ticked. It clears
        /// the text filter and shows both EA groups so the copy can appear, selects its row, and
        /// opens name editing on it.
        /// </summary>
        private void CopyIntoNewButton_Clicked(object sender)
        {
            int newItemIdx = LootManager.CopyToNewItem(lootIdx, showEACheckbox.Checked);
            this.filter.SetName("");
            this.ResetFilteredList();
            // UIDs are dictionary keys, so at most one row matches. With no match filteredIdx
            // stays 0, the value set by the refresh.
            for (int i = 0; i < this.filteredList.Count; i++)
            {
                if (this.filteredList[i] == newItemIdx)
                {
                    this.filteredIdx = i;
                }
            }
            this.SetupValues();
            this.NameeditButton_Clicked(null);
        }

        /// <summary>
        /// Adds a blank item, passing whether Show EA is ticked, then selects its row and opens
        /// name editing. The name text filter is left unchanged here.
        /// </summary>
        private void CreateNewButton_Clicked(object sender)
        {
            int newItemIdx = LootManager.AddNewItem(showEACheckbox.Checked);
            this.ResetFilteredList();
            for (int i = 0; i < this.filteredList.Count; i++)
            {
                if (this.filteredList[i] == newItemIdx)
                {
                    this.filteredIdx = i;
                }
            }
            this.SetupValues();
            this.NameeditButton_Clicked(null);
        }

        /// <summary>
        /// Ticks both EA boxes so that items in either group pass the EA test, then rebuilds.
        /// </summary>
        private void ResetFilteredList()
        {
            showEACheckbox.Checked = true;
            showNotEACheckbox.Checked = true;
            RefreshFilteredList();
        }

        /// <summary>
        /// Rebuilds filteredList from every entry in FullItemLookup, resets the selection to row 0,
        /// sorts, and reloads the detail controls.
        /// </summary>
        private void RefreshFilteredList()
        {
            filteredList.Clear();
            filteredIdx = 0;
            foreach (var item in LootManager.FullItemLookup)
            {
                // Each ticked box keeps only one kind of item. No ingame icon keeps
                // inGameSpriteIdx -1, new icons keeps icons on the named sheet, no description
                // keeps empty descriptions, proverb keeps items with a proverb sprite, and the two
                // carry boxes keep carryable or non-carryable items.
                if (noGameIconFilter.Checked && item.Value.inGameSpriteIdx != -1)
                    continue;
                if (newIconFilter.Checked && BaseGame.allSprites.GetExpandedSprite(item.Value.spriteIdx).OverallImageIndex != BaseGame.GetBackgroundTextureIndex("kynseed-icons", true, false))
                    continue;
                if (nodescriptionFilter.Checked && !String.IsNullOrEmpty(item.Value.DisplayDescription))
                    continue;
                if (proverbSpriteFilter.Checked && item.Value.proverbSprite == -1)
                    continue;
                if (carryableFilter.Checked && item.Value.IsCarryable == false)
                    continue;
                if (notcarryableFilter.Checked && item.Value.IsCarryable == true)
                    continue;
                // Creates the missing display name text in the pickups table for EA items, or in
                // the hidden table for others. This runs before the name match reads DisplayName,
                // and only for items that got past the boxes above.
                if (!TopDownEditor.TextManager.DoesTextExist(item.Value.DisplayNameKey()))
                {
                    LootManager.AddTextForPickup(item.Value, LootManager.EAItems.Contains(item.Value) ? "Text_EN_Pickups" : "Text_EN_HiddenPickups");
                }
                // All four tests must hold: an EA group match, a filter text match, the item type
                // when that filter is on, and, when old icons is ticked, an icon that is not on
                // the named sheet.
                if (((showEACheckbox.Checked && LootManager.EAItems.Contains(item.Value)) || (showNotEACheckbox.Checked && !LootManager.EAItems.Contains(item.Value)))
                    && item.Value.DisplayName.ToLowerInvariant().Contains(this.filter.Name.ToLowerInvariant()) &&
                    (useItemTypeFilter.Checked ? ((int)item.Value.typeOfPickup == this.itemTypeFilter.CurrentIndex) : true) &&
                    (oldIconFilter.Checked ? BaseGame.allSprites.GetExpandedSprite(item.Value.spriteIdx).OverallImageIndex != BaseGame.GetBackgroundTextureIndex("kynseed-icons", true, false) : true))
                {
                    filteredList.Add(item.Key);
                }
            }
            // Name order uses string.CompareTo, which compares by culture, while the other order
            // compares UniqueID.
            if (sortByName)
            {
                filteredList.Sort((int setA, int setB) => LootManager.FullItemLookup[setA].DisplayName.CompareTo(LootManager.FullItemLookup[setB].DisplayName));
            }
            else
            {
                filteredList.Sort((int setA, int setB) => LootManager.FullItemLookup[setA].UniqueID.CompareTo(LootManager.FullItemLookup[setB].UniqueID));
            }
            SetupValues();
        }

        /// <summary>
        /// Selects the row holding the given UID. If the item is filtered out nothing changes.
        /// </summary>
        internal void SelectItem(int itemID)
        {
            for (int i = 0; i < filteredList.Count; i++)
            {
                if (filteredList[i] == itemID)
                {
                    filteredIdx = i;
                    ScrollBar.SetPercentScrolled((float)filteredList.Count / i);
                    SetupValues();
                    return;
                }
            }
        }

        private void ReturnToEditorButton_Clicked(object sender)
        {
            Finished = true;
        }

        /// <summary>
        /// Opens the sprite list editor at the item's current icon. ChosenSprite is then added to
        /// the return action and applies the pick to whichever item is selected when the editor
        /// returns.
        /// </summary>
        private void SpriteeditButton_Clicked(object sender)
        {
            BaseGame.ToggleSpriteListEditorMode();
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED, true);
                BaseGame.spriteListEditor.SetSelectedSpriteIndex(masterItemEntryFromUID.spriteIdx);
                BaseGame.spriteListEditor.SetPurpose("Set sprite for " + masterItemEntryFromUID.DisplayName);
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction += new Action<int>(ChosenSprite);
        }


        private void InGameSpriteeditButton_Clicked(object sender)
        {
            BaseGame.ToggleSpriteListEditorMode();
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED, true);
                // With no in-game sprite set, it preselects the icon index minus a fixed offset,
                // clamped so it never goes below 0.
                BaseGame.spriteListEditor.SetSelectedSpriteIndex((masterItemEntryFromUID.inGameSpriteIdx != -1 ? masterItemEntryFromUID.inGameSpriteIdx : MathHelper.Clamp(masterItemEntryFromUID.spriteIdx - 42680, 0, int.MaxValue)));
                BaseGame.spriteListEditor.SetPurpose("Set ingame sprite for " + masterItemEntryFromUID.DisplayName);
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction += new Action<int>(ChosenInGameSprite);
        }

        private void ProverbSpriteeditButton_Clicked(object sender)
        {
            BaseGame.ToggleSpriteListEditorMode();
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED, true);
                // Falls back to the icon sprite when no proverb sprite is set.
                BaseGame.spriteListEditor.SetSelectedSpriteIndex((masterItemEntryFromUID.ProverbSprite != -1 ? masterItemEntryFromUID.ProverbSprite : masterItemEntryFromUID.spriteIdx));
                BaseGame.spriteListEditor.SetPurpose("Set proverb sprite for " + masterItemEntryFromUID.DisplayName);
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction += new Action<int>(ChosenProverbSprite);
        }
        /// <summary>
        /// Setting -1 marks the in-game sprite as unset, so DrawOverlay stops drawing it and the
        /// filters treat the item as having none.
        /// </summary>
        private void InGameSpriteeditButton_RightClicked()
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            // Does nothing when no item is selected.
            if (masterItemEntryFromUID != null)
                masterItemEntryFromUID.inGameSpriteIdx = -1;
        }

        /// <summary>
        /// Sets the return action to null rather than removing only this handler. Any handler added
        /// with it is dropped too, so one return applies at most the picks registered for it.
        /// </summary>
        private void ChosenSprite(int newIdx)
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                masterItemEntryFromUID.spriteIdx = newIdx;
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction = null;
        }

        private void ChosenInGameSprite(int newIdx)
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                masterItemEntryFromUID.inGameSpriteIdx = newIdx;
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction = null;
        }

        private void ChosenProverbSprite(int newIdx)
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                masterItemEntryFromUID.proverbSprite = newIdx;
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction = null;
        }

        private void DescriptioneditButton_Clicked(object sender)
        {
            // Does nothing when no item is selected.
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID == null)
                return;
            // From here Update routes input to enterName, and the result is written only once
            // ReadyToGo is set.
            editMode = PickupItemEditor.EditMode.EDIT_DESCRIPTION;
            enterName.EnterMode(masterItemEntryFromUID.DisplayDescription);
        }

        /// <summary>
        /// Also run by F2 and right after an item is created or copied. It does nothing when no
        /// item is selected.
        /// </summary>
        private void NameeditButton_Clicked(object sender)
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID == null)
                return;
            editMode = PickupItemEditor.EditMode.EDIT_NAME;
            enterName.EnterMode(masterItemEntryFromUID.DisplayName);
        }

        private void ChangedCarryable()
        {
            PickupableObject masterItemEntryFromUID = LootManager.GetMasterItemEntryFromUID(lootIdx);
            if (masterItemEntryFromUID != null)
            {
                masterItemEntryFromUID.IsCarryable = carryCheckbox.Checked;
            }
        }

        /// <summary>
        /// While the filter box is taking text, only that box updates. Otherwise the top buttons
        /// update in every mode, and the rest depends on editMode.
        /// </summary>
        public override void Update()
        {
            if (filter.EnterNameMode)
			{
                filter.Update();
                return;
			}

            createnewButton.Update();
            copyIntoNewButton.Update();
            saveButton.Update();

            if (editMode == PickupItemEditor.EditMode.BROWSING)
            {
                // The scroll bar is read only when the pointer is over the list band and the list
                // is longer than the rows shown.
                if (IsMouseInListScrollArea() && filteredList.Count > ITEMS_LISTED_ON_SCREEN)
                {
                    ScrollBar.Update(filteredList.Count * HEIGHT_PER_ITEM, ITEMS_LISTED_ON_SCREEN * SPACE_PER_ITEM);
                    int oldIdx = filteredIdx;
                    // Turns the bar's share into a row. With 200 items, 0.5 gives row 100, and 1.0
                    // would give 200, which is clamped to 199.
                    filteredIdx = Math.Min(filteredList.Count - 1, (int)(ScrollBar.PercentScrolled * filteredList.Count));
                    if (oldIdx != filteredIdx)
                        SetupValues();
                }

                if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
                {
                    SaveButton_Clicked(null);
                }

                if (BaseGame.WasKeyPressed_Old(Keys.F) && BaseGame.IsCtrlDown())
                {
                    filter.EnterTextEditMode();
                }

                // Down wraps from the last row to the first, and Up wraps from the first to the
                // last. On an empty list Up gives -1, so lootIdx is -1 and SetupValues returns at
                // once.
                if (BaseGame.WasKeyPressed_Old(Keys.Down))
                {
                    filteredIdx++;
                    if (filteredIdx > (filteredList.Count - 1))
                    {
                        filteredIdx = 0;
                    }
                    SetupValues();
                }
                if (BaseGame.WasKeyPressed_Old(Keys.Up))
                {
                    filteredIdx--;
                    if (filteredIdx < 0)
                    {
                        filteredIdx = filteredList.Count - 1;
                    }
                    SetupValues();
                }
                if (BaseGame.WasKeyPressed_Old(Keys.Home))
                {
                    filteredIdx = 0;
                    SetupValues();
                }
                if (BaseGame.WasKeyPressed_Old(Keys.End))
                {
                    filteredIdx = filteredList.Count - 1;
                    SetupValues();
                }
                // Sets the Finished flag of EditorMode. Escape or gamepad Back leaves this editor
                // only while browsing.
                if (BaseGame.WasKeyPressed_Old(Keys.Escape) || BaseGame.WasButtonPressed_Old(Buttons.Back))
                {
                    Finished = true;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.F2))
                {
                    NameeditButton_Clicked(null);
                }
                if (BaseGame.WasKeyPressed_Old(Keys.F3))
                {
                    showItemPickup = !showItemPickup;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.F4))
                {
                    sortByName = !sortByName;
                    RefreshFilteredList();
                }
                // Deletes the selected item only while a debugger is attached. The return skips
                // the controls and mouse handling for this frame.
                if (BaseGame.WasKeyPressed_Old(Keys.Delete) && Debugger.IsAttached)
                {
                    LootManager.RemoveItem(lootIdx);
                    RefreshFilteredList();
                    return;
                }
                for (int i = 0; i < controls.Count; i++)
                {
                    controls[i].Update();
                }
                MouseUpdate();
            }
            else if (editMode == PickupItemEditor.EditMode.EDIT_NAME || editMode == PickupItemEditor.EditMode.EDIT_DESCRIPTION)
            {
                // Descriptions may be up to 500 characters and names up to 50.
                enterName.MaxLength = ((editMode == PickupItemEditor.EditMode.EDIT_DESCRIPTION) ? 500 : 50);
                enterName.Update();
                if (enterName.ReadyToGo)
                {
                    if (editMode == PickupItemEditor.EditMode.EDIT_NAME)
                    {
                        // The new name goes both to the first English string under the item's name
                        // key and to the item's Name field. Descriptions go only to the text
                        // table.
                        string newName = enterName.SanitisedResult;
                        PickupableObject entry = LootManager.GetMasterItemEntryFromUID(lootIdx);
                        TopDownEditor.TextManager.AllText[entry.DisplayNameKey()][0].String = newName;
                        LootManager.GetMasterItemEntryFromUID(lootIdx).Name = enterName.SanitisedResult;
                    }
                    else if (editMode == PickupItemEditor.EditMode.EDIT_DESCRIPTION)
                    {
                        string newDescription = enterName.SanitisedResult;
                        PickupableObject entry = LootManager.GetMasterItemEntryFromUID(lootIdx);
                        TopDownEditor.TextManager.AllText[entry.DisplayDescriptionKey()][0].String = newDescription;
                    }
                    // The list is not rebuilt, so a renamed item keeps its old row until the next
                    // refresh.
                    this.editMode = PickupItemEditor.EditMode.BROWSING;
                    return;
                }
            }
        }

        /// <summary>
        /// Turns the pointer's Y position into a row of filteredList, then selects that row on a
        /// left click or gamepad A.
        /// </summary>
        void MouseUpdate()
        {
            if (IsMouseInListArea())
            {
                // Uses the same first row as DrawOverlay. With 100 items, 25 rows shown and
                // filteredIdx 90, the first row is 75.
                int startFilterStart = Microsoft.Xna.Framework.MathHelper.Clamp(filteredIdx, 0, filteredList.Count - ITEMS_LISTED_ON_SCREEN);
                // Rows are 38 pixels apart from START_Y, shifted by 10. A pointer at Y 180 gives
                // (180 - 100 + 10) / 38 = 2 rows below the first.
                mouseHoverIdx = startFilterStart + (BaseGame.mouseInput.MousePosition.Y - START_Y + 10) / SPACE_PER_ITEM;
            } 
            else
            {
                mouseHoverIdx = -1;
            }

            if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.A))
            {
                // Hover rows past the end of a short list are ignored.
                if (mouseHoverIdx != -1 && mouseHoverIdx < filteredList.Count)
                {
                    filteredIdx = mouseHoverIdx;
                    SetupValues();
                }
            }

        }

        /// <summary>
        /// The vertical band covers the visible rows, from START_Y to START_Y + rows * 38. It spans
        /// everything left of x 410, the right edge of the drawn rows.
        /// </summary>
        bool IsMouseInListArea()
        {
            return (BaseGame.mouseInput.MousePosition.Y > START_Y &&
                BaseGame.mouseInput.MousePosition.Y < START_Y + ITEMS_LISTED_ON_SCREEN * SPACE_PER_ITEM &&
                BaseGame.mouseInput.MousePosition.X < START_X + ITEM_WIDTH);
        }

        /// <summary>
        /// The same band, reaching right to the scroll bar's right edge so that wheel scrolling
        /// also works over the bar.
        /// </summary>
        bool IsMouseInListScrollArea()
        {
            return (BaseGame.mouseInput.MousePosition.Y > START_Y &&
                BaseGame.mouseInput.MousePosition.Y < START_Y + ITEMS_LISTED_ON_SCREEN * SPACE_PER_ITEM &&
                BaseGame.mouseInput.MousePosition.X < ScrollBar.Right);
        }

        /// <summary>
        /// Draws a white background, the list window, the selected item's details, the buttons and
        /// controls, and the text entry last so it sits over everything.
        /// </summary>
        internal override void DrawOverlay(BaseGame game)
        {
            DETAILS_START_X = 500;

            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);

            if (filteredList.Count > 0)
            {
                // Keeps the selection on screen and stops scrolling once the last row shows. With
                // 100 items and 25 rows, filteredIdx 90 starts at row 75, and the selection is
                // drawn in slot 15.
                int startFilterStart = Math.Max(0, Math.Min(filteredIdx, filteredList.Count - ITEMS_LISTED_ON_SCREEN));

                for (int i = 0; i < ITEMS_LISTED_ON_SCREEN; i++)
                {
                    int listIdx = startFilterStart + i;

                    if (listIdx >= filteredList.Count)
                        break;

                    int idx = filteredList[listIdx];

                    // The selected row is gold, EA items are yellow-green, and all others are
                    // black.
                    game.DrawColoredRectangle(new Microsoft.Xna.Framework.Rectangle(START_X - 20, START_Y + i * SPACE_PER_ITEM, ITEM_WIDTH, HEIGHT_PER_ITEM), (((idx == lootIdx)) ? (Color.Gold) : ((LootManager.EAItems.Contains(LootManager.FullItemLookup[idx])) ? (Color.YellowGreen) : (Color.Black))));
                    if (mouseHoverIdx == listIdx)
                    {
                        game.DrawRectOutline(Color.Gold, new Microsoft.Xna.Framework.Rectangle(START_X - 20, START_Y + i * SPACE_PER_ITEM, ITEM_WIDTH, HEIGHT_PER_ITEM), 3f);
                    }
                    game.DrawString(LootManager.FullItemLookup[idx].DisplayName, new Microsoft.Xna.Framework.Vector2(START_X + 60, START_Y + 4 + i * SPACE_PER_ITEM), Color.White, GlobalFonts.CleanPixelFont);

                    PickupableObject pickupableObject = LootManager.FullItemLookup[idx];
                    if (pickupableObject != null)
                    {
                        // A thick red outline marks items whose icon is not on any of the four
                        // listed icon sheets.
                        if (BaseGame.allSprites.GetExpandedSprite(pickupableObject.spriteIdx).OverallImageIndex != BaseGame.GetBackgroundTextureIndex("kynseed-icons", true, false) &&
                            BaseGame.allSprites.GetExpandedSprite(pickupableObject.spriteIdx).OverallImageIndex != BaseGame.GetBackgroundTextureIndex("extra01-icons", true, false) &&
                            BaseGame.allSprites.GetExpandedSprite(pickupableObject.spriteIdx).OverallImageIndex != BaseGame.GetBackgroundTextureIndex("fairweather_icons", true, false) &&
                            BaseGame.allSprites.GetExpandedSprite(pickupableObject.spriteIdx).OverallImageIndex != BaseGame.GetBackgroundTextureIndex("rooster_seeds", true, false))
                            game.DrawRectOutline(Color.Red, new Microsoft.Xna.Framework.Rectangle(START_X - 20, START_Y + i * SPACE_PER_ITEM, ITEM_WIDTH, HEIGHT_PER_ITEM), 5f);
                        // The icon is drawn at START_X, and the in-game sprite, when set, 36
                        // pixels to its right.
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, pickupableObject.spriteIdx, new Microsoft.Xna.Framework.Point(START_X, START_Y + i * SPACE_PER_ITEM + SPACE_PER_ITEM / 2));
                        if (pickupableObject.inGameSpriteIdx != -1)
                            UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, pickupableObject.inGameSpriteIdx, new Microsoft.Xna.Framework.Point(START_X + 36, START_Y + i * SPACE_PER_ITEM + SPACE_PER_ITEM / 2));
                    }
                }

                // Shows the selected item's name with its UniqueID in brackets, and below it the
                // description wrapped at 500 pixels.
                if (lootIdx >= 0)
                {
                    game.DrawString(LootManager.GetMasterItemEntryFromUID(lootIdx).DisplayName + string.Format(" [{0}]", LootManager.GetMasterItemEntryFromUID(lootIdx).UniqueID), new Microsoft.Xna.Framework.Vector2(DETAILS_START_X, nameeditButton.Location.Y + 5), Color.Black, GlobalFonts.CleanPixelFont);
                    game.DrawStyledString(LootManager.GetMasterItemEntryFromUID(lootIdx).DisplayDescription, new Microsoft.Xna.Framework.Vector2(DETAILS_START_X, 205), TextStyleEnum.BODYSTANDARD, TextAlignment.LEFT_BASELINE, null, 500, 1f);
                }

                game.DrawString(filteredList.Count + " items", new Vector2(20f, BaseGame.GameWindowHeight - 20), Color.Black);
            }
            if (lootIdx != -1)
            {
                TopDownEditor.PickupableObject selectedItem = LootManager.GetMasterItemEntryFromUID(lootIdx);
                if (selectedItem != null)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(selectedItem.spriteIdx), new Microsoft.Xna.Framework.Rectangle(DETAILS_START_X, spriteeditButton.Location.Y - 10, 64, 64), Color.White);
                    if (selectedItem.inGameSpriteIdx != -1)
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(selectedItem.inGameSpriteIdx), new Microsoft.Xna.Framework.Rectangle(600, inGameSpriteeditButton.Location.Y - 10, 64, 64), Color.White);
                    // For non-recipes the result is the preset's result name. For recipes
                    // GrowablePresetIdx is read as an item UID and that item's name is shown.
                    if (selectedItem.typeOfPickup != PickupType.RECIPE)
                        game.DrawStyledString("Result " + GrowablePresetManager.presets[selectedItem.GrowablePresetIdx].ResultName, new Vector2(DETAILS_START_X, growablePresetCounter.Location.Bottom + 10), TextStyleEnum.BODYSMALL, TextAlignment.LEFT_BASELINE, null, 0, 1f);
                    else
                        game.DrawStyledString("Result " + LootManager.FullItemLookup[selectedItem.GrowablePresetIdx].DisplayName, new Vector2(DETAILS_START_X, growablePresetCounter.Location.Bottom + 10), TextStyleEnum.BODYSMALL, TextAlignment.LEFT_BASELINE, null, 0, 1f);
                }
            }
            createnewButton.Draw(game, TextStyleEnum.BODYSTANDARD, null);
            copyIntoNewButton.Draw(game, TextStyleEnum.BODYSTANDARD, null);
            saveButton.Draw(game, TextStyleEnum.BODYSTANDARD, null);

            ScrollBar.Draw(game);

            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Draw(game, TextStyleEnum.BODYSTANDARD, null);
            }
            if (editMode == PickupItemEditor.EditMode.EDIT_NAME || editMode == PickupItemEditor.EditMode.EDIT_DESCRIPTION)
            {
                enterName.Draw(game);
            }
        }

        /// <summary>
        /// Update and DrawOverlay branch on BROWSING versus EDIT_NAME or EDIT_DESCRIPTION.
        /// </summary>
        private enum EditMode
        {
            BROWSING,
            EDIT_NAME,
            EDIT_DESCRIPTION,
            EDIT_SPRITE
        }


    }
}
