/*
 * A sim order that moves one participant around an AnnualDance circle and, when chosen, walks to a
 * gift and ends the dance. Update acts only when the sim reaches its destination. In Dancing mode
 * it advances the slot and heads for the next one. When changing direction the sim walks, then
 * waits for AnnualDance to resume it. In the gift modes it removes the gift, speaks a line and
 * counts down its length, then stops the dance and hands out rewards. AnnualDance sets Mode and
 * calls RadiusChanged and PickupGift from outside.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
	public class SimOrder_AnnualDance : SimOrder
	{
		public enum ModeType
		{
			Dancing,
			ChangingDirectionMoving,
			ChangingDirectionWaiting,
			PickingUpGift,
			PickingUpGiftWaiting,
		}

		public ModeType Mode = ModeType.Dancing;

		public AnnualDance AnnualDance;
		/// <summary>
		/// A 1-based slot in the circle; AnnualDance renumbers it on each direction change.
		/// </summary>
		public int CirclePosition;
		
		// for pickup object logic
		public PickupableObject TargetGift;
		/// <summary>
		/// Seconds left of the gift dialogue, counted down in PickingUpGiftWaiting.
		/// </summary>
		public float DialogueWaitTime;

		public SimOrder_AnnualDance(AnnualDance annualDance, int circlePosition)
		{
			CanInterrupt = false;
			this.CirclePosition = circlePosition;
			this.AnnualDance = annualDance;
		}

		public void Start()
		{
			// also move it to where it should be instantly to stop overlaps.
			Point startPoint = AnnualDance.GetCirclePoint(this.CirclePosition);

			Point offset = startPoint - sim.moveComp.RelativeCollision.Center;

			sim.moveComp.SetPosition(offset, false);

			// The sim always heads for the next slot, not its own; Update advances CirclePosition
			// when it arrives.
			sim.SimStateMachine.MoveToPoint(this.AnnualDance.GetNextCirclePoint(CirclePosition), SimMovementPathingType.Direct);
		}

		internal override int GetLevelForOrder()
		{
			return (int)AnnualDance.Level;
		}

		public override SimActivity GetActivity()
		{
			return SimActivity.ANNUAL_DANCE;
		}

		public void RadiusChanged()
		{
			// we could be mid chat so just skip it.
			if (Mode == ModeType.PickingUpGift || Mode == ModeType.PickingUpGiftWaiting)
			{
				return;
			}

			// The new target uses the current ReduceRadius, so the sim redirects to the next slot
			// at the new size.
			sim.SimStateMachine.MoveToPoint(this.AnnualDance.GetNextCirclePoint(CirclePosition), SimMovementPathingType.Direct);
		}

		public bool PickupGift(PickupableObject obj)
		{
			// Only an active walk to a gift blocks a new one; AnnualDance also ignores bounces
			// once PickingUpGift is set.
			if (Mode == ModeType.PickingUpGift)
			{
				return false;
			}

			// check if the item has moved somewhere out of reach
			if (!TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(obj.Location.Location), out Point tilePoint))
			{
				// No valid tile near the gift's tile means the gift can't be reached.
				return false;
			}

			TargetGift = obj;
			// The gift is made non-interactable while the sim walks to it.
			TargetGift.CanInteract = false;

			Mode = ModeType.PickingUpGift;

			sim.Destination = TopDownMap.ToWorldPoint(tilePoint, true);

			return true;
		}

		public override void Update()
		{
			if (sim.HasReachedDestination())
			{
				if (Mode == ModeType.Dancing)
				{
					// set next point
					CirclePosition = AnnualDance.GetNextCirclePosition(CirclePosition);

					// CirclePosition has already advanced, so this targets the slot after the one
					// just reached.
					sim.SimStateMachine.MoveToPoint(this.AnnualDance.GetNextCirclePoint(CirclePosition), SimMovementPathingType.Direct);
				}
				else if (Mode == ModeType.ChangingDirectionMoving)
				{
					// wait for everyone else to be done
					Mode = ModeType.ChangingDirectionWaiting;
				}
				else if (Mode == ModeType.ChangingDirectionWaiting)
				{
					// everyone is finished here, just wait for the start signal
				}
				else if (Mode == ModeType.PickingUpGift)
				{
					// get rid of pickupable object, as they're not really picking it up
					GameStatePlayGame.currentMap.RemoveDynamicGameObject(TargetGift);

					// get dialogue
					string key = (int)sim.Opinion.CurrentRating >= (int)FriendshipRating.Friendly ? "AnnualDance_Gift_LikesPlayer" : "AnnualDance_Gift_DislikesPlayer";
					// Friendly or higher uses the line that likes the player, anything lower the
					// other one, and the first line for that key is spoken.
					Text text = TextManager.GetLinesByKey(key, "")[0];
					double waitTime = sim.talkComponent.AddDialogue(text, 2);

					TextManager.AddRecentLookup(key, text);

					// The duration returned by AddDialogue becomes the countdown before the dance
					// ends.
					DialogueWaitTime = (float)waitTime;
					Mode = ModeType.PickingUpGiftWaiting;
				}
				else if (Mode == ModeType.PickingUpGiftWaiting)
				{
					// stay here until the dialogue finishes
					float seconds = (float)GameStatePlayGame.GameTime.ElapsedGameTime.TotalSeconds;

					DialogueWaitTime -= seconds;

					if (DialogueWaitTime <= 0f)
					{
						// unlock the achievement
						AnnualDance.UnlockAchievement();

						// The gift success is announced, then AnnualDanceManager.Stop ends the
						// dance, removes it and disables it for the day, all before the rewards
						// below.
						GlobalMessageService.SendMessage(new ParticipatedInAnnualDanceMessage(AnnualDance.DanceType));

						// stop the dance
						AnnualDanceManager.Stop(AnnualDance.DanceType);

						ScriptSim_NPC npc = sim as ScriptSim_NPC;
						// Friendship before the reaction is kept so the reward window can show the
						// change.
						int oldFriendship = npc.saveData.HappinessCumulative;

						// Grant buff, friendship
						npc.Opinion.AddReaction(OpinionType.HAPPY, 1, extraHappinessReward: AnnualDance.FRIENDSHIP_REWARD);

						GenericReward window = GenericReward.Create();

						window.AddFriendship(npc, oldFriendship);

						// The player's buff uses the dance's trait; both effects are marked
						// non-replaceable and tagged as annual dance buffs.
						TraitEffect buff = new TraitEffect(5, new ItemTraitDetails() { itemTraits = new List<ItemTrait>() { AnnualDance.PlayerTrait } });
						buff.CanReplace = false;
						buff.BuffEffectType = BuffEffectType.AnnualDance;

						TraitEffect effect = new TraitEffect(5, new ItemTraitDetails() { itemTraits = new List<ItemTrait>() { ItemTrait.Friendly, ItemTrait.Positivity } });
						effect.CanReplace = false;
						effect.BuffEffectType = BuffEffectType.AnnualDance;

						GameStatePlayGame.player.TrySetActiveBuff(buff);

						// apply gifting sims their effect
						foreach (ScriptSim_NPC participant in AnnualDance.Participants)
						{
							// Every participant, including the one that took the gift, receives
							// the Friendly and Positivity effect.
							participant.SetActiveTraitEffect(effect);
						}
					}
				}
			}
		}
	}
}
