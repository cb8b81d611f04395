/*
 * A flour mill screen where holding the secondary mouse button or the right trigger spins a
 * millstone sprite, and each time its angle enters a window around a random target angle one wheat
 * of the selected rating becomes one flour of that rating. Left and right inputs cycle the rating
 * from 1 to 5, skipping ratings the player has no wheat for. Draw shows per-rating wheat counts
 * and the flour gained since InitForUse took its snapshot. Cleanup removes every input action
 * registered under ID 9 and stops the looping grind sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class UI_FlourMill : UI_ScreenBase
    {
        public UI_FlourMill(PlayerEntity parent) : base(parent)
        {
        }

        /// <summary>
        /// Flour count captured in InitForUse, subtracted in Draw so the label shows only flour
        /// made while this screen is open.
        /// </summary>
        private int initialflour = 0;

        /// <summary>
        /// Wheat rating being ground, kept between 1 and 5 by the press handlers; Draw highlights
        /// the count at this rating.
        /// </summary>
        private int selectedRating = 1;

        /// <summary>
        /// Degrees added per Update while grinding. CompleteFlour lowers it by 0.2 (1.4, 1.2, 1.0,
        /// 0.8, 0.6, about 0.4) and a click or trigger release puts it back to 1.4.
        /// </summary>
        private float rotateamount = 1.4f;

        /// <summary>
        /// Current millstone angle in degrees, wrapped by Update so it stays at or below 360.
        /// </summary>
        private float rotation = 0;

        /// <summary>
        /// Pixel lift of the flour box. CompleteFlour sets it to 20 and Update takes 3 off per
        /// frame (20, 17, … 2, then clamped to 0).
        /// </summary>
        private int resultpopup = 0;

        /// <summary>
        /// Angle at which the next flour completes; a hit is any rotation strictly within 3 degrees
        /// either side.
        /// </summary>
        private float targetrotation = 170;

        /// <summary>
        /// Looping grind sound, non-null only while it is playing, so it is started once and faded
        /// or stopped once.
        /// </summary>
        private SoundEffectInstance playerActionSound;

        /// <summary>
        /// Records that the trigger was held, so that its release can be detected as the moment to
        /// reset the spin speed.
        /// </summary>
        private bool righttriggerdown = false;

        /// <summary>
        /// Angle recorded at each completion; shifted by 360 together with rotation when the angle
        /// wraps.
        /// </summary>
        private float startrotation = 0;

        internal override void Draw(BaseGame game)
        {
            Point scale = BaseGame.allSprites.sprites[7499].sourceSize * new Point(2);
            // Draws the millstone at double its source size, rotated about its centre by the
            // current angle.
            game.DrawSprite(BaseGame.allSprites.sprites[7499], new Rectangle(UIPositionManager.FlourMillSprite.OnScreenPosition, scale), Color.White, rotation, (BaseGame.allSprites.sprites[7499].sourceSize / new Point(2)).ToVector2());
            game.DrawStyledString("Wheat", UIPositionManager.FlourMillWheat.OnScreenPosition.ToVector2(), TextStyleEnum.C3, TextAlignment.MIDDLE);
            new UI_TileBox(new Rectangle(UIPositionManager.FlourMillWheat.OnScreenPosition.X - 75, UIPositionManager.FlourMillWheat.OnScreenPosition.Y - 15, 70, 70), GameStatePlayGame.SimpleTileBoxSource).Draw(game);
            UI_Helpers.DrawExpandedSprite(game, LootManager.FullItemLookup[14].spriteIdx, UIPositionManager.FlourMillWheat.OnScreenPosition + new Point(-60, 0), Color.White);

            // One count per rating 1 to 5, spaced 40 px apart; the selected rating uses style C4.
            for (int i = 0; i < 5; i++)
            {
                game.DrawStyledString(GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(14, i + 1).ToString(), UIPositionManager.FlourMillWheat.OnScreenPosition.ToVector2() + new Vector2(i * 40, 20), (i + 1 == selectedRating) ? TextStyleEnum.C4 : TextStyleEnum.C3, TextAlignment.MIDDLE);
            }

            // Net flour since opening; the box and icon below rise by resultpopup to animate a new
            // result.
            game.DrawStyledString((GameStatePlayGame.player.Inventory.GetItemIDCount(326) - initialflour) + " Flour", UIPositionManager.FlourMillResult.OnScreenPosition.ToVector2(), TextStyleEnum.C3, TextAlignment.MIDDLE);
            new UI_TileBox(new Rectangle(UIPositionManager.FlourMillResult.OnScreenPosition.X - 75, UIPositionManager.FlourMillResult.OnScreenPosition.Y - 15 - resultpopup, 70, 70), GameStatePlayGame.SimpleTileBoxSource).Draw(game);
            UI_Helpers.DrawExpandedSprite(game, LootManager.FullItemLookup[326].spriteIdx, UIPositionManager.FlourMillResult.OnScreenPosition + new Point(-60, -resultpopup), Color.White);

            // Shows the mouse hint or "RT" depending on which input device was used last.
            if (!BaseGame.LastUsedController)
            {
                UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetSecondaryMouseSprite()), "Grind", UIPositionManager.FlourMillCI.OnScreenPosition, false, 0);

            }
            else
            {
                UI_Helpers.DrawControlIndicator(game, "RT", "Grind", UIPositionManager.FlourMillCI.OnScreenPosition);
            }
        }

        internal override void ResolutionChange()
        {
        }

        public override bool InitForUse()
        {
            // Snapshot of the flour count that Draw subtracts from.
            initialflour = GameStatePlayGame.player.Inventory.GetItemIDCount(326);
            // D-pad, mapped UI keys and left stick all call the same handlers, and all use ID 9 so
            // Cleanup can drop them together.
            BaseGame.inputManager.AddKeyAction(new KeyBinding(9, Buttons.DPadLeft, KeyBindingType.DOWN, 0.2), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(9, Buttons.DPadRight, KeyBindingType.DOWN, 0.2), PressRight);
            GameStatePlayGame.keybindings.SetInputManagerAction(9, MappingLookup.UI_LEFT, KeyBindingType.DOWN, PressLeft, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(9, MappingLookup.UI_RIGHT, KeyBindingType.DOWN, PressRight, 0.2);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(9, StickDirection.LEFT, KeyBindingType.DOWN, 0.2), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(9, StickDirection.RIGHT, KeyBindingType.DOWN, 0.2), PressRight);
            return base.InitForUse();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Removes every binding added in InitForUse, so the handlers stop firing after the
            // screen closes.
            BaseGame.inputManager.RemoveAllKeyActionsForID(9);
            // Stops a sound still looping when the screen closes mid-grind.
            if(playerActionSound != null)
            {
                playerActionSound.Stop();
                playerActionSound.Dispose();
                playerActionSound = null;
            }
        }

        /// <summary>
        /// Moves up a rating, then keeps moving while the player has no wheat at it. Past 5 it
        /// wraps to 1 and stops searching, even if 1 is empty. Example: from 2 with wheat only at
        /// rating 4, it tries 3 (none) and settles on 4.
        /// </summary>
        private void PressRight()
        {
            selectedRating++;
            while (!CanMakeSomething())
            {
                selectedRating++;
                if (selectedRating > 5)
                {
                    selectedRating = 1;
                    break;
                }
            }
        }

        /// <summary>
        /// Moves down a rating, wrapping 1 to 5, then keeps moving down while no wheat is found.
        /// Once it drops below zero it jumps to 5 and stops. Example: from 4 with wheat only at 2,
        /// it tries 3 and then settles on 2.
        /// </summary>
        private void PressLeft()
        {
            if(selectedRating > 1)
            {
                selectedRating--;
            }
            else
            {
                selectedRating = 5;
            }
            while (!CanMakeSomething())
            {
                selectedRating--;
                if (selectedRating < 0)
                {
                    selectedRating = 5;
                    break;
                }
            }
        }

        internal override void Update()
        {
            CommonUpdate();
            // Exit only counts while buttonDownOnUI is set.
            if(buttonDownOnUI && IsExitKeyPressed())
            {
                Finished = true;
            }

            // Lowers the result popup 3 px per frame toward rest.
            if(resultpopup > 0)
            {
                resultpopup -= 3;
                if(resultpopup < 0)
                {
                    resultpopup = 0;
                }
            }
            // Grinding needs at least one wheat at the selected rating; otherwise any running
            // sound is faded out below.
            if (CanMakeSomething())
            {
                if (GameStatePlayGame.IsSecondaryMouseButtonPressed() || BaseGame.currentGamePadState.Triggers.Right > PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY)
                {
                    if(BaseGame.currentGamePadState.Triggers.Right > PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY)
                    {
                        righttriggerdown = true;
                    }
                    // From 0 at 1.4 per frame, the angle reaches 168.0 after 120 frames, inside
                    // the first window of 167 to 173.
                    rotation += rotateamount;
                    // Wraps the angle and moves startrotation by the same amount so the two stay
                    // aligned.
                    if(rotation > 360)
                    {
                        rotation -= 360;
                        startrotation -= 360;
                    }
                    // Steps are at most 1.4 degrees and the window is 6 wide, so the angle cannot
                    // pass the target unseen.
                    if(rotation > targetrotation-3 && rotation < targetrotation+3)
                    {
                        CompleteFlour();
                    }
                    // Starts the loop only once per press; the null check keeps a second instance
                    // from stacking.
                    if(playerActionSound == null)
                    {
                        playerActionSound = SoundManager.PlayLoopingSoundWithFadeIn("MillGrind", 0.1);
                    }
                }
                else
                {
                    if(playerActionSound != null)
                    {
                        SoundManager.FadeOutSound(playerActionSound, .2);
                        playerActionSound = null;
                    }
                }
                // A secondary click, or letting go of a trigger that was held, restores the
                // starting spin speed.
                if (GameStatePlayGame.IsSecondaryMouseButtonClicked() || (righttriggerdown && BaseGame.currentGamePadState.Triggers.Right <= PlayerEntity.MINIMUM_TRIGGER_SENSITIVITY))
                {
                    righttriggerdown = false;
                    rotateamount = 1.4f;
                }
            }
            else if(playerActionSound != null)
            {
                SoundManager.FadeOutSound(playerActionSound, .2);
                playerActionSound = null;
            }
        }

        /// <summary>
        /// Turns one wheat at the selected rating into one flour of the same rating, then picks the
        /// next target and slows the spin.
        /// </summary>
        private void CompleteFlour()
        {
            resultpopup = 20;
            // Raises a pickup event for the flour item before it is stored.
            GameStatePlayGame.player.eventsController.Add(EventType.PICKUP, 326);
            GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(326, selectedRating), false);
            GameStatePlayGame.player.Inventory.RemoveOneItemOfID(14, selectedRating);
            startrotation = rotation;
            // Next target is 160 to 179 degrees further on, wrapped below 360. Example: 170 + 170
            // = 340; 340 + 175 = 515, which wraps to 155.
            targetrotation += BaseGame.randgenerator.Next(160, 180);
            if(targetrotation > 360)
            {
                targetrotation -= 360;
            }

            // Speed floor: once it is down to about 0.4 it stops shrinking.
            if(rotateamount > .4f)
            {
                rotateamount -= .2f;
            }
        }

        bool CanMakeSomething()
        {
            // True when the player holds at least one wheat at the selected rating.
            return GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(14, selectedRating) > 0;
        }

        internal override void DebugAdd()
        {
            // Adds one wheat with a random rating from 1 to 5, since the upper bound of Next is
            // exclusive.
            GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(14, BaseGame.randgenerator.Next(1, 6)), false);
        }
    }
}
