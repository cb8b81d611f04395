/*
 * Copies one element out of a list tree variable into another variable, and can also remove it
 * from the list. Run forwards the configured VariableType to RunWithListType, and the list work
 * sits in the RunWithType<T> override, with T as the element type. Mode picks the position: a
 * fixed or variable-driven index, the first element, or the last. When the element is a
 * LevelRegion, its name is also stored beside it.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Gets a variable from the bottom, top, or from an index in a list.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class GetVariableFromList : Behaviour
    {
        public BehaviourData Data;

        public GetVariableFromList(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.GetVariableFromList, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            return this.RunWithListType(this.Data.VariableType);
        }

        public override BehaviourStatus RunWithType<T>()
        {
            //Get the list.
            List<T> list = TreeVariableManager.GetVariable<List<T>>(this.Tree, this.Data.ListVariableName, this.Data.ListSharedVariable);
            int index = this.Data.IndexValue;

            // A missing or empty list fails before any index is worked out, and the destination
            // variable keeps whatever it held.
            if (list == null || list.Count == 0)
            {
                //Fail the behaviour. Don't bother trying to get anything.
                //Don't try to get get the variable because can't possibly find it...
                return BehaviourStatus.Failure;
            }

            switch (this.Data.Mode)
            {
                case Mode.Index:
                    // When the index variable is present it overrides IndexValue; otherwise
                    // IndexValue is used as set in the editor.
                    if (TreeVariableManager.HasVariable(this.Tree, this.Data.IndexVariableName, this.Data.IndexSharedVariable))
                    {
                        index = TreeVariableManager.GetVariable<int>(this.Tree, this.Data.IndexVariableName, this.Data.IndexSharedVariable);
                    }
                    break;

                case Mode.Start:
                    index = 0;
                    break;

                case Mode.End:
                    // For a list of 3 elements, End gives index 2.
                    index = list.Count - 1;
                    break;
            }

            // This catches a bad index from either source in Index mode. IndexValue 5 on a 3-item
            // list, or a negative index variable, fails without writing anything.
            if (index < 0 || index >= list.Count)
            {
                return BehaviourStatus.Failure;
            }
            T value = list[index];
            if (this.Data.RemoveFromList)
            {
                // Removal happens after the element is read and shifts later elements down by one.
                // Repeated Start runs with RemoveFromList therefore work through the list from
                // front to back.
                list.RemoveAt(index);
            }

            //Set the behaviour var.
            TreeVariableManager.SetVariable<T>(value, this.Tree, this.Data.VariableName, this.Data.SharedVariable);

            LevelRegion region = value as LevelRegion;
            if (region != null)
            {
                // The name goes under the variable name plus "_Name", in the same table. This is
                // the same suffix SetVariableRegion writes.
                TreeVariableManager.SetVariable<string>(region.Name, this.Tree, this.Data.VariableName + "_Name", this.Data.SharedVariable);
            }

            return BehaviourStatus.Success;
        }

        public enum Mode
        {
            Index,
            Start,
            End
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("How do you want to access the list?")]
            public Mode Mode;

            [EditorTooltip("What type of variable are you getting from the list?")]
            public ListVariableType VariableType;

            [EditorTooltip("Should it be removed from the list after getting it?")]
            public bool RemoveFromList;

            [EditorTooltip("MISSING.")]
            public int IndexValue;

            [EditorTooltip("MISSING.")]
            public string IndexVariableName;

            [EditorTooltip("MISSING.")]
            public bool IndexSharedVariable;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            [EditorTooltip("MISSING.")]
            public string ListVariableName;

            [EditorTooltip("MISSING.")]
            public bool ListSharedVariable;


            public BehaviourData() : base(BehaviourType.GetVariableFromList)
            {
            }
        }
    }
}
