/*
 * Records one prefab and its custom data value before an edit, so the change can be undone.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class UndoOperationGameObjectCustomData : UndoOperationBase
    {
        /// <summary>
        /// The custom data value the prefab had before the edit.
        /// </summary>
        public int OldCustomData;
        public IPrefab prefab;

        public UndoOperationGameObjectCustomData(IPrefab inObject, int inOldData)
        {
            prefab = inObject;
            OldCustomData = inOldData;
        }

        public override string ToString()
        {
            return "Custom Data Change";
        }
    }
}
