/*
 * Snail and slug critters that sit still or creep along one axis, picking random directions and
 * reversing when a probe ahead finds a collision rectangle. Create rolls the kind and adds the new
 * critter to the given list. Update then alternates between Wait and Move on random chances each
 * update. ActiveAtHour answers from the current season and weather alone.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Critters
{
	class Snail : Critter
	{
		private const string SPRITEGROUP_SMALL = "Critters/SnailSmall";
		private const string SPRITEGROUP_BIG = "Critters/SnailBig";
		private const string SPRITEGROUP_SLUGSMALL = "Critters/SlugSmall";
		private const string SPRITEGROUP_SLUGBIG = "Critters/SlugBig";

		private List<Rectangle> collisionResults;
		private States state;
		private string SpriteGroup;
		private Types type;
		private Vector2 direction;
		private int count;

		public static void Create(List<Critter> critters, Vector2 centre, int spawnPointId)
		{
			// n is 0 to 99. A 0 gives Big and a 1 gives SlugBig (1% each), 2 to 9 give SlugSmall
			// (8%), and the rest give Small (90%).
			int n = BaseGame.randgenerator.Next(100);

			Types type = Types.Small;
			if (n == 0) type = Types.Big;
			else if (n == 1) type = Types.SlugBig;
			else if (n < 10) type = Types.SlugSmall;

			Snail snail = new Snail(centre, spawnPointId, type, null, 0);

			critters.Add(snail);
		}

		public Snail(Vector2 position, int spawnPointId, Types type, Duck parent, float ducklingValue)
			: base(position, spawnPointId)
		{
			this.type = type;
			// A random start spreads the collision checks of different snails, which run every
			// 20th count, across different updates.
			count = BaseGame.randgenerator.Next(1000);

			Sprite = new NewSprite(2);
			Sprite.SetOrigin(16, 32);

			Position = position;
			collisionResults = new List<Rectangle>();
			switch (type)
			{
				case Types.Small: SpriteGroup = SPRITEGROUP_SMALL; break;
				case Types.Big: SpriteGroup = SPRITEGROUP_BIG; break;
				case Types.SlugBig: SpriteGroup = SPRITEGROUP_SLUGBIG; break;
				case Types.SlugSmall: SpriteGroup = SPRITEGROUP_SLUGSMALL; break;
			}
		}

		protected override bool ActiveAtHour(int hour, int season)
		{
			return ActiveAtHourStatic(hour, season);
		}

		public static bool ActiveAtHourStatic(int hour, int season)
		{
			// The hour and season arguments are not read. The answer is false when CURRENT_SEASON
			// is 4, and otherwise true only when Weather exists, rain fell under 2 hours ago and
			// it is not raining now.
			if (GameStatePlayGame.CURRENT_SEASON == 4) return false;
			return (GameStatePlayGame.Weather != null && GameStatePlayGame.Weather.HoursSinceRain < 2 && !GameStatePlayGame.Weather.Rainy);
		}

		protected override void Update()
		{
			switch (state)
			{
				case States.Wait:
					// Shows a still frame for the last direction. direction starts at zero, so no
					// frame is chosen before the first move, and a leftward flip set in Move
					// carries over.
					if (direction.Y < 0)
					{
						Sprite.SetSprite(SpriteGroup, "snail_up_0");
					}
					if (direction.Y > 0)
					{
						Sprite.SetSprite(SpriteGroup, "snail_down_0");
					}
					if (direction.X < 0)
					{
						Sprite.SetSprite(SpriteGroup, "snail_side_0");
						Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
					}
					if (direction.X > 0)
					{
						Sprite.SetSprite(SpriteGroup, "snail_side_0");
					}
					// A 1 in 240 chance per update to start moving. Slugs roll only 0 or 1, so
					// they move horizontally only, while snails can take all four directions.
					if (BaseGame.randgenerator.Next(240) == 0)
					{
						int tmpDirection = BaseGame.randgenerator.Next(type == Types.SlugSmall || type == Types.SlugBig ? 2 : 4);
						switch (tmpDirection)
						{
							case 0:
								direction = new Vector2(1, 0);
								break;
							case 1:
								direction = new Vector2(-1, 0);
								break;
							case 2:
								direction = new Vector2(0, 1);
								break;
							case 3:
								direction = new Vector2(0, -1);
								break;
						}
						state = States.Move;
					}
					break;
				case States.Move:
					// The flip is cleared first and reapplied only for leftward movement, because
					// Wait never clears it.
					Sprite.SpriteEffect = SpriteEffects.None;

					if (direction.Y < 0)
					{
						Sprite.SetAnimation(SpriteGroup, "snail_up", true, false);
					}
					if (direction.Y > 0)
					{
						Sprite.SetAnimation(SpriteGroup, "snail_down", true, false);
					}
					if (direction.X < 0)
					{
						Sprite.SetAnimation(SpriteGroup, "snail_side", true, false);
						Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
					}
					if (direction.X > 0)
					{
						Sprite.SetAnimation(SpriteGroup, "snail_side", true, false);
					}
					// At frame 0 of each movement loop there is a 1 in 4 chance to stop.
					if (Sprite.AnimationHitFrame(0) && BaseGame.randgenerator.Next(4) == 0)
					{
						state = States.Wait;
					}
					else
					{
						// A 1 by 1 probe 16 pixels ahead in the direction of travel.
						Rectangle position = new Rectangle((int)(Position.X + (direction.X * 16)), (int)(Position.Y + (direction.Y * 16)), 1, 1);
						// Collision is queried only when count is a multiple of 20, and any result
						// reverses the direction.
						if (count % 20 == 0)
						{
							GameStatePlayGame.currentMap.GetAllCollisionRectanglesInMovementPath(position, collisionResults);
							if (collisionResults.Count > 0)
							{
								direction *= -1;
							}
						}

						// 0.1 pixels per update, which is 6 pixels over 60 updates.
						Position += direction * 0.1f;
					}
					break;
			}
			// count grows in every state, which drives the collision check schedule.
			count++;
		}

		enum States { Wait, Move }

		public enum Types { Small, Big, SlugSmall, SlugBig }
	}
}
