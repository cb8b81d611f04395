/*
 * Edits animated tile chains taken from TopDownMap.AnimatedTiles, where each tile index maps to
 * its next frame. The constructor walks those links into rows of frames, one row per distinct
 * cycle. The overlay draws each row as 32-pixel sprites; clicking a frame opens the sprite list
 * editor, and HandleReturnFromSpriteEditor applies the returned sprite using the set and frame
 * indices remembered at the click. Ctrl+S writes each row as one comma-separated line to
 * AnimatedTiles.txt, and F3 chooses between replacing one frame and shifting the whole row.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TopDownEditor;

namespace TopDownEditor {
	public class AnimatedTileSet {
		public List<int> animatedTileSequence;

		/// <summary>
		/// Produces text such as "12,13,14". It reads element 0 unconditionally, so a row needs at
		/// least one frame; right-click deletion keeps that by refusing to remove a row's last
		/// frame.
		/// </summary>
		public override string ToString() {
			var sequence = new StringBuilder();
			sequence.Append(animatedTileSequence[0]);
			for (int i = 1; i < animatedTileSequence.Count; i++) {
				sequence.Append("," + animatedTileSequence[i]);
			}

			return sequence.ToString();
		}
	}

	class AnimatedTilesEditor : EditorMode {

		public static string Filename = "AnimatedTiles.txt";

		List<AnimatedTileSet> sets;
		/// <summary>
		/// When true, a newly picked sprite shifts every frame in the row by the same amount
		/// instead of replacing only the clicked frame.
		/// </summary>
		bool convertUsingOffset;
		/// <summary>
		/// Together with selectedTileSequenceID, records which frame the sprite editor was opened
		/// for, because the return callback receives only the new sprite index.
		/// </summary>
		int selectedSetIdx = -1;
		int selectedTileSequenceID = -1;

		public AnimatedTilesEditor() {
			IsMainViewVisible = false;
			sets = new List<AnimatedTileSet>();
			//parse animatedtiles into sets
			var discoveredSets = new HashSet<int>();
			// A key is skipped when any frame of its chain is already a recorded start key.
			// Example: for 5→6, 6→7, 7→5, key 5 builds [5,6,7]; the chains of keys 6 and 7 contain
			// 5, so they add no duplicate rows.
			foreach (var t in TopDownMap.AnimatedTiles) {
				if (!IsAnimatedTileLinkedToAnExistingSet(t.Key, discoveredSets)) {
					discoveredSets.Add(t.Key);
					var set = new AnimatedTileSet();
					set.animatedTileSequence = GetSequenceOfAnimatedTiles(t.Key);
					sets.Add(set);
				}
			}
		}

		/// <summary>
		/// Follows links until it reaches a tile already in the list. Example: 5→6→7→5 gives
		/// [5,6,7]. A chain that loops back to a later tile, such as 1→2→3→2, stops at the repeat
		/// and gives [1,2,3].
		/// </summary>
		private List<int> GetSequenceOfAnimatedTiles(int key) {
			var sequence = new List<int>();
			while (!sequence.Contains(key)) {
				sequence.Add(key);
				key = TopDownMap.AnimatedTiles[key];
			}
			return sequence;
		}

		private bool IsAnimatedTileLinkedToAnExistingSet(int key, HashSet<int> discoveredSets) {
			var sequence = GetSequenceOfAnimatedTiles(key);
			bool discoveredSet = false;

			foreach (var item in sequence) {
				if (discoveredSets.Contains(item)) {
					discoveredSet = true;
				}
			}
			return discoveredSet;
		}

		public override void Update() {
			if (BaseGame.WasKeyPressed_Old(Keys.Escape, false)) {
				Finished = true;
			}
			if (BaseGame.WasKeyPressed_Old(Keys.S, false) && BaseGame.IsCtrlDown(false)) {
				SaveAnimatedTiles();
				BaseGame.AddBanner("Saved animated tiles");
			}
			if (BaseGame.WasKeyPressed_Old(Keys.F3, false)) {
				convertUsingOffset = !convertUsingOffset;
			}
			if (BaseGame.WasKeyPressed_Old(Keys.N, false) && sets.Count > 0) {
				// N repeats the last tile of the last set; it does nothing if there are no sets.
				sets[sets.Count - 1].animatedTileSequence.Add(sets[sets.Count - 1].animatedTileSequence[sets[sets.Count - 1].animatedTileSequence.Count - 1]);
			}
			if (BaseGame.WasKeyPressed_Old(Keys.OemPlus, false) && sets.Count > 0) {
				// Plus clones the previous set as a starting point; it does nothing when fewer than
				// one set exists.
				sets.Add(new AnimatedTileSet());
				// Copies the previous row's values into a new list rather than sharing it, so
				// later edits to one row leave the other unchanged.
				sets[sets.Count - 1].animatedTileSequence = new List<int>();
				sets[sets.Count - 1].animatedTileSequence.AddRange(sets[sets.Count - 2].animatedTileSequence);
			}
		}

		/// <summary>
		/// Overwrites the file with one line per set, in the current on-screen order.
		/// </summary>
		private void SaveAnimatedTiles() { 
			var filepath = System.IO.Path.Combine(BaseGame.DataPath, Filename);

			using (StreamWriter file = new StreamWriter(filepath)) {
				foreach (var set in sets) {
					file.WriteLine(set.ToString());
				}
			}
		}

		/// <summary>
		/// Rows are placed 40 pixels apart starting at (40,40). Once y passes the window height
		/// minus 40, drawing returns to the top and moves 120 pixels right. Frames within a row
		/// step 40 pixels to the right.
		/// </summary>
		internal override void DrawOverlay(BaseGame game) {
			var x = 40;
			var y = 40;
			for (int j = 0; j < sets.Count; j++) {
				for (int i = 0; i < sets[j].animatedTileSequence.Count; i++) {
					DrawSpriteAndHandleSelect(game, x + i * 40, y, sets[j].animatedTileSequence[i], j, i);
				}
				y += 40;
				if (y > BaseGame.GameWindowHeight - 40) {
					y = 40; x += 120;
				}
			}

			game.DrawString(convertUsingOffset ? "All together" : "One at a time", new Vector2(10, 10), Microsoft.Xna.Framework.Color.White);
		}
		/// <summary>
		/// Handles mouse and key input while drawing, for whichever frame is under the cursor. The
		/// return handler is subscribed with += on each opening of the sprite editor.
		/// </summary>
		private void DrawSpriteAndHandleSelect(BaseGame game, int xpos, int ypos, int spriteIdx, int setid, int selectedTile) {
			var r = new Rectangle(xpos, ypos, 32, 32);
			if (r.Intersects(BaseGame.mouseInput.MousePosition)) {
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen) {
					selectedSetIdx = setid;
					selectedTileSequenceID = selectedTile;
					BaseGame.ToggleSpriteListEditorMode();
					BaseGame.spriteListEditor.Setup(SpriteSelectionMode.GENERATED, true, spriteIdx, "Selected animated tile");
					GameStateGameModeEditor.returnFromSpriteEditorAction += (HandleReturnFromSpriteEditor);

				} else if (BaseGame.mouseInput.mouseRightClickedOnScreen) {
					// Keeps at least one frame so ToString and the Add-key path, which both read
					// an element, still have one.
					if (sets[setid].animatedTileSequence.Count > 1) {
						sets[setid].animatedTileSequence.RemoveAt(selectedTile);
					}
				} else if (BaseGame.WasKeyPressed_Old(Keys.Add, false)) {
					// The Add key appends a copy of the row's last frame and opens the sprite
					// editor for that new frame.
					sets[setid].animatedTileSequence.Add(sets[setid].animatedTileSequence[sets[setid].animatedTileSequence.Count - 1]);
					selectedSetIdx = setid;
					selectedTileSequenceID = sets[setid].animatedTileSequence.Count - 1;
					BaseGame.ToggleSpriteListEditorMode();
					BaseGame.spriteListEditor.Setup(SpriteSelectionMode.GENERATED, true, sets[setid].animatedTileSequence[sets[setid].animatedTileSequence.Count - 1], "Selected animated tile");
					GameStateGameModeEditor.returnFromSpriteEditorAction += (HandleReturnFromSpriteEditor);
				}
			}
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdx), r, Color.White);
		}

		/// <summary>
		/// Example: for row [10,11,12], picking 20 for frame 1 in offset mode gives offset 9 and
		/// the row becomes [19,20,21]; otherwise it becomes [10,20,12]. The bounds checks skip the
		/// update if the remembered set or frame no longer exists.
		/// </summary>
		private void HandleReturnFromSpriteEditor(int newsprite) {

			if (selectedSetIdx != -1 && selectedSetIdx < sets.Count) {
				if (selectedTileSequenceID != -1 && selectedTileSequenceID < sets[selectedSetIdx].animatedTileSequence.Count) {
					if (convertUsingOffset) {
						var offset = newsprite - sets[selectedSetIdx].animatedTileSequence[selectedTileSequenceID];
						for (int i = 0; i < sets[selectedSetIdx].animatedTileSequence.Count; i++) {
							sets[selectedSetIdx].animatedTileSequence[i] += offset;
						}
					} else {
						sets[selectedSetIdx].animatedTileSequence[selectedTileSequenceID] = newsprite;
					}
				}
			}
		}
	}
}
