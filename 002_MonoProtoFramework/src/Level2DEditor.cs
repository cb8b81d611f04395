/*
 * Models a 2D level as a list of sprite pieces, some of which carry a rectangular collision
 * outline that can be rotated about its centre. A piece's outline is built from its position and
 * its sprite's source rectangle, and Level2D collects that outline only when the piece goes
 * through AddLevelPiece. Movement is tested as a segment from start to destination against each
 * outline's four edges, and a hit yields the contact point and the angle of the edge that was hit.
 * A rotated rectangle, such as a moving object's bounds, is tested by checking its four edges the
 * same way. LevelEditor2D implements the game's update and draw interfaces and holds a Level2D.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    public class Level2D
    {
        public List<Level2DPiece> pieces = new List<Level2DPiece>();
        /// <summary>
        /// Holds only the outlines of pieces added through AddLevelPiece, in the same order; every
        /// test stops at the first outline in this order that reports a hit.
        /// </summary>
        public List<Level2DCollision> collision = new List<Level2DCollision>();
        /// <summary>
        /// Static, so this setting applies to every Level2D at once.
        /// </summary>
        public static bool ShowDebugCollision = true;

        // draw the level, and its collisions if enabled
        public void Draw(BaseGame game)
        {
            for (int i = 0; i < pieces.Count; i++)
            {
                pieces[i].Draw(game);
            }
            
            if (ShowDebugCollision)
            {
                for (int i = 0; i < collision.Count; i++)
                {
                    collision[i].Draw(game);
                }
            }
        }

        /// <summary>
        /// Returns dest unchanged, with angle 0, when no outline is hit. Otherwise it returns the
        /// contact point and edge angle from the first outline in list order that reports a hit,
        /// which need not be the one nearest start.
        /// </summary>
        public Vector2 CheckAndAdjustForCollision(Vector2 start, Vector2 dest, out float angle)
        {
            Vector2 collisionresult = dest;
            angle = 0;
            for (int i = 0; i < collision.Count; i++)
            {
                // Each call overwrites collisionresult and angle, and a miss resets them to dest
                // and 0, so after a full loop without a hit they hold those defaults.
                if (collision[i].CheckIntersect(start, dest, out collisionresult,out angle))
                {
                    break;
                }
            }
            return collisionresult;
        }

        public void AddLevelPiece(Level2DPiece level2DPiece)
        {
            pieces.Add(level2DPiece);
            // Pieces without collision are still drawn but never block movement.
            if (level2DPiece.Collision != null)
            {
                collision.Add(level2DPiece.Collision);
            }
        }

        /// <summary>
        /// Treats pos and size as an unrotated rectangle, turns its corners about the rectangle
        /// centre by rotation, and tests the edges p1-p2, p2-p3, p3-p4 and p4-p1 in that order. The
        /// || stops at the first edge that hits, so angle comes from that edge, or stays 0 when
        /// none hit.
        /// </summary>
        public bool CheckForCollision(Vector2 pos,Vector2 size,float rotation,out float angle)
        {
            // create the 4 points of the rectangle
            Vector2 p1 = pos;
            Vector2 p2 = pos + new Vector2(size.X, 0);
            Vector2 p3 = pos + size;
            Vector2 p4 = pos + new Vector2(0, size.Y);

            // convert to draw origin
            Vector2 origin = new Vector2(pos.X + size.X / 2, pos.Y + size.Y / 2);

            // convert rotation to radians
            float rot = VectorMath.ConvertAngleToRadians(rotation);

            // rotate the points
            p1 = new Vector2((float)(-((size.X / 2) * Math.Cos(rot) + (size.Y / 2) * Math.Sin(rot)) + origin.X),
                                (float)(-((size.X / 2) * Math.Sin(rot) - (size.Y / 2) * Math.Cos(rot)) + origin.Y));

            // Worked example with a converted angle of zero, pos (0,0) and size (10,4): the centre
            // is (5,2), and the four formulas give (0,4), (10,4), (10,0) and (0,0), which are the
            // corners of the unrotated rectangle.
            p2 = new Vector2((float)((size.X / 2) * Math.Cos(rot) - (size.Y / 2) * Math.Sin(rot) + origin.X),
                                (float)((size.X / 2) * Math.Sin(rot) + (size.Y / 2) * Math.Cos(rot) + origin.Y));

            p3 = new Vector2((float)((size.X / 2) * Math.Cos(rot) + (size.Y / 2) * Math.Sin(rot) + origin.X),
                                (float)((size.X / 2) * Math.Sin(rot) - (size.Y / 2) * Math.Cos(rot) + origin.Y));

            p4 = new Vector2((float)(-((size.X / 2) * Math.Cos(rot) - (size.Y / 2) * Math.Sin(rot)) + origin.X),
                                (float)(-((size.X / 2) * Math.Sin(rot) + (size.Y / 2) * Math.Cos(rot)) + origin.Y));


            angle = 0;
            if (CheckCollision(p1, p2, out angle) || CheckCollision(p2, p3, out angle) || CheckCollision(p3, p4, out angle) || CheckCollision(p4, p1, out angle))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Same loop as CheckAndAdjustForCollision, but it reports only whether any outline was
        /// hit; angle is that outline's edge angle, or 0 on a miss.
        /// </summary>
        public bool CheckCollision(Vector2 start, Vector2 dest, out float angle)
        {
            Vector2 collisionresult = dest;
            angle = 0;
            for (int i = 0; i < collision.Count; i++)
            {
                if (collision[i].CheckIntersect(start, dest, out collisionresult,out angle))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Level2DPiece
    {
        public Sprite sprite;
        protected float scale;
        public Vector2 destination;
        public Color color;
        protected float rotation;
        public Level2DCollision Collision;

        /// <summary>
        /// Setting Scale always calls AdjustRotatedRectangleToNewScale, which does nothing in this
        /// class; a derived piece can override it to react to the new scale.
        /// </summary>
        public float Scale { get { return scale; } set { scale = value; AdjustRotatedRectangleToNewScale(); } }

        public float Rotation { get { return rotation; } }

        public Level2DPiece() { color = Color.White; }
        /// <summary>
        /// Places the piece at a random position with offsets from (300, 150) and gives it a random
        /// scale starting at 0.5, with no rotation.
        /// </summary>
        public Level2DPiece(Color color, Sprite s, bool hascollision)
        {
            destination = new Vector2(BaseGame.randgenerator.Next(600) + 300, BaseGame.randgenerator.Next(500) + 150);
            scale = 0.5f + (BaseGame.randgenerator.Next(50) * 0.01f);
            this.color = color;
            rotation = 0;
            sprite = s;
            if (hascollision)
            {
                // The outline is fixed at the destination chosen above and takes its size from the
                // sprite's source rectangle.
                Collision = new Level2DCollision(destination, sprite.sourcerect, rotation);
            }
        }

        /// <summary>
        /// Throws when either coordinate of position is below -32; the outline uses the given
        /// position and rotation.
        /// </summary>
        public Level2DPiece(Vector2 position, Sprite s, bool hascollision, float rotation = 0f)
        {
            destination = position;
            sprite = s;
            scale = 0.5f + (BaseGame.randgenerator.Next(50) * 0.01f);
            color = Color.White;
            this.rotation = rotation;
            if (destination.X < -32 || destination.Y < -32)
                throw new Exception();
            if (hascollision)
            {
                Collision = new Level2DCollision(position, sprite.sourcerect, rotation);
            }
        }

        /// <summary>
        /// Changes only the drawn rotation; unlike SetRotation, it leaves the collision outline as
        /// it was.
        /// </summary>
        public virtual void AdjustRotation(float adjustvalue)
        {
            rotation += adjustvalue;
        }

        /// <summary>
        /// Keeps the outline's corners in step with the drawn rotation.
        /// </summary>
        public virtual void SetRotation(float newrotation)
        {
            rotation = newrotation;
            if (Collision != null)
            {
                Collision.UpdateRotation(newrotation);
            }

        }

        /// <summary>
        /// Moves only the drawn sprite; the outline keeps the position it was built with, because
        /// Level2DCollision sets its position only in its constructor.
        /// </summary>
        public virtual void AdjustDestination(float x, float y)
        {
            destination.X += x;
            destination.Y += y;
        }

        protected virtual void AdjustRotatedRectangleToNewScale()
        {

        }

        internal void Draw(BaseGame game)
        {
            game.DrawSprite(sprite, destination + sprite.Origin, color, rotation);
        }

    }

    public class Level2DCollision
    {
        /// <summary>
        /// Top-left of the unrotated rectangle, set only in the constructor.
        /// </summary>
        private Vector2 position;
        /// <summary>
        /// Only Width and Height are read, never X or Y.
        /// </summary>
        private Rectangle rectangle;

        private float rotation;
        /// <summary>
        /// Corners are kept in outline order, so points[i] to points[i+1], wrapping to points[0],
        /// form the four edges.
        /// </summary>
        private Vector2[] points = new Vector2[4];

        public Level2DCollision(Vector2 position, Rectangle rectangle, float rotation)
        {
            this.position = position;
            this.rectangle = rectangle;
            // Must follow the two assignments above, because it reads position and rectangle to
            // place the corners.
            UpdateRotation(rotation);
        }

        /// <summary>
        /// Tests the segment start-dest against each of the four edges and returns true if any of
        /// them intersects; result defaults to dest and angle to 0.
        /// </summary>
        internal bool CheckIntersect(Vector2 start, Vector2 dest, out Vector2 result, out float angle)
        {
            Vector2 intersection;
            intersection = new Vector2();
            angle = 0;

            double dist;
            // closest measure of result to dest
            double closestdist = 0.6;
            bool endresult = true;
            result = dest;

            if (VectorMath.DoLinesIntersect(start, dest, points[0], points[1], out dist, ref intersection))
            {
                endresult = false;
                dist -= 0.5;// convert point 0 - 1 to 0 to 0.5
                dist = Math.Abs(dist);
                closestdist = dist;
                result = intersection;
                // angle is the direction of the hit edge in degrees, as computed by VectorMath.
                angle = VectorMath.GetAngleForVectorInDegrees(points[1] - points[0], false);
            }

            if (VectorMath.DoLinesIntersect(start, dest, points[1], points[2], out dist, ref intersection))
            {
                endresult = false;
                dist -= 0.5;// convert point 0 - 1 to 0 to 0.5
                dist = Math.Abs(dist);
                // When several edges are hit, the one kept has dist closest to 0.5. For example,
                // dist 0.2 and 0.7 become 0.3 and 0.2, so the second edge wins; on a tie the
                // earlier edge is kept.
                if (dist < closestdist)
                {
                    closestdist = dist;
                    result = intersection;
                    angle = VectorMath.GetAngleForVectorInDegrees(points[2] - points[1], false);
                }
            }

            if (VectorMath.DoLinesIntersect(start, dest, points[2], points[3], out dist, ref intersection))
            {
                endresult = false;
                dist -= 0.5;// convert point 0 - 1 to 0 to 0.5
                dist = Math.Abs(dist);
                if (dist < closestdist)
                {
                    closestdist = dist;
                    result = intersection;
                    angle = VectorMath.GetAngleForVectorInDegrees(points[3] - points[2], false);
                }
            }

            if (VectorMath.DoLinesIntersect(start, dest, points[3], points[0], out dist, ref intersection))
            {
                endresult = false;
                dist -= 0.5;// convert point 0 - 1 to 0 to 0.5
                dist = Math.Abs(dist);
                if (dist < closestdist)
                {
                    closestdist = dist;
                    result = intersection;
                    // This edge's angle is measured from points[0] towards points[3].
                    angle = VectorMath.GetAngleForVectorInDegrees(points[3] - points[0], false);
                }
            }

            if (endresult)
                return false;

            return true;
        }

        internal void Draw(BaseGame game)
        {
            // Draws a closed red outline of width 2, with the last corner joined back to
            // points[0].
            for (int i = 0; i < points.Length; i++)
            {
                if (i + 1 < points.Length)
                {
                    game.DrawLine(Color.Red, points[i], points[i + 1], 2);
                }
                else
                {
                    game.DrawLine(Color.Red, points[i], points[0], 2);
                }
            }
        }

        internal void UpdateRotation(float newrotation)
        {
            rotation = newrotation;

            // origin of the rectangle
            Vector2 origin = new Vector2(position.X + rectangle.Width / 2, position.Y + rectangle.Height / 2);

            // Rotation is about the rectangle centre. Width / 2 and Height / 2 are integer
            // divisions, so a Width of 33 gives a half-width of 16 and corners 32 units apart.
            float rot = VectorMath.ConvertAngleToRadians(newrotation);

            // 4 corners of the rectangle
            points[0].X = (float)(-((rectangle.Width / 2) * Math.Cos(rot) + (rectangle.Height / 2) * Math.Sin(rot)) + origin.X);
            points[0].Y = (float)(-((rectangle.Width / 2) * Math.Sin(rot) - (rectangle.Height / 2) * Math.Cos(rot)) + origin.Y);

            // With rot zero, position (0,0), Width 32 and Height 16, the corners come out as
            // (0,16), (32,16), (32,0) and (0,0).
            points[1].X = (float)((rectangle.Width / 2) * Math.Cos(rot) - (rectangle.Height / 2) * Math.Sin(rot) + origin.X);
            points[1].Y = (float)((rectangle.Width / 2) * Math.Sin(rot) + (rectangle.Height / 2) * Math.Cos(rot) + origin.Y);

            points[2].X = (float)((rectangle.Width / 2) * Math.Cos(rot) + (rectangle.Height / 2) * Math.Sin(rot) + origin.X);
            points[2].Y = (float)((rectangle.Width / 2) * Math.Sin(rot) - (rectangle.Height / 2) * Math.Cos(rot) + origin.Y);

            points[3].X = (float)(-((rectangle.Width / 2) * Math.Cos(rot) - (rectangle.Height / 2) * Math.Sin(rot)) + origin.X);
            points[3].Y = (float)(-((rectangle.Width / 2) * Math.Sin(rot) + (rectangle.Height / 2) * Math.Cos(rot)) + origin.Y);
        }


    }

    // a new editor class, with level pieces based on 2D level blocks
    public class LevelEditor2D : IUpdateable, IDrawable
    {
        private Level2D currentlevel;

        private void Load(string name)
        {

        }

        private void Save(string name)
        {

        }

        #region BaseMethods

        public bool Enabled { get { return false; } }
        public event EventHandler<EventArgs> EnabledChanged;
        public void Update(GameTime gameTime)
        {
        }

        public int UpdateOrder { get { return 0; } }
        public event EventHandler<EventArgs> UpdateOrderChanged;
        public void Draw(GameTime gameTime)
        {
        }

        public int DrawOrder { get { return 0; } }
        public event EventHandler<EventArgs> DrawOrderChanged;
        public bool Visible { get { return false; } }
        public event EventHandler<EventArgs> VisibleChanged;

        #endregion
        
    }
}
