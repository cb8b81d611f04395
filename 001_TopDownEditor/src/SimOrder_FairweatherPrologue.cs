/*
 * Runs a scripted meeting with one sim through a static ScriptProgress state machine. Update
 * advances the state by starting dialogue, waiting for it to end and for the player to regain free
 * movement, and Draw renders the door, the character's arrival and the item-choice effects for the
 * same state. The scene starts once the player comes close enough. The starting branch comes from
 * save data and GameStatePlayGame.fairweatherPurpose: first visit (intro, contract, item choice),
 * sandbox return, end of year with tax, or successor. The first-line states also wait on moveTime,
 * which only the draw methods set, so Update and Draw must both run for dialogue to begin.
 * AdjustToLevelLoad resets the per-visit fields so the scene can play again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using TopDownEditor.NewUI;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Elements;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    /// <summary>
    /// scriptprogress and previousScriptprogress are static, so every instance shares one scene
    /// state, while the timers and flags below belong to each instance.
    /// </summary>
    class SimOrder_FairweatherPrologue : SimOrder
    {
        /// <summary>
        /// Public so dialogue callbacks and Draw can read and change it; the draw methods compare
        /// (int)scriptprogress with 5, so the order of the enum's members matters.
        /// </summary>
        static public ScriptProgress scriptprogress = ScriptProgress.AWAITING_FIRST_LINES;
        /// <summary>
        /// Starts different from scriptprogress, so the first tick past the trigger counts as
        /// entering a new state and zeroes stateFrames.
        /// </summary>
        static ScriptProgress previousScriptprogress = ScriptProgress.IDLE_STATE;
        static public bool MouseOverAccept = false;

        /// <summary>
        /// The character loop counts down from this value and advances when it goes below 0, so
        /// each of its six frames is held for 11 draw calls.
        /// </summary>
        static int ANIM_SPEED = 10;
        /// <summary>
        /// The other sprite loop advances when its countdown reaches 0 or below, so each of its
        /// frames is held for 8 draw calls.
        /// </summary>
        static int KS_ANIM_SPEED = 8;

        /// <summary>
        /// Old arrival timeline in draw calls: door frames start at 100 and change every 20, ending
        /// at 320; the silhouette grows from 300 over 600 calls; after 950 (300 + 600 + 50) it is
        /// drawn at full size.
        /// </summary>
        int doorframetime = 20;
        int initalDelay = 100;
        int sillDelay = 300;
        int silltime = 600;

        /// <summary>
        /// Update ticks since scriptprogress last changed; the timed states test it for exact
        /// values.
        /// </summary>
        int stateFrames = 0;

        /// <summary>
        /// World-space rectangles for the door, the growing silhouette and the character; Update
        /// moves fairweatherPos.X to 3142 for the successor branch and back to 3040 otherwise.
        /// </summary>
        Rectangle doorPos = new Rectangle(3076, 2054, 132, 196);
        Rectangle silhouettePos = new Rectangle(3080, 2096, 128, 128);
        Rectangle fairweatherPos = new Rectangle(3040, 2120, 256, 256);
        int animspeed = ANIM_SPEED;
        int ksanimspeed = KS_ANIM_SPEED;
        private DialogueConversation conversation;

        /// <summary>
        /// Chooses which arrival drawing Draw uses when no item choice is showing.
        /// </summary>
        static internal bool FAIRWEATHER_APPEAR_NEW = true;
        /// <summary>
        /// Shared by the old arrival timeline and the choice effects in DrawFairweatherChoices;
        /// creating anim resets it to 0.
        /// </summary>
        int framecounter = 0;
        int animframe = 0;
        /// <summary>
        /// Base sprite indices for the choice effects; DrawFairweatherChoices adds framecounter/10
        /// or framecounter/8 to step through their frames.
        /// </summary>
        int swirl = 6367;
        int puff = 6431;
        /// <summary>
        /// Set once a tax breakdown is prepared, so END_OF_YEAR_CONCLUSION does not call
        /// ReturnFromFairweather(false) on that path.
        /// </summary>
        bool hasTaxed = false;
        int ksanimframe = 0;
        /// <summary>
        /// Gesture animation, created lazily by whichever runs first, Update's choice block or
        /// DrawFairweatherChoices; AdjustToLevelLoad clears it.
        /// </summary>
        ActiveAnimation anim = null;
        /// <summary>
        /// Set only by the draw methods (or the debug skip key); the first-line states of every
        /// branch wait on it.
        /// </summary>
        bool moveTime = false;
        bool introStarted = false;
        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            sim.DrawOverride = true;


        }
        /// <summary>
        /// False while the excited gesture plays once; true after it finishes, when Update only
        /// steps the idle animation and DrawFairweatherChoices stops drawing effects.
        /// </summary>
        private bool choiceLoop = false;
        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        /// <summary>
        /// Set when the scene triggers; until then neither draw method draws the door or the
        /// character.
        /// </summary>
        bool footstepsStarted = false;
        /// <summary>
        /// Snapshot of the player's look taken before PrepForSuccessorChoice; the cutscene uses it
        /// for the "Player" tag, and it is cleared once the cutscene is over.
        /// </summary>
        Component_Animation oldplayer = null;
        public override void Update()
        {
            // Trigger test, run only until the intro starts: the player's centre Y must be less
            // than the sim's centre Y plus 500, so with the sim at Y 2200 it fires once the
            // player's Y is below 2700. This tick does no state work.
            if (!introStarted && sim != null && GameStatePlayGame.player.MovementComp.Centre.Y < sim.moveComp.Centre.Y + 500)
            {
                hasTaxed = false;
                footstepsStarted = true;
                GameStatePlayGame.StartFairweatherIntro();
                introStarted = true;
                // The checks run in order and the later one wins: sandbox, then end of year, then
                // successor; if none match, scriptprogress keeps its value (AWAITING_FIRST_LINES
                // after a level load).
                if (GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
                {
                    scriptprogress = ScriptProgress.SANDBOX_FIRST_LINES;
                }
                if (GameStatePlayGame.fairweatherPurpose == FairweatherState.END_OF_YEAR)
                {
                    scriptprogress = ScriptProgress.END_OF_YEAR;
                }
                if(GameStatePlayGame.fairweatherPurpose == FairweatherState.SUCCESSOR || GameStatePlayGame.fairweatherPurpose == FairweatherState.SUCCESSOR_UPROOT)
                {
                    fairweatherPos.X = 3142;
                    scriptprogress = ScriptProgress.SUCCESSOR_INTRO;
                }
                else
                {
                    fairweatherPos.X = 3040;
                }
            }
            else
            {
                // Incremented first, then zeroed on a change, so stateFrames is 0 on the first
                // tick of a new state and N on the Nth tick after it.
                stateFrames++;

                bool hasEnteredNewStateThisFrame = previousScriptprogress != scriptprogress;
                previousScriptprogress = scriptprogress;
                if (hasEnteredNewStateThisFrame)
                {
                    stateFrames = 0;
                }

                // True selects the newer dialogue UI flow (Contract, FairweatherItemChoice
                // windows), false the older one.
                bool NewUIMode = Settings.MainDialogue;
                
                // This block takes precedence over the switch, so in new-UI mode the switch's
                // AWAITING_SECOND_LINES case never runs; it runs whenever the global choice flag
                // is set, whatever the state.
                if (GameStatePlayGame.StartFairweatherChoices || (NewUIMode && (
                    scriptprogress == ScriptProgress.AWAITING_SECOND_LINES
                    )))
                {
                    // Same lazy creation as in DrawFairweatherChoices; whichever runs first plays
                    // the gesture sound and zeroes framecounter.
                    if (anim == null)
                    {
                        anim = new ActiveAnimation(sim.AnimComp.GetAnimInfo(AnimationState.LEFT_EXCITED), false);
                        framecounter = 0;
                        SoundManager.PlaySound("FairweatherGesture",1f,0,false,0);
                    }
                    else
                    {
                        if (choiceLoop)
                        {
                            anim.Update(null);
                        }
                        else
                        {
                            // The frame is read before Update so a frame change can be detected on
                            // this tick.
                            int frame = anim.CurrentFrame;
                            anim.Update(null);
                            // StartFrame plus CurrentFrame gives the absolute frame index that the
                            // critical frame is stored as. The frame-changed test makes the
                            // hit-stop and shake fire once, not on every tick spent on that frame. An
                            // animation with no critical frame marked has neither.
                            int diff = anim.StartFrame + anim.CurrentFrame;
                            var critical = sim.AnimComp.GetAnimInfo(AnimationState.LEFT_EXCITED).CriticalData;
                            if (frame != anim.CurrentFrame && critical.Count > 0 && diff == critical[0].Frame)
                            {
                                BaseGame.HitStop(5);
                                BaseGame.camera.Shake(4f);
                            }
                            // When the gesture ends, item choosing is enabled and the animation
                            // switches to the idle state.
                            if (anim.Finished)
                            {
                                choiceLoop = true;
                                GameStatePlayGame.uI_FairweatherItems.ChoosingItems = true;
                                anim.SetState(sim.AnimComp.GetAnimInfo(AnimationState.DOWN_IDLE),true);
                            }
                        }
                    }

                    if (NewUIMode)
                    {
                        // The choice window opens on exactly the 180th tick after entering the
                        // state; closing it closes every UI root, and clearing FairWeatherIntro
                        // keeps the old-UI path from starting a second choice.
                        if (stateFrames == 180)
                        {
                            var choice = FairweatherItemChoice.Open();
                            choice.Root.AfterClose += UIManagerBase.Instance.RequestCloseAllRoots;
                            GameStatePlayGame.FairWeatherIntro = false;
                        }
                    }
                }
                else
                {
                    switch(scriptprogress)
                    {
                        case ScriptProgress.IDLE_STATE:
                            break;
                        case ScriptProgress.AWAITING_FIRST_LINES:
                            
                            // Waits for the door and character to be drawn (moveTime). The
                            // conversation is kept because later states call SetText on it to
                            // chain further lines.
                            if (introStarted && moveTime)
                            {
                                conversation = GameStatePlayGame.player.TalkToPlayer(sim, "INTRO", true, false, true, false);
                                // Runs when the INTRO lines are hidden: moves to AWAITING_EXTRA,
                                // adds entry 17 to PickedUpBooks and restarts the state timer.
                                conversation.HideOnEnd(new Action(()=>
                                    {
                                        scriptprogress = ScriptProgress.AWAITING_EXTRA;
                                        GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(17);
                                        stateFrames = 0;
                                    }));

                                // Parking in IDLE_STATE stops this case from starting the
                                // conversation again on every tick while the lines are showing.
                                scriptprogress = ScriptProgress.IDLE_STATE;
                                
                            }
                            break;
                        case ScriptProgress.AWAITING_EXTRA:
                            // stateFrames grows whether or not the player can move, but the
                            // exact-value tests only act when the player is in free movement on
                            // that tick: the sound plays at 50 and the INTROExtra lines start at
                            // 220.
                            if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                            {
                                if (stateFrames == 50)
                                {
                                    SoundManager.PlaySound("KynseedAppear");
                                }
                                if (stateFrames == 220)
                                {
                                    // Ticks after 220 do nothing more here; hiding these lines
                                    // moves the scene on to AWAITING_CONTRACT.
                                    conversation.SetText("INTROExtra", DialogueConversation.Modes.WholeGroup,false)
                                        .HideOnEnd(()=>
                                    {
                                        scriptprogress = ScriptProgress.AWAITING_CONTRACT;
                                    });
                                }
                            }
                            break;
                        case ScriptProgress.AWAITING_CONTRACT:
                            if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                            {
                                // In new-UI mode the contract window opens 60 ticks after entering
                                // the state; in old-UI mode the state moves straight on.
                                if (NewUIMode)
                                {
                                    if (stateFrames == 60)
                                    {
                                        Contract.Open(TextManager.GiveMeTextFromSingleLineGroup("KynseedContract"));
                                        scriptprogress = ScriptProgress.SIGNING_CONTRACT;
                                    }
                                }
                                else
                                {
                                    scriptprogress = ScriptProgress.SIGNING_CONTRACT;
                                }
                            }
                            break;
                        case ScriptProgress.SIGNING_CONTRACT:

                            // Only advances in new-UI mode, once the conversation's root is the
                            // current UI root again, that is, after the contract window has
                            // closed.
                            if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove) && NewUIMode &&
                                UIManagerBase.Instance.CurrentRoot == conversation.Root
                                )
                            {
                                conversation.SetText("INTRO2", DialogueConversation.Modes.WholeGroup, false)
                                    .HideOnEnd(() =>
                                {
                                    scriptprogress = ScriptProgress.AWAITING_SECOND_LINES;
                                });
                                // Parked in IDLE_STATE while INTRO2 shows; hiding it moves to
                                // AWAITING_SECOND_LINES, which in new-UI mode enters the choice
                                // block above.
                                scriptprogress = ScriptProgress.IDLE_STATE;
                            }
                            break;
                        case ScriptProgress.AWAITING_SECOND_LINES:
                            // Old-UI path: starts the item choice once, since FairWeatherIntro is
                            // cleared straight after.
                            if (GameStatePlayGame.FairWeatherIntro
                                && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove)
                                && (!NewUIMode)
                            )
                            {
                                GameStatePlayGame.StartFairweatherChoice();
                                GameStatePlayGame.FairWeatherIntro = false;
                            }
                            break;
                        case ScriptProgress.SANDBOX_FIRST_LINES:

                            if (introStarted && moveTime)
                            {
                                // A custom line group saved in FairweatherText takes priority over
                                // INTRO_RETURN; clearing it afterwards means it is shown once.
                                GameStatePlayGame.player.TalkToPlayer(sim, 
                                    GameStatePlayGame.saveData.FairweatherText != null ? GameStatePlayGame.saveData.FairweatherText : "INTRO_RETURN"
                                    , true, false, true, false);
                                GameStatePlayGame.saveData.FairweatherText = null;
                                scriptprogress = ScriptProgress.AWAITING_SANDBOX_TALK_END;
                            }
                            break;
                        case ScriptProgress.AWAITING_SANDBOX_TALK_END:
                            if (HasEndedTalking() && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                            {
                                // StartFairweatherChoice reports whether a choice could start; if
                                // not, the sim says NOITEMSLEFT when the player already has every
                                // item, otherwise FairweatherTillNextYear, and the scene heads for
                                // the forced exit.
                                if (GameStatePlayGame.StartFairweatherChoice())
                                {
                                    scriptprogress = ScriptProgress.AWAITING_SANDBOX_CHOICE;
                                    GameStatePlayGame.FairWeatherIntro = false;
                                }
                                else
                                {
                                    GameStatePlayGame.player.TalkToPlayer(sim, 
                                        GameStatePlayGame.saveData.PlayerData.HasAllFairweatherItems() ? "NOITEMSLEFT" :
                                        "FairweatherTillNextYear");
                                    scriptprogress = ScriptProgress.SANDBOX_FORCED_LEAVE;
                                }
                            }
                            break;
                        case ScriptProgress.AWAITING_SANDBOX_CHOICE:
                            // Only steps the gesture; anim is created by DrawFairweatherChoices,
                            // because Draw shows the choices in this state.
                            if (anim != null)
                            {
                                anim.Update(null);
                            }
                            break;
                        case ScriptProgress.SANDBOX_FORCED_LEAVE:
                            if (HasEndedTalking())
                            {
                                GameStatePlayGame.FairWeatherIntro = false;
                                GameStatePlayGame.SandboxReturnFromFairweather();
                                scriptprogress = ScriptProgress.IDLE_STATE;
                            }
                            break;
                        case ScriptProgress.END_OF_YEAR:
                            if (introStarted && moveTime )
                            {
                                GameStatePlayGame.player.TalkToPlayer(sim, "ENDOFYEAR", true, false, true, false);
                                scriptprogress = ScriptProgress.AWAITING_EOY_TALK_END;
                            }
                            break;
                        case ScriptProgress.AWAITING_EOY_TALK_END:
                            // Branches on the tax owed: a positive amount goes through TAXED and
                            // the tax breakdown, anything else goes through NOTAX straight to the
                            // conclusion.
                            if (HasEndedTalking())
                            {
                                if (GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount() > 0)
                                {
                                    GameStatePlayGame.player.TalkToPlayer(sim, "TAXED", true, false, true, false);
                                    scriptprogress = ScriptProgress.END_OF_YEAR_SUMMARY;
                                }
                                else
                                {
                                    GameStatePlayGame.player.TalkToPlayer(sim, "NOTAX", true, false, true, false);
                                    scriptprogress = ScriptProgress.END_OF_YEAR_CONCLUSION;
                                }
                            }
                            break;
                        case ScriptProgress.END_OF_YEAR_SUMMARY:
                            if (HasEndedTalking())
                            {
                                GameStatePlayGame.player.PrepForTaxBreakdown();
                                hasTaxed = true;
                                scriptprogress = ScriptProgress.END_OF_YEAR_CONCLUSION;
                            }
                            break;
                        case ScriptProgress.END_OF_YEAR_CONCLUSION:
                            // When a tax breakdown was prepared, this order does not call
                            // ReturnFromFairweather.
                            if (HasEndedTalking() && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                            {
                                if (!hasTaxed)
                                {
                                    GameStatePlayGame.ReturnFromFairweather(false);
                                }
                                scriptprogress = ScriptProgress.IDLE_STATE;
                            }
                            break;

                        case ScriptProgress.SUCCESSOR_INTRO:
                            if (introStarted && moveTime)
                            {
                                // UPROOT takes precedence over the children lines; both branches
                                // lead to SUCCESSOR_CHOICE.
                                if (GameStatePlayGame.fairweatherPurpose == FairweatherState.SUCCESSOR_UPROOT)
                                {
                                    GameStatePlayGame.player.TalkToPlayer(sim, "UPROOT", true, false, true, false);
                                }
                                else
                                {
                                    GameStatePlayGame.player.TalkToPlayer(sim, GameStatePlayGame.saveData.PlayerData.HasKids() ? "HAVECHILDREN" : "NOCHILDREN", true, false, true, false);
                                }
                                scriptprogress = ScriptProgress.SUCCESSOR_CHOICE;
                            }
                            break;
                        case ScriptProgress.SUCCESSOR_CHOICE:
                            if (HasEndedTalking())
                            {
                                // The snapshot copies the character info, a palette swap set from
                                // the current gender, age and colours, and the head type. It is
                                // taken before PrepForSuccessorChoice, so the cutscene can show
                                // the outgoing player.
                                oldplayer = new Component_Animation(GameStatePlayGame.player.animComponent.GetFirstCharacterInfo());
                                oldplayer.PaletteSwap = new MonoProtoFramework.NewSprites.PaletteSwapInstance("Player");
                                PlayerEntity.SetPaletteSwap(oldplayer.PaletteSwap,GameStatePlayGame.player.PlayerGender,GameStatePlayGame.player.Age, GameStatePlayGame.saveData.PlayerData.currentHairColor, GameStatePlayGame.saveData.PlayerData.skinColor, GameStatePlayGame.saveData.PlayerData.clothingColor1, GameStatePlayGame.saveData.PlayerData.clothingColor2);
                                oldplayer.activeAnim.SetHeadType(GameStatePlayGame.player.animComponent.activeAnim.head, false);

                                GameStatePlayGame.player.PrepForSuccessorChoice();
                                scriptprogress = ScriptProgress.AWAITING_SUCCESSOR_TALK_END;

                            }
                            break;
                        case ScriptProgress.AWAITING_SUCCESSOR_TALK_END:
                            if (HasEndedTalking())
                            {
                                GameStatePlayGame.player.TalkToPlayer(sim, "CHANGEOUTRO", true, false, true, false);
                                scriptprogress = ScriptProgress.SUCCESSOR_CONCLUSION;
                            }
                            break;
                        case ScriptProgress.SUCCESSOR_CONCLUSION:
                            if (HasEndedTalking())
                            {
                                // Maps the cutscene's "Player" tag to the snapshot, so FWIntoTree
                                // uses the saved look instead of the new one.
                                GameStatePlayGame.StartCutscene("FWIntoTree", false);
                                GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Player", oldplayer.GetCharacterID(), oldplayer.PaletteSwap, (int)oldplayer.activeAnim.head, -1);
                                scriptprogress = ScriptProgress.SUCCESSOR_CUTSCENE_END;
                            }
                            break;
                        case ScriptProgress.SUCCESSOR_CUTSCENE_END:
                            // Set on every tick of this state, including those while the cutscene
                            // is still running.
                            Renderer.Instance.RenderNextFrameBlack = true;
                            if (!GameStatePlayGame.CutsceneMode && oldplayer != null)
                            {
                                // A player younger than AdultChange, or one who owes tax, goes
                                // through the tax breakdown; growUp is the years left to
                                // adulthood, clamped at 0, so with AdultChange 18 and Age 15 it is
                                // 3, and with Age 20 it is 0.
                                if (GameStatePlayGame.player.Age < ScriptSim_NPC.AdultChange || GameStatePlayGame.saveData.PlayerData.tax.GetTaxAmount() > 0)
                                {
                                    GameStatePlayGame.saveData.PlayerData.tax.growUp = Math.Max(0, ScriptSim_NPC.AdultChange - GameStatePlayGame.player.Age);
                                    GameStatePlayGame.player.PrepForTaxBreakdown();
                                    hasTaxed = true;
                                    scriptprogress = ScriptProgress.END_OF_YEAR_CONCLUSION;
                                }
                                else
                                {
                                    GameStatePlayGame.ReturnFromFairweather(true);
                                    scriptprogress = ScriptProgress.IDLE_STATE;
                                }

                                oldplayer = null;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// In new-UI mode talking has ended when no UI is active; in old-UI mode, when the player
        /// is back in free movement.
        /// </summary>
        private static bool HasEndedTalking()
        {
            return Settings.MainDialogue ? !BaseGame.uiManager.IsUIActive : GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove);
        }

        


        /// <summary>
        /// The reset is skipped while a cutscene runs, so the successor flow keeps its state across
        /// the cutscene's level loads; outside a cutscene the scene can trigger again on the next
        /// approach.
        /// </summary>
        internal override void AdjustToLevelLoad()
        {
            if (!GameStatePlayGame.CutsceneMode)
            {
                scriptprogress = ScriptProgress.AWAITING_FIRST_LINES;
                introStarted = false;
                moveTime = false;
                choiceLoop = false;
                framecounter= 0;
                GameStatePlayGame.uI_FairweatherItems.ChoosingItems = false;
                anim = null;
                footstepsStarted = false;
            }
            

            // Debug builds set GrottoSequenceActive on a plain first visit: not in sandbox, with
            // no purpose set.
            if (BaseGame.IsDebugEnabled && !GameStatePlayGame.saveData.PlayerData.EnteredSandbox && GameStatePlayGame.fairweatherPurpose == FairweatherState.NONE)
            {
                GameStatePlayGame.GrottoSequenceActive = true;
            }
        }

        internal override void Draw(BaseGame game)
        {
            base.Draw(game);
            // AWAITING_SECOND_LINES is drawn as the choice scene in both UI modes, so the gesture
            // is shown while the choice is pending.
            if (GameStatePlayGame.StartFairweatherChoices || scriptprogress == ScriptProgress.AWAITING_SANDBOX_CHOICE || scriptprogress == ScriptProgress.AWAITING_SECOND_LINES)
            {
                DrawFairweatherChoices(game);
            }
            else
            {
                if (FAIRWEATHER_APPEAR_NEW)
                {
                    DrawFairweatherAppearing(game);

                }
                else
                {
                    DrawFairweatherAppearing_OLD(game);

                }
            }

        }

        private void DrawFairweatherAppearing(BaseGame game)
        {
            if(footstepsStarted)
            {
                // Draws the last door sprite of the old sequence at once, and moves the camera to
                // the last cutscene camera position on every draw.
                game.DrawSprite(BaseGame.allSprites.sprites[3058], doorPos, Color.White);
                GameStatePlayGame.player.CameraFocusOverride = ScreenshotGameMode.LastCutsceneCameraPosition;
                GameStatePlayGame.player.cameraAdjust.CutToSource(ScreenshotGameMode.LastCutsceneCameraPosition);
                
                animspeed--;
                if (animspeed < 0)
                {
                    animframe++;
                    if (animframe > 5)
                    {
                        animframe = 0;
                    }
                    animspeed = ANIM_SPEED;
                }

                // The first draw after the trigger fixes the time of day and sets moveTime, which
                // lets Update start the first lines.
                if (!moveTime)
                {
                    GameStatePlayGame.FixedTimeOfDay = true;
                    moveTime = true;
                }

                if (moveTime)
                {
                    // Two layers use the same animframe: the one at depth 2 keeps the size of
                    // fairweatherPos but starts 72 above its bottom (Y 2120 + 256 - 72 = 2304),
                    // and the other is drawn at fairweatherPos.
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(42684 + animframe), new Rectangle(fairweatherPos.X, fairweatherPos.Bottom - 72, fairweatherPos.Width, fairweatherPos.Height), Color.White, 2);
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(42676 + animframe), fairweatherPos, Color.White);
                }
            }
            // Relies on enum order: only states numbered below 5 can reach the sprite loop below,
            // and within them only AWAITING_EXTRA and AWAITING_CONTRACT draw it.
            if((int)scriptprogress < 5)
            {

                if (scriptprogress == ScriptProgress.AWAITING_EXTRA || scriptprogress==ScriptProgress.AWAITING_CONTRACT)
                {
                    int ksy = (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 3) * 2);
                    int kshop = 70 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 3) * 6);

                        ksanimspeed--;
                        if (ksanimspeed <= 0)
                        {
                            ksanimspeed = KS_ANIM_SPEED;
                            ksanimframe++;
                            // Sprite ids from 14786 to 14800 are skipped, and reaching 14816 steps
                            // back 15. So the first pass runs 14759 to 14785, and after that the
                            // loop repeats 14801 to 14815: at offset 26 (14785) the next step
                            // jumps to 42 (14801), and offset 57 wraps back to 42.
                            while(14759 + ksanimframe > 14785 
                                && 14759 + ksanimframe < 14801)
                            {
                                ksanimframe++;
                            }
                            if(14759 + ksanimframe == 14816)
                            {
                                ksanimframe -= 15;
                            }
                        }
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, 14759 + ksanimframe, new Point(BaseGame.CameraWindowRect.Center.X +50, BaseGame.CameraWindowRect.Y + 330));
                }
            }
        }



        /// <summary>
        /// Older timeline driven by framecounter, which increases once per draw after the trigger:
        /// door opening, then a black silhouette that grows, then the full character once moveTime
        /// is set.
        /// </summary>
        private void DrawFairweatherAppearing_OLD(BaseGame game)
    {
        if (BaseGame.IsDebugEnabled && System.Diagnostics.Debugger.IsAttached)
        {
            BaseGame.DebugStrings.Add($"framecounter {framecounter}");
            if (GameStatePlayGame.scriptManager.currentScript != null && GameStatePlayGame.scriptManager.currentScript.Commands.Count > 0)
            {
                BaseGame.DebugStrings.Add($"scriptcommandcount {GameStatePlayGame.scriptManager.currentScript.Commands.Count}");
            }
        }
        if(footstepsStarted)
        {
            framecounter++;
            // Debug skip: holding the key adds 30 per draw, and past 950 it ends the current
            // script and sets moveTime.
            if(BaseGame.IsDebugEnabled && BaseGame.IsKeyDown_Old(Keys.OemPlus))
            {
                framecounter += 30;
                if (framecounter > sillDelay + silltime + 50)
                {
                    GameStatePlayGame.scriptManager.EndScript();
                    moveTime = true;
                }
            }
            // Each door sprite lasts doorframetime draws: 100 to 119 shows 3048, 120 to 139 shows
            // 3049, and so on up to 300 to 319 showing 3058; from 320 on the door stays at 3058
            // and the character is drawn.
            if(framecounter>=initalDelay)
            {
                if(framecounter< initalDelay+doorframetime)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3048], doorPos, Color.White);
                }
                else if (framecounter < initalDelay+doorframetime*2)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3049], doorPos, Color.White);
                }
                else if (framecounter < initalDelay + doorframetime * 3)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3050], doorPos, Color.White);
                }
                else if (framecounter < initalDelay + doorframetime * 4)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3051], doorPos, Color.White);
                }
                else if (framecounter < initalDelay + doorframetime * 5)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3052], doorPos, Color.White);
                }
                else if (framecounter < initalDelay + doorframetime * 6)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3053], doorPos, Color.White);
                }
                else if (framecounter < initalDelay + doorframetime * 7)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3054], doorPos, Color.White);
                }
                else if (framecounter < initalDelay + doorframetime * 8)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3055], doorPos, Color.White);
                }
                else if (framecounter < initalDelay + doorframetime * 9)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3056], doorPos, Color.White);
                }
                else if (framecounter < initalDelay + doorframetime * 10)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3057], doorPos, Color.White);
                }
                else if (framecounter < initalDelay + doorframetime * 11)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3058], doorPos, Color.White);
                }
                else
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[3058], doorPos, Color.White);
                        animspeed--;
                        if (animspeed < 0)
                        {
                            animframe++;

                            if (animframe > 5)
                            {
                                animframe = 0;

                            }
                        animspeed = ANIM_SPEED;
                        }
                        if (GameStatePlayGame.DrawDebug)
                        {
                            game.DrawStyledString(framecounter.ToString(), new Vector2(BaseGame.CameraWindowRect.X + 50, BaseGame.CameraWindowRect.Y + 50), TextStyleEnum.GAME_TEXT, MonoProtoFramework.GUI.TextAlignment.LEFT_TO_RIGHT_ALIGNMENT, null, 0, 1.0f);
                        }
                        // Without the debug key, moveTime is set when the current script's first
                        // command is a FadeWhiteScriptCommand.
                        if (!moveTime && GameStatePlayGame.scriptManager.currentScript != null)
                        {
                            if (GameStatePlayGame.scriptManager.currentScript.Commands.Count > 0)
                            {
                                if (GameStatePlayGame.scriptManager.currentScript.Commands[0] is FadeWhiteScriptCommand)
                                {
                                    GameStatePlayGame.FixedTimeOfDay = true;
                                    moveTime = true;
                                }
                            }
                        }

                        // After 950 draws without moveTime, the silhouette stays at full size
                        // until moveTime is set.
                        if (moveTime || framecounter > sillDelay + silltime + 50)
                        {
                            if (moveTime)
                            {
                                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(42684 + animframe), new Rectangle(fairweatherPos.X, fairweatherPos.Bottom - 72, fairweatherPos.Width, fairweatherPos.Height), Color.White, 2);
                                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(42676 + animframe), fairweatherPos, Color.White);
                            }
                            else
                            {
                                float silouffecrop = 1.0f;
                                Rectangle silouffrectcrop = new Rectangle(silhouettePos.Center.X - (int)(silouffecrop * silhouettePos.Width / 2), silhouettePos.Bottom - (int)(silouffecrop * silhouettePos.Height), (int)(silouffecrop * silhouettePos.Width), (int)(silouffecrop * silhouettePos.Height));
                                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(42660 + animframe), silouffrectcrop, Color.Black);
                            }
                        }
                        else if (framecounter > sillDelay)
                        {
                            // The scale is (framecounter - 300) / 600, capped at 1, and the
                            // rectangle stays anchored at the silhouette's bottom centre. This
                            // branch is only reached from 320 on, so growth starts at 20/600. At
                            // 600 the scale is 0.5, giving a 64 by 64 rectangle at X 3112, Y 2160.
                            float silouffecrop = Math.Min(1.0f, (float)(framecounter - sillDelay) / silltime);
                            Rectangle silouffrectcrop = new Rectangle(silhouettePos.Center.X - (int)(silouffecrop * silhouettePos.Width / 2), silhouettePos.Bottom - (int)(silouffecrop * silhouettePos.Height), (int)(silouffecrop * silhouettePos.Width), (int)(silouffecrop * silhouettePos.Height));
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(42660 + animframe), silouffrectcrop, Color.Black);
                        }


                    }
                }
            }
        // Only in new-UI mode, for states numbered 1 to 4 apart from AWAITING_SECOND_LINES.
        if ((int)scriptprogress < 5 
            && TopDownEditor.NewUI.Settings.MainDialogue && (int)scriptprogress!=0 && scriptprogress!= ScriptProgress.AWAITING_SECOND_LINES)
        {
            int ksy = (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 3) * 2);
            int kshop = 70 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 3) * 6);

            // The loop starts once it has advanced at least once or after 60 ticks in the state,
            // and then keeps advancing because ksanimframe stays above 0.
            if (!TopDownEditor.NewUI.Settings.MainDialogue || ksanimframe>0 || stateFrames>60)
            {
                ksanimspeed--;
                if (ksanimspeed <= 0)
                {
                    ksanimspeed = KS_ANIM_SPEED;
                    ksanimframe++;
                    while (
                        14759 + ksanimframe > 14785 &&
                        14759 + ksanimframe < 14801
                        )
                    {
                        ksanimframe++;
                    }
                    if (14759 + ksanimframe == 14816)
                    {
                        ksanimframe -= 15;
                    }
                }

                // Anchored 64 units above the player's centre. The light's square half-size is
                // ksanimframe times 12, capped at 128 from frame 11 on, and it is centred 16 below
                // the anchor: at frame 5 it is 120 by 120.
                Point lp = (GameStatePlayGame.player.MovementComp.Centre + new Vector2(0, -64)).ToPoint();
                int addSize = Math.Min(ksanimframe * 12, 128);
                GameStatePlayGame.AddNewLightSource(new LightSource(new Rectangle(lp.X - addSize, lp.Y - addSize + 16, addSize * 2, addSize * 2), new Color(255, 255, 128), LightSource.Shapes.Circle, LightSource.LightGroup.Exterior));
                GameStatePlayGame.AddNewLightSource(new LightSource(new Rectangle(lp.X - addSize, lp.Y - addSize + 16, addSize * 2, addSize * 2), new Color(255, 255, 128), LightSource.Shapes.Circle, LightSource.LightGroup.Exterior));
                UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, 14759 + ksanimframe, lp);
            }
        }
    }

        /// <summary>
        /// Draws the open door and the gesture: a black inverted copy offset downward by half the
        /// sim's height plus 46, then the normal one. Before choiceLoop, the effects depend on the
        /// gesture's current frame.
        /// </summary>
        private void DrawFairweatherChoices(BaseGame game)
        {
            game.DrawSprite(BaseGame.allSprites.sprites[3058], doorPos, Color.White);
            if (anim == null)
            {
                anim = new ActiveAnimation(sim.AnimComp.GetAnimInfo(AnimationState.LEFT_EXCITED), false);
                framecounter = 0;
                MonoProtoFramework.SoundManager.PlaySound("FairweatherGesture");
            }


            if (anim != null)
            {
                anim.DrawInverted(game, new Rectangle(fairweatherPos.X, fairweatherPos.Y + sim.moveComp.Location.Height / 2 + 46, fairweatherPos.Width, fairweatherPos.Height), Color.Black);
                anim.Draw(game, fairweatherPos, Color.White, null, true);
            }


            if (!choiceLoop)
            {
                // Frames 8 and below zero framecounter on each draw, frames 9 to 16 run the swirl
                // phase, and frames above 16 run the puff phase while framecounter is under 70. If
                // the swirl left framecounter between 70 and 79, the swirl continues until 80, is
                // reset to 0, and the puff then runs from 1.
                int totalFramecounter = anim?.CurrentFrame ?? 0;
                if (totalFramecounter > 16 && framecounter<70)
                {
                    framecounter++;
                    if(!Settings.MainDialogue)
                    {
                        for (int i = 0; i < UI_FairweatherItems.ChoiceCount; i++)
                        {
                            // The slot Y simplifies to CameraWindowRect.Y + GameWindowHeight -
                            // startItemY, because the two YSpacing/2 terms cancel. Each slot is
                            // XSpacing further right, and the puff frame advances every 8 draws.
                            UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, puff + framecounter / 8, new Point(BaseGame.CameraWindowRect.X + UI_FairweatherItems.GetStartX() + UI_FairweatherItems.XSpacing * i, BaseGame.GameWindowHeight - (UI_FairweatherItems.startItemY - UI_FairweatherItems.YSpacing / 2) + BaseGame.CameraWindowRect.Y - UI_FairweatherItems.YSpacing / 2));
                        }
                        return;
                    }
                    
                }
                else if (totalFramecounter > 8 && framecounter < 80)
                {
                    framecounter++;
                    if (framecounter < 80)
                    {
                        // Each later slot starts 10 draws after the one before it, one frame
                        // behind. At framecounter 11 the second slot shows swirl + 0. At 35 the
                        // three slots show swirl + 3, + 2 and + 1.
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, swirl + framecounter / 10, new Point(BaseGame.CameraWindowRect.X + UI_FairweatherItems.GetStartX(), BaseGame.GameWindowHeight - (UI_FairweatherItems.startItemY - UI_FairweatherItems.YSpacing / 2) + BaseGame.CameraWindowRect.Y - UI_FairweatherItems.YSpacing / 2));
                        if (framecounter > 10 && UI_FairweatherItems.ChoiceCount > 1)
                        {
                            UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, swirl - 1 + framecounter / 10, new Point(BaseGame.CameraWindowRect.X + UI_FairweatherItems.GetStartX() + UI_FairweatherItems.XSpacing, BaseGame.GameWindowHeight - (UI_FairweatherItems.startItemY - UI_FairweatherItems.YSpacing / 2) + BaseGame.CameraWindowRect.Y - UI_FairweatherItems.YSpacing / 2));
                        }
                        if (framecounter > 20 && UI_FairweatherItems.ChoiceCount > 2)
                        {
                            UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, swirl - 2 + framecounter / 10, new Point(BaseGame.CameraWindowRect.X + UI_FairweatherItems.GetStartX() + UI_FairweatherItems.XSpacing * 2, BaseGame.GameWindowHeight - (UI_FairweatherItems.startItemY - UI_FairweatherItems.YSpacing / 2) + BaseGame.CameraWindowRect.Y - UI_FairweatherItems.YSpacing / 2));
                        }
                    }
                }
                else
                {
                    framecounter = 0;
                }
            }
        }
    }
}
