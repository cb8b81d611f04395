/*
 * Builds the monument panel for a home: a title bearing the home's name, a friendship bar, a
 * permission notice and a stone-styled row per active NPC, with a player row first when the player
 * lives there. Open refreshes the home's HouseInfo, sizes the panel from the row count and lays
 * rows out 34 pixels apart. UISimRow is a row element that defers building its visuals until its
 * first Update with a parent set. After that it turns queued item ids into icons, and in Normal
 * style it swaps sprites to reflect selection or press state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
	internal static class FamilyMonument
	{
		public static void Open(int homeId)
		{
			var root = UIManagerBase.Instance.AddNewRoot(overlay: false, blockInput: true, blockThrough: true, UIRoot.SoundSets.Zoom);
			root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
			root.CloseOnAnyInput();

			// RefreshNPCs and RefreshLevel run before ActiveNPCS and FriendshipLevel are read, so
			// the layout uses the refreshed values.
			var home = GameStatePlayGame.Overview.HomeLookup[homeId];
			var houseInfo = GameStatePlayGame.monumentManagement.Houses[homeId];
			houseInfo.RefreshNPCs(homeId);
			houseInfo.RefreshLevel();
			var activeNPCS = houseInfo.ActiveNPCS;
			// The extra 34 pixels make room for the player row added further down when this is the
			// player's home.
			int extraHeight = ((GameStatePlayGame.player.HomeID == home.UID) ? 34 : 0);

			// Height example: 3 NPCs in the player's home gives 116 + 3*34 + 34 = 252.
			var back = new UINineSlice(root, UINineSlice.Types.Monument, new Rectangle(0, 0, 340, 116 + activeNPCS.Count * 34 + extraHeight), UINineSliceBase.Modes.Stretched, noPadding: true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Center);
			// Content area inset 25 pixels on every side of the backing.
			var empty = new UIEmpty(back, new Rectangle(25, 25, back.Offset.Width - 50, back.Offset.Height - 50));
			// Created without a parent so RenderedWidth can size the title first; it is reparented
			// onto the title just after, e.g. text width 150 gives a title width of 178, while
			// short names keep the minimum of 136.
			var name = new UILabel(null, home.DisplayName, new Point(0, 3), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.DarkenTint3, true).Align(UIElementBase.Aligns.Top) as UILabel;
			
			var title = new ThreeSlice(empty, "UI/ThreeSlice", "monument_title", new Point(0, -1), Math.Max(136, name.RenderedWidth + 28)).Align(UIElementBase.Aligns.Top);
			name.SetParent(title);
			new UISprite(title, "UI/Misc", "monument_title_highlight", new Point(8, 1));
			new UISprite(title, "UI/Misc", "monument_title_shadow", new Point(-8, -3)).Align(UIElementBase.Aligns.Bottom);

			var barBack = new ThreeSlice(empty, "UI/ThreeSlice", "monument_bar_back", new Point(0, 21), 126).Align(UIElementBase.Aligns.Top);
			new UISprite(empty, "UI/Misc", "monument_bar_back_middle", new Point(0, 21)).Align(UIElementBase.Aligns.Top);
			// Bar scale is 50 friendship per active NPC, e.g. 4 NPCs give 200.
			float maxLevel = houseInfo.ActiveNPCS.Count * 50;
            if (houseInfo.FriendshipLevel > 0)
            {
                // Positive level fills red to the right of centre: level 100 of 200 gives Lerp(9,
                // 58, 0.5) = 33.5, truncated to 33, placed at x 2 + 16 = 18; the clamp keeps
                // widths within 9..58 even past the maximum.
                int redWidth = MathHelper.Clamp((int)MathHelper.Lerp(9f, 58f, houseInfo.FriendshipLevel / maxLevel), 9, 58);
                new ThreeSlice(barBack, "UI/ThreeSlice", "monument_bar_red", new Point(2 + redWidth / 2, 2), redWidth, null, 0, false, true).Align(UIElementBase.Aligns.Top);
            }
            else if (houseInfo.FriendshipLevel < 0)
            {
                // Negative level divides by -maxLevel to get a positive fraction and fills purple
                // to the left: level -100 of 200 gives width 33 at x -2 - 16 = -18.
                int purpleWidth = Math.Abs(MathHelper.Clamp((int)MathHelper.Lerp(9f, 58f, houseInfo.FriendshipLevel / -maxLevel), 9, 58));
                new ThreeSlice(barBack, "UI/ThreeSlice", "monument_bar_purple", new Point(-2 - purpleWidth / 2, 2), purpleWidth, null, 0, false, true).Align(UIElementBase.Aligns.Top);
            }

            // The required-level marker uses the same 9..58 mapping, e.g. 150 of 200 gives 9 +
            // 49*0.75 = 45.75, so x 45; a level of exactly zero draws no fill, only this marker.
            int markerX = Math.Abs(MathHelper.Clamp((int)MathHelper.Lerp(9f, 58f, houseInfo.GetRequiredFriendshipLevel() / maxLevel), 9, 58));
			new UISprite(empty, "UI/Misc", "monument_bar_marker", new Point(markerX, 26)).Align(UIElementBase.Aligns.Top);

			if (houseInfo.PermissionGranted)
			{
				new UILabel(empty, "Item permission granted", new Point(9, 30), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.DarkenTint3).Align(UIElementBase.Aligns.Top);
			}

			// Rows start below the bar and step by 34, matching the per-row height added to the
			// backing.
			int y = 54;

			if (GameStatePlayGame.player.HomeID == home.UID)
			{
				// A null npc makes the row take the current player.
				new UISimRow(empty, new Point(8, y), null);
				y += 34;
			}

			for (int i = 0; i < activeNPCS.Count; i++)
			{
				// ActiveNPCS holds unique ids, resolved here to permanent sims.
				var contact = SimManager.PermanentSimLookup[activeNPCS[i]];
				int pointsForNPC = HouseInfo.GetPointsForNPC(contact.UniqueID);
				new UISimRow(empty, new Point(8, y), contact);
				y += 34;
			}
		}
	}

	/// <summary>
	/// Row showing a sim or the player with avatar, name and optionally hearts and age; the visuals
	/// are built in Create on the first Update once Parent is set.
	/// </summary>
	internal class UISimRow : UIElementBase
	{
		public enum Modes
		{
			SelectableListItem,
			Button
		}

		public enum Styles
		{
			Normal,
			Stone,
			Paper
		}

		/// <summary>
		/// Matches the row height every constructor passes to the base rectangle.
		/// </summary>
		public const int Height = 36;

		/// <summary>
		/// Set at the end of CreateSim or CreatePlayer so Update builds the visuals only once.
		/// </summary>
		private bool created;

		private Styles style;

		private ThreeSlice threeSlice;

		private UISprite stoneBack;

		private UIElementBase empty;

		private UISprite avatarBox;

		/// <summary>
		/// Item ids queued by AddItem and turned into icons on the next Update, then cleared.
		/// </summary>
		private List<int> itemsToAdd;

		private List<UIPickupableObject> itemsAdded;

		private bool greyOutIfUnknown;

		private bool showRelationship;

		private UIFeature_Pressable pressable;

		public ScriptSimBase Sim { get; private set; }

		public PlayerEntity Player { get; private set; }

		public UIFeature_SelectableListItem SelectableListItem { get; private set; }

		/// <summary>
		/// Monument row: Stone style, fixed width 272, not selectable; a null npc selects the
		/// player.
		/// </summary>
		public UISimRow(UIElementBase parent, Point offset, ScriptSimBase npc)
			: base(parent, new Rectangle(offset.X, offset.Y, 272, 36), selectable: false)
		{
			style = Styles.Stone;
			Sim = npc;
			greyOutIfUnknown = true;
			if (npc == null)
			{
				Player = GameStatePlayGame.player;
			}
			empty = new UIEmpty(this, new Point(0, 2));
			showRelationship = true;
		}

		/// <summary>
		/// Style stays at its default, Normal; mode picks either a selectable list item or a
		/// pressable that runs pressableAction.
		/// </summary>
		public UISimRow(UIElementBase parent, int y, int width, ScriptSimBase npc, bool showRelationship = true, Modes mode = Modes.SelectableListItem, Action pressableAction = null)
			: base(parent, new Rectangle(16, y, width, 36), selectable: true)
		{
			Sim = npc;
			greyOutIfUnknown = true;
			empty = new UIEmpty(this, new Point(0, 2));
			if (mode == Modes.SelectableListItem)
			{
				SelectableListItem = AddFeature(new UIFeature_SelectableListItem(this, empty)) as UIFeature_SelectableListItem;
			}
			else
			{
				pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Input0, null, UIFeature_Pressable.MouseClicks.LeftMouse, UIFeature_Pressable.ActiveModes.Always, false, pressableAction)) as UIFeature_Pressable;
			}
			this.showRelationship = showRelationship;
		}

		/// <summary>
		/// Player row in Normal style; greyOutIfUnknown stays false here, though CreatePlayer does
		/// not read it.
		/// </summary>
		public UISimRow(UIElementBase parent, int y, int width, PlayerEntity player)
			: base(parent, new Rectangle(16, y, width, 36), selectable: true)
		{
			Player = player;
			empty = new UIEmpty(this, new Point(0, 2));
			SelectableListItem = AddFeature(new UIFeature_SelectableListItem(this, empty)) as UIFeature_SelectableListItem;
			showRelationship = true;
		}

		/// <summary>
		/// Clears pending ids and destroys any icons already created, so rows can be refilled with
		/// AddItem.
		/// </summary>
		public void ResetItems()
		{
			itemsToAdd?.Clear();
			if (itemsAdded != null)
			{
				foreach (UIPickupableObject item in itemsAdded)
				{
					item.Destroy();
				}
			}
			itemsAdded?.Clear();
		}

		public void AddItem(int uniqueId)
		{
			if (itemsToAdd == null)
			{
				itemsToAdd = new List<int>();
			}
			itemsToAdd.Add(uniqueId);
		}

		protected override void Update()
		{
			// Building waits until the row is attached to a parent.
			if (base.Parent != null && !created)
			{
				Create();
			}
			if (itemsToAdd != null && itemsToAdd.Count > 0)
			{
				if (itemsAdded == null)
				{
					itemsAdded = new List<UIPickupableObject>();
				}
				foreach (int itemId in itemsToAdd)
				{
					// Negative ids are skipped; each icon sits 13 pixels further left on the
					// three-slice than the previous one: x -10, -23, -36.
					if (itemId >= 0)
					{
						itemsAdded.Add(new UIPickupableObject(threeSlice, LootManager.FullItemLookup[itemId], UIPickupableObject.Features.None, null, new Point(itemsAdded.Count * -13 - 10, -3))
						{
							DrawStars = false,
							DrawQuantity = UIPickupableObject.NumberModes.None
						}.Align(Aligns.Right) as UIPickupableObject);
					}
				}
				itemsToAdd.Clear();
			}
			if (style == Styles.Normal)
			{
				bool selected = false;
				if (SelectableListItem != null)
				{
					// A list row counts as highlighted while selected or held down; a pressable
					// row counts as highlighted in any non-default state.
					selected = SelectableListItem.IsSelected || SelectableListItem.Pressable.Pressed;
				}
				else if (pressable != null)
				{
					selected = pressable.State != UIFeature_Pressable.States.Default;
					// Pressing nudges the row's content down one pixel from its original offset.
					empty.Offset.Y = empty.OriginalOffset.Y + ((pressable.State == UIFeature_Pressable.States.Pressed) ? 1 : 0);
				}
				threeSlice.SetSprite(selected ? "npcbar_selected" : "npcbar");
				avatarBox.SetSprite("UI/Status", selected ? "avatarbox_selected" : "avatarbox");
			}
		}

		private void Create()
		{
			// Stone rows use a single backing sprite; other styles get a three-slice spanning the
			// row width plus an avatar box.
			if (style == Styles.Stone)
			{
				stoneBack = new UISprite(empty, "UI/Status", "monument_npc_bar");
			}
			else
			{
				threeSlice = new ThreeSlice(empty, "UI/Status", "npcbar", Point.Zero, base.Offset.Width);
				avatarBox = new UISprite(threeSlice, "UI/Status", "avatarbox", Point.Zero);
			}
			if (Sim != null)
			{
				CreateSim();
			}
			else
			{
				CreatePlayer();
			}
		}

		private void CreateSim()
		{
			// Whether the player knows this sim's name decides if the name and hearts are shown
			// when greyOutIfUnknown is set.
			bool haveName = GameStatePlayGame.player.KnowsInfo(InfoType.NAME, Sim.UniqueID);
			UIElementBase parent = threeSlice;
			Point margins = new Point(4);
			if (style == Styles.Stone)
			{
				parent = stoneBack;
				margins = new Point(6);
			}
			new UISim(parent, Sim, margins, greyOutIfUnknown).Align(Aligns.Left);
			if (haveName || !greyOutIfUnknown)
			{
				new UILabel(parent, Sim.DisplayName, new Point(38, 2), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, (style != Styles.Stone) ? TextStyleEnum.NPCNameShadow : TextStyleEnum.InventoryStoneEmbedded).Align(Aligns.TopLeft);
				if (showRelationship)
				{
					new HeartBar(parent, (style == Styles.Normal) ? new Point(-11, 0) : new Point(-13, 2), Sim, style).Align(Aligns.Right);
				}
			}
			// Age appears only in Normal style with relationships on, and only when the player
			// knows it.
			if (showRelationship && style == Styles.Normal && GameStatePlayGame.player.KnowsInfo(InfoType.AGE, Sim.UniqueID))
			{
				new UILabel(parent, StringCache.Get(Sim.GetCurrentAge()), new Point(160, 2), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.NPCNameShadow).Align(Aligns.TopLeft);
			}
			created = true;
		}

		private void CreatePlayer()
		{
			UIElementBase parent = threeSlice;
			Point margins = new Point(4);
			if (style == Styles.Stone)
			{
				parent = stoneBack;
				margins = new Point(6);
			}
			// The player's avatar is requested with id 0, the same id used for the player
			// elsewhere.
			new UISim(parent, 0, margins, true).Align(Aligns.Left);
			new UILabel(parent, Player.Name, new Point(38, 2), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, (style != Styles.Stone) ? TextStyleEnum.NPCNameShadow : TextStyleEnum.InventoryStoneEmbedded).Align(Aligns.TopLeft);
			if (style == Styles.Normal)
			{
				new UILabel(parent, StringCache.Get(Player.Age), new Point(160, 2), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.NPCNameShadow).Align(Aligns.TopLeft);
			}
			created = true;
		}
	}
}
