/*
 * Serves as the base for debug menu entries: subclasses supply the reactions to left, right, up,
 * down and value changes, while this class draws a framed bar and hit-tests the mouse. The bools
 * returned by InterpretUp and InterpretDown tell DebugMenu whether to move its highlight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace MonoProtoFramework.Debug
{
    public abstract class MenuItem
    {
        //Statics
        public static int SUBSECTION_START_HEIGHT = 40;

        //Publics
        public string Name;
        public int Height = 24;
        public bool Selected;
        public bool Editing;

        //Statics
        protected static Rectangle source = new Rectangle(128, 0, 496, 64);
        protected static Rectangle smallersource = new Rectangle(128, 0, 496, 64);
        /// <summary>
        /// position and smallerposition are static and rewritten by every Draw and GetMouseOverItem
        /// call on any item, so they are valid only during the current call.
        /// </summary>
        protected static Rectangle position = new Rectangle(0, 0, 300, source.Height);
        protected static Rectangle smallerposition = new Rectangle(0, 0, 300, smallersource.Height);

        //Protecteds
        protected bool Flash;

        //Abstract methods
        internal abstract void InterpretLeft();
        internal abstract void InterpretRight();
        internal abstract void ValueDown();
        internal abstract void ValueUp();
        internal abstract bool InterpretUp();
        internal abstract bool InterpretDown();

        //Virtual methods
        internal virtual void Draw(BaseGame game, int posx, int posy)
        {
            position.X = posx;
            position.Y = posy;
            position.Height = Height;
            smallerposition.X = posx + 1;
            smallerposition.Y = posy + 1;
            smallerposition.Height = Height;

            Color col = Color.White;
            if (Editing)
                col = Color.LightGreen;

            // Hover overrides the Editing tint. Flash draws at full strength for one Draw call and
            // is then cleared; otherwise the bar is drawn at 0.8.
            if (position.Intersects(BaseGame.mouseInput.MousePosition))
            {
                col = Color.YellowGreen;
            }
            game.DrawBaseGUITexture(source, position, col * (Flash ? 1 : 0.8f));
            if (Flash)
                Flash = !Flash;

            // A selected item gets a white outline; the others get a half-transparent black
            // overlay offset by one pixel.
            if (Selected)
            {
                game.DrawRectOutline(Color.White, position, 1);
                return;
            }
            else
                game.DrawBaseGUITexture(smallersource, smallerposition, Color.Black * 0.5f);
        }

        /// <summary>
        /// The base version reports no children for any item.
        /// </summary>
        internal virtual bool IsChild(MenuItem selectedItem) { return false; }

        internal virtual Color GetTextColor()
        {
            if (Editing)
                return Color.Green;

            if (Selected)
                return Color.SlateGray;

            return Color.White;
        }

        internal virtual MenuItem GetMouseOverItem(int posx, int posy) {
            position.X = posx;
            position.Y = posy;
            position.Height = Height;
            if (position.Intersects(BaseGame.mouseInput.MousePosition))
            {
                return this;
            }
            return null;
        }

        //Publics
        public MenuItem Parent { get; set; }
    }
}
