using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.Debug;
using System;
using System.Linq;

namespace MonoProtoFramework
{
    /// <summary>
    /// Handles how the camera moves and zooms
    /// While not managed by the entity class, will refer to the instance of the spritebatch class
    /// Derived from https://gamedev.stackexchange.com/questions/101451/how-to-zoom-in-on-screen-location-2d-xna
    /// </summary>
    public class Camera2d
    {        
        /// <summary>
        /// Zoom, rotation and position live in debug-menu variables, so the menu edits the same
        /// values the properties read.
        /// </summary>
        protected FloatVariable zoom = new FloatVariable(1.0f, MIN_ZOOM, MAX_ZOOM, 0.1f, 2, "Camera Zoom:  {0}");
        protected FloatVariable rotation = new FloatVariable(0.0f, -360, 360, 1, 1, "Camera Rotation:  {0}");
        protected Vector2Variable midPointPos = new Vector2Variable(new Vector2(BaseGame.GameWindowWidth * .5f, BaseGame.GameWindowHeight * .5f), new Vector2(-10000, -10000), new Vector2(10000, 10000), new Vector2(1, 1), 1, "Camera Position: {0}");
        private FloatVariable maxposchangeperframe = new FloatVariable(1, .1f, 100, 1, 2, "Camera Change Per Frame: {0}");
        private FloatVariable maxzoomchangeperframe = new FloatVariable(.25f, .1f, 100, 1, 2, "Camera Zoom Change Per Frame: {0}");
        private BoolVariable usechangeperframesettings = new BoolVariable(true, "Use Change per frame settings");
        protected Rectangle visiblearea = new Rectangle();

        /// <summary>
        /// Zoom is kept above zero because GetVisibleArea and SetCameraPositionArea divide by it.
        /// </summary>
        private static float MIN_ZOOM = .0001f;
        private static float MAX_ZOOM = 1000;

        public Matrix _transform;

        /// <summary>
        /// Off in the options turns every Shake into nothing.
        /// </summary>
        public static bool ScreenshakeEnabled = true;
        /// <summary>
        /// How far the view is pushed by the current shake; GetTransformation adds it.
        /// </summary>
        public Vector2 ShakeOffset { get; private set; }
        private float shakeStrength;
        /// <summary>
        /// Set while the camera follows the player's own camera (not a cutscene or editor camera).
        /// </summary>
        public bool UsingDefaultPlayerCamera;

        public Camera2d()
        {            
            BaseGame.debugmenu.AddMenuItem("Camera ->", new MenuVariable("CameraZoom", zoom));
            BaseGame.debugmenu.AddMenuItem("Camera ->", new MenuVariable("CameraRotation", rotation));
            BaseGame.debugmenu.AddMenuItem("Camera ->", new MenuVariable("CameraPos", midPointPos));

        }

        /// <summary>
        /// set zoom with zoom
        /// </summary>
        public float Zoom { get
            {
                return zoom.Value;
            }
            // The value is clamped after assignment; e.g. setting -2 stores 0.0001 and setting
            // 5000 stores 1000.
            set {
                zoom.Value = value;
                if (zoom.Value < MIN_ZOOM)
                {
                    zoom.Value = MIN_ZOOM; //Negative zoom will flip image
                }
                if (zoom.Value > MAX_ZOOM)
                {
                    zoom.Value = MAX_ZOOM;
                }
            }
        }

        /// <summary>
        /// rotate and rotation
        /// </summary>
        public float Rotation
        {
            get
            {
                return rotation.Value;
            }
            set
            {
                rotation.Value = value;
            }
        }

        /// <summary>
        /// Shakes the view by up to strength pixels; the shake dies away over the next updates.
        /// A weaker shake does not cut a stronger one short.
        /// </summary>
        public void Shake(float strength)
        {
            if (ScreenshakeEnabled)
                shakeStrength = Math.Max(shakeStrength, strength);
        }

        /// <summary>
        /// Called once per update: picks this frame's shake offset and lets the shake die down.
        /// </summary>
        public void Update()
        {
            if (shakeStrength <= 0.1f)
            {
                shakeStrength = 0;
                ShakeOffset = Vector2.Zero;
                return;
            }
            ShakeOffset = new Vector2((float)(BaseGame.randgenerator.NextDouble() * 2 - 1), (float)(BaseGame.randgenerator.NextDouble() * 2 - 1)) * shakeStrength;
            shakeStrength *= 0.85f;
        }

        /// <summary>
        /// The world position at the top-left corner of the view.
        /// </summary>
        public Vector2 TopLeft
        {
            get
            {
                Rectangle area = GetVisibleArea();
                return new Vector2(area.X, area.Y);
            }
        }

        public void Move(Vector2 amount)
        {
            midPointPos.Value += amount;
        }

        public void SetNewMidPoint(int x, int y)
        {
            midPointPos.Value = new Vector2(x, y);
        }

        public Vector2 MidPoint
        {
            get
            {
                return midPointPos.Value;
            }
            set
            {
                midPointPos.Value = value;
            }

        }

        /// <summary>
        /// Order matters: move the midpoint to the origin, rotate and scale about it, then move it
        /// to the screen centre. E.g. with a 800x600 window, zoom 2 and midpoint (100,50), world
        /// (110,50) goes to (10,0), then (20,0), then (420,300). The result is also kept in
        /// _transform.
        /// </summary>
        public Matrix GetTransformation(GraphicsDevice graphicsDevice)
        {
            _transform = GetTransformation(BaseGame.GameWindowWidth, BaseGame.GameWindowHeight);
            return _transform;
        }

        /// <summary>
        /// The same transformation for a target of the given size, whose centre the midpoint goes
        /// to; the camera's own transform is left as it is.
        /// </summary>
        public Matrix GetTransformation(int width, int height)
        {
            //create translation matrix
            Matrix translationMatrix = Matrix.CreateTranslation(new Vector3(-midPointPos.Value.X + ShakeOffset.X, -midPointPos.Value.Y + ShakeOffset.Y,0));

            //create rotation matrix
            Matrix rotationMatrix = Matrix.CreateRotationZ(MathHelper.ToRadians(Rotation));

            //create scale matrix
            Matrix zoomMatrix = Matrix.CreateScale(new Vector3(Zoom, Zoom, 1));

            //create translation camera position matrix
            Matrix posMatrix = Matrix.CreateTranslation(new Vector3(width * .5f, height * .5f, 0));

            //combine them all together and return the final transformation matrix
            return translationMatrix * rotationMatrix * zoomMatrix * posMatrix;
        }

        /// <summary>
        /// Rotation is ignored here. E.g. a 800x600 window, zoom 2 and midpoint (400,300) give
        /// width 400, height 300, X 200, Y 150.
        /// </summary>
        public Rectangle GetVisibleArea()
        {
            visiblearea.Width = (int)(BaseGame.GameWindowWidth / Zoom);
            visiblearea.Height = (int)(BaseGame.GameWindowHeight / Zoom);
            visiblearea.X = (int)(midPointPos.Value.X - visiblearea.Width / 2);
            visiblearea.Y = (int)(midPointPos.Value.Y - visiblearea.Height / 2);

            return visiblearea;
        }

        /// <summary>
        /// The smaller fit zoom is used so the whole area is visible. E.g. an 800x600 window and a
        /// 400x400 area give fits of 2 and 1.5, so zoom 1.5; the midpoint is then placed minx +
        /// 266.67 across, keeping the area at the left edge. A zero width or height divides to
        /// infinity and is clamped to MAX_ZOOM.
        /// </summary>
        public void SetCameraPositionArea(float minx, float miny, float width, float height, bool jumpto)
        {
            //find zoom needed for the same size
            float fitzoomwidth = (float)BaseGame.GameWindowWidth / width;
            float fitzoomheigth = (float)BaseGame.GameWindowHeight / height;

            float usezoom;
            Vector2 centerpos;
            // Zoom moves by at most one step per call, so this has to be called every frame until
            // it settles.
            if (usechangeperframesettings.Value && !jumpto) {
                if (fitzoomwidth > fitzoomheigth) {
                    usezoom = fitzoomheigth;
                    centerpos = new Vector2(minx + (BaseGame.GameWindowWidth / Zoom) / 2, miny + height / 2);
                }
                else {
                    usezoom = fitzoomwidth;
                    centerpos = new Vector2(minx + width / 2, miny + (BaseGame.GameWindowHeight / Zoom) / 2);
                }
                // Snap once within one step so the zoom does not swing past the target.
                if (Math.Abs(Zoom - usezoom) < maxzoomchangeperframe.Value) {
                    Zoom = usezoom;
                }
                else if (Zoom < usezoom) {
                    Zoom = Zoom + maxzoomchangeperframe.Value;
                }
                else {
                    Zoom = Zoom - maxzoomchangeperframe.Value;
                }
                // Snap once the midpoint is within one step of the target.
                if (Vector2.Distance(centerpos, MidPoint) < maxposchangeperframe.Value) {
                    MidPoint = centerpos;
                }
                else {
                    Vector2 movevect = centerpos - MidPoint;
                    Vector2 movestepvect = VectorMath.GetVectorForAngleInDegreesAndLength(maxposchangeperframe.Value, VectorMath.GetAngleForVectorInDegrees(movevect, false));
                    MidPoint = MidPoint + movestepvect;
                }
            }
            else {
                // Zoom is set first because the midpoint below is computed from the new Zoom.
                if (fitzoomwidth > fitzoomheigth)
                {
                    Zoom = fitzoomheigth;
                    MidPoint = new Vector2(minx + (BaseGame.GameWindowWidth / Zoom) / 2, miny + height / 2);
                }
                else
                {
                    Zoom = fitzoomwidth;
                    MidPoint = new Vector2(minx + width / 2, miny + (BaseGame.GameWindowHeight / Zoom) / 2);
                }
            }
        }

        /// <summary>
        /// Unlike Reset, this also recentres the midpoint on the window.
        /// </summary>
        internal void ResetToScreenSize()
        {
            Zoom = 1;
            MidPoint = new Vector2(BaseGame.GameWindowWidth * .5f, BaseGame.GameWindowHeight * .5f);
            System.Diagnostics.Trace.WriteLine("Reset Mid point is " + MidPoint);
            Rotation = 0;
        }

        /// <summary>
        /// Keeps the current midpoint.
        /// </summary>
        internal void Reset()
        {
            Zoom = 1;
            Rotation = 0;
        }
    }
}
