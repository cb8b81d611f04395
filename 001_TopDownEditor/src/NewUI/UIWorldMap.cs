/*
 * Shows the Tiled world map as a UI root with a movable selection cursor and, for the warp types,
 * a travel hint. Render draws the tilemap, a faint grid and nearby tile objects once into
 * renderedMap, and rebuilds the static locations list from the object layers. Each Update pans
 * with a right-drag, eases the zoom and the camera within clamped bounds, and picks a place by
 * left click or by the directions through ScrollMap. It then redraws the cursor corners and root
 * UI into uiLayer and the scaled map into mapLayer. HDDrawUnique stretches both layers over the
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using TiledCS;

namespace TopDownEditor.NewUI
{
	public class UIWorldMap : UIWorldMapBase
	{
		public enum Types
		{
			View,
			GoddessWarp,
			RootwayWarp,
			ToiletWarp
		}

		/// <summary>
		/// Padding in pixels around the tilemap inside renderedMap; tile, object and grid draws are
		/// offset by it, and CameraToCurrent adds it back when aiming at a place.
		/// </summary>
		public const int BorderWidth = 9;

		// tileset textures cached by tileset name
		static Dictionary<string, SpriteFrame> textures;
		Types type;

		static SpriteFrame cursorFrame = SpriteSheets.GetSpriteFrame("UI/Misc", "cursor");
		static StringBuilder locationInfoString = new StringBuilder();
		/// <summary>
		/// Static and rebuilt by every Render, so a newly opened map disposes and replaces the
		/// places of the previous one.
		/// </summary>
		static List<WorldMapLocation> locations;

		UI_ControlHint warpHint;

		/// <summary>
		/// position is where the map's centre lands in mapLayer, since the map is drawn with its
		/// origin at its centre; boxVelocity carries the camera's eased motion toward
		/// targetPosition, not the cursor box's.
		/// </summary>
		Vector2 position, mouseDownPos, preZoomPosition, boxVelocity, boxPos, boxSize;
		float boxInflate;
		Vector2 targetPosition;
		WorldMapInfo info;

		RenderTarget2D renderedMap;
		UIFeature_Pressable pressableButton, pressableMouse;
		Action acceptAction, cancelAction;

		public Types Type => type;

		/// <summary>
		/// Gets the position of the map after applying the zoom factor
		/// </summary>
		public Vector2 ZoomedPosition => new Vector2((float)Math.Round((position.X - (renderedMap.Width / 2)) * zoom), (float)Math.Round(position.Y * zoom));
		/// <summary>
		/// Top-left corner of the drawn map: the centre minus half the map size scaled by zoom.
		/// </summary>
		public Vector2 MapPosition => position - renderedMap.Bounds.Size.ToVector2() / 2 * zoom;
		public float Zoom => zoom;
		public Vector2 Scroll { get; private set; }
		public Vector2 ScrollTo { get; set; }
		public WorldMapLocation CurrentLocation { get; private set; }

		/// <summary>
		/// lastZoom is where the current zoom ease starts, and lerpZoom its progress from 0 to 1.
		/// </summary>
		float lastZoom, zoom, lerpZoom;
		int targetZoom;

		public static void Open(Types type, Action cancelAction = null, Action acceptAction = null)
		{
			// add new root
			UIRoot root = UIManagerBase.Instance.AddNewRoot();

			// create map element
			UIWorldMap map = new UIWorldMap(root, type, cancelAction, acceptAction);
		}

		bool snapBoxPosition;

		/// <summary>
		/// The world map on its root: the Tiled world drawn once into a render target, the info
		/// panel for the selected place, and for the warp types a hint that travels there. It
		/// starts on the current map's place; the directions move between places and cancel
		/// closes it.
		/// </summary>
		public UIWorldMap(UIElementBase parent, Types type, Action cancelAction = null, Action acceptAction = null)
			: base(parent)
		{
			this.type = type;
			this.cancelAction = cancelAction;
			this.acceptAction = acceptAction;
			Root.RunHDDraw = true;

			// Render must run before locations is searched below, since it builds that list;
			// mapLayer must exist before CameraToCurrent reads its size.
			Render();
			mapLayer = new RenderTarget2D(Renderer.StaticGraphicsDevice, 1280, 720);
			info = new WorldMapInfo(this);
			lastZoom = zoom = targetZoom = 2;
			// With lerpZoom already at 1, the first Update finds the ease finished and zoom stays
			// at 2.
			lerpZoom = 1;

			if (type != Types.View)
			{
				warpHint = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Map_Travel", UIManagerBase.Actions.Interact1);
				warpHint.Activated += Pressed;
			}
			UI_ControlHint back = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Back", UIManagerBase.Actions.Cancel);
			back.Activated += () =>
			{
				cancelAction?.Invoke();
				Manager.RequestCloseRoot();
			};

			int currentMap = GameStatePlayGame.GetCurrentMapID();
			// Falls back to the first place, and with no places at all the map is left
			// unselectable with no direction bindings.
			WorldMapLocation start = locations.Find(l => l.MapID == currentMap) ?? (locations.Count > 0 ? locations[0] : null);
			if (start != null)
			{
				SetCurrentLocation(start);
				SnapToCurrent();
				// Snapping sets position directly, so the map opens on the place instead of
				// sliding to it.
				CameraToCurrent(true);

				// The map takes the cursor so the directions step between places.
				Selectable = true;
				BlockScrolling(Directions.Up, () => ScrollMap(new Vector2(0, -1)));
				BlockScrolling(Directions.Down, () => ScrollMap(new Vector2(0, 1)));
				BlockScrolling(Directions.Left, () => ScrollMap(new Vector2(-1, 0)));
				BlockScrolling(Directions.Right, () => ScrollMap(new Vector2(1, 0)));
				Root.ForceSelectElement(this, false);
			}
		}

		void Clicked()
		{
		}

		/// <summary>
		/// Runs from the travel hint: a place of the wrong kind shakes sideways and the map stays
		/// open. Otherwise every root is closed, and a teleport starts only when the place is on a
		/// different map.
		/// </summary>
		void Pressed()
		{
			switch (type)
			{
				case Types.RootwayWarp:
					if (CurrentLocation.Rootway)
					{
						// if not already in map, navigate
						if (CurrentLocation.MapID != GameStatePlayGame.GetCurrentMapID())
						{
							GameStatePlayGame.InitiateRootwayTeleport(CurrentLocation.MapID);
							// Only the rootway warp reports back: acceptAction after a teleport,
							// or cancelAction when the chosen place is the current map.
							acceptAction?.Invoke();
						}
						else
						{
							cancelAction?.Invoke();
						}

						Manager.RequestCloseAllRoots();
					}
					else
					{
						CurrentLocation.Shake(1f, ShakeModes.X);
					}
					break;
				case Types.GoddessWarp:
					if (CurrentLocation.Goddess)
					{
						// if not already in map, navigate
						if (CurrentLocation.MapID != GameStatePlayGame.GetCurrentMapID())
						{
							GameStatePlayGame.InitiateGoddessTeleport(CurrentLocation.MapID);
						}

						Manager.RequestCloseAllRoots();
					}
					else
					{
						CurrentLocation.Shake(1f, ShakeModes.X);
					}
					break;
				case Types.ToiletWarp:
					if (CurrentLocation.Toilet)
					{
						// if not already in map, navigate
						if (CurrentLocation.MapID != GameStatePlayGame.GetCurrentMapID())
						{
							GameStatePlayGame.InitiateOuthouseTeleport(CurrentLocation.MapID);
						}

						Manager.RequestCloseAllRoots();
					}
					else
					{
						CurrentLocation.Shake(1f, ShakeModes.X);
					}
					break;
			}
		}

		void Render()
		{

			// create render target from tilemap
			SpriteFrame gridFrame = SpriteSheets.GetSpriteFrame("UI/WorldMap", "grid");
			// PreserveContents keeps the baked map after other render targets are bound. Example:
			// 40 by 30 tiles of 16 pixels give 658 by 498 with the 9-pixel border.
			renderedMap = new RenderTarget2D(Renderer.StaticGraphicsDevice, // graphics device
				tiledMap.Width * tiledMap.TileWidth + (BorderWidth * 2), // width
				tiledMap.Height * tiledMap.TileHeight + (BorderWidth * 2), // height
				false, // mipmapping
				SurfaceFormat.Color, // format
				DepthFormat.None, // depth format
				0, // multisample count
				RenderTargetUsage.PreserveContents); // usage

			Renderer.StaticGraphicsDevice.SetRenderTarget(renderedMap);
			Renderer.StartSpriteBatch();

			// dispose
			if (locations != null)
			{
				foreach (WorldMapLocation location in locations) { location.Dispose(); }
			}

			// prepare location list
			locations = new List<WorldMapLocation>();

			foreach (TiledLayer layer in tiledMap.Layers)
			{
				if (layer.data != null)
				{
					for (int x = 0; x < tiledMap.Width; x++)
					{
						for (int y = 0; y < tiledMap.Height; y++)
						{
							// The modulo leaves x unchanged because x is always below Width; the
							// index is row-major, x plus y times Width.
							int id = layer.data[(x % tiledMap.Width) + (y * tiledMap.Width)];
							TiledMapTileset tileset = tiledMap.GetTiledMapTileset(id);

							TiledSourceRect rect = tiledMap.GetSourceRect(tileset, tilesets[tileset.source], id);

							if (rect != null)
							{
								Renderer.StaticSpriteBatch.Draw(GetTexture(tilesets[tileset.source]), // texture
									new Vector2(BorderWidth + (x * rect.width), BorderWidth + (y * rect.height)), // position
									new Rectangle(rect.x, rect.y, rect.width, rect.height), // source rectangle
									Color.White); // color
							}
						}
					}
				}

				// parse objects
				if (layer.objects != null)
				{
					// add regions
					foreach (TiledObject tiledObject in layer.objects)
					{
						// find tile locations
						if (tiledObject.gid <= 0)
						{
							// Objects without a tile gid become places; they are added before this
							// layer's tile objects are checked, so those objects can match places
							// from this or any earlier layer.
							locations.Add(new WorldMapLocation(this, tiledObject));
						}
					}

					// go over all tiles again to figure out distances
					foreach (TiledObject tiledObject in layer.objects)
					{
						// Tile objects are drawn only within 32 pixels of a place's bottom-left
						// corner, and the break draws each one once, for the first match.
						if (tiledObject.gid > 0)
						{
							TiledMapTileset tileset = tiledMap.GetTiledMapTileset(tiledObject.gid);

							TiledSourceRect rect = tiledMap.GetSourceRect(tileset, tilesets[tileset.source], tiledObject.gid);

							foreach (WorldMapLocation location in locations)
							{
								// check distances for rendering
								if (Vector2.Distance(location.MapCoordinates + new Vector2(0, location.MapSize.Y), new Vector2(tiledObject.x, tiledObject.y)) <= 32)
								{
									Color color = Color.White;
									bool changedShader = false;
									if (!location.Visited)
									{
										changedShader = true;
									}

									// grey out unvisited locations
									if (changedShader)
									{
										// The batch is restarted with the grayscale effect for
										// this one draw, then restored, so only objects next to
										// unvisited places are greyed.
										Renderer.StaticSpriteBatch.End();
										Renderer.StaticSpriteBatch.Begin(
											SpriteSortMode.Deferred,
											BlendState.AlphaBlend, SamplerState.PointClamp, null, null,
											Renderer.EffectGrayscale);
									}

									// add to map render
									Renderer.StaticSpriteBatch.Draw(GetTexture(tilesets[tileset.source]), // texture
										new Vector2(BorderWidth + tiledObject.x, BorderWidth + tiledObject.y - rect.height), // position
										new Rectangle(rect.x, rect.y, rect.width, rect.height), // source rectangle
										color); // color

									// restart sprite batch if it changed
									if (changedShader)
									{
										Renderer.RestartSpriteBatch(false, null, null, true);
									}
									break;
								}
							}
						}
					}
				}
			}

			// add grid
			for (int x = 0; x < tiledMap.Width; x += 2)
			{
				for (int y = 0; y < tiledMap.Height; y += 2)
				{
					gridFrame.Draw(
						new Vector2(BorderWidth + (x * 16), BorderWidth + (y * 16)),
						Color.White * 0.05f, 0f, null, SpriteEffects.None, true);
				}
			}

			Renderer.StaticSpriteBatch.End();
		}

		public bool ValidForWarpType(WorldMapLocation location)
		{
			// visited check
			if (location.Visited == false) return false;

			if (type == Types.View) return true;

			if (type == Types.RootwayWarp && location.Rootway) return true;
			if (type == Types.ToiletWarp && location.Toilet) return true;
			if (type == Types.GoddessWarp && location.Goddess) return true;

			return false;
		}

		static Texture2D GetTexture(TiledTileset tileset)
		{
			// Textures are cached per tileset name in a static dictionary and outlive any one map.
			if (textures == null) { textures = new Dictionary<string, SpriteFrame>(); }

			if (textures.ContainsKey(tileset.Name) == false)
			{
				string sheetPath = tileset.Image.source;
				// Keeps the part before the last dot. Example: "../img/grass.png" splits into "",
				// "", "/img/grass" and "png", so the second-to-last part "/img/grass" is kept; the
				// next line trims it to "grass".
				sheetPath = sheetPath.Split('.')[sheetPath.Split('.').Length - 2];
				sheetPath = sheetPath.Split('\\', '/').Last();

				textures.Add(tileset.Name, SpriteSheets.GetSpriteFrame("Map", sheetPath));
			}

			return textures[tileset.Name].Texture;
		}

		protected override void Update()
		{
			if (BaseGame.mouseInput.MouseRightButtonJustPressed) { mouseDownPos = BaseGame.mouseInput.MousePosition.Location.ToVector2(); }

			if (BaseGame.mouseInput.mouseRightPressed)
			{
				// Adds the mouse movement since the last frame and resets the anchor, so the map
				// follows the drag one to one; targetPosition follows so nothing eases back
				// afterwards.
				position += BaseGame.mouseInput.MousePosition.Location.ToVector2() - mouseDownPos;
				targetPosition = position;
				mouseDownPos = BaseGame.mouseInput.MousePosition.Location.ToVector2();
			}

			targetZoom = MathHelper.Clamp(targetZoom, 1, 4);

			// Goes from 0 to 1 in 20 updates, and the nested SmoothStep gives an eased curve from
			// lastZoom to targetZoom.
			lerpZoom = Math.Min(lerpZoom + 0.05f, 1);
			zoom = MathHelper.SmoothStep(lastZoom, targetZoom, MathHelper.SmoothStep(0f, 1f, lerpZoom));
			// Keeps the left border off screen. Example: width 500, zoom 2: (500 - 17) / 2 is 241
			// in integer division, times 2 is 482, so the left edge sits at 482 - 500 = -18, the
			// 9-pixel border times the zoom.
			float maxX = (renderedMap.Width - 17) / 2 * zoom;
			// Same idea for the right edge, which stops before the info panel's width doubled; the
			// null check covers mapLayer not yet existing.
			float minX = mapLayer == null ? 0 : mapLayer.Width - (renderedMap.Width - 18) * zoom / 2 - info.Offset.Width * 2;
			float maxY = (renderedMap.Height - 17) / 2 * zoom;
			float minY = mapLayer == null ? 0 : mapLayer.Height - (renderedMap.Height - 18) * zoom / 2;

			if (targetPosition.X > maxX) { targetPosition.X = maxX; }
			if (targetPosition.X < minX) { targetPosition.X = minX; }
			if (targetPosition.Y > maxY) { targetPosition.Y = maxY; }
			if (targetPosition.Y < minY) { targetPosition.Y = minY; }

			if (!BaseGame.mouseInput.mouseRightPressed)
			{
				// Eases toward the target only when no drag is in progress.
				position = VectorMath.VelocityMove(position, targetPosition, ref boxVelocity, 0.15f, 1, float.MaxValue);
			}

			// position is clamped again because easing and a changing zoom can carry it past
			// bounds that the target already respects.
			if (position.X > maxX) { position.X = maxX; }
			if (position.X < minX) { position.X = minX; }
			if (position.Y > maxY) { position.Y = maxY; }
			if (position.Y < minY) { position.Y = minY; }

			foreach (WorldMapLocation location in locations)
			{
				location.CustomUpdate(this);
			}

			foreach (WorldMapLocation location in locations)
			{
				if (location == CurrentLocation) continue;
				// Mouse picking ignores the current place, keyboard use, and clicks landing on the
				// warp hint.
				if (!Manager.UsingMouse) continue;
				if (warpHint?.MouseOver(true) == true) continue;
				if (!MouseOverLocation(location)) continue;

				if (Root.MouseLeftButtonJustPressed)
				{
					SetCurrentLocation(location);
					// A click inflates the cursor box by 8 pixels, which DrawToTargets shrinks
					// back; the camera is not moved here.
					boxInflate = 8;
					SnapToCurrent();
				}
			}

			if (Root.HasUpdatedOnce && CurrentLocation != null)
			{
				// Drawing waits for one full root update and needs a selected place, since the
				// cursor reads CurrentLocation.
				DrawToTargets();
			}
		}

		bool MouseOverLocation(WorldMapLocation location)
		{
			Rectangle locationRect = location.BoxPositionIncludeMapPosition;
			// Widens the hit area 16 pixels on each side; the info panel on top blocks the hit.
			locationRect.Inflate(16, 16);
			bool overInfo = info.MouseOver(true);
			bool overLocation = locationRect.Contains(MousePosition);

			return !overInfo && overLocation;
		}

		void SnapToCurrent()
		{
			boxSize = CurrentLocation.BoxPosition.Size.ToVector2();
			// Makes the next DrawToTargets jump the box to the place instead of easing from its
			// old spot.
			snapBoxPosition = true;
		}

		void CameraToCurrent(bool snap)
		{
			// A map pixel p lands at position - W/2 * zoom + p * zoom, so this solves for the
			// position that puts the place's raw corner at the layer centre.
			targetPosition.X = (renderedMap.Width / 2) * zoom + (mapLayer.Width / 2) - (BorderWidth + CurrentLocation.RawPosition().X) * zoom;
			targetPosition.Y = (renderedMap.Height / 2) * zoom + (mapLayer.Height / 2) - (BorderWidth + CurrentLocation.RawPosition().Y) * zoom;

			// Then shifts the map 220 pixels left and 32 up, so the place sits left of and above
			// the centre.
			targetPosition.X -= 220;
			targetPosition.Y -= 32;

			if (snap)
			{
				position = targetPosition;
			}
		}

		void ScrollMap(Vector2 direction)
		{
			Vector2 pos = CurrentLocation.RawPosition().Center.ToVector2();
			// Probes outward from the current place in 16-pixel steps, up to 32 steps (512
			// pixels).
			int maxGrowth = 32;

			for (int i = 0; i < maxGrowth; i++)
			{
				pos += direction * 16;

				foreach (WorldMapLocation location in locations)
				{
					if (location == CurrentLocation) continue;
					Rectangle paddedRect = location.RawPosition();
					// Far probes are more lenient: step 3 inflates each place by 9, and from step
					// 8 the padding stays capped at 64. The first place hit in list order wins;
					// with no hit nothing changes.
					int growth = Math.Min(i * i, 64);
					paddedRect.Inflate(growth, growth);

					if (paddedRect.Contains(pos.ToPoint()))
					{
						SetCurrentLocation(location);
						CameraToCurrent(false);
						return;
					}
				}
			}
		}

		void SetCurrentLocation(WorldMapLocation location)
		{
			if (location != CurrentLocation)
			{
				// The sound plays only on a real change, but the shake below runs on every call.
				SoundManager.Play("UI-Move");
			}

			CurrentLocation = location;
			CurrentLocation.Shake(1f, ShakeModes.Y);

			if (warpHint != null)
			{
				if (ValidForWarpType(location))
				{
					warpHint.Visible = true;
					// The hint is hidden for invalid places and otherwise retitled with the
					// place's name.
					warpHint.SetText(TextManager.GetSub("UI_Map_Travel", location.DisplayName));
				}
				else
				{
					warpHint.Visible = false;
				}
			}
		}

		RenderTarget2D mapLayer, uiLayer;

		void DrawToTargets()
		{
			#region ui layer
			if (uiLayer == null) { uiLayer = new RenderTarget2D(Renderer.StaticGraphicsDevice, Renderer.Instance.uiTarget.Width, Renderer.Instance.uiTarget.Height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents); }

			Renderer.StaticGraphicsDevice.SetRenderTarget(uiLayer);
			Renderer.StaticGraphicsDevice.Clear(Color.Transparent);
			Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);

			Vector2 boxTarget = CurrentLocation.BoxPosition.Location.ToVector2();
			// Box position and size close 30% of the gap each update; the click inflation decays
			// 40%, so 8 becomes 4.8, then 2.88.
			boxPos += (boxTarget - boxPos) * 0.3f;
			boxSize += (CurrentLocation.BoxPosition.Size.ToVector2() - boxSize) * 0.3f;
			boxInflate += -boxInflate * 0.4f;

			if (snapBoxPosition)
			{
				boxPos = boxTarget;
				snapBoxPosition = false;
			}

			// The box is worked out at half scale, adding half of MapPosition, then doubled by
			// cursorScale when the corners are drawn.
			Vector2 boxPosition = boxPos + MapPosition / 2 - new Vector2(boxInflate);
			Vector2 cursorBoxSize = this.boxSize + new Vector2(boxInflate * 2);
			Vector2 cursorScale = Vector2.One * 2;

			int boxFrames = Root.Frames;
			Vector2 cursorOrigin = cursorFrame.SourceSize.ToVector2() / 2;
			Color cursorColor = Color.White;

			// corners
			// top left
			cursorFrame.Draw((boxPosition + new Vector2(3, 3)) * cursorScale + UIFeature_Cursor.Bounce(UIFeature_Cursor.BounceDirections.TopLeft, boxFrames).ToVector2(),
				Renderer.StaticSpriteBatch, cursorColor, 0, cursorOrigin, cursorScale, SpriteEffects.None);

			// top right
			cursorFrame.Draw((boxPosition + new Vector2(cursorBoxSize.X - 3, 3)) * cursorScale + UIFeature_Cursor.Bounce(UIFeature_Cursor.BounceDirections.TopRight, boxFrames).ToVector2(),
				Renderer.StaticSpriteBatch, cursorColor, 0, cursorOrigin, cursorScale, SpriteEffects.FlipHorizontally);

			// bottom left
			cursorFrame.Draw((boxPosition + new Vector2(3, cursorBoxSize.Y - 3)) * cursorScale + UIFeature_Cursor.Bounce(UIFeature_Cursor.BounceDirections.BottomLeft, boxFrames).ToVector2(),
				Renderer.StaticSpriteBatch, cursorColor, 0, cursorOrigin, cursorScale, SpriteEffects.FlipVertically);

			// bottom right
			cursorFrame.Draw((boxPosition + new Vector2(cursorBoxSize.X - 3, cursorBoxSize.Y - 3)) * cursorScale + UIFeature_Cursor.Bounce(UIFeature_Cursor.BounceDirections.BottomRight, boxFrames).ToVector2(),
				Renderer.StaticSpriteBatch, cursorColor, 0, cursorOrigin, cursorScale, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically);

			Root.DrawRoot(UIElementBase.DrawModes.SpriteSheet);
			Root.DrawRoot(UIElementBase.DrawModes.Label);
			UILabel.RenderQueuedText(game, UILabel.TextLayer.UI, true, Root.DrawColor());

			Renderer.StaticSpriteBatch.End();
			#endregion

			#region map layer
			if (mapLayer == null) { mapLayer = new RenderTarget2D(Renderer.StaticGraphicsDevice, 1280, 720); }

			Renderer.StaticGraphicsDevice.SetRenderTarget(mapLayer);
			Renderer.StaticGraphicsDevice.Clear(Color.Transparent);
			Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, null,
				Math.Abs(zoom - targetZoom) > 0.001f ? SamplerState.LinearClamp : SamplerState.PointClamp, null, null);

			Renderer.StaticSpriteBatch.Draw(renderedMap, position + Root.AnimateOffset, null, Color.White, 0,
				renderedMap.Bounds.Size.ToVector2() / 2, zoom, SpriteEffects.None, 0f);

			Renderer.StaticSpriteBatch.End();
			#endregion
		}

		protected override void HDDrawUnique()
		{
			// use point sampling when the screen is an exact multiple and the map is zoomed
			if (Renderer.ScreenSize.X % 640 == 0 && zoom > 1f)
			{
				Renderer.StaticSpriteBatch.End();
				Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);
			}

			if (mapLayer != null)
			{
				// Both layers are stretched over the same screen rectangle, map first and UI on
				// top.
				Renderer.StaticSpriteBatch.Draw(mapLayer,
					new Rectangle(Renderer.ScreenOffset.X, Renderer.ScreenOffset.Y, Renderer.ScreenSize.X, Renderer.ScreenSize.Y),
					Color.White);
			}

			if (uiLayer != null)
			{
				if (Renderer.ScreenSize.X % 640 == 0)
				{
					Renderer.StaticSpriteBatch.End();
					Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);
				}

				Renderer.StaticSpriteBatch.Draw(uiLayer,
					new Rectangle(Renderer.ScreenOffset.X, Renderer.ScreenOffset.Y, Renderer.ScreenSize.X, Renderer.ScreenSize.Y),
					Color.White);
			}
		}
	}
}
