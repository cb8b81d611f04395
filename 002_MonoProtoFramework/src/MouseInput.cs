/*
 * Samples Mouse.GetState once per Update and derives per-frame flags for each button: Pressed
 * while it is held, Clicked only on the frame it is released, and JustPressed when it is down now
 * but was not last frame. In full screen the position is rescaled from display to window
 * coordinates. It can also be nudged by a fake-mouse offset fed from another device, which any
 * real movement cancels. Update must run once per frame before any of this is read, since it
 * shifts current values into the previous-frame copies that the edge checks, scroll difference and
 * velocity compare against. The position also places a cursor sprite cut from a grid sheet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
    public class MouseInput
    {
        /// <summary>
        /// Each cursor cell in the sheet is 32 by 32 pixels, with 20 cells to a row.
        /// </summary>
        static int MOUSE_TEXTURE_WIDTH = 32, MOUSE_TEXTURE_HEIGHT = 32;
        static int MOUSE_STATE_TEXTURE_WIDTH = 20;

        public bool mouseLeftClickedOnScreen { get { return mouseLeftClicked && isOnscreen; } }
        public bool mouseRightClickedOnScreen { get { return mouseRightClicked && isOnscreen; } }

        /// <summary>
        /// True for exactly one Update, because mouseLeftPressedLastFrame is copied from
        /// mouseLeftPressed before the new state is read.
        /// </summary>
        public bool MouseLeftButtonJustPressed { get { return mouseLeftPressed && !mouseLeftPressedLastFrame; } }

        public bool MouseRightButtonJustPressed { get { return mouseRightPressed && !mouseRightPressedLastFrame; } }

        public bool MouseMiddleButtonJustPressed { get { return mouseMiddlePressed && !mouseMiddlePressedLastFrame; } }
        /// <summary>
        /// MouseLeftButtonJustPressed, used up: reading it true hides the press from everything
        /// that reads it later this frame.
        /// </summary>
        public bool MouseLeftButtonJustPressedAndCancel
        {
            get
            {
                bool pressed = MouseLeftButtonJustPressed;
                if (pressed)
                    mouseLeftPressedLastFrame = true;
                return pressed;
            }
        }
        /// <summary>
        /// How far the mouse moved since the last frame.
        /// </summary>
        public Vector2 MouseVelocity { get { return GetPositionChange(); } }

        public MouseInput(Texture2D texture, bool starttextureatcentre = false)
        {
            mouseTexture = texture;

            previousframe_scrollwheelvalue = 0;

            mousedrawpos.Height = MOUSE_TEXTURE_HEIGHT;
            mousedrawpos.Width = MOUSE_TEXTURE_WIDTH;
            this.centretextureonposition = starttextureatcentre;
            
        }

        public Rectangle MousePosition
        {
            get { return mousePosition; }
        }
        /// <summary>
        /// Width and height are 1, so Center is the mouse point itself and the direction helpers
        /// get the bare position.
        /// </summary>
        Rectangle mousePosition = new Rectangle(0, 0, 1, 1);

        public MouseState mouseState;
        public MouseState oldMouseState;

        public Texture2D mouseTexture;

        /// <summary>
        /// The cell of the cursor sheet being drawn; SetMouseCursorState moves it.
        /// </summary>
        Rectangle texturesourcerectangle = new Rectangle(0, 0, 32, 32);

        public bool mouseLeftClicked, mouseLeftPressed;
        public bool mouseRightClicked, mouseRightPressed;
        public bool mouseMiddleClicked, mouseMiddlePressed;
        public bool mouseXButton1Pressed, mouseXButton1Clicked;

        public bool mouseLeftPressedLastFrame;
        public bool mouseRightPressedLastFrame;
        public bool mouseMiddlePressedLastFrame;

        int previousframe_scrollwheelvalue;

        bool centretextureonposition;
        public void Draw(SpriteBatch spritebatch)
        {
            spritebatch.Draw(mouseTexture, mousedrawpos, texturesourcerectangle, Color.White);
        }

        public bool isOnscreen;
        Vector2 mousevector;
        Vector2 oldmousevector;
        Rectangle mousedrawpos;
        /// <summary>
        /// Fake-mouse input below minimumSensitivity on an axis is ignored, and larger values are
        /// multiplied by FAKE_MOUSE_SPEED. fakeMouse accumulates the resulting offset in pixels.
        /// </summary>
        int FAKE_MOUSE_SPEED = 20;
        Vector2 fakeMouse;
        bool useFakeMouse = false;
        float minimumSensitivity = 0.05f;
        
        public void Update()
        {
            // Previous-frame copies are taken before anything is read, so velocity and
            // HasMouseLocationChanged compare this frame with the last.
            oldmousevector = mousevector;
            oldMouseState = mouseState;

            // Clicked flags last one frame. mouseMiddleClicked is not part of ClearClickedStatus
            // and is reset further down instead.
            ClearClickedStatus();
            mouseLeftPressedLastFrame = mouseLeftPressed;

            mouseRightPressedLastFrame = mouseRightPressed;
            mouseMiddlePressedLastFrame = mouseMiddlePressed;

            // Kept before the new state is read, so GetScrollWheelDifference sees only this
            // frame's change.
            previousframe_scrollwheelvalue =  mouseState.ScrollWheelValue;
            mouseState = Mouse.GetState();

            mousePosition.X = mouseState.X;
            mousePosition.Y = mouseState.Y;

            if (BaseGame.IsFullScreen())
            {
                // Scales from display to window pixels: a window 1280 wide on a 1920-wide display
                // turns X 960 into 640.
                mousePosition.X = (int)((BaseGame.GameWindowWidth / (float)GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width) * mousePosition.X);
                mousePosition.Y = (int)((BaseGame.GameWindowHeight / (float)GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height) * mousePosition.Y);
            }

            if (useFakeMouse)
            {
                // The offset is added after scaling, so it is measured in window pixels.
                mousePosition.X += (int)fakeMouse.X;
                mousePosition.Y += (int)fakeMouse.Y;
            }

            mousevector.X = mousePosition.X;
            mousevector.Y = mousePosition.Y;

            // Compares the raw mouse state, so the fake offset alone never counts as movement.
            // Real motion drops the offset, but this frame's position already includes it; the
            // next frame's does not.
            if (HasMouseLocationChanged())
            {
                useFakeMouse = false;
                fakeMouse.X = 0;
                fakeMouse.Y = 0;
            }

            isOnscreen = IsMouseOnScreen();

            if (centretextureonposition == false)
            {
                mousedrawpos.X = mousePosition.X;
                mousedrawpos.Y = mousePosition.Y;
            }
            else
            {
                // Centring shifts the sprite by half its size, 16 pixels each way.
                mousedrawpos.X = mousePosition.X - (mousedrawpos.Width / 2);
                mousedrawpos.Y = mousePosition.Y - (mousedrawpos.Height / 2);
            }

            if (mouseLeftClicked)
            { mouseLeftClicked = false; }

            if (mouseState.LeftButton == ButtonState.Pressed)
            {
                mouseLeftPressed = true;
            }

            // A click is reported on release. For frames down, down, up, Pressed is true on the
            // first two; on the third, Pressed turns false and Clicked turns true.
            if ((mouseLeftPressed) && (mouseState.LeftButton == ButtonState.Released))
            {
                mouseLeftPressed = false;
                mouseLeftClicked = true;
            }

            if (mouseRightClicked)
            { mouseRightClicked = false; }

            if (mouseState.RightButton == ButtonState.Pressed)
            {
                mouseRightPressed = true;
            }

            if ((mouseRightPressed) && (mouseState.RightButton == ButtonState.Released))
            {
                mouseRightPressed = false;
                mouseRightClicked = true;
            }

            if (mouseMiddleClicked)
            { mouseMiddleClicked = false; }

            if (mouseState.MiddleButton == ButtonState.Pressed)
            {
                mouseMiddlePressed = true;
            }

            if ((mouseMiddlePressed) && (mouseState.MiddleButton == ButtonState.Released))
            {
                mouseMiddlePressed = false;
                mouseMiddleClicked = true;
            }

            if (mouseState.XButton1 == ButtonState.Pressed)
            {
                mouseXButton1Pressed = true;
            }

            if ((mouseXButton1Pressed) && (mouseState.XButton1 == ButtonState.Released))
            {
                mouseXButton1Pressed = false;
                mouseXButton1Clicked = true;
            }
        }

        public Vector2 GetMouseDirectionRelativeToScreenCentre()
        {
            // Reads the shared BaseGame.mouseInput rather than this instance. Example: the centre
            // of a 1280 by 720 window is (640, 360), so a mouse at (700, 300) gives (60, -60).
            return (BaseGame.mouseInput.MousePosition.Center - BaseGame.GameWindowRect.Center).ToVector2();
        }

        public Vector2 GetMouseDirectionRelativeToPosition(Point position)
        {
            return (BaseGame.mouseInput.MousePosition.Center - position).ToVector2();
        }

        internal bool HasMouseLocationChanged()
        {
            // Compares the raw positions of the last two states, before any scaling or fake
            // offset.
            if (oldMouseState.X != mouseState.X || oldMouseState.Y != mouseState.Y)
                return true;

            return false;
        }

        /// <summary>
        /// The form the game's later files call. Every caller passes false and wants the check
        /// above, whether the real mouse moved.
        /// </summary>
        internal bool HasMouseLocationChanged(bool includeFakeMouse)
        {
            return HasMouseLocationChanged();
        }

        /// <summary>
        /// Whether mouse button 4 (the first side button) was clicked this frame.
        /// </summary>
        public bool HasPressedMouseButton4()
        {
            return mouseXButton1Clicked;
        }

        public void ClearLeftClickedStatus()
        {
            this.mouseLeftClicked = false;
        }

        public void ClearClickedStatus()
        {
            this.mouseLeftClicked = false;
            this.mouseRightClicked = false;
            this.mouseXButton1Clicked = false;
        }

        public int GetScrollWheelDifference()
        {
        
            // Signed change since the last Update, clamped to -1, 0 or 1, so a change of 120 and a
            // change of 480 both give 1.
            return MathHelper.Clamp(mouseState.ScrollWheelValue - previousframe_scrollwheelvalue,-1, 1);
        }

        internal Vector2 GetMouseVector()
        {
            return mousevector;
        }

        //Mouse Movements/Changes
        public Vector2 GetPositionChange()
        {
            return mousevector - oldmousevector;
        }

        //Mouse Texture 
        public void SetMouseCursorState(MouseCursorState state)
        {
            // The state number counts cells row by row, 20 to a row. State 23 is column 3, row 1,
            // so the source starts at (96, 32).
            texturesourcerectangle.X = ((int)state % MOUSE_STATE_TEXTURE_WIDTH) * MOUSE_TEXTURE_WIDTH;
            texturesourcerectangle.Y = ((int)state / MOUSE_STATE_TEXTURE_WIDTH) * MOUSE_TEXTURE_HEIGHT;
        }

        public void ResetMouseCursorState()
        {
            texturesourcerectangle.X = 0;
            texturesourcerectangle.Y = 0;
        }

        bool IsMouseOnScreen()
        {
            // Uses half-open bounds: X from 0 up to GameWindowWidth - 1 counts as on screen, and
            // likewise for Y.
            if (mousePosition.X < 0 || mousePosition.X >= BaseGame.GameWindowWidth ||
                mousePosition.Y < 0 || mousePosition.Y >= BaseGame.GameWindowHeight )
                return false;

            return true;
        }

        public void FakeMouseChange(Vector2 mouseChange)
        {

            // Values within ±0.05 are zeroed as a dead zone.
            if (mouseChange.X > minimumSensitivity || mouseChange.X < -minimumSensitivity)
            {
                mouseChange.X = mouseChange.X * FAKE_MOUSE_SPEED;
            }
            else
                mouseChange.X = 0;

            if (mouseChange.Y > minimumSensitivity || mouseChange.Y < -minimumSensitivity)
            {
            	// Y is negated so positive input moves the cursor up, since screen Y grows
            	// downward. Example: (0.5, 0.5) adds (10, -10) pixels.
            	mouseChange.Y = mouseChange.Y * -FAKE_MOUSE_SPEED;
            }
            else
                mouseChange.Y = 0;

            fakeMouse += mouseChange;
            useFakeMouse = true;
        }

        public void ResetFakeMouse()
        {
            // Zeroes the offset but leaves useFakeMouse as it was.
            fakeMouse = new Vector2();
        }

        public void FakeMouseMove(Vector2 mouseChange)
        {
            // Adds raw pixels, with no dead zone or scaling.
            fakeMouse += mouseChange;
            useFakeMouse = true;
        }
    }
}
