/*
 * Small creatures set up by type in Init and drawn each frame. Init picks a personality by type,
 * then makes the six flying types ignore ground collision, shrinks them, and routes their drawing
 * to CustomDrawOverride, which chooses one of four sprite frames from the facing angle. Blob and
 * Wisp also add a coloured light source on each Draw, with a radius that Update re-rolls every
 * tenth frame, and they count as on screen wherever they are.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class ScriptSim_Creature : ScriptSimBase
	{
		/// <summary>
		/// No initialiser: the two constructors that take no type leave this at the enum's zero
		/// value.
		/// </summary>
		public CreatureType typeOfCreature;

		internal override bool IsType(string simType)
		{
			return simType == typeOfCreature.ToString();
		}

		internal static string[] GetTypes()
		{
			// Names are built by casting each index 0 to 8 to CreatureType.
			string [] types = new string[9];

			for (int count = 0; count < types.Length; count++)
			{
				types[count] = ((CreatureType)count).ToString();
			}

			return types;
		}

		/// <summary>
		/// Base light size; the live radius ranges from this value up to 19 more.
		/// </summary>
		static int START_LIGHT_RADIUS = 125;
		int lightRadius = START_LIGHT_RADIUS;
		/// <summary>
		/// Frames left before the light radius is re-rolled; Update counts it down.
		/// </summary>
		int UpdateLightFrame = 10;

		public ScriptSim_Creature(CharacterInfo inAnimInfo) : base()
		{
			ColorCoding = Color.Red;
			Init(0, 0, inAnimInfo);
		}

		public ScriptSim_Creature(int x, int y, CreatureType type, CharacterInfo inAnimInfo) : base()
		{
			ColorCoding = Color.Red;
			typeOfCreature = type;
			Init(x, y, inAnimInfo);
		}

		public ScriptSim_Creature(CharacterInfo inAnimInfo, SimRoutine inRoutine) : base()
		{
			ColorCoding = Color.Red;
			routine = inRoutine;
			Init(0, 0, inAnimInfo);
		}

		internal override string GetTypeName()
		{
			return typeOfCreature.ToString();
		}

		public override string ToString()
		{
			return "C " + typeOfCreature.ToString() + " Name:" + Name + "|" + CommonInternalSavedInfo();
		}


		internal override SpriteFont GetFont()
		{
			return GlobalFonts.CreepyFont;
		}

		protected override void Init(int x, int y, CharacterInfo inAnimInfo)
		{
			base.Init(x, y, inAnimInfo);

			Name = "Creature" + typeOfCreature.ToString();
			CanInteract = false;

			// Types without a branch here, such as Bandit, keep whatever Personality holds after
			// base Init, and that object is what Personality.Init receives.
			if (typeOfCreature == CreatureType.Fly)
			{
				Personality = new FlyPersonality();
			}
			else if (typeOfCreature == CreatureType.Moth)
			{
				Personality = new MothPersonality();
			}
			else if ((typeOfCreature == CreatureType.Butterfly) ||
				(typeOfCreature == CreatureType.Wisp) ||
				(typeOfCreature == CreatureType.Blob))
			{
				Personality = new ButterflyPersonality();
			}
			else if (typeOfCreature == CreatureType.Bee)
			{
				Personality = new BeePersonality();
				AttractedToBottleContent = BottleContent.HONEY;
			}

			Personality.Init(this);

			// All six flying types get these settings. Butterfly, Wisp and Blob move at 1.5 and
			// the rest at 3.
			if ((typeOfCreature == CreatureType.Fly) ||
				(typeOfCreature == CreatureType.Wisp) ||
				(typeOfCreature == CreatureType.Blob) ||
				(typeOfCreature == CreatureType.Moth) ||
				(typeOfCreature == CreatureType.Bee) ||
				(typeOfCreature == CreatureType.Butterfly)
				)
			{
				Personality.ChasesFood = false;
				moveComp.IgnoreGroundCollision = true;

				if ((typeOfCreature == CreatureType.Butterfly) ||
					(typeOfCreature == CreatureType.Wisp) ||
					(typeOfCreature == CreatureType.Blob))
				{
					moveComp.NormalSpeed = 1.5f;
				}
				else 
				{
					moveComp.NormalSpeed = 3.0f;
				}

				// Bee, Moth and Butterfly are 24 pixels square; Fly, Wisp and Blob are 12.
				// Location and collision get the same size.
				int size = ((typeOfCreature == CreatureType.Bee) ||
					(typeOfCreature == CreatureType.Moth) ||
					(typeOfCreature == CreatureType.Butterfly)) ? 24 : 12;

				moveComp.Location.Width = size;
				moveComp.Location.Height = size;

				moveComp.Collision.Width = size;
				moveComp.Collision.Height = size;

				FavouredFoodType = PickupType.MAX;
			}

			if ((typeOfCreature == CreatureType.Fly) ||
				(typeOfCreature == CreatureType.Moth) ||
				(typeOfCreature == CreatureType.Bee) ||
				(typeOfCreature == CreatureType.Butterfly) ||
				(typeOfCreature == CreatureType.Blob) ||
				(typeOfCreature == CreatureType.Wisp)
				)
			{
				DrawOverride = true;
			}

			SummaryInfo = "Wants to eat you";
			// Applied to every type after the personality setup, so these values override whatever
			// the personality or the branch above set.
			Personality.ChasesFood = false;
			Personality.AttacksPlayer = false;
		}

		public override int GetLayer()
		{
			// Flying creatures draw on layer 3; every other creature uses the base layer.
			if (IsFlying())
			{
				return 3;
			}

			return base.GetLayer();
		}

		public override void Update()
		{
			base.Update();

			// Every 10 calls the radius is re-rolled as 125 plus Next(20), giving 125 to 144, so
			// the light flickers.
			UpdateLightFrame--;
			if (UpdateLightFrame == 0)
			{
				lightRadius = START_LIGHT_RADIUS + BaseGame.randgenerator.Next(20);
				UpdateLightFrame = 10;
			}
		}

		public override void Draw(MonoProtoFramework.BaseGame game)
		{
			if ((typeOfCreature == CreatureType.Blob) || 
				(typeOfCreature == CreatureType.Wisp))
			{
				// The light is added before the sprite is drawn.
				DrawLightOnly(moveComp.Location.X, moveComp.Location.Y);
			}

			base.Draw(game);
		}

		public override bool IsOnScreen()
		{
			return base.IsOnScreen() || (typeOfCreature == CreatureType.Blob) || (typeOfCreature == CreatureType.Wisp);
		}

		public void DrawLightOnly(int x, int y)
		{
			if (
				(typeOfCreature == CreatureType.Blob) ||
				(typeOfCreature == CreatureType.Wisp)
				)
			{
				// The rectangle grows by the radius and shifts up and left by half of it, so it
				// stays centred on the body. For example, a 12 pixel Wisp at (100,100) with radius
				// 130 gets a 142 square at (35,35). Blob light is orange and Wisp light green.
				GameStatePlayGame.AddLightSource(new Rectangle(x - (lightRadius / 2), y - (lightRadius / 2), moveComp.Location.Width + lightRadius, moveComp.Location.Height + lightRadius),
					typeOfCreature == CreatureType.Blob ? Color.Orange : Color.Green);
			}
		}

		internal bool IsFlying()
		{
			return (
				(typeOfCreature == CreatureType.Fly) ||
				(typeOfCreature == CreatureType.Blob) ||
				(typeOfCreature == CreatureType.Wisp) ||
				(typeOfCreature == CreatureType.Moth) ||
				(typeOfCreature == CreatureType.Bee) ||
				(typeOfCreature == CreatureType.Butterfly)
				);
		}

		internal override bool CanPutInBottle(bool Enclosed)
		{
			// Only an enclosed container accepts creatures, and then only the six flying types.
			if (Enclosed)
			{
				return ((typeOfCreature == CreatureType.Fly) ||
						(typeOfCreature == CreatureType.Blob) ||
						(typeOfCreature == CreatureType.Wisp) ||
						(typeOfCreature == CreatureType.Moth) ||
						(typeOfCreature == CreatureType.Bee) ||
						(typeOfCreature == CreatureType.Butterfly));
			}

			return false;
		}

		protected override void CustomDrawOverride(MonoProtoFramework.BaseGame game)
		{
			// The facing angle in degrees picks a quadrant. 135 to 225, 315 through 360 to 45, 225
			// to 315, and 45 to 135 each map to one of four consecutive frames. The initial frame
			// value is kept if the angle falls in none of them.
			float angle = VectorMath.GetAngleForVectorInDegrees(moveComp.FacingDirection);

			if ((typeOfCreature == CreatureType.Fly) ||
				(typeOfCreature == CreatureType.Blob) ||
				(typeOfCreature == CreatureType.Wisp) ||
				(typeOfCreature == CreatureType.Moth))
			{
				int frameNo = 26865;

				if ((angle >= 135.0f) && (angle < 225.0f))
				{
					frameNo = 26865;
				}
				else if ((angle >= 315.0f) || (angle < 45.0f))
				{
					frameNo = 26866;
				}
				else if ((angle >= 225.0f) && (angle < 315.0f))
				{
					frameNo = 26867;
				}
				else if ((angle >= 45.0f) && (angle < 135.0f))
				{
					frameNo = 26868;
				}

				game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(frameNo), moveComp.Location, Color.White);
			}
			else if (typeOfCreature == CreatureType.Butterfly)
			{
				// Butterfly uses the same quadrant mapping with its own run of frames.
				int frameNo = 26801;

				if ((angle >= 135.0f) && (angle < 225.0f))
				{
					frameNo = 26801;
				}
				else if ((angle >= 315.0f) || (angle < 45.0f))
				{
					frameNo = 26802;
				}
				else if ((angle >= 225.0f) && (angle < 315.0f))
				{
					frameNo = 26803;
				}
				else if ((angle >= 45.0f) && (angle < 135.0f))
				{
					frameNo = 26804;
				}

				game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(frameNo), moveComp.Location, Color.White);
			}
			else if (typeOfCreature == CreatureType.Bee)
			{
				int frameNo = 26737;

				if ((angle >= 135.0f) && (angle < 225.0f))
				{
					frameNo = 26737;
				}
				else if ((angle >= 315.0f) || (angle < 45.0f))
				{
					frameNo = 26738;
				}
				else if ((angle >= 225.0f) && (angle < 315.0f))
				{
					frameNo = 26739;
				}
				else if ((angle >= 45.0f) && (angle < 135.0f))
				{
					frameNo = 26740;
				}

				// Only the bee bobs. A copy of the location is offset by the sine of game time
				// times 20, scaled by 2 and truncated, so Y shifts by at most 2 pixels while the
				// stored location stays unchanged.
				Rectangle modifiedLocation = new Rectangle(moveComp.Location.Location, moveComp.Location.Size);
				modifiedLocation.Y += (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 20.0f) * 2.0f);

				game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(frameNo), modifiedLocation, Color.White);
			}
		}

		private Color GetInsectColor()
		{
			if (typeOfCreature == CreatureType.Fly)
			{
				return Color.Black;
			}

			if (typeOfCreature == CreatureType.Blob)
			{
				return Color.Orange;
			}

			if (typeOfCreature == CreatureType.Bee)
			{
				return Color.Yellow;
			}

			if (typeOfCreature == CreatureType.Butterfly)
			{
				return Color.LightBlue;
			}

			if (typeOfCreature == CreatureType.Wisp)
			{
				return Color.SeaGreen;
			}

			if (typeOfCreature == CreatureType.Moth)
			{
				return Color.White;
			}

			return Color.White;
		}

		internal override string GetSuitableDialogue()
		{
			// Only Bandit speaks; every other creature returns an empty string.
			if (typeOfCreature == CreatureType.Bandit)
			{
				return "Rooarrr!";
			}

			return "";
		}
	}
}
