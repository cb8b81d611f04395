/*
 * Builds modal pop-up boxes on a UI root: a nine-slice background holding one content element (a
 * text label or an element the caller supplies), plus optional control-hint buttons anchored at
 * the root's bottom centre. Each constructor builds the background first, then attaches the
 * content and adds buttons. It starts a drop animation only if the root is not already animating,
 * and ends with SetBackgroundSize, which sizes the background from the content and moves the
 * root's central hint offset to sit under the box. Static factories create a root through the UI
 * manager singleton and assemble common boxes, and every Update widens the content to span the
 * buttons.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using static MonoProtoFramework.NewUI.UILabel;

namespace TopDownEditor.NewUI {
	/// <summary>
	/// PopUpBoxPrefab is a class that handles creating and displaying prefab UI elements in pop-up boxes.
	/// </summary>
	class PopUpBoxPrefab : UIElementBase {
		/// <summary>
		/// Nine-slice frame created in InitBackground; content and banners are parented to it, so
		/// it must exist before any content is built.
		/// </summary>
		UINineSlice backgroundElement;
		/// <summary>
		/// The element whose rendered or offset size drives SetBackgroundSize; every constructor
		/// assigns it.
		/// </summary>
		UIElementBase contentElement;
		/// <summary>
		/// Extra vertical shift added to the root's central hint offset in SetBackgroundSize;
		/// PopUpTextInput sets it to the same -32 it moves the box by.
		/// </summary>
		public int CentralControlHintOffset;

		/// <summary>
		/// Stays null until the first AddButton; SetBackgroundSize and ConfigureButtons treat null
		/// as having no buttons.
		/// </summary>
		List<UI_ControlHint> controlHints;
		public List<UI_ControlHint> ControlHints { get { return controlHints; } }

		/// <summary>
		/// Reports the background's height, not this element's own offset.
		/// </summary>
		public int ElementHeight {
			get { return backgroundElement.Offset.Height; }
		}
		/// <summary>
		/// Constructor for text only UI elements.
		/// </summary>
		public PopUpBoxPrefab(UIElementBase parent, string key, UIRoot.ClickOutsideActions clickOutside = UIRoot.ClickOutsideActions.Close, bool dimLowerRoots = true, UINineSlice.Types type = UINineSlice.Types.Message_Generic, int width = 320, string substitute = null, string substitute2 = null) : base(parent, false) {
			IgnoreMouseover = true;
			InitBackground(clickOutside, type);

			// With no substitute the key is looked up directly; otherwise a random entry from the
			// key's group is used, with up to two substitutions.
			string text =substitute == null ? TextManager.Get(key) : TextManager.GiveMeRandomTextFromGroupWithSubstitution(key, substitute, substitute2);
			// Height 0 leaves the label to size itself from its text; the 4 px top offset sits it
			// below the frame edge.
			contentElement = new UILabel(backgroundElement, text, new Rectangle(0, 4, width, 0), TextHAlignments.Center).Align(Aligns.Center);
			
			if (!Root.Animating) {
				AnimateIn(AnimationTypes.Drop, 2);
			}
			Root.DimLowerRoots = dimLowerRoots;
			SetBackgroundSize();
		}

		/// <summary>
		/// Constructor for simple message popups with one response button and text.
		/// </summary>
		public PopUpBoxPrefab(UIElementBase parent, string key, string buttonKey, Action buttonAction, string buttonKey2 = null, Action buttonAction2 = null, UIRoot.ClickOutsideActions clickOutside = UIRoot.ClickOutsideActions.Close, bool dimLowerRoots = true, UINineSlice.Types type = UINineSlice.Types.Message_Generic, string substitute = null, string substitute2 = null) : base(parent, false) {
			IgnoreMouseover = true;
			InitBackground(clickOutside, type);
			// The label is laid out at a fixed 320 px wide and left-aligned.
			UILabel label = new UILabel(backgroundElement, substitute == null ? TextManager.Get(key) : TextManager.GiveMeRandomTextFromGroupWithSubstitution(key, substitute, substitute2), new Rectangle(0, 4, 320, 0), TextHAlignments.Left);
			contentElement = label;
			// Text that renders narrower than 320 shrinks the label to fit, e.g. 200 px of text
			// gives an offset width of 200.
			if (label.RenderedWidth < 320) {
				label.Offset.Width = label.RenderedWidth;
			}
			// A null first button key means no buttons at all, even if a second key is given.
			if (buttonKey != null) {
				InitButtons(buttonKey, buttonAction, buttonKey2, buttonAction2);
			}
			if (!Root.Animating) {
				AnimateIn(AnimationTypes.Drop, 2);
			}
			Root.DimLowerRoots = dimLowerRoots;
			SetBackgroundSize();
		}
		/// <summary>
		/// The box starts as wide as the content plus 16 and as tall as the content; the content is
		/// then moved under the background.
		/// </summary>
		public PopUpBoxPrefab(UIElementBase parent, UIElementBase content, string buttonKey, Action buttonAction, string buttonKey2 = null, Action buttonAction2 = null, UIRoot.ClickOutsideActions clickOutside = UIRoot.ClickOutsideActions.Close, bool dimLowerRoots = true, UINineSlice.Types type = UINineSlice.Types.Message_Generic, string buttonSubstitute = null) : base(parent, new Rectangle(0, 0, content.Offset.Width + 16, content.Offset.Height), false) {
			Align(Aligns.CenterScreen);
			IgnoreMouseover = true;
			InitBackground(clickOutside, type);
			content.Align(Aligns.Center).SetParent(backgroundElement, false);
			contentElement = content;

			if (buttonKey != null) {
				InitButtons(buttonKey, buttonAction, buttonKey2, buttonAction2, buttonSubstitute);
			}
			if (!Root.Animating) {
				AnimateIn(AnimationTypes.Drop, 2);
			}
			// Lays out the root again after the content was reparented, before sizing reads its
			// offsets.
			Root.UpdatePosition(true);
			Root.DimLowerRoots = dimLowerRoots;
			SetBackgroundSize();
		}

		/// <summary>
		/// Sets how the root reacts to clicks outside it and builds a centred 32x32 background with
		/// 8 px padding; the real size comes later from SetBackgroundSize.
		/// </summary>
		void InitBackground(UIRoot.ClickOutsideActions clickOutside, UINineSlice.Types type) {
			Root.ClickOutsideAction = clickOutside;
			backgroundElement = new UINineSlice(this, type, new Rectangle(0, 0, 32, 32));
			backgroundElement.HAlign = HAligns.Center;
			backgroundElement.VAlign = VAligns.Center;
			backgroundElement.AddShadow();
			backgroundElement.Padding = 8;
		}
		/// <summary>
		/// Here left holds the content height and right its width. Width is max(180, width + 32);
		/// height is the content height plus twice the padding, plus 16 if any hint exists. E.g. a
		/// 100x40 label with one hint gives 180x72; on a 360 px root the hint offset becomes -180 +
		/// 36 + 11 + background Y + CentralControlHintOffset.
		/// </summary>
		void SetBackgroundSize() {
			int left = 0;
			int right = 0;
			UILabel label = contentElement as UILabel;
			if (label != null) {
				right = label.RenderedWidth;
				left = label.RenderedHeight;
			}
			else {
				right = contentElement.Offset.Width;
				left = contentElement.Offset.Height;
			}
			backgroundElement.Offset.Width = Math.Max(180, right + 32);
			left = left + (backgroundElement.Padding * 2);
			if (controlHints?.Count > 0) {
				left += 16;
			}
			backgroundElement.Offset.Height = left;
			Root.CentralBottomControlHintOffset = ((Root.Offset.Height / -2) + (backgroundElement.Offset.Height / 2)) + 11 + backgroundElement.Offset.Y + CentralControlHintOffset;
		}
		void InitButtons(string buttonKey, Action buttonAction, string buttonKey2 = null, Action buttonAction2 = null, string button1Substitute = null) {
			if (buttonKey != null) {
				// The first button's width is 32 plus the measured width of the key string itself
				// in the pixel font.
				float widthCalc = 32 + GlobalFonts.CleanPixelFont.MeasureString(buttonKey).X;
				AddButton(buttonKey, buttonAction, UIManagerBase.Actions.UI_SHOULDERLEFT, (int)widthCalc, substitute: button1Substitute);
			}
			if (buttonKey2 != null) {
				// The second button keeps AddButton's default width of 96.
				AddButton(buttonKey2, buttonAction2, UIManagerBase.Actions.UI_SHOULDERRIGHT);
			}
		}
		/// <summary>
		/// Replaces the background's location; the hint offset that depends on its Y only changes
		/// on a later SetBackgroundSize, such as from AddButton.
		/// </summary>
		public PopUpBoxPrefab OffsetBox(Point offset) {
			backgroundElement.Offset.Location = offset;
			return this;
		}
		#region -- Update --
		protected override void Update() {
			base.Update();
			// Runs every frame after the base update, so the content width keeps tracking the
			// hints' current positions.
			ConfigureButtons();
		}
		#endregion
		#region -- Hints and Buttons --
		/// <summary>
		/// Hints are attached to the root at its bottom-centre corner, not to this box. A null
		/// action makes the hint close the root; autoClose adds a close request after the action.
		/// </summary>
		public UI_ControlHint AddButton(string key, Action action, UIManagerBase.Actions mapping = UIManagerBase.Actions.UI_SHOULDERLEFT, int width = 96, bool autoClose = false, Keys? specificKey = null, string substitute = null, Buttons? specificButton = null) {
			if (controlHints == null) {
				controlHints = new List<UI_ControlHint>();
			}
			// Sizing and layout before the hint is created, then sizing again after it is added,
			// so the extra 16 px hint row is counted.
			SetBackgroundSize();
			Root.UpdatePosition(true);
			UI_ControlHint controlHint = new UI_ControlHint(Root, UIRoot.Corners.BottomCenter, key, mapping, specificButton, false, false, specificKey: specificKey, substitute: substitute);
			if (action != null) {
				controlHint.Activated += action;
			}
			else controlHint.Activated += Manager.RequestCloseRoot;
			if (autoClose) {
				controlHint.Activated += Manager.RequestCloseRoot;
			}
			controlHints.Add(controlHint);
			SetBackgroundSize();
			return (controlHint);
		}
		/// <summary>
		/// Because the close request is subscribed after the extra action, the extra action runs
		/// first.
		/// </summary>
		public PopUpBoxPrefab AddCancelButton(string key = "UI_Cancel", Action cancelButtonAdditionalAction = null) {
			AddButton(key, cancelButtonAdditionalAction, UIManagerBase.Actions.UI_SHOULDERRIGHT, autoClose: true);
			return (this);
		}
		/// <summary>
		/// Measures the horizontal span of all hints, from the smallest X to the largest Right
		/// edge. If the content is narrower than that span plus 16, it is set to the span plus 6,
		/// e.g. hints from 100 to 300 with 150 px content give 206.
		/// </summary>
		void ConfigureButtons() {
			if (controlHints?.Count > 0) {
				int lowestX = int.MaxValue;
				int rightestX = 0;

				foreach (UI_ControlHint controlHint in controlHints) {
					lowestX = Math.Min(controlHint.Position.X, lowestX);
					rightestX = Math.Max(controlHint.Position.Right, rightestX);
				}
				int width = rightestX - lowestX;
				if (contentElement.Offset.Width < width + 16) {
					contentElement.Offset.Width = width + 6;
				}
			}
		}
		#endregion

		#region -- Generic Messages --
		/// <summary>
		/// A red, warning pop-up that appears when you fail at something.
		/// </summary>
		public static PopUpBoxPrefab FailBox(string titleKey, string textKey, string sub = null, bool closeAllRootsOnEnd = true) {
			// Uses a new root with the fail border and a 240 px label.
			UIRoot root = UIManagerBase.Instance.AddNewRoot();
			PopUpBoxPrefab popUpBox = new PopUpBoxPrefab(root, textKey, clickOutside: UIRoot.ClickOutsideActions.Close, type: UINineSlice.Types.FailBorder, width: 240, substitute: sub);
			// Depending on closeAllRootsOnEnd, the close button clears every root or only the
			// current one.
			popUpBox.AddButton("UI_Close", () => {
				if (closeAllRootsOnEnd) {
					UIManagerBase.Instance.RequestCloseAllRoots();
				}
				else UIManagerBase.Instance.RequestCloseRoot();
			});
			// Moves the text 4 px lower, below the title banner drawn across the top edge.
			popUpBox.contentElement.Offset.Y += 4;
			// An update pass runs before the banner is built, because the banner reads the
			// background's width.
			popUpBox.Update(UIManagerBase.Instance.Game);
			// The banner is 14 px wider than the background, 16 px above centre, and is excluded
			// from size and position calculations.
			new ThreeSlice(popUpBox.backgroundElement, "UI/ThreeSlice", "fail_banner", new Point(0, -16), popUpBox.backgroundElement.Offset.Width + 14, TextManager.Get(titleKey), 0, false, false, TextStyleEnum.Warning) { IgnoreSizeAndPosition = true }.Align(Aligns.Center).Align(Aligns.Center);
			return popUpBox;
		}
		public static PopUpBoxPrefab PopUpSimpleText(string key, string buttonKey = null, Action buttonAction = null, int offsetY = 0, UIRoot.ClickOutsideActions clickOutside = UIRoot.ClickOutsideActions.Close, int width = 180, string substitute = null, string substitute2 = null, bool delayIfSecondRoot = true, string buttonSub = null) {
			PopUpBoxPrefab popUpBox = new PopUpBoxPrefab(UIManagerBase.Instance.AddNewRoot(), key, clickOutside: clickOutside, width: width, substitute: substitute, substitute2: substitute2).OffsetBox(new Point(0, offsetY));
			// Without a button, any input closes the root and the text is re-centred.
			if (buttonKey == null) {
				popUpBox.Root.CloseOnAnyInput();
				(popUpBox.contentElement as UILabel).TextHAlignment = TextHAlignments.Center;
				popUpBox.contentElement.Align(Aligns.Center);
			}
			else {
				popUpBox.AddButton(buttonKey, buttonAction, UIManagerBase.Actions.UI_SHOULDERLEFT, substitute: buttonSub);
			}
			// Keeps a height of at least 40 px even for one-line text.
			if (popUpBox.backgroundElement.Offset.Height < 40) {
				popUpBox.backgroundElement.Offset.Height = 40; // min of two button heights
			}
			return (popUpBox);
		}
		public static PopUpBoxPrefab PopUpNumberInput(string text, int min, int max, string button, Action<int> buttonAction, UIRoot.ClickOutsideActions clickOutside = UIRoot.ClickOutsideActions.Close, bool afterOtherRootsClose = false, bool displayPlayerBrass = false, int defaultValue = 0) {
			int width = 180;
			// A parentless 180x32 container that the constructor later reparents under the
			// background.
			UIElementBase content = new UIEmpty(null, new Rectangle(0, 0, width, 32)).Align(Aligns.Center);
			UILabel label = new UILabel(content, text, new Rectangle(0, 0, content.Offset.Width, 0), TextHAlignments.Left, style: TextStyleEnum.Dark).Align(Aligns.Center) as UILabel;
			// The number input starts just below the label's rendered text; the container then
			// grows to the input's bottom edge.
			UINumberInput number = new UINumberInput(content, 0, label.RenderedHeight, min, max, true, defaultvalue: defaultValue).Align(Aligns.Center) as UINumberInput;
			content.Offset.Height = number.Offset.Bottom;
			// afterOtherRootsClose picks a root that appears once current roots are cleared. The
			// button reads the number only when pressed, then closes the root.
			PopUpBoxPrefab popUpBox = new PopUpBoxPrefab((afterOtherRootsClose? UIManagerBase.Instance.AddNewRootAfterCurrentRootsCleared() : UIManagerBase.Instance.AddNewRoot()), content, button, () => {
				buttonAction.Invoke(number.Value());
				UIManagerBase.Instance.RequestCloseRoot();
			}, clickOutside: clickOutside);
			popUpBox.UpdatePosition(true);
			if (displayPlayerBrass) {
				popUpBox.DisplayPlayerBrass();
			}
			return popUpBox;
		}
		public void DisplayPlayerBrass() {
			BrassDisplay.CreateNormalPosition(Root);
		}
		public static PopUpBoxPrefab PopUpTextInput(string text, string defaultName, ScriptSimBase sim, int width, string button, Action<string> buttonAction, bool canCancel = false, UIRoot.ClickOutsideActions clickOutside = UIRoot.ClickOutsideActions.Close, bool afterCurrentRootsClose = false) {
			UIRoot root = afterCurrentRootsClose ? UIManagerBase.Instance.AddNewRootAfterCurrentRootsCleared() : UIManagerBase.Instance.AddNewRoot();
			root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
			// The box is raised by 32 px, and the same -32 is passed to CentralControlHintOffset
			// so its hints move with it.
			int height = -32;
			// An invisible frame serves as the content; its height is set below once the label and
			// input are placed.
			UINineSlice background = new UINineSlice(null, UINineSlice.Types.Invisible, new Rectangle(0, 0, width, 0));
			UITextInputFull input = new UITextInputFull(background, null, defaultName, 8, 0, width - 16, 1);
			// The null button key makes the constructor add no buttons; both are added here with
			// specific keys.
			PopUpBoxPrefab box = new PopUpBoxPrefab(root, background, null, null, clickOutside: clickOutside);
			box.Offset.Y += height;
			// Confirm runs the callback only for valid input and then closes the root; invalid
			// input shakes the root. It is bound to Enter and the UI_ALT button.
			box.AddButton(button, () => {
				if (input.ValidInput()) {
					buttonAction(input.Text);
					UIManagerBase.Instance.RequestCloseRoot();
				}
				else {
					root.Shake();
				}
			}, UIManagerBase.Actions.Select, specificKey: Keys.Enter, specificButton: GameStatePlayGame.keybindings.GetButton(MappingLookup.UI_ALT));
			if (canCancel) {
				// Cancel is bound to Escape and the UI_CANCEL button.
				box.AddButton("UI_Cancel", root.Manager.RequestCloseRoot, UIManagerBase.Actions.Select, specificKey: Keys.Escape, specificButton: GameStatePlayGame.keybindings.GetButton(MappingLookup.UI_CANCEL));
			}
			// Without a sim the label starts at y 16; with a sim, the sim sits at 24 and the label
			// at 48.
			int offset = 16;
			if (sim != null) {
				offset = 24;
				new UISim(background, sim, new Point(0, offset)).Align(Aligns.Center);
				offset += 24;
			}
			UILabel label = new UILabel(background, text, new Rectangle(8, offset, background.Offset.Width - 16, 0), UILabel.TextHAlignments.Center, style: TextStyleEnum.Dark);
			input.Offset.Y = label.Offset.Y + label.RenderedHeight;
			// Content height is the input's Y plus 8 plus twice the padding; SetBackgroundSize
			// then adds the padding again.
			box.contentElement.Offset.Height = (input.Offset.Y + 8) + (box.backgroundElement.Padding * 2);
			box.CentralControlHintOffset = height;
			box.SetBackgroundSize();
			return (box);
		}
		/// <summary>
		/// Yes sets AutoClose on the given root and closes the current root; no only closes the
		/// current root.
		/// </summary>
		public static PopUpBoxPrefab ExitConfirmation(string key, string yesButton, string noButton, UIRoot root) {
			PopUpBoxPrefab popUpBox = new PopUpBoxPrefab(UIManagerBase.Instance.AddNewRoot(), key, yesButton, () => {
				root.AutoClose = true;
				UIManagerBase.Instance.RequestCloseRoot();
			}, noButton, UIManagerBase.Instance.RequestCloseRoot);
			return popUpBox;
		}

		public static PopUpBoxPrefab PopUpScrollingText(string text, string button = null, Action closeAction = null, UIRoot.ClickOutsideActions clickOutside = UIRoot.ClickOutsideActions.CloseAllRoots, int width = 320, int height = 256, bool spaceParagraphs = false, string buttonSubstitute = null) {
			if (button == null) {
				button = "UI_OK";
			}
			// The text box is inset 4 px inside a background of the requested size.
			UINineSlice backgroundNineSlice = new UINineSlice(null, UINineSlice.Types.TextBox, new Rectangle(0, 0, width, height));
			UIScrollableBox scrollingText = new UIScrollableBox(backgroundNineSlice, new Rectangle(4, 4, backgroundNineSlice.Offset.Width - 6, backgroundNineSlice.Offset.Height - 8));
			UILabel textLabel = new UILabel(scrollingText, text, new Rectangle(0, 0, scrollingText.Content.WidthSubPadding, 0), UILabel.TextHAlignments.Left) { SpaceParagraphs = spaceParagraphs };
			// The box shrinks to the text height plus 16, capped at height: 100 px of text gives
			// 116, while 400 px stays at 256 and scrolls.
			backgroundNineSlice.Offset.Height = Math.Min(textLabel.RenderedHeight + 16, height);
			scrollingText.Offset.Height = backgroundNineSlice.Offset.Height - 8;
			UIRoot closeRoot = UIManagerBase.Instance.AddNewRoot();		
			// With no closeAction, the button simply closes the root.
			return new PopUpBoxPrefab(closeRoot, backgroundNineSlice, button, closeAction == null ? UIManagerBase.Instance.RequestCloseRoot: closeAction, clickOutside: clickOutside, buttonSubstitute: buttonSubstitute).Align(Aligns.CenterScreen) as PopUpBoxPrefab;
		}
		#endregion
	}
}
