/*
 * Runs the tax screen, which ages the player by the taxed number of years. counterCurrent drives a
 * state machine. At -1 it shows the itemised breakdown and waits for Accept. A positive value
 * counts down frames while a mirror shows the age rising one year per TICK_TIME frames. At -2 it
 * waits for Continue, which applies the years to the save and finishes the screen. If the counted
 * age reaches ScriptSim_NPC.AdultChange, AgeTransition pauses the count and plays a fade, a
 * silhouette and a white flash while the portrait switches to an adult model.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using TopDownEditor;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    internal class UI_TaxBreakdown : UI_ScreenBase
    {
        /// <summary>
        /// Draw sets mouseOverAccept and the following Update reads it. changedToAdult limits the
        /// adult transition to once per use.
        /// </summary>
        private bool mouseOverAccept, changedToAdult;
        /// <summary>
        /// TICK_TIME is the number of frames per counted year. AgeTransition is -1 when idle,
        /// otherwise the frames remaining, counting down from AgeTransitionTime (300). The model
        /// swaps at AdultAppearsTick (220), and the flash runs for FlashDuration frames below
        /// FlashTick (140).
        /// </summary>
        private int counterCurrent = -1, yearIncrement, initialAge, countTicks, TICK_TIME = 60, AgeTransition = -1,
            AgeTransitionTime = 300, AdultAppearsTick  = 220, FlashTick = 140, FlashDuration = 40;

        private ActiveAnimation currentAnim;

        public UI_TaxBreakdown(PlayerEntity parent) : base(parent) { }

        /// <summary>
        /// Records the starting age and copies the player's current body and head into the mirror
        /// portrait.
        /// </summary>
        public override bool InitForUse()
        {
            initialAge = GameStatePlayGame.player.Age;
            counterCurrent = -1;
            yearIncrement = 0;
            currentAnim = new ActiveAnimation(GameStatePlayGame.player.animComponent.GetAnimInfo(AnimationState.DOWN_IDLE), true);
            currentAnim.body = GameStatePlayGame.player.animComponent.activeAnim.body;
            currentAnim.SetHeadType(GameStatePlayGame.player.animComponent.activeAnim.head, false);
            changedToAdult = false;

            // Outside the sandbox the breakdown is skipped and the countdown starts at once. For
            // example, a tax of 3 gives 3 * 60 + 120 = 300 frames.
            if (!GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
                counterCurrent = GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount() * TICK_TIME + TICK_TIME * 2;
            return base.InitForUse();
        }

        internal override void Draw(BaseGame game)
        {
            // yEnds is used as the x coordinate of the right-aligned value column: 440 + 350 =
            // 790.
            int yStart = 100, xStart = 440, yEnds = xStart + 350;
            if (counterCurrent == -1)
            {
                // The breakdown panel is built from one sprite, drawn whole and then as partial
                // rectangles stacked beneath it.
                UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6332, new Point(xStart - 30, 70));
                UI_Helpers.DrawPartialSprite(game, 6332, new Point(xStart + 140, 70), new Rectangle(20, 0, 115, -1));
                UI_Helpers.DrawPartialSprite(game, 6332, new Point(xStart - 30, 170), new Rectangle(0, 20, -1, 110));
                UI_Helpers.DrawPartialSprite(game, 6332, new Point(xStart + 140, 170), new Rectangle(20, 20, 115, 110));
                UI_Helpers.DrawPartialSprite(game, 6332, new Point(xStart - 30, 270), new Rectangle(0, 20, -1, 110));
                UI_Helpers.DrawPartialSprite(game, 6332, new Point(xStart + 140, 270), new Rectangle(20, 20, 115, 110));


                game.DrawStyledString("Deaths", new Vector2(xStart, yStart), TextStyleEnum.FULL_BLACK, TextAlignment.LEFT, null);
                game.DrawStyledString(GameStatePlayGame.saveData.PlayerData.tax.deaths.ToString(), new Vector2(yEnds, yStart), TextStyleEnum.FULL_BLACK, TextAlignment.RIGHT, null);

                yStart += 40;

                // Each taxed item gets its own 40-pixel row below the deaths row.
                foreach (FWTaxedItem taxItem in GameStatePlayGame.saveData.PlayerData.tax.TaxedItems)
                {
                    game.DrawStyledString(taxItem.name, new Vector2(xStart, yStart), TextStyleEnum.FULL_BLACK, TextAlignment.LEFT, null);
                    game.DrawStyledString(taxItem.years.ToString(), new Vector2(yEnds, yStart), TextStyleEnum.FULL_BLACK, TextAlignment.RIGHT, null);

                    yStart += 40;
                }

                game.DrawStyledString("Years to take", new Vector2(xStart, 420), TextStyleEnum.FULL_BLACK, TextAlignment.LEFT, GlobalFonts.HeadingsFont);
                // Years still to take are the tax amount minus the years already counted.
                game.DrawStyledString((GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount() - yearIncrement).ToString(), new Vector2(yEnds, 420), TextStyleEnum.FULL_BLACK, TextAlignment.RIGHT, GlobalFonts.HeadingsFont);

            }
            else
            {
                // During and after the countdown, the breakdown is replaced by a black background.
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black);
                game.DrawStyledString("Years to take", new Vector2(xStart + 70, 420), TextStyleEnum.FULL_BLACK, TextAlignment.LEFT, GlobalFonts.HeadingsFont);
                game.DrawStyledString((GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount() - yearIncrement).ToString(), new Vector2(xStart + 320, 420), TextStyleEnum.FULL_BLACK, TextAlignment.RIGHT, GlobalFonts.HeadingsFont);

            }
            

            if (counterCurrent == -1 && !Finished)
            {
                mouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "E", "Accept", new Point(540, BaseGame.GameWindowHeight - 80), 0, 1);
            }

            if (counterCurrent == -2 && !Finished)
            {
                mouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "E", "Continue", new Point(540, BaseGame.GameWindowHeight - 80), 0, 1);
            }

            

            // The mirror is shown while counting and at -2, but not during the breakdown.
            if (counterCurrent != -1)
            {
                UI_Helpers.DrawSprite(game, 6637, UIPositionManager.TaxMirror.OnScreenPosition, Color.White);
                if (AgeTransition == -1)
                {
                    // Portraits at adult age are drawn 18 pixels higher than child portraits.
                    currentAnim.Draw(game, new Rectangle(UIPositionManager.TaxMirrorPlayer.OnScreenPosition.X,
                    IsStillKidWithIncrementChange() ? UIPositionManager.TaxMirrorPlayer.OnScreenPosition.Y
                    : UIPositionManager.TaxMirrorPlayer.OnScreenPosition.Y - 18, 128, 128), Color.White, 
                    GameStatePlayGame.player.animComponent.PaletteSwap, false);
                }
                else
                {
                    // From 300 down to 221 the current model fades out with alpha (AgeTransition -
                    // 220) / 80, so 260 gives 0.5. From 220 to 141 it is drawn as a black
                    // silhouette, and from 140 down it is drawn normally.
                    if (AgeTransition > AdultAppearsTick)
                        currentAnim.Draw(game, new Rectangle(UIPositionManager.TaxMirrorPlayer.OnScreenPosition.X,
                        UIPositionManager.TaxMirrorPlayer.OnScreenPosition.Y, 128, 128), Color.White * ((float)(AgeTransition - AdultAppearsTick) / (AgeTransitionTime - AdultAppearsTick)),
                        GameStatePlayGame.player.animComponent.PaletteSwap, false);
                    else
                        if (AgeTransition > FlashTick)
                            currentAnim.Draw(game, new Rectangle(UIPositionManager.TaxMirrorPlayer.OnScreenPosition.X,
                            IsStillKidWithIncrementChange() ? UIPositionManager.TaxMirrorPlayer.OnScreenPosition.Y
                            : UIPositionManager.TaxMirrorPlayer.OnScreenPosition.Y - 18, 128, 128), Color.Black, 
                            GameStatePlayGame.player.animComponent.PaletteSwap, false);
                    else
                                currentAnim.Draw(game, new Rectangle(UIPositionManager.TaxMirrorPlayer.OnScreenPosition.X,
                                IsStillKidWithIncrementChange() ? UIPositionManager.TaxMirrorPlayer.OnScreenPosition.Y
                                : UIPositionManager.TaxMirrorPlayer.OnScreenPosition.Y - 18, 128, 128), Color.White, 
                                GameStatePlayGame.player.animComponent.PaletteSwap, false);

                                
                }
                // The tens and units digits of the counted age pick sprite offsets. For example,
                // age 17 draws 6638 + 1 and then 6638 + 7.
                UI_Helpers.DrawSprite (game, 6638 + (initialAge + yearIncrement) / 10, new Point(UIPositionManager.TaxMirror.OnScreenPosition.X + 96, UIPositionManager.TaxMirror.OnScreenPosition.Y + 264), Color.White);
                UI_Helpers.DrawSprite (game, 6638 + (initialAge + yearIncrement) % 10, new Point(UIPositionManager.TaxMirror.OnScreenPosition.X + 120, UIPositionManager.TaxMirror.OnScreenPosition.Y + 264), Color.White);
            }


            // The white overlay is shown for AgeTransition 101 to 139 with alpha (AgeTransition -
            // 100) / 40, so 139 gives 0.975 and 120 gives 0.5.
            if (AgeTransition != -1 && AgeTransition < FlashTick && AgeTransition > FlashTick - FlashDuration)
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White * ((FlashDuration - (FlashTick - AgeTransition)) / (float)FlashDuration));
            }
        }

        /// <summary>
        /// Tests the counted age shown in the mirror rather than player.Age.
        /// </summary>
        private bool IsStillKidWithIncrementChange()
        {
            return initialAge + yearIncrement < ScriptSim_NPC.AdultChange;
        }
        internal override void ResolutionChange()
        {
          
        }

        internal override void Update()
        {
            currentAnim.Update(null);
            if (counterCurrent == -1)
            {
                if ((GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept) ||
                    GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT))
                {
                    // Uses the same countdown length as the non-sandbox path in InitForUse.
                    counterCurrent = (GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount()) * TICK_TIME + TICK_TIME * 2;
                }
            }
            else if (counterCurrent == -2)
            {
                if ((GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept) ||
                    GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT))
                {
                    // The tax amount is read here and consumed by the loop before tax.Reset runs.
                    // The loop advances the tree and the save year once for each year taken.
                    int yearsTaken = GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount();
                    for (int i = 0; i < yearsTaken; i++)
                    {
                        GameStatePlayGame.saveData.PlayerData.KynseedTree.CurrentYear.Taxed = true;
                        GameStatePlayGame.saveData.PlayerData.KynseedTree.NewYear();
                        GameStatePlayGame.saveData.CurrentYear++;
                    }
                    GameStatePlayGame.saveData.orphanage.UpdateChoices();
                    GameStatePlayGame.saveData.PlayerData.tax.Reset();
                    GameStatePlayGame.saveData.UpdateShopAccounting();
                    // Once the player's age reaches AdultChange, the player character is switched
                    // to the gender-specific entry.
                    if (GameStatePlayGame.player.Age >= ScriptSim_NPC.AdultChange)
                        GameStatePlayGame.SetPlayerCharacter(GameStatePlayGame.player.PlayerGender == Gender.Female ? 117 : 118);
                    if (!GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
                        GameStatePlayGame.ReturnFromFairweather (true);
                    Finished = true;
                }
            }
            else
            {
                // The frame count only advances when no age transition is playing.
                if (AgeTransition == -1)
                {
                    counterCurrent--;
                    // With a debugger attached and OemPlus held, the counter snaps down to a
                    // multiple of TICK_TIME, so a year is counted on every frame.
                    if (System.Diagnostics.Debugger.IsAttached && BaseGame.IsKeyDown_Old(Keys.OemPlus, false))
                        counterCurrent -= counterCurrent % TICK_TIME;

                }
                else
                {
                    AgeTransition--;
                    // At AdultAppearsTick the portrait becomes the adult model. Hair is reapplied
                    // to that model, and skin colour to both gendered models.
                    if (AgeTransition == AdultAppearsTick)
                    {
                        
                        currentAnim = new ActiveAnimation(CharacterManager.Characters[GameStatePlayGame.player.PlayerGender == Gender.Female ?
                            117 : 118].TryGettingState(AnimationState.DOWN_IDLE), true);
                        if (GameStatePlayGame.currentHair != 0)
                            GameStatePlayGame.SetHairColor(0, GameStatePlayGame.currentHair,
                                CharacterManager.Characters[GameStatePlayGame.player.PlayerGender == Gender.Female ? 117 : 118]);
                        if (GameStatePlayGame.saveData.PlayerData.skinColor != 0)
                        {
                            GameStatePlayGame.SetSkinColor(0, GameStatePlayGame.saveData.PlayerData.skinColor,
                                CharacterManager.Characters[GameStatePlayGame.player.PlayerGender == Gender.Female ? 117 : 118]);
                            GameStatePlayGame.SetSkinColor(0, GameStatePlayGame.saveData.PlayerData.skinColor,
                                CharacterManager.Characters[GameStatePlayGame.player.PlayerGender == Gender.Female ? 118 : 117]);
                        }
                        currentAnim.body = GameStatePlayGame.player.PlayerGender == Gender.Female ? BodyVariant.AF :
                            BodyVariant.AM;
                        currentAnim.SetHeadType(GameStatePlayGame.player.animComponent.activeAnim.head, false);
                    }
                    
                }
                // A year is added whenever the counter sits on a multiple of 60 and fewer years
                // than the tax have been counted. From 300 with a tax of 3, years land at 240, 180
                // and 120, then 60 and 0 pass with no change.
                if (counterCurrent % TICK_TIME == 0 && yearIncrement < GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount())
                {
                    yearIncrement++;
                    // The clock sound plays on every other year increment.
                    if (countTicks++ % 2 == 0)
                    {
                        SoundManager.Play("Life Mirror Clock", 1, 0, 0);
                    }
                    // Reaching adult age starts the transition. Decrementing the counter moves it
                    // off the multiple of 60, so no further year is added while it stays frozen
                    // during the pause.
                    if (initialAge + yearIncrement == ScriptSim_NPC.AdultChange && !changedToAdult)
                    {
                        changedToAdult = true;
                        AgeTransition = AgeTransitionTime;
                        counterCurrent--;

                    }
                }
                // When the countdown runs out, the screen moves to the Continue state.
                if (counterCurrent <= 0)
                    counterCurrent = -2;
            }
        }
    }
}
