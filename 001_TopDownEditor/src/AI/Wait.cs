/*
 * A timed action. Load starts a stopwatch, and Run reports InProgress until Duration seconds have
 * passed, then Success.
 */
using System.Diagnostics;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class Wait : Behaviour
    {
        public Stopwatch Stopwatch;
        public BehaviourData Data;

        public Wait(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.Wait, data)
        {
            Data = data;
        }

        public override BehaviourStatus Load()
        {
            // Load must run before Run, because the stopwatch is created only here. Each load
            // makes a fresh stopwatch, which restarts the wait.
            Stopwatch = Stopwatch.StartNew();
            return BehaviourStatus.Success;
        }

        public override BehaviourStatus Run()
        {
            // With a Duration of 1.5, the first Run at or after 1.5 seconds succeeds. A Duration
            // of zero or less succeeds on the first Run.
            if (Stopwatch.Elapsed.TotalSeconds >= Data.Duration)
            {
                return BehaviourStatus.Success;
            }
            return BehaviourStatus.InProgress;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("How long to wait for in seconds.")]
            public float Duration;

            public BehaviourData() : base(BehaviourType.Wait)
            {
            }
        }
    }
}
