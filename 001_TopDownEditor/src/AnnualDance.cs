/*
 * Runs one circle dance on a single level. The constructor looks up the circle, center and
 * organiser regions by name and picks up to ten shuffled NPCs from the level's world-map region.
 * It spawns them now if the player is on that level, otherwise from OnEnterLevel. Update, driven
 * by AnnualDanceManager.Update, toggles the radius every five seconds. Every fourth toggle it
 * stops to reverse direction, waiting until no participant's top order is still
 * ChangingDirectionMoving. A gift bouncing inside the center region goes to the first participant
 * who likes it and whose dance order accepts it. Stop restores the participants and unsubscribes
 * from both messages.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
	public class AnnualDance
	{
		public const int MAX_PARTICIPANTS = 10;
		/// <summary>
		/// Subtracted from the half-width in GetCirclePoint while ReduceRadius is set, so the
		/// circle alternates between two sizes.
		/// </summary>
		public const int RADIUS_REDUCE_BY = 50;
		public const float SECONDS_PER_RADIUS_CHANGE = 5f;
		public const int FRIENDSHIP_REWARD = 200;

		/// <summary>
		/// With a toggle every 5 seconds, the fourth toggle starts a direction change, i.e. one
		/// every 20 seconds of dancing.
		/// </summary>
		public const int SIZE_CHANGES_PER_DIRECTION_CHANGE = 4;

		public readonly LevelLookup Level;
		public readonly AnnualDanceType DanceType;
		public readonly ItemTrait PlayerTrait;

		public List<ScriptSim_NPC> Participants = new List<ScriptSim_NPC>();
		public int MapRegionID;
		public LevelRegion CircleRegion;
		public LevelRegion CenterRegion;
		public LevelRegion EventOrganiserSpawnRegion;

		/// <summary>
		/// Either 1 or -1; GetNextCirclePosition adds it to a slot number, and Update negates it on
		/// each direction change.
		/// </summary>
		public int Direction = 1;

		/// <summary>
		/// While true, Update skips the radius timer and only waits for dancers to finish
		/// repositioning.
		/// </summary>
		public bool ChangingDirection;

		/// <summary>
		/// Flipped every SECONDS_PER_RADIUS_CHANGE seconds and read by GetCirclePoint.
		/// </summary>
		public bool ReduceRadius;
		public float CurrentRadiusTime;
		public int SizeChangeCount;

		/// <summary>
		/// Set to the participant that accepted a gift; once set, further bounces are ignored for
		/// the rest of the dance.
		/// </summary>
		public ScriptSim_NPC PickingUpGift;

		public AnnualDance(LevelLookup level, AnnualDanceType danceType, ItemTrait playerTrait)
		{
			Level = level;
			DanceType = danceType;
			PlayerTrait = playerTrait;

			RegionRep worldMapRegion = GameStatePlayGame.Overview.GetRegionForLevel((int)level);

			// Region names are the dance type plus a suffix, uppercased; e.g. Maypole looks up
			// MAYPOLE_CIRCLE.
			CircleRegion = LevelRegionManager.GetRegion((int)Level, $"{DanceType}_Circle".ToUpper());
			CenterRegion = LevelRegionManager.GetRegion((int)Level, $"{DanceType}_Center".ToUpper());
			EventOrganiserSpawnRegion = LevelRegionManager.GetRegion((int)Level, $"{DanceType}_Organiser".ToUpper());

			// go through the map region and find all its characters.
			List<ScriptSim_NPC> npcs = SimManager.GetNPCsFromRegion(worldMapRegion, true);

			// Shuffling before the cap picks a random subset when the region holds more than
			// MAX_PARTICIPANTS NPCs.
			npcs.Shuffle();

			// add to list up to a max of 10
			foreach (ScriptSim_NPC npc in npcs)
			{
				if (Participants.Count >= MAX_PARTICIPANTS)
				{
					break;
				}

				Participants.Add(npc);
			}

			// The pooled list goes back once the participants have been copied out of it.
			GlobalObjectPool.Return(npcs);

			// If the player is elsewhere, spawning waits for OnEnterLevel.
			if (GameStatePlayGame.GetCurrentMapID() == (int)level)
			{
				Spawn();
			}

			GlobalMessageService.Subscribe<EnteredLevelMessage>(this, OnEnterLevel);
			GlobalMessageService.Subscribe<PickupableObjectBounceMessage>(this, OnPickupableObjectBounce);
		}

		public void OnPickupableObjectBounce(PickupableObjectBounceMessage message)
		{
			if (PickingUpGift != null)
			{
				return;
			}

			// Gifts bouncing outside the center region are ignored.
			if (!CenterRegion.Polygon.PointInside(message.Object.Location.Location))
			{
				return;
			}

			// we need to see if we can find an npc participant who likes it
			foreach (ScriptSim_NPC npc in Participants)
			{
				List<int> likes = npc.GetLikes();

				if (likes.Contains(message.Object.UniqueID))
				{
					// Only a participant whose top order is still the dance order can take the
					// gift. PickupGift refuses if that sim is already walking to a gift or no
					// valid tile is near the gift, and the search then continues.
					SimOrder_AnnualDance order = npc.BrainOrders.GetTop() as SimOrder_AnnualDance;

					if (order != null && order.PickupGift(message.Object))
					{
						PickingUpGift = npc;
						return;
					}
				}
			}
		}

		public void OnEnterLevel(EnteredLevelMessage message)
		{
			// The subscription lasts until Stop, so this also guards against a dance that is no
			// longer listed as active.
			if (!AnnualDanceManager.ActiveDances.ContainsKey(DanceType))
			{
				return;
			}

			// Each entry into this level runs Spawn again, which re-creates the dance orders and
			// the organiser.
			if (GameStatePlayGame.GetCurrentMapID() == (int)Level)
			{
				Spawn();
			}
		}

		// add all participants to the map and have them go to their place in the circle
		public void Spawn()
		{
			// Slots are 1-based, matching GetCirclePoint, which subtracts one.
			int position = 1;

			foreach (ScriptSim_NPC npc in Participants)
			{
				// move them to the map
				npc.CurrentLevel = (int)Level;
				npc.Active = true;
				npc.moveComp.IgnoreSpeedAdjustment = true;

				npc.CanInteract = false;
				npc.HideOverheadIcons = true;
				npc.SetStopByPlayerTarget(false);

				SimOrder_AnnualDance order = new SimOrder_AnnualDance(this, position);

				// Clearing first leaves the dance order as the top order, which is what Update and
				// the gift handler look for with GetTop.
				npc.BrainOrders.ClearAndCleanup();
				npc.BrainOrders.PushTopOrder(order);

				order.Start();

				position++;
			}


			Point organiserPoint = EventOrganiserSpawnRegion.Bounds.Center;
			// The organiser is created at the center of its spawn region, given a repeating intro
			// line for this dance type and registered as a temporary sim.
			ScriptSimBase organiser = SimManager.CreateSim(string.Format("ID 238 Name:Master of Events|{0},{1}|None", organiserPoint.X, organiserPoint.Y), true);

			organiser.saveData.simChatData.AddLineToSay($"AnnualDance_Intro_{DanceType}", SimSaveData.TextType.WholeGroup);
			organiser.saveData.simChatData.SetRepeatingLine($"AnnualDance_Intro_{DanceType}", SimSaveData.TextType.WholeGroup);

			SimManager.AddTemporarySim(organiser);

			// The dance music is cached and swapped in as temporary music; Stop fades back to the
			// level music.
			MonoProtoFramework.Audio.NAudioMusicManager.SetupCachedMusic("Maypole Dance", ConfigSetup.GetMusicVolume(), MonoProtoFramework.Audio.LoopingState.Looping, OnEndVolumeZero.Do_Nothing, true);
			GameStatePlayGame.SwitchInTempMusic(MonoProtoFramework.Audio.NAudioMusicManager.CachedAudioMusic["Maypole Dance"]);
		}

		public void Update()
		{
			if (ChangingDirection)
			{
				// Done only when no dancer's top order is still ChangingDirectionMoving; dancers
				// in the waiting or gift modes don't block it.
				bool done = true;

				// check when everyone is waiting to know when we're done
				foreach (ScriptSim_NPC npc in Participants)
				{
					SimOrder_AnnualDance order = npc.BrainOrders.GetTop() as SimOrder_AnnualDance;

					if (order != null && order.Mode == SimOrder_AnnualDance.ModeType.ChangingDirectionMoving)
					{
						done = false;
					}
				}

				if (done)
				{
					ChangingDirection = false;

					// if the current mode isn't doing something else, get back to dancing.
					foreach (ScriptSim_NPC npc in Participants)
					{
						SimOrder_AnnualDance order = npc.BrainOrders.GetTop() as SimOrder_AnnualDance;

						// Dancers busy with a gift keep their gift mode; all others resume
						// Dancing.
						if (order != null && order.Mode != SimOrder_AnnualDance.ModeType.PickingUpGift && order.Mode != SimOrder_AnnualDance.ModeType.PickingUpGiftWaiting)
						{
							order.Mode = SimOrder_AnnualDance.ModeType.Dancing;
						}
					}
				}

				// The radius timer does not advance during a direction change.
				return;
			}

			float seconds = (float)GameStatePlayGame.GameTime.ElapsedGameTime.TotalSeconds;

			CurrentRadiusTime += seconds;

			if (CurrentRadiusTime >= SECONDS_PER_RADIUS_CHANGE)
			{
				CurrentRadiusTime = 0f;
				ReduceRadius = !ReduceRadius;

				SizeChangeCount++;

				if (SizeChangeCount == SIZE_CHANGES_PER_DIRECTION_CHANGE)
				{
					SizeChangeCount = 0;
					ChangingDirection = true;

					List<SimOrder_AnnualDance> orders = GlobalObjectPool<List<SimOrder_AnnualDance>>.Rent();

					foreach (ScriptSim_NPC npc in Participants)
					{
						SimOrder_AnnualDance order = npc.BrainOrders.GetTop() as SimOrder_AnnualDance;

						if (order != null)
						{
							orders.Add(order);
						}
					}

					// Orders are renumbered 1 to n in sorted order so the slots are consecutive;
					// e.g. positions 3, 1, 3 sort to 1, 3, 3 and become 1, 2, 3.
					orders.Sort((x, y) => x.CirclePosition.CompareTo(y.CirclePosition));

					// update new circle positions based on sorting, so the ranks dont get messed up
					for (int i = 0; i < orders.Count; i++)
					{
						orders[i].CirclePosition = i + 1;
					}

					GlobalObjectPool.Return(orders);
				}

				foreach (ScriptSim_NPC npc in Participants)
				{
					SimOrder_AnnualDance order = npc.BrainOrders.GetTop() as SimOrder_AnnualDance;

					if (order != null)
					{
						// On a direction change, dancers get no new target here; they finish their
						// current move and switch to waiting on arrival. Other modes go to
						// RadiusChanged, which does nothing for gift modes.
						if (ChangingDirection && order.Mode == SimOrder_AnnualDance.ModeType.Dancing)
						{
							order.Mode = SimOrder_AnnualDance.ModeType.ChangingDirectionMoving;
						}
						else
						{
							order.RadiusChanged();
						}
					}
				}

				if (ChangingDirection)
				{
					// Direction flips after the modes are set, so every later next-slot lookup
					// uses the reversed direction.
					Direction *= -1;
				}
			}
		}

		public Point GetCirclePoint(int position)
		{
			// The radius is half the smaller side of the circle region's bounds; e.g. 400x300
			// gives 150, or 100 when reduced.
			int width = Math.Min(CircleRegion.Bounds.Width, CircleRegion.Bounds.Height) / 2;

			if (ReduceRadius)
			{
				width -= RADIUS_REDUCE_BY;
			}

			// The 1-based slot is passed as a zero-based index among Participants.Count points.
			Vector2 point = CircleMath.GetPointOnCircle(CircleRegion.Bounds.Center.ToVector2(), width, position - 1, Participants.Count);

			return point.ToPoint();
		}

		public int GetNextCirclePosition(int position)
		{
			// Wraps at both ends; with 10 participants, 10 + 1 becomes 1 and 1 - 1 becomes 10.
			position += Direction;

			if (position > Participants.Count)
			{
				position = 1;
			}
			else if (position < 1)
			{
				position = Participants.Count;
			}

			return position;
		}

		public Point GetNextCirclePoint(int position)
		{
			position = GetNextCirclePosition(position);

			return GetCirclePoint(position);
		}

		public void UnlockAchievement()
		{
			AchievementManager.CompleteAchievement(AchievementType.ThatWasMyFoot);
		}

		public void Stop()
		{
			// Music is only restored if the player is on this level, since Spawn only swaps it
			// there.
			if (GameStatePlayGame.GetCurrentMapID() == (int)Level)
			{
				GameStatePlayGame.FadeTempMusicAndResumeLevelMusic();
			}

			foreach (ScriptSim_NPC npc in Participants)
			{
				npc.CanInteract = true;
				npc.HideOverheadIcons = false;
				npc.moveComp.IgnoreSpeedAdjustment = false;
				npc.SetStopByPlayerTarget(true);

				// The participants' orders are cleared, including their dance orders; the
				// organiser is not removed here.
				npc.BrainOrders.ClearAndCleanup();
			}

			GlobalMessageService.Unsubscribe<EnteredLevelMessage>(this);
			GlobalMessageService.Unsubscribe<PickupableObjectBounceMessage>(this);
		}
	}
}
