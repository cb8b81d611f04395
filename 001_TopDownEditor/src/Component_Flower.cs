/*
 * Holds a flower's collect level, starting at 2000, and the sim set as occupying it, null by
 * default.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor 
{ 
    public class Component_Flower
    {
        public int CollectLevel = 2000;
        public ScriptSimBase Occupied = null;
        public Component_Flower()
        {
              
        }
    }
}
