using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// Several undo records undone as one step, newest first. Keeps the list passed in, not a copy.
    /// </summary>
    public class UndoOperationCombo : UndoOperationBase
    {
        public List<UndoOperationBase> operations = new List<UndoOperationBase>();

        public UndoOperationCombo(List<UndoOperationBase> inOperations)
        {
            operations = inOperations;
        }
    }
}
