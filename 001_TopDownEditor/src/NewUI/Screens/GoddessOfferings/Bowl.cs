/*
 * One offering bowl. It holds an ItemBox for the offered item, reports that item's star rating and
 * shifts down while its goddess is current, and it can run a bounce animation. BoonToken sets
 * RightSide and calls SelectItem, which opens a modal picker of boon-like items. The picker's
 * SetItem callback puts the chosen item into the box and closes the picker. When acceptOffering is
 * set, clicking the bowl empties it if it holds an item, or otherwise switches to its goddess
 * pair.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Screens.GoddessOfferings
{
	class Bowl : UIElementBase
	{
		public bool RightSide { get; set; }
		/// <summary>
		/// 0 means empty, which no token rating (2 to 5) matches.
		/// </summary>
		public int ItemRating
        {
			get
            {
				if(!ItemBox.HasItem)
                {
					return 0;
                }

				return ItemBox.UIPickupableObject.PickupableObject.StarRating;
            }
        }

		private const string GROUP = "UI/GoddessOffering";

		private Vector2 bowlPos, bowlVel, bowlOffset;
		private bool bowlBounced;

		public ItemBox ItemBox;
		int index;

		UISprite bowlSprite;

		List<int> filteredItems;

		GoddessOfferings goddessOfferings;

		public Bowl(UIElementBase parent, GoddessOfferings goddessOfferings, bool acceptOffering, Point offset, InventoryTempRemovalList tempRemovalList, int index) : base (parent, new Rectangle(offset.X, offset.Y, 70, 48))
		{
			// A translucent black copy 2 pixels below the bowl sprite acts as a shadow. Index 0
			// picks bowl_a, 1 picks bowl_b and any other index picks bowl_c.
			new UISprite(this, GROUP, index == 1 ? "bowl_b" : (index == 0 ? "bowl_a" : "bowl_c"), new Point(0, -12)).Align(Aligns.center).LockCustomColor = Color.Black * 0.5f;
			bowlSprite = (UISprite)new UISprite(this, GROUP, index == 1 ? "bowl_b" : (index == 0 ? "bowl_a" : "bowl_c"), new Point(0, -14)).Align(Aligns.center);
			ItemBox = new ItemBox(this, new Point(Offset.Width / 2, 0), FilterForItems.GODDESS_BOON_LIKE_NEWUI, tempRemovalList);
            ItemBox.UIPickupableObject.MaximiseStars();

			if(acceptOffering)
			{
				var bowlClick = (UIFeature_Pressable)AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Inventory));
				bowlClick.Clicked += Clicked;
			}

			this.index = index;
			this.goddessOfferings = goddessOfferings;
			filteredItems = new List<int>(64);
		}

		void Clicked()
		{
			if(ItemBox.HasItem)
			{
				ItemBox.UnsetItem(false);
				Shake(1f, ShakeModes.Vertical);
				return;
			}

			// Uses this bowl's index into GODDESS_PAIRS, so bowl order must match pair order.
			goddessOfferings.SetGoddess(GoddessOfferings.GODDESS_PAIRS[index].Key);
		}

		protected override void Update()
		{
			if(goddessOfferings.GoddessIndex == index && goddessOfferings.CanMakeOffering)
			{
				// Sinks 2 pixels per frame to at most 16 while its goddess is current and offering
				// is allowed, and rises back to 0 otherwise.
				bowlOffset.Y = Math.Min(bowlOffset.Y + 2, 16);
			}
			else
			{
				bowlOffset.Y = Math.Max(bowlOffset.Y - 2, 0);
			}

			// Gravity of 0.5 per frame on the bounce.
			bowlVel.Y += 0.5f;

			bowlPos += bowlVel;

			if(bowlPos.Y >= originalOffset.Y)
			{
				if(!bowlBounced)
				{
					// Only the first landing rebounds, with velocity reversed and scaled by 0.75;
					// e.g. a Bounce launch at -4 lands near +4 and rebounds near -3. Later
					// landings just clamp.
					bowlVel *= -0.75f;
					bowlBounced = true;
				}
				bowlPos.Y = originalOffset.Y;
			}

			// Only the inner sprite follows the bounce, as an offset from the rest position.
			bowlSprite.Offset.Y = bowlSprite.OriginalOffset.Y + (int)bowlPos.Y - originalOffset.Y;

			Offset.Location = new Point(originalOffset.X, (int)bowlOffset.Y + originalOffset.Y);
		}

		public void SelectItem(int boon)
		{
			filteredItems.Clear();

			foreach(var item in LootManager.FullItemLookup)
			{
				if(Component_Inventory.MatchesFilter(item.Value, FilterForItems.GODDESS_BOON_LIKE_NEWUI))
				{
					filteredItems.Add(item.Key);
				}
			}

			int columns, rows;

			columns = 6;
			rows = 3;

			var root = Manager.AddNewRoot();

			root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;

			// Sized to the grid plus margins: 32 + 6 * 40 = 272 wide and 32 + 3 * 40 + 10 = 162
			// high.
			var background = (new UINineSlice(root, UINineSlice.Types.Inventory, new Rectangle(0, 0, 32 + columns * 40, 32 + rows * 40 + 10)).Align(Aligns.center));

			var invisBack = new UINineSlice(background, UINineSlice.Types.Invisible, new Rectangle(16, 16, columns * 40 - 20, rows * 40));

			var grid = (UI_ObjectGrid)new UI_ObjectGrid(invisBack, new Point(0, 10), new Point(columns, rows), UIPickupableObject.Features.Pressable, SetItem, FilterForItems.ANY).Align(Aligns.left);
			grid.scrollBar.Offset.X -= 32;
			// The star filter is cast from the level plus one, the same value BoonToken uses as
			// its rating.
			grid.SetSpecificItemsFilter(filteredItems, false, (UI_ObjectGrid.StarFilters)(boon + 1));

			new ThreeSlice(background, "UI/ThreeSlice", "diary_pinned", new Point(0, 10), background.Offset.Width - 24, TextManager.Get(string.Format("Goddess_{0}", GoddessOfferings.GoddessBoon)) + " " + TextManager.Get("UI_GoddessOfferings_Offerings")).Align(Aligns.top);

			var controls = new UI_ControlHint(root, UIRoot.Corners.BottomRight, "UI_Cancel", UIManagerBase.Actions.Inventory);
			controls.Activated += Manager.RequestCloseRoot;
		}

		bool SetItem(UIPickupableObject obj, bool inRing)
		{
			// Called by the grid for the picked object; returning true reports the pick as handled
			// after the picker is closed.
			ItemBox.SetItem(obj.PickupableObject, false, true, false);

			Manager.RequestCloseRoot();

			return true;
		}

		public void Bounce()
		{
			// Restarts the animation from rest with an upward kick and re-arms the single rebound.
			bowlVel = new Vector2(0, -4);
			bowlPos = new Vector2(0, originalOffset.Y);
			bowlBounced = false;
		}
	}
}
