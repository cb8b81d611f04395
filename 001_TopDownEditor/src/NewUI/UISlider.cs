/*
 * Builds a labelled integer slider. The outer element puts a UILabel on the left and a private
 * track element on the right, and turns left and right navigation into one-step changes. The inner
 * element holds the value, clamped to 0..maxValue, and reports each assignment to the given
 * callback. It also lets the mouse drag the value along a track and eases a handle and a fill beam
 * toward the value's position on every Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI
{
    class UISlider : UIElementBase
    {
        private const string SpriteGroup = "UI/Slider";

        UISlider.ActualSlider slider;

        public UISlider(UIElementBase parent, string label, int maxValue, int defaultValue, Action<int> setAction, Point offset, int width, int sliderWidth = 64)
            : base(parent, new Rectangle(offset.X, offset.Y, width, 16), true) {

            UILabel labelElement = new UILabel(this, label);
            slider = new ActualSlider(this, Point.Zero, maxValue, defaultValue, setAction, sliderWidth, labelElement).Align(Aligns.MidRight) as ActualSlider;

            // Left and right navigation change the value by one instead of moving the selection.
            BlockScrolling(Directions.Left, slider.Decrease);
            BlockScrolling(Directions.Right, slider.Increase);
        }

        protected override void Update() {
            base.Update();
        }

        private class ActualSlider : UIElementBase
        {
            public int Value {
                get {
                    return this.value;
                }
                // Clamps to 0..maxValue and calls setAction on every assignment, even when the
                // value does not change.
                set {
                    this.value = MathHelper.Clamp(value, 0, this.maxValue);
                    this.setAction?.Invoke(this.value);
                }
            }

            public float ValueLerp {
                get {
                    return this.Value / (float)this.maxValue;
                }
            }

            private UISprite bar;
            private UISprite beam;
            private UILabel label;
            private UIFeature_Pressable pressableClick;
            private UIElementBase pressableRect;
            private UIElementBase sizeRect;
            private Action<int> setAction;

            private SoundEffectInstance clickSound;
            private int maxValue;
            private bool mouseDown;
            private float position;
            private float targetPosition;
            private int value;

            public void Increase() {
                int prevValue = this.value;
                this.Value++;

                if (this.Value != prevValue) {
                    this.Tick();
                }
            }

            public void Decrease() {
                int prevValue = this.value;
                this.Value--;

                if (this.Value != prevValue) {
                    this.Tick();
                }
            }

            private void Tick() {
                // The third argument runs from 0 at the minimum to 0.5 at maxValue; the instance
                // is kept so Update can stop it before the next tick.
                this.clickSound = SoundManager.Play("UI_Slider_Tick", 1.0f, this.value / (float)this.maxValue / 2.0f, 0, SoundManager.Types.UI);
            }

            public ActualSlider(UIElementBase parent, Point offset, int maxValue, int defaultValue, Action<int> setAction, int sliderWidth, UILabel label)
                : base(parent, new Rectangle(offset.X, offset.Y, sliderWidth, 16)) {

                this.maxValue = maxValue;
                this.setAction = setAction;
                this.label = label;
                // Set on the field rather than through Value, so setAction is not called for the
                // default.
                this.value = defaultValue;

                new ThreeSlice(this, SpriteGroup, "back", Point.Zero, sliderWidth);
                this.bar = new UISprite(this, SpriteGroup, "bar");
                this.beam = new UISprite(this, SpriteGroup, "beam");

                // sizeRect is the track used to map positions to values and is 10 pixels narrower
                // than the slider; pressableRect is the clickable area.
                this.sizeRect = new UIEmpty(this, new Rectangle(3, 0, this.Offset.Width - 10, this.Offset.Height));
                this.pressableRect = new UIEmpty(this, new Rectangle(3, 0, this.Offset.Width, this.Offset.Height));
                this.pressableClick = this.AddFeature(new UIFeature_Pressable(this.pressableRect)) as UIFeature_Pressable;

                // Snaps so the handle starts at the default value instead of easing in from 0.
                this.SetTarget(true);
            }

            private void SetTarget(bool andSnapTo) {
                int max = this.sizeRect.Offset.Width;
                this.targetPosition = (int)(this.ValueLerp * max);

                if (andSnapTo) {
                    this.position = this.targetPosition;
                }
            }

            protected override void Update() {
                int prevValue = this.Value;

                // A drag starts only when a press lands on the slider, then continues while the
                // left button stays down, even if the mouse leaves it.
                if (!this.mouseDown && this.pressableClick.DownThisFrame) {
                    this.mouseDown = true;
                    SoundManager.Play("UI-ButtonDown");
                }
                if (!BaseGame.mouseInput.mouseLeftPressed) {
                    this.mouseDown = false;
                }

                if (this.mouseDown) {
                    // With a 54-pixel track (64-wide slider) and maxValue 10, mouse x 27 gives
                    // round(5) = 5; positions past either end are clamped by the setter.
                    this.Value = (int)Math.Round(this.sizeRect.MousePositionInside.X / (float)this.sizeRect.Offset.Width * this.maxValue);
                }

                if (this.Value != prevValue) {
                    // Stopping the previous tick means only one tick plays at a time while
                    // dragging.
                    this.clickSound?.Stop();
                    this.Tick();
                }

                this.SetTarget(false);

                // Moves half the remaining gap each frame and snaps within 1 pixel: from 0 toward
                // 20 it goes 10, 15, 17.5, 18.75, 19.375, then 20.
                this.position += (this.targetPosition - this.position) / 2.0f;
                if (Math.Abs(this.targetPosition - this.position) < 1) {
                    this.position = this.targetPosition;
                }

                this.bar.Offset.Y = 2;
                // The handle is offset by 3 to match the track's left edge; the beam's horizontal
                // scale grows by a quarter for each pixel of position.
                this.bar.Offset.X = 3 + (int)this.position;

                this.beam.Offset.Y = 5;
                this.beam.Offset.X = 4;
                this.beam.SpriteScale = new Vector2(this.position * 0.25f, 1.0f);

                switch (this.pressableClick.State) {
                    case UIFeature_Pressable.States.HoveredThisFrame:
                        this.label.OverrideInnerColor = Color.Yellow;
                        break;
                    default:
                        this.label.OverrideInnerColor = null;
                        break;
                }

                // Without the mouse, selecting the slider or its parent also highlights the label,
                // but only while the pressable state is Clear.
                if (!this.Manager.UsingMouse && this.IsSelfOrParentSelected && this.pressableClick.State == UIFeature_Pressable.States.Clear) {
                    this.label.OverrideInnerColor = Color.Yellow;
                }
            }
        }
    }
}
