/*
 * Holds the apothecary recipe table that links each ailment and result quality to an output item,
 * and answers lookups on it. LoadApothRecipes reads the table from an XML file in the game data
 * folder and then rebuilds a hard-coded craftables list; SaveData writes the whole instance back
 * with the same serializer. Editor passes (CreateRemainingPlaceholders, SetupItemAndApothRecipe,
 * CheckRecipeItems) create or rename items through LootManager and keep recipes in step with them.
 * The query methods scan apothRecipes linearly, matching an item either as a recipe's main item or
 * as its side-effect variant. Load should run first, because the craftables list is only built
 * there.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class ApothRecipeManager
    {
        private static string Filename = "ApothRecipes.xml";
        /// <summary>
        /// One serializer for the type is shared by load and save, and both read and write a whole
        /// ApothRecipeManager, so public fields such as both lists go into and out of the file.
        /// </summary>
        static XmlSerializer deserializer = new XmlSerializer(typeof(ApothRecipeManager));

        [CanRemoveFromList]
        public List<ApothRecipeSetup> apothRecipes;

        public List<ApothCraftable> apothCraftables;

        /// <summary>
        /// A fresh instance starts with an empty recipe list; LoadApothRecipes relies on this when
        /// no file exists.
        /// </summary>
        public ApothRecipeManager()
        {
            apothRecipes = new List<ApothRecipeSetup>();
        }

        public void LoadApothRecipes()
        {
            // This is the fallback when the file is missing: its empty list replaces the current
            // recipes, so loading without a file leaves zero recipes rather than keeping the old
            // ones.
            ApothRecipeManager data = new ApothRecipeManager();
            string path = Path.Combine(BaseGame.DataPath, Filename);

            if (File.Exists(path))
            {
                XmlReaderSettings settings = new XmlReaderSettings();

                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    data = (ApothRecipeManager)deserializer.Deserialize(reader);
                }
            }
            // Only the recipe list is taken from the loaded instance. Any craftables read from the
            // file are ignored, because SetupCraftables rebuilds that list right after.
            apothRecipes = data.apothRecipes;

            SetupCraftables();
        }

        /// <summary>
        /// Rebuilds the craftables from scratch on every call, so repeated loads don't accumulate
        /// entries. Each entry pairs an output item ID with the two traits that HasTraits requires.
        /// </summary>
        private void SetupCraftables()
        {
            apothCraftables = new List<ApothCraftable>();
            apothCraftables.Add(new ApothCraftable()
            {
                itemID = 858,
                traitsToCraft = new List<ItemTrait>()
                {
                    ItemTrait.Healing,
                    ItemTrait.Stamina
                }
            });

            apothCraftables.Add(new ApothCraftable()
            {
                itemID = 854,
                traitsToCraft = new List<ItemTrait>()
                {
                    ItemTrait.Toughness,
                    ItemTrait.Growth
                }
            });

            apothCraftables.Add(new ApothCraftable()
            {
                itemID = 862,
                traitsToCraft = new List<ItemTrait>()
                {
                    ItemTrait.Illusion,
                    ItemTrait.Flatulence
                }
            });
        }

        public void SaveData()
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;

            string path = Path.Combine(BaseGame.DataPath, Filename);

            using (XmlWriter writer = XmlWriter.Create(path, writerSettings))
            {
                deserializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// Returns the first recipe with the given ailment ID and result type, or null when none
        /// exists. CheckRecipe and SetupItemAndApothRecipe use the null to decide whether to create
        /// a recipe.
        /// </summary>
        internal ApothRecipeSetup GetRecipe(int symptomidx, ApothResult result)
        {
            for (int i = 0; i < apothRecipes.Count; i++)
            {
                if (apothRecipes[i].AilmentID == symptomidx && apothRecipes[i].resultType == result)
                {
                    return apothRecipes[i];
                }
            }
            return null;
        }

        //Makes sure we have them all and no empty ones.
        internal void CreateRemainingPlaceholders()
        {
            // Symptoms and maladies both go through the same check, which adds an item and a
            // recipe for every missing result type.
            for (int i = 0; i < GameStatePlayGame.ApothAilmentManager.IndividualSymptoms.Count; i++)
            {
                CheckForRecipesToPlaceholder(GameStatePlayGame.ApothAilmentManager.IndividualSymptoms[i]);
            }
            for (int i = 0; i < GameStatePlayGame.ApothAilmentManager.Maladies.Count; i++)
            {
                CheckForRecipesToPlaceholder(GameStatePlayGame.ApothAilmentManager.Maladies[i]);
            }
        }

        private void CheckForRecipesToPlaceholder(AilmentBase ailment)
        {
            CheckRecipe(ailment, ApothResult.BrandedCure);
            CheckRecipe(ailment, ApothResult.OffBrandCure);
            if (!GameStatePlayGame.ApothAilmentManager.Maladies.Contains(ailment)) //Maladies don't have a partial cure
            {
                CheckRecipe(ailment, ApothResult.PartialCure);
            }
        }

        private void CheckRecipe(AilmentBase ailment, ApothResult result)
        {
            // When no recipe exists, a placeholder item is named from the ailment tag and the
            // result, and a banner reports it. For example, tag "Cough" with BrandedCure gives
            // "Cough BrandedCure".
            ApothRecipeSetup recipe = GetRecipe(ailment.UID, result);
            if (recipe == null)
            {  
                SetupItemAndApothRecipe(ailment, ailment.Tag + " " + result.ToString(), result);
                BaseGame.AddBanner("Added " + ailment.Tag + " " + result, Microsoft.Xna.Framework.Color.Red);
                //Add placeholder 
            }
            else //We have a match, but make sure it's not a placeholder - then we can just replace it instead of not using it.
            {
                // A name that still begins with the tag and a space is treated as an unrenamed
                // placeholder. This branch only reports it and changes nothing.
                if (LootManager.FullItemLookup[recipe.ItemID].Name.StartsWith(ailment.Tag + " "))
                {
                    BaseGame.AddBanner("Found placeholder item " + LootManager.FullItemLookup[recipe.ItemID].Name, Microsoft.Xna.Framework.Color.Red);
                }
            }
        }

        /// <summary>
        /// Makes sure an item named itemName exists and that a recipe links it to the ailment and
        /// result. It works on the global GameStatePlayGame.ApothRecipeManager, not on this
        /// instance. If no item has that name, an existing recipe's item is renamed; a brand-new
        /// item is created only when neither an item nor a recipe exists. An existing item with
        /// that name is reused and given the pickup type that matches the ailment's cure type.
        /// </summary>
        public void SetupItemAndApothRecipe(AilmentBase ailment, string itemName, ApothResult result)
        {
            // A result of -1 means no item has this name, compared case-insensitively.
            int itemID = LootManager.GetIDFromNameCaseInsensitive(itemName);
            ApothRecipeSetup foundRecipe = GameStatePlayGame.ApothRecipeManager.GetRecipe(ailment.UID, result);
            //New Item
            if (itemID == -1)
            {
                if (foundRecipe != null)
                {
                    // Renaming reuses the recipe's item, so no duplicate is made. Its pickup type
                    // is left as it was.
                    LootManager.FullItemLookup[foundRecipe.ItemID].Name = itemName;
                    itemID = foundRecipe.ItemID;
                }
                else
                {
                    // A new item takes its pickup type from the ailment's cure type; for example,
                    // Cream becomes MADE_CREAM.
                    itemID = LootManager.AddNewItem(true);
                    LootManager.FullItemLookup[itemID].Name = itemName;
                    LootManager.FullItemLookup[itemID].instancePickupType = ConvertCureTypeToPickupType(ailment.correctCureType);
                }
            }
            else
            {
                if (LootManager.FullItemLookup[itemID].instancePickupType != ConvertCureTypeToPickupType(ailment.correctCureType))
                {
                    LootManager.FullItemLookup[itemID].instancePickupType = ConvertCureTypeToPickupType(ailment.correctCureType);
                }
                LootManager.FullItemLookup[itemID].Name = itemName;
            }

            // The recipe fields are written last, so they point at whichever item ID the branches
            // above settled on.
            if (foundRecipe == null)
            {
                foundRecipe = new ApothRecipeSetup();
                
                GameStatePlayGame.ApothRecipeManager.apothRecipes.Add(foundRecipe);
            }
           
            foundRecipe.ItemID = itemID;
            foundRecipe.AilmentID = ailment.UID;
            foundRecipe.resultType = result;
        }

        /// <summary>
        /// Maps each cure form to the matching made-item pickup type. Any other cure type falls
        /// back to MADE_POTION, the same result as Potion.
        /// </summary>
        private PickupType ConvertCureTypeToPickupType(CureType cureType)
        {
            switch (cureType)
            {
                case CureType.Powder:
                    return PickupType.MADE_POWDER;
                case CureType.Cream:
                    return PickupType.MADE_CREAM;
                case CureType.Potion:
                    return PickupType.MADE_POTION;
                default:
                    return PickupType.MADE_POTION;
            }
        }

        /// <summary>
        /// Matches only a recipe's main ItemID, not its side-effect variant, and returns the traits
        /// of that recipe's ailment. With no match it returns a new empty list.
        /// </summary>
        internal List<ItemTrait> GetTraitsForCure(int result)
        {
            for (int i = 0; i < apothRecipes.Count; i++)
            {
                if (apothRecipes[i].ItemID == result)
                {
                    AilmentBase foundAilment = GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(apothRecipes[i].AilmentID);
                    return foundAilment.CureTraits;
                }
            }

            return new List<ItemTrait>();
        }

        /// <summary>
        /// Finds the ailment an item cures by checking both a recipe's main item and its
        /// side-effect variant. Returns the first match's AilmentID, or -1 when no recipe uses the
        /// item.
        /// </summary>
        internal int GetAilmentBasedOnItem(int result)
        {
            for (int i = 0; i < apothRecipes.Count; i++)
            {
                //Some of them will just not have side effects
                if (apothRecipes[i].ItemID == result || apothRecipes[i].ItemIDWithSideEffects == result)
                {
                    return apothRecipes[i].AilmentID;
                }
            }

            return -1;
        }

        internal bool CuresSameAilment(int includedID, int testID)
        {
            // Two items that belong to no recipe both give -1, so they compare as curing the same
            // ailment.
            return GetAilmentBasedOnItem(includedID) == GetAilmentBasedOnItem(testID);
        }

        /// <summary>
        /// Returns the name of the ailment the item cures, or an empty string for an item tied to
        /// no recipe.
        /// </summary>
        public string GetCureTraitName(int result)
        {
            int ailmentID = GetAilmentBasedOnItem(result);
            if (ailmentID != -1)
            {
                return GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(ailmentID).GetName();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Picks a random description from a text group chosen by quality and fills in the ailment
        /// name. An item with no recipe gets FailedCure from GetCureQuality but -1 from
        /// GetAilmentBasedOnItem, so the result is the empty string.
        /// </summary>
        public string GetCureDescription(int result)
        {
            ApothResult quality = GetCureQuality(result);
            int ailmentID = GetAilmentBasedOnItem(result);
            if (ailmentID != -1)
            {
                switch (quality)
                {
                    case ApothResult.BrandedCure:
                        return TextManager.GiveMeRandomTextFromGroupWithSubstitution("CureUseDesc",
                            GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(ailmentID).GetName());
                    // Off-brand cures use the partial-cure text group, while partial and failed
                    // cures share the failed-cure group.
                    case ApothResult.OffBrandCure:
                        return TextManager.GiveMeRandomTextFromGroupWithSubstitution("PartialCureUseDesc",
                            GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(ailmentID).GetName());
                    case ApothResult.PartialCure:
                    case ApothResult.FailedCure:
                        return TextManager.GiveMeRandomTextFromGroupWithSubstitution("FailedCureUseDesc",
                            GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(ailmentID).GetName());
                } 
            }

            return "";

        }

        /// <summary>
        /// Only the side-effect variant counts here; a recipe's main ItemID returns false.
        /// </summary>
        internal bool DoesCureHaveSideEffect(int result)
        {
            for (int i = 0; i < apothRecipes.Count; i++)
            {
                if (apothRecipes[i].ItemIDWithSideEffects == result)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the result type of the first recipe that owns the item as its main or side-effect
        /// item, and FailedCure for an item in no recipe.
        /// </summary>
        internal ApothResult GetCureQuality(int result)
        {
            for (int i = 0; i < apothRecipes.Count; i++)
            {
                if (apothRecipes[i].ItemID == result || apothRecipes[i].ItemIDWithSideEffects == result)
                {
                    return apothRecipes[i].resultType;
                }
            }
            return ApothResult.FailedCure;
        }

        /// <summary>
        /// Uses the same two-way match as GetCureQuality but returns the recipe itself, or null.
        /// </summary>
        internal ApothRecipeSetup GetRecipeForResult(int result)
        {
            for (int i = 0; i < apothRecipes.Count; i++)
            {
                if (apothRecipes[i].ItemID == result || apothRecipes[i].ItemIDWithSideEffects == result)
                {
                    return apothRecipes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Cross-checks recipes against the items in LootManager.EAItems that pass the
        /// APOTH_RESULTS filter. It collects those item IDs and strikes off every ID claimed by a
        /// recipe or a craftable. It reports recipes whose main item isn't in the set and records
        /// an error for each ID left unclaimed. Missing side-effect items are set up along the way,
        /// and only that case triggers saving.
        /// </summary>
        internal void CheckRecipeItems()
        {
            HashSet<int> idsOfResultItems = new HashSet<int>();
            foreach (PickupableObject item in LootManager.EAItems)
            {
                if (Component_Inventory.MatchesFilter(item, FilterForItems.APOTH_RESULTS, false) && item.Name != "Failed Cure")
                {
                    idsOfResultItems.Add(item.UniqueID);
                }
            }

            bool dataChanged = false;
            for (int i = 0; i < apothRecipes.Count; i++)
            {
                // Removing the entry at i and stepping i back keeps the loop from skipping the
                // element that shifts into slot i.
                if (apothRecipes[i].IsMalady() && apothRecipes[i].resultType == ApothResult.PartialCure) //Maladies had partial cures before dictated
                {
                    // These removals don't set dataChanged, so they reach the file only if a
                    // side-effect setup in the same pass triggers the save.
                    apothRecipes.RemoveAt(i);
                    i--;
                }
                else
                {
                    // IDs are struck off as recipes claim them, so a second recipe sharing the
                    // same ItemID finds it gone and also raises the banner. When the main item is
                    // missing, its side-effect ID stays in the set and is later reported as
                    // unlinked.
                    if (idsOfResultItems.Contains(apothRecipes[i].ItemID))
                    {
                        idsOfResultItems.Remove(apothRecipes[i].ItemID);
                        idsOfResultItems.Remove(apothRecipes[i].ItemIDWithSideEffects);
                    }
                    else
                    {
                        BaseGame.AddBanner("No item found for recipe " + apothRecipes[i].ItemID, Microsoft.Xna.Framework.Color.Red);
                    }

                    // A recipe that needs side-effect setup has its variant prepared here, and
                    // that marks the data for saving.
                    if (apothRecipes[i].NeedsSideEffectSetup())
                    {
                        apothRecipes[i].SetupItemWithSideEffects();
                        dataChanged = true;
                    }
                }
            }

            for (int i = 0; i < apothCraftables.Count; i++)
            {
                if (idsOfResultItems.Contains(apothCraftables[i].itemID))
                {
                    idsOfResultItems.Remove(apothCraftables[i].itemID);
                }
            }
            idsOfResultItems.Remove(863); //Remove failed cure from list

            // Saving recipes, item files and trait data once after the loop means at most one save
            // per pass, however many recipes changed.
            if (dataChanged)
            {
                SaveData();
                LootManager.SaveItemFiles();
                ItemTraitManager.Save();
            }

            // Any ID left here is an apothecary result item that no recipe, no craftable and not
            // the failed-cure entry claims.
            if (idsOfResultItems.Count > 0)
            {
                foreach (int idx in idsOfResultItems)
                {
                    BaseGame.RecordError("Item found with no linking recipe (should move out of EA items) " + LootManager.FullItemLookup[idx].Name);
                }
            }
        }

        /// <summary>
        /// Builds the trait list for a result item from the cure traits of its recipe's ailment.
        /// Branded cures get all of them, off-brand cures get all but the last (3 traits give the
        /// first 2), partial cures get only the first, and failed cures get none. A side-effect
        /// variant then gets one extra trait: a random side effect when specifySideEffect is set,
        /// otherwise the generic SideEffect marker.
        /// </summary>
        internal List<ItemTrait> GetTraitsInfoForApothRecipe(int resultItemID, bool specifySideEffect)
        {
            List<ItemTrait> returnedTraits = new List<ItemTrait>();

            ApothRecipeSetup recipe = GetRecipeForResult(resultItemID);
            if (recipe == null)
            {
                // An item with no recipe returns an empty list.
                return returnedTraits;
            }

            // The ailment is resolved through the recipe's main ItemID, so a side-effect variant
            // resolves to the same ailment as its plain item.
            AilmentBase ailment = GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(GetAilmentBasedOnItem(recipe.ItemID));
            if (recipe != null)
            {
                switch (recipe.resultType)
                {
                    case ApothResult.BrandedCure:
                        for (int j = 0; j < ailment.CureTraits.Count; j++)
                        {
                            returnedTraits.Add(ailment.CureTraits[j]);
                        }
                        break;
                    case ApothResult.OffBrandCure:
                        for (int j = 0; j < (ailment.CureTraits.Count - 1); j++)
                        {
                            returnedTraits.Add(ailment.CureTraits[j]);
                        }
                        break;
                    case ApothResult.PartialCure:
                        returnedTraits.Add(ailment.CureTraits[0]);
                        break;
                }

                // Only the side-effect variant gets the extra trait; the recipe's plain item does
                // not.
                if (recipe.ItemIDWithSideEffects == resultItemID)
                {
                    if (specifySideEffect)
                    {
                        returnedTraits.Add(ItemTraitManager.GetRandomSideEffect());
                    }
                    else
                    {
                        returnedTraits.Add(ItemTrait.SideEffect);
                    }
                }
            }

            return returnedTraits;
        }

        /// <summary>
        /// Reputation comes from ApothCustomMix.CalculateRep, using the item's quality and whether
        /// it is the side-effect variant, plus the caller's specialisation, stored flag and rating.
        /// </summary>
        internal int GetCureRep(int itemtouse, ShopSpecialisation specialisation, bool stored, int rating)
        {
            return ApothCustomMix.CalculateRep(GetCureQuality(itemtouse), DoesCureHaveSideEffect(itemtouse), specialisation, stored, rating);
        }

        /// <summary>
        /// Picks uniformly among the main ItemIDs of branded-cure recipes, so side-effect variants
        /// are never chosen. At least one branded recipe must exist, because Next(0) returns 0 and
        /// indexing an empty list throws.
        /// </summary>
        internal int GetRandomBrandedCureItemID()
        {
            List<int> idForCures = new List<int>();
            for (int i = 0; i < apothRecipes.Count; i++)
            {
                if (apothRecipes[i].resultType == ApothResult.BrandedCure)
                {
                    idForCures.Add(apothRecipes[i].ItemID);
                }
            }
            return idForCures[BaseGame.randgenerator.Next(idForCures.Count)];
        }

        /// <summary>
        /// Works like GetRandomBrandedCureItemID but over off-brand recipes, and likewise needs at
        /// least one such recipe.
        /// </summary>
        internal int GetRandomOffBrandCureItemID()
        {
            List<int> idForCures = new List<int>();
            for (int i = 0; i < apothRecipes.Count; i++)
            {
                if (apothRecipes[i].resultType == ApothResult.OffBrandCure)
                {
                    idForCures.Add(apothRecipes[i].ItemID);
                }
            }
            return idForCures[BaseGame.randgenerator.Next(idForCures.Count)];
        }
    }
}
