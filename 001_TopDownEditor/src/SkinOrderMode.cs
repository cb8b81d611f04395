/*
 * Reorders skin presets for all character presets. skinOrder lists preset numbers, with 0 standing
 * for the base colours and fixed at position 0. The square brackets move the selection among
 * positions 1 to Count-1, and Left and Right swap the selected entry with its neighbour. Ctrl+S
 * applies the order to every character and saves each one. The overlay draws swatches from the
 * first character only.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor {
	class SkinOrderMode :EditorMode {
		List<int> skinOrder;
		/// <summary>
		/// Starts at 0, which only highlights the base column; the first bracket press moves it
		/// into the range 1 to Count-1.
		/// </summary>
		int selected;

		CustomisationPresetManager presets = new CustomisationPresetManager();

		/// <summary>
		/// Example: with 3 skin presets, the order starts as [0,1,2,3].
		/// </summary>
		public SkinOrderMode() {
			presets.LoadPresets();
			skinOrder = new List<int>();
			skinOrder.Add(0);
			for (int i = 0; i < presets.GetSkinPresetCount(); i++) {
				skinOrder.Add(i + 1);
			}
		}

		public override void Update()
		{
			if (BaseGame.WasKeyPressed_Old(Keys.Escape)) {
				Finished = true;
			}

			if (BaseGame.WasKeyPressed_Old(Keys.S) &&  BaseGame.IsCtrlDown()) {
				for (int i = 0; i < presets.characters.Count; i++) {
					presets.characters[i].ReorderSkins(skinOrder);
					presets.characters[i].SaveToFile();
				}
			}			

			if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets)) {
				selected--;
				if (selected < 1) {
					selected = skinOrder.Count - 1;
				}
			}
			if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets)) {
				selected++;
				if (selected >= skinOrder.Count) {
					selected = 1;
				}
			}

			// Requires selected > 1, so nothing is ever swapped into position 0. Example: with
			// [0,1,2,3] and selected 2, the result is [0,2,1,3] and the selection moves to 1.
			if (BaseGame.WasKeyPressed_Old(Keys.Left) && selected > 1) {
				var temp = skinOrder[selected - 1];
				skinOrder[selected - 1] = skinOrder[selected];
				skinOrder[selected] = temp;
				selected--;
			}

			// Requires a right-hand neighbour, so the last entry cannot move further right.
			if (BaseGame.WasKeyPressed_Old(Keys.Right) && selected >= 1 && selected < skinOrder.Count - 1) {
				var temp = skinOrder[selected + 1];
				skinOrder[selected + 1] = skinOrder[selected];
				skinOrder[selected] = temp;
				selected++;
			}
		}

		internal override void Cleanup() {
			base.Cleanup();
		}

		/// <summary>
		/// Each entry gets a 50-pixel-wide column of 32-pixel swatches spaced 40 pixels apart.
		/// Entry 0 draws baseColors, and every other entry draws that preset's colours.
		/// </summary>
		internal override void DrawOverlay(BaseGame game) {
			var right = new Point(10, 10);
			for (int i = 0; i < skinOrder.Count; i++) {
				if (i == selected) {
					game.DrawRectOutline(Color.Gold, new Rectangle(right - new Point(5, 5), new Point(40, 130)));
				}
				if (skinOrder[i] != 0) {
					foreach (var item in presets.characters[0].skinPresets[skinOrder[i]]) {
						game.DrawColoredRectangle(new Rectangle(right, new Point(32)), item.Value);
						right.Y += 40;
					}
					right.Y = 10;
					right.X += 50;
				}
				else {
					foreach (var colour in presets.characters[0].baseColors) {
						game.DrawColoredRectangle(new Rectangle(right, new Point(32)), colour);
						right.Y += 40;
					}
					right.Y = 10;
					right.X += 50;
				}
			}
		}
	}
}
