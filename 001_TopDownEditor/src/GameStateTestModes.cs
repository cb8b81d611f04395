/*
 * Runs a developer test harness as a game state. The constructor builds a throwaway sandbox save
 * with world data, a player, seeded shops and debug grants, plus a dropdown of test modes.
 * Pressing Enter launches the chosen mode through StartNewMode. Update and DrawOverlay each pick
 * one branch per frame from a similar priority chain: UI position editing, music packaging, the
 * villager grid, an open player screen, the progress tracker, and finally the mode menu. The
 * startMinigame and tracker fields decide which branch owns a frame. The chosen mode is written to
 * the editor config, so the dropdown reopens on it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Audio;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewUI;
using Newtonsoft.Json;
using TopDownEditor.Combat.UI;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Apothecary;
using TopDownEditor.NewUI.Blacksmith;
using TopDownEditor.NewUI.Cooking;
using TopDownEditor.NewUI.Screens;
using WindowsSpecific;

namespace TopDownEditor
{
    /// <summary>
    /// Every test mode shares one sandbox, and nothing is torn down between runs. State that a mode
    /// changes, such as cleared tasks, refilled inventory or added tax items, carries into the next
    /// mode. The blacksmith flags are the exception, because StartNewMode sets them on every start.
    /// </summary>
    public class GameStateTestModes : GameStateBase
    {
        /// <summary>
        /// Play-game instance used here for image setup, control updates and drawing, and the UI
        /// position callback; most game data lives on GameStatePlayGame statics.
        /// </summary>
        private GameStatePlayGame playGame;
        /// <summary>
        /// Menu of test modes; its current index is cast straight to TestModes when a mode starts.
        /// </summary>
        private GUIControlDropdown testModeChoice;
        /// <summary>
        /// While non-null, the progress tracker owns Update and DrawOverlay; only the PROGRESS mode
        /// sets it, and StartNewMode clears it.
        /// </summary>
        private ProgressTracker tracker;

        /// <summary>
        /// Last launched mode, left at the enum's zero value until StartNewMode runs; it is saved
        /// to the editor config and gates the music and villager branches.
        /// </summary>
        private TestModes currentMode;
        /// <summary>
        /// Set by StartNewMode and cleared only by Escape in the villager test; while it is set, an
        /// open player screen takes over each frame.
        /// </summary>
        private bool startMinigame;

        /// <summary>
        /// Container for packaged-music playback; NumPad0 and NumPad1 replace it, and Space
        /// disposes it and sets it to null.
        /// </summary>
        private NAudioContainer music;
        /// <summary>
        /// Container loaded straight from a named sound on NumPad2 and stopped by
        /// WaveOut_PlaybackStopped.
        /// </summary>
        private NAudioContainer music2;
        /// <summary>
        /// Sims drawn as a grid in the villager test; each R press clears the list and refills it
        /// with 60 fresh sims.
        /// </summary>
        private List<ScriptSimBase> randomVillagers = new List<ScriptSimBase>();

        /// <summary>
        /// The editor config is loaded first because the dropdown's starting index comes from
        /// START_TEST_MODE. World overview and data load before the play game is created and its
        /// images set up. A new save is then amended and seeded, so modes have a player, a named
        /// map, level 2 shops and debug content to work with.
        /// </summary>
        public GameStateTestModes()
        {
            GameStateGameModeEditor.LoadEditorConfig();
            testModeChoice = new GUIControlDropdown(new Rectangle(200, 200, 200, 40), "Test Mode", GetTypes(), (int)GameStateGameModeEditor.editorConfig.START_TEST_MODE);

            GameStatePlayGame.Overview = OverviewMapSelector.LoadMapOverview("World");
            GameStatePlayGame.LoadData(null, GameStatePlayGame.Overview, this);

            playGame = new GameStatePlayGame();
            playGame.AfterImagesLoaded();

            GameStatePlayGame.saveData = new GameSaveData();
            GameStatePlayGame.saveData.AmendSaveData();
            // Shop 9 is marked as owned; the blacksmith modes below also pass 9.
            GameStatePlayGame.saveData.PlayerData.ShopsOwned.Add(9);

            // The player is created after the save data exists and before the debug grants below,
            // which all act on GameStatePlayGame.player.
            GameStatePlayGame.player = new PlayerEntity(playGame);

            // A fresh map object with only a name set; GetApothecaryShop later calls LoadShopData
            // on it.
            GameStatePlayGame.currentMap = new TopDownMap();

            GameStatePlayGame.currentMap.MapName = "Candlewych Village";
            GameStatePlayGame.CURRENT_DAY = 1;
            // The grants fill loot, tasks, event and shop knowledge and insects, and change brass
            // by 50, so test screens have content to show.
            GameStatePlayGame.TestGiveAllLootToPlayer(true);
            GameStatePlayGame.EnteredSandbox();
            GameStatePlayGame.player.FakeShopOwnership();
            GameStatePlayGame.FakeInsectCollection();
            GameStatePlayGame.player.GiveAllTasks();
            GameStatePlayGame.player.FakeEventKnowledge();
            playGame.FakeKnownInfo();
            GameStatePlayGame.player.ChangeBrass(50);

            GameStatePlayGame.monumentManagement.LoadHouseInfo();

            GameStatePlayGame.saveData.PlayerData.Partner = 20;
            GameStatePlayGame.GoddessItemFullMix();

            // The level 2 blacksmith gets six random orders, then fixed Order and Shelf stock
            // entries built from two item IDs.
            Shop blacky = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Blacksmith, 2);
            for (int i = 0; i < 6; i++)
            {
                blacky.AddOrder(blacky.CreateRandomBlacksmithOrder());
            }
            blacky.AddStock(Shop.StockType.Order, 245, 1);
            blacky.AddStock(Shop.StockType.Order, 237, 2);
            blacky.AddStock(Shop.StockType.Order, 245, 3);
            blacky.AddStock(Shop.StockType.Order, 245, 4);
            blacky.AddStock(Shop.StockType.Order, 237, 5);
            blacky.AddStock(Shop.StockType.Order, 245, 1);
            blacky.AddStock(Shop.StockType.Shelf, 245, 2);
            blacky.AddStock(Shop.StockType.Shelf, 237, 3);
            blacky.AddStock(Shop.StockType.Shelf, 245, 4);
            blacky.AddStock(Shop.StockType.Shelf, 237, 5);

            // The variable is reused for the level 2 apothecary, which gets one shelf item per
            // branded-cure recipe.
            blacky = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Apothecary, 2);
            for (int i = 0; i < GameStatePlayGame.ApothRecipeManager.apothRecipes.Count; i++)
            {
                if (GameStatePlayGame.ApothRecipeManager.apothRecipes[i].resultType == ApothResult.BrandedCure)
                {
                    blacky.AddStock(Shop.StockType.Shelf, GameStatePlayGame.ApothRecipeManager.apothRecipes[i].ItemID, 1);
                }
            }
        }

        /// <summary>
        /// Builds 50 labels by casting 0..49 to TestModes, so the dropdown index equals the enum
        /// value that StartNewMode receives. A value with no named member prints as its number; for
        /// example, an unnamed (TestModes)49 shows as "49".
        /// </summary>
        internal static string[] GetTypes()
        {
            string[] array = new string[50];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = ((TestModes)i).ToString();
            }
            return array;
        }

        /// <summary>
        /// Registers all sprites before initialising the play game, then routes UI position edits
        /// to playGame.EditedUIPosition.
        /// </summary>
        public override void Initialise(BaseGame game)
        {
            game.AddSpriteList(BaseGame.allSprites);
            playGame.Initialise(game);
            UIPositionManager.MadeUIPositionEdit = () => playGame.EditedUIPosition();
        }

        /// <summary>
        /// Each frame takes the first matching branch and returns: command active, UI position
        /// editing (Escape leaves it), music packaging, the villager grid, an open player screen,
        /// the tracker, then the menu. NEW_UI differs: Escape there returns to the menu, but the
        /// frame still continues.
        /// </summary>
        public override void Update(GameTime gameTime, BaseGame game)
        {
            if (Command.Active)
            {
                return;
            }
            base.Update(gameTime, game);
            // The cursor is hidden while a controller was the last input used.
            BaseGame.ShowMouseCursor = !BaseGame.LastUsedController;

            if (GameStatePlayGame.EditUIPositions)
            {
                UIPositionManager.EditUpdate();
                if (BaseGame.WasKeyPressed_Old(Keys.Escape, false))
                {
                    GameStatePlayGame.EditUIPositions = false;
                }
                return;
            }

            // Music packaging takes the whole frame, so the dropdown, Pause and Enter are not
            // reached in this mode.
            if (currentMode == TestModes.MUSIC_PACKAGING)
            {
                MusicPackagingUpdate();
                return;
            }

            if (currentMode == TestModes.NEW_UI && BaseGame.WasKeyPressed_Old(Keys.Escape, false))
            {
                ReturnToMenu(game);
            }

            // Villager test: R builds 60 new sims for the first saved shop, and Escape clears
            // startMinigame so later frames fall through to the menu.
            if (startMinigame && currentMode == TestModes.RANDOMVILLAGERTEST)
            {
                if (BaseGame.WasKeyPressed_Old(Keys.R, false))
                {
                    randomVillagers.Clear();
                    for (int i = 0; i < 60; i++)
                    {
                        randomVillagers.Add(SimManager.CreateSimForShop(GameStatePlayGame.saveData.SavedShops[0], SimManager.RandomGender(), ScriptedBehaviours.GoodStoreCustomer, false, null, false));
                    }
                }
                if (BaseGame.WasKeyPressed_Old(Keys.Escape, false))
                {
                    startMinigame = false;
                }
                return;
            }
            // A mode counts as running while the player is out of FreeMove or inside a UI screen.
            // Once both end, control drops to the tracker or menu even though startMinigame stays
            // set.
            if (startMinigame)
            {
                if (GameStatePlayGame.player.playerMode != PlayerMode.FreeMove || GameStatePlayGame.player.IsInUIScreen())
                {
                    // Numpad plus and minus call the player's debug add and sub hooks only while
                    // inside a UI screen.
                    if(GameStatePlayGame.player != null && GameStatePlayGame.player.IsInUIScreen() && BaseGame.WasKeyPressed_Old(Keys.Add, false))
                        GameStatePlayGame.player.DebugAddInContext();
                    if (GameStatePlayGame.player != null && GameStatePlayGame.player.IsInUIScreen() && BaseGame.WasKeyPressed_Old(Keys.Subtract, false))
                        GameStatePlayGame.player.DebugSubInContext();

                    // Only controls, sound, the player and banners are updated here; no map or
                    // world update runs.
                    playGame.UpdateControls();
                    SoundManager.Update();
                    GameStatePlayGame.player.Update();
                    ScreenBannerManager.Update();
                    return;
                }
            }
            // Once the tracker is set, Pause and Enter are not reached, so no new mode can start
            // from this method.
            if (tracker != null)
            {
                tracker.Update();
                return;
            }

            testModeChoice.Update();

            // Pause force-closes any UI and leaves for the main menu, saving the current mode.
            if (BaseGame.WasKeyPressed_Old(Keys.Pause, false))
            {
                UIManagerBase.Instance.ForceClose();
                ReturnToMenu(game);
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Enter, false))
            {
                // Index 0 is skipped, so the enum's zero value cannot be launched with Enter.
                if (testModeChoice.CurrentIndex != 0)
                {
                    UIManagerBase.Instance.ForceClose();
                    StartNewMode((TestModes)testModeChoice.CurrentIndex);
                }
            }
        }

        /// <summary>
        /// Music debug keys: F7 packages music, NumPad0 plays packaged ID 2, NumPad1 plays a track
        /// looked up by name, and NumPad2 plays a raw sound into music2. Space disposes music, and
        /// D1, D2 and D0 set AudioDeviceID to 0, 1 and -1. NAudioMusicManager.Update runs first
        /// each frame.
        /// </summary>
        private void MusicPackagingUpdate()
        {
            NAudioMusicManager.Update();

            if (BaseGame.WasKeyPressed_Old(Keys.F7, false))
            {
                NAudioMusicManager.PackageMusic();
            }
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad0, false))
            {
                PlayPackagedMusicTest(2);
            }
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad1, false))
            {
                PlayPackagedMusicTest(NAudioMusicManager.GetMusicID("Gameshow_Tension_Level_3"));
            }
            if (BaseGame.WasKeyPressed_Old(Keys.NumPad2, false))
            {
                music2 = NAudioLoader.SetupSound("Gameshow_Tension_Level_1", 1, false, false);
                music2.Play();
                // The handler is attached after Play; each NumPad2 press makes a new container and
                // attaches to that container's own WaveOut.
                music2.WaveOut.PlaybackStopped += this.WaveOut_PlaybackStopped;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Space, false) && music != null)
            {
                music.ManualDispose();
                music = null;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.D1, false))
            {
                NAudioMusicManager.AudioDeviceID = 0;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.D2, false))
            {
                NAudioMusicManager.AudioDeviceID = 1;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.D0, false))
            {
                NAudioMusicManager.AudioDeviceID = -1;
            }
        }

        /// <summary>
        /// Stops music2, the most recent NumPad2 container, when an output reports that playback
        /// stopped.
        /// </summary>
        private void WaveOut_PlaybackStopped(object sender, NAudio.Wave.StoppedEventArgs e)
        {
            music2.Stop();
        }

        /// <summary>
        /// Creates a looping container at the configured music volume and hands it to the threaded
        /// player. The stopwatch times setup plus the call's return, and the elapsed milliseconds
        /// are shown as a banner.
        /// </summary>
        private void PlayPackagedMusicTest(int id)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            music = new NAudioContainer();
            music.InitialVolume = ConfigSetup.GetMusicVolume();
            music.Looping = LoopingState.Loop;

            NAudioMusicManager.PlayPackagedMusicThreaded(id, music);
            sw.Stop();
            BaseGame.AddBanner($"Playing packaged music, took {sw.ElapsedMilliseconds}ms");
        }

        /// <summary>
        /// Saves the current mode so the dropdown reopens on it, skipping this if the config was
        /// never loaded. It then clears text input, closes the UI root, resets the camera and shows
        /// the cursor before handing back to the game's menu.
        /// </summary>
        private void ReturnToMenu(BaseGame game)
        {
            if (GameStateGameModeEditor.editorConfig != null)
            {
                GameStateGameModeEditor.editorConfig.START_TEST_MODE = currentMode;
                GameStateGameModeEditor.editorConfig.SaveConfig();
            }

            BaseGame.IsInputtingText = false;
            BaseGame.uiManager.RequestCloseRoot();
            BaseGame.camera.ResetToScreenSize();

            BaseGame.ShowMouseCursor = true;
            game.ReturnToMenu();
        }

        /// <summary>
        /// Sets startMinigame, drops any tracker, saves the mode and syncs the dropdown, then opens
        /// the mode. The apprentice and smithing tutorial flags are true only for
        /// BLACKSMITH_APPRENTICE and are reset to false for every other mode.
        /// </summary>
        internal void StartNewMode(TestModes mode)
        {
            startMinigame = true;
            tracker = null;

            currentMode = mode;
            if (GameStateGameModeEditor.editorConfig != null)
            {
                GameStateGameModeEditor.editorConfig.START_TEST_MODE = currentMode;
                GameStateGameModeEditor.editorConfig.SaveConfig();
            }
            testModeChoice.SetCurrentOption((int)mode);

            if (mode == TestModes.BLACKSMITH_APPRENTICE)
            {
                GameStatePlayGame.saveData.PlayerData.BlacksmithApprentice = true;
                GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted = true;
            }
            else
            {
                GameStatePlayGame.saveData.PlayerData.BlacksmithApprentice = false;
                GameStatePlayGame.saveData.PlayerData.SmithingTutorialCompleted = false;
            }

            // A sample female NPC is created at Point.Zero on every start; the apothecary cases
            // pass it to their screens.
            ScriptSim_NPC samplePerson = SimManager.CreateScriptedNPC(Point.Zero, ScriptedBehaviours.DruidaWanderer, Gender.Female);

            // Some cases build a UI root and add it directly, and others call a player Prep
            // method. Cases with an empty body only get the flags set above.
            UIRoot testRoot;
            switch (mode)
            {
                case TestModes.DIALOGUE_TEST:
                    GameStatePlayGame.player.ptm.GameTasks.Clear();
                    TopDownEditor.NewUI.Screens.DialogueTester.Open();
                    break;

                case TestModes.COMBAT_LOADOUT:
                    // COMBAT_LOADOUT opens the Ending screen with type Dead on a new root.
                    new Ending(BaseGame.uiManager.AddNewRoot(false, true, true), Ending.Types.Dead);
                    break;

                case TestModes.APOTHECARY_RATING:
                    // Each apothecary case builds an abstract root and an Apothecary on its
                    // station, with the sample NPC and the level 2 apothecary shop, then adds the
                    // root.
                    testRoot = new UIRoot(Program.ActiveGame, UIRoot.Types.Abstract, true);
                    new TopDownEditor.NewUI.Apothecary.Apothecary(testRoot, samplePerson, Stations.TestRating, GetApothecaryShop());
                    BaseGame.uiManager.AddRoot(testRoot, true);
                    break;

                case TestModes.COOKING_SANDTIMER:
                    // Three sand timers share one sprite parent, using offsets 0, -32 and 32,
                    // fractions .33, .66 and 1.0, and the same 5.0.
                    var sandTimerTest = new UISprite(BaseGame.uiManager.AddNewRoot(false, true, true), "UI_Cooking/SandTimer", "shelf");
                    new SandTimer(sandTimerTest, 0, .33f, 5.0f);
                    new SandTimer(sandTimerTest, -32, .66f, 5.0f);
                    new SandTimer(sandTimerTest, 32, 1.0f, 5.0f);
                    break;

                case TestModes.COOKING_ROLLINGPIN:
                    var doughTest = new DoughRolling(UIManagerBase.Instance.AddNewRoot(false, true, true), null);
                    break;

                case TestModes.COOKING_ALL:
                    CookingManager.Begin(CookingManager.Stations.All);
                    break;

                case TestModes.COOKING_STOVE:
                    CookingManager.Begin(CookingManager.Stations.Stove);
                    break;

                case TestModes.COOKING_OVEN:
                    CookingManager.Begin(CookingManager.Stations.Oven);
                    break;

                case TestModes.APOTHECARY_RECIPES:
                    testRoot = new UIRoot(Program.ActiveGame, UIRoot.Types.Abstract, true);
                    new TopDownEditor.NewUI.Apothecary.Apothecary(testRoot, samplePerson, Stations.Recipes, GetApothecaryShop());
                    BaseGame.uiManager.AddRoot(testRoot, true);
                    break;

                case TestModes.APOTHECARY_POTIONS:
                    testRoot = new UIRoot(Program.ActiveGame, UIRoot.Types.Abstract, true);
                    new TopDownEditor.NewUI.Apothecary.Apothecary(testRoot, samplePerson, Stations.Potion, GetApothecaryShop());
                    BaseGame.uiManager.AddRoot(testRoot, true);
                    break;

                case TestModes.APOTHECARY_POWDERS:
                    testRoot = new UIRoot(Program.ActiveGame, UIRoot.Types.Abstract, true);
                    new TopDownEditor.NewUI.Apothecary.Apothecary(testRoot, samplePerson, Stations.Powder, GetApothecaryShop());
                    BaseGame.uiManager.AddRoot(testRoot, true);
                    break;

                case TestModes.APOTHECARY_CREAMS:
                    testRoot = new UIRoot(Program.ActiveGame, UIRoot.Types.Abstract, true);
                    new TopDownEditor.NewUI.Apothecary.Apothecary(testRoot, samplePerson, Stations.Cream, GetApothecaryShop());
                    BaseGame.uiManager.AddRoot(testRoot, true);
                    break;
                    
                case TestModes.APOTHECARY_CHAT:
                    testRoot = new UIRoot(Program.ActiveGame, UIRoot.Types.Abstract, true);
                    // The chat screen is built on a new Shop and CustomerOrder rather than on
                    // saved data.
                    new CustomerChat(testRoot, new Shop(), new CustomerOrder(), null);
                    BaseGame.uiManager.AddRoot(testRoot, true);
                    break;

                case TestModes.NEW_UI:
                    var rootTest = new UIRoot(Program.ActiveGame, UIRoot.Types.Abstract, true);
                    // An empty 5 by 5 object grid anchored top-left; Escape in Update leaves this
                    // mode.
                    var inventory = new UI_ObjectGrid(rootTest, new Point(156), new Point(5, 5), UIPickupableObject.Features.None, null, new List<PickupableObject>()) { HAlign = UIElementBase.HAligns.Left, VAlign = UIElementBase.VAligns.Top };
                    BaseGame.uiManager.AddRoot(rootTest, true);
                    break;

                case TestModes.LEDGER:
                    GameStatePlayGame.player.PrepForBlacksmithLedger(9);
                    break;
                case TestModes.BLACKSMITH_TUTORIAL:
                case TestModes.BLACKSMITH_APPRENTICE:
                    GameStatePlayGame.player.PrepForBlacksmithCrafting(9);
                    break;
                case TestModes.BLACKSMITH_SELL:
                    GameStatePlayGame.player.PrepForBlacksmithSell(9);
                    break;
                case TestModes.APOTH:
                    Shop samplePot = GameStatePlayGame.saveData.GetShopForHomeID(21);
                    // Home 21's crafting materials are cleared before the potion screen is
                    // prepared for the same ID.
                    samplePot.ShopData.CraftingMaterials.Clear();
                    GameStatePlayGame.player.PrepForApothecaryPotionMaking(21);
                    break;
                case TestModes.GRINDING:
                    GameStatePlayGame.player.PrepForBlacksmithGrindstone();
                    break;

                case TestModes.LEMONADE:
                    GameStatePlayGame.player.PrepForLemonadeStand(new Component_Stall());
                    break;

                case TestModes.DPAD:
                    GameStatePlayGame.player.ReactToCalendar();
                    break;

                case TestModes.SELLING:
                    GameStatePlayGame.player.PrepForSelling(new Shop());
                    break;

                case TestModes.INVENTORY:
                    // Empties the inventory and refills it with loot, passing false here where the
                    // constructor passes true, before opening the inventory.
                    GameStatePlayGame.player.Inventory.ClearInventory();
                    GameStatePlayGame.TestGiveAllLootToPlayer(false);
                    GameStatePlayGame.player.PrepForInventory();
                    break;

                case TestModes.TASKCREATE:
                    // Opens the calendar and re-enters the sandbox, then clears the task list so
                    // it starts empty.
                    GameStatePlayGame.player.PrepForCalendar();
                    GameStatePlayGame.EnteredSandbox();
                    GameStatePlayGame.player.ptm.GameTasks.Clear();
                    break;
                case TestModes.CALENDAR:
                    GameStatePlayGame.player.PrepForCalendar();
                    break;
                case TestModes.CHATSYSTEM:
                    GameStatePlayGame.player.PrepForChatSystem(false, null);
                    break;
                case TestModes.FLOURMILL:
                    GameStatePlayGame.player.PrepForFlourMill();
                    break;
                case TestModes.MONUMENT:
                    GameStatePlayGame.player.PrepForMonument(0);
                    break;
                case TestModes.BLACKSMITH_STOCK:
                    GameStatePlayGame.player.PrepForBlacksmithStock(9);
                    break;
                case TestModes.FAMILYSECRET:
                    GameStatePlayGame.player.PrepForFamilySecretBox(0, 0);
                    break;
                case TestModes.TAX:
                    // Deaths is set to a value from 0 to 9. The loop bound is re-rolled on every
                    // check from 1..9, so at i = 0 the first check always passes and at least one
                    // item is added. Later passes stop at the first draw not above i. Items
                    // accumulate across runs because the list is never cleared here.
                    GameStatePlayGame.saveData.PlayerData.tax.deaths = BaseGame.randgenerator.Next(10);
                    for (int i = 0; i < BaseGame.randgenerator.Next(1, 10); i++)
                    {
                        GameStatePlayGame.saveData.PlayerData.tax.TaxedItems.Add(new FWTaxedItem("UI_Tax_Tax", BaseGame.randgenerator.Next(1, 5)));
                    }
                    GameStatePlayGame.player.PrepForTaxBreakdown();
                    break;
                case TestModes.PROGRESS:
                    // PROGRESS sets the tracker, which takes over Update and DrawOverlay once no
                    // player screen is open.
                    tracker = new ProgressTracker();
                    break;
                case TestModes.SACK:
                    GameStatePlayGame.RandomRatingItemsInSack();
                    GameStatePlayGame.player.PrepForSack();
                    break;
                case TestModes.SQUEAL:
                    GameStatePlayGame.player.PrepForMinigame();
                    break;
                case TestModes.GIFTING:
                    GameStatePlayGame.player.PrepForGiftingTest();
                    break;
                case TestModes.COOKING_GRINDER:
                    break;
                case TestModes.MUSIC_TEST:
                    break;
                case TestModes.MARRIAGEDATE:
                    GameStatePlayGame.player.PrepForWeddingDate(new IngameTime());
                    break;
                case TestModes.DIGGING:
                    GameStatePlayGame.player.PrepForDigging(false);
                    break;
                case TestModes.FONTTEST:
                    break;
                case TestModes.RANDOMVILLAGERTEST:
                    break;
                case TestModes.NEWINTERACT:
                    break;
                case TestModes.NEWSPRITES:
                    break;
                case TestModes.STATUS:
                    GameStatePlayGame.player.PrepForStatus();
                    break;
                case TestModes.SCHEDULER:
                    GameStatePlayGame.player.PrepForScheduler();
                    break;
                case TestModes.BUYING:
                    (SimManager.PermanentSims[3] as ScriptSim_NPC).CreateLootList();
                    GameStatePlayGame.player.PrepForBuying((SimManager.PermanentSims[3] as ScriptSim_NPC));
                    break;
                case TestModes.WHEEL:
                    GameStatePlayGame.player.PrepForWheel((SimManager.PermanentSims[3] as ScriptSim_NPC));
                    break;
                case TestModes.LARDER:
                    // A pantry interactable is registered on the player before the pantry screen
                    // is prepared with -1.
                    GameStatePlayGame.player.InteractAvailable(new InteractableObject() { type = InteractType.Pantry});
                    GameStatePlayGame.player.PrepForPantryScreen(-1);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns length entries from LootManager.FullItemLookup, each index drawn from
        /// 0..Count-1, so the same item can repeat; length 0 gives an empty list.
        /// </summary>
        private List<PickupableObject> GetRandomIngredientList(int length)
        {
            var ret = new List<PickupableObject>(length);
            for (int i = 0; i < length; i++)
            {
                ret.Add(LootManager.FullItemLookup[BaseGame.randgenerator.Next(LootManager.FullItemLookup.Count)]);
            }
            return ret;
        }

        /// <summary>
        /// Fetches the level 2 apothecary, then loads shop data on the current map before returning
        /// the shop.
        /// </summary>
        private Shop GetApothecaryShop()
        {
            var apothecary = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Apothecary, 2);
            GameStatePlayGame.currentMap.LoadShopData();
            return apothecary;
        }

        /// <summary>
        /// Fills the camera window with cornflower blue behind the overlay.
        /// </summary>
        public override void DrawSceneToLight(GameTime gameTime, BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.CameraWindowRect, Microsoft.Xna.Framework.Color.CornflowerBlue);
        }

        /// <summary>
        /// Follows Update's branches: villager grid, open player screen, tracker, then music debug
        /// text.
        /// </summary>
        public override void DrawOverlay(BaseGame game)
        {
            if (startMinigame && currentMode == TestModes.RANDOMVILLAGERTEST)
            {
                // Cells are 128 pixels, starting at (10,10). After each cell, x moves 128 and
                // wraps to 10 on a new row once it passes the window width. With a width of 1280,
                // cells start at x 10 through 1162, and the step to 1290 wraps.
                int xx = 10;
                int yy = 10;
                for (int i = 0; i < randomVillagers.Count; i++)
                {
                    randomVillagers[i].AnimComp.EditorDraw(game, new Rectangle(xx, yy, 128, 128), randomVillagers[i].UniqueID);
                    xx += 128;
                    if (xx > BaseGame.GameWindowWidth)
                    {
                        xx = 10;
                        yy += 128;
                    }
                }
                return;
            }
            if (startMinigame)
            {
                if (GameStatePlayGame.player.playerMode != PlayerMode.FreeMove || GameStatePlayGame.player.IsInUIScreen())
                {
                    // A white backdrop covers the window; the player UI, banners and controls draw
                    // over it, plus the edit overlay while editing.
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Microsoft.Xna.Framework.Color.White);
                    GameStatePlayGame.player.DrawUI(game);
                    ScreenBannerManager.Draw(game);
                    playGame.DrawControls(game);

                    if (GameStatePlayGame.EditUIPositions)
                    {
                        UIPositionManager.EditDrawOverlay(game);
                    }
                    return;
                }
            }
            if (tracker != null)
            {
                tracker.Draw(game);
                return;
            }

            if (currentMode == TestModes.MUSIC_PACKAGING)
            {
                // Debug lines are centred at half the window width starting at y 300, 30 pixels
                // apart. The music2 block follows the music block, or starts at 300 when music has
                // no valid file.
                Vector2 startingPos = new Vector2(BaseGame.GameWindowWidth / 2, 300);

                if (music != null && music.ValidAudioFileLoaded)
                {
                    game.DrawStyledString("Music state is " + music.PlayState, startingPos, TextStyleEnum.NORMAL_SIZE_TEXT_RED, TextAlignment.CENTRE_CENTRE);
                    startingPos.Y += 30;
                    game.DrawStyledString("Music position is " + music.GetPosition(), startingPos, TextStyleEnum.NORMAL_SIZE_TEXT_RED, TextAlignment.CENTRE_CENTRE);
                    startingPos.Y += 30;
                    game.DrawStyledString("Wav reader says current time is " + music.wavStream.CurrentTime, startingPos, TextStyleEnum.NORMAL_SIZE_TEXT_RED, TextAlignment.CENTRE_CENTRE);
                    startingPos.Y += 30;
                    game.DrawStyledString("Wav reader says total time is " + music.wavStream.TotalTime, startingPos, TextStyleEnum.NORMAL_SIZE_TEXT_RED, TextAlignment.CENTRE_CENTRE);
                    startingPos.Y += 30;
                    game.DrawStyledString("Wav reader says position is " + music.wavStream.Position, startingPos, TextStyleEnum.NORMAL_SIZE_TEXT_RED, TextAlignment.CENTRE_CENTRE);
                    startingPos.Y += 30;
                }

                if (music2 != null)
                {
                    game.DrawStyledString("Music state is " + music2.PlayState, startingPos, TextStyleEnum.NORMAL_SIZE_TEXT_RED, TextAlignment.CENTRE_CENTRE);
                    startingPos.Y += 30;
                    game.DrawStyledString("Music position is " + music2.GetPosition(), startingPos, TextStyleEnum.NORMAL_SIZE_TEXT_RED, TextAlignment.CENTRE_CENTRE);
                    startingPos.Y += 30;
                    game.DrawStyledString("Wav reader says current time is " + music2.wavStream.CurrentTime, startingPos, TextStyleEnum.NORMAL_SIZE_TEXT_RED, TextAlignment.CENTRE_CENTRE);
                    startingPos.Y += 30;
                    game.DrawStyledString("Wav reader says total time is " + music2.wavStream.TotalTime, startingPos, TextStyleEnum.NORMAL_SIZE_TEXT_RED, TextAlignment.CENTRE_CENTRE);
                    startingPos.Y += 30;
                    game.DrawStyledString("Wav reader says position is " + music2.wavStream.Position, startingPos, TextStyleEnum.NORMAL_SIZE_TEXT_RED, TextAlignment.CENTRE_CENTRE);
                }
            }
        }
    }
}
