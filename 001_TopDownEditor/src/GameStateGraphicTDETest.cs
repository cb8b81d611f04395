/*
 * Hosts a set of visual and editor test scenes that are switched at runtime, with one scene active
 * at a time. The constructor loads world data, builds a player, map, shop stock, sample characters
 * and UI objects, and then calls SetupControlsForTest for the starting scene. Each frame, Update
 * steps the active scene and handles F3/F4 switching and exit. DrawSceneToLight draws the scene's
 * world-space content and DrawOverlay draws its screen-space content. Most of the shared state is
 * static data on GameStatePlayGame and BaseGame, which this state fills in and clears on exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
namespace TopDownEditor;

public class GameStateGraphicTDETest : GameStateBase
{
	/// <summary>
	/// Scenes in the order F3/F4 steps through them. MAX only marks the count; Update clamps the
	/// upper step at 23 (AvoidanceTest), so MAX is never selected. A new scene inserted before MAX
	/// also needs that clamp raised.
	/// </summary>
	private enum GraphicTest
	{
		TimelineRow,
		TimelineView,
		Minigame,
		Wheel,
		Box,
		TintTests,
		Particles,
		ProjectileTest,
		Easing,
		AnimHitbox,
		Rating,
		RotatedSprite,
		Widget2D,
		Transition,
		FontTest,
		CoinTest,
		ChatBoxPop,
		TableTest,
		EditorMode,
		TextEditor,
		TextDrawer,
		PartialDraw,
		RidingAnimTest,
		AvoidanceTest,
		MAX
	}

	/// <summary>
	/// Starts on EditorMode. The constructor's final SetupControlsForTest call creates editorMode
	/// before the first Update, which dereferences it without a null check.
	/// </summary>
	private GameStateGraphicTDETest.GraphicTest currentTest = GameStateGraphicTDETest.GraphicTest.EditorMode;

	/// <summary>
	/// Created only when TextDrawer is set up, and read only while TextDrawer is active, so it is
	/// never null when used.
	/// </summary>
	private List<UILabel> labels;

	private UI_TileBox boxTest;

	private FloatVariable transitionVar = new FloatVariable(0f, 0f, 1f, 0.01f, 2, "{0}");

	private RatingScreen ratings;

	private GUIControlSlider TransitionSlider;

	private GUIControlColor colorPicker;

	/// <summary>
	/// Five circles at random positions with x in 200..599 and y in 100..499, drawn only by the
	/// Minigame scene.
	/// </summary>
	private List<MinigameCircle> minigamecircle = new List<MinigameCircle>();
		
	private GameStatePlayGame playGame;

	private GUIControlDropdown testModeChoice;

	private ParticleEngine pengine = new ParticleEngine();

	private AnimationHitBoxEditor ahbe;

	private int timelineRowTime;

	private TimelineView view;

	private RotatedSprite newWeaponPosition;

	private Editor_TableBase testTable;

	private EasingGraph easingCool = new EasingGraph(true);

	private EasingGraph easingHot = new EasingGraph(false);

	private ToolUpgrade tool = new ToolUpgrade(2, 0);

	private TimelineRow row = new TimelineRow(TimelineRowType.TEXT_PROMPT);

	private List<PickupableObject> testList = new List<PickupableObject>();

	private List<CoinDrop> coins = new List<CoinDrop>();

	private GUI2DControlWidget widget = new GUI2DControlWidget(new Rectangle(new Point(200), new Point(16)));

	private List<ScriptSimBase> avoidanceObjects = new List<ScriptSimBase>();

	/// <summary>
	/// Sim currently being dragged in AvoidanceTest. It is null when nothing is held.
	/// </summary>
	private ScriptSimBase pickedUp;

	/// <summary>
	/// Offset from the mouse to the dragged sim's top-left corner, recorded on pick-up so the sim
	/// keeps its grip point instead of snapping its corner to the cursor.
	/// </summary>
	private Point startOffset;

	private Vector2 DirectionCenter = new Vector2(700f, 200f);

	private List<PlayerEntity> players = new List<PlayerEntity>();

	/// <summary>
	/// Countdown for RidingAnimTest. Animations advance only when it reaches zero, after which it
	/// resets to 5.
	/// </summary>
	private int ridingupdatetick;

	private EditorMode editorMode;

	/// <summary>
	/// Created fresh each time the TextEditor scene is set up.
	/// </summary>
	private EditorMode TextEditor;

	/// <summary>
	/// Frame counter for ChatBoxPop. It is advanced in the draw pass and wraps after passing
	/// bounceDuration.
	/// </summary>
	private int bounceTime;

	/// <summary>
	/// The ChatBoxPop draw overwrites this with 250 every frame, so the initial 100 is never used
	/// for the animation.
	/// </summary>
	private int bounceDuration = 100;

	private List<Projectile2D> projectiles = new List<Projectile2D>();

	public GameStateGraphicTDETest()
	{
		// The dropdown options come from GetTypes, so they are the first ten AnimalType names and
		// not the GraphicTest values.
		testModeChoice = new GUIControlDropdown(new Rectangle(200, 20, 200, 40), "Test Mode", GetTypes());

		// The resolution is set before the slider below is built, because the slider reads
		// GameWindowWidth to sit 300 px from the right edge.
		Program.ActiveGame.SetResolution(ResolutionPresets.Window1920x1080);
		TransitionSlider = new GUIControlSlider(new Rectangle(BaseGame.GameWindowWidth - 300, 200, 180, 35), 20, "Transition", transitionVar);
		// TransitionChanged copies the slider's variable into BaseGame whenever the slider moves.
		TransitionSlider.ValueChanged += TransitionChanged;

		colorPicker = new GUIControlColor(new Rectangle(100, 100, 200, 100), "Tint", Color.White);

		for (int i = 0; i < 5; i++)
		{
			minigamecircle.Add(new MinigameCircle(BaseGame.randgenerator.Next(200, 600), BaseGame.randgenerator.Next(100, 500)));
		}
		
		// The same world overview is loaded into both static slots. Game data and the prefab
		// manager link are set up before GameStatePlayGame is constructed, so the new instance
		// finds them already populated.
		GameStateGameModeEditor.currentOverview = OverviewMapSelector.LoadMapOverview("World");
		GameStatePlayGame.Overview = OverviewMapSelector.LoadMapOverview("World");
		GameStatePlayGame.LoadData(GameStatePlayGame.GamePrefabManager, GameStatePlayGame.Overview, this);
		PrefabObject.ManagerToLinkTo = GameStatePlayGame.GamePrefabManager;
		playGame = new GameStatePlayGame();
		
		// The player and current map are static, so every scene and the later Initialise call
		// share them. ExitGraphicTest clears currentMap again.
		GameStatePlayGame.player = new PlayerEntity(playGame);
		GameStatePlayGame.currentMap = new TopDownMap
		{
			MapName = "Candlewych Village"
		};
		GameStatePlayGame.currentMap.GenerateCollision();
		
		GameStatePlayGame.TestGiveAllLootToPlayer(true);
		
		playGame.AfterImagesLoaded();
		
		// Adds order and shelf stock to one shop using fixed item IDs and quantities, so the shop
		// has contents to show.
		Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Blacksmith, 2);
		shop.AddStock(Shop.StockType.Order, 245, 1);
		shop.AddStock(Shop.StockType.Order, 237, 2);
		shop.AddStock(Shop.StockType.Order, 245, 3);
		shop.AddStock(Shop.StockType.Order, 245, 4);
		shop.AddStock(Shop.StockType.Order, 237, 5);
		shop.AddStock(Shop.StockType.Order, 245, 1);
		shop.AddStock(Shop.StockType.Shelf, 245, 2);
		shop.AddStock(Shop.StockType.Shelf, 237, 3);
		shop.AddStock(Shop.StockType.Shelf, 245, 4);
		shop.AddStock(Shop.StockType.Shelf, 237, 5);

		testTable = new Editor_ItemTraits();

		// Both callbacks are empty, so frame changes reported by the view do nothing in this
		// state.
		view = new TimelineView(AdjustToFrame, LoopFrame);

		testList.Add(LootManager.FullItemLookup[0]);
		testList.Add(LootManager.FullItemLookup[1]);
		testList.Add(LootManager.FullItemLookup[2]);
		testList.Add(LootManager.FullItemLookup[3]);
		testList.Add(LootManager.FullItemLookup[4]);
		testList.Add(LootManager.FullItemLookup[5]);
		testList.Add(LootManager.FullItemLookup[6]);
		testList.Add(LootManager.FullItemLookup[7]);
		testList.Add(LootManager.FullItemLookup[8]);
		testList.Add(LootManager.FullItemLookup[9]);
		testList.Add(LootManager.FullItemLookup[10]);

		// Four permanent sims, looked up by fixed IDs, are placed at fixed screen points to act as
		// draggable objects in AvoidanceTest.
		avoidanceObjects.Add(SimManager.PermanentSimLookup[36]);
		avoidanceObjects.Add(SimManager.PermanentSimLookup[5]);
		avoidanceObjects.Add(SimManager.PermanentSimLookup[1]);
		avoidanceObjects.Add(SimManager.PermanentSimLookup[3]);

		SimManager.PermanentSimLookup[36].moveComp.SetPosition(new Point(300, 50), false);
		SimManager.PermanentSimLookup[5].moveComp.SetPosition(new Point(500, 250), false);
		SimManager.PermanentSimLookup[1].moveComp.SetPosition(new Point(200, 550), false);
		SimManager.PermanentSimLookup[3].moveComp.SetPosition(new Point(300, 450), false);
			
		// A 5 by 80 rectangle at the window centre. The zero origin below makes it rotate around
		// its top-left corner, which DrawOverlay aims at the mouse.
		newWeaponPosition = new RotatedSprite(new Rectangle(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2, 5, 80), 0f, 30386, BaseGame.allSprites);
		newWeaponPosition.Origin = Vector2.Zero;
			
		ahbe = new AnimationHitBoxEditor();
			
		ratings = new RatingScreen(new BlacksmithBalancing(), new FilledMould
		{
			OreID = 164,
			durability = 35
		}, LootManager.GetMasterItemEntryFromUID(245));
			
		// Initial rating values. The Rating scene re-rolls them when R is pressed.
		ratings.SetValues(35, 40, 30, 50, true);

		for (int j = 0; j < 20; j++)
		{
			// Twenty coins spaced 40 px apart starting at x = 40, with a random y in 40..339.
			// Unlike the R reset in Update, these are not passed to Reset.
			coins.Add(new CoinDrop
			{
				startPoint = new Point(40 * j + 40, 40 + BaseGame.randgenerator.Next(300))
			});
		}

		GameStateGameModeEditor.previewPlayer = new PlayerEntity(playGame);
		// Exactly four character IDs, indexed by the four-row loop below: two looked up by name,
		// then 117 and 118.
		List<int> idsToTest = new List<int>
		{
			CharacterManager.GetCharacterID("PlayerNewMale"),
			CharacterManager.GetCharacterID("PlayerNewFemale")
		};
		idsToTest.Add(117);
		idsToTest.Add(118);
		// Builds a 4 by 9 grid of 36 riders, one character per row. Because each row adds nine,
		// players.Count % 9 runs 0..8 within the row, giving x = 50, 190, …, 1170 and y = 50 + row
		// × 140. Facings cycle (0,1), (1,0), (0,−1), (−1,0) and end on (0,1).
		for (int y = 0; y < 4; y++)
		{
			CharacterInfo charinfo = CharacterManager.Characters[idsToTest[y]];
			int cutoffCount = 9;
			players.Add(SetupCharacter(charinfo, new Point(50 + players.Count % cutoffCount * 140, 50 + y * 140), new Vector2(0f, 1f)));
			players.Add(SetupCharacter(charinfo, new Point(50 + players.Count % cutoffCount * 140, 50 + y * 140), new Vector2(1f, 0f)));
			players.Add(SetupCharacter(charinfo, new Point(50 + players.Count % cutoffCount * 140, 50 + y * 140), new Vector2(0f, -1f)));
			players.Add(SetupCharacter(charinfo, new Point(50 + players.Count % cutoffCount * 140, 50 + y * 140), new Vector2(-1f, 0f)));
			players.Add(SetupCharacter(charinfo, new Point(50 + players.Count % cutoffCount * 140, 50 + y * 140), new Vector2(0f, 1f)));
			players.Add(SetupCharacter(charinfo, new Point(50 + players.Count % cutoffCount * 140, 50 + y * 140), new Vector2(1f, 0f)));
			players.Add(SetupCharacter(charinfo, new Point(50 + players.Count % cutoffCount * 140, 50 + y * 140), new Vector2(0f, -1f)));
			players.Add(SetupCharacter(charinfo, new Point(50 + players.Count % cutoffCount * 140, 50 + y * 140), new Vector2(-1f, 0f)));
			players.Add(SetupCharacter(charinfo, new Point(50 + players.Count % cutoffCount * 140, 50 + y * 140), new Vector2(0f, 1f)));
			// Only the ninth rider in each row (indices 8, 17, 26, 35) has its moved flag cleared.
			// RidingAnimTest repeats this for the same indices.
			players[players.Count - 1].MovementComp.ClearMovedThisFrame();
		}
		// Creates one pig per rider (36 in total), registers each as owned by the player, sets its
		// opinion to Love, gives it a random pig appearance, and seats the rider on it.
		for (int z = 0; z < players.Count; z++)
		{
			ScriptSim_Animal pig = SimManager.CreateSim("A Pig Name:TempPIG|0,0|None|0|-1|3|30|M|0", false) as ScriptSim_Animal;
			GameStatePlayGame.saveData.PlayerData.SetOwnedAnimal(pig);
			pig.Opinion.SetCurrentRating(FriendshipRating.Love);
			pig.AnimComp.SetAnimInfo(PigRacingEvent.GetRandomPig());
			players[z].SetupRiding(pig);
		}
		SetupControlsForTest();
	}

	/// <summary>
	/// Builds one preview rider. Position and facing are set first, then the character's animation
	/// info, then SetupBasedOnCharacterInfo, so that setup sees the new animation info.
	/// </summary>
	private PlayerEntity SetupCharacter(CharacterInfo charinfo, Point location, Vector2 facing)
	{
		PlayerEntity playerEntity = new PlayerEntity(playGame);
		playerEntity.MovementComp.SetPosition(location, true);
		playerEntity.MovementComp.FacingDirection = facing;
		playerEntity.animComponent.SetAnimInfo(charinfo);
		playerEntity.SetupBasedOnCharacterInfo();
		return playerEntity;
	}

	private void LoopFrame()
	{
	}

	private void AdjustToFrame(int time, int timepassed, CutsceneData data, bool ignorecamera)
	{
	}

	/// <summary>
	/// Runs at construction and after every F3/F4 step. It clears the previous scene's GUI controls
	/// and turns the transition effect off, so only the Transition scene leaves it on.
	/// </summary>
	private void SetupControlsForTest()
	{
		controls.Clear();
		BaseGame.EnableTransition = false;
		switch (currentTest)
		{
		case GameStateGraphicTDETest.GraphicTest.TextDrawer:
			labels = new List<UILabel>();
			// Three labels compare text rendering styles: a one-line label at a point, a
			// letter-by-letter paragraph wrapped at 320 px containing a colour tag, and a default
			// paragraph wrapped at 256 px with 5 in place of int.MaxValue.
			labels.Add(new UILabel(null, "Testing some pretty text.", new Point(32, 100), UILabel.TextHAlignments.LEFT, UILabel.TextVAlignments.CENTER_ONE_LINE, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.PLAYER_DIALOG_FORE, false, null, true));
			labels.Add(new UILabel(null, "Juggling her [color.special]religion[/color] and education, while also using rap as a vessel to heal and be heard, has allowed the emerging lyricist to stay true to her core beliefs while inspiring more young people to use rap to express their feelings. This text is just here to test the full stop!", new Rectangle(400, 100, 320, 0), UILabel.TextHAlignments.LEFT, UILabel.TextVAlignments.CENTER_ONE_LINE, int.MaxValue, UILabel.WriteStyles.LetterByLetter, TextStyleEnum.PLAYER_DIALOG_FORE));
			labels.Add(new UILabel(null, "Juggling her religion and education, while also using rap as a vessel to heal and be heard, has allowed the emerging lyricist to stay true to her core beliefs while inspiring more young people to use rap to express their feelings.", new Rectangle(800, 100, 256, 0), UILabel.TextHAlignments.LEFT, UILabel.TextVAlignments.CENTER_ONE_LINE, 5, UILabel.WriteStyles.Default, TextStyleEnum.PLAYER_DIALOG_FORE));
			break;
		case GameStateGraphicTDETest.GraphicTest.Easing:
			easingCool.Debug();
			easingHot.Debug();
			break;
		case GameStateGraphicTDETest.GraphicTest.AnimHitbox:
			// The hitbox editor adds its own controls to the list that was just cleared.
			ahbe.SetupDebug(controls);
			break;
		case GameStateGraphicTDETest.GraphicTest.Transition:
			controls.Add(TransitionSlider);
			BaseGame.EnableTransition = true;
			break;
		case GameStateGraphicTDETest.GraphicTest.EditorMode:
			// EditorMode switches to a borderless, non-fullscreen 1920×1080 window with
			// crop-overscan scaling. A new Editor_AI is built every time this scene is entered, so
			// its earlier state is discarded.
			Program.ActiveGame.SetResolution(ResolutionPresets.Window1920x1080, showBorder: false, useMinWindowSizeLimit: false, useFullscreen: false, ScalingModes.CropOverscan);
			editorMode = new Editor_AI(AIEditorMode.ScriptedEvents);
			break;
		case GameStateGraphicTDETest.GraphicTest.TextEditor:
			TextEditor = new TextEditor();
			break;
		// These scenes build everything they need in the constructor or Initialise, so they need
		// no per-switch setup.
		case GameStateGraphicTDETest.GraphicTest.Minigame:
		case GameStateGraphicTDETest.GraphicTest.Wheel:
		case GameStateGraphicTDETest.GraphicTest.Box:
		case GameStateGraphicTDETest.GraphicTest.TintTests:
		case GameStateGraphicTDETest.GraphicTest.Particles:
		case GameStateGraphicTDETest.GraphicTest.ProjectileTest:
		case GameStateGraphicTDETest.GraphicTest.Rating:
		case GameStateGraphicTDETest.GraphicTest.RotatedSprite:
		case GameStateGraphicTDETest.GraphicTest.Widget2D:
		case GameStateGraphicTDETest.GraphicTest.FontTest:
		case GameStateGraphicTDETest.GraphicTest.CoinTest:
		case GameStateGraphicTDETest.GraphicTest.ChatBoxPop:
		case GameStateGraphicTDETest.GraphicTest.TableTest:
			break;
		}
	}

	/// <summary>
	/// Casts 0..9 to AnimalType and takes each name. If the enum defines fewer than ten values, the
	/// leftover entries become digit strings, because enum ToString falls back to the number for
	/// undefined values.
	/// </summary>
	internal static string[] GetTypes()
	{
		string[] typeNames = new string[10];
		for (int i = 0; i < typeNames.Length; i++)
		{
			typeNames[i] = ((AnimalType)i).ToString();
		}
		return typeNames;
	}

	private void TransitionChanged()
	{
		BaseGame.TransitionSlider = transitionVar.Value;
	}

	/// <summary>
	/// Must run before any draw. It creates the two HUD radial sprites that TintTests recolours and
	/// the tile box used by the Box scene.
	/// </summary>
	public override void Initialise(BaseGame game)
	{
		game.AddSpriteList(BaseGame.allSprites);
		playGame.Initialise(game);
		PlayerEntity.HUD_RADIAL_SELECTED = new NewSprite("Misc", "HUD_Gamepad_ABXY_Radial_Selected");
		PlayerEntity.HUD_RADIAL_UNSELECTED = new NewSprite("Misc", "HUD_Gamepad_ABXY_Radial_unselected");
		UI_BoxSourceData boxsouce = new UI_BoxSourceData(BaseGame.GetBackgroundTextureIndex("MessageBox_Base", true, false), 96, 64, 0);
		boxTest = new UI_TileBox(new Rectangle(100, 100, 100, 100), GameStatePlayGame.GreenTileBoxSource);
	}

	public override void Update(GameTime gameTime, BaseGame game)
	{
		// GameTime is stored statically so that game components reading GameStatePlayGame.GameTime
		// see this frame's time. The cursor is hidden while a controller was the last input used.
		base.Update(gameTime, game);
		GameStatePlayGame.GameTime = gameTime;
		BaseGame.ShowMouseCursor = !BaseGame.LastUsedController;

		//For moving between modes during testing.
		if (BaseGame.WasKeyPressed_Old(Keys.F3, false))
		{
			// Steps back one scene and stops at the first value (TimelineRow). Every step re-runs
			// setup, which recreates that scene's objects.
			currentTest = (GameStateGraphicTDETest.GraphicTest)Math.Max(0, (int)(currentTest - 1));
			SetupControlsForTest();
		}
		if (BaseGame.WasKeyPressed_Old(Keys.F4, false))
		{
			// Steps forward one scene and stops at 23 (AvoidanceTest), so MAX is never reached.
			currentTest = (GameStateGraphicTDETest.GraphicTest)Math.Min(23, (int)(currentTest + 1));
			SetupControlsForTest();
		}

		// EditorMode and TableTest return before the Escape check, so they can only leave through
		// their own Finished flag, and no other scene's update runs while they are active.
		if (currentTest == GameStateGraphicTDETest.GraphicTest.EditorMode)
		{
			editorMode.Update();
			if (editorMode.Finished)
			{
				ExitGraphicTest(game);
			}
			return;
		}
		if (currentTest == GameStateGraphicTDETest.GraphicTest.TableTest)
		{
			testTable.Update();
			if (testTable.Finished)
			{
				ExitGraphicTest(game);
			}
			return;
		}
		// Escape leaves the test state from any other scene, except AnimHitbox, which exits only
		// when its editor reports CanFinish.
		if (BaseGame.WasKeyPressed_Old(Keys.Escape, false) && (currentTest != GameStateGraphicTDETest.GraphicTest.AnimHitbox || ahbe.CanFinish))
		{
			ExitGraphicTest(game);
		}
		switch (currentTest)
		{
		case GameStateGraphicTDETest.GraphicTest.TextDrawer:
			{
				foreach (UILabel label in labels)
				{
					((UIElementBase)label).Update(game);
				}
				break;
			}
		case GameStateGraphicTDETest.GraphicTest.CoinTest:
			for (int j = 0; j < coins.Count; j++)
			{
				coins[j].Update();
			}
			// R rebuilds the twenty coins in their starting layout and passes each a random Reset
			// value in −100..−2.
			if (BaseGame.WasKeyPressed_Old(Keys.R, false))
			{
				coins.Clear();
				for (int k = 0; k < 20; k++)
				{
					coins.Add(new CoinDrop
					{
						startPoint = new Point(40 * k + 40, 40 + BaseGame.randgenerator.Next(300))
					});
					coins[coins.Count - 1].Reset(BaseGame.randgenerator.Next(-100, -1));
				}
			}
			break;
		case GameStateGraphicTDETest.GraphicTest.ProjectileTest:
			// Iterates backwards so that RemoveAt does not shift unvisited items. A projectile is
			// dropped once it reports it is no longer moving.
			for (int l = projectiles.Count - 1; l >= 0; l--)
			{
				projectiles[l].Update();
				if (!projectiles[l].IsMoving)
				{
					projectiles.RemoveAt(l);
				}
			}
			if (BaseGame.mouseInput.mouseLeftClicked || BaseGame.mouseInput.mouseRightPressed)
			{
				// The direction runs from the window centre to the mouse and is normalised to unit
				// length. The projectile spawns as a 16 px square centred on the window centre
				// (centre minus 8 on each axis).
				Vector2 ang = BaseGame.mouseInput.MousePosition.Location.ToVector2() - BaseGame.GameWindowRect.Center.ToVector2();
				ang.Normalize();
				projectiles.Add(new Projectile2D(new Rectangle(BaseGame.GameWindowRect.Center - new Point(8), new Point(16)), ang, 1.0, null));
			}
			break;
		case GameStateGraphicTDETest.GraphicTest.Box:
			if (BaseGame.mouseInput.mouseLeftPressed)
			{
				// While the left button is held, the box is resized to reach the mouse, with
				// negative mouse coordinates clamped to 0.
				boxTest.AdjustLocation(100, 100, Math.Max(0, BaseGame.mouseInput.MousePosition.X), Math.Max(0, BaseGame.mouseInput.MousePosition.Y));
			}
			if (BaseGame.mouseInput.mouseRightClicked)
			{
				boxTest.SetSource(GameStatePlayGame.ChatTileBoxSource);
			}
			break;
		case GameStateGraphicTDETest.GraphicTest.TintTests:
			colorPicker.Update();
			break;
		case GameStateGraphicTDETest.GraphicTest.Particles:
			// Keeps at least one emitter at (400,400). Each press of the plus key adds another
			// emitter at (100,100), and they are never removed.
			if (pengine.Emitters.Count == 0)
			{
				pengine.AddEmitter(new SpriteParticleEmitter(new Vector2(400f, 400f), new Vector2(0f, -1f), 1f, 15, -15, 30, 20, new List<int>(new int[4] { 3016, 3017, 3018, 3019 }), 1));
			}
			if (BaseGame.WasKeyPressed_Old(Keys.OemPlus, false))
			{
				pengine.AddEmitter(new SpriteParticleEmitter(new Vector2(100f, 100f), new Vector2(0f, -1f), 1f, 15, -15, 30, 20, new List<int>(new int[4] { 3016, 3017, 3018, 3019 }), 1));
			}
			pengine.Update(gameTime);
			break;
		case GameStateGraphicTDETest.GraphicTest.Easing:
			easingCool.Update(true);
			easingHot.Update(true);
			break;
		case GameStateGraphicTDETest.GraphicTest.AnimHitbox:
			ahbe.Update();
			break;
		case GameStateGraphicTDETest.GraphicTest.Rating:
			if (BaseGame.WasKeyPressed_Old(Keys.R, false))
			{
				// Re-rolls the first and third values in 20..39 and 30..49, keeps the second and
				// fourth at 40 and 50, and sets the flag with a 50% chance.
				ratings.SetValues(BaseGame.randgenerator.Next(20, 40), 40, BaseGame.randgenerator.Next(30, 50), 50, BaseGame.randgenerator.Next(100) < 50);
			}
			break;
		case GameStateGraphicTDETest.GraphicTest.Widget2D:
			widget.Update();
			break;
		case GameStateGraphicTDETest.GraphicTest.TimelineRow:
			// Scrolling down (negative difference) moves the time 20 forward and scrolling up
			// moves it 20 back. There is no clamp, so the time can go below zero.
			row.EditUpdate(400, timelineRowTime);
			if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
			{
				timelineRowTime += 20;
			}
			if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
			{
				timelineRowTime -= 20;
			}
			break;
		case GameStateGraphicTDETest.GraphicTest.TimelineView:
			view.Update(BaseGame.camera.MidPoint.ToPoint());
			break;
		case GameStateGraphicTDETest.GraphicTest.AvoidanceTest:
			// On the frame the button goes down, the first sim under the mouse in the current
			// sorted order is picked. No move happens on that frame because the drag branch is an
			// else.
			if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
			{
				for (int i = 0; i < avoidanceObjects.Count; i++)
				{
					if (BaseGame.mouseInput.MousePosition.Intersects(avoidanceObjects[i].moveComp.Location))
					{
						pickedUp = avoidanceObjects[i];
						startOffset = avoidanceObjects[i].moveComp.Location.Location - BaseGame.mouseInput.MousePosition.Location;
						break;
					}
				}
			}
			else if (pickedUp != null)
			{
				if (BaseGame.mouseInput.mouseLeftPressed)
				{
					// While the button is held, the sim is drawn 20 px above its grip point to
					// look lifted. On release it drops to the exact grip point and is let go.
					pickedUp.moveComp.SetPosition(new Point(BaseGame.mouseInput.MousePosition.X + startOffset.X, BaseGame.mouseInput.MousePosition.Y + startOffset.Y - 20), false);
				}
				else
				{
					pickedUp.moveComp.SetPosition(new Point(BaseGame.mouseInput.MousePosition.X + startOffset.X, BaseGame.mouseInput.MousePosition.Y + startOffset.Y), false);
					pickedUp = null;
				}
			}
			// Re-sorted every frame: by layer, then by max height, with address as the final
			// tiebreak. The tiebreak gives a fixed order for equal keys, which the unstable
			// List.Sort would not. Draw order and pick priority both follow this sort.
			avoidanceObjects.Sort(delegate(ScriptSimBase setA, ScriptSimBase setB)
			{
				if (setA.GetLayer() == setB.GetLayer())
				{
					int heightCompare = setA.GetMaxHeight().CompareTo(setB.GetMaxHeight());
					return (heightCompare == 0) ? setA.GetAddress().CompareTo(setB.GetAddress()) : heightCompare;
				}
				int layer = setA.GetLayer();
				return layer.CompareTo(setB.GetLayer());
			});
			break;
		case GameStateGraphicTDETest.GraphicTest.TextEditor:
			TextEditor.Update();
			break;
		case GameStateGraphicTDETest.GraphicTest.RidingAnimTest:
			{
				// Animations advance only on every fifth frame, so the riding frames can be
				// inspected slowly.
				ridingupdatetick--;
				if (ridingupdatetick <= 0)
				{
					ridingupdatetick = 5;
					for (int i = 0; i < players.Count; i++)
					{
						// Matches the constructor: indices 8, 17, 26 and 35, the last in each row,
						// have their moved flag cleared before animating.
						if ((i + 1) % 9 == 0)
						{
							players[i].MovementComp.ClearMovedThisFrame();
						}
						players[i].animComponent.UpdateActiveAnim();
						players[i].animComponent.Update(players[i]);
						players[i].RidingThis.AnimComp.UpdateActiveAnim();
						players[i].RidingThis.AnimComp.Update(players[i].RidingThis);
					}
				}
				break;
			}
		case GameStateGraphicTDETest.GraphicTest.Minigame:
		case GameStateGraphicTDETest.GraphicTest.Wheel:
		case GameStateGraphicTDETest.GraphicTest.RotatedSprite:
		case GameStateGraphicTDETest.GraphicTest.Transition:
		case GameStateGraphicTDETest.GraphicTest.FontTest:
		case GameStateGraphicTDETest.GraphicTest.ChatBoxPop:
		case GameStateGraphicTDETest.GraphicTest.TableTest:
		case GameStateGraphicTDETest.GraphicTest.EditorMode:
		case GameStateGraphicTDETest.GraphicTest.PartialDraw:
			break;
		}
	}

	/// <summary>
	/// Resets shared static state (cursor visibility, debug drawing, current map) before returning
	/// to the menu, so the game modes entered afterwards do not inherit it.
	/// </summary>
	private static void ExitGraphicTest(BaseGame game)
	{
		BaseGame.ShowMouseCursor = true;
		GameStatePlayGame.DrawDebug = false;
		GameStatePlayGame.currentMap = null;
		game.ReturnToMenu();
	}

	public override void DrawSceneToLight(GameTime gameTime, BaseGame game)
	{
		// Fills the camera view with a solid background first, so each scene draws over a blank
		// frame.
		game.DrawColoredRectangle(BaseGame.CameraWindowRect, Color.CornflowerBlue);
		switch (currentTest)
		{
		case GameStateGraphicTDETest.GraphicTest.PartialDraw:
			// Draws a fixed sprite at (300,300) through a source rectangle whose height is 24 and
			// whose width is −1.
			UI_Helpers.DrawPartialSprite(game, 7699, new Point(300), new Rectangle(0, 0, -1, 24), null);
			break;
		case GameStateGraphicTDETest.GraphicTest.TextDrawer:
			foreach (UILabel label in labels)
			{
				((UIElementBase)label).Draw(game, (UIElementBase)null, Color.White);
			}
			break;
		case GameStateGraphicTDETest.GraphicTest.FontTest:
			// The first line sits at 76 because textY is advanced before each draw. Fifteen lines
			// follow at 36 px spacing, the last at 580. Consecutive lines pair the default font
			// with CleanPixelFont for each text style.
			int textY = 40;
			int lineHeight = 36;
			textY += lineHeight;
			game.DrawStyledString("AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz", new Vector2(10f, textY), TextStyleEnum.PLAYER_DIALOG_FORE, TextAlignment.LEFT);
			textY += lineHeight;
			game.DrawStyledString("AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz", new Vector2(10f, textY), TextStyleEnum.PLAYER_DIALOG_FORE, TextAlignment.LEFT, GlobalFonts.CleanPixelFont);
			textY += lineHeight;
			game.DrawStyledString("AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz", new Vector2(10f, textY), TextStyleEnum.LABEL, TextAlignment.LEFT);
			textY += lineHeight;
			game.DrawStyledString("AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz", new Vector2(10f, textY), TextStyleEnum.LABEL, TextAlignment.LEFT, GlobalFonts.CleanPixelFont);
			textY += lineHeight;
			game.DrawStyledString("The quick brown fox jumps over the lazy dog", new Vector2(10f, textY), TextStyleEnum.PLAYER_DIALOG_FORE, TextAlignment.LEFT);
			textY += lineHeight;
			game.DrawStyledString("The quick brown fox jumps over the lazy dog", new Vector2(10f, textY), TextStyleEnum.PLAYER_DIALOG_FORE, TextAlignment.LEFT, GlobalFonts.CleanPixelFont);
			textY += lineHeight;
			game.DrawStyledString("The quick brown fox jumps over the lazy dog", new Vector2(10f, textY), TextStyleEnum.LABEL, TextAlignment.LEFT);
			textY += lineHeight;
			game.DrawStyledString("The quick brown fox jumps over the lazy dog", new Vector2(10f, textY), TextStyleEnum.LABEL, TextAlignment.LEFT, GlobalFonts.CleanPixelFont);
			textY += lineHeight;
			game.DrawStyledString("THE QUICK BROWN FOX JUMPS OVER THE LAZY DOG", new Vector2(10f, textY), TextStyleEnum.PLAYER_DIALOG_FORE, TextAlignment.LEFT);
			textY += lineHeight;
			game.DrawStyledString("THE QUICK BROWN FOX JUMPS OVER THE LAZY DOG", new Vector2(10f, textY), TextStyleEnum.PLAYER_DIALOG_FORE, TextAlignment.LEFT, GlobalFonts.CleanPixelFont);
			textY += lineHeight;
			game.DrawStyledString("THE QUICK BROWN FOX JUMPS OVER THE LAZY DOG", new Vector2(10f, textY), TextStyleEnum.LABEL, TextAlignment.LEFT);
			textY += lineHeight;
			game.DrawStyledString("THE QUICK BROWN FOX JUMPS OVER THE LAZY DOG", new Vector2(10f, textY), TextStyleEnum.LABEL, TextAlignment.LEFT, GlobalFonts.CleanPixelFont);
			textY += lineHeight;
			game.DrawStyledString("1234567890", new Vector2(10f, textY), TextStyleEnum.PLAYER_DIALOG_FORE, TextAlignment.LEFT, GlobalFonts.CleanPixelFont);
			textY += lineHeight;
			game.DrawStyledString("AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz", new Vector2(10f, textY), TextStyleEnum.PLAYER_DIALOG_FORE, TextAlignment.LEFT, GlobalFonts.CleanPixelFont);
			textY += lineHeight;
			game.DrawStyledString("ABCDEFGHIJKLMNOPQRSTUVWXYZ", new Vector2(10f, textY), TextStyleEnum.PLAYER_DIALOG_FORE, TextAlignment.LEFT, GlobalFonts.CleanPixelFont);
			break;
		case GameStateGraphicTDETest.GraphicTest.Minigame:
			DrawMinigameCircle(game);
			break;
		case GameStateGraphicTDETest.GraphicTest.Box:
			boxTest.Draw(game);
			break;
		case GameStateGraphicTDETest.GraphicTest.TintTests:
			colorPicker.Draw(game, TextStyleEnum.LABEL);
			// The picker's current colour is applied to both radial sprites every frame, at y =
			// 200 and y = 400, 128 px square. Those sprites come from Initialise.
			PlayerEntity.HUD_RADIAL_SELECTED.Color = colorPicker.GetColor();
			PlayerEntity.HUD_RADIAL_SELECTED.Update(new Rectangle(100, 200, 128, 128));
			PlayerEntity.HUD_RADIAL_SELECTED.Draw(null, null, null, null);
			PlayerEntity.HUD_RADIAL_UNSELECTED.Color = colorPicker.GetColor();
			PlayerEntity.HUD_RADIAL_UNSELECTED.Update(new Rectangle(100, 400, 128, 128));
			PlayerEntity.HUD_RADIAL_UNSELECTED.Draw(null, null, null, null);
			break;
		case GameStateGraphicTDETest.GraphicTest.Particles:
			pengine.Draw(game, true);
			break;
		case GameStateGraphicTDETest.GraphicTest.Easing:
			easingCool.Draw(game, new Point(100, 100));
			easingHot.Draw(game, new Point(500, 100));
			break;
		case GameStateGraphicTDETest.GraphicTest.Rating:
			ratings.Draw(game);
			break;
		case GameStateGraphicTDETest.GraphicTest.Widget2D:
			widget.Draw(game, TextStyleEnum.LABEL);
			break;
		case GameStateGraphicTDETest.GraphicTest.ProjectileTest:
			// Drawn in reverse order, matching the update loop.
			for (int i = projectiles.Count - 1; i >= 0; i--)
			{
				projectiles[i].Draw(game);
			}
			break;
		case GameStateGraphicTDETest.GraphicTest.TimelineRow:
			row.Draw(game, 400, timelineRowTime, timelineRowTime);
			break;
		case GameStateGraphicTDETest.GraphicTest.CoinTest:
			for (int i = 0; i < coins.Count; i++)
			{
				coins[i].Draw(game);
			}
			break;
		case GameStateGraphicTDETest.GraphicTest.ChatBoxPop:
			{
				// Width and height are eased separately with ElasticEaseOut, passing bounceTime,
				// the start size, the end size and 250. The box is re-centred on endRect's centre
				// (600,425) each frame. It is a new tile box every frame, so nothing persists
				// between frames.
				Rectangle startRect = new Rectangle(100, 100, 200, 200);
				Rectangle endRect = new Rectangle(300, 300, 600, 250);
				bounceDuration = 250;
				int width = (int)PennerDoubleAnimation.ElasticEaseOut(bounceTime, startRect.Width, endRect.Width, bounceDuration);
				int height = (int)PennerDoubleAnimation.ElasticEaseOut(bounceTime, startRect.Height, endRect.Height, bounceDuration);
				UI_TileBox tileBox = new UI_TileBox(new Rectangle(endRect.Center.X - width / 2, endRect.Center.Y - height / 2, width, height), GameStatePlayGame.ChatTileBoxSource);
				tileBox.Draw(game);
				// The animation advances once per draw, not per update. After passing 250 it
				// restarts at 0, so one loop lasts 251 drawn frames.
				bounceTime++;
				if (bounceTime > bounceDuration)
				{
					bounceTime = 0;
				}
				break;
			}
		case GameStateGraphicTDETest.GraphicTest.AvoidanceTest:
		{
			bool markerDrawn = false;
			// Only the first hovered sim in draw order gets the marker: 64 px wide, centred on the
			// sim, 48 px above its top, bobbing ±6 px as sin(seconds × 5).
			for (int i = 0; i < avoidanceObjects.Count; i++)
			{
				avoidanceObjects[i].Draw(game);
				if (!markerDrawn && BaseGame.mouseInput.MousePosition.Intersects(avoidanceObjects[i].moveComp.Location))
				{
					game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25118), new Rectangle(avoidanceObjects[i].moveComp.Location.Center.X - 32, avoidanceObjects[i].moveComp.Location.Y - 48 + (int)((float)Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5.0) * 6f), 64, 64), Color.White);
					markerDrawn = true;
				}
			}
			break;
		}
		case GameStateGraphicTDETest.GraphicTest.RidingAnimTest:
		{
			for (int i = 0; i < players.Count; i++)
			{
				// Year and gender are global, so they are reassigned before each rider is drawn.
				// Year is 1 for indices 0–15 and 20 from 16 on. Gender is Male for 8–15 and 24–35,
				// and Female for 0–7 and 16–23.
				GameStatePlayGame.CURRENT_YEAR = ((i < 16) ? 1 : 20);
				GameStatePlayGame.saveData.PlayerData.playerGender = ((i >= 8 && (i <= 15 || i >= 24)) ? Gender.Male : Gender.Female);
				// The riding position is refreshed before drawing, and the mount is drawn before
				// the rider so the rider appears on top.
				players[i].UpdateRidingPosition();
				players[i].RidingThis.Draw(game);
				players[i].Draw(game);
			}
			// Re-centres the camera on the window so the fixed grid positions stay in view.
			BaseGame.camera.SetNewMidPoint(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2);
			break;
		}
		case GameStateGraphicTDETest.GraphicTest.RotatedSprite:
		case GameStateGraphicTDETest.GraphicTest.Transition:
		case GameStateGraphicTDETest.GraphicTest.TableTest:
		case GameStateGraphicTDETest.GraphicTest.EditorMode:
		case GameStateGraphicTDETest.GraphicTest.TextEditor:
		case GameStateGraphicTDETest.GraphicTest.TimelineView:
		case GameStateGraphicTDETest.GraphicTest.Wheel:
		case GameStateGraphicTDETest.GraphicTest.AnimHitbox:
			break;
		}
	}

	public override void DrawLighting(BaseGame game, int lightGroup)
	{
		// Paints the whole window white for every light group, ignoring lightGroup.
		game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);
	}

	public override void Draw(GameTime gameTime, BaseGame game)
	{
	}

	public override void DrawOverlay(BaseGame game)
	{
		// EditorMode and TextEditor take over the overlay entirely, skipping the base overlay and
		// the mode caption.
		if (currentTest == GameStateGraphicTDETest.GraphicTest.EditorMode)
		{
			editorMode.DrawOverlay(game);
			return;
		}
		if (currentTest == GameStateGraphicTDETest.GraphicTest.TextEditor)
		{
			TextEditor.DrawOverlay(game);
			return;
		}
		base.DrawOverlay(game);
		game.DrawString("Current mode " + currentTest, new Vector2(50f, 2f), Color.White, GlobalFonts.GUIFontSmall);
		if (currentTest == GameStateGraphicTDETest.GraphicTest.RotatedSprite)
		{
			Vector2 upperLeft = newWeaponPosition.UpperLeftCorner();
			Vector2 upperRight = newWeaponPosition.UpperRightCorner();
			Vector2 lowerLeft = newWeaponPosition.LowerLeftCorner();
			Vector2 lowerRight = newWeaponPosition.LowerRightCorner();
			game.DrawLine(Color.Blue, upperLeft, upperRight, 2f);
			game.DrawLine(Color.Blue, lowerRight, upperRight, 2f);
			game.DrawLine(Color.Blue, lowerRight, lowerLeft, 2f);
			game.DrawLine(Color.Blue, upperLeft, lowerLeft, 2f);
			game.DrawSprite(newWeaponPosition, Color.Pink);
			// The angle runs from the window centre to the mouse, minus 90 degrees. It is assigned
			// after the sprite is drawn, so the sprite and its outline show last frame's rotation.
			float angleForVectorInDegrees = VectorMath.GetAngleForVectorInDegrees(BaseGame.mouseInput.MousePosition.Location.ToVector2() - BaseGame.GameWindowRect.Center.ToVector2()) - 90f;
			game.DrawString(angleForVectorInDegrees + " mopo", upperLeft - new Vector2(0f, 140f), Color.White);
			newWeaponPosition.Rotation = VectorMath.ConvertAngleToRadians(angleForVectorInDegrees);
		}
		else if (currentTest == GameStateGraphicTDETest.GraphicTest.AnimHitbox)
		{
			ahbe.DrawOverlay(game);
		}
		else if (currentTest == GameStateGraphicTDETest.GraphicTest.TimelineView)
		{
			view.DrawOverlay(game);
		}
		else if (currentTest == GameStateGraphicTDETest.GraphicTest.TableTest)
		{
			testTable.DrawOverlay(game);
		}
	}

	private void DrawMinigameCircle(BaseGame game)
	{
		for (int i = 0; i < minigamecircle.Count; i++)
		{
			minigamecircle[i].Draw(game);
		}
	}
}
