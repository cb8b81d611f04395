/*
 * Shows an animated control prompt that, on each Update, switches between a gamepad sprite (a
 * button, or a stick that moves and changes frames) and a keyboard or mouse picture, depending on
 * UIManagerBase.GamepadDisplayMode. The constructors choose a mode and build child sprites: a
 * button sprite, and either a mouse sprite or a key cap made of two edge sprites around a
 * stretched middle holding the key name. Update advances two frame counters, sets visibility and
 * width, and runs the stick animation in gamepad display or the mouse animation otherwise. Each
 * animation sets Finished at the end of its cycle. An icon nested inside another InputIcon places
 * itself beside its parent and calls Restart when finished, so it loops.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TopDownEditor.Combat;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
	public class InputIcon : UIElementBase
	{
		/// <summary>
		/// Selects which stick animation AltButtonAnimation plays; None plays nothing.
		/// </summary>
		public enum Alts
		{
			None,
			LeftStick_Right,
			LeftStick_Left,
			LeftStick_Up,
			LeftStick_Down,
			LeftStick_Horizontal,
			LeftStickCircle,
			RightStickDown,
			RightStickCircle
		}

		/// <summary>
		/// AltButtonAnimation returns at once in Action and Button modes, so only Alt and
		/// ActionKeyOrAlt icons animate the stick.
		/// </summary>
		private enum Modes
		{
			Action,
			Alt,
			ActionKeyOrAlt,
			Button
		}

		/// <summary>
		/// Selects the mouse animation in MouseAnimation; most values also add a base shift to the
		/// mouse sprite.
		/// </summary>
		public enum MouseMotions
		{
			None,
			Click,
			HoldClick,
			HoldRightClick,
			VerticalUp,
			VerticalDown,
			Horizontal,
			Circle,
			CircleNoClick,
			CircleNoText,
			RapidClickFromCircle,
			RapidClickFromHorizontal
		}

		/// <summary>
		/// Two-frame sets are indexed 0 for rest and 1 for pushed by the rounded cosine in
		/// AltButtonAnimation.
		/// </summary>
		private static readonly string[] LeftStick_Right = new string[]
		{
			"leftstick_neutral",
			"leftstick_right"
		};

		private static readonly string[] LeftStick_Left = new string[]
		{
			"leftstick_neutral",
			"leftstick_left"
		};

		private static readonly string[] LeftStick_Up = new string[]
		{
			"leftstick_neutral",
			"leftstick_up"
		};

		private static readonly string[] LeftStick_Down = new string[]
		{
			"leftstick_neutral",
			"leftstick_down"
		};

		/// <summary>
		/// Indexed 0 to 2 by round(1 + cos), so a cosine of -1, 0 and 1 gives left, neutral and
		/// right.
		/// </summary>
		private static readonly string[] LeftStick_Horizontal = new string[]
		{
			"leftstick_left",
			"leftstick_neutral",
			"leftstick_right"
		};

		private static readonly string[] LeftStick_Circle = new string[]
		{
			"leftstick_right",
			"leftstick_down",
			"leftstick_left",
			"leftstick_up"
		};

		private static readonly string[] RightStick_Down = new string[]
		{
			"rightstick_neutral",
			"rightstick_down"
		};

		private static readonly string[] RightStick_Circle = new string[]
		{
			"rightstick_right",
			"rightstick_down",
			"rightstick_left",
			"rightstick_up"
		};

		private Modes mode = Modes.Action;

		private Alts alt = Alts.None;

		private const string SpriteGroup = "UI/Buttons";

		/// <summary>
		/// Both counters rise by one on every Update and drive all animation timing; only Restart
		/// sets them back to zero.
		/// </summary>
		private int mouseCount;

		private int buttonCount;

		/// <summary>
		/// A non-null keyLeft is what Update treats as "this icon has a key cap".
		/// </summary>
		private UIElementBase keyLeft;

		private UIElementBase keyMiddle;

		private UIElementBase keyRight;

		private UISprite mouseButton;

		private UISprite spriteButton;

		private UILabel keyLabel;

		/// <summary>
		/// Set by the animations at the end of a cycle and cleared only by Restart; once set,
		/// MouseAnimation stops moving the sprite.
		/// </summary>
		public bool Finished
		{
			get;
			private set;
		}

		public MouseMotions MouseMotion
		{
			get;
			set;
		}

		public InputIcon(UIElementBase parent, UIManagerBase.Actions action, Alts alt, MouseMotions mouse, Point offset) : base(parent, new Rectangle(offset, Point.Zero))
		{
			// Any alt other than None lets the stick animation replace the mapped button in
			// gamepad display.
			mode = ((alt != 0) ? Modes.ActionKeyOrAlt : Modes.Action);
			spriteButton = (new UISprite(this, "UI/Buttons", UISprite.GetButtonSpriteName(action))).Align(Aligns.MiddleRight) as UISprite;
			this.alt = alt;
			MouseMotion = mouse;
			// A mouse motion takes priority, so no key cap is built and the keyboard display shows
			// the mouse instead.
			if (mouse != 0)
			{
				mouseButton = (new UISprite(this, "UI/Buttons", "mouse_left")).Align(Aligns.MiddleLeft) as UISprite;
				return;
			}
			// The Up action with no alt gets no key cap, so in keyboard display its width falls to
			// 0.
			if (action == UIManagerBase.Actions.Up && alt == Alts.None)
			{
				return;
			}
			// The middle starts 4 pixels in so the left edge sprite can frame it; Update later
			// stretches it to the label width.
			keyMiddle = (new UISprite(this, "UI/Buttons", "KeyMiddle")).Align(Aligns.MiddleLeft);
			keyMiddle.Offset.X = 4;
			keyLeft = (new UISprite(this, "UI/Buttons", "KeyEdge")).Align(Aligns.MiddleLeft);
			keyRight = (new UISprite(this, "UI/Buttons", "KeyEdge")
			{
				SpriteEffect = SpriteEffects.FlipHorizontally
			}).Align(Aligns.MiddleRight);
			keyLabel = (new UILabel(this, StringCache.GetKeyName(Manager.KeyMapping(action)), new Point(10, 0), UILabel.TextHAlignments.Middle, UILabel.TextVAlignments.Normal, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.Button, false, null, sizeToSprites: true)).Align(Aligns.MiddleLeft) as UILabel;
		}

		public InputIcon(UIElementBase parent, Input.CombatActions action, Alts alt, MouseMotions mouse, Point offset) : base(parent, new Rectangle(offset, Point.Zero))
		{
			mode = ((alt != 0) ? Modes.ActionKeyOrAlt : Modes.Action);
			// Without a button mapping an empty sprite is used, so Update can still read
			// spriteButton.
			if (Input.GetButtonMapping(action).HasValue)
			{
				spriteButton = (new UISprite(this, "UI/Buttons", UISprite.GetButtonSpriteName(Input.GetButtonMapping(action).Value))).Align(Aligns.MiddleRight) as UISprite;
			}
			else
			{
				spriteButton = new UISprite(this, Point.Zero);
			}
			this.alt = alt;
			MouseMotion = mouse;
			if (mouse != 0)
			{
				mouseButton = (new UISprite(this, "UI/Buttons", "mouse_left")).Align(Aligns.MiddleLeft) as UISprite;
				return;
			}
			// Without a key mapping, empty placeholders are still created, so keyLeft is non-null
			// and the keyboard width is at least 22.
			if (Input.GetKeyMapping(action).HasValue)
			{
				keyMiddle = (new UISprite(this, "UI/Buttons", "KeyMiddle")).Align(Aligns.MiddleLeft);
				keyMiddle.Offset.X = 4;
				keyLeft = (new UISprite(this, "UI/Buttons", "KeyEdge")).Align(Aligns.MiddleLeft);
				keyRight = (new UISprite(this, "UI/Buttons", "KeyEdge")
				{
					SpriteEffect = SpriteEffects.FlipHorizontally
				}).Align(Aligns.MiddleRight);
				keyLabel = (new UILabel(this, StringCache.GetKeyName(Input.GetKeyMapping(action).Value), Point.Zero, UILabel.TextHAlignments.Middle, UILabel.TextVAlignments.Normal, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.Button, false, null, sizeToSprites: true)).Align(Aligns.MiddleRight) as UILabel;
			}
			else
			{
				keyLabel = new UILabel(this);
				keyLeft = new UISprite(this, Point.Zero);
				keyRight = new UISprite(this, Point.Zero);
				keyMiddle = new UISprite(this, Point.Zero);
			}
		}

		/// <summary>
		/// Alt-only icon: the button sprite starts empty and gets its frames from
		/// AltButtonAnimation; the key cap has no label, so it stays at the 22-pixel minimum with a
		/// zero-width middle.
		/// </summary>
		public InputIcon(UIElementBase parent, Alts alt, MouseMotions mouse, Point offset) : base(parent, new Rectangle(offset, Point.Zero))
		{
			mode = Modes.Alt;
			spriteButton = (new UISprite(this)).Align(Aligns.MiddleRight) as UISprite;
			this.alt = alt;
			MouseMotion = mouse;
			if (mouse != 0)
			{
				mouseButton = (new UISprite(this, "UI/Buttons", "mouse_left")).Align(Aligns.MiddleLeft) as UISprite;
				return;
			}
			keyMiddle = (new UISprite(this, "UI/Buttons", "KeyMiddle")).Align(Aligns.MiddleLeft);
			keyMiddle.Offset.X = 4;
			keyLeft = (new UISprite(this, "UI/Buttons", "KeyEdge")).Align(Aligns.MiddleLeft);
			keyRight = (new UISprite(this, "UI/Buttons", "KeyEdge")
			{
				SpriteEffect = SpriteEffects.FlipHorizontally
			}).Align(Aligns.MiddleRight);
		}

		/// <summary>
		/// Button mode never animates a stick and builds no key cap, so without a mouse motion the
		/// keyboard display has width 0.
		/// </summary>
		public InputIcon(UIElementBase parent, Buttons button, MouseMotions mouse, Point offset) : base(parent, new Rectangle(offset, Point.Zero))
		{
			mode = Modes.Button;
			spriteButton = (new UISprite(this)).Align(Aligns.MiddleRight) as UISprite;
			MouseMotion = mouse;
			spriteButton = (new UISprite(this, "UI/Buttons", UISprite.GetButtonSpriteName(button))).Align(Aligns.MiddleRight) as UISprite;
			if (mouse != 0)
			{
				mouseButton = (new UISprite(this, "UI/Buttons", "mouse_left")).Align(Aligns.MiddleLeft) as UISprite;
			}
		}

		/// <summary>
		/// Call this to replay an animation; nested icons call it themselves once Finished is set.
		/// </summary>
		public void Restart()
		{
			Finished = false;
			buttonCount = 0;
			mouseCount = 0;
		}

		protected override void Update()
		{
			// Counters rise before the display checks, so they keep running while their animation
			// is not shown.
			mouseCount++;
			buttonCount++;
			if (UIManagerBase.GamepadDisplayMode)
			{
				spriteButton.Visible = true;
				// In gamepad display the element's width follows the button sprite, less 4 pixels.
				base.Offset.Width = spriteButton.Offset.Width - 4;
				// Only one of key cap and mouse sprite exists for any constructor path, so the
				// else-if hides whichever is present.
				if (keyLeft != null)
				{
					keyLeft.Visible = false;
					keyMiddle.Visible = false;
					keyRight.Visible = false;
					if (keyLabel != null)
					{
						keyLabel.Visible = false;
					}
				}
				else if (mouseButton != null)
				{
					mouseButton.Visible = false;
				}
				AltButtonAnimation();
			}
			else
			{
				spriteButton.Visible = false;
				if (keyLeft != null)
				{
					// Width is the label plus 8 for the edges, but never below 22: a 30-pixel
					// label gives 38, and no label gives 22.
					base.Offset.Width = Math.Max(22, (keyLabel == null) ? 0 : (keyLabel.RenderedWidth + 8));
					((UISprite)keyMiddle).SetWidth((keyLabel == null) ? 0 : keyLabel.RenderedWidth);
					keyLeft.Visible = true;
					keyMiddle.Visible = true;
					keyRight.Visible = true;
					if (keyLabel != null)
					{
						keyLabel.Visible = true;
					}
				}
				else if (mouseButton != null)
				{
					base.Offset.Width = mouseButton.Offset.Width - 4;
					mouseButton.Visible = true;
				}
				else
				{
					base.Offset.Width = 0;
				}
				// The mouse animation runs only in keyboard display; in gamepad display mouseCount
				// still rises.
				if (mouseButton != null)
				{
					MouseAnimation();
				}
			}
			if (base.Parent is InputIcon)
			{
				// Subtracting the parent's current offset from its original one cancels the
				// parent's own animation shift, so the nested icon sits to the parent's left,
				// centred on its edge, without jittering along.
				Offset.X = -base.Parent.Offset.Width + base.Parent.OriginalOffset.X - base.Parent.Offset.X - Offset.Width / 2;
				Offset.Y = base.Parent.OriginalOffset.Y - base.Parent.Offset.Y;
				if (Finished)
				{
					Restart();
				}
			}
		}

		/// <summary>
		/// Plays the stick animation on spriteButton by moving this element's offset around
		/// originalOffset and swapping frames.
		/// </summary>
		private void AltButtonAnimation()
		{
			if (alt == Alts.None)
			{
				return;
			}
			if (mode == Modes.ActionKeyOrAlt)
			{
				if (!UIManagerBase.GamepadDisplayMode)
				{
					return;
				}
			}
			else if (mode != Modes.Alt)
			{
				return;
			}
			// 0.15 per frame, so one radian takes about 6.7 frames.
			float time = buttonCount * 0.15f;
			float x = 0f;
			float y = 0f;
			switch (alt)
			{
			case Alts.LeftStick_Right:
			case Alts.LeftStick_Left:
			case Alts.LeftStick_Up:
			case Alts.LeftStick_Down:
			case Alts.RightStickDown:
				// For about 42 frames (time below 2π) the stick pushes out and back once; after
				// that, the last offset and frame stay.
				if (time < (float)Math.PI * 2f)
				{
					string[] sprites = LeftStick_Left;
					// cos(time - π) runs from -1 up to 1 at time π and back to -1, so the offset
					// moves from +0 to +4 and back in the pushed direction.
					x = (float)Math.Cos(time - (float)Math.PI);
					switch (alt)
					{
					case Alts.LeftStick_Left:
						sprites = LeftStick_Left;
						Offset.X = originalOffset.X + 2 + (int)Math.Round(x * -2f);
						break;
					case Alts.RightStickDown:
						sprites = RightStick_Down;
						Offset.Y = originalOffset.Y + 2 + (int)Math.Round(x * 2f);
						break;
					case Alts.LeftStick_Right:
						sprites = LeftStick_Right;
						Offset.X = originalOffset.X + 2 + (int)Math.Round(x * 2f);
						break;
					case Alts.LeftStick_Up:
						sprites = LeftStick_Up;
						Offset.Y = originalOffset.Y + 2 + (int)Math.Round(x * -2f);
						break;
					case Alts.LeftStick_Down:
						sprites = LeftStick_Down;
						Offset.Y = originalOffset.Y + 2 + (int)Math.Round(x * 2f);
						break;
					}
					// round(0.33 + x/2) gives frame 1 (pushed) once x reaches about 0.34, so the
					// pushed sprite shows only near the peak.
					spriteButton.SetSprite("UI/Buttons", sprites[(int)Math.Round(0.33f + x / 2f)]);
				}
				// Finished is set once time passes 3π, about 63 frames, leaving a rest of about 21
				// frames after the push.
				if (!(time > (float)Math.PI * 3f))
				{
					break;
				}
				Finished = true;
				break;
			case Alts.LeftStick_Horizontal:
				// The phase rises by 0.075 per frame from -π to π, so one sweep takes about 84
				// frames; it keeps rising after Finished until Restart.
				x = time * 0.5f - (float)Math.PI;
				if (x >= (float)Math.PI)
				{
					Finished = true;
				}
				x = (float)Math.Cos(x);
				Offset.X = originalOffset.X + (int)Math.Round(x * 4f);
				spriteButton.SetSprite("UI/Buttons", LeftStick_Horizontal[(int)Math.Round((1f + x) / 2f * 2f)]);
				break;
			case Alts.LeftStickCircle:
				// Same 84-frame phase as the horizontal sweep; the double modulo keeps the index
				// non-negative while the phase is negative.
				x = time * 0.5f - (float)Math.PI;
				if (x >= (float)Math.PI)
				{
					Finished = true;
				}
				// Each quarter turn of the phase picks the matching pushed sprite, in the order
				// right, down, left, up, while the offset traces the same circle.
				spriteButton.SetSprite("UI/Buttons", LeftStick_Circle[((int)Math.Round(x / ((float)Math.PI / 2f)) % 4 + 4) % 4]);
				// At phase -π the index is 2 (left) and the offset is (-4, 0); at π/2 it is 1
				// (down) and (0, +4), since positive Y is down the screen.
				y = (float)Math.Sin(x);
				x = (float)Math.Cos(x);
				Offset.X = originalOffset.X + (int)Math.Round(x * 4f);
				Offset.Y = originalOffset.Y + (int)Math.Round(y * 4f);
				break;
			case Alts.RightStickCircle:
				x = time * 0.5f - (float)Math.PI;
				if (x >= (float)Math.PI)
				{
					Finished = true;
				}
				// Moves the same circle as the left stick but always shows the neutral right-stick
				// frame.
				y = (float)Math.Sin(x);
				x = (float)Math.Cos(x);
				Offset.X = originalOffset.X + (int)Math.Round(x * 4f);
				Offset.Y = originalOffset.Y + (int)Math.Round(y * 4f);
				spriteButton.SetSprite("UI/Buttons", "rightstick_neutral");
				break;
			}
		}

		/// <summary>
		/// Animates the mouse sprite: a click phase from frames 36 to 42, then from frame 61 a
		/// motion lasting about 84 frames, with Finished set at frame 144.
		/// </summary>
		private void MouseAnimation()
		{
			if (Finished)
			{
				return;
			}
			// Base shift applied to the sprite's X every frame; the motion formulas below start
			// from these same positions.
			Point motionOffset = Point.Zero;
			switch (MouseMotion)
			{
			case MouseMotions.Circle:
			case MouseMotions.CircleNoClick:
			case MouseMotions.RapidClickFromCircle:
				motionOffset.X = -4;
				break;
			case MouseMotions.CircleNoText:
				motionOffset.X = -8;
				motionOffset.Y = 8;
				break;
			case MouseMotions.Horizontal:
			case MouseMotions.RapidClickFromHorizontal:
				motionOffset.X = -8;
				break;
			case MouseMotions.VerticalDown:
				motionOffset.Y = 8;
				break;
			case MouseMotions.VerticalUp:
				motionOffset.Y = -8;
				break;
			}
			// CircleNoClick only fixes the sprite here; its Y comes from the circle motion after
			// frame 60.
			if (MouseMotion == MouseMotions.CircleNoClick)
			{
				mouseButton.SetSprite("UI/Buttons", "mouse_neutral");
			}
			else if (MouseMotion == MouseMotions.Click)
			{
				// The press lasts 7 frames (36 to 42 inclusive): the sprite drops 1 pixel and
				// shows the left button.
				if (mouseCount >= 36 && mouseCount <= 42)
				{
					mouseButton.Offset.Y = mouseButton.OriginalOffset.Y + 1;
				}
				else
				{
					mouseButton.Offset.Y = mouseButton.OriginalOffset.Y;
				}
				if (mouseCount < 36 || mouseCount > 42)
				{
					mouseButton.SetSprite("UI/Buttons", "mouse_neutral");
				}
				else
				{
					mouseButton.SetSprite("UI/Buttons", "mouse_left");
				}
			}
			else if (MouseMotion == MouseMotions.RapidClickFromCircle || MouseMotion == MouseMotions.RapidClickFromHorizontal)
			{
				// Repeats every 15 frames: 1 pixel down for counts 0 to 3 of each period, and the
				// left button lit for counts 0 to 7.
				if (mouseCount % 15 <= 3)
				{
					mouseButton.Offset.Y = mouseButton.OriginalOffset.Y + 1;
				}
				else
				{
					mouseButton.Offset.Y = mouseButton.OriginalOffset.Y;
				}
				if (mouseCount % 15 <= 7)
				{
					mouseButton.SetSprite("UI/Buttons", "mouse_left");
				}
				else
				{
					mouseButton.SetSprite("UI/Buttons", "mouse_neutral");
				}
			}
			else
			{
				// Hold and motion variants press at frame 36 like a click, but keep the button lit
				// from then on.
				if (mouseCount >= 36 && mouseCount <= 42)
				{
					mouseButton.Offset.Y = mouseButton.OriginalOffset.Y + 1;
				}
				else
				{
					mouseButton.Offset.Y = mouseButton.OriginalOffset.Y;
				}
				if (mouseCount < 36)
				{
					mouseButton.SetSprite("UI/Buttons", "mouse_neutral");
				}
				else if (MouseMotion == MouseMotions.HoldRightClick)
				{
					mouseButton.SetSprite("UI/Buttons", "mouse_right");
				}
				else
				{
					mouseButton.SetSprite("UI/Buttons", "mouse_left");
				}
			}
			// Resets X each frame so motions without a horizontal formula keep the base shift.
			mouseButton.Offset.X = mouseButton.OriginalOffset.X + motionOffset.X;
			if (mouseCount > 60)
			{
				// 0.075 per frame, so the full turn of 2π ends after 84 frames, at mouseCount 144.
				float angle = (mouseCount - 60) * 0.075f;
				switch (MouseMotion)
				{
				case MouseMotions.Horizontal:
					mouseButton.Offset.X = mouseButton.OriginalOffset.X + (int)Math.Round(Math.Sin(angle) * 8.0) + motionOffset.X;
					break;
				case MouseMotions.VerticalUp:
					mouseButton.Offset.Y = mouseButton.OriginalOffset.Y + (int)Math.Round(Math.Cos(angle) * 8.0) + motionOffset.Y;
					break;
				case MouseMotions.VerticalDown:
					mouseButton.Offset.Y = mouseButton.OriginalOffset.Y + (int)Math.Round(Math.Cos(angle + (float)Math.PI) * 8.0) + motionOffset.Y;
					break;
				case MouseMotions.Circle:
				case MouseMotions.CircleNoClick:
					// Using -12 instead of the -4 base keeps the start seamless: at angle 0, cos
					// gives +8, and 8 - 12 = -4.
					mouseButton.Offset.X = mouseButton.OriginalOffset.X + (int)Math.Round(Math.Cos(angle) * 8.0) - 12;
					mouseButton.Offset.Y = mouseButton.OriginalOffset.Y + (int)Math.Round(Math.Sin(angle) * 8.0) + motionOffset.Y;
					break;
				case MouseMotions.CircleNoText:
					// The quarter-turn shift starts the circle at (-8, 0), its pre-motion
					// position, since cos(-π/2) = 0 and sin(-π/2) * 8 + 8 = 0.
					mouseButton.Offset.X = mouseButton.OriginalOffset.X + (int)Math.Round(Math.Cos(angle - ((float)Math.PI / 2f)) * 8.0) + motionOffset.X;
					mouseButton.Offset.Y = mouseButton.OriginalOffset.Y + (int)Math.Round(Math.Sin(angle - ((float)Math.PI / 2f)) * 8.0) + motionOffset.Y;
					break;
				}
				// Click and rapid-click motions have no formula above, but they still end here at
				// frame 144.
				if (angle >= (float)Math.PI * 2f)
				{
					Finished = true;
				}
			}
		}
	}
}
