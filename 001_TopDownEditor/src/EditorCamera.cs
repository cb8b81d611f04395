using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Position is the offset added to world coordinates to get screen coordinates.
    /// </summary>
    class EditorCamera
    {
        public Point Position;
        public Point DraggingPosition;
        public bool IsDragging = false;

        /// <summary>
        /// Centers this camera on the given point. This means that any draw calls will take place as if the point were in the center of the screen.
        /// </summary>
        /// <param name="point"></param>
        public void CenterOn(Point point)
        {
            Rectangle windowSize = MonoProtoFramework.BaseGame.GameWindowRect;
            // Position = half window - point. For example, with a 1280x720 window and point
            // (100,50), Position is (540,310), and ToScreen(100,50) gives (640,360), the centre of
            // the screen.
            this.Position = point * new Point(-1) + new Point(windowSize.Width / 2, windowSize.Height / 2);
        }

        /// <summary>
        /// Applies the camera's position to a point in order to turn a world point into a screen point.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Point ToScreen(Point point)
        {
            return point + this.Position;
        }

        public Vector2 ToScreen(Vector2 vec)
        {
            return vec + this.Position.ToVector2();
        }

        public Rectangle ToScreen(Rectangle rect)
        {
            return new Rectangle(rect.Location + this.Position, rect.Size);
        }

        /// <summary>
        /// Takes a screen point and turns it into an absolute reference point by removing the camera offset.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Point ToWorld(Point point)
        {
            return point - this.Position;
        }

        public Rectangle ToWorld(Rectangle rect)
        {
            return new Rectangle(rect.Location - this.Position, rect.Size);
        }

        public void CheckDragging(Point mousePos)
        {
            if (!IsDragging)
            {
                if (BaseGame.mouseInput.MouseRightButtonJustPressed)
                {
                    IsDragging = true;
                    // The press point is stored so each later frame moves by the mouse delta only.
                    DraggingPosition = mousePos;
                }
            }
            else
            {
                if (!BaseGame.mouseInput.mouseRightPressed) // don't just check JustReleased, this can go wrong when you drag outside the window, release and come back in
                {
                    IsDragging = false;
                }
                else
                {
                    if (DraggingPosition != mousePos)
                    {
                        // The offset moves by the same amount as the mouse, so the content stays
                        // under the cursor while dragging.
                        Position += mousePos - DraggingPosition;
                        DraggingPosition = mousePos;
                    }
                }
            }
        }

        internal void CheckKeyCameraMove()
        {
            // Shift moves 20 pixels per frame instead of 5.
            int amount = BaseGame.IsShiftDown(false) ? 20 : 5;

            if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.Up, false))
            {
                // Raising the offset moves the drawn content down, so the view pans up. The other
                // arrows work the same way.
                Position.Y += amount;
            }
            if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.Down, false))
            {
                Position.Y -= amount;
            }
            if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.Left, false))
            {
                Position.X += amount;
            }
            if (BaseGame.IsKeyDown_Old(Microsoft.Xna.Framework.Input.Keys.Right, false))
            {
                Position.X -= amount;
            }
        }
    }
}
