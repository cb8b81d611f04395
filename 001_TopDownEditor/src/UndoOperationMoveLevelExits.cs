/*
 * Records a set of level exits and the offset they were moved by.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class UndoOperationMoveLevelExits : UndoOperationBase
    {
        public List<ScriptObject_LevelExit> exits = new List<ScriptObject_LevelExit>();
        public Point deltaMoveChange = Point.Zero;

        public UndoOperationMoveLevelExits(List<ScriptObject_LevelExit> inExits, Point change)
        {
            // The caller's list itself is kept rather than a copy, so later changes to it show
            // here.
            exits = inExits;
            deltaMoveChange = change;
        }

    }
}
