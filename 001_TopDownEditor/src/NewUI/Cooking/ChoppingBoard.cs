/*
 * Runs a chopping board as a per-frame state machine: it takes one dropped ingredient, waits until
 * it is chopped, slides beside the pot, then hands the ingredient to the pot. A Drop method moves
 * the board from Waiting to Chopping. Update then moves it to Moving once the pieces are finished,
 * to Swiping once it reaches its spot by the pot, and back to Waiting when no pieces remain. Swipe
 * pushes slices sideways and drops the ones that pass the board's right edge into the pot.
 * Apothecary ingredients go to a second board placed at the same spot, whose sprite is shown in
 * place of this one's.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Apothecary;

namespace TopDownEditor.NewUI.Cooking
{
    internal class ChoppingBoard : UIElementBase
    {
        public enum States
        {
            Waiting,
            Chopping,
            Moving,
            Swiping,
            Angled,

            /// <summary>
            /// These aliases share Waiting's value, so they cannot be told apart at runtime and a
            /// case on Waiting also matches them.
            /// </summary>
            None = Waiting,
            Placement = Waiting,
        }
        public enum Types
        {
            FilletSlices,
            Angled,
            Apothecary,

            Straight = FilletSlices,
        }

        public States State { get; private set; }
        public Types Type { get; private set; }
        public Pot Pot { get; private set; }
        public SimplePot SimplePot { get; private set; }
        /// <summary>
        /// Prefers Pot when both are set; each constructor sets only one of the two.
        /// </summary>
        public UIElementBase EitherPot => Pot != null ? (UIElementBase)Pot : SimplePot;
        bool endWhenEverythingChopped;
        UIPickupableObject ingredient;
        /// <summary>
        /// Needs either the held ingredient or the apothecary ingredient to be set; the pot
        /// receives this value when a swipe finishes.
        /// </summary>
        public PickupableObject EitherIngredient => ingredient != null ? ingredient.PickupableObject : ApothIngredient.PickupableObject;
        public UISprite BoardSprite { get; private set; }
        public bool Complete { get; private set; }
        public FilletKnife Knife { get; private set; }
        public List<Choppable> Choppables { get; private set; }
        public List<AngledChoppable> AngledChoppables { get; private set; }
        IngredientsShelf shelf;

        /// <summary>
        /// The board rests here except while Moving or Swiping, and starts here through the base
        /// rectangle.
        /// </summary>
        static readonly Vector2 DefaultPosition = new Vector2(32, -68);
        public Vector2 BasePosition { get; private set; }
        /// <summary>
        /// A single buffer shared by every board, filled and then cleared within one Swipe call, so
        /// it must not be kept between calls.
        /// </summary>
        static List<Choppable> temp_Swipe = new List<Choppable>(32);
        TopDownEditor.NewUI.Apothecary.Ingredient ApothIngredient;
        public TopDownEditor.NewUI.Apothecary.ChoppingBoard ApothBoard { get; private set; }

        /// <summary>A board that hands its chopped ingredients to a pot; with endWhenEverythingChopped the stage ends once the shelf is empty.</summary>
        public ChoppingBoard(UIElementBase parent, Pot pot, IngredientsShelf shelf, bool endWhenEverythingChopped = false)
            : base(parent, new Rectangle(DefaultPosition.ToPoint(), Point.Zero), false)
        {
            Pot = pot;
            this.shelf = shelf;
            this.endWhenEverythingChopped = endWhenEverythingChopped;
            Init();
        }

        public ChoppingBoard(UIElementBase parent, SimplePot simplePot, IngredientsShelf shelf, bool endWhenEverythingChopped = false)
            : base(parent, new Rectangle(DefaultPosition.ToPoint(), Point.Zero), false)
        {
            SimplePot = simplePot;
            this.shelf = shelf;
            this.endWhenEverythingChopped = endWhenEverythingChopped;
            Init();
        }

        void Init()
        {
            Choppables = new List<Choppable>(32);
            AngledChoppables = new List<AngledChoppable>(32);

            Knife = new FilletKnife(this);
            Align(Aligns.Bot);

            BoardSprite = new UISprite(this, "UI_Apothecary", "board_1").Align(Aligns.Bot) as UISprite;
            // The board is the size of its sprite, so its left edge is the sprite's.
            SetSizeAndOriginalSize(BoardSprite.Offset.Size);

            // Created on the parent rather than on this board, at the same point as
            // DefaultPosition. In the Pot constructor SimplePot is still null here.
            ApothBoard = new TopDownEditor.NewUI.Apothecary.ChoppingBoard(Parent, new Point(32, -68), this, SimplePot);
        }

        public bool DropChoppable(Choppable choppable, UIPickupableObject ingredient)
        {
            // A new ingredient is accepted only while Waiting; any other state means the board is
            // still busy with the last one.
            if (State != States.Waiting)
                return false;
            // Older pieces of every kind are destroyed first, so only this slice is on the board.
            // Raising the knife keeps it drawn above the slice.
            Type = Types.FilletSlices;
            RemoveOldIngredients();
            Choppables.Add(choppable);
            BringChildToTop(Knife);
            State = States.Chopping;
            if (ingredient != null)
            {
                this.ingredient = ingredient;
            }
            choppable.DropOnBoard();
            ShowCookingBoard();
            shelf.DisableSelection();

            return true;
        }
        public bool DropChoppable(AngledChoppable choppable, UIPickupableObject ingredient, bool andRemoveOld)
        {
            // When andRemoveOld is false, neither the state check nor the cleanup runs, so the
            // piece is added to whatever angled pieces are already on the board.
            if (andRemoveOld && State != States.Waiting)
                return false;
            Type = Types.Angled;
            if (andRemoveOld)
                RemoveOldIngredients();
            if (ingredient != null)
            {
                this.ingredient = ingredient;
            }
            AngledChoppables.Add(choppable);
            State = States.Chopping;
            ShowCookingBoard();
            shelf.DisableSelection();
            BringChildToTop(Knife);
            return true;
        }
        public bool DropIngredient(TopDownEditor.NewUI.Apothecary.Ingredient ingredient)
        {
            if (State != States.Waiting)
                return false;
            // The apothecary board does the chopping; this board only records the ingredient and
            // swaps which sprite is visible.
            Type = Types.Apothecary;
            RemoveOldIngredients();
            ApothIngredient = ingredient;
            State = States.Chopping;
            ShowApothecaryBoard();
            shelf.DisableSelection();

            return true;
        }
        public void DropIngredient(UIPickupableObject ingredient)
        {
            // Acts only when no ingredient is held, and does not check State or change Type. The
            // piece covers the whole ingredient (start 0, length 1), and its index is 0 because
            // the list was just cleared.
            if (this.ingredient == null)
            {
                foreach (var item in Choppables)
                {
                    item.Destroy();
                }
                Choppables.Clear();
                this.ingredient = ingredient;
                Choppables.Add(new Choppable(
                    this, ingredient.PickupableObject, 0, 1, SimplePot, Pot,
                    Choppables.Count, null));
                BringChildToTop(Knife);
                State = States.Chopping;
                shelf.DisableSelection();
            }
        }
        public void ShowCookingBoard()
        {
            // Exactly one of the two board sprites is visible, and the active board is raised to
            // the top of the parent.
            ApothBoard.BoardSprite.Visible = false;
            BoardSprite.Visible = true;
            Parent.BringChildToTop(this);
        }
        public void ShowApothecaryBoard()
        {
            ApothBoard.BoardSprite.Visible = true;
            BoardSprite.Visible = false;
            Parent.BringChildToTop(ApothBoard);
        }
        void RemoveOldIngredients()
        {
            // Destroys every piece, the held ingredient and the apothecary ingredient, leaving the
            // board empty for the next drop.
            foreach (var item in Choppables)
            {
                item.Destroy();
            }
            Choppables.Clear();

            foreach (var item in AngledChoppables)
            {
                item.Destroy();
            }
            AngledChoppables.Clear();
            ingredient?.Destroy();
            ingredient = null;
            ApothIngredient?.Destroy();
            ApothIngredient = null;
        }

        public Choppable AddChoppable(Choppable original, float start, float length)
        {
            // The new piece shares the original's ingredient and texture, and is appended to the
            // end of the list rather than placed by position.
            var choppable = new Choppable(this, original.Ingredient, start, length, SimplePot, Pot, null, original.Texture);
            Choppables.Add(choppable);

            return choppable;
        }
        public void SortChoppables()
        {
            // Swipe walks this list in order and chains each piece against the previous one, so
            // the order must match the pieces' left-to-right layout.
            Choppables.MergeSort();
        }
        public void SpreadChoppables(float worldPosFrom)
        {
            foreach (var item in Choppables)
            {
                // World coordinates are twice the local ones. For example, with worldPosFrom 50
                // the split is at 100: a piece centred at 120 moves 2 right and one at 90 moves 2
                // left, opening a gap at the cut.
                if (item.WorldMiddlePosition.X > worldPosFrom * 2)
                    item.PositionOffset.X += 2;
                else
                    item.PositionOffset.X -= 2;
            }
        }
        public void Swipe(float originalPos, float lastPos, float pos)
        {
            // pos is the swiper's local position, doubled to world units, and lastWorldRightPos is
            // the front that pushes pieces. Moving right, only undropped pieces centred at or
            // right of the swipe's start are pushed.
            bool removeOffscreen = false;
            float lastWorldRightPos = pos * 2;
            if (pos > lastPos)
            {
                foreach (var item in Choppables)
                {
                    if (item.WorldMiddlePosition.X >= originalPos * 2 && !item.DroppedOff)
                    {
                        bool stillCheck = false;
                        float loops = 0;
                        // A piece is touched when its left edge has reached the front. The first
                        // untouched piece ends the walk, because the pieces after it are further
                        // away.
                        if (item.WorldLeftPosition <= lastWorldRightPos)
                            stillCheck = true;

                        // Steps the piece right one unit at a time until its left edge meets the
                        // front. For example, with front 120 and left edge 110, loops ends at 10.
                        while (item.WorldLeftPosition < lastWorldRightPos)
                        {
                            item.PositionOffset.X++;
                            loops++;
                        }

                        // The front moves to this piece's right edge, so the next piece is pushed
                        // by this one instead of by the swiper.
                        lastWorldRightPos = item.WorldRightPosition;
                        if (!stillCheck) break;

                        temp_Swipe.Add(item);

                        // Once a piece's left edge passes the board's right edge (the board's
                        // doubled X plus the sprite frame width), it is handed to the pot, which
                        // is given half the distance it was pushed this call.
                        if (item.WorldLeftPosition > Position.X * 2 + BoardSprite.Sprite.SpriteFrame.Frame.Width)
                        {
                            item.DropOffBoard(Pot == null ? (UIElementBase)SimplePot : (UIElementBase)Pot, loops / 2f);
                            removeOffscreen = true;
                        }
                    }
                }
            }
            else
            {
                // Moving left, the list is walked from the end, pulling right edges back to the
                // front; the front then becomes each piece's left edge.
                for (int i = Choppables.Count - 1; i >= 0; i--)
                {
                    var item = Choppables[i];
                    if (!item.DroppedOff && item.WorldMiddlePosition.X < originalPos * 2)
                    {
                        bool stillCheck = false;
                        if (item.WorldRightPosition >= lastWorldRightPos)
                            stillCheck = true;

                        while (item.WorldRightPosition > lastWorldRightPos)
                        {
                            item.PositionOffset.X--;
                        }

                        lastWorldRightPos = item.WorldLeftPosition;
                        if (!stillCheck) break;
                        temp_Swipe.Add(item);
                    }
                }
            }

            // Dropped pieces are removed after the loop, because removing them during the foreach
            // would invalidate its enumerator.
            if (removeOffscreen)
                Choppables.RemoveAll(c => c.DroppedOff);

            if (temp_Swipe.Count > 0)
            {
                int stayAligned = 0;
                if (pos <= lastPos)
                {
                    // The last buffered piece is the leftmost one pushed. If it passed the board's
                    // left edge, every pushed piece shifts right together; for example, a doubled
                    // board X of 80 and a left edge of 74 gives a shift of 6.
                    stayAligned = (int)Math.Max(0, BoardSprite.Position.X * 2 - temp_Swipe.Last().WorldLeftPosition);
                }

                foreach (var item in temp_Swipe)
                {
                    item.PositionOffset.X += stayAligned;
                }

                temp_Swipe.Clear();
            }
        }
        protected override void Update()
        {
            // The target is DefaultPosition except while Moving or Swiping, when it is the pot's
            // location offset by (-128, -64). If both pots were set, SimplePot's target would win.
            Vector2 moveTo = DefaultPosition;
            switch(State)
            {
                case States.Moving:
                case States.Swiping:
                    if (Pot != null)
                    {
                        moveTo = Pot.Offset.Location.ToVector2() + new Vector2(-128, -64);
                    }
                    if (SimplePot != null)
                    {
                        moveTo = SimplePot.Offset.Location.ToVector2() + new Vector2(-128, -64);
                    }
                    break;
            }

            switch (State)
            {
                case States.Waiting:
                    // The shelf can only be picked from while Waiting; every other state turns it
                    // off each frame.
                    shelf.EnableSelection();
                    // This uses the offset before this frame's move, so BasePosition is recorded
                    // only while the board is resting at its target.
                    if (Vector2.Distance(offset, moveTo) < 0.5f)
                        BasePosition = Position.Location.ToVector2();
                    // Complete latches once, the first Waiting frame with an empty shelf. The
                    // stage-clear popup appears only when endWhenEverythingChopped was passed.
                    if (!Complete && shelf.IngredientsCount == 0)
                    {
                        Complete = true;
                        if (endWhenEverythingChopped)
                            MinigameProgress.PopUp(MinigameProgress.Types.Good, MinigameProgress.States.StageClear);
                    }
                    break;
                case States.Chopping:
                    shelf.DisableSelection();
                    switch (Type)
                    {
                        case Types.Angled:
                            // Angled chopping is finished once no angled piece can be chopped any
                            // more.
                            bool choppedEverything = true;
                            foreach (var item in AngledChoppables)
                            {
                                if (item.CanBeChopped)
                                    choppedEverything = false;
                            }
                            if (choppedEverything)
                                State = States.Moving;
                            break;
                        case Types.Apothecary:
                            if (!ApothBoard.ChopperMostlyDown && ApothBoard.IngredientsCount == 0)
                            {
                                State = States.Moving;
                            }
                            break;
                        default:
                            if (Knife.KnifeMove == FilletKnife.KnifeMoves.End)
                            {
                                // Fillet chopping is finished once the knife has ended its move,
                                // every slice is at most 32 wide, and no angled piece can still be
                                // chopped.
                                bool choppedSmallSlices = true;
                                foreach (var item in Choppables)
                                {
                                    if (item.WorldWidth > 32)
                                        choppedSmallSlices = false;
                                }
                                foreach (var item in AngledChoppables)
                                {
                                    if (item.CanBeChopped)
                                        choppedSmallSlices = false;
                                }
                                if (choppedSmallSlices)
                                    State = States.Moving;
                            }
                            break;
                    }
                    break;
                case States.Moving:
                    // A tighter threshold than the 0.5 snap below; the board is snapped to the
                    // target first, which lets this check pass.
                    if (Vector2.Distance(offset, moveTo) < 0.25f)
                        State = States.Swiping;
                    break;
                case States.Swiping:
                    switch (Type)
                    {
                        case Types.Angled:
                            // Pieces that landed are removed only after the loop, and the
                            // ingredient goes to the pot once none remain.
                            bool removeLanded = false;
                            foreach (var item in AngledChoppables)
                            {
                                if (item.LandedInPot)
                                    removeLanded = true;
                            }
                            if (removeLanded)
                                AngledChoppables.RemoveAll(a => a.LandedInPot);
                            if (AngledChoppables.Count == 0)
                            {
                                State = States.Waiting;
                                Pot?.AddIngredient(EitherIngredient);
                                SimplePot?.AddIngredient(EitherIngredient);
                            }
                            break;
                        case Types.Apothecary:
                            if (!ApothBoard.IngredientsOnBoard)
                            {
                                State = States.Waiting;
                                Pot?.AddIngredient(EitherIngredient);
                                SimplePot?.AddIngredient(EitherIngredient);
                            }
                            break;
                        default:
                            // The fillet swipe ends only when every slice has dropped off and the
                            // knife is fully raised. Because only one pot is set, the
                            // null-conditional calls deliver the ingredient once.
                            bool swiped = Choppables.Count == 0 && Knife.FullyRaised;
                            if (swiped)
                            {
                                State = States.Waiting;
                                Pot?.AddIngredient(EitherIngredient);
                                SimplePot?.AddIngredient(EitherIngredient);
                            }
                            break;
                    }
                    break;
            }

            // For the first five frames the board snaps straight to its target, so it starts in
            // place instead of gliding there.
            if (Root.Frames < 5)
                offset = moveTo;
            else
                offset = offset.VelocityMove(moveTo, ref velocity);
            // Snapping within 0.5 stops endless small velocity steps; the sub-pixel offset is then
            // rounded into the integer layout rectangle.
            if (Vector2.Distance(offset, moveTo) < 0.5f)
                offset = moveTo;
            Offset.Location = offset.ToPoint();
            // Angled pieces are re-sorted among the children every frame to keep their draw order,
            // and the knife is then raised back above them.
            if (Type == Types.Angled)
            {
                children.MergeSort();
                BringChildToTop(Knife);
            }
        }
        /// <summary>
        /// Sub-pixel position and carried velocity that persist between frames for the smooth move
        /// toward the target.
        /// </summary>
        Vector2 offset;
        Vector2 velocity;
    }
}
