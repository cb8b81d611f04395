using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    /// <summary>
    /// A shape in world pixels made of nodes: closed (an area such as a mask, lake or region) or
    /// open (a line such as a river, whose nodes carry a width and a flow speed). While editing
    /// (BeginEdit to EndEdit) Update lets the mouse drag nodes (left button), add one at the
    /// nearest edge (middle button or Insert key), remove one (right button) and, for lines,
    /// change a node's width with the wheel.
    /// </summary>
    public class Polygon
    {
        public const int DEFAULT_OVAL_SEGMENTS = 16;
        private const float NODE_GRAB_DISTANCE = 10;

        public class Node
        {
            public Vector2 Position;
            public float Width = 32;
            public float Speed = 1;
            /// <summary>Unit vector across the line at this node (set by the polygon when it changes).</summary>
            public Vector2 Normal;

            public Node() { }

            public Node(Vector2 position, float width = 32, float speed = 1)
            {
                Position = position;
                Width = width;
                Speed = speed;
            }

            /// <summary>
            /// One bank of the line at this node: half the width across it to one side or the
            /// other.
            /// </summary>
            public Vector2 WidePosition(bool otherSide)
            {
                return Position + Normal * (otherSide ? Width / 2 : -Width / 2);
            }
        }

        public List<Node> Nodes = new List<Node>();
        public int Type;
        public Color Color = Color.White;
        /// <summary>A line whose ends do not join (a river), rather than an area.</summary>
        public bool Open;
        /// <summary>The nodes have widths that are drawn and edited.</summary>
        public bool HasWidth;

        private bool editing;
        private int dragNode = -1;

        public Polygon() { }

        /// <summary>
        /// A rectangle, or with open a line across its middle from left to right as wide as it is
        /// tall; with oval an oval inside it.
        /// </summary>
        public Polygon(Rectangle rect, int type = 0, bool open = false, bool hasWidth = false, bool oval = false)
        {
            Type = type;
            Open = open;
            HasWidth = hasWidth;
            if (oval)
                SetOval(rect);
            else if (open)
            {
                Nodes.Add(new Node(new Vector2(rect.Left, rect.Center.Y), rect.Height));
                Nodes.Add(new Node(new Vector2(rect.Right, rect.Center.Y), rect.Height));
            }
            else
            {
                Nodes.Add(new Node(new Vector2(rect.Left, rect.Top)));
                Nodes.Add(new Node(new Vector2(rect.Right, rect.Top)));
                Nodes.Add(new Node(new Vector2(rect.Right, rect.Bottom)));
                Nodes.Add(new Node(new Vector2(rect.Left, rect.Bottom)));
            }
            UpdateNormals();
        }

        public Polygon(Polygon existing)
        {
            Type = existing.Type;
            Color = existing.Color;
            Open = existing.Open;
            HasWidth = existing.HasWidth;
            Nodes = existing.Nodes.Select(n => new Node(n.Position, n.Width, n.Speed)).ToList();
            UpdateNormals();
        }

        public static Polygon CreateForOval(Rectangle rect, int segments = DEFAULT_OVAL_SEGMENTS)
        {
            Polygon polygon = new Polygon();
            polygon.SetOval(rect, segments);
            return polygon;
        }

        /// <summary>
        /// Makes the shape an oval inside rect (keeping its number of nodes when it has enough).
        /// </summary>
        public void SetOval(Rectangle rect)
        {
            SetOval(rect, Nodes.Count >= 3 ? Nodes.Count : DEFAULT_OVAL_SEGMENTS);
        }

        private void SetOval(Rectangle rect, int segments)
        {
            Vector2 centre = rect.Center.ToVector2();
            Vector2 radius = rect.Size.ToVector2() / 2;
            Nodes.Clear();
            for (int i = 0; i < segments; i++)
            {
                float angle = MathHelper.TwoPi * i / segments;
                Nodes.Add(new Node(centre + new Vector2((float)Math.Cos(angle) * radius.X, (float)Math.Sin(angle) * radius.Y)));
            }
            Open = false;
            UpdateNormals();
        }

        [XmlIgnore]
        public Rectangle Bounds
        {
            get
            {
                if (Nodes.Count == 0)
                    return Rectangle.Empty;
                float pad = HasWidth ? Nodes.Max(n => n.Width) / 2 : 0;
                float left = Nodes.Min(n => n.Position.X) - pad, top = Nodes.Min(n => n.Position.Y) - pad;
                float right = Nodes.Max(n => n.Position.X) + pad, bottom = Nodes.Max(n => n.Position.Y) + pad;
                return new Rectangle((int)left, (int)top, (int)Math.Ceiling(right - left), (int)Math.Ceiling(bottom - top));
            }
        }

        [XmlIgnore]
        public Point Center
        {
            get { return Bounds.Center; }
        }

        private void UpdateNormals()
        {
            for (int i = 0; i < Nodes.Count; i++)
            {
                Vector2 previous = Nodes[i > 0 ? i - 1 : (Open ? 0 : Nodes.Count - 1)].Position;
                Vector2 next = Nodes[i < Nodes.Count - 1 ? i + 1 : (Open ? i : 0)].Position;
                Vector2 direction = next - previous;
                Nodes[i].Normal = direction == Vector2.Zero ? Vector2.UnitY : Vector2.Normalize(new Vector2(-direction.Y, direction.X));
            }
        }

        private IEnumerable<(Vector2, Vector2)> Edges()
        {
            for (int i = 0; i < Nodes.Count - 1; i++)
                yield return (Nodes[i].Position, Nodes[i + 1].Position);
            if (!Open && Nodes.Count > 2)
                yield return (Nodes[Nodes.Count - 1].Position, Nodes[0].Position);
        }

        private static float DistanceToSegment(Vector2 point, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float t = ab == Vector2.Zero ? 0 : MathHelper.Clamp(Vector2.Dot(point - a, ab) / ab.LengthSquared(), 0, 1);
            return Vector2.Distance(point, a + ab * t);
        }

        /// <summary>
        /// The length of the line (the whole outline when closed).
        /// </summary>
        public float Length()
        {
            return Edges().Sum(e => Vector2.Distance(e.Item1, e.Item2));
        }

        /// <summary>
        /// Whether point is inside the area; with nearLine also when it is on the line (within half
        /// a node's width of a line, or a few pixels of an outline), which is how lines are picked.
        /// </summary>
        public bool PointInside(Vector2 point, bool nearLine = false)
        {
            if (nearLine)
            {
                int i = 0;
                foreach ((Vector2 a, Vector2 b) in Edges())
                {
                    float reach = HasWidth ? Math.Max(Nodes[i].Width, Nodes[Math.Min(i + 1, Nodes.Count - 1)].Width) / 2 : NODE_GRAB_DISTANCE;
                    if (DistanceToSegment(point, a, b) <= reach)
                        return true;
                    i++;
                }
            }
            if (Open || Nodes.Count < 3)
                return false;
            bool inside = false;
            for (int i = 0, j = Nodes.Count - 1; i < Nodes.Count; j = i++)
            {
                Vector2 a = Nodes[i].Position, b = Nodes[j].Position;
                if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }

        public bool PointInside(Point point, bool nearLine = false)
        {
            return PointInside(point.ToVector2(), nearLine);
        }

        /// <summary>
        /// Whether a rectangle smaller than the shape overlaps it: its centre or a corner is inside.
        /// </summary>
        public bool IntersectsSmallerRect(Rectangle rect)
        {
            return PointInside(rect.Center) || PointInside(new Point(rect.Left, rect.Top)) || PointInside(new Point(rect.Right, rect.Top))
                || PointInside(new Point(rect.Left, rect.Bottom)) || PointInside(new Point(rect.Right, rect.Bottom));
        }

        public void SnapTo(int grid)
        {
            foreach (Node node in Nodes)
                node.Position = new Vector2((float)Math.Round(node.Position.X / grid) * grid, (float)Math.Round(node.Position.Y / grid) * grid);
            UpdateNormals();
        }

        public void BeginEdit()
        {
            editing = true;
        }

        public void EndEdit()
        {
            editing = false;
            dragNode = -1;
        }

        private int NodeUnderMouse(Vector2 mouse)
        {
            for (int i = 0; i < Nodes.Count; i++)
                if (Vector2.Distance(Nodes[i].Position, mouse) <= NODE_GRAB_DISTANCE / Math.Max(0.1f, BaseGame.camera.Zoom))
                    return i;
            return -1;
        }

        /// <summary>
        /// Handles the mouse while editing (nothing when read only); true when the shape changed.
        /// editWidth lets the wheel change the width of the node under the mouse.
        /// </summary>
        public bool Update(bool readOnly, bool editWidth = false)
        {
            if (!editing || readOnly || BaseGame.mouseInput == null)
            {
                dragNode = -1;
                return false;
            }
            MouseInput mouse = BaseGame.mouseInput;
            Vector2 position = BaseGame.MouseRelativePosition.Location.ToVector2();
            bool changed = false;
            int under = NodeUnderMouse(position);

            if (mouse.MouseLeftButtonJustPressed)
                dragNode = under;
            else if (!mouse.mouseLeftPressed)
                dragNode = -1;
            if (dragNode >= 0 && dragNode < Nodes.Count && Nodes[dragNode].Position != position)
            {
                Nodes[dragNode].Position = position;
                changed = true;
            }

            if (mouse.MouseRightButtonJustPressed && under >= 0 && Nodes.Count > (Open ? 2 : 3))
            {
                Nodes.RemoveAt(under);
                changed = true;
            }
            else if ((mouse.MouseMiddleButtonJustPressed || BaseGame.IsKeyJustDown(Microsoft.Xna.Framework.Input.Keys.Insert)) && under < 0 && Nodes.Count >= 2)
            {
                // The new node goes on the nearest edge, between the two nodes it joins.
                int best = 0;
                float bestDistance = float.MaxValue;
                int i = 0;
                foreach ((Vector2 a, Vector2 b) in Edges())
                {
                    float distance = DistanceToSegment(position, a, b);
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        best = i;
                    }
                    i++;
                }
                Node from = Nodes[best];
                Nodes.Insert(best + 1, new Node(position, from.Width, from.Speed));
                changed = true;
            }

            if (editWidth && HasWidth && under >= 0)
            {
                int wheel = mouse.GetScrollWheelDifference();
                if (wheel != 0)
                {
                    Nodes[under].Width = Math.Max(2, Nodes[under].Width + Math.Sign(wheel) * 4);
                    changed = true;
                }
            }

            if (changed)
                UpdateNormals();
            return changed;
        }

        private static Vector2 ToDrawSpace(Vector2 world)
        {
            // Over the screen overlay the world is drawn through the camera.
            return Renderer.State == Renderer.States.UI && Renderer.StaticGraphicsDevice != null
                ? Vector2.Transform(world, BaseGame.camera.GetTransformation(Renderer.StaticGraphicsDevice)) : world;
        }

        /// <summary>
        /// Draws the outline in Color; while editing (and not read only) the nodes too, and with
        /// drawWidth a line's banks.
        /// </summary>
        public void Draw(BaseGame game, bool readOnly = false, bool drawNodes = true, bool drawWidth = false)
        {
            foreach ((Vector2 a, Vector2 b) in Edges())
                game.DrawLine(Color, ToDrawSpace(a), ToDrawSpace(b), 2);
            if (drawWidth && HasWidth)
                for (int i = 0; i < Nodes.Count - 1; i++)
                    for (int side = 0; side < 2; side++)
                        game.DrawLine(Color * 0.5f, ToDrawSpace(Nodes[i].WidePosition(side == 1)), ToDrawSpace(Nodes[i + 1].WidePosition(side == 1)), 1);
            if (editing && !readOnly && drawNodes)
                foreach (Node node in Nodes)
                {
                    Vector2 p = ToDrawSpace(node.Position);
                    game.DrawColoredRectangle(new Rectangle((int)p.X - 3, (int)p.Y - 3, 6, 6), Color);
                }
        }
    }
}
