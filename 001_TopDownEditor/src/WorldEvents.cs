/*
 * Implements several world events driven by the calendar and by the player's map and position.
 * FairyRingEvent listens for pickup bounce messages and turns apples that land inside a fairy-ring
 * region into rotten apples. FaeMarketEvent runs a market on set days and hours: it gathers the
 * level's stalls, tops up shoppers, adds one seller per stall, and sends them all away in Cleanup.
 * FuneralEvent plays a region-specific cutscene when the player reaches the right area on the
 * date, or drops itself after hour 18. SummertideEvent owes one sacrifice per ten-year cycle and
 * settles it either in a cutscene or off screen.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    public class FairyRingEvent : WorldEvent
    {
        /// <summary>
        /// Maps each level that has a ring to its FAIRY_RING region, filled in Init.
        /// </summary>
        Dictionary<LevelLookup, LevelRegion> FairyRings = new Dictionary<LevelLookup, LevelRegion>();

        public FairyRingEvent()
        {
        }

        internal override void Init()
        {
            base.Init();

            // Dictionary.Add throws on a duplicate key, so Init can run only once per instance.
            AddFairyRing(LevelLookup.Cowpat_Farm);
            AddFairyRing(LevelLookup.Candlewych_Village);
            AddFairyRing(LevelLookup.Testy_Acres);

            // Bounces are handled only once Init has run.
            GlobalMessageService.Subscribe(this, new Action<PickupableObjectBounceMessage>(this.OnPickupableObjectBounce));
        }

        private void AddFairyRing(LevelLookup level)
        {
            FairyRings.Add(level, LevelRegionManager.GetRegion((int)level, "FAIRY_RING"));
        }

        private void OnPickupableObjectBounce(PickupableObjectBounceMessage message)
        {
            // Ignores bounces on maps without a ring, then any bounce outside the ring polygon.
            if (FairyRings.ContainsKey((LevelLookup)GameStatePlayGame.GetCurrentMapID()))
            {
                if (!FairyRings[(LevelLookup)GameStatePlayGame.GetCurrentMapID()].Polygon.PointInside(message.Object.Location.Location, false))
                {
                    return;
                }

                // Swaps the apple for a rotten apple with the same star rating at the same spot;
                // other items are left alone.
                if (message.Object.IsItemID(ItemLookup.Apple))
                {
                    GameStatePlayGame.currentMap.RemoveDynamicGameObject(message.Object);
                    var newThing = LootManager.GetNewPickupableBasedOnID(ItemLookup.Rotten_Apple, message.Object.StarRating);
                    newThing.UpdateLocation(message.Object.Location.Location);
                    GameStatePlayGame.currentMap.AddDynamicGameObject(newThing);
                }
            }
        }

        internal override WorldEventType GetEventType()
        {
            return WorldEventType.FAIRYRING;
        }

        public override bool ShouldDrawOnMap()
        {
            return false;
        }

        internal override void Cleanup()
        {
            base.Cleanup();
        }

        internal override bool ShouldActivate()
        {
            // Active at all times, unlike FaeMarketEvent, which has set days and hours.
            return true;
        }
    }

    public class FaeMarketEvent : WorldEvent
    {
        /// <summary>
        /// Shopper target: while the count is below 10, one shopper is added per update.
        /// </summary>
        private static int ENGAGED_PEOPLE = 10;
        /// <summary>
        /// Makes sure sellers are spawned only once per run; Init resets it.
        /// </summary>
        private bool createdSellers = false;

        /// <summary>
        /// Static and shared by every instance. Update points it at this instance's list while this
        /// market's map is loaded.
        /// </summary>
        public static List<InteractableObject> StallList = new List<InteractableObject>();
        private List<InteractableObject> LocalStallList = new List<InteractableObject>();

        public FaeMarketEvent(LevelLookup location)
        {
            this.LocationID = location;
        }

        internal override void Init()
        {
            base.Init();
            // Clears stalls from an earlier run before scanning again. If the market map is not
            // loaded yet, the list stays empty and Update tries again.
            this.LocalStallList.Clear();
            createdSellers = false;
            UpdateStallList();
        }

        internal override WorldEventType GetEventType()
        {
            return WorldEventType.FAEMARKET;
        }

        public override bool ShouldDrawOnMap()
        {
            return true;
        }

        internal override Microsoft.Xna.Framework.Point GetLocation()
        {
            // Uses the first stall's position as the map marker, or Point.Zero until a stall has
            // been found.
            if (LocalStallList.Count > 0)
            {
                return LocalStallList[0].Location.Location;
            }
            return Microsoft.Xna.Framework.Point.Zero;
        }

        internal override int GetMapSprite()
        {
            return 23098;
        }

        internal override void Cleanup()
        {
            base.Cleanup();
            // Matches on behaviour only, so this sends away every temporary shopper and seller,
            // including those from other markets.
            for (int i = 0; i < SimManager.TemporarySims.Count; i++)
            {
                if (SimManager.TemporarySims[i].CurrentScriptedBehaviour == ScriptedBehaviours.GoodMarketShopper ||
                    SimManager.TemporarySims[i].CurrentScriptedBehaviour == ScriptedBehaviours.GoodMarketSeller)
                {
                    SimManager.TemporarySims[i].SetScriptedBehaviour(new SimOrder_TemporarySimLeaveLevel());
                }
            }
            for (int i = 0; i < LocalStallList.Count; i++)
            {
                // Empties only the stalls that are occupied.
                if (LocalStallList[i].Occupied)
                {
                    LocalStallList[i].LeftItem();
                    LocalStallList[i].stall.ClearItem();
                }
            }
        }

        private void UpdateStallList()
        {
            // Scans only while the market's own map is current, since stalls on other maps cannot
            // be found.
            if (GameStatePlayGame.IsCurrentMap(LocationID))
            {
                foreach (var item in GameStatePlayGame.currentMap.GameObjects)
                {
                    var rec = item as InteractableObject;
                    if (rec != null && rec.type == InteractType.Stall)
                    {
                        this.LocalStallList.Add(rec);
                    }
                }
            }
        }

        internal override void Update()
        {
            // Marks the event as ended once outside its hours, but the rest of this update still
            // runs.
            if (!ShouldActivate())
            {
                this.HasEnded = true;
            }

            if (!GameStatePlayGame.IsCurrentMap(LocationID))
            {
                return;
            }

            // Publishes this market's list as the shared one.
            StallList = LocalStallList;

            // Tries the scan again while the list is empty, for example when Init ran before the
            // map loaded, and shows a red banner if there are still no stalls.
            if (this.LocalStallList.Count == 0)
            {
                this.UpdateStallList();
                if (LocalStallList.Count == 0)
                {
                    BaseGame.AddBanner("No Stalls found in location", Microsoft.Xna.Framework.Color.Red);
                }
            }

            // On E_ergreen, if fewer than 10 GoodMarketShopper sims are present, one spawns at a
            // fixed point. Otherwise, if fewer than 10 people of any kind are in the level, one
            // spawns at the entrance. No more than one shopper is added per update.
            if (LocationID == LevelLookup.E_ergreen && SimManager.GetPeopleInLevelWithScript(GameStatePlayGame.GetCurrentMapID(), ScriptedBehaviours.GoodMarketShopper) < ENGAGED_PEOPLE)
            {
                int refInt;
                SimManager.AddTemporarySim(SimManager.CreateScriptedNPC(new Microsoft.Xna.Framework.Point(1754, 2498), ScriptedBehaviours.GoodMarketShopper, SimManager.RandomGender(), SimManager.GrabRandomOutOfHavenCharacter(this.GetRegion(), out refInt, false)));
            }
            else if (SimManager.GetPeopleInLevel(GameStatePlayGame.GetCurrentMapID()) < ENGAGED_PEOPLE)
            {
                int refInt;
                SimManager.AddTemporarySim(SimManager.CreateScriptedNPC(GameStatePlayGame.FindLevelEntrance(), ScriptedBehaviours.GoodMarketShopper, SimManager.RandomGender(), SimManager.GrabRandomOutOfHavenCharacter(this.GetRegion(), out refInt, false)));
            }

            // Runs once, after at least one stall is known: one seller per stall, each entering
            // from the level exit.
            if (!createdSellers && LocalStallList.Count > 0)
            {
                for (int i = 0; i < LocalStallList.Count; i++)
                {
                    int refInt;
                    SimManager.AddTemporarySim(SimManager.CreateSimForGoodMarketStall(GameStatePlayGame.FindLevelExit(), LocalStallList[i], SimManager.RandomGender(), SimManager.GrabRandomOutOfHavenCharacter(this.GetRegion(), out refInt, false)));
                }
                createdSellers = true;
            }
        }

        private RegionRep GetRegion()
        {
            // Cabaret_Du_Fae draws characters from TIRNANOG; every other location uses EVERGREEN.
            if (LocationID == LevelLookup.Cabaret_Du_Fae)
            {
                return RegionRep.TIRNANOG;
            }
            return RegionRep.EVERGREEN;
        }

        internal override bool ShouldActivate()
        {
            if (LocationID == LevelLookup.Cabaret_Du_Fae)
            {
                // Open from hour 20 of day 10 until hour 4 of day 11, inclusive. Other locations
                // use days 3 and 4 with the same hours. The season is not checked, so the market
                // repeats every season.
                return (GameStatePlayGame.CURRENT_DAY == 10 && GameStatePlayGame.TimeOfDay >= 20) || (GameStatePlayGame.CURRENT_DAY == 11 && GameStatePlayGame.TimeOfDay <= 4);
            }
            return (GameStatePlayGame.CURRENT_DAY == 3 && GameStatePlayGame.TimeOfDay >= 20) || (GameStatePlayGame.CURRENT_DAY == 4 && GameStatePlayGame.TimeOfDay <= 4);
        }
    }

    public class FuneralEvent
    {
        /// <summary>
        /// Trigger rectangles in map coordinates, one for each region's funeral map.
        /// </summary>
        private static Rectangle ValeArea = new Rectangle(4681, 2467, 1279, 1093);
        private static Rectangle SummerdownArea = new Rectangle(5384, 3464, 1208, 1177);
        private static Rectangle MellowArea = new Rectangle(6762, 2766, 1615, 1323);

        /// <summary>
        /// The sim's unique ID, used to look it up in PermanentSimLookup.
        /// </summary>
        public int SimID;
        public IngameCalendarDate Date;
        public RegionRep region;

        public FuneralEvent()
        {
        }

        public FuneralEvent(int npcID, IngameCalendarDate date)
        {
            this.SimID = npcID;
            // The region is taken from the sim when the event is created, so the ID must already
            // be in PermanentSimLookup.
            this.region = SimManager.PermanentSimLookup[npcID].GetAssociatedRegionRep();
            this.Date = date;
        }

        public void Update()
        {
            // Each region has its own map, area and cutscene, and all three fill the
            // NPCFuneralOutlaneT1 tag with the name. The cutscene needs the player on that map on
            // the date, between hours 6 and 18, touching the area. After hour 18 on the date the
            // funeral is dropped unseen. Any other region does nothing and the entry stays.
            switch (region)
            {
                case RegionRep.VALE:
                    if (GameStatePlayGame.IsCurrentMap(LevelLookup.Burial_Grounds) && GameStatePlayGame.IsTimeBetween(6, 18) && Date.IsInGameDate() && GameStatePlayGame.player.MovementComp.ActualCollision.Intersects(ValeArea))
                    {
                        GameStatePlayGame.StartCutscene(CutsceneID.NPCFuneralBurialGrounds.ToString());
                        GameStatePlayGame.CutsceneThing.AddTagSubstitute("NPCFuneralOutlaneT1", SimManager.PermanentSimLookup[SimID].Name);
                        // Removes itself from the save's funeral list, so that list changes while
                        // this Update is running.
                        GameStatePlayGame.saveData.ActiveEventList.Funerals.Remove(this);
                    }
                    else if (GameStatePlayGame.TimeOfDay > 18 && Date.IsInGameDate())
                    {
                        GameStatePlayGame.saveData.ActiveEventList.Funerals.Remove(this);
                    }
                    break;
                case RegionRep.SUMMERDOWN:
                    if (GameStatePlayGame.IsCurrentMap(LevelLookup.FestField) && GameStatePlayGame.IsTimeBetween(6, 18) && Date.IsInGameDate() && GameStatePlayGame.player.MovementComp.ActualCollision.Intersects(SummerdownArea))
                    {
                        GameStatePlayGame.StartCutscene(CutsceneID.NPCFuneralFestfield.ToString());
                        GameStatePlayGame.CutsceneThing.AddTagSubstitute("NPCFuneralOutlaneT1", SimManager.PermanentSimLookup[SimID].Name);
                        GameStatePlayGame.saveData.ActiveEventList.Funerals.Remove(this);
                    }
                    else if (GameStatePlayGame.TimeOfDay > 18 && Date.IsInGameDate())
                    {
                        GameStatePlayGame.saveData.ActiveEventList.Funerals.Remove(this);
                    }
                    break;
                case RegionRep.MELLOWFIELDS:
                    if (GameStatePlayGame.IsCurrentMap(LevelLookup.Outlane) && GameStatePlayGame.IsTimeBetween(6, 18) && Date.IsInGameDate() && GameStatePlayGame.player.MovementComp.ActualCollision.Intersects(MellowArea))
                    {
                        GameStatePlayGame.StartCutscene(CutsceneID.NPCFuneralOutlane.ToString());
                        GameStatePlayGame.CutsceneThing.AddTagSubstitute("NPCFuneralOutlaneT1", SimManager.PermanentSimLookup[SimID].Name);
                        GameStatePlayGame.saveData.ActiveEventList.Funerals.Remove(this);
                    }
                    else if (GameStatePlayGame.TimeOfDay > 18 && Date.IsInGameDate())
                    {
                        GameStatePlayGame.saveData.ActiveEventList.Funerals.Remove(this);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    static class SummertideEvent
    {
        /// <summary>
        /// The area on Festival_Green the player must overlap to start the repeat cutscene.
        /// </summary>
        public static Rectangle TriggerArea = new Rectangle(3447, 1920, 1250, 820);

        /// <summary>
        /// The pair shown in the current cutscene, set by SetupForSummertideRepeatCutscene.
        /// </summary>
        internal static int CurrentChoice1, CurrentChoice2;

        internal static void SetupForSummertideRepeatCutscene()
        {
            // Adds negative IDs -1, -2 and so on until exactly one sacrifice is pending, so missed
            // cycles count as done. In year 31 with none recorded, 4 are pending; -1, -2 and -3
            // are added, leaving 1.
            int i = -1;
            while (GetPendingSummertideSacrificeCount() > 1)
            {
                GameStatePlayGame.saveData.SummertideChosen.Add(i);
                i--;
            }
            {
                bool chooseLeft;
                GetChoices(out CurrentChoice1, out CurrentChoice2, out chooseLeft);
                GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Choice1", GetCharacter(CurrentChoice1));
                GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Choice2", GetCharacter(CurrentChoice2));
                // Sacrifice and Spared are opposite picks from the same pair. The sacrifice is
                // saved straight away in the next line, before the cutscene plays.
                GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Sacrifice", GetCharacter(chooseLeft ? CurrentChoice1 : CurrentChoice2));
                GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Spared", GetCharacter(chooseLeft ? CurrentChoice2 : CurrentChoice1));
                GameStatePlayGame.saveData.AddSummertideChosen(chooseLeft ? CurrentChoice1 : CurrentChoice2);
            }

        }

        private static void GetChoices(out int choice1, out int choice2, out bool chooseLeft)
        {
            // Years 11, 21, 31, 41 and 51 use fixed pairs of sim IDs; any other year draws from
            // the eligible candidates.
            if (GameStatePlayGame.CURRENT_YEAR == 11)
            {
                choice1 = 17;
                choice2 = 18;
            }
            else if (GameStatePlayGame.CURRENT_YEAR == 21)
            {
                choice1 = 12;
                choice2 = 13;
            }
            else if (GameStatePlayGame.CURRENT_YEAR == 31)
            {
                choice1 = 9;
                choice2 = 8;
            }
            else if (GameStatePlayGame.CURRENT_YEAR == 41)
            {
                choice1 = 40;
                choice2 = 41;
            }
            else if (GameStatePlayGame.CURRENT_YEAR == 51)
            {
                choice1 = 23;
                choice2 = 24;
            }
            else
            {
                List<int> candidates = GrabPotentialCandidates();
                // Needs at least two candidates. Removing the first pick before drawing the second
                // makes the two different.
                int b = BaseGame.randgenerator.Next(candidates.Count);
                choice1 = candidates[b];
                candidates.RemoveAt(b);

                choice2 = candidates.GetRandomItem();
            }

            // If choice1 is the partner, choice2 is sacrificed, and if only choice2 is the
            // partner, choice1 is. A coin flip decides when neither is. If both are partners,
            // choice2 is sacrificed.
            if (GetCharacter(choice1).IsPartner())
            {
                chooseLeft = false;
            }
            else if (GetCharacter(choice2).IsPartner())
            {
                chooseLeft = true;
            }
            else
            {
                chooseLeft = BaseGame.randgenerator.Next(2) == 0;
            }
        }

        private static List<int> GrabPotentialCandidates()
        {
            List<int> candidates = new List<int>();
            for (int i = 0; i < SimManager.PermanentSims.Count; i++)
            {
                // Eligible sims are NPCs from the Vale, older than 40, not already chosen, not
                // player family, and neither a special secret character nor Herbert_Lemon.
                if (!GameStatePlayGame.saveData.SummertideChosen.Contains(SimManager.PermanentSims[i].UniqueID) &&
                    !UI_NPCOverview.SpecialSecretCharacter.Contains(SimManager.PermanentSims[i].UniqueID) &&
                    !SimManager.PermanentSims[i].IsNPC( NPCLookup.Herbert_Lemon) && 
                    SimManager.PermanentSims[i].IsNPC() &&
                    SimManager.PermanentSims[i].GetAssociatedRegionRep() == RegionRep.VALE &&
                    !SimManager.PermanentSims[i].IsPlayerFamily() &&
                    SimManager.PermanentSims[i].GetCurrentAge() > 40)
                {
                    candidates.Add(SimManager.PermanentSims[i].UniqueID);
                    System.Console.WriteLine("Candidate: " + SimManager.PermanentSims[i].Name);
                }
            }
            return candidates;
        }

        private static ScriptSimBase GetCharacter(int id)
        {
            // An unknown ID shows a red banner and falls back to the sim with ID 19, which must be
            // in the lookup as well.
            if (SimManager.PermanentSimLookup.ContainsKey(id))
            {
                return SimManager.PermanentSimLookup[id];
            }

            BaseGame.AddBanner("Failed to get character ID " + id, Microsoft.Xna.Framework.Color.Red);
            return SimManager.PermanentSimLookup[19];
        }

        internal static void StartSummertideRepeat()
        {
            GameStatePlayGame.StartCutscene("SummertideRepeat");

            // Caches the track if it is missing. It switches to the track only if the cache entry
            // is non-null with a valid file loaded, and then turns PlayNewMusic off.
            if (!MonoProtoFramework.Audio.NAudioMusicManager.CachedAudioMusic.ContainsKey("Mummer music"))
            {
                MonoProtoFramework.Audio.NAudioMusicManager.SetupCachedMusic("Mummer music", ConfigSetup.GetMusicVolume(), MonoProtoFramework.Audio.LoopingState.LOOP, OnEndVolumeZero.DoNothing, false);
            }
            if (MonoProtoFramework.Audio.NAudioMusicManager.CachedAudioMusic["Mummer music"] != null && MonoProtoFramework.Audio.NAudioMusicManager.CachedAudioMusic["Mummer music"].ValidAudioFileLoaded)
            {
                GameStatePlayGame.SwitchInTempMusic(MonoProtoFramework.Audio.NAudioMusicManager.CachedAudioMusic["Mummer music"], false, true);
                GameStatePlayGame.PlayNewMusic = false;
            }
        }

        internal static bool IsPendingSummertideSacrifice()
        {
            return GetPendingSummertideSacrificeCount() > 0;
        }

        internal static int GetPendingSummertideSacrificeCount()
        {
            // One sacrifice is due per decade, counting from year 1: (year-1)/10+1 gives 1 for
            // years 1 to 10, 2 for years 11 to 20, and so on. Those already recorded are
            // subtracted, so year 21 with two recorded leaves 3-2 = 1 pending.
            return ((GameStatePlayGame.CURRENT_YEAR - 1) / 10 + 1) - GameStatePlayGame.saveData.SummertideChosen.Count;
        }
        

        internal static bool IsSummertideTime()
        {
            // Day 14 of season 2 in a recurring year, between hours 9 and 18 as judged by
            // IsTimeBetween.
            return GameStatePlayGame.CURRENT_DAY == 14 && GameStatePlayGame.CURRENT_SEASON == 2 && IsRecurringSummertideYear() && GameStatePlayGame.IsTimeBetween(9, 18);
        }

        internal static bool IsRecurringSummertideYear()
        {
            // True in years 11, 21, 31 and so on; the > 1 check leaves out year 1.
            return GameStatePlayGame.CURRENT_YEAR > 1 && (GameStatePlayGame.CURRENT_YEAR - 1) % 10 == 0;
        }

        internal static void HandleNewHour()
        {
            if (IsRecurringSummertideYear() && IsPendingSummertideSacrifice())
            {
                // Once the festival window has passed (a later season, or day 14 of season 2 after
                // hour 18), each new hour settles one pending sacrifice off screen until none
                // remain.
                if (GameStatePlayGame.CURRENT_SEASON > 2 || (GameStatePlayGame.CURRENT_DAY == 14 && GameStatePlayGame.CURRENT_SEASON == 2 && GameStatePlayGame.TimeOfDay > 18))
                {
                    HandleOffscreenSummertide();
                }
            }
        }

        internal static void HandleInLevelSummertide()
        {
            // Preloads the music in recurring years so that StartSummertideRepeat finds it already
            // cached.
            if (SummertideEvent.IsRecurringSummertideYear())
            {
                if (!MonoProtoFramework.Audio.NAudioMusicManager.CachedAudioMusic.ContainsKey("Mummer music"))
                {
                    MonoProtoFramework.Audio.NAudioMusicManager.SetupCachedMusic("Mummer music", ConfigSetup.GetMusicVolume(), MonoProtoFramework.Audio.LoopingState.LOOP, OnEndVolumeZero.DoNothing, false);
                }
            }
            // Starts when the player is on Festival_Green, overlapping TriggerArea during festival
            // hours, with a sacrifice pending.
            if (GameStatePlayGame.IsCurrentMap(LevelLookup.Festival_Green) && SummertideEvent.IsSummertideTime() && SummertideEvent.IsPendingSummertideSacrifice() && GameStatePlayGame.player.MovementComp.Location.Intersects(TriggerArea))
            {
                SummertideEvent.StartSummertideRepeat();
            }
        }

        internal static void HandleOffscreenSummertide()
        {
            int choice1, choice2;
            bool chooseleft;
            GetChoices(out choice1, out choice2, out chooseleft);
            // Records the choice with no cutscene or character tags and leaves CurrentChoice1 and
            // CurrentChoice2 unchanged.
            GameStatePlayGame.saveData.AddSummertideChosen(chooseleft ? choice1 : choice2);
        }
    }
}
