/*
 * Runs a modal conversation screen with one NPC, opened on a fresh UI root through Open, which
 * then either speaks straight away or starts the gift flow. The single DialogueConversation
 * created in the constructor carries everything the NPC says. Queued lines in the sim's chat save
 * data always come first, then favour offers, greetings and a fixed set of four chat options. The
 * static GiftAccept receives the Chat instance and its conversation, reacts to the gift, and may
 * go on to gossip. The static ResponseText, filled by SetResponseText, is shared by every instance
 * and overrides gift replies while it is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
    /// <summary>
    /// Mode, set once at construction, decides whether the option buttons are re-added after gift,
    /// gossip and task results; in Gift mode those paths leave the options out.
    /// </summary>
    class Chat : UIElementBase
    {
        /// <summary>
        /// Written onto the root in the constructor, so the root that hosts this screen carries a
        /// known tag.
        /// </summary>
        public const string TAG = "TAG_CHAT";
        const int INFO_PER_NPC_PER_SEASON = 5;

        /// <summary>
        /// When true, CanOfferFavour skips the ShouldOfferFavour check, but only once every
        /// exclusion before it has passed.
        /// </summary>
        internal static bool ForceFavour = false;
        internal static bool ForceTraitGift = false;

        private List<CalendarEvent> events;
        public Modes Mode { get { return mode; } }
        private Modes mode;

        public DialogueConversation Conversation { get; private set; }

        /// <summary>
        /// The kinds of personal info that people-gossip can reveal; GetNPCWithUnknownInfo and
        /// GetGossip both index into this list.
        /// </summary>
        readonly static List<InfoType> PEOPLE_INFOS = new List<InfoType>() {InfoType.BIRTHDAY, InfoType.LIKE_1, InfoType.LIKE_2, InfoType.LIKE_3, InfoType.HATE_1, InfoType.HATE_2, InfoType.HATE_3};
        
        public ScriptSim_NPC Sim { get; private set; }
        /// <summary>
        /// These flags only dim the matching option in AddChatOptions; the option stays selectable.
        /// </summary>
        bool askedHowAreYou;
        bool askedWhatsHappening;

        /// <summary>
        /// Static, so it holds across instances until SetResponseText is called again; while
        /// non-empty, GiftAccept uses it in place of its own reply text.
        /// </summary>
        static string ResponseText = "";

        SimDialogueData simData;

        ContextDialogueManager context;

        Favour favour;

        public enum Modes
        {
            Chat,
            Gift,
        }

        /// <summary>
        /// Each call adds a new root with the world blurred and the main overlay hidden; the
        /// constructor has already started talking or gifting by the time the instance comes back.
        /// </summary>
        public static Chat Open(ScriptSimBase sim, Modes mode)
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot();
            root.BlurGameWorld = Blurer.Modes.Standard;
            root.HideMainOverlay = true;
            return new Chat(root, sim, mode) ;
        }

        private Chat(UIElementBase parent, ScriptSimBase sim, Modes mode) : base(parent, false)
        {
            // Tags the root for this screen with TAG.
            Root.Tag = TAG;
            this.mode = mode;
            Sim = sim as ScriptSim_NPC;

            // AddSimData runs before the SimData read so that the lookup for this sim has an
            // entry.
            context = GameStatePlayGame.ContextDialogueManager;
            context.AddSimData(sim);
            simData = context.SimData[sim];


            // The conversation has to exist before the switch below, because SayChat and GiftBegin
            // both write into it.
            Conversation = new DialogueConversation(
                parent: this,
                simInteract: sim,
                mode: DialogueConversation.Modes.WholeGroup,
                forcedText: null,
                chat: this);

            switch (mode)
            {
                case Modes.Chat:
                    SayChat();
                    break;
                case Modes.Gift:
                    GiftBegin();
                    break;
            }
        }

        /// <summary>
        /// Checks in priority order: any queued chat line gives Important, then a possible favour
        /// gives OfferFavour, and anything else gives Chat; this method never returns Introduction
        /// or GiftRequest.
        /// </summary>
        public static Chats WhatWillCharacterSay(ScriptSimBase Sim)
        {
            if (Sim.saveData.simChatData.lines.Count > 0)
                return Chats.Important;
            else if (CanOfferFavour(Sim))
                return Chats.OfferFavour;
            else
                return Chats.Chat;
        }

        public enum Chats
        {
            Introduction,
            Important,
            OfferFavour,
            GiftRequest,
            Chat,

            /// <summary>
            /// These aliases share values with Introduction and OfferFavour, so they compare equal
            /// to those members.
            /// </summary>
            Default = Introduction,
            TaskNotification = OfferFavour,
        }

        private void SayChatOrDisplayOptions()
        {
            if (Sim.saveData.simChatData.HasImportantLine())
                SayChat();
            else
                AddChatOptions();
        }

        /// <summary>
        /// Tries each case in order and stops at the first that applies: sleeping, full-text mode,
        /// a specific override key, the next queued save-data line, and finally a greeting followed
        /// by the options.
        /// </summary>
        private void SayChat(DialogueConversation.Modes? setInitialMode = null)
        {
            if (Sim.Sleeping)
            {
                Conversation.SetText_FullText("<speed:0.1>zzzzzzz...");
                return;
            }

            if (Conversation.Mode == DialogueConversation.Modes.FullText)
            {
                Conversation.SetText_FullText();
                return;
            }

            // With a null overrideKey the ?.Length comparison is false, so a missing key falls
            // through to the else branch, just as Generic and General do.
            if (Conversation.overrideKey?.Length > 0 && Conversation.overrideKey != "Generic" && Conversation.overrideKey != "General")
            {
                int simID = Sim.UniqueID;
                string lineKey = Conversation.overrideKey;
                Conversation.SetText(lineKey, Conversation.Mode);
                Conversation.SetEndAction(() => ScriptedSequenceManager.HandleCharacterSpoke(simID, lineKey));
                AddChatOptions();
            }
            else
            {
                if (Sim.saveData.simChatData.lines.Count > 0)
                {
                    // The sim ID and line key are copied into locals so that the end action does
                    // not depend on the line list, whose first entry is removed below.
                    int simID = Sim.UniqueID;
                    SimSaveData.SimChatData.SimChatLine line = Sim.saveData.simChatData.lines[0];
                    string lineKey = line.TextKey;
                    Conversation.SetText(Sim.saveData.simChatData.lines[0].TextKey, Sim.saveData.simChatData.lines[0].GetDialogueConversationType(), color: line.DialogueColor());

                    Conversation.SetEndAutoAction(() =>
                    {
                        ScriptedSequenceManager.HandleCharacterSpoke(simID, lineKey);
                        TestForImportantChatData();
                    });
                    // The line is dequeued as soon as it is handed to the conversation, not when
                    // it finishes, so a later SayChat reads the next line.
                    Sim.saveData.simChatData.RemoveFirstLine();
                }
                else
                {
                    Conversation.SetText(GreetingKey());
                    AddChatOptions();
                }
            }
        }

        /// <summary>
        /// Runs after a queued line ends. It clears the override key so the next SayChat reads the
        /// queue, then chains another SayChat while lines remain; otherwise it holds the
        /// conversation open with options if the sim allows a full chat, and if not, the
        /// conversation ends as usual.
        /// </summary>
        private void TestForImportantChatData()
        {
            Conversation.ResetOverrideKey();
            if (Sim.saveData.simChatData.lines.Count > 0)
                Conversation.SetEndAction(() => SayChat());
            else if (Sim.CanInitiateFullChat())
            {
                Conversation.BlockEnding();
                AddChatOptions();
            }
        }

        void HowAreYou()
        {
            // The gift-request line needs three things: no gift yet today, a request trait, and an
            // opinion of at least Unfriendly. Its key is "GiftRequest_" followed by the trait's
            // enum name.
            if (!Sim.GiftReceivedForDay && Sim.GiftRequestData.trait != ItemTrait.None && Sim.Opinion.CurrentRating >= FriendshipRating.Unfriendly)
                Conversation.SetText("GiftRequest_" + Sim.GiftRequestData.trait, DialogueConversation.Modes.CustomSingle);
            else
                Conversation.SetText("Chat_HowAreYou");

            askedHowAreYou = true;
            AddChatOptions();
        }

        /// <summary>
        /// Only partners and children of the player get these lines. The key joins the role
        /// (AdultChild, Child or Spouse) with the upper-cased activity for the current hour. It
        /// returns false when that key is not valid, so the caller falls back to general chat.
        /// </summary>
        bool TryDoSpouseChildWhatsHappening()
        {
            bool spouse = GameStatePlayGame.saveData.PlayerData.IsPartner(Sim);
            bool child = GameStatePlayGame.saveData.PlayerData.IsChild(Sim);

            if (spouse || child)
            {
                string who = child ? Sim.IsAdult() ? "AdultChild" : "Child" : "Spouse";

                string pat = Sim.routine.GetActivityForHour().ToString().ToUpper();
                string composed = "UI_Chat_WhatsHappening_" + who + "_" + pat;

                if (TextManager.IsKeyValid(composed, Sim))
                {
                    Conversation.SetText(composed);
                    return true;
                }
            }
            return false;
        }

        void WhatsHappening()
        {
            // A pending favour takes over this option and leaves askedWhatsHappening unset, so the
            // option is not dimmed.
            if (CanOfferFavour(Sim))
            {
                OfferFavour();
                return;
            }

            askedWhatsHappening = true;

            // Seeded from the sim's daily, hour-offset seed, so asking again within the same seed
            // gives the same event pick and the same one-in-ten roll.
            Random rnd = new Random(Sim.saveData.DailyChatSeedOffsetByHour);

            if (TryDoSpouseChildWhatsHappening())
            {
                AddChatOptions();
                return;
            }

            // This local list hides the events field. It collects events on the day one day after
            // a freshly built IngameTime.
            var events = new List<CalendarEvent>();
            var time = new IngameTime();
            time.AddDay();
            UI_Calendar.GetEventsOnDate(time.Day, time.Season, events);

            var regionID = GameStatePlayGame.GetCurrentMapID();

            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet; it keeps only events whose level lies in the same region as the current map.
            for (int i = events.Count - 1; i >= 0; i--)
                if (GameStatePlayGame.Overview.GetRegionForLevel(events[i].LevelID) != GameStatePlayGame.Overview.GetRegionForLevel(regionID))
                    events.RemoveAt(i);

            // A queued brain order's activity wins; with no orders, a null routine gives NONE, and
            // otherwise the routine entry for the current time of day is used.
            var activity = Sim.BrainOrders.GetOrderCount() > 0 ? Sim.BrainOrders.GetTop().GetActivityToTalkAbout() : (Sim.routine == null) ? SimActivity.NONE : Sim.routine.RoutineForHour[GameStatePlayGame.TimeOfDay];
            string pat = "Chat_Happening_" + activity;
            // When there are no events, upc is set to a placeholder, and the events?.Count check
            // below stops it from ever being spoken.
            string upc = events.Count == 0 ? "noevents" : "Chat_Event_" + events[rnd.Next(events.Count)].calendarEventType;

            bool patKeyBool = TextManager.IsKeyValid(pat, Sim);
            bool upcKeyBool = TextManager.IsKeyValid(upc, Sim);

            // Gossip tied to a special task outranks both event and activity lines.
            var favourGossip = GameStatePlayGame.player.ptm.GetKeyForSpecialTaskGossip(Sim);
            if (favourGossip != null)
            {
                Conversation.SetText(favourGossip);
                AddChatOptions();
                return;
            }
            else
            {
                // An event line is chosen when its key is valid and either there is no valid
                // activity line or a one-in-ten roll hits. Because of short-circuiting, the roll
                // is only drawn when an activity line exists.
                if (events?.Count > 0 && upcKeyBool && (!patKeyBool || rnd.Next(10) == 0))
                {
                    Conversation.SetText(upc);
                    AddChatOptions();
                    return;
                }
                else if (activity != SimActivity.NONE && patKeyBool)
                {
                    Conversation.SetText(pat);
                    AddChatOptions();
                    return;
                }
            }

            // Fallback when no favour gossip, event or activity line applies.
            Conversation.SetText_FullText(TextManager.Get("Chat_Happening_NOTHING", Sim));
            AddChatOptions();
        }

        /// <summary>
        /// Adds nothing when the sim cannot start a full chat. Otherwise it adds How are you,
        /// What's happening, Gift and Goodbye in that order, and a dimmed colour marks options that
        /// are already used without removing them.
        /// </summary>
        void AddChatOptions()
        {
            if (!Sim.CanInitiateFullChat())
                return;

            var dim = new Color(180, 180, 180);

            Conversation.AddOption("UI_Chat_HowAreYou", HowAreYou, DialogueConversation.OptionButtons.Accept);
            if (askedHowAreYou)
                Conversation.Options.Last().LockCustomColor = dim;
            Conversation.AddOption("UI_Chat_WhatsHappening", WhatsHappening, DialogueConversation.OptionButtons.AltAccept);
            if (askedWhatsHappening)
                Conversation.Options.Last().LockCustomColor = dim;
            // If the sim wants any item, including through any rating of an item, the button reads
            // as a gift task.
            string giftButtonText = Sim.GetItemsWantedList(includeAnyRatingFromItem: true).Count > 0 ?
                "UI_Chat_GiftTask" : "UI_Chat_Gift";
            Conversation.AddOption(giftButtonText, () => GiftBegin(true), DialogueConversation.OptionButtons.Other);

            // The gift option is dimmed only when a gift was already received today and nothing is
            // wanted.
            if (Sim.GiftReceivedForDay && Sim.GetItemsWantedList(includeAnyRatingFromItem: true).Count == 0)
                Conversation.Options.Last().LockCustomColor = dim;

            Conversation.AddOption("UI_Chat_Goodbye", this.SayGoodbye, DialogueConversation.OptionButtons.Cancel);
        }

        /// <summary>
        /// Exclusions are checked first, in order: a favour already given today, two specific IDs,
        /// player family, ID 0, no associated home (-1), babies, player children and special secret
        /// characters. Only after all of them does the sim's own ShouldOfferFavour flag, or
        /// ForceFavour, decide.
        /// </summary>
        static bool CanOfferFavour(ScriptSimBase sim)
        {
            if (sim.saveData.HadFavourForDay)
                return false;
            else if (sim.UniqueID == 5 || sim.UniqueID == 43)
                return false;
            else if (sim.IsPlayerFamily())
                return false;
            else if (sim.UniqueID == 0 || sim.AssociatedHome == -1 || sim.IsBaby() || sim.IsPlayerChild())
                return false;
            else if (UI_NPCOverview.SpecialSecretCharacter.Contains(sim.UniqueID))
                return false;
            else
                return sim.saveData.ShouldOfferFavour || ForceFavour;
        }

        void OfferFavour()
        {
            favour = new Favour(Sim.UniqueID);
            // The flag is set when the offer is shown, so declining still uses up the day's favour
            // and CanOfferFavour turns false.
            Sim.saveData.HadFavourForDay = true;

            Conversation.SetText_FullText(favour.Text)
                .AddOption("UI_Accept", AcceptFavour, DialogueConversation.OptionButtons.Accept)
                .AddOption("UI_Decline", DeclineFavour, DialogueConversation.OptionButtons.Cancel);
        }

        void AcceptFavour()
        {
            // favour.NPCID comes from Sim.UniqueID in OfferFavour, so this lookup resolves the sim
            // that made the offer.
            var sim = SimManager.GetSimFromPermOrTempLists(favour.NPCID) as ScriptSim_NPC;

            GameTask task = new GameTask(favour.Task);
            // Marks which NPC's favour this task counts toward before it is added to the player's
            // task manager.
            task.NPCFavourToAffect = sim.UniqueID;
            GameStatePlayGame.player.ptm.AddTask(task);

            Conversation.SetText("Chat_ThankYou", DialogueConversation.Modes.CustomSingle);
            AddChatOptions();
        }

        void DeclineFavour()
        {
            Conversation.SetText("Chat_ChangeFavour", DialogueConversation.Modes.CustomSingle);
            AddChatOptions();
        }

        string GreetingKey()
        {
            // Ratings below Unfriendly get the rivals greeting; Unfriendly and everything above it
            // get the friendly one.
            if (Sim.Opinion.CurrentRating < FriendshipRating.Unfriendly)
                return "CONTEXTDIALOGUE_GENERAL_GREETING_RIVALS";
            else
                return "CONTEXTDIALOGUE_GENERAL_GREETING_FRIENDLY";
        }

        /// <summary>
        /// Re-enables the conversation. If items were given and a TaskFollowUp line is queued, that
        /// line is removed and spoken, in CustomSingle mode for HintCharm lines. After it ends, the
        /// scripted sequence is told and a Gift-mode screen closes. Without a follow-up line, the
        /// generic task-gift text is used; a cancelled task only gets text in Chat mode.
        /// </summary>
        public void ReturnFromTask(bool givenItems)
        {
            Conversation.Disabled = DisabledValues.None;
            if (givenItems)
            {
                if (Sim.saveData.simChatData.HasTextContextTypeLine(TextContextType.TaskFollowUp))
                {
                    var line = Sim.saveData.simChatData.GetAndRemoveTextContextTypeLine(TextContextType.TaskFollowUp);
                    Conversation.SetText(line.TextKey, line.textType == SimSaveData.TextType.HintCharm ? DialogueConversation.Modes.CustomSingle : DialogueConversation.Modes.Single, color: line.DialogueColor());
                    Conversation.SetEndAction(() =>
                    {
                        ScriptedSequenceManager.HandleCharacterSpoke(Sim.UniqueID, line.TextKey);
                        if (mode == Modes.Gift)
                            Manager.RequestCloseRoot();
                    });
                }
                else
                    Conversation.SetText("GiftForTask", DialogueConversation.Modes.CustomSingle);
            }
            else if (Mode == Modes.Chat)
                Conversation.SetText("Chat_CancelGiftTask");

            if (mode == Modes.Chat)
                AddChatOptions();
        }

        void SayGoodbye()
        {
            Conversation.SetText("Chat_Goodbye");
            // The root closes only after the goodbye line has finished.
            Conversation.SetEndAction(Manager.RequestCloseRoot);
        }

        void GiftBegin(bool partOfChat = false)
        {
            // partOfChat is true when the gift starts from the chat option and false when the
            // screen was opened in Gift mode.
            PreGift.Open(Sim, partOfChat, Conversation, this);
        }

        public static void SetResponseText(string text, ScriptSim_NPC npcInteract)
        {
            // Sims younger than KidChange get a random BabyTalk line in place of the given text; a
            // null sim keeps the text unchanged.
            if (npcInteract != null && npcInteract.GetCurrentAge() < ScriptSim_NPC.KidChange)
                ResponseText = TextManager.GiveMeRandomTextFromGroup("BabyTalk", npcInteract, true);
            else
                ResponseText = text;
        }

        public static void GiftAccept(int gift, int rating, ScriptSim_NPC Sim, DialogueConversation Conversation, Chat chat)
        {
            // These three values are captured before ReactToGift so that changes it makes can be
            // detected afterwards: happiness for the friendship reward, the earlier gift flag for
            // gossip, and the line count for newly queued story lines.
            int cumulativeHappinessBeforeGift = Sim.saveData.HappinessCumulative;
            bool alreadyGifted = Sim.GiftReceivedForDay;
            int simChatDataCountBeforeGift = Sim.saveData.simChatData.lines.Count;

            bool wasItemWantedOrNeutral, resolvedRequest;
            
            // A true result means the gift was taken, so one item of that ID and rating leaves the
            // inventory; a false result goes to the refusal branch at the end.
            if (Sim.ReactToGift(LootManager.GetNewPickupableBasedOnID(gift, rating), out wasItemWantedOrNeutral, true, ScriptSim_NPC.ReactMode.ForceGift))
            {
                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(gift, rating);

                if (cumulativeHappinessBeforeGift != Sim.saveData.HappinessCumulative)
                {
                    var giftReward = GenericReward.Create();
                    giftReward.AddFriendship(Sim, cumulativeHappinessBeforeGift);
                }

                // Opinion adds up as like +1, dislike -1, and +1 for resolving the gift request.
                // For example, a liked item that resolves the request gives 2, which reads as
                // Great. A disliked item that resolves it gives 0, which reads as Ok. A disliked
                // item that does not resolve it gives -1, which reads as Bad and clears gossip.
                int opinion = 0;
                switch (Sim.GetReactionToItem(gift))
                {
                    case NPCReaction.LIKE:
                        opinion = 1;
                        break;
                    case NPCReaction.DISLIKE:
                        opinion = -1;
                        break;
                }

                resolvedRequest = Sim.DoesGiftResolveGiftRequest(gift);

                if (resolvedRequest)
                {
                    GameStatePlayGame.saveData.PlayerData.AddGrandmasterRep(GrandmasterRepSource.NPC_TraitGifting);
                    opinion++;
                }

                var gossipLevel = GetGossipLevel(resolvedRequest, alreadyGifted, Sim);

                string opinionString;
                if (opinion == 1)
                    opinionString = "Good";
                else if (opinion > 1)
                    opinionString = "Great";
                else if (opinion < 0)
                {
                    opinionString = "Bad";
                    if (!resolvedRequest)
                        gossipLevel = GossipLevel.None;
                }
                else
                    opinionString = "Ok";

                // A gift that was neither wanted nor neutral never leads to gossip, whatever the
                // level.
                if (!wasItemWantedOrNeutral)
                    gossipLevel = GossipLevel.None;

                string text = "";

                // Reply priority is ResponseText first, then the ask-for-gossip prompt at High
                // level, then a random line from the group named after the opinion.
                if (ResponseText.Length > 0)
                    text = ResponseText;
                else if (gossipLevel == GossipLevel.High)
                    text = TextManager.Get("Chat_AskGossip", Sim);
                else
                    text = TextManager.GiveMeRandomTextFromGroup("ChatOptionGift" + opinionString, Sim);

                if (Conversation != null)
                {
                    Conversation.SetText_FullText(text);
                    // Updating the task manager can queue new chat lines, and the count comparison
                    // just below detects them.
                    GameStatePlayGame.player.ptm.Update(GameStatePlayGame.player.eventsController, true);

                    if (Sim.saveData.simChatData.lines.Count > simChatDataCountBeforeGift)
                    {
                        // The newest queued line is spoken at once in story colour and removed,
                        // and in that case gossip is skipped.
                        SimSaveData.SimChatData.SimChatLine line = Sim.saveData.simChatData.lines.Last();

                        int simID = Sim.UniqueID;
                        string lineKey = line.TextKey;
                        Conversation.SetText(lineKey, line.GetDialogueConversationType(), color: DialogueBox.Colors.NPCStory);

                        Conversation.SetEndAutoAction(() =>
                        {
                            ScriptedSequenceManager.HandleCharacterSpoke(simID, lineKey);
                        });

                        Sim.saveData.simChatData.RemoveLine(line);

                        if (chat.mode == Modes.Chat)
                            chat.AddChatOptions();
                    }
                    else
                    {
                        // High gossip lets the player pick among the three kinds. Low and
                        // SecretCode draw a random kind now and speak it after the reply;
                        // Next((int)Max) only yields People, Items or Lore.
                        if (gossipLevel == GossipLevel.High)
                        {
                            Conversation.AddOption("UI_Chat_Gossip_People", () => SayGossip(gossipLevel, GossipType.People, chat, Conversation, Sim), DialogueConversation.OptionButtons.Accept);
                            Conversation.AddOption("UI_Chat_Gossip_Items", () => SayGossip(gossipLevel, GossipType.Items, chat, Conversation, Sim), DialogueConversation.OptionButtons.AltAccept);
                            Conversation.AddOption("UI_Chat_Gossip_World", () => SayGossip(gossipLevel, GossipType.Lore, chat, Conversation, Sim), DialogueConversation.OptionButtons.Other);
                        }
                        else if (gossipLevel != GossipLevel.None)
                        {
                            GossipType gossipType = (GossipType)BaseGame.randgenerator.Next((int)GossipType.Max);
                            Conversation.SetEndAction(() => SayGossip(gossipLevel, gossipType, chat, Conversation, Sim));
                        }
                        else if (chat.mode == Modes.Chat)
                            chat.AddChatOptions();
                    }
                }
            }
            else
            {
                if (ResponseText.Length > 0)
                    Conversation.SetText_FullText(ResponseText);
                else
                    Conversation.SetText("Chat_DoNotWant");
                if (chat.mode == Modes.Chat)
                    chat.AddChatOptions();
            }
        }

        private enum GossipLevel
        {
            None, Low, High, SecretCode
        }

        private enum GossipType
        {
            People, Items, Lore, Max
        }

        private static void SayGossip(GossipLevel gossipLevel, GossipType gossipType, Chat chat, DialogueConversation conversation, ScriptSim_NPC sim)
        {
            // The secret code is given only when the sim has a home ID above 0, that home has a
            // secret box, and the box's contents have not been taken. Any other case, including a
            // SecretCode level that fails these checks, falls back to regular gossip of the given
            // kind.
            if (gossipLevel == GossipLevel.SecretCode && sim.AssociatedHome > 0 && sim.GetHome(GameStatePlayGame.Overview).HasSecretBox &&
                (!GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(sim.AssociatedHome) || !GameStatePlayGame.saveData.SavedSecretBoxes[sim.AssociatedHome].BoxContentsTakenForGeneration))
                conversation.SetText_FullText(TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionSecretBox", GameStatePlayGame.saveData.AcquireCodeForSecretBox(sim.AssociatedHome).ToString(), sim), true, DialogueBox.Colors.Gossip);
            else
            {
                Action postDialogueAction;
                conversation.SetText_FullText(GetGossip(gossipType, sim, out postDialogueAction), true, DialogueBox.Colors.Gossip);
                // The knowledge-recording action is attached to the line's end with
                // SetEndAutoAction instead of running here.
                if (postDialogueAction != null)
                    conversation.SetEndAutoAction(postDialogueAction);
            }
            if (chat.mode == Modes.Chat)
                chat.AddChatOptions();
        }

        /// <summary>
        /// Falls back along People, then Items, then Lore. The default case covers Lore and never
        /// sets a post action.
        /// </summary>
        private static string GetGossip(GossipType gossipType, ScriptSimBase Sim, out Action postDialogueAction)
        {
            ScriptSim_NPC talkingNPC = Sim as ScriptSim_NPC;

            switch (gossipType)
            {
                case GossipType.People:
                    int simIndex = GetNPCWithUnknownInfo(PEOPLE_INFOS, Sim.GetAssociatedRegion());
                    if (simIndex < 0)
                        return GetGossip(GossipType.Items, Sim, out postDialogueAction);

                    ScriptSim_NPC gossipSim = SimManager.PermanentSimLookup[simIndex] as ScriptSim_NPC;

                    int infoIndex = 0;
                    // Draws up to 1000 random info kinds looking for one the player does not know.
                    // If every draw hits known info, the last drawn index is kept, and the closure
                    // below reads infoIndex's final value.
                    for (int j = 0; j < 1000; ++j)
                    {
                        infoIndex = BaseGame.randgenerator.Next(PEOPLE_INFOS.Count);
                        if (!GameStatePlayGame.player.KnowsInfo(PEOPLE_INFOS[infoIndex], simIndex))
                            break;
                    }

                    postDialogueAction = () => GameStatePlayGame.player.AddKnownInfo(gossipSim, PEOPLE_INFOS[infoIndex]);

                    switch (PEOPLE_INFOS[infoIndex])
                    {
                        case InfoType.LIKE_1:
                        case InfoType.LIKE_2:
                        case InfoType.LIKE_3:
                            // When the chosen NPC is the speaker, the first-person text group is
                            // used, filled from the speaker's own info.
                            if (simIndex == Sim.UniqueID)
                                return TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionSecretLikedItem", talkingNPC.GetInfo(PEOPLE_INFOS[infoIndex], true), Sim);
                            else
                                return TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionSecretLikedItemOtherNPC", gossipSim.Name, gossipSim.GetInfo(PEOPLE_INFOS[infoIndex], true), Sim);
                        case InfoType.HATE_1:
                        case InfoType.HATE_2:
                        case InfoType.HATE_3:
                            if (simIndex == Sim.UniqueID)
                                return TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionSecretHatedItem", talkingNPC.GetInfo(PEOPLE_INFOS[infoIndex], true), Sim);
                            else
                                return TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionSecretHatedItemOtherNPC", gossipSim.Name, gossipSim.GetInfo(PEOPLE_INFOS[infoIndex], true), Sim);
                        default:
                            if (simIndex == Sim.UniqueID)
                                return TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionGossipBirthday", talkingNPC.GetInfo(InfoType.BIRTHDAY, false), Sim);
                            else
                                return TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionGossipBirthdayOther", gossipSim.GetInfo(InfoType.BIRTHDAY, false), gossipSim.Name, Sim);
                    }

                case GossipType.Items:
                    // X is used as the item ID and Y as the rating in the text key, so Point(12,
                    // 3) gives "Item12_Rating3". A negative X means no unknown item info, which
                    // sends the call on to Lore.
                    Point itemInfo = ItemRatingManager.GetUnknownItemInfo(talkingNPC.GetNPCItemFilter());

                    if (itemInfo.X < 0)
                        return GetGossip(GossipType.Lore, Sim, out postDialogueAction);

                    postDialogueAction = () => GameStatePlayGame.saveData.PlayerData.AddKnownItemRatingInfo(itemInfo);

                    return TextManager.GiveMeTextFromSingleLineGroup("Item" + itemInfo.X + "_Rating" + itemInfo.Y, Sim);

                default:
                    postDialogueAction = null;
                    // A 50/50 roll chooses between the general gossip group and one with the
                    // current region's enum name appended.
                    string location = BaseGame.randgenerator.Next(2) == 0 ? "" : GameStatePlayGame.GetCurrentRegionEnum().ToString();
                    return TextManager.GiveMeRandomTextFromGroup("ChatOptionGossip" + location, Sim);
            }
        }

        /// <summary>
        /// Samples the region's characters at random without replacement and returns the first one
        /// with any info kind the player lacks; it returns -1 when the loop finishes without a
        /// match.
        /// </summary>
        private static int GetNPCWithUnknownInfo(System.Collections.Generic.List<InfoType> infos, int region)
        {
            System.Collections.Generic.List<int> list = SimManager.GrabHavenCharacters(region);
            while (list.Count > 1)
            {
                int index = BaseGame.randgenerator.Next(list.Count);
                int simIndex = list[index];

                foreach (InfoType type in infos)
                    if (!GameStatePlayGame.player.KnowsInfo(type, simIndex))
                        return simIndex;

                list.RemoveAt(index);
            }

            return -1;
        }

        public void GiftCancel()
        {
            // Options are restored only in Chat mode, so a Gift-mode screen shows just the cancel
            // line.
            Conversation.SetText("Chat_CancelGift", DialogueConversation.Modes.CustomSingle);
            if (mode == Modes.Chat)
                AddChatOptions();
        }

        /// <summary>
        /// Groups ratings into three text suffixes; any rating not listed here defaults to
        /// "_Neutral".
        /// </summary>
        private static string GetNPCModifier(ScriptSim_NPC Sim)
        {
            switch (Sim.Opinion.CurrentRating)
            {
                case FriendshipRating.Hatred:
                case FriendshipRating.Dislike:
                case FriendshipRating.Unfriendly:
                    return "_Negative";
                case FriendshipRating.Neutral:
                case FriendshipRating.Friendly:
                    return "_Neutral";
                case FriendshipRating.Like:
                case FriendshipRating.Love:
                    return "_Positive";
            }

            return "_Neutral";
        }

        bool CanCharmForGossip()
        {
            // True only when the opinion is at most Unfriendly, the charm item is owned and
            // unused, and the brass count is at least the gossip charm cost.
            return Sim.Opinion.CurrentRating <= FriendshipRating.Unfriendly
                   && GameStatePlayGame.HasFairweatherItem(FairweatherItemID.JudithCharm)
                   && !GameStatePlayGame.usedCharm
                   && !(GameStatePlayGame.player.BrassCount < GameStatePlayGame.balance.GossipCharmCost);
        }

        /// <summary>
        /// A sim already gifted today gives no gossip. At Love, a secret code is possible when a
        /// box number can be given and the chance roll passes. At Unfriendly or above, a resolved
        /// request gives High and otherwise Low. Below Unfriendly, only a resolved request gives
        /// Low. For example, a Friendly sim whose request was not resolved gives Low.
        /// </summary>
        private static GossipLevel GetGossipLevel(bool requestResolved, bool alreadyGifted, ScriptSim_NPC Sim)
        {
            if (alreadyGifted)
                return GossipLevel.None;

            if (Sim.Opinion.CurrentRating == FriendshipRating.Love && CanNPCGiveSecretBoxNumber(Sim) && ChanceCheckForSecretCode(Sim))
                return GossipLevel.SecretCode;
            else if (Sim.Opinion.CurrentRating >= FriendshipRating.Unfriendly)
            {
                if (requestResolved) 
                    return GossipLevel.High;
                else
                    return GossipLevel.Low;
            }
            else if (!requestResolved)
                return GossipLevel.None;
            else
                return GossipLevel.Low;
        }

        private static bool ChanceCheckForSecretCode(ScriptSim_NPC Sim)
        {
            // The chance is 20% plus 5% per Truth trait intensity; at intensity 3 the threshold is
            // 35, so Next(100) passes 35 times in 100.
            return BaseGame.randgenerator.Next(100) < 20 + Sim.saveData.GetTraitIntensity(ItemTrait.Truth) * 5;
        }

        private static bool CanNPCGiveSecretBoxNumber(ScriptSim_NPC Sim)
        {
            // A saved box entry decides on its own, by whether its contents were taken. Without
            // one, a home flagged with a secret box or a FamilySecretBox interactable for that
            // home is enough.
            if (GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(Sim.AssociatedHome))
            {
                return !GameStatePlayGame.saveData.SavedSecretBoxes[Sim.AssociatedHome].BoxContentsTakenForGeneration;
            }
            else if (GameStatePlayGame.Overview.HomeLookup.ContainsKey(Sim.AssociatedHome) && GameStatePlayGame.Overview.HomeLookup[Sim.AssociatedHome].HasSecretBox)
                return true;
            else if (GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.FamilySecretBox, Sim.AssociatedHome) != null)
                return true;

            return false;
        }
    }
}
