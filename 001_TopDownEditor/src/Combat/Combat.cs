/*
 * Runs one dungeon combat session from start to finish. Begin sets the mode, generates a room
 * layout and creates the Player. LoadNextRoom then clears the previous room, gets the next room
 * from the generator or the tutorial builder, and queues that room's opponents as pending spawns.
 * Each frame, Update moves the camera, nodes, player, pets and opponents, moves the room from its
 * intro into battle, and records defeated opponents. Once nothing is alive or pending, it declares
 * victory and leads to loot and to navigation buttons that call Player.Leave. Twelve fixed
 * CharacterNode slots back every lookup. The static Instance and several static managers point at
 * the most recently constructed Combat.
 */
namespace TopDownEditor.Combat;

using System;
using System.Collections.Generic;
using System.Linq;
using Items;
using MonoProtoFramework;
using MonoProtoFramework.Audio;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using NewUI;
using NewUI.Overlays;
using Weather;
using AI;
using Pets;
using UI;
using Microsoft.Xna.Framework.Input;

class Combat
{
    /// <summary>
    /// Top-left corner of the view in world space. Update adds (640, 360) to it to get the midpoint
    /// it passes to BaseGame.camera.
    /// </summary>
    private Vector2 camera;

    public CombatTutorial Tutorial { get; private set; }
    public Modes Mode { get; private set; }

    /// <summary>
    /// Arena position the camera follows. It is zero in Normal mode and set to fixed coordinates in
    /// each tutorial.
    /// </summary>
    public Vector2 CombatLocationV { get; private set; }
    /// <summary>
    /// Derived from CombatLocationV through ToPoint, so fractional parts are dropped rather than
    /// rounded.
    /// </summary>
    public Point CombatLocationP { get { return CombatLocationV.ToPoint(); } }

    public List<ItemLookup> UsedEffigies { get; set; }
    public Effigy Effigy { get; set; }
    public Jogon Jogon { get; private set; }
    public Moon Moon { get; private set; }

    public bool CutsceneMode { get; set; }

    public bool Active { get; private set; }
    public bool BattleWon { get; private set; }
    public bool Interior { get; set; }
    public CombatUI UI { get; private set; }

    public CharacterNode MouseOverNode { get; private set; }
    public CharacterNode SelectedNode { get; private set; }

    public Player Player { get; private set; }
    /// <summary>
    /// Includes pending spawns, so opponents added this frame count as present until Update merges
    /// them at the end of its battle block.
    /// </summary>
    public int CountOpponents { get { return opponents.Count + opponentsToAdd.Count; } }

    /// <summary>
    /// Tally per entity type for the whole run. Begin clears it, LoadNextRoom does not.
    /// </summary>
    public Dictionary<CombatEntityType, int> TotalOpponentsDefeatedTypes { get; private set; }
    /// <summary>
    /// Maps each opponent defeated in the current room to the weapon equipped in the UI toggle at
    /// that moment. Cleared on every room load.
    /// </summary>
    public Dictionary<Character, PickupableObject> OpponentsDefeated { get; private set; }
    /// <summary>
    /// Same mapping as OpponentsDefeated but kept across the whole run. Only Begin clears it.
    /// </summary>
    public Dictionary<Character, PickupableObject> TotalOpponentsDefeated { get; private set; }

    /// <summary>
    /// Counts only frames in which the UI is not pausing time. Reset in Begin.
    /// </summary>
    public int TotalFrames { get; private set; }

    public Background Background { get; private set; }
    public RescueNPC RescueNPC { get; private set; }

    /// <summary>
    /// Yields the Player followed by live opponents. Pets, pending spawns and
    /// defeated-but-remaining opponents are not included.
    /// </summary>
    public IEnumerable<Character> AllCharacters()
    {
        yield return Player;
        foreach (Character opp in opponents)
            yield return opp;
    }

    /// <summary>
    /// Assigned in the constructor, so it refers to the last Combat built. The static
    /// SetCurrentRoom helpers act on it.
    /// </summary>
    public static Combat Instance { get; private set; }

    public enum Modes
    {
        Normal,
        MeleeTutorial,
        RangedTutorial
    }

    enum CutSceneState
    {
        Intro,
        Battle,
        Outro
    }
    /// <summary>
    /// Set to Intro on every room load. Update switches it to Battle, and CutsceneMode stays true
    /// while it is anything other than Battle.
    /// </summary>
    CutSceneState cutSceneState;

    /// <summary>
    /// Kept between 1 and 10 by LoadNextRoom. It also decides whether the Deeper button is offered.
    /// </summary>
    public int CurrentLevel = 1;
    /// <summary>
    /// SelectNextRoom compares this with DungeonLayout.Count to detect the final room.
    /// </summary>
    public int CurrentRoomNumber = 1;

    /// <summary>
    /// Fixed draw set rebuilt in Begin: the Player and every node. DrawObjects adds it each frame.
    /// </summary>
    List<IDraw> iDraws;
    public List<CharacterNode> playerNodes;
    public List<CharacterNode> opponentNodes;
    public List<CharacterNode> petNodes;
    public List<CharacterNode> obstacleNodes;
    public List<CharacterNode> allNodes;

    public List<Character> opponents;
    public List<Character> opponentsToAdd;
    /// <summary>
    /// Opponents whose RemainAfterDefeat is set. They are still drawn but are no longer updated,
    /// counted or recorded in the defeat dictionaries.
    /// </summary>
    List<Character> opponentsDefeatedButRemaining;
    public List<Character> pets;
    public List<PickupableObject> LootItems;

    /// <summary>
    /// Fractional accumulator for enemy speed. Each frame adds CombatSpeed/100 and each whole unit
    /// runs one opponent update. At 50 the opponents update every other frame. At 150 they
    /// alternate between one and two updates per frame.
    /// </summary>
    float enemySpeedCounter;

    /// <summary>
    /// Kept so UpdateEvenDuringHitStop can read which navigation button is selected. Both are
    /// nulled once the navigation root is no longer current.
    /// </summary>
    UIButton buttonDeeper;
    UIButton buttonContinue;
    public int LootMoney;
    /// <summary>
    /// Both bans are reset to false on every room load.
    /// </summary>
    public bool BanBagDrop;
    public bool BanStaminaBalls;

    /// <summary>
    /// Objects allowed to draw during a crit stop. Emptied once the hit stop has ended.
    /// </summary>
    List<IDraw> critStopDraws;

    public readonly AI.CombatAIManager CombatAIManager;
    public readonly CombatLog CombatLog;
    public bool critStop { get; private set; }

    /// <summary>
    /// Room sequence built by CombatGenerator in Begin. Its length is the number of rooms in the
    /// run.
    /// </summary>
    public List<CombatRoomType> DungeonLayout;
    public CombatRoom CurrentRoom;
    public CombatDungeonType DungeonType;

    public bool Won;

    #region Create

    /// <summary>
    /// One-time setup: loads combat data, builds the twelve nodes and the helper objects, and
    /// registers this instance with the static managers. Per-run state is reset later in Begin.
    /// </summary>
    public Combat()
    {
        CombatDataManager.Load();

        playerNodes = new()
        {
            new CharacterNode(CharacterNode.Locations.PlayerTop, this),
            new CharacterNode(CharacterNode.Locations.PlayerMiddle, this),
            new CharacterNode(CharacterNode.Locations.PlayerBottom, this),
        };
        petNodes = new()
        {
            new CharacterNode(CharacterNode.Locations.PetTop, this),
            new CharacterNode(CharacterNode.Locations.PetBottom, this),
        };
        opponentNodes = new()
        {
            new CharacterNode(CharacterNode.Locations.OpponentTop, this),
            new CharacterNode(CharacterNode.Locations.OpponentLeft, this),
            new CharacterNode(CharacterNode.Locations.OpponentRight, this),
            new CharacterNode(CharacterNode.Locations.OpponentBottom, this),
        };
        obstacleNodes = new()
        {
            new CharacterNode(CharacterNode.Locations.ObstacleTop, this),
            new CharacterNode(CharacterNode.Locations.ObstacleMiddle, this),
            new CharacterNode(CharacterNode.Locations.ObstacleBottom, this),
        };

        critStopDraws = new(8);

        Jogon = new();
        Moon = new();

        // Order is player, opponent, pet, obstacle. UpdateNodes keeps the earlier node when two
        // are equally close to the mouse.
        allNodes = new(12);
        foreach (CharacterNode n in playerNodes) allNodes.Add(n);
        foreach (CharacterNode n in opponentNodes) allNodes.Add(n);
        foreach (CharacterNode n in petNodes) allNodes.Add(n);
        foreach (CharacterNode n in obstacleNodes) allNodes.Add(n);

        pets = new(2);

        opponents = new(4);
        opponentsDefeatedButRemaining = new();
        opponentsToAdd = new(4);
        OpponentsDefeated = new(4);
        TotalOpponentsDefeated = new(4);
        TotalOpponentsDefeatedTypes = new();

        LootItems = new(32);

        iDraws = new(32);

        CombatLog = new(this);
        UI = new(this);

        CombatAIManager = new AI.CombatAIManager(this);

        // These static managers, and Instance below, act on whichever Combat was constructed last.
        CombatStatsManager.CurrentCombat = this;
        CombatBuffManager.CurrentCombat = this;
        CombatGenerator.CurrentCombat = this;
        CombatGenerator.HasJackpot = false;

        UsedEffigies = new();

        Instance = this;
    }

    #endregion

    #region Start/End

    /// <summary>
    /// Starts a run. UI.Create must come before the mode switch because the tutorial cases set
    /// items on UI.WeaponToggle. The Player must exist before LoadNextRoom because that method
    /// calls Player.SetGoToNode.
    /// </summary>
    public void Begin(Modes mode, CombatDungeonType dungeon)
    {
        Won = false;

        Active = true;
        Mode = mode;
        DungeonType = dungeon;

        Input.SetBindings();
        TotalFrames = 0;

        Effigy = null;
        UsedEffigies.Clear();

        Background = new(this);

        UI.Create();

        switch (mode)
        {
            // Normal mode opens the loadout screen and places the arena at the origin, with the
            // camera snapped to it.
            case Modes.Normal:
                new UI.Loadout(UIManagerBase.Instance.AddNewRoot());

                CombatLocationV = Vector2.Zero;
                camera = Vector2.Zero;

                PlayMusic();
                break;
            // Tutorial modes start the camera at the current world view, so Update eases it toward
            // the fixed arena position.
            case Modes.MeleeTutorial:

                CombatLocationV = new(1730, 2260);
                Tutorial = new CombatTutorial(CombatTutorial.Modes.Melee);

                PickupableObject po = GameStatePlayGame.player.Inventory.GrabFirstItemOfType(FilterForItems.WEAPONS);
                Instance.UI.WeaponToggle.SetItems(po, null);

                // For example, a world camera midpoint of (2000, 2500) gives a start of (1360,
                // 2140). Update then closes 10% of the gap to (1730, 2260) each frame.
                camera = BaseGame.camera.MidPoint - new Vector2(640, 360);
                break;

            case Modes.RangedTutorial:

                CombatLocationV = new(7930, 1596);
                Tutorial = new CombatTutorial(CombatTutorial.Modes.Ranged);

                // The ranged tutorial falls back to a new Tin_Sword when the inventory holds no
                // weapon. The melee case grabs a weapon without this check.
                PickupableObject po2 = GameStatePlayGame.player.Inventory.HasAtLeastOneFromFilter(FilterForItems.WEAPONS) ? GameStatePlayGame.player.Inventory.GrabFirstItemOfType(FilterForItems.WEAPONS) : LootManager.GetNewPickupableBasedOnID(ItemLookup.Tin_Sword);

                Instance.UI.WeaponToggle.SetItems(po2, null);

                camera = BaseGame.camera.MidPoint - new Vector2(640, 360);
                break;
        }

        // Counters are reset before the layout is generated, so the first LoadNextRoom call starts
        // at room 1, level 1.
        CurrentLevel = 1;
        CurrentRoomNumber = 1;

        CombatGenerator.Reset();
        DungeonLayout = CombatGenerator.GenerateLayout(DungeonType);
        TotalOpponentsDefeatedTypes.Clear();
        TotalOpponentsDefeated.Clear();

        CombatLog.LogMessage($"Dungeon layout for {DungeonType}, {string.Join(", ", DungeonLayout)}");

        Player = new Player(this);

        // Called with direction None, so neither the room number nor the level is advanced for the
        // first room.
        LoadNextRoom(Player.LeaveDirections.None, true);

        if(mode == Modes.RangedTutorial)
        {
            // Runs after the room load has positioned the Player.
            Instance.Player.SetBow();
        }

        // Pets are cleared here, so AddPet calls made afterwards start again from the PetTop slot.
        pets.Clear();

        Player.Enter(mode);

        // Rebuilt after the Player is created, because the list holds that Player object.
        iDraws.Clear();
        iDraws.Add(Player);
        iDraws.AddRange(playerNodes);
        iDraws.AddRange(petNodes);
        iDraws.AddRange(opponentNodes);
        iDraws.AddRange(obstacleNodes);

        LootItems.Clear();
        LootMoney = 0;
    }

    /// <summary>
    /// The first pet takes PetTop and every later pet takes PetBottom. Sheep and Pig both create a
    /// Sheep. Unlisted animal types add no pet, but the animal is still passed to
    /// CombatBuffManager.HandlePet.
    /// </summary>
    public void AddPet(ScriptSim_Animal animal)
    {
        CharacterNode.Locations pos = pets.Count == 0 ? CharacterNode.Locations.PetTop : CharacterNode.Locations.PetBottom;

        switch (animal.animalType)
        {
            case AnimalType.Dog:
                pets.Add(new Dog(this, pos, animal));
                break;
            case AnimalType.Cat:
                pets.Add(new Cat(this, pos, animal));
                break;
            case AnimalType.Sheep:
            case AnimalType.Pig:
                pets.Add(new Pets.Sheep(this, pos, animal));
                break;
            case AnimalType.Bumpa:
                pets.Add(new Pets.Bumpa(this, pos, animal));
                break;
            case AnimalType.Owl:
                pets.Add(new Pets.Owl(this, pos, animal));
                break;
            default:
                break;
        }

        CombatBuffManager.HandlePet(animal);
    }

    /// <summary>
    /// Tears down the UI and marks the combat inactive. A tutorial run only drops its Tutorial.
    /// Otherwise, if a map is loaded and no restart is pending, it exits through the current map's
    /// first level link, flags a save, and reports the dungeon, the level reached and Won.
    /// </summary>
    public void End()
    {
        UI.Destroy();
        Active = false;

        if(Tutorial != null)
        {
            Tutorial = null;
        }
        else if (GameStatePlayGame.currentMap != null && !GameStatePlayGame.GameRestart)
        {
            GameStatePlayGame.ClearMusicID();

            GameStatePlayGame.HandlePlayerLevelExit(GameStatePlayGame.Overview.MapLookup[GameStatePlayGame.GetCurrentMapID()].LevelLinks[0]);
            Renderer.Instance.InstantMaxTransitionLerp();

        GameStatePlayGame.SaveAfterLevelLoaded = true;
        AchievementEventManager.OnCompletedDungeon(DungeonType, CurrentLevel, Won);
        }

        // The null check covers End being called before any Player was created.
        Player?.HealthBar.End();
    }

    /// <summary>
    /// Moves to the next room and rebuilds per-room state. Passing andAddOpponents false lets a
    /// caller change CurrentRoom.Spawns before AddOpponents runs.
    /// </summary>
    public void LoadNextRoom(Player.LeaveDirections direction = Player.LeaveDirections.None, bool andAddOpponents = true)
    {
        // With no previous room this treats the old type as Combat, so the first room fades the
        // music only if it is not a combat room.
        CombatRoomType oldRoomType = CurrentRoom == null ? CombatRoomType.Combat : CurrentRoom.RoomType;

        Player.SetGoToNode(GetNode(CharacterNode.Locations.PlayerMiddle), 0.5f, float.MaxValue);

        // Anti-farm
        BanBagDrop = false;
        BanStaminaBalls = false;

        switch (direction)
        {
            // The Deeper path advances the room number and the level. Leaving a Campfire room this
            // way adds three levels instead of one, capped at 10: from level 8 at a campfire,
            // min(11, 10) gives 10.
            case Player.LeaveDirections.Up:
                CurrentRoomNumber++;
                if (CurrentRoom.RoomType == CombatRoomType.Campfire)
                    CurrentLevel = Math.Min(CurrentLevel + 3, 10);
                else
                    CurrentLevel = Math.Min(CurrentLevel + 1, 10);
                break;
            // Continue advances only the room number, so the level stays the same.
            case Player.LeaveDirections.Right:
                CurrentRoomNumber++;
                break;
        }

        // Advances game time on rooms 3, 5, 7 and so on, but not at hour 23 of day 14 in season 4.
        if (CurrentRoomNumber > 1 && CurrentRoomNumber % 2 == 1 && !IsHourBeforeNewYear())
            GameStatePlayGame.AddHour();

        BattleWon = false;
        cutSceneState = CutSceneState.Intro;

        // Clears all per-room state before the new room is chosen, so nothing from the previous
        // room carries over.
        opponents.Clear();
        opponentsToAdd.Clear();
        OpponentsDefeated.Clear();
        opponentsDefeatedButRemaining.Clear();
        Items.Item.ClearAll();
        Effect.ClearAll();
        RescueNPC = null;

        bool isMeatDungeon;
        // Both tutorial modes use the same hand-built room. Every other mode asks the generator.
        switch (Mode)
        {
            default:
                CurrentRoom = CombatGenerator.GetNextRoom(this);
                break;
            case Modes.MeleeTutorial:
            case Modes.RangedTutorial:
                CurrentRoom = MeleeTutorialRoom();
                break;
        }

        switch (CurrentRoom.RoomType)
        {
            case CombatRoomType.RescueRoom:
                var task = GameStatePlayGame.player.ptm.GetRelevantRescueTask();
                // A rescue room whose task is special gets no RescueNPC, so RescueNPC stays null
                // from the reset above.
                if (!task.IsSpecial)
                {
                    RescueNPC = new RescueNPC(task, this);
                }
                break;
        }

        // Every node is re-enabled and its base position recomputed for the new room.
        foreach (CharacterNode node in allNodes)
        {
            node.Disabled = CharacterNode.DisabledModes.Normal;
            node.ResetBasePosition(Vector2.Zero);
        }

        isMeatDungeon = (DungeonType == CombatDungeonType.Jabberwock);
        Background.RandomiseBackdrop(isMeatDungeon);

        // Interior is true in Toughwood from level 7 and always true in the tutorials.
        Interior = DungeonType == CombatDungeonType.Toughwood && CurrentLevel >= 7;

        if (Mode == Modes.MeleeTutorial || Mode == Modes.RangedTutorial)
            Interior = true;

        if (andAddOpponents)
            AddOpponents();

        // Runs after opponents are queued. Music fades only when the room type differs from the
        // previous room's type.
        Background.Setup(this, isMeatDungeon);
        //Change music if applicable
        if (CurrentRoom.RoomType != oldRoomType)
            GameStatePlayGame.FadeOutMusic();
    }


    /// <summary>
    /// Campfire and Interactive rooms put a single object at OpponentLeft directly into the live
    /// opponents. All other room types queue every spawn from CurrentRoom.Spawns as pending.
    /// </summary>
    internal void AddOpponents()
    {
        CombatRoomType roomType = CurrentRoom.RoomType;

        switch (roomType)
        {
            case CombatRoomType.Campfire:
                opponents.Add(new Campfire(this, CharacterNode.Locations.OpponentLeft));
                break;
            case CombatRoomType.Interactive:
                opponents.Add(new WishingWell(this, CharacterNode.Locations.OpponentLeft));
                break;
            default:
                foreach (var pair in CurrentRoom.Spawns)
                {
                    AddOpponent(pair.Key, pair.Value);

                    CombatRoomSpawn spawn = pair.Value;
                    // Relies on AddOpponent appending to opponentsToAdd when instantlyForDebug is
                    // false, so Last() is the opponent that was just created.
                    if (spawn.LootDrop != null)
                        opponentsToAdd.Last().Loot.Add(spawn.LootDrop.Value);
                }
                break;
        }
    }

    /// <summary>
    /// True only when all three game-clock values match: hour 23, day 14 and season 4.
    /// </summary>
    bool IsHourBeforeNewYear()
    {
        return GameStatePlayGame.TimeOfDay == 23 && GameStatePlayGame.CURRENT_DAY == 14 && GameStatePlayGame.CURRENT_SEASON == 4;
    }

    public void PlayMusic()
    {
        // Plays the reprieve track while the loadout screen is open or the room is not a combat
        // room. A null room also counts, because null?.RoomType is never equal to Combat.
        if (UIManagerBase.Instance.CurrentRoot?.Tag == "CombatLoadout" || CurrentRoom?.RoomType != CombatRoomType.Combat)
            GameStatePlayGame.SwitchMusic("Combat\\combat reprieve");
        else
        {
            if (DungeonType == CombatDungeonType.Jabberwock)
            {
                // Sets up the Jabberwock track in the cache the first time it is needed, then
                // plays it as temporary music.
                if (!NAudioMusicManager.IsMusicReadyToPlay("Jabberfight"))
                    NAudioMusicManager.SetupCachedMusic("Jabberfight", ConfigSetup.GetMusicVolume(), LoopingState.Looping);
                GameStatePlayGame.SwitchInTempMusic(NAudioMusicManager.CachedAudioMusic["Jabberfight"]);
            }
            else
                GameStatePlayGame.SwitchMusic("Combat\\combat");
        }
    }
    public void StopMusic()
    {
        GameStatePlayGame.FadeOutMusic();
    }

    /// <summary>
    /// Stores room - 1 because LoadNextRoom with Right adds one back. Asking for room 5 gives 4,
    /// then 5. The level is kept as given, since the Right direction never changes it.
    /// </summary>
    public static void SetCurrentRoom(int room, int level)
    {
        Combat.Instance.CurrentRoomNumber = room - 1;
        Combat.Instance.CurrentLevel = level;
        Combat.Instance.LoadNextRoom(Player.LeaveDirections.Right);
    }

    /// <summary>
    /// Loads room 2 at level 1 without spawns, then puts the special spawn at OpponentLeft. The
    /// generated room's other spawns are still queued alongside it. In Campfire or Interactive
    /// rooms AddOpponents ignores Spawns, so the special spawn would not appear.
    /// </summary>
    public static void SetCurrentRoom_SpecialMonster(CombatRoomSpawn.Specials special)
    {
        Instance.CurrentRoomNumber = 1;
        Instance.CurrentLevel = 1;
        Combat.Instance.LoadNextRoom(Player.LeaveDirections.Right, false);

        Combat.Instance.CurrentRoom.Spawns[CharacterNode.Locations.OpponentLeft] = new CombatRoomSpawn(special);
        Instance.AddOpponents();
    }

    /// <summary>
    /// Shared by both tutorial modes. The room has no spawns and grants one one-star Hob_Tooth as a
    /// bonus drop.
    /// </summary>
    CombatRoom MeleeTutorialRoom()
    {
        var ret = new CombatRoom();

        ret.RoomType = CombatRoomType.MeleeTutorial;

        ret.BonusDrops.Add(new()
        {
            ItemType = ItemLookup.Hob_Tooth,
            Quantity = 1,
            StarRating = 1,
        });

        return ret;
    }

    #endregion

    /// <summary>
    /// Queues the character. It becomes live when Update merges pending opponents at the end of its
    /// battle block.
    /// </summary>
    public void AddOpponent(Character character)
    {
        opponentsToAdd.Add(character);
    }

    /// <summary>
    /// Pad 2 maps to OpponentLeft, 1 to OpponentTop, 0 to OpponentRight and any other value to
    /// OpponentBottom. Any opponent already on that node is destroyed, then the new one is added
    /// straight to the live list.
    /// </summary>
    public void AddOpponent_Debug(CombatEntityType entity, int enemyPad)
    {
        if (!Active)
        {
            BaseGame.AddBanner($"This command is for combat only");
            return;
        }

        var nodeLoc = enemyPad switch
        {
            2 => CharacterNode.Locations.OpponentLeft,
            1 => CharacterNode.Locations.OpponentTop,
            0 => CharacterNode.Locations.OpponentRight,
            _ => CharacterNode.Locations.OpponentBottom
        };

        foreach (var opp in Instance.opponents)
        {
            if (opp.Node.Location == nodeLoc)
                opp.InstantDestroy(null);
        }

        AddOpponent(nodeLoc, new CombatRoomSpawn(entity), true);
    }

    /// <summary>
    /// Maps an entity type to its class. Elite, Greater and RangedTarget variants pass true as the
    /// extra constructor argument. A type not listed here throws.
    /// </summary>
    public void AddOpponent(CharacterNode.Locations location, CombatRoomSpawn spawn, bool instantlyForDebug = false)
    {
        var listToUse = instantlyForDebug ? opponents : opponentsToAdd;

        switch (spawn.EntityType)
        {
            case CombatEntityType.Hob:
                listToUse.Add(new Hob(this, location));
                break;
            case CombatEntityType.Lob:
                listToUse.Add(new Lob(this, location));
                break;
            case CombatEntityType.Nob:
                listToUse.Add(new Nob(this, location));
                break;
            case CombatEntityType.Nymph:
                listToUse.Add(new Nymph(this, location));
                break;
            case CombatEntityType.ForestHag:
                listToUse.Add(new ForestHag(this, location));
                break;
            case CombatEntityType.EliteForestHag:
                listToUse.Add(new ForestHag(this, location, true));
                break;
            case CombatEntityType.Fachen:
                listToUse.Add(new Fachen(this, location));
                break;
            case CombatEntityType.EliteFachen:
                listToUse.Add(new Fachen(this, location, true));
                break;
            case CombatEntityType.Croaker:
                listToUse.Add(new Croaker(this, location));
                break;
            case CombatEntityType.Spriggan:
                listToUse.Add(new Spriggan(this, location));
                break;
            case CombatEntityType.WaterHag:
                listToUse.Add(new WaterHag(this, location));
                break;
            case CombatEntityType.GreaterNob:
                listToUse.Add(new Nob(this, location, true));
                break;
            case CombatEntityType.EliteWaterHag:
                listToUse.Add(new WaterHag(this, location, true));
                break;
            case CombatEntityType.Remnant:
                listToUse.Add(new Remnant(this, location));
                break;
            case CombatEntityType.NightHag:
                listToUse.Add(new NightHag(this, location));
                break;
            case CombatEntityType.Ogyr:
                listToUse.Add(new Ogyr(this, location));
                break;
            case CombatEntityType.EliteOgyr:
                listToUse.Add(new Ogyr(this, location, true));
                break;
            case CombatEntityType.Barghest:
                listToUse.Add(new Barghest(this, location));
                break;
            case CombatEntityType.Banshee:
                listToUse.Add(new Banshee(this, location));
                break;
            case CombatEntityType.EliteBanshee:
                listToUse.Add(new Banshee(this, location, true));
                break;
            case CombatEntityType.EliteNightHag:
                listToUse.Add(new NightHag(this, location, true));
                break;
            case CombatEntityType.Dummy:
                listToUse.Add(new Dummy(this, location));
                break;
            case CombatEntityType.RangedTarget:
                listToUse.Add(new Dummy(this, location, true));
                break;
            case CombatEntityType.FireStatue:
                listToUse.Add(new FireStatue(this, location));
                break;
            case CombatEntityType.SimonSaysMushroom:
                listToUse.Add(new SimonSaysShroom(this, location));
                break;
            case CombatEntityType.Jabberwocky:
                listToUse.Add(new Jabberwock(this, location));
                break;
            default:
                throw new Exception($"{spawn.EntityType} not set up to spawn");
        }

        // Applies the spawn's cutscene data to the character just appended to whichever list was
        // chosen above.
        listToUse.Last().SetCutsceneData(spawn);
    }

    #region Update/Draw

    /// <summary>
    /// Per-frame combat step. Lighting and the background update even while the UI pauses time.
    /// Everything after the pause check only runs on unpaused frames.
    /// </summary>
    public void Update(GameStatePlayGame gameState)
    {
        if (DungeonType == CombatDungeonType.Toughwood)
            NaturalLight.OverrideThisFrame(NaturalLight.Overrides.DeepWoods);

        Background.Update();

        if (UIManagerBase.Instance.IsUIPausingTime)
            return;

        TotalFrames++;

        CombatBuffManager.Update();

        // Normal mode snaps the camera to the arena. Tutorials ease it by 10% of the remaining gap
        // each frame, so a 100-pixel gap becomes 90, then 81.
        if (Mode == Modes.Normal)
            camera = CombatLocationV;
        else
        {
            Vector2 diff = (CombatLocationV - camera) * .1f;
            camera += diff;
        }

        // The int casts truncate, so the camera midpoint moves in whole pixels.
        BaseGame.camera.SetNewMidPoint((int)camera.X + 640, (int)camera.Y + 360);

        Effigy?.UpdateBase();

        Jogon.Update();
        Moon.Update();

        // Runs before the Player update, so this frame's mouse-over and selected nodes are ready
        // when the Player reads them.
        UpdateNodes();

        if (!UIManagerBase.Instance.IsUIPausingTime)
        {
            Player.BaseUpdate();
            foreach (Character character in pets)
            {
                character.BaseUpdate();
            }

            // Recomputed every frame. It is true during an effigy intro, outside the Battle state,
            // or whenever a UI root is open or pending.
            CutsceneMode = false;
            if (Effigy?.Intro == true)
                CutsceneMode = true;
            if (cutSceneState != CutSceneState.Battle)
                CutsceneMode = true;
            if (UIManagerBase.Instance.HasCurrentRootOrRootToAdd)
                CutsceneMode = true;

            // Intro
            if (cutSceneState == CutSceneState.Intro)
            {
                // Battle begins only on a frame where at least one live opponent exists and none
                // of the opponents checked return true from IntroUpdate. On a room's first frame
                // the spawns are still pending, so the state stays Intro.
                bool leaveIntro = false;

                if (opponents.Count == 0)
                    leaveIntro = true;

                foreach (Character opp in opponents)
                {
                    if (opp.IntroUpdate())
                    {
                        leaveIntro = true;
                        // Once one opponent returns true, the remaining opponents skip their
                        // IntroUpdate for this frame.
                        break;
                    }
                }

                if (!leaveIntro)
                {
                    cutSceneState = CutSceneState.Battle;
                }
            }

            bool anyDead = false;
            // Each pass of the loop below is one full opponent update. Defeated opponents are
            // finalized, recorded and counted by type.
            enemySpeedCounter += ConfigSetup.Accessibility_CombatSpeed / 100f;
            while (enemySpeedCounter >= 1)
            {
                enemySpeedCounter--;
                foreach (Character opp in opponents)
                {
                    opp.BaseUpdate();
                    if (opp.DeadAndGone)
                    {
                        opp.FinalDeadFunction();

                        anyDead = true;
                        // Opponents that stay after defeat move to the drawn-only list and skip
                        // the defeat dictionaries. The message and the type tally still happen.
                        if (opp.RemainAfterDefeat)
                            opponentsDefeatedButRemaining.Add(opp);
                        else
                        {
                            OpponentsDefeated.Add(opp, UI.WeaponToggle.EquippedWeapon);
                            TotalOpponentsDefeated.Add(opp, UI.WeaponToggle.EquippedWeapon);
                        }

                        OnEnemyDefeated(opp);

                        //to stats
                        if (TotalOpponentsDefeatedTypes.ContainsKey(opp.EntityType))
                            TotalOpponentsDefeatedTypes[opp.EntityType]++;
                        else
                            TotalOpponentsDefeatedTypes[opp.EntityType] = 1;
                    }
                }

                // Removal happens after the foreach loop, because the list cannot be modified
                // while it is being iterated.
                if (anyDead)
                {
                    opponents.RemoveAll(o => o.DeadAndGone);
                }
            }

            // Victory needs no live or pending opponents and a Player who is not already leaving.
            // WinBattle itself returns early in tutorial modes.
            if (!BattleWon && Player.LeaveDirection == Player.LeaveDirections.None && opponents.Count + opponentsToAdd.Count == 0)
            {
                WinBattle();
            }

            // Checked every frame after the victory animation ends. A Jabberwock win completes the
            // slay task and leaves left. Other dungeons go to GetLoot, which opens its screen only
            // when no UI root exists.
            if (!Player.Dead && BattleWon && Player.Sprite.AnimationEnded())
            {
                if (DungeonType == CombatDungeonType.Jabberwock)
                {
                    GameStatePlayGame.player.ptm.CompleteTask(TaskType.SLAY_JABBER);
                    GameStatePlayGame.JustKilledJabberwock = true;
                    Player.Leave(Player.LeaveDirections.Left);
                }
                else
                    GetLoot();
            }

            // Pending opponents are merged after this frame's updates, so new spawns first update
            // on the next frame.
            opponents.AddRange(opponentsToAdd);
            opponentsToAdd.Clear();
        }

        Effect.Update();
        Particle.Update();
        Items.Item.StaticUpdate();

        RescueNPC?.Update();

        gameState.SortDrawnObjects();

        // Debug keys: 8 leaves right, 7 leaves up, 5 re-enters in Normal mode. They work only when
        // no UI is active.
        if (!UIManagerBase.Instance.IsUIActive && BaseGame.IsDebugEnabled)
        {
            if (BaseGame.IsKeyJustDown(Keys.D8))
            {
                Player.Leave(Player.LeaveDirections.Right);
            }
            if (BaseGame.IsKeyJustDown(Keys.D7))
            {
                Player.Leave(Player.LeaveDirections.Up);
            }

            if (BaseGame.IsKeyJustDown(Keys.D5))
                Player.Enter(Modes.Normal);
        }
    }

    public void OnEnemyDefeated(Character enemy)
    {
        // The message carries Player.Weapon, while the defeat dictionaries record the UI toggle's
        // equipped weapon.
        GlobalMessageService.SendMessage(new EnemyDefeatedMessage(enemy, Player.Weapon));
    }

    public void OnCombatCounter()
    {
        // Forwards to the player's task manager, tagged with the dungeon type. OnCombatCombo below
        // does the same for combos.
        GameStatePlayGame.player.ptm.OnCombatCounter(DungeonType);
    }

    public void OnCombatCombo()
    {
        GameStatePlayGame.player.ptm.OnCombatCombo(DungeonType);
    }

    /// <summary>
    /// Tutorials ignore victory unless evenInTutorials is true, so a tutorial can end its battle
    /// explicitly.
    /// </summary>
    public void WinBattle(bool evenInTutorials = false)
    {
        if (!evenInTutorials && Mode != Modes.Normal)
            return;

        BattleWon = true;
        Player.SetVictory();
    }

    public void ClearWonBattle()
    {
        Player.SetAnimation(Character.Animations.Idle, false);
        BattleWon = false;
    }

    /// <summary>
    /// BypassLoot goes straight to room navigation. Otherwise a loot screen opens that does not
    /// pause time and ignores outside clicks. Because Update calls this every frame after victory,
    /// the root check stops duplicate screens.
    /// </summary>
    void GetLoot()
    {
        if (Player.BypassLoot)
        {
            SelectNextRoom();
        }
        else if (!UIManagerBase.Instance.HasCurrentRootOrRootToAdd)
        {
            var newRoot = UIManagerBase.Instance.AddNewRoot();
            newRoot.IsPausingTime = false;
            newRoot.ClickOutsideAction = UIRoot.ClickOutsideActions.Ignore;

            new UI.UIGetLoot(newRoot, this, false);
        }

        UI.CloseTitle();
    }

    /// <summary>
    /// In the final room, where CurrentRoomNumber equals the layout length, it closes all UI,
    /// restores the overlay and hotbar and shows the win ending. Otherwise it builds the navigation
    /// root, but only if no root exists or the loot screen is current.
    /// </summary>
    public void SelectNextRoom()
    {
        UI.CloseTitle();

        if (CurrentRoomNumber == DungeonLayout.Count)
        {
            BaseGame.uiManager.ForceClose();
            MainOverlay.Open();
            PCHotbar.Open();

            var root = UIManagerBase.Instance.AddNewRoot();
            new UI.Ending(root, Ending.Types.Win);
        }
        else
        {
            if (UIManagerBase.Instance.HasCurrentRootOrRootToAdd == false || UIManagerBase.Instance.CurrentRoot?.Tag == "UIGetLoot")
            {
                var newRoot = UIManagerBase.Instance.AddNewRoot(true);
                    newRoot.BlurGameWorld = Blurer.Modes.None;
                    newRoot.IsPausingTime = false;
                    newRoot.Tag = "CombatNavigation";

                buttonContinue  = new UIButton(newRoot, 240, 196, 128, TextManager.Get("UI_Combat_Continue"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press);
                    buttonContinue.Align(UIElementBase.Aligns.MidCenter);
                    buttonContinue.Activated += () =>
                    {
                        Player.Leave(Player.LeaveDirections.Right);
                        UIManagerBase.Instance.RequestCloseRoot();
                    };

                // Deeper is offered only below level 10, matching the cap in LoadNextRoom.
                if(CurrentLevel < 10)
                {
                    buttonDeeper = new UIButton(newRoot, 0, 16 * 1, 128, TextManager.Get("UI_Combat_Deeper"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press);
                    buttonDeeper.Align(UIElementBase.Aligns.MidCenter);
                    buttonDeeper.Activated += () =>
                    {
                        Player.Leave(Player.LeaveDirections.Up);
                        UIManagerBase.Instance.RequestCloseRoot();
                    };
                }

                var buttonLeave = new UIButton(newRoot, -240, 196, 128, TextManager.Get("UI_Combat_LeaveForest"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press);
                buttonLeave.Align(UIElementBase.Aligns.MidCenter);
                buttonLeave.Activated += () =>
                {
                    ConfirmEscape();
                };

                // Continue starts selected, so it is the default choice.
                newRoot.Select(buttonContinue);
            }
        }
    }

    /// <summary>
    /// Confirming increments the escape count, then closes the popup. After the popup has closed,
    /// it ends the combat with reputation awarded and, in that callback, leaves left and closes all
    /// roots.
    /// </summary>
    void ConfirmEscape()
    {
        var root = UIManagerBase.Instance.AddNewRoot();
        var popup = new PopUpBoxPrefab(root, "UI_Combat_ConfirmLeave");

        popup.AddButton("UI_Yes", () =>
        {
            GameStatePlayGame.saveData.PlayerProgress.CombatEscapes++;

            root.Manager.RequestCloseRoot();

            root.AfterClose += () =>
            {
                Ending.EndCombatAndAwardRep(() =>
                {
                    Player.Leave(Player.LeaveDirections.Left);
                    UIManagerBase.Instance.RequestCloseAllRoots();
                });
            };
        });
        popup.AddCancelButton("UI_No");
    }

    #endregion

    /// <summary>
    /// Outside a crit stop every character may draw its UI. During one, only characters listed in
    /// critStopDraws may.
    /// </summary>
    public bool CanDrawCharacterUI(Character character)
    {
        if (!critStop)
            return true;

        foreach (IDraw d in critStopDraws)
            if (d == character)
                return true;

        return false;
    }

    /// <summary>
    /// Narrows drawing to both characters, characterB's extra draw objects and the effect, then
    /// requests a 30-unit hit stop. Null entries are allowed, because DrawObjects skips them.
    /// </summary>
    public void CritStop(Character characterA, Character characterB, Effect effect)
    {
        critStop = true;
        critStopDraws.Add(characterA);
        critStopDraws.Add(characterB);
        characterB?.AdditionalDrawObjects(critStopDraws);
        critStopDraws.Add(effect);

        BaseGame.HitStop(30);
    }

    /// <summary>
    /// Runs even during hit stop. The crit-stop state is cleared before the Active check, so it is
    /// reset even after combat ends.
    /// </summary>
    public void UpdateEvenDuringHitStop()
    {
        if (!BaseGame.HitStopped && critStop)
        {
            critStop = false;
            critStopDraws.Clear();
        }

        if (!Active)
            return;

        Tutorial?.Update();

        if (!UIManagerBase.Instance.IsUIActive)
            Input.Update();

        Player.UpdateEvenDuringHitStop();
        foreach (Character c in pets)
            c.UpdateEvenDuringHitStop();

        foreach (Character opp in opponents)
            opp.UpdateEvenDuringHitStop();

        if (UIManagerBase.Instance.CurrentRoot?.Tag == "CombatNavigation")
        {
            // The Deeper button flashes both the next level and the next room. Continue flashes
            // only the next room.
            UI.Navigation.FlashNextLevel = false;
            UI.Navigation.FlashNextRoom = false;
            if (buttonDeeper?.IsSelfSelected ?? false)
            {
                UI.Navigation.FlashNextLevel = true;
                UI.Navigation.FlashNextRoom = true;
            }
            else if (buttonContinue?.IsSelfSelected ?? false)
            {
                UI.Navigation.FlashNextRoom = true;
            }
        }
        else
        {
            buttonDeeper = null;
            buttonContinue = null;
        }
    }

    /// <summary>
    /// Finds the node nearest the mouse among all twelve. A click selects that node unless it is
    /// OpponentRight. Without a click, keys select the top, left or bottom opponent node if it is
    /// not disabled.
    /// </summary>
    void UpdateNodes()
    {
        SelectedNode = null;

        MouseOverNode = null;
        float minDist = float.MaxValue;
        foreach (var n in allNodes)
        {
            float dist = Vector2.Distance(BaseGame.MouseRelativePosition.Location.ToVector2(), n.BasePosition);
            if (dist < minDist)
            {
                minDist = dist;
                MouseOverNode = n;
            }
        }

        if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
        {
            // MouseOverNode is always set here, because allNodes is never empty.
            if (MouseOverNode.Location != CharacterNode.Locations.OpponentRight)
                SelectedNode = MouseOverNode;
        }    
        else if (GetNode(CharacterNode.Locations.OpponentTop).Disabled != CharacterNode.DisabledModes.Disabled && Input.JustDown(Input.CombatActions.OppTop))
            SelectedNode = GetNode(CharacterNode.Locations.OpponentTop);
        else if (GetNode(CharacterNode.Locations.OpponentLeft).Disabled != CharacterNode.DisabledModes.Disabled && Input.JustDown(Input.CombatActions.OppLeft))
            SelectedNode = GetNode(CharacterNode.Locations.OpponentLeft);
        else if (GetNode(CharacterNode.Locations.OpponentBottom).Disabled != CharacterNode.DisabledModes.Disabled && Input.JustDown(Input.CombatActions.OppBottom))
            SelectedNode = GetNode(CharacterNode.Locations.OpponentBottom);

        // Drops a disabled node picked by mouse. The key paths already check for this.
        if (SelectedNode?.Disabled == CharacterNode.DisabledModes.Disabled)
            SelectedNode = null;
    }
    /// <summary>
    /// Reused each call, so the returned list is the same object and its contents are replaced on
    /// the next call.
    /// </summary>
    List<IDraw> DrawObjects_temp = new(32);
    public List<IDraw> DrawObjects()
    {
        DrawObjects_temp.Clear();

        // During a crit stop only a black background and the crit-stop objects are returned.
        if (critStop)
        {
            DrawObjects_temp.Add(Background.BlackBackground);
            foreach (IDraw d in critStopDraws)
                if (d != null)
                    DrawObjects_temp.Add(d);
            return DrawObjects_temp;
        }

        // Background draw objects are left out while a tutorial is running.
        if (Tutorial == null)
            Background.DrawObjects(DrawObjects_temp);

        DrawObjects_temp.AddRange(iDraws);
        DrawObjects_temp.AddRange(Effect.DrawObjects());
        DrawObjects_temp.AddRange(Particle.DrawObjects());
        DrawObjects_temp.AddRange(Items.Item.DrawObjects());

        if (RescueNPC != null)
            DrawObjects_temp.Add(RescueNPC.Sim);

        Player.AdditionalDrawObjects(DrawObjects_temp);

        foreach (Character c in pets)
        {
            DrawObjects_temp.Add(c);
            c.AdditionalDrawObjects(DrawObjects_temp);
        }

        foreach (Character opp in opponents)
        {
            DrawObjects_temp.Add(opp);
            opp.AdditionalDrawObjects(DrawObjects_temp);
        }

        foreach (Character opp in opponentsDefeatedButRemaining)
        {
            DrawObjects_temp.Add(opp);
            opp.AdditionalDrawObjects(DrawObjects_temp);
        }

        // Shadows are added only for the Player and live opponents, because AllCharacters excludes
        // the rest.
        foreach (Character character in AllCharacters())
        {
            if (character.Sprite_Shadow != null)
                DrawObjects_temp.Add(character.Sprite_Shadow);
        }

        Effigy?.AddDrawObjectsBase(DrawObjects_temp);

        Jogon.AddDraws(DrawObjects_temp);
        Moon.AddDraws(DrawObjects_temp);

        return DrawObjects_temp;
    }

    public void Draw()
    {
        Background.Draw();
    }

    /// <summary>
    /// Maps facing slots across the arena. Both OpponentLeft and OpponentRight face PlayerMiddle.
    /// Pet and obstacle nodes return null.
    /// </summary>
    public CharacterNode GetNodeOpposite(CharacterNode node)
    {
        switch (node.Location)
        {
            case CharacterNode.Locations.PlayerTop: return GetNode(CharacterNode.Locations.OpponentTop);
            case CharacterNode.Locations.PlayerMiddle: return GetNode(CharacterNode.Locations.OpponentLeft);
            case CharacterNode.Locations.PlayerBottom: return GetNode(CharacterNode.Locations.OpponentBottom);
            case CharacterNode.Locations.OpponentTop: return GetNode(CharacterNode.Locations.PlayerTop);
            case CharacterNode.Locations.OpponentLeft: case CharacterNode.Locations.OpponentRight: return GetNode(CharacterNode.Locations.PlayerMiddle);
            case CharacterNode.Locations.OpponentBottom: return GetNode(CharacterNode.Locations.PlayerBottom);
        }

        return null;
    }

    /// <summary>
    /// Searches player, opponent, obstacle, then pet nodes. Returns null if no node has the
    /// location.
    /// </summary>
    public CharacterNode GetNode(CharacterNode.Locations location)
    {
        foreach (CharacterNode node in playerNodes)
            if (node.Location == location)
                return node;

        foreach (CharacterNode node in opponentNodes)
            if (node.Location == location)
                return node;

        foreach (CharacterNode node in obstacleNodes)
            if (node.Location == location)
                return node;

        foreach (CharacterNode node in petNodes)
            if (node.Location == location)
                return node;

        return null;
    }

    public Vector2 PositionBetweenNodes(CharacterNode.Locations a, CharacterNode.Locations b)
    {
        // Both locations must resolve to nodes, since the result of GetNode is used without a null
        // check.
        return (GetNode(a).BasePosition + GetNode(b).BasePosition) / 2f;
    }

    /// <summary>
    /// Top slots map to ObstacleTop and bottom slots to ObstacleBottom. Obstacle slots map to
    /// themselves. Every other location, including middle, left, right and pet slots, maps to
    /// ObstacleMiddle.
    /// </summary>
    public static CharacterNode.Locations CharacterNodeToObstacleNode(CharacterNode.Locations location)
    {
        switch (location)
        {
            case CharacterNode.Locations.PlayerTop:
            case CharacterNode.Locations.OpponentTop:
                return CharacterNode.Locations.ObstacleTop;
            case CharacterNode.Locations.PlayerBottom:
            case CharacterNode.Locations.OpponentBottom:
                return CharacterNode.Locations.ObstacleBottom;
            case CharacterNode.Locations.ObstacleTop:
            case CharacterNode.Locations.ObstacleMiddle:
            case CharacterNode.Locations.ObstacleBottom:
                return location;
            default:
                return CharacterNode.Locations.ObstacleMiddle;
        }
    }

    /// <summary>
    /// Defeated-but-remaining opponents are not included here, so their world UI is not drawn.
    /// </summary>
    public void DrawWorldUI(BaseGame game)
    {
        Player.BaseDrawWorldUI(game);
        foreach (Character c in pets)
            c.BaseDrawWorldUI(game);

        foreach (Character opp in opponents)
            opp.BaseDrawWorldUI(game);

        Effigy?.DrawUI(game);
    }

    #region Character stuff

    /// <summary>
    /// Returns the node's occupant when it is not self, which includes returning null for an empty
    /// node. If self is the occupant, it returns the closest opponent when the Player targets
    /// self's node, or the Player when the Player targets this node; otherwise null.
    /// </summary>
    public Character GetCharacterToAttackXXX(CharacterNode node, Character self)
    {
        Character character = GetCharacter(node.Location);
        if (character != self)
            return character;

        if (Player.TargetNode == self.Node)
        {
            return GetClosestOpponent(Player.Position);
        }
        else if (Player.TargetNode == node)
            return Player;

        return null;
    }

    /// <summary>
    /// Returns null when there are no live opponents. On equal distances the earlier opponent is
    /// kept.
    /// </summary>
    public Character GetClosestOpponent(Vector2 position)
    {
        Character character = null;
        foreach (Character c in opponents)
            if (character == null || Vector2.Distance(c.Position, position) < Vector2.Distance(character.Position, position))
                character = c;

        return character;
    }

    /// <summary>
    /// Compares node base positions only, whether or not anyone occupies them.
    /// </summary>
    public CharacterNode GetClosestOpponentNode(Vector2 position)
    {
        CharacterNode node = null;
        foreach (CharacterNode n in opponentNodes)
            if (node == null || Vector2.Distance(n.BasePosition, position) < Vector2.Distance(node.BasePosition, position))
                node = n;

        return node;
    }

    /// <summary>
    /// True if the slot is occupied, or if any opponent that is not dead has it as its target node.
    /// </summary>
    public bool IsACharacterOnOrTargetingNode(CharacterNode.Locations location)
    {
        if (GetCharacter(location) != null)
            return true;

        foreach (Character opp in opponents)
        {
            if (opp.TargetNode?.Location == location && opp.State != Character.States.Dead)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Player slots can only return the Player. Opponent and pet slots return the character on that
    /// node. Obstacle slots return their TempCharacter only if it is the Player or a live opponent.
    /// </summary>
    public Character GetCharacter(CharacterNode.Locations nodeLocation)
    {
        foreach (CharacterNode node in playerNodes)
            if (node.Location == nodeLocation && Player.Node == node)
                return Player;

        foreach (CharacterNode node in opponentNodes)
            if (node.Location == nodeLocation)
            {
                foreach (Character opp in opponents)
                    if (opp.Node == node)
                        return opp;
            }

        foreach (CharacterNode node in petNodes)
            if (node.Location == nodeLocation)
            {
                foreach (Character opp in pets)
                    if (opp.Node == node)
                        return opp;
            }

        foreach (CharacterNode node in obstacleNodes)
            if (node.TempCharacter != null && node.Location == nodeLocation)
            {
                foreach (Character opp in AllCharacters())
                    if (node.TempCharacter == opp)
                        return opp;
            }

        return null;
    }

    /// <summary>
    /// Lookup is reversed: an opponent slot returns the Player once the Player has reached it, and
    /// a player slot returns an opponent that has reached it.
    /// </summary>
    public Character GetCharacterAtTarget(CharacterNode.Locations nodeLocation)
    {
        foreach (CharacterNode node in opponentNodes)
            if (node.Location == nodeLocation && Player.TargetNode == node && Player.ReachedTarget)
                return Player;

        foreach (CharacterNode node in playerNodes)
            if (node.Location == nodeLocation)
                foreach (Character opp in opponents)
                    if (opp.TargetNode == node && opp.ReachedTarget)
                        return opp;

        return null;
    }

    #endregion

    /// <summary>
    /// Side-zone items measure the distance to the node position computed for this character. Other
    /// items measure to the node's base position. The first obstacle item strictly within its
    /// step-on radius is returned.
    /// </summary>
    public Items.Item GetItemOnNode(Character character)
    {
        foreach (CharacterNode node in obstacleNodes)
        {
            if (node.Item != null)
            {
                Items.Item.CollisionZones zone = node.Item.CollisionZone;
                if (zone == Items.Item.CollisionZones.Side)
                {
                    float distToObstacle = Vector2.Distance(character.Position, node.Position(character, false));
                    if (distToObstacle < node.Item.StepOnCollisionRadius)
                        return node.Item;
                }
                else
                {
                    float distToObstacle = Vector2.Distance(character.Position, node.BasePosition);
                    if (distToObstacle < node.Item.StepOnCollisionRadius)
                        return node.Item;
                }
            }
        }

        return null;
    }


    #region Nodes

    /// <summary>
    /// Returns the first selected node in its group, or null. The two methods below do the same for
    /// opponent and obstacle nodes.
    /// </summary>
    public CharacterNode SelectedPlayerNode()
    {
        foreach (CharacterNode node in playerNodes)
            if (node.Selected)
                return node;

        return null;
    }

    public CharacterNode SelectedOpponentNode()
    {
        foreach (CharacterNode node in opponentNodes)
            if (node.Selected)
                return node;

        return null;
    }

    public CharacterNode SelectedObstacleNode()
    {
        foreach (CharacterNode node in obstacleNodes)
            if (node.Selected)
                return node;

        return null;
    }
    #endregion

    /// <summary>
    /// Appends the base positions of player, opponent and pet nodes, but not obstacle nodes. The
    /// list is not cleared first.
    /// </summary>
    public void FogAvoidanceAreas(List<Vector2> fogAvoidanceAreas)
    {
        foreach (var node in playerNodes)
            fogAvoidanceAreas.Add(node.BasePosition);
        foreach (var node in opponentNodes)
            fogAvoidanceAreas.Add(node.BasePosition);
        foreach (var node in petNodes)
            fogAvoidanceAreas.Add(node.BasePosition);
    }

    public void FlashWard(bool permanent)
    {
        return;
    }
    public void FlashCharm(bool permanent)
    {
        return;
    }
}
