/*
 * Provides an animation editor shown on a white background. A counter picks a character from
 * CharacterManager.Characters, and PopulateCharacterAnims copies that character's animation state
 * keys into currentCharacterAnims. animIdx picks one key, and UpdateCurrentAnim builds currentAnim
 * from it, which Update plays and edits through keys and Draw renders. Nearly all fields are
 * static, so every instance shares one selection, and the constructor reloads the animations and
 * rebuilds the counter. After any change to a character's states, PopulateCharacterAnims must run
 * before the index is used again, since it keeps the list, the index and the animation in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class WhiteZone
    {
        static MoveMode moveMode = MoveMode.STUCK_ON_SPOT;

                          // it's a safe way to cast back and forth to ints
        static AnimPlayingState state = AnimPlayingState.PLAY;
        /// <summary>
        /// Each construction reloads from CharacterManager and replaces the shared counter,
        /// subscribing ChangedCharacter to the new one.
        /// </summary>
        public WhiteZone()
        {
            LoadCharacterAnims();
        }

        static void LoadCharacterAnims()
        {
            CharacterManager.LoadCharacterAnims();

            // The counter runs from 0 to the last character index; with no characters, its maximum
            // is -1.
            currentCharacterCounter = new GUIControlCounter(new Rectangle(50, 100, 180, 30), "Character #", 0, 0, CharacterManager.Characters.Count - 1);
            currentCharacterCounter.ChangedIndex += ChangedCharacter;

            // Populating indexes Characters by the counter value, so it is skipped when the list
            // is empty.
            if (CharacterManager.Characters.Count > 0)
                PopulateCharacterAnims();
        }

        #region EDITOR_FUNCS
        /// <summary>
        /// Holds the selected character's states in the dictionary's enumeration order. animIdx
        /// indexes this list, and DrawOverlay checks it to colour the state buttons.
        /// </summary>
        static List<AnimationState> currentCharacterAnims = new List<AnimationState>();

        /// <summary>
        /// Handles a counter change by reselecting the character at the counter's new value.
        /// </summary>
        static void ChangedCharacter()
        {
            SetCharacter(currentCharacterCounter.CounterValue);   
        }
        /// <summary>
        /// Rebuilds the state list for the character at the counter value, which must exist in
        /// Characters. It then clamps animIdx and rebuilds currentAnim.
        /// </summary>
        static void PopulateCharacterAnims()
        {
            currentCharacterAnims.Clear();
            foreach (KeyValuePair<AnimationState, AnimationInfo> item in CharacterManager.Characters[currentCharacterCounter.CounterValue].animationStates)
            {
                currentCharacterAnims.Add(item.Key);
            }

            // Clamps into range. A stale -1 left over from an empty character moves to 0 once
            // states are added.
            if (animIdx >= currentCharacterAnims.Count)
            {
                // With an index of 5 and 3 states, animIdx becomes 2. With no states it becomes
                // -1, which UpdateCurrentAnim turns into a null currentAnim.
                animIdx = currentCharacterAnims.Count - 1;
            }
            else if (animIdx < 0 && currentCharacterAnims.Count > 0)
            {
                animIdx = 0;
            }

            // Replaces currentAnim with a new ActiveAnimation even when the index is unchanged,
            // since the list behind it may have changed.
            UpdateCurrentAnim();
        }
        #endregion

        #region UPDATE
        public void Update()
        {
            BaseGame.CheckCameraZoomControls();

            currentCharacterCounter.Update();

            // Ctrl+S shows the banner, then writes all characters' animations through
            // CharacterManager.
            if (BaseGame.WasKeyPressed(Keys.S) && BaseGame.IsCtrlDown())
            {
                BaseGame.AddBanner("Saved data");
                CharacterManager.SaveCharacterAnims();
            }

            // Plus without Ctrl adds a state to the current character when Shift is held, and adds
            // a new character otherwise.
            if (!BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed(Keys.OemPlus))
            {
                if (BaseGame.IsShiftDown())
                {
                    AnimationState newstate = CharacterManager.Characters[currentCharacterCounter.CounterValue].TryAddingNewState();
                    // The list must be rebuilt before SetAnimState, which searches it for the new
                    // state; otherwise the index would stay on the old selection.
                    PopulateCharacterAnims();
                    SetAnimState(newstate);
                }
                else
                {
                    // The new character gets an empty name, and the counter's maximum grows before
                    // SetCharacter selects the new last index.
                    CharacterManager.Characters.Add(new CharacterInfo(""));
                    currentCharacterCounter.SetMax(CharacterManager.Characters.Count - 1);
                    SetCharacter(CharacterManager.Characters.Count - 1);
                }
            }

            // Delete removes the selected state only when animIdx is in range. Repopulating then
            // clamps the index, so deleting the last entry selects the new last one.
            if(BaseGame.WasKeyPressed(Keys.Delete) && animIdx >= 0 && animIdx < currentCharacterAnims.Count)
            {
                CharacterManager.Characters[currentCharacterCounter.CounterValue].DeleteAnimationState(currentCharacterAnims[animIdx]);
                PopulateCharacterAnims();
            }

            if (BaseGame.WasKeyPressed(Keys.C))
            {
                // C adds fourteen states to the current character: four each of idle, walk and
                // run, then INFLATE and SLEEP. animIdx keeps its number through the repopulate, so
                // the selected state can change if the list order does.
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.DOWN_IDLE);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.UP_IDLE);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.LEFT_IDLE);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.RIGHT_IDLE);

                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.DOWN_WALK);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.UP_WALK);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.LEFT_WALK);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.RIGHT_WALK);

                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.DOWN_RUN);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.UP_RUN);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.LEFT_RUN);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.RIGHT_RUN);

                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.INFLATE);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.SLEEP);

                PopulateCharacterAnims();
            }

            if (BaseGame.WasKeyPressed(Keys.N))
            {
                // N adds the same idle, walk and run states plus SLEEP, thirteen in all, without
                // INFLATE.
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.DOWN_IDLE);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.UP_IDLE);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.LEFT_IDLE);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.RIGHT_IDLE);

                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.DOWN_WALK);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.UP_WALK);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.LEFT_WALK);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.RIGHT_WALK);

                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.DOWN_RUN);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.UP_RUN);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.LEFT_RUN);
                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.RIGHT_RUN);

                CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState(AnimationState.SLEEP);

                PopulateCharacterAnims();
            }

            if(BaseGame.WasKeyPressed(Keys.Space))
            {
                // Flips between the two playing states through their ints: PLAY is 0, so 1 - 0
                // gives PAUSE, and 1 - 1 gives PLAY back.
                state = (AnimPlayingState)(1 -(int)state);
            }

            if(BaseGame.WasKeyPressed(Keys.F2))
            {
                // F2 switches to the sprite list editor and preselects the current animation's
                // start frame among generated sprites. It also subscribes ChosenSprite to run on
                // return.
                BaseGame.ToggleSpriteListEditorMode();

                if (currentAnim != null)
                {
                    BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED);
                    BaseGame.spriteListEditor.SetSelectedSpriteIndex(currentAnim.StartFrame);
                }

                GameStateGameModeEditor.returnFromSpriteEditorAction += ChosenSprite;
            }

            // Playback advances only while state is PLAY.
            if (currentAnim != null && state == AnimPlayingState.PLAY)
            {
                currentAnim.Update();
            }

            // 1 and 2 step to the previous and next character with wrap-around. From the first
            // character, 1 goes to the last, and from the last, 2 goes to the first.
            if (BaseGame.WasKeyPressed(Keys.D1))
            {
                if (currentCharacterCounter.CounterValue > 0)
                {
                    SetCharacter(currentCharacterCounter.CounterValue - 1);
                }
                else
                {
                    SetCharacter(CharacterManager.Characters.Count - 1);
                }
            }

            if (BaseGame.WasKeyPressed(Keys.D2))
            {
                if (currentCharacterCounter.CounterValue >= (CharacterManager.Characters.Count - 1))
                {
                    SetCharacter(0);
                }
                else
                {
                    SetCharacter(currentCharacterCounter.CounterValue + 1);
                }
            }

            // The frame, speed and flip keys do nothing when no state is selected.
            if (currentAnim != null && BaseGame.WasKeyPressed(Keys.Left))
            {
                currentAnim.FrameChange(-1);
            }

            if (currentAnim != null && BaseGame.WasKeyPressed(Keys.Right))
            {
                currentAnim.FrameChange(1);
            }

            if (currentAnim != null && BaseGame.WasKeyPressed(Keys.OemPeriod))
            {
                currentAnim.TotalFrameChange(1);
            }

            if (currentAnim != null && BaseGame.WasKeyPressed(Keys.OemComma))
            {
                currentAnim.TotalFrameChange(-1);
            }

            if (currentAnim != null && BaseGame.WasKeyPressed(Keys.H))
            {
                currentAnim.ToggleHorizontalFlip();
            }

            if (currentAnim != null && BaseGame.WasKeyPressed(Keys.Up))
            {
                currentAnim.SpeedChange(1);
            }

            if (currentAnim != null && BaseGame.WasKeyPressed(Keys.Down))
            {
                currentAnim.SpeedChange(-1);
            }

            // Brackets step through the states with wrap-around. With an empty list, [ sets
            // animIdx to -1 and ] sets it to 0, and either way currentAnim stays null.
            if (BaseGame.WasKeyPressed(Keys.OemOpenBrackets))
            {
                if (animIdx > 0)
                {
                    animIdx--;
                }
                else
                {
                    animIdx = currentCharacterAnims.Count - 1;
                }

                UpdateCurrentAnim();
            }

            if (BaseGame.WasKeyPressed(Keys.OemCloseBrackets))
            {
                if (animIdx < currentCharacterAnims.Count - 1)
                {
                    animIdx++;
                }
                else
                {
                    animIdx = 0;
                }

                UpdateCurrentAnim();
            }
        }

        /// <summary>
        /// Selects the given state by linear search. If the state is missing, animIdx is kept, but
        /// currentAnim is still rebuilt.
        /// </summary>
        private void SetAnimState(AnimationState newstate)
        {
            for (int i = 0; i < currentCharacterAnims.Count; i++)
            {
                if (currentCharacterAnims[i] == newstate)
                {
                    animIdx = i;
                    break;
                }
            }
            UpdateCurrentAnim();
        }
        /// <summary>
        /// Moves the counter to the given index, then reloads that character's states.
        /// </summary>
        static void SetCharacter(int newChar)
        {
            currentCharacterCounter.SetValue(newChar);
            PopulateCharacterAnims();
        }

        /// <summary>
        /// Runs on return from the sprite list editor. In expanded sprite mode, the chosen index
        /// goes both to the character's TryAssignInitialFrame and to the current animation's start
        /// frame. In any case the camera is reset to the window area and the callback is cleared,
        /// so the next F2 subscribes it afresh.
        /// </summary>
        void ChosenSprite(int newIdx)
        {
            if (BaseGame.spriteListEditor.IsExpandedSpriteMode())
            {
                CharacterManager.Characters[currentCharacterCounter.CounterValue].TryAssignInitialFrame(newIdx);
                if (currentAnim != null)
                    currentAnim.SetStartFrame(newIdx);
            }

            BaseGame.camera.SetCameraPositionArea(0f, 0f, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight, true);

            GameStateGameModeEditor.returnFromSpriteEditorAction = null;
        }
        #endregion

        /// <summary>
        /// Index into currentCharacterAnims; -1 or any out-of-range value means no state is
        /// selected.
        /// </summary>
        static int animIdx = 0;
        /// <summary>
        /// Null whenever animIdx is out of range; UpdateCurrentAnim keeps the two in step.
        /// </summary>
        static ActiveAnimation currentAnim;
        static GUIControlCounter currentCharacterCounter;
        /// <summary>
        /// Builds currentAnim from the current character's AnimationInfo for the selected state, or
        /// clears it.
        /// </summary>
        private static void UpdateCurrentAnim()
        {
            if (animIdx >= 0 && animIdx < currentCharacterAnims.Count)
            {
                currentAnim = new ActiveAnimation(CharacterManager.Characters[currentCharacterCounter.CounterValue].animationStates[currentCharacterAnims[animIdx]]);
            }
            else
            {
                currentAnim = null;
            }
        }

        #region DRAW
        /// <summary>
        /// Fills the view with white and draws the playing animation. When there is more than one
        /// frame, it also lays every frame in a row along the bottom edge.
        /// </summary>
        public void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.PixelWindowRect, Color.White);

            if (currentAnim != null)
            {
                currentAnim.Draw(game);

                if (currentAnim.TotalFrames > 1)
                {
                    // All frames are spaced by the start frame's size: a frame 16 pixels wide
                    // gives x positions 100, 121, 142 and so on.
                    Point size = BaseGame.allSprites.GetExpandedSprite(currentAnim.StartFrame).sourcerect.Size;

                    for (int i = 0; i < currentAnim.TotalFrames; i++)
                    {
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(currentAnim.StartFrame + i), new Rectangle(100 + (i * (size.X + 5)), BaseGame.GameWindowHeight - size.Y, size.X, size.Y), Color.White, currentAnim.HorizontalFlip);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the overlay and also handles clicks on it. One button per AnimationState below
        /// MAX, each 24 pixels tall, is white when the character has that state and pale violet red
        /// when it does not. Clicks therefore act only while the overlay is drawn.
        /// </summary>
        internal void DrawOverlay(BaseGame game)
        {
            game.DrawString("WHITE ZONE (" + BaseGame.camera.Zoom + "x)", new Vector2(50, 50), Color.Black);

            currentCharacterCounter.Draw(game);

            if (currentCharacterCounter.CounterValue >= 0
                && CharacterManager.Characters.Count > currentCharacterCounter.CounterValue)
            {
                game.DrawString(CharacterManager.Characters[currentCharacterCounter.CounterValue].Name, new Vector2(BaseGame.GameWindowWidth - 200, 60), Color.Black);

                // MAX matches no button, so no label turns gold when nothing is selected.
                AnimationState targetState = AnimationState.MAX;
                if (currentCharacterAnims.Count > 0
                    && animIdx < currentCharacterAnims.Count
                    && animIdx > -1)
                {
                    targetState = currentCharacterAnims[animIdx];
                    game.DrawString(currentCharacterAnims[animIdx].ToString(), new Vector2(BaseGame.GameWindowWidth - 200, 90), Color.Black, GlobalFonts.HeadingsFont);
                    // Reads currentAnim without a null check, relying on it being built whenever
                    // animIdx is in range, which UpdateCurrentAnim keeps true.
                    game.DrawString("Current frame " + currentAnim.CurrentFrame + " of " + currentAnim.TotalFrames,
                        new Vector2(BaseGame.GameWindowWidth - 200, 120), Color.Black);

                    game.DrawString("Speed " + currentAnim.AnimSpeed, new Vector2(BaseGame.GameWindowWidth - 200, 150), Color.Black);
                }

                for (int j = 0; j < (int)AnimationState.MAX; j++)
                {
                    // Button j sits at y = 200 + 24j, so button 3 starts at y 272.
                    Rectangle btn = new Rectangle(20, 200 + (j * 24), 140, 24);
                    game.DrawColoredRectangle(btn, (currentCharacterAnims.Contains((AnimationState)j) ? Color.White : Color.PaleVioletRed));
                    game.DrawString(((AnimationState)j).ToString(), new Vector2(btn.X + 5, btn.Y), (targetState == ((AnimationState)j) ? Color.Gold : Color.Black));


                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen && btn.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        // Clicking a state the character has selects it; clicking a missing one
                        // adds it, repopulates, then selects it.
                        if (currentCharacterAnims.Contains((AnimationState)j))
                        {
                            SetAnimState((AnimationState)j);
                        }
                        else
                        {
                            CharacterManager.Characters[currentCharacterCounter.CounterValue].AddNewState((AnimationState)j);
                            PopulateCharacterAnims();

                            SetAnimState((AnimationState)j);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
