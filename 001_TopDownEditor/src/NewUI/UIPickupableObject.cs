/*
 * Shows one inventory item as a UI slot: its icon, a number label, up to five star sprites, an
 * optional cooldown pie and an optional experience bar, and it can respond to presses. Assigning
 * PickupableObject refreshes the star count, the remembered experience and the tooltip text.
 * Update runs each frame to count down the pressed look, ease the star spread, lay the stars out
 * on an arc, refresh the label, advance any fly-to-target motion and run the experience and
 * cooldown overlays. DrawUnique and LateDraw both funnel into Draw, and DrawLate picks which of
 * them actually draws.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics;

namespace TopDownEditor.NewUI {
	[DebuggerDisplay ("UIPickupObject: {PickupableObject.Name} {PickupableObject.StarRating}* x {PickupableObject.Count}")]
	class UIPickupableObject : UIElementBase {

		/// <summary>
		/// The bool passed in is the inRing value captured by the constructor that built the slot.
		/// </summary>
		public delegate bool ClickAction (UIPickupableObject obj, bool clickedInRing);
		/// <summary>
		/// Init acts only on Pressable; any other value leaves the slot without a press feature.
		/// </summary>
		public enum Features {
			None,
			Pressable,
			LeftAndRightPressable,
		}
		/// <summary>
		/// Amount, Highlight and Overlay equal Quantity, so every switch case on Quantity covers
		/// them too.
		/// </summary>
		public enum NumberModes {
			None,
			Quantity,
			Cost,
			TaskLimit,

			Amount = Quantity,
			Highlight = Quantity,
			Overlay = Quantity,
		}
		/// <summary>Width of a full-size slot, the cell size of the grids that hold them.</summary>
		public const int PickupSize = 42;
		/// <summary>
		/// Resting spread of collapsed stars; Update eases back toward it and swaps to dot frames
		/// once within 0.01 of it.
		/// </summary>
		private const float MINIMUM_STAR_SPREAD = 0.5f;
		private enum StarFrames {
			None,
			Dot,
			Star,
		}
		public Tooltip Tooltip;
		/// <summary>
		/// Frame currently shown by all five stars, changed only through SetStarSprites.
		/// </summary>
		StarFrames starFrame;

		public NumberModes DrawQuantity { get; set; } = NumberModes.Quantity;
		// if set these will take over
		public TextStyleEnum? OverrideQuantityTextStyle = null;
		public Point OverrideQuantityOffset = Point.Zero;

		bool drawStars = true;
		public bool ShowCooldown { get; set; }
		public bool TrackExperience { get; set; }
		public int TrackExperienceXOffset { get; set; }
		PickupableObject pickupableObject;
		/// <summary>
		/// The experience bar only appears when CurrentXP differs from this, so the setter primes
		/// it to stop a newly assigned item from popping the bar.
		/// </summary>
		int lastKnownExperience = 0;
		/// <summary>
		/// Frames left before the experience bar animates out; reset to 300 on each XP change.
		/// </summary>
		int experienceBarTimer = 0;
		UISprite experienceBack;
		ThreeSlice experienceBar;
		public PickupableObject PickupableObject {
			get => pickupableObject;
			// Acts only when the reference changes; assigning null clears the tooltip text and
			// hides the stars.
			set {
				if (pickupableObject != value) {
					pickupableObject = value;
					ConfigureStarRating ();
					// pickup objects will need this
					if (value != null && pickupableObject.GetToolLevel () != null)
						lastKnownExperience = pickupableObject.GetToolLevel ().CurrentXP;
					if (Tooltip != null) {
						Tooltip.SetText (pickupableObject == null ? "" : pickupableObject.DisplayName);
					}
				}
			}
		}
		/// <summary>
		/// Needs an item to be set, since both its UniqueID and its StarRating are read to find the
		/// matching inventory entry.
		/// </summary>
		public PickupableObject PickupableFromInventory () => GameStatePlayGame.player.Inventory.GetItemIfPresent (pickupableObject.UniqueID, pickupableObject.StarRating);
		List<UISprite> starSprites;
		UISprite cooldown;
		int starRating = 0;
		UILabel quantityLabel;
		public int TaskLimit { get; set; }
		public bool LockLabelColorToWhite {
			set => quantityLabel.LockColorToWhite = value;
		}
		/// <summary>
		/// When set, it is multiplied component-wise with the incoming draw colour, e.g. (1, 0.5,
		/// 0.5, 1) over white gives (1, 0.5, 0.5, 1).
		/// </summary>
		public Nullable<Color> Color { get; set; }
		public bool Flashing { get; set; }
		bool goToTargetOffset;
		public bool GoingToTargetOffset => goToTargetOffset;
		Point targetOffsetEnd;
		public bool MotionBlur { get; set; }
		public new bool DrawLate { get => base.DrawLate; set => base.DrawLate = value; }
		public bool DrawStars {
			get => drawStars;
			set {
				drawStars = value;
				ConfigureStarRating ();
			}
		}
		public bool OverrideGrayscale { get; set; }
		// Number means count here, and not displayed quantity
		public int Quantity => pickupableObject != null ? pickupableObject.Count : 0;
		public int Cost => pickupableObject != null ? pickupableObject.GetCost (null) : 0;
		/// <summary>
		/// With Count 0 the slot is grayed in Quantity or Cost mode, but not in TaskLimit mode
		/// unless there is no item or OverrideGrayscale is set.
		/// </summary>
		public bool Grayscale => OverrideGrayscale || pickupableObject == null || (DrawQuantity != NumberModes.TaskLimit && !(PickupableObject.Count > 0));
		public UIFeature_Pressable Pressable { get; private set; }
		/// <summary>
		/// targetOffsetEnd starts at Point.Zero, so before any GoToOffset call this is true only
		/// for a slot sitting at the origin.
		/// </summary>
		public bool AtTargetLocation => targetOffsetEnd == Offset.Location;
		/// <summary>
		/// Frames still to show the pressed look; Update lowers it by one each frame.
		/// </summary>
		int pressDown;
		bool miniVersion;


		/// <summary>
		/// A full slot is 42x44 and a mini one 12x12; Features.None means this overload never
		/// builds a press feature.
		/// </summary>
		public UIPickupableObject (UIElementBase parent, PickupableObject pickupableObject, bool miniVersion = false, bool inItemRing = false) : base (parent, new Rectangle (0, 0, miniVersion ? 12 : 42, miniVersion ? 12 : 44)) {
			this.miniVersion = miniVersion;
			Init (pickupableObject, Features.None, null, inItemRing);
		}
		public UIPickupableObject (UIElementBase parent, PickupableObject pickupableObject, Features feature, ClickAction action, bool miniVersion = false) : base (parent, new Rectangle (0, 0, miniVersion ? 12 : 42, miniVersion ? 12 : 44)) {
			this.miniVersion = miniVersion;
			Init (pickupableObject, feature, action, false);
		}
		public UIPickupableObject (UIElementBase parent, PickupableObject pickupableObject, Features feature, ClickAction action, Point offset, bool miniVersion = false) : base (parent, new Rectangle (offset, new Point (miniVersion ? 12 : 42, miniVersion ? 12 : 44))) {
			this.miniVersion = miniVersion;
			Init (pickupableObject, feature, action, false);
		}
		bool doNotExpandSize;
		/// <summary>
		/// Halves a full slot to 21x22; afterwards Draw skips the half-size centring, the label
		/// moves to (6, 12) and the stars rise 8 pixels. Mini slots ignore it.
		/// </summary>
		public UIPickupableObject DoNotExpandSize () {
			if (miniVersion)
				return this;
			doNotExpandSize = true;
			SetSizeAndOriginalSize (new Point (21, 22));
			return this;
		}
		/// <summary>
		/// The setter skips a null item because it equals the default field, so ConfigureStarRating
		/// is called directly to make sure the star sprites exist, and UpdateQuantityLabel builds
		/// the label.
		/// </summary>
		void Init (PickupableObject pickupableObject, Features feature, ClickAction action, bool inRing) {
			PickupableObject = pickupableObject;
			clickAction = action;
			ConfigureStarRating ();
			UpdateQuantityLabel ();
			inItemRing = inRing;
			if (feature == Features.Pressable) {
				Pressable = AddFeature (new UIFeature_Pressable (this)) as UIFeature_Pressable;
				Pressable.StateChanged += PressableStateChanged;
				Pressable.Clicked += () => action?.Invoke (this, inRing);
			}
			// Starting at the minimum keeps the stars collapsed; at 0 they would all share one
			// angle and sit 7 pixels lower.
			spread = MINIMUM_STAR_SPREAD;
		}
		/// <summary>
		/// Only the first call creates a tooltip; later calls keep the existing one and its
		/// activation mode.
		/// </summary>
		public void AddTooltip (bool autoActivate = false) {
			if (Tooltip == null) {
				Tooltip = new Tooltip (this, "", autoActivate);
				Tooltip.SetText (pickupableObject == null ? "" : pickupableObject.DisplayName);
			}
		}
		/// <summary>
		/// Bottle contents with a rating take precedence over the item's own rating. The five
		/// sprites are made once, and a star shows only when stars are enabled, its index is below
		/// the rating and the item has a positive UniqueID.
		/// </summary>
		public void ConfigureStarRating () {
			// run through the logic to see if it could have a star rating and if so, what.
			if (pickupableObject?.bottle?.DoesContentHaveStarRating () == true)
				starRating = pickupableObject.bottle.StarRating;
			else if (pickupableObject?.HasStarRating () == true)
				starRating = pickupableObject.StarRating;
			else
				starRating = 0;

			if (starSprites == null) {
				starSprites = new List<UISprite> (5);
				for (int i = 0; i < 5; i++) {
					starSprites.Add (new UISprite (this, "UI/Inventory/StarBar", "star_dot") { HAlign = HAligns.Center, Visible = false });
				}
				// starFrame still holds None here, so this call always goes through and sets every
				// sprite to the dot frame.
				SetStarSprites (StarFrames.Dot, true);
				// we've created the star elements... we'll use their visible as a switch for now
			}
			// then update the visible accordingly
			for (int i = 0; i < 5; i++) {
				starSprites [i].Visible = drawStars && i < starRating && PickupableObject?.UniqueID > 0;
			}
		}

		ClickAction clickAction;
		private void Clicked () {
			if (goToTargetOffset)
				return;
			clickAction (this, inItemRing);
		}
		/// <summary>
		/// Entering ActiveClicked starts the default two-frame pressed look.
		/// </summary>
		private void PressableStateChanged () {
			var state = Pressable.State;
			if (state == UIFeature_Pressable.States.ActiveClicked)
				HoldDown ();
		}
		/// <summary>
		/// Grayed slots shake as feedback; any other slot does nothing here.
		/// </summary>
		public void DownClick () {
			if (Grayscale)
				Shake ();
		}
		/// <summary>
		/// Grayed slots get no press frames, yet the child offset is still refreshed because an
		/// active press can lower it on its own.
		/// </summary>
		public void HoldDown (int frames = 2) {
			if (!Grayscale)
				pressDown = frames;
			UpdateChildOffset ();
		}
		/// <summary>
		/// Resets progress so UpdateMove starts a fresh flight from the current offset; MotionBlur
		/// stays on until arrival.
		/// </summary>
		public void GoToOffset (Point goToOffset, Vector2 initialVelocity) {
			targetOffsetLerp = 0;
			targetOffsetEnd = goToOffset;
			velocity = initialVelocity;
			goToTargetOffset = true;
			MotionBlur = true;
		}
		/// <summary>
		/// Clears any pending press so the children drop back to rest, while the label keeps
		/// updating.
		/// </summary>
		protected override void DisabledUpdate () {
			pressDown = 0;
			// always zero if disabled
			UpdateQuantityLabel ();
			UpdateChildOffset ();
		}
		/// <summary>
		/// Children shift down one pixel while pressed, and layout is recomputed only when that
		/// offset actually changes.
		/// </summary>
		void UpdateChildOffset () {
			var lastValue = OffsetChildren.Y;
			if (pressDown > 0 || Pressable?.State == UIFeature_Pressable.States.ActiveClicked)
				OffsetChildren.Y = 1;
			else
				OffsetChildren.Y = 0;
			if (lastValue != OffsetChildren.Y)
				UpdatePosition ();
		}
		protected override void ReturnFromDeeperRootB () {
		}
		float spread;
		public bool StarsMaximised { get; private set; }
		bool inItemRing;
		protected override void Update () {
			if (pressDown > 0)
				pressDown--;
			UpdateChildOffset ();
			// animate in if star drawing, and also special case
			var spreadLast = spread;
			// The gap to 1 halves each frame, 0.5, 0.75, 0.875 and so on, and after six steps
			// 0.992 passes 0.99 and snaps to 1.
			if (StarsMaximised) {
				if (spread < 1f) {
					spread += (1 - spread) * 0.5f;
					if (spread > 0.99f)
						spread = 1f;
				}
			} else {
				// Halving toward 0.5 never lands exactly, so the check below snaps it once it is
				// close enough.
				if (spread > MINIMUM_STAR_SPREAD) {
					spread += (MINIMUM_STAR_SPREAD - spread) * 0.5f;
				}
			}
			if (spread != spreadLast) {
				// Star frames collapse to dots only once nearly fully shrunk, so the swap is not
				// seen mid-animation.
				if (!StarsMaximised && starFrame == StarFrames.Star && spread <= MINIMUM_STAR_SPREAD + 0.01f) {
					spread = MINIMUM_STAR_SPREAD;
					SetStarSprites (StarFrames.Dot, true);
				}

				// Star icons scale from 0 to 10 pixels with spread, e.g. 5x5 at spread 0.5; dots
				// stay 4x4.
				foreach (var elem in starSprites) {
					if (starFrame == StarFrames.Star) {
						elem.SetWidth ((int)MathHelper.Lerp (0, 10, spread));
						elem.SetHeight ((int)MathHelper.Lerp (0, 10, spread));
					} else {
						elem.SetWidth (4);
						elem.SetHeight (4);
					}
				}
			}

			// Centres the fan on straight up: with three stars offsetHalf is -1, so indices give
			// -1, 0 and 1, times 0.65 * spread, around -PiOver2 at length 17, then lowered 17. A
			// smaller spread bunches the stars and drops them by up to 7 pixels.
			var offsetHalf = (starRating - 1) / -2f;
			for (int i = 0; i < starRating; i++) {
				Vector2 movePos = VectorMath.Move ((i + offsetHalf) * 0.65f * spread - MathHelper.PiOver2, 17) + new Vector2 (0, 17);
				movePos.Y += MathHelper.Lerp (7f, 0, spread);
				if (doNotExpandSize)
					movePos.Y -= 8;
				starSprites [i].Offset.Location = movePos.ToPoint ();
				// now update it's visibility as it will move on it's own
				starSprites [i].Visible = DrawStars && i < starRating && PickupableObject?.UniqueID > 0;
			}
			// Runs every frame, but text is only rebuilt when the number changes or in TaskLimit
			// mode.
			UpdateQuantityLabel ();
			if (goToTargetOffset)
				UpdateMove ();

			// don't show tooltip if no item, and it will autoupdate
			if (Tooltip != null)
				Tooltip?.SetText (pickupableObject == null ? "" : pickupableObject.DisplayName);

			// UPDATE EXPERIENCE 'Banner'
			if (TrackExperience) {
				// On an XP change the bar is built once above the slot, re-aligned to the bottom,
				// shaken, and sized to the fraction of 31 pixels, e.g. 0.5 gives Math.Round(15.5)
				// = 16.
				if (pickupableObject != null && pickupableObject.GetToolLevel () != null) {
					if (pickupableObject.GetToolLevel ()?.CurrentXP != lastKnownExperience) {
						// UPDATE EXPERIENCE BAR
						if (experienceBack == null) {
							// start at 24 offset such that a quick animation in can be used
							experienceBack = new UISprite (this, "UI/Misc", "MiniLevelUp_Back", new Point (TrackExperienceXOffset, -24));
							experienceBar = new ThreeSlice (experienceBack, "UI/Misc", "MiniLevelUp_Bar", new Point (1, 1));
						}
						experienceBack.Align (Aligns.Bottom);
						experienceBack.Offset.Y = -4;	// so it doesn't shrink into the status / stamina bar
						experienceBack.Visible = true;
						experienceBack.Shake (0.5f);
						experienceBar.Offset.Width = (int)Math.Round (pickupableObject.GetPercentToLevel () * 31);
						lastKnownExperience = pickupableObject.GetToolLevel ().CurrentXP;
						experienceBarTimer = 300;
						// Stops an animation still running on the backing sprite, such as an
						// earlier animate-out, so the refreshed bar stays.
						experienceBack.CancelAnimation ();
					}
				}
				// The countdown only runs while TrackExperience is on; reaching zero throws the
				// bar out once.
				if (experienceBarTimer > 0) {
					experienceBarTimer--;
					if (experienceBarTimer == 0)
						experienceBack.AnimateOut (AnimationTypes.ThrowUpEaseIn);
				}
			}

			// UPDATE COOLDOWN
			if (ShowCooldown) {
				// UPDATE COOLDOWN SPRITE
				if (cooldown == null) {
					// Built on first use; the pie frame is then picked from the normalised
					// cooldown of this item's UniqueID.
					cooldown = new UISprite (this, "UI/ItemCooldown", "cooldown_pie_00").Align (Aligns.Center) as UISprite;
					cooldown.SetAnimation ("UI/ItemCooldown", "cooldown_pie", false, null, false);
				}
				if (pickupableObject != null && GameStatePlayGame.saveData.ItemCooldown.CoolingDown (PickupableObject.UniqueID)) {
					cooldown.Sprite.Animation.SetFrameLerp (GameStatePlayGame.saveData.ItemCooldown.CooldownNormalized (PickupableObject.UniqueID), cooldown.Sprite, false);
					cooldown.Visible = true;
				} else {
					cooldown.Visible = false;
				}
			}

		}
		/// <summary>
		/// Skips work unless forced or the frame or visibility differs; the first sprite stands in
		/// for the visibility of all five.
		/// </summary>
		private void SetStarSprites (StarFrames newStarFrame, bool visible, bool force = false) {
			if (force || starFrame != newStarFrame || starSprites [0].Visible != visible) {
				for (int i = 0; i < 5; i++) {
					starSprites [i].SetSprite ("UI/Inventory/StarBar", newStarFrame == StarFrames.Star ? "star_icon" : "star_dot");
					starSprites [i].Visible = DrawStars && visible && i < starRating;
				}
				starFrame = newStarFrame;
			}
		}

		float targetOffsetLerp;
		Vector2 velocity;
		Vector2 lastDrawPos;
		/// <summary>
		/// Progress grows by 0.01 plus 12% of itself, so it accelerates (0.01, 0.0212, ...) and
		/// caps at 1. The velocity divisor starts at 0.85, so velocity first grows and then decays.
		/// The lerp factor begins slightly negative, easing away before closing in, and reaches the
		/// target at 1.
		/// </summary>
		private void UpdateMove () {
			targetOffsetLerp += 0.01f + (targetOffsetLerp * 0.12f);
			targetOffsetLerp = Math.Min (1f, targetOffsetLerp);
			velocity /= 0.85f + targetOffsetLerp;
			Offset.Location = Vector2.Lerp (Offset.Location.ToVector2 (), targetOffsetEnd.ToVector2 (), -0.05f + (targetOffsetLerp * 1.05f)).ToPoint ();
			Offset.Location += velocity.ToPoint ();
			if (targetOffsetLerp >= 1f) {
				Offset.Location = targetOffsetEnd;
				goToTargetOffset = false;
				MotionBlur = false;
			}
		}
		/// <summary>Takes every feature off, so the emptied slot no longer reacts to input.</summary>
		public void RemoveFeatures () {
			// Pressable is cleared too, so UpdateChildOffset stops reading its state.
			features.Clear ();
			Pressable = null;
		}
		/// <summary>
		/// Stored only; applied on the next UpdateQuantityLabel call.
		/// </summary>
		public void CustomiseQuantityLabel (TextStyleEnum? textStyle, Point offset) {
			OverrideQuantityTextStyle = textStyle;
			OverrideQuantityOffset = offset;
		}
		int lastKnownQuantityLabel;
		/// <summary>
		/// Starting from Int32.MinValue forces the first comparison to set the text. Layout is
		/// applied on every call; text changes only when forced, when the number changes, or always
		/// in TaskLimit mode since TaskLimit can change alone, e.g. count 1 and limit 3 give "1/3".
		/// Mode None just hides the label.
		/// </summary>
		public void UpdateQuantityLabel (bool force = false) {
			if (quantityLabel == null) {
				lastKnownQuantityLabel = Int32.MinValue;
				quantityLabel = new UILabel (this, "", new Point (-2, 23), UILabel.TextHAlignments.Right) { HAlign = HAligns.Right };
			}
			int newQuantity;
			switch (DrawQuantity) {
			case NumberModes.Cost:
				quantityLabel.TextHAlignment = UILabel.TextHAlignments.Center;
				quantityLabel.Align (Aligns.Bottom);
				newQuantity = Cost;
				quantityLabel.Offset.Location = new Point (-2, 25) + OverrideQuantityOffset;
				break;
			default:
				quantityLabel.TextHAlignment = UILabel.TextHAlignments.Right;
				quantityLabel.Align (Aligns.BottomRight);
				newQuantity = Quantity;
				if (doNotExpandSize)
					quantityLabel.Offset.Location = new Point (6, 12) + OverrideQuantityOffset;
				else
					quantityLabel.Offset.Location = new Point (-2, 23) + OverrideQuantityOffset;
				break;
			}
			if (force || lastKnownQuantityLabel != newQuantity || DrawQuantity == NumberModes.TaskLimit) {
				lastKnownQuantityLabel = newQuantity;
				switch (DrawQuantity) {
				case NumberModes.TaskLimit:
					quantityLabel.SetText ($"{newQuantity}/{TaskLimit}", false);
					break;
				case NumberModes.Quantity:
					quantityLabel.SetText (StringCache.Get (newQuantity), false);
					break;
				case NumberModes.Cost:
					quantityLabel.SetText (StringCache.GetCost (newQuantity), false);
					break;
				}
			}
			// An explicit style wins; otherwise the style follows Grayscale.
			if (OverrideQuantityTextStyle != null)
				quantityLabel.TextStyleEnum = OverrideQuantityTextStyle.Value;
			else
				quantityLabel.TextStyleEnum = Grayscale ? TextStyleEnum.BloomDarkGrayscale : TextStyleEnum.BloomDark;
			quantityLabel.Visible = DrawQuantity != NumberModes.None;
		}
		/// <summary>
		/// Forces star frames on at once; Update then eases the spread up to 1.
		/// </summary>
		public void MaximiseStars () {
			StarsMaximised = true;
			SetStarSprites (StarFrames.Star, true, true);
		}
		/// <summary>
		/// Above 0.5 the stars keep their star frames while shrinking, and Update swaps them to
		/// dots near the minimum.
		/// </summary>
		public void MinimizeStars (bool onlyIfAlreadyMaximised = false) {
			if (onlyIfAlreadyMaximised && !StarsMaximised)
				return;
			if (StarsMaximised) {
				StarsMaximised = false;
				SetStarSprites (spread > 0.5f ? StarFrames.Star : StarFrames.Dot, true, true);
			}
		}
		public void HideStars () {
			SetStarSprites (StarFrames.Star, false, true);
		}
		/// <summary>
		/// A larger extra shortens the second argument and lengthens the third and fourth, e.g.
		/// extra 1 gives 2, 1.5 and 10 for the slot. Only stars below the rating animate.
		/// </summary>
		public void AnimateDropIn (AnimationTypes type, float extra) {
			AnimateIn (AnimationTypes.ThrowLeftEaseOut, 2.5f - extra * 0.5f, 1f + extra * 0.5f, extra * 10);
			quantityLabel.AnimateIn (AnimationTypes.ThrowLeftEaseOut, 2f - extra * 0.5f, 0.5f + extra * 0.5f, extra * 10);
			for (int i = 0; i < starSprites.Count; i++) {
				if (i < starRating) {
					starSprites [i].AnimateIn (AnimationTypes.ThrowLeftEaseOut, 2f - extra * 0.5f, 0.5f + extra * 0.5f, extra * 10, true);
				}
			}
		}
		/// <summary>
		/// Exactly one of the normal and late passes draws the item, chosen by DrawLate.
		/// </summary>
		protected override void DrawUnique (BaseGame game, Color color) {
			if (Color != null)
				color = new Color (Color.Value.ToVector4 () * color.ToVector4 ());
			if (!DrawLate)
				Draw (game, color);
		}
		protected override void LateDraw (BaseGame game, Color color) {
			if (Color != null)
				color = new Color (Color.Value.ToVector4 () * color.ToVector4 ());
			if (DrawLate)
				Draw (game, color);
		}
		/// <summary>
		/// Skips drawing with no item, a non-positive UniqueID other than the insect type, a
		/// missing sprite index, or a position above -32 or below 360.
		/// </summary>
		void Draw (BaseGame game, Color color) {
			if (!Visible)
				return;
			// can't draw without the sprite
			if (pickupableObject == null || (PickupableObject.UniqueID <= 0 && pickupableObject.instancePickupType != PickupType.INSECT_FOR_NEWUI_INVENTORY))
				return;
			// or if it's the "mini version, and the lookup is -1"
			if (miniVersion && pickupableObject.inGameSpriteIdx < 0)
				return;
			if (!miniVersion && pickupableObject.spriteIdx < 0)
				return;
			// or if it's trying to draw off the top of the screen
			if (Position.Y < -32)
				return;
			if (Position.Y > 360)
				return;

			// The centre adds half the size unless DoNotExpandSize was used, plus the press
			// offset; lastDrawPos is seeded on the first draw so blur has no false trail.
			var boxCenter = (Position.Location * Scale).ToVector2 ();
			if (!doNotExpandSize)
				boxCenter += (Position.Size / new Point (2)).ToVector2 ();
			boxCenter += (OffsetChildren * Scale).ToVector2 ();
			if (lastDrawPos == Vector2.Zero)
				lastDrawPos = boxCenter;
			// The batch is restarted with a grayscale or outline effect, and the matching restart
			// after drawing returns later elements to normal.
			if (Grayscale) {
				game.renderer.SpriteBatch.End ();
				game.renderer.SpriteBatch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, BaseGame.scissorTestState, Renderer.EffectGrayscale);
			} else if (Flashing) {
				Renderer.RestartSpriteBatch_Outline (Microsoft.Xna.Framework.Color.White * Manager.TutorialFlasher, true, PickupableObject.GetIconTexture ());
			}
			if (MotionBlur) {
				// The step simplifies to 1/6, so about six copies are drawn from the last position
				// to the current one, only for jumps between 16 and 128 pixels.
				float dist = (int)Vector2.Distance (boxCenter, lastDrawPos);
				if (dist > 16 && dist < 128) {
					float stepper = 0;
					while (stepper < 1f) {
						PickupableObject.Draw (game, new Rectangle (Vector2.Lerp (lastDrawPos, boxCenter, stepper).ToPoint (), Position.Size), color);
						stepper += 1f / dist * (dist / 6f);
					}
				} else
					PickupableObject.Draw (game, new Rectangle (boxCenter.ToPoint (), Position.Size), color);
			} else {
				// at miniVersion, draw standard sized sprite
				if (miniVersion)
					PickupableObject.DrawIngameSprite (game, boxCenter.ToPoint (), color);
				// otherwise normal draw
				else
					PickupableObject.Draw (game, new Rectangle (boxCenter.ToPoint (), new Point (42, 44)), color);
			}
			if (Grayscale) {
				game.renderer.SpriteBatch.End ();
				game.renderer.SpriteBatch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, BaseGame.scissorTestState);
			} else if (Flashing) {
				Renderer.RestartSpriteBatch (false, null, null, true);
			}
			// Saved so the next frame's blur starts from here.
			lastDrawPos = boxCenter;

		}
	}
}
