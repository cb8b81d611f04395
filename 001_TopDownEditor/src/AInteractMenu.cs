	/*
	 * Runs a four-way interaction menu. Init looks up the icon textures once, and Setup stores the
	 * flags for the current target. Each frame, Update moves the choice from the stick, the mouse
	 * or the arrow keys, then reports whether a confirm input came; Draw paints the four icons
	 * around a screen point. Update and Draw share chosen and selectedFlip, because a new choice
	 * restarts the blink counter that Draw counts down. The caller reads chosen after Update
	 * returns true, and ResetOptions clears it before the menu is shown again.
	 */
	using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    class AInteractMenu
    {
        private bool NPC;
        private bool Rideable; 
        private bool Selling;

        /// <summary>
        /// Public so the caller can read the result. It stays NONE until some direction input
        /// selects an option, so a confirm straight after ResetOptions reports NONE.
        /// </summary>
        public ChosenOption chosen = ChosenOption.NONE;

        int HeldCount = 0;
        StickDirection currentDir = StickDirection.NONE;

        int BackgroundSpriteIdx;

        /// <summary>
        /// Each pair holds an inactive and an active texture index. On the selected icon,
        /// DrawInteractIcon alternates between the two.
        /// </summary>
        int FollowAnimalInactive;
        int FollowAnimalActive;

        int FollowHumanInactive;
        int FollowHumanActive;

        int PetInactive;
        int PetActive;

        int GiftInactive;
        int GiftActive;

        int RideInactive;
        int RideActive;

        int TalkInactive;
        int TalkActive;

        int CancelInactive;
        int CancelActive;

        int QuestionInactive;
        int QuestionActive;

        /// <summary>
        /// Multiplies Color.White, so a disabled gift or command icon is drawn at a quarter of its
        /// colour and opacity.
        /// </summary>
        float INACTIVE_ALPHA = 0.25f;

        private bool CanGift = true;
        private bool CanFollow = true;

        /// <summary>
        /// Blink counter, counted down once per Draw. It starts at 1, so the first Draw shows the
        /// inactive texture and then wraps the counter to TOTAL_FLIP_COUNT.
        /// </summary>
        private int selectedFlip = 1;

        /// <summary>
        /// With a total of 60, the selected icon shows its active texture while the counter is 31
        /// to 60 and its inactive one while it is 1 to 30, giving thirty frames each.
        /// </summary>
        private int INACTIVE_FLIP_COUNT = 30;
        private int TOTAL_FLIP_COUNT = 60;

        #region A Menu

        /// <summary>
        /// Must run before Draw, since Draw and DrawInteractIcon only use the indexes stored here.
        /// </summary>
        internal void Init()
        {
            BackgroundSpriteIdx = BaseGame.GetBackgroundTextureIndex("Button");

            FollowAnimalInactive = BaseGame.GetBackgroundTextureIndex("petfollow01");
            FollowAnimalActive = BaseGame.GetBackgroundTextureIndex("petfollow02");

            FollowHumanInactive = BaseGame.GetBackgroundTextureIndex("followhuman01");
            FollowHumanActive = BaseGame.GetBackgroundTextureIndex("followhuman02");

            PetInactive = BaseGame.GetBackgroundTextureIndex("pet01");
            PetActive = BaseGame.GetBackgroundTextureIndex("pet02");

            GiftInactive = BaseGame.GetBackgroundTextureIndex("p01");
            GiftActive = BaseGame.GetBackgroundTextureIndex("p02");

            RideInactive = BaseGame.GetBackgroundTextureIndex("pig01");
            RideActive = BaseGame.GetBackgroundTextureIndex("pig02");

            TalkInactive = BaseGame.GetBackgroundTextureIndex("talk01");
            TalkActive = BaseGame.GetBackgroundTextureIndex("talk02");

            CancelInactive = BaseGame.GetBackgroundTextureIndex("x01");
            CancelActive = BaseGame.GetBackgroundTextureIndex("x02");

            QuestionInactive = BaseGame.GetBackgroundTextureIndex("question");
            QuestionActive = BaseGame.GetBackgroundTextureIndex("question02");
        }

        /// <summary>
        /// Returns true on the frame a confirm input comes. The selection step always runs first,
        /// so a direction and a confirm given in the same frame confirm the new choice.
        /// </summary>
        internal bool Update(Point centre)
        {
            return ReleaseAMethod(centre);
        }

        private bool HoldDirectionMethod()
        {
            #region Hold to Release

            if (BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
            {
                StickDirection newDir = BaseGame.GetLeftStickAsDirection();

                if (newDir != StickDirection.DOWN && newDir != StickDirection.NONE && currentDir == newDir)
                {
                    HeldCount += 3;
                }
                else
                {
                    HeldCount = 0;
                    currentDir = newDir;
                }

                if (HeldCount > 5)
                {
                    switch (currentDir)
                    {
                        case StickDirection.LEFT:
                            ChooseOption(ChosenOption.TALK);
                            break;
                        case StickDirection.RIGHT:
                            ChooseOption(ChosenOption.COMMAND);
                            break;
                        case StickDirection.UP:

                            ChooseOption(ChosenOption.GIFT);
                            break;
                        default:
                            ChooseOption(ChosenOption.DISMISS);
                            break;
                    }
                }

                return false;
            }

            return true;

            #endregion
        }

        /// <summary>
        /// Only a real change plays the tick and zeroes selectedFlip. The next Draw shows the
        /// inactive texture for that one frame, then wraps the counter to 60, so the new icon
        /// begins its active half.
        /// </summary>
        void ChooseOption(ChosenOption potentialNewChoice)
        {
            if (potentialNewChoice != chosen)
            {
                chosen = potentialNewChoice;
                SoundManager.PlaySound("UITick");

                selectedFlip = 0;
            }
        }

        private bool ReleaseAMethod(Point centre)
        {
            // Set Option
            StickDirection newDir = (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride) ?
                BaseGame.GetLeftStickAsDirection() :
                BaseGame.GetDirectionFromVector(BaseGame.mouseInput.GetMouseDirectionRelativeToPosition(centre));

            // NONE leaves chosen as it was, so letting go of the stick keeps the last choice. UP
            // is ignored while CanGift is false, but RIGHT picks COMMAND even when CanFollow is
            // false; CanFollow only fades that icon.
            switch (newDir)
            {
                case StickDirection.LEFT:
                    ChooseOption(ChosenOption.TALK);
                    break;
                case StickDirection.RIGHT:
                    ChooseOption(ChosenOption.COMMAND);
                    break;
                case StickDirection.UP:
                    if (CanGift)
                    {
                        ChooseOption(ChosenOption.GIFT);
                    }
                    break;
                case StickDirection.DOWN:
                    ChooseOption(ChosenOption.DISMISS);
                    break;
            }

            // Arrow keys are read after the stick or mouse, so they win when both are given. Only
            // the first held key in the order Left, Up, Right, Down counts, and Up held without
            // CanGift falls through to Right and Down.
            if (BaseGame.IsKeyDown(Keys.Left))
            {
                ChooseOption(ChosenOption.TALK);
            }
            else if (BaseGame.IsKeyDown(Keys.Up) && CanGift)
            {
                ChooseOption(ChosenOption.GIFT);
            }
            else if (BaseGame.IsKeyDown(Keys.Right))
            {
                ChooseOption(ChosenOption.COMMAND);
            }
            else if (BaseGame.IsKeyDown(Keys.Down))
            {
                ChooseOption(ChosenOption.DISMISS);
            }

            // Any one of three inputs confirms: gamepad A, key E or a right click.
            if (BaseGame.WasButtonPressed(Buttons.A) || 
                BaseGame.WasKeyPressed(Keys.E) || 
                BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the choice is cleared; the flags from Setup and the blink counter are kept.
        /// </summary>
        public void ResetOptions()
        {
            chosen = ChosenOption.NONE;
        }

        internal void Draw(BaseGame game, Point centre)
        {
            float scaleInfluence = (float) Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5);

            // Picks the left slot's inactive texture by target kind. NPC wins over Rideable, and a
            // target that is neither gets the pet icon; the active texture in the call below
            // follows the same order.
            int rideActive = 0;

            // Draw Background
            if (NPC)
            {
                rideActive = TalkInactive;
            }
            else if (Rideable)
            {
                rideActive = RideInactive;
            }
            else
            {
                rideActive = PetInactive;
            }

            // Icons are 100-pixel squares around centre: left at x-150, top at y-150, right at
            // x+50 and bottom at y+50, which leaves the middle square from -50 to +50 empty. For
            // centre (400,300), the left icon covers (250,250) to (350,350).
            DrawInteractIcon(game, new Rectangle(centre.X - 150, centre.Y - 50, 100, 100), chosen == ChosenOption.TALK, NPC ? TalkActive : Rideable ? RideActive : PetActive, rideActive, 1);
            DrawInteractIcon(game, new Rectangle(centre.X - 50, centre.Y - 150, 100, 100), chosen == ChosenOption.GIFT, GiftActive, GiftInactive, CanGift ? 1 : INACTIVE_ALPHA);

            // For an NPC the right slot shows the question icon; otherwise it shows the
            // animal-follow icon. Either one fades when CanFollow is false.
            if (NPC)
            {
                DrawInteractIcon(game, new Rectangle(centre.X + 50, centre.Y - 50, 100, 100), chosen == ChosenOption.COMMAND, QuestionActive, QuestionInactive, CanFollow ? 1 : INACTIVE_ALPHA);
            }
            else
            {
                DrawInteractIcon(game, new Rectangle(centre.X + 50, centre.Y - 50, 100, 100), chosen == ChosenOption.COMMAND, NPC ? FollowHumanActive : FollowAnimalActive, NPC ? FollowHumanInactive : FollowAnimalInactive, CanFollow ? 1 : INACTIVE_ALPHA);
            }

            DrawInteractIcon(game, new Rectangle(centre.X - 50, centre.Y + 50, 100, 100), chosen == ChosenOption.DISMISS, CancelActive, CancelInactive, 1);

            // Counted down only after all icons are drawn, so every icon in one frame sees the
            // same counter value.
            selectedFlip--;
            if (selectedFlip <= 0)
            {
                selectedFlip = TOTAL_FLIP_COUNT;
            }
        }

        /// <summary>
        /// A selected icon gets the button background drawn first at full colour, then its own
        /// texture on top, faded by iconAlpha. The active texture shows only in the upper half of
        /// the blink cycle.
        /// </summary>
        private void DrawInteractIcon(BaseGame game, Rectangle location, bool selected, int selectedIdx, int textureIdx, float iconAlpha)
        {
            int textureToShow = textureIdx;

            if(selected)
            { 
                game.DrawBackgroundTexture(BackgroundSpriteIdx, location, Color.White);
                if (selectedFlip > INACTIVE_FLIP_COUNT) textureToShow = selectedIdx;
            }

            game.DrawBackgroundTexture(textureToShow, location, Color.White * iconAlpha);
        }

        /// <summary>
        /// Call before showing the menu for a target. CanGift gates both the gift choice and that
        /// icon's alpha, while CanFollow only sets the command icon's alpha.
        /// </summary>
        internal void Setup(bool isNPC, bool rideable, bool selling, bool canGift, bool canFollow)
        {
            NPC = isNPC;
            Rideable = rideable;
            Selling = selling;
            CanGift = canGift;
            CanFollow = canFollow;
        }

        #endregion
    }

}
