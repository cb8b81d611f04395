/*
 * Records the prefabs involved in a replace and the prefab ID they had before it.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class UndoOperationReplaceGameObject : UndoOperationBase
    {
        public int previousID;

        public List<IPrefab> objects = new List<IPrefab>();

        public UndoOperationReplaceGameObject(List<IPrefab> inObjects)
        {
            objects.AddRange(inObjects);
            // Only the first object's ID is kept, and an empty list throws
            // ArgumentOutOfRangeException.
            previousID = inObjects[0].PrefabID;
        }

        public override string ToString()
        {
            return "Replace";
        }
    }
}
