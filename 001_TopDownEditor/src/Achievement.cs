/*
 * Holds one achievement's state: its type, progress toward a goal that defaults to 1, whether it
 * is complete or hidden until earned, and whether a platform sync is still pending.
 */
namespace TopDownEditor
{
    public class Achievement
    {
        public AchievementType AchievementType;
        public int MaxProgress = 1;
        public int CurrentProgress;

        public bool IsComplete;
        public bool Spoiler;
        public bool NeedsSync;

        public Achievement()
        {

        }

        public Achievement(AchievementType achievementType, bool spoiler, int maxProgress)
        {
            AchievementType = achievementType;
            MaxProgress = maxProgress;
            Spoiler = spoiler;
        }
    }
}
