/*
 * Runs a stew screen with one sand timer per ingredient on a shared shelf, plus a pot and a
 * chopping board. Adding an ingredient to the pot starts that ingredient's timer through the
 * IngredientAdded event. Timer sizes follow each ingredient's stew-time rank, and their durations
 * shrink as star ratings rise. Each update recomputes the stars, subtracting one per overcooked
 * timer. Once every timer has finished, the screen shows a single result popup.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Cooking
{
    class Stews : UIElementBase
    {
        /// <summary>
        /// Keyed by ingredient object; Dictionary.Add throws if the same object appears twice in
        /// the list.
        /// </summary>
        Dictionary<PickupableObject, SandTimer> timers;
        IngredientsShelf ingredientsShelf;
        ChoppingBoard choppingBoard;
        Pot pot;

        bool progressed = false;

        int framesWithoutIngredients = 0;

        public Stews(UIElementBase parent, List<PickupableObject> ingredients)
            : base(parent)
        {
            CookingManager.AddBaseSprite(this);

            timers = new Dictionary<PickupableObject, SandTimer>();

            UIElementBase shelf = SandTimer.CreateShelf(this);

            List<KeyValuePair<CookingItemLookup.IngredientData, PickupableObject>> ingredientDatas 
                = new List<KeyValuePair<CookingItemLookup.IngredientData, PickupableObject>>(ingredients.Count);

            foreach (PickupableObject ingredient in ingredients)
                ingredientDatas.Add(new KeyValuePair<CookingItemLookup.IngredientData,PickupableObject>(CookingItemLookup.GetIngredientData(ingredient.UniqueID).Value, ingredient));

            // Sorts ascending by StewTime, so the shortest stew time comes first.
            ingredientDatas = ingredientDatas.OrderBy(i => i.Key.StewTime).ToList();

            // For example, ratings of 3 and 2 leave a base of 25 seconds.
            int quickestTime = 30;

            foreach (PickupableObject ingredient in ingredients)
                quickestTime -= ingredient.StarRating;

            foreach (PickupableObject ingredient in ingredients)
            {
                // Each rank ahead of the ingredient adds 0.4, giving 0.15, 0.55 and 0.95 for ranks
                // 0 to 2, plus a random 0 to 0.09. Anything above 1 is clamped by SandTimer.
                float fullness = 0.15f;

                foreach (KeyValuePair<CookingItemLookup.IngredientData, PickupableObject> pair in ingredientDatas)
                {
                    if (pair.Value == ingredient)
                    {
                        // Timers sit at x = -56, 0, 56 and onward, in the order of the ingredients
                        // list.
                        timers.Add(pair.Value, new SandTimer(shelf, ((-56) + (timers.Count * 56)), fullness + BaseGame.randgenerator.Next(10) / 100f, quickestTime, pair.Value));
                        break;
                    }

                    fullness += 0.4f;
                }
            }

            pot = new Pot(this, new Point(192, -80), Pot.Modes.Stew).Align(Aligns.Center) as Pot;
            pot.IngredientAdded += StartTimer;

            ingredientsShelf = new IngredientsShelf(this, ingredients);
            choppingBoard = new ChoppingBoard(this, pot, ingredientsShelf);

            ingredientsShelf.Setup(pot, null, choppingBoard, null);
        }

        bool IngredientSelected(UIPickupableObject ingredient)
        {
            choppingBoard.DropIngredient(ingredient);
            return true;
        }

        void StartTimer(PickupableObject ingredient)
        {
            // Throws KeyNotFoundException for an ingredient that has no timer.
            timers[ingredient].Begin();
        }

        protected override void Update()
        {
            if (progressed)
                return;

            bool overcooked = false;

            // Starts from the average again on every update, so the penalties below are never
            // counted twice.
            CookingManager.ResultStars = CookingManager.AverageIngredientRating();

            foreach (KeyValuePair<PickupableObject, SandTimer> pair in timers)
            {
                // The overshoot is measured in units of each timer's own length, so the threshold
                // 0.12/fullness works out to 0.12 × quickestTime seconds for every timer; a base
                // of 25 allows 3 seconds.
                int stars = pair.Value.OvershootValue > 0.12f / pair.Value.Fullness ? -1 : 0;

                if (stars < 0)
                {
                    CookingManager.ResultStars--;
                    overcooked = true;
                }
            }

            // With no timers this stays true and the popup shows at once.
            bool readyToPass = true;
            
            foreach (KeyValuePair<PickupableObject, SandTimer> pair in timers)
                if (!pair.Value.Finished)
                    readyToPass = false;

            if (readyToPass && !progressed)
            {
                if (overcooked)
                    MinigameProgress.PopUp(MinigameProgress.Types.OK, MinigameProgress.States.Complete, "UI_Cooking_Stew_Overcook");
                else
                    MinigameProgress.PopUp(MinigameProgress.Types.Good, MinigameProgress.States.Complete);

                // From here on Update returns immediately, which freezes ResultStars.
                progressed = true;
            }
        }
    }
}
