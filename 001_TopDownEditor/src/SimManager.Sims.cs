using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// Finding sims by ID, home, level and region, making the visitors events and shops call for,
    /// and saving sims and insects.
    /// </summary>
    public partial class SimManager
    {
        #region Lookups
        private static Dictionary<int, ScriptSimBase> permanentSimLookup = new Dictionary<int, ScriptSimBase>();

        /// <summary>
        /// The permanent sims by UniqueID, rebuilt whenever the list has changed size.
        /// </summary>
        public static Dictionary<int, ScriptSimBase> PermanentSimLookup
        {
            get
            {
                if (permanentSimLookup.Count != PermanentSims.Count)
                {
                    permanentSimLookup.Clear();
                    foreach (ScriptSimBase sim in PermanentSims)
                    {
                        permanentSimLookup[sim.UniqueID] = sim;
                    }
                }
                return permanentSimLookup;
            }
        }

        /// <summary>
        /// The debug overview of the sims, open while not null.
        /// </summary>
        public static AIOverview aiOverview;

        internal static void ToggleAIOverview()
        {
            aiOverview = aiOverview == null ? new AIOverview() : null;
        }

        internal static ScriptSimBase GetSimFromPermOrTempLists(int uniqueID)
        {
            if (PermanentSimLookup.TryGetValue(uniqueID, out ScriptSimBase sim))
            {
                return sim;
            }
            return TemporarySims.FirstOrDefault(temp => temp.UniqueID == uniqueID);
        }

        /// <summary>
        /// The NPC with the ID, or null when there is none.
        /// </summary>
        internal static ScriptSim_NPC TryGettingNPC(int uniqueID)
        {
            return GetSimFromPermOrTempLists(uniqueID) as ScriptSim_NPC;
        }

        internal static List<ScriptSimBase> GetAllActiveSims()
        {
            return GetAllSims().Where(sim => sim.Active).ToList();
        }

        internal static ScriptSimBase FindTemporarySimWithScript(ScriptedBehaviours behaviour)
        {
            return TemporarySims.FirstOrDefault(sim => sim.CurrentScriptedBehaviour == behaviour);
        }

        /// <summary>
        /// The names of the permanent NPCs, in list order.
        /// </summary>
        internal static string[] GetPermanentNPCs()
        {
            return PermanentSims.OfType<ScriptSim_NPC>().Select(npc => npc.Name).ToArray();
        }

        /// <summary>
        /// The UniqueID of the permanent NPC with the name, or -1.
        /// </summary>
        internal static int GetCharacterID(string name)
        {
            ScriptSim_NPC npc = PermanentSims.OfType<ScriptSim_NPC>().FirstOrDefault(sim => sim.Name == name);
            return npc != null ? npc.UniqueID : -1;
        }

        /// <summary>
        /// The permanent sim drawn with a stage of the aging line.
        /// </summary>
        internal static ScriptSimBase GetCharacterFromAnimInfo(AgingSetup aging)
        {
            return PermanentSims.FirstOrDefault(sim => sim.AnimComp != null && sim.AnimComp.GetFirstCharacterInfo() != null && aging.Contains(sim.AnimComp.GetFirstCharacterInfo()));
        }

        internal static List<ScriptSimBase> GetPeopleForHome(int homeID)
        {
            return PermanentSims.FindAll(sim => sim.AssociatedHome == homeID && !sim.Dead);
        }

        /// <summary>
        /// The living NPCs of the level: those who live there, and on the current level the
        /// visitors too.
        /// </summary>
        internal static int GetPeopleInLevel(int level)
        {
            int count = PermanentSims.Count(sim => sim is ScriptSim_NPC && !sim.Dead && sim.AssociatedLevel == level);
            if (level == GameStatePlayGame.GetCurrentMapID())
            {
                count += TemporarySims.Count(sim => sim is ScriptSim_NPC && !sim.Dead);
            }
            return count;
        }

        internal static int GetPeopleInLevelWithScript(int level, ScriptedBehaviours behaviour)
        {
            return GetAllSims().Count(sim => sim.CurrentScriptedBehaviour == behaviour && !sim.Dead && (TemporarySims.Contains(sim) ? level == GameStatePlayGame.GetCurrentMapID() : sim.AssociatedLevel == level));
        }

        /// <summary>
        /// The NPCs living in the region; livingOnly leaves the dead out.
        /// </summary>
        internal static List<ScriptSim_NPC> GetNPCsFromRegion(RegionRep region, bool livingOnly)
        {
            return PermanentSims.OfType<ScriptSim_NPC>().Where(npc => (!livingOnly || !npc.Dead) && GameStatePlayGame.Overview.GetRegionForLevel(npc.AssociatedLevel) == region).ToList();
        }

        /// <summary>
        /// The IDs of the living NPCs of the region, with the player's family and the secret
        /// characters left out.
        /// </summary>
        internal static List<int> GrabHavenCharacters(RegionRep region)
        {
            return GetNPCsFromRegion(region, true).Where(npc => !npc.IsPlayerFamily() && !IsSpecialSecretCharacter(npc)).Select(npc => npc.UniqueID).ToList();
        }

        internal static List<int> GrabHavenCharacters(int region)
        {
            return GrabHavenCharacters((RegionRep)region);
        }

        /// <summary>
        /// A random living NPC from outside the region, as a visitor to it; index is where it is in
        /// the NPC list, and -1 with an ID of -1 when there is none. Children come only with
        /// includeChildren.
        /// </summary>
        internal static int GrabRandomOutOfHavenCharacter(RegionRep region, out int index, bool includeChildren)
        {
            List<ScriptSim_NPC> npcs = PermanentSims.OfType<ScriptSim_NPC>().ToList();
            List<int> candidates = new List<int>();
            for (int i = 0; i < npcs.Count; i++)
            {
                if (!npcs[i].Dead && !IsSpecialSecretCharacter(npcs[i]) && !npcs[i].IsPlayerFamily() && GameStatePlayGame.Overview.GetRegionForLevel(npcs[i].AssociatedLevel) != region
                    && (includeChildren || npcs[i].GetCurrentAge() >= ScriptSim_NPC.AdultChange))
                {
                    candidates.Add(i);
                }
            }
            index = candidates.Count == 0 ? -1 : candidates[BaseGame.randgenerator.Next(candidates.Count)];
            return index == -1 ? -1 : npcs[index].UniqueID;
        }

        /// <summary>
        /// Secret characters take no part in gossip and general NPC business: ghosts, and those
        /// with no home.
        /// </summary>
        internal static bool IsSpecialSecretCharacter(ScriptSimBase sim)
        {
            return sim.IsGhost || sim.AssociatedHome == -1;
        }

        internal static int GetPlayerOwnedAnimalCount(AnimalType type)
        {
            return PermanentSims.OfType<ScriptSim_Animal>().Count(animal => animal.animalType == type && !animal.Dead && GameStatePlayGame.saveData.PlayerData.HasAnimalID(animal.UniqueID));
        }

        /// <summary>
        /// The NPCs of the region who could work in the shop: adults of the region, alive, not
        /// already its workers nor hired by another shop, and not the player's family.
        /// </summary>
        internal static List<Employee> GetAvailableWorkers(List<Employee> workers, RegionRep region, Shop shop)
        {
            return GetNPCsFromRegion(region, true)
                .Where(npc => npc.GetCurrentAge() >= ScriptSim_NPC.AdultChange && !npc.IsPlayerFamily() && !IsSpecialSecretCharacter(npc)
                    && !workers.Any(worker => worker.UID == npc.UniqueID) && !GameStatePlayGame.saveData.HiredInAShop(npc.UniqueID))
                .Select(npc => new Employee() { UID = npc.UniqueID, LinkedShop = shop }).ToList();
        }
        #endregion

        #region Adding and removing
        /// <summary>
        /// One more than the highest ID of any sim or generated NPC, so a new sim's ID is unused.
        /// </summary>
        internal static int GetUniqueIDForGeneratedSim()
        {
            int id = GetAllSims().Select(sim => sim.UniqueID).DefaultIfEmpty(0).Max();
            if (GameStatePlayGame.saveData != null && GameStatePlayGame.saveData.GenerationsSimSaveData.Count > 0)
            {
                id = Math.Max(id, GameStatePlayGame.saveData.GenerationsSimSaveData.Keys.Max());
            }
            return id + 1;
        }

        /// <summary>
        /// An ID kept for a sim that is made now and added to the world later.
        /// </summary>
        internal static int GetReservedUniqueIDForSim()
        {
            int id = Math.Max(GetUniqueIDForGeneratedSim(), lastReservedID + 1);
            lastReservedID = id;
            return id;
        }
        private static int lastReservedID;

        /// <summary>
        /// Adds the sim to the world; activateForLevel makes it active only when it lives on the
        /// current level.
        /// </summary>
        internal static void AddPermanentSim(ScriptSimBase sim, bool activateForLevel = false)
        {
            PermanentSims.Add(sim);
            permanentSimLookup[sim.UniqueID] = sim;
            if (activateForLevel)
            {
                sim.Active = sim.AssociatedLevel == GameStatePlayGame.GetCurrentMapID();
            }
        }

        /// <summary>
        /// A sim placed in the editor: a new ID, living on the edited level, at the camera.
        /// </summary>
        internal static void AddPermanentSimInEditor(ScriptSimBase sim)
        {
            sim.UniqueID = GetUniqueIDForGeneratedSim();
            sim.AssociatedLevel = GameStateGameModeEditor.currentOverview.LevelIndexOf(GameStateGameModeEditor.currentMap.MapName);
            sim.CurrentLevel = sim.AssociatedLevel;
            sim.SetLocation((int)BaseGame.camera.MidPoint.X, (int)BaseGame.camera.MidPoint.Y);
            sim.UseStartPosition();
            AddPermanentSim(sim);
        }

        internal static void RemovePermanentSim(ScriptSimBase sim)
        {
            PermanentSims.Remove(sim);
            permanentSimLookup.Remove(sim.UniqueID);
        }

        /// <summary>
        /// Moves the sim to the level; it is active only while that is the current level.
        /// </summary>
        internal static void SetSimToLevel(ScriptSimBase sim, int level)
        {
            sim.CurrentLevel = level;
            sim.Active = level == GameStatePlayGame.GetCurrentMapID();
        }

        internal static void SetSimToLevel(ScriptSimBase sim, LevelLookup level)
        {
            SetSimToLevel(sim, (int)level);
        }

        /// <summary>
        /// The sims' saved data goes into the save, by ID.
        /// </summary>
        internal static void SetupDataToSave()
        {
            foreach (ScriptSimBase sim in PermanentSims)
            {
                GameStatePlayGame.saveData.SavedSimData[sim.UniqueID] = sim.saveData;
            }
        }

        /// <summary>
        /// Writes each level's permanent sims, one a line, to its "&lt;MapName&gt;_SIM.txt".
        /// </summary>
        internal static void SaveSims()
        {
            OverviewMapSelector overview = GameStateGameModeEditor.currentOverview ?? GameStatePlayGame.Overview;
            foreach (IGrouping<int, ScriptSimBase> level in PermanentSims.GroupBy(sim => sim.AssociatedLevel))
            {
                if (!overview.MapLookup.TryGetValue(level.Key, out OverviewMap map))
                {
                    continue;
                }
                using (StreamWriter writer = new StreamWriter(Path.Combine(OverviewMapSelector.MapPath, map.LevelName + "_SIM.txt")))
                {
                    foreach (ScriptSimBase sim in level)
                    {
                        writer.WriteLine(sim.ToString());
                    }
                }
            }
        }
        #endregion

        #region Making sims
        internal static Gender RandomGender()
        {
            return BaseGame.randgenerator.Next(2) == 0 ? Gender.Male : Gender.Female;
        }

        /// <summary>
        /// A sim from its creation line; an inactive one is left out of the world's updates.
        /// </summary>
        internal static ScriptSimBase CreateSim(string creationString, bool active = true)
        {
            ScriptSimBase sim = ScriptSimBase.CreateSim(creationString);
            if (sim != null)
            {
                sim.Active = active;
            }
            return sim;
        }

        /// <summary>
        /// An NPC at the location with the behaviour: of the character given, or a random adult
        /// of the gender, named from the generations' names.
        /// </summary>
        internal static ScriptSim_NPC CommonCreate(CharacterInfo character, Point location, ScriptedBehaviours behaviour, Gender gender)
        {
            if (character == null)
            {
                List<AgingSetup> agings = CharacterManager.GetAgingSetupsByGender(gender).FindAll(aging => aging.AdultID != -1);
                character = agings.Count > 0 ? agings[BaseGame.randgenerator.Next(agings.Count)].Adult : CharacterManager.GetCharacter("Placeholder");
            }
            ScriptSim_NPC npc = new ScriptSim_NPC(location.X, location.Y, character, new SimRoutine());
            npc.SimGender = gender;
            npc.Name = GameStatePlayGame.GenerationsManager.GenerationsNames != null ? GameStatePlayGame.GenerationsManager.GetRandomFirstName(gender) : character.Name;
            npc.AssociatedLevel = GameStatePlayGame.GetCurrentMapID();
            npc.CurrentLevel = npc.AssociatedLevel;
            npc.SetCurrentScriptedBehaviour(behaviour, false);
            return npc;
        }

        /// <summary>
        /// A visitor with the behaviour; a characterID of a permanent NPC makes it look like them.
        /// </summary>
        internal static ScriptSim_NPC CreateScriptedNPC(Point location, ScriptedBehaviours behaviour, Gender gender, int characterID = -1)
        {
            return CreateScriptedNPC(location, behaviour, gender, null, characterID);
        }

        /// <summary>
        /// A visitor with the behaviour, drawn as the character given (a random adult of the gender when null).
        /// </summary>
        internal static ScriptSim_NPC CreateScriptedNPC(Point location, ScriptedBehaviours behaviour, Gender gender, CharacterInfo character, int characterID = -1)
        {
            ScriptSim_NPC npc = CommonCreate(character, location, behaviour, gender);
            if (characterID != -1)
            {
                SetupNPCBasedOnExisting(npc, characterID);
            }
            return npc;
        }

        /// <summary>
        /// A visitor from the current level's own region.
        /// </summary>
        internal static ScriptSim_NPC CreateScriptedNPCForCurrentHaven(Point location, ScriptedBehaviours behaviour)
        {
            List<int> locals = GrabHavenCharacters(GameStatePlayGame.GetCurrentRegionEnum());
            return CreateScriptedNPC(location, behaviour, RandomGender(), locals.Count > 0 ? locals[BaseGame.randgenerator.Next(locals.Count)] : -1);
        }

        /// <summary>
        /// A copy of the permanent NPC with the ID, for a scene.
        /// </summary>
        internal static ScriptSim_NPC CreateSpecificScriptedNPC(Point location, int characterID)
        {
            ScriptSim_NPC npc = CreateScriptedNPC(location, ScriptedBehaviours.None, RandomGender(), characterID);
            AddTemporarySim(npc);
            return npc;
        }

        /// <summary>
        /// Makes the visitor look and be named like the permanent NPC with the ID.
        /// </summary>
        internal static void SetupNPCBasedOnExisting(ScriptSim_NPC npc, int uniqueID)
        {
            if (!PermanentSimLookup.TryGetValue(uniqueID, out ScriptSimBase existing))
            {
                return;
            }
            npc.AnimComp.SetAnimInfo(existing.AnimComp.GetFirstCharacterInfo());
            npc.Name = existing.Name;
            npc.SimGender = existing.SimGender;
            npc.UniqueID = existing.UniqueID;
            npc.saveData = existing.saveData;
        }

        /// <summary>
        /// A customer of the shop, coming in where its customers appear.
        /// </summary>
        /// <param name="special">For a patient: a malady, which the customer comes in ill with.</param>
        /// <param name="character">Who comes; null for a random visitor.</param>
        /// <param name="addToWorld">Whether the customer joins the level's sims at once.</param>
        internal static ScriptSimBase CreateSimForShop(Shop shop, Gender gender, ScriptedBehaviours behaviour, bool special, CharacterInfo character = null, bool addToWorld = true)
        {
            ScriptSim_NPC npc = CommonCreate(character, shop.ShopData.offscreenAppearPoint, behaviour, gender);
            npc.visitingShop = shop;
            if (special)
            {
                npc.GiveIllness();
            }
            if (addToWorld)
            {
                AddTemporarySim(npc);
            }
            return npc;
        }

        /// <summary>
        /// A customer of the shop who comes from the region: one of the region's villagers when
        /// it has any, else a random visitor. The caller adds it to the world.
        /// </summary>
        internal static ScriptSimBase CreateSimForShop(Shop shop, Gender gender, ScriptedBehaviours behaviour, bool special, RegionRep? fromRegion)
        {
            ScriptSim_NPC npc = (ScriptSim_NPC)CreateSimForShop(shop, gender, behaviour, special, null, false);
            if (fromRegion != null)
            {
                List<int> locals = GrabHavenCharacters(fromRegion.Value);
                if (locals.Count > 0)
                {
                    SetupNPCBasedOnExisting(npc, locals[BaseGame.randgenerator.Next(locals.Count)]);
                }
            }
            return npc;
        }

        /// <summary>
        /// The customer who comes for a finished blacksmith order.
        /// </summary>
        internal static ScriptSimBase CreateSimForCollectingBlacksmithOrder(CustomerOrder order, Shop shop, Point appearPoint, Gender gender)
        {
            ScriptSim_NPC npc = CommonCreate(null, appearPoint, ScriptedBehaviours.BlacksmithCustomerCollector, gender);
            npc.visitingShop = shop;
            order.SetupCustomer(npc);
            return npc;
        }

        /// <summary>
        /// The seller of a market stall, who takes the stall over; looking like the NPC with the ID
        /// when one is given.
        /// </summary>
        internal static ScriptSimBase CreateSimForGoodMarketStall(Point location, InteractableObject stall, Gender gender, int characterID = -1)
        {
            ScriptSim_NPC npc = CreateScriptedNPC(location, ScriptedBehaviours.GoodMarketSeller, gender, characterID);
            npc.usingthis = stall;
            return npc;
        }
        #endregion

        #region Scaring and debug
        /// <summary>
        /// The sim runs from the point, unless it is already running.
        /// </summary>
        internal static void ScareSim(ScriptSimBase sim, Point from)
        {
            if (!sim.BrainOrders.IsTop<SimOrder_Scared>())
            {
                sim.BrainOrders.PushTopOrder(new SimOrder_Scared(from));
            }
        }

        internal static void ScareAllSimsAroundPoint(Point centre, int radius, ScriptSimBase exclude)
        {
            foreach (ScriptSimBase sim in GetAllActiveSims())
            {
                if (sim != exclude && !sim.Dead && Vector2.Distance(sim.moveComp.Centre, centre.ToVector2()) < radius)
                {
                    ScareSim(sim, centre);
                }
            }
        }

        /// <summary>
        /// Debug: every NPC walks three times as fast.
        /// </summary>
        internal static void MakeNPCsFast()
        {
            foreach (ScriptSim_NPC npc in GetAllSims().OfType<ScriptSim_NPC>())
            {
                npc.moveComp.NormalSpeed *= 3;
            }
        }
        #endregion

        #region Insects
        /// <summary>
        /// Every insect by its UID, from Insects.xml.
        /// </summary>
        public static Dictionary<int, Insect> InsectSpriteLookup = new Dictionary<int, Insect>();
        /// <summary>
        /// Insects of no region, found only through tasks.
        /// </summary>
        public static List<Insect> SpecialInsects = new List<Insect>();
        private static XmlSerializer insectSerializer = new XmlSerializer(typeof(List<Insect>));

        internal static void LoadInsects(string fileName = "Insects.xml")
        {
            InsectSpriteLookup.Clear();
            SpecialInsects.Clear();
            string path = Path.Combine(BaseGame.DataPath, fileName);
            if (!File.Exists(path))
            {
                return;
            }
            using (StreamReader reader = new StreamReader(path))
            {
                foreach (Insect insect in (List<Insect>)insectSerializer.Deserialize(reader))
                {
                    InsectSpriteLookup[insect.UID] = insect;
                    if (insect.Region == RegionRep.NONE)
                    {
                        SpecialInsects.Add(insect);
                    }
                }
            }
        }

        internal static void SaveInsects(string fileName)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(BaseGame.DataPath, fileName)))
            {
                insectSerializer.Serialize(writer, InsectSpriteLookup.Values.ToList());
            }
        }
        #endregion
    }
}
