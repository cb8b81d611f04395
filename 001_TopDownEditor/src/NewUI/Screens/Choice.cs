/*
 * Opens the prompt for a player choice about the object the player is interacting with. Buying a
 * stall item and playing the throwing minigame use a confirm popup with a cancel button and a
 * brass display. Accepting a trade or a customer order instead opens a dialogue with the customer
 * currently being served and returns early. The throwing game and the trade check brass again when
 * the confirm option is chosen, so their prompts open even when the player cannot pay.
 */
using System;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using static MonoProtoFramework.NewUI.UIElementBase;

namespace TopDownEditor.NewUI.Screens
{
	class Choice
	{
		public static void Open(PlayerChoice choiceType)
		{
			InteractableObject obj = GameStatePlayGame.player.ObjToInteract;

			string key = "";
			string sub = null;
			string sub2 = null;
			string yay = "UI_OK";
			string nay = "UI_Cancel";
			string brassStr = null;
			bool createBrass = false;
			Action action = null;

			switch (choiceType)
			{
				case PlayerChoice.BuyItem:
				key = "UI_Choice_PurchaseItem";
				sub = obj.stall.GetItemDisplayName();
				// The cost string fills both the second text substitution and the popup's brass
				// label.
				sub2 = brassStr = StringCache.Get(obj.stall.GetItemCost());
				yay = "UI_BuyCost";
				createBrass = true;
				action = new Action(() => { Buy(obj.stall); });
				break;

				case PlayerChoice.ThrowingMinigame:
				key = "UI_Choice_ThrowingGame";
				sub = StringCache.Get(5);
				yay = "UI_Play";
				createBrass = true;
				// The minigame costs a fixed 5 brass, checked after the popup closes; if brass is
				// short, an error banner shows and nothing is charged.
				action = new Action(() => {
					UIManagerBase.Instance.RequestCloseRoot();
					if (GameStatePlayGame.player.BrassCount < 5)
					{
						ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, TextManager.Get("NOT_ENOUGH_BRASS_ERROR"), "", 2.0, -1, -1, true);
						return;
					}
					GameStatePlayGame.player.ChangeBrass(-5); GameStatePlayGame.player.PlayMinigame(); });
				break;

				case PlayerChoice.AcceptTrade:
				AcceptTrade();
				return;

				case PlayerChoice.AcceptOrder:
				AcceptOrder();
				return;

				default:
				break;
			}

			PopUpBoxPrefab prefab = PopUpBoxPrefab.PopUpSimpleText(key, yay, action, 0, UIRoot.ClickOutsideActions.Close, 180, sub, sub2, true, brassStr);
			prefab.AddCancelButton(nay);
			if (createBrass) BrassDisplay.CreateNormalPosition(prefab.Root);

			// The bought item's icon sits above the popup, half its height plus 22 pixels up from
			// centre.
			if (choiceType == PlayerChoice.BuyItem)
			{
				var stall = GameStatePlayGame.player.ObjToInteract.stall;
				UIElementBase holder = new UISprite(prefab.Root, "UI/Misc", "itemholder_shop", new Point(0, prefab.ElementHeight / -2 - 22)).Align(Aligns.Center);
				new UISprite(holder, stall.GetItemIcon(), new Point(0, -2)).Align(Aligns.Center);
				// When brass is below the item cost, the first control hint is marked disabled.
				if (GameStatePlayGame.player.BrassCount < obj.stall.GetItemCost()) prefab.ControlHints[0].Disabled = DisabledValues.Rendered;
			}

		}

		static void Buy(Component_Stall stall)
		{
			UIManagerBase.Instance.RequestCloseRoot();
			stall.HandleBuy();
		}

		/// <summary>
		/// Shows the served customer's order (item, quantity, days left and due hour) in a
		/// dialogue. Accepting adds it to the shop's orders and flags it accepted, declining flags
		/// it declined, and both clear the customer's intent and close the root.
		/// </summary>
		static void AcceptOrder()
		{
			ShopLevelData shopD = GameStatePlayGame.currentMap.GetShopData(GameStatePlayGame.player.ObjToInteract.HomeID);
			Shop shop = GameStatePlayGame.saveData.GetShopForHomeID(shopD.ShopID);
			CustomerOrder o = shopD.currentlyServingOrder;
			ScriptSim_NPC sim = shopD.currentlyServingSim;

			var conversation = DialogueConversation.Begin(sim, DialogueConversation.Modes.FullText, TextManager.GetSub("UI_Blacksmith_CustomerOrderItem",
				StringCache.GetItemTag(o.ItemID), StringCache.GetX(o.Quantity, false), sim) + 

				"\n" + 
				
				TextManager.GetSub("UI_Blacksmith_CustomerOrderTime", StringCache.Get(o.time.GetDaysLeft()), StringCache.GetTime(o.time.Hour), sim), null, null, true);

			conversation.AddOption("UI_Accept", new Action(() => {
				SoundManager.Play("UI_Accept");
				shop.AddOrder(shop.ShopData.currentlyServingOrder);
				shopD.currentlyServingOrder.Accepted = true;
				shopD.ClearCustomerIntent();
				UIManagerBase.Instance.RequestCloseRoot();
			}), DialogueConversation.OptionButtons.Accept);

			conversation.AddOption("UI_Decline", new Action(() => {
				SoundManager.Play("UI_Decline");
				o.Declined = true;
				shopD.ClearCustomerIntent();
				UIManagerBase.Instance.RequestCloseRoot();
			}), DialogueConversation.OptionButtons.Cancel);
		}

		/// <summary>
		/// Offers to buy the served customer's item at its rating and price.
		/// </summary>
		static void AcceptTrade()
		{
			
				ShopLevelData shopData = GameStatePlayGame.currentMap.GetShopData(GameStatePlayGame.player.ObjToInteract.HomeID);
				Shop shop = GameStatePlayGame.saveData.GetShopForHomeID(shopData.ShopID);
				CustomerOrder o = shopData.currentlyServingOrder;
				ScriptSim_NPC sim = shopData.currentlyServingSim;

				var conversation = DialogueConversation.Begin(sim, DialogueConversation.Modes.FullText, TextManager.GetSub("UI_GoodsStore_Trade",
				StringCache.GetItemTag(o.ItemID, o.Rating), StringCache.Get(o.Price), sim) ?? "", null, null, true);

				conversation.AddOption("UI_Accept", new Action(() => {

					// Short brass shows an error banner and declines the order; otherwise the
					// order is only flagged accepted, and brass and the customer's intent are left
					// unchanged here.
					if (GameStatePlayGame.player.BrassCount < shopData.currentlyServingOrder.Price)
					{
						ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, TextManager.Get("NOT_ENOUGH_BRASS_ERROR"), "", 2.0, -1, -1, true);
						shopData.currentlyServingOrder.Declined = true;
						shopData.ClearCustomerIntent();
					}
					else
					{
						SoundManager.Play("UI_Accept");
						shopData.currentlyServingOrder.Accepted = true;
					}

					UIManagerBase.Instance.RequestCloseRoot();
				}), DialogueConversation.OptionButtons.Accept);

				conversation.AddOption("UI_Decline", new Action(() => {
					SoundManager.Play("UI_Decline");
					o.Declined = true;
					shopData.ClearCustomerIntent();
					UIManagerBase.Instance.RequestCloseRoot();
				}), DialogueConversation.OptionButtons.Cancel);

				
		}

	}
}
