/*
 * A queued shop customer brings a random fruit for the shop to buy. Entering the shop builds the
 * order, reaching the front of the line registers the trade intent, and HandleBarterEnd marks the
 * order accepted. After the choice, an accepted trade pays the customer and removes the order.
 */
using Microsoft.Xna.Framework;
using System;

namespace TopDownEditor {

	internal class SimOrder_GoodStoreTradeIn : SimOrder_ShopQueuer {
		
		public override SimActivity GetActivity() { return SimActivity.NONE; }

		public SimOrder_GoodStoreTradeIn(Shop shop) : base(shop, null) {
		}

		protected override string GetAwaitingServiceLine() {
			return GetCachedLine("GS_TRADE_AWAITING_SERVICE");
		}

		public override string ToString() {
			return "Tradein";
		}

		internal override void Draw(MonoProtoFramework.BaseGame game) {
			base.Draw(game);

			if (myOrder != null && myOrder.ItemID != -1 && !myOrder.Accepted && !myOrder.Declined && state != OrderState.LEAVING) {
				// The bubble sits 55 pixels above the sim and bobs up to 4 pixels following a sine
				// of game time.
				Point bubblepos = new Point(sim.moveComp.Location.Center.X, sim.moveComp.Location.Y - 55 + (int)(Math.Sin(MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds * 5 ) * 4));
				MonoProtoFramework.UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6183, bubblepos);
				MonoProtoFramework.UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[myOrder.ItemID].GetInGameSprite(), bubblepos);
			}
		}

		protected override void HandleEnteredShop() {
			myOrder = new CustomerOrder();
			myOrder.ItemID = LootManager.GetRandomPickupBasedOnType(PickupType.FRUIT);
			// Random.Next excludes its upper bound, so the rating is 1 to 4.
			myOrder.Rating = MonoProtoFramework.BaseGame.randgenerator.Next(1, 5);

			if (myOrder != null) { myOrder.CustomerRegion = sim.GetAssociatedRegion(); }

			ScriptSim_NPC npc = sim as ScriptSim_NPC;
			int min = 1;
			if (npc != null) {
				// min is the barter skill / 7 share of the sell value, and at least 1. A skill of
				// 3.5 with a value of 100 gives 50, so the price falls in 50..99; when min reaches
				// the value, the price is min.
				min = Math.Max(1, (int)(npc.GetBarterSkill() / 7d * LootManager.FullItemLookup[myOrder.ItemID].GetMoneyToSell(myOrder.Rating)));
			}
			myOrder.Price = MonoProtoFramework.BaseGame.randgenerator.Next(min, Math.Max(min, LootManager.FullItemLookup[myOrder.ItemID].GetMoneyToSell(myOrder.Rating)));

			base.HandleEnteredShop();
		}

		protected override void ReactToFirstInLine() {
			shop.ShopData.SetCustomerIntent(CustomerRequest.GS_TRADEITEM, myOrder, npc);
			base.ReactToFirstInLine();
		}

		protected override void HandleCustomPreQueue() {
		}

		internal void HandleBarterEnd() {
			myOrder.Accepted = true;
		}

		protected override void ReactToChoiceEnd() {
			if (myOrder.Accepted) {
				// They traded their item
				// the owner gets some rep for this
				if (shop.IsPlayerOwned()) {
					// Negative prices record the shop paying out, and the player receives the
					// item.
					shop.ProcessTransaction(new ShopTransaction()
					{
						rep = GameStatePlayGame.shopBalance.tradeInRep,
						item = myOrder.ItemID,
						afterBarterPrice = -myOrder.Price,
						price = -myOrder.Price,
						quantity = 1
					});
					GameStatePlayGame.player.StoreObject(myOrder.GetItem(), false);
				}


				// The intent and order are cleared for any accepted trade, whether or not the
				// player owns the shop; a declined order is left untouched here.
				shop.ShopData.ClearCustomerIntent();

				shop.CustomerOrders.Remove(myOrder);
			}
		}
	}
}
