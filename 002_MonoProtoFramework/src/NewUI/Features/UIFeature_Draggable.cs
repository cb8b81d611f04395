using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Lets the mouse drag an element. The limits bound how far its offset may move from where
    /// it started (minX..maxX, minY..maxY, in UI pixels). With releaseOnMouseUp off, a click picks
    /// the element up and the next click puts it down.
    /// </summary>
    public class UIFeature_Draggable : UIFeatureBase
    {
        public enum States
        {
            Idle, Grabbed, Released,
            Held = Grabbed, Dragging = Grabbed,
        }

        int minX, maxX, minY, maxY;
        bool moveElement, releaseOnMouseUp;
        Point grabMouse, grabOffset, lastMouse;

        public States State { get; private set; }
        public Action Grabbed;
        public Action Released;
        public Action StateChanged;

        /// <summary>How far the mouse has moved since the grab, and this frame (UI pixels).</summary>
        public Point AmountMovedSinceGrab { get; private set; }
        public Point AmountMovedThisFrame { get; private set; }
        /// <summary>Frames since the grab.</summary>
        public int DraggedFrames { get; private set; }
        /// <summary>Mouse position inside the element when it was grabbed.</summary>
        public Point MousePositionInsideOnGrab { get; private set; }

        public int Top { get { return minY; } }
        public int Bottom { get { return maxY; } }
        public int MaxY { get { return maxY; } set { maxY = value; } }
        public int MinY { get { return minY; } set { minY = value; } }

        /// <summary>The element's offset from where it started.</summary>
        public Point DraggedOffset { get { return Element.Offset.Location - Element.OriginalOffset.Location; } }

        public UIFeature_Draggable(UIElementBase element, int minX = int.MinValue / 2, int maxX = int.MaxValue / 2, int minY = int.MinValue / 2, int maxY = int.MaxValue / 2, bool moveElement = true, bool releaseOnMouseUp = true)
            : base(element)
        {
            this.minX = minX;
            this.maxX = maxX;
            this.minY = minY;
            this.maxY = maxY;
            this.moveElement = moveElement;
            this.releaseOnMouseUp = releaseOnMouseUp;
        }

        void SetState(States state)
        {
            if (state == State) return;
            State = state;
            StateChanged?.Invoke();
        }

        /// <summary>An offset location, kept inside the limits.</summary>
        public Vector2 ClampVectorToLimits(Vector2 location)
        {
            Point origin = Element.OriginalOffset.Location;
            return new Vector2(MathHelper.Clamp(location.X, origin.X + minX, origin.X + maxX), MathHelper.Clamp(location.Y, origin.Y + minY, origin.Y + maxY));
        }

        public Point ClampVectorToLimits(Point location)
        {
            return ClampVectorToLimits(location.ToVector2()).ToPoint();
        }

        /// <summary>Moves the element by the amount (e.g. from a stick), inside the limits.</summary>
        public void ManualMove(Point amount)
        {
            Element.Offset.Location = ClampVectorToLimits(Element.Offset.Location + amount);
            Element.UpdatePosition(true);
        }

        public void Grab()
        {
            grabMouse = Element.MousePosition;
            lastMouse = grabMouse;
            grabOffset = Element.Offset.Location;
            MousePositionInsideOnGrab = Element.MousePositionInside;
            AmountMovedSinceGrab = Point.Zero;
            DraggedFrames = 0;
            SetState(States.Grabbed);
            Grabbed?.Invoke();
        }

        public void Release()
        {
            if (State != States.Grabbed) return;
            SetState(States.Released);
            Released?.Invoke();
        }

        protected override void EnabledUpdate(bool awaitClose)
        {
            AmountMovedThisFrame = Point.Zero;
            MouseInput mouse = BaseGame.mouseInput;
            if (mouse == null) return;
            bool rootActive = Element.Root != null && Element.Root.IsCurrentRootOrOverlay;

            if (State != States.Grabbed)
            {
                if (rootActive && !awaitClose && mouse.MouseLeftButtonJustPressed && Element.MouseOver()) Grab();
                return;
            }

            Point now = Element.MousePosition;
            AmountMovedThisFrame = now - lastMouse;
            AmountMovedSinceGrab = now - grabMouse;
            lastMouse = now;
            DraggedFrames++;
            if (moveElement)
            {
                Element.Offset.Location = ClampVectorToLimits(grabOffset + AmountMovedSinceGrab);
                Element.UpdatePosition(true);
            }

            if (releaseOnMouseUp ? !mouse.mouseLeftPressed : (mouse.MouseLeftButtonJustPressed && DraggedFrames > 1)) Release();
        }

        protected override void DisabledUpdate()
        {
            Release();
        }
    }
}
