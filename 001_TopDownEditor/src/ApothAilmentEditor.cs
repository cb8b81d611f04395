/*
 * Editor mode that hides the main view and shows a debug control collection for the game's ailment
 * manager. SetupAilmentEditing builds that collection and carries the scroll offset over, and is
 * also handed to the collection so it can ask for a rebuild after changes. A control can start a
 * temporary sub-mode through SetTempEditorMode; while it runs, Update and DrawOverlay go only to
 * it, and once it reports Finished the collection is rebuilt. Otherwise Ctrl+S saves the ailments
 * and the text data.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    class ApothAilmentEditor:EditorMode
    {
        /// <summary>
        /// Sub-mode that takes over update and drawing until it finishes.
        /// </summary>
        EditorMode tempEditorMode = null;

        private List<GUIControlBase> controls = new List<GUIControlBase>();

        public ApothAilmentEditor()
        {
            IsMainViewVisible = false;

            SetupAilmentEditing();
        }

        private void SetupAilmentEditing()
        {
            // Reads the scroll offset from the old collection so the rebuild does not jump back to
            // the top.
            int tempscroll = 0;
            if (controls.Count >= 1)
            {
                GUIControlCollection col = controls[0] as GUIControlCollection;
                if (col != null)
                {
                    tempscroll = col.onscreenOffset;
                }
            }
            controls.Clear();
            var ailmentControl = GameStatePlayGame.SetupDebugForClass<ApothAilmentManager>(GameStatePlayGame.ApothAilmentManager, new Point(10, 5),SetTempEditorMode, SetupAilmentEditing);
            controls.Add(ailmentControl);
            ailmentControl.SetOnscreenArea(new Point(BaseGame.GameWindowWidth - 280, BaseGame.GameWindowHeight - 60));
            ailmentControl.SetOffset(tempscroll);
        }

        private void SetTempEditorMode(EditorMode tempmode)
        {
            // Requests made while text is being typed are ignored.
            if (BaseGame.IsInputtingText == false)
            {
                tempEditorMode = tempmode;
            }
        }

        public override void Update()
        {
            if (tempEditorMode != null)
            {
                tempEditorMode.Update();
                if (tempEditorMode.Finished)
                {
                    tempEditorMode = null;
                    SetupAilmentEditing();
                }
            }
            else
            {
                // Exit checks and saving run only when no sub-mode is active.
                ExitModeCheck();
                if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown() == true)
                {
                    GameStatePlayGame.ApothAilmentManager.Save();
                    TextManager.SaveText();
                }

                for (int i = 0; i < controls.Count; i++)
                {
                    controls[i].Update();
                }
            }  
        }

        internal override void DrawOverlay(BaseGame game)
        {
            if (tempEditorMode != null)
            {
                tempEditorMode.DrawOverlay(game);
            }
            else
            {
                // Drawn last to first, so earlier controls end up on top.
                for (int i = controls.Count - 1; i >= 0; --i)
                {
                    controls[i].Draw(game);
                }
            }
        }
    }
}
