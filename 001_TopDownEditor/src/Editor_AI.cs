/*
 * An editor mode that holds two sub-states, tree choice and tree editing, in a dictionary where
 * normally one is flagged active. Each frame Update gives priority first to the static special
 * edit, then to a pending confirmation, then to the exit check, and only then runs the active
 * state. A queued NextMode rebuilds everything through Reload at the end of that frame.
 * DrawOverlay fills the window with ClearColor and delegates in the same order. SetConfirmState
 * stores the text and callback that the confirm overrides later return and invoke.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;

namespace TopDownEditor
{
    class Editor_AI : EditorMode
    {
        /// <summary>
        /// Static, so it is shared by every Editor_AI instance; while it is non-null it takes over
        /// both Update and DrawOverlay. Update clears it once it reports Finished and has been
        /// cleaned up.
        /// </summary>
        internal static EditorMode specialEditInProgress = null;

        Action OnConfirm;
        string ConfirmText;

        /// <summary>
        /// Returns CanExit of the first active state found; with no active state the exit check is
        /// allowed.
        /// </summary>
        public bool ExitModeCheckEnabled
        {
            get 
            {
                foreach (var kvp in States)
                {
                    if (kvp.Value.IsActive)
                    {
                        return kvp.Value.CanExit();
                    }
                }
                return true;
            }
        }

        public AIEditorMode Mode;

        /// <summary>
        /// Set to request a switch of mode; Update applies it after the active state has run, and
        /// Reload resets it to null so the switch happens once.
        /// </summary>
        public AIEditorMode? NextMode;

        public Dictionary<AIEditorStateType, AIEditorState> States = new Dictionary<AIEditorStateType, AIEditorState>();

        public Color ClearColor = Color.BlanchedAlmond;

        public Editor_AI(AIEditorMode mode)
        {
            Reload(mode);
        }

        /// <summary>
        /// Both states are recreated, so any data they held is discarded, and SetState then
        /// activates ChooseTree, so every reload starts at tree selection.
        /// </summary>
        public void Reload(AIEditorMode mode)
        {
            Mode = mode;
            NextMode = null;
            States.Clear();
            States.Add(AIEditorStateType.ChooseTree, new AIEditorStateChooseTree(this));
            States.Add(AIEditorStateType.EditTree, new AIEditorStateEditTree(this));
            SetState(AIEditorStateType.ChooseTree);
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, ClearColor);
            if (specialEditInProgress != null)
            {
                specialEditInProgress.DrawOverlay(game);
                return;
            }

            foreach (var value in States)
            {
                if (value.Value.IsActive)
                {
                    value.Value.Draw(game);
                }
            }

            DrawConfirm(game);
        }

        public override void Update()
        {
            if (specialEditInProgress != null)
            {
                specialEditInProgress.Update();
                if (specialEditInProgress.Finished)
                {
                    specialEditInProgress.Cleanup();
                    specialEditInProgress = null;
                }
                return;
            }

            if (IsInConfirmState())
            {
                ConfirmUpdate();
                return;
            }

            if (ExitModeCheckEnabled)
            {
                ExitModeCheck();
            }

            // ExitModeCheck just above may set Finished, so the states are not updated in the
            // frame the mode exits.
            if (Finished)
            {
                return;
            }

            foreach (var value in States)
            {
                if (value.Value.IsActive)
                {
                    value.Value.Update();
                    // The break limits the update to the first active state even if more than one
                    // is flagged.
                    break;
                }
            }

            if (NextMode.HasValue)
            {
                Reload(NextMode.Value);
            }
        }

        /// <summary>
        /// Text editing is cancelled in every text box of every state before all are deactivated,
        /// so no box keeps taking keystrokes after a switch; the target is then activated, reset
        /// and loaded in that order. A type missing from States makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public void SetState(AIEditorStateType type)
        {
            foreach (var value in States)
            {
                foreach (var value2 in value.Value.Controls)
                {
                    if (value2.Value is GUIControlTextBox)
                    {
                        (value2.Value as GUIControlTextBox).CancelTextEditMode();
                    }
                }

                value.Value.IsActive = false;
            }

            var state = States[type];
            state.IsActive = true;
            state.Reset();
            state.Load();
        }

        internal override void ChangedResolution()
        {
            foreach (var value in States)
            {
                if (value.Value.IsActive)
                {
                    value.Value.WindowResized();
                }
            }
        }

        internal void SetConfirmState(ConfirmState state, string confirmtext, Action onConfirm)
        {
            this.confirmState = state;
            OnConfirm = onConfirm;
            ConfirmText = confirmtext;
        }

        protected override void ConfirmAccept()
        {
            OnConfirm?.Invoke();
        }

        /// <summary>
        /// Falls back to a placeholder when SetConfirmState was given no text.
        /// </summary>
        protected override string GetTextForConfirm()
        {
            if (ConfirmText == null)
            {
                return "Undefined confirm";
            }
            return ConfirmText;
        }
    }
}
