/*
 * Keeps the editor's undo operations as a stack of at most 100, newest last, and marks unsaved
 * changes whenever one is pushed.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class TileEditorUndoManager
    {
        static int MAX_UNDO_COUNT = 100;
        List<UndoOperationBase> UndoStack;

        public int UndoCount{
            get{
                return UndoStack.Count;
            }
        }

        /// <summary>
        /// Set by each push and cleared by Reset or by the editor when it saves.
        /// </summary>
        public bool UnsavedChanges;

        /// <summary>
        /// Last throws on an empty stack, so check CanUndo first.
        /// </summary>
        public UndoOperationBase LastActionToUndo
        {
            get
            {
                return UndoStack.Last();
            }
        }

        public TileEditorUndoManager()
        {
            UndoStack = new List<UndoOperationBase>();
        }

        internal void Reset()
        {
            UndoStack.Clear();
            UnsavedChanges = false;
        }

        internal  bool CanUndo()
        {
            return UndoStack.Count > 0;
        }

        /// <summary>
        /// Popping an empty stack does nothing.
        /// </summary>
        internal void PopLastAction()
        {
            if (UndoStack.Count > 0)
            {
                UndoStack.RemoveAt(UndoStack.Count - 1);
            }
        }

        internal void PushToStack(UndoOperationBase newUndoOp)
        {
            // At the cap the oldest entry is dropped, so the 101st push discards the first.
            if (UndoStack.Count >= MAX_UNDO_COUNT)
            {
                UndoStack.RemoveAt(0);
            }
            UndoStack.Add(newUndoOp);
            UnsavedChanges = true;
        }
    }
}
