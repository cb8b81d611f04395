/*
 * Runs the jam-cooking minigame. The constructor builds a sand timer, a jam-mode pot, an
 * ingredient shelf and a chopping board that feeds the pot, and hooks the pot's IngredientAdded
 * event to timer.Begin. Each frame, Update recomputes the dish's stars from the ingredients and
 * the pot's heat history and publishes them to CookingManager. It then ends the game once, after
 * which the stars stop changing.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Cooking;

namespace TopDownEditor.NewUI.Cooking
{
    class Jams : UIElementBase
    {
        SandTimer timer;
        IngredientsShelf shelf;
        ChoppingBoard chopper;
        List<PickupableObject> ingredients;
        Pot pot;
        bool progressed;
        int completeFrames;
        int burntPenalty, coldPenalty;

        public Jams(UIElementBase parent, List<PickupableObject> ingredients) : base(parent)
        {
            this.ingredients = ingredients;
            CookingManager.AddBaseSprite(this);

            var shelf = SandTimer.CreateShelf(this);

            // Par time is three one-star jams. The actual time sums each ingredient's cook time
            // for its star rating, and the timer receives that total and its ratio to par.
            var parJams = 0f;
            for (var i = 0; i < 3; i++)
            {
                parJams += CookingItemLookup.JamCookSeconds(1);
            }
            var gameJams = 0f;
            foreach(var ing in ingredients)
            {
                gameJams += CookingItemLookup.JamCookSeconds(ing.StarRating);
            }


            timer = new SandTimer(shelf, 0, gameJams/parJams, gameJams);

            pot = new Pot(this, new Point(192, -80), Pot.Modes.Jam).Align(Aligns.center_bottom) as Pot;
            pot.AddThermometer();
            pot.IngredientAdded += (a) => { timer.Begin(); };

            this.shelf = new IngredientsShelf(this, ingredients);
            chopper = new ChoppingBoard(this, pot, this.shelf);

            this.shelf.Setup(pot, null, chopper, null);
        }
        
        bool IngredientSelected(UIPickupableObject ingredient)
        {
            chopper.DropIngredient(ingredient);
            return true;
        }

        protected override void Update()
        {
            if (progressed) return;
            // One star is lost per full 120 frames too hot and per full 500 frames too cold. For
            // example, a 4-star average with 250 hot frames (2) and 600 cold frames (1) gives 4 -
            // 2 - 1 = 1; the rounded value is clamped to 1..5.
            burntPenalty = (int)Math.Floor((float)pot.FramesTooHot / 120f);
            coldPenalty = (int)Math.Floor((float)pot.FramesTooCold / 500f);
            var q = 0f;
            foreach (var ing in ingredients)
            {
                q += ing.StarRating;
            }
            q /= ingredients.Count;
            q -= burntPenalty;
            q -= coldPenalty;
            q = MathHelper.Clamp((int)Math.Round(q), 1, 5);
            CookingManager.ResultStars = (int)q;
            // Counts consecutive frames in which chopping is done, the pot sits in its middle
            // third and no ingredient cooling is active; any other frame resets the run.
            if (chopper.Complete && pot.TemperatureMiddleThird && !pot.HasTemperatureOffset)
            {
                completeFrames++;
            }
            else completeFrames = 0;
            // The game ends when the timer runs out, after 600 too-hot frames (penalty 5), or
            // after 121 steady frames. Unfinished chopping fails, and otherwise the popup reports
            // the hot penalty before the cold one.
            if (timer.Finished || burntPenalty >= 5 || completeFrames > 120)
            {
                if (!progressed)
                {
                    if (chopper.Complete)
                    {
                        if (burntPenalty > 0) MinigameProgress.PopUp(MinigameProgress.Types.OK, MinigameProgress.States.Complete, "UI_Cooking_Jam_Hot");
                        else if (coldPenalty > 0) MinigameProgress.PopUp(MinigameProgress.Types.OK, MinigameProgress.States.Complete, "UI_Cooking_Jam_Cold");
                        else MinigameProgress.PopUp(MinigameProgress.Types.Good, MinigameProgress.States.Complete, null);
                    }
                    else
                    {
                        CookingManager.Fail("UI_Cooking_TimeUp");
                    }
                    progressed = true;
                }
            }

        }
    }
}
