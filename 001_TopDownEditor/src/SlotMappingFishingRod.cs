/*
 * Player tools held in slots: a fishing rod, a music instrument and a light, each hooked into the
 * base slot's per-frame SpecificUpdate, its Draw and its trigger-release callback. The rod runs a
 * phase machine: release in Neutral casts, Casting flies the hook until a timer expires, then it
 * goes to Hooked or Waiting. Holding the trigger reels in to Recovery, and the next release hands
 * over the catch and returns to Neutral. Draw computes the rod tip in topOfLine, and the update
 * code reads it for the 500-pixel line-break check, so that check uses the last drawn frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Input;


namespace TopDownEditor
{
	/// <summary>
	/// Whether the line or an idle hook is drawn depends on phase, and ReactToChargeRelease is the
	/// only place that leaves Neutral or Recovery on release.
	/// </summary>
	class SlotMappingFishingRod : SlotMappingBase
	{
		/// <summary>
		/// Float hook centre; every change must be followed by UpdateProjectileRect so the integer
		/// rectangle used for hits, hooking and water checks stays in step.
		/// </summary>
		Vector2 projectilePos;
		/// <summary>
		/// Hook rectangle, 6 by 12; Draw overwrites its X and Y with the rod tip while idle or
		/// recovering.
		/// </summary>
		Rectangle projectilePosition = new Rectangle(0, 0, 6, 12);
		FishingPhase phase;
		Color RodColor = new Color(157, 81, 45);
		static int RIPPLE_RADIUS = 30;
		int FishingRodLength = 40;
		float BowPullbackMax = 30f;
		/// <summary>
		/// Object on the line; in Waiting it is re-queried every frame, and a hooked fish is
		/// swapped for its pickup form before reeling.
		/// </summary>
		ScriptableGameObject hookedObject;
		/// <summary>
		/// False until fisherman level 1 or MaxLevel, so early casts only test for fish, not other
		/// objects.
		/// </summary>
		bool CanHookObjects = false;
		/// <summary>
		/// Multiplies charged pullback into cast strength; raised by ReactToLevelUp and set
		/// outright by MaxLevel.
		/// </summary>
		double FISHING_RANGE = 1.5d;
		/// <summary>
		/// Reel distance per frame at full pullback, PullbackPercent 20.
		/// </summary>
		float WeightedReelSpeed = 4.5f;
		Color FishingLineColor = new Color(236, 228, 202);
		/// <summary>
		/// Rod tip from the latest Draw call; line drawing and the break-distance checks both
		/// measure from it.
		/// </summary>
		Vector2 topOfLine;
		/// <summary>
		/// False selects PullbackPercent scaling everywhere instead of scaling by seconds the
		/// trigger has been held.
		/// </summary>
		private bool oldtriggermethod = false;
		/// <summary>
		/// Makes the bite sound and splash fire once per bite rather than on every Waiting frame.
		/// </summary>
		private bool playedFishToHookSound;

		public SlotMappingFishingRod() : base()
		{
			Init();
		}

		public SlotMappingFishingRod(string name, int inSprite) : base(name, inSprite)
		{
			Init();
		}

		internal override string GetRightBumperAction()
		{
			return "Ripple";
		}

		override internal string GetRightTriggerAction()
		{
			return "Cast/Reel";
		}

		private void Init()
		{
			type = AbilityType.Tool;
		}

		public override void CleanUp()
		{
			phase = FishingPhase.Neutral;
		}

		internal override bool ShouldDrawBehindPlayer()
		{
			return false;
		}

		public override void Draw(BaseGame game, PlayerEntity parent)
		{
			float playerangle = VectorMath.GetAngleForVectorInDegrees(parent.MovementComp.FacingDirection, false);
			float angle = 0f;
			float anglefortexture = 0;
			Rectangle drawing = new Rectangle(0, 0, 16, FishingRodLength);
			bool rotated = false;
			Vector2 rotcenter = Vector2.Zero;

			// Pure left and right snap to 180 and 0 degrees; all other directions keep the exact
			// facing angle.
			StickDirection dir = BaseGame.GetDirectionFromVector(parent.MovementComp.FacingDirection);
			if (dir == StickDirection.LEFT)
			{
				angle = 180f;
			}
			else if (dir == StickDirection.RIGHT)
			{
				angle = 0f;
			}
			else
				angle = playerangle;

			// Three rod poses: angles under 90 or over 270 tilt from a hand point 15 units from
			// centre at 55 degrees, exactly 90 or 270 places the rod behind the player by the
			// pullback, and the remaining side mirrors the hand two rod widths to the left.
			if (angle < 90 || angle > 270)
			{
				Vector2 lefthand = VectorMath.GetPositionOnCircle(parent.MovementComp.Centre, 55f, 15f);
				drawing.Location = new Point((int)lefthand.X, (int)lefthand.Y);
				rotcenter.Y = drawing.Height;
				float adjust = GetAngleAdjust();
				// Tip sits 70 degrees off facing, less the tilt, at rod length plus 2, so pulling
				// back swings the tip further round.
				topOfLine = VectorMath.GetPositionOnCircle(lefthand, angle - 70 - adjust, FishingRodLength + 2);

				anglefortexture = angle - adjust;
				rotated = true;
			}
			else if (angle == 90 || angle == 270)
			{
				// GetPullbackOfRod points behind the player, so the rod slides back as the charge
				// grows.
				Vector2 lefthand = VectorMath.GetPositionOnCircle(parent.MovementComp.Centre+GetPullbackOfRod(parent), angle, 20f);
				drawing.Location = new Point((int)lefthand.X, (int)lefthand.Y);
				topOfLine = lefthand;
				anglefortexture = angle - 90;
			}
			else
			{
				Vector2 lefthand = VectorMath.GetPositionOnCircle(parent.MovementComp.Centre, 55f, 15f) - new Vector2(drawing.Width*2, 0);
				drawing.Location = new Point((int)lefthand.X, (int)lefthand.Y);
				float adjust = GetAngleAdjust();
				topOfLine = VectorMath.GetPositionOnCircle(lefthand, angle + 90 + adjust, FishingRodLength);
				rotcenter.Y = drawing.Height;
				anglefortexture = angle + 180 + adjust;
			}

			game.DrawSprite(BaseGame.allSprites.sprites[452], 
				drawing,
				Color.White, anglefortexture, rotcenter, rotated);

			// The line starts 5 pixels above the computed tip.
			topOfLine = topOfLine + new Vector2(0, -5);
			//this is the line
			if (phase != FishingPhase.Neutral && phase != FishingPhase.Recovery)
			{
				// Active phases draw the line to the hook's top-left and offset the hook sprite by
				// (-3, -2) so the line meets it.
				game.DrawLine(FishingLineColor, topOfLine, new Vector2(projectilePosition.X, projectilePosition.Y), 2);

				game.DrawSprite(BaseGame.allSprites.sprites[453],
					new Rectangle(projectilePosition.X - 3, projectilePosition.Y - 2, projectilePosition.Width, projectilePosition.Height),
					Color.White);
			}
			else
			{
				// Idle or recovering, the hook hangs at the rod tip.
				projectilePosition.X = (int)topOfLine.X;
				projectilePosition.Y = (int)topOfLine.Y;

				game.DrawSprite(BaseGame.allSprites.sprites[453], 
					projectilePosition, Color.White);
			}

			// Aim guide while charging: a translucent line from the player centre to a point
			// behind them, rod length plus pullback away, with a marker rotated to the facing
			// angle.
			if (RightTriggerDownStart != -1 && phase == FishingPhase.Neutral)
			{
				Vector2 other = parent.MovementComp.Centre - GetPullbackOfRod(parent);
				game.DrawLine(Color.Black * 0.4f, parent.MovementComp.Centre, other, 2);
				game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25088), other, Color.White * 0.4f,
					playerangle, new Vector2(16, 16));
			}

			// Debug readout of current cast velocity, strength multiplier and pullback target.
			if (GameStatePlayGame.DrawDebug || GameStatePlayGame.PlayerDebug || GameStatePlayGame.DrawFishDebug)
			{
				game.DrawString(GetFishingMovementChange().ToString(),
					new Vector2(300 + BaseGame.PixelWindowRect.X, 300 + BaseGame.PixelWindowRect.Y), Color.White);
				game.DrawString(AttackStrengthMultiplier.ToString(), new Vector2(300 + BaseGame.PixelWindowRect.X, 320 + BaseGame.PixelWindowRect.Y), Color.White);
				game.DrawString(PullbackPercentTarget.ToString(), new Vector2(300 + BaseGame.PixelWindowRect.X, 340 + BaseGame.PixelWindowRect.Y), Color.White);
			}
		}

		/// <summary>
		/// Rod tilt in degrees: charging gives 70 * PullbackPercent / 20, capped at 70, so
		/// PullbackPercent 10 gives 35.
		/// </summary>
		private float GetAngleAdjust()
		{
			float result;
			if (oldtriggermethod)
				result = (float)Math.Min(70, (70 * (BaseGame.gametime.TotalGameTime.TotalSeconds - (double)RightTriggerDownStart)));
			else
				result = (float)Math.Min(70, (70f * (this.PullbackPercent / 20f)));

			// Casting overrides to -20 so the rod points forward; Reeling subtracts 20 from the
			// charge tilt while the trigger is held, else fixes it at -20.
			if (phase == FishingPhase.Casting)
			{
				result = -20f;
			}
			else if (phase == FishingPhase.Reeling)
			{
				if (RightTriggerDownStart != -1f)
				{
					result = result + -20;
				}
				else
				{
					result = -20;
				}
			}
			return result;
		}

		/// <summary>
		/// Offset behind the player, for a unit facing vector rod length 40 plus up to 30 of
		/// pullback: facing (1,0) at PullbackPercent 10 gives (-40,0) + (-15,0) = (-55,0).
		/// </summary>
		private Vector2 GetPullbackOfRod(PlayerEntity parent)
		{
			Vector2 start = parent.MovementComp.FacingDirection * -(FishingRodLength);
			// With no trigger held, only the bare rod length is used.
			if (RightTriggerDownStart == -1)
				return start;

			float amount;

			if (oldtriggermethod)
				amount = (float)Math.Min(BowPullbackMax, (BowPullbackMax * (BaseGame.gametime.TotalGameTime.TotalSeconds - (double)RightTriggerDownStart)));
			else
				amount = (float)Math.Min(BowPullbackMax, (BowPullbackMax * this.PullbackPercent / 20f));

			return start + (-(parent.MovementComp.FacingDirection) * amount);
		}

		/// <summary>
		/// Adds the Neutral requirement so a new cast cannot start while the line is out.
		/// </summary>
		protected override bool HasLastAttackFinished()
		{
			return base.HasLastAttackFinished() && phase == FishingPhase.Neutral;
		}

		/// <summary>
		/// Runs on trigger release: starts a cast when idle, or collects the catch once reeling has
		/// reached Recovery.
		/// </summary>
		protected override void ReactToChargeRelease(PlayerEntity parent)
		{
			if (HasLastAttackFinished())
			{
				// Starts the cast timer that UpdateFishingProgress and GetFishingMovementChange
				// measure against attackDuration.
				attackStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
				if (phase == FishingPhase.Neutral)
					phase = FishingPhase.Casting;


				SoundManager.PlaySound("RodCast");

				projectilePos = parent.MovementComp.Centre;

				UpdateProjectileRect();


				// Cast direction is fixed at release, so turning during flight does not bend it.
				playerStartAttackFacingDirection = parent.MovementComp.FacingDirection;
				if (oldtriggermethod)
				{
					if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 1.0d)
						AttackStrengthMultiplier = 2.0d;
					else if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 0.5d)
						AttackStrengthMultiplier = 1.5d;
					else if (BaseGame.gametime.TotalGameTime.TotalSeconds - RightTriggerDownStart > 0.2d)
						AttackStrengthMultiplier = 1.2d;
					else
						AttackStrengthMultiplier = 1.0d;
				}
				else
				{
					// Strength = max(0.48, 0.2 + PullbackPercent / 20 * FISHING_RANGE): full
					// pullback 20 at range 1.5 gives 1.7, and no pullback gives 0.2, raised to
					// 0.48.
					AttackStrengthMultiplier = Math.Max(0.48d, 0.2d + (this.PullbackPercent / 20d) * FISHING_RANGE);
					// Cleared so the next charge starts from zero.
					PullbackPercent = 0;
				}
			}
			else if (phase == FishingPhase.Recovery)
			{
				// PickupableObject is tried first, then SimplePickupableObject; anything else is
				// simply released.
				PickupableObject pickup = hookedObject as PickupableObject;
				if (pickup != null)
				{
					parent.HandlePickupObject(pickup);
					hookedObject = null;
				}
				else
				{
					SimplePickupableObject pickupSimple = hookedObject as SimplePickupableObject;
					if(pickupSimple!=null)
					{
						parent.HandleSimplePickupableObject(pickupSimple);
					}
				}

				PullbackPercent = 0;
				phase = FishingPhase.Neutral;
			}
		}

		/// <summary>
		/// Centres the rectangle on projectilePos: centre (100, 200) gives top-left (97, 194).
		/// </summary>
		private void UpdateProjectileRect()
		{
			projectilePosition.X = (int)projectilePos.X - projectilePosition.Width / 2;
			projectilePosition.Y = (int)projectilePos.Y - projectilePosition.Height / 2;
		}

		protected override void SpecificUpdate(PlayerEntity parent)
		{
			// Charging is frozen during flight, so the tilt and reel speed keep their released
			// values.
			if (phase != FishingPhase.Casting)
			{
				PullbackUpdate();
			}

			if (phase != FishingPhase.Neutral)
			{
				if (phase == FishingPhase.Casting)
				{
					UpdateFishingProgress(parent);
				}
				else if (phase == FishingPhase.Waiting)
				{
					// Bumper or Q ripples only when the hook is in water, with fish interest 40
					// and scariness 20.
					if (BaseGame.WasButtonPressed(Buttons.RightShoulder) || BaseGame.WasKeyPressed(Keys.Q))
					{
						if(GameStatePlayGame.currentMap.IsInWater(projectilePosition.Center))
						{
							RippleAndFishAttract(40, 20);
						}
					}
					
					// Only fish are looked for while waiting, even after CanHookObjects is set.
					hookedObject = parent.parent.CheckForHookedFish(projectilePosition);
					// First frame of a bite: one white splash and the bite sound.
					if(hookedObject!=null && !playedFishToHookSound)
					{
						playedFishToHookSound = true;
						GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(projectilePosition.Center.ToVector2(), new Vector2(0, -1), 0.5f, 20, 90, 90, 10, Color.White, 200));
						SoundManager.PlaySound("FishToHook");
					}

					if (hookedObject == null)
						playedFishToHookSound = false;

					// A bite plus held trigger strikes into Hooked; with no bite, holding reels
					// in.
					if (hookedObject != null)
					{
						if (RightTriggerDownStart != -1)
						{
							HandleFishHooked();
							phase = FishingPhase.Hooked;
						}
					}
					else
					{
						// In water the phase stays Waiting, but HandleReeling still drags the hook
						// closer each held frame until it leaves water or comes within 10 pixels.
						if (RightTriggerDownStart != -1)
						{
							HandleReeling(parent);
							//if in water dont retract, just try to act like they want to retract
							if (!GameStatePlayGame.currentMap.IsInWater(projectilePosition.Center))
								phase = FishingPhase.Reeling;
						}
					}
				}
				else if (phase == FishingPhase.Hooked)
				{
					// The line breaks back to Neutral if the hook is over 500 pixels from the rod
					// tip.
					if (Vector2.Distance(topOfLine, new Vector2(projectilePosition.X, projectilePosition.Y)) > 500)
						phase = FishingPhase.Neutral;

					// Holding the trigger lands the catch: a fish is replaced on the map by its
					// pickup form, a scariness-100 ripple goes out, and a dark-water splash plays;
					// other objects get a white splash.
					if (RightTriggerDownStart != -1)
					{
						if (hookedObject != null)
						{
							if (hookedObject is GameObject_Fish)
							{
								RippleAndFishAttract(0,100); //something that makes fish angry!
								GameObject_Fish fishObj = hookedObject as GameObject_Fish;
								if (fishObj != null)
								{
									hookedObject = fishObj.ConvertToPickup();
									GameStatePlayGame.currentMap.AddDynamicGameObject(hookedObject);
									GameStatePlayGame.currentMap.RemoveDynamicGameObject(fishObj);
								}
								GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(hookedObject.Location.Center.ToVector2(), new Vector2(0, -1), 0.5f, 20, 90, 90, 10, GameStatePlayGame.DARK_WATER_COLOR, 200));
							}
							else
							{
								GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(hookedObject.Location.Center.ToVector2(), new Vector2(0, -1), 0.5f, 20, 90, 90, 10, Color.White, 200));
							}
						}
						// Reeling starts even if the object was lost in the meantime.
						phase = FishingPhase.Reeling;
					}
				}
				else if (phase == FishingPhase.Reeling)
				{
					if (Vector2.Distance(topOfLine, new Vector2(projectilePosition.X, projectilePosition.Y)) > 500)
						phase = FishingPhase.Neutral;

					if (RightTriggerDownStart != -1)
					{
						HandleReeling(parent);
					}
				}
				else if (phase == FishingPhase.Recovery)
				{
					if (Vector2.Distance(topOfLine, new Vector2(projectilePosition.X, projectilePosition.Y)) > 500)
						phase = FishingPhase.Neutral;

					UpdateHookedObject();
					projectilePos = parent.MovementComp.Centre;
					UpdateProjectileRect();
				}
			}
		}

		/// <summary>
		/// Moves the hook toward the player; within 10 pixels it snaps to the centre and enters
		/// Recovery, where the next release collects the catch.
		/// </summary>
		private void HandleReeling(PlayerEntity parent)
		{
			Vector2 distance = projectilePos - parent.MovementComp.Centre;
			if (distance.Length() > 10)
			{
				distance.Normalize();
				// Step = PullbackPercent / 20 * WeightedReelSpeed, so PullbackPercent 20 at 4.5
				// moves 4.5 pixels and 0 moves none; an empty line adds 7 pixels more per frame.
				projectilePos = projectilePos - (distance * (((float)PullbackPercent / 20f) * WeightedReelSpeed));

				if (hookedObject != null)
				{
					UpdateHookedObject();
				}
				else
					projectilePos = projectilePos - (distance * 7);
				
				UpdateProjectileRect();
			}
			else
			{
				projectilePos = parent.MovementComp.Centre;
				UpdateProjectileRect();
				phase = FishingPhase.Recovery;
			}
		}

		private void RippleAndFishAttract(int interest, int scariness)
		{
			// RIPPLE_RADIUS / 4 is 7 by integer division, so a 30-square ripple sits 19 left and
			// 17 above the hook centre.
			GameStatePlayGame.AddRipple(this.projectilePosition.Center.X - RIPPLE_RADIUS / 2 - 4, this.projectilePosition.Center.Y - RIPPLE_RADIUS / 4 - 10, RIPPLE_RADIUS, RIPPLE_RADIUS, 3, 60);
			GameStatePlayGame.FishAttract(projectilePosition.Center, interest, scariness);
		}

		/// <summary>
		/// Fisherman XP bar under the slot icon: a 10-high outline, filled in proportion to
		/// PercentToLevel.
		/// </summary>
		protected override void DrawXPBarForMapping(BaseGame game, Rectangle uiRect)
		{
			game.DrawRectOutline(Color.White, new Rectangle(uiRect.X, uiRect.Bottom + 5, uiRect.Width + 2, 10), 1);
			int xbarWidth = (int)(uiRect.Width * GameStatePlayGame.player.skillData.Fisherman.PercentToLevel());
			game.DrawColoredRectangle(new Rectangle(uiRect.X + 1, uiRect.Bottom + 6, xbarWidth, 8), Color.LightGoldenrodYellow);
		}

		/// <summary>
		/// Centres the hooked object on the hook rectangle's top-left corner.
		/// </summary>
		void UpdateHookedObject()
		{
			if (hookedObject != null)
			{
				hookedObject.UpdateLocation(new Point(projectilePosition.X - hookedObject.Location.Width / 2, projectilePosition.Y - hookedObject.Location.Height/2));
			}
		}

		/// <summary>
		/// Moves the hook each cast frame and tests hits along the way; once attackStart +
		/// attackDuration passes, it resolves what was caught.
		/// </summary>
		void UpdateFishingProgress(PlayerEntity parent)
		{
			//move projectile
			Vector2 movement = GetFishingMovementChange();
			// Velocity is integer per axis, so the float centre moves in whole pixels.
			projectilePos += movement;
			UpdateProjectileRect();
			
			if (this.attackStart + this.attackDuration < BaseGame.gametime.TotalGameTime.TotalSeconds)
			{
				if (phase == FishingPhase.Casting)
				{
					if(CanHookObjects)
						hookedObject = parent.parent.CheckForHookedObject(projectilePosition);
					else
						hookedObject = parent.parent.CheckForHookedFish(projectilePosition);

					// Runs before the phase change so bite sound and XP happen on landing; with
					// nothing caught it does nothing.
					HandleFishHooked();

					if (hookedObject != null)
					{
						phase = FishingPhase.Hooked;
					}
					else
					{
						phase = FishingPhase.Waiting;
					}

					if (GameStatePlayGame.currentMap.IsInWater(projectilePosition.Center))
					{
						RippleAndFishAttract(30, 30);
					}
				}
			}
			else
			{
				// While flying, the hook can strike things in the fixed cast direction.
				parent.parent.CheckForHits(projectilePosition, playerStartAttackFacingDirection, null, false, true);
			}
		}

		/// <summary>
		/// A fish is flagged hooked and gives 1 fisherman XP, with XPBarStart timing the bar
		/// display; a non-fish plays a generic sound, and null stays silent.
		/// </summary>
		private void HandleFishHooked()
		{
			GameObject_Fish fishObj = hookedObject as GameObject_Fish;
			if (fishObj != null)
			{
				fishObj.FishHooked = true;
				SoundManager.PlaySound("HookedFish");

				if (GameStatePlayGame.player.skillData.Fisherman.GainXP(1, GetLevelUpText()))
				{
					ReactToLevelUp();
				}

				XPBarStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
			}
			else 
			{
				if(hookedObject!=null)
					SoundManager.PlaySound("HookedSomething");
			}
		}

		/// <summary>
		/// Grants exactly the XP missing to the next level, so one call raises one level.
		/// </summary>
		public override void LevelUp()
		{
			int remaining = GameStatePlayGame.player.skillData.Fisherman.XPToLevel - GameStatePlayGame.player.skillData.Fisherman.CurrentXP;

			if (GameStatePlayGame.player.skillData.Fisherman.GainXP(remaining, GetLevelUpText()))
			{
				ReactToLevelUp();
			}
		}

		/// <summary>
		/// Reads the level after GainXP: levels 1 to 4 set reel speed and add 0.02 range, so from
		/// 1.5 range reaches 1.58 by level 4. Level 5 sets 1.7 outright, and later levels add
		/// 0.001.
		/// </summary>
		void ReactToLevelUp()
		{
			if (GameStatePlayGame.player.skillData.Fisherman.Level == 1)
			{
				WeightedReelSpeed = 5f;
				FISHING_RANGE = FISHING_RANGE + 0.02d;
				CanHookObjects = true;
			}
			else if (GameStatePlayGame.player.skillData.Fisherman.Level == 2)
			{
				WeightedReelSpeed = 5.5f;
				FISHING_RANGE = FISHING_RANGE + 0.02d;
			}
			else if (GameStatePlayGame.player.skillData.Fisherman.Level == 3)
			{
				WeightedReelSpeed = 5.6f;
				FISHING_RANGE = FISHING_RANGE + 0.02d;
			}
			else if (GameStatePlayGame.player.skillData.Fisherman.Level == 4)
			{
				WeightedReelSpeed = 5.7f;
				FISHING_RANGE = FISHING_RANGE + 0.02d;
			}
			else if (GameStatePlayGame.player.skillData.Fisherman.Level == 5)
			{
				WeightedReelSpeed = 6.0f;
				// Absolute rather than additive, so level 5 always ends at 1.7.
				FISHING_RANGE = 1.7d;
			}
			else
			{
				FISHING_RANGE = FISHING_RANGE + 0.001d;
			}
		}

		/// <summary>
		/// Jumps straight to final values without stepping through ReactToLevelUp.
		/// </summary>
		internal override void MaxLevel()
		{
			CanHookObjects = true;
			FISHING_RANGE = 2d;
			WeightedReelSpeed = 6f;
		}

		/// <summary>
		/// Called before GainXP applies, so level 0 text announces the level 1 unlock.
		/// </summary>
		private string GetLevelUpText()
		{
			if (GameStatePlayGame.player.skillData.Fisherman.Level == 0)
			{
				return "You now are able to HOOK OBJECTS!";
			}
			else if (GameStatePlayGame.player.skillData.Fisherman.Level == 1)
			{
				return "Your range and reeling speed is slightly increased.";
			}
			else if (GameStatePlayGame.player.skillData.Fisherman.Level == 2)
			{
				return "Your range and reeling speed is slightly increased.";
			}
			else if (GameStatePlayGame.player.skillData.Fisherman.Level == 3)
			{
				return "Your range and reeling speed is slightly increased.";
			}
			else if (GameStatePlayGame.player.skillData.Fisherman.Level == 4)
			{
				return "Your range and reeling speed is slightly increased.";
			}
			else
			{
				return "Your reeling speed is slightly increased.";
			}
		}


		/// <summary>
		/// Per-frame cast velocity, facing * (10 - 4 * progress + (strength - 1) * 10), truncated
		/// per axis.
		/// </summary>
		Vector2 GetFishingMovementChange()
		{
			Vector2 result = new Vector2();
			double duration = (BaseGame.gametime.TotalGameTime.TotalSeconds - attackStart) / attackDuration;
			// Strength 1.7 adds 7 pixels, and the 0.48 floor subtracts 5.2.
			float speedMultiplier = (float)(AttackStrengthMultiplier - 1.0d) * 10f;

			// Example: facing (1,0), strength 1.7, half elapsed gives 10 - 2 + 7 = 15 pixels on X.
			result.X = result.X + (int)(playerStartAttackFacingDirection.X * (10 - (float)duration * 4 + speedMultiplier));
			result.Y = result.Y + (int)(playerStartAttackFacingDirection.Y * (10 - (float)duration * 4 + speedMultiplier));

			return result;
		}

		/// <summary>
		/// Drops the reference only when the given object is the one on the line, compared by
		/// reference.
		/// </summary>
		internal void RemoveIfHooked(PickupableObject nearestFood)
		{
			if (hookedObject == nearestFood)
				hookedObject = null;
		}
	}

	/// <summary>
	/// Holding the trigger loops one sound, marks the player as playing music and draws a fading
	/// drifting note; letting go stops it all.
	/// </summary>
	public class SlotMappingInstrument : SlotMappingBase
	{
		Color noteColor = Color.White;
		bool playingInProgress = false;
		Vector2 notePosition;
		SoundEffectInstance sound;
		float currentalpha = 1;
		int spriteMusicNote = 25090;
		/// <summary>
		/// Only the named constructor sets this from the sprite size times OBJECT_SCALE; the
		/// default constructor leaves it zero.
		/// </summary>
		Point size = Point.Zero;

		public SlotMappingInstrument() : base()
		{
			Init();
		}

		public SlotMappingInstrument(string name, int inSprite) : base(name, inSprite)
		{
			Init();
			size.X = (int)(SimplePickupableObject.OBJECT_SCALE * BaseGame.allSprites.GetExpandedSprite(inSprite).sourcerect.Width);
			size.Y = (int)(SimplePickupableObject.OBJECT_SCALE * BaseGame.allSprites.GetExpandedSprite(inSprite).sourcerect.Height);
		}


		internal override string GetRightBumperAction()
		{
			return "";
		}

		internal override string GetRightTriggerAction()
		{
			return "Play";
		}

		private void Init()
		{
			type = AbilityType.Tool;
		}

		override public void Draw(BaseGame game, PlayerEntity parent)
		{
			float angle = VectorMath.GetAngleForVectorInDegrees(parent.MovementComp.FacingDirection, false);

			// Facing 180 is drawn as 90, so it gets rotation 0.
			if (angle == 180)
				angle = 90;

			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdx), 
				new Rectangle((int)(parent.MovementComp.Centre.X), (int)(parent.MovementComp.Centre.Y), size.X, size.Y),
				Color.White,
				angle - 90,
				BaseGame.allSprites.GetExpandedSprite(spriteIdx).GetMiddleOrigin());

			if (RightTriggerDownStart != -1)
			{
				// Fades 0.05 per frame, roughly 20 frames per note. At zero it respawns 0 to 19
				// right and 1 to 20 above centre; otherwise it drifts up to 3 right and 3 up.
				currentalpha = currentalpha - 0.05f;
				if (currentalpha <= 0)
				{
					currentalpha = 1;
					notePosition = parent.MovementComp.Centre + new Vector2(BaseGame.randgenerator.Next(0, 20), BaseGame.randgenerator.Next(-20, 0));
				}
				else
					notePosition = notePosition + new Vector2((float)(BaseGame.randgenerator.NextDouble() * 3), (float)(BaseGame.randgenerator.NextDouble() * -3) );

				game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteMusicNote),
					notePosition, noteColor* currentalpha);
			}
		}

		/// <summary>
		/// Seeds the note position when a hold begins so the first frame has a start point.
		/// </summary>
		protected override void JustBegunRightTriggerHold(PlayerEntity parent)
		{
			notePosition = parent.MovementComp.Centre + new Vector2(BaseGame.randgenerator.Next(0, 20), BaseGame.randgenerator.Next(-20, 0));
		}

		override protected void ReactToChargeRelease(PlayerEntity parent)
		{
			
		}

		override protected void SpecificUpdate(PlayerEntity parent)
		{
			if (RightTriggerDownStart != -1)
			{
				parent.PlayingMusic = MusicPlayingType.LuteSleep;

				// The null check starts the loop once per hold rather than every frame.
				if (sound == null)
					sound = SoundManager.PlayLoopingSound("LuteMusic");
			}
			else
			{
				EndMusic();
			}
		}

		public override void CleanUp()
		{
			base.CleanUp();
			EndMusic();
		}

		/// <summary>
		/// Safe to call every idle frame; it stops the loop only if one is playing.
		/// </summary>
		void EndMusic()
		{
			if (sound != null)
			{
				sound.Stop();
				sound = null;
			}
			// Resets the shared player object, not the caller's parent.
			GameStatePlayGame.player.PlayingMusic = MusicPlayingType.None;
		}
	}

	/// <summary>
	/// Lantern toggled by a trigger press and drawn as a beam or a circle of light; a right-stick
	/// click or Q swaps its colour once the dark mode is unlocked.
	/// </summary>
	public class SlotMappingLight : SlotMappingBase
	{
		public enum LightType
		{
			NORMAL,
			DARK
		}

		int lightRadius = 500; 
		int beamRadius = 600;
		int CircleRadius = 500;
		/// <summary>
		/// Latch for toggling: cleared on toggle and set on release, so one hold toggles once.
		/// </summary>
		bool released = true;
		public bool lightOn = false;
		Color color = Color.White;
		/// <summary>
		/// Static, so unlocking dark mode applies to every light.
		/// </summary>
		public static bool CanUseDarkLight = false;

		public LightType typeOfLight = LightType.NORMAL;

		public SlotMappingLight() : base()
		{
			Init();
		}

		public SlotMappingLight(string name, int inSprite, int radius, Color lightColor) : base(name, inSprite)
		{
			lightRadius = radius;
			color = lightColor;
			Init();
		}

		internal override string GetRightBumperAction()
		{
			if (CanUseDarkLight)
				return "Cycle Light Mode";

			return "";
		}

		internal override string GetRightTriggerAction()
		{
			return "Toggle On/Off";
		}

		internal override bool UsesRightShoulder()
		{
			return false;
		}

		internal override string GetRBControl()
		{
			if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
				return "Q";
			return "R Stick";
		}

		private void Init()
		{
			type = AbilityType.Tool;
		}

		/// <summary>
		/// Registers this light as the player's global lantern, used elsewhere for light-overlap
		/// checks.
		/// </summary>
		internal override void Activate(PlayerEntity parent)
		{
			//this is the special "global" lantern so that we can use it wherever to check for light overlap things
			if (parent.buttonSlots.globalLantern != this)
			{
				parent.buttonSlots.globalLantern = this;
			}
		}

		override public void CleanUp()
		{
			base.CleanUp();
		}

		/// <summary>
		/// Nothing is drawn while the player sleeps or the light is off.
		/// </summary>
		override public void Draw(BaseGame game, PlayerEntity parent)
		{
			if (parent.playerMode == PlayerMode.Sleeping)
				return;
			if (!lightOn)
				return;

			// A deflected right stick gives a beam, a rotated 300 by 600 rectangle at facing minus
			// 90 degrees.
			if (BaseGame.currentGamePadState.ThumbSticks.Right.X != 0 || BaseGame.currentGamePadState.ThumbSticks.Right.Y != 0)
			{
				GameStatePlayGame.AddRotatedLightSource(new Rectangle(parent.MovementComp.Location.Center + new Point(0, 0), new Point(beamRadius / 2, beamRadius)),
						new Vector2(300f, 0f),
						VectorMath.GetAngleForVectorInDegrees(parent.MovementComp.FacingDirection, false) - 90,
						color);
			}
			else if(!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
			{
				// On mouse or keyboard, a cursor more than 80 from screen centre aims a beam;
				// closer gives the circle.
				if (BaseGame.mouseInput.GetMouseDirectionRelativeToScreenCentre().Length() > 80)
				{
					GameStatePlayGame.AddRotatedLightSource(new Rectangle(parent.MovementComp.Location.Center + new Point(0, 0), new Point(beamRadius / 2, beamRadius)),
						new Vector2(300f, 0f),
						VectorMath.GetAngleForVectorInDegrees(parent.MovementComp.FacingDirection, false) - 90,
						color);
				}
				else
				{
					GameStatePlayGame.AddLightSource(new Rectangle(parent.MovementComp.Location.Center - new Point(CircleRadius / 2, CircleRadius / 2), new Point(CircleRadius, CircleRadius)), color);
				}
			}
			else
			{
				// Otherwise a 500-square circle centred on the player.
				GameStatePlayGame.AddLightSource(new Rectangle(parent.MovementComp.Location.Center - new Point(CircleRadius / 2, CircleRadius / 2), new Point(CircleRadius, CircleRadius)), color);
			}
		}

		override protected void ReactToChargeRelease(PlayerEntity parent)
		{
			released = true;
		}

		override protected void SpecificUpdate(PlayerEntity parent)
		{
			// Toggles on the first held frame after a release and plays the matching sound.
			if (RightTriggerDownStart != -1 && released)
			{
				released = false;
				lightOn = !lightOn;

				if (lightOn)
					SoundManager.PlaySound("LanternToggleOn");
				else
					SoundManager.PlaySound("LanternToggleOff");
			}

			// Swaps NORMAL with white and DARK with green, only when dark mode is unlocked.
			if (BaseGame.WasButtonPressed(Buttons.RightStick) || BaseGame.WasKeyPressed(Keys.Q))
			{
				if (CanUseDarkLight)
				{
					if (typeOfLight == LightType.NORMAL)
					{
						typeOfLight = LightType.DARK;
						color = Color.Green;
					}
					else
					{
						typeOfLight = LightType.NORMAL;
						color = Color.White;
					}
				}
			}
		}
	}
}
