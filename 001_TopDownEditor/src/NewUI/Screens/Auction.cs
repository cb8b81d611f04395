/*
 * Runs the auction dialogue overlay: a UI root that blurs the world without pausing time and shows
 * a dialogue box for the auctioneer, with Bid and Leave options. On opening it looks up the
 * current level's auction, switches the player into bidding mode, and moves any lines the
 * auctioneer was already saying into this dialogue. Say queues lines with durations converted to
 * Update ticks. Update counts down each line after it finishes typing, then shows the next queued
 * one, and keeps the Bid option's price text and enabled state in step with the auction data.
 * Bidding checks the per-type animal limit and the player's brass before raising the bid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;
using static MonoProtoFramework.NewUI.UIElementBase;
using static MonoProtoFramework.NewUI.UIManagerBase;
using static MonoProtoFramework.NewUI.UINineSliceBase;
using static MonoProtoFramework.NewUI.UIRoot;

namespace TopDownEditor.NewUI.Screens
{
    class Auction : UIElementBase
    {
        /// <summary>
        /// True while a line is still being shown, meaning the dialogue exists and has not reached
        /// its blocked end state.
        /// </summary>
        public bool Typewriting => conversation != null && !conversation.DialogueBox.BlockedWaitingAtEnd;
        /// <summary>
        /// True once no lines wait in the queue and either no dialogue exists or the current line
        /// is fully typed.
        /// </summary>
        public bool NothingQueued => queuedText.Count == 0 && (conversation == null || conversation.DialogueBox.TypeWrittenAllText);

        public const string TAG = "AUCTION";
        private DialogueConversation conversation;
        private AuctionEventData data;
        private BrassDisplay brass;
        private Point cameraOffset;

        /// <summary>
        /// Pending lines, each paired with its display time in Update ticks; only Update consumes
        /// them, first in first out.
        /// </summary>
        private List<KeyValuePair<string, int>> queuedText;
        /// <summary>
        /// Ticks left before the next queued line may replace the current one, counted down only
        /// while the box is blocked at the end of a line.
        /// </summary>
        private int currentTimer;

        public static void Open(Point cameraOffset)
        {
            var root = UIManagerBase.Instance.AddNewRoot(false, true, true, SoundSets.Standard, null);
            root.Tag = TAG;
            root.BlurGameWorld = MonoProtoFramework.Blurer.Modes.Standard;
            root.IsPausingTime = false;
            root.AllowInWorldDialogue = true;
            new Auction(root, cameraOffset);
        }

        /// <summary>
        /// When no auction exists in the level, the player goes back to free movement and a root
        /// close is requested; construction still continues, with the null-conditional below
        /// guarding the auctioneer access.
        /// </summary>
        private Auction(UIElementBase parent, Point cameraOffset) : base(parent)
        {
            this.cameraOffset = cameraOffset;

            data = GameStatePlayGame.worldEventSystem.GetAuctionEventInCurrentLevel();

            GameStatePlayGame.player.SetPlayerMode(PlayerMode.Bidding, false);

            queuedText = new List<KeyValuePair<string, int>>();

            if (data == null)
            {
                GameStatePlayGame.player.SetPlayerMode(PlayerMode.FreeMove, false);
                Manager.RequestCloseRoot();
            }

            if (data?.Auctioneer != null)
            {
                foreach (var item in data.Auctioneer.talkComponent.GetQueue())
                {
                    // Each pending auctioneer line is moved into this dialogue with its Duration
                    // divided by three as seconds; only the first creates the conversation, the
                    // rest are queued.
                    Say(item.Text, item.Duration / 3d, data.Auctioneer, false);
                }

                // Both the current line and the queue are cleared so the auctioneer does not keep
                // speaking the same lines in the world.
                data.Auctioneer.talkComponent.ClearDialogue();
                data.Auctioneer.talkComponent.ClearDialogueQueue();
            }

            brass = BrassDisplay.CreateNormalPosition(Root);
        }

        private int lastPrice = 0;

        protected override void Update()
        {
            GameStatePlayGame.player.cameraAdjust.SmoothAway(cameraOffset);

            if (conversation != null)
            {
                // Timing only runs once the current line has finished and the box is held at its
                // end.
                if (conversation.DialogueBox.BlockedWaitingAtEnd)
                {
                    currentTimer--;

                    if (currentTimer <= 0)
                    {
                        if (queuedText.Count > 0)
                        {
                            conversation.SetText_FullText(queuedText[0].Key, true, DialogueBox.Colors.Neutral);
                            currentTimer = queuedText[0].Value;
                            queuedText.RemoveAt(0);
                        }
                        // BlockEnding is applied again after each expiry, so the box stays held
                        // rather than closing when the queue is empty.
                        conversation.BlockEnding();
                    }
                }

                if (data.CanBid)
                {
                    // Option text is rebuilt only when the price changes, not every frame.
                    if (lastPrice != data.AUCTION_PRICE)
                    {
                        conversation.SetOptionText(0, TextManager.GetSub("UI_Auction_Bid", StringCache.GetCost(data.AUCTION_PRICE)));
                        lastPrice = data.AUCTION_PRICE;
                    }
                    conversation.EnableOptions();
                }
                else
                {
                    conversation.DisableOption(0);
                }
            }
        }

        private string Cost()
        {
            return StringCache.GetCost(data.AUCTION_PRICE);
        }

        /// <summary>
        /// The first call creates the conversation, shows the text, and adds the Bid and Leave
        /// options; later calls either queue the line or, with instantly set, drop the queue and
        /// show it at once. Seconds become ticks at 60 per second and are truncated: 2.5 seconds
        /// gives 150.
        /// </summary>
        public void Say(string text, double seconds, ScriptSimBase sim, bool instantly)
        {
            if (conversation == null)
            {
                conversation = new DialogueConversation(this, sim, DialogueConversation.Modes.CustomSingle);
                conversation.OptionsAlwaysOn = true;
                conversation.SetText_FullText(text, true, DialogueBox.Colors.Neutral);
                conversation.BlockEnding();

                currentTimer = (int)(seconds * 60);

                conversation.AddOption("UI_Auction_Bid", Bid, DialogueConversation.OptionButtons.Accept);
                // Leaving returns the player to free movement before closing the root, matching
                // the bidding mode set in the constructor.
                conversation.AddOption("UI_Leave", () => { GameStatePlayGame.player.SetPlayerMode(PlayerMode.FreeMove, false); Manager.RequestCloseRoot(); }, DialogueConversation.OptionButtons.Cancel);
            }
            else
            {
                if (instantly)
                {
                    queuedText.Clear();
                    conversation.SetText_FullText(text, true, DialogueBox.Colors.Neutral);
                    conversation.BlockEnding();

                    currentTimer = (int)(seconds * 60);
                }
                else
                {
                    queuedText.Add(new KeyValuePair<string, int>(text, (int)(seconds * 60)));
                }
            }
        }

        private void Bid()
        {
            // A bid needs at least one brass more than the current price: at price 20 the player
            // needs 21. On failure the brass display shakes.
            if (CanBuyMoreFromEvent() && GameStatePlayGame.player.BrassCount >= data.AUCTION_PRICE + 1)
            {
                data.RaisedBid(GameStatePlayGame.player.Name, GameStatePlayGame.player.MovementComp.Location.Center, null, null);
            }
            else
            {
                brass.Shake(1, ShakeModes.Normal);
            }
        }

        /// <summary>
        /// Refuses a bid when the player stands in an active chicken, pig or sheep auction area and
        /// already owns 3 or more of that animal, showing the limit popup. The checks run in that
        /// order, so the first matching market decides.
        /// </summary>
        private bool CanBuyMoreFromEvent()
        {
            if (ChickenMarketEvent.auctionEventData.IsInActiveAuctionArea() && SimManager.GetPlayerOwnedAnimalCount(AnimalType.Chicken) >= 3)
            {
                PopUpBoxPrefab.PopUpSimpleText("ANIMAL_LIMIT_ERROR", null, null);
                return false;
            }
            else if (PigMarketEvent.auctionEventData.IsInActiveAuctionArea() && SimManager.GetPlayerOwnedAnimalCount(AnimalType.Pig) >= 3)
            {
                PopUpBoxPrefab.PopUpSimpleText("ANIMAL_LIMIT_ERROR", null, null);
                return false;
            }
            else if (SheepMarketEvent.auctionEventData.IsInActiveAuctionArea() && SimManager.GetPlayerOwnedAnimalCount(AnimalType.Sheep) >= 3)
            {
                PopUpBoxPrefab.PopUpSimpleText("ANIMAL_LIMIT_ERROR", null, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a friendship rating to one of four mood texts; both ends of the scale share a text,
        /// and any unlisted value falls back to average.
        /// </summary>
        protected string GetMoodVerb(FriendshipRating currentRating)
        {
            switch (currentRating)
            {
                case FriendshipRating.Hatred:
                case FriendshipRating.Dislike:
                    return TextManager.Get("UI_Auction_MoodAngry");
                case FriendshipRating.Unfriendly:
                    return TextManager.Get("UI_Auction_MoodUnhappy");
                case FriendshipRating.Neutral:
                    return TextManager.Get("UI_Auction_MoodAverage");
                case FriendshipRating.Friendly:
                case FriendshipRating.Like:
                case FriendshipRating.Love:
                    return TextManager.Get("UI_Auction_MoodFriendly");
                default:
                    return TextManager.Get("UI_Auction_MoodAverage");
            }
        }

        /// <summary>
        /// Maps a rating from 1 to 5 onto a quality text; any value outside that range reads as
        /// average.
        /// </summary>
        protected string GetQualityOrSpeedRatingVerb(int qualityRating)
        {
            switch (qualityRating)
            {
                case 1:
                    return TextManager.Get("UI_Auction_QualityBad");
                case 2:
                    return TextManager.Get("UI_Auction_QualityPoor");
                case 3:
                    return TextManager.Get("UI_Auction_QualityAverage");
                case 4:
                    return TextManager.Get("UI_Auction_QualityGood");
                case 5:
                    return TextManager.Get("UI_Auction_QualityAmazing");
                default:
                    return TextManager.Get("UI_Auction_QualityAverage");
            }
        }
    }
}
