/*
 * Provides the two states of a conversation order between a controller sim and a partner. The
 * moving state waits until the sim reaches its destination, then switches to the talking state. If
 * it runs out of travel time, it ends the conversation through whichever order is the controller.
 * In the talking state each sim turns toward its partner and ends the talk once the partner's top
 * order is no longer a conversation. Only the controller reads the shared ConversationLines,
 * alternating speakers and timing each line by its dialogue length plus a balance delay.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class ConversationMovingState : SimpleSimOrderStateBase
    {
        internal SimOrder_Conversation _conversation;
        /// <summary>
        /// Travel time left, in milliseconds, which is reduced by the frame's elapsed time.
        /// </summary>
        protected float _maxTravelTime = 10000; // 10 seconds

        public ConversationMovingState(ScriptSimBase sim, SimOrder order)
            : base(sim, order, "Moving")
        {
            _conversation = order as SimOrder_Conversation;          
        }

        public override void Update(GameTime gameTime)
        {
            if (Sim.HasReachedDestination() == false)
            {
                _maxTravelTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_maxTravelTime < 0)
                {
                    // Ending always goes through the controller: the non-controller ends the
                    // conversation through its Partner.
                    if (_conversation.IsController)
                    {
                        _conversation.EndConversation();
                    }
                    else
                    {
                        _conversation.Partner.EndConversation();
                    }
                }
                    
            }
            else
                Parent.SetState<ConversationTalkingState>();
        }
    }

    public class ConversationTalkingState : SimpleSimOrderStateBase
    {
        internal SimOrder_Conversation _conversation;
        protected float _nextLineTimer = 0;
        protected bool _controllerTurn = true;

        public ConversationTalkingState(ScriptSimBase sim, SimOrder order)
            : base(sim, order, "Talking")
        {
            _conversation = order as SimOrder_Conversation;
        }

        public override void Update(GameTime gameTime)
        {           
            Sim.moveComp.TurnToFaceObject(_conversation.PartnerSim.moveComp.Centre);

            // If partner has left
            if(_conversation.PartnerSim.BrainOrders.IsTop<SimOrder_Conversation>() == false)
            {
                if (_conversation.IsController)
                {
                    _conversation.EndConversation();
                }
                else
                {
                    _conversation.Partner.EndConversation();
                }                
            }

            // Only the controller advances the lines. A null gameTime skips line timing, although
            // the partner check above has already run.
            if (gameTime == null || !this._conversation.IsController)
            {
                return;
            }
            _nextLineTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // The timer starts at 0, so the first line is spoken on the first talking update.
            if (_nextLineTimer <= 0)
            {
                // Lines are taken from the front of the shared list, which needs at least one line
                // left at this point.
                string line = this._conversation.ConversationLines[0];                
                this._conversation.ConversationLines.RemoveAt(0);
               
                float lineDuration;
                if (_controllerTurn)
                {
                    // AddDialogue's return value is converted from seconds to milliseconds. For
                    // example, 1.5 becomes 1500 ms before NPCConversationLineTimer is added.
                    lineDuration = (float)Sim.talkComponent.AddDialogue(line, 2.0) * 1000f;
                }
                else
                {
                    lineDuration = (float)_conversation.PartnerSim.talkComponent.AddDialogue(line, 2.0) * 1000f;
                }
                
                // Once the last line has been handed out, the conversation ends straight away,
                // without waiting for that line's duration.
                if (this._conversation.ConversationLines.Count <= 0)
                {
                    this._conversation.EndConversation();
                    return;
                }
                this._nextLineTimer = lineDuration + GameStatePlayGame.balance.NPCConversationLineTimer;

                _controllerTurn = !_controllerTurn;                
            }
        }        
    }
}
