/*
 * Runs the cooking screen for both potions and meals: the player turns an item wheel over a
 * filtered inventory, drops up to five ingredients into the pot, holds a stir control for more
 * than five seconds, then serves. Update acts as a small state machine keyed on PotionChoiceMode
 * and StartDinnerDisplay (potion choice, finished-meal display or normal cooking), and Draw picks
 * its layout from the same fields. InitForUse must run before each use to filter the inventory,
 * size the wheel, choose potion or meal mode and start the bubbling loop, which Cleanup stops.
 * ResolutionChange sets up the wheel and the pan rectangles Draw layers over.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace TopDownEditor
{
    public class UI_Alchemy : UI_ScreenBase
    {
        /// <summary>
        /// Stirring is true only while a stir control is held; ReadyToPour stays set after release,
        /// so a later stir can serve at once until a dish is made.
        /// </summary>
        private bool Stirring = false;
        private bool ReadyToPour = false;
        /// <summary>
        /// While set, Update listens only for S (store) or G (give) and skips all cooking input.
        /// </summary>
        private bool PotionChoiceMode = false;

        /// <summary>
        /// Set by InitForUse: true serves through CreatePotion, false through CreateDinner.
        /// </summary>
        private bool MakingPotion = true;
        /// <summary>
        /// Both are game-time seconds with -1 meaning unset; any StartDinnerDisplay other than -1
        /// switches Update and Draw into the meal display.
        /// </summary>
        private double StirringStart = -1;
        private double StartDinnerDisplay = -1;
        private PickupableObject Dinner = null;
        private List<PickupableObject> inPot = new List<PickupableObject>();
        /// <summary>
        /// Checked when adding an ingredient; the help text in Draw compares against a literal 5,
        /// so the two must change together.
        /// </summary>
        private int MaxInPot = 5;
        /// <summary>
        /// Index into knownrecipes, not directly into RecipeManager.recipes; it wraps at both ends
        /// when cycled.
        /// </summary>
        private int selectedRecipe = 0;
        private PickupableObject currentPotion = null;

        private ItemWheel wheeeeeelll = new ItemWheel(9);

        /// <summary>
        /// Holds indexes into RecipeManager.recipes, filled through the parent in InitForUse.
        /// </summary>
        private List<int> knownrecipes = new List<int>();
        private Color BackColor = new Color(218, 204, 154);
        /// <summary>
        /// Set only in ResolutionChange; Draw places the pan sprites on these rectangles.
        /// </summary>
        private Rectangle panLocation;
        private Rectangle panLocation2;
        private List<PickupableObject> storedPotions = new List<PickupableObject>();

        /// <summary>
        /// Kept so InitForUse does not start a second bubbling loop and Cleanup can stop this one.
        /// </summary>
        private SoundEffectInstance sound;
        public UI_Alchemy(PlayerEntity parent):base(parent)
        {
        }
        internal override void Update()
        {                              
            CommonUpdate();
            // Potion choice takes priority and returns early, so the wheel, stirring and pot items
            // stay frozen until S or G is pressed.
            if (PotionChoiceMode)
            {
                if (BaseGame.WasKeyPressed(Keys.S))
                {
                    StorePotion();
                    PotionChoiceMode = false;
                }
                if (BaseGame.WasKeyPressed(Keys.G))
                {
                    GivePotion();
                    PotionChoiceMode = false;
                }
                return;
            }
            else if (StartDinnerDisplay != -1)
            {
                // These keys are read as soon as the meal appears, without waiting for the
                // two-second fade in DrawDinner. Each branch clears Dinner and the timestamp,
                // which hands Update and Draw back to cooking.
                if (BaseGame.WasKeyPressed(Keys.R) || BaseGame.mouseInput.MouseLeftButtonJustPressed 
                    || BaseGame.WasButtonPressed(Buttons.Y))
                {
                    GameStatePlayGame.player.ReactToUse(Dinner);
                    Dinner = null;
                    StartDinnerDisplay = -1;
                }
                if (BaseGame.WasKeyPressed(Keys.B) || BaseGame.WasButtonPressed(Buttons.B))
                {
                    Dinner = null;
                    StartDinnerDisplay = -1;
                }
                if (BaseGame.WasKeyPressed(Keys.E) || BaseGame.mouseInput.mouseRightClickedOnScreen || BaseGame.WasButtonPressed(Buttons.X))
                {
                    // Storing moves the finished meal into the player's inventory; the B branch
                    // above just drops it.
                    GameStatePlayGame.player.Inventory.Add(Dinner);
                    Dinner = null;
                    StartDinnerDisplay = -1;
                }
            }
            else
            {
                // Recipe cycling wraps: with 3 recipes, 0 minus one becomes 2 and 2 plus one
                // becomes 0.
                if (BaseGame.WasKeyPressed(Keys.D1) || BaseGame.WasButtonPressed(Buttons.LeftShoulder))
                {
                    selectedRecipe--;
                    if (selectedRecipe<0)
                    {
                        selectedRecipe = knownrecipes.Count-1;
                    }
                }
                if (BaseGame.WasKeyPressed(Keys.D2) || BaseGame.WasButtonPressed(Buttons.RightShoulder) || BaseGame.WasKeyPressed(Keys.Tab))
                {
                    selectedRecipe++;
                    if (selectedRecipe > knownrecipes.Count-1)
                    {
                        selectedRecipe = 0;
                    }
                }

                // Set when a held direction turns the wheel this frame, so Settle below is skipped
                // and the wheel keeps moving.
                bool includeThisFrame = false;
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    // One scroll notch turns the wheel by a whole anglePerObject step, while held
                    // keys or the stick turn it by 2 per frame.
                    wheeeeeelll.Move((int)wheeeeeelll.anglePerObject);
                }

                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    wheeeeeelll.Move(-(int)wheeeeeelll.anglePerObject);
                }

                if (BaseGame.IsKeyDown(Keys.Right) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadRight)
                    || BaseGame.IsKeyDown(Keys.D) || BaseGame.currentGamePadState.ThumbSticks.Left.X>0)
                {
                    wheeeeeelll.Move(2);
                    includeThisFrame = true;
                }

                if (BaseGame.IsKeyDown(Keys.Left) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadLeft)
                    || BaseGame.IsKeyDown(Keys.A) || BaseGame.currentGamePadState.ThumbSticks.Left.X<0)
                {
                    wheeeeeelll.Move(-2);
                    includeThisFrame = true;
                }

                if (!includeThisFrame && !ReadyToPour)
                {
                    wheeeeeelll.Settle();
                    // Adding is only possible once Settle reports the wheel is no longer settling,
                    // no direction is held and the dish is not ready, and only if ItemIdx is
                    // inside filteredList.
                    if (!wheeeeeelll.Settling)
                    {
                        //pressed add to pot
                        if (_parent.Inventory.filteredList.Count > wheeeeeelll.ItemIdx
                            && buttonDownOnUI)
                        {
                            if (BaseGame.WasKeyPressed(Keys.E) || BaseGame.WasButtonPressed(Buttons.X) 
                                || BaseGame.mouseInput.mouseRightClickedOnScreen)
                            {
                                // The item is put into inPot before RemoveFromFilterAndInventory,
                                // because removal shifts filteredList and ItemIdx would then point
                                // at another item; SetMaxItem then shrinks the wheel to the new
                                // count.
                                if (inPot.Count < MaxInPot)
                                {
                                    inPot.Add(_parent.Inventory.filteredList[wheeeeeelll.ItemIdx]);
                                    _parent.RemoveFromFilterAndInventory(wheeeeeelll.ItemIdx);
                                    wheeeeeelll.SetMaxItem(_parent.Inventory.filteredList.Count);
                                    // Pot items are shrunk to 32x32, freed from collision and
                                    // placed near the screen centre with a downward push and
                                    // splash; they get their own Update at the end of each cooking
                                    // frame.
                                    inPot[inPot.Count - 1].UpdateSize(32, 32);
                                    inPot[inPot.Count - 1].ObeyCollision = false;
                                    inPot[inPot.Count - 1].UpdateLocation(new Point(BaseGame.GameWindowWidth / 2 - 30,
                                                                                     BaseGame.GameWindowHeight / 2));
                                    inPot[inPot.Count - 1].PushAround(new Vector2(0, 1), 38, "WaterSplash");
                                }
                                else
                                {
                                    BaseGame.AddBanner("Max ingredients in pot!", Color.Red);
                                }
                            }
                        }
                    }                    
                }
                // Reached only in cooking mode; during the meal display B discards the meal
                // instead.
                if (BaseGame.WasKeyPressed(Keys.B) || BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.Escape))
                {
                    Finished = true;
                }

                //No pot controls, Mouse or Keyboard
                if (BaseGame.IsKeyDown(Keys.S) || (BaseGame.currentGamePadState.Triggers.Right > .2f || BaseGame.IsKeyDown(Keys.Space)||
                    BaseGame.mouseInput.mouseLeftPressed ))
                    {
                        // StirringStart is recorded on the first held frame only, so the
                        // five-second count runs from when the hold began and restarts after any
                        // release.
                        if (!Stirring)
                        {
                            Stirring = true;
                            StirringStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                        }
                        // && binds tighter than ||, so this reads ReadyToPour || (more than 5 s
                        // stirred && pot not empty); once ready, the time check is not repeated on
                        // later frames.
                        if (ReadyToPour || BaseGame.gametime.TotalGameTime.TotalSeconds - StirringStart > 5
                            && inPot.Count>0)
                        {
                            ReadyToPour = true;
                            // Serving needs the stir still held plus A just down, X or a right
                            // click; both flags are then reset, so the next dish needs a fresh 5 s
                            // stir.
                            if (BaseGame.IsKeyJustDown(Keys.A) || BaseGame.WasButtonPressed(Buttons.X)
                                || BaseGame.mouseInput.mouseRightClicked)
                            {
                                if (MakingPotion)
                                {
                                    CreatePotion();
                                }
                                else
                                {
                                    CreateDinner();
                                }
                                ReadyToPour = false;
                                Stirring = false;
                            }
                        }                        
                    }
                else
                {
                    // Releasing stops the stir and its timer but leaves ReadyToPour unchanged.
                    Stirring = false;
                }
                // Pot items are updated only in cooking mode, not during potion choice or the meal
                // display.
                for (int i = 0; i < inPot.Count; i++)
                {
                    inPot[i].Update();
                }
            }

        }

        public override void Cleanup()
        {
 	        // Stopping and clearing the sound lets the next InitForUse start a fresh loop.
 	        base.Cleanup();
            if (sound != null)
            {
                sound.Stop();
                sound = null;
            }
        }

        private void CreateDinner()
        {
            // Fixed fallback item ID used when the pot matches no recipe.
            int dinnerSpriteIdx=71;
            // CheckForMix returns null when nothing matches; both outcomes log a MAKE event, with
            // 0 on failure and 22 on a match.
            Dinner = RecipeManager.CheckForMix(inPot);
            if (Dinner==null)
            {
                Dinner = LootManager.GetNewPickupableBasedOnID(dinnerSpriteIdx);
                SoundManager.PlaySound("FailedCook");
                GameStatePlayGame.player.eventsController.Add(EventType.MAKE, 0);
            }
            else
            {
                GameStatePlayGame.player.eventsController.Add(EventType.MAKE, 22);
            }
            // The pot is emptied whether or not the mix worked, and setting StartDinnerDisplay
            // hands control to the meal display.
            inPot.Clear();
            StartDinnerDisplay=BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        private void GivePotion()
        {            
            currentPotion = null;
        }

        /// <summary>
        /// Stored potions live only in this screen's list, not in the player's inventory.
        /// </summary>
        private void StorePotion()
        {
            storedPotions.Add(currentPotion);
            currentPotion = null;
        }

        /// <summary>
        /// The ingredients are used up here; PotionChoiceMode then blocks cooking until the potion
        /// is stored or given.
        /// </summary>
        private void CreatePotion()
        {
            currentPotion = PotionManager.CreatePotion(inPot);
            inPot.Clear();
            PotionChoiceMode = true;
        }

        internal override void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), BackColor);
            if (StartDinnerDisplay!=-1)
            {
                DrawDinner(game);
            }
            else
            {
                DrawRecipe(game);
                if (inPot.Count > 0)
                {
                   // Shown only while something is in the pot: green serve text once ReadyToPour,
                   // otherwise a red stir hint matched to the last-used input device.
                   game.DrawString(ReadyToPour ? (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride ? "A to Serve!" : "RMB to Serve!")
                       : "Needs Stir " + (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride ? "(Right Trigger)" : "(Spacebar or Left Mouse Button)"),
                       new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 7 * 6), (ReadyToPour ? Color.Green : Color.Red));
                }
                // Draw order builds the layers: sprite 83, pan 381, pot items, pan 382, the wheel
                // or spoon, then 383 over panLocation2, each covering the ones before it.
                game.DrawSprite(BaseGame.allSprites.sprites[83],
                    new Rectangle(60, BaseGame.GameWindowHeight/3,
                    BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), Color.White);
                    //UI_Panned1_381
                game.DrawSprite(BaseGame.allSprites.sprites[381], panLocation, Color.White);
                for (int j = 0; j < inPot.Count; j++)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(inPot[j].spriteIdx), inPot[j].Location, Color.White);
                    // Besides the moving item at its Location, each ingredient gets a
                    // half-transparent 20x20 thumbnail in a bottom row, 25 px apart from x = 50.
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(inPot[j].spriteIdx), new Rectangle(50 + j * 25, BaseGame.GameWindowHeight - 50, 20, 20), Color.White * 0.5f);
                }

                    //UI_Panned2_382
                game.DrawSprite(BaseGame.allSprites.sprites[382], panLocation2, Color.White);
                    // The item wheel is hidden while stirring and replaced by the spoon animation.
                    if (!Stirring)
                    {       
                        wheeeeeelll.Draw(game, _parent.Inventory.filteredList, false, false);
                    }
                    else
                    {
                        double timeSpent = BaseGame.gametime.TotalGameTime.TotalSeconds - StirringStart;                        
                        // Keeps only the fraction of the current second and turns it into degrees,
                        // so the spoon circles once per second: 2.25 s gives 90 degrees.
                        timeSpent = (timeSpent - (int)timeSpent) * 360;
                        // The radius-50 circle is stretched to 52.5 by 27.5; both ends of the line
                        // get the same offset, so the spoon shifts around an ellipse without
                        // turning.
                        Vector2 verticlemotion = VectorMath.GetPositionOnCircle(Vector2.Zero, (float)timeSpent, 50) * new Vector2(1.05f, .55f);
                        //draw the circle wobble part
                        Vector2 centerpoint = panLocation.Center.ToVector2() + new Vector2(45, 80);
                        Vector2 originpoint = centerpoint-new Vector2(50, 180);
                        game.DrawLine(Color.SandyBrown, (originpoint + verticlemotion), (centerpoint + verticlemotion), 5f);                                                                        
                        if (ReadyToPour)
                        {
                            if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                            {
                                game.DrawString("Ready, press A to Serve!", new Vector2(400, 300), Color.Green, GlobalFonts.HeadingsFont);
                            }
                            else
                            {
                                game.DrawString("Ready, press RMB to Serve!", new Vector2(400, 300), Color.Green, GlobalFonts.HeadingsFont);
                            }
                        }
                    }
                    //UI_Panned3_383
                    game.DrawSprite(BaseGame.allSprites.sprites[383], panLocation2, Color.White);
                if (!ReadyToPour)
                {
                    // The literal 5 mirrors MaxInPot: with a full pot the add-to-pot hint is
                    // dropped.
                    if (inPot.Count < 5)
                    {
                        if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                        {
                            game.DrawOutlinedString("A to add to pot, RT to stir, B to Exit", new Vector2(BaseGame.GameWindowWidth/2, BaseGame.GameWindowHeight-50), Color.White, Color.Black);
                        }
                        else
                        {
                            game.DrawOutlinedString("Mousewheel to change ingredient, RMB to add to pot, LMB to stir, Tab to change recipe, B to Exit", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50), Color.White, Color.Black);
                        }
                    }
                    else
                    {
                        if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                        {
                            game.DrawOutlinedString("Right Trigger to stir, B to Exit", new Vector2(BaseGame.GameWindowWidth/2, BaseGame.GameWindowHeight-50), Color.White, Color.Black);
                        }
                        else
                        {
                            game.DrawOutlinedString("LMB to stir, B to Exit", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50), Color.White, Color.Black);
                        }
                    }
                }
                    
            }
        }
        private void DrawRecipe(BaseGame game)
        {
            // With no known recipes selectedRecipe cannot index anything, so only the empty-state
            // label is drawn.
            if (knownrecipes.Count>0)
            {
                new UI_Border(new Rectangle(20,10,470,160), Color.SaddleBrown).Draw(game);
                int padding = 180;
                game.DrawString("Known Recipes", new Vector2(padding, 20), Color.Gold, GlobalFonts.HeadingsFont);                
                // knownrecipes[selectedRecipe] maps the selection to an index into
                // RecipeManager.recipes.
                game.DrawString(RecipeManager.recipes[knownrecipes[selectedRecipe]].GetResultName(), new Vector2(padding-10, 40), Color.Black, GlobalFonts.HeadingsFont);
                game.DrawOutlinedString("LB", new Vector2(40, 20), Color.Black, Color.White);
                game.DrawOutlinedString("RB", new Vector2(450, 20), Color.Black, Color.White);
                int drawPadding = 100;
                int drawHeigth = 75;
                // Ingredients are laid out left to right at x = 100, 210, 320 and so on.
                for (int i = 0; i < RecipeManager.recipes[knownrecipes[selectedRecipe]].itemsToCombo.Count; i++)
                {
                    PickupableObject item = RecipeManager.recipes[knownrecipes[selectedRecipe]].LookupComboItem(i);
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(item.spriteIdx), new Vector2(drawPadding, drawHeigth), Color.White);
                    game.DrawString(item.Name, new Vector2(drawPadding, drawHeigth + 50),Color.Black,true);
                    // A recipe item gets the A icon when a pot item has the same UniqueID, showing
                    // which ingredients are already added.
                    foreach (PickupableObject ip in inPot)
                    {
                        if (ip.UniqueID == item.UniqueID)
                        {
                            game.DrawBackgroundTexture(ButtonSlots.A_Icon, new Rectangle(drawPadding + 40, drawHeigth, 8, 8));
                            break;
                        }   
                    }
                    
                    drawPadding += 110;
                }
            }
            else
            {
                new UI_Border(new Rectangle(10, 10, 250, 55), Color.SaddleBrown).Draw(game);
                game.DrawString("No Known Recipes!", new Vector2(50, 20), Color.Gold, GlobalFonts.HeadingsFont);
            }
        }

        private void DrawDinner(BaseGame game)
        {
            double TimeSpent = BaseGame.gametime.TotalGameTime.TotalSeconds - StartDinnerDisplay;
            // For the first 2 s a white overlay fades out: CubicEaseOut rises from 0 to 1 over 2
            // s, so alpha runs from 1 to 0, fastest at the start.
            if (TimeSpent < 2)
            {
                // The meal sprite is a square one third of the window height, centred
                // horizontally: at 1280x720 it is 240 px wide at (520, 240).
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(Dinner.spriteIdx), new Rectangle(BaseGame.GameWindowWidth / 2 - BaseGame.GameWindowHeight / 6, BaseGame.GameWindowHeight / 3, BaseGame.GameWindowHeight / 3, BaseGame.GameWindowHeight / 3), Color.White);
                game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), Color.White * (1f-(float)PennerDoubleAnimation.CubicEaseOut(TimeSpent, 0, 1, 2)));
            }
            else
            {
                // After the fade, the name, description and control hints are drawn below the
                // sprite.
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(Dinner.spriteIdx), new Rectangle(BaseGame.GameWindowWidth / 2 - BaseGame.GameWindowHeight / 6, BaseGame.GameWindowHeight / 3, BaseGame.GameWindowHeight / 3, BaseGame.GameWindowHeight / 3), Color.White);            
                game.DrawOutlinedString(Dinner.Name, new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 3 * 2), Color.Black, Color.White, GlobalFonts.HeadingsFont);
                game.DrawString(Dinner.Description, new Vector2(BaseGame.GameWindowWidth / 2, (BaseGame.GameWindowHeight / 3 * 2) + 40), Color.Black);
                if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                {
                    game.DrawString("A to Store, Y to Eat, B to Discard", new Vector2(BaseGame.GameWindowWidth / 2, (BaseGame.GameWindowHeight / 3 * 2) + 100), Color.Black);
                }
                else
                {
                    game.DrawString("E or RMB to Store, R or LMB to Eat, B to Discard", new Vector2(BaseGame.GameWindowWidth / 2, (BaseGame.GameWindowHeight / 3 * 2) + 100), Color.Black);
                }
            }
        }

        internal override void ResolutionChange()
        {
            wheeeeeelll.SetupForDroppingItems();
            wheeeeeelll.ResolutionChange(0);
            // Both pan heights come from the width (W/6), keeping a 2:1 shape; at 1280x720 the
            // first is (320, 360, 426, 213) and the second starts at y 573 directly beneath.
            panLocation = new Rectangle(BaseGame.GameWindowWidth / 4, BaseGame.GameWindowHeight / 2,
                                        BaseGame.GameWindowWidth / 3, BaseGame.GameWindowWidth/6);
            panLocation2 = new Rectangle(BaseGame.GameWindowWidth / 4, panLocation.Bottom,
                                        BaseGame.GameWindowWidth / 3, BaseGame.GameWindowWidth / 6);
        }

        internal void InitForUse(FilterForGift giftType, bool Potion)
        {
            // The filter runs first so SetMaxItem sizes the wheel to the filtered count.
            _parent.Inventory.UpdateFilteredList(giftType, true);
            wheeeeeelll.SetMaxItem(_parent.Inventory.filteredList.Count);
            MakingPotion=Potion;
            _parent.PopulateKnownRecipes(knownrecipes);
            // Guarded so calling InitForUse again while the loop plays does not start a second
            // one.
            if (sound == null)
            {
                sound = SoundManager.PlayLoopingSound("CookBubbling",-1f);
            }
        }

        /// <summary>
        /// Lets callers see whether ingredients are still sitting in the pot.
        /// </summary>
        internal bool HasStuffInPot()
        {
            return inPot.Count > 0;
        }
    }
}
