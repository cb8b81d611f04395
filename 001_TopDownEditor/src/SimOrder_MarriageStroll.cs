/*
 * Escorts an NPC on a date stroll that must happen on the day after its marriage task started.
 * Init looks up the task and a target area, level and hint line for the sim's region, then builds
 * a state machine that holds the follow-player state. On the first Update the NPC says the hint
 * and starts following the player, and it repeats the hint at random intervals. Once the player
 * stands inside the area on the right level, the NPC stops following, walks to the area's centre,
 * reacts once, and the order finishes when the player is back in free-move mode.
 */
using MonoProtoFramework;
using MonoProtoFramework.Entity;
using TopDownEditor.NewUI;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    class SimOrder_MarriageStroll : SimOrder
    {
        /// <summary>
        /// Set on the first Update that gets past the abort checks; it gates the opening hint, the
        /// cleanup of ToldToFollow and HandleCommand.
        /// </summary>
        bool HasMet = false;
        MarriageTask marriageTask;
        ScriptSim_NPC nPC;
        Polygon triggerArea;
        DrawablePolygon drawablePolygon;
        string hint;
        /// <summary>
        /// Ensures the arrival reaction and ADORING opinion are given only once.
        /// </summary>
        bool sayThing = false;

        /// <summary>
        /// Filled by DatePlaceManager in Init; -1 makes Update abort the order.
        /// </summary>
        public int AssociatedLevel = -1;
        /// <summary>
        /// Updates left before the hint is repeated; the first repeat comes after 1000 updates,
        /// later ones after a random 1000 to 2999.
        /// </summary>
        private int patienceCounter = 1000;

        /// <summary>
        /// The task gets the same hint and level the order uses, so both stay in step; a missing
        /// task is left for Update to handle by aborting.
        /// </summary>
        public override void Init(ScriptSimBase sim, object inObject)
        {
            nPC = sim as ScriptSim_NPC;
            marriageTask = GameStatePlayGame.player.ptm.GetMarriageTask(sim.UniqueID);            
            triggerArea = DatePlaceManager.GetLocationForRegion((RegionRep)sim.GetAssociatedRegion(), out AssociatedLevel, out hint);
            if (marriageTask != null)
            {
                marriageTask.Hint = hint;
                marriageTask.LevelToMeet = AssociatedLevel;
            }
            base.Init(sim, inObject);
            // Created after base.Init; StartFollowing queues states on this machine.
            StateMachine = new SimpleStateMachine(true);
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        internal override int GetLevelForOrder()
        {
            return GameStatePlayGame.GetCurrentMapID();
        }


        /// <summary>
        /// The three catchup values are drawn here as radii in pixels around the NPC when follow
        /// debugging is on.
        /// </summary>
        public static int FAST_CATCHUP = 200;
        public static int MEDIUM_CATCHUP = 60;
        public static int CATCHUP_END = 30;
        public static int NORMAL_FOLLOW_SPEED = 100;
        public static int CATCHUP_FOLLOW_SPEED = 100;
        public static int FAST_CATCHUP_FOLLOW_SPEED = 150;

        public override string ToString()
        {
            return ("MarriageStroll");
        }

        /// <summary>
        /// Releases the player-follow settings that Update changed: ToldToFollow is reset only once
        /// the pair has met, and stop-by-player is turned back on after Update switched it off on
        /// arrival.
        /// </summary>
        protected override void InternalCleanup()
        {
            base.InternalCleanup();
            sim.ClearScript();
            if (HasMet && sim.Personality.ToldToFollow)
            {
                sim.Personality.ToldToFollow = false;
            }

            sim.SetStopByPlayerTarget(true);
        }


        /// <summary>
        /// Debug overlays only: the trigger area's bounds, the catchup radii, current speeds, and a
        /// 32 by 32 square centred on the player's centre plus the follow point's offset.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            base.Draw(game);

            if (GameStatePlayGame.DrawDebug)
            {
                game.DrawColoredRectangle(triggerArea.Bounds, Color.Red * 0.5f);
                game.DrawRectOutline(Color.Green, triggerArea.Bounds, 1);
            }
 
            if (GameStatePlayGame.DrawFollowDebug)
            {
                game.DrawCircle(sim.moveComp.ActualCollision.Center.ToVector2(), FAST_CATCHUP, Color.Red, 2);
                game.DrawCircle(sim.moveComp.ActualCollision.Center.ToVector2(), MEDIUM_CATCHUP, Color.Orange, 2);
                game.DrawCircle(sim.moveComp.ActualCollision.Center.ToVector2(), CATCHUP_END, Color.Green, 2);
                game.DrawString("Movespeed " + sim.moveComp.GetNPCActualMoveSpeed() + " Playerspeed " + GameStatePlayGame.player.GetMoveSpeed(), new Vector2(sim.moveComp.Location.X + 10, sim.moveComp.Location.Y + 10), Color.White);

                if (IsFollowing())
                {
                    SimOrderState_FollowPlayer order = this.StateMachine.GetState<SimOrderState_FollowPlayer>();

                    FollowPoint follow = order.GetFollowPoint();

                    if (follow != null)
                    {
                        game.DrawColoredRectangle(new Rectangle((int)GameStatePlayGame.player.MovementComp.Centre.X + follow.RelativeOffset.X - 16, (int)GameStatePlayGame.player.MovementComp.Centre.Y + follow.RelativeOffset.Y - 16, 32, 32), Color.Green);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any queued states with a single follow-player state; if the machine cannot
        /// start, the whole order is cancelled.
        /// </summary>
        public void StartFollowing()
        {
            StateMachine.ClearQueue();
            StateMachine.QueueState(new SimOrderState_FollowPlayer(sim, this, true));
            if (!StateMachine.Start())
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

        internal override void UpdateWhileMoving()
        {
            Update();
        }

        /// <summary>
        /// Runs every frame and also while the sim is moving, through UpdateWhileMoving.
        /// </summary>
        public override void Update()
        {
            // The dotted outline is built lazily, the first time the area is on screen, and then
            // updated each frame it stays visible.
            if (triggerArea.Bounds.Intersects(BaseGame.CameraWindowRect))
            {
                if (drawablePolygon == null)
                {
                    drawablePolygon = new DrawablePolygon(triggerArea, 24, 1, 40, "dot");
                }
                drawablePolygon.Update(true);
            }
            // Abort unless the task exists, has not expired and today is exactly StartDay + 1; for
            // example a task started on day 5 strolls only on day 6.
            if (marriageTask == null || marriageTask.HasExpired() || GameStatePlayGame.CURRENT_DAY != marriageTask.StartDay + 1 || AssociatedLevel == -1)
            {
                sim.BrainOrders.RemoveAndCleanup<SimOrder_MarriageStroll>();
                // The too-late line and SAD reaction are given only when the abort happens with
                // TimeOfDay at 0; on other hours the order is removed silently.
                if (GameStatePlayGame.TimeOfDay == 0)
                {
                    if (Settings.MainDialogue)
                    {
                        DialogueConversation.BeginWhenRootsClosed(sim, DialogueConversation.Modes.FullText, TextManager.GiveMeRandomTextFromGroup("MarriageStrollTooLate", sim, true));
                    }
                    else
                    {
                        sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("MarriageStrollTooLate", sim, true), 2);
                    }
                    sim.Opinion.AddReaction(OpinionType.SAD, 1f, false, false);
                }
                return;
            }

            // The state machine is updated before StartFollowing on the first pass, so following
            // begins from the next frame.
            StateMachine.Update(GameStatePlayGame.GameTime);

            if (!HasMet)
            {
                if (Settings.MainDialogue)
                {
                    DialogueConversation.BeginWhenRootsClosed(sim, DialogueConversation.Modes.FullText, TextManager.GiveMeRandomTextFromGroup(hint, sim, true));
                }
                else
                {
                    sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup(hint, sim, true), 2);
                }
                StartFollowing();
                HasMet = true;
            }

            nPC.TaskRelated = false;
            patienceCounter--;
            if (patienceCounter <= 0)
            {
                // With no hint text the player gets a red banner naming the target level instead
                // of a spoken line.
                if (string.IsNullOrEmpty(hint))
                {
                    BaseGame.AddBanner("We need to get to <HINT NOT FOUND> in " + GameStatePlayGame.Overview.MapLookup[AssociatedLevel].LevelName, Color.Red);
                }
                else
                {
                    sim.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup(hint, sim, true), 2.0);
                }
                patienceCounter = BaseGame.randgenerator.Next(1000, 3000);
            }

            // IsInRightLevel treats -1 as any level, and IsRightLocation tests the player's
            // collision box, not the NPC's, against the area.
            if (IsInRightLevel() && IsRightLocation())
            {
                StopFollowing();
                // Turned off while the NPC walks to the centre and turned back on once it arrives;
                // cleanup also restores it.
                sim.SetStopByPlayerTarget(false);
                if (AssociatedLevel != -1)
                {

                    sim.Move(triggerArea.Center.X, triggerArea.Center.Y, SimMovementPathingType.Pathfinding);

                    if (sim.HasReachedDestination())
                    {
                        sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);
                        if (!sayThing)
                        {
                            // some NPC conversation
                            if (Settings.MainDialogue)
                            {
                                DialogueConversation.BeginWhenRootsClosed(sim, DialogueConversation.Modes.Single, "VisitPlaceReaction");
                            }
                            else
                            {
                                GameStatePlayGame.player.TalkToPlayer(sim, "VisitPlaceReaction");
                            }
                            sim.Opinion.AddReaction(OpinionType.ADORING, 1f, false, false, 1);
                            sayThing = true;
                        }
                        sim.SetStopByPlayerTarget(true);
                    }
                }

                // Completion waits for the reaction to have been given and for the player to be in
                // FreeMove mode, then advances the task one step.
                if (sayThing && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                {
                    marriageTask.CurrentStep++;
                    sim.BrainOrders.RemoveAndCleanup<SimOrder_MarriageStroll>();
                    DialogueConversation.BeginWhenRootsClosed(sim, DialogueConversation.Modes.FullText, TextManager.Get("SimMarriageStrollComplete"));
                }
            }

        }

        bool IsRightLocation()
        {
            return triggerArea.IntersectsSmallerRect(GameStatePlayGame.player.MovementComp.ActualCollision);
        }

        protected bool IsInRightLevel()
        {
            return AssociatedLevel == -1 || GameStatePlayGame.GetCurrentMapID() == AssociatedLevel;
        }
        /// <summary>
        /// Ends the stroll badly only after the pair has met: the order is removed, the NPC is
        /// saddened and the marriage task is dropped. Before meeting, the call does nothing.
        /// </summary>
        internal void HandleCommand()
        {
            if (HasMet)
            {
                sim.BrainOrders.RemoveAndCleanup<SimOrder_MarriageStroll>();
                sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("MarriageTaskEndingBadly", sim, true), 2);
                sim.Opinion.AddReaction(OpinionType.SAD, 1f, false, false);
                GameStatePlayGame.player.ptm.RemoveMarriage(marriageTask);
            }
        }
    }
}
