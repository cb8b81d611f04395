/*
 * Runs an NPC's date with the player as a brain order. Before the meeting, the NPC walks to the
 * date location, or is placed there if it is on another level; when the player comes into view it
 * greets them and starts following. After the meeting, the current date step decides on each
 * update whether following continues, finished steps are replaced by the next, and the date
 * completes once no step remains. The date is cancelled when the task is missing, expires before
 * the meeting, or time of day reaches zero, and HandleCommand ends a met date badly.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    class SimOrder_Date : SimOrder
    {

        /// <summary>
        /// FAST_CATCHUP, MEDIUM_CATCHUP and CATCHUP_END are the radii of the red, orange and green
        /// follow debug circles drawn around the sim.
        /// </summary>
        public static int FAST_CATCHUP = 200;
        public static int MEDIUM_CATCHUP = 60;
        public static int CATCHUP_END = 30;
        public static int NORMAL_FOLLOW_SPEED = 100;
        public static int CATCHUP_FOLLOW_SPEED = 100;
        public static int FAST_CATCHUP_FOLLOW_SPEED = 150;

        /// <summary>
        /// Set once the player has been spotted at the meeting point. It switches Update from the
        /// meeting branch to the date-step branch and changes the level reported by
        /// GetLevelForOrder.
        /// </summary>
        private bool HasMet = false;
        private ScriptSim_NPC nPC;
        private DateTask dateTask;

        public override void Init(ScriptSimBase sim, object inObject)
        {
            nPC = (sim as ScriptSim_NPC);
            // Looked up by the sim's unique id; a null task makes the first Update remove this
            // order.
            dateTask = GameStatePlayGame.player.ptm.GetDateTask(sim.UniqueID);
            base.Init(sim, inObject);

            // The state machine is created empty, and StartFollowing queues the follow state into
            // it.
            StateMachine = new SimpleStateMachine(true);
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        /// <summary>
        /// Before the meeting, the order belongs to the level where the date starts. Afterwards it
        /// reports whatever map is current, so the NPC stays with the player.
        /// </summary>
        internal override int GetLevelForOrder()
        {
            if (!HasMet && dateTask != null)
                return dateTask.LevelToMeet;
            else
                return GameStatePlayGame.GetCurrentMapID();
        }

        public override string ToString()
        {
            return "Date";
        }

        /// <summary>
        /// Clears the NPC's script, and drops the follow instruction only if the date got as far as
        /// the meeting. It then lets the player stop the sim again.
        /// </summary>
        protected override void InternalCleanup()
        {
            base.InternalCleanup();

            sim.ClearScript();

            if(HasMet)
                if (sim.Personality.ToldToFollow)
                    sim.Personality.ToldToFollow = false;

            sim.SetStopByPlayerTarget(true);
        }

        internal override void Draw(MonoProtoFramework.BaseGame game)
        {
            base.Draw(game);

            if (dateTask != null && dateTask.CurrentDateStep != null)
            {
                dateTask.CurrentDateStep.Draw(game);
            }

            // Debug overlay showing the catch-up rings, the live move speeds, and a 32-by-32
            // marker centred on the player's centre plus the follow point's offset.
            if (GameStatePlayGame.DrawFollowDebug)
            {
                game.DrawCircle(sim.moveComp.ActualCollision.Center.ToVector2(), FAST_CATCHUP, Color.Red, 2);
                game.DrawCircle(sim.moveComp.ActualCollision.Center.ToVector2(), MEDIUM_CATCHUP, Color.Orange, 2);
                game.DrawCircle(sim.moveComp.ActualCollision.Center.ToVector2(), CATCHUP_END, Color.Green, 2);
                game.DrawString(string.Format("Movespeed {0} Playerspeed {1}", sim.moveComp.GetNPCActualMoveSpeed(), GameStatePlayGame.player.GetMoveSpeed()),
                    new Vector2(sim.moveComp.Location.X + 10, sim.moveComp.Location.Y + 10), Color.White);
                if (IsFollowing())
                {
                    SimOrderState_FollowPlayer fp = StateMachine.GetState<SimOrderState_FollowPlayer>();
                    FollowPoint ptr = fp.GetFollowPoint();
                    if (ptr != null)
                        game.DrawColoredRectangle(new Rectangle(
                        (int)GameStatePlayGame.player.MovementComp.Centre.X + ptr.RelativeOffset.X - 16,
                        (int)GameStatePlayGame.player.MovementComp.Centre.Y + ptr.RelativeOffset.Y - 16,
                        32,
                        32), Color.Green);
                }
            }

        }
        /// <summary>
        /// Replaces whatever is queued with a fresh follow-player state. If the machine refuses to
        /// start, the whole order is cancelled.
        /// </summary>
        public void StartFollowing()
        {

            StateMachine.ClearQueue();
            StateMachine.QueueState(new SimOrderState_FollowPlayer(sim, this, true));
            if(!StateMachine.Start())
            {
                Cancel();
            }
        }
        public void StopFollowing()
        {
            StateMachine.Stop();
        }

        public bool IsFollowing()
        {
            return StateMachine.IsCurrentState<SimOrderState_FollowPlayer>();
        }

        /// <summary>
        /// A moving sim still runs the full date logic instead of pausing.
        /// </summary>
        internal override void UpdateWhileMoving()
        {
            this.Update();
        }

        public override void Update()
        {
            // Nothing advances while a UI root is open or waiting to be added, so the meeting
            // checks and step updates pause during menus.
            if (MonoProtoFramework.NewUI.UIManagerBase.Instance.HasCurrentRootOrRootToAdd)
                return;

            // Expiry only cancels the date before the meeting. Once met, only a missing task or
            // time of day zero ends the date here.
            if (dateTask == null || (dateTask.HasExpired() && !HasMet) || GameStatePlayGame.TimeOfDay == 0)
            {
                sim.BrainOrders.RemoveAndCleanup<SimOrder_Date>();
                if (GameStatePlayGame.TimeOfDay == 0)
                {
                    sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("DateTooLate", sim, true), 2);
                    sim.Opinion.AddReaction(OpinionType.SAD, GetDateEndModifier(), false, false);
                }
                GameStatePlayGame.player.ptm.RemoveDate(dateTask);
                return;
            }

            StateMachine.Update(GameStatePlayGame.GameTime);

            //Move NPC to puppet spot
            if (!HasMet)
            {
                // On the meeting level, the sim walks to the spot. Elsewhere it is snapped there
                // on each update, with its route and moved flag cleared, so it is already waiting
                // when the player arrives.
                if (GetLevelForOrder() == GameStatePlayGame.GetCurrentMapID())
                {
                    sim.Move(dateTask.Location);
                }
                else
                {
                    sim.moveComp.SetPosition(dateTask.Location, false);
                    sim.ClearDestination();
                    sim.moveComp.ClearMovedThisFrame();
                }

                // The meeting triggers when the player is visible within 150 units.
                if (sim.IsPlayerVisible(150f, false))
                {
                    if (NewUI.Settings.MainDialogue)
                    {
                        string nextTask = dateTask.GetDialogueForStartTask();
                        TopDownEditor.NewUI.DialogueConversation conversation = 
                            TopDownEditor.NewUI.DialogueConversation.BeginWhenRootsClosed(
                                sim, 
                                NewUI.DialogueConversation.Modes.FullText, 
                                TextManager.GiveMeRandomTextFromGroup("DateArrived", sim, true), 
                                false, 
                                NewUI.DialogueBox.Colors.Neutral
                                );
                        // With the main dialogue UI, the greeting shows first and is replaced by
                        // the first task's text when it ends. The speech bubble shows the task
                        // text at once.
                        conversation.SetEndAction(() => conversation.SetText_FullText(nextTask, true, NewUI.DialogueBox.Colors.Neutral));
                        sim.talkComponent.OverrideDialogue(nextTask, 2);
                    }
                    else
                    {
                        sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("DateArrived", sim, true), 2);
                        sim.talkComponent.AddDialogue(dateTask.GetDialogueForStartTask(), 2);
                    }
                    StartFollowing();
                    dateTask.InProgress = true;
                    HasMet = true;
                }
            }
            else
            {
                nPC.TaskRelated = false;

                //first decide whether they should follow the player
                if (IsFollowing())
                {
                    if (dateTask.CurrentDateStep != null)
                    {
                        if (!dateTask.CurrentDateStep.ShouldFollow())
                        {
                            StopFollowing();
                        }
                    }
                }
                else
                {
                    if (dateTask.CurrentDateStep == null || dateTask.CurrentDateStep.ShouldFollow())
                    {                      
                        StartFollowing();
                    }
                   
                }

                if (dateTask.CurrentDateStep != null)
                {
                    dateTask.CurrentDateStep.Update();

                    // A finished step is replaced by the next one and its start text is shown. In
                    // the dialogue UI this only happens if a next step exists.
                    if (dateTask.CurrentDateStep.Finished)
                    {
                        dateTask.SetNextDateStep();
                        if (dateTask != null)
                            if (NewUI.Settings.MainDialogue)
                            {
                                if (dateTask.CurrentDateStep != null)
                                    NewUI.DialogueConversation.BeginWhenRootsClosed(
                                        sim,
                                        NewUI.DialogueConversation.Modes.FullText, 
                                        dateTask.GetDialogueForStartTask(), 
                                        false,
                                        NewUI.DialogueBox.Colors.Neutral                                        
                                        );
                            }
                            else sim.talkComponent.OverrideDialogue(dateTask.GetDialogueForStartTask(), 2);
                    }
                }
                else
                {
                    // No current step and no next option means the sequence is done. The order is
                    // removed, the NPC reacts happily, and the task is completed and reported.
                    if (dateTask.GetCurrentDateStep() == DateOption.NONE)
                    {
                        sim.BrainOrders.RemoveAndCleanup<SimOrder_Date>();
                        if (NewUI.Settings.MainDialogue)
                            NewUI.DialogueConversation.BeginWhenRootsClosed(
                                sim,
                                NewUI.DialogueConversation.Modes.FullText, 
                                TextManager.GiveMeRandomTextFromGroup("DateEnjoyable", sim, true), 
                                false,
                                NewUI.DialogueBox.Colors.Neutral
                                );
                        else
                            sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("DateEnjoyable", sim, true), 2);
                        sim.Opinion.AddReaction(OpinionType.HAPPY, 1f, false, false);
                        GameStatePlayGame.player.ptm.CompleteTask(dateTask);
                        GameStatePlayGame.player.ptm.OnDateFinished(sim);
                    }
                }
            }
        }

        /// <summary>
        /// The strength of the sad reaction grows with the steps left. With 5 steps in the sequence
        /// and the current step at 2, the result is (5 − 2) × 0.4 = 1.2; with no current step it is
        /// 1.
        /// </summary>
        private float GetDateEndModifier()
        {
            if (dateTask == null || dateTask.CurrentDateStep == null) return 1;
            return (dateTask.DateSequence.Count - dateTask.CurrentDateStep.CurrentStepInDate) * 0.4f;
        }

        /// <summary>
        /// Has no effect before the meeting. After it, the date ends with a bad-ending line, a sad
        /// reaction scaled by the remaining steps, and removal of the task.
        /// </summary>
        internal void HandleCommand()
        {
                if (HasMet)
                {
                    sim.BrainOrders.RemoveAndCleanup<SimOrder_Date>();
                    sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("DateEndingBadly", sim, true), 2);
                    sim.Opinion.AddReaction(OpinionType.SAD, GetDateEndModifier(), false, false);
                    GameStatePlayGame.player.ptm.RemoveDate(dateTask);
                }
        }
    }
}
