/*
 * Runs a character-creation sequence in which the player picks a father index, then a mother
 * index, then a gender. Update steps a state machine from BEGIN through CHOOSE_FATHER,
 * CHOOSE_MOTHER and CHOOSE_GENDER to END, moving on each time E or gamepad A is pressed, and sets
 * Finished on reaching END. Draw renders stacked cards for the parent choices and a gender label
 * for the current state. The caller polls Finished and can call ResetState to start again; the
 * chosen indices and IsMale are kept across a reset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using MonoProtoFramework;

namespace TopDownEditor
{
    class UI_Intro
    {
        /// <summary>
        /// Ordered steps of the sequence. Update only ever moves forward through them, and only
        /// ResetState goes back to BEGIN.
        /// </summary>
        enum IntroState
        {
            BEGIN,
            CHOOSE_FATHER,
            CHOOSE_MOTHER,
            CHOOSE_GENDER,
            END
        }

        private PlayerEntity playerEntity;
        private IntroState currentState = IntroState.BEGIN;
        public bool Finished { get; internal set; }

        private bool ChosenParents = false;

        /// <summary>
        /// The parent indices are clamped to the range 0 to the max inclusive. Draw only draws
        /// cards with i below the max, so an index of 10 leaves no cards showing.
        /// </summary>
        private int MaxFather = 10;
        private int FatherIDX = 0;
        private int MaxMother = 10;
        private int MotherIDX = 0;
        public bool IsMale = true;

        /// <summary>
        /// Card layout in pixels: father cards span x 225 to 625 and mother cards span x 925 to
        /// 1325, each 400 wide.
        /// </summary>
        int startY = 100;
        int fatherStartX = 225;
        int motherStartX = 1000 - 75;
        int cardWidth = 500 - 100;

        public UI_Intro(PlayerEntity playerEntity)
        {
            this.playerEntity = playerEntity;
        }

        internal void Update() 
        {
            switch(currentState)
            {
                case IntroState.BEGIN:
                    {
                        // BEGIN lasts a single Update and then hands over to the father choice.
                        currentState = IntroState.CHOOSE_FATHER;
                        break;
                    }
                case IntroState.CHOOSE_FATHER:
                    {
                        // The confirm check comes before the arrow checks, so an arrow pressed in
                        // the same frame still changes FatherIDX after the state has moved on.
                        if (BaseGame.WasKeyPressed(Keys.E) || BaseGame.WasButtonPressed(Buttons.A))
                        {
                            currentState = IntroState.CHOOSE_MOTHER;
                        }
                        if (BaseGame.WasKeyPressed(Keys.Up) || BaseGame.WasButtonPressed(Buttons.LeftThumbstickUp) || BaseGame.WasButtonPressed(Buttons.DPadUp))
                        {
                            // Up raises the index, hiding one more card from the top of the stack.
                            // A press at the max has no effect.
                            FatherIDX++;
                            if (FatherIDX > MaxFather)
                            {
                                FatherIDX = MaxFather;
                            }
                        }
                        if (BaseGame.WasKeyPressed(Keys.Down) || BaseGame.WasButtonPressed(Buttons.LeftThumbstickDown) || BaseGame.WasButtonPressed(Buttons.DPadDown))
                        {
                            // Down lowers the index, bringing back the card above. A press at 0
                            // has no effect.
                            FatherIDX--;
                            if (FatherIDX < 0)
                            {
                                FatherIDX = 0;
                            }
                        }
                        break;
                    }
                case IntroState.CHOOSE_MOTHER:
                    {
                        if (BaseGame.WasKeyPressed(Keys.E) || BaseGame.WasButtonPressed(Buttons.A))
                        {
                            currentState = IntroState.CHOOSE_GENDER;
                        }

                        // Mother selection uses the same clamped up/down rules as the father
                        // choice, with its own index and max.
                        if (BaseGame.WasKeyPressed(Keys.Up) || BaseGame.WasButtonPressed(Buttons.LeftThumbstickUp) || BaseGame.WasButtonPressed(Buttons.DPadUp))
                        {
                            MotherIDX++;
                            if (MotherIDX > MaxMother)
                            {
                                MotherIDX = MaxMother;
                            }
                        }
                        if (BaseGame.WasKeyPressed(Keys.Down) || BaseGame.WasButtonPressed(Buttons.LeftThumbstickDown) || BaseGame.WasButtonPressed(Buttons.DPadDown))
                        {
                            MotherIDX--;
                            if (MotherIDX < 0)
                            {
                                MotherIDX = 0;
                            }
                        }
                        break;
                    }
                case IntroState.CHOOSE_GENDER:
                    {
                        if (BaseGame.WasKeyPressed(Keys.E) || BaseGame.WasButtonPressed(Buttons.A))
                        {
                            currentState = IntroState.END;
                        }

                        // Any arrow or D-pad direction toggles the gender, so there are only two
                        // states to flip between.
                        if (BaseGame.WasButtonPressed(Buttons.DPadLeft) || BaseGame.WasKeyPressed(Keys.Left) || BaseGame.WasButtonPressed(Buttons.DPadRight) || 
                            BaseGame.WasKeyPressed(Keys.Right) || BaseGame.WasButtonPressed(Buttons.DPadUp) || BaseGame.WasKeyPressed(Keys.Up) || 
                            BaseGame.WasButtonPressed(Buttons.DPadDown) || BaseGame.WasKeyPressed(Keys.Down))
                        {
                            IsMale = !IsMale;
                        }
                        break;
                    }
                case IntroState.END:
                    {
                        // END stays set, so Finished keeps returning true on every later Update
                        // until ResetState is called.
                        Finished = true;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Only the state and Finished are reset. FatherIDX, MotherIDX and IsMale keep their last
        /// values for the next run.
        /// </summary>
        internal void ResetState() 
        {
            currentState = IntroState.BEGIN;
            Finished = false;
        }

        internal void Draw(BaseGame game) 
        {
            game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), Color.White);

            // Both parent stacks are drawn during either parent step, so the father choice stays
            // visible while the mother is chosen.
            if (currentState == IntroState.CHOOSE_FATHER || currentState == IntroState.CHOOSE_MOTHER)
            {
                for (int i = 0; i < MaxFather; i++)
                {
                    // Cards below the chosen index are skipped and each card sits 40 pixels below
                    // the last. For example, FatherIDX 3 draws cards 3 to 9 with tops from y 220
                    // to y 460.
                    if (i >= FatherIDX)
                    {
                        game.DrawColoredRectangle(new Rectangle(fatherStartX, startY + i * 40, cardWidth, 100 * 3), Color.Black);
                        // The orange fill starts 2 pixels lower and is 2 pixels shorter than the
                        // black one, so only a 2-pixel black edge shows along the top of each
                        // card.
                        game.DrawColoredRectangle(new Rectangle(fatherStartX, startY + i * 40 + 2, cardWidth, 100 * 3 - 2), Color.Orange);
                    }
                }
                for (int i = 0; i < MaxMother; i++)
                {                    
                    if (i >= MotherIDX)
                    {
                        game.DrawColoredRectangle(new Rectangle(motherStartX, startY + i * 40, cardWidth, 100 * 3), Color.Black);
                        game.DrawColoredRectangle(new Rectangle(motherStartX, startY + i * 40 + 2, cardWidth, 100 * 3 - 2), Color.Orange);
                    }
                }
            }

            // In BEGIN and END no label or cards are drawn, only the white background.
            if (currentState == IntroState.CHOOSE_GENDER)
            {
                game.DrawString(IsMale ? "Male" : "Female", new Vector2(BaseGame.GameWindowWidth/2, 400), Color.Red, MonoProtoFramework.GlobalFonts.HeadingsFont, true);
            }
            else if (currentState == IntroState.CHOOSE_FATHER)
            {
                game.DrawString("Choosing Father " + FatherIDX, new Vector2(300, 400), Color.Red, MonoProtoFramework.GlobalFonts.HeadingsFont);
            }
            else if (currentState == IntroState.CHOOSE_MOTHER)
            {
                game.DrawString("Choosing Mother " + MotherIDX, new Vector2(300, 400), Color.Red, MonoProtoFramework.GlobalFonts.HeadingsFont);
            }
        }
    }
}
