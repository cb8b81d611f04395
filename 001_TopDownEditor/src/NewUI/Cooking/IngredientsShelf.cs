/*
 * Shows a shelf of ingredient items spaced across a sprite, and flies a clicked one to the grinder
 * or chopping board. A click reparents the item to the root, and each Update moves it along an
 * eased arc. On arrival the item is handed to the grinder, or to the board according to its chop
 * type, then removed from the shelf and destroyed. Setup supplies those targets. Update recomputes
 * canSelect every frame, so clicks only work while no item is flying and the grinder or board,
 * whichever is set, is waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Apothecary;

namespace TopDownEditor.NewUI.Cooking
{
    class IngredientsShelf : UIElementBase
    {
        /// <summary>
        /// Falls as ingredients are delivered, since each delivered item is removed from the list.
        /// </summary>
        public int IngredientsCount
        {
            get
            {
                return ingredients.Count;
            }
        }

        private ChoppingBoard choppingBoard;
        private SimplePot simplePot;
        private Grinder grinder;
        private Pot pot;
        
        /// <summary>
        /// Ingredients still on the shelf, plus the one in flight until it is delivered.
        /// </summary>
        private List<UIPickupableObject> ingredients;
        private UIPickupableObject activatedIngredient;

        /// <summary>
        /// Flight progress from 0 to 1, reset by each click.
        /// </summary>
        private float lerpIngredient;
        private Vector2 originalIngredientPosition;

        /// <summary>
        /// Recomputed at the end of every Update and read by IngredientClicked to reject clicks.
        /// </summary>
        private bool canSelect;

        public IngredientsShelf(UIElementBase parent, List<PickupableObject> ingredients) : base(parent, new Rectangle(new Point(-192, 240), Point.Zero))
        {
            this.Align(Aligns.Center);

            new UISprite(this, "UI_Cooking/SandTimer", "shelf").Align(Aligns.Center);
            this.ingredients = new List<UIPickupableObject>(ingredients.Count);
            foreach (var ingredient in ingredients)
            {
                // Spreads items evenly between -96 and 96 on x: with three ingredients the
                // fractions are 0.25, 0.5 and 0.75, giving x = -48, 0 and 48.
                float ypos = (this.ingredients.Count + 1) / (float)(ingredients.Count + 1);
                this.ingredients.Add(new UIPickupableObject(this, ingredient, UIPickupableObject.Features.Pressable, IngredientClicked, new Point((int)MathHelper.Lerp(-96, 96, ypos), -11)) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false, Selectable = true }.Align(Aligns.BottomLeft) as UIPickupableObject);
            }
        }

        public void EnableSelection()
        {
            bool anySelected = false;
            foreach (var ingredient in ingredients)
            {
                ingredient.Selectable = true;
                if (Root.SelectedElement == ingredient)
                    anySelected = true;
            }
            // If no ingredient is selected, Root.Select is called on each one still parented to
            // the shelf, so the last of them gets the final call.
            if (!anySelected)
            {
                foreach (var ingredient in ingredients)
                {
                    // A flying ingredient is parented to Root, so this skips it.
                    if (ingredient.Parent == this)
                    {
                        Root.Select(ingredient);
                    }
                }
            }
        }

        public void DisableSelection()
        {
            foreach (var ingredient in ingredients)
            {
                ingredient.Selectable = false;
                if (Root.SelectedElement == ingredient)
                    Root.Select(null);
            }
        }

        public void Setup(Pot pot, SimplePot simplePot, ChoppingBoard choppingBoard, Grinder grinder)
        {
            this.choppingBoard = choppingBoard;
            this.simplePot = simplePot;
            this.pot = pot;
            this.grinder = grinder;
        }

        protected override void Update()
        {
            if (activatedIngredient != null)
            {
                // A step of 0.05 per Update finishes the flight in 20 updates.
                lerpIngredient = MathHelper.Min(1, lerpIngredient + 0.05f);
                Vector2 targetPosition;
                if (grinder != null)
                {
                    targetPosition = grinder.Position.Location.ToVector2() + new Vector2(-16, -72);
                }
                else
                {
                    targetPosition = choppingBoard.Position.Location.ToVector2() + new Vector2(-16, -40);
                }

                // The item now belongs to Root, so its offset is set against the top left in the
                // same space as the captured start and target positions.
                activatedIngredient.Align(Aligns.TopLeft);
                activatedIngredient.MotionBlur = true;
                // SmoothStep eases the path, and the sine term lifts the item into an arc: no lift
                // at 0 and 1, and 64 pixels at 0.5.
                activatedIngredient.Offset.Location = (Vector2.SmoothStep(originalIngredientPosition, targetPosition, lerpIngredient) + new Vector2(0, -(float)Math.Sin(lerpIngredient * 3.1415927f) * 64)).ToPoint();
                activatedIngredient.UpdatePosition(true);
                if (lerpIngredient >= 1)
                {
                    if (grinder != null)
                    {
                        grinder.AddIngredient(activatedIngredient.PickupableObject);
                    }
                    else //CHOPPINGBOARD
                    {
                        CookingItemLookup.ChopTypes type = CookingItemLookup.GetIngredientChopType(activatedIngredient.PickupableObject.UniqueID);

                        switch (type)
                        {
                            case CookingItemLookup.ChopTypes.Fillet:
                                Choppable choppable = new Choppable(choppingBoard, activatedIngredient.PickupableObject, 0, 1, simplePot, null, null, null);
                                choppable.SetBoard(choppingBoard);
                                choppingBoard.DropChoppable(choppable, activatedIngredient);
                                break;
                            case CookingItemLookup.ChopTypes.Apothecary:
                                Ingredient ingredient = null;
                                // Calls AddIngredient with i of 0 and then 1, and keeps only the
                                // second result to drop on the board.
                                for (int i = 0; i < 2; i++)
                                {
                                    ingredient = choppingBoard.ApothBoard.AddIngredient(activatedIngredient.PickupableObject, i);
                                }
                                choppingBoard.DropIngredient(ingredient);
                                break;
                            case CookingItemLookup.ChopTypes.AngledQuarterable:
                                // A single piece at a random angle from 0 to 359.
                                choppingBoard.DropChoppable(new AngledChoppable(choppingBoard, activatedIngredient.PickupableObject, BaseGame.randgenerator.Next(360), true), activatedIngredient, true);
                                break;
                            case CookingItemLookup.ChopTypes.Angled:
                                // Four pieces at right angles; only the first receives the flying
                                // item and true.
                                choppingBoard.DropChoppable(new AngledChoppable(choppingBoard, activatedIngredient.PickupableObject, 0, false), activatedIngredient, true);
                                choppingBoard.DropChoppable(new AngledChoppable(choppingBoard, activatedIngredient.PickupableObject, 90, false), null, false);
                                choppingBoard.DropChoppable(new AngledChoppable(choppingBoard, activatedIngredient.PickupableObject, 180, false), null, false);
                                choppingBoard.DropChoppable(new AngledChoppable(choppingBoard, activatedIngredient.PickupableObject, 270, false), null, false);
                                break;
                            default:
                                // Any chop type not handled above stops with an exception naming
                                // the ingredient.
                                throw new Exception(activatedIngredient.PickupableObject.Name + " is not set up for chopping.");
                        }
                    }
                     

                    // Clearing activatedIngredient stops the animation and lets canSelect become
                    // true again on a later Update.
                    ingredients.Remove(activatedIngredient);
                    activatedIngredient.Destroy();
                    activatedIngredient = null;
                }
            }
            foreach (var ingredient in ingredients)
            {
                // Ingredients flash only while the tutorial is active.
                ingredient.Flashing = Manager.TutorialActive;
            }

            // Selection stays off while the board or grinder is busy or an item is in flight.
            canSelect = true;
            if (choppingBoard != null)
            {
                if (choppingBoard.State != ChoppingBoard.States.Waiting)
                {
                    canSelect = false;
                }
            }
            if (grinder != null)
            {
                if (grinder.State != Grinder.CurrentState.Waiting)
                {
                    canSelect = false;
                }
            }
            if (activatedIngredient != null)
            {
                canSelect = false;
            }

            if (canSelect)
            {
                EnableSelection();
            }
        }

        private bool IngredientClicked(UIPickupableObject ingredient, bool inRing)
        {
            // Returns false so the click is reported as not handled.
            if (!canSelect) return false;
            // Turns off selection on every ingredient so no other item can be picked during the
            // flight.
            DisableSelection();


            
            SoundManager.Play("Inventory-ItemFly");
            activatedIngredient = ingredient;
            lerpIngredient = 0;
            // The start position is read before reparenting so the flight begins where the item
            // sat on the shelf.
            originalIngredientPosition = ingredient.Position.Location.ToVector2();
            // Moving the item to Root lets it leave the shelf and fly across the screen.
            ingredient.SetParent(Root, true);
            return true;
        }
    }
}
