/*
 * Keeps a coarse fog-of-war grid for one level on the world map, in which each cell covers a 2×2
 * block of tiles, and draws it and the level's ground layer as maps. MapNode's constructor sizes
 * that grid from the overview's map of the same name. CheckForUncover marks cells seen as the
 * player moves, and SetupCollisionBorder marks still-unseen cells as collision or water; both read
 * the loaded level, so they belong to the node whose level is current. Draw renders the grid only
 * for that node, while DrawLocalMap scales ground tiles to the render area and leaves the scale
 * and player location in static fields shared by all nodes. The same file holds the base for modal
 * screens with its help toggle and yes/no box, a dismissible message, and the dialogue screen
 * built on that base.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
	public partial class MapNode
	{
		/// <summary>
		/// Set 16 pixels square at the constructor's point; DrawHighlight halves its location but
		/// keeps this size.
		/// </summary>
		public Rectangle position;
		public string Name;
		/// <summary>
		/// Tiles per sector side: a cell covers SECTOR_SIZE × SECTOR_SIZE tiles, and Draw shows
		/// each cell DRAW_SECTOR_SIZE pixels wide.
		/// </summary>
		private static int SECTOR_SIZE = 2;
		private static int DRAW_SECTOR_SIZE = 8;
		/// <summary>
		/// Cell values in UncoveredSectors. Only SECTOR_UNSEEN cells are ever rewritten: by
		/// CheckForUncover to seen, or by SetupCollisionBorder to collision or water.
		/// </summary>
		private const int SECTOR_UNSEEN = 0;
		private const int SECTOR_SEEN = 1;
		private const int SECTOR_COLLISION = -1;
		private const int SECTOR_WATER = -2;
		private Color CoveredColor = new Color(60, 48, 30);
		private Color UncoveredColor = new Color(213, 200, 143);
		private Color CollisionColor = new Color(232, 40, 43);
		/// <summary>
		/// Indexed [x, y] in sectors, unlike the level grid's [y, x]. It stays null unless the
		/// constructor finds an overview and a selectable map with this node's name.
		/// </summary>
		private int[,] UncoveredSectors;
		public List<MapNode> Links = new List<MapNode>();
		public bool UpdatedCollision;

		/// <summary>
		/// The UniqueID of the node's level, and whether the player has been there and has its
		/// map.
		/// </summary>
		public int MapID = -1;
		public bool Visited;
		public bool HasMap;

		/// <summary>
		/// Set by DrawLocalMap for the level the player is on: where the player was, whether that
		/// is inside the level's cloud boundary, and the scale the map was drawn at (0 before it
		/// has been drawn).
		/// </summary>
		public static Vector2 lastKnownPlayerLocation;
		public static bool insideCloudBoundary;
		public static float RenderTargetScale;

		public MapNode()
		{
		}

		public MapNode(Point point, string name)
		{
			position = new Rectangle(point, new Point(16));
			Name = name;
			// Without an overview the node keeps MapID -1 and has no sector grid.
			if (GameStatePlayGame.Overview != null)
			{
				MapID = GameStatePlayGame.Overview.GetLevelIndexOf(name);
				OverviewMap map = GameStatePlayGame.Overview.GetSelectableMap(Name);
				if (map != null)
				{
					// Integer division drops a trailing odd row or column: a 41×30 tile map gives
					// a 20×15 sector grid.
					UncoveredSectors = new int[map.MapWidth / SECTOR_SIZE, map.MapHeight / SECTOR_SIZE];
					for (int x = 0; x<UncoveredSectors.GetLength(0); x++)
					{
						for (int y = 0; y< UncoveredSectors.GetLength(1); y++)
						{
							// A new int array already holds 0, which is SECTOR_UNSEEN, so this
							// loop only matters if that constant changes.
							UncoveredSectors[x, y] = SECTOR_UNSEEN;
						}
					}
				}
			}
			
		}

		/// <summary>
		/// Draws the grid on parchment only when this node's level is the loaded one. The close
		/// hint in the bottom-right corner is drawn either way.
		/// </summary>
		internal void Draw(BaseGame game)
		{
			if (IsCurrentMap())
			{
				game.DrawBackgroundTexture(GameStatePlayGame.PARCHMENT_TEXTURE, BaseGame.GameWindowRect, Color.White);
				int x_offset = 180;
				int y_offset = 80;
				Rectangle sectorRect = new Rectangle(0,0,DRAW_SECTOR_SIZE,DRAW_SECTOR_SIZE);
				for (int x = 0; x < UncoveredSectors.GetLength(0); x++)
				{
					for (int y = 0; y < UncoveredSectors.GetLength(1); y++)
					{
						// Cells are laid out from (180, 80) at 8 pixels each. Any value other than
						// collision, seen or water is drawn covered.
						sectorRect.X = x_offset + x * sectorRect.Width;
						sectorRect.Y = y_offset + y * sectorRect.Height;

						Color sectorColor = CoveredColor;
						if (UncoveredSectors[x, y] == SECTOR_COLLISION)
						{
							sectorColor = CollisionColor;
						}
						else if (UncoveredSectors[x, y] == SECTOR_SEEN)
						{
							sectorColor = UncoveredColor;
						}
						else if (UncoveredSectors[x, y] == SECTOR_WATER)
						{
							sectorColor = GameStatePlayGame.DARK_WATER_COLOR;
						}
						else{
							sectorColor = CoveredColor;
						}
						game.DrawColoredRectangle(sectorRect, sectorColor);
					}
				}
				// The 4-pixel outline frames the whole grid, grid width × 8 by grid height × 8
				// pixels.
				game.DrawRectOutline(Color.Black, new Rectangle(x_offset, y_offset, UncoveredSectors.GetLength(0)*DRAW_SECTOR_SIZE, UncoveredSectors.GetLength(1)*DRAW_SECTOR_SIZE), 4f);
				//Player pos
				sectorRect.X = (int)(x_offset + (int)((GameStatePlayGame.player.MovementComp.Location.X / GameStatePlayGame.currentMap.actualTileSize) / (float)SECTOR_SIZE * DRAW_SECTOR_SIZE));
				// Both coordinates turn the player's top-left pixel into tiles, then sectors, then
				// grid pixels. For example, Y 320 with 32-pixel tiles is tile 10 and sector 5,
				// which is 40 pixels down, so the 4-pixel dot sits at y 120.
				sectorRect.Y = (int)(y_offset + (int)((GameStatePlayGame.player.MovementComp.Location.Y / GameStatePlayGame.currentMap.actualTileSize) / (float)SECTOR_SIZE * DRAW_SECTOR_SIZE));
				sectorRect.Size = new Point(4);
				game.DrawColoredRectangle(sectorRect, Color.Green);

				game.DrawOutlinedString(Name, new Vector2(300, 10), Color.Gold, Color.Black, GlobalFonts.HeadingsFont);
			}
			// The hint text follows the last input device, unless the mouse override is set.
			game.DrawOutlinedString((BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride ?"B to Close":"RMB to Close"), new Vector2(BaseGame.PixelWindowRect.Width - 130, BaseGame.PixelWindowRect.Height-25), Color.Black, Color.White);
		}

		/// <summary>
		/// Where a world position falls on the map drawn with that scale and offset.
		/// </summary>
		internal Vector2 PositionToMapTexturePosition(Vector2 worldPosition, ScaleAndOffset sao)
		{
			// Scale 0.25 and offset (280, 0) put world point (400, 800) at (380, 200).
			return sao.Offset + worldPosition * sao.Scale;
		}

		/// <summary>
		/// Draws the level's ground layer shrunk to fit the screen, fading in with lerpIn, and
		/// records where the player is on it. The labels the filter picks are drawn by the caller.
		/// </summary>
		internal ScaleAndOffset DrawLocalMap(BaseGame game, TopDownMap map, bool trackPlayer, LocalMapFilter filter, float lerpIn)
		{
			Rectangle area = Renderer.RenderRectangle;
			ScaleAndOffset sao = new ScaleAndOffset();
			// Fits the whole map inside the area and centres it. Area 1280×720 with a 2560×2560
			// map gives scale min(0.5, 0.28125) = 0.28125, a 720×720 image, and offset (640, 360)
			// − (360, 360) = (280, 0).
			sao.Scale = Math.Min(area.Width / (float)map.PixelWidth, area.Height / (float)map.PixelHeight);
			sao.Offset = area.Center.ToVector2() - new Vector2(map.PixelWidth, map.PixelHeight) * sao.Scale / 2;
			// Rounded up so corners truncated to whole pixels don't leave gaps between
			// neighbouring tiles.
			int tileSize = (int)Math.Ceiling(map.actualTileSize * sao.Scale);
			// lerpIn outside 0–1 is clamped, so the fade never overshoots full brightness or goes
			// below invisible.
			Color tint = Color.White * MathHelper.Clamp(lerpIn, 0, 1);
			for (int y = 0; y < map.MapHeight; y++)
			{
				for (int x = 0; x < map.MapWidth; x++)
				{
					// Reads only layer 0 of grid[y, x, layer] and skips cells whose tileID is
					// negative.
					if (map.grid[y, x, 0].tileID >= 0)
					{
						Vector2 corner = PositionToMapTexturePosition(new Vector2(x * map.actualTileSize, y * map.actualTileSize), sao);
						game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(map.grid[y, x, 0].tileID), new Rectangle(corner.ToPoint(), new Point(tileSize)), tint);
					}
				}
			}

			// Stored on every call, so it holds the scale of whichever map was drawn last, whether
			// or not it is the current level.
			RenderTargetScale = sao.Scale;
			// Player data is refreshed only when tracking is requested and this map is the loaded
			// level; otherwise the last values stay.
			if (trackPlayer && GameStatePlayGame.player != null && GameStatePlayGame.currentMap == map)
			{
				lastKnownPlayerLocation = GameStatePlayGame.player.MovementComp.Location.Center.ToVector2();
				// A level with no cloud boundary counts as inside.
				insideCloudBoundary = map.CloudBoundary == null || map.CloudBoundary.PointInside(lastKnownPlayerLocation, false);
			}
			return sao;
		}

		/// <summary>
		/// Draws the node on the world map, in the highlight colour while the mouse is over it,
		/// and tells whether it is.
		/// </summary>
		internal bool DrawHighlight(BaseGame game, Point worldMapOffset, OverviewMapSelector overview, Color highlight, Color normal)
		{
			// Hit-testing uses the same halved-location rectangle that is outlined, so the
			// highlight matches what the mouse is over.
			Rectangle node = new Rectangle(worldMapOffset + position.Location / new Point(2), position.Size);
			bool mouseOver = node.Contains(BaseGame.mouseInput.MousePosition.Location);
			game.DrawRectOutline(mouseOver ? highlight : normal, node, 2);
			return mouseOver;
		}

		public bool IsCurrentMap()
		{
			// Reads GameStatePlayGame.currentMap, so a level must be loaded. The match is by name
			// only.
			return Name == GameStatePlayGame.currentMap.MapName;
		}

		internal void CheckForUncover(Point center)
		{
			// Pixels become tiles and then sectors, by integer division per axis: centre (100, 70)
			// with 32-pixel tiles is tile (3, 2), which is sector (1, 1).
			Point sector = center / new Point(GameStatePlayGame.currentMap.actualTileSize) / new Point(SECTOR_SIZE);
			// Coordinates past the grid's far edge are ignored. Only unseen cells change, so
			// collision and water marks stay.
			if (sector.X < UncoveredSectors.GetLength(0) && sector.Y < UncoveredSectors.GetLength(1) && UncoveredSectors[sector.X, sector.Y] == SECTOR_UNSEEN)
			{
				UncoveredSectors[sector.X, sector.Y] = SECTOR_SEEN;
			}
		}

		/// <summary>
		/// Samples the loaded level, so it is meant for the node whose level is current.
		/// UpdatedCollision records that it has run.
		/// </summary>
		internal void SetupCollisionBorder()
		{
			for (int x = 0; x < UncoveredSectors.GetLength(0); x++)
			{
				for (int y = 0; y < UncoveredSectors.GetLength(1); y++)
				{
					if (UncoveredSectors[x, y] == SECTOR_UNSEEN)
					{
						// Each sector is tested at the corner pixel of its top-left tile,
						// collision first. Water is checked only where there is no collision, and
						// seen cells are left alone.
						UncoveredSectors[x, y] = GameStatePlayGame.currentMap.DoesPositionHaveCollision(new Point(x * GameStatePlayGame.currentMap.actualTileSize * SECTOR_SIZE, y * GameStatePlayGame.currentMap.actualTileSize * SECTOR_SIZE), 0) ? SECTOR_COLLISION : SECTOR_UNSEEN;
						if (UncoveredSectors[x, y] == SECTOR_UNSEEN)
						{
							UncoveredSectors[x, y] = GameStatePlayGame.currentMap.IsInWater( new Point(x * GameStatePlayGame.currentMap.actualTileSize * SECTOR_SIZE, y * GameStatePlayGame.currentMap.actualTileSize * SECTOR_SIZE)) ? SECTOR_WATER : SECTOR_UNSEEN;
						}
					}
				}
			}
			UpdatedCollision = true;
		}
	}

	/// <summary>
	/// A message dismissed by E, pad A or pad B. Cleanup clears Finished so the message can be
	/// shown again.
	/// </summary>
	public class UI_OnscreenMessage
	{

		public bool Finished;

		public void Update()
		{
			if (BaseGame.WasKeyPressed(Keys.E, false) || BaseGame.WasButtonPressed(Buttons.A) || BaseGame.WasButtonPressed(Buttons.B))
			{
				Finished = true;
			}
		}

		internal void Cleanup()
		{
			Finished = false;
		}
	}

	/// <summary>
	/// Base for modal screens tied to a player. Derived screens supply Update, Draw and
	/// ResolutionChange, and build them from the shared help, confirm and input helpers here.
	/// </summary>
	public abstract class UI_ScreenBase
	{
		/// <summary>The build version shown on the menus and recorded in saves and bug reports.</summary>
		public const string VERSION_NUMBER = "1.0.0";

		protected PlayerEntity _parent;
		public bool Finished;
		protected bool buttonDownOnUI = false;
		/// <summary>Whether the player's action slots stay in use while the screen is open.</summary>
		public bool UsesButtonSlots = true;

		internal abstract void Update();

		internal abstract void ResolutionChange();

		internal abstract void Draw(BaseGame game);

		/// <summary>
		/// ResolutionChange is virtual and runs here, before the derived constructor body. An
		/// override therefore sees only derived fields that have initialisers.
		/// </summary>
		public UI_ScreenBase(PlayerEntity parent)
		{
			_parent = parent;
			ResolutionChange();
		}

		/// <summary>
		/// Puts the screen back to its closed state: blur off, not finished, no pending press, no
		/// open confirmation.
		/// </summary>
		public virtual void Cleanup()
		{
			BaseGame.EnableBlur = false;
			Finished = false;
			buttonDownOnUI = false;
			confirmState = ConfirmState.INACTIVE;
		}

		/// <summary>
		/// Prepares the screen each time it opens; false means there is nothing to show, and
		/// ErrorTitle and ErrorMessage say why.
		/// </summary>
		public virtual bool InitForUse()
		{
			// The help key is fetched again each time the screen opens, and the help starts
			// hidden.
			helpTextKey = InitHelp();
			showingHelp = false;
			return true;
		}

		public virtual string ErrorTitle
		{
			get { return "Unavailable"; }
		}

		public virtual string ErrorMessage
		{
			get { return "There is nothing here to use"; }
		}

		/// <summary>
		/// The mode the player goes back to when the screen closes.
		/// </summary>
		public virtual PlayerMode GetModeToReturnTo()
		{
			return PlayerMode.FreeMove;
		}

		/// <summary>
		/// Whether the player keeps animating while the screen is open.
		/// </summary>
		public virtual bool ShouldPlayerAnimate()
		{
			return false;
		}

		internal virtual void DebugAdd()
		{
		}

		internal virtual void DebugSub()
		{
		}

		#region Help
		/// <summary>Text group shown as the screen's help; null for a screen without help.</summary>
		protected string helpTextKey;
		private bool showingHelp;

		/// <summary>
		/// The help text group for the screen, read by InitForUse.
		/// </summary>
		protected virtual string InitHelp()
		{
			return null;
		}

		/// <summary>
		/// The help key toggles the help text; while it is shown the screen skips its own input.
		/// </summary>
		protected bool IsOnHelpScreen()
		{
			// Each press of the help mapping flips the help on or off. With no help key, presses
			// are ignored and this stays false.
			if (helpTextKey != null && GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP))
			{
				showingHelp = !showingHelp;
			}
			return showingHelp;
		}

		protected void DrawHelp(BaseGame game)
		{
			if (showingHelp && helpTextKey != null)
			{
				UI_Helpers.DrawWordsInBox(game, TextManager.GiveMeTextFromSingleLineGroup(helpTextKey), UIPositionManager.Ledger_TipRect.OnScreenRect, TextStyleEnum.MEDIUM_LINE_WRAP, GameStatePlayGame.SimpleTileBoxSource);
			}
		}
		#endregion

		#region Confirm Use / Discard
		public enum ConfirmState
		{
			INACTIVE,
			ACTIVE_USE,
			ACTIVE_DISCARD,
		}
		/// <summary>
		/// Which confirmation is open, if any; it picks between the "Use" and "Discard" wording.
		/// </summary>
		protected ConfirmState confirmState = ConfirmState.INACTIVE;
		/// <summary>
		/// Set by DrawConfirm, so mouse clicks in ConfirmUpdate are tested against the boxes from
		/// the latest draw.
		/// </summary>
		protected bool inYesBox, inNoBox;

		/// <summary>
		/// Returns true whenever a confirmation is open, so the caller can skip its own input that
		/// frame. Back, Escape, B, N or a click on No closes it; A, Y or a click on Yes calls
		/// ConfirmAccept and then closes it.
		/// </summary>
		protected bool ConfirmUpdate()
		{
			if (confirmState != ConfirmState.INACTIVE)
			{
				if (BaseGame.WasButtonPressed(Buttons.Back) || BaseGame.WasKeyPressed(Keys.Escape, false) ||
					BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.N, false) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && inNoBox))
				{
					SoundManager.PlaySound("UITick");
					confirmState = ConfirmState.INACTIVE;
				}

				if (BaseGame.WasButtonPressed(Buttons.A) || BaseGame.WasKeyPressed(Keys.Y, false) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && inYesBox))
				{
					SoundManager.PlaySound("UITick");
					ConfirmAccept();
					confirmState = ConfirmState.INACTIVE;
				}
				return true;
			}
			return false;
		}

		protected virtual void ConfirmAccept()
		{
		}

		/// <summary>
		/// Gives "Use the item?" or "Discard the item?".
		/// </summary>
		protected virtual string GetTextForConfirm()
		{
			return (confirmState == ConfirmState.ACTIVE_DISCARD ? "Discard" : "Use") + " the item?";
		}

		protected void DrawConfirm(BaseGame game)
		{
			if (confirmState != ConfirmState.INACTIVE)
			{
				// For a 1280×720 window the box is x 193, y 290, 892 wide and 180 tall.
				Rectangle confirmBoxRect = new Rectangle(BaseGame.GameWindowWidth / 6 - 20, BaseGame.GameWindowHeight / 3 + 50, BaseGame.GameWindowWidth / 3 * 2 + 40, BaseGame.GameWindowHeight / 4);
				game.DrawColoredRectangle(confirmBoxRect, Color.Black * 0.8f);
				game.DrawStyledString(GetTextForConfirm(), new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2), TextStyleEnum.EMPHASIS | TextStyleEnum.ORANGE_TEXT, TextAlignment.CENTRE_MIDDLE, GlobalFonts.HeadingsFont);

				// Each hint reports whether the mouse is over it; those results feed the click
				// tests in ConfirmUpdate.
				inYesBox = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Screen_ConfirmYes, "Y", Buttons.A);
				inNoBox = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Screen_ConfirmNo, "N", Buttons.B);
			}
		}
		#endregion

		/// <summary>
		/// The cancel mapping (the key or button the screens show as their close hint) or the
		/// pad's Back button went down this frame.
		/// </summary>
		protected bool IsExitKeyPressed()
		{
			return GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_CANCEL) || BaseGame.WasButtonPressed(Buttons.Back);
		}

		/// <summary>
		/// Latches buttonDownOnUI once one of these keys, buttons or the right mouse button goes
		/// down while the screen is open. UI_Talking only accepts its close keys after that.
		/// </summary>
		protected void CommonUpdate()
		{
			if (BaseGame.IsButtonJustDown(Buttons.A)
				||
				BaseGame.IsKeyJustDown(Keys.A)
				||
				BaseGame.IsKeyJustDown(Keys.E)
				||
				BaseGame.IsButtonJustDown(Buttons.B)
				||
				BaseGame.IsKeyJustDown(Keys.B)
				||
				BaseGame.mouseInput.MouseRightButtonJustPressed
				)
			{
				buttonDownOnUI = true;
			}
		}
	}

	/// <summary>
	/// Dialogue screen for a scripted sim, framed by black bars. Setup must run before Draw, which
	/// reads the sim's name and dialogue.
	/// </summary>
	public class UI_Talking : UI_ScreenBase
	{
		int giftIdx;
		private int MaxGift = 9;
		private int CUTSCENE_BAR_MAX = 70;
		private bool Note;
		private bool Event;
		private ScriptSimBase simInteract;
		private int CutsceneBarHeight;

		public UI_Talking(PlayerEntity parent)
			: base(parent)
		{
		}

		public void UpdateLineStatus()
		{
			Note = false;
			Event = false;
		}

		internal override void Update()
		{
			CommonUpdate();
			if (Note && BaseGame.WasKeyPressed(Keys.I, false))
			{
				Note = false;
				_parent.AddNote();
			}
			if (Event && BaseGame.WasKeyPressed(Keys.I, false))
			{
				Event = false;
				_parent.AddEvent();
			}

			// Close keys only count after CommonUpdate has seen a fresh press on this screen.
			if (buttonDownOnUI)
			{
				if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.E, false)
					||
					BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Enter, false)
					||
					BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.A)
					||
					BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.A, false)
					||
					BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.B, false)
					||
					BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.B)
					||
					BaseGame.mouseInput.mouseRightClickedOnScreen
					)
				{
					SoundManager.PlaySound("UITick");
					Finished = true;
				}
			}
			// The bars grow 4 pixels per update and are clamped at 70: the 18th update would reach
			// 72 and is set to 70.
			if (CutsceneBarHeight < CUTSCENE_BAR_MAX)
			{
				CutsceneBarHeight += 4;
				if (CutsceneBarHeight > CUTSCENE_BAR_MAX)
				{
					CutsceneBarHeight = CUTSCENE_BAR_MAX;
				}
			}
		}

		internal override void Draw(BaseGame game)
		{
			if (CutsceneBarHeight > 0)
			{
				game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, CutsceneBarHeight), Color.Black);
				game.DrawColoredRectangle(new Rectangle(0, BaseGame.GameWindowHeight - CutsceneBarHeight, BaseGame.GameWindowWidth, CutsceneBarHeight), Color.Black);
			}
			// The 200-pixel text box sits 50 pixels above the lower bar: with a 720 window and
			// full bars it spans y 400–600 and the bar starts at 650.
			int bufferY = BaseGame.GameWindowHeight - CutsceneBarHeight - 250;
			Rectangle textRect = new Microsoft.Xna.Framework.Rectangle(80, bufferY, BaseGame.GameWindowWidth - 160, 200);
			game.DrawColoredRectangle(textRect, (Note || Event? Color.Blue: Color.Black)*0.8f);
			game.DrawRectOutline(Color.White * 0.9f, textRect, 1);
			game.DrawString(simInteract.Name, new Vector2(110, bufferY + 10), Color.YellowGreen, GlobalFonts.HeadingsFont);
			game.DrawWrappedString(simInteract.GetInteractDialogue(), new Vector2(105, bufferY + 45), Color.White, BaseGame.GameWindowWidth - 210);
			
			game.DrawOutlinedString(BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride ? "A to Close" : "RMB to Close", new Vector2(textRect.Right - 100, textRect.Bottom), Color.White, Color.Black);

		}

		internal void Setup(ScriptSimBase simInteract)
		{
			// Restarts the bar animation and has the sim prepare its text before Draw asks for its
			// dialogue.
			CutsceneBarHeight = 0;
			this.simInteract = simInteract;
			simInteract.SetText();
			
			UpdateLineStatus();
		}

		internal override void ResolutionChange()
		{
			
		}
	}

}
