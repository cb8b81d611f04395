using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Apothecary
{
    /// <summary>
    /// Spots on a shelf or machine that draggable pieces settle into, one piece to a spot. A
    /// piece let go is placed in the free spot nearest to it (or a given spot), and gets that
    /// spot's offset to move to; grabbing it frees its spot again.
    /// </summary>
    public class UI_DropSlots
    {
        public class Slot
        {
            /// <summary>
            /// Where the spot is, relative to the owner; a spot has no size.
            /// </summary>
            public Rectangle Offset;
            public UIElementBase Contents;
        }

        public List<Slot> slotList = new List<Slot>();
        public int SlotCount
        {
            get { return slotList.Count; }
        }

        /// <summary>
        /// The spots' offsets are relative to the owner, the element the pieces are children of.
        /// </summary>
        public UI_DropSlots(UIElementBase owner)
        {
        }

        public UI_DropSlots AddSlot(Point offset)
        {
            slotList.Add(new Slot() { Offset = new Rectangle(offset, Point.Zero) });
            return this;
        }

        /// <summary>
        /// Puts the piece in the free spot nearest to where it is; it keeps a spot it already
        /// has. Null when every spot is taken.
        /// </summary>
        public Point? Place(UIElementBase element)
        {
            int current = GetSlotFor(element);
            if (current != -1)
            {
                return slotList[current].Offset.Location;
            }
            int nearest = -1;
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < slotList.Count; i++)
            {
                if (slotList[i].Contents == null)
                {
                    float distance = Vector2.Distance(slotList[i].Offset.Location.ToVector2(), element.Offset.Location.ToVector2());
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearest = i;
                    }
                }
            }
            if (nearest == -1)
            {
                return null;
            }
            slotList[nearest].Contents = element;
            return slotList[nearest].Offset.Location;
        }

        /// <summary>
        /// Puts the piece in the given spot, or null if another piece is there.
        /// </summary>
        public Point? Place(UIElementBase element, int slot)
        {
            if (slotList[slot].Contents != null && slotList[slot].Contents != element)
            {
                return null;
            }
            Release(element);
            slotList[slot].Contents = element;
            return slotList[slot].Offset.Location;
        }

        public void Release(UIElementBase element)
        {
            foreach (Slot slot in slotList)
            {
                if (slot.Contents == element)
                {
                    slot.Contents = null;
                }
            }
        }

        /// <summary>
        /// The spot the piece is in, or -1.
        /// </summary>
        public int GetSlotFor(UIElementBase element)
        {
            return slotList.FindIndex(s => s.Contents == element);
        }

        public UIElementBase GetSlotContents(int slot)
        {
            return slot >= 0 && slot < slotList.Count ? slotList[slot].Contents : null;
        }
    }
}
