/*
 * Runs the apothecary crafting screen, where each instance builds one station: the recipe book,
 * storage, or the powder, cream or potion minigame. The constructors fix the station and call
 * SetStation, which adds the control hints and the station's child elements. Update watches the
 * selected recipe card to set the static NextStation, and shows a station's tutorial the first
 * time it opens. At the end of a minigame, GetResultMix uses up the shop's crafting materials,
 * rates the result with CalculateStarRating and applies traits through OldMixSetup;
 * CompleteMiniGame then shows a failure popup or a rating window. CompleteItemTransfer sends the
 * result to the served customer's order, the player's inventory or the crafted shelf, then clears
 * the shop's crafting data.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using TopDownEditor.NewUI.Inventory;
// Tiers are star ratings one to five, the values of the grid's star filters.
using Tier = TopDownEditor.NewUI.UI_ObjectGrid.StarFilters;

namespace TopDownEditor.NewUI.Apothecary
{
    /// <summary>
    /// Both constructors size this element to 640 by 360. Station never changes after construction,
    /// while Mode moves through the minigame's steps and decides whether the screen may close.
    /// </summary>
    public class Apothecary : UIElementBase, IItemShopItemTransfer
    {
        /// <summary>
        /// Mode starts at the enum's first value unless SetStation sets PotionIngredient for the
        /// potion station. Only CompleteMiniGame sets Complete, and ReadyToCloseB needs Complete
        /// before a minigame station can close.
        /// </summary>
        public enum Modes { PowderChopping, PowderSwiping, PowderGrinding, PowderSachet, Complete, Cream, PotionIngredient, PotionStamper, PotionPouring }
        /// <summary>
        /// SpecialModes is used only when the recipe station opens its recipe book.
        /// </summary>
        public enum SpecialModes { Normal, UncleIllness, Apprentice }
        public Modes Mode { get; private set; }

        public const string SpriteGroup = "UI_Apothecary";

        /// <summary>
        /// Holds the star rating breakdown as localised label to value pairs. CalculateStarRating
        /// clears it before each fill and adds each label at most once.
        /// </summary>
        Dictionary<string, float> starCalculations;
        public Dictionary<string, float> StarCalculations => starCalculations;

        /// <summary>
        /// Set by CompleteMiniGame only when the mix did not fail.
        /// </summary>
        ApothecaryRatingWindow ratingWindow;
        /// <summary>
        /// Counts Update calls since this element was created; the first-time tutorial check runs
        /// when it reaches 10.
        /// </summary>
        int frames;

        public Stations Station { get; private set; }
        /// <summary>
        /// Static, so every instance shares it. The customer constructor resets it to None, the
        /// minigame constructor sets it to the requested station, and Update overwrites it from the
        /// result type of the selected recipe.
        /// </summary>
        public static Stations NextStation { get; private set; }

        /// <summary>
        /// Searches every UI root in order and returns the customer of the first Apothecary it
        /// finds. Returns null when no apothecary is open, or when the one found was opened without
        /// a customer.
        /// </summary>
        public static ScriptSim_NPC InstanceCustomer
        {
            get
            {
                foreach (var item in UIManagerBase.Instance.Roots)
                {
                    var element = item.FindChildRecursive(typeof(Apothecary));
                    if (element is Apothecary apothecary)
                        return apothecary.customer;
                }
                return null;
            }
        }

        /// <summary>
        /// Set directly when a test shop is passed, otherwise found on first use by GetLinkedShop.
        /// Several methods dereference it directly, so GetLinkedShop must have returned a shop
        /// before they run.
        /// </summary>
        Shop linkedShop;
        /// <summary>
        /// Null when no patient is being served. This turns off order handling, the customer trait
        /// setup and the placebo tutorial label.
        /// </summary>
        ScriptSim_NPC customer;

        /// <summary>
        /// Created in SetStation. Update hides both hints once Mode is Complete.
        /// </summary>
        UI_ControlHint hintHelp;
        UI_ControlHint hintExit;

        /// <summary>
        /// Customer entry point. A non-null customer counts as coming from patient dialogue, so the
        /// exit hint reads UI_Back and the recipe note card is shown.
        /// </summary>
        public Apothecary(UIElementBase parent, ScriptSim_NPC customer, Stations station, Shop shopForTesting = null)
            : base(parent, new Rectangle(Point.Zero, new Point(640, 360)), false)
        {
            this.customer = customer;
            Station = station;
            NextStation = Stations.None;
            linkedShop = shopForTesting;
            this.starCalculations = new Dictionary<string, float>();
            SetStation(Station, customer != null);
        }

        /// <summary>
        /// Minigame entry point. The element always opens on the Storage or Recipes screen, and the
        /// requested station is remembered in NextStation instead. For example, passing Potion
        /// gives Station Recipes and NextStation Potion, while passing Storage gives Storage for
        /// both.
        /// </summary>
        public Apothecary(UIElementBase parent, Stations miniGameStation, bool fromPatientDialogue, SpecialModes specialMode, Shop shopForTesting = null)
          : base(parent, new Rectangle(Point.Zero, new Point(640, 360)), false)
        {
            customer = null;
            Station = miniGameStation == Stations.Storage ? Stations.Storage : Stations.Recipes;
            NextStation = miniGameStation;
            linkedShop = shopForTesting;
            this.starCalculations = new Dictionary<string, float>();
            SetStation(Station, fromPatientDialogue, specialMode);
        }

        /// <summary>
        /// Shows the leave-station confirmation with Exit and Stay choices on this element's root.
        /// </summary>
        protected override void DisplayExitConfirmation()
        {
            PopUpBoxPrefab.ExitConfirmation("UI_Apothecary_LeaveStation",
                "UI_Exit", "UI_Stay", Root);
        }

        /// <summary>
        /// Shows the whole text of the station's book in a 320 by 256 scrolling popup, and passes
        /// ShowTutorialOverlay as the popup's callback argument.
        /// </summary>
        void ShowHelp()
        {
            PopUpBoxPrefab.PopUpScrollingText(BookManager.Books[GetBookForStation()].GetWholeText(), null, ShowTutorialOverlay, UIRoot.ClickOutsideActions.CloseAll, 320, 256, false);
        }

        /// <summary>
        /// Fades the element in, adds Exit or Back and Help hints, then builds the station's
        /// children. The three minigame stations blur the world, let time run while they are open,
        /// and register ClearShopData on close, so the shop's materials and recipe are reset
        /// however the screen is left.
        /// </summary>
        public void SetStation(Stations station, bool fromPatientDialogue,
          SpecialModes specialMode = SpecialModes.Normal)
        {
            AnimateIn(AnimationTypes.CrossFade, 2f, 2, 0);

            // The potion station puts its hints in the bottom-left corner; every other station
            // uses the bottom right.
            var corner = station == Stations.Potion ? UIRoot.Corners.BottomLeft : UIRoot.Corners.BottomRight;
            hintExit = new UI_ControlHint(Root, corner, fromPatientDialogue ? "UI_Back" : "UI_Exit", UIManagerBase.Actions.MenuCancel);
            hintExit.Activated += Manager.RequestCloseRoot;
            var check = Manager.RootBelow?.FindElementOfType<CustomerChat>();
            hintHelp = new UI_ControlHint(Root, corner, "UI_Help", UIManagerBase.Actions.MenuMark, null, false, true);
            hintHelp.Activated += ShowHelp;

            switch (station)
            {
                case Stations.Recipes:
                  // Opens the ingredient inventory on the apothecary recipe book, passing the
                  // station's enum value as an int and the special mode.
                  inventory = new UIInventory(this, UIInventory.Configurations.ApothecaryIngredients,
                          GetLinkedShop(), this, game, false);
                    inventory.OpenRecipeBook(ApothecaryRecipes.Types.Apothecary, (int)station, specialMode);
                    // The note card is shown only when the screen was opened from patient
                    // dialogue.
                    if (inventory.NoteCard != null)
                        inventory.NoteCard.Visible = fromPatientDialogue;
                    break;

                case Stations.Storage:
                    var Sinv = new UIInventory(this, UIInventory.Configurations.ApothecaryStorage,
                          GetLinkedShop(), this, game, false);
                    break;

                // Raises the layout by 64 pixels and stacks three slab sprites, centred at the
                // bottom, behind the tools.
                case Stations.Powder:
                    Root.BlurGameWorld = Blurer.Modes.Intense;
                    Root.IsPausingTime = false;

                    Offset.Y = -64;

                    //Assets
                    UIElementBase slabA = new UISprite(this, SpriteGroup, "slab_a")
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Bottom
                    };
                    UIElementBase slabB = new UISprite(this, SpriteGroup, "slab_b")
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Bottom
                    };
                    UIElementBase slabC = new UISprite(this, SpriteGroup, "slab_c")
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Bottom
                    };

                    // The pestle and mortar sits to the right of centre and gets the current
                    // material count. Reading craftingMaterials goes through GetLinkedShop, so
                    // this case needs a shop to be found.
                    var satchel = new PestleAndMortar(this, new Point(96, -6), this, craftingMaterials.Count)
                    { VAlign = VAligns.Center, HAlign = HAligns.Center };
                    var board = new ChoppingBoard(this, new Point(-88, 0), this)
                    { VAlign = VAligns.Center, HAlign = HAligns.Center };

                    // Called only after both the pestle and mortar and the chopping board have
                    // been created.
                    satchel.AddFront();

                    OnClose += ClearShopData;
                    break;

                // Raises the layout by 32 pixels. The four cream slabs share one position, and the
                // grilles and tripods sit at roughly mirrored x positions on either side of
                // centre.
                case Stations.Cream:
                    Root.BlurGameWorld = Blurer.Modes.Intense;
                    Root.IsPausingTime = false;

                    Offset.Y = -32;

                    //Assets
                    UIElementBase slabAC = new UISprite(this, SpriteGroup, "slab_cream_a", new Point(0, 144))
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Center,
                    };
                    UIElementBase slabBC = new UISprite(this, SpriteGroup, "slab_cream_b", new Point(0, 144))
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Center,
                    };
                    UIElementBase slabCC = new UISprite(this, SpriteGroup, "slab_cream_c", new Point(0, 144))
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Center,
                    };
                    UIElementBase slabDC = new UISprite(this, SpriteGroup, "slab_cream_d", new Point(0, 144))
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Center,
                    };
                    UIElementBase slabGrilleA = new UISprite(this, SpriteGroup, "slab_cream_grille", new Point(-80, -32))
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Bottom,
                    };
                    UIElementBase slabGrilleB = new UISprite(this, SpriteGroup, "slab_cream_grille", new Point(87, -32))
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Bottom,
                    };
                    UIElementBase tripod = new Tripod(this, new Point(85, -30), 88)
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Bottom,
                    };
                    UIElementBase tripodArm = new Tripod(this, new Point(-83, -30), 115)
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Bottom,
                    };

                    // The bowl must be created first, because the boiler and the wax machine both
                    // take it in their constructors.
                    var bowl = new Bowl(this, new Point(320, 0), this);

                    var boiler = new Boiler(this, new Point(-217, -32), bowl, this)
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Bottom
                    };
                    var wax = new WaxMachine(this, new Point(228, -128), bowl)
                    {
                        HAlign = HAligns.Center,
                        VAlign = VAligns.Bottom
                    };
                    // Links the bowl back to both holders; this can only happen after both exist.
                    bowl.AddRests(boiler, wax);

                    OnClose += ClearShopData;
                    break;

                // The potion minigame starts at the ingredient step. The cauldron is created first
                // because the pipette holder, the stamper and the colour fixer shelf all take it,
                // and the stamper also takes the pipette holder.
                case Stations.Potion:
                    Root.BlurGameWorld = Blurer.Modes.Intense;
                    Root.IsPausingTime = false;
                    Mode = Modes.PotionIngredient;
                    new UISprite(this, SpriteGroup, "slab_potion", new Point(46, 220))
                      .Align();

                    var cauldron = new PotionBoiler(this, new Point(328, 160), true);
                    var willow = new PipetteHolder(new Point(200, 240), cauldron, this);
                    var crusher = new StamperMachine(this, new Point(152, 96), willow, cauldron, this);
                    var paletteWheel = new PotionColorChart(this, new Point(-273, 4))
                      .Align(Aligns.TopLeft);
                    var colorFixerShelf = new ColorFixerShelf(this, new Point(348, 48), cauldron);

                    OnClose += ClearShopData;
                    break;

                // Opens a rating window directly on this root, without playing a minigame.
                case Stations.TestRating:
                    //testing the rating ui
                    var mixer = new ApothCustomMix();
                    mixer.OldTraitSetup(new List<ItemTrait> { ItemTrait.Cowardly, ItemTrait.Narcolepsy },
                                        new List<ItemTrait> { ItemTrait.Bravery });

                    new ApothecaryRatingWindow(Root, this);
                    break;
            }

        }

        /// <summary>
        /// Closes every root, then resets the shop's crafting state in the same way as
        /// ClearShopData.
        /// </summary>
        void ExitApothecary()
        {
            Manager.RequestCloseAllRoots();
            linkedShop.ShopData.CraftingMaterials.Clear();
            linkedShop.ShopData.SelectedRecipe = -1;
        }

        /// <summary>
        /// The recipe and storage screens can always close. A minigame station returns Error until
        /// the minigame has set Mode to Complete.
        /// </summary>
        protected override CloseStates ReadyToCloseB()
        {
            if (Mode == Modes.Complete || Station == Stations.Storage || Station == Stations.Recipes)
                return CloseStates.Close;
            return CloseStates.Error;
        }

        /// <summary>
        /// Builds a tutorial overlay that labels the controls of the current station. It reads
        /// RootBelow before inserting the overlay root, because after the insert the root below the
        /// current one would be the overlay itself.
        /// </summary>
        void ShowTutorialOverlay()
        {
            var bgRoot = Manager.RootBelow;
            var ovRoot = Manager.InsertNewRootBelowCurrent();
            var tutorialOv = TutorialOverlay.Create(ovRoot);

            switch (Station)
            {
                case Stations.Powder:
                    // Every label is placed at a station element's position plus a fixed offset.
                    // Each FindElementOfType result is dereferenced, so the station's elements
                    // must exist in the root that was captured.
                    tutorialOv.AddControlLabel(bgRoot.FindElementOfType<ChoppingBoard>().ChopperSpritePosition + new Point(0, -32),
                      "UI_Apothecary_Help_SharpImplement",
                      InputIcon.Alts.LeftStick_Horizontal,
                      InputIcon.MouseMotions.RapidClickFromHorizontal)
                      .AddSimultaneousIcon(UIManagerBase.Actions.Confirm)
                      .AddIcon(InputIcon.Alts.LeftStick_Horizontal, InputIcon.MouseMotions.Horizontal)
                      .AddSimultaneousIcon(UIManagerBase.Actions.Confirm);
                    tutorialOv.AddControlLabel(bgRoot.FindElementOfType<PestleAndMortar>().PestlePosition + new Point(48, -32),
                      "UI_Apothecary_Help_Pestle",
                      InputIcon.Alts.LeftStick_Horizontal,
                      InputIcon.MouseMotions.Circle)
                      .AddSimultaneousIcon(UIManagerBase.Actions.Confirm)
                      .AddIcon(InputIcon.Alts.LeftStick_Horizontal, InputIcon.MouseMotions.RapidClickFromCircle)
                      .AddSimultaneousIcon(UIManagerBase.Actions.Confirm);
                    break;

                case Stations.Potion:
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<PotionColorChart>().Position.Location + new Point(48, 128),
                      "UI_Apothecary_Help_ColourWheel",
                      UIManagerBase.Actions.Confirm, InputIcon.MouseMotions.HoldClick);
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<PotionBoiler>().Position.Location + new Point(128, 112),
                      "UI_Apothecary_Help_CauldronTemperature",
                      UIManagerBase.Actions.MenuLeft,
                      InputIcon.MouseMotions.Horizontal)
                      .AddSimultaneousIcon(UIManagerBase.Actions.MenuRight);
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<StamperMachine>().Position.Location
                      + new Point(142, 96),
                      "UI_Apothecary_Help_CrusherHandle",
                      UIManagerBase.Actions.MenuMove,
                      InputIcon.MouseMotions.VerticalDown);
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<StamperMachine>().Position.Location
                      + new Point(-50, 50),
                      "UI_Apothecary_Help_Ingredients",
                      InputIcon.Alts.LeftStick_Right,
                      InputIcon.MouseMotions.Circle);
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<ColorFixerShelf>().Position.Location
                      + new Point(128, -29),
                      "UI_Apothecary_Help_Carousel",
                      InputIcon.Alts.RightStickCircle,
                      InputIcon.MouseMotions.Horizontal);
                    // The four colour fixer labels from here on have no text, only icons. They sit
                    // 104 pixels below the shelf at x offsets 13, 93, 165 and 238.
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<ColorFixerShelf>().Position.Location
                      + new Point(13, 104),
                      "",
                      UIManagerBase.Actions.MenuSwitch,
                      InputIcon.MouseMotions.HoldClick);
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<ColorFixerShelf>().Position.Location
                      + new Point(93, 104),
                      "",
                      UIManagerBase.Actions.MenuSwitch,
                      InputIcon.MouseMotions.Horizontal);
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<ColorFixerShelf>().Position.Location
                      + new Point(165, 104),
                      "",
                      UIManagerBase.Actions.MenuSwitch,
                      InputIcon.MouseMotions.HoldClick);
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<ColorFixerShelf>().Position.Location
                      + new Point(238, 104),
                      "",
                      InputIcon.Alts.RightStickDown,
                      InputIcon.MouseMotions.VerticalDown)
                      .AddSimultaneousIcon(UIManagerBase.Actions.MenuSwitch);
                    break;

                case Stations.Cream:
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<Boiler>().Position.Location
                      + new Point(0, 12),
                      "UI_Apothecary_Help_ExtractorBunsen",
                      UIManagerBase.Actions.MenuMove,
                      InputIcon.MouseMotions.Horizontal)
                      .AddSimultaneousIcon(UIManagerBase.Actions.MenuRight);
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<WaxMachine>().Position.Location
                      + new Point(16, 168),
                      "UI_Apothecary_Help_WaxBunsen",
                      UIManagerBase.Actions.MenuSwitch,
                      InputIcon.MouseMotions.Horizontal)
                      .AddSimultaneousIcon(UIManagerBase.Actions.MenuLeft);
                    tutorialOv.AddControlLabel(
                      bgRoot.FindElementOfType<Bowl>().Position.Location
                      + new Point(32, 72),
                      "UI_Apothecary_Help_Pot",
                      InputIcon.Alts.LeftStick_Horizontal,
                      InputIcon.MouseMotions.Horizontal)
                      .AddIcon(InputIcon.Alts.RightStickCircle, InputIcon.MouseMotions.CircleNoClick);
                    break;

                // The recipe screen uses fixed screen positions. The placebo label is added only
                // when a customer exists, which is the only case where a placebo can be given.
                case Stations.Recipes:
                    tutorialOv.AddControlLabel(new Point(525, 240), "UI_Craft",
                        UIManagerBase.Actions.Confirm, InputIcon.Alts.None, InputIcon.MouseMotions.Click);
                    if (customer != null)
                        tutorialOv.AddControlLabel(new Point(590, 190), "UI_Apothecary_Placebo",
                            UIManagerBase.Actions.Confirm, InputIcon.Alts.None, InputIcon.MouseMotions.Click);
                    break;

                default:
                    break;
            }

            // Closes the current root once the overlay root has been inserted beneath it, leaving
            // the overlay showing.
            Manager.RequestCloseRoot();
        }

        /// <summary>
        /// Runs every frame. It sets NextStation from the pickup type of the selected recipe's
        /// result, hides the hints when the minigame is complete, and shows a first-time tutorial.
        /// </summary>
        protected override void Update()
        {
            frames++;
            if (inventory?.CardList.ActiveCard is InventoryCard_Recipe card)
            {
                // Only powder, cream and potion results change NextStation; any other pickup type
                // leaves it as it was. For example, a recipe whose result is MADE_CREAM sets
                // NextStation to Cream.
                switch (LootManager.FullItemLookup[card.Recipe.CraftableRecipe.Result()].typeOfPickup)
                {
                    case PickupType.MADE_POWDER:
                        NextStation = Stations.Powder;
                        break;

                    case PickupType.MADE_CREAM:
                        NextStation = Stations.Cream;
                        break;

                    case PickupType.MADE_POTION:
                        NextStation = Stations.Potion;
                        break;
                }
            }

            hintHelp.Disabled = Mode == Modes.Complete ? DisabledValues.HideOnly : DisabledValues.None;
            hintExit.Disabled = hintHelp.Disabled;

            //Show help shortly after the minigame opens.
            if ((frames == 10))
            {
                // Each minigame's tutorial flag is set straight after its help is shown, so the
                // help opens on its own only once per save.
                if (Station == Stations.Powder && (!GameStatePlayGame.saveData.PlayerData.PowderTutorialCompleted))
                {
                    ShowHelp();
                    GameStatePlayGame.saveData.PlayerData.PowderTutorialCompleted = true;
                }
                if (Station == Stations.Cream && (!GameStatePlayGame.saveData.PlayerData.CreamTutorialCompleted))
                {
                    ShowHelp();
                    GameStatePlayGame.saveData.PlayerData.CreamTutorialCompleted = true;
                }
                if (Station == Stations.Potion && (!GameStatePlayGame.saveData.PlayerData.PotionTutorialCompleted))
                {
                    ShowHelp();
                    GameStatePlayGame.saveData.PlayerData.PotionTutorialCompleted = true;
                }
            }
        }

        /// <summary>
        /// Recipes and Storage share one book. Each minigame has its own book, and every other
        /// station falls back to the default.
        /// </summary>
        int GetBookForStation()
        {
            switch (Station)
            {
                case Stations.Recipes:
                    return 78;

                case Stations.Storage:
                    return 78;

                case Stations.Powder:
                    return 76;
                case Stations.Cream:
                    return 75;
                case Stations.Potion:
                    return 77;
                default:
                    return 74;
            }
        }

        /// <summary>
        /// Only assigns the mode; it has no other side effects.
        /// </summary>
        public void SetMode(Modes mode)
        {
            if (Mode != mode)
            {
                Mode = mode;
            }
        }

        /// <summary>
        /// Repeat calls do nothing because of the Complete guard. The method reads resultMix
        /// directly, and only GetResultMix sets that field, so GetResultMix must have run first.
        /// Time starts pausing again before the result is shown.
        /// </summary>
        public void CompleteMiniGame()
        {
            if (Mode == Modes.Complete)
                return;
            Mode = Modes.Complete;
            Root.IsPausingTime = true;
            if (resultMix.cureQuality == ApothResult.FailedCure)
            {
                // A failed craft gets its own root with a dispose button that closes every root.
                // The CloseStyles.Never setting stops it being cancelled, and the item transfer
                // runs straight away.
                var box = new PopUpBoxPrefab(Manager.AddNewRoot(), "UI_Apothecary_CraftingFailed",
                  "UI_Dispose", Manager.RequestCloseAllRoots)
                  .OffsetBox(new Point(0, 64));
                box.Root.CloseOnCancel = UIRoot.CloseStyles.Never;
                CompleteItemTransfer(GetResultMix());
            }
            else
                ratingWindow = new ApothecaryRatingWindow(Root, this);

            // The station scrolls out whichever result path was taken.
            AnimateOut(AnimationTypes.Scroll, 0.5f, 64, 0, false, false, false);
        }

        /// <summary>
        /// True only when there is a customer and the linked shop has an order being served.
        /// </summary>
        public bool HasPatient()
        {
            if (customer != null)
                return linkedShop?.ShopData?.currentlyServingOrder != null;
            return false;
        }

        /// <summary>
        /// Gives the placebo through the current customer chat, then closes every root.
        /// </summary>
        public void GivePlacebo()
        {
            CustomerChat.GetCurrentChat().Placebo();
            UIManagerBase.Instance.RequestCloseAllRoots();
        }

        /// <summary>
        /// Serves the patient an existing item instead of a crafted mix. The order is accepted and
        /// updated, the transaction is recorded, and the trait effect is applied before the item is
        /// removed. These changes stay in place even when neither the inventory nor a shelf gives
        /// up the item and false is returned.
        /// </summary>
        public bool UseStoredItem(PickupableObject item)
        {
            bool itemRetrieved = false;
            if (GetLinkedShop() != null)
            {
                if (customer != null)
                {
                    if (linkedShop?.ShopData?.currentlyServingOrder != null)
                    {
                        linkedShop.ShopData.currentlyServingOrder.Accepted = true;
                        ApothCustomMix mix = new ApothCustomMix();
                        mix.SetupBasedOnItem(item, linkedShop.ShopData.currentlyServingOrder.AilmentID);
                        mix.StoredItem = true;
                        // The order counts as cured when the mix's cured and initial lists have
                        // the same count.
                        linkedShop.ShopData.currentlyServingOrder.Cured = mix.cured.Count == mix.initial.Count;
                        linkedShop.ShopData.currentlyServingOrder.OnCompleteReactionTag = mix.GetCorrectTagForComplete();
                        // Reputation is CalculateRep times the specialisation boost, truncated to
                        // an int. For example, 10 times 1.25 gives 12.5, which is recorded as 12.
                        linkedShop.AddApothecaryTransaction(linkedShop.ShopData.currentlyServingOrder.AilmentID, (int)mix.cureQuality,
                          item.GetMoneyToSell(), (int)(mix.CalculateRep(linkedShop.GetSpecialisation(), item.StarRating) * linkedShop.GetItemBoostForSpecialisation(mix.resultItemID)), linkedShop.ShopData.currentlyServingOrder.CustomerID);
                        linkedShop.RaiseLodeItemRating(item.StarRating);
                        // The customer gets a trait effect with Tier 2, the item's star rating and
                        // the mix's result traits.
                        customer.SetActiveTraitEffect(new TraitEffect(item.StarRating, new ItemTraitDetails { Tier = 2, itemTraits = mix.results }));

                        // The player's inventory is tried first; the shop shelf is used only when
                        // the inventory has no match at that rating.
                        if (GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(item.UniqueID, (int)item.StarRating))
                            itemRetrieved = true;
                        else if (linkedShop.UseOneShelfItem(item.UniqueID, item.StarRating))
                            itemRetrieved = true;
                    }
                }
            }

            if (itemRetrieved)
            {
                UIManagerBase.Instance.RequestCloseAllRoots();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Acts only when an order is being served in a shop the player owns.
        /// </summary>
        public void MovePlayerToCounterIfAppropriate()
        {
            if (linkedShop?.ShopData?.currentlyServingOrder != null && linkedShop.IsPlayerOwned())
            {
                // Subtracts the offset between the collision box and the location from the serving
                // area's centre, so the collision box, not the sprite origin, is placed there. For
                // example, with the collision box 10,20 from the location, the position is set to
                // the centre minus 10,20.
                GameStatePlayGame.player.MovementComp.SetPosition(linkedShop.ShopData.ServingArea.Center - (GameStatePlayGame.player.MovementComp.ActualCollision.Location - GameStatePlayGame.player.MovementComp.Location.Location));
                // Faces the player along positive y, then updates the camera and animation so the
                // move shows at once.
                GameStatePlayGame.player.MovementComp.FacingDirection = new Vector2(0, 1);
                GameStatePlayGame.player.MovementComp.UpdateCameraPosition();
                GameStatePlayGame.player.animComponent.Update(GameStatePlayGame.player);
            }
        }

        /// <summary>
        /// Hands the crafted mix to its destination, then clears the shop's crafting data. Without
        /// a linked shop it does nothing at all.
        /// </summary>
        public void CompleteItemTransfer(ApothCustomMix resultApothMix)
        {
            // One style value shared by every result popup in this method.
            const int dumbStyleX = 96;

            if (GetLinkedShop() != null)
            {
                // A result is added to the known recipes only when it has an item ID other than
                // -1, its cureQuality equals zero, and it is not already known.
                if ((resultApothMix.resultItemID != -1) && (resultApothMix.cureQuality == 0) && (!GameStatePlayGame.saveData.PlayerData.KnownRecipes.Contains(resultApothMix.resultItemID)))
                {
                    // first time making this
                    GameStatePlayGame.saveData.PlayerData.KnownRecipes.Add(resultApothMix.resultItemID);
                }

                if (resultApothMix.IsValidPotion())
                {
                    GameStatePlayGame.saveData.PlayerData.KynseedInfo.HandleEventOccured(ChallengeType.PotionMixer);
                }

                if (GameStatePlayGame.player.ptm.IsIllnessCraftCureRequired())
                {
                    // While an illness cure is needed, only this one result ID moves the cure task
                    // on and is given to the player. Any other result is not given in this branch.
                    if (resultApothMix.resultItemID == 789)
                    {
                        var task = GameStatePlayGame.player.ptm.GetTask(TaskType.CURE_ILLNESS);
                        if (task != null)
                        {
                            // Sets the cure task to step 4, marks the player as an apprentice and
                            // moves a permanent sim to a fixed map point.
                            task.CurrentTaskStep = 4;
                            GameStatePlayGame.saveData.PlayerData.ApothApprentice = true; //we are an apprentice now
                                                                                            //now move the illness causer to their location to further begin the conversation
                            SimManager.PermanentSimLookup[37].SetCurrentLocationAndDestination(new Point(4760, 2209));
                        }
                        // can finally give the results!
                        PickupableObject hintItem = LootManager.GetNewPickupableBasedOnID(resultApothMix.resultItemID, resultApothMix.StarRating);
                        GameStatePlayGame.player.Inventory.Add(hintItem);
                    }
                }
                else
                {
                    // In a shop the player does not own, the item goes to the inventory and 5
                    // brass is taken.
                    if (linkedShop != null && !linkedShop.IsPlayerOwned())
                    {
                        PickupableObject item = LootManager.GetNewPickupableBasedOnID(resultApothMix.resultItemID, resultApothMix.StarRating);
                        GameStatePlayGame.player.Inventory.Add(item);
                        GameStatePlayGame.player.ChangeBrass(-5);
                    }
                    else
                    {
                        // When serving an order, no item is created. The order and the transaction
                        // are updated as in UseStoredItem, but the price comes from GetResultCost.
                        if (customer != null && linkedShop?.ShopData?.currentlyServingOrder != null)
                        {
                            linkedShop.ShopData.currentlyServingOrder.Cured = resultApothMix.cured.Count == resultApothMix.initial.Count;
                            linkedShop.ShopData.currentlyServingOrder.Accepted = true;
                            linkedShop.ShopData.currentlyServingOrder.OnCompleteReactionTag = resultApothMix.GetCorrectTagForComplete();
                            linkedShop.AddApothecaryTransaction(linkedShop.ShopData.currentlyServingOrder.AilmentID, (int)resultApothMix.cureQuality, resultApothMix.GetResultCost(), (int)(resultApothMix.CalculateRep(linkedShop.GetSpecialisation(), resultApothMix.StarRating) * linkedShop.GetItemBoostForSpecialisation(resultApothMix.resultItemID)), linkedShop.ShopData.currentlyServingOrder.CustomerID);
                            linkedShop.RaiseLodeItemRating(resultApothMix.StarRating);
                        }
                        else if (resultApothMix.resultItemID != -1 && resultApothMix.CanStore())
                        {
                            NewLarder CraftedItemShelf = linkedShop.Larder_CraftedShelf;
                            PickupableObject item = LootManager.GetNewPickupableBasedOnID(resultApothMix.resultItemID, resultApothMix.StarRating);
                            // Combat items always go to the inventory. Other items go to the
                            // crafted shelf, and to the inventory if the shelf refuses them.
                            if (Component_Inventory.MatchesFilter(item, FilterForItems.COMBAT_ITEMS))
                            {
                                GameStatePlayGame.player.Inventory.Add(item);
                                PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_StoredInventory", null, null,
                                  dumbStyleX, UIRoot.ClickOutsideActions.CloseAll, 180, item.DisplayName);
                            }
                            else if (CraftedItemShelf.TryToAddOneItem(item))
                            {
                                PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_StoredShelf", null, null,
                                  dumbStyleX, UIRoot.ClickOutsideActions.CloseAll, 180, item.DisplayName);
                            }
                            else
                            {
                                //force this to inventory
                                GameStatePlayGame.player.Inventory.Add(item);
                                PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_StoredInventoryForced", null, null,
                                  dumbStyleX, UIRoot.ClickOutsideActions.CloseAll, 180, item.DisplayName);
                            }

                            // Counts the total copies to give. The perk makes it 2, and the
                            // chemistry set doubles the count, so both together give 4. The loop
                            // starts at 1 and adds the 3 extra copies.
                            int iterations = 1;
                            if (HasPotionShopSpecialisationPerkProcced(item.StarRating))
                                iterations = 2;
                            if (GameStatePlayGame.HasFairweatherItem(FairweatherItemID.ChemistrySet))
                                iterations *= 2;
                            for (int i = 1; i < iterations; i++)
                            {
                                if (Component_Inventory.MatchesFilter(item, FilterForItems.COMBAT_ITEMS))
                                {
                                    GameStatePlayGame.player.Inventory.Add(item);
                                    PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_StoredInventory", null, null,
                                      dumbStyleX, UIRoot.ClickOutsideActions.CloseAll, 180, item.DisplayName);
                                }
                                else if (CraftedItemShelf.TryToAddOneItem(item))
                                {
                                    PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_StoredShelf", null, null,
                                      dumbStyleX, UIRoot.ClickOutsideActions.CloseAll, 180, item.DisplayName);
                                }
                                else
                                {
                                    //force this to inventory
                                    GameStatePlayGame.player.Inventory.Add(item);
                                    PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_StoredInventoryForced", null, null,
                                      dumbStyleX, UIRoot.ClickOutsideActions.CloseAll, 180, item.DisplayName);
                                }
                            }
                        }
                        //Potion wasn't stored because it was bad
                        else if (resultApothMix.cureQuality != ApothResult.FailedCure)
                            PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_CureDiscarded", null, null,
                              dumbStyleX, UIRoot.ClickOutsideActions.CloseAll, 180);
                    }
                }
                // Runs on every path that has a shop, so the next craft starts with no materials
                // and no recipe.
                ClearShopData();
            }
        }

        /// <summary>
        /// There is no random roll here: the result depends only on evening time, the potion shop
        /// specialisation being active, the perks and the rating. Preparation02 covers ratings up
        /// to Four and Preparation01 covers up to Three. For example, rating 4 with only
        /// Preparation01 gives false, and rating 5 always gives false.
        /// </summary>
        bool HasPotionShopSpecialisationPerkProcced(int rating)
        {
            if (GameStatePlayGame.IsEvening() && GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.PotionShop))
            {
                if (GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.AP_Potion_Preparation02) && rating <= (int)Tier.Four)
                    return true;
                if (GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.AP_Potion_Preparation01) && rating <= (int)Tier.Three)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Registered on close and also called at the end of CompleteItemTransfer. Running it twice
        /// leaves the same state.
        /// </summary>
        public void ClearShopData()
        {
            linkedShop.ShopData.CraftingMaterials.Clear();
            linkedShop.ShopData.SelectedRecipe = -1;
        }

        /// <summary>
        /// Cache filled by the first GetResultMix call.
        /// </summary>
        ApothCustomMix resultMix;


        /// <summary>
        /// Each read goes through GetLinkedShop.
        /// </summary>
        List<Stock> craftingMaterials => GetLinkedShop().ShopData.CraftingMaterials;
        /// <summary>
        /// Only the recipe station assigns this, so Update reads it with a null check.
        /// </summary>
        UIInventory inventory;

        /// <summary>
        /// Builds the mix only once; later calls return the cache, so the materials are not used up
        /// twice. The star rating is worked out before any material is removed.
        /// </summary>
        public ApothCustomMix GetResultMix()
        {
            if (resultMix != null)
                return resultMix;

            resultMix = new ApothCustomMix();
            resultMix.StarRating = CalculateStarRating(starCalculations);

            foreach (var item in craftingMaterials)
            {
                // just use what item it is to detemine the used base illness
                resultMix.ItemsList.Add(item.UID);
                // Each material is taken from shop stock first, then from the player's inventory
                // at the same rating. If both fail, an error is recorded and the loop goes on.
                if (!linkedShop.UseOneStockItem(item.UID, item.StarRating))
                {
                    // we couldn't find one on the shop shelf for some reason, try the player inventory
                    if (!GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(item.UID, item.StarRating))
                    {
                        BaseGame.RecordError("Didn't remove an item of type " + item.GetItemName());
                    }
                }
            }

            // here's where we use it
            resultMix.CalculateResult(customer != null && linkedShop.ShopData.currentlyServingOrder != null ? linkedShop.ShopData.currentlyServingOrder.AilmentID : -1,
                                      linkedShop.ShopData.SelectedRecipe,
                                      Station);

            Command.Print($"Result {resultMix.cureQuality}");

            OldMixSetup(resultMix);

            return resultMix;
        }

        /// <summary>
        /// Collects the traits of every crafting material; materials without trait info only raise
        /// a banner. With a customer, the customer's TraitEffect buff traits are combined with the
        /// material traits, and the customer then gets a new effect. Without a customer, the traits
        /// of the result item's ailment are used, or an empty list when that ailment is not found.
        /// </summary>
        void OldMixSetup(ApothCustomMix mixer)
        {
            ItemTraitDetails itemInfo = new ItemTraitDetails();
            for (int i = 0; i < craftingMaterials.Count; i++)
            {
                if (ItemTraitManager.GetTraitInfoForItem(craftingMaterials[i].UID) != null)
                {
                    Command.Print("Crafting material added " + craftingMaterials[i].GetItemName() + " with traits " + ItemTraitManager.GetTraitInfoForItem(craftingMaterials[i].UID).GetInfo());
                    itemInfo.itemTraits.AddRange(ItemTraitManager.GetTraitInfoForItem(craftingMaterials[i].UID).itemTraits);
                }
                else
                    BaseGame.AddBanner("Not found traits for item " + LootManager.FullItemLookup[craftingMaterials[i].UID].Name);
            }
            Command.Print("Initial mix " + mixer.GetResultInfo());

            if (customer != null)
            {
                if (customer?.saveData.CurrentBuff is TraitEffect trait)
                {
                    //the tastiness of the npc will only be applied to the final mix
                    mixer.OldTraitSetup(trait.details.itemTraits, itemInfo.itemTraits);
                    // The combined traits replace the material traits, so the new customer effect
                    // carries the mixed result.
                    itemInfo.itemTraits = mixer.results;
                    Command.Print("After customer mix " + mixer.GetResultInfo());
                }
                else
                {
                    mixer.OldTraitSetup(itemInfo.itemTraits, new List<ItemTrait>());
                }

                customer.SetActiveTraitEffect(new TraitEffect(mixer.StarRating, itemInfo));
            }
            else
            {
                int ailmenttype = GameStatePlayGame.ApothRecipeManager.GetAilmentBasedOnItem(mixer.resultItemID);
                mixer.OldTraitSetup(GameStatePlayGame.ApothAilmentManager.AilmentLookup.ContainsKey(ailmenttype) ? GameStatePlayGame.ApothAilmentManager.AilmentLookup[ailmenttype].GetIllnessTraits() : new List<ItemTrait>(), itemInfo.itemTraits);
            }

        }

        /// <summary>
        /// Rates the craft from one to five and records each step in the breakdown. The base is the
        /// average material rating, truncated to an int. For example, ratings 3, 4 and 4 give 11
        /// divided by 3, which is 3.67, so the base is 3.
        /// </summary>
        int CalculateStarRating(Dictionary<string, float> calculation)
        {
            calculation.Clear();
            int result = 0;
            for (int i = 0; i < GetLinkedShop().ShopData.CraftingMaterials.Count; i++)
            {
                result += linkedShop.ShopData.CraftingMaterials[i].StarRating;
            }
            // With no materials, the divisor is raised to 1 so the average is 0 rather than a
            // division by zero.
            float itemCount = Math.Max(1, linkedShop.ShopData.CraftingMaterials.Count);
            result = (int)(result / itemCount);
            calculation.Add(TextManager.Get("UI_Results_Items"), result);
            int stationModifier = 0;
            float potionCondition = 0;
            switch (Station)
            {
                case Stations.Cream:
                    foreach (var item in Root.AllElements)
                    {
                        if (item.GetType() == typeof(Bowl))
                        {
                            // Maps the bowl's fluid state to a modifier from -5 for NotEvenACream
                            // up to +2 for Perfect. The BitThick and BitRunny states give zero.
                            switch ((item as Bowl).FluidState)
                            {
                                case Bowl.FluidStates.NotEvenACream:
                                    stationModifier = -5;
                                    break;

                                case Bowl.FluidStates.VeryThick:
                                case Bowl.FluidStates.VeryRunny:
                                    stationModifier = -2;
                                    break;

                                case Bowl.FluidStates.Thick:
                                case Bowl.FluidStates.Runny:
                                    stationModifier = -1;
                                    break;

                                case Bowl.FluidStates.BitThick:
                                case Bowl.FluidStates.BitRunny:
                                    stationModifier = 0;
                                    break;

                                case Bowl.FluidStates.Good:
                                    stationModifier = 1;
                                    break;

                                case Bowl.FluidStates.Perfect:
                                    stationModifier = 2;
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    calculation.Add(TextManager.Get("UI_Results_Performance"), stationModifier);
                    break;

                case Stations.Potion:
                    foreach (var item in Root.AllElements)
                    {
                        if (item.GetType() == typeof(PotionBoiler))
                        {
                            // The seconds the potion spent bad are averaged over the materials,
                            // then reduced by half a point per point of constitution above 10. For
                            // example, 24 seconds with 3 items and constitution 14 gives 8 minus
                            // 2, which is 6, so the modifier is +1.
                            potionCondition = (item as PotionBoiler).SecondsPotionWasBad;
                            potionCondition /= itemCount;
                            potionCondition -= (GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerConstitution() - 10) * 0.5f;
                            if (potionCondition < 5)
                            {
                                stationModifier = 2;
                            }
                            else if (potionCondition < 10)
                            {
                                stationModifier = 1;
                            }
                            else if (potionCondition < 15)
                            {
                                stationModifier = 0;
                            }
                            else if (potionCondition < 20)
                            {
                                stationModifier = -1;
                            }
                            else
                            {
                                stationModifier = -2;
                            }
                            break;
                        }
                    }
                    calculation.Add(TextManager.Get("UI_Results_Performance"), stationModifier);
                    break;

                // The powder station adds no performance entry, so its modifier stays zero unless
                // the intelligence roll changes it.
                case Stations.Powder:
                    break;
            }
            // Next(10) returns 0 to 9, so the chance is the distance of intelligence from 10 in
            // tenths. Intelligence 13 gives a 3 in 10 chance of +1, intelligence 7 a 3 in 10
            // chance of -1, and exactly 10 never triggers. The Performance entry has already been
            // added, so it never includes this modifier.
            if (BaseGame.randgenerator.Next(10) < Math.Abs(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerIntelligence() - 10))
            //>= 10 you get bonus rating, <= 10 you can get negative
            {
                int modifier = GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerIntelligence() > 10 ? 1 : -1;
                stationModifier += modifier;
                calculation.Add(TextManager.GetSub("UI_Results_VarModifier", TextManager.Get("UI_Stats_Intelligence")), modifier);
            }

            result += stationModifier;

            // Only when the equipped pendant is item 852, there is a 10 in 100 chance of one extra
            // star.
            if ((GameStatePlayGame.saveData.PlayerData.EquippedPendant == 852) && (BaseGame.randgenerator.Next(100) < 10))
            {
                int pendantMod = 1;
                result += pendantMod;
                calculation.Add(TextManager.GetSub("UI_Results_VarBonus", LootManager.FullItemLookup[852].DisplayName), pendantMod);
            }

            // Clamping comes last, so the breakdown can add up to more than the final value. For
            // example, a base of 3, a Perfect cream +2, the intelligence +1 and the pendant +1
            // give 7, which is clamped to 5.
            result = MathHelper.Clamp(result, (int)Tier.One, (int)Tier.Five);
            return result;
        }

        /// <summary>
        /// Looks up the apothecary shop on the current map only while the field is still null. On
        /// failure it shows a red banner and returns null, and the next call tries the lookup
        /// again.
        /// </summary>
        public Shop GetLinkedShop()
        {
            if (linkedShop == null)
            {
                linkedShop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Apothecary, GameStatePlayGame.GetCurrentMapID());
                if (linkedShop == null)
                {
                    BaseGame.AddBanner("Relevant shop not found", Color.Red);
                }
            }
            return linkedShop;
        }
    }
}
