/*
 * Shows one scripted sequence in the sequence editor as a collapsible block: a header, then each
 * step's wait conditions and actions. Draw takes the running y position and returns the position
 * after this block, so the caller can stack blocks. Rows whose y is below 40 are not drawn and
 * take no clicks, but still move y forward. Mouse clicks toggle expansion and edit mode, add the
 * first step, copy the sequence or select a step. Adding, copying and selecting are passed to the
 * owning SequenceEditorMode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System;

namespace TopDownEditor {
    internal class DisplayedSequence {
        public MiniScriptedSequence sequence;
        public bool Expanded = true;
        public bool Editing = false;
        private static Color MainTextColor = Color.PapayaWhip;
        static int HEADER_SIZE = 30;

        private SequenceEditorMode _parent;

        public DisplayedSequence(MiniScriptedSequence miniScriptedSequence, SequenceEditorMode parent) {
            _parent = parent;
            sequence = miniScriptedSequence;
        }

        /// <summary>
        /// Estimates the block's height without drawing. The header counts as 50, each step as 25,
        /// each condition and action row as 30, and a say-line action as 60. For example, one step
        /// with two conditions and one say-line action gives 50+25+60+60=195.
        /// </summary>
        public int GetDisplayHeight() {
            int y = HEADER_SIZE + 20;

            if (!Expanded) {
                return y;
            }

            for (int a = 0; a < sequence.Steps.Count; a++) {
                y += 25;

                if (sequence.Steps[a].condition != null) {
                    y += sequence.Steps[a].condition.Conditions.Count * 30;
                }

                // The null check is inside the loop condition, so a step without actions adds no
                // rows.
                for (int b = 0; sequence.Steps[a].actions != null &&  b<sequence.Steps[a].actions.Actions.Count; b++) {
                    y += 30;

                    if(sequence.Steps[a].actions.Actions[b] is ScriptedActionCharacterSayLine) {
                        y += 30;
                    }
                }
            }


            return y;
        }

        internal int Draw(BaseGame game, int ypos) {
            // The header is skipped while it is above y 40, and so are its click areas.
            if (ypos >= 40) {

                game.DrawColoredRectangle(new Rectangle(0, ypos, BaseGame.GameWindowWidth, HEADER_SIZE), Editing ? Color.Gray : Color.Black);
                game.DrawString(sequence.Name, new Vector2(10, ypos + 5), MainTextColor);
                // Everything to the right of x 300 is the expand toggle. Left-click flips
                // Expanded; right-click forces expansion and toggles edit mode.
                Rectangle ExpandRectangle = new Rectangle(300, ypos, BaseGame.GameWindowWidth, HEADER_SIZE);
                game.DrawString(Expanded ? "-" : "+", new Vector2(ExpandRectangle.Left + 5, ExpandRectangle.Y), (ExpandRectangle.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.White));
                if (ExpandRectangle.Intersects(BaseGame.mouseInput.MousePosition)) {
                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen) {
                        Expanded = !Expanded;
                    }

                    if (BaseGame.mouseInput.mouseRightClickedOnScreen) {
                        Expanded = true;
                        Editing = !Editing;
                    }
                }

                // The same rectangle is reused for the name area, x 0..300.
                ExpandRectangle.X = 0;
                ExpandRectangle.Width = 300;
                if (sequence.Steps.Count == 0) {
                    if (ExpandRectangle.Intersects(BaseGame.mouseInput.MousePosition)) {
                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen) {
                            // Clicking an empty sequence creates its first step and opens it for
                            // editing at once.
                            sequence.Steps.Add(new ScriptedStep());
                            _parent.SetEditingStep(sequence, sequence.Steps[0]);
                        }
                    }
                } else {
                    // Copy is offered only when the sequence has steps, and it fires when
                    // DrawStringInBox returns true during a left click.
                    if (game.DrawStringInBox("Copy", new Vector2(260, ypos), Color.White, Color.Black)) {
                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen) {
                            _parent.CopySequence(sequence);
                        }
                    }
                }
            }
            

            // The header always takes 30 pixels of y, drawn or not.
            ypos += HEADER_SIZE;

            if (!Expanded) {
                return ypos;
            }

            for (int a = 0; a < sequence.Steps.Count; a++) {
                Rectangle StepMainRectangle = new Rectangle(10, ypos, BaseGame.GameWindowWidth - 20, sequence.Steps[a].GetHeight() + 10);

                if (ypos >= 40) {
                    // The background reaches 20 pixels past each step except the last, filling the
                    // gap before the next step.
                    game.DrawColoredRectangle(new Rectangle(0, ypos, BaseGame.GameWindowWidth, StepMainRectangle.Height + (a < sequence.Steps.Count - 1 ? 20 : 0)), Editing ? Color.Gray : Color.Black);
                    game.DrawColoredRectangle(StepMainRectangle, Color.LightSlateGray);
                    if (StepMainRectangle.Intersects(BaseGame.mouseInput.MousePosition)) {
                        game.DrawRectOutline(Color.Black, StepMainRectangle, 3);
                        // Right-clicking a step also toggles edit mode. Left-click selects a step
                        // only while edit mode is on.
                        if (BaseGame.mouseInput.mouseRightClickedOnScreen) {
                            Expanded = true;
                            Editing = !Editing;
                        }

                        if (BaseGame.mouseInput.mouseLeftClickedOnScreen && Editing) {
                            _parent.SetEditingStep(sequence, sequence.Steps[a]);
                        }
                    }
                }



                // Each step takes 5 pixels of top padding, its content and a 20-pixel gap.
                ypos += 5;
                ypos = DrawStep(game, sequence.Steps[a], ypos);
                ypos += 20;
            }


            return ypos;
        }

        /// <summary>
        /// Draws a step's conditions and then its actions from startypos, and returns the y below
        /// them. Rows are 30 pixels high, matching GetDisplayHeight.
        /// </summary>
        private int DrawStep(BaseGame game, ScriptedStep scriptedStep, int startypos) {

            if (scriptedStep.condition != null) {
                if (startypos >= 40) {
                    game.DrawColoredRectangle(new Rectangle(20, startypos, BaseGame.GameWindowWidth - 40, scriptedStep.condition.Conditions.Count * 30), Color.LightSeaGreen);
                }

                for (int a = 0; a < scriptedStep.condition.Conditions.Count; a++) {
                    if (startypos >= 40) {
                        game.DrawString("Wait for " + scriptedStep.condition.Conditions[a].GetDetails(), new Vector2(40, startypos + 5), MainTextColor);

                        string error = scriptedStep.condition.Conditions[a].GetError();
                        if (!String.IsNullOrEmpty(error)) {
                            // Error text goes in a fixed column at x 1300, to the right of the
                            // details.
                            game.DrawString(error, new Vector2(1300, startypos + 5), Color.Red);
                        }

                        // The combine operator is printed between conditions, so it is left off
                        // after the last one.
                        if (a != scriptedStep.condition.Conditions.Count - 1) {
                            game.DrawString(scriptedStep.condition.wayToCombo.ToString(), new Vector2(800, startypos + 5), Color.Black);
                        }
                    }
                    startypos += 30;
                    
                }

            }

            if (scriptedStep.actions != null) {
                if (startypos >= 40) {
                    game.DrawColoredRectangle(new Rectangle(20, startypos, BaseGame.GameWindowWidth - 40, scriptedStep.actions.GetHeight()), Color.SteelBlue);
                }

                for (int a = 0; a < scriptedStep.actions.Actions.Count; a++) {
                    if (startypos >= 40) {
                        var Details = scriptedStep.actions.Actions[a].GetDetails();
                        game.DrawString(Details, new Vector2(40, startypos + 5), MainTextColor);
                    }

                    // A say-line action takes two rows, the same allowance GetDisplayHeight makes.
                    // Y advances even when the row is hidden, so the rows below stay in place.
                    if(scriptedStep.actions.Actions[a] is ScriptedActionCharacterSayLine) {
                        startypos += 30;
                    }
                    startypos += 30;
                }
            }

            return startypos;


        }
    }
}
