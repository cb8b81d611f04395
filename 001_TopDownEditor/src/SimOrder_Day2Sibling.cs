/*
 * Holds the sibling in place on day 2 and gives the Day2 talk once the player is free and within
 * 150. It then switches the player to the bubble-prompt mode and keeps re-adding the prompt until
 * the player is free again. At that point the order removes itself and queues the Day2Followup
 * lines.
 */
namespace TopDownEditor
{
    class SimOrder_Day2Sibling : SimOrder
    {
        /// <summary>
        /// Set when the Day2 talk starts. After that, each call either finishes the order or
        /// re-adds the prompt bubble.
        /// </summary>
        bool saidThing;
        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {
            // The standing spot depends on the player's X, with 5100 as the divide; the sibling
            // faces -X in both cases.
            if (GameStatePlayGame.player.MovementComp.Location.X < 5100)
            {
                sim.moveComp.SetPosition(4860, 1576, false, true);
            }
            else
            {
                sim.moveComp.SetPosition(5270, 1599, false, true);
            }
            sim.moveComp.FacingDirection = new Microsoft.Xna.Framework.Vector2(-1, 0);
            sim.ClearDestination();
            sim.moveComp.ClearRoute();

            if (!saidThing && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove) && sim.IsPlayerVisible(150))
            {
                GameStatePlayGame.player.TalkToPlayer(sim, "Day2", true, false, true,false, TopDownEditor.NewUI.DialogueBox.Colors.Neutral);
                // This switch takes the player out of FreeMove, which the finishing branch below
                // waits on.
                GameStatePlayGame.player.SetPlayerMode(PlayerMode.BubbleHelpToContinue);
                saidThing = true;
            }

            if (saidThing)
            {
                if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                {
                    sim.ClearScript();
                    sim.BrainOrders.RemoveAndCleanup<SimOrder_Day2Sibling>();
                    sim.talkComponent.ClearDialogue();
                    sim.saveData.simChatData.AddWholeGroupToSay("Day2Followup", true, TextContextType.General);
                }
                else
                {
                    // aggresively make sure this keeps going
                    sim.talkComponent.AddDialogue(TextManager.Get("Day2BubblePrompt"), 2);
                }
            }
        }
    }
}
