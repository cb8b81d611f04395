/*
 * Drives a three-step stall setup screen: the player picks how many hours to open, each hour
 * priced at RATE_PER_HOUR brass, then a sale price, and can switch to a grid of food items from
 * the inventory. Setup must run before use; it stores the stall, records current brass, resets
 * values and builds the item list. Update turns keyboard, gamepad, mouse and scroll input into
 * calls to Accept and the Press methods, which change the current screen's value. Draw renders the
 * current screen and stores the arrow rectangles and mouse-over flags that the next Update
 * hit-tests. Accepting on the price screen moves the player to the stall, records the start time,
 * hands the item to the stall and finishes with EnterStall set; the internal getters then report
 * the price, time left, items left and money made.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
	/// <summary>
	/// This class was created To Prepare the stall to sell for the player
	/// </summary>
	internal class UI_LemonadePrep : UI_ScreenBase
	{
		/// <summary>
		/// The rate per hour
		/// </summary>
		public static int RATE_PER_HOUR = 2;

		/// <summary>
		/// Enumerator to change the screen to.
		/// </summary>
		private enum Screen
		{
			/// <summary>
			/// Open the hours
			/// </summary>
			OPENING_HOURS,

			/// <summary>
			/// Select an item to sell
			/// </summary>
			ITEM_TO_SELL,

			/// <summary>
			/// Select item from list to pick sell for
			/// </summary>
			CHOOSE_ITEM,
		}

		/// <summary>
		/// Gets the help screen
		/// </summary>
		/// <returns></returns>
		protected override string InitHelp()
		{
			return "LemonadeHELP";
		}

		/// <summary>
		/// The index of there screen they are on
		/// </summary>
		private Screen currentScreen;

		/// <summary>
		/// How Many hours to sell for.
		/// </summary>
		private int hoursToSell = 1;

		/// <summary>
		/// The sale cost of the item.
		/// </summary>
		private int itemSaleCost = 1;
		
		/// <summary>
		/// MINIMUM VALUE TO HAVE FOR HOURS AND COST
		/// </summary>
		private int MIN_VALUE = 1;

		/// <summary>
		/// The MAX HOURS
		/// </summary>
		private int MAX_HOURS = 8;

		/// <summary>
		/// The max sale cost
		/// </summary>
		private int MAX_SALE_COST = 50;

		/// <summary>
		/// The start time of selling
		/// </summary>
		private int startHour = -1;

		/// <summary>
		/// The player's brass at setup.
		/// </summary>
		private int PlayerBrassAtSetup;

		/// <summary>
		/// Have entered the stall mode
		/// </summary>
		private bool EnterStall = false;

		/// <summary>
		/// Gets the mode to return to.
		/// </summary>
		/// <returns></returns>
		public override PlayerMode GetModeToReturnTo()
		{
			// EnterStall is set only by Accept on the price screen and cleared by ResetValues in
			// Setup, so cancelling or exiting falls through to the base mode.
			if (EnterStall)
			{
				return PlayerMode.SellingAtStall;
			}
			return base.GetModeToReturnTo();
		}

		/// <summary>
		/// The start minute for Sale.
		/// </summary>
		internal int startMinute;

		/// <summary>
		/// The sellable items
		/// </summary>
		private List<PickupableObject> sellableItems = new List<PickupableObject>();
		
		/// <summary>
		/// The selected item
		/// </summary>
		private int selectedItem = 0;

		/// <summary>
		/// The size of each choice
		/// </summary>
		private int choiceSize = 72;

		/// <summary>
		/// The size of which the item wraps
		/// </summary>
		private int itemwidth = 50;

		/// <summary>
		/// The recipeselectrectangle
		/// </summary>
		private Rectangle recipeselect = new Rectangle(20, 50, BaseGame.GameWindowWidth - 520, BaseGame.GameWindowHeight - 100);

		/// <summary>
		/// The item draw start point
		/// </summary>
		private Point itemDrawOffset = new Point(80, 50);

		/// <summary>
		/// The sell offset is the offset from the start of the list to show items
		/// </summary>
		private int sellOffset = 0;

		/// <summary>
		/// The component stall
		/// </summary>
		private Component_Stall stall;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent"></param>
		public UI_LemonadePrep(PlayerEntity parent) : base(parent)
		{}

		/// <summary>
		/// Setups for the specified in stall component.
		/// </summary>
		/// <param name="inStall">The in stall.</param>
		internal void Setup(Component_Stall inStall)
		{
			// The stall is stored first because Accept passes the chosen item to it. Brass is
			// recorded before anything else so that GetMoneyMade measures change since setup: 30
			// at setup and 42 later gives 12.
			stall = inStall;
			PlayerBrassAtSetup = GameStatePlayGame.player.BrassCount;
			// Puts the screen back to OPENING_HOURS and sets startHour to -1 so Accept records a
			// fresh start time. selectedItem and sellOffset are not reset and carry over from
			// earlier use; HasValidItem guards reads when the list has shrunk.
			ResetValues();
			GenerateListOfSellableItems();

			// filteredList has just been refreshed with the food filter inside
			// GenerateListOfSellableItems. With no food, or less brass than one hour costs,
			// navigation keys stay unbound, but Update still handles accept, exit and mouse
			// clicks, so the player can still cancel.
			if (GameStatePlayGame.player.Inventory.filteredList.Count == 0 ||
				GameStatePlayGame.player.BrassCount < RATE_PER_HOUR)
			{
				return;
			}

			SetupKeys();
		}

		/// <summary>
		/// Setups for item change.
		/// </summary>
		internal void SetupForItemChange()
		{
			// Opens straight on the item grid and skips ResetValues, so hours, price and startHour
			// are kept; because startHour is no longer -1, accepting again does not restart the
			// sale timer.
			currentScreen = Screen.CHOOSE_ITEM;
			SetupKeys();
			GenerateListOfSellableItems();
		}

		/// <summary>
		/// Generates the list of sellable items.
		/// </summary>
		private void GenerateListOfSellableItems()
		{
			// Rebuilt from scratch on every call, so the list matches the inventory at the moment
			// Setup or SetupForItemChange runs.
			sellableItems.Clear();
			GameStatePlayGame.player.Inventory.UpdateFilteredList(FilterForItems.FOOD, true);
			
			// Only the first entry per UniqueID is kept, so several stacks of one item appear
			// once. Two stacks of id 7 plus one of id 3 give two entries.
			HashSet<int> setOfItemIDs = new HashSet<int>();

			for (int i = 0; i < GameStatePlayGame.player.Inventory.filteredList.Count; i++)
			{
				if (setOfItemIDs.Contains(GameStatePlayGame.player.Inventory.filteredList[i].UniqueID))
				{
					continue;
				}

				sellableItems.Add(GameStatePlayGame.player.Inventory.filteredList[i]);
				setOfItemIDs.Add(GameStatePlayGame.player.Inventory.filteredList[i].UniqueID);
			}

			// Sorting by Name means selectedItem is a position in this sorted list; after a
			// rebuild the same index can point at a different item.
			sellableItems.Sort((PickupableObject setA, PickupableObject setB) => setA.Name.CompareTo(setB.Name));
		}

		/// <summary>
		/// Cleans up this screen.
		/// </summary>
		public override void Cleanup()
		{
			// Key actions are removed after the base cleanup, and only those registered under
			// UIPREP_BOX.
			base.Cleanup();
			ClearKeys();
		}

		/// <summary>
		/// Setups the keys.
		/// </summary>
		private void SetupKeys()
		{
			// Keyboard mappings go through the keybindings table, while the gamepad bindings below
			// go straight to the input manager. Both use the UIPREP_BOX id so one call in
			// ClearKeys removes them all.
			GameStatePlayGame.keybindings.SetInputManagerAction(InputManagerID.UIPREP_BOX, MappingLookup.UI_DOWN, KeyBindingType.JUST_DOWN, PressDown, 0.2);
			GameStatePlayGame.keybindings.SetInputManagerAction(InputManagerID.UIPREP_BOX, MappingLookup.UI_UP, KeyBindingType.JUST_DOWN, PressUp, 0.2);
			GameStatePlayGame.keybindings.SetInputManagerAction(InputManagerID.UIPREP_BOX, MappingLookup.UI_LEFT, KeyBindingType.JUST_DOWN, PressLeft, 0.2);
			GameStatePlayGame.keybindings.SetInputManagerAction(InputManagerID.UIPREP_BOX, MappingLookup.UI_RIGHT, KeyBindingType.JUST_DOWN, PressRight, 0.2);
			

			// Up and down on either stick both map to PressUp and PressDown, which change hours or
			// price, or move a row in the grid.
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, StickDirection.LEFT_DOWN, KeyBindingType.JUST_DOWN, 0.2), PressDown);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, StickDirection.LEFT_UP, KeyBindingType.JUST_DOWN, 0.2), PressUp);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, StickDirection.RIGHT_DOWN, KeyBindingType.JUST_DOWN, 0.2), PressDown);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, StickDirection.RIGHT_UP, KeyBindingType.JUST_DOWN, 0.2), PressUp);

			// D-pad left and right only affect the grid, because PressLeft and PressRight act only
			// on CHOOSE_ITEM.
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, Microsoft.Xna.Framework.Input.Buttons.DPadLeft, KeyBindingType.JUST_DOWN, 0.2), PressLeft);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, Microsoft.Xna.Framework.Input.Buttons.DPadRight, KeyBindingType.JUST_DOWN, 0.2), PressRight);

			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, Microsoft.Xna.Framework.Input.Buttons.DPadDown, KeyBindingType.JUST_DOWN, 0.2), PressDown);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, Microsoft.Xna.Framework.Input.Buttons.DPadUp, KeyBindingType.JUST_DOWN, 0.2), PressUp);

			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, StickDirection.LEFT_LEFT, KeyBindingType.JUST_DOWN, 0.2), PressLeft);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, StickDirection.LEFT_RIGHT, KeyBindingType.JUST_DOWN, 0.2), PressRight);

			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, StickDirection.RIGHT_LEFT, KeyBindingType.JUST_DOWN, 0.2), PressLeft);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(InputManagerID.UIPREP_BOX, StickDirection.RIGHT_RIGHT, KeyBindingType.JUST_DOWN, 0.2), PressRight);
		}

		/// <summary>
		/// Clears the keys for characther.
		/// </summary>
		private void ClearKeys()
		{
			BaseGame.inputManager.RemoveAllKeyActionsForID(InputManagerID.UIPREP_BOX);
		}

		/// <summary>
		/// GEts the sale price.
		/// </summary>
		/// <returns></returns>
		internal int GetSellPrice()
		{
			// PressUp and PressDown keep this between MIN_VALUE (1) and MAX_SALE_COST (50).
			return itemSaleCost;
		}

		/// <summary>
		/// Determines whether this instance has no more items.
		/// </summary>
		/// <returns></returns>
		internal bool HasNoMoreItems()
		{
			// HasValidItem is checked first, and the || short-circuits, so the list is never
			// indexed out of range. The count is taken from the live inventory by UniqueID, so
			// this turns true once the last unit of that item is gone.
			return !HasValidItem() || GameStatePlayGame.player.Inventory.GetItemIDCount(
				sellableItems[selectedItem].UniqueID) == 0;
		}

		/// <summary>
		/// Gets the item to sell.
		/// </summary>
		/// <returns></returns>
		internal PickupableObject GetItemToSell()
		{
			// Indexes without a range check, so it throws on an empty list or an out-of-range
			// selectedItem; IsPriceAcceptable calls HasValidItem before calling this.
			return sellableItems[selectedItem];
		}

		/// <summary>
		/// Resets the values.
		/// </summary>
		private void ResetValues()
		{
			EnterStall = false;
			currentScreen = Screen.OPENING_HOURS;
			itemSaleCost = 1;
			hoursToSell = 1;
			// -1 means no sale has started yet; Accept tests for it before recording the start
			// hour and minute.
			startHour = -1;
			startMinute = 0;
		}

		/// <summary>
		/// Updates this instance.
		/// </summary>
		internal override void Update()
		{
			// CommonUpdate runs first, and while the help screen is up nothing below acts on
			// input.
			CommonUpdate();

			if (IsOnHelpScreen())
			{
				return;
			}

			// Accept runs before the clicks below are checked, so one frame can both accept and
			// then act on a mouse click.
			if (BaseGame.IsButtonJustDown(Buttons.A) || GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT))
			{
				Accept();
			}

			switch (currentScreen)
			{
				// In the grid the wheel scrolls the view by one row (itemwidth items) rather than
				// changing the selection; ChangeSellOffset clamps the result.
				case Screen.CHOOSE_ITEM:
					if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
					{
						ChangeSellOffset(sellOffset - itemwidth);
					}
					if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
					{
						ChangeSellOffset(sellOffset + itemwidth);
					}
					break;

				// On the hours and price screens, wheel up acts like an up press and raises the
				// value; wheel down lowers it.
				default:
					if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
					{
						PressUp();
					}
					else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
					{
						PressDown();
					}
					break;
			}

			// Clicks are handled only when the last input was not a controller. upArrow, downArrow
			// and the isMouseOver flags come from the previous Draw, so they reflect last frame's
			// layout.
			if (!BaseGame.LastUsedController)
			{
				if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
				{
					if (upArrow.Intersects(BaseGame.mouseInput.MousePosition))
					{
						PressUp();
					}

					if (downArrow.Intersects(BaseGame.mouseInput.MousePosition))
					{
						PressDown();
					}

					if (isMouseOverAccept)
					{
						Accept();
					}

					// Choose opens the grid only from the price screen. On the grid, a click
					// anywhere inside the frame returns to the price screen; the item under the
					// cursor was already selected by hover in DrawItemChoice.
					if (isMouseOverChoose && currentScreen == Screen.ITEM_TO_SELL)
					{
						currentScreen = Screen.CHOOSE_ITEM;
					}
					else if (recipeselect.Intersects(BaseGame.mouseInput.MousePosition) && currentScreen == Screen.CHOOSE_ITEM)
					{
						currentScreen = Screen.ITEM_TO_SELL;
					}

					// Cancel finishes without setting EnterStall, so GetModeToReturnTo returns the
					// base mode.
					if (isMouseOverCancel)
					{
						Finished = true;
					}
				}
			}
			
			// The alt-use mapping toggles between the price screen and the grid; opening the grid
			// needs at least one sellable item.
			if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_ALT_USE))
			{
				if (currentScreen == Screen.ITEM_TO_SELL && sellableItems.Count > 0)
				{
					currentScreen = Screen.CHOOSE_ITEM;
				}
				else if (currentScreen == Screen.CHOOSE_ITEM)
				{
					currentScreen = Screen.ITEM_TO_SELL;
				}
			}

			// Exit backs out of the grid to the price screen; on any other screen it closes this
			// screen.
			if (IsExitKeyPressed())
			{
				if (currentScreen == Screen.CHOOSE_ITEM)
				{
					currentScreen = Screen.ITEM_TO_SELL;
					
				}
				else
				{
					Finished = true;
				}
			}
		}

		/// <summary>
		/// Changes the sell offset.
		/// </summary>
		/// <param name="newvalue">The newvalue.</param>
		private void ChangeSellOffset(int newvalue)
		{
			// The upper bound is Count rounded down to a multiple of itemwidth: with 120 items and
			// itemwidth 50, 150 becomes 100. An empty list clamps to 0.
			sellOffset = newvalue;
			
			if (sellOffset > sellableItems.Count - (sellableItems.Count % itemwidth))
			{
				sellOffset = sellableItems.Count - (sellableItems.Count % itemwidth);
			}

			if (sellOffset < 0)
			{
				sellOffset = 0;
			}
		}

		/// <summary>
		/// Accepts this instance.
		/// </summary>
		private void Accept()
		{
			// Hours advance only when affordable: with 5 brass, 3 hours cost 6, so the screen
			// stays on OPENING_HOURS.
			switch (currentScreen)
			{
				case Screen.OPENING_HOURS:
					if (CanAffordHours())
					{
						currentScreen = Screen.ITEM_TO_SELL;
					}
					break;

				case Screen.ITEM_TO_SELL:
					// When riding, rider and mount both face down (0, 1) and are placed around the
					// interacted object's centre, the rider 28 px up and left of centred and the
					// mount 48 px up and left of the centre. Each then has its moved-this-frame
					// state cleared, and the mount's destination is dropped. The riding branch
					// reads ObjToInteract without the null check used in the walking branch.
					if (_parent.IsRiding())
					{
						_parent.MovementComp.FacingDirection = new Vector2(0, 1);
						_parent.RidingThis.moveComp.FacingDirection = new Vector2(0, 1);

						GameStatePlayGame.player.MovementComp.SetPosition(
							GameStatePlayGame.player.ObjToInteract.Location.Center.X - (GameStatePlayGame.player.MovementComp.Location.Width / 2) - 28,
							GameStatePlayGame.player.ObjToInteract.Location.Center.Y - (GameStatePlayGame.player.MovementComp.Location.Height / 2) - 28);

						GameStatePlayGame.player.MovementComp.ClearMovedThisFrame();

						_parent.RidingThis.moveComp.SetPosition(
							GameStatePlayGame.player.ObjToInteract.Location.Center.X - 48,
							GameStatePlayGame.player.ObjToInteract.Location.Center.Y - (48));
						_parent.RidingThis.ClearDestination();
						_parent.RidingThis.moveComp.ClearMovedThisFrame();
					}
					else
					{
						GameStatePlayGame.player.MovementComp.FacingDirection = new Vector2(0, 1);

						if (GameStatePlayGame.player.ObjToInteract != null)
						{
							GameStatePlayGame.player.MovementComp.SetPosition(
								(int)(GameStatePlayGame.player.ObjToInteract.Location.Center.X - (GameStatePlayGame.player.MovementComp.Location.Width / 2)),
								(int)(GameStatePlayGame.player.ObjToInteract.Location.Center.Y - (GameStatePlayGame.player.MovementComp.Location.Height / 2)));
						}
					}

					// The start time is recorded once per Setup; later accepts after
					// SetupForItemChange keep the original start.
					if (startHour == -1)
					{
						startHour = GameStatePlayGame.TimeOfDay;
						startMinute = (int)GameStatePlayGame.GetMinutesPassed();
					}

					// EnterStall is set even without a valid item, so the mode still switches to
					// selling; the stall only receives an item id when one is valid.
					EnterStall = true;
					if (HasValidItem())
					{
						stall.SetItem(sellableItems[selectedItem].UniqueID);
					}

					Finished = true;
					break;

				// selectedItem was already moved by the Press methods or hover, so accepting here
				// just confirms it and returns to the price screen.
				case Screen.CHOOSE_ITEM:
					currentScreen = Screen.ITEM_TO_SELL;
					break;
			}
		}

		/// <summary>
		/// Presses the right.
		/// </summary>
		private void PressRight()
		{
			// Moves one item right and wraps from the last to the first. With an empty list it
			// goes 0 → 1 → back to 0.
			switch (currentScreen)
			{
				case Screen.CHOOSE_ITEM:
					SoundManager.PlaySound("UITick");
					selectedItem++;
					if (selectedItem > sellableItems.Count - 1)
					{
						selectedItem = 0;
					}
					CheckSellOffsetAdjustment();
					break;
			}
		}

		/// <summary>
		/// Checks the sell offset adjustment.
		/// </summary>
		private void CheckSellOffsetAdjustment()
		{
			// The number of visible rows is (recipeselect.Height - itemDrawOffset.Y) / choiceSize;
			// a 720 px window gives (620 - 50) / 72 = 7, so with itemwidth 50 the view scrolls
			// once the selection passes sellOffset + 350. Each call shifts the view by at most one
			// row.
			if (selectedItem > sellOffset + (itemwidth * ((recipeselect.Height - itemDrawOffset.Y) / choiceSize)))
			{
				ChangeSellOffset(sellOffset + itemwidth);
			}

			if (sellOffset > selectedItem)
			{
				ChangeSellOffset(sellOffset - itemwidth);
			}
		}

		/// <summary>
		/// Presses the left.
		/// </summary>
		private void PressLeft()
		{
			// Moves one item left and wraps from the first to the last. On an empty list this sets
			// -1, which HasValidItem rejects.
			switch (currentScreen)
			{
				case Screen.CHOOSE_ITEM:
					SoundManager.PlaySound("UITick");
					selectedItem--;
					if (selectedItem < 0)
					{
						selectedItem = sellableItems.Count - 1;
					}
					CheckSellOffsetAdjustment();
					break;
			}
		}

		/// <summary>
		/// Presses the up.
		/// </summary>
		private void PressUp()
		{
			// The tick plays on every screen, even when the value is already at its limit. Raising
			// hours does not check affordability; CanAffordHours gates Accept instead.
			SoundManager.PlaySound("UITick");
			switch (currentScreen)
			{
				case Screen.OPENING_HOURS:
					hoursToSell++;
					if (hoursToSell > MAX_HOURS)
					{
						hoursToSell = MAX_HOURS;
					}
					break;

				case Screen.ITEM_TO_SELL:
					itemSaleCost++;
					if (itemSaleCost > MAX_SALE_COST)
					{
						itemSaleCost = MAX_SALE_COST;
					}
					break;

				// In the grid, up moves one row back (itemwidth items) and stops at index 0 rather
				// than wrapping.
				case Screen.CHOOSE_ITEM:
					selectedItem -= itemwidth;
					if (selectedItem < 0)
					{
						selectedItem = 0;
					}
					CheckSellOffsetAdjustment();
					break;
			}
		}

		/// <summary>
		/// Presses the down.
		/// </summary>
		private void PressDown()
		{
			SoundManager.PlaySound("UITick");
			switch (currentScreen)
			{
				// Hours and price never drop below MIN_VALUE (1).
				case Screen.OPENING_HOURS:
					hoursToSell--;
					if (hoursToSell < MIN_VALUE)
					{
						hoursToSell = MIN_VALUE;
					}
					break;

				case Screen.ITEM_TO_SELL:
					itemSaleCost--;
					if (itemSaleCost < MIN_VALUE)
					{
						itemSaleCost = MIN_VALUE;
					}
					break;

				// Down moves one row forward and stops at the last item; on an empty list this
				// gives -1.
				case Screen.CHOOSE_ITEM:
					selectedItem += itemwidth;
					if (selectedItem > sellableItems.Count - 1)
					{
						selectedItem = sellableItems.Count - 1;
					}
					CheckSellOffsetAdjustment();
					break;
			}
		}

		/// <summary>
		/// Draws the specified game.
		/// </summary>
		/// <param name="game">The game.</param>
		internal override void Draw(BaseGame game)
		{
			int boardCenter = BaseGame.GameWindowWidth / 2;

			// The dark background box is rebuilt and drawn every frame behind every screen.
			new UI_TileBox(new Rectangle(150, 80, BaseGame.GameWindowWidth - 300, 230), GameStatePlayGame.CompleteDarkTileBoxSource).Draw(game);
			
			switch (currentScreen)
			{
				case Screen.OPENING_HOURS:
					game.DrawStyledString(
						TextManager.GiveMeTextFromSingleLineGroup("LemonadeOpenHourQuestion", true, ""),
						new Vector2(BaseGame.GameWindowWidth / 2, 120),
						TextStyleEnum.HEADING,
						TextAlignment.CENTER);
					break;

				case Screen.ITEM_TO_SELL:
					// The sprite, name, live inventory count and heading are drawn only for a
					// valid selection. The "no items" text appears only for an empty list, so a
					// non-empty list with an invalid index draws neither.
					if(HasValidItem())
					{
						UI_TileBox miniBox = new UI_TileBox(new Rectangle(210, 150, 250, 130), GameStatePlayGame.SimpleTileBoxSource);
						miniBox.Draw(game);
						Point textOffset = miniBox.Location.Location;
						textOffset.Y += 50;

						Sprite useSprite = BaseGame.allSprites.GetExpandedSprite(sellableItems[selectedItem].spriteIdx);

						// The rectangle starts sourceSize up and left of the anchor and is twice
						// sourceSize, so the sprite is drawn at double scale centred on the
						// anchor. A 16×16 sprite at (335, 200) gives (319, 184, 32, 32).
						Rectangle drawPos = new Rectangle(new Point(miniBox.Location.Center.X, textOffset.Y) - useSprite.sourceSize, useSprite.sourceSize * new Point(2));
						game.DrawSprite(useSprite, drawPos, Color.White);
						textOffset.Y += drawPos.Height + 10;

						game.DrawStyledString(sellableItems[selectedItem].Name,
							new Vector2(miniBox.Location.Center.X, textOffset.Y), TextStyleEnum.SMALL_GRAY, TextAlignment.CENTER, GlobalFonts.HeadingsFont);
						game.DrawStyledString(" x " + _parent.Inventory.GetItemIDCount(
							sellableItems[selectedItem].UniqueID), 
							new Vector2(miniBox.Location.Right - (50), miniBox.Location.Center.Y), TextStyleEnum.SMALL_GRAY, TextAlignment.CENTER, GlobalFonts.HeadingsFont);

						game.DrawStyledString("Sell price",
							new Vector2(BaseGame.GameWindowWidth / 2, 120),
							TextStyleEnum.HEADING,
							TextAlignment.CENTER);
					}
					else if(sellableItems.Count == 0)
					{
						game.DrawStyledString(
						"No items left to sell",
						new Vector2(325, 190),
						TextStyleEnum.STALL_TIMER,
						TextAlignment.CENTER);
					}
					break;
			}

			// The counter and controls are drawn on every screen, including the grid, which is
			// drawn afterwards on top of them; help is drawn last so it overlays everything.
			DrawCounter(game);
			DrawControlChoices(game);
			UI_Helpers.DrawBrassCounter(game, Point.Zero, GameStatePlayGame.player.BrassCount);
			
			if (currentScreen == Screen.CHOOSE_ITEM)
			{
				DrawItemChoice(game);
			}

			DrawHelp(game);
		}

		/// <summary>
		/// Draws the counter.
		/// </summary>
		/// <param name="game">The game.</param>
		private void DrawCounter(BaseGame game)
		{
			int top = 160;

			if (currentScreen == Screen.OPENING_HOURS)
			{
				// Shows hours on the first screen and the price on all others, including the grid;
				// the singular "Hour" is used only at 1.
				UI_Helpers.DrawMiniBox(game, hoursToSell + (hoursToSell > 1 ? " Hours" : " Hour"), new Point((BaseGame.GameWindowWidth / 2) - 70, top));
			}
			else
			{
				UI_Helpers.DrawMiniBox(game, itemSaleCost + " Brass", new Point((BaseGame.GameWindowWidth / 2) - 70, top));
			}

			int leftStart = BaseGame.GameWindowWidth / 2 - 20;
			int topOffset = top - 13;
			int size = 32;
			// These rectangles are rebuilt on every draw, and Update hit-tests mouse clicks
			// against them whether or not the arrows are visible. The two arrows are 60 px apart
			// and 32 px square.
			upArrow = new Rectangle(leftStart, topOffset, size, size);
			downArrow = new Rectangle(leftStart, topOffset + 60, size, size);

			// Each arrow is drawn only when its value can still change, and is nudged 4 px while
			// its input is held.
			if (CanGoHigher())
			{
				if (BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP)
					|| BaseGame.currentGamePadState.ThumbSticks.Left.Y > ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY
					|| (upArrow.Intersects(BaseGame.mouseInput.MousePosition) && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
				{
					UI_Helpers.DrawSpriteIsMouseOver(game, (int)SpriteName.UI_ARROW, upArrow.Location + new Point(0, -4));
				}
				else
				{
					UI_Helpers.DrawSpriteIsMouseOver(game, (int)SpriteName.UI_ARROW, upArrow.Location);
				}
			}

			if (CanGoLower())
			{
				if (BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN)
					|| BaseGame.currentGamePadState.ThumbSticks.Left.Y < -ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY
					|| downArrow.Intersects(BaseGame.mouseInput.MousePosition) && GameStatePlayGame.IsPrimaryMouseButtonClicked())
				{
					UI_Helpers.DrawSpriteIsMouseOver(game, (int)SpriteName.UI_ARROW_DOWN, downArrow.Location + new Point(0, 4));
				}
				else
				{
					UI_Helpers.DrawSpriteIsMouseOver(game, (int)SpriteName.UI_ARROW_DOWN, downArrow.Location);
				}
			}
		}

		/// <summary>
		/// Draws the control choices.
		/// </summary>
		/// <param name="game">The game.</param>
		private void DrawControlChoices(BaseGame game)
		{
			int boxTop = 200;

			switch (currentScreen)
			{
				case Screen.OPENING_HOURS:
					if (CanAffordHours())
					{
						// The accept prompt and its mouse-over flag are set only when the hours
						// are affordable; otherwise the "can't afford" text replaces it.
						isMouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(
							game,
							BaseGame.LastUsedController? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(),
							"Accept",
							new Point(acceptBoxXStart, boxTop));

						// For example, 3 hours at RATE_PER_HOUR 2 shows "Total cost of 6 brass".
						game.DrawStyledString("Total cost of " + (hoursToSell * RATE_PER_HOUR) + " brass",
							new Vector2(acceptBoxXStart, boxTop + 50),
							TextStyleEnum.BORDERED_TEXT,
							TextAlignment.TOP);
					}
					else
					{
						game.DrawStyledString("Can't afford total cost of " + (hoursToSell * RATE_PER_HOUR) + " brass",
							new Vector2(acceptBoxXStart - 40, boxTop + 50),
							TextStyleEnum.STALL_TIMER,
							TextAlignment.TOP);
					}

					isMouseOverCancel = UI_Helpers.DrawControlIndicatorIsMouseOver(
						game,
						BaseGame.LastUsedController ? "B" : "Esc",
						"Cancel",
						new Point(cancelBoxXStart, boxTop));
					break;

				case Screen.ITEM_TO_SELL:
					isMouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(
							game, 
							BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(),
							"Begin",
							new Point(acceptBoxXStart, boxTop + 80));

					// Stores the Choose hover flag that Update reads on the next click to open the
					// grid.
					isMouseOverChoose = UI_Helpers.DrawControlIndicatorIsMouseOver(
							game,
							BaseGame.LastUsedController ? "Y" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_ALT_USE].mappedkey.ToString(),
							"Choose",
							new Point(250, 95));

					isMouseOverCancel = UI_Helpers.DrawControlIndicatorIsMouseOver(
						game,
						BaseGame.LastUsedController ? "B" : "Esc",
						"Cancel",
						new Point(cancelBoxXStart, boxTop + 80));
					break;
			}
		}

		/// <summary>
		/// Draws the item choice.
		/// </summary>
		/// <param name="game">The game.</param>
		private void DrawItemChoice(BaseGame game)
		{
			if(sellableItems.Count > 0)
			{
				game.DrawStyledString("Choose Item to sell", 
					new Vector2(BaseGame.GameWindowWidth / 2, 30),
					TextStyleEnum.BORDERED_HEADING,
					TextAlignment.CENTER,
					GlobalFonts.HeadingsFont);

				// The grid frame is resized to the current window every frame; its X and Y stay at
				// 20 and 50.
				recipeselect.Width = BaseGame.GameWindowWidth - 520;
				recipeselect.Height = BaseGame.GameWindowHeight - 100;

				UI_TileBox recipeframe = new UI_TileBox(recipeselect, GameStatePlayGame.CompleteLightTileBoxSource);
				recipeframe.Draw(game);

				// These arrows are only drawn; Update's click tests use upArrow and downArrow from
				// DrawCounter.
				Rectangle upArrowTop = new Rectangle(recipeframe.Location.Right - 32, recipeframe.Location.Y + 16, 
					BaseGame.allSprites.sprites[(int)SpriteName.ARROW].sourceSize.X * 2,
					BaseGame.allSprites.sprites[(int)SpriteName.ARROW].sourceSize.Y * 2);
				Rectangle downArrowBottom = new Rectangle(recipeframe.Location.Right - 32, recipeframe.Location.Bottom - (96), 
					BaseGame.allSprites.sprites[(int)SpriteName.ARROW].sourceSize.X * 2,
					BaseGame.allSprites.sprites[(int)SpriteName.ARROW].sourceSize.Y * 2);

				game.DrawSprite(BaseGame.allSprites.sprites[(int)SpriteName.ARROW], upArrowTop, Color.White, (byte)Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically);
				game.DrawSprite(BaseGame.allSprites.sprites[(int)SpriteName.ARROW], downArrowBottom, Color.White);

				Point itemDrawPosition = recipeframe.Location.Location + itemDrawOffset;
				// Items are laid out left to right from sellOffset, choiceSize (72) px apart,
				// starting 80 px right of and 50 px below the frame's top-left corner.
				for (int itemIdx = sellOffset; itemIdx < sellableItems.Count; itemIdx++)
				{
					Sprite useSprite = BaseGame.allSprites.GetExpandedSprite(sellableItems[itemIdx].spriteIdx);

					Rectangle drawPos = new Rectangle(itemDrawPosition - useSprite.sourceSize, useSprite.sourceSize * new Point(2));
					game.DrawSprite(useSprite, drawPos, Color.White);

					// Show mouse picking item
					if (drawPos.Intersects(BaseGame.mouseInput.MousePosition) && BaseGame.mouseInput.HasMouseLocationChanged())
					{
						selectedItem = itemIdx;
					}

					// Draw item highlight
					if (itemIdx == selectedItem)
					{
						UI_Helpers.DrawItemSelectHighlight(game, drawPos.Center, new Point(36), true);
					}

					// This Count belongs to the listed entry, the first stack found for that
					// UniqueID, while the price screen shows GetItemIDCount for the whole
					// inventory.
					if (sellableItems[itemIdx].Count != 1)
					{
						game.DrawStyledString("x" + sellableItems[itemIdx].Count,
						new Vector2(
							drawPos.Center.X, 
							drawPos.Bottom), 
						TextStyleEnum.SMALL_GRAY,
						TextAlignment.CENTER);
					}

					itemDrawPosition.X += choiceSize;
					// A row wraps when the next item would come within 5 px of the frame's right
					// edge. itemwidth only ever shrinks, to itemIdx + 1 at a wrap: with sellOffset
					// 0 and ten items per row, the wrap at index 9 sets it to 10.
					if (itemDrawPosition.X + choiceSize > recipeframe.Location.Right - (5))
					{
						if (itemwidth > itemIdx + 1)
						{
							itemwidth = itemIdx + 1;
						}
						itemDrawPosition.X = recipeframe.Location.X + 80;
						itemDrawPosition.Y += choiceSize;
					}
					// Drawing stops once a new row would start below the frame.
					if (itemDrawPosition.Y > recipeframe.Location.Bottom)
					{
						break;
					}
				}

				// The description panel fills the space to the right of the grid frame.
				if (HasValidItem())
				{
					UI_TileBox recipedescription = new UI_TileBox(new Rectangle(recipeframe.Location.Right + 20, recipeframe.Location.Y, 
						BaseGame.GameWindowWidth - recipeframe.Location.Right - 40, recipeframe.Location.Height), GameStatePlayGame.CompleteLightTileBoxSource);
					recipedescription.Draw(game);

					Point textOffset = recipedescription.Location.Location;
					textOffset.Y += 30;

					game.DrawStyledString(sellableItems[selectedItem].Name,
						new Vector2(recipedescription.Location.Center.X, textOffset.Y), TextStyleEnum.BORDERED_TEXT, TextAlignment.CENTER, GlobalFonts.HeadingsFont);
					textOffset.Y += 50;

					game.DrawStyledString(sellableItems[selectedItem].Description,
					new Vector2(recipedescription.Location.X + 45, textOffset.Y), TextStyleEnum.SMALL_TEXT, TextAlignment.TOP, null, recipedescription.Location.Width - 90);
					textOffset.Y += 150;
				}
				
				if (BaseGame.LastUsedController)
				{
					game.DrawStyledString("Move to select item, A to select item, B to Exit",
						new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50),
						TextStyleEnum.BORDERED_TEXT,
						TextAlignment.CENTER);
				}
				else
				{
					game.DrawStyledString("Move to select item, " 
						+ GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString()  + " to select item, Esc to Exit",
						new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50),
						TextStyleEnum.BORDERED_TEXT,
						TextAlignment.CENTER);
				}
			}
		}

		/// <summary>
		/// Gets the money made.
		/// </summary>
		/// <returns></returns>
		internal int GetMoneyMade()
		{
			// Counts every brass change since Setup, and is negative if brass went down.
			return GameStatePlayGame.player.BrassCount - PlayerBrassAtSetup;
		}

		/// <summary>
		/// Gets the item to sell text.
		/// </summary>
		/// <returns></returns>
		internal string GetItemToSellText()
		{
			// Indexes selectedItem without checking HasValidItem.
			return "Selling " +
					sellableItems[selectedItem].Name +
					" for " + itemSaleCost + " brass" +
					" (" + GetItemsLeft() + " left)";
		}

		/// <summary>
		/// Gets the items left.
		/// </summary>
		/// <returns></returns>
		private int GetItemsLeft()
		{
			return GameStatePlayGame.player.Inventory.GetItemIDCount(sellableItems[selectedItem].UniqueID);
		}

		/// <summary>
		/// Determines whether this instance can afford hours.
		/// </summary>
		/// <returns></returns>
		private bool CanAffordHours()
		{
			// With 5 brass: 2 hours cost 4 and pass, 3 hours cost 6 and fail.
			return (GameStatePlayGame.player.BrassCount >= (hoursToSell * RATE_PER_HOUR));
		}

		/// <summary>
		/// Gets the upArrow.
		/// </summary>
		private Rectangle upArrow;

		/// <summary>
		/// Gets the down arrow.
		/// </summary>
		private Rectangle downArrow;

		/// <summary>
		/// Whether the mouse is over the accept control.
		/// </summary>
		private bool isMouseOverAccept;

		/// <summary>
		/// Whether the mouse is over the choose control.
		/// </summary>
		private bool isMouseOverChoose;

		/// <summary>
		/// Whether the mouse is over the cancel control.
		/// </summary>
		private bool isMouseOverCancel;

		/// <summary>
		/// Determines whether this instance can go lower.
		/// </summary>
		/// <returns></returns>
		private bool CanGoLower()
		{
			switch (currentScreen)
			{
				case Screen.OPENING_HOURS:
					// The grid screen falls to the default case and shows the price arrows'
					// limits.
					return hoursToSell > MIN_VALUE;

				default:
					return itemSaleCost > MIN_VALUE;
			}
		}
		/// <summary>
		/// Determines whether this instance can go higher.
		/// </summary>
		/// <returns></returns>
		private bool CanGoHigher()
		{
			switch (currentScreen)
			{
				case Screen.OPENING_HOURS:
					// Brass must be strictly greater than the cost of one more hour: at
					// hoursToSell 2, 7 brass shows the arrow (7 > 6) and 6 brass does not.
					return hoursToSell < MAX_HOURS && GameStatePlayGame.player.BrassCount > ((hoursToSell + 1) * RATE_PER_HOUR);

				default:
					return itemSaleCost < MAX_SALE_COST;
			}
		}

		/// <summary>
		/// The accept box x start
		/// </summary>
		private int acceptBoxXStart = 250;

		/// <summary>
		/// The cancel box xstart
		/// </summary>
		private int cancelBoxXStart = 850;

		/// <summary>
		/// Resolutions the change.
		/// </summary>
		internal override void ResolutionChange()
		{
		}

		/// <summary>
		/// Gets the hours left.
		/// </summary>
		/// <returns></returns>
		internal int GetHoursLeft()
		{
			// Handles a sale that runs past midnight: start 22, 4 hours, now 1 gives 4 - (25 - 22)
			// = 1. On the same day, start 9, 4 hours, now 12 also gives 1.
			if (GameStatePlayGame.TimeOfDay < startHour)
			{
				return hoursToSell - ((GameStatePlayGame.TimeOfDay + 24) - startHour);
			}

			return (hoursToSell - (GameStatePlayGame.TimeOfDay - startHour));
		}

		/// <summary>
		/// Determines whether this instance has time elapsed.
		/// </summary>
		/// <returns></returns>
		internal bool HasTimeElapsed()
		{
			// Time is up when the hours go negative, or at zero hours once the minute passes
			// startMinute. Starting 10:15 for 2 hours, 12:15 is not up (15 > 15 fails) and 12:16
			// is.
			if (GetHoursLeft() < 0)
			{
				return true;
			}

			if (GetHoursLeft() == 0 && GameStatePlayGame.GetMinutesPassed() > startMinute)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether this instance is price acceptable.
		/// </summary>
		internal bool IsPriceAcceptable()
		{
			if (!HasValidItem())
			{
				return false;
			}

			// Cost 3: a price of 7 passes (7 < 8) and 8 fails. Cost 10: 14 passes, 15 fails, and
			// anything above 20 fails at the first check.
			int itemCost = GetItemToSell().GetCost();
			
			if (itemCost > 5 && itemSaleCost > itemCost * 2)
			{
				return false;
			}
			
			return itemSaleCost < itemCost + 5;
		}

		/// <summary>
		/// Has this instance got an associated valid item.
		/// </summary>
		/// <returns></returns>
		internal bool HasValidItem()
		{
			// True only for an index inside the list; false for -1 or for any index on an empty
			// list.
			return (sellableItems.Count > selectedItem && selectedItem >= 0);
		}

		/// <summary>
		/// Gets the time left.
		/// </summary>
		/// <returns></returns>
		internal string GetTimeLeft()
		{
			// With startMinute 15: 1 hour left at minute 10 gives "One hour left"; minute 40 gives
			// 15 + 60 - 40 = 35 minutes. With startMinute 30, 0 hours left and minute 10, the last
			// branch gives 20 minutes.
			if (GetHoursLeft() > 1)
			{
				return GetHoursLeft() + " hours left";
			}
			else if (GetHoursLeft() == 1 && (int)GameStatePlayGame.GetMinutesPassed() <= startMinute)
			{
				return "One hour left";
			}
			else if ((int)GameStatePlayGame.GetMinutesPassed() > startMinute)
			{
				return (startMinute + 60 - (int)GameStatePlayGame.GetMinutesPassed()) + " minutes left";
			}
			else
			{
				return (startMinute - (int)GameStatePlayGame.GetMinutesPassed()) + " minutes left";
			}
		}
	}
}
