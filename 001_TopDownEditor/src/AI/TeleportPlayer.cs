/*
 * Moves the player to a point in a chosen level by asking GameStatePlayGame to load that level's
 * map with a simple fade-out. TeleportPlayerType decides how TeleportLocation is read: as world
 * coordinates, as tile coordinates converted to world space, or as a region name whose bounds'
 * centre is used.
 */
using Microsoft.Xna.Framework;
using static MonoProtoFramework.Renderer;
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class TeleportPlayer : Behaviour
	{
		public TeleportPlayer.BehaviourData Data;

		public TeleportPlayer(BehaviourTree tree, TeleportPlayer.BehaviourData data) : base(tree, BehaviourType.TeleportPlayer, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			Point point = Point.Zero;
			TeleportPlayerType teleportPlayerType = Data.TeleportPlayerType;
			switch (teleportPlayerType)
			{
			case TeleportPlayerType.Position:
			{
				string[] parts = Data.TeleportLocation.Split(new char[]
				{
					','
				});
				// TeleportLocation must be exactly two comma-separated integers. "120,45" gives
				// (120, 45), while "120" or "120,45,3" reports Failure before any map load.
				if (parts.Length != 2)
				{
					return BehaviourStatus.Failure;
				}
				point = new Point(int.Parse(parts[0]), int.Parse(parts[1]));
				break;
			}
			case TeleportPlayerType.TilePosition:
			{
				string[] parts = Data.TeleportLocation.Split(new char[]
				{
					','
				});
				if (parts.Length != 2)
				{
					return BehaviourStatus.Failure;
				}
				Point tilePoint = new Point(int.Parse(parts[0]), int.Parse(parts[1]));
				point = TopDownMap.ToWorldPoint(tilePoint, true);
				break;
			}
			case TeleportPlayerType.Region:
			{
				// The region is looked up by level and name, and an unknown name reports Failure.
				LevelRegion region = LevelRegionManager.GetRegion(Data.LevelID, Data.TeleportLocation);
				if (region == null)
				{
					return BehaviourStatus.Failure;
				}
				point = region.Bounds.Center;
				break;
			}
			}
			// Any other TeleportPlayerType leaves the point at Point.Zero. The level name comes
			// from the overview's map lookup for LevelID.
			GameStatePlayGame.PrepareToLoadMap(GameStatePlayGame.Overview.MapLookup[Data.LevelID].LevelName, "", point, true, false, Transitions.SimpleFadeOut, -1, false);
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			[Level]
			public int LevelID;

			[EditorTooltip("Where in the level should they be teleported to?")]
			public TeleportPlayerType TeleportPlayerType;

			[EditorTooltip("Where in the level should they be teleported to?")]
			public string TeleportLocation;

			public BehaviourData() : base(BehaviourType.TeleportPlayer)
			{
			}
		}
	}
}
