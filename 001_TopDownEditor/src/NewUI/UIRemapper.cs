using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TopDownEditor.NewUI.Screens;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
	/// <summary>
	/// Settings row for one control. Clicking a slot moves this row onto a temporary root and waits
	/// up to six seconds for a key or button; a new binding takes effect only when it differs from
	/// both of this control's slots.
	/// </summary>
	internal class UIRemapper : UIElementBase
	{
		public enum Modes
		{
			Key,
			Gamepad
		}

		private const string SpriteGroup = "UI/SideList";

		public MappingLookup Lookup { get; private set; }
		/// <summary>
		/// Looked up on every access, so edits made by other rows through the shared table are seen
		/// here without a refresh.
		/// </summary>
		private Mapping binding { get { return GameStatePlayGame.keybindings.BindingLookup[Lookup]; } }

		private UIFeature_Pressable pressable;
		private UIFeature_Pressable pressableAlt;
		private UIFeature_Pressable pressableR;
		private UIFeature_Pressable pressableAltR;

		private TickerLabel label;
		private ThreeSlice threeSlice;
		private ThreeSlice threeSliceAlt;
		private UILabel selectedLabel;
		private UILabel selectedLabelAlt;

		private UIElementBase originalParent;

		private Keys lastKnownKey;
		private Keys lastKnownAltKey;
		private Buttons lastKnownButton;
		private Buttons lastKnownAltButton;

		private Keys lastKeyPressed;
		private Buttons? lastButtonPressed;

		private UILabel countdown;
		private bool remappingAlt;
		private int countdownTimer;
		private bool forGamepad;
		private UILabel helper;

		public UIRemapper(UIElementBase parent, string label, Point offset, int width, MappingLookup lookup, bool forGamepad) : base(parent, new Rectangle(offset.X, offset.Y, width, 16))
		{
			this.label = new TickerLabel(this, new Rectangle(0, 0, Offset.Width - 80, 16), label, false, style: TextStyleEnum.OutlineLeft);
			Lookup = lookup;
			this.forGamepad = forGamepad;
			CursorInflate = 2;
			// Keyboard rows always get a main and an alternative slot; gamepad rows get one,
			// except for the four zoom controls below.
			var dual = !forGamepad;
			if (lookup == MappingLookup.GAME_ZOOM_IN || lookup == MappingLookup.GAME_ZOOM_OUT || lookup == MappingLookup.MENU_ZOOMIN || lookup == MappingLookup.MENU_ZOOMOUT)
				dual = true;

			originalParent = parent;
			// With two slots the main one is 38 wide and shifted 40 left so the alternative fits
			// at the right edge; with one slot it takes the full 76.
			threeSlice = new ThreeSlice(this, SpriteGroup, "off", new Point(dual ? -40 : 0, 0), dual ? 38 : 76) { Selectable = true }.Align(Aligns.BottomRight) as ThreeSlice;
			selectedLabel = new UILabel(threeSlice, StringCache.GetKeyIcon(binding.mappedkey), Point.Zero, align: UILabel.TextHAlignments.Center).Align(Aligns.Middle) as UILabel;

			if (dual)
			{
				threeSliceAlt = new ThreeSlice(this, SpriteGroup, "off", Point.Zero, 38) { Selectable = true }.Align(Aligns.BottomRight) as ThreeSlice;
				selectedLabelAlt = new UILabel(threeSliceAlt, StringCache.GetKeyIcon(binding.alternativeMappedKey), Point.Zero, align: UILabel.TextHAlignments.Center).Align(Aligns.Middle) as UILabel;
			}

			countdown = new UILabel(this, "", new Point(-80, 0), align: UILabel.TextHAlignments.Right).Align(Aligns.BottomRight) as UILabel;

			pressable = AddFeature(new UIFeature_Pressable(threeSlice, action: UIManagerBase.Actions.Select, button: null, mouseClick: UIFeature_Pressable.MouseClicks.Left, activeMode: UIFeature_Pressable.ActiveModes.AnyRoot, requiresHold: false, down: () => Begin(false))) as UIFeature_Pressable;
			pressable.DownClicked += DownClicked;
			pressableR = AddFeature(new UIFeature_Pressable(threeSlice, action: UIManagerBase.Actions.None, button: null, mouseClick: UIFeature_Pressable.MouseClicks.Right, activeMode: UIFeature_Pressable.ActiveModes.AnyRoot, requiresHold: false, down: () => { })) as UIFeature_Pressable;
			pressableR.DownClicked += DownClicked;
			if (dual)
			{
				pressableAlt = AddFeature(new UIFeature_Pressable(threeSliceAlt, action: UIManagerBase.Actions.Select, button: null, mouseClick: UIFeature_Pressable.MouseClicks.Left, activeMode: UIFeature_Pressable.ActiveModes.AnyRoot, requiresHold: false, down: () => Begin(true))) as UIFeature_Pressable;
				pressableAlt.DownClicked += DownClickedAlt;
				// Unlike the main slot's right-click handler, which only plays a sound, a right
				// click here also starts remapping.
				pressableAltR = AddFeature(new UIFeature_Pressable(threeSliceAlt, action: UIManagerBase.Actions.None, button: null, mouseClick: UIFeature_Pressable.MouseClicks.Right, activeMode: UIFeature_Pressable.ActiveModes.AnyRoot, requiresHold: false, down: () => Begin(true))) as UIFeature_Pressable;
				pressableAltR.DownClicked += DownClickedAlt;
			}

			// Snapshot of the current binding so Update can tell when another row has changed it
			// through a swap.
			lastKnownKey = binding.mappedkey;
			lastKnownAltKey = binding.alternativeMappedKey;
			lastKnownButton = binding.mappedButton;
			lastKnownAltButton = binding.alternativeMappedButton;

			if (forGamepad)
			{
				for (var a = 0; a < 2; a++)
				{
					var button = a == 0 ? binding.mappedButton : binding.alternativeMappedButton;
					switch (button)
					{
						case Buttons.RightThumbstickDown:
						case Buttons.RightThumbstickUp:
						case Buttons.RightThumbstickLeft:
						case Buttons.RightThumbstickRight:
						case Buttons.LeftThumbstickDown:
						case Buttons.LeftThumbstickUp:
						case Buttons.LeftThumbstickLeft:
						case Buttons.LeftThumbstickRight:
							// A thumbstick direction cannot be captured, because Update skips them
							// when polling, so the slot holding one is shown disabled. The main
							// slot stays selectable only when there is no alternative slot to move
							// to.
							if (a == 0)
							{
								threeSlice.Disabled = DisabledValues.OnDisallowed;
								threeSlice.Selectable = threeSliceAlt == null;
							}

							if (a == 1 && threeSliceAlt != null)
								threeSliceAlt.Disabled = DisabledValues.OnDisallowed;
							break;
					}
				}
			}

			this.label.ElementsToActivate.Add(threeSlice);

			if (threeSliceAlt != null)
				this.label.ElementsToActivate.Add(threeSliceAlt);
		}

		private void DownClicked()
		{
			SoundManager.Play("UI-ButtonDown");
		}

		private void DownClickedAlt()
		{
			SoundManager.Play("UI-ButtonDown");
		}

		private void InputSwapBanner(MappingLookup lookup1, MappingLookup lookup2)
		{
			PopupBanner.OpenGeneric(TextManager.Get("UI_Settings_Remap_Swap"), TextManager.GetSub("UI_Settings_Remap_SwapDetail", TextManager.Get("UI_Mapping_" + lookup1), TextManager.Get("UI_Mapping_" + lookup2)), 3, PopupBanner.GenericTypes.Blue, true);
		}

		private void InputErrorBanner(string key)
		{
		}

		/// <summary>
		/// Walks the whole tree below the given element. Any row already bound to the new input
		/// takes over the value being replaced in this row, so no two controls end up sharing it.
		/// This must run before this row's binding is written, while it still holds the old value.
		/// </summary>
		private void SwapIdenticalMappings(UIElementBase element, Keys? key, Buttons? button)
		{
			foreach (var child in element.children)
			{
				if (child is UIRemapper remapper)
				{
					if (key != null)
					{
						if (remapper.binding.mappedkey == key)
							remapper.binding.mappedkey = remappingAlt ? binding.alternativeMappedKey : binding.mappedkey;

						if (remapper.binding.alternativeMappedKey == key)
							remapper.binding.alternativeMappedKey = remappingAlt ? binding.alternativeMappedKey : binding.mappedkey;
					}

					if (button != null)
					{
						if (remapper.binding.mappedButton == button)
							remapper.binding.mappedButton = remappingAlt ? binding.alternativeMappedButton : binding.mappedButton;

						if (remapper.binding.alternativeMappedButton == button)
							remapper.binding.alternativeMappedButton = remappingAlt ? binding.alternativeMappedButton : binding.mappedButton;
					}
				}

				SwapIdenticalMappings(child, key, button);
			}
		}

		public void Set(Keys value)
		{
			// Keys.None is never stored, and a key already in either slot of this control is
			// ignored; both cases just end remapping.
			if (value != binding.mappedkey && value != binding.alternativeMappedKey && value != Keys.None)
			{
				// Starts from the grandparent so rows under sibling panels are swapped too.
				SwapIdenticalMappings(originalParent.Parent, value, null);

				if (remappingAlt)
					binding.alternativeMappedKey = value;
				else
					binding.mappedkey = value;

				// Refreshing the snapshot here keeps Update from shaking this row for a change it
				// made itself.
				lastKnownButton = binding.mappedButton;
				lastKnownAltButton = binding.alternativeMappedButton;
				lastKnownKey = binding.mappedkey;
				lastKnownAltKey = binding.alternativeMappedKey;
				GameStatePlayGame.keybindings.SaveMappings();
			}

			StopRemapping();
		}

		/// <summary>
		/// A null value is saved as Buttons.None. Unlike keys, None is not rejected, as long as it
		/// differs from both slots.
		/// </summary>
		public void Set(Buttons? value)
		{
			if (value == null)
				value = Buttons.None;

			if (value != binding.mappedButton && value != binding.alternativeMappedButton)
			{
				SwapIdenticalMappings(originalParent.Parent, null, value);

				if (remappingAlt)
					binding.alternativeMappedButton = value.Value;
				else
					binding.mappedButton = value.Value;

				lastKnownButton = binding.mappedButton;
				lastKnownAltButton = binding.alternativeMappedButton;
				lastKnownKey = binding.mappedkey;
				lastKnownAltKey = binding.alternativeMappedKey;

				// Alt-use always follows the game speed buttons, both main and alternative.
				if (binding.lookup == MappingLookup.GAME_SPEED_CHANGE)
				{
					GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_ALT_USE].mappedButton = binding.mappedButton;
					GameStatePlayGame.keybindings.BindingLookup[MappingLookup.GAME_ALT_USE].alternativeMappedButton = binding.alternativeMappedButton;
				}

				GameStatePlayGame.keybindings.SaveMappings();
			}

			StopRemapping();
		}

		private void StopRemapping()
		{
			originalParent.Root.ClearCornerControlHints();
			if (selectedLabelAlt != null)
				selectedLabelAlt.Visible = true;

			countdown.SetText("");
			Manager.RequestCloseRoot();
		}

		/// <summary>
		/// Does nothing while already remapping, because the row is then parented to the temporary
		/// root.
		/// </summary>
		private void Begin(bool alt)
		{
			if (Parent != originalParent)
				return;

			remappingAlt = alt;
			// 360 frames, which at 60 frames per second is a 6-second window.
			countdownTimer = 60 * 6;
			var newRoot = Manager.AddNewRoot(false, false, true);
			newRoot.SetCloseAnimation(AnimationTypes.Fold);
			newRoot.FadeBackgroundSpeed = 0.1f;
			// Copies the on-screen position into the offset so the row stays in place after moving
			// to the new root; AfterClose puts back the original offset and parent.
			Offset.Location = Position.Location;
			SetParent(newRoot);
			UpdatePosition(true);
			newRoot.AfterClose += () =>
					{
						SetParent(originalParent, true);
						Offset.Location = OriginalOffset.Location;
						UpdatePosition(true);
					};
		}

		protected override void Update()
		{
			selectedLabel.SetText(forGamepad ? StringCache.GetButtonForFont(binding.mappedButton) : StringCache.GetKeyIcon(binding.mappedkey));
			selectedLabelAlt?.SetText(forGamepad ? StringCache.GetButtonForFont(binding.alternativeMappedButton) : StringCache.GetKeyIcon(binding.alternativeMappedKey));

			if (lastKnownButton != binding.mappedButton || lastKnownKey != binding.mappedkey)
			{
				lastKnownButton = binding.mappedButton;
				lastKnownKey = binding.mappedkey;
				threeSlice.Shake(1);
			}

			if (lastKnownAltButton != binding.alternativeMappedButton || lastKnownAltKey != binding.alternativeMappedKey)
			{
				lastKnownAltButton = binding.alternativeMappedButton;
				lastKnownAltKey = binding.alternativeMappedKey;
				threeSliceAlt?.Shake(1);
			}

			// While remapping, clicks on the slots are ignored so a mouse button cannot restart
			// capture.
			pressable.Enabled = Parent == originalParent;
			pressableR.Enabled = Parent == originalParent;
			if (pressableAlt != null) pressableAlt.Enabled = Parent == originalParent;
			if (pressableAltR != null) pressableAltR.Enabled = Parent == originalParent;

			if (Parent != originalParent)
			{
				countdownTimer--;
				// Whole seconds left, such as 359 / 60 = 5.
				countdown.SetText(StringCache.Get(countdownTimer / 60));
				
				if (countdownTimer <= 0)
					StopRemapping();
				else
				{
					if (remappingAlt)
					{
						threeSliceAlt.SetSprite("off");
						selectedLabelAlt.Offset.Y = 0;
						// Blinks the slot being remapped: visible for 15 of every 20 frames.
						selectedLabelAlt.Visible = Root.Frames % 20 < 15;
					}
					else
					{
						threeSlice.SetSprite("off");
						selectedLabel.Offset.Y = 0;
						selectedLabel.Visible = Root.Frames % 20 < 15;
					}

					if (forGamepad)
					{
						foreach (Buttons button in Enum.GetValues(typeof(Buttons)))
						{
							if (BaseGame.IsThumbstickDirection(button))
								continue;

							if (BaseGame.IsButtonDown(button))
							{
								lastButtonPressed = button;
								// Once input is seen, at least one second is left so the release
								// can still be caught.
								countdownTimer = Math.Max(60, countdownTimer); // 1 second
								break;
							}
						}

						// The first button held down is recorded, and the binding is saved only
						// when that button completes a press, so holding it does not bind early.
						if (lastButtonPressed != null && BaseGame.WasButtonPressed(lastButtonPressed.Value))
						{
							Set(lastButtonPressed.Value);
							return;
						}
					}
					else
					{
						if (BaseGame.GetPressedKeys().Length > 0)
						{
							// Only the first of several held keys is used.
							lastKeyPressed = BaseGame.GetPressedKeys()[0];
							countdownTimer = Math.Max(60, countdownTimer); // 1 second
						}

						if (BaseGame.WasKeyPressed(lastKeyPressed, false) && lastKeyPressed != Keys.None)
						{
							Set(lastKeyPressed);
							return;
						}
					}
				}
			}
			else
			{
				lastKeyPressed = 0;
				lastButtonPressed = null;
				selectedLabel.Offset.Y = 0;
				selectedLabel.Visible = true;

				// Whichever of the left- and right-click states ranks highest decides how the slot
				// looks.
				var state = (UIFeature_Pressable.States)Math.Max((int)pressable.State, (int)pressableR.State);

				switch (state)
				{
					case UIFeature_Pressable.States.Hover:
						threeSlice.SetSprite("off_hover");
						label.OverrideInnerColor = Color.Yellow;
						selectedLabel.OverrideInnerColor = Color.Yellow;
						break;

					case UIFeature_Pressable.States.Press:
						threeSlice.SetSprite("off_press");
						selectedLabel.Offset.Y = 1;
						break;

					default:
						threeSlice.SetSprite("off");
						label.OverrideInnerColor = null;
						selectedLabel.OverrideInnerColor = null;
						break;
				}

				// The alternative slot only takes the hover or press look when the main slot has
				// none.
				if (state == UIFeature_Pressable.States.None && pressableAlt != null)
				{
					state = (UIFeature_Pressable.States)Math.Max((int)pressableAlt.State, (int)pressableAltR.State);

					switch (state)
					{
						case UIFeature_Pressable.States.Hover:
							threeSliceAlt.SetSprite("off_hover");
							label.OverrideInnerColor = Color.Yellow;
							selectedLabelAlt.OverrideInnerColor = Color.Yellow;
							break;

						case UIFeature_Pressable.States.Press:
							threeSliceAlt.SetSprite("off_press");
							selectedLabelAlt.Offset.Y = 1;
							break;

						default:
							threeSliceAlt.SetSprite("off");
							label.OverrideInnerColor = null;
							selectedLabelAlt.OverrideInnerColor = null;
							break;
					}
				}
			}
		}
	}
}
