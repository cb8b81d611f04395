/*
 * Defines the data shared by symptoms and maladies: a Tag that keys their text groups in
 * TextManager, cure traits, a cure type, and shop-level and weighting values. NPC comment lines
 * are looked up per trait index under Symptom{index}NPCComment{Tag}. Symptom and Malady add no
 * members, so which manager list holds an object decides which kind it counts as.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using System.Linq;

namespace TopDownEditor
{
    public class AilmentBase
    {
        public int UID;

        /// <summary>
        /// True when this exact object is in the manager's Maladies list, found by a linear scan
        /// with default equality.
        /// </summary>
        public bool IsMalady
        {
            //this hopefully won't be used often
            get
            {
                return GameStatePlayGame.ApothAilmentManager.Maladies.Contains(this);
            }
        }

        [Name]
        [LinkedTag("SymptomName{0}")]
        public string Tag;
    
        public List<ItemTrait> CureTraits = new List<ItemTrait>();

        public CureType correctCureType;

        [Counter(1,100)]
        [Tooltip("Weighting of the symptom appearing compared to other symptoms")]
        public int Weighting = 1;

        [Counter(1, 100)]
        [Tooltip("Shop level required for the symptom to show up")]
        public int ShopLevelRequired = 1;

        /// <summary>
        /// Every construction, including one done by XML deserialization, takes a fresh ID from
        /// GameStatePlayGame.ApothAilmentManager, so that manager must exist before any ailment is
        /// built.
        /// </summary>
        public AilmentBase()
        {
            UID = GameStatePlayGame.ApothAilmentManager.GetNewID();
        }

        internal bool IsRightCure(CureType expectedcure)
        {
            return expectedcure == correctCureType;
        }

        /// <summary>
        /// Returns a new list holding the opposite of each cure trait, in the same order as
        /// CureTraits.
        /// </summary>
        internal List<ItemTrait> GetIllnessTraits()
        {
            List<ItemTrait> res = new List<ItemTrait>();
            for (int i = 0; i < CureTraits.Count; i++)
            {
                res.Add(ItemTraitManager.GetTraitOpposite(CureTraits[i]));
            }
            return res;
        }

        internal string GetSymptomNPCChat(int symptomIdx)
        {
            return TextManager.GiveMeSpecificTextFromGroup(string.Format("Symptom{0}NPCComment{1}", symptomIdx, Tag));
        }

        /// <summary>
        /// Returns one chat line per cure trait, by trait index, each picked by TextManager from
        /// that trait's comment group.
        /// </summary>
        internal List<string> GetSymptomsForNoteCard()
        {
            List<string> res = new List<string>();
            for (int i = 0; i < CureTraits.Count; i++)
            {
                res.Add(GetSymptomNPCChat(i));
            }
            return res;
        }

        internal void CheckLines()
        {
            for (int i = 0; i < CureTraits.Count; i++)
            {
                // Each trait's comment group must hold exactly three lines; any other count
                // records an error.
                if (TextManager.GetGroupCount(string.Format("Symptom{0}NPCComment{1}", i, Tag)) != 3)
                {
                    BaseGame.RecordError("Not found right line count for " + string.Format("Symptom{0}NPCComment{1}", i, Tag));
                }
            }
        }

        internal string GetName()
        {
            return TextManager.GiveMeTextFromSingleLineGroup("SymptomName" + Tag);
        }
    }
    [System.Diagnostics.DebuggerDisplay("{Tag} {correctCureType}")]
    public class Symptom : AilmentBase
    {
    }

    [System.Diagnostics.DebuggerDisplay("{Tag} {correctCureType}")]
    public class Malady : AilmentBase
    {
    }
}
