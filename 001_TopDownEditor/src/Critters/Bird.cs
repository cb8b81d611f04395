/*
 * Spawns and animates small birds: a static method places a cluster of them near a spawn point,
 * and each bird then moves between idle animations on the ground and flying away. Each frame
 * Update runs either the idle or the flying logic, and both read and write the shared frames,
 * seed, hop and facing fields. A bird leaves idle only through Startle, which people nearby,
 * bouncing pickups, random startles at night or other flying birds trigger. A flying bird never
 * lands again, and it is flagged for removal once it is far from the camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace TopDownEditor.Critters
{
	class Bird : Critter
	{
		/// <summary>
		/// Wait must stay first: Wait picks its next activity as 1 + Next(3), which can only give
		/// Hop, Peck or Look.
		/// </summary>
		enum IdleActivities { Wait, Hop, Peck, Look }
		enum States { Idle, Fly }
		public enum Types { White, Pigeon, Black, Magpie, Blue }

		const string GROUP_WHITE = "Critters/WhiteBird";
		const string GROUP_GREY = "Critters/GreyBird";
		const string GROUP_BLACK = "Critters/BlackBird";
		const string GROUP_MAGPIE = "Critters/Magpie";
		const string GROUP_BLUE = "Critters/BlueBird";

		string spriteGroup;

		Vector2 basePosition;

		States state;

		IdleActivities idleActivity;

		/// <summary>
		/// Random per bird; its parity sets the first facing, and seed % 10 spreads the startle
		/// checks over different frames.
		/// </summary>
		int seed;
		int frames;
		/// <summary>
		/// Progress through the current hop, from 0 up to at least 1.
		/// </summary>
		float hop;

		int flyFrames;
		float heightVelocity;
		float flyVelocity;
		bool facingRight;

		/// <summary>
		/// Static function so we can create some until the area is saturated.
		/// </summary>
		public static void CreateSome(List<Critter> critters, Vector2 centre, int spawnPointId)
		{
			Types type;

			// Add in some types that are dependent on the region.
			RegionRep region = (RegionRep)GameStatePlayGame.GetCurrentRegion();
			// In this region only Pigeon, Black or Magpie can spawn; elsewhere any of the five
			// types can.
			if(region == RegionRep.WOEMARSH)
			{
				switch(BaseGame.randgenerator.Next(3))
				{
					case 0: type = Types.Pigeon; break;
					case 1: type = Types.Black; break;
					default: type = Types.Magpie; break;
				}
			}
			else
			{
				type = (Types)BaseGame.randgenerator.Next(5);
			}
			// In season 4 a White bird becomes Black or Pigeon at even odds.
			if(GameStatePlayGame.CURRENT_SEASON == 4 && type == Types.White)
			{
				type = (BaseGame.randgenerator.Next(2) == 0 ? Types.Black : Types.Pigeon);
			}

			// Limit on each bird spawn area.
			int maxOfType = int.MaxValue;
			switch(type)
			{
				case Types.Magpie:
					// You'll see magpies once you've had kids.
					PlayerChild dependent = null;
					// Ends up holding the last child whose ShouldSpawn() is false, or null if
					// there is none.
					foreach(PlayerChild child in GameStatePlayGame.saveData.PlayerData.Children)
					{
						if(!child.ShouldSpawn())
						{
							dependent = child;
						}
					}
					if(dependent == null)
					{
						// Random few.
						maxOfType = 1 + BaseGame.randgenerator.Next(2);
					}
					else
					{
						// Male or female.
						maxOfType = dependent.gender == Gender.Female ? 3 : 4;
					}
					break;
				case Types.Blue:
					// Only one at a time.
					maxOfType = 1;
					break;
			}

			// Create within a range of the given centre.
			int originalCount = critters.Count;
			// Each axis starts at -64 and steps 32 to 131 pixels, so it gets one to four offsets
			// and a cluster has at most 16 birds. With steps of exactly 32, i takes -64, -32, 0
			// and 32.
			for(int i = -64; i < 64; i += 32 + BaseGame.randgenerator.Next(100))
			{
				for(int j = -64; j < 64; j += 32 + BaseGame.randgenerator.Next(100))
				{
					// Counts only the birds added by this call, so the type limit applies to each
					// spawn area rather than to the whole list.
					if(critters.Count - originalCount < maxOfType)
					{
						critters.Add(new Bird(centre + new Vector2(i, j), type, spawnPointId));
					}
				}
			}
		}

		public Bird(Vector2 position, Types type, int spawnPointId)
			: base(position, spawnPointId)
		{
			// Pixel origin for most types; Blue and Magpie use (13, 23).
			Point spriteOriginPixels = new Point(14, 19);
			switch(type)
			{
				case Types.White: spriteGroup = GROUP_WHITE; break;
				case Types.Pigeon: spriteGroup = GROUP_GREY; break;
				case Types.Black: spriteGroup = GROUP_BLACK; break;
				case Types.Blue: spriteGroup = GROUP_BLUE; spriteOriginPixels = new Point(13, 23); break;
				case Types.Magpie: spriteGroup = GROUP_MAGPIE; spriteOriginPixels = new Point(13, 23); break;
			}
			Sprite = new NewSprite(2f);
			Sprite.SetOrigin(spriteOriginPixels.X, spriteOriginPixels.Y);
			Sprite.SetAnimation(spriteGroup, "bird_idle", true);

			seed = BaseGame.randgenerator.Next(int.MaxValue);
			facingRight = (seed % 2 == 0);
			basePosition = position;

			SpriteShadow = new NewSprite(spriteGroup, "shadow", 2f);
			SpriteShadow.SetOrigin(NewSprite.Origins.MiddleCenter);
		}

		protected override bool ActiveAtHour(int hour, int season)
        {
			return ActiveAtHourStatic(hour, season);
        }

		/// <summary>
		/// Any RainValue above 0.3 stops birds. Otherwise they are active from 7 to 18 inclusive.
		/// </summary>
		public static bool ActiveAtHourStatic(int hour, int season)
        {
			// Possibly won't spawn at all during a storm - snowstorm or rainstorm.
			if(GameStatePlayGame.Weather!=null && GameStatePlayGame.Weather.RainValue > 0.3)
            {
				return false;
            }
			return (hour >= 7 && hour <= 18);
		}

        protected override void Update()
		{
			switch(state)
			{
				case States.Idle: UpdateIdle(); break;
				case States.Fly: UpdateFly(); break;
			}

			// Random startle when it's night.
			if(!ActiveAtHour(GameStatePlayGame.TimeOfDay, GameStatePlayGame.CURRENT_SEASON) && BaseGame.randgenerator.Next(240) == 0)
			{
				// Fires on about 1 in 240 frames while the bird is outside its active hours, in a
				// random direction.
				Startle(BaseGame.randgenerator.Next(2) == 0);
			}

			Sprite.SpriteEffect = facingRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
			frames++;
			// The shadow fades as the bird rises: 0.33 at height 0 and 0.165 at height 16.
			SpriteShadow.Color = Color.Black * MathHelper.Lerp(0.33f, 0, Height / 32);
		}

		private void UpdateIdle()
		{
			switch(idleActivity)
			{
				case IdleActivities.Wait:
					hop = 0;
					Sprite.SetAnimation(spriteGroup, "bird_idle");
					// About 1 in 60 frames starts a Hop, Peck or Look.
					if(BaseGame.randgenerator.Next(60) == 0)
					{
						idleActivity = (IdleActivities)(1 + BaseGame.randgenerator.Next(3));
					}
					break;

				case IdleActivities.Look:
					Sprite.SetAnimation(spriteGroup, "bird_look");
					if(Sprite.AnimationEnded())
					{
						idleActivity = IdleActivities.Wait;
					}
					break;

				case IdleActivities.Peck:
					Sprite.SetAnimation(spriteGroup, "bird_peck");
					if(Sprite.AnimationEnded())
					{
						// When a peck ends, there is a 1 in 3 chance of restarting the peck
						// animation; otherwise the bird goes back to Wait.
						if(BaseGame.randgenerator.Next(3) == 0)
						{
							Sprite.SetAnimation(spriteGroup, "bird_peck", false, true);
						}
						else
						{
							idleActivity = IdleActivities.Wait;
						}
					}
					break;

				case IdleActivities.Hop:
					// Check if we are too far from the spawn point, so we don't move away all the time if hopping a lot.
					if(hop == 0)
                    {
						// Only at the start of a hop, the bird turns back toward home if it is
						// more than 32 pixels away, so a run of hops stays near basePosition.
						if(Position.X > basePosition.X + 32)
						{
							facingRight = false;
						}
						if(Position.X < basePosition.X - 32)
                        {
							facingRight = true;
                        }
                    }

					// Hop animation.
					hop += 0.08f;
					// A sine arc peaking at 8 pixels when hop is 0.5. At 0.08 per frame, hop
					// passes 1 after 13 frames, so one hop moves the bird about 13 pixels.
					Height = (float)Math.Sin(hop * MathHelper.Pi) * 8;
					// Small forward movement.
					Position.X += (facingRight ? 1 : -1);
					if(hop >= 1)
					{
						// More hopping!
						if(BaseGame.randgenerator.Next(2) == 0)
						{
							hop = 0;
						}
						else
						{
							idleActivity = IdleActivities.Wait;
						}
					}
					break;
			}

			// Check for startling.
			if(frames % 10 == seed % 10)
			{
				// Runs once every 10 frames, at this bird's own offset. Anything nearer than 128
				// sends the bird flying away from it: a person to its left makes it fly right.
				Vector2? person = PersonNearby(basePosition, 128);
				if(person.HasValue)
				{
					Startle(person.Value.X < Position.X);
				}
				PickupableObject go = PickupableNearby(basePosition, 128, PickupableMoveState.Bouncing);
				if(go != null)
				{
					// Only thrown (bouncing) pickups count here. If both checks hit, Startle takes
					// only the first, because it acts only while Idle.
					Startle(go.Location.Center.X < Position.X);
				}
			}
		}

		private void UpdateFly()
		{
			Sprite.SetAnimation(spriteGroup, "bird_fly", true);

			// Climbs toward a height of 200.
			Height = VectorMath.VelocityMove(Height, 200, ref heightVelocity, 0.04f, float.MaxValue);

			// Horizontal movement.
			flyVelocity = MathHelper.Clamp(flyVelocity + (facingRight ? 0.2f : -0.2f), -8, 8);
			// Speed grows by 0.2 per frame and is capped at 8, so a bird starting from rest
			// reaches full speed after 40 frames.
			Position.X += flyVelocity;

			// Startle any birds in the way.
			if(flyFrames > 10 && flyFrames < 60 && BaseGame.randgenerator.Next(20) == 0)
			{
				// From frame 11 to 59 of the flight, about 1 in 20 frames startles every bird
				// within 80 pixels in this bird's direction, so one bird can set off a whole
				// flock.
				foreach(Critter critter in CritterManager.Critters)
				{
					if(critter is Bird bird && Vector2.Distance(bird.Position, this.Position) < 80)
					{
						bird.Startle(facingRight);
					}
				}
			}
			flyFrames++;

			// Flagged once outside the camera rectangle grown by 800; CritterManager then drops it
			// from the list.
			if(!IsNearScreen())
			{
				Remove = true;
			}
		}

		private void Startle(bool goToRight)
		{
			// Has no effect on a bird that is already flying, so a bird keeps its first escape
			// direction.
			if(state == States.Idle)
			{
				facingRight = goToRight;
				state = States.Fly;
			}
		}
	}
}
