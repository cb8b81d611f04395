/*
 * Shows a clickable name bubble over each on-screen object or active sim that offers bubble help.
 * Open gathers candidates, builds bubbles, and then calls Spread on every bubble in repeated
 * passes until no pass moves anything. Each Spread keeps its bubble on screen, pushes it apart
 * from any bubble it overlaps, and then slides its arrow back toward its object. After that, Open
 * shuffles the bubbles and staggers their entry animations. Bubble.Update handles the one-time pop
 * sound, the pressed offset and the hover sprites each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
	internal static partial class BubbleHelp
	{
		partial class Bubble : UIElementBase
		{
			IBubbleHelp interactable;
			public string TextKey{get; private set;}
			public ThreeSlice ThreeSlice{get; private set;}
			UISprite arrow;
			UIElementBase scissor;
			/// <summary>
			/// Set on the first visible frame, so the pop sound plays once per bubble.
			/// </summary>
			bool firstVisible;
			UIFeature_Pressable pressable;

			/// <summary>
			/// A bubble naming the object, above it on screen (the world is drawn at twice the UI
			/// scale), with an arrow down to it; pressing it opens the object's description. An
			/// object with no name gets no bubble: it destroys itself at once.
			/// </summary>
			public Bubble(UIRoot root, IBubbleHelp interactable) : base(root, false)
			{
				this.interactable = interactable;
				TextKey = interactable.GetBubbleKey();
				string name = interactable.GetBubbleName();
				if (string.IsNullOrEmpty(name))
				{
					Destroy();
					return;
				}

				Rectangle target = interactable.GetBubbleLocation();
				// World positions are halved into UI space. For example, a target centred at x 500
				// with the camera at x 100 maps to UI x 200.
				Point above = new Point((target.Center.X - BaseGame.CameraWindowRect.X) / 2, (target.Top - BaseGame.CameraWindowRect.Y) / 2);

				ThreeSlice = new ThreeSlice(this, "UI/ThreeSlice", "help_bubble", Point.Zero, 32) { Selectable = true };
				// The text is clipped to the drawn width of the bubble while it expands.
				scissor = new UIEmpty(ThreeSlice, new Rectangle(0, 0, ThreeSlice.Offset.Width, ThreeSlice.Offset.Height)) { ScissorChildren = true };
				UILabel label = new UILabel(scissor, name, new Rectangle(8, 0, 0, ThreeSlice.Offset.Height), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Middle, 1, UILabel.WriteStyles.Instant, TextStyleEnum.ButtonText);
				// Width is the label's rendered width plus 8 on each side. A 60-wide name gives
				// 76, and the bubble is then centred on the target and lifted 8 above it.
				ThreeSlice.Offset.Width = label.RenderedWidth + 16;
				ThreeSlice.SetLocationAndOriginalLocation(new Point(above.X - ThreeSlice.Offset.Width / 2, above.Y - ThreeSlice.Offset.Height - 8));

				// The arrow starts centred under the bubble, 9 left of the middle, and overlaps
				// the bottom edge by 2.
				arrow = new UISprite(ThreeSlice, "UI/ThreeSlice", "help_bubble_arrow", new Point(ThreeSlice.Offset.Width / 2 - 9, ThreeSlice.Offset.Height - 2));

				pressable = ThreeSlice.AddFeature(new UIFeature_Pressable(ThreeSlice, UIManagerBase.Actions.Interact1)) as UIFeature_Pressable;
				pressable.Clicked += Open;
			}

			protected override void Update()
			{
				if (ReadyToDestroy)
					return;

				// Keeps the clip rectangle the same size as the bubble as drawn during its grow
				// animation.
				scissor.Offset.Width = ThreeSlice.Offset.Width + (int)ThreeSlice.AnimateSizeOffset.X;

				if (!firstVisible && ThreeSlice.Visible)
				{
					firstVisible = true;
					// Pitch rises with the root's frame count plus up to 0.049 of random
					// variation, so bubbles that appear later pop higher.
					SoundManager.PlaySound("UI_Help_Pop", 0.5f, -0.05f + Root.Frames / 45f + BaseGame.randgenerator.Next(50) / 1000f);
				}

				// A pressed bubble drops by 1 pixel, while the hover sprites show only when the
				// mouse is in use.
				ThreeSlice.Offset.Y = ThreeSlice.OriginalOffset.Y + (pressable.State == UIFeature_Pressable.States.Pressed ? 1 : 0);
				ThreeSlice.SetSprite(Manager.UsingMouse && pressable.State != UIFeature_Pressable.States.Nothing ? "help_bubble_hover" : "help_bubble");
				arrow.SetSprite("UI/ThreeSlice", Manager.UsingMouse && pressable.State != UIFeature_Pressable.States.Nothing ? "help_bubble_hover_arrow" : "help_bubble_arrow");
			}

			void Open()
			{
				PopupTextMessage.OpenGeneric(interactable.GetBubbleName(), interactable.GetBubbleDescription(), false, -1);

				if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.BubbleHelpToContinue))
					GameStatePlayGame.player.SetPlayerMode(PlayerMode.FreeMove);
			}

			/// <summary>
			/// Returns true if this bubble was pushed apart from another one. Open repeats its
			/// passes until every call returns false.
			/// </summary>
			public bool Spread(List<Bubble> bubbles)
			{
				bool change = false;
				UpdatePosition();

				// Steps one pixel at a time until the bubble is at least 2 pixels inside the
				// right, left and top edges of the root. There is no bottom clamp.
				while (ThreeSlice.Position.X + ThreeSlice.Offset.Width > Root.Offset.Width - 2)
				{
					ThreeSlice.Offset.X--;
					ThreeSlice.UpdatePosition(false);
				}

				while (ThreeSlice.Position.X < 2)
				{
					ThreeSlice.Offset.X++;
					ThreeSlice.UpdatePosition(false);
				}

				while (ThreeSlice.Position.Y < 2)
				{
					ThreeSlice.Offset.Y++;
					ThreeSlice.UpdatePosition(false);
				}

				// Makes the clamped spot the new resting position, so the pressed offset in Update
				// is measured from it.
				ThreeSlice.SetLocationAndOriginalLocation(ThreeSlice.Offset.Location);
				ThreeSlice.UpdatePosition();

				foreach (Bubble bubble in bubbles)
				{
					if (bubble != this)
					{
						Rectangle r = ThreeSlice.Position;
						r.Inflate(2, 2);

						// While the two bubbles are within 2 pixels of each other, both move 1.5
						// apart along the line between their centres, in opposite directions.
						while (r.Intersects(bubble.ThreeSlice.Position))
						{
							float angle = VectorMath.AngleBetween(ThreeSlice.Position.Center.ToVector2(), bubble.ThreeSlice.Position.Center.ToVector2());

							ThreeSlice.SetLocationAndOriginalLocation(ThreeSlice.Offset.Location + VectorMath.Move(angle + (float)Math.PI, 1.5f).ToPoint());
							bubble.ThreeSlice.SetLocationAndOriginalLocation(bubble.ThreeSlice.Offset.Location + VectorMath.Move(angle, 1.5f).ToPoint());
							UpdatePosition();
							bubble.UpdatePosition();

							r = ThreeSlice.Position;
							r.Inflate(2, 2);
							if (!change)
								change = true;
						}
					}
				}

				// Now deal with the arrow...
				int newStart = (interactable.GetBubbleLocation().Center.X - BaseGame.CameraWindowRect.X) / 2 - 9;

				arrow.UpdatePosition(false);
				// The arrow moves toward the object's UI x, minus 9 to match the constructor, but
				// stays between the bubble's left edge plus 3 and its right edge minus 23.
				while (arrow.Position.X < newStart && arrow.Position.X < ThreeSlice.Position.Right - 23)
				{
					arrow.Offset.X++;
					arrow.UpdatePosition(false);
				}

				while (arrow.Position.X > newStart && arrow.Position.X > ThreeSlice.Position.Left + 3)
				{
					arrow.Offset.X--;
					arrow.UpdatePosition(false);
				}

				arrow.UpdatePosition(true);

				return change;
			}
		}

		/// <summary>
		/// Both static lists are scratch space, reused across calls and emptied before Open
		/// returns. The bubbles themselves stay alive as children of the root.
		/// </summary>
		static List<BubbleHelp.Bubble> bubbles = new List<BubbleHelp.Bubble>(16);
		static List<IBubbleHelp> scriptableGameObjects_temp = new List<IBubbleHelp>(128);

		public static void Open()
		{
			UIRoot root = UIManagerBase.Instance.AddNewRoot(false, false, true);
			root.BlurGameWorld = Blurer.Modes.Constant;
			root.MainLayer = UIRoot.MainLayers.Lower;
			root.CloseOnCancel = UIRoot.CloseStyles.PlaySoundOnAttempt;
			root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;

			scriptableGameObjects_temp.AddRange(GameStatePlayGame.currentMap.CachedInteractableObjects);
			scriptableGameObjects_temp.AddRange(SimManager.GetAllActiveSims());

			Rectangle camera = BaseGame.CameraWindowRect;
			// Only objects inside the camera shrunk by 64 on each side and 96 on the top and
			// bottom get bubbles, which keeps bubbles away from the screen edges.
			camera.Inflate(-64, -96);

			foreach (IBubbleHelp so in scriptableGameObjects_temp)
			{
				if (so.HasBubbleHelp())
				{
					Rectangle r = so.GetBubbleLocation();

					if (r.Intersects(camera))
					{
						bool exists = false;
						// Objects whose bubble key matches one already built in this call are
						// skipped.
						for (int i = 0; i < bubbles.Count; i++)
						{
							if (bubbles[i].TextKey == so.GetBubbleKey())
								exists = true;
						}

						if (!exists)
						{
							Bubble bubble = new Bubble(root, so);
							// Nameless objects destroy their bubble inside the constructor, so
							// they are left out here.
							if (!bubble.ReadyToDestroy)
								bubbles.Add(bubble);
						}
					}
				}
			}

			scriptableGameObjects_temp.Clear();

			// If there are no bubbles, the root closes at once with no animation.
			if (bubbles.Count == 0)
			{
				root.SetCloseAnimation(UIElementBase.AnimationTypes.None, 0);
				root.Manager.RequestCloseRoot();
				return;
			}

			int limiter = 0;

			while (true)
			{
				bool changes = false;
				foreach (Bubble bubble in bubbles)
				{
					if (bubble.Spread(bubbles))
						changes = true;
				}

				limiter++;
				// At most 101 passes run, even if bubbles keep pushing each other.
				if (!changes || limiter > 100)
					break;
			}

			bubbles.Shuffle();

			// Entry delays are spread across about 45 frames. With 4 bubbles the step is 11,
			// giving delays 0, 11, 22 and 33. With more than 45 bubbles the step truncates to 0.
			int in_each = (int)(45f / bubbles.Count);

			for (int i = 0; i < bubbles.Count; i++)
			{
				bubbles[i].AnimateIn(UIElementBase.AnimationTypes.RightJuggle, 1, 1f, i * in_each);
				bubbles[i].ThreeSlice.AnimateIn(UIElementBase.AnimationTypes.ExpandFromLeft, 1, 1f, i * in_each);
			}

			bubbles.Clear();
		}
	}
}
