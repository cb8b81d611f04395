/*
 * Drives the talking phase of an NPC–animal interaction. Both sides face each other on every
 * update. The controller's side takes lines from the front of the shared list one at a time,
 * switching which sim speaks. The interaction ends when the lines run out or when the partner's
 * top order is no longer a conversation.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;
using System;
using System.Linq;

namespace TopDownEditor
{
    public class InteractAnimalInteractionState : SimpleSimOrderStateBase
    {
        protected SimOrder_InteractAnimal _interact;
        /// <summary>
        /// Milliseconds until the next line. Starting at zero makes the first line play on the
        /// first controller update.
        /// </summary>
        protected float _nextLineTimer = 0;

        /// <summary>
        /// True when the controller speaks next; it flips after each line except the last.
        /// </summary>
        protected bool _controllerTurn = true;
        


        public InteractAnimalInteractionState(ScriptSimBase sim, SimOrder order) : base(sim, order, "Interaction")
        {
            _interact = order as SimOrder_InteractAnimal;
        }

        public override void Update(GameTime gameTime)
        {
            Sim.moveComp.TurnToFaceObject(_interact.PartnerSim.moveComp.Centre);


            if (!_interact.PartnerSim.BrainOrders.IsTop<SimOrder_Conversation>())
            {
                if (_interact.IsController)
                {
                    _interact.EndInteraction();
                }
                else
                {
                    _interact.Partner.EndInteraction();
                }
            }

            // Only the controller advances lines, so the animal's copy of this state just keeps
            // facing its partner.
            if (GameStatePlayGame.GameTime == null || !_interact.IsController)
                return;

            _nextLineTimer -= (float)GameStatePlayGame.GameTime.ElapsedGameTime.TotalMilliseconds;

            if(_nextLineTimer <= 0)
            {
                //say current line
                float displayTime = 0;
                string nextLine = _interact.InteractionLines[0];
                _interact.InteractionLines.RemoveAt(0);

                if (_controllerTurn)
                {
                    // AddDialogue's result is multiplied by 1000 to get milliseconds, so 3 becomes
                    // 3000. NPCConversationLineTimer is then added as a gap before the next line.
                    displayTime = (float)Sim.talkComponent.AddDialogue(nextLine, 2) * 1000;
                }
                else
                {
                    displayTime = (float)_interact.PartnerSim.talkComponent.AddDialogue(nextLine, 2) * 1000;
                }

                if (_interact.InteractionLines.Count <= 0)
                {
                    //end the interaction
                    _interact.EndInteraction();
                }
                else
                {
                    _nextLineTimer = displayTime + GameStatePlayGame.balance.NPCConversationLineTimer;
                    _controllerTurn = !_controllerTurn;
                }

            }

        }
    }
}
