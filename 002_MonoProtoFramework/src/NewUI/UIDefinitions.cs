namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// The enums the whole UI shares. Elements, features and the manager all derive from this, so
    /// the names read the same everywhere (UIElementBase.Aligns, UIRoot.Corners,
    /// UIFeature_Pressable.MouseClicks, UIManagerBase.Actions are each one type). Names the callers
    /// spell in several ways are aliases of one value.
    /// </summary>
    public abstract class UIDefinitions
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

        /// <summary>Where a root stacks its corner control hints.</summary>
        public enum Corners
        {
            TopLeft, TopRight, BottomLeft, BottomRight, BottomCenter,
            TL = TopLeft, UpperRight = TopRight, Bottom_Left = BottomLeft, Lower_Left = BottomLeft,
            Bottom_Right = BottomRight, LowerRight = BottomRight, Confirm = BottomRight,
            bottom_centre = BottomCenter, CentreBottom = BottomCenter, CentralBottom = BottomCenter, BottomMiddle = BottomCenter,
            BottomCentral = BottomCenter,
        }

        /// <summary>The sounds a root plays when it opens and closes. Cast 0 is the default set.</summary>
        public enum SoundSets
        {
            Default, None, Generic, ShopIn, Zoom, Select, Open, Minimap, Message, Larder, ForwardReturn, Box, Bookkeeper,
            Back,
            Normal = Default, Standard = Default, DEFAULT = Default, DefaultSounds = Default,
        }

        /// <summary>What a click outside the root's elements does.</summary>
        public enum ClickOutsideActions
        {
            /// <summary>Nothing; the click goes on to the game.</summary>
            Ignore,
            /// <summary>Asks the root to close.</summary>
            Close,
            /// <summary>Asks every root to close.</summary>
            CloseAll,
            /// <summary>Swallows the click and keeps the root open.</summary>
            Block,

            None = Ignore, Nothing = Ignore, DoNothing = Ignore, Forget = Ignore, Empty = Ignore, KeepOpen = Block,
            CloseRoot = Close, CLOSE = Close, requestCloseRoot = Close, RequestClose = Close, RequestExit = Close,
            CloseAfter = Close, Cancel = Close, CancelRoot = Close, OpenClose = Close, JustClose = Close,
            JustCloseNoEvent = Close, CloseIfHasControl = Close, CloseRootNegative = Close, Hide = Close, Deselect = Close,
            CloseAllRoots = CloseAll, CollapseManager = CloseAll,
            BlockAndKeepFocus = Block, KeepInside = Block, StopProcessing = Block, OnePress = Block, FlashScroll = Block,
            FlashAndDrop = Block, ExternalFlash = Block, DeactivateChildAttributesOnly = Block, CallForceable = Block,
            ClockOutsideActionFunction = Block,
        }

        /// <summary>Which mouse button presses a pressable; Left acts on release, LeftDown on press.</summary>
        public enum MouseClicks
        {
            Left, Right, None, LeftDown, Any,
            Left_Click = Left, LeftClick = Left, LeftMouse = Left, LMB = Left, LeftMouseClick = Left, LeftButton = Left,
            LEFT = Left, Release = Left, UP = Left,
        }

        /// <summary>When a pressable listens for its action and for the mouse.</summary>
        public enum ActiveModes
        {
            /// <summary>When its element is selected (the action) or under the mouse (a click).</summary>
            Select,
            /// <summary>While its root is the current root, wherever the cursor is.</summary>
            RootActive,
            /// <summary>Whenever its element is visible, even under another root.</summary>
            Visible,
            /// <summary>Each press flips it on and off.</summary>
            Toggle,
            /// <summary>Only the mouse over the element (a click); the action is not listened for.</summary>
            Collision,

            Mouse_LeftButton_Normal = Select, Default = Select, Active = Select, OnPress = Select, WhenMouseOver = Select,
            Hoovered = Select, LocalFocus = Select, Click = Select, Pressed = Select, Once = Select, Both = Select,
            MouseOverRoot = Select, Keyboard = Select, None = Select,
            AnyRoot = RootActive, Open = RootActive, Always = RootActive, Showing = Visible,
            MouseStateOnly = Collision,
        }

        /// <summary>
        /// The abstract controls the UI asks for. The game registers which of its own bindings
        /// stands behind each (UIManagerBase.RegisterGameSpecificMapping).
        /// </summary>
        public enum Actions
        {
            None, Start, Interact1, Interact2, Up, Down, Left, Right, Back, Crouch, Backpack, Map, Inventory, Journal, Skills,

            Select = Interact1, Accept = Interact1, Confirm = Interact1, Validate = Interact1, Primary = Interact1,
            Action1 = Interact1, Activate = Interact1, Activate1 = Interact1, Interact = Interact1, Yes = Interact1,
            ButtonOk = Interact1, MenuAccept = Interact1, DecisionPositive = Interact1, Continue = Interact1, A = Interact1,
            Press = Interact1, Action = Interact1, SELECT = Interact1, Space = Interact1, Attack = Interact1,
            LeftClick = Interact1, ClickLeft = Interact1, LeftMouse = Interact1, LeftMouseButton = Interact1,
            Action2 = Interact2, Secondary = Interact2, Alt1 = Interact2, MenuSecondary = Interact2, MenuMark = Interact2,
            View = Interact2, CustomButton = Interact2, DecisionMisc = Interact2, X = Interact2, UIAltAction = Interact2,
            Cancel = Back, Close = Back, Closing = Back, Exit = Back, Escape = Back, MenuCancel = Back, MenuBack = Back,
            MenuDecline = Back, Decline = Back, DecisionNegative = Back, BButton = Back, BackButton = Back, B = Back,
            CancelCommittedAction = Back, RedButton = Back, RightClick = Back, RightMouseButton = Back, MenuButton = Back,
            Y = Crouch, Yy = Crouch, Ya = Crouch, Yb = Crouch, Ypple = Crouch, YButton = Crouch, Action3 = Crouch,
            Tertiary = Crouch, Alt2 = Crouch, Jump = Crouch,
            Pause = Start, Menu = Start, menu = Start, MenuSwitch = Start, Help = Start, ToggleUI = Start,
            left = Left, MenuLeft = Left, UIPrev = Left, UIPrevGroup = Left, LeftTrigger = Left,
            MenuRight = Right, ButtonRight = Right, UINext = Right, UINextGroup = Right,
            ButtonUp = Up, World = Map, Business = Journal,
            MenuMove = None, ButtonMove1 = None, MouseMove = None, Hover = None, Input0 = None, WalkTowards = None,
            LeftThumbStickButton = Backpack, RightThumbStickButton = Skills,
            UI_Accept = Interact1, select = Interact1, menu_accept = Interact1, left_click = Interact1, NewPress = Interact1,
            World_Use = Interact1, ALeft = Interact1, ARight = Interact1, UI_USE_LEFT = Interact1, UI_Gamepad0 = Interact1,
            menu_accept_alt = Interact2, UI_ViewFile = Interact2, Special1 = Interact2, ToggleNPCFriendship = Interact2,
            menu_accept_third = Crouch,
            UI_Cancel = Back, cancel = Back, Menu_Cancel = Back, menu_cancel = Back, UI_Back = Back, UI_Exit = Back,
            ClickOutside = Back, Cancel_R3 = Back,
            UI_SHOULDERLEFT = Left, LTShoulder = Left, LTFakeTrigger = Left, UI_NAV_TAB_LEFT = Left, rotateLeft = Left,
            UI_NAV_SECONDARY_TAB_UP = Left,
            UI_SHOULDERRIGHT = Right, RTShoulder = Right, RTFakeTrigger = Right, UI_NAV_TAB_RIGHT = Right, rotateRight = Right,
            Menu_Right = Right, UI_NAV_SECONDARY_TAB_DOWN = Right, UI_UpDown = Up,
        }

        /// <summary>The same actions under the names some screens use for them.</summary>
        public static class ManagerActions
        {
            public const Actions Press = Actions.Interact1;
            public const Actions MenuButton = Actions.Back;
        }
    }
}
