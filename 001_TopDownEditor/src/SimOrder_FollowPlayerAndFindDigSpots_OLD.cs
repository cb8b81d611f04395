/*
 * Makes a sim follow the player at an assigned follow spot and lead them to dig spots. Each Update
 * looks for a dig point within 400 of the player, then steps through a short sequence: run to it,
 * emit dirt once, move to a free place beside it, and stand there barking. With no dig point, it
 * moves beside nearby pickupables that aren't named Ball. It also listens to the player's
 * ThrownObject event and pushes a fetch order when a bone is thrown. listeningForThrows tracks
 * that subscription so Update does not add the handler twice.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class SimOrder_FollowPlayerAndFindDigSpots_OLD : SimOrder
	{
		private enum DogDigSpotState
		{
			None,
			Found,
			Digging,
			MoveToSide,
			StandingAtSide
		}

		/// <summary>
		/// Offset slot handed out by the player's follow point controller. Update reassigns it when
		/// it is missing or blocked.
		/// </summary>
		private FollowPoint followSpot;
		/// <summary>
		/// Dig spot being led to; null while only following.
		/// </summary>
		private ScriptObject_LevelMarker digPoint;
		/// <summary>
		/// Set once the excited animation has played for the current dig point, so it plays once
		/// per point.
		/// </summary>
		private bool playedExcitedForCurrent = false;
		private DogDigSpotState digSpotState = DogDigSpotState.None;
		private bool listeningForThrows = false;

		public override void Init(ScriptSimBase sim, object inObject = null)
		{
			base.Init(sim, inObject);

			followSpot = GameStatePlayGame.player.followPointController.AssignFollowSpot(sim);
			// Cleanup, which also runs when another order is pushed on top, releases the follow
			// spot and this handler; Update subscribes again when the order runs once more.
			GameStatePlayGame.player.ThrownObject += PlayerObjectThrown;
			listeningForThrows = true;

			sim.AnimComp.ClearTempAnimState();
		}

		internal override int GetLevelForOrder()
		{
			return sim.CurrentLevel;
		}

		public override SimActivity GetActivity()
		{
			return SimActivity.NONE;
		}

		internal override void HandleLevelChange()
		{
			// Dropping the dig point makes the next Update search again.
			digPoint = null;
		}

		private void PlayerObjectThrown(ScriptableGameObject objectThrown)
		{
			// Only an object named "Bone" starts a fetch. The grab order goes on top of this one,
			// which stays beneath it.
			if (objectThrown != null && objectThrown.Name == "Bone")
			{
				sim.BrainOrders.PushToTop<SimOrder_GrabItemAndReturnToPlayer>(objectThrown);
			}
		}

		internal override void Draw(MonoProtoFramework.BaseGame game)
		{
			// The marker sprite is drawn at 40% alpha only from Digging onward, not while the sim
			// is still running to the spot.
			if (digPoint != null && digSpotState != DogDigSpotState.Found && digSpotState != DogDigSpotState.None)
			{
				game.DrawSprite(BaseGame.allSprites.sprites[362], digPoint.Location.Center.ToVector2(), Color.White * .4f);
			}
		}

		protected override void InternalCleanup()
		{
			GameStatePlayGame.player.RemoveFollowSpot(sim);
			GameStatePlayGame.player.ThrownObject -= PlayerObjectThrown;
			listeningForThrows = false;

			digPoint = null;
		}

		public override void Update()
		{
			if (!listeningForThrows)
			{
				GameStatePlayGame.player.ThrownObject += PlayerObjectThrown;
				listeningForThrows = true;
			}

			// A new search runs when there is no dig point, when it has gone inactive, or when the
			// player is not visible within 500. Each search resets the state to Found or None and
			// allows the excited animation again.
			if (digPoint == null || !digPoint.Active || !sim.IsPlayerVisible(500))
			{
				if (followSpot != null)
				{
					// The target is the player's centre truncated to whole units, plus the spot's
					// offset.
					sim.Move(
						(int)GameStatePlayGame.player.MovementComp.Centre.X + followSpot.RelativeOffset.X,
						(int)GameStatePlayGame.player.MovementComp.Centre.Y + followSpot.RelativeOffset.Y);
				}

				digPoint = GameStatePlayGame.FindDigPointNearby(GameStatePlayGame.player.MovementComp.Centre, 400);


				digSpotState = digPoint != null ? DogDigSpotState.Found : DogDigSpotState.None;
				playedExcitedForCurrent = false;
			}

			// A spot whose position beside the player lands in collision is released, and a fresh
			// one is requested.
			if (followSpot == null || GameStatePlayGame.currentMap.DoesPositionHaveCollision(GameStatePlayGame.player.MovementComp.Centre.ToPoint() + followSpot.RelativeOffset))
			{
				GameStatePlayGame.player.RemoveFollowSpot(sim);
				followSpot = GameStatePlayGame.player.followPointController.AssignFollowSpot(sim);
			}

			// Catch-up speed by distance: beyond 500 it is 3.5, between 300 and 500 it is 2.5, and
			// closer it is 2 if the player is sprinting, otherwise 0.
			if (!sim.IsPlayerVisible(500))
			{
				sim.moveComp.SpeedBoost = 3.5f;
			}
			else if (!sim.IsPlayerVisible(300))
			{
				sim.moveComp.SpeedBoost = 2.5f;
			}
			else
			{
				sim.moveComp.SpeedBoost = PlayerEntity.IsUsingSprintAnim() ? 2f : 0f;
			}

			if (digPoint != null)
			{
				// The sim talks only when it has no dialogue and no temporary animation. Beside
				// the spot, this repeats with dirt particles and a bark whenever those conditions
				// hold again.
				if (sim.talkComponent.HasNoDialogue() && sim.AnimComp.TemporaryOverrideAnimState == AnimationState.MAX)
				{
					sim.talkComponent.AddDialogue(TextManager.Get("DogFoundDigSpot"));
					if (digSpotState == DogDigSpotState.StandingAtSide)
					{
						GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(digPoint.Location.Center.ToVector2(), new Vector2(0, -1), .5f, 10, -90, 80, 10, GameStatePlayGame.DIRT_COLOR, 200));
						sim.AnimComp.PlayBarkAnim(sim.moveComp);
					}
				}

				switch (digSpotState)
				{
					case DogDigSpotState.Found:
						if (sim.talkComponent.HasNoDialogue())
						{
							sim.talkComponent.AddDialogue(TextManager.Get("DogFoundDigSpot"));
						}
						// Found sets its own boost of 2.2, overriding the distance-based value
						// above.
						sim.moveComp.SpeedBoost = 2.2f;
						sim.Move(digPoint.Location.Center);
						if (sim.HasReachedDestination())
						{
							digSpotState = DogDigSpotState.Digging;
						}
						break;
					// Digging lasts a single update: one burst of dirt, then on to moving aside.
					case DogDigSpotState.Digging:
						GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(digPoint.Location.Center.ToVector2(), new Vector2(0, -1), .5f, 10, -90, 80, 10, GameStatePlayGame.DIRT_COLOR, 200));
						digSpotState = DogDigSpotState.MoveToSide;
						break;
					case DogDigSpotState.MoveToSide:
						// The sim stands at a free place near the spot rather than on it, then
						// turns to face it.
						sim.Move(GameStatePlayGame.FindValidPlaceNearLocation(digPoint.Location));
						if (sim.HasReachedDestination())
						{
							digSpotState = DogDigSpotState.StandingAtSide;
							sim.moveComp.TurnToFaceObject(digPoint.Location.Center.ToVector2());
						}
						break;
					case DogDigSpotState.None:
						break;
					case DogDigSpotState.StandingAtSide:
						break;
				}

				if (sim.moveComp.MovedThisFrame == false && playedExcitedForCurrent == false)
				{
					var vec = sim.moveComp.FacingDirection;
					StickDirection d = BaseGame.GetDirectionFromVector(vec);
					// Any facing other than LEFT, up and down included, uses the right-hand
					// excited animation.
					if (d == StickDirection.LEFT)
					{
						sim.AnimComp.TrySettingTempState(AnimationState.LEFT_EXCITED);
					}
					else
					{
						sim.AnimComp.TrySettingTempState(AnimationState.RIGHT_EXCITED);
					}

					playedExcitedForCurrent = true;
					return;
				}
			}
			else
			{
				var o = GameStatePlayGame.FindPickupableNearby(GameStatePlayGame.player.MovementComp.Centre, 400);
				if (o != null)
				{
					// Objects named "Ball" are ignored. Any other pickupable within 400 of the
					// player draws the sim beside it, barking while it has no dialogue.
					if (o.Name != "Ball")
					{
						sim.Move(GameStatePlayGame.FindValidPlaceNearLocation(o.Location));

						if (sim.talkComponent.HasNoDialogue())
						{
							sim.AnimComp.PlayBarkAnim(sim.moveComp);
						}
					}

				}
			}
		}

		public override string ToString()
		{
			if (digPoint == null)
			{
				return "Follow and find dig spots";
			}

			return "Found dig spot";
		}
	}
}
