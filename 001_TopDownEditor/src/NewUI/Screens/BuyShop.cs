/*
 * Shows a popup offering to buy a shop, with its price and a grid of the goods it comes with, plus
 * Buy and Cancel buttons and the player's brass. Buy looks the shop up again and checks the
 * player's brass at the moment of the click.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;

namespace TopDownEditor.NewUI.Screens
{
    class BuyShop
    {
		public static void Open(int shopID)
		{
			var root = UIManagerBase.Instance.AddNewRoot();

			UIEmpty e = new UIEmpty(null, new Rectangle(0, 0, 240, 0));

			Shop s = GameStatePlayGame.saveData.GetShopForHomeID(shopID);
			int price = s.GetShopPrice();
			UILabel l = new UILabel(e, TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_BuyShop_Value", s.Name, StringCache.Get(price)), new Rectangle(0, 0, 240, 0), UILabel.TextHAlignments.Left);
			UILabel l2 = new UILabel(e, TextManager.Get("UI_BuyShop_ComesWith"), new Rectangle(0, l.Offset.Bottom, 240, 0), UILabel.TextHAlignments.Left);

			List<PickupableObject> objs = s.GetBuyShopContents();
			// The grid is six columns with rows rounded up, so 7 items give 2 rows.
			var g = new UI_ObjectGrid(e, new Point(0, l2.Offset.Bottom), new Point(6, (int)Math.Ceiling((objs.Count / 6.0f))), UIPickupableObject.Features.None, null, objs);

			e.Offset.Width = 240;
			// The holder's height is set after layout so that it ends at the grid's bottom.
			e.Offset.Height = g.Offset.Bottom;

			var pb = new PopUpBoxPrefab(root, e, "UI_BuyShop_Buy", () => { Buy(shopID); }, "UI_Cancel", UIManagerBase.Instance.RequestCloseRoot, UIRoot.ClickOutsideActions.CallForceable, true);

			BrassDisplay.CreateNormalPosition(root);

		}

		static void Buy(int shopID)
		{
			Shop s = GameStatePlayGame.saveData.GetShopForHomeID(shopID);
			// The popup closes either way; when brass is short, a cannot-afford message opens
			// instead of the purchase.
			if (GameStatePlayGame.player.BrassCount < s.GetShopPrice())
			{
				UIManagerBase.Instance.RequestCloseRoot();
				PopUpBoxPrefab.PopUpSimpleText("UI_CannotAfford");
			}
			else
			{
				UIManagerBase.Instance.RequestCloseRoot();
				s.BuyShop();
			}
		}



	}
}
