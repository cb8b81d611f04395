/*
 * A modal editor overlay that shows every character in a name-sorted, scrollable grid so one can
 * be chosen. The constructor takes the current pick and a callback. DrawOverlay lays out tiles,
 * records the hovered character's name, and outlines the current pick. Update then uses that hover
 * name. A left click only changes the highlighted pick; Enter or a right click confirms by passing
 * the pick to the callback and finishing. Escape finishes without calling it.
 */
namespace TopDownEditor
{
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;
    using MonoProtoFramework.GUI;
    using System;
    using System.Collections.Generic;

    internal class CharacterAnimPicker : EditorMode
    {
        private System.Action<string> pickedCharacter;
        private string currentCharacterPick;
        /// <summary>
        /// Despite the name, this holds the hovered character's Name, or an empty string when
        /// nothing is hovered.
        /// </summary>
        private string mouseOverIdx;
        private int yoffset;
        /// <summary>
        /// A private copy of the character list, so sorting it leaves the shared list's order
        /// unchanged.
        /// </summary>
        private List<CharacterInfo> Characters;

        public CharacterAnimPicker(string person, System.Action<string> pickedCharacter)
        {
            // Starts as the given name, so confirming at once returns it even if it matches no
            // character.
            currentCharacterPick = person;
            this.mouseOverIdx = "";
            this.pickedCharacter += pickedCharacter;
            this.PopulateCharacterInfoList();
        }

        private void PopulateCharacterInfoList()
        {
            this.Characters = new List<CharacterInfo>();
            for (int i = 0; i < CharacterManager.Characters.Count; i++)
            {
                this.Characters.Add(CharacterManager.Characters[i]);
            }
            this.Characters.Sort(delegate(CharacterInfo setA, CharacterInfo setB) {
                return setA.Name.CompareTo(setB.Name);
            });
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.8f);
            int xoffset = 10;
            int yoffset = 10 + this.yoffset;
            int height = 0;
            this.mouseOverIdx = "";
            for (int i = 0; i < this.Characters.Count; i++)
            {
                Rectangle destinationRectangle = new Rectangle(new Point(xoffset, yoffset), this.Characters[i].GetSize() * new Point(2));
                // Each slot is at least 64 px wide plus a 10 px gap, so narrow characters still
                // leave room for their labels.
                xoffset += Math.Max(0x40, destinationRectangle.Width) + 10;
                if (height < destinationRectangle.Height)
                {
                    height = destinationRectangle.Height;
                }
                // The wrap moves the next tile, not this one, which was placed before the check.
                // The next row drops by the tallest tile so far plus 50 px for the name labels.
                if (xoffset > (BaseGame.GameWindowWidth - 100))
                {
                    xoffset = 10;
                    yoffset += height + 50;
                    height = 0;
                }
                this.Characters[i].Draw(game, destinationRectangle);
                if (destinationRectangle.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    game.DrawRectOutline(Color.White, destinationRectangle, 1f);
                    this.mouseOverIdx = this.Characters[i].Name;
                }
                if (this.Characters[i].Name == currentCharacterPick)
                {
                    game.DrawRectOutline(Color.Gold, destinationRectangle, 1f);
                }
                game.DrawStyledString(this.Characters[i].Name.Replace("_", " "), new Vector2((float) destinationRectangle.Center.X, (float) (destinationRectangle.Bottom + 2)), TextStyleEnum.SpeechFont, TextAlignment.Middle, null, Math.Max(0x40, destinationRectangle.Width), 1f);
                // Drawing stops once the layout passes the bottom of the window. Characters after
                // that point are neither drawn nor hoverable until the user scrolls.
                if (yoffset > BaseGame.GameWindowHeight)
                {
                    return;
                }
            }
        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape, false))
            {
                base.Finished = true;
            }
            if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Enter, false) || BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
				// Confirming sends currentCharacterPick whether or not it was changed; Escape
				// above never invokes the callback.
				if (pickedCharacter != null)
                pickedCharacter(currentCharacterPick);
                base.Finished = true;
            }
            if ((this.mouseOverIdx != "") && BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                currentCharacterPick = this.mouseOverIdx;
            }
            // Scrolling moves 50 px per notch and is clamped at 0 at the top. There is no lower
            // bound; drawing simply stops past the window bottom.
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                this.yoffset += 50;
                if (this.yoffset > 0)
                {
                    this.yoffset = 0;
                }
            }
            else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                this.yoffset -= 50;
            }
        }
    }
}
