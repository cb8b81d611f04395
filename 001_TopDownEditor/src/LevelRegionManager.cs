/*
 * Keeps named map regions per level ID, loaded from JSON, and ties them to gameplay. Noticeboard
 * go-to-region tasks look regions up by level and name. Gameplay hooks, such as playing the lute
 * or throwing an item in water, call CheckRegionTriggerConditions, which marks matching task
 * region items as met. Update refreshes highlight polygons for regions that active tasks and
 * annual dances point at, and DebugDraw outlines every region of the current map. The static
 * constructor loads the file on first use of the class.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TopDownEditor
{
	public static class LevelRegionManager
	{
		public static string LevelRegionsFilepath
		{
			get
			{
				return Path.Combine(BaseGame.DataPath,"LevelRegions.json");
			}
		}

		/// <summary>
		/// Maps a level ID to that level's regions; Load replaces the whole dictionary.
		/// </summary>
		public static Dictionary<int, List<LevelRegion>> LevelRegions = new Dictionary<int, List<LevelRegion>>();

		/// <summary>
		/// A missing or unreadable file makes the first access to this class throw
		/// TypeInitializationException.
		/// </summary>
		static LevelRegionManager()
		{
			Load();
		}

		public static void Load()
		{
			// TypeNameHandling.Auto lets type names stored in the JSON choose subclasses when
			// reading.
			JsonSerializer json = new JsonSerializer()
			{
				TypeNameHandling = TypeNameHandling.Auto
			};
			
			using (FileStream fs = File.OpenRead(LevelRegionsFilepath))
			using (StreamReader sr = new StreamReader(fs))
			using (JsonTextReader jtr = new JsonTextReader(sr))
			{
				LevelRegions = json.Deserialize<Dictionary<int, List<LevelRegion>>>(jtr);
			}
		}

		public static void Save()
		{
			File.WriteAllText(LevelRegionsFilepath, JsonConvert.SerializeObject(LevelRegions,Formatting.Indented));
		}

		/// <summary>
		/// Nothing is drawn when the current map has no entry; otherwise each region gets a
		/// translucent red box with its name centred on it.
		/// </summary>
		public static void DebugDraw(BaseGame game)
		{
			// draw map outlines
			Color bgColor = new Color(0, 0, 0, 120);

			if (!LevelRegions.TryGetValue(GameStatePlayGame.GetCurrentMapID(), out List<LevelRegion> regions))
			{
				return;
			}
			for (int i = 0; i < regions.Count; i++)
			{
				game.DrawColoredRectangle(regions[i].Bounds, new Color(120, 0, 0, 120));
				game.DrawStringInBoxCentered(regions[i].Name, regions[i].Bounds.Center.ToVector2(), Color.Cyan, bgColor);
			}
		}

		public static void PlayerPlayedLute()
		{
			CheckRegionTriggerConditions(RegionTriggerConditionType.PlayLute);
		}

		public static void PlayerPouredLiquid(SpillType type)
		{
			// Only water and fertiliser spills count as a prank pour.
			if (type == SpillType.WATER || type == SpillType.FERTILISER)
			{
				CheckRegionTriggerConditions(RegionTriggerConditionType.PourPrankLiquid);
			}
		}

		public static void InteractableObjectOccupied(InteractType type)
		{
		}
		public static void InteractableObjectUnoccupied(InteractType type)
		{
		}

		public static void OnHideInOuthouse()
		{
			// The trigger fires only while the player has an active Flatulence trait.
			if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Flatulence,true))
			{
				CheckRegionTriggerConditions(RegionTriggerConditionType.ExitToiletWithFlatulence);
			}
		}

		public static void OnItemThrownInWater(PickupableObject item)
		{
			CheckRegionTriggerConditions(RegionTriggerConditionType.ThrowItemInWater,item);
		}

		public static void OnBottleCreatureReleased(ScriptSim_Creature creature)
		{
			if(creature == null)
			{
				return;
			}
			if (creature.typeOfCreature == CreatureType.Butterfly && creature.UniqueID == 29)
			{
				// Special case this one butterfly
				CheckRegionTriggerConditions(RegionTriggerConditionType.ReleaseSilverSkipper);
			}
		}

		/// <summary>
		/// item is read only for ThrowItemInWater, so callers raising that condition must pass it;
		/// every other condition tests whether the player stands in the region.
		/// </summary>
		public static void CheckRegionTriggerConditions(RegionTriggerConditionType conditionType, PickupableObject item = null)
		{
			foreach (var noticeboardTask in GameStatePlayGame.player.ptm.GameTasks)
			{
				if (noticeboardTask.noticeboardTask == null)
				{
					continue;
				}

				// Only go-to-regions tasks have region items to mark.
				if (!(noticeboardTask.noticeboardTask is NoticeboardGoToRegionsTask goToRegionTask))
				{
					continue;
				}

				var simFollow = SimManager.GetSimFromPermOrTempLists(goToRegionTask.SimFollowID);
				// A task that needs a follower is skipped entirely while that sim is not following
				// the player.
				if (goToRegionTask.SimFollow && !GameStatePlayGame.player.IsSimFollowing(simFollow))
				{
					continue;
				}

				foreach (var task in goToRegionTask.Regions)
				{
					// Items already met, or waiting on a different condition type, are left
					// unchanged, so each item is marked at most once.
					if (task.HasMetTriggerCondition || task.RegionTriggerConditionType != conditionType)
					{
						continue;
					}

					var lvlRegion = GetRegion(task.LevelID, task.Name);
					if (lvlRegion == null)
					{
						continue;
					}

					if (conditionType == RegionTriggerConditionType.ThrowItemInWater)
					{
						// The item's centre, not the player, must lie inside the region polygon.
						if (!lvlRegion.Polygon.PointInside(item.Location.Center, false))
						{
							continue;
						}
						if (task.ItemThrownInWaterCheckItemType == CheckItemType.ItemID && item.UniqueID != task.ItemThrownInWaterID)
						{
							continue;
						}
						if (task.ItemThrownInWaterCheckItemType == CheckItemType.ItemFilter && !Component_Inventory.MatchesFilter(item, task.ItemThrownInWaterItemFilter, false))
                        {
							continue;
						}
						if (item.StarRating < task.ItemThrownInWaterStarRating)
						{
							continue;
						}
						// A continue inside these cases moves on to the next region item, because
						// continue inside a switch applies to the enclosing loop.
						switch (task.ItemThrownInWaterSpecialCondition)
						{
							// Met when any active chicken is within 400 units of the player's
							// centre, measured from the player rather than from the item.
							case RegionThrowItemInWaterSpecialCondition.ChickenNearby:
								bool doStateValid = false;
								var sims = SimManager.GetAllActiveSims();
								foreach (var s in sims)
								{
									if (s is ScriptSim_Animal animal && animal.animalType == AnimalType.Chicken)
									{
										float dist = Vector2.Distance(s.moveComp.Location.Center.ToVector2(), GameStatePlayGame.player.MovementComp.Location.Center.ToVector2());
										if (dist <= 400)
										{
											doStateValid = true;
										}
									}
								}
								if (!doStateValid)
								{
									continue;
								}
								break;
							case RegionThrowItemInWaterSpecialCondition.IsNight:
								if (!GameStatePlayGame.IsNight())
								{
									continue;
								}
								break;
							default:
								break;
						}
						task.HasMetTriggerCondition = true;
					}
					else if (lvlRegion.ContainsPlayer())
					{
						// The player is inside the region here; a follower task also needs that
						// sim inside it.
						if (goToRegionTask.SimFollow && !lvlRegion.ContainsSim(simFollow))
						{
							continue;
						}
						task.HasMetTriggerCondition = true;
					}
				}
			}
		}

		public static bool RegionTaskItemIsActive(GoToRegionsTaskItem item, bool firstRegion)
        {
			// An item flagged OnlyActiveWhenNextRegion is active only when the caller passes
			// firstRegion as true.
			if (item.OnlyActiveWhenNextRegion && !firstRegion)
            {
				return false;
			}
			// Condition types without a case here leave the item active.
			switch (item.RegionActiveConditionType)
            {
				case RegionActiveConditionType.PigAuctionActive:
					if (!PigMarketEvent.auctionEventData.IsInActiveAuctionArea())
						return false;
					break;
				case RegionActiveConditionType.GhostTraderVisible:
					ScriptSimBase sim = SimManager.GetSimFromPermOrTempLists(143);
					if (sim == null)
						return false;
					if (!sim.Active || !sim.IsGhostVisible)
						return false;
					break;
			}
			return true;
		}

		public static void Update(BaseGame game)
		{
			// The pooled list may still hold items from an earlier user, hence the Clear before
			// filling it.
			List<LevelRegion> validRegions = GlobalObjectPool<List<LevelRegion>>.Rent();
			validRegions.Clear();

			foreach(var noticeboardTask in GameStatePlayGame.player.ptm.GameTasks)
            {
				if (noticeboardTask.noticeboardTask == null)
					continue;

				if (!(noticeboardTask.noticeboardTask is NoticeboardGoToRegionsTask goToRegionTask))
					continue;

				// Stays true until the first active item, so only the earliest active item of each
				// task counts as first.
				var firstRegion = true;
				foreach (var task in goToRegionTask.Regions)
				{
					if (RegionTaskItemIsActive(task, firstRegion))
					{
						var lvlRegion = GetRegion(task.LevelID, task.Name);
						if (lvlRegion != null)
						{
							validRegions.Add(lvlRegion);
						}
						// Cleared even when the region lookup fails, so the next item is no longer
						// first.
						firstRegion = false;
					}
				}
			}
			// Each active annual dance adds its centre region, whatever the tasks say.
			foreach (var annualDance in AnnualDanceManager.ActiveDances)
            {
				validRegions.Add(annualDance.Value.CenterRegion);
			}
			foreach (var region in validRegions)
			{
				// Only regions on the current map that overlap the camera window get their polygon
				// updated; a region named by two tasks is updated twice.
				if (region.LevelID != GameStatePlayGame.GetCurrentMapID() ||
					!region.Bounds.Intersects(BaseGame.CameraWindowRect))
				{
					continue;
				}

				region.DrawablePolygon.Update(true);
			}
			GlobalObjectPool.Return(validRegions);
		}

		public static bool PlayerInRegion(string regionName)
		{
			LevelRegion region = GetRegion(GameStatePlayGame.GetCurrentMapID(), regionName);
			if (region == null)
			{
				return false;
			}
			return region.ContainsPlayer();
		}

		public static List<LevelRegion> GetRegionsForCurrentLevel()
		{
			return GetRegionsForLevel(GameStatePlayGame.GetCurrentMapID());
		}
		/// <summary>
		/// An unknown level gets an empty list added to LevelRegions, which a later Save writes
		/// out; GetRegion also goes through here.
		/// </summary>
		public static List<LevelRegion> GetRegionsForLevel(int levelID)
		{
			if (!LevelRegions.TryGetValue(levelID, out List<LevelRegion> regions))
			{
				regions = new List<LevelRegion>();
				LevelRegions.Add(levelID, regions);
			}
			return regions;
		}

		/// <summary>
		/// Uses a case-sensitive substring match and, unlike GetRegionsForLevel, adds no entry for
		/// an unknown level.
		/// </summary>
		public static bool LevelHasRegions(int levelID, string nameContains)
        {
			if (!LevelRegions.TryGetValue(levelID, out List<LevelRegion> regions))
			{
				return false;
			}
			foreach (LevelRegion r in regions)
            {
				if (r.Name.Contains(nameContains))
					return true;
            }
			return false;
        }

		public static List<LevelRegion> GetRegionsByLevelName(int levelID, string nameContains)
        {
			// The list comes from GlobalObjectPool and is not returned to it here, unlike in
			// Update; an unknown level yields it empty.
			List<LevelRegion> validRegions = GlobalObjectPool<List<LevelRegion>>.Rent();
			validRegions.Clear();

			if (!LevelRegions.TryGetValue(levelID, out List<LevelRegion> regions))
			{
				return validRegions;
			}
			foreach (LevelRegion r in regions)
            {
				if (r.Name.Contains(nameContains))
					validRegions.Add(r);
            }
			return validRegions;
        }

		/// <summary>
		/// Returns the first region whose name matches exactly, or null.
		/// </summary>
		public static LevelRegion GetRegion(int levelID, string name)
		{
			var regions = GetRegionsForLevel(levelID);
			if (regions == null || regions.Count == 0)
			{
				return null;
			}
			foreach(var region in regions)
            {
				if (region.Name == name)
				{
					return region;
				}
			}
			return null;
		}
	}
}
