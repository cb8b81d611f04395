/*
 * Orders nodes by TotalDistance and breaks ties with lookupUniqueID, so different nodes with equal
 * distance never compare as equal, which lets a sorted set keep both.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    internal class NodeComparer : IComparer<Node>
    {
        public int Compare(Node x, Node y)
        {
            int result = x.TotalDistance.CompareTo(y.TotalDistance);
            if (result == 0)
                return x.lookupUniqueID.CompareTo(y.lookupUniqueID);
            return result;
        }
    }
}
