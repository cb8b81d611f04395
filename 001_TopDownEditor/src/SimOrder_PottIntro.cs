/*
 * Scripts the opening sequence with this NPC. The NPC is held at a forced position while the order
 * shows a movement banner and waits for the player to step into a trigger area. It then fades from
 * white, plays the "Day1PottWalk" cutscene and holds the first conversation. The three questions
 * are answered by choosing an exit, so each answer is read in AdjustToLevelLoad from the exit used
 * when the level reloads in the NEXTSTEP state. Those answers are stored in save data and pick the
 * variant of question two. After the third answer, a closing conversation plays, and once the UI
 * is idle the farm map is loaded and the routine override is cleared. A looping sound gets louder
 * with each question.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using static MonoProtoFramework.Renderer;
using System.Linq;

namespace TopDownEditor
{
    public class SimOrder_PottIntro : SimOrder
    {

        public enum PottTaskState
        {
            ON_WAKEUP,
            ON_TRIGGER,
            ON_FADE_FINISHED,
            WAITING_TO_TALK,
            WAITING_FOR_TALK_END,
            NEXTSTEP,
            QUESTION,
            END,
            LEAVE,
            LEFT_INTRO_LEVEL
        }


        /// <summary>
        /// Set as the NPC's position on every Update; AdjustToLevelLoad moves it for the question
        /// scenes.
        /// </summary>
        Point location = new Point(4776, 2336);      // keytrigger 4583, 3766, 501, 181

        /// <summary>
        /// Starts at ON_WAKEUP, the first enum value.
        /// </summary>
        PottTaskState pottTaskState;

        public PottTaskState TaskState { get { return pottTaskState; } }


        /// <summary>
        /// Starts at 0 and goes up by one on each level load in NEXTSTEP. A value of 1 means the
        /// first question is being asked, and 4 means all three are answered.
        /// </summary>
        int question = 0;
        /// <summary>
        /// Set from the answer to question one; it picks the text key for question two.
        /// </summary>
        int question2variant = 1;

        Microsoft.Xna.Framework.Audio.SoundEffectInstance soundBells;

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            // Interaction and random dialogue are turned off for the intro; InternalCleanup turns
            // interaction, event lines and random lines back on.
            ScriptSim_NPC simnpc = sim as ScriptSim_NPC;
            simnpc.CanInteract = false;
            simnpc.DisableRandomDialogue();
            sim.layer = 3;  // on top of player

            // Starts silent; Update sets the volume from the question count.
            soundBells = SoundManager.PlayLoopingSound("FairweatherFootstepsLoop", 0);
        }


        protected override void InternalCleanup()
        {
            base.InternalCleanup();

            ScriptSim_NPC simnpc = sim as ScriptSim_NPC;
            simnpc.CanInteract = true;
            simnpc.CanSayEventLines = true;
            simnpc.talkComponent.AllowRandomLines = true;
        }


        public override SimActivity GetActivity()
        {
            return SimActivity.POTT_INTRO;
        }

        internal override int GetLevelForOrder()
        {
            return GameStatePlayGame.INTROMAPID;
        }

        internal override void AdjustToLevelLoad()
        {
            base.AdjustToLevelLoad();

            // Answers are read only when the level reloads while the order is in NEXTSTEP. Trace:
            // after Day1, question becomes 1 and nothing is recorded; the next reloads record the
            // answers to Q1, Q2 and Q3 as question goes to 2, 3 and 4, and question 4 goes to END.
            if (pottTaskState == PottTaskState.NEXTSTEP)
            {


                // Setup position in scene, as this is load in while paused
                location.X = 4776 + 2008;
                location.Y = 2150;

                question++;
                // If the exit name matches none of the cases, answer stays 0. Through the default
                // labels, that records the A1 value for the question.
                int answer = 0;
                switch (GameStatePlayGame.lastexitUsed.Name)
                {
                    case "Flickering Grotto_3":
                        answer = 1;
                        break;
                    case "Flickering Grotto_4":
                        answer = 2;
                        break;
                    case "Flickering Grotto_5":
                        answer = 3;
                        break;
                    case "Flickering Grotto_6":
                        answer = 4;
                        break;

                }

                // The answer to question one becomes the question-two variant; for example,
                // leaving by "Flickering Grotto_4" gives variant 2.
                if (question == 2)
                {
                    question2variant = answer;
                }

                if (question > 1)
                {
                    // The recorded answer belongs to the previous question, hence question - 1.
                    GameStatePlayGame.saveData.PlayerData.AddIntroAnswer(GetIntroAnswerEnumValue(question - 1, answer));
                }

                if (question <= 3)
                {
                    pottTaskState = PottTaskState.QUESTION;
                }
                else
                {
                    // After the third answer, no more questions are asked; SetUpQuestion is called
                    // with 0 and no key, and the closing talk follows.
                    GameStatePlayGame.player.SetUpQuestion(0, null, this.sim);
                    pottTaskState = PottTaskState.END;
                }

            }
        }

        /// <summary>
        /// Maps a question and answer pair to its enum value. The default labels treat any other
        /// question as question 1 and any other answer as answer 1, so (2, 0) gives Q2A1.
        /// </summary>
        private IntroQuestionAnswers GetIntroAnswerEnumValue(int question, int answer)
        {
            switch (question)
            {
                default:
                case 1:
                    switch (answer)
                    {
                        default:
                        case 1:
                            return IntroQuestionAnswers.Q1A1;
                        case 2:
                            return IntroQuestionAnswers.Q1A2;
                        case 3:
                            return IntroQuestionAnswers.Q1A3;
                        case 4:
                            return IntroQuestionAnswers.Q1A4;
                    }
                case 2:
                    switch (answer)
                    {
                        default:
                        case 1:
                            return IntroQuestionAnswers.Q2A1;
                        case 2:
                            return IntroQuestionAnswers.Q2A2;
                        case 3:
                            return IntroQuestionAnswers.Q2A3;
                        case 4:
                            return IntroQuestionAnswers.Q2A4;
                    }
                case 3:
                    switch (answer)
                    {
                        default:
                        case 1:
                            return IntroQuestionAnswers.Q3A1;
                        case 2:
                            return IntroQuestionAnswers.Q3A2;
                        case 3:
                            return IntroQuestionAnswers.Q3A3;
                        case 4:
                            return IntroQuestionAnswers.Q3A4;
                    }
            }

        }

        #region Update

        public override void Update()
        {
            // Once the player may leave the house, Update does nothing at all, not even the forced
            // position.
            if (GameStatePlayGame.saveData.PlayerData.CanLeaveHouse)
            {
                return;
            }
            // The volume is 0.15 plus 0.15 per question, clamped to 0..1: question 0 gives 0.15,
            // question 3 gives 0.6 and question 4 gives 0.75.
            soundBells.Volume = MathHelper.Clamp(0.15f + (question) * 0.15f, 0f, 1f);

            // Set force position
            sim.moveComp.SetPosition(location,false);


            // This check relies on the enum's declared order: every state from WAITING_TO_TALK
            // onward, including LEFT_INTRO_LEVEL, limits the player and fixes the camera.
            if (pottTaskState >= PottTaskState.WAITING_TO_TALK)
            {
                // This caps how far below the NPC the player can go: 250 before the first question
                // and 500 after. With the NPC at Y 2150 and question 1, the player's Y is capped
                // at 2650.
                int offsetFromNpc = ((question == 0) ? 250 : 500);
                     

                if (GameStatePlayGame.player.MovementComp.Location.Y > sim.moveComp.Location.Y + offsetFromNpc)
                {
                    GameStatePlayGame.player.MovementComp.SetPosition(GameStatePlayGame.player.MovementComp.Location.X, sim.moveComp.Location.Y + offsetFromNpc);
                }       
                // The camera is held on the last cutscene camera position on every frame in these
                // states.
                GameStatePlayGame.player.CameraFocusOverride = ScreenshotGameMode.LastCutsceneCameraPosition;
                GameStatePlayGame.player.cameraAdjust.CutToSource(ScreenshotGameMode.LastCutsceneCameraPosition);
            }

            
            sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);

            sim.ClearDestination();

            switch (pottTaskState)
            {
                case PottTaskState.ON_WAKEUP:
                    // The banner waits until cutscene mode has ended.
                    if (GameStatePlayGame.CutsceneMode)
                    {
                        break;
                    }
                    ScreenBannerManager.SetupTextToDisplay(BannerType.Large, TextManager.Get("MovementInstructionsTitle"), TextManager.GiveMeTextFromSingleLineGroup("MovementInstructions", null), -1, -1, -1);         // Or show text and flag up that the player needs to move
                    // Moving on at once means the banner is set up only once.
                    pottTaskState = PottTaskState.ON_TRIGGER;
                    break;

                case PottTaskState.ON_TRIGGER:
                    // Wait for player to trigger cutscene
                    if (!GameStatePlayGame.player.MovementComp.ActualCollision.Intersects(new Rectangle(4583, 3766, 501, 181)))
                    {
                        // The check uses the player's collision box, not the player's location.
                        break;
                    }

                    // Show fading from white
                    GameStatePlayGame.FadeOut(1.5, Microsoft.Xna.Framework.Color.White);
                    // ON_FADE_FINISHED waits on IsFadingOut before starting the cutscene.
                    pottTaskState = PottTaskState.ON_FADE_FINISHED;
                    break;

                case PottTaskState.ON_FADE_FINISHED:
                    if (GameStatePlayGame.IsFadingOut())
                    {
                        break;
                    }
                    GameStatePlayGame.StartCutscene("Day1PottWalk");
                    // WAITING_TO_TALK treats the return to FreeMove as the end of the cutscene.
                    pottTaskState = PottTaskState.WAITING_TO_TALK;
                    break;

                case PottTaskState.WAITING_TO_TALK:
                    // Wait for cutscene end to talk to the player
                    if (!GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        break;
                    }
                    GameStatePlayGame.player.MovementComp.TurnToFaceObject(sim.moveComp.Centre);
                    GameStatePlayGame.player.TalkToPlayer(sim, "Day1");
                    pottTaskState = PottTaskState.WAITING_FOR_TALK_END;
                    break;

                case PottTaskState.WAITING_FOR_TALK_END:
                    if (!GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        break;
                    }
                    // NEXTSTEP has no case in this switch; the next step happens only through
                    // AdjustToLevelLoad on a level reload.
                    pottTaskState = PottTaskState.NEXTSTEP;
                    break;


                //Questions

                case PottTaskState.QUESTION: // Ask Question
                    if (!GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        break;
                    }
                    // The text key is "Q" plus the question number, with "V" and the variant added
                    // for question two; for example "Q1", "Q2V3" and "Q3".
                    GameStatePlayGame.player.SetUpQuestion(question, "Q" + question + (question == 2 ? "V" + question2variant : ""), sim);
                    pottTaskState = PottTaskState.NEXTSTEP;
                    break;

                case PottTaskState.END: // Questions, last post question dialogue
                    if (!GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        break;
                    }
                    GameStatePlayGame.player.TalkToPlayer(sim, "QuestionsComplete");
                    pottTaskState = PottTaskState.LEAVE;
                    break;
                case PottTaskState.LEAVE:
                    // The map load is requested only when the player is in free move and no UI
                    // root is open or waiting to be added.
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove) && !UIManagerBase.Instance.HasCurrentRootOrRootToAdd)
                    {
                        GameStatePlayGame.PrepareToLoadMap("Willowdown Farm", "", new Point(4868, 1614), false, false, Transitions.CheckerboardCircle, -1, false);
                        GameStatePlayGame.PlayNewMusic = false;
                        GameStatePlayGame.saveData.ClearNPCRoutineOverride(this.sim.UniqueID, NPCRoutineOverride.PottIntro);
                    }
                    // Leaving LEAVE depends only on the current map ID, not on the load request
                    // above.
                    if (GameStatePlayGame.GetCurrentMapID() != GameStatePlayGame.INTROMAPID)
                    {
                        pottTaskState = PottTaskState.LEFT_INTRO_LEVEL;
                    }

                    break;

            }
        }

        /// <summary>
        /// Returns the text for questions 1 to 3, using the stored variant for question 2, and a
        /// fallback string for any other number.
        /// </summary>
        private string GetQuestionText()
        {
            if (question == 1)
            {
                return TextManager.GiveMeTextFromSingleLineGroup("Question1");
            }
            else if (question == 2)
            {
                return TextManager.GiveMeTextFromSingleLineGroup("Question2V" + question2variant);
            }
            else if (question == 3)
            {
                return TextManager.GiveMeTextFromSingleLineGroup("Question3");
            }

            return "Not valid question";
        }

        #endregion

        /// <summary>
        /// The same label is returned in every state.
        /// </summary>
        public override string ToString()
        {
            return "Pott Intro";
        }


    }
}
