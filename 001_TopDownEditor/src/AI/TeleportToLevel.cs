/*
 * Moves the tree's own sim to LevelID, or to the player's current map when UseCurrentLevel is set,
 * and succeeds at once if the sim is already there. Otherwise it switches CurrentLevel, places the
 * sim according to TeleportToLevelType, and marks it active.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class TeleportToLevel : Behaviour
	{
		public TeleportToLevel.BehaviourData Data;

		public TeleportToLevel(BehaviourTree tree, TeleportToLevel.BehaviourData data) : base(tree, BehaviourType.TeleportToLevel, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			int targetLevel = Data.UseCurrentLevel ? GameStatePlayGame.GetCurrentMapID() : Data.LevelID;
			if (Tree.Sim.CurrentLevel == targetLevel)
			{
				return BehaviourStatus.Success;
			}
			// The old level is kept so the search below can find a link whose destination it is.
			// CurrentLevel is already changed by the time any of the later Failure returns happen.
			int currentLevel = Tree.Sim.CurrentLevel;
			Tree.Sim.CurrentLevel = targetLevel;
			if (Data.TeleportToLevelType == TeleportToLevelType.UseNearestEntry)
			{
				OverviewMap overviewMap;
				if (!GameStatePlayGame.Overview.MapLookup.TryGetValue(targetLevel, out overviewMap))
				{
					return BehaviourStatus.Failure;
				}
				if (overviewMap.LevelLinks.Count == 0)
				{
					return BehaviourStatus.Failure;
				}
				ScriptObject_LevelExit scriptObject_LevelExit = null;
				// The loop does not stop at a match, so if several links lead back to the old
				// level, the last one wins. If none match, a random link is used instead.
				foreach (ScriptObject_LevelExit link in overviewMap.LevelLinks)
				{
					if (link.DestinationID == currentLevel)
					{
						scriptObject_LevelExit = link;
					}
				}
				if (scriptObject_LevelExit == null)
				{
					scriptObject_LevelExit = overviewMap.LevelLinks.GetRandomItem<ScriptObject_LevelExit>();
				}
				Point location;
				if (!TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(scriptObject_LevelExit.Location.Center), out location, null))
				{
					return BehaviourStatus.Failure;
				}
				Tree.Sim.SetCurrentLocationAndDestination(TopDownMap.ToWorldPoint(location, false));
			}
			else if (Data.UseCurrentLevel && Data.TeleportToLevelType == TeleportToLevelType.RandomOffCamera)
			{
				Tree.Sim.SetCurrentLocationAndDestination(GameStatePlayGame.GetNearbySpawnOffscreen());
			}
			Tree.Sim.Active = true;
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			[Level]
			public int LevelID;

			[EditorTooltip("If true they just go to the level the player is on and ignore the LevelID value.")]
			public bool UseCurrentLevel;

			[EditorTooltip("Where in the level should they be teleported to?")]
			public TeleportToLevelType TeleportToLevelType;

			public BehaviourData() : base(BehaviourType.TeleportToLevel)
			{
			}
		}
	}
}
