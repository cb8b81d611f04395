/*
 * Records a set of sims and the offset they were moved by.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class UndoOperationMoveSim : UndoOperationBase
    {
        public List<ScriptSimBase> sim = new List<ScriptSimBase>();
        public Point deltaMoveChange = Point.Zero;

        public UndoOperationMoveSim(List<ScriptSimBase> inSim, Point change)
        {
            // The caller's list itself is kept rather than a copy, so later changes to it show
            // here.
            sim = inSim;
            deltaMoveChange = change;
        }

    }
}
