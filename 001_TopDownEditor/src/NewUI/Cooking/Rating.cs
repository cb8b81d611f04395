/*
 * Shows the result sheet for a finished dish. The constructor settles the final stars from kiln
 * results, the ingredient average and skills. It records each contribution in calculations,
 * decides how many copies are made, and builds the paper, ribbon, ingredient icons, rosette, stars
 * and trait labels. Update then walks a state machine (Lidding, Name, Cure, SideEffect, Rosette,
 * Rating, Complete); NextState starts each stage's animation, and the element can close only once
 * Complete. The accept hint shown at that point stores the copies and closes every root.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Apothecary;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor.NewUI.Cooking
{
    class Rating : UIElementBase
    {
        const string SpriteGroup = "UI_Cooking/Results";
        public enum Sides
        {
            Left, Right
        }
        enum States
        {
            Lidding,
            Name,
            Cure, SideEffect,
            Rosette,
            Rating,
            Complete //Press button to accept
        }
        /// <summary>
        /// The order of the States members matters, because NextState advances by incrementing this
        /// value.
        /// </summary>
        States state;
        PickupableObject result;
        Dictionary<string, TraitLabel> leftTraits, rightTraits;
        RatingStars ratingStars;
        ThreeSlice nameRibbon;
        UIElementBase traitBase;
        UISprite spriteRosette;
        int traitLabelsTop;
        /// <summary>
        /// Frame counter for the current state's delay; NextState resets it to zero.
        /// </summary>
        int wait;
        int howMany;
        /// <summary>
        /// Maps a label to its value for the breakdown shown by the calculation hint. Keys come
        /// from localized text, and Add is used, so each label may be added once.
        /// </summary>
        Dictionary<string, float> calculations;
        int resultItem;

        public Rating(UIElementBase parent, List<PickupableObject> ingredients, int resultItem, int stars) : base(parent, new Rectangle(new Point(320, 140), Point.Zero))
        {
            calculations = new Dictionary<string, float>();
            // Kiln results apply only if any were recorded. All goods adds one star; otherwise
            // each bad removes one, so 4 stars with 2 goods and 1 bad become 3.
            if (CookingManager.KilnGoods > 0 || CookingManager.KilnBads > 0 || CookingManager.KilnOKs > 0)
            {
                if (CookingManager.KilnBads == 0 && CookingManager.KilnOKs == 0)
                {
                    stars++;
                }
                else
                    stars -= CookingManager.KilnBads;
            }
            stars = MathHelper.Clamp(stars, 1, 5);
            this.resultItem = resultItem;
            result = new PickupableObject((ItemLookup)resultItem);
            // Average ingredient rating, kept unrounded for the breakdown. For example, ratings 3
            // and 4 give 3.5, and stars of 4 then record a performance of 0.5.
            var q = 0f;
            foreach (var ing in ingredients)
            {
                q += ing.StarRating;
            }
            q /= ingredients.Count;
            calculations.Add(TextManager.Get("UI_Results_Items"), q);
            calculations.Add(TextManager.Get("UI_Results_Performance"), stars-q);
            if(GameStatePlayGame.player.HasSkill(SkillID.Culinary_Magic))
            {
                // The comparison truncates the average. With q = 3.5 and stars = 2, 2 < 3 raises
                // stars to 3; since stars stays below a value of at most 5, it cannot pass 5.
                if (stars < (int)q)
                {
                    stars++;
                    PopupBanner.OpenGeneric(TextManager.Get("SkillName_Culinary_Magic"), TextManager.Get("UI_Cooking_Saved"), 3f, PopupBanner.GenericTypes.Blue);
                    calculations.Add(TextManager.Get("SkillName_Culinary_Magic"), 1f);
                }
            }
            result.StarRating = stars;
            // For puddings the bonus star goes on result.StarRating, not on stars, with a 1 in 2
            // chance and only below 5 stars. The bakery checks below therefore still see the
            // earlier value.
            if (CookingManager.Mode == CookingManager.Modes.Pudding)
            {
                if (GameStatePlayGame.player.HasSkill(SkillID.CherryOnTop))
                {
                    if(result.StarRating < 5)
                    {
                        if(BaseGame.randgenerator.Next(2) == 0)
                        {
                            result.StarRating++;
                            PopupBanner.OpenGeneric(TextManager.Get("SkillName_CherryOnTop"), TextManager.Get("UI_Cooking_ExtraStar"), 3f, PopupBanner.GenericTypes.Blue);
                            calculations.Add(TextManager.Get("SkillName_CherryOnTop"), 1f);
                        }
                    }
                }
            }
            // The per-mode checks exclude each other, so at most one applies: 2 copies for jam,
            // pie, soup or stew, and 3 for sandwich or bread.
            howMany = 1;
            if (CookingManager.Mode == CookingManager.Modes.Jam && GameStatePlayGame.player.HasSkill(SkillID.Jamboree)) howMany = 2;
            if (CookingManager.Mode == CookingManager.Modes.Pie && GameStatePlayGame.player.HasSkill(SkillID.Pie2)) howMany = 2;
            if (CookingManager.Mode == CookingManager.Modes.Soup && GameStatePlayGame.player.HasSkill(SkillID.RodsStewArt)) howMany = 2;
            if (CookingManager.Mode == CookingManager.Modes.Stew && GameStatePlayGame.player.HasSkill(SkillID.RodsStewArt)) howMany = 2;
            if (CookingManager.Mode == CookingManager.Modes.Sandwich && GameStatePlayGame.player.HasSkill(SkillID.JoinTheClub)) howMany = 3;
            if (CookingManager.Mode == CookingManager.Modes.Bread && GameStatePlayGame.player.HasSkill(SkillID.JoinTheClub)) howMany = 3;
            // Morning baked goods at a bakery get one extra copy. The better perk applies at 4
            // stars or fewer; without it, or above 4, the lesser perk needs 3 stars or fewer.
            if (GameStatePlayGame.IsMorning() && Component_Inventory.MatchesFilter(result, FilterForItems.BAKED_GOODS) && GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.Bakery))
            {
                if (GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.GS_Bakery_BakerDozen02) && stars <= 4)
                {
                    howMany++;
                }
                else if (GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.GS_Bakery_BakerDozen01) && stars <= 3)
                {
                    howMany++;
                }
            }

            // Doubling comes last, so bread with the club skill and a bakery perk goes from 3 to
            // 4, then to 8.
            if (GameStatePlayGame.HasFairweatherItem(FairweatherItemID.WasteNot))
            {
                howMany *= 2;
            }



            var f = TextStyleEnum.bigOutline;

            UIElementBase sprite;
            string title, ribbon, rosette;
            switch (CookingManager.Mode)
            {
                case CookingManager.Modes.Jam:
                    title = "paper_title_jam";
                    ribbon = "banner_jam";
                    rosette = "rosette_jam";
                    break;
                case CookingManager.Modes.Pie:
                    title = "paper_title_pie";
                    ribbon = "banner_pie";
                    rosette = "rosette_pie";
                    break;
                case CookingManager.Modes.Pudding:
                    title = "paper_title_pudding";
                    ribbon = "banner_pudding";
                    rosette = "rosette_pudding";
                    break;
                case CookingManager.Modes.Sandwich:
                    title = "paper_title_sandwich";
                    ribbon = "banner_sandwich";
                    rosette = "rosette_sandwich";
                    break;
                case CookingManager.Modes.Soup:
                    title = "paper_title_soup";
                    ribbon = "banner_soup";
                    rosette = "rosette_soup";
                    break;
                case CookingManager.Modes.Stew:
                    title = "paper_title_stew";
                    ribbon = "banner_stew";
                    rosette = "rosette_stew";
                    break;
                default: //Bread
                    title = "paper_title_bread";
                    ribbon = "banner_bread";
                    rosette = "rosette_bread";
                    break;
            }
            traitBase = new UIEmpty(this);
            sprite = new UISprite(this, SpriteGroup, "paper").Align(Aligns.center);
            sprite.RenderQueuedTextBeforeThis = true;


            new UISprite(this, SpriteGroup, title, new Point(0, -52)).Align(Aligns.center);
            // The ribbon is the measured width of the result name plus 64 pixels, so long names
            // still fit between the ribbon ends.
            nameRibbon = new ThreeSlice(this, SpriteGroup, ribbon, new Point(0, -80), 
                (int)GlobalFonts.CleanPixelFontNativeBold.MeasureString(result.Name).X + 64,
                result.Name, 12, false, false, f).Align(Aligns.center) as ThreeSlice;
            nameRibbon.AnimateIn(AnimationTypes.stretch_out, 1, 1, 0);

            // The rosette stays hidden until NextState reaches Rosette and animates it in; the
            // result icon and stars are parented to it, so they appear with it.
            spriteRosette = new UISprite(this, SpriteGroup, rosette, new Point(0, 64)) { DrawLate = true };
            spriteRosette.Visible = false;
            spriteRosette.Align(Aligns.center_top);


            


            // Ingredient icons are stacked 30 pixels apart from -18, so a third ingredient sits at
            // 42.
            for (int i = 0; i < ingredients.Count; i++)
            {
                new UIPickupableObject(this, ingredients[i], UIPickupableObject.Features.None, null, new Point(0, -18 + i * 30)) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false }.Align(Aligns.center);
            }
            // Count holds the number of copies, and the overlay number is drawn only when more
            // than one is made.
            result.Count = howMany;
            new UIPickupableObject(spriteRosette, result, UIPickupableObject.Features.None, null, new Point(9, 8)) { DrawLate = true, DrawQuantity = result.Count > 1 ? UIPickupableObject.NumberModes.Overlay : UIPickupableObject.NumberModes.None };
                
            leftTraits = new Dictionary<string, TraitLabel>();
            rightTraits = new Dictionary<string, TraitLabel>();
            ratingStars = new RatingStars(spriteRosette, new Point(0), true, RatingStars.Layouts.Arc) 
            { 
                HAlign = HAligns.center 
            }.AnimateIn(AnimationTypes.stretch_out, 1, 1, 0) as RatingStars;


            SetTraitsForMixer();
            SoundManager.PlaySound("UI_Paper_Open");
            Root.CloseSound = "UI_Paper_Open";
        }
        /// <summary>
        /// Closing is refused until the sequence reaches Complete, so the player cannot skip the
        /// reveal.
        /// </summary>
        protected override CloseStates ReadyToCloseB()
        {
            return state == States.Complete ? CloseStates.can_close : CloseStates.cant_close;
        }

        public override void InitAfterHierachyCreated()
        {
            // Every trait label on both sides is set to the widest label's size. Left labels then
            // go 27 pixels left of centre and right labels 27 pixels right, all starting at -32.
            var maxWidth = 0;
            foreach (var pair in leftTraits)
            {
                maxWidth = Math.Max(maxWidth, pair.Value.MaxSize);
            }
            foreach (var pair in rightTraits)
            {
                maxWidth = Math.Max(maxWidth, pair.Value.MaxSize);
            }
            UpdatePosition(true);

            var startXOffset = 27;
            traitLabelsTop = -32;

            foreach (var pair in leftTraits)
            {
                pair.Value.MaxSize = maxWidth;
                pair.Value.SetOffsetOfTopItem(traitLabelsTop);
                pair.Value.SetStartOffsetX(-startXOffset);
            }

            foreach (var pair in rightTraits)
            {
                pair.Value.MaxSize = maxWidth;
                pair.Value.SetOffsetOfTopItem(traitLabelsTop);
                pair.Value.SetStartOffsetX(startXOffset);
            }
        }

        protected override void Update()
        {
            switch (state)
            {
                // The constructor never sets state, so it starts at Lidding and waits 31 frames.
                case States.Lidding:
                    wait++;
                    if (wait > 30) NextState();
                    break;
                case States.Name:
                    // Counting starts only after the ribbon stops animating; then 31 frames pass.
                    if (!nameRibbon.Animating) wait++;
                    if (wait > 30) NextState();
                    break;
                case States.Cure:
                case States.SideEffect:
                    // The state advances 6 frames after every label on the current side finishes.
                    // A side with no labels passes at once.
                    var allDisplayed = true;
                    var traits = state == States.Cure ? leftTraits : rightTraits;
                    foreach (var pair in traits)
                    {
                        if (!pair.Value.FinishedAnimating) allDisplayed = false;
                    }
                    if (allDisplayed)
                    {
                        wait++;
                        if (wait > 5) NextState();
                    }
                    break;
                case States.Rosette:
                    if (!spriteRosette.Animating)
                    {
                        wait++;
                        if (wait > 20) NextState();
                    }
                    break;
                // Entering Complete here makes this branch run once, so the accept and breakdown
                // hints are created only once.
                case States.Rating:
                    if (ratingStars.FinishedAnimatingStars)
                    {
                        NextState();
                        Root.CentralBottomControlHintOffset = -44;
                        var c = new UI_ControlHint(Root, UIRoot.Corners.bottom_centre, "UI_Accept", UIManagerBase.Actions.ButtonOk);
                        c.Activated += Accept;
                        var d = new UI_ControlHint(Root, UIRoot.Corners.bottom_centre, "UI_Results_Calculation", UIManagerBase.Actions.ButtonMove1);
                        d.Activated += () =>
                        {
                            ApothecaryRatingWindow.DisplayCalculation(calculations, false);
                        };
                    }
                    break;
            }
        }

        /// <summary>
        /// Each copy registers its own callback, which stores a new object built from result after
        /// the root closes. Each copy also logs a MAKE event, may count fresh bread at dawn, and
        /// reports to achievements. The recipe is recorded once.
        /// </summary>
        void Accept()
        {
            for (int i = 0; i < howMany; i++)
            {
                Root.AfterClose += () =>
                {
                    GameStatePlayGame.player.StoreObject(new PickupableObject(result));
                };
                GameStatePlayGame.player.eventsController.Add(EventType.MAKE, result.UniqueID);
                GameStatePlayGame.player.ptm.Update(GameStatePlayGame.player.eventsController, true);
                if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.Bakery))
                {
                    if (GameStatePlayGame.IsDawn() && Component_Inventory.MatchesFilter(result, FilterForItems.BAKED_GOODS) && GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.GS_Bakery_FreshBread))
                    {
                        GameStatePlayGame.saveData.PlayerData.shopData.FreshBreadCount++;
                    }
                }

                AchievementEventManager.OnItemCooked(result.StarRating);
            }
            GameStatePlayGame.saveData.PlayerData.CreatedRecipe(resultItem);
            Manager.RequestCloseAllRoots();
        }
        /// <summary>
        /// Entry actions run after the increment, so each case starts the stage being entered.
        /// Complete is never passed, so repeated calls stay there.
        /// </summary>
        void NextState()
        {
            wait = 0;
            if (state != States.Complete) state++;
            switch (state)
            {
                case States.Rosette:
                    spriteRosette.AnimateIn(AnimationTypes.stretch_topleft, 1, 1, 0);
                    SoundManager.Play("FirstPickup");
                    break;
                case States.Rating:
                    ratingStars.DropStars(result.StarRating);
                    break;
                case States.Cure:
                    DisplayTraits(Sides.Left);
                    break;
                case States.SideEffect:
                    DisplayTraits(Sides.Right);
                    break;
            }
        }

        /// <summary>
        /// Each trait of the result item becomes a left-side label via its "Trait" text entry; if
        /// the lookup returns null, no labels are added.
        /// </summary>
        void SetTraitsForMixer()
        {
            var info = ItemTraitManager.GetTraitInfoForItem(result.UniqueID);
            if (info != null)
            {
                foreach (var trait in info.itemTraits)
                {
                    AddTrait(TextManager.GiveMeTextFromSingleLineGroup("Trait" + trait), Sides.Left);
                }
            }
        }

        /// <summary>
        /// Duplicate text is ignored. Each new label gets the side's current count as its index, so
        /// labels stack in insertion order. The element is returned for chaining.
        /// </summary>
        public Rating AddTrait(string trait, Sides side)
        {
            switch (side)
            {
                case Sides.Left:
                    if (!leftTraits.Keys.Contains(trait))
                        leftTraits.Add(trait, new TraitLabel(traitBase, trait, leftTraits.Count, TraitLabel.Types.Left));
                    break;
                case Sides.Right:
                    if (!rightTraits.Keys.Contains(trait))
                        rightTraits.Add(trait, new TraitLabel(traitBase, trait, rightTraits.Count, TraitLabel.Types.Right));
                    break;
            }
            return this;
        }

        /// <summary>
        /// Shows every label on one side; Update then waits for them to finish animating before
        /// moving on.
        /// </summary>
        public void DisplayTraits(Sides side)
        {
            Dictionary<string, TraitLabel> targetB = null;
            switch (side)
            {
                case Sides.Left:
                    targetB = leftTraits;
                    break;
                case Sides.Right:
                    targetB = rightTraits;
                    break;
            }
            foreach (var pair in targetB)
            {
                pair.Value.Show();
            }
        }
    }
}
