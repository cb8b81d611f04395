using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;
using System;


namespace MonoProtoFramework.GUI
{
    /// <summary>
    /// Horizontal slider bound to a VariableBase. The knob's X position mirrors the variable's
    /// percent, and dragging the knob writes the percent back.
    /// </summary>
    public class GUIControlSlider : GUIControlBase
    {
        public delegate void EventHandler(object sender, EventArgs e);
        public event EventHandler Clicked;

        public Action ValueChanged;

        private bool centre;
        private bool mousemovingslider;
        private Rectangle mouseOverArea;
        private VariableBase variable;

        /// <summary>
        /// Static fields are initialised before any instance exists, so this picks up buttonrect's
        /// value even though buttonrect is declared further down.
        /// </summary>
        private Rectangle sourcerect = buttonrect;
        private Rectangle sliderpos = new Rectangle(0, 0, 4, 32);
        private int mousestartingposx = -1;
        private bool UseBorder;

        public int xoffset = 4;
        public int yoffset = 15;


        public static Rectangle sliderrect = new Rectangle(0, 64, 16, 64);
        public static Rectangle buttonrect = new Rectangle(64, 64, 448, 64);

        public static int RECOMMENDED_SLIDER_HEIGHT = 10;
        public static int RECOMMENDED_SLIDER_WIDTH = 250;

        public GUIControlSlider(Rectangle loc, int sliderheight, string text, VariableBase variable, bool UseBorder)
        {
            this.UseBorder = UseBorder;
            controlRect = loc;
            name = text;
            this.variable = variable;
            sliderpos.Height = sliderheight;

            // Centres the knob on the bar vertically. A knob 32 high on a bar 10 high gives
            // (32-10)/2 = 11, so the knob starts 11 px above the bar. Integer division drops odd
            // pixels.
            yoffset = (sliderheight - loc.Height) / 2;

            UpdateLocation(controlRect.X, controlRect.Y);
        }

        public void SetVariable(VariableBase variable)
        {
            this.variable = variable;
            updateSliderX();
        }

        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;

            // The hover area extends xoffset past each side and yoffset above and below, so it
            // still covers the knob at either end of its travel.
            mouseOverArea.X = x - xoffset;
            mouseOverArea.Y = y - yoffset;
            mouseOverArea.Width = controlRect.Width + 2*xoffset;
            mouseOverArea.Height = controlRect.Height + 2*yoffset;

            updateSliderX();

            sliderpos.Y = controlRect.Y - yoffset;

            if (UseBorder)
            {
                namelocation.X = controlRect.Center.X;
                namelocation.Y = controlRect.Center.Y;
            }
            else
            {
                namelocation.X = controlRect.X + controlRect.Width + 20;                
                namelocation.Y = controlRect.Y - yoffset;
            }

        }

        public override void UpdateLocationSize(int width, int height)
        {
            base.UpdateLocationSize(width, height);
            // The base resize runs first so the offset uses the new height. UpdateLocation then
            // rebuilds the hover area and knob from it.
            yoffset = (sliderpos.Height- controlRect.Height) / 2;
            UpdateLocation(controlRect.X, controlRect.Y);
        }

        public override int GetHeight()
        {
            return sliderpos.Height + 10;
        }


        public override void Update()
        {
            // The knob is re-read from the variable every frame, so changes made elsewhere show
            // up.
            updateSliderX();
            if (mouseOverArea.Intersects(BaseGame.mouseInput.MousePosition))
            {
                mouseover = true;
                if (BaseGame.mouseInput.mouseLeftClicked && active)
                {
                    if (Clicked != null)
                    {
                        Clicked(this, new EventArgs());
                    }
                }
            }
            else
            {
                mouseover = false;
            }


            // A fresh press over the control only starts the drag and returns, so the knob does
            // not jump on the first frame.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown(Buttons.A))
            {
                if (mouseover)
                {
                    mousestartingposx = BaseGame.mouseInput.MousePosition.X;
                    mousemovingslider = true;
                    return;
                }
            }

            if (mousemovingslider)
            {
                // The drag continues only while the left button is held this frame and last frame,
                // or gamepad A is down. Otherwise control falls through and the drag ends.
                if (BaseGame.mouseInput.mouseLeftPressed && BaseGame.mouseInput.mouseLeftPressedLastFrame || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    // mousestartingposx cancels out, so the knob's left edge sits xoffset to the
                    // left of the cursor.
                    sliderpos.X = mousestartingposx - xoffset + (BaseGame.mouseInput.MousePosition.X - mousestartingposx);
                    // Clamps the knob so the percent stays in 0..1. Example: a bar at X 100, width
                    // 250, xoffset 4 lets the knob range from 96 to 346. A cursor at 225 puts the
                    // knob at 221, giving (221-96)/250 = 0.5.
                    if (sliderpos.X < controlRect.X - xoffset)
                    {
                        sliderpos.X = controlRect.X - xoffset;
                    }
                    else if (sliderpos.X >  controlRect.X - xoffset + controlRect.Width)
                    {
                        sliderpos.X = controlRect.X - xoffset + controlRect.Width;
                    }
                    // controlRect.Width must be non-zero for this division.
                    double newXPercent = ((double)(sliderpos.X - (controlRect.X - xoffset))) / controlRect.Width;
                    variable.SetPercent(newXPercent);

                    if (ValueChanged != null)
                    {
                        ValueChanged();
                    }
                    return;
                }
            }

            mousemovingslider = false;
            // The step keys apply only while hovering and not dragging, because a drag returns
            // before reaching this point.
            if (mouseover)
            {
                if (BaseGame.WasKeyPressed(Keys.OemComma, false) || BaseGame.WasButtonPressed(Buttons.DPadLeft))
                {
                    variable.DecNormal();
                }
                if (BaseGame.WasKeyPressed(Keys.OemPeriod, false) || BaseGame.WasButtonPressed(Buttons.DPadRight))
                {
                    variable.IncNormal();
                }
            }
            
        }

        /// <summary>
        /// Inverse of the drag mapping: percent 0 puts the knob at controlRect.X - xoffset, percent
        /// 1 at that plus Width.
        /// </summary>
        private void updateSliderX()
        {
            sliderpos.X = controlRect.X - xoffset + (int)(variable.GetPercent() * controlRect.Width);
        }

        public override void Draw(BaseGame game, SpriteFont font = null)
        {
            if (UseBorder == false)
            {
                game.DrawColoredRectangle(mouseOverArea, mouseover ? Color.DarkGray : Color.Black);
            }

            Color borderColor = Color.Gray;
            if (active)
            {
                if (mouseover)
                {
                    borderColor = Color.Orange;
                }
                else
                {
                    borderColor = Color.DarkSlateGray;
                }
            }


            if (UseBorder)
            {
                UI_Border border = new UI_Border(controlRect, borderColor);
                border.Draw(game);
            }
            else
            {
                game.DrawColoredRectangle(controlRect, borderColor);
            }
            
            game.DrawColoredRectangle(sliderpos, mousemovingslider ? Color.White : Color.LightGray);

            if (font == null)
            {
                game.DrawString(variable.GetStringToDraw(), namelocation, Color.Black, centre);
            }
            else
            {
                game.DrawString(variable.GetStringToDraw(), namelocation, Color.Black, font);
            }            
        }
    }
}
