/*
 * Keeps a collision rectangle relative to its owner plus a world-space copy used for hit tests.
 * relativeCollision is the stored shape, read from and written to a one-line ColRect text format.
 * An Init overload, UpdatePosition or AdjustCollisionBasedOnSize turns it into collision, which
 * GetIntersects and Intersects test while Active is set. Most members are virtual, so subclasses
 * can replace them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;


namespace TopDownEditor 
{ 
    public class Component_Collision
    {
        /// <summary>
        /// Offset and size relative to the owner's top-left; this is the only field the copy
        /// constructor and Save carry over.
        /// </summary>
        public Rectangle relativeCollision;
        /// <summary>
        /// World-space rectangle built from relativeCollision. It is not serialized, so an Init
        /// call must rebuild it after loading.
        /// </summary>
        [XmlIgnore()]
        public Rectangle collision = new Rectangle();
        /// <summary>An inactive collision intersects nothing.</summary>
        [XmlIgnore()]
        public bool Active = true;

        /// <summary>
        /// Copies only the relative shape; collision stays empty until Init runs.
        /// </summary>
        public Component_Collision(Component_Collision collisionComp)
        {
            relativeCollision = collisionComp.relativeCollision;
        }

        public Component_Collision()
        {

        }

        /// <summary>
        /// Parses the "ColRect|X,Y,Width,Height" line written by Save.
        /// </summary>
        public Component_Collision(string line)
        {
            // Takes the text after the first '|'; a line with no '|' makes the index throw.
            relativeCollision = UtilityFunctions.ParseRectangle(line.Split('|')[1]);
        }

        internal virtual void Save(StreamWriter file)
        {
            file.WriteLine("ColRect|" + relativeCollision.X + "," + relativeCollision.Y + "," + relativeCollision.Width + "," + relativeCollision.Height);
        }

        /// <summary>
        /// Places the collision on location, mirrored inside it when flip is set (1 horizontal,
        /// 2 vertical, as SpriteEffects).
        /// </summary>
        internal virtual void Init(Rectangle location, byte flip)
        {
            // Example: location at (200,50) sized 100x40, relative rectangle (10,5) sized 20x10,
            // flip 1: the offset becomes (70,5), so collision lands at (270,55) with size 20x10.
            collision.Location = GetPositionBasedOnFlip(flip, location, relativeCollision) + location.Location;
            collision.Size = relativeCollision.Size;
        }

        /// <summary>
        /// The offset of rect inside location after flipping. Example: in a 100-wide location a
        /// 20-wide rectangle at X 10 flipped horizontally sits at X 70.
        /// </summary>
        protected Point GetPositionBasedOnFlip(byte flip, Rectangle location, Rectangle rect)
        {
            Point position = rect.Location;
            if ((flip & (byte)SpriteEffects.FlipHorizontally) != 0)
                position.X = location.Width - rect.X - rect.Width;
            if ((flip & (byte)SpriteEffects.FlipVertically) != 0)
                position.Y = location.Height - rect.Y - rect.Height;
            return position;
        }

        /// <summary>
        /// Appends rather than replacing, so callers can collect hits from many components into one
        /// list.
        /// </summary>
        internal virtual void GetIntersects(Rectangle movement, List<Rectangle> result)
        {
            if (Active && movement.Intersects(collision))
                result.Add(collision);
        }

        internal virtual bool Intersects(Rectangle toCheck)
        {
            return Active && toCheck.Intersects(collision);
        }

        internal virtual void DrawDebug(BaseGame game)
        {
            game.DrawColoredRectangle(collision, Color.Red * GameStatePlayGame.CollisionDrawAlpha);
        }

        /// <summary>The lowest edge of the collision.</summary>
        internal virtual int GetMaxHeight()
        {
            return collision.Bottom;
        }


        /// <summary>
        /// Moves the rectangle without flipping or resizing, so any flip applied by Init(Rectangle,
        /// byte) is not kept.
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
        /// Scales offset and size from the owner's origin and truncates to int. Example: relative
        /// (10,4) sized 20x8 with scales 1.5 and 0.5 at (100,100) gives (115,102) sized 30x4.
        /// </summary>
        internal virtual void AdjustCollisionBasedOnSize(Point Location, double scaleX, double scaleY)
        {
            collision.X = (int)((relativeCollision.Location.X) * scaleX) + Location.X; 
            collision.Y = (int)((relativeCollision.Location.Y) * scaleY) + Location.Y;
            collision.Width = (int)(relativeCollision.Size.X * scaleX);
            collision.Height = (int)(relativeCollision.Size.Y * scaleY);
        }
    }
}
