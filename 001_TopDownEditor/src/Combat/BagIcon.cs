/*
 * Shows the combat bag as a small carousel: one item sits in the centre frame while the shoulder
 * buttons rotate through the rest, and pressing the centre button selects that item and opens a
 * new UI root of ItemTarget choices. The integer slot is the logical position and lerpToSlot eases
 * toward it each Update to slide the item sprites; slot modulo the item count picks the item that
 * is shown, starred and named in the tooltip. ConsumeItem later removes the thrown item. With no
 * items outside a tutorial, only an "Empty!" panel is built, the buttons stay null, and Update
 * closes the root on Confirm or Pause.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework.NewSprites;
using TopDownEditor.NewUI;

namespace TopDownEditor.Combat
{
	class BagIcon : UIElementBase
	{
		Combat combat;
		/// <summary>
		/// Only slot % items.Count matters. It starts at 0, and cycling keeps it between 1 and
		/// 2*Count-1 so both directions can step without going negative.
		/// </summary>
		int slot;
		/// <summary>
		/// lerpToSlot is the fractional position that Update eases toward slot, with lerpVelocity
		/// carried between frames; item offsets are drawn from it.
		/// </summary>
		float lerpToSlot, lerpVelocity;
		bool playedCloseSound;
		List<UIPickupableObject> items;
		UIElementBase itemPanel;
		UINineSlice toolTipPanel;
		Tooltip toolTip;
		UIButton button, leftButton, rightButton;

		public BagIcon(UIElementBase parent, Point offset, Combat combat, List<PickupableObject> pickupableObjects) :
			base(parent, new Rectangle(offset.X-16, offset.Y-16, 32, 32))
		{
			this.combat = combat;

			// During a tutorial the empty panel is skipped, and the full carousel is built even
			// with no items.
			if (pickupableObjects.Count == 0 && combat.Tutorial == null)
			{
				var bg = new UINineSlice(this, UINineSlice.Types.Inventory_Properties, 
					UINineSliceBase.Modes.Inside, false, ScrollBar.Styles.Inventory){Padding = 0}.Align(Aligns.Center);
				new UILabel(bg, "Empty!", new Rectangle(0,0, 64, 8), UILabel.TextHAlignments.Center,
					UILabel.TextVAlignments.Middle, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.OpenSans_7).Align(Aligns.Center);
			}
			else
			{
				items = new List<UIPickupableObject>(10);

				rightButton = new UIButton(this, new Rectangle(33, 0, 24, 32), "Combat/UI", "bag_button",
					"bag_button", "bag_button_press", "", true, activeMode: UIFeature_Pressable.ActiveModes.Once,
					button: Buttons.RightShoulder)
					.Align(Aligns.Right) as UIButton;
				leftButton = new UIButton(this, new Rectangle(-33, 0, 24, 32), "Combat/UI", "bagleft_button",
					"bagleft_button", "bagleft_button_press", "", true, activeMode: UIFeature_Pressable.ActiveModes.Once,
					button: Buttons.LeftShoulder)
					.Align(Aligns.Left) as UIButton;

				rightButton.Activated += CycleRight;
				leftButton.Activated += CycleLeft;

				UIElementBase sides = new UISprite(this, "Combat/UI", "bag_sides", Point.Zero).Align(Aligns.Center);

				button = new UIButton(this, new Point(0,0), "Combat/UI", "bag_iconback",
					"bag_iconback", "bag_iconback_press", "", false, activeMode: UIFeature_Pressable.ActiveModes.Once)
					.Align(Aligns.Center) as UIButton;
				button.Activated += SelectItem;

				itemPanel = new UIEmpty(this, new Rectangle(0, 0, 42, 48)){ ScissorChildren = true}.Align(Aligns.Center);

				button.Selectable = false;
				rightButton.Selectable = false;
				leftButton.Selectable = false;
				button.AnimateIn(AnimationTypes.Scale, 1, -1);
				sides.AnimateIn(AnimationTypes.Scale, 1, -1);
				rightButton.AnimateIn(AnimationTypes.Opacity, 1, 1);
				leftButton.AnimateIn(AnimationTypes.Opacity, 1, -1);

				toolTip = new Tooltip(button, "Test", true){AlwaysVisible = true};

				slot = 0;
				lerpToSlot = 0;
				lerpVelocity = 0;
				items.Clear();
				foreach (PickupableObject pickupableObject in pickupableObjects)
					items.Add(new UIPickupableObject(itemPanel, 
						pickupableObject, false, false){DrawQuantity = UIPickupableObject.NumberModes.None}.Align(Aligns.Center) as UIPickupableObject);

				// Tooltip and stars are set for slot 0 so the first item is named and highlighted
				// before any cycling.
				SetTooltip();
				UpdateShowStars();
			}
		}

		void CycleRight()
		{
			// With zero or one item there is nothing to rotate: slot stays 0 and lerpToSlot is
			// pushed slightly right, so Update eases it back as a small nudge.
			if (items.Count <= 1)
			{
				slot = 0;
				lerpToSlot = 0.15f;
				return;
			}

			slot++;
			// Subtracting Count from both slot and lerpToSlot leaves slot modulo Count and the
			// distance still to animate unchanged, so the slide does not jump. Example with 3
			// items: slot 5 becomes 6, which equals 2*3, so both drop by 3 and slot becomes 3,
			// which is still item 0.
			if (slot >= items.Count*2)
			{
				slot -= items.Count;
				lerpToSlot -= items.Count;
			}
			UpdateShowStars();
			SetTooltip();
		}
		void CycleLeft()
		{
			if (items.Count <= 1)
			{
				slot = 0;
				lerpToSlot = -0.15f;
				return;
			}

			slot--;
			// Mirror of CycleRight: going below 1 adds Count to both values. Example with 3 items
			// from slot 0: slot becomes -1 and then 2, which shows the last item.
			if (slot < 1)
			{
				slot += items.Count;
				lerpToSlot += items.Count;
			}
			UpdateShowStars();
			SetTooltip();
		}
		void UpdateShowStars()
		{
			foreach (var i in items)
				i.MinimizeStars();

			// Every item is minimised first, so only the item at slot modulo Count shows enlarged
			// stars.
			items[slot % items.Count].MaximiseStars();
		}
		void SelectItem()
		{
			PickupableObject item = items[slot % items.Count].PickupableObject;

			combat.Player.SelectItem(Items.Item.CombatItems.PickupableObject, item);

			// The target choices live in their own root, which leaves the world unblurred and
			// requests a close on cancel.
			var itemRoot = Manager.AddNewRoot(false, false, true);
			itemRoot.BlurGameWorld = MonoProtoFramework.Blurer.Modes.None;
			itemRoot.CloseOnCancel = UIRoot.CloseStyles.RequestClose;
			itemRoot.SetCloseAnimation(AnimationTypes.Opacity, 2);

			// HeldItem is read after the SelectItem call above. An item forced to the player gets
			// one target on the player's node, an obstacle item gets the three obstacle nodes, and
			// any other location gets the three opponent nodes.
			switch (Combat.Instance.Player.HeldItem.ForcedLocation)
			{
				case Items.Item.Locations.Player: new ItemTarget(itemRoot, combat.Player.Node); break;
				case Items.Item.Locations.Obstacle: 
					new ItemTarget(itemRoot, combat.GetNode(CharacterNode.Locations.ObstacleTop));
					new ItemTarget(itemRoot, combat.GetNode(CharacterNode.Locations.ObstacleMiddle));
					new ItemTarget(itemRoot, combat.GetNode(CharacterNode.Locations.ObstacleBottom));
					break;
				default:
					new ItemTarget(itemRoot, combat.GetNode(CharacterNode.Locations.OpponentTop));
					new ItemTarget(itemRoot, combat.GetNode(CharacterNode.Locations.OpponentLeft));
					new ItemTarget(itemRoot, combat.GetNode(CharacterNode.Locations.OpponentBottom));
					break;
			}
		}
		protected override CloseStates ReadyToCloseB()
		{
			// Closing while the player is not in the Item state cancels the selection. The flag
			// limits the close sound to one play even if this is asked several times.
			if (combat.Player.State != Character.States.Item)
				combat.Player.CancelItem(false);
			
			if (!playedCloseSound)
			{
				SoundManager.PlaySound("Combat_Bag_Close");
				playedCloseSound = true;
			}

			return CloseStates.Ready;
		}

		void SetTooltip()
		{
			if (toolTip == null)
				return;
			
			// Once the last item is consumed, the tooltip's parent (the centre button) is hidden.
			if (items.Count == 0)
			{
				toolTip.Parent.Visible = false;
				return;
			}
			
			toolTip.Parent.Visible = true;
			toolTip.SetText(items[slot % items.Count].PickupableObject.Name);
		}

		public void ConsumeItem(PickupableObject pickupableObject)
		{
			// The item under the current slot is tried first; otherwise the first matching item
			// anywhere is removed. At most one entry goes per call.
			int bagslot = slot % items.Count;

			if (PickupableObject.Match(items[bagslot].PickupableObject, pickupableObject))
			{
				items[bagslot].Destroy();
				items.RemoveAt(bagslot);
			}
			else
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (PickupableObject.Match(items[i].PickupableObject, pickupableObject))
					{
						items[i].Destroy();
						items.RemoveAt(i);
						break;
					}
				}
			}

			SetTooltip();
		}

		protected override void Update()
		{
			// The world behind is blurred subtly only while this root is current or an overlay and
			// no tutorial is running.
			Root.BlurGameWorld = Root.IsCurrentRootOrOverlay && Combat.Instance.Tutorial == null ? MonoProtoFramework.Blurer.Modes.Subtle : MonoProtoFramework.Blurer.Modes.None;
			
			if (button != null)
			{
				button.Disabled = DisabledValues.Not;
				
				Rectangle oldOffset = itemPanel.Offset;
				// The item panel drops one pixel while the centre button is held, so the item
				// sinks with it. Positions are recalculated only when the offset actually changes.
				itemPanel.Offset.Y = button.Pressable.Pressed ? 1 : 0;
				if (oldOffset != itemPanel.Offset)
					itemPanel.UpdatePosition();

				lerpToSlot = VectorMath.VelocityMove(lerpToSlot, slot, ref lerpVelocity, .4f);
				for (int i = 0; i < items.Count; i++)
				{
					// Each item's distance from the eased position is wrapped into about -1..1 and
					// scaled by 24 pixels. Example with 3 items and lerpToSlot 4.4: 4.4 % 3 is
					// 1.4. Item 0 gets -1.4, which wraps to 1.6, or 38 px right. Item 1 gets -0.4,
					// or -9 px, and item 2 gets 0.6, or 14 px.
					float slotDif = i - lerpToSlot % items.Count;
					if (slotDif > 1)
						slotDif -= items.Count;
					else if (slotDif < -1)
						slotDif += items.Count;

					items[i].Offset.X = (int)(slotDif*24);
					// Only the item nearest the eased position is visible; in the example, 4.4
					// rounds to 4, and 4 % 3 picks item 1.
					items[i].Visible = System.Math.Round(lerpToSlot) % items.Count == i;
				}
			}
			else if (Root.ActionDownOnly(UIManagerBase.Actions.Confirm) || Root.ActionDownOnly(UIManagerBase.Actions.Pause))
				Manager.RequestCloseRoot();
		}
	}
}
