/*
 * Draws and runs a 32-segment prize wheel for an NPC. The constructor lays out coloured runs of
 * segments from per-result counts. The player spins it by dragging with the mouse, flicking the
 * thumbstick, or holding and releasing a control hint. Update runs a per-frame state machine from
 * idle through spinning and settling to completion, and several states share UpdateSpinning, which
 * advances the rotation and starts friction at a random moment. The ticker code after the state
 * machine deflects the ticker, plays hit sounds and moves Spinning into Settle once velocity
 * crosses zero. When the wheel stops, the segment nearest the top decides the WheelResult, its run
 * flashes, and after 120 frames the root closes and the result and a dialogue line follow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Screens
{
	/// <summary>
	/// The element is 300 by 300, and most child sprites use (150,150) as the wheel centre, so
	/// resizing means moving those points together.
	/// </summary>
	internal class WheelOfDelight : UIElementBase
	{
		private WheelOfDelight.States state;
		private WheelResult result;
		
		/// <summary>
		/// Indexed by (int)WheelResult in Icon, so the order must match the enum;
		/// PLACEHOLDER_COLOURS below is indexed the same way, and both hold eight entries.
		/// </summary>
		private static readonly string[] ICONS = new string[]
		{
			"misfire",
			"nothappening",
			"bad",
			"average",
			"good",
			"amazing",
			"conception",
			"twins"
		};
		
		private static readonly Color[] PLACEHOLDER_COLOURS = new Color[]
		{
			new Color(2, 153, 177),
			new Color(69, 192, 208),
			new Color(124, 209, 203),
			new Color(167, 116, 213),
			new Color(213, 67, 143),
			new Color(239, 38, 13),
			Color.Yellow,
			Color.Yellow
		};
		
		/// <summary>
		/// Rotation is in radians and never wrapped; baseRotation is the anchor that drag,
		/// thumbstick and wind-up offsets are measured from.
		/// </summary>
		private float rotation;
		private float baseRotation;
		private float velocity;
		private float clickAngle;
		/// <summary>
		/// Fraction of the way through the current 11.25 degree notch gap, from 0 to below 1.
		/// </summary>
		private float angleForTicker;
		private float randomFriction;
		/// <summary>
		/// Holds the previous frame's stick X, so Thumbsticked only returns to Idle after the stick
		/// has rested for two frames.
		/// </summary>
		private float thumbstickLimit;
		private bool beginSlowing;
		/// <summary>
		/// True means positive rotation; it picks which ticker branch in Update applies.
		/// </summary>
		private bool spinDirection;
		/// <summary>
		/// Starts at 0 and rises by 0.1 each time the looping music restarts, so the pitch climbs
		/// to 1 over ten restarts.
		/// </summary>
		private float musicPitch;
		/// <summary>
		/// Limits hit sounds to one per peg pass; it is re-armed when the ticker leaves the peg
		/// zone.
		/// </summary>
		private bool playedSound;
		private WheelOfDelight.Segment topMost;
		private int completeCounter;
		/// <summary>
		/// Holds the last ten per-frame drag deltas, whose average becomes the release velocity.
		/// </summary>
		private List<float> dragVelocities;
		private UISprite wheel;
		private UISprite ticker;
		private UISprite arrowIcon;
		private List<WheelOfDelight.Segment> segments;
		private List<UISprite> notches;
		private SoundEffectInstance music;
		private UIFeature_Pressable pressable;
		private UI_ControlHint autoSpin;
		private ScriptSim_NPC npc;
		private UISim uiSim;
		private float autoWindUp;
		public static void Open(ScriptSim_NPC theLuckySim)
		{
			// The wheel lives on its own new root, so closing that root closes the whole wheel.
			UIRoot newRoot = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.None, null);
			new WheelOfDelight(newRoot, theLuckySim).Align(UIElementBase.Aligns.Center);
		}
		
		public WheelOfDelight(UIElementBase parent, ScriptSim_NPC theLuckySim) : base(parent, new Rectangle(0, 0, 300, 300), false)
		{
			npc = theLuckySim;
			GameStatePlayGame.player.ui_Wheel.Setup(theLuckySim);
			wheel = new UISprite(this, "UI/WheelOfDelight", "wheel_back", new Point(150, 150));
			wheel.Sprite.SetOrigin(MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter);
			segments = new List<WheelOfDelight.Segment>(32);
			for (int i = 0; i < 32; i++)
			{
				segments.Add(new WheelOfDelight.Segment(this, i));
			}
			// Orders result indices by alternating the largest and smallest remaining counts. For
			// example, counts [4,10,2] give order 1,2,0, and because the comparison is strict,
			// ties keep the lower index.
			List<int> list = GameStatePlayGame.player.ui_Wheel.GenerateSegmentCount();
			List<int> runOrder = new List<int>();
			bool pickLargest = true;
			while (runOrder.Count < list.Count)
			{
				int nextIndex = -1;
				for (int j = 0; j < list.Count; j++)
				{
					if (!runOrder.Contains(j) && (nextIndex == -1 || (pickLargest && list[j] > list[nextIndex]) || (!pickLargest && list[j] < list[nextIndex])))
					{
						nextIndex = j;
					}
				}
				runOrder.Add(nextIndex);
				pickLargest = !pickLargest;
			}
			int segment_count = 0;
			for (int k = 0; k < runOrder.Count; k++)
			{
				int resultIndex = runOrder[k];
				for (int l = 0; l < list[resultIndex]; l++)
				{
					segments[segment_count].SetColor(PLACEHOLDER_COLOURS[resultIndex], (WheelResult)resultIndex);
					segment_count++;
				}
				if (list[resultIndex] > 0)
				{
					// Places the icon at the middle of the run just filled. For example, a run of
					// 10 ending at segment_count 10 gives (10-5)/32 of a full turn.
					new WheelOfDelight.Icon(this, wheel, (WheelResult)resultIndex, (segment_count - (float)list[resultIndex] / 2) / 32f * MathHelper.TwoPi);
				}
			}
			ticker = new UISprite(this, "UI/WheelOfDelight", "ticker", new Point(150, 8));
			ticker.Sprite.SetOrigin(6f, 6f);
			UISprite outer = new UISprite(this, "UI/WheelOfDelight", "outer", new Point(150, 150));
			outer.Sprite.SetOrigin(MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter);
			UISprite inner = new UISprite(this, "UI/WheelOfDelight", "inner", new Point(152, 149));
			inner.Sprite.SetOrigin(MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter);
			uiSim = new UISim(inner, theLuckySim, new Point(-12, -12), true, UISim.Types.Avatar, UISim.Outlines.None, null, false);
			notches = new List<UISprite>(32);
			for (int notchIndex = 0; notchIndex < 32; notchIndex++)
			{
				UISprite notch = new UISprite(this, "UI/WheelOfDelight", "notch", new Point(150, 150));
				// The origin sits 132 px down the notch sprite, so each notch swings around the
				// wheel centre at that radius.
				notch.Sprite.SetOrigin(3f, 132f);
				notches.Add(notch);
			}
			this.pressable = base.AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.WalkTowards, null, UIFeature_Pressable.MouseClicks.LMB, UIFeature_Pressable.ActiveModes.Both, false, null, false, null), true) as UIFeature_Pressable;
			this.pressable.DownClicked += this.MouseDown;
			this.dragVelocities = new List<float>();
			this.autoSpin = new UI_ControlHint(this.Root, UIRoot.Corners.BottomLeft, "UI_WheelOfDelight_Auto", UIManagerBase.Actions.WalkTowards, null, false, false, false, UIControlHintBase.Modes.FreeOneKey, null, null);
			UISprite arrows = new UISprite(this, "UI/WheelOfDelight", "arrows", new Point(0, 96));
			this.arrowIcon = arrows.Align(UIElementBase.Aligns.Center) as UISprite;
			// Gives each wheel a small extra per-frame slowdown from 0 to below 0.00002, so
			// identical spins stop at different places.
			this.randomFriction = BaseGame.randgenerator.Next(200) / 10000000f;
			// Starts at a random whole degree from 0 to 359.
			this.rotation = MathHelper.ToRadians(BaseGame.randgenerator.Next(360));
		}
		
		private void MouseDown()
		{
			// Grabs are only accepted while Idle; clickAngle is the mouse angle that the drag is
			// measured from.
			if (this.state == WheelOfDelight.States.Idle)
			{
				this.clickAngle = VectorMath.AngleBetween(this.Position.Center.ToVector2(), this.MousePosition.ToVector2());
				this.state = WheelOfDelight.States.Grabbed;
			}
		}
		
		/// <summary>
		/// Callers set velocity and direction around this call; this method only switches state and
		/// starts the looping music.
		/// </summary>
		private void ActivateSpin()
		{
			this.autoSpin.Visible = false;
			this.music = SoundManager.Play("WheelOfDelights", 1f, 0f, 0, SoundManager.Types.SFX);
			this.state = WheelOfDelight.States.Spinning;
		}
		
		protected override UIElementBase.CloseStates ReadyToCloseB()
		{
			// Stops the looping music before the root closes so it does not outlive the wheel.
			this.StopLoopSound();
			return UIElementBase.CloseStates.Closeable;
		}
		
		private void StopLoopSound()
		{
			if (this.music != null)
			{
				this.music.Stop();
				this.music = null;
			}
		}
		protected override void Update()
		{
			// Captured before any state moves the wheel, so the ticker code can sample between
			// last frame's and this frame's angles.
			float previousDegrees = MathHelper.ToDegrees(this.rotation) % 360f;
			this.arrowIcon.Visible = false;
			if (this.state == WheelOfDelight.States.Idle)
			{
				if (Math.Abs(GameStatePlayGame.keybindings.PrimaryThumbstick().X) > 0.01f)
				{
					this.state = WheelOfDelight.States.Thumbsticked;
				}
				else
				{
					this.autoWindUp = 0f;
					this.baseRotation = this.rotation;
					// Lets leftover velocity from a weak release keep coasting while Idle, and
					// keeps baseRotation following the wheel.
					this.UpdateSpinning();
					this.autoSpin.Visible = true;
					if (this.autoSpin.Pressable.State == UIFeature_Pressable.States.Released)
					{
						this.state = WheelOfDelight.States.Auto;
					}
					// Blinks the arrows for 8 frames on and 8 off.
					this.arrowIcon.Visible = (base.Root.Frames % 16 < 8);
				}
			}
			else if (this.state == WheelOfDelight.States.Thumbsticked)
			{
				this.autoSpin.Visible = false;
				// Half of one 11.25 degree segment, so the stick's rest position lands between
				// notches.
				float restAngle = 5.625f / 180f * MathHelper.Pi;
				float stickX = GameStatePlayGame.keybindings.PrimaryThumbstick().X;
				// Returns to Idle only when the stick is centred now and was last frame, and the
				// wheel has eased back to its rest angle.
				if (Math.Abs(stickX) < 0.01f && Math.Abs(this.thumbstickLimit) < 0.01f && Math.Abs(this.rotation - this.baseRotation - restAngle) < 0.01f)
				{
					this.state = WheelOfDelight.States.Idle;
				}
				else
				{
					this.thumbstickLimit = stickX;
					float previousRotation = this.rotation;
					// Eases 10% of the remaining gap per frame toward an angle offset by stick X
					// in radians; velocity is the resulting per-frame step.
					this.rotation += (this.baseRotation - stickX + restAngle - this.rotation) * 0.1f;
					this.velocity = this.rotation - previousRotation;
					if (this.velocity < 0f)
					{
						this.spinDirection = false;
					}
					if (this.velocity > 0f)
					{
						this.spinDirection = true;
					}
					// A flick is detected when the wheel swings back past its base angle faster
					// than 0.05 per frame. A random kick below 0.05 is then added in the direction
					// of travel before spinning.
					if (this.rotation - this.baseRotation >= 0f && this.velocity < -0.05f)
					{
						this.velocity -= BaseGame.randgenerator.Next(250) / 1000f / 5f;
						this.ActivateSpin();
					}
					if (this.rotation - this.baseRotation <= 0f && this.velocity > 0.05f)
					{
						this.velocity += BaseGame.randgenerator.Next(250) / 1000f / 5f;
						this.ActivateSpin();
					}
				}
			}
			else if (this.state == WheelOfDelight.States.Grabbed)
			{
				this.autoSpin.Visible = false;
				float rotation = this.rotation;
				// The wheel follows the mouse's change in angle around the centre since the click.
				this.rotation = this.baseRotation + VectorMath.AngleBetween(this.Position.Center.ToVector2(), this.MousePosition.ToVector2()) - this.clickAngle;
				float delta = this.rotation - rotation;
				// Wraps the delta into -pi..pi, so crossing the angle seam does not read as a
				// near-full-turn jump.
				if (delta > MathHelper.Pi)
				{
					delta -= MathHelper.TwoPi;
				}
				if (delta < -MathHelper.Pi)
				{
					delta += MathHelper.TwoPi;
				}
				// Each sample is clamped to 0.5 so one jumpy frame cannot dominate the average.
				this.dragVelocities.Add(MathHelper.Clamp(delta, -0.5f, 0.5f));
				if (this.dragVelocities.Count > 10)
				{
					this.dragVelocities.RemoveAt(0);
				}
				this.velocity = 0f;
				using (List<float>.Enumerator enumerator = this.dragVelocities.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						float dragVelocity = enumerator.Current;
						this.velocity += dragVelocity;
					}
				}
				// The count is at least 1 here because a sample was added above.
				this.velocity /= this.dragVelocities.Count;
				if (this.velocity > 0.001f)
				{
					this.spinDirection = true;
				}
				if (this.velocity < -0.001f)
				{
					this.spinDirection = false;
				}
				if (!BaseGame.mouseInput.mouseLeftPressed)
				{
					// A release faster than 0.05 rad per frame spins the wheel; anything slower
					// drops back to Idle, where UpdateSpinning lets it coast.
					if (Math.Abs(this.velocity) > 0.05f)
					{
						this.ActivateSpin();
						this.spinDirection = (this.velocity > 0f);
					}
					else
					{
						this.state = WheelOfDelight.States.Idle;
					}
					this.dragVelocities.Clear();
				}
			}
			else if (this.state == WheelOfDelight.States.Auto)
			{
				if (this.autoSpin.Pressable.Pressed)
				{
					// Wind-up closes 5% of the gap to 1 per frame: 0.05, then 0.0975, and so on,
					// pulling the wheel back by that many radians.
					this.autoWindUp += (1f - this.autoWindUp) * 0.05f;
					this.rotation = this.baseRotation - this.autoWindUp;
					this.spinDirection = false;
				}
				else if (this.autoWindUp > 0f)
				{
					this.ActivateSpin();
					// Gives a launch speed from windUp/5 to just below (windUp+1)/5.
					// UpdateSpinning still caps the actual step at 0.08 per frame.
					this.velocity = (this.autoWindUp + BaseGame.randgenerator.Next(1000) / 1000f) / 5f;
					this.spinDirection = true;
					this.baseRotation = this.rotation;
				}
				else
				{
					this.autoWindUp += -this.autoWindUp * 0.1f;
				}
			}
			else if (this.state == WheelOfDelight.States.Spinning)
			{
				this.UpdateSpinning();
				// Restarts the music each time it finishes, recreating it if the instance was
				// disposed, and raises the pitch each loop.
				if (this.music.State == SoundState.Stopped)
				{
					if (this.music.IsDisposed)
					{
						this.music = SoundManager.Play("WheelOfDelights", 1f, 0f, 0, SoundManager.Types.SFX);
					}
					this.music.Pitch = Math.Min(1f, this.musicPitch);
					this.musicPitch += 0.1f;
					this.music.Play();
				}
			}
			else if (this.state == WheelOfDelight.States.Settle)
			{
				this.UpdateSpinning();
				// Exact zero is reachable because UpdateSpinning clamps velocity to 0 with
				// Math.Max and Math.Min.
				if (this.velocity == 0f)
				{
					this.Complete();
				}
			}
			else if (this.state == WheelOfDelight.States.Complete)
			{
				this.UpdateSpinning();
				this.completeCounter++;
				// Waits 120 frames to show the result. The close is requested before GiveResult
				// runs, and the dialogue opens from the AfterClose handler set in Complete.
				if (this.completeCounter == 120)
				{
					base.Manager.RequestCloseRoot();
					UI_Wheel.GiveResult(this.topMost.Result, this.npc, true);
				}
			}
			this.wheel.Rotation = this.rotation;
			foreach (WheelOfDelight.Segment segment in this.segments)
			{
				segment.Sprite.Rotation = this.rotation;
			}
			for (int i = 0; i < this.notches.Count; i++)
			{
				// Spaces the 32 notches evenly around a full turn, each offset by i/32 of two pi.
				this.notches[i].Rotation = this.rotation + MathHelper.Lerp(0f, MathHelper.TwoPi, (float)i / this.notches.Count);
			}
			bool hitPeg = false;
			// Samples four evenly spaced angles between last frame and this one, so fast spins
			// still register each peg the ticker passes.
			for (int j = 0; j < 4; j++)
			{
				this.angleForTicker = MathHelper.Lerp(previousDegrees, MathHelper.ToDegrees(this.rotation) % 360f, j / 3f);
				while (this.angleForTicker < 0f)
				{
					this.angleForTicker += 360f;
				}
				// Dividing by 11.25 degrees, one segment, and keeping the fraction gives the
				// position within the current gap.
				this.angleForTicker /= 11.25f;
				this.angleForTicker %= 1f;
				if (this.spinDirection)
				{
					// Forward spin deflects the ticker negatively near a peg. For example,
					// fraction 0.95 gives -0.125 and 0.1 gives -0.5, and the two pieces meet at
					// -0.25 across the wrap.
					if (this.angleForTicker > 0.9f)
					{
						this.ticker.Rotation = (-this.angleForTicker + 0.9f) * 2.5f;
						hitPeg = true;
					}
					else if (this.angleForTicker < 0.2f)
					{
						this.ticker.Rotation = (this.angleForTicker + 0.1f) * -2.5f;
						hitPeg = true;
					}
					else
					{
						this.ticker.Rotation += -this.ticker.Rotation * 0.25f;
						this.playedSound = false;
					}
					// Once forward velocity reaches zero the spin becomes Settle. A ticker still
					// pressed against a peg gives a tiny backward velocity so the wheel rocks off
					// it.
					if (this.velocity <= 0f)
					{
						if (this.state == WheelOfDelight.States.Spinning)
						{
							this.Settle();
						}
						if (this.ticker.Rotation < -0.01f)
						{
							this.velocity = -0.001f;
						}
					}
				}
				else
				{
					// Reverse spin mirrors this: the deflection falls from 0.8 at fraction 0 to 0
					// at 0.2, and is held at 0.8 above 0.9.
					if (this.angleForTicker < 0.2f)
					{
						this.ticker.Rotation = (this.angleForTicker - 0.2f) * -4f;
						hitPeg = true;
					}
					else if (this.angleForTicker > 0.9)
					{
						this.ticker.Rotation = 0.8f;
						hitPeg = true;
					}
					else
					{
						this.ticker.Rotation += -this.ticker.Rotation * 0.25f;
						this.playedSound = false;
					}
					if (this.velocity >= 0f)
					{
						if (this.state == WheelOfDelight.States.Spinning)
						{
							this.Settle();
						}
						if (this.ticker.Rotation > 0.01f)
						{
							this.velocity = 0.001f;
						}
					}
				}
			}
			if (hitPeg && !this.playedSound)
			{
				// Both values scale with speed. For example, velocity 0.02 gives 0.2 as the second
				// argument and 0.1 as separation, capped at 0.5 and 0.25. Auto uses a fixed 0.5 so
				// the wind-up clicks stay audible.
				float separation = Math.Min(0.25f, Math.Min(0.08f, Math.Abs(this.velocity)) * 5f);
				if (this.state == WheelOfDelight.States.Auto)
				{
					SoundManager.Play("UI_Wheel_Hit", 0.5f, separation, 0, SoundManager.Types.SFX);
				}
				else
				{
					SoundManager.Play("UI_Wheel_Hit", Math.Min(0.5f, Math.Abs(this.velocity) * 10f), separation, 0, SoundManager.Types.SFX);
				}
				this.playedSound = true;
			}
		}
		
		private void Settle()
		{
			this.state = WheelOfDelight.States.Settle;
			this.StopLoopSound();
		}
		
		/// <summary>
		/// Picks and flashes the winning run, shakes the avatar by result (none for Bad or
		/// Average), and plays the win sound. It also defers a result dialogue until after the root
		/// closes.
		/// </summary>
		private void Complete()
		{
			SoundManager.Play("WheelOfDelightsWin", 1f, 0f, 0, SoundManager.Types.SFX);
			this.state = WheelOfDelight.States.Complete;
			this.FlashTop();
			switch (this.topMost.Result)
			{
			case WheelResult.Misfire:
			case WheelResult.Not_Happening:
				this.uiSim.Shake(1f, UIElementBase.ShakeModes.Horizontal);
				break;
			case WheelResult.Good:
			case WheelResult.Amazing:
			case WheelResult.Conception:
			case WheelResult.Twins:
				this.uiSim.Shake(1f, UIElementBase.ShakeModes.Vertical);
				break;
			}
			string comment = null;
			switch (this.topMost.Result)
			{
			case WheelResult.Misfire:
				comment = "Wheel_Misfire";
				break;
			case WheelResult.Not_Happening:
				comment = "Wheel_Not_Happening";
				break;
			case WheelResult.Bad:
				comment = "Wheel_Bad";
				break;
			case WheelResult.Average:
				comment = "Wheel_Average";
				break;
			case WheelResult.Good:
				comment = "Wheel_Good";
				break;
			case WheelResult.Amazing:
				comment = "Wheel_Amazing";
				break;
			case WheelResult.Conception:
				comment = "Wheel_Conception";
				break;
			case WheelResult.Twins:
				comment = "Wheel_Twins";
				break;
			}
			
			// The comment key is captured here, and the dialogue opens on a fresh root once the
			// wheel root has closed.
			base.Root.AfterClose += delegate()
			{
			new DialogueConversation(base.Manager.AddNewRoot(false, true, true, UIRoot.SoundSets.None, null), this.npc, DialogueConversation.Modes.CustomSingle, comment, true, null, 4, false, DialogueBox.Colors.Neutral, null, null);
			};
		}
		/// <summary>
		/// Clears all flashing and keeps the segment whose centre angle is closest to pi/2, the
		/// angle this code treats as the top. Ties keep the earlier segment.
		/// </summary>
		private void SetTopMost()
		{
			this.topMost = null;
			foreach (WheelOfDelight.Segment segment in this.segments)
			{
				segment.NoFlash();
				if (this.topMost == null || this.DistanceFromTop(segment.VerticalNess()) < this.DistanceFromTop(this.topMost.VerticalNess()))
				{
					this.topMost = segment;
				}
			}
		}
		
		private void FlashTop()
		{
			this.SetTopMost();
			foreach (WheelOfDelight.Segment segment in this.segments)
			{
				if (segment.Result == this.topMost.Result)
				{
					segment.Flash();
				}
			}
		}
		
		/// <summary>
		/// No wrap is needed because VerticalNess always returns a value in 0..2pi.
		/// </summary>
		private float DistanceFromTop(float angle)
		{
			return Math.Abs(angle - MathHelper.PiOver2);
		}
		
		/// <summary>
		/// Moves the wheel by velocity, capped at 0.08 rad per frame. Friction only starts after a
		/// random trigger, and once beginSlowing is set nothing here clears it.
		/// </summary>
		private void UpdateSpinning()
		{
			this.rotation += MathHelper.Clamp(this.velocity, -0.08f, 0.08f);
			if (this.beginSlowing)
			{
				// Above 0.1 the speed drops by 1% per frame. From 0.05 it drops by 0.001 per
				// frame, and below that by 0.00005 plus randomFriction, clamped at zero. For
				// example, 0.03 with a friction of 0.00001 loses 0.00006 per frame.
				if (Math.Abs(this.velocity) > 0.1f)
				{
					this.velocity *= 0.99f;
				}
				if (this.velocity > 0.05f)
				{
					this.velocity = Math.Max(0f, this.velocity - 0.001f);
				}
				else if (this.velocity > 0f)
				{
					this.velocity = Math.Max(0f, this.velocity - 0.00005f);
					this.velocity = Math.Max(0f, this.velocity - this.randomFriction);
				}
				if (this.velocity < -0.05f)
				{
					this.velocity = Math.Min(0f, this.velocity + 0.001f);
					return;
				}
				if (this.velocity < 0f)
				{
					this.velocity = Math.Min(0f, this.velocity + 0.00005f);
					this.velocity = Math.Min(0f, this.velocity + this.randomFriction);
					return;
				}
			}
			else if (BaseGame.randgenerator.Next(30) == 0)
			{
				this.beginSlowing = true;
			}
		}
		
		/// <summary>
		/// One of 32 wedge sprites, numbered 0 to 31. It holds the result assigned to it and its
		/// flash state.
		/// </summary>
		private class Segment : UIElementBase
		{
			public Segment(UIElementBase parent, int number) : base(parent, false)
			{
				this.number = number;
				this.Sprite = new UISprite(this, "UI/WheelOfDelight", string.Format("wheel_{0}", number), new Point(150, 150));
				this.Sprite.Sprite.SetOrigin(MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter);
			}
			
			public void SetColor(Color color, WheelResult result)
			{
				this.Result = result;
				this.defaultColor = color;
				this.Sprite.SetColor(this.defaultColor);
			}
			
			public float VerticalNess()
			{
				// Centre of this wedge plus the current rotation, wrapped into 0..2pi. For
				// example, number 7 at rotation 0 gives 7.5/32 of two pi, about 1.47 rad.
				float centreAngle = this.number + 0.5f;
				centreAngle /= 32f;
				centreAngle *= MathHelper.TwoPi;
				float angle = centreAngle + this.Sprite.Rotation;
				while (angle >= MathHelper.TwoPi)
				{
					angle -= MathHelper.TwoPi;
				}
				while (angle < 0f)
				{
					angle += MathHelper.TwoPi;
				}
				return angle;
			}
			
			public void Flash()
			{
				this.flashing = true;
			}
			
			public void NoFlash()
			{
				this.flashing = false;
			}
			
			public WheelResult Result { get; private set; }
			
			protected override void Update()
			{
				// While flashing, the wedge alternates every 5 frames between half-white solid and
				// its colour dimmed to 80%; otherwise it stays dimmed.
				if (this.flashing)
				{
					this.flash++;
					if (this.flash % 10 < 5)
					{
						this.Sprite.Sprite.SolidColor = true;
						this.Sprite.SetColor(Color.Lerp(this.defaultColor, Color.White, 0.5f));
						return;
					}
					this.Sprite.Sprite.SolidColor = false;
					this.Sprite.SetColor(this.defaultColor * 0.8f);
					return;
				}
				else
				{
					this.Sprite.Sprite.SolidColor = false;
					this.Sprite.SetColor(this.defaultColor * 0.8f);
				}
			}
			
			public UISprite Sprite;
			
			public UISprite NotchSprite;
			
			private int number;
			
			private bool flashing;
			
			private Color defaultColor;
			
			private int flash;
		}
		
		/// <summary>
		/// Draws a result icon that orbits with the wheel sprite, at a fixed angular offset from
		/// the wheel's rotation.
		/// </summary>
		private class Icon : UIElementBase
		{
			public Icon(UIElementBase parent, UISprite rotator, WheelResult result, float angleOffset) : base(parent, false)
			{
				this.rotator = rotator;
				this.icon = new UISprite(this, "UI/WheelOfDelight/Icons", WheelOfDelight.ICONS[(int)result], Point.Zero);
				this.icon.OverrideDrawPosition = true;
				this.icon.Sprite.SetOrigin(MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter);
				this.angleOffset = angleOffset;
			}
			
			protected override void Update()
			{
				float halfTurn = MathHelper.Pi;
				// Positioned 200 px from the camera window centre at the wheel angle plus offset
				// plus a half turn, and turned a further quarter turn so it faces along that
				// radius.
				this.icon.OverridenPosition = BaseGame.CameraWindowRect.Center.ToVector2() + VectorMath.Move(this.rotator.Rotation + this.angleOffset + halfTurn, 200f);
				this.icon.Rotation = MathHelper.PiOver2 + this.rotator.Rotation + this.angleOffset + halfTurn;
			}
			
			private UISprite rotator;
			
			private UISprite icon;
			
			private float angleOffset;
		}
		
		/// <summary>
		/// The flow runs from Idle to Grabbed, Thumbsticked or Auto, then Spinning, Settle and
		/// Complete. Idle is the default value.
		/// </summary>
		private enum States
		{
			Idle,
			Grabbed,
			Thumbsticked,
			Auto,
			Spinning,
			Settle,
			Complete
		}
	}
}
