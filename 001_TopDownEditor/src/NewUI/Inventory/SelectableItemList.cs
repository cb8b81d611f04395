/*
 * Holds the slots where the player places ingredients before crafting, plus an egg-and-flour bowl
 * and a craft button, and decides what crafting does for each inventory configuration.
 * TransferObjects is the entry point for dropping a stack in; it applies the duplicate, bowl and
 * replacement rules and hands the move to a SelectedItem. Each frame Update enables or disables
 * the craft button from slot contents and, for cooking, from the required-ingredient list copied
 * in through SetCraftButtonCookingSprite. ClickCraft, attached to the CraftButton's Clicked event,
 * sends the filled slots to cooking, the annual competition or the apothecary shop. CraftButton
 * switches between a compact sprite and a wide labelled one and shifts down a pixel while pressed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Cooking;
using TopDownEditor.NewUI.Apothecary;

namespace TopDownEditor.NewUI.Inventory
{
	class SelectableItemList : UIElementBase
	{
		/// <summary>
		/// Layout sizes in pixels. ItemVerticalSpread is the distance between consecutive slots and
		/// also enters the height formula in the constructor.
		/// </summary>
		private const int TopHeight = 12;
		private const int BottomHeight = 11;
		private const int TopExampleHeight = 16;
		private const int BottomExampleHeight = 11;
		private const int ItemVerticalSpread = 38;

		private Point originalOffset;
        private UIElementBase recipeCardsRoot;
        private UIElementBase placeboCrate;
        private UIButton placeboButton;

        private CraftButton craftButton;
        public UIInventory inventory;
		
		private SelectedItem hoveredItem;
        
        private UISprite eggBowl;
		
		private bool forContest;
		
		public bool AllowMultipleTheSame { get; private set; }
		public int CookingResult { get; private set; }
		
        /// <summary>
        /// Maps crafted pickup types to craft-button sprite names; GetButtonString falls back to
        /// "powder" for any type not listed here.
        /// </summary>
        private static readonly Dictionary<PickupType, string> CraftButtons = new Dictionary<PickupType, string>()
        {
            { PickupType.MADE_BREAD, "bread" },
            { PickupType.MADE_JAM, "jam" },
            { PickupType.MADE_PIES, "pie" },
            { PickupType.MADE_PUDDING, "pudding" },
            { PickupType.MADE_SANDWICH, "sandwich" },
            { PickupType.MADE_SOUP, "soup" },
            { PickupType.MADE_STEW, "stew" },
            { PickupType.MADE_POWDER, "powder" },
            { PickupType.MADE_CREAM, "cream" },
            { PickupType.MADE_POTION, "potion" }
        };

        /// <summary>
        /// Holds the item IDs the cooking recipe needs. The _temp list is scratch space that Update
        /// fills and empties again within the same call.
        /// </summary>
        private List<int> ingredientsRequired;
        private List<int> ingredientsRequired_temp;

        private static string GetButtonString(PickupType type)
		{
			if (CraftButtons.ContainsKey(type))
				return CraftButtons[type];
			
			return "powder";
		}

		/// <summary>
		/// Stores the item ID to cook and reskins the craft button from that item's pickup type;
		/// the ID must be present in LootManager.FullItemLookup.
		/// </summary>
		public void SetCookingResult(int result)
		{
			CookingResult = result;
			craftButton.SetSprite(GetButtonString(LootManager.FullItemLookup[result].instancePickupType), LootManager.FullItemLookup[result].instancePickupType);
		}

		public List<SelectedItem> items;
		public SelectedItem[] itemsEggAndFlour;

		/// <summary>
		/// Height is slots × 38 plus 12 + 11 + 3 + 36, so three slots give 114 + 62 = 176.
		/// </summary>
		public SelectableItemList(UIElementBase parent, Point offset, int howManyItems, UIInventory inventory, PickupType type, bool forContest, bool showCraftButton = true)
			: base(parent, new Rectangle(offset, new Point(128, (howManyItems * ItemVerticalSpread) + TopHeight + BottomHeight + 3 + 36)), false)
		{
			this.forContest = forContest;

			originalOffset = Offset.Location;
			this.inventory = inventory;

            ingredientsRequired = new List<int>();
            ingredientsRequired_temp = new List<int>();


            // Invisible container placed 17 pixels above the list (TopExampleHeight + 1) and sized
            // for all slots plus the top and bottom example heights.
            recipeCardsRoot = new UIEmpty(this, new Rectangle(0, -TopExampleHeight - 1, Offset.Width, (howManyItems * ItemVerticalSpread) + TopExampleHeight + BottomExampleHeight)) { Visible = false };
            

            // ApothecaryStorage gets no box sprite and no slots, and its craft button is hidden
            // further down.
            if (inventory.Configuration != UIInventory.Configurations.ApothecaryStorage)
            {
                new UISprite(this, "UI_Apothecary", howManyItems == 1 ? "selecteditem_box_single" : "selecteditem_box", Point.Zero);
            }


            // The bowl starts hidden; PrepareToReturnFromDeeperRootB shows it when the active card
            // lists egg or wheat. Its front layer is flagged DrawLate, separate from the bowl
            // itself.
            eggBowl = new UISprite(this, "UI_Apothecary", "selecteditem_bowl", new Point(1, 48)) { Visible = false }.Align(Aligns.BottomLeft) as UISprite;
            UISprite front = new UISprite(eggBowl, "UI_Apothecary", "selecteditem_bowl_front", Point.Zero) { DrawLate = true };
            

			// Repeats of the same item are allowed for cooking, competition cooking and any
			// single-slot list.
			if (inventory.Configuration == UIInventory.Configurations.Cooking ||
			    inventory.Configuration == UIInventory.Configurations.CompetitionCooking ||
			    howManyItems == 1)
			{
				AllowMultipleTheSame = true;
			}
			

			// Contest buttons use the "contest" sprite whatever the type is.
			craftButton = new CraftButton(this, "UI_CraftButtons", forContest ? "contest" : GetButtonString(type), new Point(10, 128 - 1), type, forContest);

            if (!showCraftButton || inventory.Configuration == UIInventory.Configurations.ApothecaryStorage)
                craftButton.Visible = craftButton.Selectable = false;
            

            items = new List<SelectedItem>(howManyItems);

            if (inventory.Configuration != UIInventory.Configurations.ApothecaryStorage)
            {
                // Slots sit 12 from the left, start at y 14 and are spaced 38 apart, indexed 0 to
                // howManyItems - 1.
                for (int i = 0; i < howManyItems; i++)
                    items.Add(new SelectedItem(this, new Rectangle(TopHeight, 14 + i * ItemVerticalSpread, 32, 32), i, this, true, 2));
            }



            // The bowl slots continue the numbering, howManyItems for the egg slot and
            // howManyItems + 1 for flour. TransferObjects relies on array position 0 holding eggs
            // and 1 holding wheat.
            itemsEggAndFlour = new SelectedItem[2] 
            {
                new SelectedItem(eggBowl, new Rectangle(5, 6, 20, 20), howManyItems, this, true, 2),
                new SelectedItem(eggBowl, new Rectangle(25, 6, 20, 20), howManyItems + 1, this, true, 2)
            };


            CustomerOrder order = inventory.LinkedShop?.ShopData.currentlyServingOrder;
        }

        /// <summary>
        /// Comparing with true turns a missing active card into false, so the bowl stays hidden and
        /// ignores input unless the card has an egg or wheat checkbox.
        /// </summary>
        protected override void PrepareToReturnFromDeeperRootB()
        {
            if (inventory.CardList.ActiveCard?.HasIngredientCheckbox((int)PickupType.INGR_EGG) == true ||
            inventory.CardList.ActiveCard?.HasIngredientCheckbox((int)PickupType.INGR_WHEAT) == true)
            {
                eggBowl.Visible = true;
                eggBowl.Disabled = DisabledValues.Enabled;
            }
            else
            {
                eggBowl.Visible = false;
                eggBowl.Disabled = DisabledValues.HiddenNoInput;
            }
        }

        /// <summary>
        /// Copies the given IDs into ingredientsRequired, replacing the previous contents; a null
        /// argument keeps the old requirements. Update reads this list to gate the craft button in
        /// cooking.
        /// </summary>
        public void SetCraftButtonCookingSprite(PickupType type, List<int> ingredientsRequired = null)
		{
            if(ingredientsRequired != null)
            {
                this.ingredientsRequired.Clear();
                foreach(int item in ingredientsRequired)
                {
                    this.ingredientsRequired.Add(item);
                }
            }
        }

		/// <summary>
		/// Returns the object of every slot to the inventory, bowl slots included.
		/// </summary>
		public void Clear()
		{
            foreach (SelectedItem item in items)
                item.ReturnObject(null, false);

            foreach (SelectedItem item in itemsEggAndFlour)
                item.ReturnObject(null, false);
        }

        /// <summary>
        /// Counts occupied slots across the main slots and both bowl slots, whether or not the bowl
        /// is visible.
        /// </summary>
        private int CountItemsInBoxAndBowl()
        {
            int numItems = 0;
            foreach (SelectedItem item in items)
            {
                if (item.PickupableObject != null) 
                    numItems++;
            }

            foreach (SelectedItem item in itemsEggAndFlour)
            {
                if (item.PickupableObject != null) 
                    numItems++;
            }

            return numItems;
        }


        /// <summary>
        /// Does nothing while every slot is empty; otherwise the inventory configuration picks the
        /// crafting path.
        /// </summary>
        public void ClickCraft()
        {
            if (CountItemsInBoxAndBowl() == 0)
                return;

            switch (inventory.Configuration)
            {
                case UIInventory.Configurations.Cooking:
                    // Cooking passes both slot sets and the stored CookingResult to
                    // CookingManager, then advances it.
                    CookingManager.SetIngredients(items, itemsEggAndFlour, CookingResult);
                    CookingManager.Progress();
                    break;
                case UIInventory.Configurations.CompetitionCooking:
                    // Competition entries are committed only when the player confirms; the cancel
                    // button leaves slots and inventory untouched.
                    new PopUpBoxPrefab(Manager.AddNewRoot(false, true, true), "UI_Event_ConfirmEntries", "UI_Enter",
                    () =>
                    {
                        AnnualCompetition comp = AnnualCompetitionManager.GetActiveCompetition();
                        // Builds a new list from items before appending the bowl slots, so the
                        // items field itself is not extended.
                        List<SelectedItem> entrySlots = new List<SelectedItem>(items);
                        entrySlots.AddRange(itemsEggAndFlour);

                        for (int i = 0; i < entrySlots.Count; i++)
                        {
                            if (entrySlots[i].PickupableObject != null)
                            {
                                PickupableObject entry = entrySlots[i].PickupableObject.PickupableObject;
                                comp.CurrentPlayerEntries.Add(entry);
                                // One item is removed per entry, matched by both ID and star
                                // rating, because the same ID can be held at several ratings.
                                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(entry.UniqueID, entry.StarRating);
                            }
                        }

                        comp.CompletePlayerEntry();
                        Manager.RequestCloseAllRoots();
                    }).AddCancelButton();
                    break;
                default:
                    // Apothecary path: CraftingMaterials is rebuilt from the main slots only, so
                    // bowl contents are not added.
                    inventory.LinkedShop.ShopData.CraftingMaterials.Clear();

                    foreach (SelectedItem item in items)
                    {
                        if (item.PickupableObject != null)
                            inventory.LinkedShop.ShopData.CraftingMaterials.Add(new Stock(item.PickupableObject.PickupableObject));
                    }

                    // -1 stands for no recipe and stays unless the active card is a recipe card,
                    // whose result item ID is then stored.
                    inventory.LinkedShop.ShopData.SelectedRecipe = -1;
                    InventoryCard_Recipe card = inventory.CardList.GetActiveCard() as InventoryCard_Recipe;
                    if (card != null)
                    {
                        inventory.LinkedShop.ShopData.SelectedRecipe = card.Recipe.CraftableRecipe.Result();
                    }

                    // While an order is being served, the order is flagged as crafting and this
                    // root is closed before the Apothecary screen opens for that customer at the
                    // next station. Without an order, only the two apothecary crafting
                    // configurations open it, with no customer.
                    if (inventory.LinkedShop?.ShopData?.currentlyServingOrder != null)
                    {
                        GameStatePlayGame.player.ResetNotecard();
                        inventory.LinkedShop.ShopData.currentlyServingOrder.Crafting = true;
                        Manager.RequestCloseRoot();
                        new Apothecary.Apothecary(Manager.AddNewRoot(false, true, true), Apothecary.Apothecary.InstanceCustomer, Apothecary.Apothecary.NextStation);
                    }
                    else if (inventory.Configuration == UIInventory.Configurations.ApothecaryCraft ||
                             inventory.Configuration == UIInventory.Configurations.ApothecaryIngredients)
                    {
                        new Apothecary.Apothecary(Manager.AddNewRoot(true, true, true), null, Apothecary.Apothecary.NextStation);
                    }
                    break;
            }
        }
		
		/// <summary>
		/// Returns true when the stack was placed. It rejects an exact duplicate (same ID and
		/// rating) when repeats are barred and there are several slots, and rejects empty stacks.
		/// Eggs and wheat go to their bowl slot while the bowl is shown. When repeats are barred, a
		/// slot with the same ID is swapped out; otherwise the first empty slot is filled or the
		/// only slot is replaced.
		/// </summary>
		public bool TransferObjects(UIPickupableObject ringStack, UIPickupableObject baseStack)
		{
			if (items.Count > 1)
			{
				if (!AllowMultipleTheSame && IsObjectInList(ringStack))
				{
					return false;
				}
			}
			
			if (ringStack.Quantity <= 0)
			{
				return false;
			}
			
			// Bowl routing comes first: while the bowl is visible an egg or wheat never reaches
			// the main slots, even if one is free, and fails if its bowl slot is taken.
			if (eggBowl.Visible == true)
            {
                if (ringStack.PickupableObject.UniqueID == (int)PickupType.INGR_EGG)
                {
                    if (itemsEggAndFlour[0].PickupableObject != null)
                    {
                        return false;
                    }

                    itemsEggAndFlour[0].TransferObjects(ringStack, baseStack);
                    return true;
                }
                else if (ringStack.PickupableObject.UniqueID == (int)PickupType.INGR_WHEAT)
                {
                    if (itemsEggAndFlour[1].PickupableObject != null)
                    {
                        return false;
                    }
                    
                    itemsEggAndFlour[1].TransferObjects(ringStack, baseStack);
                    return true;
                }
            }
			
			// Reached only for a same-ID stack at a different rating, since exact matches were
			// rejected above; it replaces the one already placed.
			if (!AllowMultipleTheSame)
			{
				foreach (SelectedItem item in items)
				{
					if (item.PickupableObject != null && item.PickupableObject.PickupableObject.UniqueID == ringStack.PickupableObject.UniqueID)
					{
						if (item.PickupableObject != null)
						{
							item.ReturnObject(item.PickupableObject);
						}
						
						item.TransferObjects(ringStack, baseStack);
						return true;
					}
				}
			}

			// With three slots holding A and B and the third empty, C lands in the third; with all
			// three full, false is returned. With a single slot, its content is returned and the
			// new stack takes its place.
			foreach (SelectedItem item in items)
			{
				if (item.PickupableObject == null || items.Count == 1)
				{
					if (item.PickupableObject != null)
					{
						item.ReturnObject();
					}
					
					item.TransferObjects(ringStack, baseStack);
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Checks main and bowl slots for the same ID at the same star rating. An empty slot yields
		/// a null ID that never matches, so the rating is read only for occupied slots.
		/// </summary>
		public bool IsObjectInList(UIPickupableObject stack)
		{
			foreach (SelectedItem item in items)
			{
				// make sure star rating is compared, can have duplicates of same ID with different ratings!
				if (item.PickupableObject?.PickupableObject.UniqueID == stack.PickupableObject.UniqueID &&
				    item.PickupableObject.PickupableObject.StarRating == stack.PickupableObject.StarRating)
				{
					return true;	
				}
			}
			
			foreach (SelectedItem item in itemsEggAndFlour)
			{
				// make sure star rating is compared, can have duplicates of same ID with different ratings!
				if (item.PickupableObject?.PickupableObject.UniqueID == stack.PickupableObject.UniqueID &&
				    item.PickupableObject.PickupableObject.StarRating == stack.PickupableObject.StarRating)
				{
					return true;	
				}
			}
			
			return false;
		}

		/// <summary>
		/// For whichever slot is the root's selected element, pushes its object, or null when
		/// empty, to the mini item info panel each frame.
		/// </summary>
		protected override void Update()
		{
			CalculateResultPreview();
			
			foreach (SelectedItem item in items)
			{
				if (hoveredItem != item)
				{
                    if (ReferenceEquals(Root.SelectedElement, item))
					{
						if (item.PickupableObject?.PickupableObject != null)
						{
							inventory.miniCentralItemInfo?.SetItem(item.PickupableObject.PickupableObject);
						}
						else
						{
							inventory.miniCentralItemInfo?.SetItem(null);
						}
					}
				}
			}

            bool validIngredients = craftButton.Disabled == DisabledValues.Enabled;

            // Each occupied slot removes one matching ID from a copy of the requirements, so
            // repeated ingredients count separately. If the list requires egg, wheat and berry and
            // the slots hold egg and berry, wheat remains and the button is disabled.
            if(inventory.Configuration == UIInventory.Configurations.Cooking)
            {
                ingredientsRequired_temp.AddRange(ingredientsRequired);

                foreach (SelectedItem item in items)
                {
                    if(item.PickupableObject != null && ingredientsRequired_temp.Contains(item.PickupableObject.PickupableObject.UniqueID))
                        ingredientsRequired_temp.Remove(item.PickupableObject.PickupableObject.UniqueID);
                }


                foreach (SelectedItem item in itemsEggAndFlour)
                {
                    if (item.PickupableObject != null && ingredientsRequired_temp.Contains(item.PickupableObject.PickupableObject.UniqueID))
                        ingredientsRequired_temp.Remove(item.PickupableObject.PickupableObject.UniqueID);
                }

                craftButton.Disabled = ingredientsRequired_temp.Count > 0 ? DisabledValues.DisabledNoInput : DisabledValues.Enabled;
                ingredientsRequired_temp.Clear();
            }
            else if (inventory.Configuration == UIInventory.Configurations.CompetitionCooking)
            {
                // Competition needs at least three items across slots and bowl; every other
                // configuration needs at least one.
                craftButton.Disabled = CountItemsInBoxAndBowl() < 3 ? DisabledValues.DisabledNoInput : DisabledValues.Enabled;
            }
            else
                craftButton.Disabled = CountItemsInBoxAndBowl() == 0 ? DisabledValues.DisabledNoInput : DisabledValues.Enabled;

            return;  
		}
		
		/// <summary>
		/// Debug only: in ApothecaryIngredients with an order being served, reports what the
		/// main-slot ingredients would make for that order's ailment, assuming its correct cure
		/// station.
		/// </summary>
		private void CalculateResultPreview()
		{
			
			if (BaseGame.IsDebugEnabled && GameStatePlayGame.DrawApothDebug)
			{
				ApothCustomMix mix = new ApothCustomMix();
				foreach (SelectedItem item in items)
				{
					if (item.PickupableObject?.PickupableObject != null)
						mix.ItemsList.Add(item.PickupableObject.PickupableObject.UniqueID);
				}

				if (inventory.Configuration == UIInventory.Configurations.ApothecaryIngredients
					&& inventory.LinkedShop.ShopData.currentlyServingOrder != null)
				{
					AilmentBase ailment = GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(inventory.LinkedShop.ShopData.currentlyServingOrder.AilmentID);
					ApothResult respose = mix.CheckResult(ailment, ailment.correctCureType);
					
					BaseGame.DebugStrings.Add(string.Format("Current ingredients will make a {0} for the patient symptoms {1} if correct station is used {2}", 
					respose, GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(inventory.LinkedShop.ShopData.currentlyServingOrder.AilmentID).Tag,ailment.correctCureType));
				}
			}
		}

        /// <summary>
        /// Re-enables the placebo button, when one exists, as control returns to this root.
        /// </summary>
        protected override void ReturnFromDeeperRootB()
        {
            //Enable placebo button
            if (placeboButton != null)
                placeboButton.Disabled = DisabledValues.Enabled;
        }

        /// <summary>
        /// Moves the selection to the craft button once every main slot is filled and, if the bowl
        /// is shown, both bowl slots too; a hidden bowl's slots are ignored.
        /// </summary>
        public void TestIfFull()
        {
            foreach(SelectedItem item in items)
            {
                if (item.PickupableObject == null)
                    return;
            }

            if(eggBowl.Visible)
            {
                foreach (SelectedItem item in itemsEggAndFlour)
                {
                    if (item.PickupableObject == null)
                        return;
                }
            }

            Root.Select(craftButton);
        }
    }

    /// <summary>
    /// Starts compact. Update swaps in the wide labelled sprite each frame and DisabledUpdate swaps
    /// back, and the element's width follows whichever sprite is shown.
    /// </summary>
    class CraftButton : UIElementBase
    {
        private string group;
        private UIElementBase offsetter;
        private UISprite sprite;
        private ThreeSlice wideSprite;
        private UILabel nameLabel;
        private UIFeature_Pressable pressable;

        public CraftButton(SelectableItemList parent, string groupName, string spriteName, Point offset, PickupType type, bool contest) : base(parent, new Rectangle(offset, new Point(1,1)), true)
        {
            group = groupName;
            offsetter = new UIEmpty(this, new Rectangle(0,0,1,1));
            sprite = new UISprite(offsetter, groupName, spriteName, Point.Zero);
            wideSprite = new ThreeSlice(offsetter, groupName, spriteName + "_wide", Point.Zero, 64, null, 0, false, false, TextStyleEnum.ButtonSelected);
            // The label falls back to "MISSING" when no UI_PickupType_ text exists for the type;
            // contest buttons use their own text instead.
            nameLabel = new UILabel(wideSprite, contest ? TextManager.Get("UI_Craft_Contest") : TextManager.GetSub("UI_Craft_Button", TextManager.DoesTextExist($"UI_PickupType_{type}") ? TextManager.Get($"UI_PickupType_{type}") : "MISSING"), 
                new Point(30,5), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instantly, TextStyleEnum.Name);
            
            // Wide width is the label width plus 40, leaving room for the label's 30-pixel left
            // inset and a 10-pixel margin.
            wideSprite.Offset.Width = nameLabel.RenderedWidth + 40;

            // Clicking calls the parent list's ClickCraft.
            pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.MouseMove) { AutoSelectOnMove = true }) as UIFeature_Pressable;
            pressable.Clicked += parent.ClickCraft;

            Offset.Height = sprite.Offset.Height;

            Shrink();
        }

        /// <summary>
        /// Reskins both sprites, relabels for the new type and measures the wide width again;
        /// unlike the constructor, it does not check that the type's text exists.
        /// </summary>
        public void SetSprite(string sprite, PickupType type)
        {
            this.sprite.SetSprite(group, sprite);
            wideSprite.SetSprite(sprite + "_wide");
            nameLabel.SetText(TextManager.GetSub("UI_Craft_Button", TextManager.Get($"UI_PickupType_{type}")), false);

            wideSprite.Offset.Width = nameLabel.RenderedWidth + 40;
        }

        protected override void DisabledUpdate()
        {
            Shrink();
        }

        protected override void Update()
        {
            Extend();
            // Shifts the contents down one pixel while the press state is Click, giving a pressed
            // look.
            offsetter.Offset.Y = offsetter.OriginalOffset.Y + (pressable.State == UIFeature_Pressable.States.Click ? 1 : 0);
        }

        private void Extend()
        {
            sprite.Visible = false;
            wideSprite.Visible = true;

            Offset.Width = wideSprite.Offset.Width;
        }

        private void Shrink()
        {
            sprite.Visible = true;
            wideSprite.Visible = false;

            Offset.Width = sprite.Offset.Width;
        }
    }
}
