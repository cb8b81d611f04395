/*
 * Shows a betting screen for the active pig race with one card per entrant, charges the entry fee
 * when a card is picked, then stays up as a race overlay until the race ends. Open builds nothing
 * when the player has less brass than the fee. Otherwise the constructor reads the event's racers,
 * can swap in a clone of the ridden animal, and lays out one BetCard per entrant. A card press
 * calls Bet, which parks the chosen card in the corner, starts the event, debits the player and
 * builds one RaceLabel per entrant. Update and ReadyToCloseB both branch on the shared state
 * field, which keeps the screen open during the race and closes it once the event goes inactive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Screens
{
    class RaceBet : UIElementBase
    {
        /// <summary>
        /// Entrant colours indexed by card id, so ids must stay within 0..3; the same index tints
        /// an entrant's BetCard and its RaceLabel.
        /// </summary>
        static readonly Color[] COLORS = new Color[] { new Color(255, 127, 39), new Color(144, 179, 215), new Color(120, 180, 54), new Color(230, 81, 81) };
        /// <summary>
        /// Brass fee, used in four places: the check in Open, the prompt text, the amount passed to
        /// the event and debited in Bet, and the bet coin label.
        /// </summary>
        static readonly int entryFee = 5;

        /// <summary>
        /// A card press goes straight from ChoosePig to Race; ChooseStake is entered only through
        /// SetPig; Finished is set once the event reports INACTIVE and has no Update branch.
        /// </summary>
        enum States { ChoosePig, ChooseStake, Race, Finished }

        States state;
        BetCard[] cards;
        RaceLabel[] raceLabels;
        /// <summary>
        /// Chosen card, or null when none is chosen; each BetCard compares itself against it every
        /// update to choose its animation.
        /// </summary>
        BetCard bet;
        PigRacingEvent associatedEvent;

        UIElementBase background;
        UI_ControlHint cancelHint;
        Vector2 betCardOriginalOffset;
        BrassDisplay brass;
        /// <summary>
        /// Grows by 0.025 per Race update and is capped at 1, so it saturates after 40 updates.
        /// </summary>
        float moveBetCard;

        public static void Open(bool playerRacing)
        {
            // The check runs before any root is added, so a player who cannot pay only gets the
            // dialogue and no screen opens.
            if (GameStatePlayGame.player.BrassCount < entryFee)
            {
                DialogueConversation.Begin(GameStatePlayGame.player.TargetedSim, DialogueConversation.Modes.FullText, TextManager.GetSub("UI_RaceBet_CannotAfford", StringCache.Get(entryFee)));
                return;
            }

            UIRoot root = UIManagerBase.Instance.AddNewRoot();
            new RaceBet(root, playerRacing).Align(Aligns.Center);
        }

        private RaceBet(UIElementBase parent, bool playerRacing) : base(parent, false)
        {
            associatedEvent = GameStatePlayGame.worldEventSystem.GetActiveRacingEvent();

            var animalsRacing = associatedEvent.AnimalsRacing;

            // If the player is to race, swap the last entrant for a copy of our pig, keeping its racing info.
            if (playerRacing)
            {
                ScriptSim_Animal playerAnimal = GameStatePlayGame.player.RidingThis as ScriptSim_Animal;
                if (playerAnimal != null)
                {
                    ScriptSim_Animal fakeEntrant = null;

                    // Only the key seen last survives the loop, so fakeEntrant ends as the final
                    // entrant in enumeration order; with no entrants it stays null and reading its
                    // location below throws.
                    foreach(var entrant in animalsRacing)
                    {
                        fakeEntrant = entrant.Key;
                    }

                    // The clone is made from the ridden animal's string form, given racing
                    // behaviour and placed at the replaced entrant's start location, so it takes
                    // that entrant's spot.
                    ScriptSim_Animal playerClone = SimManager.CreateSim(playerAnimal.ToString(), false) as ScriptSim_Animal;
                    playerClone.SetCurrentScriptedBehaviour(ScriptedBehaviours.RacingAnimal, false);
                    playerClone.SetAndUseStartLocation(fakeEntrant.moveComp.Location.X, fakeEntrant.moveComp.Location.Y);

                    // The clone is keyed to the replaced entrant's RacingInfo, so prize and
                    // finishing position carry over before the old key is removed.
                    animalsRacing.Add(playerClone, animalsRacing[fakeEntrant]);
                    animalsRacing.Remove(fakeEntrant);
                }
            }

            // Set up the background.
            background = new ThreeSlice(this, "UI/Bets", "background", Point.Zero, 360).Align(Aligns.Center);

            // Create all four entrants.
            cards = new BetCard[4];
            // idx doubles as the card id. It indexes COLORS and later raceLabels, so it must stay
            // below four. X offsets come out -116, -41, 33 and 108 (idx 1: -112 + 224/3 = -37.33,
            // cast to -37, minus 4). Fade delays are 1.2, 1.1, 1.0 and 0.9.
            int idx = 0;

            foreach (var entry in animalsRacing)
            {
                cards[idx] = new BetCard(background, this, new Point((int)MathHelper.Lerp(-112, 112, idx / 3f) - 4, -92), idx, entry.Key, entry.Value).Align(Aligns.TopCenter) as BetCard;
                cards[idx].AnimateIn(AnimationTypes.FadeBlend, 1.2f - idx / 10f);

                idx++;
            }

            // Cancel hint.
            cancelHint = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Cancel", UIManagerBase.Actions.Cancel);
            // The hint only requests a close; ReadyToCloseB decides whether the root actually
            // closes in the current state.
            cancelHint.Activated += Manager.RequestCloseRoot;
            Root.CentralBottomControlHintOffset = -124;

            // Text prompt.
            new UILabel(background, TextManager.GetSub("UI_RaceBet_Question", StringCache.Get(entryFee)), new Point(0, 20), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.ui_small_font).Align(Aligns.Center);

            // Brass display.
            brass = BrassDisplay.CreateTopMiddle(Root);
        }

        /// <summary>
        /// Runs when a card is pressed; id is that card's index, and it selects the label that gets
        /// the bet coin.
        /// </summary>
        void Bet(BetCard entry, int id)
        {
            // Move the card to the top-left corner of the screen.
            bet = entry;
            // State becomes Race first, so the RequestCloseRoot later in this method meets the
            // Blocked branch of ReadyToCloseB, and Update switches to race behaviour from the next
            // frame.
            state = States.Race;

            Root.BlurGameWorld = Blurer.Modes.Standard;
            Root.HideMainOverlay = true;

            // The position is read before SetParent and the move to (16, 16), both of which
            // replace it.
            var ogPosition = bet.Position.Location;
            bet.SetParent(Root, false);
            bet.Visible = false;
            bet.SetLocationAndOriginalLocation(new Point(16, 16));
            bet.Align(Aligns.TopLeft);
            bet.AnimateIn(AnimationTypes.FadeBlend, 1f, 1f, 0f);
            bet.UpdatePosition(true);

            betCardOriginalOffset = ogPosition.ToVector2();

            background.Visible = false;
            cancelHint.Visible = false;

            // Hide the game cursor.
            Root.IsPausingTime = false;
            // Time is unpaused so the race can run while this root stays open.
            Root.Cursor.CanBeVisible = false;

            // Let the race event know that it's starting.
            associatedEvent.PrepareForRacing(bet.ID, entryFee);

            // Put the player into race-watching mode.
            GameStatePlayGame.player.SetPlayerMode(PlayerMode.PigRacingWatch);
            GameStatePlayGame.player.MovementComp.SetFacing(new Vector2(0f, 1f));

            // Close.
            Manager.RequestCloseRoot();

            // Debit player.
            GameStatePlayGame.player.ChangeBrass(-entryFee);

            // Create race labels.
            raceLabels = new RaceLabel[4];
            // Labels stack on the right at y 174, 206, 238 and 270 and fade in with delays 30, 50,
            // 70 and 90. They stay hidden until Update sees the race DURING. Each takes entrant
            // and info from cards[i], so label i matches card i.
            for (int i = 0; i < 4; i++)
            {
                raceLabels[i] = new RaceLabel(this, this, new Point(-32, 174 + i * 32), i, cards[i].Entrant, cards[i].Info) { Visible = false }.Align(Aligns.TopRight) as RaceLabel;
                raceLabels[i].AnimateIn(AnimationTypes.FadeBlend, 1f, 1f, 30 + i * 20f);
            }

            // Only the chosen entrant's label shows the fee coin.
            raceLabels[id].ShowBetCoin();
        }

        /// <summary>
        /// Runs every frame and drives card enabling and tinting, the bet-card move and the race
        /// overlay from state.
        /// </summary>
        protected override void Update()
        {
            switch (state)
            {
                case States.ChoosePig:
                    foreach (var card in cards)
                        card.Disabled = DisabledValues.Enabled;
                    break;

                case States.ChooseStake:
                    foreach (var card in cards)
                    {
                        // With a pad, cards turn Malfunctioning and every card but the chosen one
                        // is greyed to 150; with a mouse they stay enabled.
                        card.Disabled = Manager.UsingMouse ? DisabledValues.Enabled : DisabledValues.Malfunctioning;
                        card.LockCustomColor = bet == card ? Color.White : new Color(150, 150, 150);
                    }

                    break;

                case States.Race:

                    // Fade out brass.
                    if (brass != null)
                        brass.AnimateOut(AnimationTypes.FadeBlend, 1f, 1f, 0f, false, false, true);

                    // Disable all cards.
                    foreach (var card in cards)
                        card.Disabled = DisabledValues.Malfunctioning;

                    // Move our bet down.
                    moveBetCard = Math.Min(1f, moveBetCard + .025f);

                    // Show labels once the race is under way.
                    if (associatedEvent.CurrentRaceState == RaceState.DURING)
                    {
                        foreach (var label in raceLabels)
                            label.Visible = true;
                    }

                    // Close the UI once we're complete.
                    if (associatedEvent.CurrentRaceState == RaceState.INACTIVE)
                    {
                        // After this, Finished sends ReadyToCloseB to its default case instead of
                        // the Blocked branch kept for Race.
                        Manager.RequestCloseRoot();
                        state = States.Finished;
                    }
                    break;
            }
        }

        /// <summary>
        /// Consulted when the root is asked to close; Blocked during Race is what keeps the overlay
        /// up after Bet requests a close.
        /// </summary>
        protected override CloseStates ReadyToCloseB()
        {
            switch (state)
            {
                // This will cause us to return back to the start, and eat the first press event.
                // Means you don't have to spam close if, say, you fiddled around.
                case States.ChooseStake:

                    // Don't use with mouse though; eat it.
                    if (Manager.UsingMouse)
                        return CloseStates.Nope;

                    state = States.ChoosePig;
                    // Update runs at once so the ChoosePig branch re-enables the cards before
                    // focus is forced back onto the chosen one; bet is cleared only afterwards
                    // because ForceSelectElement still needs it.
                    Update();
                    Root.ForceSelectElement(bet, false);
                    bet = null;
                    return CloseStates.Blocked;

                case States.Race:
                    return CloseStates.Blocked;

                default:
                    return CloseStates.Nope;
            }
        }

        /// <summary>
        /// Keeps the card as bet and enters ChooseStake, where Update greys the other cards.
        /// </summary>
        void SetPig(BetCard card)
        {
            bet = card;
            state = States.ChooseStake;
        }

        /// <summary>
        /// A 68x120 card for one entrant showing its sprite, colour strip, prize and name; pressing
        /// it calls Bet. Its Update eases the card up or down from its selection and bet status and
        /// scrolls names too wide for the label area.
        /// </summary>
        class BetCard : UIElementBase
        {
            public int ID { get; private set; }
            public ScriptSim_Animal Entrant { get; private set; }
            public RacingInfo Info { get; private set; }

            float lerp, lerp2;
            UILabel name, name2;
            UISprite sprite;
            UIFeature_Pressable pressable;
            float scroll;
            float scrollVelocity;

            RaceBet raceBet;

            public BetCard(UIElementBase parent, RaceBet raceBet, Point offset, int id, ScriptSim_Animal entrant, RacingInfo info) : base(parent, new Rectangle(offset.X, offset.Y, 68, 120), true)
            {
                ID = id;
                Entrant = entrant;
                Info = info;

                // The card.
                sprite = new UISprite(this, "UI/Bets", "card");
                pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Accept)) as UIFeature_Pressable;
                // The lambda captures the constructor parameters raceBet and id, so it does not
                // depend on the field assigned below.
                pressable.Clicked += () => { raceBet.Bet(this, id); };
                this.raceBet = raceBet;

                // The entrant's sprite.
                new UISprite(sprite, entrant.GetDefaultSprite(), new Point(0, -8)).Align(Aligns.Center);

                // Colouring.
                new UISprite(sprite, "UI/Bets", "card_name", new Point(5, 17)).SetColor(COLORS[id]);

                // The prize.
                var prizeBackdrop = new UISprite(sprite, "UI/Bets", "card_item", new Point(5, 69)).SetColor(COLORS[id]);
                new UIPickupableObject(prizeBackdrop, new PickupableObject(info.Prize), false) { DrawQuantity = UIPickupableObject.NumberModes.None }.Align(Aligns.Center);

                new UISprite(sprite, "UI/Bets", "card_strip", new Point(0, 0)).SetColor(COLORS[id]).Align(Aligns.BottomCenter);

                // The clip area is 56 px wide (68 minus 12) and 16 tall, so wider names are cut
                // off. name2 is a second copy one name width plus 16 px to the right, used for the
                // looping scroll.
                var clipper = new UIEmpty(sprite, new Rectangle(6, 17, (int)Offset.Width - 12, 16)) { ScissorChildren = true };

                name = new UILabel(clipper, entrant.Name, Point.Zero, UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.ui_text_small);
                name2 = new UILabel(clipper, entrant.Name, new Point(name.RenderedWidth + 16, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.ui_text_small);

                name2.Visible = false;
            }

            protected override void Update()
            {
                // Lerp towards the normal HUD positions.
                bool isBet = raceBet.bet == this;

                // lerp moves 0.2 per update toward 1 while the card is selected and not bet, else
                // toward 0. SmoothStep(2, 0, lerp) moves the sprite from +2 px to 0, and hovering
                // adds 1 px.
                lerp = MathHelper.Clamp(lerp + (IsSelfSelected && isBet == false ? .2f : -.2f), 0, 1f);

                int hoverOffset = pressable.State == UIFeature_Pressable.States.Hover && !isBet ? 1 : 0;
                sprite.Offset.Y = (int)Math.Round(sprite.OriginalOffset.Y + MathHelper.SmoothStep(2f, 0f, lerp) + hoverOffset);

                // Lerp towards the selected position.
                lerp2 = MathHelper.Clamp(lerp2 + (isBet ? .12f : -.2f), 0, 1f);

                // Unbet with lerp2 at 0 gives off 12. While bet, lerp2 climbs 0.12 per update and
                // BackEaseOut overshoots before reaching 16, so off settles at -4. Losing the bet
                // switches to SmoothStep, so off starts from 0 and returns to 12.
                float off = 12 - (isBet ? (float)PennerDoubleAnimation.BackEaseOut(lerp2, 0, 16, 1) : MathHelper.SmoothStep(0f, 12, lerp2));
                Offset.Y = OriginalOffset.Y + (int)off;

                // Scroll the title for rows that have a long name.
                if (IsSelfSelected)
                {
                    // Scrolling waits until the root has run over 60 frames. Velocity starts at
                    // 0.25 and drops 0.02 per update, so the name holds still for about 13
                    // updates, then speeds up leftward to 0.5 px per update.
                    if (name.RenderedWidth > name.Parent.Offset.Width && Root.Frames > 60)
                    {
                        scrollVelocity = Math.Max(-.5f, scrollVelocity - .02f);
                        scroll += Math.Min(0, scrollVelocity);

                        name2.Visible = true;
                    }
                }
                else
                {
                    // Deselecting resets the scroll and the start delay and hides the copy, so the
                    // next selection starts from rest.
                    scroll = 0;
                    scrollVelocity = 0.25f;
                    name2.Visible = false;
                }

                name.Offset.X = Math.Min(0, (int)scroll) - 1;
                name2.Offset.X = name.Offset.X + name.RenderedWidth + 16;

                // When the copy reaches x 0, scroll jumps forward one name width plus the gap so
                // name takes the copy's place. Width 80: scroll -95 gives name at -96 and name2 at
                // 0, so scroll becomes 1 and name returns to -1.
                if (name2.Offset.X <= 0)
                    scroll += name.RenderedWidth + 16;
            }
        }

        /// <summary>
        /// A 128x20 row with an entrant's colour and ellipsis-truncated name; it adds a medal once
        /// that entrant's RacingInfo reports a finishing position.
        /// </summary>
        class RaceLabel : UIElementBase
        {
            RacingInfo info;
            bool setPlace;

            ThreeSlice threeSlice;

            public RaceLabel(UIElementBase parent, RaceBet raceBet, Point offset, int id, ScriptSim_Animal entrant, RacingInfo info) : base(parent, new Rectangle(offset.X, offset.Y, 128, 20))
            {
                this.info = info;

                // Slice.
                threeSlice = new ThreeSlice(this, "UI/Bets", "label", Point.Zero, 128);

                // Name.
                var name = new UILabel(threeSlice, "", new Rectangle(16, 2, Offset.Width - 40, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.ui_small_font) { TruncateWithEllipsis = true };
                name.SetText(entrant.Name, false);

                // Colour.
                new UISprite(threeSlice, "UI/Bets", "label_colour", Point.Zero).SetColor(COLORS[id]);
            }

            public void ShowBetCoin()
            {
                // Placed at x equal to the slice width, just past the row's right edge.
                new UILabel(threeSlice, StringCache.GetCost(entryFee), new Point(threeSlice.Offset.Width, 2), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.costs_brass_font);
            }

            protected override void Update()
            {
                // Only a positive Position counts as finished; this is polled every update, and
                // SetPlace's latch keeps it to one sprite.
                if (info.Position > 0)
                {
                    SetPlace(info.Position);
                }
            }

            public void SetPlace(int place)
            {
                // The latch is set even for places beyond 3, which get no medal sprite.
                if (setPlace)
                    return;

                string rank = null;

                switch (place)
                {
                    case 1: rank = "gold"; break;
                    case 2: rank = "silver"; break;
                    case 3: rank = "bronze"; break;
                }
                
                if (rank != null)
                {
                    new UISprite(this, "UI/Bets", rank, Point.Zero).Align(Aligns.BottomLeft).Shake(1f, ShakeModes.Saw);
                }

                setPlace = true;
            }
        }
    }
}
