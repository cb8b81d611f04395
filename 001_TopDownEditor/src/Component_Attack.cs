/*
 * Holds no state or behaviour; its only constructor is empty.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor 
{ 
    public class Component_Attack
    {
        public Component_Attack()
        {
               
        }

    }
}
