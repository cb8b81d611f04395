/*
 * Runs one pig through a race: it starts with random stamina and speed boost, then each update
 * steers it toward the event's finish X while switching between random slowdowns and sprints
 * whenever stamina runs out. The race event is taken at construction, so one must already be
 * active then.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor;

namespace TopDownEditor
{
    class SimOrder_RacingPig : SimOrder
    {
        int stamina = 0;
        bool finished = false;
        private PigRacingEvent associatedEvent;

        public SimOrder_RacingPig()
        {
            this.associatedEvent = GameStatePlayGame.worldEventSystem.GetActiveRacingEvent();
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            this.stamina = BaseGame.randgenerator.Next(100);

            // Next(10) gives 0 to 9, so the starting boost is 0 to 0.45 in steps of 0.05.
            sim.moveComp.SpeedBoost = BaseGame.randgenerator.Next(10) / 20f;
            sim.moveComp.IgnoreGroundCollision = true;
        }

        public override void Update()
        {
            if (!this.finished)
            {
                sim.Destination = new Point(this.associatedEvent.destinationX, sim.Destination.Y);
                // The finish counts once the collision box's right edge is within 10 units of the
                // line, and the pig takes the event's next result position.
                if (sim.moveComp.ActualCollision.Right > this.associatedEvent.destinationX - 10)
                {
                    this.finished = true;
                    this.associatedEvent.SetResult(sim as ScriptSim_Animal, this.associatedEvent.GetResultPosition());
                    sim.ClearDestination();
                }

                stamina--;
                if (stamina <= 0)
                {
                    // Values 4 to 9 pass, so there is a 60% chance to slow to -0.3 for 10 to 29
                    // updates; otherwise the pig sprints at 0.5 for 5 to 19 updates.
                    if (BaseGame.randgenerator.Next(10) > 3)
                    {
                        sim.moveComp.SpeedBoost = -0.3f;
                        stamina = BaseGame.randgenerator.Next(10, 30);
                    }
                    else
                    {
                        sim.moveComp.SpeedBoost = 0.5f;
                        stamina = BaseGame.randgenerator.Next(5, 20);
                    }

                    // This is checked only when stamina runs out, with a 1 in 500 chance each
                    // time. The pig then stops for good and records result 0.
                    if (BaseGame.randgenerator.Next(500) == 1)
                    {
                        this.finished = true;
                        sim.AnimComp.TrySettingTempState(AnimationState.RIGHT_BARK, false);
                        sim.AnimComp.HoldLastFrame = true;
                        this.associatedEvent.SetResult(sim as ScriptSim_Animal, 0);
                        sim.ClearDestination();
                    }
                }
                    
            }
        }

    }
}
