namespace TopDownEditor
{
    //Class that wraps all AchievementAPI stuff.
    //Currently only steam works.
    public abstract class AchievementAPI
    {
        //returns true on success.
        public abstract bool TrySyncAchievement(Achievement achievement);

        //returns true on success.
        public abstract bool TryGetAchievementFromAPI(Achievement achievement, out bool complete);
    }
}
