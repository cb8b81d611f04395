/*
 * Shows SimManager.PermanentSims as a grid of sprites with names and lets the user pick one by
 * UniqueID. DrawOverlay lays out the grid and records which sim is under the mouse; the following
 * Update reads that record, so selection depends on a draw having run first. Typed text filters
 * names by case-insensitive substring. Enter or right-click reports the pick through the callback
 * and ends the mode.
 */
using System;
using System.Linq;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor {
	class CharacterPicker : EditorMode {
		Action<int> pickedCharacter;

		/// <summary>
		/// Holds a sim's UniqueID, not a list index; it starts as the value passed to the
		/// constructor.
		/// </summary>
		int currentCharacterPick;

		int yoffset;

		/// <summary>
		/// When false, only ScriptSim_NPC entries are listed.
		/// </summary>
		public bool includeAllSims;

		/// <summary>
		/// Cleared at the start of each draw and set to the UniqueID of the sim under the cursor.
		/// </summary>
		int mouseOverIdx = -1;

		string textFilter = "";

		public CharacterPicker(int person, Action<int> pickedCharacter) {
			currentCharacterPick = person;
			this.pickedCharacter += pickedCharacter;
		}

		internal override void DrawOverlay(BaseGame game) {
			var x = 10;
			var y = 10 + yoffset;
			var maxh = 0;
			mouseOverIdx = -1;

			game.DrawStyledString(textFilter, new Microsoft.Xna.Framework.Vector2(10, 10));

			// Each shown sim moves x right by its width (at least 90) plus 10, so a 32-pixel-wide
			// sim advances 100. When x passes the window width minus 100, layout drops a row by
			// the tallest height in that row plus 50, leaving room for the name labels.
			for (int i = 0; i < SimManager.PermanentSims.Count; i++) {
				if (includeAllSims || SimManager.PermanentSims[i] is ScriptSim_NPC) {
					var name = SimManager.PermanentSims[i].Name;
					if (string.IsNullOrEmpty(textFilter) || name.IndexOf(textFilter,StringComparison.InvariantCultureIgnoreCase) != -1){
						var r = new Microsoft.Xna.Framework.Rectangle(x, y, SimManager.PermanentSims[i].moveComp.Location.Width, SimManager.PermanentSims[i].moveComp.Location.Height);
						SimManager.PermanentSims[i].AnimComp.EditorDraw(game, r, SimManager.PermanentSims[i].UniqueID, false);
						x += Math.Max(90, r.Width) + 10;
						if (maxh < SimManager.PermanentSims[i].moveComp.Location.Height) {
							maxh = SimManager.PermanentSims[i].moveComp.Location.Height;
						}
						if (x > BaseGame.GameWindowWidth - 100) {
							x = 10;
							y += maxh + 50;
							maxh = 0;
						}

						if (r.Intersects(BaseGame.mouseInput.MousePosition)) {
							game.DrawRectOutline(Microsoft.Xna.Framework.Color.White, r);
							mouseOverIdx = SimManager.PermanentSims[i].UniqueID;
						}
						if (SimManager.PermanentSims[i].UniqueID == currentCharacterPick) {
							game.DrawRectOutline(Microsoft.Xna.Framework.Color.Gold, r);
						}
						game.DrawStyledString(name, new Microsoft.Xna.Framework.Vector2(r.Center.X, r.Bottom + 2), TextStyleEnum.Default, TextAlignment.Center, null, Math.Max(100, r.Width));
					}
				}
			}
		}

		public override void Update() {
			if (BaseGame.WasKeyPressed(Keys.Escape)) {
				Finished = true;
			}
			bool doSave;
			// Set on every Update so that typed keys go into the filter text.
			BaseGame.IsInputtingText = true;
			textFilter = BaseGame.CheckForTextInput(textFilter, out doSave, false);
			// Confirms whatever is picked, even the unchanged starting value.
			if (BaseGame.WasKeyPressed(Keys.Enter) || BaseGame.mouseInput.mouseRightClickedOnScreen) {
				pickedCharacter?.Invoke(currentCharacterPick);
				Finished = true;
			}
			if (mouseOverIdx != -1 && BaseGame.mouseInput.mouseLeftClickedOnScreen) {
				currentCharacterPick = mouseOverIdx;
			}

			// Scrolling up raises yoffset by 50 and caps it at 0; scrolling down lowers it by 50
			// with no lower limit.
			if (BaseGame.mouseInput.GetScrollWheelDifference() > 0) {
				yoffset += 50;
				if (yoffset > 0) {
					yoffset = 0;
				}
			} else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0) {
				yoffset -= 50;
			}
		}
	}
}
