/*
 * Runs the conversation screen for one NPC as a state machine over ChatTreeSection: Update
 * advances it each frame and Draw renders it. Setup must run before Update or Draw, because both
 * read the NPC it stores; it also resets per-chat state and picks the opening options. A choice
 * made in HandleProgressTreeInput copies the current options into OldOptions, starts a response
 * delay and calls a per-section handler, which sets ResponseText, rebuilds CurrentOptions and
 * moves to a new section. Update leaves the timed sections once the delay passes, and Draw
 * animates the swap. Gifting, favours, gossip, secrets and a sibling mini-game branch off this
 * tree; the chat ends when Finished is set, and Cleanup then runs any queued reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class UI_ChatSystem : UI_ScreenBase
    {
        /// <summary>Run once when the chat closes, e.g. to hand over a prize won in the chat.</summary>
        private Action QueuedCleanupActions;

        /// <summary>
        /// Base cleanup runs first, then the queued action, and then the field is cleared, so a
        /// later chat opened on the same screen object cannot hand the reward out again.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            QueuedCleanupActions?.Invoke();
            QueuedCleanupActions = null;
        }

        /// <summary>
        /// Chat option choices
        /// </summary>
        private enum ChatOption
        {
            /// <summary>
            /// Each member name doubles as a text key: DrawOptions looks up "ChatOption_" plus the
            /// name, so renaming a member changes which label is shown.
            /// </summary>
            Greeting=0,
            HowAreYou=1,
            Gift=2,
            TaskInfo=3,
            Favour=4,
            LowTierGossip=5,
            Bye=6,
            Response=7,
            HighTierGossip=8,
            AcceptFavour = 9,
            DeclineFavour = 10,
            Close = 11,
            Introduce = 12,
            Continue = 13,
            Yes = 14,
            No = 15,
            Baa = 16,
            Cluck = 17,
            Oink = 18,
            Ok = 19,
            Repeat = 20
        }
        /// <summary>
        /// Progression tree showing where the options should be visualised
        /// </summary>
        private enum ChatTreeSection
        {
            /// <summary>
            /// The current section decides which handler Update calls and how input is read.
            /// Sections ending in Response are timed waits that end once ResponseDelay passes. The
            /// two Gift sections pass input to the item box.
            /// </summary>
            Greeting,
            Response,
            T1Options,
            T1Gift,
            T1Response,
            T2Options,
            T2Gift,
            T2Favour,
            T2Response,
            T3Options,
            T3Response,
            PlayRPSChoice,
            RPSRound,
            RPSEnd
        }
        /// <summary>
        /// Every assignment goes through this setter. Once Setup has stored an NPC younger than
        /// ScriptSim_NPC.KidChange, any requested text, even an empty string, is replaced by a
        /// random BabyTalk line.
        /// </summary>
        public string ResponseText
        {
            get
            {
                return responseText;
            }
            set
            {
                if(npcInteract != null && npcInteract.GetCurrentAge() < ScriptSim_NPC.KidChange)
                {
                    responseText = TextManager.GiveMeRandomTextFromGroup("BabyTalk", true);
                    return;
                }
                responseText = value;
            }
        }
        /// <summary>
        /// Method form of the property, so callers outside the screen get the same baby-talk
        /// substitution.
        /// </summary>
        public void SetResponseText(string text)
        {
            ResponseText = text;
        }
        /// <summary>
        /// The options shown now, left to right, which selectedOption indexes. OldOptions holds the
        /// set that was on screen when the last choice was made, so Draw can animate it dropping
        /// away during the response delay.
        /// </summary>
        List<ChatOption> CurrentOptions = new List<ChatOption>();
        List<ChatOption> OldOptions = new List<ChatOption>();
        ScriptSim_NPC npcInteract;
        /// <summary>
        /// Handlers that rebuild CurrentOptions reset this index, often to 1 so that the second
        /// option starts highlighted.
        /// </summary>
        int selectedOption;
        string responseText = "";
        ChatTreeSection currentTreeSection;
        /// <summary>
        /// Absolute game time in seconds, set to now plus RESPONSE_MINIMUM_TIME on each choice. The
        /// timed sections and Draw compare the clock against it.
        /// </summary>
        double ResponseDelay;
        /// <summary>
        /// Track which line of a multi-line dialogue group is showing during an introduction or a
        /// repeat. ChoiceSetupForIntroduce compares the two to choose between Continue and the
        /// default options.
        /// </summary>
        int maxLinecount = 1;
        int currentLine = 1;
        /// <summary>
        /// Per-chat flags, reset in Setup, that DefaultOptionsAfterIntro reads to decide whether
        /// Repeat is still offered.
        /// </summary>
        bool saidintro;
        bool saidrepeat;
        /// <summary>
        /// Static, so it affects every chat. When true, ShouldAskForFavour skips both the
        /// once-per-day check and the one-in-ten roll, but the NPC exclusions still apply.
        /// </summary>
        static internal bool ForceFavour = false;
        /// <summary>
        /// Animation timings and offsets for Draw. Old options drop FINAL_DROP_VALUE pixels over
        /// RESPONSE_MINIMUM_TIME seconds. New ones rise from FINAL_POPUP_VALUE pixels below during
        /// the last POPUP_TIME seconds of that window.
        /// </summary>
        static double RESPONSE_MINIMUM_TIME = 0.75;
        static double FINAL_DROP_VALUE = 500;
        static double FINAL_POPUP_VALUE = 300;
        static double POPUP_TIME = 0.5;
        Favour currentFavour;
        /// <summary>
        /// One item box serves every chat held on this screen object; RefreshGiftBox re-initialises
        /// it for the current NPC.
        /// </summary>
        UI_ItemBox box = new UI_ItemBox();
        /// <summary>
        /// SetUpClose sets OnExitBranch once the chat reaches a closing reply. When the T2Response
        /// wait that follows ends, Update turns it into CanExit, and after that an accept press
        /// sets Finished.
        /// </summary>
        bool OnExitBranch;
        bool CanExit;
        /// <summary>
        /// Round tallies for the sibling mini-game; play stops when either tally reaches
        /// FirstToScore.
        /// </summary>
        int playerScore;
        int npcScore;
        int FirstToScore = 3;
        /// <summary>
        /// GetSecretLine compares against this with a strict greater-than. Reveals therefore go
        /// ahead while an NPC's season count is 0 through 5, six in all, before the limit line
        /// appears.
        /// </summary>
        static int INFO_PER_NPC_PER_SEASON = 5;

        /// <summary>
        /// Heart animation, created only when a gift changes opinion progress. Update and Draw tick
        /// and draw it while it is non-null, and Setup clears it.
        /// </summary>
        RelationshipThing relationshipThing;
        /// <summary>
        /// When set, the reply options after a gift hold only Bye, without the gossip choice.
        /// </summary>
        internal bool ReduceOptionsToFarewellOnly;
        /// <summary>
        /// Hit-test results written during Draw and read by the next Update, so a click acts on
        /// where things were drawn in the last frame. mouseOverSelect is -1 when the pointer is
        /// over no option.
        /// </summary>
        bool mouseOverAccept;
        bool mouseOverCancel;
        int mouseOverSelect;

        public UI_ChatSystem(PlayerEntity parent) : base(parent)
        {
        }
        /// <summary>
        /// Set up the data for the chat interface
        /// </summary>
        /// <param name="simInteract">The sim we are going to be talking to</param>
        /// <param name="skipToGift">Whether to bring up the gift interface immediately</param>
        /// <param name="initialtext">Whether we should set some text (for asking for favour specifically)</param>
        internal void Setup(ScriptSim_NPC simInteract, bool skipToGift, string initialtext)
        {
            // Every per-chat field is reset here, so nothing carries over from an earlier
            // conversation on the same object.
            npcInteract = simInteract;
            playerScore = 0;
            npcScore = 0;
            currentLine = 0;
            maxLinecount = 1;
            saidintro = false;
            saidrepeat = false;
            CurrentOptions.Clear();
            if (!skipToGift)
            {
                // An NPC whose saved ThingToSay is INTRO opens with Introduce instead of Greeting.
                if (simInteract.saveData.ThingToSay == "INTRO")
                {
                    
                    CurrentOptions.Add(ChatOption.Introduce);
                }
                else
                {
                    CurrentOptions.Add(ChatOption.Greeting);
                }
            }
            else
            {
                // Jumping straight to the gift view still fills the default options, so cancelling
                // the gift leads to a full T1Options list.
                DefaultOptionsAfterIntro();
            }
            selectedOption = 0;
            currentTreeSection = skipToGift ? ChatTreeSection.T1Gift : ChatTreeSection.Greeting;
            CanExit = false;
            OnExitBranch = false;
            // A null initialtext becomes empty text, and Draw shows no reply bubble for empty
            // text; for a young NPC the setter substitutes baby talk even here.
            ResponseText = initialtext != null ? initialtext : "";
            relationshipThing = null;
            RefreshGiftBox();
        }
        /// <summary>
        /// Set up the gifting item box for the NPC we are talking to
        /// </summary>
        private void RefreshGiftBox()
        {
            // Limits the grid to giftable items and sets the box to await an item for this one
            // NPC. GiftAccept calls this again after each partial task delivery so that the box
            // shows the updated inventory.
            box.InitItemBox(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect, FilterForItems.TO_GIFT);
            box.SetupForAwaitingItem(new List<ScriptSim_NPC> { npcInteract});
        }

        internal override void ResolutionChange()
        {
            // Re-fits the item grid to the new on-screen rectangles and then sets the cell spacing
            // to 80 pixels each way.
            box.AdjustItemBoxSize(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect);
            box.INVENTORY_ITEM_WIDTH_SPACE = 80;
            box.INVENTORY_ITEM_HEIGHT_SPACE = 80;
        }

        /// <summary>
        /// Order matters: the exit key check and the timed transitions run before the final accept
        /// check. A press on the frame a wait ends can therefore close the chat straight away.
        /// </summary>
        internal override void Update()
        {
            
            CommonUpdate();
            // The exit key is ignored in the two gift sections, where Escape or B instead cancels
            // back to the options.
            if(buttonDownOnUI && IsExitKeyPressed() && currentTreeSection != ChatTreeSection.T1Gift && currentTreeSection != ChatTreeSection.T2Gift)
            {
                Finished = true;
            }
            // The NPC's animation keeps advancing while the chat is open; DrawCharacterBox draws
            // it in the character panel.
            npcInteract.AnimComp.UpdateActiveAnim();
            if(relationshipThing != null)
            {
                relationshipThing.Update();
            }
            // Each section does one of three things: waits for the clock, reads option input, or
            // passes control to the gift box.
            switch (currentTreeSection)
            {
                case ChatTreeSection.Response:
                    // Response follows a greeting, an introduction or a declined mini-game, and
                    // always leads on to the first tier of options.
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds>ResponseDelay)
                    {
                        currentTreeSection = ChatTreeSection.T1Options;
                    }
                    break;
                case ChatTreeSection.Greeting:
                case ChatTreeSection.T1Options:
                case ChatTreeSection.T2Options:
                case ChatTreeSection.T2Favour:
                case ChatTreeSection.T3Options:
                case ChatTreeSection.PlayRPSChoice:
                case ChatTreeSection.RPSRound:
                case ChatTreeSection.RPSEnd:
                    HandleProgressTreeInput();
                    break;
                case ChatTreeSection.T1Gift:
                case ChatTreeSection.T2Gift:
                    // Accept comes from the mapped key, from a click inside the item grid, or from
                    // a click on the accept hint drawn in the last frame.
                    if ((GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT)) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && UIPositionManager.ChatSystem_ItemGridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition)) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept))
                    {
                        GiftAccept();
                    }
                    else if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.B) || BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape) 
                        || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverCancel))
                    {
                        GiftCancel();
                    }
                    // The item box keeps handling its own input every frame in these sections,
                    // including a frame on which accept or cancel was handled.
                    box.Update();
                    break;
                case ChatTreeSection.T1Response:
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds > ResponseDelay)
                    {
                        currentTreeSection = ChatTreeSection.T2Options;
                    }
                    break;
                // After the second tier, a reply set through SetUpClose only allows closing; any
                // other reply moves on to the third tier.
                case ChatTreeSection.T2Response:
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds > ResponseDelay)
                    {

                        if (OnExitBranch)
                        {
                            CanExit = true;
                        }else
                        {
                            currentTreeSection = ChatTreeSection.T3Options;
                        }
                    }
                    break;
                // A third-tier reply always ends the tree, so when its wait passes, closing is
                // allowed.
                case ChatTreeSection.T3Response:
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds > ResponseDelay)
                    {
                        CanExit = true;
                    }
                    break;
            }
            // This check runs in every section. That is how the T2Response and T3Response waits,
            // which do not call HandleProgressTreeInput, still let an accept press close the chat
            // once CanExit is set.
            if (buttonDownOnUI && (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) 
                || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.A) ||
                (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverSelect!=-1)) )
            {
                if(CanExit)
                {
                    Finished = true;
                }
            }
        }

        /// <summary>
        /// Gives the selected item and picks the reply, then either stays in the gift view for
        /// further task items or moves to the matching reply section.
        /// </summary>
        private void GiftAccept()
        {
            // With no item selected, GetSelectedItem returns -1: nothing is given and the method
            // goes straight to the reply options, so accepting an empty box ends the gift step.
            NPCReaction gifted = NPCReaction.UNKNOWN;
            if ( box.GetSelectedItem() != -1 )
            {
                gifted = npcInteract.GetReactionToItem( box.GetSelectedItem() );
                
                ResponseText = GetGiftTextBasedOnReaction(gifted);
                // An item the NPC is waiting for replaces the reaction text. WaitingForItem is
                // asked here, before ReactToGift, and asked again below, after it, when the
                // request may already be met.
                if (npcInteract.WaitingForItem(box.GetSelectedItem()))
                {
                    ResponseText = TextManager.GiveMeRandomTextFromGroup("GiftForTask", true, GetNPCModifier());
                   
                }
                // Progress as a whole percent and the rating as a 1-based level are saved before
                // the gift, so HandleOpinionChange can measure the change.
                int oldOpinionPercentAccrued = (int)(npcInteract.Opinion.GetRatingProgress() * 100);
                int oldOpinionRating = (int)npcInteract.Opinion.CurrentRating + 1;
                // The item leaves the inventory only when the NPC accepts it; the star rating
                // decides which copy is removed.
                if (npcInteract.ReactToGift(LootManager.GetNewPickupableBasedOnID(box.GetSelectedItem())))
                {
                    GameStatePlayGame.player.Inventory.RemoveOneItemOfID( box.GetSelectedItem(), box.GetCurrentStarRating() );
                    HandleOpinionChange(oldOpinionPercentAccrued, oldOpinionRating);
                }
                // While any request of the NPC's item task is still open, the box is refreshed and
                // the method returns. The player stays in the gift section to hand over the rest.
                if (npcInteract.WaitingForItem(box.GetSelectedItem()))
                {
                    List<ItemRequest> data = npcInteract.GetItemsWantedList();
                    for(int i = 0; i < data.Count; i++)
                    {
                        if(!data[i].IsCompleted())
                        {
                            RefreshGiftBox();
                            return;
                        }
                    }
                }
            }
            // The gift step ends in the reply section of the same tier, offering gossip (unless
            // options are cut to farewell only) and Bye.
            CurrentOptions.Clear();
            //Give the option to respond to the gift
            if (currentTreeSection == ChatTreeSection.T1Gift)
            {
                currentTreeSection = ChatTreeSection.T1Response;
                if(!ReduceOptionsToFarewellOnly)
                {
                    CurrentOptions.Add(ChatOption.LowTierGossip);
                }
                CurrentOptions.Add(ChatOption.Bye);
            }
            else if(currentTreeSection == ChatTreeSection.T2Gift)
            {
                currentTreeSection = ChatTreeSection.T2Response;
                if (!ReduceOptionsToFarewellOnly)
                {
                    CurrentOptions.Add(ChatOption.HighTierGossip);
                }
                CurrentOptions.Add(ChatOption.Bye);
            }
        }

        /// <summary>
        /// Both oldrating and the current level are CurrentRating plus one, so each level gained
        /// adds 100 to the percent difference. Example: before, rating 2 at 80 percent, so
        /// oldrating is 3; after, rating 3 at 10 percent. oldpercentaccurate is (4-3)*100 = 100,
        /// and heartchange is 10 - 80 + 100 = 30. A change of zero creates no heart animation.
        /// </summary>
        private void HandleOpinionChange(int oldpercent, int oldrating)
        {
            int oldpercentaccurate = 0;
            //We ranked up
            if((int)npcInteract.Opinion.CurrentRating+1 != oldrating)
            {
                oldpercentaccurate = (((int)npcInteract.Opinion.CurrentRating + 1)-oldrating)*100;
            }
            int heartchange = (int)(npcInteract.Opinion.GetRatingProgress() * 100) - oldpercent+ oldpercentaccurate;
            if (heartchange != 0)
            {
                relationshipThing = new RelationshipThing();
                
                // The animation is set up from the new 1-based level, the old percent and the size
                // of the change, with repeat turned off.
                relationshipThing.SetTest((int)npcInteract.Opinion.CurrentRating+1, oldpercent, heartchange);
                relationshipThing.repeat = false;
            }

        }

        /// <summary>
        /// Builds a text group key from ChatOptionGift, a reaction word and the opinion suffix. For
        /// example, a liked gift to an NPC at Like rating can give ChatOptionGiftGreat_Positive.
        /// Reactions other than DISLIKE and LIKE keep the word Ok.
        /// </summary>
        private string GetGiftTextBasedOnReaction(NPCReaction reaction)
        {
            string responsetext = "Ok";
            if (reaction == NPCReaction.DISLIKE)
            {
                responsetext = BaseGame.randgenerator.Next(2) == 0 ? "Bad" : "Hate";
            }
            else if (reaction == NPCReaction.LIKE)
            {
                // A liked gift that suits the NPC's current mood cheers them up: item 314 when
                // Tired, item 49 when Ill, any liked item when Sad or Unhappy, and liked food when
                // Ok. Each of these adds a happy reaction and sets the mood to BetterNow, which
                // later How are you answers read.
                if(npcInteract.chatSystem.HowAreYou == HowAreYouReaction.Tired)
                {
                    if(box.GetSelectedItem()==314)
                    {
                        responsetext = "Great";
                        npcInteract.Opinion.AddReaction(OpinionType.HAPPY, 1f, false);
                        npcInteract.chatSystem.HowAreYou = HowAreYouReaction.BetterNow;
                    }else
                    {
                        responsetext = "Good";
                    }
                }else if (npcInteract.chatSystem.HowAreYou == HowAreYouReaction.Ill)
                {
                    if (box.GetSelectedItem() == 49)
                    {
                        responsetext = "Great";
                        npcInteract.Opinion.AddReaction(OpinionType.HAPPY, 1f, false);
                        npcInteract.chatSystem.HowAreYou = HowAreYouReaction.BetterNow;

                    }
                    else
                    {
                        responsetext = "Good";
                    }
                }
                else if (npcInteract.chatSystem.HowAreYou == HowAreYouReaction.Sad || npcInteract.chatSystem.HowAreYou == HowAreYouReaction.Unhappy || (npcInteract.chatSystem.HowAreYou == HowAreYouReaction.Ok && LootManager.FullItemLookup[box.GetSelectedItem()].IsFood()))
                {
                    responsetext = "Great";
                    npcInteract.Opinion.AddReaction(OpinionType.HAPPY, 1f, false);
                    npcInteract.chatSystem.HowAreYou = HowAreYouReaction.BetterNow;
                }
                else
                {
                    // Other liked gifts pick Good or Great with even odds and leave the mood
                    // unchanged.
                    responsetext = BaseGame.randgenerator.Next(2) == 0 ? "Good" : "Great";
                }
            }
            return TextManager.GiveMeRandomTextFromGroup("ChatOptionGift" + responsetext, true, GetNPCModifier());
        }

        /// <summary>
        /// Goes back to the options of the same tier without touching CurrentOptions, which still
        /// hold the list shown before Gift was chosen.
        /// </summary>
        private void GiftCancel()
        {
            if ( currentTreeSection == ChatTreeSection.T1Gift )
                currentTreeSection = ChatTreeSection.T1Options;
            else if ( currentTreeSection == ChatTreeSection.T2Gift )
                currentTreeSection = ChatTreeSection.T2Options;
        }

        /// <summary>
        /// Handles going through the chatoption tree (either option taking us to the next or doing the current option)
        /// </summary>
        private void HandleProgressTreeInput()
        {
            // The bounds check stops a stale selectedOption from indexing an empty or shortened
            // option list.
            if (buttonDownOnUI && ( CurrentOptions.Count > selectedOption && selectedOption >= 0 ) )
            {
                if (((GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT)) || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.A) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverSelect != -1)))
                {
                    // CanExit can already be set while a section still reads input, for example
                    // after RPSEnd, so the press closes the chat instead of running a handler.
                    if (CanExit)
                    {
                        Finished = true;
                        return;
                    }
                    // The copy must be taken before a handler rebuilds CurrentOptions, because
                    // Draw animates OldOptions dropping away during the delay.
                    OldOptions.Clear();
                    OldOptions.AddRange(CurrentOptions);
                    // Every choice starts a new delay, including those that stay in an input
                    // section such as RPSRound, and Draw plays the swap animation until it passes.
                    ResponseDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + RESPONSE_MINIMUM_TIME;
                    switch (currentTreeSection)
                    {
                        case ChatTreeSection.Greeting:
                            HandleTreeLevel0Options();
                            break;
                        case ChatTreeSection.T1Options:
                            HandleTreeLevel1Options();
                            break;
                        case ChatTreeSection.T2Options:
                            HandleTreeLevel2Options();
                            break;
                        case ChatTreeSection.T2Favour:
                            HandleFavourOptions();
                            break;
                        case ChatTreeSection.T3Options:
                            HandleTreeLevel3Options();
                            break;
                        case ChatTreeSection.PlayRPSChoice:
                            HandleRPSChoice();
                            break;
                        case ChatTreeSection.RPSRound:
                            HandleRPSRound();
                            break;
                        case ChatTreeSection.RPSEnd:
                            // Bye after the mini-game result gives the tier-three farewell and
                            // makes the chat closable at once.
                            ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionByeT3", true, GetNPCModifier());
                            currentTreeSection = ChatTreeSection.T3Response;
                            CanExit = true;
                            SetUpClose();
                            break;
                    }
                    SoundManager.PlaySound("UITick");
                }
            }
            // Stick input repeats only after box.heldDelay, the item box's hold-to-repeat timer,
            // which is used here too. Letting go of the stick sets it to -1, so the next push
            // moves at once.
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > box.heldDelay)
            {
                StickDirection dir = BaseGame.GetLeftStickAsDirection();
                switch (dir)
                {
                    case StickDirection.LEFT:
                        MoveLeft();
                        box.heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + UI_ItemBox.INVENTORY_HELD_TIME_TILL_MOVE;
                        break;
                    case StickDirection.RIGHT:
                        MoveRight();
                        box.heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + UI_ItemBox.INVENTORY_HELD_TIME_TILL_MOVE;
                        break;
                }
                if(dir == StickDirection.NONE)
                {
                    box.heldDelay = -1;
                }
            }

            // The D-pad and the A and D keys move one step per press, whatever the stick timer
            // says.
            if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.DPadLeft) || BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.A))
            {
                MoveLeft();
            }
            if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.DPadRight) ||BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.D))
            {
                MoveRight();
            }
            // Hover changes the selection only when the mouse has actually moved, so a resting
            // pointer does not override a keyboard or pad selection.
            if(BaseGame.mouseInput.HasMouseLocationChanged(false) && mouseOverSelect!=-1 && mouseOverSelect!=selectedOption)
            {
                SoundManager.PlaySound("UITick");
                selectedOption = mouseOverSelect;
            }
        }

        /// <summary>
        /// Ok after the mini-game invitation starts the first round, Continue after the last round
        /// reports the winner, and any other choice is one of the three throws.
        /// </summary>
        private void HandleRPSRound()
        {
            ChatOption choice = CurrentOptions[selectedOption];
            if(choice == ChatOption.Ok)
            {
                ResponseText = "";
                CurrentOptions.Clear();
                CurrentOptions.Add(ChatOption.Baa);
                CurrentOptions.Add(ChatOption.Cluck);
                CurrentOptions.Add(ChatOption.Oink);
                currentTreeSection = ChatTreeSection.RPSRound;
                return;
            }
            if(choice == ChatOption.Continue)
            {
                // Each round adds to at most one score and play stops as soon as one score reaches
                // FirstToScore, so the scores differ here. If the player won, item 309 is queued
                // and given when the screen is cleaned up, not now.
                ResponseText = TextManager.GiveMeTextFromSingleLineGroup(playerScore < npcScore ? "ChatOptionRPSNPCWon" : "ChatOptionRPSPlayerWon",true);
                if (playerScore > npcScore)
                {
                    QueuedCleanupActions = () => { GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(309)); };
                }
                CurrentOptions.Clear();
                CurrentOptions.Add(ChatOption.Bye);
                selectedOption = 0;
                currentTreeSection = ChatTreeSection.RPSEnd;
                return;
            }

            CalculateRPSResult(choice);
            // Example: at player 2, NPC 1, a winning throw makes it 3 to 1, so the three throws
            // are replaced by a single Continue.
            if(playerScore<FirstToScore && npcScore<FirstToScore)
            {
                CurrentOptions.Clear();
                CurrentOptions.Add(ChatOption.Baa);
                CurrentOptions.Add(ChatOption.Cluck);
                CurrentOptions.Add(ChatOption.Oink);
                currentTreeSection = ChatTreeSection.RPSRound;
            }else
            {
                CurrentOptions.Clear();
                CurrentOptions.Add(ChatOption.Continue);
                selectedOption = 0;
            }
            
        }

        /// <summary>
        /// The NPC's throw is uniform over 0, 1 and 2, read as Baa, Cluck and Oink, as the reply
        /// text shows. Baa beats Cluck, Cluck beats Oink, Oink beats Baa, and a draw scores
        /// nothing. Each reply starts with the NPC's throw.
        /// </summary>
        private void CalculateRPSResult(ChatOption chosenOption)
        {
            int theirOption = BaseGame.randgenerator.Next(3);
            if(chosenOption == ChatOption.Baa)
            {
                if(theirOption == 0)
                {
                    ResponseText = "Baa\nA draw";
                }else if(theirOption == 1)
                {
                    playerScore++;
                    ResponseText = "Cluck\nYou win that round";
                }else if(theirOption == 2)
                {
                    npcScore++;
                    ResponseText = "Oink\nI win this round!";
                }
            }else if(chosenOption == ChatOption.Cluck)
            {
                if (theirOption == 0)
                {
                    npcScore++;
                    ResponseText = "Baa\nI win this round!";
                }
                else if (theirOption == 1)
                {
                    ResponseText = "Cluck\nA draw";
                }
                else if (theirOption == 2)
                {
                    ResponseText = "Oink\nYou win that round";
                    playerScore++;
                }
            }else if(chosenOption == ChatOption.Oink)
            {
                if (theirOption == 0)
                {
                    playerScore++;
                    ResponseText = "Baa\nYou win that round";
                }
                else if (theirOption == 1)
                {
                    npcScore++;
                    ResponseText = "Cluck\nI win this round!";
                }
                else if (theirOption == 2)
                {
                    ResponseText = "Oink\nA draw";
                }
            }
        }

        /// <summary>
        /// Yes leads into the rounds through a single Ok option. Declining returns to normal chat:
        /// the default options and a Response wait that leads to tier one.
        /// </summary>
        private void HandleRPSChoice()
        {
            ChatOption choice = CurrentOptions[selectedOption];
            if(choice == ChatOption.Yes)
            {
                ResponseText = TextManager.GiveMeTextFromSingleLineGroup("ChatOptionRPSAccept", true);
                CurrentOptions.Clear();
                CurrentOptions.Add(ChatOption.Ok);
                currentTreeSection = ChatTreeSection.RPSRound;
            }else
            {
                ResponseText = TextManager.GiveMeTextFromSingleLineGroup("ChatOptionRPSDecline", true);
                DefaultOptionsAfterIntro();
                currentTreeSection = ChatTreeSection.Response;
            }
        }

        /// <summary>
        /// Accept and Decline both move to T2Response and leave only Close. Accepting registers a
        /// task; declining gives the NPC a sad reaction.
        /// </summary>
        private void HandleFavourOptions()
        {
            ChatOption choice = CurrentOptions[selectedOption];
            currentTreeSection = ChatTreeSection.T2Response;
            switch(choice)
            {
                case ChatOption.AcceptFavour:
                    ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionAcceptFavour", true, GetNPCModifier());
                    // A delivery favour targets the favour's own NPCID, and other types target the
                    // NPC who asked; NPCFavourToAffect always refers to the NPC who asked.
                    GameStatePlayGame.player.ptm.AddTaskOverride(new GameTask(currentFavour.favourType, currentFavour.ItemID, currentFavour.Quantity, currentFavour.favourType==TaskType.DELIVERY ? currentFavour.NPCID : npcInteract.UniqueID) { NPCFavourToAffect= npcInteract.UniqueID});
                    SetUpClose();
                    break;
                case ChatOption.DeclineFavour:
                    ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionDeclineFavour", true, GetNPCModifier());
                    npcInteract.Opinion.AddReaction(OpinionType.SAD, 1, false);
                    SetUpClose();
                    break;
                default:
                    ResponseText = "Tier 3 response goes here!";
                    break;
            }
        }

        /// <summary>
        /// The selection stops at either end instead of wrapping, and the tick sound plays only
        /// when it actually moves.
        /// </summary>
        private void MoveLeft()
        {
            if (selectedOption > 0)
            {
                selectedOption--;
                SoundManager.PlaySound("UITick");
            }
        }

        private void MoveRight()
        {
            if (selectedOption < CurrentOptions.Count - 1)
            {
                selectedOption++;
                SoundManager.PlaySound("UITick");
            }
        }

        /// <summary>
        /// Bye and high-tier gossip both lead to closing; the T3Response wait that follows then
        /// allows exit.
        /// </summary>
        private void HandleTreeLevel3Options()
        {
            ChatOption level3Option = CurrentOptions[selectedOption];
            currentTreeSection = ChatTreeSection.T3Response;
            if(level3Option == ChatOption.Bye)
            {
                ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionByeT3", true, GetNPCModifier());
                SetUpClose();
            }else if(level3Option == ChatOption.HighTierGossip)
            {
                //Find what the secret line should be, and set it on the npc
                if (string.IsNullOrEmpty(npcInteract.chatSystem.secretline))
                {
                    // The secret is generated once and stored on the NPC's chat data; while that
                    // stored line is non-empty, asking again shows it instead of rolling a new
                    // one.
                    GetSecretLine();
                    npcInteract.chatSystem.secretline = ResponseText;
                }else
                {
                    ResponseText = npcInteract.chatSystem.secretline;
                }
                SetUpClose();

            }else
            {
                ResponseText = "Tier 3 response goes here!";
            }
        }

        /// <summary>
        /// Leaves a single Close option. With OnExitBranch set, the next T2Response wait allows
        /// exit instead of moving up a tier.
        /// </summary>
        private void SetUpClose()
        {
            OnExitBranch = true;
            CurrentOptions.Clear();
            CurrentOptions.Add(ChatOption.Close);
            selectedOption = 0;
        }

        /// <summary>
        /// Debug shortcut that depends on the section. In a gift view it gives the player another
        /// copy of the selected item. In T2Response it rolls a fresh gossip line without the
        /// per-NPC cache. Elsewhere it raises the NPC's rating.
        /// </summary>
        internal override void DebugAdd()
        {
            if(currentTreeSection == ChatTreeSection.T1Gift || currentTreeSection == ChatTreeSection.T2Gift)
            {
                if (box.GetSelectedItem() != -1)
                {
                    GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(box.GetSelectedItem()));
                    RefreshGiftBox();
                }
            }else if(currentTreeSection == ChatTreeSection.T2Response)
            {
                GetGossipLine();
            }
            else
            {
                npcInteract.Opinion.AddRating();
            }
            
        }

        /// <summary>
        /// Gift opens the second-tier gift view; any other choice builds the follow-up list and
        /// sets the reply for that choice.
        /// </summary>
        private void HandleTreeLevel2Options()
        {
            ChatOption level2Option = CurrentOptions[selectedOption];
            if(level2Option == ChatOption.Gift)
            {
                currentTreeSection = ChatTreeSection.T2Gift;
            }else
            {
                CurrentOptions.Clear();
                // Only an NPC at Love gets high-tier gossip in the follow-up list, and Bye starts
                // selected.
                CurrentOptions.Add(npcInteract.Opinion.CurrentRating == FriendshipRating.Love ? ChatOption.HighTierGossip : ChatOption.LowTierGossip);
                CurrentOptions.Add(ChatOption.Bye);
                selectedOption = 1;
                currentTreeSection = ChatTreeSection.T2Response;
                if (level2Option == ChatOption.Favour)
                {
                    // SetupFavour then switches to T2Favour with Accept and Decline, replacing the
                    // list built above.
                    ResponseText = "I really want you to help me out with this favour...";
                    SetupFavour();
                }else if(level2Option == ChatOption.LowTierGossip)
                {
                    //Find what the gossip line should be, and set it on the npc
                    if (string.IsNullOrEmpty(npcInteract.chatSystem.gossipline))
                    {
                        // Gossip is cached on the NPC just as secrets are, so repeat asks show the
                        // same line.
                        GetGossipLine();
                        npcInteract.chatSystem.gossipline = ResponseText;
                    }
                    else
                    {
                        ResponseText = npcInteract.chatSystem.gossipline;
                    }
                    SetUpClose();
                }
                else if (level2Option == ChatOption.Bye)
                {
                    ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionByeT2", true, GetNPCModifier());
                    SetUpClose();
                }
                else
                {
                    ResponseText = "Tier 2 response goes here!";
                }
            }
        }

        /// <summary>
        /// Chooses one gossip topic, records any info it reveals as known to the player, and falls
        /// back to a refusal line when the NPC will not share.
        /// </summary>
        internal void GetGossipLine()
        {

            // Gossip is shared at ratings above Neutral, or at or below Neutral when a charm is
            // available and affordable. The charm cost is charged only in that second case.
            if (npcInteract.Opinion.CurrentRating>FriendshipRating.Neutral || CanCharmForGossip())
            {
                if (npcInteract.Opinion.CurrentRating <= FriendshipRating.Neutral)
                {
                    GameStatePlayGame.player.ChangeBrass(-GameStatePlayGame.balance.GossipCharmCost);
                }
                for (int i = 1; i > 0; i--)
                {
                    // One roll from 0 to 99 chooses the topic by thresholds: below 10 an NPC's
                    // age, below 60 a birthday, below 80 an item rating, below 95 a regional line,
                    // otherwise a generic line. A topic with nothing to tell falls through to the
                    // next. Example: a roll of 5 with no resident found for age is handled as a
                    // birthday roll.
                    int rando = BaseGame.randgenerator.Next(100);
                    int unknownAgeNPC = GetNPCWithUnknownInfo(InfoType.AGE, npcInteract.GetAssociatedRegion());
                    bool stoppedDueAge = false;
                    if (rando < 10 && unknownAgeNPC != -1)
                    {
                        // An ID missing from the permanent lookup shows an error banner and leaves
                        // stoppedDueAge false, so the other topics are still tried.
                        if (SimManager.PermanentSimLookup.ContainsKey(unknownAgeNPC))
                        {
                            if (unknownAgeNPC != npcInteract.UniqueID)
                            {

                                ResponseText = TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionGossipAge", SimManager.PermanentSimLookup[unknownAgeNPC].Name, SimManager.PermanentSimLookup[unknownAgeNPC].GetCurrentAge().ToString());
                            }else
                            {
                                ResponseText = TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionGossipAgeSelf",  SimManager.PermanentSimLookup[unknownAgeNPC].GetCurrentAge().ToString());
                            }
                            stoppedDueAge = true;
                            // Marking the info as known is what GetNPCWithUnknownInfo checks when
                            // choosing later.
                            GameStatePlayGame.player.AddKnownInfo(SimManager.PermanentSimLookup[unknownAgeNPC] as ScriptSim_NPC, InfoType.AGE);
                        }else
                        {
                            BaseGame.AddBanner("Error finding NPCID " + unknownAgeNPC, Color.Red);
                        }
                    }

                    if (!stoppedDueAge)
                    {
                        int unknownBirthdayNPC = GetNPCWithUnknownInfo(InfoType.BIRTHDAY, npcInteract.GetAssociatedRegion());
                        // An item/rating pair for the NPC's item filter. X = -1 means nothing is
                        // unknown.
                        Point unknownItemRating = ItemRatingManager.GetUnknownItemInfoTier1(npcInteract.GetNPCItemFilter());
                        if (rando < 60 && unknownBirthdayNPC != -1)
                        {
                            ScriptSim_NPC otherNPC;
                            // The other-NPC line is used only when the chosen ID is not this NPC
                            // and resolves to a ScriptSim_NPC; otherwise the self line with this
                            // NPC's own birthday is used.
                            if (unknownBirthdayNPC != npcInteract.UniqueID && (otherNPC = SimManager.PermanentSimLookup[unknownBirthdayNPC] as ScriptSim_NPC) != null)
                            {
                                ResponseText = TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionGossipBirthdayOther", otherNPC.GetInfo(InfoType.BIRTHDAY), SimManager.PermanentSimLookup[unknownBirthdayNPC].Name);
                            } else
                            {
                                ResponseText = TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionGossipBirthday", npcInteract.GetInfo(InfoType.BIRTHDAY));
                            }
                            GameStatePlayGame.player.AddKnownInfo(SimManager.PermanentSimLookup[unknownBirthdayNPC] as ScriptSim_NPC, InfoType.BIRTHDAY);
                        }
                        else if (rando < 80 && unknownItemRating.X != -1)
                        {
                            ResponseText = GetLineAboutItem(unknownItemRating);
                            // Item rating knowledge is stored in the save data's player record,
                            // not on the player entity.
                            GameStatePlayGame.saveData.PlayerData.AddKnownItemRatingInfo(unknownItemRating);
                        }
                        else if (rando < 95)
                        {
                            // The regional group key is ChatOptionGossip followed by the name of
                            // the current region enum.
                            ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionGossip" + GameStatePlayGame.GetCurrentRegionEnum());
                        }
                        else
                        {
                            ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionGossip");
                        }
                    }
                }
            }else if(npcInteract.Opinion.CurrentRating < FriendshipRating.Neutral)
            {
                // Without enough friendship and no usable charm, the refusal text depends on the
                // rating: negative below Neutral, neutral at Neutral.
                ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionAskInfo_Negative");
            }
            else if (npcInteract.Opinion.CurrentRating == FriendshipRating.Neutral)
            {
                ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionAskInfo_Neutral");
            }
        }

        /// <summary>
        /// All four conditions must hold: rating at or below Neutral, the charm owned, the charm
        /// not yet used, and enough brass for GossipCharmCost.
        /// </summary>
        private bool CanCharmForGossip()
        {
            if (npcInteract.Opinion.CurrentRating <= FriendshipRating.Neutral && GameStatePlayGame.HasCharm && !GameStatePlayGame.usedCharm && GameStatePlayGame.player.BrassCount >= GameStatePlayGame.balance.GossipCharmCost)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The key is built as Item, the id, _Rating, the rating; for example, item 12 at rating 3
        /// gives Item12_Rating3. Text that starts with "Placeholder for " is treated as missing,
        /// and a sentence naming the item from LootManager is built instead.
        /// </summary>
        private static string GetLineAboutItem(Point iteminfo)
        {
            string textIdentifier = "Item" + iteminfo.X + "_Rating" + iteminfo.Y;
            if (TextManager.DoesTextExist(textIdentifier) && !TextManager.GiveMeTextFromSingleLineGroup(textIdentifier, true).StartsWith("Placeholder for "))
            {
                return TextManager.GiveMeTextFromSingleLineGroup(textIdentifier, true);
            }
            else
            {
                return "Give info about item " + LootManager.FullItemLookup[iteminfo.X].Name + " here for rating " + iteminfo.Y;
            }
        }

        /// <summary>
        /// Draws without replacement. It picks a random resident of the region and returns it if
        /// the player lacks that info; otherwise it removes that resident and tries again. The last
        /// candidate left is returned without a KnowsInfo check, so -1 comes back only for a region
        /// with no residents. Example: with three residents whose info is all known, two are
        /// removed and the third is returned.
        /// </summary>
        private int GetNPCWithUnknownInfo(InfoType info, int region)
        {
            List<int> chars = SimManager.GrabHavenCharacters(region);
            if (chars.Count == 0)
            {
                return -1;
            }
            while (chars.Count > 1)
            {
                int pick = BaseGame.randgenerator.Next(chars.Count);
                if (!GameStatePlayGame.player.KnowsInfo(info, chars[pick]))
                {
                    return chars[pick];
                }
                else
                {
                    chars.RemoveAt(pick);
                }
            }
            return chars[0];
        }

        /// <summary>
        /// Refuses below Neutral and gives the neutral refusal at ratings up to Friendly; only
        /// ratings above Friendly reach the secrets.
        /// </summary>
        internal void GetSecretLine()
        {
            if (npcInteract.Opinion.CurrentRating < FriendshipRating.Neutral)
            {
                ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionAskInfo_Negative");
            }
            else if (npcInteract.Opinion.CurrentRating <= FriendshipRating.Friendly)
            {
                ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionAskInfo_Neutral");
            }
            else
            {


                // Rolls 0 to 7. Rolls 0 to 5 choose one of the three liked or three hated items to
                // reveal; 6 gives a generic secret; 7 gives a tier-two item rating, or a generic
                // secret if no such rating is unknown.
                int random = BaseGame.randgenerator.Next(8);
                InfoType pickType = InfoType.AGE;
                string text = "";
                switch (random)
                {
                    case 0:
                        pickType = InfoType.LIKE_1;
                        text = "ChatOptionSecretLikedItem";
                        break;
                    case 1:
                        pickType = InfoType.HATE_1;
                        text = "ChatOptionSecretHatedItem";
                        break;
                    case 2:
                        pickType = InfoType.LIKE_2;
                        text = "ChatOptionSecretLikedItem";
                        break;
                    case 3:
                        pickType = InfoType.HATE_2;
                        text = "ChatOptionSecretHatedItem";
                        break;
                    case 4:
                        pickType = InfoType.LIKE_3;
                        text = "ChatOptionSecretLikedItem";
                        break;
                    case 5:
                        pickType = InfoType.HATE_3;
                        text = "ChatOptionSecretHatedItem";
                        break;
                    case 6:
                        ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionSecret");
                        break;
                    case 7:
                        Point iteminfo = ItemRatingManager.GetUnknownItemInfoTier2(npcInteract.GetNPCItemFilter());
                        if (iteminfo.X != -1)
                        {
                            ResponseText = GetLineAboutItem(iteminfo);
                            GameStatePlayGame.saveData.PlayerData.AddKnownItemRatingInfo(iteminfo);
                        }
                        else
                        {
                            ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionSecret");
                        }
                        break;
                }
                int idtogive = GetNPCWithUnknownInfo(pickType, npcInteract.GetAssociatedRegion());
                // A like or hate reveal needs a resident to name. When that resident is not the
                // speaker, OtherNPC is appended to the text key and the resident's name is filled
                // in.
                if (random < 6 && idtogive != -1)
                {
                    // Once the speaker's count for the season is over the limit, the limit line
                    // replaces the reveal and nothing is recorded.
                    if (npcInteract.saveData.InfoRevealedThisSeason>INFO_PER_NPC_PER_SEASON)
                    {
                        ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionSecretInfoLimit");
                    }
                    else
                    {
                        if (idtogive == npcInteract.UniqueID)
                        {
                            ResponseText = TextManager.GiveMeRandomTextFromGroupWithSubstitution(text, npcInteract.GetInfo(pickType));
                        }
                        else
                        {
                            ScriptSim_NPC npc = SimManager.PermanentSimLookup[idtogive] as ScriptSim_NPC;
                            ResponseText = TextManager.GiveMeRandomTextFromGroupWithSubstitution(text + "OtherNPC", SimManager.PermanentSimLookup[idtogive].Name, npc.GetInfo(pickType));
                        }
                        GameStatePlayGame.player.AddKnownInfo(SimManager.PermanentSimLookup[idtogive] as ScriptSim_NPC, pickType);
                        // The reveal counts against the speaker's seasonal limit even when the
                        // info belongs to another NPC.
                        npcInteract.saveData.InfoRevealedThisSeason++;
                    }


                }
                else
                {
                    // In the other cases, with even odds and only if this NPC's home has a secret
                    // box, the reply is replaced by a line carrying the box's code from the save
                    // data.
                    if (BaseGame.randgenerator.Next(2) == 1 && CanNPCGiveSecretBoxNumber())
                    {
                        ResponseText = TextManager.GiveMeRandomTextFromGroupWithSubstitution("ChatOptionSecretBox", GameStatePlayGame.saveData.AcquireCodeForSecretBox(npcInteract.AssociatedHome).ToString());
                    }

                }
            }
        }

        /// <summary>
        /// Whether this NPC has the secret box spawned for them or the player knows about
        /// </summary>
        /// <returns></returns>
        private bool CanNPCGiveSecretBoxNumber()
        {
            // Checked in order. A saved box record decides on its own: the code is allowed unless
            // the box's contents were already taken. Without a record, either the home's
            // HasSecretBox flag or a FamilySecretBox interactable in the world allows it.
            if (GameStatePlayGame.saveData.SavedSecretBoxes.ContainsKey(npcInteract.AssociatedHome))
            {
                if (GameStatePlayGame.saveData.SavedSecretBoxes[npcInteract.AssociatedHome].BoxContentsTakenForGeneration)
                {
                    return false;
                }
                return true;
            }
            if (GameStatePlayGame.Overview.HomeLookup.ContainsKey(npcInteract.AssociatedHome) && GameStatePlayGame.Overview.HomeLookup[npcInteract.AssociatedHome].HasSecretBox)
            {
                return true;
            }

            if (GameStatePlayGame.FindInteractableOfTypeForHomeID((InteractType.FamilySecretBox), npcInteract.AssociatedHome) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the NPC as having asked today before the player answers, so even a declined favour
        /// uses up the day's favour.
        /// </summary>
        private void SetupFavour()
        {
            currentTreeSection = ChatTreeSection.T2Favour;
            CurrentOptions.Clear();
            CurrentOptions.Add(ChatOption.AcceptFavour);
            CurrentOptions.Add(ChatOption.DeclineFavour);
            ScriptSim_NPC npc;
            if ((npc = npcInteract) != null) npc.HadFavourForDay = true;
            currentFavour = new Favour(npcInteract.UniqueID);
        }
        /// <summary>
        /// Gives the suffix to use when looking up the chat
        /// </summary>
        /// <returns></returns>
        private string GetNPCModifier()
        {
            // Maps the rating to one of three suffixes added to text group keys; Neutral, Friendly
            // and any rating not listed share _Neutral.
            switch (npcInteract.Opinion.CurrentRating)
            {
                case FriendshipRating.Unfriendly:
                case FriendshipRating.Dislike:
                case FriendshipRating.Hatred:
                    return "_Negative";
                case FriendshipRating.Neutral:
                case FriendshipRating.Friendly:
                    return "_Neutral";
                case FriendshipRating.Like:
                case FriendshipRating.Love:
                    return "_Positive";
                default:
                    return "_Neutral";
            }
        }

        /// <summary>
        /// Gift opens the first-tier gift view; Continue steps through dialogue; other choices
        /// build the second-level list and set the reply.
        /// </summary>
        private void HandleTreeLevel1Options()
        {
            ChatOption level1Option = CurrentOptions[selectedOption];
            if(level1Option == ChatOption.Gift)
            {
                currentTreeSection = ChatTreeSection.T1Gift;
            }else
            {
                CurrentOptions.Clear();
                // Continue moves to the next line of a multi-line introduction or repeat and tells
                // the scripted sequence manager that the character spoke.
                if(level1Option == ChatOption.Continue)
                {
                    currentLine++;
                    ResponseText = npcInteract.GetInteractDialogue(currentLine);
                    ScriptedSequenceManager.HandleCharacterSpoke(npcInteract.UniqueID, npcInteract.TextContext);
                    ChoiceSetupForIntroduce();
                }else
                {
                    // A favour can come from the random ShouldAskForFavour roll, or from a Busy
                    // mood on a day when no favour has been asked yet.
                    bool favourAvailable = level1Option == ChatOption.HowAreYou && ShouldAskForFavour();
                    if (level1Option == ChatOption.HowAreYou)
                    {
                        // A mood equal to MAX is replaced by a random value from 0 to 9 and stored
                        // on the NPC, so later asks reuse it. Illness overrides any mood.
                        if (npcInteract.chatSystem.HowAreYou == HowAreYouReaction.MAX)
                        {
                            npcInteract.chatSystem.HowAreYou = (HowAreYouReaction)BaseGame.randgenerator.Next(10);
                        }
                        if(npcInteract.saveData.Ill)
                        {
                            npcInteract.chatSystem.HowAreYou = HowAreYouReaction.Ill;
                        }
                        // A Busy NPC who already asked a favour today is shown as Ok instead.
                        if (npcInteract.chatSystem.HowAreYou == HowAreYouReaction.Busy)
                        {
                            if (HadFavourToday())
                            {
                                npcInteract.chatSystem.HowAreYou = HowAreYouReaction.Ok;
                            }
                            else
                            {
                                favourAvailable = true;
                            }
                        }
                    }
                    // The first option is Favour when a favour is on offer and Gift otherwise;
                    // gossip, the middle option, starts selected.
                    CurrentOptions.Add(favourAvailable ? ChatOption.Favour : ChatOption.Gift);
                    CurrentOptions.Add(ChatOption.LowTierGossip);
                    CurrentOptions.Add(ChatOption.Bye);
                    selectedOption = 1;
                    currentTreeSection = ChatTreeSection.T1Response;
                    switch (level1Option)
                    {
                        case ChatOption.HowAreYou:
                            // A Busy NPC keeps the Busy mood text while the Favour option appears;
                            // other favour cases show the favour request text. For example, a
                            // Tired NPC at Neutral uses the key ChatOptionHowAreYouTired_Neutral.
                            if (favourAvailable && npcInteract.chatSystem.HowAreYou!= HowAreYouReaction.Busy)
                            {
                                ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionFavour", true, GetNPCModifier());
                            }
                            else
                            {
                                ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionHowAreYou" + npcInteract.chatSystem.HowAreYou.ToString(), true, GetNPCModifier());
                            }
                            break;
                        case ChatOption.TaskInfo:
                            // The first answer is stored on the NPC and shown again afterwards,
                            // and that includes a refusal given at a low rating.
                            if (string.IsNullOrEmpty(npcInteract.chatSystem.infoline))
                            {
                                if (npcInteract.Opinion.CurrentRating < FriendshipRating.Neutral)
                                {
                                    ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionAskInfo_Negative");
                                }
                                else
                                {
                                    ResponseText = GetChatBasedOnCurrentTasks();
                                    if (ResponseText == "")
                                    {
                                        ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionAskInfo");
                                    }
                                }

                                npcInteract.chatSystem.infoline = ResponseText;
                            }else
                            {
                                ResponseText = npcInteract.chatSystem.infoline;
                            }
                            break;
                        case ChatOption.Repeat:
                            saidrepeat = true;
                            //Find Text in Repeat Line first line
                            currentLine = 0;
                            npcInteract.TextContext = npcInteract.saveData.RepeatLine;
                            ResponseText = npcInteract.GetInteractDialogue(currentLine);
                            maxLinecount = npcInteract.GetGroupCount();
                            ChoiceSetupForIntroduce();
                            currentTreeSection = ChatTreeSection.T1Options;
                            break;
                        default:
                            ResponseText = "Tier 1 response goes here!";
                            break;
                    }
                }

            }
        }

        /// <summary>
        /// Returns a line to use notifying that an NPC needs a certain key item for example. Empty return says for the main chat code to do its own thing
        /// </summary>
        /// <returns></returns>
        private string GetChatBasedOnCurrentTasks()
        {
            // Adds one hint group for each matching active task, so two tasks of the same type
            // double that hint's chance in the random pick. Other task types add nothing, and with
            // no match the empty string tells the caller to use its default line.
            List<string> hints = new List<string>();
            for (int i = 0; i < GameStatePlayGame.player.ptm.GameTasks.Count; i++)
            {
                switch (GameStatePlayGame.player.ptm.GameTasks[i].taskType)
                {
                    case TaskType.FEED_PIGS:
                        hints.Add("ChatTaskHintFeedPigs");
                        break;
                    case TaskType.PICK_DANDELION:
                        hints.Add("ChatTaskHintDandelion");
                        break;
                    case TaskType.OFFERING:
                        hints.Add("ChatTaskHintOffering");
                        break;
                }
            }
            if (hints.Count>0)
            {
                return TextManager.GiveMeRandomTextFromGroup(hints[BaseGame.randgenerator.Next(hints.Count)], true, "");
            }
            return "";
        }

        /// <summary>
        /// NPC ID 0, an NPC with no home (-1) and babies never ask, even with ForceFavour.
        /// Otherwise the chance is one in ten.
        /// </summary>
        private bool ShouldAskForFavour()
        {
            if (HadFavourToday() && !ForceFavour)
            {
                return false;
            }
            if(npcInteract.UniqueID == 0 || npcInteract.AssociatedHome == -1 || npcInteract.IsBaby())
            {
                return false;
            }
            return BaseGame.randgenerator.Next(10) <1 || ForceFavour;
        }

        private bool HadFavourToday()
        {
            return npcInteract.HadFavourForDay;
        }

        /// <summary>
        /// Sets the greeting or the first introduction line, fills the options, then moves to a
        /// Response wait unless the sibling mini-game offer takes over.
        /// </summary>
        private void HandleTreeLevel0Options()
        {
            ChatOption level0option = CurrentOptions[selectedOption];
            if(level0option == ChatOption.Greeting)
            {
                
                // Night comes first; otherwise hours before 12 count as morning and the rest as
                // afternoon.
                if(GameStatePlayGame.IsNight())
                {
                    ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionGreetingEvening");
                }
                else if (GameStatePlayGame.TimeOfDay < 12)
                {
                    ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionGreetingMorning");
                }else
                { 
                    ResponseText = TextManager.GiveMeRandomTextFromGroup("ChatOptionGreetingAfternoon");
                }
                
            }
            else if(CurrentOptions[selectedOption]== ChatOption.Introduce)
            {
                // SetTextAndCheckIsWholeGroup prepares the NPC's text context. currentLine is
                // still 0 from Setup, so the first line shows, and the group size sets how many
                // Continue steps follow.
                saidintro = true;
                npcInteract.SetTextAndCheckIsWholeGroup();
                ResponseText = npcInteract.GetInteractDialogue(currentLine);
                maxLinecount = npcInteract.GetGroupCount();
                ScriptedSequenceManager.HandleCharacterSpoke(npcInteract.UniqueID, npcInteract.TextContext);
            }
            // An introduction can keep a lone Continue option; every other case gets the default
            // three.
            if (CurrentOptions[selectedOption] != ChatOption.Introduce)
            {
                DefaultOptionsAfterIntro();
            }else
            {
                ChoiceSetupForIntroduce();
            }
            //If we're doing a game, ignore the rest
            if (npcInteract.UniqueID == ScriptSim_NPC.SIBLING_ID && GameStatePlayGame.SiblingRPSGame)
            {
                // When the sibling's flag is set, the invitation replaces the greeting or
                // introduction set above. Clearing the flag makes the offer once.
                ResponseText = TextManager.GiveMeTextFromSingleLineGroup("ChatOptionRPSIntro", true);
                CurrentOptions.Clear();
                CurrentOptions.Add(ChatOption.Yes);
                CurrentOptions.Add(ChatOption.No);
                GameStatePlayGame.SiblingRPSGame = false;
                currentTreeSection = ChatTreeSection.PlayRPSChoice;
            }else
            {
                currentTreeSection = ChatTreeSection.Response;
            }
        }

        private void ChoiceSetupForIntroduce()
        {
            if (currentLine >= maxLinecount - 1)
            {
                DefaultOptionsAfterIntro();
            }
            else
            {
                CurrentOptions.Clear();
                CurrentOptions.Add(ChatOption.Continue);
            }
        }

        /// <summary>
        /// Give the basic three options you get after introducing
        /// </summary>
        private void DefaultOptionsAfterIntro()
        {
            CurrentOptions.Clear();
            CurrentOptions.Add(ChatOption.Gift);
            CurrentOptions.Add(ChatOption.HowAreYou);
            // The third slot is Repeat only when all of these hold: the NPC has a repeat line, the
            // player has no active task, Repeat has not been used this chat, and either no
            // introduction was given or it ran to more than one line. Otherwise it is TaskInfo.
            // HowAreYou, at index 1, starts selected.
            if (CanSimRepeatLine() && GameStatePlayGame.player.ptm.activeTask == null)
            {
                if(
                    (!saidintro || maxLinecount>1) && !saidrepeat)
                {
                    CurrentOptions.Add(ChatOption.Repeat);
                }else
                {
                    CurrentOptions.Add(ChatOption.TaskInfo);
                }
            }else
            {
                CurrentOptions.Add(ChatOption.TaskInfo);
            }
            
            selectedOption = 1;
        }

        /// <summary>
        /// Whether this NPC has a line that can be repeated
        /// </summary>
        /// <returns></returns>
        private bool CanSimRepeatLine()
        {
            // Any non-empty saved repeat line counts.
            return npcInteract.saveData.RepeatLine != "";
        }
        /// <summary>
        /// Draws in layers: the scoreboard, the options, then either the gift view or the reply
        /// bubble, then the favour text, the character panel and finally the heart. The bubble's
        /// rectangle is kept so that the heart can be placed above it.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            Rectangle responseBox = new Rectangle();
            // The score is shown only during rounds, as Player x : NPC y at the top centre.
            if (currentTreeSection == ChatTreeSection.RPSRound)
            {
                UI_TileBox box = new UI_TileBox(new Rectangle(BaseGame.GameWindowWidth / 2 - 150, 10, 300, 72), GameStatePlayGame.SimpleTileBoxSource);
                box.Draw(game);
                game.DrawStyledString(string.Format("Player {0} : NPC {1}", playerScore, npcScore), new Vector2(BaseGame.GameWindowWidth / 2, 50), TextStyleEnum.HEADING, TextAlignment.CENTER, GlobalFonts.HeadingsFont);
            }
            // After the delay the live options are drawn with their highlight, except in the gift
            // sections.
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > ResponseDelay)
            {
                if (currentTreeSection != ChatTreeSection.T1Gift && currentTreeSection != ChatTreeSection.T2Gift)
                {
                    DrawOptions(game, CurrentOptions, selectedOption, 0);
                }
            }else
            {
                // During the delay the old set drops with a bounce ease from 0 to FINAL_DROP_VALUE
                // pixels over RESPONSE_MINIMUM_TIME, timed from the moment of the choice. A
                // selection of -1 draws no highlight.
                DrawOptions(game, OldOptions, -1, (int)PennerDoubleAnimation.BounceEaseOut(BaseGame.gametime.TotalGameTime.TotalSeconds - (ResponseDelay-RESPONSE_MINIMUM_TIME),0, FINAL_DROP_VALUE,RESPONSE_MINIMUM_TIME));
                // In the last POPUP_TIME seconds the new set rises. The linear term grows from 0
                // to FINAL_POPUP_VALUE, so the offset falls from 300 to 0. Example: 0.25 seconds
                // before the delay ends, the offset is 300 - 150 = 150.
                if (ResponseDelay - BaseGame.gametime.TotalGameTime.TotalSeconds < POPUP_TIME && currentTreeSection != ChatTreeSection.T1Gift && currentTreeSection != ChatTreeSection.T2Gift)
                {
                    DrawOptions(game,CurrentOptions, -1, (int)FINAL_POPUP_VALUE- (int)PennerDoubleAnimation.Linear(BaseGame.gametime.TotalGameTime.TotalSeconds - (ResponseDelay - POPUP_TIME), 0, FINAL_POPUP_VALUE, POPUP_TIME));
                }
            }
            // The gift view shows the item grid, the NPC's known likes and dislikes, and the
            // accept and cancel hints, whose hover results feed the next Update.
            if (currentTreeSection == ChatTreeSection.T1Gift || currentTreeSection == ChatTreeSection.T2Gift)
            {
                UI_Helpers.DrawSpriteAndGetDrawnSize(game, 7584, new Point(300, 250) + new Point(0, 0));
                box.Draw(game);
                DrawNPCLikeDislikes(game);
                mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.ChatSystem_AcceptGift, MappingLookup.UI_ACCEPT);
                mouseOverCancel = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.ChatSystem_CancelGift, MappingLookup.UI_CANCEL);
            }
            else if (ResponseText != "")
            {
                // TileBoxSources is indexed by the rating's integer value, so the bubble style
                // follows the friendship level. An extra 40 is passed while a heart animation
                // exists.
                responseBox = UI_Helpers.DrawWordsInAdjustedBoxSize(game, ResponseText, UIPositionManager.ChatSystem_ResponseBox.OnScreenRect.Center, TextStyleEnum.SPECIAL, GameStatePlayGame.TileBoxSources[(int)npcInteract.Opinion.CurrentRating], UIPositionManager.ChatSystem_ResponseBox.OnScreenRect.Width, relationshipThing !=null?40:0);
                // The four tail sprites form a two-by-two block at the NPC's on-screen x,
                // straddling the bubble's bottom edge in 32-pixel steps.
                int textiboxtilex = GameStatePlayGame.TileBoxSources[(int)npcInteract.Opinion.CurrentRating].TopLeft+180;
                UI_Helpers.DrawExpandedSprite(game, textiboxtilex, new Point(GetNPCMiddleXScreenPos()-32, responseBox.Bottom-32), Color.White);
                UI_Helpers.DrawExpandedSprite(game, textiboxtilex + 1, new Point(GetNPCMiddleXScreenPos(), responseBox.Bottom-32), Color.White);
                UI_Helpers.DrawExpandedSprite(game, textiboxtilex + 60, new Point(GetNPCMiddleXScreenPos() - 32, responseBox.Bottom), Color.White);
                UI_Helpers.DrawExpandedSprite(game, textiboxtilex + 61, new Point(GetNPCMiddleXScreenPos(), responseBox.Bottom), Color.White);
            }

            // The favour's own text is drawn only while the Accept or Decline choice is open.
            if (currentFavour != null && currentFavour.Text != "" && currentTreeSection == ChatTreeSection.T2Favour)
            {
                UI_Helpers.DrawWordsInBox(game, currentFavour.Text, UIPositionManager.ChatSystem_FavourBox.OnScreenRect, TextStyleEnum.SPECIAL, GameStatePlayGame.TileBoxSources[(int)npcInteract.Opinion.CurrentRating]);
            }

            DrawCharacterBox(game);

            if (GameStatePlayGame.DrawDebug)
            {
                game.DrawStyledString(currentTreeSection.ToString(), new Vector2(10, 10), TextStyleEnum.HEADING, TextAlignment.LEFT);
            }
            //Drawn after the character so it shows on top of it
            if (relationshipThing != null)
            {
                // The heart sits 86 pixels left of the bubble's centre and 72 above its top. When
                // no bubble was drawn this frame, responseBox is still the default empty rectangle
                // at the origin.
                relationshipThing.Draw(game, new Point(responseBox.Center.X - 86, responseBox.Y-72), UIPositionManager.ChatSystem_Heart.OnScreenPosition);
            }
        }

        /// <summary>
        /// Shows up to three liked and three hated items from the NPC's info preset, each only once
        /// the player knows that slot. Positions are fixed 60 pixels apart, so unknown slots leave
        /// gaps.
        /// </summary>
        private void DrawNPCLikeDislikes(BaseGame game)
        {
            Point itemDrawLoc = UIPositionManager.ChatSystem_RelationLikeItem.OnScreenPosition;
            int offsetBetweenItem = 60;
            UI_TileBox box = new UI_TileBox(UIPositionManager.ChatSystem_ItemBox.OnScreenRect, GameStatePlayGame.TileBoxSources[(int)npcInteract.Opinion.CurrentRating]);
            box.Draw(game);
            UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 47594, UIPositionManager.ChatSystem_RelationLikeIcon.OnScreenPosition);
            UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 47596, UIPositionManager.ChatSystem_RelationHateIcon.OnScreenPosition);
            if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_1, npcInteract.UniqueID))
            { if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Likes[0], itemDrawLoc.X, itemDrawLoc.Y)) { string name = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Likes[0]].Name; } }
            if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_2, npcInteract.UniqueID))
            { if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Likes[1], itemDrawLoc.X + offsetBetweenItem, itemDrawLoc.Y)) { string name = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Likes[1]].Name; } }
            if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_3, npcInteract.UniqueID))
            { if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Likes[2], itemDrawLoc.X + offsetBetweenItem * 2, itemDrawLoc.Y)) { string name = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Likes[2]].Name; } }

            // The dislike row takes its own y but the like row's x, so the two rows line up in
            // columns.
            itemDrawLoc = UIPositionManager.ChatSystem_RelationDislikeItem.OnScreenPosition;
            itemDrawLoc.X = UIPositionManager.ChatSystem_RelationLikeItem.OnScreenPosition.X;
            if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_1, npcInteract.UniqueID))
            { if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Hates[0], itemDrawLoc.X, itemDrawLoc.Y)) { string name = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Hates[0]].Name; } }
            if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_2, npcInteract.UniqueID))
            { if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Hates[1], itemDrawLoc.X + offsetBetweenItem, itemDrawLoc.Y)) { string name = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Hates[1]].Name; } }
            if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_3, npcInteract.UniqueID))
            { if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Hates[2], itemDrawLoc.X + offsetBetweenItem * 2, itemDrawLoc.Y)) { string name = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npcInteract.NPCInfoPreset].Hates[2]].Name; } }
        }

        //Screen X position of the middle of the NPC
        private int GetNPCMiddleXScreenPos()
        {
            // Converts the NPC's world centre to screen x by subtracting the camera window's left
            // edge.
            int offset = npcInteract.moveComp.Location.Center.X - BaseGame.CameraWindowRect.Location.X;
            return offset;
        }

        /// <summary>
        /// The panel shows the name, the NPC's animation centred and lifted 10 pixels, and the
        /// friendship label. While the NPC waits for items, a request box lists each wanted item
        /// with its given/count.
        /// </summary>
        private void DrawCharacterBox(BaseGame game)
        {
            UI_TileBox box = new UI_TileBox(UIPositionManager.ChatSystem_CharacterBox.OnScreenRect, GameStatePlayGame.TileBoxSources[(int)npcInteract.Opinion.CurrentRating]);
            box.Draw(game);
            game.DrawStyledString(npcInteract.Name, new Vector2(UIPositionManager.ChatSystem_CharacterBox.OnScreenRect.Center.X, UIPositionManager.ChatSystem_CharacterBox.OnScreenRect.Location.Y + 30), TextStyleEnum.HEADING, TextAlignment.CENTER);
            npcInteract.AnimComp.EditorDraw(game, new Rectangle(UIPositionManager.ChatSystem_CharacterBox.OnScreenRect.Center - npcInteract.moveComp.Location.Size / new Point(2) - new Point(0, 10), npcInteract.moveComp.Location.Size), npcInteract.UniqueID);
            game.DrawStyledString(npcInteract.Opinion.GetFriendshipRatingContext(), new Vector2(UIPositionManager.ChatSystem_CharacterBox.OnScreenRect.Center.X, UIPositionManager.ChatSystem_CharacterBox.OnScreenRect.Bottom - 20), TextStyleEnum.HEADING, TextAlignment.CENTER);
            if (npcInteract.IsWaitingForItems())
            {
                box = new UI_TileBox(new Rectangle(240, 10, 340, 120), GameStatePlayGame.TileBoxSources[(int)npcInteract.Opinion.CurrentRating]);
                box.Draw(game);
                game.DrawStyledString(npcInteract.GetShortTextForAwaitingGiftTask(), new Vector2(box.Location.X + 30, box.Location.Y + 20), TextStyleEnum.HEADING, TextAlignment.LEFT, default(SpriteFont), box.Location.Width - 40);
                List<ItemRequest> items = npcInteract.GetItemsWantedList();
                for (int i = 0; i < items.Count; i++)
                {
                    // Icons are 68 pixels apart and centred on the box, at centreX - n*34 + 34 +
                    // i*68; three items sit at centre-68, centre and centre+68.
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[items[i].UID].spriteIdx, new Point((box.Location.Center.X - items.Count * 34 + 34 + i * 68), box.Location.Y + 70));
                    game.DrawStyledString(items[i].Given + "/" + items[i].Count, new Vector2(box.Location.Center.X - items.Count * 34 + 34 + i * 68 - 12, box.Location.Y + 90), TextStyleEnum.HEADING, TextAlignment.LEFT);

                }
            }
        }

        //Draw the options side by side, centred on screen
        private void DrawOptions(BaseGame game, List<ChatOption> options, int selected, int heightOffset)
        {
            int offsetBetweenOptions = 250;
            // The left-most centre is half the window width minus half the spread. Example: in a
            // 1280-wide window, three options give 640 - 250 = 390, so the centres are 390, 640
            // and 890; two options give 515 and 765.
            int texthalfsize = BaseGame.GameWindowWidth / 2 - (options.Count > 1 ? (int)(offsetBetweenOptions * ((options.Count - 1) / 2f)) : 0);
            // The selected option bobs up and down by up to 4 pixels.
            int sineMod = (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 4) * 4);
            // Reset on each call and then set to the last option under the pointer. When Draw
            // calls this twice in one frame during the delay, Update reads the result of the later
            // call.
            mouseOverSelect = -1;
            for (int i = 0; i < options.Count; i++)
            {
                Rectangle drawRect = new Rectangle(new Point(texthalfsize + (i * offsetBetweenOptions) - (UIPositionManager.ChatSystem_OptionCentre).OnScreenRect.Width / 2, (UIPositionManager.ChatSystem_OptionCentre).OnScreenPosition.Y + (i == selected ? sineMod : 0) + heightOffset),
                    new Point((UIPositionManager.ChatSystem_OptionCentre).OnScreenRect.Width, (UIPositionManager.ChatSystem_OptionCentre).OnScreenRect.Height));
                UI_Helpers.DrawStretchedElement(game, i == selected ? 7868 : 7864, drawRect.Location, drawRect.Width);
                UI_Helpers.DrawSprite(game, i == selected ? 7871 : 7867, new Point(drawRect.Center.X - 14, drawRect.Y));
                game.DrawStyledString(TextManager.GiveMeTextFromSingleLineGroup("ChatOption_" + options[i].ToString()), drawRect.Center.ToVector2(), TextStyleEnum.BUTTON_TEXT, TextAlignment.CENTER);
                if(drawRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    mouseOverSelect = i;
                }

                // Over a low-tier gossip option, a buy banner appears when a charm could pay for
                // gossip. Its text is greyed out when the player has less than GossipCharmCost,
                // and the brass counter is drawn with it.
                if (options[i] == ChatOption.LowTierGossip && GameStatePlayGame.HasCharm && !GameStatePlayGame.usedCharm && npcInteract.Opinion.CurrentRating <= FriendshipRating.Neutral)
                {
                    UI_Helpers.DrawStretchedElement(game, i == selected ? 7868 : 7864, new Point( drawRect.Center.X -280/2, UIPositionManager.ChatSystem_OptionCentre.OnScreenPosition.Y-70), 280);
                    game.DrawStyledString("Buy gossip (50 brass)", new Vector2(drawRect.Center.X, UIPositionManager.ChatSystem_OptionCentre.OnScreenPosition.Y-40 ), GameStatePlayGame.player.BrassCount>=GameStatePlayGame.balance.GossipCharmCost ? TextStyleEnum.BUTTON_TEXT :TextStyleEnum.BUTTON_TEXT_DISABLED, TextAlignment.CENTER);
                    UI_Helpers.DrawBrassCounter(game, Point.Zero, GameStatePlayGame.player.BrassCount);
                }

            }
        }
    }
}
