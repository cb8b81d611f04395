/*
 * Keeps the saved record for each sim in a generational simulation and turns it into a live NPC,
 * and picks a sim's item likes and hates from its personality type. Records sit in the save data's
 * GenerationsSimSaveData dictionary, keyed by sim ID. FromNPC builds or fetches a record from a
 * running NPC, and CreateNPC goes the other way: it builds the NPC and registers it with the sim
 * manager, an NPCInfo preset, a role routine and the living list. The NPC, NPCInfo and HomeRegion
 * properties resolve through global lookups, so they only work once that registration has
 * happened. GetLikes and GetHates fill pooled lists by personality, pad them with random items,
 * then draw a random subset of the requested size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    /// <summary>
    /// Ten base stats, each defaulting to 10; GetTraitsFromStats passes them in a fixed order to
    /// ScriptSim_NPC's static conversion, with true as the last argument.
    /// </summary>
    public class GenerationsSimDataStats
    {
        public int BASE_INTELLIGENCE = 10;
        public int BASE_STRENGTH = 10;
        public int BASE_STAMINA = 10;
        public int BASE_BARTER = 10;
        public int BASE_CHARM = 10;
        public int BASE_ACCURACY = 10;
        public int BASE_CONSTITUTION = 10;
        public int BASE_TOUGHNESS = 10;
        public int BASE_SPEED = 10;
        public int BASE_VIRILITY = 10;

        internal List<ItemTrait> GetTraitsFromStats()
        {
            return ScriptSim_NPC.GetTraitsFromStats(BASE_INTELLIGENCE,
                                                    BASE_STRENGTH,
                                                    BASE_STAMINA,
                                                    BASE_BARTER,
                                                    BASE_CHARM,
                                                    BASE_ACCURACY,
                                                    BASE_CONSTITUTION,
                                                    BASE_TOUGHNESS,
                                                    BASE_SPEED,
                                                    BASE_VIRILITY, true);
        }
    }

    /// <summary>
    /// Stored sim record: the fields are written to XML, and the computed properties are marked
    /// XmlIgnore so they are rebuilt from live game state after a load.
    /// </summary>
    public class GenerationsSimData
    {
        public int ID;
        public int HouseID;
        public string FirstName;
        public string FamilyName;
        public Gender Gender;
        public Birthdate Birthdate;
        public Birthdate DeathDate;
        public Point SpawnPosition;
        public SimRoleType SimRoleType;
        public WorkMarkerType WorkMarkerType;
        public GenerationsPersonalityType GenerationsPersonalityType;

        public bool IsDead;

        /// <summary>
        /// Parent and spouse links start at -1 and keep that value until assigned.
        /// </summary>
        public int Parent1ID = -1;
        public int Parent2ID = -1;
        public int SpouseID = -1;

        public GenerationsSimDataStats BaseStats = new GenerationsSimDataStats();

        public SimGenerationsStoryData StoryData;
        public bool ExcludeLifeSim;
        public bool CanMoveHouse = true;
        /// <summary>
        /// Routine, RelatedFamilies, Traits, Likes and Hates are created empty for every instance,
        /// so callers can add to them without a null check.
        /// </summary>
        public List<SimActivity> Routine = new List<SimActivity>();
        public List<string> RelatedFamilies = new List<string>();
        public List<int> Traits = new List<int>();

        // likes are a list of item types.
        // item type is category
        public List<int> Likes = new List<int>();

        // same as likes except
        // these are items the sim hates
        public List<int> Hates = new List<int>();
        public List<SimPersonalities> SimPersonalities = new List<SimPersonalities>();

        public int AdultSpriteID;
        public int SkinColor;
        public int HairColor;
        public int ClothesColor;

        [XmlIgnore]
        public ScriptSim_NPC NPC
        {
            get
            {
                // The lookup is by this record's ID, and the "as" cast yields null if the
                // registered entry is not a ScriptSim_NPC.
                return SimManager.PermanentSimLookup[ID] as ScriptSim_NPC;
            }
        }

        [XmlIgnore]
        public int CurrentAge => Birthdate.GetCurrentAgeAsOfToday();

        [XmlIgnore]
        public string Name => FirstName + " " + FamilyName;

        /// <summary>
        /// Goes through NPC, so the sim must be registered and its NPCInfoPreset must be a valid
        /// index into InfoPresets.
        /// </summary>
        [XmlIgnore]
        public NPCInfo NPCInfo => NPCInfoManager.InfoPresets[NPC.NPCInfoPreset];
        [XmlIgnore]
        public RegionRep HomeRegion => GameStatePlayGame.Overview.GetRegionForLevel(NPC.AssociatedLevel);

        /// <summary>
        /// The three age bands split every age between them: below KidChange is a baby, KidChange
        /// up to but not including AdultChange is a kid, and AdultChange or more is an adult. Each
        /// call works out CurrentAge again from today's date. These properties are read-only, so
        /// XmlSerializer skips them even without XmlIgnore.
        /// </summary>
        public bool IsBaby => CurrentAge < ScriptSim_NPC.KidChange;
        public bool IsKid => CurrentAge >= ScriptSim_NPC.KidChange && CurrentAge < ScriptSim_NPC.AdultChange;
        public bool IsAdult => CurrentAge >= ScriptSim_NPC.AdultChange;

        /// <summary>
        /// Throws instead of returning null when no record has this ID.
        /// </summary>
        public static GenerationsSimData FromID(int id)
        {
            if (GameStatePlayGame.saveData.GenerationsSimSaveData.TryGetValue(id, out GenerationsSimData data))
            {
                return data;
            }
            throw new Exception(string.Format("Couldn't find sim data at id {0}", id));
        }

        /// <summary>
        /// Returns the stored record if there is one. Otherwise it builds a new record from the
        /// NPC's DOB, gender and home, the aging setup's base colours and the preset's traits,
        /// likes and hates. The record is stored only when save is true, so an unsaved call returns
        /// a detached record and the next call builds another.
        /// </summary>
        public static GenerationsSimData FromNPC(ScriptSim_NPC npc, bool save = false)
        {
            if (GameStatePlayGame.saveData.GenerationsSimSaveData.TryGetValue(npc.UniqueID, out var data))
            {
                return data;
            }
            else
            {
                var as_setup = npc.GetAgingSetup();
                data = new GenerationsSimData
                {
                    ID = npc.UniqueID,
                    Birthdate = npc.saveData.DOB,
                    Gender = npc.SimGender,
                    HouseID = npc.AssociatedHome,
                };
                if (as_setup != null)
                {
                    data.SkinColor = as_setup.BaseSkin;
                    data.HairColor = as_setup.BaseHair;
                }
                // Bounds check on the preset index; a negative or too-large index leaves Traits,
                // Likes and Hates empty.
                if (npc.NPCInfoPreset >= 0 && npc.NPCInfoPreset < NPCInfoManager.InfoPresets.Count)
                {
                    var npc_info = NPCInfoManager.InfoPresets[npc.NPCInfoPreset];
                    data.Traits.AddRange(npc_info.Traits);
                    data.Likes.AddRange(npc_info.Likes);
                    data.Hates.AddRange(npc_info.Hates);
                }
                if (save)
                {
                    GameStatePlayGame.saveData.GenerationsSimSaveData.Add(npc.UniqueID, data);
                }
                return data;
            }
        }

        /// <summary>
        /// Scans the presets in order for the first one whose NPCID equals this ID. When none
        /// matches it returns null and sets index to -1.
        /// </summary>
        private NPCInfo GetNPCInfo(out int index)
        {
            for (int i = 0; i < NPCInfoManager.InfoPresets.Count; i++)
            {
                var info = NPCInfoManager.InfoPresets[i];
                if (info.NPCID == ID)
                {
                    index = i;
                    return info;
                }
            }
            index = -1;
            return null;
        }

        /// <summary>
        /// Copies the ten base stats into the matching preset, then calls SetupStats so the NPC
        /// takes up the new values. It does nothing when no preset matches.
        /// </summary>
        public void UpdateInfoBaseStats()
        {
            var info = GetNPCInfo(out var index);
            if (info == null)
            {
                return;
            }

            info.BASE_INTELLIGENCE = BaseStats.BASE_INTELLIGENCE;
            info.BASE_STRENGTH = BaseStats.BASE_STRENGTH;
            info.BASE_STAMINA = BaseStats.BASE_STAMINA;
            info.BASE_BARTER = BaseStats.BASE_BARTER;
            info.BASE_CHARM = BaseStats.BASE_CHARM;
            info.BASE_ACCURACY = BaseStats.BASE_ACCURACY;
            info.BASE_CONSTITUTION = BaseStats.BASE_CONSTITUTION;
            info.BASE_TOUGHNESS = BaseStats.BASE_TOUGHNESS;
            info.BASE_SPEED = BaseStats.BASE_SPEED;
            info.BASE_VIRILITY = BaseStats.BASE_VIRILITY;

            NPC.SetupStats();
        }

        public ScriptSim_NPC CreateNPC(bool updateBaseStats)
        {
            // The aging setup is found by AdultSpriteID, and its Adult entry is passed to the
            // constructor; HouseID must be a key in HomeLookup.
            var aging_setup = CharacterManager.GetAgingSetupByAdultID(AdultSpriteID);
            ScriptSim_NPC new_npc = new ScriptSim_NPC((int)SpawnPosition.X,
                                                      (int)SpawnPosition.Y,
                                                      aging_setup.Adult,
                                                      new SimRoutine());
            // Points the new routine back at its owner before any role routine is assigned.
            new_npc.routine.Sim = new_npc;
            var new_home = GameStatePlayGame.Overview.HomeLookup[HouseID];

            new_npc.Name = FirstName + " " + FamilyName;
            new_npc.UniqueID = ID;
            new_npc.SimGender = Gender;
            new_npc.AssociatedLevel = new_home.HomeLevel;
            new_npc.AssociatedHome = new_home.UID;
            new_npc.CurrentLevel = new_home.HomeLevel;
            // The NPC starts active only when its home level is the map currently loaded.
            new_npc.Active = new_npc.CurrentLevel == GameStatePlayGame.GetCurrentMapID();
            new_npc.Dead = IsDead;
            new_npc.saveData.DOB = Birthdate;

            new_npc.saveData.SkinColor = SkinColor;
            new_npc.saveData.HairColor = HairColor;
            new_npc.saveData.ClothesColor = ClothesColor;
            new_npc.saveData.Personalities.Clear();
            new_npc.saveData.Personalities.AddRange(SimPersonalities);

            // Reuses an existing preset for this ID. Otherwise it creates one and appends it, so
            // the NPC's NPCInfoPreset always points at a valid index.
            NPCInfo npcInfo = GetNPCInfo(out var index);
            if(npcInfo != null)
            {
                new_npc.NPCInfoPreset = index;
            }
            else
            {
                // The new preset is given this record's own Likes, Hates and Traits lists, not
                // copies, so a later change to either object shows up in both.
                npcInfo = new NPCInfo
                {
                    NPCID = ID,
                    Likes = Likes,
                    Hates = Hates,
                    Traits = Traits,
                    Birthdate = new IngameCalendarDate
                    {
                        Day = Birthdate.day,
                        Season = Birthdate.season
                    },
                    WorkType = (int)WorkMarkerType
                };
                NPCInfoManager.InfoPresets.Add(npcInfo);
                new_npc.NPCInfoPreset = NPCInfoManager.InfoPresets.IndexOf(npcInfo);
            }

            // Registers the NPC before its role routine is set, so the NPC property can resolve it
            // from here on.
            SimManager.AddPermanentSim(new_npc, true);
            bool controlsHome = false;
            // A head of family always controls the home and always updates base stats, whatever
            // updateBaseStats was passed in.
            if (SimRoleType == SimRoleType.HeadOfFamily)
            {
                controlsHome = true;
                updateBaseStats = true;
            }
            SimRoleManager.SetNewSimRoleRoutine(new_npc,
                                                controlsHome,
                                                updateBaseStats,
                                                this);

            // Replaces the WorkType set from WorkMarkerType with the one mapped to the role; a
            // role with no mapping gets 0.
            if (SimRoleManager.WorkMarkersByRole.TryGetValue(SimRoleType, out var workType))
            {
                npcInfo.WorkType = (int)workType;
            }
            else
            {
                npcInfo.WorkType = 0;
            }
            // The sprite is handled before SetupBasedOnCharacterInfo runs.
            new_npc.HandleCharacterSprite();
            new_npc.SetupBasedOnCharacterInfo();
            // Dead sims are still registered as permanent sims but are left out of the living
            // generations list.
            if(!IsDead)
            {
                GameStatePlayGame.GenerationsManager.CurrentLivingGenerationsNPCs.Add(new_npc);
            }
            return new_npc;
        }

        /// <summary>
        /// Re-rolls the routine for a sim that is already registered. Unlike CreateNPC it always
        /// passes true for home control, and it resets the work type from the role in the same way.
        /// </summary>
        public void GetNewRoutine(bool updateBaseStats)
        {
            SimRoleManager.SetNewSimRoleRoutine(NPC, true, updateBaseStats, this);
            if (SimRoleManager.WorkMarkersByRole.TryGetValue(SimRoleType, out var workType))
            {
                NPCInfo.WorkType = (int)workType;
            }
            else
            {
                NPCInfo.WorkType = 0;
            }
        }
    }

    public static class GenerationsPersonalityManager
    {
        /// <summary>
        /// Rents a pooled list and clears it, because a rented list may still hold earlier items.
        /// It adds the items of the categories that match the personality; Vegan and Veggie get the
        /// same fruit and vegetables, and types without a case start empty. Each category list is
        /// returned to the pool once copied.
        /// </summary>
        public static List<ItemLookup> GetLikes(GenerationsPersonalityType type, int count = 3)
        {
            var likes = GlobalObjectPool<List<ItemLookup>>.Rent();
            likes.Clear();
            switch (type)
            {
                case GenerationsPersonalityType.SweetTooth:
                    {
                        var puddings = AnnualCompetitionManager.GetItemsByType(PickupType.MADE_PUDDING, LootTableIDLookup.LikeDislikeExclusions);
                        likes.AddRange(puddings);
                        GlobalObjectPool.Return(puddings);
                    }
                    break;
                case GenerationsPersonalityType.Vegan:
                    {
                        var fruits = AnnualCompetitionManager.GetItemsByType(PickupType.FRUIT, LootTableIDLookup.LikeDislikeExclusions);
                        likes.AddRange(fruits);
                        GlobalObjectPool.Return(fruits);
                        var veggies = AnnualCompetitionManager.GetItemsByType(PickupType.VEG, LootTableIDLookup.LikeDislikeExclusions);
                        likes.AddRange(veggies);
                        GlobalObjectPool.Return(veggies);
                    }
                    break;
                case GenerationsPersonalityType.Veggie:
                    {
                        var fruits = AnnualCompetitionManager.GetItemsByType(PickupType.FRUIT, LootTableIDLookup.LikeDislikeExclusions);
                        likes.AddRange(fruits);
                        GlobalObjectPool.Return(fruits);
                        var veggies = AnnualCompetitionManager.GetItemsByType(PickupType.VEG, LootTableIDLookup.LikeDislikeExclusions);
                        likes.AddRange(veggies);
                        GlobalObjectPool.Return(veggies);
                    }
                    break;
                case GenerationsPersonalityType.Carnivore:
                    {
                        var meats = AnnualCompetitionManager.GetItemsByType(PickupType.MEAT, LootTableIDLookup.LikeDislikeExclusions);
                        likes.AddRange(meats);
                        GlobalObjectPool.Return(meats);
                    }
                    break;
                case GenerationsPersonalityType.FruitFiend:
                    {
                        var fruits = AnnualCompetitionManager.GetItemsByType(PickupType.FRUIT, LootTableIDLookup.LikeDislikeExclusions);
                        likes.AddRange(fruits);
                        GlobalObjectPool.Return(fruits);
                    }
                    break;
                case GenerationsPersonalityType.Slob:
                    {
                        var food = AnnualCompetitionManager.GetItemsByType(PickupType.MADE_FOOD, LootTableIDLookup.LikeDislikeExclusions);
                        likes.AddRange(food);
                        GlobalObjectPool.Return(food);
                    }
                    break;
                case GenerationsPersonalityType.EasyGoing:
                    {
                        var food = AnnualCompetitionManager.GetItemsByType(PickupType.MADE_FOOD, LootTableIDLookup.LikeDislikeExclusions);
                        likes.AddRange(food);
                        GlobalObjectPool.Return(food);
                    }
                    break;
            }
            // Pads with random like/dislike items, skipping duplicates, until there are at least
            // count candidates.
            while (likes.Count < count)
            {
                var randomItem = SimSaveData.GetRandomItemForLikeDislike();

                if (likes.Contains((ItemLookup)randomItem))
                {
                    continue;
                }
                likes.Add((ItemLookup)randomItem);
            }
            // Picks count distinct items at random. Each pick is removed from the candidates, so
            // with 10 puddings and a count of 3 the result is 3 different puddings.
            var use_likes = new List<ItemLookup>();
            while (use_likes.Count < count)
            {
                var rand_like = likes.GetRandomItem(GameStatePlayGame.GenerationsManager.RNG);
                if (!use_likes.Contains(rand_like))
                {
                    likes.Remove(rand_like);
                    use_likes.Add(rand_like);
                }
            }
            // The pooled list goes back to the pool, and the caller owns the new result list.
            GlobalObjectPool.Return(likes);
            return use_likes;
        }

        /// <summary>
        /// Starts from meat for Vegan and Veggie and from nothing for other types. Any liked item
        /// is removed so that likes and hates never overlap, then random padding skips items that
        /// are already liked or hated. The final pick draws count distinct items the same way
        /// GetLikes does.
        /// </summary>
        public static List<ItemLookup> GetHates(GenerationsPersonalityType type,
                                                List<int> likes,
                                                int count = 3)
        {
            var hates = GlobalObjectPool<List<ItemLookup>>.Rent();
            hates.Clear();
            switch (type)
            {
                case GenerationsPersonalityType.Vegan:
                    {
                        var meats = AnnualCompetitionManager.GetItemsByType(PickupType.MEAT, LootTableIDLookup.LikeDislikeExclusions);
                        hates.AddRange(meats);
                        GlobalObjectPool.Return(meats);
                    }
                    break;
                case GenerationsPersonalityType.Veggie:
                    {
                        var meats = AnnualCompetitionManager.GetItemsByType(PickupType.MEAT, LootTableIDLookup.LikeDislikeExclusions);
                        hates.AddRange(meats);
                        GlobalObjectPool.Return(meats);
                    }
                    break;
            }
            foreach (var like in likes)
            {
                hates.Remove((ItemLookup)like);
            }
            while (hates.Count < count)
            {
                var randomItem = SimSaveData.GetRandomItemForLikeDislike();
                if (likes.Contains(randomItem) || hates.Contains((ItemLookup)randomItem))
                {
                    continue;
                }
                hates.Add((ItemLookup)randomItem);
            }
            var use_hates = new List<ItemLookup>();
            while (use_hates.Count < count)
            {
                var rand_hate = hates.GetRandomItem(GameStatePlayGame.GenerationsManager.RNG);
                if (!use_hates.Contains(rand_hate))
                {
                    hates.Remove(rand_hate);
                    use_hates.Add(rand_hate);
                }
            }
            GlobalObjectPool.Return(hates);
            return use_hates;
        }
    }
}
