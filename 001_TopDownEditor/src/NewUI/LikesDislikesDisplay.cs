/*
 * Shows the three items a sim likes, or the three it hates, as slots beside a happy or sad mask.
 * Slim mode is one 32-pixel row; otherwise a paper border sits over the row of slots. SetSim fills
 * the slots and shows only those the player has learned. SetInventory then reads those slots, so
 * it should come after SetSim.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;
using System;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI {
	class LikesDislikesDisplay : UIElementBase {

		public enum Types {
			Likes,
			Dislikes
		}

		private Types type;
		private UIPickupableObject[] likesDislikes;
		private bool[] known;

		/// <summary>
		/// Width is capped at the parent's width.
		/// </summary>
		public LikesDislikesDisplay(UIElementBase parent, Point offset, Types type, bool slimMode = false, bool pressable = false) : base(parent, new Rectangle(offset.X, offset.Y, Math.Min( slimMode ? 136 : 102, parent.Offset.Width), slimMode ? 32 : 64), false) {

			this.type = type;

			if ( slimMode ) {
				new UISprite( this, "UI/Misc", type == Types.Dislikes ? "mask_sad" : "mask_happy", new Point( 0, 0 ) ).Align( Aligns.Left );
			}
			else {
				new UISprite( this, "UI/Misc", type == Types.Dislikes ? "mask_sad" : "mask_happy", new Point( 0, 0 ) ).Align( Aligns.TopLeft );
				new ThreeSlice( this, "UI/ThreeSlice", "paper_border1", new Point( 0, 12 ), Offset.Width ).Align( Aligns.TopLeft );
			}

			likesDislikes = new UIPickupableObject[3];
			known = new bool[3];
			for ( int i = 0; i < 3; i++ ) {
				// Slot X offsets are -32, 0 and 32. Outside slim mode the slots drop to y 28 below
				// the border.
				UIElementBase holder = new UISprite( this, "UI/Misc", "itemholder_paper_square", new Point( (i % 3) * 32 - 32, slimMode ? 0 : 28 ) ).Align( Aligns.TopLeft );
				likesDislikes[i] = new UIPickupableObject( holder, null, pressable ? UIPickupableObject.Features.Pressable : UIPickupableObject.Features.None, null, Point.Zero, false ) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false }.DoNotExpandSize().Align( Aligns.Center ) as UIPickupableObject;
				likesDislikes[i].Selectable = true;
				likesDislikes[i].AddTooltip( true );
			}
		}

		/// <summary>
		/// Only visible slots are tinted in the inventory grid: purple for likes, red for dislikes.
		/// For pressable slots, each call adds another Clicked handler. A click flashes the item if
		/// the inventory can locate it and shakes the slot if not.
		/// </summary>
		public void SetInventory(UIInventory inventory) {
			foreach ( UIPickupableObject object1 in likesDislikes ) {
				if ( object1.OwnVisibleProperty ) {
					inventory.ObjectGrid.AddColorOverride( object1.PickupableObject.UniqueID, type == Types.Likes ? UIGridBase.Colors.Purple : UIGridBase.Colors.Red );

					if ( object1.Pressable != null ) {
						object1.Pressable.Clicked += delegate {
							if ( inventory.LocateObject( object1.PickupableObject ) ) {
								inventory.ObjectGrid.Flash( object1.PickupableObject.UniqueID );
							}
							else {
								object1.Shake();
							}
						};
					}
				}
			}
		}

		public void SetSim( ScriptSimBase sim ) {
			foreach ( UIPickupableObject lik in likesDislikes ) {
				// Clears every slot first, because an index with a negative item id is skipped
				// below and would otherwise keep the previous sim's item.
				lik.PickupableObject = null;
			}

			for ( int i = 0; i < 3; i++ ) {
				if ( type == Types.Likes ) {
					if ( sim.GetLikes()[i] >= 0 ) {
						likesDislikes[i].PickupableObject = LootManager.FullItemLookup[sim.GetLikes()[i]];
					}
				}
				else {
					if ( sim.GetHates()[i] >= 0 ) {
						likesDislikes[i].PickupableObject = LootManager.FullItemLookup[sim.GetHates()[i]];
					}
				}
				likesDislikes[i].DrawStars = false;
			}

			// A slot is visible only when the player knows the sim's name and that particular like
			// or hate.
			bool known = sim.PlayerKnows( InfoType.NAME );
			likesDislikes[0].Visible = known && sim.PlayerKnows( type == Types.Likes ? InfoType.LIKE_1 : InfoType.HATE_1 );
			likesDislikes[1].Visible = known && sim.PlayerKnows( type == Types.Likes ? InfoType.LIKE_2 : InfoType.HATE_2 );
			likesDislikes[2].Visible = known && sim.PlayerKnows( type == Types.Likes ? InfoType.LIKE_3 : InfoType.HATE_3 );
		}
	}
}
