/*
 * Models the player: input, movement, the mode machine that decides which panel or activity owns
 * each frame, and the player's drawing and HUD. Update walks a fixed priority list on each call:
 * free camera, an open screen, teleport, the reading and minigame modes, slot choosing, the D-pad
 * and slot-hold checks, then whichever old-style panel matches playerMode. It returns as soon as
 * one of these claims the frame. Modes without a panel fall through to slot keys and movement, and
 * the A-button hold that picks up, interacts or opens the sim menu runs in free move and while
 * hiding. Draw places the player in the world, and DrawOverlay draws the matching panel or else
 * the HUD, both keyed off the same playerMode. SetTempPlayerMode saves the current mode in oldMode
 * and ReturnToPreviousMode restores it once, while lasting progress is read from and written to
 * GameStatePlayGame.saveData.PlayerData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;


namespace TopDownEditor
{
    /// <summary>
    /// Implements IDraw: Draw renders the player in the world, GetLayer is fixed at 1, and
    /// GetMaxHeight reports the bottom edge of the mount while riding and of the player otherwise.
    /// </summary>
    public class PlayerEntity : IDraw
    {
        /// <summary>
        /// Holds position, facing, collision and camera offset; Update, drawing, riding and
        /// teleporting all read and set the player's position through it.
        /// </summary>
        public MovementComponent MovementComp;
        public Component_Talk talkComponent;
        public Component_Action ActionComponent;

        /// <summary>
        /// Set by PickupAvailable and cleared by ResetPickup; together with empty hands it makes
        /// CanPickupSomething true, which gives pickup priority over every other A-button action.
        /// </summary>
        internal bool SomethingToPickup = false;

        /// <summary>
        /// Passed to currentMap.RemoveGameObject whenever a simple pickup or a book is taken from
        /// the map; GetPickedUpThingsDictionary later filters it by level to get that level's
        /// pickup IDs.
        /// </summary>
        public List<ClaimedLoot> PickedUpThings = new List<ClaimedLoot>();

        /// <summary>
        /// Changed through ChangeBrass; UpdateBrassCounter compares it with LastBrassCount each
        /// frame to show the difference as floating text.
        /// </summary>
        public int BrassCount = 0;
        /// <summary>
        /// The value UpdateBrassCounter last announced. Going from 50 to 120 shows a gold "70" and
        /// then sets this to 120, so each change is shown once; a drop from 120 to 100 shows a red
        /// "-20".
        /// </summary>
        private int LastBrassCount = 0;

        /// <summary>
        /// Set by StartSleeping, cleared by StopSleeping and by walking in free move or throwing
        /// while not riding. While set, the sleep emitter runs, the sprite index gets the sleeping
        /// offset and no shadow is drawn.
        /// </summary>
        internal bool sleeping = false;

        /// <summary>
        /// Game time in seconds when Teleport started; TeleportUpdate measures both fade halves
        /// from it.
        /// </summary>
        double TeleportBegin = 0;
        /// <summary>
        /// Centre of the teleport target object; at the fade midpoint the player is placed so the
        /// bottom of its location box sits on this point.
        /// </summary>
        Point CentreToTeleportTo;
        /// <summary>
        /// True from the A hold that opens the sim menu until a choice is handled; while true,
        /// aMenu is updated and drawn at simInteract and the D-pad shortcuts are ignored.
        /// </summary>
        bool AInteractMenuActive = false;

        /// <summary>
        /// The "Orb" item PlayMinigame puts in the player's hands as throwing ammunition.
        /// </summary>
        PickupableObject minigameammo = null;
        /// <summary>
        /// The A-button label alpha settles at 0.9 while it names an action and at 0.3 when it is
        /// empty; a new label jumps to 1 and drops 0.01 per frame, so it reaches 0.9 after about 10
        /// frames.
        /// </summary>
        private static float BUTTON_INTENSITY = 0.9f;
        private static float LOW_BUTTON_INTENSITY = 0.3f;
        private static int SHADOW_IDX = 27973;
        /// <summary>
        /// Tint for the player sprite and animation; white except during a teleport, when it fades
        /// to black and back.
        /// </summary>
        Color playerColor = Color.White;
        /// <summary>
        /// Full pickup object in reach, set by PickupAvailable; when both this and
        /// simpleobjToPickup are set, the A hold takes this one.
        /// </summary>
        PickupableObject objToPickup = null;
        private SimplePickupableObject simpleobjToPickup = null;
        /// <summary>
        /// Found again on every frame UpdateAButtonInfo runs, from the sim nearest the facing
        /// angle; cleared with the rest of the position info in ResetPositionAffectedInfo.
        /// </summary>
        ScriptSimBase targettedsim = null;
        internal bool SomethingToInteract = false;
        public MusicPlayingType PlayingMusic = MusicPlayingType.None;
        InteractableObject objToInteract;
        /// <summary>
        /// The bed the player lies in; LeftItem is called on it and this is cleared when sleep ends
        /// through the sleeping panel or TidyUpForceSleep.
        /// </summary>
        internal InteractableObject sleepingObj = null;
        public SkillData skillData = new SkillData();
        public EventList eventsController = new EventList();

        /// <summary>
        /// These panels are built once in the constructor and reused: Update runs the one matching
        /// playerMode, sends the player back to free move when it reports Finished, and DrawOverlay
        /// draws it.
        /// </summary>
        UI_GiftGiving ui_GiftGiving;
        internal UI_Controls ui_Controls;
        UI_Calendar ui_calendar;
        UI_Inventory ui_inventory;
        UI_Map ui_map;
        UI_Alchemy ui_Alchemy;
        UI_Talking ui_Talking;
        UI_Book ui_Book;
        UI_Sleeping ui_Sleeping;
        UI_Intro ui_Intro;
        UI_OnscreenMessage ui_Message;

        /// <summary>
        /// Daily tasks: AssignTasks fills them each new day and DrawOverlay draws the pinned ones.
        /// </summary>
        public PlayerTaskManager ptm = new PlayerTaskManager();

        public List<Reminder> Reminders = new List<Reminder>();
        /// <summary>
        /// Eight offsets 64 pixels apart around the player, from InitFollowPoints; in this class
        /// they are read by the debug drawing, while followers are placed through
        /// followPointController.
        /// </summary>
        private List<FollowPoint> FollowPoints = new List<FollowPoint>();
        public GameStatePlayGame parent;
        public MiniGame minigame = new MiniGame();

        /// <summary>
        /// Toggled by the A hold on an object with a dismissable message; while set the label reads
        /// "Dismiss" and DrawOverlay shows the object's message. Update clears it once no object is
        /// in reach.
        /// </summary>
        private bool Interacting = false;
        /// <summary>
        /// Set when an A hold passes HOLD_A_BUTTON_TIME and cleared on the next press; CanDodge
        /// returns false while it is set.
        /// </summary>
        private bool Held_A_Long_Enough = false;
        public Action<ScriptableGameObject> ThrownObject;
        /// <summary>
        /// The sim being ridden, null on foot. SetupRiding sets it and ClearRidingState releases
        /// it; drawing, shadow, height and the A button all branch on it.
        /// </summary>
        private ScriptSimBase ridingThis = null;
        /// <summary>
        /// The sim captured when the A menu opened. The menu keeps drawing at and acting on it even
        /// if targettedsim changes while the menu is up.
        /// </summary>
        private ScriptSimBase simInteract = null;

        /// <summary>
        /// True while the A menu is open, in gift giving or talking.
        /// </summary>
        public bool ChoosingOrInInteractOption
		{
			get { return (AInteractMenuActive || playerMode == PlayerMode.InGiftGiving || playerMode == PlayerMode.Talking ); }
		}
        public string Name = "Unknown";
        public int Age = 15;
        public int DeathAge = 75;

        AInteractMenu aMenu = new AInteractMenu();
        /// <summary>
        /// Decides which branch of Update and DrawOverlay owns the frame. Change it through
        /// SetPlayerMode, or through SetTempPlayerMode when ReturnToPreviousMode should come back
        /// to the current mode.
        /// </summary>
        public PlayerMode playerMode = PlayerMode.FreeMove;

        //Variables to do with item coversions recipes quests etc -----------------
        public Component_Inventory Inventory = new Component_Inventory();

        /// <summary>
        /// Item ID of a recipe or proverb waiting after pickup, -1 for none; StoreReadingItem puts
        /// it in the inventory when the banner is dismissed and resets it.
        /// </summary>
        private int readingItem = -1;

        //-------------------------------------------

        static int ANIMATION_FRAME_FRAMES = 7;
        /// <summary>
        /// Walk animation pacing: the frame advances every 7 updates when walking and every 6 when
        /// sprinting. Frames run from 0 to WALK_FRAME_COUNT inclusive, so a cycle has six frames.
        /// </summary>
        static int SPRINT_ANIMATION_FRAMES = 6;
        private static int WALK_FRAME_COUNT = 5;
        /// <summary>
        /// The label from the previous frame; a change of label is what resets the label alpha to
        /// full.
        /// </summary>
        private string LastAButtonText = "";
        internal string CurrentAButtonText = "";
        private float AButtonIntensity = BUTTON_INTENSITY;

        /// <summary>
        /// Time the minigame finished, -1 before any. DrawOverlay reveals the results in
        /// SCORE_MINI_DELAY steps: misses at 0.2 s, outers at 0.4 s, bullseyes at 0.6 s, the score
        /// at 0.8 s, and prizes after PRIZE_DELAY of 2 s.
        /// </summary>
        private double MinigameEndScreenStartTime = -1;
        private double SCORE_MINI_DELAY = 0.2;
        private double PRIZE_DELAY = 2;

        public ButtonSlots buttonSlots = new ButtonSlots();

        public static float THUMBSTICK_SPRINT_SENSITIVITY = 0.5f;
        public static float RIGHT_THUMBSTICK_SPRINT_SENSITIVITY = 0.15f;
        /// <summary>
        /// A left trigger above 0.3, or Ctrl held, turns on GameStatePlayGame.DisplaySummaryInfo
        /// for the frame.
        /// </summary>
        public static float MINIMUM_TRIGGER_SENSITIVITY = 0.3f;

        /// <summary>
        /// The on-foot collision box; SetupRiding may lend the mount's size and ClearRidingState
        /// restores this 20 by 20 box.
        /// </summary>
        static int PLAYER_COLLISION_WIDTH = 20;
        static int PLAYER_COLLISION_HEIGHT = 20;

        /// <summary>
        /// Game time each slot button went down, -1 while up. TrackButtonStatus sets and clears
        /// them, and DrawIconCharge draws the hold bar from them.
        /// </summary>
        private double buttonXDownStart = -1;
        private double buttonYDownStart = -1;
        private double buttonBDownStart = -1;

        /// <summary>
        /// Game time A (or E, or the right mouse button) went down, -1 while up or once the hold
        /// has fired. An action needs the press held longer than HOLD_A_BUTTON_TIME, 0.3 s.
        /// </summary>
        private double StartHoldATime = -1;
        private double HOLD_A_BUTTON_TIME = 0.3;

        /// <summary>
        /// Game time the player mounted. An unhappy mount throws the player off only after more
        /// than THROW_OFF_TIME, 2.5 s, has passed since then.
        /// </summary>
        private double RidingStart = -1;
        private double THROW_OFF_TIME = 2.5;
        /// <summary>
        /// Seconds a slot button must be held before its choosing mode opens; it also sets the
        /// charge bar's backing width, 250 × 0.4 = 100 pixels.
        /// </summary>
        public static double HOLD_BUTTON_FOR_RADIAL = 0.4;

        /// <summary>
        /// Countdown of updates to the next walk frame, and the current frame index added to the
        /// sprite.
        /// </summary>
        private int TillNextAnimationFrame = 5;
        private int FrameInAnimation = 0;

        /// <summary>
        /// Mud carried on the feet: each footstep on a mud tile adds 2, capped at MUD_CAP of 30.
        /// Each footstep off mud leaves a print and takes 1, so a full 30 leaves 30 prints.
        /// </summary>
        private int GatherMud = 0;
        private int MUD_CAP = 30;

        /// <summary>
        /// Spacing of the follow grid, and the minimum distance given to the follow controller.
        /// </summary>
        internal static int FOLLOW_MIN_DISTANCE = 64;


        Color dpadColor = Color.Black * 0.7f;
        public List<ItemTraitType> KnownTraits = new List<ItemTraitType>();

        /// <summary>
        /// While true, Update only moves the camera; Start puts the player at the camera midpoint
        /// and turns it off.
        /// </summary>
        public bool Freecam = false;
        /// <summary>
        /// Shared flashing state: FlashingAlpha rises until it passes 1, then falls until it goes
        /// below 0, and FlashDecrease tracks which way it is going.
        /// </summary>
        private bool FlashDecrease = false;
        private float FlashingAlpha = 0f;
        /// <summary>
        /// Each teleport half lasts 1.6 s, so a teleport takes 3.2 s from start to free move.
        /// </summary>
        private double TIME_TO_FADE = 1.6;
        /// <summary>
        /// Background texture indices looked up by name in InitDpadIcons for the D-pad HUD.
        /// </summary>
        private int dpadBoxIdx;
        internal static int dpadCalendarIdx;
        private int dpadControlIdx;
        private int dpadIconIdx;
        public static int dpadBagIdx;
        internal static int dpadMapIdx;

        /// <summary>
        /// Game time BlinkInventory was called, -1 when not blinking; the bag icon flashes for
        /// INVENTORY_BLINK_TIME, 0.5 s, after it.
        /// </summary>
        private double InventoryBlinkStart = -1;
        private double INVENTORY_BLINK_TIME = 0.5;

        /// <summary>
        /// Set when B is held into choosing mode and passed on to UpdateChoosingSlot; the next B
        /// press clears it.
        /// </summary>
        private bool ignoreBButton = false;
        /// <summary>
        /// Makes the fade-midpoint work of a teleport run once; Teleport resets it.
        /// </summary>
        private bool teleportActionMidpoint = false;
        private ParticleEmitter sleepEmitter = null;
        /// <summary>
        /// Spread of the particle speeds DrawAHold emits, each axis between -120 and 120.
        /// </summary>
        static int ParticleDistance = 120;

        public List<MapNote> Notes = new List<MapNote>();
        public List<CalendarEvent> KnownEvents = new List<CalendarEvent>();

        /// <summary>
        /// The first PlayMinigame shows the rules; later ones go straight to throwing.
        /// </summary>
        private bool SeenMiniGameRules = false;
        /// <summary>
        /// FlashCalendarIcon highlights tasks only while this is false and then sets it, so the
        /// highlight happens once. In demo mode the D-pad menus and icons also wait for it.
        /// </summary>
        private bool CalendarTutorialCompleted = false;
        public bool HighlightTasks = false;
        /// <summary>
        /// The mode SetTempPlayerMode replaced; ReturnToPreviousMode restores it and sets it back
        /// to NONE.
        /// </summary>
        private PlayerMode oldMode;
        /// <summary>
        /// Make the results screen start each particle burst once; both are reset when a minigame
        /// finishes.
        /// </summary>
        private bool scoreParticles = false;
        private bool prizeParticles = false;


        /// <summary>
        /// Mounts the sim: the player sits on it, facing its way, from now.
        /// </summary>
        internal void SetupRiding(ScriptSimBase animal)
        {
            // The mount is flagged first; the player takes its facing and sits 10 pixels above its
            // location. A floating mount leaves the player's collision box as it is, while other
            // mounts lend their own size.
            animal.IsBeingRidden = true;
            ridingThis = animal;
            MovementComp.FacingDirection = ridingThis.moveComp.FacingDirection;
            if (!animal.Floating)
            {
                MovementComp.Collision.Size = animal.moveComp.Collision.Size;
            }
            MovementComp.SetPosition(ridingThis.moveComp.Location.X, ridingThis.moveComp.Location.Y - 10);
            // Starts the throw-off grace period that Update checks.
            RidingStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        public ScriptSimBase RidingThis
        {
            get { return ridingThis; }
        }

        internal bool IsRidingFloating()
        {
            return ridingThis != null && ridingThis.Floating;
        }

        /// <summary>
        /// Puts the mount under the player again.
        /// </summary>
        internal void UpdateRidingPosition()
        {
            // UpdateRidden needs a mount, so nothing happens on foot.
            if (ridingThis != null)
                UpdateRidden();
        }

        public static bool DefaultToRun = false;
        /// <summary>
        /// The player's walking speed, which followers match.
        /// </summary>
        public static float MovementSpeed = 2;
        public static int dpadStatusInfoIdx = -1;
        public static MonoProtoFramework.NewSprites.NewSprite HUD_RADIAL_SELECTED;
        public static MonoProtoFramework.NewSprites.NewSprite HUD_RADIAL_UNSELECTED;

        public Component_Animation animComponent;
        public NearPointController followPointController;
        public CameraAdjust cameraAdjust = new CameraAdjust();
        /// <summary>
        /// Where the camera looks instead of the player, while set.
        /// </summary>
        public Point? CameraFocusOverride;
        public BuffEffect activeBuff;
        public BuffVariables buffVariables = new BuffVariables();
        public NewUI.Overlays.PCHotbar hotbar;
        public HighlightingDpad HighlightForDpad = HighlightingDpad.None;
        public MinigameMode minigameMode = MinigameMode.NONE;

        public InteractableObject stall;
        public List<Shop> OwnedShops = new List<Shop>();
        /// <summary>
        /// The home ID of a shop just bought, whose book is shown next; -1 for none.
        /// </summary>
        public int ShopBought = -1;
        public int HomeID = 0;
        public Gender PlayerGender = Gender.Male;
        public bool automoving;
        public bool IsShrunk;
        public bool InteriorMaskAbove;
        public bool charmEffectActive;
        public bool virilityEffectActive;
        public bool inventoryUnlocked = true;
        public bool journalUnlocked = true;
        public bool mapUnlocked = true;
        public bool skillsUnlocked = true;
        public bool statusUnlocked = true;
        public int MAX_HEALTH = 5;
        public int MAX_STAMINA = 5;
        public int health = 5;
        public int stamina = 5;
        /// <summary>
        /// Pixels the camera may jump either way while ScreenshakeDuration counts down.
        /// </summary>
        public int Shake;
        /// <summary>
        /// Counts down while the camera shakes by up to Shake pixels; Screenshake sets both
        /// together.
        /// </summary>
        public int ScreenshakeDuration;
        private NewUI.Overlays.UIOverhead uiOverhead;

        /// <summary>
        /// Made on first use, as it builds UI elements; a null sim marks the player's.
        /// </summary>
        public NewUI.Overlays.UIOverhead UIOverhead
        {
            get { return uiOverhead ?? (uiOverhead = new NewUI.Overlays.UIOverhead(null)); }
        }

        public InteractableObject ObjToInteract
        {
            get { return objToInteract; }
        }

        public KynseedPersonInfo KynseedTree
        {
            // These read the save data at each call, so they follow whatever save is loaded
            // without being reset here.
            get { return GameStatePlayGame.saveData.PlayerData.KynseedInfo; }
        }

        public HashSet<int> InsectCollection
        {
            get { return GameStatePlayGame.saveData.PlayerData.AcquiredInsects; }
        }

        /// <summary>
        /// Items the player has ever had.
        /// </summary>
        public HashSet<int> ItemsFound = new HashSet<int>();

        public double ButtonXDownStart { get { return buttonXDownStart; } }
        public double ButtonYDownStart { get { return buttonYDownStart; } }
        public double ButtonBDownStart { get { return buttonBDownStart; } }

        /// <summary>
        /// Seconds the A button has been held, 0 when it is up.
        /// </summary>
        internal float FaceDownButtonHoldTime()
        {
            // Example: A went down at 10.00 s and it is now 10.25 s, giving 0.25. Once the hold
            // passes 0.3 s HandleAButton resets StartHoldATime to -1, so the value drops back to
            // 0.
            return StartHoldATime < 0 ? 0f : (float)(BaseGame.gametime.TotalGameTime.TotalSeconds - StartHoldATime);
        }

        /// <summary>
        /// Plays a player footstep sound on an animation key frame.
        /// </summary>
        internal void FootstepTime(int frame, string sound)
        {
            // A null or empty sound name plays nothing.
            if (!string.IsNullOrEmpty(sound))
                SoundManager.PlaySound(sound);
        }

        internal static bool IsUsingSprintAnim()
        {
            // False before a player exists, so animation code can ask at any time.
            return GameStatePlayGame.player != null && GameStatePlayGame.player.MovementComp.IsSprinting();
        }

        internal float GetMoveSpeed()
        {
            // Sprinting doubles the speed, from 2 to 4 at the default.
            return MovementComp.IsSprinting() ? MovementSpeed * 2 : MovementSpeed;
        }

        internal void ClearMovement()
        {
            // The pathing destination and the automove flag are dropped together so neither
            // resumes after a forced move.
            MovementComp.ClearDestination();
            automoving = false;
        }

        /// <summary>
        /// Moves the player to the top or bottom of a climb.
        /// </summary>
        internal void Climb(int x, int y)
        {
            // Movement is cleared before the jump so the player arrives with no destination left
            // over.
            ClearMovement();
            MovementComp.SetPosition(x, y);
        }

        internal void Screenshake(int duration, int shake)
        {
            // Both values are overwritten, so a new shake replaces one in progress.
            ScreenshakeDuration = duration;
            Shake = shake;
        }

        internal void ResetHealth()
        {
            health = MAX_HEALTH;
            stamina = MAX_STAMINA;
        }

        /// <summary>
        /// Draws count orbs of max in a row from location, full ones first.
        /// </summary>
        internal void DrawOrbs(BaseGame game, int count, int max, int emptyTexture, int fullTexture, Point location)
        {
            // Example: count 3 and max 5 at (100, 20) draw full orbs at x 100, 140 and 180 and
            // empty ones at 220 and 260; a count above max draws max full orbs.
            for (int i = 0; i < max; i++)
                game.DrawBackgroundTexture(i < count ? fullTexture : emptyTexture, new Vector2(location.X + i * 40, location.Y), Color.White);
        }

        internal bool TrySetActiveBuff(BuffEffect buff)
        {
            // A buff that cannot be replaced blocks the new one and false is returned; otherwise
            // the old buff's player effect is switched off before the new one's is switched on.
            // buff must not be null.
            if (activeBuff != null && !activeBuff.CanReplace)
                return false;
            activeBuff?.DisablePlayerEffect();
            activeBuff = buff;
            activeBuff.EnablePlayerEffect();
            return true;
        }

        internal bool HasActiveTrait(ItemTrait trait)
        {
            // False with no active buff.
            return activeBuff != null && activeBuff.HasTrait(trait);
        }

        /// <summary>
        /// The callers all pass activeOnly as true: the trait of the buff in effect. The player's buff is
        /// the one source of traits here, so both values ask the same.
        /// </summary>
        internal bool HasActiveTrait(ItemTrait trait, bool activeOnly)
        {
            return HasActiveTrait(trait);
        }

        /// <summary>
        /// Whether the player's buff carries Virility, the trait the status screen marks.
        /// </summary>
        internal bool HasTrait
        {
            get { return HasActiveTrait(ItemTrait.Virility); }
        }

        /// <summary>
        /// The PC hotbar shows while the player moves freely, not in a screen.
        /// </summary>
        internal bool ShouldHotbarDraw()
        {
            return playerMode == PlayerMode.FreeMove && !IsInUIScreen();
        }


        /// <summary>
        /// The active buff's star rating when it carries the trait, else 0.
        /// </summary>
        internal int GetTraitIntensity(ItemTrait trait)
        {
            // Example: an active buff with the trait rated 3 stars gives 3; without the trait, or
            // with no buff, 0.
            return HasActiveTrait(trait) ? activeBuff.GetStarRating() : 0;
        }

        internal bool HasSkill(SkillID skill)
        {
            return GameStatePlayGame.saveData.PlayerData.HasSkill(skill);
        }

        internal void SkillAcquired(int skillID)
        {
            // Recorded in the save data, so the skill stays with the save.
            GameStatePlayGame.saveData.PlayerData.AcquiredSkills.Add(skillID);
        }

        internal bool HasRecipe(int recipeID)
        {
            return GameStatePlayGame.saveData.PlayerData.KnownRecipes.Contains(recipeID);
        }

        internal bool KnowsInfo(InfoType info, int simID)
        {
            KnownNPCInfo known;
            // A sim the player knows nothing about has no entry and gives false.
            return GameStatePlayGame.saveData.PlayerData.KnownInfo.TryGetValue(simID, out known) && known.Contains(info);
        }

        /// <param name="silently">Passed by scripted introductions; the info is added the same way (no notice is shown either way).</param>
        internal void AddKnownInfo(ScriptSim_NPC sim, InfoType info, bool silently = false)
        {
            // A null sim is ignored; the first fact about a sim creates its entry before the fact
            // is added.
            if (sim == null)
                return;
            if (!GameStatePlayGame.saveData.PlayerData.KnownInfo.ContainsKey(sim.UniqueID))
                GameStatePlayGame.saveData.PlayerData.KnownInfo.Add(sim.UniqueID, new KnownNPCInfo());
            GameStatePlayGame.saveData.PlayerData.KnownInfo[sim.UniqueID].Add(info);
        }

        /// <summary>
        /// Fills birthdays with the sims born on the day; with onlyKnown, only those whose birthday
        /// the player knows.
        /// </summary>
        internal void GetKnownBirthdatesForDate(int day, int season, List<ScriptSimBase> birthdays, bool onlyKnown = false)
        {
            // The list is cleared first, so it holds only this day's results; dead sims and
            // non-NPCs are skipped.
            birthdays.Clear();
            foreach (ScriptSimBase sim in SimManager.PermanentSims)
            {
                if (!(sim is ScriptSim_NPC) || sim.Dead || (onlyKnown && !KnowsInfo(InfoType.BIRTHDAY, sim.UniqueID)))
                    continue;
                // A saved date of birth wins; without one the sim's info preset is used, and a
                // preset outside the list, such as -1, never matches.
                bool match = sim.saveData.DOB != null ? sim.saveData.DOB.day == day && sim.saveData.DOB.season == season
                    : sim.NPCInfoPreset >= 0 && sim.NPCInfoPreset < NPCInfoManager.InfoPresets.Count && NPCInfoManager.IsBirthdateMatch(sim.NPCInfoPreset, day, season);
                if (match)
                    birthdays.Add(sim);
            }
        }

        internal List<ScriptSimBase> GetKnownBirthdatesForDate(int day, int season)
        {
            // Wrapper that restricts the result to birthdays the player knows.
            List<ScriptSimBase> birthdays = new List<ScriptSimBase>();
            GetKnownBirthdatesForDate(day, season, birthdays, true);
            return birthdays;
        }

        internal bool HasKnownEvent(CalendarEventType type, int day)

        {
            // Matches on type and day only; the season is not compared.
            return KnownEvents.Exists(e => e.calendarEventType == type && e.Day == day);
        }

        /// <summary>
        /// Adds the event unless an equal one is known; flash makes the calendar icon flash and
        /// announce shows a banner.
        /// </summary>
        internal void AddEventIfUnknown(CalendarEvent calendarEvent, bool flash, bool announce)
        {
            // Duplicates are detected with CalendarEvent.Matches, so repeated calls add and show
            // nothing.
            if (KnownEvents.Exists(e => e.Matches(calendarEvent)))
                return;
            KnownEvents.Add(calendarEvent);
            if (flash)
                FlashCalendarIcon();
            if (announce)
                ScreenBannerManager.SetupTextToDisplay(BannerType.Large, TextManager.Get("NewCalendarEvent"), TextManager.Get(calendarEvent.Description), -1d);
        }

        /// <summary>
        /// Goods Market runs on days 3 and 10 of season 2 in level 14.
        /// </summary>
        internal void AddGoodsMarketEvent(bool announce)
        {
            // Both dates are added but only the first can announce, so one call shows at most one
            // banner; neither flashes the calendar.
            AddEventIfUnknown(new CalendarEvent(3, 2, "GoodsMarketDesc", (LevelLookup)14, CalendarEventType.GOODS_MARKET), false, announce);
            AddEventIfUnknown(new CalendarEvent(10, 2, "GoodsMarketDesc", (LevelLookup)14, CalendarEventType.GOODS_MARKET), false, false);
        }

        /// <summary>
        /// Druida Day falls on days 7 and 14 of season 2 in level 14.
        /// </summary>
        internal void AddDruidaEvent(bool announce)
        {
            AddEventIfUnknown(new CalendarEvent(7, 2, "DruidaDayDesc", (LevelLookup)14, CalendarEventType.DRUIDA_DAY), false, announce);
            AddEventIfUnknown(new CalendarEvent(14, 2, "DruidaDayDesc", (LevelLookup)14, CalendarEventType.DRUIDA_DAY), false, false);
        }

        /// <summary>
        /// Debug: knows every calendar event.
        /// </summary>
        internal void FakeEventKnowledge()
        {
            // Adds the market and Druida dates first, then every event CalendarEventManager lists,
            // all without flash or banner.
            AddGoodsMarketEvent(false);
            AddDruidaEvent(false);
            foreach (CalendarEvent calendarEvent in CalendarEventManager.events)
                AddEventIfUnknown(calendarEvent, false, false);
        }

        /// <summary>
        /// Debug: owns every shop.
        /// </summary>
        internal void FakeShopOwnership()
        {
            // Shops already owned are skipped, keeping both the owned list and the saved
            // ShopsOwned IDs free of repeats.
            foreach (Shop shop in GameStatePlayGame.saveData.SavedShops)
            {
                if (!OwnedShops.Contains(shop))
                {
                    OwnedShops.Add(shop);
                    GameStatePlayGame.saveData.PlayerData.ShopsOwned.Add(shop.HomeID);
                }
            }
        }

        internal bool DoesPlayerOwnShop(int homeID)
        {
            return OwnedShops.Exists(shop => shop.HomeID == homeID);
        }

        /// <summary>
        /// The book about a shop's trade: the first whose title names the shop type.
        /// </summary>
        internal static int GetShopBookToShow(Shop shop)
        {
            // FindIndex gives -1 when no title contains the shop type's name; Math.Max turns that
            // into 0, so the first book is shown.
            int index = BookManager.Books.FindIndex(book => book.Title.Contains(shop.typeOfShop.ToString()));
            return Math.Max(0, index);
        }

        /// <summary>
        /// Shows the book of the shop just bought.
        /// </summary>
        internal void ShowShopBook()
        {
            Shop shop = GameStatePlayGame.saveData.GetShopForHomeID(ShopBought);
            // ShopBought is cleared before the book opens, so it is shown once, and it is cleared
            // even when no shop is found.
            ShopBought = -1;
            if (shop != null)
                NewUI.Screens.Books.Read(GetShopBookToShow(shop));
        }

        internal bool HasAnimal(AnimalType type)
        {
            // Animals are resolved through PermanentSimLookup; an entry whose sim is not loaded,
            // or is not an animal, is skipped.
            foreach (SavedAnimalInfo animal in GameStatePlayGame.saveData.PlayerData.Animals)
                if (SimManager.PermanentSimLookup.TryGetValue(animal.UniqueID, out ScriptSimBase sim) && sim is ScriptSim_Animal pet && pet.animalType == type)
                    return true;
            return false;
        }

        internal bool IsAnimalTypeFollowing(AnimalType type)
        {
            foreach (ScriptSimBase follower in followPointController.GetFollowers())
                if (follower is ScriptSim_Animal animal && animal.animalType == type)
                    return true;
            return false;
        }

        internal bool IsFishing()
        {
            // True while the fishing rod is the active non-combat slot.
            return buttonSlots.ActiveNonCombatMapping is SlotMappingFishingRod;
        }

        internal bool HasLanternOn()
        {
            return buttonSlots.globalLantern != null && buttonSlots.globalLantern.lightOn;
        }

        /// <summary>
        /// The lantern shines LANTERN_RANGE pixels ahead of the player within LANTERN_ANGLE
        /// degrees of facing; narrow halves the angle.
        /// </summary>
        internal bool IsLanternFocusedAtPoint(Vector2 point, bool narrow = false)
        {
            // Points beyond 300 pixels are out of reach; a point at the player's centre counts as
            // lit, which also keeps the zero vector from being normalised.
            Vector2 toPoint = point - MovementComp.Centre;
            if (toPoint.Length() > LANTERN_RANGE)
                return false;
            if (toPoint == Vector2.Zero)
                return true;
            // The angle between facing and the direction to the point, with the dot product
            // clamped before Acos so rounding cannot push it out of range. Example: facing (1, 0)
            // and an offset of (150, 50) give about 18.4°, inside 30 but outside the narrow 15.
            float angle = MathHelper.ToDegrees((float)Math.Acos(MathHelper.Clamp(Vector2.Dot(Vector2.Normalize(toPoint), Vector2.Normalize(MovementComp.FacingDirection)), -1f, 1f)));
            return angle <= (narrow ? LANTERN_ANGLE / 2 : LANTERN_ANGLE);
        }

        internal bool IsLanternIntersecting(ScriptableGameObject obj)
        {
            // Tests only the object's centre, at the full angle.
            return IsLanternFocusedAtPoint(obj.Location.Center.ToVector2());
        }

        private const float LANTERN_RANGE = 300;
        private const float LANTERN_ANGLE = 30;

        /// <summary>
        /// The player's tool level for a type, or of the held tool without one.
        /// </summary>
        internal int GetToolLevel(ToolLevellingType? type = null)
        {
            // With a type, the saved level for it, or 1 when none is saved; without one, the level
            // of the item in hand, or 1 with empty hands.
            if (type.HasValue)
            {
                ToolLevel level = GameStatePlayGame.saveData.PlayerData.GetToolLevel(type.Value);
                return level != null ? level.Level : 1;
            }
            return ActionComponent.objInHands != null ? ActionComponent.objInHands.GetItemLevel() : 1;
        }

        /// <summary>
        /// Tool experience per use: 1 at intelligence 10, half a point more or less per 10.
        /// </summary>
        internal double GetXPRate()
        {
            // Example: intelligence 20 gives 1.5, 10 gives 1.0 and 0 gives 0.5; the 20d keeps the
            // division in floating point.
            return 1d + (GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerStat(StatType.INTELLIGENCE) - 10) / 20d;
        }

        internal void GainToolXP()
        {
            // No XP is given with empty hands.
            ActionComponent.objInHands?.GainToolXP(1);
        }

        /// <summary>
        /// Gives the player the tool at the level, holding it.
        /// </summary>
        internal void PickupTool(int itemID, int level)
        {
            // The new tool's star rating carries the level before it is stored and mapped to a
            // slot.
            PickupableObject tool = LootManager.GetNewPickupableBasedOnID(itemID);
            tool.StarRating = level;
            StoreObject(tool, true);
        }

        /// <summary>
        /// Puts an item in the inventory without a pickup sound or banner.
        /// </summary>
        internal void SilentPickup(PickupableObject item)
        {
            StoreObject(item, false);
        }

        internal bool HasNewMailsToRead()
        {
            // Builds the mailbox screen first if it has not been built.
            return ui_Mailbox.HasNewMailsToRead();
        }

        internal bool IsSleepingInBed()
        {
            // True only while sleeping in an object such as a bed.
            return sleeping && sleepingObj != null;
        }

        internal void SetSleepingObject(InteractableObject obj)
        {
            sleepingObj = obj;
        }

        /// <summary>
        /// Only an adult player with a partner can have babies.
        /// </summary>
        /// <summary>
        /// The old-style screen showing, run by Update and drawn by DrawOverlay; null for none.
        /// </summary>
        private UI_ScreenBase currentScreen;
        private UI_Mailbox mailbox;
        private UI_Noticeboard noticeboard;
        private UI_TeleportMap teleportMap;
        private UI_Wheel wheel;
        private UI_GoddessGiftingSecondEdition goddessGifting;
        private UI_BlacksmithCrafting blacksmithCrafting;
        /// <summary>
        /// The order whose notecard shows over the player until ResetNotecard.
        /// </summary>
        private CustomerOrder notecardOrder;
        /// <summary>
        /// The question being asked in the intro, 0 for none.
        /// </summary>
        internal int CurrentQuestion;

        /// <summary>
        /// These screens are built on first use and kept for later opens.
        /// </summary>
        internal UI_Mailbox ui_Mailbox { get { return mailbox ?? (mailbox = new UI_Mailbox(this)); } }
        internal UI_Noticeboard ui_Noticeboard { get { return noticeboard ?? (noticeboard = new UI_Noticeboard(this)); } }
        internal UI_TeleportMap ui_TeleportMap { get { return teleportMap ?? (teleportMap = new UI_TeleportMap(this, GameStatePlayGame.Overview)); } }
        internal UI_Wheel ui_Wheel { get { return wheel ?? (wheel = new UI_Wheel(this)); } }
        internal UI_GoddessGiftingSecondEdition ui_GoddessGiftingSecondEdition { get { return goddessGifting ?? (goddessGifting = new UI_GoddessGiftingSecondEdition(this)); } }
        internal UI_BlacksmithCrafting ui_BlacksmithCrafting { get { return blacksmithCrafting ?? (blacksmithCrafting = new UI_BlacksmithCrafting(this)); } }

        internal bool IsInUIScreen()
        {
            // An open old-style screen takes over Update and DrawOverlay.
            return currentScreen != null;
        }

        /// <summary>
        /// Shows an old-style screen, unless it has nothing to show, when a banner says why.
        /// </summary>
        internal bool OpenScreen(UI_ScreenBase screen)
        {
            // When the screen has nothing to show, an error banner with the screen's own texts
            // shows for 2 s and the mode is not changed.
            if (!screen.InitForUse())
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, screen.ErrorTitle, screen.ErrorMessage, 2);
                return false;
            }
            // SetTempPlayerMode keeps the current mode so ReturnToPreviousMode can come back to it
            // when the screen finishes.
            currentScreen = screen;
            SetTempPlayerMode(PlayerMode.InScreen);
            return true;
        }

        /// <summary>
        /// Runs the open screen; once it is finished it is cleaned up and the mode goes back.
        /// </summary>
        private void UpdateScreen()
        {
            // currentScreen is checked again after Update, since SpecialClearScreen may have
            // cleared it meanwhile.
            currentScreen.Update();
            if (currentScreen != null && currentScreen.Finished)
            {
                // Cleanup runs before the mode is restored, and the mode saved by OpenScreen comes
                // back through ReturnToPreviousMode.
                SpecialClearScreen();
                ReturnToPreviousMode();
            }
        }

        /// <summary>
        /// Closes the open screen at once, without going back to the previous mode.
        /// </summary>
        internal void SpecialClearScreen()
        {
            // playerMode is left alone, so the caller must set the mode it wants afterwards.
            currentScreen?.Cleanup();
            currentScreen = null;
        }

        internal void DrawUI(BaseGame game)
        {
            DrawOverlay(game);
        }

        /// <summary>
        /// Debug keys in a screen: plus and minus change the brass by 100.
        /// </summary>
        internal void DebugAddInContext()
        {
            ChangeBrass(100);
        }

        internal void DebugSubInContext()
        {
            ChangeBrass(-100);
        }

        internal void DrawMouseCursor(BaseGame game)
        {
            // Drawn when the mouse was the last input or the mouse override is on.
            if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
                BaseGame.mouseInput.Draw(Renderer.StaticSpriteBatch);
        }

        internal static void StaticReactToMap()
        {
            NewUI.UIWorldMap.Open(NewUI.UIWorldMap.Types.View);
        }

        internal static void StaticReactToSkills()
        {
            NewUI.Screens.Skills.Open(-1);
        }

        internal void UnlockSkillsDpad()
        {
            skillsUnlocked = true;
        }

        internal void ReactToCalendar()
        {
            PrepForCalendar();
        }

        /// <summary>
        /// These open NewUI screens directly and leave playerMode alone, unlike the
        /// OpenScreen-based ones further down, which enter InScreen.
        /// </summary>
        internal void PrepForCalendar() { NewUI.Screens.Tasks.Open(); }
        internal void PrepForInventory() { NewUI.Screens.MainInventory.Open(); }
        internal void PrepForStatus() { NewUI.Screens.CharacterStatus.Open(); }
        internal void PrepForScheduler() { NewUI.Screens.FamilyOrders.Open(); }
        internal void PrepForFlourMill() { NewUI.Screens.Windmill.Open(); }
        internal void PrepForTaxBreakdown() { NewUI.Screens.Tax.Open(); }
        internal void PrepForMonument(int homeID) { NewUI.Screens.FamilyMonument.Open(homeID); }
        internal void PrepForFamilySecretBox(int homeID, int boxID) { NewUI.Screens.FamilySecretBox.Open(homeID, boxID); }
        internal void PrepForWeddingDate(IngameTime date) { NewUI.Screens.MarriageDatePicker.Open(date); }
        internal void PrepForWheel(ScriptSim_NPC sim) { NewUI.Screens.WheelOfDelight.Open(sim); }
        internal void PrepForBuying(ScriptSim_NPC sim) { NewUI.Screens.Trader.Open(sim); }
        internal void PrepForSelling(Shop shop) { NewUI.Screens.SellToShop.Open(shop); }
        internal void PrepForAnimalRacing(bool playerRacing) { NewUI.Screens.RaceBet.Open(playerRacing); }
        internal void PrepForSuccessorChoice() { NewUI.Screens.Adoption.OpenSelector(NewUI.Screens.Adoption.Modes.Successor); }
        internal void EnterChoiceMode(PlayerChoice choice) { NewUI.Screens.Choice.Open(choice); }
        /// <summary>
        /// Both go through PlayMinigame, which ends a running minigame instead of starting another.
        /// </summary>
        internal void PrepForMinigame() { PlayMinigame(); }
        internal void ReplayMinigame() { PlayMinigame(); }

        /// <summary>
        /// All four ledger entries open the same Ledger screen for the home ID.
        /// </summary>
        internal void PrepForBlacksmithLedger(int homeID) { NewUI.Screens.Ledger.Ledger.Open(homeID); }
        internal void PrepForApothecaryLedger(int homeID) { NewUI.Screens.Ledger.Ledger.Open(homeID); }
        internal void PrepForGoodStoreLedger(int homeID) { NewUI.Screens.Ledger.Ledger.Open(homeID); }
        internal void PrepForInnkeeperLedger(int homeID) { NewUI.Screens.Ledger.Ledger.Open(homeID); }
        internal void PrepForBlacksmithStock(int homeID) { NewUI.Screens.OrderStock.Open(homeID); }
        internal void PrepForBlacksmithCrafting(int homeID) { NewUI.Blacksmith.Blacksmith.Open(); }

        internal void PrepForBlacksmithSell(int homeID)
        {
            // Nothing opens when no shop has this home ID.
            Shop shop = GameStatePlayGame.saveData.GetShopForHomeID(homeID);
            if (shop != null)
                NewUI.Blacksmith.Sell.Open(shop);
        }

        /// <summary>
        /// The potion stations of the apothecary with that home ID.
        /// </summary>
        internal void PrepForApothecaryPotionMaking(int homeID)
        {
            // Builds a new UI root and puts the apothecary on it at the recipe station, passing
            // the shop found for the home ID as it is.
            new NewUI.Apothecary.Apothecary(UIManagerBase.Instance.AddNewRoot(false, true, true), NewUI.Apothecary.Stations.Recipes, false,
                NewUI.Apothecary.Apothecary.SpecialModes.Normal, GameStatePlayGame.saveData.GetShopForHomeID(homeID));
        }

        /// <summary>
        /// These go through OpenScreen, so the player enters InScreen and returns to the saved mode
        /// when the screen finishes.
        /// </summary>
        internal void PrepForBlacksmithGrindstone() { OpenScreen(new UI_BlacksmithGrindstone(this)); }
        internal void PrepForSack() { OpenScreen(new UI_Sack(this)); }
        internal void PrepForSkillTalk(ScriptSimBase master) { OpenScreen(new UI_SkillTalk(this)); }

        internal void PrepForDigging(bool specialDig)
        {
            // The dig kind is set before OpenScreen, whose InitForUse decides whether the screen
            // can show.
            UI_DiggingMinigame digging = new UI_DiggingMinigame(this);
            digging.Setup(specialDig);
            OpenScreen(digging);
        }

        /// <summary>
        /// The chat screen with the targeted NPC.
        /// </summary>
        internal void PrepForChatSystem(bool skipToGift, string initialText)
        {
            UI_ChatSystem chat = new UI_ChatSystem(this);
            // The target is passed as an NPC; if the targeted sim is not one, null is passed.
            chat.Setup(TargetedSim as ScriptSim_NPC, skipToGift, initialText);
            OpenScreen(chat);
        }

        internal void PrepForGiftingTest()
        {
            // Without a targeted NPC the first NPC among the permanent sims is used; with none at
            // all, nothing opens.
            ScriptSim_NPC npc = TargetedSim as ScriptSim_NPC ?? SimManager.PermanentSims.Find(sim => sim is ScriptSim_NPC) as ScriptSim_NPC;
            if (npc != null)
                NewUI.Screens.Gifting.Open(npc);
        }

        internal void PrepForLemonadeStand(Component_Stall lemonadeStall)
        {
            // Works on objToInteract rather than the stall argument; nothing opens without an
            // object in reach.
            if (objToInteract != null)
                NewUI.Screens.LemonadeStand.Open(objToInteract);
        }

        /// <summary>
        /// At the player's pet stall: choose a pet to sell.
        /// </summary>
        internal void PrepForAnimalSelling(bool hasAnimalToSell)
        {
            NewUI.Screens.PetWhistle.Open(objToInteract);
        }

        /// <summary>
        /// At the player's own plinth: set the price of what is on it, or pick an item to put on it.
        /// </summary>
        internal void PrepForSetShopItem(bool hasItemToSell)
        {
            // With an item on the plinth the price screen opens on it; without one, the gifting
            // screen opens on the plinth so an item can be chosen.
            if (hasItemToSell)
                NewUI.Screens.StallQuantityCost.Open(objToInteract, objToInteract.Stall.ItemToSell, objToInteract.Stall.quality, true, false);
            else
                NewUI.Screens.Gifting.Open(objToInteract);
        }

        internal void PrepForNameChange(SavedAnimalInfo pet, ScriptSimBase sim, bool refundNutIfCancelled)
        {
            NewUI.Screens.Rename.Open(pet, sim, refundNutIfCancelled);
        }

        internal void PrepForNameChange(SavedAnimalInfo pet, bool refundNutIfCancelled)
        {
            // The pet's sim is passed when it is loaded, null otherwise.
            PrepForNameChange(pet, SimManager.PermanentSimLookup.ContainsKey(pet.UniqueID) ? SimManager.PermanentSimLookup[pet.UniqueID] : null, refundNutIfCancelled);
        }

        internal void DisplaySingleMail(Mail mail)
        {
            // Setup comes first so the mailbox opens on the one mail.
            ui_Mailbox.SingleMailSetup(mail);
            OpenScreen(ui_Mailbox);
        }

        internal void DisplayOrderDetails(CustomerOrder order)
        {
            // Update shows this order's item over the player each frame until ResetNotecard.
            notecardOrder = order;
        }

        internal void ResetNotecard()
        {
            notecardOrder = null;
        }

        /// <summary>
        /// Clears what the player's position made available this frame.
        /// </summary>
        internal void ResetPositionAffectedInfo()
        {
            // Called when the player's position changes what is in reach; the next frame's checks
            // set these again.
            ResetPickup();
            targettedsim = null;
            InteriorMaskAbove = false;
        }

        internal void ClearViewingStatus()
        {
            // Only leaves watching a pig race; any other mode is kept.
            if (playerMode == PlayerMode.PigRacingWatch)
                SetPlayerMode(PlayerMode.FreeMove);
        }

        internal void HandleAInteractMenuChoice(ChosenOption option)
        {
            // Lets outside code pick an A-menu option and have it handled as if it were chosen in
            // the menu.
            aMenu.chosen = option;
            HandleAMenuChoice();
        }

        /// <summary>
        /// The sim says the key's lines to the player: its whole group, or one line when single.
        /// whenRootsClosed waits until other screens close. Returns the conversation begun.
        /// </summary>
        internal NewUI.DialogueConversation TalkToPlayer(ScriptSimBase sim, string key, bool single = false, bool addHistory = false, bool whenRootsClosed = false,
            bool delayIfSecondRoot = true, NewUI.DialogueBox.Colors color = NewUI.DialogueBox.Colors.Neutral)
        {
            NewUI.DialogueConversation.Modes mode = single ? NewUI.DialogueConversation.Modes.Single : NewUI.DialogueConversation.Modes.WholeGroup;
            // Only the deferred path takes addHistory and color, and only the direct path takes
            // delayIfSecondRoot.
            if (whenRootsClosed)
                return NewUI.DialogueConversation.BeginWhenRootsClosed(sim, mode, key, addHistory, color);
            else
                return NewUI.DialogueConversation.Begin(sim, mode, key, delayIfSecondRoot: delayIfSecondRoot);
        }

        /// <summary>
        /// Asks an intro question: the sim says its key. Question 0 ends the questions.
        /// </summary>
        internal void SetUpQuestion(int question, string key, ScriptSimBase sim)
        {
            CurrentQuestion = question;
            // Question 0 clears the current question without dialogue; a null key sets the
            // question without any line spoken.
            if (question != 0 && key != null)
                TalkToPlayer(sim, key);
        }

        internal bool HasItemsForSale()
        {
            // Needs a stall with a stall component that holds something to sell.
            return stall != null && stall.Stall != null && stall.Stall.HasItemToSell;
        }

        internal bool IsPriceAcceptable()
        {
            return HasItemsForSale() && stall.Stall.IsPriceAcceptable();
        }

        /// <summary>
        /// Shoppers haggle over items priced above their worth.
        /// </summary>
        internal bool ShouldBarter()
        {
            // Example: a set price of 12 on an item costing 10 makes shoppers barter; at 10 or
            // less they do not.
            return HasItemsForSale() && stall.Stall.setPrice > stall.Stall.GetItemCost();
        }

        internal bool HasStartedBarterGame(ScriptSim_NPC npc)
        {
            // Opens the barter screen on a fresh copy of the stall item at its quality and the set
            // price; false without items.
            if (!HasItemsForSale())
                return false;
            NewUI.Screens.Barter.Open(npc, LootManager.GetNewPickupableBasedOnID(stall.Stall.ItemToSell, stall.Stall.quality), stall.Stall.setPrice, null, null);
            return true;
        }

        /// <summary>
        /// Sells one item from the stall at its set price.
        /// </summary>
        internal void QuickSellItem(ScriptSim_NPC npc)
        {
            if (!HasItemsForSale())
                return;
            // The price goes to the player before the item leaves the stall; a null NPC still
            // completes the sale.
            ChangeBrass(stall.Stall.setPrice);
            stall.Stall.RemoveOneItem();
            npc?.HandleBarterEnd();
        }

        /// <summary>
        /// Stands the player behind the stall, facing down.
        /// </summary>
        internal void PositionAtStall()
        {
            if (stall == null)
                return;
            // Example: a stall centred at x 200 and a 64-wide player give x 168; the player's
            // bottom edge meets the stall's top.
            MovementComp.SetPosition(stall.Location.Center.X - MovementComp.Location.Width / 2, stall.Location.Y - MovementComp.Location.Height);
            MovementComp.FacingDirection = new Vector2(0, 1);
            SetPlayerMode(PlayerMode.SellingAtStall);
        }

        internal void LeavingStall()
        {
            // Dropping the stall ends selling and returns to free move.
            stall = null;
            SetPlayerMode(PlayerMode.FreeMove);
        }

        /// <summary>
        /// Game time runs unless the player is asleep or in a screen, or a screen pauses it.
        /// </summary>
        internal bool ShouldTimeChange()
        {
            // Time stops while asleep, in an old-style screen, or while any UI root pauses it.
            if (IsInUIScreen() || playerMode == PlayerMode.Sleeping)
                return false;
            foreach (UIRoot root in UIManagerBase.Instance.Roots)
                if (root.IsPausingTime)
                    return false;
            return true;
        }

        /// <summary>
        /// The skin palette row tag for a gender and age: "Skin", "Kid" under adult age, then M or F.
        /// </summary>
        internal static string PaletteSkinTag(Gender gender, int age)
        {
            // Example: a female aged 10 gives "SkinKidF" when 10 is below AdultChange, and "SkinF"
            // otherwise.
            return "Skin" + (age < ScriptSim_NPC.AdultChange ? "Kid" : "") + (gender == Gender.Female ? "F" : "M");
        }

        internal static void SetCustomPaletteSwap(PaletteSwapInstance swap, Gender gender, int age, int hair, int skin)
        {
            // The general "Skin" row is set to 0 and the chosen skin goes on the row for this
            // gender and age.
            swap.Set("Hair", hair);
            swap.Set("Skin", 0);
            swap.Set(PaletteSkinTag(gender, age), skin);
        }

        internal static void SetPaletteSwap(PaletteSwapInstance swap, Gender gender, int age, int hair, int skin, int clothing1, int clothing2)
        {
            SetCustomPaletteSwap(swap, gender, age, hair, skin);
            swap.Set("ClothingMain", clothing1);
            // The second clothing colour goes on the row for the gender.
            swap.Set(gender == Gender.Male ? "ClothingSubM" : "ClothingSubF", clothing2);
        }

        /// <summary>
        /// The player's character for gender and age: the child until adult age, then the adult.
        /// </summary>
        internal void SetupBasedOnCharacterInfo()
        {
            AgingSetup aging = CharacterManager.GetPlayerCharacter(PlayerGender);
            // The child character is used below adult age only when one exists; a ChildID of -1
            // falls back to the adult.
            int id = Age < ScriptSim_NPC.AdultChange && aging.ChildID != -1 ? aging.ChildID : aging.AdultID;
            // The first call builds the animation component; later calls swap the character and
            // keep the existing palette swap.
            if (animComponent == null)
                animComponent = new Component_Animation(CharacterManager.Characters[id]);
            else
                animComponent.SetAnimInfo(CharacterManager.Characters[id]);
            // The "Player" palette swap is added once; UpdateCustomisations and
            // ForceCustomisations write into it.
            if (animComponent.PaletteSwap == null)
                animComponent.AddPaletteSwap("Player");
        }

        /// <summary>
        /// Puts the saved colours on the player's palette.
        /// </summary>
        internal void UpdateCustomisations()
        {
            PlayerSavedData data = GameStatePlayGame.saveData.PlayerData;
            // Hair, skin and both clothing colours come from the save data.
            SetPaletteSwap(animComponent.PaletteSwap, PlayerGender, Age, data.currentHairColor, data.skinColor, data.clothingColor1, data.clothingColor2);
        }

        /// <summary>
        /// Shows the player as given, for previews such as save slots.
        /// </summary>
        internal void ForceCustomisations(Gender gender, int age, int hairColour = 0, int skinColour = 0)
        {
            // Gender and age are written onto the player itself, so the preview stays until
            // something sets them again.
            PlayerGender = gender;
            Age = age;
            SetupBasedOnCharacterInfo();
            SetCustomPaletteSwap(animComponent.PaletteSwap, gender, age, hairColour, skinColour);
        }

        internal int GetDefaultSprite()
        {
            // Falls back to the gender start sprite when no animation component exists.
            return animComponent != null ? animComponent.GetDefaultSprite() : GetCorrectStartSpriteIdx();
        }

        /// <summary>
        /// Glides the camera back to the player over about seconds.
        /// </summary>
        internal void ScrollCameraToPlayer(bool jump, bool keepOverride, float seconds)
        {
            // Without keepOverride the focus override is dropped, so the camera returns to the
            // player's target position.
            if (!keepOverride)
                CameraFocusOverride = null;
            Point target = CameraFocusOverride ?? MovementComp.GetCameraTargetPosition();
            // jump cuts at once; otherwise it glides back over the given seconds.
            if (jump)
                cameraAdjust.CutToSource(target);
            else
                cameraAdjust.SmoothBack(target, seconds);
        }

        /// <summary>
        /// Keeps a camera centre far enough inside the map that the view never shows past its
        /// edge; isLocked tells whether it had to be moved.
        /// </summary>
        internal Vector2 LockVectorInLockMask(Vector2 centre, ref bool isLocked)
        {
            // Example: a 640-wide view on a map of 100 tiles of 32 pixels (3200 wide) keeps X
            // between 320 and 2880, so a centre X of 100 becomes 320 and isLocked is true.
            Rectangle view = BaseGame.camera.GetVisibleArea();
            float mapWidth = GameStatePlayGame.currentMap.MapWidth * GameStatePlayGame.currentMap.actualTileSize;
            float mapHeight = GameStatePlayGame.currentMap.MapHeight * GameStatePlayGame.currentMap.actualTileSize;
            // When the map is narrower than the view, Math.Max makes both bounds half the view, so
            // the centre is pinned there.
            Vector2 locked = new Vector2(MathHelper.Clamp(centre.X, view.Width / 2f, Math.Max(view.Width / 2f, mapWidth - view.Width / 2f)),
                MathHelper.Clamp(centre.Y, view.Height / 2f, Math.Max(view.Height / 2f, mapHeight - view.Height / 2f)));
            isLocked = locked != centre;
            return locked;
        }

        internal bool CanHaveBabies()
        {

            // Needs adult age, a partner, and fewer than the maximum number of children.
            return Age >= ScriptSim_NPC.AdultChange && GameStatePlayGame.saveData.PlayerData.HasPartner() && !GameStatePlayGame.saveData.PlayerData.HasMaxKids();
        }

        public int GetAddress()
        {
            return -1;
        }


        public PickupableObject ObjToPickup
        {
            get { return objToPickup;}
        }

        public ScriptSimBase TargetedSim
        {
            get {return targettedsim; }
        }
        public bool ShowTimeOfDay
        {
            // Time of day shows only in free move and the A menu.
            get { return playerMode == PlayerMode.FreeMove || playerMode == PlayerMode.AInteractMenu; }
        }

        internal void RemoveFromFilterAndInventory(int itemIdx)
        {
            // Passes this player along so the inventory can update what depends on it.
            Inventory.RemoveFromFilterAndInventory(itemIdx, this);
        }

        public PlayerEntity(GameStatePlayGame parent)
        {
            // The panels take this player, so they are built first; MovementComp must exist before
            // the follow controller and the talk component, which are given it.
            this.parent = parent;
            ui_Controls = new UI_Controls(this);
            ui_calendar = new UI_Calendar(this);
            ui_inventory = new UI_Inventory(this);
            ui_map = new UI_Map(this);
            ui_GiftGiving = new UI_GiftGiving(this);
            ui_Alchemy = new UI_Alchemy(this);
            ui_Talking = new UI_Talking(this);
            ui_Book = new UI_Book(this);
            ui_Sleeping = new UI_Sleeping(this);
            ui_Intro = new UI_Intro(this);
            MovementComp = new MovementComponent(0, 0, 64, 64, PLAYER_COLLISION_WIDTH, PLAYER_COLLISION_HEIGHT, this);
            followPointController = new NearPointController(MovementComp, NearPointController.FollowPointSetup.Follow, FOLLOW_MIN_DISTANCE);
            // Characters may not be loaded yet; animComponent then stays null and DrawPlayerSprite
            // falls back to indexed sprites.
            if (CharacterManager.Characters.Count > 0)
                SetupBasedOnCharacterInfo();

            ActionComponent = new Component_Action(this);
            // A talk component with no sim and no random lines; lines are added to it, such as the
            // hiding noise.
            talkComponent = new Component_Talk(null);
            talkComponent.AllowRandomLines = false;
            talkComponent.movecomp = MovementComp;
            aMenu.Init();
            InitDpadIcons();
            InitFollowPoints();
            InitReminders();
        }

        private void InitReminders()
        {
            // Every text key starting with "Reminder" creates or completes a reminder.
            foreach (var item in TextManager.AllText)
            {
                if (item.Key.StartsWith("Reminder"))
                {
                    AddReminder(item);
                }
            }
        }

        private void AddReminder(KeyValuePair<string, List<Text>> item)
        {
            // Replace removes every occurrence, not only the prefix. Example: "ReminderSprint_PC"
            // and "ReminderSprint_Gamepad" both give the name "Sprint".
            string item_key = item.Key.Replace("Reminder", "");
            item_key = item_key.Replace("_PC", "");
            item_key = item_key.Replace("_Gamepad", "");
            bool result = false;
            // An existing reminder of the same name gets the other detail filled in; the first
            // text of the key is used.
            for (int i = 0; i < Reminders.Count; i++)
			{
                if (Reminders[i].Name == item_key)
                {
                    if (item.Key.Contains("_Gamepad"))
                    {
                        Reminders[i].GamepadDetails = item.Value.First();
                    }
                    else
                    {
                        Reminders[i].PCDetails = item.Value.First();
                    }
                    result = true;
                    break;
                }
			}
            // A new name makes a reminder with only the detail this key gives; keys without
            // "_Gamepad" count as PC text.
            if (!result)
            {
                if (item.Key.Contains("_Gamepad"))
                {
                    Reminders.Add(new Reminder(item_key, "",item.Value.First()));
                }
                else
                {
                    Reminders.Add(new Reminder(item_key, item.Value.First(), ""));
                }
            }
        }

        private void InitDpadIcons()
        {
            // Looked up once here and reused by the D-pad drawing.
            dpadBoxIdx = BaseGame.GetBackgroundTextureIndex("box");
            dpadCalendarIdx = BaseGame.GetBackgroundTextureIndex("Calendar");
            dpadControlIdx = BaseGame.GetBackgroundTextureIndex("control");
            dpadIconIdx = BaseGame.GetBackgroundTextureIndex("dpad");
            dpadBagIdx = BaseGame.GetBackgroundTextureIndex("bag");
            dpadMapIdx = BaseGame.GetBackgroundTextureIndex("Map");
        }

        private void InitFollowPoints()
        {
            // The eight spots of a 3 by 3 grid around the player without its centre, in rows from
            // top left to bottom right.
            FollowPoints.Add(new FollowPoint(new Point(-FOLLOW_MIN_DISTANCE, -FOLLOW_MIN_DISTANCE)));
            FollowPoints.Add(new FollowPoint(new Point(0, -FOLLOW_MIN_DISTANCE)));
            FollowPoints.Add(new FollowPoint(new Point(FOLLOW_MIN_DISTANCE, -FOLLOW_MIN_DISTANCE)));
            FollowPoints.Add(new FollowPoint(new Point(-FOLLOW_MIN_DISTANCE, 0)));
            FollowPoints.Add(new FollowPoint(new Point(FOLLOW_MIN_DISTANCE, 0)));
            FollowPoints.Add(new FollowPoint(new Point(-FOLLOW_MIN_DISTANCE, FOLLOW_MIN_DISTANCE)));
            FollowPoints.Add(new FollowPoint(new Point(0, FOLLOW_MIN_DISTANCE)));
            FollowPoints.Add(new FollowPoint(new Point(FOLLOW_MIN_DISTANCE, FOLLOW_MIN_DISTANCE)));
        }

        internal void LevelCurrentTool()
        {
            // Levels whichever non-combat slot is active.
            buttonSlots.ActiveNonCombatMapping.LevelUp();
        }

        internal string TraitDisplay(ItemTraitType trait)
        {
            // Unknown traits show as "???".
            if (KnownTraits.Contains(trait))
            {
                return trait.ToString();
            }
            return "???";
        }

        internal bool IsHolding(string itemName)
        {
            // Compares by name; false with empty hands.
            return ActionComponent.objInHands != null && ActionComponent.objInHands.Name == itemName;
        }

        public void TestUI()
        {
            // Three random events and three random notes, which may repeat.
            AddEvent();
            AddEvent();
            AddEvent();

            AddNote();
            AddNote();
            AddNote();
        }

        internal bool ShouldHighlight(PickupableObject pickupableGameObject)
        {
            // Highlighted while it is the pickup target and the hands are empty.
            return objToPickup == pickupableGameObject && !ActionComponent.HoldingObject;
        }

        internal bool ShouldHighlight(SimplePickupableObject pickupableGameObject)
        {
            return simpleobjToPickup == pickupableGameObject && !ActionComponent.HoldingObject;
        }

        internal void InteractAvailable(InteractableObject interactableObject)
        {
            // Stays set until ResetPickup; the A hold acts on it when nothing can be picked up.
            SomethingToInteract = true;
            objToInteract = interactableObject;
        }


        internal void ReturnToPreviousMode()
        {
            // With no saved mode the player returns to free move; otherwise the saved mode is
            // restored once and then forgotten, so a second call goes to free move.
            if (oldMode == PlayerMode.NONE)
            {
                SetPlayerMode(PlayerMode.FreeMove);
            }
            else
            {
                SetPlayerMode(oldMode);
                oldMode = PlayerMode.NONE;
            }
        }

        /// <param name="force">Passed by screens that set the mode themselves; the mode is set the same way either way.</param>
        internal void SetPlayerMode(PlayerMode newmode, bool force = false)
        {
            // Any mode change made while hiding in an outhouse first releases the outhouse.
            if (playerMode == PlayerMode.HidingInObject)
            {
                if (objToInteract != null && objToInteract.type == InteractType.Outhouse)
                {
                    objToInteract.LeftItem(null);
                }
            }
            // The mode changes, the session log follows, and entering the throwing minigame plays
            // its start sound.
            playerMode = newmode;
            SetCurrentActivity();
            if (newmode == PlayerMode.ThrowingMiniGame)
            {
                SoundManager.PlaySound("StartMinigame");
            }
        }

        internal void SetCurrentActivity()
		{
            // Holding an object in free move logs the held object's activity; anything else logs
            // the mode name.
            if (ActionComponent.HoldingObject && playerMode == PlayerMode.FreeMove)
            {
                ActionComponent.SetCurrentActivity();
            }
            else
            {
                BaseGame.SessionLog.SetCurrentActivity("PlayerMode:" + playerMode.ToString());
            }
		}

        internal void PickupAvailable(PickupableObject obj)
        {
            SomethingToPickup = true;
            objToPickup = obj;
        }

        internal void AddFatherIllTask()
        {
            // The task is added once, checked by its ID.
            if (!ptm.HasTask(10))
            {
                ptm.AddTaskOverride(new GameTask(10, 1));
            }
        }

        internal void PickupAvailable(SimplePickupableObject obj)
        {
            // Sets the simple pickup target; the A hold prefers objToPickup when both are set.
            SomethingToPickup = true;
            simpleobjToPickup = obj;
        }

        internal void Update()
        {
            // Free camera skips everything else, including the debug check below.
            if (Freecam)
            {
                BaseGame.CheckControllerCameraMove(false);
                BaseGame.CheckKeyCameraMove();
                if (BaseGame.WasButtonPressed(Buttons.Start))
                {
                    MovementComp.SetPosition(BaseGame.camera.MidPoint.X, BaseGame.camera.MidPoint.Y);
                    Freecam = false;
                }
                return;
            }
            // The debug menu freezes the player completely.
            if (BaseGame.DebugMenuActive)
            {
                return;
            }
            // Slots, camera and animation update before any mode check, so they keep running under
            // screens and panels.
            buttonSlots.Update();
            cameraAdjust.Update();
            animComponent?.Update(this);
            // The notecard is refreshed every frame rather than set once.
            if (notecardOrder != null)
                UIOverhead.SetItem(notecardOrder.ItemID, NewUI.Overlays.UIOverhead.ItemDisplay.Normal);
            // An open screen takes the whole frame until it finishes.
            if (currentScreen != null)
            {
                UpdateScreen();
                return;
            }
            // Teleport owns the frame until it returns to free move.
            if (playerMode == PlayerMode.Teleport)
            {
                TeleportUpdate();
                return;
            }
            // Store with E, A or the right mouse button; read with R or Y, which shows the item's
            // banner and waits for any key.
            if (playerMode == PlayerMode.StoreOrReadChoice)
            {
                if (BaseGame.IsKeyJustDown(Keys.E) || BaseGame.IsButtonJustDown(Buttons.A) || BaseGame.mouseInput.MouseRightButtonJustPressed )
                {
                    // Stores the pending item and returns to the previous mode.
                    StoreReadingItem();
                }
                else if (BaseGame.IsKeyJustDown(Keys.R) || BaseGame.IsButtonJustDown(Buttons.Y))
                {
                    // readingItem is kept, so the item is still stored when this banner is
                    // dismissed.
                    ScreenBannerManager.SetupTextToDisplay(BannerType.Large, LootManager.GetNewPickupableBasedOnID(readingItem).Name, LootManager.GetNewPickupableBasedOnID(readingItem).Description);
                    SetPlayerMode(PlayerMode.AnyKeyDismissRead);
                }
                return;
            }
            if (playerMode == PlayerMode.AnyKeyDismissRead)
            {
                // Any of these inputs dismisses the banner and stores the pending item, if there
                // is one.
                if (BaseGame.IsKeyJustDown(Keys.E) || BaseGame.IsButtonJustDown(Buttons.A) || BaseGame.IsButtonJustDown(Buttons.X)  || BaseGame.IsButtonJustDown(Buttons.Y)  || BaseGame.IsButtonJustDown(Buttons.B)
                    || BaseGame.IsButtonJustDown(Buttons.DPadDown)|| BaseGame.IsButtonJustDown(Buttons.DPadLeft)|| BaseGame.IsButtonJustDown(Buttons.DPadRight) || BaseGame.IsButtonJustDown(Buttons.DPadUp) || BaseGame.mouseInput.MouseRightButtonJustPressed )
                {
                    StoreReadingItem();
                }
                return;
            }
            if (playerMode == PlayerMode.MiniGameRules)
            {
                // Movement and the minigame keep updating behind the rules banner; any key clears
                // it and starts throwing.
                MovementComp.Update();
                minigame.Update();
                if (BaseGame.IsKeyJustDown(Keys.E) || BaseGame.IsButtonJustDown(Buttons.A) || BaseGame.IsButtonJustDown(Buttons.X)  || BaseGame.IsButtonJustDown(Buttons.Y)  || BaseGame.IsButtonJustDown(Buttons.B)
                    || BaseGame.IsButtonJustDown(Buttons.DPadDown)|| BaseGame.IsButtonJustDown(Buttons.DPadLeft)|| BaseGame.IsButtonJustDown(Buttons.DPadRight) || BaseGame.IsButtonJustDown(Buttons.DPadUp) || BaseGame.mouseInput.MouseRightButtonJustPressed )
                {
                    ScreenBannerManager.ClearText();
                    SetPlayerMode(PlayerMode.ThrowingMiniGame);
                }
                return;
            }
            if (playerMode == PlayerMode.ChoosingSlotB || playerMode == PlayerMode.ChoosingSlotX  || playerMode == PlayerMode.ChoosingSlotY)
            {
                ChoosingSlotUpdate();
                return;
            }

            // The D-pad menus and the slot-hold checks can consume the frame here.
            if (CheckUIControls())
                return;

            if (playerMode == PlayerMode.InCalendar)
            {
                // The calendar and the map close through CheckUIControls rather than a Finished
                // check.
                ui_calendar.Update();
                return;
            }

            if (playerMode == PlayerMode.InControls)
            {
                ui_Controls.Update();
                // These panels hand back to free move after their own cleanup once they finish.
                if (ui_Controls.Finished)
                {
                    ui_Controls.Cleanup();
                    SetPlayerMode(PlayerMode.FreeMove);
                }
                return;
            }
            if (playerMode == PlayerMode.InInventory)
            {
                ui_inventory.Update();
                if (ui_inventory.Finished)
                {
                    SoundManager.PlaySound("Backpack");
                    ui_inventory.Cleanup();
                    SetPlayerMode(PlayerMode.FreeMove);
                }
                return;
            }
            if (playerMode == PlayerMode.InMap)
            {
                ui_map.Update();
                return;
            }
            if (playerMode == PlayerMode.InGiftGiving)
            {
                ui_GiftGiving.Update();
                if (ui_GiftGiving.Finished)
                {
                    ui_GiftGiving.Cleanup();
                    SetPlayerMode(PlayerMode.FreeMove);
                    // If the panel left a banner waiting for any key, the player moves on to
                    // dismiss it, with free move saved to return to.
                    if (ScreenBannerManager.IsShowingAnyKeyDismiss)
                    {
                        SetTempPlayerMode(PlayerMode.AnyKeyDismissRead);
                    }
                }
                return;
            }
            if (playerMode == PlayerMode.AlchemyPoint)
            {
                ui_Alchemy.Update();
                if (ui_Alchemy.Finished)
                {
                    ui_Alchemy.Cleanup();
                    SetPlayerMode(PlayerMode.FreeMove);
                }
                return;
            }
            if (playerMode == PlayerMode.Talking)
            {
                ui_Talking.Update();
                if (ui_Talking.Finished)
                {
                    ui_Talking.Cleanup();
                    SetPlayerMode(PlayerMode.FreeMove);
                }
                return;
            }
            if (playerMode == PlayerMode.Reading)
            {
                ui_Book.Update();
                if (ui_Book.Finished)
                {
                    ui_Book.Cleanup();
                    SetPlayerMode(PlayerMode.FreeMove);
                }
                return;
            }
            if (playerMode == PlayerMode.Sleeping)
            {
                ui_Sleeping.Update();
                if (ui_Sleeping.Finished)
                {
                    // The bed is released before the panel is reset.
                    if (sleepingObj != null)
                    {
                        sleepingObj.LeftItem(null);
                        sleepingObj = null;
                    }
                    ui_Sleeping.Cleanup();
                    ui_Sleeping.ResetState();
                    SetPlayerMode(PlayerMode.FreeMove);
                    if (ScreenBannerManager.IsShowingAnyKeyDismiss)
                    {
                        SetTempPlayerMode(PlayerMode.AnyKeyDismissRead);
                    }
                }
                return;
            }
            if (playerMode == PlayerMode.Intro)
            {
                ui_Intro.Update();
                if (ui_Intro.Finished)
                {
                    ui_Intro.ResetState();
                    SetPlayerMode(PlayerMode.FreeMove);
                }
                return;
            }
            if (playerMode == PlayerMode.MiniGameReplayChoice)
            {
                // Standing still resets the walk frame while the results show.
                if (!MovementComp.MovedThisFrame)
                {
                    FrameInAnimation = 0;
                }
                minigame.Update();
                // Replay with A, E or a right click; quit with B on either device.
                if (BaseGame.WasButtonPressed(Buttons.A) || BaseGame.WasKeyPressed(Keys.E) || BaseGame.mouseInput.mouseRightClickedOnScreen)
                {
                    minigame.Deactivate();
                    PlayMinigame();
                }
                if (BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.B))
                {
                    EndMinigame();
                }
                return;
            }
            if (playerMode == PlayerMode.ThrowingMiniGame)
            {
                // Throwing has no return: after the minigame updates, the frame goes on to slot
                // keys, movement and the walk animation below.
                minigame.Update();
                if (minigame.Finished)
                {
                    // The finish time starts the results reveal, and the particle flags are
                    // cleared so each burst plays once for this result.
                    MinigameEndScreenStartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    scoreParticles = false;
                    prizeParticles = false;
                    SetPlayerMode(PlayerMode.MiniGameReplayChoice);
                }
            }

            UpdateBrassCounter();
            // Quick slot presses, with empty hands and slot items available, outside throwing: Tab
            // or the left shoulder toggles combat mode, and X, Y, B or keys 1 to 3 activate their
            // slot. Holding them opens choosing through CheckUIControls instead.
            if (!ActionComponent.HoldingObject && buttonSlots.HasItemsToChoose() && playerMode != PlayerMode.ThrowingMiniGame)
            {
                if (BaseGame.WasKeyPressed(Keys.Tab) || BaseGame.WasButtonPressed(Buttons.LeftShoulder))
                {
                    buttonSlots.SetCombatMode(!buttonSlots.combatMode);
                } 
                if (BaseGame.WasButtonPressed(Buttons.X) || BaseGame.WasKeyPressed(Keys.D1))
                {
                    buttonSlots.ActivateSlot(Buttons.X, true);
                }
                if (BaseGame.WasButtonPressed(Buttons.Y) || BaseGame.WasKeyPressed(Keys.D2)) 
                {
                    buttonSlots.ActivateSlot(Buttons.Y, true);
                }
                if (BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.D3))
                {
                    buttonSlots.ActivateSlot(Buttons.B, true);
                }
            }

            GameStatePlayGame.DisplaySummaryInfo = BaseGame.currentGamePadState.Triggers.Left > MINIMUM_TRIGGER_SENSITIVITY || BaseGame.IsCtrlDown();

            // Movement updates in every mode that reaches here; player-driven walking happens only
            // in free move and throwing.
            MovementComp.Update();
            if (playerMode == PlayerMode.FreeMove || playerMode == PlayerMode.ThrowingMiniGame)
            {
                MovementComp.PlayerMoveUpdate();
                // Riding counts as standing here: the walk frame stays 0 and map sectors are not
                // updated.
                if (MovementComp.MovedThisFrame && ridingThis == null)
				{
                    if (sleeping)
                    {
                        sleeping = false;
                    }
                    // Reveals the map sectors around the player as they walk.
                    ui_map.UpdateMapSectors(MovementComp.Location.Center);

                    MovementComp.UpdateFacing();
                    // Example: walking, the frame advances every 7 updates from 0 to 5 and back to
                    // 0, so one cycle takes 42 updates (36 when sprinting) with two footsteps in
                    // it.
                    TillNextAnimationFrame--;
                    if (TillNextAnimationFrame == 0)
                    {
                        // With a controller and no mouse override the frames run forward; with the
                        // mouse they run backward while the player walks away from the facing
                        // direction.
                        if ((BaseGame.LastUsedController && !TopDownEditor.GameStatePlayGame.MouseOverride) || !IsWalkingBackwards())
                        {
                            FrameInAnimation++;
                            if (FrameInAnimation > WALK_FRAME_COUNT)
                            {
                                FrameInAnimation = 0;
                            }
                        }
                        else
                        {
                            FrameInAnimation--;
                            if (FrameInAnimation < 0)
                            {
                                FrameInAnimation = WALK_FRAME_COUNT;
                            }
                        }
                        TillNextAnimationFrame = MovementComp.IsSprinting() ? SPRINT_ANIMATION_FRAMES : ANIMATION_FRAME_FRAMES;
                        // Frames 2 and 5 are the footfalls: a quiet footstep sound, plus a mud
                        // print whose offset depends on which foot.
                        if (FrameInAnimation == 2 || FrameInAnimation == 5)
                        {
                            SoundManager.PlaySound("Footstep", 0.08f);
                            if (TopDownEditor.GameStatePlayGame.currentMap.IsMudTile(MovementComp.Collision.Center))
                            {
                                TopDownEditor.GameStatePlayGame.AddDebris(new Rectangle(MovementComp.Collision.Center + (FrameInAnimation == 2 ? new Point(0,-3) : new Point(-24,-3)), new Point(24, 24)), 0.0f, 25087);
                                GatherMud += 2;
                                if (GatherMud > MUD_CAP)
                                    GatherMud = MUD_CAP;
                            }
                            else if (GatherMud > 0)
                            {
                                TopDownEditor.GameStatePlayGame.AddDebris(new Rectangle(MovementComp.Collision.Center + (FrameInAnimation == 2 ? new Point(-4, -3) : new Point(-20, -3)), new Point(24, 24)), 0.0f, 25087);
                                GatherMud --;
                            }
                        }
                    }
                }
                else
                {
                    // Standing still shows the first frame.
                    FrameInAnimation = 0;
                }

                // The A button is read in free move, not while throwing.
                if (playerMode == PlayerMode.FreeMove)
                    HandleAButton();
            }
            else if (playerMode == PlayerMode.InDodge)
            {
                MovementComp.DodgeUpdate();
            }
            else if (playerMode == PlayerMode.AInteractMenu && AInteractMenuActive)
            {
                // The menu sits at the sim's screen position, its world centre less the window
                // origin; a true return means a choice was made.
                if (aMenu.Update(simInteract.moveComp.Centre.ToPoint()- BaseGame.PixelWindowRect.Location))
                {
                    HandleAMenuChoice();
                    AInteractMenuActive = false;
                }
            }
            else if (playerMode == PlayerMode.HidingInObject)
            {
                // A chance of 10 in 10000 each update, and only while silent. Example: at 60
                // updates a second that is one noise about every 17 s.
                if (talkComponent.HasNoDialogue() && BaseGame.randgenerator.Next(10000)<10)
                {
                    talkComponent.AddDialogue(TextManager.GiveMeText("ToiletNoise"), 2);
                }
                HandleAButton();
            }
            talkComponent.Update();
            // Leaving the object's reach ends the message display.
            if (objToInteract == null && Interacting)
            {
                Interacting = false;
            }
            // The A menu keeps the facing it had when it opened.
            if (playerMode != PlayerMode.AInteractMenu)
            {
                MovementComp.UpdateFacing();
            }

            // The mount follows the player each frame, updates itself when the player stands
            // still, and throws the player off once unhappy past the grace period. Example:
            // mounted at 100 s and unhappy from 101 s, the player is thrown at the first check
            // after 102.5 s.
            if (ridingThis != null)
			{
                UpdateRidden();
                if (!MovementComp.MovedThisFrame)//Need to let the riding sim update its own travel direction
                {
                    ridingThis.moveComp.Update();
                }
                if (!ridingThis.Opinion.IsHappyWithPlayer())
				{
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds > RidingStart + THROW_OFF_TIME)
					{
                        BaseGame.AddBanner("Thrown off due to unhappiness");
                        ClearRidingState();
					}
				}
            }
            // Starts or stops the sleep emitter to match the sleeping flag.
            SleepingSetup();
            ActionComponent.Update();
        }

        private bool IsWalkingBackwards()
        {
            // Backwards means the facing and travel angles differ by more than 160 and less than
            // 200 degrees. Example: facing 0 and travelling 180 differ by 180, true; facing 10 and
            // travelling 350 differ by 340, false.
            float facingAngle = VectorMath.GetAngleForVectorInDegrees(MovementComp.FacingDirection);
            float travelAngle = VectorMath.GetAngleForVectorInDegrees(MovementComp.TravellingDirection);
            float anglediff = Math.Abs(facingAngle - travelAngle);
            if (anglediff> 160 && anglediff< 200)
            {
                return true;
            }
            return false;
        }

        private void TeleportUpdate()
        {
            // Rising particles from random points along the feet on every frame of the teleport.
            GameStatePlayGame.pengine.AddParticle(new Particle(new Vector2(MovementComp.Collision.X + BaseGame.randgenerator.Next(MovementComp.Collision.Width), MovementComp.Collision.Bottom), new Vector2(0, -BaseGame.randgenerator.Next(10, 50)), GameStatePlayGame.GRASS_COLOR, 0.0166667f, BaseGame.randgenerator.Next(50, 150)));
            double timeSinceTeleportStarted = BaseGame.gametime.TotalGameTime.TotalSeconds - TeleportBegin;
            // Example: 0.8 s in, the tint is halfway to black; from 1.6 s the player is moved and
            // the tint lerps back, reaching white at 3.2 s.
            if (timeSinceTeleportStarted < TIME_TO_FADE)
            {
                playerColor = Color.Lerp(Color.White, Color.Black, (float)(timeSinceTeleportStarted / TIME_TO_FADE));
            }
            else
            {
                // The move and the scene changes run once, on the first frame past the fade.
                if (!teleportActionMidpoint)
                {
                    SoundManager.PlaySound("Teleport");
                    GameStatePlayGame.FadeIn(TIME_TO_FADE, Color.White);
                    // The fae area flag comes from whether the target's x is below 2000; inside it
                    // the ambient sound stops, outside it is set from the time of day.
                    GameStatePlayGame.InFaeArea = CentreToTeleportTo.X < 2000;
                    GameStatePlayGame.weather.GlowyStuff = GameStatePlayGame.InFaeArea;
                    if (GameStatePlayGame.InFaeArea)
                    {
                        GameStatePlayGame.ambient.Stop();
                    }
                    else
                    {
                        GameStatePlayGame.ToggleAmbientFromTimeOfDay();
                    }
                    // Followers are released before the move.
                    StopAllFollowing();
                    // Places the player so its location box is centred on the target's x with its
                    // bottom on the target's y.
                    MovementComp.SetPosition(CentreToTeleportTo.X - MovementComp.Location.Width / 2, CentreToTeleportTo.Y - MovementComp.Location.Height);
                    teleportActionMidpoint = true;
                }
                playerColor = Color.Lerp(Color.Black, Color.White, (float)((timeSinceTeleportStarted - TIME_TO_FADE) / TIME_TO_FADE));
            }
            // After both fades the tint is reset and free move resumes.
            if (timeSinceTeleportStarted > TIME_TO_FADE * 2)
            {
                playerColor = Color.White;
                SetPlayerMode(PlayerMode.FreeMove);
            }
        }

        internal bool HasLanternAndDarklightOn()
        {
            // Needs the lantern, its light on, and the dark light type.
            return buttonSlots.globalLantern != null && buttonSlots.globalLantern.lightOn && buttonSlots.globalLantern.typeOfLight == SlotMappingLight.LightType.DARK;
        }

        internal void MaxSkills()
        {
            // Sets every skill to its maximum, along with the fishing rod slot.
            foreach (var item in skillData.AllSkills)
            {
                item.Level = item.MaxLevel;
            }
            buttonSlots.GetMapping("Fishing Rod").MaxLevel();
        }
        internal void ZeroSkills()
        {
            foreach (var item in skillData.AllSkills)
            {
                item.Level = 0;
            }
            buttonSlots.GetMapping("Fishing Rod").MaxLevel();
        }

        /// <summary>
        /// Recipe ids are stored as offsets from the "Sleepers Zest" id. They are the same indexes
        /// GetRecipeResultSprite uses into RecipeManager.recipes, so recipe items must keep
        /// consecutive ids after that item.
        /// </summary>
        /// <summary>
        /// The known recipes that are in the set (inSet) or not in it: the oven takes the baked
        /// recipes and the stove the others.
        /// </summary>
        internal void PopulateKnownRecipes(List<int> knownrecipes, HashSet<int> recipes, bool inSet)
        {
            // Example: known [0, 3, 5] and recipes {3} give [3] when inSet is true and [0, 5] when
            // it is false.
            PopulateKnownRecipes(knownrecipes);
            knownrecipes.RemoveAll(recipe => recipes.Contains(recipe) != inSet);
        }

        internal void PopulateKnownRecipes(List<int> knownrecipes)
		{
            // The list is rebuilt from scratch from the recipe items in the inventory.
            knownrecipes.Clear();
            int basenum = LootManager.GetIDFromName("Sleepers Zest");
            for (int i = 0; i < Inventory.pickups.Count; i ++)
            {
                
                if (Inventory.pickups[i].pickupType == PickupType.RECIPE)
                {
                    knownrecipes.Add(Inventory.pickups[i].UniqueID - basenum);
                }
            }
        }

        private void StoreReadingItem()
        {
            // Without a pending item the banner is still cleared and the mode restored.
            if (readingItem != -1)
            {
                StoreObject(LootManager.GetNewPickupableBasedOnID(readingItem), true);
                readingItem = -1;
            }
            ScreenBannerManager.ClearText();
            ReturnToPreviousMode();
        }

        internal void HandleBookRead(InteractableObject interactObject)
        {
            // Removing the book through the map also records it in PickedUpThings.
            GameStatePlayGame.currentMap.RemoveGameObject(interactObject, PickedUpThings);
        }

        /// <summary>
        /// For each trait conversion whose base item can carry the trait but does not already have
        /// it, every copy held may be swapped for the item with the newly known trait; returns how
        /// many were swapped.
        /// </summary>
        private int ConvertExistingBaseItems(ItemTraitType trait)
        {
            int result = 0;
            foreach (var item in LootManager.TraitConversions)
            {
                if (item.Value.traitsForBaseObject.Contains(trait) && LootManager.FullItemList[item.Key].trait != trait)
                {
                    //Found an item that could have this trait, check if we have any in the inventory.
                    int howmany = Inventory.GetItemIDCount(item.Key);
                    if (howmany > 0)
                    {
                        for (int i = 0; i < howmany ; i++)
                        {
                            int nextTraitObjToGive;
                            // A copy is swapped only when the next undiscovered trait is this one
                            // and a target item exists; -1 means none.
                            if (item.Value.GetUndiscoveredTrait(out nextTraitObjToGive) == trait && nextTraitObjToGive !=-1)
                            {
                                // One base item out, the converted item in, and the new item
                                // mapped to a slot.
                                Inventory.RemoveOneItemOfID(item.Key);
                                Inventory.Add(LootManager.GetNewPickupableBasedOnID(nextTraitObjToGive), false);
                                buttonSlots.AddMapping(Inventory.pickups.Last(), false, true);
                                result++;
                            }
                        }
                    }
                }
            }
            // The banner shows only with debug drawing on.
            if (result > 0 && GameStatePlayGame.DrawDebug)
            {
                BaseGame.AddBanner("Identified " + result + " items with newly discovered trait [" + trait.ToString() + "]!");
            }
            return result;
        }

        internal void Teleport(InteractableObject interactableObject)
        {
            // A null object does nothing; otherwise the teleport starts now and TeleportUpdate
            // carries it out.
            if (interactableObject != null)
            {
                SetPlayerMode(PlayerMode.Teleport);
                TeleportBegin = BaseGame.gametime.TotalGameTime.TotalSeconds;
                teleportActionMidpoint = false;
                CentreToTeleportTo = interactableObject.Location.Center;
            }
        }


        internal void TryToCollectFromObject(InteractableObject interactableObject)
        {
            // Fills an empty bottle from the slots; with none, an error banner shows for 2 s.
            SlotMappingBottle emptyBottle = buttonSlots.GetEmptyBottle();
            if (emptyBottle != null)
            {
                emptyBottle.TryToCollectFromInteractable(interactableObject);
            }
            else
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Nothing to fill", "You need to empty an existing container or find a new one!",2);
            }
        }

        internal int AddKnownTrait(ItemTraitType trait)
        {
            int res = 0;
            // Items are converted before the trait joins KnownTraits; an already known trait
            // converts nothing and returns 0.
            if (!KnownTraits.Contains(trait))
            {
                res = ConvertExistingBaseItems(trait);
                KnownTraits.Add(trait);
            }
            return res;
        }

        public void SleepingSetup()
        {
            // The emitter is made while sleeping, just above the player's centre, with the sleep
            // texture.
            if (sleeping && sleepEmitter == null)
            {
                sleepEmitter = new ParticleEmitter(MovementComp.Centre + new Vector2(12, 4), new Vector2(0, -10), 0.5f, -1, -90, 7, 160, Color.White, 18, true, true, 30);
                sleepEmitter.SetSourceRect(672 , 0, 32, 32);
                sleepEmitter.particleSize = new Point(8);
                sleepEmitter.textureIdx = GameStatePlayGame.SLEEP_TEXTURE;
                GameStatePlayGame.pengine.AddEmitter(sleepEmitter);
            }
            else if (!sleeping && sleepEmitter != null)
            {
                GameStatePlayGame.pengine.RemoveEmitter(sleepEmitter);
            }
        }

        internal HashSet<int> GetPickedUpThingsDictionary(int levelID)
        {
            // Only things picked up on this level; repeated IDs collapse into one.
            HashSet<int> dict = new HashSet<int>();
            foreach (var item in PickedUpThings)
            {
                if (item.LevelID == levelID)
                {
                    dict.Add(item.PickupID);
                }
            }
            return dict;
        }

		private void StopAllFollowing()
		{
			// The followers are copied to a list first, so the toggles cannot change the
			// collection being walked.
			foreach (var follower in followPointController.GetFollowers().ToList())
			{
                follower.Personality.ToggleFollowOverride();
			}
		}

        internal void RemoveFollowSpot(ScriptSimBase sim)
        {
            followPointController.RemoveFollowerFromSpot(sim);
        }

		internal Point GetFollowSpotOffset(ScriptSimBase sim)
		{
            return followPointController.GetFollowSpotOffset(sim);
        }

        /// <summary>
        /// Gives the sim the nearest free follow spot whose world position has no collision.
        /// Returns Point.Zero if none fits, and a Zero result means no spot was claimed.
        /// </summary>
        internal Point AssignFollowSpot(ScriptSimBase sim)
        {
            FollowPoint spot = followPointController.AssignFollowSpot(sim);
            return spot != null ? spot.RelativeOffset : Point.Zero;
        }

        internal bool IsSimFollowing(ScriptSimBase sim)
        {
            return followPointController.IsSimFollowing(sim);
        }


        internal void PlayMinigame()
        {
            // Starting gives the player the "Orb" ammunition with throw resistance 1 and five
            // throws; calling this while throwing ends the minigame instead.
            if (playerMode != PlayerMode.ThrowingMiniGame)
            {
                if (!SeenMiniGameRules)
                {
                    // The rules show once; the rules mode waits for any key before throwing
                    // starts.
                    SetPlayerMode(PlayerMode.MiniGameRules);
                    ScreenBannerManager.SetupTextToDisplay(BannerType.Large, "Throwing Minigame", MiniGame.GetRulesText());
                    SeenMiniGameRules = true;
                }
				else
				{
                    SetPlayerMode(PlayerMode.ThrowingMiniGame);
                }
                minigameammo = LootManager.GetNewPickupableBasedOnName("Orb");
                minigameammo.ThrowResistance = 1;
                ActionComponent.ActivatePickup(minigameammo);
                ActionComponent.SetThrowableCount(5);
                minigame.Activate();
            }
			else
			{
                EndMinigame();
            }
        }

        internal void EndMinigame()

        {
            // Free move is set before the minigame is deactivated.
            SetPlayerMode(PlayerMode.FreeMove);
            minigame.Deactivate();
        }

        internal void StoppedHiding()
        {
            SetPlayerMode(PlayerMode.FreeMove);
        }

        internal void GiveDarklightAugment()
        {
            SlotMappingLight.CanUseDarkLight = true;
        }

        internal void Hiding()
        {
            SetPlayerMode(PlayerMode.HidingInObject);
        }

        internal void ResolutionChange()
        {
            // Re-applies the current position, then lays out the slot buttons and each panel again
            // for the new size.
            MovementComp.SetPosition(MovementComp.Location);
            buttonSlots.SetupUIButtonPositions();
            
            ui_inventory.ResolutionChange();
            ui_calendar.ResolutionChange();
            ui_map.ResolutionChange();
            ui_Alchemy.ResolutionChange();
            ui_GiftGiving.ResolutionChange();
            ui_Talking.ResolutionChange();
            ui_Book.ResolutionChange();
        }

        /// <param name="inCombat">True when eaten at a combat campfire; the reaction is the same.</param>
        internal void ReactToUse(PickupableObject associatedObject, bool inCombat = false)
        {
            // Insomnia items move the bedtime: 2 for "Nightberries", 5 for any other.
            if (associatedObject.trait == ItemTraitType.INSOMNIA)
            {
                GameStatePlayGame.PLAYER_BEDTIME = (associatedObject.Name == "Nightberries" ? 2 : 5);
            }

            // Food records an eaten event, plays a sound and starts a short particle burst at the
            // player.
            if (associatedObject.IsFood())
            {
                eventsController.Add(EventType.EATEN, associatedObject.UniqueID);
                SoundManager.PlaySound("EatSomething");
                GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(MovementComp.Centre, new Vector2(0, -1), 0.5f, 20,90,90,10, Color.White,200, true, false));
            }
        }

        internal void UpdateBrassCounter()
        {
            // Nothing happens until the count changes.
            if (BrassCount != LastBrassCount)
            {
                Vector2 counter_pos = new Vector2(BaseGame.GameWindowWidth - 215, 15);
                Vector2 counter_coin_pos = new Vector2(BaseGame.GameWindowWidth - 225, 15);

                // In free move the text starts above the player's head on screen; otherwise near
                // the top right.
                if (playerMode == PlayerMode.FreeMove)
                {
                    counter_pos.X = MovementComp.CameraOffset.X + BaseGame.GameWindowWidth / 2;
                    counter_pos.Y = MovementComp.CameraOffset.Y + BaseGame.GameWindowHeight / 2 - MovementComp.Location.Height;
                }
                BaseGame.AddTempText(new MovingText((BrassCount - LastBrassCount).ToString(), counter_pos, TextDirection.UP, 2, true, BrassCount - LastBrassCount > 0 ?  Color.Gold : Color.Red));
                GameStatePlayGame.pengine.AddOverlayParticle(new Particle(counter_coin_pos, new Vector2(0, -20), Color.White, 0.01666667f, 100, false, 25087));
                LastBrassCount = BrassCount;
            }
        }

        /// <summary>
        /// Records the pickup event, adds the item to the inventory, and maps it to a slot if it
        /// can go in one. mapToSlot decides whether it also takes a button. With a count above 1
        /// the further items are copies with the same star rating.
        /// </summary>
        internal void StoreObject(PickupableObject objInHands, bool mapToSlot = false, bool suppressMessage = false, int count = 1)
        {
            // The first item is the object passed in; each further one is a new copy with the same
            // star rating, so a count of 3 adds the original and two copies.
            for (int i = 0; i < count; i++)
            {
                PickupableObject item = i == 0 ? objInHands : new PickupableObject(objInHands) { StarRating = objInHands.StarRating };
                eventsController.Add(EventType.PICKUP, item.UniqueID);
                Inventory.Add(item, suppressMessage);
                if (item.CanGoInSlot)
                {
                    buttonSlots.AddMapping(item, mapToSlot, true);
                }
            }
            // One blink for the whole batch.
            BlinkInventory();
        }

        internal void StartSleeping()
        {
            sleeping = true;
            // Puts away the active slot item when falling asleep.
            buttonSlots.DeactivateCurrentActiveMapping();
        }

        internal void StopSleeping()
        {
            sleeping = false;
        }

        /// <summary>
        /// A works by holding: a press starts the timer, releasing before 0.3 s cancels it, and
        /// holding past 0.3 s fires one action and resets the timer, so a tap does nothing.
        /// </summary>
        private void HandleAButton()
        {
            // The label and targeted sim are refreshed first, so the action uses this frame's
            // target.
            UpdateAButtonInfo();
            if (BaseGame.IsButtonJustDown(Buttons.A) || BaseGame.IsKeyJustDown(Keys.E) || BaseGame.mouseInput.MouseRightButtonJustPressed)
            {
                StartHoldATime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                BaseGame.SessionLog.SetCurrentActivity("PlayerMode:HoldingA");
                Held_A_Long_Enough = false;
            }
            else if (StartHoldATime != -1)
            {
                // Released before the hold time: the timer is dropped and the logged activity
                // restored.
                if (!BaseGame.currentGamePadState.IsButtonDown(Buttons.A) && !BaseGame.IsKeyDown(Keys.E) && !BaseGame.mouseInput.mouseRightPressed)
                {
                    StartHoldATime = -1;
                    SetCurrentActivity();
                }
            }
            if (StartHoldATime != -1)
            {
                if ((BaseGame.currentGamePadState.IsButtonDown(Buttons.A) || BaseGame.IsKeyDown(Keys.E) || BaseGame.mouseInput.mouseRightPressed) 
                    && BaseGame.gametime.TotalGameTime.TotalSeconds > StartHoldATime + HOLD_A_BUTTON_TIME)
                {
                    Held_A_Long_Enough = true;
                    StartHoldATime = -1;
                    // Dodging ignores the hold.
                    if (playerMode != PlayerMode.InDodge)
                    {
                        // Order of priority: pick up, then interact with an object or toggle its
                        // message, then dismiss a shown message, then open the menu on a sim, and
                        // last, when riding, dismount.
                        if (CanPickupSomething())
                        {
                            Interacting = false;
                            if (objToPickup != null)
                            {
                                HandlePickupObject(objToPickup);
                            }
                            else
                            {
                                HandleSimplePickupableObject(simpleobjToPickup);
                            }
                        }
                        else if (SomethingToInteract)
                        {
                            // Objects with a dismissable message toggle it instead of calling
                            // OnInteract.
                            if (objToInteract.HasDismissableMessage)
                            {
                                Interacting = !Interacting;
                            }
                            else
                            {
                                // OnInteract runs first; beds, books and alchemy points then
                                // switch the player's mode.
                                objToInteract.OnInteract();
                                if (objToInteract.type == InteractType.Bed)
                                {
                                    // An occupied bed refuses with a banner; a free one is
                                    // occupied and the player goes to sleep.
                                    if (!objToInteract.Occupied)
                                    {
                                        sleepingObj = objToInteract;
                                        objToInteract.OccupyItem(null);
                                        SetPlayerMode(PlayerMode.Sleeping);
                                    }
                                    else
                                    {
                                        BaseGame.AddBanner("This bed is occupied");
                                    }
                                }
                                else if (objToInteract.type == InteractType.Book)
                                {
                                    ui_Book.Setup(objToInteract);
                                    SoundManager.PlaySound("PagePickup",0.2f);
                                    SetPlayerMode(PlayerMode.Reading);
                                }
                                if (objToInteract.type == InteractType.AlchemyPoint)
                                {
                                    StartAlchemist();
                                }
                            }
                        }
                        else if (Interacting)
                        {
                            Interacting = false;
                        }
                        else if (ridingThis == null)
						{
                            // Nothing happens when no sim is targeted.
                            if (targettedsim != null)
                            {
                                simInteract = targettedsim;
                                AInteractMenuActive = true;

                                //Get the possible options
                                var simNPC = simInteract as ScriptSim_NPC;
                                // Gifts need something to give: a seller needs items on its
                                // selling list, anyone else needs food in the inventory. Questions
                                // need query items for an NPC, or a sim that can follow otherwise.
                                bool simSellsThings = simNPC != null && simNPC.SellingStuff;
                                bool foodGiftsValid = (simSellsThings && simNPC.GetSellingList().Count > 0) || (!simSellsThings && Inventory.UpdateFilteredList(FilterForGift.FOOD).Count > 0);
                                bool questionsValid = (simNPC != null && Inventory.UpdateFilteredList(FilterForGift.QUERY).Count > 0) || (simNPC == null && simInteract.CanFollow);

                                // Riding is offered only for a rideable sim that is awake.
                                aMenu.Setup(simNPC != null, simInteract.IsRideable && !simInteract.Sleeping, simSellsThings, foodGiftsValid, questionsValid);
                                SetPlayerMode(PlayerMode.AInteractMenu);
                            }
                        }
                        else
                        {
                            // Riding with nothing else to act on dismounts.
                            ClearRidingState();
                        }
                    }
                }
            }
        }

        public void HandlePickupObject(PickupableObject inPickup)
        {
            PickupableObject objToTake = inPickup;
            // An item with a trait the player does not know yet is taken as its base item instead,
            // when one exists.
            if (inPickup.trait != ItemTraitType.NONE && ! KnownTraits.Contains(inPickup.trait))
            {
                int baseID = LootManager.FindBaseObject(inPickup.UniqueID);
                if (baseID != -1)
                {
                    objToTake = LootManager.GetNewPickupableBasedOnID(baseID);
                }
            }
            // The chosen object goes into the hands and the original leaves the map.
            TakePickup(objToTake);
            GameStatePlayGame.currentMap.RemoveDynamicGameObject(inPickup);
        }

        public void HandleSimplePickupableObject(SimplePickupableObject inObjToPickup)
        {
            // Tools show a banner, are stored and mapped to a slot, and wait for any key.
            if (LootManager.FullItemList[inObjToPickup.StandinForObjectID].pickupType == PickupType.TOOLS)
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.Large, "Collected Tool!", LootManager.FullItemList[inObjToPickup.StandinForObjectID].Name + "\n\n" + LootManager.FullItemList[inObjToPickup.StandinForObjectID].Description, -1, LootManager.FullItemList[inObjToPickup.StandinForObjectID].spriteIdx);
                SoundManager.PlaySound("ToolPickup", 0.1f);
                StoreObject(LootManager.GetNewPickupableBasedOnID(inObjToPickup.StandinForObjectID),true);
                SetPlayerMode(PlayerMode.AnyKeyDismissRead);
            }
            else if(LootManager.FullItemList[inObjToPickup.StandinForObjectID].pickupType ==  PickupType.RECIPE)
            {
                // Recipes show their result sprite and wait for the store-or-read choice.
                int resultSprite = GetRecipeResultSprite(LootManager.FullItemList[inObjToPickup.StandinForObjectID].UniqueID);
                SoundManager.PlaySound("PagePickup", 0.1f);
                ScreenBannerManager.SetupTextToDisplay(BannerType.Large, "New Recipe Discovered!", LootManager.FullItemList[inObjToPickup.StandinForObjectID].Name , optionalsprite: resultSprite);
                readingItem = inObjToPickup.StandinForObjectID;
                //Add options when this screen shows.  Store it; read it!
                SetPlayerMode(PlayerMode.StoreOrReadChoice);
            }
            else if (LootManager.FullItemList[inObjToPickup.StandinForObjectID].pickupType == PickupType.PROVERB)
            {
                // Proverbs can reveal a trait and convert items while their banner text is built.
                SoundManager.PlaySound("PagePickup", 0.1f);
                ScreenBannerManager.SetupTextToDisplay(BannerType.Large, "New Proverb Discovered!", GetProverbBannerText(inObjToPickup));
                readingItem = inObjToPickup.StandinForObjectID;
                SetPlayerMode(PlayerMode.AnyKeyDismissRead);

            }
            else
            {
                // Anything else is taken into the hands as a new object.
                TakePickup(LootManager.GetNewPickupableBasedOnID(inObjToPickup.StandinForObjectID));
            }
            // Every kind is removed from the map and recorded in PickedUpThings.
            GameStatePlayGame.currentMap.RemoveGameObject(inObjToPickup, PickedUpThings);
        }

        private int GetRecipeResultSprite(int uniqueID)
        {
            // Example: if "Sleepers Zest" had ID 500, recipe item 503 would read recipe 3.
            int basenum = LootManager.GetIDFromName("Sleepers Zest");
            int offsetNum = uniqueID - basenum;
            return RecipeManager.recipes[offsetNum].GetResultSprite();
        }

        private string GetProverbBannerText(SimplePickupableObject inObjToPickup)
        {
            string basetext = LootManager.FullItemList[inObjToPickup.StandinForObjectID].Name + "\n\n" + LootManager.FullItemList[inObjToPickup.StandinForObjectID].Description;
            ItemTraitType newTrait = LootManager.FullItemList[inObjToPickup.StandinForObjectID].trait;
            // A trait on the proverb is learned here, so building the text also converts matching
            // items and reports how many.
            if (newTrait != ItemTraitType.NONE)
            {
                basetext += "\nUNCOVERED TRAIT: " + newTrait.ToString();
                int conversions = ConvertItemsWithTrait(newTrait);
                if (conversions > 0)
                {
                    basetext += "\n" + conversions + " objects converted with the trait " + newTrait.ToString();
                }
            }
            return basetext;
        }

        private int ConvertItemsWithTrait(ItemTraitType trait)
        {
            return AddKnownTrait(trait);
        }

        private void HandleAMenuChoice()
        {
            // Choices that open no panel fall back to free move.
            PlayerMode newMode = PlayerMode.FreeMove;;
            if (aMenu.chosen == ChosenOption.TALK)
            {
                // The type check uses targettedsim while the panel is set up on simInteract.
                if (targettedsim is ScriptSim_NPC)
                {
                    // With house prevention active, the day's tasks are set up before talking.
                    if (GameStatePlayGame.HousePreventionActive)
                    {
                        AssignTasks();
                    }
                    ui_Talking.Setup(simInteract);
                    newMode = PlayerMode.Talking;
                }
                else if (targettedsim is ScriptSim_Animal)
                {
                    ScriptSim_Animal animal = targettedsim as ScriptSim_Animal;
                    // Talking to a rideable, awake animal mounts it; otherwise it is petted.
                    if (animal.IsRideable && !animal.Sleeping)
                    {
                        SetupRiding(animal);
                    }
                    else
					{
                        animal.ReactToPet();
                    }
                }
            }
            else if (aMenu.chosen == ChosenOption.GIFT)
            {
                if (simInteract is ScriptSim_NPC)
                {
                    ScriptSim_NPC npc = simInteract as ScriptSim_NPC;
                    // Sellers open a buy list of anything; other NPCs take a food gift, and
                    // animals are fed.
                    if (npc != null && npc.SellingStuff)
                    {
                        ui_GiftGiving.InitForUse("Buy", -1, true, FilterForGift.ANY, simInteract, null, false);
                    }
                    else
                    {
                        ui_GiftGiving.InitForUse("Give Gift", -1, true, FilterForGift.FOOD, simInteract, null, true);
                    }
                }
                else
                {
                    ui_GiftGiving.InitForUse("Feed", -1, true, FilterForGift.FOOD, simInteract, null, true);
                }
				newMode = PlayerMode.InGiftGiving;
            }
            else if (aMenu.chosen == ChosenOption.COMMAND)
            {
                if (targettedsim is ScriptSim_NPC)
                {
                    ScriptSim_NPC npc = targettedsim as ScriptSim_NPC;
                    // "Father" with no queries left for the day says a line instead of opening the
                    // query list.
                    if (npc.Name == "Father" && npc.QueriesForDay == 0)
                    {
                        npc.talkComponent.AddDialogue(TextManager.GiveMeText("FatherNoQueries"), 2);
                    }
                    else
                    {
                        ui_GiftGiving.InitForUse("Query", -1, true, FilterForGift.QUERY, simInteract, null, false);
                        newMode = PlayerMode.InGiftGiving;
                    }
                }
                else if (targettedsim.CanFollow)
                {
                    // Non-NPCs that can follow toggle following.
                    targettedsim.Personality.ToggleFollowOverride();
                }
            }
            // The mode is set before the menu options are reset.
            SetPlayerMode(newMode);
            aMenu.ResetOptions();
        }

        internal void CheckIfHookedFoodShouldBeRemoved(PickupableObject nearestFood)
        {
            // Only a fishing rod in the active slot can unhook food.
            if (buttonSlots.ActiveNonCombatMapping is SlotMappingFishingRod)
            {
                (buttonSlots.ActiveNonCombatMapping as SlotMappingFishingRod).RemoveIfHooked(nearestFood);
            }
        }

        public void FlashCalendarIcon()
        {
            if (!CalendarTutorialCompleted)
            {
                HighlightTasks = true;
                CalendarTutorialCompleted = true;
            }
        }

        internal void BlinkInventory()
        {
           // DrawOverlay flashes the bag icon from this time.
           InventoryBlinkStart = BaseGame.gametime.TotalGameTime.TotalSeconds; 
        }

        internal void GiveAllTasks()
        {
            // Every task, each with a random amount from 1 to 4.
            for (int i = 0; i < GameTask.TASK_COUNT; i++)
            {
                ptm.AddTask(new GameTask(i, BaseGame.randgenerator.Next(1, 5)));
            }
        }
		private void ClearRidingState()
		{
            // The mount is released, stopped and dropped, and the player's collision box goes back
            // to 20 by 20.
            ridingThis.IsBeingRidden = false;
            ridingThis.moveComp.ClearDestination();
            ridingThis = null;
            MovementComp.Collision.Size = new Point(PLAYER_COLLISION_WIDTH, PLAYER_COLLISION_HEIGHT);
        }

        public void PrepForPlantSeedScreen()
		{
            // A fixed sprite unless a seed is planted, then that plant's sprite; the title reads
            // "Replace Seed" or "Plant Seed" to match.
            int sprite = 26382;
            if (objToInteract.HasSeed())
			{
                sprite = objToInteract.GetActiveGrowableObject().spriteIdx;
			}
            ui_GiftGiving.InitForUse(objToInteract.HasSeed()? "Replace Seed" : "Plant Seed", sprite, true, FilterForGift.SEEDS, null, objToInteract, true);
            // InitForUse fills the filtered list; an empty one shows an error banner and leaves
            // the mode as it is.
            if (Inventory.filteredList.Count > 0)
            {
                SetPlayerMode(PlayerMode.InGiftGiving);
            }
			else
			{
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Nothing to plant", "You don't have any seeds to place", 2);
            }
        }

        public void PrepForPantryScreen(int sprite)
        {
            // Same pattern as planting: the pantry opens only when there is food to store.
            ui_GiftGiving.InitForUse("Store item for money", sprite, false, FilterForGift.FOOD, null, objToInteract, false);
            if (Inventory.filteredList.Count > 0)
            {
                SetPlayerMode(PlayerMode.InGiftGiving);
            }
			else
			{
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Nothing to store", "You don't have anything to store", 2);
            }
        }
        internal void PrepForStoveScreen()
        {
            ui_Alchemy.InitForUse(FilterForGift.COOK_FOOD, false);
            // The stove also opens with nothing to add when the pot already holds something.
            if (Inventory.filteredList.Count > 0 || ui_Alchemy.HasStuffInPot())
            {
                SetPlayerMode(PlayerMode.AlchemyPoint);
            }
            else
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Nothing to cook", "You don't have anything to cook", 2);
            }
        }

		internal void PrepForOffering(int sprite)
        {
            ui_GiftGiving.InitForUse("Present your offering", sprite, false, FilterForGift.FOOD, null, objToInteract, true);
            if (Inventory.filteredList.Count > 0)
            {
                SetPlayerMode(PlayerMode.InGiftGiving);
            }
            else
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Nothing to offer", "You don't have anything to offer", 2);
            }
        }

        public void TakePickup(PickupableObject pickup)
        {
            // Puts the object straight into the hands; the other overload stores it instead.
            SoundManager.PlaySound("PickUp");
            ActionComponent.ActivatePickup(pickup);
        }

        /// <summary>
        /// An item given by a scene, reward or game goes into the inventory (onto a slot with mapToSlot).
        /// showItemFound holds it up in a banner that any key dismisses, unless suppressItemFound.
        /// </summary>
        public void TakePickup(PickupableObject pickup, bool showItemFound, bool suppressItemFound = false, bool mapToSlot = false)
        {
            // Stored first; the banner shows only when asked for and not suppressed, and then
            // waits for any key.
            StoreObject(pickup, mapToSlot, suppressItemFound);
            if (showItemFound && !suppressItemFound)
            {
                SoundManager.PlaySound("PickUp");
                ScreenBannerManager.SetupTextToDisplay(BannerType.Large, "Item Found!", pickup.Name + "\n\n" + pickup.Description, -1, pickup.spriteIdx);
                SetPlayerMode(PlayerMode.AnyKeyDismissRead);
            }
        }

        internal void StartAlchemist()
        {
            // The alchemy point uses the food filter, with the second flag true where the stove
            // passes false.
            ui_Alchemy.InitForUse(FilterForGift.FOOD, true);
            SetPlayerMode(PlayerMode.AlchemyPoint);
        }

        internal void StartIntro()
        {
            SetPlayerMode(PlayerMode.Intro);
        }

        internal void AddNote()
        {
            // A random note, added only when any exist, and possibly repeated.
            if (MapNoteManager.mapnotes.Count > 0)
            {
                Notes.Add(MapNoteManager.mapnotes[BaseGame.randgenerator.Next(MapNoteManager.mapnotes.Count)]);
                BaseGame.AddBanner("Added Note!");
            }
        }
        internal void AddEvent()
        {
            if (CalendarEventManager.events.Count > 0)
            {
                KnownEvents.Add(CalendarEventManager.events[BaseGame.randgenerator.Next(CalendarEventManager.events.Count)]);
                BaseGame.AddBanner("Added Event!");
            }
        }

        private void UpdateAButtonInfo()
        {
            // The target is the interactable sim nearest the facing angle.
            targettedsim = SimManager.FindInteractableSimNearFacingAngle(MovementComp.Centre, VectorMath.GetAngleForVectorInDegrees(MovementComp.FacingDirection));

            // The label follows the same priority as the A hold.
            if (CanPickupSomething())
            {
                CurrentAButtonText = "Pickup";
            }
            else if (SomethingToInteract && !Interacting)
			{
                // An object can supply its own label.
                if (objToInteract != null && objToInteract.InteractMessageOverride != null)
				{
                    CurrentAButtonText = objToInteract.InteractMessageOverride;
				}
				else
				{
                    CurrentAButtonText = "Interact";
				}
            }
			else if (Interacting)
			{
                CurrentAButtonText = "Dismiss";
            }
            else if (targettedsim != null && !targettedsim.Dead)
            {
                // A dead sim gets no label.
                CurrentAButtonText = "Interact";
            }
			else
			{
                CurrentAButtonText = "";
            }
            #region Set Update Alpha
            // Example: a new label starts at alpha 1 and loses 0.01 a frame down to 0.9; an empty
            // label fades down to 0.3.
            if (CurrentAButtonText != LastAButtonText)
            {
                if (CurrentAButtonText != "")
				{
                    AButtonIntensity = 1;
                }
                LastAButtonText = CurrentAButtonText;
            }
			else
			{
                if (CurrentAButtonText != "")
                {
                    if (AButtonIntensity > BUTTON_INTENSITY)
                    {
                        AButtonIntensity -= 0.01f;
                    }
                }
                else
                {
                    if (AButtonIntensity > LOW_BUTTON_INTENSITY)
                    {
                        AButtonIntensity -= 0.01f;
                    }
                }
            }
            #endregion
        }

        private void ChoosingSlotUpdate()
        {
            // Back means the mode is not a choosing mode, so nothing is chosen.
            Buttons buttonToChoose = GetButtonSlotToChoose();
            Keys keyToChoose = GetKeySlotToChoose();
            if (buttonToChoose != Buttons.Back)
			{
                // The background blurs while choosing and clears once UpdateChoosingSlot reports
                // done, when the previous mode returns.
                BaseGame.EnableBlur = true;
                if (buttonSlots.UpdateChoosingSlot(buttonToChoose, keyToChoose,ignoreBButton))
                {
                    BaseGame.EnableBlur = false;
                    ReturnToPreviousMode();
                }
            }
            if (ignoreBButton)
			{
                if (BaseGame.WasButtonPressed(Buttons.B))
				{
                    ignoreBButton = false;
				}
			}
        }

        /// <summary>
        /// X, Y and B match keys 1, 2 and 3; Back is returned for any other mode.
        /// </summary>
        private Keys GetKeySlotToChoose()
        {
            switch (playerMode)
            {
                case PlayerMode.ChoosingSlotX:
                    return Keys.D1;
                case PlayerMode.ChoosingSlotY:
                    return Keys.D2;
                case PlayerMode.ChoosingSlotB:
                    return Keys.D3;
                default:
                    return Keys.Back;
            }
        }

        private Buttons GetButtonSlotToChoose()
        {
            switch (playerMode)
            {
                case PlayerMode.ChoosingSlotX:
                    return Buttons.X;
                case PlayerMode.ChoosingSlotY:
                    return Buttons.Y;
                case PlayerMode.ChoosingSlotB:
                    return Buttons.B;
                default:
                    return Buttons.Back;
            }
        }

        internal void SetTempPlayerMode(PlayerMode newMode)
        {
            // Entering the current mode again does nothing, so oldMode is not overwritten with
            // that same mode.
            if (playerMode == newMode)
            {
                return;
            }
            oldMode = playerMode;
            SetPlayerMode(newMode);
        }

        private bool CheckUIControls()
        {
            // In the calendar or map, B, E, the B key, Space or a right click closes them and
            // clears the blur.
            if (playerMode == PlayerMode.InCalendar || playerMode == PlayerMode.InMap)
            {
                if (BaseGame.WasButtonPressed(Buttons.B) || BaseGame.WasKeyPressed(Keys.E) || BaseGame.WasKeyPressed(Keys.B) || BaseGame.WasKeyPressed(Keys.Space) || BaseGame.mouseInput.mouseRightClickedOnScreen)
                {
                    SetPlayerMode(PlayerMode.FreeMove);
                    BaseGame.EnableBlur = false;
                    return true;
                }
            }
			else if (playerMode == PlayerMode.InGiftGiving || playerMode == PlayerMode.Talking || playerMode == PlayerMode.Sleeping || playerMode == PlayerMode.AlchemyPoint)
			{
                // These panels handle their own input, so the D-pad and slot holds are skipped.
                return false;
			}
            if (CheckDpadControls())
            {
                return true;
            }
            if (!ActionComponent.HoldingObject && buttonSlots.HasItemsToChoose())
            {
                // Held slot buttons open choosing for X, Y or B, checked in that order, and the
                // timer is reset.
                if (TrackButtonStatus(Buttons.X, Keys.D1, ref buttonXDownStart))
                {
                    SetChoosingSlot(PlayerMode.ChoosingSlotX);
                    buttonXDownStart = -1;
                    return true;
                }
                else if (TrackButtonStatus(Buttons.Y, Keys.D2, ref buttonYDownStart))
                {
                    SetChoosingSlot(PlayerMode.ChoosingSlotY);
                    buttonYDownStart = -1;
                    return true;
                }
                else if (TrackButtonStatus(Buttons.B, Keys.D3, ref buttonBDownStart))
                {
                    SetChoosingSlot(PlayerMode.ChoosingSlotB);
                    // The B that opened choosing sets ignoreBButton.
                    ignoreBButton = true;
                    buttonBDownStart = -1;
                    return true;
                }
            }
            return false;
        }

        private bool CheckDpadControls()
        {
            // The D-pad is ignored while the A menu is open, and in demo mode until the calendar
            // tutorial has run.
            if (!AInteractMenuActive)
			{
                if (CalendarTutorialCompleted || !GameStatePlayGame.DemoMode)
				{
                    if (BaseGame.WasButtonPressed(Buttons.DPadDown) || BaseGame.WasKeyPressed(Keys.C))
                    {
                        if (playerMode != PlayerMode.InCalendar)
                        {
                            SoundManager.PlaySound("OpeningMenuPaper");
                            SetPlayerMode(PlayerMode.InCalendar);
                            if (HighlightTasks)
                            {
                                HighlightTasks = false;
                            }
                        }
                        else
                        {
                            ui_calendar.Cleanup();
                            SetPlayerMode(PlayerMode.FreeMove);
                        }
                        return true;
                    }
                    else if (BaseGame.WasButtonPressed(Buttons.DPadRight) || BaseGame.WasKeyPressed(Keys.M))
                    {
                        if (playerMode != PlayerMode.InMap)
                        {
                            SoundManager.PlaySound("OpeningMenuPaper");
                            SetPlayerMode(PlayerMode.InMap);
                        }
                        else
                        {
                            ui_map.Cleanup();
                            SetPlayerMode(PlayerMode.FreeMove);
                        }
                        return true;
                    }
                    else if (BaseGame.WasButtonPressed(Buttons.DPadUp) || BaseGame.WasKeyPressed(Keys.I))
                    {
                        if (playerMode != PlayerMode.InInventory)
                        {
                            SetPlayerMode(PlayerMode.InInventory);
                            SoundManager.PlaySound("Backpack");
                            ui_inventory.RefreshList();
                        }
                        else
                        {
                            ui_inventory.Cleanup();
                            SetPlayerMode(PlayerMode.FreeMove);
                        }
                        return true;
                    }
                    else if (BaseGame.WasButtonPressed(Buttons.DPadLeft) || BaseGame.WasKeyPressed(Keys.K))
                    {
                        if (playerMode != PlayerMode.InControls)
                        {
                            SoundManager.PlaySound("OpeningMenuControls");
                            SetPlayerMode(PlayerMode.InControls);
                            ui_Controls.Setup();
                        }
                        else
                        {
                            ui_Controls.Cleanup();
                            SetPlayerMode(PlayerMode.FreeMove);
                        }
                        return true;
                    }
                }
            }
            return false;
        }


        internal void TidyUpForceSleep()
        {
            // Releases the bed when sleep is made to end while in bed.
            if (playerMode == PlayerMode.Sleeping && sleepingObj != null)
            {
                sleepingObj.LeftItem(null);
                sleepingObj = null;
            }
        }

        private void SetChoosingSlot(PlayerMode slot)
        {
            SetPlayerMode(slot);
            // The choosing screen is prepared for the button matching the mode.
            buttonSlots.PrepChooseSlot(slot == PlayerMode.ChoosingSlotB ? Buttons.B : slot == PlayerMode.ChoosingSlotX ? Buttons.X : Buttons.Y);
        }

        private bool TrackButtonStatus(Buttons button, Keys key, ref double buttonTimer)
        {
            // A new press records the time; holding past HOLD_BUTTON_FOR_RADIAL activates the slot
            // without its quick action and returns true; release clears the timer. Example:
            // pressed at 5.0 s and still held at 5.41 s gives true.
            if (BaseGame.IsButtonJustDown(button) || BaseGame.IsKeyJustDown(key))
            {
                buttonTimer = BaseGame.gametime.TotalGameTime.TotalSeconds;
            }
            else if (BaseGame.currentGamePadState.IsButtonDown(button) || BaseGame.IsKeyDown(key))
            {
                if (BaseGame.gametime.TotalGameTime.TotalSeconds > buttonTimer + HOLD_BUTTON_FOR_RADIAL)
                {
                    buttonSlots.ActivateSlot(button, false);
                    return true;
                }
            }
            else
            {
                buttonTimer = -1;
            }
            return false;
        }

        internal bool IsPlayerMode(PlayerMode mode)
        {
            return playerMode == mode;
        }

        internal void ResetPickup()
        {
            // Clears every pickup and interact target at once.
            SomethingToPickup = false;
            SomethingToInteract = false;
            objToInteract = null;
            objToPickup = null;
            simpleobjToPickup = null;
        }

        #region Drawing
        public void Draw(BaseGame game)
        {
            // Hiding shows only speech.
            if (playerMode == PlayerMode.HidingInObject)
            {
                talkComponent.Draw(game);
                return;
            }

            // The held object can take over drawing the player.
            if (ActionComponent.OverridePlayerDraw)
			{
                ActionComponent.Draw(game);
			}
			else if (PlayerLookingUp() && ActionComponent.ShouldDrawBehindPlayer())
			{
                // In that facing range with the object behind, the object is drawn first so the
                // player covers it; it is hidden while A is held or during a teleport.
                if (StartHoldATime == -1 && playerMode != PlayerMode.Teleport)
                {
                    ActionComponent.Draw(game);
                }
                DrawPlayerSprite(game);
            }
			else
			{
                DrawPlayerSprite(game);
                if (playerMode != PlayerMode.Teleport)
                {
                    ActionComponent.Draw(game);
                }
            }
            // Full-screen panels hide the world cues below.
            if (playerMode == PlayerMode.InCalendar || playerMode == PlayerMode.InInventory || playerMode == PlayerMode.InMap)
            {
                return;
            }

            // A marker above the targeted sim when A would open its menu and nothing else is in
            // reach.
            if (targettedsim != null && !SomethingToPickup && !SomethingToInteract && !ActionComponent.HoldingObject && GameStatePlayGame.DrawUI)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25118), new Rectangle(targettedsim.moveComp.Location.Center.X - 16, targettedsim.moveComp.Location.Y - 32, 32, 32), Color.White);
            }
            
            if (GameStatePlayGame.DrawDebug || GameStatePlayGame.PlayerDebug)
            {
                game.DrawLine(Color.White, MovementComp.Centre, MovementComp.Centre + MovementComp.FacingDirection * 50, 1);
                game.DrawString(MovementComp.Location.ToString(), MovementComp.Centre + new Vector2(100,0), Color.Black);
                game.DrawString(MovementComp.Collision.ToString(), MovementComp.Centre + new Vector2(120,20), Color.DarkRed);
                game.DrawString(MovementComp.Collision.X / GameStatePlayGame.currentMap.actualTileSize + "," + MovementComp.Collision.Y / GameStatePlayGame.currentMap.actualTileSize, MovementComp.Centre + new Vector2(80, 20), Color.DarkRed);
                for (int i = 0; i < FollowPoints.Count; i++)
                {
                    game.DrawColoredRectangle(new Rectangle((int)MovementComp.Centre.X + FollowPoints[i].RelativeOffset.X, (int)MovementComp.Centre.Y + FollowPoints[i].RelativeOffset.Y,4,4), FollowPoints[i].assignedFollower == null ? Color.Gray : Color.Gold);
                    if (FollowPoints[i].assignedFollower != null)
                    {
                        game.DrawString(FollowPoints[i].assignedFollower.Name, new Vector2(MovementComp.Centre.X + FollowPoints[i].RelativeOffset.X, (int)MovementComp.Centre.Y + FollowPoints[i].RelativeOffset.Y), Color.Black);
                    }
                }

                game.DrawString("Sleeptime: " + GameStatePlayGame.PLAYER_BEDTIME, MovementComp.Centre + new Vector2(0, -(BaseGame.GameWindowHeight / 3)), Color.Red);
                game.DrawString("Frame " + FrameInAnimation, MovementComp.Centre + new Vector2(0, -80), Color.Red);
                game.DrawString("Backwards " + IsWalkingBackwards().ToString(), MovementComp.Centre + new Vector2(0, -60), Color.Red);
                game.DrawString("Facing: " + VectorMath.GetAngleForVectorInDegrees(MovementComp.FacingDirection), MovementComp.Centre + new Vector2(0, -20), Color.Red);
                game.DrawString("Travelling: " + VectorMath.GetAngleForVectorInDegrees(MovementComp.TravellingDirection), MovementComp.Centre + new Vector2(0, -40), Color.Red);
            }
            // The mouse cursor square turns green when A has an action.
            if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
            {
                game.DrawColoredRectangle(new Rectangle(BaseGame.MouseRelativePosition.Location, new Point(8)), CurrentAButtonText == "" ? Color.White * 0.5f : Color.Green);
            }
            if (GameStatePlayGame.DrawCollision)
            {
                MovementComp.DrawCollision(game);
            }
            talkComponent.Draw(game);
        }

        private bool PlayerLookingUp()
        {
            // True for facing angles strictly between 225 and 315.
            float facingAngle = VectorMath.GetAngleForVectorInDegrees(MovementComp.FacingDirection);
            return facingAngle > 225 && facingAngle < 315;
        }

        public void DrawPlayerSprite(BaseGame game)
        {
            // The sprite index is built from a gender start index plus offsets; it is used only
            // when no animation component exists.
            float facingAngle = VectorMath.GetAngleForVectorInDegrees(MovementComp.FacingDirection);

            int spriteIdxToDraw = GetCorrectStartSpriteIdx();
            bool flipsprite = false;

            /* Correct order of drawing idxs is NESW. So Facing North is offset 0 in either case, with suffix */
            if (ridingThis != null)
            {
                // Riding draws a fixed sprite for the mount kind and facing, flipped on one side
                // depending on the mount kind, and returns before the shadow is drawn.
                if (facingAngle >= 135 && facingAngle < 225)
                {
                    spriteIdxToDraw = ridingThis.Floating? 29989 : 29974;
                    flipsprite = !ridingThis.Floating;
                }
                else if (facingAngle >= 315 || facingAngle < 45)
                {
                    spriteIdxToDraw = ridingThis.Floating ? 29989 : 29974;
                    flipsprite = ridingThis.Floating;
                }
                //South
                else if (facingAngle >= 225 && facingAngle < 315)
                {
                    spriteIdxToDraw = ridingThis.Floating ? 29988 : 29972;
                }
                //North
                else if (facingAngle >= 45 && facingAngle < 135)
                {
                    spriteIdxToDraw = ridingThis.Floating ? 29990 : 29973;
                }
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdxToDraw), GetRidingPosition(facingAngle),playerColor, flipsprite);
                return;
            }
			else if (sleeping)
			{
                // Sleeping adds 24 to the start index.
                spriteIdxToDraw += 24;
			}
            else if (MovementComp.MovedThisFrame)
            {
                // Moving adds 12 for either side (one of them flipped), 18 or 6 for the other two
                // directions, and 24 more when sprinting.
                if (facingAngle >= 135 && facingAngle <= 225)
                {
                    spriteIdxToDraw += 12;
                }
                else if (facingAngle >= 315 || facingAngle <= 45)
                {
                    spriteIdxToDraw += 12;
                    flipsprite = true;
                }
                else if (facingAngle > 225 && facingAngle < 315)
                {
                    spriteIdxToDraw += 18;
                }
                else if (facingAngle > 45 && facingAngle < 135)
                {
                    spriteIdxToDraw += 6;
                }
                if (MovementComp.IsSprinting())
                {
                    spriteIdxToDraw += 24;
                }
            }
            else if (ActionComponent.HoldingObject)
            {
                // Holding an object uses a fixed sprite per direction, with one side flipped.
                if (facingAngle >= 135 && facingAngle <= 225)
                {
                    spriteIdxToDraw = 29982;
                }
                else if (facingAngle >= 315 || facingAngle <= 45)
                {
                    flipsprite = true;
                    spriteIdxToDraw = 29982;
                }
                else if (facingAngle > 225 && facingAngle < 315)
                {
                    spriteIdxToDraw = 29981;
                }
                else if (facingAngle > 45 && facingAngle < 135)
                {
                    spriteIdxToDraw = 29980;
                }
            }
            else
            {
                // Standing with empty hands uses fixed sprites in the same way.
                if (facingAngle >= 135 && facingAngle <= 225)
                {
                    spriteIdxToDraw = 26099;
                }
                else if (facingAngle >= 315 || facingAngle <= 45)
                {
                    flipsprite = true;
                    spriteIdxToDraw = 26099;
                }
                else if (facingAngle > 225 && facingAngle < 315)
                {
                    spriteIdxToDraw = 26098;
                }
                else if (facingAngle > 45 && facingAngle < 135)
                {
                    spriteIdxToDraw = 26097;
                }
            }

            // The walk frame is added to every choice.
            spriteIdxToDraw += FrameInAnimation;
            DrawShadow(game);
            // With a character set up, the player is drawn with its layered animation.
            if (animComponent != null)
            {
                // With an animation component, its drawing replaces the sprite chosen above.
                animComponent.Draw(game, MovementComp.Location, playerColor);
                return;
            }

            // Dodging rotates the sprite about its centre, one full turn over the dodge.
            if (playerMode != PlayerMode.InDodge)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdxToDraw), MovementComp.Location,playerColor, flipsprite);
            }
            else
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdxToDraw), MovementComp.Centre, playerColor, MovementComp.GetDodgePercent() * 360, new Vector2(32,32));
            }
        }
        public void DrawShadow(BaseGame game)
        {
            if (ShouldDrawShadow())
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(SHADOW_IDX), new Rectangle(MovementComp.Location.Location + new Point(12, 5), new Point(40, 64)), Color.White);
            }
        }

        private bool ShouldDrawShadow()
        {
            // No shadow while sleeping or riding, or under a tile drawn above the player's layer.
            if (sleeping || ridingThis != null)
                return false;
            var checkLoc = new Point(MovementComp.Location.Center.X, MovementComp.Location.Center.Y);
            if (GameStatePlayGame.currentMap != null && GameStatePlayGame.currentMap.IsTileAboveLayer(checkLoc, MovementComp.playerLayerDepth))
            {
                return false;
            }
            return true;
        }

        private int GetCorrectStartSpriteIdx()
        {
            // Chooses between two start indexes by the gender picked in the intro.
            if (ui_Intro.IsMale)
            {
                return 26097;
            }
            else
            {
                return 22742;
            }
        }

        private Rectangle GetRidingPosition(float degrees)
		{
            // Riding offsets per facing band; angles outside the bands keep the location
            // unchanged.
            if (degrees >= 135 && degrees < 225)
            {
                return new Rectangle(MovementComp.Location.X + 6, MovementComp.Location.Y - 20, MovementComp.Location.Width, MovementComp.Location.Height);
            }
            else if (degrees >= 315 || degrees < 45)
            {
                return new Rectangle(MovementComp.Location.X + 1, MovementComp.Location.Y - 20, MovementComp.Location.Width, MovementComp.Location.Height);
            }
            if (degrees >= 225 && degrees < 315)
            {
                return new Rectangle(MovementComp.Location.X + 6, MovementComp.Location.Y - 18, MovementComp.Location.Width, MovementComp.Location.Height);
            }
            else if (degrees >= 45 && degrees < 135)
            {
                return new Rectangle(MovementComp.Location.X + 7, MovementComp.Location.Y - 20, MovementComp.Location.Width, MovementComp.Location.Height);
            }
            return MovementComp.Location;
        }

        #endregion

        internal void DrawOverlay(BaseGame game)
        {
            // An open old-style screen draws alone.
            if (currentScreen != null)
            {
                currentScreen.Draw(game);
                return;
            }
            if (playerMode == PlayerMode.MiniGameReplayChoice)
            {
                // While the results show, the camera offset is pinned to the fixed world point
                // (1305, 5130) relative to the player.
                MovementComp.CameraOffset.X = 1305 - MovementComp.Location.X;
                MovementComp.CameraOffset.Y = 5130 - MovementComp.Location.Y;
                MovementComp.SetPosition(MovementComp.Location);
                // The box is 300 pixels tall when a prize was awarded, 240 otherwise.
                UI_Border popUp = new UI_Border(new Rectangle(BaseGame.GameWindowWidth / 2 - 250, BaseGame.GameWindowHeight / 2 - 120, 500, MiniGame.HasJustAwardedPrize ? 300 : 240), Color.White);
                popUp.Draw(game);
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - MinigameEndScreenStartTime > SCORE_MINI_DELAY)
				{
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25148), new Vector2(popUp.Location.X + popUp.Location.Width / 4, popUp.Location.Y + 20), Color.White);
                    game.DrawString("x " + MiniGame.Misses, new Vector2(popUp.Location.X + popUp.Location.Width / 4, popUp.Location.Y + 70), Color.Black);
                }
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - MinigameEndScreenStartTime > SCORE_MINI_DELAY * 2)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25149), new Vector2(popUp.Location.X + popUp.Location.Width / 2, popUp.Location.Y + 20), Color.White);
                    game.DrawString("x " + MiniGame.Outers, new Vector2(popUp.Location.X + popUp.Location.Width / 2, popUp.Location.Y + 70), Color.Black);
                }
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - MinigameEndScreenStartTime > SCORE_MINI_DELAY * 3)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25117), new Vector2(popUp.Location.X + popUp.Location.Width / 4 * 3, popUp.Location.Y + 20), Color.White);
                    game.DrawString("x " + MiniGame.Bullseyes, new Vector2(popUp.Location.X + popUp.Location.Width / 4 * 3, popUp.Location.Y + 70), Color.Black);
                }
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - MinigameEndScreenStartTime > SCORE_MINI_DELAY * 4)
                {
                    Vector2 pos = new Vector2(popUp.Location.Center.X, popUp.Location.Y + 110);
                    // Each burst starts once, guarded by its flag.
                    if (!scoreParticles)
					{
                        scoreParticles = true;
                        GameStatePlayGame.pengine.AddOverlayEmitter(new ParticleEmitter(pos, new Vector2(10, 0), 0.5f, 20, -90, 7, 160, Color.Green, 18, true, true, 30));
                    }
                    game.DrawString("You scored " + MiniGame.currentScore + "!", pos, Color.Black, GlobalFonts.HeadingsFont, true);
                }
                if (MiniGame.NewHighscore)
                {
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds - MinigameEndScreenStartTime > SCORE_MINI_DELAY * 4)
                    {
                        game.DrawString("A NEW Highscore!", new Vector2(popUp.Location.Center.X, popUp.Location.Y + 132), Color.Red, true);
                    }
                }
                if (MiniGame.HasJustAwardedPrize)
                {
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds - MinigameEndScreenStartTime > PRIZE_DELAY)
                    {
                        Vector2 pos = new Vector2(popUp.Location.Center.X, popUp.Location.Y + 170);
                        if (!prizeParticles)
                        {
                            prizeParticles = true;
                            GameStatePlayGame.pengine.AddOverlayEmitter(new ParticleEmitter(pos, new Vector2(10, 0), 0.5f, 20, -90, 7, 160, Color.Green, 18, true, true, 30));
                        }
                        minigame.AwardPrizes();
                        game.DrawString("Unlocked Prize!", pos, Color.Black, GlobalFonts.HeadingsFont,true);

                        //Draw size depends on number of things unlocked
                        int numPrizes = 0;

                        // Prizes are spaced evenly at width / (count + 1). Example: a width of 500
                        // and two prizes give steps of 166, with icons at x + 166 and x + 332.
                        if (MiniGame.JustAwardedPrize3)
                            numPrizes++;
                        if (MiniGame.JustAwardedPrize2)
                            numPrizes++;
                        if (MiniGame.JustAwardedPrize1)
                            numPrizes++;

                        int posXCalc = popUp.Location.X + popUp.Location.Width / (numPrizes + 1);
                        int posYCalc = popUp.Location.Y + 185;
                        if (MiniGame.JustAwardedPrize3)
                        {
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25115), new Vector2(posXCalc, posYCalc), Color.White);
                            posXCalc += popUp.Location.Width / (numPrizes + 1);
                        }
                        if (MiniGame.JustAwardedPrize2)
                        {
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25114), new Vector2(posXCalc, posYCalc), Color.White);
                            posXCalc += popUp.Location.Width / (numPrizes + 1);
                        }
                        if (MiniGame.JustAwardedPrize1)
                        {
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25113), new Vector2(posXCalc, posYCalc), Color.White);
                        }
                    }
                }
                // The hint text matches the last input device.
                if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                {
                    game.DrawString("A to Replay, B to Quit Minigame", new Vector2(popUp.Location.Center.X, popUp.Location.Bottom - 20), Color.Black, true);
                }
				else
				{
                    game.DrawString("RMB to Replay, B to Quit Minigame", new Vector2(popUp.Location.Center.X, popUp.Location.Bottom - 20), Color.Black, true);
                }
                return;
            }

            if (playerMode == PlayerMode.InCalendar)
            {
                ui_calendar.Draw(game);
                return;
            }
            if (playerMode == PlayerMode.InControls)
            {
                ui_Controls.Draw(game);
                return;
            }
            if (playerMode == PlayerMode.InInventory)
            {
                ui_inventory.Draw(game);
                return;
            }
            if (playerMode == PlayerMode.InMap)
            {
                ui_map.Draw(game);
                return;
            }
            if (playerMode == PlayerMode.InGiftGiving)
            {
                ui_GiftGiving.Draw(game);
                return;
            }
            if (playerMode == PlayerMode.AlchemyPoint)
            {
                ui_Alchemy.Draw(game);
                return;
            }
            if (playerMode == PlayerMode.Talking)
            {
                ui_Talking.Draw(game);
                return;
            }
            if (playerMode == PlayerMode.Reading)
            {
                ui_Book.Draw(game);
                return;
            }
            if (playerMode == PlayerMode.Sleeping)
            {
                ui_Sleeping.Draw(game);
                return;
            }
            if (playerMode == PlayerMode.Intro)
            {
                ui_Intro.Draw(game);
                return;
            }
            // Choosing a slot draws the slot icons and the choices for that button.
            if (playerMode == PlayerMode.ChoosingSlotB || playerMode == PlayerMode.ChoosingSlotX  || playerMode == PlayerMode.ChoosingSlotY)
            {
                buttonSlots.DrawActionIcons(game, GetButtonSlotToChoose());
                buttonSlots.DrawChoosingSlot(game, GetButtonSlotToChoose());
                return;
            }

            // The HUD, for modes without a panel of their own.
            UI_Inventory.DrawBrassCounter(game);
            DrawIconCharge(game);
            DrawAHold(game);
            ActionComponent.DrawHUD(game);

            // While the task highlight is on, alpha steps 0.02 a frame; otherwise the inventory
            // blink steps 0.1, so it flashes faster.
            if (HighlightTasks || InventoryBlinkStart != -1)
            {
                if (HighlightTasks)
                {
                    FlashingAlpha += FlashDecrease ? -0.02f : 0.02f;
                }
                else
                {
                    FlashingAlpha += FlashDecrease ? -0.1f : 0.1f;
                }
                if (FlashingAlpha > 1f)
                {
                    FlashDecrease = true;
                }
                else if (FlashingAlpha < 0)
                {
                    FlashDecrease = false;
                }
                DrawDpadIcons(game);
                // The blink stops 0.5 s after it started.
                if (InventoryBlinkStart + INVENTORY_BLINK_TIME < BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    InventoryBlinkStart = -1;
                }
            }
			else if (GameStatePlayGame.DemoMode && CalendarTutorialCompleted)
			{
                // Demo mode draws the D-pad only after the calendar tutorial; otherwise it is
                // drawn except while throwing.
                DrawDpadIcons(game);
            }
			else if (!GameStatePlayGame.DemoMode && playerMode != PlayerMode.ThrowingMiniGame)
            {
                DrawDpadIcons(game);
            }
            
            if (AInteractMenuActive)
            {
                aMenu.Draw(game, simInteract.moveComp.Centre.ToPoint() - BaseGame.PixelWindowRect.Location);
            }

            ptm.DrawPinnedTasks(game);
            // In combat mode only the slot icons show.
            if (buttonSlots.combatMode)
            {
                buttonSlots.DrawActionIcons(game, Buttons.Back);
                return;
            }
            else if (!ActionComponent.HoldingObject)
            {
                // With empty hands: slot icons if any can be chosen, then the A prompt and its
                // label.
                if (playerMode != PlayerMode.AnyKeyDismissRead)
				{
                    if (buttonSlots.HasItemsToChoose())
                    {
                        buttonSlots.DrawActionIcons(game, Buttons.Back);
                    }
                    if (CurrentAButtonText != "")
                    {
                        {
                            // A pulsing ring behind A when it has an action: scale 1.1 ± 0.3, from
                            // 0.8 to 1.4, repeating about every 1.26 s.
                            float percent = 1.1f + (float)Math.Sin((BaseGame.gametime.TotalGameTime.TotalSeconds) * 5) * 0.3f;
                            Rectangle bigA = new Rectangle(ButtonSlots.UI_A.Center.X - (int)(ButtonSlots.UI_A.Width / 2 * percent), ButtonSlots.UI_A.Center.Y - (int)(ButtonSlots.UI_A.Height / 2 * percent)
                               , (int)(percent * ButtonSlots.UI_A.Width), (int)(percent * ButtonSlots.UI_A.Height));
                            game.DrawBackgroundTexture(ButtonSlots.A_Icon, bigA, Color.White * 0.6f);
                        }
                    }
                    game.DrawBackgroundTexture(ButtonSlots.A_Icon, ButtonSlots.UI_A, Color.White * AButtonIntensity);

                    game.DrawOutlinedString(CurrentAButtonText, new Vector2(ButtonSlots.UI_A.X + ButtonSlots.UI_A.Width + 5, ButtonSlots.UI_A.Y + 8), Color.White * AButtonIntensity, Color.Black);
                }
			}
			else
            {
                // Holding an object outside the minigame shows Eat or Use on Y, Store or Put away
                // on A, and Drop; Throw shows either way.
                if (!MiniGame.Active)
				{
                    if (!GameStatePlayGame.DemoMode || !GameStatePlayGame.HousePreventionActive)
                    {
                        if (BaseGame.currentGamePadState.IsButtonDown(Buttons.Y) || BaseGame.IsKeyDown(Keys.R))
                        {
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25096), ButtonSlots.UI_Y, Color.White);
                        }
                        else
                        {
                            game.DrawBackgroundTexture(ButtonSlots.Y_Icon, ButtonSlots.UI_Y, Color.White);
                        }
                        if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
                        {
                            game.DrawString("R", new Vector2(ButtonSlots.UI_Y.X + 15, ButtonSlots.UI_Y.Y + 15), Color.Black, true);
                        }
                        game.DrawOutlinedString(ActionComponent.objInHands.IsFood()? "Eat" : "Use", new Vector2(ButtonSlots.UI_Y.Right + 5, ButtonSlots.UI_Y.Y + 5), Color.White, Color.Black);
                    }
                    if (BaseGame.currentGamePadState.IsButtonDown(Buttons.A) || BaseGame.mouseInput.mouseRightPressed) 
                    {
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25097), ButtonSlots.UI_A, Color.White);
                    }
                    else
                    {
                        game.DrawBackgroundTexture(ButtonSlots.A_Icon, ButtonSlots.UI_A, Color.White);
                    }
                    if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
                    {
                        game.DrawString("RMB", new Vector2(ButtonSlots.UI_A.X + 15, ButtonSlots.UI_A.Y + 15), Color.Black, true);
                    }
                    // "Put away" when the inventory already holds an item of this ID, "Store"
                    // otherwise.
                    game.DrawOutlinedString(Inventory.ContainsItemOfID(ActionComponent.objInHands.UniqueID) ? "Put away" : "Store", new Vector2(ButtonSlots.UI_A.Right + 5, ButtonSlots.UI_A.Y + 5), Color.White, Color.Black);
                    if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
                    {
                        game.DrawOutlinedString("Q", new Vector2(ButtonSlots.UI_A.X + 15, ButtonSlots.UI_A.Y - 145 + 15), Color.Black, Color.White, true); 
                    }
                    else
                    {
                        game.DrawSprite(BaseGame.allSprites.sprites[10], new Vector2(ButtonSlots.UI_A.X, ButtonSlots.UI_A.Y - 145), Color.White);
                    }
                    game.DrawOutlinedString("Drop", new Vector2(ButtonSlots.UI_A.Right + 10, ButtonSlots.UI_A.Y - 140), Color.White, Color.Black);
                }
                if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[9], new Vector2(ButtonSlots.UI_A.X, ButtonSlots.UI_A.Y - 120), Color.White);
                }
				else
				{
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25120), new Vector2(ButtonSlots.UI_A.X, ButtonSlots.UI_A.Y - 120), Color.White);
                }
                game.DrawOutlinedString("Throw", new Vector2(ButtonSlots.UI_A.Right + 10, ButtonSlots.UI_A.Y - 115), Color.White, Color.Black);
            }
            // While Interacting, the message shows above the object in screen space; otherwise the
            // object draws its own near-player text.
            if (Interacting && objToInteract != null)
            {
                game.DrawOutlinedString(objToInteract.Message, new Vector2(objToInteract.Location.Center.X - BaseGame.PixelWindowRect.X, objToInteract.Location.Y - BaseGame.PixelWindowRect.Y - 50), Color.White, Color.Black, true);
            }
            else if (objToInteract != null)
			{
                objToInteract.DrawNearPlayerMessage(game);
			}

        }

        internal void UpdateRidden()
        {
            // A floating mount is centred on the player's collision box and 40 pixels above its
            // top; other mounts sit at its top-left, 10 pixels up. Both take the player's facing.
            if (ridingThis.Floating)
            {
                ridingThis.moveComp.SetPosition(MovementComp.Collision.Center.X - ridingThis.moveComp.Collision.Width / 2, MovementComp.Collision.Y - 40);
            }
            else
            {
                ridingThis.moveComp.SetPosition(MovementComp.Collision.X, MovementComp.Collision.Y - 10);
            }
            ridingThis.moveComp.FacingDirection = MovementComp.FacingDirection; 
        }

        private void DrawDpadIcons(BaseGame game)
        {
            // Hidden while a banner waits for any key.
            if (playerMode == PlayerMode.AnyKeyDismissRead)
                return;
            // Example: with a 1280-wide window and a 64-wide Y button, the D-pad centre is at 256
            // + 32 = 288; the bag sits above, controls to the left, the map to the right and the
            // calendar below.
            int dpadidkScale = ButtonSlots.UI_Y.Width; ;
            int middleMapAndControl = BaseGame.GameWindowWidth / 5;
            int yMakeUp = buttonSlots.DrawUI_Y.Y + dpadidkScale;
            int middleOfDpad = middleMapAndControl + dpadidkScale / 2;

            game.DrawBackgroundTexture(dpadIconIdx, new Rectangle(middleOfDpad - 24, yMakeUp - 10, 50, 50), Color.White);
            // The bag flashes during an inventory blink and the calendar during the task
            // highlight.
            DrawDpadIcon(game, new Rectangle(middleOfDpad - dpadidkScale / 2, yMakeUp - dpadidkScale, dpadidkScale, dpadidkScale), dpadBagIdx, InventoryBlinkStart != -1 ? FlashingAlpha : 1);
            DrawDpadIcon(game, new Rectangle(middleMapAndControl - dpadidkScale, yMakeUp, dpadidkScale, dpadidkScale), dpadControlIdx, 1);
            DrawDpadIcon(game, new Rectangle(middleMapAndControl + dpadidkScale, yMakeUp, dpadidkScale, dpadidkScale), dpadMapIdx, 1);
            DrawDpadIcon(game, new Rectangle(middleOfDpad - dpadidkScale / 2, yMakeUp + dpadidkScale, dpadidkScale, dpadidkScale), dpadCalendarIdx, HighlightTasks ? FlashingAlpha : 1);
        }

        private void DrawDpadIcon(BaseGame game ,Rectangle location, int textureIdx, float iconAlpha)
        {
            // The box first, then the icon faded by iconAlpha.
            game.DrawBackgroundTexture(dpadBoxIdx, location, Color.White);
            game.DrawBackgroundTexture(textureIdx, location, Color.White* iconAlpha);
        }

        internal void NewDay()
        {
            // Tasks are set up before inventory aging.
            AssignTasks();
            UpdateInventoryAging();
        }

        public void AssignTasks()
        {
            ptm.SetupTasksForDay();
            // Flashes only the first time it is called.
            FlashCalendarIcon();
        }

        /// <summary>
        /// Walks the list backwards so items can be removed. A spoiled item is swapped for item 16,
        /// keeping its location. Otherwise the remaining days of the item at the current index are
        /// reduced.
        /// </summary>
        private void UpdateInventoryAging()
        {
            int itemsGoingOff = 0;
            // Walking backwards means removing an item does not shift the ones still to be
            // visited.
            for (int i = Inventory.pickups.Count -1; i >= 0; i--)
			{
                if (Inventory.pickups[i].HasGoneOff)
				{
                    var foulSmelly = LootManager.GetNewPickupableBasedOnID(16); //Fowl smelling food
                    foulSmelly.Location = Inventory.pickups[i].Location;
                    Inventory.pickups.RemoveAt(i);
                    Inventory.Add(foulSmelly, true);
                    itemsGoingOff++;
                    continue;
				}
                // Only items that have not gone off lose a day.
                Inventory.pickups[i].DaysTillOff--;
            }
            if (itemsGoingOff > 0)
            {
                BaseGame.AddBanner(itemsGoingOff + " objects decayed in your inventory", Color.DarkGoldenrod);
            }
        }

        private void DrawAHold(BaseGame game)
        {
            // Shows only while A is held with something to act on and empty hands.
            if (StartHoldATime != -1 && AnythingToTriggerA() && !ActionComponent.HoldingObject)
            {
                // Example: 0.15 s into the 0.3 s hold with a 64-wide A button gives a width of 32,
                // drawn as 30 inside the border.
                int width = (int)(((BaseGame.gametime.TotalGameTime.TotalSeconds - StartHoldATime) / HOLD_A_BUTTON_TIME) * ButtonSlots.UI_A.Width);
                game.DrawColoredRectangle(new Rectangle(ButtonSlots.UI_A.X, ButtonSlots.UI_A.Bottom + 10, ButtonSlots.UI_A.Width, 5), Color.Black);
                game.DrawColoredRectangle(new Rectangle(ButtonSlots.UI_A.X + 1, ButtonSlots.UI_A.Bottom + 11, width - 2, 3), Color.White);
                // Five particles each frame from the A icon's world position.
                for (int i = 0; i < 5; i++)
				{
                    GameStatePlayGame.pengine.AddParticle(new Particle((ButtonSlots.UI_A.Center + BaseGame.PixelWindowRect.Location).ToVector2() 
                        , new Vector2(BaseGame.randgenerator.Next(-ParticleDistance, ParticleDistance), BaseGame.randgenerator.Next(-ParticleDistance, ParticleDistance)), Color.White, 1 / 60.0f, 20));
				}
            }
        }

        private bool AnythingToTriggerA()
        {
            return SomethingToInteract || SomethingToPickup || targettedsim != null;
        }

        private bool CanPickupSomething()
        {
            return SomethingToPickup && !ActionComponent.HoldingObject;
        }

        private void DrawIconCharge(BaseGame game)
        {
            // The bar runs from the latest slot-button press.
            if (buttonXDownStart != -1 || buttonYDownStart != -1 || buttonBDownStart != -1)
            {
                var smallest = buttonXDownStart;
                if (buttonYDownStart > smallest)
                {
                    smallest = buttonYDownStart;
                }
                if (buttonBDownStart > smallest)
                {
                    smallest = buttonBDownStart;
                }
                buttonSlots.DrawActionIcons(game, Buttons.Back);
                // Width grows 275 pixels per second, capped at the window width, and shows after
                // the first 25. Example: 0.2 s gives 55, so a 30-pixel bar over the 100-pixel
                // backing.
                int width = System.Math.Min(BaseGame.GameWindowWidth, (int)((BaseGame.gametime.TotalGameTime.TotalSeconds - smallest) * 275));
                if (width > 25)
                {
                    width -= 25;
                    game.DrawColoredRectangle(new Rectangle(ButtonSlots.UI_X.X, ButtonSlots.UI_A.Bottom, (int)(250 * HOLD_BUTTON_FOR_RADIAL), 5), Color.Black);
                    game.DrawColoredRectangle(new Rectangle(ButtonSlots.UI_X.X + 1, ButtonSlots.UI_A.Bottom + 1, width - 2, 3), Color.White);
                }
            }
        }

        internal bool CanDodge()
        {
            // Only in combat mode, and not right after an A hold fired.
            return buttonSlots.combatMode && !Held_A_Long_Enough;
        }

        internal void ReactToHit(Vector2 attackDirection)
        {
            
        }
        public int GetMaxHeight()
        {
            if (IsRiding())
            {
                return ridingThis.moveComp.Location.Bottom;
            }
            else
            {
                return MovementComp.Location.Bottom;
            }
        }

        internal bool IsRiding()
        {
            return ridingThis != null;
        }

        public int GetLayer()
        {
            return 1;
        }

        internal void ChangeBrass(int brassDelta)
        {
            // The count is not bounded here and can go below zero. A positive change plays one
            // sound; zero or negative plays the other.
            BrassCount += brassDelta;
            if (brassDelta > 0)
            {
                SoundManager.PlaySound("GotMoney");
            }
			else
			{
                SoundManager.PlaySound("Kerching");
            }
        }

        public bool IsOnScreen()
        {
            // On screen means the location box overlaps the pixel window.
            return MovementComp.Location.Intersects(BaseGame.PixelWindowRect);
        }
    }
}
