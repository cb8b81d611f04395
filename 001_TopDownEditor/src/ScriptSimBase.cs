/*
 * Holds the shared state and per-frame behaviour of the sims, plus SimHome, which finds the
 * permanent sims living in one home and lays them out beside its position. CreateSim builds an
 * animal, creature or NPC from a '|'-separated line, and Init wires up the movement, talk,
 * opinion, personality, orders, state machine and animation components. Each frame, Update runs
 * the hit, shrink, floating and AI steps in that order. Script or personality drive BrainOrders,
 * and the movement component heads for Destination. Draw, DrawUI and DrawSummaryInfo then render
 * the sim and its overhead UI. Eating, hits and item traits change fullness and health and start
 * timed effects such as floating and shrinking, which Update later winds down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    /// <summary>
    /// A home that sims join by setting AssociatedHome to its UID; its sims are found by scanning
    /// SimManager.PermanentSims, not stored here.
    /// </summary>
    public class SimHome
    {
        public int HomeLevel = -1;
        public Point Position;
        public int UID;
        public string Name;
        public bool HasMonument;
        public bool FoundMonument;
        public bool HasSecretBox;

        public SimHome()
        {
            // A new home belongs to whatever map is current when it is made, replacing the -1
            // default, and sits at (200,200) until moved.
            HomeLevel = GameStatePlayGame.GetCurrentMapID();
            Position = new Point(200, 200);
        }

        /// <summary>
        /// The "HomeName_UID" text, or Name while that text is missing.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string text = TextManager.GiveMeText("HomeName_" + UID, false);
                return text != "" ? text : Name;
            }
        }

        internal List<ScriptSimBase> GetSims()
        {
            return SimManager.PermanentSims.FindAll(sim => sim.AssociatedHome == UID);
        }

        internal string GetSimsForHome()
        {
            // The names are joined with ", "; the result is empty when the home has no sims.
            return string.Join(", ", GetSims().Select(sim => sim.Name));
        }

        /// <summary>
        /// Sims of one home stand side by side, 40 pixels apart, from the home position.
        /// </summary>
        internal Point GetSimPosition(int simID)
        {
            // index is the sim's place among this home's sims in PermanentSims order, so the third
            // sim gets index 2 and stands 80 pixels right of Position. A sim that is not found
            // gets -1, which is clamped to 0, so it stands on Position itself.
            int index = GetSims().FindIndex(sim => sim.UniqueID == simID);
            return Position + new Point(Math.Max(0, index) * 40, 0);
        }
    }


    /// <summary>
    /// Base for animals, creatures and NPCs. Most fields are public and are set directly by
    /// managers, orders and the editor. Init, run through the three-argument constructor, must run
    /// before Update or Draw, because both use the components it creates.
    /// </summary>
    public abstract class ScriptSimBase : IDraw, ISpatialHashObject, TopDownEditor.NewUI.Screens.IBubbleHelp
    {
        private static double FLOAT_DURATION = 4.0;
        /// <summary>
        /// Once the float height first climbs to MAX_FLOAT, it wanders inside this pixel band; see
        /// Update.
        /// </summary>
        private static int MIN_FLOAT = 57;
        private static int MAX_FLOAT= 60;

        public bool Active = true;

        public PlayerOpinion Opinion;
        public SimPersonality Personality;
        public SimOrders BrainOrders;
        public SimHome Home;

        public Color ColorCoding = Color.White;
        public Point Destination;
        public String Name = "";
        public Point StartPosition;
        public String Script;
        public PickupType FavouredFoodType = PickupType.FRUIT_VEG;
        public SlotMappingRanged RangedWeapon;
        public SlotMappingMelee MeleeWeapon;
        public SpillType FavouredSpillType;

        public Point ShadowOffset = new Point(0, 5);
        public Point ShadowSize = new Point(64);
        public bool ShowShadow = true;
        public bool ShowShadowAsleep = true;

        public string SummaryInfo = "";

        /// <summary>
        /// Frames left of the Tourettes effect; Update takes one off each frame.
        /// </summary>
        protected int TourettesCount;
        /// <summary>
        /// Frames left shrunk. Meanwhile originalsize holds the full size, and it is Point.Zero
        /// whenever the sim is not shrunk.
        /// </summary>
        private int ShrunkCount;
        private Point originalsize;

        /// <summary>
        /// Rises by 5 or 10 for each meal and drops by 1 every FULLNESS_COUNTER AI frames, never
        /// below FULLNESS_MINIMUM; at or below that minimum the sim is Hungry.
        /// </summary>
        public int FullnessLevel;
        public int FullnessCounter = FULLNESS_COUNTER;
        public int thirsty;

        public bool Sleeping;
        public bool Working;
        public bool Eating;
        public bool Pooping;

        public bool DrawOverride = false;
        /// <summary>
        /// Frames left of the white hit flash; ReactToHit sets it to 3, and Update counts it down
        /// even after death.
        /// </summary>
        public int FramesToShowHit = 0;

        public int Health = 3;
        public bool IsKillable = true;
        public bool CanFollow = true;
        public bool CanInteract = true;
        internal bool CanHitReact = true;
        protected bool CanFloat = true;
        public bool Dead = false;
        protected bool Ill = false;
        public bool Dehydrated = false;
        protected internal bool floating;
        /// <summary>
        /// Pixels the sim is raised while floating; Update derives the raised FloatingPosition
        /// rectangle from it.
        /// </summary>
        private int FloatingHeight;
        public Rectangle FloatingPosition;
        /// <summary>
        /// Game time in seconds when floating began; the float ends TIME_FLOATING seconds later.
        /// </summary>
        private double FloatingStart = -1;
        private bool floatUp = true;
        /// <summary>
        /// Speed stored while player targeting holds the sim still; -1 means nothing is stored.
        /// </summary>
        internal float NormalSpeed = -1;

        public int Fatness;
        public int Gathered;

        private List<PickupableObject> giftedThings = new List<PickupableObject>();

        public AnimationState PermanentOverrideAnimState
        {
            get { return AnimComp.PermanentOverrideAnimState; }
            set { AnimComp.PermanentOverrideAnimState = value; }
        }

        /// <summary>
        /// Setting a state the character lacks, or MAX, clears the override.
        /// </summary>
        public AnimationState TemporaryOverrideAnimState
        {
            get { return AnimComp.TemporaryOverrideAnimState; }
            set { if (value == AnimationState.MAX || !AnimComp.TrySettingTempState(value, false)) AnimComp.ClearTempAnimState(); }
        }

        public MovementComponent moveComp;
        protected String InteractText = "";
        public Component_Talk talkComponent;
        public int layer = 1;
        public bool IsRideable;
        public bool IsBeingRidden { get; internal set; }
        private int sleepcount;
        private int sleepspeed = SLEEP_SPEED;
        internal BottleContent AttractedToBottleContent;
        protected bool FlipSpriteRight = true;
        private ParticleEmitter sleepEmitter;

        protected CharacterInfo animInfo;
        private ActiveAnimation activeAnim;
        private AnimationState stateToUse;

        internal const int SHADOW_IDX = 27973;

        private const int SLEEP_SHADOW_IDX = 27974;

        /// <summary>
        /// Leaves every component null, so a subclass that uses this constructor must call Init
        /// before the sim is updated or drawn.
        /// </summary>
        public ScriptSimBase()
        {
            
        }

        public ScriptSimBase(int x, int y, CharacterInfo animInfo)
        {
            Init(x, y, animInfo);
        }

        protected virtual void Init(int x, int y, CharacterInfo inAnimInfo)
        {
            animInfo = inAnimInfo;
            AttractedToBottleContent = BottleContent.MAX;
            moveComp = new MovementComponent(x, y, 32, 32, 26, 26, null);
            // Destination starts at the collision's top left, the point HasReachedDestination
            // compares against, so a new sim has already arrived and stays put.
            Destination.X = moveComp.Collision.X;
            Destination.Y = moveComp.Collision.Y;
            talkComponent = new Component_Talk(this);
            Opinion = new PlayerOpinion();
            Personality = new SimPersonality();
            Personality.Init(this);
            BrainOrders = new SimOrders(moveComp.Location.X,
                moveComp.Location.Y, this);
            Home = new SimHome();

            Script = "None";

            activeAnim = new ActiveAnimation(animInfo.TryGettingState(AnimationState.DOWN_IDLE));
            // Must come last, because it sets the owners of the Opinion and moveComp created
            // above.
            InitComponents(inAnimInfo);
        }

        internal abstract bool IsType(string simType);

        public int GetAddress()
        {
            return -2; //-2 for sims  
        }

        public bool Floating
        {
            get { return floating; }
        }

        internal virtual string GetSuitableDialogue()
        {
            return "Give me some Bass";
        }

        internal string GetSoldDialogue(string name)
        {
            return TextManager.GiveMeText("TraderSoldItem", true);
        }

        internal string GetInteractDialogue()
        {
            return InteractText;
        }

        internal void SetText()
        {
            InteractText = TextManager.GiveMeText(GetContextID(), true);
        }

        protected virtual string GetContextID()
        {
            return "NOTVALID";
        }

        internal virtual SpriteFont GetFont()
        {
            return GlobalFonts.LooseFont;
        }

        internal virtual bool CanPutInBottle(bool Enclosed)
        {
            return false;
        }

        internal string CommonInternalSavedInfo()
        {
            // The start position and the script are joined by '|', in the same order as fields 1
            // and 2 of a CreateSim line.
            return StartPosition.X + "," + StartPosition.Y + "|" + Script;
        }

        internal virtual void GiveItem(PickupableObject pickupableGameObject)
        {
            giftedThings.Add(pickupableGameObject);
        }

        internal void GiveIllness()
        {
            Ill = true;
        }

        internal bool MetConditionsForAttacking()
        {
            // Needs a weapon of either kind and the player within 500 pixels; line of sight is not
            // checked.
            return (MeleeWeapon != null || RangedWeapon != null) && IsPlayerVisible(500);
        }

        internal virtual List<PickupableObject> GetSellingList()
        {
            return null;
        }

        internal virtual bool CanQuery(string name)
        {
            return false;
        }
        internal virtual void QueryItem(string name)
        {

        }

        internal virtual bool CanShowHint(string name)
        {
            return false;
        }

        /// <summary>
        /// Each branch that returns skips everything after it. While dead, while being talked to or
        /// while floating, the sim gets no AI, movement, talk or hunger update.
        /// </summary>
        public virtual void Update()
        {
            // A dead sim only finishes off its hit flash.
            if (Dead)
            {
                if (FramesToShowHit > 0)
                    FramesToShowHit--;
                return;
            }

            // While the player is choosing or running an interaction with this sim, it only turns
            // to face the player and animates.
            if (GameStatePlayGame.player.TargetedSim == this && GameStatePlayGame.player.ChoosingOrInInteractOption)
            {
                moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);
                AnimComp.Update(this);
                return;
            }
            else if (GameStatePlayGame.player.TargetedSim == this && StopByPlayerTarget && NormalSpeed == -1)
            {
                // Targeted and set to stop: the speed is stored once and then zeroed. The stored
                // value doubles as the flag, so later targeted frames do not overwrite it with 0.
                NormalSpeed = moveComp.NormalSpeed;
                moveComp.NormalSpeed = 0;
            }
            else if (GameStatePlayGame.player.TargetedSim != this && NormalSpeed != -1)
            {
                // No longer targeted: the stored speed goes back and the flag returns to -1, as in
                // ResetNormalSpeed.
                moveComp.NormalSpeed = NormalSpeed;
                NormalSpeed = -1;
            }

            if (TourettesCount > 0)
                TourettesCount--;

            if (ShrunkCount > 0)
            {
                // On the first shrunk frame the full size is remembered and the sim drops to a
                // quarter of it; for example, 64x64 becomes 16x16, with the int casts rounding
                // down.
                if (originalsize == Point.Zero)
                {
                    originalsize = moveComp.Location.Size;
                    moveComp.Location.Size = new Point((int)(originalsize.X*0.25f), (int)(originalsize.Y * 0.25f));
                }

                ShrunkCount--;
                // On the last frame of the effect the size is restored and originalsize cleared,
                // so the next shrink starts afresh.
                if (ShrunkCount == 0)
                {
                    moveComp.Location.Size = originalsize;
                    originalsize = Point.Zero;
                }
            }
            Opinion.Update();

            if (floating)
            {
                // The height climbs from 0 by 1 on about a quarter of frames (Next(8) < 2) until
                // it reaches MAX_FLOAT, 60. That frame knocks it to 59, and it then sinks by 1 on
                // about a fifth of frames (Next(10) < 2) until it falls below MIN_FLOAT, 57, when
                // it climbs again. The sim therefore bobs between 56 and 60 pixels up.
                if (FloatingHeight < MAX_FLOAT)
                {
                    if (floatUp)
                        FloatingHeight += (BaseGame.randgenerator.Next(8) < 2 ? 1 : 0);
                    else
                        FloatingHeight -= (BaseGame.randgenerator.Next(10) < 2 ? 1 : 0);


                    if (FloatingHeight < MIN_FLOAT)
                        floatUp = true;
                }
                else
                {
                    floatUp = false;
                    FloatingHeight--;
                }
                // The raised rectangle keeps the sim's size and is only shifted up by
                // FloatingHeight.
                FloatingPosition.X = moveComp.Location.X;
                FloatingPosition.Y = moveComp.Location.Y - FloatingHeight;

                FloatingPosition.Width = moveComp.Location.Width;
                FloatingPosition.Height = moveComp.Location.Height;

                // Floating ends TIME_FLOATING (60) seconds after FloatingStart. The height is not
                // reset here, so a later float starts from where this one stopped.
                if (BaseGame.gametime.TotalGameTime.TotalSeconds > FloatingStart + TIME_FLOATING)
                {
                    floating = false;
                }

                AnimComp.Update(this);
                return;
            }

            // A ridden sim skips its own brain, movement, talk and hunger; only its animation and
            // hit flash update.
            if (!IsBeingRidden)
            {
                // With no script, the personality chooses behaviour; otherwise the subclass's
                // UpdateScript does. The orders run either way.
                if (Script == "None")
                {
                    Personality.Update();
                }
                else
                {
                    UpdateScript();
                }
                BrainOrders.Update();
                moveComp.Update();

                moveComp.ProcessMoveTowardsDestination(Destination);
                talkComponent.Update();
                UpdateFullness();
            }

            AnimComp.Update(this);

            if (FramesToShowHit > 0)
                FramesToShowHit--;
        }

        /// <summary>
        /// Only an UP facing picks the left bark, and every other facing picks the right one.
        /// Setting the override clears it instead when the character lacks that state.
        /// </summary>
        public void PlayBarkAnim()
        {
            StickDirection dir = BaseGame.GetDirectionFromVector(moveComp.FacingDirection);

            if(dir == StickDirection.UP)
            {
                TemporaryOverrideAnimState = AnimationState.LEFT_BARK;
                return;
            }

           TemporaryOverrideAnimState = AnimationState.RIGHT_BARK;                
            
        }

        /// <summary>
        /// Chooses the animation state with rising precedence: facing and whether the sim moved
        /// this frame, then sleep, then inflate while floating, then the permanent override, then
        /// the temporary one. Run states are used only while ridden and sprinting; otherwise a
        /// moving sim walks. Only inflate and a temporary override play once without looping. The
        /// temporary override is cleared when that single play finishes, so the next call falls
        /// back to the states below it.
        /// </summary>
        private void DetermineActiveAnim()
        {
            StickDirection lastMovementDirection = BaseGame.GetDirectionFromVector(moveComp.FacingDirection);
            bool loopAnimation = true;

            stateToUse = AnimationState.DOWN_IDLE;

            if (lastMovementDirection == StickDirection.UP)
                stateToUse = moveComp.MovedThisFrame ? (IsBeingRidden && moveComp.IsSprinting() ? AnimationState.LEFT_RUN : AnimationState.LEFT_WALK) : AnimationState.LEFT_IDLE;
            else if (lastMovementDirection == StickDirection.RIGHT)
                stateToUse = moveComp.MovedThisFrame ? (IsBeingRidden && moveComp.IsSprinting() ? AnimationState.RIGHT_RUN : AnimationState.RIGHT_WALK) : AnimationState.RIGHT_IDLE;
            else if (lastMovementDirection == StickDirection.DOWN)
                stateToUse = moveComp.MovedThisFrame ? (IsBeingRidden && moveComp.IsSprinting() ? AnimationState.UP_RUN : AnimationState.UP_WALK) : AnimationState.UP_IDLE;
            else if (lastMovementDirection == StickDirection.LEFT)
                stateToUse = moveComp.MovedThisFrame ? (IsBeingRidden && moveComp.IsSprinting() ? AnimationState.DOWN_RUN : AnimationState.DOWN_WALK) : AnimationState.DOWN_IDLE;


            // Sleep and inflate apply only when the character has them; a missing state leaves the
            // facing state in place.
            if (Sleeping && animInfo.animationStates.ContainsKey(AnimationState.SLEEP))
                stateToUse = AnimationState.SLEEP;

            if (floating && animInfo.animationStates.ContainsKey(AnimationState.INFLATE))
            {
                stateToUse = AnimationState.INFLATE;
                loopAnimation = false;
            }

            if(PermanentOverrideAnimState != AnimationState.MAX)
            {
                this.stateToUse = PermanentOverrideAnimState;
            }

            if(TemporaryOverrideAnimState != AnimationState.MAX)
            {
                if (animInfo.HasState(TemporaryOverrideAnimState))
                {
                    this.stateToUse = TemporaryOverrideAnimState;
                    loopAnimation = false;
                }
                else
                {
                    // A temporary state the character lacks is cleared rather than played.
                    TemporaryOverrideAnimState = AnimationState.MAX;
                }
            }

            activeAnim.SetState(animInfo.TryGettingState(this.stateToUse), loopAnimation);

            if(TemporaryOverrideAnimState != AnimationState.MAX && activeAnim.Finished)
            {
                TemporaryOverrideAnimState = AnimationState.MAX;
            }

            
        }

        /// <summary>
        /// Builds a sim from a '|'-separated line. Field 0 holds the kind, chosen by the first
        /// letter (A, C or N), and an optional "Name:" suffix; field 1 holds a start position and
        /// field 2 the script. The line must start with A, C or N, and an N line needs at least
        /// three fields because field 2 picks its character. Kind words are searched for in the
        /// whole line with case-sensitive Contains, and the first match wins.
        /// </summary>
        public static ScriptSimBase CreateSim(String line)
        {
            String[] split = line.Split('|');

            ScriptSimBase newSim = null;

            if (line.StartsWith("A"))
            {
                BaseGame.randgenerator.Next(3);
                
                // An animal line that names none of the kinds stays a Cat with speed 1, no name
                // and no character info.
                AnimalType type = AnimalType.Cat;
                String name = "";
                int speed = 1;

                bool rideable = false;
                CharacterInfo animInfo = null;

                if (line.Contains("Dog"))
                {
                    type = AnimalType.Dog;
                    name = "Dog";
                    speed = 2;
                    animInfo = CharacterManager.GetCharacter("Dog");
                }
                else if (line.Contains("Cat"))
                {
                    name = "Cat";
                    type = AnimalType.Cat;
                    speed = 2;
                    animInfo = CharacterManager.GetCharacter("Cat");
                }
                else if (line.Contains("Cow"))
                {
                    name = "Cow";
                    type = AnimalType.Cow;
                    animInfo = CharacterManager.GetCharacter("Cow");
                }
                else if (line.Contains("Pig"))
                {
                    name = "Pig";
                    rideable = true;
                    type = AnimalType.Pig;

                    // Pigs cycle through three colours using a static count shared by every pig
                    // made: 0 pink, 1 brown, 2 white, then pink again for the fourth.
                    if(PigCount % 3 == 0)
                    {
                        animInfo = CharacterManager.GetCharacter("PigPink");
                    }
                    else if (PigCount % 3 == 1)
                    {
                        animInfo = CharacterManager.GetCharacter("PigBrown");
                    }
                    else if(PigCount%3 == 2)
                    {
                        animInfo = CharacterManager.GetCharacter("PigWhite");
                    }

                    PigCount++;
                }
                else if (line.Contains("Sheep"))
                {
                    name = "Sheep";
                    rideable = true;
                    type = AnimalType.Sheep;
                    animInfo = CharacterManager.GetCharacter("Sheep");
                }

                // Animals spawn at a random point with x in 800–1199 and y in 700–999; a non-zero
                // start position below replaces it.
                ScriptSim_Animal newAnimal = new ScriptSim_Animal(800 + BaseGame.randgenerator.Next(400),
                    700 + BaseGame.randgenerator.Next(300),
                    type, animInfo);
                newSim = newAnimal;
                newSim.Name = name;
                newSim.moveComp.NormalSpeed = speed;
                newAnimal.IsRideable = rideable;
            }
            else if (line.StartsWith("C"))
            {
                // A creature line that names none of the kinds stays a Firefly.
                CreatureType type = CreatureType.Firefly;

                if(line.Contains("Bandit"))
                {
                    type = CreatureType.Bandit;
                }
                else if (line.Contains("Bat"))
                {
                    type = CreatureType.Bat;
                }
                else if (line.Contains("Firefly"))
                {
                    type = CreatureType.Firefly;
                }
                else if (line.Contains("Fly"))
                {
                    type = CreatureType.Fly;
                }
                else if (line.Contains("Bee"))
                {
                    type = CreatureType.Bee;
                }
                else if (line.Contains("Butterfly"))
                {
                    type = CreatureType.Butterfly;
                }
                else if (line.Contains("Wisp"))
                {
                    type = CreatureType.Wisp;
                }
                else if (line.Contains("Wolf"))
                {
                    type = CreatureType.Wolf;
                }
                else if (line.Contains("Moth"))
                {
                    type = CreatureType.Moth;
                }

                // Creatures share the Placeholder character and spawn at (600,400) unless they are
                // given a start position.
                ScriptSim_Creature newCreature = new ScriptSim_Creature(600, 400, type, CharacterManager.GetCharacter("Placeholder"));
                newSim = newCreature;
                // A shadow is shown only for creatures that cannot be bottled either way, enclosed
                // or not.
                newSim.ShowShadow = !newCreature.CanPutInBottle(true) && !newCreature.CanPutInBottle(false) ? true : false;
                newSim.Name = type.ToString();
            }
            else if (line.StartsWith("N"))
            {
                // Field 2, the script, also picks the character: "ScriptedTrader" gets the Trader,
                // and anything else gets the Father.
                String characterType = split[2] == "ScriptedTrader" ? "Trader" : "Father";
                
                newSim = new ScriptSim_NPC(600, 400, CharacterManager.GetCharacter(characterType));
            }

            if (split[0].Contains("Name:"))
            {
                // The name runs from just after "Name:" to the end of field 0, so a field 0 of
                // "ADog Name:Rex" gives "Rex". It replaces the kind name set above.
                newSim.Name = split[0].Substring(split[0].IndexOf("Name:") + 5);
            }

            if (split.Length > 1)
            {
                newSim.StartPosition = UtilityFunctions.ParsePoint(split[1]);

                // Point.Zero stands for no position given: the sim keeps its spawn point and its
                // home keeps (200,200). Otherwise the sim is placed there and its home moves to
                // the same point.
                if (newSim.StartPosition != Point.Zero)
                {
                    newSim.UseStartPosition();

                    newSim.Home.Position = newSim.StartPosition;
                }

                // When field 2 is absent, Script keeps the "None" that Init set.
                if (split.Length > 2)
                    newSim.Script = split[2];
            }

            return newSim;
        }

        /// <summary>
        /// AI frames per one-level drop in fullness.
        /// </summary>
        public static int FULLNESS_COUNTER = 2000;
        private static int FULLNESS_MINIMUM = 0;

        /// <summary>
        /// Seconds a float lasts.
        /// </summary>
        private static int TIME_FLOATING = 60;
        private static int SLEEP_SPEED = 1;

        public virtual bool IsOnScreen()
        {
            // Tests the whole drawn rectangle, so a sim that is only partly on screen still
            // counts.
            return this.moveComp.Location.Intersects(BaseGame.PixelWindowRect);
        }

        internal int GetDefaultSprite()
        {
            // Returns 0 while AnimComp is not yet set, as before Init.
            if (AnimComp != null)
                return AnimComp.GetDefaultSprite();

            return 0;
        }

        internal void DrawDetailedDebug(BaseGame game)
        {
            int y = BrainOrders.DrawDetailedDebug(game);
            game.DrawString("Hunger:" + FullnessLevel, new Vector2(BaseGame.GameWindowWidth - 160, y), Color.White);
            game.DrawString("Thirst:" + thirsty, new Vector2(BaseGame.GameWindowWidth - 160, y + 20), Color.White);
        }

        internal virtual bool HasQueryInfo(string name)
        {
            return false;
        }

        internal string OverviewInfo()
        {
            return String.Format("{0} {1} {2} {3} {4} {5} {6}", this.Name, moveComp.Location.Location, Home.HomeLevel, Home.Position, this.BrainOrders.GetTopOrder(), Personality.ToldToFollow, Ill);
        }

        protected internal virtual void UpdateScript()

        {

        }

        private void UpdateFullness()
        {
            // Runs only on frames the AI updates. For example, FullnessLevel 3 reaches 0 after 3 ×
            // 2000 = 6000 such frames and then stays there.
            FullnessCounter--;

            if (FullnessCounter <= 0)
            {
                FullnessLevel--;

                if (FullnessLevel < FULLNESS_MINIMUM)
                    FullnessLevel = FULLNESS_MINIMUM;

                FullnessCounter = FULLNESS_COUNTER;
            }
        }

        public virtual void Draw(BaseGame game)
        {
            // A dead sim that is floating draws nothing at all; a dead sim on the ground gets a
            // grey box and is then drawn as usual over it.
            if (Dead)
            {
                if (floating)
                    return;
                else
                {
                    game.DrawColoredRectangle(moveComp.Location, Color.Gray);
                }
            }

            // The hit flash is a plain white rectangle drawn before, and so under, the sprite
            // while FramesToShowHit counts down.
            if (FramesToShowHit != 0)
            {
                game.DrawColoredRectangle(moveComp.Location, Color.White);
            }

            if (GameStatePlayGame.DrawDebug)
            {
                moveComp.DrawNavRoute(game);
                game.DrawLine(Color.White, moveComp.Centre, moveComp.Centre + moveComp.FacingDirection * 50, 2);
                game.DrawLine(Color.White, moveComp.Centre, Destination.ToVector2(), 2);
                game.DrawColoredRectangle(new Rectangle(Destination - new Point(7), new Point(15)), Color.Purple);
            }

            if(!DrawOverride)
            {
                // Illness tints light green and wins over the light blue of dehydration; otherwise
                // the tint is white, as in GetColorBasedOnState for living sims.
                Color MixedHealthColours = Ill ? Color.LightGreen : Color.White;

                if (!Ill)
                {
                    MixedHealthColours = Dehydrated ? Color.LightBlue : Color.White;
                }

                // There is no ground shadow while floating. A sleeping sim shows the sleep shadow
                // only when ShowShadowAsleep is set, the same rule DrawShadow uses.
                if (ShowShadow && !floating)
                {
                    if(!Sleeping || ShowShadowAsleep)
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(Sleeping ? SLEEP_SHADOW_IDX : SHADOW_IDX),
                        new Rectangle(moveComp.Location.Location + this.ShadowOffset, this.ShadowSize), Color.White);
                }

                // While floating, the animation leaves a half-transparent black copy on the
                // ground as a shadow and draws the sim raised.
                AnimComp.Draw(game, this, MixedHealthColours);
            }
            else
            {
                // With DrawOverride set, the subclass draws in place of the shadow and animation;
                // orders and collision are still drawn afterwards.
                CustomDrawOverride(game);
            }
            
            BrainOrders.Draw(game, this);

            if (GameStatePlayGame.DrawCollision)
                moveComp.DrawCollision(game);

        }

        public virtual void DrawDebug(BaseGame game)
        {
            BrainOrders.DrawDebug(game, this);
            game.DrawString(stateToUse.ToString(), moveComp.Centre + new Vector2(0, -30), Color.White);
            game.DrawString(moveComp.MovedThisFrame.ToString() + " ", moveComp.Centre, Color.White);
        }

        internal void ClearDestination()
        {
            this.Destination = moveComp.Collision.Location;
        }

        protected virtual void CustomDrawOverride(BaseGame game)
        {
            
        }

        public virtual void DrawUI(BaseGame game)
        {
            Opinion.DrawUI(game, moveComp.Centre);

            // The overhead keeps an item only while it is set every frame.
            if (requestedItem >= 0)
                UIOverhead.SetItem(requestedItem, NewUI.Overlays.UIOverhead.ItemDisplay.Normal);
            
            // The sleep particle emitter is made once, when sleep is first seen, and kept while
            // the sim sleeps. It is removed and dropped as soon as the sim is awake, so emitters
            // do not pile up.
            if (Sleeping)
            {
                if(this.sleepEmitter == null)
                {
                    sleepEmitter = new ParticleEmitter(moveComp.Centre + new Vector2(12, 4), new Vector2(0, -10), 0.5f, -1, -90, 7,
    160, Color.White, 18, true, true, 30);
                    sleepEmitter.SetSourceRect(672, 0, 32, 32);
                    sleepEmitter.particleSize = new Point(8);
                    sleepEmitter.textureIdx = GameStatePlayGame.SLEEP_TEXTURE;

                    GameStatePlayGame.pengine.AddEmitter(sleepEmitter);
                }
            }
            else
            {
                if (sleepEmitter != null)
                {
                    GameStatePlayGame.pengine.RemoveEmitter(sleepEmitter);
                    sleepEmitter = null;
                }

                // Speech is shown only while awake.
                talkComponent.Draw(game);
            }

            // Summary labels appear only within 300 pixels of the player.
            if (GameStatePlayGame.DisplaySummaryInfo && IsPlayerVisible())
            {
                DrawSummaryInfo(game);
            }
        }

        public virtual void DrawSummaryInfo(BaseGame game)
        {
            String FullName="";

            // Creatures show just their name. Other sims add SummaryInfo after " : ", so their
            // text is never blank.
            if(this is ScriptSim_Creature)
            {
                FullName = Name;
            }
            else
            {
                FullName = Name + " : " + SummaryInfo;
            }

            if(!String.IsNullOrWhiteSpace(FullName))
            {
                // The backing box is the text width plus 30 pixels wide and 30 pixels high,
                // starting 15 pixels above the sim. The happiness icon goes 5 pixels past the
                // text, and a follow icon goes 8 pixels past the box.
                Rectangle Background = new Rectangle(moveComp.Location.X, moveComp.Location.Y - 15, (int)GlobalFonts.GUIFont.MeasureString(FullName).X + 30, 30);
                game.DrawColoredRectangle(Background, ColorCoding * 0.2f);
                
                game.DrawBackgroundTexture(this.Opinion.GetHappinessAsIcon(), new Vector2(moveComp.Location.X + (int)GlobalFonts.GUIFont.MeasureString(FullName).X + 5, moveComp.Location.Y - 15), Color.White);
                game.DrawOutlinedString(FullName, new Vector2(moveComp.Location.X +2, moveComp.Location.Y - 10), Color.White, Color.Black);
                
                // Being told to follow wins over a top order that merely contains "Follow"; each
                // case has its own icon.
                if (Personality.ToldToFollow)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25084), new Rectangle(Background.Right +8, moveComp.Location.Y - 10, 24, 24), Color.White);
                }
                else if (BrainOrders.GetTopOrder().Contains("Follow"))
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25116), new Rectangle(Background.Right+8, moveComp.Location.Y - 10, 24, 24), Color.White);
                }
            }
        }

        internal void SetLocation(int x, int y)
        {
            // Changes only the start point; the sim does not move until UseStartPosition.
            StartPosition.X = x;
            StartPosition.Y = y;
        }

        internal void AdjustLocation(int xChange, int yChange)
        {
            StartPosition.X += xChange;
            StartPosition.Y += yChange;
        }

        internal void AdjustLocation(Point change)
        {
            AdjustLocation(change.X, change.Y);
        }


        internal bool IsPlayerVisible(float distance=300)
        {
            // Measures only the distance between positions, with nothing about walls; the default
            // range is 300 pixels.
            return Vector2.Distance(moveComp.Position,
                GameStatePlayGame.player.MovementComp.Position) < distance;
        }

        /// <summary>
        /// As above; with needsLineOfSight nothing may block the view to the player either.
        /// </summary>
        internal bool IsPlayerVisible(float distance, bool needsLineOfSight)
        {
            return IsPlayerVisible(distance) && (!needsLineOfSight || InLineOfSight(GameStatePlayGame.player.MovementComp.Location.Center));
        }

        internal void Move(int x, int y)
        {
            Destination.X = x;
            Destination.Y = y;
        }

        internal void Move(Point destination)
        {
            Destination = destination;
        }

        /// <summary>
        /// Walks to the point the given way: pathfinding, steering or straight there.
        /// </summary>
        internal void Move(int x, int y, SimMovementPathingType pathingType)
        {
            SimStateMachine.MoveToPoint(new Point(x, y), pathingType);
        }


        internal void ReactToHit(Vector2 attackDir, bool causeDamage)
        {
            // Every hit flashes for 3 frames. Unless CanHitReact is off, it also sets Destination
            // to the position plus 3 × attackDir, a small knockback.
            FramesToShowHit = 3;

            if (CanHitReact)
            {
                Destination.X = (int)(moveComp.Position.X + (attackDir.X * 3));
                Destination.Y = (int)(moveComp.Position.Y + (attackDir.Y * 3));
            }

            // A damaging hit on a killable, living sim costs 1 health. Reaching 0, or taking such
            // a hit while floating, kills it, so the default Health of 3 lasts three hits. A
            // non-damaging hit while floating pops a killable sim or just brings it down. In every
            // other case the sim is only saddened, and an NPC says its hit line.
            if (causeDamage && IsKillable && !Dead)
            {
                Health--;

                if (Health == 0||floating)
                {
                    HandleDeath();
                }
                else
                {

                    if (this is ScriptSim_NPC)
                        OnHitDialogue();

                    Opinion.AddReaction(OpinionType.SAD);
                }
            }
            else if(floating)
            {
                if(IsKillable)
                    HandleDeath();
                else
                {
                    Opinion.AddReaction(OpinionType.SAD);

                    this.floating = false;
                }
            }
            else
            {
                if (this is ScriptSim_NPC)
                    OnHitDialogue();

                Opinion.AddReaction(OpinionType.SAD);
            }

            

        }

        protected virtual void OnHitDialogue()
        {
            talkComponent.AddDialogue("Ow", 2);
        }

        private void HandleDeath()
        {
            // Runs once: the Dead guard stops a second call from dropping the loot again.
            if (Dead)
                return;

            Health = 0;
            Dead = true;
            talkComponent.ClearDialogue();
            // Loot drops at the sim's bottom-left corner from the subclass's GetLootTable; the
            // base class returns -1.
            GameStatePlayGame.currentMap.AddLoot(moveComp.Location.X, moveComp.Location.Bottom, GetLootTable(), false);
            SummaryInfo = "Dead";

            // A floating death also pops, with a sound, particles at the raised position, a
            // "Floating Death" talk event at the centre and a POP event for the player. floating
            // stays true, so Draw draws nothing for the body.
            if (floating)
            {
                SoundManager.PlaySound("FloatingPop");
                GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(FloatingPosition.Center.ToVector2(), new Vector2(0, -1), 0.5f, 20, 90, 90,
                        10, Color.White, 200, true, false, 0));
                SimManager.SimTalkEvent(this.moveComp.Centre, "Floating Death");

                GameStatePlayGame.player.eventsController.Add(EventType.POP);
            }
        }

        protected virtual int GetLootTable()
        {
            //overriden!
            return -1;
        }

        internal Point GetCarryObjectPoint()
        {
            // A carried item sits at the sim's centre plus an offset chosen by facing quadrant in
            // the two methods below.
            Point point = new Point();

            point.X = moveComp.Location.Center.X + GetObjectOffsetX();
            point.Y = moveComp.Location.Center.Y + GetObjectOffsetY();

            return point;
        }

        private int GetObjectOffsetY()
        {
            // The quadrants are 90° wide around 0, 90, 180 and 270 degrees; for example, 100°
            // falls in 45–135 and gives Y +5 with X -14. Every angle from 0 up to 360 hits a
            // branch, so the final 0 is only for angles outside that range.
            float dirInDegrees = VectorMath.GetAngleForVectorInDegrees(moveComp.FacingDirection, false);

            //pointing left
            if (dirInDegrees >= 135 && dirInDegrees < 225)
            {
                return -3;
            }
            else if (dirInDegrees >= 315 || dirInDegrees < 45)
            {
                //facing right
                return -3;
            }
            else if (dirInDegrees >= 225 && dirInDegrees < 315)
            {
                return -12;
            }
            else if (dirInDegrees >= 45 && dirInDegrees < 135)
            {
                return 5;
            }

            return 0;
        }

        private int GetObjectOffsetX()
        {
            float dirInDegrees = VectorMath.GetAngleForVectorInDegrees(moveComp.FacingDirection, false);

            //pointing left
            if (dirInDegrees >= 135 && dirInDegrees < 225)
            {
                return -23;
            }
            else if (dirInDegrees >= 315 || dirInDegrees < 45)
            {
                //facing right
                return -5;
            }
            else if (dirInDegrees >= 225 && dirInDegrees < 315)
            {
                return -11;
            }
            else if (dirInDegrees >= 45 && dirInDegrees < 135)
            {
                return -14;
            }

            return 0;
        }

        internal void UseStartPosition()
        {
            // Teleports to StartPosition and, as in Init, sets Destination to the new collision
            // top-left so the sim does not walk back.
            moveComp.SetPosition(StartPosition.X, StartPosition.Y);
            Destination.X = moveComp.Collision.X;
            Destination.Y = moveComp.Collision.Y;
        }

        internal void UseHomePosition()
        {
            // Does the same as UseStartPosition, but with the home's position.
            moveComp.SetPosition(Home.Position.X, Home.Position.Y);
            Destination.X = moveComp.Collision.X;
            Destination.Y = moveComp.Collision.Y;
        }
        /// <summary>
        ///  meant for DryManager level sorting
        /// </summary>
        /// <returns></returns>
        public int GetMaxHeight()
        {
            return this.moveComp.Location.Bottom;
        }

        public virtual int GetLayer()
        {
            
            // Floating sims go on layer 2 and all others on layer 1, so raised sims sort apart
            // from ground sims.
            if (!floating)
                return 1;

            return 2;
        }

        /// <summary>
        /// showEffects plays the eating sound and particles; eatenUnaided (the sim's own meal) records no FED event for the player.
        /// </summary>
        internal void ReactToEating(PickupableObject nearestFood, bool showEffects = true, bool eatenUnaided = false)
        {
            // The favoured food type adds 10 fullness and a happy reaction; anything else adds 5
            // and a sad one.
            if (nearestFood.pickupType == FavouredFoodType)
            {
                FullnessLevel += 10;
                Opinion.AddReaction(OpinionType.HAPPY, true);
            }
            else
            {
                FullnessLevel += 5;
                Opinion.AddReaction(OpinionType.SAD);
            }

            // Above 5 the summary says the sim wants no food; a favoured meal from 0 reaches 10
            // and sets it. Nothing here clears it when fullness later falls.
            if(FullnessLevel > 5)
                SummaryInfo = "Doesn't want food";
            if (!eatenUnaided)
                GameStatePlayGame.player.eventsController.Add(EventType.FED, SimManager.PermanentSims.IndexOf(this));

            ReactToTrait(nearestFood.DetermineTrait());

            // The food's trait has already been applied, so turning showEffects off skips only the
            // sound and particles.
            if (!showEffects)
                return;
            SoundManager.PlaySound("EatSomething");
            GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(this.moveComp.Centre, new Vector2(0, -1), 0.5f, 20, 90, 90,
                    10, Color.White, 200, true, false, 0));
        }

        /// <summary>
        /// Whether the item trait is active on the sim (see SimSaveData.HasItemTraitActive).
        /// </summary>
        internal bool HasItemTrait(ItemTrait trait)
        {
            return saveData.HasItemTraitActive(trait);
        }

        /// <summary>Whether the sim has the Virility trait active, as PlayerEntity.HasTrait tells for the player.</summary>
        internal bool HasTrait
        {
            get { return HasItemTrait(ItemTrait.Virility); }
        }

        protected virtual int GetTypeID()
        {
            return -1;
        }

        protected virtual void ReactToTrait(ItemTraitType trait)
        {
            switch (trait)
            {
                case ItemTraitType.NONE:
                    break;
                case ItemTraitType.GASSY:
                    // Floating needs CanFloat. It clears speech and stamps the start time that
                    // Update compares with TIME_FLOATING.
                    if (CanFloat)
                    {
                        SoundManager.PlaySound("Inflate");
                        this.floating = true;
                        this.talkComponent.ClearDialogue();
                        FloatingStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    }
                    break;
                case ItemTraitType.LAXATIVE:
                    Personality.LaxativeEffect();
                    break;
                case ItemTraitType.INSOMNIA:
                    Personality.Insomnia();
                    break;
                case ItemTraitType.HEALING:
                    // Healing adds 1 health with no cap. Curing illness also adds the father
                    // illness task and a CURED event.
                    this.Health++;

                    if (this.Ill)
                    {
                        GameStatePlayGame.player.AddFatherIllTask();
                        GameStatePlayGame.player.eventsController.Add(EventType.CURED);
                        this.Ill = false;
                    }

                    break;
                case ItemTraitType.NARCOLEPSY:
                    //make sims randomly fall asleep
                    Personality.ActivateNarcolepsy();

                    break;
                case ItemTraitType.FATTENING:
                    Fatness++;
                    break;
                case ItemTraitType.SHRINKING:
                    // Effect lengths are frames that Update counts down: 500 for shrinking and
                    // 2000 for Tourettes.
                    ShrunkCount = 500;
                    break;
                case ItemTraitType.TOURETTES:
                    TourettesCount=2000;
                    break;
            }
        }

        internal virtual bool IsShearable()
        {
            return false;
        }

        public virtual void Shear()
        {
           
        }

        /// <summary>
        /// Shared by every CreateSim call and never reset in this class, so pig colours keep
        /// cycling from one call to the next.
        /// </summary>
        private static int PigCount=0;

        public enum LifeStages { Baby, Child, Adult, Elder }

        /// <summary>
        /// Compared with NPCLookup values and skill tree owners; 0 marks a sim without general
        /// lines, as in CanSayGeneralText.
        /// </summary>
        public int UniqueID;
        public int AssociatedLevel;
        /// <summary>
        /// UID of the SimHome the sim belongs to, -1 for none; SetupPlayerFarmStartLocation uses 0
        /// for the player's farm.
        /// </summary>
        public int AssociatedHome = -1;
        public int CurrentLevel;
        /// <summary>
        /// Age in years as set by the editor and spawners; GetCurrentAge prefers the birth date.
        /// </summary>
        public int Age;
        public Gender SimGender;
        public int NPCInfoPreset = -1;
        public string CharacterTextModifier = "";
        public bool CanConverse = true;
        public bool CanTalk = true;
        public bool DisableAI;
        public bool EnableMove = true;
        /// <summary>
        /// Makes the orders update on the next frame even while the sim is still moving.
        /// </summary>
        public bool ForceUpdate;
        public bool HasRequirements = true;
        public bool HideOverheadIcons;
        public bool IsGhost;
        private bool ghostVisible;
        public bool SleepingInBed;
        /// <summary>
        /// When true the sim stands still while the player targets it.
        /// </summary>
        public bool StopByPlayerTarget = true;
        public int RiseTime = 7;
        public int SleepTime = 22;
        /// <summary>
        /// Hour the next toilet visit is due, -1 for none.
        /// </summary>
        public int expectedToiletHour = -1;
        /// <summary>
        /// Frames left of the shake drawn after a hit.
        /// </summary>
        public int shakeHit;
        public ScriptedBehaviours CurrentScriptedBehaviour = ScriptedBehaviours.None;
        public SimOrder ScriptedBehaviour;
        public SimRoutine routine;
        /// <summary>
        /// When set, UpdateOrders takes its orders from here instead of from routine.
        /// </summary>
        public SimRoutine OverrideRoutine;
        public SimSaveData saveData = new SimSaveData();
        public SimStateMachine SimStateMachine;
        public NearPointController nearbyController;
        public SpatialWorldEntity SpatialWorldEntity;
        public Component_Animation AnimComp;
        public CustomerOrder myOrder;
        public Shop visitingShop;
        private NewUI.Overlays.UIOverhead uiOverhead;
        /// <summary>
        /// Item shown over the sim on each DrawUI frame; -1 means none.
        /// </summary>
        private int requestedItem = -1;

        /// <summary>
        /// Made on first use, as it builds UI elements.
        /// </summary>
        public NewUI.Overlays.UIOverhead UIOverhead
        {
            get { return uiOverhead ?? (uiOverhead = new NewUI.Overlays.UIOverhead(this)); }
        }

        public Rectangle SpatialHashRect
        {
            get { return moveComp.Location; }
        }

        /// <summary>
        /// The setter writes Destination, the point movement heads for.
        /// </summary>
        internal Point _destination
        {
            get { return Destination; }
            set { Destination = value; }
        }

        /// <summary>
        /// A sim that is not a ghost is always visible; a ghost only while made visible.
        /// </summary>
        public bool IsGhostVisible
        {
            get { return !IsGhost || ghostVisible; }
            set { ghostVisible = value; }
        }

        public bool GiftReceivedForDay
        {
            get { return saveData.giftedThatDay; }
            set { saveData.giftedThatDay = value; }
        }

        public bool Hungry
        {
            // Hungry at or below the minimum of 0, which UpdateFullness never lets the level go
            // under.
            get { return FullnessLevel <= FULLNESS_MINIMUM; }
        }

        public string DisplayName
        {
            get { return Name; }
        }

        /// <summary>What the sim is doing now, in a word, shown under its name (the pet whistle).</summary>
        internal string GetStatus()
        {
            // The first true state wins, in the order Dead, Sleeping, Eating, Working, Hungry, so
            // a sleeping, hungry sim reads "Sleeping".
            return Dead ? "Dead" : Sleeping ? "Sleeping" : Eating ? "Eating" : Working ? "Working" : Hungry ? "Hungry" : "Idle";
        }

        /// <summary>The name with the last word first ("Pott Bramble" for "Bramble Pott"), for sorting by surname.</summary>
        public string ReverseName
        {
            get
            {
                // A null name or a single word comes back unchanged.
                int space = Name == null ? -1 : Name.LastIndexOf(' ');
                return space < 0 ? Name : Name.Substring(space + 1) + " " + Name.Substring(0, space);
            }
        }

        public LifeStages LifeStage
        {
            get
            {
                // Ages below KidChange are babies, below AdultChange children and below
                // ElderChange adults; the rest are elders. The thresholds live on ScriptSim_NPC.
                int age = GetCurrentAge();
                if (age < ScriptSim_NPC.KidChange)
                    return LifeStages.Baby;
                if (age < ScriptSim_NPC.AdultChange)
                    return LifeStages.Child;
                return age < ScriptSim_NPC.ElderChange ? LifeStages.Adult : LifeStages.Elder;
            }
        }

        /// <summary>
        /// The parts every sim needs beside what Init makes: layered animation, state machine and
        /// save data. Called at the end of Init.
        /// </summary>
        private void InitComponents(CharacterInfo inAnimInfo)
        {
            Opinion.Owner = this;
            moveComp.simParent = this;
            AnimComp = new Component_Animation(inAnimInfo);

            SimStateMachine = new SimStateMachine(this);
            // A routine set beforehand is kept, and either way it is pointed at this sim.
            if (routine == null)
                routine = new SimRoutine();
            routine.Sim = this;
        }

        internal virtual string GetTypeName()
        {
            return "Sim";
        }

        /// <summary>
        /// The help bubble's text keys are "Bubble_{type name}_Name" and "_Desc", as for
        /// interactable objects; sims without a name text get no bubble.
        /// </summary>
        public string GetBubbleKey()
        {
            return "Bubble_" + GetTypeName();
        }

        public bool HasBubbleHelp()
        {
            return TopDownEditor.NewUI.Screens.BubbleHelp.HasText(GetBubbleKey());
        }

        public string GetBubbleName()
        {
            return TopDownEditor.NewUI.Screens.BubbleHelp.GetName(GetBubbleKey());
        }

        public string GetBubbleDescription()
        {
            return TopDownEditor.NewUI.Screens.BubbleHelp.GetDescription(GetBubbleKey());
        }

        public Rectangle GetBubbleLocation()
        {
            return moveComp.Location;
        }

        internal virtual string GetDialogueBoxName()
        {
            string name = TextManager.GiveMeText("Name_" + GetTypeName(), false);
            // Falls back to the sim's own name when there is no "Name_" text for its type.
            return name != "" ? name : DisplayName;
        }

        public int GetCurrentAge()
        {
            // A saved birth date wins over the Age field.
            return saveData.DOB != null ? saveData.DOB.GetCurrentAgeAsOfToday() : Age;
        }

        /// <summary>
        /// The age reached on this year's birthday.
        /// </summary>
        internal int GetAgeWillTurnThisYear()
        {
            // For example, CURRENT_YEAR 30 and a birth year of 10 give 30 - 10 + 1 = 21; without a
            // birth date, Age is returned.
            return saveData.DOB != null ? GameStatePlayGame.CURRENT_YEAR - saveData.DOB.year + 1 : Age;
        }

        internal bool IsBaby() { return LifeStage == LifeStages.Baby; }
        /// <summary>
        /// Elders count as adults too.
        /// </summary>
        internal bool IsAdult() { return LifeStage >= LifeStages.Adult; }
        internal bool IsDead() { return Dead; }

        internal bool IsNPC(NPCLookup npc)
        {
            return UniqueID == (int)npc;
        }

        internal bool IsNPC()
        {
            // The overload that takes a lookup compares UniqueID; this one tests the runtime type.
            return this is ScriptSim_NPC;
        }

        internal bool IsAssociatedLevel(LevelLookup level)
        {
            return AssociatedLevel == (int)level;
        }

        /// <summary>
        /// A master is the sim a skill tree belongs to.
        /// </summary>
        internal bool IsMaster()
        {
            // False until skill trees are loaded; after that, every tree is scanned for one owned
            // by this UniqueID.
            if (SkillTreeManager.SkillTreesLookup == null)
                return false;
            foreach (SkillTree tree in SkillTreeManager.SkillTreesLookup.Values)
                if (tree.CharacterID == UniqueID)
                    return true;
            return false;
        }

        internal bool IsPartner()
        {
            return GameStatePlayGame.saveData.PlayerData.IsPartner(this);
        }

        internal bool IsPlayerChild()
        {
            return GameStatePlayGame.saveData.PlayerData.IsChild(this);
        }

        internal bool IsPlayerFamily()
        {
            return IsPartner() || IsPlayerChild();
        }

        internal bool PlayerKnows(InfoType info)
        {
            return GameStatePlayGame.player.KnowsInfo(info, UniqueID);
        }

        internal bool IsFavouredType(PickupType type)
        {
            return type == FavouredFoodType;
        }

        /// <summary>
        /// Animal haters dislike every animal; everyone else likes them.
        /// </summary>
        internal bool LikesAnimal(AnimalType type)
        {
            return !saveData.HasItemTraitActive(ItemTrait.AnimalHater);
        }

        internal virtual void ReactToFollow()
        {
            Opinion.AddReaction(OpinionType.FOLLOW);
        }

        /// <summary>
        /// A sim near the player when something happens shows how it feels about it; its opinion
        /// of the player is left as it is.
        /// </summary>
        internal void ReactToEvent(ReactionTrigger trigger, int sourceUID)
        {
            // Poop and fart triggers give disgust, and any other trigger gives anger; 0f is passed
            // as AddReaction's second argument.
            Opinion.AddReaction(trigger == ReactionTrigger.POOP || trigger == ReactionTrigger.FART ? OpinionType.DISGUSTED : OpinionType.ANGRY, 0f);
        }

        /// <summary>
        /// Takes the last routine override the save holds for this sim, or none.
        /// </summary>
        internal void CheckForRoutineOverride()
        {
            SimRoutineOverride found = GameStatePlayGame.saveData.simRoutineOverrides.LastOrDefault(o => o.SimID == UniqueID);
            OverrideRoutine = found?.GetRoutine();
        }

        /// <summary>
        /// Sets the order for this hour from the override routine, or else the sim's own; forced,
        /// the orders it has are dropped first.
        /// </summary>
        internal void UpdateOrders(bool force)
        {
            if (force)
            {
                BrainOrders.ClearAndCleanup();
            }
            (OverrideRoutine ?? routine)?.SetBrainOrder(this);
        }

        /// <summary>
        /// The saved likes, or the preset's while none are saved.
        /// </summary>
        internal List<int> GetLikes()
        {
            if (saveData.Likes.Count == 0 && NPCInfoPreset >= 0 && NPCInfoPreset < NPCInfoManager.InfoPresets.Count)
                return NPCInfoManager.InfoPresets[NPCInfoPreset].Likes;
            return saveData.Likes;
        }

        internal List<int> GetHates()
        {
            if (saveData.Hates.Count == 0 && NPCInfoPreset >= 0 && NPCInfoPreset < NPCInfoManager.InfoPresets.Count)
                return NPCInfoManager.InfoPresets[NPCInfoPreset].Hates;
            return saveData.Hates;
        }

        internal NPCReaction GetReactionToItem(int itemID)
        {
            // Likes are checked first, so an item in both lists reads LIKE; an item in neither
            // list is UNKNOWN.
            if (GetLikes().Contains(itemID))
                return NPCReaction.LIKE;
            if (GetHates().Contains(itemID))
                return NPCReaction.DISLIKE;
            return NPCReaction.UNKNOWN;
        }

        /// <summary>
        /// The first loot table holding something the sim likes, else a random table.
        /// </summary>
        internal int GetFirstChoiceLootTable()
        {
            // Likes are tried in list order and tables in index order, so the earliest like held
            // by any table decides. For example, if like 5 is in no table and like 9 is in tables
            // 2 and 4, table 2 is chosen.
            foreach (int like in GetLikes())
                for (int i = 0; i < LootManager.LootTables.Count; i++)
                    if (LootManager.LootTables[i].ContainsItemID(like))
                        return i;
            return BaseGame.randgenerator.Next(LootManager.LootTables.Count);
        }

        internal RegionRep GetAssociatedRegionRep()
        {
            // The play overview is used when it is loaded, otherwise the editor's.
            if (GameStatePlayGame.Overview != null)
                return GameStatePlayGame.Overview.GetRegionForLevel(AssociatedLevel);
            return GameStateGameModeEditor.currentOverview.GetRegionForLevel(AssociatedLevel);
        }

        internal int GetAssociatedRegion()
        {
            return (int)GetAssociatedRegionRep();
        }

        internal SimHome GetHome(OverviewMapSelector overview)
        {
            SimHome home;
            // Returns null when there is no overview or when AssociatedHome, such as -1, is not in
            // its lookup.
            return overview != null && overview.HomeLookup.TryGetValue(AssociatedHome, out home) ? home : null;
        }

        /// <summary>
        /// Where a sim in a home starts: its spot in the home, or the home's position.
        /// </summary>
        internal Point GetHomeStartPosition()
        {
            SimHome home = GetHome(GameStatePlayGame.Overview);
            // With no home found, this returns StartPosition.
            return home != null ? home.GetSimPosition(UniqueID) : StartPosition;
        }

        internal void SetCurrentScriptedBehaviour(ScriptedBehaviours behaviour, bool clearOrders = true)
        {
            CurrentScriptedBehaviour = behaviour;
            // Clearing is the default, so a new behaviour starts without leftover orders.
            if (clearOrders)
                BrainOrders.ClearAndCleanup();
        }

        /// <summary>
        /// The order becomes the sim's whole brain until ClearScript; null, as an order's states
        /// give when they end or cancel it, only drops the scripted behaviour.
        /// </summary>
        internal void SetScriptedBehaviour(SimOrder order)
        {
            ScriptedBehaviour = order;
            if (order != null)
                BrainOrders.ClearAndAddOrder(order);
        }

        /// <summary>
        /// Drops any script or scripted behaviour, so the routine and personality drive the sim
        /// again.
        /// </summary>
        internal void ClearScript()
        {
            // The old scripted order is cleaned up before it is dropped, and all orders are
            // cleared so none keep running.
            ScriptedBehaviour?.Cleanup();
            ScriptedBehaviour = null;
            CurrentScriptedBehaviour = ScriptedBehaviours.None;
            Script = "None";
            BrainOrders.ClearAndCleanup();
        }

        internal void SetStopByPlayerTarget(bool stop)
        {
            StopByPlayerTarget = stop;
        }

        internal bool CanAIUpdate()
        {
            // AI runs only for an active, living sim with AI enabled that is not being ridden;
            // CanAIMove also needs EnableMove.
            return Active && !Dead && !DisableAI && !IsBeingRidden;
        }

        internal bool CanAIMove()
        {
            return CanAIUpdate() && EnableMove;
        }

        internal bool CanRide()
        {
            return IsRideable && !Dead && !IsBeingRidden;
        }

        /// <summary>
        /// General lines are for sims who have a name; a nameless one gets the generic lines.
        /// </summary>
        internal bool CanSayGeneralText()
        {
            return UniqueID != 0 && CanTalk;
        }

        /// <summary>
        /// Destination is the collision's top left; arriving within 2 pixels counts.
        /// </summary>
        internal bool HasReachedDestination()
        {
            // For example, a collision at (101,98) with Destination (100,100) counts as arrived,
            // while (103,100) does not.
            return Math.Abs(moveComp.Collision.X - Destination.X) <= 2 && Math.Abs(moveComp.Collision.Y - Destination.Y) <= 2;
        }

        internal Point GetDestinationAim()
        {
            return Destination;
        }

        internal void JumpToDestination()
        {
            // Destination is a collision top-left but SetPosition takes the location, so the
            // collision's offset is subtracted. For example, an offset of (3,6) and a Destination
            // of (100,100) put the location at (97,94). Destination is then read back from the
            // collision so that it matches exactly.
            moveComp.SetPosition(Destination.X - (moveComp.Collision.X - moveComp.Location.X), Destination.Y - (moveComp.Collision.Y - moveComp.Location.Y));
            Destination = moveComp.Collision.Location;
        }

        internal void GoToLocation(int x, int y)
        {
            SimStateMachine.MoveToPoint(new Point(x, y));
        }

        internal void GoToLocation(Point point)
        {
            GoToLocation(point.X, point.Y);
        }

        internal void SetCurrentLocation(Point point)
        {
            // Destination is left as it was.
            moveComp.SetPosition(point.X, point.Y);
        }

        internal void SetCurrentLocationAndDestination(Point point)
        {
            SetCurrentLocation(point);
            // Destination moves too, so the sim does not head back to where it was.
            Destination = moveComp.Collision.Location;
        }

        /// <summary>
        /// Moves the sim and makes the point its start and home return point.
        /// </summary>
        internal void SetAndUseStartLocation(int x, int y)
        {
            SetLocation(x, y);
            UseStartPosition();
        }

        internal void SetAndUseStartLocation(Point point)
        {
            SetAndUseStartLocation(point.X, point.Y);
        }

        /// <summary>
        /// A bought animal lives on the player's farm, home 0 of level 0, starting at the home.
        /// </summary>
        internal void SetupPlayerFarmStartLocation()
        {
            // Only the start point is set, and the sim stays put until UseStartPosition runs, as
            // SetupAndUsePlayerFarmStartLocation does. With no home 0 in the overview, the start
            // point is unchanged.
            AssociatedLevel = 0;
            AssociatedHome = 0;
            SimHome home = GetHome(GameStatePlayGame.Overview);
            if (home != null)
                SetLocation(home.Position.X, home.Position.Y);
        }

        internal void SetupAndUsePlayerFarmStartLocation()
        {
            SetupPlayerFarmStartLocation();
            // CurrentLevel becomes level 0 along with the new position.
            CurrentLevel = AssociatedLevel;
            UseStartPosition();
        }

        internal void SetExpectedToiletHour(int hoursFromNow)
        {
            // Wraps past midnight: at hour 22, a value of 5 hours from now gives 27 % 24 = 3.
            expectedToiletHour = (GameStatePlayGame.TimeOfDay + hoursFromNow) % 24;
        }

        internal void SetMoveSpeed(float speed)
        {
            moveComp.NormalSpeed = speed;
        }

        /// <summary>
        /// Puts back the speed stored while the player targeted the sim.
        /// </summary>
        internal void ResetNormalSpeed()
        {
            if (NormalSpeed != -1)
            {
                moveComp.NormalSpeed = NormalSpeed;
                NormalSpeed = -1;
            }
        }

        internal void FullSpeedReset()
        {
            ResetNormalSpeed();
            // Also drops any speed boost to 0.
            moveComp.SpeedBoost = 0;
        }

        internal void SetupNearbyController()
        {
            // Made once and reused, following at PlayerEntity.FOLLOW_MIN_DISTANCE.
            if (nearbyController == null)
                nearbyController = new NearPointController(moveComp, NearPointController.FollowPointSetup.Follow, PlayerEntity.FOLLOW_MIN_DISTANCE);
        }

        internal void SetCustomerOrder(CustomerOrder order)
        {
            myOrder = order;
        }

        /// <summary>
        /// Shows the item over the sim until CancelItemRequest; the overhead has no star display,
        /// so stars are not shown.
        /// </summary>
        internal void RequestItem(int itemID, int? stars)
        {
            requestedItem = itemID;
        }

        internal void CancelItemRequest()
        {
            requestedItem = -1;
        }

        internal bool IsPointCloseEnough(Vector2 point, float distance)
        {
            // Compares positions; IsMoveCompCloseEnough below compares centres.
            return Vector2.Distance(moveComp.Position, point) < distance;
        }

        internal bool IsMoveCompCloseEnough(MovementComponent other, float distance)
        {
            return Vector2.Distance(moveComp.Centre, other.Centre) < distance;
        }

        /// <summary>
        /// A cheap square check, no square root.
        /// </summary>
        internal bool IsPlayerApproxRange(int range)
        {
            Vector2 diff = GameStatePlayGame.player.MovementComp.Centre - moveComp.Centre;
            // For example, with range 100 an offset of (90,90) is in range although it is about
            // 127 pixels away, while (100,0) is not.
            return Math.Abs(diff.X) < range && Math.Abs(diff.Y) < range;
        }

        /// <summary>
        /// True when no collision lies on the straight line from the sim's centre to the point,
        /// checked every half tile.
        /// </summary>
        internal bool InLineOfSight(Point point)
        {
            Vector2 start = moveComp.Centre;
            float length = Vector2.Distance(start, point.ToVector2());
            float step = GameStatePlayGame.currentMap.actualTileSize / 2f;
            // Sampling starts one step out and stops before the target, so neither the sim's own
            // centre nor the target point is tested. For example, a tile size of 32 gives 16-pixel
            // steps, and a 100-pixel line is checked at 16, 32, 48, 64, 80 and 96. A target closer
            // than one step is always in sight.
            for (float d = step; d < length; d += step)
            {
                Vector2 at = Vector2.Lerp(start, point.ToVector2(), d / length);
                if (GameStatePlayGame.currentMap.DoesPositionHaveCollision(at.ToPoint(), moveComp.playerLayerDepth))
                    return false;
            }
            return true;
        }

        internal string FocusInfo()
        {
            return Name + " " + BrainOrders.GetTopOrder();
        }

        internal Color GetColorBasedOnState()
        {
            // Uses the same precedence as the tint in Draw, with grey for the dead checked first.
            if (Dead)
                return Color.Gray;
            if (Ill)
                return Color.LightGreen;
            return Dehydrated ? Color.LightBlue : Color.White;
        }

        /// <summary>
        /// Plays the sound named on an animation key frame when the sim is on screen.
        /// </summary>
        internal void HandleKeyFrame(int frame, string sound)
        {
            // Off-screen sims stay silent, as do key frames without a sound.
            if (!string.IsNullOrEmpty(sound) && IsOnScreen())
                SoundManager.PlaySound(sound);
        }

        /// <summary>
        /// Picks the character for the sim's age from its aging setup.
        /// </summary>
        internal void HandleCharacterSprite()
        {
            CharacterInfo current = AnimComp.GetFirstCharacterInfo();
            AgingSetup aging = current != null ? CharacterManager.GetAgingCharacter(current) : null;
            // Nothing changes when the first character has no aging setup.
            if (aging == null)
                return;
            int id = -1;
            switch (GetSpriteLifeStage())
            {
                case LifeStages.Baby: id = aging.BabyID; break;
                case LifeStages.Child: id = aging.ChildID; break;
                case LifeStages.Adult: id = aging.AdultID; break;
                // An elder with no elder character (ElderID -1) keeps the adult one.
                case LifeStages.Elder: id = aging.ElderID != -1 ? aging.ElderID : aging.AdultID; break;
            }
            // Swaps only when the stage's character differs from the current one, so repeat calls
            // leave the animation info alone.
            if (id >= 0 && CharacterManager.Characters[id] != current)
                AnimComp.SetAnimInfo(CharacterManager.Characters[id]);
        }

        /// <summary>
        /// The life stage whose character the sim is drawn with.
        /// </summary>
        internal virtual LifeStages GetSpriteLifeStage()
        {
            return LifeStage;
        }

        /// <summary>
        /// Sizes the sim, its shadow and its talk position from its character.
        /// </summary>

        internal void SetupBasedOnCharacterInfo()
        {
            CharacterInfo info = AnimComp.GetFirstCharacterInfo();
            animInfo = info;
            // The character size is doubled. For example, a 24x32 character gives a 48x64 sim and
            // a 40x64 shadow, capped at 40 wide and centred at offset (4,5). Talk is then placed
            // at (44,32).
            Point size = info.GetSize() * new Point(2);
            Rectangle collision = info.CollisionRectangle;
            moveComp.ChangeSize(size.X, size.Y, collision.Width, collision.Height);
            ShadowSize = new Point(Math.Min(size.X, 40), size.Y);
            ShadowOffset = new Point(size.X / 2 - ShadowSize.X / 2, 5);
            moveComp.Shadow = new Rectangle(ShadowOffset, ShadowSize);
            talkComponent.relativePosition = new Point(size.X - 4, size.Y / 2);

        }

        internal void DrawShadow(BaseGame game)
        {
            DrawShadow(game, moveComp.Location.Location);
        }

        internal void DrawShadow(BaseGame game, Point location)
        {
            // Uses the same shadow rule as Draw: none while floating, and while asleep only when
            // ShowShadowAsleep is set.
            if (ShowShadow && !floating && (!Sleeping || ShowShadowAsleep))
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(Sleeping ? SLEEP_SHADOW_IDX : SHADOW_IDX),
                    new Rectangle(location + ShadowOffset, ShadowSize), Color.White);
        }

        /// <summary>
        /// Every sim with a home needs a bed and a toilet of that home; each takes the first one
        /// found in the pool, or null when there is none.
        /// </summary>
        internal Dictionary<MarkerType, PrefabObject> GetRequiredMarkers(Dictionary<PrefabObject, ScriptableGameObject> pool)
        {
            Dictionary<MarkerType, PrefabObject> markers = new Dictionary<MarkerType, PrefabObject>();
            // Each type starts as null. It is filled from the first pool entry, in the
            // dictionary's enumeration order, that matches and whose HomeID equals AssociatedHome.
            // A level marker of that type or a Bed or Outhouse interactable both match.
            foreach (MarkerType type in new[] { MarkerType.SLEEPING, MarkerType.TOILET })
            {
                markers[type] = null;
                foreach (KeyValuePair<PrefabObject, ScriptableGameObject> kvp in pool)
                {
                    InteractableObject interact = kvp.Value as InteractableObject;
                    ScriptObject_LevelMarker marker = kvp.Value as ScriptObject_LevelMarker;
                    bool matches = (marker != null && marker.typeOfMarker == type)
                        || (interact != null && interact.type == (type == MarkerType.SLEEPING ? InteractType.Bed : InteractType.Outhouse));
                    if (matches && kvp.Key.HomeID == AssociatedHome)
                    {
                        markers[type] = kvp.Key;
                        break;
                    }
                }
            }
            return markers;
        }
    }
}

