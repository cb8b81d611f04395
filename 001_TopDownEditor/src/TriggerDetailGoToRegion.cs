/*
 * Adds one region target to a NoticeboardGoToRegionsTask from an editor level and region name, and
 * throws an exception for any other task type. The region entry copies the follower dialogue,
 * active and trigger conditions and flags. It starts with HasMetTriggerCondition already true when
 * the trigger condition type is None. SetTaskSimFollower then receives the CheckTaskGiverFollower
 * flag.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailGoToRegion : TriggerDetailBase
    {
        public LevelLookup Level = LevelLookup.Candlewych_West;

        public string RegionName = "";

        public bool CheckTaskGiverFollower;

        public bool SendTaskGiverHere;

        public bool OnlyActiveWhenNextRegion;

        public string TriggerFollowerDialogue = "";

        public RegionActiveConditionType RegionActiveConditionType;

        public RegionTriggerConditionType RegionTriggerConditionType;

        public TriggerDetailGoToRegion() : base() { }

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardGoToRegionsTask daTask = task as NoticeboardGoToRegionsTask;
            if (daTask != null)
            {
                LevelRegion daRegion = LevelRegionManager.GetRegion((int)Level, RegionName);
                // The entry is added only when LevelRegionManager finds the named region.
                // SetTaskSimFollower runs even when nothing was added.
                if (daRegion != null) daTask.Regions.Add(new GoToRegionsTaskItem()
                {
                    LevelID = (int)Level,
                    Name = RegionName,
                    TriggerFollowerDialogue = TriggerFollowerDialogue,
                    RegionTriggerConditionType = RegionTriggerConditionType,
                    SendTaskGiverHere = SendTaskGiverHere,
                    OnlyActiveWhenNextRegion = OnlyActiveWhenNextRegion,
                    RegionActiveConditionType = RegionActiveConditionType,
                    HasMetTriggerCondition = RegionTriggerConditionType == RegionTriggerConditionType.None
                });
                SetTaskSimFollower(daTask, CheckTaskGiverFollower);
                return;
            }
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            // The level name comes from the map overview indexed by the Level enum's integer
            // value.
            return "Go to a region in " + GameStatePlayGame.Overview.MapLookup[(int)Level].LevelName;
        }
    }
}
