using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// What the game asks of the world through the play state: the current map and region, the
    /// interior masks, and the objects, markers, exits and larder items sims look for.
    /// </summary>
    public partial class GameStatePlayGame
    {
        #region Maps and regions
        internal static bool IsCurrentMap(int mapID)
        {
            return GetCurrentMapID() == mapID;
        }

        internal static bool IsCurrentMap(LevelLookup level)
        {
            return IsCurrentMap((int)level);
        }

        internal static RegionRep GetCurrentRegionEnum()
        {
            return currentMap == null ? RegionRep.NONE : Overview.GetRegionForLevel(GetCurrentMapID());
        }

        internal static int GetCurrentRegion()
        {
            return (int)GetCurrentRegionEnum();
        }

        internal static bool IsCurrentRegion(RegionRep region)
        {
            return GetCurrentRegionEnum() == region;
        }

        /// <summary>
        /// The fae regions lie beyond the human havens: Tir Na Nog, Evergreen, the Briar and the
        /// Voide.
        /// </summary>
        internal static bool IsFaeRegion(RegionRep region)
        {
            return region == RegionRep.TIRNANOG || region == RegionRep.EVERGREEN || region == RegionRep.BRIAR || region == RegionRep.VOIDE;
        }

        internal static bool IsInFaeRegion()
        {
            return InFaeArea || IsFaeRegion(GetCurrentRegionEnum());
        }

        /// <summary>
        /// A random shown level of the region, or -1 when it has none.
        /// </summary>
        internal static int GetRandomLevelInRegion(int region)
        {
            List<int> levels = Overview.MapLookup.Where(pair => pair.Value.RegionID == region && !pair.Value.HiddenMap).Select(pair => pair.Key).ToList();
            return levels.Count == 0 ? -1 : levels[BaseGame.randgenerator.Next(levels.Count)];
        }

        internal static bool HasFoundAllMonumentsForMap(int mapID)
        {
            return Overview.HomeLookup.Values.Where(home => home.HomeLevel == mapID && home.HasMonument).All(home => home.FoundMonument);
        }

        /// <summary>
        /// Whether the position is on a mine tile of any layer.
        /// </summary>
        internal static bool IsPositionInMine(Vector2 position)
        {
            if (currentMap == null)
            {
                return false;
            }
            int x = (int)position.X / currentMap.actualTileSize, y = (int)position.Y / currentMap.actualTileSize;
            if (x < 0 || y < 0 || x >= currentMap.MapWidth || y >= currentMap.MapHeight)
            {
                return false;
            }
            for (int layer = 0; layer < currentMap.grid.GetLength(2); layer++)
            {
                if (currentMap.IsMineTile(currentMap.grid[y, x, layer].tileID))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Interior masks
        private static IEnumerable<Polygon> MasksOfType(Editor_InteriorMasks.MaskTypes maskType, Editor_InteriorMasks.MaskFilter filter)
        {
            if (currentMap == null || currentMap.InteriorMasks == null)
            {
                yield break;
            }
            Rectangle area = BaseGame.CameraWindowRect;
            if (filter == Editor_InteriorMasks.MaskFilter.NearScreen)
            {
                area.Inflate(256, 256);
            }
            foreach (Polygon mask in currentMap.InteriorMasks)
            {
                if ((mask.Type & (int)maskType) != 0 && (filter == Editor_InteriorMasks.MaskFilter.All || mask.Bounds.Intersects(area)))
                {
                    yield return mask;
                }
            }
        }

        /// <summary>
        /// Whether the point is inside a mask of the type; nearLine also counts points on a mask's
        /// edge.
        /// </summary>
        internal static bool IsInInteriorMask(Vector2 position, Editor_InteriorMasks.MaskTypes maskType, Editor_InteriorMasks.MaskFilter filter = Editor_InteriorMasks.MaskFilter.All, bool nearLine = true)
        {
            return MasksOfType(maskType, filter).Any(mask => mask.PointInside(position, nearLine));
        }

        /// <summary>
        /// Whether the rectangle's centre or a corner is inside a mask of the type.
        /// </summary>
        internal static bool IsInInteriorMask(Rectangle area, Editor_InteriorMasks.MaskTypes maskType, Editor_InteriorMasks.MaskFilter filter = Editor_InteriorMasks.MaskFilter.All, bool nearLine = true)
        {
            Point[] points = { area.Center, new Point(area.Left, area.Top), new Point(area.Right, area.Top), new Point(area.Left, area.Bottom), new Point(area.Right, area.Bottom) };
            return MasksOfType(maskType, filter).Any(mask => points.Any(point => mask.PointInside(point, nearLine)));
        }

        internal static int HowManyMasksOnScreen(Editor_InteriorMasks.MaskTypes maskType)
        {
            return MasksOfType(maskType, Editor_InteriorMasks.MaskFilter.OnScreen).Count();
        }

        /// <summary>
        /// Where the player stands this frame: in a mine, or in a mask that forces darkness.
        /// </summary>
        private static void UpdatePlayerSurroundings()
        {
            bool placed = player != null && player.MovementComp != null && currentMap != null;
            IsInMine = placed && IsPositionInMine(player.MovementComp.Centre);
            IsInDarknessMask = placed && IsInInteriorMask(player.MovementComp.Centre, Editor_InteriorMasks.MaskTypes.ForceDarkness);
        }
        #endregion

        #region Objects sims look for
        /// <summary>
        /// The level's objects: the current map's, or those remembered for a level not loaded.
        /// </summary>
        private static IEnumerable<ScriptableGameObject> ObjectsOnLevel(int level)
        {
            if (level == GetCurrentMapID() || level == -1)
            {
                return currentMap == null ? Enumerable.Empty<ScriptableGameObject>() : currentMap.GameObjects;
            }
            return RememberedGameObjectsPerLevel.TryGetValue(level, out List<ScriptableGameObject> objects) ? objects : Enumerable.Empty<ScriptableGameObject>();
        }

        private static IEnumerable<InteractableObject> InteractablesOfType(InteractType type, int level = -1)
        {
            return ObjectsOnLevel(level).OfType<InteractableObject>().Where(interactable => interactable.type == type);
        }

        private static IEnumerable<ScriptObject_LevelMarker> MarkersOfType(MarkerType type)
        {
            return ObjectsOnLevel(-1).OfType<ScriptObject_LevelMarker>().Where(marker => marker.Active && marker.typeOfMarker == type);
        }

        /// <summary>
        /// The first interactable of the type on the current map, or a random one of them.
        /// </summary>
        internal static InteractableObject FindInteractableOfType(InteractType type, bool randomChoice = false)
        {
            List<InteractableObject> found = InteractablesOfType(type).ToList();
            if (found.Count == 0)
            {
                return null;
            }
            return randomChoice ? found[BaseGame.randgenerator.Next(found.Count)] : found[0];
        }

        internal static InteractableObject FindInteractableOfTypeForHomeID(InteractType type, int homeID)
        {
            return InteractablesOfType(type).FirstOrDefault(interactable => interactable.HomeID == homeID);
        }

        /// <summary>
        /// On the player's farm: the home's own interactable first, else any of the type there;
        /// a home of -1 takes any.
        /// </summary>
        internal static InteractableObject FindInteractableOfTypeForHomeIDOnFarm(InteractType type, int homeID)
        {
            List<InteractableObject> found = InteractablesOfType(type, WILLOWDOWNMAPID).ToList();
            return found.FirstOrDefault(interactable => interactable.HomeID == homeID) ?? found.FirstOrDefault();
        }

        /// <summary>
        /// The goddess statue is the level's teleporter, the statue goddess teleports arrive at.
        /// </summary>
        internal static InteractableObject FindGoddessStatue()
        {
            return FindInteractableOfType(InteractType.Teleporter);
        }

        internal static void GetInteractablesForLevel(List<InteractableObject> list, InteractType type, int level, int homeID, Point nearTo)
        {
            list.Clear();
            list.AddRange(InteractablesOfType(type, level).Where(interactable => interactable.HomeID == homeID || interactable.HomeID == -1));
            list.Sort((a, b) => Vector2.DistanceSquared(a.Location.Center.ToVector2(), nearTo.ToVector2()).CompareTo(Vector2.DistanceSquared(b.Location.Center.ToVector2(), nearTo.ToVector2())));
        }

        /// <summary>
        /// The home's farmable areas on the level.
        /// </summary>
        internal static void GetFarmPointsForLevel(List<InteractableObject> list, int level, int homeID)
        {
            list.Clear();
            list.AddRange(InteractablesOfType(InteractType.FarmableArea, level).Where(interactable => interactable.HomeID == homeID));
        }

        internal static ScriptObject_LevelMarker FindMarker(MarkerType type)
        {
            return MarkersOfType(type).FirstOrDefault();
        }

        internal static List<ScriptObject_LevelMarker> GetAllMarkersOfType(MarkerType type)
        {
            return MarkersOfType(type).ToList();
        }

        /// <summary>
        /// The free marker of the type nearest the home.
        /// </summary>
        internal static ScriptObject_LevelMarker FindMarkerNotOccupied(MarkerType type, int homeID)
        {
            Point home = Overview.HomeLookup.TryGetValue(homeID, out SimHome simHome) ? simHome.Position : Point.Zero;
            return MarkersOfType(type).Where(marker => !marker.Occupied).OrderBy(marker => Vector2.DistanceSquared(marker.Location.Center.ToVector2(), home.ToVector2())).FirstOrDefault();
        }

        internal static ScriptObject_LevelMarker FindRelaxPoint(ScriptSimBase sim)
        {
            List<ScriptObject_LevelMarker> points = MarkersOfType(MarkerType.INTEREST_POINT).Where(marker => !marker.Occupied).ToList();
            return points.Count == 0 ? null : points[BaseGame.randgenerator.Next(points.Count)];
        }

        /// <summary>
        /// The sleeping marker indoors nearest the location.
        /// </summary>
        internal static ScriptObject_LevelMarker FindInsideSleepPoint(Rectangle location)
        {
            return MarkersOfType(MarkerType.SLEEPING).Where(marker => IsInInteriorMask(marker.Location.Center.ToVector2(), Editor_InteriorMasks.MaskTypes.InteriorOrShelter))
                .OrderBy(marker => Vector2.DistanceSquared(marker.Location.Center.ToVector2(), location.Center.ToVector2())).FirstOrDefault();
        }

        /// <summary>
        /// A pickupable lying in the area, for a sim to grab and throw.
        /// </summary>
        internal static ScriptableGameObject CheckForObjectInArea(Rectangle area)
        {
            return currentMap.DynamicGameObjects.FirstOrDefault(gameObject => gameObject is PickupableObject && gameObject.Location.Intersects(area));
        }

        internal static void GetAnimalsForHome(List<ScriptSim_Animal> animals, ScriptSimBase sim)
        {
            animals.Clear();
            animals.AddRange(SimManager.PermanentSims.OfType<ScriptSim_Animal>().Where(animal => animal.AssociatedHome == sim.AssociatedHome));
        }
        #endregion

        #region Exits and spawns
        private static List<ScriptObject_LevelExit> CurrentLevelLinks()
        {
            return Overview.MapLookup.TryGetValue(GetCurrentMapID(), out OverviewMap level) ? level.LevelLinks : new List<ScriptObject_LevelExit>();
        }

        /// <summary>
        /// Where a random exit of the current level is stood at.
        /// </summary>
        internal static Point FindLevelExit()
        {
            List<ScriptObject_LevelExit> links = CurrentLevelLinks();
            return links.Count == 0 ? Point.Zero : links[BaseGame.randgenerator.Next(links.Count)].StartPoint;
        }

        /// <summary>
        /// Where visitors come into the level: the first of its exits.
        /// </summary>
        internal static Point FindLevelEntrance()
        {
            List<ScriptObject_LevelExit> links = CurrentLevelLinks();
            return links.Count == 0 ? Point.Zero : links[0].StartPoint;
        }

        /// <summary>
        /// The exit nearest the player that is off screen, so a sim appears unseen.
        /// </summary>
        internal static Point GetNearbySpawnOffscreen()
        {
            ScriptObject_LevelExit exit = CurrentLevelLinks().Where(link => !BaseGame.CameraWindowRect.Contains(link.StartPoint))
                .OrderBy(link => Vector2.DistanceSquared(link.StartPoint.ToVector2(), player.MovementComp.Centre)).FirstOrDefault();
            return exit != null ? exit.StartPoint : FindLevelExit();
        }
        #endregion

        #region Larder
        /// <summary>
        /// Takes one random item of the filter out of the family larder, at its best rating.
        /// </summary>
        private static PickupableObject TakeFromLarder(FilterForItems filter)
        {
            NewLarder larder = saveData.PlayerData.newLarder;
            List<int> contents = larder.GetContents(filter);
            if (contents.Count == 0)
            {
                return null;
            }
            int itemID = contents[BaseGame.randgenerator.Next(contents.Count)];
            int rating = larder.GetHighestRating(itemID);
            larder.RemoveOneItem(itemID, rating);
            PickupableObject pickup = LootManager.GetNewPickupableBasedOnID(itemID);
            pickup.StarRating = rating;
            return pickup;
        }

        internal static PickupableObject GetLarderItemForOffering()
        {
            return TakeFromLarder(FilterForItems.GODDESS_FOOD);
        }

        internal static PickupableObject GetLarderItemForPet(ScriptSim_Animal animal)
        {
            return TakeFromLarder(animal.animalType == AnimalType.Dog ? FilterForItems.DOG_FOOD : FilterForItems.FOOD);
        }

        /// <summary>
        /// Takes two cookable ingredients for the sim to cook with; false, with the larder as it
        /// was, when there are not two.
        /// </summary>
        internal static bool GetLarderItemsForCooking(List<PickupableObject> items, ScriptSimBase sim)
        {
            if (saveData.PlayerData.newLarder.GetContents(FilterForItems.COOKABLE_FOOD).Count < 2)
            {
                return false;
            }
            items.Clear();
            items.Add(TakeFromLarder(FilterForItems.COOKABLE_FOOD));
            items.Add(TakeFromLarder(FilterForItems.COOKABLE_FOOD));
            if (items[1] == null)
            {
                saveData.PlayerData.newLarder.TryToAddOneItem(items[0]);
                items.Clear();
                return false;
            }
            return true;
        }
        #endregion

        #region Noticeboards
        /// <summary>
        /// The notes of the region's noticeboard, or null where there is none.
        /// </summary>
        internal static List<NoticeboardTask> GetTasksForNoticeboard(RegionRep region)
        {
            int index = (int)region;
            return saveData != null && index >= 0 && index < saveData.NoticeboardInfoPerRegion.Count ? saveData.NoticeboardInfoPerRegion[index] : null;
        }

        internal static List<NoticeboardTask> GetTasksForNoticeboard()
        {
            return GetTasksForNoticeboard(GetCurrentRegionEnum());
        }

        internal static List<NoticeboardTask> GetTasksForWitchHunter()
        {
            return saveData.WitchHunterTasks;
        }

        /// <summary>
        /// Takes the note with this heading off whichever noticeboard holds it.
        /// </summary>
        internal static void RemoveTaskFromAnyNoticeboard(string heading)
        {
            foreach (List<NoticeboardTask> board in saveData.NoticeboardInfoPerRegion)
            {
                board.RemoveAll(task => task is NoticeboardFakeTask note && note.NoticeboardText == heading);
            }
        }
        #endregion

        #region Render hooks
        // The newer renderer asks the game state for these layers; the play state draws them
        // from its weather.
        public override Vector2 WindPower(Vector2 atPosition)
        {
            return WindPowerStatic(atPosition);
        }

        internal static Vector2 WindPowerStatic(Vector2 atPosition)
        {
            return Weather == null ? Vector2.Zero : Weather.WindPower(atPosition);
        }

        public override Renderer.LUTPair GetLUTPair()
        {
            return TopDownEditor.Weather.NaturalLight.GetLUTPair();
        }

        public override void DrawWaterFlow(BaseGame game)
        {
            Weather?.DrawWaterFlow();
        }

        public override void DrawWaterFlowMask(BaseGame game)
        {
            Weather?.DrawWaterSparkle();
        }

        public override int WaterSourcesOnScreen()
        {
            return Weather == null ? 0 : Weather.WaterFlow.WaterSourcesOnScreen.Count;
        }

        public override void DrawShadowLayer()
        {
            if (DrawShadows && !IsInMine)
            {
                Weather?.DrawShadows();
            }
        }

        /// <summary>
        /// Cloud shadows darken the light mask by the scale given.
        /// </summary>
        public override void DrawCloudOverlay(BaseGame baseGame, List<Vector2> cloudEdgePoints, float scale)
        {
            for (int i = 0; i + 1 < cloudEdgePoints.Count; i++)
            {
                baseGame.DrawLine(Color.Black * scale, cloudEdgePoints[i], cloudEdgePoints[i + 1], 2);
            }
        }

        /// <summary>
        /// Draws the time-of-day darkness and the frame's lights before the blur; returns how
        /// many lights were drawn.
        /// </summary>
        public override int DrawLightingMask_PreBlur(BaseGame game)
        {
            DrawLighting(game, 0);
            return LightCount + RotatedLightCount + newLightSources.Count;
        }

        public override void DrawLightingMask_PostBlur(BaseGame game)
        {
            if (IsInDarknessMask)
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.5f);
            }
        }

        /// <summary>
        /// Blurs the level behind open screens.
        /// </summary>
        public override void DrawBlurLevelOverlay(BaseGame game)
        {
            if (showOptions)
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.4f);
            }
        }

        public override bool OverrideIsPositionInterior()
        {
            return currentMap != null && currentMap.InteriorMap;
        }

        public override bool IsPositionInterior(Vector2 position)
        {
            return OverrideIsPositionInterior() || IsInInteriorMask(position, Editor_InteriorMasks.MaskTypes.InteriorOrGlass);
        }
        #endregion
    }
}
