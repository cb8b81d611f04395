/*
 * Builds a screen with three offering bowls, one per pair of goddesses, and either lets the player
 * offer items into them or shows what was already offered. Open adds a new UI root and the
 * constructor chooses a layout: the interactive offering layout when today is a goddess day and no
 * offering has been made, otherwise a read-only view of saved boons, jinxes and items. In the
 * offering layout, Update turns scroll-wheel and trigger input into NextGoddess/PrevGoddess, which
 * move GoddessIndex and drive the bowl bounce, the rotation animation, the boon tokens and the
 * public static GoddessBoon/GoddessJinx fields. Confirm asks for confirmation; MakeOffering then
 * writes points and items to the save data, removes the items from the inventory, closes all roots
 * and reopens the screen, which now shows the read-only layout.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Inventory;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor.NewUI.Screens.GoddessOfferings
{
    internal class GoddessOfferings : UIElementBase
    {
        public const string GROUP = "UI/GoddessOffering";

        /// <summary>
        /// Each entry is the pair served by the bowl with the same index, so list index, bowl index
        /// and GoddessIndex all line up. In MakeOffering, an item on a bowl's left side adds points
        /// to Key and takes them from Value; on the right side this is reversed.
        /// </summary>
        public static readonly List<KeyValuePair<Goddess, Goddess>> GODDESS_PAIRS = new List<KeyValuePair<Goddess, Goddess>>
        {
            new KeyValuePair<Goddess,Goddess>(Goddess.Druida,Goddess.Freyl),
            new KeyValuePair<Goddess,Goddess>(Goddess.Morvenna,Goddess.Aurore),
            new KeyValuePair<Goddess,Goddess>(Goddess.Hyalis,Goddess.Naida)
        };

        /// <summary>
        /// Always 0 to 2, because NextGoddess and PrevGoddess wrap it; the same value indexes bowls
        /// and GODDESS_PAIRS.
        /// </summary>
        public int GoddessIndex { get; private set; }
        public Bowl CurrentBowl { get { return bowls[GoddessIndex]; } }

        /// <summary>
        /// Static, so these keep the last pair and side chosen by UpdateStaticGoddesses after the
        /// screen closes.
        /// </summary>
        public static Goddess GoddessBoon;
        public static Goddess GoddessJinx;

        /// <summary>
        /// Container for the two arrow sprites; Update sets its offset and size from the eased
        /// highlight rectangle so the arrows sit on either side of the selected element.
        /// </summary>
        UIElementBase arrows;
        UIElementBase arrowLeft;
        UIElementBase arrowRight;

        Vector2 highlightPos;
        Vector2 highlightSize;

        Bowl[] bowls;
        GoddessToken[] tokenLeft;
        GoddessToken[] tokenRight;
        UISprite goddessUp;
        UISprite goddessDown;
        UISprite goddessUpRight;
        UISprite goddessDownRight;

        BoonJinxDescription descriptionLeft;
        BoonJinxDescription descriptionRight;
        BoonJinxDescription descriptionLeftPrev;
        BoonJinxDescription descriptionRightPrev;

        /// <summary>
        /// goddessRotation is the target in whole steps and is never wrapped, while rotation eases
        /// toward it; once it arrives, rotateBump starts a short overshoot that lerpRotate (0 to 1)
        /// and lastDirection (+1 or -1) turn into extraRotation.
        /// </summary>
        bool rotateBump;
        float lerpRotate;
        int lastDirection;
        int goddessRotation;
        float rotation;
        float extraRotation;

        public float FinalRotation { get { return this.rotation + this.extraRotation; } }

        /// <summary>
        /// Created only in the offering layout and null otherwise; Update uses that null check to
        /// tell the two layouts apart.
        /// </summary>
        private BoonToken[] boonTokens;

        private UIFeature_Cursor fakeCursor;
        private UI_ControlHint offerHint;
        private UI_ControlHint finishHint;

        /// <summary>
        /// Non-null only in the offering layout, where it sits between the left and right sets of
        /// boon tokens.
        /// </summary>
        private UIElementBase centre;

        public bool CanMakeOffering { get; private set; }

        public static void Open()
        {
            var uiRoot = UIManager.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.ForwardReturn);
            new GoddessOfferings(uiRoot);
        }

        GoddessOfferings(UIElementBase parent) : base(parent)
        {
            Root.Cursor.CanBeVisible = false;

            // When this is false, the screen is read-only: the cancel hint just closes the root,
            // and AddBoonsAndJinxs shows the saved results instead of the offering controls.
            CanMakeOffering = GameStatePlayGame.IsGoddessDay() && !GameStatePlayGame.saveData.PlayerData.MadeOffering;

            // A single removal list is passed to all three bowls, so they share one record of
            // items taken out of the inventory for display.
            InventoryTempRemovalList temp = new InventoryTempRemovalList();

            // The slab sits higher (-80) in the read-only layout to leave room for the boon and
            // jinx descriptions below it.
            var slab = (new UISprite(this, GROUP, "slab", new Point(0, CanMakeOffering ? -34 : -80))).Align(Aligns.Centre);

            bowls = new Bowl[3];
            int margin = 96;
            for(int i = 0; i < 3; i++)
            {
                // Lerp spreads the bowls evenly: i = 0, 1, 2 gives x = -96, 0, 96.
                bowls[i] = new Bowl(slab, this, CanMakeOffering, new Point((int)MathHelper.Lerp(-margin, margin, i / 2f), -32), temp, i).Align(Aligns.Centre) as Bowl;
            }

            var close = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, CanMakeOffering ? "UI_Cancel" : "UI_Close", UIManager.Actions.Cancel);
            // While an offering is possible, leaving goes through a confirmation popup; otherwise
            // the hint closes this root directly.
            if(CanMakeOffering)
            {
                close.Activated += Cancel;
            }
            else
            {
                close.Activated += Manager.RequestCloseRoot;
            }

            // The help hint also appears on a goddess day after the offering has been made, not
            // only while offering.
            if(GameStatePlayGame.IsGoddessDay())
            {
                var help = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "GoddessOffering_HelpName", UIManager.Actions.Special1);
                help.Activated += Help;
            }

            if(CanMakeOffering)
            {
                AddOfferingBits();
            }
            else
            {
                AddBoonsAndJinxs(slab);
            }

            // Arrows are built last so they are created after the bowls and descriptions.
            arrows = new UIEmpty(this, new Rectangle(0, 0, 36, 36));
            arrowLeft = (new UISprite(arrows, GROUP, "arrow")).Align(Aligns.TopRight);
            arrowRight = (new UISprite(arrows, GROUP, "arrow") { SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally }).Align(Aligns.TopLeft);
        }

        private void Help()
        {
            PopUpBoxPrefab.PopUpScrollingText(TextManager.Get("GoddessOffering_Help"), clickOutside: UIRoot.ClickOutsideActions.Ignore);
        }

        private void AddBoonsAndJinxs(UIElementBase slab)
        {
            // setndex counts pairs to choose the column, and offerings counts descriptions that
            // actually show a boon or jinx.
            int setndex = 0;
            int offerings = 0;
            foreach (var kvp in GODDESS_PAIRS)
            {
                for (int i = 0; i < 2; i++)
                {
                    var goddess = i == 0 ? kvp.Key : kvp.Value;

                    // Columns come from Lerp(-160, 160, setndex / 2), giving -160, 0 and 160; the
                    // pair's Key sits at y = 0 and its Value at y = 116.
                    BoonJinxDescription desc = new BoonJinxDescription(this, new Point((int)MathHelper.Lerp(-160, 160, setndex / 2f), i * 116)).Align(Aligns.Centre) as BoonJinxDescription;
                    desc.Visible = false;

                    // A positive count is shown as a boon and a negative count as a jinx of the
                    // same size; zero leaves the description hidden.
                    int offering = GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount(goddess);
                    if (offering > 0)
                    {
                        desc.SetBoon(goddess, offering, null);
                    }
                    else if (offering < 0)
                    {
                        desc.SetJinx(goddess, -offering, null);
                    }

                    if (offering != 0)
                    {
                        // Each shown description gets a value 0.1 lower than the one before (1,
                        // 0.9, 0.8 …), so they animate one after another.
                        desc.AnimateIn(AnimationTypes.FromRight, 1 - (offerings / 10f), 1, 0);
                        offerings++;
                    }
                }

                setndex++;
            }

            // If nothing is shown below, the bowls move down to y = -24 to fill the empty space.
            if (offerings == 0)
            {
                foreach (var x in bowls)
                {
                    x.SetLocationAndOriginalLocation(new Point(x.Offset.X, -24));
                }
            }

            //items
            bool offered = false;
            for (int i = 0; i < 3; i++)
            {
                // Saved slots hold item ID 0 when nothing was offered, so only IDs above zero
                // rebuild an item in the bowl.
                int itemId = GameStatePlayGame.saveData.PlayerData.offeringData.NewUI_ItemsOffered[i];

                int stars = GameStatePlayGame.saveData.PlayerData.offeringData.NewUI_ItemRatingsOffered[i];

                if (itemId > 0)
                {
                    bowls[i].ItemBox.SetItem(new PickupableObject(LootManager.FullItemLookup[itemId]) { StarRating = stars }, false, true);
                    offered = true;
                }
            }

            // The wrong-day notice appears only when there is nothing in the bowls; its height
            // depends on whether any boon or jinx rows are shown.
            if (!GameStatePlayGame.IsGoddessDay() && !offered)
            {
                (new UILabel(Root, TextManager.Get("UI_GoddessOfferings_WrongDay"), new Point(0, offerings == 0 ? -102 : -8), UILabel.TextHAlignments.Centre, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.CalibriYellow)).Align(Aligns.Bottom);
                slab.Offset.Y += 48;
            }
        }

        private void AddOfferingBits()
        {
            // Each side gets three tokens stacked at x = ±232, one per pair index.
            tokenLeft = new GoddessToken[3];
            tokenRight = new GoddessToken[3];
            for(int i = 0; i < 3; i++)
            {
                tokenLeft[i] = new GoddessToken(this, new Point(-232, 0), i).Align(Aligns.Centre) as GoddessToken;
                tokenRight[i] = new GoddessToken(this, new Point(232, 0), i).Align(Aligns.Centre) as GoddessToken;
            }

            goddessUp = (new UISprite(this, GROUP, "arrow_up", new Point(-232, -36))).Align(Aligns.Centre) as UISprite;
            goddessUpRight = (new UISprite(this, GROUP, "arrow_up", new Point(232, -36))).Align(Aligns.Centre) as UISprite;

            goddessDown = (new UISprite(this, GROUP, "arrow_up", new Point(-232, 32)) { SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically }).Align(Aligns.Centre) as UISprite;
            goddessDownRight = (new UISprite(this, GROUP, "arrow_up", new Point(232, 32)) { SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically }).Align(Aligns.Centre) as UISprite;

            descriptionLeftPrev = new BoonJinxDescription(this, new Point(-96, 96)).Align(Aligns.Centre) as BoonJinxDescription;
            descriptionLeft = new BoonJinxDescription(this, new Point(-96, 96)).Align(Aligns.Centre) as BoonJinxDescription;

            descriptionRightPrev = new BoonJinxDescription(this, new Point(96, 96)).Align(Aligns.Centre) as BoonJinxDescription;
            descriptionRight = new BoonJinxDescription(this, new Point(96, 96)).Align(Aligns.Centre) as BoonJinxDescription;

            // Nine slots span x = -150 to 150 in steps of 37.5 (truncated to int); slot 4 is the
            // centre sprite, so tokens 0–3 sit on the left and 4–7 on the right.
            boonTokens = new BoonToken[8];
            int ndex = 0;
            for (int i = 0; i < 9; i++ )
            {
                int x = (int)MathHelper.Lerp(-150, 150, i / 8f);
                if(i == 4)
                {
                    this.centre = (new UISprite(this, GROUP, "centre", new Point(x, 0)) { Selectable = true }).Align(Aligns.Centre);
                    // Scrolling left from the centre is routed to NextGoddess and scrolling right
                    // to PrevGoddess.
                    centre.BlockScrolling(Directions.Left, NextGoddess, true);
                    centre.BlockScrolling(Directions.Right, PrevGoddess, true);
                }
                else
                {
                    boonTokens[ndex] = new BoonToken(this, new Point(x, 0), ndex, descriptionLeft, descriptionRight, descriptionLeftPrev, descriptionRightPrev).Align(Aligns.Centre) as BoonToken;
                    ndex++;
                }
            }

            // Returning to the centre clears both descriptions so no side's boon or jinx stays
            // shown.
            centre.Selected += () =>
            {
                descriptionRight.Clear();
                descriptionLeft.Clear();
            };

            var slab = (new UIEmpty(Root, new Point(90, 32))).Align(Aligns.BottomCentre);
            Root.CentralBottomControlHintOffset = -135;

            // The text of this hint changes in Update between offering and removing, depending on
            // the current bowl.
            offerHint = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_GoddessOfferings_OfferItem", UIManager.Actions.RTShoulder);

            finishHint = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Confirm", UIManager.Actions.LTShoulder);
            finishHint.Activated += Confirm;

            // The previous descriptions are raised first and the current ones last, so the current
            // ones draw above them.
            BringChildToTop(descriptionLeftPrev);
            BringChildToTop(descriptionRightPrev);
            BringChildToTop(descriptionLeft);
            BringChildToTop(descriptionRight);

            RefreshBoonTokens();

            // Selection starts on the centre, with neither side chosen.
            Root.ForceSelectElement(centre);
        }

        private void Cancel()
        {
            // "Leave" closes every root at once; "Stay" keeps the screen open.
            PopUpBoxPrefab.PopUpSimpleText("UI_GoddessOfferings_CancelOfferings", "UI_Leave", Manager.RequestCloseAllRoots).AddCancelButton("UI_Stay");
        }

        /// <summary>
        /// Counts filled bowls to choose the popup: none gives a notice, one gives the single-item
        /// wording, and more gives the plural wording with the count substituted in.
        /// </summary>
        private void Confirm()
        {
            int itemCount = 0;
            foreach(var x in bowls)
            {
                if(x.ItemBox.HasItem)
                {
                    itemCount++;
                }
            }

            if(itemCount == 0)
            {
                PopUpBoxPrefab.PopUpSimpleText("UI_GoddessOfferings_NoItems");
            }
            else
            {
                if(itemCount == 1)
                {
                    PopUpBoxPrefab.PopUpSimpleText("UI_GoddessOfferings_ConfirmSingle", "UI_GoddessOfferings_Offer", MakeOffering).AddCancelButton("UI_Cancel");
                }
                else
                {
                    PopUpBoxPrefab.PopUpSimpleText(
                        "UI_GoddessOfferings_ConfirmMultiple", 
                        "UI_GoddessOfferings_Offer", 
                        MakeOffering,
                        substitute: StringCache.Get(itemCount))
                        .AddCancelButton("UI_Cancel");
                }
            }
        }

        /// <summary>
        /// Marks the day's offering as made and resets the missed-weeks counter before any points
        /// are written.
        /// </summary>
        private void MakeOffering()
        {
            PlayerSavedData psd = GameStatePlayGame.saveData.PlayerData;

            psd.MadeOffering = true;
            GameStatePlayGame.saveData.PlayerData.offeringWeeksMissed = 0;

            if(GameStatePlayGame.player.ObjToInteract != null)
            {
                GameStatePlayGame.player.ObjToInteract.SetGivenOffering();
            }

            GameStatePlayGame.ReactToGoddessOfferingsChosen();

            // Example: a 3-star item on the left of bowl 0 gives segments = 2, so Druida gets +2
            // and Freyl -2; on the right side the signs swap. A 1-star item gives 0 to both.
            for(int i = 0; i < GODDESS_PAIRS.Count; i++)
            {
                var pair = GODDESS_PAIRS[i];
                Goddess goddess;
                for (int j = 0; j < 2; j++)
                {
                    goddess = j == 0 ? pair.Key : pair.Value;

                    int segments = 0;
                    int rating = 0;
                    if (bowls[i].ItemBox.HasItem)
                    {
                        rating = bowls[i].ItemRating;
                        segments = rating - 1;

                        if (j == 0 && bowls[i].RightSide)
                        {
                            segments *= -1;
                        }

                        if (j == 1 && !bowls[i].RightSide)
                        {
                            segments *= -1;
                        }
                    }

                    // Runs for all six goddesses, so goddesses whose bowl is empty have their
                    // points set to 0, and the achievement event receives a rating of 0.
                    psd.offeringData.SetPoints((int)goddess, segments);
                    AchievementEventManager.OnGoddessOffering(rating);
                    GlobalMessageService.SendMessage(new GoddessOfferingMessage(goddess));
                }
            }

            //remove items
            for(int i = 0; i < 3; i++)
            {
                // Each offered item is removed from the inventory at its star rating, and its ID
                // and rating are stored by bowl index; AddBoonsAndJinxs reads them back when the
                // screen reopens.
                if(bowls[i].ItemBox.HasItem)
                {
                    var obj = bowls[i].ItemBox.UIPickupableObject.PickupableObject;
                    GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(obj.UniqueID, obj.StarRating);
                    psd.offeringData.NewUI_ItemsOffered[i] = bowls[i].ItemBox.UIPickupableObject.PickupableObject.UniqueID;
                    psd.offeringData.NewUI_ItemRatingsOffered[i] = bowls[i].ItemRating;
                }
            }

            // The screen is reopened after saving, and CanMakeOffering is now false because
            // MadeOffering was set.
            Manager.RequestCloseAllRoots();

            Open();
        }

        public void NextGoddess()
        {
            // The rotation target keeps counting past 3 and below 0, but GoddessIndex wraps, so
            // the wheel keeps turning in one direction.
            goddessRotation ++;
            lastDirection = 1;
            // Resetting the bump makes UpdateRotate ease toward the new target before it plays the
            // overshoot again.
            rotateBump = false;
            lerpRotate = 0;

            GoddessIndex++;
            if(GoddessIndex == 3)
            {
                GoddessIndex = 0;
            }

            UpdateStaticGoddesses();

            SetBowl();
            RefreshBoonTokens();
        }

        public void PrevGoddess()
        {
            goddessRotation--;
            lastDirection = -1;
            rotateBump = false;
            lerpRotate = 0;

            GoddessIndex--;
            if(GoddessIndex == -1)
            {
                GoddessIndex = 2;
            }
            UpdateStaticGoddesses();

            SetBowl();
            RefreshBoonTokens();
        }

        public void SetGoddess(Goddess goddess)
        {
            // Moves at most one step toward the pair that contains the goddess. If she is in the
            // current pair, nothing changes; the three pairs share no goddess, so only one branch
            // can match.
            int nextIndex = GoddessIndex == 2 ? 0 : GoddessIndex + 1;
            int prevIndex = GoddessIndex == 0 ? 2 : GoddessIndex - 1;
            if(GODDESS_PAIRS[nextIndex].Key == goddess || GODDESS_PAIRS[nextIndex].Value == goddess)
            {
                NextGoddess();
            }

            if(GODDESS_PAIRS[prevIndex].Key == goddess || GODDESS_PAIRS[prevIndex].Value == goddess)
            {
                PrevGoddess();
            }
        }

        bool rightSelected;

        protected override void Update()
        {
            // Input and animation pause while another root is on top of this one.
            if (!this.Root.IsCurrentRootOrOverlay)
                return;

            this.UpdateRotate();

            if(this.boonTokens != null)
            {
                // Scrolling down or pressing the right trigger goes to the next pair; scrolling up
                // or the left trigger goes to the previous pair.
                if(BaseGame.mouseInput.GetScrollWheelDifference() < 0 || Root.RootActionJustDown(UIManager.Actions.RTFakeTrigger))
                {
                    NextGoddess();
                }
                else if(BaseGame.mouseInput.GetScrollWheelDifference() > 0 || Root.RootActionJustDown(UIManager.Actions.LTFakeTrigger))
                {
                    PrevGoddess();
                }

                bool old = rightSelected;
                rightSelected = false;
                // rightSelected becomes true as soon as any right-side token (4–7) is selected.
                for (int i = 4; i < 8 && !rightSelected; i++)
                {
                    if (boonTokens[i].IsSelfSelected)
                    {
                        rightSelected = true;
                    }
                }

                for(int i = 0; i < 8; i++)
                {
                    // The side that is not selected becomes the jinx side: left tokens turn into
                    // jinxes when the right is selected, and right tokens when it is not.
                    boonTokens[i].SetJinx(i < 4 ? rightSelected : !rightSelected);
                }

                // Called every frame so the static boon and jinx follow the side picked above.
                UpdateStaticGoddesses();

                if(CurrentBowl.ItemBox.HasItem)
                {
                    offerHint.SetText(TextManager.Get("UI_GoddessOfferings_RemoveItem"));
                }
                else
                {
                    offerHint.SetText(TextManager.Get("UI_GoddessOfferings_OfferItem"));
                }

                // Availability is refreshed only when the side actually changes, not on every
                // frame.
                if(rightSelected != old)
                {
                    this.RefreshBoonTokens();
                }
            }


            if (this.Root.SelectedElement != null)
            {
                // The highlight moves 35% of the remaining distance each frame; for example, a 100
                // px gap closes by 35 px. The -11 and +22 add 11 px on each side.
                this.highlightPos += (this.Root.SelectedElement.Position.Location.ToVector2() - this.highlightPos + new Vector2(-11, 0)) * 0.35f;
                this.highlightSize += (this.Root.SelectedElement.Position.Size.ToVector2() - this.highlightSize + new Vector2(22, 0)) * 0.35f;

                // During the root's first 10 frames the highlight jumps straight to its target, so
                // it does not slide in from the origin.
                if (this.Root.Frames < 10)
                {
                    this.highlightPos = (this.Root.SelectedElement.Position.Location.ToVector2() + new Vector2(-11, 0));
                    this.highlightSize = (this.Root.SelectedElement.Position.Size.ToVector2() + new Vector2(22, 0));
                }
            }
            
            this.arrows.Offset.Location = this.highlightPos.RoundToPoint();
            this.arrows.Offset.Size = this.highlightSize.RoundToPoint();
            
            if(centre != null)
            {
                // The centre is blocked, and the arrows hidden, while either of the two leftmost
                // tokens is disabled.
                centre.Disabled = (boonTokens[0].Disabled != DisabledValues.None || boonTokens[1].Disabled != DisabledValues.None) ? DisabledValues.Blocked : DisabledValues.None;
                arrows.Visible = centre.Disabled == DisabledValues.None;
                arrowLeft.Visible = arrowRight.Visible = true;
                BoonToken token = this.Root.SelectedElement as BoonToken;
                if (token != null)
                {
                    // At the ends of the row (token 0 or 7) the arrow pointing outward is hidden.
                    arrowLeft.Visible = token.Index > 0;
                    arrowRight.Visible = token.Index < 7;
                }
            }
            else if (arrows != null)
            {
                arrows.Visible = false; 
            }

            // The goddess arrows are raised every frame so they stay on top; checking goddessUp is
            // enough because all four are created together.
            this.goddessUp?.Parent.BringChildToTop(this.goddessUp);
            this.goddessUp?.Parent.BringChildToTop(this.goddessDown);
            this.goddessUp?.Parent.BringChildToTop(this.goddessUpRight);
            this.goddessUp?.Parent.BringChildToTop(this.goddessDownRight);
        }

        private void UpdateStaticGoddesses()
        {
            // With the left side selected, Key is the boon and Value the jinx; selecting the right
            // side swaps them.
            GoddessBoon = rightSelected ? GODDESS_PAIRS[GoddessIndex].Value : GODDESS_PAIRS[GoddessIndex].Key;
            GoddessJinx = rightSelected ? GODDESS_PAIRS[GoddessIndex].Key : GODDESS_PAIRS[GoddessIndex].Value;
        }

        private void UpdateRotate()
        {
            // Each frame moves 15% of the remaining gap, but never less than 0.07; for example,
            // from 0 toward 1 it moves 0.15, then 0.1275, and so on. On reaching or passing the
            // target it snaps to it and starts the bump.
            if (!this.rotateBump)
            {
                if (rotation < goddessRotation)
                {
                    rotation += System.Math.Max((goddessRotation - rotation) * 0.15f, 0.07f);
                    if (rotation >= goddessRotation)
                    {
                        this.rotation = goddessRotation;
                        this.rotateBump = true;
                    }
                }
                else if (rotation > goddessRotation)
                {
                    rotation += System.Math.Min((goddessRotation - rotation) * 0.15f, -0.07f);
                    if (rotation <= goddessRotation)
                    {
                        this.rotation = goddessRotation;
                        this.rotateBump = true;
                    }
                }
                this.extraRotation = 0;
            }

            if (this.rotateBump)
            {
                // lerpRotate reaches 1 after 13 frames; extraRotation = sin(π·t)/20 × direction,
                // peaking at 0.05 at t = 0.5 and returning to about 0 at t = 1, where it stays
                // until the next turn.
                this.lerpRotate = System.Math.Min(this.lerpRotate + 0.08f, 1.0f);
                this.extraRotation = (float)System.Math.Sin(this.lerpRotate * MathHelper.Pi) / 20f * this.lastDirection;
            }
        }

        /// <summary>
        /// Bounces the bowl at the current index; it is called after GoddessIndex changes, so it
        /// acts on the newly selected bowl.
        /// </summary>
        public void SetBowl()
        {
            this.bowls[this.GoddessIndex].Bounce();
        }

        /// <summary>
        /// Needs the offering layout, because boonTokens is null otherwise.
        /// </summary>
        private void RefreshBoonTokens()
        {
            foreach(BoonToken bt in this.boonTokens)
            {
                bt.RefreshAvailability();
            }
        }
    }
}
