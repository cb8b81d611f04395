/*
 * Keeps a guard sim posted at a work point. Update claims a point through FindWorkPoint and walks
 * there. Once standing on it, the sim works, sometimes speaks a GATE line to a nearby player, and
 * looks around on a countdown. InternalCleanup releases the point and ends the working state.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_Gate : SimOrder
    {
        private ScriptObject_LevelMarker workPoint;
        private int lookCounter = 50;
        private ScriptSim_NPC nPC;

        public override string ToString()
        {
            return "Gate Patrol";
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.GATE;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            nPC = sim as ScriptSim_NPC;
        }
        public override void Update()
        {
            if (workPoint == null)
            {
                workPoint = GameStatePlayGame.FindWorkPoint(sim);
                if (workPoint != null)
                {
                    workPoint.Occupy(sim);
                }
            }
            else
            { 
                if (workPoint.Location.Intersects(sim.moveComp.Location))
                {

                    if (!sim.Working)
                    {
                        sim.Working = true;

                    }

                    // Next(800) == 1 gives a 1 in 800 chance per update, while the player is
                    // within 300 and nothing is being said.
                    if (sim.IsPlayerVisible(300) && sim.talkComponent.HasNoDialogue() && BaseGame.randgenerator.Next(800) == 1)
                    {
                        sim.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("GATE", sim), 2);
                    }
                    // Look-around cycle: from 0 down to -40 the sim faces right, and from -41 to
                    // -80 it faces left. Below -80 it faces down and the counter restarts at 200
                    // to 499, so it keeps facing down until the counter falls to 0 again.
                    lookCounter--;
                    if (lookCounter <= 0)
                    {
                        if (lookCounter < -80)
                        {

                            sim.moveComp.FacingDirection = new Vector2(0, 1);
                            lookCounter = BaseGame.randgenerator.Next(200, 500);
                        }
                        else if (lookCounter < -40)
                        {
                            sim.moveComp.FacingDirection = new Vector2(-1, 0);
                        }
                        else
                        {
                            sim.moveComp.FacingDirection = new Vector2(1, 0);
                        }
                        
                    }
                }
                else
                {
                    sim.Move(workPoint.Location.Center);
                }
            }
        }

        protected override void InternalCleanup()
        {
            if (workPoint != null)
            {
                workPoint.Occupy(null);
                workPoint = null;
            }

            sim.Working = false;
        }
    }
}
