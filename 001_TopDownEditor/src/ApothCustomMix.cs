using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Apothecary;

namespace TopDownEditor
{
    /// <summary>
    /// One apothecary mix: the ingredient items put together and what they make. An ailment is
    /// cured by the traits of its cure (AilmentBase.CureTraits): a mix with every cure trait made
    /// at the ailment's station is a branded cure, one lacking only the last trait off-brand, one
    /// with just the first a partial cure (not for maladies); anything else fails. Ingredient
    /// traits that cure nothing are side effects and give the side-effect variant of the cure.
    /// </summary>
    public class ApothCustomMix
    {
        public List<int> ItemsList = new List<int>();
        public int resultItemID = -1;
        public ApothResult cureQuality = ApothResult.FailedCure;
        public int StarRating = 1;
        /// <summary>
        /// Made earlier and taken from the shelf rather than mixed for the customer.
        /// </summary>
        public bool StoredItem;
        /// <summary>
        /// The illness traits the mix was set against, those it cured, and those left after it
        /// (with anything it added).
        /// </summary>
        public List<ItemTrait> initial = new List<ItemTrait>();
        public List<ItemTrait> cured = new List<ItemTrait>();
        public List<ItemTrait> results = new List<ItemTrait>();
        public List<ItemTrait> sideeffects = new List<ItemTrait>();

        private List<ItemTrait> GetMixTraits()
        {
            List<ItemTrait> traits = new List<ItemTrait>();
            foreach (int item in ItemsList)
            {
                ItemTraitDetails details = ItemTraitManager.GetTraitInfoForItem(item);
                if (details != null)
                {
                    traits.AddRange(details.itemTraits);
                }
            }
            return traits;
        }

        /// <summary>
        /// The result this mix gives for the ailment when made as the given cure type; also sets
        /// cureQuality and the side effects.
        /// </summary>
        internal ApothResult CheckResult(AilmentBase ailment, CureType cureType)
        {
            List<ItemTrait> traits = GetMixTraits();
            sideeffects = traits.Where(t => !ailment.CureTraits.Contains(t)).Distinct().ToList();
            int covered = 0;
            while (covered < ailment.CureTraits.Count && traits.Contains(ailment.CureTraits[covered]))
            {
                covered++;
            }
            if (!ailment.IsRightCure(cureType) || covered == 0)
            {
                cureQuality = ApothResult.FailedCure;
            }
            else if (covered == ailment.CureTraits.Count)
            {
                cureQuality = ApothResult.BrandedCure;
            }
            else if (covered == ailment.CureTraits.Count - 1)
            {
                cureQuality = ApothResult.OffBrandCure;
            }
            else
            {
                cureQuality = ailment.IsMalady ? ApothResult.FailedCure : ApothResult.PartialCure;
            }
            return cureQuality;
        }

        /// <summary>
        /// Works out the result item. The ailment is the customer's, else the one the chosen
        /// recipe cures, else the one this mix cures best.
        /// </summary>
        internal void CalculateResult(int ailmentID, int selectedRecipe, Stations station)
        {
            CureType cureType = ConvertToCure(station);
            AilmentBase ailment = null;
            if (ailmentID != -1 && GameStatePlayGame.ApothAilmentManager.AilmentLookup.ContainsKey(ailmentID))
            {
                ailment = GameStatePlayGame.ApothAilmentManager.AilmentLookup[ailmentID];
            }
            else if (selectedRecipe != -1)
            {
                ailment = GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(GameStatePlayGame.ApothRecipeManager.GetAilmentBasedOnItem(selectedRecipe));
            }
            else
            {
                ApothResult best = ApothResult.FailedCure;
                foreach (AilmentBase candidate in GameStatePlayGame.ApothAilmentManager.AilmentLookup.Values)
                {
                    ApothResult result = CheckResult(candidate, cureType);
                    if (result < best)
                    {
                        best = result;
                        ailment = candidate;
                    }
                }
            }

            cured.Clear();
            initial.Clear();
            if (ailment == null)
            {
                cureQuality = ApothResult.FailedCure;
            }
            else
            {
                CheckResult(ailment, cureType);
                initial.AddRange(ailment.GetIllnessTraits());
                List<ItemTrait> traits = GetMixTraits();
                for (int i = 0; i < ailment.CureTraits.Count; i++)
                {
                    if (traits.Contains(ailment.CureTraits[i]))
                    {
                        cured.Add(initial[i]);
                    }
                }
            }
            results = initial.Where(t => !cured.Contains(t)).Concat(sideeffects).ToList();

            ApothRecipeSetup recipe = ailment == null ? null : GameStatePlayGame.ApothRecipeManager.GetRecipe(ailment.UID, cureQuality);
            if (recipe != null)
            {
                resultItemID = sideeffects.Count > 0 && recipe.ItemIDWithSideEffects != -1 ? recipe.ItemIDWithSideEffects : recipe.ItemID;
            }
            else
            {
                cureQuality = ApothResult.FailedCure;
                resultItemID = GetFailedCureItem(cureType);
            }
        }

        /// <summary>
        /// Each cure type has its own failed cure.
        /// </summary>
        private static int GetFailedCureItem(CureType cureType)
        {
            switch (cureType)
            {
                case CureType.Cream:
                    return (int)ItemLookup.Failed_Cure_Cream;
                case CureType.Potion:
                    return (int)ItemLookup.Failed_Cure_Potion;
                default:
                    return (int)ItemLookup.Failed_Cure_Powder;
            }
        }

        /// <summary>
        /// Reads back a made cure item as a mix for the given ailment: a cure for another ailment
        /// fails.
        /// </summary>
        internal void SetupBasedOnItem(PickupableObject item, int ailmentID)
        {
            resultItemID = item.UniqueID;
            StarRating = item.StarRating;
            cureQuality = GameStatePlayGame.ApothRecipeManager.GetAilmentBasedOnItem(resultItemID) == ailmentID
                ? GameStatePlayGame.ApothRecipeManager.GetCureQuality(resultItemID) : ApothResult.FailedCure;
            initial.Clear();
            cured.Clear();
            sideeffects.Clear();
            if (GameStatePlayGame.ApothAilmentManager.AilmentLookup.TryGetValue(ailmentID, out AilmentBase ailment))
            {
                initial.AddRange(ailment.GetIllnessTraits());
                if (cureQuality != ApothResult.FailedCure)
                {
                    List<ItemTrait> cureTraits = GameStatePlayGame.ApothRecipeManager.GetTraitsInfoForApothRecipe(resultItemID, false);
                    for (int i = 0; i < ailment.CureTraits.Count; i++)
                    {
                        if (cureTraits.Contains(ailment.CureTraits[i]))
                        {
                            cured.Add(initial[i]);
                        }
                    }
                }
            }
            if (GameStatePlayGame.ApothRecipeManager.DoesCureHaveSideEffect(resultItemID))
            {
                sideeffects.Add(ItemTraitManager.GetRandomSideEffect());
            }
            results = initial.Where(t => !cured.Contains(t)).Concat(sideeffects).ToList();
        }

        /// <summary>
        /// Sets the traits in hand (a customer's illness or buff) against those being added: an
        /// added trait cancels its opposite, otherwise it stays as a new trait. results holds what
        /// is left.
        /// </summary>
        internal void OldTraitSetup(List<ItemTrait> current, List<ItemTrait> added)
        {
            initial = new List<ItemTrait>(current);
            results = new List<ItemTrait>(current);
            cured.Clear();
            foreach (ItemTrait trait in added)
            {
                ItemTrait opposite = ItemTraitManager.GetTraitOpposite(trait);
                if (results.Contains(opposite))
                {
                    results.Remove(opposite);
                    cured.Add(opposite);
                }
                else if (!results.Contains(trait))
                {
                    results.Add(trait);
                }
            }
        }

        internal CureType ConvertToCure(Stations station)
        {
            switch (station)
            {
                case Stations.Cream:
                    return CureType.Cream;
                case Stations.Potion:
                    return CureType.Potion;
                default:
                    return CureType.Powder;
            }
        }

        internal Stations ConvertCureToStation(CureType cureType)
        {
            switch (cureType)
            {
                case CureType.Cream:
                    return Stations.Cream;
                case CureType.Potion:
                    return Stations.Potion;
                default:
                    return Stations.Powder;
            }
        }

        internal bool IsValidPotion()
        {
            return resultItemID != -1 && cureQuality != ApothResult.FailedCure;
        }

        /// <summary>
        /// A failed mix is not kept on the shop's shelf.
        /// </summary>
        internal bool CanStore()
        {
            return cureQuality != ApothResult.FailedCure;
        }

        internal int GetResultCost()
        {
            if (resultItemID == -1 || cureQuality == ApothResult.FailedCure)
            {
                return 0;
            }
            return LootManager.FullItemLookup[resultItemID].GetMoneyToSell(StarRating);
        }

        internal string GetCureDescription()
        {
            return resultItemID == -1 ? "" : GameStatePlayGame.ApothRecipeManager.GetCureDescription(resultItemID);
        }

        /// <summary>
        /// What the patient says when served: cured, partly cured or not cured.
        /// </summary>
        internal string GetCorrectTagForComplete()
        {
            if (cureQuality == ApothResult.FailedCure || cured.Count == 0)
            {
                return "PATIENT_NOT_CURED";
            }
            if (cured.Count < initial.Count)
            {
                return "PATIENT_PARTIALLY_CURED";
            }
            return "PATIENT_CURED";
        }

        /// <summary>
        /// What the ingredients cost together.
        /// </summary>
        internal int GetMaterialCost()
        {
            int cost = 0;
            foreach (int item in ItemsList)
            {
                cost += LootManager.FullItemLookup[item].Cost;
            }
            return cost;
        }

        internal string GetIngredientsList()
        {
            return string.Join(", ", ItemsList.Select(item => LootManager.FullItemLookup[item].Name));
        }

        /// <summary>
        /// The traits the ingredients give together.
        /// </summary>
        internal string GetEndTraits()
        {
            return string.Join(", ", GetMixTraits().Distinct());
        }

        internal string GetResultInfo()
        {
            return string.Format("{0} item {1} stars {2} traits [{3}] side effects [{4}]", cureQuality, resultItemID, StarRating, string.Join(",", results), string.Join(",", sideeffects));
        }

        internal int CalculateRep(ShopSpecialisation specialisation, int rating)
        {
            return CalculateRep(cureQuality, sideeffects.Count > 0, specialisation, StoredItem, rating);
        }

        /// <summary>
        /// The rep a served cure earns, from the balance values for its result; an apothecary
        /// with a specialisation keeps some rep on cures with side effects. The star rating moves
        /// a working cure up or down by up to 2 around 3 stars.
        /// </summary>
        internal static int CalculateRep(ApothResult quality, bool sideEffect, ShopSpecialisation specialisation, bool stored, int rating)
        {
            int rep;
            switch (quality)
            {
                case ApothResult.BrandedCure:
                    rep = sideEffect ? GameStatePlayGame.balance.ApothBrandCureWithSideEffect : GameStatePlayGame.balance.ApothBrandCure;
                    break;
                case ApothResult.OffBrandCure:
                    rep = sideEffect ? GameStatePlayGame.balance.ApothOffBrandCureWithSideEffect : GameStatePlayGame.balance.ApothOffBrandCure;
                    break;
                case ApothResult.PartialCure:
                    rep = GameStatePlayGame.balance.ApothPartialCure;
                    break;
                case ApothResult.Placebo:
                    return GameStatePlayGame.balance.ApothPlaceboRep;
                default:
                    return -GameStatePlayGame.balance.ApothFailedCure;
            }
            if (sideEffect && specialisation != ShopSpecialisation.None)
            {
                rep += GameStatePlayGame.balance.ApothSpecialisationRepRetainedFromSideEffectCures;
            }
            return System.Math.Max(1, rep + rating - 3);
        }
    }
}
