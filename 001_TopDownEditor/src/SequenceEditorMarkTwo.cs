/*
 * Editor mode for scripted sequences. A list on the left names them, and choosing one builds a
 * generated property panel for that sequence beside the list. The panel is rebuilt when the
 * selection changes, when the panel itself asks through its callback, and when a temporary
 * sub-editor finishes, and its scroll offset is carried over each time. While a sub-editor is
 * active, it takes over both updating and drawing.
 */
namespace TopDownEditor
{
    using System.Collections.Generic;
    using MonoProtoFramework;
    using MonoProtoFramework.GUI;
    using Microsoft.Xna.Framework;

    class SequenceEditorMarkTwo : EditorMode
    {
        /// <summary>
        /// Index 0 is always the sequence list. Index 1, when present, is the panel for the
        /// selected sequence.
        /// </summary>
        List<GUIControlBase> controls = new List<GUIControlBase>();
        GUIControlListView list;

        EditorMode tempEditorMode;

        public SequenceEditorMarkTwo()
        {
            this.IsMainViewVisible = false;
            list = new GUIControlListView(new Rectangle(0, 0, 250, BaseGame.GameWindowHeight), "Sequences",
                ScriptedSequenceManager.GetSequences());
            list.ChangedSelection = ChangedSelectedSequence;
            controls.Add(list);
        }

        private void ChangedSelectedSequence()
         {
             int offset = 0;
             // The old panel's scroll offset is read before clearing, so a rebuild does not jump
             // back to the top.
             if (controls.Count > 1)
             {
                 GUIControlCollection coll = controls[1] as GUIControlCollection;
                 if(coll != null)
                 {
                     offset = coll.onscreenOffset;
                 }
             }

             controls.Clear();
             controls.Add(list);
             // list.selected is used as an index into SequencesForEdit, so that collection is
             // relied on to match the order of the names in the list.
             AddControlsForSequence(ScriptedSequenceManager.SequencesForEdit[list.selected]);
             if (controls.Count > 1)
             {
                 GUIControlCollection coll = controls[1] as GUIControlCollection;
                 if (coll != null)
                 {
                     coll.SetOffset(offset);
                 }
             }
         }

        private void AddControlsForSequence(MiniScriptedSequence miniScriptedSequence)
        {
            GUIControlCollection collection = GameStatePlayGame.SetupDebugForClass(miniScriptedSequence, new Point(260, 40), SetTempEditorMode, ChangedSelectedSequence);
            controls.Add(collection);
            collection.SetOnscreenArea(new Point(BaseGame.GameWindowWidth - 280, BaseGame.GameWindowHeight - 60));
        }

        void SetTempEditorMode(EditorMode tempmode)
        {
            // Requests are ignored while text input is active.
            if (!BaseGame.IsInputtingText)
            {
                this.tempEditorMode = tempmode;
            }
        }

        public override void Update()
        {
            if(tempEditorMode != null)
            {
                tempEditorMode.Update();
                if(tempEditorMode.Finished)
                {
                    tempEditorMode = null;
                    // Rebuilds the panel so it shows the changes made in the sub-editor.
                    ChangedSelectedSequence();
                }
                return;
            }
            
            this.ExitModeCheck();
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Update();
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            if (tempEditorMode != null)
            {
                tempEditorMode.DrawOverlay(game);
                return;
            }

            // Controls are drawn back to front, so the list at index 0 ends up on top.
            for (int i = controls.Count -1 ; i >= 0; i--)
            {
                controls[i].Draw(game, TextStyleEnum.MediumRegular);
            }
        }
    }
}
