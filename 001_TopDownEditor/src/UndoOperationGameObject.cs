/*
 * Records a game-object edit for undo: the operation kind, the objects it touched and, for moves,
 * the offset and the second-object flag.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class UndoOperationGameObject : UndoOperationBase
    {
        public GameObjectOperation op;
        public bool movingSecondObject = false;

        public List<IPrefab> objects = new List<IPrefab>();

        public Point deltaMoveChange = Point.Zero;

        public UndoOperationGameObject(GameObjectOperation inop, IEnumerable<IPrefab> inObjects) : base()
        {
            op = inop;
            // The objects are copied into this record's own list, so later changes to the caller's
            // collection do not alter it.
            this.objects.AddRange(inObjects);
        }

        public UndoOperationGameObject(GameObjectOperation inop, IEnumerable<IPrefab> inObjects, Point movement, bool secondThing) : base()
        {
            op = inop;
            this.objects.AddRange(inObjects);
            this.deltaMoveChange = movement;
            movingSecondObject = secondThing;
        }
    }
}
