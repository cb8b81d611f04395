/*
 * Compares nodes by grid location alone, for AStar's dictionaries and set, so a fresh probe node
 * finds its stored twin.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    class NodeEqualityComparer : IEqualityComparer<Node>
    {
        public bool Equals(Node b1, Node b2)
        {
            if (b2 == null && b1 == null)
                return true;

            if (b1 == null | b2 == null)
                return false;

            if (b1.location.X == b2.location.X && b1.location.Y == b2.location.Y)
                return true;

            return false;
        }
        public int GetHashCode(Node bx)
        {
            unchecked
            {
                // Example for (2,3): 17*23+2=393, then 393*23+3=9042.
                int hash = 17;
                hash = hash * 23 + bx.location.X.GetHashCode();
                hash = hash * 23 + bx.location.Y.GetHashCode();
                return hash;
            }
        }
    }
}
