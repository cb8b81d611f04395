/*
 * Runs the yes/no prompt shown when the player interacts with something that needs confirmation:
 * placing a bet, buying a stall item or a shop, handling a customer order or trade, or getting a
 * divorce. GetChoiceInfo creates an instance and fills its texts, icon and description for the
 * given PlayerChoice, reading the player's current interaction target from GameStatePlayGame. Each
 * frame, Draw renders the dialog and records whether the mouse is over the accept and cancel
 * hints, and Update reads those flags together with pad and key input. Accepting runs
 * AgreedToChoice, which applies the choice to the player, save data, shops or sims. Cancelling
 * declines orders or trades and returns the player to free movement. For BuyShop, SetShopToBuy
 * must run first so the shop ID and price are set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    /// <summary>
    /// Holds one prompt's display texts and the state needed to act on it: the choice kind, the
    /// shop offered for purchase, and the mouse-over flags from the last Draw.
    /// </summary>
    public class ChoiceInfo
    {
        public PlayerChoice choice;
        public string IntroText;
        public string ChoiceText;

        public string Description;

        /// <summary>
        /// Sprite index drawn above the description; -1 makes Draw skip the icon.
        /// </summary>
        public int Icon = -1;

        /// <summary>
        /// Price that is checked and charged for BuyShop. It stays 500 until SetShopToBuy replaces
        /// it with the shop's ShopPrice.
        /// </summary>
        public int ShopCost = 500;

        /// <summary>
        /// When true, Draw also shows the player's current brass with a counter at Point.Zero.
        /// </summary>
        public bool ShowBrassCount;
        /// <summary>
        /// Home ID of the shop offered for purchase. It is -1 until SetShopToBuy runs, and it is
        /// read by both the purchase preview and the purchase itself.
        /// </summary>
        private int shopToBuyID = -1;

        public ChoiceInfo(PlayerChoice inChoice)
        {
            this.choice = inChoice;
        }

        /// <summary>
        /// Maps a PlayerChoice to its prompt texts. A choice with no case here returns an instance
        /// with only the choice set, so every text stays null.
        /// </summary>
        internal static ChoiceInfo GetChoiceInfo(PlayerChoice choiceType)
        {
            ChoiceInfo newChoice = new ChoiceInfo(choiceType);

            switch (choiceType)
            {
                case PlayerChoice.AnimalRacing:
                {
                    newChoice.IntroText = "Which animal will you put money on the line for?  Bet up to 3 brass";
                    newChoice.ShowBrassCount = true;
                    newChoice.ChoiceText = "Would you like to place a bet?";
                }
                    break;
                case PlayerChoice.AnimalRacingPlayer:
                {
                    newChoice.IntroText = "Enter your own animal and bet up to 3 brass on the race?";
                    newChoice.ShowBrassCount = true;
                    newChoice.ChoiceText = "Would you like to enter your animal and place a bet?";
                }
                    break;
                case PlayerChoice.BuyItem:
                {
                    // The interaction target and its stall are both checked because the item's
                    // name, cost, description and icon all come from the stall. When either is
                    // missing, a banner is raised and the prompt's texts stay unset.
                    if (GameStatePlayGame.player.ObjToInteract != null && GameStatePlayGame.player.ObjToInteract.Stall != null)
                    {
                        Component_Stall stall = GameStatePlayGame.player.ObjToInteract.stall;
                        string name = stall.GetItemName();
                        newChoice.Description = stall.GetItemDescription();
                        int cost = stall.GetItemCost();
                        newChoice.Icon = stall.GetItemIcon();
                        newChoice.ShowBrassCount = true;
                        // For example, an item named Lamp that costs 12 gives the text "Lamp for
                        // 12 brass".
                        newChoice.IntroText = name + " for " + cost + " brass";
                        newChoice.ChoiceText = "Would you like to buy it?";
                    }
                    else
                    {
                        BaseGame.AddBanner("Unexpected buy item screen display");
                    }
                }
                    break;
                case PlayerChoice.ThrowingMinigame:
                {
                    newChoice.IntroText = "Try your luck at the throwing minigame?  Cost is 1 brass per go";
                    newChoice.ShowBrassCount = true;
                    newChoice.ChoiceText = "Would you like to try?";
                }
                    break;
                case PlayerChoice.BuyShop:
                {
                    // The text ends with "is valued at " because Draw places the price just below
                    // it, drawing ShopCost as a brass amount. The shop name is looked up through
                    // the interaction target's HomeID.
                    newChoice.IntroText = "The shop " + GameStatePlayGame.saveData.GetShopForHomeID(GameStatePlayGame.player.ObjToInteract.HomeID).Name + " is valued at ";
                    newChoice.ShowBrassCount = true;
                    newChoice.ChoiceText = "Would you like to buy it?";
                }
                    break;
                case PlayerChoice.AcceptOrder:
                {
                    newChoice.IntroText = "A customer would like";
                    // The order's text and icon come from currentlyServingOrder in the current
                    // map's shop data. The icon is the sprite of the ordered item's master entry.
                    ShopLevelData sData = GameStatePlayGame.currentMap.GetShopData(GameStatePlayGame.player.ObjToInteract.HomeID);
                    newChoice.Description = sData.currentlyServingOrder.ToString();
                    newChoice.Icon = LootManager.GetMasterItemEntryFromUID(sData.currentlyServingOrder.ItemID).spriteIdx;
                    newChoice.ChoiceText = "Do you accept this order?";
                }
                    break;
                case PlayerChoice.AcceptTrade:
                {
                    ShopLevelData sData = GameStatePlayGame.currentMap.GetShopData(GameStatePlayGame.player.ObjToInteract.HomeID);
                    newChoice.IntroText = "Item for sale";
                    // Trades use GetTradeString for the description, where orders use ToString.
                    // The icon lookup is the same for both.
                    newChoice.Description = sData.currentlyServingOrder.GetTradeString();
                    newChoice.Icon = LootManager.GetMasterItemEntryFromUID(sData.currentlyServingOrder.ItemID).spriteIdx;
                    newChoice.ChoiceText = "Do you accept this trade?";
                }
                    break;
                case PlayerChoice.Divorce:
                {
                    // This 500 matches the fixed amount that AgreedToChoice checks and charges for
                    // a divorce, so both must change together.
                    newChoice.IntroText = "Divorce for " + 500 + " brass";
                    newChoice.ChoiceText="Would you like to get a divorce?";
                    newChoice.ShowBrassCount = true;
                }
                    break;
            }

            return newChoice;
        }

        private bool mouseOverAccept = false;
        private bool mouseOverCancel = false;

        /// <summary>
        /// Draws the dialog as an 800x440 box centred horizontally, 40 pixels from the top; every
        /// row is placed at an offset from the box's top edge. Draw also refreshes mouseOverAccept
        /// and mouseOverCancel from the control hints. Update relies on those flags, so Draw must
        /// run before Update for mouse clicks to count.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            UI_TileBox ub = new UI_TileBox(new Rectangle(BaseGame.GameWindowWidth / 2 - 400, 40, 800, 440), GameStatePlayGame.CompleteDarkTileBoxSource);
            ub.Draw(game);

            game.DrawStyledString(IntroText, new Vector2(BaseGame.GameWindowWidth / 2, ub.Location.Y + 35), TextStyleEnum.BoldHighlight, TextAlignment.Center);

            if (Icon != -1)
            {
                UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, Icon, new Point(BaseGame.GameWindowWidth / 2, ub.Location.Y + 80), Color.White);
            }

            if (!string.IsNullOrWhiteSpace(Description))
            {                
                // The description is centred at Y+190 and wraps at the box width minus 120, which
                // is 680 pixels for the 800-wide box.
                game.DrawStyledString(Description, new Vector2(ub.Location.Center.X, ub.Location.Y + 190), TextStyleEnum.BoldHighlight, TextAlignment.Center, null, ub.Location.Width - 120);                
            }

            // Only a shop purchase shows the price beside the intro text, along with a preview of
            // what the purchase grants.
            if (choice == PlayerChoice.BuyShop)
            {
                UI_Helpers.DrawBrassAmount(game, ShopCost, new Vector2(ub.Location.Center.X - 20, ub.Location.Y + 60));
                DrawItemsForBuying(game);
            }

            game.DrawStyledString(ChoiceText, new Vector2(BaseGame.GameWindowWidth / 2, ub.Location.Y  + 300), TextStyleEnum.Title, TextAlignment.Center);

            mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Choice_Accept, MappingLookup.UI_ACCEPT);
            if (choice == PlayerChoice.AcceptOrder)
            {
                // Choice_Cancel is a shared position entry, so its label is set on every draw.
                // Without the else branch, the "Decline" label from an order prompt would remain
                // on later prompts. The penalty shown here comes from
                // shopBalance.RepForBSDeclinedOrder.
                UIPositionManager.Choice_Cancel.Text = "Decline";
                game.DrawStyledString("(Lose " + GameStatePlayGame.shopBalance.RepForBSDeclinedOrder + " reputation)", new Vector2(BaseGame.GameWindowWidth / 2 + 200, ub.Location.Y + 400), TextStyleEnum.Title, TextAlignment.Center);
            }
            else
            {
                UIPositionManager.Choice_Cancel.Text = "Cancel";
            }
            mouseOverCancel = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Choice_Cancel, MappingLookup.UI_CANCEL);

            if (ShowBrassCount)
            {
                UI_Helpers.DrawBrassCounter(game, Point.Zero, GameStatePlayGame.player.BrassCount);
            }
        }

        /// <summary>
        /// Previews what buying the shop grants. Items are laid out left to right from (400, 220)
        /// through a ref point that DrawItemForBuying moves along. The preview mirrors the starter
        /// stock that AgreedToChoice adds, so a change to one needs the same change to the other.
        /// </summary>
        private void DrawItemsForBuying(BaseGame game)
        {
            Point draw = new Point(400, 220);
            Shop mainToBuy = GameStatePlayGame.saveData.GetShopForHomeID(shopToBuyID);
            ShopType typeOfShop = mainToBuy.typeOfShop;
            // Shop types that are not listed fall into the default label shared with Blacksmith,
            // so they get the ore preview.
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                default:
                    {
                        game.DrawStyledString("Buying will give the following:", new Vector2(BaseGame.GameWindowWidth / 2, 160), TextStyleEnum.Title, TextAlignment.Center);
                        int oreType = GetOretype(this.shopToBuyID);
                        // Shows five ore at rating 1, four at rating 2 and one at rating 3, the
                        // same counts the BuyShop accept path adds through AddStock.
                        DrawItemForBuying(game, oreType, 5, 1, ref draw);
                        DrawItemForBuying(game, oreType, 4, 2, ref draw);
                        DrawItemForBuying(game, oreType, 1, 3, ref draw);
                        // Each break leaves the switch after drawing the extra items for that shop
                        // ID. These shop IDs and item IDs match those given by
                        // GivePlayerItemIfNotAcquired on purchase; any other ID shows ore only.
                        if (this.shopToBuyID == 9)
                        {
                            DrawItemForBuying(game, 179, 1, -1, ref draw);
                            DrawItemForBuying(game, 180, 1, -1, ref draw);
                            DrawItemForBuying(game, 350, 1, -1, ref draw);
                            break;
                        }
                        if (this.shopToBuyID == 29)
                        {
                            DrawItemForBuying(game, 171, 1, -1, ref draw);
                            DrawItemForBuying(game, 441, 1, -1, ref draw);
                            break;
                        }
                        if (this.shopToBuyID == 42)
                        {
                            DrawItemForBuying(game, 174, 1, -1, ref draw);
                            DrawItemForBuying(game, 177, 1, -1, ref draw);
                            break;
                        }
                    }
                    break;
                case ShopType.Apothecary:
                    game.DrawStyledString("Buying will give the following:", new Vector2(BaseGame.GameWindowWidth / 2, 160), TextStyleEnum.Title, TextAlignment.Center);
                    // The set drops repeated loot-table entries, so each item is drawn once.
                    // GetLootCount gives the item's quantity, and the table's single star rating
                    // is applied to every item.
                    HashSet<int> itemsAcrossRatings = new HashSet<int>();
                    LootTable relevantLootTable = LootManager.LootTables[mainToBuy.ShopData.ShopSaleLoottable];
                    for (int i = 0; i < relevantLootTable.Count; i++)
                    {
                        itemsAcrossRatings.Add(relevantLootTable.GetLootPosition(i));
                    }
                    foreach (int item in itemsAcrossRatings)
                    {
                        DrawItemForBuying(game, item, relevantLootTable.GetLootCount(item), relevantLootTable.GetStarRating(), ref draw);
                    }
                    break;
                case ShopType.GoodsStore:
                    // Goods stores show only this note, with no item boxes.
                    game.DrawStyledString("(All stock in the shop right now is included)", new Vector2(BaseGame.GameWindowWidth / 2, 160), TextStyleEnum.Title, TextAlignment.Center);
                    break;
            }
        }

        /// <summary>
        /// Draws one item inside a 70x72 framed box centred on start, with the quantity below it
        /// and a row of rating stars above it. It then moves start 100 pixels right, so successive
        /// calls place items at x 400, 500, 600 and so on.
        /// </summary>
        private void DrawItemForBuying(BaseGame game, int itemid, int quantity, int rating, ref Point start)
        {
            UI_TileBox ub = new UI_TileBox(new Rectangle(start.X - 35, start.Y - 30, 70, 72), GameStatePlayGame.SimpleTileBoxSource);
            ub.Draw(game);
            Rectangle boxsize = UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[itemid].spriteIdx, new Point(start.X, start.Y + 5));
            bool mouseover = boxsize.Intersects(BaseGame.mouseInput.MousePosition);

            game.DrawStyledString(quantity + " x ", new Vector2(start.X, start.Y + 64), TextStyleEnum.Title, TextAlignment.Center);

            // Shifts the star row left by half the rating times 10. For example, rating 3 at
            // start.X 400 gives x_diff 385, with stars at 385, 405 and 425. A rating of -1, used
            // for the extra blacksmith items, draws no stars because the loop does not run.
            int x_diff = start.X - (int)(((float)rating / 2) * 10);

            for (int i = 0; i < rating; i++)
            {
                UI_Helpers.DrawCenteredSprite(game, 7101, new Point(x_diff + (i * 20), start.Y - 30), Color.White);
            }

            start.X = start.X + 100;
        }

        /// <summary>
        /// Called each frame after Draw. Accept fires on pad A, a primary click while hovering the
        /// accept hint, or the UI_ACCEPT key mapping. Cancel fires on a B press, a primary click on
        /// the cancel hint, or Escape.
        /// </summary>
        internal void Update()
        {
            if (BaseGame.IsButtonJustDown(Buttons.A) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked() || GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT)))
            {
                AgreedToChoice();
                // Only a player still in ChoicePrompt mode is returned to free movement, so any
                // mode that AgreedToChoice set is kept.
                if (GameStatePlayGame.player.playerMode == PlayerMode.ChoicePrompt)
                {
                    GameStatePlayGame.player.SetPlayerMode(PlayerMode.FreeMove);
                }
                // If a banner that waits for any key is showing, for example one set by
                // AgreedToChoice, the player switches to the read mode. This runs after the check
                // above and overrides FreeMove, except while minigame rules are shown.
                if (ScreenBannerManager.IsShowingAnyKeyDismiss && GameStatePlayGame.player.playerMode != PlayerMode.MiniGameRules)
                {
                    GameStatePlayGame.player.SetPlayerMode(PlayerMode.AnyKeyDismissRead);
                }
            }

            if (BaseGame.WasButtonPressed(Buttons.B) || (mouseOverCancel && GameStatePlayGame.IsPrimaryMouseButtonClicked() || BaseGame.WasKeyPressed(Keys.Escape)))
            {
                // Declining an order and declining a trade are handled the same way: the reject
                // sound plays, the current order is marked Declined, and the customer's intent is
                // cleared. Any other choice just closes the prompt.
                if (this.choice == PlayerChoice.AcceptOrder)
                {
                    ShopLevelData sData = GameStatePlayGame.currentMap.GetShopData(GameStatePlayGame.player.ObjToInteract.HomeID);
                    SoundManager.PlaySound("RejectOrder");
                    sData.currentlyServingOrder.Declined = true;
                    sData.ClearCustomerIntent();
                }
                else if (this.choice == PlayerChoice.AcceptTrade)
                {
                    ShopLevelData sData = GameStatePlayGame.currentMap.GetShopData(GameStatePlayGame.player.ObjToInteract.HomeID);
                    SoundManager.PlaySound("RejectOrder");
                    sData.currentlyServingOrder.Declined = true;
                    sData.ClearCustomerIntent();
                }
                // This runs on every cancel, so the prompt closes even when nothing else changes.
                GameStatePlayGame.player.SetPlayerMode(PlayerMode.FreeMove);
            }
        }

        /// <summary>
        /// Applies the accepted choice. A case that fails its brass check shows an error banner and
        /// returns before changing anything. A choice with no case here changes nothing.
        /// </summary>
        private void AgreedToChoice()
        {
            switch (choice)
            {
                case PlayerChoice.AnimalRacing:
                    {                        
                        GameStatePlayGame.player.PrepForAnimalRacing(false);
                    }
                    break;
                case PlayerChoice.AnimalRacingPlayer:
                    {                        
                        GameStatePlayGame.player.PrepForAnimalRacing(true);
                    }
                    break;
                case PlayerChoice.BuyItem:
                    {
                        if (GameStatePlayGame.player.ObjToInteract != null && GameStatePlayGame.player.ObjToInteract.Stall != null)
                        {
                            GameStatePlayGame.player.ObjToInteract.Stall.HandleBuy();
                        }
                    }
                    break;
                case PlayerChoice.ThrowingMinigame:
                    {
                        // Charges the one brass per go stated in the intro text, then starts the
                        // minigame.
                        GameStatePlayGame.player.ChangeBrass(-1);
                        GameStatePlayGame.player.PlayMinigame();
                    }                                        
                break;
            case PlayerChoice.Divorce:
                {
                    if (GameStatePlayGame.player.BrassCount < 500)
                    {
                        ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "You can't afford this currently", "", 2);
                        return;
                    }
                    // The fee is taken only when the partner ID is found in PermanentSimLookup;
                    // otherwise nothing changes and no banner is shown. A found partner sim is
                    // detached from its home and levels by setting them to -1, and is then
                    // deactivated. The player's Partner and AncientSpiritChoice are both reset to
                    // -1.
                    if (SimManager.PermanentSimLookup.ContainsKey(GameStatePlayGame.saveData.PlayerData.Partner))
                    {
                        GameStatePlayGame.player.ChangeBrass(-500);
                        SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner].AssociatedHome = -1;
                        SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner].AssociatedLevel = -1;
                        SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner].CurrentLevel = -1;
                        SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner].Active = false;
                        GameStatePlayGame.saveData.PlayerData.DeactivateGatherForNPC(GameStatePlayGame.saveData.PlayerData.Partner);
                        GameStatePlayGame.saveData.PlayerData.Partner = -1;
                        GameStatePlayGame.saveData.PlayerData.AncientSpiritChoice = -1;
                        ScreenBannerManager.SetupTextToDisplay(BannerType.Large, "Divorced", TextManager.GiveMeTextFromSingleLineGroup("DivorceMessage", true, ""));
                    }
                }
                break;
                case PlayerChoice.BuyShop:
                    {
                        // ShopCost here is the value SetShopToBuy copied from the shop's
                        // ShopPrice.
                        if (GameStatePlayGame.player.BrassCount < this.ShopCost)
                        {
                            ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "You can't afford this currently", "", 2);
                            return;
                        }

                        Shop mainToBuy = GameStatePlayGame.saveData.GetShopForHomeID(this.shopToBuyID);
                        // Goods stores are prepared for sale before the purchase is recorded.
                        if (mainToBuy.typeOfShop == ShopType.GoodsStore)
                        {
                            mainToBuy.PrepForSale();
                        }
                        // Ownership is recorded in two places: by home ID in the save data's
                        // ShopsOwned, and as a Shop object in the player's OwnedShops. The Count
                        // check below reads the list after this Add, so a count of 1 means this is
                        // the first shop.
                        GameStatePlayGame.saveData.PlayerData.ShopsOwned.Add(this.shopToBuyID);
                        GameStatePlayGame.player.OwnedShops.Add(mainToBuy);                       
                        GameStatePlayGame.player.ChangeBrass(-ShopCost);

                        // The shop's book is marked as picked up. Apothecaries also get four fixed
                        // book IDs.
                        GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(PlayerEntity.GetShopBookToShow(mainToBuy));

                        if(mainToBuy.typeOfShop == ShopType.Apothecary)
                        {
                            GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(74);
                            GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(75);
                            GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(76);
                            GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(77);
                        }

                        if (GameStatePlayGame.player.OwnedShops.Count == 1)
                        {
                            ScreenBannerManager.SetupTextToDisplay(BannerType.Large, "Congratulation on buying your first shop!", "A new shop provides new opportunities and free stuff.\n" + GetFirstShopDescription(mainToBuy.typeOfShop));
                        }
                        else
                        {
                            ScreenBannerManager.SetupTextToDisplay(BannerType.Large, "You bought another shop!", "A new shop provides new opportunities and free stuff.\n" + GetFirstShopDescription(mainToBuy.typeOfShop));
                        }

                        // After the shop is recorded as ShopBought, it is reset for player
                        // ownership and its closed state is toggled.
                        GameStatePlayGame.player.ShopBought = this.shopToBuyID;
                        mainToBuy.ResetForPlayerOwned();
                        mainToBuy.ToggleStoreClosed();

                        // Selects a temporary music track for four specific shop IDs. Other IDs
                        // keep the current music, but resumeMusicOnEnd is still set.
                        if (shopToBuyID == 9)
                        {
                            GameStatePlayGame.SwitchInTempMusic("Candlewych Smithy Acquisition", true, false, false, false);
                        }
                        else if (shopToBuyID == 29)
                        {
                            GameStatePlayGame.SwitchInTempMusic("Poppyhill Smithy Acquisition", true, false, false, false);
                        }
                        else if (shopToBuyID == 8)
                        {
                            GameStatePlayGame.SwitchInTempMusic("Candlewych Goods Store Acquisition", true, false, false, false);
                        }
                        else if (shopToBuyID == 28)
                        {
                            GameStatePlayGame.SwitchInTempMusic("Poppyhill Goods Store Acquisition", true, false, false, false);
                        }

                        GameStatePlayGame.resumeMusicOnEnd = true;
                        
                        //give starter items
                        if (mainToBuy.typeOfShop == ShopType.Blacksmith)
                        {
                            // The ore ID defaults to 164 for shop IDs not listed, the same mapping
                            // GetOretype returns. The items given here are the extras shown in the
                            // DrawItemsForBuying preview, and each is given only if the player
                            // does not already have it.
                            int oreType = 164;
                            if (this.shopToBuyID == 9)
                            {
                                GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(179);
                                GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(180);
                                GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(350);
                                oreType = 164;
                            }
                            else if (this.shopToBuyID == 29)
                            {
                                GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(171);
                                GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(441);
                                oreType = 410;
                            }
                            else if (this.shopToBuyID == 42)
                            {
                                GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(174);
                                GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(177);
                                oreType = 161;
                            }
                            // The second argument is the same value the apothecary branch fills
                            // from GetStarRating. These ten calls match the preview's rating-1,
                            // rating-2 and rating-3 rows.
                            mainToBuy.AddStock(oreType, 1);  // 5
                            mainToBuy.AddStock(oreType, 1);
                            mainToBuy.AddStock(oreType, 1);
                            mainToBuy.AddStock(oreType, 1);
                            mainToBuy.AddStock(oreType, 1);
                            mainToBuy.AddStock(oreType, 2);  // plus 4
                            mainToBuy.AddStock(oreType, 2);
                            mainToBuy.AddStock(oreType, 2);
                            mainToBuy.AddStock(oreType, 2);
                            mainToBuy.AddStock(oreType, 3); // plus 1
                        }
                        else if (mainToBuy.typeOfShop == ShopType.Apothecary)
                        {
                            // Calls AddStock once per loot-table entry, so an item listed twice is
                            // stocked twice, which matches the count in the preview. Every entry
                            // uses the table's star rating.
                            for (int i = 0; i < LootManager.LootTables[mainToBuy.ShopData.ShopSaleLoottable].Count; i++)
                            {
                                mainToBuy.AddStock(LootManager.LootTables[mainToBuy.ShopData.ShopSaleLoottable].GetLootPosition(i), LootManager.LootTables[mainToBuy.ShopData.ShopSaleLoottable].GetStarRating());
                            }
                        }
                    }
                    break;
                case PlayerChoice.AcceptOrder:
                    {
                        // The null check is made on the current map's shop data. The order is then
                        // added to the saved Shop found by sData.ShopID, marked Accepted, and that
                        // shop's customer intent is cleared.
                        ShopLevelData sData = GameStatePlayGame.currentMap.GetShopData(GameStatePlayGame.player.ObjToInteract.HomeID);
                        if (sData.currentlyServingOrder != null)
                        {
                            SoundManager.PlaySound("AcceptOrder");
                            Shop ss = GameStatePlayGame.saveData.GetShopForHomeID(sData.ShopID);
                            ss.AddOrder(ss.ShopData.currentlyServingOrder);                            
                            ss.ShopData.currentlyServingOrder.Accepted = true;
                            ss.ShopData.ClearCustomerIntent();                               
                        }
                    }
                    break;
                case PlayerChoice.AcceptTrade:
                    {
                        // Unlike an order, an accepted trade is only marked Accepted: no AddOrder
                        // runs and the intent is not cleared here.
                        ShopLevelData sData = GameStatePlayGame.currentMap.GetShopData(GameStatePlayGame.player.ObjToInteract.HomeID);
                        if (sData.currentlyServingOrder != null)
                        {
                            SoundManager.PlaySound("AcceptOrder");
                            Shop ss = GameStatePlayGame.saveData.GetShopForHomeID(sData.ShopID);
                            ss.ShopData.currentlyServingOrder.Accepted = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the ore item ID shown in the purchase preview; shop IDs not listed give 164. It
        /// duplicates the mapping used inline in AgreedToChoice, so the two must change together.
        /// </summary>
        private static int GetOretype(int shopToBuyID)
        {
            int oreType = 164;
            if (shopToBuyID == 9)
            {
                oreType = 164;
            }
            else if (shopToBuyID == 29)
            {
                oreType = 410;
            }
            else if (shopToBuyID == 42)
            {
                oreType = 161;
            }
            return oreType;
        }

        /// <summary>
        /// Must be called before a BuyShop prompt is drawn or accepted. It stores the home ID and
        /// copies that shop's ShopPrice into ShopCost.
        /// </summary>
        internal void SetShopToBuy(int homeID)
        {            
            shopToBuyID = homeID;
            ShopCost = GameStatePlayGame.saveData.GetShopForHomeID(homeID).ShopPrice;
        }

        /// <summary>
        /// Supplies the second line of the purchase banner. Blacksmiths get the ore-and-moulds
        /// text; every other type gets the current-inventory text.
        /// </summary>
        private string GetFirstShopDescription(ShopType typeOfShop)
        {
            if (typeOfShop == ShopType.Blacksmith)
            {
                return "In this case some Ore and any Moulds that shop has on offer";
            }
            else
            {
                return "In this case the shop's current inventory";
            }
        }
    }
}
