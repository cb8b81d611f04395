/*
 * Records a set of prefabs that all shared one layer before a layer change.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class UndoOperationGameObjectLayer : UndoOperationBase
    {
        public int OldLayer;
        public List<IPrefab> objects = new List<IPrefab>();

        public UndoOperationGameObjectLayer(List<IPrefab> inObjects, int inOldLayer)
        {
            // The list is copied, so later changes to the caller's list do not affect it; the
            // prefabs themselves are shared.
            objects.AddRange(inObjects);
            OldLayer = inOldLayer;
        }

        public override string ToString()
        {
            return "Layer Change";
        }
    }
}
