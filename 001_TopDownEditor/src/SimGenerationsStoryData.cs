using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// Represents a story for a sim which can either complete by delivering an item or by maintaining a friendship status. A story contains Story steps. A story may have multiple
    /// story steps per type.
    /// </summary>
    public class SimGenerationsStoryData
    {
        public SimRoleType TaskRoleType;

        public SimPersonalities TaskPersonality;

        public GenerationsStoryTaskDataType TaskDataType;//this is the item you need to deliver - Or NONE is you need a friendship

        public string TaskID;

        public bool IsCompleted = false;//if we have finished this task fetch quest

        public SimPersonalities QuirkType;

        public GenerationsSpecialtyType? SpecialtyType;

        /// <summary>
        /// Not written to XML, so this list is empty after loading and has to be filled again at
        /// runtime.
        /// </summary>
        [XmlIgnore]
        public List<string> WaitingLineIDs = new List<string>();

        /// <summary>
        /// Several steps may share a StepType. The order of completion is carried by each step's
        /// StepOrder.
        /// </summary>
        public List<SimGenerationsStoryStep> StorySteps = new List<SimGenerationsStoryStep>();

        public string QuirkLineSuffix = "";

        /// <summary>
        /// One step of a story, pairing a step type with its current status.
        /// </summary>
        public class SimGenerationsStoryStep
        {
            public GenerationsStoryStepType StepType;

            public GenerationsStoryStepStatus StatusType;

            public int StepOrder;
        }
    }

    
}
