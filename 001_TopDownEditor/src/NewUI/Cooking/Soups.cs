/*
 * Sets up a grinding soup screen. It sizes a single sand timer from the grind seconds of each
 * ingredient, then creates an ingredients shelf, a grinder tied to that timer, and a pot, and
 * wires the shelf to the pot and the grinder. On each update the screen either fails once, when
 * the timer runs out before grinding is done, or sets the result stars to the rounded average of
 * the ingredient ratings.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Cooking
{
    class Soups : UIElementBase
    {
        SandTimer timer;
        Grinder grinder;
        Pot pot;

        bool displayedFail = false;

        public Soups(UIElementBase parent, List<PickupableObject> ingredients)
            : base(parent, new Rectangle(0, 0, 640, 360))
        {
            CookingManager.AddBaseSprite(this);

            float totalTime = 0;

            foreach (PickupableObject ingredient in ingredients)
            {
                float grindTime = Grinder.IngredientGrindSeconds(ingredient);
                // Each ingredient adds grind + grind/0.75 + grind/0.75² + 2 seconds; for example,
                // 3 seconds of grinding gives 3 + 4 + 5.33 + 2 ≈ 14.33.
                totalTime = 0
                    + totalTime
                    + grindTime
                    + (grindTime / 0.75f)
                    + (grindTime / 0.75f / 0.75f)
                    + 2;
            }

            IngredientsShelf ingredientsShelf = new IngredientsShelf(this, ingredients);
            
            // A fullness of 1 makes the timer last exactly totalTime seconds.
            timer = new SandTimer(SandTimer.CreateShelf(this), 0, 1, totalTime, null);
            grinder = new Grinder(this, timer, ingredientsShelf).Align(Aligns.Center) as Grinder;
            pot = new Pot(this, new Point(192, -80), Pot.Modes.Soup).Align(Aligns.Center) as Pot;

            ingredientsShelf.Setup(pot, null, null, grinder);
        }

        protected override void Update()
        {
            // Stops Fail from being called again on later updates.
            if (displayedFail)
                return;

            if (timer.Finished && !grinder.Finished)
                if (Root.IsCurrentRootOrOverlay)
                {
                    CookingManager.Fail("UI_Cooking_Grinding_TimeUp");
                    displayedFail = true;
                    return;
                }

            float average = 0;

            foreach (PickupableObject item in CookingManager.Ingredients)
                average += item.StarRating;

            // Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
            average /= CookingManager.Ingredients.Count;
            CookingManager.ResultStars = (int)Math.Round(average);
        }
    }
}
