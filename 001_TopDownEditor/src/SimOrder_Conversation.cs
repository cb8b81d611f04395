/*
 * Runs a two-sim chat as a pair of orders, one on each sim's order stack, with the controller
 * instance doing the shared work. GetConversationSubjects picks topics from the weather and world
 * events and wraps them in a greeting and a farewell. The controller's SetPartner turns those
 * topics into text lines, calls the chat off when either sim's top order is following the player
 * or a date or no lines are found, and assigns both standing spots. Each instance then steps its
 * own state machine from moving to talking, and EndConversation on the controller logs the end and
 * restores both sims' earlier orders.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Entity;
using TopDownEditor;
using TopDownEditor.Weather;

namespace TopDownEditor
{
    internal class SimOrder_Conversation : SimOrder
    {
        protected static Random _rng = new Random();

        /// <summary>
        /// Point this sim walks to before talking; the controller writes it on both instances
        /// inside SetPartner, and Init copies it into the sim's destination.
        /// </summary>
        internal Point StopDestination;
        /// <summary>
        /// Only the controller builds ConversationLines, picks standing spots, and logs and cancels
        /// in EndConversation; on the other side ConversationLines stays null.
        /// </summary>
        internal bool IsController;
        internal SimOrder_Conversation Partner;
        internal ScriptSimBase PartnerSim;
        internal List<string> ConversationLines;
        internal int LineCount = 1;

        /// <summary>
        /// Controlled by the GameStatePlayGame. If there's a "global cooldown" on conversations, this should be 0
        /// when it's not there, and above 0 when it's on.
        /// </summary>
        internal static float GlobalCooldownBaseTime = 120 * 1000f; //in miliseconds
        internal static float GlobalCooldownTimer = 0f;

        protected List<NPCConversationSubject> _subjects;

        /// <summary>
        /// Whatever was on top of the owner's order stack when this order was constructed; Cancel
        /// puts it back.
        /// </summary>
        public SimOrder PreviousOrder;

        public override SimActivity GetActivity() => SimActivity.NONE;

        /// <summary>
        /// PreviousOrder is read here, so it captures the top order at construction time; starting
        /// in the moving state makes the sims reach their spots before any talking.
        /// </summary>
        public SimOrder_Conversation(ScriptSimBase owner, bool controller, List<NPCConversationSubject> subjects)
        {
            CanInterrupt = false;
            this.sim = owner;
            this.IsController = controller;
            this._subjects = subjects;
            
            this.PreviousOrder = this.sim.BrainOrders.GetTop();

            StateMachine = new SimpleStateMachine(true);
            StateMachine.RegisterState(new ConversationMovingState(owner, this));
            StateMachine.RegisterState(new ConversationTalkingState(owner, this));


            StateMachine.Start<ConversationMovingState>();
        }

        /// <summary>
        /// Only acts while still moving: a failed route on this side stops both sims and moves both
        /// orders to talking, so neither waits on a spot it cannot reach. Partner must already be
        /// set by SetPartner.
        /// </summary>
        internal override void UpdateWhileMoving()
        {
            //if FailedRoute, stop both from moving
            if (sim.moveComp.FailedRoute)
            {
                if (StateMachine.CurrentState is ConversationMovingState)
                {
                    Partner.sim.SimStateMachine.StopMovement();
                    Partner.StateMachine.SetState<ConversationTalkingState>();

                    sim.SimStateMachine.StopMovement();
                    StateMachine.SetState<ConversationTalkingState>();
                }
            }
        }

        /// <summary>
        /// Restores this sim's earlier order, then looks up the conversation order on the partner's
        /// stack and restores the partner's earlier order as well; when that lookup yields null,
        /// only this side is restored.
        /// </summary>
        internal override void Cancel()
        {
            CancelAndInsertOrder(PreviousOrder);
            SimOrder_Conversation partnersController = Partner.sim.BrainOrders.Get<SimOrder_Conversation>() as SimOrder_Conversation;
            if (partnersController != null) partnersController.CancelAndInsertOrder(Partner.PreviousOrder);
        }

        /// <summary>
        /// Returns false when the chat is called off, after removing both orders. On the controller
        /// the lines are built first; both instances then store the partner, and the controller
        /// alone chooses where each will stand.
        /// </summary>
        internal bool SetPartner(SimOrder_Conversation partner)
        {
            if(IsController) {
                ConversationLines = new List<string>();
                foreach(NPCConversationSubject subject in _subjects)
                {
                    bool done = false;
                    int iterator = 1;
                    // Probes numbered keys per subject until an index has neither a level-specific
                    // nor an ALL entry. Example: subject Fog on level 3 tries
                    // NPCCONVERSATION_FOG_3_1, else NPCCONVERSATION_FOG_ALL_1, then index 2 and so
                    // on; the fallback is chosen per index, so the two sets can mix.
                    while(!done)
                    {
                        // to check, let's see if there are lines for topics that involve time (level-specific), and
                        // if there aren't, then go to the more general "ALL" category
                        List<Text> lines = TextManager.GetLinesByKey("NPCCONVERSATION_" + (subject.ToString().ToUpper()) + "_" + sim.CurrentLevel.ToString() + "_" + iterator.ToString());
                        if(lines == null)
                        {
                            lines = TextManager.GetLinesByKey("NPCCONVERSATION_" + (subject.ToString().ToUpper()) + "_ALL_" + iterator.ToString());
                        }
                        if(lines != null)
                        {
                            ConversationLines.Add(lines.GetRandomItem());
                        }
                        else
                        {
                            done = true;
                        }
                        iterator++;
                    }
                }
                // The veto tests the current top order of both sims; an empty line list results
                // when no subject has even an index-1 key.
                if (sim.BrainOrders.GetTop() is SimOrder_FollowPlayer
                    || partner.sim.BrainOrders.GetTop() is SimOrder_FollowPlayer
                    || sim.BrainOrders.GetTop() is SimOrder_Date
                    || partner.sim.BrainOrders.GetTop() is SimOrder_Date || ConversationLines.Count <= 0)
                {
                    // Neither of these involved themas follow orders stand still and talk.
                    // If that's the only thig they can talk about, then they talk about nothing, and get removed from order.
                    sim.BrainOrders.RemoveAndCleanup<SimOrder_Conversation>(this);
                    // Each sim's own instance is passed for its removal.
                    partner.sim.BrainOrders.RemoveAndCleanup<SimOrder_Conversation>(partner);
                    return false;
                }
            }
            Partner = partner;
            PartnerSim = partner.sim;

            //1. Find a place to stand
            if(IsController)
            {
                // The controller keeps its own position and the partner's target starts a quarter
                // tile to its right, 16 pixels on a 64-pixel tile. For each surrounding offset, a
                // nonzero result from the collision check of the partner's box toward the current
                // target makes the candidate pp the target: the first always, later ones when
                // Next(0, 10) yields 6 to 9, a 4 in 10 chance.
                Point tilesize = new Point(GameStatePlayGame.currentMap.actualTileSize, GameStatePlayGame.currentMap.actualTileSize);
                Point pos = sim.moveComp.Position.ToPoint();
                Point target = pos + new Point(tilesize.X / 4, 0);
                bool firstDone = false;
                foreach (Point p in GameStatePlayGame.SurroundingCoords)
                {
                    Point pp = pos + p * tilesize;
                    Vector2 correction = Vector2.Zero;
                    Point test = GameStatePlayGame.currentMap.CheckMovementForCollision(partner.sim.moveComp.ActualCollision,
                        (target - partner.sim.moveComp.ActualCollision.Location).ToVector2(), ref correction);
                    if (test != Point.Zero)
                    {
                        if (!firstDone)
                            target = pp;
                        else if (BaseGame.randgenerator.Next(0, 10) > 5)
                            target = pp;
                        firstDone = true;
                    }
                }
                StopDestination = pos;
                partner.StopDestination = target;
            }

            return true;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            sim.Destination = StopDestination;
        }

        internal override int GetLevelForOrder()
        {
            return sim.CurrentLevel;
        }

        public override void Update()
        {
            StateMachine.Update(GameStatePlayGame.GameTime);
        }

        /// <summary>
        /// Does nothing on the non-controller side. Sims missing from PermanentSimLookup are logged
        /// as -1, and the remaining three fields are filled with int.MaxValue.
        /// </summary>
        internal void EndConversation()
        {
            if(IsController)
            {
                GameStatePlayGame.log.AddEntry(LogEntryType.CONVERSATION_END,
                    SimManager.PermanentSimLookup.ContainsKey(sim.UniqueID) ? sim.UniqueID : -1,
                    SimManager.PermanentSimLookup.ContainsKey(Partner.sim.UniqueID) ? Partner.sim.UniqueID : -1,
                    int.MaxValue, int.MaxValue, int.MaxValue);
                Cancel();
            }
        }

        /// <summary>
        /// Returns null when no weather or event topic applies, so the caller gets no list rather
        /// than a bare greeting and farewell. Otherwise the list is Greeting, up to
        /// conversationLength distinct topics drawn without repeats, possibly Ramblings, then
        /// Farewell. Example: sunny, no rain or storm, market day, length 1 gives Greeting, one of
        /// NiceWeather or MarketDay, maybe Ramblings, Farewell.
        /// </summary>
        internal static List<NPCConversationSubject> GetConversationSubjects(ScriptSimBase sim1, 
            ScriptSimBase sim2, int conversationLength = 1)
        {
            List<NPCConversationSubject> chosenSubjects = new List<NPCConversationSubject>();

            Weather.WeatherSim currentWeather = GameStatePlayGame.Weather;

            // Nice weather needs sun with neither rain nor storm, so a sunny shower counts only as
            // Raining.
            if (currentWeather.Sunny && !GameStatePlayGame.Weather.Rainy && !GameStatePlayGame.Weather.StormOrBlizzard)
                chosenSubjects.Add(NPCConversationSubject.NiceWeather);
            if(currentWeather.Foggy)
                chosenSubjects.Add(NPCConversationSubject.Fog);
            if (currentWeather.Windy)
                chosenSubjects.Add(NPCConversationSubject.Wind);
            if (currentWeather.Rainy)
                chosenSubjects.Add(NPCConversationSubject.Raining);
            if (currentWeather.Snowy)
                chosenSubjects.Add(NPCConversationSubject.Snow);
            if (GameStatePlayGame.IsGoddessDay())
                chosenSubjects.Add(NPCConversationSubject.GoddessDay);
            if (GameStatePlayGame.worldEventSystem.IsMarketEventActive())
                chosenSubjects.Add(NPCConversationSubject.MarketDay);


            if (chosenSubjects.Count <= 0)
                return null;

            List<NPCConversationSubject> conversationSubjects = new List<NPCConversationSubject>();

            conversationSubjects.Add(NPCConversationSubject.Greeting);

            while(conversationLength > 0 && chosenSubjects.Count > 0)
            {
                NPCConversationSubject subj = chosenSubjects.GetRandomItem();
                chosenSubjects.Remove(subj);
                conversationSubjects.Add(subj);
                conversationLength--;
            }

            // add a chance of going into a more general conversation (bios, backstories, etc)
            if (_rng.Next(0, 10) < 2)
                conversationSubjects.Add(NPCConversationSubject.Ramblings);

            conversationSubjects.Add(NPCConversationSubject.Farewell);

            return conversationSubjects;
        }

        public override string ToString()
        {
            if (Partner == null || Partner.sim == null)
                return "Talking to NULL [" + StateMachine.CurrentState.Name + "]";
            else if(StateMachine.CurrentState == null)
                return "Talking to " + Partner.sim.Name + "NULL state machine" ;
            return "Talking to " + Partner.sim.Name + " [" + StateMachine.CurrentState.Name + "]";
        }
    }
}
