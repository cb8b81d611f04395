using Microsoft.Xna.Framework;
using System.Collections.Generic;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Adds the specified variable to the given list. Will create the list if it doesn't exist.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class AddVariableToList : Behaviour
    {
        public BehaviourData Data;

        public AddVariableToList(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.AddVariableToList, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            return this.RunWithListType(this.Data.VariableType);
        }

        public override BehaviourStatus RunWithType<T>()
        {
            //Create a list if we don't have one with the same variable name.
            if (!TreeVariableManager.HasVariable(this.Tree, this.Data.ListVariableName, this.Data.ListSharedVariable))
            {
                TreeVariableManager.SetVariable<List<T>>(new List<T>(), this.Tree, this.Data.ListVariableName, this.Data.ListSharedVariable);
            }

            List<T> list = TreeVariableManager.GetVariable<List<T>>(this.Tree, this.Data.ListVariableName, this.Data.ListSharedVariable);
            // The element type T is chosen by VariableType, and the item variable must hold that
            // type.
            T value = TreeVariableManager.GetVariable<T>(this.Tree, this.Data.VariableName, this.Data.SharedVariable, true, true);

            //Not important to have a missing value, so don't change all the behaviours out there to have it.
            if (value == null)
            {
                return BehaviourStatus.Success;
            }

            // Duplicates are allowed. The same value added twice appears twice.
            list.Add(value);

            // Succeeds whether or not anything was added.
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("What type of variable is being stored in the list?")]
            public ListVariableType VariableType;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            [EditorTooltip("MISSING.")]
            public string ListVariableName;

            [EditorTooltip("MISSING.")]
            public bool ListSharedVariable;


            public BehaviourData() : base(BehaviourType.AddVariableToList)
            {
            }
        }
    }
}
