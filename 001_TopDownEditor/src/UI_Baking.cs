/*
 * Runs an oven minigame that turns up to three inventory ingredients into a dish, built on the
 * shared cooking screen states. Items placed in the slots move from the inventory into inPot. In
 * COOKING the player slides the tray right, raises the paddle to start heating, then lowers it to
 * finish, which creates the dish and moves to RESULT. There the dish is stored, eaten or
 * discarded, and CookReset clears the oven. Update dispatches input by state, while Draw advances
 * the flame animation and the heat gauge. The static BakedRecipes set, filled from loot table 55,
 * filters which known recipes this screen offers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using System.Collections.Generic;


namespace TopDownEditor
{
    public class UI_Baking : UI_CookingBase
    {
        /// <summary>
        /// Shared by all instances; filled by SetupBakedRecipes and read by PopulateKnownRecipes in
        /// InitForUse.
        /// </summary>
        internal static HashSet<int> BakedRecipes = new HashSet<int>();
        /// <summary>
        /// The tray slides right until its offset reaches 260.
        /// </summary>
        private static int TRAY_MAX_MOVE = 260;
        /// <summary>
        /// Negative because the paddle rises on screen, where y decreases.
        /// </summary>
        private static int PADDLE_MAX_MOVE = -128;
        /// <summary>
        /// Flame frames run 0..5, six frames in all, before wrapping.
        /// </summary>
        private static int MAX_HEAT_FRAME = 5;

        /// <summary>
        /// Draw calls per flame frame; HEAT_LEVEL_FRAMES is the Draw calls per heat-gauge step.
        /// </summary>
        private static int HEAT_ANIM_COUNT = 20;
        private static int HEAT_LEVEL_FRAMES = 5;

        /// <summary>
        /// Chooses which hint Draw shows: false gives the tray and heat instructions during
        /// COOKING, true gives the serve prompt.
        /// </summary>
        bool ReadyToPour = false;

        int TrayOffsetX = 0;
        int PaddleOffsetY = 0;

        bool startedHeating = false;
        int heatFrame = 0;

        int heatLevel = 0;
        int heatAnimCount = HEAT_ANIM_COUNT;

        /// <summary>
        /// Heat gauge cap. At one step per 5 draws it is reached after 59 × 5 = 295 draws with the
        /// paddle fully raised.
        /// </summary>
        int MAX_MINI_HEAT_LEVEL = 59;
        int heatLevelFrame = HEAT_LEVEL_FRAMES;

        public UI_Baking(PlayerEntity parent) : base(parent) { }

        /// <summary>
        /// The looping oven sound starts only when none is playing, so reopening the screen does
        /// not stack loops. The slot list is cleared and rebuilt with exactly three slots, all
        /// drawing on the inventory's filtered list.
        /// </summary>
        public override bool InitForUse()
        {
            UpdateFilteredList();
            _parent.PopulateKnownRecipes(knownrecipes, BakedRecipes, true);
            if (sound == null)
                sound = SoundManager.PlayLoopingSound("Oven");
            slotsToFill.Clear();
            slotsToFill.Add(new SlotToFill(_parent.Inventory.filteredList));
            slotsToFill.Add(new SlotToFill(_parent.Inventory.filteredList));
            slotsToFill.Add(new SlotToFill(_parent.Inventory.filteredList));
            return true;
        }
        internal override void Update()
        {
            // Shared input handling runs first, then the current state's handler. Every ingredient
            // in inPot is updated in every state.
            CommonUpdate();
            switch (state)
            {
                case CookingState.PREP:
                    PrepUpdate();
                    break;
                case CookingState.RECIPE_SELECT:
                    RecipeUpdate();
                    break;
                case CookingState.COOKING:
                    CookingUpdate();
                    break;
                case CookingState.RESULT:
                    ResultUpdate();
                    break;
            }
            for (int i = 0; i < inPot.Count; ++i)
                inPot[i].Update();
        }

        protected override void PrepForCookingState()
        {
            for (int i = 0; i < slotsToFill.Count; ++i)
            {
                if(slotsToFill[i].HasValidItem())
                {
                    // The item id and star rating are read before ClearSlot empties the slot. The
                    // copy in inPot keeps the rating, and one matching item leaves the inventory.
                    inPot.Add(new PickupableObject(LootManager.GetNewPickupableBasedOnID(slotsToFill[i].GetItemID(), slotsToFill[i].StarRating)));
                    _parent.Inventory.RemoveOneItemOfID(slotsToFill[i].GetItemID(), slotsToFill[i].StarRating);
                    slotsToFill[i].ClearSlot();
                }
            }
        }

        protected override string InitHelp()
        {
            return "BakingHELP";
        }

        /// <summary>
        /// Called once per Update while in COOKING. Holding right moves the tray 5 pixels per
        /// update until it is capped at 260. On release it drifts back 1 per update only while
        /// strictly between 0 and the cap, so a tray that reached 260 stays there. Only a tray at
        /// the cap lets the paddle work.
        /// </summary>
        private void CookingUpdate()
        {
            if(BaseGame.currentGamePadState.ThumbSticks.Left.X > ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_RIGHT))
            {
                if (TrayOffsetX < TRAY_MAX_MOVE)
                    TrayOffsetX += 5;
                else
                    TrayOffsetX = TRAY_MAX_MOVE;
            }else
            {
                if (TrayOffsetX > 0 && TrayOffsetX < TRAY_MAX_MOVE)
                {
                    TrayOffsetX--;
                    if (TrayOffsetX < 0)
                        TrayOffsetX = 0;
                }
            }
            if(TrayOffsetX >= TRAY_MAX_MOVE)
            {
                if (!startedHeating)
                {
                    if(BaseGame.currentGamePadState.ThumbSticks.Left.Y > ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP))
                    {
                        // From 0 the paddle moves -5, -10 and so on, then from -125 to -130. At
                        // -130 it has passed -128 and heating starts, after 26 updates.
                        if (PaddleOffsetY > PADDLE_MAX_MOVE)
                            PaddleOffsetY -= 5;
                        if (PaddleOffsetY <= PADDLE_MAX_MOVE)
                            startedHeating = true;
                    }else
                    {
                        // Released before reaching the top, the paddle creeps back toward 0 one
                        // pixel per update.
                        if (PaddleOffsetY < 0 && PaddleOffsetY > PADDLE_MAX_MOVE)
                        {
                            PaddleOffsetY++;
                            if (PaddleOffsetY > 0)
                                PaddleOffsetY = 0;
                        }
                    }
                }else
                {
                    // After heating starts only a downward input matters. From -130 the paddle
                    // needs 26 updates at +5 to reach 0, where the dish is made and the state
                    // moves to RESULT.
                    if(BaseGame.currentGamePadState.ThumbSticks.Left.Y < -ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN))
                    {
                        if (PaddleOffsetY < 0)
                            PaddleOffsetY+= 5;
                        if (PaddleOffsetY >= 0)
                        {
                            PaddleOffsetY = 0;
                            CreateDinner();
                            ReadyToPour = false;
                            state = CookingState.RESULT;
                        }
                    }
                }
            }
        }
        private void ResultUpdate()
        {
            // A primary click on one of the three buttons returns at once, so the key checks below
            // cannot act on the same dish in that frame.
            if (GameStatePlayGame.IsPrimaryMouseButtonJustPressedFlagUse())
            {
                if (mouseOverStore)
                {
                    GameStatePlayGame.player.StoreObject(Dinner, false);
                    CookReset();
                    return;
                }
                else if (mouseOverEat)
                {
                    GameStatePlayGame.player.ReactToUse(Dinner);
                    CookReset();
                    return;
                }
                else if (mouseOverDiscard)
                {
                    CookReset();
                    return;
                }
            }
            // The action mapping or Y eats the dish, the discard mapping drops it, and accept, a
            // right click or A stores it. Each path ends with CookReset.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_ACTION) || BaseGame.WasButtonPressed(Buttons.Y))
            {
                GameStatePlayGame.player.ReactToUse(Dinner);
                CookReset();
            }
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISCARD_NOT_USED))
                CookReset();
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || BaseGame.mouseInput.mouseRightClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
            {
                GameStatePlayGame.player.StoreObject(Dinner, false);
                CookReset();
            }
        }
        private void CookReset()
        {
            // Clears the shared cooking state first, then the oven's tray, paddle and heat
            // progress, so the next bake starts with the tray out and the gauge empty.
            Reset();
            startedHeating = false;
            TrayOffsetX = 0;
            heatLevel = 0;
            PaddleOffsetY = 0;
        }
        protected override void PressRight()
        {
            // In PREP and COOKING the slot index stays within 0..2 for the three slots. In
            // RECIPE_SELECT the selection wraps: with 4 recipes, right from index 3 goes to 0.
            switch (state)
            {
                case CookingState.PREP:
                    if (selectedSlot < 2)
                        selectedSlot++;
                    break;
                case CookingState.RECIPE_SELECT:
                    if (knownrecipes.Count > 0)
                    {
                        selectedRecipe++;
                        if (selectedRecipe > knownrecipes.Count - 1)
                            selectedRecipe = 0;
                    }
                    break;
                case CookingState.COOKING:
                    if (selectedSlot < 2)
                        selectedSlot++;
                    break;
                case CookingState.RESULT:
                    break;
            }
        }
        protected override void PressLeft()
        {
            switch (state)
            {
                case CookingState.PREP:
                    if (selectedSlot > 0)
                        selectedSlot--;
                    break;
                case CookingState.RECIPE_SELECT:
                    // Mirrors PressRight: left from index 0 wraps to the last recipe. The count
                    // check skips empty lists, where the wrap would give -1.
                    if (knownrecipes.Count > 0)
                    {
                        selectedRecipe--;
                        if (selectedRecipe < 0)
                            selectedRecipe = knownrecipes.Count - 1;
                    }
                    break;
                case CookingState.COOKING:
                    if (selectedSlot > 0)
                        selectedSlot--;
                    break;
                case CookingState.RESULT:
                    break;
            }
        }

        internal override void Draw(BaseGame game)
        {
            // RECIPE_SELECT draws the prep view under the recipe list, so the slots stay visible
            // while choosing.
            switch (state)
            {
                case CookingState.PREP:
                    DrawPrep(game);
                    break;
                case CookingState.RECIPE_SELECT:
                    DrawPrep(game);
                    DrawRecipeList(game);
                    break;
                case CookingState.COOKING:
                    DrawCooking(game);
                    break;
                case CookingState.RESULT:
                    DrawDinner(game);
                    break;
            }
            if (!ReadyToPour)
            {
                if (state == CookingState.COOKING)
                {
                    // The COOKING hint follows progress: slide the tray, then raise the paddle,
                    // then lower it.
                    if (TrayOffsetX < TRAY_MAX_MOVE)
                        UI_Helpers.DrawCenteredMiniBox(game, "RIGHT to place tray in position", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50), false);
                    else if (!startedHeating)
                        UI_Helpers.DrawCenteredMiniBox(game, "UP to start heating", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50), false);
                    else
                        UI_Helpers.DrawCenteredMiniBox(game, "DOWN to remove from heat and serve", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50), false);
                }
            }else
            {
                if (BaseGame.LastUsedController)
                    UI_Helpers.DrawCenteredMiniBox(game, "Ready, press A to Serve!", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50), false);
                else
                    UI_Helpers.DrawCenteredMiniBox(game, "Ready, press Right Mouse Button to Serve!", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 50), false);
            }
            DrawHelp(game);
        }
        private void DrawCooking(BaseGame game)
        {
            // Advances one flame frame every 20 draws, so animation speed follows the draw rate
            // and not Update.
            heatAnimCount--;
            if (heatAnimCount <= 0)
            {
                heatAnimCount = HEAT_ANIM_COUNT;
                heatFrame++;
                if (heatFrame > MAX_HEAT_FRAME)
                    heatFrame = 0;
            }
            // Sprites are drawn at twice their source size. The draw order stacks the oven top,
            // paddle, tray, dish, heat gauge, gauge frame and raw ingredients, then the oven
            // bottom, each over the last.
            Point size = BaseGame.allSprites.sprites[3403 + heatFrame].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[3403 + heatFrame], new Rectangle(UIPositionManager.Oven_Top.OnScreenPosition, size), Color.White);


            size = BaseGame.allSprites.sprites[3401].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[3401], new Rectangle(UIPositionManager.Oven_Paddle.OnScreenPosition + new Point(0, PaddleOffsetY), size), Color.White);

            size = BaseGame.allSprites.sprites[3402].sourceSize * new Point(2);
            // The tray shares the paddle's vertical offset, so it rises and falls with the paddle.
            game.DrawSprite(BaseGame.allSprites.sprites[3402], new Rectangle(UIPositionManager.Oven_Tray.OnScreenPosition + new Point(TrayOffsetX, PaddleOffsetY), size), Color.White);

            // The dish appears only once heating has started and the paddle has come back down
            // past -128, for example at -125 on its first step down.
            if (PaddleOffsetY > PADDLE_MAX_MOVE && startedHeating)
            {
                if (Dinner == null)
                {
                    // Created once per bake. CheckForMix decides the dish from inPot, and when it
                    // returns null the pickup with id 71 is used.
                    Dinner = RecipeManager.CheckForMix(inPot);

                    if (Dinner == null)
                        Dinner = LootManager.GetNewPickupableBasedOnID(71);
                }

                size = BaseGame.allSprites.GetExpandedSprite(Dinner.spriteIdx).sourceSize * new Point(2);

                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(Dinner.spriteIdx), new Rectangle(UIPositionManager.Oven_Tray.OnScreenPosition.X + 30 + TrayOffsetX, UIPositionManager.Oven_Tray.OnScreenPosition.Y + PaddleOffsetY + 20, size.X, size.Y), Color.White);
            }
            size = BaseGame.allSprites.sprites[7986].sourceSize * new Point(2);
            // GetHeatLevel is called here, so the heat gauge advances only while this screen draws
            // the COOKING state.
            SpriteSheets.DrawFrame(7986 + GetHeatLevel(), SpriteTypes.Standard, new Rectangle(UIPositionManager.Oven_HeatLevel.OnScreenPosition + new Point(12, 0), size), Color.White);

            size = BaseGame.allSprites.sprites[3409].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[3409], new Rectangle(UIPositionManager.Oven_HeatLevel.OnScreenPosition, size), Color.White);

            if (!startedHeating)
            {
                // Raw ingredients are drawn at source size, side by side with a 10-pixel gap, and
                // only until heating starts.
                for (int i = 0; i < inPot.Count; ++i)
                {
                    size = BaseGame.allSprites.GetExpandedSprite(inPot[i].spriteIdx).sourceSize;
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(inPot[i].spriteIdx), new Rectangle(UIPositionManager.Oven_Tray.OnScreenPosition.X + 20 + TrayOffsetX + i * (size.X + 10), UIPositionManager.Oven_Tray.OnScreenPosition.Y + PaddleOffsetY + 40, size.X, size.Y), Color.White);
                }
            }
            size = BaseGame.allSprites.sprites[3400].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[3400], new Rectangle(UIPositionManager.Oven_Bottom.OnScreenPosition, size), Color.White);
        }

        /// <summary>
        /// Besides returning the level, it raises heatLevel by one every 5 calls while the paddle
        /// is fully raised and below the 59 cap. Lowering the paddle freezes the level. The result
        /// is an offset from the gauge's first sprite frame.
        /// </summary>
        private int GetHeatLevel()
        {
            if (heatLevel < MAX_MINI_HEAT_LEVEL && PaddleOffsetY <= PADDLE_MAX_MOVE)
            {
                heatLevelFrame--;
                if (heatLevelFrame <= 0)
                {
                    heatLevelFrame = HEAT_LEVEL_FRAMES;
                    heatLevel++;
                }
            }
            return heatLevel;
        }
        internal static void SetupBakedRecipes()
        {
            // Adds each loot position of table 55 to the static set; the HashSet ignores repeats,
            // so repeated calls add nothing new.
            for(int i = 0; i < LootManager.LootTables[55].Count; ++i)
            {
                BakedRecipes.Add(LootManager.LootTables[55].GetLootPosition(i));
            }
        }
    }
}
