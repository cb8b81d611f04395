/*
 * Edits the navigation point of one InteractableObject, which is stored relative to the object.
 * Arrow or WASD presses move the point by one pixel. Holding the left mouse button or gamepad A
 * sets it to the mouse's offset from a fixed preview origin, where DrawOverlay draws the object
 * with a line to its nav point.
 */
namespace TopDownEditor
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using MonoProtoFramework;
    using System.Runtime.CompilerServices;

    internal class InteractableObjectEditor : EditorMode
    {
        /// <summary>
        /// Preview origin; mouse positions are converted to relative offsets against it.
        /// </summary>
        private Point drawPos = new Point(500, 500);
        private InteractableObject interact;

        public InteractableObjectEditor(InteractableObject intobj)
        {
            this.interact = intobj;
            IsMainViewVisible = false;
        }

        /// <summary>
        /// Clears Finished and drops the object, so a later draw skips it.
        /// </summary>
        internal override void Cleanup()
        {
            Finished = false;
            interact = null;
        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                this.Finished = true;
            }

            if(BaseGame.WasKeyPressed_Old(Keys.Left) || BaseGame.WasKeyPressed_Old(Keys.A))
            {
                this.interact.relativeNavPoint.X--;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.Right) || BaseGame.WasKeyPressed_Old(Keys.D))
            {
                this.interact.relativeNavPoint.X++;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.Up) || BaseGame.WasKeyPressed_Old(Keys.W))
            {
                this.interact.relativeNavPoint.Y--;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.Down) || BaseGame.WasKeyPressed_Old(Keys.S))
            {
                this.interact.relativeNavPoint.Y++;
            }

            if(BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
            {
                // Example: with the mouse at (530, 480), the point becomes (30, -20).
                this.interact.relativeNavPoint.X = BaseGame.mouseInput.MousePosition.X - this.drawPos.X;
                this.interact.relativeNavPoint.Y = BaseGame.mouseInput.MousePosition.Y - this.drawPos.Y;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);

            if(interact != null)
            {
                // draw the interact itself
                Point worldPos = interact.Location.Location;
                // The object is moved to the preview spot only while it is drawn and then put
                // back, so its world position is unchanged.
                interact.Location.Location = drawPos;
                interact.DrawEditor(game);
                game.DrawFocusLine(interact.GetNavPoint().X, interact.GetNavPoint().Y, Color.Black, 2);
                interact.Location.Location = worldPos;

            }
        }
    }
}
