/*
 * Keeps a set of collision rectangles for one object. The relative rectangles are loaded from a
 * "ColMulti|" save line and saved back to it. Init, or AdjustCollisionBasedOnSize, turns them into
 * world rectangles in collisions, and the hit tests and debug drawing read only that list.
 * MergeCollision adds relative rectangles, so Init must run again before the new ones can collide.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class Component_MultiCollision : Component_Collision
    {
        /// <summary>
        /// These are world-space rectangles rebuilt from relativeCollisions. They are not
        /// serialized, so they stay null until Init or the copy constructor fills them.
        /// </summary>
        [XmlIgnore]
        public List<Rectangle> collisions;
        /// <summary>
        /// These are offsets from the owner's position, and they are the only rectangles that are
        /// saved and loaded.
        /// </summary>
        public List<Rectangle> relativeCollisions = new List<Rectangle>();
        /// <summary>
        /// This is the largest world Bottom seen by Init. It is never reset there, so repeated Init
        /// calls can only raise it.
        /// </summary>
        private int maxHeight;

        /// <summary>
        /// The loop counts existing.collisions, so the source must already be initialised and hold
        /// at least as many relative rectangles.
        /// </summary>
        public Component_MultiCollision(Component_MultiCollision existing)
        {
            this.collisions = new List<Rectangle>();
            for (int index = 0; index < existing.collisions.Count; ++index)
            {
                this.relativeCollisions.Add(new Rectangle(existing.relativeCollisions[index].Location, existing.relativeCollisions[index].Size));
                this.collisions.Add(new Rectangle(existing.collisions[index].Location, existing.collisions[index].Size));
            }
            this.maxHeight = existing.maxHeight;
        }

        public Component_MultiCollision(string line)
        {
            string[] strArray = line.Split('|');
            // Index 0 holds the "ColMulti" tag, so parsing starts at 1. Each later field becomes
            // one rectangle, in saved order.
            for (int index = 1; index < strArray.Length; ++index)
                this.relativeCollisions.Add(UtilityFunctions.ParseRectangle(strArray[index]));
        }

        public Component_MultiCollision()
        {
        }

        internal override void Save(StreamWriter file)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            // Each rectangle is written as x,y,w,h, with "|" between rectangles but not after the
            // last one. Two boxes give "ColMulti|0,0,16,8|4,8,8,4".
            for (int index = 0; index < this.relativeCollisions.Count; ++index)
                stringBuilder.Append(this.relativeCollisions[index].X.ToString() + "," + (object)this.relativeCollisions[index].Y + "," + (object)this.relativeCollisions[index].Width + "," + (object)this.relativeCollisions[index].Height + ((this.relativeCollisions.Count - 1 == index) ? "" : "|"));
            file.WriteLine("ColMulti|" + stringBuilder.ToString());
        }

        internal override void Init(Rectangle location, byte flip)
        {
            this.collisions = new List<Rectangle>();
            if (this.relativeCollisions == null)
                this.relativeCollisions = new List<Rectangle>();
            for (int index = 0; index < this.relativeCollisions.Count; ++index)
            {
                // The offset is placed by GetPositionBasedOnFlip for the flip value and then moved
                // by the object's location. The size is kept.
                this.collisions.Add(new Rectangle(this.GetPositionBasedOnFlip(flip, location, this.relativeCollisions[index]) + location.Location, this.relativeCollisions[index].Size));
                if (this.collisions[index].Bottom > this.maxHeight)
                    this.maxHeight = this.collisions[index].Bottom;
            }
        }

        /// <summary>
        /// This needs collisions to be the same length as relativeCollisions, so Init must come
        /// first. Flip and maxHeight are ignored, and results are truncated. For example, relative
        /// (4,2,10,6) at scale 1.5 with Location (100,50) becomes (106,53,15,9).
        /// </summary>
        internal override void AdjustCollisionBasedOnSize(Point Location, double scaleX, double scaleY)
        {
            for (int index = 0; index < this.relativeCollisions.Count; ++index)
                this.collisions[index] = new Rectangle((int)(this.relativeCollisions[index].X * scaleX + Location.X), (int)(this.relativeCollisions[index].Y * scaleY + Location.Y), (int)(this.relativeCollisions[index].Width * scaleX), (int)(this.relativeCollisions[index].Height * scaleY));
        }

        /// <summary>
        /// Every overlapping rectangle is appended, and result is not cleared, so callers can
        /// gather hits across several components. An inactive component adds nothing.
        /// </summary>
        internal override void GetIntersects(Rectangle movement, List<Rectangle> result)
        {
            if (!Active)
                return;
            for (int index = 0; index < this.collisions.Count; ++index)
            {
                if (movement.Intersects(this.collisions[index]))
                    result.Add(this.collisions[index]);
            }
        }

        internal override bool Intersects(Rectangle toCheck)
        {
            if (!Active)
                return false;
            for (int index = 0; index < this.collisions.Count; ++index)
            {
                if (toCheck.Intersects(this.collisions[index]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// This draws even when the component is inactive.
        /// </summary>
        internal override void DrawDebug(BaseGame game)
        {
            for (int index = 0; index < this.collisions.Count; ++index)
                game.DrawColoredRectangle(this.collisions[index], Color.Red * GameStatePlayGame.CollisionDrawAlpha);
        }

        internal override int GetMaxHeight()
        {
            return this.maxHeight;
        }

        /// <summary>
        /// Only relativeCollisions changes here. Another multi component gives all of its
        /// rectangles, while any other collision gives its single relativeCollision, each shifted
        /// by offset.
        /// </summary>
        internal void MergeCollision(Component_Collision collisionComp, Point offset)
        {
            Component_MultiCollision collisionComponent = collisionComp as Component_MultiCollision;
            if (collisionComponent != null)
            {
                for (int index = 0; index < collisionComponent.relativeCollisions.Count; ++index)
                    this.relativeCollisions.Add(new Rectangle(collisionComponent.relativeCollisions[index].Location + offset, collisionComponent.relativeCollisions[index].Size));
            }
            else
                this.relativeCollisions.Add(new Rectangle(collisionComp.relativeCollision.Location + offset, collisionComp.relativeCollision.Size));
        }
    }
}
