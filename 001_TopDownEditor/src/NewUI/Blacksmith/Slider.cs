/*
 * Runs one timing bar of the blacksmith minigame: an arrow accelerates along a vertical bar and
 * the player presses to stop it inside nested target zones. The constructor picks the bar sprite
 * from the blacksmith's Flexibility, places the zone centre at a random height and sizes three
 * zones from the ore's star rating and the player's accuracy. Start moves the slider from Wait to
 * PreActive. Update then waits a short delay, moves the arrow each frame while Active, and ends in
 * Finished either through Hit, which grades the press and changes Durability, or when the arrow
 * reaches the far end, which costs a life.
 */
using System;

using Microsoft.Xna.Framework;

using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Blacksmith
{ 
	class Slider : UIElementBase
	{
		private const string SPRITEGROUP = "UI_Blacksmith";
		
		public enum Outcomes
		{
			Perfect,
			Good,
			Ok,
			Miss
		}
		
		/// <summary>
		/// The outermost zone is drawn RED, the middle ORANGE and the inner GREEN; Hit picks flag
		/// sprites in the same order.
		/// </summary>
		public static readonly Color GREEN = new Color(90, 197, 79);
		public static readonly Color ORANGE = new Color(255, 162, 20);
		public static readonly Color YELLOW = new Color(240, 210, 0);
		public static readonly Color RED = new Color(255, 45, 45);

		private enum States
		{
			Wait,
			PreActive,
			Active,
			Finished
		}

		/// <summary>
		/// Indexed by ore star rating, so ratings run 0 to 5; rating 0 makes all three zones
		/// collapse to the 4px gap.
		/// </summary>
		private static readonly int[] PerfectSizes		= new int[] { 0,  8, 7, 6, 5, 4 };
		private static readonly int[] GoodSizes			= new int[] { 0, 18, 16, 14, 12, 10 };
		private static readonly int[] OKSizes			= new int[] { 0, 20, 18, 16, 14, 12 };

		private States state;
		private float speed;
		private int size;
		private int initialWait;
		
		private UISprite	bar;
		private UISprite	arrow;
		
		private UIEmpty		zoneBase;
		
		private float position;
		
		private float faeMove;
		
		private UISolidColor greenZone;
		private UISolidColor orangeZone;
		private UISolidColor yellowZone;
		
		private Blacksmith blacksmith;

		public bool Finished { get { return state == States.Finished; } }
		private float InverseFlexibility { get { return 100f - blacksmith.Flexibility; } }

		/// <summary>
		/// Example: Flexibility 40 gives InverseFlexibility 60, so MaxSpeed is 6 and Update adds
		/// 0.08 to speed per frame, reaching the cap after 75 frames; Flexibility 90 gives 10,
		/// which clamps MaxSpeed up to 2.
		/// </summary>
		private float MaxSpeed { get { return MathHelper.Clamp(InverseFlexibility / 10, 2, 8); } }

		private CoolOrHeat.Modes mode;

		public Outcomes Outcome { get; private set; }

		public Slider(UIElementBase parent, Point offset, Blacksmith blacksmith, CoolOrHeat.Modes mode) :
			base(parent, new Rectangle(offset.X, offset.Y, 24, 150), false)
		{
			this.blacksmith = blacksmith;
			this.mode = mode;

			// Default outcome, so a slider that ends by running off the bar still reports Miss.
			Outcome = Outcomes.Miss;

			// Lower Flexibility selects a different bar sprite, and the slider's height is then
			// taken from whichever sprite is used.
			if (blacksmith.Flexibility >= 60)
			{
				bar = new UISprite(this, SPRITEGROUP, mode == CoolOrHeat.Modes.Cool ? "bar_cool" : "bar_heat");
			}
			else if (blacksmith.Flexibility >= 50)
			{
				bar = new UISprite(this, SPRITEGROUP, mode == CoolOrHeat.Modes.Cool ? "bar_cool_med" : "bar_heat_med");
			}
			else
			{
				bar = new UISprite(this, SPRITEGROUP, mode == CoolOrHeat.Modes.Cool ? "bar_cool_long" : "bar_heat_long");
			}

			Offset.Height = bar.Offset.Height;
			
			arrow = new UISprite(bar, SPRITEGROUP, "arrow", new Point(1, 0));
			arrow.Sprite.SetOrigin(MonoProtoFramework.NewSprites.NewSprite.Origins.BottomLeft);
			
			// Arrow Y is clamped to stay at least 21px from both ends, so 21 is both the start
			// offset and the margin at which a run ends.
			position = 21;

			// The zone centre sits 52 to 67px from the top in Heat mode and the same distance from
			// the bottom in Cool mode; both place it toward the end the arrow travels to.
			int zonePos = 52 + BaseGame.randgenerator.Next(16);

			if (mode == CoolOrHeat.Modes.Cool)
			{
				zonePos = bar.Offset.Height - zonePos;
			}
			
			zoneBase = new UIEmpty(bar, new Rectangle(11, zonePos, 2, 1));

			size = 70 - (blacksmith.Ore.StarRating * 10);
			// Example: star rating 3 and accuracy 10 give perMult 1.5 and perfectSize (int)(6 *
			// 1.5) = 9, so the zones are 13, 27 and 43px tall.
			float perMult = 1 + (GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerAccuracy() / 20f);

			int perfectSize = (int)(PerfectSizes[blacksmith.Ore.StarRating] * perMult);

			int gap = 4;
			
			// Zones are created largest first and each is centred on zoneBase, so they nest inside
			// one another.
			orangeZone = new UISolidColor(zoneBase, new Rectangle(0, 0, 2, gap + perfectSize + GoodSizes[blacksmith.Ore.StarRating] + OKSizes[blacksmith.Ore.StarRating]), RED).Align(Aligns.Middle) as UISolidColor;
			yellowZone = new UISolidColor(zoneBase, new Rectangle(0, 0, 2, gap + perfectSize + GoodSizes[blacksmith.Ore.StarRating]), ORANGE).Align(Aligns.Middle) as UISolidColor;
			greenZone = new UISolidColor(zoneBase, new Rectangle(0, 0, 2, gap + perfectSize), GREEN).Align(Aligns.Middle) as UISolidColor;
			
			new UISolidColor(greenZone, new Rectangle(0, 0, 2, 1), Color.Black).Align(Aligns.Left);
			new UISolidColor(greenZone, new Rectangle(0, 0, 2, 1), Color.Black).Align(Aligns.Right);

			new UISolidColor(yellowZone, new Rectangle(0, 0, 2, 1), Color.Black).Align(Aligns.Left);
			new UISolidColor(yellowZone, new Rectangle(0, 0, 2, 1), Color.Black).Align(Aligns.Right);

			new UISolidColor(orangeZone, new Rectangle(0, 0, 2, 1), Color.Black).Align(Aligns.Left);
			new UISolidColor(orangeZone, new Rectangle(0, 0, 2, 1), Color.Black).Align(Aligns.Right);

			// Random phase, so the fae wobble starts at a different point for each slider.
			faeMove = BaseGame.randgenerator.Next(10000);
		}
		
		public void Start()
		{
			// Only acts from Wait, so repeated calls do not restart the delay.
			if (state == States.Wait)
			{
				state = States.PreActive;
			}
		}

		protected override void Update()
		{
			if (state != States.Finished)
			{
				// With Fae set, the zones drift up to 8px either side of their original height,
				// one full cycle about every 180 updates (2π / 0.035).
				if (blacksmith.Fae)
				{
					faeMove += 0.035f;
					zoneBase.Offset.Y = zoneBase.OriginalOffset.Y + (int)Math.Round(Math.Sin(faeMove) * 8);
				}
			}
			
			// Heat moves the arrow up from the bottom as position grows and Cool moves it down
			// from the top; both start 21px in because position starts at 21.
			if (mode == CoolOrHeat.Modes.Heat)
			{
				arrow.Offset.Y = Math.Max(21, bar.Offset.Height - (int)position);
			}
			else
			{
				arrow.Offset.Y = Math.Min(bar.Offset.Height - 21, (int)position);
			}

			switch (state)
			{
			case States.PreActive:
				// Holds for 31 updates (initialWait 0 to 30, then the switch) before the arrow
				// starts moving.
				if (initialWait < 30)
				{
					initialWait++;
				}
				else
				{
					state = States.Active;
				}
				break;
			case States.Active:
				if (blacksmith.JustPressed(Root))
				{
					Hit();
					state = States.Finished;
				}
				else
				{
					// Reaching the far-end margin skips Hit: a life is lost but Durability and
					// Outcome are left unchanged.
					if (mode == CoolOrHeat.Modes.Heat && arrow.Offset.Y <= 21)
					{
						state = States.Finished;
						blacksmith.SubtractLife();
						SoundManager.Play("MinigameAnvilMiss");
						Shake();
					}
					else if (mode == CoolOrHeat.Modes.Cool && arrow.Offset.Y >= bar.Offset.Height - 21)
					{
						state = States.Finished;
						blacksmith.SubtractLife();
						SoundManager.Play("MinigameAnvilMiss");
						Shake();
					}
					else
					{
						speed = Math.Min(speed + (InverseFlexibility / 750), MaxSpeed);
						position += speed;
					}
				}
				
				break;
			}
		}

		private void Hit()
		{
			// Arrow Y is relative to bar, so each zone's position is converted by subtracting
			// bar.Position.Y before comparing.
			int val = arrow.Offset.Y;
			
			Outcome = Outcomes.Miss;
			
			// The innermost zone is tested first, so a press inside several nested zones gets the
			// best grade; each range includes its top edge and excludes its bottom edge.
			if (val >= greenZone.Position.Y - bar.Position.Y && val < (greenZone.Position.Y - bar.Position.Y + greenZone.Offset.Height))
			{
				Outcome = Outcomes.Perfect;
			}
			else if (val >= yellowZone.Position.Y - bar.Position.Y && val < (yellowZone.Position.Y - bar.Position.Y + yellowZone.Offset.Height))
			{
				Outcome = Outcomes.Good;
			}
			else if (val >= orangeZone.Position.Y - bar.Position.Y && val < (orangeZone.Position.Y - bar.Position.Y + orangeZone.Offset.Height))
			{
				Outcome = Outcomes.Ok;
			}
			
			UISprite p = new UISprite(bar, "UI_Cooking/Baking", "meter_skewer", new Point(0, val));
			p.Sprite.SetOrigin(new Vector2(3, 2));
			p.AnimateIn(AnimationTypes.Make, 3);
			
			if (Outcome != Outcomes.Miss)
			{
				UISprite p2 = new UISprite(bar, "UI_Cooking/Baking", Outcome == Outcomes.Ok ? "flag_red" : Outcome == Outcomes.Good ? "flag_orange" : "flag_green", new Point(23, val));
				p2.Sprite.SetOrigin(new Vector2(0, 7));
				p2.AnimateIn(AnimationTypes.Make, 2, -1);
			}
			
			// Keeps the arrow drawn above the markers just added to bar.
			bar.BringChildToTop(arrow);
			
			switch (Outcome)
			{
			case Outcomes.Perfect:
				blacksmith.Durability += 15;
				SoundManager.Play("Cooking_Bake_Good");
				break;
			case Outcomes.Good:
				blacksmith.Durability += 10;
				SoundManager.Play("Cooking_Bake_Average");
				break;
			case Outcomes.Ok:
				blacksmith.Durability += 5;
				SoundManager.Play("Cooking_Bake_Average");
				break;
			// A press outside every zone costs 10 Durability as well as a life.
			case Outcomes.Miss:
				blacksmith.Durability -= 10;
				SoundManager.Play("Cooking_Bake_Bad");
				blacksmith.SubtractLife();
				SoundManager.Play("MinigameAnvilMiss");
				Shake();
				break;
			}
		}
	}
}
