/*
 * Previews sign text through a temporary InteractableObject whose CustomData is used as an index
 * into BookManager.AllSigns. The square brackets cycle that index with wraparound, and clicking a
 * listed row sets it to the row chosen during the last draw. Enter passes the index to the editing
 * panel's selected object. F2 opens the default language's AllSigns.txt through the operating
 * system.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.IO;

namespace TopDownEditor {
	class SignPreviewMode :EditorMode {
		InteractableObject interactableObj;
		/// <summary>
		/// Index of the first sign listed, not a pixel offset.
		/// </summary>
		int yoffset = 0;
		/// <summary>
		/// Row under the mouse as found by the last DrawOverlay; -1 when the cursor is over no row.
		/// </summary>
		int selected = -1;

		public SignPreviewMode(int bookID) {
			interactableObj = new InteractableObject();
			interactableObj.Init(bookID);
		}

		public override void Update()
		{
			if (BaseGame.WasKeyPressed_Old(Keys.Escape)) {
				Finished = true;
			}
			if (BaseGame.WasKeyPressed_Old(Keys.Enter)) {
				GameStateGameModeEditor.editingPanel.selectedObjectPanel.ChangeTextCounter(interactableObj.CustomData);
				Finished = true;
			}
			// Wraps from 0 to the last sign; the closing bracket wraps from the last sign back to
			// 0.
			if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets)) {
				interactableObj.CustomData--;
				if (interactableObj.CustomData < 0) {
					interactableObj.CustomData = BookManager.AllSigns.Count -1;
				}
			}
			if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets)) {
				interactableObj.CustomData++;
				if (interactableObj.CustomData > BookManager.AllSigns.Count - 1) {
					interactableObj.CustomData = 0;
				}
			}
			if (BaseGame.mouseInput.mouseLeftClickedOnScreen && selected != -1) {
				interactableObj.CustomData = selected;
			}

			// Scrolling down moves the list start one sign later; scrolling up moves it back,
			// stopping at 0.
			if (BaseGame.mouseInput.GetScrollWheelDifference() < 0) {
				yoffset++;
			}
			if (BaseGame.mouseInput.GetScrollWheelDifference() > 0) {
				yoffset--;
				if (yoffset < 0) {
					yoffset = 0;
				}
			}
			if (BaseGame.WasKeyPressed_Old(Keys.F2)) {
				// Process.Start given a file path opens it with the program associated with that
				// file type.
				System.Diagnostics.Process.Start(System.IO.Path.Combine(BaseGame.TextPath, ConfigSetup.DefaultLanguage, "AllSigns.txt"));
			}
		}

		internal override void Cleanup() {
			base.Cleanup();
		}

		internal override void DrawOverlay(BaseGame game) {
			selected = -1;

			UI_Helpers.DrawWordsInBox(game, interactableObj.GetMessage(), new Rectangle(200, 100, 400, 180), TextStyleEnum.InGameDefault, GameStatePlayGame.CompleteLightTileBoxSource);

			game.DrawColoredRectangleWithOutline(new Rectangle(10, 300, BaseGame.GameWindowWidth - 20, BaseGame.GameWindowHeight - 340), Color.Black, Color.White, 1);
			var y = 320;
			// Rows are 30 pixels apart from y=320, and hover is judged by Y alone. Drawing stops
			// once y passes the window height minus 50. With a 720-pixel window, 12 rows are
			// shown, at y=320 to 650.
			for (int i = yoffset; i < BookManager.AllSigns.Count; i++) {
				if (BaseGame.mouseInput.MousePosition.Y > y && BaseGame.mouseInput.MousePosition.Y < y +30) {
					selected = i;
				}
				// Newlines become spaces so that each sign fits on one row.
				game.DrawStyledString(BookManager.AllSigns[i].Text_GC.Replace("\n", "    "), new Vector2(30, y), selected == i ? TextStyleEnum.InGameSelected : TextStyleEnum.InGameDefault, TextAlignment.Left);
				y += 30;
				if (y > BaseGame.GameWindowHeight - 50) {
					break;
				}
			}
		}
	}
}
