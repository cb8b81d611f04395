/*
 * Provides a gathering-orders screen where the player picks a family member from the side tabs, a
 * destination, two tool slots and a meal, then starts a timed gather that is stored in the save
 * data. Update watches the side tabs' current key and reloads the chosen sim through SetSim, which
 * calls SetGatheringLive to either restore a running gather from save data or reset the screen to
 * an empty order. While no gather exists, Update re-checks the order on each pass and writes the
 * first unmet requirement into the label under the begin button. The destination popup and the
 * restore path both go through SetLocation, which also refreshes that location's experience bar
 * and maximum star rating for the current sim. StartGather saves the new order and then reuses
 * SetGatheringLive to switch into the read-only live view.
 */
namespace TopDownEditor.NewUI.Screens
{
    using MonoProtoFramework;
    using MonoProtoFramework.NewUI;
    using System.Runtime.CompilerServices;
    using TopDownEditor.Combat;
    using TopDownEditor.NewUI.Inventory;
    using TopDownEditor.NewUI.Screens.Ledger;

    /// <summary>
    /// Fills its parent's full rectangle, split into a left and a right diary page, and keeps the
    /// selected sim, the chosen destination and the widgets it updates later.
    /// </summary>
    internal class FamilyOrders_Gathering : UIElementBase
    {
        /// <summary>
        /// One removal list is handed to all three ItemBoxes in the constructor, so the tool slots
        /// and the meal slot share it.
        /// </summary>
        private InventoryTempRemovalList removalList;
        /// <summary>
        /// Chosen civilised or fae region; the popup buttons set it and clear combatLocation, and
        /// begin is only enabled while this or combatLocation has a value.
        /// </summary>
        private RegionRep? location;
        /// <summary>
        /// Chosen combat dungeon; the popup sets it with a null region, and it switches Update's
        /// requirement from a tool to a weapon.
        /// </summary>
        private CombatDungeonType? combatLocation;
        private UIButton destinationButton;
        private UILabel destinationLabel;
        private Bar experienceBar;
        /// <summary>
        /// progressLive and progressBegin fill the same rectangle of the progress panel; Update
        /// shows one or the other depending on whether the sim has a saved gather.
        /// </summary>
        private UIElementBase progressLive;
        private UIElementBase progressBegin;
        private Bar progressBar;
        private NPCStats npcStats;
        /// <summary>
        /// Panel key of the side tab last loaded by SetSim; Update compares it with the tab
        /// control's current key to detect a change of sim.
        /// </summary>
        private string selectedSim;
        /// <summary>
        /// Sim looked up for the selected tab; its UniqueID keys the gather lookup in the save
        /// data.
        /// </summary>
        private ScriptSimBase Sim;
        private ItemBox equip1;
        private ItemBox equip2;
        private ItemBox meal;
        private TabbedPanels sideTabs;
        private UIButton begin;
        private UILabel beginError;

        /// <summary>
        /// Includes DEEPSTONE and PINEHAVEN, which SelectLocation leaves out of the chooser;
        /// LocationName(GatherLocation) still maps both to names.
        /// </summary>
        private static readonly RegionRep[] CivilisedLocations = new[]
        { RegionRep.VALE, RegionRep.MELLOWFIELDS, RegionRep.SUMMERDOWN, RegionRep.WOEMARSH, RegionRep.DEEPSTONE, RegionRep.PINEHAVEN };

        /// <summary>
        /// BRIAR is listed but SelectLocation skips it; the other three are gated by lens items in
        /// the player's inventory.
        /// </summary>
        private static readonly RegionRep[] FaeLocations = new[]
        { RegionRep.TIRNANOG, RegionRep.EVERGREEN, RegionRep.BRIAR, RegionRep.VOIDE };

        /// <summary>
        /// Offered only to adult sims in the destination popup.
        /// </summary>
        private static readonly CombatDungeonType[] CombatLocations = {
            CombatDungeonType.Simplewood,
            CombatDungeonType.Midwood,
            CombatDungeonType.Toughwood
        };

        /// <summary>
        /// Shows the sim's current rating for the selected location, set in SetLocation.
        /// </summary>
        private RatingStars maxStars;

        /// <summary>
        /// The side tab control is kept so Update can follow its current panel key; the screen
        /// itself takes the parent's full size.
        /// </summary>
        public FamilyOrders_Gathering(UIElementBase parent, TabbedPanels sideTabs) : base(parent, new Microsoft.Xna.Framework.Rectangle(0, 0, parent.Offset.Width, parent.Offset.Height))
        {
            this.sideTabs = sideTabs;

            // Each diary page takes half the width; the second is aligned top right so together
            // they cover the whole screen.
            UINineSlice background1 = new UINineSlice(this, UINineSlice.Types.DiaryLeft, new Microsoft.Xna.Framework.Rectangle(0, 0, this.Offset.Width / 2, this.Offset.Height), UINineSliceBase.Modes.Default, true, ScrollBar.Styles.Inventory);
            UIElementBase background2 = new UINineSlice(this, UINineSlice.Types.DiaryRight, new Microsoft.Xna.Framework.Rectangle(0, 0, this.Offset.Width / 2, this.Offset.Height), UINineSliceBase.Modes.Default, true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Top_Right);

            // Destination panel, inset 7 px from the page edge and 150 px tall, stacking title,
            // select button, chosen-name label, experience bar and star rating at fixed y offsets.
            UINineSlice destinationBg = new UINineSlice(this, UINineSlice.Types.Paper_DiaryFlip, new Microsoft.Xna.Framework.Rectangle(7, 8, background1.Offset.Width - 7, 150), UINineSliceBase.Modes.Default, true, ScrollBar.Styles.Inventory);
            new UILabel(destinationBg, TextManager.Get("UI_FamilyLedger_Destination"), new Microsoft.Xna.Framework.Point(0, 8), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, true, null, true).Align(UIElementBase.Aligns.Top_HorizontalCenter);
            (this.destinationButton = new UIButton(destinationBg, 0, 24, 160, TextManager.Get("UI_FamilyLedger_SelectDestination"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press, false, UIFeature_Pressable.ActiveModes.Mouse_LeftButton_Normal, null).Align(UIElementBase.Aligns.Top_HorizontalCenter) as UIButton).Activated += this.SelectLocation;
            // Shares its spot with the select button above, which opens SelectLocation;
            // SetGatheringLive and Update swap their visibility so only this label shows while a
            // gather runs.
            this.destinationLabel = new UILabel(destinationBg, "", new Microsoft.Xna.Framework.Point(0, 32), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, false, null, true).Align(UIElementBase.Aligns.Top_HorizontalCenter) as UILabel;
            new UILabel(destinationBg, TextManager.Get("UI_FamilyLedger_LocationExperience"), new Microsoft.Xna.Framework.Point(0, 66), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, false, null, true).Align(UIElementBase.Aligns.Top_HorizontalCenter);
            // The maximum of 100 is only a starting value; SetLocation overwrites the current and
            // maximum amounts per location.
            this.experienceBar = new Bar(destinationBg, new Microsoft.Xna.Framework.Point(0, 82), Bar.Color.Blue, 100f, 168, Bar.Background.Standard).Align(UIElementBase.Aligns.Top_HorizontalCenter) as Bar;
            new UILabel(destinationBg, TextManager.Get("UI_FamilyLedger_MaximumQuality"), new Microsoft.Xna.Framework.Point(0, 100), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, false, null, true).Align(UIElementBase.Aligns.Top_HorizontalCenter);
            this.maxStars = new RatingStars(destinationBg, new Microsoft.Xna.Framework.Point(0, 116), false, RatingStars.Layouts.Straight).Align(UIElementBase.Aligns.Top_HorizontalCenter) as RatingStars;

            // Loadout strip anchored bottom left with an 8 px upward offset, holding the three
            // item boxes.
            UIElementBase equipmentBg = new ThreeSlice(this, "UI/FamilyOrders", "loadout", new Microsoft.Xna.Framework.Point(7, -8), background1.Offset.Width - 7).Align(UIElementBase.Aligns.Bottom_Left);
            new UILabel(equipmentBg, TextManager.Get("UI_FamilyLedger_LoadOut"), new Microsoft.Xna.Framework.Point(0, 8), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.boxTitle, true, null, true).Align(UIElementBase.Aligns.Top_HorizontalCenter);

            // Mirrors the destination panel on the right page; the negative x keeps the same 7 px
            // inset under Top_Right alignment.
            UIElementBase characterBg = new UINineSlice(this, UINineSlice.Types.Paper_Diary, new Microsoft.Xna.Framework.Rectangle(-7, 8, background1.Offset.Width - 7, 150), UINineSliceBase.Modes.Default, true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Top_Right);
            new UILabel(characterBg, TextManager.Get("UI_Character_Stats"), new Microsoft.Xna.Framework.Point(0, 8), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, true, null, true).Align(UIElementBase.Aligns.Top_HorizontalCenter);
            // The stats view spans the panel width less 16 px on each side.
            this.npcStats = new NPCStats(characterBg, 16, 32, characterBg.Offset.Width - 32, 18);

            // Progress panel at the bottom right, 132 px tall.
            UIElementBase gatherBg = new UINineSlice(this, UINineSlice.Types.Paper_Diary, new Microsoft.Xna.Framework.Rectangle(-7, -8, background1.Offset.Width - 7, 132), UINineSliceBase.Modes.Default, true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Bottom_Right);
            this.progressBegin = new UIEmpty(gatherBg, new Microsoft.Xna.Framework.Rectangle(0, 0, gatherBg.Offset.Width, gatherBg.Offset.Height));
            this.progressLive = new UIEmpty(gatherBg, new Microsoft.Xna.Framework.Rectangle(0, 0, gatherBg.Offset.Width, gatherBg.Offset.Height));
            // Added to the panel itself rather than to either state container, so the title stays
            // visible in both states.
            new UILabel(gatherBg, TextManager.Get("UI_FamilyLedger_Progress"), new Microsoft.Xna.Framework.Point(0, 8), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, true, null, true).Align(UIElementBase.Aligns.Top_HorizontalCenter);
            new UILabel(this.progressLive, TextManager.Get("UI_FamilyLedger_Duration"), new Microsoft.Xna.Framework.Point(0, 50), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, false, null, true).Align(UIElementBase.Aligns.Top_HorizontalCenter);
            // Filled from the saved gather's current and total duration in SetGatheringLive.
            this.progressBar = new Bar(this.progressLive, new Microsoft.Xna.Framework.Point(0, 8), Bar.Color.Blue, 100f, 160, Bar.Background.Standard).Align(UIElementBase.Aligns.Center) as Bar;

            this.removalList = new InventoryTempRemovalList();

            // Both tool boxes accept gather tools and, through AddAllowMultipleFilter, jars; they
            // sit at x -53 and -5 from the strip centre, with the meal box at 74.
            this.equip1 = new ItemBox(equipmentBg, new Microsoft.Xna.Framework.Point(-53, 4), FilterForItems.GATHER_TOOL_NEWUI, this.removalList, UIInventory.Configurations.GenericSelection, "Combat/UI/Loadout", "itembox_ward", "Combat_LoadoutSelect", UIItemPreviewPanel.GenericModes.Combat, TextManager.Get("UI_FamilyLedger_Item")).Align(UIElementBase.Aligns.Center) as ItemBox;
            this.equip1.AddAllowMultipleFilter(FilterForItems.JARS);
            this.equip2 = new ItemBox(equipmentBg, new Microsoft.Xna.Framework.Point(-5, 4), FilterForItems.GATHER_TOOL_NEWUI, this.removalList, UIInventory.Configurations.GenericSelection, "Combat/UI/Loadout", "itembox_ward", "Combat_LoadoutSelect", UIItemPreviewPanel.GenericModes.Combat, TextManager.Get("UI_FamilyLedger_Item")).Align(UIElementBase.Aligns.Center) as ItemBox;
            this.equip2.AddAllowMultipleFilter(FilterForItems.JARS);
            this.meal = new ItemBox(equipmentBg, new Microsoft.Xna.Framework.Point(74, 4), FilterForItems.COOKED, this.removalList, UIInventory.Configurations.GenericSelection, "Combat/UI/Loadout", "itembox_meal", "Combat_LoadoutSelect", UIItemPreviewPanel.GenericModes.Combat, TextManager.Get("UI_FamilyLedger_Meal")).Align(UIElementBase.Aligns.Center) as ItemBox;
            // Choosing a meal passes its object to the stats view's item-stats override for the
            // current sim.
            this.meal.OnNewItemSet += () => this.npcStats.OverrideWithItemStats(this.meal.UIPickupableObject.PickupableObject);

            (this.begin = new UIButton(this.progressBegin, 0, 16, 128, TextManager.Get("UI_FamilyLedger_BeginGathering"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press, false, UIFeature_Pressable.ActiveModes.Mouse_LeftButton_Normal, null).Align(UIElementBase.Aligns.Center) as UIButton).Activated += this.StartGather;
            // Message label under the begin button, which calls StartGather; Update rewrites this
            // text on each pass while no gather exists.
            this.beginError = new UILabel(this.progressBegin, "", new Microsoft.Xna.Framework.Rectangle(0, 32, this.progressBegin.Offset.Width - 16, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, false, true)
            { LineHeight = 16 }.Align(UIElementBase.Aligns.Top_HorizontalCenter) as UILabel;

            // Moves the side tabs to the back of their parent's children.
            sideTabs.Parent.SendChildToBack(sideTabs);
        }

        /// <summary>
        /// Localised name looked up directly from the enum value.
        /// </summary>
        private static string LocationName(RegionRep location)
        {
            return TextManager.Get(location);
        }

        private static string LocationName(CombatDungeonType location)
        {
            return TextManager.Get(location);
        }

        /// <summary>
        /// Converts a saved gather location to the region or dungeon enum that carries a localised
        /// name, then looks it up. Two spellings differ: MELLOWFIELD maps to MELLOWFIELDS and TNN
        /// to TIRNANOG. Any value not listed returns a fixed error string instead of throwing.
        /// </summary>
        public static string LocationName(GatherLocation location)
        {
            switch (location)
            {
                case GatherLocation.DEEPSTONE: return LocationName(RegionRep.DEEPSTONE);
                case GatherLocation.EVERGREEN: return LocationName(RegionRep.EVERGREEN);
                case GatherLocation.MELLOWFIELD: return LocationName(RegionRep.MELLOWFIELDS);
                // The three wood locations resolve through the combat dungeon enum, not the region
                // enum.
                case GatherLocation.MIDWOOD: return LocationName(CombatDungeonType.Midwood);
                case GatherLocation.PINEHAVEN: return LocationName(RegionRep.PINEHAVEN);
                case GatherLocation.SIMPLEWOOD: return LocationName(CombatDungeonType.Simplewood);
                case GatherLocation.SUMMERDOWN: return LocationName(RegionRep.SUMMERDOWN);
                case GatherLocation.TNN: return LocationName(RegionRep.TIRNANOG);
                case GatherLocation.TOUGHWOOD: return LocationName(CombatDungeonType.Toughwood);
                case GatherLocation.VALE: return LocationName(RegionRep.VALE);
                case GatherLocation.VOIDE: return LocationName(RegionRep.VOIDE);
                case GatherLocation.WOEMARSH: return LocationName(RegionRep.WOEMARSH);
                default: return "ERROR unknown";
            }
        }

        /// <summary>
        /// Syncs the widgets with the save data for the current Sim, which must already be set
        /// since it is dereferenced at once. With a saved gather it shows a locked, read-only view
        /// of that order; without one it clears the destination and empties and re-enables all
        /// three slots.
        /// </summary>
        private void SetGatheringLive()
        {
            GatherInfo gather = GameStatePlayGame.saveData.PlayerData.GetGather(Sim.UniqueID);
            if (gather != null)
            {
                // Begin is idled and the destination button locked and hidden so the running order
                // can't be changed; the label shows the destination instead.
                this.begin.Disabled = DisabledValues.Idle;
                this.destinationButton.Disabled = DisabledValues.Locked;
                this.destinationButton.Visible = false;
                this.destinationLabel.Visible = true;
                // andShake is false so restoring doesn't animate the button the way a fresh choice
                // does.
                this.SetLocation(gather.RegionEnum, gather.CombatEnum, false);

                // Progress is the elapsed duration against the total stored in the gather.
                this.progressBar.Set(gather.CurrentDuration, gather.TotalDuration);
                // A negative slot id means the slot was empty when the gather started; otherwise
                // the item is rebuilt from its lookup id with the saved star rating and count. For
                // example, Slot1 = -1 clears equip1.
                if (gather.Slot1 >= 0) this.equip1.SetItemAction(new PickupableObject((ItemLookup)gather.Slot1) { StarRating = gather.Slot1Rating, Count = gather.Slot1Quantity }, true, false, false, gather.Slot1Quantity);
                else this.equip1.UnsetItem(false);
                if (gather.Slot2 >= 0) this.equip2.SetItemAction(new PickupableObject((ItemLookup)gather.Slot2) { StarRating = gather.Slot2Rating, Count = gather.Slot2Quantity }, true, false, false, gather.Slot2Quantity);
                else this.equip2.UnsetItem(false);
                // Slot3 holds the meal.
                if (gather.Slot3 >= 0) this.meal.SetItemAction(new PickupableObject((ItemLookup)gather.Slot3) { StarRating = gather.Slot3Rating, Count = gather.Slot3Quantity }, true, false, false, gather.Slot3Quantity);
                else this.meal.UnsetItem(false);

                // Disabled after filling so the saved loadout can't be swapped during the gather.
                this.equip1.Disabled = DisabledValues.Disabled;
                this.equip2.Disabled = DisabledValues.Disabled;
                this.meal.Disabled = DisabledValues.Disabled;
            }
            else
            {
                // Button visibility isn't changed here; Update shows it again on its next pass
                // while no gather exists.
                this.destinationButton.Disabled = DisabledValues.Enabled;
                // Clears both destinations, resets the button text and, with a Sim set, refreshes
                // stars and experience for the empty selection.
                this.SetLocation(null, null);

                this.equip1.Disabled = DisabledValues.Enabled;
                this.equip1.UnsetItem(false);
                this.equip2.Disabled = DisabledValues.Enabled;
                this.equip2.UnsetItem(false);
                this.meal.Disabled = DisabledValues.Enabled;
                this.meal.UnsetItem(false);
            }
        }

        /// <summary>
        /// Follows tab changes, then either validates an order being built or shows the live
        /// progress layout.
        /// </summary>
        protected override void Update()
        { 
            // selectedSim starts null, so a non-null tab key loads a sim on the first pass.
            if (this.selectedSim != this.sideTabs.CurrentPanelKey)
            {
                this.SetSim(this.sideTabs.CurrentPanelKey);
            }

            // No saved gather for this sim means the order is still being built.
            if (GameStatePlayGame.saveData.PlayerData.GetGather(Sim.UniqueID) == null)
            {
                // Begin is enabled once any destination is picked; later checks may idle it again.
                this.begin.Disabled = (this.location.HasValue || this.combatLocation.HasValue) ? DisabledValues.Enabled : DisabledValues.Idle;
                this.destinationButton.Visible = true;
                this.destinationLabel.Visible = false;
                this.progressBegin.Visible = true;
                this.progressLive.Visible = false;

                // Only NPC sims report a gather ability; for any other sim the cast gives null and
                // this block is skipped.
                ScriptSim_NPC npc = this.Sim as ScriptSim_NPC;
                // A baby, frog or injured NPC gets its own message and an idle begin button, and
                // the return skips the remaining checks.
                if (npc != null && npc.GetGatherAbility() != ScriptSim_NPC.GatherAbility.Normal)
                {
                    switch (npc.GetGatherAbility())
                    {
                        case ScriptSim_NPC.GatherAbility.Baby:
                            this.beginError.SetText(TextManager.Get("UI_FamilyLedger_Baby"));
                            this.begin.Disabled = DisabledValues.Idle;
                            break;
                        case ScriptSim_NPC.GatherAbility.Frog:
                            // The frog and injured messages substitute the sim's display name.
                            this.beginError.SetText(TextManager.GetSub("UI_FamilyLedger_Frog", this.Sim.DisplayName));
                            this.begin.Disabled = DisabledValues.Idle;
                            break;
                        case ScriptSim_NPC.GatherAbility.Injured:
                            this.beginError.SetText(TextManager.GetSub("UI_FamilyLedger_Injured", this.Sim.DisplayName));
                            this.begin.Disabled = DisabledValues.Idle;
                            break;
                    }

                    return;
                }
                // Checks run in order and the first unmet one sets the message. Example: a region
                // with no tool and no meal shows the equip-item message, not the meal one.
                if (!this.location.HasValue && !this.combatLocation.HasValue)
                {
                    this.beginError.SetText(TextManager.Get("UI_FamilyLedger_NoDestination"));
                    return;
                }

                // Region destinations need at least one of the two tool slots filled.
                if (this.location.HasValue && !this.equip1.HasItem && !this.equip2.HasItem)
                {
                    this.beginError.SetText(TextManager.Get("UI_FamilyLedger_EquipItem"));
                    return;
                }

                // Dungeon destinations instead need a weapon in either tool slot, and this case
                // also idles begin.
                if (this.combatLocation.HasValue && !IsWeaponEquipped())
                {
                    this.beginError.SetText(TextManager.Get("UI_FamilyLedger_EquipWeapon"));
                    this.begin.Disabled = DisabledValues.Idle;
                    return;
                }

                // Every destination needs a meal.
                if (!this.meal.HasItem)
                {
                    this.beginError.SetText(TextManager.Get("UI_FamilyLedger_EquipMeal"));
                    return;
                }

                // All checks passed; begin keeps the enabled state set earlier in this pass.
                this.beginError.SetText(TextManager.Get("UI_FamilyLedger_ReadyToGo"));
                return;
            }
            // A gather is running, so the live progress container replaces the begin container.
            this.progressBegin.Visible = false;
            this.progressLive.Visible = true;
        }

        /// <summary>
        /// Parses the tab key as an integer id, looks the sim up in SimManager.PermanentSimLookup,
        /// then refreshes the stats view and gather state for it.
        /// </summary>
        private void SetSim(string stringId)
        {
            int id = UtilityFunctions.ParseInt(stringId);
            this.Sim = SimManager.PermanentSimLookup[id];

            // Recording the key stops Update from calling SetSim again until the tab changes.
            this.selectedSim = stringId;
            // The cast yields null for a sim that isn't an NPC.
            this.npcStats.SetSim(this.Sim as ScriptSim_NPC, false, null, false);
            this.SetGatheringLive();
        }

        /// <summary>
        /// Opens the destination chooser as a new UI root with three columns: civilised regions,
        /// combat dungeons and fae realms. Each button stores its destination through SetLocation
        /// and closes the root; a cancel hint also closes it.
        /// </summary>
        private void SelectLocation()
        {
            UIRoot overlay = this.Manager.AddNewRoot(false, true, true, UIRoot.SoundSets.Default, null);
            (new UI_ControlHint(overlay, UIRoot.Corners.Confirm, "UI_Cancel", UIManagerBase.Actions.RedButton, null, false, false, false, UIControlHintBase.Modes.Default, null, null) as UI_ControlHint).Activated += this.Manager.RequestCloseRoot;
            // Clicking outside the popup closes it without changing the destination.
            overlay.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;

            UIElementBase background = new UINineSlice(overlay, UINineSlice.Types.Paper_LoadSave, UINineSliceBase.Modes.Fit_Content, false, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Center);

            // Columns are 128 px wide and placed 136 px apart, leaving an 8 px gap; each header is
            // centred on its column's centre x.
            ElementList civilisedPanel = new ElementList(background, new Microsoft.Xna.Framework.Point(0, 24), 128, 4);
            ElementList combatPanel = new ElementList(background, new Microsoft.Xna.Framework.Point(136, 24), 128, 4);
            ElementList faePanel = new ElementList(background, new Microsoft.Xna.Framework.Point(272, 24), 128, 4);

            new UILabel(background, TextManager.Get("UI_FamilyLedger_CivilisedQuill"), new Microsoft.Xna.Framework.Point(civilisedPanel.Offset.Center.X, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, true, null, true);
            // The perilous header and the dungeon buttons both appear only for adult sims.
            if (this.Sim.IsAdult())
                new UILabel(background, TextManager.Get("UI_FamilyLedger_PerilousQuill"), new Microsoft.Xna.Framework.Point(combatPanel.Offset.Center.X, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, true, null, true);
            new UILabel(background, TextManager.Get("UI_FamilyLedger_FaeRealms"), new Microsoft.Xna.Framework.Point(faePanel.Offset.Center.X, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Self, TextStyleEnum.titleBold, true, null, true);

            foreach (RegionRep loc in CivilisedLocations)
            {
                // DEEPSTONE and PINEHAVEN get no button.
                if (loc == RegionRep.DEEPSTONE || loc == RegionRep.PINEHAVEN)
                    continue;

                // A C# foreach variable is fresh on each iteration, so each lambda captures its
                // own region and every button sets the one it names.
                civilisedPanel.AddButton(FamilyOrders_Gathering.LocationName(loc), delegate
                {
                    // Passing null for the dungeon clears any earlier dungeon choice.
                    this.SetLocation(loc, null);
                    overlay.Manager.RequestCloseRoot();
                });
            }
            foreach (CombatDungeonType com in CombatLocations)
            {
                // Checked per item, so a non-adult sim gets an empty column.
                if (!this.Sim.IsAdult())
                    continue;

                combatPanel.AddButton(FamilyOrders_Gathering.LocationName(com), delegate
                {
                    // With a null region, SetLocation displays the dungeon name.
                    this.SetLocation(null, com);
                    overlay.Manager.RequestCloseRoot();
                });
            }
            foreach (RegionRep fae in FaeLocations)
            {
                // BRIAR gets no button.
                if (fae == RegionRep.BRIAR)
                    continue;

                UIButton button = faePanel.AddButton(FamilyOrders_Gathering.LocationName(fae), delegate
                {
                    this.SetLocation(fae, null);
                    overlay.Manager.RequestCloseRoot();
                });

                // Each remaining fae realm stays listed but idle unless the player's inventory
                // holds its matching glass lens item.
                if (fae == RegionRep.EVERGREEN && !GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Glass_Lens_Evergreen))
                    button.Disabled = DisabledValues.Idle;
                else if (fae == RegionRep.VOIDE && !GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Glass_Lens_V))
                    button.Disabled = DisabledValues.Idle;
                else if (fae == RegionRep.TIRNANOG && !GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Glass_Lens_TNN))
                    button.Disabled = DisabledValues.Idle;
            }
        }

        /// <summary>
        /// Records the destination and updates the button text, the read-only label and the sim's
        /// levelling widgets. A region wins over a dungeon for the displayed name; with neither,
        /// the button returns to its prompt and the label empties. andShake animates the button for
        /// a fresh choice.
        /// </summary>
        private void SetLocation(RegionRep? region, CombatDungeonType? combat, bool andShake = true)
        {
            this.location = region;
            this.combatLocation = combat;
            if (region.HasValue)
            {
                this.destinationButton.SetText(FamilyOrders_Gathering.LocationName(region.Value));
                this.destinationLabel.SetText(FamilyOrders_Gathering.LocationName(region.Value));
                if (andShake) this.destinationButton.Shake(1f, UIElementBase.ShakeModes.Default);
            }
            else if (combat.HasValue)
            {
                this.destinationButton.SetText(FamilyOrders_Gathering.LocationName(this.combatLocation.Value));
                this.destinationLabel.SetText(FamilyOrders_Gathering.LocationName(this.combatLocation.Value));
                if (andShake) this.destinationButton.Shake(1f, UIElementBase.ShakeModes.Default);
            }
            else
            {
                this.destinationButton.SetText(TextManager.Get("UI_FamilyLedger_SelectDestination"));
                this.destinationLabel.SetText("");
            }

            // Skipped while no Sim is loaded.
            if (this.Sim != null)
            {
                // Region and dungeon fold into one GatherLocation key, which indexes the sim's
                // gather levelling for the star rating and the bar's current and maximum amounts.
                GatherLocation startLoc = GatherInfo.GetLocation(region, combat);
                this.maxStars.SetStars(this.Sim.saveData.orderRota.gatherLevelling.GetRatingForLocation(startLoc));
                this.experienceBar.Set(this.Sim.saveData.orderRota.gatherLevelling.GetCurrentAmountToRating(startLoc), this.Sim.saveData.orderRota.gatherLevelling.GetMaxAmountToRating(startLoc));
            }
        }

        /// <summary>
        /// Builds a gather from the current sim, the filled slots (null for empty ones) and both
        /// destination fields, stores it in the player's save data, then reuses SetGatheringLive to
        /// redraw the screen from that saved entry.
        /// </summary>
        private void StartGather()
        {
            GatherInfo gather = new GatherInfo();
            gather.ActivateNewSystem(this.Sim, this.equip1.HasItem ? this.equip1.UIPickupableObject.PickupableObject : null, this.equip2.HasItem ? this.equip2.UIPickupableObject.PickupableObject : null, this.meal.HasItem ? this.meal.UIPickupableObject.PickupableObject : null, this.location, this.combatLocation);
            GameStatePlayGame.saveData.PlayerData.StartGather(gather);
            this.SetGatheringLive();
        }

        /// <summary>
        /// True when either tool slot holds an item matching the weapons filter; the meal slot is
        /// not checked.
        /// </summary>
        private bool IsWeaponEquipped()
        {
            if (this.equip1.HasItem && Component_Inventory.MatchesFilter(this.equip1.UIPickupableObject.PickupableObject, FilterForItems.WEAPONS, false))
                return true;

            if (this.equip2.HasItem && Component_Inventory.MatchesFilter(this.equip2.UIPickupableObject.PickupableObject, FilterForItems.WEAPONS, false))
                return true;

            return false;
        }
    }
}
