/*
 * Selection stage of the smithing minigame: two inventory panels, one filtered to moulds and one
 * to crafting materials, each with a label naming the hovered item, plus a craft hint. Craft runs
 * Begin, which passes the first slot of each panel to Blacksmith.SetOre. Begin then checks the
 * Vorpal ore rule and the apprentice fee, removes one ore and calls Progress. Update enables the
 * craft hint only when both first slots hold an item.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Inventory;
using TopDownEditor.NewUI.Screens.Ledger;

namespace TopDownEditor.NewUI.Blacksmith
{
    class ItemSelection : UIElementBase
    {
        UIInventory mould;
        UIInventory ore;
        Blacksmith blacksmith;
        UI_ControlHint craft;
        UILabel mouldName, oreName;
        public ItemSelection(UIElementBase parent, Blacksmith blacksmith) : base(parent)
        {
            this.blacksmith = blacksmith;

            // give the player a sickle mould if they have none
            if (GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(FilterForItems.BLACKSMITH_MOULD).Count == 0)
                GameStatePlayGame.player.StoreObject(new PickupableObject(ItemLookup.Sickle_Mould));

            // Both panels take their selection from slot 0 of their item list, which Begin and
            // Update read.
            mould = new UIInventory(this, UIInventory.Configurations.Blacksmith, blacksmith.Shop,this, game, false, FilterForItems.BLACKSMITH_MOULD);
            ore = new UIInventory(this, UIInventory.Configurations.Blacksmith, blacksmith.Shop, this, game, false, FilterForItems.BLACKSMITH_CRAFTING);
            mouldName = new UILabel(mould, "", new Point(0, -48), UILabel.TextHAlignments.Center).Align(Aligns.X) as UILabel;
            oreName = new UILabel(ore, "", new Point(0, -48), UILabel.TextHAlignments.Center).Align(Aligns.X) as UILabel;
            craft = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Craft", UIManagerBase.Actions.UI_Accept);
            // Keeps the craft hint drawn even when another root, such as a popup, is on top.
            craft.OnlyDrawIfCurrentRoot = false;
            craft.Activated += () => Begin(blacksmith.Shop);

            Root.CentralBottomControlHintOffset = -244;
            UI_ControlHint leave = new UI_ControlHint(Root, UIRoot.Corners.TopLeft, "UI_Leave", UIManagerBase.Actions.UI_Cancel);
            leave.Activated += Manager.RequestCloseAllRoots;

            // Only a player-owned shop gets the hint that opens its order ledger.
            if (blacksmith.Shop != null)
            {
                bool playerOwnShop = blacksmith.Shop.IsPlayerOwned();

                if (playerOwnShop)
                {
                    UI_ControlHint hint = new UI_ControlHint(Root, UIRoot.Corners.TopLeft, "UI_Blacksmith_ViewOrders", UIManagerBase.Actions.UI_USE_LEFT);
                    hint.Activated += () => Ledger.Open(blacksmith.Shop.HomeID);
                }
            }

            // Shows brass only when there is a shop and the player does not own it.
            if (blacksmith.Shop != null && !blacksmith.Shop.IsPlayerOwned() && GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
                BrassDisplay.CreateTopMiddle(Root);
        }

        private void Begin(Shop shop)
        {
            // SetOre runs before the checks below, so it also runs on a craft attempt that is then
            // refused.
            blacksmith.SetOre(ore.SelectableItemList.items[0].PickupableObject.PickupableObject, mould.SelectableItemList.items[0].PickupableObject.PickupableObject);

            // A Vorpal sword mould needs Abysstone ore. Any other ore shows a warning and returns
            // before any fee is charged or ore is removed.
            if (blacksmith.Mould.UniqueID == (int)ItemLookup.Vorpal_Sword_Mould && blacksmith.Ore.UniqueID != (int)ItemLookup.Abysstone_Ore)
            {
                PopUpBoxPrefab.PopUpSimpleText("UI_Blacksmith_VorpalWarning",
                    width: 180,
                    substitute: StringCache.GetItemTag((int)ItemLookup.Abysstone_Ore));
                return;
            }

            if (shop != null && !shop.IsPlayerOwned() && GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
            {
                // ApprenticeCost is applied as a signed change to brass. For example, with 10
                // brass and a cost of -15 the sum is -5, so the craft is refused.
                if (GameStatePlayGame.player.BrassCount + GameStatePlayGame.balance.ApprenticeCost < 0)
                {
                    PopUpBoxPrefab.PopUpSimpleText("UI_CannotAfford", width: 180);
                    return;
                }
                GameStatePlayGame.player.ChangeBrass(GameStatePlayGame.balance.ApprenticeCost);
            }

            // Removes one unit matching the ore's id and star rating. For an owned shop the call
            // is also given the shop's Larder_Materials.
            if (shop != null && shop.IsPlayerOwned())
                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(blacksmith.Ore.UniqueID, blacksmith.Ore.StarRating, blacksmith.Shop.Larder_Materials);
            else
                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(blacksmith.Ore.UniqueID, blacksmith.Ore.StarRating);

            blacksmith.Progress();
        }

        /// <summary>
        /// Each name label shows the hovered item only while its own grid is selected, and shows
        /// empty text otherwise.
        /// </summary>
        protected override void Update()
        {
            if (mould.ObjectGrid.IsSelfSelected)
                mouldName.SetText(mould.ObjectGrid.Hovered == null ? "" : mould.ObjectGrid.Hovered.PickupableObject.DisplayName);
            else
                mouldName.SetText("");

            if (ore.ObjectGrid.IsSelfSelected)
                oreName.SetText(ore.ObjectGrid.Hovered == null ? "" : ore.ObjectGrid.Hovered.PickupableObject.DisplayName);
            else
                oreName.SetText("");

            // The craft hint is hidden unless both slot-0 entries hold an item, which protects the
            // reads in Begin.
            craft.Disabled = mould.SelectableItemList.items[0].PickupableObject != null && ore.SelectableItemList.items[0].PickupableObject != null ? UIElementBase.DisabledValues.Enabled : UIElementBase.DisabledValues.HideButtonOnly;
        }
    }
}
