/*
 * Base behaviour for sims: a personality is bound to one sim through Init, and each Update decides
 * which order goes on top of sim.BrainOrders. The default Update handles following, narcolepsy and
 * forced sleep first, then either an NPC timetable keyed on the hour with toilet trips, or an
 * animal routine of waking, attacking, toilet, hunger and ball play. Subclasses override Update
 * and LetOutOfBottle, and pets call PetSharedUpdate with their own weighted activities.
 * LaxativeEffect raises ToiletUrgency and sets expectedToiletHour, HandleHunger moves that hour
 * while eating, and the toilet branches reset both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimPersonality
    {
        public bool ChasesFood;
        public bool AttacksPlayer;
        protected int NarcoEffectCount = 0;
        protected bool Narcoleptic = false;
        internal bool UnderLaxativeEffect = false;
        /// <summary>
        /// NPCs gain a point on a 1 in 100 roll per update and go once it exceeds 10; other sims
        /// gain points only under laxative and go at 10 or more.
        /// </summary>
        protected int ToiletUrgency;
        /// <summary>
        /// Hour of the NPC's last toilet trip; -1 until the first one.
        /// </summary>
        public int lastToiletHour=-1;
        /// <summary>
        /// Game hour at which an animal goes to the toilet; -1 means none is due.
        /// </summary>
        protected int expectedToiletHour = -1;
        protected int SleepTime = 22;
        /// <summary>
        /// Static, so all personalities share the rise hour, while SleepTime belongs to each
        /// instance.
        /// </summary>
        public static int SIM_RISE_TIME = 7;


        protected bool toldToFollow;
        public bool ToldToFollow
        {
            get { return toldToFollow; }
            set { toldToFollow = value; }
        }

        protected int ForcedSleepTimeRemaining;
        protected ScriptSimBase sim;

        /// <summary>
        /// Must run before Update or any helper here, since they all go through sim; Setup runs
        /// after sim is set, so overrides can use it.
        /// </summary>
        public void Init(ScriptSimBase sim)
        {
            this.sim = sim;
            Setup();
        }

        /// <summary>
        /// Runs once the sim is bound, for personalities that prepare something for it.
        /// </summary>
        internal virtual void Setup()
        {
        }

        /// <summary>The animal types this pet chases; none by default.</summary>
        public virtual List<AnimalType> GetPetChaseAnimalTypes()
        {
            return NoAnimalTypes;
        }

        /// <summary>The animal types this pet scares; none by default.</summary>
        public virtual List<AnimalType> GetPetScareAnimalTypes()
        {
            return NoAnimalTypes;
        }

        /// <summary>
        /// One empty list is returned by both getters of every personality that does not override
        /// them.
        /// </summary>
        private static readonly List<AnimalType> NoAnimalTypes = new List<AnimalType>();

        public virtual bool IsPickupableObjectInteresting(PickupableObject pickupableObject)
        {
            return false;
        }

        internal virtual void Update()
        {
            if (toldToFollow)
            {
                HandleHunger();
                return;
            }
            // Narcolepsy keeps counting during forced sleep, but not while following.
            HandleNarcolepsy();
            if (ForcedSleepTimeRemaining > 0)
            {
                HandleForceSleep();
                return;
            }

            // Lute music only sets the counter here; the forced sleep itself starts on the next
            // update.
            if (GameStatePlayGame.player.PlayingMusic == MusicPlayingType.LuteSleep && sim.IsPlayerVisible(300))
                ForcedSleepTimeRemaining = 2;

            // While a narco sleep is on top, none of the routines below run.
            if (sim.BrainOrders.IsTop<SimOrder_NarcoSleep>())
                return;

            if (sim is ScriptSim_NPC)
            {
                // No trip during night sleep or within 5 hours of the last, by plain hour
                // difference. After a trip at 10, the next may come at 16 or later, or at 4 or
                // earlier; the initial -1 allows one from hour 5.
                if (!sim.BrainOrders.IsTop<SimOrder_NPCSleep>() && Math.Abs(lastToiletHour - GameStatePlayGame.TimeOfDay)>5)
                {
                    ToiletUrgency += BaseGame.randgenerator.Next(100)==1?1:0;
                    if (ToiletUrgency>10)
                    {
                        sim.BrainOrders.PushToTop<SimOrder_NPCPoop>();
                        lastToiletHour = GameStatePlayGame.TimeOfDay;
                        // Under laxative the count restarts at 9, so two successful rolls bring
                        // the next trip instead of eleven; each trip ends the laxative on a 10 in
                        // 100 roll.
                        ToiletUrgency = UnderLaxativeEffect?9:0;
                        if (UnderLaxativeEffect && BaseGame.randgenerator.Next(100) < 10)
                        {
                            UnderLaxativeEffect = false;
                        }

                    }
                }

                // The timetable waits while a toilet order is on top.
                if (!sim.BrainOrders.IsTop<SimOrder_NPCPoop>())
                {
                    // With the defaults, 7 and 22, the timetable runs: sleep from 22 and up to 7,
                    // work 8 to 12, food at 13, work 14 to 18, food at 19 and 20, home at 21.
                    if (GameStatePlayGame.TimeOfDay >= SleepTime &&
                       (SIM_RISE_TIME<SleepTime || GameStatePlayGame.TimeOfDay < SIM_RISE_TIME))
                    {
                        if (!sim.BrainOrders.IsTop<SimOrder_NPCSleep>())
                        {
                            sim.SummaryInfo = "Sleepy";
                            sim.BrainOrders.PushToTop<SimOrder_NPCSleep>();
                        }

                    }
                    else if (GameStatePlayGame.TimeOfDay > 20)
                    {
                        //evening
                        if (!sim.BrainOrders.IsTop<SimOrder_ReturnHome>())
                        {
                            sim.SummaryInfo = "Returning home";
                            sim.BrainOrders.PushToTop<SimOrder_ReturnHome>();
                        }

                    }
                    else if (GameStatePlayGame.TimeOfDay > 18)
                    {
                        //meal time
                        if (!sim.BrainOrders.IsTop<SimOrder_FindFood>())
                        {
                            sim.SummaryInfo = "Hungry";
                            sim.BrainOrders.PushToTop<SimOrder_FindFood>();
                        }
                    }
                    else if (GameStatePlayGame.TimeOfDay > 13)
                    {
                        //afternoon
                        if (!sim.BrainOrders.IsTop<SimOrder_Work>())
                        {
                            sim.SummaryInfo = "Worktime";
                            sim.BrainOrders.PushToTop<SimOrder_Work>();
                        }

                    }
                    else if (GameStatePlayGame.TimeOfDay > 12)
                    {
                        //meal time
                        if (!sim.BrainOrders.IsTop<SimOrder_FindFood>())
                        {
                            sim.SummaryInfo = "Hungry";
                            sim.BrainOrders.PushToTop<SimOrder_FindFood>();
                        }

                    }
                    else if (GameStatePlayGame.TimeOfDay > SIM_RISE_TIME)
                    {
                        //day
                        if (!sim.BrainOrders.IsTop<SimOrder_Work>())
                        {
                            // The yawn plays only in the first work hour, rise time plus one, and
                            // only when the NPC is on screen.
                            if (sim is ScriptSim_NPC && sim.IsOnScreen() && GameStatePlayGame.TimeOfDay == SIM_RISE_TIME + 1)
                                SoundManager.PlaySound("Yawn");
                            sim.SummaryInfo = "Worktime";
                            sim.BrainOrders.PushToTop<SimOrder_Work>();
                        }

                    }
                    else
                    {
                        //night
                        if (!sim.BrainOrders.IsTop<SimOrder_NPCSleep>())
                        {
                            sim.SummaryInfo = "Sleepy";
                            sim.BrainOrders.PushToTop<SimOrder_NPCSleep>();
                        }
                    }

                }
            }
            else
            {
                if (UnderLaxativeEffect)
                {
                    // Other sims build urgency only under laxative, on a 1 in 100 roll per update.
                    ToiletUrgency += BaseGame.randgenerator.Next(100)==0?1:0;
                }
                if (GameStatePlayGame.TimeOfDay >= SIM_RISE_TIME)
                {
                    // Once rise time has come, a sleeping animal wakes and does nothing else this
                    // update. Between SleepTime and midnight this branch neither removes nor
                    // pushes Sleep.
                    if (sim.BrainOrders.IsTop<SimOrder_Sleep>() && GameStatePlayGame.TimeOfDay >= SIM_RISE_TIME && GameStatePlayGame.TimeOfDay < SleepTime)
                    {
                        //no more sleep
                        sim.BrainOrders.RemoveAndCleanup<SimOrder_Sleep>();
                        return;
                    }
                    // Attacking comes before toilet, hunger and play. With both weapons and
                    // neither order on top, ranged is pushed and then melee above it in the same
                    // update.
                    if (sim.MetConditionsForAttacking())
                    {
                        if (!sim.BrainOrders.IsTop<SimOrder_AttackRanged>() && sim.RangedWeapon != null)
                        {
                            sim.BrainOrders.PushToTop<SimOrder_AttackRanged>();
                        }

                        if (!sim.BrainOrders.IsTop<SimOrder_AttackMelee>() && sim.MeleeWeapon != null)
                        {
                            sim.BrainOrders.PushToTop<SimOrder_AttackMelee>();
                            return;
                        }
                    }
                    else if (expectedToiletHour == GameStatePlayGame.TimeOfDay || ToiletUrgency >= 10)
                    {
                        // A due hour or an urgency of 10 starts the trip. The due hour is cleared;
                        // urgency resets only when it caused the trip, to 9 under laxative, and a
                        // 95 in 100 roll decides whether the laxative is on afterwards.
                        if (!sim.BrainOrders.IsTop<SimOrder_Poop>())
                        {
                            sim.SummaryInfo = "Needs loo";
                            sim.BrainOrders.PushToTop<SimOrder_Poop>();
                            expectedToiletHour = -1;
                            if (ToiletUrgency >= 10)
                            {
                                ToiletUrgency = UnderLaxativeEffect?9:0;
                                UnderLaxativeEffect = BaseGame.randgenerator.Next(100)<95;
                            }
                        }
                    }
                    else if (sim.FullnessLevel < 5)
                    {
                        // Fullness under 5 leads here, but HandleHunger acts only when ChasesFood
                        // is also set.
                        HandleHunger();
                    }
                    else if (!sim.BrainOrders.IsTop<SimOrder_DogPlayBall>() && IsDog())
                    {
                        sim.SummaryInfo = "Wants to play ball!";
                        // Dogs and cats push their play order whenever nothing above applies and
                        // it is not already on top.
                        sim.BrainOrders.PushToTop<SimOrder_DogPlayBall>();
                    }
                    else if (!sim.BrainOrders.IsTop<SimOrder_CatPlayBall>() && IsCat())
                    {
                        sim.SummaryInfo = "Wants to play ball!";
                        sim.BrainOrders.PushToTop<SimOrder_CatPlayBall>();
                    }
                }
                else
                {
                    // Before SIM_RISE_TIME animals are put to sleep.
                    if (!sim.BrainOrders.IsTop<SimOrder_Sleep>())
                    {
                        sim.SummaryInfo = "Sleepy";
                        sim.BrainOrders.PushToTop<SimOrder_Sleep>();
                    }

                }
            }
        }

        /// <summary>
        /// Narcolepsy lasts for NarcoEffectCount updates (5000 from ActivateNarcolepsy), not game
        /// hours; while it lasts there is a 1 in 500 chance per update of dropping into narco sleep.
        /// </summary>
        protected void HandleNarcolepsy()
        {
            if (NarcoEffectCount > 0)
            {
                NarcoEffectCount--;
                if (NarcoEffectCount == 0)
                    Narcoleptic = false;
            }
            // The roll also runs while a narco sleep is already on top, and a hit pushes it again.
            if (Narcoleptic && BaseGame.randgenerator.Next(500) == 1)
            {
                sim.BrainOrders.PushToTop<SimOrder_NarcoSleep>();
            }
        }

        /// <summary>
        /// Keeps the sim asleep while ForcedSleepTimeRemaining lasts, counting it down each game
        /// hour.
        /// </summary>
        protected void HandleForceSleep()
        {
            if (!sim.BrainOrders.IsTop<SimOrder_Sleep>())
            {
                sim.ClearDestination();
                sim.BrainOrders.PushToTop<SimOrder_Sleep>();
                if (sim is ScriptSim_NPC && sim.IsOnScreen())
                    SoundManager.PlaySound("Yawn");
                sim.SummaryInfo = "Forced Sleep";
            }
            // The status text changes on each hour change: it reads Hungry only when the count
            // reaches 0 with fullness under 5, and Idle otherwise, even while sleep goes on.
            if (GameStatePlayGame.HourChanged)
            {
                ForcedSleepTimeRemaining--;
                if (ForcedSleepTimeRemaining == 0 && sim.FullnessLevel<5)
                    sim.SummaryInfo = "Hungry";
                else
                    sim.SummaryInfo = "Idle";
            }
        }

        /// <summary>
        /// Sends an animal to relieve itself (the order drops its poop), then clears the expected
        /// hour and the urgency; under laxative the urgency stays at 9 and the effect usually
        /// carries on. The map keeps its droppings as plain areas, so collectable and poopType
        /// are not kept.
        /// </summary>
        protected void HandleToilet(bool collectable, BottleContent poopType)
        {
            if (!sim.BrainOrders.IsTop<SimOrder_Poop>())
            {
                sim.SummaryInfo = "Needs loo";
                sim.BrainOrders.PushToTop<SimOrder_Poop>();
                // Both the sim's own expected hour and this personality's are cleared.
                sim.expectedToiletHour = -1;
                expectedToiletHour = -1;
                if (ToiletUrgency >= 10)
                {
                    ToiletUrgency = UnderLaxativeEffect ? 9 : 0;
                    UnderLaxativeEffect = BaseGame.randgenerator.Next(100) < 95;
                }
            }
        }

        /// <summary>
        /// The shared update of pets. Following, staying, forced sleep and night sleep come first,
        /// as for the other animals. Otherwise, once the running order lets pet AI interrupt it (or
        /// there is none), the pet follows a player carrying something it likes (its food, or one
        /// of fetchItems), and else starts its next activity picked by weight.
        /// </summary>
        protected void PetSharedUpdate(WeightedChoice<PetActivityType> activityChoice, List<ItemLookup> fetchItems)
        {
            HandleNarcolepsy();
            // The STAY order counts as following, so a staying pet only deals with hunger.
            if (toldToFollow || sim.BrainOrders.IsTopOrder(SimActivity.STAY))
            {
                HandleHunger();
                return;
            }
            if (ForcedSleepTimeRemaining > 0)
            {
                HandleForceSleep();
                return;
            }
            if (GameStatePlayGame.player.PlayingMusic == MusicPlayingType.LuteSleep && sim.IsPlayerVisible(300))
            {
                ForcedSleepTimeRemaining = 2;
                return;
            }
            // Uses the sim's own SleepTime and RiseTime. With rise 7 and sleep 22 the pet sleeps
            // from 22 and before 7; with rise 10 and sleep 2 it sleeps from 2 up to 9.
            if (GameStatePlayGame.TimeOfDay >= sim.SleepTime && (sim.RiseTime < sim.SleepTime || GameStatePlayGame.TimeOfDay < sim.RiseTime)
                || (sim.RiseTime < sim.SleepTime && GameStatePlayGame.TimeOfDay < sim.RiseTime))
            {
                if (!sim.BrainOrders.IsTop<SimOrder_Sleep>())
                {
                    sim.ClearDestination();
                    sim.BrainOrders.PushToTop<SimOrder_Sleep>();
                }
                return;
            }
            // Outside the sleep window a leftover Sleep order is removed, and the pet waits one
            // update before choosing anything else.
            if (sim.BrainOrders.IsTop<SimOrder_Sleep>())
            {
                sim.BrainOrders.RemoveAndCleanup<SimOrder_Sleep>();
                return;
            }
            if (sim.FullnessLevel < 5 && ChasesFood)
            {
                HandleHunger();
                return;
            }

            // An order that does not let pet AI interrupt it keeps the pet busy; the follow check
            // below can replace an interruptible one.
            SimOrder top = sim.BrainOrders.GetTop();
            if (top != null && !top.PetAICanInterrupt())
                return;

            PickupableObject held = GameStatePlayGame.player.ActionComponent.objInHands;
            // Fetch items count only when they are in the player's hands, matched by item lookup.
            if ((IsPlayerCarryingSomethingILike() || (fetchItems != null && held != null && fetchItems.Contains(held.GetItemLookup()))) && sim.IsPlayerVisible(400))
            {
                if (!sim.BrainOrders.IsTop<SimOrder_FollowObjectILike>())
                    sim.BrainOrders.PushTopOrder(new SimOrder_FollowObjectILike());
                return;
            }
            // A new activity is chosen only when no order is running at all.
            if (top != null)
                return;

            bool onCurrentMap = sim.CurrentLevel == GameStatePlayGame.GetCurrentMapID();
            // If the chosen activity finds no target, nothing is pushed, and another choice is
            // made on the next update.
            PetActivityType activity = activityChoice.Choose();
            switch (activity)
            {
                case PetActivityType.InterestPoint:
                    // Next(2, 6) yields 2 to 5; the last argument is two map tiles.
                    if (onCurrentMap && GameStatePlayGame.currentMap.MapInterestPoints.Count > 0)
                        sim.BrainOrders.PushTopOrder(new SimOrder_WanderToInterestPoint(GameStatePlayGame.currentMap.MapInterestPoints.GetRandomItem(), BaseGame.randgenerator.Next(2, 6), TopDownMap.ACTUAL_TILE_SIZE * 2));
                    break;
                case PetActivityType.ScareAnimal:
                case PetActivityType.ChaseAnimal:
                    bool scare = activity == PetActivityType.ScareAnimal;
                    List<AnimalType> types = scare ? GetPetScareAnimalTypes() : GetPetChaseAnimalTypes();
                    // Candidates are other animals on the same level within 500, of a listed type,
                    // whose own top order is absent or interruptible; with the default empty lists
                    // none qualify.
                    List<ScriptSimBase> targets = SimManager.GetAllActiveSims().FindAll(other => other != sim && other.CurrentLevel == sim.CurrentLevel
                        && other is ScriptSim_Animal animal && types.Contains(animal.animalType) && Vector2.Distance(other.moveComp.Centre, sim.moveComp.Centre) < 500
                        && (other.BrainOrders.GetTop() == null || other.BrainOrders.GetTop().PetAICanInterrupt()));
                    if (targets.Count > 0)
                        sim.BrainOrders.PushTopOrder(scare ? (SimOrder)new SimOrder_ScareSim(targets.GetRandomItem()) : new SimOrder_PetChase(true, targets.GetRandomItem()));
                    break;
                case PetActivityType.TempSleep:
                    // Next(1, 3) yields 1 or 2.
                    sim.BrainOrders.PushTopOrder(new SimOrder_PetSleep(PET_SLEEP_REGION, BaseGame.randgenerator.Next(1, 3)));
                    break;
                case PetActivityType.WatchFish:
                    // The nearest fish is found first and then accepted only within 600; off the
                    // current map no fish is looked for.
                    GameObject_Fish fish = onCurrentMap ? GameStatePlayGame.currentMap.DynamicGameObjects.OfType<GameObject_Fish>()
                        .OrderBy(f => Vector2.Distance(f.Location.Center.ToVector2(), sim.moveComp.Centre)).FirstOrDefault() : null;
                    if (fish != null && Vector2.Distance(fish.Location.Center.ToVector2(), sim.moveComp.Centre) < 600)
                        sim.BrainOrders.PushTopOrder(new SimOrder_WatchFish(fish));
                    break;
                default:
                    // Idles for 3 to 8 seconds.
                    sim.BrainOrders.PushTopOrder(new SimOrder_IdleForSeconds(BaseGame.randgenerator.Next(3, 9)));
                    break;
            }
        }

        /// <summary>
        /// Pets take a nap in a level region whose name holds this.
        /// </summary>
        public const string PET_SLEEP_REGION = "Sleep";

        protected void HandleHunger()
        {
            if (sim.FullnessLevel < 5 && ChasesFood)
            {
                sim.SummaryInfo = "Hungry";
                if (!sim.BrainOrders.IsTop<SimOrder_EatFood>())
                {
                    // The ChaseFood order is fetched or added so its Range can set the search
                    // radius for both food and spills.
                    SimOrder_ChaseFood FoodCheckOrder = sim.BrainOrders.GetOrAdd<SimOrder_ChaseFood>();
                    if (ChasesFood && GameStatePlayGame.CheckForNearbyAvailableObject(sim.moveComp.Location, FoodCheckOrder.Range, sim.FavouredFoodType) != null)
                    {
                        sim.BrainOrders.PushToTop<SimOrder_ChaseFood>();
                    }
                    else if (ChasesFood && GameStatePlayGame.CheckForNearbySpill(sim.moveComp.Location, FoodCheckOrder.Range, sim.FavouredSpillType) != null)
                    {
                        sim.BrainOrders.PushToTop<SimOrder_DrinkSpill>();
                    }
                    else if (!sim.BrainOrders.IsTop<SimOrder_ChaseFood>() && IsPlayerCarryingFoodILike() && sim.IsPlayerVisible(500))
                    {
                        // A player with liked food who is visible within 500 is followed, unless
                        // the pet already follows by either order.
                        if (!sim.BrainOrders.IsTop<SimOrder_FollowPlayer>() && !sim.BrainOrders.IsTop<SimOrder_FollowPlayerAndFindDigSpots>())
                            sim.BrainOrders.PushToTop<SimOrder_FollowPlayer>();
                    }
                    else if (!toldToFollow && sim.BrainOrders.IsTop<SimOrder_FollowPlayer>())
                    {
                        // When nothing else applies and the pet follows without being told to, the
                        // follow ends and it heads home.
                        sim.BrainOrders.Remove<SimOrder_FollowPlayer>();
                        sim.BrainOrders.PushToTop<SimOrder_ReturnHome>();
                    }
                }
                else
                {
                    // Each update spent eating while still hungry sets the expected toilet hour
                    // five hours ahead again.
                    SetExpectedToiletHour(5);
                }
            }
        }

        protected bool IsPlayerCarryingFoodILike()
        {
            // Liked food is either the bottle content the sim is attracted to, in the player's
            // button slots, or a pickup of its favoured food type held in the player's hands.
            return GameStatePlayGame.player.buttonSlots.Carrying(sim.AttractedToBottleContent) ||
                   (GameStatePlayGame.player.ActionComponent.objInHands != null &&
                    GameStatePlayGame.player.ActionComponent.objInHands.pickupType == sim.FavouredFoodType);
        }

        /// <summary>
        /// Food the sim likes, something it finds interesting, or one of its liked items.
        /// </summary>
        internal bool IsPlayerCarryingSomethingILike()
        {
            PickupableObject held = GameStatePlayGame.player.ActionComponent.objInHands;
            return IsPlayerCarryingFoodILike() || (held != null && (IsPickupableObjectInteresting(held) || sim.GetLikes().Contains(held.UniqueID)));
        }

        /// <summary>
        /// Makes the sim sleep for the hours; 0 wakes it now.
        /// </summary>
        internal void ForceSleep(int hours)
        {
            ForcedSleepTimeRemaining = hours;
            if (hours == 0)
            {
                sim.BrainOrders.RemoveAndCleanup<SimOrder_Sleep>();
                sim.Sleeping = false;
            }
        }

        /// <summary>
        /// Stops following the player; the follow slot is left for its owner to clear.
        /// </summary>
        internal void StopFollowing()
        {
            toldToFollow = false;
            sim.BrainOrders.RemoveAndCleanup<SimOrder_FollowPlayerAndFindDigSpots>();
            sim.BrainOrders.RemoveAndCleanup<SimOrder_FollowPlayer>();
        }

        internal virtual void LetOutOfBottle()

        {
        }

        private void SetExpectedToiletHour(int hourstill)
        {
            expectedToiletHour = GameStatePlayGame.TimeOfDay + hourstill;
            // Hours do not wrap past midnight: at 21, plus 5 gives 26, which becomes 23, and a
            // result before SIM_RISE_TIME, such as 6, becomes 9.
            if (expectedToiletHour > 24)
                expectedToiletHour = 23;
            if (expectedToiletHour < SIM_RISE_TIME)
                expectedToiletHour = SIM_RISE_TIME + 2;
        }

        private bool IsDog()
        {
            ScriptSim_Animal anim = sim as ScriptSim_Animal;
            return anim != null && anim.animalType==AnimalType.Dog;
        }

        private bool IsCat()
        {
            ScriptSim_Animal anim = sim as ScriptSim_Animal;
            return anim != null && anim.animalType == AnimalType.Cat;
        }

        internal void LaxativeEffect()
        {
            // Starting from an urgency of 0, an animal goes at the next hour or once two laxative
            // rolls lift urgency to 10, whichever comes first.
            ToiletUrgency += 8;
            SetExpectedToiletHour(1);
            UnderLaxativeEffect = true;
        }

        internal void ActivateNarcolepsy()
        {
            NarcoEffectCount = 5000;
            Narcoleptic = true;
        }

        internal virtual void ToggleFollowOverride()
        {
            toldToFollow = !toldToFollow;
            if (toldToFollow)
            {
                // Dogs follow with the dig-spot variant; switching off drops both follow orders
                // and sends the sim home.
                if (IsDog())
                    sim.BrainOrders.PushToTop<SimOrder_FollowPlayerAndFindDigSpots>();
                else
                    sim.BrainOrders.PushToTop<SimOrder_FollowPlayer>();
            }
            else
            {
                sim.BrainOrders.RemoveAndCleanup<SimOrder_FollowPlayerAndFindDigSpots>();
                sim.BrainOrders.RemoveAndCleanup<SimOrder_FollowPlayer>();
                sim.BrainOrders.PushToTop<SimOrder_ReturnHome>();
            }
        }

        /// <summary>
        /// Stops following and makes the pet stay on the level the player is on.
        /// </summary>
        internal virtual void ToggleFollowToStay()
        {
            toldToFollow = false;
            sim.BrainOrders.RemoveAndCleanup<SimOrder_FollowPlayerAndFindDigSpots>();
            sim.BrainOrders.RemoveAndCleanup<SimOrder_FollowPlayer>();
            sim.BrainOrders.PushToTop<SimOrder_StayWhilePlayerIsInLevel>();
        }

        internal void Insomnia()
        {
            // With SleepTime 0 the NPC night test reduces to hours before SIM_RISE_TIME;
            // PetSharedUpdate is unaffected, since it reads the sim's own SleepTime.
            SleepTime = 0;
        }

    }
}
