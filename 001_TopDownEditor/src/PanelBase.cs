/*
 * Base for the collapsible side panels: each one owns a header button and a control list that
 * starts with that header. A container calls UpdateHeader for click-to-collapse and Update with
 * the y where the panel should start. When that y, or the x through AdjustStartX, changes, the
 * header moves and the subclass's ChangeYStart lays out its own controls. GetPanelContentsHeight
 * reports how much vertical space the panel takes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// To share functionality between multiple panels on the left
    /// </summary>
    public abstract class PanelBase
    {
        public int startX;
        public bool HighlightedPanel;
        public static int PanelHeaderHeight = 24;
        public string PanelName = "";
        public bool IsExpanded = true;

        /// <summary>
        /// The header is the first entry, so drawing, updating and height totals over this list
        /// include it.
        /// </summary>
        protected List<GUIControlBase> UIControls;
        public GUIControlButton HeaderButton;

        public PanelBase(int x, int y, string Name)
        {            
            startX = x;
            PanelName = Name;
            UIControls = new List<GUIControlBase>();
            // The header starts at y 0; the first Update with a different start y moves it there.
            HeaderButton = new GUIControlButton(new Rectangle(x, 0, EditorPanel.PANEL_WIDTH, PanelHeaderHeight), Name);
            UIControls.Add(HeaderButton);
        }

        public virtual void Draw(MonoProtoFramework.BaseGame game)
        {
            if (IsExpanded)
            {
                for (int i = 0; i < UIControls.Count; i++)
                {
                    UIControls[i].Draw(game);
                }
            }
            else
            {
                HeaderButton.Draw(game);
            }
        }

        public virtual void UpdateHeader()
        {
            HeaderButton.Update();
            if (BaseGame.mouseInput.mouseLeftClicked || MonoProtoFramework.BaseGame.WasButtonPressed(Buttons.A))
            {
                if (HeaderButton.Location.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    Expand(!IsExpanded);
                    // The left-click status is cleared once the header has used the click to
                    // toggle.
                    BaseGame.mouseInput.ClearLeftClickedStatus();
                }
            }
        }

        abstract internal void ChangeYStart();

        public void Expand(bool expanded)
        {
            IsExpanded = expanded;
            // The header's Active flag follows the expanded state.
            HeaderButton.Active = IsExpanded;
        }

        public virtual void Update(int startY)
        {
            // Layout is redone only when the start y has changed, so subclasses reposition their
            // controls through ChangeYStart instead of every frame.
            if (HeaderButton.Location.Y != startY)
            {
                HeaderButton.UpdateLocation(HeaderButton.Location.X, startY);
                ChangeYStart();
            }

            if (IsExpanded)
            {
                for (int i = 0; i < UIControls.Count; i++)
                {
                    UIControls[i].Update();
                }
            }
            else
            {
                HeaderButton.Update();
            }

            // True while the mouse is over the header, whether the panel is expanded or not.
            HighlightedPanel = HeaderButton.Location.Intersects(BaseGame.mouseInput.MousePosition);
        }

        internal void AdjustStartX(int panelStartX)
        {
            HeaderButton.UpdateLocation(panelStartX, HeaderButton.Location.Y);
            ChangeYStart();
        }

        public virtual int GetPanelContentsHeight()
        {
            // Collapsed means header height only; expanded means the sum over every control,
            // header included.
            if (!IsExpanded) return HeaderButton.GetHeight();
            int total = 0;
            for (int i = 0; i < UIControls.Count; i++)
            {
                total += UIControls[i].GetHeight();
            }
            return total;
        }
    }
}
