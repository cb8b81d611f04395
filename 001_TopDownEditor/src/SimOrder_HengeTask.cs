/*
 * Runs the lantern-focusing task at the henge. The NPC is pinned in place facing the player and
 * opens with "Day9Intro". It then gives the player a lantern if they have none, and shows hints
 * chosen from the lantern and focus-point checks. It also watches for the lantern to be aimed at
 * the henge stone while the player stands on the focus point. A countdown that runs faster while
 * the focus is held leads to the "Day9Wrapup" conversation and a final state that does nothing.
 * waitCounter is shared by the hint timing and the follow-up countdown.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SimOrder_HengeTask : SimOrder
    {
         public enum HengeTaskState
        {
            WAITING_TO_TALK,
            WAITING_TO_FOCUS_LIGHT,
            FOCUS_LIGHT_FOLLOWUP,
            WRAP_UP
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.HENGE_TASK;
        }

        /// <summary>
        /// Defaults to WAITING_TO_TALK.
        /// </summary>
        HengeTaskState hengeTaskState;
        /// <summary>
        /// Looked up once, in WAITING_TO_FOCUS_LIGHT, and kept after that. FOCUS_LIGHT_FOLLOWUP
        /// depends on it being set, and it always is, because that state is reached only after the
        /// lookup succeeds.
        /// </summary>
        InteractableObject hengeStone;

        /// <summary>
        /// Counted down once per Update. It is reset to 120 after the intro and to 360 when the
        /// focus first succeeds.
        /// </summary>
        int waitCounter = 60;

        public override void Update()
        {

            // Set force position
            sim.moveComp.SetPosition(4071, 5916);

            
            sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);

            sim.ClearDestination();
            sim.moveComp.ClearRoute();

            switch (hengeTaskState)
            {
                case HengeTaskState.WAITING_TO_TALK:
                    if (!sim.IsPlayerVisible(100))
                    {
                        break;
                    }
                    GameStatePlayGame.player.MovementComp.TurnToFaceObject(sim.moveComp.Centre);
                    GameStatePlayGame.player.TalkToPlayer(sim, "Day9Intro");
                    waitCounter = 120; // 2 secs to start timing to check player isnt carrying lantern out
                    hengeTaskState = HengeTaskState.WAITING_TO_FOCUS_LIGHT;
                    break;
                case HengeTaskState.WAITING_TO_FOCUS_LIGHT:

                    // This check runs on every frame of this state, so the player is handed a
                    // lantern again whenever the inventory count is zero during free movement.
                    if (GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Lantern) == 0 && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        GameStatePlayGame.player.PickupTool(23, 1); // 23 = Lantern
                        sim.talkComponent.OverrideDialogue(TextManager.Get("LucyArrowsGivingLantern"), 2);
                    }

                    waitCounter--;
                    // The counter keeps falling below zero once it expires. After that, a new hint
                    // is picked each time the previous dialogue has ended. Lantern off takes
                    // priority, then being off the focus point, and otherwise the focus reminder.
                    if (waitCounter <= 0 && sim.talkComponent.HasNoDialogue()) // New dialogue on new text
                    {
                        if (!GameStatePlayGame.player.HasLanternOn())
                        {
                            sim.talkComponent.OverrideDialogue(TextManager.Get("LucyArrowsTurnOnLantern"), 2);
                        }
                        else if (!InteractableObject.OnFocusPoint)
                        {
                            sim.talkComponent.OverrideDialogue(TextManager.Get("LucyArrowsStandInCircle"), 2);
                        }
                        else
                        {
                            sim.talkComponent.OverrideDialogue(TextManager.Get("LucyArrowsFocusLantern"), 2);
                        }

                    }



                    // On the frame the stone is first looked up, the break skips the focus check.
                    // If the lookup fails, it is retried on the next frame.
                    if (hengeStone == null)
                    {
                        hengeStone = GameStatePlayGame.FindInteractableOfType(InteractType.HengeStone, false);
                        break;
                    }

                    
                    // All three conditions must hold on the same frame: the lantern is on, the
                    // stone is on screen, and the lantern is aimed at the stone's centre while the
                    // player stands on the focus point.
                    if ( GameStatePlayGame.player.HasLanternOn() && hengeStone.IsOnScreen())
                    {
                        if ( GameStatePlayGame.player.IsLanternFocusedAtPoint(hengeStone.Location.Center.ToVector2()) && InteractableObject.OnFocusPoint)
                        {
                            waitCounter = 360;
                            hengeTaskState = HengeTaskState.FOCUS_LIGHT_FOLLOWUP;
                        }
                    }
                    break;

                case HengeTaskState.FOCUS_LIGHT_FOLLOWUP:
                    // While the focus is held, each frame takes two off the counter; otherwise it
                    // takes one. From 360, that is 180 frames of steady focus, or 360 frames
                    // without it.
                    if (GameStatePlayGame.player.HasLanternOn() && hengeStone.IsOnScreen())
                    {
                        if (GameStatePlayGame.player.IsLanternFocusedAtPoint(hengeStone.Location.Center.ToVector2()) && InteractableObject.OnFocusPoint)
                        {
                            waitCounter--;
                        }
                    }
                    waitCounter--;
                    if (waitCounter <= 0)
                    {
                        // Moving straight to WRAP_UP means the wrap-up conversation starts only
                        // once.
                        GameStatePlayGame.player.TalkToPlayer(sim, "Day9Wrapup");
                        hengeTaskState = HengeTaskState.WRAP_UP;
                    }


                    break;

                    case HengeTaskState.WRAP_UP:
                        // Do nothing
                    break;
            }
       }

        /// <summary>
        /// Reports "Idle" whatever the current state is.
        /// </summary>
        public override string ToString()
        {
            return "Idle";
        }
    }
}
