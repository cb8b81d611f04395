using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Map resize handles: the map's extent, in tiles, with a grab handle in the middle of each
    /// edge. Dragging a handle moves that edge a whole tile at a time; GetAdjustedSize gives the
    /// result for the editor to apply.
    /// </summary>
    class ResizeGridWidget
    {
        enum Edge { None, Left, Top, Right, Bottom }

        const int HANDLE_SIZE = 24;

        Rectangle original;     //extent set by SetDimensions, in tiles
        Rectangle adjusted;     //extent after dragging, in tiles
        int gridSize = 16;      //pixels per tile
        Edge dragging = Edge.None;

        public void SetDimensions(int x, int y, int width, int height, int gridSize)
        {
            original = new Rectangle(x, y, width, height);
            adjusted = original;
            this.gridSize = gridSize;
            dragging = Edge.None;
        }

        /// <summary>
        /// X and Y are how far the left and top edges moved, in tiles (negative when grown), and
        /// Width and Height the new extent. Dragging the left edge 5 tiles out gives X -5 and a
        /// Width 5 larger.
        /// </summary>
        public Rectangle GetAdjustedSize()
        {
            return new Rectangle(adjusted.X - original.X, adjusted.Y - original.Y, adjusted.Width, adjusted.Height);
        }

        /// <summary>
        /// World-space rectangle of one edge's handle.
        /// </summary>
        Rectangle GetHandle(Edge edge)
        {
            Rectangle pixels = GetPixelRect();
            switch (edge)
            {
                case Edge.Left:
                    return new Rectangle(pixels.Left - HANDLE_SIZE / 2, pixels.Center.Y - HANDLE_SIZE / 2, HANDLE_SIZE, HANDLE_SIZE);
                case Edge.Right:
                    return new Rectangle(pixels.Right - HANDLE_SIZE / 2, pixels.Center.Y - HANDLE_SIZE / 2, HANDLE_SIZE, HANDLE_SIZE);
                case Edge.Top:
                    return new Rectangle(pixels.Center.X - HANDLE_SIZE / 2, pixels.Top - HANDLE_SIZE / 2, HANDLE_SIZE, HANDLE_SIZE);
                case Edge.Bottom:
                    return new Rectangle(pixels.Center.X - HANDLE_SIZE / 2, pixels.Bottom - HANDLE_SIZE / 2, HANDLE_SIZE, HANDLE_SIZE);
            }
            return Rectangle.Empty;
        }

        Rectangle GetPixelRect()
        {
            return new Rectangle(adjusted.X * gridSize, adjusted.Y * gridSize, adjusted.Width * gridSize, adjusted.Height * gridSize);
        }

        /// <summary>
        /// A press on a handle starts dragging its edge; the edge follows the mouse's tile until
        /// release. An edge can't pass the opposite one, so the extent stays at least a tile.
        /// </summary>
        public void Update()
        {
            Point mouse = BaseGame.MouseRelativePosition.Location;

            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                dragging = Edge.None;
                foreach (Edge edge in new Edge[] { Edge.Left, Edge.Top, Edge.Right, Edge.Bottom })
                {
                    if (GetHandle(edge).Contains(mouse))
                    {
                        dragging = edge;
                        break;
                    }
                }
            }

            if (!BaseGame.mouseInput.mouseLeftPressed)
            {
                dragging = Edge.None;
                return;
            }

            // Rounded to the nearest tile line.
            int tileX = (int)System.Math.Round((float)mouse.X / gridSize);
            int tileY = (int)System.Math.Round((float)mouse.Y / gridSize);
            int right = adjusted.Right;
            int bottom = adjusted.Bottom;

            switch (dragging)
            {
                case Edge.Left:
                    adjusted.X = System.Math.Min(tileX, right - 1);
                    adjusted.Width = right - adjusted.X;
                    break;
                case Edge.Right:
                    adjusted.Width = System.Math.Max(tileX - adjusted.X, 1);
                    break;
                case Edge.Top:
                    adjusted.Y = System.Math.Min(tileY, bottom - 1);
                    adjusted.Height = bottom - adjusted.Y;
                    break;
                case Edge.Bottom:
                    adjusted.Height = System.Math.Max(tileY - adjusted.Y, 1);
                    break;
            }
        }

        /// <summary>
        /// Drawn in the world: the original extent in grey, the adjusted one in yellow, and the
        /// handles, the one held in orange.
        /// </summary>
        public void Draw(BaseGame game)
        {
            game.DrawRectOutline(Color.Gray, new Rectangle(original.X * gridSize, original.Y * gridSize, original.Width * gridSize, original.Height * gridSize), 2);
            game.DrawRectOutline(Color.Yellow, GetPixelRect(), 4);

            foreach (Edge edge in new Edge[] { Edge.Left, Edge.Top, Edge.Right, Edge.Bottom })
            {
                game.DrawColoredRectangle(GetHandle(edge), edge == dragging ? Color.Orange : Color.Yellow);
            }
        }

        /// <summary>
        /// Drawn on screen: the sizes and how to use the widget.
        /// </summary>
        public void DrawOverlay(BaseGame game)
        {
            Rectangle change = GetAdjustedSize();
            game.DrawString("Extent " + original.Width + "x" + original.Height + " -> " + adjusted.Width + "x" + adjusted.Height + " tiles, moved " + change.X + "," + change.Y, new Vector2(10, 35), Color.White);
            game.DrawString("Drag the yellow handles to move each edge. Enter applies, Escape leaves.", new Vector2(10, 60), Color.White);
        }
    }
}
