/*
 * Represents one pickupable item as a row of an editor table. Each row draws its column cells,
 * orders itself against other rows by a chosen column, and turns clicks, wheel-style adjustments
 * and picked enum values into changes on shared game data. The constructor takes a one-time
 * snapshot of usage counts and caches the item's rating conditions and trait details, either of
 * which may be null. Rating, trait, spawn and proverb cells read and write static managers keyed
 * by the item's UniqueID. When a click or a set needs a record that does not exist yet, a new one
 * is created and added to the manager's list. SetValue on spawn columns depends on LeftClickValue
 * having prepared the spawn record first.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;

namespace TopDownEditor
{
    /// <summary>
    /// Columns not handled here go to the RowValue base in CompareTo and GetEnumToSet. Draw returns
    /// without drawing anything for them.
    /// </summary>
    class ItemValue : RowValue
    {
        /// <summary>
        /// The item this row edits. Every manager lookup and every record created in this class is
        /// keyed by its UniqueID.
        /// </summary>
        public PickupableObject Pickup;
        /// <summary>
        /// Counts computed once in the constructor and only read by Draw afterwards. Changes to
        /// sims or recipes made while this row exists are not reflected until a new ItemValue is
        /// built.
        /// </summary>
        int npclikes, npcdislikes, recipescontaining;
        /// <summary>
        /// Snapshot counts of levels holding the item, taken from the current overview's checklist,
        /// and of loot tables containing it.
        /// </summary>
        int iteminlevelcount, loottablecount;
        /// <summary>
        /// The item's rating conditions, or null until a left click on a rating column creates one.
        /// A record created here is added to ItemRatingManager.itemRatingConditions, so later edits
        /// through this field reach that shared list.
        /// </summary>
        ItemRatingConditions conditions;
        /// <summary>
        /// The item's trait details, or null until a left click or SetValue on a trait column
        /// creates one and adds it to ItemTraitManager.itemTraitDetails.
        /// </summary>
        ItemTraitDetails traits;

        /// <summary>
        /// Builds the row from the item alone. GameStateGameModeEditor.currentOverview must already
        /// be set, because the level count is read through it here.
        /// </summary>
        public ItemValue(PickupableObject pickup)
        {
            Pickup = pickup;
            Name = pickup.Name;
            // Each permanent sim adds at most one to one counter, and any reaction other than LIKE
            // or DISLIKE is ignored. For example, 5 sims where 2 like the item and 1 dislikes it
            // give npclikes 2 and npcdislikes 1.
            for (int i = 0; i < SimManager.PermanentSims.Count; i++)
            {
                switch (SimManager.PermanentSims[i].GetReactionToItem(pickup.UniqueID))
                {
                    case NPCReaction.LIKE: npclikes++; break;
                    case NPCReaction.DISLIKE: npcdislikes++; break;
                }
            }
            recipescontaining = RecipeManager.GetRecipeCountContaining(pickup.UniqueID);
            iteminlevelcount = GameStateGameModeEditor.currentOverview.eAItemChecklist.GetCountForItemAcrossAllLevels(pickup.UniqueID);
            loottablecount = LootManager.GetLootTableCountContaining(pickup.UniqueID);
            // Either lookup may yield null. Every later use of conditions or traits checks for
            // null, or creates the record first.
            conditions = ItemRatingManager.GetConditionsForItem(pickup.UniqueID);
            traits = ItemTraitManager.GetTraitInfoForItem(pickup.UniqueID);
        }

        /// <summary>
        /// Builds a text key for this row and for setB and compares the two as strings. Cost is
        /// compared numerically and PickupType by type and then name; both return at once. A side
        /// with no value gets the key "X", so rows lacking data share one key and order together.
        /// Columns that leave either key null fall back to the base comparison.
        /// </summary>
        internal override int CompareTo(RowValue setB, ColumnType currentColumn)
        {
            ItemValue valueB = setB as ItemValue;

            string mys = null, theirs = null;
            // Spawn keys come from each item's FishSpawn record. Only region and circumstance
            // produce keys. The four SpawnCondition columns set nothing here or below, so they
            // reach the base comparison.
            if (IsSpawnColumn(currentColumn))
            {
                FishSpawn myFishSpawn = FishSpawnManager.GetFishSpawn(Pickup.UniqueID);
                FishSpawn theirFishSpawn = FishSpawnManager.GetFishSpawn(valueB.Pickup.UniqueID);
                switch (currentColumn)
                {
                    case ColumnType.SpawnRegion:
                        mys = myFishSpawn != null ? myFishSpawn.region.ToString() : "X";
                        theirs = theirFishSpawn != null ? theirFishSpawn.region.ToString() : "X";
                        break;
                    case ColumnType.SpawnCircumstance:
                        mys = myFishSpawn != null ? myFishSpawn.circumstance.ToString() : "X";
                        theirs = theirFishSpawn != null ? theirFishSpawn.circumstance.ToString() : "X";
                        break;
                }
            }

            switch (currentColumn)
            {
                // Numeric comparison of costs, returned directly, so a cost of 10 sorts after 9
                // rather than by text.
                case ColumnType.Cost: return Pickup.Cost.CompareTo(valueB.Pickup.Cost);
                case ColumnType.Rating_Up_1:
                    // Rating keys are each condition's ToString text, so rows order by how their
                    // conditions print, not by condition kind.
                    mys = conditions != null && conditions.firstCondition != null ? conditions.firstCondition.ToString() : "X";
                    theirs = valueB.conditions != null && valueB.conditions.firstCondition != null ? valueB.conditions.firstCondition.ToString() : "X";
                    break;
                case ColumnType.Rating_Up_2:
                    mys = conditions != null && conditions.secondCondition != null ? conditions.secondCondition.ToString() : "X";
                    theirs = valueB.conditions != null && valueB.conditions.secondCondition != null ? valueB.conditions.secondCondition.ToString() : "X";
                    break;
                case ColumnType.Rating_Up_3:
                    mys = conditions != null && conditions.thirdCondition != null ? conditions.thirdCondition.ToString() : "X";
                    theirs = valueB.conditions != null && valueB.conditions.thirdCondition != null ? valueB.conditions.thirdCondition.ToString() : "X";
                    break;
                case ColumnType.Rating_Up_4:
                    mys = conditions != null && conditions.fourthCondition != null ? conditions.fourthCondition.ToString() : "X";
                    theirs = valueB.conditions != null && valueB.conditions.fourthCondition != null ? valueB.conditions.fourthCondition.ToString() : "X";
                    break;
                case ColumnType.Trait_1:
                    // Trait slot i exists only when the list has more than i entries. With two
                    // traits, Trait_1 and Trait_2 get real keys and Trait_3 gets "X".
                    mys = traits != null && traits.itemTraits.Count > 0 ? traits.itemTraits[0].ToString() : "X";
                    theirs = valueB.traits != null && valueB.traits.itemTraits.Count > 0 ? valueB.traits.itemTraits[0].ToString() : "X";
                    break;
                case ColumnType.Trait_2:
                    mys = traits != null && traits.itemTraits.Count > 1 ? traits.itemTraits[1].ToString() : "X";
                    theirs = valueB.traits != null && valueB.traits.itemTraits.Count > 1 ? valueB.traits.itemTraits[1].ToString() : "X";
                    break;
                case ColumnType.Trait_3:
                    mys = traits != null && traits.itemTraits.Count > 2 ? traits.itemTraits[2].ToString() : "X";
                    theirs = valueB.traits != null && valueB.traits.itemTraits.Count > 2 ? valueB.traits.itemTraits[2].ToString() : "X";
                    break;
                case ColumnType.TraitTier:
                    // Tier is compared as text. For the single-digit tiers that AdjustValue
                    // produces, this matches numeric order.
                    mys = traits != null ? traits.Tier.ToString() : "X";
                    theirs = valueB.traits != null ? valueB.traits.Tier.ToString() : "X";
                    break;
                // Rows of the same pickup type are ordered by name. The result is rows grouped by
                // type and alphabetical within each group.
                case ColumnType.PickupType:
                    if (Pickup.typeOfPickup == valueB.Pickup.typeOfPickup)
                        return Pickup.Name.CompareTo(valueB.Pickup.Name);
                    return Pickup.typeOfPickup.CompareTo(valueB.Pickup.typeOfPickup);
            }
            // Both keys are non-null only after a handled rating, trait, tier or spawn case has
            // set them.
            if (mys != null && theirs != null)
                return mys.CompareTo(theirs);

            return base.CompareTo(setB, currentColumn);
        }

        /// <summary>
        /// Chooses the enum type whose values a cell accepts. Rating slots ask their own condition,
        /// because each condition kind supplies its own enum. An empty rating slot, or a column not
        /// listed, uses the base answer.
        /// </summary>
        internal override Type GetEnumToSet(ColumnType type)
        {
            switch (type)
            {
                case ColumnType.Rating_Up_1: return conditions != null && conditions.firstCondition != null ? conditions.firstCondition.GetEnumToSet() : base.GetEnumToSet(type);
                case ColumnType.Rating_Up_2: return conditions != null && conditions.secondCondition != null ? conditions.secondCondition.GetEnumToSet() : base.GetEnumToSet(type);
                case ColumnType.Rating_Up_3: return conditions != null && conditions.thirdCondition != null ? conditions.thirdCondition.GetEnumToSet() : base.GetEnumToSet(type);
                case ColumnType.Rating_Up_4: return conditions != null && conditions.fourthCondition != null ? conditions.fourthCondition.GetEnumToSet() : base.GetEnumToSet(type);
                // All three trait slots share the ItemTrait enum. The value chosen is written by
                // SetValue into the matching index of traits.itemTraits.
                case ColumnType.Trait_1:
                case ColumnType.Trait_2:
                case ColumnType.Trait_3:
                    return typeof(ItemTrait);
                case ColumnType.SpawnCircumstance: return typeof(SpawnCircumstance);
                case ColumnType.SpawnRegion: return typeof(RegionRep);
                // The four spawn condition slots share SimpleConditionType, which matches the
                // casts SetValue applies to fishSpawn.conditions.
                case ColumnType.SpawnCondition1:
                case ColumnType.SpawnCondition2:
                case ColumnType.SpawnCondition3:
                case ColumnType.SpawnCondition4:
                    return typeof(SimpleConditionType);
                // Potion colour uses the nested PotionColors enum. SetValue stores the picked
                // integer straight into the item's property mapping.
                case ColumnType.PotionColour: return typeof(NewUI.Apothecary.PotionIngredient.PotionColors);
                case ColumnType.PowderMaterial: return typeof(PowderMaterial);
            }
            return base.GetEnumToSet(type);
        }

        /// <summary>
        /// Without conditions the gossip count is 0. Otherwise ItemRatingConditions decides it.
        /// </summary>
        internal override int GetGossipCount()
        {
            if (conditions == null)
                return 0;
            return conditions.GetGossipCount();
        }

        /// <summary>
        /// The maximum rating is the condition count reported by ItemRatingConditions, or 0 when
        /// the item has no conditions.
        /// </summary>
        internal override int GetMaxRating()
        {
            if (conditions == null)
                return 0;
            return conditions.GetConditionCount();
        }

        /// <summary>
        /// Applies one adjustment for the column and returns, so at most one value changes per
        /// call. A rating slot always moves by exactly one step in the direction of amount: 5
        /// becomes Change(1), and -3 becomes Change(-1). An amount of 0 also becomes Change(-1),
        /// because only a positive amount counts as up. A missing record or empty slot makes the
        /// call do nothing.
        /// </summary>
        internal override void AdjustValue(ColumnType currentColumn, int amount)
        {
            if (currentColumn == ColumnType.Rating_Up_1 && conditions != null && conditions.firstCondition != null)
            {
                conditions.firstCondition.Change(amount > 0 ? 1 : -1);
                return;
            }
            if (currentColumn == ColumnType.Rating_Up_2 && conditions != null && conditions.secondCondition != null)
            {
                conditions.secondCondition.Change(amount > 0 ? 1 : -1);
                return;
            }
            if (currentColumn == ColumnType.Rating_Up_3 && conditions != null && conditions.thirdCondition != null)
            {
                conditions.thirdCondition.Change(amount > 0 ? 1 : -1);
                return;
            }
            if (currentColumn == ColumnType.Rating_Up_4 && conditions != null && conditions.fourthCondition != null)
            {
                conditions.fourthCondition.Change(amount > 0 ? 1 : -1);
                return;
            }
            // Trait slots receive the full amount, unlike rating slots, together with the slot
            // index 0, 1 or 2 for ItemTraitDetails.Change to interpret.
            if (currentColumn == ColumnType.Trait_1 && traits != null)
            {
                traits.Change(amount, 0);
                return;
            }
            if (currentColumn == ColumnType.Trait_2 && traits != null)
            {
                traits.Change(amount, 1);
                return;
            }
            if (currentColumn == ColumnType.Trait_3 && traits != null)
            {
                traits.Change(amount, 2);
                return;
            }
            if (currentColumn == ColumnType.TraitTier && traits != null)
            {
                // Toggles between tiers 1 and 2. Any other tier, such as 0 or 3, becomes 1.
                traits.Tier = traits.Tier == 1 ? 2 : 1;
                return;
            }
            if (currentColumn == ColumnType.TemperatureChange)
            {
                // Adds amount and clamps the result to plus or minus MAX_TEMPERATURE_RANGE. With a
                // range of R, a value of R-1 plus 5 gives R, and -R plus -1 stays at -R. An entry
                // must already exist at the item's UniqueID.
                ItemPropertyManager.allItemPropertyMapping[Pickup.UniqueID].TemperatureChange = MathHelper.Clamp(ItemPropertyManager.allItemPropertyMapping[Pickup.UniqueID].TemperatureChange + amount,
                    -ItemProperties.MAX_TEMPERATURE_RANGE,
                    ItemProperties.MAX_TEMPERATURE_RANGE);
            }
        }

        /// <summary>
        /// Handles a left click on a cell. Rating and trait clicks create and fill slots, and spawn
        /// clicks create the spawn record and condition slots. Only the three proverb columns
        /// return an ItemPicker; every other column acts in place and returns null.
        /// </summary>
        internal override EditorMode LeftClickValue(ColumnType currentColumn)
        {
            if (currentColumn == ColumnType.Rating_Up_1 || currentColumn == ColumnType.Rating_Up_2 || currentColumn == ColumnType.Rating_Up_3 || currentColumn == ColumnType.Rating_Up_4)
            {
                // Creates the conditions record on first use and registers it with
                // ItemRatingManager before caching it. This keeps the cached field and the shared
                // list pointing at the same object.
                if (conditions == null)
                {
                    ItemRatingConditions itemRatingConditions = new ItemRatingConditions() { UID = Pickup.UniqueID };
                    ItemRatingManager.itemRatingConditions.Add(itemRatingConditions);
                    conditions = itemRatingConditions;
                }
                if (currentColumn == ColumnType.Rating_Up_1)
                {
                    // Holding 1, 2 or 3 replaces the slot with a new simple, tool quality or
                    // follower condition, discarding what was there. With no key held, an existing
                    // condition is kept and only an empty slot gets a default. The first slot
                    // defaults to a simple condition.
                    if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D1))
                        conditions.firstCondition = new ItemRatingSimpleCondition();
                    else if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D2))
                        conditions.firstCondition = new ItemRatingToolQuality();
                    else if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D3))
                        conditions.firstCondition = new ItemRatingFollower();
                    else if (conditions.firstCondition == null)
                        conditions.firstCondition = new ItemRatingSimpleCondition();
                }
                else if (currentColumn == ColumnType.Rating_Up_2)
                {
                    // The second slot defaults to a tool quality condition when empty and no
                    // number key is held.
                    if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D1))
                        conditions.secondCondition = new ItemRatingSimpleCondition();
                    else if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D2))
                        conditions.secondCondition = new ItemRatingToolQuality();
                    else if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D3))
                        conditions.secondCondition = new ItemRatingFollower();
                    else if (conditions.secondCondition == null)
                        conditions.secondCondition = new ItemRatingToolQuality();
                }
                else if (currentColumn == ColumnType.Rating_Up_3)
                {
                    // The third slot defaults to a follower condition when empty and no number key
                    // is held.
                    if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D1))
                        conditions.thirdCondition = new ItemRatingSimpleCondition();
                    else if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D2))
                        conditions.thirdCondition = new ItemRatingToolQuality();
                    else if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D3))
                        conditions.thirdCondition = new ItemRatingFollower();
                    else if (conditions.thirdCondition == null)
                        conditions.thirdCondition = new ItemRatingFollower();
                }
                else if (currentColumn == ColumnType.Rating_Up_4)
                {
                    // The fourth slot defaults to a simple condition when empty and no number key
                    // is held.
                    if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D1))
                        conditions.fourthCondition = new ItemRatingSimpleCondition();
                    else if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D2))
                        conditions.fourthCondition = new ItemRatingToolQuality();
                    else if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.D3))
                        conditions.fourthCondition = new ItemRatingFollower();
                    else if (conditions.fourthCondition == null)
                        conditions.fourthCondition = new ItemRatingSimpleCondition();
                }
            }
            else if (currentColumn == ColumnType.Trait_1 || currentColumn == ColumnType.Trait_2 || currentColumn == ColumnType.Trait_3)
            {
                // Creates the trait record on first use, registers it with ItemTraitManager, then
                // caches it.
                if (traits == null)
                {
                    ItemTraitDetails itemTraitDetails = new ItemTraitDetails() { UID = Pickup.UniqueID };
                    ItemTraitManager.itemTraitDetails.Add(itemTraitDetails);
                    traits = itemTraitDetails;
                }
                // Pads the list with Accuracy up to the clicked slot and leaves existing entries
                // unchanged. Clicking Trait_3 on an empty list adds three Accuracy entries, so
                // Trait_1 and Trait_2 become filled as well.
                if (currentColumn == ColumnType.Trait_1)
                    while (traits.itemTraits.Count < 1)
                        traits.itemTraits.Add(ItemTrait.Accuracy);
                else if (currentColumn == ColumnType.Trait_2)
                    while (traits.itemTraits.Count < 2)
                        traits.itemTraits.Add(ItemTrait.Accuracy);
                else if (currentColumn == ColumnType.Trait_3)
                    while (traits.itemTraits.Count < 3)
                        traits.itemTraits.Add(ItemTrait.Accuracy);
            }
            else if (currentColumn == ColumnType.LocProverb1 || currentColumn == ColumnType.LocProverb2 || currentColumn == ColumnType.UseProverb)
            {
                // Opens a picker on the current proverb for this column. The callback runs later,
                // captures this item and column, and writes the choice back through
                // LootManager.SetProverb. Purpose reads, for example, "Pick UseProverb for "
                // followed by the item's name.
                return new ItemPicker(LootManager.GetProverb(Pickup.UniqueID, currentColumn), (value) =>
                {
                    LootManager.SetProverb(Pickup.UniqueID, currentColumn, value);
                }, PickupType.PROVERB)
                { Purpose = "Pick " + currentColumn + " for " + Pickup.Name };
            }
            else if (IsSpawnColumn(currentColumn))
            {
                // Creates a FishSpawn record for the item if none exists. A click on SpawnRegion
                // or SpawnCircumstance does nothing more than this.
                if (!FishSpawnManager.HasFishSpawn(Pickup.UniqueID))
                    FishSpawnManager.fishSpawn.Add(new FishSpawn() { UID = Pickup.UniqueID });
                FishSpawn fishSpawn = FishSpawnManager.GetFishSpawn(Pickup.UniqueID);
                // Pads the condition list with Any up to the clicked slot. SpawnCondition3 on an
                // empty list yields [Any, Any, Any]. SetValue relies on this padding before
                // writing by index.
                switch (currentColumn)
                {
                    case ColumnType.SpawnCondition1:
                        while (fishSpawn.conditions.Count < 1) fishSpawn.conditions.Add(SimpleConditionType.Any); break;
                    case ColumnType.SpawnCondition2:
                        while (fishSpawn.conditions.Count < 2) fishSpawn.conditions.Add(SimpleConditionType.Any); break;
                    case ColumnType.SpawnCondition3:
                        while (fishSpawn.conditions.Count < 3) fishSpawn.conditions.Add(SimpleConditionType.Any); break;
                    case ColumnType.SpawnCondition4:
                        while (fishSpawn.conditions.Count < 4) fishSpawn.conditions.Add(SimpleConditionType.Any); break;
                }
            }
            // All columns except the proverb ones end here with null.
            return null;
        }

        /// <summary>
        /// True for the six columns backed by the item's FishSpawn record. CompareTo,
        /// LeftClickValue, Draw and SetValue use it to decide when to look that record up.
        /// </summary>
        private bool IsSpawnColumn(ColumnType currentColumn)
        {
            switch (currentColumn)
            {
                case ColumnType.SpawnRegion:
                case ColumnType.SpawnCircumstance:
                case ColumnType.SpawnCondition1:
                case ColumnType.SpawnCondition2:
                case ColumnType.SpawnCondition3:
                case ColumnType.SpawnCondition4:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Handles a right click by clearing the cell's value. A rating slot is set to null, while
        /// the conditions record stays registered. A trait right-click cuts the list down to the
        /// slot's index, so Trait_2 on [a, b, c] leaves [a] and drops later slots too. A missing
        /// record makes the call do nothing.
        /// </summary>
        internal override void RightClickValue(ColumnType currentColumn)
        {
            if (currentColumn == ColumnType.Rating_Up_1 && conditions != null)
                conditions.firstCondition = null;
            else if (currentColumn == ColumnType.Rating_Up_2 && conditions != null)
                conditions.secondCondition = null;
            else if (currentColumn == ColumnType.Rating_Up_3 && conditions != null)
                conditions.thirdCondition = null;
            else if (currentColumn == ColumnType.Rating_Up_4 && conditions != null)
                conditions.fourthCondition = null;
            else if (currentColumn == ColumnType.Trait_1 && traits != null)
                while (traits.itemTraits.Count > 0)
                    traits.itemTraits.RemoveAt(traits.itemTraits.Count - 1);
            else if (currentColumn == ColumnType.Trait_2 && traits != null)
                while (traits.itemTraits.Count > 1)
                    traits.itemTraits.RemoveAt(traits.itemTraits.Count - 1);
            else if (currentColumn == ColumnType.Trait_3 && traits != null)
                while (traits.itemTraits.Count > 2)
                    traits.itemTraits.RemoveAt(traits.itemTraits.Count - 1);
            else if (currentColumn == ColumnType.SpawnCondition1)
            {
                // SpawnCondition1 empties the whole condition list, removing all later slots as
                // well.
                FishSpawn fishspawn = FishSpawnManager.GetFishSpawn(Pickup.UniqueID);
                if (fishspawn != null)
                    fishspawn.conditions.Clear();
            }
            else if (currentColumn == ColumnType.SpawnCondition2)
            {
                // SpawnCondition2 trims the list to its first entry. The null check inside the
                // loop condition stops the loop when the item has no spawn record.
                FishSpawn fishspawn = FishSpawnManager.GetFishSpawn(Pickup.UniqueID);
                while (fishspawn != null && fishspawn.conditions.Count > 1) fishspawn.conditions.RemoveAt(fishspawn.conditions.Count - 1);
            }
            else if (currentColumn == ColumnType.LocProverb1)
            {
                // -1 marks an empty proverb slot. Draw skips slots holding -1. Items without a
                // proverb entry are left untouched.
                if (LootManager.ItemProverbs.ContainsKey(Pickup.UniqueID))
                    LootManager.ItemProverbs[Pickup.UniqueID].LocationProverb1 = -1;
            }
            else if (currentColumn == ColumnType.LocProverb2)
            {
                if (LootManager.ItemProverbs.ContainsKey(Pickup.UniqueID))
                    LootManager.ItemProverbs[Pickup.UniqueID].LocationProverb2 = -1;
            }
            else if (currentColumn == ColumnType.UseProverb)
            {
                if (LootManager.ItemProverbs.ContainsKey(Pickup.UniqueID))
                    LootManager.ItemProverbs[Pickup.UniqueID].UseProverb = -1;
            }
        }

        /// <summary>
        /// Draws the base name first, then the item's expanded sprite 30 pixels to the left of the
        /// name position.
        /// </summary>
        internal override void DrawName(BaseGame game, Vector2 namepos)
        {
            base.DrawName(game, namepos);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(Pickup.spriteIdx), new Vector2(namepos.X - 30, namepos.Y), Color.White);
        }

        /// <summary>
        /// Draws one cell using two switches. In the first, the default case returns, so unlisted
        /// columns draw nothing. TemperatureChange breaks out of the first switch without drawing,
        /// and the second switch draws it.
        /// </summary>
        internal override void Draw(BaseGame game, Vector2 location, ColumnType colType)
        {
            // The spawn record is fetched only for spawn columns and stays null otherwise. Each
            // spawn case checks for null before drawing.
            FishSpawn fishSpawn = null;
            if (IsSpawnColumn(colType))
                fishSpawn = FishSpawnManager.GetFishSpawn(Pickup.UniqueID);
            switch (colType)
            {
                default:
                    return;
                case ColumnType.Cost:
                    game.DrawStyledString(Pickup.Cost + "b", location,
                    TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                    TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.TemperatureChange:
                    break;
                case ColumnType.PickupType:
                    game.DrawStyledString(Pickup.typeOfPickup.ToString(), location,
                        TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                        TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                // Count cells switch to the MENU_IMAGERY style when non-zero: 0 recipes draws in
                // the light style, 3 recipes in the imagery style. Appending an empty string turns
                // the count into text.
                case ColumnType.NPC_Like_Count:
                    game.DrawStyledString(npclikes + (""), location,
                        npclikes > 0 ? TextStyleEnum.MENU_IMAGERY : TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                        TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.NPC_Dislike_Count:
                    game.DrawStyledString(npcdislikes + (""), location,
                        npcdislikes > 0 ? TextStyleEnum.MENU_IMAGERY : TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                        TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.Recipe_Count:
                    game.DrawStyledString(recipescontaining + (""), location,
                        recipescontaining > 0 ? TextStyleEnum.MENU_IMAGERY : TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                        TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.Level_Count:
                    game.DrawStyledString(iteminlevelcount + (""), location,
                        iteminlevelcount > 0 ? TextStyleEnum.MENU_IMAGERY : TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                        TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.Loottable_Count:
                    game.DrawStyledString(loottablecount + (""), location,
                        loottablecount > 0 ? TextStyleEnum.MENU_IMAGERY : TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                        TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                // A filled rating slot shows the condition's text in a style from
                // GetConditionStyle. An empty slot shows "Click to add", which LeftClickValue
                // answers.
                case ColumnType.Rating_Up_1:
                    if (conditions != null && conditions.firstCondition != null)
                        game.DrawStyledString(conditions.firstCondition.ToString(), location,
                            GetConditionStyle(conditions.firstCondition),
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    else
                        game.DrawStyledString("Click to add", location,
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.Rating_Up_2:
                    if (conditions != null && conditions.secondCondition != null)
                        game.DrawStyledString(conditions.secondCondition.ToString(), location,
                            GetConditionStyle(conditions.secondCondition),
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    else
                        game.DrawStyledString("Click to add", location,
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.Rating_Up_3:
                    if (conditions != null && conditions.thirdCondition != null)
                        game.DrawStyledString(conditions.thirdCondition.ToString(), location,
                            GetConditionStyle(conditions.thirdCondition),
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    else
                        game.DrawStyledString("Click to add", location,
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.Rating_Up_4:
                    if (conditions != null && conditions.fourthCondition != null)
                        game.DrawStyledString(conditions.fourthCondition.ToString(), location,
                            GetConditionStyle(conditions.fourthCondition),
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    else
                        game.DrawStyledString("Click to add", location,
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                // Trait names are drawn through TextManager.Get in a per-trait style. The empty
                // prompt uses POPUP_BUTTON, unlike the light style of the rating prompt.
                case ColumnType.Trait_1:
                    if (traits != null && traits.itemTraits.Count > 0)
                        game.DrawStyledString(TextManager.Get(traits.itemTraits[0]), location,
                        TraitEffect.GetTraitStyle(traits.itemTraits[0]),
                        TextAlignment.LEFT_JUST, null, 0, 1f);
                    else
                        game.DrawStyledString("Click to add", location,
                            TextStyleEnum.POPUP_BUTTON,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.Trait_2:
                    if (traits != null && traits.itemTraits.Count > 1)
                        game.DrawStyledString(TextManager.Get(traits.itemTraits[1]), location,
                        TraitEffect.GetTraitStyle(traits.itemTraits[1]),
                        TextAlignment.LEFT_JUST, null, 0, 1f);
                    else
                        game.DrawStyledString("Click to add", location,
                            TextStyleEnum.POPUP_BUTTON,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.Trait_3:
                    if (traits != null && traits.itemTraits.Count > 2)
                        game.DrawStyledString(TextManager.Get(traits.itemTraits[2]), location,
                        TraitEffect.GetTraitStyle(traits.itemTraits[2]),
                        TextAlignment.LEFT_JUST, null, 0, 1f);
                    else
                        game.DrawStyledString("Click to add", location,
                            TextStyleEnum.POPUP_BUTTON,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                // With no trait record, the tier cell draws an empty string instead of a number.
                case ColumnType.TraitTier:
                    if (traits != null)
                        game.DrawStyledString(traits.Tier.ToString(), location,
                           TextStyleEnum.MENU_IMAGERY,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    else
                        game.DrawStyledString("", location,
                          TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.LocProverb1:
                    {
                        // Draws only when the item has a proverb entry and this slot is not -1.
                        // The stored value is used as the key into LootManager.FullItemLookup and
                        // ItemsAndTheirLevels.
                        if (LootManager.ItemProverbs.ContainsKey(Pickup.UniqueID) && LootManager.ItemProverbs[Pickup.UniqueID].LocationProverb1 != -1)
                        {
                            // The hover popup is set only when
                            // UI_Helpers.DrawExpandedSpriteIsMouseOver returns true for this
                            // cell's position. When it is set, it replaces any earlier
                            // Editor_TableBase.TextPopup text.
                            if (UI_Helpers.DrawExpandedSpriteIsMouseOver(game, 44275, location.ToPoint()))
                            {
                                Editor_TableBase.TextPopup = LootManager.ItemProverbs[Pickup.UniqueID].GetLocationProverb1();
                                // For the first location proverb only, the popup also gets the
                                // level information of the proverb's item when that item appears
                                // in a level.
                                if (GameStateGameModeEditor.currentOverview.eAItemChecklist.ItemsAndTheirLevels.ContainsKey(LootManager.ItemProverbs[Pickup.UniqueID].LocationProverb1))
                                    Editor_TableBase.TextPopup += "\n\n" + GameStateGameModeEditor.currentOverview.eAItemChecklist.GetItemLevelInfo(LootManager.ItemProverbs[Pickup.UniqueID].LocationProverb1);
                            }
                            // Draws the proverb item's name in the small font, 50 pixels right of
                            // and 8 pixels above the cell. An "In Level" marker goes 70 right and
                            // 8 below when the item is listed in ItemsAndTheirLevels.
                            game.DrawStyledString(LootManager.FullItemLookup[LootManager.ItemProverbs[Pickup.UniqueID].LocationProverb1].Name, new Vector2(location.X + 50, location.Y - 8),
                                TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                                TextAlignment.LEFT_JUST, GlobalFonts.GUIFontSmall, 0, 1f);
                            if (GameStateGameModeEditor.currentOverview.eAItemChecklist.ItemsAndTheirLevels.ContainsKey(LootManager.ItemProverbs[Pickup.UniqueID].LocationProverb1))
                                game.DrawStyledString("In Level", new Vector2(location.X + 70, location.Y + 8),
                                TextStyleEnum.MENU_IMAGERY,
                                TextAlignment.LEFT_JUST, GlobalFonts.GUIFontSmall, 0, 1f);
                        }
                    }
                    break;
                case ColumnType.LocProverb2:
                    // Same layout as LocProverb1, but the popup holds only the proverb text, with
                    // no level information appended.
                    if (LootManager.ItemProverbs.ContainsKey(Pickup.UniqueID) && LootManager.ItemProverbs[Pickup.UniqueID].LocationProverb2 != -1)
                    {
                        if (UI_Helpers.DrawExpandedSpriteIsMouseOver(game, 44275, location.ToPoint()))
                            Editor_TableBase.TextPopup = LootManager.ItemProverbs[Pickup.UniqueID].GetLocationProverb2();
                        game.DrawStyledString(LootManager.FullItemLookup[LootManager.ItemProverbs[Pickup.UniqueID].LocationProverb2].Name, new Vector2(location.X + 50, location.Y - 8),
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, GlobalFonts.GUIFontSmall, 0, 1f);
                        if (GameStateGameModeEditor.currentOverview.eAItemChecklist.ItemsAndTheirLevels.ContainsKey(LootManager.ItemProverbs[Pickup.UniqueID].LocationProverb2))
                            game.DrawStyledString("In Level", new Vector2(location.X + 70, location.Y + 8),
                            TextStyleEnum.MENU_IMAGERY,
                            TextAlignment.LEFT_JUST, GlobalFonts.GUIFontSmall, 0, 1f);
                    }
                    break;
                case ColumnType.UseProverb:
                    if (LootManager.ItemProverbs.ContainsKey(Pickup.UniqueID) && LootManager.ItemProverbs[Pickup.UniqueID].UseProverb != -1)
                    {
                        if (UI_Helpers.DrawExpandedSpriteIsMouseOver(game, 44275, location.ToPoint()))
                            Editor_TableBase.TextPopup = LootManager.ItemProverbs[Pickup.UniqueID].GetUseProverb();
                        game.DrawStyledString(LootManager.FullItemLookup[LootManager.ItemProverbs[Pickup.UniqueID].UseProverb].Name, new Vector2(location.X + 50, location.Y - 8),
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, GlobalFonts.GUIFontSmall, 0, 1f);
                        if (GameStateGameModeEditor.currentOverview.eAItemChecklist.ItemsAndTheirLevels.ContainsKey(LootManager.ItemProverbs[Pickup.UniqueID].UseProverb))
                            game.DrawStyledString("In Level", new Vector2(location.X + 70, location.Y + 8),
                            TextStyleEnum.MENU_IMAGERY,
                            TextAlignment.LEFT_JUST, GlobalFonts.GUIFontSmall, 0, 1f);
                    }
                    break;
                // Region and circumstance cells stay blank when the item has no spawn record.
                case ColumnType.SpawnRegion:
                    if (fishSpawn != null)
                        game.DrawStyledString(fishSpawn.region.ToString(), new Vector2(location.X, location.Y),
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.SpawnCircumstance:
                    if (fishSpawn != null)
                        game.DrawStyledString(fishSpawn.circumstance.ToString(), new Vector2(location.X, location.Y),
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                // Condition slot i is drawn only when the list has more than i entries. With [Any,
                // Any], SpawnCondition3 and SpawnCondition4 stay blank.
                case ColumnType.SpawnCondition1:
                    if (fishSpawn != null && fishSpawn.conditions.Count > 0)
                        game.DrawStyledString(fishSpawn.conditions[0].ToString(), new Vector2(location.X, location.Y),
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.SpawnCondition2:
                    if (fishSpawn != null && fishSpawn.conditions.Count > 1)
                        game.DrawStyledString(fishSpawn.conditions[1].ToString(), new Vector2(location.X, location.Y),
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.SpawnCondition3:
                    if (fishSpawn != null && fishSpawn.conditions.Count > 2)
                        game.DrawStyledString(fishSpawn.conditions[2].ToString(), new Vector2(location.X, location.Y),
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.SpawnCondition4:
                    if (fishSpawn != null && fishSpawn.conditions.Count > 3)
                        game.DrawStyledString(fishSpawn.conditions[3].ToString(), new Vector2(location.X, location.Y),
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                // Potion colour and powder material are read through ItemPropertyManager getters
                // and drawn as their ToString text.
                case ColumnType.PotionColour:
                    game.DrawStyledString(ItemPropertyManager.GetPotionColour(Pickup.UniqueID).ToString(), location,
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
                case ColumnType.PowderMaterial:
                    game.DrawStyledString((ItemPropertyManager.GetPowderMaterial(Pickup.UniqueID).ToString()), location,
                            TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                            TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
            }
            // Reached only for columns whose first-switch case broke instead of returning. It
            // draws the clamped value that AdjustValue writes.
            switch (colType)
            {
                case ColumnType.TemperatureChange:
                    game.DrawStyledString(ItemPropertyManager.GetTemperatureChange(Pickup.UniqueID).ToString(), location,
                        TextStyleEnum.MENU_DESCRIPTION_LIGHT,
                        TextAlignment.LEFT_JUST, null, 0, 1f);
                    break;
            }
        }

        /// <summary>
        /// Picks a style in three steps. An unimplemented condition gets WARNING_DESCRIPTION. An
        /// implemented condition with text for it gets MENU_IMAGERY, and one without text gets
        /// POPUP_BUTTON_HOVER.
        /// </summary>
        private TextStyleEnum GetConditionStyle(ItemRatingConditionBase condition)
        {
            if (condition.IsImplemented()) {
                if (condition.HasTextForCondition()) {
                    return TextStyleEnum.MENU_IMAGERY;
                } else {
                    return TextStyleEnum.POPUP_BUTTON_HOVER;
                }
            } else {
                return TextStyleEnum.WARNING_DESCRIPTION;
            }
        }

        /// <summary>
        /// Stores a picked enum value, given as its integer, in the cell's backing data. Trait and
        /// spawn columns create missing records first. Rating columns forward only to an existing
        /// condition and ignore an empty slot.
        /// </summary>
        internal override void SetValue(ColumnType currentColumn, int newVal)
        {
            // Creates the trait record up front so the trait switch below, which needs traits to
            // be non-null, can run on first use.
            if (traits == null && (currentColumn == ColumnType.Trait_1 || currentColumn == ColumnType.Trait_2 || currentColumn == ColumnType.Trait_3))
            {
                ItemTraitDetails itemTraitDetails = new ItemTraitDetails() { UID = Pickup.UniqueID };
                ItemTraitManager.itemTraitDetails.Add(itemTraitDetails);
                traits = itemTraitDetails;
            }
            if (IsSpawnColumn(currentColumn))
            {
                // Called for its side effects only: it makes sure the spawn record exists and pads
                // the condition list up to this slot. Without it, GetFishSpawn below could return
                // null and the indexed writes could fall outside the list.
                LeftClickValue(currentColumn);
                FishSpawn fishSpawn = FishSpawnManager.GetFishSpawn(Pickup.UniqueID);
                switch (currentColumn)
                {
                    case ColumnType.SpawnRegion:
                        // newVal is the integer value of the enum that GetEnumToSet reports for
                        // this column, cast back to that enum.
                        fishSpawn.region = (RegionRep)newVal;
                        break;
                    case ColumnType.SpawnCircumstance:
                        fishSpawn.circumstance = (SpawnCircumstance)newVal;
                        break;
                    case ColumnType.SpawnCondition1:
                        fishSpawn.conditions[0] = (SimpleConditionType)newVal;
                        break;
                    case ColumnType.SpawnCondition2:
                        fishSpawn.conditions[1] = (SimpleConditionType)newVal;
                        break;
                    case ColumnType.SpawnCondition3:
                        fishSpawn.conditions[2] = (SimpleConditionType)newVal;
                        break;
                    case ColumnType.SpawnCondition4:
                        fishSpawn.conditions[3] = (SimpleConditionType)newVal;
                        break;
                }
            }
            if (traits != null)
                switch (currentColumn)
                {
                    case ColumnType.Trait_1:
                        while (traits.itemTraits.Count < 1) traits.itemTraits.Add(ItemTrait.Accuracy);
                        // Pads with Accuracy before overwriting, so setting Trait_2 on an empty
                        // list gives [Accuracy, chosen].
                        traits.itemTraits[0] = (ItemTrait)newVal;
                        break;
                    case ColumnType.Trait_2:
                        while (traits.itemTraits.Count < 2) traits.itemTraits.Add(ItemTrait.Accuracy);
                        traits.itemTraits[1] = (ItemTrait)newVal;
                        break;
                    case ColumnType.Trait_3:
                        while (traits.itemTraits.Count < 3) traits.itemTraits.Add(ItemTrait.Accuracy);
                        traits.itemTraits[2] = (ItemTrait)newVal;
                        break;
                }
            // Exactly one branch of this chain runs. Rating slots pass the integer to the
            // condition's own SetValue. Potion colour and powder material write it straight into
            // the item's property mapping entry, which must already exist at the item's UniqueID.
            if (currentColumn == ColumnType.Rating_Up_1 && conditions != null && conditions.firstCondition != null)
                conditions.firstCondition.SetValue(newVal);
            else if (currentColumn == ColumnType.Rating_Up_2 && conditions != null && conditions.secondCondition != null)
                conditions.secondCondition.SetValue(newVal);
            else if (currentColumn == ColumnType.Rating_Up_3 && conditions != null && conditions.thirdCondition != null)
                conditions.thirdCondition.SetValue(newVal);
            else if (currentColumn == ColumnType.Rating_Up_4 && conditions != null && conditions.fourthCondition != null)
                conditions.fourthCondition.SetValue(newVal);
            else if (currentColumn == ColumnType.PotionColour)
                ItemPropertyManager.allItemPropertyMapping[Pickup.UniqueID].potionColor = newVal;
            else if (currentColumn == ColumnType.PowderMaterial)
                ItemPropertyManager.allItemPropertyMapping[Pickup.UniqueID].PowderMaterial = newVal;
        }
    }
}
