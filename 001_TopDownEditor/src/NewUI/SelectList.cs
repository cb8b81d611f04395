/*
 * An empty UI element type that only passes its parent to the base constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
    class SelectList : UIElementBase
    {
        public SelectList(UIElementBase parent) : base(parent)
        {

        }
    }
}
