/*
 * Full-screen editor mode that lists pickup items as clickable name boxes, filtered by ticked
 * categories and by typed text, and passes the chosen item's unique ID to a callback. The
 * constructor builds the category checklist and the name and description text boxes, then Init
 * fills itemList from LootManager.EAItems for one pickup type or for all of them. Each frame,
 * DrawOverlay lays out the list and records what the mouse is over, and the next Update acts on
 * that hover state along with keys, scrolling and clicks. Editing the selected item's name or
 * description writes straight into LootManager or TextManager data and saves it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
	// Lets the user pick an Item.
	internal class ItemPicker : EditorMode
	{
		/// <summary>
		/// Holds the selected ID only after the user accepts, and Cleanup resets it to -1, so
		/// callers can read it once Finished turns true.
		/// </summary>
		public int AcceptedLootIdx { get; private set; } = -1;
		/// <summary>
		/// Unique ID of the highlighted item, used as a key into LootManager.FullItemLookup; -1
		/// means nothing is selected, and the text box handlers then ignore edits.
		/// </summary>
		private int lootIdx = -1;
		/// <summary>
		/// Typed text; DrawOverlay shows only items whose names contain it, ignoring case.
		/// </summary>
		private string textFilter = "";

		/// <summary>
		/// Number of itemList entries skipped before drawing starts; the scroll wheel moves it one
		/// page at a time.
		/// </summary>
		private int lootoffset;
		private int ITEM_WIDTH = 250;
		private int HEIGHT_PER_ITEM = 25;
		private int START_Y = 70;
		private int SPACE_PER_ITEM = 30;
		/// <summary>
		/// Unique ID of the item box under the mouse, found during DrawOverlay and read by the next
		/// Update.
		/// </summary>
		private int mouseOverIdx = -1;

		public string Purpose;
		private GUIControlChecklist checklist;
		private GUIControlTextBox nameTB;
		private GUIControlTextBox descriptionTB;
		
		private List<PickupableObject> itemList;

		// Use when selecting a proverb/readable text. Allows you to ADD something here.
		private Action<int> selectedPickup;
		/// <summary>
		/// True only for the PROVERB type, and it enables the Add New Proverb button.
		/// </summary>
		private bool CanAddProverbs; 
		/// <summary>
		/// Both flags come from the buttons drawn in the last DrawOverlay.
		/// </summary>
		private bool mouseOverAccept;
		private bool mouseOverAddNewProverb;
		
		/// <summary>
		/// itemID may be -1 for no preselection, and reactToChosen receives the accepted ID. The
		/// checklist must exist before Init runs, because Init unticks it and then ticks the
		/// requested type.
		/// </summary>
		public ItemPicker(int itemID, Action<int> reactToChosen, PickupType pickupType)
		{
			CanAddProverbs = pickupType == PickupType.PROVERB;
			checklist = new GUIControlChecklist(new Rectangle(5, 100, 240, BaseGame.GameWindowHeight - 20), "Categories", PickupableObject.GetTypes());
			checklist.ChangedCheckOnList = CategoryListChanged;
			checklist.SortAlphabetically();

			nameTB = new GUIControlTextBox(new Rectangle(100, 5, 800, 25), "Name", false, false, true);
			nameTB.NameChanged += ChangedName;

			descriptionTB = new GUIControlTextBox(new Rectangle(100, 35, 800, 25), "Description", false, false, true);
			descriptionTB.NameChanged += ChangedDescription;
			descriptionTB.ValueVar = "Description";

			this.selectedPickup += reactToChosen;
			Init(itemID, pickupType);
		}
		private void ChangedDescription(string newvalue)
		{
			// Writes the first text entry under the item's description key, then saves the pickups
			// text file if the item is in EAItems, or the hidden pickups file if it isn't.
			if (lootIdx != -1)
			{
				TextManager.AllText[LootManager.FullItemLookup[lootIdx].DisplayDescriptionKey()][0].String = newvalue;
				TextManager.SaveText(LootManager.EAItems.Contains(LootManager.FullItemLookup[lootIdx]) ? "Text_EN_Pickups" : "Text_EN_HiddenPickups");
			}
		}
		private void ChangedName(string newvalue)
		{
			// Renames the selected item in place and saves all item files on every change.
			if (lootIdx != -1)
			{
				LootManager.FullItemLookup[lootIdx].Name = newvalue;
				LootManager.SaveItemFiles();
			}
		}
		/// <summary>
		/// Reuses the picker for a new item and type: it loads the selection into the text boxes,
		/// clears the finished state through Cleanup, then rebuilds itemList. PickupType.MAX lists
		/// every item and leaves the checklist alone; any other type unticks all categories and
		/// ticks only that one, so the checklist matches the list.
		/// </summary>
		internal void Init(int itemID, PickupType pickupType)
		{
			lootIdx = itemID;
			if (lootIdx != -1)
			{
				nameTB.SetName(LootManager.FullItemLookup[lootIdx].Name);
				descriptionTB.SetName(LootManager.FullItemLookup[lootIdx].DisplayDescription);
			}
		
			DrawInWorld = false;
			AllowFurtherOverlayDrawing = false;
			Cleanup();

			itemList = new List<PickupableObject>();
			if (pickupType == PickupType.MAX)
			{
				// Special Case, show all.
				itemList.AddRange(LootManager.EAItems);
			}
			else
			{
				checklist.UntickAll();
				for (int a = 0; a < LootManager.EAItems.Count; a++)
				{
					if (LootManager.EAItems[a].typeOfPickup == pickupType)
					{
						itemList.Add(LootManager.EAItems[a]);
					}
				}
				checklist.SetIDChecked((int)pickupType, true);
			}
			// Sorts by name so the columns read alphabetically.
			itemList.Sort(delegate (PickupableObject setA, PickupableObject setB)
			{
				return setA.Name.CompareTo(setB.Name);
			});

			GameStateGameModeEditor.currentOverview.SetupItemview();
		}
		internal override void Cleanup()
		{
			base.Cleanup();
			// Turns off the text capture that Update switches on, and clears Finished and the
			// accepted ID so the mode can be shown again.
			BaseGame.IsInputtingText = false;
			Finished = false;
			AcceptedLootIdx = -1;
		}
		public void CategoryListChanged()
		{
			// Rebuilds itemList from every EAItems entry whose type is ticked, sorts it by name,
			// and scrolls back to the top.
			itemList.Clear();
			for (int a = 0; a < LootManager.EAItems.Count; a++)
			{
				if (checklist.IsIDChecked((int)LootManager.EAItems[a].typeOfPickup))
				{
					itemList.Add(LootManager.EAItems[a]);
				}
			}

			itemList.Sort(delegate (PickupableObject setA, PickupableObject setB)
			{
				return setA.Name.CompareTo(setB.Name);
			});

			lootoffset = 0;
		}
		public override void Update()
		{
			// While a text box is being edited it takes all input, so typing a name doesn't feed
			// the filter or trigger Enter or Escape here.
			if (nameTB.EnterNameMode)
			{
				nameTB.Update();
				return;
			}
			if (descriptionTB.EnterNameMode)
			{
				descriptionTB.Update();
				return;
			}
			BaseGame.IsInputtingText = true;
			textFilter = BaseGame.CheckForTextInput(textFilter, out _, false, 32, -1);
            checklist.Update();
			nameTB.Update();
			descriptionTB.Update();

			// Scrolls only when the mouse is off the checklist. One step moves a page, which is
			// the number of rows in a column: a window 1080 high gives (1080 - 70) / 30 = 33.
			if (!checklist.mouseover)
			{
				if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
				{
					int howManyItemsCanFit = (BaseGame.GameWindowHeight - START_Y) / SPACE_PER_ITEM;
					lootoffset += howManyItemsCanFit;
					if (lootoffset > LootManager.FullItemLookup.Count)
					{
						lootoffset -= howManyItemsCanFit;
					}
				}
				else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
				{
					int howManyItemsCanFit = (BaseGame.GameWindowHeight - START_Y) / SPACE_PER_ITEM;
					lootoffset -= howManyItemsCanFit;
					if (lootoffset < 0)
					{
						lootoffset = 0;
					}
				}
			}
			// Escape finishes without setting AcceptedLootIdx or calling back.
			if (BaseGame.WasKeyPressed_Old(Keys.Escape))
			{
				Finished = true;
			}
			if (BaseGame.WasKeyPressed_Old(Keys.Enter))
			{
				AcceptedLootIdx = lootIdx;
				selectedPickup?.Invoke(lootIdx);
                Finished = true;
			}
			if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
			{
				// A click first moves the selection to the hovered item, then checks the buttons.
				if (mouseOverIdx != -1)
				{
					SetIdx(mouseOverIdx);
				}
				if (mouseOverAccept)
				{
					AcceptedLootIdx = lootIdx;
					Finished = true;
					selectedPickup?.Invoke(lootIdx);
				}
				else if (mouseOverAddNewProverb)
				{
					// Creates an item and makes it a proverb with a blank name and fixed sprite
					// indexes. It rebuilds the list so the item shows up, selects it, and opens
					// the name box so the user types the name at once.
					int newidx = LootManager.AddNewItem(true);
					LootManager.FullItemLookup[newidx].Name = "";
					LootManager.FullItemLookup[newidx].instancePickupType = PickupType.PROVERB;
					LootManager.FullItemLookup[newidx].spriteIdx = 44275;
					LootManager.FullItemLookup[newidx].inGameSpriteIdx = 1595;

					CategoryListChanged();
					SetIdx(LootManager.FullItemLookup[newidx].UniqueID);
					nameTB.EnterTextEditMode();

				}
			}
		}
		/// <summary>
		/// Adds one category to the ticked ones without unticking any others, then refreshes the
		/// list.
		/// </summary>
		internal void IncludeCategory(PickupType pickuptype)
		{
            checklist.SetIDChecked((int)pickuptype, true);
			CategoryListChanged();
		}
		/// <summary>
		/// The ID must be a key of FullItemLookup; the item's name and description are shown for
		/// editing.
		/// </summary>
		private void SetIdx(int newidx)
		{
			lootIdx = newidx;
			nameTB.SetName(LootManager.FullItemLookup[lootIdx].Name);
			descriptionTB.SetName(LootManager.FullItemLookup[lootIdx].DisplayDescription);

		}

		/// <summary>
		/// Lays out matching items top to bottom in columns, starting at x = 250. A column grows to
		/// its longest name width plus 15 pixels, and the width goes back to ITEM_WIDTH for the
		/// next column. This method also sets the hover state that Update reads.
		/// </summary>
		internal override void DrawOverlay(BaseGame game)
		{
			game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black);
			int x = 250;
			int y = START_Y;
			SPACE_PER_ITEM = 30;
			int idx = 0;
			mouseOverIdx = -1;

			int itemWidth = ITEM_WIDTH;
			foreach (var item in itemList)
			{
				// The offset skips itemList entries whether or not they match the filter.
				if (idx < lootoffset)
				{
					idx++;
					continue;
				}
				if (string.IsNullOrWhiteSpace(textFilter) || item.Name.IndexOf(textFilter, StringComparison.InvariantCultureIgnoreCase) != -1)
				{
					if (BaseGame.GetStringWidth(item.Name) > itemWidth)
					{
						itemWidth = BaseGame.GetStringWidth(item.Name) + 15;
					}

					// A box takes the width in effect when it is drawn, so a long name widens only
					// the boxes from that point on and shifts where the next column starts.
					var area = new Rectangle(x, y, ITEM_WIDTH, HEIGHT_PER_ITEM);

					// Size to the width of the string.

					area.Width = itemWidth;
					game.DrawColoredRectangle(area, Color.Black);
					if (item.UniqueID == lootIdx)
					{
						game.DrawRectOutline(Color.Gold, area, 2f);
					}
					if (area.Intersects(BaseGame.mouseInput.MousePosition))
					{
						game.DrawRectOutline(Color.Gold, area, 3f);
						mouseOverIdx = item.UniqueID;
					}
					// Gold names are items in the overview's level checklist, and dark orange,
					// which overrides gold, marks items that occur there more than once.
					var stringColor = GameStateGameModeEditor.currentOverview.eAItemChecklist.ItemsAndTheirLevels.ContainsKey(item.UniqueID) ? Color.Gold : Color.White;
					if (GameStateGameModeEditor.currentOverview.eAItemChecklist.ItemOccurence.ContainsKey(item.UniqueID) && GameStateGameModeEditor.currentOverview.eAItemChecklist.ItemOccurence[item.UniqueID] > 1)
					{
						stringColor = Color.DarkOrange;
					}
					game.DrawString(item.Name, new Vector2(x + 10, y + 4), stringColor);
					y += SPACE_PER_ITEM;
					// Wraps to a new column once y passes the window height minus 30, which is
					// 1050 for a window 1080 high.
					if (y > BaseGame.GameWindowHeight - SPACE_PER_ITEM)
					{
						x += itemWidth;
						y = START_Y;
						itemWidth = ITEM_WIDTH;
					}
					idx++;
				}
			}
			mouseOverAccept = false;
			// Resets the flag first, so it stays false when there is no valid selection and no
			// Accept button is drawn.
			if (lootIdx != -1 && LootManager.FullItemLookup.ContainsKey(lootIdx))
			{
				game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(LootManager.GetMasterItemEntryFromUID(lootIdx).spriteIdx), new Rectangle(10, 10, 64, 64), Color.White);

				mouseOverAccept = game.DrawStringInBox("Accept", new Vector2(1000, 5), Color.White, Color.Black, 5);
			}

			mouseOverAddNewProverb = false;
			if(CanAddProverbs)
			{
				mouseOverAddNewProverb = game.DrawStringInBox("Add New Proverb", new Vector2(1200, 5), Color.White, Color.Black, 5);

			}

			if (GameStateGameModeEditor.currentOverview.eAItemChecklist.ItemsAndTheirLevels.ContainsKey(lootIdx))
			{
				game.DrawStyledString(GameStateGameModeEditor.currentOverview.eAItemChecklist.GetItemLevelInfo(lootIdx), new Vector2(1650, 0040), TextStyleEnum.CONVERSATION, TextAlignment.LEFT_BOTTOM);
			}
			if (!string.IsNullOrEmpty(Purpose))
			{
				game.DrawStyledString(Purpose, new Vector2(BaseGame.GameWindowWidth-20, 10), TextStyleEnum.UI_INFO, TextAlignment.RIGHT_TOP);
			}

			// The controls are drawn last so they sit over the list.
			game.DrawStyledString("Filter:" + textFilter, new Vector2(10, 70), TextStyleEnum.UI_INFO, TextAlignment.LEFT_BOTTOM);
			checklist.Draw(game, TextStyleEnum.UI_ELEMENT);
			nameTB.Draw(game, TextStyleEnum.UI_ELEMENT);
			descriptionTB.Draw(game, TextStyleEnum.UI_ELEMENT);
		}
	}
}
