/*
 * Edits a whole number from 1 to 99999 as five separately selectable digits. Update reads key
 * mappings, the scroll wheel and clicks on the arrow sprites to step the selected digit's place
 * value or move the selection. Draw renders the zero-padded digits, lets the mouse pick a digit
 * and records whether the cursor is over each arrow. Update reads those hover flags on the next
 * frame, so Draw must run for clicks on the arrows to work.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class UI_PricingWidget
    {
        /// <summary>
        /// Game time in seconds before which Update ignores input; -1 means input is accepted at
        /// once. It is set 0.2 s ahead while a key or arrow stays held, giving one step every 0.2
        /// s.
        /// </summary>
        internal double heldDelay = -1;
        private double HELD_TIME_TILL_MOVE = .200;

        /// <summary>
        /// Index of the selected digit, from 0 for the ten-thousands place to 4 for the units
        /// place; PressUp and PressDown change the value by that place's power of ten.
        /// </summary>
        private int digitToEdit = 4;

        private int value = 0;
                
        public Color TextColor = Color.White;

        /// <summary>
        /// Set by Draw from the arrow sprites under the selected digit and read by Update on the
        /// following frame.
        /// </summary>
        private bool mouseOverUp = false;
        private bool mouseOverDown = false;

        public void SetValue(int newvalue)
        {
            // No clamping here; the 1 to 99999 range is applied on the next Update pass that
            // accepts input.
            value = newvalue;
            digitToEdit = 4;
        }

        public int GetValue()
        {
            return value;
        }

        public void Update()
        {
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
            {
                if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN))                
                    PressDown();               

                if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP))
                    PressUp();

                if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_LEFT))
                    PressLeft();

                if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_RIGHT))
                    PressRight();


                if (mouseOverUp && GameStatePlayGame.IsPrimaryMouseButtonPressed())
                    PressUp();

                if (mouseOverDown && GameStatePlayGame.IsPrimaryMouseButtonPressed())
                    PressDown();
              
                // Scroll steps do not arm the repeat delay below, so each wheel notch can apply on
                // its own frame.
                if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    PressUp();

                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    PressDown();

                // A held movement key or pressed arrow arms the repeat delay and plays a tick;
                // once all are released the delay is cleared, so the next press acts immediately.
                if (MovementKeyDown() || (mouseOverUp && GameStatePlayGame.IsPrimaryMouseButtonPressed() || mouseOverDown && GameStatePlayGame.IsPrimaryMouseButtonPressed()))
                {
                    SoundManager.PlaySound("UITick", 1f, 0f, false);
                    heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_TIME_TILL_MOVE;
                }
                else
                {
                    heldDelay = -1;
                }

                // Clamping runs after all of this pass's steps: 00005 with the hundreds digit
                // stepped down gives -95, which becomes 1, and 99950 plus 100 gives 100050, which
                // becomes 99999.
                if (value < 1)
                    value = 1;
                else if (value > 99999)
                    value = 99999;
            }
        }

        private void PressUp()
        {
            if (digitToEdit == 0)
                value += 10000;
            else if (digitToEdit == 1)
                value += 1000;
            else if (digitToEdit == 2)
                value += 100;
            else if (digitToEdit == 3)
                value += 10;
            else if (digitToEdit == 4)
                value += 1;
        }

        private void PressDown()
        {
            if (digitToEdit == 0)
                value -= 10000;
            else if (digitToEdit == 1)
                value -= 1000;
            else if (digitToEdit == 2)
                value -= 100;
            else if (digitToEdit == 3)
                value -= 10;
            else if (digitToEdit == 4)
                value -= 1;
        }

        private void PressLeft()
        {
            // Selection stops at the outer digits rather than wrapping.
            if (digitToEdit > 0)
                digitToEdit--;
        }

        private void PressRight()
        {
            if (digitToEdit < 4)
                digitToEdit++;
        }

        private bool MovementKeyDown()
        {
            return GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN) || 
                 GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP)    ||
                 GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_LEFT)   ||
                 GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_RIGHT);                 

        }

        internal void Draw(BaseGame game, Point location, bool settingValue)
        {
            string data = value.ToString();

            // Leading zeros pad the value to five digits: for 42, data is "42", positions 0 to 2
            // draw "0", then position 3 reads data[0] and position 4 reads data[1], giving 00042.
            for (int i = 0; i < 5; i++)
            {
                if (data.Length >= (5 - i))
                {
                    game.DrawString(data[i - (5 - data.Length)].ToString(), new Vector2(location.X, location.Y), TextColor);
                }
                else
                {
                    game.DrawString("0", new Vector2(location.X, location.Y), TextColor);
                }                

                if (settingValue)
                {
                    // Moving the mouse across a digit's 18-pixel column selects that digit; a
                    // cursor that has not moved leaves the keyboard selection alone.
                    if (BaseGame.mouseInput.HasMouseLocationChanged(false) && BaseGame.mouseInput.MousePosition.X >= location.X && BaseGame.mouseInput.MousePosition.X < location.X + 18)
                    {
                        digitToEdit = i;
                    }

                    if (digitToEdit == i)
                    {
                        // An arrow is drawn 4 pixels further out while its direction is pressed on
                        // the D-pad, left stick, key mapping or mouse, giving a pressed look.
                        if (BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP) || BaseGame.currentGamePadState.ThumbSticks.Left.Y > ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY || (mouseOverUp && GameStatePlayGame.IsPrimaryMouseButtonClicked()))                       
                            mouseOverUp = UI_Helpers.DrawSpriteIsMouseOver(game, (int)SpriteName.UI_ARROW, new Point(location.X - 10, location.Y - 24));                        
                        else
                            mouseOverUp = UI_Helpers.DrawSpriteIsMouseOver(game, (int)SpriteName.UI_ARROW, new Point(location.X - 10, location.Y - 20));

                        if (BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN) || BaseGame.currentGamePadState.ThumbSticks.Left.Y < -ButtonSlots.MINIMUM_THUMBSTICK_SENSITIVITY || (mouseOverDown && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                            mouseOverDown = UI_Helpers.DrawSpriteIsMouseOver(game, (int)SpriteName.UI_ARROW_DOWN, new Point(location.X - 10, location.Y + 32));                        
                        else
                            mouseOverDown = UI_Helpers.DrawSpriteIsMouseOver(game, (int)SpriteName.UI_ARROW_DOWN, new Point(location.X - 10, location.Y + 28));
                    }                    
                                       
                }

                location.X += 18;
            }

            // After the loop location.X has advanced 5 × 18 = 90 pixels, so the price tag sprite
            // sits right of the last digit, 26 pixels higher.
            UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, (int)SpriteName.Price_Stickertag, location - new Point(0, 26));
            
        }
    }
}
