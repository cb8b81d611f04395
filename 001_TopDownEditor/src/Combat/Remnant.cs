/*
 * Remnant is an enemy combat character. A turn begins in Custom/Pre and runs one of four
 * frame-timed sequences chosen by Move.MoveType. Each sequence steps through its sub-states using
 * StateCounter and animation ends, then returns to Idle. The axe, hand and dagger effects are
 * nested types created on first use and reused on later turns. They are updated even while the
 * Remnant is disabled, handed to the draw list while it is alive, and read the Remnant's Move and
 * ApplyAbility when they strike the character at the target node. The sword move instead fetches a
 * RemnantSword item.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System.Collections.Generic;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
	class Remnant : Character
	{
		Hew hew;
		GripOfFear gripOfFear;
		RemnantSword remnantSword;
		/// <summary>
		/// Null until the first three-knife move; Update and AdditionalDrawObjects skip the array
		/// until then.
		/// </summary>
		Dagger[] daggers;

		public Remnant(Combat combat, CharacterNode.Locations location, bool spawnedByHag = false) :
			base(Categories.Character, CombatEntityType.Remnant, combat, location, 50, "shadow_barghest_0")
		{
			config.DeathType = DeathTypes.BounceBack;
			config.Weight = Weights.Medium;
			config.DeathSoundFrequency = 0f;
			// Adds 30 to the frame offset the base constructor set, rather than replacing it.
			config.DeathSoundFrameOffset += 30;
			config.MoveSpeedMultiplier = 1.5f;
			config.MeleeDelayAtTarget = 5;

			SpriteGroup = "Combat/Characters/Remnant";

			Sprite = new NewSprite(2).SetOrigin(new Vector2(71, 123));
			// The hit sprite copies the main sprite's origin so switching between them does not
			// shift the drawn character.
			Sprite_Hit = new NewSprite(SpriteGroup, "remnant_hit_0", 2).SetOrigin(Sprite.Origin);
			HitVocal = "Combat_Remnant_Hit";
			HitVocalDead = "Combat_Remnant_Death";

			HealthBar = new HealthBar(this);

			// A spawned Remnant enters Custom with no move, so Update plays the summoned animation
			// once and then goes Idle.
			if (spawnedByHag)
			{
				SetState(States.Custom);
				SoundManager.PlayTracked("Combat_Remnant_Spawn", Position);
			}
		}

		public override void DoMove()
		{
			// Update then dispatches on Move.MoveType while the state stays Custom.
			SetState(States.Custom, SubStates.Pre);
		}

		public override void AdditionalDrawObjects(List<IDraw> iDraws)
		{
			// Once dead, no effect is drawn, although UpdateEvenWhenDisabled still advances them.
			if (Dead)
				return;

			if (hew != null) iDraws.Add(hew);
			if (gripOfFear != null) iDraws.Add(gripOfFear);

			if (daggers != null)
				foreach (var dagger in daggers)
					iDraws.Add(dagger);
		}

		/// <summary>
		/// Dead, hit and parried all use the same hit animation; every other request falls back to
		/// idle.
		/// </summary>
		protected override string GetAnimation(Animations name)
		{
			switch (name)
			{
				case Animations.Dead: return "remnant_hit";
				case Animations.Hit: return "remnant_hit";
				case Animations.Parried: return "remnant_hit";
			}

			return "remnant_idle";
		}

		/// <summary>
		/// Runs even while the character is disabled, so a flying dagger or a fading axe can finish
		/// its motion.
		/// </summary>
		protected override void UpdateEvenWhenDisabled()
		{
			hew?.Update();
			gripOfFear?.Update();

			if (daggers != null)
				foreach (var dagger in daggers)
					dagger.Update();
		}

		protected override void Update()
		{
			switch (State)
			{
				case States.Idle:
					SetAnimation(Animations.Idle, true);
					break;

				case States.Custom:

					if (Move == null)
					{
						Sprite.SetAnimation(SpriteGroup, "remnant_summoned", false);

						if (Sprite.AnimationEnded())
							SetState(States.Idle);
					}
					else
						switch (Move.MoveType)
						{
							// Move types not listed leave the Remnant in Custom with nothing
							// advancing it.
							default:
								break;

							case CombatMoveType.RemnantDamnOCles:
								UpdateDamnOCles();
								break;

							case CombatMoveType.RemnantHewGrant:
								UpdateHewGrant();
								break;

							case CombatMoveType.RemnantGripOfFear:
								UpdateGripOfFear();
								break;

							case CombatMoveType.RemnantThreeKnifeTrick:
								UpdateSpectralSword();
								break;

						}

					break;

				case States.Block:
				case States.Item:
				case States.Melee:
				case States.Parried:

					break;
			}
		}

		/// <summary>
		/// Pre summons daggers at counts 30, 45 and 60, hovering 25, 50 and 75 units above the
		/// target's base. Action launches them at 30, 50 and 70, and Post waits for the point
		/// animation before going Idle.
		/// </summary>
		void UpdateSpectralSword()
		{
			switch (SubState)
			{
				case SubStates.Pre:

					if (daggers == null)
					{
						daggers = new Dagger[3];
						for (int i = 0; i < 3; i++)
							daggers[i] = new Dagger(this);
					}

					if (StateCounter == 30) daggers[0].Summon(TargetNode, 25f);
					if (StateCounter == 45) daggers[1].Summon(TargetNode, 50f);
					if (StateCounter == 60)
					{
						daggers[2].Summon(TargetNode, 75f);
						Sprite.SetAnimation(SpriteGroup, "remnant_pointa", false);
					}

					// Uses >= rather than == so Pre can hold past 120 until no other combatant is
					// active.
					if (StateCounter >= 120 && !AnyoneElseActive())
						SetSubState(SubStates.Action);

					break;

				case SubStates.Action:

					if (StateCounter == 30)
					{
						daggers[0].Launch();
						// Each launch costs 0.34, so the three daggers drain 1.02 in total.
						DepleteStamina(0.34f);
					}
					if (StateCounter == 50)
					{
						daggers[1].Launch();
						DepleteStamina(0.34f);
					}
					if (StateCounter == 70)
					{
						daggers[2].Launch();
						DepleteStamina(0.34f);
					}

					if (StateCounter == 80)
						SetSubState(SubStates.Post);

					break;

				case SubStates.Post:

					Sprite.SetAnimation(SpriteGroup, "remnant_pointb", false);
					if (Sprite.AnimationEnded()) SetState(States.Idle);

					break;
			}
		}

		/// <summary>
		/// The hand is summoned only once the point animation ends and nobody else is acting;
		/// Action then lasts 60 frames before the closing animation.
		/// </summary>
		void UpdateGripOfFear()
		{
			switch (SubState)
			{
				case SubStates.Pre:

					Sprite.SetAnimation(SpriteGroup, "remnant_pointa", false);
					if (Sprite.AnimationEnded() && !AnyoneElseActive())
					{
						if (gripOfFear == null)
							gripOfFear = new GripOfFear(this);

						gripOfFear.Summon(TargetNode);
						// The whole stamina cost is paid at summon time, not spread over the grab.
						DepleteStamina(1f);
						SetSubState(SubStates.Action);
					}

					break;

				case SubStates.Action:

					if (StateCounter >= 60)
					{
						Sprite.SetAnimation(SpriteGroup, "remnant_pointb", false);
						SetSubState(SubStates.Post);
					}

					break;

				case SubStates.Post:

					if (Sprite.AnimationEnded()) SetState(States.Idle);

					break;
			}
		}

		/// <summary>
		/// This move has no Post sub-state. The sword appears when the arm-up animation ends,
		/// shakes at 90, the plunge animation starts at 115, the sword plunges at 120, and the
		/// Remnant goes Idle at 180.
		/// </summary>
		void UpdateDamnOCles()
		{
			switch (SubState)
			{
				case SubStates.Pre:

					Sprite.SetAnimation(SpriteGroup, "remnant_arm_up", false);

					if (Sprite.AnimationEnded())
					{
						SetSubState(SubStates.Action);

						Sprite.SetAnimation(SpriteGroup, "remnant_summoning_sword", true);
						// The sword is tied to the current move and target node so its plunge can
						// resolve against that target.
						remnantSword = Items.Item.Get(this, Move, TargetNode, Items.Item.CombatItems.RemnantSword, null) as RemnantSword;
					}

					break;

				case SubStates.Action:

					if (StateCounter == 90)
						remnantSword.Shake();

					if (StateCounter == 115)
					{
						Sprite.SetAnimation(SpriteGroup, "remnant_plunge_sword", false);
						DepleteStamina(1f);
					}

					if (StateCounter == 120)
						remnantSword.Plunge();

					if (StateCounter >= 180)
					{
						SetState(States.Idle);
						// Dropped after the move so the next use fetches a fresh item.
						remnantSword = null;
					}

					break;
			}
		}

		void UpdateHewGrant()
		{
			switch (SubState)
			{
				case SubStates.Pre:

					Sprite.SetAnimation(SpriteGroup, "remnant_axe_appear", false);

					// The axe is summoned only after its appear animation ends and no other
					// combatant is active.
					if (Sprite.AnimationEnded() && !AnyoneElseActive())
					{
						SetSubState(SubStates.Action);

						if (hew == null)
							hew = new Hew(this);

						hew.Summon(TargetNode);
						Sprite.SetAnimation(SpriteGroup, "remnant_axe_pull", false);
					}

					break;

				case SubStates.Action:

					if (StateCounter == 40)
					{
						DepleteStamina(1f);

						// Setting the same sub-state again leaves StateCounter running, so the frame
						// checks at 50 and 80 below count from the start of Action.
						SetSubState(SubStates.Action);
						hew.Smash();
					}

					// Throw and release animations are timed from the start of Action, after the
					// smash at 40.
					if (StateCounter == 50)
						Sprite.SetAnimation(SpriteGroup, "remnant_axe_throw", false);

					if (StateCounter == 80)
						Sprite.SetAnimation(SpriteGroup, "remnant_axe_release", false);

					// Checks the release animation by name, so the earlier pull and throw
					// animations ending do not end the move.
					if (Sprite.AnimationEnded("remnant_axe_release"))
						SetState(States.Idle);


					break;
			}
		}

		/// <summary>
		/// The axe drawn at the target node; Summon shows it, Smash swings it and deals the damage,
		/// and it then fades out.
		/// </summary>
		class Hew : IDraw
		{	
			public NewSprite Sprite { get; private set; }
			Remnant remnant;
			/// <summary>
			/// hit keeps a single smash from landing more than once.
			/// </summary>
			bool smashing, hit;
			Vector2 position;
			CharacterNode node;
			float fade;

			public Hew(Remnant remnant)
			{
				this.remnant = remnant;
				Sprite = new NewSprite(remnant.SpriteGroup, "hew_smash_0", 2);
				Sprite.SetOrigin(new Vector2(96, 135));
			}

			public void Summon(CharacterNode node)
			{
				this.node = node;
				Sprite.SetAnimation(remnant.SpriteGroup, "hew_summon", false);
				SoundManager.Play("Combat_Remnant_Hew_Appear");
				smashing = false;
				fade = 1f;
				hit = false;
			}

			public void Smash()
			{
				SoundManager.Play("Combat_Remnant_Hew_Slash");
				Sprite.SetAnimation(remnant.SpriteGroup, "hew_smash", false);
				smashing = true;
			}

			public void Update()
			{
				// The position is recomputed each frame, so the axe follows the node's current
				// position for this Remnant.
				position = node.Position(remnant);
				Sprite.Update(position);

				if (smashing)
				{
					if (Sprite.AnimationHitFrame(3))
					{
						BaseGame.camera.Shake(4f);
						BaseGame.HitStop(3);
						SoundManager.Play("Combat_Remnant_Hew_Smash");
					}

					// The hit is tried on frames 3 and 4. A miss or an empty node leaves hit
					// false, so frame 4 gets a second try.
					if (!hit && (Sprite.Animation.CurrentFrame == 3 || Sprite.Animation.CurrentFrame == 4))
						if ((node.GetCharacterAtNode(true)?.Hit(remnant.Move, remnant.ApplyAbility(), CombatWeaponTypes.Slash,
							remnant) ?? CombatHitTypes.Miss) != CombatHitTypes.Miss)
							hit = true;

					// Fade drops 0.05 per frame after the smash ends, reaching zero after 20
					// frames.
					if (Sprite.AnimationEnded())
						fade -= 0.05f;
				}

				Sprite.Color = Color.White * 0.85f * fade;
			}

			public void Draw(BaseGame game)
			{
				if (fade > 0f)
					Sprite.Draw();
			}

			public void DrawPartial(BaseGame game, int mistHeight) { }
			public int GetAddress() { return 0; }
			public int GetLayer() { return 1; }
			public int GetMaxHeight() { return (int)position.Y; }
			public bool IsOnScreen() { return true; }
			public PaletteSwapInstance PaletteSwapInstance() { return null; }

		}

		/// <summary>
		/// A summon sprite followed by a grasping hand. While the hand is on frame 3 or later and
		/// the effect is fully opaque, the character at the node is feared every frame.
		/// </summary>
		class GripOfFear : IDraw
		{
			/// <summary>
			/// Frames after Summon before fading starts; it can start sooner if the hand finishes
			/// and the node is empty.
			/// </summary>
			const int LIFESPAN = 180;
			public NewSprite Sprite { get; private set; }
			public NewSprite HandSprite { get; private set; }

			Remnant remnant;
			Vector2 position;
			CharacterNode node;
			int frames;
			float fade, lunge;
			bool handAppeared;
			bool firstGrabbed;

			public GripOfFear(Remnant remnant)
			{
				this.remnant = remnant;
				Sprite = new NewSprite(remnant.SpriteGroup, "remnant_hand_summon_0", 2);
				Sprite.SetOrigin(remnant.Sprite.Origin);

				HandSprite = new NewSprite(remnant.SpriteGroup, "remnant_hand_summon_0", 2);
				HandSprite.SetOrigin(remnant.Sprite.Origin);
			}

			public void Summon(CharacterNode node)
			{
				this.node = node;
				Sprite.SetAnimation(remnant.SpriteGroup, "remnant_hand_summon", false, true);
				fade = 1f;
				frames = 0;
				handAppeared = false;
				position = node.Position(remnant);
				lunge = 0f;
				firstGrabbed = false;
				// Both origins are reset on every summon, replacing the ones set in the
				// constructor.
				Sprite.SetOrigin(new Vector2(71, 90));
				HandSprite.SetOrigin(new Vector2(71, 90));

				SoundManager.Play("Combat_Remnant_Hand");
			}

			public void Update()
			{
				// fade starts at zero, so before the first Summon, and after fading out, Update
				// does nothing.
				if (fade <= 0f)
					return;

				frames++;
				position = node.Position(remnant);
				Sprite.Update(position);

				if (Sprite.AnimationHitFrame(5))
				{
					handAppeared = true;
					HandSprite.SetAnimation(remnant.SpriteGroup, "remnant_hand", false, true);
				}

				Character characterAtNode = node.GetCharacterAtNode(true);

				if (handAppeared)
				{
					if (fade >= 1f && HandSprite.Animation.CurrentFrame >= 3)
					{
						// Fear(20) repeats every frame of the grab, and only the first frame plays
						// the grab sound.
						characterAtNode?.Fear(20);

						if (!firstGrabbed)
						{
							firstGrabbed = true;
							SoundManager.Play("Combat_Remnant_Hand_Grab");
						}
					}

					// Jumping frames to LIFESPAN makes the effect start fading on this same frame.
					if (HandSprite.AnimationEnded() && characterAtNode == null)
						frames = LIFESPAN;

					// The hand slides 8 pixels left per frame, stopping at -96 after 12 frames.
					lunge = MathHelper.Clamp(lunge - 8f, -96f, 0f);
				}

				if (frames >= LIFESPAN)
					fade -= 0.05f;

				Sprite.Color = Color.White * 0.85f * fade;
				HandSprite.Color = Sprite.Color;
				HandSprite.Update(position + new Vector2(lunge, 0f));
			}

			public void Draw(BaseGame game)
			{
				if (fade > 0f)
				{
					// The summon sprite stops drawing once its animation ends, leaving only the
					// hand.
					if (!Sprite.AnimationEnded())
						Sprite.Draw();

					if (handAppeared)
						HandSprite.Draw();
				}
			}

			public void DrawPartial(BaseGame game, int mistHeight) { }
			public int GetAddress() { return 0; }
			public int GetLayer() { return 1; }
			public int GetMaxHeight() { return (int)position.Y; }
			public bool IsOnScreen() { return true; }
			public PaletteSwapInstance PaletteSwapInstance() { return null; }
		}

		/// <summary>
		/// A flying blade with states Idle (hovering), Launched, Parried (flying back at the
		/// Remnant) and Destroyed (hidden until summoned again).
		/// </summary>
		class Dagger : IDraw
		{
			public NewSprite Sprite { get; private set; }

			enum States
			{
				Idle,
				Launched,
				Parried,
				Destroyed
			}

			States state;

			Remnant remnant;
			Vector2 idleVelocity, position;
			CharacterNode node;
			int frames;
			float height, speed;
			SoundManager.TrackedSound sound;

			public Dagger(Remnant remnant)
			{
				this.remnant = remnant;
				Sprite = new NewSprite(remnant.SpriteGroup, "remnant_hand_summon_0", 2);
				Sprite.SetOrigin(remnant.Sprite.Origin);
			}

			public void Summon(CharacterNode node, float height)
			{
				this.node = node;
				this.height = height;
				Sprite.SetAnimation(remnant.SpriteGroup, "remnant_dagger_appear", false, true);
				speed = 0;
				Sprite.Rotation = 0f;
				// Each dagger starts 64 pixels left of the Remnant's node base and then drifts
				// toward its hover point.
				position = remnant.Node.BasePosition + new Vector2(-64, 0);
				frames = 0;
				state = States.Idle;
				idleVelocity = Vector2.Zero;
				Sprite.SetOrigin(NewSprite.Origins.BottomCenter);

				SoundManager.PlayTracked("Combat_Remnant_Dagger_Appear", position);
			}

			public void Launch()
			{
				Sprite.SetAnimation(remnant.SpriteGroup, "remnant_zoom_dagger", false, true);
				state = States.Launched;
				speed = 4f;
				sound = SoundManager.PlayTracked("Combat_Remnant_Dagger_Launch", position);
			}

			public void Update()
			{
				// The launch sound follows the dagger and is released once playback stops.
				if (sound != null)
				{
					sound.Position = position;
					if (sound.Instance.State == SoundState.Stopped)
						sound = null;
				}

				// node is null before the first Summon, so an unused dagger only updates its
				// sound.
				if (node == null)
					return;

				frames++;

				switch (state)
				{
					case States.Idle:
						// Hovers by easing toward its own X and a Y set by height above the
						// target's base.
						position = VectorMath.VelocityMove(position, new Vector2(position.X, node.BasePosition.Y - height), ref idleVelocity, 0.1f, 1f);
						break;

					case States.Launched:
						// Speed is 4 at launch and gains 2 before each move, so the dagger travels
						// 6, 8, 10... pixels left on successive frames.
						speed += 2f;
						position.X -= speed;

						// A hit is tried only inside a 64-pixel band centred on the target's base
						// X, and only if the character is within 96 units.
						if (position.X < node.BasePosition.X + 32 && position.X > node.BasePosition.X - 32)
						{
							var character = node.GetCharacterAtNode(true);

							if (character != null && Vector2.Distance(position, character.Position) < 96)
							{
								// Captured before Hit because a parry can change the Remnant's
								// state; the saved sub-state is restored below so the launch
								// sequence keeps counting.
								var remnantSubState = remnant.SubState;
								var result = character.Hit(remnant.Move, remnant.ApplyAbility(), CombatWeaponTypes.LightSlash, remnant);

								if (result != CombatHitTypes.Miss)
								{
									sound?.Instance.Stop();//References can still reach the instance!
									sound = null;
									if (result == CombatHitTypes.Parry)
									{
										state = States.Parried;
										sound = SoundManager.PlayTracked("Combat_Remnant_Dagger_Launch", position, 1f, 0.3f, false);
										remnant.SetState(Character.States.Custom, remnantSubState);
									}
									else
										state = States.Destroyed;
								}
							}
						}

						break;

					case States.Parried:

						// A parried dagger flies back at its current speed toward a point 32 units
						// above the Remnant, rotated half a turn to face its path.
						var rotation = VectorMath.AngleBetween(position, remnant.Position + new Vector2(0, -32));
						position += VectorMath.Move(rotation, speed);
						Sprite.Rotation = rotation + MathHelper.Pi;

						// It strikes the Remnant once its X passes the Remnant's X, then it is
						// destroyed.
						if (position.X > remnant.Position.X)
						{
							var result = remnant.Hit(remnant.Move, remnant.ApplyAbility(), CombatWeaponTypes.LightSlash, remnant);
							state = States.Destroyed;
							remnant.hitFreezeCounter = 0;//Ensures that the hit of the remnant is registered
						}

						break;

				}

				Sprite.Update(position);
				Sprite.Color = Color.White * 0.85f;
			}

			public void Draw(BaseGame game)
			{
				// A destroyed dagger keeps updating but is not drawn until the next Summon resets
				// its state.
				if (state != States.Destroyed)
					Sprite.Draw();
			}

			public void DrawPartial(BaseGame game, int mistHeight) { }
			public int GetAddress() { return 0; }
			public int GetLayer() { return 1; }
			public int GetMaxHeight() { return (int)position.Y; }
			public bool IsOnScreen() { return true; }
			public PaletteSwapInstance PaletteSwapInstance() { return null; }
		}
	}
}
