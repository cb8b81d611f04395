using System;
using System.Collections.Generic;

using System.Linq;
using System.Reflection;

using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using static MonoProtoFramework.BaseGame;
using static MonoProtoFramework.UtilityFunctions;
using static MonoProtoFramework.Command;
using Microsoft.Xna.Framework.Input.Touch;
using Debugger = System.Diagnostics.Debugger;
using System.IO;

namespace TopDownEditor
{
    

    partial class GameStateGameModeEditor : GameStateBase, IDrawMap
    {
        /// <summary>
        /// Always answers true, whatever resolution is in use.
        /// </summary>
        public override bool HasFallbackForUnsupportedResolution()
        {
            return true;
        }

        /// <summary>
        /// Gate for edit actions: returns true unless ReadOnlyMode is set. When it is set, every
        /// call also shows an orange banner saying how to unlock, so call it once per attempted
        /// edit and stop on false.
        /// </summary>
        static internal bool CanEdit()
        {
            if (!ReadOnlyMode)
            {
                return true;
            }
            AddBanner("EDITOR READ ONLY MODE - Unlock in misc panel or toggle with U key", Color.Orange);
            return false;
        }

        bool ShowGridLines = false;
        bool ShowWater = false;
        bool ShowMine = false;
        bool HighlightPlaceholder = false;
        bool ShowPlayerTest = false;
        /// <summary>
        /// Created in Initialise from previewGame and also assigned to GameStatePlayGame.player, so
        /// the editor and the play state point at the same entity.
        /// </summary>
        static public PlayerEntity previewPlayer;
        static public EditorPanel editingPanel;

        static public TileRuleSet TileRules;
        /// <summary>
        /// Preview rectangle starts at the origin, 128 by 128.
        /// </summary>
        Rectangle PlayerPosition = new Rectangle(0, 0, 128, 128);
        int playerPreviewLayer = 1;
        /// <summary>
        /// Reset to null by the constructor. IsInEditor looks at GameStatePlayGame.currentMap, not
        /// this field.
        /// </summary>
        public static TopDownMap currentMap = null;
        public static OverviewMapSelector currentOverview;
        public static EditorConfig editorConfig;
        /// <summary>
        /// Built by the field initialiser. Initialise, Cleanup and Dispose each forward to it, so
        /// it lives exactly as long as this state.
        /// </summary>
        GameStatePlayGame previewGame = new GameStatePlayGame();
        bool GoToScreenCoordsMode = false;
        GameStateGoToScreenCoords GoToScreenCoords = new GameStateGoToScreenCoords();
        public static GameObjectBrushSystem gameObjectBrushSystem;
        public static EditorGameObjectState editorgameObjectState;
        static EditorAIState editorAIState;
        public static EditorTileState editorTileState;

        /// <summary>
        /// Forwarded to the preview game, so the editor reports whatever the preview game decides.
        /// </summary>
        public override bool GamepadDisabled()
        {
            return previewGame.GamepadDisabled();
        }

        public static PlayInEditorSettings pieSettings;

        /// <summary>
        /// Endpoints and result list for a route test; the list starts empty rather than null.
        /// </summary>
        Point TestStartPosition;
        Point TestEndPosition;
        List<Point> CalculatedRoute = new List<Point>();

        /// <summary>
        /// True only when every layer holds: brush mode is off, debug info is on, and full game
        /// mode is off. In addition, either the edit mode is GameObjects or the special mode asks
        /// for details, no player movement preview is running, and the prefab picker is closed or
        /// has its debug view on. For example, GameObjects mode with the picker open and ShowDebug
        /// false gives false.
        /// </summary>
        public static bool ShowGameObjectDetails
        {
            get
            {
                if (GameObjectBrushMode == false && ShowDebugGameInfoStuff == true && GameStatePlayGame.FullGameMode == false)
                {
                    if (editMode == EditingMode.GameObjects || (CurrentSpecialEditorModeOverride != null && CurrentSpecialEditorModeOverride.ShowGameObjectDetails == true))
                    {
                        if (PreviewingPlayerMovement == false)
                        {
                            if (!PrefabPickerMode || prefabPickerPanel.ShowDebug)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            
        }
        /// <summary>
        /// True only while no movement preview runs and the play state has no map loaded.
        /// </summary>
        public static bool IsInEditor
        {
            get { return PreviewingPlayerMovement == false && GameStatePlayGame.currentMap == null; }
        }
        DevelopmentNote previewMouseHoverNote;
        public static Action<int> returnFromSpriteEditorAction;



        /// <summary>
        /// A HashSet, so each placeholder image index is held once however often it is added.
        /// </summary>
        public static HashSet<int> UnusedPlaceholderTileImages = new HashSet<int>();

        /// <summary>
        /// Maps exempt from the "no dig spots" banner in TestMaps; each overview map's UniqueID is
        /// cast to LevelLookup to compare.
        /// </summary>
        List<LevelLookup> noDigSpotMaps = new List<LevelLookup>() { LevelLookup.Wyrm_Abyss, LevelLookup.Lair};
        bool confirmOverviewReturn = false;
        public static Vector2 OldCameraPos;
        public static Vector2 StoredOldCameraPos;
        private static Rectangle oldExtents;
        /// <summary>
        /// Counts entries in Errors, which ErrorDetected fills once Initialise has hooked it into
        /// BaseGame.ErrorDetected.
        /// </summary>
        public static int ErrorCount
        {
            get
            {
                return Errors.Count;
            }
        }

        public static void LoadEditorConfig()
        {
            editorConfig = EditorConfig.LoadConfig();
        }

        bool HideNotes = true;
        bool HideGameObjects = true;
        int oldobjectcount = -1;
        bool DrawCollisionLast = true;
        int yplaceholderpos = 20;

        Point mouseStartPoint = Point.Zero;
        /// <summary>
        /// Clears the static map so a new editor state never starts with a map left by an earlier
        /// instance.
        /// </summary>
        public GameStateGameModeEditor()
        {
            currentMap = null;
        }

        /// <summary>
        /// The editor opens straight on the level last worked on; the map overview (false) starts
        /// on the world overview.
        /// </summary>
        private bool openLastLevel;

        /// <summary>
        /// Chains to the parameterless constructor so the map reset still runs, then keeps the flag
        /// that the end of Initialise reads.
        /// </summary>
        public GameStateGameModeEditor(bool openLastLevel) : this()
        {
            this.openLastLevel = openLastLevel;
        }
        public override void Initialise(BaseGame game)
        {
            base.Initialise(game);
            // Hooks the resolution-change event so this state hears when the game resolution
            // changes.
            game.ChangedResolution += ChangedResolution;
            // From here on, errors raised through BaseGame are appended to Errors; errors raised
            // earlier are not collected by this state.
            BaseGame.ErrorDetected = ErrorDetected;
            SetupDebugMenuItemsAndCommands();
            LoadEditorConfig();
            // Each REPORT_TIMING call marks the start of a named profiling section between the
            // startup stages.
            profilingAssistance.REPORT_TIMING(ReportSection.START, ReportSection.CALCULATE_OVERVIEW_MAPS);
            // The world overview must exist before LoadData, which receives it, and before
            // TestMaps and LoadLastLevel, which read currentOverview.
            currentOverview = OverviewMapSelector.LoadMapOverview("World");
            GameStatePlayGame.LoadData(EditorPrefabManager, currentOverview, this);
            profilingAssistance.REPORT_TIMING(ReportSection.START, ReportSection.NORMAL_GENERATION);
            // Prefab data checks run only when a debugger is attached.
            if (Debugger.IsAttached)
            {
                CheckingDataSetup();
                profilingAssistance.REPORT_TIMING(ReportSection.START, ReportSection.CHECKING_PREFAB_DATA);
            }
            // The preview game is set up after the play data is loaded. The shared preview player
            // is then created from it and made the play state's player.
            previewGame.Initialise(game);
            previewGame.EditorStart();
            previewPlayer = new PlayerEntity(previewGame);
            uiManager.ForceClose();
            GameStatePlayGame.player = previewPlayer;
            profilingAssistance.REPORT_TIMING(ReportSection.START, ReportSection.EDITOR);
            // Prefab sizes, missing placeables and combo sprite prefabs are brought up to date
            // before use counts are populated and maps are tested.
            KeepPlaceablePrefabSizesMatched();            
            CreateAllMissingPlaceablesBasedOnHandCreatedSprites();
            UpdateComboSpritePrefabObjects();
            PrefabObject.ManagerToLinkTo = EditorPrefabManager;
            profilingAssistance.REPORT_TIMING(ReportSection.START, ReportSection.EXPRESS_SETUP);
            // TestMaps reads EditorPrefabManager.PrefabUseCount, so the counts must be filled
            // first.
            PopulatePrefabUseCounts();
            profilingAssistance.REPORT_TIMING(ReportSection.START, ReportSection.EDITOR_ASSET_STATE);
            TestMaps();
            profilingAssistance.REPORT_TIMING(ReportSection.START, ReportSection.READING_AI_PATROLS);
            TestData();
            TestSprites();

            SetupDeprecatedList();

            

            
            game.AddSpriteList(allSprites);

            
            // The sub-states are created after all checks; SetAIRequirementMode needs
            // editorgameObjectState to exist.
            editorgameObjectState = new EditorGameObjectState();
            editorAIState = new EditorAIState();
            editorTileState = new EditorTileState();
            editorTileState.placeholderTileList.LoadPlaceholderToCurrentList();
            gameObjectBrushSystem = new GameObjectBrushSystem();
            //TILE RULES
            TileRules = TileRuleSet.LoadRuleSet("TileRules.xml");

            assetStateMgr.LoadData();
            // The editing panel is built before the stored edit mode and paint type are applied
            // again.
            SetupEditingPanel();
            SetEditMode(editMode);
            SetPaintDrawingType(paintDrawingType);
            // Reopening the last level happens last, once every sub-state and the panel exist.
            if (openLastLevel)
                currentOverview.LoadLastLevel();

            // Greets the logged-in OS account by name, except accounts whose name contains the
            // excluded marker.
            if (Environment.UserName.Contains("devuser") == false)
            {
                AddBanner("Welcome " + Environment.UserName);
            }
            profilingAssistance.REPORT_TIMING(ReportSection.START, ReportSection.CHECKING_TEXT_DATA);
        }

        void TestSprites()
        {
        }

        /// <summary>
        /// EnterEditorMode first switches the override and closes commands. Init then prepares the
        /// editor, and only after that is the item chosen by its unique id.
        /// </summary>
        internal static void GoToPickupItemEditor(int uniqueID)
        {
            PickupItemEditor pickupItemEditor = new PickupItemEditor();
            EnterEditorMode(pickupItemEditor);
            pickupItemEditor.Init();
            pickupItemEditor.SelectItem(uniqueID);
        }

        /// <summary>
        /// Appends every message as it arrives; duplicates are kept.
        /// </summary>
        private void ErrorDetected(string errorstring)
        {
            Errors.Add(errorstring);
        }

        private void TestData()
        {
            // Counts gift letter files in the default-language text folder and compares the count
            // with GIFT_MAIL_VARIANTS. A mismatch only shows a banner; no error is recorded.
            string[] filenames = System.IO.Directory.GetFiles(System.IO.Path.Combine(TextPath, ConfigSetup.DefaultLanguage), "Letter_Gift*.txt");

            if (filenames.Length != GiftMail.GIFT_MAIL_VARIANTS)
            {
                AddBanner(string.Format("Gift Letter count ({0}) doesn't match known quantity ({1})", filenames.Length, GiftMail.GIFT_MAIL_VARIANTS));
            }
            // Two passes over the letter types, both skipping None. The first needs the text file
            // on disk, the second needs the key in TextManager, so one letter can be reported by
            // either pass or by both.
            foreach (PlayerLetterType letterType in Enum.GetValues(typeof(PlayerLetterType)))
            {
                if (letterType != PlayerLetterType.None && !File.Exists(Path.Combine(BaseGame.TextPath, ConfigSetup.DefaultLanguage, "Letter_" + letterType.ToString() + ".txt")))
                {
                    AddBanner("Missing letter Letter_" + letterType.ToString() + ".txt", Color.Red);
                }
            }

            foreach (PlayerLetterType letterType in Enum.GetValues(typeof(PlayerLetterType)))
            {
                if (letterType != PlayerLetterType.None && !TextManager.DoesTextExist("Letter_" + letterType.ToString()))
                {
                    AddBanner("Letter_" + letterType.ToString() + " |= ", Color.Red);
                }
            }
           



            // Only the first save returned is tried. If it cannot be loaded, a red banner is shown
            // and execution breaks into the debugger.
            filenames = GameStateMenu.GetSaveList(false);
            if (filenames.Length > 0)
            {
                if (GameSaveData.CanSaveLoad(filenames[0]) == false)
                {
                    AddBanner("An error loading saves needs looking at, put a breakpoint in GameStateGameModeEditor.TestData() where this message comes from", Color.Red);
                    System.Diagnostics.Debugger.Break();
                }
            }
            // The save name is set to Autosave after the load test.
            GameSaveData.SetSaveName("Autosave");
            int errorcount = 0;
            // For each EA item: apothecary-crafting items need properties, proverbs and traits.
            // Every item needs Name equal to DisplayName and a non-empty description, and gifts
            // need an in-game sprite index other than -1.
            foreach (PickupableObject item in LootManager.EAItems)
            {
                if (Component_Inventory.MatchesFilter(item, FilterForItems.APOTH_CRAFTING))
                {
                    if (ItemPropertyManager.allItemPropertyMapping.ContainsKey(item.UniqueID) == false)
                    {
                        RecordError("Item " + item.Name + " does not have item properties setup such as potion colour as expected, use editor_itemproperties to setup");
                        errorcount++;
                    }
                    if (LootManager.ItemProverbs.ContainsKey(item.UniqueID) == false)
                    {
                        RecordError("Item " + item.Name + " does not have item proverbs setup");
                        errorcount++;
                    }
                    if (ItemTraitManager.GetTraitInfoForItem(item.UniqueID) == null)
                    {
                        RecordError("Item " + item.Name + " does not have item traits setup");
                        errorcount++;
                    }
                }
                if (item.Name != item.DisplayName)
                {
                    RecordError("Item " + item.Name + " not matching display name");
                    // Prints a line in the "key |= text" form used by the other missing-text
                    // reports.
                    Print(item.DisplayNameKey() + " |= " + item.Name);
                    errorcount++;
                }
                if (Component_Inventory.MatchesFilter(item, FilterForItems.GIFTS, false) && item.inGameSpriteIdx == -1)
                {
                    RecordError("Item " + item.Name + " does not have ingame sprite setup");
                    errorcount++;
                }


                if (item.DisplayDescription == "")
                {
                    RecordError("Item " + item.Name + " has no description setup");
                    errorcount++;
                }
            }

            // Items outside the valid set are reported if either their name key or their
            // description key exists in the text data.
            foreach (PickupableObject item in LootManager.OtherItems)
            {
                if (TextManager.DoesTextExist(item.DisplayNameKey()) || TextManager.DoesTextExist(item.DisplayDescriptionKey()))
                {
                    RecordError($"Item {item.Name} {item.UniqueID} has display name but isn't valid item");
                    errorcount++;
                }
            }

            // Each cooking result in the full lookup needs a recipe found by its Name.
            foreach (KeyValuePair<int, PickupableObject> item in LootManager.FullItemLookup)
            {
                if (Component_Inventory.MatchesFilter(item.Value, FilterForItems.COOKING_RESULT) && RecipeManager.FindRecipe(item.Value.Name) == null)
                {
                    RecordError("Item " + item.Value.Name + " does not have a recipe setup");
                    errorcount++;
                }
            }

            // Cooked EA items without traits get both a recorded error and a red banner per item.
            foreach (PickupableObject item in LootManager.EAItems)
            {
                if (Component_Inventory.MatchesFilter(item, FilterForItems.COOKED, false) && ItemTraitManager.GetTraitInfoForItem(item.UniqueID) == null)
                {
                    RecordError("Item " + item.Name + " does not have item traits setup");
                    errorcount++;
                    AddBanner("Expected trait details for " + item.Name, Color.Red);
                }
            }

            // One error is recorded per legacy entry, so a table holding three legacy items logs
            // the same message three times. These are not added to errorcount.
            for (int i = 0; i < LootManager.LootTables.Count; i++)
            {
                List<int> lootiems = LootManager.LootTables[i].GetAllItems();
                for (int j = 0; j < lootiems.Count; j++)
                {
                    if (LootManager.IsLegacyItem(lootiems[j]))
                    {
                        RecordError("Loot table " + LootManager.LootTables[i].Name + " has legacy items in it");
                    }
                }
            }

            CutsceneData.TestAndFixCutsceneUniqueIDs();
            CheckRecipeSetup();

            // Resets the count so the banner below reports only rating and condition text misses.
            errorcount = 0;

            // Each rating condition with at least one condition needs a text key for every
            // non-null slot. For example, UID 12 with the first and third slots set needs
            // Item12_Rating1 and Item12_Rating3.
            for (int i = 0; i < ItemRatingManager.itemRatingConditions.Count; i++)
            {
                if (ItemRatingManager.itemRatingConditions[i].GetConditionCount() > 0)
                {
                    if (ItemRatingManager.itemRatingConditions[i].firstCondition != null && TextManager.DoesTextExist("Item" + ItemRatingManager.itemRatingConditions[i].UID + "_Rating1") == false)
                    {
                        errorcount++;
                    }

                    if (ItemRatingManager.itemRatingConditions[i].secondCondition != null && TextManager.DoesTextExist("Item" + ItemRatingManager.itemRatingConditions[i].UID + "_Rating2") == false)
                    {
                        errorcount++;
                    }

                    if (ItemRatingManager.itemRatingConditions[i].thirdCondition != null && TextManager.DoesTextExist("Item" + ItemRatingManager.itemRatingConditions[i].UID + "_Rating3") == false)
                    {
                        errorcount++;
                    }

                    if (ItemRatingManager.itemRatingConditions[i].fourthCondition != null && TextManager.DoesTextExist("Item" + ItemRatingManager.itemRatingConditions[i].UID + "_Rating4") == false)
                    {
                        errorcount++;
                    }
                }

            }
            // Every SimpleConditionType name and then every FollowerType name needs a "Condition"
            // key. Misses print a placeholder line and add to the same count.
            List<string> conditionList = GetEnumValueList(typeof(SimpleConditionType));
            for (int i = 0; i < conditionList.Count; i++)
            {
                if (TextManager.DoesTextExist("Condition" + conditionList[i]) == false)
                {
                    errorcount++;
                    Print("Condition" + conditionList[i] + " |= Placeholder for condition");
                }

            }
            conditionList = GetEnumValueList(typeof(FollowerType));
            for (int i = 0; i < conditionList.Count; i++)
            {
                if (TextManager.DoesTextExist("Condition" + conditionList[i]) == false)
                {
                    errorcount++;
                    Print("Condition" + conditionList[i] + " |= Placeholder for condition");
                }

            }
            if (errorcount > 0)
            {
                AddBanner(string.Format("{0} errors found with missing item rating conditions", errorcount), Color.Red);
            }

            // Missing trait text is recorded with an empty value but not counted toward any
            // banner.
            foreach (ItemTrait trait in GetEnumValues<ItemTrait>())
            {
                if (TextManager.DoesTextExist("Trait" + trait) == false)
                {
                    RecordError("Trait" + trait + " |= ");
                }
            }

            // Fresh count for sounds: each event whose entry has no usable sounds is recorded, and
            // one banner gives the total.
            errorcount = 0;
            foreach (var item in SoundManager.eventsAndSounds)
            {
                if (item.Value.HasSounds == false)
                {
                    RecordError("Sound " + item.Key + " has no valid sounds linked to it, check AllSounds.txt setup");
                    errorcount++;
                }
            }
            if (errorcount > 0)
            {
                AddBanner(string.Format("{0} sounds found without valid sounds linked, check output or press e to see full recorded error list", errorcount), Color.Red);
            }
        }
        
       

        /// <summary>
        /// If a movement preview is running, the editor returns from it first, using the active
        /// game, before the preview game is cleaned up.
        /// </summary>
        public override void Cleanup()
        {
            if(PreviewingPlayerMovement)
            {
                ReturnFromPreviewGame(Program.ActiveGame);
            }
            previewGame.Cleanup();
        }
        /// <summary>
        /// First pass: collects every RECIPE item and, where its description differs from the
        /// recipe's ingredient description, records it and overwrites the first text entry (only if
        /// that key exists). Second pass: pairs each cooking result with a recipe item of the same
        /// name, removing that item so each recipe item matches at most once. Results with no
        /// recipe item but a known recipe are queued for creation.
        /// </summary>
        private void CheckRecipeSetup()
        {
            List<PickupableObject> allrecipeitems = new List<PickupableObject>();
            foreach(KeyValuePair<int, PickupableObject> item in LootManager.FullItemLookup)
            {
                if(item.Value.typeOfPickup == PickupType.RECIPE)
                {
                    allrecipeitems.Add(item.Value);
                    // FindRecipe is looked up again on each use here, up to three times for the
                    // same name.
                    if(RecipeManager.FindRecipe(item.Value.Name) != null && RecipeManager.FindRecipe(item.Value.Name).GetIngredientDescription() != item.Value.DisplayDescription)
                    {                        
                        RecordError("Recipe description was " + item.Value.DisplayDescription + " and should be " + RecipeManager.FindRecipe(item.Value.Name).GetIngredientDescription());
                        if (TextManager.AllText.ContainsKey(item.Value.DisplayDescriptionKey()))
                        {
                            TextManager.AllText[item.Value.DisplayDescriptionKey()][0].String = RecipeManager.FindRecipe(item.Value.Name).GetIngredientDescription();
                        }
                    }
                }
            }


            List<PickupableObject> newRecipesToCreate = new List<PickupableObject>();
            foreach (KeyValuePair<int, PickupableObject> item in LootManager.FullItemLookup)
            {
                if (Component_Inventory.MatchesFilter(item.Value, FilterForItems.COOKING_RESULT, false))
                {
                    bool foundRecipeFile = false;
                    for(int i=0;i < allrecipeitems.Count; i++)
                    {
                        if(allrecipeitems[i].Name == item.Value.Name)
                        {
                            allrecipeitems.RemoveAt(i);
                           
                            foundRecipeFile = true;
                            break;
                        }
                    }

                    if (foundRecipeFile == false)
                    {
                        if(RecipeManager.FindRecipe(item.Value.Name) != null)
                        {
                            newRecipesToCreate.Add(item.Value);
                            RecordError("Recipe created for " + item.Value.Name);
                        }
                       
                    }
                }
            }
            // Each queued result gets a new item copied from item id 474, with the flag saying
            // whether the result is an EA item. The copy takes the result's name and the recipe's
            // ingredient description as its first description text.
            for (int i = 0; i < newRecipesToCreate.Count; i++)
            {
                int recipeid = LootManager.CopyToNewItem(474, LootManager.EAItems.Contains(newRecipesToCreate[i]));
                LootManager.FullItemLookup[recipeid].Name = newRecipesToCreate[i].Name;
                TextManager.AllText[LootManager.FullItemLookup[recipeid].DisplayDescriptionKey()][0].String = RecipeManager.FindRecipe(newRecipesToCreate[i].Name).GetIngredientDescription();
            }
        }

        /// <summary>
        /// Disposes the preview game before the base state.
        /// </summary>
        public override void Dispose()
        {
            if (previewGame != null)
            {
                previewGame.Dispose();
            }
            base.Dispose();
        }
        /// <summary>
        /// For each used prefab (key -1 skipped) that is a digging marker, every visible,
        /// world-map, non-combat map is checked. Such a map gets a banner if it holds none of that
        /// prefab and is not exempt, and another if it has no local map drawing.
        /// </summary>
        private void TestMaps()
        {
            foreach (KeyValuePair<int, Dictionary<int, int>> prefabCounts in EditorPrefabManager.PrefabUseCount)
            {
                if (prefabCounts.Key == -1)
                {
                    continue;
                }
                // PrefabsForDrawing is indexed directly by the use-count key.
                if (EditorPrefabManager.PrefabsForDrawing[prefabCounts.Key].fabbedObject is ScriptObject_LevelMarker levelmarker)
                {
                    if (levelmarker.typeOfMarker == MarkerType.DIGGING)
                    {
                        foreach (OverviewMap mapinstore in currentOverview.allMaps)
                        {
                            if (mapinstore.HiddenMap == false && mapinstore.ShowOnWorldMap && mapinstore.CombatMap == false && prefabCounts.Value.ContainsKey(mapinstore.UniqueID) == false && !noDigSpotMaps.Contains((LevelLookup)mapinstore.UniqueID))
                            {
                                AddBanner("The following map has no dig spots " + mapinstore.LevelName, Color.Red);
                            }
                            // This check sits inside the digging-marker loop, so with two digging
                            // marker prefabs the same map is reported twice.
                            if (mapinstore.HiddenMap == false && mapinstore.ShowOnWorldMap && mapinstore.CombatMap == false && mapinstore.HasLocalMapDrawing() == false)
                            {
                                AddBanner("The following map has no local map " + mapinstore.LevelName, Color.Red);
                            }
                        }
                    }
                }
            }

            // Each home on a visible world map needs a HomeName_ key for its UID. Only when the
            // key exists is Name also compared with DisplayName.
            foreach (OverviewMap mapinstore in currentOverview.allMaps)
            {
                if (mapinstore.HiddenMap == false && mapinstore.ShowOnWorldMap)
                {
                    for (int i = 0; i < mapinstore.Homes.Count; i++)
                    {
                        if (TextManager.DoesTextExist("HomeName_" + mapinstore.Homes[i].UID) == false)
                        {
                            AddBanner("The following home HomeName_" + mapinstore.Homes[i].UID + " has no name lookup setup " + mapinstore.Homes[i].Name, Color.Red);
                        }
                        else if (mapinstore.Homes[i].Name != mapinstore.Homes[i].DisplayName)
                        {
                            AddBanner("The following home HomeName_" + mapinstore.Homes[i].UID + " has different name to lookup " + mapinstore.Homes[i].Name, Color.Red);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// CheckNavigableNPCEssentials reads currentMap, so these checks need a loaded map.
        /// </summary>
        static void TestLevelsOnLoad()
        {
            TestDateLocations();
            currentOverview.SetupItemview();
            CheckTraderMarkerSetup();
            CheckInteractableForDuplicateCustomData(InteractType.Book);
            CheckInteractableForDuplicateCustomData(InteractType.Signpost);
            CheckNavigableNPCEssentials();
            CheckShopSetup();
            
        }

        public static void SpriteCheck()
        {
            spriteListEditor.ThreadedSpriteCheck();
            CheckSpriteSizes();
        }

        /// <summary>
        /// Four regions are checked first. Each date place then needs two keys, DateSpot_ plus its
        /// tag and the tag itself. A miss records a line with suggested text built from the tag
        /// with underscores turned into spaces and, for the second key, the level's display name.
        /// </summary>
        static void TestDateLocations()
        {
            CheckRegionForDates(RegionRep.VALE);
            CheckRegionForDates(RegionRep.SUMMERDOWN);
            CheckRegionForDates(RegionRep.MELLOWFIELDS);
            CheckRegionForDates(RegionRep.WOEMARSH);
            int errorcount = 0;
            foreach (DatePlace datePlace in DatePlaceManager.GetAllDateLocations())
            {
                string textKey = "DateSpot_" + datePlace.HintTag;
                if (TextManager.IsKeyValid(textKey, null) == false)
                {
                    RecordError(textKey + " |= " + datePlace.HintTag.Replace("_", " "));
                    errorcount++;
                }
                // A null tag is turned into an empty key for the second lookup.
                textKey = datePlace.HintTag ?? "";
                if (TextManager.IsKeyValid(textKey, null) == false)
                {
                    RecordError(textKey + " |= Let's go to the " + datePlace.HintTag.Replace("_", " ") + " in " + currentOverview.MapLookup[datePlace.Level].DisplayName);
                    errorcount++;
                }
            }
            if (errorcount > 0)
            {
                AddBanner(errorcount + " date spot tags missing", Color.Red);
            }
        }

        /// <summary>
        /// Returns at once if the checklist has no entry for the current map's name. Braziers are
        /// skipped.
        /// </summary>
        static void CheckNavigableNPCEssentials()
        {
            if (currentOverview.eAItemChecklist.EAItemsPerLevel.ContainsKey(currentMap.MapName) == false)
            {
                return;
            }
            int errorcount = 0;
            foreach (IPrefab prefab in currentOverview.eAItemChecklist.EAItemsPerLevel[currentMap.MapName])
            {
                if (prefab.GetGameObject() is InteractableObject interactable && interactable.type != InteractType.Brazier)
                {
                    // The object's location is copied from the placed prefab first, so GetNavPoint
                    // works from where it actually sits on the map.
                    interactable.Location.Location = prefab.Location;
                    if (interactable.ShouldBeNPCNavigable() && !currentMap.IsNavigable(interactable.GetNavPoint()))
                    {
                        RecordError("Can't navigate to " + interactable.type + " at " + interactable.GetNavPoint());
                        errorcount++;
                    }
                }
            }
            if (errorcount > 0)
            {
                AddBanner(errorcount + " navigation problems found", Color.Red);
            }
        }

        bool try3D = false;
        bool StartedUpdate = false;
        GameState3DTest Test3D;

        /// <summary>
        /// Forwarded to the preview game.
        /// </summary>
        public override bool CheckKeybindings()
        {
            return previewGame.CheckKeybindings();
        }

        /// <summary>
        /// Only EditTiles and RemoveTiles count; navigation editing does not.
        /// </summary>
        public static bool IsEditingTiles()
        {
            return editMode == EditingMode.EditTiles || editMode == EditingMode.RemoveTiles;
        }

        public static bool IsEditingNav()
        {
            return editMode == EditingMode.EditNavigation;
        }

        /// <summary>
        /// Collision is made from the tiles and edited with the navigation.
        /// </summary>
        public static bool IsEditingCollision()
        {
            return IsEditingNav();
        }

        /// <summary>
        /// The modes that work on one tile layer at a time.
        /// </summary>
        public static bool IsInLayerMode()
        {
            return IsEditingTiles();
        }

        /// <summary>
        /// Remakes the map's collision after the automatic tile collision has changed.
        /// </summary>
        public static void ApplyAutoCollision()
        {
            // Needs currentMap to be loaded.
            currentMap.GenerateCollision();
        }

        /// <summary>
        /// Wider than IsEditingTiles: navigation editing is included too.
        /// </summary>
        static public bool IsInTileEditingMode()
        {
            return editMode == EditingMode.EditTiles || editMode == EditingMode.EditNavigation || editMode == EditingMode.RemoveTiles;
        }
        /// <summary>
        /// Besides switching the override, this enables sprite list editor access, resets the mouse
        /// cursor and closes commands. The other Enter* helpers below only set the override.
        /// </summary>
        internal static void EnterEditorMode(EditorMode newmode)
        {
            CurrentSpecialEditorModeOverride = newmode;
            CanAccessSpriteListEditor = true;
            mouseInput.ResetMouseCursorState();            
            Command.Close();
        }

        /// <summary>
        /// The default of -1 is passed on to the season editor unchanged.
        /// </summary>
        internal static void EnterSeasonEditor(int texture = -1)
        {
            SeasonTextureEditor seasonTextureEditor = new SeasonTextureEditor(texture);            
            CurrentSpecialEditorModeOverride = seasonTextureEditor;
        }

        internal static void EnterGrowableMode(int selectedGrowable, Action<int> onSelectedGrowable)
        {
            GrowableEditorMode growableMode = new GrowableEditorMode(selectedGrowable, onSelectedGrowable);
            CurrentSpecialEditorModeOverride = growableMode;
        }
        internal static void EnterSpawnEditMode(int selectedGrowable, Action<int> onSelectedGrowable)
        {
            SpawnEditorMode spawnMode = new SpawnEditorMode(selectedGrowable, onSelectedGrowable);
            CurrentSpecialEditorModeOverride = spawnMode;
        }
        internal static void EnterBookPreviewMode(int bookID, Action<int> onSelectedBook)
        {
            BookPreviewMode choosePageMode = new BookPreviewMode(bookID, onSelectedBook);
            CurrentSpecialEditorModeOverride = choosePageMode;
        }

        internal static void EnterSimPicker( int simID, Action<int> onSelectedSim)
        {
            CharacterPicker choosePageMode = new CharacterPicker(simID, onSelectedSim);
            CurrentSpecialEditorModeOverride = choosePageMode;
        }
        internal static void EnterSignPreviewMode(int signID)
        {
            SignPreviewMode choosePageMode = new SignPreviewMode(signID);
            CurrentSpecialEditorModeOverride = choosePageMode;
        }
        internal static void EnterSimManagerView()
        {
            SimManagerEditorMode simManagerEditorMode = new SimManagerEditorMode();
            CurrentSpecialEditorModeOverride = simManagerEditorMode;
        }

        /// <summary>
        /// Needs editorgameObjectState, which Initialise creates.
        /// </summary>
        internal static void SetAIRequirementMode(ScriptSimBase sim)
        {
            AIRequirementMode aIRequirementMode = new AIRequirementMode(sim, editorgameObjectState);
            CurrentSpecialEditorModeOverride = aIRequirementMode;
        }

        /// <summary>
        /// The picker writes its choice back through the selected object panel's SetPickup and
        /// receives PickupType.MAX as its type argument.
        /// </summary>
        internal static void SelectPickupForSelectedPrefab(int existingID)
        {
            ItemPicker itemPicker = new ItemPicker(existingID, editingPanel.selectedObjectPanel.SetPickup, PickupType.MAX);
            CurrentSpecialEditorModeOverride = itemPicker;
        }
        /// <summary>
        /// Switches the override to a fresh HeatLevelEditorMode.
        /// </summary>
        internal static void GoToHeatLevelEditor(int uniqueID)
        {
            int gotothispoint = HeatLevelManager.GetHeatPoint(uniqueID);
            CurrentSpecialEditorModeOverride = new HeatLevelEditorMode();
        }

        internal static void EnterInteractEditMode(InteractableObject interactableObject)
        {
            InteractableObjectEditor interactableObjectEditor = new InteractableObjectEditor(interactableObject);
            CurrentSpecialEditorModeOverride = interactableObjectEditor;
        }


        internal static void GoToComboBrushMode()
        {
            ComboBrushMaker comboBrushMaker = new ComboBrushMaker();
            CurrentSpecialEditorModeOverride = comboBrushMaker;
        }

        /// <summary>
        /// Forces the overview map under the mouse to reload before LoadMap runs.
        /// </summary>
        static internal void ReloadMap()
        {
            currentOverview.mouseoverMap.ForceLoadMap();
            LoadMap();
        }

        /// <summary>
        /// Sets the object mode choice from the type of the prefab's object. The first matching
        /// test wins: if one of these classes derives from a later one, the earlier index is used.
        /// Types matching none leave the choice as it was.
        /// </summary>
        static internal void SetPrefabToPlaceID(int uniqueID)
        {
            PrefabToPlaceID = uniqueID;
            if(EditorPrefabManager.PrefabsForDrawing[PrefabToPlaceID].fabbedObject is ScriptObject_LevelExit)
            {
                editingPanel.generalPanel.objectModeChoice.SetChoice(0);
            }
            else if (EditorPrefabManager.PrefabsForDrawing[PrefabToPlaceID].fabbedObject is ScriptObject_LevelMarker)
            {
                editingPanel.generalPanel.objectModeChoice.SetChoice(1);
            }
            else if (EditorPrefabManager.PrefabsForDrawing[PrefabToPlaceID].fabbedObject is SimplePickupableObject)
            {
                editingPanel.generalPanel.objectModeChoice.SetChoice(2);
            }
            else if (EditorPrefabManager.PrefabsForDrawing[PrefabToPlaceID].fabbedObject is InteractableObject)
            {
                editingPanel.generalPanel.objectModeChoice.SetChoice(3);
            }
            else if (EditorPrefabManager.PrefabsForDrawing[PrefabToPlaceID].fabbedObject is ScriptObject_Interior)
            {
                editingPanel.generalPanel.objectModeChoice.SetChoice(4);
            }
            else if (EditorPrefabManager.PrefabsForDrawing[PrefabToPlaceID].fabbedObject is DestructibleObject)
            {
                editingPanel.generalPanel.objectModeChoice.SetChoice(5);
            }
            else if(EditorPrefabManager.PrefabsForDrawing[PrefabToPlaceID].fabbedObject is PlaceableObject)
            {
                editingPanel.generalPanel.objectModeChoice.SetChoice(6);
            }
            else if (EditorPrefabManager.PrefabsForDrawing[PrefabToPlaceID].fabbedObject is CollisionObject)
            {
                editingPanel.generalPanel.objectModeChoice.SetChoice(7);
            }
            else if (EditorPrefabManager.PrefabsForDrawing[PrefabToPlaceID].fabbedObject is ComboSpriteGameObject)
            {
                editingPanel.generalPanel.objectModeChoice.SetChoice(8);
            }
        }

        /// <summary>
        /// Prepares the move panel for the chosen layer, then turns on the layer-move flag.
        /// </summary>
        static internal void SelectNewLayerPosition(int layertomove)
        {
            MoveLayerPositionPanel.Setup(layertomove);
            MoveLayerPosition = true;
        }


        /// <summary>
        /// Reuses the existing loot table editor instance, setting it as the override before Init
        /// receives the table index and callback.
        /// </summary>
        internal static void GoToLootTableEditor(int lootTableIdx, Action<int> onAcceptedTable)
        {
            CurrentSpecialEditorModeOverride = lootTableEditor;
            lootTableEditor.Init(lootTableIdx, onAcceptedTable);
        }
    }
}
