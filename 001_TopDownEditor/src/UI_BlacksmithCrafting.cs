using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework.Audio;

namespace TopDownEditor
{
    /// <summary>
    /// Player uses a block smith to create items from ore and moulds.
    /// </summary>
    class UI_BlacksmithCrafting : UI_ScreenBase
    {
        /// <summary>
        /// Destination picked on the result screen. PressLeft, PressRight and SwitchSection step
        /// through it, and mouse hover in DrawResult can set it directly; PressedA reads it when
        /// the player confirms.
        /// </summary>
        enum ResultOption
        {
            STORE_SHELF,
            STORE_ORDERS,
            RECYCLE,
            REPLACE
        }

        /// <summary>
        /// Name given to padding moulds. CanMakeItem, DrawMouldAndOreLists and InitForUse compare
        /// names against it to tell placeholders from real moulds.
        /// </summary>
        private const string UNKNOWN_ITEM = "???";
        /// <summary>
        /// OreID given to padding ore entries. It is checked before any lookup in
        /// LootManager.FullItemLookup on the drawing paths.
        /// </summary>
        private const int UNKNOWN_ORE = -1;
        /// <summary>
        /// Starting value of frameTillAnimate. After the first heat animation frame, DrawHeat
        /// reloads the countdown from the heat level instead.
        /// </summary>
        static int PER_ANIMATE = 25;
        /// <summary>
        /// Number of draws between steps of the three-frame water line animation in DrawCool.
        /// </summary>
        static int FRAMES_PER_COOL_ANIM = 10;
        /// <summary>
        /// Counted in Update calls: hangOnCD is decremented once per Update in an owned shop, so
        /// the Hang On prompt returns after 1000 updates.
        /// </summary>
        static int HANG_ON_COOLDOWN = 1000;
        /// <summary>
        /// Negative because it is passed to ChangeBrass. This deducts 5 brass from a player who
        /// does not own the shop when they start a craft, matching the "5 Brass to use blacksmith"
        /// line in DrawSelect.
        /// </summary>
        static int BLACKSMITH_COST = -5;


        /// <summary>
        /// One OreSelection per distinct ore ID, holding per-star counts, padded to at least 11
        /// entries. SelectedOre indexes into it.
        /// </summary>
        List<OreSelection> OreList = new List<OreSelection>();
        /// <summary>
        /// Grouped mould items from the inventory, padded with "???" placeholders to at least 11
        /// entries. SelectedMould indexes into it.
        /// </summary>
        List<PickupableObject> MouldList = new List<PickupableObject>();


        /// <summary>
        /// ResetProgress, called from InitForUse, puts this back to SELECT_ORE. Both Update and
        /// Draw switch on it.
        /// </summary>
        CraftingState currentState;
        /// <summary>
        /// Order cost of shop stock ore that a non-owner's craft consumed. SwitchToCool sets it,
        /// zeroing it when the player's own ore was used, and GetApprenticeMoneyForItemRating
        /// subtracts it from the payout.
        /// </summary>
        int usedStockItemCost = 0;
        internal BlacksmithBalancing balancing = new BlacksmithBalancing();
        ResultOption resultChoice = ResultOption.STORE_SHELF;
        /// <summary>
        /// Set once the player releases the cooling input after at least one level. From then on
        /// CoolUpdate stops moving the target and ignores further input for this craft.
        /// </summary>
        bool CooledMould = false;
        /// <summary>
        /// Null during selection. PressA creates it when leaving SELECT_MOULD, the stages write
        /// durability, flexibility and HammeredTargets into it, and ResetProgress clears it so the
        /// next craft starts fresh.
        /// </summary>
        FilledMould currentlyWorkingOn;
        /// <summary>
        /// Mould ID of the previous craft, or -1 for none. CheckForAdditionalSpecialisationResult
        /// compares against it before overwriting it, so only a repeat of the same mould earns the
        /// extra item.
        /// </summary>
        int LastCraftedMouldType = -1;

        /// <summary>
        /// Cooling and heating gauges. SwitchToCool and SwitchToHeat reset them with the ore's
        /// optimum point and speed, and DifferenceFromOptimum is read when the player lets go.
        /// </summary>
        EasingGraph easingCool = new EasingGraph(true);
        EasingGraph easingHot = new EasingGraph(false);

        /// <summary>
        /// Upper bound applied to durability after each successful anvil hit in PressA.
        /// </summary>
        int maxDuraFlex = 100;
        /// <summary>
        /// The hammer sweeps between minHammerX and maxHammerX, and hammerForward flips once it
        /// passes either bound. The same range bounds the random X of new anvil targets.
        /// </summary>
        bool hammerForward = true;
        int minHammerX = 350;
        int maxHammerX = 750;

        /// <summary>
        /// A non-empty value shows the tutorial overlay. While it is shown, Update returns early,
        /// PressA does nothing and PressedA can only close it.
        /// </summary>
        string TutorialText = "";
        /// <summary>
        /// Hit box for anvil strikes. AnvilUpdate moves its X, SwitchToAnvil sets its Y to 390, and
        /// strikes score by whether it intersects a target's drawLoc.
        /// </summary>
        Rectangle movingHammer = new Rectangle(100, 100, 25, 25);
        /// <summary>
        /// Live targets still needing hits. Targets that are finished or taken by a miss move to
        /// fadingTargets, which DrawAnvil fades out and then drops.
        /// </summary>
        List<AnvilTarget> anvilTargets = new List<AnvilTarget>();
        List<AnvilTarget> fadingTargets = new List<AnvilTarget>();
        /// <summary>
        /// Countdown in draws until the next heat animation frame.
        /// </summary>
        int frameTillAnimate = PER_ANIMATE;

        /// <summary>
        /// Scales both animations: cooling depth is currentCoolLevel / maxCoolLevel of 220 px, and
        /// heating depth is easingHot.Pos / (maxCoolLevel * 30) of SWORD_INTO_HEAT_DISTANCE.
        /// </summary>
        int maxCoolLevel = 15;
        int coolAnimCount = FRAMES_PER_COOL_ANIM;
        /// <summary>
        /// Purely visual. DrawFakeParticles updates, draws and prunes these during Draw, not
        /// Update.
        /// </summary>
        List<FakeParticle> fakeParticles = new List<FakeParticle>();
        /// <summary>
        /// Crafted item built in SwitchToStore and used by the result screen, PressedA and the
        /// recycle path. HandleReturnToFurnace sets it back to null.
        /// </summary>
        PickupableObject result;
        Point iconSize = new Point(42, 44);

        /// <summary>
        /// Y coordinate of the first row of both selection lists.
        /// </summary>
        int listStart = 140;
        /// <summary>
        /// DrawAnvil recomputes HAMMER_DOWN_OFFSET every frame from START_HAMMER_OFFSET and a
        /// sprite height. PressA copies it into HammerOffset to start the hammer's return
        /// animation.
        /// </summary>
        int START_HAMMER_OFFSET = 40;
        int HAMMER_DOWN_OFFSET = 40;
        /// <summary>
        /// Created with a null argument. SwitchToGrind prepares it for each craft, and its
        /// Sharpness feeds the rating in SwitchToStore.
        /// </summary>
        UI_BlacksmithGrindstone grindstone = new UI_BlacksmithGrindstone(null);
        /// <summary>
        /// Base sprite indices for the furnace drawing. FurnaceUpdate overwrites BELLOW_SPRITE
        /// every update to animate the bellows.
        /// </summary>
        int EMPTY_CRUCIBLE_SPRITE = 4622;
        int COALS_SPRITE = 4642;
        int BELLOW_SPRITE = 4651;
        /// <summary>
        /// FurnaceCount value at which the furnace stage asks to move on.
        /// </summary>
        int FURNACE_ANIM_FINISHED = 250;
        UI_BlacksmithRecycle recycleScreen = new UI_BlacksmithRecycle();
        /// <summary>
        /// Looping coal sound started by InitForUse if none is playing. The heat and anvil stages
        /// change its volume, and Cleanup stops and disposes it.
        /// </summary>
        SoundEffectInstance sound;
        /// <summary>
        /// Largest distance in pixels the heated sword moves into the heat in DrawHeat.
        /// </summary>
        int SWORD_INTO_HEAT_DISTANCE = 100;
        float BOX_ALPHA = 0.65f;
        /// <summary>
        /// Set on the first frame of heating so that releasing the input only ends the stage after
        /// heat has actually been applied.
        /// </summary>
        bool AppliedHeat = false;
        RatingScreen rating;
        /// <summary>
        /// Blacksmith shop in the current map, set by InitForUse. Most methods read it without a
        /// null check, so InitForUse has to run first.
        /// </summary>
        Shop associatedShop;


        /// <summary>
        /// Hover flags are written during Draw and read in the next Update, so a click acts on what
        /// was drawn the frame before. mouseOverRecycle also marks the Select prompt on the
        /// selection screens.
        /// </summary>
        bool mouseOverTutorialClose = false;
        bool mouseOverRecycle = false;
        bool mouseOverReplace = false;
        bool mouseOverSendToShelf = false;
        bool mouseOverSendToOrder = false;
        bool mouseOverOrders = false;
        bool mouseOverCancel = false;
        /// <summary>
        /// Index of the list row under the mouse, or -1 when none; DrawMouldAndOreLists resets both
        /// at the start of each draw.
        /// </summary>
        int mouseOverOre = -1;
        int mouseOverMould = -1;

        int heatFrame = 0;
        /// <summary>
        /// Number of updates the cooling input has been held this craft. It drives the sword depth
        /// and particle timing in DrawCool.
        /// </summary>
        int currentCoolLevel = 0;
        int waterLineFrame = 0;
        /// <summary>
        /// twistSwordCount feeds a sine wave, and twistSwordFrame (0 to 2) shifts the sword source
        /// rectangle in the Get*SwordLocation helpers.
        /// </summary>
        int twistSwordCount = 0;
        int twistSwordFrame = 0;
        int SelectedOre = 0;
        int SelectedMould = 0;
        /// <summary>
        /// Furnace fill from 0 up to 100 or slightly beyond. It rises by furnacespeed while the
        /// input is held and drains by 1 per update when released before reaching 100.
        /// </summary>
        int FillMouldPercent = 0;
        /// <summary>
        /// Pixels the hammer sprite is still pushed down after a strike. While it is non-zero, the
        /// hammer stops moving and the anvil stage cannot finish.
        /// </summary>
        int HammerOffset = 0;
        /// <summary>
        /// Zero means Hang On is available; otherwise it counts down once per Update in an owned
        /// shop.
        /// </summary>
        int hangOnCD = 0;
        /// <summary>
        /// Star quality (1 to 5) of the ore to consume. FindValidOreQualityIfPossible moves it to a
        /// quality the selected ore actually has.
        /// </summary>
        int selectedOreQuality = 1;

        /// <summary>
        /// A finished stage sets MoveToNextStage. Update then adds 2 to Transition each update and
        /// switches stage at exactly 100 for the furnace and 150 for other stages, so Transition
        /// has to start at 0 to land on those values.
        /// </summary>
        bool MoveToNextStage = false;
        int Transition = 0;
        /// <summary>
        /// Furnace progress after the mould is full. It grows by furnacespeed per update and
        /// animates the crucible and mould frames.
        /// </summary>
        int FurnaceCount = 0;
        bool DisplayingOrders = false;
        /// <summary>
        /// While set, Update only handles the quit confirmation dialog drawn at the end of Draw.
        /// </summary>
        bool ConfirmLosingProgress = false;
        /// <summary>
        /// Fill rate per update. It is fixed at 3 once the tutorial is complete; before that,
        /// presses and resets raise it.
        /// </summary>
        int furnacespeed = 1;

        /// <summary>
        /// Fixed error strings the base screen can show.
        /// </summary>
        public override string ErrorTitle
        {
            get { return "Can't craft"; }
        }

        public override string ErrorMessage
        {
            get { return "Nothing found to craft"; }
        }

        /// <summary>
        /// Index of the first customer order shown in the orders panel. PressUp and PressDown clamp
        /// it.
        /// </summary>
        int orderOffset = 0;

        /// <summary>
        /// Nothing is set up here. Per-use setup happens in InitForUse, which runs each time the
        /// screen opens.
        /// </summary>
        public UI_BlacksmithCrafting(PlayerEntity parent) : base(parent)
        {
        }

        /// <summary>
        /// Rebuilds both lists from the player's inventory and the shop's materials larder.
        /// Clearing first keeps repeated calls from stacking up entries.
        /// </summary>
        private void RefreshCraftableLists()
        {
            OreList.Clear();
            MouldList.Clear();

            // Grouped items carry a Count, so AddUniqueOre runs once per unit. Three carried units
            // of one ore at 2 stars give one OreSelection whose 2-star count is 3.
            List<PickupableObject> carriedOres = _parent.Inventory.GetGroupedItemsForCategory(FilterForItems.BLACKSMITH_CRAFTING, -1, null, true);
            for (int i = 0; i < carriedOres.Count; i++)
            {
                for (int count = 0; count < carriedOres[i].Count; count++)
                {
                    AddUniqueOre(carriedOres[i]);
                }
            }

            // Larder ores only add an entry when the player has none of that ID, and they add no
            // counts here.
            List<int> shopOres = associatedShop.Larder_Materials.GetContents(FilterForItems.BLACKSMITH_CRAFTING);
            for (int i = 0; i < shopOres.Count; i++)
            {
                AddUniqueOreIfNotPresent(LootManager.FullItemLookup[shopOres[i]]);
            }
            // Padding comes after both sources so placeholders never sit between real entries.
            FillOreListGaps();

            // Moulds keep their grouped items as they are; no per-star counting is done for them.
            List<PickupableObject> moulds = _parent.Inventory.GetGroupedItemsForCategory(FilterForItems.BLACKSMITH_MOULD, -1, null, true);
            for (int i = 0; i < moulds.Count; i++)
            {
                MouldList.Add(moulds[i]);
            }
            FillMouldListGaps();
        }

        /// <summary>
        /// Used for larder ores: adds an entry for the ID only when none exists, leaving existing
        /// counts untouched.
        /// </summary>
        private void AddUniqueOreIfNotPresent(PickupableObject newOre)
        {
            for (int i = 0; i < OreList.Count; i++)
            {
                if (OreList[i].OreID == newOre.UniqueID)
                {
                    return;
                }
            }
            OreList.Add(new OreSelection(newOre, associatedShop));
        }

        /// <summary>
        /// Counts one unit at the item's StarRating under its ID, creating the entry first if
        /// needed.
        /// </summary>
        private void AddUniqueOre(PickupableObject newOre)
        {
            for (int i = 0; i < OreList.Count; i++)
            {
                if (OreList[i].OreID == newOre.UniqueID)
                {
                    OreList[i].AddOre(newOre.StarRating, 1);
                    return;
                }
            }
            OreList.Add(new OreSelection(newOre, associatedShop));
            OreList[OreList.Count - 1].AddOre(newOre.StarRating, 1);
        }

        /// <summary>
        /// Pads to 11 so the five-row wrapping carousel in DrawMouldAndOreLists never shows the
        /// same entry twice. For example, 2 real moulds get 9 placeholders.
        /// </summary>
        private void FillMouldListGaps()
        {
            int minimumEntries = 11;
            while (MouldList.Count < minimumEntries)
            {
                MouldList.Add(new PickupableObject { Name = UNKNOWN_ITEM });
            }
        }

        /// <summary>
        /// Same padding as the mould list, using OreSelection entries with UNKNOWN_ORE as their ID.
        /// </summary>
        private void FillOreListGaps()
        {
            int minimumEntries = 11;
            while (OreList.Count < minimumEntries)
            {
                OreList.Add(new OreSelection { OreID = UNKNOWN_ORE });
            }
        }

        /// <summary>
        /// Draw order matters: the header and patience meter come first, then the current stage,
        /// then the tutorial overlay, debug text and quit dialog, so the overlays sit on top. The
        /// yes/no hit tests for the dialog are stored here for Update.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            // The result screen has its own layout, so it gets no stage header.
            if (currentState != CraftingState.STORE)
            {

                UI_TileBox header = new UI_TileBox(UIPositionManager.BS_HeaderBox.OnScreenRect, GameStatePlayGame.HiYellowTileBoxSource);
                header.Draw(game);
                game.DrawStyledString(GetStateString(), new Vector2(BaseGame.GameWindowWidth / 2, 30), TextStyleEnum.TITTLE_SELECTED, GUI.TextAlignment.MID, GlobalFonts.HeadingsFont);

                if (currentlyWorkingOn != null)
                {
                    game.DrawStyledString("Working on " + currentlyWorkingOn.Name, new Vector2(BaseGame.GameWindowWidth / 2, 56), TextStyleEnum.TITTLE_SELECTED, GUI.TextAlignment.MID);
                }

            }

            // The Hang On prompt only appears while hangOnCD is 0, but the patience meter shows
            // whenever a customer waits in a shop the player owns.
            if (GameStatePlayGame.player.DoesPlayerOwnShop(associatedShop.HomeID) && associatedShop.HasCustomerWaiting())
            {
                if (hangOnCD == 0)
                {
                    UI_Helpers.DrawControlIndicatorIsMouseOver(game, "Y", "Hang On!", UIPositionManager.BS_HangOnControl.OnScreenPosition);
                }
                UI_Helpers.DrawMeter(game, UIPositionManager.BS_CustomerPatience.OnScreenRect, associatedShop.GetCustomerPatience(), -1, associatedShop.GetMaxPatience());
            }

            switch (currentState)
            {
                case CraftingState.SELECT_ORE:
                case CraftingState.SELECT_MOULD:
                    DrawSelect(game);
                    break;
                case CraftingState.FURNACE:
                    DrawFurnace(game);
                    break;
                case CraftingState.COOL:
                    DrawCool(game);
                    break;
                case CraftingState.HEAT:
                    DrawHeat(game);
                    break;
                case CraftingState.ANVIL:
                    DrawAnvil(game);
                    break;
                case CraftingState.GRIND:
                    DrawGrind(game);
                    break;
                case CraftingState.STORE:
                    DrawResult(game);
                    break;
                case CraftingState.RECYCLE:
                    recycleScreen.Draw(game);
                    break;
            }

            if (TutorialText != "")
            {
                DrawTutorialText(game);
            }

            if (GameStatePlayGame.DrawBSDebug)
            {
                DrawDebug(game);
            }


            if (ConfirmLosingProgress)
            {
                // The box spans the middle two thirds of the window plus 40 px, starting 50 px
                // below the top third.
                Rectangle confirmBox = new Rectangle(BaseGame.GameWindowWidth / 6 - 20, BaseGame.GameWindowHeight / 3 + 50, (BaseGame.GameWindowWidth / 3) * 2 + 40, BaseGame.GameWindowHeight / 4);
                game.DrawColoredRectangle(confirmBox, Color.Black * 0.8f);
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, confirmBox.Location - new Point(0, 4), confirmBox.Width);
                UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(confirmBox.X, confirmBox.Bottom - 4), confirmBox.Width);
                game.DrawStyledString("If you quit you will lose the ore used, do you wish to continue?", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2), TextStyleEnum.TITTLE_CURRENT, GUI.TextAlignment.MID, GlobalFonts.HeadingsFont);
                // Button labels follow the last used input device: A or B on a controller, Y or N
                // on a keyboard.
                inYesBox = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "Y", "Yes", new Point(BaseGame.GameWindowWidth / 3, (BaseGame.GameWindowHeight / 3) * 2 - 70));
                inNoBox = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "N", "No", new Point((BaseGame.GameWindowWidth / 3) * 2 - 40, (BaseGame.GameWindowHeight / 3) * 2 - 70));
            }
        }

        /// <summary>
        /// Heading text for each state; any other enum value falls back to its ToString.
        /// </summary>
        private string GetStateString()
        {
            switch (currentState)
            {
                case CraftingState.SELECT_ORE:
                    return "Select Ore";
                case CraftingState.SELECT_MOULD:
                    return "Select Mould";
                case CraftingState.FURNACE:
                    return "Furnace";
                case CraftingState.COOL:
                    return "Cool";
                case CraftingState.HEAT:
                    return "Heat";
                case CraftingState.ANVIL:
                    return "Anvil";
                case CraftingState.GRIND:
                    return "Grind";
                case CraftingState.STORE:
                    return "Store";
                case CraftingState.RECYCLE:
                    return "Recycle";
            }
            return currentState.ToString();
        }

        /// <summary>
        /// Debug setters overwrite the current ore's entry in the balancing table, so the change
        /// affects every later craft with that ore. currentlyWorkingOn must not be null.
        /// </summary>
        internal void DebugSetAnvilSpeed(int newspeed)
        {
            balancing.MaterialsToBalance[currentlyWorkingOn.OreID].AnvilSpeed = newspeed;
        }

        internal void DebugSetGrindingSpeed(int newspeed)
        {
            balancing.MaterialsToBalance[currentlyWorkingOn.OreID].GrindingSpeed = newspeed;
        }

        internal void DebugSetCoolSpeed(int newspeed)
        {
            balancing.MaterialsToBalance[currentlyWorkingOn.OreID].CoolingSpeed = newspeed;
        }

        internal void DebugSetHeatSpeed(int newspeed)
        {
            balancing.MaterialsToBalance[currentlyWorkingOn.OreID].HeatingSpeed = newspeed;
        }
        /// <summary>
        /// Debug jump between the minigame stages. It first cancels any pending transition, and
        /// states other than the four listed are ignored. Jumping to COOL consumes ore, as a normal
        /// entry would.
        /// </summary>
        internal void DebugTransition(CraftingState newstate)
        {
            MoveToNextStage = false;
            Transition = 0;
            switch(newstate)
            {
                case CraftingState.COOL:
                    SwitchToCool();
                    break;
                case CraftingState.HEAT:
                    SwitchToHeat();
                    break;
                case CraftingState.ANVIL:
                    SwitchToAnvil();
                    break;
                case CraftingState.GRIND:
                    SwitchToGrind();
                    break;
            }
        }

        /// <summary>
        /// The grindstone starts moving down once Transition passes 50. At 100 it is half the
        /// window height lower, and at 150 it has moved a full window height.
        /// </summary>
        private void DrawGrind(BaseGame game)
        {
            Point movement = Point.Zero;
            if (Transition > 50)
            {
                movement = new Point(0, (Transition - 50) * BaseGame.GameWindowHeight / 100);
            }
            grindstone.SetOffset(movement);
            grindstone.Draw(game);
        }

        /// <summary>
        /// Debug panel of the current piece's numbers from the balancing table. It only draws once
        /// a piece is being worked on.
        /// </summary>
        private void DrawDebug(BaseGame game)
        {
            if (currentlyWorkingOn != null)
            {
                Vector2 start = new Vector2(10, 400);
                game.DrawStyledString("Ore durability is " + currentlyWorkingOn.durability + " of MAX " + balancing.GetMaxDurability(currentlyWorkingOn.OreID), start, TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);
                start.Y += 30;
                game.DrawStyledString("Ore max durability from cooling is " + balancing.GetDurabilityFromCooling(currentlyWorkingOn.OreID, 0), start, TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);
                start.Y += 30;
                game.DrawStyledString("Current star rating is " + balancing.GetDurabilityRating(currentlyWorkingOn.OreID, currentlyWorkingOn.durability), start, TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);
                start.Y += 30;
                game.DrawStyledString("Current flexibility is " + currentlyWorkingOn.flexibility, start, TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);
                start.Y += 30;
                game.DrawStyledString("Current speed is " + balancing.GetMoveSpeed(currentlyWorkingOn.OreID, currentlyWorkingOn.flexibility), start, TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);
                start.Y += 30;
                game.DrawStyledString("Anvil targets is " + currentlyWorkingOn.HammeredTargets + " of " + balancing.ANVIL_HITS_MINIMUM, start, TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);
                start.Y += 30;
                // The cooling and heating panels also show what the gauge and the mouse position
                // would score if the player let go now.
                if (currentState == CraftingState.COOL)
                {
                    game.DrawStyledString("Difference is " + easingCool.DifferenceFromOptimum + " for " + balancing.GetDurabilityFromCooling(currentlyWorkingOn.OreID, easingCool.DifferenceFromOptimum) + " durability " + balancing.GetRatingForCooling(currentlyWorkingOn.OreID, easingCool.DifferenceFromOptimum) + " rating", start, TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);
                    start.Y += 30;
                    game.DrawStyledString("Mouse Difference is " + easingCool.MouseDifferenceFromOptimum + " for " + balancing.GetDurabilityFromCooling(currentlyWorkingOn.OreID, easingCool.MouseDifferenceFromOptimum) + " durability " + balancing.GetRatingForCooling(currentlyWorkingOn.OreID, easingCool.MouseDifferenceFromOptimum) + " rating", start, TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);

                }
                else if (currentState == CraftingState.HEAT)
                {
                    game.DrawStyledString("Difference is " + easingHot.DifferenceFromOptimum + " for " + balancing.GetFlexibilityFromHeating(currentlyWorkingOn.OreID, easingHot.DifferenceFromOptimum) + " flexibility " + balancing.GetRatingForCooling(currentlyWorkingOn.OreID, easingHot.DifferenceFromOptimum) + " rating", start, TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);
                    start.Y += 30;
                    game.DrawStyledString("Mouse Difference is " + easingHot.MouseDifferenceFromOptimum + " for " + balancing.GetFlexibilityFromHeating(currentlyWorkingOn.OreID, easingHot.MouseDifferenceFromOptimum) + " flexibility " + balancing.GetRatingForCooling(currentlyWorkingOn.OreID, easingHot.MouseDifferenceFromOptimum) + " rating", start, TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);
                }
            }
        }

        /// <summary>
        /// Dims the whole window, then draws a box 6/8 of the window wide. The text wraps 160 px
        /// narrower than the box, and the hover result for Close is stored for Update.
        /// </summary>
        private void DrawTutorialText(BaseGame game)
        {

            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.7f);
            UI_TileBox tutorialBox = new UI_TileBox(new Rectangle(BaseGame.GameWindowWidth / 8, 140, (BaseGame.GameWindowWidth / 8) * 6, 440), GameStatePlayGame.CompleteLightTileBoxSource);
            tutorialBox.Draw(game);
            game.DrawStyledString(TutorialText, new Vector2(tutorialBox.Location.X + 80, tutorialBox.Location.Y + 50), TextStyleEnum.PARAGRAPH, GUI.TextAlignment.LEFT, null, tutorialBox.Location.Width - 160);
            mouseOverTutorialClose = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "E", "Close", new Point(BaseGame.GameWindowWidth / 2 - 150, tutorialBox.Location.Bottom - 40));
        }

       
        /// <summary>
        /// Result screen. Owners get destination boxes whose hover results are stored for the STORE
        /// branch of Update. A non-owner's item was already handed over in StoreItem, so they only
        /// get Close.
        /// </summary>
        private void DrawResult(BaseGame game)
        {

            rating.Draw(game);

            if (GameStatePlayGame.player.DoesPlayerOwnShop(associatedShop.HomeID))
            {
                UI_TileBox sendTo = new UI_TileBox(UIPositionManager.BS_ResultChoice.OnScreenRect, GameStatePlayGame.GreenTileBoxSource);
                sendTo.Draw(game);
                game.DrawStyledString("Send Item To", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 180), TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.MID);
                mouseOverSendToShelf = UI_Helpers.DrawMiniBox(game, "Shelf", new Point(BaseGame.GameWindowWidth / 2 - 275, BaseGame.GameWindowHeight - 150), resultChoice == ResultOption.STORE_SHELF).Intersects(BaseGame.mouseInput.MousePosition);
                mouseOverSendToOrder = UI_Helpers.DrawMiniBox(game, "Orders", new Point(BaseGame.GameWindowWidth / 2 - 135, BaseGame.GameWindowHeight - 150), resultChoice == ResultOption.STORE_ORDERS).Intersects(BaseGame.mouseInput.MousePosition);
                mouseOverRecycle = UI_Helpers.DrawMiniBox(game, "Recycle", new Point(BaseGame.GameWindowWidth / 2 + 15, BaseGame.GameWindowHeight - 150), resultChoice == ResultOption.RECYCLE).Intersects(BaseGame.mouseInput.MousePosition);
                // The fourth box only appears when the crafted rating beats the best copy the
                // player holds. It reads "Take" if the player already has this item and "Replace"
                // otherwise.
                if (CanPlayerUseItem())
                {
                    if (GameStatePlayGame.player.Inventory.ContainsItemOfID(result.UniqueID))
                    {
                        mouseOverReplace = UI_Helpers.DrawMiniBox(game, "Take", new Point(BaseGame.GameWindowWidth / 2 + 170, BaseGame.GameWindowHeight - 150), resultChoice == ResultOption.REPLACE).Intersects(BaseGame.mouseInput.MousePosition);
                    }
                    else
                    {
                        mouseOverReplace = UI_Helpers.DrawMiniBox(game, "Replace", new Point(BaseGame.GameWindowWidth / 2 + 170, BaseGame.GameWindowHeight - 150), resultChoice == ResultOption.REPLACE).Intersects(BaseGame.mouseInput.MousePosition);
                    }
                }
                else
                {
                    // Cleared so a hover left over from an earlier frame cannot trigger the hidden
                    // option.
                    mouseOverReplace = false;
                }

                // Hover only changes the choice when the mouse actually moved and the last input
                // was not a controller, so a still cursor does not undo controller navigation.
                if (BaseGame.mouseInput.HasMouseLocationChanged(false) && !BaseGame.LastUsedController)
                {
                    if (mouseOverSendToShelf)
                    {
                        resultChoice = ResultOption.STORE_SHELF;
                    }
                    else if (mouseOverSendToOrder)
                    {
                        resultChoice = ResultOption.STORE_ORDERS;
                    }
                    else if (mouseOverRecycle)
                    {
                        resultChoice = ResultOption.RECYCLE;
                    }
                    else if (mouseOverReplace)
                    {
                        resultChoice = ResultOption.REPLACE;
                    }
                }
            }
            else
            {
                // For non-owners, the Close prompt reuses mouseOverSendToOrder. A click then
                // reaches PressedA, which goes straight to HandleReturnToFurnace because the shop
                // is not player-owned.
                mouseOverSendToOrder = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "E", "Close", new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 150));
            }
        }

        /// <summary>
        /// Draws a heading, using the highlighted style when asked. If the mouse is over it and the
        /// last input was not a controller, it redraws the heading highlighted and returns true;
        /// otherwise it returns false.
        /// </summary>
        private bool DrawHeading(BaseGame game, string headingName, GUI.UIElementSetting positionElement, bool highlight)
        {
            Rectangle heading;
            if (highlight)
            {
                heading = UI_Helpers.DrawHighlightedHeading(game, headingName, positionElement.OnScreenPosition);
            }
            else
            {
                heading = UI_Helpers.DrawHeading(game, headingName, positionElement.OnScreenPosition);
            }
            if (heading.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
            {
                heading = UI_Helpers.DrawHighlightedHeading(game, headingName, positionElement.OnScreenPosition);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Anvil scene. It slides down once Transition passes 50, and sprites are drawn at twice
        /// their source size. The hammer, targets and stats only draw while no transition is
        /// running.
        /// </summary>
        private void DrawAnvil(BaseGame game)
        {
            Point movement = Point.Zero;
            if (Transition > 50)
            {
                movement = new Point(0, (Transition - 50) * BaseGame.GameWindowHeight / 100);
            }

            game.DrawColoredRectangle(new Rectangle(UIPositionManager.BS_AnvilBox.OnScreenRect.Location + movement, UIPositionManager.BS_AnvilBox.OnScreenRect.Size), Color.Black * BOX_ALPHA);
            Point spriteSize = BaseGame.allSprites.sprites[3126].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[3126], new Rectangle(BaseGame.GameWindowWidth / 2 - spriteSize.X / 2 + movement.X, 350 + movement.Y, spriteSize.X, spriteSize.Y));
            spriteSize = BaseGame.allSprites.sprites[3139].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[3139], new Rectangle(BaseGame.GameWindowWidth / 2 - (spriteSize.X / 3 * 2) + movement.X, 385 + movement.Y, spriteSize.X, spriteSize.Y));

            DrawFakeParticles(game);


            if (currentlyWorkingOn != null && Transition == 0)
            {
                // Durability shows in the bad style when its rating is 0, the same condition under
                // which SwitchToGrind discards the piece as broken.
                DrawDurabilityAndFlexibility(game, balancing.GetDurabilityRating(currentlyWorkingOn.OreID, currentlyWorkingOn.durability) == 0 ? TextStyleEnum.TITTLE_BAD : TextStyleEnum.TITTLE_GOOD, TextStyleEnum.STATS_LIST_TEXT);
                spriteSize = BaseGame.allSprites.sprites[4588].sourceSize * new Point(2);
                game.DrawSprite(BaseGame.allSprites.sprites[4588], new Rectangle(movingHammer.Center.X - spriteSize.X / 2 + movement.X, movingHammer.Y + movement.Y, spriteSize.X, spriteSize.Y), Color.White * 0.7f);
                // Height of the first hammer sprite, used below to work out how far a strike
                // pushes the hammer down.
                int currentHammerHeight = spriteSize.Y;
                foreach (var target in anvilTargets)
                {
                    game.DrawSprite(target.associatedSprite, target.drawLoc);
                }
                // The loop runs backwards because faded targets are removed during it. Alpha drops
                // 0.1 per draw until it goes below zero.
                for (int i = fadingTargets.Count - 1; i >= 0; i--)
                {
                    game.DrawSprite(fadingTargets[i].associatedSprite, fadingTargets[i].drawLoc, Color.White * fadingTargets[i].alpha);
                    fadingTargets[i].alpha -= 0.1f;

                    if (fadingTargets[i].alpha < 0)
                    {
                        fadingTargets.Remove(fadingTargets[i]);
                    }
                }
                spriteSize = BaseGame.allSprites.sprites[4587].sourceSize * new Point(2);
                game.DrawSprite(BaseGame.allSprites.sprites[4587], new Rectangle(movingHammer.Center.X - spriteSize.X / 2 + movement.X, movingHammer.Y - spriteSize.Y - START_HAMMER_OFFSET + HammerOffset + movement.Y, spriteSize.X, spriteSize.Y));
                // This simplifies to START_HAMMER_OFFSET + currentHammerHeight; for example, 40 +
                // 60 = 100.
                HAMMER_DOWN_OFFSET = spriteSize.Y + START_HAMMER_OFFSET - (spriteSize.Y - currentHammerHeight);
                // Return animation, run during Draw: 2 px per frame for the first 10 px, then 15
                // px per frame. From 100 it goes 100, 98, 96, 94, 92, 77, 62, 47, 32, 17, 2 and is
                // then clamped to 0.
                if (HammerOffset > 0)
                {
                    if (HammerOffset > HAMMER_DOWN_OFFSET - 10)
                    {
                        HammerOffset -= 2;
                    }
                    else
                    {
                        HammerOffset -= 15;
                    }
                    if (HammerOffset < 0)
                    {
                        HammerOffset = 0;
                    }
                }




            }
            if (Transition == 0)
            {
                if (!BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetPrimaryMouseSprite()), TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_AnvilHit"), new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 100));
                }
                else
                {
                    UI_Helpers.DrawControlIndicator(game, "A", TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_AnvilHit"), new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 100));
                }
            }

            if (GameStatePlayGame.DrawBSDebug)
            {
                DrawAnvilDebug(game);
            }
        }

        /// <summary>
        /// Debug view that repeats PressA's scoring tiers to label where a strike would land,
        /// without changing any state.
        /// </summary>
        private void DrawAnvilDebug(BaseGame game)
        {
            game.DrawColoredRectangle(movingHammer, Color.Green);
            int minDistance = int.MaxValue;
            bool hit = false;
            foreach (var anvilhit in anvilTargets)
            {
                int distance = Math.Abs(anvilhit.drawLoc.Center.X - movingHammer.Center.X);
                if (movingHammer.Intersects(anvilhit.drawLoc))
                {

                    if (distance < balancing.PERFECT_MAX_DISTANCE)
                    {
                        game.DrawString("Perfect", new Vector2(anvilhit.drawLoc.Center.X, movingHammer.Y - 20), Color.Black);
                    }
                    else if (distance < balancing.GOOD_MAX_DISTANCE)
                    {
                        game.DrawString("Good", new Vector2(anvilhit.drawLoc.Center.X, movingHammer.Y - 20), Color.Black);
                    }
                    else
                    {
                        game.DrawString("Ok", new Vector2(anvilhit.drawLoc.Center.X, movingHammer.Y - 20), Color.Black);
                    }
                    hit = true;
                }
                if (minDistance > distance)
                    minDistance = distance;
            }
            if (!hit)
            {
                if (minDistance < balancing.BAD_MISS_MIN_DISTANCE)
                {
                    game.DrawString("Miss", new Vector2(movingHammer.Center.X, movingHammer.Y - 20), Color.Black);
                }
                else
                {
                    game.DrawString("Bad Miss", new Vector2(movingHammer.Center.X, movingHammer.Y - 20), Color.Black);
                }
            }
        }

        /// <summary>
        /// Heat scene. It slides up once Transition passes 50, and the heat sprite cycles through
        /// six frames starting at index 3133.
        /// </summary>
        private void DrawHeat(BaseGame game)
        {
            Point movement = Point.Zero;
            if (Transition > 50)
            {
                movement = new Point(0, -(Transition - 50) * BaseGame.GameWindowHeight / 100);
            }
            game.DrawColoredRectangle(new Rectangle(UIPositionManager.BS_HeatBox.OnScreenRect.Location + movement, UIPositionManager.BS_HeatBox.OnScreenRect.Size), Color.Black * BOX_ALPHA);

            easingHot.Draw(game, UIPositionManager.BS_EasingHot.OnScreenPosition + movement);
            Point spriteSize = BaseGame.allSprites.sprites[3133].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[3133 + heatFrame], new Rectangle(BaseGame.GameWindowWidth / 2 - spriteSize.X / 2 + movement.X, 340 + movement.Y, spriteSize.X, spriteSize.Y));

            // The sword moves in as the gauge rises. For example, Pos 225 with maxCoolLevel 15
            // gives 225 / 450 × 100 = 50 px, so Y is 250, capped at 300.
            int hotSwordPosition = 200 + Math.Min(SWORD_INTO_HEAT_DISTANCE, (int)(((float)easingHot.Pos / (maxCoolLevel * 30)) * SWORD_INTO_HEAT_DISTANCE));
            // During the transition the sword pulls back 3 px per Transition step, up to the full
            // distance, and the coal sound fades by 0.01 per draw down to 0.2.
            if (Transition > 0)
            {
                hotSwordPosition -= Math.Min(SWORD_INTO_HEAT_DISTANCE, Transition * 3);
                sound.Volume = Math.Max(0.2f, sound.Volume - 0.01f);
            }
            spriteSize = BaseGame.allSprites.sprites[3139].sourceSize * new Point(2);
            // The source rectangle comes from GetHeatingSwordLocation, which picks the sword frame
            // from the gauge's draw level.
            MonoProtoFramework.NewSprites.SpriteSheets.DrawFrame("Black Smith UI", "swords_horizontal", new Rectangle(BaseGame.GameWindowWidth / 2 - (spriteSize.X / 2) + movement.X, hotSwordPosition + movement.Y, spriteSize.X, spriteSize.Y),
            Color.White, 0, null, SpriteEffects.None, true, new Rectangle(GetHeatingSwordLocation(new Point(0, 659), easingHot.GetDrawLevel()), new Point(219, 28)));



            frameTillAnimate--;
            if (frameTillAnimate <= 0)
            {
                // Hotter levels animate faster: level 0 waits 13 draws, level 1 waits 11, and
                // level 2 or higher waits 10.
                frameTillAnimate = 10 + Math.Max(0, 3 - easingHot.GetDrawLevel() * 2);
                heatFrame++;
                if (heatFrame > 5)
                {
                    heatFrame = 0;
                }
            }



            if (Transition == 0)
            {
                if (!BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetPrimaryMouseSpriteHeldDown()), TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Forge"), new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 100), BaseGame.mouseInput.mouseRightPressed);
                }
                else
                {
                    UI_Helpers.DrawControlIndicator(game, "RT", TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Forge"), new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 100), CheckRightAction());
                }
            }

        }

        /// <summary>
        /// Cooling scene. It slides left once Transition passes 50, and a vertical sword is drawn
        /// against the cooling sprites.
        /// </summary>
        private void DrawCool(BaseGame game)
        {
            Point movement = Point.Zero;
            if (Transition > 50)
            {
                movement = new Point(-(Transition - 50) * BaseGame.GameWindowWidth / 100, 0);
            }
            game.DrawColoredRectangle(new Rectangle(UIPositionManager.BS_CoolBox.OnScreenRect.Location + movement, UIPositionManager.BS_CoolBox.OnScreenRect.Size), Color.Black * BOX_ALPHA);

            easingCool.Draw(game, UIPositionManager.BS_EasingCold.OnScreenPosition + movement);
            Point spriteSize = BaseGame.allSprites.sprites[3124].sourceSize * new Point(2);
            int xpos = 350;
            game.DrawSprite(BaseGame.allSprites.sprites[3124], new Rectangle(xpos + movement.X, 50 + movement.Y, spriteSize.X, spriteSize.Y));

            bool progressingSword = false;

            spriteSize = BaseGame.allSprites.sprites[3141].sourceSize * new Point(2);
            // The sword's Y falls by up to 220 px in proportion to currentCoolLevel /
            // maxCoolLevel; at level 15 of 15 it has moved the full 220. During a transition it
            // goes back 15 px per Transition step.
            int vertYPos = 50 + ((spriteSize.Y / 3) * 2) - Math.Min(220, (int)(((float)currentCoolLevel / maxCoolLevel) * 220));
            if (Transition > 0)
            {
                vertYPos += Math.Min(220, Transition * 15);
            }
            // True while the sword is away from its rest position. It selects the water line and
            // twist animation below.
            progressingSword = vertYPos != 50 + ((spriteSize.Y / 3) * 2);

            MonoProtoFramework.NewSprites.SpriteSheets.DrawFrame("Black Smith UI", "swords_vertical", new Rectangle(xpos + 35 + movement.X, vertYPos + movement.Y, spriteSize.X, spriteSize.Y),
           Color.White, 0, null, SpriteEffects.None, true, new Rectangle(GetCoolingSwordLocation(new Point(34, 0), easingCool.GetDrawLevel()), new Point(28, 219)));



            spriteSize = BaseGame.allSprites.sprites[3125].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[3125], new Rectangle(xpos + 18 + movement.X, 74 + movement.Y, spriteSize.X, spriteSize.Y), Color.White * 0.6f);

            if (currentCoolLevel > 0)
            {
                coolAnimCount--;
                if (coolAnimCount <= 0)
                {
                    waterLineFrame++;
                    if (waterLineFrame > 2)
                    {
                        waterLineFrame = 0;
                    }
                    coolAnimCount = FRAMES_PER_COOL_ANIM;
                }

                if (progressingSword)
                {
                    spriteSize = BaseGame.allSprites.sprites[3325 + waterLineFrame].sourceSize * new Point(2);
                    game.DrawSprite(BaseGame.allSprites.sprites[3325 + waterLineFrame], new Rectangle(384 + movement.X, 342 + movement.Y, spriteSize.X, spriteSize.Y), Color.White * 0.6f);
                    twistSwordCount++;
                    // The sine value rounds to -1, 0 or 1, so the frame swings between 0 and 2
                    // over about 63 draws.
                    twistSwordFrame = 1 + (int)Math.Round(Math.Sin(twistSwordCount * 0.1f));
                }
                else
                {
                    twistSwordFrame = 0;
                    twistSwordCount++;
                }

                if (Transition == 0)
                {

                    // While held, particles appear on frames where currentCoolLevel is a multiple
                    // of 4. Random.Next needs min ≤ max, so the two bounds are ordered around 338
                    // first.
                    if (currentCoolLevel % 4 == 0 && CheckRightAction())
                    {
                        int randomHeight;
                        if (vertYPos > 338)
                        {
                            randomHeight = BaseGame.randgenerator.Next(338, vertYPos);
                        }
                        else
                        {
                            randomHeight = BaseGame.randgenerator.Next(vertYPos, 338);
                        }
                        fakeParticles.Add(new FakeParticle(BaseGame.randgenerator.Next(2) == 1 ? 3317 : 3321, 3, 10, new Point(378 + BaseGame.randgenerator.Next(spriteSize.X), randomHeight) + movement, new Vector2(0, -1)));
                    }

                    // Particles are only drawn here once cooling has started and no transition is
                    // running.
                    DrawFakeParticles(game);
                }


            }

            if (Transition == 0)
            {
                if (!BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetPrimaryMouseSpriteHeldDown()), TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Cool"), new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 100), BaseGame.mouseInput.mouseRightPressed);
                }
                else
                {
                    UI_Helpers.DrawControlIndicator(game, "RT", TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Cool"), new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 100), CheckRightAction());
                }
            }

        }

        /// <summary>
        /// Ore and mould selection screen. It draws the lists, the context prompts, the price table
        /// and, in an owned shop with orders, the orders panel.
        /// </summary>
        private void DrawSelect(BaseGame game)
        {
            Point mid = BaseGame.GameWindowRect.Center;
            Point movement = new Point(((Transition) * BaseGame.GameWindowWidth) / 100, 0);
            DrawMouldAndOreLists(game, movement);

            if (currentState == CraftingState.SELECT_ORE)
            {
                // The Select prompt only appears when CanUseOre or CanMakeItem passes; otherwise a
                // "Missing" box is shown instead.
                if (!CanUseOre())
                {
                    UI_Helpers.DrawCenteredMiniBox(game, "Missing Ore", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2));
                }
                else
                {
                    if (!BaseGame.LastUsedController)
                    {
                        // The mouse Select prompt stores its hover in mouseOverRecycle.
                        // SelectUpdate treats a click on it as PressA.
                        mouseOverRecycle = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "E", TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Select"), new Point(BaseGame.GameWindowWidth / 2 - 250, BaseGame.GameWindowHeight - 100));
                    }
                    else
                    {
                        UI_Helpers.DrawControlIndicator(game, "A", TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Select"), new Point(BaseGame.GameWindowWidth / 2 - 250, BaseGame.GameWindowHeight - 100));
                    }
                }
            }
            else if (currentState == CraftingState.SELECT_MOULD)
            {
                if (!CanMakeItem())
                {
                    UI_Helpers.DrawCenteredMiniBox(game, "Missing Components", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2));
                }
                else
                {
                    if (!BaseGame.LastUsedController)
                    {
                        mouseOverRecycle = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "E", TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Select"), new Point(BaseGame.GameWindowWidth / 2 - 250, BaseGame.GameWindowHeight - 100));
                    }
                    else
                    {
                        UI_Helpers.DrawControlIndicator(game, "A", TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Select"), new Point(BaseGame.GameWindowWidth / 2 - 250, BaseGame.GameWindowHeight - 100));
                    }
                }
                string itemName = GetItemName();
                UI_Helpers.DrawCenteredMiniBox(game, itemName, new Point(mid.X, BaseGame.GameWindowHeight / 2 - 120), true);
                if (CanMakeItem())
                {
                    // Prices for 1 to 5 stars. Each row sets StarRating on the recipe result and
                    // prices it, minus usedStockItemCost when the player does not own the shop.
                    for (int i = 0; i < 5; i++)
                    {
                        int cost = 0;
                        var result = RecipeManager.CheckForMix(new List<int> { OreList[SelectedOre].OreID, MouldList[SelectedMould].UniqueID });
                        result.StarRating = i + 1;
                        if (!GameStatePlayGame.player.DoesPlayerOwnShop(associatedShop.HomeID))
                        {
                            cost = GetApprenticeMoneyForItemRating(result);
                        }
                        else
                        {
                            cost = GetMoneyForItemRating(result);
                        }
                        game.DrawStyledString((i+1) + " star - " + cost + " brass", new Vector2(mid.X, BaseGame.GameWindowHeight / 2 - 60 + i * 30), TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.MID);
                    }

                    game.DrawStyledString("Ore is worth " + LootManager.FullItemLookup[OreList[SelectedOre].OreID].GetCost() + " brass", new Vector2(mid.X, BaseGame.GameWindowHeight / 2 + 200), TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.MID);
                    if (!GameStatePlayGame.player.DoesPlayerOwnShop(associatedShop.HomeID))
                    {
                        game.DrawStyledString("5 Brass to use blacksmith", new Vector2(mid.X, BaseGame.GameWindowHeight / 2 + 240), TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.MID);
                        if (usedStockItemCost > 0)
                        {
                            game.DrawStyledString("Using blacksmith stock ore", new Vector2(mid.X, BaseGame.GameWindowHeight / 2 + 280), TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.MID);
                        }
                    }

                }
            }

            if (!BaseGame.LastUsedController)
            {
                mouseOverCancel = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "Esc", currentState == CraftingState.SELECT_MOULD ? "Back" : "Close", new Point(BaseGame.GameWindowWidth / 2 + 100, BaseGame.GameWindowHeight - 100));
            }
            else
            {
                UI_Helpers.DrawControlIndicator(game, "B", currentState == CraftingState.SELECT_MOULD ? "Back" : "Close", new Point(BaseGame.GameWindowWidth / 2 + 100, BaseGame.GameWindowHeight - 100));
            }

            // The orders panel only appears when the player owns this shop, the shop has orders
            // and no transition is running.
            if (Transition == 0 && GameStatePlayGame.saveData.PlayerData.ShopsOwned.Contains(associatedShop.HomeID) && HasOrders())
            {
                mouseOverOrders = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "X", TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Orders"), new Point(10, 50));

                if (DisplayingOrders)
                {

                    bool hasMore = false;
                    UI_TileBox orderBox = new UI_TileBox(UIPositionManager.BS_OrderBox.OnScreenRect, GameStatePlayGame.GreenTileBoxSource);
                    orderBox.Draw(game);
                    int pos = 100;
                    // Pile items are matched to orders in list order, and each match removes the
                    // item from the pile. With two orders for the same item and one copy in the
                    // pile, only the earlier order shows Ready. Orders scrolled above orderOffset
                    // still claim their match first.
                    List<int> itemsInPile = associatedShop.GetPileOfOrderItems();
                    for (int i = 0; i < associatedShop.CustomerOrders.Count; i++)
                    {
                        if (i < orderOffset)
                        {
                            if (itemsInPile.Contains(associatedShop.CustomerOrders[i].ItemID))
                            {
                                itemsInPile.Remove(associatedShop.CustomerOrders[i].ItemID);
                            }
                            continue;
                        }
                        UI_Helpers.DrawBoxWithText(game, associatedShop.CustomerOrders[i].ToString(), new Point(-30, pos), itemsInPile.Contains(associatedShop.CustomerOrders[i].ItemID) ? GameStatePlayGame.HiGreenTileBoxSource : GameStatePlayGame.YellowTileBoxSource);
                        UI_Helpers.DrawExpandedSprite(game, associatedShop.CustomerOrders[i].GetResultSprite(), new Point(275, pos + 18), Color.White);

                        if (itemsInPile.Contains(associatedShop.CustomerOrders[i].ItemID))
                        {
                            game.DrawStyledString("Ready!", new Vector2(orderBox.Location.Right - 130, pos + 34), TextStyleEnum.TITTLE_GOOD, GUI.TextAlignment.LEFT);
                            itemsInPile.Remove(associatedShop.CustomerOrders[i].ItemID);
                        }
                        else if (!associatedShop.CustomerOrders[i].HasMaterials(associatedShop))
                        {
                            game.DrawStyledString("Need Ore!", new Vector2(orderBox.Location.Right - 130, pos + 34), TextStyleEnum.TITTLE_BAD, GUI.TextAlignment.LEFT);
                        }
                        pos += 80;
                        // Rows are 80 px tall starting at Y 100. The loop stops once another row
                        // would pass the box bottom and orders remain, and flags hasMore for the
                        // down arrow.
                        if (pos + 80 > orderBox.Location.Bottom && i < associatedShop.CustomerOrders.Count -1)
                        {

                            hasMore = true;
                            break;
                        }
                    }

                    // The up arrow shows when scrolled down and the down arrow when rows were cut
                    // off. Both brighten on hover.
                    Rectangle uparrow = new Rectangle(UIPositionManager.BSCrafting_UpArrow.OnScreenPosition, BaseGame.allSprites.sprites[4150].sourceSize * new Point(2));
                    Rectangle downarrow = new Rectangle(UIPositionManager.BSCrafting_DownArrow.OnScreenPosition, BaseGame.allSprites.sprites[4150].sourceSize * new Point(2));
                    if (orderOffset > 0)
                    {
                        game.DrawSprite(BaseGame.allSprites.sprites[4150], uparrow, Color.White * (uparrow.Intersects(BaseGame.mouseInput.MousePosition) ? 1f : 0.6f), 2);
                    }
                    if (hasMore)
                    {
                        game.DrawSprite(BaseGame.allSprites.sprites[4150], downarrow, Color.White * (downarrow.Intersects(BaseGame.mouseInput.MousePosition) ? 1f : 0.6f));
                    }
                }
            }


        }

        /// <summary>
        /// Furnace scene. It slides right by Transition percent of the window width, reaching a
        /// full width at 100, the furnace's switch point.
        /// </summary>
        private void DrawFurnace(BaseGame game)
        {
            Rectangle backGround = BaseGame.GameWindowRect;
            Point mid = backGround.Center;
            Point movement = new Point(((Transition) * BaseGame.GameWindowWidth) / 100, 0);
            game.DrawColoredRectangle(new Rectangle(UIPositionManager.BS_FurnaceBox.OnScreenRect.Location + movement, UIPositionManager.BS_FurnaceBox.OnScreenRect.Size), Color.Black * BOX_ALPHA);

            // The coal frame cycles over five frames: (Fill + FurnaceCount) mod 100 divided by 20.
            // Fill 100 with count 30 gives 130 mod 100 = 30, 30 / 20 = 1.
            int coalFrame = COALS_SPRITE + ((FillMouldPercent + FurnaceCount) % 100) / 20;
            Point spriteSize = BaseGame.allSprites.sprites[coalFrame].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[coalFrame], new Rectangle(UIPositionManager.BS_Coals.OnScreenPosition + movement, spriteSize), Color.White);

            // The crucible frame rises one step per 14 percent of fill, capped at 4630. Once
            // FurnaceCount starts, it instead advances one step per 20 counts up to 4635.
            int item = Math.Min(EMPTY_CRUCIBLE_SPRITE + FillMouldPercent / 14, 4630);
            if (FurnaceCount > 0)
            {
                item = Math.Min(4630 + FurnaceCount / 20, 4635);
            }

            spriteSize = BaseGame.allSprites.sprites[item].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[item], new Rectangle(UIPositionManager.BS_Crucible.OnScreenPosition + movement, spriteSize), Color.White);

            spriteSize = BaseGame.allSprites.sprites[BELLOW_SPRITE].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[BELLOW_SPRITE], new Rectangle(UIPositionManager.BS_Bellows.OnScreenPosition + movement, spriteSize), Color.White);

            // The mould frame stays at 4636 until FurnaceCount passes 50, advances one per 15
            // counts up to 4641, then steps back one per 20 counts after 125, never going below
            // 4636. At 200 it is 4641 − 3 = 4638.
            int mouldFrame = 4636;
            if (FurnaceCount > 50)
            {
                mouldFrame += (FurnaceCount - 50) / 15;
                if (mouldFrame > 4641)
                {
                    mouldFrame = 4641;
                }


                if (FurnaceCount > 125)
                {
                    mouldFrame = mouldFrame - (FurnaceCount - 125) / 20;
                }

                if (mouldFrame < 4636)
                {
                    mouldFrame = 4636;
                }

            }
            

            spriteSize = BaseGame.allSprites.sprites[mouldFrame].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[mouldFrame], new Rectangle(UIPositionManager.BS_Mould.OnScreenPosition + movement, spriteSize), Color.White);

            // The result icon is drawn over the mould: black until FurnaceCount passes 150, then
            // in a fixed RGB colour.
            var result = RecipeManager.CheckForMix(new List<int> { OreList[SelectedOre].OreID, MouldList[SelectedMould].UniqueID });

            Rectangle sourceSprite = BaseGame.allSprites.GetExpandedSprite(result.spriteIdx).sourcerect;
            Point pointToDraw = UIPositionManager.BS_Mould.OnScreenPosition + spriteSize / new Point(2);
            MonoProtoFramework.NewSprites.SpriteSheets.DrawFrame(result.spriteIdx, MonoProtoFramework.NewSprites.SpriteTypes.Expanded, new Rectangle(pointToDraw.X - (iconSize.X / 2) + movement.X, pointToDraw.Y - (iconSize.Y / 2) + movement.Y, sourceSprite.Width * 2, sourceSprite.Height * 2), FurnaceCount > 150 ? new Color(224, 106, 45) : Color.Black, 0.0f, null, 0, MonoProtoFramework.SeasonEnum.NONE, true);

            // The bellows prompt only shows until pouring is done and FurnaceCount has started.
            if (FurnaceCount == 0)
            {
                if (!BaseGame.LastUsedController)
                {
                    UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetPrimaryMouseSpriteHeldDown()), TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Bellow"), new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 100), BaseGame.mouseInput.mouseRightPressed);
                }
                else
                {
                    UI_Helpers.DrawControlIndicator(game, "RT", TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_Bellow"), new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 100), CheckRightAction());
                }
            }

        }


        /// <summary>
        /// Five-row carousels centred on the selection, with indices wrapped by one list length.
        /// With SelectedOre 0 and 11 entries, the rows show indices 9, 10, 0, 1, 2. The selected
        /// row is taller: 128 px for ore, 96 px for moulds.
        /// </summary>
        private void DrawMouldAndOreLists(BaseGame game, Point offset)
        {

            int currentYpos = GetOreListStartPosition();
            Rectangle drawSpot = new Rectangle(130, 0, 360, 64);
            Rectangle drawSpotMould = new Rectangle(880, 0, 288, 64);
            int iconHeight = 20;
            int iconWidth = 32;
            int iconOffset = iconWidth / 2 - iconHeight / 2;

            drawSpot.X = BaseGame.GameWindowRect.Width / 4 - drawSpot.Width / 2 + offset.X;
            mouseOverOre = -1;
            mouseOverMould = -1;
            for (int h = 0; h < 5; h++)
            {
                int currentIdx = h + SelectedOre - 2;
                if (currentIdx < 0)
                    currentIdx += OreList.Count;
                else if (currentIdx >= OreList.Count)
                    currentIdx -= OreList.Count;

                drawSpot.Y = currentYpos;
                drawSpot.Height = currentIdx == SelectedOre ? 128 : 64;

                // While picking a mould, only the selected ore row is drawn, but the skipped rows
                // still take their space.
                if (currentState == CraftingState.SELECT_MOULD && currentIdx != SelectedOre)
                {
                    currentYpos += drawSpot.Height + 5;
                    continue;
                }

                UI_TileBox bgpos = new UI_TileBox(drawSpot, currentIdx == SelectedOre ? GameStatePlayGame.HiGreenTileBoxSource : GameStatePlayGame.GreenTileBoxSource);
                bgpos.Draw(game);

                if (OreList[currentIdx].OreID != UNKNOWN_ORE)
                {
                    if (currentIdx != SelectedOre)
                    {
                        game.DrawStyledString(OreList[currentIdx].Count + "x", new Vector2(drawSpot.X + 26, drawSpot.Center.Y - 12), TextStyleEnum.TITTLE_SELECTED, GUI.TextAlignment.LEFT);
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(OreList[currentIdx].spriteIdx), new Rectangle(drawSpot.X + 54, drawSpot.Center.Y - iconSize.Y / 2, iconSize.X, iconSize.Y), Color.White);
                        game.DrawStyledString(LootManager.FullItemLookup[OreList[currentIdx].OreID].Name, new Vector2(drawSpot.X + 64 + iconSize.X, drawSpot.Center.Y - 12), TextStyleEnum.TITTLE_SELECTED, GUI.TextAlignment.LEFT);
                    }
                    else
                    {
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(OreList[currentIdx].spriteIdx), new Rectangle(drawSpot.X + 54, drawSpot.Y + 10, iconSize.X, iconSize.Y), Color.White);
                        game.DrawStyledString(LootManager.FullItemLookup[OreList[currentIdx].OreID].Name, new Vector2(drawSpot.X + 64 + iconSize.X, drawSpot.Y + 24), TextStyleEnum.TITTLE_SELECTED, GUI.TextAlignment.LEFT);
                        int offsetXLoc = drawSpot.X + 40;
                        // Star icons 1 to 5 with the ore's count at each rating; the currently
                        // selected quality uses the highlight style.
                        for (int i = 1; i <= 5; i++)
                        {
                            UI_Helpers.DrawSprite(game, 4162, new Point(offsetXLoc + i * 40, drawSpot.Center.Y - 15));

                            game.DrawStyledString(OreList[currentIdx].GetRatingCount(i).ToString(), new Vector2(offsetXLoc + 15 + i * 40, drawSpot.Bottom - 35), selectedOreQuality == i ? TextStyleEnum.TITTLE_SELECTED_MONEY : TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.LEFT);
                        }
                    }
                }
                else
                {
                    game.DrawStyledString(UNKNOWN_ITEM, new Vector2(drawSpot.X + 64 + iconSize.X, drawSpot.Center.Y - 12), TextStyleEnum.TITTLE_SELECTED, GUI.TextAlignment.LEFT);
                }

                if (drawSpot.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    mouseOverOre = currentIdx;
                }

                currentYpos += drawSpot.Height + 5;

            }

            // Warns when the shop is not player-owned and the player has none of this ore at the
            // chosen quality. In that case SwitchToCool takes shop stock and lowers the payout.
            if (!associatedShop.IsPlayerOwned() && _parent.Inventory.GetItemIDCountAtRating(OreList[SelectedOre].OreID, selectedOreQuality) == 0)
            {
                UI_Helpers.DrawWordsInFittedBox(game, "Using Ore from the store.  Money for crafting will be lowered.", new Point(BaseGame.GameWindowWidth / 2, 110), TextStyleEnum.TITTLE_BAD, GameStatePlayGame.HiLightGreenTileBoxSource, 290, 55);

            }

            if (currentState == CraftingState.SELECT_ORE)
            {
                return;
            }

            drawSpotMould.X = BaseGame.GameWindowRect.Width / 4 * 3 - drawSpotMould.Width / 2 + offset.X;
            currentYpos = listStart;
            for (int h = 0; h < 5; h++)
            {

                int currentIdx = h + SelectedMould - 2;
                if (currentIdx < 0)
                    currentIdx += MouldList.Count;
                else if (currentIdx >= MouldList.Count)
                    currentIdx -= MouldList.Count;
                drawSpotMould.Y = currentYpos;
                drawSpotMould.Height = currentIdx == SelectedMould ? 96 : 64;
                UI_TileBox bgposmould = new UI_TileBox(drawSpotMould, currentIdx == SelectedMould ? GameStatePlayGame.HiGreenTileBoxSource : GameStatePlayGame.GreenTileBoxSource);
                bgposmould.Draw(game);

                // Placeholder moulds show their "???" name without an icon.
                if (MouldList[currentIdx].Name != UNKNOWN_ITEM)
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(MouldList[currentIdx].spriteIdx), new Rectangle(drawSpotMould.X + 54, drawSpotMould.Center.Y - iconSize.Y / 2, iconSize.X, iconSize.Y), Color.White);


                game.DrawStyledString(MouldList[currentIdx].Name, new Vector2(drawSpotMould.X + 65 + iconSize.X, drawSpotMould.Center.Y - 12), TextStyleEnum.PARAGRAPH, GUI.TextAlignment.LEFT);
                if (drawSpotMould.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    mouseOverMould = currentIdx;
                }
                currentYpos += drawSpotMould.Height + 5;
            }
        }

        /// <summary>
        /// Picks the cooling sword frame in the sheet. Levels 0 to 7 step 90 px right along the
        /// first row, and levels 8 and up restart 223 px lower, with the twist frame adding −34 +
        /// 29 × frame. Level 9 with frame 1 gives X = 34 + 90 − 5 = 119 and Y = 223.
        /// </summary>
        private Point GetCoolingSwordLocation(Point location, int convertCoolLevel)
        {
            if (convertCoolLevel < 8)
            {
                return new Point(location.X + convertCoolLevel * 90 + (-34 + twistSwordFrame * 29), location.Y);
            }
            return new Point(location.X + (convertCoolLevel - 8) * 90 + (-34 + twistSwordFrame * 29), location.Y + 223);
        }

        /// <summary>
        /// Heating version: frames step 90 px upward from the given Y, and levels 8 and up move 223
        /// px right. Level 2 with twist frame 0 gives Y = 659 − 180 − 29 = 450.
        /// </summary>
        private Point GetHeatingSwordLocation(Point location, int HeatLevel)
        {
            if (HeatLevel < 8)
            {
                return new Point(location.X, location.Y - HeatLevel * 90 + (-29 + twistSwordFrame * 29));
            }
            return new Point(location.X + 223, location.Y - (HeatLevel - 8) * 90 + (-29 + twistSwordFrame * 29));
        }

        /// <summary>
        /// Labels are centred, with flexibility on the upper line and durability 30 px below it.
        /// Values sit 145 px to the right in the given styles.
        /// </summary>
        private void DrawDurabilityAndFlexibility(BaseGame game, TextStyleEnum durabilityColor, TextStyleEnum flexColor)
        {
            int verticalOffset = BaseGame.GameWindowHeight / 4;
            Point screenCenter = BaseGame.GameWindowRect.Center;
            game.DrawStyledString("Durability ", new Vector2(screenCenter.X, screenCenter.Y + verticalOffset + 30), TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.MID, GlobalFonts.HeadingsFont);
            game.DrawStyledString("Flexibility ", new Vector2(screenCenter.X, screenCenter.Y + verticalOffset), TextStyleEnum.STATS_LIST_TEXT, GUI.TextAlignment.MID, GlobalFonts.HeadingsFont);
            int valueOffset = 145;
            if (currentlyWorkingOn != null)
            {
                game.DrawStyledString(currentlyWorkingOn.durability.ToString(), new Vector2(screenCenter.X + valueOffset, screenCenter.Y + verticalOffset + 30), durabilityColor, GUI.TextAlignment.MID, GlobalFonts.HeadingsFont);
                game.DrawStyledString(currentlyWorkingOn.flexibility.ToString(), new Vector2(screenCenter.X + valueOffset, screenCenter.Y + verticalOffset), flexColor, GUI.TextAlignment.MID, GlobalFonts.HeadingsFont);
            }
        }

        /// <summary>
        /// Updates, prunes and draws in one pass. After RemoveAt the index steps back so the next
        /// particle is not skipped.
        /// </summary>
        private void DrawFakeParticles(BaseGame game)
        {
            for (int i = 0; i < fakeParticles.Count; i++)
            {
                fakeParticles[i].Update();
                if (fakeParticles[i].Finished)
                {
                    fakeParticles.RemoveAt(i);
                    i--;
                }
                else
                {
                    fakeParticles[i].Draw(game);
                }
            }
        }

        /// <summary>
        /// The order of checks sets priority. An open tutorial or quit dialog takes all input and
        /// returns, then the transition advances, then exit, then Hang On, then the current stage's
        /// own update.
        /// </summary>
        internal override void Update()
        {
            CommonUpdate();
            if (TutorialText != "")
            {
                if ((mouseOverTutorialClose && GameStatePlayGame.IsPrimaryMouseButtonClicked()) || BaseGame.WasKeyPressed(Keys.Escape) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP))
                {
                    ClearTutorialText();
                }
                return;
            }


            if(ConfirmLosingProgress)
            {
                // If both answers arrive in the same frame, Yes wins because it is checked second.
                if(BaseGame.WasButtonPressed(Buttons.Back) || BaseGame.WasKeyPressed(Keys.Escape) || BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.N) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && inNoBox))
                {
                    ConfirmLosingProgress = false;
                }
                if (BaseGame.WasButtonPressed(Buttons.A) || BaseGame.WasKeyPressed(Keys.Y) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && inYesBox))
                {
                    Finished = true;
                }
                return;
            }
            UpdateCameraPosition();

            // Transition only advances while a piece is being worked on and the result screen is
            // not up. At 2 per update, the furnace switches after 50 updates and the other stages
            // after 75.
            if (currentState != CraftingState.STORE && currentlyWorkingOn != null)
            {
                if (MoveToNextStage)
                {
                    Transition += 2;

                    if ((currentState == CraftingState.FURNACE && Transition == 100) || Transition == 150)
                    {
                        if (currentState == CraftingState.FURNACE)
                        {
                            // Before the tutorial is complete, each switch queues the next stage's
                            // tutorial text. It shows at the start of that stage.
                            if (!GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
                            {
                                TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial2");
                            }
                            SwitchToCool();
                        }
                        else if (currentState == CraftingState.COOL)
                        {
                            if (!GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
                            {
                                TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial3");
                            }
                            SwitchToHeat();
                        }
                        else if (currentState == CraftingState.HEAT)
                        {
                            if (!GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
                            {
                                TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial4");
                            }
                            SwitchToAnvil();
                        }
                        else if (currentState == CraftingState.ANVIL)
                        {
                            SwitchToGrind();
                        }
                        else if (currentState == CraftingState.GRIND)
                        {
                            SwitchToStore();
                        }

                        // Cleared after the switch so the new stage starts with no slide offset.
                        MoveToNextStage = false;
                        Transition = 0;
                    }

                }
            }
            // Back, Escape or B asks for confirmation mid-craft, steps back from mould to ore
            // selection, and otherwise closes the screen. The result and recycle screens are
            // excluded by CanExit.
            if (CanExit())
            {
                if (BaseGame.WasButtonPressed(Buttons.Back) || BaseGame.WasKeyPressed(Keys.Escape) || BaseGame.WasButtonPressed(Buttons.B))
                {
                    if((currentState == CraftingState.FURNACE) || (currentState == CraftingState.COOL) || (currentState == CraftingState.HEAT) || (currentState == CraftingState.ANVIL) || (currentState == CraftingState.GRIND))
                    {
                        ConfirmLosingProgress = true;
                    }
                    else if(currentState == CraftingState.SELECT_MOULD)
                    {
                        currentState = CraftingState.SELECT_ORE;
                    }
                    else
                    {
                        Finished = true;
                    }
                    
                }
            }
            // The Hang On cooldown only runs in player-owned shops. While it is counting, Y is
            // ignored.
            if (associatedShop.IsPlayerOwned())
            {
                if (hangOnCD == 0)
                {
                    if ((BaseGame.WasButtonPressed(Buttons.Y) || BaseGame.WasKeyPressed(Keys.Y)) && associatedShop.HasCustomerWaiting())
                    {
                        hangOnCD = HANG_ON_COOLDOWN;
                         associatedShop.PingCustomersToHangOn();
                    }
                }
                else
                {
                    hangOnCD--;
                }
            }

            switch (currentState)
            {
                case CraftingState.SELECT_ORE:
                case CraftingState.SELECT_MOULD:
                    SelectUpdate();
                    break;
                case CraftingState.FURNACE:
                    FurnaceUpdate();
                    break;
                case CraftingState.COOL:
                    CoolUpdate();
                    break;
                case CraftingState.HEAT:
                    HeatUpdate();
                    break;
                case CraftingState.ANVIL:
                    AnvilUpdate();
                    break;
                case CraftingState.GRIND:
                    grindstone.Update();
                    if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP))
                    {
                        TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial5");
                    }
                    // The grindstone reports when it is done; from then on the normal transition
                    // takes the piece to the result screen.
                    if (grindstone.Finished)
                    {
                        MoveToNextStage = true;
                    }
                    break;
                case CraftingState.STORE:
                    // A click on any destination box confirms through PressedA, which acts on
                    // resultChoice. Hovering in DrawResult set that choice when the mouse moved.
                    if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                    {
                        if(mouseOverSendToOrder || mouseOverRecycle || mouseOverSendToShelf || mouseOverReplace)
                        {
                            PressedA();
                        }
                    }
                    if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP))
                    {
                        TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorialStore");
                    }
                    break;
                case CraftingState.RECYCLE:
                    recycleScreen.Update();
                    // ABORT goes back to the result screen so another destination can be chosen.
                    // SUCCESS gives the player the raw material for the result and rebuilds the
                    // lists. Any resolved outcome other than ABORT then returns to ore selection.
                    if (recycleScreen.recycleSuccess != UI_BlacksmithRecycle.RecycleResult.NOT_RESOLVED)
                    {
                        if (recycleScreen.recycleSuccess == UI_BlacksmithRecycle.RecycleResult.ABORT)
                        {
                            currentState = CraftingState.STORE;
                            return;
                        }
                        else if(recycleScreen.recycleSuccess == UI_BlacksmithRecycle.RecycleResult.SUCCESS)
                        {
                            GameStatePlayGame.player.StoreObject(CustomerOrder.GetRawMaterialInstance(result.UniqueID));
                            RefreshCraftableLists();
                        }
                        HandleReturnToFurnace();
                    }

                    break;

            }

        }

        /// <summary>
        /// The player may not leave from the result or recycle screens; those screens have their
        /// own ways out.
        /// </summary>
        private bool CanExit()
        {
            return currentState != CraftingState.STORE && currentState != CraftingState.RECYCLE;
        }

        /// <summary>
        /// The early return keeps a repeated call from resetting strikes already made. The hammer
        /// restarts at the left bound with no targets hammered, and the player and camera move to
        /// the anvil spot. It needs currentlyWorkingOn set.
        /// </summary>
        internal void SwitchToAnvil()
        {
            if (currentState == CraftingState.ANVIL)
            {
                return;
            }
            sound.Volume = 0.2f;
            fakeParticles.Clear();
            movingHammer.X = minHammerX;
            movingHammer.Y = 390;
            currentlyWorkingOn.HammeredTargets = 0;
            currentState = CraftingState.ANVIL;
            GameStatePlayGame.player.MovementComp.SetPosition(GetAnvilPlayerPos(associatedShop));
            GameStatePlayGame.player.MovementComp.FacingDirection = new Vector2(0, 1);
            UpdateCameraPosition();
        }

        internal void SwitchToGrind()
        {
            // A durability rating of 0 counts as broken: the piece is discarded with a banner and
            // the screen returns to selection. Otherwise the piece is ground if it needs
            // sharpening, or goes straight to the result.
            if(balancing.GetDurabilityRating(currentlyWorkingOn.OreID, currentlyWorkingOn.durability) == 0)
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_ItemBroken"), TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_ItemBrokenDesc"), 2);
                HandleReturnToFurnace();
            }
            else if (currentlyWorkingOn.NeedsSharpening())
            {
                currentState = CraftingState.GRIND;
                grindstone.SetupForGrindingInCrafting(balancing.GetGrindingSpeed(currentlyWorkingOn.OreID));
                GameStatePlayGame.player.MovementComp.SetPosition(GetGrindPlayerPos(associatedShop));
                GameStatePlayGame.player.MovementComp.FacingDirection = new Vector2(0, 1);
                UpdateCameraPosition();
                if (!GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
                {
                    TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial5");
                }
            }
            else
            {
                SwitchToStore();
            }
        }

        /// <summary>
        /// Flexibility is zeroed so that only this heat attempt sets it, and the gauge is reset
        /// from the ore's optimum and speed.
        /// </summary>
        internal void SwitchToHeat()
        {
            if(currentlyWorkingOn != null)
            {
                currentlyWorkingOn.flexibility = 0;
                easingHot.Reset(balancing.GetOptimimumHeatPoint(currentlyWorkingOn.OreID), balancing.GetHeatingSpeed(currentlyWorkingOn.OreID));
            }

            AppliedHeat = false;
            currentState = CraftingState.HEAT;
            GameStatePlayGame.player.MovementComp.SetPosition(GetHeatPlayerPos(associatedShop));
            GameStatePlayGame.player.MovementComp.FacingDirection = new Vector2(0, -1);
            UpdateCameraPosition();
        }

        /// <summary>
        /// This is where ore is consumed, so the early return keeps a repeated call from taking a
        /// second unit.
        /// </summary>
        internal void SwitchToCool()
        {
            if (currentState == CraftingState.COOL)
            {
                return;
            }
            CooledMould = false;
            currentCoolLevel = 0;
            currentState = CraftingState.COOL;
            if (currentlyWorkingOn != null)
            {
                // In an owned shop, shop stock at the chosen quality is used first and the
                // inventory only if stock runs out. A non-owner uses their own ore free of
                // deduction, or shop stock whose order cost is later taken off the payout.
                if (associatedShop.IsPlayerOwned())
                {
                    if(!associatedShop.UseOneStockItem(currentlyWorkingOn.OreID, selectedOreQuality))
                    {
                        _parent.Inventory.RemoveOneItemOfIDAtRating(currentlyWorkingOn.OreID, selectedOreQuality);
                    }
                }
                else if (_parent.Inventory.GetItemIDCountAtRating(currentlyWorkingOn.OreID, selectedOreQuality) > 0)
                {
                    _parent.Inventory.RemoveOneItemOfIDAtRating(currentlyWorkingOn.OreID, selectedOreQuality);
                    usedStockItemCost = 0;
                }
                else
                {
                    associatedShop.UseOneStockItem(currentlyWorkingOn.OreID, selectedOreQuality);
                    usedStockItemCost = LootManager.FullItemLookup[currentlyWorkingOn.OreID].GetOrderCostBasedOnRating(selectedOreQuality);
                }
                // Lists are rebuilt so counts reflect the consumed unit before the cooling gauge
                // is reset for this ore.
                RefreshCraftableLists();
                easingCool.Reset(balancing.GetOptimimumCoolPoint(currentlyWorkingOn.OreID), balancing.GetCoolingSpeed(currentlyWorkingOn.OreID));
            }
            GameStatePlayGame.player.MovementComp.SetPosition(GetCoolPlayerPos(associatedShop));
            GameStatePlayGame.player.MovementComp.FacingDirection = new Vector2(-1, 0);
            UpdateCameraPosition();
        }

        /// <summary>
        /// Order matters: the recipe result and RatingScreen are built from durability and
        /// grindstone sharpness, and the star rating is copied onto the result before StoreItem
        /// uses it. Reaching here also marks the tutorial complete.
        /// </summary>
        private void SwitchToStore()
        {
            currentState = CraftingState.STORE;
            grindstone.CleanupSounds();
            GameStatePlayGame.player.eventsController.Add(EventType.CRAFTED_AT_BS);
            result = RecipeManager.CheckForMix(new List<int> { currentlyWorkingOn.OreID, currentlyWorkingOn.MouldID });
            rating = new RatingScreen(balancing, currentlyWorkingOn, result);
            rating.SetValues(currentlyWorkingOn.durability, balancing.GetMaxDurability(currentlyWorkingOn.OreID), grindstone.Sharpness, balancing.MAX_SHARPNESS, currentlyWorkingOn.NeedsSharpening());
            result.StarRating = rating.overallStarRating.rating;
            StoreItem();
            GameStatePlayGame.player.MovementComp.SetPosition(GetStorePlayerPos(associatedShop));

            GameStatePlayGame.player.MovementComp.FacingDirection = new Vector2(1, 0);
            UpdateCameraPosition();
            if (!GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
            {
                GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted = true;
                TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial6");
            }
        }



        /// <summary>
        /// The offset is a fixed world point minus the player's centre, which centres the camera on
        /// that point wherever the player stands. The point is chosen by LevelID, with a fallback
        /// for any other level.
        /// </summary>
        private void UpdateCameraPosition()
        {
            Point shopLoc;
            if(associatedShop.LevelID == 2)
            {
                shopLoc = new Point(6023, 2062);
            }
            else if(associatedShop.LevelID == 27)
            {
                shopLoc = new Point(5837, 3035);
            }
            else
            {
                shopLoc = new Point(3958, 3832);
            }
            GameStatePlayGame.player.MovementComp.CameraOffset = shopLoc - GameStatePlayGame.player.MovementComp.Location.Center;
            GameStatePlayGame.player.MovementComp.UpdateCameraPosition();
                
        }

        /// <summary>
        /// Fixed world positions per level for each work spot, chosen by LevelID with a fallback.
        /// They are static so they can be called without a crafting screen instance.
        /// </summary>
        internal static Point GetAnvilPlayerPos(Shop associatedShop)
        {
            if (associatedShop.LevelID == 2)
            {
                return new Point(5970, 2096);
            }
            else if (associatedShop.LevelID == 27)
            {
                return new Point(5768, 3094);
            }
            else
            {
                return new Point(3864, 3879);
            }
        }

        internal static Point GetFurnacePlayerPos(Shop associatedShop)         
        {
            if (associatedShop.LevelID == 2)
            {
                return new Point(5981, 1995);
            }
            else if (associatedShop.LevelID == 27)
            {
                return new Point(5786, 2997);
            }
            else
            {
                return new Point(3996, 3854);
            }
        }

        internal static Point GetGrindPlayerPos(Shop associatedShop)
        {
            if (associatedShop.LevelID == 2)
            {
                return new Point(5859, 2130);
            }
            else if (associatedShop.LevelID == 27)
            {
                return new Point(5670, 3135);
            }
            else
            {
                return new Point(3793, 4030);
            }
        }

        internal static Point GetStorePlayerPos(Shop associatedShop)
        {
            if (associatedShop.LevelID == 2)
            {
                return new Point(5981, 1995);
            }
            else if (associatedShop.LevelID == 27)
            {
                return new Point(5734, 2961);
            }
            else
            {
                return new Point(3987, 3831);
            }
        }

        internal static Point GetHeatPlayerPos(Shop associatedShop)
        {
            if (associatedShop.LevelID == 2)
            {
                return new Point(5964, 1856);
            }
            else if (associatedShop.LevelID == 27)
            {
                return new Point(5774, 2859);
            }
            else
            {
                return new Point(3903, 3620);
            }
        }

        internal static Point GetCoolPlayerPos(Shop associatedShop)
        {
            if (associatedShop.LevelID == 2)
            {
                return new Point(5886, 1994);
            }
            else if (associatedShop.LevelID == 27)
            {
                return new Point(5686, 2982);
            }
            else
            {
                return new Point(3846, 3766);
            }
        }

        /// <summary>
        /// Moves the player and camera to the furnace spot. Fill and furnace progress are not reset
        /// here; ResetProgress handles that.
        /// </summary>
        private void SwitchToFurnace()
        {
            currentState = CraftingState.FURNACE;
            GameStatePlayGame.player.MovementComp.SetPosition(GetFurnacePlayerPos(associatedShop));
            GameStatePlayGame.player.MovementComp.FacingDirection = new Vector2(1, 0);
            UpdateCameraPosition();
        }

        /// <summary>
        /// A missing shop or recipe only shows a banner, and a missing recipe returns before the
        /// lists are rebuilt. A zero-star item is reported broken and not given to anyone. A
        /// non-owner receives the item now, while an owner's item waits for PressedA.
        /// </summary>
        private void StoreItem()
        {
            if (associatedShop != null)
            {
                if (result == null)
                {
                    BaseGame.AddBanner("Not managed to make item from " + currentlyWorkingOn.OreID + " and " + currentlyWorkingOn.MouldID, Color.Red);
                    return;
                }
                result.StarRating = rating.overallStarRating.rating;
                if (result.StarRating == 0)
                {
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_ItemBroken"), TextManager.GiveMeTextFromSingleLineGroup("Blacksmith_ItemBrokenDesc"), 2);
                }
                else if (!GameStatePlayGame.player.DoesPlayerOwnShop(associatedShop.HomeID))
                {
                    GameStatePlayGame.player.SilentPickup(result);
                }
                
            }
            else
            {
                BaseGame.AddBanner("No shop found to store item for", Color.Red);
            }
            RefreshCraftableLists();
        }

        /// <summary>
        /// Apprentice payout is the balancing value minus any shop stock ore used. For example, 40
        /// − 12 = 28.
        /// </summary>
        private int GetApprenticeMoneyForItemRating(PickupableObject result)
        {
            return balancing.GetMoneyForItem(result) - usedStockItemCost;
        }

        private int GetMoneyForItemRating(PickupableObject result)
        {
            return balancing.GetMoneyForItem(result);
        }



        /// <summary>
        /// Selection input. X toggles the orders panel, and the scroll wheel goes through PressUp
        /// and PressDown. While the panel is open, no other input is handled.
        /// </summary>
        private void SelectUpdate()
        {
            if(GameStatePlayGame.saveData.PlayerData.ShopsOwned.Contains(associatedShop.HomeID) && HasOrders())
            { 
                if (BaseGame.WasButtonPressed(Buttons.X) || BaseGame.WasKeyPressed(Keys.X) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverOrders))
                {
                    DisplayingOrders = !DisplayingOrders;
                    // FillMouldPercent is cleared whenever the orders panel is toggled.
                    FillMouldPercent = 0;
                }
            }
            // A negative wheel difference moves down the list, a positive one moves up.
            if(BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                PressDown();
            }
            else if(BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                PressUp();
            }
            if (DisplayingOrders)
            {
                return;
            }

            if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                if (mouseOverRecycle)
                {
                    PressA();
                    return;
                }
                else if (mouseOverCancel)
                {
                    if (currentState == CraftingState.SELECT_MOULD)
                    {
                        currentState = CraftingState.SELECT_ORE;
                    }
                    else
                    {
                        Finished = true;
                    }
                    return;
                }
                else if (mouseOverOre != -1)
                {
                    // A click picks the row directly, without checking which qualities the ore
                    // has; arrow keys call FindValidOreQualityIfPossible instead.
                    SelectedOre = mouseOverOre;
                }
                else if (mouseOverMould != -1)
                {
                    SelectedMould = mouseOverMould;
                }
            }
            else if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP))
            {
                TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial1");
            }

        }
        
        /// <summary>
        /// Set to 30 by a press. It counts down once per furnace update and drives a bellows cycle
        /// that goes out over four frames and back.
        /// </summary>
        int bellowProgress = 0;

        private void FurnaceUpdate()
        {
            if(bellowProgress > 0)
            {
                bellowProgress--;
            }
            if(bellowProgress > 25)
            {
                BELLOW_SPRITE = 4651;
            }
            else if(bellowProgress > 20)
            {
                BELLOW_SPRITE = 4650;
            }
            else if (bellowProgress > 16)
            {
                BELLOW_SPRITE = 4649;
            }
            else if (bellowProgress > 12)
            {
                BELLOW_SPRITE = 4648;
            }
            else if (bellowProgress > 8)
            {
                BELLOW_SPRITE = 4649;
            }
            else if (bellowProgress > 4)
            {
                BELLOW_SPRITE = 4650;
            }
            else
            {
                BELLOW_SPRITE = 4651;
            }
            // While held and not yet full, fill rises by furnacespeed per update. A new press
            // starts the bellows if they are idle, and a press after filling began raises the
            // speed by one up to 3, or straight to 3 after the tutorial.
            if (CheckRightAction() && FillMouldPercent < 100)
            {

                if(RightActionJustDown() && bellowProgress == 0)
                {
                    bellowProgress = 30;
                }

                if (RightActionJustDown() && FillMouldPercent > 0)
                {
                    if (GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
                    {
                        furnacespeed = 3;
                    }
                    else
                    {
                        furnacespeed++;
                    }
                    if (furnacespeed > 3)
                    {
                        furnacespeed = 3;
                    }
                }

                FillMouldPercent += furnacespeed;
                // The accept sound plays only when fill equals exactly 1 after adding the speed,
                // and not while the orders prompt is hovered.
                if (FillMouldPercent == 1 && !mouseOverOrders)
                {
                    SoundManager.Play("UI_Accept");
                }
            }
            else
            {
                if (FillMouldPercent < 100 && FillMouldPercent > 0)
                {
                    FillMouldPercent--;
                }
                // Once fill reaches 100, FurnaceCount advances whether or not the input is held,
                // because the held branch requires fill below 100. At speed 3 it reaches 250 after
                // 84 updates.
                if (FillMouldPercent >= 100)
                {
                    FurnaceCount += furnacespeed;
                    if (FurnaceCount >= FURNACE_ANIM_FINISHED)
                    {
                        MoveToNextStage = true;
                    }
                }
                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP))
                {
                    TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial2");
                }
            }
        }

        /// <summary>
        /// Looks the shop up in the save data by HomeID on every call.
        /// </summary>
        private bool HasOrders()
        {
            Shop theShop = GameStatePlayGame.saveData.GetShopForHomeID(associatedShop.HomeID);
            return theShop.CustomerOrders.Count > 0;

        }
        private bool CanMakeItem()
        {
            // Requires both indices in range and neither entry to be a placeholder. The Vorpal
            // Sword mould is only allowed with one specific ore ID.
            return MouldList.Count > 0 && SelectedMould > -1 && MouldList.Count > SelectedMould && SelectedOre > -1 && OreList.Count > 0 && OreList.Count > SelectedOre && MouldList[SelectedMould].Name != UNKNOWN_ITEM && OreList[SelectedOre].OreID != UNKNOWN_ORE && ((MouldList[SelectedMould].IsItemID(ItemLookup.Vorpal_Sword_Mould)) == false || (MouldList[SelectedMould].IsItemID(ItemLookup.Vorpal_Sword_Mould) && OreList[SelectedOre].OreID == 1168));

        }
        /// <summary>
        /// The gauge target drifts while cooling is not finished. Holding raises the level and
        /// advances the gauge. The first release after at least one level scores durability from
        /// DifferenceFromOptimum, starts the transition and shows a rating word.
        /// </summary>
        private void CoolUpdate()
        {
            if (currentlyWorkingOn == null)
                return;

            if (!CooledMould)
            {
                easingCool.AdjustForMovingTarget(balancing.GetHeatCoolMovingSpeed(currentlyWorkingOn.OreID));
            }
            if (!CooledMould && CheckRightAction())
            {
                // The water sound plays on the first held update only.
                if (currentCoolLevel == 0)
                {
                    SoundManager.PlaySound("CoolingInWater");
                }
                currentCoolLevel++;
                easingCool.Update(true);

            }
            else if (!CooledMould && currentCoolLevel > 0)
            {
                CooledMould = true;
                MoveToNextStage = true;
                currentlyWorkingOn.durability = balancing.GetDurabilityFromCooling(currentlyWorkingOn.OreID, easingCool.DifferenceFromOptimum);

                int differenceRating = balancing.GetRatingForCooling(currentlyWorkingOn.OreID, easingCool.DifferenceFromOptimum);
                Vector2 textLoc = UIPositionManager.BS_EasingCold.OnScreenPosition.ToVector2() + new Vector2(100);
                // Rating 5 shows Perfect, 3 or 4 shows Good, 2 shows Ok, and anything lower shows
                // Bad.
                if (differenceRating == 5)
                {
                    BaseGame.AddTempText("Perfect!", GetStyleForRating(5), textLoc, 2, GlobalFonts.HeadingsFont);
                }
                else if (differenceRating >= 3)
                {
                    BaseGame.AddTempText("Good!", GetStyleForRating(4), textLoc, 2);
                }
                else if (differenceRating >= 2)
                {
                    BaseGame.AddTempText("Ok", GetStyleForRating(3), textLoc, 2);
                }
                else
                {
                    BaseGame.AddTempText("Bad", GetStyleForRating(2), textLoc, 2);
                }


            }

            if(!CheckRightAction() && !CooledMould && GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP))
            {
                TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial2");
            }
        }

        /// <summary>
        /// Mirrors CoolUpdate, but uses MoveToNextStage as the done flag and AppliedHeat to ignore
        /// releases before heating began. The release sets flexibility from DifferenceFromOptimum.
        /// </summary>
        private void HeatUpdate()
        {
            if (currentlyWorkingOn == null)
                return;

            if (!MoveToNextStage)
            {
                easingHot.AdjustForMovingTarget(balancing.GetHeatCoolMovingSpeed(currentlyWorkingOn.OreID));
            }
            if (!MoveToNextStage && CheckRightAction())
            {
                if (!AppliedHeat)
                {
                    AppliedHeat = true;
                    // The loop runs to completion within this one call, so the volume is at 1 when
                    // heating starts.
                    while (sound.Volume < 1)
                    {
                        sound.Volume = Math.Min(1, sound.Volume + 0.01f);
                    }
                }
                easingHot.Update(true);

            }
            else if (AppliedHeat && !MoveToNextStage)
            {
                MoveToNextStage = true;


                int differenceRating = balancing.GetRatingForHeating(currentlyWorkingOn.OreID, easingHot.DifferenceFromOptimum);

                Vector2 textLoc = UIPositionManager.BS_EasingCold.OnScreenPosition.ToVector2() + new Vector2(100);
                if (differenceRating == 5)
                {
                    BaseGame.AddTempText("Perfect!", GetStyleForRating(5), textLoc, 2, GlobalFonts.HeadingsFont);
                }
                else if (differenceRating >= 3)
                {
                    BaseGame.AddTempText("Good!", GetStyleForRating(4), textLoc, 2);
                }
                else if (differenceRating >= 2)
                {
                    BaseGame.AddTempText("Ok", GetStyleForRating(3), textLoc, 2);
                }
                else
                {
                    BaseGame.AddTempText("Bad", GetStyleForRating(1), textLoc, 2);
                }

                currentlyWorkingOn.flexibility = balancing.GetFlexibilityFromHeating(currentlyWorkingOn.OreID, easingHot.DifferenceFromOptimum);
            }

            if(!CheckRightAction() && !AppliedHeat && GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP))
            {
                TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial3");
            }
        }

        /// <summary>
        /// Maps a 1 to 5 rating to a text style. Ratings 1 and 2 share the bad style, and other
        /// values use plain stats text.
        /// </summary>
        private static TextStyleEnum GetStyleForRating(int rating)
        {
            switch (rating)
            {
                case 1:
                    return TextStyleEnum.TITTLE_BAD;
                case 2:
                    return TextStyleEnum.TITTLE_BAD;
                case 3:
                    return TextStyleEnum.STATS_LIST_TEXT;
                case 4:
                    return TextStyleEnum.TITTLE_GOOD;
                case 5:
                    return TextStyleEnum.TITTLE_SELECTED_MONEY;
                default:
                    return TextStyleEnum.STATS_LIST_TEXT;
            }
        }

        /// <summary>
        /// Per update: targets move at the ore's anvil target speed if it is positive. The hammer
        /// moves while hits remain and it is not recoiling. New targets spawn, and the stage ends
        /// once enough targets are hammered and the hammer is back up.
        /// </summary>
        private void AnvilUpdate()
        {
            if (currentlyWorkingOn == null)
                return;

            for (int i = 0; i < anvilTargets.Count; i++)
            {
                float speed = balancing.GetAnvilTargetSpeed(currentlyWorkingOn.OreID);
                if (speed > 0)
                {
                    anvilTargets[i].MoveTarget(speed);
                }
            }

            if (currentlyWorkingOn.HammeredTargets < GetMaxTargetsToHammer() && HammerOffset == 0)
            {
                if (hammerForward)
                {
                    movingHammer.X += balancing.GetMoveSpeed(currentlyWorkingOn.OreID, currentlyWorkingOn.flexibility);
                }
                else
                {
                    movingHammer.X -= balancing.GetMoveSpeed(currentlyWorkingOn.OreID, currentlyWorkingOn.flexibility);
                }
            }

            // The direction flips only after the hammer has crossed a bound, so it can overshoot
            // by up to one step.
            if(movingHammer.X > maxHammerX)
            {
                hammerForward = false;
            }
            else if (movingHammer.X < minHammerX)
            {
                hammerForward = true;
            }

            // A new target spawns only if there is room and hammered plus live targets stay below
            // the requirement. With 6 required, 3 hammered and 2 live, 3 < 4 allows one more.
            if (anvilTargets.Count < balancing.MAX_ANVIL_TARGETS_AT_ONCE && currentlyWorkingOn != null && currentlyWorkingOn.HammeredTargets < GetMaxTargetsToHammer() - anvilTargets.Count)
            {
                AnvilTarget newTarg = new AnvilTarget { hits = balancing.GetHitSizeBasedOnFlexibility(currentlyWorkingOn.OreID, currentlyWorkingOn.flexibility) };
                newTarg.associatedSprite = GetAnvilSprite(newTarg.hits);
                newTarg.drawLoc = GetNewTargetPosition(newTarg.associatedSprite);
                anvilTargets.Add(newTarg);
            }

            if (currentlyWorkingOn.HammeredTargets == GetMaxTargetsToHammer() && HammerOffset == 0)
            {
                MoveToNextStage = true;
            }

            // Clicks in the bottom 80 px are not strikes, which leaves room for the control
            // prompts there.
            if (GameStatePlayGame.IsPrimaryMouseButtonJustPressed() && BaseGame.mouseInput.MousePosition.Y < BaseGame.GameWindowHeight - 80)
            {
                PressA();
            }

            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP))
            {
                TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial4");
            }
        }

        /// <summary>
        /// Sprite chosen by hits still needed. Random.Next has an exclusive upper bound, so each of
        /// the cases 1 to 3 picks among three sprites; other counts use one fixed sprite.
        /// </summary>
        private Sprite GetAnvilSprite(int hits)
        {
            switch (hits)
            {
                case 1:
                    return BaseGame.allSprites.sprites[BaseGame.randgenerator.Next(3422, 3425)];
                case 2:
                    return BaseGame.allSprites.sprites[BaseGame.randgenerator.Next(3419, 3422)];
                case 3:
                    return BaseGame.allSprites.sprites[BaseGame.randgenerator.Next(3415, 3418)];
                default:
                    return BaseGame.allSprites.sprites[3140];

            };
        }

        /// <summary>
        /// Ends the screen if the player is neither an apprentice nor the shop's owner, or has no
        /// ore entries. Progress is still reset, and state and result are cleared either way.
        /// </summary>
        private void HandleReturnToFurnace()
        {
            if((!GameStatePlayGame.saveData.PlayerData.BlacksmithApprentice && !GameStatePlayGame.saveData.PlayerData.ShopsOwned.Contains(associatedShop.HomeID)) || OreList.Count == 0)
            {
                Finished = true;
            }
            ResetProgress();
            currentState = CraftingState.SELECT_ORE;
            result = null;
        }

        /// <summary>
        /// "Held" test: any right trigger pressure or the primary mouse button held.
        /// </summary>
        private bool CheckRightAction()
        {
            return BaseGame.currentGamePadState.Triggers.Right > 0 || GameStatePlayGame.IsPrimaryMouseButtonPressed();
        }

        /// <summary>
        /// Press edge: the trigger going from zero to positive between frames, otherwise the
        /// primary mouse button having just been pressed.
        /// </summary>
        private bool RightActionJustDown()
        {
            if(BaseGame.currentGamePadState.Triggers.Right > 0 && BaseGame.oldGamePadState.Triggers.Right <= 0)
            {
                return true;
            }
            return GameStatePlayGame.IsPrimaryMouseButtonJustPressed();
        }



        /// <summary>
        /// Tries up to five random X positions in [minHammerX, maxHammerX − 20) and keeps one not
        /// inside an existing target on the hammer's centre line. After five failures it uses the
        /// last try anyway. Y places the target a quarter of its height above the hammer centre.
        /// </summary>
        private Rectangle GetNewTargetPosition(Sprite sprite)
        {
            Point spriteSize = sprite.sourceSize * new Point(2);
            int ranx = 0;
            for (int tries = 5; tries > 0; tries--)
            {
                ranx = BaseGame.randgenerator.Next(minHammerX, maxHammerX - 20);
                bool tooClose = false;
                for (int i = 0; i < anvilTargets.Count; i++)
                {
                    if (anvilTargets[i].drawLoc.Contains(ranx, movingHammer.Center.Y))
                    {
                        tooClose = true;
                        break;
                    }

                }
                if (!tooClose)
                    break;
            }

            return new Rectangle(ranx, movingHammer.Center.Y - spriteSize.Y / 4, spriteSize.X, spriteSize.Y);
        }

        /// <summary>
        /// Moves down with wrap-around. Changing ore also re-checks the chosen quality.
        /// </summary>
        private void DownFurnaceList()
        {
            if (currentState == CraftingState.SELECT_ORE)
            {
                SelectedOre++;
                if (SelectedOre >= OreList.Count)
                {
                    SelectedOre = 0;
                }
                FindValidOreQualityIfPossible();
            }
            else
            {
                SelectedMould++;
                if (SelectedMould >= MouldList.Count)
                {
                    SelectedMould = 0;
                }
            }
        }

        /// <summary>
        /// If the ore has none at the current quality, it tries the next rating up. An unchanged
        /// return is treated as nothing higher, and then it tries the next rating down.
        /// </summary>
        private void FindValidOreQualityIfPossible()
        {
            if (OreList[SelectedOre].GetRatingCount(selectedOreQuality) == 0)
            {
                int newrating = OreList[SelectedOre].GetNextRatingUp(selectedOreQuality);
                if (newrating != selectedOreQuality)
                {
                    selectedOreQuality = newrating;
                }
                else
                {
                    selectedOreQuality = OreList[SelectedOre].GetNextRatingDown(selectedOreQuality);
                }
            }
        }

        /// <summary>
        /// Moves up with wrap-around to the last entry; ore changes re-check the quality as in
        /// DownFurnaceList.
        /// </summary>
        private void UpFurnaceList()
        {
            if (currentState == CraftingState.SELECT_ORE)
            {
                SelectedOre--;
                if (SelectedOre < 0)
                {
                    SelectedOre = OreList.Count - 1;
                }
                FindValidOreQualityIfPossible();
            }
            else
            {
                SelectedMould--;
                if (SelectedMould < 0)
                {
                    SelectedMould = MouldList.Count - 1;
                }
            }
        }

        /// <summary>
        /// Per-use setup. It resolves the shop for the current map, rebuilds the lists, resets
        /// progress and binds keys. A first-time player gets tutorial text, and an apprentice with
        /// only placeholder moulds gets a Sickle mould added to the list only.
        /// </summary>
        public override bool InitForUse()
        {
            associatedShop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Blacksmith, GameStatePlayGame.GetCurrentMapID());

			orderOffset = 0;
            RefreshCraftableLists();
            ResetProgress();
            BindKeys();

            if (!GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
            {
                TutorialText = TextManager.GiveMeRandomTextFromGroup("BlacksmithApprenticeTutorial1");
            }
            else if(GameStatePlayGame.saveData.PlayerData.BlacksmithApprentice && OreList.Count > 0 && MouldList.All(m => m.Name == UNKNOWN_ITEM))
            {
                MouldList.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Sickle_Mould));
            }

            // The coal loop starts once and is kept while the screen is reused; Cleanup releases
            // it.
            if (OreList.Count > 0 && MouldList.Count > 0 && sound == null)
            {
                sound = SoundManager.PlayLoopingSound("SmithyCoals", 0.2f);
            }

            bool haveOreToUse = false;
            for(int i = 0; i < OreList.Count; i++)
            {
                if(OreList[i].OreID != UNKNOWN_ORE)
                {
                    haveOreToUse = true;
                }
            }

            bool haveMouldToUse = false;
            for(int i = 0; i < MouldList.Count; i++)
            {
                if(MouldList[i].Name != UNKNOWN_ITEM)
                {
                    haveMouldToUse = true;
                }
            }
            // Returns true only when at least one real ore and one real mould are listed.
            return haveOreToUse && haveMouldToUse;
        }

        /// <summary>
        /// Clears per-craft state so the next PressA in SELECT_MOULD builds a new FilledMould.
        /// OreList must already be filled and SelectedOre in range, because
        /// FindValidOreQualityIfPossible indexes it.
        /// </summary>
        private void ResetProgress()
        {
            FillMouldPercent = 0;
            Transition = 0;
            // furnacespeed becomes 3 once the tutorial is complete; otherwise it goes up by one on
            // each reset.
            if(GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted)
            {
                furnacespeed = 3;
            }
            else
            {
                furnacespeed++;
            }
            FurnaceCount = 0;
            CooledMould = false;
            AppliedHeat = false;
            ConfirmLosingProgress = false;
            DisplayingOrders = false;
            currentlyWorkingOn = null;
            currentCoolLevel = 0;
            anvilTargets.Clear();
            currentlyWorkingOn = null;
            FindValidOreQualityIfPossible();
            currentState = CraftingState.SELECT_ORE;
            resultChoice = ResultOption.STORE_SHELF;
        }

        /// <summary>
        /// Stops and disposes the coal sound, sets the camera offset back to zero, and removes
        /// every input action registered under ID 3 in BindKeys.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            if (sound != null)
            {
                sound.Stop();
                sound.Dispose();
                sound = null;
            }
            GameStatePlayGame.player.MovementComp.CameraOffset = Point.Zero;
            GameStatePlayGame.player.MovementComp.UpdateCameraPosition();
            BaseGame.inputManager.RemoveAllKeyActionsForID(3);
        }

        /// <summary>
        /// Every action uses ID 3 so Cleanup can remove them together. Accept and the A button are
        /// bound to both PressA, for selection and the anvil, and PressedA, for the result screen
        /// and tutorial.
        /// </summary>
        private void BindKeys()
        {
            GameStatePlayGame.keybindings.SetInputManagerAction(3, MappingLookup.UI_DOWN, KeyBindingType.DOWN, PressDown, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(3, MappingLookup.UI_UP, KeyBindingType.DOWN, PressUp, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(3, MappingLookup.UI_LEFT, KeyBindingType.DOWN, PressLeft, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(3, MappingLookup.UI_RIGHT, KeyBindingType.DOWN, PressRight, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(3, MappingLookup.UI_ACCEPT, KeyBindingType.JUST_DOWN, PressA, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(3, MappingLookup.UI_ACCEPT, KeyBindingType.JUST_DOWN, PressedA, 0.2);

            BaseGame.inputManager.AddKeyAction(new KeyBinding(3, StickDirection.DOWN, KeyBindingType.DOWN, 0.2), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(3, StickDirection.UP, KeyBindingType.DOWN, 0.2), PressUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(3, StickDirection.LEFT, KeyBindingType.DOWN, 0.2), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(3, StickDirection.RIGHT, KeyBindingType.DOWN, 0.2), PressRight);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(3, Buttons.RightShoulder, KeyBindingType.JUST_DOWN, 0.2), SwitchSection);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(3, Buttons.LeftShoulder, KeyBindingType.JUST_DOWN, 0.2), SwitchSection);
            // Tab is only claimed if no other action already uses it.
            if (BaseGame.inputManager.IsKeyUsed(Keys.Tab) == false)
            {
                BaseGame.inputManager.AddKeyAction(new KeyBinding(3, Keys.Tab, KeyBindingType.JUST_DOWN, 0.2), SwitchSection);
            }

            BaseGame.inputManager.AddKeyAction(new KeyBinding(3, Buttons.A, KeyBindingType.JUST_DOWN, 0.2), PressA);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(3, Buttons.A, KeyBindingType.JUST_DOWN, 0.2), PressedA);


        }

        public override bool ShouldPlayerAnimate()
        {
            return true;
        }

        /// <summary>
        /// While the tutorial is open, confirming only closes it when buttonDownOnUI is set. On the
        /// result screen an owner's choice is applied; a non-owner falls straight through to
        /// HandleReturnToFurnace.
        /// </summary>
        private void PressedA()
        {
            if (TutorialText != "")
            {
                if(buttonDownOnUI)
                {
                    ClearTutorialText();
                }
                return;
            }
            if (currentState == CraftingState.STORE)
            {
                if (associatedShop.IsPlayerOwned())
                {
                    // The progress report and any specialisation bonus copy happen before the
                    // destination is applied, whichever destination was chosen.
                    GameStatePlayGame.player.ptm.MadeBlacksmithItem(result);
                    if (CheckForAdditionalSpecialisationResult())
                    {
                        associatedShop.AddStock(Shop.StockType.Shelf, result.UniqueID, result.StarRating);
                        BaseGame.AddBanner("Specialisation crafted extra added to shelf");
                    }
                    if (resultChoice == ResultOption.STORE_ORDERS)
                    {
                        associatedShop.AddStock(Shop.StockType.Order, result.UniqueID, result.StarRating);
                    }
                    else if (resultChoice == ResultOption.STORE_SHELF)
                    {
                        associatedShop.AddStock(Shop.StockType.Shelf, result.UniqueID, result.StarRating);
                    }
                    else if (resultChoice == ResultOption.RECYCLE)
                    {
                        // Recycle hands the item to the recycle sub-screen and returns, leaving
                        // the result in place in case that screen aborts.
                        recycleScreen.Init(result);
                        currentState = CraftingState.RECYCLE;
                        return;
                    }
                    else if(resultChoice == ResultOption.REPLACE)
                    {
                        // Replace gives the crafted item to the player. If a lower-rated copy
                        // remains (non-zero lowest rating), the screen stays on the result showing
                        // that rating with Shelf selected, so the next confirm shelves it.
                        GameStatePlayGame.player.SilentPickup(result);
                        int lowest = GameStatePlayGame.player.Inventory.GetLowestRatingOfItem(result.UniqueID);
                        if(lowest != 0)
                        {
                            result.StarRating = lowest;
                            resultChoice = ResultOption.STORE_SHELF;
                            rating.DebugRatingSet(lowest);
                            return;
                        }
                    }
                }
                HandleReturnToFurnace();
            }
        } 

        /// <summary>
        /// Grants an extra shelf copy when a shop specialisation and its perk are active, the mould
        /// repeats the previous craft and is in the matching category, and the ore family matches.
        /// Level-1 perks cover non-fae ores and level-2 perks cover fae ores.
        /// </summary>
        private bool CheckForAdditionalSpecialisationResult()
        {
            bool createdAdditionalResult = false;
            if(GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.WeaponsStore) && GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Weapons_MuscleMemory01) && LastCraftedMouldType == currentlyWorkingOn.MouldID && IsWeaponMould((ItemLookup)LastCraftedMouldType) && IsQuillOre((ItemLookup)currentlyWorkingOn.OreID))
            {
                createdAdditionalResult = true;
            }
            else if(GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.WeaponsStore) && GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Weapons_MuscleMemory02) && LastCraftedMouldType == currentlyWorkingOn.MouldID && IsWeaponMould((ItemLookup)LastCraftedMouldType) && IsFaeOre((ItemLookup)currentlyWorkingOn.OreID))
            {
                createdAdditionalResult = true;
            }
            else if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.ToolShop) && GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Tool_Perk1) && LastCraftedMouldType == currentlyWorkingOn.MouldID && IsToolMould((ItemLookup)LastCraftedMouldType) && IsQuillOre((ItemLookup)currentlyWorkingOn.OreID))
            {
                createdAdditionalResult = true;
            }
            else if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.ToolShop) && GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Tool_Perk2) && LastCraftedMouldType == currentlyWorkingOn.MouldID && IsToolMould((ItemLookup)LastCraftedMouldType) && IsFaeOre((ItemLookup)currentlyWorkingOn.OreID))
            {
                createdAdditionalResult = true;
            }

            // LastCraftedMouldType is only updated while a level-1 perk is active, and only after
            // the comparison above, so the check always sees the previous craft. With the Weapons
            // perk 1, a sword then another sword from non-fae ore earns the bonus on the second.
            if ((GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.WeaponsStore) && GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Weapons_MuscleMemory01)) || (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.ToolShop) && GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Tool_Perk1)))
            {
                LastCraftedMouldType = currentlyWorkingOn.MouldID;
            }
            return createdAdditionalResult;
        }

        /// <summary>
        /// Every ore that is not one of the two fae ores counts as quill ore.
        /// </summary>
        bool IsQuillOre(ItemLookup oreID)
        {
            return !IsFaeOre(oreID);
        }

        internal static bool IsFaeOre(ItemLookup oreID)
        {
            return oreID == ItemLookup.Luminium_Ore || oreID == ItemLookup.Shadderwryth_Ore;
        }

        /// <summary>
        /// The Charm mould is in both the weapon and the jewellery lists.
        /// </summary>
        [Obsolete]
        internal static bool IsWeaponMould(ItemLookup MouldID)
        {
            switch (MouldID)
            {
                case ItemLookup.Sword_Mould:
                case ItemLookup.Hammer_Mould:
                case ItemLookup.Ward_Mould:
                case ItemLookup.Charm_Mould:
                case ItemLookup.Vorpal_Sword_Mould:
                    return true;
                default:
                    return false;
            }
        }

        [Obsolete]
        internal static bool IsToolMould(ItemLookup MouldID)
        {
            switch (MouldID)
            {
                case ItemLookup.Bucket_Mould:
                case ItemLookup.Sickle_Mould:
                case ItemLookup.Shovel_Mould:
                case ItemLookup.Utensils_Mould:
                    return true;
                default:
                    return false;
            }
        }

        [Obsolete]
        internal static bool IsJewelryMould(ItemLookup MouldID)
        {
            switch (MouldID)
            {
                case ItemLookup.Jewellery_Mould:
                case ItemLookup.Charm_Mould:
                case ItemLookup.Decorative_Mould:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Does nothing while the tutorial is open. On the anvil it scores a strike; on the
        /// selection screens it advances from ore to mould and from mould to the furnace.
        /// </summary>
        private void PressA()
        {
            if (TutorialText != "")
            {
                return;
            }

            if (currentState == CraftingState.ANVIL)
            {
                if (currentlyWorkingOn == null || MoveToNextStage)
                    return;
                bool hit = false;
                int minDistance = int.MaxValue;
                AnvilTarget minTarget = null;
                // Each strike starts the hammer return animation, hit or miss.
                HammerOffset = HAMMER_DOWN_OFFSET;
                foreach (var anvilhit in anvilTargets)
                {
                    // Only horizontal centre distance sets the tier: below PERFECT_MAX_DISTANCE is
                    // Perfect, below GOOD_MAX_DISTANCE is Good, and anything else that still
                    // overlaps is Ok.
                    int distance = Math.Abs(anvilhit.drawLoc.Center.X - movingHammer.Center.X);
                    if (movingHammer.Intersects(anvilhit.drawLoc))
                    {
                        SoundManager.PlaySound("MinigameAnvil");
                        hit = true;
                        anvilhit.hits--;

                        if (distance < balancing.PERFECT_MAX_DISTANCE)
                        {
                            BaseGame.AddTempText("Perfect!", GetStyleForRating(5), new Vector2(anvilhit.drawLoc.X, anvilhit.drawLoc.Y - 30), 2, GlobalFonts.HeadingsFont);
                            currentlyWorkingOn.durability = currentlyWorkingOn.durability + balancing.PERFECT_HIT;

                        }
                        else if (distance < balancing.GOOD_MAX_DISTANCE)
                        {
                            BaseGame.AddTempText("Good!", GetStyleForRating(4), new Vector2(anvilhit.drawLoc.X, anvilhit.drawLoc.Y - 30), 2);
                            currentlyWorkingOn.durability = currentlyWorkingOn.durability + balancing.GOOD_HIT;

                        }
                        else
                        {
                            BaseGame.AddTempText("Ok", GetStyleForRating(3), new Vector2(anvilhit.drawLoc.X, anvilhit.drawLoc.Y - 30), 2);
                            currentlyWorkingOn.durability = currentlyWorkingOn.durability + balancing.OK_HIT;

                        }
                        if (currentlyWorkingOn.durability > maxDuraFlex)
                        {
                            currentlyWorkingOn.durability = maxDuraFlex;
                        }
                        
                    }

                    // The nearest target is tracked whether or not it was hit, but only a miss
                    // uses it.
                    if (minDistance > distance)
                    {
                        minDistance = distance;
                        minTarget = anvilhit;
                    }
                }

                // A miss changes durability only while it is above zero. It also takes the nearest
                // target, counting it as hammered, so misses still move the stage toward its end.
                if (!hit)
                {
                    SoundManager.PlaySound("MinigameAnvilMiss");
                    if (minDistance < balancing.BAD_MISS_MIN_DISTANCE)
                    {

                        BaseGame.AddTempText("Miss!", GetStyleForRating(2), new Vector2(movingHammer.X, movingHammer.Y - 30), 2);
                        if(currentlyWorkingOn.durability > 0)
                            currentlyWorkingOn.durability = currentlyWorkingOn.durability + balancing.MISS_HIT;
                    }
                    else
                    {
                        BaseGame.AddTempText("Bad Miss!", GetStyleForRating(1), new Vector2(movingHammer.X, movingHammer.Y - 30), 2);
                        if (currentlyWorkingOn.durability > 0)
                            currentlyWorkingOn.durability = currentlyWorkingOn.durability + balancing.BAD_MISS_HIT;
                    }
                    if (minTarget != null)
                    {
                        anvilTargets.Remove(minTarget);
                        fadingTargets.Add(minTarget);
                        currentlyWorkingOn.HammeredTargets++;
                    }

                    // Next's upper bound is exclusive, so misses spawn 3 to 5 particles and hits 5
                    // to 9. The offsets of Next(−5, 5) × 2 fall between −10 and 8.
                    int amountOfParticles = BaseGame.randgenerator.Next(3, 6);
                    for (int i = 0; i < amountOfParticles; i++)
                    {

                        fakeParticles.Add(new FakeParticle(BaseGame.randgenerator.Next(3336, 3341), 0, 15, new Point(movingHammer.X + BaseGame.randgenerator.Next(-5, 5) * 2, movingHammer.Y + BaseGame.randgenerator.Next(-5, 5) * 2), new Vector2(BaseGame.randgenerator.Next(-2, 2) * 2, BaseGame.randgenerator.Next(-2, 2) * 2)));

                    }
                }
                else
                {
                    int amountOfParticles = BaseGame.randgenerator.Next(5, 10);
                    for (int i = 0; i < amountOfParticles; i++)
                    {
                        fakeParticles.Add(new FakeParticle(BaseGame.randgenerator.Next(3328, 3341), 0, 18, new Point(movingHammer.X + BaseGame.randgenerator.Next(-5, 5) * 2, movingHammer.Y + BaseGame.randgenerator.Next(-5, 5) * 2), new Vector2(BaseGame.randgenerator.Next(-3, 3) * 2, BaseGame.randgenerator.Next(-3, 3) * 2)));
                    }
                }

                // Runs backwards so RemoveAt does not skip entries. Each target worn down to zero
                // hits counts as hammered and starts fading.
                for (int i = anvilTargets.Count - 1; i >= 0; i--)
                {
                    if (anvilTargets[i].hits == 0)
                    {
                        currentlyWorkingOn.HammeredTargets++;
                        AnvilTarget finishedTarget = anvilTargets[i];
                        anvilTargets.RemoveAt(i);
                        fadingTargets.Add(finishedTarget);
                        
                    }
                }
            }
            // This step always runs after the anvil block but only acts on the selection screens.
            if (currentState != CraftingState.STORE)
            {
                if (currentState == CraftingState.SELECT_ORE && CanUseOre())
                {
                    currentState = CraftingState.SELECT_MOULD;
                }
                else if (currentState == CraftingState.SELECT_MOULD)
                {
                    if (CanMakeItem())
                    {
                        // A FilledMould is built only if none exists, named from the recipe result
                        // or GetItemName when no recipe matches.
                        if(currentlyWorkingOn == null)
                        {
                            if (MouldList.Count > 0 && SelectedMould > -1 && MouldList.Count > SelectedMould && SelectedOre > -1 && OreList.Count > 0 && OreList.Count > SelectedOre)
                            {
                                var result = RecipeManager.CheckForMix(new List<int> { OreList[SelectedOre].OreID, MouldList[SelectedMould].UniqueID });
                                currentlyWorkingOn = new FilledMould { MouldID = MouldList[SelectedMould].UniqueID, OreID = OreList[SelectedOre].OreID, Name = result != null ? result.Name : GetItemName(), OreQuality = selectedOreQuality };
                            }
                        }
                        // Non-owners pay the 5 brass fee here, as the craft begins.
                        if (!GameStatePlayGame.player.DoesPlayerOwnShop(associatedShop.HomeID))
                        {
                            GameStatePlayGame.player.ChangeBrass(BLACKSMITH_COST);
                        }
                        SwitchToFurnace();
                    }
                }
            }
            
        }

        /// <summary>
        /// The selected entry must be real, have units, and have at least one unit at the chosen
        /// quality.
        /// </summary>
        private bool CanUseOre()
        {
            return OreList[SelectedOre].Count > 0 && OreList[SelectedOre].OreID != UNKNOWN_ORE && OreList[SelectedOre].GetRatingCount(selectedOreQuality) > 0;

        }

        private int GetMaxTargetsToHammer()
        {
            return balancing.ANVIL_HITS_MINIMUM;
        }

        /// <summary>
        /// Closing the overlay on the result screen also marks the smithing tutorial complete.
        /// </summary>
        private void ClearTutorialText()
        {
            TutorialText = "";
            if (currentState == CraftingState.STORE)
            {
                GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted = true;
            }
        }

        /// <summary>
        /// Debug shortcut that gives maximum durability and sharpness, jumps to the result screen,
        /// then overrides the star rating on both the result and the rating screen.
        /// </summary>
        internal void InstantFinish(int rating)
        {
            if(currentlyWorkingOn != null && currentState != CraftingState.STORE)
            {
                currentlyWorkingOn.durability = balancing.GetMaxDurability(currentlyWorkingOn.OreID);
                grindstone.Sharpness = balancing.MAX_SHARPNESS;
                SwitchToStore();
                result.StarRating = rating;
                this.rating.DebugRatingSet(rating);
            }
        }

        /// <summary>
        /// Steps the choice forward: Shelf, then Orders, then Recycle, then Replace if allowed. It
        /// does not wrap from the last option.
        /// </summary>
        private void SwitchSection()
        {
            if (currentState == CraftingState.STORE)
            {
                if(resultChoice == ResultOption.STORE_SHELF)
                {
                    resultChoice = ResultOption.STORE_ORDERS;
                }
                else if(resultChoice == ResultOption.STORE_ORDERS)
                {
                    resultChoice = ResultOption.RECYCLE;
                }
                else if(resultChoice == ResultOption.RECYCLE && CanPlayerUseItem())
                {
                    resultChoice = ResultOption.REPLACE;
                }
            }
        }

        /// <summary>
        /// result must be set. The check is true when the crafted rating beats the highest rating
        /// of this item the player holds.
        /// </summary>
        private bool CanPlayerUseItem()
        {
            return result.StarRating > GameStatePlayGame.player.Inventory.GetHighestRatingOfItem(result.UniqueID);
        }

        /// <summary>
        /// On the result screen, moves the choice one box left and stops at Shelf. On ore
        /// selection, lowers the quality through GetNextRatingDown while it is above 1.
        /// </summary>
        private void PressLeft()
        {
            if (currentState == CraftingState.STORE)
            {
                if(resultChoice == ResultOption.REPLACE)
                {
                    resultChoice = ResultOption.RECYCLE;
                }
                else if(resultChoice == ResultOption.RECYCLE)
                {
                    resultChoice = ResultOption.STORE_ORDERS;
                }
                else
                {
                    resultChoice = ResultOption.STORE_SHELF;
                }
            }
            else if (currentState == CraftingState.SELECT_ORE)
            {
                if (selectedOreQuality > 1)
                {
                    selectedOreQuality = OreList[SelectedOre].GetNextRatingDown(selectedOreQuality);
                }
            }
        }

        /// <summary>
        /// From Shelf it goes to Orders, and from Recycle to Replace when allowed. Any other
        /// position, Orders or Replace included, moves to Recycle. On ore selection it raises the
        /// quality while below 5.
        /// </summary>
        private void PressRight()
        {
            if (currentState == CraftingState.STORE)
            {
                if (resultChoice == ResultOption.STORE_SHELF)
                {
                    resultChoice = ResultOption.STORE_ORDERS;
                }
                else if (resultChoice == ResultOption.RECYCLE && CanPlayerUseItem())
                {
                    resultChoice = ResultOption.REPLACE;
                }
                else
                {
                    resultChoice = ResultOption.RECYCLE;
                }
            }
            else if (currentState == CraftingState.SELECT_ORE)
            {
                if (selectedOreQuality < 5)
                {
                    selectedOreQuality = OreList[SelectedOre].GetNextRatingUp(selectedOreQuality);
                }
            }
        }

        /// <summary>
        /// With the orders panel open it scrolls orders, stopping at 0; otherwise it moves the
        /// active list.
        /// </summary>
        private void PressUp()
        {
			if(currentState == CraftingState.SELECT_ORE || currentState == CraftingState.SELECT_MOULD)
			{
				if(DisplayingOrders)
				{
					orderOffset--;
					if(orderOffset < 0)
					{
						orderOffset = 0;
						return;
					}
				}
				else
				{
					UpFurnaceList();
				}
            }
        }

        /// <summary>
        /// Order scrolling stops at the last order index, and an empty order list keeps the offset
        /// at 0.
        /// </summary>
        private void PressDown()
        {
            if (currentState == CraftingState.SELECT_ORE || currentState == CraftingState.SELECT_MOULD)
            {
				if(DisplayingOrders)
				{
					orderOffset++;
					if(orderOffset >= associatedShop.CustomerOrders.Count)
					{
						orderOffset = associatedShop.CustomerOrders.Count -1;
						if (orderOffset < 0)
						{
							orderOffset = 0;
							return;
						}
					}
				}
				else
				{
					DownFurnaceList();
				}

				
            }
        }

        private int GetOreListStartPosition()
        {
            return listStart;
        }

        /// <summary>
        /// Out-of-range selections give a fixed message. Otherwise the name is the ore's name
        /// without " Ore" plus the mould's name without " Mould", so "Iron Ore" and "Sword Mould"
        /// give "Iron Sword".
        /// </summary>
        private string GetItemName()
        {
            if (SelectedOre < 0 || SelectedOre >= OreList.Count || SelectedMould < 0 || SelectedMould >= MouldList.Count)
            {
                return "Missing Element For Creation";
            }
            return LootManager.FullItemLookup[OreList[SelectedOre].OreID].Name.Replace(" Ore", "") + " " + MouldList[SelectedMould].Name.Replace(" Mould", "");
        }


        /// <summary>
        /// Layout values are read from UIPositionManager and the BaseGame window sizes during each
        /// draw; this override does nothing.
        /// </summary>
        internal override void ResolutionChange()
        {
        }
    }
}
