/*
 * Runs animal races with betting: pig races here, and chicken and sheep races through the two
 * subclasses, each with its own map, schedule, start line and name list. RaceSetup draws a seed
 * and builds four named racers, each with its own RacingInfo. While the player is on the race map,
 * Update keeps a bookie and seven spectators present and drives a state machine. PrepareForRacing
 * records the bet and moves to START, and a 3 second countdown leads to DURING. Once SetResult has
 * given every racer a position, FINISH waits 2.5 seconds, settles the bet and builds the next
 * race.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using NAudio;
using NAudio.Wave;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using TopDownEditor.NewUI;

using MonoProtoFramework;

using Steamworks;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.Audio;
using Microsoft.Xna.Framework.Media;

namespace TopDownEditor
{
    public class PigRacingEvent : WorldEvent
    {
        /// <summary>
        /// Racers in enumeration order, which PrepareForRacing also uses to find the one bet on;
        /// AreAnimalsFinished treats a Position of -1 as still running.
        /// </summary>
        public Dictionary<ScriptSim_Animal, RacingInfo> AnimalsRacing = new Dictionary<ScriptSim_Animal, RacingInfo>();
        /// <summary>
        /// Drawn fresh in each RaceSetup and used to seed the one Random that every RacingInfo of
        /// that race is built with.
        /// </summary>
        public int randomSeed;

        public int destinationX = 4640;


        RaceState currentRaceState = RaceState.INACTIVE;
        public RaceState CurrentRaceState => currentRaceState;
        /// <summary>
        /// Seconds of total game time between the bet being placed and the race switching to
        /// DURING.
        /// </summary>
        const double START_RACE = 3;
        /// <summary>
        /// Seconds the finished race stays on camera before the bet is settled and the racers are
        /// reset.
        /// </summary>
        const double END_RACE = 2.5;

        int SPECTATOR_COUNT = 7;

        protected Point startPosition = new Point(3410, 3860);
        protected bool BookieSpawned = false;
        /// <summary>
        /// Compared with GetTypeName of permanent sims to reserve their names, and with a ridden
        /// sim in RidingAnimalMatchesType; subclasses replace it in Init.
        /// </summary>
        protected string animalType = "Pig";
        public Point BookieSpawnPoint = new Point(3400, 3590);
        protected ScriptSimBase bookie = null;
        protected List<string> nameList = null;

        public bool CanEnterRidingAnimal = true;


        internal override void Init()
        {
            base.Init();
            BookieSpawned = false;
            nameList = AnimalNameManager.Names["Pig"];
            RaceSetup();
        }

        internal override void Cleanup()
        {
            base.Cleanup();
            if (bookie != null)
            {
                // The bookie is told to leave rather than removed outright, and dropping the
                // reference lets a later visit create a new one.
                bookie.SetScriptedBehaviour(new SimOrder_TemporarySimLeaveLevel());
                bookie = null;
            }

            // All three race types use the PigRacingWatcher behaviour, so every such temporary
            // spectator is sent away here.
            for (int i = 0; i < SimManager.TemporarySims.Count; i++)
            {
                if (SimManager.TemporarySims[i].CurrentScriptedBehaviour == ScriptedBehaviours.PigRacingWatcher)
                {
                    SimManager.TemporarySims[i].SetScriptedBehaviour(new SimOrder_TemporarySimLeaveLevel());
                }
            }

            GameStatePlayGame.player.ClearViewingStatus();
        }

        internal override WorldEventType GetEventType()
        {
            return WorldEventType.PIGRACING;
        }

        public override bool ShouldDrawOnMap()
        {
            return true;
        }

        internal override Point GetLocation()
        {
            return BookieSpawnPoint;
        }

        internal override int GetMapSprite()
        {
            return 23099;
        }


        protected void RaceSetup()
        {
            // Setting the state back to INACTIVE here is also what ends a FINISH phase, because
            // FinishRaceUpdate calls this method.
            randomSeed = BaseGame.randgenerator.Next(Int32.MaxValue);
            currentRaceState = RaceState.INACTIVE;
            SetupAnimalsToRace();
        }

        protected virtual void SetupAnimalsToRace()
        {
            AnimalsRacing.Clear();

            List<ItemLookup> possibleRewards = new List<ItemLookup>();

            // Subclasses are tested first because a sheep or chicken race also passes the
            // PigRacingEvent check.
            if (this is SheepRacingEvent)
            {
                possibleRewards.AddRange(RacingInfo.SheepRewards);
            }
            else if (this is ChickenRacingEvent)
            {
                possibleRewards.AddRange(RacingInfo.ChickenRewards);
            }
            else if (this is PigRacingEvent)
            {
                possibleRewards.AddRange(RacingInfo.PigRewards);
            }
            else
            {
                BaseGame.AddBanner("No rewards set up for this type of race");
                for (int i = 0; i < 4; i++)
                    possibleRewards.Add(ItemLookup.Apple);
            }


            // All four RacingInfo objects receive this single generator, seeded from randomSeed,
            // and are built in lane order.
            Random random = new Random(randomSeed);

            for (int i = 0; i < 4; i++)
            {
                GetNewAnimal(i, possibleRewards, random);
            }

            // Names already carried by permanent sims of the same animal type are reserved, so no
            // racer takes one of them.
            HashSet<string> takenNames = new HashSet<string>();

            for (int i = 0; i < SimManager.PermanentSims.Count; i++)
            {
                if (SimManager.PermanentSims[i].GetTypeName() == this.animalType)
                {
                    takenNames.Add(SimManager.PermanentSims[i].Name);
                }
            }

            foreach (KeyValuePair<ScriptSim_Animal, RacingInfo> pair in AnimalsRacing)
            {
                string randomGenName = "Anon";

                // Indices of names that are still free; once every name is taken, the racer keeps
                // Anon, and Anon can repeat.
                List<int> possibleNameElems = new List<int>();
                for (int i = 0; i < nameList.Count; i++)
                {
                    if (!takenNames.Contains(nameList[i]))
                        possibleNameElems.Add(i);
                }
                if (possibleNameElems.Count > 0)
                {
                    // The name is drawn from the shared game generator, not the seeded one, so two
                    // races with equal seeds can still have different names.
                    randomGenName = nameList[possibleNameElems[BaseGame.randgenerator.Next(possibleNameElems.Count)]];
                }

                pair.Key.Name = randomGenName;
                // Recording the pick stops a later racer in this loop from drawing the same name.
                takenNames.Add(randomGenName);
            }

        }

        protected virtual void GetNewAnimal(int i, List<ItemLookup> prizePool, Random random)
        {
            // Racers stand in lanes 64 pixels apart below the start point; with the default start
            // of (3410, 3860), the lanes sit at Y 3860, 3924, 3988 and 4052.
            AnimalsRacing.Add(
                new ScriptSim_Animal(startPosition.X, startPosition.Y + (i * 64), AnimalType.Pig, GetRandomPig(), new SimRoutine(), ScriptedBehaviours.RacingAnimal),
                new RacingInfo(prizePool, random));
        }

        public static CharacterInfo GetRandomPig()
        {
            // Each of the four pig appearances is equally likely; Next(4) yields only 0 to 3, so
            // the return after the switch is not reached.
            switch (BaseGame.randgenerator.Next(4))
            {
                case 0:
                    return CharacterManager.GetCharacter("PigPink");
                case 1:
                    return CharacterManager.GetCharacter("PigBrown");
                case 2:
                    return CharacterManager.GetCharacter("PigWhite");
                case 3:
                    return CharacterManager.GetCharacter("PigNew");
            }
            return CharacterManager.GetCharacter("PigPink");
        }

        internal override bool ShouldActivate()
        {
            // Pig races run on days 4, 7 and 11, from hour 9 inclusive to hour 18 exclusive.
            if ((GameStatePlayGame.CURRENT_DAY == 4
                || GameStatePlayGame.CURRENT_DAY == 7
                || GameStatePlayGame.CURRENT_DAY == 11)
                && GameStatePlayGame.TimeOfDay >= 9 && GameStatePlayGame.TimeOfDay < 18)
            {
                return true;
            }

            return false;
        }

        internal override void Update()
        {
            // A race that has left INACTIVE keeps running after the schedule closes, and the event
            // is flagged as ended only once it is back to INACTIVE.
            if (!ShouldActivate() && currentRaceState == RaceState.INACTIVE)
            {
                HasEnded = true;
            }

            if (!GameStatePlayGame.IsCurrentMap((int)LocationID))
            {
                // Leaving the map resets the flag, so returning to it creates another bookie.
                BookieSpawned = false;
                return;
            }

            //Make sure bookie spawns
            if (!BookieSpawned)
            {
                bookie = SimManager.CreateScriptedNPC(BookieSpawnPoint, ScriptedBehaviours.RacingBookie, SimManager.RandomGender());
                bookie.Name = TextManager.Get("Name_Organiser");
                SimManager.AddTemporarySim(bookie);
                BookieSpawned = true;
            }
            //Manage watchers
            int watcherCount = SimManager.GetPeopleInLevelWithScript(GameStatePlayGame.GetCurrentMapID(), ScriptedBehaviours.PigRacingWatcher);
            // Starting at the current count tops the crowd up to seven. Each new spectator is
            // placed 60 pixels right of the bookie plus 100 to 118 pixels per index, and 100 to
            // 118 pixels below it. With the default bookie at X 3400, index 0 lands at X 3460 and
            // index 1 between 3560 and 3578.
            for (int i = watcherCount; i < SPECTATOR_COUNT; i++)
            {
                SimManager.AddTemporarySim(
                    SimManager.CreateScriptedNPCForCurrentHaven(new Point(BookieSpawnPoint.X + 60 + i * ((BaseGame.randgenerator.Next(10) * 2) + 100), BookieSpawnPoint.Y + 100 + (BaseGame.randgenerator.Next(10) * 2)), ScriptedBehaviours.PigRacingWatcher)
                );
            }


            // INACTIVE and any unknown state do nothing here; in this code the race leaves
            // INACTIVE only through PrepareForRacing.
            switch (currentRaceState)
            {
                default:
                case RaceState.INACTIVE:
                    break;
                case RaceState.START: StartRaceUpdate(); break;
                case RaceState.DURING: DuringRaceUpdate(); break;
                case RaceState.FINISH: FinishRaceUpdate(); break;
            }
        }

        /// <summary>
        /// Game-time seconds at which the current timed phase began; it is set when the bet is
        /// placed and again when the last racer finishes.
        /// </summary>
        double TimeStart = 0;

        void FinishRaceUpdate()
        {
            WatchRaceCamera();
            // Waits END_RACE seconds after the finish; a finish at 120.0 s is settled on the first
            // tick after 122.5 s.
            if (TimeStart + END_RACE < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                //End
                GameStatePlayGame.player.ClearViewingStatus();
                foreach (KeyValuePair<ScriptSim_Animal, RacingInfo> pair in AnimalsRacing)
                {
                    // Only racers the player staked on are settled. A first place shows the win
                    // text and the Prize item, and the dialogue's end action stores that item with
                    // the player. Any other place shows the loss text.
                    if (pair.Value.PlayerBetOn > 0)
                    {
                        if (pair.Value.Position == 1)
                        {
                            PickupableObject prize = new PickupableObject((ItemLookup)pair.Value.Prize);
                            GameStatePlayGame.player.eventsController.Add(EventType.WON_RACE, 0);
                            DialogueConversation conv = DialogueConversation.BeginWhenRootsClosed(GameStatePlayGame.player.TargetedSim, DialogueConversation.Modes.FullText, TextManager.Get("UI_RaceBet_YouWon"),false);
                            conv.ShowItem(prize.UniqueID);
                            conv.SetEndAction(() =>
                            {
                                UIManagerBase.Instance.RequestCloseRoot();
                                GameStatePlayGame.player.StoreObject(prize, true, false);
                            });
                            // Game time keeps running while the result dialogue is open.
                            conv.Root.IsPausingTime = false;
                        }
                        else
                        {
                            DialogueConversation conv = DialogueConversation.BeginWhenRootsClosed(GameStatePlayGame.player.TargetedSim, DialogueConversation.Modes.FullText, TextManager.Get("UI_RaceBet_YouLost"),false);
                            conv.Root.IsPausingTime = false;
                        }
                    }

                    // Every racer is removed from the level, whether bet on or not, before
                    // RaceSetup builds the next four.
                    SimManager.RemoveTemporarySim(pair.Key);
                }
                RaceSetup();
            }
        }

        void StartRaceUpdate()
        {
            WatchRaceCamera();
            // After START_RACE seconds the state moves to DURING and the race music is switched
            // in, which happens once because START is then left.
            if (TimeStart + START_RACE < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                SetRaceState(RaceState.DURING);

                NAudioMusicManager.SetupCachedMusic("AnimalRacing", ConfigSetup.GetMusicVolume(), LoopingState.LOOP);
                GameStatePlayGame.SwitchInTempMusic(NAudioMusicManager.CachedAudioMusic["AnimalRacing"]);
            }
        }


        void SetRaceState(RaceState newstate)
        {
            currentRaceState = newstate;
            GameStatePlayGame.log.AddEntry(LogEntryType.RACE_STATE, (int)newstate);
        }

        /// <summary>
        /// The camera follows the lead racer: the largest X among the racers, starting from 0. Its
        /// Y is held on the start line.
        /// </summary>
        void WatchRaceCamera()
        {
            //Camera adust
            int furthest = 0;
            int streetY = startPosition.Y;

            foreach (KeyValuePair<ScriptSim_Animal, RacingInfo> pair in AnimalsRacing)
            {
                if (pair.Key.moveComp.Location.X > furthest)
                    furthest = pair.Key.moveComp.Location.X;
            }
            // One branch hands the target to cameraAdjust.SmoothAway. The other sets the player's
            // camera offset to the distance from the player to that point and refreshes the
            // camera.
            if (Settings.General)
            {
                GameStatePlayGame.player.cameraAdjust.SmoothAway(new Point(furthest, streetY));
            }
            else
            {
                GameStatePlayGame.player.MovementComp.CameraOffset.X = furthest - GameStatePlayGame.player.MovementComp.Location.X;
                GameStatePlayGame.player.MovementComp.CameraOffset.Y = streetY - GameStatePlayGame.player.MovementComp.Location.Y;
                GameStatePlayGame.player.MovementComp.UpdateCameraPosition();
            }
        }

        void DuringRaceUpdate()
        {
            WatchRaceCamera();

            if (AreAnimalsFinished())
            {
                // This finish time starts the END_RACE wait that FinishRaceUpdate measures.
                TimeStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                currentRaceState = RaceState.FINISH;
            }
            else
            {
                //Race continues
                GameStatePlayGame.player.IsPlayerMode(PlayerMode.PigRacingWatch);
            }
        }

        bool AreAnimalsFinished()
        {
            foreach (KeyValuePair<ScriptSim_Animal, RacingInfo> pair in AnimalsRacing)
            {
                // A single racer still at -1 keeps the race going; an empty dictionary counts as
                // finished.
                if (pair.Value.Position == -1)
                    return false;
            }
            return true;
        }

        internal void PrepareForRacing(int animalToBetOn, int amount)
        {
            // index counts racers in enumeration order, so animalToBetOn 2 stakes the third racer,
            // and a value outside 0 to 3 places no bet.
            int index = 0;
            foreach (KeyValuePair<ScriptSim_Animal, RacingInfo> pair in AnimalsRacing)
            {
                // Racers are added to the level only here, and FinishRaceUpdate removes them
                // again.
                SimManager.AddTemporarySim(pair.Key);
                if (index == animalToBetOn)
                {
                    pair.Value.PlayerBetOn = amount;
                }
                index++;
            }
            currentRaceState = RaceState.START;

            TimeStart = BaseGame.gametime.TotalGameTime.TotalSeconds;

        }

        internal int GetResultPosition()
        {
            // Finds the lowest position no racer holds yet. After each hit the scan starts over,
            // so dictionary order does not matter. With positions 1 and 2 taken it returns 3, and
            // with none taken it returns 1.
            int pos = 1;
            bool takenPos = false;
            do
            {
                takenPos = false;

                foreach (KeyValuePair<ScriptSim_Animal, RacingInfo> pair in AnimalsRacing)
                {
                    if (pair.Value.Position == pos)
                    {
                        pos++;
                        takenPos = true;
                        break;
                    }
                }
            }
            while (takenPos);

            return pos;
        }

        internal void SetResult(ScriptSim_Animal sim, int result)
        {
            // A sim that is not in this race is ignored.
            if (AnimalsRacing.ContainsKey(sim))
            {
                AnimalsRacing[sim].Position = result;
            }
        }

        internal bool RidingAnimalMatchesType(ScriptSimBase ridingThis)
        {
            // Only Sheep and Pig races match a ridden animal; any other type, such as Chicken,
            // returns false.
            switch (animalType)
            {
                case "Sheep":
                    return ridingThis.GetTypeName() == "Sheep";
                case "Pig":
                    return ridingThis.GetTypeName() == "Pig";
            }

            return false;
        }
    }

    public class ChickenRacingEvent : PigRacingEvent
    {
        internal override void Init()
        {
            // base.Init has already built a pig race with pig names and pig positions. The fields
            // below replace those values, and the RaceSetup at the end rebuilds the racers from
            // them, so they must be set before that call.
            base.Init();

            LocationID = LevelLookup.FestField;
            BookieSpawned = false;
            BookieSpawnPoint = new Point(2676, 3880);
            animalType = "Chicken";
            nameList = AnimalNameManager.Names[animalType];
            startPosition = new Point(2410, 4179);
            destinationX = 3670;
            CanEnterRidingAnimal = false;
            RaceSetup();
        }

        internal override WorldEventType GetEventType()
        {
            return WorldEventType.CHICKENRACING;
        }

        protected override void GetNewAnimal(int i, List<ItemLookup> prizePool, Random random)
        {
            // Every chicken uses the same Chicken character; lanes are still 64 pixels apart from
            // this course's start.
            AnimalsRacing.Add(
                new ScriptSim_Animal(startPosition.X, startPosition.Y + (i * 64), AnimalType.Chicken, CharacterManager.GetCharacter("Chicken"), new SimRoutine(), ScriptedBehaviours.RacingAnimal),
                new RacingInfo(prizePool, random));
        }

        internal override bool ShouldActivate()
        {
            // Chicken races run on days 2, 7 and 9, from hour 9 inclusive to hour 18 exclusive.
            if ((GameStatePlayGame.CURRENT_DAY == 2
                || GameStatePlayGame.CURRENT_DAY == 7
                || GameStatePlayGame.CURRENT_DAY == 9)
                && GameStatePlayGame.TimeOfDay >= 9 && GameStatePlayGame.TimeOfDay < 18)
            {
                return true;
            }

            return false;
        }
    }

    public class SheepRacingEvent : PigRacingEvent
    {
        internal override void Init()
        {
            // As in the chicken race, the pig setup from base.Init is replaced by the RaceSetup
            // below once the sheep values are in place.
            base.Init();

            LocationID = LevelLookup.FineFayre;
            BookieSpawned = false;
            BookieSpawnPoint = new Point(1468, 2140);
            animalType = "Sheep";
            nameList = AnimalNameManager.Names[animalType];
            startPosition = new Point(1297, 2356);
            destinationX = 2479;
            RaceSetup();
        }

        internal override WorldEventType GetEventType()
        {
            return WorldEventType.SHEEPRACING;
        }

        protected override void GetNewAnimal(int i, List<ItemLookup> prizePool, Random random)
        {
            // Each sheep takes one of two appearances with even odds from the shared generator.
            AnimalsRacing.Add(
                new ScriptSim_Animal(startPosition.X, startPosition.Y + (i * 64), AnimalType.Sheep, ((BaseGame.randgenerator.Next(2) == 1) ? CharacterManager.GetCharacter("Sheep1") : CharacterManager.GetCharacter("Sheep2")), new SimRoutine(), ScriptedBehaviours.RacingAnimal),
                new RacingInfo(prizePool, random));
        }

        internal override bool ShouldActivate()
        {
            // Sheep races run on days 3, 7 and 10, from hour 9 inclusive to hour 18 exclusive.
            if ((GameStatePlayGame.CURRENT_DAY == 3
                || GameStatePlayGame.CURRENT_DAY == 7
                || GameStatePlayGame.CURRENT_DAY == 10)
                && GameStatePlayGame.TimeOfDay >= 9 && GameStatePlayGame.TimeOfDay < 18)
            {
                return true;
            }

            return false;
        }
    }


}
