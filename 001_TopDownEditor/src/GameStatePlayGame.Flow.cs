using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Microsoft.Xna.Framework;

using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    /// <summary>
    /// The flow of a game through the play state: beginning, loading and saving it, the intro,
    /// cutscenes, Fairweather visits, teleports, family events, input and the editor's preview.
    /// </summary>
    public partial class GameStatePlayGame
    {
        private static DevNoteManager devNoteManager;

        #region Starting and saving
        /// <summary>
        /// Starts a new game for the named player: fresh save data on its first day, the chosen
        /// looks, then the intro story.
        /// </summary>
        internal void BeginNewGame(string name, Gender gender, int hairColour, int skinColour)
        {
            saveData = new GameSaveData();
            saveData.AmendSaveData();
            ApplySaveDataTime();
            FullGameMode = true;
            GameScreenEntry = false;
            if (player != null)
            {
                player.Name = name;
                player.PlayerGender = gender;
            }
            SetHairColor(currentHair, hairColour, CharacterManager.GetCharacter(gender == Gender.Male ? "PlayerNewMale" : "PlayerNewFemale"));
            SetSkinColor(saveData.PlayerData.skinColor, skinColour, CharacterManager.GetCharacter(gender == Gender.Male ? "PlayerNewMale" : "PlayerNewFemale"));
            GenerationsManager.Load();
            monumentManagement.LoadHouseInfo();
            NewUI.Screens.IntroStory.Begin();
        }

        /// <summary>
        /// Loads the save and carries on from where it was made.
        /// </summary>
        internal void LoadSave(string saveName)
        {
            GameSaveData loaded = GameSaveData.LoadSave(saveName.EndsWith(".xml") ? saveName : System.IO.Path.Combine(BaseGame.SavePath, saveName + ".xml"));
            if (loaded == null)
            {
                return;
            }
            saveData = loaded;
            saveData.AmendSaveData();
            ApplySaveDataTime();
            FullGameMode = true;
            GameScreenEntry = false;
            currentIntroScreen = ScreensForIntro.FINISHED;
            foreach (KeyValuePair<int, List<ScriptableGameObject>> pair in saveData.RememberedGameObjectsPerLevel)
            {
                RememberedGameObjectsPerLevel[pair.Key] = pair.Value;
            }
            GenerationsManager.Load();
            monumentManagement.LoadHouseInfo();
            player.MovementComp.SetPosition(saveData.PlayerPosition.X, saveData.PlayerPosition.Y);
            if (!string.IsNullOrEmpty(saveData.MapName) && (currentMap == null || currentMap.MapName != saveData.MapName))
            {
                PrepareToLoadMap(saveData.MapName, "");
            }
        }

        /// <summary>
        /// The editor's preview from a save: loads it and starts its level.
        /// </summary>
        internal void LoadSaveAndStart(string saveName)
        {
            LoadSave(saveName);
            SetupForLevel();
        }

        private static void ApplySaveDataTime()
        {
            CURRENT_DAY = saveData.CurrentDay;
            CURRENT_SEASON = saveData.CurrentSeason;
            CURRENT_YEAR = saveData.CurrentYear;
            TimeOfDay = saveData.TimeOfDay;
            SeasonSpriteManager.CURRENT_SEASON = CURRENT_SEASON;
        }

        /// <summary>
        /// Saves under the current save name, keeping the date with it.
        /// </summary>
        internal static void AutoSave()
        {
            if (saveData == null)
            {
                return;
            }
            saveData.CurrentDay = CURRENT_DAY;
            saveData.CurrentSeason = CURRENT_SEASON;
            saveData.CurrentYear = CURRENT_YEAR;
            saveData.TimeOfDay = TimeOfDay;
            saveData.MapName = currentMap.MapName;
            saveData.AutoSave();
        }

        /// <summary>
        /// The state the editor's preview plays in: no demo, and save data to play on.
        /// </summary>
        internal void EditorStart()
        {
            DemoMode = false;
            DemoScreenEntry = false;
            currentIntroScreen = ScreensForIntro.FINISHED;
            if (saveData == null)
            {
                saveData = new GameSaveData();
                saveData.AmendSaveData();
            }
        }

        /// <summary>
        /// Starts play on the loaded level.
        /// </summary>
        internal void SetupForLevel()
        {
            Weather?.NewMap();
            SimManager.ActivateSimBasedOnLevel();
            GetOnscreenExtents();
            SortDrawnObjects();
        }

        /// <summary>
        /// The title screen of the game: the intro is waiting to be started.
        /// </summary>
        internal virtual void SetupForGame(BaseGame game)
        {
            currentIntroScreen = ScreensForIntro.TITLE;
            GameScreenEntry = true;
            EndScreen = false;
            SetupForDemo(game);
            DemoMode = false;
        }

        internal static void SetupRestartQuestion()
        {
            AskYesNoQuestion.AskQuestion("RESTART_QUESTION", RestartGame, null);
        }

        /// <summary>
        /// Clears the level of the sims that came and went on it.
        /// </summary>
        protected virtual void ClearScreen()
        {
            SimManager.TemporarySims.Clear();
            Projectiles.Clear();
        }

        /// <summary>
        /// Whether the mouse is over the state's debug controls; the play state shows none.
        /// </summary>
        internal virtual bool IsMouseInDebugControls()
        {
            return false;
        }

        /// <summary>
        /// A UI position was edited: the screens lay themselves out again.
        /// </summary>
        internal void EditedUIPosition()
        {
            ChangedResolution();
        }

        internal void UpdateControls()
        {
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Update();
            }
        }

        internal void DrawControls(BaseGame game)
        {
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Draw(game);
            }
        }
        #endregion

        #region Intro, fades and cutscenes
        internal static void IntroFadeIn()
        {
            FadeIn(3, Color.White);
        }

        /// <summary>
        /// Day one begins in the grotto, where Pott meets the player.
        /// </summary>
        internal static void StartIntro_Day1Pott()
        {
            currentIntroScreen = ScreensForIntro.FINISHED;
            GameScreenEntry = false;
            saveData.OverrideNPCRoutine((int)NPCLookup.Pott, NPCRoutineOverride.PottIntro);
            PrepareToLoadMap(Overview.MapLookup[INTROMAPID].LevelName, "");
        }

        internal static bool IsFadingOut()
        {
            return StartFadeOut != -1 && BaseGame.gametime.TotalGameTime.TotalSeconds < StartFadeOut + TimeToFadeOut;
        }

        /// <summary>
        /// A fade in drawn over the UI as well as the level.
        /// </summary>
        internal static void UIIncludedFadeIn(double timeToReveal, Color colorToFadeFrom)
        {
            FadeIn(timeToReveal, colorToFadeFrom);
        }

        /// <summary>
        /// Plays the named cutscene; the player waits until it has finished.
        /// </summary>
        internal static void StartCutscene(string cutsceneName)
        {
            CutsceneThing.InitCutscene(cutsceneName);
            CutsceneMode = true;
            player.SetPlayerMode(PlayerMode.NoPlayerControl);
        }

        /// <summary>
        /// As StartCutscene(name); fadeIn reveals the scene from black over a second.
        /// </summary>
        internal static void StartCutscene(string cutsceneName, bool fadeIn)
        {
            StartCutscene(cutsceneName);
            if (fadeIn)
                FadeIn(1, Color.Black);
        }

        internal static void StartWeddingCutscene(int partnerCharacterID)
        {
            CutsceneThing.Init();
            CutsceneThing.SetupCharacterTagLookup("Partner", partnerCharacterID, null);
            StartCutscene("Wedding");
        }

        private static void UpdateCutscene()
        {
            if (!CutsceneMode)
            {
                return;
            }
            CutsceneThing.Update();
            if (CutsceneThing.Finished)
            {
                CutsceneMode = false;
                player.SetPlayerMode(PlayerMode.FreeMove);
            }
        }
        #endregion

        #region Fairweather
        internal static void StartFairweatherIntro()
        {
            FairWeatherIntro = true;
        }

        /// <summary>
        /// Opens Fairweather's item choice; false when there is nothing to choose this year.
        /// </summary>
        internal static bool StartFairweatherChoice()
        {
            StartFairweatherChoices = uI_FairweatherItems.InitItems();
            uI_FairweatherItems.ChoosingItems = StartFairweatherChoices;
            return StartFairweatherChoices;
        }

        /// <summary>
        /// Leaves Fairweather for home. When the year's business was not done the purpose of the
        /// visit is kept for the next one.
        /// </summary>
        internal static void ReturnFromFairweather(bool yearHandled)
        {
            FairWeatherIntro = false;
            StartFairweatherChoices = false;
            uI_FairweatherItems.ChoosingItems = false;
            GrottoSequenceActive = false;
            if (yearHandled)
            {
                fairweatherPurpose = FairweatherState.NONE;
            }
            PrepareToLoadMap(Overview.MapLookup[WILLOWDOWNMAPID].LevelName, "");
        }

        /// <summary>
        /// After a sandbox visit's choice, home again.
        /// </summary>
        internal static void SandboxReturnFromFairweather()
        {
            ReturnFromFairweather(true);
        }

        /// <summary>
        /// Uprooting the family tree sends the player to Fairweather to choose a successor.
        /// </summary>
        internal static void UprootGoToFairweather()
        {
            fairweatherPurpose = FairweatherState.SUCCESSOR_UPROOT;
            PrepareToLoadMap(Overview.MapLookup[INTROMAPID].LevelName, "");
        }

        internal static bool HasFairweatherItem(FairweatherItemID item)
        {
            return saveData.PlayerData.FairweatherItems.Contains((int)item);
        }

        internal static void EnteredSandbox()
        {
            saveData.PlayerData.EnteredSandbox = true;
        }
        #endregion

        #region Travel
        /// <summary>
        /// Travels to the level's interactable of the type, arriving beside it.
        /// </summary>
        private static void TeleportTo(int mapID, InteractType arriveAt, TransportMethod method)
        {
            transportMethod = method;
            InteractableObject target = InteractablesOfType(arriveAt, mapID).FirstOrDefault();
            PrepareToLoadMap(Overview.MapLookup[mapID].LevelName, "");
            if (target != null)
            {
                gamemarker = target.GetNavPoint();
            }
        }

        internal static void InitiateGoddessTeleport(int mapID)
        {
            TeleportTo(mapID, InteractType.Teleporter, TransportMethod.GoddessTeleport);
        }

        internal static void InitiateRootwayTeleport(int mapID)
        {
            TeleportTo(mapID, InteractType.Rootway, TransportMethod.Rootway);
        }

        internal static void InitiateOuthouseTeleport(int mapID)
        {
            TeleportTo(mapID, InteractType.Outhouse, TransportMethod.Outhouse);
        }

        /// <summary>
        /// Opens the gates of the farm so the way off it is clear.
        /// </summary>
        internal static void OpenFarmGates()
        {
            foreach (InteractableObject gate in InteractablesOfType(InteractType.Gate, WILLOWDOWNMAPID))
            {
                gate.Open = true;
            }
            if (HousePreventionActive)
            {
                ToggleBlockage(false);
            }
        }

        /// <summary>
        /// Opens the level exit of that name.
        /// </summary>
        internal static void OpenLevelExit(string exitName)
        {
            Overview.SetLevelLinkState(exitName, true);
        }
        #endregion

        #region Family and sims
        internal static bool HasPartner()
        {
            return saveData.PlayerData.HasPartner();
        }

        /// <summary>
        /// Ends the player's marriage at the given cost in brass.
        /// </summary>
        internal static void DivorcePartner(int cost)
        {
            if (!saveData.PlayerData.HasPartner())
            {
                return;
            }
            player.ChangeBrass(-cost);
            saveData.SimsMarriedByPlayer.Remove(saveData.PlayerData.Partner);
            saveData.PlayerData.Partner = -1;
        }

        /// <summary>
        /// A dead NPC leaves the shops it worked in and the player's marriage.
        /// </summary>
        internal static void HandleNPCDied(int npcID)
        {
            foreach (Shop shop in saveData.SavedShops)
            {
                shop.HandleNPCDied(npcID);
            }
            if (saveData.PlayerData.Partner == npcID)
            {
                saveData.PlayerData.Partner = -1;
            }
        }

        /// <summary>
        /// Lets every sim decide again at once, after the player's tasks changed.
        /// </summary>
        internal static void HandleSimsOnTaskState()
        {
            foreach (ScriptSimBase sim in SimManager.PermanentSims)
            {
                if (sim.Active)
                {
                    sim.UpdateScript();
                }
            }
        }

        internal static bool IsGrandmasterRepGoalComplete(int repGoalLevel)
        {
            return saveData.PlayerData.grandmasterProgress.HasReachedRepGoal(repGoalLevel);
        }

        /// <summary>
        /// The week's offerings are made: the goddesses' points move to the week done.
        /// </summary>
        internal static void ReactToGoddessOfferingsChosen()
        {
            saveData.PlayerData.offeringData.PostGoddessDaySetup();
        }

        /// <summary>
        /// Shows the reputation a sale earned over the customer.
        /// </summary>
        internal static void RepReaction(MovementComponent customer, int reputation)
        {
            BaseGame.AddTempText((reputation > 0 ? "+" : "") + reputation + " rep", reputation > 3 ? Color.Green : reputation < 0 ? Color.Red : Color.White, customer.Centre - BaseGame.PixelWindowRect.Location.ToVector2(), 2);
        }

        /// <summary>
        /// Plays the player as one of the characters, the adults being 117 and 118.
        /// </summary>
        internal static void SetPlayerCharacter(int characterIndex)
        {
            player.animComponent.SetAnimInfo(CharacterManager.Characters[characterIndex]);
        }

        /// <summary>
        /// The player's hair colour, used by the player's palette when a character is drawn.
        /// </summary>
        internal static void SetHairColor(int oldColour, int newColour, CharacterInfo character)
        {
            if (oldColour != newColour)
            {
                currentHair = newColour;
                PlayerPalette.Set("Hair", newColour);
            }
        }

        internal static void SetSkinColor(int oldColour, int newColour, CharacterInfo character)
        {
            if (oldColour != newColour)
            {
                if (saveData != null)
                {
                    saveData.PlayerData.skinColor = newColour;
                }
                PlayerPalette.Set("Skin", newColour);
            }
        }

        private static MonoProtoFramework.NewSprites.PaletteSwapInstance playerPalette;
        internal static MonoProtoFramework.NewSprites.PaletteSwapInstance PlayerPalette
        {
            get { return playerPalette ?? (playerPalette = new MonoProtoFramework.NewSprites.PaletteSwapInstance("Player")); }
        }

        /// <summary>
        /// The intro text screen shows the player with this hair colour.
        /// </summary>
        internal static void SetIntroTextScreen(int hairColour)
        {
            currentIntroScreen = ScreensForIntro.TITLE;
            PlayerPalette.Set("Hair", hairColour);
        }

        internal static void SetCameraFollow(ScriptSimBase sim)
        {
            cameraFollow = sim;
            player.Freecam = true;
        }

        internal static void ClearAICameraFollow()
        {
            cameraFollow = null;
            player.Freecam = false;
        }
        #endregion

        #region Feedback mode
        internal static void SwitchToFeedbackMode()
        {
            FeedbackMode = true;
            devNoteManager = new DevNoteManager();
            showOptions = false;
        }

        internal static void ExitFeedbackMode()
        {
            FeedbackMode = false;
            devNoteManager?.Cleanup();
            devNoteManager = null;
        }
        #endregion

        #region Input
        private static bool LeftIsPrimary { get { return ConfigSetup.IsLeftPrimary; } }

        internal static bool IsPrimaryMouseButtonClicked()
        {
            return LeftIsPrimary ? BaseGame.mouseInput.mouseLeftClicked : BaseGame.mouseInput.mouseRightClicked;
        }

        internal static bool IsSecondaryMouseButtonClicked()
        {
            return LeftIsPrimary ? BaseGame.mouseInput.mouseRightClicked : BaseGame.mouseInput.mouseLeftClicked;
        }

        internal static bool IsPrimaryMouseButtonPressed()
        {
            return LeftIsPrimary ? BaseGame.mouseInput.mouseLeftPressed : BaseGame.mouseInput.mouseRightPressed;
        }

        internal static bool IsSecondaryMouseButtonPressed()
        {
            return LeftIsPrimary ? BaseGame.mouseInput.mouseRightPressed : BaseGame.mouseInput.mouseLeftPressed;
        }

        internal static bool IsPrimaryMouseButtonJustPressed()
        {
            return LeftIsPrimary ? BaseGame.mouseInput.MouseLeftButtonJustPressed : BaseGame.mouseInput.MouseRightButtonJustPressed;
        }

        internal static bool IsSecondaryMouseButtonJustPressed()
        {
            return LeftIsPrimary ? BaseGame.mouseInput.MouseRightButtonJustPressed : BaseGame.mouseInput.MouseLeftButtonJustPressed;
        }

        /// <summary>
        /// A just-pressed primary button that is then used up, so nothing else takes the same
        /// press this frame.
        /// </summary>
        internal static bool IsPrimaryMouseButtonJustPressedFlagUse()
        {
            if (!IsPrimaryMouseButtonJustPressed())
            {
                return false;
            }
            if (LeftIsPrimary)
            {
                BaseGame.mouseInput.mouseLeftPressedLastFrame = true;
            }
            else
            {
                BaseGame.mouseInput.mouseRightPressedLastFrame = true;
            }
            return true;
        }

        /// <summary>
        /// The help key: F1, or Back on a pad.
        /// </summary>
        internal static bool WasHelpKeyPressed()
        {
            return BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.F1, false) || BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.Back);
        }

        /// <summary>
        /// The game reads its key bindings while its options screen is shut.
        /// </summary>
        public override bool CheckKeybindings()
        {
            return !showOptions;
        }

        /// <summary>
        /// While UI positions are edited or the screenshot tools are up the pad is left alone.
        /// </summary>
        public override bool GamepadDisabled()
        {
            return EditUIPositions || ScreenshotDevMode;
        }
        #endregion

        #region Editor hooks
        /// <summary>
        /// While the window is inactive the music fades still finish.
        /// </summary>
        public override void UpdateWhileInactive(GameTime gameTime)
        {
            UpdateMusic();
        }

        /// <summary>
        /// Combat's hit effects go on while the rest is held by a hit stop.
        /// </summary>
        public override void UpdateEvenDuringHitStop(GameTime gameTime, BaseGame game)
        {
            if (Combat.Combat.Instance != null && Combat.Combat.Instance.Active)
            {
                Combat.Combat.Instance.UpdateEvenDuringHitStop();
            }
        }

        public override void Cleanup()
        {
            StopMusic();
            ambient?.Stop();
            nightAmbient?.Stop();
            mineAmbient?.Stop();
        }

        public override void Dispose()
        {
            Cleanup();
            TitleSound?.Stop();
            base.Dispose();
        }

        /// <summary>
        /// Editing controls for each public field of the data: a tick box for each true/false,
        /// a text box for each number, text or choice; changed is called after each edit.
        /// </summary>
        internal static GUIControlCollection SetupDebugForClass<T>(T data, Point position, Action<EditorMode> setTempEditorMode, Action changed)
        {
            GUIControlCollection collection = new GUIControlCollection(data.GetType().Name);
            collection.UpdateLocation(position.X, position.Y);
            int ypos = position.Y + 30;
            foreach (FieldInfo field in data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo edited = field;
                Rectangle rect = new Rectangle(position.X + 160, ypos, 200, 30);
                collection.AddControl(new GUIControlLabel(new Rectangle(position.X, ypos, 150, 30), field.Name));
                if (field.FieldType == typeof(bool))
                {
                    GUIControlCheckbox checkbox = new GUIControlCheckbox(rect, "", (bool)field.GetValue(data), false);
                    checkbox.EnabledChanged = () => { edited.SetValue(data, checkbox.Checked); changed?.Invoke(); };
                    collection.AddControl(checkbox);
                }
                else if (field.FieldType.IsPrimitive || field.FieldType.IsEnum || field.FieldType == typeof(string))
                {
                    GUIControlTextBox textBox = new GUIControlTextBox(rect, Convert.ToString(field.GetValue(data)));
                    textBox.NameChanged = text =>
                    {
                        try
                        {
                            edited.SetValue(data, edited.FieldType.IsEnum ? Enum.Parse(edited.FieldType, text) : Convert.ChangeType(text, edited.FieldType));
                            changed?.Invoke();
                        }
                        catch (Exception)
                        {
                            BaseGame.AddBanner("Not a value for " + edited.Name + ": " + text, Color.Red);
                        }
                    };
                    collection.AddControl(textBox);
                }
                else
                {
                    object value = field.GetValue(data);
                    collection.AddControl(new GUIControlLabel(rect, value is System.Collections.ICollection items ? items.Count + " entries" : Convert.ToString(value)));
                }
                ypos += 35;
            }
            return collection;
        }
        #endregion

        #region Test modes
        internal static void FakeInsectCollection()
        {
            for (int i = 0; i < LootManager.FullItemList.Count; i++)
            {
                if (Component_Inventory.MatchesFilter(i, FilterForItems.INSECT))
                {
                    saveData.PlayerData.AcquiredInsects.Add(i);
                }
            }
        }

        /// <summary>
        /// The player knows everything about every NPC.
        /// </summary>
        internal void FakeKnownInfo()
        {
            foreach (ScriptSimBase sim in SimManager.PermanentSims.OfType<ScriptSim_NPC>())
            {
                KnownNPCInfo info = new KnownNPCInfo();
                foreach (InfoType infoType in Enum.GetValues(typeof(InfoType)))
                {
                    info.Add(infoType);
                }
                saveData.PlayerData.KnownInfo[sim.UniqueID] = info;
            }
        }

        /// <summary>
        /// The larder gets every goddess offering food at each star rating.
        /// </summary>
        internal static void GoddessItemFullMix()
        {
            for (int i = 0; i < LootManager.FullItemList.Count; i++)
            {
                if (Component_Inventory.MatchesFilter(i, FilterForItems.GODDESS_FOOD))
                {
                    for (int rating = 1; rating <= 5; rating++)
                    {
                        saveData.PlayerData.newLarder.TryToAddOneItem(i, rating);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the player's sack with food at random star ratings.
        /// </summary>
        internal static void RandomRatingItemsInSack()
        {
            for (int i = 0; i < LootManager.FullItemList.Count; i++)
            {
                if (Component_Inventory.MatchesFilter(i, FilterForItems.FOOD))
                {
                    PickupableObject pickup = LootManager.GetNewPickupableBasedOnID(i);
                    pickup.StarRating = BaseGame.randgenerator.Next(1, 6);
                    player.StoreObject(pickup, false);
                }
            }
        }
        #endregion
    }
}
