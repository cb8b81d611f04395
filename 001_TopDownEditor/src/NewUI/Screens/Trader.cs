/*
 * Sells a trader NPC's stock through a 4-by-4 object grid paid for in brass. Open builds the
 * screen on a root that closes on an outside click, then adds the brass display that Click shakes.
 * The constructor loads the selling list via SetupItems, drops sold-out entries and builds the
 * grid with cost labels and info sheets. Click checks quantity and brass, gives the item, deducts
 * brass, uses up shop stock, may teach a recipe and decrements the count.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;
using System;
using TopDownEditor.NewUI.Inventory;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Screens
{
    class Trader : UIElementBase
    {
        /// <summary>
        /// Each object's Count is its remaining quantity, decremented by one per purchase.
        /// </summary>
        private List<PickupableObject> contents;
        private UI_ObjectGrid grid;

        /// <summary>
        /// Null when the NPC has no shop or the shop is player-owned; then no stock is consumed.
        /// </summary>
        private Shop shop;

        /// <summary>
        /// Assigned by Open after construction; Click shakes it when the player cannot afford an
        /// item.
        /// </summary>
        BrassDisplay brass;

        public static void Open(ScriptSim_NPC sim)
        {
            var root = UIManagerBase.Instance.AddNewRoot();
            root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
            var window = new Trader(root, sim).Align(Aligns.Center) as Trader;
            window.brass = BrassDisplay.CreateTopMiddle(root);
        }

        public Trader(UIElementBase parent, ScriptSim_NPC sim) : base(parent, new Rectangle(-64, 0, 210, 210))
        {
            // Must run first, because contents is filtered and handed to the grid below.
            SetupItems(sim);

            var bg = new UISprite(this, "UI/Shop", "trader_base").Align(Aligns.Center);
            contents.RemoveAll(c => c.Count == 0);
            grid = new UI_ObjectGrid(bg, new Point(16, -24), new Point(4, 4), UIPickupableObject.Features.Pressable, Click, contents).Align(Aligns.Center) as UI_ObjectGrid;

            var infoSheets = new InfoSheets(this, new Rectangle(129, -16, 128, 200), grid, false, true).Align(Aligns.TopRight) as InfoSheets;
            infoSheets.AnimateIn(AnimationTypes.SquishyX, 1f, 1.8f, 0f, false, null, null);
            // Sent behind the grid so the grid draws over the sheets.
            SendChildToBack(infoSheets);

            grid.SetLabelsToCost();

            // Any slot whose object has no quantity left is cleared and shows no number.
            foreach (var slot in grid.Contents)
            {
                if (slot.PickupableObject.Count <= 0)
                {
                    slot.PickupableObject = null;
                    slot.DrawQuantity = UIPickupableObject.NumberModes.None;
                }
            }

            var hints = new UI_ControlHint(Root, UIRoot.Corners.TopRight, "UI_Close", UIManagerBase.Actions.MenuSecondary);
            hints.Activated += Manager.RequestCloseRoot;
        }

        void SetupItems(ScriptSim_NPC sim)
        {
            shop = GameStatePlayGame.saveData.GetShopForHomeID(sim.AssociatedHome);
            if (shop != null)
            {
                // For a player-owned shop the selling list is not rebuilt, and items get a null
                // ParentShop.
                if (shop.IsPlayerOwned())
                {
                    shop = null;
                }
                else
                {
                    sim.SetupSellingList(shop.LootTableID);
                    sim.SetupExtraSellingList(shop);
                }
            }
            contents = sim.GetSellingList();
            foreach (var p in contents)
            {
                p.ParentShop = shop;
            }
        }

        bool Click(UIPickupableObject obj, bool inRing)
        {
            UIPickupableObject icon = obj;
            PickupableObject o = icon.PickupableObject;
            if (o.Count <= 0)
            {
                return false;
            }
            // Strict comparison, so exactly enough brass allows the purchase.
            if (GameStatePlayGame.player.BrassCount < o.GetCost())
            {
                icon.Shake(1f, ShakeModes.Linear);
                brass.Shake(1f, ShakeModes.Linear);
                return false;
            }
            int uniqueId = o.UniqueID;
            // Both branches give one item with its star rating; for seeds, three further new
            // objects from the loot manager are also stored, so one purchase gives four.
            if (o.typeOfPickup != PickupType.SEED)
            {
                GameStatePlayGame.player.HandleSimplePickupableObject(new SimplePickupableObject(uniqueId)
                {
                    StarRating = o.StarRating
                });
            }
            else
            {
                GameStatePlayGame.player.HandleSimplePickupableObject(new SimplePickupableObject(uniqueId)
                {
                    StarRating = o.StarRating
                });
                GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(uniqueId));
                GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(uniqueId));
                GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(uniqueId));
            }
            GameStatePlayGame.player.ChangeBrass(-o.GetCost());
            // Stock is consumed only when this shop holds an entry with the same id and star
            // rating.
            if (shop != null && shop.HasItemInStock(new Stock
            {
                UID = uniqueId,
                StarRating = o.StarRating
            }))
            {
                shop.UseOneStockItem(uniqueId, o.StarRating);
            }
            // The recipe is learned only for apothecary results that are branded cures while the
            // player owns an apothecary; the Contains check avoids duplicate entries.
            if (Component_Inventory.MatchesFilter(o, FilterForItems.APOTH_RESULTS, false) && GameStatePlayGame.saveData.OwnsShopOfType(ShopType.Apothecary) && GameStatePlayGame.ApothRecipeManager.GetCureQuality(uniqueId) == ApothResult.BrandedCure && !GameStatePlayGame.saveData.PlayerData.KnownRecipes.Contains(uniqueId))
            {
                GameStatePlayGame.saveData.PlayerData.KnownRecipes.Add(uniqueId);
            }
            o.Count--;
            // At zero the slot stays but hides its number and stars; later clicks return false at
            // the count check.
            if (o.Count == 0)
            {
                icon.DrawQuantity = UIPickupableObject.NumberModes.None;
                icon.DrawStars = false;
            }
            return true;
        }
    }
}
