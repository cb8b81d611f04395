/*
 * Records each selected prefab's own layer before a change. This lets objects from different
 * layers be restored separately.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class UndoOperationLayerChange : UndoOperationBase
    {
        public List<IPrefab> objects = new List<IPrefab>();
        /// <summary>
        /// This list runs parallel to objects by index and is filled from each prefab's Layer at
        /// construction. It must be built before the layers are changed.
        /// </summary>
        public List<int> layerBeforeChange = new List<int>();

        public UndoOperationLayerChange(List<IPrefab> inObjects)
        {
            objects.AddRange(inObjects);
            for (int i = 0; i < inObjects.Count; i++)
                layerBeforeChange.Add(inObjects[i].Layer);
        }

        public override string ToString()
        {
            return "Layer Change";
        }
    }
}
