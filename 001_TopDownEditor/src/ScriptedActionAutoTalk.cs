/*
 * Storyline action that makes a permanent NPC speak a given text on its own, optionally next to
 * one of two beds chosen by where the player stands. DoStuff finds the NPC and hands it to
 * SetupAutoTalk, which stops normal conversation and pushes an auto-talk order on top of its brain
 * orders. DoStuff then adjusts the returned order for the bed case. SetupAutoTalk is internal and
 * static and takes the NPC and text key directly.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    public class ScriptedActionAutoTalk : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.AUTO_TALK;

        public int PersonID;
        public string TalkID;

        public bool NearBed;

        public ScriptedActionAutoTalk() { }
        public ScriptedActionAutoTalk(string line)
        {
            string[] data = line.Split(':');
            // PersonID is read from the second ':' field and TalkID from the third when present;
            // with only two fields TalkID stays null.
            this.PersonID = UtilityFunctions.ParseInt(data[1]);
            if (data.Length > 2)
                this.TalkID = data[2];
        }
        public ScriptedActionAutoTalk(NPCLookup simID, string talkID)
        {
            this.PersonID = (int)simID;
            this.TalkID = talkID;
        }
        public override void DoStuff(int uid)
        {
            ScriptSim_NPC npc;
            // Nothing happens when PersonID is not in the lookup or the sim found there is not a
            // ScriptSim_NPC.
            if (SimManager.PermanentSimLookup.ContainsKey(PersonID))
                if ((npc = SimManager.PermanentSimLookup[PersonID] as ScriptSim_NPC) != null)
                {
                    SimOrder_AutoTalk order = ScriptedActionAutoTalk.SetupAutoTalk(npc, TalkID);

                    // some final text at the end of the game happens next to sibling bed
                    if (NearBed)
                    {
                        order.Range = 200;
                        Point bedLoc = Point.Zero;
                        // With the player at X 5000 the order targets (4860, 1576); at X 5100 or
                        // more it targets (5270, 1599).
                        if (GameStatePlayGame.player.MovementComp.Location.X < 5100) // player sleeps in left hand bed
                        {
                            bedLoc = new Point(4860, 1576);
                        }
                        else
                        {
                            bedLoc = new Point(5270, 1599);
                        }

                        order.SetOverridePosition(bedLoc);
                        order.WaitForFreeMove = true; // setup the NPC Order properly
                    }

                }
        }
        internal static SimOrder_AutoTalk SetupAutoTalk(ScriptSim_NPC npc, string tag)
        {
            npc.CanConverse = false;
            npc.SetCurrentScriptedBehaviour(ScriptedBehaviours.ScriptedCanTalk, false);
            SimOrder_AutoTalk so = new SimOrder_AutoTalk();
            so.AutoTextKey = tag;
            // The order goes on top of the NPC's brain orders and is returned so the caller can
            // still change its range and position.
            npc.BrainOrders.PushTopOrder(so);
            return so; 
        }

        public override string GetDetails()
        {
            return "AutoTalk " + this.PersonID;
        }

        public override string GetSaveInfo()
        {
            // The save form keeps the person and TalkID, not NearBed.
            return ID + ":" + PersonID + ":" + TalkID;
        }
    }
}
