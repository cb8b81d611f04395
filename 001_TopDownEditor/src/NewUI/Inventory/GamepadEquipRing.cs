/*
 * Shows a ring of X, B and Y button sprites around a copy of one inventory item, so the player can
 * bind that item to a gamepad face button. Open copies the item's identity into the ring's own
 * icon and centres the ring on the item. Pressing a button shakes its sprite, stores the mapping
 * in the player's button slots and asks the manager to close the root. Closing then waits in
 * ReadyToCloseB until no sprite is still shaking.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Inventory
{
	internal class GamepadEquipRing : UIElementBase
	{
		private UIPickupableObject icon;

		private UIFeature_Pressable pressX;

		private UIFeature_Pressable pressB;

		private UIFeature_Pressable pressY;

		private UISprite circle;

		private UISprite spriteB;

		private UISprite spriteY;

		private UISprite spriteX;

		public GamepadEquipRing(UIElementBase parent)
			: base(parent, new Rectangle(0, 0, 0, 0))
		{
			circle = new UISprite(this, "UI/Inventory", "gamepadequip_circle", Point.Zero).Align(Aligns.Center_Middle) as UISprite;
			icon = new UIPickupableObject(this, new PickupableObject()).Align(Aligns.Center_Middle) as UIPickupableObject;
			spriteB = new UISprite(this, "UI/Inventory", "gamepadequip_b", Point.Zero).Align(Aligns.Center_Middle) as UISprite;
			spriteX = new UISprite(this, "UI/Inventory", "gamepadequip_x", Point.Zero).Align(Aligns.Center_Middle) as UISprite;
			spriteY = new UISprite(this, "UI/Inventory", "gamepadequip_y", Point.Zero).Align(Aligns.Center_Middle) as UISprite;
			// Each pressable is tied to one face button, and its Clicked handler passes that
			// button to Map.
			pressX = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.None, Buttons.X, UIFeature_Pressable.MouseClicks.Left_Click, UIFeature_Pressable.ActiveModes.MouseStateOnly)) as UIFeature_Pressable;
			pressB = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.None, Buttons.B, UIFeature_Pressable.MouseClicks.Left_Click, UIFeature_Pressable.ActiveModes.MouseStateOnly)) as UIFeature_Pressable;
			pressY = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.None, Buttons.Y, UIFeature_Pressable.MouseClicks.Left_Click, UIFeature_Pressable.ActiveModes.MouseStateOnly)) as UIFeature_Pressable;
			pressX.Clicked += delegate
			{
				Map(Buttons.X);
			};
			pressB.Clicked += delegate
			{
				Map(Buttons.B);
			};
			pressY.Clicked += delegate
			{
				Map(Buttons.Y);
			};
			// The hint sits in the root's lower-left corner on A and closes the root without
			// storing any mapping.
			UI_ControlHint cancelHint = new UI_ControlHint(base.Root, UIRoot.Corners.Lower_Left, "UI_Cancel", UIManagerBase.Actions.None, Buttons.A);
			cancelHint.Activated += base.Manager.RequestCloseRoot;
		}

		/// <summary>
		/// Returning Delayed while a sprite shakes lets the shake started in Map play out before
		/// the ring closes.
		/// </summary>
		protected override CloseStates ReadyToCloseB()
		{
			if (spriteB.Shaking)
			{
				return CloseStates.Delayed;
			}
			if (spriteX.Shaking)
			{
				return CloseStates.Delayed;
			}
			if (spriteY.Shaking)
			{
				return CloseStates.Delayed;
			}
			// This clears only the icon's own copy, which was filled in by Open.
			icon.PickupableObject.bottle = null;
			return CloseStates.Ready;
		}

		private void Map(Buttons button)
		{
			switch (button)
			{
			case Buttons.B:
				spriteB.Shake(1f, ShakeModes.Slow);
				break;
			case Buttons.X:
				spriteX.Shake(1f, ShakeModes.Slow);
				break;
			case Buttons.Y:
				spriteY.Shake(1f, ShakeModes.Slow);
				break;
			}
			// The mapping is built from the icon's copy, which carries the item's UniqueID,
			// spriteIdx, Name and bottle with Count 1.
			GameStatePlayGame.player.buttonSlots.SetNewMapping(button, GameStatePlayGame.player.buttonSlots.GetOrCreateMapping(icon.PickupableObject));
			GameStatePlayGame.player.buttonSlots.ActivateSlot(button, false);
			// The close stays pending through ReadyToCloseB until the shake started above has
			// finished.
			base.Manager.RequestCloseRoot();
		}

		protected override void Update()
		{
			// A sprite drops one pixel while its pressable is held down and returns to 0 when
			// released, which gives a pressed look.
			spriteB.Offset.Y = ((pressB.State == UIFeature_Pressable.States.MouseDown) ? 1 : 0);
			spriteX.Offset.Y = ((pressX.State == UIFeature_Pressable.States.MouseDown) ? 1 : 0);
			spriteY.Offset.Y = ((pressY.State == UIFeature_Pressable.States.MouseDown) ? 1 : 0);
		}

		public void Open(UI_ObjectGrid grid, UIPickupableObject item)
		{
			// Only identity and display fields are copied into the icon's separate object, and
			// quantity and stars are hidden.
			icon.PickupableObject.UniqueID = item.PickupableObject.UniqueID;
			icon.PickupableObject.spriteIdx = item.PickupableObject.spriteIdx;
			icon.PickupableObject.Name = item.PickupableObject.Name;
			icon.PickupableObject.bottle = item.PickupableObject.bottle;
			icon.DrawQuantity = UIPickupableObject.NumberModes.None;
			icon.PickupableObject.Count = 1;
			icon.DrawStars = false;
			// Centring on the item's rectangle places the ring over the chosen slot, and
			// UpdatePosition applies the new offset.
			Offset.Location = item.Position.Center;
			UpdatePosition();
		}
	}
}
