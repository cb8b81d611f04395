/*
 * Holds a copy of the editor's current selection, which is prefab objects plus the tile IDs of
 * every layer inside a tile rectangle, so that it can be pasted elsewhere as one undoable step.
 * CopySelected fills both buffers and records two anchors: the rectangle's top-left tile and a
 * pixel point. PasteToPosition and DrawPreview move the stored data by the gap between the target
 * point and those anchors. Which buffers they use depends on the PanelMisc selection mode at the
 * time of the call, not only at copy time.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace TopDownEditor
{
	class GameObjectStatePasteBuffer
	{
		/// <summary>
		/// Maps each layer index to the selected tile coordinates and the tile ID found at each
		/// one; filled only when tiles are copied.
		/// </summary>
		Dictionary<int, Dictionary<Point,int>> layersOfSelectedTiles = new Dictionary<int, Dictionary<Point, int>>();
		List<IPrefab> prefabs;
		/// <summary>
		/// Top-left tile coordinate of the copied rectangle; paste and preview subtract it so the
		/// stored absolute keys become relative placements.
		/// </summary>
		Point tileoffset;
		/// <summary>
		/// Pixel anchor of the copy: the drag-area origin, or the mouse position when there was no
		/// drag.
		/// </summary>
		Point offset;

		public int PrefabCount { get { return prefabs.Count; } }
		public bool CanPaste { get { return prefabs.Count > 0 || layersOfSelectedTiles.Count > 0; } }
		public GameObjectStatePasteBuffer()
		{
			prefabs = new List<IPrefab>();
		}

		/// <summary>
		/// Always clears both buffers first, so a copy with nothing selected leaves CanPaste false.
		/// </summary>
		internal void CopySelected(EditorGameObjectState state, List<IPrefab> selectedobjects)
		{
			prefabs.Clear();
			layersOfSelectedTiles.Clear();
			Rectangle selectedtiles = state.GetTilesSelected();
			tileoffset = selectedtiles.Location;
			if ( state.mouseSelectArea.X == EditorGameObjectState.INVALID_MOUSE_SELECT_AREA)
			{
                offset = BaseGame.MouseRelativePosition.Location;
			}
			else
			{
				offset = state.mouseSelectArea.Location;
			}
			if (PanelMisc.SelectsGameObjects())
			{
				foreach (IPrefab obj in selectedobjects)
				{
					// Paste calls CreateCopy again, so the buffered objects themselves are never
					// handed to the state.
					prefabs.Add(obj.CreateCopy(false));
				}
			}
			// A 1x1 tile selection, such as a plain click, copies no tiles.
			if (PanelMisc.SelectsTiles() && selectedtiles.Size != new Point(1))
			{
				// Every layer is captured. For example, a 3x2 rectangle on a two-layer map gives
				// two dictionaries of six entries each.
				for (int i = 0; i < GameStateGameModeEditor.currentMap.LayerCount; ++i)
				{
					layersOfSelectedTiles.Add(i, new Dictionary<Point, int>());
					for ( int x = selectedtiles.X; x < selectedtiles.Right; ++x)
					{
						for ( int y = selectedtiles.Y; y < selectedtiles.Bottom; ++y)
						{
							layersOfSelectedTiles[i].Add(new Point(x, y), GameStateGameModeEditor.currentMap.GetTileAtLocation(new Point(x, y), i));
						}
					}
				}
			}
		}

		/// <summary>
		/// location is in pixels; returns the prefabs that were created, and the list is empty when
		/// objects are not being selected.
		/// </summary>
		internal List<IPrefab> PasteToPosition(EditorGameObjectState state, Point location)
		{
			List<IPrefab> createdPrefabs = new List<IPrefab>();
			if( PanelMisc.SelectsGameObjects() )
			{
				Point posOffset = location;
				if ( PanelMisc.SelectsTiles())
				{
					//Align with tile position
					posOffset = (location / new Point(GameStateGameModeEditor.currentMap.actualTileSize)) * new Point(GameStateGameModeEditor.currentMap.actualTileSize);
					// Snaps to the tile grid, then adds back the anchor's sub-tile remainder. With
					// tile size 32, location (100,70) snaps to (96,64); offset (45,10) adds
					// (13,10), giving (109,74), so each object moves by (64,64), a whole number of
					// tiles.
					posOffset += new Point( offset.X % GameStateGameModeEditor.currentMap.actualTileSize, offset.Y % GameStateGameModeEditor.currentMap.actualTileSize);
				}

				foreach (IPrefab obj in prefabs)
				{
					IPrefab copy = obj.CreateCopy(false);
					createdPrefabs.Add(copy);
					createdPrefabs[createdPrefabs.Count - 1].AdjustLocation(posOffset - offset);
					state.AddNewPrefabObject(copy, false, false);
				}
			}
			if( PanelMisc.SelectsTiles())
			{
				// This local shadows the field: this.tileoffset is the copy origin, and each
				// stored key is moved by the difference between the two.
				Point tileoffset = location / new Point(GameStateGameModeEditor.currentMap.actualTileSize);
				List<UndoOperationBase> undotiles = new List<UndoOperationBase>();
				foreach( KeyValuePair<int, Dictionary<Point, int>> layer in layersOfSelectedTiles)
				{
					// A layer is written only if at least one target tile differs, so pasting onto
					// identical tiles adds no undo entry.
					bool foundnewvalue = false;
					foreach (KeyValuePair<Point, int> tile in layer.Value)
					{
						if( GameStateGameModeEditor.currentMap.GetTileAtLocation(new Point(tile.Key.X + (tileoffset.X - this.tileoffset.X), tile.Key.Y + (tileoffset.Y - this.tileoffset.Y)), layer.Key) != tile.Value)
						{
							foundnewvalue = true;
							break;
						}
					}
					if ( foundnewvalue)
					{
						// The layer's undo grid is created before any SetTileID call in that
						// layer, so it holds the tiles as they were before the paste.
						undotiles.Add(GameStateGameModeEditor.CreateUndoGrid(layer.Key, true));
						foreach (KeyValuePair<Point, int> tile in layer.Value)
						{

							GameStateGameModeEditor.currentMap.SetTileID(tile.Key.X + (tileoffset.X - this.tileoffset.X), tile.Key.Y + (tileoffset.Y - this.tileoffset.Y), layer.Key, tile.Value);
							EditorTileState.ReactToTileChange(new Point(tile.Key.X + (tileoffset.X - this.tileoffset.X), tile.Key.Y + (tileoffset.Y - this.tileoffset.Y)));
						}
					}
				}
				if ( undotiles.Count > 0)
				{
					// The layers' grids are pushed as one combo, so a single undo reverts the
					// whole paste.
					UndoOperationCombo combotile = new UndoOperationCombo(undotiles);
					GameStateGameModeEditor.undoManager.PushToStack(combotile);
				}
			}
			return createdPrefabs;
		}

		internal void DrawPreview(BaseGame game, Point location)
		{
			if( PanelMisc.SelectsTiles() )
			{
				location = (location / new Point(GameStateGameModeEditor.currentMap.actualTileSize)) * new Point(GameStateGameModeEditor.currentMap.actualTileSize );
				// Converts stored absolute tile keys into pixels relative to the snapped mouse
				// point. For example, a copy origin of (2,3) and a snap to (320,320) with 32 px
				// tiles makes key (2,3) draw at (320,320).
				Point posOffset = location - (this.tileoffset * new Point(GameStateGameModeEditor.currentMap.actualTileSize));
				for ( int i = 0; i < GameStateGameModeEditor.currentMap.LayerCount; ++ i)
				{
					if(layersOfSelectedTiles.ContainsKey(i))
					{
						foreach (KeyValuePair<Point, int> tile in layersOfSelectedTiles[i])
						{
							// Tiles with ID -1 are not drawn.
							if(tile.Value != -1)
							{
								Rectangle rec = new Rectangle(tile.Key * new Point(GameStateGameModeEditor.currentMap.actualTileSize) + posOffset, new Point(GameStateGameModeEditor.currentMap.actualTileSize)); ;
								game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(tile.Value), rec, Color.White);
							}
						}
					}
				}
				// Applies the same sub-tile remainder as PasteToPosition, so the prefab preview
				// lines up with where the paste will land.
				location += new Point(offset.X % GameStateGameModeEditor.currentMap.actualTileSize, offset.Y % GameStateGameModeEditor.currentMap.actualTileSize);
			}
			if (PanelMisc.SelectsGameObjects() ) 
			{
				foreach(IPrefab prefab in prefabs)
				{
					// Only prefabs with a drawing entry are shown; that one shared object per
					// PrefabID is moved to each buffered prefab's spot and drawn in turn.
					if (GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing.ContainsKey(prefab.PrefabID))
					{
						GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[prefab.PrefabID].fabbedObject.UpdateLocation(prefab.Location + (location - offset));
						GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[prefab.PrefabID].fabbedObject.Draw(game);
					}
				}
			}
		}
	}
}
