/*
 * Defines ledger screens whose subclasses each choose the pages the shared ledger base offers by
 * filling AccessiblePages, clearing it first so repeat calls leave no duplicates. The innkeeper
 * ledger also extends the stock page with three kegs. Gamepad A toggles a keg mode, in which left
 * and right move a keg cursor instead of the stock cursor. Entering keg mode assigns the selected
 * stock to the chosen keg when that stock is not already in one, and the right trigger empties a
 * filled keg. DrawStockInfo draws the kegs, a stock grid and the selected stock's details.
 */
using System;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Newtonsoft.Json.Linq;

namespace TopDownEditor
{
	class UI_BlacksmithLedger : UI_LedgerBase
	{
		public UI_BlacksmithLedger(PlayerEntity parent) : base(parent)
		{
		}

		protected override void InitPages()
		{
			AccessiblePages.Clear();
			AccessiblePages.Add(LedgerState.ORDERS);
			AccessiblePages.Add(LedgerState.ACCOUNTS);
			AccessiblePages.Add(LedgerState.STAFF);
			AccessiblePages.Add(LedgerState.SHOP);
			AccessiblePages.Add(LedgerState.STOCK);
			AccessiblePages.Add(LedgerState.STATUS);
			AccessiblePages.Add(LedgerState.EDIT);
		}
	}

	public class UI_ApothecaryLedger : UI_LedgerBase
	{
		public UI_ApothecaryLedger(PlayerEntity parent) : base(parent)
		{
		}
		
		/// <summary>
		/// The apothecary ledger offers no ORDERS page.
		/// </summary>
		protected override void InitPages()
		{
			AccessiblePages.Clear();
			AccessiblePages.Add(LedgerState.ACCOUNTS);
			AccessiblePages.Add(LedgerState.STAFF);
			AccessiblePages.Add(LedgerState.SHOP);
			AccessiblePages.Add(LedgerState.STOCK);
			AccessiblePages.Add(LedgerState.STATUS);
			AccessiblePages.Add(LedgerState.EDIT);
		}
	}
	
	public class UI_GoodStoreLedger : UI_LedgerBase
	{
		public UI_GoodStoreLedger(PlayerEntity parent) : base(parent)
		{
		}
		/// <summary>
		/// The good store ledger offers neither ORDERS nor STOCK.
		/// </summary>
		protected override void InitPages()
		{
			AccessiblePages.Clear();
			AccessiblePages.Add(LedgerState.ACCOUNTS);
			AccessiblePages.Add(LedgerState.STAFF);
			AccessiblePages.Add(LedgerState.SHOP);
			AccessiblePages.Add(LedgerState.STATUS);
			AccessiblePages.Add(LedgerState.EDIT);
		}
	}

	class UI_InnkeeperLedger : UI_LedgerBase
	{
		/// <summary>
		/// Number of kegs; the keg cursor wraps within 0 to KEG_CAP - 1.
		/// </summary>
		private static int KEG_CAP = 3;
		private int kegselected;
		private bool choosingKeg = false;
		public UI_InnkeeperLedger(PlayerEntity parent) : base(parent)
		{
		}

		/// <summary>
		/// In keg mode the cursor wraps, so moving left from keg 0 goes to keg 2; otherwise the
		/// base stock cursor moves.
		/// </summary>
		protected override void StockPressLeft()
		{
			if (choosingKeg)
			{
				kegselected--;
				if (kegselected < 0)
				{
					kegselected += KEG_CAP;
				}
				return ;
			}
			base.StockPressLeft();
		}

		protected override void StockPressRight()
		{
			if (choosingKeg)
			{
				kegselected++;
				if (kegselected >= KEG_CAP)
				{
					kegselected -= KEG_CAP;
				}
				return;
			}
			base.StockPressRight();
		}

		/// <summary>
		/// A always enters keg mode, but leaves it only while the selected keg is empty. Entering
		/// assigns the selected stock to the selected keg unless IsStockInKeg already reports a keg
		/// for that stock.
		/// </summary>
		protected override void StockStateUpdate()
		{
			if (BaseGame.WasButtonPressed(Buttons.A))
			{
				if (!choosingKeg || currentShop.IsKegEmpty(kegselected))
				{
					choosingKeg = !choosingKeg;
					if (choosingKeg && currentShop.IsStockInKeg(stockIdx) == -1)
					{
						currentShop.AssignStockToKeg(kegselected, stockIdx);
					}
				}
			}
			// In keg mode, pushing the right trigger past the minimum sensitivity empties the
			// selected keg if it is filled.
			if (choosingKeg && !currentShop.IsKegEmpty(kegselected))
			{
				if (BaseGame.currentGamePadState.Triggers.Right > PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY)
				{
					currentShop.EmptyKeg(kegselected);
				}
			}
		}

		protected override void DrawStockInfo(BaseGame game)
		{
			int y = 60;
			AccountGeneralDraw(game, y, "Order");

			y += 25;
			// Keg boxes sit 100 pixels apart; the selected keg is outlined at full strength in keg
			// mode and at 30% strength otherwise.
			for (int k =0; k < KEG_CAP; k++)
			{
				Rectangle box = new Rectangle(50+k * 100, y, 64, 64);
				game.DrawColoredRectangle(box, Color.Brown);
				if (kegselected == k)
				{
					game.DrawRectOutline(Color.Gold * (choosingKeg? 1: 0.3f), box);
				}
			}

			y+=80;
			int numOfEachRow = 5;
			// Stock grid of 3 rows of 5 slots. A slot's index is its column plus its row times 5,
			// so row 1, column 2 is index 7; slots beyond InStock stay empty.
			for (int j = 0; j < 3; j++ ) 
			{
				for (int i = 0; i < numOfEachRow; i++)
				{
					Rectangle box = new Rectangle(50 + i * 100, y, 64, 64);
					game.DrawColoredRectangle(box, Color.LightSalmon);
					var index = i + (j * numOfEachRow);
					if (currentShop.InStock.Count > index)
					{
						game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(currentShop.InStock[index].GetItemSprite()), box, Color.White);
						if (currentShop.InStock[index].Count > 1)
						{
							game.DrawString(currentShop.InStock[index].Count.ToString(), new Vector2(box.Right - 22, box.Bottom - 22), Color.White);
						}

						if (currentShop.IsOnOrder(currentShop.InStock[index].UID))
						{
							game.DrawCircle(new Vector2(box.Right - 8, box.Top - 4), 6, Color.Gold, 2);
						}

						// The keg number is shown 1-based beside the slot.
						int kegIdx = currentShop.IsStockInKeg(index);
						if (kegIdx != -1)
						{
							game.DrawSmallString((kegIdx +1).ToString(), new Vector2(box.Right, box.Bottom), Color.Black);
						}
					}

					if (index == stockIdx)
					{
						game.DrawRectOutline(Color.Gold, box, 2);
					}
					// With mouse input, hovering a slot selects it, so stockIdx also changes here
					// during drawing.
					if (!BaseGame.LastUsedController)
					{
						if (BaseGame.mouseInput.MousePosition.Intersects(box))
						{
							stockIdx = index;
						}
					}
				}
				y += 69;
			}
			// Details appear only when stockIdx points at existing stock, with one star per rating
			// point drawn 42 pixels apart.
			if (currentShop.InStock.Count > stockIdx)
			{
				game.DrawStyledString(currentShop.InStock[stockIdx].GetItemName(), new Vector2(250, y), TextStyleEnum.TOOLTIPTITLE, TextAlignment.LEFT);
				y+=30;
				game.DrawStyledString("Amount    x " + currentShop.InStock[stockIdx].Count, new Vector2(150, y), TextStyleEnum.TOOLTIPSTAT, TextAlignment.LEFT);
				y+=30;
				game.DrawStyledString("Quality", new Vector2(150, y), TextStyleEnum.TOOLTIPSTAT, TextAlignment.LEFT);
				for (int r = 0; r < currentShop.InStock[stockIdx].StarRating; r++)
				{
					game.DrawGUITexture(GUIControlBase.STAR, new Rectangle(250 + r * 42, y, 32, 32), Color.White);
				}
			}
		}
	}
}
