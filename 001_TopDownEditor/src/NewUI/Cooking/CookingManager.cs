/*
 * Runs a cooking session as a series of screens driven by a step counter. Begin resets the session
 * state and shows the recipe step. SetMode and SetIngredients record the chosen dish and take its
 * ingredients out of the player's inventory. Each later call to Progress builds a fresh UI root
 * for the next step of the current mode, chosen by mode and ProgressCounter, and swaps it in for
 * the open one. The same mode and counter pair also picks the help book and the tutorial labels
 * shown over the current step. All state is static and shared by every caller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Apothecary;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Cooking
{
    static class CookingManager
    {
        /// <summary>
        /// None means no dish is chosen, and Progress closes all roots when it sees it. FlipGrill
        /// and Blender have no steps in Progress, so after the first step they get only the control
        /// hints.
        /// </summary>
        public enum Modes
        {
            None = 0,
            Bread = 1,
            Jam = 2,
            Pie = 3,
            Pudding = 4,
            Sandwich = 5,
            Soup = 6,
            Stew = 7,
            FlipGrill = 8,
            Blender = 9
        }

        /// <summary>
        /// Passed on to the recipe step, which casts it to int to open the recipe book for that
        /// station.
        /// </summary>
        public enum Stations
        {
            All = 0,
            Stove = 1,
            Oven = 2
        }

        /// <summary>
        /// Begin writes these backing fields directly, so resultStars can be 0 there even though
        /// the ResultStars setter never stores less than 1.
        /// </summary>
        private static int resultItem;
        private static int resultStars;

        /// <summary>
        /// Counts Progress calls since Begin: 1 is the recipe screen and 2 and up are the mode's
        /// steps. It also picks the help book and the tutorial overlay.
        /// </summary>
        public static int ProgressCounter;

        public const string SpriteGroup = "UI_Cooking";
        public const string SpriteGroupTabs = "UI_Cooking/BookTabs";

        public static Stations Station { get; private set; }
        public static Modes Mode { get; private set; }

        /// <summary>
        /// Begin resets these to zero; nothing else in this class reads or writes them.
        /// </summary>
        public static int KilnGoods;
        public static int KilnOKs;
        public static int KilnBads;

        /// <summary>
        /// SetIngredients fills this with one object per filled slot, leaving out the egg and
        /// flour, and the step screens receive it.
        /// </summary>
        public static List<PickupableObject> Ingredients { get; private set; } = new List<PickupableObject>();

        /// <summary>
        /// The setter clamps to 1..5, so an average of 0 is stored as 1 and 7 as 5.
        /// </summary>
        public static int ResultStars { get => resultStars; set => resultStars = MathHelper.Clamp(value, 1, 5); }
        public static int ResultItem => resultItem;
        
        /// <summary>
        /// Debug text, attached to the current root only while DrawDebug is on. Each Progress
        /// reattaches it, and the new root detaches it when it closes.
        /// </summary>
        public static UILabel DebugLabel = new UILabel(null, "", new Point(8, 32), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Ingame8White, false);
        private static bool drawDebug;
        public static bool DrawDebug
        {
            get => drawDebug;
            // Setting the parent to null removes the label from whichever root held it.
            set
            {
                drawDebug = value;
                DebugLabel.SetParent(value ? UIManagerBase.Instance.CurrentRoot : null);
            }
        }

        /// <summary>
        /// Starts a session by clearing the last session's ingredients and results, then calls
        /// Progress, which moves the counter from 0 to 1 and shows the recipe screen. Mode is not
        /// reset, so it keeps the last SetMode value until it is changed.
        /// </summary>
        public static void Begin(Stations station)
        {
            Ingredients.Clear();
            Station = station;
            KilnGoods = 0;
            KilnOKs = 0;
            KilnBads = 0;
            resultItem = 0;
            ProgressCounter = 0;
            resultStars = 0;
            Progress();
        }

        public static void SetMode(Modes mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// Records the result item and consumes one inventory item per filled slot, matched by
        /// unique ID and star rating. Egg and flour slots are consumed but not added to
        /// Ingredients, so they don't count in AverageIngredientRating.
        /// </summary>
        public static void SetIngredients(List<SelectedItem> ingredients, SelectedItem[] eggAndFlour, int result)
        {
            resultItem = result;
            Ingredients.Clear();
            foreach (SelectedItem ingredient in ingredients)
            {
                // Empty slots are skipped.
                if (ingredient.PickupableObject != null)
                {
                    GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(ingredient.PickupableObject.PickupableObject.UniqueID, ingredient.PickupableObject.PickupableObject.StarRating);
                    Ingredients.Add(ingredient.PickupableObject.PickupableObject);
                }
            }
            foreach (SelectedItem item in eggAndFlour)
            {
                if (item.PickupableObject != null)
                {
                    GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(item.PickupableObject.PickupableObject.UniqueID, item.PickupableObject.PickupableObject.StarRating);
                }
            }
        }

        public static void AddBaseSprite(UIElementBase root)
        {
            new UISprite(root, SpriteGroup, "base", new Point(0, -22)).Align(UIElementBase.Aligns.Center);
        }

        /// <summary>
        /// Stops looping sounds before showing the failure box with the given text key.
        /// </summary>
        public static void Fail(string key)
        {
            SoundManager.StopLoopingSounds();
            PopUpBoxPrefab.FailBox("UI_Cooking_Failed", key);
        }

        /// <summary>
        /// Advances one step. It creates the next root, fills it with the screen for the current
        /// mode and counter, and adds Exit and Help hints unless it is the rating screen. Then it
        /// closes the old root if one was open.
        /// </summary>
        public static void Progress()
        {
            // With no dish chosen, every root is asked to close, but the method still goes on to
            // build the next root.
            if (Mode == Modes.None)
                UIManagerBase.Instance.RequestCloseAllRoots();
            ProgressCounter++;
            bool wasOpen = UIManagerBase.Instance.CurrentRoot != null;
            UIRoot root;
            // When a root is already showing, the new one is added only from the old one's
            // OnClose, which fires after the close requested at the end. Until then CurrentRoot
            // stays the previous step's root.
            if (UIManagerBase.Instance.CurrentRoot != null)
            {
                root = new UIRoot(UIManagerBase.Instance.Game, UIRoot.Types.Normal, true, true).AnimateIn(UIElementBase.AnimationTypes.FadeIn) as UIRoot;
                UIManagerBase.Instance.CurrentRoot.OnClose += () =>
                {
                    UIManagerBase.Instance.AddRoot(root, false);
                };
            }
            else
            {
                root = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.Normal);
            }
            root.OnClose += () =>
            {
                DebugLabel.SetParent(null);
            };
            // When a root was open, CurrentRoot here is still the previous root, so the label is
            // attached there.
            DebugLabel.SetParent(drawDebug? UIManagerBase.Instance.CurrentRoot : null);
            bool controlHints = true;
            // The first step is the recipe picker for every mode.
            if (ProgressCounter == 1)
            {
                new CookingRecipes(root, Station);
            }
            else
            {
                switch (Mode)
                {
                    //Bread has 4 steps
                    case Modes.Bread:
                        // Counter values outside the listed cases add nothing but the hints.
                        switch (ProgressCounter)
                        {
                            case 2:
                                // The star rating is fixed from the ingredients before the first
                                // screen that uses them. For example, ratings 4 and 5 average 4.5,
                                // which Math.Round's default round-to-even turns into 4.
                                ResultStars = AverageIngredientRating();
                                new ChopToPot(root, Ingredients, SimplePot.Types.Bread);
                                break;
                            case 3:
                                new Baking(root, Ingredients);
                                break;
                            case 4:
                                // Rating takes the final item and stars, and this screen gets no
                                // Exit or Help hints.
                                new Rating(root, Ingredients, resultItem, resultStars);
                                controlHints = false;
                                break;
                            default:
                                break;
                        }
                        break;
                    
                    case Modes.Jam:

                        //Jam has 3 steps
                        switch (ProgressCounter)
                        {
                            case 2:
                                // Jam and Soup never assign ResultStars here, so Rating receives
                                // the value it last held, which is 0 straight after Begin.
                                new Jams(root, Ingredients);
                                break;
                            case 3:
                                new Rating(root, Ingredients, resultItem, resultStars);
                                controlHints = false;
                                break;
                            default:
                                break;
                        }
                        break;


                    case Modes.Pie:

                        //Pie has 5 steps
                        switch (ProgressCounter)
                        {
                            case 2:
                                ResultStars = AverageIngredientRating();
                                new ChopToPot(root, Ingredients, SimplePot.Types.Pie);
                                break;
                            case 3:
                                // This is found in CurrentRoot, which is still step 2's root
                                // because the new root is added only after that one closes, so the
                                // dough step works on the same pot.
                                var pot = UIManagerBase.Instance.CurrentRoot.FindElementOfType<ChopToPot>() as ChopToPot;
                                new DoughRolling(root, pot);
                                break;
                            case 4:
                                new Baking(root, Ingredients);
                                break;
                            case 5:
                                new Rating(root, Ingredients, resultItem, resultStars);
                                controlHints = false;
                                break;
                            default:
                                break;
                        }
                        break;

                    //pudding has 4 steps

                    case Modes.Pudding:
                        switch (ProgressCounter)
                        {
                            case 2:
                                ResultStars = AverageIngredientRating();
                                new ChopToPot(root, Ingredients, SimplePot.Types.Pie);
                                break;
                            case 3:
                                new Baking(root, Ingredients);
                                break;
                            case 4:
                                new Rating(root, Ingredients, resultItem, resultStars);
                                controlHints = false;
                                break;
                            default:
                                break;
                        }
                        break;

                    //Sandwich has 5 steps
                    case Modes.Sandwich:
                        switch (ProgressCounter)
                        {
                            case 2:
                                ResultStars = AverageIngredientRating();
                                // This step bakes a fresh egg and flour pair rather than the
                                // chosen ingredients. Those are chopped at step 3 and baked at
                                // step 4.
                                new Baking(root, new List<PickupableObject>() { new PickupableObject(ItemLookup.Egg), new PickupableObject(ItemLookup.Flour) });
                                break;
                            case 3:
                                new ChopToPot(root, Ingredients, SimplePot.Types.Sandwich);
                                break;
                            case 4:
                                new Baking(root, Ingredients);
                                break;
                            case 5:
                                new Rating(root, Ingredients, resultItem, resultStars);
                                controlHints = false;
                                break;
                            default:
                                break;
                        }
                        break;

                    //Soup has 3 steps
                    case Modes.Soup:

                        switch (ProgressCounter)
                        {
                            case 2:
                                new Soups(root, Ingredients);
                                break;
                            case 3:
                                new Rating(root, Ingredients, resultItem, resultStars);
                                controlHints = false;
                                break;
                            default:
                                break;
                        }
                        break;
                    case Modes.Stew:
                        switch (ProgressCounter)
                        {
                            case 2:
                                ResultStars = AverageIngredientRating();
                                new Stews(root, Ingredients);
                                break;
                            case 3:
                                new Rating(root, Ingredients, resultItem, resultStars);
                                controlHints = false;
                                break;
                            default:
                                break;
                        }
                        break;
                }
            }
            // Exit closes this step's root through the manager. Help shows the whole text of the
            // book for this mode and step, passing ShowTutorialOverlay as a callback.
            if (controlHints)
            {
                var hint = new UI_ControlHint(root, UIRoot.Corners.UpperRight, "UI_Exit", UIManagerBase.Actions.Pause);
                hint.Activated += root.Manager.RequestCloseRoot;
                var hint2 = new UI_ControlHint(root, UIRoot.Corners.UpperRight, "UI_Help", UIManagerBase.Actions.Menu);
                hint2.Activated += () =>
                    PopUpBoxPrefab.PopUpScrollingText(BookManager.Books[GetBookForStation()].GetWholeText(), null, ShowTutorialOverlay, UIRoot.ClickOutsideActions.CollapseManager);
            }
            // The close comes last because it triggers the OnClose handler set above, so the new
            // root appears only after every element is in place.
            if (wasOpen)
                UIManagerBase.Instance.RequestCloseRoot();
        }

        /// <summary>
        /// Returns the rounded mean star rating of the rated ingredients; unrated ones are left out
        /// of both the sum and the count. For example, 2, 3 and 5 give 10/3 = 3.33, returned as 3.
        /// </summary>
        public static int AverageIngredientRating()
        {
            float val = 0;
            int count = 0;
            foreach (var item in Ingredients)
            {
                if (item.HasStarRating())
                {
                    val += item.StarRating;
                    count++;
                }
            }
            return (int)Math.Round(val / count);
        }

        /// <summary>
        /// Maps mode and step to an index into BookManager.Books. Steps past the listed ones share
        /// the last book, and modes without their own case, such as Soup, use the default pair.
        /// </summary>
        private static int GetBookForStation()
        {
            switch (Mode)
            {
                case Modes.Bread:
                    switch (ProgressCounter)
                    {
                        case 1:
                            return 100;
                        case 2:
                            return 101;
                        default:
                            return 102;
                    }
                case Modes.Jam:
                    switch (ProgressCounter)
                    {
                        case 1:
                            return 95;
                        default:
                            return 96;
                    }
                case Modes.Stew:
                    switch (ProgressCounter)
                    {
                        case 1:
                            return 93;
                        default:
                            return 94;
                    }
                case Modes.Pie:
                    switch (ProgressCounter)
                    {
                        case 1:
                            return 89;
                        case 2:
                            return 90;
                        case 3:
                            return 91;
                        default:
                            return 92;
                    }
                case Modes.Pudding:
                    switch (ProgressCounter)
                    {
                        case 1:
                            return 97;
                        case 2:
                            return 98;
                        default:
                            return 99;
                    }
                case Modes.Sandwich:
                    switch (ProgressCounter)
                    {
                        case 1:
                            return 103;
                        case 2:
                            return 104;
                        case 3:
                            return 105;
                        default:
                            return 106;
                    }
                default:
                    switch (ProgressCounter)
                    {
                        case 1:
                            return 87;
                        default:
                            return 88;
                    }
            }
        }

        /// <summary>
        /// Builds tutorial labels for the current step. It inserts a new root under the current one
        /// to hold the overlay, places labels over elements of the step's screen, then closes the
        /// current root.
        /// </summary>
        private static void ShowTutorialOverlay()
        {
            // This is read before the insert, because the insert puts a new root below the current
            // one.
            var rootBelow = UIManagerBase.Instance.RootBelow;
            var root = UIManagerBase.Instance.InsertNewRootBelowCurrent();
            var overlay = TutorialOverlay.Create(root);
            // Steps with no case, or with an empty case, get an empty overlay.
            switch (Mode)
            {
                case Modes.Bread:
                    switch (ProgressCounter)
                    {
                        case 1:
                            break;
                        case 2:
                            ChoppingOverlay(overlay, rootBelow);
                            break;
                        case 3:
                            KilnOverlay(overlay, rootBelow);
                            break;
                    }
                    break;
                case Modes.Jam:
                    switch (ProgressCounter)
                    {
                        case 2:
                            ChoppingOverlay(overlay, rootBelow);
                            PotOverlay(overlay, rootBelow);
                            break;
                    }
                    break;
                case Modes.Stew:
                    switch (ProgressCounter)
                    {
                        case 2:
                            ChoppingOverlay(overlay, rootBelow);
                            break;
                    }
                    break;
                case Modes.Pie:
                    switch (ProgressCounter)
                    {
                        case 1:
                            break;
                        case 2:
                            ChoppingOverlay(overlay, rootBelow);
                            break;
                        case 3:
                            break;
                        case 4:
                            KilnOverlay(overlay, rootBelow);
                            break;
                    }
                    break;
                case Modes.Pudding:
                    switch (ProgressCounter)
                    {
                        case 2:
                            ChoppingOverlay(overlay, rootBelow);
                            break;
                        case 3:
                            KilnOverlay(overlay, rootBelow);
                            break;
                    }
                    break;
                case Modes.Sandwich:
                    switch (ProgressCounter)
                    {
                        case 1:
                            break;
                        case 2:
                            KilnOverlay(overlay, rootBelow);
                            break;
                        case 3:
                            ChoppingOverlay(overlay, rootBelow);
                            break;
                        case 4:
                            KilnOverlay(overlay, rootBelow);
                            break;
                    }
                    break;
                default:
                    switch (ProgressCounter)
                    {
                        // Modes without their own case, such as Soup, use the grinder labels from
                        // step 2 on.
                        case 1:
                            break;
                        default:
                            GrinderOverlay(overlay, rootBelow);
                            break;
                    }
                    break;
            }
            UIManagerBase.Instance.RequestCloseRoot();
        }

        /// <summary>
        /// Places labels at the grinder and 16 units below the ingredients shelf's top-left corner.
        /// Unlike ChoppingOverlay, it expects both elements to exist in rootBelow.
        /// </summary>
        private static void GrinderOverlay(TutorialOverlay overlay, UIRoot rootBelow)
        {
            var grinder = rootBelow.FindElementOfType<Grinder>() as Grinder;
            var shelf = rootBelow.FindElementOfType<IngredientsShelf>() as IngredientsShelf;
            var timer = rootBelow.FindElementOfType<SandTimer>() as SandTimer;
            overlay.AddControlLabel(grinder.Position.Location, "UI_Cooking_Help_Grinder", UIManagerBase.Actions.Primary, InputIcon.MouseMotions.Click);
            overlay.AddControlLabel(shelf.Position.Location + new Point(0, 16), "UI_Cooking_Help_Ingredients", UIManagerBase.Actions.Primary, InputIcon.MouseMotions.Click);
        }

        /// <summary>
        /// Labels the paddle, at the Baking element's location plus its PaddlePos offset, and the
        /// cooking meter.
        /// </summary>
        private static void KilnOverlay(TutorialOverlay overlay, UIRoot rootBelow)
        {
            var bake = rootBelow.FindElementOfType<Baking>() as Baking;
            var meter = bake.Meter;
            overlay.AddControlLabel(bake.Position.Location + bake.PaddlePos, "UI_Cooking_Help_Paddle", InputIcon.Alts.LeftStick_Up, InputIcon.MouseMotions.VerticalUp);
            overlay.AddControlLabel(meter.Position.Location, "UI_Cooking_Help_CookingMeter", UIManagerBase.Actions.Primary, InputIcon.MouseMotions.Click);
        }

        /// <summary>
        /// Each label is added only if its element is present, so steps without a shelf or a board
        /// still get the other label.
        /// </summary>
        private static void ChoppingOverlay(TutorialOverlay overlay, UIRoot rootBelow)
        {
            var shelf = rootBelow.FindElementOfType<IngredientsShelf>() as IngredientsShelf;
            var chopping = rootBelow.FindElementOfType<ChoppingBoard>() as ChoppingBoard;
            if (shelf != null)
            {
                overlay.AddControlLabel(shelf.Position.Location + new Point(0, 16), "UI_Cooking_Help_Ingredients", UIManagerBase.Actions.Primary, InputIcon.MouseMotions.Click);
            }
            if (chopping != null)
            {
                overlay.AddControlLabel(chopping.Position.Center + new Point(0, 16), "UI_Cooking_Help_ChoppingBoard", UIManagerBase.Actions.Action2, InputIcon.MouseMotions.Click);
            }
        }

        /// <summary>
        /// The heat-up and heat-down labels sit at offsets (32, 32) and (32, 56) from the pot's
        /// top-left corner, one below the other.
        /// </summary>
        private static void PotOverlay(TutorialOverlay overlay, UIRoot rootBelow)
        {
            var pot = rootBelow.FindElementOfType<Pot>() as Pot;
            overlay.AddControlLabel(pot.Position.Location + new Point(32, 32), "UI_Cooking_Help_HeatUp", UIManagerBase.Actions.Action2, InputIcon.MouseMotions.Horizontal);
            overlay.AddControlLabel(pot.Position.Location + new Point(32, 56), "UI_Cooking_Help_HeatDown", UIManagerBase.Actions.Action1, InputIcon.MouseMotions.Horizontal);
        }
    }
}
