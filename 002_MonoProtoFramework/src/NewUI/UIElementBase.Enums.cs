namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// The enums of elements. They are declared here rather than in UIDefinitions so that
    /// "using static UIElementBase" brings them in. Names spelt in several ways are aliases.
    /// </summary>
    public partial class UIElementBase
    {
        /// <summary>
        /// Where an element sits inside its parent. The first nine are read by number, top row to
        /// bottom row, left to right.
        /// </summary>
        public enum Aligns
        {
            TopLeft, TopCenter, TopRight,
            MiddleLeft, Center, MiddleRight,
            BottomLeft, BottomCenter, BottomRight,
            /// <summary>Centres horizontally only; the vertical alignment is kept.</summary>
            CenterHorizontal,
            /// <summary>Centres vertically only; the horizontal alignment is kept.</summary>
            CenterVertical,

            Top_Left = TopLeft, TOP_LEFT = TopLeft,
            Top = TopCenter, top = TopCenter, TOP = TopCenter, TopMiddle = TopCenter, Top_Center = TopCenter, TopMid = TopCenter,
            MiddleTop = TopCenter, center_top = TopCenter, top_center = TopCenter, TOP_CENTER = TopCenter, TopOf = TopCenter,
            AlignTop = TopCenter, Top_HorizontalCenter = TopCenter,
            Top_Right = TopRight, TOP_RIGHT = TopRight,
            Left = MiddleLeft, left = MiddleLeft, MidLeft = MiddleLeft, CenterLeft = MiddleLeft, CENTER_LEFT = MiddleLeft,
            CentreLeft = MiddleLeft, LeftCenter = MiddleLeft,
            Middle = Center, Centre = Center, center = Center, CENTER = Center, MiddleCenter = Center, MidCenter = Center,
            Center_Middle = Center, Center_Center = Center, Middle_Center = Center, MiddleMiddle = Center, AlignCenter = Center,
            Full = Center, Screen = Center, CenterScreen = Center, Completion = Center,
            Right = MiddleRight, right = MiddleRight, MidRight = MiddleRight, CenterRight = MiddleRight, CENTER_RIGHT = MiddleRight,
            center_right = MiddleRight,
            Bottom_Left = BottomLeft, BOTTOM_LEFT = BottomLeft,
            Bottom = BottomCenter, bottom = BottomCenter, BOTTOM = BottomCenter, Bot = BottomCenter, BottomMiddle = BottomCenter,
            BottomCentre = BottomCenter, center_bottom = BottomCenter, center_bottomSafe = BottomCenter, BottomOf = BottomCenter,
            Bottom_Right = BottomRight,
            HorizontalCenter = CenterHorizontal, CenterHorz = CenterHorizontal, CenterH = CenterHorizontal, X = CenterHorizontal,
        }

        public enum HAligns
        {
            Left, Middle, Right,
            Center = Middle, Centre = Middle, center = Middle, LEFT = Left,
        }

        public enum VAligns
        {
            Top, Middle, Bottom,
            Center = Middle, Centre = Middle, TOP = Top,
        }

        /// <summary>
        /// None is a working element. Visuals draws it dimmed and takes no input; the other
        /// disabled values take no input either, and Hidden values also stop it drawing.
        /// </summary>
        public enum DisabledValues
        {
            None,
            /// <summary>Dimmed, no input.</summary>
            Visuals,
            /// <summary>Drawn normally, no input.</summary>
            Input,
            /// <summary>Dimmed, no activation, but the cursor can still land on it.</summary>
            DisabledButHighlightable,
            /// <summary>Not drawn and no input.</summary>
            Hidden,

            Enabled = None, Normal = None, False = None, Idle = None, Active = None, Undisabled = None, Not = None,
            Displayed = None, Rendered = None, Clickable = None, AllowActivation = None, Goto = None,
            Disabled = Visuals, True = Visuals, All = Visuals, ParentDisabled = Visuals, Full = Visuals, DisableAll = Visuals,
            Grayscale = Visuals, SilentAndDimmed = Visuals, DisabledPermanent = Visuals, DisabledNoFade = Input,
            VisualsAndLocked = Visuals, Locked = Visuals, Malfunctioning = Visuals, CantAfford = Visuals, Illegal = Visuals,
            OnDisallowed = Visuals, Blocked = Visuals, Blocking = Visuals, PinDisabled = Visuals, Empty = Visuals,
            NoInput = Input, DisabledNoInput = Input, OnlyInteractions = Input, Selection = Input, RootRelatedControl = Input,
            BackgroundAndContents = Visuals, BackgroundOnly = Visuals, NoText = Visuals,
            NoRender = Hidden, CompleteHide = Hidden, DisabledHidden = Hidden, HiddenNoInput = Hidden, HideOnly = Hidden,
            HideButtonOnly = Hidden,
        }

        /// <summary>
        /// How AnimateIn brings an element to its place and AnimateOut takes it away. Casts by
        /// number read Fade 0, Slide 1, Pop 2, PopOutDown 3, PopOutUp 4, Drop 5, FallDown 6,
        /// BlowInLeft 7, Scale 8.
        /// </summary>
        public enum AnimationTypes
        {
            /// <summary>Alpha only.</summary>
            Fade,
            /// <summary>Slides in sideways from the right (amount below zero: from the left).</summary>
            Slide,
            /// <summary>Grows from nothing with an overshoot.</summary>
            Pop,
            /// <summary>Grows from nothing while moving down into place.</summary>
            PopOutDown,
            /// <summary>Grows from nothing while moving up into place.</summary>
            PopOutUp,
            /// <summary>Falls in from above with a bounce.</summary>
            Drop,
            /// <summary>Falls in from above, eased.</summary>
            FallDown,
            /// <summary>Blows in from the left.</summary>
            BlowInLeft,
            /// <summary>Grows from nothing, eased.</summary>
            Scale,
            /// <summary>Moves along X by amount × 16 pixels.</summary>
            MoveX,
            /// <summary>Moves along Y by amount × 16 pixels.</summary>
            MoveY,
            /// <summary>Rises from below with a bounce.</summary>
            ReboundBelow,
            /// <summary>Stretches along X only.</summary>
            ZoomX,
            /// <summary>Stretches along Y only.</summary>
            ZoomY,
            None,

            Default = Fade, FadeIn = Fade, Opacity = Fade, FadeBlend = Fade, XFade = Fade, CrossFade = Fade,
            FadeOnlyAlternate = Fade, Smear = Fade, Make = Fade, Float = Fade, Deviate = Fade, ExtraInput = Fade, Bob = Fade,
            SlideFromRight = Slide, FromRight = Slide, SlideRight = Slide, RIGHT = Slide, RightJuggle = Slide, Translate = Slide,
            SlideSmallBounceIn = Slide, Inertia = Slide, MoveLocalLinear = Slide, MoveLocalEased = Slide, Move = Slide,
            Scroll = Slide, SlideOffscreenLeft = BlowInLeft, ToLeft = BlowInLeft, BlowIn = BlowInLeft, ThrowLeftEaseOut = BlowInLeft,
            FlyBack = BlowInLeft, ExpandFromLeft = BlowInLeft,
            Big = Pop, Bubble = Pop, Bounce = Pop, ZoomBounce = Pop, FastSpring = Pop, SpinInFastScaleUpLockScale = Pop,
            SpinIn = Pop, Spin = Pop, EaseInXRotating = Pop, Both = Pop, Grow = Scale, Zoom = Scale, Scale2D = Scale,
            Resize = Scale, FadeScale = Scale, FadeInZoomOut = Scale, MechNoZoom = Scale,
            Fall = Drop, WaveFall = Drop, MoveDown = FallDown, SlideDown = FallDown, FadeSlideDown = FallDown,
            FromTopSlow = FallDown, FadeAndSlideInFromUp = FallDown, OffsetDown = FallDown, ThrowUpEaseIn = FallDown,
            Rise = ReboundBelow, UP = ReboundBelow, FromBottom = ReboundBelow, FadeSlideUp = ReboundBelow, Incline = ReboundBelow,
            BounceSideVertical = ReboundBelow, FromY = MoveY, MotionY = MoveY,
            stretch_out = ZoomX, stretch_topleft = ZoomX, ZoomWidth = ZoomX, SquishyX = ZoomX, ScaleXFirstHalf = ZoomX,
            Fold = ZoomY,
        }

        public enum Directions
        {
            Up, Down, Left, Right, Vertical, Horizontal,
            UP = Up, North = Up, DOWN = Down, South = Down, LEFT = Left, West = Left, RIGHT = Right, East = Right,
        }

        /// <summary>
        /// Answer of ReadyToCloseB: Ready lets the root close now, NotReady holds it open this
        /// frame and asks again, CannotClose refuses the request.
        /// </summary>
        public enum CloseStates
        {
            Ready, NotReady, CannotClose,
            Closed = Ready, ReadyToClose = Ready, OK = Ready, Normal = Ready, CanClose = Ready, can_close = Ready,
            Closeable = Ready, CloseNow = Ready, Close = Ready, Clear = Ready, ClosedFirst = Ready, ClosingOverAll = Ready,
            Wait = NotReady, Delayed = NotReady, Closing = NotReady, Busy = NotReady, CloseAnimation = NotReady,
            NotClosingOver = NotReady, PauseAndWaitUntilFreeOrShutDown = NotReady,
            Nope = CannotClose, Blocked = CannotClose, cant_close = CannotClose, Deny = CannotClose, Error = CannotClose,
            ManualHandlingCancelClose = CannotClose,
        }

        /// <summary>How Shake moves an element: X and Y shake one axis, Random both, Up only upward.</summary>
        public enum ShakeModes
        {
            Random, X, Y, Up,
            Normal = Random, Default = Random, Full = Random, Active = Random, AffectsMe = Random, Bounce = Random,
            Sideways = X, Horizontal = X, XOnly = X, WiggleX = X, LinearXSideToSide = X, Left = X, TwoDirection = X,
            PositiveNegative = X, Sin = X, Sine = X, Saw = X, Linear = X, Damped = X, Slow = X, Half = X, Manual = X,
            Vertical = Y, VERTICAL = Y, Down = Y, OneDirection = Y, IgorGoing = Y,
            UpOnly = Up, JUMP = Up, Remove = Random,
        }
    }
}
