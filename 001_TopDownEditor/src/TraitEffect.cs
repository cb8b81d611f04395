/*
 * A buff driven by an item's trait list (ItemTraitDetails): stat effects, display text and special
 * player effects all read the same details. The details are either fetched from ItemTraitManager
 * by the pickup's UniqueID or passed in for a crafted item. Most methods re-fetch them by PickupID
 * whenever the field is null, for example after the parameterless constructor. StarRating sets the
 * strength of each stat effect and, through details, the duration. When Narcolepsy is present, one
 * stat is chosen at creation and forced negative in GetStatEffect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;
using MonoProtoFramework;
namespace TopDownEditor
{
    public class TraitEffect : BuffEffect
    {

        public ItemTraitDetails details;
        public int StarRating;
        public StatType NarcoAffected;

        /// <summary>
        /// Parameterless constructor for XmlSerializer, which fills the fields afterwards.
        /// </summary>
        public TraitEffect()
        {

        }
        public TraitEffect(PickupableObject pickup)
        {
            PickupID = pickup.UniqueID;
            details = ItemTraitManager.GetTraitInfoForItem(PickupID);
            StarRating = pickup.StarRating;
            // The duration comes from the trait tier table for this star rating; with no trait
            // details it falls back to 1.
            TimeLimit = new IngameTime(details != null ? details.GetTimeForTier(StarRating) : 1);

            if (ContainsItemTrait(ItemTrait.Narcolepsy))
            {
                // Picks one StatType by its underlying value 0–9 as the stat that Narcolepsy
                // weakens. It is rolled once here, so it stays fixed for the life of the buff.
                NarcoAffected = (StatType)BaseGame.randgenerator.Next(10);
            }
        }

        /// <summary>
        /// Crafted buffs receive their details directly, so PickupID and StarRating keep their
        /// defaults, and the clamp in GetStatEffect treats the rating as 1. The duration is
        /// craftedRating * 4 * Tier, for example 3 * 4 * 2 = 24.
        /// </summary>
        public TraitEffect(int craftedRating, ItemTraitDetails newtraitdetails)
        {
            details = newtraitdetails;

            TimeLimit = new IngameTime(craftedRating * 4 * details.Tier);

            if (ContainsItemTrait(ItemTrait.Narcolepsy))
            {
                NarcoAffected = (StatType)BaseGame.randgenerator.Next(10);
            }
        }
        internal override int GetStarRating()
        {
            return StarRating;
        }
        internal override void RemoveTrait(ItemTrait trait)
        {
            // Removes the trait from the details object held in this buff, which changes every
            // later check, stat effect and display that reads it.
            if (details != null)
            {
                details.itemTraits.Remove(trait);
            }
        }

        public bool ContainsItemTrait(ItemTrait trait)
        {

            // Reloads details if needed; returns false if none exist for this PickupID.
            if (details == null)
            {
                details = ItemTraitManager.GetTraitInfoForItem(PickupID);
            }

            return details != null && details.itemTraits.Contains(trait);
        }

        /// <summary>
        /// The buff's traits, one a line, each named only once the player has learned it
        /// (PlayerData.KnownItemTraits) and shown as "?" before.
        /// </summary>
        internal string GetKnownInfo()
        {
            if (details == null)
            {
                details = ItemTraitManager.GetTraitInfoForItem(PickupID);
            }
            List<string> lines = new List<string>();
            // With no details the result is an empty string.
            if (details != null)
            {
                foreach (ItemTrait trait in details.itemTraits)
                {
                    lines.Add(GameStatePlayGame.saveData.PlayerData.KnownItemTraits.Contains((int)trait) ? trait.ToString() : "?");
                }
            }
            return string.Join("\n", lines);
        }

        internal override bool HasTrait(ItemTrait trait)
        {

            return ContainsItemTrait(trait);

        }

        internal override int GetStatEffect(StatType stat)
        {
            if (details == null)
            {
                details = ItemTraitManager.GetTraitInfoForItem(PickupID);
            }
            if (details == null)
                return 0;

            // clamp between 1 to 5 to avoid runtime errors if ratings fall outside them somehow
            var tier = MathHelper.Clamp(StarRating, 1, 5);
            // Each matching trait overwrites statVal instead of adding to it, so when two traits
            // target the same stat, the later one in the list decides.
            int statVal = 0;
            for (int i = 0; i < details.itemTraits.Count; i++)
            {
                switch (details.itemTraits[i])
                {
                    // Each case moves on to the next trait unless it targets the requested stat; a
                    // matching trait gives +tier or -tier.
                    case ItemTrait.Accuracy:
                        if (stat != StatType.ACCURACY)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Clumsiness:
                        if (stat != StatType.ACCURACY)
                            continue;
                        statVal = -tier;
                        break;
                    case ItemTrait.Speed:
                        if (stat != StatType.SPEED)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Sedative:
                        if (stat != StatType.SPEED)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Intelligence:
                        if (stat != StatType.INTELLIGENCE)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Stupidity:
                        if (stat != StatType.INTELLIGENCE)
                            continue;
                        statVal = -tier;
                        break;
                    case ItemTrait.Stamina:
                        if (stat != StatType.STAMINA)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Laziness:
                        if (stat != StatType.STAMINA)
                            continue;
                        statVal = -tier;
                        break;
                    case ItemTrait.Strength:
                        if (stat != StatType.STRENGTH)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Weakness:

                        if (stat != StatType.STRENGTH)
                            continue;

                        statVal = -tier;
                        break;
                    case ItemTrait.Toughness:
                        if (stat != StatType.TOUGHNESS)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Meek:
                        if (stat != StatType.TOUGHNESS)
                            continue;
                        statVal = -tier;
                        break;
                    case ItemTrait.Constitution:
                        if (stat != StatType.CONSTITUTION)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Squeamish:
                        if (stat != StatType.CONSTITUTION)
                            continue;
                        statVal = -tier;
                        break;
                    case ItemTrait.Virility:
                        if (stat != StatType.VIRILITY)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Infertility:
                        if (stat != StatType.VIRILITY)
                            continue;
                        statVal = -tier;
                        break;
                    case ItemTrait.Charm:
                        if (stat != StatType.CHARM)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Repel:
                        if (stat != StatType.CHARM)
                            continue;
                        statVal = -tier;
                        break;
                    case ItemTrait.Barter:
                        if (stat != StatType.BARTER)
                            continue;
                        statVal = tier;
                        break;
                    case ItemTrait.Weakwilled:
                        if (stat != StatType.BARTER)
                            continue;
                        statVal = -tier;
                        break;
                }
            }

            // Only negative results change, and only when the list doesn't hold both AntiSickness
            // and Emetic. AntiSickness alone zeroes the penalty, Emetic alone doubles it (-3
            // becomes -6), and with both the value is left unchanged.
            if (statVal < 0 && (!details.itemTraits.Contains(ItemTrait.AntiSickness) || !details.itemTraits.Contains(ItemTrait.Emetic)))
            {
                if (details.itemTraits.Contains(ItemTrait.AntiSickness))
                {
                    statVal = 0;
                }
                else if (details.itemTraits.Contains(ItemTrait.Emetic))
                {
                    statVal *= 2;
                }
            }

            // Narcolepsy is applied last and overrides the result for the chosen stat, so that
            // stat is -tier even if a positive trait matched or AntiSickness was present.
            if (HasTrait(ItemTrait.Narcolepsy))
            {
                if (NarcoAffected == stat)
                {
                    statVal = -tier;
                }
            }

            return statVal;
        }

        public override void EnablePlayerEffect()
        {
            if (details == null)
            {
                details = ItemTraitManager.GetTraitInfoForItem(PickupID);
            }
            if (details == null)
                return;
            for (int i = 0; i < details.itemTraits.Count; i++)
            {
                ItemTrait itemTrait = details.itemTraits[i];
                switch (itemTrait)
                {
                    // SeeInDark replaces the global night tint with blue scaled by 0.9.
                    case ItemTrait.SeeInDark:
                        GameStatePlayGame.Night = Color.Blue * 0.9f;
                        break;

                }
            }
        }

        public override void DisablePlayerEffect()
        {
            if (details == null)
            {
                // When details are missing, this call only loads them and undoes nothing.
                details = ItemTraitManager.GetTraitInfoForItem(PickupID);
                return;
            }

            for (int i = 0; i < details.itemTraits.Count; i++)
            {
                ItemTrait itemTrait = details.itemTraits[i];
                switch (itemTrait)
                {
                    case ItemTrait.SeeInDark:
                        // Reloading the current map's lighting replaces the tint set by
                        // EnablePlayerEffect.
                        GameStatePlayGame.currentMap.LoadLighting();
                        break;

                }
            }
        }

        internal static TextStyleEnum GetTraitStyle(ItemTrait itemTrait)
        {
            // The listed traits use the GoodEffect text style; every other trait uses TraitEffect.
            switch (itemTrait)
            {
                case ItemTrait.Speed:
                case ItemTrait.Barter:
                case ItemTrait.Charm:
                case ItemTrait.Infertility:
                case ItemTrait.Intelligence:
                case ItemTrait.Sedative:
                case ItemTrait.SeeInDark:
                case ItemTrait.Strength:
                case ItemTrait.Stupidity:
                case ItemTrait.Repel:
                case ItemTrait.Virility:
                case ItemTrait.Weakness:
                case ItemTrait.Weakwilled:
                    return TextStyleEnum.GoodEffect;
                default:
                    return TextStyleEnum.TraitEffect;
            }
        }

        internal List<ItemTrait> GetItemTraits()
        {
            if (details == null)
            {
                details = ItemTraitManager.GetTraitInfoForItem(PickupID);
            }

            // Falls back to a new ItemTraitDetails, stored in the field, so this never
            // dereferences null details.
            if (details == null)
            {
                details = new ItemTraitDetails();
            }

            return details.itemTraits;
        }
    }
}
