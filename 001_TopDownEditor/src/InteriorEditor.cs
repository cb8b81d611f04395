/*
 * Edits an interior object's drawable elements, where each element is an ordered list of sprite
 * components plus optional tile and collision parts. InitForUse binds the interior and builds the
 * layer dropdown and sprite picker. After that, Update handles keyboard and mouse dragging each
 * frame, and DrawOverlay draws the toolbar, element list and component list and also acts on
 * clicks made there. activeElementIDX and activeComponentIDX hold the selection shared by all of
 * these, and most uses check them against the current list counts before indexing. While editMode
 * is COLLISION or TILES, the frame is handed to that sub-editor until it reports Finished, and
 * Cleanup afterwards restores alpha and cursor state and re-initializes the interior.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MonoProtoFramework;
using MonoProtoFramework.GUI;
using TopDownEditor;


namespace TopDownEditor
{
	public class InteriorEditor
	{
		/// <summary>
		/// Raised by Escape or the close button; Cleanup sets it back to false, so the caller
		/// should read it before calling Cleanup.
		/// </summary>
		public bool Finished = false;
		ScriptObject_Interior currentlyWorkingOn;
		/// <summary>
		/// Index into DrawableElements of the selected element, or -1 for none.
		/// </summary>
		int activeElementIDX = -1;
		/// <summary>
		/// Index into the active element's components list, or -1 for none; it only means something
		/// together with activeElementIDX.
		/// </summary>
		int activeComponentIDX = -1;
		/// <summary>
		/// Screen point the interior is drawn at; right-dragging pans it and Home resets it.
		/// </summary>
		Point CurrentDrawPosition = new Point();
		/// <summary>
		/// Layer visibility flags: GetLayers turns ground, player and ceiling into the list passed
		/// to the interior's Draw, and collision is passed to it directly.
		/// </summary>
		bool ground = true;
		bool player = true;
		bool ceiling = true;
		bool collision = true;
		/// <summary>
		/// Toggled with F2 and passed to the interior's Draw along with the active indices.
		/// </summary>
		bool AlphaNonActive = true;

		SpritePicker spritePicker;
		GUIControlDropdown layerDropdown;

		/// <summary>
		/// Row where the left button went down in the element or component list, or -1 for none;
		/// releasing over a different row moves that item to the row under the mouse.
		/// </summary>
		int selectedElement = -1;
		int selectedComponent = -1;

		EditPrefabCollisionPanel collisionEditor = new EditPrefabCollisionPanel();
		TileStampEditor tileStampEditor = new TileStampEditor();
		/// <summary>
		/// COMPONENT is the main mode in which this class handles input itself.
		/// </summary>
		InteriorEditMode editMode = InteriorEditMode.COMPONENT;

		/// <summary>
		/// Drag flags: set by a left press over the active component or element, kept while the
		/// button stays down, cleared on release.
		/// </summary>
		bool movingComponent = false;
		bool movingElement = false;
		/// <summary>
		/// Puts MIN_ALPHA back to 0.7 after InitForUse lowered it. The interior is shifted to
		/// positive relative positions and re-initialized only when one was bound.
		/// </summary>
		internal void Cleanup()
		{
			Finished = false;
			ComboSpriteComponent.MIN_ALPHA = 0.7f;
			BaseGame.mouseInput.ResetMouseCursorState();
			if (currentlyWorkingOn != null)
			{
				currentlyWorkingOn.AdjustToPositiveRelativePositions();
				currentlyWorkingOn.Init(-1);
			}
		}

		/// <summary>
		/// Must run before Update or DrawOverlay, because they use the dropdown, the picker and
		/// currentlyWorkingOn without null checks. It lowers MIN_ALPHA to 0.3 for editing and opens
		/// the picker on the category tagged BuildingTest, then calls CategoryChanged so the picker
		/// shows that choice.
		/// </summary>
		internal void InitForUse(ScriptObject_Interior toEdit)
		{
			currentlyWorkingOn = toEdit;
			ComboSpriteComponent.MIN_ALPHA = 0.3f;
			SetDrawPositionToHome();

			layerDropdown = new GUIControlDropdown(new Rectangle(500, 10, 180, 30), "Layer",  new string[] { "GROUND", "PLAYER", "CEILING" }, 0);
			layerDropdown.ChangedIndex += LayerChanged;

			spritePicker = new SpritePicker();
			spritePicker.Setup(new Point(BaseGame.GameWindowWidth - 250, 0));
			spritePicker.LeftClickedSprite += SelectedSprite;
			spritePicker.category.SetChoice(BaseGame.allSprites.tagNames.IndexOf("BuildingTest"));
			spritePicker.CategoryChanged();
		}


		/// <summary>
		/// Sprite picker callback: gives the active component the picked sprite and resizes it to
		/// that sprite. It does nothing unless a valid component is selected.
		/// </summary>
		private void SelectedSprite(int newsprite)
		{
			if (CheckValidElementAndComponent())
			{
				ComboSpriteComponent component = currentlyWorkingOn.DrawableElements[activeElementIDX].components[activeComponentIDX];
				component.SpriteIdx = newsprite;
				component.AdjustSizeToSprite();
			}
		}

		/// <summary>
		/// True only when both indices are set and fall inside the current lists, so that
		/// DrawableElements[activeElementIDX].components[activeComponentIDX] can be read safely.
		/// </summary>
		bool CheckValidElementAndComponent()
		{
			return activeElementIDX != -1 && activeComponentIDX != -1 && activeElementIDX < currentlyWorkingOn.DrawableElements.Count && activeComponentIDX < currentlyWorkingOn.DrawableElements[activeElementIDX].components.Count;

		}

		/// <summary>
		/// Dropdown callback: writes the chosen layer onto the active element if one is selected.
		/// </summary>
		private void LayerChanged(int newvalue)
		{
			if (activeElementIDX != -1 && activeElementIDX < currentlyWorkingOn.DrawableElements.Count)
			{
				currentlyWorkingOn.DrawableElements[activeElementIDX].layer = ConvertDropdownLayerToDrawLayer();
			}
		}

		/// <summary>
		/// Maps the dropdown order GROUND, PLAYER, CEILING onto DrawLayer, with CEILING stored as
		/// FLYING. For example, index 2 gives FLYING, and any index outside 0 to 2 falls back to
		/// PLAYER.
		/// </summary>
		DrawLayer ConvertDropdownLayerToDrawLayer()
		{
			switch (layerDropdown.CurrentIndex)
			{
				case 0:
					return DrawLayer.GROUND;
				case 1:
					return DrawLayer.PLAYER;
				case 2:
					return DrawLayer.FLYING;
				default:
					return DrawLayer.PLAYER;
			}
		}

		/// <summary>
		/// Centre of the window horizontally, 200 pixels from the top.
		/// </summary>
		private void SetDrawPositionToHome()
		{
			CurrentDrawPosition = new Point(BaseGame.GameWindowRect.Center.X, 200);
		}

		/// <summary>
		/// Appends an empty element and makes it active; the component index keeps its old value.
		/// </summary>
		void AddElement()
		{
			if (currentlyWorkingOn != null)
			{
				currentlyWorkingOn.DrawableElements.Add(new InteriorComponent());
				activeElementIDX = currentlyWorkingOn.DrawableElements.Count - 1;
			}
		}

		/// <summary>
		/// An index at or past the end of the list is ignored.
		/// </summary>
		void RemoveElement(int index)
		{
			if (currentlyWorkingOn != null && index < currentlyWorkingOn.DrawableElements.Count)
			{
				currentlyWorkingOn.DrawableElements.RemoveAt(index);
			}
		}

		/// <summary>
		/// Removes the element first and then inserts it, so newindex refers to the shortened list.
		/// For example, moving 0 to 2 in [A,B,C] gives [B,C,A].
		/// </summary>
		void MoveElement(int oldindex, int newindex)
		{
			InteriorComponent tomove = currentlyWorkingOn.DrawableElements[oldindex];
			currentlyWorkingOn.DrawableElements.RemoveAt(oldindex);
			currentlyWorkingOn.DrawableElements.Insert(newindex, tomove);
		}

		/// <summary>
		/// Appends an empty component and makes it the active one.
		/// </summary>
		void AddComponent(int elementIDX)
		{
			currentlyWorkingOn.DrawableElements[elementIDX].components.Add(new ComboSpriteComponent());
			activeComponentIDX = currentlyWorkingOn.DrawableElements[elementIDX].components.Count - 1;
		}
		void RemoveComponent(int elementIDX, int index)
		{
			currentlyWorkingOn.DrawableElements[elementIDX].components.RemoveAt(index);
		}
		/// <summary>
		/// Same remove-then-insert order as MoveElement, applied to one element's components.
		/// </summary>
		void MoveComponent(int elementIDX, int oldindex, int newindex)
		{
			ComboSpriteComponent tomove = currentlyWorkingOn.DrawableElements[elementIDX].components[oldindex];
			currentlyWorkingOn.DrawableElements[elementIDX].components.RemoveAt(oldindex);
			currentlyWorkingOn.DrawableElements[elementIDX].components.Insert(newindex, tomove);
		}
		void SetElementLayer(int elementIDX, DrawLayer drawlayer)
		{
			currentlyWorkingOn.DrawableElements[elementIDX].layer = drawlayer;
		}

		/// <summary>
		/// Pixels moved by one arrow-key press.
		/// </summary>
		static int MOVE_INTERVAL = 16;
		public void Update()
		{
			// In a sub-editor mode only that editor updates, with the cursor reset, and the rest
			// of the frame's input is skipped.
			if (editMode == InteriorEditMode.COLLISION)
			{
				BaseGame.mouseInput.ResetMouseCursorState();
				collisionEditor.Update();
				if (collisionEditor.Finished == true)
				{
					// The collision panel is reset with Cleanup, while the tile editor further
					// down only has its Finished flag cleared.
					collisionEditor.Cleanup();
					editMode = InteriorEditMode.COMPONENT;
				}
				return;
			}

			if (editMode == InteriorEditMode.TILES)
			{
				BaseGame.mouseInput.ResetMouseCursorState();
				tileStampEditor.Update();
				if (tileStampEditor.Finished == true)
				{
					tileStampEditor.Finished = false;
					editMode = InteriorEditMode.COMPONENT;
				}
				return;
			}
			// Escape only raises Finished; the remaining input handling for this frame still runs.
			if (BaseGame.WasKeyPressed_Old(Keys.Escape))
			{
				Finished = true;
			}

			// While the right button is held, the view pans by this frame's mouse movement.
			if (BaseGame.mouseInput.mouseRightPressed)
			{
				CurrentDrawPosition += BaseGame.mouseInput.GetPositionChange().ToPoint();
			}
			if (BaseGame.WasKeyPressed_Old(Keys.Home))
			{
				SetDrawPositionToHome();
			}
			if (BaseGame.WasKeyPressed_Old(Keys.F2))
			{
				AlphaNonActive = !AlphaNonActive;
			}
			if (BaseGame.WasKeyPressed_Old(Keys.F7))
			{
				// F7 passes the editor's placeholder-to-current tile mapping to the interior's
				// FixPlaceholder.
				currentlyWorkingOn.FixPlaceholder(GameStateGameModeEditor.editorTileState.placeholderTileList.PlaceholderToCurrentTiles);
			}

			// Arrow keys nudge the active component by MOVE_INTERVAL; for example, Left adds (-16,
			// 0) to its RelativeLocation.
			if (CheckValidElementAndComponent())
			{
				if (BaseGame.WasKeyPressed_Old(Keys.Down))
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].components[activeComponentIDX].RelativeLocation += new Point(0, MOVE_INTERVAL);
				}
				if (BaseGame.WasKeyPressed_Old(Keys.Up))
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].components[activeComponentIDX].RelativeLocation += new Point(0, -MOVE_INTERVAL);
				}
				if (BaseGame.WasKeyPressed_Old(Keys.Left))
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].components[activeComponentIDX].RelativeLocation += new Point(-MOVE_INTERVAL, 0);
				}
				if (BaseGame.WasKeyPressed_Old(Keys.Right))
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].components[activeComponentIDX].RelativeLocation += new Point(MOVE_INTERVAL, 0);
				}
			}
			// When the mouse is over the active element, the same keys also move the element, so
			// one key press can move both the element and its active component.
			if (activeElementIDX != -1 && activeElementIDX < currentlyWorkingOn.DrawableElements.Count && currentlyWorkingOn.DrawableElements[activeElementIDX].Location.Intersects(BaseGame.mouseInput.MousePosition))
			{
				if (BaseGame.WasKeyPressed_Old(Keys.Down))
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].relativePosition += new Point(0, MOVE_INTERVAL);
				}
				if (BaseGame.WasKeyPressed_Old(Keys.Up))
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].relativePosition += new Point(0, -MOVE_INTERVAL);
				}
				if (BaseGame.WasKeyPressed_Old(Keys.Left))
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].relativePosition += new Point(-MOVE_INTERVAL, 0);
				}
				if (BaseGame.WasKeyPressed_Old(Keys.Right))
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].relativePosition += new Point(MOVE_INTERVAL, 0);
				}
			}
			// ] and [ step the element's DrawTilesIdx within 0 to components.Count. A value equal
			// to Count places the tiles after the last component, as DrawActiveElement shows.
			if (activeElementIDX != -1 && activeElementIDX < currentlyWorkingOn.DrawableElements.Count)
			{
				if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets) && currentlyWorkingOn.DrawableElements[activeElementIDX].DrawTilesIdx < currentlyWorkingOn.DrawableElements[activeElementIDX].components.Count)
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].DrawTilesIdx++;
				}

				if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets) && currentlyWorkingOn.DrawableElements[activeElementIDX].DrawTilesIdx > 0)
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].DrawTilesIdx--;
				}
			}
			// Shows the move cursor while dragging or while hovering over the active element or
			// active component.
			if (movingComponent || movingElement || (
				(activeElementIDX != -1 && activeElementIDX < currentlyWorkingOn.DrawableElements.Count && currentlyWorkingOn.DrawableElements[activeElementIDX].Location.Intersects(BaseGame.mouseInput.MousePosition) ||
				(CheckValidElementAndComponent() && currentlyWorkingOn.DrawableElements[activeElementIDX].components[activeComponentIDX].ActualLocation.Intersects(BaseGame.mouseInput.MousePosition))
				)))
			{
				BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
			}
			else
			{
				BaseGame.mouseInput.ResetMouseCursorState();
			}

			// A press over the active component is tested first, so it wins over the element. An
			// element with no components can be dragged from anywhere on screen.
			if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
			{
				if (CheckValidElementAndComponent() && currentlyWorkingOn.DrawableElements[activeElementIDX].components[activeComponentIDX].ActualLocation.Intersects(BaseGame.mouseInput.MousePosition))
				{
					movingComponent = true;
				}
				else if (activeElementIDX != -1 && activeElementIDX < currentlyWorkingOn.DrawableElements.Count && (currentlyWorkingOn.DrawableElements[activeElementIDX].components.Count == 0 || currentlyWorkingOn.DrawableElements[activeElementIDX].Location.Intersects(BaseGame.mouseInput.MousePosition)))
				{
					movingElement = true;
				}
			}
			else if (movingComponent)
			{
				// Every frame the button stays held adds the mouse movement; releasing it ends the
				// drag and clears the list drag selection.
				if (BaseGame.mouseInput.mouseLeftPressed)
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].components[activeComponentIDX].RelativeLocation += BaseGame.mouseInput.GetPositionChange().ToPoint();
				}
				else
				{
					ResetDragSelected();
					movingComponent = false;
				}
			}
			else if (movingElement)
			{
				if (BaseGame.mouseInput.mouseLeftPressed)
				{
					// Holding OemPipe drags the tile part's offset instead of the whole element.
					if (BaseGame.IsKeyDown_Old(Keys.OemPipe))
					{
						currentlyWorkingOn.DrawableElements[activeElementIDX].tileComponentRelativePosition += BaseGame.mouseInput.GetPositionChange().ToPoint();
					}
					else
					{
						currentlyWorkingOn.DrawableElements[activeElementIDX].relativePosition += BaseGame.mouseInput.GetPositionChange().ToPoint();
					}
				}
				else
				{
					ResetDragSelected();
					movingElement = false;
				}
			}
			
		


			// The dropdown and picker update after this class's own input has been handled.
			layerDropdown.Update();
			spritePicker.Update();


			
		}

		/// <summary>
		/// Draws only the background, plus the tile editor in TILES mode; the interior and the
		/// lists are drawn in DrawOverlay.
		/// </summary>
		internal void Draw(BaseGame game)
		{
			game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.CornflowerBlue);
			if (editMode == InteriorEditMode.TILES)
			{
				tileStampEditor.Draw(game);
				return;
			}
			
		}

		/// <summary>
		/// Draws the toolbar and lists and handles their clicks: a button acts when DrawStringInBox
		/// returns true and a left click landed this frame.
		/// </summary>
		public void DrawOverlay(BaseGame game)
		{
			if (editMode == InteriorEditMode.COLLISION)
			{
				collisionEditor.DrawOverlay(game);
				return;
			}

			if (editMode == InteriorEditMode.TILES)
			{
				tileStampEditor.DrawOverlay(game);
				return;
			}

			game.DrawString("Interior Editor", new Vector2(40, 10), Color.Black);

			layerDropdown.Draw(game, TextStyleEnum.NOBACKGROUND);
			spritePicker.Draw(game);
			if (game.DrawStringInBox("Ground " + (ground == true ? "On" : "Off"), new Vector2(700, 40), Color.Black, Color.White, Color.Gold,5, GlobalFonts.EditorFont))
			{
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					ground = !ground;
				}
			}
			// The button labelled Wall toggles the player flag, which controls the PLAYER layer.
			if (game.DrawStringInBox("Wall " + (player == true ? "On" : "Off"), new Vector2(800, 40), Color.Black, Color.White, Color.Gold,5, GlobalFonts.EditorFont))
			{
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					player = !player;
				}
			}
			if (game.DrawStringInBox("Ceiling " + (ceiling == true ? "On" : "Off"), new Vector2(900, 40), Color.Black, Color.White, Color.Gold,5, GlobalFonts.EditorFont))
			{
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					ceiling = !ceiling;
				}
			}
			if (game.DrawStringInBox("Collision " + (collision == true ? "On" : "Off"), new Vector2(1000, 40), Color.Black, Color.White, Color.Gold,5, GlobalFonts.EditorFont))
			{
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					collision = !collision;
				}
			}
			
			if (game.DrawStringInBox("New Element", new Vector2(10, 40), Color.Black, Color.White, Color.Gold,5, GlobalFonts.EditorFont))
			{
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					AddElement();
				}
			}

			
			// The Collision, Tile and New Component buttons only appear while a valid element is
			// active.
			if (activeElementIDX != -1 && currentlyWorkingOn.DrawableElements.Count > activeElementIDX && game.DrawStringInBox("Collision", new Vector2(1200, 40), Color.Black, Color.White, Color.Gold,5, GlobalFonts.EditorFont))
			{
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					EditCollisionForElement();
				}
			}

			if (activeElementIDX != -1 && currentlyWorkingOn.DrawableElements.Count > activeElementIDX && game.DrawStringInBox("Tile", new Vector2(1300, 40), Color.Black, Color.White, Color.Gold,5, GlobalFonts.EditorFont))
			{
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					EditTilesForElement();
				}
			}
			// The remove buttons only appear when that part exists, and clicking one sets the part
			// to null.
			if (activeElementIDX != -1 && currentlyWorkingOn.DrawableElements.Count > activeElementIDX && currentlyWorkingOn.DrawableElements[activeElementIDX].tileComponent != null && game.DrawStringInBox("Remove Tiles", new Vector2(1400, 40), Color.Black, Color.White, Color.Gold,5, GlobalFonts.EditorFont))
			{

				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].tileComponent = null;
				}

			}
			if (activeElementIDX != -1 && currentlyWorkingOn.DrawableElements.Count > activeElementIDX && currentlyWorkingOn.DrawableElements[activeElementIDX].collisionComp != null && game.DrawStringInBox("Remove Col", new Vector2(1500, 40), Color.Black, Color.White, Color.Gold, 5, GlobalFonts.EditorFont))
			{

				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					currentlyWorkingOn.DrawableElements[activeElementIDX].collisionComp = null;
				}

			}
			
			if (activeElementIDX != -1 && currentlyWorkingOn.DrawableElements.Count > activeElementIDX && game.DrawStringInBox("New Component", new Vector2(300, 40), Color.Black, Color.White, Color.Gold,5, GlobalFonts.EditorFont))
			{
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					AddComponent(activeElementIDX);
				}
			}
			// The lists start 65 pixels down, below the toolbar row at y 40.
			int YSTART = 65;
			DrawInteriorComponents(game, YSTART);
			if (activeElementIDX != -1 && currentlyWorkingOn.DrawableElements.Count > activeElementIDX)
			{
				DrawActiveElement(game, YSTART);
			}
			// The interior is drawn after the lists, at the panned position, using only the
			// visible layers.
			currentlyWorkingOn.Draw(game, CurrentDrawPosition, activeElementIDX, activeComponentIDX, GetLayers(), AlphaNonActive, collision);

			if (CameraPlaybackManager.DrawCloseButton(game, new Point(BaseGame.GameWindowWidth - 300, 20)))
			{
				Finished = true;
			}
		}

		/// <summary>
		/// Draws the active element's components as 30-pixel rows in a column at x 220. Hovered
		/// rows turn white and the active row is outlined in gold. The row at DrawTilesIdx is
		/// labelled Tiles, in gold if a tile component exists and red if not.
		/// </summary>
		private void DrawActiveElement(BaseGame game, int ystart)
		{
			int ycurr = ystart;
			for (int j = 0; j < currentlyWorkingOn.DrawableElements[activeElementIDX].components.Count; j++)
			{
				Rectangle buttonRect = new Rectangle(220, ycurr, 200, 30);
				game.DrawColoredRectangle(buttonRect, BaseGame.mouseInput.MousePosition.Intersects(buttonRect) == true ? Color.White : Color.Black);
				if (j == activeComponentIDX)
				{
					game.DrawRectOutline(Color.Gold, buttonRect, 1);
				}

				if (j == currentlyWorkingOn.DrawableElements[activeElementIDX].DrawTilesIdx)
				{
					game.DrawString("Tiles", new Vector2(buttonRect.X + 10, buttonRect.Y + 5), currentlyWorkingOn.DrawableElements[activeElementIDX].tileComponent != null ? Color.Gold : Color.Red);
				}
				if (BaseGame.mouseInput.MousePosition.Intersects(buttonRect))
				{
					if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
					{
						selectedComponent = j;
					}
					// While a drag source is held, a black marker beside the hovered row shows
					// where it will be dropped.
					if (selectedComponent != -1)
					{
						game.DrawColoredRectangle(new Rectangle(buttonRect.Right + 5, buttonRect.Y, 10, buttonRect.Height), Color.Black);
					}
					// On click, a different source row is first moved to this row, and then this
					// row becomes the active component.
					if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
					{
						if (selectedComponent != -1 && selectedComponent != j)
						{
							//j is the new position and selectedelement is the old position we were in
							MoveComponent(activeElementIDX, selectedComponent, j);
						}
						activeComponentIDX = j;
						ResetDragSelected();
					}
					if (game.DrawStringInBox("X", new Vector2(buttonRect.Right - 25, buttonRect.Y + 5), Color.Black, Color.White, Color.Gold,5))
					{
						if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
						{
							// break stops the loop because the list has just shrunk.
							RemoveComponent(activeElementIDX, j);
							break;
						}
					}
					
				}
				
				ycurr += 30;
			}

			// A DrawTilesIdx equal to the component count places the Tiles label one row below the
			// last component.
			if (currentlyWorkingOn.DrawableElements[activeElementIDX].DrawTilesIdx == currentlyWorkingOn.DrawableElements[activeElementIDX].components.Count)
			{
				game.DrawString("Tiles", new Vector2(230, ycurr+5), currentlyWorkingOn.DrawableElements[activeElementIDX].tileComponent != null ? Color.Gold : Color.Red);
			}
		}

		/// <summary>
		/// Element rows at x 0, each labelled with its layer. Clicking a row selects it, pressing
		/// on one row and releasing on another reorders them, and X removes the element.
		/// </summary>
		private void DrawInteriorComponents(BaseGame game, int ystart)
		{
			for (int i = 0; i < currentlyWorkingOn.DrawableElements.Count; i++)
			{
				Rectangle buttonRect = new Rectangle(0, ystart + i * 30, 200, 30);
				game.DrawColoredRectangle(buttonRect, BaseGame.mouseInput.MousePosition.Intersects(buttonRect) == true ? Color.Gray : Color.Black);

				game.DrawString(currentlyWorkingOn.DrawableElements[i].layer.ToString(), new Vector2(buttonRect.X + 5, buttonRect.Y + 5), Color.White);

				if (i == activeElementIDX)
				{
					game.DrawRectOutline(Color.Gold, buttonRect, 1);
				}
				if (BaseGame.mouseInput.MousePosition.Intersects(buttonRect))
				{
					if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
					{
						selectedElement = i;
					}
					if (selectedElement != -1)
					{
						game.DrawColoredRectangle(new Rectangle(buttonRect.Right + 5, buttonRect.Y, 10, buttonRect.Height), Color.Black);
					}
					if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
					{
						if (selectedElement != -1 && selectedElement != i)
						{
							//i is the new position and selectedelement is the old position we were in
							MoveElement(selectedElement, i);
						}
						// Selecting an element sets the dropdown to match its layer and clears the
						// component selection.
						activeElementIDX = i;
						if (currentlyWorkingOn.DrawableElements[activeElementIDX].layer == DrawLayer.GROUND) layerDropdown.SetCurrentOption(0);
						else if (currentlyWorkingOn.DrawableElements[activeElementIDX].layer == DrawLayer.PLAYER) layerDropdown.SetCurrentOption(1);
						else if (currentlyWorkingOn.DrawableElements[activeElementIDX].layer == DrawLayer.FLYING) layerDropdown.SetCurrentOption(2);
						activeComponentIDX = -1;
						ResetDragSelected();
					}
					
					
					if (game.DrawStringInBox("X", new Vector2(buttonRect.Right - 25, buttonRect.Y + 5), Color.Black, Color.White, Color.Gold,5))
					{
						if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
						{
							RemoveElement(i);
							// return skips the rest of the list for this frame after the removal.
							return;
						}
					}
				}
			}
		}
		/// <summary>
		/// Opens the tile editor on a one-stamp list built from this element's tile component.
		/// </summary>
		void EditTilesForElement()
		{
			editMode = InteriorEditMode.TILES;
			tileStampEditor.Setup(CreateFakeSpriteList(), 0, false);
		}

		/// <summary>
		/// Creates a 3x3 TileStamp first if the element has none, then puts the element's stamp
		/// into a new SpriteList as its only entry.
		/// </summary>
		SpriteList CreateFakeSpriteList()
		{
			SpriteList sl = new SpriteList();
			if (currentlyWorkingOn.DrawableElements[activeElementIDX].tileComponent == null)
			{
				currentlyWorkingOn.DrawableElements[activeElementIDX].tileComponent = new TileStamp(3, 3);
			}
			sl.TileStamps.Add(currentlyWorkingOn.DrawableElements[activeElementIDX].tileComponent);
			return sl;
		}

		/// <summary>
		/// Creates an empty collision component if needed, wraps the element so the collision panel
		/// can use it, and switches to COLLISION mode.
		/// </summary>
		void EditCollisionForElement()
		{
			if (currentlyWorkingOn.DrawableElements[activeElementIDX].collisionComp == null)
			{
				currentlyWorkingOn.DrawableElements[activeElementIDX].collisionComp = new Component_Collision();
			}
			collisionEditor.Setup(new InteriorElementCollisionObject(currentlyWorkingOn.DrawableElements[activeElementIDX]), false);
			editMode = InteriorEditMode.COLLISION;
		}

		/// <summary>
		/// Clears the drag source in both lists.
		/// </summary>
		void ResetDragSelected()
		{
			selectedElement = -1;
			selectedComponent = -1;
		}

		/// <summary>
		/// For example, ground on, player off and ceiling on gives [GROUND, FLYING].
		/// </summary>
		private List<DrawLayer> GetLayers()
		{
			List<DrawLayer> toreturn = new List<DrawLayer>();
			if (ground) toreturn.Add(DrawLayer.GROUND);
			if (player) toreturn.Add(DrawLayer.PLAYER);
			if (ceiling) toreturn.Add(DrawLayer.FLYING);
			return toreturn;
		}

		/// <summary>
		/// COMPONENT is the editor's own mode; the other two hand the frame to a sub-editor.
		/// </summary>
		enum InteriorEditMode
		{
			COLLISION = 0,
			COMPONENT = 1,
			TILES = 2
		}
	}

	/// <summary>
	/// Stands in for an interior element so the collision panel can edit the element's collision
	/// component: it is drawn as the element, at the place the panel puts it.
	/// </summary>
	class InteriorElementCollisionObject : ScriptableGameObject
	{
		InteriorComponent element;

		/// <summary>
		/// Takes the element's collision component and Location as its own, so the panel edits that
		/// component.
		/// </summary>
		public InteriorElementCollisionObject(InteriorComponent element)
		{
			this.element = element;
			collisionComp = element.collisionComp;
			Location = element.Location;
		}

		public override void Draw(BaseGame game)
		{
			// The position is written back into the element on every draw.
			element.SetActualPosition(Location.Location);
			element.Draw(game);
		}

		internal override string GetObjectInfo()
		{
			return "Interior Element";
		}

		internal override bool HasSecondThing()
		{
			return false;
		}
	}
}
