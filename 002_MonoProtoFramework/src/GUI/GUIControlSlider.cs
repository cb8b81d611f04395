/*
 * A horizontal slider bound to a VariableBase. On each update it places the knob from the
 * variable's percent; a mouse or gamepad-A drag writes a new percent back, and comma/period or the
 * d-pad step the value while the pointer is over it. mousemovingslider holds the drag state from
 * the press until the button is released, and it is also what IsFocused reports. ValueChanged is
 * raised after every drag frame and every step. Draw shows the bar as a border, a sprite or a
 * plain rectangle, then the knob and the variable's text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;
using System;


namespace MonoProtoFramework.GUI
{
    public class GUIControlSlider : GUIControlBase
    {
        public delegate void EventHandler(object sender, EventArgs e);
        public event EventHandler Clicked;

        public Action ValueChanged;

        private bool centre;
        private bool mousemovingslider;
        private Rectangle mouseOverArea;
        private VariableBase variable;

        private Rectangle sourcerect = buttonrect;
        private Rectangle sliderpos = new Rectangle(0, 0, 4, 32);
        /// <summary>
        /// Pointer x at the start of a drag; -1 until the first drag.
        /// </summary>
        private int mousestartingposx = -1;
        private bool UseBorder;

        /// <summary>
        /// Widens the hover area by this much on each side and moves the knob left by the same
        /// amount.
        /// </summary>
        public int xoffset = 4;
        /// <summary>
        /// Set by the constructor and by UpdateLocationSize from the knob and bar heights.
        /// </summary>
        public int yoffset = 15;

        /// <summary>
        /// The track the knob runs along, when given a width; otherwise the whole control.
        /// </summary>
        public Rectangle SliderArea;
        private Rectangle Track { get { return SliderArea.Width > 0 ? SliderArea : controlRect; } }

        /// <summary>
        /// A sprite drawn as the bar in place of the plain rectangle; -1 for none.
        /// </summary>
        private int sprite = -1;
        private bool expanded;


        public static Rectangle sliderrect = new Rectangle(0, 64, 16, 64);
        public static Rectangle buttonrect = new Rectangle(64, 64, 448, 64);

        public static int RECOMMENDED_SLIDER_HEIGHT = 10;
        public static int RECOMMENDED_SLIDER_WIDTH = 250;

        public GUIControlSlider(Rectangle loc, int sliderheight, string text, VariableBase variable, bool UseBorder = false)
        {
            this.UseBorder = UseBorder;
            controlRect = loc;
            name = text;
            this.variable = variable;
            sliderpos.Height = sliderheight;

            // A 32-pixel knob on a 10-pixel bar gives (32-10)/2 = 11, so the knob reaches 11
            // pixels above and below the bar. Integer division drops the half pixel from an odd
            // difference.
            yoffset = (sliderheight - loc.Height) / 2;

            // Needs variable to be set first, because updateSliderX reads its percent.
            UpdateLocation(controlRect.X, controlRect.Y);
        }

        /// <summary>
        /// A slider whose value text is centred when the alignment is a centred one, and which
        /// hands the variable's new value to valueChanged whenever ValueChanged is raised.
        /// </summary>
        public GUIControlSlider(Rectangle loc, int sliderheight, string text, IntVariable variable, bool UseBorder, TextAlignment alignment, Action<int> valueChanged) : this(loc, sliderheight, text, variable, UseBorder)
        {
            // True for alignment values whose remainder after division by 3 is 1, for example 1, 4
            // or 7; only the font-less DrawString call uses it.
            centre = (int)alignment % 3 == 1;
            if (valueChanged != null)
            {
                // The lambda reads this.variable when it is raised, so it follows SetVariable and
                // needs that variable to still be an IntVariable.
                ValueChanged += () => valueChanged(((IntVariable)this.variable).Value);
            }
        }

        public GUIControlSlider(Rectangle loc, int sliderheight, string text, FloatVariable variable, bool UseBorder, TextAlignment alignment, Action<float> valueChanged) : this(loc, sliderheight, text, variable, UseBorder)
        {
            centre = (int)alignment % 3 == 1;
            if (valueChanged != null)
            {
                ValueChanged += () => valueChanged(((FloatVariable)this.variable).Value);
            }
        }

        public void SetVariable(VariableBase variable)
        {
            this.variable = variable;
            // Moves the knob at once instead of waiting for the next Update.
            updateSliderX();
        }

        public VariableBase GetVariable()
        {
            return variable;
        }

        /// <summary>
        /// The value as the slider shows it.
        /// </summary>
        public string GetValue()
        {
            return variable.GetStringToDraw();
        }

        /// <summary>
        /// The value of an int (or other numeric) variable, as a whole number.
        /// </summary>
        public int GetVariableValue()
        {
            IntVariable intVariable = variable as IntVariable;
            if (intVariable != null)
                return intVariable.Value;
            // Reads a public property named Value through reflection and truncates toward zero:
            // 3.7 gives 3 and -3.7 gives -3. A variable without such a property makes GetProperty
            // return null, and the call throws.
            return (int)Convert.ToDouble(variable.GetType().GetProperty("Value").GetValue(variable));
        }

        public void SetVariableValue(int value)
        {
            IntVariable intVariable = variable as IntVariable;
            if (intVariable != null)
                intVariable.Value = value;
            else
            {
                System.Reflection.PropertyInfo property = variable.GetType().GetProperty("Value");
                // Convert.ChangeType turns the int into the property's own type, so 5 becomes 5f
                // for a float property.
                property.SetValue(variable, Convert.ChangeType(value, property.PropertyType));
            }
            updateSliderX();
        }

        /// <summary>
        /// Steps the value by amount normal steps (negative steps down), as the step keys do.
        /// </summary>
        public void AdjustValue(int amount)
        {
            // Runs abs(amount) steps, one IncNormal or DecNormal per step.
            for (int i = 0; i < Math.Abs(amount); i++)
            {
                if (amount > 0)
                    variable.IncNormal();
                else
                    variable.DecNormal();
            }
            // Raised once after all steps, and also when amount is 0.
            if (ValueChanged != null)
                ValueChanged();
        }

        public void SetSprite(int spriteIdx, bool expandedSprite)
        {
            sprite = spriteIdx;
            expanded = expandedSprite;
        }

        public override bool IsFocused { get { return mousemovingslider; } }

        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;

            // With a bar at (100,50,250,10), xoffset 4 and yoffset 11, the hover area is
            // (96,39,258,32).
            mouseOverArea.X = x - xoffset;
            mouseOverArea.Y = y - yoffset;
            mouseOverArea.Width = controlRect.Width + 2*xoffset;
            mouseOverArea.Height = controlRect.Height + 2*yoffset;

            updateSliderX();

            // The knob's top lines up with the top of the hover area.
            sliderpos.Y = controlRect.Y - yoffset;

            if (UseBorder)
            {
                namelocation.X = controlRect.Center.X;
                namelocation.Y = controlRect.Center.Y;
            }
            else
            {
                // Without a border the value text sits 20 pixels right of the bar, level with the
                // knob's top; with a border it is placed at the bar's centre.
                namelocation.X = controlRect.X + controlRect.Width + 20;                
                namelocation.Y = controlRect.Y - yoffset;
            }

        }

        public override void UpdateLocationSize(int width, int height)
        {
            base.UpdateLocationSize(width, height);
            // yoffset is recomputed for the new height before the position-dependent rectangles
            // are rebuilt.
            yoffset = (sliderpos.Height- controlRect.Height) / 2;
            UpdateLocation(controlRect.X, controlRect.Y);
        }

        public override int GetHeight()
        {
            // Reports the knob height plus 10 pixels of spacing, not the bar height.
            return sliderpos.Height + 10;
        }


        public override void Update()
        {
            // Repositioning first lets changes made to the variable elsewhere move the knob before
            // input is handled.
            updateSliderX();
            if (mouseOverArea.Intersects(BaseGame.mouseInput.MousePosition))
            {
                mouseover = true;
                // Clicked requires active, but the drag and step handling below does not check it.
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


            // A drag starts on a fresh press over the hover area; with gamepad A the start x still
            // comes from the mouse position.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown(Buttons.A))
            {
                if (mouseover)
                {
                    mousestartingposx = BaseGame.mouseInput.MousePosition.X;
                    mousemovingslider = true;
                    // Returning here means the press frame starts the drag without moving the
                    // knob.
                    return;
                }
            }

            if (mousemovingslider)
            {
                // && binds tighter than ||, so the drag continues while the mouse button was held
                // both this frame and last, or while A is held.
                if (BaseGame.mouseInput.mouseLeftPressed && BaseGame.mouseInput.mouseLeftPressedLastFrame || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    // This reduces to the pointer x minus xoffset; for example, a pointer at 180
                    // with xoffset 4 puts the knob at 176.
                    sliderpos.X = mousestartingposx - xoffset + (BaseGame.mouseInput.MousePosition.X - mousestartingposx);
                    // Clamps the knob between Track.X - xoffset and that plus Track.Width, so the
                    // percent below stays within 0 to 1.
                    if (sliderpos.X < Track.X - xoffset)
                    {
                        sliderpos.X = Track.X - xoffset;
                    }
                    else if (sliderpos.X >  Track.X - xoffset + Track.Width)
                    {
                        sliderpos.X = Track.X - xoffset + Track.Width;
                    }
                    // The track's width must be non-zero for this division.
                    double newXPercent = ((double)(sliderpos.X - (Track.X - xoffset))) / Track.Width;
                    // With Track at x 100, width 250 and xoffset 4, a knob at 221 gives (221 - 96)
                    // / 250 = 0.5.
                    variable.SetPercent(newXPercent);

                    // Raised on every drag frame, even when the pointer has not moved.
                    if (ValueChanged != null)
                    {
                        ValueChanged();
                    }
                    // Returning skips the step keys while dragging.
                    return;
                }
            }

            // Reached when no drag is active or its button was released, which ends the drag.
            mousemovingslider = false;
            if (mouseover)
            {
                // Stepping works only while the pointer is over the slider; comma steps down and
                // period steps up.
                if (BaseGame.WasKeyPressed(Keys.OemComma, false) || BaseGame.WasButtonPressed(Buttons.DPadLeft))
                {
                    AdjustValue(-1);
                }
                if (BaseGame.WasKeyPressed(Keys.OemPeriod, false) || BaseGame.WasButtonPressed(Buttons.DPadRight))
                {
                    AdjustValue(1);
                }
            }
            
        }

        private void updateSliderX()
        {
            // The inverse of the drag mapping: a percent of 0.5 on the same track gives 96 + 125 =
            // 221, and the cast truncates fractions of a pixel.
            sliderpos.X = Track.X - xoffset + (int)(variable.GetPercent() * Track.Width);
        }

        public override void Draw(BaseGame game, SpriteFont font = null)
        {
            if (UseBorder == false)
            {
                // Without a border, the whole hover area is drawn behind the bar as a background,
                // dark gray while hovered.
                game.DrawColoredRectangle(mouseOverArea, mouseover ? Color.DarkGray : Color.Black);
            }

            // Gray when inactive; orange when active and hovered; dark slate gray when active and
            // not hovered.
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


            // A border takes precedence over a sprite, and a sprite over the plain rectangle.
            if (UseBorder)
            {
                UI_Border border = new UI_Border(controlRect, borderColor);
                border.Draw(game);
            }
            else if (sprite != -1)
            {
                game.DrawSprite(expanded ? BaseGame.allSprites.GetExpandedSprite(sprite) : BaseGame.allSprites.sprites[sprite], controlRect, Color.White);
            }
            else
            {
                game.DrawColoredRectangle(controlRect, borderColor);
            }
            
            // The knob is white while being dragged and light gray otherwise.
            game.DrawColoredRectangle(sliderpos, mousemovingslider ? Color.White : Color.LightGray);

            // Only the font-less call takes the centre flag; with a font given, centring is not
            // applied.
            if (font == null)
            {
                game.DrawString(variable.GetStringToDraw(), namelocation, Color.Black, centre);
            }
            else
            {
                game.DrawString(variable.GetStringToDraw(), namelocation, Color.Black, font);
            }            
            DrawTooltip(game);
        }
    }
}
