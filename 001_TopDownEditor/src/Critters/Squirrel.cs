/*
 * A squirrel critter that idles and runs left or right inside a box around its spawn point. Once a
 * person comes near, it flees to an assigned hiding object and removes itself on arrival. Update
 * checks for a person before running the Idle, Roam or Hide state, and the Hide state is never
 * left. ActiveAtHourStatic decides availability from the hour alone, with a random roll for hours
 * 10 to 15.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Critters
{
	class Squirrel : Critter
	{
		private const int LIMIT = 50;
		private const string SPRITEGROUP = "Critters/Squirrel";

		private string idle;
		private States state;
		private Vector2 roamDirection;
		private Vector2 originalPosition;
		private Rectangle bounds;
		private ScriptableGameObject hideAway;

		public Squirrel(Vector2 pos, ScriptableGameObject hideAway, int spawnPointId)
			: base(pos, spawnPointId)
		{
			originalPosition = pos;
			this.hideAway = hideAway;

			// A 100 by 100 box centred on the spawn point, so a spawn at (200,300) allows X from
			// 150 to 250.
			bounds = new Rectangle((int)pos.X - LIMIT, (int)pos.Y - LIMIT, LIMIT * 2, LIMIT * 2);
			Sprite = new NewSprite(2);
			Sprite.SetAnimation(SPRITEGROUP, "squirrel_idle");
			Sprite.SetOrigin(NewSprite.Origins.BottomCenter);

			idle = "squirrel_idle";

			SpriteShadow = new NewSprite(SPRITEGROUP, "shadow", 2);
			SpriteShadow.SetOrigin(NewSprite.Origins.MiddleCenter);
		}

		protected override bool ActiveAtHour(int hour, int season)
		{
			return ActiveAtHourStatic(hour, season);
		}

		public static bool ActiveAtHourStatic(int hour, int season)
		{
			// Hours 5 to 9 and 16 to 19 always pass, and hours 10 to 15 pass on a fresh 1 in 5
			// roll per call. The season is not used.
			if ((hour >= 5 && hour < 10) || (hour >= 16 && hour < 20)) return true;
			if (hour >= 10 && hour < 16) if (BaseGame.randgenerator.Next(5) == 0) return true; ;
			return false;
		}

		protected override void Update()
		{
			// Check if a person is nearby, if so, scurry away
			if (state != States.Hide)
			{
				if (PersonNearby(Position, 180f).HasValue)
				{
					state = States.Hide;
				}
			}

			switch (state)
			{
				case States.Idle:
					// When an idle loop ends there is a 1 in 10 chance to pick another idle
					// variant before it restarts.
					if (Sprite.AnimationEnded())
					{
						if (BaseGame.randgenerator.Next(10) == 0)
						{
							RandomiseIdle();
						}
						Sprite.SetAnimation(SPRITEGROUP, idle, false, true);
					}
					Sprite.SetAnimation(SPRITEGROUP, idle, false, false);

					// A 1 in 600 chance per update to roam. At or past an edge the direction
					// points back inward; otherwise it is a coin flip.
					if (BaseGame.randgenerator.Next(600) == 0)
					{
						if(Position.X <= bounds.Left)
						{
							roamDirection = new Vector2(1, 0);
						}
						else if (Position.X >= bounds.Right)
						{
							roamDirection = new Vector2(-1, 0);
						}
						else
						{
							int random = BaseGame.randgenerator.Next(2);
							if(random == 1)
							{
								roamDirection = new Vector2(1, 0);
							}
							else
							{
								roamDirection = new Vector2(-1, 0);
							}
						}

						state = States.Roam;
					}
					Sprite.SpriteEffect = roamDirection.X < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
					break;
				case States.Roam:
					Sprite.SetAnimation(SPRITEGROUP, "squirrel_run", true, false);
					// Runs 2 pixels per update and stops on leaving the box or on a 1 in 120 roll;
					// the edge check in Idle then turns it back inward.
					Position += roamDirection * 2;

					if (!bounds.Contains(Position) || BaseGame.randgenerator.Next(120) == 0)
					{
						RandomiseIdle();
						state = States.Idle;
					}
					Sprite.SpriteEffect = roamDirection.X < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
					break;
				case States.Hide:

					Vector2 prevPosition = Position;
					// Moves 6 pixels per update toward the hiding object's centre, and the real
					// step goes into roamDirection so the flip matches the heading.
					Position += VectorMath.Move(VectorMath.AngleBetween(Position, hideAway.Location.Center.ToVector2()), 6);
					roamDirection = Position - prevPosition;

					Sprite.SetAnimation(SPRITEGROUP, "squirrel_run", true, false);
					Sprite.SpriteEffect = roamDirection.X < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

					// Within 16 pixels the hiding object is shaken and the critter flags itself
					// for removal.
					if (Vector2.Distance(Position, hideAway.Location.Center.ToVector2()) < 16)
					{
						hideAway.critterHidePlaceComp.Shake(4);
						Remove = true; //Critter is no longer needed!
					}
					break;
			}
			SpriteShadow.Color = Color.Black * 0.4f;
		}

		enum States { Idle, Roam, Hide }

		void RandomiseIdle()
		{
			// Plain squirrel_idle two thirds of the time, and squirrel_idle_2 and squirrel_idle_3
			// one sixth each.
			idle = BaseGame.randgenerator.Next(3) > 0 ? "squirrel_idle" : BaseGame.randgenerator.Next(2) == 0 ? "squirrel_idle_2" : "squirrel_idle_3";
		}
	}
}
