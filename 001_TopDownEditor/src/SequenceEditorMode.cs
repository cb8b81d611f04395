/*
 * Runs a full-screen editor for scripted sequences, showing a chosen subset of
 * ScriptedSequenceManager.SequencesForEdit as cards in a scrolling column. Three states share the
 * screen: a picker grid for choosing which sequences are shown, a SequencePartEditor for one step,
 * and the card list itself. Update handles keys, scrolling and the exit from each state, while
 * DrawOverlay both draws and reacts to clicks, so picking, adding and scrolling to sequences
 * happen during drawing. Each card is built with a reference to this mode, and SetEditingStep and
 * CopySequence change the mode's state from outside.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework.Content;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Audio;
using Newtonsoft.Json;

namespace TopDownEditor
{
    class SequenceEditorMode : EditorMode
    {
        /// <summary>
        /// Cards in display order; this starts with every editable sequence and is later changed by
        /// the picker, Ctrl+A, and adding or copying sequences.
        /// </summary>
        List<DisplayedSequence> currentSequences = new List<DisplayedSequence>();
        SequencePartEditor sequencePartEditor = new SequencePartEditor();
        /// <summary>
        /// While true, Update forwards input to sequencePartEditor, the card list and buttons are
        /// hidden, and Escape does not end the mode.
        /// </summary>
        bool editing;
        /// <summary>
        /// While true, the picker grid replaces the card list and Escape closes the picker instead
        /// of the mode.
        /// </summary>
        bool jumpToSequencePulledOut;
        /// <summary>
        /// Scroll of the card list in pixels: 0 is the top and more negative values show cards
        /// further down; upward moves clamp at 0, while downward moves have no limit.
        /// </summary>
        int YOffset;
        /// <summary>
        /// ACTUAL_WIDTH and ACTUAL_HEIGHT are picker cell sizes; WIDTH and HEIGHT are the drawn
        /// boxes after taking OFFSET off each side, e.g. 350 - 2*10 = 330 by 100 - 2*10 = 80.
        /// </summary>
        static int ACTUAL_HEIGHT = 100;
        static int ACTUAL_WIDTH = 350;
        static int OFFSET = 10;
        static int HEIGHT = ACTUAL_HEIGHT - OFFSET * 2;
        static int WIDTH = ACTUAL_WIDTH - OFFSET * 2;

        public SequenceEditorMode()
        {
            AllowFurtherOverlayDrawing = false;
            IsMainViewVisible = false;
            // The list starts with one card per editable sequence, in the manager's order.
            for (int i = 0; i < ScriptedSequenceManager.SequencesForEdit.Count; i++)
            {
                currentSequences.Add(new DisplayedSequence(ScriptedSequenceManager.SequencesForEdit[i], this));
            }
        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed(Keys.Escape, false))
            {
                // Escape closes the picker first; only with the picker closed and no step being
                // edited does it end the mode.
                if (jumpToSequencePulledOut)
                {
                    jumpToSequencePulledOut = false;
                }
                else if (!editing)
                {
                    Finished = true;
                }
            }

            if (BaseGame.WasKeyPressed(Keys.Home, false))
            {
                YOffset = 0;
            }

            if (BaseGame.WasKeyPressed(Keys.End, false))
            {
                // End scrolls so the last card sits at the top; with no cards, JumpToSequence(-1)
                // runs no loop and sets YOffset to 0.
                JumpToSequence(currentSequences.Count-1);
            }

            if (BaseGame.WasKeyPressed(Keys.PageDown, false))
            {
                // PageDown scrolls 200 pixels further down, with no bound at the bottom.
                YOffset -= 200;
            }

            if (BaseGame.WasKeyPressed(Keys.PageUp, false))
            {
                // PageUp moves 200 pixels back toward the top and stops at 0.
                YOffset += 200;
                if (YOffset > 0)
                    YOffset = 0;
            }

            // The wheel moves 50 pixels per notch-direction check: upward clamps at 0, downward
            // has no limit.
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                YOffset += 50;
                if (YOffset > 0)
                    YOffset = 0;
            }
            else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                YOffset -= 50;
            }
            

            if (jumpToSequencePulledOut)
            {
                if (BaseGame.IsCtrlDown())
                {
                    // Ctrl+A in the picker rebuilds the cards from every editable sequence,
                    // dropping any removals and reordering made earlier.
                    if (BaseGame.WasKeyPressed(Keys.A, false))
                    {
                        currentSequences.Clear();
                        for (int i = 0; i < ScriptedSequenceManager.SequencesForEdit.Count; i++)                        
                            currentSequences.Add(new DisplayedSequence(ScriptedSequenceManager.SequencesForEdit[i], this));
                    }
                }
            }
            // Check if there are any sequences
            else if (currentSequences.Count > 0)
            {
                // Step editing only updates when the picker is closed and at least one card
                // exists.
                if (editing)
                {
                    EditSequenceUpdate();
                }
            }
        }

        void EditSequenceUpdate()
        {

            sequencePartEditor.Update();
            if (sequencePartEditor.Finished)
            {
                // Resetting Finished lets the same editor instance be reused for the next step;
                // without it, the next edit would end at once.
                sequencePartEditor.Finished = false;
                editing = false;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            // Background and title are drawn in every state.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.DarkSlateGray);
            game.DrawString("Sequence Editor", new Vector2(10, 10), Color.White);

            if (jumpToSequencePulledOut)
            {
                DrawSequenceChoice(game);
            }
            else if (editing)
            {
                sequencePartEditor.Draw(game);
            }
            else
            {
                if (currentSequences.Count == 0)
                {
                    // With no cards, a prompt points the user to the picker button.
                    game.DrawStyledString("Jump to a sequence", BaseGame.GameWindowRect.Center.ToVector2(), TextStyleEnum.MAIN_MENU, MonoProtoFramework.GUI.TextAlignment.Middle);
                }
                else
                {
                    DrawSequences(game);
                }
            }
            
            // The two buttons exist only on the plain card list; each acts only when
            // DrawStringInBox returns true and a left click happened this frame.
            if (editing == false && jumpToSequencePulledOut == false)
            {
                if (game.DrawStringInBox("Jump to sequence", new Vector2(300, 10), Color.White, Color.Black))
                {
                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                    {
                        jumpToSequencePulledOut = true;
                    }
                }


                if (game.DrawStringInBox("Add sequence", new Vector2(500, 10), Color.White, Color.Black))
                {
                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                    {
                        // A new sequence gets a fresh UID, and the code reads it back as the last
                        // entry of SequencesForEdit, opens its card for editing and scrolls to it.
                        ScriptedSequenceManager.AddSequence(new MiniScriptedSequence("NameThisSequence", ScriptedSequenceManager.GetNewUID()));
                        currentSequences.Add(new DisplayedSequence(ScriptedSequenceManager.SequencesForEdit[ScriptedSequenceManager.SequencesForEdit.Count - 1], this));
                        currentSequences[currentSequences.Count - 1].Editing = true;

                        JumpToSequence(currentSequences.Count - 1);
                    }
                }

            }
            
        }

        // Draw all the sequences we can choose from!
        void DrawSequenceChoice(BaseGame game)
        {
            // Row height is reset to 100 and HEIGHT recomputed to 80 before each layout of the
            // grid.
            ACTUAL_HEIGHT = 100;
            HEIGHT = ACTUAL_HEIGHT - OFFSET * 2;

            if (ScriptedSequenceManager.SequencesForEdit.Count == 0)
                return;

            // The grid holds as many columns and rows as fit the window; e.g. a 1280 by 720 window
            // gives 1280/350 = 3 columns and 720/100 = 7 rows, so at most 21 sequences are drawn.
            int MaxWidth = BaseGame.GameWindowWidth / (WIDTH + OFFSET*2);
            int MaxHeight = BaseGame.GameWindowHeight / ACTUAL_HEIGHT;

            int StartHeight = 30;

            int CurrentCount = 0;
            for (int y = 0; y < MaxHeight; y++)
            {
                for (int x = 0; x < MaxWidth; x++)
                {
                    // Sequences that already have a card get a white outline below.
                    bool add = DoesCurrentSequencesContain(ScriptedSequenceManager.SequencesForEdit[CurrentCount]);

                    Rectangle newRect = new Rectangle(x * ACTUAL_WIDTH + OFFSET, StartHeight + y * ACTUAL_HEIGHT + OFFSET, WIDTH, HEIGHT);

                    game.DrawColoredRectangle(newRect, newRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.LightGray : Color.Gray);
                    if (add == true)
                        game.DrawRectOutline(Color.White, newRect, 2);

                    game.DrawStyledString(ScriptedSequenceManager.SequencesForEdit[CurrentCount].Name, new Vector2(newRect.X + 10, newRect.Y + 10), TextStyleEnum.PLAIN_TEXT, MonoProtoFramework.GUI.TextAlignment.UpperLeft);
                    game.DrawStyledString(ScriptedSequenceManager.GetFileOfPotentialSequence(CurrentCount), new Vector2(newRect.X + 10, newRect.Y + 50), TextStyleEnum.PLAIN_TEXT, MonoProtoFramework.GUI.TextAlignment.UpperLeft);

                    if (newRect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        if (game.IsActive)
                        {
                            // Left and right clicks only count while the pointer is over this cell
                            // and the game window is active.
                            if (BaseGame.mouseInput.mouseLeftClickedOnScreen == true)
                            {
                                if (add == false) // Add if it's not already there, then choose the sequence as currently displayed
                                    currentSequences.Add(new DisplayedSequence(ScriptedSequenceManager.SequencesForEdit[CurrentCount], this));
                                // The card is found by reference, and after the add above it is
                                // always present, so the index is never -1 here.
                                JumpToSequence(GetSequenceIndex(ScriptedSequenceManager.SequencesForEdit[CurrentCount]));
                                jumpToSequencePulledOut = false;
                            }

                            if (BaseGame.mouseInput.mouseRightClickedOnScreen == true)
                            {
                                currentSequences.Remove(new DisplayedSequence(ScriptedSequenceManager.SequencesForEdit[CurrentCount], this));
                            }
                        }
                    }
                    // The count walks SequencesForEdit row by row and returns as soon as every
                    // sequence has a cell, leaving the rest of the last row empty.
                    CurrentCount++;
                    if (CurrentCount >= ScriptedSequenceManager.SequencesForEdit.Count)
                        return;
                }
            }


        }

        /// <summary>
        /// Returns the position of the card that wraps this exact sequence object, or -1 when no
        /// card does.
        /// </summary>
        int GetSequenceIndex(MiniScriptedSequence miniScriptedSequence)
        {
            for(int i=0;i<currentSequences.Count;i++)
            {
                if (currentSequences[i].sequence == miniScriptedSequence)
                    return i;
            }
            return -1;

        }

        /// <summary>
        /// Compares the wrapped sequences by reference, so two distinct sequence objects with equal
        /// content count as different.
        /// </summary>
        bool DoesCurrentSequencesContain(MiniScriptedSequence miniScriptedSequence)
        {
            foreach (DisplayedSequence miniSeq in currentSequences)
            {
                if (miniSeq.sequence == miniScriptedSequence)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// The scroll offset becomes the negative sum of the heights of all cards above the target.
        /// GetDisplayHeight already counts the 20-pixel gap that DrawSequences adds between cards.
        /// </summary>
        void JumpToSequence(int sequenceToViewIndex)
        {
            int pos = 0;
            // Example: cards of display height 300 and 250 ahead of index 2 give YOffset = -550.
            for (int i = 0; i < sequenceToViewIndex; i++)
            {
                pos -= currentSequences[i].GetDisplayHeight();
            }

            YOffset = pos;

        }

        void DrawSequences(BaseGame game)
        {
            // Cards start 40 pixels below the top, shifted by the scroll; each card's Draw returns
            // the next y position, and 20 pixels of gap follow it.
            int yPos = 40 + YOffset;
            
            for (int i = 0; i < currentSequences.Count; i++)
            {
                yPos = currentSequences[i].Draw(game, yPos);
                yPos += 20;
            }
        }



        internal void SetEditingStep(MiniScriptedSequence parentSequence, ScriptedStep scriptedStep)
        {
            // Turning editing on hides the cards and buttons and routes Update to the part editor
            // until it reports Finished.
            editing = true;
            sequencePartEditor.SetEditingStep(parentSequence, scriptedStep);
        }

        internal void CopySequence(MiniScriptedSequence sequence)
        {
            // A fresh sequence with a new UID is appended, the source is copied into it through
            // Copy, and its card is added in editing state and scrolled into view.
            ScriptedSequenceManager.AddSequence(new MiniScriptedSequence("NameThisSequence", ScriptedSequenceManager.GetNewUID()));
            ScriptedSequenceManager.SequencesForEdit[ScriptedSequenceManager.SequencesForEdit.Count-1].Copy(sequence);
            currentSequences.Add(new DisplayedSequence(ScriptedSequenceManager.SequencesForEdit[ScriptedSequenceManager.SequencesForEdit.Count-1], this));
            currentSequences[currentSequences.Count - 1].Editing = true;

            JumpToSequence(currentSequences.Count - 1);
        }
    }
}
