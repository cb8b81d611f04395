/*
 * A panel that chooses which code of a TileToRectangleList (collision or water) applies to a
 * sprite tile, and edits the rectangle behind a custom code. Setup binds the list and registers
 * arrow and comma/period key handlers, and Cleanup must later remove them. Update runs each frame
 * to handle the wheel, clicks, keys and mouse drags on the rectangle. DrawOverlay shows the tile,
 * its code and the two combined. Apply writes the edited rectangle and the tile's code back, saves
 * the list and, for the collision list, refreshes the map.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Linq;
using System.Collections.Generic;

namespace TopDownEditor
{
	public class CollisionPicker
	{
		/// <summary>
		/// -1 means no tile or no code. Codes above the list's BASIC_COLLISION_TILE_COUNT index its
		/// RectangleList at code minus that count minus 1.
		/// </summary>
		private int CurrentTile = -1;
		private int CollisionForTile = -1;

		public bool Finished=false;

		public Rectangle PanelArea = new Rectangle(80, 100, 600, 200);
		/// <summary>
		/// The three 128-pixel boxes sit 150 apart at x 110, 260 and 410. 128 is a 32-pixel tile
		/// drawn at four times size, which is why rectangle values are multiplied by 4 when drawn.
		/// </summary>
		public Rectangle SpritePosition = new Rectangle(110, YPOS, 128, 128);
		public Rectangle CollisionPosition = new Rectangle(110 + GAP, YPOS, 128, 128);
		public Rectangle ResultPosition = new Rectangle(110 + GAP * 2, YPOS, 128, 128);
		public Rectangle closeButton = new Rectangle(640, 110, 20, 20);
		public Rectangle setButton = new Rectangle(560, 180, 80, 40);

		private static int GAP = 150, YPOS = 132;

		/// <summary>
		/// Holds a drag in move or resize mode until the button is released, even when the cursor
		/// leaves the rectangle.
		/// </summary>
		LockMouseMode mouseMode = LockMouseMode.NONE;
		/// <summary>
		/// A working copy of the custom rectangle in tile pixels, written to the list only by
		/// AcceptButton.
		/// </summary>
		Rectangle currentTilePositionForEditing;

		/// <summary>
		/// The tile-to-shape list being edited (collision or water) and its name on the panel.
		/// </summary>
		TileToRectangleList tileList;
		string listName;

		/// <summary>
		/// allowNewShapes lets + add a shape to the list.
		/// </summary>
		public void Setup(int tile, TileToRectangleList list, string name, bool allowNewShapes)
		{
			tileList = list;
			listName = name;
			this.allowNewShapes = allowNewShapes;
			// The list must be set before this call because Setup(tile) reads it.
			Setup(tile);
		}
		bool allowNewShapes;

		public void Setup(int tile)
		{
			CurrentTile = tile;
			// With tile -1 the code is left as it was.
			if (CurrentTile != -1)
			{
				if (tileList.TileToRectangleDictionary.ContainsKey(CurrentTile))
				{
					SetCollisionTile(tileList.TileToRectangleDictionary[CurrentTile]);
				}
				else
					SetCollisionTile(-1);
			}
			// These handlers stay registered until Cleanup removes them.
			BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.Up, KeyBindingType.DOWN, 0.2), TryMoveUp);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.Down, KeyBindingType.DOWN, 0.2), TryMoveDown);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.OemComma, KeyBindingType.DOWN, 0.2), TryMoveDownDictionary);
			BaseGame.inputManager.AddKeyAction(new KeyBinding(Keys.OemPeriod, KeyBindingType.DOWN, 0.2), TryMoveUpDictionary);
		}

		/// <summary>
		/// Switches the open picker to another tile, showing that tile's collision.
		/// </summary>
		public void SetTileToCollision(int tile)
		{
			CurrentTile = tile;
			// Unlike Setup, this does not register the key handlers again.
			SetCollisionTile(tileList.TileToRectangleDictionary.ContainsKey(tile) ? tileList.TileToRectangleDictionary[tile] : -1);
		}

		internal void Cleanup()
		{
			// Reset so the same picker can be opened again. The cursor is reset because Update
			// changes its shape.
			Finished = false;
			BaseGame.mouseInput.ResetMouseCursorState();
			BaseGame.inputManager.RemoveKeyAction(Keys.Up, TryMoveUp);
			BaseGame.inputManager.RemoveKeyAction(Keys.Down, TryMoveDown);
			BaseGame.inputManager.RemoveKeyAction(Keys.OemComma, TryMoveDownDictionary);
			BaseGame.inputManager.RemoveKeyAction(Keys.OemPeriod, TryMoveUpDictionary);
		}

		/// <summary>
		/// Steps to the next tile in the dictionary's enumeration order. If the current tile is the
		/// last one or has no entry, the loop ends and it wraps to the first. With keys 3, 7, 9 and
		/// tile 9, it goes to 3.
		/// </summary>
		private void TryMoveUpDictionary()
		{
			if (tileList.TileToRectangleDictionary.Count == 0)
				return;
			bool returnNext = false;
			foreach (var kvp in tileList.TileToRectangleDictionary)
			{
				if (returnNext)
				{
					CurrentTile = kvp.Key;
					SetCollisionTile(kvp.Value);
					return;
				}
				if (kvp.Key == CurrentTile)
					returnNext = true;
			}

			CurrentTile = tileList.TileToRectangleDictionary.First().Key;
			SetCollisionTile(tileList.TileToRectangleDictionary.First().Value);
		}

		private void SetCollisionTile(int newtile)
		{
			CollisionForTile = newtile;
			// The editing rectangle is refreshed only for custom codes, and every use of it checks
			// for such a code first.
			if (CollisionForTile > tileList.BASIC_COLLISION_TILE_COUNT)
				currentTilePositionForEditing = tileList.GetCollisionRectangleWithHorribleOffset(CollisionForTile).Rectangle;
		}

		/// <summary>
		/// Steps to the previous entry. When the current tile is first, or has no entry, it falls
		/// through to the last: with keys 3, 7, 9 and tile 3, it goes to 9.
		/// </summary>
		private void TryMoveDownDictionary()
		{
			if (tileList.TileToRectangleDictionary.Count==0)
				return;
			KeyValuePair<int, int> lastPair = new KeyValuePair<int, int>(-1, -1);
			foreach (var kvp in tileList.TileToRectangleDictionary)
			{
				if (kvp.Key == CurrentTile)
				{
					if (lastPair.Key != -1)
					{
						CurrentTile = lastPair.Key;
						SetCollisionTile(lastPair.Value);
						return;
					}
				}
				lastPair = kvp;
			}

			CurrentTile = tileList.TileToRectangleDictionary.Last().Key;
			SetCollisionTile(tileList.TileToRectangleDictionary.Last().Value);
		}

		/// <summary>
		/// Acts on whichever box the cursor is over. The tile box steps the tile and the code box
		/// steps the code.
		/// </summary>
		private void TryMoveUp()
		{
			if (BaseGame.mouseInput.MousePosition.Intersects(SpritePosition))
			{
				CurrentTile++;
				if (CurrentTile > BaseGame.allSprites.expandedSprites.Count - 1)
					CurrentTile = 0;
				// A new tile without an entry keeps the code on display, so Apply can give it that
				// code.
				if (tileList.TileToRectangleDictionary.ContainsKey(CurrentTile))
					SetCollisionTile(tileList.TileToRectangleDictionary[CurrentTile]);
			}
			else if (BaseGame.mouseInput.MousePosition.Intersects(CollisionPosition))
			{
				CollisionForTile++;
				// Codes cycle from -1 up to MaxCount. With 5 built-in codes and 2 rectangles, 7
				// wraps to -1.
				if (CollisionForTile > tileList.MaxCount)
				{
					SetCollisionTile(-1);
				}
			}
			if (CollisionForTile > tileList.BASIC_COLLISION_TILE_COUNT)
				currentTilePositionForEditing = tileList.GetCollisionRectangleWithHorribleOffset(CollisionForTile).Rectangle;
		}

		private void TryMoveDown()
		{
            if (BaseGame.mouseInput.MousePosition.Intersects(SpritePosition))
			{
				CurrentTile--;
				if (CurrentTile < 0)
					CurrentTile = BaseGame.allSprites.expandedSprites.Count - 1;
				if (tileList.TileToRectangleDictionary.ContainsKey(CurrentTile))
					SetCollisionTile(tileList.TileToRectangleDictionary[CurrentTile]);
			}
			else if (BaseGame.mouseInput.MousePosition.Intersects(CollisionPosition))
			{
				CollisionForTile--;
				if (CollisionForTile < -1)
				{
					// Going below -1 wraps to the highest code.
					SetCollisionTile(tileList.MaxCount);
				}
			}
			if (CollisionForTile > tileList.BASIC_COLLISION_TILE_COUNT)
				currentTilePositionForEditing = tileList.GetCollisionRectangleWithHorribleOffset(CollisionForTile).Rectangle;
		}

		public void Update()
		{
			// Wheel forward steps down and wheel back steps up.
			if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
			{
				TryMoveDown();
			}
			else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
			{
				TryMoveUp();
			}
			if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
			{
				if (setButton.Intersects(BaseGame.mouseInput.MousePosition))
				{
					AcceptButton();
				}

				if (closeButton.Intersects(BaseGame.mouseInput.MousePosition))
				{
					Finished = true;
				}
			}

			if (BaseGame.WasKeyPressed(Keys.Escape))
				Finished = true;
			if (BaseGame.WasKeyPressed(Keys.Enter))
				AcceptButton();

			// The new 16 by 16 rectangle at 8,8 is selected through its code. With 5 built-in
			// codes and a list now 3 long, that is code 8, index 2.
			if (BaseGame.WasKeyPressed(Keys.OemPlus) && allowNewShapes)
			{
				tileList.RectangleList.Add(new TileToRectangleList.TileRectangle(new Rectangle(8, 8, 16, 16), false));
				SetCollisionTile(tileList.RectangleList.Count + tileList.BASIC_COLLISION_TILE_COUNT);
			}

			if (CollisionForTile > tileList.BASIC_COLLISION_TILE_COUNT)
			{
				// The rectangle's screen area at four times size. It is taken before this frame's
				// key edits, so the mouse test uses the last frame's position.
				Rectangle rec = new Rectangle(currentTilePositionForEditing.X * 4 + CollisionPosition.X, currentTilePositionForEditing.Y * 4 + CollisionPosition.Y, currentTilePositionForEditing.Width * 4, currentTilePositionForEditing.Height * 4);
				if (BaseGame.WasKeyPressed(Keys.D))
				{
					// Arrow-like keys move by one tile pixel, keeping X and Y in 0 to 31. The
					// numpad keys below keep width and height in 1 to 32.
					currentTilePositionForEditing.X = Math.Min(31, currentTilePositionForEditing.X + 1);
				}
				else if (BaseGame.WasKeyPressed(Keys.A))
				{
					currentTilePositionForEditing.X = Math.Max(0, currentTilePositionForEditing.X - 1);
				}
				else if (BaseGame.WasKeyPressed(Keys.W))
				{
					currentTilePositionForEditing.Y = Math.Max(0, currentTilePositionForEditing.Y - 1);
				}
				else if (BaseGame.WasKeyPressed(Keys.S))
				{
					currentTilePositionForEditing.Y = Math.Min(31, currentTilePositionForEditing.Y + 1);
				}

				if (BaseGame.WasKeyPressed(Keys.NumPad6))
				{
					currentTilePositionForEditing.Width = Math.Min(32, currentTilePositionForEditing.Width + 1);
				}
				else if (BaseGame.WasKeyPressed(Keys.NumPad4))
				{
					currentTilePositionForEditing.Width = Math.Max(1, currentTilePositionForEditing.Width - 1);
				}
				else if (BaseGame.WasKeyPressed(Keys.NumPad8))
				{
					currentTilePositionForEditing.Height = Math.Max(1, currentTilePositionForEditing.Height - 1);
				}
				else if (BaseGame.WasKeyPressed(Keys.NumPad2))
				{
					currentTilePositionForEditing.Height = Math.Min(32, currentTilePositionForEditing.Height + 1);
				}

				// Parsed as (over the rectangle and not resizing) or already moving. A move drag
				// therefore continues when the cursor leaves the rectangle.
				if (rec.Intersects(BaseGame.mouseInput.MousePosition) && mouseMode != LockMouseMode.RESIZE || mouseMode == LockMouseMode.MOVE)
				{
					BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
					
					if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
					{
						mouseMode = LockMouseMode.MOVE;
						Vector2 change = BaseGame.mouseInput.GetPositionChange();

						// The raw mouse change, unscaled, is added to tile-pixel values and then
						// clamped.
						currentTilePositionForEditing.X = Math.Max(0, Math.Min(currentTilePositionForEditing.X + (int)change.X, 31));
						currentTilePositionForEditing.Y = Math.Max(0, Math.Min(currentTilePositionForEditing.Y + (int)change.Y, 31));
					}
					else
					{
						mouseMode = LockMouseMode.NONE;
					}
				}
				else if (mouseMode != LockMouseMode.MOVE)
				{
					BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Resize);

					if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
					{
						mouseMode = LockMouseMode.RESIZE;
						Vector2 change = BaseGame.mouseInput.GetPositionChange();

						currentTilePositionForEditing.Width = Math.Max(Math.Min(currentTilePositionForEditing.Width + (int)change.X, 32), 1);
						currentTilePositionForEditing.Height = Math.Max(Math.Min(currentTilePositionForEditing.Height + (int)change.Y, 32), 1);
					}
					else
					{
						mouseMode = LockMouseMode.NONE;
					}
				}
			}
		}

		private void AcceptButton()
		{
			// The edited rectangle replaces the stored one only when it differs, and it keeps the
			// stored Inverse flag.
			if (CollisionForTile > tileList.BASIC_COLLISION_TILE_COUNT && tileList.RectangleList[CollisionForTile - tileList.BASIC_COLLISION_TILE_COUNT - 1].Rectangle != currentTilePositionForEditing)
				tileList.RectangleList[CollisionForTile - tileList.BASIC_COLLISION_TILE_COUNT - 1] = new TileToRectangleList.TileRectangle(currentTilePositionForEditing, tileList.RectangleList[CollisionForTile - tileList.BASIC_COLLISION_TILE_COUNT - 1].Inverse);

			tileList.SetCollisionForTile(CurrentTile, CollisionForTile);
			// The map's collision is read from AutoCollisionList, which loads the same file as
			// the collision list, so it is reloaded once the list is saved and then reapplied.
			tileList.SaveList();
			if (tileList == TileInfo.CollisionList)
			{
				AutoCollisionList.LoadAutoCollisionList();
				GameStateGameModeEditor.ApplyAutoCollision();
			}
		}


		public void DrawOverlay(BaseGame game)
		{
			game.DrawColoredRectangle(PanelArea, Color.White);
			game.DrawString(listName, new Vector2(PanelArea.X + 10, PanelArea.Y + 5), Color.Black);

			game.DrawColoredRectangle(closeButton, closeButton.Intersects(BaseGame.mouseInput.MousePosition)?Color.Red:Color.PaleVioletRed);

			// Nothing about the tile is drawn while it is -1.
			if (CurrentTile != -1)
			{
				game.DrawRectOutline(Color.Purple, SpritePosition, 1f);
				game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(CurrentTile), SpritePosition, Color.White);

				game.DrawString(CurrentTile.ToString(), new Vector2(SpritePosition.Center.X, SpritePosition.Bottom + 10), Color.Black, true);
			}

			game.DrawString("+", new Vector2(SpritePosition.Right + 10, PanelArea.Center.Y), Color.Black, true);


			game.DrawRectOutline(Color.Purple, CollisionPosition, 1f);

			if (CollisionForTile != -1)
			{
				if (CollisionForTile > tileList.BASIC_COLLISION_TILE_COUNT)
				{
					Rectangle targetRectangle = new Rectangle(CollisionPosition.Location + currentTilePositionForEditing.Location * new Point(4), currentTilePositionForEditing.Size * new Point(4));
					game.DrawColoredRectangle(targetRectangle, Color.Red * 0.4f);
				}
				else
					DrawCollisionForTile(game, tileList, CollisionPosition, CollisionForTile, 4);
				game.DrawString(CollisionForTile.ToString(), new Vector2(CollisionPosition.Center.X, CollisionPosition.Bottom + 8), Color.Black, true);
			}
			else
			{
				game.DrawString("NONE", CollisionPosition.Center.ToVector2(), Color.Red, true);
			}
				

			game.DrawString("=", new Vector2(CollisionPosition.Right + 10, PanelArea.Center.Y), Color.Black, true);

			if (CurrentTile != -1)
			{
				game.DrawRectOutline(Color.Purple, ResultPosition, 1f);
				game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(CurrentTile), ResultPosition, Color.White);
				if (CollisionForTile > tileList.BASIC_COLLISION_TILE_COUNT)
				{
					Rectangle targetRectangle = new Rectangle(ResultPosition.Location + currentTilePositionForEditing.Location * new Point(4), currentTilePositionForEditing.Size * new Point(4));
					game.DrawColoredRectangle(targetRectangle, Color.Red * 0.4f);
				}
				else
					DrawCollisionForTile(game, tileList, ResultPosition, CollisionForTile, 4);
			}
			// Apply is shown only when the tile has no entry, its code differs or its rectangle
			// was edited. A click on its area still runs AcceptButton when it is hidden.
			if (!tileList.TileToRectangleDictionary.ContainsKey(CurrentTile) || 
					tileList.TileToRectangleDictionary[CurrentTile] != CollisionForTile ||
					(CollisionForTile > tileList.BASIC_COLLISION_TILE_COUNT && tileList.RectangleList[CollisionForTile - tileList.BASIC_COLLISION_TILE_COUNT-1].Rectangle != currentTilePositionForEditing))
            {
				game.DrawColoredRectangle(setButton, setButton.Intersects(BaseGame.mouseInput.MousePosition)?Color.Green: Color.LightGreen);
				game.DrawString("Apply", setButton.Center.ToVector2(), Color.Black, true);
			}
			
			if(tileList.TileToRectangleDictionary.ContainsKey(CurrentTile))
            {
				// The tile's 1-based place in the dictionary's enumeration order, out of all
				// entries.
				game.DrawString((GetCollisionIndex(CurrentTile)+1) + "/" + tileList.TileToRectangleDictionary.Count, new Vector2(PanelArea.Center.X, PanelArea.Bottom-30), Color.Black);
			}
		}

        /// <summary>
        /// Codes above the list's built-in ones are its rectangles; the built-in codes draw as for
        /// collision.
        /// </summary>
        public static void DrawCollisionForTile(BaseGame game, TileToRectangleList list, Rectangle location, int tileCollision, int sizeIncrease)
        {
            if (tileCollision > list.BASIC_COLLISION_TILE_COUNT)
            {
                Rectangle rect = list.GetCollisionRectangleWithHorribleOffset(tileCollision).Rectangle;
                game.DrawColoredRectangle(new Rectangle(location.Location + rect.Location * new Point(sizeIncrease), rect.Size * new Point(sizeIncrease)), Color.Red * 0.4f);
            }
            else
            {
                DrawCollisionForTile(game, location, tileCollision, sizeIncrease);
            }
        }

        public static void DrawCollisionForTile(BaseGame game, Rectangle location, int tileCollision, int sizeIncrease)
        {
            // This overload reads the codes of AutoCollisionList. -1 draws nothing, 0 fills red, 5
            // fills purple, 1 to 4 tint a collision sprite, and higher codes draw
            // AutoCollisionList's rectangles.
            if (tileCollision == -1)
                return;
			if (tileCollision <= AutoCollisionList.BASIC_COLLISION_TILE_COUNT)
			{
				if (tileCollision == 0)
				{
					game.DrawColoredRectangle(location, Color.Red * 0.4f);
				}
				else if (tileCollision == 5)
				{
					game.DrawColoredRectangle(location, Color.Purple * 0.4f);
				}
				else
				{
					int spriteIndex = EditorTileState.GetCollisionSpriteIndex(tileCollision);
					game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIndex), location, Color.Red * 0.4f);
				}
			}
			else
			{
				Rectangle drawDestination = new Rectangle(location.Location + AutoCollisionList.GetCollisionRectangle(tileCollision).Location * new Point(sizeIncrease), AutoCollisionList.GetCollisionRectangle(tileCollision).Size*new Point(sizeIncrease));
				game.DrawColoredRectangle(drawDestination, Color.Red*0.4f);
			}
		}

		/// <summary>
		/// The same enumeration order that the comma and period keys step through; -1 when the tile
		/// has no entry.
		/// </summary>
		private int GetCollisionIndex(int currentTile)
		{
			int i = 0;
			foreach(var kvp in tileList.TileToRectangleDictionary)
            {
				if (kvp.Key == currentTile)
					return i;
				i++;
			}
			return -1;
		}

		internal bool IsUsingMouse()
		{
			// True while the cursor is over the panel.
			return BaseGame.mouseInput.MousePosition.Intersects(PanelArea);
		}
	}
}
