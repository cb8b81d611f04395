/*
 * Plays the staged results sequence shown after a mix is finished at the apothecary: a ribbon with
 * the item name, the cure and side-effect trait rows, a spinning rosette with the item icon and
 * finally a star rating. The constructor builds the elements from the apothecary's result mix.
 * InitAfterHierachyCreated lays out the trait rows once their sizes are known. Update then moves a
 * States machine forward one step at a time through NextState, counting frames in the shared wait
 * field. The window will not close until the machine reaches Complete, when the mix is handed back
 * to the transfer provider and the accept and calculation hints appear.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor.NewUI.Apothecary
{
    class ApothecaryRatingWindow : UIElementBase
    {
        /// <summary>
        /// Current step of the results sequence; it starts at Lidding, the first States value, and
        /// only moves forward through NextState.
        /// </summary>
        private States state;

        /// <summary>
        /// Same object as apothecary, held through the transfer interface for
        /// MovePlayerToCounterIfAppropriate and CompleteItemTransfer.
        /// </summary>
        private IItemShopItemTransfer itemRatingProvider;

        /// <summary>
        /// Trait rows keyed by their text, left for the cure description and right for side
        /// effects; the key is also the duplicate check in AddTrait.
        /// </summary>
        private Dictionary<string, TraitLabel> leftTraits;
        private Dictionary<string, TraitLabel> rightTraits;

        private RatingStars ratingStars;
        private Ribbon nameRibbon;
        private UISprite spriteRosette;

        private Apothecary apothecary;
        public ApothCustomMix resultApothMix;

        private int traitLabelsTop;
        /// <summary>
        /// Frame counter shared by every state of the sequence; NextState resets it to zero so each
        /// state counts its own delay.
        /// </summary>
        private int wait;

        private Dictionary<string, int> calculations;

        /// <summary>
        /// Builds the whole display up front: the result mix is read once here, and the rosette,
        /// ribbon, trait rows and stars are created so that NextState later only has to start their
        /// animations.
        /// </summary>
        public ApothecaryRatingWindow(UIElementBase parent, IItemShopItemTransfer apothecary)
            : base(parent, new Rectangle(new Point(0, -96), Point.Zero), false)
        {
            this.itemRatingProvider = apothecary;
            this.apothecary = apothecary as Apothecary;

            calculations = new Dictionary<string, int>();

            resultApothMix = this.apothecary.GetResultMix();

            HAlign = HAligns.Centre;
            VAlign = VAligns.Centre;

            // The cure type picks the colour of the rosette and ribbon, while the rosette frame
            // below depends on quality and station.
            var type = resultApothMix.ConvertToCure(this.apothecary.Station);
            // depending on result, different frames. 
            Point rosetteCentreFrame;

            // A partial cure takes precedence over the station, so a partial cure at the potion
            // station still uses frame (0, 80) rather than (0, 96).
            if (resultApothMix.cureQuality == ApothResult.PartialCure)
            {
                rosetteCentreFrame = new Point(0, 80);
            }
            else if (this.apothecary.Station == Stations.Cream)
            {
                rosetteCentreFrame = new Point(0, 72);
            }
            else if (this.apothecary.Station == Stations.Potion)
            {
                rosetteCentreFrame = new Point(0, 96);
            }
            else
            {
                rosetteCentreFrame = new Point(0, 64);
            }

            switch (type)
            {
                case CureType.Cream:
                    spriteRosette = new UISprite(this, "UI_Apothecary", "rosette_blue", rosetteCentreFrame) { DrawLate = true };
                    break;
                case CureType.Potion:
                    spriteRosette = new UISprite(this, "UI_Apothecary", "rosette_green", rosetteCentreFrame) { DrawLate = true };
                    break;
                default:
                    spriteRosette = new UISprite(this, "UI_Apothecary", "rosette_purple", rosetteCentreFrame) { DrawLate = true };
                    break;
            }

            // Hidden until NextState reaches Rosette and starts its spin.
            spriteRosette.Visible = false;
            spriteRosette.Align(Aligns.Centre);

            // The rosette bottom and the result item icon are parented to the rosette, so they are
            // placed with it.
            var bottom = new UISprite(spriteRosette, "UI_Apothecary", "rosette_bottom") { DrawLate = true };
            var item = new UIPickupableObject(bottom, LootManager.FullItemLookup[resultApothMix.resultItemID], UIPickupableObject.Features.None, null, new Point(12)) { DrawLate = true, DrawQuantity = UIPickupableObject.NumberModes.None };

            // A result item id of -1 marks a failed cure; the ribbon then shows fixed text instead
            // of an item name, one pixel higher.
            if (resultApothMix.resultItemID == -1)
            {
                nameRibbon = new Ribbon(this, type, "Failed Cure", new Point(0, -30));
            }
            else
            {
                nameRibbon = new Ribbon(this, type, LootManager.FullItemLookup[resultApothMix.resultItemID].DisplayName, new Point(0, -29));
            }

            nameRibbon.AnimateIn(AnimationTypes.SlideDown, 1f, 1f);

            leftTraits = new Dictionary<string, TraitLabel>();
            rightTraits = new Dictionary<string, TraitLabel>();

            // Must run after both dictionaries exist, because AddTrait writes into them.
            SetTraitsForMixer();

            // The stars sit inside the rosette and only drop once NextState reaches Rating and
            // passes them the star rating.
            ratingStars = new RatingStars(spriteRosette, new Point(0), true, RatingStars.Layouts.Arc) { HAlign = HAligns.Centre }.AnimateIn(AnimationTypes.FadeInZoomOut, 1f, 1f) as RatingStars;

            // The achievement event fires as soon as the window is built, before any of the
            // sequence has played.
            AchievementEventManager.OnCureCrafted(resultApothMix.StarRating);
        }

        /// <summary>
        /// Fills the left column with the single cure description and the right column with one row
        /// per side effect, looking up each effect's text under the key Trait followed by the
        /// effect; effects that resolve to the same text collapse into one row because AddTrait
        /// skips duplicates.
        /// </summary>
        private void SetTraitsForMixer()
        {
            AddTrait(resultApothMix.GetCureDescription(), Sides.Left);

            foreach (var effect in resultApothMix.sideeffects)
            {
                AddTrait(TextManager.GiveMeTextFromSingleLineGroup("Trait" + effect), Sides.Right);
            }
        }

        /// <summary>
        /// Holds the root open while the sequence is still playing and lets it close only once
        /// state is Complete.
        /// </summary>
        protected override CloseStates ReadyToCloseB()
        {
            if (this.state != States.Complete)
            {
                return CloseStates.PauseAndWaitUntilFreeOrShutDown;
            }
            return CloseStates.Closed;
        }

        /// <summary>
        /// Every row on both sides is given the largest MaxSize among all rows, so the two columns
        /// grow to one common width, then each side is placed mirrored around the centre. For
        /// example, a cream off-brand cure puts the top at 40 and the columns at x -25 and 25, so
        /// the second right row (id 1) lands at (25, 61).
        /// </summary>
        public override void InitAfterHierachyCreated()
        {
            int maxSize = 0;

            foreach (KeyValuePair<string, TraitLabel> trait in leftTraits)
            {
                maxSize = Math.Max(maxSize, trait.Value.MaxSize);
            }
            foreach (KeyValuePair<string, TraitLabel> trait in rightTraits)
            {
                maxSize = Math.Max(maxSize, trait.Value.MaxSize);
            }

            UpdatePosition(true);

            // Default gap of 29 from the centre for each column and top row at 16; the branches
            // below adjust both to match the rosette frame picked in the constructor, with the
            // same precedence of partial cure over station.
            int offSet = 32 - 3;

            traitLabelsTop = 0 + 16;

            if (resultApothMix.cureQuality == ApothResult.PartialCure)
            {
                offSet = offSet - 9;
                traitLabelsTop = 0 + 16 + 16;
            }
            else if (apothecary.Station == Stations.Cream)
            {
                traitLabelsTop = 0 + 24 + 16;

                if (resultApothMix.cureQuality == ApothResult.OffBrandCure)
                {
                    offSet = 32 - 7;
                }
            }
            else if (apothecary.Station == Stations.Potion)
            {
                traitLabelsTop = 0 + 64;
            }

            foreach (KeyValuePair<string, TraitLabel> trait in leftTraits)
            {
                trait.Value.MaxSize = maxSize;
                trait.Value.SetOffsetOfTopItem(traitLabelsTop);
                trait.Value.SetStartOffsetX(-offSet);
            }
            foreach (KeyValuePair<string, TraitLabel> trait in rightTraits)
            {
                trait.Value.MaxSize = maxSize;
                trait.Value.SetOffsetOfTopItem(traitLabelsTop);
                trait.Value.SetStartOffsetX(offSet);
            }
        }

        /// <summary>
        /// Runs one step of the sequence per frame: each state waits for its own animation, then
        /// lets wait pass 30 before NextState moves on and starts the next state's animation.
        /// </summary>
        protected override void Update()
        {
            var currentState = state;

            // The potion station waits 91 frames after the lid instead of 31 before moving on to
            // the name.
            if (currentState == States.Lidding)
            {
                this.wait++;
                if (apothecary.Station == Stations.Potion)
                {
                    if (this.wait > 90)
                    {
                        NextState();
                    }
                }
                else
                {
                    if (this.wait > 30)
                    {
                        NextState();
                    }
                }
            }
            else if (currentState == States.Name)
            {
                // wait only counts once the ribbon has finished sliding in, so the 31-frame pause
                // starts after the animation.
                if (!nameRibbon.Animating)
                {
                    wait++;
                }
                if (wait > 30)
                {
                    NextState();
                }
            }
            else if (currentState == States.Cure || currentState == States.SideEffect)
            {
                // Every row on the side being shown must report FinishedAnimating before the pause
                // starts; with no rows on that side the loop does nothing and the state moves on
                // after the pause alone.
                bool trait = true;
                foreach (KeyValuePair<string, TraitLabel> label in state == States.Cure ? leftTraits : rightTraits)
                {
                    if (!label.Value.FinishedAnimating)
                    {
                        trait = false;
                    }
                }
                if (!trait)
                {
                    return;
                }
                wait++;
                if (wait > 30)
                {
                    NextState();
                }
            }
            else if (currentState == States.Rosette)
            {
                if (spriteRosette.Animating)
                {
                    return;
                }
                wait++;
                if (wait > 30)
                {
                    NextState();
                }
            }
            else if (currentState == States.Rating)
            {
                //Show final calculations on the apothecary finish window.
                if (ratingStars.FinishedAnimatingStars)
                {
                    // Advances to Complete, which hands the mix back through CompleteItemTransfer,
                    // before the hints are added; Update does nothing in Complete, so this block
                    // runs once and the hints are not duplicated.
                    NextState();
                    Root.CentralBottomControlHintOffset = -48 - 16;
                    UI_ControlHint o = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Accept", UIManagerBase.Actions.Select, null, false, false, false, UIControlHintBase.Modes.Press, null, null);
                    // Accept closes every root, ending the results screen.
                    o.Activated += this.Manager.RequestCloseAllRoots;

                    UI_ControlHint o2 = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Results_Calculation", UIManagerBase.Actions.Left, null, false, false, false, UIControlHintBase.Modes.Press, null, null);
                    // The left action opens the star breakdown popup from the apothecary's current
                    // StarCalculations, with values shown as whole numbers.
                    o2.Activated += () =>
                        {
                            DisplayCalculation(apothecary.StarCalculations, false);
                        };
                }
            }
            else if (currentState == States.Complete)
            {
            }
        }

        /// <summary>
        /// Shows a popup listing each calculation step next to its amount in two columns built as
        /// parallel line lists, so line n on the right belongs to line n on the left. With
        /// asAverage the values keep three decimals and an extra heading pushes the columns down to
        /// 40; otherwise each value is rounded to a whole number and formatted by
        /// StringCache.GetPlus. Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes
        /// 4.
        /// </summary>
        public static void DisplayCalculation(Dictionary<string, float> calculation, bool asAverage)
        {
            System.Text.StringBuilder Calculations = new System.Text.StringBuilder();
            System.Text.StringBuilder Amounts = new System.Text.StringBuilder();
            
            foreach (var entry in calculation)
            {
                Calculations.AppendLine(entry.Key);
                if (asAverage)
                {
                    Amounts.AppendLine(Math.Round(entry.Value, 3).ToString());
                }
                else
                {
                    Amounts.AppendLine(StringCache.GetPlus((int)Math.Round(entry.Value)));
                }
            }

            // The panel starts at 200 by 200; its height is replaced below once the column labels
            // have measured their text.
            var panel = new UINineSlice(null, UINineSlice.Types.Invisible, new Rectangle(0, 0, 200, 200), UINineSliceBase.Modes.Stretched, false);
            new UILabel(panel, TextManager.Get("UI_Results_StarCalculation", null), new Point(0), UILabel.TextHAlignments.Centre, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Typewriter, TextStyleEnum.Header, true).Align(UIElementBase.Aligns.Centre);
            if (asAverage)
            {
                new UILabel(panel, TextManager.Get("UI_Results_Average", null), new Point(0, 20), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Typewriter, TextStyleEnum.Header);
            }
            UILabel left = new UILabel(panel, Calculations.ToString(), new Point(0, asAverage ? 40 : 20), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Typewriter, TextStyleEnum.Header) { SpaceParagraphs = false };
            UILabel right = new UILabel(panel, Amounts.ToString(), new Point(0, asAverage ? 40 : 20), UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Typewriter, TextStyleEnum.Header) { SpaceParagraphs = false }.Align(Aligns.TopRight) as UILabel;
            // Height is the taller column plus the heading space; for example, columns of 60 and
            // 64 pixels without averaging give 84.
            panel.Offset.Height = Math.Max(left.RenderedHeight, right.RenderedHeight) + (asAverage ? 40 : 20);
            // Opened in a new root of its own, whose OK button closes that root.
            new PopUpBoxPrefab(UIManagerBase.Instance.AddNewRoot(false, true, true), panel, "UI_OK", UIManagerBase.Instance.RequestCloseRoot, null, null);
        }

        /// <summary>
        /// Moves to the following States value and starts what that state shows. The declaration
        /// order of States is the sequence, so reordering the enum reorders the display. Complete
        /// never advances further, but a call while already in Complete runs its branch again and
        /// repeats CompleteItemTransfer.
        /// </summary>
        private void NextState()
        {
            this.wait = 0;
            if (state != States.Complete)
            {
                state = state + 1;
            }

            var currentState = state;
            if (currentState == States.Rosette)
            {
                spriteRosette.AnimateIn(AnimationTypes.Spin, 1f, 1f);
            }
            else if (currentState == States.Rating)
            {
                // The stars drop with the mix's rating, and the provider is asked to move the
                // player at the same moment.
                ratingStars.DropStars(resultApothMix.StarRating);
                itemRatingProvider.MovePlayerToCounterIfAppropriate();
            }
            else if (currentState == States.Cure)
            {
                DisplayTraits(Sides.Left);
            }
            else if (currentState == States.SideEffect)
            {
                DisplayTraits(Sides.Right);
            }
            else if (currentState == States.Complete)
            {
                itemRatingProvider.CompleteItemTransfer(resultApothMix);
            }
        }

        /// <summary>
        /// Adds a row for trait on the given side unless that exact text is already there. The new
        /// row's id is the side's count before adding, so rows are numbered 0, 1, 2 in insertion
        /// order, and that id sets both their vertical slot and their animation delay. Returns the
        /// window so calls can be chained.
        /// </summary>
        public ApothecaryRatingWindow AddTrait(string trait, Sides side)
        {
            switch (side)
            {
                case Sides.Left:
                    if (!leftTraits.Keys.Contains(trait))
                    {
                        leftTraits.Add(trait, new TraitLabel(this, trait, leftTraits.Count, TraitLabel.Types.Left));
                    }
                    break;
                case Sides.Right:
                    if (!rightTraits.Keys.Contains(trait))
                    {
                        rightTraits.Add(trait, new TraitLabel(this, trait, rightTraits.Count, TraitLabel.Types.Right));
                    }
                    break;
            }

            return this;
        }

        /// <summary>
        /// Starts every row on one side opening; each row delays its own start by its id, so they
        /// slide out one after another.
        /// </summary>
        public void DisplayTraits(Sides side)
        {
            Dictionary<string, TraitLabel> trait = null;
            switch (side)
            {
                case Sides.Left:
                    trait = leftTraits;
                    break;
                case Sides.Right:
                    trait = rightTraits;
                    break;
            }
            foreach (KeyValuePair<string, TraitLabel> entry in trait)
            {
                entry.Value.Show();
            }
        }

        private void ShowCalculation()
        {
            DisplayCalculation(apothecary.StarCalculations, false);
        }

        /// <summary>
        /// Steps of the results sequence in the order they play; NextState advances by adding one,
        /// so the order here is the order on screen.
        /// </summary>
        private enum States
        {
            Lidding, //Lid drops on the cauldron.
            Name,
            Cure,
            SideEffect,
            Rosette,
            Rating, //Stars show after the animation.
            Complete
        }

        public enum Sides
        {
            Left,
            Right
        }

        /// <summary>
        /// Name banner whose colour follows the cure type and whose width fits the name: two edge
        /// sprites, the right one mirrored, with a stretched middle between them.
        /// </summary>
        class Ribbon : UIElementBase
        {
            UISprite spriteMiddle;

            public Ribbon(UIElementBase parent, CureType type, string name, Point offset)
                : base(parent, new Rectangle(offset, new Point(0, 32)), false)
            {
                HAlign = HAligns.Centre;

                string middle;
                string sides;

                switch (type)
                {
                    case CureType.Cream:
                        middle = "ribbon_blue";
                        sides = "ribbon_edge_blue";
                        break;
                    case CureType.Potion:
                        middle = "ribbon_green";
                        sides = "ribbon_edge_green";
                        break;
                    default:
                        middle = "ribbon_purple";
                        sides = "ribbon_edge_purple";
                        break;

                }

                spriteMiddle = new UISprite(this, "UI_Apothecary", middle).Align(Aligns.Centre) as UISprite;

                new UISprite(this, "UI_Apothecary", sides) { SpriteEffect = SpriteEffects.FlipHorizontally }.Align(Aligns.TopRight);
                new UISprite(this, "UI_Apothecary", sides).Align(Aligns.TopLeft);

                UILabel label = new UILabel(this, name, new Point(0, 12), UILabel.TextHAlignments.Centre, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Typewriter, TextStyleEnum.Title).Align(Aligns.Centre) as UILabel;

                // Width is the rendered name plus 64 for the edges and margin; originalOffset is
                // given the same width so both hold the fitted size.
                Offset.Width = label.RenderedWidth + 64;
                originalOffset.Width = Offset.Width;

                Visible = false;
            }

            protected override void Update()
            {
                if (Visible)
                {
                    // Each frame the middle fills the width minus the 48 left for the edges, so a
                    // ribbon 200 wide has a middle 152 wide.
                    spriteMiddle.SetWidth(Offset.Width - 48);
                }
            }

        }

    }
}
