/*
 * Invisible rectangular blocker. A copy made from a prefab swaps the copied collision component
 * for a new one whose relative box spans the object's full size at offset zero. It draws as a
 * half-transparent red box only while the editor's detail view is on, and it is never saved with
 * its level.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class CollisionObject : ScriptableGameObject
    {
        public CollisionObject()
        {
        }

        public CollisionObject(CollisionObject fabbedObject)
        {
            Copy(fabbedObject);
            collisionComp = new Component_Collision();
            collisionComp.relativeCollision = new Rectangle(0, 0, Location.Width, Location.Height);
        }

        internal override bool ShouldSave()
        {
            return false;
        }

        override public void Draw(BaseGame game)
        {
            if(GameStateGameModeEditor.ShowGameObjectDetails)
                game.DrawColoredRectangle(Location, Color.Red * .5f);
        }

        public override bool EquivalentTo(object obj)
        {
            // Any two collision objects count as equivalent, whatever their size or place.
            return obj is CollisionObject;
        }

        public override void Update()
        {
        }

        internal override string GetObjectInfo()
        {
            return "Collision";
        }

        internal override bool HasSecondThing()
        {
            return false;
        }
    }
}
