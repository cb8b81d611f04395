/*
 * Builds and runs an inventory panel: a grid of the player's items, optional top and side filter
 * tabs, info sheets, recipe cards and a row of crafting slots. Init lays the panel out from a
 * Configurations value and wires the grid's hover, drag and filter events back into this class.
 * Pressing an item goes through PickupPressed, which tries an override action first, then a linked
 * item box, and otherwise acts by configuration: eating, holding, equipping, gifting or moving the
 * item into crafting slots. AddMainInventoryTabs must run before SetTabs, LocateObject or
 * TabSaveData, because those read topTabs and sideTabs. Each grid filter change re-decides between
 * grid and list view and, in the Generic configuration, darkens items that cannot be used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Apothecary;
using TopDownEditor.NewUI.Overlays;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor.NewUI.Inventory
{
    /// <summary>
    /// One panel element whose layout, click handling and child widgets all depend on the
    /// Configurations value passed at construction. Most children are created once in Init and are
    /// only shown, hidden or re-parented afterwards.
    /// </summary>
    class UIInventory : UIElementBase
    {
        /// <summary>
        /// Sprite group that the handle, strap and offering-bowl sprites below are loaded from.
        /// </summary>
        public const string SpriteGroup = "UI/Inventory";

        /// <summary>
        /// Maps a top tab key to its ordered list of side-tab filters. Both the short keys ("Food")
        /// and the localization keys ("UI_Inventory_Food") are present, so a lookup works with
        /// either form. The list order is the order side tabs are built in SetSideTabs and searched
        /// in LocateObject. A key missing from this table makes every Filters[key] lookup below
        /// throw.
        /// </summary>
        public static readonly Dictionary<string, List<FilterForItems>> Filters = new Dictionary<string, List<FilterForItems>>()
        {
            { "Food", new List<FilterForItems>()
                { FilterForItems.FRUITNVEG,FilterForItems.FISH, FilterForItems.HERBS, FilterForItems.COOKED, FilterForItems.OTHER_FOOD } },
            { "UI_Inventory_Food", new List<FilterForItems>()
                { FilterForItems.FRUITNVEG, FilterForItems.FISH, FilterForItems.HERBS, FilterForItems.COOKED, FilterForItems.OTHER_FOOD } },
            { "Proverbs", new List<FilterForItems>()
                { FilterForItems.FRUITNVEG, FilterForItems.FISH, FilterForItems.FLOWERS, FilterForItems.HERBS, FilterForItems.MONSTER, FilterForItems.PROVERBS_MISC } },
            { "UI_Inventory_Proverbs", new List<FilterForItems>()
                { FilterForItems.FRUITNVEG, FilterForItems.FISH, FilterForItems.FLOWERS, FilterForItems.HERBS, FilterForItems.COOKED, FilterForItems.OTHER_FOOD } },
            { "Items", new List<FilterForItems>()
                { FilterForItems.SEEDS, FilterForItems.FLOWERS, FilterForItems.GIFTS, FilterForItems.APOTH_ALL, FilterForItems.MONSTER, FilterForItems.OTHER_ITEMS } },
            { "UI_Inventory_Items", new List<FilterForItems>()
                { FilterForItems.SEEDS, FilterForItems.FLOWERS, FilterForItems.GIFTS, FilterForItems.APOTH_ALL, FilterForItems.MONSTER, FilterForItems.OTHER_ITEMS } },
            { "Equipment", new List<FilterForItems>()
                { FilterForItems.TOOLS, FilterForItems.JARS, FilterForItems.WEAPONS, FilterForItems.ARCANE, FilterForItems.OTHER_EQUIP } },
            { "UI_Inventory_Equipment", new List<FilterForItems>()
                { FilterForItems.TOOLS, FilterForItems.JARS, FilterForItems.WEAPONS, FilterForItems.ARCANE, FilterForItems.OTHER_EQUIP } },
            { "Collections", new List<FilterForItems>()
                { FilterForItems.KEY_ITEMS, FilterForItems.INSECT, FilterForItems.RECIPE } },
            { "UI_Inventory_Collect", new List<FilterForItems>()
                { FilterForItems.KEY_ITEMS, FilterForItems.INSECT, FilterForItems.RECIPE } },
            { "Books", new List<FilterForItems>()
                { FilterForItems.BOOK_LORE, FilterForItems.BOOK_USEFUL, FilterForItems.BOOK_NONSENSE } },
            { "UI_Inventory_Books", new List<FilterForItems>()
                { FilterForItems.BOOK_LORE, FilterForItems.BOOK_USEFUL, FilterForItems.BOOK_NONSENSE } },
        };

        /// <summary>
        /// Created on first need by SetGridOrListView and then shown or hidden in place of
        /// ObjectGrid; null until a tab first asks for list view.
        /// </summary>
        private InventoryListView listView;
        /// <summary>
        /// Container for the grid, its background, the title and the handle sprites, so the whole
        /// block can be hidden, bounced or animated as one unit.
        /// </summary>
        private UIElementBase mainInventoryParts;
        /// <summary>
        /// Holds the handle and strap sprites for the apothecary, cooking and blacksmith layouts;
        /// SwitchWithStorage shows it only in ApothecaryIngredients mode.
        /// </summary>
        private UIElementBase apothHandleInventoryParts;
        /// <summary>
        /// When set through OverrideClickAction, PickupPressed hands every press to this callback
        /// and skips all of its own handling.
        /// </summary>
        private UIPickupableObject.ClickAction overridePressed;
        /// <summary>
        /// Whether the list view was showing at the end of the previous UpdateListView, so cursor
        /// selection is reset only when the view actually changes.
        /// </summary>
        private bool previousViewWasListView;
        private TabbedPanels topTabs;
        private TabbedPanels sideTabs;
        /// <summary>
        /// Item image that follows the mouse while dragging out of the grid; created lazily in
        /// BeginDrag and reused for later drags.
        /// </summary>
        private UIPickupableObject dragObject;
        /// <summary>
        /// Second copy drawn white as a child of dragObject, one pixel higher, over the
        /// black-tinted first copy.
        /// </summary>
        private UIPickupableObject dragObject2;
        private ThreeSlice threeSliceTitle;
        /// <summary>
        /// Built once on the first OpenRecipeBook call and pushed again on later calls.
        /// </summary>
        private UIRoot recipeBookRoot;
        /// <summary>
        /// Only created in the ApothecaryIngredients layout; FilterRecipeTraits changes its text.
        /// </summary>
        private UI_ControlHint filterButton;
        private Gifting gifting;
        private ItemBox itemBox;
        private UINineSlice inventoryBackground;

        /// <summary>
        /// Select and alt-action hints shown for gamepad play; only created in the Generic layout,
        /// so every use is null-guarded or sits behind a gamepadMain null check.
        /// </summary>
        private UIControlHintBase gamepadMain;
        private UIControlHintBase gamepadAlt;
        /// <summary>
        /// Recipe-book hint, created only when the apothecary opens in ingredients mode and hidden
        /// while storage mode is showing.
        /// </summary>
        private UIControlHintBase openRecipeBook;

        /// <summary>
        /// Side sheets created for the gifting, offering-bowl, shop-stall and generic layouts; left
        /// null for the crafting layouts.
        /// </summary>
        InfoSheets infoSheets;
        /// <summary>
        /// NPC sheet added in the NPCGifting layout and filled in by SetGiftNPC.
        /// </summary>
        UIElementBase npcGiftSheet;

        /// <summary>
        /// What pressing or alt-pressing the hovered item does in the Generic layout; InteractMode
        /// computes it per item.
        /// </summary>
        enum InteractModes
        {
            None,
            Hold,
            Equip,
            Eat,
            Use
        }

        /// <summary>
        /// Mode of the currently hovered item, refreshed by UpdateEquipText on each hover change
        /// and read by Update and PickupPressed.
        /// </summary>
        InteractModes interactMode = InteractModes.None;
        /// <summary>
        /// Strip drawn under the grid; which sprite it uses depends on the configuration, and it
        /// stays null for configurations that get none.
        /// </summary>
        private UIElementBase inventoryBottom;

        /// <summary>
        /// Selects the screen the inventory is embedded in. Init uses it to choose position, grid
        /// size, click features, side sheets and extra widgets. Only the two apothecary values
        /// change after construction, through SwitchWithStorage.
        /// </summary>
        public enum Configurations
        {
            Generic,
            GenericSelection,
            ApothecaryIngredients,
            ApothecaryStorage,
            Cooking,
            CompetitionCooking,
            Combat,
            NPCGifting,
            OfferingBowl,
            ShopStall,
            Blacksmith,
            BlacksmithSell,
            ApothecaryCraft,
        }
        /// <summary>
        /// Current configuration; it can differ from the constructor argument because
        /// SwitchWithStorage toggles between the two apothecary modes.
        /// </summary>
        public Configurations Configuration { get; private set; }

        public UI_ObjectGrid ObjectGrid { get; private set; }
        /// <summary>
        /// Cards shown to the left of the grid; PickupPressed and FilterRecipeTraits read its
        /// active card.
        /// </summary>
        public InventoryCardList CardList { get; private set; }
        public UIElementBase BaseElement { get; private set; }
        /// <summary>
        /// Crafting slot row, created only in the apothecary, cooking, competition cooking and
        /// blacksmith layouts; PickupPressed moves pressed items into it.
        /// </summary>
        public SelectableItemList SelectableItemList { get; private set; }
        public UIItemPreviewPanel ItemPreview { get; private set; }
        public MiniCentralItemInfo miniCentralItemInfo { get; private set; }
        /// <summary>
        /// Order note card, present only when the linked apothecary shop is currently serving an
        /// order.
        /// </summary>
        public NoteCard NoteCard { get; private set; }
        /// <summary>
        /// Assigned from outside; when present, hover and close handling enable or disable it and
        /// dragging tests drop targets on it.
        /// </summary>
        public PCHotbar PCHotbar { get; set; }
        public Shop LinkedShop { get; private set; }

        /// <summary>
        /// All adds every top tab that could hold items plus Books; Gift leaves out Collections,
        /// Proverbs and Books.
        /// </summary>
        public enum AddTabsModes
        {
            All,
            Gift
        }

        /// <summary>
        /// Packs the current top tab id into X and side tab id into Y, the same layout SetTabs
        /// reads back. Requires AddMainInventoryTabs to have run, since both tab sets are
        /// dereferenced.
        /// </summary>
        public Point TabSaveData { get { return new Point(topTabs.CurrentPanelId, sideTabs.CurrentPanelId); } }
        public UI_ObjectGrid.StarFilters StarFilter { get { return ObjectGrid.StarFilter; } }
        public List<FilterForItems> InventoryFilter { get { return ObjectGrid.InventoryFilter; } }
        
        /// <summary>
        /// Two constructors differ only in whether an item box or a shop is linked; both defer to
        /// Init with the other one null.
        /// </summary>
        /// <summary>The player's own inventory, with no shop, item box or base element.</summary>
        public UIInventory(UIElementBase parent, Configurations configuration) : this(parent, configuration, (Shop)null, null, UIManagerBase.Instance.Game, false)
        {
        }
        /// <summary>
        /// The base element starts as a 1x1 rectangle; Init replaces Offset's size once the grid
        /// dimensions are known.
        /// </summary>
        public UIInventory(UIElementBase parent, Configurations configuration, ItemBox itemBox, UIElementBase baseElement, BaseGame game, bool largePreviewBox, FilterForItems filter = FilterForItems.ANY, InventoryTempRemovalList removalList = null, UIItemPreviewPanel.GenericModes genericMode = UIItemPreviewPanel.GenericModes.Normal, string title = null, bool threeSliceTitle = false) : base(parent, new Rectangle(0, 0, 1, 1))
        {
            Init(parent, configuration, null, baseElement, game, largePreviewBox, itemBox, filter, removalList, genericMode, title, threeSliceTitle);
        }
        public UIInventory(UIElementBase parent, Configurations configuration, Shop linkedShop, UIElementBase baseElement, BaseGame game, bool largePreviewBox, FilterForItems filter = FilterForItems.ANY, InventoryTempRemovalList removalList = null, UIItemPreviewPanel.GenericModes genericMode = UIItemPreviewPanel.GenericModes.Normal, string title = null, bool threeSliceTitle = false) : base(parent, new Rectangle(0, 0, 1, 1))
        {
            Init(parent, configuration, linkedShop, baseElement, game, largePreviewBox, null, filter, removalList, genericMode, title, threeSliceTitle);
        }

        /// <summary>
        /// Lays out the whole panel in fixed steps: position, click features and grid size by
        /// configuration, then grid and background, gamepad hints, side sheets, bottom strip, card
        /// list, configuration-specific extras, title, and finally event hooks. The grid must exist
        /// before the later steps because info sheets, the list view, tab building and the rating
        /// filter all bind to ObjectGrid.
        /// </summary>
        void Init(UIElementBase parent, Configurations configuration, Shop linkedShop, UIElementBase baseElement, BaseGame game, bool largePreviewBox, ItemBox itemBox, FilterForItems filter = FilterForItems.ANY, InventoryTempRemovalList removalList = null, UIItemPreviewPanel.GenericModes genericMode = UIItemPreviewPanel.GenericModes.Normal, string title = null, bool threeSliceTitle = false)
        {
            LinkedShop = linkedShop;
            Configuration = configuration;
            BaseElement = baseElement;
            HAlign = HAligns.Middle;
            VAlign = VAligns.Middle;
            this.itemBox = itemBox;

            // Extra horizontal shift for configurations not listed in the switch below when a
            // large preview box is requested, for example 32 pixels for the apothecary layouts.
            int previewBox = 0;
            switch (configuration)
            {
                case Configurations.NPCGifting: Offset.Y -= 32; Offset.X -= 64; break;
                case Configurations.OfferingBowl:
                case Configurations.ShopStall: Offset.Y -= 24; Offset.X -= 64; break;
                case Configurations.Generic:
                case Configurations.GenericSelection:
                case Configurations.Combat: Offset.Y -= 32; Offset.X -= 64; break;
                // For the blacksmith the panel slides right by 130 when crafting and left by 130
                // otherwise, matching the slot list that AddBlacksmithFeatures places on the other
                // side.
                case Configurations.Blacksmith: Offset.X += (filter == FilterForItems.BLACKSMITH_CRAFTING) ? 130 : -130; Offset.Y += 64; break;
                default: previewBox = (configuration != Configurations.Generic && largePreviewBox) ? 32 : 0; Offset.X += previewBox; break;
            }

            // Slide-in animation runs for every configuration before any children are added.
            AnimateIn(AnimationTypes.Slide, 1f, 1.5f, 0, false);
            UIPickupableObject.Features pickupFeatures = UIPickupableObject.Features.None;
            UIPickupableObject.ClickAction pressedFunc = null;

            // Extra larders whose contents the grid shows alongside the player's inventory; set
            // only for player-owned shops.
            List<NewLarder> extraLarders = null;

            // Grid size in 40-pixel cells: the default 8x4 gives a 320x160 grid, the blacksmith's
            // 5x3 gives 200x120.
            int gridWidth = 8;
            int gridHeight = 4;
            Point gridOffset = Point.Zero;
            UINineSlice.Types background = UINineSlice.Types.Inventory;

            bool showTooltip = false;

            switch (configuration)
            {
                case Configurations.Generic:
                case Configurations.GenericSelection: pickupFeatures = UIPickupableObject.Features.Pressable; pressedFunc = PickupPressed; break;
                case Configurations.NPCGifting:
                case Configurations.OfferingBowl: pickupFeatures = UIPickupableObject.Features.Pressable; pressedFunc = PickupPressed; showTooltip = true; break;
                // A shop stall draws on the shop's material larder too, but only when a shop is
                // linked and owned by the player.
                case Configurations.ShopStall: pickupFeatures = UIPickupableObject.Features.Pressable; pressedFunc = PickupPressed; showTooltip = false; if (LinkedShop != null && LinkedShop.IsPlayerOwned()) extraLarders = new List<NewLarder>() { linkedShop.Larder_Materials }; break;
                case Configurations.Combat: pickupFeatures = UIPickupableObject.Features.Pressable; pressedFunc = PickupPressed; showTooltip = true; break;
                case Configurations.CompetitionCooking:
                    // Competition cooking replaces the caller's filter with the active
                    // competition's, so the grid only shows items valid for the current entry.
                    AnnualCompetition activeCompetition = AnnualCompetitionManager.GetActiveCompetition();
                    filter = activeCompetition.GetFilter();
                    pickupFeatures = UIPickupableObject.Features.Pressable; pressedFunc = PickupPressed;
                    break;
                case Configurations.Cooking: pickupFeatures = UIPickupableObject.Features.Pressable; pressedFunc = PickupPressed; showTooltip = true; break;
                case Configurations.Blacksmith: pickupFeatures = UIPickupableObject.Features.Pressable; gridWidth = 5; gridHeight = 3; pressedFunc = PickupPressed; if (LinkedShop.IsPlayerOwned()) extraLarders = new List<NewLarder>() { linkedShop.Larder_Materials }; break;

                case Configurations.ApothecaryIngredients:
                    // The apothecary layouts need a shop for their larders, order data and note
                    // card, so a missing shop stops construction here.
                    if (linkedShop == null)
                    { throw new Exception("No linked shop found"); }
                    filter = FilterForItems.APOTH_CRAFTING; pickupFeatures = UIPickupableObject.Features.Pressable; pressedFunc = PickupPressed;
                    if (LinkedShop.IsPlayerOwned())
                    { extraLarders = linkedShop.GetApothInventoryExtras(); }
                    gridOffset = new Point(0, -12);

                    // Placed in the root's top-left corner rather than on the panel; pressing it
                    // toggles the trait filter through FilterRecipeTraits.
                    filterButton = new UI_ControlHint(Root, Corners.TopLeft, "UI_Inventory_FilterTraits", UIManagerBase.Actions.UIAltAction, null);
                    filterButton.Activated += FilterRecipeTraits;

                    break;

                case Configurations.ApothecaryStorage:
                    if (linkedShop == null)
                    { throw new Exception("No linked shop found"); }
                    filter = FilterForItems.APOTH_CURE_RESULTS; pickupFeatures = UIPickupableObject.Features.Pressable; pressedFunc = PickupPressed;
                    if (LinkedShop.IsPlayerOwned())
                        extraLarders = linkedShop.GetApothInventoryExtras();
                    // Storage gets the wooden background; SwitchWithStorage swaps between this and
                    // the normal inventory background later.
                    gridOffset = new Point(0, -8); background = UINineSlice.Types.Inventory_Wooden;
                    break;
            }
            
            // The panel is sized to the grid; with 8x4 cells it is 320x160.
            Offset.Width = gridWidth * 40;
            Offset.Height = gridHeight * 40;

            mainInventoryParts = new UIEmpty(this, new Rectangle(gridOffset, Offset.Size));
            // The background is 40 pixels wider and taller than the grid, so 8x4 cells give a
            // 360x200 nine-slice centred on the grid.
            inventoryBackground = new UINineSlice(mainInventoryParts, background,
                new Rectangle(gridOffset.X, gridOffset.Y, gridWidth * 40 + 40, gridHeight * 40 + 40), scrollBar: ScrollBar.Styles.Inventory)
            {
                HAlign = HAligns.Middle,
                VAlign = VAligns.Middle,
            };

            // Vertical shift applied only to the grid, so it clears a three-slice title bar when
            // one is shown.
            Point gridYOffset = Point.Zero;
            if (threeSliceTitle)
            {
                // Falls back to the literal "Title" when no title text is given.
                this.threeSliceTitle = new ThreeSlice(mainInventoryParts, "UI/ThreeSlice", "diary_pinned", new Point(0, -10), mainInventoryParts.Offset.Width, title == null ? "Title" : title, -2, false, false,
                    TextStyleEnum.Header_InventorySheet, true, true, new Color(64, 30, 57));
                gridYOffset.Y = 4;
            }
            ObjectGrid = new UI_ObjectGrid(mainInventoryParts, gridOffset + gridYOffset, new Point(gridWidth, gridHeight), pickupFeatures, pressedFunc, filter, extraLarders, removalList, false, showTooltip);
            // Back-reference so the grid can call into this inventory.
            ObjectGrid.Inventory = this;
            // An item box that already carries a star rating opens the grid pre-filtered to that
            // rating.
            if (itemBox != null && itemBox.StarRatingFilter != null)
            {
                ObjectGrid.SetStarFilter((UI_ObjectGrid.StarFilters)itemBox.StarRatingFilter.Value);
            }

            apothHandleInventoryParts = new UIEmpty(mainInventoryParts) { HAlign = HAligns.Middle };
            UIItemPreviewPanel.Modes modes = UIItemPreviewPanel.Modes.Generic;
            // Only the Generic layout supports dragging to the hotbar and gamepad equip hints; the
            // apothecary layouts only switch the preview mode.
            switch (configuration)
            {
                case Configurations.Generic:
                    ObjectGrid.BeginDrag += BeginDrag;
                    ObjectGrid.CanAssignHotbar = true;
                    gamepadMain = new UI_ControlHint(Root, Corners.BottomRight, "UI_Equip", UIManagerBase.Actions.Select, null) { Visible = false };
                    gamepadAlt = new UI_ControlHint(Root, Corners.BottomRight, "UI_Equip", UIManagerBase.Actions.UIAltAction, null) { Visible = false };
                    // The alt button equips whatever the grid is hovering at the moment it is
                    // pressed.
                    gamepadAlt.Activated += () => { AltPressed(ObjectGrid.Hovered); };
                    // Hover changes recompute interactMode and the hint texts.
                    ObjectGrid.OnChangeHovered += UpdateEquipText;
                    break;
                case Configurations.ApothecaryIngredients:
                case Configurations.ApothecaryStorage:
                    modes = UIItemPreviewPanel.Modes.Apothecary;
                    break;
            }

            // Lets the main container handle queued label text before it draws itself, alongside
            // the flush in AfterChildrenDraw.
            mainInventoryParts.RenderQueuedTextBeforeThis = true;

            switch (configuration)
            {
                case Configurations.OfferingBowl:
                case Configurations.ShopStall:
                {
                    // Info sheets sit to the right of the grid and are pushed behind the other
                    // children.
                    infoSheets = new InfoSheets(this, new Rectangle(190, 0, 168, 196), ObjectGrid, false, true).Align(Aligns.TopRight) as InfoSheets;
                    SendChildToBack(infoSheets);
                    break;
                }
                case Configurations.NPCGifting:
                {
                    infoSheets = new InfoSheets(this, new Rectangle(190, 0, 168, 196), ObjectGrid, false, true).Align(Aligns.TopRight) as InfoSheets;
                    SendChildToBack(infoSheets);

                    // The NPC sheet starts empty; SetGiftNPC later fills it with the NPC's
                    // birthday, likes and dislikes.
                    npcGiftSheet = infoSheets.AddSheet(InfoSheets.Modes.NPC);

                    UI_ControlHint toggle = (new UI_ControlHint(infoSheets.ToggleSheets, new Point(0, 12), "UI_NPCInfo", UIManagerBase.Actions.UIAltAction, null, false, false, false,
                        UIControlHintBase.Modes.Full, UIControlHintBase.ButtonPosition.Left)).Align(Aligns.BottomRight) as UI_ControlHint;
                    toggle.IgnoreParentPosition = false;
                    // The toggle hint switches the info sheets between the NPC sheet and the
                    // default one.
                    toggle.Activated += () => 
                    {
                        infoSheets.ToggleMode(InfoSheets.Modes.NPC, toggle);
                    };
                    break;
                }
                // Crafting layouts show slot lists and card panels instead of info sheets.
                case Configurations.ApothecaryIngredients:
                case Configurations.ApothecaryStorage:
                case Configurations.Cooking:
                case Configurations.CompetitionCooking:
                case Configurations.Blacksmith:
                    break;
                default:
                {
                    // The default info sheet is 24 pixels lower and 37 pixels taller than the
                    // gifting variant.
                    infoSheets = new InfoSheets(this, new Rectangle(190, 24, 168, 233), ObjectGrid, false, true).Align(Aligns.TopRight) as InfoSheets;
                    SendChildToBack(infoSheets);
                    break;
                }
            }

            // The bottom strip follows the grid offset in the apothecary layouts so it stays
            // attached to the shifted grid.
            switch (configuration)
            {
                case Configurations.Generic:
                case Configurations.GenericSelection:
                case Configurations.Cooking:
                case Configurations.Combat:
                    inventoryBottom = new ThreeSlice(this, "UI/ThreeSlice", "inventory_bottom", new Point(0, 66), 366, null).Align(Aligns.BottomRight);
                    break;
                case Configurations.ApothecaryIngredients:
                case Configurations.ApothecaryStorage:
                    inventoryBottom = new ThreeSlice(this, "UI/ThreeSlice", "inventory_bottom", new Point(0, 52) + gridOffset, 366, null).Align(Aligns.BottomRight);
                    break;
                case Configurations.NPCGifting:
                    inventoryBottom = new ThreeSlice(this, "UI/ThreeSlice", "inventory_bottom_small", new Point(0, 66), 366, null).Align(Aligns.BottomRight);
                    break;
            }

            // Cards hang to the left of the grid, shifted with the same grid offset.
            CardList = new InventoryCardList(this, new Point(-150, 64) + gridOffset).Align(Aligns.Left) as InventoryCardList;
            // Cooking keeps its cards drawn in white; ReturnFromDeeperRootB restores this after
            // another root was on top.
            CardList.LockColorToWhite = configuration == Configurations.Cooking;

            switch (configuration)
            {
                case Configurations.ApothecaryIngredients:
                case Configurations.ApothecaryStorage:
                    {
                        // With an order being served, the mini info box moves 250 pixels right and
                        // 4 higher, to make room for the note card.
                        int width = LinkedShop?.ShopData?.currentlyServingOrder == null ? 0 : 250;
                        int height = LinkedShop?.ShopData?.currentlyServingOrder == null ? -20 : -24;
                        miniCentralItemInfo = new MiniCentralItemInfo(this, new Point(width, height), true).Align(Aligns.BottomRight) as MiniCentralItemInfo;
                        AddApothecaryFeatures(game, gridOffset);
                        // Opening directly in storage mode: the configuration is set back to
                        // ingredients so SwitchWithStorage flips it to storage and applies the
                        // storage filter, background and visibility in one place.
                        if (Configuration == Configurations.ApothecaryStorage)
                        {
                            Configuration = Configurations.ApothecaryIngredients;
                            SwitchWithStorage();
                        }
                        break;
                    }
                case Configurations.Blacksmith:
                {
                    AddBlacksmithFeatures(gridOffset, filter);
                    break; 
                }
                case Configurations.Cooking:
                {
                    AddCookingFeatures(game, gridOffset);
                    break;
                }
                case Configurations.CompetitionCooking:
                    // Competition cooking uses a three-slot list themed by the competition and
                    // picks the craft button sprite from the filter set above.
                    AnnualCompetition activeCompetition = AnnualCompetitionManager.GetActiveCompetition();
                    SelectableItemList = new SelectableItemList(this, new Point(346, -19) + gridOffset, 3, this, activeCompetition.CurrentTheme, true, true);
                    SelectableItemList.AnimateIn(AnimationTypes.Slide, 0.95f, 2f);
                    switch (filter)
                    {
                        case FilterForItems.MADE_JAM: SelectableItemList.SetCraftButtonCookingSprite(PickupType.MADE_JAM); break;
                        case FilterForItems.MADE_PUDDING: SelectableItemList.SetCraftButtonCookingSprite(PickupType.MADE_PUDDING); break;
                        case FilterForItems.MADE_STEW: SelectableItemList.SetCraftButtonCookingSprite(PickupType.MADE_STEW); break;
                        case FilterForItems.MADE_SOUP: SelectableItemList.SetCraftButtonCookingSprite(PickupType.MADE_SOUP); break;
                        case FilterForItems.MADE_BREAD: SelectableItemList.SetCraftButtonCookingSprite(PickupType.MADE_BREAD); break;
                        case FilterForItems.MADE_SANDWICH: SelectableItemList.SetCraftButtonCookingSprite(PickupType.MADE_SANDWICH); break;
                        // Any competition filter not listed falls back to the pie sprite.
                        default: SelectableItemList.SetCraftButtonCookingSprite(PickupType.MADE_PIES); break;
                    }
                    // Entries already submitted are placed back into the slots; entries past the
                    // regular slots came from the bowl, egg in its first slot and wheat in its second.
                    for (int i = 0; i < activeCompetition.CurrentPlayerEntries.Count; i++)
                    {
                        PickupableObject entry = activeCompetition.CurrentPlayerEntries[i];
                        if (i < SelectableItemList.items.Count)
                            SelectableItemList.items[i].SetPickupableObject(entry);
                        else
                            SelectableItemList.itemsEggAndFlour[entry.UniqueID == (int)PickupType.INGR_EGG ? 0 : 1].SetPickupableObject(entry);
                    }
                    // A separate exit hint closes every open root at once.
                    miniCentralItemInfo = new MiniCentralItemInfo(this, new Point(0, -12), false).Align(Aligns.BottomRight) as MiniCentralItemInfo;
                    UI_ControlHint Close = new UI_ControlHint(Root, Corners.BottomLeft, "UI_Exit", UIManagerBase.Actions.Cancel, null);
                    Close.Activated += Root.Manager.RequestCloseAllRoots;
                    break;
            }
            // A plain title is used only when text is given and no three-slice title was
            // requested.
            if (title != null && title != "" && !threeSliceTitle)
            {
                // The label is created without a parent first so its rendered width is known
                // before the cover-up background is sized to it.
                UILabel titleLabel = (new UILabel(null, title, new Point(0, -12), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Header_InventorySheet, false)).Align(Aligns.TopMiddle) as UILabel;
                // The title plate is 16 pixels wider than the text and sits 26 pixels above the
                // background's top edge.
                UIElementBase coverUp = (new UINineSlice(inventoryBackground, UINineSlice.Types.Inventory_Properties, new Rectangle(0, -26, titleLabel.RenderedWidth + 16, 24), scrollBar: ScrollBar.Styles.Inventory)).Align(Aligns.TopMiddle);
                titleLabel.SetParent(coverUp);
            }

            // Closing clears any d-pad highlight on the player and re-enables the hotbar, which
            // InteractMode may have disabled.
            OnClose += () =>
            {
                GameStatePlayGame.player.HighlightForDpad = HighlightingDpad.None;
                if (PCHotbar != null) PCHotbar.Disabled = DisabledValues.None;
            };
            // Subscribed before GreyOutUnusable, so each filter change settles grid or list view
            // first and then the darkening.
            ObjectGrid.OnFiltered += UpdateListView;
            
            if (configuration == Configurations.Generic)
            {
                ObjectGrid.OnFiltered += GreyOutUnusable;
            }
        }

        /// <summary>
        /// Clears all colour overrides, then darkens each filtered item whose interact mode is
        /// None. Because InteractMode also sets hint texts and hotbar state, those are left
        /// reflecting the last item checked until the next hover change.
        /// </summary>
        void GreyOutUnusable()
        {
            ObjectGrid.ResetColorOverrides();
            foreach (var obj in ObjectGrid.FilteredContents)
            {
                if (InteractMode(obj, false) == InteractModes.None)
                {
                    ObjectGrid.AddColorOverride(obj.PickupableObject.UniqueID, UIGridBase.Colors.DarkenedSprite);
                }
            }
        }

        /// <summary>
        /// Stores the gifting target used by PickupPressed and fills the NPC sheet with birthday,
        /// likes and dislikes. Requires the NPCGifting layout, since npcGiftSheet is only created
        /// there.
        /// </summary>
        public void SetGiftNPC(ScriptSim_NPC sim, Gifting gifting)
        {
            this.gifting = gifting;

            new UILabel(npcGiftSheet, TextManager.Get("UI_Stats_Birthday"), new Point(0, 8), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.LargeTitleWord, true);
            new UILabel(npcGiftSheet, NPCInfoManager.GetBirthdate(sim.NPCInfoPreset), new Point(0, 24), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.LargeTitleWord);

            LikesDislikesDisplay likesList = (new LikesDislikesDisplay(npcGiftSheet, new Point(0, 46), LikesDislikesDisplay.Types.Likes, false, false)).Align(Aligns.TopMiddle) as LikesDislikesDisplay;
            likesList.SetSim(sim);
            // Each likes and dislikes display gets this inventory as well as the NPC.
            likesList.SetInventory(this);
            LikesDislikesDisplay dislikesList = (new LikesDislikesDisplay(npcGiftSheet, new Point(0, 110), LikesDislikesDisplay.Types.Dislikes, false, false)).Align(Aligns.TopMiddle) as LikesDislikesDisplay;
            dislikesList.SetSim(sim);
            dislikesList.SetInventory(this);
        }

        /// <summary>
        /// Sets the gifting target without the NPC sheet, for offering bowls, shop stalls and
        /// similar layouts.
        /// </summary>
        public void SetGeneralGifting(Gifting gifting)
        {
            this.gifting = gifting;
        }

        /// <summary>
        /// Searches every top tab and each of its side filters in order, applying each filter to
        /// the grid and scanning the filtered contents, until the object is found. A match is
        /// either the same UniqueID or, for bottled items, a bottle holding the same contents. On
        /// success the matching tabs are selected and the item is selected in the grid; on failure
        /// the filter that was active before the search is restored. Requires the tabs from
        /// AddMainInventoryTabs.
        /// </summary>
        public bool LocateObject(PickupableObject obj)
        {
            int oldTopTab = topTabs.CurrentPanelId;
            int oldSideTab = sideTabs.CurrentPanelId;

            int topTab = 0, sideTab = 0; bool found = false;
            // Non-null only when the id names bottle contents; it lets a bottle that holds those
            // contents count as a match.
            BottleContent? bottleContent = ItemContainer.GetBottleContentFromUniqueId(obj.UniqueID);
            for (topTab = 0; topTab < topTabs.Count; topTab++)
            {
                string key = topTabs.GetKey(topTab);
                for (sideTab = 0; sideTab < Filters[key].Count; sideTab++)
                {
                    ObjectGrid.SetInventoryFilter(Filters[key][sideTab], true);
                    foreach (var content in ObjectGrid.FilteredContents)
                    {
                        if (content.PickupableObject.UniqueID == obj.UniqueID)
                        { found = true; ObjectGrid.SelectObject(content.PickupableObject); break; }
                        else if (bottleContent != null)
                        {
                            if (content.PickupableObject.bottle?.contents == bottleContent)
                            { found = true; ObjectGrid.SelectObject(content.PickupableObject); break; }
                        }
                    }
                    // Both loops break as soon as a match is found, so topTab and sideTab keep the
                    // indices of the first match.
                    if (found)
                        break;
                }
                if (found)
                    break;
            }

            if (found)
            {
                // The top tab runs its action at once, which rebuilds the side tabs; the side tab
                // is then selected without running its action, so the filter set during the search
                // stays in place.
                topTabs.SelectPanelOrTab(topTab, false, true, TabbedPanels.RunActions.Immediately);
                sideTabs.SelectPanelOrTab(sideTab, false, true, TabbedPanels.RunActions.Never);
                return true;
            }
            else
            {
                // Restores the filter the grid had before the search.
                ObjectGrid.SetInventoryFilter(Filters[topTabs.GetKey(oldTopTab)][oldSideTab], true, false, true);
                return false;
            }
        }

        /// <summary>
        /// Pass null to go back to the configuration's own press handling.
        /// </summary>
        public void OverrideClickAction(UIPickupableObject.ClickAction action)
        {
            overridePressed = action;
        }

        /// <summary>
        /// Runs after every grid filter change. Collections, Proverbs and Books use the list view
        /// except for the INSECT and KEY_ITEMS side tabs; all other tabs use the grid. When the
        /// list view is showing it refreshes its entries for recipes, books or ordinary items.
        /// Without top tabs the view is left as it is and only the list view's visibility is
        /// checked.
        /// </summary>
        void UpdateListView()
        {
            bool toggle = false;
            if (topTabs != null)
            {
                toggle = false;
                switch (topTabs.CurrentPanelKey)
                {
                    case "Collections":
                    case "Proverbs":
                    case "Books":
                        if (sideTabs.CurrentPanelKey == "INSECT" || sideTabs.CurrentPanelKey == "KEY_ITEMS")
                            SetGridOrListView(false);
                        else
                            SetGridOrListView(true);
                        break;
                    default:
                        SetGridOrListView(false);
                        break;
                }
            }
            // toggle ends up true only when the list view is visible, whatever the branch above
            // chose.
            if (listView?.Visible == true)
            {
                toggle = true;
                switch (sideTabs.CurrentPanelKey)
                {
                    case "RECIPE": listView.UpdateItems(InventoryListView.Types.Recipe); break;
                    case "BOOK_USEFUL":
                    case "BOOK_NONSENSE":
                    case "BOOK_LORE": listView.UpdateItems(InventoryListView.Types.Book); break;
                    default: listView.UpdateItems(InventoryListView.Types.Normal); break;
                }
            }

            // Switching view rebuilds the selectable items, so cursor selection is moved to the
            // nearest one; it is skipped when the view did not change.
            if (previousViewWasListView != toggle)
                Root.SelectItemClosestToCursor(false);

            previousViewWasListView = toggle;
        }

        /// <summary>
        /// Swaps grid and list view by visibility and by parent: the visible one is attached to the
        /// shared parent and the hidden one is detached with a null parent. The list view is
        /// created the first time it is needed and reused after that. Calls that would not change
        /// the current view do nothing.
        /// </summary>
        void SetGridOrListView(bool toListView)
        {
            if (ObjectGrid.Visible && toListView)
            {
                ObjectGrid.Visible = false;
                // The scroll bar is switched to manual visibility so hiding it here sticks while
                // the grid is detached.
                ObjectGrid.scrollBar.ManuallySetVisibility = true;
                ObjectGrid.scrollBar.Visible = false;
                if (listView == null)
                    listView = new InventoryListView(ObjectGrid.Parent, new Point(0, 2), ObjectGrid);
                listView.Visible = true;
                listView.SetParent(ObjectGrid.Parent);
                ObjectGrid.SetParent(null);
            }
            else if (!ObjectGrid.Visible && !toListView && listView != null)
            {
                ObjectGrid.Visible = true;
                ObjectGrid.scrollBar.ManuallySetVisibility = true;
                ObjectGrid.scrollBar.Visible = true;
                ObjectGrid.SetParent(listView.Parent);
                listView.Visible = false;
                listView.SetParent(null);
            }
        }

        /// <summary>
        /// Chooses what pressing the item would do and sets the gamepad hint texts and hotbar state
        /// to match. Food becomes Eat; items that fit a slot become Equip for tools and weapons,
        /// Use for usable items and Hold otherwise; other usable items become Use; everything else
        /// is None and disables the hotbar. A hidden grid or a null item gives None with no side
        /// effects.
        /// </summary>
        InteractModes InteractMode(UIPickupableObject obj, bool andSetTexts)
        {
            InteractModes result = InteractModes.None;
            if (ObjectGrid.Visible && obj != null)
            {
                if (obj.PickupableObject.IsFood())
                {
                    // Food shows Eat on the main button and Hold on the alt button.
                    gamepadMain?.SetText(TextManager.Get("UI_Eat"));
                    gamepadAlt?.SetText(TextManager.Get("UI_Hold"));
                    if (PCHotbar != null) PCHotbar.Disabled = DisabledValues.None;
                    result = InteractModes.Eat;
                }
                else if (obj.PickupableObject.CanGoInSlot)
                {
                    if (PCHotbar != null) PCHotbar.Disabled = DisabledValues.None;
                    switch (obj.PickupableObject.instancePickupType)
                    {
                        case PickupType.TOOLS:
                        case PickupType.WEAPON_MELEE:
                        case PickupType.WEAPON_RANGED:
                            gamepadAlt?.SetText(TextManager.Get("UI_Equip"));
                            result = InteractModes.Equip;
                            break;
                        case PickupType.USABLE_ITEM:
                            gamepadAlt?.SetText(TextManager.Get("UI_Use"));
                            result = InteractModes.Use;
                            break;
                        default:
                            gamepadAlt?.SetText(TextManager.Get("UI_Hold"));
                            result = InteractModes.Hold;
                            break;
                    }
                }
                else
                {
                    // Usable items that cannot go in a slot only get the main Use hint; the alt
                    // hint keeps its previous text.
                    if (obj.PickupableObject.instancePickupType == PickupType.USABLE_ITEM)
                    {
                        result = InteractModes.Use;
                        gamepadMain?.SetText(TextManager.Get("UI_Use"));
                    }
                    else
                    {
                        result = InteractModes.None;
                        if (PCHotbar != null) PCHotbar.Disabled = DisabledValues.All;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Hover handler that caches the mode so Update and PickupPressed don't recompute it.
        /// </summary>
        void UpdateEquipText()
        {
            interactMode = InteractMode(ObjectGrid.Hovered, true);
        }

        /// <summary>
        /// Each frame: sets gamepad hint visibility from the cached interact mode, and animates the
        /// dragged item while the mouse button is held. Hints are hidden when the last input was
        /// not a controller or nothing is hovered.
        /// </summary>
        protected override void Update()
        {
            if (gamepadMain != null)
            {
                if (!BaseGame.LastUsedController || ObjectGrid.Hovered == null)
                {
                    gamepadMain.Visible = false;
                    gamepadAlt.Visible = false;
                }
                else
                {
                    switch (interactMode)
                    {
                        case InteractModes.Eat:
                        case InteractModes.Use:
                            gamepadMain.Visible = true;
                            // Eat and Use show the alt Hold hint only if the hovered item can go
                            // in a slot.
                            gamepadAlt.Visible = ObjectGrid.Hovered.PickupableObject.CanGoInSlot;
                            break;
                        case InteractModes.Equip:
                            gamepadMain.Visible = false;
                            gamepadAlt.Visible = true;
                            break;
                        case InteractModes.Hold:
                            gamepadMain.Visible = false;
                            gamepadAlt.Visible = true;
                            break;
                        default:
                            gamepadMain.Visible = false;
                            gamepadAlt.Visible = false;
                            break;
                    }
                }
            }

            // The drag only animates while this inventory's root is on top; otherwise the drag
            // copy is left as it is.
            if (dragObject?.PickupableObject != null)
            {
                if (Root.IsCurrentRootOrOverlay)
                {
                    dragObject.Visible = true;
                    if (PCHotbar != null)
                    {
                        // The hotbar is told whether the button is up so it can take the item on
                        // release.
                        PCHotbar.TestDragItemOver(dragObject.PickupableObject, !MouseLeftButtonPressed);
                    }

                    // Releasing the mouse ends the drag: the drag copy loses its item and the grid
                    // is clickable again.
                    if (!Root.MouseLeftButtonPressed)
                    {
                        dragObject.PickupableObject = null;
                        ObjectGrid.Disabled = DisabledValues.None;
                        return;
                    }

                    // The lerp rises by 0.1 per update, so the item reaches the cursor after 10
                    // updates.
                    dragItemLerp = Math.Min(1, dragItemLerp + 0.1f);
                    // Eases from the grid press point to 24 pixels up-left of the cursor, which
                    // places the 32-pixel-offset image roughly under the cursor.
                    dragObject.Offset.Location = Vector2.SmoothStep(ObjectGrid.LastMouseDown.Position.Location.ToVector2(), (Root.MousePosition + new Point(-24)).ToVector2(), dragItemLerp).ToPoint();
                    // Adds an arc: at lerp 0.5, sin(-pi/2) gives -16, lifting the item 16 pixels;
                    // at 0 and 1 the lift is 0.
                    dragObject.Offset.Y += (int)(Math.Sin(dragItemLerp * -MathHelper.Pi) * 16);
                    dragObject.UpdatePosition(true);
                }
            }
            else if (dragObject != null && dragObject.Visible)
                dragObject.Visible = false;
        }

        /// <summary>
        /// Drag progress from 0 to 1; reset by BeginDrag and advanced by Update.
        /// </summary>
        float dragItemLerp = 0;
        /// <summary>
        /// Grid drag handler, wired only in the Generic layout. Items that cannot go in a slot are
        /// ignored. The grid stops taking clicks until Update sees the mouse released.
        /// </summary>
        public void BeginDrag(PickupableObject pickupable)
        {
            if (!pickupable.CanGoInSlot)
                return;

            if (dragObject == null)
            {
                dragObject = new UIPickupableObject(Root, pickupable, UIPickupableObject.Features.None, null, new Point(-32))
                {
                    DrawStars = false,
                    DrawQuantity = UIPickupableObject.NumberModes.None,
                    LockCustomColor = Color.Black
                };
                dragObject2 = new UIPickupableObject(dragObject, pickupable, UIPickupableObject.Features.None, null, new Point(0, -1))
                {
                    DrawStars = false,
                    DrawQuantity = UIPickupableObject.NumberModes.None,
                    LockCustomColor = Color.White
                };
            }
            ObjectGrid.Disabled = DisabledValues.Clickable;
            dragItemLerp = 0;
            dragObject.PickupableObject = pickupable;
            dragObject2.PickupableObject = pickupable;
        }

        /// <summary>
        /// Builds the top tab row, adding a tab only when at least one known item matches both that
        /// tab's filters and the grid's master filter; Books is added without that check. Side tabs
        /// start empty and are filled when a top tab's action runs, for example through SetTabs.
        /// Gift mode also drops the side tabs 12 pixels higher.
        /// </summary>
        public void AddMainInventoryTabs(AddTabsModes mode)
        {
            // Gifting trims up this list :(
            topTabs = new TabbedPanels(this, new Point(-19, -19), TabbedPanels.Styles.Top);

            if (CouldTabContainItems("Food"))
                topTabs.AddTabWithoutPanel("Food", "food", TextManager.Get("UI_Inventory_Food"), () => { SelectedMainInventoryTab("Food"); }, TabbedPanels.SideColors.Green);
            if (CouldTabContainItems("Items"))
                topTabs.AddTabWithoutPanel("Items", "items", TextManager.Get("UI_Inventory_Items"), () => { SelectedMainInventoryTab("Items"); }, TabbedPanels.SideColors.Green);
            if (CouldTabContainItems("Equipment"))
                topTabs.AddTabWithoutPanel("Equipment", "toolstop", TextManager.Get("UI_Inventory_Equipment"), () => { SelectedMainInventoryTab("Equipment"); }, TabbedPanels.SideColors.Green);
            if (mode == AddTabsModes.All)
            {
                if (CouldTabContainItems("Collections"))
                    topTabs.AddTabWithoutPanel("Collections", "collectables", TextManager.Get("UI_Inventory_Collections"), () => { SelectedMainInventoryTab("Collections"); }, TabbedPanels.SideColors.Green);
                if (CouldTabContainItems("Proverbs"))
                    topTabs.AddTabWithoutPanel("Proverbs", "proverbs", TextManager.Get("UI_Inventory_Proverb"), () => { SelectedMainInventoryTab("Proverbs", true); }, TabbedPanels.SideColors.Green);
                topTabs.AddTabWithoutPanel("Books", "books", TextManager.Get("UI_Inventory_Books"), () => { SelectedMainInventoryTab("Books"); }, TabbedPanels.SideColors.Green);
            }

            sideTabs = new TabbedPanels(this, new Point(-20, mode == AddTabsModes.Gift ? -12 : 0), TabbedPanels.Styles.Side);

            // Pushed behind the panel so the tabs appear to stick out from under it.
            SendChildToBack(sideTabs);
        }

        /// <summary>
        /// Restores a TabSaveData point: the top tab is selected first, the side tabs are rebuilt
        /// for it, and only then is the side tab chosen, so the Y index refers to the rebuilt list.
        /// Selecting the side tab runs its action, which applies its filter.
        /// </summary>
        public void SetTabs(Point tabData)
        {
            topTabs.SelectPanelOrTab(tabData.X, false, false, TabbedPanels.RunActions.Immediately);
            SetSideTabs(sideTabs, Filters[topTabs.CurrentPanelKey], ObjectGrid, threeSliceTitle, topTabs.CurrentPanelKey.Contains("Proverbs"), this);
            sideTabs.SelectPanelOrTab(tabData.Y, false, false, TabbedPanels.RunActions.Immediately);
        }

        bool CouldTabContainItems(string tab)
        {
            // Returns true on the first item of the full item lookup that passes both the filter
            // and the master filter; the worst case checks every filter against every item.
            List<FilterForItems> filters = Filters[tab];
            foreach (FilterForItems filter in filters)
                foreach (var pair in LootManager.FullItemLookup)
                    if (Component_Inventory.MatchesFilter(pair.Value, filter, false) && Component_Inventory.MatchesFilter(pair.Value, ObjectGrid.MasterFilter, false))
                        return true;
            return false;
        }
        /// <summary>
        /// Same test as CouldTabContainItems for a single filter; static so SetSideTabs can call it
        /// without an inventory.
        /// </summary>
        static bool CouldFilterTabContainItems(FilterForItems filter, UI_ObjectGrid objectGrid)
        {
            foreach (var pair in LootManager.FullItemLookup)
                if (Component_Inventory.MatchesFilter(pair.Value, filter, false) && Component_Inventory.MatchesFilter(pair.Value, objectGrid.MasterFilter, false))
                    return true;
            return false;
        }

        public void SelectedMainInventoryTab(string tab, bool proverbs = false)
        {
            SetSideTabs(sideTabs, Filters[tab], ObjectGrid, threeSliceTitle, proverbs, this);
        }

        /// <summary>
        /// Static so other screens can fill their own side tabs; inventory is optional and, when
        /// given, its list view state is refreshed first. A filter gets a tab when the list view is
        /// showing or when some item could match it. Each tab's key is the filter's enum name,
        /// which UpdateListView compares against ("INSECT", "RECIPE" and so on). Pressing a tab
        /// sets the grid filter and, if a title bar exists, its text.
        /// </summary>
        public static void SetSideTabs(TabbedPanels sideTabs, List<FilterForItems> filters, UI_ObjectGrid objectGrid, ThreeSlice threeSliceTitle, bool proverbs = false, UIInventory inventory = null)
        {
            sideTabs.Clear();
            inventory?.UpdateListView();

            foreach (FilterForItems filter in filters)
                if ((inventory != null && inventory.listView != null && inventory.listView.Visible) || CouldFilterTabContainItems(filter, objectGrid))
                {
                    string key = filter.ToString(), spriteKey = "testfish", title = "Inventory";
                    TabbedPanels.SideColors color = TabbedPanels.SideColors.Green;
                    
                    switch (filter)
                    {
                        case FilterForItems.FRUITNVEG: spriteKey = "veg"; title = TextManager.Get("UI_Inventory_FruitVeg"); color = TabbedPanels.SideColors.Orange; break;
                        case FilterForItems.FISH: spriteKey = "fish"; title = TextManager.Get("UI_Inventory_Fish"); color = TabbedPanels.SideColors.Blue; break;
                        case FilterForItems.HERBS: spriteKey = "herbs"; title = TextManager.Get("UI_Inventory_Herbs"); break;
                        case FilterForItems.COOKED: spriteKey = "cooked"; title = TextManager.Get("UI_Inventory_CookedFood"); color = TabbedPanels.SideColors.Red; break;

                        case FilterForItems.TOOLS: spriteKey = "tools"; title = TextManager.Get("UI_Inventory_Tools"); color = TabbedPanels.SideColors.Orange; break;
                        case FilterForItems.JARS: spriteKey = "containers"; title = TextManager.Get("UI_Inventory_Containers"); color = TabbedPanels.SideColors.Blue; break;
                        case FilterForItems.WEAPONS: spriteKey = "weapons"; title = TextManager.Get("UI_Inventory_Weapons"); color = TabbedPanels.SideColors.Green; break;
                        case FilterForItems.ARCANE: spriteKey = "arcane"; title = TextManager.Get("UI_Inventory_Arcane"); color = TabbedPanels.SideColors.Red; break;

                        case FilterForItems.SEEDS: spriteKey = "seeds"; title = TextManager.Get("UI_Inventory_Seeds"); color = TabbedPanels.SideColors.Orange; break;
                        case FilterForItems.FLOWERS: spriteKey = "flowers"; title = TextManager.Get("UI_Inventory_Flowers"); color = TabbedPanels.SideColors.Purple; break;
                        case FilterForItems.GIFTS: spriteKey = "gifts"; title = TextManager.Get("UI_Inventory_Gifts"); color = TabbedPanels.SideColors.Blue; break;
                        case FilterForItems.APOTH_ALL: spriteKey = "apothecary"; title = TextManager.Get("UI_Inventory_Apothecary"); color = TabbedPanels.SideColors.Green; break;
                        case FilterForItems.MONSTER: spriteKey = "monster"; title = TextManager.Get("UI_Inventory_MonsterParts"); color = TabbedPanels.SideColors.Red; break;

                        case FilterForItems.KEY_ITEMS: spriteKey = "keyitems"; title = TextManager.Get("UI_Inventory_KeyItems"); color = TabbedPanels.SideColors.Orange; break;
                        case FilterForItems.RECIPE: spriteKey = "recipes"; title = TextManager.Get("UI_Inventory_Recipes"); color = TabbedPanels.SideColors.Blue; break;
                        case FilterForItems.INSECT: spriteKey = "bugs"; title = TextManager.Get("UI_Inventory_Insects"); color = TabbedPanels.SideColors.Green; break;

                        case FilterForItems.BOOK_LORE: spriteKey = "lore"; title = TextManager.Get("UI_Inventory_LoreBooks"); color = TabbedPanels.SideColors.Orange; break;
                        case FilterForItems.BOOK_USEFUL: spriteKey = "exclamation"; title = TextManager.Get("UI_Inventory_UsefulBooks"); color = TabbedPanels.SideColors.Blue; break;
                        case FilterForItems.BOOK_NONSENSE: spriteKey = "question"; title = TextManager.Get("UI_Inventory_NonsenseBooks"); color = TabbedPanels.SideColors.Green; break;

                        // Filters without their own icon, such as the OTHER_* groups, share the
                        // white "misc" tab.
                        default: spriteKey = "misc"; title = TextManager.Get("UI_Inventory_Miscellaneous"); color = TabbedPanels.SideColors.White; break;
                    }

                    // The lambda captures this iteration's filter and title, so each tab keeps its
                    // own values.
                    sideTabs.AddTabWithoutPanel(key, spriteKey, key, () =>
                    {
                        objectGrid.SetInventoryFilter(filter, true, proverbs, true);
                        threeSliceTitle?.SetText(title);
                    }, color);
                }
            // Tab animation runs once after all tabs are added.
            sideTabs.AnimateTabs();
        }

        /// <summary>
        /// Hides the grid block only; cards, sheets and the slot list stay visible.
        /// </summary>
        public void HideAllButRecipeCard()
        {
            mainInventoryParts.Visible = false;
        }

        /// <summary>
        /// Toggles between apothecary ingredients and storage. Ingredients shows the recipe cards,
        /// the crafting filter, the plain background, the handles and the recipe-book hint; storage
        /// hides them and shows cure results on a wooden background. The grid and bottom strip
        /// slide in again after each switch. Requires inventoryBottom, which both apothecary
        /// layouts create.
        /// </summary>
        void SwitchWithStorage()
        {
            Configuration = Configuration == Configurations.ApothecaryIngredients ? Configurations.ApothecaryStorage : Configurations.ApothecaryIngredients;

            if (Configuration == Configurations.ApothecaryIngredients)
            {
                CardList.AnimateIn(AnimationTypes.FadeScale, 1f, 8f, 0, false);
            }
            else
            {
                CardList.AnimateOut(AnimationTypes.FadeScale, 2f, -8f);
            }
            // The second argument is true only for storage.
            ObjectGrid.SetInventoryFilter(Configuration == Configurations.ApothecaryIngredients ? FilterForItems.APOTH_CRAFTING : FilterForItems.APOTH_CURE_RESULTS, Configuration == Configurations.ApothecaryStorage, false, true);
            inventoryBackground.SetType(Configuration == Configurations.ApothecaryIngredients ? UINineSlice.Types.Inventory : UINineSlice.Types.Inventory_Wooden, ScrollBar.Styles.Inventory);

            mainInventoryParts.AnimateIn(AnimationTypes.Slide, 1f, 0.5f, 0, false);
            inventoryBottom.AnimateIn(AnimationTypes.Slide, 1f, 0.5f, 0, false);
            if (apothHandleInventoryParts != null)
                apothHandleInventoryParts.Visible = Configuration == Configurations.ApothecaryIngredients;
            if (openRecipeBook != null)
                openRecipeBook.Visible = Configuration == Configurations.ApothecaryIngredients;
            inventoryBottom.Visible = Configuration == Configurations.ApothecaryIngredients;
        }

        /// <summary>
        /// Opens the recipe-trait filter panel in a new root and lets the cards take normal
        /// colouring while it is on top; ReturnFromDeeperRootB locks the colours again.
        /// </summary>
        void OpenFilterWindow()
        {
            InventoryFilterPanel filterPanel = new InventoryFilterPanel(Manager.AddNewRoot(), this, InventoryFilterPanel.FilterPanelModes.RecipeTraits);
            if (NoteCard != null)
                NoteCard.LockColorToWhite = false;
            CardList.LockColorToWhite = false;
        }

        /// <summary>
        /// Runs once the element tree exists, since Root is needed to set the world blur.
        /// </summary>
        public override void InitAfterHierachyCreated()
        {
            Root.BlurGameWorld = Blurer.Modes.Standard;
        }

        /// <summary>
        /// An item passes when its star rating equals the active star filter (or no star filter is
        /// set) and it matches at least one of the grid's inventory filters. An empty inventory
        /// filter list always gives false.
        /// </summary>
        public bool DoesItemMatchFilters(UIPickupableObject obj)
        {
            if (StarFilter != UI_ObjectGrid.StarFilters.NONE && obj.PickupableObject.StarRating != (int)StarFilter)
                return false;

            bool found = false;
            foreach (FilterForItems filter in InventoryFilter)
            {
                if (Component_Inventory.MatchesFilter(obj.PickupableObject, filter, false))
                    found = true;
            }

            return found;
        }

        /// <summary>
        /// Gamepad alt action: equips the item and closes every root. Returns false for a null item
        /// or one with no quantity left.
        /// </summary>
        private bool AltPressed(UIPickupableObject obj)
        {
            if (obj == null)
                return false;
            if (obj.Quantity > 0)
            {
                ObjectGrid.GamepadEquip(obj.PickupableObject);
                Manager.RequestCloseAllRoots();
                return true;
            }
            return false;
        }

        bool PickupPressed(UIPickupableObject obj)
        {
            return PickupPressed(obj, false);
        }
        /// <summary>
        /// Press handling in priority order: an override action, then a linked item box, then the
        /// configuration. A true result means the press was handled. When the item ring root is on
        /// top, closing requests close two roots so both the ring and the inventory go.
        /// gamepadAltMode is not read here.
        /// </summary>
        bool PickupPressed(UIPickupableObject obj, bool gamepadAltMode)
        {
            if (obj == null)
                return false;
            if (overridePressed != null)
            {
                // When the override handles the press, the inventory closes with the same
                // one-or-two-root rule as for an item box.
                bool handled = overridePressed(obj, false);
                if (handled)
                    Manager.RequestCloseRoot(UI_ObjectGrid.ItemRingRoot == Manager.CurrentRoot ? 2 : 1);
                return handled;
            }
            else if (itemBox != null && obj.Quantity > 0)
            {
                itemBox.SetItem(obj.PickupableObject, false, true);
                Manager.RequestCloseRoot(UI_ObjectGrid.ItemRingRoot == Manager.CurrentRoot ? 2 : 1);
                return true;
            }

            // True when the press came from the item ring root, tagged "ITEMRING"; that root is
            // closed before the chosen action runs.
            bool chosenEquip = Manager.CurrentRoot.Tag == "ITEMRING";
            switch (Configuration)
            {
                case Configurations.Generic:
                    {
                        // Generic presses on an empty stack do nothing but still report true.
                        if (obj.Quantity > 0)
                        {
                            switch (interactMode)
                            {
                                case InteractModes.Eat:
                                case InteractModes.Use:
                                    if (chosenEquip)
                                        Manager.RequestCloseRoot();

                                    // A controller uses the item straight away; mouse play opens a
                                    // popup with Eat or Use, plus Hold when the item fits a slot.
                                    if (BaseGame.LastUsedController)
                                    {
                                        UseAndRemove(obj.PickupableObject);
                                        Manager.RequestCloseAllRoots();
                                        return true;
                                    }
                                    else
                                    {
                                        PopUpUseObject(obj, true, interactMode == InteractModes.Eat ? "UI_Eat" : "UI_Use", obj.PickupableObject.CanGoInSlot);
                                        return !chosenEquip;
                                    }
                                case InteractModes.Hold:
                                    if (chosenEquip)
                                        Manager.RequestCloseRoot();

                                    if (BaseGame.LastUsedController)
                                    {
                                        // With a controller, Hold items show a cannot-use message
                                        // whose button equips the item and closes all roots.
                                        PopUpBoxPrefab.PopUpSimpleText("UI_Inventory_CannotUse", "UI_Hold", () => { ObjectGrid.GamepadEquip(obj.PickupableObject); Manager.RequestCloseAllRoots(); }, 0, ClickOutsideActions.Close, 180, obj.PickupableObject.DisplayName, null, true).AddCancelButton();
                                    }
                                    else
                                    {
                                        PopUpUseObject(obj, false, null, true);
                                    }
                                    return !chosenEquip;
                                case InteractModes.Equip:
                                    if (chosenEquip)
                                        Manager.RequestCloseRoot();

                                    if (BaseGame.LastUsedController)
                                    {
                                        PopUpBoxPrefab.PopUpSimpleText("UI_Inventory_CannotUse", "UI_Equip", () => { ObjectGrid.GamepadEquip(obj.PickupableObject); Manager.RequestCloseAllRoots(); }, 0, ClickOutsideActions.Close, 180, obj.PickupableObject.DisplayName, null, true).AddCancelButton();
                                        // Breaks out to the final return true of the Generic case.
                                        break;
                                    }
                                    else
                                    {
                                        // Mouse equip maps the item to a slot at once and closes
                                        // all roots.
                                        HoldObject(obj);
                                        Manager.RequestCloseAllRoots();
                                        return !chosenEquip;
                                    }
                                default:
                                    if (chosenEquip)
                                        Manager.RequestCloseRoot();
                                    // Items with no interact mode only show the cannot-use
                                    // message.
                                    PopUpBoxPrefab.PopUpSimpleText("UI_Inventory_CannotUse", null, null, 0, ClickOutsideActions.CloseRoot, 180, obj.PickupableObject.DisplayName, null, true);
                                    break;
                            }
                        }
                        return true;
                    }
                case Configurations.NPCGifting:
                case Configurations.OfferingBowl:
                case Configurations.ShopStall:
                {
                    if (obj.Quantity > 0)
                    {
                        // Gifts one of the pressed item at its star rating; the grid quantity goes
                        // down by one whether or not the gift succeeds. Requires SetGiftNPC or
                        // SetGeneralGifting to have set gifting.
                        bool success = gifting.Gift(obj.PickupableObject.UniqueID, obj.PickupableObject.StarRating);
                        ObjectGrid.UpdateQuantities(-1);
                        return success;
                    }
                    return false;
                }
                case Configurations.ApothecaryIngredients:
                case Configurations.Cooking:
                case Configurations.CompetitionCooking:
                {
                    // Moves the item into the crafting slot list. With no active card the
                    // inventory closes; from the item ring it also closes once the active card has
                    // all of this ingredient checked.
                    bool result = SelectableItemList.TransferObjects(obj, ObjectGrid.Hovered);        
                    if (CardList.ActiveCard == null)
                    {
                        Manager.RequestCloseRoot();
                    }
                    else
                    {
                        if (UI_ObjectGrid.ItemRingRoot == Manager.CurrentRoot && CardList.ActiveCard.HasCheckedAllOfIngredient(obj.PickupableObject.UniqueID))
                            Manager.RequestCloseRoot();
                    }
                    return result;
                }
                case Configurations.ApothecaryStorage:
                    {
                        // Storage items only work when the parent is an apothecary screen with a
                        // patient present, and then only if that screen accepts the item.
                        TopDownEditor.NewUI.Apothecary.Apothecary apothecary = Parent as TopDownEditor.NewUI.Apothecary.Apothecary;
                        return (apothecary != null && apothecary.HasPatient() && apothecary.UseStoredItem(obj.PickupableObject));
                    }
                case Configurations.Blacksmith:
                    {
                        return SelectableItemList.TransferObjects(obj, ObjectGrid.Hovered);
                    }
            }
            return false;
        }
        /// <summary>
        /// Maps the hovered grid item to the gamepad X button or, with mouse and keyboard, to PC
        /// slot 0, then closes the current root. The mapping uses ObjectGrid.Hovered rather than
        /// obj, so the hovered item must be the one pressed.
        /// </summary>
        void HoldObject(UIPickupableObject obj)
        {
            if (UIManagerBase.GamepadDisplayMode)
            {
                GameStatePlayGame.player.buttonSlots.SetNewMapping(Buttons.X,
                    GameStatePlayGame.player.buttonSlots.GetOrCreateMapping(ObjectGrid.Hovered.PickupableObject));
            }
            else
            {
                GameStatePlayGame.player.buttonSlots.SetPCMapping(0,
                    GameStatePlayGame.player.buttonSlots.GetOrCreateMapping(ObjectGrid.Hovered.PickupableObject), true);
            }
            Manager.RequestCloseRoot();
        }
        /// <summary>
        /// Shows a popup in a new root titled with the item's name: Hold on the select action, the
        /// given use verb on the alt action, and a cancel button. Both action buttons close all
        /// roots afterwards.
        /// </summary>
        void PopUpUseObject(UIPickupableObject obj, bool canUse, string useVerb, bool canHold)
        {
            PopUpBoxPrefab popup = new PopUpBoxPrefab(Manager.AddNewRoot(), "UI_Var", ClickOutsideActions.Close, true, UINineSlice.Types.Message_Generic, 320, obj.PickupableObject.DisplayName);
            if (canHold)
            {
                UI_ControlHint Hold = popup.AddButton("UI_Hold", () => { HoldObject(obj); Manager.RequestCloseAllRoots(); }, UIManagerBase.Actions.Select);
            }
            if (canUse)
            {
                UI_ControlHint Use = popup.AddButton(useVerb, () => { UseAndRemove(obj.PickupableObject); Manager.RequestCloseAllRoots(); }, UIManagerBase.Actions.UIAltAction);
            }
            popup.AddCancelButton();
        }
        /// <summary>
        /// Uses one item: the player reacts, one item with this id and rating is removed from the
        /// inventory, the object's count drops by one and the grid's shown quantity drops by one to
        /// match.
        /// </summary>
        void UseAndRemove(PickupableObject obj)
        {
            GameStatePlayGame.player.ReactToUse(obj, false);
            GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(obj.UniqueID, obj.StarRating);
            obj.Count--;
            ObjectGrid.UpdateQuantities(-1);
        }

        /// <summary>
        /// Adds a star rating filter bar 26 pixels above the grid, bound to ObjectGrid.
        /// </summary>
        void AddRatingFilter(Point gridOffset)
        {
            RatingFilter filter = new RatingFilter(mainInventoryParts, new Point(0, -26) + gridOffset, ObjectGrid) { HAlign = HAligns.Middle };
            filter.AnimateIn(AnimationTypes.FallDown);
        }

        /// <summary>
        /// Bounces only the grid block, leaving tabs, sheets and cards still.
        /// </summary>
        public void BounceMainInventoryParts(Vector2 velocity, float amount)
        {
            mainInventoryParts.Bounce(velocity, amount);
        }

        /// <summary>
        /// Replaces any existing bottom strip with the standard one and puts the offering-bowl
        /// sprite on it.
        /// </summary>
        public void AddOfferingBowlGraphic()
        {
            inventoryBottom = new ThreeSlice(this, "UI/ThreeSlice", "inventory_bottom", new Point(0, 66), 366, null).Align(Aligns.BottomRight);
            new UISprite(inventoryBottom, SpriteGroup, "offeringbowl", new Point(0, 38)).Align(Aligns.Center).AnimateIn(AnimationTypes.Slide);
        }

        /// <summary>
        /// Adds the apothecary handle and hooks, the order note card when an order is being served,
        /// a three-slot powder slot list, and the recipe-book hint in ingredients mode. Init calls
        /// this before switching to storage, so an apothecary opened in storage mode never gets the
        /// recipe-book hint.
        /// </summary>
        void AddApothecaryFeatures(BaseGame game, Point gridOffset)
        {
            UIElementBase handle = new UISprite(apothHandleInventoryParts, SpriteGroup, "handle_apothecary", new Point(0, -66) + gridOffset) { HAlign = HAligns.Middle, VAlign = VAligns.Top }.AnimateIn(AnimationTypes.Slide, 0.75f, 0.75f);

            UIElementBase hook1 = new UISprite(apothHandleInventoryParts, SpriteGroup, "handle_apothecary_hook", new Point(-97, -34) + gridOffset) { HAlign = HAligns.Middle, VAlign = VAligns.Top };
            // The two hooks sit 97 pixels either side of centre, under the handle.
            UIElementBase hook2 = new UISprite(apothHandleInventoryParts, SpriteGroup, "handle_apothecary_hook", new Point(97, -34) + gridOffset) { HAlign = HAligns.Middle, VAlign = VAligns.Top };

            if (LinkedShop?.ShopData?.currentlyServingOrder != null)
            {
                // The note card sits 4 pixels below the grid and is 256 wide; its text comes from
                // the order's symptoms for the apothecary on the current map.
                NoteCard = new NoteCard(this, new Point(0, ObjectGrid.Offset.Height + 4) + gridOffset, 256, 
                    LinkedShop.ShopData.currentlyServingOrder.GetSymptomInfoForNoteCard(GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Apothecary, GameStatePlayGame.GetCurrentMapID())));
            }
            if (NoteCard != null)
            {
                NoteCard.LockColorToWhite = true;
            }

            SelectableItemList = new SelectableItemList(this, new Point(346, -19) + gridOffset, 3, this, PickupType.MADE_POWDER, false, true);
            SelectableItemList.AnimateIn(AnimationTypes.Slide, 0.95f, 2f);

            if (Configuration == Configurations.ApothecaryIngredients)
            {
                openRecipeBook = new UI_ControlHint(Root, Corners.TopLeft, "UI_Inventory_Recipes", UIManagerBase.Actions.Journal, null);
                openRecipeBook.Activated += () =>
                {
                    OpenRecipeBook(ApothecaryRecipes.Types.Apothecary);
                };
            }
        }

        /// <summary>
        /// Adds the blacksmith top sprite behind the other apothecary-part children, and a
        /// single-slot list: ore on the left side when crafting, a mould on the right otherwise.
        /// This mirrors the 130-pixel panel shift in Init.
        /// </summary>
        void AddBlacksmithFeatures(Point gridOffset, FilterForItems filter)
        {
            UIElementBase handle = new UISprite(apothHandleInventoryParts, "UI_Blacksmith", "inventory_top", new Point(0, -81) + gridOffset).Align(Aligns.TopMiddle);
            handle.Parent.SendChildToBack(handle);

            if (filter == FilterForItems.BLACKSMITH_CRAFTING)
                SelectableItemList = new SelectableItemList(this, new Point(-57, -158), 1, this, PickupType.ORE, false, false);
            else
                SelectableItemList = new SelectableItemList(this, new Point(131, -158), 1, this, PickupType.MOULD, false, false);
            SelectableItemList.Align(Aligns.Center);
        }

        /// <summary>
        /// Adds the cooking handle, four straps at 128 and 152 pixels either side of centre, a
        /// three-slot bread slot list and a mini item info box.
        /// </summary>
        void AddCookingFeatures(BaseGame game, Point gridOffset)
        {
            UIElementBase handle = new UISprite(apothHandleInventoryParts, SpriteGroup, "handle_cooking", new Point(0, -77) + gridOffset) { HAlign = HAligns.Middle, VAlign = VAligns.Top };
            UIElementBase hook1 = new UISprite(apothHandleInventoryParts, SpriteGroup, "strap_cooking", new Point(-128, -43) + gridOffset) { HAlign = HAligns.Middle, VAlign = VAligns.Top };
            UIElementBase hook2 = new UISprite(apothHandleInventoryParts, SpriteGroup, "strap_cooking", new Point(128, -43) + gridOffset) { HAlign = HAligns.Middle, VAlign = VAligns.Top };

            UIElementBase hook3 = new UISprite(apothHandleInventoryParts, SpriteGroup, "strap_cooking", new Point(-152, -43) + gridOffset) { HAlign = HAligns.Middle, VAlign = VAligns.Top };
            UIElementBase hook4 = new UISprite(apothHandleInventoryParts, SpriteGroup, "strap_cooking", new Point(152, -43) + gridOffset) { HAlign = HAligns.Middle, VAlign = VAligns.Top };

            SelectableItemList = new SelectableItemList(this, new Point(346, -19) + gridOffset, 3, this, PickupType.MADE_BREAD, false, true);
            SelectableItemList.AnimateIn(AnimationTypes.Slide, 0.95f, 2f);
            miniCentralItemInfo = new MiniCentralItemInfo(this, new Point(0, 8), false).Align(Aligns.BottomRight) as MiniCentralItemInfo;
        }

        /// <summary>
        /// Undoes the 42-pixel note card shift made when the recipe book opened.
        /// </summary>
        protected override void PrepareToReturnFromDeeperRootB()
        {
            NoteCard?.Move(Vector2.Zero);
        }
        /// <summary>
        /// Flushes main-layer label text queued during the children's draw, tinted with the panel's
        /// draw colour.
        /// </summary>
        protected override void AfterChildrenDraw(BaseGame game, Color color)
        {
            UILabel.RenderQueuedText(game, UILabel.TextLayer.Main, tint: color);
        }
        /// <summary>
        /// Restores the colour locks that OpenFilterWindow cleared while another root was on top.
        /// </summary>
        protected override void ReturnFromDeeperRootB()
        {
            if (NoteCard != null)
            {
                NoteCard.LockColorToWhite = true;
            }
            CardList.LockColorToWhite = Configuration == Configurations.Cooking;
        }

        /// <summary>
        /// Builds the recipe book root on the first call and pushes it on every call, so type,
        /// secondaryType and specialMode only take effect the first time. The note card moves 42
        /// pixels down while the book is open and moves back in PrepareToReturnFromDeeperRootB.
        /// </summary>
        public void OpenRecipeBook(ApothecaryRecipes.Types type, int? secondaryType = null, TopDownEditor.NewUI.Apothecary.Apothecary.SpecialModes specialMode = TopDownEditor.NewUI.Apothecary.Apothecary.SpecialModes.Normal)
        {
            if (recipeBookRoot == null)
            {
                recipeBookRoot = new UIRoot(game, UIRoot.Types.CompleteMenu, true, true);
                int yOffset = 0, topScrollBoxOffset;
                switch (type)
                {
                    // The cooking book sits 80 pixels lower and adds a help hint that shows a
                    // book's full text in a scrolling popup.
                    case ApothecaryRecipes.Types.Cooking:
                        yOffset = 80;
                        UI_ControlHint Close2 = new UI_ControlHint(recipeBookRoot, Corners.BottomLeft, "UI_Exit", UIManagerBase.Actions.Cancel, null);
                        Close2.Activated += Root.Manager.RequestCloseAllRoots;
                        UI_ControlHint ShowRules = new UI_ControlHint(recipeBookRoot, Corners.BottomLeft, "UI_Help", UIManagerBase.Actions.Help, null);
                        ShowRules.Activated += () =>
                        {
                            PopUpBoxPrefab.PopUpScrollingText(BookManager.Books[86].GetWholeText());
                        };
                        topScrollBoxOffset = 8;
                        break;
                    default:
                        yOffset = 0;
                        UI_ControlHint Close = new UI_ControlHint(recipeBookRoot, Corners.BottomLeft, "UI_Exit", UIManagerBase.Actions.Cancel, null);
                        Close.Activated += Root.Manager.RequestCloseAllRoots;
                        // The book's top scroll box is raised 24 pixels when a note card is
                        // present and otherwise uses 8.
                        topScrollBoxOffset = NoteCard == null ? 8 : -24;
                        break;
                }
                ApothecaryRecipes recipes = new ApothecaryRecipes(recipeBookRoot, type, secondaryType, yOffset, topScrollBoxOffset, this, false, specialMode) { HAlign = HAligns.Middle, VAlign = VAligns.Middle };
            }
            NoteCard?.Move(new Vector2(0, 42));
            // Pushes the root whether it was just built or reused.
            Manager.AddRoot(recipeBookRoot);
        }
        /// <summary>
        /// Toggles the trait filter. When none is set and the active card is a recipe card, the
        /// grid is filtered to that recipe's traits and the button offers to clear it. When one is
        /// set, the filter is cleared and the button label reset. With no recipe card active,
        /// nothing changes.
        /// </summary>
        internal void FilterRecipeTraits()
        {
            if (ObjectGrid.TraitFilter.Count == 0)
            {
                if (CardList.ActiveCard != null && CardList.ActiveCard is InventoryCard_Recipe)
                {
                    InventoryCard_Recipe card = CardList.ActiveCard as InventoryCard_Recipe;
                    ObjectGrid.SetTraitFilter(card.Traits);
                    filterButton.SetText(TextManager.Get("UI_Inventory_ClearFilter"));
                }
            }
            else
            {
                ObjectGrid.SetInventoryFilter(' ');
                filterButton.SetText(TextManager.Get("UI_Inventory_FilterTraits"));
            }
        }
    }
}
