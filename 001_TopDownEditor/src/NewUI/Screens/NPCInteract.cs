/*
 * Shows a four-way pop-up menu next to a sim or a pet stall, with one choice each at the top,
 * left, right and bottom. SetSim and SetSim_SellPet build one shared UI root and one menu instance
 * the first time they run. They store the target and flags, then call Appear, which gives each of
 * the four Option children a mode, label and icon. Each frame, Update turns mouse, keyboard or
 * gamepad input into a choice on the selected Option and keeps the menu at the midpoint between
 * player and target. Option.Clicked closes the root before acting, and closing waits for option
 * 0's zoom-out animation to finish.
 */
using System;
using System.Linq;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor.NewUI.Screens
{
	// So the Gift/Talk thingo
	internal class NPCInteract : UIElementBase
	{
		/// <summary>
		/// Smallest width of each option's three-slice background; Appear also adds it to the slice
		/// width to size the option's hit area.
		/// </summary>
		protected const int DEFAULT_SLICE_WIDTH = 64;
		/// <summary>
		/// Created by the first SetupRoot call and re-added on later openings, so the menu and its
		/// four options are built only once.
		/// </summary>
		private static UIRoot root;
		public static NPCInteract npcInteract;
		/// <summary>
		/// Slot index is the option's id and fixes its place: 0 top, 1 left, 2 right, 3 bottom (see
		/// the offsets in Option's constructor).
		/// </summary>
		private NPCInteract.Option[] options;
		public NPCInteract.Option Selected { get; private set; }
		/// <summary>
		/// Set only by SetSim_SellPet; SetSim clears it so a stall from an earlier opening cannot
		/// steer Appear's choices.
		/// </summary>
		public InteractableObject animalStall;
		private bool open;
		/// <summary>
		/// Root frame count at the last SelectOption(Option) call, so hover selection changes at
		/// most once per frame.
		/// </summary>
		private int selectedOptionFrame;
		private int timeoutSelected;
		protected ScriptSimBase sim;
		/// <summary>
		/// When true, Appear puts the Buy option in the top slot instead of Gift or Feed.
		/// </summary>
		private bool selling;
		private bool canTalk;
		private bool canGift;
		private bool canFollow;
		private bool importantDialogue;

		public NPCInteract(UIElementBase parent) : base(parent, new Rectangle(0, 0, 0, 0), true)
		{
			// Each Option gets its slot index as its id, which chooses its arrow sprite,
			// alignment, offset and animation direction.
			options = new NPCInteract.Option[4];
			options[0] = new NPCInteract.Option(this, 0, this);
			options[3] = new NPCInteract.Option(this, 3, this);
			options[1] = new NPCInteract.Option(this, 1, this);
			options[2] = new NPCInteract.Option(this, 2, this);
			UIFeature_Pressable pressable;
			// Pressing the menu element itself, bound to the Close action, requests that the root
			// close.
			pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Close, null, MonoProtoFramework.NewUI.UIFeature_Pressable.MouseClicks.Any, MonoProtoFramework.NewUI.UIFeature_Pressable.ActiveModes.Visible, false, null, false, null), true) as UIFeature_Pressable;
			pressable.Clicked += Manager.RequestCloseRoot;
			// Directions map to slots to match the layout: north 0 (top), south 3 (bottom), east 2
			// (right), west 1 (left).
			BlockScrolling(MonoProtoFramework.NewUI.UIElementBase.Directions.North, () =>
			{
				this.SelectOption(0);
			}, true);
			BlockScrolling(MonoProtoFramework.NewUI.UIElementBase.Directions.South, () =>
			{
				this.SelectOption(3);
			}, true);
			BlockScrolling(MonoProtoFramework.NewUI.UIElementBase.Directions.East, () =>
			{
				this.SelectOption(2);
			}, true);
			BlockScrolling(MonoProtoFramework.NewUI.UIElementBase.Directions.West, () =>
			{
				this.SelectOption(1);
			}, true);
		}

		/// <summary>
		/// Selection by slot from directional input; choosing the current option again returns
		/// early, so the move sound plays only on a real change.
		/// </summary>
		private void SelectOption(int id)
		{
			if (Selected == options[id])
			{
				return;
			}
			Selected = options[id];
			SoundManager.PlaySound("UI-Move", 1f, 0f, false, 0);
		}

		/// <summary>
		/// The first call creates the root with click-outside-to-close, no blur, no close animation
		/// and a hidden cursor, then builds the menu inside it; later calls re-add the same root.
		/// The open sound plays on every call.
		/// </summary>
		private static void SetupRoot()
		{
			if (root == null)
			{
				root = UIManagerBase.Instance.AddNewRoot(false, false, true, UIRoot.SoundSets.None, null);
				root.ClickOutsideAction = MonoProtoFramework.NewUI.UIRoot.ClickOutsideActions.RequestClose;
				root.BlurGameWorld = MonoProtoFramework.Blurer.Modes.None;
				root.SetCloseAnimation(UIElementBase.AnimationTypes.None, 1f, 1f, null);
				root.Cursor.CanBeVisible = false;
				npcInteract = new NPCInteract(root);
			}
			else
			{
				UIManagerBase.Instance.AddRoot(root, false);
			}
			SoundManager.Play("UI_Root_Open", 1, 0, 0, SoundManager.Types.SFX);
		}

		/// <summary>
		/// The flags must be stored before Appear, because Appear reads selling; SetPosition runs
		/// after sim is stored because it returns early when sim is null.
		/// </summary>
		public static void SetSim(ScriptSimBase sim, bool selling, bool canTalk, bool canGift, bool canFollow, bool importantDialogue)
		{
			NPCInteract.SetupRoot();
			npcInteract.sim = sim;
			npcInteract.SetPosition();
			npcInteract.selling = selling;
			npcInteract.canTalk = canTalk;
			npcInteract.canGift = canGift;
			npcInteract.canFollow = canFollow;
			npcInteract.importantDialogue = importantDialogue;
			npcInteract.animalStall = null;
			npcInteract.Appear(sim);
		}

		//Set to center of inbetween players and sim
		private void SetPosition()
		{
			if(sim == null)
			{
				return;
			}

			// Example: sim center (400,300) and player center (200,100) give center (300,200);
			// with the camera at (100,100) this becomes (200,100)/2 = (100,50), then (100,42)
			// after the 8 px lift, and the Y clamp below raises it to 96.
			Point center = ((sim.moveComp.Location.Center + GameStatePlayGame.player.MovementComp.Location.Center) / new Point(2));

			Point pos = ((center - BaseGame.CameraWindowRect.Location) / new Point(2)) + new Point(0, -8);

			// Keeps the anchor at least 128 px from the left and right edges of the root and 96 px
			// from the top and bottom, leaving room for the options laid out around it.
			pos.X = MathHelper.Clamp(pos.X, 128, root.Offset.Width - 128);
			pos.Y = MathHelper.Clamp(pos.Y, 96, root.Offset.Height - 96);

			npcInteract.Offset.Location = pos;
		}

		/// <summary>
		/// Stall variant. It places the menu once between the stall and the player using the same
		/// math as SetPosition, clears every flag, stores the stall and passes no sim to Appear, so
		/// Appear picks the pet-stall modes.
		/// </summary>
		public static void SetSim_SellPet(ScriptSimBase sim, InteractableObject animalStall)
		{
			NPCInteract.SetupRoot();
			npcInteract.sim = sim;

			Point center = ((animalStall.Location.Center + GameStatePlayGame.player.MovementComp.Location.Center) / new Point(2));

			Point pos = ((center - BaseGame.CameraWindowRect.Location) / new Point(2)) + new Point(0, -8);

			pos.X = MathHelper.Clamp(pos.X, 128, root.Offset.Width - 128);
			pos.Y = MathHelper.Clamp(pos.Y, 96, root.Offset.Height - 96);

			npcInteract.Offset.Location = pos;
			npcInteract.selling = false;
			npcInteract.canTalk = false;
			npcInteract.canGift = false;
			npcInteract.canFollow = false;
			npcInteract.importantDialogue = false;
			npcInteract.animalStall = animalStall;
			npcInteract.Appear(null);
		}

		/// <summary>
		/// The parameter hides the sim field. Example for a stall (sim null, animalStall set): the
		/// top slot becomes Feed, the left SwapPet, the right DiscardPet and the bottom Close.
		/// </summary>
		private void Appear(ScriptSimBase sim)
		{
			Visible = true;
			root.Visible = true;
			open = true;
			// Follow state comes from the sim's personality; a null sim counts as not following.
			bool isFollower = sim != null ? sim.Personality.ToldToFollow : false;
			// Nothing is highlighted at first. While Selected is null, the bottom option's press
			// stays enabled and an accept press in Update closes the menu.
			Selected = null;
			options[0].Appear(Option.Modes.Gift);
			// Left slot: Talk for NPCs, then SwapPet for a stall, then Ride or Pet. With a null
			// sim only the stall branch avoids calling sim.CanRide, so Appear(null) needs
			// animalStall to be set.
			if (sim as ScriptSim_NPC != null)
			{
				options[1].Appear(Option.Modes.Talk);
			}
			else if (animalStall != null)
			{
				options[1].Appear(Option.Modes.SwapPet);
			}
			else if (sim.CanRide())
			{
				options[1].Appear(Option.Modes.Ride);
			}
			else
			{
				options[1].Appear(Option.Modes.Pet);
			}
			// Top slot: Buy when selling, Gift for an NPC, otherwise Feed.
			if (selling)
			{
				options[0].Appear(Option.Modes.Selling);
			}
			else if (sim as ScriptSim_NPC != null)
			{
				options[0].Appear(Option.Modes.Gift);
			}
			else
			{
				options[0].Appear(Option.Modes.Feed);
			}
			// Right slot, first match wins: stall discard, baby NPC play, Status, StopFollow,
			// Follow. Example: a known adult NPC who is not family and not following, outside a
			// marriage visit, gets Status.
			if (animalStall != null)
			{
				options[2].Appear(Option.Modes.DiscardPet);
			}
			else if (sim as ScriptSim_NPC != null && sim.IsBaby())
			{
				options[2].Appear(Option.Modes.Play);
			}
			else if (ShowInfoOption(sim, isFollower))
			{
				options[2].Appear(Option.Modes.Status);
			}
			else if (isFollower)
			{
				options[2].Appear(Option.Modes.StopFollow);
			}
			else
			{
				options[2].Appear(Option.Modes.Follow);
			}
			options[3].Appear(Option.Modes.Close);
			// When a sibling-intro order is on top of the sim's brain orders, the Gift and right
			// options are hidden, leaving only the left option and Cancel.
			if ((sim != null ? sim.BrainOrders?.GetTop() : null) as SimOrder_SiblingIntro != null)
			{
				options[0].Disabled = MonoProtoFramework.NewUI.UIElementBase.DisabledValues.Hidden;
				options[2].Disabled = MonoProtoFramework.NewUI.UIElementBase.DisabledValues.Hidden;
			}
			GameStatePlayGame.player.MovementComp.ClearMovedThisFrame();
		}

		/// <summary>
		/// Selection driven by mouse hover from Option.Update, or null from Update to clear it. The
		/// move sound plays only when the mouse is not in use, and the frame guard limits changes
		/// to one per root frame.
		/// </summary>
		protected void SelectOption(NPCInteract.Option option)
		{
			if (selectedOptionFrame == root.Frames)
			{
				return;
			}
			selectedOptionFrame = root.Frames;
			if (Selected != option && !Manager.UsingMouse)
			{
				SoundManager.PlaySound("UI-Move", 1f, 0f, false, 0);
			}
			Selected = option;
		}

		protected override void Update()
		{
			if(!open)
			{
				return;
			}

			// When the pointer is over no option, selection is cleared, and the bottom option's
			// press becomes the enabled fallback.
			if (UIManagerBase.UsingMouseDisplayMode)
			{
				bool selected = false;
				foreach (NPCInteract.Option option in options)
				{
					if (option.PressableElement.MouseOver(true))
					{
						selected = true;
					}
				}
				if (!selected)
				{
					SelectOption(null);
				}
			}
			// Unless gamepad click mode is configured, the interact mapping activates the selected
			// option, or closes the menu when nothing is selected.
			if (UIManagerBase.GamepadDisplayMode && !ConfigSetup.UseClickForGamepad)
			{
				if(GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_INTERACT))
				{
					if (Selected != null)
					{
						Selected.Clicked();
					}
					else
					{
						End();
					}
				}
			}
			// Keyboard and mouse path: accept or a primary click activates the selection, so
			// clicking away from every option closes the menu.
			if (!UIManagerBase.GamepadDisplayMode && !ConfigSetup.UseClickForKBM)
			{
				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || GameStatePlayGame.IsPrimaryMouseButtonClicked())
				{
					if (Selected != null)
					{
						Selected.Clicked();
					}
					else
					{
						End();
					}
				}
			}

			// The sim's and the player's animations are advanced here, the player's only when not
			// riding. Then the camera follows the player and the menu is placed again, so it
			// tracks both as they move.
			sim?.AnimComp?.Update(sim);
			if(!GameStatePlayGame.player.IsRiding())
			{
				GameStatePlayGame.player.animComponent?.Update(GameStatePlayGame.player);
			}
			GameStatePlayGame.player.ScrollCameraToPlayer(false, false, 3f);
			SetPosition();
		}

		/// <summary>
		/// Close handshake: the first call starts every option's zoom-out, and the check on option
		/// 0's animation stops later calls from restarting it. The menu reports Closing until
		/// option 0 is no longer visible.
		/// </summary>
		protected override UIElementBase.CloseStates ReadyToCloseB()
		{
			if (options[0].Animation != MonoProtoFramework.NewUI.UIElementBase.Animations.Disappearing)
			{
				foreach (NPCInteract.Option option in options)
				{
					option.Disappear();
				}
			}
			if (options[0].Visible)
			{
				return UIElementBase.CloseStates.Closing;
			}
			return UIElementBase.CloseStates.ReadyToClose;
		}

		private void End()
		{
			Manager.RequestCloseRoot();
		}

		/// <summary>
		/// True only for an NPC who is not player family, is not needed to follow for a player
		/// task, is not already following, and when it is not marriage-visit time. That last check
		/// uses the player's targeted sim ID, not the sim argument.
		/// </summary>
		private bool ShowInfoOption(ScriptSimBase sim, bool alreadyFollowing)
		{
			if(sim as ScriptSim_NPC != null)
			{
				if(sim.IsPlayerFamily() || GameStatePlayGame.player.ptm.PlayerTaskNeedsSimToFollow(sim))
				{
					return false;
				}

				// not on a date
				if(!GameStatePlayGame.player.ptm.IsMarriageVisitPlaceTime(GameStatePlayGame.player.TargetedSim.UniqueID) && !alreadyFollowing)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// One arm of the menu. Its id fixes layout, Appear sets its mode, text and icon, and
		/// Update animates its highlight and press feedback every frame.
		/// </summary>
		internal class Option : UIElementBase
		{
			private int id;
			private UISprite spriteIcon;
			private UISprite spriteArrow;
			private UILabel label;
			private NPCInteract npcInteract;
			/// <summary>
			/// Set by the last Appear. Clicked checks it for Status and Play, and otherwise routes
			/// by id.
			/// </summary>
			public NPCInteract.Option.Modes Mode { get; private set; }
			private bool SelectedOption
			{
				get
				{
					return this.npcInteract.Selected == this;
				}
			}
			public UIElementBase PressableElement
			{
				get
				{
					return this.pressableElement;
				}
			}

			public enum Modes
			{
				Talk,
				Gift,
				Status,
				Close,
				Ride,
				Pet,
				Selling,
				Feed,
				Follow,
				StopFollow,
				DiscardPet,
				SwapPet,
				Play
			}

			private float lerp;
			/// <summary>
			/// Phase in radians of the icon's bobbing; it grows by 0.125 each frame while the icon
			/// is animating.
			/// </summary>
			private float animateIcon;
			private ThreeSlice threeSlice;
			private UIElementBase pressableElement;
			private UIFeature_Pressable press;
			private UIEmpty container;
			private UISim avatar;

			public Option(UIElementBase parent, int id, NPCInteract npcInteract) : base(parent, new Rectangle(0, 0, 80, 32), false)
			{
				this.id = id;
				this.npcInteract = npcInteract;
				container = new UIEmpty(this, new Rectangle(0, 0, Offset.Width, Offset.Height));
				threeSlice = new ThreeSlice(container, "UI/ThreeSlice", "interact", new Point(0, 10), NPCInteract.DEFAULT_SLICE_WIDTH, null);
				// Invisible hit area larger than the visible option; Appear resizes it around the
				// three-slice.
				pressableElement = new UISolidColor(this, new Rectangle(-16, -16, 16, Offset.Height + 32), Color.Transparent);
				switch (id)
				{
				case 0:
					spriteArrow = new UISprite(container, "UI/Misc", "interact_top", new Point(-20, 9)).Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.Bottom) as UISprite;
					break;

				case 1:
					spriteArrow = new UISprite(container, "UI/Misc", "interact_side", new Point(9, 4)).Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.Right) as UISprite;
					threeSlice.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.TopRight);
					break;

				case 2:
					spriteArrow = (new UISprite(container, "UI/Misc", "interact_side", new Point(-9, 4))
					{
						SpriteEffect = SpriteEffects.FlipHorizontally
					}).Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.Left) as UISprite;
					break;

				case 3:
					spriteArrow = new UISprite(container, "UI/Misc", "interact_bottom", new Point(20, 1)).Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.Top) as UISprite;
					threeSlice.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.TopRight);
					break;
				}

				label = new UILabel(container, "Test", new Point(30, 12), MonoProtoFramework.NewUI.UILabel.TextHAlignments.Left, MonoProtoFramework.NewUI.UILabel.TextVAlignments.Top, int.MaxValue, MonoProtoFramework.NewUI.UILabel.WriteStyles.AutoFit, MonoProtoFramework.TextStyleEnum.UI_VeryLarge, false, null, true);
				spriteIcon = new UISprite(container, "UI/Icons", "npc_interact_talk", new Point(6, 4));
				switch (id)
				{
				case 0:
					this.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.Bottom);
					this.spriteIcon.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.TopLeft);
					break;

				case 1:
					this.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.Right);
					this.spriteIcon.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.TopRight);
					this.spriteIcon.Offset.X = -4;
					this.label.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.TopRight);
					this.label.TextHAlignment = MonoProtoFramework.NewUI.UILabel.TextHAlignments.Right;
					this.label.Offset.X = -30;
					break;

				case 2:
					this.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.Left);
					this.spriteIcon.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.TopLeft);
					break;

				case 3:
					this.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.Top);
					this.spriteIcon.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.TopRight);
					this.spriteIcon.Offset.X = -4;
					this.label.Align(MonoProtoFramework.NewUI.UIElementBase.Aligns.TopRight);
					this.label.TextHAlignment = MonoProtoFramework.NewUI.UILabel.TextHAlignments.Right;
					this.label.Offset.X = -30;
					break;
				}

				// Resulting offsets: id 0 (20,-32), id 1 (-40,0), id 2 (40,0), id 3 (-20,32).
				Offset.X = ((id == 2) ? 40 : ((id != 1) ? 0 : -40));
				Offset.X += ((id == 3) ? -20 : ((id == 0) ? 20 : 0));
				Offset.Y = ((id == 3) ? 32 : ((id == 0) ? -32 : 0));
				originalOffset = this.Offset;
				press = AddFeature(new UIFeature_Pressable(pressableElement, UIManagerBase.Actions.Select, null, MonoProtoFramework.NewUI.UIFeature_Pressable.MouseClicks.Left, MonoProtoFramework.NewUI.UIFeature_Pressable.ActiveModes.Visible, false, null, false, null), true) as UIFeature_Pressable;
				press.Clicked += this.Clicked;
				// After each close, the option clears the sim from its Status avatar. The handler
				// is registered once per option, and the root exists before any option is built.
				NPCInteract.root.AfterClose += delegate
				{
					this.avatar?.SetSim((ScriptSimBase)null, MonoProtoFramework.NewSprites.NewSprite.Origins.BottomCenter, null);
				};
			}

			/// <summary>
			/// A disabled option only shakes. Otherwise the menu is asked to close first, then
			/// Status opens the character screen and Play creates the baby mood if missing. Ids 0,
			/// 1 and 2 send GIFT, TALK and COMMAND to the player whatever the mode; id 3 (Cancel)
			/// only closes.
			/// </summary>
			public void Clicked()
			{
				if (base.Disabled != MonoProtoFramework.NewUI.UIElementBase.DisabledValues.None)
				{
					Shake(1f, MonoProtoFramework.NewUI.UIElementBase.ShakeModes.X);
				}
				else
				{
					this.npcInteract.End();
					if (Mode == NPCInteract.Option.Modes.Status)
					{
						CharacterStatus.Open(GameStatePlayGame.player, this.npcInteract.sim as ScriptSim_NPC, false);
						return;
					}
					if (Mode == NPCInteract.Option.Modes.Play)
					{
						if (this.npcInteract.sim.saveData.babyMood == null)
						{
							this.npcInteract.sim.saveData.babyMood = new BabyMood();
						}
						this.npcInteract.sim.saveData.babyMood.BabyPlay(this.npcInteract.sim);
						return;
					}
					if (this.id == 0)
					{
						GameStatePlayGame.player.HandleAInteractMenuChoice(ChosenOption.GIFT);
						return;
					}
					if (this.id == 1)
					{
						GameStatePlayGame.player.HandleAInteractMenuChoice(ChosenOption.TALK);
						return;
					}
					if (this.id == 2)
					{
						GameStatePlayGame.player.HandleAInteractMenuChoice(ChosenOption.COMMAND);
					}
				}
			}

			protected override void DisabledUpdate()
			{
				Update();
			}

			protected override void Update()
			{
				// Only the selected option accepts presses, except the bottom option, which also
				// accepts them while nothing is selected.
				press.Enabled = SelectedOption;
				if (id == 3 && npcInteract.Selected == null)
				{
					press.Enabled = true;
				}
				if (SelectedOption)
				{
					// Moves 0.2 per frame, so it goes fully on or off in five frames.
					lerp = Math.Min(lerp + 0.2f, 1f);
				}
				else
				{
					lerp = Math.Max(lerp - 0.2f, 0f);
				}
				// Hover selects only once the appear animation is past halfway, so options do not
				// take the selection while still zooming in.
				if (UIManagerBase.UsingMouseDisplayMode && AnimateLerp > 0.5f && pressableElement.MouseOver(true))
				{
					npcInteract.SelectOption(this);
				}
				// Bobbing continues after deselection until the icon is back at rest. Example:
				// from phase 1.0, sin·2 ≈ 1.68 rounds to 2; near phase 3.125 it rounds to 0, so
				// the offset matches and the phase resets.
				if (base.Disabled == DisabledValues.None && (SelectedOption || spriteIcon.Offset.Y != spriteIcon.OriginalOffset.Y))
				{
					animateIcon += 0.125f;
				}
				else
				{
					animateIcon = 0f;
				}
				spriteIcon.Offset.Y = spriteIcon.OriginalOffset.Y - (int)Math.Round(Math.Sin(animateIcon) * 2.0);
				if (avatar != null)
				{
					avatar.Offset.Y = spriteIcon.Offset.Y;
				}
				// The pressed, selected option's content drops 1 px while held.
				container.Offset.Y = (SelectedOption && press.State == UIFeature_Pressable.States.BeingPressed) ? 1 : 0;
				label.DoNotQueue = true;
				label.OverrideInnerColor = new Color?((base.Disabled == DisabledValues.None && SelectedOption) ? Color.White : TextStyleManager.COLOR_UI_GOLD);
				threeSlice.SetSprite(SelectedOption ? "interact_hover" : "interact");
				switch (this.id)
				{
				case 0:
					this.spriteArrow.SetSprite("UI/Misc", (this.SelectedOption ? "interact_top_hover" : "interact_top"));
					break;

				case 3:
					this.spriteArrow.SetSprite("UI/Misc", (this.SelectedOption ? "interact_bottom_hover" : "interact_bottom"));
					break;

				default:
					this.spriteArrow.SetSprite("UI/Misc", (this.SelectedOption ? "interact_side_hover" : "interact_side"));
					break;
				}
				// Down and up sounds play only on press-state transitions, not on every held
				// frame.
				if (press.PreviousState != press.State)
				{
					if (press.State == UIFeature_Pressable.States.BeingPressed)
					{
						SoundManager.Play("UI-ButtonDown", 1, 0, 0, SoundManager.Types.SFX);
					}
					if (press.PreviousState == UIFeature_Pressable.States.BeingPressed)
					{
						SoundManager.Play("UI-ButtonUp", 1, 0, 0, SoundManager.Types.SFX);
					}
				}
			}

			public void Appear(NPCInteract.Option.Modes mode)
			{
				Mode = mode;
				switch (id)
				{
				case 0:
					base.AnimateIn(MonoProtoFramework.NewUI.UIElementBase.AnimationTypes.ZoomX, 2f, -2f, 0f, false, null, null);
					break;
				case 3:
					base.AnimateIn(MonoProtoFramework.NewUI.UIElementBase.AnimationTypes.ZoomX, 2f, 2f, 0f, false, null, null);
					break;
				case 1:
					base.AnimateIn(MonoProtoFramework.NewUI.UIElementBase.AnimationTypes.ZoomY, 2f, -2f, 0f, false, null, null);
					break;
				case 2:
					base.AnimateIn(MonoProtoFramework.NewUI.UIElementBase.AnimationTypes.ZoomY, 2f, 2f, 0f, false, null, null);
					break;
				}
				this.spriteIcon.Visible = true;
				if (this.avatar != null)
				{
					this.avatar.Visible = false;
				}
				base.Disabled = MonoProtoFramework.NewUI.UIElementBase.DisabledValues.None;
				// Counts as known when there is no sim (stall case) or when the player knows the
				// sim's name.
				bool known = this.npcInteract.sim == null || GameStatePlayGame.player.KnowsInfo(InfoType.NAME, this.npcInteract.sim.UniqueID);
				switch (mode)
				{
				case NPCInteract.Option.Modes.Talk:

					// An unknown permanent sim gets the Introduce label with the important icon
					// instead of the chat-driven icon.
					if (!known && SimManager.PermanentSimLookup.ContainsKey(npcInteract.sim.UniqueID))
					{
						label.SetText(TextManager.Get("UI_Interact_Introduce"), false);
						spriteIcon.SetSprite("UI/Icons", "npc_interact_talk_important");
					}
					else
					{
						switch (Chat.WhatWillCharacterSay(npcInteract.sim))
						{
						case Chat.Chats.Default:
							this.spriteIcon.SetSprite("UI/Icons", "npc_interact_talk_introduce");
							break;
						case Chat.Chats.Important:
						case Chat.Chats.TaskNotification:
							this.spriteIcon.SetSprite("UI/Icons", "npc_interact_talk_important");
							break;
						default:
							this.spriteIcon.SetSprite("UI/Icons", "npc_interact_talk");
							break;
						}
						this.label.SetText(TextManager.Get("UI_Interact_Talk"), false);
					}

					break;

				case NPCInteract.Option.Modes.Gift:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_gift");
					ScriptSim_NPC scriptSim_NPC = this.npcInteract.sim as ScriptSim_NPC;
					// The label switches to the gift-task text when the NPC has wanted items.
					if (scriptSim_NPC != null && scriptSim_NPC.GetItemsWantedList(null, true, null).Count > 0)
					{
						this.label.SetText(TextManager.Get("UI_Interact_GiftTask"), false);
					}
					else
					{
						this.label.SetText(TextManager.Get("UI_Interact_Gift"), false);
					}
					// Gifting is hidden until the sim's name is known.
					if (!known)
					{
						base.Disabled = MonoProtoFramework.NewUI.UIElementBase.DisabledValues.Hidden;
					}
					break;

				case NPCInteract.Option.Modes.Status:
					this.spriteIcon.Visible = false;
					// The avatar is created the first time Status is shown and reused on later
					// openings.
					if (this.avatar == null)
					{
						this.avatar = new UISim(this.container, this.npcInteract.sim, this.spriteIcon.Offset.Location + new Point(-2, 0), false, UISim.Types.Avatar, UISim.Outlines.Full, null, false);
					}
					else
					{
						this.avatar.SetSim(this.npcInteract.sim, MonoProtoFramework.NewSprites.NewSprite.Origins.BottomCenter, null);
					}
					this.avatar.Visible = true;
					// Unknown sims and special secret characters show "Unknown", and the option is
					// hidden.
					if (known && !SimManager.IsSpecialSecretCharacter(this.npcInteract.sim))
					{
						this.label.SetText(this.npcInteract.sim.DisplayName, false);
					}
					else
					{
						this.label.SetText("Unknown", false);
						base.Disabled = MonoProtoFramework.NewUI.UIElementBase.DisabledValues.Hidden;
					}
					break;

				case NPCInteract.Option.Modes.Play:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_play");
					this.label.SetText(TextManager.Get("UI_Play"), false);
					break;

				case NPCInteract.Option.Modes.Close:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_cancel");
					this.label.SetText(TextManager.Get("UI_Cancel"), false);
					break;

				case NPCInteract.Option.Modes.Ride:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_ride");
					this.label.SetText(TextManager.Get("UI_Interact_Ride"), false);
					break;

				case NPCInteract.Option.Modes.Pet:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_pet");
					this.label.SetText(TextManager.Get("UI_Interact_Pet"), false);
					break;

				case NPCInteract.Option.Modes.Selling:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_selling");
					this.label.SetText(TextManager.Get("UI_Interact_Buy"), false);
					break;

				case NPCInteract.Option.Modes.Feed:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_feed");
					if (this.npcInteract.sim == null)
					{
						// With no sim, the pet's name comes from the stall's petID in the
						// permanent sim lookup.
						this.label.SetText(TextManager.GetSub("UI_Interact_Feed", SimManager.PermanentSimLookup[this.npcInteract.animalStall.stall.petID].DisplayName, null), false);
					}
					else
					{
						this.label.SetText(TextManager.GetSub("UI_Interact_Feed", this.npcInteract.sim.DisplayName, null), false);
					}
					break;

				case NPCInteract.Option.Modes.Follow:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_follow");
					this.label.SetText(TextManager.Get("UI_Interact_Follow"), false);
					break;

				case NPCInteract.Option.Modes.StopFollow:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_stopfollow");
					this.label.SetText(TextManager.Get("UI_Interact_Stop"), false);
					break;

				case NPCInteract.Option.Modes.DiscardPet:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_discardpet");
					this.label.SetText(TextManager.Get("UI_GoodsStore_RemovePet"), false);
					break;

				case NPCInteract.Option.Modes.SwapPet:
					this.spriteIcon.SetSprite("UI/Icons", "npc_interact_swappet");
					this.label.SetText(TextManager.Get("UI_Interact_Swap"), false);
					break;
				}

				// Example: label width 50 gives a slice width of max(64, 86) = 86 and a hit width
				// of 86 + 64 = 150. The hit area starts 16 px left for id 1 and 32 px left
				// otherwise; ids run 0–3, so its Y offset is -16 for every option.
				this.threeSlice.Offset.Width = Math.Max(DEFAULT_SLICE_WIDTH, 36 + this.label.RenderedWidth);
				this.pressableElement.Offset.X = this.threeSlice.Offset.X + ((id != 1) ? -32 : -16);
				this.pressableElement.Offset.Y = this.threeSlice.Offset.Y + ((id != 4) ? -16 : 8);
				this.pressableElement.Offset.Width = this.threeSlice.Offset.Width + NPCInteract.DEFAULT_SLICE_WIDTH;
				this.pressableElement.Offset.Height = this.threeSlice.Offset.Height + 32;
			}

			/// <summary>
			/// Option 0 plays the close sound once, when its disappearance starts. Each option
			/// zooms out along the same axis it zoomed in on.
			/// </summary>
			public void Disappear()
			{
				if (id == 0 && Visible)
				{
					if (Animation != Animations.Disappearing)
					{
						SoundManager.PlaySound("UI_Root_Close", 1f, 0f, false, 0);
					}
				}
				switch (id)
				{
				case 0:
					base.AnimateOut(AnimationTypes.ZoomX, 3f, 1f, 0f, false, false, false);
					return;
				case 3:
					base.AnimateOut(AnimationTypes.ZoomX, 3f, -1f, 0f, false, false, false);
					return;
				case 1:
					base.AnimateOut(AnimationTypes.ZoomY, 3f, 1f, 0f, false, false, false);
					return;
				case 2:
					base.AnimateOut(AnimationTypes.ZoomY, 3f, -1f, 0f, false, false, false);
					break;
				default:
					return;
				}
			}
		}
	}
}
