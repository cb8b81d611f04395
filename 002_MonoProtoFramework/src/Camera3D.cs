using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace MonoProtoFramework
{
    public class Camera3D : GameComponent
    {
        #region members

        float cameraArc = 0;
        float cameraRotation = 0;
        float cameraDistance = 100;

        public Vector3 CameraTarget;

        KeyboardState currentKeyboardState;
        #endregion


        #region Properties
        public float CameraArc
        {
            get { return cameraArc; }
            set { cameraArc = value;}

        }

        public float CameraRotation
        {
            get { return cameraRotation; }
            set { cameraRotation = value; }
        }

        public float CameraDistance
        {
            get
            { return cameraDistance; }
            set { cameraDistance = value; }
        }

        public Vector3 CameraOffset
        {
            get
            {
                // Arc tilts the camera about Z, then rotation turns it about Y. Both are in
                // degrees, and rotation is negated.
                Matrix cameraRotationMatrix = Matrix.CreateRotationZ(MathHelper.ToRadians(cameraArc)) * Matrix.CreateRotationY(MathHelper.ToRadians(-cameraRotation));

                // by rotating the vector (-cameraDistance, cameraDistance, 0) which is the default starting position of the camera (to the topleft of the world)
                // if the camera is at 0 * 0, then we get the offset xyz needed to adjust the camera from its original position
                // by adding the cameraTarget, this will give us the new position of the camera, allowing it to now calculate arcs and turns!!!
                return Vector3.Transform(new Vector3(-cameraDistance, cameraDistance, 0), cameraRotationMatrix) + CameraTarget;
            }
        }

        /// <summary>
        /// Example: arc 0, rotation 0, distance 100 places the eye at CameraTarget + (-100, 100,
        /// 0).
        /// </summary>
        public Matrix View
        {
            // the view matrix is a camera with a position, as it is currently positioned, cameraoffset, that is looking at the floor at CameraTarget
            // need xna implementation specific +y = up
            get { return Matrix.CreateLookAt(CameraOffset, CameraTarget, Vector3.UnitY); }
        }

        public Matrix Projection
        {
            get
            {
                // Window height must not be 0 here, or the aspect ratio becomes infinite.
                float screenAspectRatio = (float)Game.Window.ClientBounds.Width / (float)Game.Window.ClientBounds.Height;

                // the camera field of view angle in radians
                const float fieldOfView = MathHelper.PiOver4;

                // the near view plane
                float nearClip = 1;

                // Depth range is 1 to 10000 units. Anything closer than 1 or farther than 10000 is
                // clipped.
                return Matrix.CreatePerspectiveFieldOfView(fieldOfView, screenAspectRatio, nearClip, 10000);
            }
        }

        #endregion
        public Camera3D(Game game) : base(game) { }
        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            currentKeyboardState = Keyboard.GetState();
            // Overwrites the shared gamepad state every update, so other readers of
            // BaseGame.currentGamePadState see this frame's pad.
            BaseGame.currentGamePadState = GamePad.GetState(PlayerIndex.One);


            // Speeds are in units per millisecond. At 0.1, holding a key for one second moves the
            // camera 100 units or degrees regardless of frame rate.
            float time = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // adjust speed of turn to be time dependent, so framerate independent
            const float TurnSpeed = 0.1f;
            float deltaTurn;

            // Shift raises the speed from 0.1 to 0.5 for arc and distance. Left/Right rotation
            // always uses 0.1.
            if (currentKeyboardState.IsKeyDown(Keys.LeftShift) || currentKeyboardState.IsKeyDown(Keys.RightShift))
            {
                deltaTurn = 0.5f;
            }
            else
            {
                deltaTurn = TurnSpeed;
            }


            // user can move camera angle
            if (currentKeyboardState.IsKeyDown(Keys.O))
            {
                cameraArc += time * deltaTurn;
            }
            if (currentKeyboardState.IsKeyDown(Keys.L))
            {
                cameraArc -= time * deltaTurn;
            }
            cameraArc += BaseGame.currentGamePadState.ThumbSticks.Right.Y * time * 0.05f;

            // limit camera angle movement
            if (cameraArc > 90)
            { cameraArc = 90; }
            else if (cameraArc < -44)
            { cameraArc = -44; }

            if (currentKeyboardState.IsKeyDown(Keys.Right))
            {
                cameraRotation += time * TurnSpeed;
            }
            if (currentKeyboardState.IsKeyDown(Keys.Left))
            {
                cameraRotation -= time * TurnSpeed;
            }

            cameraRotation += BaseGame.currentGamePadState.ThumbSticks.Right.X * time * 0.1f;


            // and distance from player

            if (currentKeyboardState.IsKeyDown(Keys.Down))
            {
                cameraDistance += time * deltaTurn;
            }
            if (currentKeyboardState.IsKeyDown(Keys.Up))
            {
                cameraDistance -= time * deltaTurn;
            }
            cameraDistance += BaseGame.currentGamePadState.Triggers.Left * time * 0.25f;
            cameraDistance -= BaseGame.currentGamePadState.Triggers.Right * time * 0.25f;


            // limit camera distance movement
            if (cameraDistance > 1900)
            { cameraDistance = 1900; }
            else if (cameraDistance < 10)
            { cameraDistance = 10; }


            // The reset also applies while the key or button is held, so it overrides this frame's
            // input.
            if (BaseGame.currentGamePadState.Buttons.RightStick == ButtonState.Pressed || currentKeyboardState.IsKeyDown(Keys.R))
            {
                cameraArc = -30;
                cameraRotation = 0;
                cameraDistance = 100;
            }

            BaseGame.debugmanager.UpdateCounter("CameraTarget", CameraTarget);
            BaseGame.debugmanager.UpdateCounter("CameraOffset", CameraOffset);
            BaseGame.debugmanager.UpdateCounter("cameraArc", cameraArc);
            BaseGame.debugmanager.UpdateCounter("cameraRotation", cameraRotation);
            BaseGame.debugmanager.UpdateCounter("cameraDistance", cameraDistance);
            base.Update(gameTime);
        }

        /// <summary>
        /// Must run before Update, which only updates counters that already exist.
        /// </summary>
        public void InitVariables()
        {
            BaseGame.debugmanager.InitCounter("CameraTarget", "CameraTarget:{0}", CameraTarget);
            BaseGame.debugmanager.InitCounter("CameraOffset", "CameraOffset:{0}", CameraOffset);
            BaseGame.debugmanager.InitCounter("cameraArc", "cameraArc:{0}", cameraArc);
            BaseGame.debugmanager.InitCounter("cameraRotation", "cameraRotation:{0}", cameraRotation);
            BaseGame.debugmanager.InitCounter("cameraDistance", "cameraDistance:{0}", cameraDistance);
        }

        /// <summary>
        /// Converts clip space to window pixels. Example: X/W = 0 maps to Width/2, and Y/W = 1 maps
        /// to row 0 at the top. A point behind the camera has W ≤ 0 and gives meaningless
        /// coordinates.
        /// </summary>
        public Point GetProjectPoint(Vector3 vec)
        {
            // process the final xna view and projection matrixes
            var matTransform = Matrix.Identity * View * Projection;

            // convert from 3d to 2d xna screen
            Vector4 projectedPosition = Vector4.Transform(vec, matTransform);

            // draw the 2d text at the correct location
            return new Point((int)((projectedPosition.X / projectedPosition.W + 1) * (Game.Window.ClientBounds.Width / 2)), (int)((1 - projectedPosition.Y / projectedPosition.W) * (Game.Window.ClientBounds.Height / 2)));

        }
    }
}
