namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// The enums the elements, features and the manager share. Each derives from this, so the
    /// names read the same everywhere (UIRoot.Corners, UIFeature_Pressable.MouseClicks,
    /// UIManagerBase.Actions, and bare Actions inside an element are each one type). Names the
    /// callers spell in several ways are aliases of one value.
    /// </summary>
    public abstract class UIDefinitions
    {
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
