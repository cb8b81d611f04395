/*
 * Simulates one ingredient piece on a chopping board. The piece is thrown up, falls back and
 * bounces, gets pushed along by the knife during a swipe, and finally settles into the board's
 * pot. Chop destroys the piece, drops two smaller parts onto the board, takes this piece out of
 * the board's AngledChoppables and plays a chop sound chosen by the ingredient data. Update
 * advances the motion each frame until the piece passes RestingPoint. At that point it is
 * reparented to the pot, and afterwards it moves only by a gentle bob when the parent is a Pot.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Cooking
{
	internal class AngledChoppable : UIElementBase
	{
		public bool CanBeChopped { get; private set; }

		public bool LandedInPot { get; private set; }
		public bool InTopDownPie { get; set; }

		private Vector2 position;
		private float angle;
		private float height;
		private Vector2 velocity;
		private ChoppingBoard board;
		private PickupableObject ingredient;
		private float speed;
		private UISprite sprite;
		private bool hitGround;
        /// <summary>
        /// Landing depth: 48 for Bread and 56 for Sandwich, otherwise 24. When EitherPot is not a
        /// Pot, potLandOffset is added, scaled by the horizontal distance to the pot as a fraction
        /// of the pot's width, clamped to 0..1; an offset of 20 at half the width gives 24 + 10 =
        /// 34.
        /// </summary>
        private int RestingPoint
        {
            get
            {
				switch (CookingManager.Mode)
				{
					case CookingManager.Modes.Bread:
						return 48;
					case CookingManager.Modes.Sandwich:
						return 56;
					default:
                        if(!(board.EitherPot is Pot))
							return 24 + (int)(potLandOffset * MathHelper.Clamp(Math.Abs(position.X - board.EitherPot.Position.X) / board.EitherPot.Offset.Width, 0, 1));

						return 24;
				}
            }
        }
		/// <summary>
		/// When true, Chop splits into halves, and those halves can then be chopped into quarters.
		/// </summary>
		private bool quarterableBase;
		private string sound;
		private float animation;
		/// <summary>
		/// Random value in -24..23 set by Init, used to spread out landing depth.
		/// </summary>
		private int potLandOffset;
		public float Radius { get; private set; }
		/// <summary>
		/// Frames counted since landing in a Pot; this count drives the bob.
		/// </summary>
		private float floatFrames;
		public Vector2 TargetPosition
		{
			get
			{
				return Position.Location.ToVector2() + new Vector2(0, -Radius);
			}
		}

		public enum Parts
		{
			Whole,
			Left,
			Right,
			LeftHalf,
			RightHalf,
			LeftQuarter,
			RightQuarter,
		}
		private Parts part;
		private string spriteName;
		private static readonly Point originalPosition = new Point(0, -32);
		private int landedOffset;

		/// <summary>
		/// Creates a whole piece. Its angle is jittered by -20..19 degrees and its upward velocity
		/// falls between -1.5 and -1.11.
		/// </summary>
		public AngledChoppable(ChoppingBoard parent, PickupableObject ingredient, float angle = 0, bool quarterableBase = false) : base(parent, new Rectangle(originalPosition, Point.Zero))
		{
			this.ingredient = ingredient;
			this.quarterableBase = quarterableBase;
			CreateSprite(Parts.Whole);

			speed = 0.5f;
			angle += 0f + -20 + BaseGame.randgenerator.Next(40);
			this.angle = MathHelper.ToRadians(angle);
			board = parent;
			CanBeChopped = true;
			velocity.Y = -1.5f + BaseGame.randgenerator.Next(40) / 100f;
			position = originalPosition.ToVector2();
			Init();
		}
		/// <summary>
		/// Creates a cut part thrown from the parent's position with an upward velocity of
		/// -0.75..-0.99. Halves stay choppable and travel twice as fast.
		/// </summary>
		public AngledChoppable(ChoppingBoard parent, PickupableObject ingredient, Vector2 position, Parts part) : base(parent, new Rectangle(position.ToPoint(), Point.Zero))
		{
			this.part = part;
			this.ingredient = ingredient;
			CreateSprite(part);
			velocity.Y = -0.75f - BaseGame.randgenerator.Next(25) / 100f;

			speed = 0.5f;

			switch (part)
			{
				case Parts.LeftHalf:
				case Parts.RightHalf:
					CanBeChopped = true;
					speed *= 2;
					break;
			}

			switch (part)
			{
				case Parts.Left:
				case Parts.LeftHalf:
				case Parts.LeftQuarter:
					angle = MathHelper.ToRadians(-180 - 65 + BaseGame.randgenerator.Next(40));
					// This shifts the parameter, not the field, so the 8-pixel offset carries into
					// the assignment below.
					position.X += -8;
					break;
				case Parts.Right:
				case Parts.RightHalf:
				case Parts.RightQuarter:
					angle = MathHelper.ToRadians(0 - 65 + BaseGame.randgenerator.Next(40));
					position.X += 8;
					break;
			}

			board = parent;
			this.position = position;
			Init();
		}
		/// <summary>
		/// When the ingredient has no data, Radius keeps its default and sound stays null, so Chop
		/// plays no sound.
		/// </summary>
		private void Init()
		{
			var info = CookingItemLookup.GetIngredientData(ingredient.UniqueID);
			if (info != null)
			{
				Radius = info.Value.Radius;
				sound = info.Value.Sound;
			}

			potLandOffset = -24 + BaseGame.randgenerator.Next(48);
		}
		/// <summary>
		/// The sprite name falls back to "blueberry" when no data is found, and Whole adds no
		/// suffix. Multi-frame sprites are sliced horizontally, and a random phase of 0..2π keeps
		/// pieces from animating in step.
		/// </summary>
		private void CreateSprite(Parts part)
		{
			var info = CookingItemLookup.GetIngredientData(ingredient.UniqueID);
			spriteName = info != null ? info.Value.SpriteName : "blueberry";

			switch (part)
			{
				case Parts.Left:
				case Parts.LeftHalf:
					spriteName = spriteName + "_left";
					break;
				case Parts.Right:
				case Parts.RightHalf:
					spriteName = spriteName + "_right";
					break;
				case Parts.LeftQuarter:
					spriteName = spriteName + "_left_quarter";
					break;
				case Parts.RightQuarter:
					spriteName = spriteName + "_right_quarter";
					break;
			}
			sprite = new UISprite(this, SpriteGroup, spriteName).Align(UIElementBase.Aligns.BottomCenter) as UISprite;

			if(info != null && info.Value.AngledAnimationFrames > 1)
			    sprite.Sprite.Slice(info.Value.AngledAnimationFrames, 1);
			animation = BaseGame.randgenerator.Next(100) / 100f * (float)Math.PI * 2f;
		}
		private const string SpriteGroup = "UI_Cooking/AngledIngredients";

		public void Chop()
		{
			// Destroy comes first; quarterableBase is only set for whole pieces, so new halves
			// fall through to the part checks below.
			Destroy();

            if (quarterableBase)
            {
				board.DropChoppable(new AngledChoppable(board, ingredient, position, Parts.LeftHalf), null, false);
				board.DropChoppable(new AngledChoppable(board, ingredient, position, Parts.RightHalf), null, false);
			}
			else if(part == Parts.LeftHalf || part == Parts.RightHalf)
            {
				board.DropChoppable(new AngledChoppable(board, ingredient, position, Parts.LeftQuarter), null, false);
				board.DropChoppable(new AngledChoppable(board, ingredient, position, Parts.RightQuarter), null, false);
			}
			else
            {
				board.DropChoppable(new AngledChoppable(board, ingredient, position, Parts.Left), null, false);
				board.DropChoppable(new AngledChoppable(board, ingredient, position, Parts.Right), null, false);
			}

			board.AngledChoppables.Remove(this);

			switch (sound)
			{
				case "gummy":
					MonoProtoFramework.SoundManager.PlaySound("Cooking_Chop_Gummy");
					break;
				case "apple":
					MonoProtoFramework.SoundManager.PlaySound("Cooking_Chop_Apple");
					break;
				case "carrot":
					MonoProtoFramework.SoundManager.PlaySound("Cooking_Chop_Carrot");
					break;
				case "berry":
					MonoProtoFramework.SoundManager.PlaySound("Cooking_Chop_Berry");
					break;
				case "sugarplum":
					MonoProtoFramework.SoundManager.PlaySound("Cooking_Chop_Berry");
					MonoProtoFramework.SoundManager.PlaySound("Cooking_Chop_Sugarplum", 1f, BaseGame.randgenerator.Next(50) / 100f);
					break;
				case "gassyapple":
					MonoProtoFramework.SoundManager.PlaySound("Cooking_Chop_Apple");
					// The gassy sound plays only for the Left part, and its fresh variant plays
					// about one time in twenty.
					if (part == Parts.Left)
						MonoProtoFramework.SoundManager.PlaySound(BaseGame.randgenerator.Next(20) == 0 ? "Cooking_Chop_GassyAppleFresh" : "Cooking_Chop_GassyApple");
					break;
			}
		}
	
		public override float SortValue(string key)
		{
			// Subtracting NudgeOffset keeps the bob from changing the draw order.
			return Position.Y - NudgeOffset.Y;
		}
        protected override void Update()
        {
			if (InTopDownPie) return;

            if (LandedInPot)
            {
                if (Parent is Pot)
                {
					floatFrames++;
					float floatFrac = floatFrames / 20f;
					int floatOffset = (int)Math.Min(16f, floatFrac * floatFrac);
					
					// Holds the vertical offset captured at landing, so the piece stays in place
					// while NudgeOffset bobs it.
					Offset.Y = landedOffset;
					NudgeOffset.Y = (int)(Math.Sin(floatFrames * 0.1f) * 2);
				}
				return;
			}

			// Gravity adds 0.1 each frame. Negative height is above the board; starting velocities
			// push it negative first.
			velocity.Y += 0.1f;
			height += velocity.Y;

			// Slows rightward motion near the pot's right edge.
			if(Position.X > board.EitherPot.Position.Right - Radius *2 && velocity.X > 0)
				velocity.X *= 0.9f;

			int groundY = 0;
			if (position.X < -80 + Radius)
				position.X = (-80 + Radius);

			// The board surface only exists left of 100 - Radius; past that, height keeps growing
			// until the piece drops below RestingPoint.
			if (position.X < 100 - Radius && height > groundY)
			{
				// The landed sprite is swapped in once, and only if that frame exists.
				if (!hitGround)
				{
					string newSprite = spriteName + "_landed";
					if (MonoProtoFramework.NewSprites.SpriteSheets.GetSpriteFrame(SpriteGroup, newSprite) != null)
						sprite.SetSprite(SpriteGroup, spriteName + "_landed");
					if(sprite.Sprite.Slices.X > 1)
					    sprite.Sprite.Slice(sprite.Sprite.Slices.X, 1);
					hitGround = true;
				}
				if (velocity.Y > 0.3f)
					SoundManager.PlaySound("Cooking_Bounce", MathHelper.Clamp(velocity.Y / 2, 0, 1f), BaseGame.randgenerator.Next(25) / 100f);
				// A landing at 1.6 rebounds at -0.8; the next landing at about 0.8 stops dead.
				if (velocity.Y > 1)
					velocity.Y *= -0.5f;
				else
					velocity.Y = 0;

				height = groundY;
			}
			if (board.State == ChoppingBoard.States.Swiping)
			{
				var knife = board.Knife;
				if (knife.Down)
				{
					// A piece whose left edge lies between the previous knife position minus 8 and
					// the current one is pushed ahead of the blade, capped at 170. A resting piece
					// also hops: with mod = min(1, sweep × 0.1), a 5-pixel sweep gives mod 0.5 and
					// velocity.X 2.
					float frac = knife.PreviousKnifePos - board.Position.X;
					float knifePos = knife.KnifePos - board.Position.X;
					if (position.X - Radius > frac - 8 && position.X - Radius < knifePos)
					{
						position.X = Math.Min(170, knifePos + Radius);
						if (velocity.Y == 0)
						{
							float mod = Math.Min(1, (knifePos - frac) * 0.1f);
							velocity.Y = -0.25f - BaseGame.randgenerator.Next(75) / 100f * mod;
							velocity.X = mod * 4;
						}
					}

				}
			}
			else if(height < 0)
				position += VectorMath.Move(angle, speed) * new Vector2(2, 1);
			position.X += velocity.X;
			// Horizontal friction of 0.1 per frame, never going below zero.
			velocity.X = Math.Max(0, velocity.X - 0.1f);
			// Height is drawn at triple scale for the angled view.
			float drawHeight = height * 3;
			Offset.Location = position.ToPoint() + new Point(0, (int)(drawHeight));
			if(position.Y+ drawHeight > RestingPoint)
            {
				LandedInPot = true;
				SetParent(board.EitherPot);
				landedOffset = Offset.Y;
			}
			animation += 0.075f;
			// Maps the sine from 0..1 onto the slice range so frames ping-pong; a single slice
			// always stays at 0.
			sprite.Sprite.CurrentSliceX = (int)Math.Round((0.5f + Math.Sin(animation) * 0.5f) * (sprite.Sprite.Slices.X - 1));
		}
	}
}
