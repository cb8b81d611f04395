/*
 * Runs the shop ledger screen, a tabbed book of pages (orders, accounts, staff, opening hours,
 * stock, sale, reputation status and selling) for one of the player's owned shops, picked by
 * shopIdx. InitForUse builds the page list and binds directional, shoulder and action inputs under
 * input ID 1, which Cleanup removes again. It then loads a shop, which rebuilds the visible stock
 * list and the workers for hire. Each frame, Update deals with the modal states first (world-rep
 * notice, tips, sell prompt, shop chooser) and only then with the current page, while the Press*
 * handlers route directional input by page. Draw renders the page and, while drawing, writes the
 * mouseOver* flags, mouseHoverTab and some selection fields that the next Update reads, so mouse
 * clicks act on the hover state from the previous Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using NewSprites = MonoProtoFramework.NewSprites;

namespace TopDownEditor {
	/// <summary>
	/// InitPages, StockPressRight, StockPressLeft, StockStateUpdate and DrawStockInfo are virtual,
	/// so a derived ledger can change the page list and the stock page while reusing the rest of
	/// the input and drawing flow.
	/// </summary>
	public class UI_LedgerBase : UI_ScreenBase {
		/// <summary>
		/// Padding passed to DrawStringInBox for the boxed labels on the sale page.
		/// </summary>
		static int boxMargin = 8;
		/// <summary>
		/// Hiring is refused once the current shop has this many workers; StaffUpdate enforces it
		/// and DrawStaffInfo shows the "at cap" text and hides the Hire hint.
		/// </summary>
		private static int WORKER_CAP = 3;

		/// <summary>
		/// MenuSpecificAction cycles these in the order SEASON, LIFETIME, TRANSACTION and back to
		/// SEASON, and the X hint on each accounts view names the next one.
		/// </summary>
		private enum AccountInfo { TRANSACTION, SEASON, LIFETIME, }
		/// <summary>
		/// Tab navigation only reaches pages listed in AccessiblePages, but Update can set state
		/// directly: to STATUS when world rep changes and to SHOP from the staff HOURS column.
		/// </summary>
		protected enum LedgerState { ORDERS, ACCOUNTS, STAFF, SHOP, STOCK, SALE, STATUS, EDIT, }
		/// <summary>
		/// Left and Right step HOURS, PAY and FIRE as a line with no wrap-around.
		/// </summary>
		private enum StaffColumn { HOURS, PAY, FIRE, }

		/// <summary>
		/// The accounts view starts on the current season's weekly figures.
		/// </summary>
		private AccountInfo showingAccountInfo = AccountInfo.SEASON;
		protected LedgerState state;

		/// <summary>
		/// The list order is the tab order, the index that mouseHoverTab refers to, and the index
		/// DrawTabs uses to pick each tab sprite.
		/// </summary>
		protected List<LedgerState> AccessiblePages = new List<LedgerState>();
		/// <summary>
		/// Y position where most page content starts; it also enters the visible-row formulas for
		/// the hire list and the transaction list.
		/// </summary>
		int TOP_OFFSET = 130;

		protected Shop currentShop;

		/// <summary>
		/// Reused text-entry state for renaming the shop; it gets its starting text from EnterMode
		/// in MenuSpecificAction.
		/// </summary>
		GameStateEnterName enterName = new GameStateEnterName(null);

		/// <summary>
		/// Order quantities per star rating, with index rating-1 for ratings 1 to 5; InitForUse
		/// fills it with five zeros and every slot is zeroed again after an order is placed.
		/// </summary>
		List<int> toOrder = new List<int>();
		/// <summary>
		/// Rebuilt by PrepForShopType and then edited in place: hiring removes an entry and firing
		/// appends one.
		/// </summary>
		List<Employee> forHireWorkers;

		/// <summary>
		/// While set, Update handles only the yes/no answer to selling and then returns, so no
		/// other page input gets through.
		/// </summary>
		bool SellShopPrompt = false;
		/// <summary>
		/// Shop picker mode: Up and Down cycle shopIdx, Left, Right and the X action are ignored,
		/// and accept or cancel confirms the choice.
		/// </summary>
		bool ChooseShop = false;
		bool EditSalePrice = false;
		bool EditShopName = false;

		/// <summary>
		/// Order sub-mode of the stock page; Left and Right then change the star rating, Up and
		/// Down change quantities, and CanExitLedger blocks leaving the page.
		/// </summary>
		bool orderStock = false;
		/// <summary>
		/// Selects which list the staff page shows: workers for hire when true, current staff when
		/// false.
		/// </summary>
		bool forHireStaff = false;
		/// <summary>
		/// When set, Left and Right on the opening-hours page change the cell's value instead of
		/// moving between columns.
		/// </summary>
		bool editShopHours = false;

		/// <summary>
		/// Index into AccessiblePages of the tab under the mouse, or -1; DrawTabs writes it and
		/// Update uses it on click.
		/// </summary>
		int mouseHoverTab = -1;

		/// <summary>
		/// Index into _parent.OwnedShops. It is kept between openings, so InitForUse reopens the
		/// last viewed shop after clamping.
		/// </summary>
		int shopIdx = 0;
		/// <summary>
		/// First year row drawn by DrawLifeTimeAccounts.
		/// </summary>
		int yearOffset = 0;
		/// <summary>
		/// Index into VisibleStockIDs of the selected stock cell.
		/// </summary>
		protected int stockIdx = 0;
		/// <summary>
		/// Index into either forHireWorkers or currentShop.Workers, depending on forHireStaff.
		/// </summary>
		int workerIdx = 0;
		/// <summary>
		/// Day row (0 to 6) selected on the opening-hours page.
		/// </summary>
		int dayIdx = 0;
		/// <summary>
		/// Column on the opening-hours page: with a second worker slot 0 is the main worker, 1 the
		/// second worker, 2 the start hour and 3 the end hour; without it 0 is the worker, 1 the
		/// start hour and 2 the end hour.
		/// </summary>
		int shopColumn = 0;

		/// <summary>
		/// The mouseOver* flags are set as Draw renders each hint or button and are read on the
		/// next Update to turn a click into an action.
		/// </summary>
		bool mouseOverXDetails;
		bool mouseOverSelectShop;
		bool mouseOverAccept;
		bool mouseOverYes;
		bool mouseOverNo;
		bool mouseOverExit;
		bool mouseOverContinue;

		bool showingTips = false;
		private InteractableObject ledgerObject;

		/// <summary>
		/// Column selected on the current-staff list, also used by StaffUpdate to decide what
		/// accept does.
		/// </summary>
		StaffColumn staffColumn;
		/// <summary>
		/// True while the wage is being edited (PAY) or the fire confirmation is showing (FIRE); it
		/// stops row selection by mouse and blocks exit.
		/// </summary>
		bool settingStaffValue;
		bool settingStaffHours;

		bool mouseOverHour = false;
		bool inWorkerBox = false;
		bool mouseOverUp = false;
		bool mouseOverDown = false;
		bool mouseOverToggleOrder = false;

		/// <summary>
		/// Index of the first for-hire worker drawn; scrolling and SetWorkerIdx keep the selected
		/// row inside the visible window.
		/// </summary>
		int forHireOffset = 0;

		/// <summary>
		/// When not NONE and the mouse has moved, DrawShopRepOverview copies it into selectedRep.
		/// </summary>
		RegionRep mouseOverRegion = RegionRep.NONE;
		/// <summary>
		/// Holds a RegionRep value as an int. On the status page, Up steps through 0, 2, 1, 6 and
		/// back to 0, and Down walks the same cycle in reverse.
		/// </summary>
		int selectedRep = 0;
		/// <summary>
		/// Star rating (1 to 5) being ordered; it selects the toOrder slot rating-1.
		/// </summary>
		int selectedOrderRating = 1;


		/// <summary>
		/// Item IDs shown as cells on the stock page, filled per shop type by PrepForShopType.
		/// </summary>
		private List<int> VisibleStockIDs = new List<int>();
		/// <summary>
		/// While set, SetWorkerIdx ignores calls so the worker named in the hire prompt cannot
		/// change under it.
		/// </summary>
		private bool hireStaffPrompt;
		/// <summary>
		/// Number of customer orders skipped at the top of the orders page.
		/// </summary>
		int orderOffset = 0;

		/// <summary>
		/// Number of transactions skipped from the start of whichever direction
		/// DrawTransactionAccounts walks.
		/// </summary>
		int transactionoffset;
		/// <summary>
		/// True lists RecentTransactions from index 0 upward; false lists them from the end
		/// downward.
		/// </summary>
		bool transactionRecentLast = true;

		/// <summary>
		/// Fill for a selected opening-hours cell; unselected cells use the next colour.
		/// </summary>
		Color highlighted = new Color( 224, 202, 160 );
		Color unselected = new Color( 216, 184, 133 );

		bool showingRepLevels = false;

		bool mouseOverLeftArrow = false;
		bool mouseOverRightArrow = false;

		bool mouseOverStock = false;
		/// <summary>
		/// Pixel height of a for-hire row; it is also the divisor that gives the number of visible
		/// hire rows.
		/// </summary>
		int hireRowHeight = 50;

		/// <summary>
		/// When not empty, it replaces the page's tip tag in Draw; toggling tips clears it.
		/// </summary>
		string overrideTipTag = "";

		public UI_LedgerBase( PlayerEntity parent ) : base( parent ) {
			UsesButtonSlots = false;
		}

		/// <summary>
		/// Set after the hire list scrolls so that the next DrawStaffInfo selects the row under the
		/// cursor even though the mouse itself has not moved.
		/// </summary>
		bool checkmousePos = false;

		/// <summary>
		/// Prepares the screen each time it opens: pages, first page, order counters, input
		/// bindings and the shop to show.
		/// </summary>
		public override bool InitForUse() {
			base.InitForUse();

			// Runs first because the next line reads AccessiblePages[0].
			InitPages();

			state = AccessiblePages[0];

			// Five zeros, one per star rating 1 to 5, since PressUp, PressDown and GetOrderCost
			// index toOrder by rating-1.
			toOrder.Clear();
			toOrder.Add(0);
			toOrder.Add(0);
			toOrder.Add(0);
			toOrder.Add(0);
			toOrder.Add(0);

			// Every action here is registered under ID 1, the ID that Cleanup removes in a single
			// call, so any binding added to the ledger must keep that ID.
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, Buttons.DPadDown, KeyBindingType.DOWN, 0.2), PressDown);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, Buttons.DPadUp, KeyBindingType.DOWN, 0.2), PressUp);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, Buttons.DPadLeft, KeyBindingType.DOWN, 0.2), PressLeft);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, Buttons.DPadRight, KeyBindingType.DOWN, 0.2), PressRight);

			// The same handlers are also tied to the UI_* mappings, so rebound keys drive the same
			// navigation as the D-pad and stick.
			GameStatePlayGame.keybindings.SetInputManagerAction(1, MappingLookup.UI_DOWN, KeyBindingType.DOWN, PressDown, 0.2);
			GameStatePlayGame.keybindings.SetInputManagerAction(1, MappingLookup.UI_UP, KeyBindingType.DOWN, PressUp, 0.2);
			GameStatePlayGame.keybindings.SetInputManagerAction(1, MappingLookup.UI_LEFT, KeyBindingType.DOWN, PressLeft, 0.2);
			GameStatePlayGame.keybindings.SetInputManagerAction(1, MappingLookup.UI_RIGHT, KeyBindingType.DOWN, PressRight, 0.2);

			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, StickDirection.DOWN, KeyBindingType.DOWN, 0.2), PressDown);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, StickDirection.UP, KeyBindingType.DOWN, 0.2), PressUp);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, StickDirection.LEFT, KeyBindingType.DOWN, 0.2), PressLeft);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, StickDirection.RIGHT, KeyBindingType.DOWN, 0.2), PressRight);

			// The keys mapped to GAME_DISCARD_NOT_USED and GAME_ALT_USE are looked up here, so the
			// page action and the shop-picker toggle follow the player's bindings; X and Y below
			// give controllers the same two actions.
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_DISCARD_NOT_USED].mappedkey, KeyBindingType.PRESSED, 0.2), MenuSpecificAction );
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_ALT_USE].mappedkey, KeyBindingType.PRESSED, 0.2), SelectShop);

			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, Buttons.RightShoulder, KeyBindingType.DOWN, 0.2), MenuChangeRight);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, Buttons.LeftShoulder, KeyBindingType.DOWN, 0.2), MenuChangeLeft);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, Buttons.X, KeyBindingType.PRESSED, 0.2), MenuSpecificAction);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(1, Buttons.Y, KeyBindingType.PRESSED, 0.2), SelectShop);

			// Tab is bound to page cycling only if no other action already uses it.
			if (!BaseGame.inputManager.IsKeyUsed(Keys.Tab)) {
				BaseGame.inputManager.AddKeyAction(new KeyBinding(1, Keys.Tab, KeyBindingType.DOWN, 0.2), MenuChange);
			}

			// Reselects the previously viewed index; SelectShop clamps it in case shops were sold
			// or lost since.
			SelectShop(shopIdx);
			orderOffset = 0;

			return true;
		}

		/// <summary>
		/// The base page list has no STOCK or SALE page; a derived ledger can override this to add
		/// them.
		/// </summary>
		protected virtual void InitPages() {
			AccessiblePages.Clear();
			AccessiblePages.Add(LedgerState.ORDERS);
			AccessiblePages.Add(LedgerState.ACCOUNTS);
			AccessiblePages.Add(LedgerState.STAFF);
			AccessiblePages.Add(LedgerState.SHOP);
			AccessiblePages.Add(LedgerState.STATUS);
			AccessiblePages.Add(LedgerState.EDIT);
		}

		//select shop
		private void SelectShop(int inShopIdx) {
			shopIdx = inShopIdx;
			// Clamps into range, e.g. with 3 shops an index of 5 becomes 2 and -1 becomes 0; the
			// upper clamp only applies when at least one shop exists.
			if (shopIdx > _parent.OwnedShops.Count-1 && _parent.OwnedShops.Count> 0) {
				shopIdx= _parent.OwnedShops.Count-1;
			} else if (shopIdx < 0) {
				shopIdx = 0;
			}

			if (currentShop != _parent.OwnedShops[shopIdx]) {
				currentShop = _parent.OwnedShops[shopIdx];
			} 
			// Shop info is refreshed even when the same shop is picked again.
			currentShop.RefreshShopInfo(false);

			// The status page starts on the region that holds the shop's level.
			selectedRep = (int)GameStatePlayGame.Overview.GetRegionForLevel(currentShop.LevelID);
			workerIdx = 0;
			// A shop with no workers opens the staff page on the for-hire list.
			forHireStaff = currentShop.Workers.Count == 0;
			PrepForShopType();
		}

		/// <summary>
		/// Rebuilds VisibleStockIDs for the current shop's type and recomputes the workers for
		/// hire; it must run whenever the shop changes or the shop's reputation changes.
		/// </summary>
		private void PrepForShopType() {
			VisibleStockIDs.Clear();
			ShopType shoptype = currentShop.typeOfShop;
			switch (shoptype) {
				case ShopType.Blacksmith:
					for (int i = 0; i < LootManager.EAItems.Count; i++) {
						// Blacksmiths see every ORE item the player has found, with duplicates
						// skipped.
						if (LootManager.EAItems[i].typeOfPickup == PickupType.ORE && GameStatePlayGame.saveData.PlayerData.ItemsFound.Contains(LootManager.EAItems[i].UniqueID) && !VisibleStockIDs.Contains(LootManager.EAItems[i].UniqueID)) {
							VisibleStockIDs.Add(LootManager.EAItems[i].UniqueID);
						}
					}
					// Items already in the shop's stock are added too, so stocked items stay
					// browsable even if they fail the ore and found test.
					for (int i = 0; i < currentShop.InStock.Count; i++) {
						if (!VisibleStockIDs.Contains(currentShop.InStock[i].UID)) {
							VisibleStockIDs.Add(currentShop.InStock[i].UID);
						}
					}
					
					break;

				case ShopType.Apothecary:
					for (int i = 0; i < LootManager.EAItems.Count; i++) {

						// Apothecaries see found items that pass the APOTH_CRAFTING filter and
						// that LootTables[65] contains.
						if (Component_Inventory.MatchesFilter( LootManager.EAItems[i], FilterForItems.APOTH_CRAFTING) && GameStatePlayGame.saveData.PlayerData.ItemsFound.Contains(LootManager.EAItems[i].UniqueID) && !VisibleStockIDs.Contains(LootManager.EAItems[i].UniqueID) && LootManager.LootTables[65].ContainsItemID(LootManager.EAItems[i].UniqueID)) {
							VisibleStockIDs.Add(LootManager.EAItems[i].UniqueID);
						}
					}
					break;

				// Inns and goods stores leave the list empty, so the stock page draws no cells and
				// ordering is refused.
				case ShopType.Inn:
					break;

				case ShopType.GoodsStore:


					break;
			}
			// Workers for hire are computed from the shop's current workers, the shop's region and
			// the shop.
			forHireWorkers = SimManager.GetAvailableWorkers(currentShop.Workers, GameStatePlayGame.Overview.GetRegionForLevel(currentShop.LevelID), currentShop );
		}

		/// <summary>
		/// Removes every ID-1 input action added in InitForUse and lets the current shop run
		/// OnEnterLevel(true) as the ledger closes.
		/// </summary>
		public override void Cleanup() {
			base.Cleanup();
			BaseGame.inputManager.RemoveAllKeyActionsForID(1);

			currentShop.OnEnterLevel(true);
		}

		/// <summary>
		/// Routes a right press by page; in the shop picker it does nothing and plays no sound.
		/// </summary>
		private void PressRight() {
			if (ChooseShop) {
				return;
			}
			switch (state) {
				case LedgerState.STOCK:
					StockPressRight();
					break;
				case LedgerState.SHOP:
					if (editShopHours) {
						// Cycles the main worker through -1 (no worker) and 0 to Count-1, wrapping
						// from the last back to -1. If it lands on the second worker's slot, it
						// steps once more, e.g. with 3 workers, main 0 and second 1, the main
						// worker goes 0 to 1, clashes, and moves on to 2.
						if (shopColumn == 0) {
							if (currentShop.openingHours[dayIdx].WorkerCounter == currentShop.Workers.Count - 1) {
								currentShop.openingHours[dayIdx].WorkerCounter = -1;
							} else {
								currentShop.openingHours[dayIdx].WorkerCounter = Math.Min(currentShop.Workers.Count-1, currentShop.openingHours[dayIdx].WorkerCounter + 1);
							}

							if (currentShop.openingHours[dayIdx].WorkerAlt == currentShop.openingHours[dayIdx].WorkerCounter && currentShop.openingHours[dayIdx].WorkerCounter != -1) {
								if (currentShop.openingHours[dayIdx].WorkerCounter == currentShop.Workers.Count - 1 || currentShop.Workers.Count == 1) {
									currentShop.openingHours[dayIdx].WorkerCounter = -1;
								} else {
									currentShop.openingHours[dayIdx].WorkerCounter = Math.Min(currentShop.Workers.Count - 1, currentShop.openingHours[dayIdx].WorkerCounter + 1);
								}
							}
						} else if (shopColumn == 1 && currentShop.CanHaveSecondWorker()) {
							if (currentShop.openingHours[dayIdx].WorkerAlt == currentShop.Workers.Count - 1) {
								currentShop.openingHours[dayIdx].WorkerAlt = -1;
							} else {
								currentShop.openingHours[dayIdx].WorkerAlt = Math.Min(currentShop.Workers.Count - 1, currentShop.openingHours[dayIdx].WorkerAlt + 1);
								if (currentShop.openingHours[dayIdx].WorkerAlt == currentShop.openingHours[dayIdx].WorkerCounter) {
									if (currentShop.openingHours[dayIdx].WorkerAlt == currentShop.Workers.Count - 1) {
										currentShop.openingHours[dayIdx].WorkerAlt = -1;
									} else {
										currentShop.openingHours[dayIdx].WorkerAlt = Math.Min(currentShop.Workers.Count - 1, currentShop.openingHours[dayIdx].WorkerAlt + 1);
									}
								}
							}
						} else if (shopColumn == 1 || shopColumn == 2 && currentShop.CanHaveSecondWorker()) {
							currentShop.openingHours[dayIdx].ChangeStartHour(1);
						} else if (shopColumn == 2 || shopColumn == 3 && currentShop.CanHaveSecondWorker()) {
							currentShop.openingHours[dayIdx].ChangeEndHour(1);
						}
					} else {
						// Outside edit mode Right moves the highlighted column, wrapping past the
						// last column (2 or 3) back to 0.
						shopColumn++;
						if (shopColumn > (currentShop.CanHaveSecondWorker() ? 3 : 2)) {
							shopColumn = 0;
						}
					}
					break;
				case LedgerState.STAFF:
					// During pay editing or fire confirmation the column is locked.
					if (!settingStaffValue) {
						if (staffColumn == StaffColumn.HOURS) {
							staffColumn = StaffColumn.PAY;
						} else {
							staffColumn = StaffColumn.FIRE;
						}
					}
					break;
			}
			SoundManager.PlaySound("UITick");
		}

		/// <summary>
		/// Mirror of PressRight: it decrements values or columns and wraps the other way.
		/// </summary>
		private void PressLeft() {
			if (ChooseShop) {
				return;
			}
			switch (state) {
				case LedgerState.STOCK:
					StockPressLeft();
					break;

				case LedgerState.SHOP:
					if (editShopHours) {
						if (shopColumn == 0) {
							// Stepping left from -1 wraps to the last worker; otherwise the index
							// drops by one, with -1 as the lowest.
							if (currentShop.openingHours[dayIdx].WorkerCounter == -1) {
								currentShop.openingHours[dayIdx].WorkerCounter = currentShop.Workers.Count-1;
							} else {
								currentShop.openingHours[dayIdx].WorkerCounter = Math.Max(-1, currentShop.openingHours[dayIdx].WorkerCounter - 1);
							}

							if (currentShop.openingHours[dayIdx].WorkerAlt == currentShop.openingHours[dayIdx].WorkerCounter && currentShop.openingHours[dayIdx].WorkerCounter != -1) {
								// On a clash with the second worker, a main worker at 0 jumps to
								// the last worker when there is more than one; otherwise it steps
								// down once more.
								if (currentShop.openingHours[dayIdx].WorkerCounter == 0 && currentShop.Workers.Count > 1) {
									currentShop.openingHours[dayIdx].WorkerCounter = currentShop.Workers.Count - 1;
								}else {
									currentShop.openingHours[dayIdx].WorkerCounter = Math.Max( -1, currentShop.openingHours[dayIdx].WorkerCounter - 1 );
								}
							}

						} else if (shopColumn == 1 && currentShop.CanHaveSecondWorker()) {
							// The second-worker cell wraps from -1 to the last worker and also
							// skips the main worker's index.
							if (currentShop.openingHours[dayIdx].WorkerAlt == -1) {
								currentShop.openingHours[dayIdx].WorkerAlt = currentShop.Workers.Count - 1;
							} else {
								currentShop.openingHours[dayIdx].WorkerAlt = Math.Max(-1, currentShop.openingHours[dayIdx].WorkerAlt - 1);
							}
							if (currentShop.openingHours[dayIdx].WorkerAlt == currentShop.openingHours[dayIdx].WorkerCounter) {
								if (currentShop.openingHours[dayIdx].WorkerAlt == -1) {
									currentShop.openingHours[dayIdx].WorkerAlt = currentShop.Workers.Count - 1;
								} else {
									currentShop.openingHours[dayIdx].WorkerAlt = Math.Max(-1, currentShop.openingHours[dayIdx].WorkerAlt - 1);
								}
							}
						} else if (shopColumn == 1 || shopColumn == 2 && currentShop.CanHaveSecondWorker()) {
							currentShop.openingHours[dayIdx].ChangeStartHour(-1);
						} else if (shopColumn == 2 || shopColumn == 3 && currentShop.CanHaveSecondWorker()) {
							currentShop.openingHours[dayIdx].ChangeEndHour(-1);
						}
					} else {
						// Column movement wraps from 0 to the last column, which is 3 with a
						// second worker slot and 2 without.
						shopColumn--;
						if (shopColumn < 0) {
							shopColumn = currentShop.CanHaveSecondWorker() ? 3 : 2;
						}
					} 
					break;
				case LedgerState.STAFF:
					if (!settingStaffValue) {
						if (staffColumn == StaffColumn.FIRE) {
							staffColumn = StaffColumn.PAY;
						} else {
							staffColumn = StaffColumn.HOURS;
						}
					}
					break;
			}
			SoundManager.PlaySound("UITick");
		}

		/// <summary>
		/// In order mode it raises the star rating up to 5 with no wrap; otherwise it moves to the
		/// next stock cell and wraps to 0 past the end.
		/// </summary>
		protected virtual void StockPressRight() {
			if (orderStock) {
				if (selectedOrderRating < 5) {
					selectedOrderRating++;
				}
			} else {
				stockIdx++;
				if (stockIdx >= VisibleStockIDs.Count) {
					stockIdx = 0;
				}
			}
		}

		/// <summary>
		/// In order mode it lowers the rating down to 1; otherwise it moves to the previous cell,
		/// wrapping to the last one (or 0 when the list is empty).
		/// </summary>
		protected virtual void StockPressLeft() {
			if (orderStock) {
				selectedOrderRating--;
				if (selectedOrderRating < 1) {
					selectedOrderRating = 1;
				}
			} else {
				stockIdx--;
				if (stockIdx < 0) {
					stockIdx = Math.Max(0, VisibleStockIDs.Count - 1);
				}
			}
		}

		/// <summary>
		/// Handles the X / discard action, whose meaning depends on the page; the X hint drawn by
		/// AccountGeneralDraw names it.
		/// </summary>
		private void MenuSpecificAction() {

			if (ChooseShop) {
				return;
			}
			switch (state) {
				case LedgerState.ACCOUNTS:
					if (showingAccountInfo == AccountInfo.SEASON) {
						showingAccountInfo = AccountInfo.LIFETIME;
					} else if (showingAccountInfo == AccountInfo.LIFETIME) {
						showingAccountInfo = AccountInfo.TRANSACTION;
					} else if (showingAccountInfo == AccountInfo.TRANSACTION) {
						showingAccountInfo = AccountInfo.SEASON;
					}
					SoundManager.PlaySound("switch");
					break;
				case LedgerState.STAFF:
					if (!settingStaffValue) {
						forHireStaff = !forHireStaff;
						SoundManager.PlaySound("switch");
						if (forHireStaff) {
							// After switching lists, workerIdx is clamped into the new list.
							// SetWorkerIdx floors the value at 0, so an empty list gives 0, e.g.
							// Count-1 = -1 becomes 0.
							if (workerIdx > forHireWorkers.Count - 1) {
								SetWorkerIdx(forHireWorkers.Count - 1);
							} else if (workerIdx == -1) {
								SetWorkerIdx(0);
							}
						} else {
							if (workerIdx > currentShop.Workers.Count - 1) {
								SetWorkerIdx(currentShop.Workers.Count - 1);
							} else if (workerIdx == -1) {
								SetWorkerIdx(0);
							}
						}
					}
					break;
				case LedgerState.STOCK:
					orderStock = !orderStock;
					SoundManager.PlaySound("switch");
					// Order mode is refused when no stock items are visible, because ordering
					// indexes VisibleStockIDs[stockIdx].
					if (orderStock && VisibleStockIDs.Count == 0) {
						orderStock = false;
					}
					break;

				case LedgerState.SHOP:
					// Starts renaming with the current name; ShopStateUpdate then drives the text
					// entry until it is accepted or cancelled.
					EditShopName = true;
					enterName.EnterMode( currentShop.Name );
					break;
				case LedgerState.SALE:
					EditSalePrice = !EditSalePrice;
					break;
				case LedgerState.STATUS:
					showingRepLevels = !showingRepLevels;
					SoundManager.PlaySound("switch");
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Toggles the shop picker; this overload is the one bound to Y and GAME_ALT_USE.
		/// </summary>
		private void SelectShop() {
			ChooseShop = !ChooseShop;
		}

		/// <summary>
		/// Tab moves to the next page and Shift+Tab to the previous one.
		/// </summary>
		private void MenuChange() {
			if (BaseGame.IsShiftDown()) {
				MenuChangeLeft();
				return;
			}
			MenuChangeRight();
		}

		/// <summary>
		/// Page changes are ignored while any sub-mode that CanExitLedger checks is active.
		/// </summary>
		private void MenuChangeLeft() {
			if (CanExitLedger()) {
				MoveMenuSelection(-1);
			}
		}

		private void MenuChangeRight() {
			if (CanExitLedger()) {
				MoveMenuSelection(1);
			}
		}

		/// <summary>
		/// Does nothing when no shops are owned, since every branch reads the current shop or
		/// OwnedShops.
		/// </summary>
		private void PressUp() {
			if (_parent.OwnedShops.Count == 0) {
				return;
			}

			// In the picker, Up moves to the previous shop and wraps to the last one.
			if (ChooseShop) {
				shopIdx--;
				if (shopIdx < 0) {
					shopIdx = _parent.OwnedShops.Count - 1;
				}
			} else {
				switch (state) {
					case LedgerState.ACCOUNTS:
						// Scrolls lifetime years or transactions back toward the start, never
						// below 0.
						if (showingAccountInfo == AccountInfo.LIFETIME) {
							yearOffset--;
							if (yearOffset < 0) {
								yearOffset = 0;
							}
						} else if (showingAccountInfo == AccountInfo.TRANSACTION) {
							transactionoffset--;
							if (transactionoffset < 0) {
								transactionoffset = 0;
							}
						}
						break;
					case LedgerState.STAFF:
						// Moves the selection up a row, or raises the wage by 1 while pay editing
						// is active.
						if (!settingStaffValue) {
							if (workerIdx > 0) {
								SetWorkerIdx( workerIdx - 1 );
							}
						} else if (staffColumn == StaffColumn.PAY) {
							currentShop.Workers[workerIdx].Wage++;
						}
						break;
					case LedgerState.STOCK:
						// The stock grid is 5 cells wide, so Up moves one row: e.g. index 7
						// becomes 2, and index 3 goes to -2 and wraps to the last item.
						if (!orderStock) {
							stockIdx-= 5;
							if (stockIdx< 0) {
								stockIdx = Math.Max(0, VisibleStockIDs.Count-1);
							}
						} else {
							// Adds one unit at the selected rating only while CanOrderMoreStock
							// allows it.
							if (CanOrderMoreStock()) {
								toOrder[selectedOrderRating - 1]++;
							}
						}
						break;
					case LedgerState.SALE:
						if (EditSalePrice) {
							currentShop.SaleMarkup++;
						}
						break;
					 case LedgerState.SHOP:
						// Days wrap from 0 to 6.
						dayIdx--;
						if (dayIdx < 0) {
							dayIdx = 6;
						}
						break;
					case LedgerState.STATUS:
						// Moves selectedRep through the fixed cycle 0, 2, 1, 6; every value
						// outside those four goes to 6.
						if (selectedRep == 0) {
							selectedRep = 2;
						} else if (selectedRep == 6) { 
							selectedRep = 0;
						} else if (selectedRep == 2) {
							selectedRep = 1;
						} else {
							selectedRep = 6;
						}
						break;
					case LedgerState.ORDERS:
						orderOffset--;
						if (orderOffset < 0) {
							orderOffset = 0;
						}
						break;
					default:
						break;
				}
			}
			SoundManager.PlaySound("UITick");
		}

		/// <summary>
		/// True when the shop has enough rep for the selected rating and the supplier has more of
		/// that item at that rating than is already queued, e.g. with 3 available and 3 queued no
		/// more can be added.
		/// </summary>
		private bool CanOrderMoreStock() {
			return currentShop.HasRepForRating( selectedOrderRating ) && GetAvailabilityOfSelectedOre() > toOrder[selectedOrderRating - 1];
		}

		/// <summary>
		/// Mirror of PressUp; the shop picker wraps forward and the scroll offsets are clamped at
		/// their list ends.
		/// </summary>
		private void PressDown() {
			if (_parent.OwnedShops.Count == 0) {
				return;
			}

			if (ChooseShop) {
				shopIdx++;
				if (shopIdx > _parent.OwnedShops.Count - 1) {
					shopIdx = 0;
				}
			} else {
				switch (state) {
					case LedgerState.ACCOUNTS:
						if (showingAccountInfo == AccountInfo.LIFETIME) {
							yearOffset++;
							// Lifetime scrolling stops at the last year, so at least one year row
							// stays drawn when years exist.
							if (yearOffset > currentShop.years.Count - 1) {
								yearOffset = currentShop.years.Count - 1;
							}
						} else if (showingAccountInfo == AccountInfo.TRANSACTION) {
							transactionoffset++;
							if (transactionoffset > currentShop.RecentTransactions.Count - 1) {
								transactionoffset = currentShop.RecentTransactions.Count - 1;
							}
						}
						break;
					case LedgerState.STAFF:
						if (!settingStaffValue) {
							if (!forHireStaff) {
								if (workerIdx < currentShop.Workers.Count-1) {
									SetWorkerIdx(workerIdx + 1);
								}
							} else {
								if (workerIdx < forHireWorkers.Count-1) {
									SetWorkerIdx(workerIdx + 1);
								}
							}
						} else if (staffColumn == StaffColumn.PAY) {
							// A wage never drops below 1 through this control.
							currentShop.Workers[workerIdx].Wage--;
							if (currentShop.Workers[workerIdx].Wage < 1) {
								currentShop.Workers[workerIdx].Wage = 1;
							}
						}
						break;
					case LedgerState.STOCK:
						if (!orderStock) {
							// Down moves one grid row (5 cells) and wraps to 0 once past the end,
							// e.g. 7 becomes 12, or 0 if only 10 items are visible.
							stockIdx+= 5;
							if (stockIdx >= VisibleStockIDs.Count) {
								stockIdx = 0;
							}
						} else {
							// Order quantities never go below zero.
							if (toOrder[selectedOrderRating - 1] > 0) {
								toOrder[selectedOrderRating - 1]--;
							}
						}
						break;
					case LedgerState.SALE:
						if (EditSalePrice) {
							currentShop.SaleMarkup--;
							// The sale markup is floored at -100; PressUp raises it with no upper
							// bound.
							if (currentShop.SaleMarkup < -100) {
								currentShop.SaleMarkup = -100;
							}
						}
						break;
					 case LedgerState.SHOP:
						dayIdx++;
						if (dayIdx > 6) {
							dayIdx = 0;
						}
						break;
					case LedgerState.STATUS:
						// Reverse of PressUp's cycle: 0, 6, 1, 2 and back to 0.
						if (selectedRep == 0) {
							selectedRep = 6;
						} else if (selectedRep == 6) { 
							selectedRep = 1;
						} else if (selectedRep == 1) {
							selectedRep = 2;
						} else {
							selectedRep = 0;
						}
						break;
					case LedgerState.ORDERS:
						orderOffset++;
						// The order offset is clamped to the last order, and to 0 when there are
						// no orders.
						if (orderOffset >= currentShop.CustomerOrders.Count) {
							orderOffset = currentShop.CustomerOrders.Count-1;
							if (orderOffset < 0) {
								orderOffset = 0;
							}
						}
						break;
					default:
						break;
				}
			}
			SoundManager.PlaySound("UITick");
		}

		internal override void ResolutionChange() {
		}

		/// <summary>
		/// Opens the ledger on the owned shop whose HomeID is shopID. It keeps the interaction
		/// object only when it is a ledger for that shop, so that ExitLedger can close it.
		/// </summary>
		internal void ShowShop(int shopID) {
			if (GameStatePlayGame.player.ObjToInteract != null && GameStatePlayGame.player.ObjToInteract.IsLedger() && GameStatePlayGame.player.ObjToInteract.HomeID == shopID) {
				ledgerObject = GameStatePlayGame.player.ObjToInteract;
			} else {
				ledgerObject = null;
			}
			// When no owned shop matches, the current selection is left unchanged.
			for (int i = 0; i < _parent.OwnedShops.Count; i++) {
				if (_parent.OwnedShops[i].HomeID == shopID) {
					SelectShop( i );
					break;
				}
			}
		}

		/// <summary>
		/// Per-frame input handling, in priority order: exit, no-shop guard, world-rep notice,
		/// tips, scrolling, sell prompt, shop picker, then the current page and clicks on tabs and
		/// hints.
		/// </summary>
		internal override void Update() {
			CommonUpdate();

			BaseGame.EnableBlur = true;

			// Exit runs before the no-shop guard, so the ledger can still be closed when no shops
			// are owned.
			if (CanExitLedger() && (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()))) {
				ExitLedger();
			}

			if (_parent.OwnedShops.Count == 0) {
				return;
			}

			// A world-rep level change forces the STATUS page and swallows all other input until
			// it is acknowledged with A, UI_ACCEPT or a click on Continue.
			if (currentShop.shopStats.WorldRepChanged) {
				state = LedgerState.STATUS;
				if (BaseGame.IsButtonJustDown(Buttons.A) || GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT) || (mouseOverContinue && GameStatePlayGame.IsPrimaryMouseButtonClicked())) {
					currentShop.shopStats.WorldRepChanged = false;
				}
				return;
			} else if (GameStatePlayGame.WasHelpKeyPressed() || (showingTips && ((BaseGame.WasButtonPressed(Buttons.B) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (mouseOverContinue && GameStatePlayGame.IsPrimaryMouseButtonClicked()))))) {
				showingTips = !showingTips;
				overrideTipTag = "";
				return;
			}
			if( showingTips ) {
				return;
			}

			// A negative wheel difference scrolls down. On the for-hire list it moves
			// forHireOffset; on every other page it acts as PressDown.
			if (BaseGame.mouseInput.GetScrollWheelDifference() < 0) {
				if (state == LedgerState.STAFF && !settingStaffValue && forHireStaff) {
					// Rows that fit on screen, e.g. a 720-pixel window gives (720-130-120)/50 = 9
					// rows, so with 12 workers the offset stops at 3.
					int numRows = (BaseGame.GameWindowHeight - TOP_OFFSET - 120) / hireRowHeight;
					if (forHireWorkers.Count > numRows) {
						forHireOffset++;
						if (forHireOffset > forHireWorkers.Count - numRows) {
							forHireOffset = forHireWorkers.Count - numRows;
						}
						if (forHireOffset < 0) {
							forHireOffset = 0;
						}
						checkmousePos = true;
					}
				} else {
					PressDown();
				}
			} else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0) {
				// Scrolling up on the for-hire list lowers the offset to no less than 0; elsewhere
				// it acts as PressUp.
				if (state == LedgerState.STAFF && !settingStaffValue && forHireStaff) {
					forHireOffset--;
					if (forHireOffset < 0) {
						forHireOffset = 0;
					}
					checkmousePos = true;
				} else {
					PressUp();
				}
			}

			// The sell prompt is modal: it can be cancelled with Back, Escape, B, N or a click on
			// No, and confirmed with A, Y or a click on Yes.
			if (SellShopPrompt) {
				if (BaseGame.WasButtonPressed(Buttons.Back) || BaseGame.WasKeyPressed(Keys.Escape) || BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.N) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && inNoBox)) {
					SellShopPrompt = false;
				}
				if (BaseGame.WasButtonPressed(Buttons.A) || BaseGame.WasKeyPressed(Keys.Y) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && inYesBox)) {
					// Before a goods store is sold, each occupied podium is cleared: item stalls
					// through SetShopPlinth, and animal stalls by taking the pet off sale and
					// clearing its petID.
					if (_parent.OwnedShops[shopIdx].typeOfShop == ShopType.GoodsStore) {
						for (int i = 0; i < _parent.OwnedShops[shopIdx].PodiumList.Count; i++) {
							if (_parent.OwnedShops[shopIdx].PodiumList[i].stall != null) {
								if (!_parent.OwnedShops[shopIdx].PodiumList[i].stall.liveAnimals) {
									_parent.OwnedShops[shopIdx].PodiumList[i].stall.SetShopPlinth(-1, 0, 1, 1);
								} else {
									int petID = _parent.OwnedShops[shopIdx].PodiumList[i].stall.petID;
									if (petID != -1 && SimManager.PermanentSimLookup.ContainsKey(petID) && SimManager.PermanentSimLookup[petID] is ScriptSim_Animal) {
										((ScriptSim_Animal)SimManager.PermanentSimLookup[petID]).UnsetForSale();
									}
									_parent.OwnedShops[shopIdx].PodiumList[i].stall.petID = -1;
								}
							}
						}
					} else if (_parent.OwnedShops[shopIdx].typeOfShop == ShopType.Blacksmith) {
						_parent.ChangeBrass(_parent.OwnedShops[shopIdx].GetShelvedItemSalePrice());
						for (int i = 0; i < _parent.OwnedShops[shopIdx].InStock.Count; i++) {
							_parent.OwnedShops[shopIdx].InStock[i].AddPickupsToPlayer();

						}
					}
					// The shop is reset and removed from the save's owned list while shopIdx still
					// points at it; RemoveAt comes last because after it the same index refers to
					// another shop.
					_parent.OwnedShops[shopIdx].ResetForPlayerOwned();
					GameStatePlayGame.saveData.PlayerData.ShopsOwned.Remove(_parent.OwnedShops[shopIdx].HomeID);
					_parent.ChangeBrass(_parent.OwnedShops[shopIdx].GetSellPrice());
					_parent.OwnedShops.RemoveAt(shopIdx);
					SellShopPrompt = false;
					// With shops left, shopIdx is clamped to the new last index; with none left
					// there is nothing to show, so the ledger closes.
					if (_parent.OwnedShops.Count > 0) {
						if (shopIdx >= _parent.OwnedShops.Count) {
							shopIdx = _parent.OwnedShops.Count - 1;
						}
						SelectShop();
					} else {
						ExitLedger();
					}
				}
				return;
			}

			// Accept, cancel or a click on the view hint all confirm the shop under shopIdx and
			// leave the picker.
			if (ChooseShop) {
				if (IsAcceptKeyPressed() || IsExitKeyPressed() || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverSelectShop)) {
					if (currentShop != _parent.OwnedShops[shopIdx]) {
						// A shop of the same type is swapped into this screen. A shop of a
						// different type clears the player's screen and opens the ledger prepared
						// for that type with the shop's HomeID.
						if (currentShop.typeOfShop == _parent.OwnedShops[shopIdx].typeOfShop) {
							SelectShop(shopIdx);
						} else {
							GameStatePlayGame.player.SpecialClearScreen();
							switch (_parent.OwnedShops[shopIdx].typeOfShop) {
							case ShopType.Blacksmith:
								GameStatePlayGame.player.PrepForBlacksmithLedger( _parent.OwnedShops[shopIdx].HomeID );
								break;

							case ShopType.Apothecary:
								GameStatePlayGame.player.PrepForApothecaryLedger( _parent.OwnedShops[shopIdx].HomeID );
								break;

							case ShopType.Inn:
								GameStatePlayGame.player.PrepForInnkeeperLedger( _parent.OwnedShops[shopIdx].HomeID );
								break;

							case ShopType.GoodsStore:
								GameStatePlayGame.player.PrepForGoodStoreLedger( _parent.OwnedShops[shopIdx].HomeID );
								break;

							}
						}
					}
					ChooseShop = false;
				}
			} else {
				switch (state) {
					case LedgerState.ACCOUNTS:
						// On the transaction view, accept or a mouse click on the toggle hint
						// flips the listing direction, but only when buttonDownOnUI is set.
						if (showingAccountInfo == AccountInfo.TRANSACTION) {
							if (buttonDownOnUI) {
								if (GameStatePlayGame.keybindings.WasMappingPressed( MappingLookup.UI_ACCEPT ) || (BaseGame.LastUsedController == false && mouseOverToggleOrder && GameStatePlayGame.IsPrimaryMouseButtonClicked())) {
									transactionRecentLast = !transactionRecentLast;
								}
							}

							// Home and End jump to the first and last transaction unless those
							// keys are bound to a game mapping.
							if (BaseGame.WasKeyPressed( Keys.Home ) && !GameStatePlayGame.keybindings.HasMapping(Keys.Home)) {
								transactionoffset = 0;
							} else if (BaseGame.WasKeyPressed( Keys.End ) && !GameStatePlayGame.keybindings.HasMapping( Keys.End )) {
								transactionoffset = currentShop.RecentTransactions.Count - 1;
							}
						}
						break;
					case LedgerState.STAFF:
						StaffUpdate();
						break;
					case LedgerState.STOCK:
						StockStateUpdate();
						break;
					case LedgerState.SHOP:
						ShopStateUpdate();
						break;
					case LedgerState.EDIT:
						// On the EDIT page the X action or a click on its hint opens the sell
						// prompt.
						if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISCARD_NOT_USED) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverXDetails)) {
							SellShopPrompt = true;
						}
						break;
					default:
						break;
				}

				// Clicks use the hover flags set by the last Draw: the X hint runs the page
				// action, the Y hint toggles the picker, and a tab switches page if no sub-mode is
				// active.
				if (GameStatePlayGame.IsPrimaryMouseButtonClicked()) {
					if (mouseOverXDetails) {
						MenuSpecificAction();
					} else if (mouseOverSelectShop) {
						SelectShop();
					} else if (mouseHoverTab != -1 && CanExitLedger()) {
						state = AccessiblePages[mouseHoverTab];
						SoundManager.PlaySound("UITick");
					}
				}

			}
		}

		/// <summary>
		/// Marks the screen finished and clears the prompt and hover flags, so stale hovers cannot
		/// fire when it opens again.
		/// </summary>
		private void ExitLedger() {
			Finished = true;
			SellShopPrompt = false;
			inYesBox = false;
			inNoBox = false;

			mouseOverXDetails = false;
			mouseOverSelectShop = false;
			mouseOverAccept = false;
			mouseOverYes = false;
			mouseOverNo = false;
			mouseOverExit = false;
			mouseOverContinue = false;
			// A ledger object opened from this shop is closed only when the shop is not open and
			// either has no workers or is within its opening hours.
			if (ledgerObject != null && !currentShop.Open) {
				if (currentShop.Workers.Count == 0 || (currentShop.IsInOpeningHours())) {
					ledgerObject.CloseLedger();
				}
			}
		}

		/// <summary>
		/// Staff page input. On the for-hire list, accept opens a hire prompt; on the current-staff
		/// list, accept acts on the selected column.
		/// </summary>
		private void StaffUpdate() {
			if (forHireStaff) {
				if (!hireStaffPrompt) {
					// The hire prompt only opens while the shop is under WORKER_CAP and someone is
					// for hire; the method returns so the same press cannot also confirm.
					if (currentShop.Workers.Count < WORKER_CAP && forHireWorkers.Count > 0) {
						if (IsAcceptKeyPressed() || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept)) {
							hireStaffPrompt = true;
							SoundManager.PlaySound("UITick");
							return;
						}
					}
				}

				if (hireStaffPrompt) {
					if (IsAcceptKeyPressed() || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverYes) || BaseGame.WasKeyPressed( Keys.Y )) {
						if (workerIdx >= 0 && workerIdx < forHireWorkers.Count) {
							// A worker hired in another shop, matched by name, is first removed
							// from every shop by UID, so one worker is never on two shops at once.
							if (GameStatePlayGame.saveData.HiredInAnotherShop( forHireWorkers[workerIdx].Name )) {
								GameStatePlayGame.saveData.RemoveWorkerFromAllShops( forHireWorkers[workerIdx].UID );
							}
							currentShop.Workers.Add(forHireWorkers[workerIdx]);
							// The first hire becomes the main worker for every day of the opening
							// hours.
							if (currentShop.Workers.Count == 1) {
								for (int i = 0; i < currentShop.openingHours.Count; i++) {
									currentShop.openingHours[i].WorkerCounter = 0;
								}
							}
							// The second hire in a shop that allows a second worker shows a
							// dedicated tip through overrideTipTag.
							if (currentShop.Workers.Count == 2 && currentShop.CanHaveSecondWorker()) {
								showingTips = true;
								overrideTipTag = "LedgerSECONDWORKER";
							}
							forHireWorkers.RemoveAt(workerIdx);
							// Cleared before SetWorkerIdx, which ignores calls while the prompt is
							// up; otherwise the selection clamp would do nothing.
							hireStaffPrompt = false;
							if (workerIdx > forHireWorkers.Count - 1) {
								SetWorkerIdx( forHireWorkers.Count - 1 );
							}
						}

						// The prompt closes even when workerIdx was out of range and no one was
						// hired.
						hireStaffPrompt = false;
						SoundManager.PlaySound("switch");
					}
					if (IsExitKeyPressed() || BaseGame.WasKeyPressed( Keys.N ) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverNo)) {
						hireStaffPrompt = false;
						SoundManager.PlaySound("UITick");
					}
				}
			} else {
				// With no current staff there is nothing to act on.
				if (currentShop.Workers.Count == 0) {
					return;
				}
				// Triggers: accept; Y or a click on Yes while a fire is being confirmed; a click
				// on the accept hint; or a click inside a worker cell while not editing.
				if (IsAcceptKeyPressed() || ((staffColumn == StaffColumn.FIRE && settingStaffValue && BaseGame.WasKeyPressed( Keys.Y )) || ((GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept) || (((GameStatePlayGame.IsPrimaryMouseButtonClicked() && inWorkerBox && !settingStaffValue) || staffColumn == StaffColumn.FIRE && settingStaffValue && (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverYes)))))) {
					// HOURS jumps to the opening-hours page, PAY toggles wage editing, and FIRE
					// asks first and fires on the second trigger.
					switch (staffColumn) {
						case StaffColumn.HOURS:
							state = LedgerState.SHOP;
							break;

						case StaffColumn.PAY:
							settingStaffValue = !settingStaffValue;
							SoundManager.PlaySound("UITick");
							break;

						case StaffColumn.FIRE:
							if (settingStaffValue) {
								if (workerIdx >= 0 && workerIdx < currentShop.Workers.Count) {
									// The fired worker goes back onto the for-hire list before
									// FireWorker runs, and the selection is clamped to the shorter
									// staff list.
									forHireWorkers.Add(currentShop.Workers[workerIdx]);
									currentShop.FireWorker( workerIdx );
									if (workerIdx > currentShop.Workers.Count - 1) {
										SetWorkerIdx( currentShop.Workers.Count - 1 );
									}
								}
								settingStaffValue = false;
							} else {
								settingStaffValue = true;
							}

							SoundManager.PlaySound("UITick");
							break;
						default:
							break;
					}
				} else if (settingStaffValue) {
					if (IsExitKeyPressed() || (staffColumn == StaffColumn.FIRE && (BaseGame.WasKeyPressed( Keys.N ) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverNo)))) {
						settingStaffValue = false;
					}
				}

				// The on-screen arrows next to the wage reuse PressUp and PressDown, which change
				// the wage while PAY editing is active.
				if (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverUp && settingStaffValue && staffColumn == StaffColumn.PAY) {
					PressUp();
				}
				if (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverDown && settingStaffValue && staffColumn == StaffColumn.PAY) {
					PressDown();
				}
			}
		}

		/// <summary>
		/// True only when no sub-mode is active (renaming, ordering on the stock page, editing
		/// hours, picking a shop, editing staff, or the hire prompt); both exiting and changing
		/// pages require it.
		/// </summary>
		private bool CanExitLedger() {
			return !EditShopName && !(state == LedgerState.STOCK && orderStock) && !editShopHours && !ChooseShop && !settingStaffValue && !hireStaffPrompt;
		}

		private static bool IsAcceptKeyPressed() {
			return GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT);
		}

		/// <summary>
		/// In order mode: confirm places the order, cancel leaves it, and left or right clicks on a
		/// rating star add or remove one unit. Outside it, accept moves the selected item from the
		/// inventory into stock.
		/// </summary>
		protected virtual void StockStateUpdate() {
			if( orderStock ) {
				if( IsAcceptKeyPressed() || (mouseOverYes && GameStatePlayGame.IsPrimaryMouseButtonClicked()) ) {
					// An order needs a nonzero quantity, a valid item not already on order, and
					// enough brass for the full cost; all counters reset afterwards.
					if (HasOrderToPlace() && CanOrder() && GameStatePlayGame.player.BrassCount >= GetOrderCost()) {
						currentShop.OrderStock(VisibleStockIDs[stockIdx], toOrder, GetOrderCost());
						SoundManager.PlaySound("switch");
						for (int i = 0; i < toOrder.Count; i++) {
							toOrder[i] = 0;
						}

						orderStock = false;
					}
							
				}
				if (IsExitKeyPressed() || (mouseOverNo && GameStatePlayGame.IsPrimaryMouseButtonClicked())) {
					orderStock = false;
				} 
				if (mouseOverStock && GameStatePlayGame.IsPrimaryMouseButtonClicked()) {
					PressUp();
				}
				if( mouseOverStock && GameStatePlayGame.IsSecondaryMouseButtonClicked() ) {
					PressDown();
				}
			} else if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) && HasStockItemInInventory()) {
				PutInventoryItemInStock();
				SoundManager.PlaySound("switch");
			}
		}

		/// <summary>
		/// True when the selected index is inside VisibleStockIDs and the player holds at least one
		/// of that item.
		/// </summary>
		private bool HasStockItemInInventory() {
			return VisibleStockIDs.Count > 0 && VisibleStockIDs.Count > stockIdx && GameStatePlayGame.player.Inventory.GetItemIDCount(VisibleStockIDs[stockIdx]) > 0;
		}

		/// <summary>
		/// Moves pickups with the selected ID from the player's inventory into shop stock one item
		/// at a time, keeping each pickup's star rating.
		/// </summary>
		private void PutInventoryItemInStock() {
			for (int i = 0; i < GameStatePlayGame.player.Inventory.pickups.Count; i++) {
				if (GameStatePlayGame.player.Inventory.pickups[i].UniqueID == VisibleStockIDs[stockIdx] ) {
					currentShop.AddStock(VisibleStockIDs[stockIdx], GameStatePlayGame.player.Inventory.pickups[i].StarRating);
					GameStatePlayGame.player.Inventory.RemoveOneItemOfID(GameStatePlayGame.player.Inventory.pickups[i]);
				}
			}
		}

		/// <summary>
		/// True when the selected index is valid and the item has no pending order, so each item
		/// can have at most one order at a time.
		/// </summary>
		private bool CanOrder() {
			return VisibleStockIDs.Count > 0 && VisibleStockIDs.Count > stockIdx && stockIdx != -1 && !currentShop.IsOnOrder( VisibleStockIDs[stockIdx] );
		}

		/// <summary>
		/// True when any rating slot has a quantity above zero.
		/// </summary>
		private bool HasOrderToPlace() {
			for (int i = 0; i < toOrder.Count; i++) {
				if( toOrder[i] > 0 ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Opening-hours page input: renaming when EditShopName is set, otherwise toggling hours
		/// editing and applying arrow clicks.
		/// </summary>
		private void ShopStateUpdate() {
			if (EditShopName) {
				enterName.Update();
				// Accepting commits enterName.currentName; cancelling drops it. Both turn off text
				// input so other keys work normally again.
				if (enterName.ReadyToGo || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept) || BaseGame.WasButtonPressed( Buttons.A)) {
					BaseGame.IsInputtingText = false;
					currentShop.Name = enterName.currentName;
					EditShopName = false;
				}
				if (IsExitKeyPressed() || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverExit)) {
					BaseGame.IsInputtingText = false;
					EditShopName = false;
				}
			} else {
				// Accept, a click on a cell, or a click on the A hint toggles editing; the click
				// that opens editing also selects the cell, since Draw set dayIdx and shopColumn
				// on hover.
				if (IsAcceptKeyPressed() || ((mouseOverHour && GameStatePlayGame.IsPrimaryMouseButtonClicked()) || GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverYes)) {
					editShopHours = !editShopHours;
				}
				// The arrows drawn beside the edited cell call the same handlers as the keyboard.
				if (editShopHours) {
					if (mouseOverLeftArrow && GameStatePlayGame.IsPrimaryMouseButtonClicked()) {
						PressLeft();
					} 
					if (mouseOverRightArrow && GameStatePlayGame.IsPrimaryMouseButtonClicked()) {
						PressRight();
					}
				}
				if (editShopHours) {
					if (IsExitKeyPressed() || (mouseOverNo && GameStatePlayGame.IsPrimaryMouseButtonClicked())) {
						editShopHours = false;
					}
				}
			}
		}

		/// <summary>
		/// Steps through AccessiblePages with wrap-around, e.g. with 6 pages, index 0 and change -1
		/// give 6+(-1) = 5, and index 5 with +1 gives 0.
		/// </summary>
		private void MoveMenuSelection(int change) {
			int index = AccessiblePages.IndexOf(state);
			if (index + change < 0) {
				state = AccessiblePages[index + change + AccessiblePages.Count];
			} else if (index + change >= AccessiblePages.Count) {
				state = AccessiblePages[index + change - AccessiblePages.Count];
			} else {
				state = AccessiblePages[index + change];
			}
			SoundManager.PlaySound("UITick");
		}

		/// <summary>
		/// Draws the book background, then the picker, the page, and finally the tip or world-rep
		/// box over everything else.
		/// </summary>
		internal override void Draw( BaseGame game ) {
			game.DrawSprite( BaseGame.allSprites.sprites[5274], new Rectangle( UIPositionManager.Ledger_BookLeft.OnScreenPosition, BaseGame.allSprites.sprites[5274].sourceSize * new Point( 2 ) ), Color.White, true );
			UI_Helpers.DrawSpriteAndGetDrawnSize(game, 5274, UIPositionManager.Ledger_BookRight.OnScreenPosition);

			// With no shops only a message is drawn, matching Update's early return.
			if (_parent.OwnedShops.Count == 0) {
				game.DrawString("No shops owned to display ledger for", BaseGame.GameWindowRect.Center.ToVector2(), Color.Red, GlobalFonts.HeadingsFont, true);
				return;
			}

			// The picker replaces all page content and sets only mouseOverSelectShop.
			if (ChooseShop) {
				game.DrawStyledString("Select shop to view ledger", BaseGame.GameWindowRect.Center.ToVector2() - new Vector2(0, 100), TextStyleEnum.TODO8, GUI.TextAlignment.CENTER_ALIGNED, GlobalFonts.HeadingsFont);
				game.DrawStyledString(_parent.OwnedShops[shopIdx].Name, BaseGame.GameWindowRect.Center.ToVector2(), TextStyleEnum.TODO8, GUI.TextAlignment.CENTER_ALIGNED, GlobalFonts.HeadingsFont);
				game.DrawStyledString(_parent.OwnedShops[shopIdx].typeOfShop == ShopType.GoodsStore ? "Goods Store" : _parent.OwnedShops[shopIdx].typeOfShop.ToString(), BaseGame.GameWindowRect.Center.ToVector2() + new Vector2(0, 50), TextStyleEnum.TODO8, GUI.TextAlignment.CENTER_ALIGNED, GlobalFonts.HeadingsFont);
				game.DrawStyledString("Up/Down to select", BaseGame.GameWindowRect.Center.ToVector2() + new Vector2(0, 100), TextStyleEnum.TODO8, GUI.TextAlignment.CENTER_ALIGNED, GlobalFonts.HeadingsFont);
				mouseOverSelectShop = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Ledger_ViewShop, MappingLookup.UI_ACCEPT);
				return;
			}
			// The close hint is hidden while renaming, since the rename panel draws its own Cancel
			// button into mouseOverExit.
			if (!EditShopName) {
				mouseOverExit = UI_SpecificHelp.DrawControlHint( game, UIPositionManager.Ledger_Close, MappingLookup.UI_CANCEL );
			}

			int countingPosition = 10;

			DrawTabs( game, countingPosition );
			switch (state) {
				case LedgerState.EDIT:
					DrawSell( game );
					break;
				case LedgerState.ACCOUNTS:
					if (showingAccountInfo == AccountInfo.LIFETIME) {
						DrawLifeTimeAccounts( game );
					} else if (showingAccountInfo == AccountInfo.SEASON) {
						DrawCurrentYearAccounts( game );
					} else if (showingAccountInfo == AccountInfo.TRANSACTION) {
						DrawTransactionAccounts( game );
					}
					break;
				case LedgerState.STAFF:
					DrawStaffInfo( game );
					break;
				case LedgerState.STOCK:
					DrawStockInfo( game );
					break;
				case LedgerState.SHOP:
					DrawShopOpeningHours( game );
					break;
				case LedgerState.SALE:
					DrawShopSale( game );
					break;
				case LedgerState.STATUS:
					DrawShopRepStatus( game );
					break;
				case LedgerState.ORDERS:
					DrawOrders( game );
					break;
				default:
					break;
			}

			// Tips show the tag for the current page unless overrideTipTag is set; the EDIT page
			// has no tag of its own.
			if (showingTips) {
				string tipTag = "";
				switch (state) {
					case LedgerState.ORDERS:
						tipTag = "LedgerORDERS";
						break;
					case LedgerState.ACCOUNTS:
						tipTag = "LedgerACCOUNTS";
						break;
					case LedgerState.STAFF:
						tipTag = "LedgerSTAFF";
						break;
					case LedgerState.SHOP:
						tipTag = "LedgerSHOP";
						break;
					case LedgerState.STOCK:
						tipTag = "LedgerSTOCK";
						break;
					case LedgerState.SALE:
						tipTag = "LedgerSALE";
						break;
					case LedgerState.STATUS:
						tipTag = "LedgerSTATUS";
						break;
					default:
						break;

				}
				if( overrideTipTag != "" ) {
					tipTag = overrideTipTag;
				}
				UI_Helpers.DrawWordsInBox(game, TextManager.GiveMeTextFromSingleLineGroup(tipTag), UIPositionManager.Ledger_TipRect.OnScreenRect, TextStyleEnum.TODO8, GameStatePlayGame.SimpleTileBoxSource);
				// Controllers get a plain Close prompt with a sprite that alternates on Counter;
				// mouse users get an F1 hint whose hover closes the tips on click.
				if (BaseGame.LastUsedController) {
					UI_Helpers.DrawControlIndicatorIsMouseOver(game, "", "Close", new Point(BaseGame.GameWindowWidth - 300, BaseGame.GameWindowHeight - 170), 0, 1f);
					UI_Helpers.DrawSprite(game, GameStatePlayGame.Counter < 50 ? 8049 : 8050, new Point(BaseGame.GameWindowWidth - 297, BaseGame.GameWindowHeight - 164));
				} else {
					mouseOverContinue = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "F1", "Close", new Point(BaseGame.GameWindowWidth - 300, BaseGame.GameWindowHeight - 170), 0, 1f);
				}
			} else if (currentShop.shopStats.WorldRepChanged) {
				UI_Helpers.DrawWordsInBox(game, "Your shop has reached world rep level " + currentShop.shopStats.WorldRepLevel + "!\nBonuses for this level are\n" + GameStatePlayGame.shopBalance.GetLevelBonusForShopLevel(currentShop), UIPositionManager.Ledger_TipRect.OnScreenRect, TextStyleEnum.TODO8, GameStatePlayGame.SimpleTileBoxSource);
				mouseOverContinue = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Continue", new Point(BaseGame.GameWindowWidth - 400, BaseGame.GameWindowHeight - 160), 0, 1f);
			}
		}

		/// <summary>
		/// Lists recent transactions grouped under day-and-hour headers, starting transactionoffset
		/// entries in from the chosen end and stopping near the bottom of the window.
		/// </summary>
		private void DrawTransactionAccounts(BaseGame game) {
			int ypos = 120;
			game.DrawStyledString("Transactions", new Vector2( 50, ypos ), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			AccountGeneralDraw( game, ypos, "View Weekly");
			ypos += 35;
			IngameTime lastTime = new IngameTime( );
			// lastTime starts with Day -1; a header row is printed whenever CompareTo reports that
			// a transaction's time differs from the previous row's.
			lastTime.Day = -1;
			if (transactionRecentLast) {
				for (int i = Math.Max( 0, transactionoffset ); i < currentShop.RecentTransactions.Count; i++) {
					if (lastTime.CompareTo( currentShop.RecentTransactions[i].GetIngameTime() ) != 0 ) {
						lastTime = currentShop.RecentTransactions[i].GetIngameTime();
						game.DrawStyledString( lastTime.GetDayAndSeason() + " [Hour " + lastTime.Hour + "]", new Vector2( 35, ypos ), TextStyleEnum.TODO12, GUI.TextAlignment.TOP_LEFT );
						ypos += 30;
					}
					game.DrawStyledString( currentShop.RecentTransactions[i].ToString(), new Vector2( 35, ypos ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
					ypos += 30;
					if (ypos > BaseGame.GameWindowHeight - 80) {
						break;
					}
				}
			} else {
				// In reverse order the walk starts offset entries before the last one, e.g. 10
				// transactions with offset 2 start at index 7.
				for (int i = currentShop.RecentTransactions.Count - 1 - Math.Max(0, transactionoffset); i >= 0; i--) {
					if (lastTime.CompareTo(currentShop.RecentTransactions[i].GetIngameTime()) != 0) {
						lastTime = currentShop.RecentTransactions[i].GetIngameTime();
						game.DrawStyledString(lastTime.GetDayAndSeason() + " [Hour " + lastTime.Hour + "]", new Vector2(35, ypos), TextStyleEnum.TODO12, GUI.TextAlignment.TOP_LEFT);
						ypos += 30;
					}
					game.DrawStyledString(currentShop.RecentTransactions[i].ToString(), new Vector2(35, ypos), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT);
					ypos += 30;
					if (ypos > BaseGame.GameWindowHeight - 80) {
						break;
					}
				}
			}
			if (currentShop.RecentTransactions.Count == 0) {
				game.DrawStyledString("No Recent Transactions", new Vector2( 50, ypos ), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			}
			if (transactionoffset > 0) {
				mouseOverUp = UI_Helpers.DrawSpriteIsMouseOver(game, 6205, UIPositionManager.Ledger_HireWorkerUp.OnScreenPosition);
			}
			// Rows of 30 pixels that fit; the down arrow appears only when the list is longer than
			// that.
			int numRows = (BaseGame.GameWindowHeight - TOP_OFFSET - 120) / 30;
			if (transactionoffset < currentShop.RecentTransactions.Count && currentShop.RecentTransactions.Count > numRows) {
				mouseOverDown = UI_Helpers.DrawSpriteIsMouseOver(game, 6206, UIPositionManager.Ledger_HireWorkerDown.OnScreenPosition);
			}

			mouseOverToggleOrder = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Ledger_ToggleOrder, MappingLookup.UI_ACCEPT);
		}

		/// <summary>
		/// Lists customer orders from orderOffset down, each with its result sprite, a "Ready!"
		/// mark when a finished item is waiting for it, or "Need Ore!" when the shop lacks the
		/// materials.
		/// </summary>
		private void DrawOrders( BaseGame game ) {
			int ypos = TOP_OFFSET;
			AccountGeneralDraw( game, ypos, "" );
			ypos += 50;
			bool needDownArrow = false;

			// Finished items are matched to orders one by one: each match removes the item from
			// this list, so two orders for the same item need two finished items.
			List<int> itemsDone = currentShop.GetPileOfOrderItems();

			for (int i = 0; i < currentShop.CustomerOrders.Count; i++) {
				// Orders scrolled off the top still use up matching finished items, so the Ready
				// marks on the visible orders match what an unscrolled list would show.
				if (i < orderOffset) {
					if (itemsDone.Contains( currentShop.CustomerOrders[i].ItemID )) {
						itemsDone.Remove(currentShop.CustomerOrders[i].ItemID);
					}
				} else {
					game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(currentShop.CustomerOrders[i].GetResultSprite()), new Vector2(130, ypos-30), Color.White);
					game.DrawStyledString(currentShop.CustomerOrders[i].ToString(), new Vector2(50, ypos), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT);
					UI_Helpers.DrawStretchedElement(game, 6559, new Point(100, ypos + 29), 460);
					if (itemsDone.Contains( currentShop.CustomerOrders[i].ItemID )) {
						game.DrawStyledString( "Ready!", new Vector2( 580, ypos - 30 ), TextStyleEnum.TODO14, GUI.TextAlignment.TOP_LEFT );
						itemsDone.Remove( currentShop.CustomerOrders[i].ItemID );
					} else if (!currentShop.CustomerOrders[i].HasMaterials(currentShop)) {
						game.DrawString( "Need Ore!", new Vector2(580, ypos - 30), Color.Red );
					}
					ypos += 90;
					// When the next 90-pixel row would not fit and more orders remain, drawing
					// stops and a down arrow is shown.
					if (ypos + 90 > BaseGame.GameWindowHeight) {
						if (i < currentShop.CustomerOrders.Count - 1) {
							needDownArrow = true;
							break;
						}
					}
				}
			}

			Rectangle upArrow = new Rectangle( UIPositionManager.Ledger_UpArrow.OnScreenPosition, BaseGame.allSprites.sprites[4150].sourceSize * new Point(2));
			Rectangle downArrow = new Rectangle(UIPositionManager.Ledger_DownArrow.OnScreenPosition, BaseGame.allSprites.sprites[4150].sourceSize * new Point(2));
			// The arrows are brighter under the mouse; the up arrow uses the same sprite flipped
			// vertically.
			if (orderOffset > 0) {
				game.DrawSprite(BaseGame.allSprites.sprites[4150], upArrow, Color.White * (upArrow.Intersects( BaseGame.mouseInput.MousePosition ) ? 1f : 0.6f), SpriteEffects.FlipVertically );
			}
			if (needDownArrow) {
				game.DrawSprite(BaseGame.allSprites.sprites[4150], downArrow, Color.White * (downArrow.Intersects( BaseGame.mouseInput.MousePosition ) ? 1f : 0.6f) );
			}

			if (currentShop.CustomerOrders.Count == 0) {
				game.DrawStyledString( "Currently no orders!", new Vector2( 50, ypos ), TextStyleEnum.TODO13, GUI.TextAlignment.TOP_LEFT );
			}
		}

		const int noSelect = -1;
		/// <summary>
		/// Draws one tab per accessible page 150 pixels apart, raises the active tab, records the
		/// hovered tab, and places the page heading over the active tab.
		/// </summary>
		private void DrawTabs( BaseGame game, int ypos ) {
			int posX = 80;
			const int tabSpacing = 150;
			Point headingTab = new Point();

			mouseHoverTab = noSelect;
			for (int i = 0; i < AccessiblePages.Count; i++) {
				// Tab sprites are 6184 plus the page index and wrap after six, e.g. index 6 gives
				// 6190, which is over 6189, so it becomes 6184.
				int spriteIdx = 6184+i;
				if (6184 + i > 6189) {
					spriteIdx = 6184+i - 6;
				}

				Point size = UI_Helpers.DrawSpriteAndGetDrawnSize(game, spriteIdx, new Point( posX, 44 ) );
				if (state == AccessiblePages[i]) {
					headingTab.X = posX + 42;
					headingTab.Y = 18;
					NewSprites.SpriteSheets.DrawFrame( spriteIdx, NewSprites.SpriteTypes.Standard, new Rectangle( new Point( posX, 16 ), size - new Point( 0, 14) ), Color.White, 0, null, SpriteEffects.None, SeasonEnum.SUMMER, allOrNothing:true, cutRect:new Rectangle(0,0,0,7) );
				}
				// Tab hover only counts for mouse users and only above y 100.
				if (!BaseGame.LastUsedController) {
					if (BaseGame.mouseInput.MousePosition.Y < 100 && BaseGame.mouseInput.MousePosition.X > posX && BaseGame.mouseInput.MousePosition.X< posX + size.X) {
						mouseHoverTab = i;
					}
				}
				posX+= tabSpacing;
			}

			UI_Helpers.DrawHeading(game, state.ToString(), headingTab, 6190);
			// Controllers get LB and RB markers at the two ends of the tab row.
			if (BaseGame.LastUsedController) {				
				UI_Helpers.DrawMiniBox(game, "LB", new Point( 5, 54 ));
				UI_Helpers.DrawMiniBox(game, "RB", new Point( posX + 30, 54));
			}
		}

		
		/// <summary>
		/// The status page shows either the rep overview or the list of unlocked perks, switched by
		/// the X action.
		/// </summary>
		private void DrawShopRepStatus(BaseGame game ) {
			int ypos = TOP_OFFSET;
			AccountGeneralDraw( game, ypos, showingRepLevels ? "View  Overview" : "View Perks" );
			ypos += 40;
			if (showingRepLevels) {
				DrawShopRepDetails( game, ypos );
			} else {
				DrawShopRepOverview( game, ypos );
			}
		}
		
		/// <summary>
		/// The sell page draws its own confirm box; Update reads inYesBox and inNoBox from the
		/// hovers set here.
		/// </summary>
		private void DrawSell( BaseGame game ) {
			int ySpacing = TOP_OFFSET;
			AccountGeneralDraw( game, ySpacing, "Sell Shop" );

			if (SellShopPrompt) {
				Rectangle box = new Rectangle( BaseGame.GameWindowWidth / 6 - 20, BaseGame.GameWindowHeight / 3 + 50, BaseGame.GameWindowWidth / 3 * 2 + 40, BaseGame.GameWindowHeight / 4 );
				game.DrawColoredRectangle( box, Color.Black * 0.8f );
				UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, box.Location - new Point(0, 4), box.Width);
				UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(box.X, box.Bottom - 4), box.Width);
				
				game.DrawStyledString("Sell this shop for " + _parent.OwnedShops[shopIdx].GetSellPrice() + " Brass?", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2 - 30), TextStyleEnum.TODO15, GUI.TextAlignment.CENTER_ALIGNED, GlobalFonts.HeadingsFont);
				
				game.DrawStyledString(GetAdditionShopSaleInfo(), new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight/2+10), TextStyleEnum.TODO15, GUI.TextAlignment.CENTER_ALIGNED);

				inYesBox = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Y", "Yes" , new Point(BaseGame.GameWindowWidth /3 - 20, BaseGame.GameWindowHeight /3 * 2 - 70));
				inNoBox = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "N", "No", new Point(BaseGame.GameWindowWidth / 3 * 2 - 130, BaseGame.GameWindowHeight / 3 * 2 - 70));
			}
		}

		/// <summary>
		/// Extra line for the sell confirmation describing what happens to the shop's stock for the
		/// types that have any.
		/// </summary>
		private string GetAdditionShopSaleInfo() {
			switch (_parent.OwnedShops[shopIdx].typeOfShop) {
				case ShopType.Blacksmith:
					return "All ore will be put in your inventory and you will get " + _parent.OwnedShops[shopIdx].GetShelvedItemSalePrice() + " brass for your shelved items";
				case ShopType.GoodsStore:
					return "All on sale goods will be put in your inventory";
			}
			return "";
		}
		
		/// <summary>
		/// Lists one bonus entry for each world-rep level reached above 1; at level 1 nothing has
		/// been unlocked.
		/// </summary>
		private void DrawShopRepDetails(BaseGame game, int ypos ) {
			game.DrawStyledString( "World Reputation Perks", new Vector2( 100, ypos ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT, GlobalFonts.HeadingsFont);
			ypos += 40;
			int startx = 40;
			if (currentShop.shopStats.WorldRepLevel == 1) {
				game.DrawStyledString("Nothing unlocked", new Vector2(100, ypos), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT);
				return;
			}
			for (int i = 0; i < currentShop.shopStats.WorldRepLevel-1; i++) {
				game.DrawStyledString( GameStatePlayGame.shopBalance.GetWorldList( currentShop.typeOfShop )[i].GetLevelBonusDetails().ToString(), new Vector2( startx, ypos ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
				// Each entry is 25 pixels per effect plus 25, e.g. three effects take 100 pixels.
				ypos += GameStatePlayGame.shopBalance.GetWorldList( currentShop.typeOfShop )[i].repUpgradeEffects.Count*25 + 25;
			}
		}
		
		/// <summary>
		/// Debug hook on the status page: it adds 100 reputation, then refreshes the shop and the
		/// stock list so the new rep shows at once.
		/// </summary>
		internal override void DebugAdd() {
			if (state == LedgerState.STATUS) {
				if (currentShop != null && selectedRep != -1 && selectedRep < 10) {
					currentShop.ShopReputation += 100;
					currentShop.RefreshShopInfo(false);
					PrepForShopType();
				}
			}
		}

		/// <summary>
		/// Debug hook on the current-staff list that drains 2 energy from the selected worker.
		/// </summary>
		internal override void DebugSub() {
			if (state == LedgerState.STAFF && !forHireStaff) {
				if (currentShop.Workers.Count > 0 && workerIdx != -1 && workerIdx < currentShop.Workers.Count) {
					currentShop.Workers[workerIdx].AdjustEnergy(-2, currentShop);
				}
			}
		}

		/// <summary>
		/// Draws the headers, the world-rep progress bar and the next unlock, then the selected
		/// region's perks title; it returns the y position below that title.
		/// </summary>
		private int DrawShopRepOverview( BaseGame game, int ypos ) {		
			UIPositionManager.Ledger_ReputationHeader.Draw(game);
			UIPositionManager.Ledger_QuillHeader.Draw(game);

			// The mouse overrides the controller's region choice only when a region is hovered and
			// the mouse has moved.
			if (BaseGame.LastUsedController == false && mouseOverRegion != RegionRep.NONE && BaseGame.mouseInput.HasMouseLocationChanged()) {
				selectedRep = (int)mouseOverRegion;
			}
			
			DrawRepBar( game, UIPositionManager.Ledger_ReputationHeader.OnScreenPosition + new Point(0, 25), currentShop.shopStats.ProgressToNextWorldRep, currentShop.shopStats.GetNextWorldRepTarget( currentShop.typeOfShop ), true, currentShop.GetWorldShopLevel() );

			// "Next unlock" is shown only while the shop's world level is below the length of its
			// type's world list.
			if (currentShop.GetWorldShopLevel() < GameStatePlayGame.shopBalance.GetWorldList( currentShop.typeOfShop ).Count) {
				game.DrawStyledString( "Next unlock:\n" + GameStatePlayGame.shopBalance.GetWorldList( currentShop.typeOfShop )[currentShop.GetWorldShopLevel() - 1].GetLevelBonusHeader(), new Vector2( UIPositionManager.Ledger_ReputationHeader.OnScreenPosition.X+95, UIPositionManager.Ledger_ReputationHeader.OnScreenPosition.Y + 85 ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
			}
			ypos += 120;
			game.DrawStyledString(((RegionRep)selectedRep).ToString() + " Perks", new Vector2(710, ypos), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT, GlobalFonts.HeadingsFont);
			ypos += 30;

			return ypos;
		}

		private int GetPersonalLevel() {
			return 1;
		}

		private int GetNextLevelPersonalRep() {
			return 1000;
		}

		/// <summary>
		/// Sums ShopReputation over all of the player's shops.
		/// </summary>
		private long GetPersonalRep() {
			long rep = 0;
			for (int i = 0; i < GameStatePlayGame.player.OwnedShops.Count; i++) {
				rep += GameStatePlayGame.player.OwnedShops[i].ShopReputation;
			}
			return rep;
		}

		/// <summary>
		/// Draws a rep bar: an empty frame sprite, the fill sprite (one index below) cut to the
		/// progress width, the level, and how much rep remains or MAX.
		/// </summary>
		private void DrawRepBar( BaseGame game, Point location, long currentrep, long maxrep, bool local, int currentLevel ) {
			int iconSprite = local ? 6466 : 6468;
			int spriteWidth = BaseGame.allSprites.sprites[iconSprite].sourcerect.Width;
			// The fill width is the rep fraction times the sprite width, capped at full, e.g. 300
			// of 1000 on a 60-pixel sprite gives 18.
			int repWidth = Math.Min( spriteWidth, (int)(((double)currentrep / maxrep) * spriteWidth) );

			UI_Helpers.DrawSprite( game, iconSprite, location );
			// When maxrep is 0, -1 is passed as the partial width instead of the computed value,
			// and MAX is shown in place of the remaining rep.
			UI_Helpers.DrawPartialSprite( game, iconSprite - 1, location, new Rectangle(0,0,maxrep == 0 ? -1 : repWidth, -1) ); 
			
			game.DrawStyledString( "Lvl " + currentLevel, new Vector2(location.X + 60, location.Y + 36), TextStyleEnum.TODO8, GUI.TextAlignment.CENTER_ALIGNED);
		
			if (maxrep != 0) { 
				game.DrawStyledString(maxrep - currentrep + " to go", new Vector2(location.X + spriteWidth*2 - 20, location.Y + 36), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_RIGHT);
			} else {
				game.DrawStyledString( "MAX", new Vector2( location.X + spriteWidth * 2 - 20, location.Y + 36 ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_RIGHT );
			}
			
		}

		/// <summary>
		/// Sale page: base price label, the current markup percentage, arrows while editing, and a
		/// banner when the markup is negative.
		/// </summary>
		private void DrawShopSale( BaseGame game ) {
			int ySpacing = TOP_OFFSET;
			AccountGeneralDraw( game, ySpacing, EditSalePrice ? "Set Price" : "Adjust Price" );
			game.DrawStringInBox( "Base Price", new Vector2(90, 250), Color.Black, Color.Orange, boxMargin );
			game.DrawStringInBox( currentShop.SaleMarkup + "%", new Vector2( 250, 250 ), Color.Black, Color.LightGreen, boxMargin );
			if (EditSalePrice) {
				game.DrawGUITexture( GUIControlBase.UP_ARROW, new Rectangle( 250, 220, 20, 20 ), Color.White );
				game.DrawGUITexture( GUIControlBase.DOWN_ARROW, new Rectangle( 250, 280, 20, 20 ), Color.White );
			}
			if (currentShop.SaleMarkup < 0) {
				game.DrawStringInBox( "Sale in progress!", new Vector2(90, 350), Color.White, Color.Red, boxMargin );
			}
		}
		
		/// <summary>
		/// Opening-hours page, or the rename panel while EditShopName is set. Hovering a cell
		/// during drawing sets dayIdx, shopColumn and mouseOverHour, which Update then uses to open
		/// editing on click.
		/// </summary>
		private void DrawShopOpeningHours( BaseGame game ) {
			int ypos = TOP_OFFSET;
			AccountGeneralDraw( game, ypos, "Rename" );
			ypos += 30;
			if (EditShopName) {
				enterName.Draw( game );
				UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(0, 266), BaseGame.GameWindowWidth);
				UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(0, 366), BaseGame.GameWindowWidth);
				mouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Enter", "Accept", new Point(BaseGame.GameWindowWidth-500, BaseGame.GameWindowHeight/2 + 20));
				mouseOverExit = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "Esc", "Cancel", new Point(BaseGame.GameWindowWidth-260, BaseGame.GameWindowHeight/2 + 20));

			} else {
				int ySpacing = 50;
				// The arrow hover flags are reset each frame and set again only beside the cell
				// being edited.
				mouseOverLeftArrow = false;
				mouseOverRightArrow = false;
				UIPositionManager.Ledger_StaffColumn.Draw( game );
				UIPositionManager.Ledger_HoursColumn.Draw( game );
				
				ypos = UIPositionManager.Ledger_FromHourBox.OnScreenRect.Y;
				mouseOverHour = false;
				for (int i = 0; i < currentShop.openingHours.Count; i++) {
					game.DrawStyledString( "Day " + (i + 1), new Vector2( 30, ypos ), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT );

					Rectangle rect = UIPositionManager.Ledger_Worker1Box.OnScreenRect;
					rect.Y = ypos;

					if (rect.Intersects(BaseGame.mouseInput.MousePosition)) {
						shopColumn = 0;
						dayIdx = i;
						mouseOverHour = true;
					}
					game.DrawColoredRectangle(rect, (dayIdx == i && shopColumn == 0 || ( editShopHours && dayIdx == i && shopColumn == 0)) ? highlighted : unselected);

					

					// A worker is drawn only when the day's index is a valid staff index and the
					// worker's body is known to CharacterManager.
					if (currentShop.Workers.Count > currentShop.openingHours[i].WorkerCounter && currentShop.openingHours[i].WorkerCounter >= 0 && CharacterManager.CharacterLookup.ContainsKey(currentShop.Workers[currentShop.openingHours[i].WorkerCounter].CharacterBody)) {
						DrawCharacter(game, currentShop.Workers[currentShop.openingHours[i].WorkerCounter], new Point(rect.X - 16, ypos-40));
						// The selected day's main-worker details show when there is no second
						// slot, or when column 0 is selected.
						if (!currentShop.CanHaveSecondWorker() || shopColumn == 0) {
							if (dayIdx == i) {
								DrawSelectedWorkerInfo(game, currentShop.Workers[currentShop.openingHours[i].WorkerCounter]);
							}
						}
						if (GameStatePlayGame.DrawShopperDebug) {
							game.DrawString(currentShop.openingHours[i].WorkerCounter.ToString(), new Vector2(rect.X - 16+64, ypos+20), Color.Black);
						}
					} 
					if (editShopHours && dayIdx == i && shopColumn == 0) {

						mouseOverLeftArrow = UI_Helpers.DrawSpriteIsMouseOver(game, 6549, new Point(rect.X-20, ypos-4));
						mouseOverRightArrow = UI_Helpers.DrawSpriteIsMouseOver(game, 6550, new Point(rect.Right+6, ypos-4));
					}
					// The second-worker cell only exists for shops that allow a second worker,
					// which is why the hour columns shift right by one.
					if (currentShop.CanHaveSecondWorker()) {
						rect = UIPositionManager.Ledger_Worker2Box.OnScreenRect;
						rect.Y = ypos;

						if (rect.Intersects(BaseGame.mouseInput.MousePosition)) {
							shopColumn = 1;
							dayIdx = i;
							mouseOverHour = true;
						}
						game.DrawColoredRectangle(rect, (dayIdx == i && shopColumn == 1 || (editShopHours &&  dayIdx == i && shopColumn == 1)) ? highlighted : unselected);

						if (currentShop.Workers.Count > currentShop.openingHours[i].WorkerAlt && currentShop.openingHours[i].WorkerAlt >= 0 && CharacterManager.CharacterLookup.ContainsKey(currentShop.Workers[currentShop.openingHours[i].WorkerAlt].CharacterBody)) {
							DrawCharacter(game, currentShop.Workers[currentShop.openingHours[i].WorkerAlt], new Point(rect.X - 16, ypos - 40));
							if (GameStatePlayGame.DrawShopperDebug) {
								game.DrawString(currentShop.openingHours[i].WorkerAlt.ToString(), new Vector2(rect.X - 16 + 64, ypos + 20), Color.Black);
							}

							if (!currentShop.CanHaveSecondWorker() || shopColumn == 1) {
								if (dayIdx == i) {
									DrawSelectedWorkerInfo(game, currentShop.Workers[currentShop.openingHours[i].WorkerAlt]);
								}
							}
						}
						if ( editShopHours && dayIdx == i && shopColumn == 1 && currentShop.CanHaveSecondWorker() ) {
							mouseOverLeftArrow = UI_Helpers.DrawSpriteIsMouseOver( game, 6549, new Point( rect.X - 20, ypos - 4 ) );
							mouseOverRightArrow = UI_Helpers.DrawSpriteIsMouseOver( game, 6550, new Point( rect.Right + 6, ypos - 4 ) );
						}
					}

					rect = UIPositionManager.Ledger_FromHourBox.OnScreenRect;
					rect.Y = ypos;

					// The start-hour column index depends on whether the second-worker cell
					// exists.
					if (rect.Intersects(BaseGame.mouseInput.MousePosition)) {
						shopColumn = currentShop.CanHaveSecondWorker() ? 2 : 1;
						dayIdx = i;
						mouseOverHour = true;
					}
					game.DrawColoredRectangle(rect, (dayIdx == i && shopColumn == (currentShop.CanHaveSecondWorker() ? 2 : 1) || (editShopHours && dayIdx == i && shopColumn == 1)) ? highlighted : unselected);
					

					if (editShopHours && dayIdx == i) {
						if (shopColumn == (currentShop.CanHaveSecondWorker() ? 2 : 1)) {
							mouseOverLeftArrow = UI_Helpers.DrawSpriteIsMouseOver(game, 6549, new Point(rect.X - 20, ypos - 4));
							mouseOverRightArrow = UI_Helpers.DrawSpriteIsMouseOver(game, 6550, new Point(rect.Right + 6, ypos - 4));
						}
					}
					// Hours where the start is later than the end are drawn in the alternate
					// style.
					game.DrawStyledString(currentShop.openingHours[i].StartHour.ToString(), new Vector2(rect.Center.X, ypos), currentShop.openingHours[i].StartHour > currentShop.openingHours[i].EndHour ? TextStyleEnum.TODO13 : TextStyleEnum.TODO8, GUI.TextAlignment.TOP_CENTERED);
					game.DrawStyledString("to", new Vector2(rect.Right + 20, ypos), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT);

					rect = UIPositionManager.Ledger_ToHourBox.OnScreenRect;
					rect.Y = ypos;

					if (rect.Intersects(BaseGame.mouseInput.MousePosition)) {
						shopColumn = currentShop.CanHaveSecondWorker() ? 3 : 2;
						dayIdx = i;
						mouseOverHour = true;
					}
					game.DrawColoredRectangle(rect, (dayIdx == i && shopColumn == (currentShop.CanHaveSecondWorker() ? 3 : 2) || (editShopHours && dayIdx == i && shopColumn == (currentShop.CanHaveSecondWorker() ? 3 : 2) )) ? highlighted : unselected);

					if (editShopHours && dayIdx == i) {
						if (shopColumn == (currentShop.CanHaveSecondWorker() ? 3 : 2)) {
							mouseOverLeftArrow = UI_Helpers.DrawSpriteIsMouseOver(game, 6549, new Point(rect.X - 20, ypos - 4));
							mouseOverRightArrow = UI_Helpers.DrawSpriteIsMouseOver(game, 6550, new Point(rect.Right + 6, ypos - 4));
						}
					}
					game.DrawStyledString( currentShop.openingHours[i].EndHour.ToString(), new Vector2(rect.Center.X, ypos), currentShop.openingHours[i].StartHour > currentShop.openingHours[i].EndHour ? TextStyleEnum.TODO13 : TextStyleEnum.TODO8, GUI.TextAlignment.TOP_CENTERED);

					ypos += ySpacing;

					
				} 
				// The shared A hint switches text with the edit state, and its hover also toggles
				// editing in ShopStateUpdate.
				UIPositionManager.Ledger_AControlHint.Text = editShopHours ? "Set Hours" : "Edit Hours";
				mouseOverYes = UI_SpecificHelp.DrawControlHint( game, UIPositionManager.Ledger_AControlHint, MappingLookup.UI_ACCEPT );
				if (editShopHours) {
					mouseOverNo = UI_Helpers.DrawControlIndicatorIsMouseOver( game, BaseGame.LastUsedController ? "B" : "Esc", "Cancel", UIPositionManager.Ledger_BControl.OnScreenPosition );
				} else {
					mouseOverNo = false;
				}
				ypos += 30;
				game.DrawStyledString("Season: " + GameStatePlayGame.ConvertSeasonToName(GameStatePlayGame.CURRENT_SEASON), new Vector2(90, ypos), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			}
		}
		
		/// <summary>
		/// Draws up to 25 stock items in a 5 by 5 grid with stock counts and ordered counts, the
		/// selected item's details, and either the order panel or the stock and on-order hints.
		/// </summary>
		protected virtual void DrawStockInfo( BaseGame game ) {
			int ypos = TOP_OFFSET;
			AccountGeneralDraw( game, ypos, CanOrder() ? "Order" : "" );
			ypos += 25;

			for (int y = 0; y < 5; y++) {
				for (int x = 0; x < 5; x++) {
					// Cell index runs across rows, e.g. x 2 in row 1 is cell 7; cells past 25 are
					// never drawn.
					int i = x + y * 5;
					if (VisibleStockIDs.Count <= i) {
						break;
					}
					Rectangle rect = new Rectangle( 50 + x * 100, ypos, 64, 64 );
					UI_Helpers.DrawCenteredSpriteIsMouseOverNoAlpha(game, i == stockIdx ? 6471 : 6470 , rect.Center);
					UI_Helpers.DrawCenteredSpriteIsMouseOverNoAlpha(game, 6469, rect.Center);
					UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[VisibleStockIDs[i]].spriteIdx, rect.Center);

					// The count adds the player's inventory to the shop's stock, and a zero count
					// is drawn in the alternate style.
					int count = GetStockCount( VisibleStockIDs[i] );
					
					game.DrawStyledString(count.ToString(), new Vector2(rect.Right - 5, rect.Bottom-5), count == 0 ? TextStyleEnum.TODO13 : TextStyleEnum.TODO8, GUI.TextAlignment.BOTTIM_RIGHT);
					
					game.DrawStyledString(GetOrderedCount( VisibleStockIDs[i] ).ToString(), new Vector2( rect.Left + 5, rect.Top - 10 ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );

					// Mouse hover selects a cell only for mouse users, only after the mouse has
					// moved, and never in order mode, so the item being ordered cannot change.
					if (!BaseGame.LastUsedController) {
						if (BaseGame.mouseInput.MousePosition.Intersects( rect ) && BaseGame.mouseInput.HasMouseLocationChanged() && !orderStock) {
							stockIdx = i;
						}
					}
				}
				if (stockIdx != -1 && VisibleStockIDs.Count > stockIdx) {
					DrawSelectedStockDetails( game );
				}
				ypos += 86;
			}
			// The order panel replaces the inventory-to-stock hint while ordering.
			if (orderStock) {
				DrawOrderStockPage( game );
			} else {
				if (HasStockItemInInventory()) {
					UI_SpecificHelp.DrawControlHint( game, UIPositionManager.Ledger_InvToStockHint, MappingLookup.UI_ACCEPT );
				}
				if (VisibleStockIDs.Count > stockIdx && currentShop.IsOnOrder(VisibleStockIDs[stockIdx])) {
					UIPositionManager.Ledger_SelectedStockNoOrder.Draw(game);
				}
			}
		}

		/// <summary>
		/// Order panel: one star per rating with its queued quantity, plus availability, total
		/// cost, a fixed delivery note and the confirm and cancel hints.
		/// </summary>
		private void DrawOrderStockPage( BaseGame game ) {
			new UI_TileBox(UIPositionManager.Ledger_SelectedStockOrderBox.OnScreenRect, GameStatePlayGame.SimpleTileBoxSource).Draw(game);

			int xpos = 100;
			mouseOverStock = false;
			for (int i = 1; i <= 5; i++) {
				if (selectedOrderRating == i) {
					UI_Helpers.DrawCenteredSpriteIsMouseOverNoAlpha( game, 6471, new Point(xpos+20, UIPositionManager.Ledger_SelectedStockOrderStar.OnScreenPosition.Y+35) );
				}
				// Ratings the shop lacks the rep for are drawn with a different star sprite.
				int spriteIdx = currentShop.HasRepForRating(i) ? 4162 : 4163;
				// Hovering a star (mouse only) selects that rating and sets mouseOverStock, which
				// lets StockStateUpdate turn clicks into add or remove.
				if (UI_Helpers.DrawSpriteIsMouseOver(game, spriteIdx, new Point(xpos, UIPositionManager.Ledger_SelectedStockOrderStar.OnScreenPosition.Y)) && !BaseGame.LastUsedController) {
					selectedOrderRating = i;
					mouseOverStock = true;
				}
				game.DrawStyledString(toOrder[i - 1].ToString(), new Vector2(xpos + 15, UIPositionManager.Ledger_SelectedStockOrderAmount.OnScreenPosition.Y), TextStyleEnum.TODO1, GUI.TextAlignment.TOP_LEFT);
				xpos += 90;
			}

			game.DrawStyledString("Available: " + GetAvailabilityOfSelectedOre(), UIPositionManager.Ledger_SelectedStockOrderAvailable.OnScreenPosition.ToVector2(), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT);
			game.DrawStyledString("Cost: " + GetOrderCost(), UIPositionManager.Ledger_SelectedStockOrderCost.OnScreenPosition.ToVector2(), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT);
			game.DrawStyledString("Delivery: 2 days", UIPositionManager.Ledger_SelectedStockOrderDelivery.OnScreenPosition.ToVector2(), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT);
			if( !currentShop.HasRepForRating(selectedOrderRating) ) {
				game.DrawStyledString( "Need higher rep to order", UIPositionManager.Ledger_SelectedStockOrderRepNeeded.OnScreenPosition.ToVector2(), TextStyleEnum.TODO13, GUI.TextAlignment.TOP_LEFT );
			}
			// The confirm hint is only drawn when the order is affordable, so mouseOverYes keeps
			// its last value otherwise.
			if( GameStatePlayGame.player.BrassCount < GetOrderCost() ) {
				game.DrawStyledString( "You can't afford that order", UIPositionManager.Ledger_SelectedStockOrderRepNeeded.OnScreenPosition.ToVector2(), TextStyleEnum.TODO13, GUI.TextAlignment.TOP_LEFT );
			} else {
				mouseOverYes = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.OrderStockConfirm, MappingLookup.UI_ACCEPT);
			}
			mouseOverNo = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.OrderStockCancel, MappingLookup.UI_CANCEL);
		}

		private int GetAvailabilityOfSelectedOre() {
			return currentShop.GetAvailableOre( VisibleStockIDs[stockIdx], selectedOrderRating );
		}

		/// <summary>
		/// Sums the per-rating cost times the quantity over all five slots, e.g. 2 at a rating-1
		/// cost of 10 plus 1 at a rating-3 cost of 30 gives 50.
		/// </summary>
		private int GetOrderCost() {
			int total = 0;
			for (int i = 0; i < toOrder.Count; i++) {
				total += LootManager.FullItemLookup[VisibleStockIDs[stockIdx]].GetOrderCostBasedOnRating( i + 1 )*toOrder[i];
			}
			return total;
		}

		/// <summary>
		/// Detail panel for the selected item: name, then for each of ratings 1 to 5 the shop's
		/// stock, the player's inventory and the amount on order, plus days until a pending order
		/// arrives.
		/// </summary>
		private void DrawSelectedStockDetails( BaseGame game ) {
			UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize( game, LootManager.FullItemLookup[VisibleStockIDs[stockIdx]].spriteIdx, UIPositionManager.Ledger_SelectedStockIcon.OnScreenPosition );
			game.DrawStyledString( LootManager.FullItemLookup[VisibleStockIDs[stockIdx]].Name, UIPositionManager.Ledger_SelectedStockName.OnScreenPosition.ToVector2(), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
			game.DrawStyledString( "Quality", UIPositionManager.Ledger_SelectedStockQuality.OnScreenPosition.ToVector2(), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
			game.DrawStyledString( "Amount", UIPositionManager.Ledger_SelectedStockAmount.OnScreenPosition.ToVector2(), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
			game.DrawStyledString( "Inventory", UIPositionManager.Ledger_SelectedStockInv.OnScreenPosition.ToVector2(), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
			game.DrawStyledString( "Restock", UIPositionManager.Ledger_SelectedStockRestock.OnScreenPosition.ToVector2(), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );

			if (currentShop.IsOnOrder(VisibleStockIDs[stockIdx])) {
                game.DrawStyledString("Stock due in " + currentShop.GetDaysTillOrder(VisibleStockIDs[stockIdx]) + " days", UIPositionManager.Ledger_SelectedStockRestock.OnScreenPosition.ToVector2() + new Vector2(0, 40), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT);
            }

			int xStockPos = 800;
			for (int i = 1; i <= 5; i++) {
				UI_Helpers.DrawSprite( game, 4162, new Point(xStockPos, UIPositionManager.Ledger_SelectedStockQuality.OnScreenPosition.Y));

				game.DrawStyledString( GetStockCountForRating( VisibleStockIDs[stockIdx], i).ToString(), new Vector2( xStockPos, UIPositionManager.Ledger_SelectedStockAmount.OnScreenPosition.Y ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
				game.DrawStyledString( GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(VisibleStockIDs[stockIdx], i).ToString(), new Vector2( xStockPos, UIPositionManager.Ledger_SelectedStockInv.OnScreenPosition.Y ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
				game.DrawStyledString( GetOrderedCountForRating( VisibleStockIDs[stockIdx], i).ToString(), new Vector2( xStockPos, UIPositionManager.Ledger_SelectedStockRestock.OnScreenPosition.Y ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
				xStockPos += 80;
			}
		}

		/// <summary>
		/// Total on order for one item at one star rating, summed across all ordered-stock entries.
		/// </summary>
		private int GetOrderedCountForRating( int uid, int rating ) {
			int count = 0;
			for (int i = 0; i < currentShop.OrderedStock.Count; i++) {
				if(  currentShop.OrderedStock[i].UID == uid && currentShop.OrderedStock[i].StarRating == rating ) {
					count+= currentShop.OrderedStock[i].Count; 
				}
			}
			return count;
		}

		/// <summary>
		/// Total on order for one item across all ratings.
		/// </summary>
		private int GetOrderedCount( int uid ) {
			int count = 0;
			for (int i = 0; i < currentShop.OrderedStock.Count; i++) {
				if( currentShop.OrderedStock[i].UID == uid ) {
					count+= currentShop.OrderedStock[i].Count; 
				}
			}
			return count;
		}

		private int GetStockCountForRating( int uid, int rating ) {
			return currentShop.GetStockForRating( uid, rating);
		}

		/// <summary>
		/// Shop stock plus the player's own inventory of the item.
		/// </summary>
		private int GetStockCount( int uid ) {
			return currentShop.GetStockForItem( uid) + GameStatePlayGame.player.Inventory.GetItemIDCount( uid );
		}

		/// <summary>
		/// Staff page: the for-hire list with scrolling, selection, cap warning and hire prompt, or
		/// the current staff with column highlights, wage arrows and fire confirmation.
		/// </summary>
		private void DrawStaffInfo( BaseGame game ) {
			int ypos = TOP_OFFSET;
			// The X hint names the other list, since the X action toggles between them.
			AccountGeneralDraw( game, ypos, forHireStaff ? "Current Staff": "For Hire" );
			
			game.DrawStyledString( forHireStaff ? "For Hire" : "Current Staff", new Vector2( 50, ypos ), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT, GlobalFonts.HeadingsFont );
			ypos += 40;

			game.DrawStyledString( "Name", new Vector2( 50, ypos ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
			game.DrawStyledString( "Mood", new Vector2( 250, ypos ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
			game.DrawStyledString( "Hourly Pay", new Vector2( 325, ypos ), TextStyleEnum.TODO8 , GUI.TextAlignment.TOP_LEFT);
			game.DrawStyledString( "Quality", new Vector2( 450, ypos ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT );
			if (!forHireStaff) {
				game.DrawStyledString( forHireStaff ? "Hire" : "Fire", new Vector2( 550, ypos ), TextStyleEnum.TODO8, GUI.TextAlignment.TOP_LEFT);
			}
			ypos += 40;
			if (forHireStaff) {
				// For-hire rows start at forHireOffset and stop when the next row's box would fall
				// below the window height minus 80.
				for (int i = forHireOffset; i < forHireWorkers.Count; i++) {
					Rectangle employBox = new Rectangle(40, ypos - 4, 530, 30);
					if (employBox.Y > BaseGame.GameWindowHeight - 80) {
						break;
					}
					if (i >= 0) {
						if (workerIdx == i) {
							game.DrawRectOutline(Color.Gold, employBox, 2);
							if (GameStatePlayGame.saveData.HiredInAnotherShop(forHireWorkers[i].Name)) {
								UIPositionManager.Ledger_AlreadyUsedWorker.Draw(game);
							}
						}
						if (employBox.Intersects(BaseGame.mouseInput.MousePosition)) {
							if (!BaseGame.LastUsedController) {
								// Hover reselects only after the mouse moves or a scroll set
								// checkmousePos, so a stationary cursor does not override keyboard
								// selection.
								if (checkmousePos || BaseGame.mouseInput.HasMouseLocationChanged()) {
									if (!hireStaffPrompt) {
										SetWorkerIdx( i );
										checkmousePos = false;
									}
								}
							}
						}
						DrawWorkerInfo( game, ypos, forHireWorkers[i], workerIdx == i );
						ypos += hireRowHeight;
					}
				}
				if (forHireOffset > 0) {
					mouseOverUp = UI_Helpers.DrawSpriteIsMouseOver(game, 6205, UIPositionManager.Ledger_HireWorkerUp.OnScreenPosition);
				}
				// Same row count as in Update and SetWorkerIdx; the down arrow shows while rows
				// remain below the window.
				int numRows = (BaseGame.GameWindowHeight - TOP_OFFSET-120) / hireRowHeight;
				if (forHireWorkers.Count > numRows && forHireOffset < forHireWorkers.Count-numRows) {
					mouseOverDown = UI_Helpers.DrawSpriteIsMouseOver(game, 6206, UIPositionManager.Ledger_HireWorkerDown.OnScreenPosition);
				}

				if (currentShop.Workers.Count >= WORKER_CAP) {
					game.DrawStyledString("At cap for hired workers", UIPositionManager.Ledger_AControlHint.OnScreenPosition.ToVector2() + new Vector2(0, 10), TextStyleEnum.TODO13, GUI.TextAlignment.TOP_LEFT);
				}

				if (forHireWorkers.Count > 0 && currentShop.Workers.Count < WORKER_CAP) {
					UIPositionManager.Ledger_AControlHint.Text = "Hire";
					mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Ledger_AControlHint, MappingLookup.UI_ACCEPT); 
				}
				// The hire prompt is drawn over the list, and the accept hint's hover is cleared
				// so that a click on Yes cannot also count as the Hire hint.
				if (hireStaffPrompt) {
					mouseOverAccept = false;
					Rectangle box = new Rectangle( BaseGame.GameWindowWidth / 6 - 20, BaseGame.GameWindowHeight / 3 + 50, BaseGame.GameWindowWidth / 3 * 2 + 40, BaseGame.GameWindowHeight / 4 );
					game.DrawColoredRectangle(box, Color.Black * 0.8f);
					UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, box.Location - new Point(0, 4), box.Width);
					UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(box.X, box.Bottom - 4), box.Width);

					game.DrawStyledString( "Hire " + forHireWorkers[workerIdx].Name + "?", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2), TextStyleEnum.TODO15, GUI.TextAlignment.CENTER_ALIGNED, GlobalFonts.HeadingsFont );
					if (GameStatePlayGame.saveData.HiredInAnotherShop( forHireWorkers[workerIdx].Name )) {
						game.DrawStyledString( "The worker will be removed from your other shop", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2 + 40), TextStyleEnum.TODO13, GUI.TextAlignment.CENTER_ALIGNED, GlobalFonts.HeadingsFont );
					}
					mouseOverYes = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Y", "Yes", new Point(BaseGame.GameWindowWidth / 3 - 50, BaseGame.GameWindowHeight / 3 * 2 - 70));
					mouseOverNo = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "N", "No", new Point(BaseGame.GameWindowWidth / 3 * 2 - 40, BaseGame.GameWindowHeight / 3 * 2 - 70));
				}
			} else {
				// Reset each frame and set only when the mouse is over a column box of a row,
				// which StaffUpdate treats as a click target.
				inWorkerBox = false;
				for (int i = 0; i < currentShop.Workers.Count; i++) {
					Rectangle employBox = new Rectangle(40, ypos - 4, 560, 30);
					
					// Mouse hover picks both the row and the column, except while editing or
					// confirming.
					if (employBox.Intersects(BaseGame.mouseInput.MousePosition) && !settingStaffValue) {
						SetWorkerIdx(i);
						if (GetBoxForStaffEdit(ypos, StaffColumn.FIRE).Intersects(BaseGame.mouseInput.MousePosition)) {
							staffColumn = StaffColumn.FIRE;
							inWorkerBox = true;
						} else if (GetBoxForStaffEdit(ypos, StaffColumn.HOURS).Intersects(BaseGame.mouseInput.MousePosition)) {
							staffColumn = StaffColumn.HOURS;
							inWorkerBox = true;
						} else if (GetBoxForStaffEdit(ypos, StaffColumn.PAY).Intersects(BaseGame.mouseInput.MousePosition)) {
							staffColumn = StaffColumn.PAY;
							inWorkerBox = true;
						}
					}

					// The selected row's active column is underlined, except FIRE, whose icon
					// blinks instead.
					if (workerIdx == i) {
						if (staffColumn != StaffColumn.FIRE) {
							Rectangle box = GetBoxForStaffEdit(ypos, staffColumn);
							UI_Helpers.DrawSingleSpriteStretched(game, 7714, box.Location - new Point(0, 6), 4, box.Width);
						}
						if (settingStaffValue && staffColumn == StaffColumn.PAY) {
							mouseOverUp = UI_Helpers.DrawSpriteIsMouseOver(game, 6205, new Point(360, ypos - 30));
							mouseOverDown = UI_Helpers.DrawSpriteIsMouseOver(game, 6206, new Point(360, ypos +30));
						}
					}

					DrawWorkerInfo( game, ypos, currentShop.Workers[i], workerIdx == i );
					
					int spriteX = 6208;
					if (workerIdx == i && staffColumn == StaffColumn.FIRE) {
						// The fire icon for the selected row alternates between two sprites every
						// 25 ticks of Counter.
						spriteX = (GameStatePlayGame.Counter % 50 < 25) ? 6207 : 6208;
					}
					UI_Helpers.DrawSpriteAndGetDrawnSize(game, spriteX, new Point(540, ypos - 20) );

					ypos += 80;
				}
				
				if (currentShop.Workers.Count == 0) {
					game.DrawStyledString( "No workers employed", new Vector2( 200, ypos + 50 ), TextStyleEnum.TODO13, GUI.TextAlignment.TOP_LEFT );
				} else {
					UIPositionManager.Ledger_AControlHint.Text = GetTextForStaffEdit();
					mouseOverAccept = UI_SpecificHelp.DrawControlHint( game, UIPositionManager.Ledger_AControlHint, MappingLookup.UI_ACCEPT );
				}
			}

			// The fire confirmation box covers the list while FIRE is being confirmed for a valid
			// worker.
			if (settingStaffValue && staffColumn == StaffColumn.FIRE && currentShop.Workers.Count > 0 && workerIdx < currentShop.Workers.Count) {
				mouseOverAccept = false;
				Rectangle box = new Rectangle( BaseGame.GameWindowWidth / 6 - 20, BaseGame.GameWindowHeight / 3 + 50, BaseGame.GameWindowWidth / 3 * 2 + 40, BaseGame.GameWindowHeight / 4 );
				game.DrawColoredRectangle(box, Color.Black * 0.8f);
				UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, box.Location - new Point(0, 4), box.Width);
				UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(box.X, box.Bottom - 4), box.Width);

				game.DrawStyledString( "Fire " + currentShop.Workers[workerIdx].Name + "?", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2), TextStyleEnum.TODO15, GUI.TextAlignment.CENTER_ALIGNED, GlobalFonts.HeadingsFont );
				mouseOverYes = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Y", "Yes", new Point(BaseGame.GameWindowWidth / 3 - 50, BaseGame.GameWindowHeight / 3 * 2 - 70));
				mouseOverNo = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "N", "No", new Point(BaseGame.GameWindowWidth / 3 * 2 - 40, BaseGame.GameWindowHeight / 3 * 2 - 70));

			}
		}

		/// <summary>
		/// Sets workerIdx (floored at 0) and scrolls the hire list so that the row stays visible.
		/// It is ignored while the hire prompt is open.
		/// </summary>
		private void SetWorkerIdx( int i ) {
			if (hireStaffPrompt) {
				return;
			}
			workerIdx = Math.Max(0, i);
			// e.g. with 9 rows, index 12 at offset 0 gives offset 12-9+1 = 4, showing rows 4 to
			// 12; an index above the window pulls the offset up to it. The row count is compared
			// with the for-hire list for either list, and when that list fits the offset resets to
			// 0.
			int numRows = (BaseGame.GameWindowHeight - TOP_OFFSET - 120) / hireRowHeight;
			if (forHireWorkers.Count > numRows && workerIdx >= 0) {
				if (workerIdx < forHireOffset) {
					forHireOffset = workerIdx;
				} else if (workerIdx >= forHireOffset + numRows) {
					forHireOffset = workerIdx - numRows + 1;
					if (forHireOffset < 0) {
						forHireOffset = 0;
					}
				}
			} else {
				forHireOffset = 0;
			}
		}

		/// <summary>
		/// Hit and highlight box for a column of the current-staff row at ypos; the PAY box sits
		/// over the wage and the FIRE box over the fire icon.
		/// </summary>
		private Rectangle GetBoxForStaffEdit( int ypos, StaffColumn column ) {
			switch (column) {
				case StaffColumn.HOURS:
					return new Rectangle(40, ypos - 8, 200, 30);
				case StaffColumn.PAY:
					return new Rectangle(340, ypos - 8, 70, 30);
				case StaffColumn.FIRE:
					return new Rectangle(540, ypos - 20, 56, 56);
			}
			return new Rectangle(40, ypos - 4, 530, 30);
		}

		/// <summary>
		/// Label for the accept hint on the current-staff list, following the selected column.
		/// </summary>
		private string GetTextForStaffEdit() {
			switch (staffColumn) {
				case StaffColumn.HOURS:
					return "Change Hours";
				case StaffColumn.PAY:
					return "Change Pay";
				case StaffColumn.FIRE:
					return "Fire";
			}
			return "Change Hours";
		}
		
		/// <summary>
		/// One worker row: name, mood sprite, wage and quality sprite, plus the detail panel when
		/// selected; the sprite indices are bases offset by mood and by quality minus 1.
		/// </summary>
		private void DrawWorkerInfo(BaseGame game, int ypos, Employee worker, bool selected ) {
			game.DrawStyledString(worker.Name, new Vector2(50, ypos), selected ? TextStyleEnum.TODO12 : TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);

			UI_Helpers.DrawSpriteAndGetDrawnSize( game, 6162 + worker.GetMood(), new Point(250, ypos-6) );
			UI_Helpers.DrawBrassAmount(game, worker.Wage, new Vector2(350, ypos));
			UI_Helpers.DrawSpriteAndGetDrawnSize( game, 6167 + worker.GetQuality( currentShop.typeOfShop ) - 1, new Point(450, ypos-12) );
			if (GameStatePlayGame.NPCDebug) {
				if (SimManager.PermanentSimLookup.ContainsKey(worker.UID)) {
					game.DrawString(SimManager.PermanentSimLookup[worker.UID].AssociatedLevel + " level", new Vector2(600, ypos), Color.White);
				}
			}
			if (selected) {
				DrawSelectedWorkerInfo( game, worker );
			}
		}

		/// <summary>
		/// Detail panel: portrait, stamina and XP bars, skill level, and stats in an order set by
		/// shop type. The first stats listed are drawn as important and turn to the alternate style
		/// when the stamina modifier is not 100.
		/// </summary>
		private void DrawSelectedWorkerInfo( BaseGame game, Employee worker) {
			if (CharacterManager.CharacterLookup.ContainsKey(worker.CharacterBody)) {
				DrawCharacter( game, worker, UIPositionManager.Ledger_SelectedWorkerPortrait.OnScreenPosition );
			}
			
			game.DrawStyledString( worker.Name, UIPositionManager.Ledger_SelectedWorkerName.OnScreenPosition.ToVector2(), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT );
			DrawBar( game, (int)worker.CurrentStamina, worker.GetStamina(), 6552, UIPositionManager.Ledger_SelectedWorkerStaminaBar.OnScreenPosition);
			DrawBar( game, worker.GetXPTowardsLevel(), worker.GetXPForNextLevelTotal(), 6553, UIPositionManager.Ledger_SelectedWorkerXPBar.OnScreenPosition);
			game.DrawStyledString( "Stamina", UIPositionManager.Ledger_SelectedWorkerStamina.OnScreenPosition.ToVector2(), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT );
			game.DrawStyledString( "Shop Skill " + worker.GetXPLevel(), UIPositionManager.Ledger_SelectedWorkerXP.OnScreenPosition.ToVector2(), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT );

			int ypos = UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.Y;
			switch (currentShop.typeOfShop) {
				case ShopType.Blacksmith:
					DrawStat(game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Charm", worker.GetCharm(), true, worker.GetStaminaModifier() != 100);
					DrawStat(game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Speed", worker.GetSpeed(), true, worker.GetStaminaModifier() != 100);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Accuracy", worker.GetAccuracy(), true, worker.GetStaminaModifier() != 100);
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Stamina", worker.GetStamina(), true, false );
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Constitution", worker.GetConstitution(), false, false);
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Toughness", worker.GetToughness(), false, false);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Barter", worker.GetBarter(), false, false);
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Strength", worker.GetStrength(), false, false);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Intellience", worker.GetIntelligence(), false, false);

					break;

				case ShopType.Apothecary:
					DrawStat(game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Intellience", worker.GetIntelligence(), true, worker.GetStaminaModifier() != 100);
					DrawStat(game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Constitution", worker.GetConstitution(), true, worker.GetStaminaModifier() != 100);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Stamina", worker.GetStamina(), true, false );
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Accuracy", worker.GetAccuracy(), false, false);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Strength", worker.GetStrength(), false, false);
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Toughness", worker.GetToughness(), false, false);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Barter", worker.GetBarter(), false, false);
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Speed", worker.GetSpeed(), false, false);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Charm", worker.GetCharm(), false, false);
					break;

				case ShopType.Inn:
					DrawStat(game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Charm", worker.GetCharm(), true, worker.GetStaminaModifier() != 100);
					DrawStat(game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Speed", worker.GetSpeed(), true, worker.GetStaminaModifier() != 100);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Stamina", worker.GetStamina(), true, false );
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Accuracy", worker.GetAccuracy(), false, false );
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Strength", worker.GetStrength(), false, false);
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Constitution", worker.GetConstitution(), false, false);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Intellience", worker.GetIntelligence(), false, false);
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Toughness", worker.GetToughness(), false, false);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Barter", worker.GetBarter(), false, false);

					break;

				case ShopType.GoodsStore:
					DrawStat(game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Barter", worker.GetBarter(), true, worker.GetStaminaModifier() != 100);
					DrawStat(game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Charm", worker.GetCharm(), true, worker.GetStaminaModifier() != 100);
					ypos += 30;
					DrawStat(game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Speed", worker.GetSpeed(), true, worker.GetStaminaModifier() != 100);
					DrawStat(game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Stamina", worker.GetStamina(), true, false );
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Strength", worker.GetStrength(), false, false);
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Constitution", worker.GetConstitution(), false, false);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Accuracy", worker.GetAccuracy(), false, false);
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn2.OnScreenPosition.X, ypos, "Toughness", worker.GetToughness(), false, false);
					ypos += 30;
					DrawStat( game, UIPositionManager.Ledger_SelectedWorkerStatColumn1.OnScreenPosition.X, ypos, "Intellience", worker.GetIntelligence(), false, false);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Draws a worker's portrait from its live sim when one exists, choosing the draw call by
		/// sprite width and centring it in a 128-pixel slot (e.g. width 96 gives an x offset of
		/// 64-48 = 16); otherwise it falls back to the character body.
		/// </summary>
		private void DrawCharacter(BaseGame game, Employee worker, Point loc) {
			if (SimManager.PermanentSimLookup.ContainsKey(worker.UID)){
				ScriptSimBase sim = SimManager.PermanentSimLookup[worker.UID];
				if (sim.moveComp.Location.Width >= 128) {
					sim.AnimComp.DrawIdlePartial(game, new Rectangle(loc.X, loc.Y + 4, 128, 128), Color.White, 60);
				} else if (sim.moveComp.Location.Width == 96) {
					sim.AnimComp.DrawIdlePartial(game, new Rectangle(loc.X + 64 - sim.moveComp.Location.Width/2, loc.Y + 4, 96, 96), Color.White,60 );
				} else if (sim.moveComp.Location.Width == 64) {
					sim.AnimComp.EditorDraw(game, new Rectangle(loc.X + 64 - sim.moveComp.Location.Width/2, loc.Y + 4, sim.moveComp.Location.Width, sim.moveComp.Location.Height), sim.UniqueID, false);
				} else {
					sim.AnimComp.DrawIdlePartial(game, new Rectangle(loc.X + 64 - sim.moveComp.Location.Width/2, loc.Y + 4, sim.moveComp.Location.Width, sim.moveComp.Location.Height), Color.White, 60);
				}
			}else {
				DrawCharacterAdjust(game, CharacterManager.CharacterLookup[worker.CharacterBody], loc);
			}
		}

		/// <summary>
		/// Bodies whose idle frame is 48 wide are moved by a third of that width (16 pixels) on
		/// both axes.
		/// </summary>
		private void DrawCharacterAdjust(BaseGame game, CharacterInfo character, Point onScreenPosition) {
            Point size = character.GetSizeForState(AnimationState.DOWN_IDLE);
			character.DrawPartial(game, size.X == 48 ? onScreenPosition + new Point(size.X / 3, size.X / 3) : onScreenPosition, 60);
        }

		/// <summary>
		/// Draws a frame sprite and then the fill sprite cut to current/max of its width, e.g. 30
		/// of 40 on an 80-pixel sprite fills 60; current values above max are capped.
		/// </summary>
		public static void DrawBar( BaseGame game, int current, int max, int typesprite, Point location ) {
			UI_Helpers.DrawSpriteIsMouseOver(game, 6551, location);
			int spriteWidth = BaseGame.allSprites.GetExpandedSprite( typesprite ).sourceSize.X;
			UI_Helpers.DrawPartialSprite(game, typesprite, location, new Rectangle(0, 0, (int)((Math.Min(max, current) / (double)max) * spriteWidth), -1));
		}

		/// <summary>
		/// Draws a stat label at x and its value right-aligned 200 pixels further on; important
		/// labels and stamina-reduced values use distinct styles.
		/// </summary>
		internal static void DrawStat( BaseGame game, int x, int y, string name, int value, bool important, bool staminaDown ) {
			game.DrawStyledString( name, new Vector2( x, y ), important ? TextStyleEnum.TODO12 : TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT );
			game.DrawStyledString( value.ToString(), new Vector2( x + 200, y ), staminaDown ? TextStyleEnum.TODO13 : TextStyleEnum.TODO11, GUI.TextAlignment.BOTTIM_RIGHT );
		}

		/// <summary>
		/// Current season view: one row per day of the week, then the season's two week totals.
		/// </summary>
		private void DrawCurrentYearAccounts( BaseGame game ) {
			int ySpacing = TOP_OFFSET;
			// Days after 7 count as week 2.
			game.DrawStyledString("Week " + (GameStatePlayGame.CURRENT_DAY > 7 ? "2" : "1"), new Vector2(50, ySpacing), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			AccountGeneralDraw( game, ySpacing, "View Lifetime" );
			
			ySpacing += 45;
			game.DrawStyledString("Income", new Vector2(150, ySpacing), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			game.DrawStyledString("Outgoings", new Vector2(250, ySpacing), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			game.DrawStyledString("Profit/Loss", new Vector2(380, ySpacing), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);

			ySpacing += 40;
			int gap = 45;
			for (int i = 0; i < GameStatePlayGame.DAYS_IN_WEEK; i++) {
				game.DrawStyledString("Day " + (i + 1), new Vector2(50, ySpacing), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
				DrawAccountLine(game, currentShop.currentWeek[i], ySpacing);
				ySpacing += gap;
			}
			ySpacing += 25;
			game.DrawStyledString("Season: " + GameStatePlayGame.ConvertSeasonToName(GameStatePlayGame.CURRENT_SEASON), new Vector2(50, ySpacing), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);

			ySpacing += 45;
			game.DrawStyledString("Week 1", new Vector2(50, ySpacing), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6160, new Point(135, ySpacing-16));
			UI_Helpers.DrawBrassAmount(game, currentShop.currentSeasonWeek[0].GetProfitLoss(), new Vector2(160, ySpacing));
			game.DrawStyledString("Week 2", new Vector2(350, ySpacing), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6160, new Point(435, ySpacing-16));
			UI_Helpers.DrawBrassAmount(game, currentShop.currentSeasonWeek[1].GetProfitLoss(), new Vector2(460, ySpacing));
		}

		/// <summary>
		/// Common header for every page: shop name, the X hint for the page action (hidden when
		/// XDetails is empty), the shop-picker hint when the save owns more than one shop, and the
		/// brass counter.
		/// </summary>
		protected void AccountGeneralDraw(BaseGame game, int ypos, string XDetails ) {
			game.DrawStyledString(currentShop.Name, new Vector2(BaseGame.GameWindowWidth / 2 + 250, 140), TextStyleEnum.TODO8, GUI.TextAlignment.CENTER_ALIGNED, GlobalFonts.HeadingsFont );
			if (XDetails != "") {
				UIPositionManager.Ledger_XControlHint.Text = XDetails;
				mouseOverXDetails = UI_SpecificHelp.DrawControlHint( game, UIPositionManager.Ledger_XControlHint, MappingLookup.GAME_DISCARD_NOT_USED ); 
			} else {
				mouseOverXDetails = false;
			}
			// The picker hint is hidden while renaming or editing staff, when the picker is not
			// meant to be reached.
			if (GameStatePlayGame.saveData.PlayerData.ShopsOwned.Count > 1 && !EditShopName && !settingStaffValue) {
				mouseOverSelectShop = UI_SpecificHelp.DrawControlHint( game, UIPositionManager.Ledger_YControlHint, MappingLookup.GAME_ALT_USE );
			}
			UI_Helpers.DrawBrassCounter(game, UIPositionManager.LedgerMoney_Position.OnScreenPosition, GameStatePlayGame.player.BrassCount);
		}

		/// <summary>
		/// One row per year from yearOffset on, with the same columns as the weekly view.
		/// </summary>
		private void DrawLifeTimeAccounts( BaseGame game ) {
			int ypos = TOP_OFFSET;
			game.DrawStyledString("Yearly Accounts", new Vector2(50, ypos), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			AccountGeneralDraw( game, ypos, "View Transactions" );
			
			ypos += 45;
			game.DrawStyledString("Income", new Vector2(150, ypos), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			game.DrawStyledString("Outgoings", new Vector2(250, ypos), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);
			game.DrawStyledString("Profit/Loss", new Vector2(380, ypos), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_LEFT);

			ypos += 40;
			int gap = 45;
			for (int i = yearOffset; i < currentShop.years.Count; i++) {
				game.DrawStyledString(currentShop.years[i].Year.ToString(), new Vector2(80, ypos), TextStyleEnum.TODO11, GUI.TextAlignment.TOP_CENTERED);
				DrawAccountLine(game, currentShop.years[i], ypos);
				ypos += gap;
			}
		}

		/// <summary>
		/// One account row: rules above and below, column dividers at fixed x positions, and the
		/// income, outgoings and profit/loss amounts.
		/// </summary>
		private void DrawAccountLine(BaseGame game, AccountBalance accountBalance, int ypos) {
			UI_Helpers.DrawStretchedElement(game, 6559, new Point(100, ypos - 16), 340);
			UI_Helpers.DrawStretchedElement(game, 6559, new Point(100, ypos + 29), 340);
			int boxHeigth = 22;
			int boxYPos = ypos - 14;

			UI_Helpers.DrawPartialSprite(game, 6562, new Point(125, boxYPos), new Rectangle(0,0,-1,boxHeigth));
			UI_Helpers.DrawPartialSprite(game, 6562, new Point(129, boxYPos), new Rectangle(0,0,-1,boxHeigth));

			UI_Helpers.DrawPartialSprite(game, 6562, new Point(240, boxYPos), new Rectangle(0,0,-1,boxHeigth));

			UI_Helpers.DrawPartialSprite(game, 6562, new Point(360, boxYPos), new Rectangle(0,0,-1,boxHeigth));

			UI_Helpers.DrawPartialSprite(game, 6562, new Point(502, boxYPos), new Rectangle(0,0,-1,boxHeigth));

			UI_Helpers.DrawBrassAmount(game, accountBalance.income, new Vector2(165, ypos));
			UI_Helpers.DrawBrassAmount(game, accountBalance.outgoings, new Vector2(275, ypos));
			UI_Helpers.DrawBrassAmount(game, accountBalance.GetProfitLoss(), new Vector2(415, ypos));
		}
	}
}
