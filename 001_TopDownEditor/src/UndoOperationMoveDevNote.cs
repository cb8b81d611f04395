/*
 * Records a set of development notes and the offset they were moved by.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class UndoOperationMoveDevNote : UndoOperationBase
    {

        public List<DevelopmentNote> notes = new List<DevelopmentNote>();
        public Point deltaMoveChange = Point.Zero;

        public UndoOperationMoveDevNote(List<DevelopmentNote> inNotes, Point change)
        {
            // The caller's list itself is kept rather than a copy, so later changes to it show
            // here.
            notes = inNotes;
            deltaMoveChange = change;
        }

    }
}
