/*
 * Runs the stove cooking screen on top of UI_CookingBase: Update and Draw both switch on the
 * shared state field to pick handlers for prep, recipe select, cooking and result. In the cooking
 * state the player moves items from three slots into a pot of at most MaxInPot items. Holding the
 * stir input slows a per-frame countdown, and the heat level sets how far that countdown is
 * reloaded. Each time it runs out, every pot item's Heating rises by one. Accepting once AllInPot
 * reports true calls CreateDinner and moves to RESULT, where Dinner is stored, eaten or discarded
 * before Reset; InitForUse must run first to build the slots, recipe list and looping sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Linq;

namespace TopDownEditor
{
    public class UI_Stove : UI_CookingBase
    {
        /// <summary>
        /// Countdown reload values indexed by HeatLevel, so a higher level heats faster. At level 0
        /// with no stirring (3 per frame), 100 falls to -2 after 34 frames, and pot items heat once
        /// every 34 frames. At level 2 it takes 20 frames, and while stirring (1 per frame) at
        /// level 0 it takes 100 frames.
        /// </summary>
        static int[] HEATING_TICK_RATE = new int[] { 100, 90, 60 };
        /// <summary>
        /// Upper bound on each pot item's Heating; DrawCooking adds Heating to a sprite index, so
        /// the cap also bounds that lookup.
        /// </summary>
        static int MAX_HEATING = 39;
        /// <summary>
        /// Number of DrawCooking calls between stirrer sprite frame changes.
        /// </summary>
        static int STIRRER_ANIM_COUNT = 10;
        bool Stirring = false;
        bool ReadyToPour = false;
        /// <summary>
        /// Game time in seconds when the current stir began; it stays -1 until the first stir and
        /// drives the stirrer's circular motion.
        /// </summary>
        double StirringStart = -1;
        /// <summary>
        /// Kept within 0..MAX_HEAT_LEVEL by CookingUpdate; it indexes HEATING_TICK_RATE and offsets
        /// the pot sprite drawn in DrawCooking.
        /// </summary>
        int HeatLevel = 0;
        int MaxInPot = 3;

        /// <summary>
        /// Starts at the level-0 reload so the first heating step matches the initial HeatLevel.
        /// </summary>
        int HeatingTick = HEATING_TICK_RATE[0];

        /// <summary>
        /// Must not exceed HEATING_TICK_RATE.Length - 1, or the countdown reload in CookingUpdate
        /// would index past the array.
        /// </summary>
        int MAX_HEAT_LEVEL = 2;
        /// <summary>
        /// Amounts subtracted from HeatingTick each frame while stirring and while not stirring.
        /// </summary>
        int STIRRING_EFFECT = 1;
        int NORMAL_HEAT_GAIN = 3;

        /// <summary>
        /// Current stirrer animation frame, cycled from 3396 to 3398 by DrawCooking.
        /// </summary>
        int stirrerSprite = 3396;
        int stirrerAnimCount = STIRRER_ANIM_COUNT;

        public UI_Stove(PlayerEntity parent) : base(parent)
        {

        }

        /// <summary>
        /// Prepares the screen for a new session and always returns true. The filtered inventory
        /// list is refreshed first so that the three slots built below read the current list.
        /// </summary>
        public override bool InitForUse()
        {
            UpdateFilteredList();

            _parent.PopulateKnownRecipes(knownrecipes, UI_Baking.BakedRecipes, false);//no category, baking recipes

            // The looping sound starts only when none is held, so reopening the stove does not
            // stack a second loop.
            if (sound == null)
                sound = SoundManager.PlayLoopingSound("CookBubbling");

            // Exactly three slots are created, which matches the hard-coded slot index limits of
            // 0..2 in PressLeft and PressRight.
            slotsToFill.Clear();
            slotsToFill.Add(new SlotToFill(_parent.Inventory.filteredList));
            slotsToFill.Add(new SlotToFill(_parent.Inventory.filteredList));
            slotsToFill.Add(new SlotToFill(_parent.Inventory.filteredList));


            //this is basically a default 'else' block, return true if successful
            return true;
        }

        /// <summary>
        /// Called once per frame. The shared housekeeping runs before the help-screen early return,
        /// so it still runs while help is shown.
        /// </summary>
        internal override void Update()
        {
            CommonUpdate();

            //If we're looking at the help screen we dont wanna do any updates, there's some weird issues here with key mapping if we dont do this :<
            if (IsOnHelpScreen())
                return;

            switch (state)
            {
                case UI_CookingBase.CookingState.PREP:
                    PrepUpdate();
                    break;
                case UI_CookingBase.CookingState.RECIPE_SELECT:
                    RecipeUpdate();
                    break;
                case UI_CookingBase.CookingState.COOKING:
                    CookingUpdate();
                    break;
                case UI_CookingBase.CookingState.RESULT:
                    ResultUpdate();
                    break;
            }
        }

        /// <summary>
        /// Puts the selection on the first slot that holds an item as cooking begins.
        /// </summary>
        protected override void PrepForCookingState()
        {
            PickFirstFilledSlot();
        }

        /// <summary>
        /// Per-frame cooking logic: serving, adding to the pot, stirring, the heating countdown and
        /// heat level changes, then the pot items' own updates.
        /// </summary>
        void CookingUpdate()
        {
            DirectionKeyCheck();

            if (AllInPot())
            {
                // ReadyToPour switches DrawCooking's prompt to the serve message.
                ReadyToPour = true;

                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) ||
                    BaseGame.WasButtonPressed(Buttons.A) ||
                    BaseGame.mouseInput.mouseRightClicked)
                {
                    // The flags are cleared after CreateDinner, so the stirrer and the serve
                    // prompt do not carry over into the next cooking session.
                    state = CookingState.RESULT;

                    CreateDinner();

                    ReadyToPour = false;
                    Stirring = false;
                }
            }

            // Adding needs buttonDownOnUI plus an accept input. It also needs room in the pot and
            // a valid item in the selected slot; otherwise the input is ignored.
            if (buttonDownOnUI)
            {

                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) ||
                        BaseGame.WasButtonPressed(Buttons.A) ||
                        GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    if (inPot.Count < MaxInPot)
                    {
                        if (slotsToFill[selectedSlot].HasValidItem())
                        {
                            // A fresh pickupable is built from the slot's item ID and star rating,
                            // and one matching item is then taken from the inventory. Because Add
                            // puts the new item at the end, inPot[inPot.Count - 1] below refers to
                            // it.
                            inPot.Add(new PickupableObject(LootManager.GetNewPickupableBasedOnID(slotsToFill[selectedSlot].GetItemID(), slotsToFill[selectedSlot].StarRating)));
                            _parent.Inventory.RemoveOneItemOfID(slotsToFill[selectedSlot].GetItemID(), slotsToFill[selectedSlot].StarRating);
                            slotsToFill[selectedSlot].ClearSlot();
                            // The selection is chosen again only after ClearSlot, so it moves off
                            // the slot that was just emptied.
                            PickFirstFilledSlot();
                            inPot[inPot.Count - 1].UpdateSize(32, 32);
                            inPot[inPot.Count - 1].ObeyCollision = false;
                            // The item is shrunk to 32x32 and ignores collision. It is placed 30
                            // px left of the window centre and pushed downward with a splash
                            // sound, and the per-item Update loop at the end plays that motion.
                            inPot[inPot.Count - 1].UpdateLocation(new Point((BaseGame.GameWindowWidth / 2) - 30, BaseGame.GameWindowHeight / 2));
                            inPot[inPot.Count - 1].PushAround(new Vector2(0, 1), 38, "WaterSplash");
                        }
                    }
                }
            }

            if (BaseGame.currentGamePadState.Triggers.Right > 0.2 ||
                GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.GAME_ACTION) ||
                GameStatePlayGame.IsSecondaryMouseButtonPressed())
            {
                // StirringStart is set only when stirring begins, not on every held frame, so the
                // stirrer's motion value keeps growing for as long as the input is held.
                if (!Stirring)
                {
                    Stirring = true;
                    StirringStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                }
            }
            else
            {
                Stirring = false;
            }

            HeatingTick -= Stirring ? STIRRING_EFFECT : NORMAL_HEAT_GAIN;

            if (HeatingTick <= 0)
            {
                // Any change to the heat level takes effect only at the next reload, not in the
                // middle of a countdown.
                HeatingTick = HEATING_TICK_RATE[HeatLevel];
                for (int i = 0; i < inPot.Count; i++)
                {
                    inPot[i].Heating++;
                    if (inPot[i].Heating > MAX_HEATING)
                        inPot[i].Heating = MAX_HEATING;
                }
            }

            // Up raises the heat and down lowers it, clamped to 0..MAX_HEAT_LEVEL. The thumbstick's
            // Y is positive up. A held stick changes the level every frame, while a key press
            // changes it once.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_UP) ||
                BaseGame.currentGamePadState.ThumbSticks.Left.Y > ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY)
            {
                HeatLevel++;
                if (HeatLevel > MAX_HEAT_LEVEL)
                    HeatLevel = MAX_HEAT_LEVEL;
            }
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_DOWN) ||
                BaseGame.currentGamePadState.ThumbSticks.Left.Y < -ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY)
            {
                HeatLevel--;
                if (HeatLevel < 0)
                    HeatLevel = 0;
            }

            // Runs each pot item's own update every frame, including the push started when it was
            // added.
            for (int i = 0; i < inPot.Count; i++)
            {
                inPot[i].Update();
            }
        }

        /// <summary>
        /// In PREP the selection moves right up to slot 2, with no wrap. In RECIPE_SELECT it wraps
        /// to 0 after the last recipe. In COOKING it skips empty slots: from slot 0 with slot 1
        /// empty it jumps to slot 2 if that slot holds an item, and otherwise it stays put.
        /// </summary>
        protected override void PressRight()
        {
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
                        if (selectedRecipe > knownrecipes.Count - 1)//check on right side of list
                        {
                            selectedRecipe = 0;
                        }
                    }
                    break;
                case CookingState.COOKING:
                    if (selectedSlot < 2)
                    {
                        if (slotsToFill[selectedSlot + 1].HasValidItem())
                        {
                            selectedSlot++;
                        }
                        else
                        {
                            if (selectedSlot == 0)
                            {
                                if (slotsToFill[selectedSlot + 2].HasValidItem())
                                {
                                    selectedSlot = 2;
                                }
                            }
                        }

                    }

                    break;
                case CookingState.RESULT:
                    break;
            }
        }
        /// <summary>
        /// Mirror of PressRight. In PREP the selection stops at 0, and RECIPE_SELECT wraps to the
        /// last recipe. In COOKING, from slot 2 with slot 1 empty it jumps to slot 0 only if that
        /// slot holds an item.
        /// </summary>
        protected override void PressLeft()
        {
            switch (state)
            {
                case CookingState.PREP:
                    if (selectedSlot > 0)
                        selectedSlot--;
                    break;
                case CookingState.RECIPE_SELECT:
                    if (knownrecipes.Count > 0)
                    {
                        selectedRecipe--;
                        if (selectedRecipe < 0)//check on left side of list
                        {
                            selectedRecipe = knownrecipes.Count - 1;
                        }
                    }
                    break;
                case CookingState.COOKING:
                    if (selectedSlot > 0)
                    {
                        if (slotsToFill[selectedSlot - 1].HasValidItem())
                        {
                            selectedSlot--;
                        }
                        else
                        {
                            if (selectedSlot == 2)
                            {
                                if (slotsToFill[0].HasValidItem())
                                {
                                    selectedSlot = 0;
                                }
                            }
                        }

                    }
                    break;
                case CookingState.RESULT:
                    break;
            }
        }

        /// <summary>
        /// A mouse click on the store, eat or discard area acts first. It returns right after
        /// Reset, so the key and button checks below do not act on Dinner again in the same frame.
        /// </summary>
        void ResultUpdate()
        {
            if (GameStatePlayGame.IsPrimaryMouseButtonJustPressedFlagUse())
            {
                if (mouseOverStore)
                {
                    GameStatePlayGame.player.StoreObject(Dinner, false);
                    Reset();
                    return;
                }
                else if (mouseOverEat)
                {
                    GameStatePlayGame.player.ReactToUse(Dinner);
                    Reset();
                    return;
                }
                else if (mouseOverDiscard)
                {
                    Reset();
                    return;
                }
            }

            // GAME_ACTION or the B button eats the dish; the discard mapping only resets.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_ACTION) || 
                BaseGame.WasButtonPressed(Buttons.B))
            {
                GameStatePlayGame.player.ReactToUse(Dinner);
                Reset();
            }
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISCARD_NOT_USED))
            {
                Reset();
            }

            // Accept, a secondary mouse click or the A button stores Dinner without eating it.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) ||
                GameStatePlayGame.IsSecondaryMouseButtonClicked() ||
                BaseGame.WasButtonPressed(Buttons.A))
            {
                GameStatePlayGame.player.StoreObject(Dinner, false);
                Reset();
            }

        }

        /// <summary>
        /// RECIPE_SELECT draws the recipe list over the prep view, and the help overlay is drawn
        /// after every state.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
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

            DrawHelp(game);
        }


        /// <summary>
        /// Draws the slot row at y = 20 and the pot items in a row at the Cooking_IconLevel height,
        /// followed by the stirrer, the pot overlay and the input prompt. Sprites are drawn at
        /// twice their source size. Column i is centred at GameWindowWidth / 4 + i ×
        /// (Cooking_IconLevel X); for example, with a width of 1280 and a spacing of 200, slot 1 is
        /// centred at x = 520.
        /// </summary>
        void DrawCooking(BaseGame game)
        {
            Point imageSize;

            for (int i = 0; i < slotsToFill.Count; i++)
            {
                // Slots whose item ID is -1 are skipped entirely, with no frame, outline or name
                // drawn.
                if (slotsToFill[i].GetItemID() != -1)
                {
                    imageSize = BaseGame.allSprites.sprites[3356].sourceSize * new Point(2);

                    Rectangle slotItemRect = new Rectangle(
                        (BaseGame.GameWindowWidth / 4) + i * GUI.UIPositionManager.Cooking_IconLevel.OnScreenPosition.X - imageSize.X / 2,
                        20, imageSize.X, imageSize.Y);

                    if (selectedSlot == i)
                    {
                        game.DrawRectOutline(Color.Gold, slotItemRect, 3);
                    }

                    game.DrawSprite(BaseGame.allSprites.sprites[3356], slotItemRect, Color.White);

                    if (slotsToFill[i].GetSprite() != -1)
                    {
                        imageSize = BaseGame.allSprites.GetExpandedSprite(slotsToFill[i].GetSprite()).sourceSize * new Point(2);

                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(slotsToFill[i].GetSprite()), new Rectangle(slotItemRect.Center - imageSize / new Point(2), imageSize), Color.White);
                    }

                    // The overlay index is offset by the slot's OptimumHeatPoint.
                    imageSize = BaseGame.allSprites.sprites[3345 + slotsToFill[i].OptimumHeatPoint].sourceSize * new Point(2);

                    game.DrawSprite(BaseGame.allSprites.sprites[3345 + slotsToFill[i].OptimumHeatPoint], slotItemRect, Color.White);

                    game.DrawStyledString(slotsToFill[i].Name, new Vector2(slotItemRect.Center.X, slotItemRect.Bottom + 8),
                        TextStyleEnum.ITALIC_BLACK,
                        GUI.TextAlignment.CENTER, null);
                }
            }
           
            // The pot sprite index is offset by HeatLevel, so levels 0..2 give three consecutive
            // sprites.
            imageSize = BaseGame.allSprites.sprites[3342 + HeatLevel].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[3342 + HeatLevel], new Rectangle(GUI.UIPositionManager.Cooking_Pot.OnScreenPosition,imageSize), Color.White);//slot patch, heat origin

            for (int i = 0; i < inPot.Count; i++)
            {
                // The sprite index grows with the item's Heating, which CookingUpdate caps at
                // MAX_HEATING.
                imageSize = BaseGame.allSprites.sprites[3356 + inPot[i].Heating].sourceSize * new Point(2);

                UI_Helpers.DrawHeadingCentered(game, inPot[i].Name,
                    new Point((BaseGame.GameWindowWidth / 4) + i * GUI.UIPositionManager.Cooking_IconLevel.OnScreenPosition.X - 80 + imageSize.X / 2, GUI.UIPositionManager.Cooking_IconLevel.OnScreenPosition.Y + imageSize.Y), false);


                game.DrawSprite(BaseGame.allSprites.sprites[3356 + inPot[i].Heating],
                    new Rectangle((BaseGame.GameWindowWidth / 4) + i * GUI.UIPositionManager.Cooking_IconLevel.OnScreenPosition.X - imageSize.X / 2, 
                                  GUI.UIPositionManager.Cooking_IconLevel.OnScreenPosition.Y, imageSize.X, imageSize.Y),
                    Color.White);


                // This overlay's index comes from HeatLevelManager for the item's UniqueID, not
                // from the slot's OptimumHeatPoint.
                imageSize = BaseGame.allSprites.sprites[3345 + HeatLevelManager.GetHeatPoint(inPot[i].UniqueID)].sourceSize * new Point(2);

                game.DrawSprite(BaseGame.allSprites.sprites[3345 + HeatLevelManager.GetHeatPoint(inPot[i].UniqueID)],
                    new Rectangle((BaseGame.GameWindowWidth / 4) + i * GUI.UIPositionManager.Cooking_IconLevel.OnScreenPosition.X - imageSize.X / 2, 
                                  GUI.UIPositionManager.Cooking_IconLevel.OnScreenPosition.Y, imageSize.X, imageSize.Y),
                    Color.White);
            }

            // The stirrer shows while stirring or while the pot holds MaxInPot items or more. Its
            // frame advances once every STIRRER_ANIM_COUNT calls and wraps from 3398 back to 3396.
            if (Stirring || inPot.Count >= MaxInPot)
            {
                stirrerAnimCount--;
                if (stirrerAnimCount <= 0)
                {
                    stirrerAnimCount = STIRRER_ANIM_COUNT;
                    stirrerSprite++;
                    if (stirrerSprite > 3398)
                        stirrerSprite = 3396;
                }

                // The value grows by 72 for each second of stirring and becomes 0 when not
                // stirring. At 0 a full pot shows the stirrer at one fixed offset instead of
                // moving.
                double radius = (BaseGame.gametime.TotalGameTime.TotalSeconds - StirringStart) * 72;

                if (!Stirring)
                    radius = 0;

                Vector2 spinningSpinner = VectorMath.GetPositionOnCircle(new Vector2(0, 0), (float)radius, 50);

                // Scaling X by 1.55 and Y by 0.15 flattens the offset so the motion sits within
                // the pot's perspective.
                spinningSpinner = spinningSpinner * new Vector2(1.55f, 0.15f);//adjust the skew and shear

                Point screenSpinningSpinner = new Point(
                    (BaseGame.GameWindowWidth / 2) - 40, GUI.UIPositionManager.Cooking_Pot.OnScreenPosition.Y - 20
                    ) + spinningSpinner.ToPoint();

                imageSize = BaseGame.allSprites.sprites[stirrerSprite].sourceSize * new Point(2);
                game.DrawSprite(BaseGame.allSprites.sprites[stirrerSprite],
                    new Rectangle(screenSpinningSpinner, imageSize), Color.White);
            }

            // Sprite 3414 is drawn after the stirrer at an offset of (2, 48) from the pot.
            imageSize = BaseGame.allSprites.sprites[3414].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[3414],
                new Rectangle(GUI.UIPositionManager.Cooking_Pot.OnScreenPosition + new Point(2, 48), imageSize), Color.White);

            // The prompt depends on ReadyToPour, whether the pot has room, and whether a
            // controller was used last; each case has a controller text and a mouse text.
            if (!ReadyToPour)
            {
                if (inPot.Count < MaxInPot)
                {
                    if (BaseGame.LastUsedController)
                        UI_Helpers.DrawCenteredMiniBox(game, "A to add to pot, RT to stir, B to Exit", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 60));
                    else
                        UI_Helpers.DrawCenteredMiniBox(game, "Left Mouse Button to add to pot, Right Mouse Button to stir, B to Exit", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 60));
                }
                else
                {
                    if (BaseGame.LastUsedController)
                        UI_Helpers.DrawCenteredMiniBox(game, "Right Trigger to stir, B to Exit", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 60));
                    else
                        UI_Helpers.DrawCenteredMiniBox(game, "Right Mouse Button to stir, B to Exit", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 60));
                }
            }
            else
            {
                if (BaseGame.LastUsedController)
                    UI_Helpers.DrawCenteredMiniBox(game, "When you are ready, press A to Serve!", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 60));
                else
                    UI_Helpers.DrawCenteredMiniBox(game, "When you are ready, press Right Mouse Button to Serve!", new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 60));
            }

        }


    }
}
