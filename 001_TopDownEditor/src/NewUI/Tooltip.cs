/*
 * Shows a help bubble for another element and keeps it positioned above that element. The
 * constructor hangs itself off the parent's root rather than the parent, registers as the parent's
 * Tooltip, and nests the label and arrow in a nine-slice sized to the text. Each Update decides
 * whether to show it, from selection or mouse hover when auto-activating or from AlwaysVisible. It
 * then places the bubble 22 px above the element's top centre and shifts it left until it fits the
 * root's width.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Inventory;
namespace TopDownEditor.NewUI
{
    class Tooltip : UIElementBase
    {
        UILabel label;
        UINineSlice nineSlice;
        UIElementBase element; 
        UIElementBase arrow;

        public bool AlwaysVisible { get; set; }

        bool autoActivate;

        public Tooltip(UIElementBase parent, string text, bool autoActivate = true) : base(parent.Root, new Rectangle(0, 0, 0, 10), false)
        {
            this.autoActivate = autoActivate;
            element = parent;
            parent.Tooltip = this;
            label = new UILabel(this, "", new Point(12, 1),UILabel.TextHAlignments.Left,UILabel.TextVAlignments.Top,int.MaxValue,UILabel.WriteStyles.Normal,TextStyleEnum.Help,false,null,true) { LineHeight = 16,SpaceParagraphs=false }.Align() as UILabel;
            label.SetText(text);
            label.DoNotQueue = true;
            nineSlice = new UINineSlice(this, UINineSlice.Types.Help_Bubble, new Rectangle(0, 0, 16, 16)).Align(Aligns.TopLeft) as UINineSlice;
            // The label is moved into the nine-slice so it draws inside the bubble and moves with
            // it.
            label.SetParent(nineSlice);
            arrow = new UISprite(nineSlice, "UI/ThreeSlice", "help_bubble_arrow", new Point(0, 10)).Align(Aligns.TopLeft);
            SetText(text);
            RenderQueuedTextBeforeThis = true;
            nineSlice.AddShadow();
        }

        public void SetText(string text)
        {
            if (text == null)
            {
                label.SetText("");
            }
            else
            {
                label.SetText(text);
            }
            // The padding adds 24 px of width for the label's 12 px inset on each side, and 4 px
            // of height.
            nineSlice.Offset.Width = label.RenderedWidth + 24;
            nineSlice.Offset.Height = label.RenderedHeight + 4;
        }

        protected override void Update()
        {
            bool active = false;
            if (autoActivate)
            {
                if (element.IsSelfOrParentSelected && element.Visible)
                {
                    active = true;
                }
                // With the mouse in use, hover alone decides. This second check overrides
                // activation from selection whenever the element is hidden or not under the
                // pointer.
                if (Manager.UsingMouse)
                {
                    if (element.Visible && element.MouseOver())
                    {
                        active = true;
                    }
                    if (!element.Visible || !element.MouseOver())
                    {
                        active = false;
                    }
                }
            }
            if ( AlwaysVisible )
            {
                active = true;
            }


            // Empty text keeps the bubble hidden, even when AlwaysVisible is set.
            if (active && label.RawText.Length > 0)
            {
                if ( !Visible)
                {
                    // On first showing, the bubble returns to the root and is brought to the top
                    // so it draws over its siblings.
                    if ( !(Parent is UIRoot))
                    {
                        SetParent(Root);
                    }
                    Root.BringChildToTop(this);
                }
                nineSlice.Visible = true;
                AnimateIn(AnimationTypes.Zoom, 2, -0.5f, 0, true);
                Offset.Location = new Point(element.Position.Center.X, element.Position.Y) - new Point(0, 22);
                arrow.Offset.X = 0;
                UpdatePosition();

                // adjust edges
                while ( nineSlice.Position.Right > Root.Offset.Width )
                {
                    Offset.X--;
                    arrow.Offset.X++;
                    UpdatePosition();
                }
            }
            else
            {
                Visible = false;
                nineSlice.Visible = false;
            }
        }
    }
}
