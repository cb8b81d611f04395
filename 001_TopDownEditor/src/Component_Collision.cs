using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;


namespace TopDownEditor 
{ 
    public class Component_Collision
    {
        public Rectangle relativeCollision;
        [XmlIgnore()]
        public Rectangle collision = new Rectangle();

        public Component_Collision(Component_Collision collisionComp)
        {
            relativeCollision = collisionComp.relativeCollision;
        }

        public Component_Collision()
        {

        }


        /// <summary>
        /// Only the position follows the owner; the size stays as set by Init or
        /// AdjustCollisionBasedOnSize.
        /// </summary>
        internal void UpdatePosition(Rectangle location)
        {
            collision.Location = location.Location + relativeCollision.Location;
        }

        internal void Init(Point location)
        {
            collision.Location = relativeCollision.Location + location;
            collision.Size = relativeCollision.Size;
        }

        /// <summary>
        /// Both the offset and the size are scaled and then truncated. Example: an offset of 10 at
        /// scale 1.5 gives 15, and a width of 5 at scale 1.5 gives 7.
        /// </summary>
        internal void AdjustCollisionBasedOnSize(Point Location, double scaleX, double scaleY)
        {
            collision.X = (int)((relativeCollision.Location.X) * scaleX) + Location.X; 
            collision.Y = (int)((relativeCollision.Location.Y) * scaleY) + Location.Y;
            collision.Width = (int)(relativeCollision.Size.X * scaleX);
            collision.Height = (int)(relativeCollision.Size.Y * scaleY);
        }
    }
}
