/*
 * An editor mode that swaps the main view for the combo-sprite editor so brush combos can be
 * edited. The shared brush data is loaded once and handed to the editor on construction, and the
 * camera is reset to screen size. Escape restores the saved camera midpoint, refreshes the brush
 * picker's sprite list and marks the mode finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    class ComboBrushMaker : EditorMode
    {
        /// <summary>
        /// Shared across every instance and loaded once by LoadBrushComboData, which must run
        /// before the constructor passes it to the combo editor.
        /// </summary>
        public static ComboSpriteData brushComboData;

        /// <summary>
        /// Camera midpoint captured before the editor resets the camera, so Escape can put the
        /// world view back where it was.
        /// </summary>
        Vector2 OldCameraPos;
        public static void LoadBrushComboData()
        {
            if (brushComboData == null)
            {
                brushComboData = ComboSpriteData.Load(BaseGame.DataPath + "\\ComboBrushes");

                // An empty file still yields one blank combo, so the editor always has an entry to
                // work on.
                if (brushComboData.comboSprites.Count == 0)
                {
                    brushComboData.comboSprites.Add(new ComboSprite());
                }
            }
        }

        public ComboBrushMaker()
        {
            this.OldCameraPos = BaseGame.camera.MidPoint;

            BaseGame.comboEditor.Setup(brushComboData);
            BaseGame.camera.ResetToScreenSize();

            DrawInWorld = false;
            IsMainViewVisible = false;
        }

        internal override void Cleanup()
        {
            base.Cleanup();

            // Clearing keys first drops this mode's bindings before the brush system registers its
            // own again.
            BaseGame.inputManager.ClearAllKeys();
            GameStateGameModeEditor.gameObjectBrushSystem.SetupKeys();
        }
        public override void Update()
        {
            BaseGame.comboEditor.Update();

            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                GameObjectBrushPanel.comboSpritePicker.RefreshFilteredSpriteList();
                BaseGame.camera.SetNewMidPoint((int)this.OldCameraPos.X, (int)this.OldCameraPos.Y);
                Finished = true;
                return;
            }
        }
        internal override void DrawOverlay(BaseGame game)
        {
            BaseGame.comboEditor.Draw(game);
        }
    }
}
