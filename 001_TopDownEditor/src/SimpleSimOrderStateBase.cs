/*
 * Base for states queued on a sim order's state machine; it holds the sim and its order, and ends
 * the order when the last state finishes or is cancelled.
 */
using MonoProtoFramework.Entity;
using System;

namespace TopDownEditor
{
    public class SimpleSimOrderStateBase : SimpleStateBase 
    {
        protected ScriptSimBase Sim;
        protected SimOrder Order;
        public Func<bool> EndCondition;

        public SimpleSimOrderStateBase(ScriptSimBase sim, SimOrder order, string name) : base(name)
        {
            Sim = sim;
            Order = order;
        }

        public override bool CheckEndCondition()
        {
            // With no EndCondition the state never ends by itself; when the condition holds it
            // advances and returns true.
            if (EndCondition == null)
                return false;

            if (!EndCondition())
                return false;

            GoToNextState();
            return true;
        }

        public virtual bool GoToNextState()
        {
            // More than one state in the parent's list means another follows; otherwise this state
            // ends, and if the parent ends when empty, the order is removed and the scripted
            // behaviour cleared.
            if (Parent.StateList.Count > 1)
            {
                Parent.GoToNextState();
                return true;
            }
            else
            {
                End();

                if (Parent.EndWhenQueueEmpty)
                {
                    Sim.BrainOrders.RemoveAndCleanup(Order);
                    Sim.SetScriptedBehaviour(null);
                }

                return false;
            }
        }

        public virtual void Cancel()
        {
            End();
            // Unlike running out of states, cancelling always removes the order.
            Sim.BrainOrders.RemoveAndCleanup(Order);
            Sim.SetScriptedBehaviour(null);
        }

        public virtual string ToString()
        {
            return "OrderState " + Name + " " + GetType().Name;
        }
    }
}
