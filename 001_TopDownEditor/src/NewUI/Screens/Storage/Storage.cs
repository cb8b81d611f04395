using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Screens.Storage
{
	internal class Storage : UIElementBase
	{
		/// <summary>
		/// Picks the larder for the active tab. With a single larder, every tab pages through that
		/// one larder. With several, the tab index selects the list entry, so the order of the
		/// larder list must match the order in which the tabs were added.
		/// </summary>
		private NewLarder CurrentLarder
		{
			get
			{
				if (this.larder.Count == 1)
				{
					return this.larder[0];
				}
				return this.larder[this.tabs.CurrentPanelId];
			}
		}

		/// <summary>
		/// Builds a fresh UI root and attaches the storage screen to it. Clicking outside is set to
		/// do nothing, so the screen closes only through the close hint or the manager's close
		/// request.
		/// </summary>
		public static void Open(InteractableObject interact)
		{
			UIRoot uiroot = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.Larder, null);
			uiroot.ClickOutsideAction = UIRoot.ClickOutsideActions.None;
			new Storage(uiroot, interact);
		}

		/// <summary>
		/// Builds two grids. The top grid shows storage; clicks on it move items out. The bottom
		/// grid shows the player's inventory; clicks on it move items in. The tabs, control hints
		/// and info sheets are wired around these grids.
		/// </summary>
		private Storage(UIElementBase parent, InteractableObject interact) : base(parent, new Rectangle(-40, 0, 0, 0), false)
		{
			base.Align(UIElementBase.Aligns.Top);
			// An 8 by 2 layout for the storage grid gives 16 slots.
			int numX = 8;
			int numY = 2;
			this.maxSlots = numX * numY;
			this.storageTitle = "UI_Unknown";
			// The shop is used only by the selling-box branch and by the order hint below.
			Shop shopForHomeID = GameStatePlayGame.saveData.GetShopForHomeID(interact.HomeID);
			this.larder = interact.GetRelevantStorage();
			this.specificContents = new List<PickupableObject>(16);
			// These locals start at their defaults and may be rewritten by the selling-box branch.
			// The field interactType keeps the original type, while the local value decides which
			// tab set AddTabs builds.
			FilterForItems inventoryFilter = FilterForItems.ANY;
			InteractType interactType = interact.type;
			this.interactType = interact.type;
			new UI_ControlHint(base.Root, UIRoot.Corners.BottomLeft, "UI_Close", UIManagerBase.Actions.Secondary, null, false, false, false, UIControlHintBase.Modes.MenuNavigate, null, null).Activated += base.Manager.RequestCloseRoot;
			switch (interact.type)
			{
			case InteractType.Pantry:
				this.storageTitle = TextManager.Get("UI_Storage_Larder", null);
				break;
			case InteractType.ApothCabinet:
				this.storageTitle = TextManager.Get("UI_Storage_Stock", null);
				break;
			case InteractType.ApothMatStorage:
				this.storageTitle = TextManager.Get("UI_Storage_Materials", null);
				break;
			case InteractType.BlacksmithStock:
				this.storageTitle = TextManager.Get("UI_Storage_Blacksmith", null);
				break;
			case InteractType.BlacksmithCrafting:
				this.storageTitle = TextManager.Get("UI_Storage_Materials", null);
				break;
			case InteractType.GluttonTrough:
				this.storageTitle = TextManager.Get("UI_Storage_GluttonsTrough", null);
				break;
			case InteractType.SellingBox:
				// For a blacksmith shop, a selling box switches to the blacksmith material tabs
				// and filter. A goods store keeps SellingBox and gets its own tabs plus side tabs.
				// Any other shop type leaves the title key and the ANY filter unchanged.
				switch (shopForHomeID.typeOfShop)
				{
				case ShopType.Blacksmith:
					this.storageTitle = TextManager.Get("UI_Storage_Blacksmith", null);
					inventoryFilter = FilterForItems.BLACKSMITH_CRAFTING;
					interactType = InteractType.BlacksmithCrafting;
					break;
				case ShopType.GoodsStore:
					this.storageTitle = TextManager.Get("UI_Storage_GoodsStore", null);
					inventoryFilter = FilterForItems.TO_SELL;
					break;
				}
				break;
			}
			switch (interact.type)
			{
			case InteractType.SellingBox:
			case InteractType.BlacksmithStock:
			case InteractType.BlacksmithCrafting:
			case InteractType.ApothMatStorage:
			{
				// Only selling boxes, blacksmith stock, blacksmith crafting and apothecary
				// material storage get an order hint. Selling boxes use a different label.
				UI_ControlHint orderHint = new UI_ControlHint(base.Root, UIRoot.Corners.BottomLeft, (interact.type == InteractType.SellingBox) ? "UI_Storage_Order" : "UI_Storage_OrderMaterials", UIManagerBase.Actions.Tertiary, null, false, false, false, UIControlHintBase.Modes.MenuNavigate, null, null);
				orderHint.Activated += delegate()
				{
					// Ordering is checked when the hint is used, not when the screen opens, so
					// unlocking it during play takes effect the next time the hint is pressed.
					if (shopForHomeID.HasUnlockedOrdering())
					{
						OrderStock.Open(interact.HomeID);
						return;
					}
					PopUpBoxPrefab.PopUpSimpleText("UI_Storage_Order_Locked", null, null, 0, UIRoot.ClickOutsideActions.CloseIfHasControl, 180, null, null, true, null);
				};
				break;
			}
			}
			bool isStock = interact.type == InteractType.BlacksmithStock;
			// The top grid starts empty; its contents come from the larder through
			// SetSpecificContents. Its callbacks pass toStorage false, so clicks here move items
			// out of storage.
			this.top = UI_ObjectGrid.CreateInNineSlice(this, numX, numY, (UIPickupableObject obj, bool inRing) => this.Clicked(obj, inRing, false), new Point(0, -48), UIElementBase.Aligns.Top, new List<PickupableObject>(), false, UINineSlice.Types.Inventory_Wooden, (UIPickupableObject obj, bool inRing) => this.RightClicked(obj, inRing, false), this.storageTitle, isStock);
			this.top.AllowScrollingOffBottom = true;
			// The bottom grid is three rows of player inventory, limited by the filter chosen
			// above. Its callbacks pass toStorage true.
			this.bottom = UI_ObjectGrid.CreateInNineSlice(this, numX, 3, (UIPickupableObject obj, bool inRing) => this.Clicked(obj, inRing, true), new Point(0, 96), UIElementBase.Aligns.Top, inventoryFilter, true, UINineSlice.Types.Inventory, (UIPickupableObject obj, bool inRing) => this.RightClicked(obj, inRing, true), TextManager.Get("UI_Storage_Inventory", null), isStock, false);
			this.bottom.AllowScrollingOffTop = true;
			this.Offset.Width = this.bottom.Offset.Width;
			// The tab strip is parented to the top grid's frame, so the top grid must exist before
			// this call.
			this.AddTabs(interactType);
			new UI_ControlHint(base.Root, UIRoot.Corners.BottomLeft, "UI_Storage_MoveOne", UIManagerBase.Actions.LeftThumbStickButton, null, false, false, true, UIControlHintBase.Modes.MenuNavigate, null, null);
			new UI_ControlHint(base.Root, UIRoot.Corners.BottomLeft, "UI_Storage_MoveStack", UIManagerBase.Actions.RightThumbStickButton, null, false, false, true, UIControlHintBase.Modes.MenuNavigate, null, null);
			UIElementBase infoSheets = new InfoSheets(this, new Rectangle(168, 48, 168, 196), new List<UI_ObjectGrid>
			{
				this.bottom,
				this.top
			}, false, true).Align(UIElementBase.Aligns.BottomLeft);
			base.SendChildToBack(infoSheets);
			this.flyingObjects = new List<Storage.FlyingObject>();
		}

		/// <summary>
		/// Moves selection to whichever grid is not currently selected, counting selection of a
		/// grid's child as selecting that grid.
		/// </summary>
		private void ChangeSide()
		{
			if (this.bottom.IsSelfOrParentSelected)
			{
				base.Root.SelectElement(this.top);
				return;
			}
			base.Root.SelectElement(this.bottom);
		}

		/// <summary>
		/// Closing waits until every flying item has landed. Items are taken from their source when
		/// launched but only added to their target on landing, so closing mid-flight would drop
		/// them.
		/// </summary>
		protected override UIElementBase.CloseStates ReadyToCloseB()
		{
			if (this.flyingObjects.Count > 0)
			{
				return UIElementBase.CloseStates.Busy;
			}
			return UIElementBase.CloseStates.Ready;
		}

		private void AddTabs(InteractType type)
		{
			// Tabs attach to the top grid's grandparent, the same element whose colour lock Update
			// toggles.
			this.tabs = new TabbedPanels(this.top.Parent.Parent, new Point(0, 1), TabbedPanels.Styles.Top, default(Point?));
			bool isSellingBox = type == InteractType.SellingBox;
			this.filters = Storage.GetFiltersForType(type);
			foreach (KeyValuePair<string, FilterForItems> keyValuePair in this.filters)
			{
				// Each filter key serves three roles: the tab key, the lowercased tab id and the
				// text key for the label. Tabs appear in the dictionary's enumeration order.
				this.tabs.AddTabWithoutPanel(keyValuePair.Key, keyValuePair.Key.ToLowerInvariant(), TextManager.Get(keyValuePair.Key, null), new Action(this.ChangeTab), TabbedPanels.SideColors.Green, null);
			}
			if (isSellingBox)
			{
				// Side tabs exist only when the local type is still SellingBox, which is the
				// goods-store case. A blacksmith-shop selling box was already rewritten to
				// BlacksmithCrafting.
				this.sideTabs = new TabbedPanels(this, new Point(2, -48), TabbedPanels.Styles.Side, default(Point?));
				base.SendChildToBack(this.sideTabs);
			}
		}

		/// <summary>
		/// Maps an interaction type to its tab set. Any type not listed throws, so a new storage
		/// type needs an entry here before the screen can open for it.
		/// </summary>
		internal static Dictionary<string, FilterForItems> GetFiltersForType(InteractType type)
		{
			switch (type)
			{
			case InteractType.Pantry:
				return Storage.LarderFilters;
			case InteractType.ApothCabinet:
				return Storage.ApothCuresFilters;
			case InteractType.ApothMatStorage:
				return Storage.ApothIngredientsFilters;
			case InteractType.BlacksmithStock:
				return Storage.BlackSmithStockFilters;
			case InteractType.BlacksmithCrafting:
				return Storage.BlacksmithMaterialFilters;
			case InteractType.SellingBox:
				return Storage.GoodsStoreItems;
			case InteractType.GluttonTrough:
				return Storage.GluttonItems;
			default:
				throw new Exception("Unexpected interact type for filtering " + type);
			}
		}

		/// <summary>
		/// The order of these steps matters. The bottom filter and larder page both come from the
		/// newly selected tab key. CurrentLarder reads the tab index, so the top grid is refreshed
		/// only after the page has been set.
		/// </summary>
		private void ChangeTab()
		{
			this.bottom.SetInventoryFilter(this.filters[this.tabs.CurrentPanelKey], true, false, true);
			this.CurrentLarder.SetPage(this.tabs.CurrentPanelKey);
			this.top.SetSpecificContents(this.CurrentLarder.CurrentStackList, this.CurrentLarder.CurrentStack.ItemsCanStack, true);
			if (this.sideTabs != null)
			{
				// The side tabs look up the same key in the inventory screen's own filter table,
				// so every goods-store key must also exist there.
				UIInventory.SetSideTabs(this.sideTabs, UIInventory.Filters[this.tabs.CurrentPanelKey], this.bottom, null, false, null);
			}
		}

		protected override void Update()
		{
			bool itemLanded = false;
			bool landedInStorage = false;
			int landedId = 0;
			// Tabs are locked while anything is flying. A landing item is added to CurrentLarder,
			// which depends on the active tab, so switching mid-flight would send it to a
			// different larder or page.
			this.tabs.Disabled = ((this.flyingObjects.Count > 0) ? UIElementBase.DisabledValues.All : UIElementBase.DisabledValues.None);
			string title = this.storageTitle;
			// Blacksmith stock rewrites the title from the tab index. Indices 0, 1 and 2 follow
			// the order of BlackSmithStockFilters.
			if (this.interactType == InteractType.BlacksmithStock)
			{
				switch (this.tabs.CurrentPanelId)
				{
				case 0:
					title = TextManager.Get("UI_Inventory_BSShelf", null);
					break;
				case 1:
					title = TextManager.Get("UI_Inventory_BSOrders", null);
					break;
				case 2:
					title = TextManager.Get("UI_Inventory_BSMaterials", null);
					break;
				}
				this.top.TitleLabel.SetText(title, false);
			}
			// The selected grid's frame is released from the white colour lock and the other frame
			// is locked to white, which marks the active side.
			if (this.top.IsSelfOrParentSelected)
			{
				this.top.Parent.Parent.LockColorToWhite = false;
				this.bottom.Parent.Parent.LockColorToWhite = true;
			}
			if (this.bottom.IsSelfOrParentSelected)
			{
				this.top.Parent.Parent.LockColorToWhite = true;
				this.bottom.Parent.Parent.LockColorToWhite = false;
			}
			for (int i = 0; i < this.flyingObjects.Count; i++)
			{
				Storage.FlyingObject flying = this.flyingObjects[i];
				// Each update adds 0.1 to Time, capped at 1, so an item launched at 0 lands on its
				// tenth update. A negative Time is a launch delay: the icon stays hidden, and its
				// extrapolated position is never seen.
				flying.Time = Math.Min(flying.Time + 0.1f, 1f);
				flying.Obj.Offset.Location = Vector2.Lerp(flying.From, flying.To, flying.Time).ToPoint();
				flying.Obj.Visible = (flying.Time >= 0f);
				if (flying.Time >= 1f)
				{
					itemLanded = true;
					if (flying.ToStorage)
					{
						// Landing is where the item is actually added to its target. Removal from
						// the source already happened in Clicked or RightClicked.
						this.AddItemToTop(flying.Obj.PickupableObject);
					}
					else
					{
						this.AddItemToBottom(flying.Obj.PickupableObject);
					}
					landedId = flying.Obj.PickupableObject.UniqueID;
					landedInStorage = flying.ToStorage;
					flying.Obj.Destroy();
				}
				// FlyingObject is a struct, so the modified copy must be written back or the Time
				// increase is lost.
				this.flyingObjects[i] = flying;
			}
			if (itemLanded)
			{
				// Landed entries are removed after the loop rather than inside it, so indices stay
				// valid during iteration. If several items land in one update, only the last one
				// is bounced, and a single landing sound plays.
				this.flyingObjects.RemoveAll((Storage.FlyingObject t) => t.Time >= 1f);
				if (landedInStorage)
				{
					this.top.SetSpecificContents(this.CurrentLarder.CurrentStackList, this.CurrentLarder.CurrentStack.ItemsCanStack, false);
					this.top.BounceItem(landedId);
				}
				else
				{
					this.bottom.BounceItem(landedId);
				}
				SoundManager.Play("Inventory-ItemLand", 1f, 0f, 0, SoundManager.Types.SFX);
			}
		}

		/// <summary>
		/// Moves one item. It returns false when nothing moved. In bottle mode it returns true
		/// after a pour. Otherwise it returns true when the source has none of that id left
		/// afterwards.
		/// </summary>
		private bool Clicked(UIPickupableObject obj, bool inRing, bool toStorage)
		{
			UI_ObjectGrid sourceGrid = toStorage ? this.bottom : this.top;
			UI_ObjectGrid targetGrid = toStorage ? this.top : this.bottom;
			if (obj.PickupableObject.Count == 0)
			{
				return false;
			}
			// In bottle mode, contents are poured between bottles instead of items being flown.
			// Only a bottle with contents can be poured.
			if (this.CurrentLarder.CurrentStack.BottleMode)
			{
				if (obj.PickupableObject.bottle == null || obj.PickupableObject.bottle.contents == BottleContent.EMPTY)
				{
					return false;
				}
				if (toStorage)
				{
					// Pouring into storage needs an empty jar in the current stack. The jar takes
					// the bottle's contents and rating, and the player's bottle is emptied.
					NewLarder.ItemStack emptyJar = this.CurrentLarder.CurrentStack.GetEmptyJar();
					if (emptyJar == null)
					{
						return false;
					}
					emptyJar.SetBottleContent(obj.PickupableObject.bottle.contents, obj.PickupableObject.bottle.StarRating);
					this.top.SetSpecificContents(this.CurrentLarder.CurrentStackList, this.CurrentLarder.CurrentStack.ItemsCanStack, false);
					obj.PickupableObject.bottle.GetContainer().RemoveContents();
					obj.ConfigureStarRating();
					obj.Shake(1f, UIElementBase.ShakeModes.X);
					List<UIPickupableObject> filteredContents = this.top.FilteredContents;
					// The stack index is used directly as a position in the top grid's filtered
					// list, so that list must keep the stack's order.
					int? jarIndex = this.CurrentLarder.CurrentStack.GetIndex(emptyJar);
					filteredContents[jarIndex.Value].Shake(1f, UIElementBase.ShakeModes.Y);
					return true;
				}
				int? topIndex = this.top.FilteredIndexOf(obj);
				// Pouring out of storage fills the first empty bottle in the player's inventory.
				// If there is none, the method returns false with nothing changed.
				foreach (UIPickupableObject inventoryObject in this.bottom.Contents)
				{
					if (inventoryObject.PickupableObject.bottle?.contents == BottleContent.EMPTY)
					{
						inventoryObject.PickupableObject.bottle.contents = obj.PickupableObject.bottle.contents;
						inventoryObject.PickupableObject.bottle.StarRating = obj.PickupableObject.bottle.StarRating;
						inventoryObject.Shake(1f, UIElementBase.ShakeModes.Y);
						inventoryObject.ConfigureStarRating();
						bool emptied = false;
						if (topIndex != null)
						{
							// The clicked slot's own jar is emptied if its contents match.
							// Otherwise the first jar with the same contents is emptied. An
							// emptied jar is reset to rating 1.
							BottleContent? bottleContent = this.CurrentLarder.CurrentStack.Stacks[topIndex.Value].BottleContent;
							if (bottleContent == obj.PickupableObject.bottle.contents)
							{
								this.CurrentLarder.CurrentStack.Stacks[topIndex.Value].SetBottleContent(BottleContent.EMPTY, 1);
								emptied = true;
							}
						}
						if (!emptied)
						{
							foreach (NewLarder.ItemStack itemStack in this.CurrentLarder.CurrentStack.Stacks)
							{
								if (itemStack.BottleContent == obj.PickupableObject.bottle?.contents)
								{
									itemStack.SetBottleContent(BottleContent.EMPTY, 1);
									break;
								}
							}
						}
						this.top.SetSpecificContents(this.CurrentLarder.CurrentStackList, this.CurrentLarder.CurrentStack.ItemsCanStack, false);
						if (topIndex != null)
						{
							this.top.FilteredContents[topIndex.Value].Shake(1f, UIElementBase.ShakeModes.X);
						}
						return true;
					}
				}
				return false;
			}
			// Adding to storage is refused when the larder reports no room for this id at this
			// rating.
			if (toStorage && this.CurrentLarder.GetAmountCanAdd(obj.PickupableObject.UniqueID, obj.PickupableObject.StarRating) == 0)
			{
				return false;
			}
			PickupableObject pickupableObject = obj.PickupableObject;
			// The flying icon is a separate one-count copy drawn on the root, so the real item can
			// be removed from its source straight away.
			UIPickupableObject flyingIcon = new UIPickupableObject(base.Root, new PickupableObject(obj.PickupableObject)
			{
				Count = 1
			}, UIPickupableObject.Features.None, null, obj.Position.Location, false)
			{
				LockColorToWhite = true,
				MotionBlur = true,
				DrawStars = false,
				DrawQuantity = UIPickupableObject.NumberModes.None
			};
			this.flyingObjects.Add(new Storage.FlyingObject
			{
				From = obj.Position.Location.ToVector2(),
				To = targetGrid.GetUIPickupableObjectPosition(obj.PickupableObject.UniqueID).ToVector2(),
				Obj = flyingIcon,
				ToStorage = toStorage
			});
			SoundManager.Play("Inventory-ItemFly", 1f, 0f, 0, SoundManager.Types.SFX);
			if (toStorage)
			{
				// Into storage, one item at the clicked rating leaves the player. Out of storage,
				// a click in the ring removes that exact rating, and any other click removes the
				// id at any rating.
				GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(pickupableObject.UniqueID, pickupableObject.StarRating, null);
			}
			else if (inRing)
			{
				this.RemoveItemFromTopList(pickupableObject.UniqueID, new int?(pickupableObject.StarRating));
			}
			else
			{
				this.RemoveItemFromTopList(pickupableObject.UniqueID, null);
			}
			sourceGrid.UpdateQuantities(-1);
			int remaining = 0;
			if (toStorage)
			{
				// For blacksmith stock, containers are counted as empty containers rather than by
				// id, so this return value reflects empty containers only.
				if (this.interactType == InteractType.BlacksmithStock && obj.PickupableObject.instancePickupType == PickupType.CONTAINER)
				{
					remaining = GameStatePlayGame.player.Inventory.GetEmptyContainerCount(obj.PickupableObject.UniqueID, null);
				}
				else
				{
					remaining = GameStatePlayGame.player.Inventory.GetItemIDCount(obj.PickupableObject.UniqueID);
				}
			}
			else
			{
				remaining = this.CurrentLarder.CountItems(obj.PickupableObject.UniqueID, null);
			}
			return remaining == 0;
		}

		/// <summary>
		/// Moves a whole stack, limited to the larder's free room when moving into storage. In
		/// bottle mode it behaves like a single click.
		/// </summary>
		private bool RightClicked(UIPickupableObject obj, bool inRing, bool toStorage)
		{
			if (this.CurrentLarder.CurrentStack.BottleMode)
			{
				return this.Clicked(obj, inRing, toStorage);
			}
			UI_ObjectGrid sourceGrid = toStorage ? this.bottom : this.top;
			UI_ObjectGrid targetGrid = toStorage ? this.top : this.bottom;
			if (obj.PickupableObject.Count == 0)
			{
				return false;
			}
			PickupableObject pickupableObject = obj.PickupableObject;
			// Moving out of storage has no capacity limit, so int.MaxValue keeps Math.Min and the
			// overflow check below from ever trimming.
			int maxCanAdd = int.MaxValue;
			if (toStorage)
			{
				maxCanAdd = this.CurrentLarder.GetAmountCanAdd(pickupableObject.UniqueID, pickupableObject.StarRating);
				if (maxCanAdd == 0)
				{
					return false;
				}
			}
			int totalCount = 0;
			if (toStorage)
			{
				if (pickupableObject.typeOfPickup == PickupType.CONTAINER)
				{
					totalCount = GameStatePlayGame.player.Inventory.GetEmptyContainerCount(pickupableObject.UniqueID, null);
				}
				else
				{
					totalCount = GameStatePlayGame.player.Inventory.GetItemIDCount(pickupableObject.UniqueID);
				}
			}
			else
			{
				// A ring click on a rated item counts only that rating. Otherwise every rating is
				// counted. This total only spreads out the launch delays.
				if (inRing)
				{
					totalCount = this.CurrentLarder.CountItems(pickupableObject.UniqueID, new int?(pickupableObject.StarRating));
				}
				if (!inRing || !pickupableObject.HasStarRating())
				{
					totalCount = this.CurrentLarder.CountItems(pickupableObject.UniqueID, null);
				}
			}
			int moveCount = 0;
			int launched = 0;
			if (!pickupableObject.HasStarRating())
			{
				if (toStorage)
				{
					if (pickupableObject.typeOfPickup == PickupType.CONTAINER)
					{
						moveCount = GameStatePlayGame.player.Inventory.GetEmptyContainerCount(pickupableObject.UniqueID, null);
					}
					else
					{
						moveCount = GameStatePlayGame.player.Inventory.GetItemIDCount(pickupableObject.UniqueID);
					}
				}
				else
				{
					moveCount += this.CurrentLarder.CountItems(pickupableObject.UniqueID, null);
				}
				moveCount = Math.Min(moveCount, maxCanAdd);
				for (int i = 0; i < moveCount; i++)
				{
					UIPickupableObject flyingIcon = new UIPickupableObject(base.Root, new PickupableObject(pickupableObject)
					{
						Count = 1,
						StarRating = pickupableObject.StarRating
					}, UIPickupableObject.Features.None, null, obj.Position.Location, false)
					{
						LockColorToWhite = true,
						MotionBlur = true,
						DrawStars = false,
						DrawQuantity = UIPickupableObject.NumberModes.None,
						Visible = false
					};
					// Delays are spread evenly across a span of totalCount / 3, clamped to between
					// 1 and 5. For example, with 9 items the span is 3, so the fourth launch
					// (launched = 3) waits 3 × 3 / 9 = 1.0. That is ten updates before it starts,
					// since Time rises by 0.1 per update.
					float delay = MathHelper.Lerp(0f, MathHelper.Clamp(totalCount / 3f, 1f, 5f), (float)launched / totalCount);
					this.flyingObjects.Add(new Storage.FlyingObject
					{
						From = obj.Position.Location.ToVector2(),
						To = targetGrid.GetUIPickupableObjectPosition(pickupableObject.UniqueID).ToVector2(),
						Obj = flyingIcon,
						Time = -delay,
						ToStorage = toStorage
					});
					launched++;
				}
			}
			else
			{
				// For rated items, a ring click moves only the clicked rating. Otherwise ratings 1
				// to 5 are moved in order, so lower ratings are sent first when capacity runs
				// short.
				for (int rating = inRing ? pickupableObject.StarRating : 1; rating <= (inRing ? pickupableObject.StarRating : 5); rating++)
				{
					int ratingCount = 0;
					if (toStorage)
					{
						if (pickupableObject.typeOfPickup == PickupType.CONTAINER)
						{
							ratingCount += GameStatePlayGame.player.Inventory.GetEmptyContainerCount(pickupableObject.UniqueID, new int?(rating));
						}
						else
						{
							ratingCount += GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(pickupableObject.UniqueID, rating);
						}
					}
					else
					{
						ratingCount += this.CurrentLarder.CountItems(pickupableObject.UniqueID, new int?(rating));
					}
					moveCount += ratingCount;
					// Overflow is cut from the current rating, and moveCount is held at the cap.
					// For example, with a cap of 5, rating 1 has 3 items and rating 2 has 4.
					// Rating 2 reaches 7, so it is trimmed to 2 and the total stays at 5. Every
					// later rating is then trimmed to 0.
					if (moveCount > maxCanAdd)
					{
						ratingCount += maxCanAdd - moveCount;
						moveCount += maxCanAdd - moveCount;
					}
					for (int k = 0; k < ratingCount; k++)
					{
						UIPickupableObject flyingIcon = new UIPickupableObject(base.Root, new PickupableObject(pickupableObject)
						{
							Count = 1,
							StarRating = rating
						}, UIPickupableObject.Features.None, null, obj.Position.Location, false)
						{
							LockColorToWhite = true,
							MotionBlur = true,
							DrawStars = false,
							DrawQuantity = UIPickupableObject.NumberModes.None,
							Visible = false
						};
						float delay = MathHelper.Lerp(0f, MathHelper.Clamp(totalCount / 3f, 1f, 5f), (float)launched / totalCount);
						this.flyingObjects.Add(new Storage.FlyingObject
						{
							From = obj.Position.Location.ToVector2(),
							To = targetGrid.GetUIPickupableObjectPosition(pickupableObject.UniqueID).ToVector2(),
							Obj = flyingIcon,
							Time = -delay,
							ToStorage = toStorage
						});
						launched++;
					}
				}
			}
			SoundManager.Play("Inventory-ItemFly", 1f, 0f, 0, SoundManager.Types.SFX);
			// Source removal happens now for every launched item, ahead of their landings. That is
			// why closing and tab changes are blocked while items fly.
			for (int l = 0; l < moveCount; l++)
			{
				if (toStorage)
				{
					if (inRing)
					{
						GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(pickupableObject.UniqueID, pickupableObject.StarRating, null);
					}
					else
					{
						GameStatePlayGame.player.Inventory.RemoveOneItemOfID(pickupableObject.UniqueID);
					}
				}
				else if (inRing)
				{
					this.RemoveItemFromTopList(pickupableObject.UniqueID, new int?(pickupableObject.StarRating));
				}
				else
				{
					this.RemoveItemFromTopList(pickupableObject.UniqueID, null);
				}
			}
			sourceGrid.UpdateQuantities(pickupableObject.UniqueID);
			// This checks the player's count whichever way the items moved.
			return GameStatePlayGame.player.Inventory.GetItemIDCount(pickupableObject.UniqueID) == 0;
		}

		/// <summary>
		/// The top grid is rebuilt only when the larder actually removed an item.
		/// </summary>
		private void RemoveItemFromTopList(int uniqueId, int? starRating)
		{
			if (this.CurrentLarder.RemoveOneItem(uniqueId, starRating))
			{
				this.top.SetSpecificContents(this.CurrentLarder.CurrentStackList, this.CurrentLarder.CurrentStack.ItemsCanStack, false);
			}
		}

		private void AddItemToTop(PickupableObject p)
		{
			if (this.CurrentLarder.TryToAddOneItem(p))
			{
				this.top.SetSpecificContents(this.CurrentLarder.CurrentStackList, this.CurrentLarder.CurrentStack.ItemsCanStack, false);
			}
		}

		/// <summary>
		/// The item goes into the player's inventory. The bottom grid gains a new slot for an id it
		/// did not show, or refreshes counts for one it already shows.
		/// </summary>
		private void AddItemToBottom(PickupableObject p)
		{
			GameStatePlayGame.player.StoreObject(p, false, false, 1);
			if (!this.bottom.AddItemIfItDoesntExistInContents(p.UniqueID))
			{
				this.bottom.UpdateQuantities(p.UniqueID);
			}
		}

		/// <summary>
		/// Maps each tab key to the inventory filter applied to the bottom grid. It is set in
		/// AddTabs from GetFiltersForType.
		/// </summary>
		private Dictionary<string, FilterForItems> filters;

		private UI_ObjectGrid bottom;

		private UI_ObjectGrid top;

		private TabbedPanels tabs;

		private TabbedPanels sideTabs;

		/// <summary>
		/// One larder per tab, or a single larder shared by all tabs. See CurrentLarder.
		/// </summary>
		private List<NewLarder> larder;

		/// <summary>
		/// The interaction type as opened, never rewritten. Unlike the local used for tabs, a
		/// selling box stays SellingBox here.
		/// </summary>
		private InteractType interactType;

		private List<PickupableObject> specificContents;

		private int maxSlots;

		private string storageTitle;

		private static readonly Dictionary<string, FilterForItems> LarderFilters = new Dictionary<string, FilterForItems>
		{
			{
				"UI_Inventory_FruitVeg",
				FilterForItems.FRUITNVEG
			},
			{
				"UI_Inventory_Fish",
				FilterForItems.FISH
			},
			{
				"UI_Inventory_Herbs",
				FilterForItems.HERBS
			},
			{
				"UI_Inventory_Miscellaneous",
				FilterForItems.OTHER_FOOD
			},
			{
				"UI_Inventory_Containers",
				FilterForItems.JARS
			},
			{
				"UI_Inventory_CookedFood",
				FilterForItems.COOKED
			}
		};

		public static readonly Dictionary<string, FilterForItems> ApothCuresFilters = new Dictionary<string, FilterForItems>
		{
			{
				"UI_Inventory_Cures",
				FilterForItems.APOTH_CURE_RESULTS
			}
		};

		public static readonly Dictionary<string, FilterForItems> ApothIngredientsFilters = new Dictionary<string, FilterForItems>
		{
			{
				"UI_Inventory_Ingredients",
				FilterForItems.APOTH_CRAFTING
			}
		};

		/// <summary>
		/// Order matters: Update maps tab indices 0, 1 and 2 to these titles. The first two tabs
		/// share one filter and differ only by their larder or page.
		/// </summary>
		public static readonly Dictionary<string, FilterForItems> BlackSmithStockFilters = new Dictionary<string, FilterForItems>
		{
			{
				"UI_Inventory_BSShelf",
				FilterForItems.BLACKSMITH_CRAFTED
			},
			{
				"UI_Inventory_BSOrders",
				FilterForItems.BLACKSMITH_CRAFTED
			},
			{
				"UI_Inventory_BSMaterials",
				FilterForItems.BLACKSMITH_CRAFTING
			}
		};

		public static readonly Dictionary<string, FilterForItems> BlacksmithMaterialFilters = new Dictionary<string, FilterForItems>
		{
			{
				"UI_Inventory_BSMaterials",
				FilterForItems.BLACKSMITH_CRAFTING
			}
		};

		public static readonly Dictionary<string, FilterForItems> GoodsStoreItems = new Dictionary<string, FilterForItems>
		{
			{
				"UI_Inventory_Food",
				FilterForItems.FOOD
			},
			{
				"UI_Inventory_Items",
				FilterForItems.ITEMS
			},
			{
				"UI_Inventory_Equipment",
				FilterForItems.EQUIPMENT
			}
		};

		public static readonly Dictionary<string, FilterForItems> BlacksmithSoldItems = new Dictionary<string, FilterForItems>
		{
			{
				"UI_Inventory_Items",
				FilterForItems.ITEMS
			},
			{
				"UI_Inventory_Equipment",
				FilterForItems.EQUIPMENT
			}
		};

		public static readonly Dictionary<string, FilterForItems> GluttonItems = new Dictionary<string, FilterForItems>
		{
			{
				"UI_Inventory_Food",
				FilterForItems.FOOD
			}
		};

		/// <summary>
		/// Items currently in flight. A non-empty list keeps the screen from closing and disables
		/// the tabs.
		/// </summary>
		private List<Storage.FlyingObject> flyingObjects;

		public enum Types
		{
			Larder
		}

		/// <summary>
		/// One animating item. Time below 0 is a hidden wait, and 0 to 1 is flight progress from
		/// From to To. ToStorage picks whether landing adds the item to the larder or to the
		/// player.
		/// </summary>
		private struct FlyingObject
		{
			public UIPickupableObject Obj;

			public float Time;

			public bool ToStorage;

			public Vector2 From;

			public Vector2 To;
		}
	}
}
