/*
 * A player entity in 3D space, steered by keyboard and gamepad relative to the camera's rotation.
 * Each Update takes the camera angle, derives facing, draws debug axes and a box, points the
 * camera at the player, then adds up the input into one step and moves by it. It also keeps a
 * locked target while that target is alive, and finally publishes the position in
 * BaseGame.PlayerPos. The gamepad state from the last call is kept so button presses count once,
 * on release.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    internal class Player3D : Entity
    {
        private int weaponindex;

        private int vehicleindex;

        private Entity currentTarget;

        private GamePadState oldState;

        private int chargedcount;

        private bool canLockEnemies = true;

        public Player3D()
        {
            this.position = new Vector3(0f, 0f, 0f);
            this.facing = new Vector3(1f, 0f, 0f);
            this.up = Vector3.Up;
            // The size feeds the debug box drawn each Update.
            this.size = new Vector3(7f, 4f, 7f);
            base.AddComponent(new HealthComponent(100, 100));
            CollisionComponent comp = new CollisionComponent();
            base.AddComponent(comp);
        }

        public override void Update()
        {
            base.Update();
            // The rotation is cut to whole degrees, and facing is rebuilt from it before input is
            // read, so movement follows this frame's camera.
            this.angle = (int)BaseGame.camera3d.CameraRotation;
            this.CalculateFacing();
            Debug3DLines.Add3DAxes(this.position, this.facing * 10f, this.up * 10f, this.GetRightVector() * 10f);
            Debug3DLines.AddNewBox(this.leftcorner, this.size.X, this.size.Y, this.size.Z, (float)this.angle);
            // The camera target is set before the move, so it gets this frame's starting position.
            BaseGame.camera3d.CameraTarget = this.position;
            Vector3 vector = Vector3.Zero;
            // Starts from zero, so each frame's step comes only from this frame's input.
            vector = this.CheckPlayerInput(vector);
            if (this.CanMove(vector))
            {
                this.position += vector;
            }
            if (this.currentTarget != null)
            {
                // A target that starts dying is dropped on this frame instead of getting a line.
                if (!this.currentTarget.IsDying)
                {
                    Debug3DLines.AddNewLine(this.position, this.currentTarget.Position);
                }
                else
                {
                    this.currentTarget = null;
                }
            }
            // Published after the move, so other code sees the new position.
            BaseGame.PlayerPos = this.position;
        }

        private bool CanMove(Vector3 changeinposition)
        {
            Vector3 position = this.position;
            // Draws a debug line seven steps ahead and allows every move.
            Vector3 vector = this.position + changeinposition * 7f;
            Debug3DLines.AddNewLine(position, vector);
            return true;
        }

        private float StrafeSpeed
        {
            get
            {
                return 1f;
            }
        }

        private float ForwardSpeed
        {
            get
            {
                return 1f;
            }
        }

        private float BackwardSpeed
        {
            get
            {
                return 1f;
            }
        }

        private Vector3 CheckPlayerInput(Vector3 changeinposition)
        {
            GamePadState state = GamePad.GetState(PlayerIndex.One);
            // W and S held together cancel; with facing (1,0,0), W plus E gives facing plus the
            // right vector.
            if (BaseGame.IsKeyDown(Keys.W, false))
            {
                changeinposition += this.facing * this.ForwardSpeed;
            }
            if (BaseGame.IsKeyDown(Keys.S, false))
            {
                changeinposition -= this.facing * this.BackwardSpeed;
            }
            if (BaseGame.IsKeyDown(Keys.Q, false) && this.StrafeSpeed != 0f)
            {
                changeinposition -= this.GetRightVector() * this.StrafeSpeed;
            }
            if (BaseGame.IsKeyDown(Keys.E, false) && this.StrafeSpeed != 0f)
            {
                changeinposition += this.GetRightVector() * this.StrafeSpeed;
            }
            // The close bracket steps the weapon index down and the open bracket steps it up.
            if (BaseGame.WasKeyPressed(Keys.OemCloseBrackets, false))
            {
                this.WeaponCycleDown();
            }
            if (BaseGame.WasKeyPressed(Keys.OemOpenBrackets, false))
            {
                this.WeaponCycleUp();
            }
            if (BaseGame.WasKeyPressed(Keys.OemMinus, false))
            {
                this.VehicleCycleDown();
            }
            if (BaseGame.WasKeyPressed(Keys.OemPlus, false))
            {
                this.VehicleCycleUp();
            }
            if (state.IsConnected)
            {
                Vector2 other = Vector2.Zero;
                // A stick off centre replaces the keyboard step instead of adding to it; its Y, -1
                // to 1, scales forward speed and its X scales strafe speed.
                if (!other.Equals(state.ThumbSticks.Left))
                {
                    changeinposition = state.ThumbSticks.Left.Y * (this.facing * this.ForwardSpeed) + state.ThumbSticks.Left.X * (this.GetRightVector() * this.StrafeSpeed);
                }
                // The lock fires once, on the frame the shoulder button is let go.
                if(state.IsButtonUp(Buttons.LeftShoulder) && oldState.IsButtonDown(Buttons.LeftShoulder))
                {
                    TryToLock();
                }
                if (state.IsButtonDown(Buttons.RightShoulder))
                {
                    TryToFire();
                }
                else
                {
                    // Letting go of the right shoulder resets the charge count.
                    this.chargedcount = 0;
                }
                // The D-pad also acts on release, comparing with the last state.
                if (state.DPad.Left == ButtonState.Released)
                {
                    if (oldState.DPad.Left == ButtonState.Pressed)
                    {
                        this.WeaponCycleDown();
                    }
                }
                if (state.DPad.Right == ButtonState.Released)
                {
                    if (oldState.DPad.Right == ButtonState.Pressed)
                    {
                        this.WeaponCycleUp();
                    }
                }
                if (state.DPad.Down == ButtonState.Released)
                {
                    if (oldState.DPad.Down == ButtonState.Pressed)
                    {
                        this.VehicleCycleDown();
                    }
                }
                if (state.DPad.Up == ButtonState.Released)
                {
                    if (oldState.DPad.Up == ButtonState.Pressed)
                    {
                        this.VehicleCycleUp();
                    }
                }
            }
            // Saved on every call, so the next frame can detect a release.
            this.oldState = state;
            return changeinposition;
        }

        private void TryToLock()
        {
            Entity entity = null;
            if (entity == null)
            {
                this.currentTarget = null;
                return;
            }
            this.currentTarget = entity;
        }

        private void VehicleCycleUp()
        {
            this.vehicleindex++;
        }

        private void VehicleCycleDown()
        {
            this.vehicleindex--;
        }

        private void WeaponCycleUp()
        {
            this.weaponindex++;
        }

        private void WeaponCycleDown()
        {
            this.weaponindex--;
        }

        private void TryToFire()
        {
        }

        private void CalculateFacing()
        {
            // Facing is a length-1 vector for the angle in degrees.
            this.facing = VectorMath.GetVector3ForAngleInDegreesAndLength(1, this.angle);
        }

        public Vector3 GetRightVector()
        {
            // Facing crossed with up gives the right hand side: facing (1,0,0) with up (0,1,0)
            // gives (0,0,1).
            Vector3 right = Vector3.Cross(this.facing, this.up);
            right.Normalize();
            return right;
        }

        /// <summary>
        /// Left empty, so the normal draw pass shows nothing; Draw2D calls the base draw instead.
        /// </summary>
        public override void Draw(BaseGame game)
        {
        }

        internal void Draw2D(BaseGame game)
        {
            base.Draw(game);
        }
    }
}
