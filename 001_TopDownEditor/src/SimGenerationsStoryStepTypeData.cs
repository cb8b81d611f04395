using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{   
    /// <summary>
    /// Settings for one kind of story step.
    /// </summary>
    public class SimGenerationsStoryStepTypeData
    {
        public int StepOrder;//the order the steps needs to be completed in

        public FriendshipRating FriendshipNeeded;//scenario One either a friendship needed to resolve the quest

        public bool RequireTaskComplete = false;

        public bool AddTaskIDSuffix = false;//key multilines differently

        /// <summary>
        /// Number of lines for this step. Defaults to one.
        /// </summary>
        public int LinesCount = 1;//if there are multiple lines
    }
    
}
