/*
 * Keeps the game's symptoms and maladies, loading and saving them as Ailments.xml in the data
 * folder and building a UID lookup over both lists. Shop code draws a random UID from entries
 * whose shop level requirement is met, and other callers resolve UIDs back to entries. Two
 * clipboard importers split pasted spreadsheet text on tabs into fixed-size blocks. Each block
 * becomes a Symptom or Malady with a cure type, traits and NPC comment lines written into
 * TextManager, and it replaces any existing entry with the same Tag while keeping that entry's
 * UID. New entries get their UID from GetNewID, through the AilmentBase constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    public class ApothAilmentManager
    {
        /// <summary>
        /// One serializer for this class serves both Load and Save; the two lists are written and
        /// read, while AilmentLookup is left out by XmlIgnore.
        /// </summary>
        static XmlSerializer deserializer = new XmlSerializer(typeof(ApothAilmentManager));

        [CanRemoveFromList]
        public List<Symptom> IndividualSymptoms;

        [CanRemoveFromList]
        public List<Malady> Maladies;

        /// <summary>
        /// Maps UID to symptom or malady across both lists. Load clears and refills it, the
        /// clipboard import methods here leave it as is, and CheckAilmentLines and GetRandomAilment
        /// read from it.
        /// </summary>
        [XmlIgnore]
        public Dictionary<int, AilmentBase> AilmentLookup = new Dictionary<int, AilmentBase>();

        /// <summary>
        /// Replaces both lists from the XML file, or with empty lists when the file is missing,
        /// then rebuilds AilmentLookup. Two entries with the same UID, whether symptoms, maladies
        /// or one of each, make Dictionary.Add throw here.
        /// </summary>
        public void Load()
        {
            if (File.Exists(GetFilepath()))
            {
                using (XmlReader reader = XmlReader.Create(GetFilepath(), new XmlReaderSettings()))
                {
                    // Deserializing builds a separate instance, and only its two lists are copied
                    // over. Each deserialized entry runs the AilmentBase constructor, which takes
                    // an ID from GameStatePlayGame.ApothAilmentManager before the stored UID from
                    // the file overwrites it.
                    ApothAilmentManager res = (ApothAilmentManager)deserializer.Deserialize(reader);
                    IndividualSymptoms = res.IndividualSymptoms;
                    Maladies = res.Maladies;
                }
            }
            else
            {
                IndividualSymptoms = new List<Symptom>();
                Maladies = new List<Malady>();
            }

            // Clearing first lets Load run more than once without duplicate-key errors from the
            // previous fill.
            AilmentLookup.Clear();
            for (int i = 0; i < IndividualSymptoms.Count; i++)
            {
                AilmentLookup.Add(IndividualSymptoms[i].UID, IndividualSymptoms[i]);
            }
            for (int i = 0; i < Maladies.Count; i++)
            {
                AilmentLookup.Add(Maladies[i].UID, Maladies[i]);
            }
        }

        /// <summary>
        /// Writes the whole object, indented, over the same file Load reads, and shows a banner
        /// only after the writer has been closed without an exception.
        /// </summary>
        public void Save()
        {
            var path = GetFilepath();
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                deserializer.Serialize(writer, this);
            }
            BaseGame.AddBanner("Saved Apoth Ailments");
        }

        private static string GetFilepath()
        {
            return Path.Combine(BaseGame.DataPath, "Ailments.xml");
        }

        /// <summary>
        /// Collects the indexes of symptoms whose ShopLevelRequired is at or below the shop's world
        /// level and returns the UID of one picked uniformly. Example: required levels 1, 3 and 2
        /// with shop level 2 give indexes 0 and 2, each with a chance of one half. If none qualify,
        /// Next(0) returns 0 and indexing the empty list throws.
        /// </summary>
        internal int GetSymptomForShop(Shop shop)
        {
            List<int> symptomidxs = new List<int>();
            for (int i = 0; i < IndividualSymptoms.Count; i++)
            {
                if(shop.GetWorldShopLevel() >= IndividualSymptoms[i].ShopLevelRequired)
                    symptomidxs.Add(i);
            }
            return IndividualSymptoms[symptomidxs[BaseGame.randgenerator.Next(symptomidxs.Count)]].UID;
        }
        /// <summary>
        /// Same selection as GetSymptomForShop, run over Maladies, and it throws the same way when
        /// none qualify.
        /// </summary>
        internal int GetMaladyForShop(Shop shop)
        {
            List<int> symptomidxs = new List<int>();
            for (int i = 0; i < Maladies.Count; i++)
            {
                if (shop.GetWorldShopLevel() >= Maladies[i].ShopLevelRequired)
                    symptomidxs.Add(i);
            }
            return Maladies[symptomidxs[BaseGame.randgenerator.Next(symptomidxs.Count)]].UID;
        }

        /// <summary>
        /// Draws a uniform position in AilmentLookup and walks the dictionary that many steps to
        /// return the key found there. Example: with three entries and a draw of 2, the loop steps
        /// past two keys and returns the third. With an empty lookup the loop never runs and 1 is
        /// returned.
        /// </summary>
        internal int GetRandomAilment()
        {
            var index = BaseGame.randgenerator.Next(AilmentLookup.Count);
            foreach(var kvp in AilmentLookup)
            {
                if (index == 0)
                {
                    return kvp.Key;
                }
                index--;
            }
            return 1;
        }

        /// <summary>
        /// Reads the clipboard as tab-separated cells and treats each run of 24 consecutive cells
        /// as one symptom.
        /// </summary>
        internal void SetupSymptomBasedOnClipboard()
        {
            var copiedstring = GameStateEnterName.clipboardThing.GetClipboardContents();
            var tabsplit = copiedstring.Split('\t');
            var totalPerSplit = 24;
            // A block is read only when all 24 of its cells exist. With 50 cells, blocks start at
            // 0 and 24, and the last two cells are ignored.
            for (int i = 0; i < tabsplit.Length - (totalPerSplit - 1); i += totalPerSplit)
            {
                // Each new Symptom takes its UID from GetNewID in its constructor.
                // AddOrAmendSymptom adds it before the next block is built, so the next new
                // Symptom gets a higher UID.
                Symptom symptom = new Symptom();
                SetupAilmentFromTabs(tabsplit, symptom, i, totalPerSplit);
                AddOrAmendSymptom(symptom);
            }
        }

        /// <summary>
        /// Matches on Tag. The first existing symptom with the same Tag is replaced in place, and
        /// the new object takes over its UID so lookups by UID still reach this entry. With no
        /// match, the symptom is appended with the UID from its constructor.
        /// </summary>
        private void AddOrAmendSymptom(Symptom symptom)
        {
            bool found = false;
            for (int i = 0; i < IndividualSymptoms.Count; i++)
            {
                if (symptom.Tag == IndividualSymptoms[i].Tag)
                {
                    symptom.UID = IndividualSymptoms[i].UID;
                    IndividualSymptoms[i] = symptom;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                IndividualSymptoms.Add(symptom);
            }
        }

        /// <summary>
        /// Same import as SetupSymptomBasedOnClipboard, with 36-cell blocks, amended into Maladies.
        /// </summary>
        internal void SetupMaladyBasedOnClipboard()
        {
            var copiedstring = GameStateEnterName.clipboardThing.GetClipboardContents();
            var tabsplit = copiedstring.Split('\t');
            var totalPerSplit = 36;
            // A block is read only when all of its cells exist. With 73 cells, blocks
            // start at 0 and 36.
            for (int i = 0; i < tabsplit.Length - (totalPerSplit - 1); i += totalPerSplit)
            {
                Malady symptom = new Malady();
                SetupAilmentFromTabs(tabsplit, symptom, i, totalPerSplit);
                AddOrAmendMalady(symptom);
            }
        }

        /// <summary>
        /// Same Tag-based replace-or-append as AddOrAmendSymptom, run over Maladies.
        /// </summary>
        private void AddOrAmendMalady(Malady malady)
        {
            bool found = false;
            for (int i = 0; i < Maladies.Count; i++)
            {
                if (malady.Tag == Maladies[i].Tag)
                {
                    malady.UID = Maladies[i].UID;
                    Maladies[i] = malady;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                Maladies.Add(malady);
            }
        }

        /// <summary>
        /// Fills one ailment from the block starting at startindex. The first cell is the Tag and
        /// the rest are read in order: Powder, Cream or Potion set the cure type (the last such
        /// cell wins), Common, Rare or Legendary cells are skipped, other cells with a space are
        /// comment lines for the latest trait, and other single words name a trait. The first three
        /// checks are substring tests, so a sentence containing Cream sets the cure type instead of
        /// being read as a line.
        /// </summary>
        private void SetupAilmentFromTabs(string[] tabsplit, AilmentBase symptom, int startindex, int totalPerSplit)
        {
            // The split is on tabs only, so a cell at a row boundary still holds the line break;
            // carriage returns and newlines are removed from the Tag.
            symptom.Tag = tabsplit[startindex].Replace("\r", "").Replace("\n", "");
            // symptomcounter is the index of the latest trait and stays -1 until one is found;
            // npccommentcounter is the line position within that trait's group.
            int symptomcounter = -1;
            int npccommentcounter = 0;
            // Creates or refreshes the SymptomName group so that GetName on AilmentBase returns
            // the Tag.
            if (!TextManager.AllText.ContainsKey("SymptomName" + symptom.Tag))
            {
                TextManager.AllText.Add("SymptomName" + symptom.Tag, new List<Text>() { new Text(symptom.Tag, null) });
            }
            else
            {
                TextManager.AllText["SymptomName" + symptom.Tag][0].String = symptom.Tag;
            }
            for (int i = startindex + 1; i < startindex + totalPerSplit; i++)
            {
                if (tabsplit[i].Contains("Powder"))
                {
                    symptom.correctCureType = CureType.Powder;
                }
                else if (tabsplit[i].Contains("Cream"))
                {
                    symptom.correctCureType = CureType.Cream;
                }
                else if (tabsplit[i].Contains("Potion"))
                {
                    symptom.correctCureType = CureType.Potion;
                }
                else if (!tabsplit[i].Contains("Common") && !tabsplit[i].Contains("Rare") && !tabsplit[i].Contains("Legendary"))
                {
                    //probably a line
                    if (tabsplit[i].Contains(" "))
                    {
                        // A line before any trait has no group to go in, so it is reported and
                        // dropped.
                        if (symptomcounter == -1)
                        {
                            BaseGame.AddBanner("Not expecting this prior to a trait " + tabsplit[i], Color.Red);
                        }
                        else
                        {
                            //this is a line
                            var key = string.Format("Symptom{0}NPCComment{1}", symptomcounter, symptom.Tag);
                            if (!TextManager.AllText.ContainsKey(key))
                            {
                                TextManager.AllText.Add(key, new List<Text>());
                            }
                            // Existing lines are overwritten by position, and a line exactly one
                            // past the end is appended; any larger gap is reported instead of
                            // filled. Old lines past the number re-imported stay in the group.
                            if (TextManager.AllText[key].Count > npccommentcounter)
                            {
                                TextManager.AllText[key][npccommentcounter].String = tabsplit[i];
                            }
                            else if (TextManager.AllText[key].Count == npccommentcounter || TextManager.AllText[key].Count == 0)
                            {
                                TextManager.AllText[key].Add(new Text(tabsplit[i], key));
                            }
                            else
                            {
                                BaseGame.AddBanner("Not expecting to place line " + npccommentcounter + " : " + tabsplit[i], Color.Red);
                            }
                            // The counter advances even after a reported gap, so later lines keep
                            // their intended positions.
                            npccommentcounter++;
                        }
                    }
                    else
                    {
                        //symptom
                        bool addedSymptom = false;
                        // Trait words must match the whole cell exactly. Some map to differently
                        // named traits: Hallucinogenic to Illusion, both Anti-Depressant forms to
                        // Positivity, and Ward to Blessed.
                        if (tabsplit[i] == "Anti-Sickness")
                        {
                            symptom.CureTraits.Add(ItemTrait.AntiSickness);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Healing")
                        {
                            symptom.CureTraits.Add(ItemTrait.Healing);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Growth")
                        {
                            symptom.CureTraits.Add(ItemTrait.Growth);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Charm")
                        {
                            symptom.CureTraits.Add(ItemTrait.Charm);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Scent")
                        {
                            symptom.CureTraits.Add(ItemTrait.Scent);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Stench")
                        {
                            symptom.CureTraits.Add(ItemTrait.Stench);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Hallucinogenic")
                        {
                            symptom.CureTraits.Add(ItemTrait.Illusion);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Anti-Depressant" || tabsplit[i] == "Anti-Depressants" )
                        {
                            symptom.CureTraits.Add(ItemTrait.Positivity);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Stamina")
                        {
                            symptom.CureTraits.Add(ItemTrait.Stamina);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Strength")
                        {
                            symptom.CureTraits.Add(ItemTrait.Strength);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Virility")
                        {
                            symptom.CureTraits.Add(ItemTrait.Virility);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Bravery")
                        {
                            symptom.CureTraits.Add(ItemTrait.Bravery);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Speed")
                        {
                            symptom.CureTraits.Add(ItemTrait.Speed);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Narcolepsy")
                        {
                            symptom.CureTraits.Add(ItemTrait.Narcolepsy);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Digestive")
                        {
                            symptom.CureTraits.Add(ItemTrait.Digestive);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Constitution")
                        {
                            symptom.CureTraits.Add(ItemTrait.Constitution);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Tougness")
                        {
                            symptom.CureTraits.Add(ItemTrait.Toughness);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Ward")
                        {
                            symptom.CureTraits.Add(ItemTrait.Blessed);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Insomnia")
                        {
                            symptom.CureTraits.Add(ItemTrait.Insomnia);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Gossip")
                        {
                            symptom.CureTraits.Add(ItemTrait.Gossip);
                            addedSymptom = true;
                        }
                        else if (tabsplit[i] == "Intelligence")
                        {
                            symptom.CureTraits.Add(ItemTrait.Intelligence);
                            addedSymptom = true;
                        }
                        else if(!string.IsNullOrWhiteSpace(tabsplit[i]))
                        {
                            BaseGame.AddBanner("Found one word that doesn't have a matchup " + tabsplit[i], Color.Red);
                        }
                        // Only a recognised trait moves on to the next comment group and restarts
                        // its line position at 0.
                        if (addedSymptom)
                        {
                            symptomcounter++;
                            npccommentcounter = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches symptoms and then maladies by UID without using AilmentLookup, returning the
        /// first match, or null when no entry has that UID.
        /// </summary>
        internal AilmentBase GetAilmentBasedOnID(int symptomidx)
        {
            foreach (var symptom in IndividualSymptoms)
            {
                if (symptom.UID == symptomidx)
                {
                    return symptom;
                }
            }
            foreach (var malady in Maladies)
            {
                if (malady.UID == symptomidx)
                {
                    return malady;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns one more than the largest UID over both lists. It returns 0 when both lists are
        /// empty, or when IndividualSymptoms is still null before Load. Example: symptom UIDs 0 and
        /// 3 and malady UID 5 give 6.
        /// </summary>
        internal int GetNewID()
        {
            int id = 0;
            if (IndividualSymptoms == null)
            {
                return id;
            }
            for (int i = 0; i < IndividualSymptoms.Count; i++)
            {
                if (IndividualSymptoms[i].UID >= id)
                {
                    id = IndividualSymptoms[i].UID + 1;
                }
            }

            for (int i = 0; i < Maladies.Count; i++)
            {
                if (Maladies[i].UID >= id)
                {
                    id = Maladies[i].UID + 1;
                }
            }
            return id;
        }

        /// <summary>
        /// Runs each looked-up ailment's line check, which records an error for any trait whose
        /// comment group does not hold exactly three lines.
        /// </summary>
        internal void CheckAilmentLines()
        {
            foreach (var kvp in AilmentLookup)
            {
                kvp.Value.CheckLines();
            }
        }
    }
}
