using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
	class Jogon
	{
		private const string SpriteGroup = "Combat/Characters/Jogon";

		/// <summary>
		/// Disabled draws nothing, Drop accelerates downward, and Land plays the impact and counts
		/// shockwave updates up to 120 before returning to Disabled.
		/// </summary>
		enum States { Disabled, Drop, Land }
		private States state;

		private SpriteIDraw sprite;
		private SpriteIDraw spriteShockwave;
		private SpriteIDraw spriteShadow;
		/// <summary>
		/// Height is a vertical offset where negative is above the landing point and 0 is the
		/// ground.
		/// </summary>
		private float height;
		private float velocity;
		/// <summary>
		/// Counts Land updates; it is a float but only ever grows by 1, so the (int) casts below
		/// read whole update counts.
		/// </summary>
		private float shockwave;
		private Vector2 position;

		public Jogon()
		{
			sprite = new SpriteIDraw(SpriteGroup, "jogon_pose_0", 2f);
			sprite.sprite.SetOrigin(51, 96);
			sprite.layer = DrawLayer.PLAYER;

			//Shockwave
			spriteShockwave = new SpriteIDraw(SpriteGroup, "smash_shockwave_0", 2f);
			spriteShockwave.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
			spriteShockwave.layer = DrawLayer.PLAYER;
			spriteShockwave.height = 100000; //Make above ground decorations

			spriteShadow = new SpriteIDraw("Combat/Characters/Shadows", "shadow_jogon_0", 2f);
			spriteShadow.layer = DrawLayer.GROUND;
			spriteShadow.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);

		}

		public void Activate()
		{
			state = States.Drop;
			// Lands halfway between the two outer opponent nodes, so base positions (600,200) and
			// (800,240) give (700,220).
			position = (Combat.Instance.GetNode(CharacterNode.Locations.OpponentLeft).BasePosition + Combat.Instance.GetNode(CharacterNode.Locations.OpponentRight).BasePosition) / 2;
			// Every per-run value is reset here, so a repeated Activate replays the drop from the
			// top.
			height = -800;
			shockwave = 0;
			velocity = 0;
		}

		public void Update()
		{
			switch (state)
			{
				case States.Disabled:
					height = -800;
					break;
				case States.Drop:
					// From -800, with velocity rising by 0.3 each update, height is still below
					// -200 through update 62 and reaches 0 on update 73. The fall animation
					// therefore shows for 62 updates and the transition for ten.
					velocity += 0.3f;
					height += velocity;
					if (height < -200)
					{
						sprite.sprite.SetAnimation(SpriteGroup, "jogon_fall");
					}
					else if (height >= 0)
					{
						// Clamping to 0 keeps the sprite from sinking past its landing point on
						// the overshooting update.
						height = 0;
						velocity = 0;
						state = States.Land;
						sprite.sprite.SetAnimation(SpriteGroup, "jogon_land");
					}
					else
					{
						sprite.sprite.SetAnimation(SpriteGroup, "jogon_transition");
					}
					break;
				case States.Land:
					// Impact effects run only until the land animation ends and jogon_pose is set;
					// after that only the flash, the shakes and the timer below continue.
					if (sprite.sprite.Animation.Name != "jogon_pose")
					{
						if (sprite.sprite.AnimationHitFrame(1))
						{
							BaseGame.camera.Shake(6);
						}
						// On frame 2 of the shockwave animation, each opponent node takes a blunt
						// hit using Hob's S move data, with 5 stun and 50 damage.
						if (spriteShockwave.sprite.AnimationHitFrame(2))
						{
							foreach (var node in Combat.Instance.opponentNodes)
							{
								CombatMoveData moveData = CombatData.GetMoveData(CombatEntityType.Hob, CombatMoves.S);
								CombatAbilityResults abilityResults = new CombatAbilityResults() { StunDuration = 5, Damage = 50};
								node.Hit(moveData, abilityResults, CombatWeaponTypes.Blunt);
							}
						}
						if (sprite.sprite.AnimationEnded())
						{
							sprite.sprite.SetAnimation(SpriteGroup, "jogon_pose", true);
						}
					}

					// shockwave is still 0 or 1 here on the first two Land updates, so the flash
					// is set twice.
					if (shockwave < 2)
					{
						Renderer.LightningFlash = 1;
					}

					shockwave++;

					// A small shake fires every 15th Land update, eight times in all before
					// Disabled at 120.
					if ((int)shockwave % 15 == 0)
					{
						BaseGame.camera.Shake(2);
					}

					if (shockwave >= 120)
					{
						state = States.Disabled;
					}
					break;
			}

			// This runs in every state, so the sprites keep tracking position and height even
			// while Disabled.
			sprite.sprite.Update(position + new Vector2(0, height));
			sprite.height = (int)height;

			spriteShadow.sprite.Update(position);
			// Alpha is 1 + height/300: 0 at height -300, 0.5 at -150 and 1 on the ground, so the
			// shadow fades in over the last 300 of the fall.
			spriteShadow.sprite.Color = Color.White * (1 - height / -300);

			// The shockwave stays hidden through the whole Drop. On the first Land update
			// shockwave becomes 1 and the animation restarts at scale 3.
			if (shockwave < 1)
			{
				spriteShockwave.Visible = false;
			}

			if ((int)shockwave == 1)
			{
				spriteShockwave.sprite.SetAnimation(SpriteGroup, "smash_shockwave", false, true);
				spriteShockwave.sprite.Color = Color.White;
				spriteShockwave.sprite.SetScale(new Vector2(3));
				spriteShockwave.Visible = true;
			}
			spriteShockwave.sprite.Update(position);
		}

		/// <summary>
		/// All three drawables are added while not Disabled; the shockwave's Visible flag keeps it
		/// unseen during Drop.
		/// </summary>
		public void AddDraws(List<IDraw> list)
		{
			if (state != States.Disabled)
			{
				list.Add(sprite);
				list.Add(spriteShadow);
				list.Add(spriteShockwave);
			}
		}
	}

	class Moon
	{
		private const string SpriteGroup = "Combat/Characters/Moon";

		enum States { Disabled, Active }
		private States state;

		private SpriteIDraw sprite;
		private SpriteIDraw spriteShadow;
		private int frames;
		private Vector2 position;
		/// <summary>
		/// position eases toward target each update; node is the opponent node being shot and is
		/// null once a run ends.
		/// </summary>
		private Vector2 target;
		private CharacterNode node;

		public Moon()
		{
			sprite = new SpriteIDraw(SpriteGroup, "moon_idle_0", 2f);
			sprite.sprite.SetOrigin(80, 125);
			sprite.layer = DrawLayer.PLAYER;

			spriteShadow = new SpriteIDraw("Combat/Characters/Shadows", "shadow_jogon_0", 2f);
			spriteShadow.layer = DrawLayer.GROUND;
			spriteShadow.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);

		}

		public void Activate()
		{
			// position is not reset, so the Moon slides in from wherever the Disabled state parked
			// it.
			state= States.Active;
			frames = 0;
			// Prefers an occupied OpponentRight node, then the opponent with the most HP (the
			// first one wins ties), and falls back to OpponentRight when there are no opponents.
			if (Combat.Instance.GetNode(CharacterNode.Locations.OpponentRight).GetCharacterAtNode(true) != null)
			{
				node = Combat.Instance.GetNode(CharacterNode.Locations.OpponentRight);
			}
			else
			{
				Character highHealth = null;
				foreach (var o in Combat.Instance.opponents)
				{
					if (highHealth == null || highHealth.HP < o.HP) highHealth = o;
				}
				if (highHealth == null)
				{
					node = Combat.Instance.GetNode(CharacterNode.Locations.OpponentRight);
				}
				else
				{
					node = highHealth.Node;
				}
			}
		}

		public void Update()
		{
			switch (state)
			{
				case States.Disabled:
					// Parks 128 pixels left of the camera view on the PlayerMiddle row; AddDraws
					// skips it while Disabled, so the exit is not drawn.
					target = new Vector2(BaseGame.CameraWindowRect.X - 128, Combat.Instance.GetNode(CharacterNode.Locations.PlayerMiddle).BasePosition.Y);
					sprite.sprite.SetAnimation(SpriteGroup, "moon_idle");
					break;
				case States.Active:
					// Stands 300 pixels left of PlayerMiddle, level with the target node's row.
					target = new Vector2(Combat.Instance.GetNode(CharacterNode.Locations.PlayerMiddle).BasePosition.X - 300, node.BasePosition.Y);

					// Shooting waits until the Moon is within 1 pixel of target, and frames counts
					// only the updates after arrival.
					if (Vector2.Distance(position, target) < 1)
					{
						if(frames == 0)
						{
							sprite.sprite.SetAnimation(SpriteGroup, "moon_shoot", false, true);
						}
						frames++;
						// Each shoot loop releases one Moon arrow on frame 3, from an offset of
						// (30,-57) toward a point 32 pixels right of the node's base.
						if (sprite.sprite.AnimationHitFrame(3))
						{
							TopDownEditor.Combat.Items.Arrow arrow = TopDownEditor.Combat.Items.Item.Get(null, null, node, TopDownEditor.Combat.Items.Item.CombatItems.MoonArrow) as TopDownEditor.Combat.Items.Arrow;
							arrow.SetNode(node, true);
							arrow.Launch(null, position + new Vector2(30, -57), node.BasePosition + new Vector2(32, 0), 0, true, TopDownEditor.Combat.Items.Arrow.ArrowType.Moon, 1);
						}
						
						if (sprite.sprite.AnimationEnded())
						{
							// The 360 check runs only when a shoot loop ends, so a loop started
							// before that count still plays out and fires.
							if (frames >= 60 * 6) //6 seconds
							{
								node = null;
								state = States.Disabled;
							}
							else
							{
								sprite.sprite.SetAnimation(SpriteGroup, "moon_shoot", false, true);
							}
						}
					}
					break;
			}

			// Closes 10% of the remaining gap each update, so a 500 pixel gap drops under 1 pixel
			// after about 59 updates.
			position += (target - position) * 0.1f;

			sprite.sprite.Update(position);
			spriteShadow.sprite.Update(position);
			spriteShadow.sprite.Color = Color.Black * 0.33f;

		}

		public void AddDraws(List<IDraw> list)
		{
			if (state != States.Disabled)
			{
				list.Add(sprite);
				list.Add(spriteShadow);
			}
		}
	}

	class NaidaEffigy : Effigy
	{
		/// <summary>
		/// swappedOut marks that the dummy has replaced the opponent; frames counts updates after
		/// that swap.
		/// </summary>
		private bool swappedOut;
		private SpriteIDraw orb;
		private Character opponent;
		private Character dummy;
		private int frames;
		private float orbVelocity;
		/// <summary>
		/// orbTime runs from 0 to 1 while the orb sweeps in, and orbVelocity is its growing step.
		/// </summary>
		private float orbTime;

		public NaidaEffigy()
			: base(Modes.Naida)
		{
			orb = new SpriteIDraw("Combat/UI/Effigy", "spirit_ball_idle_0", 2f);
			orb.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
			orb.layer = DrawLayer.FLYING;
			orb.sprite.SetAnimation("Combat/UI/Effigy", "spirit_ball_idle");

			List<Character> copy = new List<Character>();
			copy.AddRange(Combat.Instance.opponents); //So below enumeration doesn't wreck everything :)
			// With several opponents the one at OpponentRight is excluded, then the highest HP
			// wins (the first on ties). With no opponents the effigy ends at once.
			if (copy.Count > 0)
			{
				if (copy.Count > 1)
				{
					copy.RemoveAll(o => o.Node.Location == CharacterNode.Locations.OpponentRight);
				}
				foreach (var o in copy)
				{
					if (opponent == null || opponent.HP < o.HP) opponent = o;
				}
			}
			else
			{
				End();
			}
		}

		protected override void Update()
		{
			// The orb hangs 320 above the opponent's node, plus a 290 offset whose angle goes from
			// 0 to a quarter turn as orbTime goes from 0 to 1.
			orb.sprite.Update(opponent.Node.BasePosition + new Vector2(0, -320) + VectorMath.Move(orbTime * MathHelper.PiOver2, 290));
			if (orbTime < 1)
			{
				// orbVelocity is 0 only on the first update, so the begin sound plays once.
				if (orbVelocity == 0)
				{
					SoundManager.Play("Combat_Naida_Begin");
				}

				// The step grows by 0.002 each update, so orbTime is 0.992 after 31 updates and
				// clamps to 1 on the 32nd.
				orbVelocity += 0.002f;
				orbTime = Math.Min(1, orbTime + orbVelocity);
			}
			else
			{
				if (!swappedOut)
				{
					// Swaps only once the opponent stands idle on its node; the dummy takes that
					// location and copies the opponent's HP.
					if (opponent.ReachedNode(opponent.Node) && opponent.State == Character.States.Idle)
					{
						Combat.Instance.opponents.Remove(opponent);
						dummy = new NaidaDummy(Combat.Instance, opponent.Node.Location, false, opponent);
						Combat.Instance.opponents.Add(dummy);
						Effect.StartEffect("bomb_ground_explosion", dummy.Node.BasePosition, NewSprite.Origins.BottomCenter);
						swappedOut = true;
						orb.Visible = false;
						SoundManager.Play("Combat_Naida_Transform");
					}
					else if(opponent.Dead) //If opponent died while morphing
					{
						End();
					}
				}
				else //Last Swapped OUT
				{
					// 3600 updates, which is a minute at 60 updates per second.
					int TIME = 60 * 60;

					frames++;
					// When the dummy's HP reaches 0, the timer jumps to 30 updates before the swap
					// back, unless it is already past that point.
					if(dummy.HP <= 0 && frames < TIME - 30)
					{
						frames = TIME - 30;
					}
					if(frames == TIME)
					{
						Effect.StartEffect("bomb_ground_explosion", dummy.Node.BasePosition, NewSprite.Origins.BottomCenter);
						Combat.Instance.opponents.Remove(dummy);
						Combat.Instance.opponents.Add(opponent);
						PauseMonsters = false;
						opponent.Stamina = 0;
						SoundManager.Play("Combat_Naida_Revert");
					}
					if (frames == TIME + 15)
					{
						// 15 updates after the swap back, the HP the dummy lost is dealt as a
						// Magic hit. Opponent HP 120 and dummy HP 45 give Damage 75; a dummy at or
						// above the opponent's HP causes no hit.
						int difference = opponent.HP - dummy.HP;
						if(difference > 0)
						{
							opponent.Hit(new CombatMoveData(), new CombatAbilityResults() { Damage = difference}, CombatWeaponTypes.Magic);
						}
						End();
					}
				}
			}
		}

		/// <summary>
		/// The orb is always added; it stops showing because Update clears its Visible flag at the
		/// swap.
		/// </summary>
		protected override void AddDrawObjects(List<IDraw> list)
		{
			list.Add(orb);
		}
	}

	class NaidaDummy : Character
	{
		private bool alternateHit;

		public NaidaDummy(Combat combat, CharacterNode.Locations location, bool rangedTarget, Character mimic)
			: base(Character.Categories.Character, mimic.EntityType, combat, location, 50, "shadow_hob_0")
		{
			this.SpriteGroup = "Combat/Characters/NaidaDummy";
			config.DeathType = DeathTypes.FastRedDissolve;
			config.KnockBackMultiplier = 0;

			this.Sprite = new NewSprite(2).SetOrigin(new Vector2(43, 74));
			this.Sprite_Hit = new NewSprite(SpriteGroup, "hita_0", 2).SetOrigin(Sprite.Origin);
			this.HitVocal = "Combat_Naida_Hit";
			// Starts at the mimic's HP, and NaidaEffigy later subtracts this from the opponent's
			// HP to get the damage it passes on.
			this.HP =  mimic.HP;
			this.Immortal = true;
			HealthBar = new HealthBar(this, true, mimic.HP);
		}

		public override void DoMove()
		{
		}

		protected override string GetAnimation(Animations name)
		{
			switch (name)
			{
				// Every animation other than Hit maps to idle.
				case Animations.Hit: return !alternateHit ? "hita" : "hitb";
				default: return "idle";
			}
		}

		protected override void Update()
		{
			Stamina = 0;
			switch (State)
			{
				case States.Idle: SetAnimation(Animations.Idle); break;
			}
		}

		public override CombatHitTypes OverrideHit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, TopDownEditor.Combat.Items.Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal)
		{
			// Toggled on every hit before the base handling, so successive hits alternate between
			// hita and hitb.
			alternateHit = !alternateHit;
			return base.OverrideHit(move, result, type, byChar, byItem, knockbackType);
		}
	}
}
