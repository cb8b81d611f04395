/*
 * Makes one editor table row for a permanent NPC sim, keyed by UID. Every read or write goes from
 * SimManager.PermanentSimLookup[UID] to that sim's NPCInfoPreset index and then into
 * NPCInfoManager.InfoPresets, so edits change the shared preset object. Draw shows like/dislike
 * columns as item info and every other column as text from GetStringForColumn, which CompareTo
 * also uses to sort. Left clicks toggle a flag or return a picker whose setter writes the chosen
 * value back later, and right clicks reset slots to -1.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    class NPCValue : RowValue
    {
        /// <summary>
        /// Key into PermanentSimLookup; PickSpouse also writes it into the partner's preset as its
        /// SpouseID.
        /// </summary>
        public int UID;
        /// <summary>
        /// Looked up again on every access, unlike GetNPCName, with no check that UID is present.
        /// </summary>
        public NPCInfo preset => NPCInfoManager.InfoPresets[SimManager.PermanentSimLookup[UID].NPCInfoPreset];
        public NPCValue(int id, string name)
        {
            UID = id;
            Name = name;
        }

        internal override void Draw(BaseGame game, Vector2 location, ColumnType colType)
        {
            // Each like or dislike column maps to slot 0, 1 or 2 of that list; all other columns
            // leave obj null.
            PickupableObject obj = null;
            switch(colType)
            {
                case ColumnType.Like_1: obj = NPCInfoManager.GetLike(SimManager.PermanentSimLookup[UID].NPCInfoPreset, 0); break;
                case ColumnType.Like_2: obj = NPCInfoManager.GetLike(SimManager.PermanentSimLookup[UID].NPCInfoPreset, 1); break;
                case ColumnType.Like_3: obj = NPCInfoManager.GetLike(SimManager.PermanentSimLookup[UID].NPCInfoPreset, 2); break;
                case ColumnType.Dislike_1: obj = NPCInfoManager.GetHate(SimManager.PermanentSimLookup[UID].NPCInfoPreset, 0); break;
                case ColumnType.Dislike_2: obj = NPCInfoManager.GetHate(SimManager.PermanentSimLookup[UID].NPCInfoPreset, 1); break;
                case ColumnType.Dislike_3: obj = NPCInfoManager.GetHate(SimManager.PermanentSimLookup[UID].NPCInfoPreset, 2); break;
            }

            // A null obj, from a text column or an empty slot, falls through to plain text.
            if(obj != null)
            {
                DrawItemInfo(game, location, obj);
                return;
            }

            game.DrawStyledString(GetStringForColumn(colType), location, TextStyleEnum.Small);
        }

        internal string GetStringForColumn(ColumnType colType)
        {
            switch (colType)
            {
                // The sim is cast to ScriptSim_NPC to reach its region, and the region is cast to
                // RegionRep for display.
                case ColumnType.SpawnRegion: return ((RegionRep)((ScriptSim_NPC)SimManager.PermanentSimLookup[UID]).EditorGetAssociatedRegion()).ToString();
                case ColumnType.Trait_1: return NPCInfoManager.GetTraitName(SimManager.PermanentSimLookup[UID].NPCInfoPreset, 0);
                case ColumnType.Trait_2: return NPCInfoManager.GetTraitName(SimManager.PermanentSimLookup[UID].NPCInfoPreset, 1);
                case ColumnType.Trait_3: return NPCInfoManager.GetTraitName(SimManager.PermanentSimLookup[UID].NPCInfoPreset, 2);
                // Goes through GetEnumValue, which reads SimPersonalities1, and prints the
                // SimPersonalities name.
                case ColumnType.PersonalityTrait_1: return ((SimPersonalities)GetEnumValue(colType)).ToString();
                case ColumnType.Stat1: return NPCInfoManager.GetStats(SimManager.PermanentSimLookup[UID].NPCInfoPreset);
                case ColumnType.Spouse: return GetNPCName(preset.SpouseID);
                case ColumnType.Parent1: return GetNPCName(preset.Parent1ID);
                case ColumnType.Parent2: return GetNPCName(preset.Parent2ID);
                // A DeathAge of 70 displays as "70yo".
                case ColumnType.DeathAge: return preset.DeathAge + "yo";
                case ColumnType.ExcludeLifeSim: return preset.ExcludeLifeSim.ToString();
            }

            // An empty string tells CompareTo that the column has no text to sort by.
            return "";
        }

        internal string GetNPCName(int id)
        {
            // IDs not in the lookup, such as -1 after a reset, show "None set" unless -1 is
            // present as a key.
            if (!SimManager.PermanentSimLookup.ContainsKey(id))
                return "None set";

            return SimManager.PermanentSimLookup[id].Name;
        }

        internal override int GetEnumValue(ColumnType currentColumn)
        {
            switch (currentColumn)
            {
                case ColumnType.Trait_1: return preset.Traits[0];
                case ColumnType.Trait_2: return preset.Traits[1];
                case ColumnType.Trait_3: return preset.Traits[2];
                case ColumnType.PersonalityTrait_1: return preset.SimPersonalities1;
            }

            return base.GetEnumValue(currentColumn);
        }

        /// <summary>
        /// Only this row's string is tested for emptiness before comparing. The comparison runs
        /// valueB against this row, so sorting is descending: with "Ann" here and "Bob" in B,
        /// "Bob".CompareTo("Ann") is positive.
        /// </summary>
        internal override int CompareTo(RowValue setB, ColumnType currentColumn)
        {
            NPCValue valueB = setB as NPCValue;
            if (GetStringForColumn(currentColumn) != "")
                return valueB.GetStringForColumn(currentColumn).CompareTo(GetStringForColumn(currentColumn));

            return base.CompareTo(setB, currentColumn);
        }

        internal override void SetValue(ColumnType currentColumn, int newVal)
        {
            switch(currentColumn)
            {
                case ColumnType.Trait_1: preset.Traits[0] = newVal; break;
                case ColumnType.Trait_2: preset.Traits[1] = newVal; break;
                case ColumnType.Trait_3: preset.Traits[2] = newVal; break;
                case ColumnType.DeathAge: preset.DeathAge = newVal; break;
                // Toggles the flag whatever newVal is.
                case ColumnType.ExcludeLifeSim: preset.ExcludeLifeSim = !preset.ExcludeLifeSim; break;
                case ColumnType.PersonalityTrait_1: preset.SimPersonalities1 = newVal; break;
            }
        }

        internal override void RightClickValue(ColumnType currentColumn)
        {
            switch(currentColumn)
            {
                // -1 marks a slot as unset.
                case ColumnType.Trait_1: preset.Traits[0] = -1; break;
                case ColumnType.Trait_2: preset.Traits[1] = -1; break;
                case ColumnType.Trait_3: preset.Traits[2] = -1; break;
                // Only this preset is cleared; the former partner's SpouseID is left as it is.
                case ColumnType.Spouse: preset.SpouseID = -1; break;
                case ColumnType.Parent1: preset.Parent1ID = -1; break;
                case ColumnType.Parent2: preset.Parent2ID = -1; break;
                case ColumnType.ExcludeLifeSim: preset.ExcludeLifeSim = !preset.ExcludeLifeSim; break;
            }
        }

        /// <summary>
        /// All three trait columns are edited with the ItemTrait enum.
        /// </summary>
        internal override Type GetEnumToSet(ColumnType type)
        {
            switch (type)
            {
                case ColumnType.Trait_1:
                case ColumnType.Trait_2:
                case ColumnType.Trait_3: return typeof(ItemTrait);
                case ColumnType.PersonalityTrait_1: return typeof(SimPersonalities);
            }

            return base.GetEnumToSet(type);
        }

        internal override EditorMode LeftClickValue(ColumnType currentColumn)
        {
            // toSet is used for item columns and toSetChar for character columns; id is the
            // current value handed to the picker.
            Action<int> toSet = null;
            Action<int> toSetChar = null;
            int id = -1;
            switch(currentColumn)
            {
                case ColumnType.Like_1: toSet = value => { preset.Likes[0] = value; }; id = preset.Likes[0]; break;
                case ColumnType.Like_2: toSet = value => { preset.Likes[1] = value; }; id = preset.Likes[1]; break;
                case ColumnType.Like_3: toSet = value => { preset.Likes[2] = value; }; id = preset.Likes[2]; break;
                case ColumnType.Dislike_1: toSet = value => { preset.Hates[0] = value; }; id = preset.Hates[0]; break;
                case ColumnType.Dislike_2: toSet = value => { preset.Hates[1] = value; }; id = preset.Hates[1]; break;
                case ColumnType.Dislike_3: toSet = value => { preset.Hates[2] = value; }; id = preset.Hates[2]; break;

                case ColumnType.Spouse: toSetChar = PickSpouse; id = preset.SpouseID; break;
                case ColumnType.Parent1: toSetChar = value => { preset.Parent1ID = value; }; id = preset.Parent1ID; break;
                case ColumnType.Parent2: toSetChar = value => { preset.Parent2ID = value; }; id = preset.Parent2ID; break;
                // This toggles at once and sets neither action, so control reaches the base class.
                case ColumnType.ExcludeLifeSim: preset.ExcludeLifeSim = !preset.ExcludeLifeSim; break;
            }

            if(toSet != null)
            {
                // The lambda captures preset access, so the picker's later call writes into
                // whatever preset UID resolves to at that time.
                ItemPicker pickItem = new ItemPicker(id, toSet, PickupType.MAX);
                pickItem.Purpose = "Pick " + currentColumn + " for " + SimManager.PermanentSimLookup[UID].Name;

                return pickItem;
            }

            if(toSetChar != null)
            {
                CharacterPicker picker = new CharacterPicker(id, toSetChar);
                return picker;
            }
            return base.LeftClickValue(currentColumn);
        }

        /// <summary>
        /// Links both sides: this preset gets val, and the chosen sim's preset gets this UID as its
        /// SpouseID.
        /// </summary>
        void PickSpouse(int val)
        {
            preset.SpouseID = val;

            // A value of -1 clears only this side, because there is no sim to write back to.
            if (val != -1)
                NPCInfoManager.InfoPresets[SimManager.PermanentSimLookup[val].NPCInfoPreset].SpouseID = UID;
        }

        /// <summary>
        /// Only DeathAge responds here, with no clamping: 70 adjusted by -5 gives 65.
        /// </summary>
        internal override void AdjustValue(ColumnType currentColumn, int amount)
        {
            switch(currentColumn)
            {
                case ColumnType.DeathAge: preset.DeathAge += amount; break;
            }
        }
    }
}
