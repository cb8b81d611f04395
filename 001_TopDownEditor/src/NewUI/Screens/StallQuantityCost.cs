/*
 * Shows a small panel for placing one item at a given star rating on a stall. It always has a
 * price input, and it has a quantity input only when showQuantity is true. Open makes a new UI
 * root, and the constructor builds the whole panel on it. The accept hint runs Set, which writes
 * the plinth settings, takes each listed unit from the linked shop's stock or else from the
 * player's inventory, and closes the root. Without the quantity input, the stall's current
 * quantity is kept and the price input starts at the stall's existing price.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
	class StallQuantityCost : UIElementBase
	{
		InteractableObject stall;
		int item;
		int starRating;
		UINumberInput quantity;
		UINumberInput cost;
		
		/// <summary>
		/// afterRootsClose only chooses which kind of root to create; both branches build the same
		/// panel.
		/// </summary>
		public static void Open(InteractableObject stall, int item, int starRating, bool showQuantity, bool afterRootsClose = false)
		{
			if (afterRootsClose)
			{
				var root = UIManagerBase.Instance.AddNewRootAfterCurrentRootsCleared();
				new StallQuantityCost(root, stall, item, starRating, showQuantity);
			}
			else
			{
				var root = UIManagerBase.Instance.AddNewRoot();
				new StallQuantityCost(root, stall, item, starRating, showQuantity);
			}
		}
				
		/// <summary>
		/// A width of 167 leaves room for a second input column at x 90, while 100 fits the centred
		/// price input alone.
		/// </summary>
		StallQuantityCost(UIElementBase parent, InteractableObject stall, int item, int starRating, bool showQuantity) : base(parent, new Rectangle(0, 0, showQuantity ? 167 : 100, 104))
		{		
			this.stall = stall;
			this.item = item;
			this.starRating = starRating;

			var nineSlice = new UINineSlice(this, UINineSlice.Types.Paper_Decorated, new Rectangle(0, 0, Offset.Width, Offset.Height), UINineSliceBase.Modes.DrawSetSize, scrollBar: ScrollBar.Styles.Inventory);
						
			// The item preview is built from the item lookup at the requested star rating and
			// shows no quantity number.
			var pickupable = new UIPickupableObject(nineSlice, new PickupableObject(LootManager.FullItemLookup[item]) { StarRating = starRating }, false, false) { DrawQuantity = UIPickupableObject.NumberModes.None }.Align(Aligns.TopOf) as UIPickupableObject;
			pickupable.Offset.Y = 8;
			pickupable.MaximiseStars();

			new UILabel(nineSlice, TextManager.Get("UI_GoodsStore_SetPrice"), new Point(12, 40), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, style: TextStyleEnum.Decorated);
			cost = new UINumberInput(nineSlice, showQuantity ? 12 : 0, 58, 1, 9999, true, true, UINumberInput.Themes.Light).Align(showQuantity ? Aligns.TopLeft : Aligns.TopOf) as UINumberInput;

			if (showQuantity)
			{
				new UILabel(nineSlice, TextManager.Get("UI_GoodsStore_SetQuantity"), new Point(90, 40), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, style: TextStyleEnum.Decorated);

				// The quantity limit is what the player holds plus what the linked shop's larder
				// holds at this rating, e.g. 3 held and 2 in the larder gives 5, and the input
				// starts at that limit.
				int max = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(item, starRating);
				var shop = stall.GetLinkedShop();
				if (shop != null)
					max += shop.Larder_Materials.CountItems(item, starRating);

				quantity = new UINumberInput(nineSlice, 90, 58, 1, max, true, true, UINumberInput.Themes.Light).Align(Aligns.TopLeft) as UINumberInput;
				quantity.Set(max);
			}
			else
			{
				cost.Set(stall.stall.setPrice);
			}

			var btnSet = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Set", UIManagerBase.Actions.Accept);
			btnSet.Activated += Set;

			var btnCancel = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Cancel", UIManagerBase.Actions.Cancel);
			btnCancel.Activated += Manager.RequestCloseRoot;
						
			Root.CentralBottomControlHintOffset = -32 - 26 - 58;
						
			Align(Aligns.Middle);
		}

		void Set()
		{
			// A null quantity means price-only mode, so the stall's existing quantity is passed
			// back unchanged and the last argument is true.
			stall.stall.SetShopPlinth(item, quantity == null ? stall.stall.quantity : quantity.Value(), cost.Value(), starRating, quantity == null);

			var shop = stall.GetLinkedShop();
			if (quantity != null)
			{
				// Each unit is taken from shop stock when a shop is linked and UseOneStockItem
				// succeeds; otherwise it comes out of the player's inventory.
				for (int i = 0; i < quantity.Value(); ++i)
				{
					if (shop == null || !shop.UseOneStockItem(item, starRating))
						GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(item, starRating);
				}
			}
						
			Manager.RequestCloseRoot();			
		}
	}
}
