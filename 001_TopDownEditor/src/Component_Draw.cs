/*
 * Empty class with a parameterless constructor and no state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor 
{ 
    public class Component_Draw
    {
        public Component_Draw()
        {
         
        }
    }
}
