/*
 * Defines a blacksmith crafting task that counts qualifying crafts in CurrentCount and completes
 * once the count reaches Count. Crafting events arrive through CraftedItem, which uses the
 * BlacksmithTask variant to decide whether a craft counts. Depending on the variant it checks
 * mould and ore ingredients, the player's strength and accuracy buffs, or the hour and the state
 * of the current level's blacksmith. Update only compares the counters, and the display text shows
 * a random line for Count plus "CurrentCount of Count" progress.
 */
using Steamworks;

namespace TopDownEditor;

public class NoticeboardTinkererBlacksmithTask : NoticeboardTask
{
    public enum BlacksmithTask
    {
        WithStatsUp,
        WithStatsDown,
        SameDayOrderCrafting,
        MineAndCraft,
        ForgeInOneDayOneOre,
        MidnightOilClosedShop,
        ForgeOneDayAnyOre
    }

    public BlacksmithTask task = BlacksmithTask.ForgeInOneDayOneOre;

    public int CurrentCount;
    public int Count = 1;
    public int MouldType = -1;
    public int OreType = -1;

    public NoticeboardTinkererBlacksmithTask() 
    { 
    }

    public NoticeboardTinkererBlacksmithTask(int triggerUID) : base(triggerUID) 
    { 
    }

    /// <summary>
    /// Implementing class should match the enum type it overrides
    /// </summary>
    internal override TriggerTaskType GetTaskType()
    {
        return TriggerTaskType.TinkererBlacksmith;
    }

    protected override string InternalGetNoticeboardText()
    {
        // A value outside the declared range uses DescKey alone; otherwise the variant name is
        // appended, e.g. DescKey "X" with MineAndCraft gives "X_MineAndCraft".
        if (task < BlacksmithTask.WithStatsUp || task > BlacksmithTask.ForgeOneDayAnyOre)
        {
            return GetStoryTaskText(DescKey);
        }

        return GetStoryTaskText(DescKey + "_" + task.ToString());
    }

    internal override bool RequiresItemDelivery()
    {
        return false;
    }

    /// <summary>
    /// Called when the task is completed and the noticeboard player gets their reward. Usually used for logging
    /// </summary>
    internal override void LogTaskComplete()
    {
        GameStatePlayGame.log.AddEntry(LogEntryType.FARMWATERING_COMPLETE, TaskGiverID, Count);
    }

    internal void SetupTask(int taskGiverFromConditions)
    {
        TaskGiverID = taskGiverFromConditions;
    }

    protected override string InternalGetDisplayDescription()
    {
        // The random line is chosen once and kept in TextID so the description stays stable.
        if (TextID == -1)
        {
            TextID = MonoProtoFramework.BaseGame.randgenerator.Next(TextManager.GetGroupCount("BLACKSMITH_TINKER_TASK_1"));
        }

        return string.Format(TextManager.GiveMeSpecificTextFromGroup("BLACKSMITH_TINKER_TASK_1", TextID), Count) + "\n\n" + GetProgressText();
    }

    protected override string InternalGetPinnedTaskText()
    {
        return GetTaskDisplayText() + "\n" + GetProgressText();
    }

    private string GetProgressText()
    {
        return string.Format("{0} of {1}", CurrentCount, Count);
    }

    internal override void Update()
    {
        // In debug mode, each press of B adds one to the count.
        if(MonoProtoFramework.BaseGame.IsDebugEnabled && MonoProtoFramework.BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.B))
        {
            CurrentCount++;
        }

        if (CurrentCount >= Count)
            Completed = true;
    }

    internal override void CraftedItem(PickupableObject result)
    {
        // A value of -1 for MouldType or OreType skips that check; e.g. MouldType -1 and OreType 5
        // only needs the recipe to contain 5.
        bool meetsMouldRequirements = (MouldType == -1 || RecipeManager.DoesRecipeContain(result.UniqueID, MouldType)) &&
            (OreType == -1 || RecipeManager.DoesRecipeContain(result.UniqueID, OreType));

        var shop = GameStatePlayGame.saveData.GetShopTypeInCurrentLevel(ShopType.Blacksmith);
        switch (task)
        {
            case BlacksmithTask.ForgeOneDayAnyOre:
                CurrentCount++;
                break;
            // Any positive strength or accuracy effect counts; WithStatsDown mirrors this with a
            // negative effect.
            case BlacksmithTask.WithStatsUp:
                if (GameStatePlayGame.saveData.PlayerData.CurrentBuff.GetStatEffect(StatType.STRENGTH) > 0 ||
                    GameStatePlayGame.saveData.PlayerData.CurrentBuff.GetStatEffect(StatType.ACCURACY) > 0)
                    CurrentCount++;
                break;
            case BlacksmithTask.WithStatsDown:
                if (GameStatePlayGame.saveData.PlayerData.CurrentBuff.GetStatEffect(StatType.STRENGTH) < 0 ||
                    GameStatePlayGame.saveData.PlayerData.CurrentBuff.GetStatEffect(StatType.ACCURACY) < 0)
                    CurrentCount++;
                break;
            case BlacksmithTask.ForgeInOneDayOneOre:
                if(meetsMouldRequirements)
                    CurrentCount++;
                break;
            case BlacksmithTask.MidnightOilClosedShop:
                // Counts crafts made after hour 19 or before hour 5 while a blacksmith exists in
                // the current level and is closed; e.g. TimeOfDay 22 with a closed shop counts,
                // but TimeOfDay 19 does not.
                if ((GameStatePlayGame.TimeOfDay > 19 || GameStatePlayGame.TimeOfDay < 5) &&
                    shop != null && !shop.Open)
                    CurrentCount++;
                break;
        }
    }

    internal override bool RequiresItem(int itemID)
    {
        return false;
    }
}
