/*
 * Editor test actor that puts its sim under scripted control at scenario setup and orders it to
 * follow another sim chosen by index. In edit mode its square handle on StartLoc can be dragged
 * with the left mouse button, and the number-pad keys 0 to 3 choose that index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class NavTestActorFollow : NavTestActorBase
    {
        static int HandleSize = 16;
        /// <summary>
        /// Zero-based index into the scenario's sim list. GetDescription shows it one higher, so
        /// NumPad2 gives "Follow sim ID3".
        /// </summary>
        int followID = 0;

        public NavTestActorFollow()
        {
            
        }

        internal override void DrawEditInfo(BaseGame game, bool selected)
        {
            // The handle turns white only while the actor is selected and the cursor is over it;
            // otherwise it stays green.
            game.DrawColoredRectangleScreenRelative(GetStartRect(), selected && GetStartRect().Intersects(BaseGame.MouseRelativePosition) ? Color.White : Color.Green);
        }

        Rectangle GetStartRect()
        {
            // Centres a HandleSize square on StartLoc, so StartLoc (50,50) gives the rectangle
            // (42,42,16,16).
            return new Rectangle(StartLoc - new Point(HandleSize / 2), new Point(HandleSize));
        }

        internal override void EditUpdate()
        {
            // A press that starts inside the handle begins a drag. That frame only records the
            // anchor, because the held branch below sits behind else-if.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                if (GetStartRect().Intersects(BaseGame.MouseRelativePosition))
                {
                    edit = NavTestActorEdit.StartLoc;
                    mouseStart = BaseGame.MouseRelativePosition.Location;
                }
            }
            else if (BaseGame.mouseInput.mouseLeftPressed)
            {
                switch (edit)
                {
                    case NavTestActorEdit.StartLoc:
                        // Moves StartLoc by the cursor's travel since the last frame and then
                        // resets the anchor, so each frame adds only its own delta. With anchor
                        // (100,100) and cursor (104,98), StartLoc shifts by (4,-2).
                        StartLoc += BaseGame.MouseRelativePosition.Location - mouseStart;
                        mouseStart = BaseGame.MouseRelativePosition.Location;
                        break;
                    case NavTestActorEdit.None:
                        break;
                    default:
                        break;
                }
            }
            else
            {
                edit = NavTestActorEdit.None;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.NumPad0))
            {
                followID = 0;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.NumPad1))
            {
                followID = 1;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.NumPad2))
            {
                followID = 2;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.NumPad3))
            {
                followID = 3;
            }

            CommonEditUpdate();
        }

        internal override void SetupSimForScenario(ScriptSimBase sim, List<ScriptSimBase> sims)
        {
            // The base setup runs first. Behaviour is then forced to Scripted before the follow
            // order is pushed as the top brain order.
            base.SetupSimForScenario(sim, sims);
            sim.SetCurrentScriptedBehaviour(ScriptedBehaviours.Scripted, false);
            // No follow order is given if the scenario has fewer than followID + 1 sims, and a sim
            // may be set to follow itself.
            if (followID >= sims.Count)
            {
                return;
            }
            SimOrder_FollowSim simOrder_FollowSim = new SimOrder_FollowSim(sims[followID]);
            sim.BrainOrders.SetTopOrder(simOrder_FollowSim);
        }

        internal override string GetDescription()
        {
            return "Follow sim ID" + (followID + 1);
        }
    }
}
