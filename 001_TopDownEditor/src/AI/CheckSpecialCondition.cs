/*
 * A condition that checks one of several hard-coded game events, chosen by ConditionType. The
 * events are a task-step gate, a once-per-window spawn day kept in save data, a random roll
 * weighted by blessed NPCs in the level, and whether an annual dance is disabled. Run switches on
 * the type and returns Success or Failure. The spawn-day case also writes to save data, so running
 * it changes the results of later checks.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.Editor;
using TopDownEditor.NewUI;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class CheckSpecialCondition : Behaviour, IConditional
    {
        public enum SpecialConditionType
        {
            DaddyLongLegsSpawn,
            TicklingTomSpawn,
            LuckyStarSpawn,
            BlossomDance,
            FelDance,
            MaypoleDance,
            SamainDance,
        }

        public BehaviourData Data;

        public CheckSpecialCondition(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.CheckSpecialCondition, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            SpecialConditionType type = Data.ConditionType;

            switch (type)
            {
                case SpecialConditionType.DaddyLongLegsSpawn:
                    {
                        // Succeeds while the WYRM task is missing or below step 5; from step 5 on,
                        // it fails.
                        GameTask task = GameStatePlayGame.player.ptm.GetTask(TaskType.WYRM);
                        if (task != null && task.CurrentTaskStep >= 5)
                            return BehaviourStatus.Failure;
                        return BehaviourStatus.Success;
                    }
                case SpecialConditionType.TicklingTomSpawn:
                    {
                        // A start of zero is treated as unset, so the next spawn window is
                        // requested before its values are read.
                        if(GameStatePlayGame.saveData.HookfingersSpawnStart == 0)
                            ScriptedEventManager.SetHookfingersNextSpawn();

                        // The spawn day is recorded only once: the first check that falls inside
                        // the start-to-end window stores the current day. For example, with start
                        // 10 and end 14, a first check on day 12 stores 12. A later check on day
                        // 13 finds 12 already set, so it fails.
                        if(GameStatePlayGame.saveData.HookfingersSpawnDay == 0 && GameStatePlayGame.CURRENT_DAY >= GameStatePlayGame.saveData.HookfingersSpawnStart && GameStatePlayGame.CURRENT_DAY <= GameStatePlayGame.saveData.HookfingersSpawnEnd)
                        {
                            GameStatePlayGame.saveData.HookfingersSpawnDay = GameStatePlayGame.CURRENT_DAY;
                        }

                        if (GameStatePlayGame.CURRENT_DAY == GameStatePlayGame.saveData.HookfingersSpawnDay)
                            return BehaviourStatus.Success;

                        return BehaviourStatus.Failure;
                    }
                case SpecialConditionType.LuckyStarSpawn:
                    {
                        // The chance is a percentage: 5 to start with, plus 5 for each NPC holding
                        // a Blessed item trait, skipping special secret characters. Next(1, 101)
                        // yields 1 to 100, so two blessed NPCs give 15, and a roll of 15 or less
                        // succeeds. A chance of 100 or more always succeeds.
                        int spawnChance = 5;
                        int blessedChance = 5;

                        var sims = SpatialWorld.GetSimsInLevel();
                        foreach (ScriptSimBase sim in sims)
                        {
                            if (SimManager.IsSpecialSecretCharacter(sim))
                                continue;

                            if (sim is ScriptSim_NPC simNPC && simNPC.HasItemTrait(ItemTrait.Blessed))
                                spawnChance += blessedChance;
                        }

                        if (BaseGame.randgenerator.Next(1, 101) <= spawnChance)
                            return BehaviourStatus.Success;

                        return BehaviourStatus.Failure;
                    }
                case SpecialConditionType.BlossomDance:
                    {
                        // Each dance case succeeds unless its dance type is in the disabled set.
                        // None of them checks whether the dance is currently running.
                        if (!AnnualDanceManager.DancesDisabled.Contains(AnnualDanceType.Blossom))
                            return BehaviourStatus.Success;
                        return BehaviourStatus.Failure;
                    }
                case SpecialConditionType.FelDance:
                    {
                        if (!AnnualDanceManager.DancesDisabled.Contains(AnnualDanceType.Fel))
                            return BehaviourStatus.Success;
                        return BehaviourStatus.Failure;
                    }
                case SpecialConditionType.SamainDance:
                    {
                        if (!AnnualDanceManager.DancesDisabled.Contains(AnnualDanceType.Samain))
                            return BehaviourStatus.Success;
                        return BehaviourStatus.Failure;
                    }
                case SpecialConditionType.MaypoleDance:
                    {
                        if (!AnnualDanceManager.DancesDisabled.Contains(AnnualDanceType.Maypole))
                            return BehaviourStatus.Success;
                        return BehaviourStatus.Failure;
                    }
            }

            // Reached only for a ConditionType value that has no case, and that value fails.
            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The special condition to check.")]
            public SpecialConditionType ConditionType;

            public BehaviourData() : base(BehaviourType.CheckSpecialCondition)
            {
            }
        }


    }
}
