/*
 * Lets the user pick one SkillID from a grid of every enum value. DrawOverlay outlines the row
 * under the mouse and selects it on a left click, and Update acts on the keys. Enter or a right
 * click passes the selection to the callback and finishes; Escape finishes without calling it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    class SkillEditor : EditorMode
    {
        /// <summary>
        /// Starts at the ID passed in; -1 highlights no row.
        /// </summary>
        int selectedSkill = -1;
        int skilloffset = 0;
        Action<int> pickedSkill;

        public SkillEditor(int existingID, Action<int> pickedNewID)
        {
            this.selectedSkill = existingID;
            this.pickedSkill = pickedNewID;
        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                Finished = true;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.Enter) || BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                // A null callback is skipped, and the value passed may still be -1 if nothing was
                // ever picked.
                pickedSkill?.Invoke(selectedSkill);
                this.Finished = true;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            int X = 50;
            int Y = 70;
            int defualtOffset = 0;

            // The first skilloffset values are skipped. Rows are 200 by 30 starting at (50, 70);
            // once Y passes the window height minus one row, the next row starts a new column 200
            // pixels to the right.
            foreach(SkillID val in Enum.GetValues(typeof(SkillID)))
            {
                if(defualtOffset < skilloffset)
                {
                    defualtOffset++;
                    continue;
                }

                Rectangle newItemRect = new Rectangle(X, Y, 200, 30);

                //the graphics area..
                if (newItemRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.Gold, newItemRect, 3);

                    // Clicks count only while the game window is active.
                    if (BaseGame.mouseInput.MouseLeftButtonJustPressed && ((Game)game).IsActive)
                        selectedSkill = (int)val;
                }

                if(selectedSkill == (int)val)
                {
                    game.DrawColoredRectangle(newItemRect, Color.Gold);
                }
                
                game.DrawStyledString(val.ToString(), new Vector2(X + 20, Y + 4), MonoProtoFramework.TextStyleEnum.NORMAL, MonoProtoFramework.GUI.TextAlignment.LEFT);
                Y += newItemRect.Height;

                if(Y > BaseGame.GameWindowHeight - newItemRect.Height)
                {
                    X += newItemRect.Width;
                    Y = 70;
                }

                defualtOffset++;
            }
        }
    }
}
