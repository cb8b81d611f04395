using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Makes an element pressable by an action (or a given key or pad button) and by the mouse.
    /// Clicked runs on a completed press (the mouse released over the element, or the action
    /// pressed), DownClicked when the press begins; the element's Activated runs with Clicked.
    /// State says whether it is idle, hovered (under the mouse or selected) or held down.
    /// </summary>
    public class UIFeature_Pressable : UIFeatureBase
    {
        public enum States
        {
            Idle, Hover, Pressed,
            None = Idle, Nothing = Idle, Normal = Idle, Default = Idle, Clear = Idle, Released = Idle,
            Hovered = Hover, Hovering = Hover, HoveredThisFrame = Hover, MouseOver = Hover, Over = Hover, Highlight = Hover,
            Selected = Hover, SelfOrChildSelected = Hover,
            Active = Pressed, ActiveClicked = Pressed, Activate = Pressed, BeingPressed = Pressed, Click = Pressed,
            Down = Pressed, HELD = Pressed, Held = Pressed, LeftDown = Pressed, MouseDown = Pressed, Press = Pressed,
            PressedInside = Pressed, Pushed = Pressed, StayPressed = Pressed, Downed = Pressed,
        }

        public Actions Action;
        public Buttons? specificButton;
        public Keys? specificKey;
        public MouseClicks MouseClick;
        public ActiveModes ActiveMode;
        /// <summary>Fires only after the action or button has been held for HoldFrames frames.</summary>
        public bool RequiresHold;
        public int HoldFrames = 30;
        /// <summary>A key press fires when it is released rather than when it goes down.</summary>
        public bool DelayFire;
        /// <summary>While held, fires again every this many frames (0: once).</summary>
        public int HeldFrequency;
        /// <summary>A set other than Default or None plays the accept sound on a click.</summary>
        public SoundSets SoundSet;
        /// <summary>The mouse moving onto the element selects it.</summary>
        public bool AutoSelectOnMove;

        public Action Clicked;
        public Action DownClicked;
        public Action StateChanged;
        /// <summary>Runs when a mouse press on the element begins (e.g. to start dragging it).</summary>
        public Action BeginDrag;

        public States State { get; private set; }
        public States PreviousState { get; private set; }
        public bool ClickedThisFrame { get; private set; }
        public bool DownThisFrame { get; private set; }
        public bool Pressed { get { return State == States.Pressed; } }
        /// <summary>For Toggle mode: whether it is toggled on.</summary>
        public bool Toggled { get; private set; }

        bool keyHeld, mouseHeld, holdFired, overridePress;
        int heldFrames;

        public UIFeature_Pressable(UIElementBase element, Actions action = Actions.None, Buttons? button = null, MouseClicks mouseClick = MouseClicks.Left, ActiveModes activeMode = ActiveModes.Select, bool requiresHold = false, Action clicked = null, bool delayFire = false, Action down = null)
            : base(element)
        {
            Action = action;
            specificButton = button;
            MouseClick = mouseClick;
            ActiveMode = activeMode;
            RequiresHold = requiresHold;
            Clicked = clicked;
            DelayFire = delayFire;
            DownClicked = down;
        }

        public UIFeature_Pressable(UIElementBase element, Keys key, MouseClicks mouseClick = MouseClicks.Left, ActiveModes activeMode = ActiveModes.RootActive, Action clicked = null)
            : this(element, Actions.None, null, mouseClick, activeMode, false, clicked)
        {
            specificKey = key;
        }

        /// <summary>
        /// Holds it down from code for this frame, as if its action were held: it fires on the
        /// first frame, then every HeldFrequency frames while called each frame.
        /// </summary>
        public void OverridePress() { overridePress = true; }

        /// <summary>Runs the click as if it were pressed.</summary>
        public void InvokeClicked()
        {
            ClickedThisFrame = true;
            if (ActiveMode == ActiveModes.Toggle) Toggled = !Toggled;
            PlaySound();
            Clicked?.Invoke();
            Element.Activate();
        }

        void PlaySound()
        {
            if (SoundSet != SoundSets.Default && SoundSet != SoundSets.None && Element.Manager != null)
                Element.Manager.PlaySound("UI_Accept");
        }

        void SetState(States state)
        {
            PreviousState = State;
            if (state == State) return;
            State = state;
            StateChanged?.Invoke();
        }

        bool Listening
        {
            get
            {
                UIRoot root = Element.Root;
                if (root == null) return false;
                switch (ActiveMode)
                {
                    case ActiveModes.Visible: return true;
                    case ActiveModes.Collision: return false;
                    case ActiveModes.RootActive: return root.IsCurrentRootOrOverlay;
                    default:
                        if (!root.IsCurrentRootOrOverlay) return false;
                        return !Element.Selectable || Element.IsSelfOrParentSelected;
                }
            }
        }

        bool KeyJustDown(UIManagerBase m)
        {
            if (specificKey.HasValue && BaseGame.IsKeyJustDown(specificKey.Value)) return true;
            if (specificButton.HasValue && BaseGame.IsButtonJustDown(specificButton.Value)) return true;
            return Action != Actions.None && m.ActionJustDown(Action);
        }

        bool KeyDown(UIManagerBase m)
        {
            if (specificKey.HasValue && Keyboard.GetState().IsKeyDown(specificKey.Value)) return true;
            if (specificButton.HasValue && BaseGame.currentGamePadState.IsButtonDown(specificButton.Value)) return true;
            return Action != Actions.None && m.ActionDown(Action);
        }

        bool MouseJustDown
        {
            get
            {
                MouseInput mouse = BaseGame.mouseInput;
                if (mouse == null) return false;
                switch (MouseClick)
                {
                    case MouseClicks.None: return false;
                    case MouseClicks.Right: return mouse.MouseRightButtonJustPressed;
                    case MouseClicks.Any: return mouse.MouseLeftButtonJustPressed || mouse.MouseRightButtonJustPressed;
                    default: return mouse.MouseLeftButtonJustPressed;
                }
            }
        }

        bool MouseIsDown
        {
            get
            {
                MouseInput mouse = BaseGame.mouseInput;
                if (mouse == null) return false;
                switch (MouseClick)
                {
                    case MouseClicks.Right: return mouse.mouseRightPressed;
                    case MouseClicks.Any: return mouse.mouseLeftPressed || mouse.mouseRightPressed;
                    default: return mouse.mouseLeftPressed;
                }
            }
        }

        protected override void EnabledUpdate(bool awaitClose)
        {
            ClickedThisFrame = false;
            DownThisFrame = false;
            UIManagerBase m = Element.Manager;
            if (m == null || awaitClose || Element.IsDestroyed || !Element.OwnVisibleProperty || BlocksInput(Element))
            {
                keyHeld = mouseHeld = false;
                SetState(States.Idle);
                return;
            }

            bool mouseOver = MouseClick != MouseClicks.None && Element.MouseOver(ActiveMode == ActiveModes.Visible);
            if (AutoSelectOnMove && m.MouseMoved && Element.MouseOver() && Element.Root != null) Element.Root.SelectElement(Element);

            // Mouse: press over the element, fire on release over it (LeftDown fires on press).
            if (mouseOver && MouseJustDown)
            {
                mouseHeld = true;
                DownThisFrame = true;
                DownClicked?.Invoke();
                BeginDrag?.Invoke();
                if (MouseClick == MouseClicks.LeftDown) { mouseHeld = false; InvokeClicked(); }
            }
            if (mouseHeld && !MouseIsDown)
            {
                mouseHeld = false;
                if (mouseOver) InvokeClicked();
            }

            // Action, key or button (or a press from code).
            bool forced = overridePress;
            overridePress = false;
            if (ActiveMode != ActiveModes.Collision && (Listening || forced))
            {
                if (KeyJustDown(m) || (forced && !keyHeld))
                {
                    keyHeld = true;
                    heldFrames = 0;
                    holdFired = false;
                    DownThisFrame = true;
                    DownClicked?.Invoke();
                    if (!DelayFire && !RequiresHold) InvokeClicked();
                }
                else if (keyHeld)
                {
                    if (KeyDown(m) || forced)
                    {
                        heldFrames++;
                        if (RequiresHold && !holdFired && heldFrames >= HoldFrames) { holdFired = true; InvokeClicked(); }
                        else if (HeldFrequency > 0 && !RequiresHold && heldFrames % HeldFrequency == 0) InvokeClicked();
                    }
                    else
                    {
                        keyHeld = false;
                        if (DelayFire && !RequiresHold) InvokeClicked();
                    }
                }
            }
            else
            {
                keyHeld = false;
            }

            bool hover = (mouseOver && m.UsingMouse) || Element.IsSelfSelected;
            SetState(keyHeld || (mouseHeld && mouseOver) ? States.Pressed : hover ? States.Hover : States.Idle);
        }

        static bool BlocksInput(UIElementBase element)
        {
            for (UIElementBase e = element; e != null; e = e.Parent)
                if (e.Disabled != UIElementBase.DisabledValues.None) return true;
            return false;
        }

        protected override void DisabledUpdate()
        {
            ClickedThisFrame = false;
            DownThisFrame = false;
            keyHeld = mouseHeld = false;
            SetState(States.Idle);
        }
    }
}
