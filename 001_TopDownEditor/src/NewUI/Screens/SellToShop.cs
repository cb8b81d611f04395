/*
 * Builds a sell-to-shop screen: an inventory grid limited to the categories the shop buys, with
 * category tabs and an info sheet, plus a popup where the player picks a quantity to sell.
 * Clicking an item only stores it, and the screen's next Update opens the popup. The popup
 * reprices the sale whenever the quantity changes and dims Sell when the shop's remaining daily
 * funds cannot cover it. Selling pays the player, takes the amount from the shop's daily funds,
 * removes the items and refreshes the grid's counts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Screens.Storage;

namespace TopDownEditor.NewUI.Screens
{
   internal class SellToShop : UIElementBase
   {
      private Shop shop;
      private TabbedPanels sideTabs;
      private TabbedPanels tabs;
      private UI_ObjectGrid grid;
      private PickupableObject toSell;
      private Dictionary<string, FilterForItems> filters;

      /// <summary>
      /// The screen gets its own new root, so the Back hint's RequestCloseRoot closes the whole
      /// screen.
      /// </summary>
      public static void Open(Shop shop)
      {
         UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true);
         new SellToShop(root, shop);
         UI_ControlHint back = new UI_ControlHint(root, UIRoot.Corners.TopLeft, "UI_Close", UIManagerBase.Actions.Back);
         back.Activated += UIManagerBase.Instance.RequestCloseRoot;
      }

      private SellToShop(UIElementBase parent, Shop shop) : base(parent, new Rectangle(-48, -56, 0, 0))
      {
         this.shop = shop;
         Align(Aligns.Center);
         // A GoodsStore shop only takes ITEMS; every other shop type also takes weapons, armor and
         // runes.
         FilterForItems mask =
            shop.typeOfShop == ShopType.GoodsStore ? FilterForItems.ITEMS
               : FilterForItems.ITEMS | FilterForItems.WEAPONS | FilterForItems.Armor | FilterForItems.Rune;
         grid = UI_ObjectGrid.CreateInNineSlice(this, 8, 4, Clicked, new Point(0, 96), Aligns.Center, mask, true, UINineSlice.Types.Inventory, null, TextManager.Get("UI_SellToShop_Title"), false, true);
         tabs = new TabbedPanels(grid.Parent.Parent, new Point(0, 1), TabbedPanels.Styles.Top);
         // Each key in the chosen dictionary becomes a tab whose handler is ChangeTab. ChangeTab
         // then looks the current key up both here and in Inventory.UIInventory.Filters, so every
         // key must exist in both.
         filters = shop.typeOfShop == ShopType.GoodsStore ? Storage.Storage.GoodsStoreItems : Storage.Storage.BlacksmithSoldItems;
         foreach (var t in filters)
         {
            tabs.AddTabWithoutPanel(t.Key, t.Key.ToLowerInvariant(), TextManager.Get(t.Key), ChangeTab);
         }
         //Shift over the tabs from the centre point if the grid is shifted.
         Offset.Width = grid.Offset.Width;
         // sideTabs is assigned only here, after the top tabs and their handlers exist, which is
         // why ChangeTab checks it for null.
         sideTabs = new TabbedPanels(this, new Point(2, -16), TabbedPanels.Styles.Side);
         SendChildToBack(sideTabs);
         var title = BrassDisplay.CreateTopMiddle(Root);
         title.LockColorToWhite = true;
         var info = new Inventory.InfoSheets(grid.Parent.Parent.Parent, new Rectangle(354, -32, 128, 180), grid, false, false);
         info.Parent.SendChildToBack(info);
      }

      /// <summary>
      /// Returns true and only records the item; the popup opens from Update.
      /// </summary>
      private bool Clicked(UIPickupableObject obj, bool inRing)
      {
         toSell = obj.PickupableObject;
         return true;
      }

      protected override void Update()
      {
         // toSell is cleared after opening so the popup opens once per click rather than every
         // frame.
         if (toSell != null)
         {
            SellPopup.Open(toSell, shop, grid);
            toSell = null;
         }
      }

      private void ChangeTab()
      {
         grid.SetInventoryFilter(filters[tabs.CurrentPanelKey]);
         if (sideTabs != null)
         {
            Inventory.UIInventory.SetSideTabs(sideTabs, Inventory.UIInventory.Filters[tabs.CurrentPanelKey], grid, null);
         }
      }
   }

   // ##############################################################################################

   internal class SellPopup : UIElementBase
   {
      private int lastQuantity;
      private UI_ControlHint sell;
      private UINumberInput number;
      private PickupableObject pickup;
      private UI_ObjectGrid grid;
      private int cost;
      private Shop shop;
      /// <summary>
      /// Recomputed on each read from the current quantity, e.g. 3 items at a cost of 4 gives 12.
      /// </summary>
      private int TotalCost => number.Value() * cost;

      public static void Open(PickupableObject obj, Shop shop, UI_ObjectGrid grid)
      {
         UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true);
         new SellPopup(root, obj, shop, grid).Align(Aligns.Center);
      }

      private SellPopup(UIElementBase parent, PickupableObject obj, Shop shop, UI_ObjectGrid grid) : base(parent, new Rectangle(0, 0, 128, 152))
      {
         this.shop = shop;
         this.grid = grid;
         pickup = obj;
         // The shop pays one less than the item's sell value, but never below 1: a value of 10
         // gives 9, and values of 1 or 0 give 1.
         cost = Math.Max(1, obj.GetMoneyToSell() - 1);
         UINineSlice ns = new UINineSlice(this, UINineSlice.Types.Paper_Decorated, new Rectangle(0, 0, 128, 152));
         new UILabel(ns, TextManager.GetSub("UI_SellToShop_ShopFunds", StringCache.GetCost(shop.RemainingFundsForDay)), new Point(0, 8), UILabel.TextHAlignments.Centre).Align(Aligns.Top);
         // The icon shows a copy of the item with its star rating set explicitly. Its count is set
         // to how many the player holds at that rating, so the player's own item is not altered.
         var icon = new UIPickupableObject(ns, new PickupableObject(obj)
         {
            StarRating = obj.StarRating
         }, UIPickupableObject.Features.None, null, new Point(0, 32)).Align(Aligns.Top) as UIPickupableObject;
         icon.PickupableObject.Count = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(obj.UniqueID, obj.StarRating);
         icon.MaximiseStars();
         new UILabel(ns, TextManager.GetSub("UI_SellToShop_Each", StringCache.GetCost(cost)), new Point(0, 72), UILabel.TextHAlignments.Centre).Align(Aligns.Top);
         // The last bound is the player's count at this item's rating, so the chosen quantity
         // cannot exceed what they hold.
         number = new UINumberInput(ns, 0, 96, 1, GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(obj.UniqueID, obj.StarRating), true).Align(Aligns.Top) as UINumberInput;
         sell = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_SellToShop_Sell", UIManagerBase.Actions.Start);
         sell.Activated += Sell;
         var back = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Cancel", UIManagerBase.Actions.Back);
         back.Activated += Manager.RequestCloseRoot;
         Root.CentralBottomControlHintOffset = -93;
         BrassDisplay.CreateTopMiddle(Root);
      }

      protected override void Update()
      {
         // lastQuantity starts at 0, so the first Update with a nonzero quantity sets the button
         // text and its enabled state.
         if (lastQuantity != number.Value())
         {
            lastQuantity = number.Value();
            sell.SetText(TextManager.GetSub("UI_SellToShop_Sell", StringCache.GetCost(number.Value() * cost)));
            sell.Disabled = shop.RemainingFundsForDay >= TotalCost ? DisabledValues.None : DisabledValues.SilentAndDimmed;
         }
      }

      private void Sell()
      {
         // Funds are checked again here, not only through the dimmed button. TotalCost stays the
         // same through the method because the quantity is unchanged.
         if (shop.RemainingFundsForDay >= TotalCost)
         {
            GameStatePlayGame.player.ChangeBrass(TotalCost);
            shop.RemainingFundsForDay -= TotalCost;
            // Items are removed one at a time by ID and star rating, once for each unit sold.
            for (int i = 0; i < number.Value(); i++)
            {
               GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(pickup.UniqueID, pickup.StarRating);
            }
            grid.UpdateQuantities();
            Manager.RequestCloseRoot();
         }
      }
   }
}
