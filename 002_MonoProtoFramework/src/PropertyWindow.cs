/*
 * Shows a translucent panel of slider controls, one per registered variable. The sliders are
 * stacked down the panel's left side. `ClearList` empties the panel, so the next variable added
 * goes back to the top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework
{
    public class PropertyWindow
    {
        List<GUIControlBase> controls;
        Rectangle bounds;
        /// <summary>
        /// Height of each row, in pixels; it also sets the vertical step between sliders.
        /// </summary>
        int spacepercontrol = 30;

        public PropertyWindow(Rectangle bounds)
        {
            controls = new List<GUIControlBase>();
            this.bounds = bounds;
        }

        public void ClearList()
        {
            controls.Clear();
        }

        public void AddVariable(VariableBase variable)
        {
            // Each slider's Y position comes from the number of controls already present. For
            // example, the third variable added (count 2) sits at `bounds.Y + 10 + 60`, with a
            // size of 250 by 30.
            controls.Add(new GUIControlSlider(new Rectangle(bounds.X + 10, bounds.Y + 10 + spacepercontrol * controls.Count, 250, spacepercontrol), 32, variable.Text, variable, false));
        }

        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < controls.Count; i++)
                controls[i].Update();
        }

        public void Draw(BaseGame game)
        {
            // The background is drawn first so the controls appear on top of it.
            game.DrawColoredRectangle(bounds, Color.Bisque * 0.4f);
            for (int i = 0; i < controls.Count; i++)
                controls[i].Draw(game, null);
        }
    }
}
